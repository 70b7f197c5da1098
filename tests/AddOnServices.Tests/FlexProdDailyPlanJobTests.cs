using System;
using System.Linq;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "FlexProd daily production plan" (menu BXFPDP): the form as the client sends it (a week with blank rows
    /// saved, calculated, approved into production orders) and what Frm_FPDailyPlanSave calls on OK to store the week's plan.</summary>
    [Collection(ClientConsole.Collection)]
    public class FlexProdDailyPlanJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly FlexProd myFlexProd;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly DateTime myWeek = DateTime.Today.AddDays(21 - ((int)DateTime.Today.DayOfWeek + 6) % 7); // a Monday: the form loads the week from its Monday

        private readonly ClientConsole myClient;
        private readonly AllocationJobTests myPlanning;

        public FlexProdDailyPlanJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
            myPlanning = new AllocationJobTests(db);
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            myFlexProd = BxPPS_BLLModulesManager.Get(myParams).GetFlexProdModule();
        }

        private BxPPSDataSet.FPDailyPlansRow Stored()
        {
            return myModule.FPDailyPlans_QueryByDateInterval(myParams, myWeek, myWeek.AddDays(7), false).Cast<BxPPSDataSet.FPDailyPlansRow>().SingleOrDefault(r => r.Code == "F" + myKey);
        }

        private void SaveWeek(string itemCode, decimal quantity)
        {
            var plans = new BxPPSDataSet.FPDailyPlansDataTable();
            BxPPSDataSet.FPDailyPlansRow row = plans.NewFPDailyPlansRow();
            row.Code = row.Name = "F" + myKey;
            row.Day = myWeek.AddDays(1);
            row["ItemCode"] = itemCode;
            row["QuantityInProdUoM"] = quantity;
            plans.AddFPDailyPlansRow(row);
            myFlexProd.FPDailyPlans_SaveWeek(plans, null, myWeek, null, null, 1);
        }

        [Fact]
        public void SavingAWeekAddsVersionsAndDropsPlans()
        {
            SaveWeek("BIKE", 4m);
            Assert.Equal(1, Stored().Version);

            SaveWeek("BIKE", 6m);
            Assert.Equal(2, Stored().Version);
            Assert.Equal(6m, Convert.ToDecimal(Stored()["QuantityInProdUoM"]));
            Assert.False(Stored().Modified);

            SaveWeek("", 0m);
            Assert.Null(Stored());
        }
        [Fact]
        public void WeekWithBlankRowsIsSavedAndItsApprovedDayBecomesProductionOrders()
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts(), reason = "R" + myPlanning.Key;
            DateTime week;
            string form = OpenWeekWithBikes(workCenter, reason, "4", out week);
            string answer = myClient.Send("click " + form + " 1");
            Assert.True(answer.Contains("[smt_Success]"), answer);
            BxPPSDataSet.FPDailyPlansRow saved = myModule.FPDailyPlans_QueryByDateInterval(myParams, week.AddDays(-7), week.AddDays(14), false)
                .Cast<BxPPSDataSet.FPDailyPlansRow>().Single(r => r.AssemblyWorkCenter == workCenter);

            string preview = System.Text.RegularExpressions.Regex.Match(myClient.Send("click " + form + " DPPCalc"), @"form opened: (BXFPDPPW_\d+)").Groups[1].Value;
            Assert.Contains("[smt_Error]: " + BxPPSLocalization.L.ChangeReasonMustNotBeEmpty, myClient.Send("click " + preview + " DPPWApp"));
            myClient.Send("close " + preview); // the plan answers again: a second calculation opens its preview
            preview = System.Text.RegularExpressions.Regex.Match(myClient.Send("click " + form + " DPPCalc"), @"form opened: (BXFPDPPW_\d+)").Groups[1].Value;
            myClient.Send("set " + preview + " CHGRES " + reason);
            try { myClient.Send("click " + preview + " DPPWApp", 15); }
            catch (TimeoutException) { } // the orders are made on a thread of the preview, told after the client's prompt
            HostWithAddOn.Wait(() => { using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
                return tx.Query("SELECT DocEntry FROM OWOR WHERE ItemCode = 'BIKE' AND U_BXPCustomCode = @c", "@c", "FP" + saved.Day.ToString("yyyyMMdd")).Rows.Count > 0; },
                120, "no production orders generated");
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())   // the day's 4 in one order (BIKE has no production multiple)
                Assert.Equal("4", string.Join(",", tx.Query("SELECT PlannedQty FROM OWOR WHERE ItemCode = 'BIKE' AND U_BXPCustomCode = @c", "@c", "FP" + saved.Day.ToString("yyyyMMdd"))
                    .Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToDecimal(r[0]).ToString("0.##"))));
            myClient.CloseAfterWork(form);
        }

        /// <summary>
        /// Adds a team and the change reason, opens the daily plan form on a week no earlier run has plans in and types
        /// the quantity of BIKE on the work center into its first row; returns the form.
        /// </summary>
        private string OpenWeekWithBikes(string workCenter, string reason, string quantity, out DateTime week)
        {
            string team = "T" + myPlanning.Key;
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO [@BXPEMPRESOURCE] (Code, Name, U_BXPIsActive) VALUES (@c, @c, 'Y')", "@c", team);
                tx.ExecuteSQL("INSERT INTO [@BXPFPDAILYPLANCHANGEREASONS] (Code, Name) VALUES (@c, 'More orders')", "@c", reason);
                tx.Commit();
            }
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_FPDailyProductionPlan());
            var random = new Random();
            do week = myWeek.AddDays(7 * random.Next(5, 500));
            while (myModule.FPDailyPlans_QueryByDateInterval(myParams, week, week.AddDays(7), false).Count > 0);
            myClient.Send("set " + form + " DPPDtFr " + week.ToString("yyyyMMdd"));
            myClient.Send("click " + form + " DPPLoad");
            foreach (string cell in new[] { "AssemblyWorkCenter " + workCenter, "ItemCode BIKE", "NewQuantityProdUoMTrans " + quantity, "TeamIdentifier " + team, "OrderingSequence 1" })
                myClient.Send("setcell " + form + " DPPGrid " + cell.Replace(" ", " 0 "));
            return form;
        }

        /// <summary>Calculates the daily plan form's week and approves its first day with the reason; waits for the day's orders of BIKE to hold the quantity.</summary>
        private void ApproveFirstDay(string form, string reason, string customCode, decimal quantity)
        {
            string preview = System.Text.RegularExpressions.Regex.Match(myClient.Send("click " + form + " DPPCalc"), @"form opened: (BXFPDPPW_\d+)").Groups[1].Value;
            myClient.Send("set " + preview + " CHGRES " + reason);
            try { myClient.Send("click " + preview + " DPPWApp", 15); }
            catch (TimeoutException) { } // the orders are made on a thread of the preview, told after the client's prompt
            HostWithAddOn.Wait(() => { using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
                return Convert.ToDecimal(tx.ExecuteScalar("SELECT COALESCE(SUM(PlannedQty), 0) FROM OWOR WHERE ItemCode = 'BIKE' AND U_BXPCustomCode = @c AND Status = 'P'", "@c", customCode)) == quantity; },
                120, "the day's orders do not hold " + quantity);
            // the preview's thread tells its end (status bar, message board) after the prompt
            foreach (System.Text.RegularExpressions.Match box in System.Text.RegularExpressions.Regex.Matches(myClient.SendAfterWork("forms"), @"(BXERRDET_\d+)"))
                myClient.Send("close " + box.Groups[1].Value);
        }

        /// <summary>A day approved again after its quantity changed cancels the day's planned order of the old quantity and makes one of the new (the old one stayed planned beside the new).</summary>
        [Fact]
        public void DayApprovedAgainAfterAChangeCancelsTheOldOrder()
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts(), reason = "R" + myPlanning.Key;
            DateTime week;
            string form = OpenWeekWithBikes(workCenter, reason, "3", out week);
            myClient.Send("click " + form + " 1");
            string customCode = "FP" + myModule.FPDailyPlans_QueryByDateInterval(myParams, week.AddDays(-7), week.AddDays(14), false)
                .Cast<BxPPSDataSet.FPDailyPlansRow>().Single(r => r.AssemblyWorkCenter == workCenter).Day.ToString("yyyyMMdd");
            ApproveFirstDay(form, reason, customCode, 3m);

            myClient.Send("click " + form + " DPPLoad");
            myClient.Send("setcell " + form + " DPPGrid NewQuantityProdUoMTrans 0 5");
            string save = System.Text.RegularExpressions.Regex.Match(myClient.Send("click " + form + " 1"), @"form opened: (BXFPDPPS_\d+)").Groups[1].Value;
            myClient.Send("set " + save + " CHGRES " + reason);
            myClient.Send("click " + save + " 1");
            ApproveFirstDay(form, reason, customCode, 5m);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
                Assert.Equal("3:C,5:P", string.Join(",", tx.Query("SELECT PlannedQty, Status FROM OWOR WHERE ItemCode = 'BIKE' AND U_BXPCustomCode = @c ORDER BY DocEntry", "@c", customCode)
                    .Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToDecimal(r[0]).ToString("0.##") + ":" + r[1])));
            myClient.CloseAfterWork(form);
        }
    }
}
