using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using GalroZo.GoogleServices.Entities;

namespace GalroZo.GoogleServices
{
    /// <summary>
    /// Client of Google's Places Autocomplete and Directions services, reached through a base address
    /// (ending with "/") that holds "place/autocomplete/json" and "directions/json", such as the
    /// company's proxy of the Maps web services.
    /// </summary>
    public class GoogleApiService
    {
        private readonly string baseUrl;

        public GoogleApiService(string baseUrl)
        {
            this.baseUrl = baseUrl;
        }

        /// <summary>
        /// Place suggestions for what the user typed. All requests of one search share sessionToken.
        /// location ("lat,lng") biases the suggestions towards the user; null leaves it out. The app
        /// supplies its own prediction type (place_id, description), e.g. through an extension
        /// method Autocomplete(input, sessionToken, location) of its own.
        /// </summary>
        public async Task<AutocompleteResponse<TPrediction>> Autocomplete<TPrediction>(string input, string sessionToken, string location)
        {
            var request = (baseUrl + "place/autocomplete/json")
                .SetQueryParam("input", input)
                .SetQueryParam("sessiontoken", sessionToken)
                .SetQueryParam("location", location);

            return await Get<AutocompleteResponse<TPrediction>>(request);
        }

        /// <summary>
        /// Transit routes from origin to destination ("place_id:..." or "lat,lng"), leaving or
        /// arriving (departArrival) at date's day and time's time of day on the device's clock.
        /// Only routes with a ride by one of operators (agency names) are kept; when none has one,
        /// every route is kept and IsUnfiltered is set. Each leg gets its departure day, and each
        /// leg's last step is marked.
        /// </summary>
        public async Task<DirectionsRequestRespModel> RequestDirections(string origin, string destination, DateTime date, TimeSpan time, IEnumerable<string> operators, DepartArrival departArrival, TransitRoutingPreference transitRoutingPreference)
        {
            var when = new DateTimeOffset(DateTime.SpecifyKind(date.Date + time, DateTimeKind.Local)).ToUnixTimeSeconds();

            var request = (baseUrl + "directions/json")
                .SetQueryParam("origin", origin)
                .SetQueryParam("destination", destination)
                .SetQueryParam(departArrival == DepartArrival.Arrive ? "arrival_time" : "departure_time", when)
                .SetQueryParam("mode", "transit")
                .SetQueryParam("transit_routing_preference", transitRoutingPreference == TransitRoutingPreference.FewerTransfers ? "fewer_transfers" : "less_walking");

            var result = await Get<DirectionsRequestRespModel>(request);
            if (result.routes == null)
                result.routes = new List<Route>();

            var companyOperators = (operators ?? Enumerable.Empty<string>()).ToList();
            if (companyOperators.Any() && result.routes.Any())
            {
                var companyRoutes = result.routes.Where(route => RunsWith(route, companyOperators)).ToList();
                if (companyRoutes.Any())
                    result.routes = companyRoutes;
                else
                    result.IsUnfiltered = true;
            }

            foreach (var leg in result.routes.Where(x => x.legs != null).SelectMany(x => x.legs))
            {
                if (leg.departure_time != null)
                {
                    leg.departure_date = DateTimeOffset.FromUnixTimeSeconds(leg.departure_time.value).LocalDateTime.Date;
                    leg.departure_date_is_different = leg.departure_date != date.Date;
                }

                var last = leg.steps?.LastOrDefault();
                if (last != null)
                    last.IsLast = true;
            }

            return result;
        }

        /// <summary>
        /// True when a ride of the route is on a line run by one of operators (names compared
        /// ignoring case).
        /// </summary>
        private static bool RunsWith(Route route, List<string> operators)
        {
            return (route.legs ?? new List<Leg>())
                .SelectMany(leg => leg.steps ?? new List<Step>())
                .Select(step => step.transit_details?.line?.agencies)
                .Where(agencies => agencies != null)
                .SelectMany(agencies => agencies)
                .Any(agency => operators.Any(name => string.Equals(name, agency.name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// A failed request throws an Exception whose message is the body of the server's reply.
        /// </summary>
        private static async Task<T> Get<T>(Url request)
        {
            try
            {
                return await request.GetJsonAsync<T>();
            }
            catch (FlurlHttpException ex)
            {
                var body = await ex.GetResponseStringAsync();
                throw new Exception(string.IsNullOrEmpty(body) ? ex.Message : body, ex);
            }
        }
    }
}
