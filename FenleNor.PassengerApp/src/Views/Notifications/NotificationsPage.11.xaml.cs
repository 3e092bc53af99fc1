/*
 * Code-behind for a Xamarin.Forms notifications page whose layout is compiled from XAML at build
 * time.
 */
using Dralenix.App.Services;
using FenleNor.PassengerApp.ViewModels.Notifications;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage
    {
        public NotificationsPage()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
