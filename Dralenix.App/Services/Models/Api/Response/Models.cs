using System;
using System.Collections.Generic;
using Dralenix.App.Services.Models.ApiV2.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dralenix.App.Services.Models.Api.Response
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketStatus
    {
        Active,
        Inactive,
        Validated,
        Pending,
        Valid,
        Activated,
        Requested,
        Processing,
        OnHold,
        Cancelled,
        Redeemed,
        Finished
    }

    /// <summary>
    /// One ticket the rider owns, as the v1 ticket list gives it.
    /// </summary>
    public class DetailModel
    {
        public int Id { get; set; }
        public int TicketId { get; set; }
        /// <summary>
        /// The fare bought, to buy the same again.
        /// </summary>
        public int FareId { get; set; }
        public int? TripId { get; set; }
        public string TicketCode { get; set; }
        public string Name { get; set; }
        public string TicketName { get; set; }
        public string TicketTypeName { get; set; }
        public string TicketDescription { get; set; }
        public string TicketImage { get; set; }
        public string TicketColour { get; set; }
        public string TicketColour2 { get; set; }
        public string Terms { get; set; }
        public decimal Price { get; set; }
        public TicketStatus Status { get; set; }
        public bool Activated { get; set; }
        public DateTime? ActivatedDate { get; set; }
        public DateTime? ActivationAfterDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime PurchasedDate { get; set; }
        public int ActivationsRemaining { get; set; }
        public int TotalActivations { get; set; }
        public bool IsMultiTrip { get; set; }
        /// <summary>
        /// Why the ticket cannot be activated yet (empty when it can).
        /// </summary>
        public string DateCanActivateState { get; set; }
        public List<DetailTripModel> Trips { get; set; } = new List<DetailTripModel>();
    }

    /// <summary>
    /// One activation (trip) of a multi-trip ticket.
    /// </summary>
    public class DetailTripModel
    {
        public int TripId { get; set; }
        public DateTime ActivationDate { get; set; }
        public DateTime ExpiryDate { get; set; }
    }

    /// <summary>
    /// Where a bus is right now.
    /// </summary>
    public class LiveBusInfoModel
    {
        public string VehicleRef { get; set; }
        public string DirectionRef { get; set; }
        public string TicketMachineServiceCode { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Bearing { get; set; }
        public string DestinationStopName { get; set; }
        public string PublishedLineName { get; set; }
        public DateTime LastUpdated { get; set; }
        public DateTime? DepartureTime { get; set; }
    }

    public class PaymentOptionModel
    {
        /// <summary>
        /// The hosted payment page.
        /// </summary>
        public string PaymentUrl { get; set; }
    }

    public class PaymentApiModel
    {
        public PaymentOptionModel PaymentOptions { get; set; }
    }

    /// <summary>
    /// A service's stops as a route plan.
    /// </summary>
    public class ServiceWidgetViewModel
    {
        public List<TelraVo.JourneyPatternModel> RoutePlanModel { get; set; }
    }

    public class ServiceUpdatesResponseModel
    {
        public List<ServiceUpdateItemModel> Items { get; set; } = new List<ServiceUpdateItemModel>();
    }

    /// <summary>
    /// Departures and arrivals of a rail station.
    /// </summary>
    public class RailDeparturesResponseModel
    {
        public List<RailServiceModel> Services { get; set; } = new List<RailServiceModel>();
    }

    /// <summary>
    /// A train at the station. Times are "HH:mm"; empty when the train does not depart (or
    /// arrive) here. Estimated times are "On time", "Delayed", "Cancelled" or a time.
    /// </summary>
    public class RailServiceModel
    {
        public string Origin { get; set; }
        public string Destination { get; set; }
        public string Via { get; set; }
        public string Platform { get; set; }
        public string ScheduledDeparture { get; set; }
        public string EstimatedDeparture { get; set; }
        public string ScheduledArrival { get; set; }
        public string EstimatedArrival { get; set; }
    }

    /// <summary>
    /// Whether a v1 request went through.
    /// </summary>
    public class SuccessResponseModel
    {
        public bool Success { get; set; }
    }
}
