using System;

namespace Dralenix.App.Services
{
    /// <summary>
    /// Identifies this run of the app to the company's servers, so their logs can tie requests
    /// together. AddBHAnalytics puts it on each request as headers.
    /// </summary>
    public class Analytics
    {
        public Analytics()
        {
            SessionId = Guid.NewGuid().ToString("N");
        }

        public string SessionId { get; }
    }
}
