/*
 * Covers the journey planner, pick-up requests, rail departures and arrivals, and service and
 * social updates, each test on its own Phone. Home enters without signing in and opens the Coastal
 * Commuter region. Place fills a place field from its suggestion list. The location test changes
 * the device position and the thread culture, which are shared by the whole process; it restores
 * both in a finally block. Tests in this assembly run one at a time, so those changes can't leak
 * into a test running alongside.
 */
using System.Globalization;
using System.Linq;
using FenleNor.PassengerApp.Views;
using FenleNor.PassengerApp.Views.Travel;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    /// <summary>
    /// Journey planner, pick-up requests, rail departures, service and social updates.
    /// </summary>
    public class TravelInfoTests
    {
        static Phone Home(Phone phone)
        {
            // Skip leaves the landing page without signing in.
            phone.Tap("Skip");
            phone.Tap("Coastal Commuter");
            phone.WaitFor("Journey planner");
            return phone;
        }

        /// <summary>
        /// Types into a place field and picks the first suggestion.
        /// </summary>
        static void Place(Phone phone, string field, string text, string suggestion)
        {
            phone.Type(field, text);
            // The numbered suggestion row is awaited before "1" is tapped, so the tap picks the
            // row named suggestion.
            phone.WaitFor("1. " + suggestion);
            phone.Tap("1");
        }

        [Fact]
        public void JourneyPlanner_SuggestsPlaces_ListsRoutes_AndShowsARoute()
        {
            using var phone = Home(new Phone());
            phone.Tap("Journey planner");

            Place(phone, "Where from", "Barton", "Barton Cliff Top");
            Place(phone, "Where to", "Milford", "Milford Beach");
            phone.Tap("SEARCH");
            var results = phone.WaitFor("Journey results");
            var details = phone.Tap("1");

            Assert.Contains("C3", results);
            // The only routes are another operator's, so they are all kept and marked.
            Assert.Contains("Includes routes from other operators.", results);
            Assert.Contains("Walk to Barton Court", details);
            Assert.Contains("Shoreline Community Transport", details);

            // Another origin on the same page: the field the app unfocused is focused again by typing.
            DeviceScreen.Back();
            DeviceScreen.Back();
            Place(phone, "Where from", "Totton", "Totton Precinct");
            phone.Tap("SEARCH");
            results = phone.WaitFor("Journey results");
            Assert.Contains("Totton Precinct, Commercial Road, Totton", results);
            Assert.Contains("Milford Beach", results);
        }

        [Fact]
        public void JourneyPlanner_MyLocation_PlansFromTheDevicePosition_WithTheCompanysRoutesOnly()
        {
            // Position used by "My location" as the origin.
            Geolocation.DeviceLocation = new Location(50.8727, -1.4012);
            // A phone whose language writes decimal commas.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                using var phone = Home(new Phone());
                phone.Tap("Journey planner");

                // The location arrow fills the origin with "My location" in place of a typed
                // place.
                var screen = phone.Tap("location-arrow");
                Place(phone, "Where to", "Fawley", "Fawley Refinery");
                phone.Tap("SEARCH");
                var results = phone.WaitFor("Journey results");

                Assert.Contains("Where from?: [My location]", screen);
                Assert.Contains("My location", results);
                Assert.Contains("W1", results);
                // With the company's own routes found, the other-operators note is absent.
                Assert.DoesNotContain("other operators", results);
            }
            finally
            {
                // Restored even when an assertion fails, so later tests see no device position and
                // the default culture.
                Geolocation.DeviceLocation = null;
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public void JourneyPlanner_WithoutAnOrigin_SaysSo()
        {
            using var phone = Home(new Phone());
            phone.Tap("Journey planner");

            // Searching with no origin shows a dialog instead of results.
            var screen = phone.Tap("SEARCH");

            Assert.Contains("No origin", screen);
            Assert.Contains("Please ensure there is an origin selected from the pre-defined list.", screen);
        }

        [Fact]
        public void RequestPickUp_SendsTheRequestToTheServer()
        {
            using var phone = new Phone();
            phone.Tap("Login");
            phone.Tap("Login with email address");
            phone.Type("Enter your email", "robin@passenger.example");
            phone.Type("Password", "Passw0rd!");
            phone.Tap("Next");
            phone.WaitFor("Choose your ride");
            phone.Tap("Coastal Commuter");
            // Signing in by email may ask about service updates more than once; each prompt is
            // answered "No" until none is left.
            var screen = phone.WaitFor("subscribe to service updates");
            while (screen.Contains("subscribe to service updates"))
                screen = DeviceScreen.Answer("No");
#pragma warning disable CS0618
            // RequestPickUp is marked obsolete, so the CS0618 warning is silenced around its use.
            phone.Open(() => new RequestPickUp());
#pragma warning restore CS0618

            Place(phone, "Where from", "Barton", "Barton Cliff Top");
            Place(phone, "Where to", "Milford", "Milford Beach");
            phone.Tap("REQUEST PICKUP");
            phone.WaitFor("Sucessfully submitted your pick up request!");

            // The server logs the request with the signed-in user and both place ids.
            Assert.Contains(phone.Server.Log, line => line.Contains("Pick-up request") && line.Contains("u-robin")
                && line.Contains("place_id:pl-barton-cliff -> place_id:pl-milford-beach"));
        }

        [Fact]
        public void RequestPickUp_ARefusedRequestShowsTheServersReason()
        {
            using var phone = Home(new Phone());
#pragma warning disable CS0618
            phone.Open(() => new RequestPickUp());
#pragma warning restore CS0618

            Place(phone, "Where from", "Barton", "Barton Cliff Top");
            Place(phone, "Where to", "Milford", "Milford Beach");

            // Without signing in the server refuses the request, and the app shows the server's
            // reason.
            Assert.Contains("You need to sign in again", phone.Tap("REQUEST PICKUP"));
        }

        [Fact]
        public void Rail_ShowsTheStationsDeparturesAndArrivals()
        {
            using var phone = Home(new Phone());

            var departures = phone.Tap("Rail");
            // Arrivals is a tab on the same rail page, so it is read after the departures.
            var arrivals = phone.Tap("Arrivals");

            Assert.Contains("1. ", departures);
            Assert.Contains("London Waterloo", departures);
            Assert.Contains("Platform | 1", departures);
            Assert.Contains("Poole", arrivals);
        }

        [Fact]
        public void ServiceUpdates_ListsTheRegionsUpdates_AndOpensOne()
        {
            using var phone = Home(new Phone());

            phone.Open(() => new ServiceUpdatesPage());
            var list = phone.WaitFor("Milford carnival");
            var update = phone.Tap("Milford carnival");

            // The list holds only this region's updates; the opened update no longer shows the
            // numbered list.
            Assert.DoesNotContain("Marchwood roadworks", list);
            Assert.Contains("1. Milford carnival", list);
            Assert.DoesNotContain("1. Milford carnival", update);
            Assert.Contains("Milford carnival", update);
            Assert.Contains("Sunday", update);
        }

        [Fact]
        public void SocialUpdates_ListsTheRegionsPosts_AndOpensOneInTheBrowser()
        {
            using var phone = Home(new Phone());

            var posts = phone.Tap("Social");
            var screen = phone.Tap("1");

            Assert.Contains("@coastalbus", posts);
            // Each handle must carry a single "@" prefix.
            Assert.DoesNotContain("@@", posts);
            Assert.Contains("C3 is back on its usual route", posts);
            // Tapping a post hands its address to the browser instead of opening it in the app.
            Assert.Contains("browser: https://social.example/coastalbus/1", screen);
        }
    }
}
