/*
 * Prepares departures for the time-picking list. BusStopDepartureItemViewModel.Convert copies an
 * API departure and adds its origin, destination and the stops passed between them, taken from the
 * service's matching journey pattern. SelectDepartureTimeModel wraps the result and derives seat
 * availability from its booking options.
 */
using Dralenix.App.ViewModels;
using System;
using System.Collections.Generic;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.Services.Models.Api.Request;

using Dralenix.App.ViewModels.Travel;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2.Request;

namespace FenleNor.PassengerApp.ViewModels
{
	public class SelectDepartureTimeModel : BaseViewModelExtendable
	{
		/// <summary>
		/// SeatsRemaining is Capacity minus Bookings. For example, capacity 16 with 12 bookings
		/// gives 4, which is flagged for display because only 1 to 5 remaining seats are shown. An
		/// overbooked departure goes negative. With no BookingOptions the value stays 0, which the
		/// selection command treats as no seats left.
		/// </summary>
		public SelectDepartureTimeModel(BusStopDepartureItemViewModel x)
		{
			DepartureInfo = x;
			DepartureTime = DepartureInfo.DepartureTime;
			ArrivalTime = DepartureInfo.ArrivalTime;

			if (x.BookingOptions != null)
			{
                int bookingOptionsRemainder = x.BookingOptions.Capacity - x.BookingOptions.Bookings;
                if (bookingOptionsRemainder <= 5 && bookingOptionsRemainder > 0) {
                    this.ShowSeatsRemaining = true;
                }
                this.SeatsRemaining = bookingOptionsRemainder;
            }
		}


		public BusStopDepartureItemViewModel DepartureInfo { get; set; }

		public DateTime DepartureTime { get; set; }
		public DateTime ArrivalTime { get; set; }
		public bool ShowSeatsRemaining { get; set; }
		public int SeatsRemaining { get; set; }
	}

	public class BusStopDepartureItemViewModel : BusStopDepartureItemModel
	{
		public BusStopViewModel Origin { get; set; }
		public BusStopViewModel Destination { get; set; }

		public List<JourneyPatternModel> Stops { get; set; }

		internal static BusStopDepartureItemViewModel Convert(BusStopDepartureItemModel x, ServiceBaseItem service, BusStopViewModel pickup, BusStopViewModel dropoff)
		{
			// this is passed to get the journey pattern
			// then pickup and dropoff passed to get the units of the journey between those two points
			// for display

			JourneyPattern journeyPattern = service.JourneyPatterns.Find(j => j.DraleNixRouteRefs.IndexOf(x.JourneyPatternSectionId) >= 0);

			// The journey pattern is the one whose route refs contain this departure's section id.
			// The dropoff search starts at the pickup index, so the dropoff found is the first one
			// at or after the pickup.
			int startIndex = journeyPattern.JourneyPatterns.FindIndex(j => j.AtcoCode == pickup.Atcocode);
			int endIndex = journeyPattern.JourneyPatterns.FindIndex(startIndex, j => j.AtcoCode == dropoff.Atcocode);

			// Stops holds only the stops strictly between pickup and dropoff. For example, with
			// pickup at index 2 and dropoff at 6, GetRange(3, 3) gives indexes 3 to 5; adjacent
			// stops give an empty list. RouteDepartureTime and DepartureTime both take the API
			// DepartureTime, while ScheduledDepartureTime keeps the timetabled one.
			var returnedObj = new BusStopDepartureItemViewModel
			{
				RouteDepartureTime = x.DepartureTime,
				ScheduledDepartureTime = x.ScheduledDepartureTime,

				DepartureTime = x.DepartureTime,
				ArrivalTime = x.ArrivalTime,

				LineId = x.LineId,
				JourneyPatternId = x.JourneyPatternId,
				JourneyPatternSectionId = x.JourneyPatternSectionId,
				LineName = x.LineName,
				Direction = x.Direction,
				Towards = x.Towards,
				ServiceDescription = x.ServiceDescription,
				RealTime = x.RealTime,
				RealTimeStatus = x.RealTimeStatus,
				RealTimeMinutes = x.RealTimeMinutes,
				BookingOptions = x.BookingOptions,

				Stops = journeyPattern.JourneyPatterns.GetRange(startIndex + 1, endIndex - startIndex - 1),

				Origin = pickup,
				Destination = dropoff
			};

			return returnedObj;
		}
	}
}
