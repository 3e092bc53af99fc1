namespace Dralenix.App.Controls
{
    /// <summary>
    /// How a floating alert over a page looks: a plain message or an error.
    /// </summary>
    public enum FloatingAlertStyle
    {
        Message,
        Error,
    }
}
