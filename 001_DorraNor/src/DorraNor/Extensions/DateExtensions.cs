using System;
using System.Globalization;
using DorraNor.Converter;

namespace DorraNor.Extensions
{
    /// <summary>
    /// Dates shown as the company writes them (its date culture from app setup).
    /// </summary>
    public static class DateExtensions
    {
        /// <summary>
        /// The date as DisplayDateTextConverter shows it, e.g. "Mon 3 Jun 2024"; empty for none.
        /// </summary>
        public static string GetDisplayDateFromDate(this DateTime? value)
        {
            return value.HasValue ? (string)new DisplayDateTextConverter().Convert(value.Value, typeof(string), null, CultureInfo.InvariantCulture) : string.Empty;
        }
    }
}
