/*
 * Shows a map and a list of bus stops near the device, where each stop row is followed by its
 * departure rows. The constructor fills the bound list with rows from TelraVoUtil.DummyData, puts
 * a fixed DepartureViewModel after each one, and pins a fixed position. OnAppearing empties the
 * list, checks location permission through CheckPermissions, and reads the last known location. It
 * then replaces both the list and the map pins with the results of StopsNearbyAsync. Alert_Item is
 * reached through the view model's AlertItemCommand. It keeps at most one stop marked AlertOnly
 * and stores that stop in App.Current.AlertOnlyBusStop, which OnAppearing reads back when it
 * rebuilds the rows.
 */
using Dralenix.App.ViewModels.Service;
using Dralenix.App.ViewModels.Travel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using static Xamarin.Forms.Internals.Profile;
using GeoPosition = Xamarin.Essentials.Location;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusStopsNearbyPage : ContentPage
    {
        /// <summary>
        /// A plain cast of BindingContext. It works only after the constructor has assigned the
        /// view model, and it throws if BindingContext is ever set to another type.
        /// </summary>
        private BusStopNearbyListViewModel ViewModel => (BusStopNearbyListViewModel)BindingContext;

        public BusStopsNearbyPage()
        {
            Title = "";

            var items = new List<object>();
            // Each row from DummyData is followed by the same hard-coded departure, so the list
            // alternates between the two kinds of row.
            foreach (var item in Dralenix.App.Utils.TelraVoUtil.DummyData(false))
            {
                items.Add(item);
                items.Add(
                new DepartureViewModel()
                {
                    Destination = "Somewhere",
                    Service = "123",
                    Operator = new Dralenix.App.Services.Models.Api.Response.TelraVo.OperatorModel(),
                    Name = "123",
                    Origin = "Start",
                    Towards = "End",
                    RealTimeMinutes = 2,
                    RealTime = true,
                    RealTimeStatus = Dralenix.App.Services.Models.ApiV2.Response.BusTimingStatus.InTransit,
                    Time = new DepartureTimeViewModel(new Dralenix.App.Services.Utils.TimeResult()
                    {
                        Time = "14:34",
                        Minutes = "14"
                    })

                }
             );
            }

            BindingContext = new BusStopNearbyListViewModel()
            {
                Items = new ObservableCollection<object>(items)
            };

            InitializeComponent();

            // A fixed starting point, shown inside a one-mile radius until OnAppearing moves the
            // map to the device.
            Position position = new Position(51.5255, -0.08222);

            Pin pin = new Pin
            {
                Type = PinType.Place,
                Position = position,
                Label = ""
            };

            
            MyMap.Pins.Add(pin);
            MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(1.0)));
            // Row buttons send a stop's atcocode string through this command to Alert_Item.
            ViewModel.AlertItemCommand = new Command<string>(Alert_Item);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The sample rows give way to the stops nearest the device, each followed by its next
            // departures; without a location the list stays empty and the user is told why.
            ViewModel.Items = new ObservableCollection<object>();
            // CheckPermissions returns false on refusal, on an Unknown status or on any exception,
            // so the list stays empty.
            if (!await CheckPermissions())
            {
                return;
            }
            var location = await App.Current.GetLastLocationAsync();
            if (location == null)
            {
                await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.LocationNeededTitle, Dralenix.App.Resources.ErrorResources.LocationNeeded);
                return;
            }
            try
            {
                // The invariant culture keeps the decimal point as a dot, so the value is sent as
                // 51.5255 and not as "51,5255" on a device using a comma locale.
                var nearby = await App.Current.TelraVoApiService.StopsNearbyAsync(location.Latitude.ToString(CultureInfo.InvariantCulture), location.Longitude.ToString(CultureInfo.InvariantCulture), true, 5);
                var position = new Position(location.Latitude, location.Longitude);
                // Removes every earlier pin, including the constructor's fixed one, before the
                // device pin and the stop pins are added.
                MyMap.Pins.Clear();
                MyMap.Pins.Add(new Pin { Type = PinType.Place, Position = position, Label = "" });
                var items = new List<object>();
                foreach (var stop in nearby.Items)
                {
                    var busStop = BusStopViewModel.Convert(stop);
                    // Restores the stop selected in an earlier visit, matched by atcocode, so the
                    // mark survives each rebuild in OnAppearing.
                    busStop.AlertOnly = App.Current.AlertOnlyBusStop?.Atcocode == busStop.Atcocode;
                    items.Add(busStop);
                    items.AddRange(stop.Items.Select(x => new DepartureViewModel(x)));
                    MyMap.Pins.Add(new Pin { Type = PinType.Generic, Position = new Position(busStop.Latitude, busStop.Longitude), Label = busStop.Name, Address = busStop.LocalityIndicatorOrBearing });
                }
                ViewModel.Items = new ObservableCollection<object>(items);
                MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(1.0)));
            }
            catch (Exception ex)
            {
                // This runs for a failure anywhere in the fetch or the loop. The pins already
                // added before the failure stay on the map, while the list stays empty.
                await App.Current.DisplayErrorMessage(Dralenix.App.Resources.AppResources.BusStopsNearby, string.Format(Dralenix.App.Resources.ErrorResources.CannotGetDepartures, ex.Message));
            }
        }

        async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (ListView)sender;
            // Clearing the selection keeps no row highlighted. Doing so raises this handler again
            // with a null item, which does no harm because it only reads sender.
            item.SelectedItem = null;
        }

        /// <summary>
        /// Toggles the mark on the matching stop and clears it on every other stop. Example: with A
        /// marked, tapping A leaves no stop marked and the global value null, while tapping B marks
        /// B, stores B and unmarks A.
        /// </summary>
        private void Alert_Item(string atcocode)
        {
            // Cleared first so that turning the mark off leaves nothing stored.
            App.Current.AlertOnlyBusStop = null;

            foreach (var viewModelItem in ViewModel.Items)
            {
                // Departure rows share the collection and are skipped.
                if (viewModelItem is BusStopViewModel)
                {
                    BusStopViewModel item = (BusStopViewModel)viewModelItem;

                    if (item.Atcocode == atcocode)
                    {
                        item.AlertOnly = !item.AlertOnly;

                        if (item.AlertOnly)
                        {
                            App.Current.AlertOnlyBusStop = item;
                        }
                    }
                    else
                    {
                        item.AlertOnly = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the final status is Granted. Any exception is swallowed and
        /// counts as not granted.
        /// </summary>
        async Task<bool> CheckPermissions()
        {
            try
            {

                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    // The explanation is shown only when the plugin reports that one should be,
                    // and always before the system prompt.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.LocationNeedAccessTitle, Dralenix.App.Resources.ErrorResources.LocationNeedAccessForTelraVo);
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });

                    // If the result has no entry for Location, status keeps its earlier value,
                    // which is not Granted.
                    if (results.ContainsKey(Permission.Location))
                    {
                        status = results[Permission.Location];
                    }
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.LocationDeniedTitle, Dralenix.App.Resources.ErrorResources.LocationDenied);
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
