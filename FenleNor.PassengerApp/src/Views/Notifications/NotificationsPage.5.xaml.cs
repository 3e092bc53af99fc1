/*
 * Builds a Xamarin.Forms content page that loads its compiled XAML and then runs SetupUI, with
 * each page instance holding its own ticket, purchase and notification cloud objects.
 */
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MCloud = Dralenix.App.Clouds.MCloud;
using PurchaseCloud = Dralenix.App.Clouds.PurchaseCloud;
using TicketCloud = Dralenix.App.Clouds.TicketCloud;
using NotificationCloud = Dralenix.App.Clouds.NotificationCloud;
using TicketType = Dralenix.TicketLogic.Models.TicketType;
using NavigationRoutes = Dralenix.App.Resources.Routes;
using Dralenix.App.Data.Settings;
using Newtonsoft.Json;

namespace FenleNor.PassengerApp.Views.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage
    {
        public NotificationsPage()
        {
            InitializeComponent();
            // Comes after InitializeComponent so that controls declared in the XAML already exist.
            SetupUI();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these objects already exist when
        /// SetupUI runs.
        /// </summary>
        private TicketCloud ticketCloud = new TicketCloud();
        private PurchaseCloud purchaseCloud = new PurchaseCloud();
        private NotificationCloud notificationCloud = new NotificationCloud();
    }
}
