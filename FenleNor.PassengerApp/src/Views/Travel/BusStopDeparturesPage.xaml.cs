/*
 * Shows live departures for one bus stop next to a map of that stop and the stops around it, and
 * lets the user save the stop as a favourite. The constructors build the view model and the stop's
 * own pin. OnAppearing then centres the map, starts a departures refresh and a nearby-stop lookup
 * without awaiting them, and starts the view model's timer, which OnDisappearing cancels. Nearby
 * results are kept in OtherStops so that a pin tap can find its stop and show it in the modal.
 * Swipes and ResizeList animate the departures list between hidden, a third of the screen and the
 * full screen.
 */
using Dralenix.App.Controls;
using Dralenix.App.Extensions;
using Dralenix.App.Resources;
using Dralenix.App.Services.Helpers;
using Dralenix.App.Utils;
using Dralenix.App.ViewModels.Account;
using Dralenix.App.ViewModels.Travel;
using FenleNor.PassengerApp.Views.Components;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusStopDeparturesPage : ContentPage
    {
        /// <summary>
        /// Casts BindingContext, so it is a DeparturesViewModel only when the busStop constructor
        /// has set one; the parameterless constructor does not set it itself.
        /// </summary>
        private DeparturesViewModel ViewModel { get { return (DeparturesViewModel)this.BindingContext; } }
        /// <summary>
        /// Captured once in each constructor; heights divide Height by Density to get layout units,
        /// e.g. 2400 px at density 3 gives 800 units, a third of which is about 266.7.
        /// </summary>
        public DisplayInfo mainDisplayInfo { get; set; }

        /// <summary>
        /// Raw nearby results, possibly including this stop; stays null until GetNearbyStops gets a
        /// non-empty answer, and BusStopSelected searches it by Atcocode.
        /// </summary>
        private List<Dralenix.App.Services.Models.ApiV2.Response.BusStopDepartureModel> OtherStops;
        /// <summary>
        /// Set only by the busStop constructor, yet OnAppearing and GetNearbyStops both read its
        /// Position, so the page needs that constructor before it appears.
        /// </summary>
        private BusStopPin ThisStop;
        private BusStopViewModel BusStop;

        public BusStopDeparturesPage()
        {
            this.Title = "Departures";
            InitializeComponent();
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
        }

        public BusStopDeparturesPage(BusStopViewModel busStop)
        {
            BusStop = busStop;
            MyMap = new BusTrackerMap();
            this.Title = busStop.Name;
            // The view model is bound before InitializeComponent, and IsSaved is looked up by
            // Atcocode together with the current region id, which may be null.
            this.BindingContext = new DeparturesViewModel { Atcocode = busStop.Atcocode, Name = busStop.Name, LocalityIndicatorOrBearing = busStop.LocalityIndicatorOrBearing, Location = new Dralenix.App.Location.Models.LocationModel(busStop.Latitude, busStop.Longitude), IsSaved = Favourites.IsBusStopSaved(busStop.Atcocode, App.Current.SettingsService.Region?.Id) };

            InitializeComponent();
            Position position = new Position(busStop.Latitude, busStop.Longitude);
            ThisStop = new BusStopPin { Type = BusStopPinType.Current, Position = position, Atcocode = busStop.Atcocode, Label = busStop.Name, LocalityIndicatorOrBearing = busStop.LocalityIndicatorOrBearing };
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // Async void and not awaited, so the constructor returns before the location check
            // finishes.
            SetMapUserLocation();
        }

        /// <summary>
        /// Chains to the busStop constructor first, so ViewModel already exists; change notice is
        /// raised only for Service.
        /// </summary>
        public BusStopDeparturesPage(BusStopViewModel busStop, BusServiceItemViewModel service, Dralenix.App.Services.Models.ApiV2.Request.DirectionEnum tripDirection) : this(busStop)
        {
            ViewModel.Service = service;
            ViewModel.Direction = tripDirection;
            ViewModel.RaisePropertyChanged(() => ViewModel.Service);
        }

        protected override async void OnAppearing()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                MyMap.MapType = MapType.Street;
                // Centres on this stop with a radius of 0.1 miles.
                MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(ThisStop.Position, Distance.FromMiles(0.1) ));
                MyMap.TrafficEnabled = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.MapTrafficLayer;

                MyMap.BusStops = new List<BusStopPin>{ ThisStop};
                MyMap.Pins.Add(ThisStop);
                // The list starts at a third of the screen height in layout units.
                ItemList.HeightRequest = ((mainDisplayInfo.Height / mainDisplayInfo.Density) / 3);
            });
           
            // Neither task is awaited, so both run alongside the timer; each one handles its own
            // exceptions.
            RefreshDeparturesCommandAsync();
            GetNearbyStops();
            ViewModel.StartTimer();

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Pairs with StartTimer in OnAppearing so the timer runs only while the page is shown.
            ViewModel.CancelTimer();

            base.OnDisappearing();
        }

        private async Task GetNearbyStops()
        {
            try
            {
                // Invariant culture keeps a dot as the decimal separator whatever the phone's
                // locale.
                var nearby = await App.Current.TelraVoApiService.StopsNearbyAsync(ThisStop.Position.Latitude.ToString(CultureInfo.InvariantCulture), ThisStop.Position.Longitude.ToString(CultureInfo.InvariantCulture), false, 5);

                if (nearby.Items.Any())
                {
                    OtherStops = nearby.Items;

                    // Drops the API's copy of the current stop and adds ThisStop back, so that
                    // stop keeps the Current pin type instead of Other.
                    var allStops = OtherStops.Where(x => x.Atcocode != ThisStop.Atcocode)
                        .Select(x => new BusStopPin { Position = x.Location.Latitude.GetPosition(x.Location.Longitude)
                                , Atcocode = x.Atcocode
                                , LocalityIndicatorOrBearing = StringHelper.LocalityIndicatorOrBearing(x.Locality, x.Indicator, x.Bearing)
                                , Label = x.Name
                                , Type = BusStopPinType.Other }).ToList();

                    allStops.Add(ThisStop);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MyMap.ClearPins(typeof(BusStopPin));
                        MyMap.BusStops = allStops;

                        foreach (BusStopPin pin in MyMap.BusStops)
                        {
                            // A handler is attached to every pin, ThisStop included, each time
                            // this runs.
                            pin.MarkerClicked += async (s, args) =>
                            {
                                args.HideInfoWindow = true;
                                var atcocode = ((BusStopPin)s).Atcocode;
                                await BusStopSelected(atcocode);
                            };
                            MyMap.Pins.Add(pin);
                        }
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task BusStopSelected(string atcocode)
        {
            try
            {
                // First throws when the code is not in OtherStops, or when OtherStops is still
                // null; the catch swallows it, so such a tap does nothing.
                var d  = OtherStops.First(x => x.Atcocode == atcocode);
                BusStopModal.BusStop = BusStopViewModel.Convert(d);
                 
                double latitude = BusStopModal.BusStop.Latitude;
                double longitude = BusStopModal.BusStop.Longitude;

                MyMap.MoveToRegionWithZoom(new List<Position> { new Position(latitude,longitude) });
                // Sending Down collapses the list one step: from above a third down to a third,
                // otherwise down to zero, which leaves room for the map and modal.
                OnSwiped(null, new SwipedEventArgs(null, SwipeDirection.Down));
            }
            catch (Exception ex)
            {
            }

        }

        private async void SetMapUserLocation()
        {
            try
            {
             
                // Asks for the best accuracy with a two-second timeout; the user dot is shown only
                // when a fix comes back, and errors such as a denied permission are swallowed.
                if (await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(2))) != null)
                {
                    MyMap.IsShowingUser = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        public System.Windows.Input.ICommand RefreshDeparturesCommand
        {
            get
            {
                // A new Command is built on every read, and it wraps the same refresh.
                return new Command(async () => await RefreshDeparturesCommandAsync());
            }
        }

        private async Task RefreshDeparturesCommandAsync()
        {
            try
            {
                // When offline nothing is fetched, but the finally block still clears the loading
                // flag.
                if (await App.IsOnline())
                {
                    ViewModel.IsLoadingDepartures = true;

                    var departures = await App.Current.TelraVoApiService.DeparturesAsync(ViewModel.Atcocode);
                    ViewModel.LastRefreshed = DateTime.Now; 

                    // The list is replaced as a whole on the main thread, emptied when none are left.
                    Device.InvokeOnMainThreadAsync(() =>
                    {
                        // This call is not awaited, so the NoDepartures text below can be set
                        // before the list is swapped.
                        ViewModel.Departures = new System.Collections.ObjectModel.ObservableCollection<DepartureViewModel>(departures.Items.Select(x => new DepartureViewModel(x)).ToList());
                    });

                    // Messages are chosen in order: the next departure (e.g. "Monday, 07:15", with
                    // a culture-dependent day name), then today's last one by time only, then a
                    // plain none-today text.
                    if (!departures.Items.Any())
                    {
                        if (departures.NextDeparture != null)
                        {
                            ViewModel.NoDepartures = string.Format(AppResources.NextDepartureIsOn, departures.NextDeparture.LineName, departures.NextDeparture.DepartureTime.ToString("dddd',' HH:mm"));
                        }
                        else if (departures.LastDeparture != null)
                        {
                            ViewModel.NoDepartures = string.Format(AppResources.LastDepartureDate, departures.LastDeparture.LineName, departures.LastDeparture.DepartureTime.ToString("HH:mm"));
                        }
                        else
                        {
                            ViewModel.NoDepartures = AppResources.NoDeparturesToday;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the API call, shows its message in place of the
                // departures.
                ViewModel.NoDepartures = string.Format(ErrorResources.CannotGetDepartures, ex.Message);
            }
            finally
            {
                // Runs on every path, so the loading indicator never stays on.
                ViewModel.IsLoadingDepartures = false;
            }
        }

        private async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Favourites are keyed by Atcocode plus region id; the list is copied, edited and assigned
        /// back as a whole. Adding skips duplicates, but IsSaved becomes true either way.
        /// </summary>
        private void Save_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.IsSaved)
            {
                var tmp = Favourites.BusStops.ToList();
                tmp.RemoveAll(x => x.Atcocode == ViewModel.Atcocode && x.RegionId == App.Current.SettingsService.Region?.Id);
                Favourites.BusStops = tmp;

                ViewModel.IsSaved = false;
                Modal.Success(AppResources.Removed, AppResources.RemovedToFavourites);
            }
            else
            {
                var tmp = Favourites.BusStops.ToList();
                if (!tmp.Any(x => x.Atcocode == ViewModel.Atcocode && x.RegionId == App.Current.SettingsService.Region?.Id))
                {
                    tmp.Add(new BusStopModel(ViewModel.Atcocode, ViewModel.Name, ViewModel.LocalityIndicatorOrBearing, ViewModel.Location, App.Current.SettingsService.Region?.Id));
                    Favourites.BusStops = tmp;
                }

                ViewModel.IsSaved = true;
                Modal.Success(AppResources.Saved, AppResources.AddedToFavourites);
            }
        }
        /// <summary>
        /// Heights in layout units: with an 800-unit screen, height2 is about 266.7. Up from 266.7
        /// or more expands to 800, and from less it goes to 266.7. Down from above 266.7 goes to
        /// 266.7, and otherwise to 0. Left and right swipes do nothing.
        /// </summary>
        private void OnSwiped(object sender, SwipedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Action<double> callback = input => ItemList.HeightRequest = input;
                var height1 = ItemList.Height;
                var height2 = (mainDisplayInfo.Height / mainDisplayInfo.Density) / 3;
                // The animation steps every 16 ms over 400 ms with a spring-out easing.
                uint rate = 16;
                uint length = 400;
                Easing easing = Easing.SpringOut;

                switch (e.Direction)
                {
                    case SwipeDirection.Up:
                        if (height1 >= height2)
                            ItemList.Animate("HeightRequest", callback, height1, (mainDisplayInfo.Height / mainDisplayInfo.Density), rate, length, easing);
                        else
                            ItemList.Animate("HeightRequest", callback, height1, height2, rate, length, easing);
                        break;
                    case SwipeDirection.Down:
                        if (height1 > height2)
                            ItemList.Animate("HeightRequest", callback, height1, height2, rate, length, easing);
                        else
                            ItemList.Animate("HeightRequest", callback, height1, 0, rate, length, easing);
                        break;
                }
            });
        }

        private void ResizeList(object sender, EventArgs e)
        {
            // Works as a toggle: a visible list collapses one step, and a hidden one (height 0)
            // opens to a third.
            OnSwiped(sender, new SwipedEventArgs(null, ((ItemList.Height > 0 )? SwipeDirection.Down : SwipeDirection.Up) ));
        }
        private async void ViewAllDeparturesForStop_Clicked(object sender, EventArgs e)
        {
            // BusStop is only set by the busStop constructor; when it is null the tap does
            // nothing.
            var tappedBusStop = BusStop;

            if (tappedBusStop != null)
            {
                await App.Current.NavigationService.Departures(tappedBusStop);
            }
        }
    }
}
