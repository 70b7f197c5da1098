using System;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSLocalization;
using Xunit;

// the tests of this assembly share one company database
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AddOnServices.Tests
{
    /// <summary>The company database of the stand-in (bash stubs/SAPBusinessOne/db/setup-db.sh), set up once with the add-on's tables.</summary>
    public class CompanyDatabase
    {
        public readonly BxDBConnectionParams Params = BxDBConnectionParams.FromSettings();
        public CompanyDatabase()
        {
            new BxADONETDatabaseSetup(Params).SetupOrUpgradeFromDataSet(new BxPPSDataSet());
            // the time units, as the add-on's start installs them (ValmeTor.InstallTimeUnits), before any job reads them
            BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(Params).GetMasterDataBLLModule();
            module.TimeUnitsAddWithADO(Params, L.SecondsShort, L.Seconds, 1);
            module.TimeUnitsAddWithADO(Params, L.MinutesShort, L.Minutes, 60);
            module.TimeUnitsAddWithADO(Params, L.HoursShort, L.Hours, 3600);
            module.TimeUnitsAddWithADO(Params, L.DaysShort, L.Days, 86400);
            module.TimeUnitsAddWithADO(Params, L.WeeksShort, L.Weeks, 7 * 86400);
        }
    }

    /// <summary>Job "shift plan maintenance" (menu BXPPSShtP): what Frm_ShiftPlan calls on add/duplicate and on load.</summary>
    public class ShiftPlanJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public ShiftPlanJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
        }

        private void AddPlan(string code, string copyFrom)
        {
            BxPPSDataSet.ShiftPlanDataTable plans = BxPPSDataSet.Me.NewShiftPlanDataTable();
            BxPPSDataSet.ShiftPlanRow plan = plans.NewShiftPlanRow();
            plan.Code = code;
            plan.Name = "Plan " + code;
            plans.Rows.Add(plan);
            myModule.ShiftPlanAddOrUpdate(myParams, plans, copyFrom);
        }

        [Fact]
        public void DuplicatedShiftPlanIsReadBackWithTheYearOfItsSource()
        {
            AddPlan("S" + myKey, null);
            BxPPSDataSet.ShiftPlanDayDataTable days = new BxPPSDataSet.ShiftPlanDayDataTable();
            BxPPSDataSet.ShiftPlanDayRow day = days.NewShiftPlanDayRow();
            day.Code = myModule.TempCode;
            day.ShiftPlan = "S" + myKey;
            day.Date = new DateTime(2031, 3, 3);
            days.AddShiftPlanDayRow(day);
            myModule.ShiftPlanDayAdd(days, myParams);

            AddPlan("D" + myKey, "S" + myKey);

            Assert.Equal("Plan D" + myKey, myModule.ShiftPlanGetByCode(myParams, "D" + myKey).Name);
            Assert.True(myModule.ShiftPlanDay_IsYearDefined("D" + myKey, 2031, myParams));
            Assert.False(myModule.ShiftPlanDay_IsYearDefined("D" + myKey, 2030, myParams));
        }
    }
}
