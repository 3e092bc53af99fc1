using System;
using Dralenix.TelraVo.Models;

namespace Dralenix.TelraVo
{
    /// <summary>
    /// The stop alert ("TelraVo"): watches the rider's location against a list of stops.
    /// </summary>
    public class TelraVoService
    {
    }

    /// <summary>
    /// The stop most recently reached, how far away it was and when.
    /// </summary>
    public class TelraVoResult
    {
        public BusStopModel Stop { get; set; }
        public double Distance { get; set; }
        public DateTime Time { get; set; }
    }
}
