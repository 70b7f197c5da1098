using System;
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
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;

        public SalesPriceCalculationJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        /// <summary>OK of the parameter form (go-to BXCSO) closes it and shows the calculation of the order's lines.</summary>
        [Fact]
        public void ParameterFormGivesWayToTheResultsOfTheLines()
        {
            SAPbobsCOM.Documents order = (SAPbobsCOM.Documents)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = "C1000";
            order.DocDueDate = DateTime.Today.AddDays(10);
            order.Lines.ItemCode = "BIKE";
            order.Lines.Quantity = 2;
            Assert.Equal(0, order.Add());
            int docEntry = int.Parse(myApp.DICompany._DICompany.GetNewObjectKey());

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_CalculateSalesOrder(docEntry));
            string answer = myClient.Send("click " + form + " 1");
            string results = Regex.Match(answer, @"form opened: (\S+) \(type BXPPSCSR\)").Groups[1].Value;
            Assert.Contains("form closed: " + form, answer);
            Assert.DoesNotContain("[smt_Error]", answer);
            string lines = "";
            for (int wait = 0; wait < 60 && !lines.Contains("| BIKE |"); wait++, System.Threading.Thread.Sleep(500))
                lines = myClient.Send("rows " + results + " BXPCSGRD"); // the results calculate in a thread of their own
            Assert.Contains("| BIKE | City bike | 2 |", lines);
            myClient.Send("close " + results);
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
            order.Lines.UnitPrice = 400;
            order.Lines.Add();
            order.Lines.ItemCode = "FRAME";
            order.Lines.Quantity = 2;
            order.Lines.UnitPrice = 90;
            Assert.Equal(0, order.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());

            BxPPSDataSet.SalesOrders_LinesDataTable lines = myApp.BLLModulesManager.GetBLLModule().SalesOrdersLinesQueryForDocEntry(myApp.DBConnectionParams, docEntry);
            BxDictionary<int, decimal> prices = new BxDictionary<int, decimal>();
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
