/*
 * Serves ticket, booking, group, service, document, terms, friend and active-ticket data to the
 * app. Each getter first checks a copy saved in App.Current.SettingsService and calls the remote
 * API only when that copy is missing, stale or forced out. The freshness rule differs per getter:
 * a time window, a status check, or both. A successful fetch is written back to the same settings
 * property, so later calls and other screens share that state. The Clear methods null these
 * properties so that the next getter call goes to the network.
 */
using Dralenix.App.Extensions;
using Dralenix.App.Services.Extensions;
using Dralenix.App.Services.Models.Api;
using Dralenix.App.Services.Models.Api.Request;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenleNor.PassengerApp.Services
{
    public class DataManagementService
    {
        /// <summary>
        /// A refresh can be skipped only by the saved copy. If a refresh is needed but the device
        /// is offline or authentication fails, a failed result with one message is returned instead
        /// of the stale saved list.
        /// </summary>
        internal async Task<ResultWithResponseModel<MyTicketModel>> GetMyTickets()
        {
            var _MyTicketsl = App.Current.SettingsService.SavedMyTickets;
            // A saved failure is ignored. A saved success is treated as stale once any ticket is
            // cancelled, redeemed, or still Valid with an expiry before now. Example: a Valid
            // ticket expiring at 09:00 forces a fetch at 09:01.
            if (_MyTicketsl != null && _MyTicketsl.Success)
            {
                //Check validity
                if (_MyTicketsl.Result.Tickets.FindAll(x => x.Status == TicketStatus.Cancelled).HasItems()
                    || _MyTicketsl.Result.Tickets.FindAll(x => x.Status == TicketStatus.Redeemed).HasItems()
                    || _MyTicketsl.Result.Tickets.FindAll(x => x.Status == TicketStatus.Valid && x.ExpiryDate < DateTime.Now).HasItems())
                {
                    //Continue to fetch
                }
                else
                {
                    return _MyTicketsl;
                }
            }
            if (await App.IsOnline())
            {

                // Authentication must succeed before SettingsService.User.Id is read for the
                // request.
                if (await App.Current.AuthenticationManager.EnsureAuthenticated(true))
                {
                    var _tickets = await App.Current.ApiService.MyTickets(App.Current.SettingsService.User.Id);
                    // Only a successful response replaces the saved copy. A failed response is
                    // still returned so the caller sees its messages, and the earlier saved copy
                    // stays.
                    if (_tickets.Success)
                    {
                        App.Current.SettingsService.SavedMyTickets = _tickets;
                    }
                    return _tickets;
                }
            }
            return new ResultWithResponseModel<MyTicketModel>
            {
                Success = false,
                Messages = new List<string>
                {
                    "No Internet or Unauthenticated"
                }
            };
        }

        internal void ClearMyTicketsCache()
        {
            App.Current.SettingsService.SavedMyTickets = null;
        }

        /// <summary>
        /// A groupId above zero selects the group-ticket cache and API. Zero or a negative id
        /// selects the general list. Both paths cache by tag with a 15-minute window.
        /// </summary>
        internal async Task<Dralenix.App.Services.Models.ApiV2.Response.TicketsConfigurationModel> GetTickets(string region = "", string t = "", int groupId = 0, bool forceRefresh = false)
        {
            if (groupId > 0)
            {
                return await _getGroupTickets(region, t, groupId, forceRefresh);
            }
            else
            {
                return await _getTickets(region, t, forceRefresh);
            }

        }

        static async Task<Dralenix.App.Services.Models.ApiV2.Response.TicketsConfigurationModel> _getTickets(string region, string t, bool forceRefresh = false)
        {
            // forceRefresh drops the cached entries for every tag, not only the requested one.
            if (forceRefresh)
                App.Current.SettingsService.SavedTicketsByTag = null;

            // A null or empty tag is cached under the key "All", while the API request still
            // receives the original value in its tag array.
            string tag = string.IsNullOrEmpty(t) ? "All" : t;
            if (App.Current.SettingsService.SavedTicketsByTag == null)
                App.Current.SettingsService.SavedTicketsByTag = new Dictionary<string, Dralenix.App.Services.Models.ApiV2.Response.TicketsConfigurationModel>();

            // SavedTicketsDate is one timestamp for the whole dictionary, so fetching any tag
            // renews the window for every stored tag. Example: "All" saved at 10:00 and tag "A"
            // fetched at 10:10 means "All" is still served from cache at 10:20.
            if (App.Current.SettingsService.SavedTicketsDate > DateTime.Now.AddMinutes(-15) && App.Current.SettingsService.SavedTicketsByTag.ContainsKey(tag))
            {
                return App.Current.SettingsService.SavedTicketsByTag[tag];
            }
            else
            {
                try
                {
                    var tickets = await App.Current.TelraVoApiService.TicketingService.GetTickets(1000, 0, Dralenix.App.Services.TelraVoApi.TicketingService.TicketCategory.PASSENGER_PRODUCT_DYNAMIC, region, new string[] { t }, default(TicketFareType));

                    // On an API exception nothing is written and the exception reaches the caller.
                    App.Current.SettingsService.SavedTicketsByTag[tag] = tickets;
                    App.Current.SettingsService.SavedTicketsDate = DateTime.Now;
                    return tickets;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        static async Task<Dralenix.App.Services.Models.ApiV2.Response.TicketsConfigurationModel> _getGroupTickets(string region, string t, int groupId, bool forceRefresh = false)
        {
            // forceRefresh clears the cache for all groups at once.
            if (forceRefresh)
                App.Current.SettingsService.SavedGroupTicketsByGroupAndTag = null;

            string tag = string.IsNullOrEmpty(t) ? "All" : t;

            if (App.Current.SettingsService.SavedGroupTicketsByGroupAndTag == null)
                App.Current.SettingsService.SavedGroupTicketsByGroupAndTag = new Dictionary<int, Dictionary<string, Dralenix.App.Services.Models.ApiV2.Response.TicketsConfigurationModel>>();

            // A cache hit needs the shared timestamp within 15 minutes plus entries for both the
            // group id and the tag.
            if (App.Current.SettingsService.SavedGroupTicketsDate > DateTime.Now.AddMinutes(-15)
                && App.Current.SettingsService.SavedGroupTicketsByGroupAndTag.ContainsKey(groupId)
                && App.Current.SettingsService.SavedGroupTicketsByGroupAndTag[groupId].ContainsKey(tag))
            {
                return App.Current.SettingsService.SavedGroupTicketsByGroupAndTag[groupId][tag];
            }
            else
            {
                try
                {
                    var tickets = await App.Current.TelraVoApiService.TicketingService.GetGroupTickets(App.Current.SettingsService.AuthAccessToken, groupId, 1000, 0, Dralenix.App.Services.TelraVoApi.TicketingService.TicketCategory.PASSENGER_PRODUCT_DYNAMIC, region, new string[] { t });

                    // The group's inner dictionary is replaced, not added to. Caching tag "A" for
                    // group 5 therefore discards any other tag cached for group 5, while other
                    // groups are kept.
                    App.Current.SettingsService.SavedGroupTicketsByGroupAndTag[groupId] = new Dictionary<string, Dralenix.App.Services.Models.ApiV2.Response.TicketsConfigurationModel> { { tag, tickets } };
                    // One timestamp covers every group.
                    App.Current.SettingsService.SavedGroupTicketsDate = DateTime.Now;
                    return tickets;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The group list has no expiry. It is reused until forceRefresh or ClearCache nulls it,
        /// and a fetch uses the current region name.
        /// </summary>
        internal async Task<Dralenix.App.Services.Models.ApiV2.Response.TicketGroupModel> GetGroups(bool forceRefresh = false)
        {
            if (forceRefresh)
                App.Current.SettingsService.SavedGroupTickets = null;

            var result = App.Current.SettingsService.SavedGroupTickets;
            if (result != null)
            {
                return result;
            }
            else
            {
                try
                {
                    var tickets = await App.Current.TelraVoApiService.TicketingService.GetGroups(App.Current.SettingsService.AuthAccessToken, App.Current.SettingsService.Region.Name);

                    App.Current.SettingsService.SavedGroupTickets = tickets;

                    return tickets;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        internal async Task<TelraVoServicesModel> GetServicesForRegionAsync(int id, TimeSpan? within = null, bool force = false)
        {
            var ttl = within ?? TimeSpan.FromMinutes(30);
            // Forces a fetch whenever the ttl reaches back past midnight, that is, during the
            // first ttl of each day. Example: at 00:10 with 30 minutes, now minus ttl is 23:40 of
            // the previous day, so force becomes true. At 12:00 it is 11:30 the same day, and the
            // cache may be used.
            if ((DateTime.Now - ttl).Date < DateTime.Now.Date)
                force = true;
            var result = App.Current.SettingsService.SavedServices;
            // The saved copy is used only when not forced, present and saved within the ttl.
            if (!force && result != null && App.Current.SettingsService.SavedServicesDate > DateTime.Now - ttl)
            {
                return result;
            }
            else
            {
                try
                {
                    var _r = await App.Current.TelraVoApiService.GetServicesForRegionAsync(id, null, null, true, true);
                    App.Current.SettingsService.SavedServices = _r;
                    return _r;
                }
                catch (Exception ex)
                {
                    // On failure, the cached services are returned only if they were saved
                    // today; otherwise the error is rethrown.
                    if (result != null)
                        if (App.Current.SettingsService.SavedServicesDate >= DateTime.Now.Date)
                            return result;
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Booking configuration is cached for 60 minutes after BookingConfigDate. A fetch failure
        /// is rethrown without falling back to the saved copy.
        /// </summary>
        internal async Task<Dralenix.App.Services.Models.ApiV2.Response.BookingConfigResponseModel> GetBookingConfig()
        {
            var result = App.Current.SettingsService.BookingConfig;
            if (result != null && App.Current.SettingsService.BookingConfigDate > DateTime.Now.AddMinutes(-60))
            {
                return result;
            }
            else
            {
                try
                {
                    var _r = await App.Current.TelraVoApiService.GetBookingConfigAsync(App.Current.SettingsService.AuthAccessToken);
                    App.Current.SettingsService.BookingConfig = _r;
                    return _r;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        internal async Task<Dralenix.App.Services.Models.ApiV2.Response.DocumentsResponseModel> GetDocumentsAsync()
        {
            var result = App.Current.SettingsService.SavedDocuments;
            // Cached documents are reused for an hour after they were saved.
            if (result != null && App.Current.SettingsService.SavedDocumentsDate > DateTime.Now.AddMinutes(-60))
            {
                return result;
            }
            else
            {
                try
                {
                    // The request needs no access token. Any exception is rethrown without using
                    // the expired copy.
                    var _r = await App.Current.TelraVoApiService.GetDocumentsAsync();
                    App.Current.SettingsService.SavedDocuments = _r;
                    return _r;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// A saved status is reused for up to 24 hours only when it records agreement. A saved
        /// not-agreed status is fetched again on every call until agreement comes back.
        /// </summary>
        internal async Task<Dralenix.App.Services.Models.ApiV2.TermsStatusResponse> GetTermsStatus()
        {
            var result = App.Current.SettingsService.SavedTermsStatus;
            if (result != null && result.Agreed && App.Current.SettingsService.SavedTermsDate > DateTime.Now.AddHours(-24))
            {
                return result;
            }
            else
            {
                try
                {
                    var _r = await App.Current.TelraVoApiService.GetTermsStatus(App.Current.SettingsService.AuthAccessToken);
                    App.Current.SettingsService.SavedTermsStatus = _r;
                    return _r;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        internal void ClearMyBookingsCache()
        {
            App.Current.SettingsService.SavedMyBookings = null;
        }

        internal async Task<List<Dralenix.App.Services.Models.ApiV2.Response.BookingResponseModel>> GetMyBookings()
        {
            var result = App.Current.SettingsService.SavedMyBookings;
            // The saved list is reused only while it holds no CONFIRMED booking; any confirmed
            // booking forces a fetch on every call. A saved empty list counts as reusable.
            if (result != null && !result.FindAll(x => x.Status == Dralenix.App.Services.Models.ApiV2.Response.BookingStatus.CONFIRMED).HasItems())
            {
                return result;
            }
            else
            {
                try
                {
                    // If authentication fails, control falls through to return the saved list
                    // unchanged. That list may be null or may still hold confirmed bookings.
                    if (await App.Current.AuthenticationManager.EnsureAuthenticated(true))
                    {
                        var bookings = await App.Current.TelraVoApiService.GetBookingsAsync(App.Current.SettingsService.Region.Id, App.Current.SettingsService.AuthAccessToken);
                        App.Current.SettingsService.SavedMyBookings = bookings;
                        return bookings;
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return result;
            }
        }

        /// <summary>
        /// Results are cached for one minute regardless of searchTerm. A second call with a
        /// different term inside that minute returns the first term's results.
        /// </summary>
        internal async Task<List<Dralenix.App.ViewModels.Account.Friend>> Friends(string searchTerm = "a")
        {
            var result = App.Current.SettingsService.SavedFriends;
            if (result != null && App.Current.SettingsService.SavedFriendDate != null && App.Current.SettingsService.SavedFriendDate.Value.AddMinutes(1) > DateTime.Now)
            {
                return result;
            }
            else
            {
                try
                {
                    if (await App.Current.AuthenticationManager.EnsureAuthenticated(true))
                    {
                        // Each API entry is flattened into a Friend: FriendId takes the entry's
                        // own id, Id takes the friend's id, and HasImage is true only for a
                        // non-empty image value.
                        var friends = (await App.Current.TelraVoApiService.GetFriends(App.Current.SettingsService.AuthAccessToken, searchTerm)).Select(s => new Dralenix.App.ViewModels.Account.Friend
                        {
                            FriendId = s.Id,
                            Id = s.Friend.Id,
                            EmailAddress = s.Friend.EmailAddress,
                            PhoneNumber = s.Friend.PhoneNumber,
                            FirstName = s.Friend.FirstName,
                            HasImage = string.IsNullOrEmpty(s.Friend.Image) == false,
                            Image = s.Friend.Image,
                            LastName = s.Friend.LastName
                        }).ToList() ?? new List<Dralenix.App.ViewModels.Account.Friend>();


                        App.Current.SettingsService.SavedFriends = friends;
                        App.Current.SettingsService.SavedFriendDate = DateTime.Now;
                        return friends;
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // Reached only when authentication fails: an empty list is returned and the cache
                // is left untouched.
                return new List<Dralenix.App.ViewModels.Account.Friend>();
            }
        }

        /// <summary>
        /// The saved ticket is returned without a network call only when force is false, its code
        /// matches, its cache expiry is after now and its trip id is equal (null matches null).
        /// Otherwise the ticket is fetched and saved, and offline or unauthenticated calls throw.
        /// </summary>
        internal async Task<Dralenix.App.Services.Models.ApiV2.Response.TicketItem> GetTicket(string ticketCode, int? tripId, bool force = false)
        {
            var result = App.Current.SettingsService.SavedActiveTicket;
            if (!force && result != null)
            {
                if (result.Item1?.UniqueCode == ticketCode && result.Item2 > DateTime.Now && result.Item3 == tripId)
                {
                    return result.Item1;
                }
            }

            try
            {
                if (await App.IsOnline())
                {
                    //fetch
                    if (await App.Current.AuthenticationManager.EnsureAuthenticated(true))
                    {
                        // The location from GetLastKnownLocationWithinTimeframe(3) is sent when
                        // present; a null location is passed on as null.
                        var item = await App.Current.TelraVoApiService.TicketingService.ViewTicket(ticketCode, App.Current.AuthenticationManager.AuthAccessToken, (await App.Current.GetLastKnownLocationWithinTimeframe(3))?.ToLatLng(), tripId);

                        // The fetched ticket replaces the saved one, with a cache expiry computed
                        // by SaveActiveTicket.
                        SaveActiveTicket(item, tripId);
                        return item;
                    }
                    else
                    {
                        throw new Exception("Not authenticated");
                    }
                }
                else
                {
                    throw new Exception("No Internet");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Cache expiry is the earlier of RefreshDate and ExpiryDate, capped at 02:00 on the next
        /// calendar day. Example: saved at 15:00 with both dates a week away, the entry expires at
        /// 02:00 tomorrow; with RefreshDate at 16:00 today, it expires at 16:00. result must be
        /// non-null because its dates are read directly.
        /// </summary>
        public static void SaveActiveTicket(Dralenix.App.Services.Models.ApiV2.Response.TicketItem result, int? tripId = null)
        {
            var exp = result.RefreshDate < result.ExpiryDate ? result.RefreshDate : result.ExpiryDate;
            var maxExp = DateTime.Now.Date.AddDays(1).AddHours(2);
            if (exp >= maxExp)
                exp = maxExp;
            var tuple = Tuple.Create(result, exp, tripId);
            App.Current.SettingsService.SavedActiveTicket = tuple;
        }

        /// <summary>
        /// Leaves the active ticket, friends, booking configuration and all the saved timestamps as
        /// they are.
        /// </summary>
        internal void ClearCache()
        {
            App.Current.SettingsService.SavedMyTickets = null;
            App.Current.SettingsService.SavedTicketsByTag = null;
            App.Current.SettingsService.SavedServices = null;

            App.Current.SettingsService.SavedMyBookings = null;
            App.Current.SettingsService.SavedDocuments = null;
            App.Current.SettingsService.SavedTermsStatus = null;
            App.Current.SettingsService.SavedGroupTickets = null;
            App.Current.SettingsService.SavedGroupTicketsByGroupAndTag = null;
        }
    }
}
