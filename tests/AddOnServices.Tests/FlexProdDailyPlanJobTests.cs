using System;
using System.Linq;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "FlexProd daily production plan" (menu BXFPDP): what Frm_FPDailyPlanSave calls on OK to store the week's plan.</summary>
    public class FlexProdDailyPlanJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly FlexProd myFlexProd;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly DateTime myWeek = DateTime.Today.AddDays(21);

        public FlexProdDailyPlanJobTests(CompanyDatabase db)
        {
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
    }
}
