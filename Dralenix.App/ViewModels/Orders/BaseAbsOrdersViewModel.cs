using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels.Tickets;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Orders
{
    /// <summary>
    /// The paged order history. The app fetches the page after Offset (Offset + Limit) in
    /// GetMoreItemsCommandAsync and hands it to SetData, which appends it and moves Offset on.
    /// </summary>
    public abstract class BaseAbsOrdersViewModel : BaseViewModelExtendable
    {
        /// <summary>
        /// Orders fetched per page.
        /// </summary>
        public const int PageSize = 10;

        #region Data Context

        private ObservableCollection<OrderItemViewModel> _Items = new ObservableCollection<OrderItemViewModel>();
        private bool _IsRefreshing;

        public ObservableCollection<OrderItemViewModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public bool IsRefreshing
        {
            get => _IsRefreshing;
            set
            {
                _IsRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public int Limit { get; set; } = PageSize;

        /// <summary>
        /// The offset of the last page fetched; one page before the first until it is fetched.
        /// </summary>
        public int Offset { get; set; } = -PageSize;

        #endregion Data Context

        #region Commands

        /// <summary>
        /// Starts the history again from the first page.
        /// </summary>
        public ICommand RefreshItemsCommand => new Command(async () =>
        {
            IsRefreshing = true;
            Items = new ObservableCollection<OrderItemViewModel>();
            Offset = -Limit;
            await GetMoreItemsCommandAsync();
            IsRefreshing = false;
        });

        public ICommand GetMoreItemsCommand => new Command(async () => await GetMoreItemsCommandAsync());

        public ICommand ItemSelectedCommand => new Command<object>(async item =>
        {
            if (item is OrderItemViewModel order)
            {
                await NavigateToItem(order);
            }
        });

        public abstract Task NavigateToItem(OrderItemViewModel item);

        public abstract Task GetMoreItemsCommandAsync();

        #endregion Commands

        /// <summary>
        /// Appends a fetched page, marking the lines whose ticket the user still holds, and moves
        /// Offset to it. An empty page leaves Offset, so the end of the history stays put.
        /// </summary>
        public Task SetData(OrdersResponseModel data, ObservableCollection<TicketPurchasedGroupedViewModel> currentTickets)
        {
            var codes = (currentTickets ?? new ObservableCollection<TicketPurchasedGroupedViewModel>())
                .SelectMany(x => x)
                .Select(x => x.TicketCode)
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();

            var orders = data?.Objects ?? new System.Collections.Generic.List<OrderModel>();
            if (orders.Count > 0)
            {
                foreach (var order in orders)
                {
                    Items.Add(new OrderItemViewModel(order, codes));
                }
                Offset += Limit;
            }

            return Task.CompletedTask;
        }
    }
}
