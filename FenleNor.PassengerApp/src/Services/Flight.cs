/*
 * Flight arrival details, where IsValid requires the origin country, destination airport and
 * flight number to be non-empty and the arrival date to be today or later.
 */
using System;

namespace FenleNor.PassengerApp.Services
{
    public class Flight
    {

        public string OriginCountry { get; set; }
        public string DestinationAirport { get; set; }
        public string DestinationAirportTerminal { get; set; }
        public DateTime ArrivalDate { get; set; }
        public TimeSpan ArrivalTime { get; set; }
        public string Number { get; set; }

        internal bool IsValid()
        {
            // Only the date parts are compared, so a flight arriving earlier today still passes;
            // ArrivalTime and the terminal are not checked.
            return
                !string.IsNullOrEmpty(OriginCountry) &&
                !string.IsNullOrEmpty(DestinationAirport) &&
                !string.IsNullOrEmpty(Number) &&
                ArrivalDate.Date >= DateTime.Now.Date;
        }
    }
}
