/*
 * Builds the tabbed tickets page with its own view model and listens on a shared message key, so a
 * true message makes the view model refresh its status.
 */
using System;
using Dralenix.App.Controls;
using FenleNor.PassengerApp.Businesses;
using FenleNor.PassengerApp.Services;
using FenleNor.PassengerApp.ViewModels;
using FenleNor.PassengerApp.Views.Profile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Tickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketsTabbedPage : CustomTabbedPage
    {
        public MyTicketsTabbedPage()
        {
            // Clearing any subscription this page already holds for the key keeps it to one
            // handler.
            MessagingCenter.Instance.Unsubscribe<object, bool>(this, SharedData.UpdatquameNotatusKey);

            InitializeComponent();

            BindingContext = new MyTicketsTabbedPageViewModel();

            MessagingCenter.Instance.Subscribe<object, bool>(this, SharedData.UpdatquameNotatusKey, (sender, args) =>
            {
                // False messages are ignored. The cast below needs BindingContext to still be the
                // view model set above.
                if (!args) return;

                ((MyTicketsTabbedPageViewModel)BindingContext).UpdateStatus();
            });
        }
    }
}
