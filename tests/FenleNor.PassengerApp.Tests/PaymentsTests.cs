using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    public class PaymentsTests
    {
        /// <summary>
        /// Signs the seeded rider in with the texted code and picks Coastal Commuter.
        /// </summary>
        static Phone SignedIn()
        {
            var phone = new Phone();
            phone.SignInWithCode();
            phone.Tap("Coastal Commuter");
            // Picking the region raises one question before the welcome text and one after it;
            // both are answered "No" so the home page is left in front.
            DeviceScreen.Answer("No");
            phone.WaitFor("Welcome to Coastal Commuter");
            DeviceScreen.Answer("No");
            return phone;
        }

        /// <summary>
        /// Puts a fare of a ticket in the basket (the first purchase asks for the profile photo) and shows the basket.
        /// </summary>
        static Phone WithInBasket(string ticket, string fare)
        {
            var phone = SignedIn();
            phone.Tap("Buy tickets");
            phone.WaitFor(ticket);
            phone.Tap(ticket);
            phone.Tap(fare);
            // The purchase can't finish until a photo is chosen, so the chooser dialog is answered
            // and the photo confirmed before the basket is awaited.
            phone.Tap("Change photo");
            DeviceScreen.Answer("Choose a photo");
            phone.Tap("USE THIS PHOTO");
            phone.WaitFor("# Basket");
            return phone;
        }

        [Fact]
        public void Cart_QuantityPromoCodeAndDeleteUpdateTheServersBasket()
        {
            using var phone = WithInBasket("Single", "Adult");

            // Pick returns the screen after the change: 3 × £2.60 for a Single Adult gives the
            // £7.80 line total.
            var screen = DeviceScreen.Pick("Quantity", "3");
            Assert.Contains("Single (Adult) | £7.80 | Quantity: <3>", screen);

            phone.Type("Promo code", "BOGUS");
            Assert.Contains("That promo code is not recognised", phone.Tap("APPLY"));
            // The unknown-code dialog must be dismissed, or the next Type would not reach the
            // page.
            DeviceScreen.Answer("OK");

            phone.Type("Promo code", "WELCOME10");
            // WELCOME10 takes 10% of £7.80, which is £0.78, so the total becomes £7.80 − £0.78 =
            // £7.02.
            screen = phone.Tap("APPLY");
            Assert.Contains("£7.02", screen);
            Assert.Contains("Welcome: 10% off (£0.78 off)", screen);

            screen = phone.Tap("REMOVE PROMOCODE");
            // Carriage returns are stripped so the label and the amount match on adjacent lines
            // whatever line ending the screen uses.
            Assert.Contains("Total\n£7.80", screen.Replace("\r", ""));
            Assert.Contains("Promo code: [____]", screen);

            Assert.Contains("Your basket is empty", phone.Tap("DELETE"));
        }

        [Fact]
        public void Cart_TheWarningOfALineOverItsLimitGoesWithTheLine()
        {
            using var phone = WithInBasket("Day Rider", "Group of 4");

            // Day Rider for a group of 4 allows 2 at once, so a quantity of 3 brings the warning
            // onto the page.
            Assert.Contains("Only 2 of Day Rider can be bought at once", DeviceScreen.Pick("Quantity", "3"));

            // The warning must be gone after the delete, after going back, and after reopening the
            // cart, so it can't come back from saved page state.
            Assert.DoesNotContain("Only 2 of Day Rider", phone.Tap("DELETE"));
            Assert.DoesNotContain("Only 2 of Day Rider", DeviceScreen.Back());
            Assert.DoesNotContain("Only 2 of Day Rider", phone.Tap("Cart"));
        }

        [Fact]
        public void Cart_ClaimingAFreeTicketEmptiesTheBasketFirst()
        {
            using var phone = WithInBasket("Single", "Adult");
            DeviceScreen.Back();

            // The claim lands on My tickets, and the server log must show both the basket delete
            // and a free order of one ticket.
            Assert.Contains("tabs: *PURCHASED*", phone.Tap("Free Trial Ride"));
            Assert.Contains(phone.Server.Log, l => l.StartsWith("DELETE /api/v2/cart ->"));
            Assert.Contains(phone.Server.Log, l => l.StartsWith("Order ") && l.EndsWith("1 ticket(s), Free (BH-App)"));
        }

        [Fact]
        public void Pay_MarkedPaidOnTheHostedPageCreatesTheOrderAndOpensMyTickets()
        {
            using var phone = WithInBasket("Single", "Adult");
            phone.Tap("PROCEED TO CHECKOUT");
            Assert.Contains("Order total", phone.WaitFor("PAY WITH CARD"));

            // The rider pays on the billing service's page as it opens.
            Xamarin.Forms.Application.Current.ModalPushed += (s, e) => phone.Server.MarkPaid(phone.Server.LastPaymentRef);
            phone.Tap("PAY WITH CARD");

            Assert.Contains("tabs: *PURCHASED*", phone.WaitFor("tabs:"));
            Assert.Contains(phone.Server.Log, l => l.StartsWith("Order ") && l.EndsWith("1 ticket(s), £2.60 (Card)"));
            // The hosted page returns a 302 redirect carrying the success_url the app passed.
            Assert.Contains(phone.Server.Log, l => l.StartsWith("GET /pay/") && l.Contains("success_url=") && l.EndsWith("-> 302"));
        }

        [Fact]
        public void Pay_UnpaidReturnsToTheCartAndTheWalletOpensTheBrowser()
        {
            using var phone = WithInBasket("Single", "Adult");
            phone.Tap("PROCEED TO CHECKOUT");
            phone.WaitFor("PAY WITH CARD");

            // With nobody paying, closing the page leaves the payment unpaid; the app goes back to
            // the basket with the line unchanged and no order is created.
            var screen = phone.Tap("PAY WITH CARD");
            Assert.Contains("# Basket", screen);
            Assert.Contains("Single (Adult) | £2.60", screen);
            Assert.Contains(phone.Server.Log, l => l.EndsWith(": not paid"));
            Assert.DoesNotContain(phone.Server.Log, l => l.StartsWith("Order "));

            phone.Tap("PROCEED TO CHECKOUT");
            phone.WaitFor("PAY WITH GOOGLE PAY");
            // Google Pay doesn't show an in-app page: the last address handed to Browser must be
            // the wallet page for the latest payment reference.
            Assert.Contains("# Basket", phone.Tap("PAY WITH GOOGLE PAY"));
            lock (Browser.OpenedAddresses)
                Assert.StartsWith($"{phone.Server.BaseUrl}pay/{phone.Server.LastPaymentRef}/wallet?success_url=", Browser.OpenedAddresses.Last());
            Assert.DoesNotContain(phone.Server.Log, l => l.StartsWith("Order "));
        }

        [Fact]
        public void Pay_AZeroTotalIsCompletedFreeWithNoBilling()
        {
            using var phone = WithInBasket("Day Rider", "Adult");
            phone.Type("Promo code", "FREEDAY");
            // FREEDAY brings this basket to £0.00.
            Assert.Contains("£0.00", phone.Tap("APPLY"));
            phone.Tap("PROCEED TO CHECKOUT");
            phone.WaitFor("PAY WITH CARD");

            // A zero total completes straight away: an order is made with no request to
            // payments/initiate.
            Assert.Contains("Your order has been completed", phone.Tap("PAY WITH CARD"));
            Assert.Contains("tabs: *PURCHASED*", DeviceScreen.Answer("OK"));
            Assert.Contains(phone.Server.Log, l => l.StartsWith("Order ") && l.EndsWith("1 ticket(s), Free (NS-App)"));
            Assert.DoesNotContain(phone.Server.Log, l => l.Contains("payments/initiate"));
        }

        [Fact]
        public void PaymentMethods_OpensTheHostedPageAndClosesOnCancel()
        {
            using var phone = SignedIn();
            phone.Tap("Account");

            // The page is opened and then closed; the screen is Account settings again and the
            // server answered with a redirect.
            var screen = phone.Tap("Payment cards");
            Assert.Contains("# Account settings", screen);
            Assert.Contains(phone.Server.Log, l => l.StartsWith("GET /payment-methods?success_url=") && l.EndsWith("-> 302"));
        }

        [Fact]
        public void Orders_ListTheRidersOrdersAndOpenOne()
        {
            using var phone = WithInBasket("Day Rider", "Child");
            DeviceScreen.Pick("Quantity", "2");
            phone.Type("Promo code", "FREEDAY");
            phone.Tap("APPLY");
            phone.Tap("PROCEED TO CHECKOUT");
            phone.WaitFor("PAY WITH CARD");
            phone.Tap("PAY WITH CARD");
            DeviceScreen.Answer("OK");

            phone.Tap("Account");
            var screen = phone.Tap("Orders");
            // The order number is the second space-separated word of the server's last "Order "
            // line.
            var order = phone.Server.Log.Last(l => l.StartsWith("Order ")).Split(' ')[1];
            // Two tickets in one order are listed as the first ticket plus "+1 more".
            Assert.Contains($"1. Day Rider | Child | +1 more in this order | Free | #{order}", screen);

            screen = phone.Tap("1");
            Assert.Contains("# Order details", screen);
            Assert.Contains("1. Day Rider | Child | [View in my tickets]", screen);
            Assert.Contains("2. Day Rider | Child | [View in my tickets]", screen);
            Assert.Contains("tabs: *PURCHASED*", phone.Tap("View in my tickets"));
        }

        [Fact]
        public void Subscriptions_ListFollowedRidersAndOpenADay()
        {
            using var phone = SignedIn();

            // Open pushes the page directly because no route in the app leads to it.
            var screen = phone.Open(() => new Views.Subscriptions.SubscriptionsPage());
            Assert.Contains("1. Sam", screen);

            screen = phone.Tap("1");
            Assert.Contains("toolbar: [Change date]", screen);
            Assert.Contains("BusScanOn at | Not set | W1", screen);
            // Sam's latest update carries its time of day; the day's page still asks for that day alone.
            Assert.Contains(phone.Server.Log, l => l.StartsWith("GET /api/v2/notifications/users/u-sam?")
                && l.Contains($"to={System.DateTime.Now.AddHours(-1):yyyy-MM-dd}T23%3A59%3A59"));
        }
    }
}
