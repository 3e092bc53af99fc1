/*
 * Contract for a service that tracks device location and runs a telravo over a list of bus stops,
 * exposing its latest result through RecentStop. Callers start location listening with a minimum
 * time and distance, and separately start or stop the telravo with a stop list.
 */
namespace FenleNor.PassengerApp
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Dralenix.App.Location.Models;
    using Dralenix.App.Models;
    using Dralenix.TelraVo;
    using Dralenix.TelraVo.Models;
    using Plugin.Geolocator.Abstractions;

    public interface ITelraVo
    {
        /// <summary>
        /// Settable, so the current position can be written from outside as well as read.
        /// </summary>
        Position CurrentPosition { get; set; }

        Task<LocationModel> GetLastLocationAsync(int timeout = 10);

        bool IsLocationListening();

        Task<bool> StartLocationListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);

        Task<bool> StopLocationListeningAsync();

        TelraVoService TelraVoService { get; set; }

        List<BusStopModel> BusStops { get; set; }

        TelraVoResult RecentStop { get; set; }

        /// <summary>
        /// Takes the stop list used to work out the telravo; the result is exposed through
        /// RecentStop.
        /// </summary>
        Task<bool> StartTelraVo(List<BusStopModel> busStops);

        Task<bool> StopTelraVo();
    }
}
