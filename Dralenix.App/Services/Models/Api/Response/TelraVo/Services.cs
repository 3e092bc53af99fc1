using System.Collections.Generic;
using System.Linq;
using Dralenix.App.Services.Models.ApiV2.Request;

namespace Dralenix.App.Services.Models.Api.Response.TelraVo
{
    public class TelraVoServicesModel
    {
        public List<ServiceBaseItem> Items { get; set; } = new List<ServiceBaseItem>();
    }

    /// <summary>
    /// A bus service (line) of a region.
    /// </summary>
    public class ServiceBaseItem
    {
        public int Id { get; set; }
        public int LineId { get; set; }
        public int LiveOperatorServiceLineId { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Destination { get; set; }
        public string OperationalDescription { get; set; }
        /// <summary>
        /// The code the ticket machines and live feeds use for the service.
        /// </summary>
        public string VehicleMonitoringCode { get; set; }
        public string TicketerCode { get; set; }
        public string TimetablePdf { get; set; }
        public string TimetableUrl { get; set; }
        public ServiceBookingOptions BookingOptions { get; set; } = new ServiceBookingOptions();
        public List<JourneyPattern> JourneyPatterns { get; set; } = new List<JourneyPattern>();
    }

    public class ServiceBookingOptions
    {
        public bool CanBook { get; set; }
        /// <summary>
        /// Bookings are requests the operator confirms.
        /// </summary>
        public bool? Request { get; set; }
        public int? HoursBeforeBookingAdvance { get; set; }
        public int? HoursCanBookInAdvance { get; set; }
    }

    public class JourneyPatternsResponseModel
    {
        public List<JourneyPattern> JourneyPatterns { get; set; } = new List<JourneyPattern>();
    }

    /// <summary>
    /// One way a service runs: its stops in order, the route drawn between them and the route
    /// sections it is made of.
    /// </summary>
    public class JourneyPattern
    {
        public DirectionEnum Direction { get; set; }
        public List<JourneyPatternModel> JourneyPatterns { get; set; } = new List<JourneyPatternModel>();
        public List<int> DraleNixRouteRefs { get; set; } = new List<int>();
        public List<WaypointItemModel> Waypoints { get; set; } = new List<WaypointItemModel>();
    }

    /// <summary>
    /// A journey pattern numbered for a picker; Names lists its first and last stops.
    /// </summary>
    public class JourneyPatternIndex : JourneyPattern
    {
        public JourneyPatternIndex(int index, JourneyPattern pattern)
        {
            Index = index;
            Direction = pattern.Direction;
            JourneyPatterns = pattern.JourneyPatterns;
            DraleNixRouteRefs = pattern.DraleNixRouteRefs;
            Waypoints = pattern.Waypoints;
            Names = string.Join(" - ", new[] { pattern.JourneyPatterns.FirstOrDefault()?.Name, pattern.JourneyPatterns.LastOrDefault()?.Name }.Where(x => !string.IsNullOrEmpty(x)));
        }

        public int Index { get; set; }
        public string Names { get; set; }
    }

    /// <summary>
    /// A stop on a journey pattern.
    /// </summary>
    public class JourneyPatternModel
    {
        public JourneyPatternModel()
        {
        }

        public JourneyPatternModel(JourneyPatternModel other)
        {
            AtcoCode = other.AtcoCode;
            Name = other.Name;
            Locality = other.Locality;
            Indicator = other.Indicator;
            Bearing = other.Bearing;
            Direction = other.Direction;
            Location = other.Location == null ? null : new LocationItemModel { Latitude = other.Location.Latitude, Longitude = other.Location.Longitude };
        }

        public string AtcoCode { get; set; }
        public string Name { get; set; }
        public string Locality { get; set; }
        public string Indicator { get; set; }
        public string Bearing { get; set; }
        public DirectionEnum Direction { get; set; }
        public LocationItemModel Location { get; set; }

        /// <summary>
        /// Name, indicator and locality, for pickers.
        /// </summary>
        public string FullName => string.Join(", ", new[] { string.IsNullOrEmpty(Indicator) ? Name : $"{Name} ({Indicator})", Locality }.Where(x => !string.IsNullOrEmpty(x)));

        /// <summary>
        /// "Name, Locality": stops facing each other across a road share it.
        /// </summary>
        public string BusStopNameLocality()
        {
            return string.Join(", ", new[] { Name?.Trim(), Locality?.Trim() }.Where(x => !string.IsNullOrEmpty(x)));
        }

        /// <summary>
        /// A key shared by this stop and the one opposite it (same name and locality, any case),
        /// so either can stand for the other.
        /// </summary>
        public string ApproxOppositeBusStopCodeAndSelf()
        {
            return BusStopNameLocality().ToLowerInvariant();
        }
    }

    /// <summary>
    /// A point of the line drawn for a route.
    /// </summary>
    public class WaypointItemModel
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }

    /// <summary>
    /// The company running a departure.
    /// </summary>
    public class OperatorModel
    {
        public OperatorModel()
        {
        }

        public string Code { get; set; }
        public string Name { get; set; }
    }
}
