// Stand-in for Plugin.Permissions: the device stand-in grants every permission asked for.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new Permissions();
    }

    class Permissions : IPermissions
    {
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            => Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location }

    /// <summary>
    /// Only Granted exists here; the plugin's PermissionStatus also has Denied, Disabled,
    /// Restricted and Unknown.
    /// </summary>
    public enum PermissionStatus { Granted }

    public interface IPermissions
    {
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}
