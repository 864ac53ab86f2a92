using System.Collections.Generic;
using Xamarin.Forms;

namespace DorraNor.Models
{
    /// <summary>
    /// What the signature pad holds after a change: the signature as PNG bytes and the stroke points
    /// that redraw it (both null once the pad is cleared).
    /// </summary>
    public class SignatureData
    {
        public byte[] SignatureBytes { get; set; }
        public IEnumerable<Point> SignaturePoints { get; set; }
    }
}
