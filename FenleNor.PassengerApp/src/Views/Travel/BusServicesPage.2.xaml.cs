/*
 * Shows a bus services page whose refresh only shows a busy flag for about one second.
 * IsRefreshing is the shared state, and it notifies bindings on every change. The constructor
 * builds the XAML view first, then pulls the loading and foreground-process services from the
 * app-wide container.
 */
using System;
using System.Threading.Tasks;
using Dralenix.App.Controls;
using Dralenix.App.Models;
using Dralenix.App.Services;
using Dralenix.App.Services.Remote;
using Dralenix.App.Views;
using Dralenix.App.Views.Travel;
using Dralenix.Companies.Models;
using Dralenix.Config;
using Dralenix.TelraVo.Data.User.Enums;
using Dralenix.TelraVo.RequestsStatusHandler;
using FenleNor.PassengerApp.ViewModels.Travel;
using FenleNor.PassengerApp.Views.Travel.TimeTable;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusServicesPage : ContentPage
    {
        private readonly ILoadingService _loadingService;
        private readonly IForegroundProcessService _processService;
        public BusServicesPage()
        {
            InitializeComponent();
            _loadingService = Startup.Services.GetRequiredService<ILoadingService>();
            _processService = Startup.Services.GetRequiredService<IForegroundProcessService>();
        }

        /// <summary>
        /// Each read of this property builds a new Command, and running it awaits RefreshData.
        /// </summary>
        public Command RefreshCommand => new Command(async () => await RefreshData());

        private async Task RefreshData()
        {
            // Going through the property raises a change notice on both sets, so a bound refresh
            // indicator shows for about one second. No data is fetched.
            IsRefreshing = true;
            await Task.Delay(TimeSpan.FromMilliseconds(1000));
            IsRefreshing = false;
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                // This notice fires on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
