namespace GalroZo.Connectivity
{
    /// <summary>
    /// The device's Bluetooth radio.
    /// </summary>
    public interface IBlueooth : ISettings
    {
    }
}
