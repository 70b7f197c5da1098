/*
 * Applies schedules made by an outside planner to production orders in this MRP service. One
 * method looks for conflicts. It loads the stored allocations of every resource named in the
 * incoming data, grouped by resource type, code and start day, and tests them for time overlap
 * with the incoming allocations. Two methods handle incoming shift-plan day rows, which carry a
 * resource code in ShiftPlan and a numeric resource type in Comment. One gives a resource a fresh
 * shift plan when its current plan is referenced. The other copies day types onto the stored plan
 * days. The last method copies incoming dates onto the orders and operations, fits released,
 * error-free operations into free capacity segments, and commits the segment changes, with the
 * item and BOM caches cleared around the whole run.
 */
using System;
using System.Data;
using System.Collections.Generic;

using BxLibCore;
using BxLib;
using BxPPSLocalization;

using BxPPSDataSets;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using static BxPPSDataSets.BxPPSDataSet;

using BxPPSBLLModules;
using BxPPSDALModules;

using TxDataSets;

using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        #region Methods -------------------------------------------

        #region ThirdPartyScheduling

        /// <summary>
        /// Adds to conflictDocEntries the doc entries of stored allocations that overlap, on the
        /// same resource and day, an allocation of an incoming order. extOperations, extAllocations
        /// and extResources must each hold a key for every key of extProductionOrders, because they
        /// are read with the dictionary indexer, which throws KeyNotFoundException for a missing
        /// key.
        /// </summary>
        private void ThirdPartySchedulingCollectProductionOrderConflicts(ValmeTor appCore, String transactionID, DateTime? requestDate,
            Dictionary<Int32, ProductionOrdersObjectRow> extProductionOrders,
            Dictionary<Int32, List<ProductionOrderOperationObjectRow>> extOperations,
            Dictionary<Int32, List<ResourceAllocationRow>> extAllocations,
            Dictionary<Int32, List<ResourceCapacitySegmentRow>> extResources,
            List<Int32> conflictDocEntries,
            List<TxDataSet.LogRow> results)
        {

            // The bounds start at the opposite extremes, so the first order sets both of them.
            // With no orders they stay at MaxValue and MinValue.
            DateTime firstDate = DateTime.MaxValue;
            DateTime lastDate = DateTime.MinValue;

            foreach (var bo in extProductionOrders.Values)
            {
                if (bo.BeginDate < firstDate)
                {
                    firstDate = bo.BeginDate;
                }
                if (bo.EndDate > lastDate)
                {
                    lastDate = bo.EndDate;
                }
            }
        //check all resourcetypes

            // Suchen, ob weitere Aufträge zu gleichen Ressourcen im gleichen Zeitraum disponiert wurden ("Konflikte")
            Dictionary<String, String> alreadyCheckedWorkCenters = new Dictionary<String, String>();
			// These dictionaries act as sets of distinct codes, one set per resource type, with
			// each code stored as both key and value.
			Dictionary<String, String> alreadyCheckedEmployees = new Dictionary<String, String>();
            Dictionary<String, String> alreadyCheckedTools = new Dictionary<String, String>();
            Dictionary<String, String> alreadyCheckedConstraints = new Dictionary<String, String>();

            // Segments of every incoming order are scanned, so a code used by several segments or
            // orders is kept once and is queried only once below.
            foreach (List<ResourceCapacitySegmentRow> resources in extResources.Values)
            {
                foreach (ResourceCapacitySegmentRow res in resources)
                {
                       // Segments of a type other than these four add no code and are never
                       // checked for conflicts.
                       switch (res.ResourceType)
                            {
                                case VVOperationResourceTypeEnum.WorkCenter:
                                    if( !alreadyCheckedWorkCenters.ContainsKey(res.WorkCenterCode))
                                    {
                                        alreadyCheckedWorkCenters.Add(res.WorkCenterCode, res.WorkCenterCode);
                                    }
                                    break;
                                case VVOperationResourceTypeEnum.Employee:
                                    if (!alreadyCheckedEmployees.ContainsKey(res.EmployeeResCode))
                                    {
                                        alreadyCheckedEmployees.Add(res.EmployeeResCode, res.EmployeeResCode);
                                    }
                                    break;
                                case VVOperationResourceTypeEnum.Tool:
                                    if( !alreadyCheckedTools.ContainsKey(res.ToolCode))
                                    {
                                        alreadyCheckedTools.Add(res.ToolCode, res.ToolCode);
                                    }
                                    break;
                                case VVOperationResourceTypeEnum.Constraint:
                                    if (!alreadyCheckedConstraints.ContainsKey(res.ConstraintCode))
                                    {
                                        alreadyCheckedConstraints.Add(res.ConstraintCode, res.ConstraintCode);
                                    }
                                    break;
                            }
                }
            }

            // The distinct codes are copied into plain lists, the form the allocation query takes.
            List<String> workCentersAndPortals = new List<String>();
            List<String> employees = new List<String>();
            List<String> tools = new List<String>();
            List<String> constraints = new List<String>();

            foreach (String wc in alreadyCheckedWorkCenters.Values)
            {
                workCentersAndPortals.Add(wc);
            }
			foreach(String e in alreadyCheckedEmployees.Values )
			{
				employees.Add(e);
			}
            foreach (String t in alreadyCheckedTools.Values)
            {
                tools.Add(t);
            }
            foreach (String c in alreadyCheckedConstraints.Values)
            {
                constraints.Add(c);
            }

            // Cache all existing allocations of these resources between firstDate and lastDate, keyed by resource type, resource and day
            Dictionary<String, List<ResourceAllocationRow>> cachedAllocations = new Dictionary<String, List<ResourceAllocationRow>>();
            // One query runs per resource type, and only when that type has codes. Each returned
            // row is filed under "Type_Code_yyyyMMdd" of its DateFrom, for example a work center
            // "WC1" lands under "WorkCenter_WC1_" followed by the eight-digit day.
            if (workCentersAndPortals.Count > 0)
            {
                ResourceAllocationDataTable dt = App.BLLModulesManager.GetBLLModule().ResourceAllocationsQueryByResourcesAndWithinDays(App.DBConnectionParams, VVOperationResourceTypeEnum.WorkCenter, workCentersAndPortals, firstDate, lastDate);
                foreach (ResourceAllocationRow allocRow in dt)
                {
                    // Only DateFrom goes into the key, so an allocation running past midnight is
                    // filed under its start day alone. The lookup below builds the key the same
                    // way.
                    String subKey = $"{VVOperationResourceTypeEnum.WorkCenter.ToString()}_{allocRow.WorkCenterCode}_{allocRow.DateFrom:yyyyMMdd}";
                    List<ResourceAllocationRow> caList = null;
                    if (!cachedAllocations.TryGetValue(subKey, out caList))
                    {
                        caList = new List<ResourceAllocationRow>();
                        cachedAllocations.Add(subKey, caList);
                    }

                    caList.Add(allocRow);
                }
            }
			
			// Same grouping as for work centers, using the employee resource code.
			if (employees.Count > 0)
            {
                ResourceAllocationDataTable dt = App.BLLModulesManager.GetBLLModule().ResourceAllocationsQueryByResourcesAndWithinDays(App.DBConnectionParams, VVOperationResourceTypeEnum.Employee, employees, firstDate, lastDate);
                foreach (ResourceAllocationRow allocRow in dt)
                {
                    String subKey = $"{VVOperationResourceTypeEnum.Employee.ToString()}_{allocRow.EmployeeResCode}_{allocRow.DateFrom:yyyyMMdd}";
                    List<ResourceAllocationRow> caList = null;
                    if (!cachedAllocations.TryGetValue(subKey, out caList))
                    {
                        caList = new List<ResourceAllocationRow>();
                        cachedAllocations.Add(subKey, caList);
                    }

                    caList.Add(allocRow);
                }
            }
			
            // Same grouping for tools, keyed by ToolCode.
            if (tools.Count > 0)
			{
                ResourceAllocationDataTable dt = App.BLLModulesManager.GetBLLModule().ResourceAllocationsQueryByResourcesAndWithinDays(App.DBConnectionParams, VVOperationResourceTypeEnum.Tool, tools, firstDate, lastDate);
                foreach (ResourceAllocationRow allocRow in dt)
                {
                    String subKey = $"{VVOperationResourceTypeEnum.Tool.ToString()}_{allocRow.ToolCode}_{allocRow.DateFrom:yyyyMMdd}";
                    List<ResourceAllocationRow> caList = null;
                    if (!cachedAllocations.TryGetValue(subKey, out caList))
                    {
                        caList = new List<ResourceAllocationRow>();
                        cachedAllocations.Add(subKey, caList);
                    }

                    caList.Add(allocRow);
                }
			}
				
            // Same grouping for constraints, keyed by ConstraintCode.
            if (constraints.Count > 0)
			{
                ResourceAllocationDataTable dt = App.BLLModulesManager.GetBLLModule().ResourceAllocationsQueryByResourcesAndWithinDays(App.DBConnectionParams, VVOperationResourceTypeEnum.Constraint, constraints, firstDate, lastDate);
                foreach (ResourceAllocationRow allocRow in dt)
                {
                    String subKey = $"{VVOperationResourceTypeEnum.Constraint.ToString()}_{allocRow.ConstraintCode}_{allocRow.DateFrom:yyyyMMdd}";
                    List<ResourceAllocationRow> caList = null;
                    if (!cachedAllocations.TryGetValue(subKey, out caList))
                    {
                        caList = new List<ResourceAllocationRow>();
                        cachedAllocations.Add(subKey, caList);
                    }

                    caList.Add(allocRow);
                }
			}
			

            // Do for each order...
            foreach (ProductionOrdersObjectRow bo in extProductionOrders.Values)
            {
                // All three lookups use the order's AbsoluteEntrySBO as key.
                List<ProductionOrderOperationObjectRow> operations = extOperations[bo.AbsoluteEntrySBO];
                List<ResourceAllocationRow> allocations = extAllocations[bo.AbsoluteEntrySBO];
                List<ResourceCapacitySegmentRow> resources = extResources[bo.AbsoluteEntrySBO];

                // The flag stops all searching for this order at its first conflict, so each order
                // adds at most one entry. The same doc entry can still be added by several orders.
                Boolean oneConflictFound = false;

                // for each operation...
                foreach (ProductionOrderOperationObjectRow vv in operations)
                {
                    // for each allocation of the operation of the order
                    foreach (ResourceAllocationRow alloc in allocations)
                    {
                        // Allocations are linked to the operation by the operation's Code, and
                        // segments are linked to the allocation by the allocation's Code.
                        if (alloc.ProductionOrderOperationID == vv.Code)
                        {
                            foreach (ResourceCapacitySegmentRow res in resources)
                            {
                                if (res.ResourceAllocationCode == alloc.Code)
                                {
                                    // Find other orders that are scheduled to the same resources at the same time

                                    // if the cached list of allocations of the same resource contains entries,
                                    //   ... and the entries overlap the time period of the current allocation
                                    //       ... then add the document entry to the conflictDocEntries and set the flag to break the loops
                                    String resCode = null;
                                    String dictKey = null;
                                    // Picks the code that matches the segment's type, so the key
                                    // built next has the same form as the cache keys.
                                    switch(res.ResourceType)
                                    {
                                        case VVOperationResourceTypeEnum.WorkCenter:
                                            resCode = res.WorkCenterCode;
                                            break;
                                        case VVOperationResourceTypeEnum.Employee:
                                            resCode = res.EmployeeResCode;
                                            break;
                                        case VVOperationResourceTypeEnum.Tool:
                                            resCode = res.ToolCode;
                                            break;
                                        case VVOperationResourceTypeEnum.Constraint:
                                            resCode = res.ConstraintCode;
                                            break;
                                    }

                                    // The key uses the incoming allocation's start day, so only
                                    // stored allocations that start on that same day are compared.
                                    dictKey = $"{res.ResourceType.ToString()}_{resCode}_{alloc.DateFrom:yyyyMMdd}";

                                    List<ResourceAllocationRow> caList = null;
                                    // When no stored allocation exists for this resource and day,
                                    // there is no conflict to test.
                                    if (cachedAllocations.TryGetValue(dictKey, out caList))
                                    {
                                        BxTime trans_alloc_TimeFrom = alloc.TimeFrom;
                                        BxTime trans_alloc_TimeTo = alloc.TimeTo;
                                        // An end time of 0 minutes means midnight at day's end and
                                        // is turned into 24:00. For example, 22:00 to 00:00
                                        // becomes 22:00 to 24:00, so it correctly overlaps 23:00
                                        // to 23:30 instead of looking like it ends before it
                                        // starts.
                                        if (trans_alloc_TimeTo.TotalMinutes == 0) trans_alloc_TimeTo = new BxTime(24, 0);

                                        foreach (ResourceAllocationRow ca in caList)
                                        {
                                            BxTime trans_ca_TimeFrom = ca.TimeFrom;
                                            BxTime trans_ca_TimeTo = ca.TimeTo;
                                            // The same midnight rule applies to the stored
                                            // allocation.
                                            if (trans_ca_TimeTo.TotalMinutes == 0) trans_ca_TimeTo = new BxTime(24, 0);

                                            // Strict comparisons make the intervals half-open, so
                                            // 08:00 to 10:00 and 10:00 to 12:00 only touch and do
                                            // not conflict, while 08:00 to 10:01 would.
                                            if (trans_ca_TimeFrom < trans_alloc_TimeTo && trans_ca_TimeTo > trans_alloc_TimeFrom)
                                            {
                                                // Records the doc entry of the stored allocation's
                                                // order, the one already holding the resource, not
                                                // the incoming order.
                                                conflictDocEntries.Add(ca.ProductionOrderDocEntry);
                                                oneConflictFound = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Stops scanning this allocation's segments once a conflict is
                                // recorded.
                                if (oneConflictFound)
                                {
                                    break;
                                }
                            }
                        }

                        // Stops scanning the operation's allocations once a conflict is recorded.
                        if (oneConflictFound)
                        {
                            break;
                        }
                    }

                    // Moves on to the next order once a conflict is recorded.
                    if (oneConflictFound)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// For each distinct pair of resource and type named in the incoming day rows whose current
        /// shift plan is reported as referenced, frees the resource's allocations. It then creates
        /// a new shift plan, points the resource at it, stores the resource and recomputes its
        /// calendar. Resources that cannot be found, or whose plan is not referenced, are left
        /// unchanged.
        /// </summary>
        private void ThirdPartySchedulingValidateShiftPlanSingularity(ValmeTor appCore, String transactionID, DateTime? requestDate,
            List<ShiftPlanDayRow> extShiftPlanDays,
            List<TxDataSet.LogRow> results)
        {
            // Suche die ShiftPlans aus den Days raus. Der ResourceType muss mind. übergeben werden...
            Dictionary<String, Tuple<String, VVOperationResourceTypeEnum>> mapShiftPlansToProcess = new Dictionary<String, Tuple<String, VVOperationResourceTypeEnum>>();
            foreach (ShiftPlanDayRow row in extShiftPlanDays)
            {
                // The resource type travels as an integer in Comment, which is parsed and mapped
                // to the enum.
                VVOperationResourceTypeEnum currResType = VVOperationResourceType.ToEnum(BxCoreUtility.IntParse(row.Comment));
                // The composite key "code~Type" collapses the many day rows of one resource into
                // one entry. The same code under two types stays as two entries.
                String compKey = $"{row.ShiftPlan}~{currResType.ToString()}";
                if (!mapShiftPlansToProcess.ContainsKey(compKey))
                {
                    mapShiftPlansToProcess.Add(compKey, new Tuple<String, VVOperationResourceTypeEnum>(row.ShiftPlan, currResType));
                }
            }

            // jeden Shiftplan bearbeiten
            foreach(Tuple<String, VVOperationResourceTypeEnum> kvp in mapShiftPlansToProcess.Values)
            {
                String spCode = kvp.Item1;
                VVOperationResourceTypeEnum resType = kvp.Item2;

                // Creates an empty table of the resource's own type, used only to carry the
                // changed row to ResourceUpdate. An unhandled type leaves it null.
                IResourceDataTable tabForCreation = null;
                switch (resType)
                {
                    case VVOperationResourceTypeEnum.WorkCenter:
                        tabForCreation = BxPPSDataSet.Me.NewWorkCenterDataTable();
                        break;
                    case VVOperationResourceTypeEnum.Employee:
                        tabForCreation = BxPPSDataSet.Me.NewEmpResourceDataTable();
                        break;
                    case VVOperationResourceTypeEnum.Tool:
                        tabForCreation = BxPPSDataSet.Me.NewToolDataTable();
                        break;
                    case VVOperationResourceTypeEnum.Constraint:
                        tabForCreation = BxPPSDataSet.Me.NewConstraintDataTable();
                        break;
                }

                // The ShiftPlan field of the day row is looked up as a resource code of the given
                // type.
                IResourceRow baseRes = App.BLLModulesManager.GetBLLModule().ResourceGetByCode(App.DBConnectionParams, spCode, resType);
                if (baseRes != null)
                {
                    Boolean bIsReferenced = false;
                    // Only the out flag decides whether the resource is moved to a new plan.
                    Boolean bRes = App.BLLModulesManager.GetBLLModule().ShiftPlanIsReferenced(App.DBConnectionParams, baseRes.ShiftModel, out bIsReferenced);
                    if (bIsReferenced)
                    {
                        // delete allocations for resource...
                        App.BLLModulesManager.GetBLLModule().ResourceAllocationDeleteAndResourceCapacitySegmentsSetFreeByResourceAllocationCodes(App.DBConnectionParams,
                            resType, spCode, App);

                        // Create a new, unused shiftplan for the resource
                        String newShiftPlanCode = $"{spCode}_{resType.ToString()}_{GetNextMRPSequence()}";
                        // The new code is resource code, type name and a sequence value. For
                        // example, "WC1", WorkCenter and 17 give "WC1_WorkCenter_17", so the new
                        // plan is used by this resource alone.
                        ShiftPlanDataTable tabSP = BxPPSDataSet.Me.NewShiftPlanDataTable();
                        ShiftPlanRow newRow = tabSP.NewShiftPlanRow();
                        newRow.Code = newShiftPlanCode;
                        newRow.Name = newShiftPlanCode;
                        tabSP.AddShiftPlanRow(newRow);
                        // Passes the resource's previous plan code, which must be read here,
                        // before ShiftModel is overwritten two lines below.
                        App.BLLModulesManager.GetBLLModule().ShiftPlanAddOrUpdate(App.DBConnectionParams, tabSP, baseRes.ShiftModel);

                        // Update the resource to use the new shiftplan
                        baseRes.ShiftModel = newShiftPlanCode;
                        ((DataTable)tabForCreation).ImportRow((DataRow)baseRes);
                        // ImportRow has copied the changed resource row into the typed table,
                        // because ResourceUpdate takes a table of the matching resource type.
                        App.BLLModulesManager.GetBLLModule().ResourceUpdate(App.DBConnectionParams, resType, tabForCreation, null, null, null);

                        // re-launch calendar for the resource
                        BxPPSShiftReallocator shRe = new BxPPSShiftReallocator(appCore, null);
                        // The calendar is rebuilt only after the resource has been saved with its
                        // new plan code.
                        shRe.UpdateResource(baseRes, null, false, resType);
                    }
                }
            }
        }

        /// <summary>
        /// For each incoming day row, finds the resource, loads the stored day of the resource's
        /// current shift plan for that single date, copies the incoming ShiftDayType onto it, saves
        /// it and recomputes the plan's calendar. Rows whose resource is missing, or whose date
        /// does not yield exactly one stored day, are skipped.
        /// </summary>
        private void ThirdPartySchedulingSetShiftDays(ValmeTor appCore, string transactionID, DateTime? requestDate,
			List<ShiftPlanDayRow> extShiftPlanDays, List<TxDataSet.LogRow> results)
        {
            ShiftPlanDayDataTable tabToStore = BxPPSDataSet.Me.NewShiftPlanDayDataTable();
            foreach (ShiftPlanDayRow row in extShiftPlanDays)
            {
                // The type and resource code are decoded from Comment and ShiftPlan, as in the
                // method above.
                VVOperationResourceTypeEnum currResType = VVOperationResourceType.ToEnum(BxCoreUtility.IntParse(row.Comment));
                String resCode = row.ShiftPlan;

                IResourceRow baseRes = App.BLLModulesManager.GetBLLModule().ResourceGetByCode(App.DBConnectionParams, resCode, currResType);
                if(baseRes != null)
                {
                    // From and to are both the row's date, so the query is limited to one day of
                    // the given year.
                    ShiftPlanDayDataTable daySet = App.BLLModulesManager.GetBLLModule().ShiftPlanDayQueryForYear(App.DBConnectionParams, baseRes.ShiftModel, row.Date.Year, row.Date, row.Date);
                    // Exactly one stored day is required. No row, or several rows, leaves that
                    // date unchanged.
                    if (daySet.Count == 1)
                    {
                        ShiftPlanDayRow baseRow = daySet[0];
                        baseRow.ShiftDayType = row.ShiftDayType;
                        App.BLLModulesManager.GetBLLModule().ShiftPlanDayUpdate(daySet, App.DBConnectionParams);

                        // re-launch calendar for the shiftplan
                        BxPPSShiftReallocator shRe = new BxPPSShiftReallocator(appCore, null);
                        // The calendar is rebuilt once per incoming day row, so five changed days
                        // of one plan cause five rebuilds.
                        shRe.UpdateShiftPlan(baseRes.ShiftModel, daySet, row.Date.Year, null, false);
                    }
                }
            }
        }


        /// <summary>
        /// Writes incoming dates onto the stored orders and operations. For released operations
        /// with no message it books the incoming allocations into free capacity segments, then
        /// updates each order and commits all segment changes together. An empty order list returns
        /// at once, before any cache is touched.
        /// </summary>
        private void ThirdPartySchedulingSetDatesAndAllocations(ValmeTor appCore, String transactionID, DateTime? requestDate,
                List<ProductionOrdersObjectRow> bxProductionOrders,
                Dictionary<Int32, ProductionOrdersObjectRow> extProductionOrders,
                Dictionary<Int32, List<ProductionOrderOperationObjectRow>> extOperations,
                Dictionary<Int32, List<ResourceAllocationRow>> extAllocations,
                Dictionary<Int32, List<ResourceCapacitySegmentRow>> extResources,
                List<TxDataSet.LogRow> results)
        {
            if (bxProductionOrders.Count == 0) return;


            // Generiere aus der Liste der ProductionOrders die Parameter für die Rückwärts-, und Vorwärtsterminierung
            MRPParameters parameters = MRPParameters.CreateMRPParametersForProdOrderList(App, bxProductionOrders);
            // Holds the capacity-segment manager that the loaded allocations and capacities go
            // into and that the bookings are made against. It is committed at the end.
            MRPDataHolder mrpDataHolder = new MRPDataHolder(App);

            // since allocation will be done, we must invalidate all item/bom caches
            ClearItemAndBOMCaches();

            // Collects MRP statistics; the shown code does not read them afterwards.
            BxPPSMRPStatistics statistics = new BxPPSMRPStatistics(App, false);

            SortedList<String, String> featureCodes = new SortedList<String, String>();
            SortedList<String, Boolean> fixResources = new SortedList<String, Boolean>();
            DateTime firstDate = DateTime.MaxValue;
            DateTime lastDate = DateTime.MinValue;

            // for each order: collect features, compute checksums and determine the date range
            foreach (ProductionOrdersObjectRow prodOrderBO in bxProductionOrders)
            {
                // Features and fixed resources are added up over all orders through ref, so the
                // load below covers every order at once.
                CollectFeaturesAndFixResourcesFromProdOrder(prodOrderBO, ref featureCodes, ref fixResources);

                // generate the allocationchecksum, since it can be expected to be outdated in the BO
                String checksum = ServiceManager.OpenBxPPSBSProductionOrder().ProductionOrders_GetCheckSumHash(prodOrderBO, false);

                // update the checksum (it will be persisted later)
                prodOrderBO.AllocationChecksum = checksum;
                // reset the flag  "ForceReallocation" (this is ONLY relevant in the MRP-Run, since it causes a REALLOCATION even if the allocationchecksum was unchanged by any means...)
                prodOrderBO.ForceReallocation = false;

                // The date range comes from the incoming orders, whose dates are the ones about to
                // be applied, not from the stored ones.
                ProductionOrdersObjectRow extBO = extProductionOrders[prodOrderBO.AbsoluteEntrySBO];
                if (extBO.BeginDate < firstDate)
                {
                    firstDate = extBO.BeginDate;
                }
                if (extBO.EndDate > lastDate)
                {
                    lastDate = extBO.EndDate;
                }
            }

            // Feature work-center limits must be in the cache before any allocation is made.
            LoadFeatureWorkCenterLimitsIntoCache(ref featureCodes);

            try
            {
                // Cache all existing allocations and capacities for the days between firstDate and lastDate of all production orders (plus one day on each side)
                List<BusinessObjectFramework.BxPPSResourceIdentifier> loadedResources = new List<BusinessObjectFramework.BxPPSResourceIdentifier>();
                // Loads one extra day on each side. Orders spanning day D to day D+3 load D-1 to
                // D+4, so segments next to the range are also known.
                ResourceAllocator.LoadAllAllocationsAndCapacities(App, featureCodes, firstDate.AddDays(-1d), lastDate.AddDays(1d), mrpDataHolder, loadedResources);

                // for each order...
                foreach (ProductionOrdersObjectRow prodOrderBO in bxProductionOrders)
                {
                    // A missing key in any incoming dictionary throws here and is wrapped by the
                    // catch below.
                    ProductionOrdersObjectRow bo = extProductionOrders[prodOrderBO.AbsoluteEntrySBO];
                    List<ProductionOrderOperationObjectRow> operations = extOperations[prodOrderBO.AbsoluteEntrySBO];
                    List<ResourceAllocationRow> allocations = extAllocations[prodOrderBO.AbsoluteEntrySBO];
                    List<ResourceCapacitySegmentRow> resources = extResources[prodOrderBO.AbsoluteEntrySBO];



                    // get the BO-Structure as tree
                    ProdOrderRPTreeNode rootNode = ProdOrderRPTreeNode.CreateProdOrderRPTree(App, ServiceManager, prodOrderBO, this);

                    // Set  Datetime and Operations-Allocations

                    prodOrderBO.BeginDate = bo.BeginDate;
                    // The order's header dates and times are taken from the incoming order.
                    prodOrderBO.BeginTime = bo.BeginTime;
                    prodOrderBO.EndDate = bo.EndDate;
                    prodOrderBO.EndTime = bo.EndTime;

                    prodOrderBO.EarliestBeginDate = bo.EarliestBeginDate;
                    prodOrderBO.EarliestBeginTime = bo.EarliestBeginTime;
                    prodOrderBO.EarliestEndDate = bo.EarliestEndDate;
                    prodOrderBO.EarliestEndTime = bo.EarliestEndTime;

                    prodOrderBO.PreferredBeginDate = bo.PreferredBeginDate;
                    prodOrderBO.PreferredBeginTime = bo.PreferredBeginTime;
                    prodOrderBO.PreferredEndDate = bo.PreferredEndDate;
                    prodOrderBO.PreferredEndTime = bo.PreferredEndTime;

                    prodOrderBO.LatestBeginDate = bo.LatestBeginDate;
                    prodOrderBO.LatestBeginTime = bo.LatestBeginTime;

                    // allow allocations for relevant operation lines...
                    foreach (ProductionOrders_LinesObjectRow linesRow in prodOrderBO.ProductionOrders_Lines)
                    {
                        // Only operation rows carry a schedule. Other BOM row types are skipped.
                        if (linesRow.RowType == VVBOMRowTypeEnum.Operation)
                        {
                            ProductionOrderOperationObjectRow operationBO = linesRow.ProductionOrdersOperation;

                            // search the ProdOrderRPTree node matching the BO
                            ProdOrderRPTreeNode poTreeNode = null;
                            foreach (ProdOrderRPTreeNode node in rootNode.AllNodesInPOFwd)
                            {
                                // The tree node is matched by SBO line number, and the first match
                                // wins.
                                if (node.POPosition.LineNumberSBO == linesRow.LineNumberSBO)
                                {
                                    poTreeNode = node;
                                    break;
                                }
                            }

                            ProductionOrderOperationObjectRow vv = null;
                            foreach (ProductionOrderOperationObjectRow operation in operations)
                            {
                                // The incoming operation is matched by operation Code.
                                if (operation.Code == operationBO.Code)
                                {
                                    vv = operation;
                                    break;
                                }
                            }
                            // An operation with no tree node or no incoming counterpart keeps its
                            // old dates and gets no allocations.
                            if (poTreeNode != null && vv != null)
                            {
                                // Setze die neuen Zeiten und Termine für den Auftragsvorgang
                                operationBO.Message = vv.Message;
                                // Marks the operation as scheduled from outside, after its message
                                // has been copied.
                                operationBO.Is3rdPartyScheduled = true;
                                operationBO.BeginDate = vv.BeginDate;
                                operationBO.BeginTime = vv.BeginTime;
                                operationBO.EndDate = vv.EndDate;
                                operationBO.EndTime = vv.EndTime;

                                operationBO.EarliestBeginDate = vv.EarliestBeginDate;
                                operationBO.EarliestBeginTime = vv.EarliestBeginTime;
                                operationBO.EarliestEndDate = vv.EarliestEndDate;
                                operationBO.EarliestEndTime = vv.EarliestEndTime;

                                operationBO.PreferredBeginDate = vv.PreferredBeginDate;
                                operationBO.PreferredBeginTime = vv.PreferredBeginTime;
                                operationBO.PreferredEndDate = vv.PreferredEndDate;
                                operationBO.PreferredEndTime = vv.PreferredEndTime;

                                operationBO.LatestBeginDate = vv.LatestBeginDate;
                                operationBO.LatestBeginTime = vv.LatestBeginTime;

                                operationBO.LatestEndDate = vv.LatestEndDate;
                                operationBO.LatestEndTime = vv.LatestEndTime;


                                // Create allocations only if the order is released
                                if ( prodOrderBO.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Released)
                                {
                                    // and there is no planning error
                                    if (BxCoreUtility.IsEmpty(operationBO.Message))
                                    {
                                        // ... create a list of proposed allocations
                                        List<ResourceAllocator.ProposedAlloc> proposedAllocs = new List<ResourceAllocator.ProposedAlloc>();
                                        // for each allocation of the operation of the order
                                        foreach (ResourceAllocationRow alloc in allocations)
                                        {
                                            // Allocations belong to the operation through its
                                            // Code, and segments belong to the allocation through
                                            // the allocation's Code.
                                            if (alloc.ProductionOrderOperationID == operationBO.Code)
                                            {
                                                foreach (ResourceCapacitySegmentRow res in resources)
                                                {
                                                    if (res.ResourceAllocationCode == alloc.Code)
                                                    {
                                                        // get the data from the resourcecapacity segment, what this order needs
                                                        string resValue = null;
                                                        string resShiftDay = null;
                                                        // Scaling is all zero and stays so for every type.
                                                        ResourceAllocator.WCScaling resScaling = new ResourceAllocator.WCScaling(0, 0, 0);
                                                        // An unhandled resource type leaves resValue and
                                                        // resShiftDay null.
                                                        switch (res.ResourceType)
                                                        {
                                                            case VVOperationResourceTypeEnum.WorkCenter:
                                                                resValue = res.WorkCenterCode;
                                                                resShiftDay = res.ShiftDay;
                                                                break;
                                                            case VVOperationResourceTypeEnum.Employee:
                                                                resValue = res.EmployeeResCode;
                                                                resShiftDay = res.ShiftDay;
                                                                break;
                                                            case VVOperationResourceTypeEnum.Tool:
                                                                resValue = res.ToolCode;
                                                                resShiftDay = res.ShiftDay;
                                                                break;
                                                            case VVOperationResourceTypeEnum.Constraint:
                                                                resValue = res.ConstraintCode;
                                                                resShiftDay = res.ShiftDay;
                                                                break;
                                                        }

                                                        // reuse existing "tools" (strictly speaking, the dates need no conversion anymore!)
                                                        alloc.FromDateTimeTrans = BxCoreUtility.JoinDateTimeComposite(alloc.DateFrom, alloc.TimeFrom);
                                                        // Start and end are joined into single date-times on
                                                        // the allocation row. The segment search and the
                                                        // proposal both use these values.
                                                        alloc.ToDateTimeTrans = BxCoreUtility.JoinDateTimeComposite(alloc.DateTo, alloc.TimeTo);

                                                        List<BusinessObjectFramework.BxPPSResourceIdentifier> resIds = new List<BusinessObjectFramework.BxPPSResourceIdentifier>();
                                                        resIds.Add(new BusinessObjectFramework.BxPPSResourceIdentifier(res.ResourceType, resValue));

                                                        // searching an exact free segment for a single resource at the starttime should be enough (since the planner found it)
                                                        List<ResourceCapacitySegmentManagerBase.CapacitySegment> resCaps = mrpDataHolder.CapSegManager.GetResourceSegmentsForDays(resIds, alloc.DateFrom, alloc.DateFrom, false, true, true);
                                                        ResourceCapacitySegmentManagerBase.CapacitySegment proposedCap = null;

                                                        // search a free, productive segment that is not part of an overtime segment
                                                        // and that covers the time span of the current allocation
                                                        foreach (ResourceCapacitySegmentManagerBase.CapacitySegment seg in resCaps)
                                                        {
                                                            // A segment qualifies when it is free, productive
                                                            // and not overtime, and fully covers the allocation.
                                                            // For example, 06:00 to 14:00 covers 08:00 to 10:00,
                                                            // but 12:00 to 15:00 does not cover 11:00 to 13:00.
                                                            // The first qualifying segment wins.
                                                            if (seg.IsFree && seg.IsProductive && !seg.IsOverTime)
                                                            {
                                                                if (seg.FromDateTime <= alloc.FromDateTimeTrans && seg.ToDateTime >= alloc.ToDateTimeTrans)
                                                                {
                                                                    proposedCap = seg;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        // if a free segment was found...
                                                        if (proposedCap != null)
                                                        {
                                                            // create a proposed allocation
                                                            ResourceAllocator.ProposedAlloc prop = new ResourceAllocator.ProposedAlloc(proposedCap, resScaling, resShiftDay, alloc.FromDateTimeTrans, alloc.ToDateTimeTrans, alloc.Duration, alloc.PlannedJob, 0, alloc.PlannedSetup, alloc.PlannedTeardown, alloc.PlannedQuantity);
                                                            // The proposal carries the chosen segment and the
                                                            // incoming times, duration, job, setup, teardown and
                                                            // quantity unchanged.
                                                            proposedAllocs.Add(prop);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // transfer the proposed allocations
                                        ResourceAllocator.AllocateProductionOrderUsingProposedAllocations(App, proposedAllocs, prodOrderBO, poTreeNode, mrpDataHolder, parameters, this, statistics);
                                    }
                                }
                            }
                        }
                    }

                    // take over allocation state and message
                    prodOrderBO.AllocationState = bo.AllocationState;
                    // The allocation state and message are taken from the incoming order after the
                    // bookings have been made.
                    prodOrderBO.AllocationMessage = bo.AllocationMessage;

                    // The order is marked Created and its missing-capacity note is cleared.
                    prodOrderBO.State = VVProductionOrderCreateStateEnum.Created;
                    // Bemerkungsfeld loeschen
                    prodOrderBO.MissingCapacity = "";

                    // update the production order
                    App.BLLModulesManager.GetBLLModule().ProdOrderUpdateWithProdOrderLines(App.DBConnectionParams, prodOrderBO, false, null, null);
                }

                // Segment changes are written once, after every order. An exception before this
                // point skips this commit, while orders handled earlier in the loop have already
                // been passed to the order update.
                CommitCapSegManagersChangesIntoDatabase(mrpDataHolder);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the localized MRP allocation message, and the
                // original exception is kept as the inner exception.
                throw new Exception(L.MRPAllocationError, ex);
            }
            finally
            {
                // Runs on success and on failure, so the caches never stay filled after this
                // method.
                ReleaseItemAndBOMCaches();
                ClearItemAndBOMCaches();
            }
        }

		#endregion ThirdPartyScheduling

		#endregion Methods ----------------------------------------
    }
}
