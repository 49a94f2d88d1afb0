using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text;
using SELTARIX.Library.Extensions;
using SELTARIX.Locale;
using SELTARIX.Library;

namespace SELTARIX.Library
{

	/// <summary>
	/// Summary description for DateUtil.
	/// </summary>
	public static class DateUtils
	{
		static System.Threading.ThreadLocal<Regex> weekRegex = new System.Threading.ThreadLocal<Regex>(() =>
		{
			return new Regex(@"(\d{4})\-W(\d{1,2})");
		});


		public static DateTime LastDayOfMonth(DateTime value)
		{
			DateTime dt = new DateTime(value.Year, value.Month, 1);
			dt = dt.AddMonths(1);
			return dt.AddDays(-1);
		}

		/// <summary>
		/// Each holiday table is indexed by year minus 2020, so entry 0 is 2020; a date outside a
		/// table's range is never reported as that holiday.
		/// </summary>
		static string[] gruenDonnerstag = new string[]
		{
			"09.04.", "01.04.", "14.04.", "06.04.", "28.03.", "17.04.", "02.04.", "25.03.", "13.04.", "29.03.", "18.04.", "10.04.", "25.03."
		};
		static string[] karfreitag = new string[]
		{
			"10.04.", "02.04.", "15.04.", "07.04.", "29.03.", "18.04.", "03.04.", "26.03.", "14.04.", "30.03.", "19.04.", "11.04.", "26.03."
		};
		static string[] ostersonntag = new string[]
		{
			"12.04.", "04.04.", "17.04.", "09.04.", "31.03.", "20.04.", "05.04.", "28.03.", "16.04.", "01.04.", "21.04.", "13.04.", "28.03."
		};
		static string[] ostermontag = new string[]
		{
			"13.04.", "05.04.", "18.04.", "10.04.", "01.04.", "21.04.", "06.04.", "29.03.", "17.04.", "02.04.", "22.04.", "14.04.", "29.03."
		};
		static string[] christiHimmelfahrt = new string[]
		{
			"21.05.", "13.05.", "26.05.", "18.05.", "09.05.", "29.05.", "14.05.", "06.05.", "25.05.", "10.05.", "30.05.", "22.05.", "06.05."
		};
		static string[] pfingstsonntag = new string[]
		{
			"31.05.", "23.05.", "05.06.", "28.05.", "19.05.", "08.06.", "24.05.", "16.05.", "04.06.", "20.05.", "09.06.", "01.06.", "16.05."
		};
		static string[] pfingstmontag = new string[]
		{
			"01.06.", "24.05.", "06.06.", "29.05.", "20.05.", "09.06.", "25.05.", "17.05.", "05.06.", "21.05.", "10.06.", "02.06.", "17.05."
		};
		static string[] fronleichnam = new string[]
		{
			"11.06.", "03.06.", "16.06.", "08.06.", "30.05.", "19.06.", "04.06.", "27.05.", "15.06.", "31.05.", "20.06.", "12.06.", "27.05."
		};
		/// <summary>
		/// This table is shorter than the Easter-based ones, so GetHoliday checks its length before
		/// reading it.
		/// </summary>
		static string[] bussUndBettag = new string[]
		{
			"18.11.", "17.11.", "16.11.", "22.11.", "20.11.", "19.11.", "18.11.", "17.11.", "22.11.", "21.11.", "20.11."
		};


		public enum Interval : short
		{
			Daily,
			Weekly,
			Monthly,
			Quarterly,
			HalfYear,
			Yearly,
			Daily2Times,
			Hourly,
			Daily3Times
		}

		public class DateSpan
		{
			public DateTime FromDate { get; set; }
			public DateTime ToDate { get; set; }
			public TimeSpan Span { get { return ToDate - FromDate; } }

			public DateSpan(DateTime fromDate, DateTime toDate, bool ignoreTime = true)
			{
				// With ignoreTime the span covers whole days, from 00:00:00 to 23:59:59, and Span
				// falls one second short of full days.
				FromDate = ignoreTime ? new DateTime(fromDate.Year, fromDate.Month, fromDate.Day, 0, 0, 0) : fromDate;
				ToDate = ignoreTime ? new DateTime(toDate.Year, toDate.Month, toDate.Day, 23, 59, 59) : toDate;
			}

