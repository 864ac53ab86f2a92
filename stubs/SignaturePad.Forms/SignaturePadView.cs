// Stand-in for SignaturePad.Forms.SignaturePadView and SignatureImageFormat: there is no finger, so
// strokes come in through AddStroke (the phone's sign command, tests) or by setting Points; the
// view keeps them, raises StrokeCompleted and Cleared, and GetImageStreamAsync draws them with
// SkiaSharp. Points are all strokes' points one after another, so a stroke set through Points
// comes back as one stroke.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png,
        Jpeg
    }

    /// <summary>
    /// Signature pad; strokes are drawn only while the view is enabled.
    /// </summary>
    public class SignaturePadView : View
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        private readonly List<Point[]> strokes = new List<Point[]>();

        public event EventHandler StrokeCompleted;

        public event EventHandler Cleared;

        /// <summary>
        /// Raised once the pad has been laid out at a new size (the real pad is a Grid).
        /// </summary>
        public event EventHandler LayoutChanged;

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth { get; set; } = 2f;

        public Color SignatureLineColor { get; set; }

        public string PromptText { get; set; }

        public string CaptionText { get; set; }

        public string ClearText { get; set; }

        public IEnumerable<Point> Points
        {
            get => strokes.SelectMany(s => s).ToArray();
            set
            {
                strokes.Clear();
                if (value != null && value.Any())
                {
                    strokes.Add(value.ToArray());
                }
            }
        }

        /// <summary>
        /// Draws one stroke, as a finger would; false (and nothing drawn) while disabled.
        /// </summary>
        public bool AddStroke(IEnumerable<Point> stroke)
        {
            var points = stroke?.ToArray() ?? new Point[0];
            if (!IsEnabled || points.Length == 0)
            {
                return false;
            }

            strokes.Add(points);
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public void Clear()
        {
            strokes.Clear();
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The strokes on the pad's background (white for JPEG when none is set), cropped to the
        /// strokes or at the view's size; null when nothing is drawn. The image keeps the pad's
        /// scale, so keepAspectRatio changes nothing.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            var all = Points.ToArray();
            if (all.Length == 0)
            {
                return Task.FromResult<Stream>(null);
            }

            var pad = StrokeWidth;
            var bounds = shouldCrop
                ? new SKRect((float)all.Min(p => p.X) - pad, (float)all.Min(p => p.Y) - pad, (float)all.Max(p => p.X) + pad, (float)all.Max(p => p.Y) + pad)
                : new SKRect(0, 0, Width > 0 ? (float)Width : (float)all.Max(p => p.X) + pad, Height > 0 ? (float)Height : (float)all.Max(p => p.Y) + pad);
            var info = new SKImageInfo(Math.Max(1, (int)Math.Ceiling(bounds.Width)), Math.Max(1, (int)Math.Ceiling(bounds.Height)));

            using (var surface = SKSurface.Create(info))
            using (var paint = new SKPaint { Color = ToSKColor(StrokeColor, SKColors.Black), StrokeWidth = StrokeWidth, Style = SKPaintStyle.Stroke, StrokeCap = SKStrokeCap.Round, StrokeJoin = SKStrokeJoin.Round, IsAntialias = true })
            {
                var canvas = surface.Canvas;
                canvas.Clear(ToSKColor(BackgroundColor, format == SignatureImageFormat.Jpeg ? SKColors.White : SKColors.Transparent));
                canvas.Translate(-bounds.Left, -bounds.Top);
                foreach (var stroke in strokes)
                {
                    using (var path = new SKPath())
                    {
                        // Each stroke starts with a line to its own first point, so a lone point
                        // shows as a dot.
                        path.MoveTo((float)stroke[0].X, (float)stroke[0].Y);
                        foreach (var point in stroke)
                        {
                            path.LineTo((float)point.X, (float)point.Y);
                        }

                        canvas.DrawPath(path, paint);
                    }
                }

                using (var image = surface.Snapshot())
                using (var data = image.Encode(format == SignatureImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 100))
                {
                    return Task.FromResult<Stream>(new MemoryStream(data.ToArray()));
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        private static SKColor ToSKColor(Color color, SKColor fallback)
        {
            return color == Color.Default ? fallback : new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
