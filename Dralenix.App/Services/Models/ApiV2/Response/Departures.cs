/*
 * Response shapes for stop departures, nearby stops and line timetables. A BusStopDepartureModel
 * describes one stop (code, name, locality, indicator, bearing, location). It may also carry that
 * stop's departures in Items and next and last summaries. BusStopsNearbyModel wraps a list of such
 * stops. TimetableResponseModel nests timetables, then journeys, then per-stop departure times.
 * Every type here only holds values and nothing computes or checks them.
 */
using System;
using System.Collections.Generic;
using Dralenix.App.Services.Models.Api.Response.TelraVo;

namespace Dralenix.App.Services.Models.ApiV2.Response
{
    /// <summary>
    /// A stop, and (when asked for) its departures.
    /// </summary>
    public class BusStopDepartureModel
    {
        public string Atcocode { get; set; }
        public string Name { get; set; }
        public string Locality { get; set; }
        public string Indicator { get; set; }
        public string Bearing { get; set; }
        public LocationItemModel Location { get; set; }
        /// <summary>
        /// Starts as an empty list, so a stop whose JSON leaves out its departures can still be
        /// enumerated without a null check.
        /// </summary>
        public List<BusStopDepartureItemModel> Items { get; set; } = new List<BusStopDepartureItemModel>();
        /// <summary>
        /// These have no default and stay null when the response gives no summary.
        /// </summary>
        public DepartureSummaryModel NextDeparture { get; set; }
        public DepartureSummaryModel LastDeparture { get; set; }
    }

    public class DepartureSummaryModel
    {
        public string LineName { get; set; }
        public DateTime DepartureTime { get; set; }
    }

    /// <summary>
    /// One departure from a stop. Seats left are Capacity minus Bookings.
    /// </summary>
    public class BusStopDepartureItemModel
    {
        public DateTime DepartureTime { get; set; }
        public DateTime ScheduledDepartureTime { get; set; }
        public DateTime ArrivalTime { get; set; }
        public DateTime RouteDepartureTime { get; set; }
        public int LineId { get; set; }
        public int JourneyPatternId { get; set; }
        public int JourneyPatternSectionId { get; set; }
        public string LineName { get; set; }
        public string Direction { get; set; }
        public string Towards { get; set; }
        public string ServiceDescription { get; set; }
        public string Origin { get; set; }
        public string Destination { get; set; }
        public bool RealTime { get; set; }
        public BusTimingStatus RealTimeStatus { get; set; }
        public int RealTimeMinutes { get; set; }
        public OperatorModel Operator { get; set; }
        /// <summary>
        /// Also no default, so it is null for a departure the response sends without booking
        /// options.
        /// </summary>
        public DepartureBookingOptions BookingOptions { get; set; }
    }

    public class DepartureBookingOptions
    {
        /// <summary>
        /// With Capacity 16 and Bookings 12, four seats are left.
        /// </summary>
        public int Capacity { get; set; }
        public int Bookings { get; set; }
    }

    /// <summary>
    /// Stops near a place.
    /// </summary>
    public class BusStopsNearbyModel
    {
        public List<BusStopDepartureModel> Items { get; set; } = new List<BusStopDepartureModel>();
    }

    /// <summary>
    /// The timetables of a line.
    /// </summary>
    public class TimetableResponseModel
    {
        public List<TimetableEntity> Timetables { get; set; } = new List<TimetableEntity>();
    }

    public class TimetableEntity
    {
        public List<TimetableJourneyEntity> Journeys { get; set; } = new List<TimetableJourneyEntity>();
    }

    public class TimetableJourneyEntity
    {
        public List<BusStopDepartureEntity> BusStopDepartures { get; set; } = new List<BusStopDepartureEntity>();
    }

    public class BusStopDepartureEntity
    {
        /// <summary>
        /// Newtonsoft matches property names without regard to case when reading JSON, so this
        /// AtcoCode and the Atcocode above both bind to a field named either way.
        /// </summary>
        public string AtcoCode { get; set; }
        public string BusStopName { get; set; }
        public string Indicator { get; set; }
        public DateTime DepartureTime { get; set; }
    }
}
