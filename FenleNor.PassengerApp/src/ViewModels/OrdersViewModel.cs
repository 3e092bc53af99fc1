/*
 * Loads further pages of the user's orders. Each page is paired with the user's active and
 * purchased tickets, and a row opens a detail page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Dralenix.App.ViewModels.Orders;
using Xamarin.Forms;
using FenleNor.PassengerApp.Views;
using Dralenix.App.ViewModels.Tickets;
using Dralenix.App.Services.TelraVoApi;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App;
using Dralenix.App.Resources;

namespace FenleNor.PassengerApp.ViewModels
{
    public class OrdersViewModel : BaseAbsOrdersViewModel
    {

        /// <summary>
        /// Wraps the tapped row in an OrderDetailViewModel, which copies its fields, and pushes the
        /// detail page.
        /// </summary>
        public override async Task NavigateToItem(OrderItemViewModel item)
        {
            await App.Current.MainPage.Navigation.PushAsync(new OrderDetailPage(new OrderDetailViewModel(item)));
        }

        public override async Task GetMoreItemsCommandAsync()
        {
            // IsBusy guards against overlapping loads, for example repeated scroll triggers; a
            // call made while one is running does nothing.
            if (this.IsBusy)
            {
                return;
            }

            try
            {
                this.IsBusy = true;
                var authenticated = await App.Current.AuthenticationManager.EnsureAuthenticated(true);

                if (authenticated)
                {
                    //first lets get this user's tickets so we don't have to handle multiple requests later
                    var myTickets = await App.Current.DataManagementService.GetMyTickets();
                    ObservableCollection<TicketPurchasedGroupedViewModel> currentTickets = new ObservableCollection<TicketPurchasedGroupedViewModel>();

                    if (myTickets.Success)
                    {
                        var supported = new TicketsPurchasedViewModel(myTickets.Result, false);
                        currentTickets = supported.ItemsActiveAndPurchased;
                    }

                    // The request asks for Limit orders starting at Offset + Limit. If no data
                    // comes back, nothing is set.
                    OrdersResponseModel data = await App.Current.TelraVoApiService.OrdersAsync(App.Current.SettingsService.AuthAccessToken, Limit, Offset + Limit);
                    if (data != null) await this.SetData(data, currentTickets);
                }
            }
            catch (Exception)
            {
                // Any failure, whether authentication, tickets or orders, shows the same no-orders
                // message. IsBusy is then reset so a later call can run.
                await App.Current.DisplayErrorMessage(AppResources.NoOrders, AppResources.NoOrdersWarning);
            }
            finally
            {
                this.IsBusy = false;
            }
        }
    }
}
