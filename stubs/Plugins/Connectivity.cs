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
        public static IConnectivity Current { get; } = new DeviceConnectivity();

        /// <summary>
        /// The stand-in phone is always on line: the back-end stand-in runs on the same machine.
        /// </summary>
        class DeviceConnectivity : IConnectivity
        {
            public bool IsConnected => true;
        }
    }
}
