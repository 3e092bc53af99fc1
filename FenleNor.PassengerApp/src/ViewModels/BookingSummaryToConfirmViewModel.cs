/*
 * Creates a booking from the legs in Items and then sends the user on according to what was
 * bought. ConfirmCommand makes sure the user is signed in, converts each BookingSummaryModel into
 * API input and creates the booking. BookingComplete then clears the cached tickets and bookings.
 * A booking with nothing to buy goes to My Bookings, an all-free purchase is paid through PayFree,
 * and anything with a price opens the payment page. The three flags read Items each time they are
 * called, so they reflect the lists at that moment.
 */
namespace FenleNor.PassengerApp.ViewModels
{
    using Dralenix.App;
    using Dralenix.App.Resources;
    using Dralenix.App.Services.Models.ApiV2.Request;
    using Dralenix.App.Views.Payment;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;
    using FenleNor.PassengerApp.Views.Bookings;
    using Dralenix.App.Services.Models.Api;

    public class BookingSummaryToConfirmViewModel : Dralenix.App.ViewModels.BaseViewModelExtendable
    {
        public BookingSummaryToConfirmViewModel()
        {
        }

        public List<BookingSummaryModel> Items { get; set; }

        /// <summary>
        /// True when any leg has either a ticket to buy or an owned ticket attached. Items must be
        /// set first, since Select on a null list throws.
        /// </summary>
        public bool HasTickets
        {
            get
            {
                if (Items.Select(x => x.Tickets).Any(x => x.Count() > 0) ||
                Items.Select(x => x.MyTickets).Any(x => x.Count() > 0))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Only Tickets is counted, so a booking that uses nothing but owned MyTickets skips
        /// payment entirely.
        /// </summary>
        public bool HasTicketsToPurchase
        {
            get
            {
                if (Items.Select(x => x.Tickets).Any(x => x.Count() > 0))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// True when no TicketFareGroup on any leg has a Fare.Price.Total above zero. Fares of 0
        /// and 0 give true, and 0 and 2.50 give false. An empty set of tickets also gives true,
        /// which is why BookingComplete checks HasTicketsToPurchase first.
        /// </summary>
        public bool PurchasquameNoAreFree
        {
            get
            {
                var result = Items
                    .SelectMany(x => x.Tickets)
                    .Where(fg => fg.Fare.Price.Total > 0)
                    .Any() == false;

                return result;
            }
        }

        public ICommand ConfirmCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await ConfirmCommandAsync();
                });
            }
        }

        private async Task ConfirmCommandAsync(bool isRequestNow = false)
        {
            try
            {
                IsLoading = true;

                // The access token is read from SettingsService only after this call, so the
                // booking request gets the token that authentication left in place.
                await App.Current.AuthenticationManager.EnsureAuthenticated(true);

                // Select is deferred, and ToArray below materialises one converted input per leg
                // in Items order.
                var input = Items.Select(x => BookingSummaryModel.Convert(x));

                // BookingComplete is awaited, so IsLoading stays set until its navigation or free
                // checkout finishes, and its errors are caught by the handler below.
                await BookingComplete(await App.Current.TelraVoApiService.CreateBookingTimesAsync(new BookingsInputModel(input.ToArray()), App.Current.SettingsService.AuthAccessToken));

            }
            catch (Exception ex)
            {
                await App.Current.HandleWebException(ex, ErrorResources.BookingNotConfirmed, ErrorResources.BookingNotConfirmedTitle);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task BookingComplete(Dralenix.App.Services.Models.ApiV2.Response.BookingsResponseModel booking)
        {
            // Both caches are cleared before any branch, so every outcome leaves them empty,
            // including a failed free payment.
            App.Current.DataManagementService.ClearMyTicketsCache();
            App.Current.DataManagementService.ClearMyBookingsCache();

            if (HasTicketsToPurchase)
            {
                if (PurchasquameNoAreFree)
                {
                    // Success means a non-null response with Success set; anything else takes the
                    // cart-emptying branch.
                    var paymentResponse = await App.Current.ApiService.PayFree(App.Current.SettingsService.User.Id, "BH-App");

                    if (paymentResponse != null && paymentResponse.Success)
                    {
                        await App.Current.NavigationService.GoToMyBookings();
                    }
                    else
                    {
                        // This runs on the main thread and is not awaited. BookingComplete
                        // returns, and IsLoading clears, before the cart is emptied and the error
                        // is shown. The message is the first server message, or null when the
                        // response or its messages are missing.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            await App.Current.TelraVoApiService.CartService.Empty(App.Current.AuthenticationManager.AuthAccessToken);

                            await App.Current.DisplayErrorMessage(ErrorResources.PurchaseIncomplete, paymentResponse?.Messages?.FirstOrDefault());
                        });
                    }
                }
                else
                {
                    // At least one ticket has a price above zero.
                    await App.Current.NavigationService.PaymentPage();
                }
            }
            else
            {
                // No tickets to buy, so no payment step is needed.
                await App.Current.NavigationService.GoToMyBookings();
            }
        }
    }
}
