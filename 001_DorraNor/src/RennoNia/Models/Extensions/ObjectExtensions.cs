/*
 * Converts a boxed value or a string to a requested type T, casting directly when the type already
 * matches and otherwise going through Convert.ChangeType; null input yields default(T).
 */
using System;

namespace RennoNia.Models.Extensions
{
    public static class ObjectExtensions
    {
        public static T GetValue<T>(this object value)
        {
            if (value != null)
            {
                var type = typeof(T);
                var underlyingType = Nullable.GetUnderlyingType(type);
                if (value.GetType() == type)
                {
                    return (T)value;
                }
                // For a nullable T, conversion targets the underlying type, so "42" with T as int?
                // becomes int 42, then a nullable 42.
                if (underlyingType != null)
                {
                    return (T)Convert.ChangeType(value, underlyingType);
                }
                return (T)Convert.ChangeType(value, type);
            }
            return default(T);
        }

        public static T GetValue<T>(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return ((object)value).GetValue<T>();
            }
            else
            {
                // An empty or null string is returned unchanged when T is string, so "" stays ""
                // instead of becoming null.
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)value;
                }
                return default(T);
            }
        }
    }
}
