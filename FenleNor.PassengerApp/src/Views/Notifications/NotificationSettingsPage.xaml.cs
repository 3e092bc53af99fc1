/*
 * Tabbed settings page that builds its own view model as binding context, loads subscription lists
 * each time it appears, and holds message subscriptions only while visible. OnAppearing registers
 * two handlers and OnDisappearing removes them, so each appearance registers them again. A menu
 * page-change message pops the top modal page. An error message from the view model is shown in a
 * ModalComponent found by name on the currently selected inner page.
 */
using System;
using System.Linq;
using Dralenix.TelraVo;
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dralenix.App.ViewModels;
using FenleNor.PassengerApp.Views.Components;
using FenleNor.PassengerApp.Views.Templates;
using Dralenix.App.Controls;
using Dralenix.App;
using Dralenix.App.Resources;

namespace FenleNor.PassengerApp.Views.Notifications
{    
    /// <summary>
    /// show subscriptions
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationSettingsPage : CustomTabbedPage
    {        
        /// <summary>
        /// Class constructor
        /// </summary>
        public NotificationSettingsPage()
        {            
            // The binding context is set before InitializeComponent so the bindings the XAML
            // creates attach to this view model.
            this.BindingContext = new NotificationSettingsViewModel();
            InitializeComponent();            
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        NotificationSettingsViewModel ViewModel => (NotificationSettingsViewModel)this.BindingContext;

        #region Metodos
        /// <summary>
        /// On appearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // Toolbar items are cleared only when no modal page is on the stack.
            if (Navigation.ModalStack.Count() == 0)
            {
                ToolbarItems.Clear();
            }

            MessagingCenter.Subscribe<string>(
                "MenuComponent",
                "PageChanged",
                (args) =>
                {
                    Close_Clicked(null, null);                    
                });

            MessagingCenter.Subscribe<string, string>(
                "NotificationSettingsViewModel",
                "Error",
                (sender, args) => {                    
                    // If the selected inner page is at index 1, the name looked up is "Modal1", so
                    // each inner page needs a ModalComponent named by this pattern.
                    string modal = $"Modal{this.CurrentPage.Children.IndexOf(this.CurrentPage.CurrentPage)}";
                    this.CurrentPage.CurrentPage.FindByName<ModalComponent>(modal).MessageWithClose("", args, "OK");
                });
            
            Start();
        }

        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
            // Neither Get call is awaited here, so IsRefreshing is reset once both have been
            // started.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.ViewModel.GetSubsAsync(false);
                this.ViewModel.GetMySubsAsync(false);                
                this.ViewModel.IsRefreshing = false;
            });
        }

        /// <summary>
        /// On disappearing
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Uses the same subscriber and message pairs as OnAppearing, so the handlers stop
            // firing while the page is hidden.
            MessagingCenter.Unsubscribe<string>("MenuComponent", "PageChanged");
            MessagingCenter.Unsubscribe<string, string>("NotificationSettingsViewModel", "Error");
        }
        #endregion

        #region Eventos
        /// <summary>
        /// Close Clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void Close_Clicked(object sender, EventArgs e)
        {
            // With no modal open, the page-change message leaves navigation unchanged.
            if (this.Navigation.ModalStack.Count > 0)
            {
                await this.Navigation.PopModalAsync();
            }
        }
        #endregion
    }
}
