using System;
using System.Collections.Generic;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dralenix.App.Services.Models.ApiV2.Response
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BookingStatus
    {
        PENDING,
        CONFIRMED,
        CANCELLED
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum BookingType
    {
        Scheduled,
        PickupRequest
    }

    /// <summary>
    /// What the company's booking flow asks for.
    /// </summary>
    public class BookingConfigResponseModel
    {
        /// <summary>
        /// A booking must be covered by a ticket.
        /// </summary>
        public bool EnforceTicket { get; set; }
        /// <summary>
        /// Tickets are chosen (or bought) during the booking flow.
        /// </summary>
        public bool TicketsDuringFlow { get; set; }
        public bool AllowMultiplePassengers { get; set; }
    }

    /// <summary>
    /// One of the rider's bookings.
    /// </summary>
    public class BookingResponseModel
    {
        public int Id { get; set; }
        public BookingServiceModel Service { get; set; }
        public BookingStopModel Pickup { get; set; }
        public BookingStopModel Dropoff { get; set; }
        public DateTime DateOfDravel { get; set; }
        public BookingStatus Status { get; set; }
        public string Direction { get; set; }
        public BookingJourneyInfoModel JourneyInfo { get; set; }
        public BookingVehicleModel Vehicle { get; set; }
        public BookingType BookingType { get; set; }
    }

    public class BookingServiceModel
    {
        /// <summary>
        /// The service's LiveOperatorServiceLineId.
        /// </summary>
        public int Id { get; set; }
        public string LineName { get; set; }
    }

    /// <summary>
    /// A stop of a booking and the time the bus is due there.
    /// </summary>
    public class BookingStopModel : JourneyPatternModel
    {
        public DateTime Time { get; set; }
    }

    public class BookingJourneyInfoModel
    {
        public int JourneyPatternId { get; set; }
    }

    public class BookingVehicleModel
    {
        public string Ref { get; set; }
    }

    /// <summary>
    /// The bookings just made.
    /// </summary>
    public class BookingsResponseModel : ListResponse<BookingResponseModel>
    {
    }
}
