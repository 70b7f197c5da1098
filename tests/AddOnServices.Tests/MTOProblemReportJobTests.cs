using System;
using System.Linq;
using BxLibCore;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "MTO problem report" (menu BxMTOPRB, go-to BXPROB of the sales order): what Frm_MTOProblemReport queries on load.</summary>
    public class MTOProblemReportJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly string myKey = "P" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public MTOProblemReportJobTests(CompanyDatabase db)
        {
            myApp.BrokerConnect(db.Params);
        }

        [Fact]
        public void LateReferenceIsAProblemOfItsSalesOrderLineAndOfTheMenuReport()
        {
            int docEntry = 1500000000 + new Random().Next(100000000);
            DateTime due = new DateTime(2031, 5, 10);
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            foreach (int daysLate in new[] { 0, 30 })
            {
                BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference = references.NewOrderRecomTopOrderLinesReferenceRow();
                reference.Code = reference.Name = myKey + daysLate;
                reference.MTOScenario = myKey;
                reference.TopOrderType = BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder;
                reference.TopSalesOrderDocEntry = docEntry;
                reference.TopOrderDocLine = 0;
                reference.TopOrderLineDueDate = due;
                reference.ScheduledDate = due.AddDays(daysLate);
                reference.ProductionOrderDocEntry = docEntry; // the order made for it
                references.AddOrderRecomTopOrderLinesReferenceRow(reference);
            }
            myApp.BusinessTransactions.SOLReferences_Create(myApp.DBConnectionParams, references);
            int late = myApp.ServiceManager.ConfigService.MTODelayLateErrorTreshold, early = myApp.ServiceManager.ConfigService.MTODelayEarlyErrorTreshold;

            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable ofLine = myApp.BusinessTransactions.SOLReferences_QueryProblems(myApp.DBConnectionParams, BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder, docEntry, 0, late, early);
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable ofMenu = myApp.BusinessTransactions.SOLReferences_QueryProblems(myApp.DBConnectionParams, BxPPSDataSet.VVOrderTypeEnum.UnknownOrOriginal, BxCoreUtility.NULL_Int, BxCoreUtility.NULL_Int, late, early);

            Assert.Equal(new[] { myKey + "30" }, ofLine.Select(r => r.Code).ToArray());
            Assert.Contains(ofMenu, r => r.Code == myKey + "30");
            Assert.DoesNotContain(ofMenu, r => r.Code == myKey + "0");
        }
    }
}
