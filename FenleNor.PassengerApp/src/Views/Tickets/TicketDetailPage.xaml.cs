/*
 * Shows a ticket's fares in a modal page with a terms panel that slides up and down. The
 * constructor sets a busy detail view model before InitializeComponent, so bindings find it when
 * the XAML loads. Picking a fare that is not sold out closes the modal and then raises
 * SelectedItem with that fare. Whether the panel is open is kept in ViewModel.TermsOpen and
 * changes only after each slide ends.
 */
using Dralenix.App.Resources;
using Dralenix.App.ViewModels.Tickets;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Tickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketDetailPage : ContentPage
    {
        public event EventHandler SelectedItem;

        private TicketDetailViewModel ViewModel => (TicketDetailViewModel)BindingContext;

        public TicketDetailPage(TicketViewModel ticket)
        {
            BindingContext = new TicketDetailViewModel(ticket)
            {
                IsBusy = true,
            };

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Returning false makes the timer fire once, a second after each appearance, and
            // toggle the panel from its current state.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                TermsTapped(Terms, new EventArgs());
                return false;
            });
        }

        private async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            TicketViewModel fare = (TicketViewModel)e.SelectedItem;
            // A sold-out fare is ignored, so the modal stays open.
            if (fare.SoldOut)
            {
                return;
            }

            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();

                // Raised only after the modal has been popped, and only if one was open.
                SelectedItem?.Invoke(this, new SelectTicketDetailEventArgs
                {
                    SelectedItem = fare
                });
            }
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }

        private async void SwipedDown(object sender, SwipedEventArgs e)
        {
            TermsTapped(Terms, new EventArgs());
        }

        private async void TermsTapped(object sender, System.EventArgs e)
        {
            var stackLayout = (StackLayout)sender;

            if (ViewModel.TermsOpen)
            {
                var height = stackLayout.Height;
                // Closing moves the panel down by its height minus 60, leaving a 60-unit strip
                // showing: a height of 400 translates to 340.
                await stackLayout.TranslateTo(0, height - 60, 800, Easing.BounceOut);
                ViewModel.TermsOpen = false;
            }
            else
            {
                await stackLayout.TranslateTo(0, 0, 200, Easing.SpringIn);
                ViewModel.TermsOpen = true;
            }
        }
    }
}
