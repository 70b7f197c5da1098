using System;
using System.Text.RegularExpressions;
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

    /// <summary>Jobs "shift plan maintenance" (menu BXPPSShtP) and "shift day types" (BXPPSShtD): what Frm_ShiftPlan calls on add/duplicate and on load; the forms as the client sends them.</summary>
    [Collection(ClientConsole.Collection)]
    public class ShiftPlanJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly ClientConsole myClient;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public ShiftPlanJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            myClient = client;
        }

        /// <summary>Shift day type form: button 1 refuses a type without code with the form's message and adds the typed one; the found one is removed by Data > Remove (1283).</summary>
        [Fact]
        public void ShiftDayTypeFormAddsTheTypedRecordByButtonOneAndRemovesIt()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ShiftDayType());
            myClient.Send("set " + form + " Name Day" + myKey);
            Assert.Contains("[smt_Error]: " + L.ShiftDayTypeCodeIsMissing, myClient.Send("click " + form + " 1"));
            Assert.Null(myModule.ShiftDayTypeGetByCode(myParams, "T" + myKey));
            myClient.Send("set " + form + " Code T" + myKey);
            myClient.Send("click " + form + " 1");
            Assert.Equal("Day" + myKey, myModule.ShiftDayTypeGetByCode(myParams, "T" + myKey).Name);
            myClient.Send("menu 1281");
            myClient.Send("set " + form + " Code T" + myKey);
            myClient.Send("click " + form + " 1");
            Assert.Contains(L.RemoveOperationEndedSuccessfully, myClient.Send("menu 1283"));
            Assert.Null(myModule.ShiftDayTypeGetByCode(myParams, "T" + myKey));
            myClient.Send("close " + form);
        }

        /// <summary>Shift day type form: a shift's productive box unticked by the user is counted in the stored totals (the box has its new value once pressed).</summary>
        [Fact]
        public void ShiftDayTypeStoresTheTotalsOfAnUntickedProductiveBox()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ShiftDayType());
            myClient.Send("set " + form + " Code U" + myKey);
            myClient.Send("set " + form + " Name Day" + myKey);
            myClient.Send("click " + form + " 9MBShft Shift");
            myClient.Send("setcell " + form + " 9MBShft Shift 0 E");
            myClient.Send("setcell " + form + " 9MBShft FromTime 0 06:00");
            myClient.Send("setcell " + form + " 9MBShft ToTime 0 14:00{TAB}");
            myClient.Send("setcell " + form + " 9MBShft IsProductive 0 N");
            myClient.Send("click " + form + " 1");
            BxPPSDataSet.ShiftDayTypeRow type = myModule.ShiftDayTypeGetByCode(myParams, "U" + myKey);
            Assert.Equal(0, type.TotalProductiveTime);
            Assert.Equal(8 * 3600, type.TotalUnproductiveTime);
            myClient.Send("close " + form);
        }

        /// <summary>Shift plan form: a shown plan renamed to another plan's name is refused with the form's message (only add checked the name); a new name is stored.</summary>
        [Fact]
        public void ShiftPlanFormRefusesToRenameThePlanToAnotherPlansName()
        {
            AddPlan("A" + myKey, null);
            AddPlan("B" + myKey, null);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ShiftPlan("A" + myKey));
            myClient.Send("set " + form + " Name \"Plan B" + myKey + "\"");
            string answer = myClient.Send("click " + form + " 1");
            myClient.Send("set " + form + " Name PlanC" + myKey);
            myClient.Send("click " + form + " 1");
            myClient.Send("close " + form);
            Assert.Contains("[smt_Error]: " + L.NameMustBeUnique, answer);
            Assert.Equal("PlanC" + myKey, myModule.ShiftPlanGetByCode(myParams, "A" + myKey).Name);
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

        /// <summary>Shift plan form: button 1 adds the plan; its year form (Add new year) saves a new year by button 1 and lets the plan go again.</summary>
        [Fact]
        public void ShiftPlanFormAddsThePlanAndItsYearForm()
        {
            BxPPSDataSet.ShiftDayTypeDataTable types = BxPPSDataSet.Me.NewShiftDayTypeDataTable();
            types.Rows.Add(types.NewShiftDayTypeRow());
            types[0].Code = types[0].Name = "Y" + myKey;
            myModule.ShiftDayTypeUpdate(myParams, types, BxPPSDataSet.Me.NewShiftDataTable(), null);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ShiftPlan());
            myClient.Send("set " + form + " Name Plan" + myKey);
            Assert.Contains("[smt_Error]: " + L.ShiftPlanCodeIsMissing, myClient.Send("click " + form + " 1"));
            myClient.Send("set " + form + " Code P" + myKey);
            myClient.Send("click " + form + " 1");
            Assert.Equal("Plan" + myKey, myModule.ShiftPlanGetByCode(myParams, "P" + myKey).Name);
            myClient.Send("close " + form);

            form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ShiftPlan("P" + myKey));
            string year = Regex.Match(myClient.Send("click " + form + " BtnANY"), @"form opened: (\S+)").Groups[1].Value;
            myClient.Send("set " + year + " Years 2033");
            myClient.Send("click " + year + " 1");
            Assert.True(myModule.ShiftPlanDay_IsYearDefined("P" + myKey, 2033, myParams));
            Assert.Equal("ok", myClient.Send("set " + form + " Name Plan2" + myKey).Split('\n')[1].Trim());
            myClient.Send("close " + form);
        }

        /// <summary>Shift plan form: Data > Duplicate (1287) of a shown plan adds the typed copy with the source's years.</summary>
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

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ShiftPlan("S" + myKey));
            myClient.Send("menu 1287");
            myClient.Send("set " + form + " Code D" + myKey);
            myClient.Send("set " + form + " Name Plan_D" + myKey);
            myClient.Send("click " + form + " 1");
            myClient.Send("close " + form);

            Assert.Equal("Plan_D" + myKey, myModule.ShiftPlanGetByCode(myParams, "D" + myKey).Name);
            Assert.True(myModule.ShiftPlanDay_IsYearDefined("D" + myKey, 2031, myParams));
            Assert.False(myModule.ShiftPlanDay_IsYearDefined("D" + myKey, 2030, myParams));
        }
    }
}
