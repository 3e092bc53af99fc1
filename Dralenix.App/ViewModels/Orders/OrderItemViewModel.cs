using System;
using System.Collections.Generic;
using System.Linq;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels.Orders
{
    /// <summary>
    /// One ticket line of an order.
    /// </summary>
    public class OrderTicketLineViewModel
    {
        public OrderTicketProductModel Ticket { get; set; }
        public string UniqueCode { get; set; }

        /// <summary>
        /// Who the ticket is for, when it was bought for someone else.
        /// </summary>
        public UserEntity Traveller { get; set; }

        public bool IsTraveller => Traveller != null && (!string.IsNullOrEmpty(Traveller.FirstName) || !string.IsNullOrEmpty(Traveller.LastName));

        /// <summary>
        /// True when the ticket is among the user's current tickets.
        /// </summary>
        public bool IsInTickets { get; set; }

        /// <summary>
        /// True for the order's last line, which has no separator under it.
        /// </summary>
        public bool IsLast { get; set; }
    }

    /// <summary>
    /// The order data shared by the order list and the order detail.
    /// </summary>
    public abstract class BaseAbsOrderItemViewModel : BaseViewModelExtendable
    {
        #region Data Context

        public int Id { get; set; }
        public PriceModel Amount { get; set; }
        public bool Complete { get; set; }
        public DateTime Date { get; set; }
        public string BusPass { get; set; }
        public List<OrderTicketLineViewModel> Tickets { get; set; } = new List<OrderTicketLineViewModel>();

        #endregion Data Context

        /// <summary>
        /// Opens the user's tickets.
        /// </summary>
        public System.Windows.Input.ICommand GotoMyTicketsCommand => new Xamarin.Forms.Command(async () =>
        {
            IsLoading = true;
            await NavigateToMyTickets();
            IsLoading = false;
        });

        public abstract System.Threading.Tasks.Task NavigateToMyTickets();
    }

    /// <summary>
    /// An order in the order history.
    /// </summary>
    public class OrderItemViewModel : BaseAbsOrderItemViewModel
    {
        public OrderItemViewModel()
        {
        }

        /// <summary>
        /// Copies the order; ticketCodes are the codes of the user's current tickets.
        /// </summary>
        public OrderItemViewModel(OrderModel order, ICollection<string> ticketCodes)
        {
            Id = order.Id;
            Amount = order.Amount;
            Complete = order.Complete;
            Date = order.Date;
            BusPass = order.BusPass;

            var lines = order.Tickets ?? new List<OrderTicketModel>();
            Tickets = lines.Select((x, i) => new OrderTicketLineViewModel
            {
                Ticket = x.Ticket,
                UniqueCode = x.UniqueCode,
                Traveller = x.Traveller,
                IsInTickets = !string.IsNullOrEmpty(x.UniqueCode) && ticketCodes.Contains(x.UniqueCode),
                IsLast = i == lines.Count - 1
            }).ToList();
        }

        #region Data Context

        public OrderTicketLineViewModel FirstTicket => Tickets.FirstOrDefault();

        public int TicketsCountMinusFirst => Math.Max(0, Tickets.Count - 1);

        public bool HasMoreThanOneTicket => Tickets.Count > 1;

        #endregion Data Context

        /// <summary>
        /// The list item navigates through the orders list, not on its own.
        /// </summary>
        public override System.Threading.Tasks.Task NavigateToMyTickets()
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
