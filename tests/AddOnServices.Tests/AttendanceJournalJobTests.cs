using System;
using BxDALforADONET;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>An employee on a shift plan of their own, and attendance entries added for them as Frm_AddAttendanceJournalEntry adds them.</summary>
    internal class AttendanceEmployee
    {
        private readonly ValmeTor.ValmeTor myApp;
        private readonly BxPPSBLLModule myModule;
        public readonly int EmployeeID = 1000000 + new Random().Next(900000000);

        public AttendanceEmployee(ValmeTor.ValmeTor app)
        {
            myApp = app;
            myModule = app.BLLModulesManager.GetMasterDataBLLModule();
            BxPPSDataSet.ShiftPlanDataTable plans = BxPPSDataSet.Me.NewShiftPlanDataTable();
            BxPPSDataSet.ShiftPlanRow plan = plans.NewShiftPlanRow();
            plan.Code = plan.Name = "A" + EmployeeID;
            plans.Rows.Add(plan);
            myModule.ShiftPlanAddOrUpdate(app.DBConnectionParams, plans, null);
            using (BxADONETTransaction tx = new BxADONETTransaction(app.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [OHEM] ([empID], [firstName], [lastName], [U_BXPShiftPlan]) VALUES (@id, 'Ann', 'Clock', @plan)", "@id", EmployeeID, "@plan", plan.Code);
                tx.Commit();
            }
        }

        public void Add(DateTime at, bool comingIn)
        {
            string shiftPlan;
            Assert.True(myModule.AttendanceLogIsEmployeeCanBook(myApp.DBConnectionParams, EmployeeID, myApp.ServiceManager.ConfigService.DefaultAttendanceModel, out shiftPlan));
            Assert.Null(myModule.AttendanceLogGetByEmployeeAndDateTime(myApp.DBConnectionParams, EmployeeID, at));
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
            r.TimeStamp = myModule.AttendanceLogDateTimeToTimeStamp(at);
            r.TimeStampOriginal = r.TimeStamp;
            r.IntegritySignature = myModule.AttendanceLogGenerateSignature(r);
            myModule.AttendanceLogInsert(myApp.DBConnectionParams, r);
        }
    }

    /// <summary>Job "attendance journal administration" (menu BXPAJA): an entry added by the administrator, then canceled.</summary>
    public class AttendanceJournalJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();

        public AttendanceJournalJobTests(CompanyDatabase db)
        {
            myApp.BrokerConnect(db.Params);
        }

        [Fact]
        public void AddedEntryIsListedAndLeftOutOnceCanceled()
        {
            BxPPSBLLModule module = myApp.BLLModulesManager.GetMasterDataBLLModule();
            AttendanceEmployee employee = new AttendanceEmployee(myApp);
            DateTime day = DateTime.Today.AddDays(-1);
            employee.Add(day.AddHours(7.5), true);

            BxPPSDataSet.AttendanceLogDataTable listed = module.AttendanceLogQueryByParameters(myApp.DBConnectionParams, employee.EmployeeID, int.MinValue, day, day, false);
            Assert.Single(listed);
            Assert.Equal(day.AddHours(7.5), module.AttendanceLogTimeStampToDateTime(listed[0].TimeStamp));

            // cancel as Frm_AttendanceJournalAdministration does
            BxPPSDataSet.AttendanceLogRow row = module.AttendanceLogGetByKey(myApp.DBConnectionParams, listed[0].Code);
            row.Canceled = true;
            row.AdministratorUser = "manager";
            row.IntegritySignature = module.AttendanceLogGenerateSignature(row);
            BxPPSDataSet.AttendanceLogDataTable log = BxPPSDataSet.Me.NewAttendanceLogDataTable();
            log.ImportRow(row);
            module.AttendanceLogUpdate(myApp.DBConnectionParams, log);

            BxPPSDataSet.AttendanceLogDataTable all = module.AttendanceLogQueryByParameters(myApp.DBConnectionParams, employee.EmployeeID, int.MinValue, day, day, false);
            Assert.True(all[0].Canceled);
            Assert.Equal(module.AttendanceLogGenerateSignature(all[0]), all[0].IntegritySignature);
            Assert.Empty(module.AttendanceLogQueryByParameters(myApp.DBConnectionParams, employee.EmployeeID, int.MinValue, day, day, true));
        }
    }
}
