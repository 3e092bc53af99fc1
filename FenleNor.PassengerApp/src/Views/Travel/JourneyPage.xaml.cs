/*
 * Shows one bus journey on a map: the stops of a chosen route pattern, start and end pins, the
 * route line, and the live position of one vehicle, refreshed every eight seconds. On appearing,
 * the page starts a 30-second countdown refresh if a booking was passed in. It then loads the
 * region's services to find the route pattern, draws the map, fetches live buses once and starts
 * polling. The integer timersGeneration is shared state: each timer and each appearance captures
 * it, and carries on only while OnDisappearing has not incremented it. Map changes are made on the
 * main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dralenix.App.Controls;
using Dralenix.App.Extensions;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Utils;
using FenleNor.PassengerApp.ViewModels;
using FenleNor.PassengerApp.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Dralenix.App.ViewModels.Travel;
using Dralenix.App.ViewModels.Booking;
using Location = Xamarin.Essentials.Location;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JourneyPage : ContentPage
    {
        /// <summary>
        /// Both constructors assign a JourneyViewModel before InitializeComponent, so this cast
        /// succeeds once the page is built.
        /// </summary>
        JourneyViewModel ViewModel => (JourneyViewModel)BindingContext;
        /// <summary>
        /// Counts page disappearances; code that captured an older value stops instead of
        /// rescheduling.
        /// </summary>
        int timersGeneration;

        private RegionModel region;
        private TelraVoServicesModel services;

        private ServiceItemBasicViewModel service;
        private int journeyPatternId;
        private string vehicleRef;

        private GeolocationRequest _GeoRequest;

        /// <summary>
        /// Design-time constructor that fills the stop list from dummy data and leaves service,
        /// region and journeyPatternId unset.
        /// </summary>
        public JourneyPage()
        {
            // For previewing only
            BindingContext = new JourneyViewModel
            {
                Items = TelraVoUtil.DummyData(false).ToObservableCollection()
            };
            InitializeComponent();

            SetMapUserLocation();
        }

        /// <summary>
        /// Live buses are filtered by equality with vehicleRef, so left null it matches only feed
        /// entries whose VehicleRef is null; a non-null booking enables the departure countdown in
        /// OnAppearing.
        /// </summary>
        public JourneyPage(ServiceItemBasicViewModel service, int journeyPatternId, string vehicleRef = null, MyBookingViewModel booking = null)
        {
            this.service = service;
            this.journeyPatternId = journeyPatternId;
            this.vehicleRef = vehicleRef;

            MyMap = new Dralenix.App.Controls.BusTrackerMap();
            // The region's Id decides which services GetServices loads.
            region = App.Current.SettingsService.Region;
            BindingContext = new JourneyViewModel
            {
                Booking = booking,
            };
            InitializeComponent();

            SetMapUserLocation();
        }

        /// <summary>
        /// Finds the service whose LiveOperatorServiceLineId equals service.Id, then the pattern
        /// whose DraleNixRouteRefs contain journeyPatternId; First throws when nothing matches, and
        /// OnAppearing's catch then ends the sequence before the map is drawn.
        /// </summary>
        async Task GetServices()
        {
            services = await App.Current.DataManagementService.GetServicesForRegionAsync(region.Id);

            var serviceItem = services.Items.First(x => x.LiveOperatorServiceLineId == service.Id);
            ViewModel.Service = serviceItem;

            var joruneyPattern = serviceItem.JourneyPatterns.First(x => x.DraleNixRouteRefs.Contains(journeyPatternId));

            if (joruneyPattern != null)
            {
                List<BusStopViewModel> busStops = new List<BusStopViewModel>();
                for (int i = 0; i < joruneyPattern.JourneyPatterns.Count; i++)
                {
                    // First and last flags come from the index: with three stops, index 0 is first
                    // and index 2 is last because 2 + 1 == 3.
                    busStops.Add(BusStopViewModel.Convert(item: joruneyPattern.JourneyPatterns[i], isFirst: i == 0, isLast: i + 1 == joruneyPattern.JourneyPatterns.Count));
                }

                ViewModel.Items = busStops.ToObservableCollection();
                ViewModel.Waypoints = joruneyPattern.Waypoints.ToObservableCollection();
            }
        }

        /// <summary>
        /// Clearing StartEnd matters because SetUpMap draws only when it is null or empty, so the
        /// next appearance redraws the route from fresh data.
        /// </summary>
        protected override void OnDisappearing()
        {
            MyMap.RouteCoordinates = null;
            MyMap.StartEnd = null;
            MyMap.Pins.Clear();
            // Stops both timers at their next tick, also when the page shows again before it.
            timersGeneration++;
            base.OnDisappearing();
        }

        /// <summary>
        /// Order matters: the stops must be loaded before SetUpMap reads ViewModel.Items, and
        /// ViewModel.Service must be set before GetLiveBuses uses its name and code.
        /// </summary>
        protected override async void OnAppearing()
        {
            MyMap.MapType = MapType.Street;
            MyMap.TrafficEnabled = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.MapTrafficLayer;
            base.OnAppearing();

            try
            {
                if (ViewModel.Booking != null)
                {
                    StartDepartureTimer();
                }

                // Captured before the awaits, so if the page disappears during loading the polling
                // timer is not started for this visit.
                var generation = timersGeneration;
                await GetServices();

                SetUpMap();

                await GetLiveBuses();

                if (generation == timersGeneration)
                    StartLiveBusesTimer();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Requests a best-accuracy fix with a 200 ms timeout and turns on the user marker only
        /// when a location comes back; any failure leaves it off.
        /// </summary>
        private async void SetMapUserLocation()
        {
            try
            {
                /// Get user location and set it on the map
                _GeoRequest = new GeolocationRequest(GeolocationAccuracy.Best,
                    TimeSpan.FromMilliseconds(200));
                var userLocation = await Xamarin.Essentials.Geolocation.GetLocationAsync(_GeoRequest);
                if (userLocation != null)
                {
                    MyMap.IsShowingUser = true;
                }
            }
            catch (Exception)
            {
            }
        }

        void SetUpMap()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Skips drawing when start and end pins already exist, which is the case until
                // OnDisappearing clears them.
                if (MyMap.StartEnd == null || !MyMap.StartEnd.Any())
                {
                    // With no stops, FirstOrDefault and LastOrDefault both yield the default
                    // Position, so both pins sit at latitude 0, longitude 0.
                    var positions = ViewModel.Items.Select(x => new Position(x.Latitude, x.Longitude)).ToList();

                    MyMap.StartEnd = new List<JourneyPin>
                    {
                        new JourneyPin() {Type = JourneyPinType.Start, Position = positions.FirstOrDefault(), Label = AppResources.PinStart },
                        new JourneyPin() {Type = JourneyPinType.End, Position = positions.LastOrDefault(), Label = AppResources.PinEnd  },
                    };

                    foreach (var pin in MyMap.StartEnd)
                    {
                        MyMap.Pins.Add(pin);
                    }

                    // Zooms so that every stop position is in view.
                    MyMap.MoveToRegionWithZoom(positions);
                    
                    if (ViewModel.Waypoints != null && ViewModel.Waypoints.Any())
                    {
                         // The route line is drawn only when the pattern supplied waypoints;
                         // otherwise only pins are shown.
                         MyMap.RouteCoordinates = WaypointGroup.Convert(ViewModel.Waypoints.ToList());
                    }
                }
            });
        }

        private void StartDepartureTimer()
        {
            var generation = timersGeneration;
            Device.StartTimer(TimeSpan.FromSeconds(30), () =>
            {
                // Raising change notices makes bindings re-read DepartsIn and ShowCountdown, which
                // are recomputed on each read rather than stored.
                ViewModel.Booking.RaisePropertyChanged(() => ViewModel.Booking.DepartsIn);
                ViewModel.Booking.RaisePropertyChanged(() => ViewModel.Booking.ShowCountdown);
                // Returning true while the visit it started in lasts keeps the 30-second countdown
                // refresh alive while the page is shown and ends it on the first tick after the page
                // disappears.
                return generation == timersGeneration;
            });
        }

        private void StartLiveBusesTimer()
        {
            var generation = timersGeneration;
            Device.StartTimer(TimeSpan.FromSeconds(8), () =>
            {
                // The tick returns false so Device.StartTimer never repeats on its own; the next
                // 8-second tick is scheduled only after this fetch finishes, so slow responses
                // never overlap, and polling stops once the page has disappeared.
                Task.Factory.StartNew(async () =>
                {
                    await GetLiveBuses();

                    // timersGeneration is read on the main thread, where OnDisappearing moves it on,
                    // so the decision to reschedule sees the current page state.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (generation == timersGeneration)
                        {
                            StartLiveBusesTimer();
                        }
                    });
                });

                return false;
            });
        }

        /// <summary>
        /// Asks the real-time API for vehicles on this service by name and vehicle monitoring code,
        /// keeps only the tracked vehicle, and replaces the bus pins on the map.
        /// </summary>
        private async Task GetLiveBuses()
        {
            try
            {
                var locationResponse = await App.Current.ApiService.LiveBusesRealTime(ViewModel.Service.Name, ViewModel.Service.VehicleMonitoringCode, "km", "", true);

                // A bearing that does not parse becomes -1, and missing destination or vehicle
                // text becomes an empty string so pins never get null labels.
                var buses = locationResponse.Result.Where(x => x.VehicleRef == vehicleRef).Select(s => new BusPin
                {
                    Type = PinType.Generic,
                    Position = StringExtension.GetPosition(s.Latitude, s.Longitude),
                    VehicleRef = s.VehicleRef,
                    Bearing = double.TryParse(s.Bearing, out double bearingTemp) ? bearingTemp : -1,
                    Label = s.DestinationStopName ?? "",
                    Address = s.VehicleRef ?? ""
                }).ToList();

                // Pins and BusLocations belong to the map control, so they are changed on the main
                // thread even when polling runs on a worker task.
                Device.BeginInvokeOnMainThread(() =>
                {
                    MyMap.BusLocations = buses;
                    // Only BusPin entries are removed, so the start and end pins stay while the
                    // vehicle's old position is replaced.
                    MyMap.ClearPins(typeof(Dralenix.App.Controls.BusPin));
                    foreach (var pin in buses)
                    {
                        MyMap.Pins.Add(pin);
                    }
                });

            }
            catch (Exception)
            {
            }
        }

        private void Booking_Tapped(object sender, EventArgs e)
        {
            // Returns to the root page first and then opens the bookings list.
            Navigation.PopToRootThenNavigate(new MyBookingsPage());
        }
    }
}
