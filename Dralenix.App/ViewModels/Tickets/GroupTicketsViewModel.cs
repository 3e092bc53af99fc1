using System.Collections.ObjectModel;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels.Tickets
{
    /// <summary>
    /// The employer and school groups the user can join for group tickets.
    /// </summary>
    public class GroupTicketsViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private ObservableCollection<TicketGroupItemModel> _Items;
        private string _Code;
        private bool _HasBuspass;

        public ObservableCollection<TicketGroupItemModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        /// <summary>
        /// The join code the user typed.
        /// </summary>
        public string Code
        {
            get => _Code;
            set
            {
                _Code = value;
                RaisePropertyChanged(() => Code);
            }
        }

        /// <summary>
        /// True when the company sells bus passes, so the bus pass link shows.
        /// </summary>
        public bool HasBuspass
        {
            get => _HasBuspass;
            set
            {
                _HasBuspass = value;
                RaisePropertyChanged(() => HasBuspass);
            }
        }

        #endregion Data Context
    }
}
