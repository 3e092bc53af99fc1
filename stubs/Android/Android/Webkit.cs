// Stands in for Mono.Android's Android.Webkit.CookieManager: the cookies of the app's web views. The text screen's
// web views keep no cookies, so there is nothing to remove.
namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public sealed class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public void RemoveAllCookies(IValueCallback callback)
        {
            callback?.OnReceiveValue(null);
        }

        public void Flush()
        {
        }
    }
}
