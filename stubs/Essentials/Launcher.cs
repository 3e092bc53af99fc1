// Stands in for Xamarin.Essentials.Launcher: the stand-in phone has no other apps (mail, dialer), so it
// only records and prints the address the app asked another app to open.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>
        /// Stand-in only: every address handed to another app (mailto:, tel:...), oldest first.
        /// Lock the list when reading it from another thread.
        /// </summary>
        public static List<string> OpenedAddresses { get; } = new List<string>();

        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));
            lock (OpenedAddresses)
                OpenedAddresses.Add(uri);
            Console.WriteLine("Launcher: " + uri);
            return Task.CompletedTask;
        }
    }
}
