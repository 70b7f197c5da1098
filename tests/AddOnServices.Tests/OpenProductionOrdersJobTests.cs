using System;
using System.Linq;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>The report of the open production orders (BXPPSOPRO): the orders its grid lists, with the name of the item each makes.</summary>
    public class OpenProductionOrdersJobTests : IClassFixture<ReportAddOn>
    {
        private readonly ReportAddOn my;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        public OpenProductionOrdersJobTests(ReportAddOn addOn)
        {
            my = addOn;
        }

        [Fact]
        public void OpenOrdersCarryTheNameOfTheItemTheyMake()
        {
            my.NewItem("P" + myKey, 0);
            int docEntry = my.NewOrder("P" + myKey, 5, DateTime.Today);

            BxPPSDataSet.ProductionOrdersRow row = my.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrdersQueryOpened(my.Params)
                .Cast<BxPPSDataSet.ProductionOrdersRow>().Single(r => r.AbsoluteEntrySBO == docEntry);

            Assert.Equal("Item P" + myKey, row.ItemNameTrans);
        }
    }
}
