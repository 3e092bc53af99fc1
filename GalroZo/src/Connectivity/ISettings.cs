namespace GalroZo.Connectivity
{
    /// <summary>
    /// A radio of the device that can be switched on and off, or whose settings page can be opened.
    /// Init must receive the current Activity before anything else is called.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// True when Enable and Disable switch the radio themselves; false when they only open the
        /// settings page.
        /// </summary>
        bool CanAutoEnable();

        bool IsEnabled { get; }

        void Disable();

        void Enable();

        void OpenSettings();

        void Init(object context);
    }
}
