using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.ViewModels.Fares;

namespace Dralenix.App.ViewModels.Tickets
{
    /// <summary>
    /// A ticket the user holds, as shown on the my-tickets cards and the home page.
    /// </summary>
    public class TicketPurchasedViewModel : ExtendedBindableObject
    {
        /// <summary>
        /// Tickets bought within this time count as just bought.
        /// </summary>
        public static readonly TimeSpan RecentPeriod = TimeSpan.FromMinutes(10);

        /// <summary>
        /// The trips shown before the list is cut short.
        /// </summary>
        public const int DefaultTripsTruncatedLimit = 3;

        /// <summary>
        /// The height of one trip row of ActivatedBookedTickets.
        /// </summary>
        const int TripRowHeight = 60;

        public TicketPurchasedViewModel()
        {
        }

        /// <summary>
        /// Copies a ticket; canGift allows gifting it to a friend while it is unused.
        /// </summary>
        public TicketPurchasedViewModel(DetailModel item, bool canGift = false)
        {
            Id = item.Id;
            TicketCode = item.TicketCode;
            FareId = item.FareId;
            TripId = item.TripId;
            Name = !string.IsNullOrEmpty(item.Name) ? item.Name : item.TicketName;
            Content = item.TicketDescription;
            Image = item.TicketImage;
            Price = item.Price;
            Colour = item.TicketColour;
            Colour2 = item.TicketColour2;
            Status = item.Status;
            PurchasedDate = item.PurchasedDate;
            Activated = item.Activated;
            ActivatedDate = item.ActivatedDate;
            ExpiryDate = item.ExpiryDate;
            ActivationAfterDate = item.ActivationAfterDate;
            ActivationsRemaining = item.ActivationsRemaining;
            TotalActivations = item.TotalActivations;
            IsMultiTrip = item.IsMultiTrip;
            DateCanActivateState = Enum.TryParse(item.DateCanActivateState, true, out DateCanActivateState state)
                ? state
                : (ActivationAfterDate > DateTime.Now ? DateCanActivateState.PaidNotInDate : DateCanActivateState.OK);

            // Only unused tickets can be gifted.
            CanGift = canGift && !Activated && (Status == TicketStatus.Inactive || Status == TicketStatus.Valid);

            Trips = new ObservableCollection<PaymentOrderDetailTripViewModel>((item.Trips ?? new System.Collections.Generic.List<DetailTripModel>())
                .OrderByDescending(x => x.ActivationDate)
                .Select(x => new PaymentOrderDetailTripViewModel(this, x.TripId, x.ActivationDate, x.ExpiryDate)));
        }

        #region Data Context

        private bool _TruncateTrips = true;

        public int Id { get; set; }
        public string TicketCode { get; set; }
        public int FareId { get; set; }

        /// <summary>
        /// The trip this entry stands for, when it is one trip of a multi-trip ticket.
        /// </summary>
        public int? TripId { get; set; }

        public string Name { get; set; }
        public string Content { get; set; }
        public string Image { get; set; }
        public decimal Price { get; set; }
        public string Colour { get; set; }
        public string Colour2 { get; set; }
        public TicketStatus Status { get; set; }
        public DateTime PurchasedDate { get; set; }
        public bool Activated { get; set; }
        public DateTime? ActivatedDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime? ActivationAfterDate { get; set; }
        public int ActivationsRemaining { get; set; }
        public int TotalActivations { get; set; }
        public bool IsMultiTrip { get; set; }
        public DateCanActivateState DateCanActivateState { get; set; }
        public bool CanGift { get; set; }

        public bool HasActivationsRemaining => ActivationsRemaining > 0;

        /// <summary>
        /// True for a ticket bought within RecentPeriod.
        /// </summary>
        public bool IsRecent => DateTime.Now - PurchasedDate < RecentPeriod;

        /// <summary>
        /// The ticket's trips, newest first.
        /// </summary>
        public ObservableCollection<PaymentOrderDetailTripViewModel> Trips { get; set; } = new ObservableCollection<PaymentOrderDetailTripViewModel>();

        public int TripsTruncatedLimit => DefaultTripsTruncatedLimit;

        /// <summary>
        /// The toggle shows when there are more trips than the limit.
        /// </summary>
        public bool ShowTruncateTripsToggle => Trips.Count > TripsTruncatedLimit;

        /// <summary>
        /// True while only the first TripsTruncatedLimit trips show.
        /// </summary>
        public bool TruncateTrips
        {
            get => _TruncateTrips;
            set
            {
                _TruncateTrips = value;
                RaisePropertyChanged(() => TruncateTrips);
                RaisePropertyChanged(() => TripsTruncated);
                RaisePropertyChanged(() => TruncateTripsHeight);
            }
        }

        /// <summary>
        /// The trips shown: all of them, or the first TripsTruncatedLimit while truncated.
        /// </summary>
        public ObservableCollection<PaymentOrderDetailTripViewModel> TripsTruncated =>
            TruncateTrips ? new ObservableCollection<PaymentOrderDetailTripViewModel>(Trips.Take(TripsTruncatedLimit)) : Trips;

        /// <summary>
        /// The height of the trips list for the trips shown.
        /// </summary>
        public double TruncateTripsHeight => TripsTruncated.Count * TripRowHeight;

        #endregion Data Context
    }
}
