/*
 * Tests the sales price calculation for sales orders in two ways: by driving the parameter form
 * and its results form through the client console, and by calling the BLL price update directly.
 * The first test builds its own item in one transaction, with a cost schema, a price schema, a
 * tree and a priced material. It then adds an order through the DI API, opens the forms and polls
 * the results grid until the calculated line appears, then accepts the prices. The second test
 * passes a dictionary of line keys and prices to UpdateSalesPrices and reads the order back.
 */
using System;
using BxDALforADONET;
using System.Text.RegularExpressions;
using BxLibCore;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "sales price calculation for a sales order" (go-to BXCSO): the lines Frm_CalculateSalesOrder reads and the prices Frm_CalculateSalesResults saves.</summary>
    [Collection(ClientConsole.Collection)]
    public class SalesPriceCalculationJobTests : IClassFixture<CompanyDatabase>
    {
        /// <summary>
        /// Connected in the constructor; xUnit builds a new instance for each test, so each test
        /// gets its own connection.
        /// </summary>
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;

        public SalesPriceCalculationJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        /// <summary>OK of the parameter form (go-to BXCSO) closes it and shows the price the item's price schema makes of the cost of its tree (2 x 40 material, cost + 50 %); Accept prices writes it into the order.</summary>
        [Fact]
        public void ParameterFormGivesWayToTheResultsOfTheLines()
        {
            // One fresh code serves at once as item, tree, cost schema and price schema code, so
            // the inserted rows point at each other and don't clash with earlier runs.
            string key = "C" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // The rows are committed before the order is added, so the DI API and the forms can
            // see the new item.
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO [@BXPMACCCOSTSCHEMA] (Code, Name) VALUES (@k, @k)", "@k", key);
                tx.ExecuteSQL("INSERT INTO [@BXPMACCCOSTSCHEMALINE] (Code, Name, U_BXPCostSchema, U_BXPDescription, U_BXPLineID, U_BXPLineNo, U_BXPSourceField0) VALUES (@k, @k, @k, 'Material', 1, 10, 'MaterialCost')", "@k", key);
                tx.ExecuteSQL("INSERT INTO [@BXPMACCPRICESCHEMA] (Code, Name) VALUES (@k, @k)", "@k", key);
                // The tree's material line costs 2 x 40 = 80, and ROUND(80 * 1.5; 2) = 120, which
                // is the price the grid row and the order are expected to show.
                tx.ExecuteSQL("INSERT INTO [@BXPMACCPRICESCHEMALINE] (Code, Name, U_BXPPriceSchema, U_BXPDescription, U_BXPFormula, U_BXPLineID, U_BXPLineNo, U_BXPPriceList) VALUES (@k, @k, @k, 'Sales price', 'ROUND(Cost * 1.5; 2)', 1, 10, 1)", "@k", key);
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, TreeType, PrcrmntMtd, DfltWH, InvntryUom, U_BXPCostSchema, U_BXPPriceSchema) VALUES (@k, @k, 'P', 'M', '01', 'pcs', @k, @k)", "@k", key);
                tx.ExecuteSQL("INSERT INTO OITT (Code, TreeType, Qauntity, ToWH) VALUES (@k, 'P', 1, '01')", "@k", key);
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, InvntryUom) VALUES (@m, @m, 'pcs')", "@m", "M" + key);
                tx.ExecuteSQL("INSERT INTO ITM1 (ItemCode, PriceList, Price, Currency) VALUES (@m, 1, 40, 'EUR')", "@m", "M" + key);
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type, U_BXPRowType) VALUES (@k, 0, 0, @m, 2, '01', 4, 1)", "@k", key, "@m", "M" + key);
                tx.Commit();
            }
            SAPbobsCOM.Documents order = (SAPbobsCOM.Documents)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = "C1000";
            order.DocDueDate = DateTime.Today.AddDays(10);
            order.Lines.ItemCode = key;
            order.Lines.Quantity = 2;
            Assert.Equal(0, order.Add());
            // GetNewObjectKey returns the added order's key as a string.
            int docEntry = int.Parse(myApp.DICompany._DICompany.GetNewObjectKey());

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_CalculateSalesOrder(docEntry));
            string answer = myClient.Send("click " + form + " 1");
            // The results form's id is read from the click's answer text by its form type.
            string results = Regex.Match(answer, @"form opened: (\S+) \(type BXPPSCSR\)").Groups[1].Value;
            Assert.Contains("form closed: " + form, answer);
            Assert.DoesNotContain("[smt_Error]", answer);
            string lines = "", calculated = "| " + key + " | " + key + " | 2 |  | 2 | Base Price | 120 | EUR | Y | Calculated |";
            // Up to 60 reads with 500 ms pauses, about 30 seconds. The Sleep sits in the iterator
            // part, so it runs after each read and before the next check.
            for (int wait = 0; wait < 60 && !lines.Contains(calculated); wait++, System.Threading.Thread.Sleep(500))
                lines = myClient.Send("rows " + results + " BXPCSGRD"); // the results calculate in a thread of their own, the line shown before its price
            // Passing the last grid text as the message shows what was there on failure.
            Assert.True(lines.Contains(calculated), lines);
            Assert.Contains("form closed: " + results, myClient.Send("click " + results + " BXPBTNAP"));
            // GetByKey reloads the order so UnitPrice holds what Accept prices saved.
            Assert.True(order.GetByKey(docEntry));
            Assert.Equal(120d, order.Lines.UnitPrice, 4);
        }

        [Fact]
        public void SelectedLinePriceIsWrittenIntoTheOrder()
        {
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.Documents order = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = "C1000";
            order.DocDueDate = DateTime.Today.AddDays(10);
            order.Lines.ItemCode = "BIKE";
            order.Lines.Quantity = 1;
            // Both lines get explicit prices, so it is visible which one the update changed.
            order.Lines.UnitPrice = 400;
            // Lines.Add moves to a new line; the fields set after it fill the second line.
            order.Lines.Add();
            order.Lines.ItemCode = "FRAME";
            order.Lines.Quantity = 2;
            order.Lines.UnitPrice = 90;
            Assert.Equal(0, order.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());

            BxPPSDataSet.SalesOrders_LinesDataTable lines = myApp.BLLModulesManager.GetBLLModule().SalesOrdersLinesQueryForDocEntry(myApp.DBConnectionParams, docEntry);
            BxDictionary<int, decimal> prices = new BxDictionary<int, decimal>();
            // Key 1 ends up on the line at index 1 (FRAME), while index 0 keeps its 400, as the
            // checks below show.
            prices.Add(1, 123.45m);
            myApp.BLLModulesManager.GetBLLModule().UpdateSalesPrices(myApp.DBConnectionParams, SAPbobsCOM.BoObjectTypes.oOrders, lines, prices);

            Assert.True(order.GetByKey(docEntry));
            order.Lines.SetCurrentLine(0);
            Assert.Equal(400d, order.Lines.UnitPrice);
            order.Lines.SetCurrentLine(1);
            Assert.Equal(123.45d, order.Lines.UnitPrice, 4);
        }
    }
}
