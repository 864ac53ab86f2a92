using System;
using System.Globalization;

using NodaTime;
using NodaTime.TimeZones;

using RennoNia.Models;
using RennoNia.Models.UI;

namespace RennoNia.Models.Extensions
{
    /// <summary>
    /// Helper extension class for Noda Time date timezones.
    /// </summary>
    public static class NodaTimeExtensions
    {
        /// <summary>
        /// Converts DateTime value to ZonedDateTime with a specific timezone Id.
        /// </summary>
        public static ZonedDateTime? ToZonedDateTime(this DateTime? value, string timeZoneValue)
        {
            if (value.HasValue)
            {
                return value.Value.ToZonedDateTime(timeZoneValue);
            }
            return null;
        }

        /// <summary>
        /// Converts DateTime value to ZonedDateTime with a specific timezone Id.
        /// </summary>
        public static ZonedDateTime ToZonedDateTime(this DateTime value, string timeZoneValue)
        {
            // ForId throws for an unknown zone id; every conversion in this class that takes an id
            // has this precondition.
            var timeZone = TzdbDateTimeZoneSource.Default.ForId(timeZoneValue);
            // Only the calendar date is used; the time of day and the DateTime's Kind are dropped.
            var localDate = new LocalDate(value.Year, value.Month, value.Day);
            // AtStartOfDay picks the first valid instant of that day, so a day that starts inside
            // a daylight-saving gap gets a later local time rather than an error.
            return timeZone.AtStartOfDay(localDate);
        }

        /// <summary>
        /// Converts Nullable ZonedDateTime to Nullable Ticks value.
        /// </summary>
        public static long? ToZonedTicks(this ZonedDateTime? value)
        {
            if (value.HasValue)
            {
                return value.Value.ToZonedTicks();
            }
            return null;
        }

        /// <summary>
        /// Converts ZonedDateTime to Ticks 
        /// </summary>
        public static long ToZonedTicks(this ZonedDateTime value)
        {
            // These are 100-nanosecond ticks since the Unix epoch, not DateTime ticks since year
            // 1.
            return value.ToInstant().ToUnixTimeTicks();
        }

        /// <summary>
        /// Converts Nullable DateTime to Nullable Ticks with a specific timezone Id.
        /// </summary>
        public static long? ToZonedTicks(this DateTime? value, string timeZoneValue)
        {
            return value?.ToZonedTicks(timeZoneValue);
        }

        /// <summary>
        /// Converts DateTime to long Ticks with a specific timezone Id.
        /// </summary>
        public static long ToZonedTicks(this DateTime value, string timeZoneValue)
        {
            return value.ToZonedDateTime(timeZoneValue).ToZonedTicks();
        }

        /// <summary>
        /// Converts nullable long Ticks to nullable long ZonedDateTimeTicks with a specific timezone Id.
        /// </summary>
        public static long? ToZonedTicks(this long? value, string timeZoneValue)
        {
            return value?.ToZonedTicks(timeZoneValue);
        }

        /// <summary>
        /// Converts long value ticks to a valid long ZonedDateTimeTicks with a specific timezone Id.
        /// </summary>
        public static long ToZonedTicks(this long value, string timeZoneValue)
        {
            // Reading ticks into a zone and back out gives the same instant, so the result equals
            // the input for any valid zone id.
            var timeZone = TzdbDateTimeZoneSource.Default.ForId(timeZoneValue);
            var instant = Instant.FromUnixTimeTicks(value);
            var zonedDateTime = instant.InZone(timeZone);
            return zonedDateTime.ToZonedTicks();
        }

        /// <summary>
        /// Converts DateTime value to long value local ticks with a specific 
        /// timezone Id.
        /// </summary>
        public static long ToLocalTicks(this DateTime value, string timeZoneValue)
        {
            // Dividing 100-nanosecond ticks by 10000 gives milliseconds since the Unix epoch, e.g.
            // 10000000 ticks become 1000.
            return (value.ToZonedTicks(timeZoneValue) / NodaConstants.TicksPerMillisecond);
        }

        /// <summary>
        /// Converts DateTime value to nullable long value local ticks with a specific 
        /// timezone Id.
        /// </summary>
        public static long? ToLocalTicks(this DateTime? value, string timeZoneValue)
        {
            return value?.ToLocalTicks(timeZoneValue);
        }

        /// <summary>
        /// Converts long value ticks to a local long ZonedDateTimeTicks with a specific timezone Id.
        /// </summary>
        public static long ToLocalTicks(this long value, string timeZoneValue)
        {
            // Same millisecond scaling as above; the zone does not change the instant, so the
            // value is the input divided by 10000.
            return (value.ToZonedTicks(timeZoneValue) / NodaConstants.TicksPerMillisecond);
        }

        /// <summary>
        /// Converts nullable long value ticks to a local nullable long ZonedDateTimeTicks with a specific timezone Id.
        /// </summary>
        public static long? ToLocalTicks(this long? value, string timeZoneValue)
        {
            return value?.ToLocalTicks(timeZoneValue);
        }

