/*
 * Keeps saved stops and services as JSON lists in device preferences under two fixed keys. Each
 * getter deserializes a fresh list on every read, and each setter rewrites the whole list. Add and
 * remove therefore read the list, change it and write it back. An entry matches only when both its
 * code and its region id are equal.
 */
using System.Collections.Generic;
using System.Linq;
using Dralenix.App.ViewModels.Travel;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Dralenix.App.Utils
{
    /// <summary>
    /// The stops and services the rider saved, kept on the device. Each entry remembers the
    /// region it was saved in.
    /// </summary>
    public static class Favourites
    {
        const string BusStopsKey = "favourites_bus_stops";
        const string BusServicesKey = "favourites_bus_services";

        public static IEnumerable<BusStopModel> BusStops
        {
            get => Read<BusStopModel>(BusStopsKey);
            // A null value is stored as an empty JSON list "[]", so later reads give no entries.
            set => Preferences.Set(BusStopsKey, JsonConvert.SerializeObject((value ?? new BusStopModel[0]).ToList()));
        }

        public static IEnumerable<BusServiceModel> BusServices
        {
            get => Read<BusServiceModel>(BusServicesKey);
            set => Preferences.Set(BusServicesKey, JsonConvert.SerializeObject((value ?? new BusServiceModel[0]).ToList()));
        }

        /// <summary>
        /// The region must match too: a stop saved with region 3 is not found for region 4 or for a
        /// null region.
        /// </summary>
        public static bool IsBusStopSaved(string atcocode, int? regionId)
        {
            return BusStops.Any(x => x.Atcocode == atcocode && x.RegionId == regionId);
        }

        public static bool IsBusServiceSaved(string service, int? regionId)
        {
            return BusServices.Any(x => x.Service == service && x.RegionId == regionId);
        }

        public static void AddService(BusServiceItemViewModel service, int? regionId)
        {
            // This check stops a second entry with the same service and region from being added.
            if (IsBusServiceSaved(service.Service, regionId))
            {
                return;
            }
            var services = BusServices.ToList();
            services.Add(new BusServiceModel { Service = service.Service, Description = service.Description, RegionId = regionId });
            // Assigning the property serializes and stores the whole list again; nothing is saved
            // until this line runs.
            BusServices = services;
        }

        public static void RemoveService(BusServiceItemViewModel service, int? regionId)
        {
            // Keeps every entry except those matching both service name and region, then writes
            // the list back.
            BusServices = BusServices.Where(x => !(x.Service == service.Service && x.RegionId == regionId)).ToList();
        }

        static List<T> Read<T>(string key)
        {
            var json = Preferences.Get(key, string.Empty);
            // A missing key, or JSON that deserializes to null, gives an empty list, so callers
            // never receive null.
            return string.IsNullOrEmpty(json) ? new List<T>() : JsonConvert.DeserializeObject<List<T>>(json) ?? new List<T>();
        }
    }
}
