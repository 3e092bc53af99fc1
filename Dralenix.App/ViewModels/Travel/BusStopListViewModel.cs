using System.Collections.ObjectModel;
using Dralenix.App.Services.Models.Api.Response.TelraVo;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// A view model whose subject can be saved as a favourite.
    /// </summary>
    public interface IsSavedViewModel
    {
        bool IsSaved { get; set; }
    }

    /// <summary>
    /// Whether seats can be booked on a service.
    /// </summary>
    public class BookingModel
    {
        public bool CanBook { get; set; }
    }

    /// <summary>
    /// The stops of one journey pattern of a service, in order.
    /// </summary>
    public class BusStopListViewModel : BaseViewModelExtendable, IsSavedViewModel
    {
        #region Data Context

        private ObservableCollection<BusStopViewModel> _Items;
        private bool _IsSaved;

        public ObservableCollection<BusStopViewModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public BusServiceItemViewModel Service { get; set; }

        /// <summary>
        /// Where the journey goes.
        /// </summary>
        public string Towards { get; set; }

        /// <summary>
        /// The route's shape on the map.
        /// </summary>
        public ObservableCollection<WaypointItemModel> Waypoints { get; set; }

        public BookingModel BookingStatus { get; set; }

        /// <summary>
        /// True when the service is one of the user's favourites.
        /// </summary>
        public bool IsSaved
        {
            get => _IsSaved;
            set
            {
                _IsSaved = value;
                RaisePropertyChanged(() => IsSaved);
            }
        }

        #endregion Data Context
    }
}
