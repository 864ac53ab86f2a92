using System;
using System.Globalization;
using System.Linq;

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

        #region Docket display text

        /// <summary>
        /// A date the API sends (dd/MM/yyyy, with or without a time) as the app shows it, e.g.
        /// "Mon 01/07/2024"; the text itself when it doesn't parse.
        /// </summary>
        public static string GetDisplayDate(this string value)
        {
            var date = value.ToDateTime(Constants.DefaultDateTimeFormat) ?? value.ToDateTime("dd/MM/yyyy");
            return date.HasValue ? date.Value.ToString("ddd dd/MM/yyyy", CultureInfo.InvariantCulture) : value;
        }

        public static string GetDisplayDateTimeFromDate(this DateTime value)
        {
            return value.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
        }

        public static string GetDisplayDateTimeFromDate(this DateTime? value)
        {
            return value?.GetDisplayDateTimeFromDate();
        }

        /// <summary>
        /// Joins the values with the separator; with skipEmpty, empty values are left out.
        /// </summary>
        public static string Concat(string separator, bool skipEmpty, string[] values)
        {
            return string.Join(separator, skipEmpty ? values.Where(v => !string.IsNullOrWhiteSpace(v)) : values);
        }

        #endregion
    }
}
