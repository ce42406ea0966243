// Stand-in for the SkiaSharp.Views.Forms package (not served here): InvalidateSurface raises
// PaintSurface on a real SkiaSharp raster surface of the view's size.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public SKCanvasView()
        {
            SizeChanged += (s, e) => InvalidateSurface();
        }

        /// <summary>Draws the view again: a surface of its size (one pixel a unit) is handed to PaintSurface.</summary>
        public void InvalidateSurface()
        {
            int width = (int)Math.Round(Width > 0 ? Width : WidthRequest);
            int height = (int)Math.Round(Height > 0 ? Height : HeightRequest);
            if (width <= 0 || height <= 0 || PaintSurface == null) return;
            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (var surface = SKSurface.Create(info))
            {
                if (surface == null) return;
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);
    }
}

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// Conversions between Xamarin.Forms and SkiaSharp colours (channels of 0..1 and 0..255).
    /// </summary>
    public static class Extensions
    {
        public static SKColor ToSKColor(this Xamarin.Forms.Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));

        public static Xamarin.Forms.Color ToFormsColor(this SKColor color) =>
            Xamarin.Forms.Color.FromRgba(color.Red, color.Green, color.Blue, color.Alpha);
    }
}
