/*
 * Holds a station's name, position and a bindable list of train rows, where each row is built from
 * one service record and reads either its departure or its arrival fields, depending on a flag.
 * Each row compares the scheduled and estimated clock times to work out how many minutes late the
 * train is. When either value is not a clock time, it falls back to the text of the estimate.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Dralenix.App.Location.Models;
using Dralenix.App.Services.Models.Api.Response;

namespace Dralenix.App.ViewModels.Rail
{
    /// <summary>
    /// A railway station and its departures or arrivals.
    /// </summary>
    public class RailViewModel : BaseViewModelExtendable
    {
        public RailViewModel()
        {
        }

        public RailViewModel(string name, double latitude, double longitude)
        {
            Name = name;
            // The parameterless constructor leaves Name and Location null; this one builds
            // Location from the two coordinates.
            Location = new LocationModel(latitude, longitude);
        }

        #region Data Context

        private ObservableCollection<RailDepartureViewModel> _Items;

        public string Name { get; set; }
        public LocationModel Location { get; set; }

        public ObservableCollection<RailDepartureViewModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        #endregion Data Context
    }

    /// <summary>
    /// A train leaving (or arriving at) the station; for an arrival the "destination" is where
    /// it comes from and the times are arrival times.
    /// </summary>
    public class RailDepartureViewModel
    {
        public RailDepartureViewModel(RailServiceModel service, bool isDeparture)
        {
            // The isDeparture flag picks which service fields fill these three properties, while
            // Via and Platform are the same either way.
            ScheduledDeparture = isDeparture ? service.ScheduledDeparture : service.ScheduledArrival;
            EstimatedDeparture = isDeparture ? service.EstimatedDeparture : service.EstimatedArrival;
            Destination = isDeparture ? service.Destination : service.Origin;
            Via = service.Via;
            Platform = service.Platform;

            // Estimates are "On time", "Delayed", "Cancelled" or a clock time "HH:mm".
            if (TryTime(ScheduledDeparture, out var scheduled) && TryTime(EstimatedDeparture, out var estimated))
            {
                var late = estimated - scheduled;
                // A gap more negative than 12 hours means the estimate crossed midnight: scheduled
                // 23:50 and estimated 00:05 give -23:45, and adding a day gives 00:15, so the
                // train is 15 minutes late.
                if (late < TimeSpan.FromHours(-12))
                {
                    late = late.Add(TimeSpan.FromDays(1));
                }
                // An early train clamps to 0 and part minutes are truncated, so equal times leave
                // IsLate false.
                MinutesLate = Math.Max(0, (int)late.TotalMinutes);
                IsLate = MinutesLate > 0;
            }
            else
            {
                // Any non-empty text other than "On time" (in any case) counts as late, with
                // MinutesLate left at 0; this also happens when only one of the two values parses
                // as a time.
                IsLate = !string.IsNullOrEmpty(EstimatedDeparture) && !string.Equals(EstimatedDeparture, "On time", StringComparison.OrdinalIgnoreCase);
            }
        }

        public string ScheduledDeparture { get; }
        public string EstimatedDeparture { get; }
        public string Destination { get; }
        public string Via { get; }
        public string Platform { get; }
        public bool IsLate { get; }
        public int MinutesLate { get; }

        static bool TryTime(string value, out TimeSpan time)
        {
            // Null becomes an empty string, so parsing fails cleanly; on failure the out value is
            // TimeSpan.Zero.
            return TimeSpan.TryParseExact(value ?? "", "hh\\:mm", CultureInfo.InvariantCulture, out time);
        }
    }
}
