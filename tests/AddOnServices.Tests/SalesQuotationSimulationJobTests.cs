/*
 * Drives the quotation MRP check end to end. A quotation is added through the SAPbobsCOM document
 * object and opened on the client console with "record 149". The simulation parameters form
 * reached from its BXPPS101 button gets a scenario code and is calculated. Every test saves the
 * client's MTOAdvRecommendation setting, forces it to true and puts it back in a finally block,
 * because the console is shared by all tests of its xUnit collection. The outcome is read back
 * through the application's BusinessTransactions (scenario, order recommendations, sales line
 * references) or through the quotation's own status.
 */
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
    /// <summary>Job "sales quotation simulation" (MRP check of the quotation, 149, with MTOAdvRecommendation): the quotation's MRP check and the simulation parameters' Calculate as the client sends them.</summary>
    [Collection(ClientConsole.Collection)]
    public class SalesQuotationSimulationJobTests : IClassFixture<CompanyDatabase>
    {
        /// <summary>
        /// Application object connected in the constructor. Its DICompany adds the quotations, and
        /// its BusinessTransactions read back scenarios and recommendations without going through
        /// the client console.
        /// </summary>
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;
        /// <summary>
        /// An 'S' followed by the first 10 hex digits of a new Guid, e.g. 'S3f2a9c0b1d'. xUnit
        /// builds a new instance per test, so each test gets its own key. The key is both the MTO
        /// item's code and the scenario code typed into MyScen, so lookups by myKey find only this
        /// test's data.
        /// </summary>
        private readonly string myKey = "S" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// Helpers taken from other test classes and built over the same database in the
        /// constructor. They add products with routing and planned orders through the order form.
        /// </summary>
        private readonly ProductionOrderFixupJobTests myProducts;
        private readonly ProductionOrderFormJobTests myOrders;

        public SalesQuotationSimulationJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
            myProducts = new ProductionOrderFixupJobTests(db);
            myOrders = new ProductionOrderFormJobTests(db, client);
        }

        [Fact]
        public void QuotationLineIsSimulatedIntoItsOwnScenario()
        {
            // The random value lies between 1,000,000 and 100,999,999, since Next(100000000) gives
            // 0 to 99,999,999.
            MTOPlanningJobTests.AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000));
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.Documents quotation = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQuotations);
            quotation.CardCode = "C1000";
            quotation.DocDueDate = DateTime.Today.AddDays(30);
            quotation.Lines.ItemCode = myKey;
            quotation.Lines.Quantity = 5;
            quotation.Lines.WarehouseCode = "01";
            quotation.Lines.ShipDate = DateTime.Today.AddDays(30);
            // Add returns 0 on success. The new DocEntry is then read back from GetNewObjectKey,
            // which returns a string.
            Assert.Equal(0, quotation.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            // the MRP check button (BXPPS101) of the quotation in OK mode opens the simulation parameters; Calculate simulates the lines into the quotation's scenario
            bool advanced = myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation);
            myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation = true);
            // Declared outside the try so the answer can be checked after the setting has been
            // restored.
            string answer;
            try
            {
                // The console answers with the id of the form it opened. The regex keeps the 'F_'
                // id for the later click, rows and close commands.
                string form = Regex.Match(myClient.Send("record 149 " + docEntry), @"opened (F_\d+)").Groups[1].Value;
                // The simulation parameters form is identified by its type BXPPSSQSP in the answer
                // to the click.
                string parameters = Regex.Match(myClient.Send("click " + form + " BXPPS101"), @"form opened: (\S+) \(type BXPPSSQSP\)").Groups[1].Value;
                myClient.Send("set " + parameters + " MyScen " + myKey);
                answer = myClient.Send("click " + parameters + " BtnSQC");
                // Calculate opens a form of type 65217. It is closed so it does not stay open on
                // the shared client.
                myClient.Send("close " + Regex.Match(answer, @"form opened: (F_\d+) \(type 65217\)").Groups[1].Value);
                string due = DateTime.Today.AddDays(30).ToString("yyyyMMdd"); // the line's MTO begin and end (U_BXPMRPBDt, U_BXPMRPEDt) and scenario
                string rows = myClient.Send("rows " + form + " 38");
                // The grid row must show the due date twice, each followed by the time 0000, then
                // an empty column, then the scenario code. The date is formatted yyyyMMdd to match
                // the grid text. The row dump is passed as the failure message.
                Assert.True(Regex.IsMatch(rows, @"\| 0 \| N \| " + due + @" \| 0000 \| " + due + @" \| 0000 \|  \| " + myKey + " "), rows);
                myClient.Send("close " + form);
            }
            finally { myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation = advanced); }
            Assert.DoesNotContain("[smt_Error]", answer);
            // The scenario is found by the code typed into MyScen. Its AbsoluteEntrySBO is the key
            // for the recommendation query.
            int scenario = myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).AbsoluteEntrySBO;
            BxPPSDataSet.OrderRecommendationDataTable created = myApp.BusinessTransactions.OrderRecommendations_QueryByScenario(myApp.DBConnectionParams, scenario, true);
            Assert.True(scenario > 0);
            Assert.True(myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).IsQuotation);
            Assert.Contains(created, r => r.ItemCodeSBO == myKey && r.QuantitySBO == 5m);
            // IsNull is checked first because reading a null column of a typed row throws. The
            // reference must point back to this quotation's DocEntry.
            Assert.Contains(myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey), r => !r.IsNull("TopSalesQuotationDocEntry") && r.TopSalesQuotationDocEntry == docEntry);
        }

        /// <summary>With a planned order of a product whose BoM has a material and an operation (added on the order form 65211), the simulation of a
        /// quotation of that product completes (the order's material demand was dated 0001-01-01: 'un-representable DateTime').</summary>
        [Fact]
        public void QuotationIsSimulatedBesideAPlannedOrderWithAnOperation()
        {
            // A product with routing on a new work center with shifts is added, then a planned
            // order for it is added on the order form. The form id returned by AddOnTheForm is
            // closed at once.
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence(), true);
            myClient.Send("close " + myOrders.AddOnTheForm(product));
            // A quotation for 2 of the product. Unlike the first test, its line has no warehouse
            // or ship date.
            int docEntry = AddQuotation(product);
            bool advanced = myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation);
            myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation = true);
            try
            {
                string form = Regex.Match(myClient.Send("record 149 " + docEntry), @"opened (F_\d+)").Groups[1].Value;
                string parameters = Regex.Match(myClient.Send("click " + form + " BXPPS101"), @"form opened: (\S+) \(type BXPPSSQSP\)").Groups[1].Value;
                myClient.Send("set " + parameters + " MyScen " + myKey);
                // Kept inside the try, so a failed assertion still restores the setting in
                // finally.
                string answer = myClient.Send("click " + parameters + " BtnSQC");
                Assert.DoesNotContain("[smt_Error]", answer);
                myClient.Send("close " + Regex.Match(answer, @"form opened: (F_\d+) \(type 65217\)").Groups[1].Value);
                myClient.Send("close " + form);
            }
            finally { myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation = advanced); }
        }

        /// <summary>The Data menu's Close (1286) of the simulated quotation closes it, keeps its form showing it and deletes the quotation's scenario
        /// (with MTO on, as a licensed start has it: the add-on's menu handler returns early for the client's menus).</summary>
        [Fact]
        public void ClosingTheSimulatedQuotationDeletesItsScenario()
        {
            MTOPlanningJobTests.AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000));
            int docEntry = AddQuotation(myKey);
            bool advanced = myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation);
            myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation = true);
            // MTOEnabled is a static module setting, so it is saved and restored together with the
            // client setting.
            bool mto = ValmeTor.ValmeTor.ModuleSettings.MTOEnabled;
            ValmeTor.ValmeTor.ModuleSettings.MTOEnabled = true;
            string forms;
            try
            {
                string form = Regex.Match(myClient.Send("record 149 " + docEntry), @"opened (F_\d+)").Groups[1].Value;
                string parameters = Regex.Match(myClient.Send("click " + form + " BXPPS101"), @"form opened: (\S+) \(type BXPPSSQSP\)").Groups[1].Value;
                myClient.Send("set " + parameters + " MyScen " + myKey);
                myClient.Send("close " + Regex.Match(myClient.Send("click " + parameters + " BtnSQC"), @"form opened: (F_\d+) \(type 65217\)").Groups[1].Value);
                // The scenario must exist before the close, so the Null check at the end shows
                // that the close removed it.
                Assert.NotNull(myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey));
                // The quotation form is brought to the front so that menu 1286 acts on it rather
                // than on another open form.
                myClient.Send("activate " + form);
                Assert.DoesNotContain("[smt_Error]", myClient.Send("menu 1286"));
                // The form list is taken before the form is closed. The assertion below uses it to
                // show the quotation form was still open, with type 149, after the close menu.
                forms = myClient.Send("forms");
                myClient.Send("close " + form);
                Assert.Contains(form + "  type 149", forms);
            }
            finally
            {
                ValmeTor.ValmeTor.ModuleSettings.MTOEnabled = mto;
                myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation = advanced);
            }
            // The quotation is read fresh from the database. GetByKey returns false if the
            // DocEntry cannot be found.
            SAPbobsCOM.Documents quotation = (SAPbobsCOM.Documents)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQuotations);
            Assert.True(quotation.GetByKey(docEntry));
            Assert.Equal(SAPbobsCOM.BoStatus.bost_Close, quotation.DocumentStatus);
            Assert.Null(myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey));
        }

        /// <summary>A quotation of C1000 for 2 of the item, due in 30 days; its DocEntry.</summary>
        private int AddQuotation(string item)
        {
            SAPbobsCOM.Documents quotation = (SAPbobsCOM.Documents)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQuotations);
            quotation.CardCode = "C1000";
            quotation.DocDueDate = DateTime.Today.AddDays(30);
            quotation.Lines.ItemCode = item;
            quotation.Lines.Quantity = 2;
            // A non-zero result here would mean the quotation was not added, and the test stops
            // before any form is opened.
            Assert.Equal(0, quotation.Add());
            return int.Parse(myApp.DICompany._DICompany.GetNewObjectKey());
        }
    }
}
