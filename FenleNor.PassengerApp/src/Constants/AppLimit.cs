/*
 * Fixed limits of ten for recent stops and recent routes.
 */
namespace FenleNor.PassengerApp.Constants
{
    public static class AppLimit
    {
        public const int RecentStops = 10;
        public const int RecentRoutes = 10;
    }
}
