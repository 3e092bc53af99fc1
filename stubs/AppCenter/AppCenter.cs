// Stands in for Microsoft.AppCenter Crashes and Analytics: crash and event reports are written to the
// console (the device's log) instead of being sent to the reporting service.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var details = properties == null || properties.Count == 0 ? string.Empty : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            Console.WriteLine("Crashes: " + exception?.GetType().Name + ": " + exception?.Message + details);
        }
    }

    /// <summary>
    /// A file attached to an error report.
    /// </summary>
    public class ErrorAttachmentLog
    {
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var details = properties == null || properties.Count == 0 ? string.Empty : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            Console.WriteLine("Analytics: " + name + details);
        }
    }
}
