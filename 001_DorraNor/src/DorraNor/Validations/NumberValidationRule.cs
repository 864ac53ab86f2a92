/*
 * Checks that a value's text parses as a decimal, optionally as a whole number, and optionally
 * falls within inclusive bounds. Validate returns the result and leaves the matching message in
 * Error, which it clears first so an earlier failure never lingers.
 */
using System;
using RennoNia.Models.Enums;

namespace DorraNor.Validations
{
    public class NumberValidationRule<T> : IValidationRule<T> 
    {
        public DataTypes DataType { get; set; } = DataTypes.Number;
        public string Error { get; set; }
        public string RangeError { get; set; }

        public bool AllowDecimal { get; set; } = true;
        public bool ValidateRange { get; set; }
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }

        public bool Validate(T value)
        {
            this.Error = string.Empty;
            if (value == null) { return true; }
            var isDecimalNumber = decimal.TryParse(value.ToString(), out var decimalVal);
            // Stays true when decimals are allowed. With AllowDecimal false, "12.5" parses as a
            // decimal but not as a long, so this becomes false.
            var isNonDecimalValue = true;

            if (isDecimalNumber && !AllowDecimal)
            {
                isNonDecimalValue = long.TryParse(value.ToString(), out var longValue);
            }

            // Range validation.
            var isValidRange = true;

            // The range is checked only for values that passed both parse checks. Min is tested
            // first and max only if min passed, both inclusive. For example, Min 1 and Max 10 with
            // value 15 fails on max.
            if (isDecimalNumber && isNonDecimalValue && ValidateRange)
            {
                if (MinValue != null) { isValidRange = decimalVal >= MinValue && MinValue != null; }

                if (isValidRange)
                {
                    if (MaxValue != null)
                    {
                        isValidRange = decimalVal <= MaxValue && MaxValue != null;
                    }
                }
            }

            // Messages are chosen by priority: a range failure wins, then a disallowed decimal
            // point, then text that is not a number.
            if (!isValidRange)
            {
                this.Error = this.RangeError;
            }
            else if (isDecimalNumber && !isNonDecimalValue)
            {
                this.Error = "Invalid number value. Decimal point not allowed.";
            }            
            else if (!isDecimalNumber)
            {
                this.Error = "Invalid number value.";
            }

            return isDecimalNumber && isNonDecimalValue && isValidRange;
        }
    }
}
