/*
 * Platform hook that plays the notification sound.
 */
namespace TachoGraphApp.Interfaces
{
    public interface IRingToneManager
    {
        void PlayNotificationSound();
    }
}
