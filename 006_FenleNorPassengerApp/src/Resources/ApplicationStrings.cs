namespace FenleNor.PassengerApp.Resources
{
    /// <summary>
    /// App-wide strings imported with <c>using static</c> by the tickets page; it uses none of them yet.
    /// </summary>
    public static class ApplicationStrings
    {
    }
}
