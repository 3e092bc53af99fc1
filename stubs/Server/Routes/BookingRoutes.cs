// Stands in for the company's demand-responsive booking service: bookable times, seat counts and bookings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleNor.Server
{
    /// <summary>
    /// Seats are counted per journey. A journey is identified by service, pattern index and the
    /// time it starts at its first stop, and Booked sums the passengers of every booking on it that
    /// is not cancelled.
    /// </summary>
    static class BookingRoutes
    {
        public sealed class BookingIn
        {
            public DateTime Date;
            public string PickupAtcocode, DropoffAtcocode, Direction;
            public bool Request;
            public int LineId, Passengers;
            public List<int> Tickets, Fares;
        }

        public sealed class BookingsIn { public List<BookingIn> Bookings = new(); }

        public static void Map(StandInServer s)
        {
            s.Map("GET", "/api/v2/bookings/config", true, x => x.S.Seed.BookingConfig);

            s.Map("GET", "/api/v2/lines/{lineId}/booking-times", true, x =>
            {
                // An unknown line gives 404 here but 400 in the booking checks below; a missing
                // date means today.
                var v = x.S.ServiceByLine(x.RouteInt("lineId")) ?? throw new ApiError(404, "No such line");
                var day = (x.QueryDate("date") ?? DateTime.Today).Date;
                // Departures found for the pickup and dropoff that day are kept to this service,
                // earliest first. Each gets the capacity and the seats booked on the whole
                // journey, so passengers boarding at other stops count too.
                var items = NetworkRoutes.Departures(x.S, x.Query("pickup"), day, x.Query("dropoff")).Where(d => d.Service == v).OrderBy(d => d.DepartureTime).ToList();
                foreach (var d in items)
                {
                    d.BookingOptions = new { capacity = v.BookingOptions.Capacity, bookings = Booked(x.S, v, d.PatternIndex, d.RouteDepartureTime) };
                }
                return new { items };
            });

            s.Map("POST", "/api/v2/bookings/tickets", true, x =>
            {
                // Each leg gets its own ticket list. The first is answered as outbound and the
                // second as inbound, and a missing leg comes back null.
                var legs = (x.Bind<BookingsIn>()?.Bookings ?? new()).Select(b => Tickets(x, b)).ToList();
                return new { outbound = legs.ElementAtOrDefault(0), inbound = legs.ElementAtOrDefault(1) };
            });

            s.Map("POST", "/api/v2/bookings", true, x =>
            {
                var input = x.Bind<BookingsIn>()?.Bookings ?? new();
                if (input.Count == 0)
                {
                    throw new ApiError(400, "No journey to book");
                }
                // ToList runs Check on every leg before anything is stored, so one bad leg rejects
                // the whole request with nothing booked. Each stored leg's fares then go into the
                // user's cart once each.
                var made = input.Select(b => Check(x, b)).ToList();
                foreach (var b in made)
                {
                    x.S.Bookings.Add(b);
                    foreach (var fare in b.Fares)
                    {
                        ShopRoutes.AddToCart(x, fare, 1);
                    }
                    Notify(x, b, "Created", "Booking confirmed");
                    x.Log($"Booking {b.Id}: {b.Passengers} on {x.S.Seed.Services.First(v => v.Id == b.ServiceId).Name} {b.PickupTime:ddd dd MMM HH:mm} {b.Pickup} -> {b.Dropoff}");
                }
                return new { objects = made.Select(b => BookingOut(x.S, b)) };
            });

            s.Map("GET", "/api/v2/bookings", true, x =>
            {
                // A regionId of 0, or none, lists the user's bookings in every region. Cancelled
                // ones are included, earliest pickup first.
                var regionId = x.QueryInt("regionId", 0);
                return x.S.Bookings.Where(b => b.UserId == x.User.Id && (regionId == 0 || x.S.Seed.Services.First(v => v.Id == b.ServiceId).RegionId == regionId))
                    .OrderBy(b => b.PickupTime).Select(b => BookingOut(x.S, b));
            });

            s.Map("DELETE", "/api/v2/bookings/{id}", true, x =>
            {
                // Only the caller's own bookings are found, so another user's id gives 404.
                var b = x.S.Bookings.FirstOrDefault(b => b.Id == x.RouteInt("id") && b.UserId == x.User.Id) ?? throw new ApiError(404, "No such booking");
                if (b.Status == "CANCELLED")
                {
                    throw new ApiError(400, "This booking is already cancelled");
                }
                if (b.PickupTime < DateTime.Now)
                {
                    throw new ApiError(400, "This journey has already started");
                }
                // A cancelled booking stays in the store. Booked skips it, so its seats become
                // free again.
                b.Status = "CANCELLED";
                Notify(x, b, "Cancelled", "Booking cancelled");
                return null;
            });

            s.Map("POST", "/api/v2/pickup-requests", true, x =>
            {
                // The date is read with the invariant culture and falls back to today; time,
                // origin and destination are kept as the strings sent.
                var r = new PickupRequest
                {
                    Id = x.S.Id(), UserId = x.User.Id, Origin = x.BodyString("origin"), Destination = x.BodyString("destination"), Time = x.BodyString("time"),
                    DepartArrival = x.BodyString("departArrival"), Date = DateTime.TryParse(x.BodyString("date"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d.Date : DateTime.Today, Made = DateTime.Now,
                };
                x.S.PickupRequests.Add(r);
                x.Log($"Pick-up request {r.Id} from {r.UserId}: {r.Origin} -> {r.Destination} {r.Date:yyyy-MM-dd} {r.Time} ({r.DepartArrival})");
                return true;
            });
        }

        /// <summary>Seats taken on one journey (the journey starting at <paramref name="start"/>).</summary>
        static int Booked(Store s, Service v, int pattern, DateTime start) =>
            s.Bookings.Where(b => b.ServiceId == v.Id && b.PatternIndex == pattern && b.JourneyStart == start && b.Status != "CANCELLED").Sum(b => b.Passengers);

        /// <summary>Checks one leg against the timetable, the booking window and the seats left; answers 400 with the reason.</summary>
        static Booking Check(Ctx x, BookingIn b)
        {
            // Builds the booking without storing it; the caller adds it only after every leg has
            // passed. Zero or negative passenger counts become one, and VehicleRef is the first
            // in-service vehicle of the service, or null.
            var v = x.S.ServiceByLine(b.LineId) ?? throw new ApiError(400, "No such line");
            if (!v.BookingOptions.CanBook)
            {
                throw new ApiError(400, $"{v.Name} cannot be booked");
            }
            var passengers = Math.Max(1, b.Passengers);
            var booking = new Booking
            {
                Id = x.S.Id(), UserId = x.User.Id, ServiceId = v.Id, Pickup = b.PickupAtcocode, Dropoff = b.DropoffAtcocode, Direction = b.Direction ?? "Outbound",
                Passengers = passengers, Tickets = b.Tickets ?? new(), Fares = b.Fares ?? new(),
                VehicleRef = x.S.Seed.Vehicles.FirstOrDefault(ve => ve.ServiceId == v.Id && ve.InService)?.Ref,
            };
            // A UTC date from the client is turned into local time before it is compared with
            // departure times.
            var when = b.Date.Kind == DateTimeKind.Utc ? b.Date.ToLocalTime() : b.Date;
            // The departure nearest in time wins, whether earlier or later: asking for 09:58 with
            // departures at 09:45 and 10:00 picks 10:00, which is 2 minutes off against 13.
            var dep = NetworkRoutes.Departures(x.S, b.PickupAtcocode, when.Date, b.DropoffAtcocode).Where(d => d.Service == v)
                .OrderBy(d => Math.Abs((d.DepartureTime - when).TotalMinutes)).FirstOrDefault();
            if (dep == null)
            {
                throw new ApiError(400, $"{v.Name} does not run from {x.S.Stop(b.PickupAtcocode)?.Name ?? b.PickupAtcocode} to {x.S.Stop(b.DropoffAtcocode)?.Name ?? b.DropoffAtcocode} that day");
            }
            // A pick-up request keeps the asked time and borrows the nearest departure's travel
            // time: a 10:00 to 10:25 departure, asked for at 10:10, gives 10:10 to 10:35. Its
            // JourneyStart is the asked time, and the seat and booking-window checks are not made.
            if (b.Request)
            {
                if (!v.BookingOptions.Request)
                {
                    throw new ApiError(400, $"{v.Name} does not take pick-up requests");
                }
                booking.BookingType = "PickupRequest";
                booking.PickupTime = when;
                booking.DropoffTime = when.AddMinutes((dep.ArrivalTime - dep.DepartureTime).TotalMinutes);
                booking.JourneyStart = when;
                booking.PatternIndex = dep.PatternIndex;
            }
            else
            {
                // A timetabled booking must be within a minute of a real departure.
                if (Math.Abs((dep.DepartureTime - when).TotalMinutes) >= 1)
                {
                    throw new ApiError(400, $"There is no {v.Name} departure at {when:HH:mm}");
                }
                // With HoursBeforeBookingAdvance at 2, an 11:00 departure can be booked only until
                // 09:00.
                if (dep.DepartureTime < DateTime.Now.AddHours(v.BookingOptions.HoursBeforeBookingAdvance))
                {
                    throw new ApiError(400, $"Bookings for {v.Name} close {v.BookingOptions.HoursBeforeBookingAdvance} hours before departure");
                }
                // A HoursCanBookInAdvance of 0 means no upper limit. The message states the limit
                // in days, so 168 hours reads as 7 days.
                if (v.BookingOptions.HoursCanBookInAdvance > 0 && dep.DepartureTime > DateTime.Now.AddHours(v.BookingOptions.HoursCanBookInAdvance))
                {
                    throw new ApiError(400, $"{v.Name} can be booked at most {v.BookingOptions.HoursCanBookInAdvance / 24} days ahead");
                }
                // Capacity 16 with 14 already booked leaves 2. Asking for 3 gives "Only 2 seats
                // left on the 10:00", and 0 or fewer seats left gives the full message.
                var left = v.BookingOptions.Capacity - Booked(x.S, v, dep.PatternIndex, dep.RouteDepartureTime);
                if (passengers > left)
                {
                    throw new ApiError(400, left <= 0 ? $"The {dep.DepartureTime:HH:mm} is full" : $"Only {left} seat{(left == 1 ? "" : "s")} left on the {dep.DepartureTime:HH:mm}");
                }
                booking.PickupTime = dep.DepartureTime;
                booking.DropoffTime = dep.ArrivalTime;
                // JourneyStart and PatternIndex are the keys Booked groups by, so they must hold
                // the journey's start, not the pickup time.
                booking.JourneyStart = dep.RouteDepartureTime;
                booking.PatternIndex = dep.PatternIndex;
            }
            foreach (var id in booking.Tickets)
            {
                // Each chosen ticket must belong to the caller and must not have the status
                // Finished after x.S.Age.
                var t = x.S.Tickets.FirstOrDefault(t => t.Id == id && t.UserId == x.User.Id);
                if (t == null || x.S.Age(t).Status == "Finished")
                {
                    throw new ApiError(400, "One of the chosen tickets cannot be used");
                }
            }
            foreach (var fare in booking.Fares)
            {
                // A fare counts as on sale when x.S.Item gives a non-null first item.
                if (x.S.Item(fare).Item1 == null)
                {
                    throw new ApiError(400, "One of the chosen fares is not on sale");
                }
            }
            return booking;
        }

        /// <summary>For one leg: the user's tickets usable that day, and the products on sale in the service's region.</summary>
        static object Tickets(Ctx x, BookingIn b)
        {
            var v = x.S.ServiceByLine(b.LineId) ?? throw new ApiError(400, "No such line");
            // The caller's tickets that are Valid or Activated, expire on or after the leg's date,
            // and belong to a product sold in the service's region.
            var mine = x.S.Tickets.Where(t => t.UserId == x.User.Id).Select(x.S.Age)
                .Where(t => (t.Status == "Valid" || t.Status == "Activated") && t.ExpiryDate >= b.Date && x.S.Product(t.ProductId).RegionIds.Contains(v.RegionId));
            // Products on sale in that region: outside any group, not sold out and with at least
            // one fare.
            var products = x.S.Seed.Products.Where(p => p.GroupId == null && !p.SoldOut && p.Fares.Count > 0 && p.RegionIds.Contains(v.RegionId));
            return new { myTickets = mine.Select(t => ShopRoutes.TicketItem(x, t)), tickets = products.Select(p => ShopRoutes.ProductOut(x, p)) };
        }

        static void Notify(Ctx x, Booking b, string ev, string subject)
        {
            var v = x.S.Seed.Services.First(s => s.Id == b.ServiceId);
            // The note goes to the booking's owner. A stop that is not found leaves its name null,
            // both in StopName and in the message.
            x.S.Notes.Add(new Note
            {
                UserId = b.UserId, Type = "Booking", Event = ev, Date = DateTime.Now, BookingId = b.Id, LineName = v.Name, StopName = x.S.Stop(b.Pickup)?.Name,
                Subject = subject, Message = $"{v.Name} from {x.S.Stop(b.Pickup)?.Name} at {b.PickupTime:HH:mm} on {b.PickupTime:dddd d MMMM}, {b.Passengers} passenger(s)."
            });
        }

        static object BookingOut(Store s, Booking b)
        {
            var v = s.Seed.Services.First(x => x.Id == b.ServiceId);
            var p = v.JourneyPatterns[b.PatternIndex];
            Dictionary<string, object> Point(string atco, DateTime time)
            {
                // Each point is the stop's output from NetworkRoutes.StopOut for the pattern's
                // direction, with the time added.
                var st = NetworkRoutes.StopOut(s.Stop(atco), p.Direction);
                st["time"] = time;
                return st;
            }
            // service.id carries the live operator line id, while serviceId is the service's own
            // id.
            return new
            {
                id = b.Id, service = new { id = v.LiveOperatorServiceLineId, lineName = v.Name, lineId = v.LineId, serviceId = v.Id },
                pickup = Point(b.Pickup, b.PickupTime), dropoff = Point(b.Dropoff, b.DropoffTime), dateOfDravel = b.PickupTime.Date,
                status = b.Status, direction = b.Direction, passengers = b.Passengers,
                journeyInfo = new { journeyPatternId = p.JourneyPatternId, journeyPatternSectionId = p.SectionId },
                vehicle = new { @ref = b.VehicleRef }, bookingType = b.BookingType,
            };
        }
    }
}
