// Stands in for Xamarin.Essentials.DeviceDisplay and DisplayInfo: the stand-in phone's screen.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        /// <summary>
        /// A 1080 x 2340 pixel portrait screen at density 2.75 (393 x 851 device-independent units).
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>
        /// In pixels.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// In pixels.
        /// </summary>
        public double Height { get; }

        public double Density { get; }
    }
}
