namespace RennoNia.Models.Extensions
{
    /// <summary>
    /// Helper extension class for boolean.
    /// </summary>
    public static class BooleanExtensions
    {
        /// <summary>
        /// Converts to numeric value.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static int ToNumericValue(this bool value)
        {
            // Gives 1 for true and 0 for false, for stores or APIs that hold flags as numbers.
            return value ? 1 : 0;
        }

        /// <summary>
        /// Converts to numeric value as a string.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static string ToNumericStringValue(this bool value)
        {
            return value ? "1" : "0";
        }
    }
}
