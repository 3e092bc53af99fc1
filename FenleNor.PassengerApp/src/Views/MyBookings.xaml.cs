/*
 * Shows the signed-in user's bookings and loads the list once, on the page's first appearance.
 * When the page is built with a booking id, it then opens that booking's journey page. Buttons
 * open the create-booking page, open a booking's journey, or cancel a booking after the user
 * confirms. Cancelling calls the API service and reloads the list. The view model's IsLoading flag
 * is set around each awaited call.
 */
using Dralenix.App.Resources;
using Dralenix.App.ViewModels.Booking;
using FenleNor.PassengerApp.ViewModels;
using FenleNor.PassengerApp.Views.Bookings;
using FenleNor.PassengerApp.Views.Travel;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyBookingsPage : ContentPage
    {
        /// <summary>
        /// Booking to open right after the first load; the parameterless constructor leaves it at
        /// zero, meaning none.
        /// </summary>
        int BookingId;
        public MyBookingsPage()
        {
            BindingContext = new MyBookingsViewModel { IsLoading = false };
            InitializeComponent();
        }

        public MyBookingsPage(int bookingId)
        {
            BookingId = bookingId;
            BindingContext = new MyBookingsViewModel { IsLoading = false };
            InitializeComponent();
        }

        private MyBookingsViewModel ViewModel => (MyBookingsViewModel)BindingContext;
        /// <summary>
        /// OnAppearing runs again on returning from pushed pages, so this flag keeps the list load
        /// and auto-navigation to the first appearance only.
        /// </summary>
        bool first = true;
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (first)
            {
                first = false;
                ViewModel.IsLoading = true;
                // The argument is true only when a booking id was supplied.
                await ViewModel.GetList_CommandAsync(BookingId > 0);
                ViewModel.IsLoading = false;

                if (BookingId > 0)
                {
                    // If Items is null or holds no booking with this id, the page stays on the
                    // list.
                    var Item = ViewModel.Items?.FirstOrDefault(x => x.Id == BookingId);
                    if (Item != null)
                    {
                        await GotToJourney(Item);
                    }
                }
            }
        }

        private async Task GotToJourney(MyBookingViewModel Item)
        {
            if (Item == null)
                return;

            // Without journey info there is no journey pattern id to pass, so nothing opens.
            if (Item.JourneyInfo == null)
                return;

            ViewModel.IsLoading = true;
            // The vehicle may be null, in which case a null reference is passed.
            await Navigation.PushAsync(new JourneyPage(new ServiceItemBasicViewModel { Id = Item.Service.Id, LineName = Item.Service.LineName }, Item.JourneyInfo.JourneyPatternId, Item.Vehicle?.Ref, Item));
            ViewModel.IsLoading = false;
        }

        async void GoToServices_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new CreateBookingPage());
        }

        async void ViewJourney_Clicked(System.Object sender, System.EventArgs e)
        {
            // The booking comes from the tapped button's BindingContext; any other context is
            // ignored.
            if (((Button)sender).BindingContext is MyBookingViewModel Item)
            {
                await GotToJourney(Item);
            }
        }

        async void Cancel_Clicked(System.Object sender, System.EventArgs e)
        {
            if (((Button)sender).BindingContext is MyBookingViewModel Item)
            {
                if (Item == null)
                    return;
                try
                {
                    await Modal.Confirm(AppResources.Confirm, ErrorResources.AreYouSureCancelBooking, AppResources.Yes.ToUpper(), AppResources.No.ToUpper());
                    // Set only after the delete call returns, so the success message in finally
                    // shows only for a completed cancellation, after IsLoading is cleared.
                    bool cancelled = false;
                    try
                    {
                        ViewModel.IsLoading = true;
                        await App.Current.TelraVoApiService.DeleteBookingsAsync(Item.Id, App.Current.AuthenticationManager.AuthAccessToken);
                        cancelled = true;
                        // The reload is started without being awaited.
                        ViewModel.GetList_CommandAsync(true);
                    }
                    catch (Exception wx)
                    {
                        // On failure the app shows the error, and cancelled stays false.
                        await App.Current.HandleWebException(wx, ErrorResources.CannotCancelBooking, ErrorResources.BookingNotCancelled);
                    }
                    finally
                    {
                        ViewModel.IsLoading = false;
                        if (cancelled)
                            await Modal.Success(AppResources.Success, ErrorResources.BookingCancelled);
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
