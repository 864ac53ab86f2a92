// Stand-in for SkiaSharp.Views.Forms.SKCanvasView with its PaintSurface and Touch events: there
// is no screen, so InvalidateSurface paints at once into an off-screen SKSurface of the view's
// size (300 x 300 before layout), and SendTouch delivers a touch as the screen would.
using System;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// A view the app draws on with SkiaSharp; one pixel per device-independent unit.
    /// </summary>
    public class SKCanvasView : Xamarin.Forms.View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents { get; set; }

        public void InvalidateSurface()
        {
            var info = new SKImageInfo(Width > 0 ? (int)Width : 300, Height > 0 ? (int)Height : 300);
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        /// <summary>
        /// Raises Touch when touch events are enabled; the phone's and tests' finger.
        /// </summary>
        public void SendTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
            {
                Touch?.Invoke(this, e);
            }
        }
    }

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

    public enum SKTouchAction
    {
        Pressed,
        Moved,
        Released,
        Cancelled
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location, bool inContact)
        {
            Id = id;
            ActionType = type;
            Location = location;
            InContact = inContact;
        }

        public long Id { get; }

        public SKTouchAction ActionType { get; }

        public SKPoint Location { get; }

        public bool InContact { get; }

        public bool Handled { get; set; }
    }
}
