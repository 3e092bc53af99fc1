using System;

namespace Dralenix.App.ViewModels.Tickets
{
    /// <summary>
    /// One trip (activation) of a multi-trip ticket.
    /// </summary>
    public class PaymentOrderDetailTripViewModel : ExtendedBindableObject
    {
        public PaymentOrderDetailTripViewModel(TicketPurchasedViewModel ticket, int tripId, DateTime activationDate, DateTime expiryDate)
        {
            Ticket = ticket;
            TripId = tripId;
            ActivationDate = activationDate;
            ExpiryDate = expiryDate;
        }

        #region Data Context

        public int TripId { get; }

        /// <summary>
        /// The ticket the trip belongs to.
        /// </summary>
        public TicketPurchasedViewModel Ticket { get; }

        public DateTime ActivationDate { get; }
        public DateTime ExpiryDate { get; }

        /// <summary>
        /// How long the trip is valid for.
        /// </summary>
        public TimeSpan ActivationDuration => ExpiryDate - ActivationDate;

        /// <summary>
        /// The duration is shown for trips that run past the day they started.
        /// </summary>
        public bool ShouldShowDuration => ExpiryDate.Date != ActivationDate.Date;

        /// <summary>
        /// True while the trip is valid.
        /// </summary>
        public bool IsActive => ActivationDate <= DateTime.Now && DateTime.Now < ExpiryDate;

        #endregion Data Context
    }
}
