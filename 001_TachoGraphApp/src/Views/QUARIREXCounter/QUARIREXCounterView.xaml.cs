/*
 * Shows a page with three radial gauges: a dial of predicted activity segments, a driving arc and
 * a break or rest arc, all drawn from DrivingParametersEventArgs. The constructor and
 * HandleRadialArcEvent store the latest parameters in drivingParameters and call
 * UpdateHandleRadialArcEvent. That method rebuilds the dial through UpdateRadialGauge, copies
 * counters into remainingDrivingTime and remainingBreakRestTime, picks completeBreakTime, redraws
 * both arcs and sets the current activity image. Tapping an arc flips it between an elapsed view
 * and a remaining view. OnAppearing and OnDisappearing attach and detach the view model event, the
 * FOCUS_TIMER message and the blink timer. Control changes go through
 * Device.BeginInvokeOnMainThread, because some callers resume off the main thread after
 * ConfigureAwait(false) or a timer tick.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp.Views.Forms;
using TachoGraphApp.GraphUserControls;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.UserControls;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels.QUARIREXCounterAlgo;
using TachoGraphApp.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using TachoGraphApp.Enum;

namespace TachoGraphApp.Views.QUARIREXCounter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QUARIREXCounterView : ContentPage, ITimePickerHandler
    {        
        /// <summary>
        /// Each toggle chooses, for its arc, between showing elapsed progress (true) and what
        /// remains (false). Both start true and are flipped by the grid tap handlers. Every
        /// incoming update redraws with the current values, so a chosen view persists across
        /// updates.
        /// </summary>
        private bool DrivingToggle, BreakToggle;

        /// <summary>
        /// Full scale of the driving arc, in the same minute units as the hh:mm text. Progress is
        /// 270 minus remainingDrivingTime, so a remaining value of 30 gives 240, shown as "04:00".
        /// </summary>
        private const long completeDrivingTime = 270;
        /// <summary>
        /// Image resource names. BreakImage and BreakImageGreen are the two frames BlinkBreakImage
        /// alternates between on the break arc.
        /// </summary>
        private readonly string DrivingImage = "ic_dial_driving";
        private readonly string BreakImage = "ic_bt_break";
        private readonly string RestImage = "ic_dial_rest";
        private readonly string BreakImageGreen = "break_activity_green";
        /// <summary>
        /// Holds the segment list last built for radgialGaugeGraph.DataSource; InitRadialGauge and
        /// UpdateRadialGauge each assign a new list to it.
        /// </summary>
        LinkedList<ChartData> chartData;

        private readonly QUARIREXCounterViewModel viewModel;

        /// <summary>
        /// Copied from the parameters in UpdateHandleRadialArcEvent. The remaining view of each arc
        /// clamps its field to zero and writes the clamped value back, so a negative value is
        /// replaced until the next update copies a fresh one.
        /// </summary>
        private long remainingDrivingTime=0, remainingBreakRestTime=0;
        /// <summary>
        /// Full scale of the break arc. The value 45 selects the break presentation (BreakImage and
        /// break labels); any other value selects the rest presentation.
        /// </summary>
        private long completeBreakTime = 0;
        /// <summary>
        /// Activity code taken from E. The switch in UpdateHandleRadialArcEvent maps 1 to Driving,
        /// 2 to Rest, 3 to Working and 4 to Available.
        /// </summary>
        private int currentActivity = 0;
        private DrivingParametersEventArgs drivingParameters;
        /// <summary>
        /// Non-null only while a blink is running. Every stop path both stops and nulls it, which
        /// lets the null check in the driving case start a fresh timer later.
        /// </summary>
        private CommandTimer blinkTimer;
        /// <summary>
        /// Static, so the "daily_driving_over" latch is shared by every instance of this page and
        /// outlives a single page. It shows the message once per run of driving updates, until a
        /// non-driving update clears it.
        /// </summary>
        private static bool dailyDriving;
        /// <summary>
        /// Latches the "driving_over" message so it appears once when remaining driving reaches
        /// zero. It is cleared by a positive remaining value or by any non-driving activity.
        /// </summary>
        private bool drivingOver;

        /// <summary>
        /// The initial parameters are drawn straight away from the constructor; later values arrive
        /// through UpdateQUARIREXCounterEvent, which is subscribed only while the page is visible.
        /// </summary>
        public QUARIREXCounterView(QUARIREXCounterViewModel viewModel, DrivingParametersEventArgs drivingParametersArgs)
        {
            // Must run first, because it creates the named controls (tp_reminder, btn_send and the
            // gauges) that the lines below use.
            InitializeComponent();

            this.viewModel = viewModel;
            BindingContext = viewModel;
            drivingParameters = drivingParametersArgs;

            // Registers this page as the picker's ITimePickerHandler, so the chosen time comes
            // back through GetPickerTime.
            tp_reminder.SetTimePickerHandler(this);
            DrivingToggle = true;
            BreakToggle = true;
            // The send button is shown only when the connection type is ONLINE at construction;
            // this page does not re-evaluate it later.
            btn_send.IsVisible = PreferencesUtil.AppConnectionType == Enum.ConnectionType.ONLINE;

            InitMe();
        }

        /// <summary>
        /// Order matters: InitRadialGauge creates chartData and sets the gauge up, and
        /// UpdateRadialGauge, reached through UpdateHandleRadialArcEvent, replaces it with a
        /// freshly built list.
        /// </summary>
        private void InitMe()
        {
            InitRadialGauge();
            InitRemainingDrivingRadialArc();
            InitRemainingBreakRadialArc();

            // Draws the parameters passed to the constructor right away. If they or their
            // RadialArcParameters are null, nothing is drawn until the first event arrives.
            UpdateHandleRadialArcEvent();
        }

        /// <summary>
        /// Fire-and-forget async void: it counts the stored reminder records and shows the red dot
        /// when there is at least one. Because of ConfigureAwait(false), the continuation may run
        /// on a pool thread, so the visibility change is queued on the main thread.
        /// </summary>
        private async void UpdateIndicator()
        {
            int records = await TachoGraphApp.OfflineDatabase.QUARIREXCounterReminderDB.GetRecordsCountAsync().ConfigureAwait(false);
            long quarirexCounterReminderRecordsCount = records;

            Device.BeginInvokeOnMainThread(() =>
            {
                red_indicator.IsVisible = quarirexCounterReminderRecordsCount > 0 ? true : false;
            });  
        }

        /// <summary>
        /// Replaces the stored parameters wholesale. OnSizeAllocated also redraws from
        /// drivingParameters, so later layout passes use this latest set too.
        /// </summary>
        private void HandleRadialArcEvent(object sender, DrivingParametersEventArgs e)
        {
            drivingParameters = e;
            
            UpdateHandleRadialArcEvent();
        }

        /// <summary>
        /// Central redraw. The outer catch stops the blink timer on any exception, and every
        /// control keeps whatever was last set on it.
        /// </summary>
        private async void UpdateHandleRadialArcEvent()
        {
            try
            {
                // If drivingParameters or its RadialArcParameters is null, the whole redraw is
                // skipped and the page stays as last drawn.
                if (drivingParameters != null && drivingParameters.RadialArcParameters != null)
                {
                    // The dial is rebuilt first. It reads only drivingParameters, not the fields
                    // assigned below.
                    UpdateRadialGauge();

                    // C feeds the driving arc and A feeds the break or rest arc. Both fields must
                    // be set before the arc update calls further down, which read them.
                    remainingDrivingTime = drivingParameters.RadialArcParameters.C;
                    remainingBreakRestTime = drivingParameters.RadialArcParameters.A;

                    // An E of zero skips all the remaining work. Images, break scale, arcs and the
                    // activity image then keep their previous state.
                    if (drivingParameters.RadialArcParameters.E != 0)
                    {
                        currentActivity = drivingParameters.RadialArcParameters.E;

                        //Extended driving
                        if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                        {
                            string extendedRestDays = drivingParameters.QUARIREXCounterParameters.SixteenParameters.ExtendedAndReducedParameters.ExtendedDrivingDays;

                            try
                            {
                                // Convert.ToInt32 turns a null string into 0 and throws on
                                // non-numeric text. The catch below handles the throw.
                                int extendedDaysNumber = Convert.ToInt32(extendedRestDays);

                                // Marks how many of the two slots are used. A value of 1 lights
                                // the first slot and leaves the second unlit. A value of 2 lights
                                // both. Zero or any other value leaves both unlit.
                                switch (extendedDaysNumber)
                                {
                                    case 1:
                                        Device.BeginInvokeOnMainThread(() => 
                                        {
                                            radgialGaugeGraph.ImageDrive1 = RadialGaugeActivityStatusImages.GetRadialGaugeDrivingActivityImage(true);
                                            radgialGaugeGraph.ImageDrive2 = RadialGaugeActivityStatusImages.GetRadialGaugeDrivingActivityImage(false);
                                        });                                        
                                        break;
                                    case 2:
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            radgialGaugeGraph.ImageDrive1 = RadialGaugeActivityStatusImages.GetRadialGaugeDrivingActivityImage(true);
                                            radgialGaugeGraph.ImageDrive2 = RadialGaugeActivityStatusImages.GetRadialGaugeDrivingActivityImage(true);
                                        });
                                        break;
                                    default:
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            radgialGaugeGraph.ImageDrive1 = RadialGaugeActivityStatusImages.GetRadialGaugeDrivingActivityImage(false);
                                            radgialGaugeGraph.ImageDrive2 = RadialGaugeActivityStatusImages.GetRadialGaugeDrivingActivityImage(false);
                                        });
                                        break;
                                }
                            }
                            catch (Exception e)
                            {
                                // Text that cannot be parsed gets the same images as case 1.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    radgialGaugeGraph.ImageDrive1 = RadialGaugeActivityStatusImages.GetRadialGaugeDrivingActivityImage(true);
                                    radgialGaugeGraph.ImageDrive2 = RadialGaugeActivityStatusImages.GetRadialGaugeDrivingActivityImage(false);
                                });
                            }
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                radgialGaugeGraph.ImageDrive1 = "";
                                radgialGaugeGraph.ImageDrive2 = "";
                            });                            
                        }

                        //Reduced rest
                        if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                        {
                            string reducedRestWeeks = drivingParameters.QUARIREXCounterParameters.SixteenParameters.ExtendedAndReducedParameters.ReducedRests;

                            try
                            {
                                int reducedRestWeekNumber = Convert.ToInt32(reducedRestWeeks);

                                // Lights as many of the three rest slots as the number says, for 1
                                // to 3. Zero or any other value leaves all three unlit. Unparsable
                                // text gets the same images as case 1.
                                switch (reducedRestWeekNumber)
                                {
                                    case 1:
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            radgialGaugeGraph.ImageRest1 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(true);
                                            radgialGaugeGraph.ImageRest2 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                                            radgialGaugeGraph.ImageRest3 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                                        });
                                        break;
                                    case 2:
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            radgialGaugeGraph.ImageRest1 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(true);
                                            radgialGaugeGraph.ImageRest2 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(true);
                                            radgialGaugeGraph.ImageRest3 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                                        });
                                        break;
                                    case 3:
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            radgialGaugeGraph.ImageRest1 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(true);
                                            radgialGaugeGraph.ImageRest2 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(true);
                                            radgialGaugeGraph.ImageRest3 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(true);
                                        });
                                        break;
                                    default:
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            radgialGaugeGraph.ImageRest1 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                                            radgialGaugeGraph.ImageRest2 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                                            radgialGaugeGraph.ImageRest3 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                                        });
                                        break;
                                }
                            }
                            catch (Exception e)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    radgialGaugeGraph.ImageRest1 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(true);
                                    radgialGaugeGraph.ImageRest2 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                                    radgialGaugeGraph.ImageRest3 = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                                });
                            }
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                radgialGaugeGraph.ImageRest1 = "";
                                radgialGaugeGraph.ImageRest2 = "";
                                radgialGaugeGraph.ImageRest3 = "";
                            });                            
                        }

                        // Picks completeBreakTime before the arcs are redrawn. When activity code
                        // 1 has S > 0, the scale is 45. Otherwise the scale is the larger of A and
                        // 540.
                        if (currentActivity == 1)
                        {
                            if (drivingParameters.RadialArcParameters.S > 0)
                            {
                                completeBreakTime = 45;
                            }
                            else
                            {
                                // Keeps the scale at least as large as A. For example, A = 600
                                // gives a scale of 600, so elapsed progress (scale minus A) is not
                                // negative. A = 300 gives 540 and progress 240.
                                if (drivingParameters.RadialArcParameters.A > 540) 
                                {
                                    completeBreakTime = drivingParameters.RadialArcParameters.A;
                                }
                                else
                                {
                                    completeBreakTime = 540;
                                }

                                // Shows the message on the first such update only; dailyDriving
                                // stays set until a non-driving update clears it.
                                if (!dailyDriving) 
                                {
                                    dailyDriving = true;
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("daily_driving_over"), null);
                                }                                
                            }
                        }
                        else 
                        {                            
                            // Clearing the latch here lets the next activity-1 update with S == 0
                            // show the message again.
                            dailyDriving = false;

                            if (drivingParameters.RadialArcParameters.S > 0)
                            {
                                // Example: with S = 5, C = 100 and G = 200, the sum 300 is under
                                // 540, so the scale is 45. With C = 400 and G = 200, the sum 600
                                // falls through to the larger of A and 540.
                                if (drivingParameters.RadialArcParameters.C + drivingParameters.RadialArcParameters.G < 540)
                                {
                                    completeBreakTime = 45;
                                }
                                else if (drivingParameters.RadialArcParameters.A > 540)
                                {
                                    completeBreakTime = drivingParameters.RadialArcParameters.A;
                                }
                                else
                                {
                                    completeBreakTime = 540;
                                }                                
                            }
                            else if (drivingParameters.RadialArcParameters.A > 540) 
                            {
                                completeBreakTime = drivingParameters.RadialArcParameters.A;
                            }
                            else
                            {                                
                                completeBreakTime = 540;
                            }                            
                        }

                        // Both arcs are redrawn with the current toggles only after
                        // completeBreakTime is decided, because the break arc branches on whether
                        // it equals 45.
                        UpdateRemainingDrivingRadialArc(DrivingToggle);
                        UpdateRemainingBreakRadialArc(BreakToggle);

                        // Codes outside 1 to 4 change neither the activity type nor the image on
                        // the dial.
                        switch (currentActivity)
                        {
                            case 1:
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    radgialGaugeGraph.CurrentActivityType = ActivityType.Driving;
                                    radgialGaugeGraph.ActivityImageSource = DrivingImage;

                                    // Blinking and the "driving_over" message depend on S > 0.
                                    // With S == 0, any running blink timer is stopped.
                                    if (drivingParameters.RadialArcParameters.S > 0)
                                    {
                                        if (drivingParameters.RadialArcParameters.C + drivingParameters.RadialArcParameters.G >= 0)
                                        {
                                            if (remainingDrivingTime > 0)
                                            {
                                                drivingOver = false;
                                            }

                                            // A remaining value from 1 to 10 starts a timer that
                                            // calls BlinkBreakImage every 3 seconds. The null
                                            // check keeps repeated updates from stacking timers.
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

                                                // The message appears only when remaining is exactly
                                                // 0 and has not yet been shown. Values above 10 just
                                                // stop the blink.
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
                                });
                                break;

                            case 2:
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // Every non-driving activity stops the blink and clears
                                    // drivingOver, so a later zero while driving shows the message
                                    // again.
                                    if (blinkTimer != null)
                                    {
                                        blinkTimer.Stop();
                                        blinkTimer = null;
                                    }

                                    drivingOver = false;

                                    radgialGaugeGraph.CurrentActivityType = ActivityType.Rest;
                                    radgialGaugeGraph.ActivityImageSource = RestImage;
                                });
                                break;

                            case 3:
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (blinkTimer != null)
                                    {
                                        blinkTimer.Stop();
                                        blinkTimer = null;
                                    }

                                    drivingOver = false;

                                    radgialGaugeGraph.CurrentActivityType = ActivityType.Working;
                                    radgialGaugeGraph.ActivityImageSource = "ic_dial_working";
                                });
                                break;

                            case 4:
                                Device.BeginInvokeOnMainThread(() => 
                                {
                                    if (blinkTimer != null)
                                    {
                                        blinkTimer.Stop();
                                        blinkTimer = null;
                                    }

                                    drivingOver = false;

                                    radgialGaugeGraph.CurrentActivityType = ActivityType.Available;
                                    radgialGaugeGraph.ActivityImageSource = "ic_dial_available";
                                });
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the redraw stops blinking. Controls already updated keep their
                // new values.
                if (blinkTimer != null)
                {
                    blinkTimer.Stop();
                    blinkTimer = null;
                }
            }
        }

        /// <summary>
        /// Builds the dial's segment list: the predicted segments come first, then one-unit
        /// Available slices whose shade fades. Their count is chosen so the predicted and filler
        /// segments add up to a fixed total that depends on the platform, idiom and orientation.
        /// </summary>
        private void UpdateRadialGauge()
        {
            try
            {
                if (drivingParameters != null && drivingParameters.RadialArcParameters != null)
                {
                    // RadialArcUtil derives the predicted segments from the same parameters.
                    // Elements with a null activity are skipped below.
                    ObservableLinkedList<ActivityElement> predictedRadialArc =
                        RadialArcUtil.GetPredictedRadialArc(drivingParameters.RadialArcParameters);

                    // The dial starts at the current local hour and minute, so the segments are
                    // laid out from now.
                    radgialGaugeGraph.StartHour = DateTime.Now.Hour;
                    radgialGaugeGraph.StartMinutes = DateTime.Now.Minute;
                   
                    // A new list is built on each rebuild and then assigned to DataSource, so
                    // the list the control is drawing is never changed in place.
                    chartData = new LinkedList<ChartData>();
                    long totDuration = 0;

                    // Both branches put each element at the front: AddFirst when the list is
                    // empty, AddBefore First otherwise. The list therefore ends in reverse order
                    // of predictedRadialArc, and chartData.Last is the first non-zero element
                    // enumerated.
                    foreach (ActivityElement activityElement in predictedRadialArc)
                    {
                        if (activityElement.activity.HasValue) //Not for TYPE_UNKNOWN
                        {
                            // true becomes a Driving segment in the driving colour; false becomes
                            // a Rest segment in the RestOrBreak colour.
                            if (activityElement.activity.Value) //activityElement.activity is TYPE_RIDE
                            {
                                if (chartData.Last != null)
                                {
                                    if (activityElement.duration != 0)
                                    {
                                        ChartData data = new ChartData(0, activityElement.duration, UIConstants.Driving.ToSKColor(), ActivityType.Driving);
                                        chartData.AddBefore(chartData.First, data);
                                    }
                                }
                                else 
                                {
                                    if (activityElement.duration != 0)
                                    {
                                        ChartData data = new ChartData(0, activityElement.duration, UIConstants.Driving.ToSKColor(), ActivityType.Driving);
                                        chartData.AddFirst(data);
                                    }
                                }
                                
                            }
                            else
                            {
                                if (chartData.Last != null)
                                {
                                    if (activityElement.duration != 0)
                                    {
                                        ChartData data = new ChartData(0, activityElement.duration, UIConstants.RestOrBreak.ToSKColor(), ActivityType.Rest);
                                        chartData.AddBefore(chartData.First, data);
                                    }
                                }
                                else
                                {
                                    if (activityElement.duration != 0)
                                    {
                                        ChartData data = new ChartData(0, activityElement.duration, UIConstants.RestOrBreak.ToSKColor(), ActivityType.Rest);
                                        chartData.AddFirst(data);
                                    }
                                }
                            }

                            // Adds up the durations of every element with a known activity.
                            // Zero-length elements add nothing and get no segment.
                            totDuration += activityElement.duration;
                        }
                    }

                    // Length left to fill with one-unit slices. Example: Android phone in portrait
                    // gives 11 * 60 + 47 = 707; with totDuration 600, that leaves 107. On
                    // platforms other than Android and iOS it stays 0.
                    long availableActivityDuration = 0;

                    DisplayInfo displayInfo = DeviceDisplay.MainDisplayInfo;
                    DisplayOrientation orientation = displayInfo.Orientation;

                    //Check if device is phone or tablet
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        if(Device.Idiom == TargetIdiom.Tablet)
                        {
                            if (orientation == DisplayOrientation.Portrait)
                            {
                                availableActivityDuration = ((11 * 60) + 45) - totDuration;
                            }
                            else
                            {
                                availableActivityDuration = ((11 * 60) + 51) - totDuration;
                            }
                        }
                        else
                        {
                            if (orientation == DisplayOrientation.Portrait)
                            {
                                availableActivityDuration = ((11 * 60) + 47) - totDuration;
                            }
                            else
                            {
                                availableActivityDuration = ((11 * 60) + 53) - totDuration;
                            }
                        }                           
                    }
                    else if(Device.RuntimePlatform == Device.iOS)
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            if (orientation == DisplayOrientation.Portrait)
                            {
                                availableActivityDuration = ((11 * 60) + 47) - totDuration;
                            }
                            else
                            {
                                availableActivityDuration = (11 * 60) + 54 - totDuration;
                            }
                        }
                        else
                        {
                            if (orientation == DisplayOrientation.Portrait)
                            {
                                availableActivityDuration = ((11 * 60) + 53) - totDuration;
                            }
                            else
                            {
                                availableActivityDuration = (11 * 60) + 56 - totDuration;
                            }
                        }                                
                    }
                    
                    //Checking current activity type (driving or break/rest)
                    if (chartData.Last.Value.CurrentActivity == ActivityType.Driving)
                    {
                        // Both branches add exactly availableActivityDuration slices. The even
                        // case adds 2n. The odd case drops one unit, adds 2n and then a final
                        // slice. Example: 107 becomes 106, so n = 53, giving 23 + 83 + 1 = 107
                        // slices.
                        if (availableActivityDuration % 2 == 0)
                        {
                            long numberOfIterations = availableActivityDuration / 2;

                            Color driveColorAvailable = Color.FromRgb(225, 76, 98);

                            double currentLuminosity = driveColorAvailable.Luminosity;
                            // The first loop raises luminosity toward 0.6 in steps of (0.6 -
                            // start) / n. It runs only n - 30 times, so it turns back before
                            // reaching 0.6.
                            double luminosityDecrementPerInterval = (0.6 - currentLuminosity) / numberOfIterations;
                            int adjustBar = 30;

                            // adjustBar moves the turning point 30 slices earlier while keeping
                            // the total at 2n. When n is 30 or less, this loop adds nothing.
                            for (int i = 1; i <= numberOfIterations - adjustBar; i++)
                            {
                                currentLuminosity += luminosityDecrementPerInterval;
                                driveColorAvailable = driveColorAvailable.WithLuminosity(currentLuminosity);

                                ChartData dataAvailable = new ChartData(0, 1, driveColorAvailable.ToSKColor(), ActivityType.Available);
                                chartData.AddLast(dataAvailable);
                            }

                            // The darkening step is recomputed from the luminosity actually
                            // reached, spread over n steps. The loop below then runs n + 30 times,
                            // each adding one slice.
                            luminosityDecrementPerInterval = currentLuminosity / numberOfIterations;

                            for (int i = 1; i <= numberOfIterations + adjustBar; i++)
                            {
                                currentLuminosity -= luminosityDecrementPerInterval;
                                driveColorAvailable = driveColorAvailable.WithLuminosity(currentLuminosity);

                                ChartData dataAvailable = new ChartData(0, 1, driveColorAvailable.ToSKColor(), ActivityType.Available);
                                chartData.AddLast(dataAvailable);
                            }
                        }
                        else
                        {
                            availableActivityDuration = availableActivityDuration - 1;

                            long numberOfIterations = availableActivityDuration / 2;

                            Color driveColorAvailable = Color.FromRgb(225, 76, 98);

                            double currentLuminosity = driveColorAvailable.Luminosity;

                            double luminosityDecrementPerInterval = (0.6 - currentLuminosity) / numberOfIterations;
                            int adjustBar = 30;

                            for (int i = 1; i <= numberOfIterations - adjustBar; i++)
                            {
                                currentLuminosity += luminosityDecrementPerInterval;
                                driveColorAvailable = driveColorAvailable.WithLuminosity(currentLuminosity);

                                ChartData dataAvailable = new ChartData(0, 1, driveColorAvailable.ToSKColor(), ActivityType.Available);
                                chartData.AddLast(dataAvailable);
                            }

                            luminosityDecrementPerInterval = currentLuminosity / numberOfIterations;

                            for (int i = 1; i <= numberOfIterations + adjustBar; i++)
                            {
                                currentLuminosity -= luminosityDecrementPerInterval;
                                driveColorAvailable = driveColorAvailable.WithLuminosity(currentLuminosity);

                                ChartData dataAvailable = new ChartData(0, 1, driveColorAvailable.ToSKColor(), ActivityType.Available);
                                chartData.AddLast(dataAvailable);
                            }

                            // Restores the unit subtracted for the odd case, reusing the last
                            // shade.
                            ChartData finalDataAvailable = new ChartData(0, 1, driveColorAvailable.ToSKColor(), ActivityType.Available);
                            chartData.AddLast(finalDataAvailable);
                        }

                    }
                    else if (chartData.Last.Value.CurrentActivity == ActivityType.Rest)
                    {
                        // Same fill as the Driving branch, starting from the green base colour. If
                        // the last segment is any other type, no filler slices are added.
                        if (availableActivityDuration % 2 == 0)
                        {
                            long numberOfIterations = availableActivityDuration / 2;

                            Color driveColorAvailable = Color.FromRgb(58, 155, 102);

                            double currentLuminosity = driveColorAvailable.Luminosity;
                            double luminosityDecrementPerInterval = (0.6 - currentLuminosity) / numberOfIterations;
                            int adjustBar = 30;

                            for (int i = 1; i <= numberOfIterations - adjustBar; i++)
                            {
                                currentLuminosity += luminosityDecrementPerInterval;
                                driveColorAvailable = driveColorAvailable.WithLuminosity(currentLuminosity);

                                ChartData dataAvailable = new ChartData(0, 1, driveColorAvailable.ToSKColor(), ActivityType.Available);
                                chartData.AddLast(dataAvailable);
                            }

                            luminosityDecrementPerInterval = currentLuminosity / numberOfIterations;

                            for (int i = 1; i <= numberOfIterations + adjustBar; i++)
                            {
                                currentLuminosity -= luminosityDecrementPerInterval;
                                driveColorAvailable = driveColorAvailable.WithLuminosity(currentLuminosity);

                                ChartData dataAvailable = new ChartData(0, 1, driveColorAvailable.ToSKColor(), ActivityType.Available);
                                chartData.AddLast(dataAvailable);
                            }
                        }
                        else
                        {
                            availableActivityDuration = availableActivityDuration - 1;

                            long numberOfIterations = availableActivityDuration / 2;

                            Color driveColorAvailable = Color.FromRgb(58, 155, 102);

                            double currentLuminosity = driveColorAvailable.Luminosity;
                            double luminosityDecrementPerInterval = (0.6 - currentLuminosity) / numberOfIterations;
                            int adjustBar = 30;

                            for (int i = 1; i <= numberOfIterations - adjustBar; i++)
                            {
                                currentLuminosity += luminosityDecrementPerInterval;
                                driveColorAvailable = driveColorAvailable.WithLuminosity(currentLuminosity);

                                ChartData dataAvailable = new ChartData(0, 1, driveColorAvailable.ToSKColor(), ActivityType.Available);
                                chartData.AddLast(dataAvailable);
                            }

                            luminosityDecrementPerInterval = currentLuminosity / numberOfIterations;

                            for (int i = 1; i <= numberOfIterations + adjustBar; i++)
                            {
                                currentLuminosity -= luminosityDecrementPerInterval;
                                driveColorAvailable = driveColorAvailable.WithLuminosity(currentLuminosity);

                                ChartData dataAvailable = new ChartData(0, 1, driveColorAvailable.ToSKColor(), ActivityType.Available);
                                chartData.AddLast(dataAvailable);
                            }

                            ChartData finalDataAvailable = new ChartData(0, 1, driveColorAvailable.ToSKColor(), ActivityType.Available);
                            chartData.AddLast(finalDataAvailable);
                        }
                    }

                    // The local copy pins this build, so the queued assignment hands the control
                    // this list even if a later call replaces chartData before the main thread
                    // runs it.
                    LinkedList<ChartData> builtChartData = chartData;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        radgialGaugeGraph.DataSource = builtChartData;
                    });
                }                
            }
            catch (Exception e)
            {

            }            
        }

        /// <summary>
        /// Sets the dial's fixed styling once: a stroke width of 60 on Android and 40 elsewhere,
        /// plus the indicator, images and stroke cap.
        /// </summary>
        private void InitRadialGauge()
        {
            try
            {
                // Initial empty list; UpdateRadialGauge replaces it with a freshly built one.
                chartData = new LinkedList<ChartData>();

                Device.BeginInvokeOnMainThread(() => 
                {
                    radgialGaugeGraph.ArcStrokeWidth = Device.RuntimePlatform == Device.Android ? 60 : 40;
                    radgialGaugeGraph.ArcIndicatorWidth = 30;
                    radgialGaugeGraph.IndicatorColor = Color.DarkRed;
                    radgialGaugeGraph.ActivityImageHeight = 30;
                    radgialGaugeGraph.ActivityImageWidth = 30;
                    radgialGaugeGraph.GaugeImageSource = ImageResourceExtension.GetImageSource("img_dial");
                    radgialGaugeGraph.GaugeStrokeCap = SkiaSharp.SKStrokeCap.Square;
                });
            }
            catch (Exception e)
            {
            
            }
            
        }

        /// <summary>
        /// Fraction of a full circle. Example: 90 of 270 gives (360 / 270) * 90 = 120 degrees. Any
        /// exception returns double.MinValue.
        /// </summary>
        public double CalculateSweepAngle(double totalProgressValue, double completedProgressValue)
        {
            try
            {
                return (360d / totalProgressValue) * completedProgressValue;
            }
            catch (Exception e)
            {
                return double.MinValue;
            }
        }

        /// <summary>
        /// Angle of the overshoot beyond the total, in the same scale. Example: 90 of 270 gives (90
        /// - 270) * 360 / 270 = -240. Equal values give 0, and 300 of 270 gives 40.
        /// </summary>
        public double CalculateSweepAngleForIndicator(double totalProgressValue, double completedProgressValue)
        {
            try
            {
                double requiredExtraUnit = completedProgressValue - totalProgressValue;

                return (360 / totalProgressValue) * requiredExtraUnit;
            }
            catch (Exception e)
            {
                return double.MinValue;
            }
        }

        /// <summary>
        /// Styles the driving arc once. Its inner image is set only here, since updates change
        /// text, colours and angles.
        /// </summary>
        private void InitRemainingDrivingRadialArc()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => 
                {
                    radialArcRemainingDriving.InnerImageSource = DrivingImage;
                    radialArcRemainingDriving.ArcStrokeWidth = Device.RuntimePlatform == Device.Android ? 40 : 25;
                    radialArcRemainingDriving.ArcBackColor = Color.LightGray;
                });                
            }
            catch (Exception e)
            {
           
            }
        }

        /// <summary>
        /// Styles the break arc once. Its inner image is left to the update method, which switches
        /// between break and rest images.
        /// </summary>
        private void InitRemainingBreakRadialArc()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => 
                {
                    radialArcRemainingBreak.ArcStrokeWidth = Device.RuntimePlatform == Device.Android ? 40 : 25;
                    radialArcRemainingBreak.ArcBackColor = Color.LightGray;
                });             
            }
            catch (Exception e)
            {
            
            }
        }

        /// <summary>
        /// Hours and minutes are computed before queuing, so the label uses this call's values. In
        /// the remaining view, the angle calls inside the lambda read remainingDrivingTime when the
        /// main thread runs them.
        /// </summary>
        private void UpdateRemainingDrivingRadialArc(bool driveToggle)
        {
            try
            {
                if (driveToggle)
                {
                    int hours = 0, minutes = 0;
                    // Elapsed driving, floored at 0. Example: remaining 300 gives -30, which
                    // becomes 0, shown as "00:00" with a 0-degree sweep.
                    long progressDrivingTime = completeDrivingTime - remainingDrivingTime;
                    progressDrivingTime = progressDrivingTime <= 0 ? 0 : progressDrivingTime;

                    // Splits minutes for display. Example: 135 gives hours 2 and minutes 15,
                    // formatted with D2 padding as "02:15".
                    if (progressDrivingTime >= 60)
                    {
                        hours = (int)(progressDrivingTime / 60);
                        minutes = (int)progressDrivingTime % 60;
                    }
                    else
                    {
                        hours = 0;
                        minutes = (int)progressDrivingTime;
                    }

                    Device.BeginInvokeOnMainThread(() => 
                    {
                        radialArcRemainingDriving.FooterText = TranslateExtension.ProvideValue("drivingTime");
                        radialArcRemainingDriving.InnerText = string.Format("{0:D2}:{1:D2}", hours, minutes);
                        radialArcRemainingDriving.InnerTextColor = UIConstants.Driving;
                        radialArcRemainingDriving.ArcForeColor = UIConstants.Driving;
                        radialArcRemainingDriving.GaugeStrokeCap = SkiaSharp.SKStrokeCap.Square;
                        radialArcRemainingDriving.RadialArcDirection = RadialArcArrowDirection.Clockwise;
                        radialArcRemainingDriving.ArcIndicatorAngle = CalculateSweepAngleForIndicator(completeDrivingTime, progressDrivingTime);
                        radialArcRemainingDriving.ArcSweepAngle = CalculateSweepAngle(completeDrivingTime, progressDrivingTime);                        
                    });                    
                }
                else
                {
                    int hours = 0, minutes = 0;

                    // Clamps the field itself, not a copy, so the queued angle calculation below
                    // sees the clamped value.
                    remainingDrivingTime = remainingDrivingTime <= 0 ? 0 : remainingDrivingTime;

                    if (remainingDrivingTime >= 60)
                    {
                        hours = (int)remainingDrivingTime / 60;
                        minutes = (int)remainingDrivingTime % 60;
                    }
                    else
                    {
                        hours = 0;
                        minutes = (int)remainingDrivingTime;
                    }
                
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        radialArcRemainingDriving.FooterText = TranslateExtension.ProvideValue("remaining_driving");
                        radialArcRemainingDriving.InnerText = string.Format("{0:D2}:{1:D2}", hours, minutes);
                        radialArcRemainingDriving.InnerTextColor = UIConstants.Driving;
                        radialArcRemainingDriving.ArcForeColor = UIConstants.Driving;
                        radialArcRemainingDriving.GaugeStrokeCap = SkiaSharp.SKStrokeCap.Square;
                        // The remaining view runs anticlockwise and the elapsed view clockwise.
                        // This lets the same arc show either view.
                        radialArcRemainingDriving.RadialArcDirection = RadialArcArrowDirection.AntiClockwise;
                        radialArcRemainingDriving.ArcIndicatorAngle = CalculateSweepAngleForIndicator(completeDrivingTime, remainingDrivingTime);
                        radialArcRemainingDriving.ArcSweepAngle = CalculateSweepAngle(completeDrivingTime, remainingDrivingTime);
                    });                     
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// All the work happens inside the queued lambda. It reads completeBreakTime and
        /// remainingBreakRestTime when the main thread runs it, not at call time.
        /// </summary>
        private void UpdateRemainingBreakRadialArc(bool restToggle)
        {
            try
            {
                if (restToggle)
                {
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        // Break presentation for a scale of 45. Example: remaining 15 gives
                        // progress 30, shown as "00:30" with a sweep of 240 degrees.
                        if (completeBreakTime == 45)
                        {
                            int hours = 0, minutes = 0;
                            long progressBreakTime = completeBreakTime - remainingBreakRestTime;
                            progressBreakTime = progressBreakTime <= 0 ? 0 : progressBreakTime;

                            if (progressBreakTime >= 60)
                            {
                                hours = (int)(progressBreakTime / 60);
                                minutes = (int)progressBreakTime % 60;
                            }
                            else
                            {
                                hours = 0;
                                minutes = (int)progressBreakTime;
                            }

                            // Overwrites the image BlinkBreakImage last set. A running blink timer
                            // keeps toggling it afterward.
                            radialArcRemainingBreak.InnerImageSource = BreakImage;
                            radialArcRemainingBreak.FooterText = TranslateExtension.ProvideValue("breakTime");
                            radialArcRemainingBreak.InnerText = string.Format("{0:D2}:{1:D2}", hours, minutes);
                            radialArcRemainingBreak.InnerTextColor = UIConstants.RestOrBreak;
                            radialArcRemainingBreak.ArcForeColor = UIConstants.RestOrBreak;
                            radialArcRemainingBreak.GaugeStrokeCap = SkiaSharp.SKStrokeCap.Square;
                            radialArcRemainingBreak.RadialArcDirection = RadialArcArrowDirection.Clockwise;
                            radialArcRemainingBreak.ArcIndicatorAngle = CalculateSweepAngleForIndicator(completeBreakTime, progressBreakTime);
                            radialArcRemainingBreak.ArcSweepAngle = CalculateSweepAngle(completeBreakTime, progressBreakTime);
                        }
                        else
                        {
                            int hours = 0, minutes = 0;
                            // Rest presentation. Example: scale 540 and remaining 500 give
                            // progress 40, shown as "00:40" with a sweep of about 26.7 degrees.
                            long progressBreakTime = completeBreakTime - remainingBreakRestTime;
                            progressBreakTime = progressBreakTime <= 0 ? 0 : progressBreakTime;

                            if (progressBreakTime >= 60)
                            {
                                hours = (int)(progressBreakTime / 60);
                                minutes = (int)progressBreakTime % 60;
                            }
                            else
                            {
                                hours = 0;
                                minutes = (int)progressBreakTime;
                            }

                            radialArcRemainingBreak.InnerImageSource = RestImage;
                            radialArcRemainingBreak.FooterText = TranslateExtension.ProvideValue("QUARIREXCounterRestTime");
                            radialArcRemainingBreak.InnerText = string.Format("{0:D2}:{1:D2}", hours, minutes);
                            radialArcRemainingBreak.InnerTextColor = UIConstants.RestOrBreak;
                            radialArcRemainingBreak.ArcForeColor = UIConstants.RestOrBreak;
                            radialArcRemainingBreak.GaugeStrokeCap = SkiaSharp.SKStrokeCap.Square;
                            radialArcRemainingBreak.RadialArcDirection = RadialArcArrowDirection.Clockwise;
                            radialArcRemainingBreak.ArcIndicatorAngle = CalculateSweepAngleForIndicator(completeBreakTime, progressBreakTime);
                            radialArcRemainingBreak.ArcSweepAngle = CalculateSweepAngle(completeBreakTime, progressBreakTime);
                        }
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        if (completeBreakTime == 45)
                        {
                            int hours = 0, minutes = 0;
                            // Clamping writes back into the field, which the queued angle calls
                            // below then read.
                            remainingBreakRestTime = remainingBreakRestTime <= 0 ? 0 : remainingBreakRestTime;

                            if (remainingBreakRestTime >= 60)
                            {
                                hours = (int)remainingBreakRestTime / 60;
                                minutes = (int)remainingBreakRestTime % 60;
                            }
                            else
                            {
                                hours = 0;
                                minutes = (int)remainingBreakRestTime;
                            }

                            ConsoleManager.WriteLine(" 3 Complete Break Time : " + completeBreakTime + " Remaining Break Rest : " + remainingBreakRestTime);

                            radialArcRemainingBreak.InnerImageSource = BreakImage;
                            radialArcRemainingBreak.FooterText = TranslateExtension.ProvideValue("remaining_break");
                            radialArcRemainingBreak.InnerText = string.Format("{0:D2}:{1:D2}", hours, minutes);
                            radialArcRemainingBreak.InnerTextColor = UIConstants.RestOrBreak;
                            radialArcRemainingBreak.ArcForeColor = UIConstants.RestOrBreak;
                            radialArcRemainingBreak.GaugeStrokeCap = SkiaSharp.SKStrokeCap.Square;
                            radialArcRemainingBreak.RadialArcDirection = RadialArcArrowDirection.AntiClockwise;
                            radialArcRemainingBreak.ArcIndicatorAngle = CalculateSweepAngleForIndicator(completeBreakTime, remainingBreakRestTime);
                            radialArcRemainingBreak.ArcSweepAngle = CalculateSweepAngle(completeBreakTime, remainingBreakRestTime);
                        }
                        else
                        {
                            int hours = 0, minutes = 0;
                            remainingBreakRestTime = remainingBreakRestTime <= 0 ? 0 : remainingBreakRestTime;

                            if (remainingBreakRestTime >= 60)
                            {
                                hours = (int)remainingBreakRestTime / 60;
                                minutes = (int)remainingBreakRestTime % 60;
                            }
                            else
                            {
                                hours = 0;
                                minutes = (int)remainingBreakRestTime;
                            }
                            ConsoleManager.WriteLine(" 4 Complete Break Time : " + completeBreakTime + " Remaining Break Rest : " + remainingBreakRestTime);

                            radialArcRemainingBreak.InnerImageSource = RestImage;
                            // The rest variant differs from the break variant only in its image
                            // and footer label key.
                            radialArcRemainingBreak.FooterText = TranslateExtension.ProvideValue("VDOremaining_rest");
                            radialArcRemainingBreak.InnerText = string.Format("{0:D2}:{1:D2}", hours, minutes);
                            radialArcRemainingBreak.InnerTextColor = UIConstants.RestOrBreak;
                            radialArcRemainingBreak.ArcForeColor = UIConstants.RestOrBreak;
                            radialArcRemainingBreak.GaugeStrokeCap = SkiaSharp.SKStrokeCap.Square;
                            radialArcRemainingBreak.RadialArcDirection = RadialArcArrowDirection.AntiClockwise;
                            radialArcRemainingBreak.ArcIndicatorAngle = CalculateSweepAngleForIndicator(completeBreakTime, remainingBreakRestTime);
                            radialArcRemainingBreak.ArcSweepAngle = CalculateSweepAngle(completeBreakTime, remainingBreakRestTime);
                        }
                    });                    
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Redraws only the driving arc from the stored values; no new parameters are read.
        /// </summary>
        private void gridRadialArcDrivingTapped(object sender, EventArgs e)
        {
            try
            {
                DrivingToggle = !DrivingToggle;
                UpdateRemainingDrivingRadialArc(DrivingToggle);
            }
            catch (Exception ee)
            {

            }
        }

        /// <summary>
        /// Redraws only the break arc from the stored values and completeBreakTime.
        /// </summary>
        private void gridRadialArcBreakTapped(object sender, EventArgs e)
        {
            try
            {
                BreakToggle = !BreakToggle;
                UpdateRemainingBreakRadialArc(BreakToggle);
            }
            catch (Exception ee)
            {

            }
        }

        /// <summary>
        /// Runs the upload command only when the view model exists and the command reports it can
        /// execute.
        /// </summary>
        public void OnQUARIREXCounterTapped(object sender, EventArgs args)
        {
            if (viewModel == null)
                return;

            if (viewModel.QUARIREXCounterUploadCommand.CanExecute(null))
            {
                viewModel.QUARIREXCounterUploadCommand.Execute(null);
            }
        }

        /// <summary>
        /// Runs the reminder command under the same guards. The picker itself opens from the
        /// FOCUS_TIMER message subscribed in OnAppearing.
        /// </summary>
        public void OnReminderTapped(object sender, EventArgs args)
        {
            if (viewModel == null)              
                return;

            if (viewModel.ReminderCommand.CanExecute(null))
            {
                viewModel.ReminderCommand.Execute(null);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Restores the binding cleared in OnDisappearing, refreshes the reminder dot and
            // reattaches the update event.
            BindingContext = viewModel;
            UpdateIndicator();
            viewModel.UpdateQUARIREXCounterEvent += HandleRadialArcEvent;
            // Unsubscribing first means that appearing more than once leaves a single FOCUS_TIMER
            // callback.
            Xamarin.Forms.MessagingCenter.Unsubscribe<QUARIREXCounterViewModel>(this, "FOCUS_TIMER");
            Xamarin.Forms.MessagingCenter.Subscribe<QUARIREXCounterViewModel>(this, "FOCUS_TIMER", (s) =>
            {
                // Shows the picker preset to the current time of day; the choice returns through
                // GetPickerTime.
                tp_reminder.IsVisible = true;
                tp_reminder.ShowTimePicker(DateTime.Now.TimeOfDay);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // BindingContext is cleared on leave and restored in OnAppearing when the page
            // instance is shown again.
            BindingContext = null;
            // Detaching stops redraws while the page is hidden. After it reappears, the page shows
            // the old drivingParameters until the next event or size change.
            viewModel.UpdateQUARIREXCounterEvent -= HandleRadialArcEvent;

            // Stops the blink so it does not keep toggling off-screen. The next qualifying driving
            // update can start a new timer.
            if (blinkTimer != null)
            {
                blinkTimer.Stop();
                blinkTimer = null;
            }

            Xamarin.Forms.MessagingCenter.Unsubscribe<QUARIREXCounterViewModel>(this, "FOCUS_TIMER");
                  
        }

        /// <summary>
        /// Alternates the green and normal break images on each tick. The phase flag lives in
        /// App.Isblink rather than on the page.
        /// </summary>
        private void BlinkBreakImage()
        {       
            Device.BeginInvokeOnMainThread(() =>
            {
                if (App.Isblink)
                {
                    radialArcRemainingBreak.InnerImageSource = BreakImageGreen;
                    App.Isblink = false;
                }
                else
                {
                    radialArcRemainingBreak.InnerImageSource = BreakImage;
                    App.Isblink = true;
                }
            });
        }

        /// <summary>
        /// Called by the picker with the chosen time. The picker is hidden first, then the reminder
        /// is stored. Failures are only logged.
        /// </summary>
        public async void GetPickerTime(TimeSpan selected_time)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => 
                {
                    tp_reminder.HideTimePicker();
                    tp_reminder.IsVisible = false;                    
                });               

                // ConfigureAwait(false) may resume on a pool thread, so the finally block queues
                // its UI work on the main thread.
                await ReminderExt.SetReminder(selected_time).ConfigureAwait(false);                   
            }
            catch(Exception e)
            {   
                ConsoleManager.WriteLine(string.Format("{0}",e));
            }
            finally
            {
                // Runs whether or not SetReminder succeeded. It hides the picker again and
                // recounts records, so the red dot matches what was stored.
                Device.BeginInvokeOnMainThread(() =>
                {
                    tp_reminder.HideTimePicker();
                    tp_reminder.IsVisible = false;
                    UpdateIndicator();
                });
            }
        }

        /// <summary>
        /// Rebuilds the dial on every size allocation, because the fill length depends on
        /// orientation and idiom; each pass builds and assigns a new list.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateRadialGauge();

        }
    }
}
