namespace FenleNor.PassengerApp.Droid
{
    /// <summary>
    /// The launcher icons' resource ids, which the designer files of the repo lack (the
    /// notification icon uses ic_launcher_round).
    /// </summary>
    public partial class Resource
    {
        public partial class Mipmap
        {
            // aapt resource value: 0x7f0e0000
            public const int ic_launcher = 2131623936;

            // aapt resource value: 0x7f0e0001
            public const int ic_launcher_round = 2131623937;
        }
    }
}
