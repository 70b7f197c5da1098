using System;
using System.Linq;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using ValmeTor.BusinessServiceFramework.MRP;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "BX capacity-based MRP run" (MRP wizard with the BX MRP option, message RunMRP): what the run does for a
    /// scenario in the caller's thread, and its results form.
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class MRPRunJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly ProductionOrderFixupJobTests myProducts;
        private readonly ClientConsole myClient;
        private readonly ProductionOrderFormJobTests myOrders;

        public MRPRunJobTests(CompanyDatabase db, ClientConsole client)
        {
            myClient = client;
            myParams = db.Params;
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            myProducts = new ProductionOrderFixupJobTests(db);
            myOrders = new ProductionOrderFormJobTests(db, client);
        }

        /// <summary>A sales order of C1000 for the product, due in <paramref name="dueDays"/> days (its line in 20), and a scenario of it with the BX MRP option (none without a name).</summary>
        internal static void AddSalesOrderAndScenario(BxPPSBLLModule module, string product, int quantity, string scenario, int dueDays = 20)
        {
            AddDocument(BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(module.DBConnectionParams), SAPbobsCOM.BoObjectTypes.oOrders, product, quantity, dueDays, 20);
            using (BxIADONETTransaction tx = module.StartADONETTransaction())
            {
                // a product made in house and planned by MRP (item master)
                tx.ExecuteSQL("UPDATE OITM SET PrcrmntMtd = 'M', U_BXPPlaningSys = 'M' WHERE ItemCode = @p", "@p", product);
                if (scenario == null) { tx.Commit(); return; }
                // a scenario as the client's MRP wizard stores it, with the BX MRP option
                tx.ExecuteSQL("INSERT INTO OMRP (AbsEntry, AbsoluteEntry, Code, MRPScenarioCode, Description, StartDate, EndDate, ForecastAbsoluteEntry, GroupDataIntoPeriodsOf, " +
                    "ConsiderPurchaseOrders, ConsiderSalesOrders, ConsiderWorkOrders, ExistStock, HolidaysForProduction, ItemsCodesFrom, ItemsCodesTo, ItemsGroups, " +
                    "ItemsWithoutRequirement, ItmQryGrp, MinimumStockLevel, RecommendPurchaseOrders, Simulation, SortBy, U_BXPBXMRP, U_BXPIsMTO, U_BXPIsQuotation) " +
                    "SELECT COALESCE(MAX(AbsEntry), 0) + 1, COALESCE(MAX(AbsEntry), 0) + 1, @s, @s, @s, @f, @t, 0, 0, 'Y', 'Y', 'Y', 'Y', 'N', @p, @p, 0, 'N', '', 'N', 'Y', 'N', 0, 'Y', 'N', 'N' FROM OMRP",
                    "@s", scenario, "@f", DateTime.Today, "@t", DateTime.Today.AddDays(60), "@p", product);
                tx.ExecuteSQL("INSERT INTO MRP1 (AbsEntry, WhsCode) SELECT AbsEntry, '01' FROM OMRP WHERE MRPScenarioCode = @s", "@s", scenario);
                tx.Commit();
            }
        }

        /// <summary>A document of C1000 due in <paramref name="dueDays"/> days with one line of the item in warehouse 01, due in <paramref name="lineDays"/>.</summary>
        internal static void AddDocument(SAPbobsCOM.Company company, SAPbobsCOM.BoObjectTypes type, string item, double quantity, int dueDays, int lineDays)
        {
            var document = (SAPbobsCOM.Documents)company.GetBusinessObject(type);
            document.CardCode = "C1000";
            document.DocDueDate = DateTime.Today.AddDays(dueDays);
            document.Lines.ItemCode = item;
            document.Lines.Quantity = quantity;
            document.Lines.WarehouseCode = "01";
            document.Lines.ShipDate = DateTime.Today.AddDays(lineDays);
            Assert.Equal(0, document.Add());
        }

        [Fact]
        public void SalesOrderOfAProductWithRoutingGetsAProductionRecommendation()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), app.ServiceManager.GetNextSequence());
            string scenario = "S" + myProducts.Planning.Key;
            AddSalesOrderAndScenario(myModule, product, 2, scenario);

            var statistics = new BxPPSMRPStatistics(app.DIApplication, false);
            Assert.True(app.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenario(scenario, null, statistics, null));
            Assert.Equal(0, statistics.ErrorLog.Count);

            // one recommendation to produce the 2 pieces, begun where its operation (2 x 30 min) fits the work
            // center's shift (06:00-22:00) before the due date
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                var recommendation = tx.Query("SELECT Quantity, U_BXPBeginDate, U_BXPBeginTime FROM [@BXPORDERRECOMMENDATION] WHERE ItemCode = @i", "@i", product);
                Assert.Single(recommendation.Rows.Cast<System.Data.DataRow>());
                Assert.Equal(2m, Convert.ToDecimal(recommendation.Rows[0][0]));
                Assert.Equal(DateTime.Today.AddDays(19), Convert.ToDateTime(recommendation.Rows[0][1]));
                Assert.Equal(2100, Convert.ToInt32(recommendation.Rows[0][2]));
            }
        }
        /// <summary>A scenario saved in the MRP wizard (65200, menu 4370) with warehouse 01 chosen: the BX run plans the sales order of its
        /// product in 01, which the stock of another warehouse (taken when a scenario has no warehouses) does not cover.</summary>
        [Fact]
        public void ScenarioSavedInTheWizardWithItsWarehouseIsPlanned()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            string scenario = "W" + myProducts.Planning.Key, other = "X" + myProducts.Planning.Key.Substring(0, 7);
            AddSalesOrderAndScenario(myModule, product, 2, null);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.ExecuteSQL("INSERT INTO OWHS (WhsCode, WhsName) VALUES (@w, @w)", "@w", other);
                tx.ExecuteSQL("INSERT INTO OITW (ItemCode, WhsCode, OnHand) VALUES (@p, @w, 2)", "@p", product, "@w", other);
                tx.Commit();
            }
            string form = System.Text.RegularExpressions.Regex.Match(myClient.Send("menu 4370"), @"form opened: (F_\d+)").Groups[1].Value;
            foreach (string value in new[] { "6 " + scenario, "10 " + DateTime.Today.ToString("yyyyMMdd"), "11 " + DateTime.Today.AddDays(60).ToString("yyyyMMdd"), "ItmFrom " + product, "ItmTo " + product })
                myClient.Send("set " + form + " " + value);
            string row = System.Text.RegularExpressions.Regex.Match(myClient.Send("rows " + form + " WhsMtx"), @"^(\d+) \| \w+ \| 01 \|", System.Text.RegularExpressions.RegexOptions.Multiline).Groups[1].Value;
            myClient.Send("setcell " + form + " WhsMtx Include " + row + " Y");
            myClient.Send("click " + form + " 77");
            myClient.Send("close " + form);

            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            Assert.True(app.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenario(scenario, null, new BxPPSMRPStatistics(app.DIApplication, false), null));
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
                Assert.Equal(2m, Convert.ToDecimal(tx.ExecuteScalar("SELECT SUM(Quantity) FROM [@BXPORDERRECOMMENDATION] WHERE ItemCode = @i", "@i", product)));
        }

        /// <summary>A planned order of the product that the add-on allocated (state Normal) is taken into the next BX run and covers the sales order: no recommendation to make it.</summary>
        [Fact]
        public void PlannedOrderOfTheAddOnCoversTheSalesOrderInTheNextRun()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            string scenario = "N" + myProducts.Planning.Key;
            AddSalesOrderAndScenario(myModule, product, 2, scenario);
            AddAllocatedPlannedOrder(product, null);
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            Assert.True(app.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenario(scenario, null, new BxPPSMRPStatistics(app.DIApplication, false), null));
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
                Assert.Equal(0, Convert.ToInt32(tx.ExecuteScalar("SELECT COUNT(*) FROM [@BXPORDERRECOMMENDATION] WHERE ItemCode = @i", "@i", product)));
        }

        /// <summary>A planned order the add-on allocated whose only line is a by-product (as a rework order's) plans nothing, and the next BX run takes it without error.</summary>
        [Fact]
        public void PlannedOrderOfOnlyAByProductDoesNotStopTheRun()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            string scenario = "Y" + myProducts.Planning.Key;
            AddSalesOrderAndScenario(myModule, product, 2, scenario);
            AddAllocatedPlannedOrder(product, "SCREW");
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            Assert.True(app.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenario(scenario, null, new BxPPSMRPStatistics(app.DIApplication, false), null));
        }

        /// <summary>A planned order the add-on allocated (preferred start) whose BoM has materials only, 3 of a bought item: the next BX run
        /// nets its 6 at the order's begin, days before its due date (the material was demanded at 0001-01-01, so bought before today).</summary>
        [Fact]
        public void PlannedOrderOfAMaterialsOnlyBoMNetsItsMaterialAtItsBegin()
        {
            string key = myProducts.Planning.Key, product = "A" + key, material = "B" + key, scenario = "M" + key;
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            foreach (string code in new[] { product, material })
            {
                var item = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
                item.ItemCode = item.ItemName = code;
                Assert.Equal(0, item.Add());
            }
            AddSalesOrderAndScenario(myModule, product, 2, scenario);
            AddAllocatedPlannedOrder(product, material, BxPPSDataSet.VVBOMRowTypeEnum.Material, 3);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.ExecuteSQL("UPDATE OMRP SET ItemsCodesTo = @m WHERE MRPScenarioCode = @s", "@m", material, "@s", scenario);
                tx.ExecuteSQL("UPDATE OITM SET LeadTime = 2 WHERE ItemCode = @p", "@p", product);
                tx.ExecuteSQL("UPDATE OITM SET PrcrmntMtd = 'B', U_BXPPlaningSys = 'M' WHERE ItemCode = @m", "@m", material);
                tx.ExecuteSQL("UPDATE OWOR SET U_BXPAllocationStrategy = @s WHERE ItemCode = @p", "@s", (int)BxPPSDataSet.VVAllocationStrategyEnum.Preferred, "@p", product);
                tx.Commit();
            }
            object[] recommendation = RunAndGetRecommendation(scenario, material);
            Assert.Equal(6m, Convert.ToDecimal(recommendation[0]));
            Assert.InRange(Convert.ToDateTime(recommendation[1]), DateTime.Today.AddDays(1), DateTime.Today.AddDays(14));
        }

        /// <summary>A planned order of 3 added on the order form (65211) whose BoM has a material, 1 of a bought item, and an operation, allocated
        /// (preferred start): the next BX run nets its 3 at the operation's begin, days before the order's due date (the material was demanded
        /// at 0001-01-01, so on the run's first day, before today).</summary>
        [Fact]
        public void PlannedOrderWithAnOperationNetsItsMaterialAtTheOperationsBegin()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence(), true);
            string material = product + "B", scenario = "O" + myProducts.Planning.Key;
            AddSalesOrderAndScenario(myModule, product, 2, scenario);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.ExecuteSQL("UPDATE OMRP SET ItemsCodesTo = @m WHERE MRPScenarioCode = @s", "@m", material, "@s", scenario);
                tx.Commit();
            }
            myClient.Send("close " + myOrders.AddOnTheForm(product));
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.ExecuteSQL("UPDATE OWOR SET U_BXPAllocationStrategy = @s WHERE ItemCode = @p", "@s", (int)BxPPSDataSet.VVAllocationStrategyEnum.Preferred, "@p", product);
                tx.Commit();
            }
            object[] recommendation = RunAndGetRecommendation(scenario, material);
            Assert.Equal(3m, Convert.ToDecimal(recommendation[0]));
            Assert.InRange(Convert.ToDateTime(recommendation[1]), DateTime.Today.AddDays(1), DateTime.Today.AddDays(19));
        }

        /// <summary>The sales order due in 10 days whose line is due in 20 (its own delivery date) and a purchase order due in 5 days whose line of 1
        /// comes in 30: the BX run recommends making both pieces for the sales order line's date, the purchase line coming after it.</summary>
        [Fact]
        public void LinesOwnDeliveryDatesDateTheDemandAndTheSupply()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            string scenario = "L" + myProducts.Planning.Key;
            AddSalesOrderAndScenario(myModule, product, 2, scenario, 10);
            AddDocument(BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams), SAPbobsCOM.BoObjectTypes.oPurchaseOrders, product, 1, 5, 30);
            object[] recommendation = RunAndGetRecommendation(scenario, product);
            Assert.Equal(new object[] { 2m, DateTime.Today.AddDays(20) }, new object[] { Convert.ToDecimal(recommendation[0]), Convert.ToDateTime(recommendation[1]) });
        }

        /// <summary>The material's recommendation (quantity, due date) of a BX run of the scenario.</summary>
        private object[] RunAndGetRecommendation(string scenario, string material)
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            Assert.True(app.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenario(scenario, null, new BxPPSMRPStatistics(app.DIApplication, false), null));
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
                return tx.Query("SELECT Quantity, DueDate FROM [@BXPORDERRECOMMENDATION] WHERE ItemCode = @m", "@m", material).Rows[0].ItemArray;
        }

        /// <summary>A planned order of 2 of the product due in 15 days (with its tree's lines, or only the line given: by default a by-product), allocated by the add-on as the order form has it allocated.</summary>
        private void AddAllocatedPlannedOrder(string product, string byProduct, BxPPSDataSet.VVBOMRowTypeEnum rowType = BxPPSDataSet.VVBOMRowTypeEnum.ByProduct, double baseQuantity = 0)
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            var document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = product;
            document.PlannedQuantity = 2;
            document.DueDate = DateTime.Today.AddDays(15);
            document.Warehouse = "01";
            if (byProduct != null)
            {
                document.ProductionOrderType = SAPbobsCOM.BoProductionOrderTypeEnum.bopotSpecial;
                document.Lines.ItemNo = byProduct;
                document.Lines.BaseQuantity = baseQuantity;
                document.Lines.UserFields.Fields.Item("U_BXPRowTy").Value = (int)rowType;
            }
            Assert.Equal(0, document.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            myClient.Run(() =>
            {
                var stats = new BxPPSMRPStatistics(myClient.AddOn.DIApplication, false);
                myClient.AddOn.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, myClient.AddOn, false, ref stats);
                return stats;
            });
        }

        /// <summary>The results the wizard's BX run opens (RunMRPForScenarioProgressBar) close without a box.</summary>
        [Fact]
        public void ResultsOfTheRunCloseWithoutABox()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            string scenario = "R" + myProducts.Planning.Key;
            AddSalesOrderAndScenario(myModule, product, 2, scenario);
            myClient.Run(() => { myClient.AddOn.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenarioProgressBar(myClient.AddOn, scenario, false); return 0; });
            string results = null;
            HostWithAddOn.Wait(() =>
            {
                try { results = System.Text.RegularExpressions.Regex.Match(myClient.Send("forms", 10), @"BXPMRP3_\d+").Value; }
                catch (TimeoutException) { } // the results form opens on the add-on's thread, after the client's prompt
                // closed as a user would: once the run has shown it (the form is listed from its creation on)
                return !string.IsNullOrEmpty(results) && myClient.AddOn.SBOApplication.Forms.Item(results).Visible;
            }, 90, "no results form");
            Assert.DoesNotContain("message box", myClient.Send("close " + results));
        }

        /// <summary>The wizard's BX run with "Show log" (BXPPSShLg) ticked shows after its results the detailed summary report
        /// (Rpt_MRPSummaryDetailed) with the run's resource plan: the sales order's demand of the product and its recommendation.</summary>
        [Fact]
        public void RunWithShowLogShowsTheDetailedSummaryReportWithTheRunsRows()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myClient.AddOn.ServiceManager.GetNextSequence());
            string scenario = "G" + myProducts.Planning.Key;
            AddSalesOrderAndScenario(myModule, product, 2, null);
            string form = System.Text.RegularExpressions.Regex.Match(myClient.Send("menu 4370"), @"form opened: (F_\d+)").Groups[1].Value;
            foreach (string value in new[] { "6 " + scenario, "10 " + DateTime.Today.ToString("yyyyMMdd"), "11 " + DateTime.Today.AddDays(60).ToString("yyyyMMdd"), "ItmFrom " + product, "ItmTo " + product })
                myClient.Send("set " + form + " " + value);
            myClient.Send("click " + form + " BXPPSShLg");
            myClient.Send("click " + form + " 77");
            // what the wizard's Run does after its licence check (SBOFrm_MRPWizard.StartAdvancedMRP): reads the box, closes the wizard, runs
            bool showLog = myClient.Run(() => ((SAPbouiCOM.CheckBox)myClient.AddOn.SBOApplication.Forms.Item(form).Items.Item("BXPPSShLg").Specific).Checked);
            myClient.Send("close " + form);
            string before = myClient.Send("status");
            myClient.Run(() => { myClient.AddOn.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenarioProgressBar(myClient.AddOn, scenario, showLog); return 0; });
            string results = null, status = null;
            HostWithAddOn.Wait(() =>
            {
                try { results = System.Text.RegularExpressions.Regex.Match(myClient.Send("forms", 10), @"BXPMRP3_\d+").Value; status = myClient.Send("status", 10); }
                catch (TimeoutException) { } // the run goes on on a thread of its own: its results form, then the report's file in the status bar (or its error)
                return !string.IsNullOrEmpty(results) && status != null && status != before && System.Text.RegularExpressions.Regex.IsMatch(status, @"MRPSumD_|\[smt_Error\]");
            }, 90, "no results form and report");
            myClient.Send("close " + results);
            Assert.Contains("MRPSumD_", status);
            var report = new System.Data.DataSet();
            report.ReadXml(System.Text.RegularExpressions.Regex.Match(status, @"\[smt_Success\]: (\S+\.xml)").Groups[1].Value);
            var rows = report.Tables["MRPResourcePlan"].Rows.Cast<System.Data.DataRow>();
            Assert.All(rows, r => Assert.Equal(scenario, r["ScenarioCode"]));
            Assert.Equal(new[] { -2m, 2m }, rows.Where(r => (string)r["ResourceCode"] == product && Convert.ToDecimal(r["DeltaQuantity"]) != 0).Select(r => Convert.ToDecimal(r["DeltaQuantity"])));
        }

        /// <summary>The MRP wizard's BX run first offers to repair the open orders not made by the add-on: the released
        /// and planned ones it keeps from ProdOrdersNonBX (SBOFrm_MRPWizard.StartAdvancedMRP).</summary>
        [Fact]
        public void OrderMadeByTheClientIsOfferedForRepairBeforeTheRun()
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            var document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = "BIKE";
            document.PlannedQuantity = 3;
            document.DueDate = DateTime.Today.AddDays(10);
            document.ProductionOrderStatus = SAPbobsCOM.BoProductionOrderStatusEnum.boposReleased;
            Assert.Equal(0, document.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());

            BxPPSDataSet.ProductionOrdersRow order = myModule.ProdOrdersNonBX(myParams).Cast<BxPPSDataSet.ProductionOrdersRow>().Single(o => o.AbsoluteEntrySBO == docEntry);
            Assert.Equal(BxPPSDataSet.VVProductionOrderStatusEnum.C_Whorde_ReleasedVirtualView, order.ProductionOrderStatusSBO);
        }
        /// <summary>
        /// A released order of the product covers its sales order (it supplies the product, it does not consume it) and
        /// each of its material lines gets its purchase recommendation.
        /// </summary>
        [Fact]
        public void ReleasedOrderCoversTheDemandAndEveryMaterialLineIsPurchased()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string key = myProducts.Planning.Key, product = "Q" + key;
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            AddReleasedOrderOfTwelve(company, product, new[] { "C1" + key, "C2" + key, "C3" + key }, new double[] { 1, 2, 8 });
            AddDocument(company, SAPbobsCOM.BoObjectTypes.oOrders, product, 5, 20, 20);
            string scenario = "S" + key;
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.ExecuteSQL("UPDATE WOR1 SET U_BXPRowTy = @t WHERE DocEntry IN (SELECT DocEntry FROM OWOR WHERE ItemCode = @p)", "@t", (int)BxPPSDataSet.VVBOMRowTypeEnum.Material, "@p", product);
                tx.ExecuteSQL("UPDATE OITM SET PrcrmntMtd = 'M', U_BXPPlaningSys = 'M' WHERE ItemCode = @p", "@p", product);
                tx.ExecuteSQL("UPDATE OITM SET PrcrmntMtd = 'B', U_BXPPlaningSys = 'M' WHERE ItemCode LIKE @c", "@c", "C_" + key);
                tx.ExecuteSQL("INSERT INTO OMRP (AbsEntry, AbsoluteEntry, Code, MRPScenarioCode, Description, StartDate, EndDate, ForecastAbsoluteEntry, GroupDataIntoPeriodsOf, " +
                    "ConsiderPurchaseOrders, ConsiderSalesOrders, ConsiderWorkOrders, ExistStock, HolidaysForProduction, ItemsCodesFrom, ItemsCodesTo, ItemsGroups, " +
                    "ItemsWithoutRequirement, ItmQryGrp, MinimumStockLevel, RecommendPurchaseOrders, Simulation, SortBy, U_BXPBXMRP, U_BXPIsMTO, U_BXPIsQuotation) " +
                    "SELECT COALESCE(MAX(AbsEntry), 0) + 1, COALESCE(MAX(AbsEntry), 0) + 1, @s, @s, @s, @f, @t, 0, 0, 'Y', 'Y', 'Y', 'Y', 'N', @a, @b, 0, 'N', '', 'N', 'Y', 'N', 0, 'Y', 'N', 'N' FROM OMRP",
                    "@s", scenario, "@f", DateTime.Today, "@t", DateTime.Today.AddDays(60), "@a", "C1" + key, "@b", product);
                tx.ExecuteSQL("INSERT INTO MRP1 (AbsEntry, WhsCode) SELECT AbsEntry, '01' FROM OMRP WHERE MRPScenarioCode = @s", "@s", scenario);
                tx.Commit();
            }

            var statistics = new BxPPSMRPStatistics(app.DIApplication, false);
            Assert.True(app.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenario(scenario, null, statistics, null));

            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                var recommended = tx.Query("SELECT ItemCode, SUM(Quantity) FROM [@BXPORDERRECOMMENDATION] WHERE ObjAbs = (SELECT AbsEntry FROM OMRP WHERE MRPScenarioCode = @s) AND ItemCode LIKE @k GROUP BY ItemCode ORDER BY ItemCode", "@s", scenario, "@k", "%" + key)
                    .Rows.Cast<System.Data.DataRow>().Select(r => r[0] + "=" + Convert.ToDecimal(r[1]).ToString("0")).ToArray();
                Assert.Equal(new[] { "C1" + key + "=12", "C2" + key + "=24", "C3" + key + "=96" }, recommended);
            }
        }

        /// <summary>A released order of 12 whose BoM has 1 of a material and -2 of a by-product books the by-product's 24 as supply,
        /// which covers a sales order of 24 of it due later (it booked 0 and recommended buying 24).</summary>
        [Fact]
        public void NegativeLineOfAReleasedOrderSuppliesItsByProduct()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string key = myProducts.Planning.Key, product = "Q" + key, byProduct = "C2" + key;
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            AddReleasedOrderOfTwelve(company, product, new[] { "C1" + key, byProduct }, new double[] { 1, -2 });
            string scenario = "B" + key;
            AddSalesOrderAndScenario(myModule, byProduct, 24, scenario);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.ExecuteSQL("UPDATE WOR1 SET U_BXPRowTy = @t WHERE DocEntry IN (SELECT DocEntry FROM OWOR WHERE ItemCode = @p)", "@t", (int)BxPPSDataSet.VVBOMRowTypeEnum.Material, "@p", product);
                tx.ExecuteSQL("UPDATE OITM SET PrcrmntMtd = 'M', U_BXPPlaningSys = 'M' WHERE ItemCode = @p", "@p", product);
                tx.ExecuteSQL("UPDATE OITM SET PrcrmntMtd = 'B' WHERE ItemCode = @c", "@c", byProduct);
                tx.ExecuteSQL("UPDATE OMRP SET ItemsCodesTo = @p WHERE MRPScenarioCode = @s", "@p", product, "@s", scenario);
                tx.Commit();
            }

            Assert.True(app.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenario(scenario, null, new BxPPSMRPStatistics(app.DIApplication, false), null));
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
                Assert.Equal(0, Convert.ToInt32(tx.ExecuteScalar("SELECT COUNT(*) FROM [@BXPORDERRECOMMENDATION] WHERE ItemCode = @c", "@c", byProduct)));
        }

        /// <summary>A code that is no item, after a material account of it (which loads the run's caches): every lookup of it
        /// finds no item, not only the first, so its vendor calendar is an error each time.</summary>
        [Fact]
        public void CodeThatIsNoItemIsMissingOnEveryLookup()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string code = "N" + myProducts.Planning.Key;
            var mrp = app.ServiceManager.OpenBxPPSBSMRP();
            mrp.GetMaterialAccount(code, DateTime.Today, DateTime.Today.AddDays(30), false);
            Assert.Null(mrp.GetItemRow(code));
            Assert.Null(mrp.GetItemRow(code));
            Assert.Throws<Exception>(() => mrp.GetDefaultVendorHolidayCodeForItem(code));
        }

        /// <summary>The product and its material items, the product's BoM of them in the given quantities, and a released order of 12 of it due in 10 days.</summary>
        private static void AddReleasedOrderOfTwelve(SAPbobsCOM.Company company, string product, string[] materials, double[] quantities)
        {
            var tree = (SAPbobsCOM.ProductTrees)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
            tree.TreeCode = product;
            foreach (string item in new[] { product }.Concat(materials))
            {
                var master = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
                master.ItemCode = master.ItemName = item;
                Assert.Equal(0, master.Add());
                if (item == product) continue;
                tree.Items.ItemCode = item;
                tree.Items.Quantity = quantities[Array.IndexOf(materials, item)];
                tree.Items.Warehouse = "01";
                tree.Items.UserFields.Fields.Item("U_BXPRowType").Value = (int)BxPPSDataSet.VVBOMRowTypeEnum.Material;
                tree.Items.Add();
            }
            Assert.Equal(0, tree.Add());
            var released = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            released.ItemNo = product;
            released.PlannedQuantity = 12;
            released.DueDate = DateTime.Today.AddDays(10);
            released.Warehouse = "01";
            released.ProductionOrderStatus = SAPbobsCOM.BoProductionOrderStatusEnum.boposReleased;
            Assert.Equal(0, released.Add());
        }
    }
}
