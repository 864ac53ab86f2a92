/*
 * Value converters that turn a string, a bool or any value into a bool for bindings. Only
 * NegateBooleanConverter converts back; the others throw NotSupportedException, so they suit
 * one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorraNor.Converter
{
    /// <summary>
    /// True for a non-empty string, so a label shows only when it has text.
    /// </summary>
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-string value, such as an int, gives false.
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than the bool true gives true: null and non-bools become true, and
            // true becomes false.
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The same mapping both ways, so a two-way binding round-trips a bool.
            return !(value is bool b && b);
        }
    }

    /// <summary>
    /// The same converter under a second name.
    /// </summary>
    public class InvertedBoolConverter : NegateBooleanConverter
    {
    }

    public class IsNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty string is not null, so it gives false.
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class IsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
