using System;
using System.Globalization;
using System.IO;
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

        /// <summary>
        /// Writes a date in the given format (the day's date by default), the form the API reads.
        /// </summary>
        public static string ToDateString(this DateTime value, string format = DefaultDateFormat)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// As above; null when there is no date.
        /// </summary>
        public static string ToDateString(this DateTime? value, string format = DefaultDateFormat)
        {
            return value?.ToDateString(format);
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

        #endregion

        /// <summary>
        /// True when the item points at a record.
        /// </summary>
        public static bool HasValue(this LinkedItem item)
        {
            return item != null && item.Id.HasValue;
        }

        /// <summary>
        /// Joins the values with the separator, leaving out the empty ones when removeEmpty is set.
        /// </summary>
        public static string Concat(string separator, bool removeEmpty, params string[] values)
        {
            return string.Join(separator, removeEmpty ? Array.FindAll(values, v => !string.IsNullOrEmpty(v)) : values);
        }

        /// <summary>
        /// The item's id, entity and signature as a URL query under the given keys, each value
        /// escaped, e.g. id=801&amp;e=Employee&amp;s=...
        /// </summary>
        public static string ToQueryString(this LinkedItem item, string idKey, string entityKey, string signatureKey)
        {
            return $"{idKey}={item.Id}&{entityKey}={Uri.EscapeDataString(item.Entity ?? string.Empty)}&{signatureKey}={Uri.EscapeDataString(item.Signature ?? string.Empty)}";
        }

        #region Checklist answers

        public static string ToTimeString(this TimeSpan? value, string format)
        {
            return value?.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time of day such as "14:30"; null when it is empty or doesn't parse.
        /// </summary>
        public static TimeSpan? ToTimeSpan(this string value)
        {
            if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Flags are sent as "1" and "0".
        /// </summary>
        public static bool ToBooleanValue(this string value)
        {
            return value == "1";
        }

        /// <summary>
        /// The file name at the end of a path or URL, without the URL's query.
        /// </summary>
        public static string ToFileName(this string value)
        {
            return Path.GetFileName(value.Split('?')[0]);
        }

        #endregion

        #region Docket display text

        /// <summary>
        /// A date the API sends (dd/MM/yyyy, with or without a time) as the app shows it, e.g.
        /// "Mon 01/07/2024"; the text itself when it doesn't parse.
        /// </summary>
        public static string GetDisplayDate(this string value)
        {
            var date = value.ToDateTime(Constants.DefaultDateTimeFormat) ?? value.ToDateTime(DefaultDateFormat);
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

        #endregion
    }
}
