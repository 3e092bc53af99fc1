/*
 * Supplies the notification screen's behaviour: loading the signed-in user's notifications,
 * opening notification settings and adding a fare to the cart. GetItemsCommandAsync checks for a
 * stored user and a valid token before calling the notifications API, then shows the results
 * newest first; any failure produces the same no-notifications message. AddToCart needs
 * connectivity and a stored user, adds one unit of the fare and opens the cart page on the main
 * thread. Two plain item models map notification and subscription responses into display fields.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dralenix.App.Events;
using Dralenix.App.Extensions;
using Dralenix.App.Resources;
using Dralenix.App.Utils;
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Notifications;
using FenleNor.PassengerApp.Views.Notifications;
using FenleNor.PassengerApp.Views.Payments;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels
{
    public class NotificationsViewModel : BaseNotificationsViewModel
    {
        public override async Task GetItemsCommandAsync()
        {
            try
            {
                // Set before the checks so the finally block clears it on every path, including
                // the early return.
                IsBusy = true;

                // Ensure still authenticated
                if (App.Current.AuthenticationManager.HasSkipped ||
                    !await App.Current.AuthenticationManager.EnsureAuthenticated(true))
                {
                    return;
                }

                // Get alerts
                var data = await App.Current.TelraVoApiService.NotificationsAsync(App.Current.SettingsService.AuthAccessToken);
                // Replaces the whole collection, sorted by Date descending so the newest
                // notification comes first.
                Items = data.Objects.Select(x => new NotificationItemViewModelV2(x)).OrderByDescending(x=> x.Date).ToObservableCollection();
            }
            catch (System.Exception e)
            {
                // The exception is discarded; an error of any kind shows the same message.
                _ = e;
                await App.Current.DisplayErrorMessage(AppResources.NoNotifications, AppResources.NoNotificationWarning, ""); ;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override async Task NotificationSettingsCommandAsync()
        {
            await App.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new NotificationSettingsPage()));
        }

        /// <summary>
        /// Does nothing when offline; a signed-out user gets the sign-in-to-purchase prompt instead
        /// of an API call.
        /// </summary>
        public override async Task AddToCart(int fareId)
        {
            if (await App.IsOnline())
            {
                var user = App.Current.SettingsService.User; ;

                if (user != null)
                {
                    try
                    {
                        // Adds quantity 1 of the given fare with the stored access token, without
                        // running EnsureAuthenticated first.
                        await App.Current.TelraVoApiService.CartService.Add(
                            App.Current.AuthenticationManager.AuthAccessToken,
                            fareId,
                            1);
                        // Navigation is posted to the main thread and not awaited, so AddToCart
                        // can return before the cart page is shown.
                        Device.BeginInvokeOnMainThread(new Action(async () =>
                        {
                            await App.Current.MainPage.Navigation.PushAsync(new CartPage());
                        }));

                    }
                    catch (System.Exception ex)
                    {
                        // Error
                        _ = ex;
                        await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.CannotAddToCartTitle,Dralenix.App.Resources.ErrorResources.CannotAddToCart, "");
                    }
                }
                else if (user == null)
                {
                    await App.Current.UnauthorizedMessage(Dralenix.App.Resources.ErrorResources.SignInToPurchaseTicket);
                }

            }
        }

    }

    /// <summary>
    /// Marked obsolete in favour of NotificationItemViewModelV2, which GetItemsCommandAsync uses
    /// instead.
    /// </summary>
    [Obsolete("Design change. Please use NotificationItemViewModelV2")]
    public class NotificationItemViewModel
    {
        public NotificationItemViewModel()
        {
        }

        public NotificationItemViewModel(Dralenix.App.Services.Models.ApiV2.Response.NotificationItem x)
        {
            Date = x.Date;
            // Service is null when the notification's details carry no service.
            Service = x.Details.Service?.LineName;
            Action = x.Event;
            // LocationName is fixed to "Not set" rather than taken from the response.
            LocationName = "Not set";
        }

        public DateTime Date { get; set; }
        public string Service { get; set; }

        public Dralenix.App.Services.Models.ApiV2.Response.NotificationEvent Action { get; set; }
        public string LocationName { get; set; }
        /// <summary>
        /// Neither constructor assigns IsLast.
        /// </summary>
        public bool IsLast { get; internal set; }
    }

    /// <summary>
    /// Maps a subscription entry: user fields are copied directly, while Date and Action stay null
    /// when there is no latest update, which HasPreviousEvent reports as false.
    /// </summary>
    public class SubscriptionItemViewModel
    {
        public SubscriptionItemViewModel(Dralenix.App.Services.Models.ApiV2.Response.NotificationListItem x)
        {
            UserId = x.User.Id;
            FirstName = x.User.FirstName;
            LastName = x.User.LastName;
            HasPreviousEvent = x.LatestUpdate is object;
            Date = x.LatestUpdate?.Date;
            Action = x.LatestUpdate?.Event;
            LocationName = "Not set";
        }

        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool HasPreviousEvent { get; set; }
        public DateTime? Date { get; set; }
        public Dralenix.App.Services.Models.ApiV2.Response.NotificationEvent? Action { get; set; }
        public string LocationName { get; set; }
    }
}
