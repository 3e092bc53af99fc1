/*
 * Shows a ticket list backed by a TicketsViewModel that the page creates itself. Each time the
 * page appears, and whenever a "TagChanged" message arrives while it is visible, the list is
 * reloaded using the stored region and ticket tag. Tapping a ticket that has fares opens a detail
 * modal, and the detail modal's choice is routed back into the same handler. A ticket without
 * fares is bought straight away after profile, sign-in and connectivity checks: paid tickets go to
 * the cart page, and free ones are paid through PayFree before jumping to the user's tickets.
 */
using Dralenix.App;
using Dralenix.App.Events;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.ViewModels.Tickets;
using Dralenix.Companies;
using FenleNor.PassengerApp.ViewModels;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Tickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketsPage : ContentPage
    {
        /// <summary>
        /// Filled by SetRegionAndTagsText and read by the free-ticket path for user.Id, so it has a
        /// value only after the page has appeared.
        /// </summary>
        private UserModel user;
        private TicketsViewModel ViewModel => (TicketsViewModel)BindingContext;

        public TicketsPage()
        {
            // The view model is assigned before InitializeComponent so that XAML bindings, and the
            // ViewModel reads in ToggleSearchBar, find it.
            BindingContext = new TicketsViewModel { IsBusy = true };

            InitializeComponent();
            // Searchbar.TranslationY starts at 0, so this first toggle slides the bar to -100 and
            // the page opens with search hidden.
            ToggleSearchBar();
        }

        public TicketsPage(int groupId)
        {
            BindingContext = new TicketsViewModel { IsBusy = true };
            int groupId1 = groupId;
            // Same as the parameterless constructor, except the group id is stored on the view
            // model before the XAML loads.
            ViewModel.GroupId = groupId1;
            InitializeComponent();
            ToggleSearchBar();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Pairs with the Subscribe in OnAppearing; the sender type, subscriber and message
            // name must match there, so tag changes are handled only while the page is showing.
            MessagingCenter.Unsubscribe<string>("TicketFilterPage", "TagChanged");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            SetRegionAndTagsText();

            MessagingCenter.Subscribe<string>("TicketFilterPage", "TagChanged", (s) =>
            {
                SetRegionAndTagsText();
            });

            // Becomes true when the company's configured page list contains AppPage.BusPass.
            ViewModel.HasBuspass = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Pages.Any(page => page == AppPage.BusPass);

        }

        /// <summary>
        /// Runs as async void from OnAppearing and the message handler, so the ticket load may
        /// still be running when those callers return; the refresh is not forced.
        /// </summary>
        private async void SetRegionAndTagsText()
        {
            user = App.Current.SettingsService.User;
            ViewModel.Region = App.Current.SettingsService.Region?.Name;
            ViewModel.Tag = App.Current.SettingsService.TicketTag;
            await ViewModel.GetTickets_CommandAsync(forceRefresh: false);
        }

        private async void ToCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Payments.CartPage());
        }

        /// <summary>
        /// Wraps the item chosen in the detail modal as a list selection and reruns Ticket_Selected
        /// with this page as the sender instead of a ListView.
        /// </summary>
        private void Modal_SelectedItem(object sender, EventArgs e)
        {
            Ticket_Selected(this, new SelectedItemChangedEventArgs((e as SelectTicketDetailEventArgs).SelectedItem));
        }

        private async void Ticket_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem later raises this event again with null; this guard ends that
            // second call.
            if (e.SelectedItem is null)
                return;

            var ticket = (TicketViewModel)e.SelectedItem;

            // Tickets with at least one fare only open the detail page; its choice returns through
            // Modal_SelectedItem and takes the purchase branch below when it has no fares.
            if (ticket.Fares != null && ticket.Fares.Count > 0)
            {
                try
                {
                    var ticketDetail = new TicketDetailPage(ticket);
                    ticketDetail.SelectedItem += Modal_SelectedItem;
                    await App.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(ticketDetail));
                    
                    // Suppress the highlighting of the cell
                    (sender as ListView).SelectedItem = null;
                }
                catch (Exception)
                {

                }
            }
            else
            {
                // Sold-out tickets are ignored without any message.
                if (ticket.SoldOut)
                    return;

                Exception ex = null;

                try
                {
                    // Any exception here counts as an incomplete profile; it is kept and checked
                    // after the try so the error dialog is awaited outside the catch.
                    await EnsureProfileComponent.Test();
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                }

                if (ex != null)
                {
                    await App.Current.DisplayErrorMessage(ErrorResources.ProfileNotCompleteTitle, ErrorResources.ProfileNotComplete);
                    return;
                }

                // Blocks a second purchase while one is running; the flag is set before the cart
                // calls and cleared after both price branches.
                if (ViewModel.IsAddingToCart)
                {
                    return;
                }
                else
                {
                    // Sign-in is checked first, then the same variable holds the online check, so
                    // both failures show the same sign-in message.
                    var isAuthorized = await App.Current.AuthenticationManager.EnsureAuthenticated(true);

                    if (isAuthorized)
                    {
                        isAuthorized = await App.IsOnline();

                        if (isAuthorized)
                        {
                            ViewModel.IsAddingToCart = true;

                            // Add ticket to cart
                            if (ticket.Price > 0)
                            {
                                // Buy ticket
                                try
                                {
                                    ViewModel.IsLoading = true;

                                    // The returned cart response is handed to CartPage so it opens
                                    // with the updated cart.
                                    var response = await App.Current.TelraVoApiService.CartService.Add(App.Current.AuthenticationManager.AuthAccessToken, ticket.Id);
                                    await Navigation.PushAsync(new Payments.CartPage(response));
                                }
                                catch (Exception ex2)
                                {
                                    var _ex = ex2;

                                    // The error is dispatched to the main thread and not awaited,
                                    // so the finally block runs before it shows.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await App.Current.HandleWebException(_ex, ErrorResources.CannotAddToCart, ErrorResources.CannotAddToCartTitle);
                                    });
                                }
                                finally
                                {
                                    ViewModel.IsLoading = false;
                                }
                            }
                            else
                            {
                                try
                                {
                                    ViewModel.IsLoading = true;

                                    // Emptying first leaves this ticket as the only cart item when
                                    // PayFree settles it.
                                    await App.Current.TelraVoApiService.CartService.Empty(App.Current.AuthenticationManager.AuthAccessToken);
                                    await App.Current.TelraVoApiService.CartService.Add(App.Current.AuthenticationManager.AuthAccessToken, ticket.Id);

                                    var paymentResponse = await App.Current.ApiService.PayFree(user.Id, "BH-App");

                                    if (paymentResponse != null && paymentResponse.Success)
                                    {
                                        // Clearing the cache makes the tickets page load the newly
                                        // issued ticket.
                                        App.Current.DataManagementService.ClearMyTicketsCache();
                                        await App.Current.NavigationService.ChangePage(new PageChangeEvent
                                        {
                                            NavigateAfterGoingToRoot = true,
                                            TabbedPage = new MyTicketsTabbedPage()
                                        });
                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            // After a failed free payment the cart is emptied
                                            // again, and only the first server message is shown.
                                            await App.Current.TelraVoApiService.CartService.Empty(App.Current.AuthenticationManager.AuthAccessToken);
                                            await App.Current.DisplayErrorMessage(ErrorResources.PurchaseIncomplete, paymentResponse?.Messages?.FirstOrDefault());
                                        });
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    var _ex = ex2;
                                    await App.Current.HandleWebException(_ex, ErrorResources.CannotAddToCart, ErrorResources.CannotAddToCartTitle);
                                }
                                finally
                                {
                                    ViewModel.IsLoading = false;
                                }
                            }

                            // Catch blocks do not rethrow, so these flags are reset after success
                            // and after handled errors alike.
                            ViewModel.IsBusy = false;
                            ViewModel.IsAddingToCart = false;
                        }
                        else
                        {
                            await App.Current.UnauthorizedMessage(ErrorResources.SignInToPurchaseTicket);
                        }
                    }
                    else
                    {
                        await App.Current.UnauthorizedMessage(ErrorResources.SignInToPurchaseTicket);
                    }

                    // The selection is cleared whether or not a purchase went ahead; when the
                    // sender is this page the as-cast gives null and nothing changes.
                    var listView = sender as ListView;
                    if (listView != null)
                        listView.SelectedItem = null;
                }
            }
        }

        private async void Filter_Clicked(object sender, EventArgs e)
        {
            await App.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new TicketFilterPage()));
        }

        private async void ClearTag_Tapped(object sender, EventArgs e)
        {
            ViewModel.Tag = null;
            App.Current.SettingsService.TicketTag = null;
            await ViewModel.GetTickets_CommandAsync(forceRefresh: false);
        }

        private void ShowHideSearchClicked(object sender, EventArgs e)
        {
            ToggleSearchBar();
        }

        private async void ToggleSearchBar()
        {
            // At offset 0 (shown), height becomes -100: the bar fades to 0.5, slides up, gets
            // height 0, loses focus and the search text is emptied. Any other offset shows it at
            // full opacity, height 60 and focused. A tap during the 300 ms slide reads an
            // in-between offset and therefore shows the bar.
            int height = Searchbar.TranslationY == 0 ? -100 : 0;
            bool isHidden = (height == 0);
            Searchbar.FadeTo(isHidden ? 1 : .5, 300);
            Searchbar.TranslateTo(0, height, 300, Easing.CubicInOut);
            Searchbar.HeightRequest = isHidden ? 60 : 0;

            if (isHidden)
            {
                Searchbar.Focus();
            }
            else
            {
                Searchbar.Unfocus();
                ViewModel.SearchString = "";
            }
        }

        /// <summary>
        /// Each read builds a new Command that wraps GoToBusPassCommandAsync.
        /// </summary>
        public ICommand GoToBusPassCommand => new Command(async () => await GoToBusPassCommandAsync());

        public async System.Threading.Tasks.Task GoToBusPassCommandAsync()
        {
            // Opens the company's DralenixBase URL plus "/buspass" in the external browser with
            // the title shown.
            await Browser.OpenAsync($"{App.Current.CompanyConfiguration.Urls.DralenixBase}/buspass", new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.External,
                TitleMode = BrowserTitleMode.Show
            });
        }
    }
}
