/*
 * Covers My tickets for the seeded rider, who owns an unused day ticket and a paused weekly one:
 * the list, activation with the device location, the opened ticket with photo and NFC block,
 * resuming and gifting. SignedInAt signs in, picks Coastal Commuter, answers No to the two prompts
 * that follow and opens a Home menu entry. Activate expects the day ticket's card to be reachable
 * from the current screen. Blocked is checked absent before the ticket opens, present while it is
 * shown and absent again after closing.
 */
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    public class MyTicketsTests
    {
        const string Blocked = "nfc: reader mode, contactless payment blocked";

        /// <summary>
        /// Signs the seeded rider (who owns DAYROBIN01, unused, and WEEKROBIN1, paused) in with the texted code,
        /// picks a region without destinations and opens a menu entry of Home.
        /// </summary>
        static Phone SignedInAt(string menu)
        {
            var phone = new Phone();
            phone.SignInWithCode();
            phone.Tap("Coastal Commuter");
            DeviceScreen.Answer("No");
            phone.WaitFor("Welcome to Coastal Commuter");
            DeviceScreen.Answer("No");
            phone.Tap(menu);
            return phone;
        }

        /// <summary>
        /// Activates the unused day ticket from its card and waits for the ticket page.
        /// </summary>
        static string Activate(Phone phone)
        {
            phone.WaitFor("DAYROBIN01");
            phone.Tap("ACTIVATE TICKET");
            phone.Tap("ACTIVATE");
            return phone.WaitFor("Ticket ID: DAYROBIN01");
        }

        /// <summary>
        /// True for a visible Image whose UriImageSource address contains ADDRESS, or else for any
        /// logical descendant that matches. A source that is not a UriImageSource gives null, and
        /// the == true comparison turns that into false. &amp;&amp; binds tighter than ||, so the
        /// recursion runs only when the element itself does not match.
        /// </summary>
        static bool ShowsImage(Element element, string address) =>
            element is Image image && image.IsVisible && (image.Source as UriImageSource)?.Uri.ToString().Contains(address) == true
            || ((IElementController)element).LogicalChildren.Any(child => ShowsImage(child, address));

        [Fact]
        public void MyTickets_ShowsTheRidersOwnCardsInTabs()
        {
            using var phone = SignedInAt("My tickets");

            var screen = phone.WaitFor("DAYROBIN01");

            Assert.Contains("tabs: *PURCHASED* | EXPIRED", screen);
            Assert.Contains("Weekly Commuter (Adult) Ticket ID: WEEKROBIN1", screen);
            Assert.Contains("Your ticket is paused.", screen);
            Assert.Contains("Day Rider (Adult) | Ticket ID: DAYROBIN01 | Purchased", screen);
            Assert.Contains("GIFT] | [", screen);
            Assert.Contains("ACTIVATE TICKET]", screen);
            // Sam's ticket must not appear; the list holds only the signed-in rider's cards.
            Assert.DoesNotContain("SINGLESAM1", screen);
            Assert.Contains("You have no expired tickets", phone.Tap("EXPIRED"));
        }

        [Fact]
        public void Activate_SendsTheDevicesLocationAndTheServerStartsTheTicket()
        {
            using var phone = SignedInAt("My tickets");
            // The location is set before activating so the app sends these coordinates, and it is
            // reset in finally so a failed assertion does not leave it for later tests.
            Geolocation.DeviceLocation = new Location(50.7577, -1.5379);
            try
            {
                var screen = Activate(phone);

                Assert.Contains("# Day Rider", screen);
                // The server log keeps latitude before longitude, as they were set.
                Assert.Contains(phone.Server.Log, l => l.StartsWith("Ticket DAYROBIN01 activated at 50.7577,-1.5379 until "));
                screen = phone.Tap("Close");
                screen = phone.WaitFor("-- Active --");
                Assert.Contains("Day Rider (Adult) | Ticket ID: DAYROBIN01", screen);
                Assert.Contains("[OPEN TICKET]", screen);
                // An active ticket is no longer offered for gifting.
                Assert.DoesNotContain("GIFT", screen);
            }
            finally
            {
                Geolocation.DeviceLocation = null;
            }
        }

        [Fact]
        public void OpenTicket_ShowsTheLiveTicketWithTheRidersPhotoAndBlocksContactlessPaymentWhileShown()
        {
            using var phone = SignedInAt("Account");
            // The photo is set first through Account so the opened ticket can show it; waiting for
            // its image path confirms the upload.
            phone.Tap("Your details");
            phone.Tap("Change photo");
            DeviceScreen.Answer("Choose a photo");
            phone.Tap("USE THIS PHOTO");
            phone.WaitFor("images/users/u-robin.jpg");
            DeviceScreen.Back();
            phone.Tap("Home");
            DeviceScreen.Answer("No");
            phone.Tap("My tickets");
            Activate(phone);
            phone.Tap("Close");
            phone.WaitFor("[OPEN TICKET]");
            // Phone.Screen still holds the screen from the last WaitFor, so this check needs no
            // new read.
            Assert.DoesNotContain(Blocked, phone.Screen);

            var screen = phone.Tap("OPEN TICKET");

            Assert.Contains(Blocked, screen);
            Assert.Contains("Ticket ID: DAYROBIN01", screen);
            Assert.Contains("New code in", screen);
            Assert.True(ShowsImage(DeviceScreen.CurrentPage, "images/users/u-robin.jpg"));
            screen = phone.Tap("Close");
            Assert.Contains("# PURCHASED", screen);
            Assert.DoesNotContain(Blocked, screen);
        }

        [Fact]
        public void Resume_TakesThePausedTicketOffHoldOnlyWhenConfirmed()
        {
            using var phone = SignedInAt("My tickets");
            phone.WaitFor("Your ticket is paused.");

            // Cancelling the first Resume must leave the ticket paused; only the second, answered
            // Yes, takes it off hold.
            phone.Tap("Resume");
            phone.WaitFor("[Cancel]");
            phone.Tap("Cancel");
            phone.Tap("Resume");
            Assert.Contains("Your ticket is paused.", phone.WaitFor("[Cancel]"));

            phone.Tap("Yes");
            var screen = phone.WaitFor("Weekly Commuter (Adult) | Ticket ID: WEEKROBIN1");

            Assert.DoesNotContain("Your ticket is paused.", screen);
        }

        [Fact]
        public void Gift_MovesTheTicketToTheFriendsAccount()
        {
            using var phone = SignedInAt("My tickets");
            phone.WaitFor("DAYROBIN01");

            // GIFT lists the rider's friends, and SELECT gifts the ticket to the one listed.
            Assert.Contains("1. Sam | Walker", phone.Tap("GIFT"));
            phone.Tap("SELECT");
            phone.WaitFor("Your ticket has been gifted to Sam Walker!");
            // The server records the move by user ids.
            Assert.Contains("Ticket DAYROBIN01 gifted by u-robin to u-sam", phone.Server.Log);

            phone.Tap("OK");
            phone.WaitFor("Welcome to Coastal Commuter");
            var screen = phone.Tap("My tickets");
            screen = phone.WaitFor("WEEKROBIN1");
            // Back on My tickets, only the weekly ticket remains.
            Assert.DoesNotContain("DAYROBIN01", screen);
        }
    }
}
