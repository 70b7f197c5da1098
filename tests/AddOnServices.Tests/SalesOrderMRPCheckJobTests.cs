using System;
using System.Collections.Generic;
using BxLibCore;
using ValmeTor.BusinessServiceFramework;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "sales order extension: MRP delivery-date check" (button of the sales order, 139): what OnMRPCheckButtonPressed runs for the order's lines.</summary>
    public class SalesOrderMRPCheckJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly string myKey = "C" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public SalesOrderMRPCheckJobTests(CompanyDatabase db)
        {
            myApp.BrokerConnect(db.Params);
        }

        [Fact]
        public void CheckGivesTheDateTheLineCanBeMade()
        {
            MTOPlanningJobTests.AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000), "N");
            // GetItemListForMRPCheck: each line due tomorrow, the order's start date empty
            BxPPSBSMRP.MRPCheckItemEntry line = new BxPPSBSMRP.MRPCheckItemEntry();
            line.ItemCode = myKey;
            line.Quantity = 4;
            line.Warehouse = "01";
            line.DueDate = DateTime.Today.AddDays(1);
            line.StartDate = BxCoreUtility.NULL_Date;
            line.AllocationStrategy = BxPPSDataSets.BxPPSDataSet.VVAllocationStrategyEnum.as_Normal;
            DateTime mrpDate;

            myApp.ServiceManager.OpenBxPPSBSMRP().RunMRPCheckWithProgressBar(myApp, new List<BxPPSBSMRP.MRPCheckItemEntry> { line }, out mrpDate, null);

            Assert.False(BxCoreUtility.IsNullDate(mrpDate));
            Assert.True(mrpDate >= DateTime.Today);
        }
    }
}
