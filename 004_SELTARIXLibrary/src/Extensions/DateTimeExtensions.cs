/*
 * Extension methods on DateTime that convert between UTC and named system time zones, cut or set
 * the time part, test ranges and months, and build a German "time ago" text through Texts.Format.
 * Each zone is looked up by its system id through TimeZoneInfo, so an unknown id throws
 * TimeZoneNotFoundException.
 */
using System;
using SELTARIX.Locale;

namespace SELTARIX.Library.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime SpecifyTimezone(this DateTime dt, string timeZone)
        {
            // Marking the value Unspecified makes the conversion read it as wall-clock time in the
            // zone; with the same zone as source and target the clock value comes back unchanged,
            // but a time inside a daylight-saving gap throws ArgumentException.
            return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.SpecifyKind(dt, DateTimeKind.Unspecified), timeZone, timeZone);
        }

        public static DateTime TimezoneToUTC(this DateTime dt, string timeZone)
        {
            var from_zone = TimeZoneInfo.FindSystemTimeZoneById(timeZone);

            // ConvertTimeToUtc checks Kind against the zone: a Utc or Local value given with a
            // different zone throws ArgumentException, so callers should pass Unspecified
            // wall-clock times.
            return TimeZoneInfo.ConvertTimeToUtc(dt, from_zone);
        }

        public static DateTime TimezoneFromUTC(this DateTime dt, string timeZone)
        {
            var from_zone = TimeZoneInfo.FindSystemTimeZoneById(timeZone);

            // An Unspecified value is read as UTC here.
            return TimeZoneInfo.ConvertTimeFromUtc(dt, from_zone);
        }

        public static DateTime ToTimeZone(this DateTime dt, string timeZone = "W. Europe Standard Time")
        {
            // Every branch first brings the value to UTC: Unspecified is taken to be UTC already,
            // and Local is shifted with the machine's own zone.
            if (dt.Kind == DateTimeKind.Unspecified)
                return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.SpecifyKind(dt, DateTimeKind.Utc), TimeZoneInfo.Utc.Id, timeZone);
            else if (dt.Kind == DateTimeKind.Local)
                return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(dt.ToUniversalTime(), TimeZoneInfo.Utc.Id, timeZone);
            else if (dt.Kind == DateTimeKind.Utc)
                return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(dt, TimeZoneInfo.Utc.Id, timeZone);

            return dt;
        }

        /// <summary>
        /// The result has midnight as its time and Kind Unspecified, whatever the input Kind was.
        /// </summary>
        public static DateTime ToOnlyDate(this DateTime dt) => new DateTime(dt.Year, dt.Month, dt.Day);

        /// <summary>
        /// The range is half-open, so a value equal to endDate is outside it.
        /// </summary>
        public static bool InRange(this DateTime dateToCheck, DateTime startDate, DateTime endDate)
            => dateToCheck >= startDate && dateToCheck < endDate;

        /// <summary>
        /// Only month and year are compared; day, time and Kind are ignored.
        /// </summary>
        public static bool In(this DateTime dateToCheck, DateTime date)
            => date.Month == dateToCheck.Month && date.Year == dateToCheck.Year;

        /// <summary>
        /// Seconds become zero and Kind becomes Unspecified; an hour outside 0–23 or a minute
        /// outside 0–59 throws ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime SetTime(this DateTime date, int hour, int minute)
            => new DateTime(date.Year, date.Month, date.Day, hour, minute, 0);

        /// <summary>
        /// Within the same calendar month the result is whole days; otherwise the first unit whose
        /// count is strictly above 1 wins: 45 days gives 45/365 = 0.12, then 45/30 = 1.5, so "1
        /// Monate(n)"; exactly 7 days gives 7/7 = 1, which is not above 1, so "7 Tag(e)".
        /// </summary>
        public static string ToReadableDistance(this DateTime date, DateTime now)
        {
            var diff = now - date;

            if (now.Month == date.Month && now.Year == date.Year)
                return Texts.Format("{0} Tage(n)", (int)diff.TotalDays);

            var jahre = diff.TotalDays / 365;

            if (jahre > 1)
                return Texts.Format("{0} Jahre(n)", (int)jahre);

            var monate = diff.TotalDays / 30;

            if (monate > 1)
                return Texts.Format("{0} Monate(n)", (int)monate);

            var wochen = diff.TotalDays / 7;

            if (wochen > 1)
                return Texts.Format("{0} Woche(n)", (int)wochen);

            return Texts.Format("{0} Tag(e)", (int)diff.TotalDays);
        }
    }
}
