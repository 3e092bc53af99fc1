using System;
using System.Globalization;
using System.Threading.Tasks;
using Dralenix.App.Services.Extensions;
using Flurl;
using Flurl.Http;

namespace Dralenix.App.Services.TelraVoApi
{
    /// <summary>
    /// What the v2 clients share: the company's address, the app's identifier header, the
    /// analytics headers, and the error rule (a failed call throws an Exception whose message is
    /// the server's answer).
    /// </summary>
    public abstract class TelraVoApiClient
    {
        const string Prefix = "api/v2";

        readonly string baseUrl;
        readonly string identifier;
        readonly Analytics analytics;

        protected TelraVoApiClient(string baseUrl, string identifier, Analytics analytics)
        {
            this.baseUrl = baseUrl;
            this.identifier = identifier;
            this.analytics = analytics;
        }

        /// <summary>
        /// A request to api/v2/{path}, with the Bearer token when one is given.
        /// </summary>
        protected IFlurlRequest Request(string path, string token = null)
        {
            var request = baseUrl.AppendPathSegment(Prefix).AppendPathSegment(path)
                .WithHeader("identifier", identifier)
                .AddBHAnalytics(analytics);
            if (!string.IsNullOrEmpty(token))
            {
                request = request.WithOAuthBearerToken(token);
            }
            return request;
        }

        protected static async Task<T> Send<T>(Func<Task<T>> call)
        {
            try
            {
                return await call();
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        protected static async Task Send(Func<Task> call)
        {
            try
            {
                await call();
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        /// <summary>
        /// Query values the server reads the same in every culture.
        /// </summary>
        protected static string Query(DateTime value) => value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

        protected static string Query(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        protected static string Query(bool value) => value ? "true" : "false";
    }
}
