/*
 * Platform hook that switches the screen timeout according to one boolean flag.
 */
namespace TachoGraphApp.DependencyInterfaces
{
    public interface IPlatformFeatures
    {
        void EnableDisableScreenTimeout(bool isEnable);
    }
}
