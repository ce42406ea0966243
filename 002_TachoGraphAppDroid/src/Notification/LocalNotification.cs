/*
 * Posts local notifications through a single shared instance. The first access to Instance runs
 * the constructor, which registers the notification channel on Android 8.0 (API 26) and later.
 * ShowTextNotification then builds each notification on that channel. Every notification uses the
 * same id, so a new one replaces the one already shown.
 */
using System;
using AndroidX.Core.App;
using TachoGraphApp.Droid.Effect;

namespace TachoGraphApp.Droid.Notification
{
    public sealed class LocalNotification
    {
        static readonly string CHANNEL_NAME = "TACHOGRAPH";
        static readonly int NOTIFICATION_ID = 1000;
        static readonly string CHANNEL_ID = "tachograph_notification";

        static readonly object locker = new object();
        /// <summary>
        /// Double-checked locking: volatile makes the finished object visible to other threads, and
        /// the second null test inside the lock stops two threads from both constructing it.
        /// </summary>
        static volatile LocalNotification instance = null;

        LocalNotification()
        {
            CreateNotificationChannel();
        }

        public static LocalNotification Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                            instance = new LocalNotification();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// A null, empty or whitespace message shows nothing, and a blank header is replaced by
        /// "TachoGraph". number is passed to SetNumber as the count that launchers may show on a
        /// badge.
        /// </summary>
        public void ShowTextNotification(int number, string header, string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;

            try
            {
                header = string.IsNullOrWhiteSpace(header) == true ? "TachoGraph" : header;

                // CHANNEL_ID must match the channel registered by CreateNotificationChannel. On
                // API 26 and later, Android does not show a notification whose channel does not
                // exist.
                var builder = new NotificationCompat.Builder(Android.App.Application.Context, CHANNEL_ID)
                    .SetAutoCancel(true)
                    .SetContentTitle(header)
                    .SetNumber(number)
                    .SetSmallIcon(Resource.Drawable.icon)
                    .SetContentText(message);

                NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
                Android.App.Notification notification = builder.Build();
                // Sound and vibration are added as defaults on the built notification. On API 26
                // and later, the channel's own settings decide these instead.
                notification.Defaults |= Android.App.NotificationDefaults.Sound;
                notification.Defaults |= Android.App.NotificationDefaults.Vibrate;
                // The fixed id 1000 makes each call update a single notification rather than add
                // another.
                notificationManager.Notify(NOTIFICATION_ID, notification);
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }

        void CreateNotificationChannel()
        {
            try
            {
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
                {
                    //Notification channels are new in API 26 (and not a part of the
                    //support library). There is no need to create a notification
                    //channel on older versions of Android.
                    return;
                }

                // Default importance and a description equal to the name. Once a channel exists,
                // Android keeps the user's settings for it, and creating it again with the same id
                // does not reset them.
                Android.App.NotificationChannel channel = new Android.App.NotificationChannel(CHANNEL_ID, CHANNEL_NAME, Android.App.NotificationImportance.Default)
                {
                    Description = CHANNEL_NAME
                };

                Android.App.NotificationManager notificationManager = (Android.App.NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }
    }
}
