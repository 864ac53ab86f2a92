/*
 * Tests a value's text against the shared email pattern, ignoring case. Null values and values
 * whose text is empty pass, so only non-empty text can fail.
 */
using System;
using System.Text.RegularExpressions;
using RennoNia.Models.Enums;

namespace DorraNor.Validations
{

    public class EmailValidationRule<T> : IValidationRule<T>
    {
        public DataTypes DataType { get; set; } = DataTypes.Text;
        public string Error { get; set; }

        public bool Validate(T value)
        {
            if (value == null) { return true; }
            if (String.IsNullOrEmpty(value.ToString())) { return true; }

            return Regex.IsMatch(value.ToString(), Constants.EmailRegex, RegexOptions.IgnoreCase);
        }
    }
}
