using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Gms.Maps;
using Dralenix.App.Controls;
using FenleNor.PassengerApp.Views.Components;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    /// <summary>
    /// Vehicles, their status, the live buses of a service on the bus tracker map and the map's renderer.
    /// Coastal Commuter's C3 has one bus, FC401 (7 minutes late, busy, cleaned 30 hours ago); Harbour's H1 has none.
    /// </summary>
    public class VehiclesTests
    {
        /// <summary>
        /// Where the server says the bus is now (its latitude, longitude and direction).
        /// </summary>
        static (double Lat, double Lng, string Direction) ServerBus(Phone phone)
        {
            using var http = new HttpClient();
            var bus = JsonDocument.Parse(http.GetStringAsync(phone.Server.BaseUrl + "api/v1/live/buses?service=C3&code=C3").Result)
                .RootElement.GetProperty("result")[0];
            return (double.Parse(bus.GetProperty("latitude").GetString()), double.Parse(bus.GetProperty("longitude").GetString()), bus.GetProperty("directionRef").GetString());
        }

        /// <summary>
        /// The bus markers the map shows: their number on the screen and position.
        /// </summary>
        static (string Number, double Lat, double Lng)[] BusMarkers(string screen) =>
            Regex.Matches(screen, @"marker (\d+): bus_marker\S* (-?[\d.]+),(-?[\d.]+)")
                .Select(m => (m.Groups[1].Value, double.Parse(m.Groups[2].Value), double.Parse(m.Groups[3].Value))).ToArray();

        static GoogleMap NativeMap(BusTrackerMap map) => ((Xamarin.Forms.Maps.Android.MapRenderer)Platform.GetRenderer(map)).Control.Map;

        #region Jobs

        [Fact]
        public void Vehicles_ListTheRegionsVehicles_AndTappingOneShowsItsStatus()
        {
            using var phone = TravelTests.Home("Coastal Commuter");

            phone.Tap("Vehicle status");
            var screen = phone.WaitFor("FC401");
            Assert.Contains("1. Bus 401 | FC401", screen);

            phone.Tap("Bus 401");
            screen = phone.WaitFor("Last cleaned");
            Assert.Contains("7 mins late", screen);
            Assert.Contains("Last cleaned 1 day ago", screen);
            Assert.Contains("Busy", screen);
            Assert.Contains("#FC401", screen);
            Assert.Contains("Double Decker", screen);
            Assert.Contains(phone.Server.Log, l => l.StartsWith("GET /api/v2/vehicles/FC401?"));
        }

        [Fact]
        public void BusTracker_ShowsTheServicesBusWhereTheServerHasIt_AndTheRefreshMovesIt()
        {
            using var phone = TravelTests.Home("Coastal Commuter");
            phone.Tap("Services");
            phone.WaitFor("Milford on Sea Green 3 stops");

            // The journey the bus is on now: outbound leaves New Milton Station, inbound leaves Milford on Sea Green.
            phone.Tap(ServerBus(phone).Direction == "outbound" ? "New Milton Station 3 stops" : "Milford on Sea Green 3 stops");
            var bus = BusMarkers(phone.WaitFor("bus_marker")).Single();
            var server = ServerBus(phone);
            Assert.InRange(bus.Lat, server.Lat - 0.003, server.Lat + 0.003);
            Assert.InRange(bus.Lng, server.Lng - 0.003, server.Lng + 0.003);

            // Tapping the bus opens its card and scrolls the map so the bus sits clear of the card.
            var map = (BusTrackerMap)DeviceScreen.CurrentPage.FindByName("MyMap");
            var native = NativeMap(map);
            // The renderer draws buses above the stops (z-index 2).
            var marker = native.Markers.Single(m => m.Options.ZIndex == 2f);
            phone.Tap("marker " + bus.Number);
            var screen = phone.WaitFor("7 mins late");
            Assert.Contains("Towards", screen);
            Assert.Equal((0f, (float)(map.Height - 20)), native.LastScroll);

            // The page asks again every 15 seconds: the bus is drawn afresh where the server now has it.
            var until = DateTime.Now.AddSeconds(25);
            while (Device.InvokeOnMainThreadAsync(() => native.Markers.Contains(marker)).Result && DateTime.Now < until)
                System.Threading.Thread.Sleep(200);
            bus = BusMarkers(DeviceScreen.Show()).Single();
            server = ServerBus(phone);
            Assert.DoesNotContain(marker, native.Markers);
            Assert.InRange(bus.Lat, server.Lat - 0.003, server.Lat + 0.003);
            Assert.InRange(bus.Lng, server.Lng - 0.003, server.Lng + 0.003);
        }

        [Fact]
        public void VehicleTimingStatus_ShowsTheServersTiming_AndNoLiveTimesForAnUnknownVehicle()
        {
            using var phone = TravelTests.Home("Coastal Commuter");

            VehicleTimingStatusComponent component = null;
            phone.Open(() => new ContentPage { Content = component = new VehicleTimingStatusComponent { VehicleRef = "FC401" } });
            var screen = phone.WaitFor("7 mins");
            Assert.Contains("Late", screen);

            Device.BeginInvokeOnMainThread(() => component.VehicleRef = "XX999");
            screen = phone.WaitFor("No live times");
            Assert.DoesNotContain("7 mins", screen);
        }

        [Fact]
        public void MapRenderer_DrawsTheRouteAndThePinsOnTheGoogleMap()
        {
            using var phone = TravelTests.Home("Harbour Commuter");
            phone.Tap("Services");
            var screen = phone.WaitFor("busstop_16_primary");

            var map = (BusTrackerMap)DeviceScreen.CurrentPage.FindByName("MyMap");
            var native = NativeMap(map);
            Assert.Equal("BusTrackerMapRenderer", Platform.GetRenderer(map).GetType().Name);
            var line = Assert.Single(native.Polylines).Options;
            Assert.Equal(map.RouteCoordinates[0].Select(p => (p.Latitude, p.Longitude)), line.Points.Select(p => (p.Latitude, p.Longitude)));
            Assert.Equal((int)Android.Graphics.Color.ParseColor(map.RouteCoordinates[0].Colour), line.Color);
            // One marker a pin: the combined start/end tooltip and the four stops, each with its drawable.
            Assert.Equal(map.Pins.Count, native.Markers.Count);
            Assert.Contains("tooltip_start 50.75830,-1.52940", screen);
            Assert.Equal(4, Regex.Matches(screen, "busstop_16_primary").Count);
        }

        #endregion

        #region Rules

        [Fact]
        public void LiveBuses_OnlyTheBusesGoingThePagesWayAreDrawn()
        {
            using var phone = TravelTests.Home("Coastal Commuter");
            phone.Tap("Services");
            phone.WaitFor("Milford on Sea Green 3 stops");

            phone.Tap(ServerBus(phone).Direction == "outbound" ? "Milford on Sea Green 3 stops" : "New Milton Station 3 stops");
            var screen = phone.WaitFor("busstop_16_primary");

            Assert.Contains(phone.Server.Log, l => l.StartsWith("GET /api/v1/live/buses?service=C3&code=C3&units=km"));
            Assert.Empty(BusMarkers(screen));
        }

        #endregion
    }
}
