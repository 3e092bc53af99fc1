/*
 * Tests ticket buying and group tickets for the seeded rider. SignedInAt signs in by SMS code,
 * picks the region, clears the prompts on the way to Home, opens a menu entry and hands the Phone
 * back for the test's using to dispose. The first basket purchase stops for a profile photo, which
 * CompleteProfile supplies before the flow goes on. Assertions match rows of the form "name |
 * price" or "group | instructions | status" in the returned screen text.
 */
using System.Linq;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    public class TicketsTests
    {
        /// <summary>
        /// Signs the seeded rider in with the texted code, picks the region and opens a menu entry of Home.
        /// </summary>
        static Phone SignedInAt(string region, string menu)
        {
            // Returned without being disposed; each caller wraps it in using.
            var phone = new Phone();
            phone.SignInWithCode();
            phone.Tap(region);
            // Two "No" answers clear the prompts this rider meets, one right after the region tap
            // and one once Home is up.
            DeviceScreen.Answer("No");
            phone.WaitFor("Welcome to " + region);
            DeviceScreen.Answer("No");
            phone.Tap(menu);
            return phone;
        }

        /// <summary>
        /// The first purchase asks for the profile photo the company wants, then goes on.
        /// </summary>
        static string CompleteProfile(Phone phone)
        {
            phone.Tap("Change photo");
            DeviceScreen.Answer("Choose a photo");
            return phone.Tap("USE THIS PHOTO");
        }

        [Fact]
        public void BuyTickets_ListsTheRegionsTicketsAndAddsAFareToTheBasket()
        {
            using var phone = SignedInAt("Coastal Commuter", "Buy tickets");

            var screen = phone.WaitFor("Single");
            Assert.Contains("Day Rider", screen);
            Assert.Contains("Free Trial Ride", screen);
            // Weekly Commuter is not offered in Coastal Commuter, so the list is filtered per
            // region.
            Assert.DoesNotContain("Weekly Commuter", screen);

            // Tapping a ticket lists its fares with prices. Picking Adult then leads to the
            // profile photo step before the basket.
            Assert.Contains("Child | £1.30", phone.Tap("Single"));
            phone.Tap("Adult");
            CompleteProfile(phone);
            screen = phone.WaitFor("# Basket");

            // The basket row joins the ticket and fare names, shows the adult price and starts at
            // a quantity of 1.
            Assert.Contains("Single (Adult) | £2.60 | Quantity: <1>", screen);
        }

        [Fact]
        public void GroupTickets_JoinByCodeShowsTheGroupsTicketsAndJoinByRequestWaits()
        {
            using var phone = SignedInAt("Forest Commuter", "Group tickets");

            var screen = phone.WaitFor("Forest College students");
            Assert.Contains("Lyndhurst Park staff | Ask your employer to approve you | Not a member", screen);

            phone.Type("Enter group code", "WRONG");
            // WaitFor("alert") waits for any alert. The message names the group the wrong code was
            // checked against.
            Assert.Contains("That code is not right for Forest College students", phone.WaitFor("alert"));
            DeviceScreen.Answer("OK");

            // The right code changes that group's status to Member on the returned screen.
            Assert.Contains("Forest College students | Enter the code from your student card | Member", phone.Type("Enter group code", "FC-STUDENT"));
            // A group joined by request shows "Access requested" rather than Member.
            Assert.Contains("Lyndhurst Park staff | Ask your employer to approve you | Access requested", phone.Tap("REQUEST ACCESS"));

            screen = phone.Tap("VIEW TICKETS");
            // The group's ticket view lists its own tickets and leaves out the region's general
            // ones.
            Assert.Contains("College Saver", screen);
            Assert.DoesNotContain("Day Rider", screen);
        }

        [Fact]
        public void BuyTickets_FilterSplitFaresSoldOutAndTheBasketButton()
        {
            using var phone = SignedInAt("Coastal Commuter", "Buy tickets");
            phone.WaitFor("Single");

            // Each fare is its own row with its price once the fares are split.
            var screen = DeviceScreen.Toggle("Show all fares");
            Assert.Contains("Day Rider - Group of 4", screen);
            Assert.Contains("£12.00", screen);
            // Toggled back so that the later taps see the grouped list again.
            DeviceScreen.Toggle("Show all fares");

            // A sold-out ticket takes no tap.
            Assert.DoesNotContain("Complete your profile", phone.Tap("Summer Explorer"));

            phone.Tap("Filter");
            screen = phone.Tap("Day tickets");
            Assert.Contains("Day Rider", screen);
            Assert.DoesNotContain("Free Trial Ride", screen);

            // Nothing was added in this test, so the basket opens empty.
            Assert.Contains("Your basket is empty", phone.Tap("Cart"));
        }
    }
}
