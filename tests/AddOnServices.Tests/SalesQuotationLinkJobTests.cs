/*
 * Checks that the scenario a quotation simulation leaves behind is removed once the quotation is
 * carried into a follow-up document. Both tests add a quotation through the DI API and, in one
 * transaction, insert an OMRP scenario row under a fresh code and write that code into the
 * quotation lines' U_BXPMTOSc column. The first test copies the quotation into a delivery through
 * the client console and checks that adding the delivery clears the lines and deletes the
 * scenario. The second runs the BLL steps directly in order: read the code from the lines, clear
 * the lines, then delete the scenario with its references. It also checks that the references and
 * recommendations are gone.
 */
using System;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "quotation-link cleanup on follow-up documents" (delivery, A/R invoice, reserve invoice, sales order after add):
    /// what RemoveSalesQuotationRecommendationData calls for the copied quotation whose simulation left a scenario.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class SalesQuotationLinkJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;
        /// <summary>
        /// The scenario code, shared by both tests' setup and checks.
        /// </summary>
        private readonly string myKey = "Q" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public SalesQuotationLinkJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        /// <summary>
        /// A delivery (140, menu 2051) copied from the quotation through "Copy From" and the document list (10022, SBOFrm_SalesQuotationChooser):
        /// once the delivery is added, SBOFrm_Delivery takes the quotation's scenario off its lines and deletes it.
        /// </summary>
        [Fact]
        public void DeliveryCopiedFromAQuotationRemovesTheQuotationsScenario()
        {
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.Documents quotation = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQuotations);
            quotation.CardCode = "C1000";
            quotation.Lines.ItemCode = "BIKE";
            quotation.Lines.Quantity = 2;
            Assert.Equal(0, quotation.Add());
            // Loads the added quotation so its DocEntry and DocNum can be read below.
            quotation.GetByKey(int.Parse(company.GetNewObjectKey()));
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                // Random.Next(100000000) gives 0 to 99,999,999, so AbsEntry falls between
                // 1,000,000 and 100,999,999.
                tx.ExecuteSQL("INSERT INTO OMRP (AbsEntry, AbsoluteEntry, MRPScenarioCode, Code) VALUES (@a, @a, @c, @c)", "@a", 1000000 + new Random().Next(100000000), "@c", myKey);
                // Without a WHERE on the line, every line of the quotation gets the scenario code.
                tx.ExecuteSQL("UPDATE QUT1 SET U_BXPMTOSc = @c WHERE DocEntry = @d", "@c", myKey, "@d", quotation.DocEntry);
                tx.Commit();
            }

            string form = Regex.Match(myClient.Send("menu 2051"), @"form opened: (F_\d+)").Groups[1].Value;
            // Customer C1000 is the quotation's customer, set before the copy.
            myClient.Send("set " + form + " 4 C1000");
            // Setting this item opens the document list, whose id is read from the answer.
            string list = Regex.Match(myClient.Send("set " + form + " 10000330 23"), @"form opened: (F_\d+)").Groups[1].Value;
            // The row index is taken from the grid row whose second column is the quotation's
            // DocNum.
            string row = Regex.Match(myClient.Send("rows " + list + " 7"), @"(\d+) \| " + quotation.DocNum + @" \|").Groups[1].Value;
            myClient.Send("select " + list + " 7 " + row);
            myClient.Send("click " + list + " 1");
            // Adding the delivery is what should clear the quotation's scenario.
            Assert.Contains("[smt_Success]", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);

            foreach (BxPPSDataSet.SalesQuotations_LinesRow line in myApp.BLLModulesManager.GetMasterDataBLLModule().SalesQuotationsLinesQueryForDocEntry(myApp.DBConnectionParams, quotation.DocEntry))
                Assert.True(line.IsNull("MTOScenario") || line.MTOScenario == "");
            Assert.Null(myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey));
        }

        [Fact]
        public void CopiedQuotationLosesItsScenarioWithReferencesAndOpenRecommendations()
        {
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.Documents quotation = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQuotations);
            quotation.CardCode = "C1000";
            quotation.DocDueDate = DateTime.Today.AddDays(20);
            quotation.Lines.ItemCode = "BIKE";
            quotation.Lines.Quantity = 3;
            quotation.Lines.WarehouseCode = "01";
            Assert.Equal(0, quotation.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            // Used as the OMRP absolute entry, and the value CreateFromPPS must return.
            int scenario = 1000000 + new Random().Next(100000000);
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO OMRP (AbsEntry, AbsoluteEntry, MRPScenarioCode, Code) VALUES (@a, @a, @c, @c)", "@a", scenario, "@c", myKey);
                tx.ExecuteSQL("UPDATE QUT1 SET U_BXPMTOSc = @c WHERE DocEntry = @d", "@c", myKey, "@d", docEntry);
                tx.Commit();
            }
            // what the quotation simulation stored for the scenario: a recommendation and its reference to the quotation line
            BxPPSDataSet simulated = new BxPPSDataSet();
            BxPPSDataSet.OrderRecommendationRow recommendation = simulated.OrderRecommendation.NewOrderRecommendationRow();
            // The reference below carries the same -1 in RecommendationDocEntry.
            recommendation.DocEntrySBO = -1;
            recommendation.ItemCodeSBO = "BIKE";
            recommendation.QuantitySBO = 3m;
            simulated.OrderRecommendation.AddOrderRecommendationRow(recommendation);
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference = simulated.OrderRecomTopOrderLinesReference.NewOrderRecomTopOrderLinesReferenceRow();
            reference.RecommendationDocEntry = -1;
            reference.TopSalesQuotationDocEntry = docEntry;
            simulated.OrderRecomTopOrderLinesReference.AddOrderRecomTopOrderLinesReferenceRow(reference);
            BxPPSDataSet.OrderRecommendationDataTable created;
            // The returned value is the scenario's absolute entry, checked against the inserted
            // OMRP row.
            Assert.Equal(scenario, myApp.BusinessTransactions.OrderRecommendations_CreateFromPPS(myApp.DBConnectionParams, myKey, simulated, true, out created));

            // RemoveSalesQuotationRecommendationData
            string scenarioCode = null;
            // The last non-empty code wins; here every line holds the same one.
            foreach (BxPPSDataSet.SalesQuotations_LinesRow line in myApp.BLLModulesManager.GetMasterDataBLLModule().SalesQuotationsLinesQueryForDocEntry(myApp.DBConnectionParams, docEntry))
                if (!string.IsNullOrEmpty(line.MTOScenario))
                    scenarioCode = line.MTOScenario;
            // The code was read beforehand because the lines no longer hold it after this call.
            myApp.BLLModulesManager.GetMasterDataBLLModule().SalesQuotationsLinesRemoveScenario(myApp.DBConnectionParams, docEntry);
            string error;
            // The deletion takes the scenario's absolute entry, found by its code; error gives the
            // failure message.
            Assert.True(myApp.BusinessTransactions.MRPScenario_DeleteScenarioAndReferences(myApp.DBConnectionParams, myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, scenarioCode).AbsoluteEntrySBO, out error, true), error);

            Assert.Equal(myKey, scenarioCode);
            foreach (BxPPSDataSet.SalesQuotations_LinesRow line in myApp.BLLModulesManager.GetMasterDataBLLModule().SalesQuotationsLinesQueryForDocEntry(myApp.DBConnectionParams, docEntry))
                Assert.True(string.IsNullOrEmpty(line.IsNull("MTOScenario") ? null : line.MTOScenario));
            Assert.Null(myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey));
            // References are queried by scenario code, recommendations by absolute entry.
            Assert.Empty(myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey));
            Assert.Empty(myApp.BusinessTransactions.OrderRecommendations_QueryByScenario(myApp.DBConnectionParams, scenario, true));
        }
    }
}
