using System.Threading.Tasks;
using Dralenix.AppConfiguration.Droid;
using GalroZo.Native;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(LocalPickPhotoPermissions))]
namespace Dralenix.AppConfiguration.Droid
{
    /// <summary>
    /// On Android 13 and later photos are chosen in the system photo picker, which needs no
    /// permission, so the permission is always granted.
    /// </summary>
    public class LocalPickPhotoPermissions : IPickPhotoPermissions
    {
        public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

        public Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
    }
}
