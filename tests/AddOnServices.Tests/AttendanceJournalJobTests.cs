/*
 * Sets up a test employee with a department and a shift plan of their own, then drives the
 * attendance journal administration form through the client console's text commands.
 * AttendanceEmployee writes the shift day type, shift, plan, every 2025 plan day, the department
 * and the employee to the company database. Add can insert signed attendance rows directly. The
 * test adds an entry through the entry form, finds it in the grid, sees the same time refused,
 * cancels it, and then reads the database to confirm the single row's cancellation and signature.
 */
using System;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// An employee in a department of their own, on a shift plan of their own whose every day of 2025 has a shift from 8:00
    /// to 16:00, and attendance entries added for them as Frm_AddAttendanceJournalEntry adds them.
    /// </summary>
    internal class AttendanceEmployee
    {
        /// <summary>
        /// 4 March 2025, the date AddEntry types as 20250304 and the day the final query reads.
        /// </summary>
        public static readonly DateTime Day = new DateTime(2025, 3, 4);
        private readonly ValmeTor.ValmeTor myApp;
        private readonly BxPPSBLLModule myModule;
        /// <summary>
        /// Random().Next(900000000) yields 0 to 899999999, so IDs run from 1000000 to 900999999 and
        /// always have at least seven digits.
        /// </summary>
        public readonly int EmployeeID = 1000000 + new Random().Next(900000000);

        public AttendanceEmployee(ValmeTor.ValmeTor app)
        {
            myApp = app;
            myModule = app.BLLModulesManager.GetMasterDataBLLModule();
            // One code names the day type, the shift and the plan, so that each record points at
            // the others by the same value.
            string code = "A" + EmployeeID;
            BxPPSDataSet.ShiftDayTypeDataTable types = BxPPSDataSet.Me.NewShiftDayTypeDataTable();
            types.Rows.Add(types.NewShiftDayTypeRow());
            types[0].Code = types[0].Name = code;
            BxPPSDataSet.ShiftDataTable shifts = BxPPSDataSet.Me.NewShiftDataTable();
            BxPPSDataSet.ShiftRow shift = shifts.NewShiftRow();
            shift.Code = shift.Name = shift.ShiftDayType = code;
            shift.Shift = "Day";
            shift.FromTime = new BxTime(8, 0);
            shift.ToTime = new BxTime(16, 0);
            shift.IsProductive = true;
            shift.IsOvertime = false;
            shift.ProductiveRatio = 100m;
            shifts.Rows.Add(shift);
            // The day type and its shift are saved before the plan days, which refer to the day
            // type by this code.
            myModule.ShiftDayTypeUpdate(app.DBConnectionParams, types, shifts, null);
            BxPPSDataSet.ShiftPlanDataTable plans = BxPPSDataSet.Me.NewShiftPlanDataTable();
            BxPPSDataSet.ShiftPlanRow plan = plans.NewShiftPlanRow();
            plan.Code = plan.Name = code;
            plans.Rows.Add(plan);
            myModule.ShiftPlanAddOrUpdate(app.DBConnectionParams, plans, null);
            BxPPSDataSet.ShiftPlanDayDataTable days = new BxPPSDataSet.ShiftPlanDayDataTable();
            // The loop gives one row to each date of 2025, 365 in all, and stops once AddDays
            // reaches 1 January 2026.
            for (DateTime date = new DateTime(2025, 1, 1); date.Year == 2025; date = date.AddDays(1))
            {
                BxPPSDataSet.ShiftPlanDayRow day = days.NewShiftPlanDayRow();
                day.Code = myModule.TempCode;
                day.ShiftPlan = day.ShiftDayType = code;
                day.Date = date;
                days.AddShiftPlanDayRow(day);
            }
            myModule.ShiftPlanDayAdd(days, app.DBConnectionParams);
            // The department's code is the employee ID and its name is "D" plus the ID, which the
            // grid row is checked against. The employee's dept and U_BXPShiftPlan point at that
            // department and the plan.
            using (BxADONETTransaction tx = new BxADONETTransaction(app.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [OUDP] ([Code], [Name]) VALUES (@id, @name)", "@id", EmployeeID, "@name", "D" + EmployeeID);
                tx.ExecuteSQL("INSERT INTO [OHEM] ([empID], [firstName], [lastName], [dept], [U_BXPShiftPlan]) VALUES (@id, 'Ann', 'Clock', @id, @plan)", "@id", EmployeeID, "@plan", code);
                tx.Commit();
            }
        }

        /// <summary>
        /// comingIn becomes the row's Action, and the entry is stored as added by an administrator.
        /// </summary>
        public void Add(DateTime at, bool comingIn)
        {
            BxPPSDataSet.AttendanceLogDataTable t = BxPPSDataSet.Me.NewAttendanceLogDataTable();
            BxPPSDataSet.AttendanceLogRow r = t.NewAttendanceLogRow();
            r.Action = comingIn;
            r.AddedByAdministrator = true;
            r.AdminDate = DateTime.Today;
            r.AdministratorUser = "manager";
            r.AdminTime = new BxTime(9, 0);
            r.Canceled = false;
            r.EmployeeID = EmployeeID;
            r.EmployeeCardCode = myModule.EmployeeGetCardCode(myApp.DBConnectionParams, EmployeeID, myApp.ServiceManager.ConfigService.EmployeeCodeField);
            r.ErrorCode = "";
            r.ErrorText = "";
            r.ReasonCode = "";
            // The original timestamp starts equal to the converted one.
            r.TimeStamp = myModule.AttendanceLogDateTimeToTimeStamp(at);
            r.TimeStampOriginal = r.TimeStamp;
            // The signature is generated last, from the row once all its other fields are set.
            r.IntegritySignature = myModule.AttendanceLogGenerateSignature(r);
            myModule.AttendanceLogInsert(myApp.DBConnectionParams, r);
        }
    }

    /// <summary>Job "attendance journal administration" (menu BXPAJA): the administration form and its entry form as the client sends them.</summary>
    [Collection(ClientConsole.Collection)]
    public class AttendanceJournalJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ClientConsole myClient;

        public AttendanceJournalJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
        }

        /// <summary>
        /// The entry form receives the employee through its choose-from-list, date 20250304, time
        /// 730 (07:30) and action Y, and the answer to its Add click is returned.
        /// </summary>
        private string AddEntry(string form, int employeeID)
        {
            myClient.Send("cfl " + form + " BXPEmp " + employeeID);
            myClient.Send("set " + form + " BXPDate 20250304");
            myClient.Send("set " + form + " BXPTime 730");
            myClient.Send("set " + form + " BXPAct Y");
            return myClient.Send("click " + form + " BXPAdd");
        }

        /// <summary>An entry added by the entry form is listed, the same time again is refused with the form's message, and the listed entry is canceled.</summary>
        [Fact]
        public void EntryAddedByTheFormIsListedRefusedTwiceAndCanceled()
        {
            BxPPSBLLModule module = myClient.AddOn.BLLModulesManager.GetMasterDataBLLModule();
            AttendanceEmployee employee = new AttendanceEmployee(myClient.AddOn);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_AttendanceJournalAdministration());
            myClient.Send("cfl " + form + " BXPEmp " + employee.EmployeeID);
            // The entry form's ID is taken from the "form opened:" text in the answer to the
            // administration form's Add click.
            string entry = Regex.Match(myClient.Send("click " + form + " BXPAdd"), @"form opened: (\S+)").Groups[1].Value;
            AddEntry(entry, employee.EmployeeID);
            // The expected row shows the date and time twice, once for the timestamp and once for
            // the original.
            Assert.Contains(" | " + employee.EmployeeID + " | Ann Clock | D" + employee.EmployeeID + " | 20250304 | 0730 | 20250304 | 0730 | Y |", myClient.Send("rows " + form + " BXPGrid"));
            // A second entry at the same 07:30 must come back with the form's error message.
            Assert.Contains("[smt_Error]: " + L.ThereIsABookingOnAttendanceJournalWithTheSameTime, AddEntry(entry, employee.EmployeeID));
            myClient.Send("close " + entry);

            myClient.Send("select " + form + " BXPGrid 0");
            // Canceling the selected first grid row must report exactly one canceled row.
            Assert.Contains(L.RowsCanceledFormat(1), myClient.Send("click " + form + " BXPCn"));
            myClient.Send("close " + form);
            BxPPSDataSet.AttendanceLogDataTable all = module.AttendanceLogQueryByParameters(myClient.AddOn.DBConnectionParams, employee.EmployeeID, int.MinValue, AttendanceEmployee.Day, AttendanceEmployee.Day, false);
            // Assert.Single requires exactly one stored row for the day. A freshly generated
            // signature must still equal the stored one after the cancellation.
            Assert.True(Assert.Single(all).Canceled);
            Assert.Equal(module.AttendanceLogGenerateSignature(all[0]), all[0].IntegritySignature);
        }
    }
}
