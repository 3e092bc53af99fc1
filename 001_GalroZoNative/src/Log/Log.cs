namespace GalroZo.Log
{
    /// <summary>
    /// The library's log. The app only names it (through an alias) and writes nothing to it.
    /// </summary>
    public static class Log
    {
    }
}
