/*
 * Shows the signed-in user's cart for review and lets them pay for it. Each time the page appears
 * it fetches the cart and swaps in a new CartViewModel built from it. The checkout and wallet
 * buttons share one guard: not already loading, online and authenticated. They also share the
 * IsLoading flag. A cart that has items and a zero total goes through PayFree; otherwise a payment
 * is initiated and either a PayPage modal or an external browser wallet page opens.
 */
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels.Payment;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace FenleNor.PassengerApp.Views.Payments
{
    public partial class ReviewOrderPage : ContentPage
    {
        /// <summary>
        /// Refreshed in OnAppearing and Wallet_Clicked; PayFree reads its Id.
        /// </summary>
        UserModel user;
        /// <summary>
        /// Reads BindingContext on every access, so after ConvertCartToBinding replaces the context
        /// it returns the new view model.
        /// </summary>
        CartViewModel ViewModel => (CartViewModel)BindingContext;
        public ReviewOrderPage()
        {
            // The page starts in a loading state until OnAppearing has fetched the cart.
            BindingContext = new CartViewModel { IsLoading = true };
            InitializeComponent();
            user = App.Current.SettingsService.User;

            double.TryParse(DeviceInfo.VersionString, out double androidOSLe7);
            // Without wallet integration the wallet button is hidden, so Wallet_Clicked can't be
            // reached.
            if (!App.Current.NexStopAppSettings.HasWalletIntegration)
            {
                googlePay.IsVisible = false;
            }
        }

        protected override async void OnAppearing()
        {
            // Cleared on every appearance, so the ticket list is reloaded after any purchase made
            // from here.
            App.Current.DataManagementService.ClearMyTicketsCache();
            user = App.Current.SettingsService.User;
            // The checks short-circuit in order, so the network and authentication calls run only
            // when a user is stored.
            if (user != null
                && await App.IsOnline()
                && await App.Current.AuthenticationManager.EnsureAuthenticated()
                )
            {
                ViewModel.IsLoading = true;
                // Any failure in the fetch or conversion is ignored and the previous view model
                // stays bound; IsLoading is then cleared on whichever view model is current.
                try
                {
                    ConvertCartToBinding(await App.Current.TelraVoApiService.CartService.Get(App.Current.AuthenticationManager.AuthAccessToken));
                }
                catch { }
                ViewModel.IsLoading = false;
            }
        }

        /// <summary>
        /// Replaces the binding context rather than updating it; a null Details throws, which the
        /// caller's catch absorbs.
        /// </summary>
        private void ConvertCartToBinding(CartModel reponse)
        {
            // The query is lazy, so Any, the collection copy and HasMultipleProductInOrder each
            // run Convert again over Details.
            var items = reponse.Details.Select(x => CartItemViewModel.Convert(x));
            var hasitems = items != null && items.Any();
            BindingContext = new CartViewModel
            {
                Items = new ObservableCollection<CartItemViewModel>(items),
                Total = reponse.OrderTotal.Total,
                HasMultipleProductInOrder = HasMultipleProductInOrder(items),
                HasItems = hasitems,
                BasketEmpty = !hasitems,
                WarningMessage = reponse.WarningMessage
            };
        }

        /// <summary>
        /// True when two lines share an Id or any line has quantity above 1. Ids 5 and 5 give true;
        /// one line with quantity 2 gives true; Ids 5 and 6 with quantity 1 each give false.
        /// </summary>
        private bool HasMultipleProductInOrder(System.Collections.Generic.IEnumerable<CartItemViewModel> list)
        {
            if (list == null || !list.Any())
            {
                return false;
            }
            var HasMultipleItemOfSameTicket = list.GroupBy(x => x.Id).Where(x => x.Count() > 1).Any();
            return HasMultipleItemOfSameTicket || list.Where(x => x.Quantity > 1).Any();

        }

        private async void Checkout_Clicked(object sender, System.EventArgs e)
        {
            PaymentApiModel paymentResult = null;
            // The IsLoading check stops a second tap from starting another payment while one is
            // running.
            if (!ViewModel.IsLoading && await App.IsOnline() && await App.Current.AuthenticationManager.EnsureAuthenticated())
            {
                ViewModel.IsLoading = true;

                // Only a cart with items and a zero total takes the free path; an empty cart falls
                // through to InitiatePayment.
                if (ViewModel.HasItems && ViewModel.Total == 0)
                {
                    await PayFree();
                }
                else
                {

                    try
                    {
                        paymentResult = await App.Current.TelraVoApiService.PaymentService.InitiatePayment(App.Current.AuthenticationManager.AuthAccessToken);
                        // The payment options returned by the API drive the modal PayPage.
                        await Navigation.PushModalAsync(new NavigationPage( new PayPage(paymentResult.PaymentOptions)));
                    }
                    catch (Exception apiex)
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        await App.Current.HandleWebException(apiex, ErrorResources.PaymentNotComplete, ErrorResources.PaymentNotCompleteTitle));
                    }
                }
                // Cleared after either path, including PayFree.
                ViewModel.IsLoading = false;
            }
        }

        async System.Threading.Tasks.Task PayFree()
        {
            var paymentFreeResponse = await App.Current.ApiService.PayFree(user.Id, "NS-App");
            // A null response or Success false shows the first server message, or the default text
            // when there are none.
            if (paymentFreeResponse != null && paymentFreeResponse.Success)
            {
                await App.Current.DisplayErrorMessage("Complete", "Your order has been completed", "");
                App.Current.DataManagementService.ClearMyTicketsCache();
                // Returns to the root and opens the My Tickets tabs.
                App.Current.NavigationService.ChangePage(new Dralenix.App.Events.PageChangeEvent() { NavigateAfterGoingToRoot = true, TabbedPage = new Tickets.MyTicketsTabbedPage() });
            }
            else
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await App.Current.DisplayErrorMessage(ErrorResources.PurchaseIncomplete, paymentFreeResponse?.Messages != null && paymentFreeResponse.Messages.Any() ? paymentFreeResponse.Messages.First() : "We cannot complete this at the moment. Please try again", ""));
            }
        }

        private async void Buy_clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new Tickets.TicketsPage());
        }

        async void Wallet_Clicked(object sender, EventArgs e)
        {
            PaymentApiModel paymentResult = null;
            // Re-read here because PayFree needs a current user Id.
            user = App.Current.SettingsService.User;
            if (!ViewModel.IsLoading && await App.IsOnline() && await App.Current.AuthenticationManager.EnsureAuthenticated())
            {
                ViewModel.IsLoading = true;

                if (ViewModel.HasItems && ViewModel.Total == 0)
                {
                    await PayFree();
                }
                else
                {

                    try
                    {
                        paymentResult = await App.Current.TelraVoApiService.PaymentService.InitiatePayment(App.Current.AuthenticationManager.AuthAccessToken);
                        // If ColorPrimary is absent, .Value below throws and the catch reports a
                        // payment error.
                        App.Current.Resources.TryGetValue("ColorPrimary", out var themeColor);
                        var backurl = App.Current.CompanyConfiguration.Urls.DralenixBase + "/app/cart";
                        var success_url = App.Current.CompanyConfiguration.Urls.DralenixBase + "/app/tickets";
                        // With PaymentUrl P this gives
                        // P/wallet?success_url={base}/app/tickets&cancel_url={base}/app/cart.
                        var success_redirect = paymentResult.PaymentOptions.PaymentUrl + "/wallet?success_url=" + success_url + "&cancel_url=" + backurl;
                        await Browser.OpenAsync(success_redirect, new BrowserLaunchOptions
                        {
                            LaunchMode = BrowserLaunchMode.External,
                            TitleMode = BrowserTitleMode.Show,
                            
                            PreferredToolbarColor = (System.Drawing.Color)((themeColor as Color?).Value),
                            PreferredControlColor = System.Drawing.Color.White
                        });
                        // Runs once the browser has been launched, resetting the app to a fresh
                        // CartPage at the root.
                        App.Current.NavigationService.ChangePage(new Dralenix.App.Events.PageChangeEvent { NavigateAfterGoingToRoot = true, Page = new CartPage() });
                    }
                    catch (Exception apiex)
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        await App.Current.HandleWebException(apiex, ErrorResources.PaymentNotComplete, ErrorResources.PaymentNotCompleteTitle));
                    }
                }
                ViewModel.IsLoading = false;
            }
        }

    }
}
