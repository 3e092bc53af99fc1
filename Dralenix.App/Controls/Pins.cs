using Xamarin.Forms.Maps;

namespace Dralenix.App.Controls
{
    /// <summary>
    /// A live bus on the map.
    /// </summary>
    public class BusPin : Pin
    {
        public string VehicleRef { get; set; }

        /// <summary>
        /// Direction of travel in degrees from north; negative when unknown.
        /// </summary>
        public double Bearing { get; set; }
    }

    /// <summary>
    /// The start or end of a journey.
    /// </summary>
    public class JourneyPin : Pin
    {
        public new JourneyPinType Type { get; set; }

        public string Atcocode { get; set; }
    }

    /// <summary>
    /// A bus stop on the map.
    /// </summary>
    public class BusStopPin : Pin
    {
        public new BusStopPinType Type { get; set; }

        public string Atcocode { get; set; }

        public string LocalityIndicatorOrBearing { get; set; }
    }

    public enum JourneyPinType
    {
        Start,
        End,
    }

    public enum BusStopPinType
    {
        Current,
        Other,
        Busstop,
        Start,
    }
}
