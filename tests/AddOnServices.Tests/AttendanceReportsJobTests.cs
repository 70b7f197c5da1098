using System;
using BxLibCore;
using Xunit;
using Attendance = ValmeTor.BxPPSForms.Frm_AttendanceTimeAccountReport.AttendanceDescriptor;

namespace AddOnServices.Tests
{
    /// <summary>Jobs "attendance journal reports" (menus BXPATAR, BXPATL): the day's attendance the time account report and the attendance list read from the journal.</summary>
    public class AttendanceReportsJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();

        public AttendanceReportsJobTests(CompanyDatabase db)
        {
            myApp.BrokerConnect(db.Params);
        }

        private static int Minutes(BxTime time)
        {
            return time.Hour * 60 + time.Minute;
        }

        [Fact]
        public void DayOfTheJournalGivesFirstInLastOutWorkAndBreak()
        {
            AttendanceEmployee employee = new AttendanceEmployee(myApp);
            DateTime day = DateTime.Today.AddDays(-2);
            employee.Add(day.AddHours(8), true);
            employee.Add(day.AddHours(12), false);
            employee.Add(day.AddHours(12.5), true);
            employee.Add(day.AddHours(16), false);

            Attendance attendance = new Attendance(myApp, employee.EmployeeID, day, new BxTime(23, 59));
            Assert.True(attendance.HasValidData);
            Assert.True(attendance.HasBookAtEnd);
            Assert.Equal(8 * 60, Minutes(attendance.FirstIn));
            Assert.Equal(16 * 60, Minutes(attendance.LastOut));
            Assert.Equal(7 * 60 + 30, Minutes(attendance.Duration));
            Assert.Equal(30, Minutes(attendance.Break));

            // up to 14:00 the employee is still in since 12:30: the day is closed at the bound
            Attendance untilTwo = new Attendance(myApp, employee.EmployeeID, day, new BxTime(14, 0));
            Assert.False(untilTwo.HasBookAtEnd);
            Assert.Equal(14 * 60, Minutes(untilTwo.LastOut));
            Assert.Equal(5 * 60 + 30, Minutes(untilTwo.Duration));
        }
    }
}
