/*
 * Checks CronExpresssionHelper in both directions. The first theory builds an expression from
 * schedule choices and compares it with the expected Quartz string. It has Quartz parse that
 * string, then reads it back through the string constructor and compares every property. A second
 * theory covers empty and six-field expressions, and a fact checks how the next run is formatted
 * in the current culture.
 */
using System;
using System.Globalization;
using System.Threading;
using Quartz;
using Xunit;

namespace Torritix.Services.PHome.Console.Common.Tests
{
    public class CronExpresssionHelperTests
    {
        /// <summary>
        /// BiWeekly ignores the weekday and repeats every 14 days from the first of the month
        /// (1/14), and Never gives an empty string.
        /// </summary>
        [Theory]
        [InlineData(ScheduleCategory.Weekly, 9, 30, Meridiem.AM, DayOfWeek.Wednesday, MonthlyDayPosition.First, MonthPeriod.Monthly, WeekPeriod.Weekly, "0 30 9 ? * WED *")]
        [InlineData(ScheduleCategory.Weekly, 3, 0, Meridiem.PM, DayOfWeek.Monday, MonthlyDayPosition.First, MonthPeriod.Monthly, WeekPeriod.BiWeekly, "0 0 15 1/14 * ? *")]
        [InlineData(ScheduleCategory.Monthly, 2, 15, Meridiem.PM, DayOfWeek.Tuesday, MonthlyDayPosition.Second, MonthPeriod.Monthly, WeekPeriod.Weekly, "0 15 14 ? 1/1 TUE#2 *")]
        [InlineData(ScheduleCategory.Monthly, 11, 0, Meridiem.AM, DayOfWeek.Friday, MonthlyDayPosition.Last, MonthPeriod.Monthly, WeekPeriod.Weekly, "0 0 11 ? 1/1 FRIL *")]
        [InlineData(ScheduleCategory.Monthly, 6, 45, Meridiem.AM, DayOfWeek.Sunday, MonthlyDayPosition.Fourth, MonthPeriod.Quarterly, WeekPeriod.Weekly, "0 45 6 ? 1/3 SUN#4 *")]
        [InlineData(ScheduleCategory.Never, 0, 0, Meridiem.AM, DayOfWeek.Monday, MonthlyDayPosition.First, MonthPeriod.Monthly, WeekPeriod.Weekly, "")]
        public void GetCronExpressionBuildsTheExpressionThatReadsBackTheSchedule(ScheduleCategory category, int hour, int minute, Meridiem meridiem, DayOfWeek day, MonthlyDayPosition position, MonthPeriod monthPeriod, WeekPeriod weekPeriod, string expected)
        {
            string expression = new CronExpresssionHelper().GetCronExpression(category, new DateTime(2026, 1, 1, hour, minute, 0), meridiem, day, position, monthPeriod, weekPeriod);

            Assert.Equal(expected, expression);
            // An empty expression skips parsing, since Quartz cannot parse it.
            Assert.True(expression.Length == 0 || CronExpression.TryParse(expression, out _));
            // The hour is passed in 12-hour form, so 3 PM is written as 15 in the expression but
            // read back as "3" with Meridiem.PM.
            AssertSchedule(new CronExpresssionHelper(expression), category, hour.ToString(), meridiem, day, position, monthPeriod, weekPeriod);
        }

        [Theory]
        [InlineData("", ScheduleCategory.Never)]
        [InlineData("0 30 15 ? 1/3 WED#2", ScheduleCategory.Weekly)]
        public void ReadingAnEmptyOrShortExpressionGivesTheDefaults(string expression, ScheduleCategory category)
        {
            // The six-field expression has no year field and reads back as Weekly with every other
            // property at its default, although it names 1/3 and WED#2.
            AssertSchedule(new CronExpresssionHelper(expression), category, "0", Meridiem.AM, DayOfWeek.Monday, MonthlyDayPosition.First, MonthPeriod.Monthly, WeekPeriod.Weekly);
        }

        [Fact]
        public void GetNextTriggerTimeFormatsTheNextRunInTheUserCulture()
        {
            Assert.Equal(string.Empty, CronExpresssionHelper.GetNextTriggerTime(""));

            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // The year 2099 pins the run to the first Wednesday of that year, written in the en-US
            // long date pattern with no time.
            Assert.Equal("Wednesday, January 7, 2099", CronExpresssionHelper.GetNextTriggerTime("0 0 9 ? * WED 2099"));
            // A specific culture is left as it is.
            Assert.Equal("en-US", Thread.CurrentThread.CurrentCulture.Name);

            Thread.CurrentThread.CurrentCulture = new CultureInfo("ja");
            string japanese = CronExpresssionHelper.GetNextTriggerTime("0 0 9 ? * WED 2099");
            Assert.StartsWith("2099年1月7日", japanese);
            Assert.EndsWith(" 水曜日", japanese);
            // The neutral culture ja is replaced by ja-JP on the thread, and the Japanese long
            // date begins with the date and ends with the weekday.
            Assert.Equal("ja-JP", Thread.CurrentThread.CurrentCulture.Name);
        }

        private static void AssertSchedule(CronExpresssionHelper helper, ScheduleCategory category, string time, Meridiem meridiem, DayOfWeek day, MonthlyDayPosition position, MonthPeriod monthPeriod, WeekPeriod weekPeriod)
        {
            Assert.Equal(category, helper.Category);
            Assert.Equal(time, helper.Time);
            Assert.Equal(meridiem, helper.AMPM);
            Assert.Equal(day, helper.Day);
            Assert.Equal(position, helper.DayPosition);
            Assert.Equal(monthPeriod, helper.ScheduleMonthPeriod);
            Assert.Equal(weekPeriod, helper.ScheduleWeekPeriod);
        }
    }
}
