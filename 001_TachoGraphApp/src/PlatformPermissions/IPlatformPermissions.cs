using System.Collections.Generic;
using System.Threading.Tasks;

namespace TachoGraphApp.PlatformPermissions
{
    /// <summary>
    /// The platform's runtime permissions, checked and requested by the app's permission names.
    /// </summary>
    public interface IPlatformPermissions
    {
        Task<TGPlatformPermissionStatus> CheckPermissionStatusAsync(TGPlatformPermissionEnum permission);

        Task<Dictionary<TGPlatformPermissionEnum, TGPlatformPermissionStatus>> RequestPermissionsAsync(params TGPlatformPermissionEnum[] permissions);

        Task<TGPlatformPermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();

        Task<TGPlatformPermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
    }
}
