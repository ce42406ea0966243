/*
 * Draws a 12-hour activity dial. Each ChartData in DataSource becomes a coloured Skia arc, and a
 * round marker sits at the start time. A background image and activity icons are layered on the
 * dial through bindable properties. Paint starts from StartHour and StartMinutes. It then walks
 * the list in order, and each item's Value in minutes moves both the next arc's start angle and a
 * running clock time. Property setters push image sources, sizes and visibility straight onto
 * named XAML elements. A tap on the change-activity view either opens a popup or sets the app-wide
 * App.MTapped mode.
 */
using System;
using System.Collections.Generic;
using DLToolkit.Forms.Controls;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TachoGraphApp.Enum;
using TachoGraphApp.Models;
using TachoGraphApp.PopupPages;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.GraphUserControls
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadialGauge : ContentView
    {
        /// <summary>
        /// Rebuilt on every paint pass from hard-coded colours and widths; used for the three
        /// concentric circles of the start-time marker.
        /// </summary>
        SKPaint indicatorOuteBorderPaint;
        SKPaint indicatorInnerPaint;
        SKPaint indicatorInnerMostWhiteDotPaint;
        SKPath path;

        public SessionMetaData metaData;

        public RadialGauge()
        {
            InitializeComponent();
        }
        #region BINDABLE PROPERTIES

        /// <summary>
        /// List of segments drawn in order around the dial; null means nothing but a cleared canvas
        /// is painted.
        /// </summary>
        static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(LinkedList<ChartData>), typeof(RadialGauge), default(LinkedList<ChartData>));
        static readonly BindableProperty GaugeStrokeCapProperty = BindableProperty.Create(nameof(GaugeStrokeCap), typeof(SKStrokeCap), typeof(RadialGauge), default(SKStrokeCap));
        static readonly BindableProperty ArcStrokeWidthProperty = BindableProperty.Create(nameof(ArcStrokeWidth), typeof(float), typeof(RadialGauge), default(float));
        static readonly BindableProperty ArcIndicatorWidthProperty = BindableProperty.Create(propertyName: nameof(ArcIndicatorWidth), returnType: typeof(float), declaringType: typeof(RadialGauge), defaultValue: default(float));
        static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(propertyName: nameof(IndicatorColor), returnType: typeof(Color), declaringType: typeof(RadialGauge), defaultValue: default(Color));

        /// <summary>
        /// StartHour and StartMinutes together give the clock time where the first segment and the
        /// marker begin.
        /// </summary>
        static readonly BindableProperty StartHourProperty = BindableProperty.Create(nameof(StartHour), typeof(int), typeof(RadialGauge), default(int));
        static readonly BindableProperty StartMinutesProperty = BindableProperty.Create(nameof(StartMinutes), typeof(int), typeof(RadialGauge), default(int));

        static readonly BindableProperty GaugeImageSourceProperty = BindableProperty.Create(nameof(GaugeImageSource), typeof(string), typeof(RadialGauge), default(string));

        //activity related changes

        static readonly BindableProperty CurrentActivityTypeProperty = BindableProperty.Create(propertyName: nameof(CurrentActivityType), returnType: typeof(ActivityType), declaringType: typeof(ChartData), defaultValue: default(ActivityType));

        static readonly BindableProperty ActivityImageSourceProperty = BindableProperty.Create(propertyName: nameof(ActivityImageSource), returnType: typeof(string), declaringType: typeof(RadialGauge), defaultValue: default(string));

        /// <summary>
        /// double.MinValue is the default and works as a "not set" marker; the width and height
        /// setters ignore it, so the image keeps its XAML size.
        /// </summary>
        static readonly BindableProperty ActivityImageWidthProperty = BindableProperty.Create(propertyName: nameof(ActivityImageWidth), returnType: typeof(double), declaringType: typeof(RadialGauge), defaultValue: double.MinValue);

        static readonly BindableProperty ActivityImageHeightProperty = BindableProperty.Create(propertyName: nameof(ActivityImageHeight), returnType: typeof(double), declaringType: typeof(RadialGauge), defaultValue: double.MinValue);

        //WT2
        static readonly BindableProperty ImageDrive1Property = BindableProperty.Create(propertyName: nameof(ImageDrive1), returnType: typeof(string), declaringType: typeof(RadialGauge), defaultValue: default(string));

        static readonly BindableProperty ImageDrive2Property = BindableProperty.Create(propertyName: nameof(ImageDrive2), returnType: typeof(string), declaringType: typeof(RadialGauge), defaultValue: default(string));

        static readonly BindableProperty ImageRest1Property = BindableProperty.Create(propertyName: nameof(ImageRest1), returnType: typeof(string), declaringType: typeof(RadialGauge), defaultValue: default(string));

        static readonly BindableProperty ImageRest2Property = BindableProperty.Create(propertyName: nameof(ImageRest2), returnType: typeof(string), declaringType: typeof(RadialGauge), defaultValue: default(string));

        static readonly BindableProperty ImageRest3Property = BindableProperty.Create(propertyName: nameof(ImageRest3), returnType: typeof(string), declaringType: typeof(RadialGauge), defaultValue: default(string));

        #endregion BINDABLE PROPERTIES

        #region CANVAS ACTIVITY INDICATORS

        /// <summary>
        /// Recomputed on every layout pass. The gauge image margin depends only on idiom and
        /// platform, not on the size passed in, and idioms other than phone or tablet keep whatever
        /// margin they already had.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (Device.Idiom is TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform == "Android")
                {
                    imgGauge.Margin = 24;
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    imgGauge.Margin = 20;
                }
            }
            else if (Device.Idiom is TargetIdiom.Tablet)
            {
                if (Device.RuntimePlatform == "Android")
                {
                    imgGauge.Margin = 35;
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    imgGauge.Margin = 25;
                }
            }
        }

        /// <summary>
        /// To paint activity history status and the current position indicator on canvas when image is painted on the screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                // Info gives the surface size in pixels, so all geometry below is in device pixels
                // rather than Xamarin units.
                SKImageInfo info = args.Info;
                SKCanvas canvas = args.Surface.Canvas;

                SKPoint indicatorCenter = new SKPoint(0, 0);

                // Clearing comes before the null check so an unset DataSource leaves an empty
                // canvas instead of the previous frame.
                canvas.Clear();

                if (DataSource is null) return;
                // 720 minutes spans the whole 360 degrees, so each minute of Value is half a
                // degree; for example, Value 60 sweeps 30 degrees.
                double totalValue = 720;
                // Set the center, radius, and rectangle of arc
                SKPoint center = new SKPoint(info.Width / 2, info.Height / 2);
                // Inset that keeps the stroked arc inside the canvas; Android uses 30 px and other
                // platforms 20 px.
                float margin = Device.RuntimePlatform == Device.Android ? 30 : 20;
                // Width and Height are ints, so the halves are integer-divided. For example, a 600
                // x 800 Android surface gives center (300,400) and radius min(300,400) - 30 = 270.
                float radius = Math.Min(info.Width / 2, info.Height / 2) - margin;
                // Bounding square of the arc circle; with the example above it spans x 30..570 and
                // y 130..670.
                SKRect rect = new SKRect(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);

                //Get the start time vales in clock wise angles and start plotting the arc from this angle
                double sweepAngle = Utility.GetClockAngle(StartHour, StartMinutes);
                // Converts the clock angle into the Skia frame used by ArcTo.
                sweepAngle = GetAngleBySweepValue(sweepAngle);

                // Counts segments only so the marker position is taken from the first one alone.
                int iIndex = 0;

                #region INDICATOR

                // Running clock time, advanced by each item's Value so every following arc starts
                // where the previous one ended.
                int clockHour = StartHour;
                int clockMinutes = StartMinutes;

                #endregion INDICATOR

                foreach (ChartData item in DataSource)
                {
                    // Arc length in degrees for this item: 360 * Value / 720, so a 90-minute item
                    // gives 45 degrees.
                    float sweepValue = (float)(360 * ((float)item.Value / (float)totalValue));


                    //******** START PATH************
                    using (SKPath path = new SKPath())
                    {
                        //*******START PAINT*************
                        using (SKPaint paint = new SKPaint())
                        {
                            #region NORMAL ANGLE FIXED CONDITIONS
                            // Orientation is read fresh for each item, so a rotation between
                            // paints changes the gap sizes on the next redraw.
                            DisplayInfo displayInfo = DeviceDisplay.MainDisplayInfo;
                            DisplayOrientation orientation = displayInfo.Orientation;

                            // Each branch moves the arc start a few degrees forward and, when the
                            // sweep is large enough, trims it so neighbouring segments show a gap.
                            // The thresholds keep the trimmed sweep above zero, and shorter
                            // segments are drawn at full length. Example, Android phone portrait
                            // with a 30 degree item: start + 3, sweep 30 - 6.9 = 23.1.
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                if (Device.Idiom is TargetIdiom.Phone)
                                {
                                    //phone
                                    if (orientation is DisplayOrientation.Landscape)
                                    {
                                        // Landscape uses a smaller trim, so a 20 degree item is
                                        // drawn from start + 2 with sweep 16.1.
                                        if (sweepValue >= 4)
                                            path.ArcTo(rect, (float)sweepAngle + 2, sweepValue - 3.9f, false);
                                        else
                                            path.ArcTo(rect, (float)sweepAngle + 2, sweepValue, false);
                                    }
                                    else if (sweepValue >= 7)
                                        path.ArcTo(rect, (float)sweepAngle + 3, sweepValue - 6.9f, false);
                                    else
                                        path.ArcTo(rect, (float)sweepAngle + 3, sweepValue, false);
                                }
                                else
                                {
                                    //other devices
                                    if (orientation is DisplayOrientation.Landscape)
                                    {
                                        //landscape
                                        if (sweepValue >= 4)
                                            path.ArcTo(rect, (float)sweepAngle + 2, sweepValue - 3.9f, false);
                                        else
                                            path.ArcTo(rect, (float)sweepAngle + 2, sweepValue, false);
                                    }
                                    else
                                    {
                                        //portrait
                                        if (sweepValue >= 5)
                                            path.ArcTo(rect, (float)sweepAngle + 3, sweepValue - 4.9f, false);
                                        else
                                            path.ArcTo(rect, (float)sweepAngle + 3, sweepValue, false);
                                    }
                                }
                            }
                            else if (Device.RuntimePlatform == Device.iOS)
                            {
                                // iOS uses whole-degree trims. For example, an iOS phone in
                                // portrait with a 20 degree item starts at +3 and sweeps 13, and
                                // items of 7 degrees or less keep their full sweep.
                                if (Device.Idiom is TargetIdiom.Phone)
                                {
                                    //phone
                                    if (orientation is DisplayOrientation.Landscape)
                                    {
                                        if (sweepValue > 1)
                                            path.ArcTo(rect, (float)sweepAngle + 1, sweepValue - 1, false);
                                        else
                                            path.ArcTo(rect, (float)sweepAngle + 1, sweepValue, false);
                                    }
                                    else if (sweepValue > 7)
                                        path.ArcTo(rect, (float)sweepAngle + 3, sweepValue - 7, false);
                                    else
                                        path.ArcTo(rect, (float)sweepAngle + 3, sweepValue, false);
                                }
                                else
                                {
                                    //other devices
                                    if (orientation is DisplayOrientation.Landscape)
                                    {
                                        //landscape
                                        if (sweepValue > 1)
                                            path.ArcTo(rect, (float)sweepAngle + 1, sweepValue - 1, false);
                                        else
                                            path.ArcTo(rect, (float)sweepAngle + 1, sweepValue, false);
                                    }
                                    else
                                    {
                                        //portrait
                                        if (sweepValue > 3)
                                            path.ArcTo(rect, (float)sweepAngle + 2, sweepValue - 3, false);
                                        else
                                            path.ArcTo(rect, (float)sweepAngle + 2, sweepValue, false);
                                    }
                                }
                            }


                            #endregion NORMAL ANGLE FIXED CONDITIONS

                            // Only the first item sets the marker, so it always sits at
                            // StartHour:StartMinutes, not at the end of the last segment.
                            if (iIndex == 0)
                            {
                                #region Used only for indicator
                                ++iIndex;
                                using (SKPath pathArcInidcator = new SKPath())
                                {

                                    // The leading zero does not make these octal in C#; they are
                                    // 30 and 20, the same values as the outer margin.
                                    float indictorOuterMargin = Device.RuntimePlatform == Device.Android ? 030 : 020;
                                    // Smaller concentric square: its radius is the arc radius
                                    // minus the inner margin, 270 - 30 = 240 in the Android
                                    // example, which pulls the marker inward from the arc stroke.
                                    SKRect rectIndicator = new SKRect(center.X - (radius - indictorOuterMargin), center.Y - (radius - indictorOuterMargin), center.X + (radius - indictorOuterMargin), center.Y + (radius - indictorOuterMargin));
                                    //Get the start time vales in clock wise angles and start plotting the arc from this angle
                                    double indicatorStartSweepValue = Utility.GetClockAngle(StartHour, StartMinutes);
                                    indicatorStartSweepValue = GetAngleBySweepValue(indicatorStartSweepValue);

                                    // Unlike the coloured arcs, this arc gets no start offset, so
                                    // its first point lands exactly on the start time.
                                    pathArcInidcator.ArcTo(rectIndicator, (float)indicatorStartSweepValue, sweepValue, false);

                                    // Point 0 of the arc path is where the arc begins, used below
                                    // as the centre of the marker circles. With an empty
                                    // DataSource this line is never reached, and the marker stays
                                    // at (0,0).
                                    indicatorCenter = pathArcInidcator.GetPoint(0);
                                }

                                #endregion
                            }

                            // Stroke width, colour and cap come from the bindable properties and
                            // the item, so each segment can have its own colour while sharing one
                            // thickness and cap style.
                            paint.Style = SKPaintStyle.Stroke;
                            paint.StrokeWidth = ArcStrokeWidth;
                            paint.Color = item.Color;
                            paint.StrokeCap = GaugeStrokeCap;

                            // Save and Restore bracket the draw, so any canvas state change stays
                            // local to this segment.
                            canvas.Save();

                            canvas.DrawPath(path, paint);

                            canvas.Restore();

                        }
                    }

                    //******** END PATH ************

                    int startMin = clockHour * 60 + clockMinutes;
                    // Minutes since midnight plus the segment length, split back into hour and
                    // minute. For example, 8:30 plus Value 45 gives 510 + 45 = 555, so 9:15. The
                    // hour is not wrapped here; larger totals are passed to GetClockAngle as they
                    // are.
                    clockHour = (startMin + (int)item.Value) / 60;
                    clockMinutes = (startMin + (int)item.Value) % 60;

                    // Next segment's start angle, derived from the advanced clock time rather than
                    // by adding sweepValue to the previous angle.
                    sweepAngle = Utility.GetClockAngle(clockHour, clockMinutes);
                    sweepAngle = GetAngleBySweepValue(sweepAngle);
                }
                // Marker paints are created after the loop. The marker is therefore drawn on top
                // of all arcs, as a white ring, a translucent blue disc and a white centre dot.
                indicatorOuteBorderPaint = new SKPaint
                {
                    Color = Color.FromHex("#ffffff").ToSKColor(),
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 10f,
                };

                indicatorInnerPaint = new SKPaint
                {
                    Color = Color.FromHex("#4D26A1FF").ToSKColor(),
                    Style = SKPaintStyle.StrokeAndFill,
                    StrokeWidth = 30f,

                };
                indicatorInnerMostWhiteDotPaint = new SKPaint
                {
                    Color = Color.FromHex("#ffffff").ToSKColor(),
                    Style = SKPaintStyle.StrokeAndFill,
                    StrokeWidth = 5f,
                };

                // The radii stay 0 on platforms other than Android and iOS, so the circles there
                // have no radius.
                float indicatorBorderCircleRadius = 0, indicatorInnerCircleRadius = 0, indicatorInnerMostCircleRadius = 0;

                if (Device.RuntimePlatform == Device.Android)
                {
                    indicatorBorderCircleRadius = 45;
                    indicatorInnerCircleRadius = 35;
                    indicatorInnerMostCircleRadius = 7;
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    indicatorBorderCircleRadius = 35;
                    indicatorInnerCircleRadius = 25;
                    indicatorInnerMostCircleRadius = 5;
                }

                // Drawing order matters: the largest circle first, then each smaller one over it,
                // which leaves the outer ring showing as a border.
                canvas.DrawCircle(indicatorCenter, indicatorBorderCircleRadius, indicatorOuteBorderPaint);
                canvas.DrawCircle(indicatorCenter, indicatorInnerCircleRadius, indicatorInnerPaint);
                canvas.DrawCircle(indicatorCenter, indicatorInnerMostCircleRadius, indicatorInnerMostWhiteDotPaint);

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Skia measures arc angles clockwise from the 3 o'clock direction. Subtracting 90 degrees
        /// turns an input of 0 into the 12 o'clock position; for example, 90 becomes 0 and 0
        /// becomes -90.
        /// </summary>
        double GetAngleBySweepValue(double sweepAngle)
        {
            // Returned only if the subtraction throws, which plain double arithmetic does not.
            double set_sweepValue = double.MinValue;

            try
            {
                set_sweepValue = sweepAngle - 90;
            }
            catch (Exception) { }

            return set_sweepValue;
        }

        #endregion CANVAS ACTIVITY INDICATORS


        #region CANVAS CHART DATA PROPERTIES

        /// <summary>
        /// Drives the whole paint pass; each item's Value and Color become one arc.
        /// </summary>
        public LinkedList<ChartData> DataSource
        {
            get { return (LinkedList<ChartData>)GetValue(DataSourceProperty); }
            set
            {
                SetValue(DataSourceProperty, value);
                // Assigning through this property forces a repaint. Code that calls SetValue on
                // DataSourceProperty directly, as Xamarin bindings do, skips this line. The other
                // drawing properties trigger no repaint of their own.
                canvas.InvalidateSurface();
            }
        }

        public SKStrokeCap GaugeStrokeCap
        {
            get { return (SKStrokeCap)GetValue(GaugeStrokeCapProperty); }
            set { SetValue(GaugeStrokeCapProperty, value); }
        }

        /// <summary>
        /// Stroke width for every segment arc; the default 0 gives Skia's hairline stroke.
        /// </summary>
        public float ArcStrokeWidth
        {
            get { return (float)GetValue(ArcStrokeWidthProperty); }
            set { SetValue(ArcStrokeWidthProperty, value); }
        }
        public float ArcIndicatorWidth
        {
            get { return (float)GetValue(ArcIndicatorWidthProperty); }
            set { SetValue(ArcIndicatorWidthProperty, value); }
        }

        public Color IndicatorColor
        {
            get { return (Color)GetValue(IndicatorColorProperty); }
            set { SetValue(IndicatorColorProperty, value); }
        }
        /// <summary>
        /// Hour component of the dial start; read with StartMinutes at the start of every paint
        /// pass.
        /// </summary>
        public int StartHour
        {
            get { return (int)GetValue(StartHourProperty); }
            set { SetValue(StartHourProperty, value); }
        }

        public int StartMinutes
        {
            get { return (int)GetValue(StartMinutesProperty); }
            set { SetValue(StartMinutesProperty, value); }
        }

        /// <summary>
        /// An empty or null value only updates the stored property and leaves the gauge image as it
        /// was.
        /// </summary>
        public string GaugeImageSource
        {
            get { return (string)GetValue(GaugeImageSourceProperty); }
            set
            {
                SetValue(GaugeImageSourceProperty, value);
                if (!string.IsNullOrEmpty(value))
                {
                    imgGauge.Source = value;
                }
            }
        }

        #endregion CANVAS CHART DATA PROPERTIES


        #region START ACTIVITY PROPERTIES

        /// <summary>
        /// Driving always hides the change-activity view. Any other activity shows it only when
        /// DTCOHelper.IsDTCO3AndAbove() returns true; otherwise the view keeps its previous
        /// visibility.
        /// </summary>
        public ActivityType CurrentActivityType
        {
            get { return (ActivityType)GetValue(CurrentActivityTypeProperty); }
            set
            {
                SetValue(CurrentActivityTypeProperty, value);
                if (CurrentActivityType == ActivityType.Driving)
                {
                    viewChangeActivity.IsVisible = false;
                }
                else
                {
                    if (DTCOHelper.IsDTCO3AndAbove())
                    {
                        viewChangeActivity.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Like GaugeImageSource, an empty value keeps the current icon instead of clearing it.
        /// </summary>
        public string ActivityImageSource
        {
            get { return (string)GetValue(ActivityImageSourceProperty); }
            set
            {
                SetValue(ActivityImageSourceProperty, value);
                if (!string.IsNullOrEmpty(value))
                {
                    imgMainActivity.Source = value;
                }
            }
        }

        public double ActivityImageWidth
        {
            get { return (double)GetValue(ActivityImageWidthProperty); }
            set
            {
                SetValue(ActivityImageWidthProperty, value);
                // Exact comparison with the default sentinel; any other value, even 0 or negative,
                // is applied as the requested width.
                if (value != double.MinValue)
                {
                    imgMainActivity.WidthRequest = value;
                }
            }
        }

        public double ActivityImageHeight
        {
            get { return (double)GetValue(ActivityImageHeightProperty); }
            set
            {
                SetValue(ActivityImageHeightProperty, value);
                if (value != double.MinValue)
                {
                    imgMainActivity.HeightRequest = value;
                }
            }
        }

        #endregion START ACTIVITY PROPERTIES

        #region WT2 IMAGES CONSTRUCTOR
        /// <summary>
        /// Empty or null falls back to the inactive driving image (argument false), so the slot is
        /// never left blank once this setter runs.
        /// </summary>
        public string ImageDrive1
        {
            get { return (string)GetValue(ImageDrive1Property); }
            set
            {
                SetValue(ImageDrive1Property, value);
                if (!string.IsNullOrEmpty(value))
                {
                    img1.Source = value;
                }
                else
                {
                    img1.Source = RadialGaugeActivityStatusImages.GetRadialGaugeDrivingActivityImage(false);
                }
            }
        }

        public string ImageDrive2
        {
            get { return (string)GetValue(ImageDrive2Property); }
            set
            {
                SetValue(ImageDrive2Property, value);
                if (!string.IsNullOrEmpty(value))
                {
                    img2.Source = value;
                }
                else
                {
                    img2.Source = RadialGaugeActivityStatusImages.GetRadialGaugeDrivingActivityImage(false);
                }
            }
        }

        /// <summary>
        /// The three rest slots, img3 to img5, fall back to the inactive break image, while the two
        /// drive slots use the driving image.
        /// </summary>
        public string ImageRest1
        {
            get { return (string)GetValue(ImageRest1Property); }
            set
            {
                SetValue(ImageRest1Property, value);
                if (!string.IsNullOrEmpty(value))
                {
                    img3.Source = value;
                }
                else
                {
                    img3.Source = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                }
            }
        }

        public string ImageRest2
        {
            get { return (string)GetValue(ImageRest2Property); }
            set
            {
                SetValue(ImageRest2Property, value);
                if (!string.IsNullOrEmpty(value))
                {
                    img4.Source = value;
                }
                else
                {
                    img4.Source = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                }
            }
        }

        public string ImageRest3
        {
            get { return (string)GetValue(ImageRest3Property); }
            set
            {
                SetValue(ImageRest3Property, value);
                if (!string.IsNullOrEmpty(value))
                {
                    img5.Source = value;
                }
                else
                {
                    img5.Source = RadialGaugeActivityStatusImages.GetRadialGaugeBreakActivityImage(false);
                }
            }
        }

        #endregion WT2 IMAGES

        /// <summary>
        /// Two paths: with an HMI session a popup opens for the current activity. Otherwise, online
        /// mode first requires user info and a valid card. The request is then only flagged through
        /// App.MTapped and a loading indicator, and only when no other mode is already pending.
        /// </summary>
        private async void OnChangeActivityTapped(object s, EventArgs e)
        {
            try
            {
                if (PreferencesUtil.IsHMISessionEnabled)
                {
                    await Navigation.PushPopupAsync(new ChangeActivityPopup(CurrentActivityType));
                }
                else
                {
                    if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                    {
                        // One attempt to load user info; if it is still null afterwards, the tap
                        // is ignored.
                        if (App.UserInfo is null)
                        {
                            App.GetUserInfo();
                        }

                        if (App.UserInfo is null)
                        {
                            return;
                        }

                        // An invalid card stops the tap before any mode flag or loading indicator
                        // is set.
                        if (!App.UserInfo.ValidateUserCard())
                        {
                            return;
                        }
                    }

                    // A tap while another mode is pending does nothing, so a second request cannot
                    // overwrite the first.
                    if (App.MTapped == ModeTapped.NONE)
                    {
                        // The loading indicator is shown before the mode is set; this method does
                        // not hide it again.
                        Utility.ShowLoading();
                        App.MTapped = ModeTapped.CHANGE_ACTIVITY;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
