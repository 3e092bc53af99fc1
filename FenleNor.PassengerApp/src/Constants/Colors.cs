/*
 * Shared Xamarin.Forms colors built once from hex strings and read as static fields by other code.
 */
namespace FenleNor.PassengerApp.Constants
{
    using Xamarin.Forms;

    public static class Colors
    {
        public static readonly Color DefaultBg = Color.FromHex("#f5f5f5");

        public static readonly Color NavText = Color.FromHex("#030303");
        public static readonly Color Primary = Color.FromHex("#0076FF");

        /// <summary>
        /// These alias Primary, and static fields initialise in text order, so Primary must stay
        /// declared above them or they get the default Color.
        /// </summary>
        public static readonly Color DefaultResponse = Primary;
        public static readonly Color DefaultResponseBorder = Primary;

        public static readonly Color Seperator = Color.FromHex("#DDDDDD");

        public static readonly Color Success = Color.FromHex("#44db5e");
        public static readonly Color Danger = Color.FromHex("#fe2851");
    }
}
