using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace DorraNor.Converter
{
    /// <summary>
    /// Shows image bytes (a saved signature) as an image source; no bytes, no image.
    /// </summary>
    public class ByteArrayToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is byte[] bytes && bytes.Length > 0 ? ImageSource.FromStream(() => new MemoryStream(bytes)) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
