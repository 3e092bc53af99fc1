/*
 * Displays a ticket with a live countdown to its expiry and blocks NFC payment while the page is
 * visible. OnAppearing blocks NFC, decides whether the ticket can be refreshed, then runs a loop
 * that calls TimerElapsed once a second. Each tick copies the remaining time into the view model,
 * starts a background ticket refresh when the refresh countdown reaches zero, and on expiry clears
 * navigation and shows an error. OnDisappearing and expiry set _stopTimer, which ends the loop at
 * its next tick; NFC is unblocked only in OnDisappearing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dralenix.App.Resources;
using FenleNor.PassengerApp.Utils;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dralenix.Companies;
using Dralenix.App.Services.Utils;
using Dralenix.App.ViewModels.Tickets.v2;
using Dralenix.App;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.Config;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace FenleNor.PassengerApp.Views.Tickets
{
    ///<summary>
    /// Use to display your ticket and barcode
    ///</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketPage : ContentPage
    {
        /// <summary>
        /// A direct cast, so a BindingContext of another type throws InvalidCastException when this
        /// is read.
        /// </summary>
        private MyTicketViewModel ViewModel { get { return (MyTicketViewModel)BindingContext; } }

        /// <summary>
        /// You can explicitly specify the seconds to offset the system date time. This sets how long your have to wait before ticket refreshes
        /// You must set this value equal or greater than the seconds your spend before going to the next page
        /// </summary>
        private int SECONDS_OFFSET = 30;

        private TimeSpan _time;
        /// <summary>
        /// Shared stop flag read by every tick; setting it ends the loop within about one second.
        /// </summary>
        private bool _stopTimer;

        /// <summary>
        /// Raised both by the close button and when the ticket expires.
        /// </summary>
        public event EventHandler<EventArgs> OnClosed;

        
	    public TicketPage()
	    {
		    InitializeComponent ();
	    }
        
        protected override async void OnAppearing()
        {
            _stopTimer = false;
            BlockNFCPayment();
            InitializeTimer();
            // Only a refresh date earlier than the expiry date enables the refresh branch in
            // TimerElapsed; otherwise the loop only counts down.
            ViewModel.IsRefreshTicket = ViewModel.Ticket.RefreshDate < ViewModel.Ticket.ExpiryDate;
            ViewModel.ShowProfileImage = App.Current.NexStopAppSettings.AppHasProfileImage;
            await StartTimer();
        }

        protected override void OnDisappearing()
        {
            _stopTimer = true;
            UnblockNFCPayment();
            base.OnDisappearing();
        }

        private void InitializeTimer()
        {
            if (ViewModel != null)
            {
                // Only a starting value; the first tick recomputes _time before it is used.
                _time = DateTimeUtil.TimeDifference(ViewModel?.Ticket?.ExpiryDate);
            }
        }

     

        private async Task StartTimer()
        {
            while (TimerElapsed())
            {
                await Task.Delay(1000);
            }
        }

        private bool TimerElapsed()
        {
            if (_stopTimer)
                return false;

            _time = DateTimeUtil.TimeDifference(ViewModel.Ticket.ExpiryDate);

            ViewModel.Days = _time.Days;
            ViewModel.Hours = _time.Hours;
            ViewModel.Minutes = _time.Minutes;
            ViewModel.Seconds = _time.Seconds;

            // TicketItem expired
            if (_time <= TimeSpan.Zero)
            {
                TicketExpired();
                _stopTimer = true;
                return false;
            }

            if (ViewModel.IsRefreshTicket && !ViewModel.IsRefreshing)
            {
                var diff = ViewModel.Ticket.ExpiryDate - DateTime.Now;
                // With 300 seconds left until expiry the offset is 30, so the refresh countdown is
                // measured against the time 30 seconds ahead; with 20 seconds left the offset is
                // 0.
                var offset = (diff.TotalSeconds < SECONDS_OFFSET) ? 0 : SECONDS_OFFSET;
                var refreshTime = DateTimeUtil.TimeDifference(ViewModel.Ticket.RefreshDate, DateTime.Now.AddSeconds(offset));
                ViewModel.Refresh = ((int)refreshTime.TotalSeconds).ToString();

                // Refreshes only when the refresh countdown is at or below zero and at least
                // SECONDS_OFFSET seconds remain before expiry.
                if (refreshTime <= TimeSpan.Zero && !(diff.TotalSeconds < SECONDS_OFFSET) && diff.TotalSeconds != 0)
                {
                    // Set before the call so later ticks skip this block while the request is
                    // running.
                    ViewModel.IsRefreshing = true;
                    // Not awaited, so the loop keeps ticking during the request.
                    RefreshTicket();
                    return !_stopTimer;
                }
            }

            return !_stopTimer;
        }

        private async void RefreshTicket()
        {
            try
            {
                // On success the ticket and barcode are replaced, which moves RefreshDate forward;
                // after any exception the old RefreshDate remains and a later tick can try again.
                var ticket = await App.Current.DataManagementService.GetTicket(ViewModel.Ticket.UniqueCode, ViewModel.TripTicketID, true);
                ViewModel.HasError = false;
                ViewModel.Error = null;
                ViewModel.Ticket = ticket;
                ViewModel.Barcode = ticket.Barcode.Base64.Uri;
            }
            catch (Exception)
            {
                ViewModel.HasError = true;
                ViewModel.Error = new WordOfTheDayItem{
                    Title = "Cannot refresh your ticket",
                    Message = "We cannot refresh your ticket. You may need to reload your ticket. (E)",
                    Type = WordOfTheDayEnum.Error,
                };
            }

            // Runs after both success and failure, so refresh checks resume on the next tick.
            ViewModel.IsRefreshing = false;
        }

        private void TicketExpired()
        {
            // Navigation changes run on the main thread: first pop to the root, then every modal,
            // then raise OnClosed and show the expiry message.
            Device.BeginInvokeOnMainThread(async () => {
                if (Navigation != null && Navigation.NavigationStack != null && Navigation.NavigationStack.Any())
                    await Navigation.PopToRootAsync();

                while (Navigation != null && Navigation.ModalStack != null && Navigation.ModalStack.Any())
                {
                    await Navigation.PopModalAsync();
                }

                OnClosed?.Invoke(this, new EventArgs());
                await App.Current.DisplayErrorMessage(ErrorResources.TicketExpired, ErrorResources.MTicketExpired, "");
            });
        }

        async void Close_Clicked(object sender, EventArgs e)
        {
            // Pops a modal only when one is open; OnClosed is raised either way.
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }

            OnClosed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Paired with UnblockNFCPayment in OnDisappearing.
        /// </summary>
        private void BlockNFCPayment()
        {
            App.Current.NfcService.BlockPayment();
        }

        private void UnblockNFCPayment()
        {
            App.Current.NfcService.UnblockPayment();
        }
    }
}
