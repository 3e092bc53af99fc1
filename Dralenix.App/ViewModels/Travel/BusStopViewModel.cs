using System.Globalization;
using Dralenix.App.Services.Helpers;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// Where a stop sits on the line drawn down a list of stops.
    /// </summary>
    public class BusStopTypeViewModel
    {
        public bool IsStart { get; set; }
        public bool IsEnd { get; set; }
        public bool IsMiddle => !IsStart && !IsEnd;
    }

    /// <summary>
    /// The next departure from a stop: its time and whether it is live.
    /// </summary>
    public class DepartureInfoViewModel
    {
        public DepartureTimeViewModel Time { get; set; }
        public bool RealTime { get; set; }
    }

    /// <summary>
    /// A bus stop in lists, on the map and in bookings.
    /// </summary>
    public class BusStopViewModel : ExtendedBindableObject
    {
        #region Data Context

        private bool _AlertOnly;
        private bool _IsBusy;

        public string Atcocode { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The locality with the stop's indicator or bearing, e.g. "Lyndhurst (Stop A)".
        /// </summary>
        public string LocalityIndicatorOrBearing { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public BusStopTypeViewModel Type { get; set; } = new BusStopTypeViewModel();

        /// <summary>
        /// True when seats can be booked from this stop.
        /// </summary>
        public bool CanSelectStop { get; set; }

        /// <summary>
        /// True while the stop alert is on for this stop.
        /// </summary>
        public bool IsTelraVo { get; set; }

        public DepartureInfoViewModel DepartureInfo { get; set; }

        /// <summary>
        /// True when the user only wants an alert on reaching this stop.
        /// </summary>
        public bool AlertOnly
        {
            get => _AlertOnly;
            set
            {
                _AlertOnly = value;
                RaisePropertyChanged(() => AlertOnly);
            }
        }

        public bool IsBusy
        {
            get => _IsBusy;
            set
            {
                _IsBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        #endregion Data Context

        #region Convert

        /// <summary>
        /// A stop of a journey pattern (or of a booking); isFirst and isLast mark the ends of the
        /// line, canBook whether it can be chosen for a booking.
        /// </summary>
        public static BusStopViewModel Convert(JourneyPatternModel item, bool isFirst = false, bool isLast = false, bool canBook = false)
        {
            if (item == null)
            {
                return null;
            }

            return new BusStopViewModel
            {
                Atcocode = item.AtcoCode,
                Name = item.Name,
                LocalityIndicatorOrBearing = StringHelper.LocalityIndicatorOrBearing(item.Locality, item.Indicator, item.Bearing),
                Latitude = ToDouble(item.Location?.Latitude),
                Longitude = ToDouble(item.Location?.Longitude),
                Type = new BusStopTypeViewModel { IsStart = isFirst, IsEnd = isLast },
                CanSelectStop = canBook
            };
        }

        /// <summary>
        /// A stop from the departures or nearby-stops answers.
        /// </summary>
        public static BusStopViewModel Convert(BusStopDepartureModel item)
        {
            if (item == null)
            {
                return null;
            }

            return new BusStopViewModel
            {
                Atcocode = item.Atcocode,
                Name = item.Name,
                LocalityIndicatorOrBearing = StringHelper.LocalityIndicatorOrBearing(item.Locality, item.Indicator, item.Bearing),
                Latitude = ToDouble(item.Location?.Latitude),
                Longitude = ToDouble(item.Location?.Longitude)
            };
        }

        /// <summary>
        /// A saved favourite stop.
        /// </summary>
        public static BusStopViewModel Convert(BusStopModel item)
        {
            if (item == null)
            {
                return null;
            }

            return new BusStopViewModel
            {
                Atcocode = item.Atcocode,
                Name = item.Name,
                LocalityIndicatorOrBearing = item.LocalityIndicatorOrBearing,
                Latitude = item.Location?.Latitude ?? 0,
                Longitude = item.Location?.Longitude ?? 0
            };
        }

        #endregion Convert

        static double ToDouble(string value)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : 0;
        }
    }
}
