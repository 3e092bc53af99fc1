/*
 * Turns a stop's departure data into display values. DepartureViewModel copies a departure item's
 * fields and then builds a DepartureTimeViewModel from its departure time. That time shows minutes
 * to go when the bus leaves within MinutesShownWithin, and otherwise the HH:mm clock time.
 */
using System;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.Services.Utils;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// A departure's time as shown: "Due", minutes to go, or the clock time.
    /// </summary>
    public class DepartureTimeViewModel
    {
        public DepartureTimeViewModel(TimeResult time)
        {
            // A null TimeResult, or one with neither text set, gives HasValue false; Text is empty
            // only when the TimeResult itself is null.
            HasValue = time != null && (!string.IsNullOrEmpty(time.Time) || !string.IsNullOrEmpty(time.Minutes));
            // Minutes wins over Time, so "12" becomes "12 min" even when a clock time is also set.
            Text = time == null ? string.Empty : (!string.IsNullOrEmpty(time.Minutes) ? $"{time.Minutes} min" : time.Time);
        }

        public bool HasValue { get; }
        public string Text { get; }
    }

    /// <summary>
    /// One departure from a stop.
    /// </summary>
    public class DepartureViewModel
    {
        /// <summary>
        /// Departures this close show minutes to go rather than the clock time.
        /// </summary>
        public static readonly TimeSpan MinutesShownWithin = TimeSpan.FromMinutes(30);

        public DepartureViewModel()
        {
        }

        public DepartureViewModel(BusStopDepartureItemModel item)
        {
            Service = item.LineName;
            Name = item.LineName;
            Destination = item.Destination;
            Origin = item.Origin;
            Towards = item.Towards;
            Operator = item.Operator;
            RealTime = item.RealTime;
            RealTimeStatus = item.RealTimeStatus;
            RealTimeMinutes = item.RealTimeMinutes;
            ScheduledTime = item.ScheduledDepartureTime;
            // The countdown below is taken from this time, not from ScheduledTime.
            EstimatedTime = item.DepartureTime;

            // For example, a departure at 10:20 seen at 10:05 gives 15 minutes and the text "15
            // min". At 10:50 the wait is 45 minutes, past the limit, so it shows "10:50". A
            // departure already gone also shows its clock time. The cast truncates, so 14.9
            // minutes becomes "14".
            var toGo = item.DepartureTime - DateTime.Now;
            Time = new DepartureTimeViewModel(new TimeResult
            {
                Time = item.DepartureTime.ToString("HH:mm"),
                Minutes = toGo >= TimeSpan.Zero && toGo < MinutesShownWithin ? ((int)toGo.TotalMinutes).ToString() : null
            });
        }

        public string Service { get; set; }
        public string Name { get; set; }
        public string Destination { get; set; }
        public string Origin { get; set; }
        public string Towards { get; set; }
        public OperatorModel Operator { get; set; }
        public bool RealTime { get; set; }
        public BusTimingStatus RealTimeStatus { get; set; }
        public int RealTimeMinutes { get; set; }
        public DateTime ScheduledTime { get; set; }
        public DateTime EstimatedTime { get; set; }
        public DepartureTimeViewModel Time { get; set; }
    }
}
