// Stand-in for Plugin.Permissions (not served here): the status starts Unknown; a request answers
// with what the phone stand-in set in Answer.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        readonly Dictionary<Permission, PermissionStatus> _status = new Dictionary<Permission, PermissionStatus>();

        /// <summary>The phone stand-in's side: what the user answers when asked.</summary>
        public PermissionStatus Answer { get; set; } = PermissionStatus.Granted;

        /// <summary>The phone stand-in's side: whether the system wants a rationale shown first.</summary>
        public bool ShouldShowRationale { get; set; }

        /// <summary>How many times the user was asked.</summary>
        public int Requests { get; private set; }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(_status.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
        }

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(ShouldShowRationale);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            Requests++;
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                result[permission] = _status[permission] = Answer;
            }
            return Task.FromResult(result);
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }
}
