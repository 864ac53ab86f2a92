/*
 * Reads a bound error list as a sequence of strings: one converter shows its first error and the
 * other says whether there is any error at all. Null, or a value that is not a string sequence,
 * gives an empty string or false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace DorraNor.Converter
{
    /// <summary>
    /// The first of a Validatable's Errors, or empty.
    /// </summary>
    public class FirstValidationErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as IEnumerable<string>)?.FirstOrDefault() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// True while a Validatable has errors.
    /// </summary>
    public class ValidationErrorVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any() stops at the first element, so a long error list is not counted.
            return (value as IEnumerable<string>)?.Any() ?? false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
