// Stands in for Mono.Android's Android.Util.Log: the device log (logcat), written to standard error.
namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine($"D/{tag}: {msg}");
            return 0;
        }
    }
}
