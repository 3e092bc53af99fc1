/*
 * A Grid that slides a panel for the selected bus stop on and off the screen. Setting BusStop
 * animates the panel ViewSelectedBusStop into view, and setting it to null drops it one display
 * height below. The tap and swipe handlers animate the panel away, put it back at that hidden
 * spot, then clear BusStop and raise OnClosed. Tapping the stop opens its departures through the
 * app's navigation service, with IsLoading set while that call runs.
 */
using System;
using Dralenix.App.ViewModels.Travel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Components
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class BusStopComponent : Grid
    {
        bool isLoading;
        public event EventHandler OnClosed;

        /// <summary>
        /// Read once in the constructor, so the dismiss animations use this snapshot, while
        /// OnBusStopPropertyChanged reads the current display size.
        /// </summary>
        public Xamarin.Essentials.DisplayInfo mainDisplayInfo { get; set;}
        
        /// <summary>
        /// Raises change notification so that XAML bound to this control sees loading start and
        /// end, since BindingContext is the control itself.
        /// </summary>
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public static readonly BindableProperty BusStopProperty = BindableProperty.Create(
            propertyName: "BusStop",
            returnType: typeof(BusStopViewModel),
            declaringType: typeof(BusStopComponent),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnBusStopPropertyChanged);

        public BusStopViewModel BusStop
        {
            get => (BusStopViewModel)GetValue(BusStopProperty);
            set
            {
                SetValue(BusStopProperty, value);
                OnPropertyChanged(nameof(BusStop));
            }
        }

        public static async void OnBusStopPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (BusStopComponent)bindable;
            BusStopViewModel newBusStop = (BusStopViewModel)newValue;
            // Writing back through the setter also raises OnPropertyChanged for BusStop.
            control.BusStop = newBusStop;
            if (control.BusStop != null)
            {
                await control.ViewSelectedBusStop.TranslateTo(0, 0, 1000, Easing.BounceOut);
            }
            else
            {
                // Null sends the panel to the same resting spot the constructor uses.
                await control.ViewSelectedBusStop.TranslateTo(0, DeviceDisplay.MainDisplayInfo.Height, 500, Easing.SpringOut);
            }
        }

        public BusStopComponent()
        {
            InitializeComponent();
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // The panel starts hidden below the screen until a bus stop is set.
            ViewSelectedBusStop.TranslationY = mainDisplayInfo.Height;
            BindingContext = this;
        }

        async void UnselectBus(object sender, EventArgs e)
        {
            await ViewSelectedBusStop.TranslateTo(0, mainDisplayInfo.Height, 500, Easing.SpringOut);
            Unselect();
        }


        async void SwipeUnselectBus(object sender, SwipedEventArgs e)
        {
            var easing = Easing.SpringOut;

            switch (e.Direction)
            {
                case SwipeDirection.Up:
                    {
                        await ViewSelectedBusStop.TranslateTo(0, mainDisplayInfo.Height * -1, 1000, easing);
                        break;
                    }

                case SwipeDirection.Down:
                    {
                        await ViewSelectedBusStop.TranslateTo(0, mainDisplayInfo.Height, 1000, easing);
                        break;
                    }

                case SwipeDirection.Left:
                    {
                        await ViewSelectedBusStop.TranslateTo(mainDisplayInfo.Width * -1, 0, 1000, easing);
                        break;
                    }

                case SwipeDirection.Right:
                    {
                        await ViewSelectedBusStop.TranslateTo(mainDisplayInfo.Width, 0, 1000, easing);
                        break;
                    }
            }

            // Every swipe, whatever its direction, ends with the panel snapped back below the
            // screen, so the next selection always slides up from the bottom.
            ViewSelectedBusStop.TranslationX = 0;
            ViewSelectedBusStop.TranslationY = mainDisplayInfo.Height;
            Unselect();
        }

        void Unselect()
        {
            // This goes through OnBusStopPropertyChanged, whose null branch animates toward the
            // spot where the panel already rests.
            BusStop = null;

            OnClosed?.Invoke(this, EventArgs.Empty);
        }
        
        async void Tapped_ViewBusStop(object sender, EventArgs e)
        {
            // There is nothing to navigate to when no stop is selected.
            if (BusStop == null)
                return;

            IsLoading = true;
            await App.Current.NavigationService.Departures(BusStop);
            IsLoading = false;
        }
    }
}
