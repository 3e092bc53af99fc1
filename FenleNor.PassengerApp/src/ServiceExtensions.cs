namespace FenleNor.PassengerApp
{
    using System.Collections.Generic;
    using System.Linq;
    using Dralenix.App.Services.Models.Api.Response.TelraVo;

    /// <summary>
    /// Each helper walks every journey pattern of the service and merges the stops it finds into
    /// one list sorted by Name. No patterns or no match gives an empty list.
    /// </summary>
    public static class ServiceExtensions
    {
        /// <summary>
        /// Finds where the user is travelling to: returns the stops that come after each occurrence of the stop they selected.
        /// </summary>
        public static List<JourneyPatternModel> ToDestinationStopsByName(this ServiceBaseItem service, string name, string includeAtcocode)
        {
            // This is the listed we will filter
            // Aggregate stops that are list multiple times i.e.: ahsrm & brsrm
            var destinations = new List<JourneyPatternModel>();

            // A stop whose AtcoCode equals includeAtcocode wins its name group, as in
            // ToOriginStopsByName. Otherwise the first one collected is kept.
            foreach (JourneyPattern journey in service.JourneyPatterns)
            {
                // Find the stop with the same name first, then aggregate all the items after that point in the list.
                foreach (JourneyPatternModel journeyPattern in journey.JourneyPatterns.Where(x => x.ApproxOppositeBusStopCodeAndSelf() == name))
                {
                    // This indexOf searches for the FIRST element that matches the atcocode, so firstOrDefault will be utilised.
                    int indexOf = journey.JourneyPatterns.IndexOf(journeyPattern);
                    // Skip(indexOf + 1) leaves out the selected stop itself, so only later stops
                    // are offered. IndexOf returns the first equal entry. Runs added more than
                    // once, from several patterns or matches, are merged by the grouping below.
                    destinations.AddRange(journey.JourneyPatterns.Skip(indexOf + 1));
                }
            }

            // Ignore duplicates
            return destinations
                // Group by name, because atcocode isnt standard for each departure i.e., ahsrm & brsrm
                .GroupBy(x => x.BusStopNameLocality())
                .Select(s => s.OrderBy(x => x.AtcoCode != includeAtcocode).FirstOrDefault()) // Use a specific Atcocode only if we find it, use the first item otherwise (we don't initially know the atcocode)
                .OrderBy(x => x.Name)
                .ToList();
        }

        /// <summary>
        /// Matching is on exact AtcoCode, so one entry per code survives. Name only sets the output
        /// order.
        /// </summary>
        public static List<JourneyPatternModel> ToDestinationStopsByAtcocode(this ServiceBaseItem service, string atcocode)
        {
            // This is the listed we will filter
            // Aggregate stops that are list multiple times i.e.: ahsrm & brsrm
            var destinations = new List<JourneyPatternModel>();

            foreach (JourneyPattern journey in service.JourneyPatterns)
            {
                // Find the stop with the same atcocode first, then aggregate all the items after that point in the list.
                foreach (JourneyPatternModel journeyPattern in journey.JourneyPatterns.Where(x => x.AtcoCode == atcocode))
                {
                    // This indexOf searches for the FIRST element that matches the atcocode, so firstOrDefault will be utilised.
                    int indexOf = journey.JourneyPatterns.IndexOf(journeyPattern);
                    destinations.AddRange(journey.JourneyPatterns.Skip(indexOf + 1));
                }
            }

            // Ignore duplicates
            return destinations
                // Group by atcocode
                .GroupBy(x => x.AtcoCode)
                .Select(s => s.FirstOrDefault()) // Due to groupby, this will select a distinct atcocode
                .OrderBy(x => x.Name)
                .ToList();
        }

        public static List<JourneyPatternModel> ToOriginStopsByAtcocode(this ServiceBaseItem service, string atcocode)
        {
            // This is the listed we will filter
            // Aggregate stops that are list multiple times i.e.: ahsrm & brsrm
            var destinations = new List<JourneyPatternModel>();

            foreach (JourneyPattern journey in service.JourneyPatterns)
            {
                // Only the first occurrence of the code in each pattern is used, and patterns
                // without it add nothing.
                JourneyPatternModel journeyPattern = journey.JourneyPatterns.FirstOrDefault(x => x.AtcoCode == atcocode);
                if (journeyPattern != null)
                {
                    // This indexOf searches for the FIRST element that matches the atcocode, so firstOrDefault will be utilised.
                    int indexOf = journey.JourneyPatterns.IndexOf(journeyPattern);
                    destinations.AddRange(journey.JourneyPatterns.Take(indexOf));
                }
            }

            // Ignore duplicates
            return destinations
                // Group by atcocode
                .GroupBy(x => x.AtcoCode)
                .Select(s => s.FirstOrDefault()) // Due to groupby, this will select a distinct atcocode
                .OrderBy(x => x.Name)
                .ToList();
        }

        public static List<JourneyPatternModel> ToOriginStopsByName(this ServiceBaseItem service, string name, string includeAtcocode)
        {
            // This is the listed we will filter
            // Aggregate stops that are list multiple times i.e.: ahsrm & brsrm
            var destinations = new List<JourneyPatternModel>();

            foreach (JourneyPattern journey in service.JourneyPatterns)
            {
                foreach (JourneyPatternModel journeyPattern in journey.JourneyPatterns.Where(x => x.ApproxOppositeBusStopCodeAndSelf() == name))
                {
                    // This indexOf searches for the FIRST element that matches the atcocode, so firstOrDefault will be utilised.
                    int indexOf = journey.JourneyPatterns.IndexOf(journeyPattern);
                    destinations.AddRange(journey.JourneyPatterns.Take(indexOf));
                }
            }

            // OrderBy puts false before true. For a group [ahsrm, brsrm] with includeAtcocode
            // brsrm, the keys are [true, false], so brsrm is kept. When nothing matches, OrderBy
            // is stable and the first entry collected stays.
            return destinations
                // Group by name, because atcocode isnt standard for each departure i.e., ahsrm & brsrm
                .GroupBy(x => x.BusStopNameLocality())
                .Select(s => s.OrderBy(x => x.AtcoCode != includeAtcocode).FirstOrDefault()) // Use a specific Atcocode only if we find it, use the first item otherwise (we don't initially know the atcocode)
                .OrderBy(x => x.Name)
                .ToList();
        }

        /// <summary>
        /// Grouping runs inside each pattern, so a stop found in several patterns appears once per
        /// pattern in the result.
        /// </summary>
        public static List<JourneyPatternModel> ToStopsWithName(this ServiceBaseItem service, string name)
        {
            // Returns a list of unique stops for users to select their boarding and alighting stops.
            return service.JourneyPatterns
                .SelectMany(s => s.JourneyPatterns
                    .Where(b => b.ApproxOppositeBusStopCodeAndSelf() == name)
                    // Both Ahsam and Brsam exist - but they are treated as separate stops with their own atcocode, but are telling of the same stop, only pick one
                    .GroupBy(a => a.AtcoCode) // Group by atcocode
                    .Select(x => x.FirstOrDefault())) // Due to groupby, this will select a distinct atcocode
                .ToList(); // Convert into a list
        }
    }
}
