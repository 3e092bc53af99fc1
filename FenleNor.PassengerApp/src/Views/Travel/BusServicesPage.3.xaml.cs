/*
 * Defines a Xamarin.Forms content page whose constructor only loads the layout declared in its
 * compiled XAML.
 */
using Dralenix.App.Effects;
using Dralenix.App.Helpers;
using FenleNor.PassengerApp.Model;
using FenleNor.PassengerApp.Services;
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusServicesPage : ContentPage
    {
        public BusServicesPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs, so any
            // later constructor code must follow it.
            InitializeComponent();
        }
    }
}
