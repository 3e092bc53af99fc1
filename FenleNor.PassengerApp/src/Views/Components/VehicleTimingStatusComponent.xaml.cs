/*
 * A Xamarin.Forms grid that fetches and holds the bus timing for a vehicle reference, and signals
 * when that timing may be refreshed. Setting VehicleRef, a tap, or the Refresh command each run
 * GetStatus. GetStatus marks the component as loading, cancels any pending refresh timer and asks
 * the app's API service for timings. After every attempt, a 15-second background delay starts and
 * then sets IsTimeToRefresh. The component is its own binding context, so its properties raise
 * change notifications for its own layout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dralenix.App.Resources;
using Dralenix.App.Services;
using Dralenix.App.Services.Models.Api;
using Dralenix.App.Services.Models.ApiV2.Response;
using Humanizer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleTimingStatusComponent : Grid
    {
        public static readonly BindableProperty VehicleRefProperty =
            BindableProperty.Create(propertyName: nameof(VehicleRef), 
                returnType: typeof(string), declaringType: typeof(VehicleTimingStatusComponent),
                defaultValue: null, BindingMode.OneWay,  propertyChanged: OnVehicleRefPropertyChanged);

        public DisplayInfo mainDisplayInfo { get; set; }

        public string VehicleRef
        {
            get => (string)GetValue(VehicleRefProperty);
            set { SetValue(VehicleRefProperty, value); OnPropertyChanged(nameof(VehicleRef)); }
        }

        public static async void OnVehicleRefPropertyChanged(
            BindableObject bindable,
            object oldValue,
            object newValue)
        {
            var vehicleTimingStatusComponent = (VehicleTimingStatusComponent)bindable;
            var vehicleRef = (string)newValue;
            vehicleTimingStatusComponent.VehicleRef = vehicleRef;

           // A null reference skips the fetch, but an empty string is still sent to GetStatus.
           if (vehicleTimingStatusComponent.VehicleRef != null)
            {
                await vehicleTimingStatusComponent.GetStatus(vehicleTimingStatusComponent.VehicleRef);
            }
        }
        
        private BusTimingsModel _BusTiming;
        public BusTimingsModel BusTiming
        {
            get => _BusTiming;
            set
            {
                _BusTiming = value;
                OnPropertyChanged(nameof(BusTiming));
            }
        }

        private bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        private bool _IsTimeToRefresh;
        public bool IsTimeToRefresh
        {
            get => _IsTimeToRefresh;
            set
            {
                _IsTimeToRefresh = value;
                OnPropertyChanged(nameof(IsTimeToRefresh));
            }
        }

        private CancellationTokenSource _CancellationTokenSource;

        public VehicleTimingStatusComponent()
        {
            // If the company configuration turns bus timing status off, the constructor returns
            // before InitializeComponent. The grid then stays empty, with no binding context set.
            if (!App.Current.CompanyConfiguration.AppConfiguration.DralenixPassenger.HasBusTimingStatus) { return; }

            InitializeComponent();
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            BindingContext = this;
        }

        public ICommand Refresh
        {
            get
            {
                // Each read builds a new command. Its string parameter is used as the vehicle
                // reference.
                return new Command<String>(async (s) =>
                {
                    await GetStatus(s);
                });
            }
        }

        public async Task GetStatus(string vehicleRef)
        {
            try
            {
                // The refresh flag is cleared at the start so refreshing stays off until a full
                // delay has passed after this fetch.
                IsTimeToRefresh = false;
                IsLoading = true;

                // Cancelling the previous source stops an older delay, so it cannot set
                // IsTimeToRefresh before this fetch's own 15 seconds have elapsed.
                if (_CancellationTokenSource != null)
                {
                    if (_CancellationTokenSource.Token.CanBeCanceled)
                    {
                        _CancellationTokenSource.Cancel();
                    }
                }

                BusTiming = await App.Current.TelraVoApiService.GetBusTimings(vehicleRef);
            }
            catch (Exception)
            {
                // Any failure leaves a placeholder timing of 0 minutes with status NotAvailable,
                // so the view always has a value to show.
                BusTiming = new BusTimingsModel()
                {
                    Minutes = 0,
                    Status = BusTimingStatus.NotAvailable
                };
            }
            finally
            {
                IsTimeToRefresh = false;
                IsLoading = false;

                _CancellationTokenSource = new CancellationTokenSource();
                _ = Task.Run(async () => {
                    await Task.Delay(TimeSpan.FromSeconds(15), _CancellationTokenSource.Token);
                    IsTimeToRefresh = true;
                });
            }
        }

        async void RefreshTap(object sender, EventArgs e)
        {
            // The tap handler refreshes with whatever VehicleRef is currently set, including null.
            await GetStatus(VehicleRef);
        }

    }
}
