/*
 * Loads the tickets tabbed page from its XAML, then binds it to an object that supplies the app's
 * primary color as the selected tab's text color.
 */
using Dralenix.App.Controls;
using Dralenix.App.Extensions;
using Dralenix.App.Services;
using Humanizer;
using FenleNor.PassengerApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Tickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketsTabbedPage : CustomTabbedPage
    {
        public MyTicketsTabbedPage()
        {
            InitializeComponent();
            // The primaryColor resource must already be in the application's resources when this
            // page is constructed.
            BindingContext = new
            {
                SelectedTabTextColor = Application.Current.Resources["primaryColor"],
            };
        }
    }
}
