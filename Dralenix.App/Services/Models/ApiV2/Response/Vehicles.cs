/*
 * Holds the live state of a vehicle as parsed from JSON. The enums go over the wire as their
 * member names, and Vehicle gathers occupancy, timing, cleaning, features and accessibility into
 * nested objects that each say what is known right now.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dralenix.App.Services.Models.ApiV2.Response
{
    /// <summary>
    /// The string converter reads and writes member names such as "OnTime", so renaming a member
    /// changes what JSON it matches.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BusTimingStatus
    {
        /// <summary>
        /// As the first member this is the default value, so a timing whose status is absent from
        /// the JSON reads as NotAvailable.
        /// </summary>
        NotAvailable,
        InTransit,
        OnTime,
        Late,
        Early
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum OccupancyStatus
    {
        /// <summary>
        /// As the first member this is the default value, so an occupancy whose status is absent
        /// from the JSON reads as NotAvailable.
        /// </summary>
        NotAvailable,
        Low,
        Medium,
        High
    }

    /// <summary>
    /// A vehicle and what is known about it right now.
    /// </summary>
    public class Vehicle
    {
        public string Ref { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// "SingleDecker" or "DoubleDecker".
        /// </summary>
        public string Size { get; set; }
        public VehicleOccupancy Occupancy { get; set; }
        public BusTimingsModel TimingStatus { get; set; }
        /// <summary>
        /// Null when no cleaning time is known; the humanised text below is a separate field and is
        /// not derived from this one.
        /// </summary>
        public DateTime? LastCleaned { get; set; }
        public string LastCleanedHumanised { get; set; }
        public VehicleFeatures Features { get; set; }
        public VehicleAccessibility Accessibility { get; set; }
    }

    public class VehicleOccupancy
    {
        public OccupancyStatus Status { get; set; }
    }

    public class VehicleFeatures
    {
        public bool HasWifi { get; set; }
        public bool HasUSBChargingPort { get; set; }
        public bool HasAudioAnnouncements { get; set; }
    }

    public class VehicleAccessibility
    {
        public bool WheelchairRamp { get; set; }
    }

    /// <summary>
    /// How far the vehicle is from its timetable.
    /// </summary>
    public class BusTimingsModel
    {
        public int Minutes { get; set; }
        public BusTimingStatus Status { get; set; }
    }
}
