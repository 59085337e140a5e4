/*
 * Builds Quartz cron expressions from a weekly, bi-weekly or monthly schedule, reads such
 * expressions back into schedule settings, and formats the next firing date. The seven cron fields
 * are kept as private string properties. The constructors fill them with defaults or from an
 * existing expression, and the read-only properties decode them. GetCronExpression rewrites them
 * through the Set* helpers and then joins them. Seconds and year are never rewritten and stay "0"
 * and "*". The static GetNextTriggerTime ignores instance state: it parses an expression with
 * Quartz and renders the next fire time in the user's date culture.
 */
using System;
using System.Threading;
using Torritix.Services.PHome.Common;
using Torritix.Services.PHome.Localization.UI;
using Quartz;

namespace Torritix.Services.PHome.Console.Common
{
    /// <summary>
    /// Convert to Cron expression from defined time schedule
    /// Convert back the schedule time to a more readable format
    /// </summary>
    public class CronExpresssionHelper
    {
        #region Constants
        /// <summary>
        /// With arguments (period, '/') this yields, for example, "1/3": start in month 1 and
        /// repeat every N months.
        /// </summary>
        private const string MONTH_FIELD_FORMAT = "1{1}{0}";
        /// <summary>
        /// With arguments (day, position, '#') this gives, for example, "TUE#2", which is Quartz's
        /// nth weekday of the month.
        /// </summary>
        private const string DAY_OF_WEEK_FORMAT = "{0}{2}{1}";
        private const char CRON_STRING_SEPARATOR = ' ';
        private const char DAY_OF_WEEK_SEPARATOR = '#';
        private const char MONTH_FIELD_SEPARATOR = '/';
        /// <summary>
        /// Seven fields joined by argument 7, the space separator, for example "0 30 15 ? 1/3 TUE#2
        /// *".
        /// </summary>
        private const string CRON_EXPRESSION_FORMAT = "{0}{7}{1}{7}{2}{7}{3}{7}{4}{7}{5}{7}{6}";
        #endregion

        #region Private Fields
        /// <summary>
        /// Null or empty means no schedule, and Category then reports Never.
        /// </summary>
        private string cronExpression;

        /// <summary>
        /// Fields in Quartz order: seconds, minutes, hours, day of month, month, day of week, year.
        /// </summary>
        private string SecondsField { get; set; }
        private string MinutesField { get; set; }
        private string HoursField { get; set; }
        private string DayOfMonthField { get; set; }
        private string MonthField { get; set; }
        private string DayOfWeekField { get; set; }
        private string YearField { get; set; }
        #endregion


        #region Public Members
        public ScheduleCategory Category
        {
            get
            {
                // Month "*" is written only for weekly schedules, while a monthly one stores
                // "1/N". A stored expression that did not have seven parts keeps the defaults and
                // so reads as Weekly.
                return string.IsNullOrEmpty(cronExpression) ? ScheduleCategory.Never : MonthField.Equals("*") ? ScheduleCategory.Weekly : ScheduleCategory.Monthly;
            }
        }

        public DayOfWeek Day
        {
            get
            {
                switch (Category)
                {
                    case ScheduleCategory.Monthly:
                        // A monthly "last" value such as "FRIL" has no '#', so its first three
                        // letters give the day; "TUE#2" is split and yields "TUE".
                        if (DayOfWeekField.IndexOf(DAY_OF_WEEK_SEPARATOR) == -1)
                        {
                            return GetDayOfWeek(DayOfWeekField.Substring(0, 3));
                        }
                        return GetDayOfWeek(DayOfWeekField.Split(DAY_OF_WEEK_SEPARATOR)[0]);
                    case ScheduleCategory.Weekly:
                        switch (ScheduleWeekPeriod)
                        {
                            // Bi-weekly schedules store "?" as the day of week, so no day can be
                            // recovered and Monday is reported.
                            case WeekPeriod.BiWeekly:
                                return DayOfWeek.Monday;
                            case WeekPeriod.Weekly:
                                return GetDayOfWeek(DayOfWeekField);
                        }
                        break;
                }
                return DayOfWeek.Monday;
            }
        }

