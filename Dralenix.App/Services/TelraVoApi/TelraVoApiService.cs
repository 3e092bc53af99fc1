/*
 * Wraps each v2 endpoint in one method that builds a request with the base class's Request and
 * runs it through Send. Any Flurl HTTP failure therefore surfaces as a plain Exception whose
 * message is the response body. When a token argument is given and non-empty, it becomes the
 * Bearer header; otherwise the call goes out without authorization. Values that go into the query
 * are formatted culture-independently with the base class's Query helpers. The constructor also
 * builds the ticketing, cart and payment clients from the same base address, identifier and
 * analytics, so all four send the same headers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.Services.Models.ApiV2.Request;
using Dralenix.App.Services.Models.ApiV2.Response;
using Flurl.Http;

namespace Dralenix.App.Services.TelraVoApi
{
    /// <summary>
    /// The company's v2 API: regions, the network, vehicles, bookings, notifications and the
    /// rider's account extras. Methods return the model or throw an Exception carrying the
    /// server's answer. Calls that need a signed-in rider take the access token; they never
    /// refresh it themselves.
    /// </summary>
    public class TelraVoApiService : TelraVoApiClient
    {
        /// <summary>
        /// Each sub-service is a separate client instance, but it gets the same three arguments as
        /// this one, so changing how this service is built means changing them too.
        /// </summary>
        public TelraVoApiService(string baseUrl, string identifier, Analytics analytics)
            : base(baseUrl, identifier, analytics)
        {
            TicketingService = new TicketingService(baseUrl, identifier, analytics);
            CartService = new CartService(baseUrl, identifier, analytics);
            PaymentService = new PaymentService(baseUrl, identifier, analytics);
        }

        /// <summary>
        /// These three are assigned once in the constructor and never replaced.
        /// </summary>
        public TicketingService TicketingService { get; }
        public CartService CartService { get; }
        public PaymentService PaymentService { get; }

        #region Regions

        public Task<RegionResponseModel> GetRegionsAsync()
        {
            // The call is passed as a lambda so that the request is started inside Send's try
            // block, where a failed request's response can be read and rethrown.
            return Send(() => Request("regions").GetJsonAsync<RegionResponseModel>());
        }

        /// <summary>
        /// Whether the access code opens the region.
        /// </summary>
        public Task<bool> RegionPinAsync(int regionId, string code)
        {
            // The code goes in the JSON body as { code }. The bool that comes back is the server's
            // answer about whether the code opens the region.
            return Send(() => Request($"regions/{regionId}/pin")
                .PostJsonAsync(new { code })
                .ReceiveJson<bool>());
        }

        /// <summary>
        /// Saves where the rider usually travels to.
        /// </summary>
        public Task SetUsersDestination(int destinationId, string token)
        {
            // This is a PUT, so it sets the destination rather than adding one; the id goes in the
            // body.
            return Send(() => Request("me/destination", token)
                .PutJsonAsync(new { destinationId }));
        }

        #endregion

        #region Network

        /// <summary>
        /// The region's services (running on the date, when one is given).
        /// </summary>
        public Task<TelraVoServicesModel> GetServicesForRegionAsync(int regionId, DateTime? date = null, bool? inRegion = null, bool force = false, bool internalUse = false)
        {
            // Flurl leaves out a query parameter whose value is null, so an unset date or inRegion
            // is not sent at all. force and internal are always sent, as "true" or "false".
            return Send(() => Request($"regions/{regionId}/services")
                .SetQueryParam("date", date.HasValue ? Query(date.Value) : null)
                .SetQueryParam("inRegion", inRegion.HasValue ? Query(inRegion.Value) : null)
                .SetQueryParam("force", Query(force))
                .SetQueryParam("internal", Query(internalUse))
                .GetJsonAsync<TelraVoServicesModel>());
        }

        public Task<JourneyPatternsResponseModel> GetJourneyPatternsForRegionAndServiceAsync(int regionId, int serviceId)
        {
            // The path needs both ids; the service id is nested under the region.
            return Send(() => Request($"regions/{regionId}/services/{serviceId}/journey-patterns")
                .GetJsonAsync<JourneyPatternsResponseModel>());
        }

        public Task<TimetableResponseModel> GetTimetableByLineId(int lineId)
        {
            return Send(() => Request($"lines/{lineId}/timetable")
                .GetJsonAsync<TimetableResponseModel>());
        }

        /// <summary>
        /// The stops nearest to a place, nearest first.
        /// </summary>
        public Task<BusStopsNearbyModel> StopsNearbyAsync(string lat, string lng, bool withDepartures = false, int limit = 5)
        {
            // lat and lng are passed on as the caller's strings, so they must already be in the
            // form the server reads.
            return Send(() => Request("stops/nearby")
                .SetQueryParam("lat", lat)
                .SetQueryParam("lng", lng)
                .SetQueryParam("limit", limit)
                .SetQueryParam("departures", withDepartures)
                .GetJsonAsync<BusStopsNearbyModel>());
        }

        /// <summary>
        /// The stop and its next departures.
        /// </summary>
        public Task<BusStopDepartureModel> DeparturesAsync(string atcocode)
        {
            // The stop code is put into the path as a segment.
            return Send(() => Request($"stops/{atcocode}/departures")
                .GetJsonAsync<BusStopDepartureModel>());
        }

        #endregion

        #region Vehicles

        public Task<ListResponse<Vehicle>> GetVehicles(int regionId)
        {
            // This is an anonymous call: no token is taken.
            return Send(() => Request($"regions/{regionId}/vehicles")
                .GetJsonAsync<ListResponse<Vehicle>>());
        }

        /// <summary>
        /// One vehicle, with the parts asked for (occupancy, cleaning, timing, features).
        /// </summary>
        public Task<ListResponse<Vehicle>> GetVehicle(string vehicleRef, int regionId, bool includeOccupancy, bool includeCleaning, bool includeTiming, bool includeFeatures)
        {
            // The four flags are always sent through Query(bool) as "true" or "false", under the
            // query keys written here. The region id is sent alongside the vehicle reference.
            return Send(() => Request($"vehicles/{vehicleRef}")
                .SetQueryParam("regionId", regionId)
                .SetQueryParam("a", Query(includeOccupancy))
                .SetQueryParam("b", Query(includeCleaning))
                .SetQueryParam("timing", Query(includeTiming))
                .SetQueryParam("c", Query(includeFeatures))
                .GetJsonAsync<ListResponse<Vehicle>>());
        }

        public Task<BusTimingsModel> GetBusTimings(string vehicleRef)
        {
            // This fetches timing for the vehicle only; unlike GetVehicle, no region is sent.
            return Send(() => Request($"vehicles/{vehicleRef}/timing")
                .GetJsonAsync<BusTimingsModel>());
        }

        #endregion

        #region Bookings

        public Task<BookingConfigResponseModel> GetBookingConfigAsync(string token)
        {
            // The rider's token is required here, so the answer can differ per signed-in rider.
            return Send(() => Request("bookings/config", token)
                .GetJsonAsync<BookingConfigResponseModel>());
        }

        /// <summary>
        /// The line's departures on the date that can be booked from pickup to dropoff, with
        /// their seats.
        /// </summary>
        public Task<BusStopDepartureModel> GetBookingTimesForLineIdAsync(int lineId, DateTime date, string pickupAtcocode, string dropoffAtcocode, string token)
        {
            // The date is sent through Query(DateTime) with its time of day, not as a bare date.
            // Both stops are sent by their codes.
            return Send(() => Request($"lines/{lineId}/booking-times", token)
                .SetQueryParam("date", Query(date))
                .SetQueryParam("pickup", pickupAtcocode)
                .SetQueryParam("dropoff", dropoffAtcocode)
                .GetJsonAsync<BusStopDepartureModel>());
        }

        /// <summary>
        /// For each leg: the rider's tickets that cover it and the products that can be bought.
        /// </summary>
        public Task<BookingTicketsResponseModel> GetBookingTickets(BookingsInputModel input, string token)
        {
            // This is the same input model that CreateBookingTimesAsync posts. It can be sent
            // first to find out which tickets cover each leg before booking.
            return Send(() => Request("bookings/tickets", token)
                .PostJsonAsync(input)
                .ReceiveJson<BookingTicketsResponseModel>());
        }

        /// <summary>
        /// Books the legs; fares to buy go into the basket.
        /// </summary>
        public Task<BookingsResponseModel> CreateBookingTimesAsync(BookingsInputModel input, string token)
        {
            // The reply lists the bookings the server created.
            return Send(() => Request("bookings", token)
                .PostJsonAsync(input)
                .ReceiveJson<BookingsResponseModel>());
        }

        public Task<List<BookingResponseModel>> GetBookingsAsync(int regionId, string token)
        {
            // The reply is a bare JSON array read into a List, not the ListResponse wrapper with
            // Objects.
            return Send(() => Request("bookings", token)
                .SetQueryParam("regionId", regionId)
                .GetJsonAsync<List<BookingResponseModel>>());
        }

        /// <summary>
        /// Cancels a booking.
        /// </summary>
        public Task DeleteBookingsAsync(int bookingId, string token)
        {
            // This is an HTTP DELETE on the booking's path; a failure is thrown as an Exception by
            // Send.
            return Send(() => Request($"bookings/{bookingId}", token).DeleteAsync());
        }

        /// <summary>
        /// Asks for a pickup between two places ("place_id:..."), departing or arriving at the
        /// time.
        /// </summary>
        public Task<bool> RequestPickUp<TDepartArrival>(string token, string origin, string destination, DateTime date, TimeSpan time, TDepartArrival departArrival)
        {
            // date.Date drops the time of day, and the time goes separately as "hh:mm". For
            // example, 9 h 5 min 30 s is sent as "09:05", and a span of 1 day 2 h 30 min as
            // "02:30", because hh is only the hours part. departArrival is sent as its ToString
            // text, or null when it is null.
            return Send(() => Request("pickup-requests", token)
                .PostJsonAsync(new { origin, destination, date = date.Date, time = time.ToString(@"hh\:mm"), departArrival = departArrival?.ToString() })
                .ReceiveJson<bool>());
        }

        #endregion

        #region Company and account

        public Task<DocumentsResponseModel> GetDocumentsAsync()
        {
            // This is anonymous and returns the grouped documents wrapped in Objects.
            return Send(() => Request("documents").GetJsonAsync<DocumentsResponseModel>());
        }

        public Task<TermsStatusResponse> GetTermsStatus(string token)
        {
            // This reads the rider's terms status; SaveTermsStatus writes to the same path.
            return Send(() => Request("terms/status", token).GetJsonAsync<TermsStatusResponse>());
        }

        /// <summary>
        /// Records that the rider agreed to the current terms.
        /// </summary>
        public Task SaveTermsStatus(string token)
        {
            // The body is always { agreed = true }; this method cannot record a refusal.
            return Send(() => Request("terms/status", token).PostJsonAsync(new { agreed = true }));
        }

        public Task<List<FriendItemModel>> GetFriends(string token, string search)
        {
            // The search value is sent as given; a null search leaves the parameter out.
            return Send(() => Request("friends", token)
                .SetQueryParam("search", search)
                .GetJsonAsync<List<FriendItemModel>>());
        }

        public Task CreateFriend(string token, string emailAddress, string firstName, string lastName)
        {
            // The friend is named in the body by email address and name, not by an id.
            return Send(() => Request("friends", token)
                .PostJsonAsync(new { emailAddress, firstName, lastName }));
        }

        /// <summary>
        /// Removes a friendship (FriendItemModel.Id).
        /// </summary>
        public Task DeleteFriend(string token, int friendId)
        {
            // The id goes into the path, so it must be the friendship's id, not the other rider's
            // string Id.
            return Send(() => Request($"friends/{friendId}", token).DeleteAsync());
        }

        /// <summary>
        /// Gives one of the rider's tickets to a friend.
        /// </summary>
        public Task Gift(string token, string ticketCode, int friendId)
        {
            // The ticket is named by its code in the path, and the friend by friendId in the body.
            return Send(() => Request($"tickets/mine/{ticketCode}/gift", token)
                .PostJsonAsync(new { friendId }));
        }

        public Task<bool> SendHealthStatus(string token, HealthObject health)
        {
            // The HealthObject is posted as the whole body, and the server's bool is returned.
            return Send(() => Request("health-status", token)
                .PostJsonAsync(health)
                .ReceiveJson<bool>());
        }

        public Task<ListResponse<Tweet>> GetTweetsByHandle(string handle, int count = 10)
        {
            // This is anonymous; count defaults to 10 and is sent as a query value.
            return Send(() => Request("social/tweets")
                .SetQueryParam("handle", handle)
                .SetQueryParam("count", count)
                .GetJsonAsync<ListResponse<Tweet>>());
        }

        /// <summary>
        /// The page where the rider manages saved cards.
        /// </summary>
        public Task<PaymentApiModel> ManagePaymentMethods(string token)
        {
            // This uses the same response model as PaymentService.InitiatePayment, but it is
            // fetched with a GET.
            return Send(() => Request("payments/methods", token).GetJsonAsync<PaymentApiModel>());
        }

        public Task<OrdersResponseModel> OrdersAsync(string token, int limit, int offset)
        {
            // Orders are paged by limit and offset, both always sent.
            return Send(() => Request("orders", token)
                .SetQueryParam("limit", limit)
                .SetQueryParam("offset", offset)
                .GetJsonAsync<OrdersResponseModel>());
        }

        #endregion

        #region Notifications

        public Task<ListResponse<NotificationItem>> NotificationsAsync(string token)
        {
            // The rider's own notifications, wrapped in Objects.
            return Send(() => Request("notifications", token).GetJsonAsync<ListResponse<NotificationItem>>());
        }

        /// <summary>
        /// The groups this device is subscribed to.
        /// </summary>
        public Task<ListResponse<NotificationSubscriptionItem>> NotificationSubscriptionsAsync(string token)
        {
            // This shares its path with the subscribe and unsubscribe calls below; here it is read
            // with a GET.
            return Send(() => Request("notifications/subscriptions", token)
                .GetJsonAsync<ListResponse<NotificationSubscriptionItem>>());
        }

        /// <summary>
        /// The riders this rider follows, each with their latest notification.
        /// </summary>
        public Task<ListResponse<NotificationListItem>> NotificationSubscriptionsAsync(string token, string filter)
        {
            // The request carries only the token; the filter argument is not added to it.
            return Send(() => Request("notifications/followed", token)
                .GetJsonAsync<ListResponse<NotificationListItem>>());
        }

        /// <summary>
        /// A followed rider's notifications between two times.
        /// </summary>
        public Task<ListResponse<NotificationItem>> NotificationSubscriptionsForUserAsync(string userId, DateTime from, DateTime to, string token)
        {
            // Both bounds go through Query(DateTime), so they are sent to the second in the same
            // format in every culture.
            return Send(() => Request($"notifications/users/{userId}", token)
                .SetQueryParam("from", Query(from))
                .SetQueryParam("to", Query(to))
                .GetJsonAsync<ListResponse<NotificationItem>>());
        }

        public Task NotificationSubscribeToGroupAsync(string token, string key, AppNotificationActionEnum type)
        {
            // The key and type go in the JSON body of a POST.
            return Send(() => Request("notifications/subscriptions", token)
                .PostJsonAsync(new { key, type }));
        }

        public Task NotificationUnSubscribeToGroupAsync(string token, string key, AppNotificationActionEnum type)
        {
            // The delete names the subscription by query values: the key and the enum member's
            // name from ToString, such as "ServiceLiveMap".
            return Send(() => Request("notifications/subscriptions", token)
                .SetQueryParam("key", key)
                .SetQueryParam("type", type.ToString())
                .DeleteAsync());
        }

        #endregion
    }
}
