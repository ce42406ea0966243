/*
 * Shows a fired reminder as a popup. Built with a non-null reminder, it binds the reminder,
 * vibrates for five seconds, plays a notification sound, and marks the reminder disabled. The
 * disabled state is saved to the offline database and passed to the reminder service. A white ring
 * is painted on a Skia canvas, and an upward swipe closes the modal page. While the page is
 * visible, phones are locked to portrait. On leaving, an empty title is filled with a default and
 * saved again.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Enum;
using TachoGraphApp.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class ReminderSoundNotificationPopup
    {
        private IReminder reminderManager;
        /// <summary>
        /// Stays null when the constructor gets no reminder; then no sound plays, nothing is saved
        /// and OnDisappearing skips its save.
        /// </summary>
        private readonly QUARIREXCounterReminder model;

        public ReminderSoundNotificationPopup(QUARIREXCounterReminder reminder)
        {

            InitializeComponent();
            reminderManager = DependencyService.Get<IReminder>();

            if (reminder != null)
            {
                model = reminder;

                BindingContext = model;
                PlayNotification();
                // DisableReminder is async void, so the constructor returns before the database
                // write completes.
                DisableReminder();
            }
        }

        private static void PlayNotification()
        {
            Vibration.Vibrate(TimeSpan.FromSeconds(5));

            IRingToneManager manager = DependencyService.Get<IRingToneManager>();
            if (manager != null)
                manager.PlayNotificationSound();
        }

        private async void DisableReminder()
        {
            model.IsEnabled = false;
            model.IsOnlyTitleChange = false;

            // ConfigureAwait(false) lets the reminder-service update below continue on a
            // thread-pool thread rather than the UI thread.
            await QUARIREXCounterReminderDB.UpdateRecordAsync(model)
                .ConfigureAwait(false);

            if (reminderManager != null)
                reminderManager.UpdateReminder(model);
        }

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {


            try
            {
                if (args == null)
                    return;

                SKCanvas canvas = args.Surface.Canvas;
                var w = args.Info.Width;
                var h = args.Info.Height;
                var info = args.Info;
                var center = new SKPoint(info.Width / 2, info.Height / 2);

                float topMargin = 0;

                DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                if (mainDisplayInfo.Orientation == DisplayOrientation.Portrait)
                {
                    topMargin = 40;
                }
                // Radius is half the shorter side less the portrait margin. For example, a
                // 1080x1920 surface in portrait gives min(540, 960) - 40 = 500 pixels. Width and
                // height are ints, so odd sizes are truncated when halved.
                var circleRadius = (Math.Min(info.Width / 2, info.Height / 2)) - topMargin;
                // clear the screen first
                canvas.Clear();

                var strokePaint = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = Color.White.ToSKColor(),
                    StrokeWidth = 10,
                };


                canvas.DrawCircle(w / 2, h / 2, circleRadius, strokePaint);

            }
            catch (Exception)
            {
            }
        }

        // for back button press
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        // for swipe gesture
        private void StackLayoutSwipe_SwipeUp(object sender, EventArgs e)
        {
            // The modal pop is queued on the main thread, where page navigation runs.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.Idiom == TargetIdiom.Phone)
            {
                DependencyService.Get<IOrientationHandler>().LockOrientation(TGDeviceOrientation.Portrait);
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            // A reminder left without a title is saved as "Label". ConfigureAwait(true) resumes on
            // the UI context, so the reminder update and the orientation unlock run there, after
            // the save.
            if(model != null && string.IsNullOrEmpty(model.RTitle))
            {
                model.RTitle = "Label";
                await QUARIREXCounterReminderDB.UpdateRecordAsync(model).ConfigureAwait(true);

                if (reminderManager != null)
                    reminderManager.UpdateReminder(model);
            }
            // Undoes the portrait lock from OnAppearing, limited to phones to match it.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                DependencyService.Get<IOrientationHandler>().UnlockOrientation();
            }

           
        }
    }
}
