/*
 * Detail view model for a single order. It copies the selected list item's values and can open the
 * user's tickets.
 */
using System.Threading.Tasks;
using Dralenix.App.ViewModels.Orders;
using FenleNor.PassengerApp.Views.Tickets;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels
{
    public class OrderDetailViewModel : BaseAbsOrderItemViewModel
    {
        public OrderDetailViewModel(OrderItemViewModel x)
        {
            this.Id = x.Id;
            this.Amount = x.Amount;
            this.Complete = x.Complete;
            this.Date = x.Date;
            this.Tickets = x.Tickets;
            this.BusPass = x.BusPass;
        }

        public override async Task NavigateToMyTickets()
        {
            // Pushes the tickets tab page onto the current navigation stack.
            await App.Current.MainPage.Navigation.PushAsync(new MyTicketsTabbedPage());
        }
    }
}
