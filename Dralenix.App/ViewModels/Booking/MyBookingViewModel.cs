using System;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels.Travel;

namespace Dralenix.App.ViewModels.Booking
{
    /// <summary>
    /// One of the user's bookings, with a countdown to its departure.
    /// </summary>
    public class MyBookingViewModel : ExtendedBindableObject
    {
        /// <summary>
        /// The countdown shows from this long before departure.
        /// </summary>
        public static readonly TimeSpan CountdownFrom = TimeSpan.FromHours(1);

        #region Data Context

        public int Id { get; set; }
        public string LineName { get; set; }
        public BusStopViewModel StartLocation { get; set; }
        public DateTime StartTime { get; set; }
        public BusStopViewModel EndLocation { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime DepartureTime { get; set; }

        /// <summary>
        /// The travel date as text, e.g. "Mon 01 Jan 2024".
        /// </summary>
        public string DepartureDate { get; set; }

        string _Status;
        /// <summary>
        /// The booking status as the views read it: "CONFIRMED" is kept as "Confirmed".
        /// </summary>
        public string Status
        {
            get => _Status;
            set => _Status = string.IsNullOrEmpty(value) ? value : value.Substring(0, 1).ToUpperInvariant() + value.Substring(1).ToLowerInvariant();
        }

        /// <summary>
        /// "Outbound" or "Inbound".
        /// </summary>
        public string Direction { get; set; }

        public string BookingType { get; set; }
        public BookingJourneyInfoModel JourneyInfo { get; set; }
        public BookingVehicleModel Vehicle { get; set; }
        public BookingServiceModel Service { get; set; }

        /// <summary>
        /// Whole minutes until departure; 0 once it has left.
        /// </summary>
        public int DepartsIn => Math.Max(0, (int)Math.Ceiling((DepartureTime - DateTime.Now).TotalMinutes));

        /// <summary>
        /// True within CountdownFrom of departure, until it leaves.
        /// </summary>
        public bool ShowCountdown => DepartureTime > DateTime.Now && DepartureTime - DateTime.Now <= CountdownFrom;

        #endregion Data Context
    }
}
