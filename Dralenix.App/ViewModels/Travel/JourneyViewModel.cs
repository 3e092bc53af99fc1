/*
 * Each setter stores the new value and then raises the change notice, so bound views refresh when
 * a whole collection or service is replaced. Changes inside an existing collection are reported by
 * the ObservableCollection itself. Booking raises no notice, so a view bound to it keeps the value
 * it read first.
 */
using System.Collections.ObjectModel;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.ViewModels.Booking;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// A journey on the map: its stops, route and, for a booked journey, the booking.
    /// </summary>
    public class JourneyViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private ObservableCollection<BusStopViewModel> _Items;
        private ObservableCollection<WaypointItemModel> _Waypoints;
        private ServiceBaseItem _Service;

        public ObservableCollection<BusStopViewModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public ObservableCollection<WaypointItemModel> Waypoints
        {
            get => _Waypoints;
            set
            {
                _Waypoints = value;
                RaisePropertyChanged(() => Waypoints);
            }
        }

        public ServiceBaseItem Service
        {
            get => _Service;
            set
            {
                _Service = value;
                RaisePropertyChanged(() => Service);
            }
        }

        /// <summary>
        /// Assign this before the page binds to it, because later assignments are not reported to
        /// bound controls.
        /// </summary>
        public MyBookingViewModel Booking { get; set; }

        #endregion Data Context
    }
}
