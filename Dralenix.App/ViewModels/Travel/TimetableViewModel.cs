using System.Collections.ObjectModel;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// A service's timetable: each stop with its first and last buses of the morning, afternoon
    /// and evening.
    /// </summary>
    public class TimetableViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private ObservableCollection<TimetableBusStopViewModel> _BusStops;

        public string Description { get; set; }
        public string TimetablePdf { get; set; }

        public ObservableCollection<TimetableBusStopViewModel> BusStops
        {
            get => _BusStops;
            set
            {
                _BusStops = value;
                RaisePropertyChanged(() => BusStops);
            }
        }

        #endregion Data Context

        /// <summary>
        /// An empty timetable, for the page built without a service.
        /// </summary>
        public static TimetableViewModel Dummy()
        {
            return new TimetableViewModel
            {
                Title = string.Empty,
                Description = string.Empty,
                BusStops = new ObservableCollection<TimetableBusStopViewModel>()
            };
        }
    }

    /// <summary>
    /// One stop of a timetable.
    /// </summary>
    public class TimetableBusStopViewModel
    {
        public string Name { get; set; }
        public string Identifier { get; set; }
        public TimetableFirstLastServiceViewModel Morning { get; set; }
        public TimetableFirstLastServiceViewModel Afternoon { get; set; }
        public TimetableFirstLastServiceViewModel Evening { get; set; }
    }

    /// <summary>
    /// The first and last departure times ("HH:mm") of a part of the day.
    /// </summary>
    public class TimetableFirstLastServiceViewModel
    {
        public string FirstService { get; set; }
        public string LastService { get; set; }
    }
}