        public Meridiem AMPM
        {
            get
            {
                if (Category != ScheduleCategory.Never)
                {
                    // Hours are stored as 0–23, so "15" reads as PM and "9" as AM.
                    return Convert.ToInt32(HoursField) < 12 ? Meridiem.AM : Meridiem.PM;
                }
                return Meridiem.AM;
            }
        }

        public string Time
        {
            get
            {
                if (Category != ScheduleCategory.Never)
                {
                    // Returns only the hour, in 12-hour form: "9" stays "9", "15" becomes "3" and
                    // "12" becomes "0". Minutes are not included.
                    return Convert.ToInt32(HoursField) < 12 ? HoursField : (Convert.ToInt32(HoursField) - 12).ToString();
                }
                return "0";
            }
        }

        public MonthlyDayPosition DayPosition
        {
            get
            {
                switch (Category)
                {
                    case ScheduleCategory.Monthly:
                        // No '#' means the "L" form, the last such weekday of the month. Otherwise
                        // the number after '#' maps directly onto the enum, so "TUE#2" gives
                        // Second.
                        if (DayOfWeekField.IndexOf(DAY_OF_WEEK_SEPARATOR) == -1)
                        {
                            return MonthlyDayPosition.Last;
                        }
                        return (MonthlyDayPosition)Convert.ToInt32(DayOfWeekField.Split(DAY_OF_WEEK_SEPARATOR)[1]);
                }
                return MonthlyDayPosition.First;
            }
        }

        public MonthPeriod ScheduleMonthPeriod
        {
            get
            {
                switch (Category)
                {
                    case ScheduleCategory.Monthly:
                        // Reads the step after '/': "1/3" gives 3, which is Quarterly.
                        return (MonthPeriod)Convert.ToInt32(MonthField.Split(MONTH_FIELD_SEPARATOR)[1]);
                }
                return MonthPeriod.Monthly;
            }
        }

        public WeekPeriod ScheduleWeekPeriod
        {
            get
            {
                // Day of month "?" means weekly, and a monthly schedule also stores "?" here;
                // "1/14" means bi-weekly.
                return Category != ScheduleCategory.Never ? (DayOfMonthField.Equals("?") ? WeekPeriod.Weekly : WeekPeriod.BiWeekly) : WeekPeriod.Weekly;
            }
        }
        #endregion


        #region Constructors
        /// <summary>
        /// The defaults describe midnight every Monday.
        /// </summary>
        public CronExpresssionHelper()
        {
            SecondsField = "0";
            MinutesField = "0";
            HoursField = "0";
            DayOfMonthField = "?";
            MonthField = "*";
            DayOfWeekField = "MON";
            YearField = "*";
        }

        /// <summary>
        /// Splits on single spaces and copies fields only from a seven-part expression. Parts 0
        /// (seconds) and 6 (year) are ignored and keep their defaults. Any other shape keeps all
        /// defaults while the string is still stored.
        /// </summary>
        public CronExpresssionHelper(string expression)
            : this()
        {
            cronExpression = expression;

            if (!string.IsNullOrEmpty(cronExpression))
            {
                string[] attributes = expression.Split(CRON_STRING_SEPARATOR);
                if (attributes.Length == 7)
                {
                    MinutesField = attributes[1];
                    HoursField = attributes[2];
                    DayOfMonthField = attributes[3];
                    MonthField = attributes[4];
                    DayOfWeekField = attributes[5];
                }
            }
        }
        #endregion

