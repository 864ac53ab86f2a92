using SkiaSharp;

namespace DorraNor.Models
{
    /// <summary>
    /// One finger stroke on the checklist drawing canvas and the colour it is drawn in.
    /// </summary>
    public class SKDrawingPathData
    {
        public SKPath Path { get; set; }
        public SKColor Color { get; set; }
    }
}
