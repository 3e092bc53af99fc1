/*
 * Holds one booking leg (stops, times, direction, service, passenger count, owned tickets and
 * chosen fares) and turns it into the API booking request. It also works out whether the tickets
 * and fares cover every passenger. PassengersCoveredBytickets feeds both coverage checks, and
 * SetPassengerCounts stores all three results in PassengerCounts for binding. That snapshot is not
 * refreshed on its own, so it must be recomputed after the lists or Passengers change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Travel;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2.Request;

using Humanizer;

namespace FenleNor.PassengerApp.ViewModels
{
	public class BookingSummaryModel : BaseViewModelExtendable
	{
		#region PROPERTIES

		/// <summary>
		/// Both lists start empty so the coverage sums work before any ticket or fare is chosen.
		/// </summary>
		public BookingSummaryModel()
		{
			Tickets = new List<TicketFareGroup>();
			MyTickets = new List<MyTicket>();
		}

		public bool IsRequestNow { get; set; }
		public BusStopViewModel Start { get; set; }
		public BusStopViewModel End { get; set; }
		public DateTime DepartureTime { get; set; }
		public DateTime ArrivalTime { get; set; }
		public string Direction { get; set; }
		public int LineId { get; set; }
		public int Passengers { get; set; }
		public ServiceBaseItem Service { get; set; }
		public List<MyTicket> MyTickets { get; set; }
		public List<TicketFareGroup> Tickets { get; set; }


		/// <summary>
		/// Backing store for PassengerCounts; assigning it directly skips the change notification
		/// the PassengerCounts setter raises.
		/// </summary>
		public PassengerCounts _PassengerCounts { get; set; }
		public PassengerCounts PassengerCounts
		{
			get
			{
				return _PassengerCounts;
			}

			set
			{
				_PassengerCounts = value;
				RaisePropertyChanged(() => PassengerCounts);
			}
		}

		#endregion

		#region METHODS

		/// <summary>
		/// LineId is read from Service rather than from this model's LineId property. Start, End
		/// and Service must be set; a null ticket or fare list gives a null list in the request.
		/// </summary>
		public static Dralenix.App.Services.Models.ApiV2.Request.BookingInputModel Convert(BookingSummaryModel x)
		{
			var booking = new Dralenix.App.Services.Models.ApiV2.Request.BookingInputModel
			{
				Date = x.DepartureTime,
				PickupAtcocode = x.Start.Atcocode,
				DropoffAtcocode = x.End.Atcocode,
				Request = x.IsRequestNow,
				Direction = x.Direction,
				LineId = x.Service.LineId,
				Passengers = x.Passengers,
				Tickets = x.MyTickets?.Select(t => t.Details.Id).ToList(),
				Fares = x.Tickets?.Select(t => t.Fare.Id).ToList()
			};

			return booking;
		}

		public int PassengersCoveredBytickets()
		{
			int myTickets = MyTickets.Sum(x => x.Details.MaximumPassengers);
			// A fare with no MaximumPassengers counts as one passenger. For example, two owned
			// tickets for 2 each plus one such fare cover 2 + 2 + 1 = 5.
			int selectFarquameNo = Tickets.Sum(x => x.Fare.MaximumPassengers ?? 1);

			return myTickets + selectFarquameNo;
		}

		public bool AllPassengersHaveTicket()
        {
			return PassengersCoveredBytickets() >= Passengers;
		}

		/// <summary>
		/// Unlike AllPassengersHaveTicket, spare capacity fails this check: 5 covered for 4
		/// passengers is false here but true there.
		/// </summary>
		public bool AllPassengersHaveExactTicket()
		{
			return PassengersCoveredBytickets() == Passengers;
		}

		public void SetPassengerCounts()
        {
			// Builds a new snapshot each call, so binding sees a property change even if the
			// numbers are unchanged.
			PassengerCounts = new PassengerCounts
			{
				PassengersCoveredBytickets = this.PassengersCoveredBytickets(),
				AllPassengersHaveTicket = this.AllPassengersHaveTicket(),
				AllPassengersHaveExactTicket = this.AllPassengersHaveExactTicket()
			};
		}

		#endregion
	}

	/// <summary>
	/// Plain holder for the three results computed by BookingSummaryModel.SetPassengerCounts.
	/// </summary>
	public class PassengerCounts
    {
		public int PassengersCoveredBytickets { get; set; }
		public bool AllPassengersHaveTicket { get; set; }
		public bool AllPassengersHaveExactTicket { get; set; }
	}
}
