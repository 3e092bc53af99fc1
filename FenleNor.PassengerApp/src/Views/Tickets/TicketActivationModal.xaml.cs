/*
 * Modal page that activates the ticket held by its view model. Activate_Clicked checks for a
 * stored user, connectivity and authentication. It then sends the ticket code, access token and
 * any recent location to the ticketing service, saves the returned ticket and pushes a ticket
 * page. ActivateCompleteEvent fires only when that pushed page raises OnClosed, not at activation
 * itself. Cancel_Clicked pops to the navigation root or dismisses the modal, depending on the
 * constructor flag.
 */
using System;
using Dralenix.App;
using Dralenix.App.Events;
using Dralenix.App.Extensions;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.Services.TelraVoApi;
using Dralenix.App.ViewModels.Tickets.v2;
using FenleNor.PassengerApp.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Tickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class TicketActivationModal : ContentPage
    {
        public event EventHandler<TicketActivationEvent> ActivateCompleteEvent;

        /// <summary>
        /// The cast requires BindingContext to be a TicketActivationModalViewModel before Activate
        /// is tapped; any other non-null value throws InvalidCastException.
        /// </summary>
        TicketActivationModalViewModel ViewModel => (TicketActivationModalViewModel) BindingContext;

        Dralenix.App.Services.Models.ApiV2.UserModel user;
        /// <summary>
        /// Set only by the second constructor, so the parameterless one leaves it false and
        /// cancelling just dismisses the modal.
        /// </summary>
        bool fromPaymentConfirmation;

        public TicketActivationModal()
        {
            InitializeComponent();
            user = App.Current.SettingsService.User;
        }

        public TicketActivationModal(bool fromPaymentConfirmation)
        {
            this.fromPaymentConfirmation = fromPaymentConfirmation;
            InitializeComponent();
            user = App.Current.SettingsService.User;
        }

        async void Cancel_Clicked(System.Object sender, System.EventArgs e)
        {
            if (fromPaymentConfirmation)
            {
                await Navigation.PopToRootAsync();
                return;
            }

            if (Navigation.ModalStack.Count > 0)
                await Navigation.PopModalAsync();
        }

        async void Activate_Clicked(object sender, System.EventArgs e)
        {
            // IsBusy doubles as a re-entry guard, so repeated taps while an activation is awaiting
            // do not send a second request.
            if (IsBusy)
                return;

            IsBusy = true;

            // Re-read here because the stored user may have changed since the page was
            // constructed.
            user = App.Current.SettingsService.User;
            if (user != null && await App.IsOnline() && await App.Current.AuthenticationManager.EnsureAuthenticated(true))
            {
                try
                {
                    TicketingService ticketingService = App.Current.TelraVoApiService.TicketingService;
                    string code = ViewModel.Ticket.TicketCode;
                    var auth = App.Current.SettingsService.AuthAccessToken;
                    var lastLoc = await App.Current.GetLastKnownLocationWithinTimeframe(3);
                    // Location is optional: with no fix inside the timeframe, null is passed to
                    // ActivateTicket.
                    var location = lastLoc != null ? lastLoc.ToLatLng() : null;
                    TicketItem ticket = await ticketingService.ActivateTicket(code, auth, location);
                    DataManagementService.SaveActiveTicket(ticket, null);
                    MyTicketViewModel viewModel = new MyTicketViewModel { Ticket = ticket };
                    TicketPage ticketPage = new TicketPage { BindingContext = viewModel };
                    ticketPage.OnClosed += async (s, ea) =>
                    {
                        ActivateCompleteEvent?.Invoke(this, new TicketActivationEvent());
                    };
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this.Navigation.PushAsync(ticketPage);
                    });
                }
                catch (Exception ex)
                {
                    // Any failure from the activation chain, including saving or building the
                    // page, ends up in HandleWebException instead of escaping the async void
                    // handler.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await App.Current.HandleWebException(ex, null, ErrorResources.CannotViewTicketTitle);
                    });
                }
            }

            // Reached on every path, including when a precondition fails and no request is sent.
            IsBusy = false;
        }
    }
}
