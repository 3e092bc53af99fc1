using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dralenix.App.Services.Helpers
{
    public static class StringHelper
    {
        static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Looks like an e-mail address: something@domain.tld with no spaces.
        /// </summary>
        public static bool IsEmailValid(this string email)
        {
            return !string.IsNullOrWhiteSpace(email) && EmailRegex.IsMatch(email.Trim());
        }

        /// <summary>
        /// The stop's locality and indicator ("Lyndhurst, opp Church"), or its bearing when it
        /// has no indicator.
        /// </summary>
        public static string LocalityIndicatorOrBearing(string locality, string indicator, string bearing)
        {
            var second = !string.IsNullOrWhiteSpace(indicator) ? indicator : bearing;
            return string.Join(", ", new[] { locality, second }.Where(x => !string.IsNullOrWhiteSpace(x)));
        }
    }

    public static class ImagePathHelper
    {
        /// <summary>
        /// An image path the app can load: addresses and data URIs as they are, "//host/..." with
        /// https, empty as null.
        /// </summary>
        public static string WebImage(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            if (path.StartsWith("//", StringComparison.Ordinal))
            {
                return "https:" + path;
            }
            return path;
        }
    }
}
