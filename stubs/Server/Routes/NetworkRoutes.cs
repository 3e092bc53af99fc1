// Stands in for the company's network data: regions, services, stops, timetables, departures, vehicles, rail and service updates.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleNor.Server
{
    static class NetworkRoutes
    {
        public static void Map(StandInServer s)
        {
            s.Map("GET", "/api/v2/regions", false, x => new { items = x.S.Seed.Regions.Select(r => RegionOut(x.S, r)) });

            s.Map("POST", "/api/v2/regions/{id}/pin", false, x =>
            {
                var r = x.S.Region(x.RouteInt("id")) ?? throw new ApiError(404, "No such region");
                return r.Pin == null || r.Pin == (x.BodyString("code") ?? "").Trim();
            });

            s.Map("GET", "/api/v2/regions/{id}/services", false, x =>
            {
                var date = x.QueryDate("date");
                return new { items = x.S.Seed.Services.Where(v => v.RegionId == x.RouteInt("id") && (date == null || v.RunsOn(date.Value))).Select(v => ServiceOut(x.S, v)) };
            });

            s.Map("GET", "/api/v2/regions/{id}/services/{serviceId}/journey-patterns", false, x =>
            {
                var v = x.S.Seed.Services.FirstOrDefault(v => v.Id == x.RouteInt("serviceId") && v.RegionId == x.RouteInt("id")) ?? throw new ApiError(404, "No such service");
                return new { journeyPatterns = v.JourneyPatterns.Select(p => PatternOut(x.S, p)) };
            });

            s.Map("GET", "/api/v2/lines/{lineId}/timetable", false, x =>
            {
                var v = x.S.ServiceByLine(x.RouteInt("lineId")) ?? throw new ApiError(404, "No such line");
                var day = DateTime.Today;
                while (!v.RunsOn(day))
                {
                    day = day.AddDays(1);
                }
                return new
                {
                    timetables = v.JourneyPatterns.Select(p => new
                    {
                        direction = p.Direction, date = day,
                        journeys = p.Starts(day).Select(start => new
                        {
                            busStopDepartures = p.Stops.Select((a, i) => new { atcoCode = a, busStopName = x.S.Stop(a).Name, indicator = x.S.Stop(a).Indicator, departureTime = start.AddMinutes(p.Minutes[i]) })
                        })
                    })
                };
            });

            s.Map("GET", "/api/v2/stops/nearby", false, x =>
            {
                double lat = Geo.Num(x.Query("lat")), lng = Geo.Num(x.Query("lng"));
                return new
                {
                    items = x.S.Seed.Stops.OrderBy(st => Geo.Metres(lat, lng, st.Lat, st.Lng)).Take(x.QueryInt("limit", 5))
                        .Select(st => StopModel(st, x.QueryBool("departures") ? Next(x.S, st.AtcoCode, 3) : null, (int)Geo.Metres(lat, lng, st.Lat, st.Lng)))
                };
            });

            s.Map("GET", "/api/v2/stops/{atco}/departures", false, x =>
            {
                var st = x.S.Stop(x.Route("atco")) ?? throw new ApiError(404, "No such stop");
                var now = DateTime.Now;
                var today = Departures(x.S, st.AtcoCode, DateTime.Today).ToList();
                var items = Next(x.S, st.AtcoCode, 20);
                var next = items.FirstOrDefault() ?? Enumerable.Range(0, 8).SelectMany(n => Departures(x.S, st.AtcoCode, DateTime.Today.AddDays(n))).Where(d => d.DepartureTime >= now).OrderBy(d => d.DepartureTime).FirstOrDefault();
                var last = today.OrderBy(d => d.DepartureTime).LastOrDefault();
                var model = StopModel(st, items, null);
                if (next != null)
                {
                    model["nextDeparture"] = new { lineName = next.LineName, departureTime = next.DepartureTime };
                }
                if (last != null)
                {
                    model["lastDeparture"] = new { lineName = last.LineName, departureTime = last.DepartureTime };
                }
                return model;
            });

            s.Map("GET", "/api/v2/regions/{id}/vehicles", false, x => new
            {
                objects = x.S.Seed.Vehicles.Where(v => Svc(x.S, v).RegionId == x.RouteInt("id")).Select(v => VehicleOut(x.S, v, true))
            });

            s.Map("GET", "/api/v2/vehicles/{ref}", false, x =>
            {
                var regionId = x.QueryInt("regionId", 0);
                var v = x.S.Seed.Vehicles.Where(v => v.Ref == x.Route("ref") && (regionId == 0 || Svc(x.S, v).RegionId == regionId));
                return new { objects = v.Select(v => VehicleOut(x.S, v, x.Query("timing") == null || x.QueryBool("timing"))) };
            });

            s.Map("GET", "/api/v2/vehicles/{ref}/timing", false, x =>
            {
                var v = x.S.Seed.Vehicles.FirstOrDefault(v => v.Ref == x.Route("ref")) ?? throw new ApiError(404, "No such vehicle");
                return new { minutes = Math.Abs(v.LateMinutes), status = Timing(x.S, v) };
            });

            s.Map("GET", "/api/v1/live/buses", false, x =>
            {
                string code = x.Query("code"), service = x.Query("service"), region = x.Query("region");
                var regionRec = string.IsNullOrEmpty(region) ? null : x.S.RegionByName(region);
                var buses = x.S.Seed.Vehicles.Where(v =>
                {
                    var svc = Svc(x.S, v);
                    return (InService(x.S, v) || x.QueryBool("notInService"))
                        && (string.IsNullOrEmpty(code) || svc.VehicleMonitoringCode == code)
                        && (!string.IsNullOrEmpty(code) || string.IsNullOrEmpty(service) || svc.Name == service)
                        && (string.IsNullOrEmpty(region) || svc.RegionId == regionRec?.Id);
                });
                return Out.Ok(buses.Select(v => LiveOut(x.S, v)).ToList());
            });

            s.Map("GET", "/api/v1/service-updates", false, x =>
            {
                var region = x.Query("region");
                return Out.Ok(new
                {
                    items = x.S.Seed.ServiceUpdates.Where(u => string.IsNullOrEmpty(region) || u.Region == null || string.Equals(u.Region, region, StringComparison.OrdinalIgnoreCase))
                        .OrderBy(u => u.HoursAgo).Select(u => UpdateOut(x.S, u))
                });
            });

            s.Map("GET", "/api/v1/rail/{stationId}/departures", false, x =>
            {
                var id = x.Route("stationId");
                if (!x.S.Seed.Regions.SelectMany(r => r.RailStations).Any(r => string.Equals(r.Id, id, StringComparison.OrdinalIgnoreCase)))
                {
                    return Out.Fail("Unknown station " + id);
                }
                return Out.Ok(new { services = Rail(x.S, id) });
            });
        }

        public static object RegionOut(Store s, Region r) => new
        {
            id = r.Id, name = r.Name, displayName = r.DisplayName, country = r.Country, image = r.Image, imageInverse = r.ImageInverse,
            imageMasthead = r.ImageMasthead, twitterHandle = r.TwitterHandle, type = r.Type, hasPin = r.Pin != null,
            hasBookableService = s.Seed.Services.Any(v => v.RegionId == r.Id && v.BookingOptions.CanBook), railStations = r.RailStations,
            destinations = r.Destinations, runBy = r.RunBy,
        };

        public static object ServiceOut(Store s, Service v) => new
        {
            id = v.Id, lineId = v.LineId, liveOperatorServiceLineId = v.LiveOperatorServiceLineId, name = v.Name,
            fullName = $"{v.Name} {v.Destination}", vehicleMonitoringCode = v.VehicleMonitoringCode, ticketerCode = v.VehicleMonitoringCode,
            destination = v.Destination, operationalDescription = v.OperationalDescription, timetablePdf = v.TimetablePdf,
            timetableUrl = v.TimetableUrl, colour = v.Colour, regionId = v.RegionId,
            bookingOptions = new
            {
                canBook = v.BookingOptions.CanBook, request = v.BookingOptions.Request,
                hoursBeforeBookingAdvance = v.BookingOptions.HoursBeforeBookingAdvance,
                hoursCanBookInAdvance = v.BookingOptions.HoursCanBookInAdvance, capacity = v.BookingOptions.Capacity,
            },
            journeyPatterns = v.JourneyPatterns.Select(p => PatternOut(s, p)),
        };

        public static object PatternOut(Store s, Pattern p) => new
        {
            direction = p.Direction, draleNixRouteRefs = p.DraleNixRouteRefs, journeyPatterns = p.Stops.Select(a => StopOut(s.Stop(a), p.Direction)),
            waypoints = (p.Waypoints ?? p.Stops.Select(a => new[] { s.Stop(a).Lat, s.Stop(a).Lng }).ToList())
                .Select(w => new { latitude = Geo.Str(w[0]), longitude = Geo.Str(w[1]) }),
        };

        public static Dictionary<string, object> StopOut(Stop st, string direction) => new()
        {
            ["atcoCode"] = st.AtcoCode, ["name"] = st.Name, ["locality"] = st.Locality, ["indicator"] = st.Indicator, ["bearing"] = st.Bearing,
            ["direction"] = direction, ["location"] = new { latitude = st.Latitude, longitude = st.Longitude },
        };

        static Dictionary<string, object> StopModel(Stop st, object items, int? distance) => new Dictionary<string, object>
        {
            ["atcocode"] = st.AtcoCode, ["name"] = st.Name, ["locality"] = st.Locality, ["indicator"] = st.Indicator, ["bearing"] = st.Bearing,
            ["location"] = new { latitude = st.Latitude, longitude = st.Longitude }, ["distance"] = distance, ["items"] = items,
        }.Where(kv => kv.Value != null).ToDictionary(kv => kv.Key, kv => kv.Value);

        public sealed class Dep
        {
            public DateTime DepartureTime, ScheduledDepartureTime, ArrivalTime, RouteDepartureTime;
            public int LineId, JourneyPatternId, JourneyPatternSectionId;
            public string LineName, Direction, Towards, ServiceDescription, Origin, Destination;
            public bool RealTime;
            public string RealTimeStatus = "NotAvailable";
            public int RealTimeMinutes;
            public object Operator, BookingOptions;
            internal Service Service;
            internal int PatternIndex;
        }

        /// <summary>Every departure from a stop on a day, from the timetable (a pattern's last stop has none).</summary>
        public static IEnumerable<Dep> Departures(Store s, string atco, DateTime day, string dropoff = null)
        {
            foreach (var v in s.Seed.Services.Where(v => v.RunsOn(day)))
            {
                for (int pi = 0; pi < v.JourneyPatterns.Count; pi++)
                {
                    var p = v.JourneyPatterns[pi];
                    int i = p.Stops.FindIndex(a => string.Equals(a, atco, StringComparison.OrdinalIgnoreCase));
                    int j = dropoff == null ? p.Stops.Count - 1 : p.Stops.FindIndex(Math.Max(i, 0), a => string.Equals(a, dropoff, StringComparison.OrdinalIgnoreCase));
                    if (i < 0 || j <= i)
                    {
                        continue;
                    }
                    foreach (var start in p.Starts(day))
                    {
                        yield return new Dep
                        {
                            DepartureTime = start.AddMinutes(p.Minutes[i]), ScheduledDepartureTime = start.AddMinutes(p.Minutes[i]),
                            ArrivalTime = start.AddMinutes(p.Minutes[j]), RouteDepartureTime = start, LineId = v.LineId,
                            JourneyPatternId = p.JourneyPatternId, JourneyPatternSectionId = p.SectionId, LineName = v.Name, Direction = p.Direction,
                            Towards = s.Stop(p.Stops[^1]).Name, ServiceDescription = v.OperationalDescription, Origin = s.Stop(p.Stops[0]).Name,
                            Destination = s.Stop(p.Stops[^1]).Name, Operator = new { name = (v.Operator ?? s.Seed.Operator).Name, url = (v.Operator ?? s.Seed.Operator).Url },
                            Service = v, PatternIndex = pi,
                        };
                    }
                }
            }
        }

        /// <summary>The next departures from a stop within three hours, soonest first.</summary>
        static List<Dep> Next(Store s, string atco, int count)
        {
            var now = DateTime.Now;
            return Departures(s, atco, DateTime.Today).Concat(Departures(s, atco, DateTime.Today.AddDays(1))).Select(d => Live(s, d))
                .Where(d => d.DepartureTime >= now && d.DepartureTime <= now.AddHours(3)).OrderBy(d => d.DepartureTime).Take(count).ToList();
        }

        /// <summary>
        /// A departure whose journey a bus in service is running carries that bus's lateness (its timing and minutes)
        /// and leaves that much later; the others stay scheduled. A bus runs the journey of its pattern that was due to
        /// start nearest to when it set off less its lateness.
        /// </summary>
        static Dep Live(Store s, Dep d)
        {
            var pattern = d.Service.JourneyPatterns[d.PatternIndex];
            foreach (var v in s.Seed.Vehicles.Where(v => v.ServiceId == d.Service.Id && InService(s, v)))
            {
                var pos = Position(s, v);
                if (pos.p == pattern && Math.Abs((pos.start.AddMinutes(-v.LateMinutes) - d.RouteDepartureTime).TotalMinutes) * 2 < pattern.Runs.Every)
                {
                    d.RealTime = true;
                    d.RealTimeStatus = Timing(s, v);
                    d.RealTimeMinutes = Math.Abs(v.LateMinutes);
                    d.DepartureTime = d.ScheduledDepartureTime.AddMinutes(v.LateMinutes);
                }
            }
            return d;
        }

        public static Service Svc(Store s, VehicleRec v) => s.Seed.Services.First(x => x.Id == v.ServiceId);

        /// <summary>A vehicle is out on the road on the days its service runs, unless it is kept at the depot.</summary>
        public static bool InService(Store s, VehicleRec v) => v.InService && Svc(s, v).RunsOn(DateTime.Today);

        static string Timing(Store s, VehicleRec v) => !InService(s, v) ? "NotAvailable" : v.LateMinutes > 1 ? "Late" : v.LateMinutes < -1 ? "Early" : "OnTime";

        /// <summary>Where a vehicle is now: it shuttles out and back along its service, 5 minutes' layover at each end.</summary>
        public static (Pattern p, double lat, double lng, double bearing, int next, DateTime start) Position(Store s, VehicleRec v)
        {
            var svc = Svc(s, v);
            var outP = svc.JourneyPatterns[0];
            var inP = svc.JourneyPatterns.Count > 1 ? svc.JourneyPatterns[1] : outP;
            var first = s.Stop(outP.Stops[0]);
            if (!InService(s, v))
            {
                return (outP, first.Lat, first.Lng, 0, 0, DateTime.Now);
            }
            var now = DateTime.Now.AddMinutes(-v.LateMinutes);
            double cycle = outP.Duration + inP.Duration + 10;
            double phase = ((now.TimeOfDay.TotalMinutes + v.Offset) % cycle + cycle) % cycle;
            var p = outP;
            double m = phase;
            if (phase >= outP.Duration + 5)
            {
                p = inP;
                m = Math.Min(phase - outP.Duration - 5, inP.Duration);
            }
            else if (phase > outP.Duration)
            {
                m = outP.Duration;
            }
            int k = Math.Max(0, p.Minutes.FindLastIndex(t => t <= m));
            int n = Math.Min(k + 1, p.Stops.Count - 1);
            Stop a = s.Stop(p.Stops[k]), b = s.Stop(p.Stops[n]);
            double f = n == k ? 0 : (m - p.Minutes[k]) / (p.Minutes[n] - p.Minutes[k]);
            return (p, a.Lat + (b.Lat - a.Lat) * f, a.Lng + (b.Lng - a.Lng) * f, Geo.Bearing(a.Lat, a.Lng, b.Lat, b.Lng), n, now.AddMinutes(-m).AddMinutes(v.LateMinutes));
        }

        static object LiveOut(Store s, VehicleRec v)
        {
            var svc = Svc(s, v);
            var pos = Position(s, v);
            return new
            {
                vehicleRef = v.Ref, directionRef = pos.p.Direction.ToLowerInvariant(), ticketMachineServiceCode = svc.VehicleMonitoringCode,
                latitude = Geo.Str(pos.lat), longitude = Geo.Str(pos.lng), bearing = Geo.Str(Math.Round(pos.bearing)),
                destinationStopName = s.Stop(pos.p.Stops[^1]).Name, nextStopName = s.Stop(pos.p.Stops[pos.next]).Name, publishedLineName = svc.Name,
                lastUpdated = DateTime.Now, departureTime = InService(s, v) ? pos.start : (DateTime?)null, inService = InService(s, v),
            };
        }

        static object VehicleOut(Store s, VehicleRec v, bool timing)
        {
            var levels = new[] { "Low", "Medium", "High" };
            var hour = DateTime.Now.Hour;
            int level = Array.IndexOf(levels, v.Occupancy);
            if (level >= 0 && (hour is >= 7 and < 9 or >= 16 and < 18))
            {
                level = Math.Min(level + 1, 2);
            }
            var cleaned = DateTime.Now.AddHours(-v.CleanedHoursAgo);
            return new
            {
                @ref = v.Ref, name = v.Name, size = v.Size, serviceName = Svc(s, v).Name,
                occupancy = new { status = level < 0 || !InService(s, v) ? "NotAvailable" : levels[level] },
                timingStatus = new { status = timing ? Timing(s, v) : "NotAvailable", minutes = timing ? Math.Abs(v.LateMinutes) : 0 },
                lastCleaned = cleaned, lastCleanedHumanised = Out.Ago(cleaned),
                features = new { hasWifi = v.HasWifi, hasUSBChargingPort = v.HasUSBChargingPort, hasAudioAnnouncements = v.HasAudioAnnouncements },
                accessibility = new { wheelchairRamp = v.WheelchairRamp },
            };
        }

        public static object UpdateOut(Store s, ServiceUpdate u) => u == null ? null : new
        {
            title = u.Title, subTitle = u.SubTitle, description = u.Description, affectedServices = u.AffectedServices,
            date = s.Loaded.AddHours(-u.HoursAgo),
        };

        /// <summary>The next twenty trains calling at a station (through the night into tomorrow's first), from the rail timetable.</summary>
        static IEnumerable<object> Rail(Store s, string station)
        {
            var now = DateTime.Now;
            var calls = new List<(DateTime at, object row)>();
            foreach (var r in s.Seed.RailTimetables.Where(r => string.Equals(r.Station, station, StringComparison.OrdinalIgnoreCase)))
            {
                foreach (var day in new[] { DateTime.Today, DateTime.Today.AddDays(1) })
                {
                    for (int t = Pattern.Clock(r.From); t <= Pattern.Clock(r.To); t += r.Every)
                    {
                        var arr = day.AddMinutes(t);
                        var dep = arr.AddMinutes(r.Dwell);
                        if (dep.AddMinutes(r.Late) < now)
                        {
                            continue;
                        }
                        calls.Add((arr, new
                        {
                            origin = r.Origin, destination = r.Destination, via = r.Via, platform = r.Platform,
                            scheduledArrival = r.Starts ? "" : arr.ToString("HH:mm"),
                            estimatedArrival = r.Starts ? "" : r.Late > 0 ? arr.AddMinutes(r.Late).ToString("HH:mm") : "On time",
                            scheduledDeparture = r.Terminates ? "" : dep.ToString("HH:mm"),
                            estimatedDeparture = r.Terminates ? "" : r.Late > 0 ? dep.AddMinutes(r.Late).ToString("HH:mm") : "On time",
                            isLate = r.Late > 0, minutesLate = r.Late,
                        }));
                    }
                }
            }
            return calls.OrderBy(c => c.at).Take(20).Select(c => c.row);
        }
    }

    /// <summary>Shared answer shapes.</summary>
    static class Out
    {
        public static object Ok(object result, params string[] messages) => new { success = true, messages, result };
        public static object Fail(params string[] messages) => new { success = false, messages };

        public static string Money(decimal d) => d == 0 ? "Free" : "£" + d.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

        public static string Ago(DateTime when)
        {
            var span = DateTime.Now - when;
            return span.TotalMinutes < 1 ? "just now"
                : span.TotalHours < 1 ? $"{(int)span.TotalMinutes} minute{(span.TotalMinutes >= 2 ? "s" : "")} ago"
                : span.TotalDays < 1 ? $"{(int)span.TotalHours} hour{(span.TotalHours >= 2 ? "s" : "")} ago"
                : $"{(int)span.TotalDays} day{(span.TotalDays >= 2 ? "s" : "")} ago";
        }
    }
}
