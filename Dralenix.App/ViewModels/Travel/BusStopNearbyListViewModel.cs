using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// The stops near the user, with their departures, and the command that toggles a stop's
    /// alert.
    /// </summary>
    public class BusStopNearbyListViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private ObservableCollection<object> _Items;

        /// <summary>
        /// Stops (BusStopViewModel) and departures (DepartureViewModel).
        /// </summary>
        public ObservableCollection<object> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        /// <summary>
        /// Toggles the alert of the stop with the given code; set by the page.
        /// </summary>
        public ICommand AlertItemCommand { get; set; }

        #endregion Data Context
    }

    /// <summary>
    /// The stop-reached alert.
    /// </summary>
    public class TelraVoModalViewModel : BaseViewModelExtendable
    {
        /// <summary>
        /// The stop reached.
        /// </summary>
        public string Name { get; set; }
    }
}
