/*
 * Tests bus travel pages against a fake server whose seed data the tests change while they run.
 * Home enters a region as a guest and waits for the Services entry; NotificationTests.SignIn
 * supplies a signed-in phone for the bell test. Where the screen text is not enough, tests read
 * the page's BindingContext or find a control by name. Seed changes are made while holding
 * phone.Server.S.Gate, and each is followed by a refresh or a page visit so the app fetches again.
 * The departures test asks the server's departures endpoint directly and uses its answer as the
 * expected time.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Dralenix.App.Controls;
using FenleNor.PassengerApp.ViewModels;
using FenleNor.PassengerApp.Views.Travel;
using FenleNor.Server;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    /// <summary>
    /// Bus services, stops, departures, timetables and nearby stops.
    /// Coastal Commuter has one service (C3) in two directions; Harbour Commuter has one round-the-clock loop (H1).
    /// </summary>
    public class TravelTests
    {
        /// <summary>
        /// Returns the phone undisposed for the caller's using, with Home showing the Services
        /// entry.
        /// </summary>
        internal static Phone Home(string region)
        {
            var phone = new Phone();
            phone.Tap("Skip");
            phone.Tap(region);
            phone.WaitFor("Services");
            return phone;
        }

        [Fact]
        public void Services_ListTheRegionsServicesByDirection_AndSearchNarrowsThem()
        {
            using var phone = Home("Coastal Commuter");

            var screen = phone.Tap("Services");
            // The screen from the tap is replaced by one taken after the first direction has
            // loaded.
            screen = phone.WaitFor("Towards Milford on Sea Green");
            Assert.Contains("New Milton - Barton - Milford on Sea", screen);
            Assert.Contains("Towards New Milton Station", screen);

            screen = phone.Type("Enter a bus service name or number...", "W1");
            Assert.Contains("No match found for \"W1\"", screen);
            Assert.DoesNotContain("Towards Milford on Sea Green", screen);
            // Lower-case "c3" finds service C3, so case does not matter in this search.
            screen = phone.Type("Enter a bus service name or number...", "c3");
            Assert.Contains("Towards Milford on Sea Green", screen);
        }

        [Fact]
        public void Bell_SubscribesASignedInRiderToTheService_AndPullToRefreshKeepsIt()
        {
            using var phone = NotificationTests.SignIn();
            phone.Tap("Services");
            phone.WaitFor("[bell]");

            phone.Tap("bell");
            Assert.Contains("POST /api/v2/notifications/subscriptions -> 204", phone.Server.Log);
            // Counts the services fetches before the refresh; a larger count afterwards proves the
            // refresh fetched the list again.
            var fetches = phone.Server.Log.Count(l => l.StartsWith("GET /api/v2/regions/3/services"));
            DeviceScreen.Refresh();
            Assert.True(phone.Server.Log.Count(l => l.StartsWith("GET /api/v2/regions/3/services")) > fetches);
            // The rebuilt list shows the saved subscription again.
            Assert.True(((BusServicesViewModel)DeviceScreen.CurrentPage.BindingContext).Items.Single().IsSubscribed);

            phone.Tap("bell");
            // Unsubscribing sends a DELETE naming the service key and the ServiceLiveMap type, and
            // clears IsSubscribed on the same item.
            Assert.Contains("DELETE /api/v2/notifications/subscriptions?key=C3&type=ServiceLiveMap -> 204", phone.Server.Log);
            Assert.False(((BusServicesViewModel)DeviceScreen.CurrentPage.BindingContext).Items.Single().IsSubscribed);
        }

        [Fact]
        public void OneServiceOneDirectionOneJourney_OpensItsStopsOnTheMap()
        {
            using var phone = Home("Harbour Commuter");

            var screen = phone.Tap("Services");
            // With one service, one direction and one journey, Services leads straight to the
            // journey map and skips the lists.
            screen = phone.WaitFor("Lymington High Street");

            // The first line starting with "# " is the page heading.
            Assert.StartsWith("# H1", screen.Split('\n').First(l => l.StartsWith("# ")));
            var map = (BusTrackerMap)DeviceScreen.CurrentPage.FindByName("MyMap");
            Assert.Equal(4, map.BusStops.Count);
            // A loop starts and ends at the same stop: one combined start/end pin.
            Assert.Single(map.StartEnd);
            // RouteCoordinates holds groups of points, which are flattened to count six points in
            // all.
            Assert.Equal(6, map.RouteCoordinates.SelectMany(g => g).Count());
        }

        [Fact]
        public void Journey_ListsItsStops_AndFaresOpenTheTickets()
        {
            using var phone = Home("Coastal Commuter");
            phone.Tap("Services");
            phone.WaitFor("New Milton Station 3 stops");

            var screen = phone.Tap("New Milton Station 3 stops");
            // Stops are numbered in journey order, each shown with its area and stop name.
            Assert.Contains("1. New Milton Station | New Milton, Stop A", screen);
            Assert.Contains("2. Barton Court | Barton on Sea, opp", screen);
            Assert.Contains("3. Milford on Sea Green | Milford on Sea, Stop B", screen);
            Assert.Contains("[pound-sign]", screen);

            // A stop's marker shows its card; tapping the card opens its departures.
            phone.Tap("marker 4");
            // Tapping the card opens that stop's departures page, and Back returns to the journey.
            Assert.Contains("# Barton Court", phone.Tap("Barton Court"));
            DeviceScreen.Back();

            screen = phone.Tap("pound-sign");
            Assert.Contains("# Buy tickets", screen);
        }

        [Fact]
        public void Departures_ShowTheNextDeparturesTheServerWorksOut_WithTheLatenessOfATrackedBus()
        {
            using var phone = Home("Harbour Commuter");
            // A bus sets off round the H1 loop now, running the journey due at the last quarter hour, 2 to 16 minutes late.
            var minute = (int)DateTime.Now.TimeOfDay.TotalMinutes;
            var late = minute % 15 + 2;
            lock (phone.Server.S.Gate)
                phone.Server.S.Seed.Vehicles.Add(new VehicleRec { Ref = "FC601", Name = "Bus 601", ServiceId = 6, LateMinutes = late, Offset = late - minute });
            phone.Tap("Services");
            phone.WaitFor("Lymington Quay");

            using var http = new HttpClient();
            // Asks the server for this stop's departures directly and blocks on the result. The
            // second item's time is what the page must show, so the test relies on the server's
            // own working-out.
            var answer = JsonDocument.Parse(http.GetStringAsync(phone.Server.BaseUrl + "api/v2/stops/1900HB02/departures").Result).RootElement;
            var second = answer.GetProperty("items")[1].GetProperty("departureTime").GetDateTime();

            phone.Tap("Lymington Quay");
            var screen = phone.WaitFor(second.ToString("HH:mm"));
            Assert.Contains("# Lymington Quay", screen);
            Assert.Contains("H1 | Towards | Lymington Pier", screen);
            // Estimated Time appears because the tracked bus added above reports lateness.
            Assert.Contains("Estimated Time", screen);

            // Pull-to-refresh fetches them again.
            var fetches = phone.Server.Log.Count(l => l.StartsWith("GET /api/v2/stops/1900HB02/departures"));
            DeviceScreen.Refresh();
            Assert.True(phone.Server.Log.Count(l => l.StartsWith("GET /api/v2/stops/1900HB02/departures")) > fetches);

            // With no departures left, a refresh empties the list and says so.
            lock (phone.Server.S.Gate)
                phone.Server.S.Seed.Services.Single(s => s.Id == 6).JourneyPatterns.Clear();
            DeviceScreen.Refresh();
            screen = phone.WaitFor("No more departures today.");
            Assert.DoesNotContain("H1 | Towards", screen);
        }

        [Fact]
        public void Timetable_ShowsFirstAndLastServicePerStopAndPartOfDay()
        {
            using var phone = Home("Coastal Commuter");
            phone.Tap("Services");
            phone.WaitFor("Timetable");

            phone.Tap("Timetable");
            var screen = phone.WaitFor("New Milton Station");

            // Each stop row gives the first and last time for each part of the day, in the order
            // morning, afternoon, evening.
            Assert.Contains("New Milton Station Stop A First Last Morning 07:00 11:48 Afternoon 12:00 15:48 Evening 16:00 20:48", screen);
            Assert.Contains("Barton Court opp First Last Morning 07:08 11:40", screen);
        }

        [Fact]
        public void NearbyStops_ListTheStopsNearTheDevice_AndAlertOneStop()
        {
            using var phone = Home("Coastal Commuter");
            // Location is static state, so the finally block resets it even when an assertion
            // fails.
            Geolocation.DeviceLocation = new Location(50.7577, -1.5379);
            try
            {
                phone.Open(() => new BusStopsNearbyPage());
                var screen = phone.WaitFor("Lymington Quay");
                Assert.Contains("1. Lymington Quay | Lymington, Quay Hill", screen);
                Assert.Contains("H1 | Towards | Lymington Pier", screen);

                // Rows are numbered, and the alert button's text ends with its row number.
                phone.Tap("Alert me at this stop 1");
                Assert.Equal("1900HB02", App.Current.AlertOnlyBusStop?.Atcocode);
                // Another stop takes the alert over; tapping it again turns the alert off.
                var pier = phone.Screen.Split('\n').First(l => l.Contains(". Lymington Pier |"));
                // The pier's row number is read from the text before its first '.'. For example,
                // "2. Lymington Pier | ..." gives "2".
                var row = pier.Substring(0, pier.IndexOf('.'));
                phone.Tap("Alert me at this stop " + row);
                Assert.Equal("1900HB01", App.Current.AlertOnlyBusStop?.Atcocode);
                // Tapping the stop that already holds the alert turns the alert off, leaving
                // AlertOnlyBusStop null.
                phone.Tap("Alert me at this stop " + row);
                Assert.Null(App.Current.AlertOnlyBusStop);
            }
            finally
            {
                Geolocation.DeviceLocation = null;
            }
        }

        [Fact]
        public void NearbyStops_WithoutALocation_SayTheLocationIsNeeded()
        {
            using var phone = Home("Coastal Commuter");
            // Set to null explicitly so the page has no location to start from.
            Geolocation.DeviceLocation = null;

            phone.Open(() => new BusStopsNearbyPage());
            var screen = phone.WaitFor("Your location is needed for this.");

            Assert.Contains("Location needed", screen);
            Assert.DoesNotContain("hold:", screen);
        }
    }
}
