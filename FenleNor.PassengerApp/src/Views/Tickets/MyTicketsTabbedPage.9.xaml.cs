/*
 * Code-behind for a tabbed page based on CustomTabbedPage, whose XAML layout is compiled at build
 * time.
 */
using Dralenix.Api.TicketingContract.Models;
using Dralenix.App.Controls;
using FenleNor.PassengerApp.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Tickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketsTabbedPage : CustomTabbedPage
    {
        public MyTicketsTabbedPage()
        {
            // Builds the tabs and controls declared in XAML; named elements are null until this
            // runs.
            InitializeComponent();
        }
    }
}
