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

        /// <summary>
        /// A date as the API sends it (dd/MM/yyyy); null when it is empty or doesn't fit.
        /// </summary>
        public static DateTime? ToDateTime(this string value)
        {
            return value.ToDateTime("dd/MM/yyyy");
        }

        /// <summary>
        /// True when the item points at a record.
        /// </summary>
        public static bool HasValue(this LinkedItem item)
        {
            return item != null && item.Id.HasValue;
        }

        /// <summary>
        /// The item's id, entity and signature as a URL query under the given keys, each value
        /// escaped, e.g. id=801&amp;e=Employee&amp;s=...
        /// </summary>
        public static string ToQueryString(this LinkedItem item, string idKey, string entityKey, string signatureKey)
        {
            return $"{idKey}={item.Id}&{entityKey}={Uri.EscapeDataString(item.Entity ?? string.Empty)}&{signatureKey}={Uri.EscapeDataString(item.Signature ?? string.Empty)}";
        }
    }
}
