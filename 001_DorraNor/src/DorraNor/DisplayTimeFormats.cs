/*
 * Holds string constants for the twelve-hour and twenty-four-hour display formats.
 */
namespace DorraNor
{
    public class DisplayTimeFormats
    {
        public const string TwelveHour = "12H";
        public const string TwentyFourHour = "24H";
    }
}
