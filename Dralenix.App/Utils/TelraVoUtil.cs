using System.Collections.Generic;
using System.Linq;
using Dralenix.App.ViewModels.Travel;

namespace Dralenix.App.Utils
{
    public static class TelraVoUtil
    {
        /// <summary>
        /// Empty stop rows to show while the real ones load (five, or one when single).
        /// </summary>
        public static IEnumerable<BusStopViewModel> DummyData(bool single)
        {
            return Enumerable.Range(0, single ? 1 : 5).Select(x => new BusStopViewModel()).ToList();
        }
    }
}
