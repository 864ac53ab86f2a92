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

        public static string ToStringValue(this Enum value)
        {
            return value.ToString();
        }
    }
}
