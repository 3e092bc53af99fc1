/*
 * Loads tickets for the current region, tag and group through the data management service while
 * online, showing the refresh indicator meanwhile and passing errors to the web error handler.
 */
using System;
using System.Threading.Tasks;
using Dralenix.App.Resources;
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Tickets;
using Dralenix.App.Views.Payments;
using FenleNor.PassengerApp.Views.Payments;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels
{
    class TicketsViewModel : BasquameNoViewModel
    {
        public override async Task GetTickets_CommandAsync(bool forceRefresh = false)
        {
            
            if (await App.IsOnline())
            {
                try
                {
                    IsRefreshing = true;
                    // A forced refresh drops the tag both here and in saved settings, so this
                    // request and later loads pass a null tag.
                    if (forceRefresh)
                    {
                        Tag = null;
                        App.Current.SettingsService.TicketTag = null;
                    }
                    SetTicketsValues(await App.Current.DataManagementService.GetTickets(Region, Tag, GroupId, forceRefresh));
                }
                catch (Exception ex)
                {
                    await App.Current.HandleWebException(ex, "", ErrorResources.Error);
                }
            }
            // Cleared on every path, including when offline.
            IsRefreshing = false;
        }
    }
}
