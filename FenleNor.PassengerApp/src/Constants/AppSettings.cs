/*
 * Exposes IsProduction, whose getter always returns true.
 */
namespace FenleNor.PassengerApp.Constants
{
    public static class AppSettings
    {
        public static bool IsProduction
        {
            get { return true; }
        }
    }
}
