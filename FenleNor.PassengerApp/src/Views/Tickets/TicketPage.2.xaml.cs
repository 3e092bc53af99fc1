/*
 * Schedules a recurring one-second timer for the ticket page, with each tick handled by
 * TimerElapsed.
 */
using FenleNor.PassengerApp.ViewModels.Tickets;
using FenleNor.PassengerApp.Views.FormsItems;
using FenleNor.PassengerApp.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleNor.Framework.Resources;
using FenleNor.PassengerApp.Themes;
using FFImageLoading.Forms;
using FenleNor.PassengerApp.BusinessObjects.Response;
using FenleNor.Framework.BusinessObjects.Requests;
using FenleNor.Framework.Services;
using FenleNor.PassengerApp.ViewModels.ManageEmerCards;
using FenleNor.PassengerApp.BusinessObjects.Entities;

namespace FenleNor.PassengerApp.Views.Tickets
{
    public partial class TicketPage : ContentPage
    {
        /// <summary>
        /// The returned task completes once the timer is scheduled, not when ticking stops, because
        /// the body awaits nothing.
        /// </summary>
        async Task WaitTimerAsync() {
            try {
                // Xamarin.Forms calls TimerElapsed every second for as long as it returns true.
                Device.StartTimer(TimeSpan.FromSeconds(1), TimerElapsed);
            } catch {

            }
        }
    }
}
