/*
 * Tests the outsourcing inventory form, the delivery-note reprint and the outsourced production
 * orders creation form. Some tests drive a form through text commands to the client console (set,
 * setcell, click, items, rows, close). Others call the same business-module methods the form calls
 * and then check what was stored. xUnit builds a new instance for each test, so each test gets its
 * own OutsourcedOperation of 6 units, with its own supplier and item. The constructor then places
 * a purchase order for that operation and reads the order's line extension. DeliverFrame is the
 * issue step shared by the delivery and reprint tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.BusinessServiceFramework;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Jobs "inventory management for outsourcing" (menu BXPPSIMFO, PO GoTo BXPPSInvMgmt) and
    /// "outsourcing delivery-note reprint" (PO GoTo BXPPSRePrn): what Frm_InventoryManagementForOutsourcing
    /// calls to load a purchase order placed from the operation, deliver its material and receive
    /// the operation back, and what the reprint form and its report read of the delivery.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class OutsourcingInventoryJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ClientConsole myClient;
        private readonly OutsourcedOperation myData;
        /// <summary>
        /// Separate application object, connected to the broker in the constructor; it is needed by
        /// OnCreateNewPurchaseOrder and by the delivery-note report.
        /// </summary>
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly BxPPSDataSet.PurchaseOrdersRow myOrder;
        /// <summary>
        /// Read once in the constructor, so its quantities are a snapshot taken before any delivery
        /// or receipt; tests that check later changes read the extension again.
        /// </summary>
        private readonly BxPPSDataSet.PurchaseOrderLineExtensionRow myExtension;

        public OutsourcingInventoryJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
            myData = new OutsourcedOperation(db.Params, 6m);
            // Must run before OnCreateNewPurchaseOrder, which takes this connected application
            // object.
            myApp.BrokerConnect(db.Params);
            BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow();
            supplier.SupplierCode = myData.Supplier;
            // 6 matches the quantity the OutsourcedOperation was made with, so the order covers
            // the whole operation.
            supplier.PlannedQuantity = 6m;
            // The operation and the production order are fetched fresh from the module, and Key of
            // the returned pair is the new purchase order row.
            myOrder = BxPPSBSMRP.OnCreateNewPurchaseOrder(myApp, supplier, myData.Module.ProdOrderOperationGetByCode(myData.Params, myData.Operation.Code),
                myData.Module.ProdOrderGetByDocEntry(myData.Params, myData.ProdOrderDocEntry), 6m).Key;
            // the form's OnPurchaseOrderChanged
            myExtension = myData.Module.PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(myData.Params, myOrder.DocEntrySBO);
        }

        /// <summary>The form's OnUpdateData with "deliver material" checked: the frame issued for the production order from warehouse 01.</summary>
        private int DeliverFrame(decimal quantity)
        {
            BxPPSDataSet.IssueForProductionLineRequestDataTable lines = BxPPSDataSet.Me.NewIssueForProductionLineRequestDataTable();
            BxPPSDataSet.IssueForProductionLineRequestRow line = lines.NewIssueForProductionLineRequestRow();
            // The frame's order line is found through the U_BXPBxID "M"+Key that
            // OutsourcedOperation put on it; its SBO line number ties the issue to that line.
            line.ProductionOrderDocLineTrans = myData.Module.ProdOrderLineGetByObjEntry(myData.Params, "M" + myData.Key).LineNumberSBO;
            line.ProductionOrderMaterialLineIDTrans = "M" + myData.Key;
            line.QuantityTrans = quantity;
            // Same warehouse as the last argument of IssueForProduction below, so the line and the
            // call agree on the source.
            line.WarehouseCodeTrans = "01";
            line.IsPmxTransactionTrans = false;
            line.ItemCodeTrans = "FRAME";
            // The table holds only this one line, so a fixed code and name cannot clash.
            line.Name = line.Code = "1";
            lines.AddIssueForProductionLineRequestRow(line);
            string error = null;
            // The extension code and the purchase order's document number link the issue to the
            // outsourcing order; the reprint test later finds the issue by that number. No serial
            // or batch lines are passed.
            int entry = myData.Module.IssueForProduction(myData.Params, lines, BxPPSDataSet.Me.NewIssueReceiptLineSerialBatchRequestDataTable(), null, myData.ProdOrderDocEntry,
                DateTime.Today, myExtension.Code, myOrder.DocNumSBO.ToString(), myData.Module.BXPREFIX_InventoryManagementMaterialsIssue + "to the painter", null, true, ref error, "01");
            // A null error means the issue was posted; the returned doc entry is what callers
            // check and reprint.
            Assert.Null(error);
            return entry;
        }

        /// <summary>The purchase order's go-to opens the form on the order (its series chosen); "deliver material" proposes the delivery note and button 1 issues the frame to the supplier.</summary>
        [Fact]
        public void FormOpensOnThePurchaseOrderAndDeliversItsMaterial()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_InventoryManagementForOutsourcing(myData.Supplier, myOrder.DocEntrySBO));
            myClient.Send("set " + form + " BXPPSJRNLM frames");
            // Clicking "deliver material" must tick the delivery-note checkbox (BXPPSPRDEL), which
            // the next assert checks.
            myClient.Send("click " + form + " BXPPSDVMAT");
            Assert.Contains("BXPPSPRDEL  it_CHECK_BOX = checked", myClient.Send("items " + form));
            myClient.Send("click " + form + " 1");
            myClient.Send("close " + form);

            // All 6 of the order's frame are delivered, because the form proposes the full open
            // quantity and button 1 posts it.
            Assert.Equal(6m, myData.Module.PurchaseOrderLineMaterialsQueryByPurchaseOrderLineExtensionCode(myData.Params, myExtension.Code, false).Cast<BxPPSDataSet.PurchaseOrderLineMaterialsRow>().Single().QuantityDelivered);
        }

        /// <summary>The form opened on the order names its operation and its material (their items' names).</summary>
        [Fact]
        public void FormNamesTheOperationAndItsMaterial()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_InventoryManagementForOutsourcing(myData.Supplier, myOrder.DocEntrySBO));
            // OutsourcedOperation named the operation item "Painting " + Key, so this shows the
            // operation is taken from the order's extension.
            Assert.Contains("ItemNameTrans  it_EDIT = 'Painting " + myData.Key + "'", myClient.Send("items " + form));
            Assert.Contains("| FRAME | Bike frame |", myClient.Send("rows " + form + " GRDMATTDEL"));
            myClient.Send("close " + form);
        }

        /// <summary>
        /// Follows the form's flow step by step through module calls: choosing the order, loading
        /// it, delivering the frame, then entering 4 products received with a goods receipt PO.
        /// </summary>
        [Fact]
        public void MaterialDeliveredToTheSupplierAndOperationReceivedBack()
        {
            // the purchase order chooser of the supplier (ItemEvent_ChooseFromList): orders with an extension of open production orders
            BxPPSBLLModules.QueryParamClasses.ProdOrderParams prodOrderParams = new BxPPSBLLModules.QueryParamClasses.ProdOrderParams();
            prodOrderParams.IsPlanned = true;
            prodOrderParams.IsReleased = true;
            // Doc entries of planned and released production orders that have lines; the chooser
            // offers only orders extended for these.
            List<int> prodOrders = myData.Module.ProdOrdersQueryFilterWithLines(myData.Params, prodOrderParams).Select(o => o.AbsoluteEntrySBO).ToList();
            List<int> purchaseOrders = myData.Module.PurchaseOrderLineExtensionsGetByProductionOrderDocEntries(myData.Params, prodOrders)
                .Cast<BxPPSDataSet.PurchaseOrderLineExtensionRow>().Select(e => e.PurchaseOrderDocEntry).ToList();
            // The supplier is unique to this test, so exactly one non-canceled order must remain
            // after the IN clause on the extended orders.
            Assert.Equal(new[] { myOrder.DocEntrySBO }, myData.Module.PurchaseOrdersQueryNonCanceled(myData.Params,
                BxLibCore.BxCoreUtility.ClauseIN<int>(BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn, purchaseOrders), false, false, myData.Supplier, 0)
                .Cast<BxPPSDataSet.PurchaseOrdersRow>().Select(o => o.DocEntrySBO));

            // loading the order: its operation line and the remarks' production order number
            BxPPSDataSet.ProductionOrders_LinesRow operationLine = myData.Module.ProdOrderLineGetByObjEntry(myData.Params, myExtension.ProductionOrderOperationLineID);
            Assert.Equal(myData.ProdOrderDocEntry, operationLine.DocumentAbsoluteEntrySBO);
            // The operation line carries the production order's document number, which the form
            // writes into the remarks.
            Assert.Equal(myData.Module.ProdOrderGetByDocEntry(myData.Params, myData.ProdOrderDocEntry).DocumentNumberSBO, operationLine.DocNumberTrans);
            // Open quantity: 6 on order minus 0 received = 6.
            Assert.Equal(6m, myExtension.QuantityOnOrder - myExtension.QuantityReceived);

            // Issues the full 6, so the material row then shows 6 delivered.
            Assert.True(DeliverFrame(6m) > 0);
            Assert.Equal(6m, myData.Module.PurchaseOrderLineMaterialsQueryByPurchaseOrderLineExtensionCode(myData.Params, myExtension.Code, false)
                .Cast<BxPPSDataSet.PurchaseOrderLineMaterialsRow>().Single().QuantityDelivered);

            // "products received" with 4 of the operation (no by-products) and "goods receipt PO" checked
            myData.Module.PurchaseOrderLineExtensionUpdateQuantityReceived(myData.Params, myExtension.Code, 4m);
            // The operation is looked up by the BxID of its order line, which is the operation
            // code the extension points to.
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = myData.Module.ProdOrderOperationGetByCode(myData.Params, operationLine.BxID);
            // Starts from the 0 the order was created with, so 4 is expected afterwards.
            operation.CompletedQuantity += 4m;
            myData.Module.ProductionOrderOperationUpdateOnlyOper(myData.Params, operation);
            BxPPSDataSet.ProductionOrders_LinesRow line = myData.Module.ProdOrderLineGetByObjEntry(myData.Params, operation.Code);
            // Both the outsourced and the total completed quantity of the line grow by the same 4,
            // as the form books them.
            line.CompletedOutsourcedQuantity += 4m;
            line.CompletedQuantity += 4m;
            myData.Module.ProdOrderLineUpdateCompletedAndRejectedQuantities(myData.Params, line);
            string error = null;
            // The receipt quantity is in items: 4 operation units times the extension's
            // items-per-outsourcing-UoM factor.
            myData.Module.GoodsReceiptPOCreate(myData.Params, myData.Supplier, myOrder.DocEntrySBO, myExtension.OperationCode, Convert.ToDouble(4m * myExtension.ItemsPerOutsourcingUoM),
                DateTime.Today, null, myData.Module.BXPREFIX_InventoryManagementGoodsReceiptPO, null, null, true, ref error);
            Assert.Null(error);

            // Read again, because myExtension still holds the quantity received from before the
            // update.
            Assert.Equal(4m, myData.Module.PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(myData.Params, myOrder.DocEntrySBO).QuantityReceived);
            Assert.Equal(4m, myData.Module.ProdOrderOperationGetByCode(myData.Params, operation.Code).CompletedQuantity);
            Assert.Equal(4m, myData.Module.ProdOrderLineGetByObjEntry(myData.Params, operation.Code).CompletedOutsourcedQuantity);
            // Exactly one goods receipt PO exists for the production order, which is the one just
            // created.
            Assert.Single(myData.Module.GoodsReceiptPODocEntriesByProductionOrderDocEntry(myData.Params, myData.ProdOrderDocEntry));
        }

        [Fact]
        public void DeliveryNoteOfTheIssuedMaterialCanBeReprinted()
        {
            // Issues only 2 frames, so the report quantity below can be told apart from the
            // order's 6.
            int issue = DeliverFrame(2m);

            // Frm_OutsourcingDeliveryNoteReprintParameters.AfterLoadCompleted
            BxPPSDataSet.GoodsIssueRowsDataTable issueLines;
            BxPPSDataSet.InventoryTransferRowsDataTable transferLines;
            // Issues are found by the purchase order's document number, which DeliverFrame passed
            // as reference; the out parameter supplies the line table whose names index the
            // report.
            Assert.Equal(new[] { issue }, myData.Module.GoodsIssueQueryForPurchaseOrderDocNumber(myData.Params, myOrder.DocNumSBO, out issueLines)
                .Cast<BxPPSDataSet.GoodsIssueRow>().Select(r => r.DocEntrySBO));
            // The delivery was an issue, so no inventory transfer is found for the order.
            Assert.Empty(myData.Module.InventoryTransferQueryForPurchaseOrderDocNumber(myData.Params, myOrder.DocNumSBO, out transferLines));

            // the print button: the report of the selected issue
            DataSet report = new ValmeTor.BxPPSReports.Rpt_OutsourcingDeliveryNote(myApp, new List<KeyValuePair<int, bool>> { new KeyValuePair<int, bool>(issue, false) },
                myData.Supplier, myOrder.DocNumSBO).GetData();
            // The report names its table after the issue-line table, and only the one issued line
            // must be in it.
            DataRow line = report.Tables[issueLines.TableName].Rows.Cast<DataRow>().Single();
            Assert.Equal("FRAME", line[issueLines.ItemCodeSBOColumn.ColumnName]);
            // Converted first, because the report's column type is not asserted.
            Assert.Equal(2m, Convert.ToDecimal(line[issueLines.QuantitySBOColumn.ColumnName]));
        }

        /// <summary>
        /// Outsourced production orders creation (Frm_OutsourcedProductionOrdersCreation, grid row 0): the source warehouse
        /// narrows the material list to the outsourced operations' items in stock there, the material the product list to
        /// the products whose bill uses it (an item of neither is offered by neither list).
        /// </summary>
        [Fact]
        public void CreationFormNarrowsTheMaterialAndProductLists()
        {
            // The material, the product and an unrelated item, all made unique by the test's key.
            string material = "M" + myData.Key, product = "P" + myData.Key, other = "X" + myData.Key;
            // Next(99999) gives 0..99998, so the id lies in 600000..699998 and links the bill line
            // to the operation row below.
            int lineID = 600000 + new Random().Next(99999);
            using (BxDALInterfaces.BxIADONETTransaction tx = myData.Module.StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, InvntryUom) VALUES (@m, @m, 'pcs'), (@p, @p, 'pcs'), (@x, @x, 'pcs')", "@m", material, "@p", product, "@x", other);
                // Only the material has stock in warehouse 01 (5 on hand).
                tx.ExecuteSQL("INSERT INTO OITW (ItemCode, WhsCode, OnHand) VALUES (@m, '01', 5)", "@m", material);
                // The product's bill uses the material as child 0, tied to the outsourced
                // operation through the shared id.
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, Code, U_BXPBxID) VALUES (@p, 0, @m, @id)", "@p", product, "@m", material, "@id", lineID);
                BxPPSDataSet.ProductTreeOperationDataTable operations = new BxPPSDataSet.ProductTreeOperationDataTable();
                BxPPSDataSet.ProductTreeOperationRow operation = operations.NewProductTreeOperationRow();
                operation.Code = lineID.ToString();
                operation.OperationCode = myData.Item;
                // The outsourced operation row is keyed to the material, which is what lets the
                // warehouse filter pick the material.
                operation.MainProductCode = material;
                operation.IsOutsourced = true;
                operations.AddProductTreeOperationRow(operation);
                tx.SaveDataTable(operations);
                // Committed before the form opens, so the form's choose-from lists see the new
                // rows.
                tx.Commit();
            }
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_OutsourcedProductionOrdersCreation());
            Func<DataColumn, string> uid = c => BxLibCore.BxCoreUtility.GetNormalizedColumnName(c);
            // Turns a grid column's choose-from-list conditions into SQL and runs it on OITM,
            // restricted to the three test items. It returns the items the list would offer.
            Func<DataColumn, string[]> offered = c =>
            {
                var conditions = new SAPbouiCOM.Host.ConditionsHost();
                // The grid is a private field of the form, read by reflection; the conditions are
                // taken from the column's list as XML.
                conditions.LoadFromXML(myClient.Run(() => ((ValmeTor.BxPPSForms.Frm_OutsourcedProductionOrdersCreation.Grd_OutsourcedOperations)typeof(ValmeTor.BxPPSForms.Frm_OutsourcedProductionOrdersCreation)
                    .GetField("myGrid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(myClient.AddOn.GetBxFormByID(form)))
                    .Column(c).CFL.SBOChooseFromList.GetConditions().GetAsXML()));
                var parameters = new Dictionary<string, object> { { "@m", material }, { "@p", product }, { "@x", other } };
                // ToSql fills the dictionary with the parameters its SQL needs, next to @m, @p and
                // @x.
                string where = conditions.ToSql(parameters);
                using (BxDALInterfaces.BxIADONETTransaction tx = myData.Module.StartADONETTransaction())
                    return tx.Query("SELECT ItemCode FROM OITM WHERE ItemCode IN (@m, @p, @x) AND (" + where + ")", parameters.SelectMany(p => new[] { p.Key, p.Value }).ToArray())
                        .Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
            };
            // Setting the source warehouse of row 0 to 01 narrows the material list to the
            // material, the only test item in stock there.
            myClient.Send("setcell " + form + " GRDOUSOP " + uid(BxPPSDataSet.Me.OutsourcingProductionCreation.SourceWHCodeTransColumn) + " 0 01");
            Assert.Equal(new[] { material }, offered(BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialCodeTransColumn));
            // Choosing the material narrows the product list to the product whose bill uses it;
            // "other" is offered by neither list.
            myClient.Send("setcell " + form + " GRDOUSOP " + uid(BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialCodeTransColumn) + " 0 " + material);
            Assert.Equal(new[] { product }, offered(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductCodeTransColumn));
            myClient.Send("close " + form);
        }

        /// <summary>On the creation form an order quantity above the quantity to produce, and a delivery quantity above the order quantity, are refused again when entered again.</summary>
        [Fact]
        public void CreationFormRefusesTooLargeQuantitiesEachTime()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_OutsourcedProductionOrdersCreation());
            Func<DataColumn, string, string> enter = (c, value) => myClient.Send("setcell " + form + " GRDOUSOP " + BxLibCore.BxCoreUtility.GetNormalizedColumnName(c) + " 0 " + value);
            // 10 to produce is accepted and sets the upper bound for the checks below.
            Assert.DoesNotContain("refused", enter(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToProduceTransColumn, "10"));
            // Runs twice so a refusal must hold for a repeated entry, not only for the first one.
            for (int i = 0; i < 2; i++)
            {
                // 20 to order is above the 10 to produce.
                Assert.Contains("value refused by an add-on", enter(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToOrderTransColumn, "20"));
                // 30 to deliver is above every order quantity entered here (at most 20).
                Assert.Contains("value refused by an add-on", enter(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToDeliverTransColumn, "30"));
            }
            myClient.Send("close " + form);
        }
    }
}