        /// <summary>
        /// Cron Expression is mainly used for scheduling.
        /// This method constructs the Cron Expression for Monthly and Weekly based on the Time set by the user.
        /// Cron Expression is like SEC MIN HOURS DAY_OF_MONTH MONTH DAY_OF_WEEK YEAR.
        /// Refer http://quartznet.sourceforge.net/tutorial/lesson_6.html for more info
        /// </summary>
        /// <param name="scheduleCategory">Monthly,Weekly,Never</param>
        /// <param name="time">24 Hour date format</param>
        /// <param name="meridiem">AM or PM 12 Hour format</param>
        /// <param name="day">SundaySaturday</param>
        /// <param name="weekPeriod">Half Monthly Or Monthly</param>
        public string GetCronExpression(ScheduleCategory scheduleCategory, DateTime time, Meridiem meridiem, DayOfWeek day, MonthlyDayPosition monthlyDayPosition, MonthPeriod monthPeriod, WeekPeriod weekPeriod)
        {
            // Never clears the stored expression, so Category reads Never afterwards; the field
            // values are left unchanged.
            if (scheduleCategory == ScheduleCategory.Never)
            {
                cronExpression = string.Empty;
            }
            else
            {
                // For Weekly and Monthly each setter overwrites its field, and then all seven
                // fields are joined. Example: Weekly/Weekly at 9:05 AM on Friday gives "0 5 9 ? *
                // FRI *", and Weekly/BiWeekly at the same time gives "0 5 9 1/14 * ? *".
                SetTimeFields(time, meridiem);
                SetDayOfMonth(scheduleCategory, weekPeriod);
                SetMonthField(scheduleCategory, monthPeriod);
                SetDayOfWeek(scheduleCategory, day, monthlyDayPosition, weekPeriod);

                cronExpression = string.Format(CRON_EXPRESSION_FORMAT, SecondsField, MinutesField, HoursField, DayOfMonthField, MonthField, DayOfWeekField, YearField, CRON_STRING_SEPARATOR);
            }
            return cronExpression;
        }

        private void SetTimeFields(DateTime time, Meridiem meridiem)
        {
            MinutesField = time.Minute.ToString();
            switch (meridiem)
            {
                case Meridiem.AM:
                    HoursField = time.Hour.ToString();
                    break;
                case Meridiem.PM:
                    // Adds 12 hours and keeps the hour part, so 3 PM becomes 15; the hour wraps
                    // past midnight, so an input hour of 15 becomes 3.
                    HoursField = time.AddHours(12).Hour.ToString();
                    break;
            }
        }

        private void SetDayOfMonth(ScheduleCategory scheduleCategory, WeekPeriod weekPeriod)
        {
            switch (scheduleCategory)
            {
                case ScheduleCategory.Weekly:
                    switch (weekPeriod)
                    {
                        case WeekPeriod.Weekly:
                            DayOfMonthField = "?";
                            break;
                        case WeekPeriod.BiWeekly:
                            // Starting on day 1 and repeating every 14 days fires on days 1, 15
                            // and 29 of each month. Quartz needs '?' in the day-of-week field when
                            // day of month is set, and SetDayOfWeek writes it.
                            DayOfMonthField = "1/14";
                            break;
                    }
                    break;
                case ScheduleCategory.Monthly:
                    DayOfMonthField = "?";
                    break;
            }
        }

        private void SetMonthField(ScheduleCategory scheduleCategory, MonthPeriod monthPeriod)
        {
            switch (scheduleCategory)
            {
                case ScheduleCategory.Weekly:
                    MonthField = "*";
                    break;
                case ScheduleCategory.Monthly:
                    // (int)Quarterly is 3, which gives "1/3".
                    MonthField = string.Format(MONTH_FIELD_FORMAT, ((int)monthPeriod).ToString(), MONTH_FIELD_SEPARATOR);
                    break;
            }
        }

