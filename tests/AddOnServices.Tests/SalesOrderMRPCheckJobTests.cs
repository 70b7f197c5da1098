using System;
using System.Text.RegularExpressions;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "sales order extension: MRP delivery-date check" (sales order 139): its MRP check button as the client sends it.</summary>
    [Collection(ClientConsole.Collection)]
    public class SalesOrderMRPCheckJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;
        private readonly string myKey = "C" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public SalesOrderMRPCheckJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        /// <summary>The check of an open order writes the date its lines can be made into the order's MRP date field.</summary>
        [Fact]
        public void CheckGivesTheDateTheLinesCanBeMade()
        {
            MTOPlanningJobTests.AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000), "N");
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.Documents order = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = "C1000";
            order.DocDueDate = DateTime.Today.AddDays(20);
            order.Lines.ItemCode = myKey;
            order.Lines.Quantity = 4;
            order.Lines.WarehouseCode = "01";
            order.Lines.ShipDate = DateTime.Today.AddDays(20);
            Assert.Equal(0, order.Add());

            string form = Regex.Match(myClient.Send("record 139 " + company.GetNewObjectKey()), @"opened (F_\d+)").Groups[1].Value;
            Assert.DoesNotContain("[smt_Error]", myClient.Send("click " + form + " BXPPS101"));
            string mrpDate = Regex.Match(myClient.Send("items " + form), @"BXPPS100  it_EDIT = '(\d*)'").Groups[1].Value;
            myClient.Send("close " + form);

            Assert.True(DateTime.ParseExact(mrpDate, "yyyyMMdd", null) >= DateTime.Today);
        }
    }
}
