using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dralenix.App.Services.Models.ApiV2.Response
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OrderDetailStatus
    {
        Pending,
        Complete,
        Cancelled
    }

    /// <summary>
    /// A ticket the rider owns, with its barcode. The barcode must be refreshed at RefreshDate
    /// while that is before ExpiryDate.
    /// </summary>
    public class TicketItem
    {
        public string UniqueCode { get; set; }
        public BarcodeModel Barcode { get; set; }
        public DateTime ActivatedDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime RefreshDate { get; set; }
        public DateTime? ActivationAfterDate { get; set; }
        public int UsedCount { get; set; }
        public bool? Paid { get; set; }
        public ActivationItem Activations { get; set; }
        public OrderDetailStatus Status { get; set; }
        public TicketInfoEntity Details { get; set; }
        public UserEntity User { get; set; }
    }

    public class BarcodeModel
    {
        public BarcodeImageModel Base64 { get; set; }
    }

    public class BarcodeImageModel
    {
        /// <summary>
        /// A data URI of the barcode image.
        /// </summary>
        public string Uri { get; set; }
    }

    public class ActivationItem
    {
        public int Remaining { get; set; }
        public int Total { get; set; }
    }

    public class TicketInfoEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Fare { get; set; }
        public int MaximumPassengers { get; set; }
    }

    public class UserEntity
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    /// <summary>
    /// A product on sale, with its fares.
    /// </summary>
    public class TicketItemModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public string Terms { get; set; }
        public string Image { get; set; }
        public string MobileImage { get; set; }
        public string Category { get; set; }
        public string Colour { get; set; }
        public string ColourSecondary { get; set; }
        public string Url { get; set; }
        public string FaresList { get; set; }
        public string ExternalTicketCode { get; set; }
        public decimal Price { get; set; }
        public bool SoldOut { get; set; }
        public List<TicketFareItemModel> Fares { get; set; } = new List<TicketFareItemModel>();
        public bool? CanPurchase { get; set; }
        public bool? Active { get; set; }
        public int? MaximumAvailable { get; set; }
        public int? ValidMinutes { get; set; }
        public int? ValidLength { get; set; }
        public int? Activations { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public List<TicketTagModel> Tags { get; set; } = new List<TicketTagModel>();
        public List<TicketRegionModel> Regions { get; set; } = new List<TicketRegionModel>();
        public List<string> ValidRoutes { get; set; } = new List<string>();
    }

    public class TicketFareItemModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public PriceModel Price { get; set; }
        public int? ValidScans { get; set; }
        public int? MaximumAvailable { get; set; }
        public int? MaximumPassengers { get; set; }
    }

    public class PriceModel
    {
        public decimal Total { get; set; }
        public string DisplayTotal { get; set; }
    }

    public class TicketTagModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class TicketRegionModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Products on sale.
    /// </summary>
    public class TicketsConfigurationModel : ListResponse<TicketItemModel>
    {
    }

    /// <summary>
    /// A named set of tags (Key "tags" holds the ticket filters).
    /// </summary>
    public class TicketTagGroupModel : ListResponse<TicketTagModel>
    {
        public string Key { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketGroupStatus
    {
        NotInGroup,
        Requested,
        Confirmed,
        Refused
    }

    /// <summary>
    /// A group (an employer, a school...) whose members get its own tickets.
    /// </summary>
    public class TicketGroupItemModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string Icon { get; set; }
        public string Address { get; set; }
        public TicketGroupStatus Status { get; set; }
        public bool IsValid { get; set; }
        public TicketGroupJoinOptions JoinOptions { get; set; }
    }

    public class TicketGroupJoinOptions
    {
        public bool Code { get; set; }
        public bool Request { get; set; }
    }

    public class TicketGroupModel : ListResponse<TicketGroupItemModel>
    {
    }

    /// <summary>
    /// For a booking leg: tickets the rider already owns that cover it, and products that can be
    /// bought for it.
    /// </summary>
    public class TicketsAvailableResponseModel
    {
        public List<TicketItem> MyTickets { get; set; } = new List<TicketItem>();
        public List<TicketItemModel> Tickets { get; set; } = new List<TicketItemModel>();
    }

    public class BookingTicketsResponseModel
    {
        public TicketsAvailableResponseModel Outbound { get; set; }
        public TicketsAvailableResponseModel Inbound { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum WordOfTheDayEnum
    {
        Message,
        Error
    }

    /// <summary>
    /// The message shown over a ticket in place of its word of the day.
    /// </summary>
    public class WordOfTheDayItem
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public WordOfTheDayEnum Type { get; set; }
    }
}