			/// <summary>
			/// Intervals without a fixed anchor are built from every candidate slot of the day or
			/// year, and the one containing date is returned.
			/// </summary>
			public static DateSpan FromInterval(Interval interval, DateTime date)
			{
				List<DateSpan> dateSpans = new List<DateSpan> ();
				switch(interval)
				{
					case Interval.Daily:
						return new DateSpan(date, date, true);
					case Interval.Daily2Times:
						dateSpans.Add(new DateSpan(new DateTime(date.Year, date.Month, date.Day, 0, 0, 0), new DateTime(date.Year, date.Month, date.Day, 11, 59, 59), false));
						dateSpans.Add(new DateSpan(new DateTime(date.Year, date.Month, date.Day, 12, 0, 0), new DateTime(date.Year, date.Month, date.Day, 23, 59, 59), false));
						break;
					case Interval.Daily3Times:
						dateSpans.Add(new DateSpan(new DateTime(date.Year, date.Month, date.Day, 0, 0, 0), new DateTime(date.Year, date.Month, date.Day, 11, 59, 59), false));
						dateSpans.Add(new DateSpan(new DateTime(date.Year, date.Month, date.Day, 12, 0, 0), new DateTime(date.Year, date.Month, date.Day, 16, 59, 59), false));
						dateSpans.Add(new DateSpan(new DateTime(date.Year, date.Month, date.Day, 17, 0, 0), new DateTime(date.Year, date.Month, date.Day, 23, 59, 59), false));
						break;
					case Interval.Monthly:
						return new DateSpan(DateUtils.FirstDayOfMonth(date), DateUtils.LastDayOfMonth(date), true);
					case Interval.Weekly:
						return new DateSpan(DateUtils.FirstDayOfWeek(date), DateUtils.LastDayOfWeek(date), true);
					case Interval.Quarterly:
						// Day 2 of the month is only an anchor for LastDayOfMonth; any day within
						// the month gives the same result.
						dateSpans.Add(new DateSpan(new DateTime(date.Year, 1, 1), DateUtils.LastDayOfMonth(new DateTime(date.Year, 3, 2)), true));
						dateSpans.Add(new DateSpan(new DateTime(date.Year, 4, 1), DateUtils.LastDayOfMonth(new DateTime(date.Year, 6, 2)), true));
						dateSpans.Add(new DateSpan(new DateTime(date.Year, 7, 1), DateUtils.LastDayOfMonth(new DateTime(date.Year, 9, 2)), true));
						dateSpans.Add(new DateSpan(new DateTime(date.Year, 10, 1), DateUtils.LastDayOfMonth(new DateTime(date.Year, 12, 2)), true));
						break;
					case Interval.HalfYear:
						dateSpans.Add(new DateSpan(new DateTime(date.Year, 1, 1), DateUtils.LastDayOfMonth(new DateTime(date.Year, 6, 2)), true));
						dateSpans.Add(new DateSpan(new DateTime(date.Year, 7, 1), DateUtils.LastDayOfMonth(new DateTime(date.Year, 12, 2)), true));
						break;
					case Interval.Yearly:
						return new DateSpan(new DateTime(date.Year, 1, 1), DateUtils.LastDayOfMonth(new DateTime(date.Year, 12, 2)), true);
					case Interval.Hourly:
						return new DateSpan(new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0), new DateTime(date.Year, date.Month, date.Day, date.Hour, 59, 59), false);
				}

				foreach(DateSpan ds in dateSpans)
				{
					// Spans end at 23:59:59 or xx:59:59, so the last second up to its end belongs
					// to the slot.
					if (date >= ds.FromDate && date < ds.ToDate.AddSeconds(1))
						return ds;
				}

				// Only reached when no candidate slot contains date.
				throw new Exception("Could not determine interval");
            }
        }

		public static DateTime FirstDayOfMonth(DateTime value)
		{
			return new DateTime(value.Year, value.Month, 1);
		}

		public static DateTime FirstDayOfWeek(DateTime value)
		{
			while(value.DayOfWeek != DayOfWeek.Monday)
				value = value.AddDays(-1);
			return value;
		}

		public static DateTime LastDayOfWeek(DateTime value)
		{
			while(value.DayOfWeek != DayOfWeek.Sunday)
				value = value.AddDays(1);
			return value;
		}

		public static DateTime LastDayOfYear(DateTime value)
		{
			return new DateTime(value.Year, 12, 31);
		}

		public static DateTime FirstDayOfYear(DateTime value)
		{
			return new DateTime(value.Year, 1, 1);
        }

