/*
 * Runs the library once from start to end. It builds a cron expression from schedule choices,
 * reads it back into its parts and its next run time, and prints them. It then installs, checks
 * and uninstalls the DIS application of site OME in a temporary IIS configuration file.
 */
using System;
using System.IO;
using Torritix.Services.PHome.Console.Common;

namespace Example
{
    /// <summary>
    /// Uses each job of the library once, the website ones on a temporary applicationHost.config
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            // The tests' cases show 2 PM as hour 14, Quarterly as 1/3 and last Friday as FRIL,
            // which points here to 0 30 14 ? 1/3 FRIL *.
            string expression = new CronExpresssionHelper().GetCronExpression(ScheduleCategory.Monthly, new DateTime(2026, 1, 1, 2, 30, 0), Meridiem.PM, DayOfWeek.Friday, MonthlyDayPosition.Last, MonthPeriod.Quarterly, WeekPeriod.Weekly);
            CronExpresssionHelper schedule = new CronExpresssionHelper(expression);
            Console.WriteLine(string.Format("Cron expression: {0}", expression));
            // Time holds only the hour in 12-hour form, so the minutes are written into the format
            // as a fixed :30.
            Console.WriteLine(string.Format("Read back: {0} {1} {2} {3}:30 {4}, {5}", schedule.ScheduleMonthPeriod, schedule.DayPosition, schedule.Day, schedule.Time, schedule.AMPM, schedule.Category));
            Console.WriteLine(string.Format("Next run: {0}", CronExpresssionHelper.GetNextTriggerTime(expression)));
            Console.WriteLine(string.Format("Plug-in service: {0}", HostedService.EndpointAddress));

            string configPath = Path.GetTempFileName();
            File.WriteAllText(configPath, "<configuration><system.applicationHost><sites><site name=\"OME\"><application path=\"/\" /></site></sites></system.applicationHost></configuration>");
            // Set before any Website call, so the ServerManager edits this file and not
            // applicationHost.config in the working directory.
            Environment.SetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG", configPath);
            Website website = new Website();
            website.InstallDISApplication("OME", "/srv/dis", "DIS");
            Console.WriteLine(string.Format("Installed, DIS exists: {0}", website.DoesDISExists("OME", "DIS")));
            // Shows the added /DIS application and the OME/DIS location with its authentication
            // settings.
            Console.WriteLine(File.ReadAllText(configPath));
            website.UninstallDISApplication("OME", "DIS");
            Console.WriteLine(string.Format("Uninstalled, DIS exists: {0}", website.DoesDISExists("OME", "DIS")));
            File.Delete(configPath);
        }
    }
}
