/*
 * Reports the installed app's version name and version code by reading its own package info
 * through the application context.
 */
using Android.App;

namespace FenleNor.PassengerApp.Droid
{
    public class Version_Android : IAppVersion
    {
        public string GetVersion()
        {
            var context = Application.Context;
            var _packageManager = context.PackageManager;
            // Flags of 0 ask for basic package info, which already includes both version fields.
            var packageInfo = _packageManager.GetPackageInfo(context.PackageName, 0);
            return packageInfo.VersionName;
        }

        public int GetBuild()
        {
            var context = Application.Context;
            var _packageManager = context.PackageManager;
            var packageInfo = _packageManager.GetPackageInfo(context.PackageName, 0);
            return packageInfo.VersionCode;
        }
    }
}
