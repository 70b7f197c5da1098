/*
 * Tests the holiday calendar against the database. Each test inserts a calendar code with a
 * weekend range and one holiday into OHLD and HLD1, and commits it in its own transaction. It then
 * builds a BxPPSHolidays for that code and checks its weekend, holiday and workday answers.
 */
using System;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;
using ValmeTor.BusinessServiceFramework;
using Xunit;

namespace Holidays.Tests
{
    /// <summary>The holiday calendar built from a calendar's OHLD record (weekend codes) and HLD1 dates.</summary>
    public class HolidaysTests
    {
        private readonly BxDBConnectionParams myParams = BxDBConnectionParams.FromSettings();
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own random calendar
        /// code and repeated runs do not collide on the key.
        /// </summary>
        private readonly string myCode = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private BxPPSHolidays Calendar(string weekendFrom, string weekendTo)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL("INSERT INTO OHLD (HldCode, WndFrm, WndTo) VALUES (@c, @f, @t)", "@c", myCode, "@f", weekendFrom, "@t", weekendTo);
                // Start and end date are the same, so the holiday covers the single day
                // 2026-12-24.
                tx.ExecuteSQL("INSERT INTO HLD1 (HldCode, StrDate, EndDate) VALUES (@c, @d, @d)", "@c", myCode, "@d", new DateTime(2026, 12, 24));
                // The calendar is built from the connection parameters rather than this
                // transaction, so the rows are committed before it is created.
                tx.Commit();
            }
            return new BxPPSHolidays(BxPPS_BLLModulesManager.Get(myParams), myParams, myCode);
        }

        [Fact]
        public void SaturdayAndSundayWeekendIsSkippedWithTheHolidays()
        {
            // Codes 6 and 7 are Saturday and Sunday; 2026-12-24 is a Thursday holiday.
            BxPPSHolidays holidays = Calendar("6", "7");
            // 2026-12-26 is the Saturday after the Thursday holiday.
            Assert.True(holidays.IsWeekend(new DateTime(2026, 12, 26)));
            Assert.False(holidays.IsWeekend(new DateTime(2026, 12, 25)));
            Assert.True(holidays.IsHoliday(new DateTime(2026, 12, 24)));
            // Counting from Wednesday the 23rd: the 24th is a holiday, Friday the 25th is workday
            // 1, the 26th and 27th are weekend days, and Monday the 28th is workday 2.
            Assert.Equal(new DateTime(2026, 12, 28), holidays.GetWorkdayFrom(new DateTime(2026, 12, 23), 2));
        }

        [Fact]
        public void WeekendWrappingOverTheWeekEndCoversSundayToMonday()
        {
            // From Sunday (7) to Monday (1): the range wraps past the end of the week.
            BxPPSHolidays holidays = Calendar("7", "1");
            Assert.True(holidays.IsWeekNonWorkingDay(DayOfWeek.Sunday));
            Assert.True(holidays.IsWeekNonWorkingDay(DayOfWeek.Monday));
            Assert.False(holidays.IsWeekNonWorkingDay(DayOfWeek.Saturday));
        }
    }
}
