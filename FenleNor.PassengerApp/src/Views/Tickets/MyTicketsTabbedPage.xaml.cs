/*
 * Shows the signed-in user's tickets and handles taps on them. The constructor binds a placeholder
 * view model, adds an information toolbar button when configuration allows, captures the user from
 * settings and starts a fetch. OnAppearing fetches again each time the page is shown. Every
 * successful fetch replaces BindingContext with a new TicketsPurchasedViewModel through
 * UpdateBinding. A tapped ticket is routed by status to the cart, a message, a resume request, the
 * ticket screen or an activation modal, with the page's IsBusy flag stopping overlapping taps.
 */
using Dralenix.App.Controls;
using Dralenix.App.Converters;
using Dralenix.App.Events;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.ViewModels.Fares;
using Dralenix.App.ViewModels.Tickets;
using Dralenix.Companies;
using Dralenix.TelraVo;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace FenleNor.PassengerApp.Views.Tickets
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyTicketsTabbedPage : CustomTabbedPage
	{
		/// <summary>
		/// Casts BindingContext on each read, so it always returns whichever view model
		/// UpdateBinding assigned last; it throws InvalidCastException if BindingContext holds
		/// another type.
		/// </summary>
		TicketsPurchasedViewModel ViewModel => (TicketsPurchasedViewModel)BindingContext;
		/// <summary>
		/// Assigned only in the constructor, so signing in or out later has no effect here unless
		/// the page is created again.
		/// </summary>
		private UserModel user;

		/// <summary>
		/// True when the company's configured passenger pages include Friends; it is passed to
		/// every TicketsPurchasedViewModel this page creates.
		/// </summary>
		bool hasGifting = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Pages.Any(page => page == AppPage.Friends);

        public MyTicketsTabbedPage()
		{
            // A view model is bound before InitializeComponent so the XAML bindings resolve
            // against a TicketsPurchasedViewModel from the start.
            BindingContext = new TicketsPurchasedViewModel(hasGifting) { IsLoading = false };
			InitializeComponent();
            BuildTabs();

            // The information button is added only when HasOnlyFrequameNoDefault is false.
            if (!App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.HasOnlyFrequameNoDefault)
            {
                var infoBtn = new ToolbarItem
                {
                    Text = AppResources.TicketInformationTitle,
                    IconImageSource = (ImageSource)new FontAwesomeConverter().Convert("fas, info-circle", null, Color.White, CultureInfo.CurrentCulture)
                };

                infoBtn.Clicked += Information_Btn_Clicked;
                ToolbarItems.Add(infoBtn);
            }

            // The user must be read before the fetch, because GetTickets_CommandAsync skips
            // fetching when user is null.
            user = App.Current.SettingsService.User;
            // The task is not awaited, so the fetch continues after the constructor returns.
            GetTickets_CommandAsync();
        }

        /// <summary>
        /// Runs on every appearance, not just the first, and fetches without clearing the ticket
        /// cache, unlike a forced refresh.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (user != null)
            {
                var tickets = await App.Current.DataManagementService.GetMyTickets();

                if (!tickets.Success)
                {
                    var message = tickets.Messages.FirstOrDefault();

                    // Users whose default payment type is SchoolCard see the error on Menu2;
                    // everyone else sees it on Menu.
                    if (user.DefaultPaymentType == Dralenix.TelraVo.Models.TransactionDetails.DefaultPaymentType.SchoolCard)
                    {
                        await this.Menu2.FloatingAlert(
                            message,
                            FloatingAlertStyle.Error
                        );
                    }
                    else
                    {
                        await this.Menu.FloatingAlert(
                            message,
                            FloatingAlertStyle.Error
                        );
                    }
                }
                else
                {
                    UpdateBinding(tickets.Result);
                    return;
                }
            }
            else
            {
                // Without a captured user nothing is fetched and only a sign-in prompt is shown.
                await this.Menu.FloatingAlert(
                    AppResources.NotSignedInFrequameNo,
                    FloatingAlertStyle.Message
                );
            }
        }

        /// <summary>
        /// The whole view model is replaced rather than updated, so loading and busy flags on the
        /// old one are dropped with it.
        /// </summary>
        private void UpdateBinding(MyTicketModel tickets)
        {
            BindingContext = new TicketsPurchasedViewModel(tickets, hasGifting);
        }

        async void Buy_clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TicketsPage());
        }

        /// <summary>
        /// Each getter builds a new Command on every read; this one always forces a refresh.
        /// </summary>
        public ICommand GetTickets_Command => new Command(async () => { await GetTickets_CommandAsync(forceRefresh: true); });

        public ICommand GiftTicket_Command => new Command<TicketPurchasedViewModel>(async (TicketPurchasedViewModel t) => { await GiftTicket_CommandAsync(t); });

        public ICommand TicketTapped_Command => new Command<TicketPurchasedViewModel>(async (TicketPurchasedViewModel t) => { await TicketTapped_CommandAsync(t); });

        public ICommand ActivatedTicketTapped_Command => new Command<PaymentOrderDetailTripViewModel>(async (PaymentOrderDetailTripViewModel t) => { await ActivatedTicketTapped_CommandAsync(t); });

        async Task GiftTicket_CommandAsync(TicketPurchasedViewModel t)
        {
            // Opens FriendsPage for the chosen ticket.
            Navigation.PushAsync(new FenleNor.PassengerApp.Views.Account.FriendsPage(t));
        }

        /// <summary>
        /// Decides by status in a fixed order. Requested goes to the cart, Activated and past
        /// expiry shows an error, Processing shows a pending note, OnHold asks to resume, Activated
        /// opens the ticket, and any other ticket whose DateCanActivateState is ActivateNow gets
        /// the activation modal.
        /// </summary>
        async Task TicketTapped_CommandAsync(TicketPurchasedViewModel ticket)
        {
            try
            {
                // A tap while the page is busy is ignored without any message.
                if (!IsBusy)
                {
                    IsBusy = true;
                    ViewModel.IsLoading = true;

                    if (ticket.Status == TicketStatus.Requested)
                    {
                        // AddToCart is queued on the main thread and not awaited, so the busy
                        // flags are cleared before the cart call finishes.
                        Device.BeginInvokeOnMainThread(async () => {
                            await AddToCart(ticket);
                        });
                    }
                    else
                    {
                        // This check comes before the plain Activated branch, so an expired
                        // activated ticket never opens.
                        if (ticket.Status == TicketStatus.Activated && ticket.ExpiryDate < DateTime.Now)
                        {
                            // The message depends on activations left: 3 remaining gives
                            // TicketTripExpired, 1 gives TicketExpired.
                            var message = ticket.ActivationsRemaining > 1 ? ErrorResources.TicketTripExpired : ErrorResources.TicketExpired;
                            Device.BeginInvokeOnMainThread(async () => {
                                await App.Current.DisplayErrorMessage(AppResources.Expired, message);
                            });
                        }
                        else if (ticket.Status == TicketStatus.Processing)
                        {
                            Device.BeginInvokeOnMainThread(async () => {
                                await App.Current.DisplayErrorMessage(AppResources.Pending, AppResources.PullToRefreshTicketProcessing);
                            });
                        }
                        else if (ticket.Status == TicketStatus.OnHold)
                        {
                            // If authentication is not ensured, the tap does nothing further.
                            if (await App.Current.AuthenticationManager.EnsureAuthenticated())
                            {
                                try
                                {
                                    FenleNor.PassengerApp.Views.Components.ModalComponent mod = this.Modal;

                                    await mod.Confirm(
                                                    AppResources.ConfirmTicketResumeTitle,
                                                    "",
                                                    AppResources.Yes,
                                                    AppResources.Cancel);

                                    // Resume failures are caught here and shown through
                                    // HandleWebException with CannotResumeTicket.
                                    try
                                    {
                                        await App.Current.TelraVoApiService.TicketingService.ResumeTicket(ticket.TicketCode, App.Current.AuthenticationManager.AuthAccessToken);
                                        // A forced refresh follows a resume so the list shows the
                                        // ticket's new status.
                                        await GetTickets_CommandAsync(forceRefresh: true);
                                    }
                                    catch (Exception ex)
                                    {
                                        Device.BeginInvokeOnMainThread(async () => {
                                            await App.Current.HandleWebException(
                                                                                ex,
                                                                                "",
                                                                                ErrorResources.CannotResumeTicket);
                                        });
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                        else if (ticket.Status == TicketStatus.Activated)
                        {
                            await App.Current.NavigationService.OpenTicket(ticket.TicketCode, null);
                        }
                        else if (ticket.DateCanActivateState == DateCanActivateState.ActivateNow)
                        {
                            // The activation modal gets a DetailModel copied from the tapped
                            // ticket. Name fills TicketTypeName, TicketName and Name; Id fills
                            // both Id and TicketId; Content becomes TicketDescription.
                            var modal = new TicketActivationModal()
                            {
                                BindingContext = new Dralenix.App.ViewModels.Tickets.v2.TicketActivationModalViewModel()
                                {
                                    Ticket = new DetailModel
                                    {
                                        Activated = ticket.Activated,
                                        ActivatedDate = ticket.ActivatedDate,
                                        ActivationsRemaining = ticket.ActivationsRemaining,
                                        ExpiryDate = ticket.ExpiryDate,
                                        Id = ticket.Id,
                                        Price = ticket.Price,
                                        Status = ticket.Status,
                                        PurchasedDate = ticket.PurchasedDate,
                                        TicketCode = ticket.TicketCode,
                                        TicketColour = ticket.Colour,
                                        TicketColour2 = ticket.Colour2,
                                        TicketDescription = ticket.Content,
                                        TicketTypeName = ticket.Name,
                                        TicketName = ticket.Name,
                                        Name = ticket.Name,
                                        TicketImage = ticket.Image,
                                        TotalActivations = ticket.TotalActivations,
                                        TicketId = ticket.Id
                                    }
                                }

                            };

                            // Subscribing means a completed activation reloads the list through
                            // ActivateCompleteEvent.
                            modal.ActivateCompleteEvent += ActivateCompleteEvent;

                            // Wrapping the modal in a NavigationPage gives it its own navigation
                            // stack and bar.
                            await Navigation.PushModalAsync(new NavigationPage(modal));
                        }
                    }

                    IsBusy = false;
                    ViewModel.IsLoading = false;
                }
            }
            catch (Exception e)
            {
                // Any other failure is shown to the user and reported to App Center with its
                // message, stack trace and inner exception.
                Device.BeginInvokeOnMainThread(async () => {
                    await App.Current.HandleWebException(e,
                                                         "This has been logged for further investgation.",
                                                         ErrorResources.Error);
                });

                Crashes.TrackError(e, new Dictionary<string, string>
                                  {
                                      { "Message", e.Message },
                                      { "StackTrace", e.StackTrace},
                                      {"InnerException", e.InnerException?.ToString() }
                                  });


            }

        }

        /// <summary>
        /// Ignores the event data and forces a full refresh.
        /// </summary>
        void ActivateCompleteEvent(object sender, TicketActivationEvent e)
        {
           GetTickets_CommandAsync(forceRefresh: true);
        }

        async Task ActivatedTicketTapped_CommandAsync(PaymentOrderDetailTripViewModel tripTicket)
        {

            // Only a positive TripId is passed on: 42 stays 42, while 0 becomes null.
            int? tripId = tripTicket.TripId > 0 ? tripTicket.TripId : (int?)null;

            await OpenTicket(tripTicket.Ticket.TicketCode, tripId);
        }

        private async Task OpenTicket(string ticketCode, int? tripId = null)
        {
            // Shares the page's IsBusy guard with ticket taps, so a second tap while a ticket opens
            // is ignored.
            if (!IsBusy)
            {
                // Both flags are set: IsBusy on the page blocks taps, and IsLoading on the view
                // model drives the bound loading state.
                IsBusy = true;
                ViewModel.IsLoading = true;

                await App.Current.NavigationService.OpenTicket(ticketCode, tripId);

                IsBusy = false;
                ViewModel.IsLoading = false;
            }
        }


        /// <summary>
        /// Sets IsBusy on the view model bound now, but on success UpdateBinding swaps in a new
        /// one. The final IsBusy = false then lands on the new model and the old one is discarded.
        /// With no user it only clears the flag.
        /// </summary>
        public async Task GetTickets_CommandAsync(bool forceRefresh = false)
        {
            if (user != null)
            {
                ViewModel.IsBusy = true;

                if (forceRefresh)
                {
                    // Forced refreshes clear the service's ticket cache before fetching.
                    App.Current.DataManagementService.ClearMyTicketsCache();
                }

                var response = await App.Current.DataManagementService.GetMyTickets();

                if (response.Success)
                {
                    UpdateBinding(response.Result);
                }
                else
                {
                    // The failure is reported with the first server message and the request path,
                    // which is null when the response has no request or URI.
                    Crashes.TrackError(new Exception(response.Messages.FirstOrDefault()), new Dictionary<string, string>
                                  {
                                      { "PathAndQuery", response.Request?.RequestUri?.PathAndQuery }
                                  });

                    Device.BeginInvokeOnMainThread(async () => {
                        await App.Current.DisplayErrorMessage(
                            ErrorResources.CannotGetTicketTitle,
                            ErrorResources.CannotGetTicket,
                            AppResources.TryAgain
                        );
                    });
                }
            }

            ViewModel.IsBusy = false;
        }

        /// <summary>
        /// Offline, this returns without a message. Online and signed in, it adds one unit of the
        /// ticket's FareId to the cart and then opens CartPage. A failed add shows CannotAddToCart,
        /// and a missing user gets a sign-in prompt.
        /// </summary>
        private async Task AddToCart(TicketPurchasedViewModel ticket)
        {
            if (await App.IsOnline())
            {
                if (user != null)
                {
                    int ticketId = ticket.FareId;

                    try
                    {
                        await App.Current.TelraVoApiService.CartService.Add(App.Current.AuthenticationManager.AuthAccessToken, ticketId, 1);

                        Device.BeginInvokeOnMainThread(async () => {
                            await Navigation.PushAsync(new PassengerApp.Views.Payments.CartPage());
                        });
                    }
                    catch (Exception e)
                    {
                        await App.Current.DisplayErrorMessage(
                            ErrorResources.CannotAddToCartTitle,
                            ErrorResources.CannotAddToCart
                        );
                    }
                }
                else if (user == null)
                {
                    await App.Current.UnauthorizedMessage(ErrorResources.SignInToPurchaseTicket);
                }
            }
        }

        private async void Information_Btn_Clicked(object sender, EventArgs e)
        {
            // Shows the ticket information text in a closable modal.
            await Modal.MessageWithClose(
                AppResources.TicketInformationTitle,
                AppResources.TicketInformation,
                "OK"
            );
        }
    }
}
