/*
 * Holds a booking being put together in the app and converts it to the API's BookingInputModel for
 * a request.
 */
using System;
using Dralenix.App.ViewModels.Travel;
using Dralenix.App.Services.Models.ApiV2.Request;

namespace FenleNor.PassengerApp.ViewModels
{
    public class TempBookingModel
    {
        public TempBookingModel()
        {

        }
        public bool IsRequestNow { get; set; }
        public BusStopViewModel Start { get; set; }
        public BusStopViewModel End { get; set; }
        public DateTime Date { get; set; }

        public string Direction { get; set; }
        public int LineId { get; set; }

        /// <summary>
        /// Start and End must both be set, because a null stop or a null x throws
        /// NullReferenceException here. IsRequestNow maps to Request, each stop supplies its
        /// Atcocode, and the other fields copy across under the same names.
        /// </summary>
        public static BookingInputModel Convert(TempBookingModel x)
        {
            return new BookingInputModel
            {
                Date = x.Date,
                PickupAtcocode = x.Start.Atcocode,
                DropoffAtcocode = x.End.Atcocode,
                Request = x.IsRequestNow,
                Direction = x.Direction,
                LineId = x.LineId
            };
        }
    }
}
