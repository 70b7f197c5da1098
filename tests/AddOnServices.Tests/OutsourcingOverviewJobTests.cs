using System;
using System.Linq;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "outsourced manufacturing overview" (menus BXPPSOMOM, BXPPSOMOCH): what the grid's
    /// RefreshData and the chart read of an open outsourcing purchase order.
    /// </summary>
    public class OutsourcingOverviewJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly OutsourcedOperation myData;

        public OutsourcingOverviewJobTests(CompanyDatabase db)
        {
            myData = new OutsourcedOperation(db.Params, 5m);
        }

        [Fact]
        public void OverviewShowsTheOpenOutsourcingOrderWithItsOperationAndDates()
        {
            int poDocEntry = myData.AddDocument(SAPbobsCOM.BoObjectTypes.oPurchaseOrders, 5m);
            myData.Module.PurchaseOrderLineExtensionCreateForPO(myData.Params, poDocEntry);

            BxPPSDataSet.PurchaseOrderLineExtensionRow row = myData.Module.PurchaseOrderLineExtensionQueryOutsourcedManufacturingOverview(myData.Params)
                .Cast<BxPPSDataSet.PurchaseOrderLineExtensionRow>().Single(r => r.PurchaseOrderDocEntry == poDocEntry);
            Assert.Equal("BIKE", row.MainProductCode);
            Assert.Equal("City bike", row.MainProductNameTrans);
            Assert.Equal(5m, row.MainProductQuantityTrans);
            Assert.Equal(new DateTime(2031, 9, 1), row.ProductionOrderDueDateTrans);
            Assert.Equal(2, myData.Module.ProdOrderLineGetVisualLineNumberByObjEntry(myData.Params, row.ProductionOrderOperationLineID));
            Assert.Equal("Painting", row.OperationNameTrans);
            Assert.Equal(new DateTime(2031, 8, 20), row.OperationDueDateTrans);
            Assert.Equal(new BxLibCore.BxTime(14, 30).SBODisplayFormat, row.OperationDueTimeTrans.SBODisplayFormat);
            Assert.Equal(5m, row.OperationQuantityTrans);
            Assert.Equal(0m, row.InHouseQuantityTrans);
            Assert.Equal("Painter " + myData.Key, row.SupplierNameTrans);
            Assert.Equal(5m, row.PlannedQuantityTrans);
            Assert.Equal(5m, row.QuantityOnOrder);
            Assert.Equal(0m, row.QuantityReceived);
            Assert.Equal(new DateTime(2031, 8, 15), row.PurchaseOrderDueDateTrans);
            Assert.Equal(DateTime.Today, row.PurchaseOrderDocDateTrans);
        }
    }
}
