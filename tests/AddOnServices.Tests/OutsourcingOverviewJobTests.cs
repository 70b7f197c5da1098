using System;
using System.Linq;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "outsourced manufacturing overview" (menus BXPPSOMOM, BXPPSOMOCH): what the grid's
    /// RefreshData and the chart read of an open outsourcing purchase order.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class OutsourcingOverviewJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly OutsourcedOperation myData;

        private readonly ClientConsole myClient;

        public OutsourcingOverviewJobTests(CompanyDatabase db, ClientConsole client)
        {
            myData = new OutsourcedOperation(db.Params, 5m);
            myClient = client;
        }

        /// <summary>Refresh lists the open outsourcing order with its operation and dates, each in its column.</summary>
        [Fact]
        public void OverviewShowsTheOpenOutsourcingOrderWithItsOperationAndDates()
        {
            int poDocEntry = OutsourcingPurchaseOrderJobTests.EnterDocument(myClient, myData, "142", 5m);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_OutsourcedManufacturingOverview());
            myClient.Send("click " + form + " OMORefrsh");
            string rows = myClient.Send("rows " + form + " OMOGRD");
            myClient.Send("close " + form);

            // product, its quantity and due date, production order and line, purchase order, operation, its due date and time, quantities, supplier
            Assert.Contains("| BIKE | City bike | 5 | 09/01/2031 00:00:00 | " + myData.Module.ProdOrderGetByDocEntry(myData.Params, myData.ProdOrderDocEntry).DocumentNumberSBO
                + " | 2 | " + myData.Module.PurchaseOrderGetByDocEntry(myData.Params, poDocEntry).DocNumSBO + " | " + myData.Item + " | Painting | O" + myData.Key
                + " | 08/20/2031 00:00:00 | 14:30 | 5 | 0 | " + myData.Supplier + " | Painter " + myData.Key + " | 5 | 5 | 0 | 08/15/2031 00:00:00 |", rows);
        }
    }
}
