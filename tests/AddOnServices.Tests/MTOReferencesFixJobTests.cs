/*
 * Makes a production order and two top-order references in a new MTO scenario, then runs the
 * reference fixer and reallocates the production orders it collects. The first reference names the
 * order with a document number 1000 too high. The second names a purchase order doc entry. Reading
 * the scenario back, the test expects the true document number on the first row and both purchase
 * order fields null on the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "fix MTO top-order references" (menu BxMTOFIX): what FixSOLReferences calls.</summary>
    public class MTOReferencesFixJobTests : IClassFixture<CompanyDatabase>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test connects its own application in
        /// the constructor.
        /// </summary>
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        /// <summary>
        /// A random key of 11 characters starting with F keeps this run's references apart from
        /// others when they are queried back by scenario.
        /// </summary>
        private readonly string myKey = "F" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public MTOReferencesFixJobTests(CompanyDatabase db)
        {
            myApp.BrokerConnect(db.Params);
        }

        [Fact]
        public void StaleDocumentNumberIsRenewedAndAMissingPurchaseOrderCleared()
        {
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.ProductionOrders order = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            order.ItemNo = "BIKE";
            order.PlannedQuantity = 1;
            order.DueDate = new DateTime(2031, 9, 1);
            order.UserFields.Fields.Item("U_BXPAllocationStrategy").Value = (int)BxPPSDataSet.VVAllocationStrategyEnum.Preferred;
            Assert.Equal(0, order.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            // The order is reloaded by the key GetNewObjectKey returned, so DocumentNumber holds
            // the number the company gave it.
            Assert.True(order.GetByKey(docEntry));
            int docNum = order.DocumentNumber;

            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow toOrder = references.NewOrderRecomTopOrderLinesReferenceRow();
            toOrder.Code = toOrder.Name = myKey + "1";
            toOrder.MTOScenario = myKey;
            toOrder.ProductionOrderDocEntry = docEntry;
            // The number is 1000 above the real one, so the fixer has a number to renew.
            toOrder.ProductionOrderDocNumber = docNum + 1000;
            references.AddOrderRecomTopOrderLinesReferenceRow(toOrder);
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow toPurchase = references.NewOrderRecomTopOrderLinesReferenceRow();
            toPurchase.Code = toPurchase.Name = myKey + "2";
            toPurchase.MTOScenario = myKey;
            // A purchase order doc entry the test expects not to exist; this is the reference the
            // fixer clears.
            toPurchase.PurchaseOrderDocEntry = 1900000000;
            toPurchase.PurchaseOrderDocNumber = 77;
            references.AddOrderRecomTopOrderLinesReferenceRow(toPurchase);
            myApp.BusinessTransactions.SOLReferences_Create(myApp.DBConnectionParams, references);

            string errors;
            List<int> toReallocate = new List<int>();
            // The fixer reports through the out string and appends the doc entries of the
            // production orders to reallocate to the list, which the next line hands to the
            // reallocator.
            int fixedCount = myApp.BusinessTransactions.SOLReferences_Fixer(myApp.DBConnectionParams, null, myApp.ServiceManager.ConfigService.AllowMTOOrderTypeChange, out errors, toReallocate);
            myApp.ServiceManager.ScheduledReallocator.ReAllocateByDocEntries(toReallocate);

            Assert.Null(errors);
            // At least the two rows made here; other references in the company database may be
            // counted in the same run.
            Assert.True(fixedCount >= 2);
            Assert.Contains(docEntry, toReallocate);
            // Keyed by Code, which carries the 1 or 2 suffix given above.
            var rows = myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey).ToDictionary(r => r.Code);
            Assert.Equal(docNum, rows[myKey + "1"].ProductionOrderDocNumber);
            Assert.True(rows[myKey + "2"].IsNull("PurchaseOrderDocEntry"));
            Assert.True(rows[myKey + "2"].IsNull("PurchaseOrderDocNumber"));
        }
    }
}
