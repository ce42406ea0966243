/*
 * Compares the installed app version with the one listed on its Google Play page and opens the
 * store listing. The latest version is scraped from the page HTML on a background task after a
 * connectivity check. Failures at any step surface as VersionCheckException, and the comparison
 * rethrows them wrapped with both version strings.
 */
using System;
using System.Net;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.Droid.DependencyImplement.VersionCheck))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class VersionCheck : IVersionCheck
    {
        string packageName => Application.Context.PackageName;
        /// <summary>
        /// Read from the package manager on each access.
        /// </summary>
        string versionName => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;

        public string InstalledVersionNumber
        {
            get
            {
                return versionName;
            }
        }

        public async System.Threading.Tasks.Task<bool> IsAppHavingLatestVersion()
        {
            string latestVersion = string.Empty;
            try
            {
                latestVersion = await GetLatestVersionNumber();
                // Returns true when the store version is not newer, for example latest "2.3.1"
                // against installed "2.4.0" compares to -1; an empty scraped version makes
                // Version.Parse throw, which is reported as an error.
                return Version.Parse(latestVersion).CompareTo(Version.Parse(versionName)) <= 0;
            }
            catch (Exception e)
            {
                throw new VersionCheckException("Error comparing current app version number with latest. Version name=" + versionName + " and lastest version=" + latestVersion + " .", e);
            }
        }

        public async System.Threading.Tasks.Task<string> GetLatestVersionNumber()
        {
            return await System.Threading.Tasks.Task.Run(() => LookupApp());
        }

        async System.Threading.Tasks.Task<string> LookupApp()
        {
            var version = string.Empty;
            // hl=en requests the English page so the "Current Version" label matched below appears
            // in English.
            var url = "https://play.google.com/store/apps/details?id=" + packageName + "&hl=en";
            try
            {
                var networkStatus = await ConnectionHelper.IsConnected().ConfigureAwait(false);
                if (!networkStatus)
                {
                    throw new VersionCheckException(APIError.GetError(ErrorCode.NO_INTERNET).message + ". Url=" + url + ".");
                }
                using (var wc = new WebClient())
                {
                    var lines = wc.DownloadString(url);
                    if (string.IsNullOrWhiteSpace(lines))
                    {
                        throw new VersionCheckException("Invalid response received from Play Store. Url=" + url + ".");
                    }
                    try
                    {
                        // Captures the text after the "Current Version" label up to the next tag;
                        // when it does not match, the result stays an empty string.
                        var m = System.Text.RegularExpressions.Regex.Match(lines, @"<div[^>]*>Current Version</div><span[^>]*><div[^>]*><span[^>]*>(.*?)<");
                        if (m.Success)
                        {
                            version = m.Groups[1].Value.Trim();
                        }
                    }
                    catch (Exception e)
                    {
                        throw new VersionCheckException("Error parsing content from the Play Store. Url=" + url + ".", e);
                    }
                }

            }
            catch (Exception e)
            {
                // Wraps every error, including the exceptions thrown above, so callers see this
                // message with the specific cause as its inner exception.
                throw new VersionCheckException("Unknown error received from Play Store.", e);
            }
            return version;
        }

        public void OpenAppInStoreAsync()
        {
            try
            {
                // Targets the Play Store app directly; NewTask is required because the activity
                // starts from the application context.
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName));
                intent.SetPackage("com.android.vending");
                intent.SetFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                // When the Play Store app is missing, the web listing opens in whatever handles
                // the URL.
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName));
                intent.SetFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
        }
    }
}
