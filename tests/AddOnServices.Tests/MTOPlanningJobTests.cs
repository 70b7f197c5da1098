using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALforADONET;
using BxLibCore;
using BxPPSBOImplementations;
using BxPPSDataSets;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "MTO planning" (menu BxMTOScn, go-to BXMTOPL): the top order picker (Frm_SOLPicker) as the client sends it.</summary>
    [Collection(ClientConsole.Collection)]
    public class MTOPlanningJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly ValmeTor.ValmeTor myApp = new ValmeTor.ValmeTor();
        private readonly ClientConsole myClient;
        private readonly ProductionOrderFixupJobTests myProducts;
        private readonly string myKey = "M" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public MTOPlanningJobTests(CompanyDatabase db, ClientConsole client)
        {
            myApp.BrokerConnect(db.Params);
            myClient = client;
            myProducts = new ProductionOrderFixupJobTests(db);
        }

        /// <summary>A made-to-order item (planned by MRP, or by its tree with planning "N") whose tree has a material and an assembly operation of one hour.</summary>
        internal static void AddMTOItem(ValmeTor.ValmeTor app, string itemCode, int operationID, string planning = "M")
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(app.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, TreeType, PrcrmntMtd, DfltWH, InvntryUom, PlanningSys, U_BXPMTOPlanning) VALUES (@i, @i, 'P', 'M', '01', 'pcs', @p, 'Y')", "@i", itemCode, "@p", planning);
                tx.ExecuteSQL("INSERT INTO OITT (Code, TreeType, Qauntity, ToWH) VALUES (@i, 'P', 1, '01')", "@i", itemCode);
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type, U_BXPRowType) VALUES (@i, 0, 0, 'FRAME', 1, '01', 4, @t)", "@i", itemCode, "@t", (int)BxPPSDataSet.VVBOMRowTypeEnum.RawMaterial);
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, InvntryUom, U_BXPItemRole) VALUES (@o, @o, 'h', @r)", "@o", "O" + itemCode, "@r", (int)BxPPSDataSet.VVItemRoleEnum.ManufacturingOperation);
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type, U_BXPRowType, U_BXPBxID) VALUES (@i, 1, 1, @o, 1, '01', 4, @t, @b)", "@i", itemCode, "@o", "O" + itemCode, "@t", (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation, "@b", operationID);
                tx.ExecuteSQL("INSERT INTO [@BXPMANUFACTURINGOPERATION] (Code, Name, U_BXPOperationCode, U_BXPTimeBase, U_BXPOperationTimeUoM) VALUES (@o, @o, @o, 1, 'h')", "@o", "O" + itemCode);
                tx.ExecuteSQL("INSERT INTO [@BXPPRODTREEOPER] (Code, Name, U_BXPOperationCode, U_BXPMPCod, U_BXPTimeBase, U_BXPJobTimeInSeconds) VALUES (@b, @b, @o, @i, 1, 3600)", "@i", itemCode, "@o", "O" + itemCode, "@b", operationID.ToString());
                tx.Commit();
            }
        }

        /// <summary>A sales order of C1000 (or the customer) with one line of the item (or the given one) in warehouse 01, due (header and line) on the date; its DocEntry.</summary>
        private int AddSalesOrder(DateTime due, double quantity, string itemCode = null, string customer = "C1000")
        {
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.Documents order = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = customer;
            order.DocDueDate = due;
            order.Lines.ItemCode = itemCode ?? myKey;
            order.Lines.Quantity = quantity;
            order.Lines.WarehouseCode = "01";
            order.Lines.ShipDate = due;
            Assert.Equal(0, order.Add());
            return int.Parse(company.GetNewObjectKey());
        }

        /// <summary>The key's MTO item (with the lead time) and another (the key and "B"), and the key as a customer; the other item's code.</summary>
        private string AddTwoMTOItemsOfCustomer(int leadTime)
        {
            AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000));
            AddMTOItem(myApp, myKey + "B", 1000000 + new Random().Next(100000000));
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO OCRD (CardCode, CardName) VALUES (@c, @c)", "@c", myKey);
                tx.ExecuteSQL("UPDATE OITM SET LeadTime = @l WHERE ItemCode = @i", "@i", myKey, "@l", leadTime);
                tx.Commit();
            }
            return myKey + "B";
        }

        /// <summary>The picker (BxMTOScn) refuses OK without a picked line; OK on the loaded line of the item plans it into recommendations and references of the new scenario and opens their report.</summary>
        [Fact]
        public void PickedSalesOrderLineIsPlannedIntoRecommendationsOfTheScenario()
        {
            AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000));
            int docEntry = AddSalesOrder(new DateTime(2031, 3, 1), 7);

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_SOLPicker());
            myClient.Send("set " + form + " MTOScnro " + myKey);
            Assert.Contains("[smt_Error]: " + L.NoRowsSelectedInTheGrid, myClient.Send("click " + form + " 1"));
            Assert.Null(myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey));
            myClient.Send("set " + form + " FLTItmCd " + myKey);
            myClient.Send("click " + form + " BTLoadSOs");
            myClient.Send("setcell " + form + " SOLGrid SelectedTrans 0 Y");
            string answer = myClient.Send("click " + form + " 1");
            string report = Regex.Match(answer, @"form opened: (F_\d+) \(type 65217\)").Groups[1].Value;
            Assert.Contains("BXMTOGRPB", myClient.Send("items " + report)); // the report knows its scenario
            myClient.Send("close " + report);

            Assert.True(myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).IsMTO);
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference = myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey).Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().Single();
            Assert.Equal(docEntry, reference.TopSalesOrderDocEntry);
            Assert.Equal(myKey, reference.ItemCode);
            Assert.Equal(myKey, reference.ItemName); // the item's name, as the problem report and the procurement orders show it
            Assert.Equal(7m, reference.Quantity);
            Assert.Equal(new DateTime(2031, 3, 1), reference.TopOrderLineDueDate);
            Assert.False(reference.IsNull("ScheduledDate"));
        }

        /// <summary>Two picked sales order lines of one item (2 due 1 March, 3 due 10 March) each get a recommendation due on the line's date.</summary>
        [Fact]
        public void PickedLinesOfOneItemAreEachRecommended()
        {
            AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000));
            AddSalesOrder(new DateTime(2031, 3, 1), 2);
            AddSalesOrder(new DateTime(2031, 3, 10), 3);
            myClient.Send("close " + PlanPickedLines(2));

            int scenario = myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).AbsoluteEntrySBO;
            Assert.Equal(new[] { "2 20310301", "3 20310310" }, myApp.BusinessTransactions.OrderRecommendations_QueryByScenario(myApp.DBConnectionParams, scenario, true)
                .Cast<BxPPSDataSet.OrderRecommendationRow>().Select(r => r.QuantitySBO.ToString("0") + " " + r.DueDateSBO.ToString("yyyyMMdd")).OrderBy(r => r));
        }

        /// <summary>
        /// Ten picked sales orders of one item (1 to 10 pieces) due the same minute each get a recommendation of their own quantity, referenced to
        /// their own order (ten, as the plan orders the entries of one minute by their numbers as text: the first recommendation, whatever its
        /// number, then sorts after two of the orders).
        /// </summary>
        [Fact]
        public void PickedLinesOfOneItemDueTheSameMinuteAreEachRecommended()
        {
            AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000));
            List<string> expected = Enumerable.Range(1, 10).Select(q => q + " " + AddSalesOrder(new DateTime(2031, 3, 1), q)).ToList();
            myClient.Send("close " + PlanPickedLines(10));

            int scenario = myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).AbsoluteEntrySBO;
            Dictionary<int, decimal> quantities = myApp.BusinessTransactions.OrderRecommendations_QueryByScenario(myApp.DBConnectionParams, scenario, true)
                .Cast<BxPPSDataSet.OrderRecommendationRow>().ToDictionary(r => r.DocEntrySBO, r => r.QuantitySBO);
            Assert.Equal(expected.OrderBy(r => r), myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey)
                .Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().Select(r => quantities[r.RecommendationDocEntry].ToString("0") + " " + r.TopSalesOrderDocEntry).OrderBy(r => r));
        }

        /// <summary>Planned again under its used name with another order, the scenario's references name only that run's recommendation and order.</summary>
        [Fact]
        public void ScenarioPlannedAgainUnderItsNameReferencesOnlyTheNewRun()
        {
            AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000));
            AddSalesOrder(new DateTime(2031, 3, 10), 2);
            AddSalesOrder(new DateTime(2031, 3, 11), 3);
            myClient.Send("close " + PlanPickedLines(2));
            int third = AddSalesOrder(new DateTime(2031, 3, 1), 8); // due first, so the first line loaded
            myClient.Send("close " + PlanPickedLines(1));

            int scenario = myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).AbsoluteEntrySBO;
            int recommendation = myApp.BusinessTransactions.OrderRecommendations_QueryByScenario(myApp.DBConnectionParams, scenario, true).Cast<BxPPSDataSet.OrderRecommendationRow>().Single().DocEntrySBO;
            Assert.Equal(new[] { recommendation + " " + third }, myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey)
                .Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().Select(r => r.RecommendationDocEntry + " " + r.TopSalesOrderDocEntry));
        }

        /// <summary>
        /// On the group form of the scenario's report (65217, "Group recommendations"), a ticked line of the primary's item joins it and one of
        /// another item is refused; Group groups the item's two recommendations (4 and 2) into the primary (of the later line), due, begun and released
        /// as the earlier one's ("Show group members" lists the member), and Ungroup gives them back their own, each due, begun and released on its own line's dates as planned.
        /// </summary>
        [Fact]
        public void RecommendationsOfOneItemTickedOnTheGroupFormAreGroupedAndUngrouped()
        {
            string other = AddTwoMTOItemsOfCustomer(2);
            AddSalesOrder(new DateTime(2031, 3, 1), 4, null, myKey);
            AddSalesOrder(new DateTime(2031, 3, 10), 2, null, myKey);
            AddSalesOrder(new DateTime(2031, 3, 5), 3, other, myKey);
            string report = PlanPickedLines(3, "FLTCustCod");
            string form = Regex.Match(myClient.Send("click " + report + " BXMTOGRPB"), @"form opened: (\S+) \(type BXMTOGRP\)").Groups[1].Value;
            int scenario = myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).AbsoluteEntrySBO;
            Func<string> state = () => // each line's quantity and its recommendation's
            {
                Dictionary<int, decimal> quantities = myApp.BusinessTransactions.OrderRecommendations_QueryByScenario(myApp.DBConnectionParams, scenario, false)
                    .Cast<BxPPSDataSet.OrderRecommendationRow>().ToDictionary(r => r.DocEntrySBO, r => r.QuantitySBO);
                List<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow> references = myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey).Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().ToList();
                return string.Join(", ", references.Select(r => (r.ItemCode == other ? "other " : "") + r.Quantity.ToString("0") + "/" + quantities[r.RecommendationDocEntry].ToString("0")).OrderBy(r => r))
                    + ", grouped " + references.Count(r => r.IsGrouped);
            };
            Func<string> dates = () => string.Join(", ", myApp.BusinessTransactions.OrderRecommendations_QueryByScenario(myApp.DBConnectionParams, scenario, false).Cast<BxPPSDataSet.OrderRecommendationRow>()
                .Where(r => r.ItemCodeSBO == myKey).OrderBy(r => r.DueDateSBO).Select(r => r.QuantitySBO.ToString("0") + " due " + r.DueDateSBO.ToString("MMdd") + " begins " + r.BeginDate.ToString("MMdd") + " released " + r.ReleasDateSBO.ToString("MMdd")));
            Func<int> listed = () => Regex.Matches(myClient.Send("rows " + form + " GrdGroup"), @"^\d+ \|", RegexOptions.Multiline).Count; // the grid's rows
            Assert.Equal("4 due 0301 begins 0301 released 0227, 2 due 0310 begins 0310 released 0306", dates()); // planned with the item's lead time of two work days

            myClient.Send("setcell " + form + " GrdGroup IsSelectedTrans 1 Y"); // the primary: the item's later line
            Assert.Contains("[smt_Error]: " + L.TheItemOfTheSelectedRowIsDifferentFromTheItemOfThePrimaryOrderRecommendationFormat(other, 2, myKey),
                myClient.Send("setcell " + form + " GrdGroup IsSelectedTrans 2 Y"));
            myClient.Send("setcell " + form + " GrdGroup IsSelectedTrans 0 Y");
            Assert.Matches(@"TotSel .* = '2'[\s\S]*TotQty .* = '6'", myClient.Send("items " + form)); // the row joins the primary's count and quantity
            myClient.Send("click " + form + " BtGrp");
            Assert.Equal("2/6, 4/6, other 3/3, grouped 1", state());
            Assert.Equal("6 due 0301 begins 0301 released 0227", dates()); // the later primary takes the dates of the earliest line's recommendation
            myClient.Send("click " + form + " ShwGrMem"); // ticked, the grid lists the group's member too; unticked, hides it again
            Assert.Equal(3, listed());
            myClient.Send("click " + form + " ShwGrMem");
            Assert.Equal(2, listed());
            myClient.Send("setcell " + form + " GrdGroup IsSelectedTrans 0 Y");
            myClient.Send("click " + form + " BtUnGrp");
            Assert.Equal("2/2, 4/4, other 3/3, grouped 0", state());
            Assert.Equal("4 due 0301 begins 0301 released 0227, 2 due 0310 begins 0310 released 0306", dates()); // each due, begun and released on its line's dates as planned
            Assert.Equal(3, listed()); // the ungrouped line is listed again
            myClient.Send("close " + form);
            myClient.Send("close " + report);
        }

        /// <summary>Recommendations of a product whose operation (30 min a piece) fits a work center's shift begin at different times of the day; grouped on the
        /// group form and ungrouped again, each begins at its own planned time again.</summary>
        [Fact]
        public void RecommendationsUngroupedOnTheGroupFormBeginAtTheirPlannedTimes()
        {
            string product = myProducts.AddProductWithRouting(myProducts.Planning.AddWorkCenterWithShifts(), myApp.ServiceManager.GetNextSequence());
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("UPDATE OITM SET PrcrmntMtd = 'M', PlanningSys = 'M', DfltWH = '01', U_BXPMTOPlanning = 'Y' WHERE ItemCode = @p", "@p", product);
                tx.Commit();
            }
            AddSalesOrder(DateTime.Today.AddDays(20), 4, product);
            AddSalesOrder(DateTime.Today.AddDays(30), 2, product);
            string report = PlanPickedLines(2, "FLTItmCd", product);
            string form = Regex.Match(myClient.Send("click " + report + " BXMTOGRPB"), @"form opened: (\S+) \(type BXMTOGRP\)").Groups[1].Value;
            int scenario = myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).AbsoluteEntrySBO;
            Func<string> begins = () => string.Join(", ", myApp.BusinessTransactions.OrderRecommendations_QueryByScenario(myApp.DBConnectionParams, scenario, false).Cast<BxPPSDataSet.OrderRecommendationRow>()
                .OrderBy(r => r.DueDateSBO).Select(r => r.QuantitySBO.ToString("0") + " due " + r.DueDateSBO.ToString("MMdd") + " begins " + r.BeginDate.ToString("MMdd") + " " + r.BeginTime));
            string planned = begins();
            Assert.Contains("4 due " + DateTime.Today.AddDays(20).ToString("MMdd") + " begins " + DateTime.Today.AddDays(19).ToString("MMdd") + " 20:00", planned); // 2 hours before the shift's end

            myClient.Send("setcell " + form + " GrdGroup IsSelectedTrans 1 Y"); // the later line is the primary
            myClient.Send("setcell " + form + " GrdGroup IsSelectedTrans 0 Y");
            myClient.Send("click " + form + " BtGrp");
            myClient.Send("setcell " + form + " GrdGroup IsSelectedTrans 0 Y");
            myClient.Send("click " + form + " BtUnGrp");
            Assert.Equal(planned, begins());
            myClient.Send("close " + form);
            myClient.Send("close " + report);
        }

        /// <summary>Two lines of an item due the same date, at 14:00 (the primary, ticked first) and 08:00 (U_BXPDelTm): the group is
        /// due and begins at the earlier time; after Ungroup each recommendation is due at its own line's time again.</summary>
        [Fact]
        public void RecommendationsGroupedOnTheGroupFormAreDueAtTheirLinesTimes()
        {
            AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000));
            int late = AddSalesOrder(new DateTime(2031, 5, 18), 4), early = AddSalesOrder(new DateTime(2031, 5, 18), 3);
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("UPDATE RDR1 SET U_BXPDelTm = CASE DocEntry WHEN @l THEN 1400 ELSE 800 END WHERE DocEntry IN (@l, @e)", "@l", late, "@e", early);
                tx.Commit();
            }
            string report = PlanPickedLines(2);
            string form = Regex.Match(myClient.Send("click " + report + " BXMTOGRPB"), @"form opened: (\S+) \(type BXMTOGRP\)").Groups[1].Value;
            int scenario = myApp.BusinessTransactions.MRPScenario_GetByScenarioCode(myApp.DBConnectionParams, myKey).AbsoluteEntrySBO;
            Func<string> due = () => string.Join(", ", myApp.BusinessTransactions.OrderRecommendations_QueryByScenario(myApp.DBConnectionParams, scenario, false).Cast<BxPPSDataSet.OrderRecommendationRow>()
                .OrderBy(r => r.QuantitySBO).Select(r => r.QuantitySBO.ToString("0") + " due " + r.DueDateSBO.ToString("MMdd") + " " + r.DueTime + " begins " + r.BeginDate.ToString("MMdd") + " " + r.BeginTime));
            string planned = due();
            Assert.Equal("3 due 0518 08:00 begins 0518 08:00, 4 due 0518 14:00 begins 0518 14:00", planned);
            Assert.Contains("| 20310518 | 0800 | 20310518 |", myClient.Send("rows " + form + " GrdGroup")); // the scheduled time reads as a time, as the begin time
            myClient.Send("setcell " + form + " GrdGroup IsSelectedTrans 1 Y"); // the primary: the 14:00 line, listed after the 08:00 one
            myClient.Send("setcell " + form + " GrdGroup IsSelectedTrans 0 Y");
            myClient.Send("click " + form + " BtGrp");
            Assert.Equal("7 due 0518 08:00 begins 0518 08:00", due()); // as the 08:00 line's recommendation
            myClient.Send("setcell " + form + " GrdGroup IsSelectedTrans 0 Y");
            myClient.Send("click " + form + " BtUnGrp");
            Assert.Equal(planned, due());
            myClient.Send("close " + form);
            myClient.Send("close " + report);
        }

        /// <summary>Auto group (Group days 7) over three recommendations of one item and two of another groups each item's into one and says it made two groups.</summary>
        [Fact]
        public void AutoGroupOnTheGroupFormCountsTheGroupsItMade()
        {
            string other = AddTwoMTOItemsOfCustomer(0);
            foreach (int day in new[] { 1, 3, 5 })
                AddSalesOrder(new DateTime(2031, 3, day), day, null, myKey);
            foreach (int day in new[] { 2, 4 })
                AddSalesOrder(new DateTime(2031, 3, day), day, other, myKey);
            string report = PlanPickedLines(5, "FLTCustCod");
            string form = Regex.Match(myClient.Send("click " + report + " BXMTOGRPB"), @"form opened: (\S+) \(type BXMTOGRP\)").Groups[1].Value;
            myClient.Send("set " + form + " GrpDays 7");
            Assert.Contains(L.GroupsHaveBeenCreatedFormat(2), myClient.Send("click " + form + " BtAutoGr"));
            Assert.Equal(2, Regex.Matches(myClient.Send("rows " + form + " GrdGroup"), @"^\d+ \|", RegexOptions.Multiline).Count);
            myClient.Send("close " + form);
            myClient.Send("close " + report);
        }

        /// <summary>Picks the first lines loaded on the picker (BxMTOScn) by its filter (the item's, unless another is given) for the value (the key, unless given)
        /// and plans them (OK) into the scenario named as the key; the report it opens.</summary>
        private string PlanPickedLines(int lines, string filter = "FLTItmCd", string value = null)
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_SOLPicker());
            myClient.Send("set " + form + " MTOScnro " + myKey);
            myClient.Send("set " + form + " " + filter + " " + (value ?? myKey));
            myClient.Send("click " + form + " BTLoadSOs");
            for (int row = 0; row < lines; row++)
                myClient.Send("setcell " + form + " SOLGrid SelectedTrans " + row + " Y");
            return Regex.Match(myClient.Send("click " + form + " 1"), @"form opened: (F_\d+) \(type 65217\)").Groups[1].Value;
        }

        /// <summary>The picker's line shows its due time (its delivery time, none without one), its status and its item's unit, procurement method (make), planning system (MRP) and lead time.</summary>
        [Fact]
        public void PickerLineShowsItsItemsPlanning()
        {
            AddMTOItem(myApp, myKey, 1000000 + new Random().Next(100000000));
            SAPbobsCOM.Documents order = (SAPbobsCOM.Documents)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = "C1000";
            order.DocDueDate = new DateTime(2031, 3, 1);
            order.Lines.ItemCode = myKey;
            order.Lines.Quantity = 2;
            Assert.Equal(0, order.Add());
            int timed = AddSalesOrder(new DateTime(2031, 3, 1), 3);
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("UPDATE RDR1 SET U_BXPDelTm = 1630 WHERE DocEntry = @e", "@e", timed);
                tx.ExecuteSQL("UPDATE OITM SET LeadTime = 6 WHERE ItemCode = @i", "@i", myKey);
                tx.Commit();
            }

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_SOLPicker());
            myClient.Send("set " + form + " FLTItmCd " + myKey);
            myClient.Send("click " + form + " BTLoadSOs");
            string rows = myClient.Send("rows " + form + " SOLGrid");
            myClient.Send("close " + form);
            Assert.Contains("| 20310301 | 0 | O | pcs |", rows); // row delivery date, credit memo amount, status, unit
            Assert.Contains("| 1 | 1 | 6 |", rows); // make, MRP, lead time
            Assert.Contains("| 3 | 20310301 | 1630 | C1000 |", rows); // the line's delivery time as its due time
            Assert.Contains("| 2 | 20310301 |  | C1000 |", rows); // none for a line without one
        }

        /// <summary>
        /// With MTO from production the picker lists a production order's component lines; the picked component line is bought for that
        /// line: its reference names the production order and line as its top order, and the order's procurement orders (BXMTOPR) list it.
        /// </summary>
        [Fact]
        public void PickedProductionOrderLineIsBoughtForIt()
        {
            string material = "L" + myKey;
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, TreeType, PrcrmntMtd, DfltWH, InvntryUom) VALUES (@i, @i, 'P', 'M', '01', 'pcs')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO OITT (Code, TreeType, Qauntity, ToWH) VALUES (@i, 'P', 1, '01')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, PrcrmntMtd, DfltWH, InvntryUom, PlanningSys, U_BXPMTOPlanning) VALUES (@m, @m, 'B', '01', 'pcs', 'M', 'Y')", "@m", material);
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type, U_BXPRowType) VALUES (@i, 0, 0, @m, 4, '01', 4, @t)", "@i", myKey, "@m", material, "@t", (int)BxPPSDataSet.VVBOMRowTypeEnum.RawMaterial);
                tx.Commit();
            }
            SAPbobsCOM.ProductionOrders order = (SAPbobsCOM.ProductionOrders)myApp.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            order.ItemNo = myKey;
            order.PlannedQuantity = 3;
            order.DueDate = new DateTime(2031, 3, 1);
            Assert.Equal(0, order.Add());
            int docEntry = int.Parse(myApp.DICompany._DICompany.GetNewObjectKey());

            bool fromProduction = myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOFromProduction);
            myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOFromProduction = true);
            string rows, procurement;
            try
            {
                string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_SOLPicker());
                myClient.Send("set " + form + " MTOScnro " + myKey);
                myClient.Send("set " + form + " FLTItmCd " + material);
                myClient.Send("click " + form + " BTLoadSOs");
                rows = myClient.Send("rows " + form + " SOLGrid");
                myClient.Send("setcell " + form + " SOLGrid SelectedTrans 0 Y");
                myClient.Send("close " + Regex.Match(myClient.Send("click " + form + " 1"), @"form opened: (F_\d+) \(type 65217\)").Groups[1].Value);
                string orders = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ProcurementOrders(BxPPSDataSet.VVOrderTypeEnum.ProductionOrder, docEntry, order.DocumentNumber, 0, 1));
                procurement = myClient.Send("rows " + orders + " ORCMGrid");
                myClient.Send("close " + orders);
            }
            finally { myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOFromProduction = fromProduction); }

            Assert.Contains("| " + material + " | " + material + " | 12 |", rows); // the component line: 4 per product, 3 products
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow bought = myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey).Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().Single();
            Assert.Equal(material, bought.ItemCode);
            Assert.Equal(12m, bought.Quantity);
            Assert.Equal(docEntry, bought.TopProductionOrderDocEntry);
            Assert.Equal(0, bought.TopOrderDocLine);
            Assert.Contains("| " + material + " |", procurement);
        }

        /// <summary>
        /// A material of the item's tree planned MTO too is bought for the picked line: its reference names the top sales order line and the
        /// item's recommendation as its parent, and the line's procurement orders (go-to BXMTOPR) list it.
        /// </summary>
        [Fact]
        public void MaterialOfThePickedLineIsBoughtForItsSalesOrderLine()
        {
            string material = "L" + myKey;
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, TreeType, PrcrmntMtd, DfltWH, InvntryUom, PlanningSys, U_BXPMTOPlanning) VALUES (@i, @i, 'P', 'M', '01', 'pcs', 'M', 'Y')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO OITT (Code, TreeType, Qauntity, ToWH) VALUES (@i, 'P', 1, '01')", "@i", myKey);
                tx.ExecuteSQL("INSERT INTO OITM (ItemCode, ItemName, PrcrmntMtd, DfltWH, InvntryUom, PlanningSys, U_BXPMTOPlanning) VALUES (@m, @m, 'B', '01', 'pcs', 'M', 'Y')", "@m", material);
                tx.ExecuteSQL("INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type, U_BXPRowType) VALUES (@i, 0, 0, @m, 4, '01', 4, @t)", "@i", myKey, "@m", material, "@t", (int)BxPPSDataSet.VVBOMRowTypeEnum.RawMaterial);
                tx.Commit();
            }
            SAPbobsCOM.Company company = myApp.DICompany._DICompany;
            SAPbobsCOM.Documents order = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = "C1000";
            order.DocDueDate = new DateTime(2031, 3, 1);
            order.Lines.ItemCode = myKey;
            order.Lines.Quantity = 3;
            order.Lines.WarehouseCode = "01";
            order.Lines.ShipDate = new DateTime(2031, 3, 1);
            Assert.Equal(0, order.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());

            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_SOLPicker());
            myClient.Send("set " + form + " MTOScnro " + myKey);
            myClient.Send("set " + form + " FLTItmCd " + myKey);
            myClient.Send("click " + form + " BTLoadSOs");
            myClient.Send("setcell " + form + " SOLGrid SelectedTrans 0 Y");
            myClient.Send("close " + Regex.Match(myClient.Send("click " + form + " 1"), @"form opened: (F_\d+) \(type 65217\)").Groups[1].Value);

            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow[] references = myApp.BusinessTransactions.SOLReferences_QueryByMRPScenario(myApp.DBConnectionParams, myKey).Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().ToArray();
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow bought = references.Single(r => r.ItemCode == material);
            Assert.Equal(12m, bought.Quantity);
            Assert.Equal(docEntry, bought.TopSalesOrderDocEntry);
            Assert.Equal(references.Single(r => r.ItemCode == myKey).RecommendationDocEntry, bought.ParentProdOrderRecom);
            string procurement = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ProcurementOrders(BxPPSDataSet.VVOrderTypeEnum.ot_SalesOrder, docEntry, order.DocNum, 0, 1));
            string rows = myClient.Send("rows " + procurement + " ORCMGrid");
            myClient.Send("close " + procurement);
            Assert.Contains("| " + material + " |", rows);
        }
    }
}
