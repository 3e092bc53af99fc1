/*
 * Page whose bindings use a new ExtraFlightDetailsViewModel for each instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Registration {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class FlightDetailsPage : ContentPage {
        /// <summary>
        /// The cast throws if BindingContext is replaced by another type.
        /// </summary>
        private Services.ExtraFlightDetailsViewModel ViewModel =>
            (Services.ExtraFlightDetailsViewModel) BindingContext;

        public FlightDetailsPage () {
            // Set before InitializeComponent so XAML bindings find the view model as they load.
            BindingContext = new Services.ExtraFlightDetailsViewModel ();

            InitializeComponent ();
        }
    }
}
