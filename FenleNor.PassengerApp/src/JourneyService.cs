/*
 * Works out stop choices and reversed trips for a service made of journey patterns, where each
 * pattern is an ordered list of stops. The option methods build lists for origin and destination
 * pickers, either passing the request to the service's own lookups or filtering its stops
 * directly. The swap and return methods first use GetMatchedJourneyPatterns to find which
 * directions carry the original trip. If more than one direction does, the trip is kept as it is.
 * Otherwise stops on opposite-direction patterns are ranked with OrderBusStopsByLocation, and the
 * methods search for a pattern that runs from near the old destination to near the old origin. No
 * state is kept between calls.
 */
using System;
using Dralenix.App.Services.Models;
using System.Linq;
using System.Collections.Generic;
using Dralenix.Config;
using Dralenix.TelraVo.Utils;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2.Request;

namespace FenleNor.PassengerApp
{
    public class JourneyService
    {
        /// <summary>
        /// Returns an empty list for a null service or an empty code; otherwise the destination
        /// choices come entirely from ToDestinationStopsByAtcocode on the service.
        /// </summary>
        internal List<JourneyPatternModel> GetDestinationOptionsBasedOnService(ServiceBaseItem service, string atcoCode)
        {
            if (service == null)
            {
                return new List<JourneyPatternModel>();
            }
            if (!string.IsNullOrEmpty(atcoCode))
            {
                return service.ToDestinationStopsByAtcocode(atcoCode);
            }
            else
            {
                return new List<JourneyPatternModel>();
            }
        }
        /// <summary>
        /// Same shape, keyed by stop name; includeAtcocode is only passed through to
        /// ToDestinationStopsByName.
        /// </summary>
        internal List<JourneyPatternModel> GetDestinationOptionsBasedOnServiceAndStopName(ServiceBaseItem service, string name, string includeAtcocode)
        {
            if (service == null)
            {
                return new List<JourneyPatternModel>();
            }
            if (!string.IsNullOrEmpty(name))
            {
                return service.ToDestinationStopsByName(name, includeAtcocode);
            }
            else
            {
                return new List<JourneyPatternModel>();
            }
        }
        /// <summary>
        /// With a code, this defers to ToOriginStopsByAtcocode; without one, it lists every stop
        /// that has a later stop on some pattern.
        /// </summary>
        internal List<JourneyPatternModel> GetOriginOptionsBasedOnService(ServiceBaseItem service, string atcoCode)
        {
            if (service == null)
            {
                return new List<JourneyPatternModel>();
            }
            if (!string.IsNullOrEmpty(atcoCode))
            {
                return service.ToOriginStopsByAtcocode(atcoCode);
            }
            else
            {
                // Drops each pattern's last stop, because nothing follows it, then keeps the first
                // stop seen per AtcoCode and sorts by Name. Example: patterns A,B,C and B,D give
                // A,B and B, which reduce to A,B.
                return service.JourneyPatterns.SelectMany(x => x.JourneyPatterns.Take(x.JourneyPatterns.Count - 1)).GroupBy(x => x.AtcoCode).Select(s => s.FirstOrDefault()).OrderBy(x => x.Name).ToList();
            }
        }
        /// <summary>
        /// Origin choices by stop name; an empty name falls back to every boardable stop, one per
        /// name and locality.
        /// </summary>
        internal List<JourneyPatternModel> GetOriginOptionsBasedOnServiceAndStopName(ServiceBaseItem service, string name, string includeAtcocode)
        {
            if (service == null)
            {
                return new List<JourneyPatternModel>();
            }
            if (!string.IsNullOrEmpty(name))
            {
                return service.ToOriginStopsByName(name, includeAtcocode);
            }
            else
            {
                // Grouping by Name and Locality shows same-named stops in one locality once.
                // Inside a group, OrderBy on the bool puts the stop whose code equals
                // includeAtcocode first, since false sorts before true, so that stop stands for
                // the group when present.
                return service.JourneyPatterns.SelectMany(x => x.JourneyPatterns.Take(x.JourneyPatterns.Count - 1)).GroupBy(x => new { x.Name, x.Locality }).Select(s => s.OrderBy(x => x.AtcoCode != includeAtcocode).FirstOrDefault()).OrderBy(x => x.Name).ToList();
            }
        }

