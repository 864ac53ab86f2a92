using System;
using System.IO;
using System.Threading.Tasks;
using DorraNor.Services;
using Plugin.Media.Abstractions;
using SkiaSharp;

namespace DorraNor.Droid.Services
{
    /// <summary>
    /// Rewrites a photo file upright (by its EXIF orientation) and at the size the options ask for,
    /// in the format its extension names.
    /// </summary>
    public class ImageResizerService : IImageResizerService
    {
        public Task FixOrientationAndResizeAsync(string filePath, StoreCameraMediaOptions options)
        {
            return Task.Run(() => FixOrientationAndResize(filePath, options.PhotoSize));
        }

        public Task FixOrientationAndResizeAsync(string filePath, PickMediaOptions options)
        {
            return Task.Run(() => FixOrientationAndResize(filePath, options.PhotoSize));
        }

        private static void FixOrientationAndResize(string filePath, PhotoSize photoSize)
        {
            SKBitmap upright;

            using (var codec = SKCodec.Create(filePath) ?? throw new InvalidOperationException("The photo is not an image."))
            using (var bitmap = SKBitmap.Decode(codec))
            {
                var origin = codec.EncodedOrigin;
                // Origins from LeftTop on turn the picture by a quarter, so width and height swap.
                var turned = origin >= SKEncodedOrigin.LeftTop;
                var width = turned ? bitmap.Height : bitmap.Width;
                var height = turned ? bitmap.Width : bitmap.Height;

                upright = new SKBitmap(width, height);
                using (var canvas = new SKCanvas(upright))
                {
                    canvas.SetMatrix(GetOrientationMatrix(origin, width, height));
                    canvas.DrawBitmap(bitmap, 0, 0);
                }
            }

            using (upright)
            {
                // Small is a quarter of the full size, as the media plugin takes it.
                var scale = photoSize == PhotoSize.Small ? 0.25 : 1;
                var info = new SKImageInfo(Math.Max(1, (int)(upright.Width * scale)), Math.Max(1, (int)(upright.Height * scale)));

                using (var resized = upright.Resize(info, SKFilterQuality.Medium))
                using (var image = SKImage.FromBitmap(resized))
                {
                    var png = string.Equals(Path.GetExtension(filePath), ".png", StringComparison.OrdinalIgnoreCase);
                    using (var data = image.Encode(png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 90))
                    {
                        File.WriteAllBytes(filePath, data.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Maps the stored picture onto the upright one of width x height.
        /// </summary>
        private static SKMatrix GetOrientationMatrix(SKEncodedOrigin origin, float width, float height)
        {
            switch (origin)
            {
                case SKEncodedOrigin.TopRight: return new SKMatrix(-1, 0, width, 0, 1, 0, 0, 0, 1);
                case SKEncodedOrigin.BottomRight: return new SKMatrix(-1, 0, width, 0, -1, height, 0, 0, 1);
                case SKEncodedOrigin.BottomLeft: return new SKMatrix(1, 0, 0, 0, -1, height, 0, 0, 1);
                case SKEncodedOrigin.LeftTop: return new SKMatrix(0, 1, 0, 1, 0, 0, 0, 0, 1);
                case SKEncodedOrigin.RightTop: return new SKMatrix(0, -1, width, 1, 0, 0, 0, 0, 1);
                case SKEncodedOrigin.RightBottom: return new SKMatrix(0, -1, width, -1, 0, height, 0, 0, 1);
                case SKEncodedOrigin.LeftBottom: return new SKMatrix(0, 1, 0, -1, 0, height, 0, 0, 1);
                default: return SKMatrix.Identity;
            }
        }
    }
}
