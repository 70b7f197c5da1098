using System;
using BxLibCore;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "sales price calculation for a sales order" (go-to BXCSO): the lines Frm_CalculateSalesOrder reads and the prices Frm_CalculateSalesResults saves.</summary>
    public class SalesPriceCalculationJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();

        public SalesPriceCalculationJobTests(CompanyDatabase db)
        {
            myApp.BrokerConnect(db.Params);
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
