/*
 * Font family names kept as static strings for shared use.
 */
namespace FenleNor.PassengerApp.Constants
{
    public static class Fonts
    {
        /// <summary>
        /// Default and DefaultLight name the same family.
        /// </summary>
        public static readonly string Default = "Montserrat-Light";
        public static readonly string DefaultLight = "Montserrat-Light";
        public static readonly string DefaultRegular = "Montserrat-Regular";
        public static readonly string DefaultBold = "Montserrat-Bold";
        public static readonly string Numbers = "Roboto-Thin";
    }
}