        private void SetDayOfWeek(ScheduleCategory scheduleCategory, DayOfWeek day, MonthlyDayPosition monthlyDayPosition, WeekPeriod weekPeriod)
        {
            switch (scheduleCategory)
            {
                case ScheduleCategory.Weekly:
                    switch (weekPeriod)
                    {
                        case WeekPeriod.Weekly:
                            // Day names become three uppercase letters, so "Friday" gives "FRI";
                            // GetDayOfWeek reverses this.
                            DayOfWeekField = day.ToString().Substring(0, 3).ToUpper();
                            break;
                        case WeekPeriod.BiWeekly:
                            DayOfWeekField = "?";
                            break;
                    }
                    break;
                case ScheduleCategory.Monthly:
                    switch (monthlyDayPosition)
                    {
                        case MonthlyDayPosition.Last:
                            // The Quartz "L" suffix marks the last such weekday of the month, for
                            // example "FRIL".
                            DayOfWeekField = string.Format("{0}{1}", day.ToString().Substring(0, 3).ToUpper(), "L");
                            break;
                        default:
                            // Positions 1–4 become "#n", so the second Tuesday is "TUE#2".
                            DayOfWeekField = string.Format(DAY_OF_WEEK_FORMAT, day.ToString().Substring(0, 3).ToUpper(), ((int)monthlyDayPosition).ToString(), DAY_OF_WEEK_SEPARATOR);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Given a three-letter day of week, return the DayOfWeek enum
        /// </summary>
        private DayOfWeek GetDayOfWeek(string shortDayName)
        {
            // Matching ignores case, and any unrecognized text falls back to Monday.
            switch (shortDayName.ToUpper())
            {
                case "MON":
                    return DayOfWeek.Monday;
                case "TUE":
                    return DayOfWeek.Tuesday;
                case "WED":
                    return DayOfWeek.Wednesday;
                case "THU":
                    return DayOfWeek.Thursday;
                case "FRI":
                    return DayOfWeek.Friday;
                case "SAT":
                    return DayOfWeek.Saturday;
                case "SUN":
                    return DayOfWeek.Sunday;
                default:
                    return DayOfWeek.Monday;
            }
        }

        /// <summary>
        /// Extracts the next time of the trigger to be fired for the input cron expression string
        /// </summary>
        /// <param name="cronStr">Input Cron Expression string</param>
        /// <returns>Formatted date string</returns>
        public static string GetNextTriggerTime(string cronStr)
        {
            // Null or empty means Never, so there is no next time to show.
            if (string.IsNullOrEmpty(cronStr))
                return string.Empty;

            // Captures the output culture before the thread is switched to en-US for parsing. The
            // finally block restores both culture and UI culture to this captured culture, which
            // may differ from the thread's culture on entry.
            System.Globalization.CultureInfo cultureInfo = PluginExtension.GetCultureForDateFormatting(Thread.CurrentThread.CurrentCulture);
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");

            try
            {
                CronExpression cron = new CronExpression(cronStr);
                string triggerTime = "";
                // Asks for the first firing after the current UTC instant and converts it to local
                // time; .Value assumes Quartz found one.
                DateTimeOffset nextTriggerTime = cron.GetNextValidTimeAfter(DateTime.Now.ToUniversalTime()).Value.ToLocalTime();

                // Japanese (1041) and Chinese (2052) use their long date pattern followed by the
                // weekday name. Other cultures get a fixed weekday, month, day, year pattern
                // rendered in the captured culture.
                if (cultureInfo.LCID == (int)CultureLCID.Japanese || cultureInfo.LCID == (int)CultureLCID.Chinese)
                {
                    triggerTime = nextTriggerTime.ToString(cultureInfo.DateTimeFormat.LongDatePattern, cultureInfo);
                    triggerTime += nextTriggerTime.ToString(" dddd", cultureInfo);
                }
                else
                {
                    triggerTime = nextTriggerTime.ToString(@"dddd, MMMM d, yyyy", cultureInfo);
                }
                return triggerTime;
            }
            catch (ArgumentException argumentException)
            {
                // Only this message, raised for a local time skipped by a daylight-saving change,
                // maps to a localized error label. Any other ArgumentException falls through to an
                // empty string, and other exception types propagate once the finally block has
                // run.
                if (argumentException.Message.Contains("The supplied DateTime represents an invalid time."))
                {
                    return TroubleshootingCredentails.LBL_ERROR_DST_START_TIME;
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
            }

            return string.Empty;
        }
    }
}
