/*
 * Checks the MTO problem report form against references written straight into the company
 * database, each test building its own data and tagging it with a fresh key. Each test creates
 * real documents through the DI API and then stores reference rows that tie sub-orders to a top
 * order with SOLReferences_Create. Only then does it open Frm_MTOProblemReport through the shared
 * client console. The test reads the grid as text, closes every form it opened and asserts on that
 * text. The assertions come last, so a failing one still leaves no form open.
 */
using System;
using System.Text.RegularExpressions;
using BxPPSDataSets;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "MTO problem report" (menu BxMTOPRB, go-to BXPROB of the sales order): Frm_MTOProblemReport as the client shows it.</summary>
    [Collection(ClientConsole.Collection)]
    public class MTOProblemReportJobTests : IClassFixture<CompanyDatabase>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own application object,
        /// connected to the fixture's database in the constructor, while the client console is
        /// shared across the collection.
        /// </summary>
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;
        /// <summary>
        /// The "N" format gives 32 hex digits, so the key is "P" plus 10 hex characters with
        /// nothing special in a regular expression. It marks this test's rows apart from rows other
        /// runs left in the same database.
        /// </summary>
        private readonly string myKey = "P" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public MTOProblemReportJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
        }

        /// <summary>The production order made for the sales order line is due 30 days after the line: an error of 30 days delay; the one on time is no problem, nor a recommendation not yet ordered.</summary>
        [Fact]
        public void LateProductionOrderOfASalesOrderLineIsAProblem()
        {
            DateTime due = new DateTime(2031, 5, 10);
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.Documents order = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = "C1000";
            order.DocDueDate = due;
            order.Lines.ItemCode = "BIKE";
            order.Lines.Quantity = 2;
            order.Lines.ShipDate = due;
            Assert.Equal(0, order.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            // Three production orders, due 0, 30 and 40 days after the line; the report should
            // list only the 30-day one.
            foreach (int daysLate in new[] { 0, 30, 40 })
            {
                SAPbobsCOM.ProductionOrders made = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
                made.ItemNo = "BIKE";
                made.PlannedQuantity = 1;
                made.DueDate = due.AddDays(daysLate);
                Assert.Equal(0, made.Add());
                BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference = references.NewOrderRecomTopOrderLinesReferenceRow();
                // Code and Name become the key plus the delay, for example the key followed by
                // "30", so each of the three rows has its own code.
                reference.Code = reference.Name = myKey + daysLate;
                reference.MTOScenario = reference.ItemCode = myKey;
                reference.TopOrderType = BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder;
                reference.TopSalesOrderDocEntry = docEntry;
                reference.TopOrderDocLine = 0;
                reference.TopOrderLineDueDate = due;
                reference.ScheduledDate = due; // as planned: the made order's own date counts
                // The 40-day row gets no production order number, leaving it a reference with
                // nothing ordered yet.
                if (daysLate < 40)
                    reference.ProductionOrderDocEntry = reference.ProductionOrderDocNumber = int.Parse(company.GetNewObjectKey());
                reference.OrderType = BxPPSDataSet.VVOrderTypeEnum.ProductionOrder;
                references.AddOrderRecomTopOrderLinesReferenceRow(reference);
            }
            // All three references go to the database in one call before the form opens, since the
            // form reads them when it is created.
            myApp.BusinessTransactions.SOLReferences_Create(myApp.DBConnectionParams, references);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_MTOProblemReport(BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder, docEntry, 0));
            string rows = myClient.Send("rows " + form + " ProbGrid");
            // The form is closed before any assertion, so a failure does not leave it open in the
            // shared client.
            myClient.Send("close " + form);

            // The pattern matches only a cell holding exactly the key, not the longer Code values,
            // so one match means only the 30-day reference made it into the grid.
            Assert.Single(Regex.Matches(rows, "\\| " + myKey + " \\|"));
            Assert.Contains("| 13 | " + docEntry + " | 0 | 1 | Error | 0 | " + myKey + " |", rows);
            // The 30 in this row is the delay in days, that is, the production order due date
            // minus the line's delivery date.
            Assert.Contains("| 20310510 | 20310510 | 20310609 | 30 | " + BxPPSLocalization.L.ProductionOrderDueDateIsLaterThanSalesOrderLineDeliveryDate, rows);
        }
        /// <summary>A production order at the top (no sales order line): its late sub-order's reference is listed, not a crash of the grid, and View graph on it opens the procurement graph of that order, not a null reference error.</summary>
        [Fact]
        public void ReferenceOfATopProductionOrderIsListed()
        {
            DateTime due = new DateTime(2031, 6, 10);
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            int[] orders = new int[2];
            for (int i = 0; i < 2; i++)
            {
                SAPbobsCOM.ProductionOrders made = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
                made.ItemNo = "BIKE";
                made.PlannedQuantity = 1;
                // The first order is due on the top date and the second 30 days later, so the
                // second is late against the first.
                made.DueDate = due.AddDays(30 * i);
                Assert.Equal(0, made.Add());
                orders[i] = int.Parse(company.GetNewObjectKey());
            }
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference = references.NewOrderRecomTopOrderLinesReferenceRow();
            reference.Code = reference.Name = myKey + "T";
            reference.MTOScenario = reference.ItemCode = myKey;
            reference.TopOrderType = BxPPSDataSet.VVOrderTypeEnum.ProductionOrder;
            // The top of this reference is the first production order and its sub-order is the
            // second, with no sales order entry set.
            reference.TopProductionOrderDocEntry = orders[0];
            reference.TopOrderDocLine = 0;
            reference.TopOrderLineDueDate = due;
            reference.ScheduledDate = due;
            reference.ProductionOrderDocEntry = reference.ProductionOrderDocNumber = orders[1];
            reference.OrderType = BxPPSDataSet.VVOrderTypeEnum.ProductionOrder;
            references.AddOrderRecomTopOrderLinesReferenceRow(reference);
            myApp.BusinessTransactions.SOLReferences_Create(myApp.DBConnectionParams, references);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_MTOProblemReport(BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, orders[0], 0));
            string rows = myClient.Send("rows " + form + " ProbGrid");
            // LastRow picks the grid's last row, which the select command marks before the View
            // graph button is clicked.
            myClient.Send("select " + form + " ProbGrid " + myClient.LastRow(form, "ProbGrid"));
            string answer = myClient.Send("click " + form + " BXPVwGph");
            // When no form id appears in the answer, Groups[1].Value is empty, so the close is
            // skipped and the NotEqual assertion below fails.
            string graph = Regex.Match(answer, @"form opened: (BXMTOPGR_\d+)").Groups[1].Value;
            if (graph.Length > 0)
                myClient.Send("close " + graph);
            myClient.Send("close " + form);

            Assert.Single(Regex.Matches(rows, "\\| " + myKey + " \\|"));
            Assert.DoesNotContain("Object reference not set", answer); // the graph is opened; drawing it needs a fuller reference than this one
            Assert.NotEqual("", graph);
        }
    }
}
