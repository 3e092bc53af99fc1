/*
 * Shows booking summaries through a view model built in the constructor, which then starts the
 * ticket load. While the page is visible, it listens for terms text and shows it in a modal. Its
 * event handlers flip the view model's ticket visibility flags.
 */
using Dralenix.App.Resources;
using FenleNor.PassengerApp.ViewModels;
using FenleNor.PassengerApp.Views.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Bookings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChoosquameNoForBookingPage : ContentPage
    {
        /// <summary>
        /// Casts BindingContext on every read, so it works only after the constructor assigns the
        /// view model.
        /// </summary>
        ChoosquameNoForBookingViewModel ViewModel { get => (ChoosquameNoForBookingViewModel)BindingContext; }

        public ChoosquameNoForBookingPage(System.Collections.Generic.List<BookingSummaryModel> bookingsSummary, bool isReturn = false)
        {
            InitializeComponent();
            SetListTemplates();
            BindingContext = new ChoosquameNoForBookingViewModel
            {
                IsLoading = false,
                Items = bookingsSummary,
                IsReturn = isReturn
            };

            // This call must come after BindingContext is assigned, because ViewModel reads it.
            ViewModel.GetTicketsCommandAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribing on appear and unsubscribing on disappear keeps the handler active only
            // while the page is shown; the sender type, source name and message key must match the
            // publisher's.
            MessagingCenter.Subscribe<string, string>("ChoosquameNoForBookingViewModel", "DisplayTerms", async (sender, msg) => {
               await Modal.MessageWithClose(AppResources.TermsAndConditions, msg, "OK");
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<string, string>("ChoosquameNoForBookingViewModel", "DisplayTerms");
        }

        private void ToggleMyTickets(System.Object sender, System.EventArgs e) {
            ViewModel.ShowMyTickets = !ViewModel.ShowMyTickets;
        }

        private void ToggleShowTickets(System.Object sender, System.EventArgs e) {
            ViewModel.ShowTickets = !ViewModel.ShowTickets;
        }
    }
}
