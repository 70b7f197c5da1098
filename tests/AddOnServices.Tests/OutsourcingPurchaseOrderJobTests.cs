using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// A production order of the demo bike with an operation outsourced to a supplier of its own
    /// (the operation item, the supplier and the order are made per test); the operation is the
    /// order's line of the operation item and needs the order's frame.
    /// </summary>
    public class OutsourcedOperation
    {
        public readonly BxDBConnectionParams Params;
        public readonly BxPPSBLLModule Module;
        public readonly SAPbobsCOM.Company Company;
        public readonly string Key = Guid.NewGuid().ToString("N").Substring(0, 10);
        public readonly string Item, Supplier;
        public readonly int ProdOrderDocEntry;
        public readonly BxPPSDataObjectSet.ProductionOrderOperationObjectRow Operation = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow();

        public OutsourcedOperation(BxDBConnectionParams dbParams, decimal quantity)
        {
            Params = dbParams;
            Module = BxPPS_BLLModulesManager.Get(dbParams).GetProdOrderBLLModule();
            Company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            Item = "OP" + Key;
            Supplier = "V" + Key;
            SAPbobsCOM.Items item = (SAPbobsCOM.Items)Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            item.ItemCode = Item;
            item.ItemName = "Painting " + Key;
            Assert.Equal(0, item.Add());
            Sql("INSERT INTO [OCRD] ([CardCode], [CardName], [CardType]) VALUES ('" + Supplier + "', 'Painter " + Key + "', 'S')");
            SAPbobsCOM.ProductionOrders order = (SAPbobsCOM.ProductionOrders)Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            order.ItemNo = "BIKE";
            order.PlannedQuantity = (double)quantity;
            order.DueDate = new DateTime(2031, 9, 1);
            // the frame goes to the supplier for the operation (its material), then the operation's own line
            order.Lines.ItemNo = "FRAME";
            order.Lines.BaseQuantity = 1;
            order.Lines.PlannedQuantity = (double)quantity;
            order.Lines.UserFields.Fields.Item("U_BXPBxID").Value = "M" + Key;
            order.Lines.UserFields.Fields.Item("U_BXPOperationReference").Value = "O" + Key;
            order.Lines.Add();
            order.Lines.ItemNo = Item;
            order.Lines.BaseQuantity = 1;
            order.Lines.PlannedQuantity = (double)quantity;
            order.Lines.UserFields.Fields.Item("U_BXPBxID").Value = "O" + Key;
            // as the add-on's fix-up of a new order leaves them
            order.Lines.UserFields.Fields.Item("U_BXPCompletedQuantity").Value = 0;
            order.Lines.UserFields.Fields.Item("U_BXPCompletedOutsourcedQuantity").Value = 0;
            Assert.Equal(0, order.Add());
            ProdOrderDocEntry = int.Parse(Company.GetNewObjectKey());
            Operation.Code = "O" + Key;
            Operation.Name = Operation.Code;
            Operation.ProductionOrderDocEntry = ProdOrderDocEntry;
            Operation.OperationCode = Item;
            Operation.OperationName = "Painting";
            Operation.IsOutsourced = true;
            Operation.PlannedQuantity = quantity;
            Operation.EndDate = new DateTime(2031, 8, 20);
            Operation.EndTime = new BxLibCore.BxTime(14, 30);
            Operation.OutsourcingUoM = "pcs";
            Operation.ItemsPerOutsourcingUnit = 1m;
            BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            operations.Add(Operation);
            Module.ProductionOrderOperationCreateOrUpdate(dbParams, operations, true, true, false);
        }

        public void Sql(string sql)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(Params, false))
            {
                tx.ExecuteSQL(sql);
                tx.Commit();
            }
        }

        /// <summary>A document of the supplier with one line of the operation item, as the client adds it; its doc entry.</summary>
        public int AddDocument(SAPbobsCOM.BoObjectTypes type, decimal quantity)
        {
            SAPbobsCOM.Documents document = (SAPbobsCOM.Documents)Company.GetBusinessObject(type);
            document.CardCode = Supplier;
            document.DocDueDate = new DateTime(2031, 8, 15);
            document.Lines.ItemCode = Item;
            document.Lines.Quantity = (double)quantity;
            Assert.Equal(0, document.Add());
            return int.Parse(Company.GetNewObjectKey());
        }
    }

    /// <summary>
    /// Jobs "purchase order extension for outsourced operations" (form 142: after add, after update)
    /// and "goods receipt PO and goods return: outsourcing updates" (forms 143 and 182, after add):
    /// the documents entered in the client's forms.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class OutsourcingPurchaseOrderJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly OutsourcedOperation myData;
        private readonly ClientConsole myClient;

        public OutsourcingPurchaseOrderJobTests(CompanyDatabase db, ClientConsole client)
        {
            myData = new OutsourcedOperation(db.Params, 6m);
            myClient = client;
        }

        /// <summary>Enters a document of the supplier with one line of the item in its client form (142, 143, 182) and adds it; its doc entry.</summary>
        internal static int EnterDocument(ClientConsole client, OutsourcedOperation data, string formType, decimal quantity)
        {
            string form = Regex.Match(client.Send("open " + formType), @"opened (F_\d+)").Groups[1].Value;
            client.Send("set " + form + " 4 " + data.Supplier);
            client.Send("set " + form + " 12 20310815");
            client.Send("setcell " + form + " 38 1 1 " + data.Item);
            client.Send("setcell " + form + " 38 11 1 " + quantity.ToString(CultureInfo.InvariantCulture));
            Assert.Contains("[smt_Success]", client.Send("click " + form + " 1"));
            client.Send("close " + form);
            SAPbobsCOM.Recordset last = (SAPbobsCOM.Recordset)data.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            last.DoQuery("SELECT MAX(DocEntry) FROM " + (formType == "142" ? "OPOR" : formType == "143" ? "OPDN" : "ORPD") + " WHERE CardCode = '" + data.Supplier + "'");
            return Convert.ToInt32(last.Fields.Item(0).Value);
        }

        /// <summary>The purchase order of the operation gets its extension with the operation's material; a goods receipt and a return count on it.</summary>
        [Fact]
        public void PurchaseOrderOfAnOutsourcedOperationGetsItsExtensionAndReceiptsCountOnIt()
        {
            BxPPSBLLModule module = myData.Module;
            int poDocEntry = EnterDocument(myClient, myData, "142", 6m);

            BxPPSDataSet.PurchaseOrderLineExtensionRow extension = module.PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(myData.Params, poDocEntry);
            Assert.Equal(myData.Operation.Code, extension.ProductionOrderOperationLineID);
            Assert.Equal(myData.ProdOrderDocEntry, extension.ProductionOrderDocEntry);
            Assert.Equal(myData.Supplier, extension.Supplier);
            Assert.Equal(6m, extension.QuantityOnOrder);
            BxPPSDataSet.PurchaseOrderLineMaterialsRow material = module.PurchaseOrderLineMaterialsQueryByPurchaseOrderLineExtensionCode(myData.Params, extension.Code, false)
                .Cast<BxPPSDataSet.PurchaseOrderLineMaterialsRow>().Single();
            Assert.Equal("FRAME", material.MaterialCode);
            Assert.Equal(6m, material.QuantityPlanned);

            EnterDocument(myClient, myData, "143", 4m);
            Assert.Equal(4m, module.PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(myData.Params, poDocEntry).QuantityReceived);
            EnterDocument(myClient, myData, "182", 1m);
            Assert.Equal(3m, module.PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(myData.Params, poDocEntry).QuantityReceived);
        }

        [Fact]
        public void GoodsReceivedWithoutAnOrderCountOnTheOperationsQuotation()
        {
            ValmeTor.ValmeTor app = new ValmeTor.ValmeTor();
            app.BrokerConnect(myData.Params);
            BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow();
            supplier.SupplierCode = myData.Supplier;
            supplier.PlannedQuantity = 6m;
            // the quotation asked for from the operation details (Frm_ProdOrderOperationDetails)
            BxPPSDataSet.PurchaseQuotationsRow quotation = ValmeTor.BusinessServiceFramework.BxPPSBSMRP.OnCreateNewPurchaseQuotation(app, supplier,
                myData.Module.ProdOrderOperationGetByCode(myData.Params, myData.Operation.Code), myData.Module.ProdOrderGetByDocEntry(myData.Params, myData.ProdOrderDocEntry), 6m).Key;

            // SBOFrm_GoodsReceiptPO.FormDataEvent_Add, after a successful add
            int receiptDocEntry = myData.AddDocument(SAPbobsCOM.BoObjectTypes.oPurchaseDeliveryNotes, 2m);
            myData.Module.PurchaseQuotationLineExtensionUpdateForGoodsReceiptPO(myData.Params, receiptDocEntry);
            myData.Module.PurchaseOrderLineExtensionUpdateForGoodsReceiptPO(myData.Params, receiptDocEntry);

            Assert.Equal(2m, myData.Module.PurchaseQuotationLineExtensionGetByPurchaseQuotationDocEntry(myData.Params, quotation.DocEntrySBO).QuantityReceivedNoOrder);
        }
    }
}
