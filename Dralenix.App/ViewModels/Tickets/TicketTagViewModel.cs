/*
 * Defines a selectable tag built from a server tag's id and name, plus a list holding the filter
 * page's tags. Both notify bound views when a selection changes or when the whole list is
 * replaced.
 */
using System.Collections.ObjectModel;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels.Tickets
{
    /// <summary>
    /// A tag the ticket list can be filtered by.
    /// </summary>
    public class TicketTagViewModel : ExtendedBindableObject
    {
        public TicketTagViewModel()
        {
        }

        public TicketTagViewModel(TicketTagModel tag)
        {
            Id = tag.Id;
            Name = tag.Name;
        }

        #region Data Context

        private bool _IsSelected;

        public string Id { get; set; }
        public string Name { get; set; }

        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                // Change is raised on every set, even when the value is the same.
                _IsSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        #endregion Data Context
    }

    /// <summary>
    /// The tags of the filter page.
    /// </summary>
    public class TicketTagListViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private ObservableCollection<TicketTagViewModel> _Items;

        public ObservableCollection<TicketTagViewModel> Items
        {
            get => _Items;
            set
            {
                // Only replacing the whole list raises change here; adding or removing items
                // relies on the collection's own events.
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        #endregion Data Context
    }
}
