/*
 * Code-behind for a Xamarin.Forms content page whose layout is compiled from XAML.
 */
using Dralenix.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusServicesPage : ContentPage
    {
        public BusServicesPage()
        {
            // Builds the XAML-declared controls, so any code using them must come after this call.
            InitializeComponent();
        }
    }
}
