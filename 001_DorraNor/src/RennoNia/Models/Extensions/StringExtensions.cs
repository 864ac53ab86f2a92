using System;
using System.Globalization;
using RennoNia.Models.Core;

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

        #region Dates as the API sends them (dd/MM/yyyy unless a format is given)

        private const string DefaultDateFormat = "dd/MM/yyyy";

        public static DateTime? ToDateTime(this string value)
        {
            return value.ToDateTime(DefaultDateFormat);
        }

        public static string ToDateString(this DateTime value, string format = DefaultDateFormat)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null when there is no date.
        /// </summary>
        public static string ToDateString(this DateTime? value, string format = DefaultDateFormat)
        {
            return value?.ToDateString(format);
        }

        #endregion

        /// <summary>
        /// True when the reference points at a record (has an id).
        /// </summary>
        public static bool HasValue(this LinkedItem item)
        {
            return item != null && item.Id.HasValue;
        }
    }
}
