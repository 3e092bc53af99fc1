/*
 * Shows the live status of one vehicle. It fetches the vehicle from the API when the bound
 * reference changes, when the Refresh command runs or when the user taps. After each fetch it
 * starts a 15-second timer that sets IsTimeToRefresh to true. A new fetch cancels the previous
 * timer through the shared cancellation token source. The component is its own BindingContext, so
 * its XAML binds to these properties.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleStatusComponent : Grid
    {
        private bool isLoading;
        private bool _IsTimeToRefresh;
        private CancellationTokenSource _CancellationTokenSource;

        public DisplayInfo mainDisplayInfo { get; set; }

        public string VehicleRef
        {
            get => (string)GetValue(VehicleRefProperty);
            set
            {
                SetValue(VehicleRefProperty, value);
                OnPropertyChanged(nameof(VehicleRef));
            }
        }

        public static readonly BindableProperty VehicleRefProperty =
            BindableProperty.Create(
                nameof(VehicleRef),
                typeof(string),
                typeof(VehicleStatusComponent),
                propertyChanged: OnVehicleRefPropertyChanged);

        public static async void OnVehicleRefPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var component = (VehicleStatusComponent)bindable;
            string stringValue = (string)newValue;
            component.VehicleRef = stringValue;
            // A null reference skips the fetch, so the previously loaded Vehicle stays shown.
            if (component.VehicleRef != null)
                await component.GetStatus(component.VehicleRef);
        }

        private Dralenix.App.Services.Models.ApiV2.Response.Vehicle _Vehicle { get; set; }

        public Dralenix.App.Services.Models.ApiV2.Response.Vehicle Vehicle
        {
            get => _Vehicle;
            set
            {
                _Vehicle = value;
                OnPropertyChanged(nameof(Vehicle));
                // HasLiveInfo is computed from Vehicle and has no notification of its own, so it
                // is raised here.
                OnPropertyChanged(nameof(HasLiveInfo));
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// True when at least one of occupancy, timing status or last-cleaned data is present;
        /// false when Vehicle is null.
        /// </summary>
        public bool HasLiveInfo => Vehicle?.Occupancy != null || Vehicle?.TimingStatus != null || Vehicle?.LastCleaned != null;

        public bool IsTimeToRefresh
        {
            get => _IsTimeToRefresh;
            set
            {
                _IsTimeToRefresh = value;
                OnPropertyChanged(nameof(IsTimeToRefresh));
            }
        }

        public VehicleStatusComponent()
        {
            // The setter is private and raises no change notification, so the value must be in
            // place before BindingContext is assigned below.
            HasBusTimingStatus = App.Current.CompanyConfiguration.AppConfiguration.DralenixPassenger.HasBusTimingStatus;
            InitializeComponent();
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            BindingContext = this;
        }

        public System.Windows.Input.ICommand Refresh
        {
            get
            {
                // A new command instance is built on every get; the vehicle reference arrives as
                // the command parameter.
                return new Command<string>(async s =>
                {
                    await GetStatus(s);
                });
            }
        }

        public bool HasBusTimingStatus { get; private set; }

        public async Task GetStatus(string vehicleRef)
        {
            try
            {
                IsTimeToRefresh = false;
                IsLoading = true;
                // Cancels the pending 15-second delay so an earlier timer cannot raise
                // IsTimeToRefresh after this fetch starts.
                if (_CancellationTokenSource != null)
                    if (_CancellationTokenSource.Token.CanBeCanceled)
                        _CancellationTokenSource.Cancel();

                var result = await App.Current.TelraVoApiService.GetVehicle(vehicleRef, App.Current.SettingsService.Region.Id,
                    true,
                    true,
                    HasBusTimingStatus,
                    false);

                // If the response holds no objects, Vehicle becomes null, which also turns
                // HasLiveInfo false.
                Vehicle = result.Objects.FirstOrDefault();
            }
            catch (Exception)
            {
                // ignore
            }
            finally
            {
                IsTimeToRefresh = false;
                IsLoading = false;
                // A fresh source is created for each fetch, so the next GetStatus call cancels
                // only this timer.
                _CancellationTokenSource = new CancellationTokenSource();
                _ = Task.Run(async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(15), _CancellationTokenSource.Token);
                    IsTimeToRefresh = true;
                });
            }
        }

        private async void RefreshTap(object sender, EventArgs e)
        {
            // Uses the currently bound VehicleRef, unlike the Refresh command, which takes its
            // reference as a parameter.
            await GetStatus(VehicleRef);
        }
    }
}
