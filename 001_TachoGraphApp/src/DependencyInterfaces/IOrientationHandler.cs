using TachoGraphApp.Enum;

namespace TachoGraphApp.DependencyInterfaces
{
    /// <summary>
    /// Platform specific handling of the screen orientation.
    /// </summary>
    public interface IOrientationHandler
    {
        TGDeviceOrientation CurrentOrientation { get; }

        /// <summary>
        /// A lock holds until UnlockOrientation is called; this contract offers no other way to
        /// release it.
        /// </summary>
        void LockOrientation(TGDeviceOrientation orientation);

        void UnlockOrientation();
    }
}
