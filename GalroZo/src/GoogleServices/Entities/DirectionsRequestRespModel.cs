using System;
using System.Collections.Generic;

namespace GalroZo.GoogleServices.Entities
{
    /// <summary>
    /// The reply of the Directions service (transit mode), with the routes kept after filtering to the
    /// company's operators.
    /// </summary>
    public class DirectionsRequestRespModel
    {
        /// <summary>
        /// "OK", "NOT_FOUND", "ZERO_RESULTS", or an error status.
        /// </summary>
        public string status { get; set; }

        public List<Route> routes { get; set; } = new List<Route>();

        /// <summary>
        /// Not from the service: true when no route used one of the company's operators, so every
        /// route was kept.
        /// </summary>
        public bool IsUnfiltered { get; set; }
    }

    public class Route
    {
        public List<Leg> legs { get; set; } = new List<Leg>();
    }

    public class Leg
    {
        public List<Step> steps { get; set; } = new List<Step>();

        public TextValue distance { get; set; }

        public TextValue duration { get; set; }

        public TimeValue departure_time { get; set; }

        public TimeValue arrival_time { get; set; }

        public string start_address { get; set; }

        public string end_address { get; set; }

        /// <summary>
        /// Not from the service: the day the leg departs, on the device's clock.
        /// </summary>
        public DateTime departure_date { get; set; }

        /// <summary>
        /// Not from the service: true when the leg departs on another day than the one asked for.
        /// </summary>
        public bool departure_date_is_different { get; set; }
    }

    public class Step
    {
        /// <summary>
        /// "WALKING" or "TRANSIT".
        /// </summary>
        public string travel_mode { get; set; }

        public string html_instructions { get; set; }

        public TextValue distance { get; set; }

        public TextValue duration { get; set; }

        /// <summary>
        /// Null on a walking step.
        /// </summary>
        public TransitDetails transit_details { get; set; }

        /// <summary>
        /// Not from the service: true on the leg's last step.
        /// </summary>
        public bool IsLast { get; set; }
    }

    /// <summary>
    /// A distance or duration: its text for display and its value (metres or seconds).
    /// </summary>
    public class TextValue
    {
        public string text { get; set; }

        public long value { get; set; }
    }

    /// <summary>
    /// A time: its text in the stop's time zone and its value in seconds since 1970 (UTC).
    /// </summary>
    public class TimeValue : TextValue
    {
        public string time_zone { get; set; }
    }
}
