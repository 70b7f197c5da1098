using System;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Jobs "attendance journal reports" (menus BXPATAR, BXPATL, BXPAWL, BXPAJER): the reports of a day of the journal, as the client sends them.</summary>
    [Collection(ClientConsole.Collection)]
    public class AttendanceReportsJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ClientConsole myClient;
        private readonly AllocationJobTests myPlanning;

        public AttendanceReportsJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
            myPlanning = new AllocationJobTests(db);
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

        /// <summary>
        /// The add-on's start installs a permission of its own for each attendance form and the sequence diagram (the
        /// attendance forms shared the sequence diagram's ID, so none of them was installed and none could be granted).
        /// </summary>
        [Fact]
        public void EachAttendanceFormHasAPermissionOfItsOwn()
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myClient.AddOn.DBConnectionParams, true))
                Assert.Equal(6, Convert.ToInt32(tx.ExecuteScalar("SELECT COUNT(DISTINCT [PermId]) FROM [OUPT1] WHERE [FormType] IN (@a, @b, @c, @d, @e, @f)",
                    "@a", "BXPPSPSQDG", "@b", "BXPPAJA", "@c", "BXPPAJER", "@d", "BXPPATLI", "@e", "BXPPAWL", "@f", "BXPPATAR")));
        }

        /// <summary>The work log (BXPAWL) shows a booking's completed quantity as a percentage of its operation's, the order's quantity (it showed 0).</summary>
        [Fact]
        public void WorkLogShowsTheCompletedPercentOfTheOperation()
        {
            int docEntry = myPlanning.AddReleasedOrderWithOperation(myPlanning.AddWorkCenterWithShifts()); // 2 pieces
            int employee = 1000000 + new Random().Next(900000000);
            var bookings = new BxPPSDataSet.PDCBookingDataTable();
            BxPPSDataSet.PDCBookingRow booking = bookings.NewPDCBookingRow();
            booking.Code = booking.Name = "B" + myPlanning.Key;
            booking.EmployeeID = employee;
            booking.ProductionOrderDocEntry = docEntry;
            booking.ProductionOrderOperationID = "O" + myPlanning.Key;
            booking.OperationCode = "OP-" + myPlanning.Key;
            booking.PostingCode = BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete;
            booking.PostingDate = AttendanceEmployee.Day;
            booking.PostingTime = new BxTime(10, 0);
            booking.CompletedQuantity = 1m;
            booking.PersonDuration = 1800m;
            bookings.AddPDCBookingRow(booking);
            using (BxIADONETTransaction tx = myClient.AddOn.BLLModulesManager.GetBLLModule().StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO [OHEM] ([empID], [firstName], [lastName]) VALUES (@id, 'Walt', 'Log')", "@id", employee);
                tx.SaveDataTable(bookings);
                tx.Commit();
            }

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_AttendanceWorkLog());
            myClient.Send("cfl " + form + " BXPEmp " + employee);
            myClient.Send("set " + form + " BXPDt 20250304");
            myClient.Send("set " + form + " BXPTm 1200");
            myClient.Send("click " + form + " BXPRfrsh");
            string rows = myClient.Send("rows " + form + " BXPGrid");
            myClient.Send("close " + form);
            // operation, order, posting code, completed percent, start, finish, duration
            Assert.Matches(@"\| OP-" + myPlanning.Key + @" \| \d+ \| " + (int)BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete + @" \| 50 \| 0930 \| 1000 \|", rows);
        }
    }
}
