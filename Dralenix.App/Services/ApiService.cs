using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dralenix.App.Services.Extensions;
using Dralenix.App.Services.Models.Api;
using Dralenix.App.Services.Models.Api.Request;
using Dralenix.App.Services.Models.Api.Response;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json.Linq;

namespace Dralenix.App.Services
{
    /// <summary>
    /// The company's v1 API. Answers come wrapped: Success, Messages, Result. The access token is
    /// read through the function given at construction, for each call.
    /// </summary>
    public class ApiService
    {
        const string Prefix = "api/v1";

        readonly string baseUrl;
        readonly string identifier;
        readonly Analytics analytics;
        readonly Func<string> accessToken;

        public ApiService(string baseUrl, string identifier, Analytics analytics, Func<string> accessToken)
        {
            this.baseUrl = baseUrl;
            this.identifier = identifier;
            this.analytics = analytics;
            this.accessToken = accessToken;
        }

        internal IFlurlRequest Request(string path)
        {
            var request = baseUrl.AppendPathSegment(Prefix).AppendPathSegment(path)
                .WithHeader("identifier", identifier)
                .AddBHAnalytics(analytics);
            var token = accessToken?.Invoke();
            if (!string.IsNullOrEmpty(token))
            {
                request = request.WithOAuthBearerToken(token);
            }
            return request;
        }

        internal static async Task<ResultWithResponseModel<T>> Send<T>(Func<Task<IFlurlResponse>> call)
        {
            try
            {
                var response = await call();
                var result = await response.GetJsonAsync<ResultWithResponseModel<T>>();
                result.Request = response.ResponseMessage.RequestMessage;
                return result;
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        /// <summary>
        /// The rider's tickets.
        /// </summary>
        public Task<ResultWithResponseModel<MyTicketModel>> MyTickets(string userId)
        {
            return Send<MyTicketModel>(() => Request($"users/{userId}/tickets").GetAsync());
        }

        /// <summary>
        /// Service updates (disruptions) of the region.
        /// </summary>
        public Task<ResultWithResponseModel<ServiceUpdatesResponseModel>> ServiceUpdates(string regionName)
        {
            return Send<ServiceUpdatesResponseModel>(() => Request("service-updates")
                .SetQueryParam("region", regionName)
                .GetAsync());
        }

        /// <summary>
        /// Trains leaving and arriving at a rail station (by its code).
        /// </summary>
        public Task<ResultWithResponseModel<RailDeparturesResponseModel>> NationRailDepartures(string railStationId)
        {
            return Send<RailDeparturesResponseModel>(() => Request($"rail/{railStationId}/departures").GetAsync());
        }

        /// <summary>
        /// Where the buses are: of one service (by name and ticket machine code), or of the whole
        /// region when the service is empty.
        /// </summary>
        public Task<ResultWithResponseModel<List<LiveBusInfoModel>>> LiveBusesRealTime(string service, string code, string units, string regionName, bool showNotInService)
        {
            return Send<List<LiveBusInfoModel>>(() => Request("live/buses")
                .SetQueryParam("service", service)
                .SetQueryParam("code", code)
                .SetQueryParam("units", units)
                .SetQueryParam("region", regionName)
                .SetQueryParam("notInService", showNotInService ? "true" : "false")
                .GetAsync());
        }

        /// <summary>
        /// Sends a message to the company's support team, with any extra details.
        /// </summary>
        public Task<ResultWithResponseModel<object>> Support(SupportInputModel input, Dictionary<string, string> extras = null)
        {
            var body = JObject.FromObject(input);
            body["extras"] = extras == null ? null : JObject.FromObject(extras);
            return Send<object>(() => Request("support").PostJsonAsync(body));
        }

        /// <summary>
        /// Completes the order of a basket that costs nothing.
        /// </summary>
        public Task<ResultWithResponseModel<object>> PayFree(string userId, string source)
        {
            return Send<object>(() => Request("payments/free").PostJsonAsync(new { userId, source }));
        }
    }
}
