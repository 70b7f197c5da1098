/*
 * Exercises the add-on's data management jobs against a company database. Each test seeds rows
 * with plain SQL through short ADO.NET transactions, calls the business-layer module (or opens the
 * job's form through the shared client console), and then checks the resulting rows with scalar
 * queries. Two add-on objects are involved: myApp, connected in this process for direct module
 * calls, and the console's AddOn, which drives forms on its own UI thread. Tests that change
 * company-wide state (indices, notification rules, foreign keys, the validation flag) restore it
 * in finally blocks, so the other classes of the collection see the company as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Data management jobs (Tools ▸ data management, administrators): what their menu handlers and forms call.</summary>
    [Collection(ClientConsole.Collection)]
    public class DataManagementJobTests : IClassFixture<CompanyDatabase>
    {
        /// <summary>
        /// The shared client console; only the tests that go through a form or need the console
        /// add-on's sequence use it.
        /// </summary>
        private readonly ClientConsole myClient;
        /// <summary>
        /// A second add-on object, separate from the console's. The constructor connects it with
        /// BrokerConnect, and the direct module calls run through it without any UI.
        /// </summary>
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        /// <summary>
        /// The first ten hex digits of a fresh GUID. xUnit builds a new instance for each test, so
        /// each test gets its own key; with a letter prefix ("F", "B", "C"...) it names the seeded
        /// rows and the temporary import file.
        /// </summary>
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// Built on the same database fixture and used only as a helper: it adds products with
        /// routings, work centers and operation items, and its Planning.Key names their features
        /// and operations.
        /// </summary>
        private readonly ProductionOrderFixupJobTests myProducts;

        /// <summary>
        /// myParams and myModule are read only after BrokerConnect, from the connection that call
        /// made.
        /// </summary>
        public DataManagementJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
            myProducts = new ProductionOrderFixupJobTests(db);
            myApp.BrokerConnect(db.Params);
            myParams = myApp.DBConnectionParams;
            myModule = myApp.BLLModulesManager.GetBLLModule();
        }

        private object Scalar(string sql, params object[] parameters)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                return tx.ExecuteScalar(sql, parameters);
        }

        /// <summary>
        /// Opens its transaction with the flag false and commits it, so each seeding or damaging
        /// statement is visible to the module calls that follow.
        /// </summary>
        private void Run(string sql, params object[] parameters)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL(sql, parameters);
                tx.Commit();
            }
        }

        /// <summary>
        /// Converts the first column of the first row. Besides COUNT queries it reads single values
        /// (Series, DocNum, U_NextNumber); where a row may be missing, the query wraps the value in
        /// COALESCE.
        /// </summary>
        private int Count(string sql, params object[] parameters)
        {
            return Convert.ToInt32(Scalar(sql, parameters));
        }

        /// <summary>
        /// Counts distinct (table, index) pairs among tables whose names start with '@' and indexes
        /// whose names start with "UX_". STATISTICS has one row per index column, so DISTINCT keeps
        /// a two-column index from counting twice.
        /// </summary>
        private const string UniqueIndexes = "SELECT COUNT(DISTINCT TABLE_NAME, INDEX_NAME) FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME LIKE '@%' AND LEFT(INDEX_NAME, 3) = 'UX_'";

        /// <summary>Job "remove / reinstall indices" (BXPREMIND, BXPREIIND).</summary>
        [Fact]
        public void IndicesAreRemovedAndReinstalled()
        {
            // The index count and whether any CHECK constraint exists are both taken before the
            // job runs, so the finally block can put the company back as it was.
            int installed = Count(UniqueIndexes);
            bool checks = Count("SELECT COUNT(*) FROM information_schema.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA = DATABASE() AND CONSTRAINT_TYPE = 'CHECK'") > 0;
            // Precondition: the company must already carry the unique indexes; otherwise the
            // removal would prove nothing.
            Assert.True(installed > 0);
            try
            {
                // RemoveIndices must leave no "UX_" index on any '@' table.
                myApp.RemoveIndices();
                Assert.Equal(0, Count(UniqueIndexes));
            }
            finally
            {
                // Reinstalling inside finally means a failed assertion in the try block still
                // leaves the indexes in place for the other tests.
                myApp.ReInstallIndices(false);
                if (!checks)
                    myModule.RemoveCheckConstraints(myParams); // the job installs them too; the other tests' company stays as it was
            }
            // The count after reinstalling must match the count before, e.g. 40 before, 0 after
            // removal, 40 again.
            Assert.Equal(installed, Count(UniqueIndexes));
        }

        /// <summary>Job "transaction notification validation" (BXPPSITNT installs, BXPPSITNR removes): the handler's two setups and its flag.</summary>
        [Fact]
        public void TransactionNotificationRulesAreInstalledThenRemoved()
        {
            // One call does both of the handler's setups, first the data set's own definitions and
            // then the BO transaction definitions, and stores the installed flag in the
            // configuration. This matches what the menu handler does for install (true) or remove
            // (false).
            Action<bool> setup = install =>
            {
                myApp.TxBOTransactions.TransactionNotificationValidation_Setup(myParams, BxPPSDataSet.Me, ValmeTor.ValmeTor.MSGDEST_BXPPS, install);
                myApp.TxBOTransactions.TransactionNotificationValidation_Setup(myParams, ValmeTor.TransactionNotificationDefinitions.GetBOTransactionNotificationDefinition(), ValmeTor.ValmeTor.MSGDEST_BXPPS, install);
                myApp.ServiceManager.ConfigService.TransactionNotificationProceduresInstalled = install;
            };
            // Counts the add-on's validation rules for one object type, given as @o.
            const string rules = "SELECT COUNT(*) FROM [BX_TNVALIDATION] WHERE [AddOnID] = 'BXPPS' AND [ObjectType] = @o";
            // The prior state is remembered; the finally block calls setup with it, reinstalling
            // if the rules were installed and removing them otherwise.
            bool installed = myApp.ServiceManager.ConfigService.TransactionNotificationProceduresInstalled;
            try
            {
                setup(true);
                // The data set's definitions must give exactly one rule for ITT1. The BO
                // definitions must give at least one rule for the object type of their first
                // entry.
                Assert.Equal(1, Count(rules, "@o", "ITT1"));
                Assert.True(Count(rules, "@o", ValmeTor.TransactionNotificationDefinitions.GetBOTransactionNotificationDefinition()[0].ObjectType) > 0);
                setup(false);
                // Removal must clear every BXPPS row whatever its object type, and must reset the
                // configuration flag as well.
                Assert.Equal(0, Count("SELECT COUNT(*) FROM [BX_TNVALIDATION] WHERE [AddOnID] = 'BXPPS'"));
                Assert.False(myApp.ServiceManager.ConfigService.TransactionNotificationProceduresInstalled);
            }
            finally
            {
                setup(installed);
            }
        }

        /// <summary>Jobs "install / remove foreign keys" (BXPPSIFKY, BXPPSRFKY) and the validation's FK part: a reference that points nowhere is reported, cleared on install, then refused.</summary>
        [Fact]
        public void ForeignKeysAreInstalledThenRemoved()
        {
            // Counts the foreign keys of the whole schema, so the last assertion also expects that
            // the company had none before this test.
            const string foreignKeys = "SELECT COUNT(*) FROM information_schema.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA = DATABASE() AND CONSTRAINT_TYPE = 'FOREIGN KEY'";
            // Inserts a cost amount whose cost type code is meant to exist nowhere. The test uses
            // it twice: with "F"+key before the install, where it leaves a dangling reference, and
            // with "G"+key after, where it must be refused.
            const string amount = "INSERT INTO [@BXPMACCCOSTAMOUNT] ([Code], [Name], [U_BXPCostType]) VALUES (@c, @c, 'NO-SUCH-TYPE')";
            Run(amount, "@c", "F" + myKey);
            // Before any constraint exists, the validation reports the dangling reference as
            // "table.column -> table.column" text.
            Assert.Contains("@BXPMACCCOSTAMOUNT.U_BXPCostType -> @BXPMACCCOSTTYPE.Code", myModule.ValidateFKConstraints(myParams));
            try
            {
                // Installing must both create the constraints and deal with the dangling F row
                // first; otherwise creating the constraint would meet a row that breaks it.
                myModule.InstallFKConstraints(myParams);
                Assert.True(Count(foreignKeys) >= 3);
                // After the install, the F row's cost type must read back as null.
                Assert.Null(Scalar("SELECT [U_BXPCostType] FROM [@BXPMACCCOSTAMOUNT] WHERE [Code] = @c", "@c", "F" + myKey));
                // With the constraints in place, the same insert with a new code is refused; any
                // exception type counts.
                Assert.ThrowsAny<Exception>(() => Run(amount, "@c", "G" + myKey));
            }
            finally
            {
                // Removal runs in finally, so a failed assertion does not leave constraints behind
                // for the other tests.
                myModule.RemoveFKConstraints(myParams);
            }
            Assert.Equal(0, Count(foreignKeys));
        }

        /// <summary>Job "reinstall user queries" (BXPPSINSUQS): a deleted query of the add-on comes back, a changed one gets its text back.</summary>
        [Fact]
        public void DeletedUserQueryIsReinstalled()
        {
            // The first install makes sure both queries exist before the test damages them.
            myModule.InstallUserQueries(myParams);
            // One query is deleted and the other gets different text; the second install must
            // bring back both.
            Run("DELETE FROM [OUQR] WHERE [QName] = 'BXPPS_Recipe_BeforeAddOrUpdate'");
            Run("UPDATE [OUQR] SET [QString] = 'SELECT 2' WHERE [QName] = 'BXPPS_Recipe_AfterAddOrUpdate'");
            myModule.InstallUserQueries(myParams);
            Assert.True(myModule.UserQueriesExists(myParams, "BXPPS_Recipe_BeforeAddOrUpdate", 0));
            // The restored text is compared exactly, so the install must overwrite the changed
            // text rather than skip an existing query.
            Assert.Equal("SELECT 1 AS \"Done\"", Scalar("SELECT [QString] FROM [OUQR] WHERE [QName] = 'BXPPS_Recipe_AfterAddOrUpdate'"));
        }

        /// <summary>Job "automatic BoM repair" (BXPPSAutRepB): Frm_BillOfMaterialsRepairParameters finds the bills of the range and repairs them in its transactions.</summary>
        [Fact]
        public void BoMLineWithoutBxIDIsRepaired()
        {
            // Builds a bill by hand: the item, the tree header and two lines without U_BXPBxID.
            // One line is untyped (FRAME); the other (WC-ASSY) has Type 290.
            string product = "B" + myKey;
            Run("INSERT INTO [OITM] ([ItemCode], [ItemName]) VALUES (@p, @p)", "@p", product);
            Run("INSERT INTO [OITT] ([Code], [TreeType], [Qauntity]) VALUES (@p, 'P', 1)", "@p", product);
            Run("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity]) VALUES (@p, 0, 0, 'FRAME', 1)", "@p", product);
            Run("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity], [Type]) VALUES (@p, 1, 1, 'WC-ASSY', 1, 290)", "@p", product);

            // With the same code as both ends of the range, the query returns just this bill, as
            // the form finds the bills of its range.
            var boms = myModule.ProductTreeQueryByProductCodeFromTo(myParams, product, product);
            Assert.Single(boms);
            bool modified = false;
            // Repairs inside transactions, as the form does. The using block disposes the DAL
            // module; a read-only ADO.NET transaction and a DI transaction are both passed in, and
            // the DI one is committed first.
            using (BxPPSDALModules.BxPPSDALModule dal = BxPPS_DAL.BxPPS_DALModulesManager.Get(myParams).GetDALModule())
            {
                BxIADONETTransaction tx = myModule.StartADONETReadOnlyTransaction(dal, myParams);
                BxISBODITransaction diTx = myModule.StartSBODITransaction(dal, myParams, false);
                // modified comes back by ref and is true only if the repair changed the bill.
                myModule.ProductTreeRepairIfBrokenInTransaction(product, "treeviewimg", ref modified, dal, tx, diTx, myParams, "01");
                diTx.Commit();
                tx.Commit();
            }

            Assert.True(modified);
            // The query returns one row per line, and Count reads only the first, so this checks
            // that the first line received a BxID above zero; COALESCE maps a missing one to 0.
            Assert.True(Count("SELECT COALESCE([U_BXPBxID], 0) FROM [ITT1] WHERE [Father] = @p", "@p", product) > 0);
            // The row types of the two lines must add up to twice Material, which is what two
            // material lines give.
            Assert.Equal(2 * (int)BxPPSDataSet.VVBOMRowTypeEnum.Material, Count("SELECT SUM([U_BXPRowType]) FROM [ITT1] WHERE [Father] = @p", "@p", product));

            // the BX MRP of the repaired bill (its resource line now a material line) runs to its end
            Run("UPDATE [OITM] SET [PrcrmntMtd] = 'M', [U_BXPPlaningSys] = 'M' WHERE [ItemCode] = @p", "@p", product);
            // Adds an MRP scenario named by the product. AbsEntry is the highest existing value
            // plus one (1 on an empty table), computed in the same statement. The item range is
            // just the product, the dates run from today to 30 days ahead, and U_BXPBXMRP is 'Y'.
            Run("INSERT INTO OMRP (AbsEntry, AbsoluteEntry, Code, MRPScenarioCode, Description, StartDate, EndDate, ForecastAbsoluteEntry, GroupDataIntoPeriodsOf, ConsiderPurchaseOrders, "
                + "ConsiderSalesOrders, ConsiderWorkOrders, ExistStock, HolidaysForProduction, ItemsCodesFrom, ItemsCodesTo, ItemsGroups, ItemsWithoutRequirement, ItmQryGrp, MinimumStockLevel, "
                + "RecommendPurchaseOrders, Simulation, SortBy, U_BXPBXMRP, U_BXPIsMTO, U_BXPIsQuotation) SELECT COALESCE(MAX(AbsEntry), 0) + 1, COALESCE(MAX(AbsEntry), 0) + 1, @p, @p, @p, "
                + "@f, @t, 0, 0, 'Y', 'Y', 'Y', 'Y', 'N', @p, @p, 0, 'N', '', 'N', 'Y', 'N', 0, 'Y', 'N', 'N' FROM OMRP", "@p", product, "@f", DateTime.Today, "@t", DateTime.Today.AddDays(30));
            // Gives the new scenario warehouse '01'; the subquery finds the scenario by its
            // scenario code.
            Run("INSERT INTO MRP1 (AbsEntry, WhsCode) SELECT AbsEntry, '01' FROM OMRP WHERE MRPScenarioCode = @p", "@p", product);
            // The statistics object collects the run's errors; the test then expects
            // RunMRPForScenario to return true with an empty error log.
            var statistics = new ValmeTor.BusinessServiceFramework.MRP.BxPPSMRPStatistics(myApp.DIApplication, false);
            Assert.True(myApp.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenario(product, null, statistics, null));
            Assert.Equal(0, statistics.ErrorLog.Count);
        }

        /// <summary>Job "automatic BoM repair" (BXPPSAutRepB, message RepairBoMsX): an untyped line of an operation item becomes an operation line whose operation is made from the manufacturing operation, with its requirement (it became a material).</summary>
        [Fact]
        public void BoMLineOfAnOperationItemBecomesAnOperationLine()
        {
            // The "B" prefix matches the previous test, but myKey differs per test instance, so
            // the product codes do not clash.
            string product = "B" + myKey, operationItem = myProducts.Planning.AddOperationItem();
            Run("INSERT INTO [OITM] ([ItemCode], [ItemName]) VALUES (@p, @p)", "@p", product);
            Run("INSERT INTO [OITT] ([Code], [TreeType], [Qauntity]) VALUES (@p, 'P', 1)", "@p", product);
            // A single untyped line: half a unit of the operation item.
            Run("INSERT INTO [ITT1] ([Father], [ChildNum], [VisOrder], [Code], [Quantity]) VALUES (@p, 0, 0, @o, 0.5)", "@p", product, "@o", operationItem);
            // A resource requirement of the operation item, with the feature "F"+key, which the
            // repair must carry over onto the BoM operation it creates.
            Run("INSERT INTO [@BXPOPERATIONRESOURCEREQUIREMENTS] ([Code], [Name], [U_BXPOperationCode], [U_BXPResourceType], [U_BXPFeature], [U_BXPIsNeededForJob]) VALUES (@c, @c, @o, 11, @f, 'Y')",
                "@c", "R" + myKey, "@o", operationItem, "@f", "F" + myKey);
            bool modified = false;
            // This overload takes only the connection parameters; the test passes no transactions
            // of its own.
            myModule.ProductTreeRepairIfBroken(myParams, product, "treeviewimg", ref modified);

            // Single asserts that the bill still has exactly one line.
            BxPPSDataObjectSet.ProductTrees_LinesObjectRow line = myModule.ProductTreesLineQueryByProductCode(myParams, product).Single();
            Assert.Equal(BxPPSDataSet.VVBOMRowTypeEnum.Operation, line.RowType);
            // The line's BxID is the code of its BoM operation, so that operation is read by the
            // BxID.
            BxPPSDataObjectSet.ProductTreeOperationObjectRow operation = myModule.ProductTreeOperationGetByCode(myParams, line.BxID.ToString(), true, false);
            Assert.Equal(operationItem, operation.OperationCode);
            Assert.Equal("F" + myKey, operation.ResourceRequirements.Single().Feature);
        }

        /// <summary>Job "automatic BoM repair" through its form: an operation line whose BxID was blanked, or names no BoM operation, gets its operation made from the
        /// manufacturing operation, and its quantity changes on the BoM form 672 without error (it was left without one: "No BoM operation found for code").</summary>
        [Fact]
        public void OperationLineWithoutItsBoMOperationGetsOne()
        {
            // A product with a routing on a new work center. The second argument is the next
            // number from the console add-on's sequence.
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            // Counts operation lines whose BxID names a BoM operation carrying the line's own
            // operation code; a repaired bill must give exactly 1.
            const string withOperation = "SELECT COUNT(*) FROM [ITT1] l JOIN [@BXPPRODTREEOPER] o ON o.[Code] = l.[U_BXPBxID] AND o.[U_BXPOperationCode] = l.[Code] WHERE l.[Father] = @p AND l.[U_BXPRowType] = @o";
            // Two kinds of damage, one per round: a NULL BxID, and then a fresh sequence number
            // that names no BoM operation.
            foreach (string damage in new[] { null, myClient.AddOn.ServiceManager.GetNextSequence() })
            {
                // Only the operation line (found by its row type) is damaged; in the second round
                // it is the one repaired in the first.
                Run("UPDATE [ITT1] SET [U_BXPBxID] = @b WHERE [Father] = @p AND [U_BXPRowType] = @o", "@b", damage, "@p", product, "@o", (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation);
                string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_BillOfMaterialsRepairParameters());
                myClient.Send("set " + form + " BXPPrdFr " + product);
                myClient.Send("set " + form + " BXPPrdTo " + product);
                // The click's answer comes before the repair ends. SendAfterWork asks "forms" up
                // to three more times, 30 seconds each, and Wait then polls the database for up to
                // 30 seconds.
                myClient.SendAfterWork("click " + form + " BXPButRp"); // the repair runs on a thread of its own
                HostWithAddOn.Wait(() => Count(withOperation, "@p", product, "@o", (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation) == 1, 30, "the operation line was left without its BoM operation");
                // Closing goes through SendAfterWork too, because the add-on may still report to
                // the console after its prompt.
                myClient.CloseAfterWork(form);
            }
            // "record 672" opens the product's BoM form; the regex takes the UniqueID from the
            // "opened F_n" line of the answer.
            string bom = System.Text.RegularExpressions.Regex.Match(myClient.Send("record 672 " + product), @"opened (F_\d+)").Groups[1].Value;
            // The answer carries the status bar lines, so an "smt_Error" here would mean the BoM
            // form could not find the line's operation.
            Assert.DoesNotContain("smt_Error", myClient.Send("setcell " + bom + " 3 2 2 3")); // the operation's quantity
            myClient.Send("close " + bom);
        }

        /// <summary>Job "automatic production order repair" (BXPPSAutRepP): Frm_ProductionOrdersRepairParameters repairs the orders of the number range in its transaction; a line without BxID gets a number of the add-on's sequence.</summary>
        [Fact]
        public void ProductionOrderRepairGivesLinesBxIDsAndDropsStrayOperations()
        {
            // The Company object comes from the DI transaction cache for the same connection
            // parameters.
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = "BIKE";
            document.PlannedQuantity = 1;
            document.DueDate = new DateTime(2031, 11, 1);
            // Add returns 0 on success; GetNewObjectKey then gives the new DocEntry as text.
            Assert.Equal(0, document.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            // Clears the BxID on every line of the order.
            Run("UPDATE [WOR1] SET [U_BXPBxID] = NULL WHERE [DocEntry] = @d", "@d", docEntry);
            // Adds an order operation, "R"+key, that points to the order but that no line
            // references.
            Run("INSERT INTO [@BXPPSPRODORDEROPER] ([Code], [Name], [U_DocEntry]) VALUES (@c, @c, @d)", "@c", "R" + myKey, "@d", docEntry);
            // Series and DocNum are read back because the query the form uses takes document
            // numbers and series, not DocEntry.
            int series = Count("SELECT [Series] FROM [OWOR] WHERE [DocEntry] = @d", "@d", docEntry), docNum = Count("SELECT [DocNum] FROM [OWOR] WHERE [DocEntry] = @d", "@d", docEntry);

            var orders = myModule.ProdOrdersGetByDocNumAndSeries(myParams, docNum, series, docNum, series); // as the form passes them: number, series
            // The sequence's next number before the repair. Every number handed out during the
            // repair must lie between it and the new next number minus one; e.g. before 500, three
            // lines, after 503 gives BxIDs 500 to 502.
            int before = Count("SELECT [U_NextNumber] FROM [@BXPSEQUENCE]");
            bool repaired = false, modifiedItSelf = false;
            using (BxPPSDALModules.BxPPSDALModule dal = BxPPS_DAL.BxPPS_DALModulesManager.Get(myParams).GetDALModule())
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction(dal, myParams))
            {
                // Repairs the single order in one ADO.NET transaction, committed right after, with
                // the configured default allocation strategy.
                myModule.ProdOrderRepairIfBrokenInner(orders.Single(), "treeviewimg", ref repaired, ref modifiedItSelf, dal, tx, myApp.ServiceManager.ConfigService.DefaultProdOrderAllocationStrategy);
                tx.Commit();
            }

            Assert.True(repaired);
            // COALESCE with '' counts both NULL and empty BxIDs as missing.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM [WOR1] WHERE [DocEntry] = @d AND COALESCE([U_BXPBxID], '') = ''", "@d", docEntry));
            // the lines' BxIDs are numbers the add-on's sequence handed out, which later lines and operations do not get again
            Assert.Equal(0, Count("SELECT COUNT(*) FROM [WOR1] WHERE [DocEntry] = @d AND CAST([U_BXPBxID] AS DECIMAL(20,0)) NOT BETWEEN @b AND @n - 1", "@d", docEntry,
                "@b", before, "@n", Count("SELECT [U_NextNumber] FROM [@BXPSEQUENCE]")));
            // The stray operation that no line referenced must be gone.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM [@BXPPSPRODORDEROPER] WHERE [Code] = @c", "@c", "R" + myKey));
        }

        /// <summary>Job "automatic production order repair" (message RepairProdOrdersX): an operation line that lost its BxID gets the order's operation back and the order is
        /// allocated; once that operation is gone too, the line gets one made from its BoM operation (it got a bare operation and the order's own was deleted).</summary>
        [Fact]
        public void OperationLineWithoutBxIDKeepsItsOperation()
        {
            // A second add-on object, built with the flag true and connected to the same
            // parameters, does this test's order work.
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), app.ServiceManager.GetNextSequence());
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = product;
            document.PlannedQuantity = 2;
            document.DueDate = DateTime.Today.AddDays(20);
            Assert.Equal(0, document.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            // Runs the same handling an order added by another program gets, with the order, its
            // item, its tree and the tree's lines, so the order starts with a proper operation
            // line.
            app.ServiceManager.OpenBxPPSBSMRP().UpdateSBOCreatedProdOrder(myModule.ProdOrdersQueryByDocEntries(myParams, new List<int> { docEntry }, true).Single(), myModule.ItemsGetByItemCode(myParams, product),
                myModule.ProductTreesGetByProductCodes(myParams, new[] { product }).Single(), myModule.ProductTreesLineQueryByProductCode(myParams, product), null); // the order's fix-up

            // Reads the BxID of the order's one operation line anew on each call.
            Func<string> operationLine = () => myModule.ProdOrderLinesQueryByDocEntry(myParams, docEntry).Single(l => l.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation).BxID;
            string operation = operationLine();
            bool repaired = false, modified = false;
            // Round one clears the line's BxID; round two deletes the order operation it names.
            // After each round, the line must have the same BxID again and an operation with the
            // routing's job time and feature.
            foreach (string damage in new[] { "UPDATE [WOR1] SET [U_BXPBxID] = NULL WHERE [U_BXPBxID] = @o", "DELETE FROM [@BXPPSPRODORDEROPER] WHERE [Code] = @o" })
            {
                Run(damage, "@o", operation);
                myModule.ProdOrderRepairIfBrokenByDocEntry(myParams, docEntry, "treeviewimg", ref repaired, ref modified, app.ServiceManager.ConfigService.DefaultProdOrderAllocationStrategy);
                Assert.Equal(operation, operationLine());
                BxPPSDataObjectSet.ProductionOrderOperationObjectRow kept = myModule.ProdOrderOperationGetByCode(myParams, operation, true);
                Assert.Equal(1800m, kept.JobTimeInSeconds);
                Assert.Equal("F" + myProducts.Planning.Key, kept.ResourceRequirements.Single().Feature);
            }
            var statistics = new ValmeTor.BusinessServiceFramework.MRP.BxPPSMRPStatistics(app.DIApplication, false);
            // Allocates the order after both rounds; the allocation state must end up Normal.
            app.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, app, false, ref statistics);
            Assert.Equal((int)BxPPSDataSet.VVProductionOrderAllocationStateEnum.Normal, Count("SELECT [U_BXPAllocationState] FROM [OWOR] WHERE [DocEntry] = @d", "@d", docEntry));
        }

        /// <summary>
        /// Job "resource capacity inconsistencies" (BXPPSCapIn, Frm_ResourceCapacityInconsistency): the chain fix (its
        /// button, for every resource type) links the work center's segments, refresh lists the one with a negative amount (with its resource and fixed amount),
        /// and repair frees it with the fixed amount.
        /// </summary>
        [Fact]
        public void NegativeCapacitySegmentIsChainedListedAndRepaired()
        {
            // The day is random within about 3000 days of a base date, so the test's segments are
            // unlikely to share a day with earlier runs.
            string workCenter = "C" + myKey;
            DateTime day = new DateTime(2033, 1, 10).AddDays(new Random().Next(3000));
            Run("INSERT INTO [@BXPWORKCENTER] ([Code], [Name]) VALUES (@w, @w)", "@w", workCenter);
            const string segment = "INSERT INTO [@BXPRESOURCECAPACITYSEGMENT] ([Code], [Name], [U_BXPResourceType], [U_BXPWorkCenterCode], [U_BXPDateFrom], [U_BXPDateTo], "
                + "[U_BXPEmployeeResCode], [U_BXPToolCode], [U_BXPConstraintCode], [U_BXPTimeFrom], [U_BXPTimeTo], [U_BXPDuration], [U_BXPAmount], [U_BXPMaxAmount], [U_BXPIsFree], [U_BXPIsClosed], "
                + "[U_BXPIsOvertime], [U_BXPIsProductive], [U_BXPProductiveRatio], [U_BXPIsUnlimited], [U_BXPShiftCode], [U_BXPShift], [U_BXPShiftDay], [U_BXPPrevCode], [U_BXPNextCode]) "
                + "VALUES (@c, @c, @t, @w, @d, @d, '', '', '', @f, @u, 14400, @a, 0, 'Y', 'N', 'N', 'Y', 1, 'N', 'H', 'H', 'D', '', '')";
            // Two back-to-back work center segments on the same day: S1 runs 800 to 1200 with
            // amount -1, and S2 runs 1200 to 1600 with amount 1. Both have empty previous and next
            // codes, so they start unchained.
            Run(segment, "@c", "S1" + myKey, "@t", (int)BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, "@w", workCenter, "@d", day, "@f", 800, "@u", 1200, "@a", -1m);
            Run(segment, "@c", "S2" + myKey, "@t", (int)BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, "@w", workCenter, "@d", day, "@f", 1200, "@u", 1600, "@a", 1m);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ResourceCapacityInconsistency());
            // Allows 300 seconds. The button's question is answered with BoxAnswer, which the
            // console sets to 1 by default.
            Assert.Contains("Chain fix result", myClient.Send("click " + form + " ChnFx", 300)); // its question answered Yes
            myClient.Send("close " + form);
            // After the chaining, S1's next code names S2.
            Assert.Equal("S2" + myKey, Scalar("SELECT [U_BXPNextCode] FROM [@BXPRESOURCECAPACITYSEGMENT] WHERE [Code] = @c", "@c", "S1" + myKey));

            // The check over that one day must list S1 with its work center as resource code and a
            // fixed amount of 1 against its amount of -1.
            BxPPSDataSet.ResourceCapacitySegmentDataTable found = myModule.ResourceCapacitySegmentsAmountValidationCheck(myParams, day, day, false);
            BxPPSDataSet.ResourceCapacitySegmentRow row = found.Cast<BxPPSDataSet.ResourceCapacitySegmentRow>().Single(r => r.Code == "S1" + myKey);
            Assert.Equal(workCenter, row.ResourceCodeTrans);
            Assert.Equal(1m, row.AmountFixedTrans);

            // Loads this resource's segments for the row's dates, adds the fixed amount to the
            // matching segment and commits. After that, the check must list nothing for the work
            // center.
            var manager = new ValmeTor.BusinessServiceFramework.MRP.ResourceCapacitySegmentManager((ValmeTor.BxPPSIDICore)myApp.DIApplication, false);
            var resources = new List<ValmeTor.BusinessObjectFramework.BxPPSResourceIdentifier> { new ValmeTor.BusinessObjectFramework.BxPPSResourceIdentifier(row.ResourceType, row.ResourceCodeTrans) };
            manager.LoadResourceCapacitySegments(resources, row.DateFrom, row.DateTo);
            foreach (var capSegment in manager.GetResourceSegmentsForDays(resources, row.DateFrom, row.DateTo).Where(c => c.Code == row.Code))
                manager.AddToFreeCapacitySegment(capSegment, row.AmountFixedTrans);
            manager.CommitChangesIntoDatabase();
            Assert.DoesNotContain(myModule.ResourceCapacitySegmentsAmountValidationCheck(myParams, day, day, false).Cast<BxPPSDataSet.ResourceCapacitySegmentRow>(), r => r.ResourceCodeTrans == workCenter);
        }

        /// <summary>Jobs "remove unreferenced operations" of production orders and of BoMs (BXPPSRemUnOp, BXPPSRmUnBOp).</summary>
        [Fact]
        public void OperationsWithoutTheirLineAreRemoved()
        {
            // One random number serves as the DocEntry of an order operation and as the code of a
            // BoM operation; no line references either of them.
            int line = 1700000000 + new Random().Next(100000000);
            Run("INSERT INTO [@BXPPSPRODORDEROPER] ([Code], [Name], [U_DocEntry]) VALUES (@c, @c, @d)", "@c", "PO" + myKey, "@d", line);
            Run("INSERT INTO [@BXPPRODTREEOPER] ([Code], [Name]) VALUES (@c, @c)", "@c", line.ToString());

            // Both jobs run, one for order operations and one for BoM operations; each
            // unreferenced row must be gone afterwards.
            myModule.RemoveUnreferencedProdOrderOperationsAndRelatedResourceRequirementsAndSuppliers(myParams);
            myModule.RemoveUnreferencedProdTreeOperationsAndRelatedResourceRequirementsAndSuppliersAndParameters(myParams);

            Assert.Equal(0, Count("SELECT COUNT(*) FROM [@BXPPSPRODORDEROPER] WHERE [Code] = @c", "@c", "PO" + myKey));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM [@BXPPRODTREEOPER] WHERE [Code] = @c", "@c", line.ToString()));
        }

        /// <summary>Job "free allocations and remove capacity segments" (BxFARCS): allocations go, unavailabilities stay.</summary>
        [Fact]
        public void AllocationsAndSegmentsGoButUnavailabilitiesStay()
        {
            // One production order allocation and one unavailability. The job must delete the
            // first and keep the second, and the finally block removes the kept one.
            Run("INSERT INTO [@BXPRESOURCEALLOCATION] ([Code], [Name], [U_BXPAllocationType]) VALUES (@a, @a, @t), (@u, @u, @ut)",
                "@a", "A" + myKey, "@t", (int)BxPPSDataSet.VVAllocationTypeEnum.ProdOrder, "@u", "U" + myKey, "@ut", (int)BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability);
            // A segment with only its code and name, which the job must delete as well.
            Run("INSERT INTO [@BXPRESOURCECAPACITYSEGMENT] ([Code], [Name]) VALUES (@s, @s)", "@s", "S" + myKey);
            try
            {
                myModule.FreeAllocationsRemoveCapacitySegments(myParams);

                Assert.Equal(0, Count("SELECT COUNT(*) FROM [@BXPRESOURCEALLOCATION] WHERE [Code] = @a", "@a", "A" + myKey));
                Assert.Equal(1, Count("SELECT COUNT(*) FROM [@BXPRESOURCEALLOCATION] WHERE [Code] = @u", "@u", "U" + myKey));
                Assert.Equal(0, Count("SELECT COUNT(*) FROM [@BXPRESOURCECAPACITYSEGMENT] WHERE [Code] = @s", "@s", "S" + myKey));
            }
            finally
            {
                Run("DELETE FROM [@BXPRESOURCEALLOCATION] WHERE [Code] = @u", "@u", "U" + myKey);
            }
        }

        /// <summary>Job "automatic validation on/off" (BXPPSEnblDBCV): switched off, the validators run no script, so a broken row goes unreported.</summary>
        [Fact]
        public void SwitchedOffValidationReportsNothing()
        {
            // The flag is set on the same DI core whose validator runs next.
            ValmeTor.BxPPSDICore di = (ValmeTor.BxPPSDICore)myApp.DIApplication;
            int docEntry = 1500000000 + new Random().Next(100000000);
            // A broken row: an order operation whose DocEntry has no order.
            Run("INSERT INTO [@BXPPSPRODORDEROPER] ([Code], [Name], [U_DocEntry]) VALUES (@c, @c, @d)", "@c", "V" + myKey, "@d", docEntry);
            try
            {
                string errors;
                // With the flag off, errors stays null even though a finding exists; the finally
                // block switches the flag back on.
                di.EnableAutomatedDBConsistencyValidation = false;
                di.ExecuteDBValidatorSQLFile("check_PrO_justForExactDocEntryPart.sql", false, out errors,
                    "%SQLWOR1WhereClauseForTreeCode", "[DocEntry] = " + docEntry, "%SQLOPERWhereClauseForTreeCode", "[U_DocEntry] = " + docEntry);
                Assert.Null(errors);
            }
            finally
            {
                di.EnableAutomatedDBConsistencyValidation = true;
                Run("DELETE FROM [@BXPPSPRODORDEROPER] WHERE [Code] = @c", "@c", "V" + myKey);
            }
        }

        /// <summary>
        /// Writes the content to a temporary file named by the key and builds importer parameters
        /// from it: the delimiter ";", the marker "#", the flag false and onlyValidation. An
        /// optional status callback is passed through as well.
        /// </summary>
        private ValmeTor.ImporterParameters Import(string content, bool onlyValidation, BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDisplay = null)
        {
            string file = Path.Combine(Path.GetTempPath(), "import-" + myKey + ".txt");
            File.WriteAllText(file, content);
            return new ValmeTor.ImporterParameters(myParams, statusDisplay, file, ";", "#", false, onlyValidation);
        }

        /// <summary>Job "data import" of BoMs (BXPPSIBOM, Frm_BoMImporterParameters with its progress display): a bill is added from the file, a bad line is a format error, an unknown component a content error.</summary>
        [Fact]
        public void BoMImporterAddsTheBillOfTheFile()
        {
            string product = "I" + myKey, other = "J" + myKey;
            Run("INSERT INTO [OITM] ([ItemCode], [ItemName]) VALUES (@p, @p), (@o, @o)", "@p", product, "@o", other);
            List<object> shown = new List<object>();
            // The callback records every text the importer shows and returns a label for it.
            var display = new ValmeTor.UISupport.BxPPSStatusDisplaySimple(myApp, "Import", text => { shown.Add(text); return "Import " + text; });
            // The file has a "#" header, two lines of the product (the second with an extra field
            // "01"), a line of the other item with an unknown component, and an unparsable fifth
            // line.
            ValmeTor.ImporterParameters p = Import("# product;qty;component;qty\n" + product + ";1;FRAME;1\n" + product + ";1;WHEEL;2;01\n"
                + other + ";1;NO-SUCH-ITEM;1\nbroken line\n", false, display.StatusDisplayParam);
            myModule.BoMImporter(p);

            Assert.Equal(product, p.successList.Single().ItemId);
            // LineRef "5" counts the header line too, so lines are numbered from 1 over the whole
            // file, and the "#" line itself is no format error.
            Assert.Equal("5", p.formatErrorList.Single().LineRef);
            Assert.Equal(other, p.contentErrorList.Single().ItemId);
            // The display is called once per bill, in file order, even for the bill that ends as a
            // content error.
            Assert.Equal(new object[] { product, other }, shown.ToArray()); // the form's progress display shows each bill
            // The added bill's lines keep the file's order.
            Assert.Equal(new[] { "FRAME", "WHEEL" }, myModule.ProductTreeQueryByProductCodeFromTo(myParams, product, product).Single().ProductTrees_Lines.Select(l => l.ItemCodeSBO).ToArray());
        }

        /// <summary>Job "data import" of BoMs (BXPPSIBOM): an imported bill gets the add-on's data as the BoM repair gives it (it had none), and one imported again with
        /// "override existing" gives its lines their own (they kept the replaced lines' row types and BxIDs).</summary>
        [Fact]
        public void ImportedBoMLinesGetTheirOwnRowTypesAndOperations()
        {
            string product = "K" + myKey, operationItem = myProducts.Planning.AddOperationItem();
            Run("INSERT INTO [OITM] ([ItemCode], [ItemName]) VALUES (@p, @p)", "@p", product);
            Func<BxPPSDataSet.VVBOMRowTypeEnum[]> rowTypes = () => myModule.ProductTreesLineQueryByProductCode(myParams, product).Select(l => l.RowType).ToArray();
            // The first import has no override: FRAME must become a material line and the
            // operation item an operation line.
            myModule.BoMImporter(Import(product + ";1;FRAME;1\n" + product + ";1;" + operationItem + ";0.5\n", false));
            Assert.Equal(new[] { BxPPSDataSet.VVBOMRowTypeEnum.Material, BxPPSDataSet.VVBOMRowTypeEnum.Operation }, rowTypes());

            // The same lines in reverse order, with override set; the row types must follow the
            // new order rather than the replaced lines.
            ValmeTor.ImporterParameters again = Import(product + ";1;" + operationItem + ";0.5\n" + product + ";1;FRAME;1\n", false);
            again.isOverrideExisting = true;
            myModule.BoMImporter(again);
            Assert.Equal(new[] { BxPPSDataSet.VVBOMRowTypeEnum.Operation, BxPPSDataSet.VVBOMRowTypeEnum.Material }, rowTypes());
            string line = myModule.ProductTreesLineQueryByProductCode(myParams, product).First().BxID.ToString();
            // The first line is now the operation, and its BxID names a BoM operation with the
            // operation item's code.
            Assert.Equal(operationItem, myModule.ProductTreeOperationGetByCode(myParams, line, false, false).OperationCode);
        }

        /// <summary>Job "data import" of manufacturing operations (BXPPSIMANO): times are read in the file's unit and stored in seconds; validation only writes nothing;
        /// the new operation is named by its code and has the operations form's defaults (it was named by its number, with break, time base and parallel flag NULL).</summary>
        [Fact]
        public void ManOpImporterStoresTimesInSeconds()
        {
            // A length unit "M" plus five key characters, worth 60 seconds per unit. Refresh makes
            // the conversion module read the new unit.
            string unit = "M" + myKey.Substring(0, 5), code = "IO" + myKey;
            Run("INSERT INTO [OLGT] ([Code], [Name], [U_BXPSeconds]) VALUES (@u, @u, 60)", "@u", unit);
            myApp.BLLModulesManager.GetUnitConversionModule().Refresh();
            // Setup 2 and job 1.5 in that unit: 2 × 60 = 120 seconds and 1.5 × 60 = 90 seconds.
            string line = code + ";Milling;" + unit + ";2;1.5;0\n";

            // Validation only: the line counts as a success, yet no operation is written.
            ValmeTor.ImporterParameters check = Import(line, true);
            myModule.ManOpImporter(check);
            Assert.Single(check.successList);
            Assert.Null(myModule.ManufacturingOperationGetByItemCode(myParams, code));

            myModule.ManOpImporter(Import(line, false));
            BxPPSDataSet.ManufacturingOperationRow operation = myModule.ManufacturingOperationGetByItemCode(myParams, code);
            Assert.Equal(120m, operation.SetupTimeInSeconds);
            Assert.Equal(90m, operation.JobTimeInSeconds);
            Assert.Equal(code, operation.Name);
            Assert.Equal(BxPPSDataSet.VVOperationBreakTypeEnum.BreakInterval, operation.OperationBreak);
            Assert.Equal(1, operation.TimeBase);
            Assert.False(operation.IsParallelOperation);
        }

        /// <summary>Job "data import" of production orders (BXPPSIPROR): the order is created and its document given in the result.</summary>
        [Fact]
        public void ProdOrderImporterCreatesTheOrder()
        {
            // The known item BIKE with quantity 4, then an unknown item that must become a content
            // error with the given message.
            ValmeTor.ImporterParameters p = Import("BIKE;4;2031-10-01\nNO-SUCH-ITEM;1;2031-10-01\n", false);
            myModule.ProdOrderImporter(p);

            Assert.Equal("Unknown item NO-SUCH-ITEM", p.contentErrorList.Single().ResultMsg);
            // The result hands back the new DocEntry as text.
            int docEntry = int.Parse(p.successList.Single().DocEntry);
            Assert.Equal(4m, Convert.ToDecimal(Scalar("SELECT [PlannedQty] FROM [OWOR] WHERE [DocEntry] = @d", "@d", docEntry)));
        }

        /// <summary>Job "data import" of production orders through its form (BXPPSIPROR): the order of a product whose BoM has an operation gets that operation and is allocated, as an order another program adds.</summary>
        [Fact]
        public void ProdOrderImporterFormFixesUpAndAllocatesTheOrder()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            // Import is used here for the file it writes; only its file name is passed on, to the
            // form.
            ValmeTor.ImporterParameters file = Import(product + ";2;" + DateTime.Today.AddDays(20).ToString("yyyy-MM-dd") + "\n", false);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ProdOrderImporterParameters());
            // Sets the private myFilename item of the opened form by reflection, as choosing a
            // file in the dialog would.
            myClient.Run(() => ((BxLib.BxLabeledItem)typeof(ValmeTor.BxPPSForms.Frm_ImporterParameters).GetField("myFilename", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(myClient.AddOn.GetBxFormByID(form))).ValueAsString = file.fileName); // what the file dialog of '...' gives
            myClient.Send("set " + form + " BXPPSDELIM ;");
            myClient.SendAfterWork("click " + form + " BXPIMPORT"); // the import runs on a thread of its own
            // The highest DocEntry of an order for the product whose U_BXPState is Normal, or 0
            // while there is none yet.
            const string allocated = "SELECT COALESCE(MAX([DocEntry]), 0) FROM [OWOR] WHERE [ItemCode] = @p AND [U_BXPState] = @s";
            // Waits up to 120 seconds, since the import, the order handling and the allocation run
            // on a thread of their own.
            HostWithAddOn.Wait(() => Count(allocated, "@p", product, "@s", (int)BxPPSDataSet.VVProductionOrderCreateStateEnum.Normal) > 0, 120, "the imported order was not fixed up and allocated");
            int docEntry = Count(allocated, "@p", product, "@s", (int)BxPPSDataSet.VVProductionOrderCreateStateEnum.Normal);
            // Closes every form of type BXPPSBIMPR that the console lists after the import ran.
            foreach (System.Text.RegularExpressions.Match opened in System.Text.RegularExpressions.Regex.Matches(myClient.Send("forms"), @"(F_\d+)  type BXPPSBIMPR"))
                myClient.Send("close " + opened.Groups[1].Value);
            myClient.Send("close " + form);

            string line = myModule.ProdOrderLinesQueryByDocEntry(myParams, docEntry).Single(l => l.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation).BxID;
            // The order's operation line must name the routing's operation, "M"+Planning.Key, and
            // the allocation state must be Normal.
            Assert.Equal("M" + myProducts.Planning.Key, myModule.ProdOrderOperationGetByCode(myParams, line, true).OperationCode);
            Assert.Equal((int)BxPPSDataSet.VVProductionOrderAllocationStateEnum.Normal, Count("SELECT [U_BXPAllocationState] FROM [OWOR] WHERE [DocEntry] = @d", "@d", docEntry));
        }
    }
}
