using System;
using System.Text.RegularExpressions;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "employee master data" (the client's form 60100 the add-on extends, menu Human Resources > Employee Master Data), as the client sends it.</summary>
    [Collection(ClientConsole.Collection)]
    public class EmployeeMasterDataJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ClientConsole myClient;

        public EmployeeMasterDataJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
        }

        /// <summary>An employee whose shift plan is unknown is refused with the form's message; with a known plan the employee is added.</summary>
        [Fact]
        public void EmployeeIsAddedOnlyWithAKnownShiftPlan()
        {
            string key = Guid.NewGuid().ToString("N").Substring(0, 10);
            BxPPSBLLModule module = myClient.AddOn.BLLModulesManager.GetMasterDataBLLModule();
            BxPPSDataSet.ShiftPlanDataTable plans = BxPPSDataSet.Me.NewShiftPlanDataTable();
            plans.Rows.Add(plans.NewShiftPlanRow());
            plans[0].Code = plans[0].Name = "E" + key;
            module.ShiftPlanAddOrUpdate(myClient.AddOn.DBConnectionParams, plans, null);

            string form = Regex.Match(myClient.Send("menu 3590"), @"form opened: (\S+)").Groups[1].Value;
            myClient.Send("set " + form + " lastName " + key);
            myClient.Send("set " + form + " U_BXPShiftPlan X" + key);
            Assert.Contains("[smt_Error]: " + L.InvalidShiftPlan, myClient.Send("click " + form + " 1"));
            myClient.Send("set " + form + " U_BXPShiftPlan E" + key);
            myClient.Send("click " + form + " 1");
            myClient.Send("close " + form);
            Assert.Equal("E" + key, Assert.Single(module.EmployeesQuery(myClient.AddOn.DBConnectionParams, BxPPSDataSet.Me.Employees.LastNameSBOColumn.ClauseEQ(key))).ShiftPlan);
        }
    }
}
