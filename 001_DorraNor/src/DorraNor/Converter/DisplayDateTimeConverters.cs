/*
 * Formats a DateTime, a TimeSpan or date text for display with a pattern each subclass picks
 * through Format. The date culture and clock setting are read from CrossSettings on every
 * conversion, so a changed setting shows on the next binding update. Text that matches none of the
 * known formats, and any other value, falls back to ToString(), and null gives an empty string.
 * Conversion runs one way only.
 */
using System;
using System.Globalization;
using Plugin.Settings;
using Xamarin.Forms;

namespace DorraNor.Converter
{
    /// <summary>
    /// Shows a date or time (a DateTime, or text as the API sends it) in the company's date
    /// culture and clock format, read from the stored settings on each conversion.
    /// </summary>
    public abstract class DisplayDateTimeConverterBase : IValueConverter
    {
        /// <summary>
        /// Text is parsed only when it matches one of these patterns exactly, in the invariant
        /// culture; for example "25/12/2023" matches "dd/MM/yyyy".
        /// </summary>
        private static readonly string[] TextFormats = { Constants.DefaultDateTimeFormat, "dd/MM/yyyy HH:mm", "dd/MM/yyyy", Constants.InternationalDateFormat, Constants.DefaultTimeFormat, "H:mm" };

        /// <summary>
        /// Only an explicit US setting gives month-first dates; a missing key defaults to AU, which
        /// is day-first.
        /// </summary>
        protected static bool USCulture => CrossSettings.Current.GetValueOrDefault(Constants.DateCultureKey, DateCultures.AU) == DateCultures.US;

        /// <summary>
        /// For example 14:05 shows as "2:05 PM" when the setting is twelve-hour, and as "14:05" for
        /// any other setting.
        /// </summary>
        protected static string TimeFormat => CrossSettings.Current.GetValueOrDefault(Constants.DisplayTimeFormatKey, DisplayTimeFormats.TwentyFourHour) == DisplayTimeFormats.TwelveHour ? "h:mm tt" : "HH:mm";

        protected abstract string Format { get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case DateTime dateTime:
                    // The invariant culture keeps day and month names and AM/PM in English,
                    // whatever the device culture.
                    return dateTime.ToString(Format, CultureInfo.InvariantCulture);
                case TimeSpan time:
                    // Adding the span to DateTime.MinValue turns it into a time of day; for
                    // example 14:05 becomes "14:05" or "2:05 PM". A span of a day or more carries
                    // into the date part, which time-only formats drop.
                    return DateTime.MinValue.Add(time).ToString(Format, CultureInfo.InvariantCulture);
                case string text when DateTime.TryParseExact(text, TextFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed):
                    return parsed.ToString(Format, CultureInfo.InvariantCulture);
                default:
                    return value?.ToString() ?? string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class DisplayDateConverter : DisplayDateTimeConverterBase
    {
        protected override string Format => USCulture ? "MM/dd/yyyy" : "dd/MM/yyyy";
    }

    public class DisplayDateTextConverter : DisplayDateTimeConverterBase
    {
        protected override string Format => USCulture ? "ddd, MMM d yyyy" : "ddd d MMM yyyy";
    }

    public class DisplayDateNameConverter : DisplayDateTimeConverterBase
    {
        protected override string Format => USCulture ? "dddd, MMMM d yyyy" : "dddd d MMMM yyyy";
    }

    public class DisplayTimeConverter : DisplayDateTimeConverterBase
    {
        protected override string Format => TimeFormat;
    }

    public class DisplayTimeTextConverter : DisplayTimeConverter
    {
    }

    public class DisplayDateTimeConverter : DisplayDateTimeConverterBase
    {
        /// <summary>
        /// The date and the time are joined by a space; for example the US culture with a
        /// twelve-hour clock gives "12/25/2023 2:05 PM".
        /// </summary>
        protected override string Format => (USCulture ? "MM/dd/yyyy " : "dd/MM/yyyy ") + TimeFormat;
    }

    public class DisplayDateTimeTextConverter : DisplayDateTimeConverter
    {
    }

    /// <summary>
    /// A time of day held as a TimeSpan, in the company's clock format.
    /// </summary>
    public class TimeSpanDisplayTimeConverter : DisplayTimeConverter
    {
    }
}
