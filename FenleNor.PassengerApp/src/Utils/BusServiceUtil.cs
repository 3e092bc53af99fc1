/*
 * Returns one fixed colour and one fixed icon name for bus services; the service argument is never
 * used.
 */
using Dralenix.App.Utils;
using Dralenix.App.ViewModels.Tickets;

namespace FenleNor.PassengerApp.Utils
{
    public class BusServiceUtil
    {
        internal static string ServiceColor(string service)
        {
            return "#6aacc8";
        }

        internal static string ServiceImage(string service)
        {
            return $"ic_bus_24_primary";
        }

      
    }
}
