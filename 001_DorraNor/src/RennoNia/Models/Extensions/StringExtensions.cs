using System;
using System.Globalization;

namespace RennoNia.Models.Extensions
{
    /// <summary>
    /// Conversions between the text the API sends and .NET values.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Parses text written in the given format; null when it is empty or doesn't fit.
        /// </summary>
        public static DateTime? ToDateTime(this string value, string format)
        {
            if (DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Writes a date in the given format (the day's date by default), the form the API reads.
        /// </summary>
        public static string ToDateString(this DateTime value, string format = "dd/MM/yyyy")
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// As above; null when there is no date.
        /// </summary>
        public static string ToDateString(this DateTime? value, string format = "dd/MM/yyyy")
        {
            return value?.ToDateString(format);
        }

        public static string ToStringValue(this Enum value)
        {
            return value.ToString();
        }
    }
}
