// Stands in for Plugin.Permissions (CrossPermissions) and Plugin.Permissions.Abstractions: the stand-in
// phone grants every permission the app asks for.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown = 0,
        Location = 3,
    }

    public enum PermissionStatus
    {
        Denied = 0,
        Granted = 2,
        Unknown = 5,
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new DevicePermissions();

        /// <summary>
        /// The device's answers: every permission is granted, so no rationale is needed.
        /// </summary>
        class DevicePermissions : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

            public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

            /// <summary>
            /// Unlike Plugin.Permissions, which may show the platform's prompt and reports the
            /// user's answer, nothing is shown here. A permission asked for twice simply overwrites
            /// its own entry.
            /// </summary>
            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (var permission in permissions)
                    results[permission] = PermissionStatus.Granted;
                return Task.FromResult(results);
            }
        }
    }
}
