/*
 * Drives a dashboard card showing the driver's current activity, the time left in it, the next
 * activity and a horizontal bar of the predicted activity sequence. The view model raises
 * UpdateQUARIREXCounterEvent. The handler asks RadialArcUtil for the predicted queue, then sets
 * labels and images for mode E on the UI thread. It also starts or stops the break-icon blink
 * timer, shows the one-time "driving over" message and finally rebuilds the bar data. Blink state
 * lives in App.Isblink and the driving-over flag is static, so both are shared beyond a single
 * card.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TachoGraphApp.Models;
using TachoGraphApp.Localisation;
using TachoGraphApp.GraphUserControls;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.QUARIREXCounterAlgo;
using TachoGraphApp.Utilities;

namespace TachoGraphApp.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardDriverActivityCard : ContentView
    {
        /// <summary>
        /// Reused across updates: cleared and refilled on every event, then the same instance is
        /// assigned to the bar's DataSource.
        /// </summary>
        private LinkedList<ChartData> HorizontalBarData = new LinkedList<ChartData>();
        /// <summary>
        /// These four durations are formatted as hh:mm by dividing by 60, so they are treated as
        /// minutes.
        /// </summary>
        private long remainingDrivingTime;
        private long durationNextBreak;
        private long remainingRestBreakTime;
        private long durationNextDriving;
        private readonly string RestImage = "ic_dashboard_rest";
        private readonly string BreakImage = "break_activity";
        private readonly string DrivingImage = "driving_activity";
        private readonly string BreakImageGreen= "break_activity_green";
        /// <summary>
        /// Null means no blink is running. At most one timer exists because it is only created when
        /// this is null, and every stop also sets it back to null.
        /// </summary>
        private CommandTimer blinkTimer;
        /// <summary>
        /// Static, so it is shared by every card instance. It keeps the "driving over" message from
        /// repeating on each update until a later event clears it.
        /// </summary>
        private static bool drivingOver;
        
        public DashboardDriverActivityCard(QUARIREXCounterViewModel viewModel)
        {
            InitializeComponent();

            // With no view model the card gets no binding and no event subscription, so its labels
            // and bar are never updated.
            if (viewModel == null)
            {
                return;
            }
            BindingContext = viewModel;
            viewModel.UpdateQUARIREXCounterEvent += HandleHorizontalBarEvent;
        }

        /// <summary>
        /// Keeps only the part of the predicted queue that lies past its first 240 minutes. It
        /// counts down a 600-minute budget by each activity's duration and starts collecting once
        /// the remainder reaches 360 or less.
        /// </summary>
        private void UpdateHorizontalBar(ObservableLinkedList<ActivityElement> predictedQueue)
        {
            HorizontalBarData.Clear();
            long radialArcDuration = 600;
            bool toggled = false;           
            foreach (ActivityElement activity in predictedQueue)
            {
                radialArcDuration -= activity.duration;
                // First activity that crosses the 240-minute point. Only its portion beyond that
                // point is added.
                if (radialArcDuration <= 360 && !toggled)
                {
                    // Example with durations 200, 100, 50: the budget goes 400, then 300. That
                    // activity contributes 360 - 300 = 60 minutes, and the next adds its full 50,
                    // so the bar holds [50, 60].
                    long endTime = 360 - radialArcDuration;
                    toggled = true;
                    // A crossing that lands exactly on the boundary gives endTime 0 and adds
                    // nothing. Toggled is still set, so later activities are added whole.
                    if (endTime != 0 && activity.activity.HasValue)
                    {
                        if (activity.activity.Value)
                        {
                            // Last != null only tests whether the list is non-empty. Both branches
                            // put the segment at the front, so the bar ends up in reverse order of
                            // predictedQueue.
                            if (HorizontalBarData.Last != null)
                            {
                                ChartData c = new ChartData(0, endTime, UIConstants.Driving.ToSKColor(), ActivityType.Driving);
                                HorizontalBarData.AddBefore(HorizontalBarData.First, c);
                            }
                            else
                            {
                                ChartData c = new ChartData(0, endTime, UIConstants.Driving.ToSKColor(), ActivityType.Driving);
                                HorizontalBarData.AddFirst(c);
                            }
                        }
                        else
                        {
                            if (HorizontalBarData.Last != null)
                            {
                                ChartData c = new ChartData(0, endTime, UIConstants.RestOrBreak.ToSKColor(), ActivityType.Rest);
                                HorizontalBarData.AddBefore(HorizontalBarData.First, c);
                            }
                            else
                            {
                                ChartData c = new ChartData(0, endTime, UIConstants.RestOrBreak.ToSKColor(), ActivityType.Rest);
                                HorizontalBarData.AddFirst(c);
                            }
                        }
                    }
                }
                else if ((radialArcDuration <= 360) & toggled)
                {
                    // Activities whose activity value is null are skipped, though their duration
                    // was already subtracted from the budget.
                    if (activity.activity.HasValue)
                    {
                        if (activity.activity.Value)
                        {
                            if (HorizontalBarData.Last != null)
                            {
                                ChartData c = new ChartData(0, activity.duration, UIConstants.Driving.ToSKColor(), ActivityType.Driving);
                                HorizontalBarData.AddBefore(HorizontalBarData.First, c);
                            }
                            else
                            {
                                ChartData c = new ChartData(0, activity.duration, UIConstants.Driving.ToSKColor(), ActivityType.Driving);
                                HorizontalBarData.AddFirst(c);
                            }
                        }
                        else
                        {
                            if (HorizontalBarData.Last != null)
                            {
                                ChartData c = new ChartData(0, activity.duration, UIConstants.RestOrBreak.ToSKColor(), ActivityType.Rest);
                                HorizontalBarData.AddBefore(HorizontalBarData.First, c);
                            }
                            else
                            {
                                ChartData c = new ChartData(0, activity.duration, UIConstants.RestOrBreak.ToSKColor(), ActivityType.Rest);
                                HorizontalBarData.AddFirst(c);
                            }
                        }
                    }
                }
            }
            HorizontalPBar.DataSource = HorizontalBarData;
        }

        /// <summary>
        /// Called every 3 seconds by blinkTimer. It alternates the next-activity icon between the
        /// green and normal break images by flipping the global App.Isblink flag on the UI thread.
        /// </summary>
        private void BlinkBreakImage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (App.Isblink)
                {
                    imgNextActivity.Source = BreakImageGreen;
                    App.Isblink = false;
                }
                else
                {
                    imgNextActivity.Source = BreakImage;
                    App.Isblink = true;
                }
            });
        }     

        /// <summary>
        /// Handles QUARIREX counter updates. Mode E == 1 shows remaining driving time and the time to
        /// the next break or rest. Mode E == 2 shows remaining rest or break time and the time to
        /// the next driving period. Any other mode only resets the blink and message state. The bar
        /// is redrawn in every case that has parameters.
        /// </summary>
        private void HandleHorizontalBarEvent(object sender, DrivingParametersEventArgs e)
        {
            if (e == null)
                return;
            if (e.RadialArcParameters == null)
                return;
            // Computed before branching on E, so the bar is rebuilt at the end for every mode.
            ObservableLinkedList<ActivityElement> predictedQueue = RadialArcUtil.GetPredictedRadialArc(e.RadialArcParameters);
            if (e.RadialArcParameters.E == 1)
            {
                remainingDrivingTime = e.RadialArcParameters.C;
                durationNextBreak = e.RadialArcParameters.A;
                // The next-break duration falls back to K when A is zero.
                if (e.RadialArcParameters.A != 0)
                {
                    durationNextBreak = e.RadialArcParameters.A;
                }
                else
                {
                    durationNextBreak = e.RadialArcParameters.K;
                }
                if (e.RadialArcParameters.S > 0)
                {
                    // The blink and "driving over" logic only runs while C + G is non-negative.
                    // Otherwise the timer keeps its current state.
                    if (e.RadialArcParameters.C + e.RadialArcParameters.G >= 0)
                    {
                        if (remainingDrivingTime > 0)
                        {
                            drivingOver = false;
                        }

                        // Blinking covers the last 1 to 10 minutes of driving. A value of 0 falls
                        // to the else branch and stops the blink.
                        if (remainingDrivingTime > 0 && remainingDrivingTime <= 10)
                        {
                            if (blinkTimer == null)
                            {
                                blinkTimer = new CommandTimer(TimeSpan.FromSeconds(3), BlinkBreakImage);
                                blinkTimer.Start();
                            }
                        }
                        else
                        {
                            if (blinkTimer != null)
                            {
                                blinkTimer.Stop();
                                blinkTimer = null;
                            }
                            // When driving time hits zero, the message is shown once. drivingOver
                            // stays true until a positive remaining time, mode 2 or another mode
                            // resets it.
                            if (remainingDrivingTime == 0 && !drivingOver)
                            {
                                drivingOver = true;
                                Utility.ShowMessage(TranslateExtension.ProvideValue("driving_over"), null);
                            }
                        }
                    }
                }
                else
                {
                    if (blinkTimer != null)
                    {
                        blinkTimer.Stop();
                        blinkTimer = null;
                    }
                }
                // Example: 135 minutes gives hoursd 2 and minutesd 15, displayed as "02:15".
                int hoursd = (int)(remainingDrivingTime / 60);
                int minutesd = (int)(remainingDrivingTime % 60);

                int hoursb = (int)(durationNextBreak / 60);
                int minutesb = (int)(durationNextBreak % 60);
                if (e.RadialArcParameters.S > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lblNextActivity.Text = TranslateExtension.ProvideValue("nxt_break");
                        imgNextActivity.Source = BreakImage;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lblNextActivity.Text = TranslateExtension.ProvideValue("QUARIREXNext_rest");
                        imgNextActivity.Source = RestImage;
                        // Here the timer is stopped inside the UI-thread callback, so it happens
                        // after the earlier checks on this event have run.
                        if (blinkTimer != null)
                        {
                            blinkTimer.Stop();
                            blinkTimer = null;
                        }
                    });
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    lblRemainingCurrentActivity.Text = TranslateExtension.ProvideValue("remaining_driving");
                    imgRemainingCurrentActivity.Source = DrivingImage;
                    lblRemainingCurrentActivityTime.Text = string.Format("{0:D2}:{1:D2}", hoursd, minutesd);
                    lblNextActivityTime.Text = string.Format("{0:D2}:{1:D2}", hoursb, minutesb);
                });
            }
            else if (e.RadialArcParameters.E == 2)
            {

                // Leaving driving resets the message flag, so the next time driving reaches zero
                // the message shows again.
                drivingOver = false;

                if (blinkTimer != null)
                {
                    blinkTimer.Stop();
                    blinkTimer = null;
                }
                remainingRestBreakTime = e.RadialArcParameters.A;
                if (e.RadialArcParameters.C != 0)
                {
                    durationNextDriving = e.RadialArcParameters.C;
                }
                else
                {
                    durationNextDriving = e.RadialArcParameters.G;
                }
                int hoursd = (int)(remainingRestBreakTime / 60);
                int minutesd = (int)(remainingRestBreakTime % 60);
                if (e.RadialArcParameters.S > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The callback reads e when it runs on the UI thread. Example: C = 0 and G
                        // = 600 gives 600 ≥ 540, so the rest label and image are shown instead of
                        // the break ones.
                        if (e.RadialArcParameters.C + e.RadialArcParameters.G < 540)
                        {
                            lblRemainingCurrentActivity.Text = TranslateExtension.ProvideValue("remaining_break");
                            imgRemainingCurrentActivity.Source = BreakImage;
                        }
                        else
                        {
                            lblRemainingCurrentActivity.Text = TranslateExtension.ProvideValue("VDOremaining_rest");
                            imgRemainingCurrentActivity.Source = RestImage;
                        }
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lblRemainingCurrentActivity.Text = TranslateExtension.ProvideValue("VDOremaining_rest");
                        imgRemainingCurrentActivity.Source = RestImage;
                    });
                }
                int hoursb = (int)(durationNextDriving / 60);
                int minutesb = (int)(durationNextDriving % 60);
                Device.BeginInvokeOnMainThread(() =>
                {
                    lblRemainingCurrentActivityTime.Text = string.Format("{0:D2}:{1:D2}", hoursd, minutesd);
                    lblNextActivity.Text = TranslateExtension.ProvideValue("next_driving");
                    imgNextActivity.Source = "driving_activity.png";
                    lblNextActivityTime.Text = string.Format("{0:D2}:{1:D2}", hoursb, minutesb);
                });
            }
            else
            {
                // Modes other than 1 and 2 leave the labels as they were and only clear the
                // message flag and the blink timer.
                drivingOver = false;
                if (blinkTimer != null)
                {
                    blinkTimer.Stop();
                    blinkTimer = null;
                }
            }
            // Runs for every mode once parameters are present, after all label updates have been
            // queued.
            UpdateHorizontalBar(predictedQueue);
        }
    }
}
