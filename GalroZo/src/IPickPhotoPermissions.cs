using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GalroZo.Native
{
    /// <summary>
    /// The platform's photo-picking permission (Android 13 and later), reached by PickPhotoPermission
    /// through DependencyService.
    /// </summary>
    public interface IPickPhotoPermissions
    {
        Task<PermissionStatus> CheckStatusAsync();

        Task<PermissionStatus> RequestAsync();
    }
}
