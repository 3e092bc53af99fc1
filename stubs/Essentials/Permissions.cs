// Stands in for Xamarin.Essentials.Permissions and PermissionStatus: the stand-in phone grants every
// permission the app asks for.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Permissions
    {
        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();

            public abstract void EnsureDeclared();

            public abstract bool ShouldShowRationale();
        }

        /// <summary>
        /// A permission of the device: granted on check and on request.
        /// </summary>
        public class BasePlatformPermission : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public override Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);

            /// <summary>
            /// Empty here; Essentials throws PermissionException when the manifest lacks the
            /// permission.
            /// </summary>
            public override void EnsureDeclared()
            {
            }

            /// <summary>
            /// Always false here; on Android, Essentials asks the system whether a rationale is
            /// due.
            /// </summary>
            public override bool ShouldShowRationale() => false;
        }

        public class Camera : BasePlatformPermission
        {
        }

        public class Photos : BasePlatformPermission
        {
        }

        public class StorageRead : BasePlatformPermission
        {
        }

        public class StorageWrite : BasePlatformPermission
        {
        }
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Granted = 3,
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message)
            : base(message)
        {
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }
    }
}
