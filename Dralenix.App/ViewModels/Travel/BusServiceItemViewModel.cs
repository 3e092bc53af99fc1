using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2.Request;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// A bus service of the region, enumerating its directions.
    /// </summary>
    public class BusServiceItemViewModel : ExtendedBindableObject, IEnumerable<DirectionItemViewModel>
    {
        private List<DirectionItemViewModel> _Directions = new List<DirectionItemViewModel>();

        public BusServiceItemViewModel()
        {
        }

        public BusServiceItemViewModel(ServiceBaseItem item)
        {
            Id = item.Id;
            LineId = item.LineId;
            Service = item.Name;
            Name = item.Name;
            Description = !string.IsNullOrEmpty(item.FullName) ? item.FullName : item.Destination;
            TicketerCode = item.TicketerCode;
            TimetablePdf = item.TimetablePdf;
            TimetableUrl = item.TimetableUrl;
            OperationalDescription = item.OperationalDescription;
            BookingOption = item.BookingOptions;
            JourneyPatternCount = item.JourneyPatterns?.Count ?? 0;

            _Directions = (item.JourneyPatterns ?? new List<JourneyPattern>())
                .GroupBy(x => x.Direction)
                .OrderBy(x => x.Key)
                .Select(g => new DirectionItemViewModel(this, g.Key, g.ToList()))
                .ToList();
        }

        #region Data Context

        private bool _IsSubscribed;

        public int Id { get; set; }
        public int LineId { get; set; }

        /// <summary>
        /// The service's line name, e.g. "X1".
        /// </summary>
        public string Service { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public string TicketerCode { get; set; }
        public string TimetablePdf { get; set; }
        public string TimetableUrl { get; set; }
        public string OperationalDescription { get; set; }
        public ServiceBookingOptions BookingOption { get; set; }
        public int JourneyPatternCount { get; set; }

        /// <summary>
        /// True while the user gets live-map notifications for the service.
        /// </summary>
        public bool IsSubscribed
        {
            get => _IsSubscribed;
            set
            {
                _IsSubscribed = value;
                RaisePropertyChanged(() => IsSubscribed);
            }
        }

        #endregion Data Context

        /// <summary>
        /// The timetable PDF's address; relative addresses are taken from the company's base.
        /// </summary>
        public string FullyQualifiedTimetablePdf(string baseUrl)
        {
            return FullyQualified(TimetablePdf, baseUrl);
        }

        /// <summary>
        /// The timetable page's address; relative addresses are taken from the company's base.
        /// </summary>
        public string FullyQualifiedTimetableUrl(string baseUrl)
        {
            return FullyQualified(TimetableUrl, baseUrl);
        }

        static string FullyQualified(string url, string baseUrl)
        {
            if (string.IsNullOrEmpty(url) || url.StartsWith("http://") || url.StartsWith("https://"))
            {
                return url;
            }
            return (baseUrl ?? "").TrimEnd('/') + "/" + url.TrimStart('/');
        }

        public IEnumerator<DirectionItemViewModel> GetEnumerator()
        {
            return _Directions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// One direction of a service, with its journey patterns and the buses live on it.
    /// </summary>
    public class DirectionItemViewModel : ExtendedBindableObject
    {
        public DirectionItemViewModel(BusServiceItemViewModel service, DirectionEnum direction, List<JourneyPattern> patterns)
        {
            Direction = direction;
            DirectionRef = direction.ToString();
            JourneyPatternsInThisDirection = patterns
                .Select(p => new JourneyPatternWithServiceDirection
                {
                    BusServiceItem = service,
                    Direction = direction,
                    JourneyPatterns = p.JourneyPatterns,
                    Waypoints = p.Waypoints
                })
                .ToList();

            var longest = patterns.OrderByDescending(p => p.JourneyPatterns?.Count ?? 0).FirstOrDefault();
            Name = longest?.JourneyPatterns?.LastOrDefault()?.Name;
        }

        #region Data Context

        private int _LiveBuses;

        public DirectionEnum Direction { get; set; }

        /// <summary>
        /// The direction as live bus data names it, e.g. "Outbound".
        /// </summary>
        public string DirectionRef { get; set; }

        /// <summary>
        /// Where the direction goes: the last stop of its longest journey pattern.
        /// </summary>
        public string Name { get; set; }

        public IEnumerable<JourneyPatternWithServiceDirection> JourneyPatternsInThisDirection { get; set; }

        /// <summary>
        /// The buses running in this direction now.
        /// </summary>
        public int LiveBuses
        {
            get => _LiveBuses;
            set
            {
                _LiveBuses = value;
                RaisePropertyChanged(() => LiveBuses);
            }
        }

        #endregion Data Context
    }

    /// <summary>
    /// A journey pattern with the service and direction it belongs to.
    /// </summary>
    public class JourneyPatternWithServiceDirection
    {
        public BusServiceItemViewModel BusServiceItem { get; set; }
        public DirectionEnum Direction { get; set; }
        public List<JourneyPatternModel> JourneyPatterns { get; set; }
        public List<WaypointItemModel> Waypoints { get; set; }
    }
}
