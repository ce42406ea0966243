/*
 * Draws a circular progress gauge on a SkiaSharp canvas and shows text, an image and a footer
 * label around it. On each paint it draws a full background ring, then a foreground arc that
 * starts at the top and sweeps ArcSweepAngle degrees, then places a base64-decoded indicator
 * bitmap near the arc's end, resized per platform and rotated by the same angle. Bindable
 * properties supply colours, stroke, cap, direction and the sweep; only the ArcSweepAngle setter
 * requests a repaint, so other visual changes show on the next repaint. The inner text, image and
 * footer setters copy their values straight into named XAML elements, and these side effects run
 * only when the CLR property is assigned, because a binding writes through SetValue.
 */
using System;

using SkiaSharp.Views.Forms;
using SkiaSharp;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TachoGraphApp.Enum;

namespace TachoGraphApp.GraphUserControls
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadialArc : ContentView
    {
        public RadialArc()
        {
            InitializeComponent();
        }

        #region Delegate,Event

        /// <summary>
        /// Paint handler for the canvas view: rebuilds the whole frame from the current property
        /// values each time the surface is invalidated.
        /// </summary>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                // No event data means there is nothing to draw on, so the frame is skipped.
                if (args == null)
                    return;

                var canvas = args.Surface.Canvas;
                int width = args.Info.Width;
                int height = args.Info.Height;

                var info = args.Info;
                // Integer division puts the centre on a whole pixel: a 301 x 200 surface gives
                // (150, 100).
                var center = new SKPoint(info.Width / 2, info.Height / 2);
                var strokeWidth = ArcStrokeWidth / 2.0f;
                // The stroke is centred on the path, so half its width is taken off the radius to
                // keep the ring inside the surface: 300 x 200 with stroke 10 gives min(150, 100) -
                // 5 = 95, and the stroke's outer edge sits at 100.
                float radius = Math.Min(info.Width / 2, info.Height / 2) - strokeWidth;
                var rect = new SKRect(
                    center.X - radius,
                    center.Y - radius,
                    center.X + radius,
                    center.Y + radius);

                // Clearing first removes the previous frame, since each paint redraws everything.
                canvas.Clear();

                // Skia measures 0 degrees at 3 o'clock and positive angles clockwise, so -90
                // starts the arc at 12 o'clock.
                var startAngle = -90;
                using (SKPath path = new SKPath())
                using (SKPaint paint = new SKPaint())
                {
                    paint.Style = SKPaintStyle.Stroke;

                    //CanvasBorder
                    paint.Color = ArcBackColor.ToSKColor();
                    paint.StrokeWidth = ArcStrokeWidth;
                    canvas.DrawCircle(width / 2, height / 2, radius, paint);

                    paint.Style = SKPaintStyle.Fill;
                    paint.Color = SKColors.Transparent;
                    canvas.DrawCircle(width / 2, height / 2, radius, paint);

                    // Antialiasing is switched on only here, so it applies to the foreground arc
                    // and not to the background ring drawn above.
                    paint.IsAntialias = true;
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = ArcForeColor.ToSKColor();
                    paint.StrokeWidth = ArcStrokeWidth;
                    // The cap comes from GaugeStrokeCap; a Round or Square cap reaches half a
                    // stroke width past each end of the arc.
                    paint.StrokeCap = GaugeStrokeCap;

                    // A positive sweep runs clockwise from the top: 90 ends at 3 o'clock, 180 at 6
                    // o'clock.
                    path.AddArc(rect, startAngle, (float)ArcSweepAngle);
                    canvas.DrawPath(path, paint);
                }

                //Indicator
                SKPoint indicatorPoint;
                SKPaint matrixPaint = new SKPaint
                {
                    Color = Xamarin.Forms.Color.Red.ToSKColor(),
                    Style = SKPaintStyle.StrokeAndFill,
                };

                // The indicator image is chosen anew on every paint and written back into the
                // bindable property, so any value set from outside is replaced here; an empty
                // result means no indicator is drawn this frame.
                IndicatorImageBase64String = GetImage(ArcSweepAngle);
                // Offset of two thirds of the stroke width: stroke 10 gives about 6.67 px.
                float indicatorPointCor = (float)(ArcStrokeWidth / 1.5);
                // Same size circle as the arc, moved up and left by the offset on both axes, so
                // the end point found below lies that far up and left of the true arc end.
                var indicatorPath = new SKRect(center.X - indicatorPointCor - radius, center.Y - indicatorPointCor - radius, center.X - indicatorPointCor + radius, center.Y - indicatorPointCor + radius);
                var indicatorPt = new SKPath();
                // Both branches end at the same angle: for sweep 90 clockwise goes -90 + 90 = 0,
                // anticlockwise goes -90 + (-360 + 90) = -360, which is also 3 o'clock. Only the
                // arc's path differs; the end point used below is the same.
                if (RadialArcDirection == RadialArcArrowDirection.Clockwise)
                {
                    indicatorPt.AddArc(indicatorPath, startAngle, (float)ArcSweepAngle);

                }
                else
                {
                    indicatorPt.AddArc(indicatorPath, startAngle, -360 + (float)ArcSweepAngle);
                }
                // LastPoint is the end of the arc just added, which becomes the top-left corner of
                // the indicator bitmap.
                indicatorPoint = indicatorPt.LastPoint;
                indicatorPt.Dispose();
                if (!String.IsNullOrEmpty(IndicatorImageBase64String))
                {
                    // Text that is not valid base64 throws here; the outer catch then ends the
                    // frame with only the rings drawn.
                    var imageBytes = System.Convert.FromBase64String(IndicatorImageBase64String);
                    if (imageBytes != null)
                    {

                        // Decode returns null for bytes it cannot read as an image, which the next
                        // check skips.
                        SKBitmap res = SKBitmap.Decode(imageBytes);
                        // Android enlarges the bitmap by 13 px on each axis and other platforms
                        // shrink it by 5 px.
                        var reduceVal = Device.RuntimePlatform == Device.Android ? 13 : -5;
                        if (res != null)
                        {
                            // A 40 x 40 source becomes 53 x 53 on Android and 35 x 35 elsewhere.
                            var imageInfo = new SKImageInfo(res.Width + reduceVal, res.Height + reduceVal);
                            res = res.Resize(imageInfo, SKFilterQuality.High);
                            // The indicator is turned by the sweep angle so it follows the arc's
                            // end as it moves round.
                            res = Rotate(res, ArcSweepAngle);
                            canvas.DrawBitmap(res, indicatorPoint, matrixPaint);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

       
        /// <summary>
        /// Returns a new bitmap holding the source rotated by angle degrees, sized to the bounding
        /// box of the turned image so no corner is cut off.
        /// </summary>
        public static SKBitmap Rotate(SKBitmap bitmap, double angle)
        {
            double radians = Math.PI * angle / 180;
            float sine = (float)Math.Abs(Math.Sin(radians));
            float cosine = (float)Math.Abs(Math.Cos(radians));
            int originalWidth = bitmap.Width;
            int originalHeight = bitmap.Height;
            // Bounding box of the rotated rectangle: a 40 x 20 bitmap at 30 degrees gives 0.866 *
            // 40 + 0.5 * 20 = 44.6, truncated to 44 wide, and 0.866 * 20 + 0.5 * 40 = 37.3,
            // truncated to 37 high.
            int rotatedWidth = (int)(cosine * originalWidth + sine * originalHeight);
            int rotatedHeight = (int)(cosine * originalHeight + sine * originalWidth);

            var rotatedBitmap = new SKBitmap(rotatedWidth, rotatedHeight);

            using (var surface = new SKCanvas(rotatedBitmap))
            {
                // These three steps run in reverse on each point: the source is shifted so its
                // centre is at the origin, rotated about it, then moved to the new bitmap's
                // centre, so both centres line up.
                surface.Translate(rotatedWidth / 2, rotatedHeight / 2);
                surface.RotateDegrees((float)angle);
                surface.Translate(-originalWidth / 2, -originalHeight / 2);
                // The new bitmap is cleared before the source is drawn so areas outside the turned
                // image stay empty.
                surface.Clear();
                surface.DrawBitmap(bitmap, new SKPoint());

                surface.Save();
                surface.Restore();
            }
            return rotatedBitmap;
        }
        /// <summary>
        /// Decodes a base64 image and draws it into a bitmap with width and height swapped, turned
        /// by a fixed 260 degrees about the top-right corner.
        /// </summary>
        public static SKBitmap RotateEx(string imgBase64, float degree)
        {
            // The decoded source is disposed when the using block ends; the returned bitmap is
            // separate and stays valid.
            using (SKBitmap bitmap = SKBitmap.Decode(System.Convert.FromBase64String(imgBase64)))
            {
                SKBitmap imgRotated = new SKBitmap(bitmap.Height, bitmap.Width);
                using (SKCanvas surface = new SKCanvas(imgRotated))
                {
                    // The origin moves to the top-right corner of the swapped bitmap before the
                    // turn.
                    surface.Translate(imgRotated.Width, 0);
                    surface.RotateDegrees(260);
                    surface.DrawBitmap(bitmap, 0, 0);

                    surface.Save();
                    surface.Restore();
                }
                return imgRotated;
            }
        }
        /// <summary>
        /// Returns a fixed indicator per direction: Angle01 from the clockwise set, Angle12 from
        /// the anticlockwise set.
        /// </summary>
        string GetImageTest()
        {
            if (RadialArcDirection == RadialArcArrowDirection.Clockwise)
            {
                return RadialArcClockwiseIndicators.Angle01;
            }
            else
            {
                return RadialArcAntiClockwiseIndicators.Angle12;
            }
        }
        /// <summary>
        /// Chooses the indicator image for a sweep angle: from 10 to 350 inclusive it picks by
        /// direction, outside that range (including negative values and the default
        /// double.MinValue) it returns an empty string, which suppresses the indicator in the paint
        /// handler.
        /// </summary>
        string GetImage(double angle)
        {
            if (angle >= 10 && angle <= 350)
            {
                if (RadialArcDirection == RadialArcArrowDirection.Clockwise)
                {
                    return GetClockwiseImage(angle);
                }
                else
                {
                    return GetAntiClockwiseImage(angle);
                }
            }
            else
            {
                return String.Empty;
            }
        }
        /// <summary>
        /// Returns the clockwise Angle01 image for every angle passed in.
        /// </summary>
        string GetClockwiseImage(double angle)
        {
            return RadialArcClockwiseIndicators.Angle01;
        }
        /// <summary>
        /// Returns the anticlockwise Angle01 image for every angle passed in.
        /// </summary>
        string GetAntiClockwiseImage(double angle)
        {
            return RadialArcAntiClockwiseIndicators.Angle01;
        }
        /// <summary>
        /// Maps a sweep angle in degrees to a value in radians through 36 bands of ten degrees,
        /// each with its own offset before the result is scaled by pi / 360.
        /// </summary>
        double GetAngleBySweepValue(double sweepAngle)
        {
            // double.MinValue is returned for any input that falls in no band, such as negatives,
            // values above 360, or fractions between bands like 10.5.
            double angle = double.MinValue;
            try
            {
                if ((sweepAngle >= 0) && (sweepAngle <= 10))
                {
                    angle = Math.PI * (sweepAngle - 180) / 360;
                }
                else if ((sweepAngle >= 11) && (sweepAngle <= 20))
                {
                    angle = Math.PI * (sweepAngle - 177) / 360;
                }
                else if ((sweepAngle >= 21) && (sweepAngle <= 30))
                {
                    angle = Math.PI * (sweepAngle - 170) / 360;
                }
                else if ((sweepAngle >= 31) && (sweepAngle <= 40))
                {
                    angle = Math.PI * (sweepAngle - 167) / 360;
                }
                else if ((sweepAngle >= 41) && (sweepAngle <= 50))
                {
                    // Example: a sweep of 45 gives pi * (45 - 160) / 360, about -1.004.
                    angle = Math.PI * (sweepAngle - 160) / 360;
                }
                else if ((sweepAngle >= 51) && (sweepAngle <= 60))
                {
                    angle = Math.PI * (sweepAngle - 150) / 360;
                }
                else if ((sweepAngle >= 61) && (sweepAngle <= 70))
                {
                    angle = Math.PI * (sweepAngle - 140) / 360;
                }
                else if ((sweepAngle >= 71) && (sweepAngle <= 80))
                {
                    angle = Math.PI * (sweepAngle - 115) / 360;
                }
                else if ((sweepAngle >= 81) && (sweepAngle <= 90))
                {
                    angle = Math.PI * (sweepAngle - 105) / 360;
                }
                else if ((sweepAngle >= 91) && (sweepAngle <= 100))
                {
                    // This band subtracts the sweep from itself, so every value from 91 to 100
                    // yields 0.
                    angle = Math.PI * (sweepAngle - sweepAngle) / 360;
                }
                else if ((sweepAngle >= 101) && (sweepAngle <= 110))
                {
                    angle = Math.PI * (sweepAngle - 80) / 360;
                }
                else if ((sweepAngle >= 111) && (sweepAngle <= 120))
                {
                    angle = Math.PI * (sweepAngle - 70) / 360;
                }
                else if ((sweepAngle >= 121) && (sweepAngle <= 130))
                {
                    angle = Math.PI * (sweepAngle - 60) / 360;
                }
                else if ((sweepAngle >= 131) && (sweepAngle <= 140))
                {
                    angle = Math.PI * (sweepAngle - 50) / 360;
                }
                else if ((sweepAngle >= 141) && (sweepAngle <= 150))
                {
                    angle = Math.PI * (sweepAngle - 40) / 360;
                }
                else if ((sweepAngle >= 151) && (sweepAngle <= 160))
                {
                    angle = Math.PI * (sweepAngle - 30) / 360;
                }
                else if ((sweepAngle >= 161) && (sweepAngle <= 170))
                {
                    angle = Math.PI * (sweepAngle - 20) / 360;
                }
                else if ((sweepAngle >= 171) && (sweepAngle <= 180))
                {
                    angle = Math.PI * (sweepAngle - 10) / 360;
                }
                else if ((sweepAngle >= 181) && (sweepAngle <= 190))
                {
                    // Example: a sweep of 185 gives pi * 185 / 360, about 1.614.
                    angle = Math.PI * (sweepAngle - 0) / 360;
                }
                else if ((sweepAngle >= 191) && (sweepAngle <= 200))
                {
                    angle = Math.PI * (sweepAngle + 10) / 360;
                }
                else if ((sweepAngle >= 201) && (sweepAngle <= 210))
                {
                    angle = Math.PI * (sweepAngle + 20) / 360;
                }
                else if ((sweepAngle >= 211) && (sweepAngle <= 220))
                {
                    angle = Math.PI * (sweepAngle + 30) / 360;
                }
                else if ((sweepAngle >= 221) && (sweepAngle <= 230))
                {
                    angle = Math.PI * (sweepAngle + 40) / 360;
                }
                else if ((sweepAngle >= 231) && (sweepAngle <= 240))
                {
                    angle = Math.PI * (sweepAngle + 50) / 360;
                }
                else if ((sweepAngle >= 241) && (sweepAngle <= 250))
                {
                    angle = Math.PI * (sweepAngle + 60) / 360;
                }
                else if ((sweepAngle >= 251) && (sweepAngle <= 260))
                {
                    angle = Math.PI * (sweepAngle + 70) / 360;
                }
                else if ((sweepAngle >= 261) && (sweepAngle <= 270))
                {
                    angle = Math.PI * (sweepAngle + 80) / 360;
                }
                else if ((sweepAngle >= 271) && (sweepAngle <= 280))
                {
                    angle = Math.PI * (sweepAngle + 90) / 360;
                }
                else if ((sweepAngle >= 281) && (sweepAngle <= 290))
                {
                    angle = Math.PI * (sweepAngle + 100) / 360;
                }
                else if ((sweepAngle >= 291) && (sweepAngle <= 300))
                {
                    angle = Math.PI * (sweepAngle + 110) / 360;
                }
                else if ((sweepAngle >= 301) && (sweepAngle <= 310))
                {
                    angle = Math.PI * (sweepAngle + 117) / 360;
                }
                else if ((sweepAngle >= 311) && (sweepAngle <= 320))
                {
                    angle = Math.PI * (sweepAngle + 127) / 360;
                }
                else if ((sweepAngle >= 321) && (sweepAngle <= 330))
                {
                    angle = Math.PI * (sweepAngle + 137) / 360;
                }
                else if ((sweepAngle >= 331) && (sweepAngle <= 340))
                {
                    angle = Math.PI * (sweepAngle + 147) / 360;
                }
                else if ((sweepAngle >= 341) && (sweepAngle <= 350))
                {
                    angle = Math.PI * (sweepAngle + 160) / 360;
                }
                else if ((sweepAngle >= 351) && (sweepAngle <= 360))
                {
                    // Example: a sweep of 360 gives pi * 530 / 360, about 4.625.
                    angle = Math.PI * (sweepAngle + 170) / 360;
                }
            }
            catch (Exception ex)
            {

            }

            return angle;
        }

        #region "Properties"

        /// <summary>
        /// Direction of the indicator; defaults to Clockwise and decides both which image set
        /// GetImage uses and which way the indicator's arc is traced.
        /// </summary>
        static readonly BindableProperty RadialArcDirectionProperty = BindableProperty.Create(
                   propertyName: "RadialArcDirection",
                   returnType: typeof(RadialArcArrowDirection),
                   declaringType: typeof(RadialArc),
                   defaultValue: RadialArcArrowDirection.Clockwise,
                   defaultBindingMode: BindingMode.OneWay);
        public RadialArcArrowDirection RadialArcDirection
        {
            get { return (RadialArcArrowDirection)GetValue(RadialArcDirectionProperty); }
            set { SetValue(RadialArcDirectionProperty, value); }
        }

        //SWEEP ANGLE
        static readonly BindableProperty ArcSweepAngleProperty = BindableProperty.Create(
                   propertyName: "ArcSweepAngle",
                   returnType: typeof(double),
                   declaringType: typeof(RadialArc),
                   defaultValue: double.MinValue,
                   defaultBindingMode: BindingMode.OneWay);
        public double ArcSweepAngle
        {
            get { return (double)GetValue(ArcSweepAngleProperty); }
            // Assigning through this setter requests a repaint, so the arc and indicator are
            // redrawn with the new sweep.
            set { SetValue(ArcSweepAngleProperty, value); canvas.InvalidateSurface(); }
        }

        /// <summary>
        /// Defaults to double.MinValue; the setter stores the value without requesting a repaint.
        /// </summary>
        static readonly BindableProperty ArcIndicatorAngleProperty = BindableProperty.Create(
                   propertyName: "ArcIndicatorAngle",
                   returnType: typeof(double),
                   declaringType: typeof(RadialArc),
                   defaultValue: double.MinValue,
                   defaultBindingMode: BindingMode.OneWay);
        public double ArcIndicatorAngle
        {
            get { return (double)GetValue(ArcIndicatorAngleProperty); }
            set { SetValue(ArcIndicatorAngleProperty, value); }
        }

        //STYLE
        static readonly BindableProperty GaugeStrokeCapProperty = BindableProperty.Create(
                   propertyName: "GaugeStrokeCap",
                   returnType: typeof(SKStrokeCap),
                   declaringType: typeof(RadialArc),
                   defaultValue: SKStrokeCap.Square,
                   defaultBindingMode: BindingMode.OneWay);
        public SKStrokeCap GaugeStrokeCap
        {
            get { return (SKStrokeCap)GetValue(GaugeStrokeCapProperty); }
            set { SetValue(GaugeStrokeCapProperty, value); }
        }
        /// <summary>
        /// Colour of the foreground arc; the default Transparent shows no arc until a colour is
        /// set.
        /// </summary>
        static readonly BindableProperty ArcForeColorProperty = BindableProperty.Create(
           propertyName: "ArcForeColor",
           returnType: typeof(Color),
           declaringType: typeof(RadialArc),
           defaultValue: Color.Transparent,
           defaultBindingMode: BindingMode.OneWay);
        public Color ArcForeColor
        {
            get { return (Color)GetValue(ArcForeColorProperty); }
            set { SetValue(ArcForeColorProperty, value); }
        }
        /// <summary>
        /// Colour of the full background ring; also Transparent by default.
        /// </summary>
        static readonly BindableProperty ArcBackColorProperty = BindableProperty.Create(
          propertyName: "ArcBackColor",
          returnType: typeof(Color),
          declaringType: typeof(RadialArc),
          defaultValue: Color.Transparent,
          defaultBindingMode: BindingMode.OneWay);
        public Color ArcBackColor
        {
            get { return (Color)GetValue(ArcBackColorProperty); }
            set { SetValue(ArcBackColorProperty, value); }
        }
        /// <summary>
        /// Stroke width in pixels, default 10; it sets the width of both rings, the inset of the
        /// radius and the offset of the indicator position.
        /// </summary>
        static readonly BindableProperty ArcStrokeWidthProperty = BindableProperty.Create(
          propertyName: "ArcStrokeWidth",
          returnType: typeof(float),
          declaringType: typeof(RadialArc),
          defaultValue: 10f,
          defaultBindingMode: BindingMode.OneWay);
        public float ArcStrokeWidth
        {
            get { return (float)GetValue(ArcStrokeWidthProperty); }
            set { SetValue(ArcStrokeWidthProperty, value); }
        }
        //INDICATOR SOURCE
        static readonly BindableProperty IndicatorImageBase64StringProperty = BindableProperty.Create(
                   propertyName: "IndicatorImageBase64String",
                   returnType: typeof(string),
                   declaringType: typeof(RadialArc),
                   defaultValue: string.Empty,
                   defaultBindingMode: BindingMode.OneWay);
        public string IndicatorImageBase64String
        {
            get { return (string)GetValue(IndicatorImageBase64StringProperty); }
            set { SetValue(IndicatorImageBase64StringProperty, value); }
        }


        /// <summary>
        /// Image shown inside the gauge, given as a string.
        /// </summary>
        static readonly BindableProperty InnerImageSourceProperty = BindableProperty.Create(
        propertyName: "InnerImageSource",
        returnType: typeof(string),
        declaringType: typeof(RadialArc),
        defaultValue: string.Empty,
        defaultBindingMode: BindingMode.TwoWay);
        public string InnerImageSource
        {
            get { return (string)GetValue(InnerImageSourceProperty); }
            set
            {
                SetValue(InnerImageSourceProperty, value);
                // Null or empty values are stored but leave the previous image on screen.
                if (!String.IsNullOrEmpty(value))
                {
                    // The string converts to an ImageSource through Xamarin.Forms' implicit
                    // conversion, which treats an absolute URI as a remote image and anything else
                    // as a file.
                    imgActivity.Source = (ImageSource)value;
                }
            }
        }
        static readonly BindableProperty InnerTextProperty = BindableProperty.Create(
        propertyName: "InnerText",
        returnType: typeof(string),
        declaringType: typeof(RadialArc),
        defaultValue: string.Empty,
        defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// Text shown inside the gauge.
        /// </summary>
        public string InnerText
        {
            get { return (string)GetValue(InnerTextProperty); }
            set
            {
                SetValue(InnerTextProperty, value);
                // Null or empty values are stored but the label keeps its previous text, so this
                // setter cannot clear it.
                if (!String.IsNullOrEmpty(value))
                {
                    txtTime.Text = value;
                }
            }
        }
        static readonly BindableProperty InnerTextColorProperty = BindableProperty.Create(
        propertyName: "InnerTextColor",
        returnType: typeof(Color),
        declaringType: typeof(RadialArc),
        defaultValue: Color.Black,
        defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// Colour of the inner text, Black by default; every assignment is copied to the label,
        /// with no empty check.
        /// </summary>
        public Color InnerTextColor
        {
            get { return (Color)GetValue(InnerTextColorProperty); }
            set
            {
                SetValue(InnerTextColorProperty, value);
                txtTime.TextColor = value;
            }
        }
        static readonly BindableProperty FooterTextProperty = BindableProperty.Create(
                   propertyName: "FooterText",
                   returnType: typeof(string),
                   declaringType: typeof(RadialArc),
                   defaultValue: string.Empty,
                   defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// Text for the footer label below the gauge.
        /// </summary>
        public string FooterText
        {
            get { return (string)GetValue(FooterTextProperty); }
            set
            {
                SetValue(FooterTextProperty, value);
                // As with InnerText, null or empty values leave the label's current text in place.
                if (!String.IsNullOrEmpty(value))
                {
                    lblTitle.Text = value;
                }
            }
        }

        #endregion
    }
}
