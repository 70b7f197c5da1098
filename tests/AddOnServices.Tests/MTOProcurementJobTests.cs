/*
 * Checks the MTO procurement drill-down forms and the reference queries behind them, using
 * reference rows the tests write themselves under a fresh key. Some top sales order numbers are
 * random and match no document, because only the reference rows point at them. Purchase documents
 * are created through the DI API when a form has to load a real one. Forms are opened through the
 * shared client console, read as text and closed before the assertions. The last test calls the
 * query methods directly, checking that both ways of naming a sales order top order find the same
 * references.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BxPPSBOImplementations;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "MTO procurement drill-downs" (go-tos BXMTOPR/BXMTOPG of the sales order, drill-down of the problem report):
    /// what Frm_ProcurementOrders loads for a top sales order line, named as each caller names it.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class MTOProcurementJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;
        /// <summary>
        /// "R" plus 10 hex characters from a new GUID, so the key is a plain word in the regular
        /// expressions below and unique to this test instance.
        /// </summary>
        private readonly string myKey = "R" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public MTOProcurementJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        /// <summary>The sales order's go-to BXMTOPR lists the line's orders by their order type; the purchase order's BXMTOSRF (order type OPUR) opens on its references.</summary>
        [Fact]
        public void ProcurementOrdersOfTheLineAndReferencesOfThePurchaseOrderOpen()
        {
            // Random.Next(100000000) gives 0 to 99999999, so the entry falls between 1500000000
            // and 1599999999, which stays inside int. No sales order is created with it.
            int docEntry = 1500000000 + new Random().Next(100000000);
            SAPbobsCOM.Documents purchase = (SAPbobsCOM.Documents)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oPurchaseOrders);
            purchase.CardCode = "C1000";
            purchase.DocDueDate = new DateTime(2031, 2, 1);
            purchase.Lines.ItemCode = "FRAME";
            purchase.Lines.Quantity = 2;
            Assert.Equal(0, purchase.Add());
            int purchaseEntry = int.Parse(myApp.DICompany._DICompany.GetNewObjectKey());
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            foreach (BxPPSDataSet.VVOrderTypeEnum orderType in new[] { BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, BxPPSDataSet.VVOrderTypeEnum.Purchase })
            {
                BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference = references.NewOrderRecomTopOrderLinesReferenceRow();
                // The code appends the enum's integer value, so the two references get different
                // codes under the same key.
                reference.Code = reference.Name = myKey + (int)orderType;
                reference.MTOScenario = reference.ItemCode = myKey;
                // References are stored with SO_SalesOrder, while the form below is opened with
                // ot_SalesOrder, so the test depends on the two names finding the same rows.
                reference.TopOrderType = BxPPSDataSet.VVOrderTypeEnum.SO_SalesOrder;
                reference.TopSalesOrderDocEntry = docEntry;
                reference.TopOrderDocLine = 0;
                reference.OrderType = orderType;
                reference.Quantity = 2;
                reference.IsGrouped = false;
                if (orderType == BxPPSDataSet.VVOrderTypeEnum.Purchase)
                {
                    reference.PurchaseOrderDocEntry = purchaseEntry;
                    reference.PurchaseOrderDocLine = 0;
                }
                references.AddOrderRecomTopOrderLinesReferenceRow(reference);
            }
            myApp.BusinessTransactions.SOLReferences_Create(myApp.DBConnectionParams, references);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ProcurementOrders(BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder, docEntry, 1, 0, 1));
            string rows = myClient.Send("rows " + form + " ORCMGrid");
            myClient.Send("close " + form);
            // Each pattern must match somewhere in the grid text, one for each of the two
            // references written above.
            Assert.Matches(myKey + @" \|  \| 202 \|", rows);
            Assert.Matches(myKey + @" \|  \| 22 \|", rows);

            // The references form is opened from the purchase order side, with type OPUR and the
            // purchase order's entry, and must find the purchase reference.
            form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_SOLReferences(BxPPSDataSet.VVOrderTypeEnum.OPUR, purchaseEntry, 1, 0, 1));
            rows = myClient.Send("rows " + form + " SORefGrid");
            myClient.Send("close " + form);
            Assert.Contains(myKey, rows);
        }

        /// <summary>
        /// The purchase quotation (540000988, menu 39698) opens on the number left in the post office (SBOFrm_PurchaseQuotation);
        /// what its go-to BXMTOSRF calls after its licence check opens the references on the selected row's line and shows the line's reference.
        /// </summary>
        [Fact]
        public void PurchaseQuotationOpensOnItsNumberAndItsRowLeadsToItsReferences()
        {
            SAPbobsCOM.Documents quotation = (SAPbobsCOM.Documents)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oPurchaseQuotations);
            quotation.CardCode = "C1000";
            quotation.Lines.ItemCode = "FRAME";
            quotation.Lines.Quantity = 2;
            Assert.Equal(0, quotation.Add());
            // Reloading by the new key fills DocEntry and DocNum, which the reference and the form
            // checks below read.
            quotation.GetByKey(int.Parse(myApp.DICompany._DICompany.GetNewObjectKey()));
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable made = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference = made.NewOrderRecomTopOrderLinesReferenceRow();
            // No item code is set here, so the key reaches the grid only through Code, Name or
            // scenario.
            reference.Code = reference.Name = reference.MTOScenario = myKey;
            reference.TopOrderType = BxPPSDataSet.VVOrderTypeEnum.SO_SalesOrder;
            reference.TopSalesOrderDocEntry = 1500000000 + new Random().Next(100000000);
            reference.TopOrderDocLine = 0;
            reference.OrderType = BxPPSDataSet.VVOrderTypeEnum.PurchaseQuotation;
            reference.PurchaseQuotationDocEntry = quotation.DocEntry;
            reference.PurchaseQuotationDocLine = 0;
            made.AddOrderRecomTopOrderLinesReferenceRow(reference);
            myApp.BusinessTransactions.SOLReferences_Create(myApp.DBConnectionParams, made);

            // The number is set through Run on the client before the menu is sent, because the
            // quotation form reads it from the post office when it opens.
            myClient.Run(() => myClient.AddOn.ServiceManager.PostOffice.PuQ_PurchaseQuotationDocNumToDisplayWhenPuQFormOpened = quotation.DocNum);
            // Groups[1].Value is empty when no F_ form id appears, and then the item check below
            // fails.
            string form = Regex.Match(myClient.Send("menu 39698"), @"form opened: (F_\d+)").Groups[1].Value;
            Assert.Contains("8  it_EDIT = '" + quotation.DocNum + "'", myClient.Send("items " + form));
            // Selects row 1 of item 38, the matrix row whose line the references form must show.
            myClient.Send("select " + form + " 38 1");
            string references = myClient.Open(() =>
            {
                BxLib.BxFormUI wrapper = myClient.AddOn.GetBxFormByID(form);
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                // Matrix and GetLineNumberFromGridRowNumber are non-public, so they are reached by
                // reflection; if either name is absent, GetProperty or GetMethod returns null and
                // the call throws inside the lambda.
                int row = ((SAPbouiCOM.Matrix)wrapper.GetType().GetProperty("Matrix", flags).GetValue(wrapper)).GetNextSelectedRow();
                int line = (int)wrapper.GetType().GetMethod("GetLineNumberFromGridRowNumber", flags).Invoke(wrapper, new object[] { quotation.DocEntry, row });
                // These are the call's remaining arguments: the line found above and the selected
                // row, followed by the item, empty strings, quantity 2 and today's date.
                return myClient.AddOn.ServiceManager.UIFactory.NewFrm_SOLReferences(BxPPSDataSet.VVOrderTypeEnum.SB_PurchaseQuotation, quotation.DocEntry, quotation.DocNum, line, row, "FRAME", "", 2m, "", DateTime.Today);
            });
            string items = myClient.Send("items " + references);
            string rows = myClient.Send("rows " + references + " SORefGrid");
            myClient.Send("close " + references);
            myClient.Send("close " + form);
            // The header items must show the quotation's number and the line field '1' for the
            // selected first row.
            Assert.Contains("ProcOrdNo  it_EDIT = '" + quotation.DocNum + "'", items);
            Assert.Contains("ProcOrdLn  it_EDIT = '1'", items);
            Assert.Contains(myKey, rows); // the reference made for the quotation's line
        }

        /// <summary>
        /// Checks the reference queries directly: a sales order line must lead to its references
        /// under either name for the top order type and to every reference of its scenario, and a
        /// production order must lead back to its own reference.
        /// </summary>
        [Fact]
        public void SalesOrderLineLeadsToTheProcurementOrdersOfItsScenario()
        {
            int docEntry = 1500000000 + new Random().Next(100000000);
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            foreach (int line in new[] { 0, 1 })
            {
                BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference = references.NewOrderRecomTopOrderLinesReferenceRow();
                reference.Code = reference.Name = myKey + line;
                reference.MTOScenario = myKey;
                reference.TopOrderType = BxPPSDataSet.VVOrderTypeEnum.SO_SalesOrder;
                reference.TopSalesOrderDocEntry = docEntry;
                reference.TopOrderDocLine = line;
                // The production order entries are not real documents, just docEntry plus the line
                // number, so the last query can look one up by value.
                reference.ProductionOrderDocEntry = docEntry + line;
                references.AddOrderRecomTopOrderLinesReferenceRow(reference);
            }
            myApp.BusinessTransactions.SOLReferences_Create(myApp.DBConnectionParams, references);

            // the sales order go-to names its top order ot_SalesOrder, the problem report's drill-down ord_so
            foreach (BxPPSDataSet.VVOrderTypeEnum topOrderType in new[] { BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder, BxPPSDataSet.VVOrderTypeEnum.ord_so })
            {
                // With docEntry and 1, each naming must return exactly one of the two references,
                // or Single throws.
                BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable ofLine = myApp.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder(myApp.DBConnectionParams, topOrderType, true, false, docEntry, 1);
                BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow first = ofLine.Single();
                // Null columns are mapped to 0 before the call, because reading a null column
                // through a typed row property throws. The top entry worked out from the row must
                // be the sales order entry.
                Assert.Equal(docEntry, BoSOLReferencesImpl.GetTopOrderDocEntry(first.TopOrderType, first.TopSalesOrderDocEntry, first.IsNull("TopSalesQuotationDocEntry") ? 0 : first.TopSalesQuotationDocEntry, first.IsNull("TopProductionOrderDocEntry") ? 0 : first.TopProductionOrderDocEntry));
                // The scenario query must return both references, one for each line, since they
                // share the key as scenario.
                Assert.Equal(2, myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, first.MTOScenario).Count);
            }
            // a production order of the scenario leads back to its reference (asTopOrder false)
            Assert.Equal(myKey + "1", myApp.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder(myApp.DBConnectionParams, BxPPSDataSet.VVOrderTypeEnum.Production, false, false, docEntry + 1, -1).Single().Code);
        }
    }
}
