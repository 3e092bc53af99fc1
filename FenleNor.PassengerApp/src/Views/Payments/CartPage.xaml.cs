/*
 * Shows the signed-in user's cart and lets them change item quantities, delete items, apply or
 * remove a promo code, and go on to payment. Each server action follows the same path: check
 * connectivity, ensure authentication, call a cart service method with the access token, then pass
 * the returned cart to ConvertCartToBinding. That method replaces the whole BindingContext with a
 * new view model, so flags such as IsLoading set before a call land on an instance that may be
 * swapped out before they are reset. The first appearance can reuse a cart passed to the
 * constructor; later appearances refetch from the server.
 */
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels.Payment;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Dralenix.App.Resources.ErrorResources;

namespace FenleNor.PassengerApp.Views.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartPage : ContentPage
    {
        /// <summary>
        /// Casts BindingContext on each access, so after ConvertCartToBinding this returns the
        /// newest view model, not the one created in the constructor.
        /// </summary>
        private CartViewModel ViewModel => (CartViewModel)BindingContext;
        /// <summary>
        /// Set only by the cart-taking constructor so the first OnAppearing skips the fetch; it is
        /// cleared there so every later appearance reloads the cart.
        /// </summary>
        private bool hasCartModelAndFirstLoad;
        private UserModel user;

        public CartPage()
        {
            // Starting with IsLoading true shows the loading state until OnAppearing finishes.
            BindingContext = new CartViewModel { IsLoading = true };
            user = App.Current.SettingsService.User;
            InitializeComponent();
        }

        public CartPage(CartModel cart)
        {
            BindingContext = new CartViewModel { IsLoading = true };
            user = App.Current.SettingsService.User;
            ConvertCartToBinding(cart);
            hasCartModelAndFirstLoad = true;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // The tickets cache is cleared on every appearance, including the first one that
            // reuses the passed cart.
            App.Current.DataManagementService.ClearMyTicketsCache();

            if (hasCartModelAndFirstLoad)
            {
                hasCartModelAndFirstLoad = false;
            }
            else
            {
                // When offline or not authenticated, the fetch is skipped but control still
                // reaches the IsLoading reset at the end.
                var online = await App.IsOnline();
                if (online)
                {
                    online = await App.Current.AuthenticationManager.EnsureAuthenticated(true);
                }

                if (online)
                {
                    ViewModel.IsLoading = true;
                    try
                    {
                        // Any failure here is swallowed and the page keeps its previous contents.
                        var cart = await App.Current.TelraVoApiService.CartService.Get(App.Current.AuthenticationManager.AuthAccessToken);
                        ConvertCartToBinding(cart);
                    }
                    catch
                    {

                    }
                }
            }
            // Reached on every path, so the loading state clears even after a skipped or failed
            // fetch.
            ViewModel.IsLoading = false;
        }

        private void ConvertCartToBinding(CartModel reponse)
        {
            // Select is deferred, so CartItemViewModel.Convert runs once per detail for Any and
            // again when the ObservableCollection is built.
            var cartItems = reponse.Details.Select(x => { 
                return CartItemViewModel.Convert(x); 
            });

            var hasItems = cartItems != null 
                            && cartItems.Any();

            // A fresh view model is built each time, so values not set here, such as
            // PromoCodeEntry and IsBusy, are not carried over from the previous one.
            BindingContext = new CartViewModel
            {
                Items = new ObservableCollection<CartItemViewModel>(cartItems),
                Total = reponse.OrderTotal.Total,
                HasItems = hasItems,
                BasketEmpty = !hasItems,
                WarningMessage = reponse.WarningMessage,
                PromoCode = reponse.PromoCode
            };
        }

        private async void Delete_Item(object sender, EventArgs e)
        {
            var online = await App.IsOnline();
            if (online)
            {
                online = await App.Current.AuthenticationManager.EnsureAuthenticated(true);
            }

            if (online)
            {
                ViewModel.IsLoading = true;

                try
                {
                    // The delete button's ClassId carries the item id; a parse failure or a
                    // non-Button sender ends up in the empty catch.
                    var id = int.Parse((sender as Button).ClassId);

                    var reponse = await App.Current.TelraVoApiService.CartService.Remove(App.Current.AuthenticationManager.AuthAccessToken, id);

                    ConvertCartToBinding(reponse);
                }
                catch
                { }
                // After a successful delete this resets the flag on the new view model built from
                // the response.
                ViewModel.IsLoading = false;
            }
        }

        private async void Quantity_Changed(object sender, EventArgs e)
        {
            // While an update is in flight the current view model has IsBusy set, so a second
            // quantity change returns here without calling the server.
            if (ViewModel.IsBusy)
                return;

            int quantity = default;

            // A SelectedIndex of -1 means nothing is selected, so no update is sent.
            if (sender != null && (sender as Picker).SelectedIndex >= 0)
            {
                // The picker's ClassId is the item id and its selected item is the new quantity;
                // ClassId "12" with "3" selected sends Update(token, 12, 3).
                var valid = int.TryParse((sender as Picker).ClassId, out int id)
                            && int.TryParse((sender as Picker).SelectedItem.ToString(), out quantity);

                if (valid)
                    valid = await App.IsOnline();

                if (valid)
                    valid = await App.Current.AuthenticationManager.EnsureAuthenticated(true);

                if (valid)
                {
                    ViewModel.IsLoading = true;
                    ViewModel.IsBusy = true;
                    try
                    {
                        var reponse = await App.Current.TelraVoApiService.CartService.Update(App.Current.AuthenticationManager.AuthAccessToken, id, quantity);

                        ConvertCartToBinding(reponse);
                    }
                    catch (Exception ex)
                    {
                        // The error dialog is queued on the main thread without awaiting, then the
                        // cart is reloaded so the pickers show the server's quantities rather than
                        // the rejected choice.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await App.Current.HandleWebException(ex, CannotAddToCart, CannotAddToCartTitle);
                        });

                        try
                        {
                            var reponse = await App.Current.TelraVoApiService.CartService.Get(App.Current.AuthenticationManager.AuthAccessToken);

                            ConvertCartToBinding(reponse);
                        }
                        catch
                        { }
                    }
                    ViewModel.IsLoading = false;
                    ViewModel.IsBusy = false;
                }
            }
        }

        private async void Checkout_Clicked(object sender, EventArgs e)
        {
            // Checkout needs the user read from settings when the page was built; a null user ends
            // the handler silently.
            var valid = user != null;

            if (valid)
                valid = await App.IsOnline();

            if (valid)
                valid = await App.Current.AuthenticationManager.EnsureAuthenticated(true);

            if (valid)
            {
                try
                {
                    // An exception from the profile check or from navigating to payment is
                    // reported as an incomplete profile.
                    await EnsureProfileComponent.Test();
                    await App.Current.NavigationService.PaymentPage();
                }
                catch (Exception)
                {
                    await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.ProfileNotCompleteTitle, Dralenix.App.Resources.ErrorResources.ProfileNotComplete, "");
                }

            }
        }

        void Item_Selected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            var listView = (ListView)sender;
            // Clearing the selection stops tapped rows from staying highlighted and lets the same
            // row be tapped again.
            listView.SelectedItem = null;
        }

        async void Buy_clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new Tickets.TicketsPage());
        }

        private async void Apply_Clicked(object sender, EventArgs e)
        {
            var valid = await App.IsOnline();

            if (valid)
                valid = await App.Current.AuthenticationManager.EnsureAuthenticated(true);

            if (valid)
            {
                try
                {
                    ViewModel.IsLoading = true;
                    // Sends the code the user typed into the bound entry; the response cart
                    // replaces the view model, including its PromoCode.
                    var reponse = await App.Current.TelraVoApiService.CartService.ApplyPromoCode(App.Current.AuthenticationManager.AuthAccessToken, ViewModel.PromoCodeEntry);
                    ConvertCartToBinding(reponse);
                }
                catch (Exception ex)
                {
                    await App.Current.HandleWebException(ex, Dralenix.App.Resources.ErrorResources.PromocodeMessage, Dralenix.App.Resources.ErrorResources.PromocodeTitle);
                }
                finally
                {
                    // The finally block resets loading on success and failure; on success it acts
                    // on the new view model.
                    ViewModel.IsLoading = false;
                }
            }
        }

        private async void Remove_Clicked(object sender, EventArgs e)
        {
            var valid = await App.IsOnline();

            if (valid)
                valid = await App.Current.AuthenticationManager.EnsureAuthenticated(true);

            if (valid)
            {
                try
                {
                    ViewModel.IsLoading = true;
                    var reponse = await App.Current.TelraVoApiService.CartService.RemovePromoCode(App.Current.AuthenticationManager.AuthAccessToken);
                    ConvertCartToBinding(reponse);
                }
                catch (Exception ex)
                {
                    await App.Current.HandleWebException(ex, Dralenix.App.Resources.ErrorResources.PromocodeMessage, Dralenix.App.Resources.ErrorResources.PromocodeTitle);
                }
                finally
                {
                    ViewModel.IsLoading = false;
                }
            }
        }

        void PromoUnfocused(Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS, -1 restores the list's default height when the promo entry loses focus.
                CartItems.HeightRequest = -1;
            }
        }

        void PromoFocused(Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS, the item list is collapsed to zero height while the promo entry has
                // focus.
                CartItems.HeightRequest = 0;
            }
        }
    }
}
