/*
 * Tests reports over one production order's operation, built for each test by OrderWithOperation.
 * That helper makes items O and P, a bill of P made of one O, and a released order of 10 P due
 * today. It then stores one operation of 10 pieces at 60 s each, planned 6:00 to 12:00 today, and
 * writes the operation's code onto the order's lines. It records the order's DocEntry in
 * myDocEntry, which each test reads only after calling it. The tests then run the delay prognosis,
 * the job requirements report by operation code, and the job requirements report by order range
 * with a stored work-center allocation.
 */
using System;
using System.Data;
using System.Linq;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.BxPPSReports;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Reports on the operations of a production order: operation delay prognosis (BXPPSOPDPR) and the job requirements
    /// report of one operation (purchase order GoTo BXPPSPrint).
    /// </summary>
    public class ReportProductionOrderJobTests : IClassFixture<ReportAddOn>
    {
        /// <summary>
        /// Class fixture shared by every test of this class, so all tests write into the same
        /// company database through its App, Company and Params.
        /// </summary>
        private readonly ReportAddOn my;
        /// <summary>
        /// Eight upper-case hex characters, drawn anew for each test instance, so item and
        /// operation codes of one test do not collide with rows other tests left behind.
        /// </summary>
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        /// <summary>
        /// The "now" handed to the delay prognosis: 8:00 today, two hours after the operation's
        /// planned 6:00 begin and four hours before its 12:00 end.
        /// </summary>
        private readonly DateTime myNow = DateTime.Today.AddHours(8);
        /// <summary>
        /// Zero until OrderWithOperation stores the new order's DocEntry here.
        /// </summary>
        private int myDocEntry;

        public ReportProductionOrderJobTests(ReportAddOn addOn)
        {
            my = addOn;
        }

        /// <summary>A released order of P with the operation O: 10 pieces of 60 s each, planned to end today at noon.</summary>
        private BxPPSDataObjectSet.ProductionOrderOperationObjectRow OrderWithOperation(BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow requirement = null)
        {
            my.NewItem("O" + myKey, 0);
            my.NewItem("P" + myKey, 0);
            my.NewTree("P" + myKey, Tuple.Create("O" + myKey, 1.0));
            // The order is due today, starts two days earlier and is released; its single line is
            // O, exploded from the bill just made.
            myDocEntry = my.NewOrder("P" + myKey, 10, DateTime.Today);
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow();
            operation.Code = operation.Name = "OP" + myKey;
            operation.ProductionOrderDocEntry = myDocEntry;
            operation.OperationCode = "O" + myKey;
            operation.MainProductCode = "P" + myKey;
            operation.PlannedQuantity = 10m;
            // 60 s per piece with a time base of 1 gives 10 × 60 = 600 s of job time, the figure
            // the allocation's PlannedJob repeats below.
            operation.JobTimeInSeconds = 60m;
            operation.TimeBase = 1m;
            operation.BeginDate = operation.EndDate = DateTime.Today;
            operation.BeginTime = new BxTime(6, 0);
            operation.EndTime = new BxTime(12, 0);
            operation.OperationTimeUoM = "min";
            // When a requirement is given, it is tied to the operation by its code and operation
            // code before saving, so an allocation can later point at both.
            if (requirement != null)
            {
                requirement.ProductionOrderOperationID = operation.Code;
                requirement.OperationCode = operation.OperationCode;
                operation.ResourceRequirements = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList { requirement };
            }
            BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            operations.Add(operation);
            my.App.BLLModulesManager.GetProdOrderBLLModule().ProductionOrderOperationCreateOrUpdate(my.Params, operations, true, true, false);
            // the order's line of the operation names it (as the add-on's order set-up does)
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)my.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Sets U_BXPBxID on every line of the order, which here is just the one O line.
            rs.DoQuery("UPDATE WOR1 SET U_BXPBxID = '" + operation.Code + "' WHERE DocEntry = " + myDocEntry);
            return operation;
        }

        [Fact]
        public void DelayPrognosisReckonsTheOpenPiecesFromNow()
        {
            OrderWithOperation();

            BxPPSDataSet.OperationDelayPrognosisReportRow row = my.App.BLLModulesManager.GetProdOrderBLLModule()
                .CalculateDelayPrognosis(my.Params, "min", "", myNow).Single(r => r.ProductionOrderDocEntryTrans == myDocEntry);

            // 10 pieces of 60 s from 8:00 end at 8:10, 3 h 50 min before the planned end
            Assert.Equal(-(3 * 3600m + 50 * 60m), row.DelayWithPlannedPerformanceFromNowSecondsTrans);
            Assert.Equal(BxPPSDataSet.VVDelayTypeEnum.Early, row.DelayTypeTrans);
        }

        [Fact]
        public void JobRequirementsOfAnOperationCarryItsNamesAndOnePrintPerCopy()
        {
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = OrderWithOperation();
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)my.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // A print multiple of 2 on the order is what the final assertion expects to see as two
            // print rows numbered 1 and 2.
            rs.DoQuery("UPDATE OWOR SET U_BXPJobTicketPrintMultiple = 2 WHERE DocEntry = " + myDocEntry);

            DataSet report = new Rpt_JobRequirements(my.App, operation.Code).GetData();

            DataRow op = report.Tables["ProductionOrderOperation"].Rows.Cast<DataRow>().Single();
            // The operation's name is the name NewItem gave item O, "Item " followed by its code.
            Assert.Equal("Item O" + myKey, op["OperationName"]);
            Assert.Equal(myDocEntry, Convert.ToInt32(op["ProductionOrderDocEntry"]));
            Assert.Equal(new[] { 1, 2 }, report.Tables["JobReqReportPrintMultiplier"].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["CurrentNumberTrans"])));
        }

        [Fact]
        public void JobRequirementsOfTheOrderListItsAllocationsWithWorkCenterFeatureAndTimes()
        {
            BxPPSBLLModules.BxPPSBLLModule module = my.App.BLLModulesManager.GetBLLModule();
            BxPPSDataSet.ResourceFeatureDataTable features = new BxPPSDataSet.ResourceFeatureDataTable();
            BxPPSDataSet.ResourceFeatureRow feature = features.NewResourceFeatureRow();
            feature.Code = "F" + myKey;
            feature.Name = "Feature " + myKey;
            features.AddResourceFeatureRow(feature);
            // The feature is stored first so the report can turn the requirement's feature code
            // into FeatureNameTrans.
            module.ResourceFeaturesUpdate(my.Params, features, null);
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)my.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // The work center row gives the allocation's WorkCenterCode a name for the report to
            // show as WorkCenterNameTrans.
            rs.DoQuery("INSERT INTO [@BXPWORKCENTER] (Code, Name) VALUES ('W" + myKey + "', 'Work center " + myKey + "')");
            BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow requirement = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow();
            requirement.Code = requirement.Name = "R" + myKey;
            requirement.Feature = "F" + myKey;
            requirement.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = OrderWithOperation(requirement);
            BxPPSDataSet.ResourceAllocationDataTable allocations = new BxPPSDataSet.ResourceAllocationDataTable();
            BxPPSDataSet.ResourceAllocationRow allocation = allocations.NewResourceAllocationRow();
            allocation.Code = allocation.Name = "A" + myKey;
            allocation.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            allocation.WorkCenterCode = "W" + myKey;
            allocation.AllocationType = BxPPSDataSet.VVAllocationTypeEnum.ResourceRequirements;
            allocation.RequirementCode = requirement.Code;
            allocation.ProductionOrderOperationID = operation.Code;
            allocation.ProductionOrderDocEntry = myDocEntry;
            allocation.DateFrom = allocation.DateTo = DateTime.Today;
            allocation.TimeFrom = new BxTime(6, 0);
            allocation.TimeTo = new BxTime(12, 0);
            // Setup, teardown and safety are zero, so the only nonzero times on the allocation are
            // the job's.
            allocation.PlannedSetup = allocation.PlannedTeardown = allocation.PlannedSafety = allocation.BookedSetup = allocation.BookedTeardown = 0m;
            // Worked numbers: 600 s planned less 120 s booked leaves 480 s, which is 8 in the
            // fixture's "min" unit of 60 s.
            allocation.PlannedJob = allocation.Duration = 600m;
            allocation.BookedJob = 120m;
            allocations.AddResourceAllocationRow(allocation);
            // The allocation is written inside this transaction and committed before the report
            // reads it.
            using (BxDALInterfaces.BxIADONETTransaction tx = module.StartADONETReadOnlyTransaction(null, my.Params))
            {
                module.ResourceAllocationCreateInner(tx, allocation);
                tx.Commit();
            }
            // The same order as both ends of the range, with IsJobRequirements set, asks for the
            // report of the whole order rather than of one operation code.
            BxPPSDataSet.QueryParameters par = new BxPPSDataSet.QueryParameters { ProductionOrderDocEntryFrom = myDocEntry, ProductionOrderDocEntryTo = myDocEntry, IncludePlannedProdOrders = true, IsJobRequirements = true };

            DataSet report = new Rpt_JobRequirements(my.App, par).GetData();

            // Single also asserts that the order has exactly one allocation row.
            DataRow row = report.Tables["ResourceAllocation"].Rows.Cast<DataRow>().Single();
            Assert.Equal("Work center " + myKey, row["WorkCenterNameTrans"]);
            Assert.Equal("Feature " + myKey, row["FeatureNameTrans"]);
            // 600 s planned, 120 s booked: 8 minutes open
            Assert.Equal(8m, Convert.ToDecimal(row["ConvertedOpenJobTrans"]));
        }
    }
}
