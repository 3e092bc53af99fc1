using System.Collections.Generic;
using System.Linq;
using Flurl.Http;

namespace Dralenix.App.Services.Extensions
{
    public static class FlurlAnalyticsExtensions
    {
        /// <summary>
        /// Adds the analytics headers (nothing when analytics is null).
        /// </summary>
        public static IFlurlRequest AddBHAnalytics(this IFlurlRequest request, Analytics analytics)
        {
            if (analytics == null)
            {
                return request;
            }
            return request.WithHeader("analytics-session", analytics.SessionId);
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Not null and not empty.
        /// </summary>
        public static bool HasItems<T>(this IEnumerable<T> items)
        {
            return items != null && items.Any();
        }
    }
}
