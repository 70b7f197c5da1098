using System;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxPPS_BLL;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "production order form extension" (form 65211): an order added on the client's form as the client sends it.</summary>
    [Collection(ClientConsole.Collection)]
    public class ProductionOrderFormJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly ClientConsole myClient;
        private readonly ProductionOrderFixupJobTests myProducts;

        public ProductionOrderFormJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            myClient = client;
            myProducts = new ProductionOrderFixupJobTests(db);
        }

        /// <summary>Button 1 adds the order of a product with routing; the add-on's part (item types of the lines, the added order's key) raises no error.</summary>
        [Fact]
        public void OrderAddedOnTheFormIsStoredWithoutError()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            myClient.Send("menu 4369");
            string form = Regex.Match(myClient.Send("forms"), @"(F_\d+)  type 65211").Groups[1].Value;
            myClient.Send("set " + form + " 6 " + product);
            myClient.Send("set " + form + " 12 3");
            myClient.Send("set " + form + " 26 " + DateTime.Today.AddDays(20).ToString("yyyyMMdd"));
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            using (BxIADONETTransaction tx = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule().StartADONETTransaction())
                Assert.Equal(1, tx.Query("SELECT DocEntry FROM OWOR WHERE ItemCode = @p", "@p", product).Rows.Count);
            myClient.Send("close " + form);
        }
    }
}