        /// <summary>
        /// Reverses a trip where the ends are matched by stop name. The result is the trip
        /// unchanged when both directions serve it, the best opposite-direction trip found, or else
        /// origin and destination exchanged.
        /// </summary>
        internal JourneyPickupDropoffJourney SwapDestinationByStopName(ServiceBaseItem service, JourneyPatternModel origin, JourneyPatternModel destination)
        {
            // Both ends are widened to the service's stops for the codes returned by
            // ApproxOppositeBusStopCodeAndSelf, so direction matching is not limited to the exact
            // two stops.
            var originOptions = service.ToStopsWithName(origin.ApproxOppositeBusStopCodeAndSelf());

            var destinationOptions = service.ToStopsWithName(destination.ApproxOppositeBusStopCodeAndSelf());

            var validPatterns = GetMatchedJourneyPatterns(service.JourneyPatterns, originOptions, destinationOptions);

            // Counts distinct Direction values over every stop of every pattern; a service with a
            // single direction goes straight to the plain exchange at the end.
            if (service.JourneyPatterns.SelectMany(s => s.JourneyPatterns).Select(e => e.Direction).Distinct().Count() > 1)
            {
                // These are the directions of patterns that run from an origin option to a later
                // destination option; two or more means the trip already works either way.
                var allDirections = validPatterns.Select(s => s.Item1).Distinct().ToList();
                if (allDirections.Count > 1)
                {
                    //there is a route that both directions are possible
                    return new JourneyPickupDropoffJourney
                    {
                        Origin = new JourneyPatternModel(origin),
                        Destination = new JourneyPatternModel(destination)
                    };
                }
                else
                {
                    // With no matched patterns, allDirections is empty and this is the enum's
                    // default value, so the filter below keeps patterns with a stop differing from
                    // that default.
                    var directionOfoiginalJourney = allDirections.FirstOrDefault();
                    // A pattern qualifies if any one of its stops has another direction, so
                    // patterns with mixed directions are included as well.
                    var patterns = service.JourneyPatterns.Where(s => s.JourneyPatterns.Any(b => b.Direction != directionOfoiginalJourney));
                    // One stop per AtcoCode, keeping the first occurrence, forms the candidate
                    // pool for both new ends.
                    var allOppisiteDirectionJourneyStops = patterns.SelectMany(s => s.JourneyPatterns).GroupBy(s => s.AtcoCode).Select(b => b.FirstOrDefault());
                    // The ranking by distance to the old destination is passed as the new origin
                    // candidates, and the ranking by distance to the old origin as the new
                    // destination candidates.
                    var allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewDestination = OrderBusStopsByLocation(allOppisiteDirectionJourneyStops, destination.Location.Latitude, destination.Location.Longitude);
                    var allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewOrigin = OrderBusStopsByLocation(allOppisiteDirectionJourneyStops, origin.Location.Latitude, origin.Location.Longitude);
                    var result = FindReturnBasedOnStops(patterns, allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewDestination, allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewOrigin);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            // Fallback when no opposite-direction pattern links the two rankings or the service
            // has one direction: the ends are exchanged, each wrapped in a new
            // JourneyPatternModel.
            return new JourneyPickupDropoffJourney
            {
                Origin = new JourneyPatternModel(destination),
                Destination = new JourneyPatternModel(origin)
            };
        }


        /// <summary>
        /// Collects every pairing of an origin candidate with a later matching stop on the same
        /// pattern and returns the best-ranked one, or null when no pattern links the two lists.
        /// </summary>
        private JourneyPickupDropoffJourney FindReturnBasedOnStops(IEnumerable<JourneyPattern> validPatterns, List<Tuple<double, JourneyPatternModel>> orderedStopsForNewOrigin, List<Tuple<double, JourneyPatternModel>> orderedStopsForNewDestination)
        {
            // Each entry holds the origin's rank, the destination's rank, and the candidate
            // journey.
            var results = new List<Tuple<int, int, JourneyPickupDropoffJourney>>();
            int index = 0;
            foreach (var routeA in orderedStopsForNewOrigin)
            {
                foreach (var pattern in validPatterns)
                {
                    var originStop = "";
                    var destinationStop = "";
                    foreach (var journey in pattern.JourneyPatterns)
                    {
                        // Until the pattern reaches the current origin candidate, only that
                        // candidate is looked for. The stop that matches is never tested as a
                        // destination; only the stops after it are.
                        if (string.IsNullOrEmpty(originStop))
                        {
                            if (routeA.Item2.AtcoCode == journey.AtcoCode)
                            { 
                                originStop = journey.AtcoCode;
                            }
                        }
                        else
                        {
                            int innerIndex = 0;                                    
                            // innerIndex counts along the whole destination ranking, so it is the
                            // matched stop's rank; it restarts for every stop in the pattern.
                            foreach (var routeB in orderedStopsForNewDestination)
                            {
                                if (routeB.Item2.AtcoCode == journey.AtcoCode)
                                {
                                    destinationStop = journey.AtcoCode;
                                    // The stops are looked up again by code in the ranked lists.
                                    // When the callers build those lists from GroupBy on AtcoCode,
                                    // each code appears once, so these lookups return the routeA
                                    // and routeB models.
                                    results.Add(new Tuple<int, int, JourneyPickupDropoffJourney>(index, innerIndex, new JourneyPickupDropoffJourney
                                    {
                                        Origin = new JourneyPatternModel(orderedStopsForNewOrigin.FirstOrDefault(s => s.Item2.AtcoCode == originStop)?.Item2),
                                        Destination = new JourneyPatternModel(orderedStopsForNewDestination.FirstOrDefault(s => s.Item2.AtcoCode == destinationStop)?.Item2)
                                    }));
                                }
                                innerIndex++;
                            }
                        }
                    }
                }
                index++;
            }
            if (results.Any())
            {
                // The lowest origin rank wins, and ties go to the lowest destination rank.
                // Example: origins ranked X then Y and destinations ranked P then Q; pattern X,Q,P
                // records (0,1) for Q and (0,0) for P, so X to P is returned.
                return results.OrderBy(x => x.Item1).ThenBy(x => x.Item2).ToList().FirstOrDefault().Item3;
            }
            return null;
        }

        /// <summary>
        /// Reverses a trip between two exact stops. The direction test is the same as in
        /// SwapDestinationByStopName, but the search is inline and returns the first hit instead of
        /// ranking every pairing.
        /// </summary>
        internal JourneyPickupDropoffJourney SwapDestination(ServiceBaseItem service, JourneyPatternModel origin, JourneyPatternModel destination)
        {
            var allOrigins = new List<JourneyPatternModel> { origin };
            var allDestinations = new List<JourneyPatternModel> { destination };

            var validPatterns = GetMatchedJourneyPatterns(service.JourneyPatterns, allOrigins, allDestinations);

            if (service.JourneyPatterns.SelectMany(s => s.JourneyPatterns).Select(e => e.Direction).Distinct().Count() > 1)
            {
                var allDirections = validPatterns.Select(s => s.Item1).Distinct().ToList();
                if (allDirections.Count > 1)
                {
                    //there is a route that both directions are possible
                    return new JourneyPickupDropoffJourney
                    {
                        Origin = new JourneyPatternModel(origin),
                        Destination = new JourneyPatternModel(destination)
                    };
                }
                else
                {
                    var directionOfoiginalJourney = allDirections.FirstOrDefault();
                    var patterns = service.JourneyPatterns.Where(s => s.JourneyPatterns.Any(b => b.Direction != directionOfoiginalJourney));
                    var allOppisiteDirectionJourneyStops = patterns.SelectMany(s => s.JourneyPatterns).GroupBy(s => s.AtcoCode).Select(b => b.FirstOrDefault());
                    var allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewDestination = OrderBusStopsByLocation(allOppisiteDirectionJourneyStops, destination.Location.Latitude, destination.Location.Longitude);
                    var allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewOrigin = OrderBusStopsByLocation(allOppisiteDirectionJourneyStops, origin.Location.Latitude, origin.Location.Longitude);
                    // The outer loop takes new origin candidates nearest the old destination
                    // first, so the first pattern that holds the nearest reachable candidate
                    // decides the result.
                    foreach (var se in allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewDestination)
                    {
                        foreach (var list in patterns)
                        {
                            var originStop = "";
                            var destinationStop = "";
                            foreach (var j in list.JourneyPatterns)
                            {
                                if (string.IsNullOrEmpty(originStop))
                                {
                                    if (se.Item2.AtcoCode == j.AtcoCode)
                                    {
                                        originStop = j.AtcoCode;
                                    }
                                }
                                else
                                {
                                    // This ranked list holds every stop of patterns, so every stop
                                    // after the origin matches here. destinationStop therefore
                                    // ends as the last stop that follows the origin in that
                                    // pattern. Example: pattern S,T,U with candidate T gives T to
                                    // U.
                                    foreach (var r in allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewOrigin)
                                    {
                                        if (r.Item2.AtcoCode == j.AtcoCode)
                                        {
                                            destinationStop = j.AtcoCode;
                                        }
                                    }
                                }
                            }
                            // A pattern where the candidate is the final stop sets no destination
                            // and is passed over.
                            if (!string.IsNullOrEmpty(originStop) && !string.IsNullOrEmpty(destinationStop))
                            {
                                return new JourneyPickupDropoffJourney
                                {
                                    Origin = new JourneyPatternModel(allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewDestination.FirstOrDefault(s => s.Item2.AtcoCode == originStop)?.Item2),
                                    Destination = new JourneyPatternModel(allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewOrigin.FirstOrDefault(s => s.Item2.AtcoCode == destinationStop)?.Item2)
                                };
                            }
                        }
                    }
                }
            }
            // Reached when the service has one direction or no qualifying pattern contains a
            // candidate with a later stop.
            return new JourneyPickupDropoffJourney
            {
                Origin = new JourneyPatternModel(destination),
                Destination = new JourneyPatternModel(origin)
            };
        }

        /// <summary>
        /// Unlike SwapDestination, this returns null when no trip is found. A service with a single
        /// direction searches all of its patterns instead of falling back.
        /// </summary>
        internal JourneyPickupDropoffJourney ReturnJourney(ServiceBaseItem service, JourneyPatternModel origin, JourneyPatternModel destination)
        {
            var allOrigins = new List<JourneyPatternModel> { origin };
            var allDestinations = new List<JourneyPatternModel> { destination };

            var validPatterns = GetMatchedJourneyPatterns(service.JourneyPatterns, allOrigins, allDestinations);

            if (service.JourneyPatterns.SelectMany(s => s.JourneyPatterns).Select(e => e.Direction).Distinct().Count() > 1)
            {
                var allDirections = validPatterns.Select(s => s.Item1).Distinct().ToList();
                if (allDirections.Count > 1)
                {
                    //there is a route that both directions are possible
                    return new JourneyPickupDropoffJourney
                    {
                        Origin = new JourneyPatternModel(origin),
                        Destination = new JourneyPatternModel(destination)
                    };
                }
                else
                {
                    var directionOfoiginalJourney = allDirections.FirstOrDefault();
                    var patterns = service.JourneyPatterns.Where(s => s.JourneyPatterns.Any(b => b.Direction != directionOfoiginalJourney));
                    var validJourney = GetJourneysBasedOnJourneyPatterns(service, patterns, origin, destination);
                    if (validJourney != null)
                    {
                        return validJourney;
                    }
                }
            }
            else
            {
                // With one direction, every pattern is searched, so the return trip may come from
                // the same patterns as the outbound one.
                var validJourney = GetJourneysBasedOnJourneyPatterns(service, service.JourneyPatterns, origin, destination);
                if (validJourney != null)
                {
                    return validJourney;
                }
            }
            return null;
        }

        /// <summary>
        /// The name-widened stops are used only to decide directions; the search itself ranks stops
        /// by the locations of origin and destination.
        /// </summary>
        internal JourneyPickupDropoffJourney ReturnJourneyByStopName(ServiceBaseItem service, JourneyPatternModel origin, JourneyPatternModel destination)
        {
            var originOptions = service.ToStopsWithName(origin.ApproxOppositeBusStopCodeAndSelf());

            var destinationOptions = service.ToStopsWithName(destination.ApproxOppositeBusStopCodeAndSelf());

            var validPatterns = GetMatchedJourneyPatterns(service.JourneyPatterns, originOptions, destinationOptions);

            if (service.JourneyPatterns.SelectMany(s => s.JourneyPatterns).Select(e => e.Direction).Distinct().Count() > 1)
            {
                var allDirections = validPatterns.Select(s => s.Item1).Distinct().ToList();
                if (allDirections.Count > 1)
                {
                    //there is a route that both directions are possible
                    return new JourneyPickupDropoffJourney
                    {
                        Origin = new JourneyPatternModel(origin),
                        Destination = new JourneyPatternModel(destination)
                    };
                }
                else
                {
                    var directionOfoiginalJourney = allDirections.FirstOrDefault();
                    var patterns = service.JourneyPatterns.Where(s => s.JourneyPatterns.Any(b => b.Direction != directionOfoiginalJourney));
                    var validJourney = GetJourneysBasedOnJourneyPatterns(service, patterns, origin, destination);
                    if (validJourney != null)
                    {
                        return validJourney;
                    }
                }
            }
            else
            {
                var validJourney = GetJourneysBasedOnJourneyPatterns(service, service.JourneyPatterns, origin, destination);
                if (validJourney != null)
                {
                    return validJourney;
                }
            }
            return null;
        }

        internal JourneyPatternModel OriginForDestination(ServiceBaseItem service, JourneyPatternModel origin, JourneyPatternModel destination)
        {
            var originName = origin.Name;
            // Chooses the first pattern that serves the destination and has a stop named like the
            // origin positioned before it. The result is null when no pattern qualifies. IndexOf
            // returns -1 when destination is not found by equality, and that pattern is then
            // rejected.
            var sameRouteServices = service.JourneyPatterns.Where(s => s.JourneyPatterns.Any(b => b.AtcoCode == destination.AtcoCode)).Where(s => s.JourneyPatterns.Any(b => b.Name == originName)).Where(s => s.JourneyPatterns.FindIndex(b => b.Name == originName) < s.JourneyPatterns.IndexOf(destination)).FirstOrDefault();
            // Takes the first stop named like the origin in the chosen pattern, which is the same
            // stop whose position FindIndex compared.
            return sameRouteServices?.JourneyPatterns.Find(b => b.Name == originName);
        }

        /// <summary>
        /// Removes duplicate stops of validPatterns by AtcoCode, ranks them by distance to each old
        /// end, and lets FindReturnBasedOnStops choose a trip that starts near the old destination
        /// and ends near the old origin.
        /// </summary>
        private JourneyPickupDropoffJourney GetJourneysBasedOnJourneyPatterns(ServiceBaseItem service, IEnumerable<JourneyPattern> validPatterns, JourneyPatternModel origin, JourneyPatternModel destination)
        {

            var groupedValidPatternsByStopsDirection = validPatterns.SelectMany(s => s.JourneyPatterns).GroupBy(s => s.AtcoCode).Select(b => b.FirstOrDefault());
            var allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewDestination = OrderBusStopsByLocation(groupedValidPatternsByStopsDirection, destination.Location.Latitude, destination.Location.Longitude);
            var allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewOrigin = OrderBusStopsByLocation(groupedValidPatternsByStopsDirection, origin.Location.Latitude, origin.Location.Longitude);
            var result = FindReturnBasedOnStops(validPatterns, allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewDestination, allOrderOppisiteDirectionJourneyStopsByClosestDistanceToNewOrigin);
            if (result != null)
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Keeps the patterns that pass an origin stop and, after it, a destination stop, each
        /// tagged with the Direction of its first stop.
        /// </summary>
        private List<Tuple<DirectionEnum, JourneyPattern>> GetMatchedJourneyPatterns(List<JourneyPattern> journeyPatterns, List<JourneyPatternModel> origins, List<JourneyPatternModel> destinations)
        {
            var validPatternsWithAtcoCode = new List<Tuple<DirectionEnum, JourneyPattern>>();

            foreach (var pattern in journeyPatterns)
            {
                var originStop = "";
                var destinationStop = "";
                foreach (var journey in pattern.JourneyPatterns)
                {
                    if (string.IsNullOrEmpty(originStop))
                    {
                        // Contains is a substring test on each option's AtcoCode string, so a stop
                        // matches when its code occurs within an option's code, and an exact match
                        // also counts.
                        if (origins.Any(s => s.AtcoCode.Contains(journey.AtcoCode)))
                        {
                            originStop = journey.AtcoCode;
                        }
                    }
                    else
                    {
                        // Only stops after the first origin match are checked. destinationStop
                        // keeps the last match, but only whether it is set matters.
                        if (destinations.Any(s => s.AtcoCode.Contains(journey.AtcoCode)))
                        {
                            destinationStop = journey.AtcoCode;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(originStop) && !string.IsNullOrEmpty(destinationStop))
                {
                    // The pattern has at least one stop here because a stop matched, so
                    // FirstOrDefault returns a stop.
                    validPatternsWithAtcoCode.Add(new Tuple<DirectionEnum, JourneyPattern>(pattern.JourneyPatterns.FirstOrDefault().Direction, pattern));
                }
            }

            return validPatternsWithAtcoCode;
        }

        /// <summary>
        /// Pairs each stop with DistanceUtil.calculateDistance from its location to the given
        /// point, with coordinates passed as strings, and sorts nearest first. OrderBy is stable,
        /// so stops at equal distance keep their input order.
        /// </summary>
        private List<Tuple<double, JourneyPatternModel>> OrderBusStopsByLocation(IEnumerable<JourneyPatternModel> allStops, string latitude, string longitude)
        {
            var results = new List<Tuple<double, JourneyPatternModel>>();
            foreach (var journey in allStops)
            {
                results.Add(new Tuple<double, JourneyPatternModel>(DistanceUtil.calculateDistance(journey.Location.Latitude, journey.Location.Longitude, latitude, longitude), journey));
            }
            return results.OrderBy(x => x.Item1).ToList();
        }
    }
}
