// Stand-in for Plugin.LocalNotification (its shared API and its Android part): a notification shown
// is posted to Android's notification manager at its NotifyTime, which prints one line
// "[notification] title: text".
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Plugin.LocalNotification
{
    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime? NotifyTime { get; set; }
    }

    public interface INotificationService
    {
        Task<bool> Show(NotificationRequest notificationRequest);
    }

    public static class NotificationCenter
    {
        internal const string ReturnRequest = "Plugin.LocalNotification.RETURN_REQUEST";
        internal const string ChannelId = "Plugin.LocalNotification.GENERAL";

        public static INotificationService Current { get; set; } = new Platform.Droid.NotificationServiceImpl();

        public static void CreateNotificationChannel() =>
            ((NotificationManager)Application.Context.GetSystemService(Context.NotificationService))
                .CreateNotificationChannel(new NotificationChannel(ChannelId, "General", NotificationImportance.Default));

        /// <summary>True when the activity was started from a notification of this plugin.</summary>
        public static bool NotifyNotificationTapped(Intent intent) => intent?.GetStringExtra(ReturnRequest) != null;
    }
}

namespace Plugin.LocalNotification.Platform.Droid
{
    public sealed class NotificationServiceImpl : INotificationService
    {
        /// <summary>Schedules the notification: it is posted at its NotifyTime (at once when none or past).</summary>
        public Task<bool> Show(NotificationRequest request)
        {
            var delay = request.NotifyTime.HasValue ? request.NotifyTime.Value - DateTime.Now : TimeSpan.Zero;
            Task.Delay(delay > TimeSpan.Zero ? delay : TimeSpan.Zero).ContinueWith(_ =>
            {
                var notification = new AndroidX.Core.App.NotificationCompat.Builder(Application.Context, NotificationCenter.ChannelId)
                    .SetContentTitle(request.Title).SetContentText(request.Description).SetAutoCancel(true).Build();
                AndroidX.Core.App.NotificationManagerCompat.From(Application.Context).Notify(request.NotificationId, notification);
            });
            return Task.FromResult(true);
        }
    }
}
