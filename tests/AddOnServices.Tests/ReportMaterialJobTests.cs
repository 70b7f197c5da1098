using System;
using System.Data;
using System.Linq;
using BxPPSDataSets;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.BxPPSReports;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// The add-on connected to the company database without a client, as its broker does (BrokerConnect), for the reports
    /// that read through its services; and the items, bills of materials and production orders the report tests make.
    /// </summary>
    public class ReportAddOn : CompanyDatabase
    {
        public readonly ValmeTor.ValmeTor App = new ValmeTor.ValmeTor(true);
        public readonly SAPbobsCOM.Company Company;

        public ReportAddOn()
        {
            App.BrokerConnect(Params);
            Company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(Params);
            // the minute, as the add-on's database set-up installs it
            App.BLLModulesManager.GetMasterDataBLLModule().TimeUnitsAddWithADO(Params, "min", "Minutes", 60);
        }

        /// <summary>A stock item with the quantity on hand in warehouse 01.</summary>
        public string NewItem(string code, decimal onHand)
        {
            SAPbobsCOM.Items item = (SAPbobsCOM.Items)Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            item.ItemCode = code;
            item.ItemName = "Item " + code;
            item.ItemsGroupCode = 100;
            Assert.Equal(0, item.Add());
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery("UPDATE OITM SET OnHand = " + onHand + ", DfltWH = '01', InvntryUom = 'pcs' WHERE ItemCode = '" + code + "'");
            rs.DoQuery("UPDATE OITW SET OnHand = " + onHand + " WHERE ItemCode = '" + code + "' AND WhsCode = '01'");
            return code;
        }

        /// <summary>A production bill of materials: parent made of the components (code, quantity per parent).</summary>
        public void NewTree(string parent, params Tuple<string, double>[] components)
        {
            SAPbobsCOM.ProductTrees tree = (SAPbobsCOM.ProductTrees)Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
            tree.TreeCode = parent;
            tree.Quantity = 1;
            tree.Warehouse = "01";
            for (int i = 0; i < components.Length; i++)
            {
                if (i > 0) tree.Items.Add();
                tree.Items.ItemCode = components[i].Item1;
                tree.Items.Quantity = components[i].Item2;
                tree.Items.Warehouse = "01";
            }
            Assert.Equal(0, tree.Add());
        }

        /// <summary>A released production order of the item (its lines exploded from its bill of materials); returns its DocEntry.</summary>
        public int NewOrder(string item, double quantity, DateTime due)
        {
            SAPbobsCOM.ProductionOrders order = (SAPbobsCOM.ProductionOrders)Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            order.ItemNo = item;
            order.PlannedQuantity = quantity;
            order.DueDate = due;
            order.StartDate = due.AddDays(-2);
            order.ProductionOrderStatus = SAPbobsCOM.BoProductionOrderStatusEnum.boposReleased;
            Assert.Equal(0, order.Add());
            int docEntry = int.Parse(Company.GetNewObjectKey());
            // the row types the add-on gives the lines of an order made from a bill of materials
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery("UPDATE WOR1 SET U_BXPRowTy = " + BxPPSDataSet.VVBOMRowType.ToInt(BxPPSDataSet.VVBOMRowTypeEnum.Material) + " WHERE DocEntry = " + docEntry);
            return docEntry;
        }
    }

    /// <summary>Material reports: material requirements (BXPPSMTRQ), material shortage detection (BXPPSMASHO), material account (PPSMatG), material waiters (PPSMaW).</summary>
    public class ReportMaterialJobTests : IClassFixture<ReportAddOn>
    {
        private readonly ReportAddOn my;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        public ReportMaterialJobTests(ReportAddOn addOn)
        {
            my = addOn;
        }

        private int ProductOf(string material, decimal materialOnHand, double perProduct, double orderQuantity, DateTime due)
        {
            my.NewItem(material, materialOnHand);
            my.NewItem("P" + myKey, 0);
            my.NewTree("P" + myKey, Tuple.Create(material, perProduct));
            return my.NewOrder("P" + myKey, orderQuantity, due);
        }

        [Fact]
        public void MaterialRequirementsReportListsTheComponentsOfTheOrder()
        {
            int docEntry = ProductOf("M" + myKey, 5, 3, 4, DateTime.Today.AddDays(10));
            BxPPSDataSet.QueryParameters par = new BxPPSDataSet.QueryParameters { ProductionOrderDocEntryFrom = docEntry, ProductionOrderDocEntryTo = docEntry, IncludePlannedProdOrders = true };

            DataSet report = new Rpt_MaterialRequirements(my.App, par).GetData();

            DataRow line = report.Tables["ProductionOrders_Lines"].Rows.Cast<DataRow>().Single();
            Assert.Equal("M" + myKey, line["ItemNoSBO"]);
            Assert.Equal(12m, Convert.ToDecimal(line["PlannedQuantitySBO"]));
            // the order's number and due date
            Assert.Equal(my.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(my.Params, docEntry).DocumentNumberSBO, Convert.ToInt32(line["DocNumberTrans"]));
            Assert.Equal(DateTime.Today.AddDays(10), Convert.ToDateTime(line["DueDate"]));
        }

        [Fact]
        public void MaterialShortageDetectionFindsThePlantedShortage()
        {
            my.NewItem("S" + myKey, 2);
            SAPbobsCOM.Documents order = (SAPbobsCOM.Documents)my.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = "C1000";
            order.DocDueDate = DateTime.Today.AddDays(10);
            order.Lines.ItemCode = "S" + myKey;
            order.Lines.Quantity = 7;
            order.Lines.WarehouseCode = "01";
            order.Lines.ShipDate = DateTime.Today.AddDays(10);
            order.Lines.Add();
            order.Lines.ItemCode = "S" + myKey;
            order.Lines.Quantity = 3;
            order.Lines.WarehouseCode = "01";
            order.Lines.ShipDate = DateTime.Today.AddDays(12);
            Assert.Equal(0, order.Add());

            int salesOrder = int.Parse(my.Company.GetNewObjectKey());
            int productionOrder = ProductOf("M" + myKey, 5, 3, 4, DateTime.Today.AddDays(10));

            BxPPSDataSet.ItemShortageReportDataTable shortages = my.App.ServiceManager.OpenBxPPSBSMRP().Run_MissingPartsReportMaterialFlow();

            // each line is short by what it lacks itself: the first shortage is booked back, not counted again
            BxPPSDataSet.ItemShortageReportRow[] sold = shortages.Where(r => r.ItemCodeTrans == "S" + myKey).ToArray();
            Assert.All(sold, r => Assert.Equal(salesOrder, r.DocumentEntryTrans));
            Assert.Equal(new[] { 3m, 5m }, sold.Select(r => r.QuantityTrans).OrderBy(q => q));
            // the production order supplies its product, it does not consume it
            Assert.DoesNotContain(shortages, r => r.ItemCodeTrans == "P" + myKey);
            // 4 products of 3 materials each need 12 of the 5 in stock
            BxPPSDataSet.ItemShortageReportRow material = shortages.Single(r => r.ItemCodeTrans == "M" + myKey);
            Assert.Equal(BxPPSDataSet.VVItemShortageOrderTypeEnum.ProductionOrderLine, material.OrderTypeTrans);
            Assert.Equal(productionOrder, material.DocumentEntryTrans);
            Assert.Equal("P" + myKey, material.MainProductCodeTrans);
            Assert.Equal(7m, material.QuantityTrans);
        }

        [Fact]
        public void MaterialAccountRunsTheStockDownByTheOrdersNeed()
        {
            ProductOf("M" + myKey, 20, 3, 4, DateTime.Today.AddDays(10));

            // the stock of a warehouse other tests made (0) is a line of its own
            SResPlan[] account = my.App.ServiceManager.OpenBxPPSBSMRP().GetMaterialAccount("M" + myKey, DateTime.Today, DateTime.Today.AddDays(30), true).Values.Where(p => p.Quantity != 0).ToArray();

            Assert.Equal(new[] { 20m, -12m }, account.Select(p => p.DeltaQuantity));
            Assert.Equal(new[] { 20m, 8m }, account.Select(p => p.TotalQuantity));
        }

        [Fact]
        public void MaterialWaitersAreTheOrdersStillNeedingTheMaterial()
        {
            int docEntry = ProductOf("M" + myKey, 0, 3, 4, DateTime.Today.AddDays(10));
            // a second order, whose line has the same line number
            int second = my.NewOrder("P" + myKey, 2, DateTime.Today.AddDays(12));

            BxPPSDataSet.MaterialWaitersReportRow[] waiters = my.App.BLLModulesManager.GetBLLModule().MaterialWaitersQueryByItemCode(my.Params, "M" + myKey).ToArray();

            Assert.Equal(new[] { docEntry, second }.Select(d => my.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(my.Params, d).DocumentNumberSBO), waiters.Select(w => w.ProductionOrderDocNumTrans).OrderBy(n => n));
            Assert.Equal(new[] { 6m, 12m }, waiters.Select(w => w.QuantityTrans).OrderBy(q => q));
        }
    }
}
