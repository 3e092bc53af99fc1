/*
 * Declares a Xamarin.Forms content page whose layout is defined in XAML that is compiled at build
 * time.
 */
using FenleNor.TelraVo.Mobile.Services.Stops;
using FenleNor.PassengerApp.ViewModels.Travel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusServicesPage : ContentPage
    {
        public BusServicesPage()
        {
            // Builds the page's controls from its XAML markup; named elements stay null until this
            // call runs.
            InitializeComponent();
        }
    }
}
