using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dralenix.App.ViewModels.Tickets
{
    /// <summary>
    /// A headed group of tickets in the grouped ticket lists.
    /// </summary>
    public class TicketPurchasedGroupedViewModel : ObservableCollection<TicketPurchasedViewModel>
    {
        public TicketPurchasedGroupedViewModel()
        {
        }

        public TicketPurchasedGroupedViewModel(string heading, IEnumerable<TicketPurchasedViewModel> items)
            : base(items)
        {
            Heading = heading;
        }

        public string Heading { get; set; }
    }
}
