/*
 * Plays the device's default notification sound once through the current application context; any
 * failure is logged rather than thrown.
 */
using System;
using Android.Media;
using TachoGraphApp.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.Droid.DependencyImplement.RingToneManager))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class RingToneManager : IRingToneManager
    {
        public void PlayNotificationSound()
        {
            try
            {
                // The default notification ringtone is looked up on each call.
                Android.Net.Uri uri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                Ringtone ringtone = RingtoneManager.GetRingtone(Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext, uri);
                ringtone.Play();
            }
            catch(Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }
    }
}
