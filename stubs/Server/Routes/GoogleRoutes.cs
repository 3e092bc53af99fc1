// Stands in for Google Places Autocomplete and Directions (transit): Google-shaped answers computed from the seed's places, stops and timetable.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FenleNor.Server
{
    static class GoogleRoutes
    {
        /// <summary>
        /// Walking speed in metres per second: 650 m takes 500 s.
        /// </summary>
        const double WalkMps = 1.3;
        /// <summary>The longest walk to or from a stop that a transit route offers.</summary>
        const double MaxWalkM = 2000;

        public static void Map(StandInServer s)
        {
            s.Map("GET", "/google/place/autocomplete/json", false, x =>
            {
                var input = (x.Query("input") ?? "").Trim();
                var near = Point(x.S, x.Query("location"));
                // Matches places whose name and address together contain the input, ignoring case;
                // empty input matches nothing and answers ZERO_RESULTS. With a location, the five
                // nearest come first. Without one, the sort key is 0 and the seed's order is kept.
                var found = x.S.Seed.Places
                    .Where(p => input.Length > 0 && $"{p.Name} {p.Address}".Contains(input, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(p => near == null ? 0 : Geo.Metres(near.Value.lat, near.Value.lng, p.Lat, p.Lng)).Take(5).ToList();
                return new
                {
                    status = found.Count > 0 ? "OK" : "ZERO_RESULTS",
                    predictions = found.Select(p => new
                    {
                        place_id = p.Id, description = $"{p.Name}, {p.Address}",
                        structured_formatting = new { main_text = p.Name, secondary_text = p.Address }, types = new[] { "point_of_interest" },
                    }),
                };
            });

            s.Map("GET", "/google/directions/json", false, x =>
            {
                var from = Point(x.S, x.Query("origin"));
                var to = Point(x.S, x.Query("destination"));
                // An origin or destination that Point cannot read gives NOT_FOUND with no routes.
                if (from == null || to == null)
                {
                    return new { status = "NOT_FOUND", routes = Array.Empty<object>() };
                }
                // Sending arrival_time makes the search arrive-by, and it wins over
                // departure_time.
                bool arriveBy = x.Query("arrival_time") != null;
                var when = Time(x.Query("arrival_time") ?? x.Query("departure_time"));
                var routes = Transit(x.S, from.Value, to.Value, when, arriveBy);
                // With no bus route, one straight walk is offered: 1300 m takes 1000 s, and an
                // arrive-by walk starts that much before the asked time.
                if (routes.Count == 0)
                {
                    var walk = Geo.Metres(from.Value.lat, from.Value.lng, to.Value.lat, to.Value.lng) / WalkMps;
                    var start = arriveBy ? when.AddSeconds(-walk) : when;
                    routes.Add(Route(from.Value, to.Value, start, new List<object> { Walk(from.Value, to.Value, "Walk to " + to.Value.name) }, start.AddSeconds(walk)));
                }
                return new { status = "OK", geocoded_waypoints = Array.Empty<object>(), routes };
            });
        }

        /// <summary>"place_id:ID", "lat,lng" or a place's name.</summary>
        static (double lat, double lng, string name)? Point(Store s, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            // The prefix "place_id:" is nine characters long. What follows it is matched against
            // place ids, or against place names ignoring case.
            var id = text.StartsWith("place_id:") ? text.Substring(9) : text;
            var place = s.Seed.Places.FirstOrDefault(p => p.Id == id || string.Equals(p.Name, id, StringComparison.OrdinalIgnoreCase));
            if (place != null)
            {
                return (place.Lat, place.Lng, $"{place.Name}, {place.Address}");
            }
            var parts = text.Split(',');
            // Anything else must be exactly two invariant-culture numbers, such as "52.2,0.12",
            // which also becomes the point's name; otherwise the result is null.
            if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat) && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
            {
                return (lat, lng, text);
            }
            return null;
        }

        /// <summary>
        /// Digits are read as Unix seconds and turned into local time. Other text is parsed as a
        /// local time, and null or unreadable text means now.
        /// </summary>
        static DateTime Time(string text) =>
            long.TryParse(text, out var unix) ? DateTimeOffset.FromUnixTimeSeconds(unix).LocalDateTime
            : DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var d) ? d : DateTime.Now;

        /// <summary>Up to three bus routes: walk to the nearest stop on a service that reaches a stop near the destination, ride, walk on.</summary>
        static List<object> Transit(Store s, (double lat, double lng, string name) from, (double lat, double lng, string name) to, DateTime when, bool arriveBy)
        {
            var options = new List<(DateTime leave, DateTime arrive, List<object> steps)>();
            // A bus route is offered only if walking to and from it is shorter than walking the
            // whole way directly.
            var direct = Geo.Metres(from.lat, from.lng, to.lat, to.lng);
            foreach (var v in s.Seed.Services)
            {
                var agency = v.Operator ?? s.Seed.Operator;
                foreach (var p in v.JourneyPatterns)
                {
                    var stops = p.Stops.Select(s.Stop).ToList();
                    // i is the pattern stop nearest the origin and j the one nearest the
                    // destination. j must come after i, and neither walk may exceed MaxWalkM.
                    int i = Enumerable.Range(0, stops.Count).OrderBy(k => Geo.Metres(from.lat, from.lng, stops[k].Lat, stops[k].Lng)).First();
                    int j = Enumerable.Range(0, stops.Count).OrderBy(k => Geo.Metres(to.lat, to.lng, stops[k].Lat, stops[k].Lng)).First();
                    double walkIn = Geo.Metres(from.lat, from.lng, stops[i].Lat, stops[i].Lng), walkOut = Geo.Metres(stops[j].Lat, stops[j].Lng, to.lat, to.lng);
                    if (j <= i || walkIn + walkOut >= direct || walkIn > MaxWalkM || walkOut > MaxWalkM)
                    {
                        continue;
                    }
                    // Yesterday, today and tomorrow are tried on the days the service runs. A
                    // journey that starts late the day before or early the next day can therefore
                    // also be offered.
                    foreach (var day in new[] { when.Date.AddDays(-1), when.Date, when.Date.AddDays(1) }.Where(v.RunsOn))
                    {
                        foreach (var start in p.Starts(day))
                        {
                            // Minutes holds each stop's offset from the journey start. A start at
                            // 09:00 with Minutes[i] 12 and Minutes[j] 30 boards at 09:12 and
                            // alights at 09:30, and a 390 m walk in means leaving at 09:07.
                            DateTime board = start.AddMinutes(p.Minutes[i]), alight = start.AddMinutes(p.Minutes[j]);
                            DateTime leave = board.AddSeconds(-walkIn / WalkMps), arrive = alight.AddSeconds(walkOut / WalkMps);
                            // An arrive-by search drops journeys that arrive after the asked time;
                            // otherwise, journeys that need leaving before it are dropped.
                            if (arriveBy ? arrive > when : leave < when)
                            {
                                continue;
                            }
                            // The ride's polyline runs through stops i to j inclusive, and
                            // num_stops counts j - i; the headsign is the pattern's last stop.
                            var ride = new
                            {
                                travel_mode = "TRANSIT", html_instructions = $"Bus towards {stops[^1].Name}",
                                distance = Distance(Geo.Metres(stops[i].Lat, stops[i].Lng, stops[j].Lat, stops[j].Lng)),
                                duration = Duration((alight - board).TotalSeconds), start_location = new { lat = stops[i].Lat, lng = stops[i].Lng },
                                end_location = new { lat = stops[j].Lat, lng = stops[j].Lng },
                                polyline = new { points = Polyline(stops.Skip(i).Take(j - i + 1).Select(st => (st.Lat, st.Lng))) },
                                transit_details = new
                                {
                                    departure_stop = new { name = stops[i].Name, location = new { lat = stops[i].Lat, lng = stops[i].Lng } },
                                    arrival_stop = new { name = stops[j].Name, location = new { lat = stops[j].Lat, lng = stops[j].Lng } },
                                    departure_time = Clock(board), arrival_time = Clock(alight), headsign = stops[^1].Name, num_stops = j - i,
                                    line = new
                                    {
                                        name = v.OperationalDescription ?? v.Destination, short_name = v.Name,
                                        color = v.Colour ?? agency.Colour, text_color = agency.TextColour,
                                        vehicle = new { name = "Bus", type = "BUS", icon = "~/images/transit/bus.png", local_icon = (string)null },
                                        agency = new { name = agency.Name, url = agency.Url },
                                        agencies = new[] { new { name = agency.Name, url = agency.Url } },
                                    },
                                },
                            };
                            // Each option is walk in, ride, walk out, kept with its leave and
                            // arrive times for ranking.
                            options.Add((leave, arrive, new List<object>
                            {
                                Walk(from, (stops[i].Lat, stops[i].Lng, stops[i].Name), "Walk to " + stops[i].Name),
                                ride,
                                Walk((stops[j].Lat, stops[j].Lng, stops[j].Name), to, "Walk to " + to.name),
                            }));
                        }
                    }
                }
            }
            // An arrive-by search prefers the latest leaving time, then the shortest trip.
            // Otherwise the earliest arrival comes first, then the latest leaving time.
            var best = arriveBy ? options.OrderByDescending(o => o.leave).ThenBy(o => o.arrive - o.leave) : options.OrderBy(o => o.arrive).ThenByDescending(o => o.leave);
            return best.Take(3).Select(o => Route(from, to, o.leave, o.steps, o.arrive)).ToList();
        }

        static object Walk((double lat, double lng, string name) a, (double lat, double lng, string name) b, string text)
        {
            // A walk is the straight line between its ends, timed at WalkMps.
            var m = Geo.Metres(a.lat, a.lng, b.lat, b.lng);
            return new
            {
                travel_mode = "WALKING", html_instructions = text, distance = Distance(m), duration = Duration(m / WalkMps),
                start_location = new { a.lat, a.lng }, end_location = new { b.lat, b.lng },
                polyline = new { points = Polyline(new[] { (a.lat, a.lng), (b.lat, b.lng) }) },
            };
        }

        /// <summary>
        /// Bounds and the overview polyline use only the two ends, not the stops in between, and
        /// the leg distance is the straight-line distance.
        /// </summary>
        static object Route((double lat, double lng, string name) a, (double lat, double lng, string name) b, DateTime leave, List<object> steps, DateTime arrive) => new
        {
            summary = "", copyrights = "Stand-in data", warnings = Array.Empty<string>(),
            bounds = new
            {
                northeast = new { lat = Math.Max(a.lat, b.lat), lng = Math.Max(a.lng, b.lng) },
                southwest = new { lat = Math.Min(a.lat, b.lat), lng = Math.Min(a.lng, b.lng) },
            },
            overview_polyline = new { points = Polyline(new[] { (a.lat, a.lng), (b.lat, b.lng) }) },
            legs = new[]
            {
                new
                {
                    departure_time = Clock(leave), arrival_time = Clock(arrive), duration = Duration((arrive - leave).TotalSeconds),
                    distance = Distance(Geo.Metres(a.lat, a.lng, b.lat, b.lng)), start_address = a.name, end_address = b.name,
                    start_location = new { a.lat, a.lng }, end_location = new { b.lat, b.lng },
                    steps,
                },
            },
        };

        /// <summary>
        /// Text is 12-hour, so 13:05 gives "1:05pm" and 00:30 gives "12:30am". value is Unix
        /// seconds, with a local or unspecified time read with the local offset.
        /// </summary>
        static object Clock(DateTime t) => new
        {
            text = t.ToString("h:mm", CultureInfo.InvariantCulture) + (t.Hour < 12 ? "am" : "pm"), time_zone = TimeZoneInfo.Local.Id,
            value = new DateTimeOffset(t).ToUnixTimeSeconds(),
        };

        /// <summary>
        /// Under 1000 m the text is rounded to 10 m, so 437 gives "440 m". From 1000 m on it is
        /// kilometres to one decimal, so 2340 gives "2.3 km". value is whole metres, truncated.
        /// </summary>
        static object Distance(double m) => new { text = m < 1000 ? $"{Math.Round(m / 10) * 10:0} m" : (m / 1000).ToString("0.0", CultureInfo.InvariantCulture) + " km", value = (int)m };

        static object Duration(double seconds)
        {
            // At least one minute is shown: 20 s gives "1 min" and 5400 s gives "1 hour 30 mins".
            // value is whole seconds, truncated.
            int mins = Math.Max(1, (int)Math.Round(seconds / 60));
            var text = mins < 60 ? $"{mins} min{(mins == 1 ? "" : "s")}" : $"{mins / 60} hour{(mins / 60 == 1 ? "" : "s")} {mins % 60} mins";
            return new { text, value = (int)seconds };
        }

        /// <summary>Google's encoded polyline format.</summary>
        static string Polyline(IEnumerable<(double lat, double lng)> points)
        {
            var sb = new StringBuilder();
            // The previous point starts at 0, so the first point is written in full and each later
            // one as the change from the one before.
            long pLat = 0, pLng = 0;
            foreach (var (lat, lng) in points)
            {
                // Coordinates are kept to five decimal places as whole numbers.
                long iLat = (long)Math.Round(lat * 1e5), iLng = (long)Math.Round(lng * 1e5);
                foreach (var d in new[] { iLat - pLat, iLng - pLng })
                {
                    // The value is doubled, and a negative one is bit-inverted after doubling, so
                    // 3 becomes 6 and -3 becomes 5; the sign ends up in the lowest bit.
                    long v = d < 0 ? ~(d << 1) : d << 1;
                    // Five bits at a time go out, lowest first. Each chunk but the last carries
                    // the 0x20 flag, and 63 is added so every character is printable. A change of
                    // 0.00003 degrees is 3, then 6, written as "E".
                    while (v >= 0x20)
                    {
                        sb.Append((char)((0x20 | (v & 0x1f)) + 63));
                        v >>= 5;
                    }
                    sb.Append((char)(v + 63));
                }
                (pLat, pLng) = (iLat, iLng);
            }
            return sb.ToString();
        }
    }
}
