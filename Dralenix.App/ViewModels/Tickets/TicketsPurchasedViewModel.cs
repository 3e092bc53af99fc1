/*
 * Turns the server's ticket list into grouped lists for two tabs. Each ticket is first tested for
 * expiry, and the remaining tickets are split into just-bought, active and purchased groups, each
 * added with a heading only when it is non-empty. The setters of both group lists refresh their
 * emptiness flags, and the first setter also refreshes a derived list of tickets usable now, which
 * expands multi-trip tickets into one entry per running trip. The static helpers judge state
 * against the current clock, so results can drift as time passes until the lists are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api;
using Dralenix.App.Services.Models.Api.Response;

namespace Dralenix.App.ViewModels.Tickets
{
    /// <summary>
    /// The user's tickets split into the two my-tickets tabs: just bought, active and purchased
    /// tickets in one, used and expired ones in the other.
    /// </summary>
    public class TicketsPurchasedViewModel : BaseViewModelExtendable
    {
        /// <summary>
        /// No tickets yet; both lists are empty.
        /// </summary>
        public TicketsPurchasedViewModel(bool hasGifting)
        {
            // Cached stays null and both lists keep their empty initial collections, so both empty
            // flags are true.
            HasGifting = hasGifting;
        }

        public TicketsPurchasedViewModel(MyTicketModel model, bool hasGifting)
        {
            HasGifting = hasGifting;
            // A null model gives a null Cached and no tickets.
            Cached = model?.Cached;

            // The gifting flag passes to each ticket, which still allows gifting only for unused
            // tickets that are inactive or valid.
            var tickets = (model?.Tickets ?? new List<DetailModel>())
                .Select(x => new TicketPurchasedViewModel(x, hasGifting))
                .ToList();

            // Expiry is decided first, so a ticket that is expired never also appears in the
            // current groups; these are listed newest expiry first.
            var expired = tickets.Where(IsExpired).OrderByDescending(x => x.ExpiryDate).ToList();
            var current = tickets.Except(expired).ToList();

            // Active tickets are left out of the recent group, so a ticket just bought and already
            // activated shows under Active, not twice.
            var recent = current.Where(x => x.IsRecent && !IsActive(x)).OrderByDescending(x => x.PurchasedDate).ToList();
            // Active tickets are listed with the soonest expiry first.
            var active = current.Where(IsActive).OrderBy(x => x.ExpiryDate).ToList();
            // Purchased is everything current that is neither recent nor active, newest purchase
            // first.
            var purchased = current.Except(recent).Except(active).OrderByDescending(x => x.PurchasedDate).ToList();

            var groups = new ObservableCollection<TicketPurchasedGroupedViewModel>();
            if (recent.Any())
                groups.Add(new TicketPurchasedGroupedViewModel(AppResources.PurchasedJustNow, recent));
            if (active.Any())
                groups.Add(new TicketPurchasedGroupedViewModel(AppResources.Active, active));
            if (purchased.Any())
                groups.Add(new TicketPurchasedGroupedViewModel(AppResources.Purchased, purchased));
            // Assigning through the setter raises change for the emptiness flag and the derived
            // right-now list.
            ItemsActiveAndPurchased = groups;

            var expiredGroups = new ObservableCollection<TicketPurchasedGroupedViewModel>();
            if (expired.Any())
                expiredGroups.Add(new TicketPurchasedGroupedViewModel(AppResources.Expired, expired));
            ItemsExpired = expiredGroups;
        }

        #region Data Context

        private ObservableCollection<TicketPurchasedGroupedViewModel> _ItemsActiveAndPurchased = new ObservableCollection<TicketPurchasedGroupedViewModel>();
        private ObservableCollection<TicketPurchasedGroupedViewModel> _ItemsExpired = new ObservableCollection<TicketPurchasedGroupedViewModel>();
        private DateTime? _Cached;

        /// <summary>
        /// Whether tickets can be gifted to friends.
        /// </summary>
        public bool HasGifting { get; }

        public ObservableCollection<TicketPurchasedGroupedViewModel> ItemsActiveAndPurchased
        {
            get => _ItemsActiveAndPurchased;
            set
            {
                _ItemsActiveAndPurchased = value;
                RaisePropertyChanged(() => ItemsActiveAndPurchased);
                RaisePropertyChanged(() => ItemsActiveAndPurchasedEmpty);
                RaisePropertyChanged(() => ItemsActivquameNoAndTripsRightNow);
            }
        }

        /// <summary>
        /// The list is empty when it is null or when every group holds no tickets; groups built
        /// here are never empty, but an assigned list could contain empty groups.
        /// </summary>
        public bool ItemsActiveAndPurchasedEmpty => _ItemsActiveAndPurchased == null || !_ItemsActiveAndPurchased.Any(x => x.Any());

        public ObservableCollection<TicketPurchasedGroupedViewModel> ItemsExpired
        {
            get => _ItemsExpired;
            set
            {
                _ItemsExpired = value;
                RaisePropertyChanged(() => ItemsExpired);
                RaisePropertyChanged(() => ItemsExpiredEmpty);
            }
        }

        public bool ItemsExpiredEmpty => _ItemsExpired == null || !_ItemsExpired.Any(x => x.Any());

        /// <summary>
        /// When the tickets were saved on the device, if they come from that copy.
        /// </summary>
        public DateTime? Cached
        {
            get => _Cached;
            set
            {
                _Cached = value;
                RaisePropertyChanged(() => Cached);
                RaisePropertyChanged(() => IsCache);
            }
        }

        /// <summary>
        /// True when the tickets shown are the saved copy rather than fresh from the server.
        /// </summary>
        public bool IsCache => _Cached != null;

        /// <summary>
        /// The tickets usable right now, for the home page: each active single ticket, and for
        /// multi-trip tickets each trip that is running now (with its TripId).
        /// </summary>
        public ObservableCollection<TicketPurchasedViewModel> ItemsActivquameNoAndTripsRightNow
        {
            get
            {
                var items = new ObservableCollection<TicketPurchasedViewModel>();

                // Only the active-and-purchased tab is scanned; tickets in the expired tab never
                // appear here.
                foreach (var ticket in (_ItemsActiveAndPurchased ?? new ObservableCollection<TicketPurchasedGroupedViewModel>()).SelectMany(x => x))
                {
                    // Trip activity is checked against the current clock on every read, so this
                    // list is rebuilt each time it is read.
                    var tripsNow = ticket.Trips.Where(t => t.IsActive).ToList();

                    if (tripsNow.Any())
                    {
                        foreach (var trip in tripsNow)
                        {
                            // Each running trip becomes a new entry that carries the trip's
                            // TripId, activation and expiry. The copy has empty Trips, CanGift
                            // false, a null ActivationAfterDate and a default
                            // DateCanActivateState.
                            items.Add(new TicketPurchasedViewModel
                            {
                                Id = ticket.Id,
                                TicketCode = ticket.TicketCode,
                                FareId = ticket.FareId,
                                TripId = trip.TripId,
                                Name = ticket.Name,
                                Content = ticket.Content,
                                Image = ticket.Image,
                                Price = ticket.Price,
                                Colour = ticket.Colour,
                                Colour2 = ticket.Colour2,
                                Status = ticket.Status,
                                PurchasedDate = ticket.PurchasedDate,
                                Activated = true,
                                ActivatedDate = trip.ActivationDate,
                                ExpiryDate = trip.ExpiryDate,
                                ActivationsRemaining = ticket.ActivationsRemaining,
                                TotalActivations = ticket.TotalActivations,
                                IsMultiTrip = ticket.IsMultiTrip
                            });
                        }
                    }
                    else if (IsActive(ticket) && !ticket.IsMultiTrip)
                    {
                        // A single ticket with no running trip is added as the same object, not as
                        // a copy. An active multi-trip ticket with no running trip is left out.
                        items.Add(ticket);
                    }
                }

                return items;
            }
        }

        #endregion Data Context

        /// <summary>
        /// Activated (or active) and not yet expired.
        /// </summary>
        static bool IsActive(TicketPurchasedViewModel ticket)
        {
            // Needs one of the two statuses and an expiry strictly in the future; an expiry equal
            // to now is not active.
            return (ticket.Status == TicketStatus.Active || ticket.Status == TicketStatus.Activated) && ticket.ExpiryDate > DateTime.Now;
        }

        /// <summary>
        /// Used up, cancelled or past its expiry date.
        /// </summary>
        static bool IsExpired(TicketPurchasedViewModel ticket)
        {
            // Terminal statuses count as expired whatever their dates, and in-progress statuses
            // never do.
            switch (ticket.Status)
            {
                case TicketStatus.Validated:
                case TicketStatus.Redeemed:
                case TicketStatus.Finished:
                case TicketStatus.Cancelled:
                    return true;
                case TicketStatus.Pending:
                case TicketStatus.Processing:
                case TicketStatus.Requested:
                    return false;
                default:
                    // Other statuses expire once ExpiryDate is past, except a multi-trip ticket
                    // with activations left: with ActivationsRemaining 2 and an old expiry, the
                    // ticket stays current.
                    return ticket.ExpiryDate < DateTime.Now && !(ticket.IsMultiTrip && ticket.HasActivationsRemaining);
            }
        }
    }
}
