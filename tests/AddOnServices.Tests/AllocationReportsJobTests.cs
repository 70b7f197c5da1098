using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using ValmeTor.BusinessServiceFramework.MRP;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Allocation and report forms driven through the client stand-in: work center allocations (BXPPSREAL), job
    /// requirements (BXPPSJBRQ), capacity usage (BXPPSRECW), delay prognosis (BXPPSOPDPR), missing parts (BXPPSOPRO), unavailability (BXPPSWCUA),
    /// operation details (BXPPSPO2), the missing capacity of an order that cannot be allocated (BXPPSMCP) and the job scheduling control panel (BXPRESREP).
    /// </summary>
    [Collection(ClientConsole.Collection)]
    public class AllocationReportsJobTests : IClassFixture<ReportAddOn>
    {
        private readonly ReportAddOn my;
        private readonly ClientConsole myClient;
        private readonly AllocationJobTests myPlanning;

        public AllocationReportsJobTests(ReportAddOn db, ClientConsole client)
        {
            my = db;
            myClient = client;
            myPlanning = new AllocationJobTests(db);
        }

        private string Key { get { return myPlanning.Key; } }

        /// <summary>A released order of BIKE with one hour (by default) on a new work center, allocated as the order form has it allocated.</summary>
        private string AllocatedWorkCenter(out int docEntry, out BxPPSMRPStatistics statistics, decimal quantity = 2m)
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts();
            int order = docEntry = myPlanning.AddReleasedOrderWithOperation(workCenter, quantity: quantity);
            statistics = myClient.Run(() =>
            {
                var stats = new BxPPSMRPStatistics(myClient.AddOn.DIApplication, false);
                myClient.AddOn.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(order, myClient.AddOn, false, ref stats);
                return stats;
            });
            return workCenter;
        }

        /// <summary>The values of a column in the client's "rows" answer.</summary>
        private static List<string> Column(string rows, string column)
        {
            string[] lines = rows.Split('\n').Select(l => l.Trim()).Where(l => l.Contains(" | ")).ToArray();
            int index = Array.FindIndex(lines[0].Split('|').Select(c => c.Trim()).ToArray(), c => c.StartsWith(column));
            return lines.Skip(1).Select(l => l.Split('|')[index].Trim()).ToList();
        }

        [Fact]
        public void WorkCenterAllocationsListTheOperationsRequirementAllocations()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            string workCenter = AllocatedWorkCenter(out docEntry, out statistics);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ResourceAllocationView());
            myClient.Send("set " + form + " WorkCenterCode " + workCenter);
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " BTRfrs"));
            string rows = myClient.Send("rows " + form + " WCAGrd");
            // the feature's link arrow opens the features form (it ended in 'Object reference not set': no row header column to select the feature by)
            string link = myClient.Send("link " + form + " WCAGrd FeatureTrans 0");
            myClient.Send("close " + Regex.Match(link, @"form opened: (\S+)").Groups[1].Value);
            myClient.Send("close " + form);
            Assert.DoesNotContain("smt_Error", link);
            Assert.Contains("form opened: BXPPSResFT", link);
            Assert.NotEmpty(Column(rows, "AlTyp"));
            Assert.All(Column(rows, "AlTyp"), t => Assert.Equal("Resource requirements", t));
            Assert.All(Column(rows, "Code"), c => Assert.NotEqual("", c));
            Assert.All(Column(rows, "ProductionOrderOperationID"), o => Assert.Equal("O" + Key, o));
            // the names beside the codes: the work center's, the requirement's feature, the operation and the order's product
            Assert.All(Column(rows, "WorkCenterNameTrans"), n => Assert.Equal("W" + Key, n));
            Assert.All(Column(rows, "FeatureNameTrans"), n => Assert.Equal("F" + Key, n));
            Assert.All(Column(rows, "OperationCodeTrans"), c => Assert.Equal("OP-" + Key, c));
            Assert.All(Column(rows, "MainProductCodeTrans"), p => Assert.Equal("BIKE", p));
        }

        /// <summary>The time diagram of the work center from the data source option (BXPPSOR released, BXPPSOP released and planned): the tips of the bars of its row
        /// as the chart shows them (bar keys count from 1) and, last, the work center's usage; the OK's answer.</summary>
        private List<string> TimeDiagramTips(string workCenter, string option, out string answer)
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WorkCenterTimeDiagramParameters());
            myClient.Send("click " + form + " " + option);
            myClient.Send("set " + form + " BxWCFK " + workCenter);
            answer = myClient.Send("click " + form + " 1");
            string chart = Regex.Match(answer, @"form opened: (\S+)").Groups[1].Value;
            List<string> tips = myClient.Run(() =>
            {
                var gantt = (EXGANTTLib.Gantt)((SAPbouiCOM.ActiveX)myClient.AddOn.SBOApplication.Forms.Item(chart).Items.Item("WCCV1").Specific).Object;
                int item = gantt.Items.get_ItemByIndex(0);
                var found = new List<string>();
                try { for (int key = 1; ; key++) found.Add(Convert.ToString(gantt.Items.get_ItemBar(item, key, EXGANTTLib.ItemBarPropertyEnum.exBarToolTip))); }
                catch (Exception) { }
                found.Add(Convert.ToString(gantt.Items.get_CellCaption(item, 1))); // the work center's usage
                return found;
            });
            myClient.Send("close " + chart);
            if (myClient.Send("forms").Contains(form + " "))
                myClient.Send("close " + form);
            return tips;
        }

        [Fact]
        public void WorkCenterTimeDiagramShowsTheAllocatedOrder()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            string workCenter = AllocatedWorkCenter(out docEntry, out statistics);
            int docNum = my.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(my.Params, docEntry).DocumentNumberSBO;
            string answer;
            List<string> tips = TimeDiagramTips(workCenter, "BXPPSOR", out answer);
            Assert.DoesNotContain("smt_Error", answer);
            Assert.Contains(tips, t => t.Contains(": " + docNum + ", BIKE, "));
            // one hour of some 90 days of 16 hours: the free pieces the allocator split off are not counted as taken
            Assert.Equal("0%", tips.Last());
        }

        /// <summary>"Released and planned" on the time diagram shows the bar of a planned order the add-on allocated.</summary>
        [Fact]
        public void WorkCenterTimeDiagramOfReleasedAndPlannedOrdersShowsThePlannedOrder()
        {
            int docEntry;
            string workCenter = PlannedOrderWorkCenter(out docEntry);
            int docNum = my.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(my.Params, docEntry).DocumentNumberSBO;
            string answer;
            Assert.Contains(TimeDiagramTips(workCenter, "BXPPSOP", out answer), t => t.Contains(": " + docNum + ", BIKE, "));
        }

        /// <summary>Job scheduling control panel (BXPRESREP): it shows the allocated work center and closes without error (it answered "Index was out of range").</summary>
        [Fact]
        public void JobSchedulingControlPanelShowsTheWorkCenterAndCloses()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            string workCenter = AllocatedWorkCenter(out docEntry, out statistics);
            BxLib.TxUserControlForm<GalnoVik.GalnoVikContainer> panel = null;
            string form = myClient.Open(() => panel = new BxLib.TxUserControlForm<GalnoVik.GalnoVikContainer>(myClient.AddOn, BxLib.BxFormBorderStyle.None, "BXPJSCP", L.JobSchedulingControlPanel, 640, 500, null));
            Assert.True(myClient.Run(() => panel.Control.Data.WorkCenterRecords.ContainsKey(workCenter)));
            string answer = myClient.Send("close " + form);
            Assert.DoesNotContain("smt_Error", answer);
            Assert.True(myClient.Run(() => panel.Control.IsDisposed));
        }

        /// <summary>Job scheduling control panel (BXPRESREP): the allocated order's operation bar names its product (the bar's text, colour, tool tip and item link read it).</summary>
        [Fact]
        public void JobSchedulingControlPanelNamesTheOperationsProduct()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            AllocatedWorkCenter(out docEntry, out statistics);
            BxLib.TxUserControlForm<GalnoVik.GalnoVikContainer> panel = null;
            string form = myClient.Open(() => panel = new BxLib.TxUserControlForm<GalnoVik.GalnoVikContainer>(myClient.AddOn, BxLib.BxFormBorderStyle.None, "BXPJSCP", L.JobSchedulingControlPanel, 640, 500, null));
            string product = myClient.Run(() => panel.Control.Data.Operations.Values.Where(o => o.ProductionOrderDocEntry == docEntry).Select(o => o.ProductCode + " (" + o.ProductName + ")").FirstOrDefault());
            myClient.Send("close " + form);
            Assert.Equal("BIKE (City bike)", product);
        }

        /// <summary>Job scheduling control panel (BXPRESREP): an operation split over several allocations is one operation of all their pieces, from the first one's begin to the last one's end (it showed the first allocation's pieces and times).</summary>
        [Fact]
        public void JobSchedulingControlPanelShowsTheWholeOfASplitOperation()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            string workCenter = AllocatedWorkCenter(out docEntry, out statistics, 40m); // 20 hours on shifts of 16
            List<BxPPSDataSet.ResourceAllocationRow> parts = my.App.BLLModulesManager.GetBLLModule().ResourceAllocationsGetByProdOrderDocEntries(my.Params, new[] { docEntry })
                .Cast<BxPPSDataSet.ResourceAllocationRow>().Where(a => a.WorkCenterCode == workCenter).ToList();
            BxLib.TxUserControlForm<GalnoVik.GalnoVikContainer> panel = null;
            string form = myClient.Open(() => panel = new BxLib.TxUserControlForm<GalnoVik.GalnoVikContainer>(myClient.AddOn, BxLib.BxFormBorderStyle.None, "BXPJSCP", L.JobSchedulingControlPanel, 640, 500, null));
            GalnoVik.GalnoVikOperationRecord operation = myClient.Run(() => panel.Control.Data.Operations["O" + Key]);
            myClient.Send("close " + form);
            Assert.True(parts.Count > 1);
            Assert.Equal(40m, operation.PlannedQty);
            Assert.Equal(parts.Min(a => BxCoreUtility.JoinDateTimeComposite(a.DateFrom, a.TimeFrom)), operation.AllocationFrom);
            Assert.Equal(parts.Max(a => BxCoreUtility.JoinDateTimeComposite(a.DateTo, a.TimeTo)), operation.AllocationTo);
        }

        /// <summary>Job scheduling control panel (BXPRESREP): OK in its parameters with the MRP recommendations takes the start date chosen there into the panel's parameters (it was dropped).</summary>
        [Fact]
        public void JobSchedulingControlPanelTakesTheChosenStartDateOfTheRecommendations()
        {
            string scenario = "S" + Key;
            MRPRunJobTests.AddSalesOrderAndScenario(my.App.BLLModulesManager.GetBLLModule(), my.NewItem("P" + Key, 0), 1, scenario);
            bool advanced = myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation);
            myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation = true);
            BxLib.TxUserControlForm<GalnoVik.GalnoVikContainer> panel = null;
            string form = myClient.Open(() => panel = new BxLib.TxUserControlForm<GalnoVik.GalnoVikContainer>(myClient.AddOn, BxLib.BxFormBorderStyle.None, "BXPJSCP", L.JobSchedulingControlPanel, 640, 500, null));
            DateTime start = DateTime.Today.AddDays(3), taken;
            try
            {
                taken = myClient.Run(() =>
                {
                    using (GalnoVik.GalnoVikParametersForm parameters = new GalnoVik.GalnoVikParametersForm())
                    {
                        parameters.InitilizeForm(myClient.AddOn, panel.Control);
                        parameters.Show();
                        ((System.Windows.Forms.RadioButton)parameters.Controls["RadRecommendations"]).Checked = true;
                        System.Windows.Forms.CheckedListBox scenarios = (System.Windows.Forms.CheckedListBox)parameters.Controls["LstMRPScenario"];
                        for (int i = 0; i < scenarios.Items.Count; i++)
                            scenarios.SetItemChecked(i, scenarios.Items[i].ToString().StartsWith(scenario + " "));
                        ((System.Windows.Forms.DateTimePicker)parameters.Controls["DatStartDate"]).Value = start;
                        ((System.Windows.Forms.Button)parameters.Controls["BtnOk"]).PerformClick();
                    }
                    return panel.Control.Data.StartDate;
                });
            }
            finally
            {
                myClient.Send("close " + form);
                myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.MTOAdvRecommendation = advanced);
            }
            Assert.Equal(start, taken);
        }

        /// <summary>The operations sequence diagram (BXPPSPSQDG) opened with the order's allocation statistics, as the planned order's form opens it, tells the order's DocEntry (it told 0).</summary>
        [Fact]
        public void SequenceDiagramOfAllocationStatisticsTellsTheOrdersDocEntry()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            AllocatedWorkCenter(out docEntry, out statistics);
            ValmeTor.BxPPSForms.Frm_SequenceDiagram diagram = null;
            string form = myClient.Open(() => diagram = myClient.AddOn.ServiceManager.UIFactory.NewFrm_SequenceDiagram(docEntry, statistics));
            int shown = myClient.Run(() => diagram.DocEntry);
            myClient.Send("close " + form);
            Assert.Equal(docEntry, shown);
        }

        /// <summary>Each day's allocated and capacity hours (the tips) on the usage chart of the work center from the data source option (BXPPSOR released, BXPPSOP released and planned).</summary>
        private decimal[][] UsageChartDays(string workCenter, string option)
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WorkCenterUsageChartParameters());
            myClient.Send("click " + form + " " + option);
            myClient.Send("set " + form + " BxWCFK " + workCenter);
            string chart = Regex.Match(myClient.Send("click " + form + " 1"), @"form opened: (\S+)").Groups[1].Value;
            string page = myClient.Run(() => ((SHDocVw.WebBrowser)((SAPbouiCOM.ActiveX)myClient.AddOn.SBOApplication.Forms.Item(chart).Items.Item("BxCHWCU").Specific).Object).Document.body);
            myClient.Send("close " + chart);
            myClient.Send("close " + form);
            return Regex.Matches(page, @"<title>\d+: ([\d.]+) / ([\d.]+) ").Cast<Match>().Where((m, i) => i % 2 == 0)
                .Select(m => new[] { decimal.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), decimal.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture) }).ToArray();
        }

        [Fact]
        public void UsageChartOfReleasedAndPlannedOrdersCountsTheAllocatedHour()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            string workCenter = AllocatedWorkCenter(out docEntry, out statistics);
            // the simulation of the planned orders leaves the work center's segments
            decimal[][] days = UsageChartDays(workCenter, "BXPPSOP");
            Assert.Equal(1m, days.Sum(d => d[0]));
            Assert.Equal(16m, days[0][1]);
        }

        /// <summary>A planned order of BIKE with one hour on a new work center, allocated as the order form has it allocated (its state Normal).</summary>
        private string PlannedOrderWorkCenter(out int docEntry)
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts();
            int order = docEntry = myPlanning.AddReleasedOrderWithOperation(workCenter, status: SAPbobsCOM.BoProductionOrderStatusEnum.boposPlanned);
            myClient.Run(() =>
            {
                var stats = new BxPPSMRPStatistics(myClient.AddOn.DIApplication, false);
                myClient.AddOn.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(order, myClient.AddOn, false, ref stats);
                return stats;
            });
            return workCenter;
        }

        /// <summary>A planned order the add-on allocated: "Released and planned" counts its hour by the simulation, "Released" does not.</summary>
        [Fact]
        public void UsageChartOfReleasedAndPlannedOrdersCountsThePlannedOrder()
        {
            int docEntry;
            string workCenter = PlannedOrderWorkCenter(out docEntry);
            Assert.Equal(0m, UsageChartDays(workCenter, "BXPPSOR").Sum(d => d[0]));
            Assert.Equal(1m, UsageChartDays(workCenter, "BXPPSOP").Sum(d => d[0]));
        }

        [Fact]
        public void UsageChartTakesTheChosenDataSource()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WorkCenterUsageChartParameters());
            myClient.Send("click " + form + " BXPPSOC");
            string items = myClient.Send("items " + form);
            string answer = myClient.Send("click " + form + " 1");
            myClient.Send("close " + form);
            // the MRP recommendations replace the released orders; with no scenario chosen there is none to load and no chart
            Assert.Contains("BXPPSOR  it_CHECK_BOX = unchecked", items);
            Assert.Contains("BXPPSOC  it_CHECK_BOX = checked", items);
            Assert.Contains("[smt_Error]: " + L.CannotLoadScenarioFormat(""), answer);
            Assert.DoesNotContain("form opened", answer);
        }

        /// <summary>"Run MRP now" of a scenario never run before: the chart waits for the run and loads what it stored (it answered 'Cannot load scenario').</summary>
        [Fact]
        public void UsageChartRunsTheScenariosMRPBeforeLoadingIt()
        {
            string scenario = "U" + Key;
            string wizard = Regex.Match(myClient.Send("menu 4370"), @"form opened: (F_\d+)").Groups[1].Value;
            foreach (string value in new[] { "6 " + scenario, "10 " + DateTime.Today.ToString("yyyyMMdd"), "11 " + DateTime.Today.AddDays(30).ToString("yyyyMMdd"), "ItmFrom BIKE", "ItmTo BIKE" })
                myClient.Send("set " + wizard + " " + value);
            myClient.Send("click " + wizard + " 77");
            myClient.Send("close " + wizard);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WorkCenterUsageChartParameters());
            myClient.Send("click " + form + " BXPPSOC");
            myClient.Send("set " + form + " BXPPSMRPS " + scenario);
            myClient.Send("click " + form + " BXPPSSmPl");
            string answer = myClient.Send("click " + form + " 1");
            foreach (Match opened in Regex.Matches(answer, @"form opened: (\S+)"))
                myClient.Send("close " + opened.Groups[1].Value);
            myClient.Send("close " + form);
            Assert.DoesNotContain(L.CannotLoadScenarioFormat(scenario), answer);
            Assert.Matches(@"form opened: BXPPSWCUC_\d+", answer);
        }

        [Fact]
        public void JobRequirementsReportOfTheWorkCenterPrintsItsAllocations()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            string workCenter = AllocatedWorkCenter(out docEntry, out statistics);
            // the operation is its item's, with its time unit
            ((SAPbobsCOM.Recordset)my.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset)).DoQuery("UPDATE [@BXPPSPRODORDEROPER] SET U_BXPOperationTimeUoM = 'h', U_BXPOperationCode = 'M" + Key + "' WHERE Code = 'O" + Key + "'");
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_JobRequirementReportParameters(true));
            myClient.Send("set " + form + " BXPPS100 " + workCenter);
            myClient.Send("set " + form + " BXPPS101 " + workCenter);
            string file = Regex.Match(myClient.Send("click " + form + " ok"), @"\[smt_Success\]: (\S+\.xml)").Groups[1].Value;
            myClient.Send("close " + form);
            var report = new System.Data.DataSet();
            report.ReadXml(file);
            Assert.NotEmpty(report.Tables["ResourceAllocation"].Rows.Cast<System.Data.DataRow>().Where(r => (string)r["WorkCenterCode"] == workCenter));
            Assert.Equal("O" + Key, report.Tables["ProductionOrderOperation"].Rows.Cast<System.Data.DataRow>().Single()["Code"]);
        }

        /// <summary>The job requirements of an operation list the material its order consumes in it (the material lines were left out).</summary>
        [Fact]
        public void JobRequirementsReportListsTheOperationsMaterial()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            string workCenter = AllocatedWorkCenter(out docEntry, out statistics);
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)my.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery("UPDATE [@BXPPSPRODORDEROPER] SET U_BXPOperationCode = 'M" + Key + "' WHERE Code = 'O" + Key + "'"); // the operation is its item's
            rs.DoQuery("INSERT INTO WOR1 (DocEntry, LineNum, VisOrder, ItemCode, BaseQty, PlannedQty, IssuedQty, "
                + "wareHouse, ItemType, U_BXPBxID, U_BXPOperationReference, U_BXPRowTy) VALUES (" + docEntry + ", 1, 1, 'SCREW', 4, 8, 0, '01', 4, 'S" + Key + "', 'O" + Key + "', 1)");
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_JobRequirementReportParameters(true));
            myClient.Send("set " + form + " BXPPS100 " + workCenter);
            myClient.Send("set " + form + " BXPPS101 " + workCenter);
            string file = Regex.Match(myClient.Send("click " + form + " ok"), @"\[smt_Success\]: (\S+\.xml)").Groups[1].Value;
            myClient.Send("close " + form);
            var report = new System.Data.DataSet();
            report.ReadXml(file);
            System.Data.DataRow line = report.Tables["ProductionOrders_Lines"].Rows.Cast<System.Data.DataRow>().Single(r => (string)r["ItemNoSBO"] == "SCREW");
            Assert.Equal("Screw M6", line["ItemNameTrans"]);
            Assert.Equal(8m, Convert.ToDecimal(line["PlannedQuantitySBO"], System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>The material requirements report (BXPPSMTRQ) names each material of the order (the name was empty).</summary>
        [Fact]
        public void MaterialRequirementsReportNamesTheMaterial()
        {
            my.NewItem("X" + Key, 1);
            my.NewItem("P" + Key, 0);
            my.NewTree("P" + Key, Tuple.Create("X" + Key, 2.0));
            int docNum = my.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(my.Params, my.NewOrder("P" + Key, 3, DateTime.Today.AddDays(9))).DocumentNumberSBO;
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_JobRequirementReportParameters(false));
            myClient.Send("set " + form + " BXPPS110 " + docNum);
            myClient.Send("set " + form + " BXPPS111 " + docNum);
            string file = Regex.Match(myClient.Send("click " + form + " ok"), @"\[smt_Success\]: (\S+\.xml)").Groups[1].Value;
            myClient.Send("close " + form);
            var report = new System.Data.DataSet();
            report.ReadXml(file);
            System.Data.DataRow line = report.Tables["ProductionOrders_Lines"].Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal("X" + Key, line["ItemNoSBO"]);
            Assert.Equal("Item X" + Key, line["ItemNameTrans"]);
        }

        /// <summary>Capacity usage (BXPPSRECW) names the work center of each row (the name was empty) and counts the allocated hour.</summary>
        [Fact]
        public void CapacityUsageNamesTheWorkCenterAndCountsTheAllocatedHour()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            string workCenter = AllocatedWorkCenter(out docEntry, out statistics);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ResourceCapacityView());
            myClient.Send("set " + form + " WorkCenterCode " + workCenter);
            myClient.Send("set " + form + " DateTo " + DateTime.Today.AddDays(3).ToString("yyyyMMdd"));
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " BTRfrs"));
            string rows = myClient.Send("rows " + form + " GPYGrd");
            myClient.Send("close " + form);
            Assert.Equal(Enumerable.Repeat(workCenter, 4), Column(rows, "WorkCenterNameTrans")); // the work center is named as its code, a row a day
            // two pieces of 1800 s, on one day or over two (capacity unit: seconds)
            Assert.Equal(3600m, Column(rows, "AllocatedCapacityTrans").Sum(v => decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void DelayPrognosisListsTheAllocatedOperation()
        {
            int docEntry;
            BxPPSMRPStatistics statistics;
            AllocatedWorkCenter(out docEntry, out statistics);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_OperationDelayPrognosis());
            string rows = myClient.Send("rows " + form + " GRDOPDEL");
            myClient.Send("close " + form);
            Assert.Contains("O" + Key, Column(rows, "ProductionOrderOperationIDTrans"));
        }

        [Fact]
        public void MissingCapacityOfAnOrderThatCannotBeAllocatedIsReported()
        {
            // the operation's feature is one no work center has
            var other = new AllocationJobTests(my);
            int docEntry = other.AddReleasedOrderWithOperation("W" + other.Key);
            BxPPSMRPStatistics statistics = myClient.Run(() =>
            {
                myClient.AddOn.ServiceManager.ConfigService.ProdOrderUseMissingCapacityReport = true;
                var stats = new BxPPSMRPStatistics(myClient.AddOn.DIApplication, false);
                myClient.AddOn.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, myClient.AddOn, false, ref stats);
                return stats;
            });
            var stored = my.App.BLLModulesManager.GetBLLModule().MissingCapacityReportByProdOrderDocEntry(my.Params, docEntry, true).Cast<BxPPSDataSet.MissingCapacityReportRow>().Single();
            Assert.Equal("OP-" + other.Key, stored.OperationCode);
            Assert.Equal(1m, stored.MissingCapacityHours);
            Assert.Single(statistics.GetMissingCapacity());
        }

        [Fact]
        public void MissingPartsShowTheOrderNumberAndDueDate()
        {
            DateTime due = DateTime.Today.AddDays(9);
            my.NewItem("X" + Key, 1);
            my.NewItem("P" + Key, 0);
            my.NewTree("P" + Key, Tuple.Create("X" + Key, 2.0));
            int docEntry = my.NewOrder("P" + Key, 3, due);
            // the empty date that the add-on's set-up of an order stores on a line without an operation
            ((SAPbobsCOM.Recordset)my.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset)).DoQuery("UPDATE WOR1 SET U_BXPDueDate = '1899-12-30' WHERE DocEntry = " + docEntry);
            int docNum = my.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(my.Params, docEntry).DocumentNumberSBO;
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_OpenProductionOrders());
            string orders = myClient.Send("rows " + form + " GRDPRO");
            int row = Column(orders, "DocumentNumberSBO").IndexOf(docNum.ToString());
            Assert.EndsWith(" 00:00", Column(orders, "COLDUE")[row]); // the due time whole (its column was one character short)
            myClient.Send("setcell " + form + " GRDPRO COLSEL " + row + " Y");
            string report = Regex.Match(myClient.Send("click " + form + " BTREPORT"), @"form opened: (\S+)").Groups[1].Value;
            string rows = myClient.Send("rows " + report + " GRDMISPAR");
            // the order number's link arrow opens the order (the line's type was one the link did not know)
            string linked;
            try { linked = myClient.Send("link " + report + " GRDMISPAR OrderNumberTrans 0", 30); }
            catch (TimeoutException e) { linked = e.Message; } // the add-on's set-up of the order made without the form is told after the client's prompt
            string order = Regex.Match(linked, @"form opened: (F_\d+) \(type 65211\)").Groups[1].Value;
            string shown;
            try { shown = myClient.Send("items " + order, 30); }
            catch (TimeoutException e) { shown = e.Message; }
            myClient.Send("close " + order);
            myClient.Send("close " + report);
            myClient.Send("close " + form);
            // 6 needed, 1 on stock: the order's line, then the summary
            Assert.Contains("X" + Key + " |  | Item X" + Key + " | 1 | " + docNum + " | 1 | " + due.ToString("yyyyMMdd") + " | 6 ", rows);
            Assert.Contains("X" + Key + " |  | Item X" + Key + " | 6 | 0 | 0 |  | 6 ", rows); // the summary has no due date (it showed 18991230)
            Assert.Contains("18  it_EDIT = '" + docNum + "'", shown);
        }

        /// <summary>Missing parts list the open purchase order of the short material and count it on order (open orders were passed over).</summary>
        [Fact]
        public void MissingPartsCountTheOpenPurchaseOrder()
        {
            my.NewItem("X" + Key, 1);
            my.NewItem("P" + Key, 0);
            my.NewTree("P" + Key, Tuple.Create("X" + Key, 2.0));
            int docNum = my.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(my.Params, my.NewOrder("P" + Key, 3, DateTime.Today.AddDays(9))).DocumentNumberSBO;
            SAPbobsCOM.Documents purchase = (SAPbobsCOM.Documents)my.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oPurchaseOrders);
            purchase.CardCode = "C1000";
            purchase.DocDueDate = DateTime.Today.AddDays(5);
            purchase.Lines.ItemCode = "X" + Key;
            purchase.Lines.Quantity = 4;
            purchase.Lines.WarehouseCode = "01";
            Assert.Equal(0, purchase.Add());
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_OpenProductionOrders());
            myClient.Send("setcell " + form + " GRDPRO COLSEL " + Column(myClient.Send("rows " + form + " GRDPRO"), "DocumentNumberSBO").IndexOf(docNum.ToString()) + " Y");
            string report = Regex.Match(myClient.Send("click " + form + " BTREPORT"), @"form opened: (\S+)").Groups[1].Value;
            string rows = myClient.Send("rows " + report + " GRDMISPAR");
            myClient.Send("close " + report);
            myClient.Send("close " + form);
            // the purchase order's line (type 4) with its 4 on order, and the summary: 6 needed, 4 on order, 1 on stock
            Assert.Contains("X" + Key + " |  | Item X" + Key + " | 4 | ", rows);
            Assert.Contains("X" + Key + " |  | Item X" + Key + " | 6 | 0 | 0 |  | 6 | 4 | 1 ", rows);
        }

        /// <summary>Material shortage detection (BXPPSMASHO): the document number of a production order's short line opens that order (the link opened nothing).</summary>
        [Fact]
        public void ShortageOfAnOrderLineLinksToTheOrder()
        {
            my.NewItem("X" + Key, 1);
            my.NewItem("P" + Key, 0);
            my.NewTree("P" + Key, Tuple.Create("X" + Key, 2.0));
            int docNum = my.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(my.Params, my.NewOrder("P" + Key, 3, DateTime.Today.AddDays(9))).DocumentNumberSBO;
            string report = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_MaterialShortageDetectionReport());
            HostWithAddOn.Wait(() => myClient.Send("rows " + report + " GRDMATSHO").Contains("X" + Key), 60, "the shortage was not listed"); // its worker fills the grid
            int row = Column(myClient.Send("rows " + report + " GRDMATSHO"), "ItemCodeTrans").IndexOf("X" + Key);
            string linked;
            try { linked = myClient.Send("link " + report + " GRDMATSHO DocumentNumberTrans " + row, 30); }
            catch (TimeoutException e) { linked = e.Message; } // the add-on's set-up of the order made without the form is told after the client's prompt
            string form = Regex.Match(linked, @"form opened: (F_\d+) \(type 65211\)").Groups[1].Value;
            string items;
            try { items = myClient.Send("items " + form, 30); }
            catch (TimeoutException e) { items = e.Message; }
            myClient.Send("close " + form);
            myClient.Send("close " + report);
            Assert.Contains("18  it_EDIT = '" + docNum + "'", items);
        }

        [Fact]
        public void UnavailabilityIsAddedFromTheListAndListed()
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts();
            var reasons = new BxPPSDataSet.ReasonCodesDataTable();
            BxPPSDataSet.ReasonCodesRow reason = reasons.NewReasonCodesRow();
            reason.Code = reason.Name = "R" + Key;
            reasons.AddReasonCodesRow(reason);
            using (var tx = my.App.BLLModulesManager.GetBLLModule().StartADONETTransaction()) { tx.SaveDataTable(reasons); tx.Commit(); }
            string list = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WCUnavailabilityManagement());
            string form = Regex.Match(myClient.Send("click " + list + " UnavAddN"), @"form opened: (\S+)").Groups[1].Value;
            Assert.Contains("[smt_Error]: " + L.ResourceCodeIsAMandatoryField, myClient.Send("click " + form + " 1"));
            string day = DateTime.Today.AddDays(2).ToString("yyyyMMdd");
            foreach (string value in new[] { "WorkCenterCode " + workCenter, "ReasonCode R" + Key, "DateFrom " + day, "TimeFrom 0800", "DateTo " + day, "TimeTo 1000" })
                myClient.Send("set " + form + " " + value);
            Assert.DoesNotContain("smt_Error", myClient.Send("click " + form + " 1"));
            myClient.Send("close " + form);
            myClient.Send("set " + list + " UnavWCCd " + workCenter);
            myClient.Send("set " + list + " UnavDatF " + day);
            myClient.Send("click " + list + " UnavRfrs");
            string rows = myClient.Send("rows " + list + " UnavGrd");
            myClient.Send("close " + list);
            Assert.Matches(workCenter + @" \| [^|]* \| [^|]* \| 08:00 \|", rows);
        }

        [Fact]
        public void OperationDetailsOfAnOperationWithoutWorkCenterOpenWithItsState()
        {
            int docEntry = myPlanning.AddReleasedOrderWithOperation("W" + Key);
            // the operation keeps no work-center requirement, and has a break the form offers and its time unit
            var rs = (SAPbobsCOM.Recordset)my.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery("DELETE FROM [@BXPPRODUCTIONORDEROPERATIONRESOURCEREQUIREMENTS] WHERE U_BXPProductionOrderOperationID = 'O" + Key + "'");
            rs.DoQuery("UPDATE [@BXPPSPRODORDEROPER] SET U_BXPOperationBreak = 0, U_BXPOperationTimeUoM = 'h' WHERE Code = 'O" + Key + "'");
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails("O" + Key));
            myClient.Send("click " + form + " BXFDROPPDC");
            string items = myClient.Send("items " + form), title = myClient.AddOn.SBOApplication.Forms.Item(form).Title;
            myClient.Send("close " + form);
            Assert.Contains("State  it_COMBO_BOX = '0'", items);
            rs.DoQuery("SELECT DocNum FROM OWOR WHERE DocEntry = " + docEntry);
            Assert.Contains("[" + L.DocNum + ": " + rs.Fields.Item(0).Value + ",", title);   // opened by its code, the operation names its order
        }
    }
}
