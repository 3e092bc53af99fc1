/*
 * Code-behind for a Xamarin.Forms page whose content comes from its build-time-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Bookings {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MakeABookingChooseDestination : ContentPage {
        public MakeABookingChooseDestination() {
            // Builds the XAML-defined controls; nothing on the page exists before this runs.
            InitializeComponent();
        }
    }
}
