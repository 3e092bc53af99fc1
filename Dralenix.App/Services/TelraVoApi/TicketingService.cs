using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dralenix.App.Location;
using Dralenix.App.Services.Models.Api.Request;
using Dralenix.App.Services.Models.ApiV2.Response;
using Flurl.Http;

namespace Dralenix.App.Services.TelraVoApi
{
    /// <summary>
    /// Products on sale, ticket groups and the rider's own tickets.
    /// </summary>
    public class TicketingService : TelraVoApiClient
    {
        /// <summary>
        /// Which kind of products (or tags) to list.
        /// </summary>
        public enum TicketCategory
        {
            PASSENGER_PRODUCT_DYNAMIC,
            time
        }

        public TicketingService(string baseUrl, string identifier, Analytics analytics)
            : base(baseUrl, identifier, analytics)
        {
        }

        /// <summary>
        /// Products of the region with any of the tags (empty tags are left out).
        /// </summary>
        public Task<TicketsConfigurationModel> GetTickets(int limit, int offset, TicketCategory category, string regionName, string[] tags, TicketFareType fareType)
        {
            return Send(() => Request("tickets")
                .SetQueryParam("limit", limit)
                .SetQueryParam("offset", offset)
                .SetQueryParam("category", category.ToString())
                .SetQueryParam("region", regionName)
                .SetQueryParam("tags", Tags(tags))
                .SetQueryParam("fareType", fareType.ToString())
                .GetJsonAsync<TicketsConfigurationModel>());
        }

        /// <summary>
        /// The products of a ticket group the rider belongs to.
        /// </summary>
        public Task<TicketsConfigurationModel> GetGroupTickets(string token, int groupId, int limit, int offset, TicketCategory category, string regionName, string[] tags)
        {
            return Send(() => Request($"ticket-groups/{groupId}/tickets", token)
                .SetQueryParam("limit", limit)
                .SetQueryParam("offset", offset)
                .SetQueryParam("category", category.ToString())
                .SetQueryParam("region", regionName)
                .SetQueryParam("tags", Tags(tags))
                .GetJsonAsync<TicketsConfigurationModel>());
        }

        /// <summary>
        /// The region's ticket groups and the rider's standing in each.
        /// </summary>
        public Task<TicketGroupModel> GetGroups(string token, string regionName)
        {
            return Send(() => Request("ticket-groups", token)
                .SetQueryParam("region", regionName)
                .GetJsonAsync<TicketGroupModel>());
        }

        /// <summary>
        /// Asks to join a group; the answer is the group with the rider's new status.
        /// </summary>
        public Task<TicketGroupItemModel> JoinGroupByRequest(string token, int groupId)
        {
            return Send(() => Request($"ticket-groups/{groupId}/join", token)
                .PostJsonAsync(new { })
                .ReceiveJson<TicketGroupItemModel>());
        }

        /// <summary>
        /// Joins a group with its code; the answer is the group with the rider's new status.
        /// </summary>
        public Task<TicketGroupItemModel> JoinGroupByCode(string token, int groupId, string code)
        {
            return Send(() => Request($"ticket-groups/{groupId}/join", token)
                .PostJsonAsync(new { code })
                .ReceiveJson<TicketGroupItemModel>());
        }

        /// <summary>
        /// The region's tag sets (the one keyed "tags" holds the ticket filters).
        /// </summary>
        public Task<ListResponse<TicketTagGroupModel>> GetTags(string regionName, TicketCategory category)
        {
            return Send(() => Request("tickets/tags")
                .SetQueryParam("region", regionName)
                .SetQueryParam("category", category.ToString())
                .GetJsonAsync<ListResponse<TicketTagGroupModel>>());
        }

        /// <summary>
        /// One of the rider's tickets with a fresh barcode; the location and trip are sent when
        /// known.
        /// </summary>
        public Task<TicketItem> ViewTicket(string ticketCode, string token, LatLng location, int? tripId)
        {
            return Send(() => Request($"tickets/mine/{ticketCode}", token)
                .SetQueryParam("lat", location == null ? null : Query(location.Lat))
                .SetQueryParam("lng", location == null ? null : Query(location.Lng))
                .SetQueryParam("tripId", tripId)
                .GetJsonAsync<TicketItem>());
        }

        /// <summary>
        /// Starts a ticket (or its next trip).
        /// </summary>
        public Task<TicketItem> ActivateTicket(string ticketCode, string token, LatLng location)
        {
            return Send(() => Request($"tickets/mine/{ticketCode}/activate", token)
                .PostJsonAsync(new { lat = location?.Lat, lng = location?.Lng })
                .ReceiveJson<TicketItem>());
        }

        /// <summary>
        /// Takes a paused ticket off hold.
        /// </summary>
        public Task ResumeTicket(string ticketCode, string token)
        {
            return Send(() => Request($"tickets/mine/{ticketCode}/resume", token)
                .PostJsonAsync(new { }));
        }

        static IEnumerable<string> Tags(string[] tags)
        {
            return (tags ?? new string[0]).Where(x => !string.IsNullOrEmpty(x)).ToList();
        }
    }
}
