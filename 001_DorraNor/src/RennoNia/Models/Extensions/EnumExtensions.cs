using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace RennoNia.Models.Extensions
{
    /// <summary>
    /// Helper Extensions class for enumerators.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Gets the enumerator name.
        /// </summary>
        /// <param name="value">The value.</param>
        public static string GetName<T>(object value)
        {
            // Returns null when the value matches no named member of T, and throws when T is not
            // an enum type.
            return Enum.GetName(typeof(T), value);
        }

        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <param name="value">The value.</param>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            var type = value.GetType();
            // A combined flags value or an undefined number gives a name with no matching member,
            // so the lookup below throws for it.
            var memberInfo = type.GetMember(value.ToString());
            var customAttributes = memberInfo[0].GetCustomAttributes(typeof(T), false);

            // Null when the member has no attribute of type T, so callers must check for null.
            return (T)customAttributes.FirstOrDefault();
        }

        /// <summary>
        /// Gets the display name of an enumerator.
        /// </summary>
        public static string GetDisplayName(this Enum value)
        {
            var displayAttribute = value.GetAttribute<DisplayAttribute>();
            if (displayAttribute != null)
            {
                return displayAttribute.Name;
            }
            // An empty string here signals "no caption", and callers use it to fall back to the
            // raw value.
            return string.Empty;
        }

        public static List<string> GetDisplayNames<T>()
        {
            var result = new List<string>();
            var enumerations = Enum.GetValues(typeof(T));
            foreach (Enum item in enumerations)
            {
                string displayName = item.GetDisplayName();
                // Members without a Display attribute still produce an entry, so the list always
                // has one entry per enum value.
                string value = string.IsNullOrEmpty(displayName) ? item.ToStringValue() : displayName;
                result.Add(value);
            }
            return result;
        }

        /// <summary>
        /// Gets the enum values, as a list of strings.
        /// </summary>
        public static List<string> GetEnumValues<T>()
        {
            var result = new List<string>();
            var values = Enum.GetValues(typeof(T));
            foreach (Enum item in values)
            {
                result.Add(item.ToString());
            }
            return result;
        }

        /// <summary>
        /// Converts to enum value from an int value.
        /// </summary>
        /// <param name="value">The value.</param>
        public static T ToEnumValue<T>(this int value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// Converts to enum value from a string value.
        /// </summary>
        /// <param name="value">The value.</param>
        public static T ToEnumValue<T>(this string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// Converts all values in the enum to phrase item models.
        /// </summary>
        public static List<PhraseItemModel> ToPhraseItems<T>()
        {
            var result = new List<PhraseItemModel>();
            var values = Enum.GetValues(typeof(T));
            foreach (Enum value in values)
            {
                string displayName = value.GetDisplayName();
                string text = string.IsNullOrEmpty(displayName) ? value.ToStringValue() : displayName;
                string stringValue = value.ToStringValue();
                // For an enum, GetHashCode gives the underlying integer, so Id holds the member's
                // numeric value.
                int intValue = value.GetHashCode();
                var item = new PhraseItemModel
                {
                    Id = intValue,
                    Text = text,
                    Value = stringValue
                };
                result.Add(item);
            }
            return result;
        }
    }
}
