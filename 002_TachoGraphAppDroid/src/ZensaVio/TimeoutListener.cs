/*
 * Declares one callback that receives a ZensaVioManager; Preserve keeps its members from being
 * removed by the linker.
 */
namespace TachoGraphApp.Droid.ZensaVio
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public interface TimeoutListener
    {
        void TimedOut(ZensaVioManager m);
    }
}
