/*
 * Enumerations shared by the console code: schedule choices that CronExpresssionHelper converts to
 * and from cron fields, culture identifiers for date formatting, and registry entry names. Several
 * carry explicit numbers that are written into cron text.
 */
namespace Torritix.Services.PHome.Console.Common
{
    public enum ScheduleCategory
    {
        Monthly,
        Weekly,
        Never
    }

    public enum WeekPeriod
    {
        Weekly,
        BiWeekly
    }

    public enum MonthlyDayPosition
    {
        /// <summary>
        /// Values 1–4 are written as the number after '#' in the day-of-week field; Last (5) is
        /// written as an "L" suffix instead.
        /// </summary>
        First = 1,
        Second,
        Third,
        Fourth,
        Last
    }

    public enum Meridiem
    {
        AM,
        PM
    };

    public enum MonthPeriod
    {
        /// <summary>
        /// The number is the month step N in "1/N".
        /// </summary>
        Monthly   = 1,
        Quarterly = 3,
    };

    public enum CultureLCID
    {
        /// <summary>
        /// Compared with CultureInfo.LCID when formatting trigger dates.
        /// </summary>
        Japanese = 1041,
        Chinese  = 2052,
    };

    public enum RegistryEntry
    {
        OMEInstallDirectory,
        InstallDirectory,
        LogDirectory,
        ReportsDirectory
    }
}
