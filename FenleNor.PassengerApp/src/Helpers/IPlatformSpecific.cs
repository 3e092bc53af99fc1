namespace FenleNor.PassengerApp.Helpers
{
    /// <summary>
    /// Device facts and switches that only the platform head can supply; read through the
    /// static App.PlatformSpecific.
    /// </summary>
    public interface IPlatformSpecific
    {
        /// <summary>
        /// True on an emulator rather than a real device.
        /// </summary>
        bool IsSimulator { get; }

        void SetMenuVisibility(bool visible);
    }
}