        /// <summary>
        /// Get the end of the day in local time
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime EndOfDay(DateTime value)
        {
            return new DateTime(value.Year, value.Month, value.Day, 23, 59, 59);
        }

        /// <summary>
        /// Get the end of the day, given kind time zone
        /// </summary>
        /// <param name="value"></param>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static DateTime EndOfDay(DateTime value, DateTimeKind kind)
        {
            return new DateTime(value.Year, value.Month, value.Day, 23, 59, 59, kind);
        }

        /// <summary>
        /// Get the start of the day in local time
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime StartOfDay(DateTime value)
		{
			return new DateTime(value.Year, value.Month, value.Day, 0, 0, 0);
		}

		/// <summary>
		/// Get the start of the month in local time
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DateTime StartOfMonth(DateTime value)
		{
			return new DateTime(value.Year, value.Month, 1, 0, 0, 0);
		}

		/// <summary>
		/// Get the end of the month in local time
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DateTime EndOfMonth(DateTime value)
		{
			DateTime dt = new DateTime(value.Year, value.Month, 1, 0, 0, 0);
			dt = dt.AddMonths(1);
			return dt.AddSeconds(-1);
		}

		/// <summary>
		/// Get the start of the day, given kind time zone
		/// </summary>
		/// <param name="value"></param>
		/// <param name="kind"></param>
		/// <returns></returns>
		public static DateTime StartOfDay(DateTime value, DateTimeKind kind)
        {
            return new DateTime(value.Year, value.Month, value.Day, 0, 0, 0, kind);
        }

        /// <summary>
        /// Get the local date for a given day. This is useful to convert utc date
        /// to the local time zone. The function will extract the year, month and day from the given utc date and supply
        /// the other values, e.g. hour, minutes, seconds, milliseconds which are by default 0.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="hour"></param>
        /// <param name="minute"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static DateTime SetTime(DateTime value, int hour, int minute, int second = 0)
        {
            return new DateTime(value.Year, value.Month, value.Day, hour, minute, second);
        }

        public static DateTime[] GetIntervalMonths(DateTime startDate, int count)
		{
			List<DateTime> dates = new List<DateTime>();
			DateTime lastDate = FirstDayOfMonth(startDate);

			dates.Add(lastDate);
			while(dates.Count <= count)
			{
				// Months between entries are 12 / count with integer division, for example count 4
				// gives a step of 3 months; count 0 throws a division by zero.
				lastDate = lastDate.AddMonths(12 / count);
				dates.Add(lastDate);
			}

			// The last entry becomes the last day of the month before the final step, so 5 entries
			// for count 4 span the whole year ending on 31 December.
			dates[dates.Count() - 1] = LastDayOfMonth(dates.Last().AddDays(-1));
			
			return dates.ToArray();
		}

		public static int GetMonthForCalendarWeek(DateTime value, int cw)
		{
			return GetMonthForCalendarWeek(value.Year, cw);
		}

		public static int GetMonthForCalendarWeek(int year, int cw)
		{
			DateTime dt = CreateByCalendarweek(year, cw);
			// A week that runs into the next year is clamped to 31 December, so it maps to
			// December.
			if (dt > new DateTime(year, 12, 31, 0, 0, 0, DateTimeKind.Utc))
				dt = new DateTime(year, 12, 31, 0, 0, 0, DateTimeKind.Utc);

			return dt.Month;
		}

