using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dralenix.App.Services.Models.ApiV2.Request
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DirectionEnum
    {
        Outbound,
        Inbound
    }

    /// <summary>
    /// One leg to book: the departure, the stops, the passengers and the tickets or fares that
    /// pay for it.
    /// </summary>
    public class BookingInputModel
    {
        public DateTime Date { get; set; }
        public string PickupAtcocode { get; set; }
        public string DropoffAtcocode { get; set; }
        /// <summary>
        /// "Outbound" or "Inbound".
        /// </summary>
        public string Direction { get; set; }
        public bool Request { get; set; }
        public int LineId { get; set; }
        public int Passengers { get; set; }
        /// <summary>
        /// Owned tickets (TicketItem.Details.Id) used for this leg.
        /// </summary>
        public List<int> Tickets { get; set; } = new List<int>();
        /// <summary>
        /// Fares to buy for this leg.
        /// </summary>
        public List<int> Fares { get; set; } = new List<int>();
    }

    public class BookingsInputModel
    {
        public BookingsInputModel()
        {
        }

        public BookingsInputModel(BookingInputModel[] items)
        {
            Bookings = new List<BookingInputModel>(items);
        }

        public List<BookingInputModel> Bookings { get; set; } = new List<BookingInputModel>();
    }
}
