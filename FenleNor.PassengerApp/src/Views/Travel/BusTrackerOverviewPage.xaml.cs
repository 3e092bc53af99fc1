/*
 * Refreshes live bus data when the page appears and again every 15 seconds on a Xamarin.Forms
 * device timer, which keeps repeating until _stopTimer is set.
 */
using FenleNor.PassengerApp.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusTrackerOverviewPage : ContentPage
    {
        private TimeSpan _time;
        private bool _stopTimer;

        public BusTrackerOverviewPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // The first refresh is awaited before the timer starts, so the first tick comes 15
            // seconds after it finishes.
            await UpdateLiveBuses(true);
            StartTimer();
            base.OnAppearing();
        }

        private async Task UpdateLiveBuses(bool init = false)
        {
        }

        private async Task StartTimer()
        {
            try
            {
                // The timer repeats for as long as TimerElapsed returns true.
                Device.StartTimer(TimeSpan.FromSeconds(15), TimerElapsed);
            }
            catch
            {
                // ignored
            }
        }

        private bool TimerElapsed()
        {
            if (_stopTimer)
            {
                return false;
            }

            // Not awaited, so each tick returns without waiting for the refresh.
            UpdateLiveBuses();
            return !_stopTimer;
        }
    }
}
