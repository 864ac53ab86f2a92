// Stand-in for Plugin.Media (CrossMedia) and Plugin.Media.Abstractions: the camera and the gallery
// hand out a copy of the picture file found in the folder that setting "StubPictureFolder" names,
// as the Essentials MediaPicker stand-in does, at the size the options ask for.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;
using Xamarin.Essentials;

namespace Plugin.Media
{
    /// <summary>
    /// Entry point of the media plugin.
    /// </summary>
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    /// <summary>
    /// Camera and gallery; null when the folder holds no picture (as when the user cancels).
    /// </summary>
    public class MediaImplementation
    {
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Take(options.PhotoSize));

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) => Task.FromResult(Take(options.PhotoSize));

        /// <summary>
        /// As the plugin does: Small is a quarter of the full width and height, saved again as JPEG
        /// at the options' CompressionQuality (the app leaves it at the plugin's default, 100).
        /// </summary>
        private static MediaFile Take(PhotoSize photoSize)
        {
            var path = StubData.TakePicture();
            if (path != null && photoSize == PhotoSize.Small)
            {
                using (var bitmap = SKBitmap.Decode(path) ?? throw new InvalidOperationException("The picture is not an image."))
                using (var resized = bitmap.Resize(new SKImageInfo(Math.Max(1, bitmap.Width / 4), Math.Max(1, bitmap.Height / 4)), SKFilterQuality.Medium))
                using (var data = resized.Encode(SKEncodedImageFormat.Jpeg, 100))
                {
                    File.WriteAllBytes(path, data.ToArray());
                }
            }
            return path == null ? null : new MediaFile(path);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full,
        Small
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    /// <summary>
    /// A picture file taken or picked.
    /// </summary>
    public class MediaFile : IDisposable
    {
        internal MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }
}
