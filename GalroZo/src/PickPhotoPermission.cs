/*
 * Adapts a platform photo-picking permission to Xamarin.Essentials by forwarding status checks and
 * requests to the IPickPhotoPermissions implementation registered with DependencyService.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GalroZo.Native
{
    public class PickPhotoPermission : Permissions.BasePermission
    {
        public override Task<PermissionStatus> CheckStatusAsync() => DependencyService.Get<IPickPhotoPermissions>().CheckStatusAsync();

        public override void EnsureDeclared()
        {
        }

        public override Task<PermissionStatus> RequestAsync() => DependencyService.Get<IPickPhotoPermissions>().RequestAsync();

        /// <summary>
        /// Returning false means callers are never told to show a rationale before requesting.
        /// </summary>
        public override bool ShouldShowRationale()
        {
            return false;
        }
    }
}
