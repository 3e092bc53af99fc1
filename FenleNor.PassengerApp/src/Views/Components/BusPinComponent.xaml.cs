/*
 * A Grid that slides a detail panel for one selected live bus onto and off the screen. The
 * constructor parks the panel (ViewSelectedBus) below the display. Setting Vehicle animates it
 * into place, and clearing Vehicle animates it back down. Tapping or swiping the panel dismisses
 * it, clears Vehicle and Service, then raises OnClosed. Two other handlers open a service page or
 * a feedback help page from the current Service or Vehicle. The component is its own binding
 * context, so its XAML binds straight to these properties.
 */
using System;
using System.ComponentModel;
using Dralenix.App;
using Dralenix.App.Events;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Request;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.ViewModels.Travel;
using Humanizer;
using FenleNor.PassengerApp.Views.Account;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusPinComponent : Grid
    {
        /// <summary>
        /// Bindable properties invoke their changed callback only when the stored value actually
        /// differs, so re-assigning the same vehicle does not replay the slide-in animation.
        /// </summary>
        public static readonly BindableProperty VehicleProperty = BindableProperty.Create("Vehicle",typeof(LiveBusInfoModel), typeof(BusPinComponent),default(LiveBusInfoModel), BindingMode.OneWay, propertyChanged: OnVehiclePropertyChanged);
        public static readonly BindableProperty ServiceProperty = BindableProperty.Create("Service",typeof(BusServiceItemViewModel), typeof(BusPinComponent),default(BusServiceItemViewModel), BindingMode.OneWay, propertyChanged: OnServicePropertyChanged);

        private bool isLoading = false;
        public event EventHandler OnClosed;
        public DisplayInfo mainDisplayInfo { get; set; }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public LiveBusInfoModel Vehicle
        {
            get => (LiveBusInfoModel)GetValue(VehicleProperty);
            set
            {
                SetValue(VehicleProperty, value);
                OnPropertyChanged(nameof(Vehicle));
            }
        }

        public BusServiceItemViewModel Service
        {
            get => (BusServiceItemViewModel) GetValue(ServiceProperty);
            set
            {
                SetValue(ServiceProperty, value);
                OnPropertyChanged(nameof(Service));
            }
        }


        private bool _HasStatus = true;
        public bool HasStatus
        {
            get => _HasStatus;
            set
            {
                _HasStatus = value;
                OnPropertyChanged(nameof(HasStatus));
            }
        }

        public static async void OnVehiclePropertyChanged(
            BindableObject bindable,
            object oldValue,
            object newValue)
        {
            var component = (BusPinComponent)bindable;
            var vehicle = (LiveBusInfoModel) newValue;
            // Writing the value the property already holds does not re-enter this callback; it
            // only raises another change notification.
            component.Vehicle = vehicle;
            if (component.Vehicle != null)
            {
                // The status child gets the vehicle reference before the panel starts moving, so
                // it is already set when the panel appears.
                component.VehicleStatusComponent.VehicleRef = component.Vehicle.VehicleRef;
                // Translating to (0, 0) returns the panel to its laid-out resting position over
                // one second.
                await component.ViewSelectedBus.TranslateTo(0, 0, 1000, Easing.BounceOut);
            }
            else
            {
                // This reads the display height live, whereas the dismiss handlers use the copy
                // cached in the constructor.
                await component.ViewSelectedBus.TranslateTo(0, DeviceDisplay.MainDisplayInfo.Height, 500, Easing.SpringOut);
            }
        }

        public static async void OnServicePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var component = (BusPinComponent)bindable;
            var service = (BusServiceItemViewModel) newValue;
            component.Service = service;
        }

        public BusPinComponent()
        {
            InitializeComponent();
            // This copy is read once here and never refreshed, so the dismiss animations keep
            // using the size from construction time.
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            ViewSelectedBus.TranslationY = mainDisplayInfo.Height;
            BindingContext = this;
        }

        private async void UnselectBus(object sender, EventArgs e)
        {
            await ViewSelectedBus.TranslateTo(0, mainDisplayInfo.Height, 500, Easing.SpringOut);
            Unselect();
        }

        /// <summary>
        /// Each swipe flings the panel off the matching edge using the cached width or height. A
        /// direction not listed gets no animation but still falls through to the reset and
        /// unselect.
        /// </summary>
        private async void SwipeUnselectBus(object sender, SwipedEventArgs e)
        {
            var easing = Easing.SpringOut;
            switch (e.Direction)
            {
                case SwipeDirection.Up:
                   await ViewSelectedBus.TranslateTo(0, mainDisplayInfo.Height*-1, 1000, easing);
                    break;
                case SwipeDirection.Down:
                    await ViewSelectedBus.TranslateTo(0, mainDisplayInfo.Height, 1000,easing);
                    break;
                case SwipeDirection.Left:
                    await ViewSelectedBus.TranslateTo(mainDisplayInfo.Width * -1, 0, 1000, easing);
                    break;
                case SwipeDirection.Right:
                    await ViewSelectedBus.TranslateTo(mainDisplayInfo.Width, 0, 1000, easing);
                    break;
            }
            
            // The panel jumps back below the bottom edge without animation, so the next vehicle
            // slides in from the same start as after a tap dismissal.
            ViewSelectedBus.TranslationX = 0;
            ViewSelectedBus.TranslationY = mainDisplayInfo.Height;
            Unselect();
        }

        /// <summary>
        /// Clearing Vehicle fires its changed callback, which animates toward display height; by
        /// then the panel is already there, so it stays off-screen. OnClosed is raised last.
        /// </summary>
        private void Unselect()
        {
            Vehicle = null;
            Service = null;
            OnClosed?.Invoke(this, EventArgs.Empty); 
        }
        
        private async void Tapped_ViewService(object sender, EventArgs e)
        {
            if (Service == null)
                return;
            IsLoading = true;
            // The new view model takes its Name from Service.Service, not from any name on the
            // current item.
            await App.Current.NavigationService.BusServicePage(new BusServiceItemViewModel()
            {
                Service = Service.Service,
               Name = Service.Service,
               Description = Service.Description
            });
            IsLoading = false;
        }
        
        private async void SendFeedback(object sender, EventArgs e)
        {
            // The help page gets the vehicle's ticket-machine service code and reference through a
            // resource format string.
            await App.Current.NavigationService.ChangePage(new PageChangeEvent()
                {
                    TabbedPage = new HelpPage(HelpIssue.BusFeedback, string.Format(AppResources.HelpPageServiceVehicleStringFormat, Vehicle.TicketMachineServiceCode, Vehicle.VehicleRef))
                    ,NavigateAfterGoingToRoot = true
                }
            );
        }
    }
}
