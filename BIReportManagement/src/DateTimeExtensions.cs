/*
 * Returns the last day of a date's month, keeping its time of day.
 */
using System; // DateTime

namespace BI_Report_Management
{
    public static class DateTimeExtensions
    {
        public static DateTime LastDayOfMonth(this DateTime date)
        {
            // Step to day 1 first so AddMonths never clamps a 31st into a shorter month.
            DateTime tmp = date.AddDays(1 - date.Day);
            tmp = tmp.AddMonths(1);
            return tmp.AddDays(-1);
        }
    }
}
