/*
 * A bottom tab bar view that binds to its own properties, asks the app's navigation service to
 * change page when a tab command fires, and keeps the selected tab key in CurrentMenu. When it is
 * attached to a parent layout, it adds its height to the parent's bottom padding and moves itself
 * down by the same amount. A tab change builds a PageChangeEvent, awaits the navigation service,
 * sends a "PageChanged" message through MessagingCenter, and then records the new tab.
 */
using Dralenix.App;
using Dralenix.App.Controls;
using Dralenix.App.Events;
using Dralenix.App.Services;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Views;
using FenleNor.PassengerApp.Views.Account;
using FenleNor.PassengerApp.Views.Notifications;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dralenix.App.Resources;
using Xamarin.Essentials;

namespace FenleNor.PassengerApp.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuComponent : ContentView
    {
        /// <summary>
        /// Used both as the extra bottom padding given to the parent and as this view's downward
        /// translation.
        /// </summary>
        public const double TabBarHeight = 65;
        public DisplayInfo mainDisplayInfo { get; set; }
        public bool IsProduction { get; set; }
        private RegionModel _Region;
        public RegionModel Region
        {
            get
            {
                return _Region;
            }
            set
            {
                _Region = value;
                OnPropertyChanged(nameof(Region));
            }
        }

        private string _CurrentMenu { get; set; }

        /// <summary>
        /// Holds a tab key such as "home" or "account". The setter raises a change notification so
        /// bound views can update.
        /// </summary>
        public string CurrentMenu
        {
            get
            {
                return _CurrentMenu;
            }
            set
            {
                _CurrentMenu = value;
                OnPropertyChanged(nameof(CurrentMenu));
            }
        }

        public MenuComponent()
        {
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            IsProduction = App.Current.AppConfiguration.IsProduction;
            Region = App.Current.SettingsService.Region;
            // The binding context is set to this instance before InitializeComponent, so bindings
            // created while the XAML loads resolve against these properties.
            BindingContext = this;
            InitializeComponent();

        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Expects the parent to be a Layout. Its bottom padding grows by TabBarHeight, so a
            // bottom of 10 becomes 75.
            var padding = ((Layout)Parent).Padding;
            ((Layout)Parent).Padding = new Thickness(padding.Left, padding.Top, padding.Right, padding.Bottom + TabBarHeight);


            TranslationY = TabBarHeight;
        }

        #region COMMANDS 

        /// <summary>
        /// A new Command is built on each read of this property. Its parameter is the tab key.
        /// </summary>
        public ICommand ChangeMenu => new Command<string>(async (string m) => { await ChangeMenuCommandAsync(m); });
        public async Task ChangeMenuCommandAsync(string menu)
        {
            PageChangeEvent eventPageChange = new PageChangeEvent() { NavigateAfterGoingToRoot = true };

            // An unmatched key leaves both Page and TabbedPage unset, and the event is still sent.
            // "support" fills TabbedPage instead of Page.
            switch (menu)
            {
                case "home":
                    eventPageChange.Page = new HomePage();
                    break;
                case "notifications":
                    eventPageChange.Page = new NotificationsPage();
                    break;
                case "support":
                    eventPageChange.TabbedPage = new HelpPage();
                    break;
                case "account":
                    eventPageChange.Page = new SettingsPage();
                    break;
            }


            // The message and the CurrentMenu update run only after navigation finishes.
            await App.Current.NavigationService.ChangePage(eventPageChange);
            MessagingCenter.Send<string>("MenuComponent", "PageChanged");
            CurrentMenu = menu;
        }

        #endregion
        /// <summary>
        /// Shows a message over the tab bar for a few seconds; a tap closes it sooner. Errors are
        /// shown in the danger colour.
        /// </summary>
        public async Task FloatingAlert(string message, FloatingAlertStyle style)
        {
            FloatingAlertLabel.Text = message;
            FloatingAlertFrame.BackgroundColor = (Color)Application.Current.Resources[style == FloatingAlertStyle.Error ? "ColorDanger" : "ColorPrimary"];
            FloatingAlertFrame.IsVisible = true;

            await Task.Delay(4000);
            // A newer alert replaces the text, so only the latest call's delay hides the frame.
            if (FloatingAlertLabel.Text == message)
                FloatingAlertFrame.IsVisible = false;
        }

        void FloatingAlert_Tapped(object sender, EventArgs e)
        {
            FloatingAlertFrame.IsVisible = false;
        }

        /// <summary>
        /// Contains no await and completes synchronously. It only marks the tab and does not
        /// navigate.
        /// </summary>
        public async Task HighlightMenu(string menu)
        {
            CurrentMenu = menu;
        }
    }
}