        /// <summary>
        /// Converts Nullable DateTime to a decimal offset hours value, with a specific timezone Id.
        /// </summary>
        public static decimal? ToZonedOffset(this DateTime? value, string timeZoneValue)
        {
            if (value.HasValue)
            {
                return value.Value.ToZonedOffset(timeZoneValue);
            }
            return null;
        }

        /// <summary>
        /// Converts DateTime to a decimal offset hours value, with a specific timezone Id.
        /// </summary>
        public static decimal ToZonedOffset(this DateTime value, string timeZoneValue)
        {
            var zonedDateTime = value.ToZonedDateTime(timeZoneValue);
            // The offset is the one in force at midnight of the date, not at the time of day in
            // the value.
            return zonedDateTime.ToDecimalOffsetHours();
        }

        /// <summary>
        /// Converts the nullable DateTime to a zoned string value.
        /// </summary>
        public static string ToZoneDateTimeString(this DateTime? value, string timeZoneValue, string format)
        {
            if (value.HasValue)
            {
                return value.Value.ToZoneDateTimeString(timeZoneValue, format);
            }
            return null;
        }

        /// <summary>
        /// Converts the DateTime to a zoned string value.
        /// </summary>
        public static string ToZoneDateTimeString(this DateTime value, string timeZoneValue, string format)
        {
            var zonedDateTime = value.ToZonedDateTime(timeZoneValue);
            return zonedDateTime.ToZoneDateTimeString(format);
        }

        /// <summary>
        /// Converts to local nullable DateTime value to string.
        /// </summary>
        public static string ToZoneDateTimeString(this long? value, string timeZoneValue, string format)
        {
            if (value.HasValue)
            {
                return value.Value.ToZoneDateTimeString(timeZoneValue, format);
            }
            return null;
        }

        /// <summary>
        /// Converts to local DateTime value to string.
        /// </summary>
        public static string ToZoneDateTimeString(this long value, string timeZoneValue, string format)
        {
            var timeZone = TzdbDateTimeZoneSource.Default.ForId(timeZoneValue);
            var instant = Instant.FromUnixTimeTicks(value);
            var zonedDateTime = new ZonedDateTime(instant, timeZone);
            return zonedDateTime.ToZoneDateTimeString(format);
        }

        /// <summary>
        /// Converts ZonedDateTime to a string value.
        /// </summary>
        public static string ToZoneDateTimeString(this ZonedDateTime zonedDateTime, string format)
        {
            // Output follows the app's default culture, not the device culture, so month and day
            // names stay the same on every device.
            var culture = CultureInfo.CreateSpecificCulture(Constants.DefaultCulture);
            return zonedDateTime.LocalDateTime.ToString(format, culture);
        }

        /// <summary>
        /// Converts a nullable long value to a nullable DateTime value.
        /// </summary>
        public static DateTime? ToZoneDateTime(this long? value, string timeZoneValue)
        {
            if (value.HasValue)
            {
                return value.Value.ToZoneDateTime(timeZoneValue);
            }
            return null;
        }

        /// <summary>
        /// Converts a long value to a DateTime value.
        /// </summary>
        public static DateTime ToZoneDateTime(this long value, string timeZoneValue)
        {
            var timeZone = TzdbDateTimeZoneSource.Default.ForId(timeZoneValue);
            var instant = Instant.FromUnixTimeTicks(value);
            var zonedDateTime = new ZonedDateTime(instant, timeZone);
            // The result carries the zone's wall-clock time with an Unspecified Kind, so it must
            // not be treated as UTC or as device-local time.
            return zonedDateTime.LocalDateTime.ToDateTimeUnspecified();
        }

        /// <summary>
        /// Converts a DateTime string to ZoneTimeModel.
        /// </summary>
        /// <param name="dateTimeText">The date time text.</param>
        /// <param name="timeZoneId">The time zone identifier.</param>
        public static ZoneTimeModel ToZoneTimeModel(this string dateTimeText, string timeZoneId)
        {
            // Throws if the text does not match the default date-time format.
            return dateTimeText.ToDateTime(Constants.DefaultDateTimeFormat).ToZoneTimeModel(timeZoneId);
        }

        /// <summary>
        /// Converts Nullable DateTime to a ZoneTimeModel.
        /// </summary>
        public static ZoneTimeModel ToZoneTimeModel(this DateTime? dateTime, string timeZoneId)
        {
            if (dateTime.HasValue)
            {
                return dateTime.Value.ToZoneTimeModel(timeZoneId);
            }
            return null;
        }

