using System.Collections.Generic;
using System.Linq;

namespace GalroZo.GoogleServices.Entities
{
    /// <summary>
    /// The ride of a transit step: where it gets off, when it leaves, and on which line.
    /// </summary>
    public class TransitDetails
    {
        public Stop arrival_stop { get; set; }

        public TimeValue departure_time { get; set; }

        public int num_stops { get; set; }

        public Line line { get; set; }
    }

    public class Stop
    {
        public string name { get; set; }
    }

    public class Line
    {
        public string name { get; set; }

        public string short_name { get; set; }

        /// <summary>
        /// The line's colour, as "#rrggbb".
        /// </summary>
        public string color { get; set; }

        public string text_color { get; set; }

        public List<Agency> agencies { get; set; } = new List<Agency>();

        /// <summary>
        /// The first of the operators running the line, or null.
        /// </summary>
        public Agency agency => agencies?.FirstOrDefault();

        public Vehicle vehicle { get; set; }
    }

    /// <summary>
    /// An operator running a line.
    /// </summary>
    public class Agency
    {
        public string name { get; set; }

        public string url { get; set; }
    }

    public class Vehicle
    {
        /// <summary>
        /// A protocol-relative address ("//...") of the vehicle type's icon.
        /// </summary>
        public string icon { get; set; }

        /// <summary>
        /// A protocol-relative address of the local operator's icon, when it has one.
        /// </summary>
        public string local_icon { get; set; }
    }
}
