using System.Linq;
using System.Text.RegularExpressions;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "outsourced-manufacturing PO details" (the outsourcing-details button of form 142):
    /// Frm_PurchaseOrderForOutsourcedManufacturingDetails as the client sends it, for a purchase
    /// order of the operation entered in the client.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class OutsourcingDetailsJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly OutsourcedOperation myData;
        private readonly ClientConsole myClient;

        public OutsourcingDetailsJobTests(CompanyDatabase db, ClientConsole client)
        {
            myData = new OutsourcedOperation(db.Params, 6m);
            myClient = client;
        }

        /// <summary>The details show what is open of the order and its material; a changed quantity to transfer is saved by button 1.</summary>
        [Fact]
        public void DetailsShowTheOpenQuantityAndSaveAChangedMaterialQuantity()
        {
            int poDocEntry = OutsourcingPurchaseOrderJobTests.EnterDocument(myClient, myData, "142", 6m);
            string order = Regex.Match(myClient.Send("record 142 " + poDocEntry), @"opened (F_\d+)").Groups[1].Value;
            string form = Regex.Match(myClient.Send("click " + order + " OutsDetBtn"), @"form opened: (\S+) \(type BXPPSPOOMD\)").Groups[1].Value;
            string items = myClient.Send("items " + form);
            Assert.Contains("OperationNameTrans  it_EDIT = 'Painting'", items);
            Assert.Contains("BXQTYOPEN  it_EDIT = '6", items);
            Assert.Contains("| FRAME | Bike frame | 6 | 6", myClient.Send("rows " + form + " BXPUODMAT"));

            myClient.Send("setcell " + form + " BXPUODMAT QuantityToTransferTrans 0 5");
            myClient.Send("click " + form + " 1");
            myClient.Send("close " + form);
            myClient.Send("close " + order);

            string extension = myData.Module.PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(myData.Params, poDocEntry).Code;
            Assert.Equal(5m, myData.Module.PurchaseOrderLineMaterialsQueryByPurchaseOrderLineExtensionCode(myData.Params, extension, false).Cast<BxPPSDataSet.PurchaseOrderLineMaterialsRow>().Single().QuantityPlanned);
        }
    }
}
