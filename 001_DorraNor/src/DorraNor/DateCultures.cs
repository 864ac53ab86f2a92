/*
 * Holds two culture-name constants, Australian and US English.
 */
namespace DorraNor
{
    public class DateCultures
    {
        public const string AU = "en-AU";
        public const string US = "en-US";
    }
}
