// Stands in for Mono.Android's Java.Lang.Object: the base class of every Java-backed object on Android.
namespace Java.Lang
{
    /// <summary>
    /// Base of the objects Android hands to Java; here a plain .NET object.
    /// </summary>
    public class Object : System.IDisposable
    {
        public Object()
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
