/*
 * Shows a radial arc gauge of the progress reported through the view model passed in, and
 * registers itself as that view model's progress handler in the constructor. Each time the page
 * appears it locks portrait orientation, re-attaches the view model as a ZensaVio listener on
 * App.SlClient, and subscribes to the connect and stop messages that toggle the view model's icon.
 * When the page disappears it unlocks orientation and drops those subscriptions. A listener set
 * through RegisterListener hears either that the sequence was cancelled, when the cancel button is
 * pressed, or that it finished, when the page disappears without a cancel.
 */
using System;
using TachoGraphApp.Messages;
using TachoGraphApp.ViewModels.RemoteControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.RemoteControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverDayView : ContentPage, ICircularProgressHandler
    {
        /// <summary>
        /// Blocks a second cancel on repeated taps and tells OnDisappearing whether to report the
        /// sequence as finished; OnAppearing resets it.
        /// </summary>
        private bool IsCancelled = false;

        private ISequenceListener mSeqListener;
        private RemoteControlBelow22ViewModel viewModel;

        public DriverDayView(RemoteControlBelow22ViewModel _viewModel)
        {
            InitializeComponent();

            this.viewModel = _viewModel;
            BindingContext = viewModel;

            viewModel.SetProgressHandler(this);

            Init();
        }

        private void Init()
        {
            // Android gets a stroke twice as wide as other platforms.
            radialArcRemainingBreak.ArcStrokeWidth = Device.RuntimePlatform == "Android" ? 50 : 25;
            radialArcRemainingBreak.ArcBackColor = Color.LightGray;
            radialArcRemainingBreak.ArcForeColor = Color.FromHex("#176ba6");
            radialArcRemainingBreak.GaugeStrokeCap = SkiaSharp.SKStrokeCap.Round;
        }

        public void CalculateCircularProgressAngle(PrintProgressModel model)
        {
            try
            {
                // A null model or a maximum of zero or less resets the gauge, which also keeps the
                // division below from running with a zero divisor.
                if (model == null || model.ProgressMax <= 0)
                {
                    // RESET WHEN NO MAX VALUE
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        radialArcRemainingBreak.ProgressText = 0;
                        radialArcRemainingBreak.ArcSweepAngle = 0;
                    });
                    return;
                }
                // Degrees of arc per unit of progress; with ProgressMax 8 and ProgressCurrent 2,
                // each unit is 45 degrees, so the sweep is 90 and the text shows (2*100)/8 = 25.
                var singleArcRadian = (double)360 / model.ProgressMax;
                var progress = (model.ProgressCurrent * 100) / model.ProgressMax;

                // The arc control's properties are set inside a main-thread callback.
                Device.BeginInvokeOnMainThread(() =>
                {
                    radialArcRemainingBreak.ProgressText = progress;
                    radialArcRemainingBreak.ArcSweepAngle = singleArcRadian * model.ProgressCurrent;
                });
            }
            catch (Exception ex)
            {
                // Any exception is logged and the gauge falls back to empty.
                ConsoleManager.WriteLine($"{ex}");
                Device.BeginInvokeOnMainThread(() =>
                {
                    radialArcRemainingBreak.ProgressText = 0;
                    radialArcRemainingBreak.ArcSweepAngle = 0;
                });
            }
        }

        private async void CancelButtonClicked(object sender, EventArgs e)
        {
            if (!IsCancelled)
            {
                IsCancelled = true;
                if (mSeqListener != null)
                    mSeqListener.OnSequenceCancelled();
                // Popping the page runs OnDisappearing, where IsCancelled being true stops a
                // finished callback from following the cancelled one.
                await Navigation.PopAsync(true);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsCancelled = false;
            BindAndSubscribeMe();
            DependencyService.Get<DependencyInterfaces.IOrientationHandler>().LockOrientation(Enum.TGDeviceOrientation.Portrait);
        }

        public void BindAndSubscribeMe()
        {
            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);

                if (App.SlClient != null)
                    App.SlClient.AddZensaVioListener(viewModel);
            }
            // Removing the old subscription before adding a new one stops handlers from piling up
            // each time the page appears again.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            // ZensaVio Connect response message subscribe
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(true);

                    if (App.SlClient != null)
                        App.SlClient.AddZensaVioListener(viewModel);
                }
            });

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");

            // ZensaVio Stop response message subscribe
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // A cancelled sequence is not also reported as finished.
            if (mSeqListener != null && !IsCancelled)
                mSeqListener.OnSequenceFinished();
            DependencyService.Get<DependencyInterfaces.IOrientationHandler>().UnlockOrientation();
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
        }

        public void RegisterListener(ISequenceListener listener)
        {
            // Replaces any earlier listener; null is allowed because every call site checks for
            // it.
            mSeqListener = listener;
        }
    }
}
