/*
 * Tests the notification list, subscription settings, push-token lifecycle and local push posting
 * against the server and its log. SignIn signs in with a number (the seeded rider's by default),
 * picks Coastal Commuter and accepts every Service Updates offer. It then waits until the home
 * page's Notifications entry is on screen. SignedInSettings goes on from there to the Add
 * subscription page. SignIn is internal static, so other test classes in the assembly can reuse
 * it.
 */
using System;
using System.Linq;
using FenleNor.Server;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    public class NotificationTests
    {
        /// <summary>
        /// Signs the seeded rider in with the texted code, picks Coastal Commuter and accepts the offers to
        /// subscribe to its service updates; ends on the home page.
        /// </summary>
        internal static Phone SignIn(string number = "07700900001")
        {
            var phone = new Phone();
            phone.SignInWithCode(number);
            var screen = phone.Tap("Coastal Commuter");
            // Several offers may come one after another, and each is answered Yes until the screen
            // shows none.
            while (screen.Contains("*** alert: Service Updates"))
                screen = DeviceScreen.Answer("Yes");
            phone.WaitFor(" Notifications]");
            return phone;
        }

        static Phone SignedInSettings()
        {
            var phone = SignIn();
            phone.Tap("Notifications");
            phone.Tap("Settings and info");
            phone.Tap("Add subscription");
            return phone;
        }

        [Fact]
        public void Notifications_ListTheRidersNotificationsAndOpenThem()
        {
            using var phone = SignIn();

            var list = phone.Tap("Notifications");
            Assert.Contains("Marchwood roadworks", list);
            Assert.Contains("Your M-ticket is about to expire", list);
            Assert.Contains("Coastal Commuter extended", list);
            // A general notification opens NotificationDetailPage with its body in a web view. A
            // service update opens ServiceUpdatePage, which also shows when the change takes
            // effect.
            var detail = phone.Tap("Coastal Commuter extended");
            Assert.Contains("(NotificationDetailPage)", detail);
            Assert.Contains("(web page Coastal Commuter now serves Barton on Sea.)", detail);
            DeviceScreen.Back();
            var update = phone.Tap("C3 timetable change");
            Assert.Contains("(ServiceUpdatePage)", update);
            Assert.Contains("From Monday", update);
            Assert.Contains("(web page Evening C3 journeys leave Lymington 10 minutes later.)", update);
            DeviceScreen.Back();
            // The M-ticket notification leads to the rider's tickets, where the Day Rider is
            // listed.
            Assert.Contains("Day Rider (Adult)", phone.Tap("M-ticket"));
        }

        [Fact]
        public void Notifications_ABusScanShowsTheRiderItNamesInItsOwnCell()
        {
            // Signed in with the second seeded number, the list must show the scan notification
            // naming Sam.
            using var phone = SignIn("07700900002");

            var list = phone.Tap("Notifications");

            Assert.Contains("Sam has scanned on at Marchwood Village", list);
        }

        [Fact]
        public void Notifications_ARiderWhoSkippedSignInHasNoneAndNoSettings()
        {
            using var phone = new Phone();
            phone.Tap("Skip");
            phone.Tap("Coastal Commuter");

            // Without a sign-in there is nothing to list and no Settings and info entry.
            var screen = phone.Tap("Notifications");

            Assert.Contains("No notifications", screen);
            Assert.DoesNotContain("Settings and info", screen);
        }

        [Fact]
        public void NotificationSettings_SwitchAGroupOnAndOffOnTheServer()
        {
            using var phone = SignedInSettings();

            phone.Tap("General notifications");
            // Tapping a group subscribes with a POST. Tapping it again unsubscribes with a DELETE
            // carrying key and type, and each call must return 204.
            Assert.Contains("POST /api/v2/notifications/subscriptions -> 204", phone.Server.Log);
            Assert.Contains("General notifications", phone.Tap("My subscriptions"));
            phone.Tap("Add subscription");
            phone.Tap("General notifications");
            Assert.Contains("DELETE /api/v2/notifications/subscriptions?key=anything&type=All_Notifications -> 204", phone.Server.Log);
            Assert.DoesNotContain("General notifications", phone.Tap("My subscriptions"));
            Assert.Contains("activity: android.settings.APPLICATION_DETAILS_SETTINGS", phone.Tap("Open settings"));
        }

        [Fact]
        public void NotificationSettings_AServerErrorShowsTheServersMessage()
        {
            using var phone = SignedInSettings();
            // The server restarts and forgets every session.
            var port = new Uri(phone.Server.BaseUrl).Port;
            phone.Server.Stop();
            var restarted = StandInServer.Start(port);
            try
            {
                phone.Tap("General notifications");
                Assert.Contains("You need to sign in again", phone.WaitFor("You need to sign in again"));
            }
            finally
            {
                // Phone.Dispose stops only the original server, so the restarted one is stopped
                // here.
                restarted.Stop();
            }
        }

        [Fact]
        public void PushToken_IsRegisteredAtSignInAndRemovedAtSignOut()
        {
            using var phone = SignIn();
            // The token is the last space-separated word of the first registration line for
            // u-robin.
            var token = phone.Server.Log.First(l => l.StartsWith("Push token for u-robin: device-")).Split(' ').Last();

            phone.Tap("Account");
            phone.Tap("Sign out");
            phone.WaitFor("[Login]");

            // Signing out must remove exactly the token registered at sign-in.
            Assert.Contains("Push token removed for u-robin: " + token, phone.Server.Log);
        }

        [Fact]
        public void Push_PostsALocalNotificationOnThePhone()
        {
            using var phone = new Phone();

            // No sign-in is needed; the push is shown as a notification line of title and body.
            var screen = DeviceScreen.Push("Your bus is here", "The C3 is at Lymington Quay");

            Assert.Contains("notification: Your bus is here: The C3 is at Lymington Quay", screen);
        }
    }
}
