/*
 * Declares platform operations: opening settings for an app bundle id, and clearing cookies.
 */
namespace GalroZo.Native
{
    public interface INative
    {
        void LaunchSettingsApp(string appBundleId);

        void ClearAllCookies();
    }
}
