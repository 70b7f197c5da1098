using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BxLibCore;
using BxPPSBOImplementations;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "sales quotation simulation" (MRP check of the quotation, 149, with MTOAdvRecommendation): what OnMRPCalculateButtonPressed runs and stores.</summary>
    [Collection(ClientConsole.Collection)]
    public class SalesQuotationSimulationJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;
        private readonly string myKey = "S" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public SalesQuotationSimulationJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        [Fact]
        public void QuotationLineIsSimulatedIntoItsOwnScenario()
        {
            MTOPlanningJobTests.AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000));
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.Documents quotation = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQuotations);
            quotation.CardCode = "C1000";
            quotation.DocDueDate = DateTime.Today.AddDays(30);
            quotation.Lines.ItemCode = myKey;
            quotation.Lines.Quantity = 5;
            quotation.Lines.WarehouseCode = "01";
            quotation.Lines.ShipDate = DateTime.Today.AddDays(30);
            Assert.Equal(0, quotation.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            // the quotation loads into its extended form with the extension's line fields; its MRP calculation
            // (what the simulation parameters form calls) takes the lines by their number (column 110)
            string loaded = myClient.Send("record 149 " + docEntry);
            Assert.DoesNotContain("error", loaded);
            string form = Regex.Match(loaded, @"opened (F_\d+)").Groups[1].Value;
            myClient.Run(() =>
            {
                ((ValmeTor.BxPPSForms.SBOFrm_SalesQuotation)myClient.AddOn.GetBxFormByID(form)).OnMRPCalculateButtonPressed(false, myKey, new List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>>(), false);
                return 0;
            });
            foreach (Match open in Regex.Matches(myClient.Send("forms"), @"(F_\d+)  type (149|65215|65217) "))
                myClient.Send("close " + open.Groups[1].Value);
            int scenario = myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).AbsoluteEntrySBO;
            BxPPSDataSet.OrderRecommendationDataTable created = myApp.BusinessTransactions.OrderRecommendations_QueryByScenario(myApp.DBConnectionParams, scenario, true);

            Assert.True(scenario > 0);
            Assert.True(myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).IsQuotation);
            Assert.Contains(created, r => r.ItemCodeSBO == myKey && r.QuantitySBO == 5m);
            Assert.Contains(myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey), r => !r.IsNull("TopSalesQuotationDocEntry") && r.TopSalesQuotationDocEntry == docEntry);
        }
    }
}
