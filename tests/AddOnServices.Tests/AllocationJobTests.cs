/*
 * Runs the production order allocation jobs against a company database and checks the resource
 * allocations they store. Helpers create records under a random key: a work center with a feature
 * and a 60-day shift plan, an operation item, and a production order of BIKE. The order's
 * operation line links through U_BXPBxID to a stored operation that needs that feature on that
 * work center. Each test connects the application to the broker, creates its data, runs one
 * service call and reads the allocations back by DocEntry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.BusinessServiceFramework.MRP;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// Job "reallocate production orders" (message ReallocPro, also run after the production order form
    /// saves and by the MRP wizard's repair): what the handler runs for each released order.
    /// </summary>
    public class AllocationJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        /// <summary>
        /// Ten hex characters of a GUID; every code built here is a prefix plus this key, so
        /// records of different tests do not clash.
        /// </summary>
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);
        internal string Key { get { return myKey; } }

        public AllocationJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
            // The business logic module used to save the data tables and to read the allocations.
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
        }

        /// <summary>A work center with the feature "F"+key, working 06:00-22:00 every day of the next 60 days.</summary>
        internal string AddWorkCenterWithShifts()
        {
            // Day type T+key; shift S+key runs 06:00 to 22:00 on that day type.
            var dayTypes = new BxPPSDataSet.ShiftDayTypeDataTable();
            dayTypes.AddShiftDayTypeRow(Fill(dayTypes.NewShiftDayTypeRow(), "T"));
            var shifts = new BxPPSDataSet.ShiftDataTable();
            BxPPSDataSet.ShiftRow shift = Fill(shifts.NewShiftRow(), "S");
            shift.ShiftDayType = "T" + myKey;
            shift.FromTime = new BxTime(6, 0);
            shift.ToTime = new BxTime(22, 0);
            shift.IsProductive = true;
            shift.ProductiveRatio = 100m; // a percentage, as the shift grid gives a new shift
            shifts.AddShiftRow(shift);
            var days = new BxPPSDataSet.ShiftPlanDayDataTable();
            for (int i = 0; i < 60; i++)
            {
                // The prefix D{i}_ gives each day its own code, e.g. D0_key, D1_key.
                BxPPSDataSet.ShiftPlanDayRow day = Fill(days.NewShiftPlanDayRow(), "D" + i + "_");
                // Plan P+key gets no row of its own here; the days and the work center's
                // ShiftModel refer to it only by code.
                day.ShiftPlan = "P" + myKey;
                day.Date = DateTime.Today.AddDays(i);
                day.ShiftDayType = "T" + myKey;
                days.AddShiftPlanDayRow(day);
            }
            var features = new BxPPSDataSet.ResourceFeatureDataTable();
            BxPPSDataSet.ResourceFeatureRow feature = Fill(features.NewResourceFeatureRow(), "F");
            // Feature F+key applies to work centers; the requirement in
            // AddReleasedOrderWithOperation asks for this code.
            feature.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            features.AddResourceFeatureRow(feature);
            var centers = new BxPPSDataSet.WorkCenterDataTable();
            BxPPSDataSet.WorkCenterRow center = Fill(centers.NewWorkCenterRow(), "W");
            center.IsActive = true;
            // A limited work center, with its capacity taken from shift plan P+key.
            center.IsUnlimited = false;
            center.ShiftModel = "P" + myKey;
            centers.AddWorkCenterRow(center);
            var links = new BxPPSDataSet.WorkCenterFeaturesDataTable();
            BxPPSDataSet.WorkCenterFeaturesRow link = Fill(links.NewWorkCenterFeaturesRow(), "L");
            link.WorkCenter = center.Code;
            link.Feature = feature.Code;
            link.IsActive = true;
            link.SetupTimeScale = link.JobTimeScale = link.TeardownTimeScale = 1m;
            links.AddWorkCenterFeaturesRow(link);
            // Saved in one transaction, with each table after those whose codes it refers to: day
            // types before shifts and days, features and centers before the links.
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.SaveDataTable(dayTypes);
                tx.SaveDataTable(shifts);
                tx.SaveDataTable(days);
                tx.SaveDataTable(features);
                tx.SaveDataTable(centers);
                tx.SaveDataTable(links);
                tx.Commit();
            }
            return center.Code;
        }

        /// <summary>
        /// Sets Code, and Name where the table has that column, to prefix plus key, and returns the
        /// row so the call can sit inside Add...Row.
        /// </summary>
        private T Fill<T>(T row, string prefix) where T : System.Data.DataRow
        {
            row["Code"] = prefix + myKey;
            if (row.Table.Columns.Contains("Name"))
                row["Name"] = prefix + myKey;
            return row;
        }

        /// <summary>An item that is a manufacturing operation ("M"+key) with its operation record.</summary>
        internal string AddOperationItem(string suffix = "")
        {
            // The item is created through the DI API company from the shared cache, and the
            // operation record through an ADO.NET transaction.
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            var item = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
            item.ItemCode = "M" + myKey + suffix;
            item.ItemName = "Assembly " + myKey;
            item.InventoryUOM = "h";
            item.UserFields.Fields.Item("U_BXPItemRole").Value = (int)BxPPSDataSet.VVItemRoleEnum.ManufacturingOperation;
            // Add returns 0 on success; any other result fails the test here.
            Assert.Equal(0, item.Add());
            var operations = new BxPPSDataSet.ManufacturingOperationDataTable();
            // Note the order: with suffix a and key k, the record Code is Mak while OperationCode
            // and the item code are Mka.
            BxPPSDataSet.ManufacturingOperationRow operation = Fill(operations.NewManufacturingOperationRow(), "M" + suffix);
            operation.OperationCode = "M" + myKey + suffix;
            operation.OperationTimeUoM = "h";
            operation.TimeBase = 1;
            operations.AddManufacturingOperationRow(operation);
            using (BxIADONETTransaction tx = myModule.StartADONETTransaction())
            {
                tx.SaveDataTable(operations);
                tx.Commit();
            }
            return "M" + myKey + suffix;
        }

        /// <summary>A released (or planned) order of BIKE through the DI API whose operation line points at the stored operation "O"+key (by default 2 half-hour pieces, one hour on the work center).</summary>
        internal int AddReleasedOrderWithOperation(string workCenter, string suffix = "", BxPPSDataSet.VVOperationBreakTypeEnum breakType = BxPPSDataSet.VVOperationBreakTypeEnum.NoSplit, decimal quantity = 2m,
            SAPbobsCOM.BoProductionOrderStatusEnum status = SAPbobsCOM.BoProductionOrderStatusEnum.boposReleased)
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            var document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = "BIKE";
            // The order and its line carry the same quantity, with base quantity 1 per unit.
            document.PlannedQuantity = (double)quantity;
            document.DueDate = DateTime.Today.AddDays(30);
            document.ProductionOrderStatus = status;
            document.Lines.ItemNo = AddOperationItem(suffix);
            document.Lines.BaseQuantity = 1;
            document.Lines.PlannedQuantity = (double)quantity;
            // Marks the line as an operation row and gives it O+key+suffix, the code of the stored
            // operation created below, which links the two.
            document.Lines.UserFields.Fields.Item("U_BXPRowTy").Value = (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation;
            document.Lines.UserFields.Fields.Item("U_BXPBxID").Value = "O" + myKey + suffix;
            Assert.Equal(0, document.Add());
            // The new order's DocEntry becomes the link from the stored operation back to the
            // order.
            int docEntry = int.Parse(company.GetNewObjectKey());

            var operation = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow();
            operation.Code = operation.Name = "O" + myKey + suffix;
            operation.ProductionOrderDocEntry = docEntry;
            operation.OperationCode = "OP-" + myKey + suffix;
            operation.PlannedQuantity = quantity;
            // 1800 seconds per unit with time base 1: the default quantity of 2 gives 3600
            // seconds, which the first test asserts.
            operation.JobTimeInSeconds = 1800m;
            operation.TimeBase = 1m;
            operation.OperationTimeUoM = "h";
            operation.OperationBreak = breakType;
            var requirement = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow();
            requirement.Code = requirement.Name = "R" + myKey + suffix;
            requirement.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            requirement.Feature = "F" + myKey;
            // Asks for feature F+key, with the given work center as the preferred one.
            requirement.PreferredWorkCenter = workCenter;
            requirement.IsNeededForJob = true;
            operation.ResourceRequirements.Add(requirement);
            var operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            operations.Add(operation);
            myModule.ProductionOrderOperationCreateOrUpdate(myParams, operations, true, true, false);
            return docEntry;
        }

        /// <summary>
        /// A single DoAllocationForDocEntry must store pieces on the work center for operation
        /// O+key whose durations add up to 3600 seconds.
        /// </summary>
        [Fact]
        public void ReleasedOrderOperationIsAllocatedToItsWorkCenter()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string workCenter = AddWorkCenterWithShifts();
            int docEntry = AddReleasedOrderWithOperation(workCenter);

            var statistics = new BxPPSMRPStatistics(app.DIApplication, false);
            app.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, app, false, ref statistics);

            var allocations = myModule.ResourceAllocationsGetByProdOrderDocEntries(myParams, new[] { docEntry }).Cast<BxPPSDataSet.ResourceAllocationRow>().ToList();
            Assert.Contains(allocations, a => a.WorkCenterCode == workCenter && a.ProductionOrderOperationID == "O" + myKey);
            // 2 pieces of 30 min on a shift of productive ratio 100 %
            Assert.Equal(3600d, allocations.Where(a => a.WorkCenterCode == workCenter)
                .Sum(a => (BxCoreUtility.JoinDateTimeComposite(a.DateTo, a.TimeTo) - BxCoreUtility.JoinDateTimeComposite(a.DateFrom, a.TimeFrom)).TotalSeconds));
        }

        /// <summary>Message ClosePrOrdAlloc: the order's allocations are released again (what the handler's thread runs per order).</summary>
        [Fact]
        public void ClosingTheAllocationsOfAnOrderReleasesThem()
        {
            // Allocation runs first and must leave rows, so the empty result at the end shows the
            // effect of DoDeleteAllocations.
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            int docEntry = AddReleasedOrderWithOperation(AddWorkCenterWithShifts());
            var statistics = new BxPPSMRPStatistics(app.DIApplication, false);
            app.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, app, false, ref statistics);
            Assert.NotEmpty(myModule.ResourceAllocationsGetByProdOrderDocEntries(myParams, new[] { docEntry }));

            var prodOrder = new BxPPSDataObjectSet.ProductionOrdersObjectRow();
            // Filled from the stored order with its lines before it is handed to the MRP service.
            prodOrder.LoadFromDataRowWithAllProperties(app.BLLModulesManager.GetMasterDataBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(myParams, docEntry));
            app.ServiceManager.OpenBxPPSBSMRP().DoDeleteAllocations(prodOrder);

            Assert.Empty(myModule.ResourceAllocationsGetByProdOrderDocEntries(myParams, new[] { docEntry }));
        }

        /// <summary>Message ReallocProOneStep: the orders of one item allocated in one run take the work center's capacity one after the other.</summary>
        [Fact]
        public void OrdersAllocatedInOneStepDoNotShareCapacity()
        {
            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            string workCenter = AddWorkCenterWithShifts();
            // Orders a and b ask for the same work center, one hour each, so both need its
            // capacity.
            int first = AddReleasedOrderWithOperation(workCenter, "a"), second = AddReleasedOrderWithOperation(workCenter, "b");

            int step = 1;
            var statistics = new BxPPSMRPStatistics(app.DIApplication, false);
            app.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntries(new List<int> { first, second }, app, ref step, 2, ref statistics);

            // an order's operation may take several pieces (NoSplit continues after a shift's end; whole units per piece)
            Func<int, List<Tuple<DateTime, DateTime>>> pieces = docEntry =>
                myModule.ResourceAllocationsGetByProdOrderDocEntries(myParams, new[] { docEntry }).Cast<BxPPSDataSet.ResourceAllocationRow>().Where(a => a.WorkCenterCode == workCenter)
                    .Select(a => Tuple.Create(BxCoreUtility.JoinDateTimeComposite(a.DateFrom, a.TimeFrom), BxCoreUtility.JoinDateTimeComposite(a.DateTo, a.TimeTo))).ToList();
            // Each order needs at least one piece on the work center, and no piece of one order
            // may overlap a piece of the other; touching ends, e.g. 08:00-09:00 followed by
            // 09:00-10:00, count as no overlap.
            List<Tuple<DateTime, DateTime>> p1 = pieces(first), p2 = pieces(second);
            Assert.NotEmpty(p1);
            Assert.NotEmpty(p2);
            foreach (var a in p1)
                foreach (var b in p2)
                    Assert.True(a.Item2 <= b.Item1 || b.Item2 <= a.Item1, a + " overlaps " + b);
        }
    }
}
