// Stand-in for the Plugin.Media package (not served here). No camera can be had: TakePhotoAsync
// gives a JPEG file made with SkiaSharp, of the asked size and quality, in the asked folder under
// the pictures folder (LocalApplicationData/Pictures).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public enum CameraDevice { Rear, Front }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public int CustomPhotoSize { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path, string albumPath)
        {
            Path = path;
            AlbumPath = albumPath;
        }

        public string Path { get; }
        public string AlbumPath { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new GeneratedCamera();

        class GeneratedCamera : IMedia
        {
            const int FullWidth = 1600, FullHeight = 1200;

            public Task<bool> Initialize() => Task.FromResult(true);
            /// <summary>
            /// Always true in this stub, where the real plugin reports whether the device has a
            /// camera; Initialize likewise always gives true.
            /// </summary>
            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                // MaxWidthHeight falls to full size here, unlike the real plugin, which scales the
                // photo to a largest side, and DefaultCamera is ignored.
                int percent = options.PhotoSize == PhotoSize.Small ? 25 : options.PhotoSize == PhotoSize.Medium ? 50
                    : options.PhotoSize == PhotoSize.Large ? 75 : options.PhotoSize == PhotoSize.Custom ? options.CustomPhotoSize : 100;
                int width = Math.Max(1, FullWidth * percent / 100), height = Math.Max(1, FullHeight * percent / 100);
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pictures", options.Directory ?? string.Empty);
                System.IO.Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, $"IMG_{DateTime.Now:yyyyMMdd_HHmmss_fff}.jpg");
                using (var bitmap = new SKBitmap(width, height))
                using (var canvas = new SKCanvas(bitmap))
                using (var paint = new SKPaint { Color = SKColors.Black, TextSize = height / 12f, IsAntialias = true })
                {
                    canvas.Clear(SKColors.LightGray);
                    canvas.DrawText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), width / 20f, height / 2f, paint);
                    using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, options.CompressionQuality))
                    using (var file = File.Create(path))
                        data.SaveTo(file);
                }
                Console.WriteLine("[camera] photo " + path);
                // The album path is the same file; the real plugin saves a separate copy to the
                // album when SaveToAlbum is set.
                return Task.FromResult(new MediaFile(path, options.SaveToAlbum ? path : null));
            }
        }
    }
}
