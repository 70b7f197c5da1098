/*
 * Checks that production orders made outside the add-on's own forms receive the bill of materials'
 * routing operation. The helpers build a product "P"+key. Its bill has one material line and one
 * operation line, and the operation line points through U_BXPBxID to a routing operation whose
 * work-center requirement needs feature "F"+key. The facts produce orders in three ways. One adds
 * an order through the DI API and calls UpdateSBOCreatedProdOrder directly. One drives the
 * client's procurement confirmation wizard after an MRP run. One invokes the
 * CreateAndFixProdOrders message handler through reflection. The internal constructor leaves
 * myClient null, which lets other test classes reuse the product helpers without a client console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.BusinessServiceFramework.MRP;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "post-processing of production orders created by the client" (message InitPrO, also the procurement
    /// confirmation wizard): an order the client made from a bill of materials gets the BoM's routing.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class ProductionOrderFixupJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly AllocationJobTests myPlanning;
        private readonly ClientConsole myClient;
        /// <summary>
        /// Gives callers the same planning helper, so names built from its Key match the ones these
        /// helpers create.
        /// </summary>
        internal AllocationJobTests Planning { get { return myPlanning; } }

        /// <summary>
        /// xUnit uses this constructor; it runs the internal one first and then stores the client.
        /// </summary>
        public ProductionOrderFixupJobTests(CompanyDatabase db, ClientConsole client) : this(db)
        {
            myClient = client;
        }

        /// <summary>
        /// Used by other test classes; myClient stays null, so only the helpers that never touch
        /// the client can be used from this instance.
        /// </summary>
        internal ProductionOrderFixupJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            myPlanning = new AllocationJobTests(db);
        }

        /// <summary>Product "P"+key with a BoM of FRAME (or of its own material "P"+key+"B", bought by MRP in 2 days) and the operation "M"+key, whose routing
        /// operation (numbered as BoM lines are) needs the work center's feature.</summary>
        internal string AddProductWithRouting(string workCenter, string routingID, bool ownMaterial = false)
        {
            // The same key names the product, its material, the requirement and the feature, so
            // every object of one test shares one suffix.
            string key = myPlanning.Key, operationItem = myPlanning.AddOperationItem();
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            var item = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            if (ownMaterial)
            {
                item.ItemCode = item.ItemName = "P" + key + "B";
                item.LeadTime = 2;
                item.ProcurementMethod = SAPbobsCOM.BoProcurementMethod.bom_Buy;
                item.PlanningSystem = SAPbobsCOM.BoPlanningSystem.bop_MRP;
                item.UserFields.Fields.Item("U_BXPPlaningSys").Value = "M";
                Assert.Equal(0, item.Add());
                // A fresh Items object is taken so the product does not keep the lead time,
                // procurement method and planning settings just set on the material.
                item = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            }
            item.ItemCode = "P" + key;
            item.ItemName = "Product " + key;
            item.UserFields.Fields.Item("U_BXPProductionMultiple").Value = 1;
            // The DI API returns 0 when Add succeeds; any other code fails the assertion.
            Assert.Equal(0, item.Add());
            var tree = (SAPbobsCOM.ProductTrees)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
            tree.TreeCode = "P" + key;
            tree.Items.ItemCode = ownMaterial ? "P" + key + "B" : "FRAME";
            tree.Items.Quantity = 1;
            tree.Items.UserFields.Fields.Item("U_BXPRowType").Value = (int)BxPPSDataSet.VVBOMRowTypeEnum.Material;
            // Items.Add appends a new line and makes it current, so the operation's values below
            // go into the second bill line; tree.Add then stores both lines.
            tree.Items.Add();
            tree.Items.ItemCode = operationItem;
            tree.Items.Quantity = 1;
            tree.Items.UserFields.Fields.Item("U_BXPRowType").Value = (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation;
            // The operation line's BxID is the routing operation's code; int.Parse throws unless
            // routingID is numeric, as the sequence values passed in are.
            tree.Items.UserFields.Fields.Item("U_BXPBxID").Value = int.Parse(routingID);
            Assert.Equal(0, tree.Add());
            AddRoutingOperation(workCenter, routingID, operationItem);
            return "P" + key;
        }

        /// <summary>The routing operation routingID of product "P"+key for its operation item, of half an hour, needing the work center's feature (requirement "Q"+key+suffix).</summary>
        internal void AddRoutingOperation(string workCenter, string routingID, string operationItem, string suffix = "")
        {
            string key = myPlanning.Key;
            var operation = new BxPPSDataObjectSet.ProductTreeOperationObjectRow();
            operation.Code = operation.Name = routingID;
            operation.MainProductCode = "P" + key;
            operation.OperationCode = operationItem;
            // 1800 seconds is the half hour of the routing operation.
            operation.JobTimeInSeconds = 1800m;
            operation.OperationTimeUoM = operation.AllocationWindowUoM = "h";
            operation.TimeBase = 1m;
            operation.OperationBreak = BxPPSDataSet.VVOperationBreakTypeEnum.NoSplit;
            var requirement = new BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow();
            // The suffix keeps requirement codes distinct when a second operation of the same
            // product is added, as with "b".
            requirement.Code = requirement.Name = "Q" + key + suffix;
            requirement.OperationCode = operationItem;
            requirement.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            requirement.Feature = "F" + key;
            requirement.PreferredWorkCenter = workCenter;
            requirement.IsNeededForJob = true;
            // A single requirement on the operation, for a work center, needed for the job,
            // preferring the given work center.
            operation.ResourceRequirements.Add(requirement);
            myModule.ProductTreeOperationCreateOrUpdate(myParams, operation, true, false, false);
        }

        [Fact]
        public void OrderMadeFromABoMGetsTheRoutingOperation()
        {
            // A separate add-on instance is connected to the same database, so this fact runs
            // without the client; its ServiceManager supplies the routing ID.
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string product = AddProductWithRouting(myPlanning.AddWorkCenterWithShifts(), app.ServiceManager.GetNextSequence());
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            var document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = product;
            document.PlannedQuantity = 3;
            document.DueDate = DateTime.Today.AddDays(20);
            Assert.Equal(0, document.Add());
            // GetNewObjectKey returns the key of the order just added, as a string.
            int docEntry = int.Parse(company.GetNewObjectKey());

            // what the InitPrO handler runs for each order
            BxPPSDataObjectSet.ProductionOrdersObjectRow order = myModule.ProdOrdersQueryByDocEntries(myParams, new List<int> { docEntry }, true).Single();
            // Passes the order, the product's item row, its bill header and its bill lines in the
            // same way the InitPrO handler does.
            app.ServiceManager.OpenBxPPSBSMRP().UpdateSBOCreatedProdOrder(order,
                myModule.ItemsQueryByItemCodes(myParams, new[] { product }).Cast<BxPPSDataSet.ItemsRow>().Single(),
                myModule.ProductTreesGetByProductCodes(myParams, new[] { product }).Single(),
                myModule.ProductTreesLineQueryByProductCode(myParams, product), null);

            BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line = myModule.ProdOrderLinesQueryByDocEntry(myParams, docEntry)
                .Single(l => l.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation);
            // The operation line's BxID finds the stored order operation, which must carry the
            // operation item "M"+key, belong to this order and keep the feature requirement.
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow stored = myModule.ProdOrderOperationGetByCode(myParams, line.BxID, true);
            Assert.Equal("M" + myPlanning.Key, stored.OperationCode);
            Assert.Equal(docEntry, stored.ProductionOrderDocEntry);
            Assert.Contains(stored.ResourceRequirements, r => r.Feature == "F" + myPlanning.Key);

            // the consistency check of the order finds its lines' operation references (and the marker '-') in order
            string errors;
            var di = (global::ValmeTor.BxPPSDICore)app.DIApplication;
            di.EnableAutomatedDBConsistencyValidation = true;
            // The placeholders in the SQL file are replaced so the check covers this order only;
            // it must return false, and its error text becomes the assertion's message.
            Assert.False(di.ExecuteDBValidatorSQLFile("check_PrO_justForExactDocEntryPart.sql", false, out errors,
                "%SQLWOR1WhereClauseForTreeCode", "[DocEntry] = " + docEntry, "%SQLOPERWhereClauseForTreeCode", "[U_DocEntry] = " + docEntry), errors);
        }
        /// <summary>The client's procurement confirmation wizard (540010007) makes the production order the BX MRP
        /// recommended; on its last page (8) the add-on's fix-up gives that order the BoM's routing.</summary>
        [Fact]
        public void ProcurementConfirmationWizardOrderGetsTheRoutingOperation()
        {
            string product = AddProductWithRouting(myPlanning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            string scenario = "W" + myPlanning.Key;
            // Creates a sales order of 2 of the product under a new scenario; the MRP run inside
            // the client must report success before the wizard can confirm its recommendation.
            MRPRunJobTests.AddSalesOrderAndScenario(myModule, product, 2, scenario);
            Assert.True(myClient.Run(() => myClient.AddOn.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenario(scenario, null, new BxPPSMRPStatistics(myClient.AddOn.DIApplication, false), null)));

            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // the fix-up takes every order waiting for it: those other tests made are taken as made by the order form
                tx.ExecuteSQL("UPDATE OWOR SET U_BXPState = @c WHERE U_BXPState = @i", "@c", (int)BxPPSDataSet.VVProductionOrderCreateStateEnum.Created,
                    "@i", (int)BxPPSDataSet.VVProductionOrderCreateStateEnum.Initial);
                // Without this update the fix-up would also take Initial orders left by other
                // tests.
                tx.Commit();
            }
            string form = Regex.Match(myClient.Send("menu 4371"), @"form opened: (\S+)").Groups[1].Value;
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
                myClient.Send("set " + form + " 44 " + tx.ExecuteScalar("SELECT AbsEntry FROM OMRP WHERE MRPScenarioCode = @s", "@s", scenario));
            // Seven Next clicks take the wizard from page 1 to page 8, and none of them may return
            // an error.
            for (int page = 1; page < 8; page++)
                Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " _wiz_next_"));
            int docEntry;
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
                docEntry = Convert.ToInt32(tx.ExecuteScalar("SELECT DocEntry FROM OWOR WHERE ItemCode = @p", "@p", product));
            // the fix-up's transaction leaves the state Initial (Complete, then Normal once allocated)
            HostWithAddOn.Wait(() => myModule.ProdOrdersQueryByDocEntries(myParams, new List<int> { docEntry }, true).Single().State
                != BxPPSDataSet.VVProductionOrderCreateStateEnum.Initial, 120, "the wizard's order was not fixed up");
            myClient.Send("close " + form);

            BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line = myModule.ProdOrderLinesQueryByDocEntry(myParams, docEntry)
                .Single(l => l.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation);
            // The order made by the wizard gets the same routing operation as the one added
            // through the DI API.
            Assert.Equal("M" + myPlanning.Key, myModule.ProdOrderOperationGetByCode(myParams, line.BxID, true).OperationCode);
        }

        [Fact]
        public void MessageCreateAndFixProdOrdersMakesTheRecommendedOrder()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string product = AddProductWithRouting(myPlanning.AddWorkCenterWithShifts(), app.ServiceManager.GetNextSequence());
            int recommendation;
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // Next free DocEntry: with a maximum of 41 it gives 42, and on an empty table
                // COALESCE makes it 1.
                recommendation = Convert.ToInt32(tx.Query("SELECT COALESCE(MAX(DocEntry), 0) + 1 FROM [@BXPORDERRECOMMENDATION]").Rows[0][0]);
                // A recommendation of 4 of the product, due in 15 days at due time 1200, in state
                // 'O'; the handler turns it into an order.
                tx.ExecuteSQL("INSERT INTO [@BXPORDERRECOMMENDATION] (DocEntry, ItemCode, Quantity, DueDate, U_BXPDueTime, U_BXPBXProductionComments, DocDate, OrderType, Status, Warehouse, ObjAbs, ObjType, Origin) " +
                    "VALUES (@d, @i, 4, @t, 1200, 'from the test', @t, 0, 'O', '01', 0, 199, 'M')", "@d", recommendation, "@i", product, "@t", DateTime.Today.AddDays(15));
                tx.Commit();
            }

            // what the message board hands the CreateAndFixProdOrders handler
            typeof(global::ValmeTor.ValmeTor).GetMethod("OnMessageBoardProdOrderCreateAndFix", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(app, new object[] { new BXSRFTools.BXBoardMessage(global::ValmeTor.ValmeTor.MSGCODE_CREATEPRODORDERANDFIX, "test", global::ValmeTor.ValmeTor.MSGDEST_BXPPS, "TEST",
                    global::ValmeTor.ValmeTor.MSGPARM_ORDERRECOMMENDATIONDOCENTRYLIST, recommendation.ToString()) });

            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                // Single requires exactly one order of the product, so the handler must not create
                // duplicates.
                System.Data.DataRow order = tx.Query("SELECT PlannedQty, Status, U_BXPBXProductionComments, U_BXPDueTime FROM OWOR WHERE ItemCode = @i", "@i", product).Rows.Cast<System.Data.DataRow>().Single();
                Assert.Equal(4m, Convert.ToDecimal(order[0]));
                Assert.Equal("R", order[1]);
                Assert.Equal("from the test", order[2]);
                Assert.Equal(1200, Convert.ToInt32(order[3])); // the recommendation's due time, given to the DI API as a DateTime
                // The recommendation's status changes from 'O' to 'D' once the order is made from
                // it.
                Assert.Equal("D", tx.Query("SELECT Status FROM [@BXPORDERRECOMMENDATION] WHERE DocEntry = @d", "@d", recommendation).Rows[0][0]);
            }
        }
    }
}