        /// <summary>
        /// Converts DateTime to a ZoneTimeModel.
        /// </summary>
        public static ZoneTimeModel ToZoneTimeModel(this DateTime dateTime, string timeZoneId)
        {
            ZoneTimeModel zoneTime = new ZoneTimeModel();

            var valueDate = dateTime.Date;
            var valueHour = dateTime.Hour;
            // Seconds and smaller units are dropped, so only the hour and minute reach the zone
            // conversion.
            var valueMinute = dateTime.Minute;

            var timeZone = TzdbDateTimeZoneSource.Default.ForId(timeZoneId);
            var localDate = LocalDateTime.FromDateTime(valueDate).Date;
            var localTime = LocalTime.FromHourMinuteSecondTick(valueHour, valueMinute, 0, 0);
            var localDateTime = localDate.At(localTime);
            // InZoneStrictly throws SkippedTimeException for a time inside a forward clock change
            // and AmbiguousTimeException for one that occurs twice; ValidateTime relies on these
            // exceptions.
            var zonedDateTime = localDateTime.InZoneStrictly(timeZone);

            zoneTime.Ticks = zonedDateTime.ToInstant().ToUnixTimeTicks();

            // Offset text such as "+10" parses, but a fractional offset such as "+05:30" fails,
            // which leaves Offset at its default while OffsetDecimal still holds 5.5.
            if (int.TryParse(zonedDateTime.Offset.ToString(), out int offsetHours))
                zoneTime.Offset = offsetHours;

            zoneTime.OffsetDecimal = zonedDateTime.ToDecimalOffsetHours();
            zoneTime.TimeZone = timeZoneId;

            return zoneTime;
        }

        /// <summary>
        /// A missing value is reported as invalid rather than throwing.
        /// </summary>
        public static TimeValidationModel ValidateTime(this DateTime? dateTime, string timeZone)
        {
            if (dateTime.HasValue)
                return dateTime.Value.ValidateTime(timeZone);
            return new TimeValidationModel
            {
                IsValid = false,
                Error = "Invalid Time."
            };
        }

        public static TimeValidationModel ValidateTime(this DateTime dateTime, string timeZone)
        {
            try
            {
                TimeValidationModel model = new TimeValidationModel();
                var timeModel = dateTime.ToZoneTimeModel(timeZone);
                model.Ticks = timeModel.Ticks;
                model.IsValid = true;
                return model;
            }
            catch (SkippedTimeException ex)
            {
                return new TimeValidationModel
                {
                    IsValid = false,
                    SkippedTime = true,
                    Error = ex.ParamName
                };
            }
            catch (AmbiguousTimeException ex)
            {
                return new TimeValidationModel
                {
                    IsValid = false,
                    Ambiguous = true,
                    Error = ex.ParamName,
                    EarlierMapping = ex.EarlierMapping.ToString(),
                    LaterMapping = ex.LaterMapping.ToString()
                };
            }
            catch (Exception ex)
            {
                return new TimeValidationModel
                {
                    IsValid = false,
                    Error = ex.Message
                };
            }
        }

        /// <summary>
        /// Converts start and finish ZoneTimeModels to a TimeDurationModel, with the option
        /// to subtract break minutes.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="finishTime">The finish time.</param>
        /// <param name="breakMinutes">The break minutes.</param>
        public static TimeDurationModel ToDuration(this ZoneTimeModel startTime, ZoneTimeModel finishTime, int breakMinutes)
        {
            TimeDurationModel model = new TimeDurationModel();
            var startInstant = Instant.FromUnixTimeTicks(startTime.Ticks);
            var finishInstant = Instant.FromUnixTimeTicks(finishTime.Ticks);
            // If finish comes before start, or the break is longer than the span, the model keeps
            // its defaults with IsValid unset.
            if (startInstant <= finishInstant)
            {
                var interval = new Interval(startInstant, finishInstant);
                var duration = interval.Duration;
                // A zero or negative break is ignored, not added.
                if (breakMinutes > 0)
                {
                    duration = duration.Minus(Duration.FromMinutes(breakMinutes));
                }
                if (duration.TotalTicks >= 0)
                {
                    var timeSpan = duration.ToTimeSpan();
                    model.IsValid = true;
                    model.Hours = timeSpan.Hours;
                    if (timeSpan.Days > 0)
                    {
                        // Hours include whole days, e.g. 26h30m becomes 26 hours and 30 minutes
                        // rather than 2 hours; seconds are dropped.
                        model.Hours += timeSpan.Days * NodaConstants.HoursPerDay;
                    }
                    model.Mins = timeSpan.Minutes;
                }
            }
            return model;
        }

        /// <summary>
        /// Converts a ZonedDateTime value to a decimal offset hours value.
        /// </summary>
        public static decimal ToDecimalOffsetHours(this ZonedDateTime zonedDateTime)
        {
            // Offset milliseconds divided by 3600000 gives hours, e.g. 19800000 ms becomes 5.5.
            var offset = Convert.ToDecimal(zonedDateTime.Offset.Milliseconds);
            var divisor = Convert.ToDecimal(NodaConstants.MillisecondsPerHour);
            return (offset / divisor);
        }
    }
}