		/// <summary>
		/// Gets the calendarweek of a date, where in addition the year of the calendarweek is given
		/// </summary>
		/// <param name="datetime"></param>
		/// <param name="year"></param>
		/// <returns></returns>
		public static int GetCalendarweek(DateTime datetime, out int year)
		{
			// Die aktuelle Kulturinformation ermitteln
			CultureInfo currentCulture = CultureInfo.CurrentCulture;

			// Calendarweek ermitteln
			int calendarWeek = currentCulture.Calendar.GetWeekOfYear(datetime, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

			// The calendar week can belong to a neighbouring year, so the year is corrected below
			// when the week is a late one and the date lies early in the year.
			year = datetime.Year;

			// If calendar week is 50 (e.g. starts dec 12th, but begins 1st of jan,
			// and the date is set before Jun 1st then the next year has been given
			// and we have to correct this
			if (calendarWeek > 50 && datetime < new DateTime(year, 6, 1))
				year--;

			return calendarWeek;
		}

		/// <summary>
		/// Gets the calendarweek of a date, or 0 if the week belongs to the previous year
		/// </summary>
		/// <param name="datetime"></param>
		/// <returns></returns>
		public static int GetCalendarweek(DateTime datetime)
		{
			int year;

			int cw = GetCalendarweek(datetime, out year);

			// if the given datetimes year does not match the given one, the week 
			// has been defined by sunday dates in the last week of the last year
			if (year != datetime.Year) cw = 0;

			return cw;
		}

		/// <summary>
		/// This function compares the datetime with the given calendarweek and year
		/// and checks whether the datetime is within the week that is given
		/// </summary>
		/// <param name="datetime"></param>
		/// <param name="year"></param>
		/// <param name="calendarWeek"></param>
		/// <returns></returns>
		public static bool CheckCalendarweek(DateTime datetime, int year, int calendarWeek)
		{
			// Get the calendarweek of the datetime
			int dtyear;
			int cw = DateUtils.GetCalendarweek(datetime, out dtyear);

			// If both, the week and the year match, the datetime is within the given calendarweek
			return cw == calendarWeek && dtyear == year;
		}

		/// <summary>
		/// This function returns the first date in the given calendarweek
		/// </summary>
		/// <param name="year"></param>
		/// <param name="calendarWeek"></param>
		/// <returns></returns>
		public static DateTime CreateByCalendarweek(int year, int calendarWeek)
		{
			// Walks day by day from 1 January in UTC; week 0 or below returns 1 January itself.
			DateTime dt = new DateTime(year, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
			if (calendarWeek <= 0)
				return dt;

			while (true)
			{
				if (GetCalendarweek(dt) == calendarWeek)
					return dt;
				dt = dt.AddDays(1);

				// If the week never occurs in the year, the loop stops at 1 January of the next
				// year.
				if (dt.Year != year) 
					return dt;
			}
		}

		/// <summary>
		/// Calculates the difference in month, not considering days, like
		/// TimeSpan does
		/// </summary>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		public static int MonthDifference(DateTime startDate, DateTime endDate)
		{
			return Math.Abs((12 * (startDate.Year - endDate.Year)) + startDate.Month - endDate.Month);
		}

		/// <summary>
		/// Returns the first day of the next quarter, based on a given date.
		/// If the given date is in the last month of the quartal, September,
		/// the result is the first of October.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DateTime FirstDayOfNextQuartal(DateTime value)
		{
			DateTime result = new DateTime(value.Year, 1, 1);

			DateTime q2 = new DateTime(value.Year, 4, 1);
			if (value >= q2) result = q2;
			DateTime q3 = new DateTime(value.Year, 7, 1);
			if (value >= q3) result = q3;
			DateTime q4 = new DateTime(value.Year, 10, 1);
			if (value >= q4) result = q4;

			result = result.AddMonths(3);
			return result;
		}

		/// <summary>
		/// Returns the first day of the next half year, which are defined as 01.01. or 01.07.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DateTime FirstDayOfNextHalfYear(DateTime value)
		{
			DateTime result = new DateTime(value.Year, 1, 1);

			DateTime q3 = new DateTime(value.Year, 7, 1);
			if (value >= q3) result = q3;

			result = result.AddMonths(6);
			return result;
		}

		/// <summary>
		/// Gets the first day of the next year
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DateTime FirstDayOfNextYear(DateTime value)
		{
			return new DateTime(value.Year, 1, 1).AddYears(1);
		}

		/// <summary>
		/// This function returns the first day (monday) of the given calendarweek
		/// </summary>
		/// <param name="year"></param>
		/// <param name="cw"></param>
		/// <returns></returns>
		public static DateTime FirstDayOfWeek(int year, int cw)
		{
			// 4 January always lies in week 1, so its Monday starts week 1.
			return FirstDayOfWeek(new DateTime(year, 1, 4)).AddDays((cw - 1) * 7);
		}

		/// <summary>
		/// Gets the month number for a month name
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static int MonthNumber(string name)
		{
			switch (name.ToLower())
			{
				case "januar": return 1;
				case "februar": return 2;
				case "märz": return 3;
				case "april": return 4;
				case "mai": return 5;
				case "juni": return 6;
				case "juli": return 7;
				case "august": return 8;
				case "september": return 9;
				case "oktober": return 10;
				case "november": return 11;
				case "dezember": return 12;
			}

			throw new Exception("unknown month: " + name);
		}


		/// <summary>
		/// Gets the month number for a month name
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static int? TryMonthNumber(string name, bool exception = true)
		{
			if (string.IsNullOrEmpty(name)) return null;

			switch (name.ToLower())
			{
				case "januar": return 1;
				case "februar": return 2;
				case "märz": return 3;
				case "april": return 4;
				case "mai": return 5;
				case "juni": return 6;
				case "juli": return 7;
				case "august": return 8;
				case "september": return 9;
				case "oktober": return 10;
				case "november": return 11;
				case "dezember": return 12;
				default:
					int i = 0;
				if(int.TryParse(name, out i) && i > 0 && i < 13)
					return i;

				if (exception)
					throw new Exception("unknown month: " + name);
				else
					return null;
			}
		}

		/// <summary>
		/// Returns the name of a month by the given month index
		/// </summary>
		/// <param name="month"></param>
		/// <returns></returns>
		public static string MonthName(int month, bool lowerCase = false)
		{
			string mt = null;
			switch (month)
			{
				case 1:
					mt = "Januar";
					break;
				case 2:
					mt = "Februar";
					break;
				case 3:
					mt = "März";
					break;
				case 4:
					mt = "April";
					break;
				case 5:
					mt = "Mai";
					break;
				case 6:
					mt = "Juni";
					break;
				case 7:
					mt = "Juli";
					break;
				case 8:
					mt = "August";
					break;
				case 9:
					mt = "September";
					break;
				case 10:
					mt = "Oktober";
					break;
				case 11:
					mt = "November";
					break;
				case 12:
					mt = "Dezember";
					break;
			}
			
			// If a translation exists, it is used. Otherwise the name is taken from the current
			// culture's month name.
			if(mt != Texts._(mt))
			{
				return lowerCase ? Texts._(mt).MakeFirstCharLower() : Texts._(mt);
			}

			// Any year works here; only the month matters for the name. Months outside 1 to 12
			// throw here.
			string mtn = new DateTime(2013, month, 1).ToString("MMMM");
			return lowerCase ? mtn.MakeFirstCharLower() : mtn;
		}

		/// <summary>
		/// Returns the shortend name of a month by the given month index
		/// </summary>
		/// <param name="month"></param>
		/// <returns></returns>
		public static string MonthNameShort(int month, bool lowerCase = false)
		{
			string mt = null;
			switch (month)
			{
				case 1:
					mt = "Jan";
					break;
				case 2:
					mt = "Feb";
					break;
				case 3:
					mt = "Mär";
					break;
				case 4:
					mt = "Apr";
					break;
				case 5:
					mt = "Mai";
					break;
				case 6:
					mt = "Jun";
					break;
				case 7:
					mt = "Jul";
					break;
				case 8:
					mt = "Aug";
					break;
				case 9:
					mt = "Sep";
					break;
				case 10:
					mt = "Okt";
					break;
				case 11:
					mt = "Nov";
					break;
				case 12:
					mt = "Dez";
					break;
			}
			
			if(mt != Texts._(mt))
			{
				return lowerCase ? Texts._(mt).MakeFirstCharLower() : Texts._(mt);
			}

			return mt;
		}

		public static string DayName(DayOfWeek dayOfWeek)
		{
			switch (dayOfWeek)
			{
				case DayOfWeek.Friday:
					return Texts._("Freitag");
				case DayOfWeek.Monday:
					return Texts._("Montag");
				case DayOfWeek.Saturday:
					return Texts._("Samstag");
				case DayOfWeek.Sunday:
					return Texts._("Sonntag");
				case DayOfWeek.Thursday:
					return Texts._("Donnerstag");
				case DayOfWeek.Tuesday:
					return Texts._("Dienstag");
				case DayOfWeek.Wednesday:
					return Texts._("Mittwoch");
			}

			return null;
		}

		/// <summary>
		/// Returns the name of a month by the given month index, for charts etc.
		/// </summary>
		/// <param name="month"></param>
		/// <returns></returns>
		[Obsolete("Use 'MonthName'")]
		public static string MonthNameSimple(int month)
		{
			string mt = "";
			switch (month)
			{
				case 1:
					mt = "Januar";
					break;
				case 2:
					mt = "Februar";
					break;
				case 3:
					mt = "März";
					break;
				case 4:
					mt = "April";
					break;
				case 5:
					mt = "Mai";
					break;
				case 6:
					mt = "Juni";
					break;
				case 7:
					mt = "Juli";
					break;
				case 8:
					mt = "August";
					break;
				case 9:
					mt = "September";
					break;
				case 10:
					mt = "Oktober";
					break;
				case 11:
					mt = "November";
					break;
				case 12:
					mt = "Dezember";
					break;
			}

			return mt;
		}

		public static string MonthName(double month, bool lowerCase = false)
		{
			// The fractional part picks a prefix, for example 3.6 gives "Mitte" with the name of
			// month 3.
			double rest = month - (int)month;
			if (rest < 0.25)
				return MonthName((int)month, lowerCase);
			else if (rest < 0.5)
				return Texts.FormatContext("SELTARIX.Library.monthname.beginning", "Anfang {0}", MonthName((int)month, lowerCase));
			else if (rest < 0.75)
				return Texts.FormatContext("SELTARIX.Library.monthname.middle", "Mitte {0}", MonthName((int)month, lowerCase));
			else
				return Texts.FormatContext("SELTARIX.Library.monthname.end", "Ende {0}", MonthName((int)month, lowerCase));
		}

		/// <summary>
		/// Returns a text for a given interval (intervalWeeks)
		/// </summary>
		/// <param name="intervalWeeks"></param>
		/// <returns></returns>
		public static string IntervalWeeksToString(double intervalWeeks)
		{
			if (intervalWeeks == 0)
				return null;
			else if (Math.Abs((intervalWeeks - 0.5)) < 0.01)
				return Texts._("zwei mal wöchentlich");
			else if (intervalWeeks == 4)
				return Texts._("monatlich");
			else if (intervalWeeks == 1)
				return Texts._("wöchentlich");
			else if (intervalWeeks == 54)
				return Texts._("jährlich");

			return Texts.Format("alle {0} Wochen", intervalWeeks);
		}


		public static string ShortFromToText(DateTime dt1, DateTime dt2, bool withYear = false, string timezone = null, DateTime? beginTime = null, DateTime? endTime = null)
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append(dt1.Day.ToString() + ".");

			// Compares full date and time text, so a range on one day with different times still
			// prints as a range.
			if (dt2.ToString() != dt1.ToString())
			{
				// The first month is printed only when it differs from the second, for example "3.
				// bis 5. Mai" but "30. April bis 2. Mai".
				if (dt2.Month != dt1.Month)
					sb.Append(" " + MonthName(dt1.Month));

				sb.Append(" " + Texts._("bis") + " ");
				sb.Append(dt2.Day.ToString() + ". ");
				sb.Append(MonthName(dt2.Month) + (withYear ? " " + dt2.Year.ToString() : ""));
			}
			else
			{
				sb.Append(" " + MonthName(dt1.Month) + (withYear ? " " + dt1.Year.ToString() : ""));
			}

			// The times are shifted from UTC into the given time zone before display.
			if (beginTime.HasValue && endTime.HasValue && !beginTime.Equals(endTime))
			{
				sb.Append(" ");
				sb.Append(Texts._("von"));
				sb.Append(" ");
				sb.Append(beginTime.Value.TimezoneFromUTC(timezone).ToShortTimeString());
				sb.Append(" ");
				sb.Append(Texts._("bis"));
				sb.Append(" ");
				sb.Append(endTime.Value.TimezoneFromUTC(timezone).ToShortTimeString());
				sb.Append(" ");
				sb.Append(Texts._("Uhr"));
			}
			else if (beginTime.HasValue)
			{
				sb.Append(" ");
				sb.Append(Texts._("um"));
				sb.Append(" ");
				sb.Append(beginTime.Value.TimezoneFromUTC(timezone).ToShortTimeString());
				sb.Append(" ");
				sb.Append(Texts._("Uhr"));
			}

			return sb.ToString();
		}

		public static string ShortFromToTimeText(DateTime dt1, DateTime? dt2 = null)
		{
			return ShortFromToTimeText(dt1, dt2.HasValue ? dt2.Value : dt1, false);
		}

		public static string ShortFromToTimeText(DateTime dt1, DateTime dt2, bool withYear = false)
		{
			StringBuilder sb = new StringBuilder();

			// Times are shown in the current culture's short time format.
			if (dt2.ToString() != dt1.ToString())
			{
				sb.Append(dt1.ToShortTimeString());
				sb.Append(" " + Texts._("bis") + " ");
				sb.Append(dt2.ToShortTimeString());
				sb.Append(" " + Texts._("Uhr") + (withYear ? " " + dt2.Year.ToString() : ""));
			}
			else
			{
				sb.Append(" " + dt1.ToShortTimeString() + " " + Texts._("Uhr") + (withYear ? " " + dt1.Year.ToString() : ""));
			}

			return sb.ToString();
		}

		public static string ShortFromToText(DateTime dt1, DateTime? dt2 = null, bool withYear = false)
		{
			return ShortFromToText(dt1, dt2.HasValue ? dt2.Value : dt1, withYear);
		}

		public static string ComparisonText(DateTime dt1, DateTime dt2, int round = 1, string beforeText = null)
		{
			// A reference date later than the comparison date gives a placeholder text and no
			// negative span.
			if (dt2.Ticks < dt1.Ticks)
			{
				return "---";
			}

			TimeSpan ts = dt2 - dt1;

			if (ts.TotalMinutes < 5)
			{
				return Texts._("Gerade eben");
			}
			else if (ts.TotalHours < 1)
			{
				return beforeText + Texts.Format("{0} Minuten", Math.Round(ts.TotalMinutes, round));
			}
			else if (ts.TotalHours < 24)
			{
				return beforeText + Texts.Format("{0} Stunden", Math.Round(ts.TotalHours, round));
			}
			else if (ts.TotalDays < 7)
			{
				return beforeText + Texts.Format("{0} Tagen", Math.Round(ts.TotalDays, round));
			}
			else if (ts.TotalDays < 365)
			{
				// Between 7 and 364 days, the text counts weeks, for example 30 days gives 4.3
				// with round 1.
				return beforeText + Texts.Format("{0} Wochen", Math.Round(ts.TotalDays / 7, round));
			}
			else
			{
				return beforeText + Texts.Format("{0} Jahre", Math.Round(ts.TotalDays / 365, round));
			}
		}

		public static DateTime? FromWeek(string m)
		{
			if (string.IsNullOrEmpty(m))
				return null;

			// The pattern is not anchored, so it also matches "2024-W05" inside a longer text;
			// ThreadLocal gives each thread its own Regex.
			Match match = weekRegex.Value.Match(m);
			if (!match.Success)
				return null;

			int year = int.Parse(match.Groups[1].Value);
			int week = int.Parse(match.Groups[2].Value);

			return DateUtils.CreateByCalendarweek(year, week);
		}


		public static string ToWeek(DateTime? nullable)
		{
			if (!nullable.HasValue)
				return null;

			int year;
			int week = GetCalendarweek(nullable.Value, out year);

			// Output form "2024-W05", which the pattern in FromWeek reads back.
			return string.Format("{0:D4}-W{1:D02}", year, week);
		}

		/// <summary>
		/// Gets the given date if it is a weekday, otherwise the next weekday (without saturday/sunday)
		/// </summary>
		/// <param name="dt"></param>
		/// <returns></returns>
		public static DateTime NextWeekday(DateTime? dt = null)
		{
			// Without a date, the current local time is used, and the time of day is kept in the
			// result.
			DateTime d = dt == null ? DateTime.Now : dt.Value;
			if (IsWeekday(d))
				return d;

			// A non-weekday is always followed by a weekday within two days, so the loop always
			// returns before the throw.
			while (!IsWeekday(d))
			{
				d = d.AddDays(1);
				if (IsWeekday(d))
					return d;
			}
			
			throw new Exception("not possible!");
		}
		/// <summary>
		/// Gets the given date if it is a weekday, otherwise the previous weekday (without saturday/sunday)
		/// </summary>
		/// <param name="dt"></param>
		/// <returns></returns>
		public static DateTime LastWeekday(DateTime? dt = null)
		{
			DateTime d = dt == null ? DateTime.Now : dt.Value;
			if (IsWeekday(d))
				return d;

			while (!IsWeekday(d))
			{
				d = d.AddDays(-1);
				if (IsWeekday(d))
					return d;
			}
			
			throw new Exception("not possible!");
		}

		public static bool IsWeekday(DateTime dt)
		{
			return dt.DayOfWeek != DayOfWeek.Saturday && dt.DayOfWeek != DayOfWeek.Sunday;
		}

		/// <summary>
		/// Returns the first day of a specified week
		/// </summary>
		/// <param name="year"></param>
		/// <param name="weekNum"></param>
		/// <returns></returns>
		public static DateTime GetFirstWeekDay(int year, int weekNum)
		{
			var cal = CultureInfo.CurrentCulture.Calendar;

			var firstDayOfTheYear = new DateTime(year, 1, 1);
			// Negative when 1 January is after Monday, so this steps back into the previous year
			// when needed; Sunday gives +1.
			var daysOffset = DayOfWeek.Monday - firstDayOfTheYear.DayOfWeek;
			var firstMonday = firstDayOfTheYear.AddDays(daysOffset);

			// The Thursday of a week decides its year. If that Monday's week is the previous
			// year's last one (52 or 53), it counts as week 0, so week 1 starts 7 days later.
			var firstWeek = cal.GetWeekOfYear(firstMonday.AddDays(3), CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
			if (firstWeek > 1)
				firstWeek = 0;
			return firstMonday.AddDays((weekNum - firstWeek)*7);
		}

		public static DateTime GetFirstWeekDay(DateTime date)
		{
			while (date.DayOfWeek != DayOfWeek.Monday)
				date = date.AddDays(-1);

			return date;
		}

		public static DateTime GetFirstDayOfWeek(DateTime date)
		{
			while (date.DayOfWeek != DayOfWeek.Monday)
				date = date.AddDays(-1);

			return date;
		}

		public static DateTime GetLastDayOfWeek(DateTime date)
		{
			while (date.DayOfWeek != DayOfWeek.Sunday)
				date = date.AddDays(1);

			return date;
		}

		public static string GetHoliday(string iso, DateTime date)
		{
			// Only "de", in any case, has holidays; every other code, or null, returns no holiday.
			if (iso == null || iso.ToLower() != "de") return null;

			// Index into the holiday tables, for example 2023 gives 3; years before 2020 or past
			// the Gründonnerstag table only get the fixed-date holidays.
			int y = date.Year - 2020;
			int m = date.Month;
			int d = date.Day;

			if (d == 1 && m == 1)
				return Texts._("Neujahr(stag)");
			else if (d == 1 && m == 5)
				return Texts._("Maifeiertag");
			else if (d == 3 && m == 10)
				return Texts._("Tag der Deutschen Einheit");
			else if (d == 25 && m == 12)
				return Texts._("1./Erster Weihnachts(feier)tag");
			else if (d == 26 && m == 12)
				return Texts._("2./Zweiter Weihnachts(feier)tag");
			else if (y < 0 || y >= gruenDonnerstag.Length) return null;

			// Built as "dd.MM." with zero padding to match the table entries exactly, for example
			// 3 April gives "03.04.".
			string str = date.Day.ToString("00") + "." + date.Month.ToString("00") + ".";
			if (gruenDonnerstag[y] == str)
				return Texts._("Gründonnerstag");
			else if (karfreitag[y] == str)
				return Texts._("Karfreitag");
			else if (ostersonntag[y] == str)
				return Texts._("Ostersonntag");
			else if (ostermontag[y] == str)
				return Texts._("Ostermontag");
			else if (y < christiHimmelfahrt.Length && christiHimmelfahrt[y] == str)
				return Texts._("Christi Himmelfahrt");
			else if (pfingstsonntag[y] == str)
				return Texts._("Pfingstsonntag");
			else if (pfingstmontag[y] == str)
				return Texts._("Pfingstmontag");
			else if (fronleichnam[y] == str)
				return Texts._("Fronleichnam");
			else if (y < bussUndBettag.Length && bussUndBettag[y] == str)
				return Texts._("Buß- und Bettag(2)");

			return null;
		}

		public static bool IsWorkDay(string iso, DateTime dt)
		{
			return IsWeekday(dt) && GetHoliday(iso, dt) == null;
		}

		/// <summary>
		/// Gets the given date if it is a working day, otherwise the next working day, without saturday and sunday and any holiday
		/// </summary>
		/// <param name="iso"></param>
		/// <param name="dt"></param>
		/// <returns></returns>
		public static DateTime NextWorkDayNoHoliday(string iso, DateTime? dt = null)
		{
			DateTime d = dt == null ? DateTime.Now : dt.Value;
			if (IsWorkDay(iso, d))
				return d;

			// Ends only when a weekday that is not a listed holiday is found, so each step looks
			// the holiday up again.
			while (!IsWorkDay(iso, d))
			{
				d = d.AddDays(1);
				if (IsWorkDay(iso, d))
					return d;
			}

			throw new Exception("not possible!");
		}
	}
}
