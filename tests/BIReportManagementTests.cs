using System;
using BI_Report_Management;
using Xunit;

namespace Tests
{
    public class BIReportManagementTests
    {
        [Fact]
        public void LastDayOfMonth_HandlesMonthEndsAndLeapYears()
        {
            Assert.Equal(new DateTime(2024, 2, 29), new DateTime(2024, 1, 31).AddMonths(1).LastDayOfMonth());
            Assert.Equal(new DateTime(2023, 2, 28), new DateTime(2023, 2, 1).LastDayOfMonth());
            Assert.Equal(new DateTime(2026, 12, 31), new DateTime(2026, 12, 31).LastDayOfMonth());
        }
    }
}
