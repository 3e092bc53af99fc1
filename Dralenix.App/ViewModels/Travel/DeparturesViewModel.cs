using System;
using System.Collections.ObjectModel;
using Dralenix.App.Location.Models;
using Dralenix.App.Services.Models.ApiV2.Request;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// The departures from one stop. A timer marks them as needing a refresh once they are a
    /// minute old.
    /// </summary>
    public class DeparturesViewModel : BaseViewModelExtendable
    {
        /// <summary>
        /// Departures older than this need refreshing.
        /// </summary>
        public static readonly TimeSpan RefreshAfter = TimeSpan.FromMinutes(1);

        private bool _TimerRunning;

        #region Data Context

        private ObservableCollection<DepartureViewModel> _Departures;
        private bool _IsLoadingDepartures;
        private DateTime _LastRefreshed;
        private string _NoDepartures;
        private bool _IsSaved;
        private BusServiceItemViewModel _Service;

        public string Atcocode { get; set; }
        public string Name { get; set; }
        public string LocalityIndicatorOrBearing { get; set; }
        public LocationModel Location { get; set; }

        /// <summary>
        /// The service the stop was reached from, if any.
        /// </summary>
        public BusServiceItemViewModel Service
        {
            get => _Service;
            set
            {
                _Service = value;
                RaisePropertyChanged(() => Service);
            }
        }

        public DirectionEnum Direction { get; set; }

        public bool IsSaved
        {
            get => _IsSaved;
            set
            {
                _IsSaved = value;
                RaisePropertyChanged(() => IsSaved);
            }
        }

        public ObservableCollection<DepartureViewModel> Departures
        {
            get => _Departures;
            set
            {
                _Departures = value;
                RaisePropertyChanged(() => Departures);
            }
        }

        public bool IsLoadingDepartures
        {
            get => _IsLoadingDepartures;
            set
            {
                _IsLoadingDepartures = value;
                RaisePropertyChanged(() => IsLoadingDepartures);
            }
        }

        /// <summary>
        /// When the departures were last fetched.
        /// </summary>
        public DateTime LastRefreshed
        {
            get => _LastRefreshed;
            set
            {
                _LastRefreshed = value;
                RaisePropertyChanged(() => LastRefreshed);
                RaisePropertyChanged(() => NeedsFrefreshing);
            }
        }

        /// <summary>
        /// The message shown when there are no departures.
        /// </summary>
        public string NoDepartures
        {
            get => _NoDepartures;
            set
            {
                _NoDepartures = value;
                RaisePropertyChanged(() => NoDepartures);
            }
        }

        /// <summary>
        /// True when the departures are older than RefreshAfter.
        /// </summary>
        public bool NeedsFrefreshing => DateTime.Now - LastRefreshed > RefreshAfter;

        #endregion Data Context

        /// <summary>
        /// Rechecks NeedsFrefreshing every ten seconds until CancelTimer.
        /// </summary>
        public void StartTimer()
        {
            if (_TimerRunning)
            {
                return;
            }

            _TimerRunning = true;
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                RaisePropertyChanged(() => NeedsFrefreshing);
                return _TimerRunning;
            });
        }

        public void CancelTimer()
        {
            _TimerRunning = false;
        }
    }
}
