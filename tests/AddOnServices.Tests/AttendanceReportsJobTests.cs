using System;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Jobs "attendance journal reports" (menus BXPATAR, BXPATL, BXPAJER): the reports of a day of the journal, as the client sends them.</summary>
    [Collection(ClientConsole.Collection)]
    public class AttendanceReportsJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ClientConsole myClient;

        public AttendanceReportsJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
        }

        private void SetTimeStamp(int employeeID, string from, string to)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myClient.AddOn.DBConnectionParams, false))
            {
                tx.ExecuteSQL("UPDATE [@BXPATTENDANCELOG] SET [U_BXPTimeStamp] = @to WHERE [U_BXPEmployeeID] = @id AND [U_BXPTimeStamp] = @from", "@to", to, "@id", employeeID, "@from", from);
                tx.Commit();
            }
        }

        /// <summary>
        /// The time account report gives the day's plan, attendance and break; the attendance list shows the employee in at
        /// 14:00; an entry changed outside the add-on makes the time account report open the error report, which lists it.
        /// </summary>
        [Fact]
        public void ReportsShowTheDayOfTheJournalAndTheErrorReportAChangedEntry()
        {
            AttendanceEmployee employee = new AttendanceEmployee(myClient.AddOn);
            DateTime day = AttendanceEmployee.Day;
            employee.Add(day.AddHours(7.5), true);
            employee.Add(day.AddHours(12), false);
            employee.Add(day.AddHours(12.5), true);
            employee.Add(day.AddHours(16), false);

            string report = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_AttendanceTimeAccountReport());
            myClient.Send("cfl " + report + " BXPEmp " + employee.EmployeeID);
            myClient.Send("set " + report + " BXPDtFr 20250304");
            myClient.Send("click " + report + " BXPRfrsh");
            // plan in, out, break, duration; actual in, out, break, duration; calculated in, out, break, duration; difference
            Assert.Contains("| 08:00 | 16:00 | 00:00 | 08:00 | 07:30 | 16:00 | 00:30 | 08:00 | 08:00 | 16:00 | 00:00 | 08:00 | 00:00",
                Regex.Match(myClient.Send("rows " + report + " BXPJava"), @"\| 4#" + employee.EmployeeID + " \\|.*").Value);

            string list = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_AttendanceList());
            myClient.Send("set " + list + " BXPDep " + employee.EmployeeID);
            myClient.Send("set " + list + " BXPDt 20250304");
            myClient.Send("set " + list + " BXPTm 1400");
            myClient.Send("click " + list + " BXPRfrsh");
            Assert.Matches(@"\| " + employee.EmployeeID + @" \| Ann Clock \| \S*GreenFlag.bmp \|  \|  \| 0730 \|  \| 0730 \|  \| 0800 \| 1600 \|", myClient.Send("rows " + list + " BXPGrid"));
            myClient.Send("close " + list);

            SetTimeStamp(employee.EmployeeID, "20250304073000", "20250304071500");
            string answer = myClient.Send("click " + report + " BXPRfrsh");
            SetTimeStamp(employee.EmployeeID, "20250304071500", "20250304073000");
            Assert.Contains(L.ThereWereIntegrityErrorsInAttendanceLog, answer);
            string errors = Regex.Match(answer, @"form opened: (BXPPAJER\S*)").Groups[1].Value;
            Assert.Contains(" | " + employee.EmployeeID + " | Ann Clock | Y | 20250304 | 0715 |", myClient.Send("rows " + errors + " BXPGrid"));
            myClient.Send("close " + errors);
            myClient.Send("close " + report);
        }
    }
}
