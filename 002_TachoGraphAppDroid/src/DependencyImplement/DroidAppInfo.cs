/*
 * Reads when the app package was first installed and last updated, using the PackageManager of the
 * current activity's application context, and returns each time as a UTC DateTime. Any failure,
 * including a missing context, gives DateTime.MinValue.
 */
using System;
using TachoGraphApp.Droid.DependencyImplement;
using Android.App;
using Android.Content.PM;
using Xamarin.Forms;
using Plugin.CurrentActivity;
using Java.Nio.FileNio;
using TachoGraphApp.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.Droid.DependencyImplement.DroidAppInfo))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    public class DroidAppInfo : IAppInfo
    {
        public int TestProperty { get; private set; }

        public DateTime InstallDateTime()
        {
            DateTime date = DateTime.MinValue;
            try
            {
                long firstInstallTime = CrossCurrentActivity.Current.AppContext.PackageManager.GetPackageInfo(CrossCurrentActivity.Current.AppContext.PackageName, 0).FirstInstallTime;
                date = FromUnixTime(firstInstallTime);
            }
            catch (Exception ex)
            {
            }
            return date;
        }

        public DateTime UpdateDateTime()
        {
            DateTime date = DateTime.MinValue;
            try
            {
                long lastUpdatedTime = CrossCurrentActivity.Current.AppContext.PackageManager.GetPackageInfo(CrossCurrentActivity.Current.AppContext.PackageName, 0).LastUpdateTime;
                date = FromUnixTime(lastUpdatedTime);
            }
            catch (Exception ex)
            {
            }
            return date;
        }

        /// <summary>
        /// Android reports these times as milliseconds since the Unix epoch, so 86400000 becomes
        /// 1970-01-02 00:00 UTC. The result keeps DateTimeKind.Utc, so callers must convert it to
        /// local time themselves, and a value out of range falls back to DateTime.MinValue.
        /// </summary>
        private DateTime FromUnixTime(long unixTimeMillis)
        {
            DateTime date = DateTime.MinValue;
            try
            {
                var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                date = epoch.AddMilliseconds((double)unixTimeMillis);
            }
            catch (Exception ex)
            {
            }

            return date;
        }

    }
}
