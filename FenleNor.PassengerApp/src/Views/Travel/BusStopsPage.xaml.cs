/*
 * Shows one bus service's stops as a list and on a map, with the positions of live vehicles
 * refreshed about every 15 seconds. The constructor builds the view model and the toolbar items.
 * OnAppearing places the start/end pins, the route line and the stop pins, then fetches live buses
 * and starts polling. The shared counter liveBusesGeneration ties each polling chain to one visit:
 * OnDisappearing increments it, so chains started earlier stop re-arming. Tapping a pin selects a
 * bus or stop, centres the map and collapses the list through OnSwiped, while tapping a list row
 * opens that stop's departures.
 */
using Xamarin.Essentials;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.ViewModels.Travel;
using Dralenix.App.Utils;
using Dralenix.App.Extensions;
using Dralenix.App.Services.Models.ApiV2.Request;
using Dralenix.App.Location.Models;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms.Maps;
using Dralenix.App.Controls;
using FenleNor.PassengerApp.Helpers;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusStopsPage : ContentPage
    {
        /// <summary>
        /// Captured in each constructor; dividing Height by Density gives the screen height in
        /// device-independent units, which all list-height calculations use.
        /// </summary>
        public DisplayInfo mainDisplayInfo { get; set; }

        /// <summary>
        /// Latest unfiltered API result, covering both directions; BusSelected looks vehicles up
        /// here by VehicleRef, so it reflects whichever fetch completed last.
        /// </summary>
        private List<LiveBusInfoModel> BusList;
        /// <summary>
        /// Rebuilt on every OnAppearing in list order; UnselectBus reuses it to fit the map back to
        /// the whole route.
        /// </summary>
        private List<Position> busStopPositions;
        private DirectionEnum tripDirection;
        /// <summary>
        /// Incremented on each disappearance; a polling chain compares its captured value with this
        /// and stops re-arming once they differ.
        /// </summary>
        private int liveBusesGeneration;

        /// <summary>
        /// Both constructors assign a BusStopListViewModel before anything reads this cast.
        /// </summary>
        private BusStopListViewModel ViewModel => (BusStopListViewModel)this.BindingContext;

        public BusStopsPage()
        {
            // Toolbar items are added before InitializeComponent and in call order, so the fares
            // icon comes first on this page.
            IsShowingFares();
            Title = Dralenix.App.Resources.AppResources.Service;

            BindingContext = new BusStopListViewModel
            {
                Items = new System.Collections.ObjectModel.ObservableCollection<BusStopViewModel>(TelraVoUtil.DummyData(false))
            };
            // Runs after BindingContext is set, so the XAML bindings resolve against the populated
            // view model.
            InitializeComponent();

            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
        }

        public BusStopsPage(BusServiceItemViewModel service, DirectionEnum direction, List<JourneyPatternModel> list, List<WaypointItemModel> waypoints = null)
        {
            // Toolbar order here is timetable PDF, timetable link, fares, then Book seat,
            // following the order of the calls.
            Timetables(service);
            IsShowingFares();

            MyMap = new BusTrackerMap();
            Title = service.Service;

            var canBook = service.BookingOption?.CanBook ?? false;
            var busStops = new List<BusStopViewModel>();
            // Flags the first and last stops, e.g. with 3 stops: (true,false), (false,false),
            // (false,true); a single stop gets both flags true.
            for (int i = 0; i < list.Count; i++)
            {
                busStops.Add(BusStopViewModel.Convert(list[i], ((i == 0) ? true : false),
                    ((i + 1 == list.Count) ? true : false),
                    canBook));
            }

            var lastStop = list.LastOrDefault();
            tripDirection = direction;
            // If first and last stops share a locality, the last stop's name is shown, because the
            // locality alone would not tell the ends apart; otherwise the last stop's locality is
            // shown.
            var towards = list.FirstOrDefault().Locality == lastStop.Locality ? lastStop.Name : lastStop.Locality;

            BindingContext = new BusStopListViewModel
            {
                Items = busStops.ToObservableCollection(),
                Service = service,
                Towards = towards,
                Waypoints = waypoints != null ? waypoints.ToObservableCollection() : null,
                BookingStatus = new BookingModel
                {
                    CanBook = canBook
                }
            };

            ((IsSavedViewModel)BindingContext).IsSaved = Favourites.IsBusServiceSaved(service.Service, App.Current.SettingsService.Region?.Id);

            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

            // Book seat is offered only to users who have not skipped sign-in, and only when the
            // service allows booking.
            if (!App.Current.AuthenticationManager.HasSkipped && canBook)
            {
                var bookSeat = new ToolbarItem
                {
                    Text = Dralenix.App.Resources.AppResources.BookSeat
                };
                bookSeat.Clicked += Item_Clicked;
                ToolbarItems.Add(bookSeat);
            }

            InitializeComponent();
            // Fire-and-forget call; it needs MyMap, which is assigned earlier in this constructor.
            SetMapUserLocation();
        }

        private void Item_Clicked(object sender, EventArgs e)
        {
            // The booking page is keyed by the service's TicketerCode, not by its display name.
            Navigation.PushAsync(new Bookings.CreateBookingPage(ViewModel.Service.TicketerCode));
        }

        /// <summary>
        /// Adds up to two toolbar items, each only when its string is non-empty; both links are
        /// made absolute against the configured base URL when clicked.
        /// </summary>
        private void Timetables(BusServiceItemViewModel service)
        {
            if (!string.IsNullOrEmpty(service.TimetablePdf))
            {
                var downloadTimetable = new ToolbarItem
                {
                    Text = Dralenix.App.Resources.AppResources.TimetablePDF,
                    IconImageSource = new Dralenix.App.Converters.FontAwesomeConverter().Convert("fas, download", null, Color.White, System.Globalization.CultureInfo.CurrentCulture) as ImageSource
                };
                downloadTimetable.Clicked += async (object sender, EventArgs e) =>
                {
                    await Browser.OpenAsync(service.FullyQualifiedTimetablePdf(App.Current.CompanyConfiguration.Urls.DralenixBase), BrowserLaunchMode.SystemPreferred);
                };
                ToolbarItems.Add(downloadTimetable);
            }

            if (!string.IsNullOrEmpty(service.TimetableUrl))
            {
                var downloadTimetable = new ToolbarItem
                {
                    Text = Dralenix.App.Resources.AppResources.Timetable,
                    IconImageSource = new Dralenix.App.Converters.FontAwesomeConverter().Convert("fas, calendar-alt", null, Color.White, System.Globalization.CultureInfo.CurrentCulture) as ImageSource
                };
                downloadTimetable.Clicked += async (object sender, EventArgs e) =>
                {
                    await Browser.OpenAsync(service.FullyQualifiedTimetableUrl(App.Current.CompanyConfiguration.Urls.DralenixBase), BrowserLaunchMode.SystemPreferred);
                };
                ToolbarItems.Add(downloadTimetable);
            }
        }

        private void IsShowingFares()
        {
            // The fares item has an icon but no text, and it opens the fare calculator for this
            // service.
            if (App.Current.CompanyConfiguration.AppConfiguration.DralenixPassenger.HasFares)
            {
                var downloadTimetable = new ToolbarItem
                {
                    IconImageSource = new Dralenix.App.Converters.FontAwesomeConverter().Convert("fas, pound-sign", null, Color.White, System.Globalization.CultureInfo.CurrentCulture) as ImageSource
                };
                downloadTimetable.Clicked += ShowFares_Clicked;
                ToolbarItems.Add(downloadTimetable);
            }
        }

        protected override void OnDisappearing()
        {
            // Clearing StartEnd makes the next OnAppearing rebuild the start/end pins, because
            // that step is skipped while StartEnd has entries.
            MyMap.RouteCoordinates = null;
            MyMap.StartEnd = null;
            MyMap.Pins.Clear();
            // Ends the current polling chain: its next re-arm check sees a different generation.
            liveBusesGeneration++;
            base.OnDisappearing();
        }
        
        protected override async void OnAppearing()
        {
            MyMap.MapType = MapType.Street;
            MyMap.TrafficEnabled = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.MapTrafficLayer;
            busStopPositions = ViewModel.Items.Select(x => new Position(x.Latitude, x.Longitude)).ToList();
            // After OnDisappearing this is always null, so the pins are rebuilt on each visit; it
            // is skipped only if StartEnd still has entries.
            if (MyMap.StartEnd == null || !MyMap.StartEnd.Any())
            {
                // On a circular route a single Start pin with the start/end label is used, so two
                // pins do not overlap at one spot.
                if (StartEndAreTheSame(busStopPositions))
                {
                    MyMap.StartEnd = new List<JourneyPin>
                    {
                        new JourneyPin
                            {
                                Position = busStopPositions.FirstOrDefault(),
                                Atcocode = ViewModel.Items.FirstOrDefault().Atcocode,
                                Label = Dralenix.App.Resources.AppResources.PinStartEnd,
                                Type = JourneyPinType.Start
                            }
                        };
                }
                else
                {
                    MyMap.StartEnd = new List<JourneyPin>{
                             new JourneyPin
                                 {
                                     Position = busStopPositions.FirstOrDefault(),
                                     Atcocode = ViewModel.Items.FirstOrDefault().Atcocode,
                                     Label = Dralenix.App.Resources.AppResources.PinStart,
                                     Type = JourneyPinType.Start
                                 }
                        , new JourneyPin
                            {
                                Position = busStopPositions.LastOrDefault(),
                                Atcocode = ViewModel.Items.LastOrDefault().Atcocode,
                                Label = Dralenix.App.Resources.AppResources.PinEnd,
                                Type = JourneyPinType.End
                            }
                    };
                }
                foreach (var pin in MyMap.StartEnd)
                {
                    // Each start/end pin opens the stop details for its Atcocode and suppresses
                    // the default info window.
                    pin.MarkerClicked += async (object s, PinClickedEventArgs args) =>
                    {
                        args.HideInfoWindow = true;
                        var selectedBusstop = ((JourneyPin)s).Atcocode;
                        await BusStopSelected(selectedBusstop);
                    };
                    MyMap.Pins.Add(pin);
                }
            }

            if (ViewModel.Waypoints != null && ViewModel.Waypoints.Any())
            {
                // The route line is drawn on the main thread, and only when the constructor
                // received waypoints.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    MyMap.RouteCoordinates = WaypointGroup.Convert(ViewModel.Waypoints.ToList());
                });
            }


            // Stop pins and the map fit are applied on the main thread; any exception here is
            // swallowed and leaves the map without stop pins.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    MyMap.MoveToRegionWithZoom(busStopPositions);
                    MyMap.BusStops = ViewModel.Items.Select(x =>
                    {
                        var newPosition = new BusStopPin
                        {
                            Position = new Position(x.Latitude, x.Longitude),
                            Atcocode = x.Atcocode,
                            Label = x.Name,
                            Type = BusStopPinType.Busstop
                        };
                        return newPosition;
                    }).ToList();

                    foreach (var pin in MyMap.BusStops)
                    {
                        pin.MarkerClicked += async (object s, PinClickedEventArgs args) =>
                        {
                            args.HideInfoWindow = true;
                            var selectedBusstop = ((BusStopPin)s).Atcocode;
                            await BusStopSelected(selectedBusstop);
                        };
                        MyMap.Pins.Add(pin);
                    }
                }
                catch (Exception)
                {
                }
            });

            // The generation is captured before the first fetch is awaited. If the user leaves
            // during that fetch (e.g. 3 becomes 4), no polling chain starts.
            var generation = liveBusesGeneration;
            await GetLiveBuses();
            if (generation == liveBusesGeneration)
                StartLiveBusesTimer();
            // The list starts at one third of the screen, e.g. 2400 px at density 3 gives 800
            // units, so the height is about 266.7.
            ItemList.HeightRequest = mainDisplayInfo.Height / mainDisplayInfo.Density / 3.0;
            base.OnAppearing();
        }
        
        private async void SetMapUserLocation()
        {
            try
            {
                // Waits at most 2 seconds for a fix; the user's dot is shown only if a location
                // comes back, and any failure leaves it hidden.
                var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(2)));
                if (location != null)
                {
                    MyMap.IsShowingUser = true;
                }
            }
            catch (Exception)
            {
                //failed - but this isn't 100% critical so just fail silently.
            }
        }

        private bool StartEndAreTheSame(List<Position> busStopPositions)
        {
            var start = busStopPositions.FirstOrDefault();
            var end = busStopPositions.LastOrDefault();
            // Exact coordinate equality is used; an empty list compares two default (0,0)
            // positions and returns true.
            return end.Latitude == start.Latitude && end.Longitude == start.Longitude;
        }

        private void StartLiveBusesTimer()
        {
            var generation = liveBusesGeneration;
            // A one-shot timer (the callback returns false) that re-arms only after the fetch
            // finishes, so fetches never overlap and start about 15 seconds plus fetch time apart.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(15), () =>
                 {
                     // The fetch runs outside the timer callback, which returns at once; the
                     // re-arm check is posted back to the main thread once GetLiveBuses completes.
                     Task.Factory.StartNew(async () =>
                     {
                         await GetLiveBuses();
                         Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                         {
                             // Re-arming is tied to the visit the chain was started in, so
                             // leaving the page ends the polling chain after the fetch already in
                             // flight; OnAppearing starts a fresh chain when the page returns.
                             if (generation == liveBusesGeneration)
                                 StartLiveBusesTimer();
                         });
                     });
                     return false;
                 });
        }

        private async Task GetLiveBuses()
        {
            try
            {
                // The "km" and empty-string arguments are passed as they stand; whether buses not
                // in service are included comes from company configuration.
                var liveBus = await App.Current.ApiService.LiveBusesRealTime(ViewModel.Service.Service, ViewModel.Service.TicketerCode, "km", "", App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.ShowBusesNotInService);

                BusList = liveBus.Result;
                // Only buses whose DirectionRef matches the page's direction name, ignoring case,
                // become pins; a bearing that is missing or cannot be parsed becomes -1.
                var buses = BusList
                    .Where(x => x.DirectionRef.ToLower() == tripDirection.ToString().ToLower())
                    .Select(s => new BusPin
                    {
                        Type = PinType.Generic,
                        Position = s.Latitude.GetPosition(s.Longitude),
                        VehicleRef = s.VehicleRef,
                        Bearing = double.TryParse(s.Bearing, out double bearing) ? bearing : -1,
                        Label = s.DestinationStopName ?? "",
                        Address = s.VehicleRef ?? "",
                    })
                    .ToList();

                // Old BusPin markers are removed before the new ones are added, so bus pins don't
                // pile up across polls while stop and start/end pins stay.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    MyMap.BusLocations = buses;
                    MyMap.ClearPins(typeof(BusPin));
                    foreach (var pin in buses)
                    {
                        pin.MarkerClicked += async (object s, PinClickedEventArgs args) =>
                        {
                            args.HideInfoWindow = true;
                            var selectedBus = ((BusPin)s).VehicleRef;
                            await BusSelected(selectedBus);
                        };
                        MyMap.Pins.Add(pin);
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switches the bottom panel to the bus, centres on it and collapses the list one step. If
        /// the vehicle is no longer in BusList, the null result throws and is swallowed after the
        /// panels are cleared.
        /// </summary>
        private async Task BusSelected(string vehicle)
        {
            try
            {
                BusStopModal.BusStop = null;
                var findBus = BusList.Find(x => x.VehicleRef == vehicle);
                BusModal.Vehicle = findBus;
                var position = new LocationModel(findBus.Latitude, findBus.Longitude);
                MyMap.MoveToRegionWithZoom(new List<Position> { { new Position(position.Latitude, position.Longitude) } });
                MyMap.SetOffsetCentre(0, (float)(this.MyMap.Height - 20));
                // A simulated Down swipe shrinks the list to one third, or to zero if it is
                // already at or below a third.
                OnSwiped(null, new SwipedEventArgs(null, SwipeDirection.Down));
            }
            catch (Exception)
            { }
        }

        private async Task BusStopSelected(string atcocode)
        {
            try
            {
                BusModal.Vehicle = null;
                // First throws when no stop matches; the catch swallows it, leaving the bus panel
                // cleared.
                var findBusStop = ViewModel.Items.First(x => x.Atcocode == atcocode);
                BusStopModal.BusStop = findBusStop;
                var latitude = findBusStop.Latitude;
                var longitude = findBusStop.Longitude;
                MyMap.MoveToRegionWithZoom(new List<Position> { { new Position(latitude, longitude) } });
                OnSwiped(null, new SwipedEventArgs(null, SwipeDirection.Down));
            }
            catch (Exception)
            { }

        }

        /// <summary>
        /// Opens the departures page for a tapped stop; setting SelectedItem to null at the end
        /// fires this handler again, and the first guard ends that call.
        /// </summary>
        private async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }
            if (!(e.SelectedItem is BusStopViewModel item))
            {
                return;
            }
            //Last stop can't be selected as no more journey after.
            if (ViewModel.Items.IndexOf(item) == ViewModel.Items.Count - 1)
            {
                return;
            }
            // IsBusy blocks a second push for the same stop while the first navigation is still
            // awaited.
            if (!item.IsBusy)
            {
                item.IsBusy = true;
                await ((App)Application.Current).MainPage.Navigation.PushAsync(new BusStopDeparturesPage(item, ViewModel.Service, tripDirection));
                item.IsBusy = false;
            }
            ((ListView)sender).SelectedItem = null;

        }

        /// <summary>
        /// Snaps the list between three heights, 0, one third and the full screen, with a 400 ms
        /// spring animation at 16 ms frames. E.g. with an 800-unit screen the third is about 266.7:
        /// at that height Up goes to 800 and Down goes to 0.
        /// </summary>
        void OnSwiped(object sender, SwipedEventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Action<double> callback = input => ItemList.HeightRequest = input;
                var startHeight = ItemList.Height;
                var halfScreenHeight = mainDisplayInfo.Height / mainDisplayInfo.Density / 3.0;
                uint rate = 16;
                uint length = 400;
                Easing easing = Easing.SpringOut;
                switch (e.Direction)
                {
                    case SwipeDirection.Up:
                        BusModal.HasStatus = false;
                        // At or above a third, Up expands to the full screen; below it, Up only
                        // reaches the third.
                        if (startHeight >= halfScreenHeight)
                        {
                            ItemList.Animate("HeightRequest", callback, startHeight, (mainDisplayInfo.Height / mainDisplayInfo.Density), rate, length, easing);
                        }
                        else
                        {
                            ItemList.Animate("HeightRequest", callback, startHeight, halfScreenHeight, rate, length, easing);
                        }
                        break;
                    case SwipeDirection.Down:
                        if (startHeight > halfScreenHeight)
                        {
                            ItemList.Animate("HeightRequest", callback, startHeight, halfScreenHeight, rate, length, easing);
                        }
                        else
                        {
                            ItemList.Animate("HeightRequest", callback, startHeight, 0, rate, length, easing);
                            // The bus status is shown only once the list is fully collapsed, and
                            // it is hidden again by any Up swipe.
                            BusModal.HasStatus = true;
                        }
                        break;
                }
            });
        }

        private void ResizeList(object sender, EventArgs e)
        {
            // Acts as a toggle: a visible list collapses one step, and a fully hidden list expands
            // to a third.
            OnSwiped(sender, new SwipedEventArgs(null, ItemList.Height > 0 ? SwipeDirection.Down : SwipeDirection.Up));
        }

        private async void ShowFares_Clicked(object sender, EventArgs e)
        {
            await NavigationHelper.FareCalculatorPage(ViewModel.Service);
        }

        private void UnselectBus(object sender, EventArgs e)
        {
            // Undoes the offset applied by BusSelected, then fits the map back to all stops.
            MyMap.ResetOffsetCenter();
            MyMap.MoveToRegionWithZoom(busStopPositions);
        }

        private void Save_Clicked(object sender, EventArgs e)
        {
            // IsBusy guards against a second tap while the favourites update is running; the saved
            // flag flips together with the matching success message.
            if (!ViewModel.IsBusy)
            {
                ViewModel.IsBusy = true;
                if (ViewModel.IsSaved)
                {
                    Favourites.RemoveService(ViewModel.Service, App.Current.SettingsService.Region?.Id);
                    ViewModel.IsSaved = false;
                    Modal.Success(Dralenix.App.Resources.AppResources.Removed, Dralenix.App.Resources.AppResources.RemovedToFavourites);
                }
                else
                {
                    Favourites.AddService(ViewModel.Service, App.Current.SettingsService.Region?.Id);
                    Modal.Success(Dralenix.App.Resources.AppResources.Saved, Dralenix.App.Resources.AppResources.AddedToFavourites);
                    ViewModel.IsSaved = true;
                }
                ViewModel.IsBusy = false;
            }
        }
    }
}
