// Stands in for Plugin.Connectivity (CrossConnectivity) and Plugin.Connectivity.Abstractions: the
// stand-in phone's network state.
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current => Device;

        /// <summary>
        /// The stand-in phone's network, which a test or the host can turn off and on.
        /// </summary>
        public static DeviceConnectivity Device { get; } = new DeviceConnectivity();
    }

    /// <summary>
    /// The stand-in phone is on line unless turned off: the back-end stand-in runs on the same machine.
    /// </summary>
    public class DeviceConnectivity : IConnectivity
    {
        public bool IsConnected { get; set; } = true;
    }
}
