// Stands in for Xamarin.Essentials.Browser: the stand-in phone's browser only shows (records and prints)
// the address it was asked to open.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        /// <summary>
        /// Stand-in only: every address opened, oldest first, for the device's screen and tests.
        /// Lock the list when reading it from another thread.
        /// </summary>
        public static List<string> OpenedAddresses { get; } = new List<string>();

        public static Task OpenAsync(string uri) => OpenAsync(uri, new BrowserLaunchOptions());

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(uri, new BrowserLaunchOptions { LaunchMode = launchMode });

        public static Task OpenAsync(string uri, BrowserLaunchOptions options)
        {
            Open(uri);
            return Task.CompletedTask;
        }

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Open(uri.AbsoluteUri);
            return Task.FromResult(true);
        }

        static void Open(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));
            lock (OpenedAddresses)
                OpenedAddresses.Add(uri);
            Console.WriteLine("Browser: " + uri);
        }
    }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; } = BrowserLaunchMode.SystemPreferred;

        public BrowserTitleMode TitleMode { get; set; } = BrowserTitleMode.Default;

        public System.Drawing.Color? PreferredToolbarColor { get; set; }

        public System.Drawing.Color? PreferredControlColor { get; set; }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1,
    }

    public enum BrowserTitleMode
    {
        Default = 0,
        Show = 1,
    }
}
