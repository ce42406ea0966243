/*
 * Draws a circular progress gauge onto a SkiaSharp canvas view: a background ring, a foreground
 * arc that starts at the top and sweeps ArcSweepAngle degrees, and a round marker at the arc's
 * end. The canvas view's paint event reaches OnCanvasViewPaintSurface, which stores the event
 * arguments in a field and then calls InitMe to redraw from them. Colors, stroke width, cap and
 * sweep come from bindable properties. Only a change to the sweep angle requests a repaint, so
 * changes to the other properties appear on the next paint.
 */
using System;
using System.Diagnostics;
using Plugin.Messaging;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Diagnostics.Debug;

namespace TachoGraphApp.GraphUserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircularStroke : ContentView
    {
        /// <summary>
        /// Args from the latest paint event; InitMe takes the surface, canvas and pixel size from
        /// here, so it relies on a paint event having set this first.
        /// </summary>
        SKPaintSurfaceEventArgs SurfaceEventArgs;

        public int ProgressText
        {
            get => (int)GetValue(ProgressTextProperty);
            set => SetValue(ProgressTextProperty, value);
        }
        /// <summary>
        /// Margin taken off the radius to leave room for the stroke and the end marker; a 400x300
        /// surface gives min(200, 150) - 50 = 100.
        /// </summary>
        float explodeOffset = 50;
        /// <summary>
        /// In Skia, 0 degrees points to 3 o'clock and angles grow clockwise, so -90 starts the arc
        /// at 12 o'clock.
        /// </summary>
        float startAngle = -90;
        public double ArcSweepAngle
        {
            get => (double)GetValue(ArcSweepAngleProperty);
            // The property's change callback requests the repaint, for a set here or through a
            // binding alike.
            set => SetValue(ArcSweepAngleProperty, value);
        }

        public SKStrokeCap GaugeStrokeCap
        {
            get => (SKStrokeCap)GetValue(GaugeStrokeCapProperty);
            set => SetValue(GaugeStrokeCapProperty, value);
        }

        public double TotalProgressValue
        {
            get => (double)GetValue(TotalProgressValueProperty);
            set => SetValue(TotalProgressValueProperty, value);
        }
        public double CompletedProgressValue
        {
            get => (double)GetValue(CompletedProgressValueProperty);
            set => SetValue(CompletedProgressValueProperty, value);
        }
        public Color ArcForeColor
        {
            get => (Color)GetValue(ArcForeColorProperty);
            set => SetValue(ArcForeColorProperty, value);
        }
        public Color ArcBackColor
        {
            get => (Color)GetValue(ArcBackColorProperty);
            set => SetValue(ArcBackColorProperty, value);
        }
        public float ArcStrokeWidth
        {
            get => (float)GetValue(ArcStrokeWidthProperty);
            set => SetValue(ArcStrokeWidthProperty, value);
        }

        public static BindableProperty ProgressTextProperty = BindableProperty.Create(nameof(ProgressText),
           typeof(int),
           typeof(CircularStroke),
           defaultValue: null,
           BindingMode.OneWay);

        /// <summary>
        /// This is the one property whose change callback invalidates the canvas surface, which
        /// raises a new paint event and redraws the gauge.
        /// </summary>
        public static BindableProperty ArcSweepAngleProperty = BindableProperty.Create(nameof(ArcSweepAngle),
           typeof(double),
           typeof(CircularStroke),
            defaultValue: null,
            BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CircularStroke)bindable).canvas.InvalidateSurface());

        public static BindableProperty GaugeStrokeCapProperty = BindableProperty.Create(nameof(GaugeStrokeCap),
           typeof(SKStrokeCap),
           typeof(CircularStroke),
            defaultValue: SKStrokeCap.Square,
            BindingMode.TwoWay);

        static BindableProperty TotalProgressValueProperty = BindableProperty.Create(nameof(TotalProgressValue),
           typeof(double),
           typeof(CircularStroke),
           defaultValue: null,
           BindingMode.TwoWay);

        static BindableProperty CompletedProgressValueProperty = BindableProperty.Create(nameof(CompletedProgressValue),
           typeof(double),
           typeof(CircularStroke),
           defaultValue: null,
           BindingMode.TwoWay);

        static BindableProperty ArcForeColorProperty = BindableProperty.Create(nameof(ArcForeColor),
           typeof(Color),
           typeof(CircularStroke),
           defaultValue: Color.Transparent,
           BindingMode.TwoWay);

        static BindableProperty ArcBackColorProperty = BindableProperty.Create(nameof(ArcBackColor),
            typeof(Color),
            typeof(CircularStroke),
            defaultValue: Color.Transparent,
            BindingMode.TwoWay);

        static BindableProperty ArcStrokeWidthProperty = BindableProperty.Create(nameof(ArcStrokeWidth),
            typeof(float),
            typeof(CircularStroke),
            defaultValue: 10f,
            BindingMode.TwoWay);

        public CircularStroke()
        {
            InitializeComponent();
            // Points XAML bindings at the control itself so its markup can bind to these
            // properties.
            BindingContext = this;
        }

        public void InitMe()
        {
            try
            {
                int width = SurfaceEventArgs.Info.Width;
                int height = SurfaceEventArgs.Info.Height;

                SKCanvas canvas = SurfaceEventArgs.Surface.Canvas;

                SKImageInfo info = SurfaceEventArgs.Info;

                SKPoint p = new SKPoint(0, 0);

                // The halves use integer division before the offset is taken away, so odd sizes
                // round down; a 301x201 surface gives min(150, 100) - 50 = 50.
                float radius = (Math.Min(info.Width / 2, info.Height / 2)) - explodeOffset;
                SKPoint center = new SKPoint(info.Width / 2, info.Height / 2);
                SKRect rect = new SKRect(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);

                // Wipes the previous frame so a shorter arc leaves no trace of a longer one.
                canvas.Clear();

                var backgroundPaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = ArcBackColor.ToSKColor(),
                    StrokeWidth = ArcStrokeWidth
                };
                canvas.DrawCircle(width / 2, height / 2, radius, backgroundPaint);

                var _whiteOpacityPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = SKColors.Transparent
                };

                canvas.DrawCircle(width / 2, height / 2, radius, _whiteOpacityPaint);

                var progressPaint = new SKPaint
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.Stroke,
                    Color = (ArcForeColor).ToSKColor(),
                    StrokeWidth = ArcStrokeWidth,
                    StrokeCap = GaugeStrokeCap
                };

                using (var path = new SKPath())
                {
                    // A sweep of 90 runs clockwise from 12 o'clock to 3 o'clock; negative values
                    // run counter-clockwise.
                    path.AddArc(rect, startAngle, (float)ArcSweepAngle);
                    canvas.DrawPath(path, progressPaint);
                    // The path can hold no points, and then p stays at (0, 0), which the marker
                    // check below treats as no end point.
                    if (path.PointCount > 0)
                    {
                        // The path's last point is the arc's far end, where the marker is placed.
                        p = path.GetPoint(path.PointCount - 1);
                    }
                }

                var borderPaint = new SKPaint

                {
                    Color = Color.FromHex("#176ba6").ToSKColor(),
                    Style = SKPaintStyle.StrokeAndFill
                };

                var centerPaint = new SKPaint
                {
                    Color = Color.FromHex("#ffffff").ToSKColor(),
                    Style = SKPaintStyle.StrokeAndFill
                };

                float borderFill = 0;
                float centerFill = 0;

                // Marker sizes depend on the platform; on any other platform both stay 0 and the
                // marker circles have no radius.
                if (Device.RuntimePlatform == Device.Android)
                {
                    borderFill = 50;
                    centerFill = 10;
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    borderFill = 40;
                    centerFill = 5;
                }

                // The marker is drawn only when both coordinates are nonzero, so an end point
                // lying on either axis is also skipped.
                if (p.X != 0 && p.Y != 0)
                {
                    // The blue circle goes first and the smaller white one over it, giving a ring;
                    // swapping the order would hide the white centre.
                    canvas.DrawCircle(p, borderFill, borderPaint);
                    canvas.DrawCircle(p, centerFill, centerPaint);
                }
            }
            catch (Exception exp)
            {
                // The exception is logged and not rethrown, so a drawing error doesn't escape the
                // paint handler.
                ConsoleManager.WriteLine($"{exp}");
            }
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            // Stored before InitMe runs because InitMe reads only this field, not its own
            // arguments.
            SurfaceEventArgs = args;
            InitMe();
        }
    }
}
