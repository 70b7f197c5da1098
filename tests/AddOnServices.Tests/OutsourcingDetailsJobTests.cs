using System.Collections.Generic;
using System.Linq;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.BusinessServiceFramework;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "outsourced-manufacturing PO details" (the outsourcing-details button of form 142):
    /// the extension row the button hands to Frm_PurchaseOrderForOutsourcedManufacturingDetails and
    /// the materials and products the form loads, for a purchase order placed from the operation.
    /// </summary>
    public class OutsourcingDetailsJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly OutsourcedOperation myData;
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();

        public OutsourcingDetailsJobTests(CompanyDatabase db)
        {
            myData = new OutsourcedOperation(db.Params, 6m);
            myApp.BrokerConnect(db.Params);
        }

        [Fact]
        public void DetailsOfAnOutsourcingPurchaseOrderShowItsOperationAndMaterials()
        {
            BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow();
            supplier.SupplierCode = myData.Supplier;
            supplier.PlannedQuantity = 6m;
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = myData.Module.ProdOrderOperationGetByCode(myData.Params, myData.Operation.Code);
            KeyValuePair<BxPPSDataSet.PurchaseOrdersRow, BxPPSDataSet.PurchaseOrderLineExtensionRow> placed = BxPPSBSMRP.OnCreateNewPurchaseOrder(
                myApp, supplier, operation, myData.Module.ProdOrderGetByDocEntry(myData.Params, myData.ProdOrderDocEntry), 6m);
            Assert.NotNull(placed.Key);

            // SBOFrm_PurchaseOrder.OnOutsourcingDetailsButtonPressed, then the form's FillForm
            BxPPSDataSet.PurchaseOrderLineExtensionRow extension = myData.Module.PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(myData.Params, placed.Key.DocEntrySBO);
            Assert.Equal("Painter " + myData.Key, extension.SupplierNameTrans);
            Assert.Equal("Painting", extension.OperationNameTrans);
            Assert.Equal(6m, extension.PlannedQuantityTrans);
            Assert.Equal(6m, extension.QuantityOnOrder);
            Assert.Equal(0m, extension.QuantityReceived);
            Assert.Equal(1, extension.ProductionOrderDocLine);
            Assert.Equal(myData.Operation.Code, extension.ProductionOrderOperationLineID);

            // the form's OnLoadCompleted: the materials grid
            BxPPSDataSet.PurchaseOrderLineMaterialsRow material = myData.Module.PurchaseOrderLineMaterialsQueryByPurchaseOrderLineExtensionCode(myData.Params, extension.Code, true)
                .Cast<BxPPSDataSet.PurchaseOrderLineMaterialsRow>().Single();
            Assert.Equal("FRAME", material.MaterialCode);
            Assert.Equal("Bike frame", material.MaterialNameTrans);
            Assert.Equal(6m, material.QuantityPlanned);
            Assert.Equal(6m, material.QuantityToTransferTrans);
            Assert.Empty(myData.Module.PurchaseOrderLineProductsQueryByPurchaseOrderLineExtensionCode(myData.Params, extension.Code));
        }
    }
}
