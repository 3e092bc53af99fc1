using Dralenix.App.Location.Models;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// A favourite bus stop, saved on the device.
    /// </summary>
    public class BusStopModel
    {
        public BusStopModel()
        {
        }

        public BusStopModel(string atcocode, string name, string localityIndicatorOrBearing, LocationModel location, int? regionId)
        {
            Atcocode = atcocode;
            Name = name;
            LocalityIndicatorOrBearing = localityIndicatorOrBearing;
            Location = location;
            RegionId = regionId;
        }

        public string Atcocode { get; set; }
        public string Name { get; set; }
        public string LocalityIndicatorOrBearing { get; set; }
        public LocationModel Location { get; set; }

        /// <summary>
        /// The region the stop was saved in.
        /// </summary>
        public int? RegionId { get; set; }
    }

    /// <summary>
    /// A favourite bus service, saved on the device.
    /// </summary>
    public class BusServiceModel
    {
        public string Service { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The region the service was saved in.
        /// </summary>
        public int? RegionId { get; set; }
    }
}
