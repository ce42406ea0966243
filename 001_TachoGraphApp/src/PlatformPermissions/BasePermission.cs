/*
 * Wraps each platform permission kind in its own class whose only job is to pick a
 * TGPlatformPermissionEnum value. BasePermission does the work: its two virtual methods resolve
 * the IPlatformPermissions implementation through the Xamarin.Forms DependencyService and either
 * check the status of that one permission or request it. Both methods are marked Obsolete, so
 * callers get a build warning.
 */
using System;
using System.Threading.Tasks;

namespace TachoGraphApp.PlatformPermissions
{
    public class BasePermission
    {
        /// <summary>
        /// The permission this instance checks and requests; the constructor sets it and neither
        /// method changes it.
        /// </summary>
        protected TGPlatformPermissionEnum permission;

        public BasePermission(TGPlatformPermissionEnum permission)
        {
            this.permission = permission;
        }

        [Obsolete]
        public virtual async Task<TGPlatformPermissionStatus> CheckPermissionStatusAsync()
        {

            // The service is resolved again on every call, and its status for this permission is
            // passed back unchanged.
            return await Xamarin.Forms.DependencyService.Get<IPlatformPermissions>().CheckPermissionStatusAsync(permission);
        }

        [Obsolete]
        public virtual async Task<TGPlatformPermissionStatus> RequestPermissionAsync()
        {
            // The request is made with a one-element array, so the result dictionary holds at most
            // one entry of interest.
            var results = await Xamarin.Forms.DependencyService.Get<IPlatformPermissions>().RequestPermissionsAsync(
                new[] { permission });

            // If the platform's results leave this permission out, the method returns Unknown
            // rather than letting the indexer throw KeyNotFoundException.
            if (results.ContainsKey(permission))
            {
                return results[permission];
            }

            return TGPlatformPermissionStatus.Unknown;
        }
    }

    /// <summary>
    /// This and every class below only pass a fixed enum value to the base constructor and add no
    /// behavior.
    /// </summary>
    public class CalendarPermission : BasePermission
    {
        public CalendarPermission()
            : base(TGPlatformPermissionEnum.Calendar)
        {
        }
    }

    public class CameraPermission : BasePermission
    {
        public CameraPermission()
            : base(TGPlatformPermissionEnum.Camera)
        {
        }
    }

    public class ContactsPermission : BasePermission
    {
        public ContactsPermission()
            : base(TGPlatformPermissionEnum.Contacts)
        {            }
    }

    public class LocationPermission : BasePermission
    {
        public LocationPermission()
            : base(TGPlatformPermissionEnum.Location)
        {            }
    }

    public class LocationAlwaysPermission : BasePermission
    {
        public LocationAlwaysPermission()
            : base(TGPlatformPermissionEnum.LocationAlways)
        {                
        }
                
    }

    public class LocationWhenInUsePermission : BasePermission
    {
        public LocationWhenInUsePermission()
            : base(TGPlatformPermissionEnum.LocationWhenInUse)
        {          
        }                
    }
        
    public class MediaLibraryPermission : BasePermission
    {
        public MediaLibraryPermission()
            : base(TGPlatformPermissionEnum.MediaLibrary)
        {
        }
    }

    public class MicrophonePermission : BasePermission
    {
        public MicrophonePermission()
            : base(TGPlatformPermissionEnum.Microphone)
        {           }
    }

    public class PhonePermission : BasePermission
    {
        public PhonePermission()
            : base(TGPlatformPermissionEnum.Phone)
        {
        }
    }

    public class PhotosPermission : BasePermission
    {
        public PhotosPermission()
            : base(TGPlatformPermissionEnum.Photos)
        {
        }
    }

    public class RemindersPermission : BasePermission
    {
        public RemindersPermission()
            : base(TGPlatformPermissionEnum.Reminders)
        {
        }
    }

    public class SensorsPermission : BasePermission
    {
        public SensorsPermission()
            : base(TGPlatformPermissionEnum.Sensors)
        {            
        }        
    }

    public class SmsPermission : BasePermission
    {
        public SmsPermission()
            : base(TGPlatformPermissionEnum.Sms)
        {
        }
    }

    public class StoragePermission : BasePermission
    {
        public StoragePermission()
            : base(TGPlatformPermissionEnum.Storage)
        {
        }
    }

    public class SpeechPermission : BasePermission
    {
        public SpeechPermission()
            : base(TGPlatformPermissionEnum.Speech)
        {
        }
    }
}
