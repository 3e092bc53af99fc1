namespace Dralenix.App.Services.Utils
{
    /// <summary>
    /// A time as shown to the passenger: the clock time, and the minutes to go when it is close.
    /// </summary>
    public class TimeResult
    {
        public string Time { get; set; }
        public string Minutes { get; set; }
    }
}
