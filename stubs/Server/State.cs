// Stands in for the company's back-end database: the seed read from seed.json and the in-memory state built on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FenleNor.Server
{
    public sealed class Seed
    {
        public OperatorInfo Operator;
        public BookingConfig BookingConfig;
        public TermsInfo Terms;
        public List<UserRec> Users = new();
        public List<Region> Regions = new();
        public List<Stop> Stops = new();
        public List<Service> Services = new();
        public List<VehicleRec> Vehicles = new();
        public List<Product> Products = new();
        public List<Tag> Tags = new();
        public List<Group> Groups = new();
        public List<Promo> PromoCodes = new();
        public List<DocGroup> Documents = new();
        public List<HelpTopic> HelpTopics = new();
        public List<TweetSeed> Tweets = new();
        public List<ServiceUpdate> ServiceUpdates = new();
        public List<RailRun> RailTimetables = new();
        public List<Place> Places = new();
        public List<NoteSeed> Notifications = new();
        public List<OwnedSeed> OwnedTickets = new();
        public List<FriendSeed> Friends = new();
    }

    public sealed class OperatorInfo { public string Name, Url, Colour, TextColour; }
    public sealed class BookingConfig { public bool EnforceTicket, TicketsDuringFlow, AllowMultiplePassengers; }
    public sealed class TermsInfo { public DateTime Date; public string Url; }

    public sealed class UserRec
    {
        public string Id, Email, Password, FirstName, LastName, Phone, Image, PushToken;
        public DateTime? DateOfBirth, TermsDate;
        public int? DestinationId;
        public object ExtraDetails;
        public byte[] Photo;
    }

    public sealed class Region
    {
        public int Id;
        public string Name, DisplayName, Country, Image, ImageInverse, ImageMasthead, TwitterHandle, Type, Pin;
        public List<Rail> RailStations = new();
        public List<Destination> Destinations = new();
        public List<RunBy> RunBy = new();
    }

    public sealed class Rail { public string Id, Name; public Loc Location; }
    public sealed class Loc { public string Latitude, Longitude; }
    public sealed class RunBy { public string Name, Image; }
    public sealed class Destination { public int Id; public string Name, Description, Image, Address, Postcode, Town, PhoneNumber; }

    public sealed class Stop
    {
        public string AtcoCode, Name, Locality, Indicator, Bearing, Latitude, Longitude;
        public double Lat => Geo.Num(Latitude);
        public double Lng => Geo.Num(Longitude);
    }

    public sealed class Service
    {
        public int Id, RegionId, LineId, LiveOperatorServiceLineId;
        public string Name, VehicleMonitoringCode, Destination, OperationalDescription, TimetablePdf, TimetableUrl, Colour;
        public bool WeekdaysOnly;
        /// <summary>The operator running the service, when it is not the seed's operator.</summary>
        public OperatorInfo Operator;
        public BookingOpts BookingOptions = new();
        public List<Pattern> JourneyPatterns = new();

        public bool RunsOn(DateTime date) => !WeekdaysOnly || (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday);
    }

    public sealed class BookingOpts { public bool CanBook, Request; public int HoursBeforeBookingAdvance, HoursCanBookInAdvance, Capacity; }

    public sealed class Pattern
    {
        public string Direction;
        public List<string> Stops = new();
        public List<int> Minutes = new();
        public List<int> DraleNixRouteRefs = new();
        public List<double[]> Waypoints;
        public Runs Runs;

        public int JourneyPatternId => DraleNixRouteRefs[0];
        public int SectionId => DraleNixRouteRefs[DraleNixRouteRefs.Count - 1];
        public int Duration => Minutes[Minutes.Count - 1];

        /// <summary>Start times of the journeys on the given day (local time).</summary>
        public IEnumerable<DateTime> Starts(DateTime day)
        {
            for (int t = Clock(Runs.From); t <= Clock(Runs.To); t += Runs.Every)
            {
                yield return day.Date.AddMinutes(t);
            }
        }

        public static int Clock(string hhmm) => int.Parse(hhmm.Substring(0, 2)) * 60 + int.Parse(hhmm.Substring(3, 2));
    }

    public sealed class Runs { public string From, To; public int Every; }

    public sealed class VehicleRec
    {
        public string Ref, Name, Size, Occupancy;
        public int ServiceId, Offset, LateMinutes, CleanedHoursAgo;
        public bool InService = true, HasWifi, HasUSBChargingPort, HasAudioAnnouncements, WheelchairRamp;
    }

    public sealed class Product
    {
        public int Id;
        public string Name, Content, Terms, Image, Colour, ColourSecondary, Category;
        public decimal Price;
        public List<int> RegionIds = new();
        public List<string> Tags = new();
        public List<Fare> Fares = new();
        public int? GroupId, MaximumAvailable;
        public int ValidMinutes = 1440, ValidDays = 30, Activations = 1;
        public bool SoldOut;
        public DateTime? StartDate, EndDate;
    }

    public sealed class Fare { public int Id; public string Name, Type; public decimal Price; public int? MaximumPassengers, MaximumAvailable; }
    public sealed class Tag { public string Id, Name; }

    public sealed class Group
    {
        public int Id, RegionId;
        public string Name, Description, Image, Icon, Address, JoinCode;
        public bool JoinByRequest;
    }

    public sealed class Promo { public string Code, Message; public decimal Percent, AmountOff; public List<int> ProductIds; }
    public sealed class DocGroup { public string Title, SubTitle, Name, Description; public List<Doc> Documents = new(); }
    public sealed class Doc { public string Name, Description, Url; }
    public sealed class HelpTopic { public string Code, Team, Reply; }
    public sealed class TweetSeed { public string Handle, Name, Username, Content, Image, Url; public int MinutesAgo; }
    public sealed class ServiceUpdate { public string Region, Title, SubTitle, Description; public List<string> AffectedServices = new(); public int HoursAgo; }
    public sealed class RailRun { public string Station, Origin, Destination, Via, Platform, From, To; public int Every, Dwell, Late; public bool Terminates, Starts; }
    public sealed class Place { public string Id, Name, Address; public double Lat, Lng; }
    public sealed class NoteSeed { public string UserId, Type, Event, Subject, Message, LineName, StopName, FirstName; public int HoursAgo, FareId; public ServiceUpdate ServiceUpdate; }
    public sealed class OwnedSeed { public string UserId, Code, Status; public int FareId, ProductId; }
    public sealed class FriendSeed { public string UserId, FriendUserId; }

    // ---- runtime records ----

    public sealed class Token { public string UserId; public DateTime Expires; }
    public sealed class CartLine { public int Id, ProductId, Quantity; }

    public sealed class Cart
    {
        public List<CartLine> Lines = new();
        public string Promo, Warning;
    }

    public sealed class Owned
    {
        public int Id, ProductId, FareId, OrderId, ActivationsUsed;
        public string Code, UserId, Status = "Valid";
        public decimal Price;
        public DateTime PurchasedDate, ExpiryDate;
        public DateTime? ActivationAfterDate;
        public List<Trip> Trips = new();
        public Trip Current => Trips.LastOrDefault();
    }

    public sealed class Trip { public int TripId; public DateTime Activated, Expiry; }

    public sealed class Order
    {
        public int Id;
        public string UserId, Source;
        public DateTime Date;
        public decimal Total;
        public List<int> TicketIds = new();
    }

    public sealed class Booking
    {
        public int Id, ServiceId, PatternIndex, Passengers;
        public string UserId, Pickup, Dropoff, Direction, Status = "CONFIRMED", BookingType = "Scheduled", VehicleRef;
        public DateTime PickupTime, DropoffTime, JourneyStart;
        public List<int> Tickets = new(), Fares = new();
    }

    public sealed class Note
    {
        public string UserId, Type, Event, Subject, Message, LineName, StopName, FirstName;
        public DateTime Date;
        public int? BookingId, FareId;
        public ServiceUpdate ServiceUpdate;
    }

    public sealed class Payment { public string Ref, UserId; public bool Paid; public int? OrderId; public decimal Amount; }
    public sealed class FriendLink { public int Id; public string UserId, FriendUserId; }
    public sealed class Sub { public string UserId, Key, Action; }
    public sealed class PickupRequest { public int Id; public string UserId, Origin, Destination, Time, DepartArrival; public DateTime Date, Made; }

    /// <summary>The whole state of one server instance; every route locks <see cref="Gate"/>.</summary>
    public sealed class Store
    {
        public readonly object Gate = new();
        public readonly Seed Seed;
        public readonly Random Rng = new();
        public readonly DateTime Loaded = DateTime.Now;
        public readonly Dictionary<string, UserRec> Users = new();
        public readonly Dictionary<string, string> SmsCodes = new();
        public readonly Dictionary<string, Token> Access = new(), Refresh = new();
        public readonly Dictionary<string, string> Resets = new();
        public readonly Dictionary<string, Cart> Carts = new();
        public readonly List<Owned> Tickets = new();
        public readonly List<Order> Orders = new();
        public readonly List<Booking> Bookings = new();
        public readonly List<Note> Notes = new();
        public readonly Dictionary<string, Payment> Payments = new();
        public readonly List<FriendLink> Friends = new();
        public readonly List<Sub> Subs = new();
        public readonly List<PickupRequest> PickupRequests = new();
        public readonly Dictionary<(string, int), string> Memberships = new();
        public int NextId = 1000;

        public Store(Seed seed)
        {
            Seed = seed;
            foreach (var u in seed.Users)
            {
                Users[u.Id] = u;
            }
            foreach (var f in seed.Friends)
            {
                Friends.Add(new FriendLink { Id = ++NextId, UserId = f.UserId, FriendUserId = f.FriendUserId });
            }
            foreach (var n in seed.Notifications)
            {
                Notes.Add(new Note
                {
                    UserId = n.UserId, Type = n.Type, Event = n.Event, Subject = n.Subject, Message = n.Message, LineName = n.LineName,
                    StopName = n.StopName, FirstName = n.FirstName, FareId = n.FareId == 0 ? null : n.FareId, ServiceUpdate = n.ServiceUpdate, Date = Loaded.AddHours(-n.HoursAgo)
                });
            }
            foreach (var t in seed.OwnedTickets)
            {
                var o = NewTicket(t.UserId, Product(t.ProductId), t.FareId, 0, t.Code);
                o.Status = t.Status ?? "Valid";
            }
        }

        public int Id() => ++NextId;
        public Product Product(int id) => Seed.Products.FirstOrDefault(p => p.Id == id);
        public Region Region(int id) => Seed.Regions.FirstOrDefault(r => r.Id == id);
        public Region RegionByName(string name) => Seed.Regions.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public Stop Stop(string atco) => Seed.Stops.FirstOrDefault(s => string.Equals(s.AtcoCode, atco, StringComparison.OrdinalIgnoreCase));
        public Service ServiceByLine(int lineId) => Seed.Services.FirstOrDefault(s => s.LineId == lineId);
        public Cart Cart(string userId) => Carts.TryGetValue(userId, out var c) ? c : Carts[userId] = new Cart();
        public UserRec UserByEmail(string email) => Users.Values.FirstOrDefault(u => !string.IsNullOrEmpty(email) && string.Equals(u.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>Finds the product and fare a cart id names: a fare id, else a fare-less product id.</summary>
        public (Product, Fare) Item(int id)
        {
            foreach (var p in Seed.Products)
            {
                var f = p.Fares.FirstOrDefault(x => x.Id == id);
                if (f != null)
                {
                    return (p, f);
                }
            }
            var fareless = Seed.Products.FirstOrDefault(p => p.Id == id && p.Fares.Count == 0);
            return (fareless, null);
        }

        public Owned NewTicket(string userId, Product p, int fareId, int orderId, string code = null)
        {
            var fare = p.Fares.FirstOrDefault(f => f.Id == fareId);
            var t = new Owned
            {
                Id = Id(), Code = code ?? NewCode(), UserId = userId, ProductId = p.Id, FareId = fare?.Id ?? p.Id, OrderId = orderId,
                Price = fare?.Price ?? p.Price, PurchasedDate = DateTime.Now, ExpiryDate = DateTime.Now.AddDays(p.ValidDays),
                ActivationAfterDate = p.StartDate > DateTime.Now ? p.StartDate : null
            };
            Tickets.Add(t);
            return t;
        }

        public string NewCode()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            return new string(Enumerable.Range(0, 10).Select(_ => chars[Rng.Next(chars.Length)]).ToArray());
        }

        /// <summary>Brings a ticket's status up to date with the clock: a lapsed trip or validity ends it.</summary>
        public Owned Age(Owned t)
        {
            var p = Product(t.ProductId);
            if (t.Status == "Activated" && t.Current != null && t.Current.Expiry < DateTime.Now)
            {
                t.Status = t.ActivationsUsed < p.Activations && t.PurchasedDate.AddDays(p.ValidDays) > DateTime.Now ? "Valid" : "Finished";
                if (t.Status == "Valid")
                {
                    t.ExpiryDate = t.PurchasedDate.AddDays(p.ValidDays);
                }
            }
            else if (t.Status == "Valid" && t.ExpiryDate < DateTime.Now)
            {
                t.Status = "Finished";
            }
            return t;
        }
    }

    public static class Geo
    {
        public static double Num(string s) => double.Parse((s ?? "0").Trim().Replace(',', '.'), CultureInfo.InvariantCulture);
        public static string Str(double d) => d.ToString("0.######", CultureInfo.InvariantCulture);

        /// <summary>Great-circle distance in metres.</summary>
        public static double Metres(double lat1, double lng1, double lat2, double lng2)
        {
            double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLng = (lng2 - lng1) * r;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public static double Bearing(double lat1, double lng1, double lat2, double lng2)
        {
            double r = Math.PI / 180, y = Math.Sin((lng2 - lng1) * r) * Math.Cos(lat2 * r);
            double x = Math.Cos(lat1 * r) * Math.Sin(lat2 * r) - Math.Sin(lat1 * r) * Math.Cos(lat2 * r) * Math.Cos((lng2 - lng1) * r);
            return (Math.Atan2(y, x) / r + 360) % 360;
        }
    }
}
