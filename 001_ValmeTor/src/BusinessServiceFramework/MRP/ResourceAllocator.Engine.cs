/*
 * Plans production orders against resource capacity and writes the results back onto the order,
 * its operations and their plans. GenerateResourceCapacities and LoadAllAllocationsAndCapacities
 * both gather resources through ResourceIdentifiersForFeatures. The first creates capacity
 * segments in the database; the second loads segments into the data holder's four segment
 * managers, which must happen before any allocation because the allocators read capacity from
 * those managers. AllocateProductionOrderAndSaveToMem picks a direction and calls AllocateTree,
 * which walks the tree's operations and calls AllocateOperation for each. AllocateOperation asks
 * an allocator algorithm for a proposal, and SaveProposedAllocations books it into the managers
 * and the holder's allocation table. CommitAllocations then writes the new rows to the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.BusinessObjectFramework;
using static BxPPSDataSets.BxPPSDataSet;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// The allocation runs: capacity generation and loading for the planned features, and the
    /// allocation of a production order's operations (its resource-planning tree) on the loaded
    /// capacity segments, backward from the due date, forward from the earliest date or from the
    /// preferred start. Proposals come from the operation allocator algorithms; accepted proposals
    /// take their capacity in the data holder's segment managers and become allocation rows there.
    /// </summary>
    public partial class ResourceAllocator
    {
        /// <summary>
        /// Creates the capacity segments up to the MRP window's end for every resource that has
        /// one of the features (work centers, employees, tools, capacity constraints).
        /// </summary>
        public static void GenerateResourceCapacities(BxPPSIDICore app, BxPPSSMForDBM sm, MRPParameters mrpParams, SortedList<string, string> features)
        {
            // One entry per resource type, in the order each type first appears, each holding that
            // type's codes. For example, work center A, employee E1, then work center B give
            // (WorkCenter: A, B) and (Employee: E1).
            List<KeyValuePair<VVOperationResourceTypeEnum, List<string>>> pairs = new List<KeyValuePair<VVOperationResourceTypeEnum, List<string>>>();
            foreach (BxPPSResourceIdentifier ri in ResourceIdentifiersForFeatures(app, features))
            {
                // A linear search over the list, which never holds more than one entry per
                // resource type.
                int i = pairs.FindIndex(p => p.Key == ri.ResourceType);
                if (i < 0)
                {
                    pairs.Add(new KeyValuePair<VVOperationResourceTypeEnum, List<string>>(ri.ResourceType, new List<string>()));
                    i = pairs.Count - 1;
                }
                // A code that is already listed under its type is not added a second time.
                if (!pairs[i].Value.Contains(ri.ResourceCode))
                    pairs[i].Value.Add(ri.ResourceCode);
            }
            // With no matching resources the BLL is not called at all. The window dates are cut to
            // whole days, so generation covers the days from FromDate through ToDate.
            if (pairs.Count > 0)
                app.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentsCreate(app.DBConnectionParams, pairs, mrpParams.FromDate.Date, mrpParams.ToDate.Date);
        }

        /// <summary>
        /// Loads the capacity segments (with the allocations they carry) of every resource having
        /// one of the features into the data holder's segment managers and lists the loaded
        /// resources in loadedResources (when given).
        /// </summary>
        public static void LoadAllAllocationsAndCapacities(BxPPSIDICore app, SortedList<string, string> features, DateTime fromDate, DateTime toDate, MRPDataHolder dholder, List<BxPPSResourceIdentifier> loadedResources)
        {
            List<BxPPSResourceIdentifier> resources = ResourceIdentifiersForFeatures(app, features);
            // The holder's resource list is replaced, not merged, on every call, and this happens
            // even when the list is empty. loadedResources is appended to and is never cleared
            // here.
            dholder.ResourceIdentifiers = resources;
            if (loadedResources != null)
                loadedResources.AddRange(resources);
            // With no resources the managers are left untouched, so any segments they already hold
            // stay loaded.
            if (resources.Count == 0)
                return;
            // The same mixed list, covering all resource types, is passed to each of the four
            // managers.
            foreach (ResourceCapacitySegmentManagerBase manager in new ResourceCapacitySegmentManagerBase[] { dholder.CapSegManager, dholder.CapSegManagerEmployee, dholder.CapSegManagerTool, dholder.CapSegManagerConstraint })
                manager.LoadResourceCapacitySegments(resources, fromDate, toDate);
        }

        /// <summary>Work centers, employees, tools and constraints that have one of the features.</summary>
        protected static List<BxPPSResourceIdentifier> ResourceIdentifiersForFeatures(BxPPSIDICore app, SortedList<string, string> features)
        {
            List<BxPPSResourceIdentifier> result = new List<BxPPSResourceIdentifier>();
            // The key joins the numeric resource type and the code. The same code under two types,
            // such as work center M1 and tool M1, is kept twice, but work center M1 found again
            // through a second feature is skipped.
            Set<string> seen = new Set<string>();
            Action<VVOperationResourceTypeEnum, string> add = (type, code) =>
            {
                // Empty codes are dropped, so rows without a resource code add nothing.
                if (!BxCoreUtility.IsEmpty(code) && !seen.Contains((int)type + "|" + code))
                {
                    seen.Add((int)type + "|" + code);
                    result.Add(new BxPPSResourceIdentifier(type, code));
                }
            };
            // A null feature list yields an empty result. LoadAllAllocationsAndCapacities then
            // clears the holder's resource list and returns.
            if (features == null)
                return result;
            var bll = app.BLLModulesManager.GetBLLModule();
            // Only the keys are read; the SortedList values play no part. The result is ordered by
            // feature, and within each feature by work centers, employees, tools and then
            // constraints.
            foreach (string feature in features.Keys)
            {
                foreach (WorkCenterFeaturesRow row in bll.WorkCenterFeaturesQueryWhere(app.DBConnectionParams, BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.WorkCenterFeatures.FeatureColumn, feature)))
                    add(VVOperationResourceTypeEnum.WorkCenter, row.WorkCenter);
                foreach (EmployeeFeaturesRow row in bll.EmployeeFeaturesQueryWhereOrderBy(app.DBConnectionParams, BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.EmployeeFeatures.FeatureColumn, feature), null))
                    add(VVOperationResourceTypeEnum.Employee, row.EmployeeResCode);
                foreach (ToolRow row in bll.ToolsQueryForFeature(app.DBConnectionParams, feature, true))
                    add(VVOperationResourceTypeEnum.Tool, row.Code);
                foreach (ConstraintRow row in bll.ConstraintsQueryForFeature(app.DBConnectionParams, feature, true))
                    add(VVOperationResourceTypeEnum.Constraint, row.Code);
            }
            return result;
        }

        /// <summary>
        /// Allocates a production order with the given strategy and keeps the result in the data
        /// holder. CalculateDates only computes the order's latest (backward from due), earliest
        /// and preferred dates; the other strategies take the capacity. A missing tree is built
        /// from the order and registered in the data holder.
        /// </summary>
        public static void AllocateProductionOrderAndSaveToMem(BxPPSIDICore app, BxPPSSMForDBM sm, ProductionOrdersObjectRow prodOrder, MRPParameters mrpParams,
            MRPDataHolder dholder, IMRPItemDBCache dcache, BxPPSMRPStatistics stats, BxPPSBSMRP.AllocationStrategyTypeEnum strategy, ProdOrderRPTreeNode rootNode)
        {
            if (rootNode == null)
            {
                // The tree is built only when the caller passes none. A tree the caller passes in
                // is used as given and is not registered in the holder again.
                rootNode = ProdOrderRPTreeNode.CreateProdOrderRPTree(app, sm, prodOrder, dcache);
                if (rootNode == null)
                {
                    // No line of the order makes a node (by-products only, or closed operations). It gets the placeholder of an
                    // order without lines, so the callers that read its tree back (the reallocation of planned orders) find one.
                    List<ProdOrderRPTreeNode> nodes = new List<ProdOrderRPTreeNode>();
                    // The placeholder is a single root node with no position. Only its forward
                    // node list is set; AllocateTree treats the unset reverse list as empty.
                    rootNode = new ProdOrderRPTreeNode(prodOrder, null, 0, nodes);
                    nodes.Add(rootNode);
                    rootNode.AllNodesInPOFwd = nodes;
                }
                // The tree is registered before any allocation runs, so it is in the holder even
                // if an allocation throws.
                dholder.AddProductionOrderWithRPTree(prodOrder, rootNode);
            }
            switch (strategy)
            {
                // The order of these three calls matters. The preferred run reads LatestBeginDate,
                // which the backward run has just written. All three pass save = false, so none of
                // them takes capacity, and each sees the same free capacity.
                case BxPPSBSMRP.AllocationStrategyTypeEnum.CalculateDates:
                    AllocateProductionOrderUsingRPTree(app, prodOrder, rootNode, mrpParams, dholder, dcache, stats, false);
                    AllocateProductionOrderUsingRPTreeEarliest(app, prodOrder, rootNode, mrpParams, dholder, dcache, stats, false);
                    AllocateProductionOrderUsingRPTreePreferred(app, prodOrder, rootNode, mrpParams, dholder, dcache, stats, false);
                    break;
                // Only the branch that passes save = true takes capacity. Without an earlier
                // backward run, the preferred start falls back to the due date, because
                // LatestBeginDate is still null.
                case BxPPSBSMRP.AllocationStrategyTypeEnum.AllocateFromEarliest:
                    AllocateProductionOrderUsingRPTreeEarliest(app, prodOrder, rootNode, mrpParams, dholder, dcache, stats, true);
                    break;
                case BxPPSBSMRP.AllocationStrategyTypeEnum.AllocateFromPreferred:
                    AllocateProductionOrderUsingRPTreePreferred(app, prodOrder, rootNode, mrpParams, dholder, dcache, stats, true);
                    break;
                // Covers the due-date strategy and any value not listed above.
                default:
                    AllocateProductionOrderUsingRPTree(app, prodOrder, rootNode, mrpParams, dholder, dcache, stats, true);
                    break;
            }
            // Commits happen only after a run that took capacity, only when the parameters ask for
            // it, and only for orders with a non-negative AbsoluteEntrySBO. Any other order's
            // allocations stay in memory only.
            if (strategy != BxPPSBSMRP.AllocationStrategyTypeEnum.CalculateDates && mrpParams.CommitAllocations && prodOrder.AbsoluteEntrySBO >= 0)
                CommitAllocations(app, dholder, prodOrder);
        }

        /// <summary>
        /// Stores the order's new allocations (those added to the data holder since the last
        /// commit) in one transaction; a failure stores none. Simulations and MRP runs keep them in
        /// memory only (CommitAllocations off).
        /// </summary>
        protected static void CommitAllocations(BxPPSIDICore app, MRPDataHolder dholder, ProductionOrdersObjectRow prodOrder)
        {
            // The rows are picked by their Added state and this order's doc entry. Rows that an
            // earlier commit has already accepted, and rows of other orders, are left out.
            List<ResourceAllocationRow> rows = dholder.ResourceAllocations.Rows.Cast<ResourceAllocationRow>()
                .Where(r => r.RowState == DataRowState.Added && r.ProductionOrderDocEntry == prodOrder.AbsoluteEntrySBO).ToList();
            if (rows.Count == 0)
                return;
            var bll = app.BLLModulesManager.GetBLLModule();
            // All rows go through one transaction, so the database receives either all of them or
            // none.
            using (BxIADONETTransaction tx = bll.StartADONETTransaction())
            {
                try
                {
                    foreach (ResourceAllocationRow row in rows)
                        bll.ResourceAllocationCreateInner(tx, row);
                    tx.Commit();
                }
                catch (Exception e)
                {
                    // On failure the transaction is rolled back and the error is rethrown with the
                    // same message. The rows keep their Added state, so a later commit would try
                    // them again.
                    tx.Rollback();
                    throw new Exception(e.Message, e);
                }
            }
            // Rows are accepted only after a successful commit, which keeps a repeated call from
            // inserting them twice.
            foreach (ResourceAllocationRow row in rows)
                row.AcceptChanges();
        }

        /// <summary>Backward from the order's due date; sets the latest dates (and, with save, takes the capacity).</summary>
        public static void AllocateProductionOrderUsingRPTree(BxPPSIDICore app, ProductionOrdersObjectRow prodOrder, ProdOrderRPTreeNode rootNode, MRPParameters mrpParams,
            MRPDataHolder dholder, IMRPItemDBCache dcache, BxPPSMRPStatistics stats, bool save)
        {
            // !save marks a run that only computes dates.
            if (stats != null) stats.Allocation.LogAllocateToDueDateStart(prodOrder, !save);
            DateTime due = BxCoreUtility.JoinDateTimeComposite(prodOrder.DueDateSBO, prodOrder.DueTime);
            DateTime begin, end;
            // Going backward, the cursor starts at the due date and moves earlier through the
            // operations in reverse line order.
            AllocateTree(app, prodOrder, rootNode, mrpParams, dholder, dcache, stats, false, due, save, VVAllocationStrategyEnum.ToDuedate, out begin, out end);
            // The latest begin is written even when save is false, because the dates-only run
            // exists to produce it. The end of a backward run is the due side and is not stored.
            prodOrder.LatestBeginDate = begin.SplitDateTimeIntoDatePart();
            prodOrder.LatestBeginTime = begin.SplitDateTimeIntoTimePart();
            if (stats != null) stats.Allocation.LogAllocateToDueDateEnd(prodOrder, !save);
        }

        /// <summary>Forward from now (plus the configured lead) or the MRP start; sets the earliest dates.</summary>
        public static void AllocateProductionOrderUsingRPTreeEarliest(BxPPSIDICore app, ProductionOrdersObjectRow prodOrder, ProdOrderRPTreeNode rootNode, MRPParameters mrpParams,
            MRPDataHolder dholder, IMRPItemDBCache dcache, BxPPSMRPStatistics stats, bool save)
        {
            // The earliest run always starts from EarliestStart, whatever the order's own dates
            // are.
            DateTime from = EarliestStart(mrpParams);
            if (stats != null) stats.Allocation.LogAllocateFromEarliestStart(prodOrder, !save, from);
            DateTime begin, end;
            // Unlike the backward run, a forward run stores both begin and end as the order's
            // earliest dates.
            AllocateTree(app, prodOrder, rootNode, mrpParams, dholder, dcache, stats, true, from, save, VVAllocationStrategyEnum.Earliest, out begin, out end);
            prodOrder.EarliestBeginDate = begin.SplitDateTimeIntoDatePart();
            prodOrder.EarliestBeginTime = begin.SplitDateTimeIntoTimePart();
            prodOrder.EarliestEndDate = end.SplitDateTimeIntoDatePart();
            prodOrder.EarliestEndTime = end.SplitDateTimeIntoTimePart();
            if (stats != null) stats.Allocation.LogAllocateFromEarliestEnd(prodOrder, !save);
        }

        /// <summary>
        /// Forward from the preferred start: the latest begin moved earlier by the safe completion
        /// share of the order's duration (latest begin to due), but never before the earliest start.
        /// </summary>
        public static void AllocateProductionOrderUsingRPTreePreferred(BxPPSIDICore app, ProductionOrdersObjectRow prodOrder, ProdOrderRPTreeNode rootNode, MRPParameters mrpParams,
            MRPDataHolder dholder, IMRPItemDBCache dcache, BxPPSMRPStatistics stats, bool save)
        {
            if (stats != null) stats.Allocation.LogAllocateFromPreferredStart(prodOrder, !save);
            DateTime due = BxCoreUtility.JoinDateTimeComposite(prodOrder.DueDateSBO, prodOrder.DueTime);
            // With no latest begin, latestBegin equals the due date. The duration is then zero,
            // and the preferred start is the due date, moved up to the earliest start if that is
            // later.
            DateTime latestBegin = BxCoreUtility.IsNullDate(prodOrder.LatestBeginDate) ? due : BxCoreUtility.JoinDateTimeComposite(prodOrder.LatestBeginDate, prodOrder.LatestBeginTime);
            // Worked example: due on day 10 and latest begin on day 6 give 4 days. With a factor
            // of 0.5, the safe share is 2 days and preferredOrig is day 4. If the earliest start
            // is day 5, the run starts on day 5.
            double prodDurationDays = (due - latestBegin).TotalDays;
            double safeDurationDays = prodDurationDays * PRODORDER_SAFECOMPLETIONFACTOR;
            DateTime preferredOrig = latestBegin.AddDays(-safeDurationDays);
            DateTime earliest = EarliestStart(mrpParams);
            DateTime preferred = preferredOrig < earliest ? earliest : preferredOrig;
            if (stats != null) stats.Allocation.LogAllocateFromPreferredDetails(prodOrder, latestBegin, due, prodDurationDays, safeDurationDays, preferredOrig, preferred, PRODORDER_SAFECOMPLETIONFACTOR);
            DateTime begin, end;
            AllocateTree(app, prodOrder, rootNode, mrpParams, dholder, dcache, stats, true, preferred, save, VVAllocationStrategyEnum.Preferred, out begin, out end);
            prodOrder.PreferredBeginDate = begin.SplitDateTimeIntoDatePart();
            prodOrder.PreferredBeginTime = begin.SplitDateTimeIntoTimePart();
            prodOrder.PreferredEndDate = end.SplitDateTimeIntoDatePart();
            prodOrder.PreferredEndTime = end.SplitDateTimeIntoTimePart();
            if (stats != null) stats.Allocation.LogAllocateFromPreferredEnd(prodOrder, !save);
        }

        /// <summary>
        /// Takes allocations found outside the engine (a third-party schedule) for one operation
        /// node: their capacity is taken and they become the operation's allocation rows.
        /// </summary>
        public static void AllocateProductionOrderUsingProposedAllocations(BxPPSIDICore app, List<ProposedAlloc> proposedAllocs, ProductionOrdersObjectRow prodOrder,
            ProdOrderRPTreeNode node, MRPDataHolder dholder, MRPParameters mrpParams, IMRPItemDBCache dcache, BxPPSMRPStatistics stats)
        {
            // With nothing proposed, nothing changes, not even the operation's dates.
            if (proposedAllocs == null || proposedAllocs.Count == 0)
                return;
            // The proposals are always booked and dated as if save were true. Strategy dates,
            // MRPResult, the operation's message and the order's state are not touched.
            SaveProposedAllocations(prodOrder, node, proposedAllocs, dholder, dcache);
            // The operation spans from the earliest proposal start to the latest proposal end
            // across all proposals, including those on different resources.
            DateTime begin = proposedAllocs.Min(pa => pa.FromDateTime), end = proposedAllocs.Max(pa => pa.ToDateTime);
            SetOperationDates(node, begin, end, true);
            if (stats != null) stats.Allocation.LogProposedAllocations(node, proposedAllocs);
        }

        protected static DateTime EarliestStart(MRPParameters mrpParams)
        {
            // DateNow, when set, replaces the clock, so runs and simulations can be repeated.
            DateTime now = BxCoreUtility.IsNullDate(mrpParams.DateNow) ? DateTime.Now : mrpParams.DateNow;
            // Example: with now at 08:00 and a lead of 2 hours, from is 10:00. If StartDate is the
            // next day, the result is StartDate.
            DateTime from = now.AddHours(EARLIESTALLOCATIONFROMNOWHOURS);
            return mrpParams.StartDate > from ? mrpParams.StartDate : from;
        }

        /// <summary>
        /// Allocates the open operations of the tree one after the other (forward in line order,
        /// backward in reverse line order), each starting where the previous one ended (plus its
        /// after time) or ending where the next one began (minus its before time). An operation
        /// that cannot be allocated gets MRPResult 1 and its message, the order state Problem.
        /// </summary>
        protected static void AllocateTree(BxPPSIDICore app, ProductionOrdersObjectRow prodOrder, ProdOrderRPTreeNode rootNode, MRPParameters mrpParams,
            MRPDataHolder dholder, IMRPItemDBCache dcache, BxPPSMRPStatistics stats, bool isForward, DateTime startPoint, bool save,
            VVAllocationStrategyEnum strategy, out DateTime begin, out DateTime end)
        {
            BxPPSConfigService config = app.ServiceManager.ConfigService;
            DateTime now = BxCoreUtility.IsNullDate(mrpParams.DateNow) ? DateTime.Now : mrpParams.DateNow;
            // The cursor is the point where the next operation starts (forward) or ends
            // (backward). begin and end stay at the start point when no operation is processed.
            DateTime cursor = startPoint;
            begin = end = startPoint;
            bool hasError = false, hasOperation = false;
            // The reverse list is used for backward runs, so the last operation is placed first
            // against the due date.
            List<ProdOrderRPTreeNode> nodes = (isForward ? rootNode.AllNodesInPOFwd : rootNode.AllNodesInPOReverse) ?? new List<ProdOrderRPTreeNode>();
            // Material nodes that already got their due date from their operation are recorded
            // here, so the final loop does not overwrite them with the order's begin.
            List<ProdOrderRPTreeNode> consumed = new List<ProdOrderRPTreeNode>();
            foreach (ProdOrderRPTreeNode node in nodes)
            {
                // Nodes that are not operations, or have no operation row, neither get dates nor
                // move the cursor.
                if (!node.IsOperation || node.POPosition == null || node.POPosition.ProductionOrdersOperation == null)
                    continue;
                ProductionOrderOperationObjectRow op = node.POPosition.ProductionOrdersOperation;
                // A closed operation is skipped completely: it gets no dates, and the cursor
                // passes over it unchanged.
                if (op.State == VVOperationLineStateEnum.Closed)
                    continue;
                DateTime opBegin, opEnd;
                string error = null;
                // A pinned operation starts at its pinned start whatever the direction.
                bool pinned = op.IsPinned && !BxCoreUtility.IsNullDate(op.PinnedStartDate);
                // A pinned operation is placed forward even in a backward run. In that case its
                // begin, minus its before time, becomes the end point for the operation before it.
                bool opForward = pinned || isForward;
                DateTime opStart = pinned ? BxCoreUtility.JoinDateTimeComposite(op.PinnedStartDate, op.PinnedStartTime) : cursor;
                // This branch takes no capacity and creates no allocation rows; only the
                // operation's dates come from the outsourcing working time.
                if (op.IsOutsourced && op.InHouseQuantity <= 0)
                {
                    // Fully outsourced: the supplier's working time instead of own capacity.
                    DateTime other = dcache.AddOrSubtractWorkTimeOutsourcing(mrpParams, opStart, opForward, false);
                    opBegin = opForward ? opStart : other;
                    opEnd = opForward ? other : opStart;
                }
                else if (!AllocateOperation(app, config, prodOrder, node, mrpParams, dholder, dcache, stats, opForward, opStart, now, save, out opBegin, out opEnd, out error))
                {
                    // Any failed operation marks the whole order as Problem when the run saves.
                    hasError = true;
                    node.ResPlan.MRPResult = 1;
                    op.Message = error;
                    if (stats != null)
                    {
                        stats.Allocation.LogAllocationError(node, cursor, cursor, error);
                        stats.Allocation.LogProdOrderOperationAllocationErrorMessage(node, error, strategy);
                        if (save)
                            stats.AddMissingCapacity(MissingCapacity(prodOrder, node, op, strategy, opForward ? opStart : now, opForward ? mrpParams.ToDate : opStart, opStart));
                    }
                    // The operation keeps a zero-length slot so the following ones still get dates.
                    opBegin = opEnd = opStart;
                }
                else
                {
                    // A success clears the result and message left by an earlier failed run.
                    node.ResPlan.MRPResult = 0;
                    op.Message = "";
                }
                // The operation's own dates move only in a saving run, but its strategy dates are
                // written in every run. This is how the dates-only runs fill in latest, earliest
                // and preferred.
                SetOperationDates(node, opBegin, opEnd, save);
                SetStrategyDates(node, op, opBegin, opEnd, strategy);
                // The materials it consumes (whose lines name it as their operation) are demanded when it begins.
                foreach (ProdOrderRPTreeNode input in node.DependsOnNodes.FindAll(n => !n.IsOperation && n.ResPlan != null))
                {
                    consumed.Add(input);
                    // A material plan that the run already holds keeps its due date, even when it
                    // belongs to this operation.
                    if (save && !dholder.ResourcePlanArray.Contains(input.ResPlan))
                        input.ResPlan.DueDateTime = opBegin;
                }
                if (isForward)
                {
                    // Forward: the next operation may start only after this one ends plus
                    // AfterTime seconds. begin is the smallest begin seen, since a pinned
                    // operation can start before the ones before it. end is the last operation's
                    // end.
                    cursor = opEnd.AddSeconds(node.AfterTime);
                    if (!hasOperation || opBegin < begin) begin = opBegin;
                    end = opEnd;
                }
                else
                {
                    // Backward: the previous operation must end by this begin minus BeforeTime
                    // seconds. For example, an operation running 14:00–16:00 with BeforeTime 1800
                    // moves the cursor to 13:30. end keeps the latest end, and begin becomes the
                    // begin of the operation placed last.
                    cursor = opBegin.AddSeconds(-node.BeforeTime);
                    if (!hasOperation || opEnd > end) end = opEnd;
                    begin = opBegin;
                }
                hasOperation = true;
            }
            // This applies when no operation was processed: none in the tree, or all of them
            // closed or without an operation row.
            if (!hasOperation)
            {
                // Without operations the order takes the product's lead time.
                BxPPSDataObjectSet.ItemsObjectRow item = dcache.GetItemRow(prodOrder.ItemNoSBO);
                // Without an item row, begin and end both stay at the start point, so the order
                // gets zero length.
                if (item != null)
                {
                    DateTime other = dcache.AddOrSubtractLeadTimeProducedItem(item, startPoint, mrpParams.CompanyHolidaysCode, isForward, mrpParams);
                    begin = isForward ? startPoint : other;
                    end = isForward ? other : startPoint;
                }
            }
            // The materials no operation consumes (all of an order without operations) are demanded when its production begins
            // (those the run already holds keep their place).
            foreach (ProdOrderRPTreeNode node in nodes)
                if (save && node.ResPlan != null && (!hasOperation || !node.IsOperation) && !consumed.Contains(node) && !dholder.ResourcePlanArray.Contains(node.ResPlan))
                    node.ResPlan.DueDateTime = begin;
            // The order's own dates and allocation state change only in a run that took capacity.
            if (save)
            {
                prodOrder.AllocateBeginDT = begin;
                prodOrder.AllocateEndDT = end;
                prodOrder.BeginDate = begin.SplitDateTimeIntoDatePart();
                prodOrder.BeginTime = begin.SplitDateTimeIntoTimePart();
                prodOrder.EndDate = end.SplitDateTimeIntoDatePart();
                prodOrder.EndTime = end.SplitDateTimeIntoTimePart();
                prodOrder.AllocationState = hasError ? VVProductionOrderAllocationStateEnum.Problem : VVProductionOrderAllocationStateEnum.Normal;
            }
        }

        /// <summary>The missing capacity of an operation that could not be allocated between from and to: all of its time (in hours) on its work center feature.</summary>
        protected static MissingCapacityReportObjectRow MissingCapacity(ProductionOrdersObjectRow prodOrder, ProdOrderRPTreeNode node, ProductionOrderOperationObjectRow op,
            VVAllocationStrategyEnum strategy, DateTime from, DateTime to, DateTime schedule)
        {
            // There is no work center requirement when wcReq is null; the report row then carries
            // a null feature but still reports the work center type.
            ProductionOrderOperationResourceRequirementsObjectRow wcReq = op.ResourceRequirements.FindRowByResourceTypeWorkCenter();
            // Durations are in seconds. Setup 1800, quantity 10 at job time 360, and teardown 1800
            // give 7200 s, which is 2 hours. Since nothing was allocated, the estimated need and
            // the missing amount are the same.
            decimal hours = (node.ResPlan.SetupDuration + node.ResPlan.JobQuantity * node.ResPlan.JobTime + node.ResPlan.TeardownDuration) / 3600m;
            return new MissingCapacityReportObjectRow
            {
                AllocationStrategy = strategy,
                EstimatedCapacityNeededHours = hours,
                MissingCapacityHours = hours,
                Feature = wcReq == null ? null : wcReq.Feature,
                ResourceType = VVOperationResourceTypeEnum.WorkCenter,
                OperationCode = op.OperationCode,
                OperationName = op.OperationName,
                PlannedQuantity = op.PlannedQuantity,
                ProductCode = prodOrder.ItemNoSBO,
                ProductionOrderDocEntry = prodOrder.AbsoluteEntrySBO,
                ProductionOrderDocNumber = prodOrder.DocumentNumberSBO,
                ProductionOrderDocLine = node.POPosition.LineNumberSBO,
                ProductionOrderDueDate = prodOrder.DueDateSBO,
                ProductionOrderDueTime = prodOrder.DueTime,
                FromDate = from.Date,
                FromTime = from.SplitDateTimeIntoTimePart(),
                ToDate = to.Date,
                ToTime = to.SplitDateTimeIntoTimePart(),
                ScheduleDate = schedule.Date,
                ScheduleTime = schedule.SplitDateTimeIntoTimePart()
            };
        }

        /// <summary>
        /// One operation: its work center candidates (the preferred one only when mandatory), the
        /// other resources by feature, the proposal of the (non-)parallel allocator and, with save,
        /// the proposal taken into the data holder.
        /// </summary>
        protected static bool AllocateOperation(BxPPSIDICore app, BxPPSConfigService config, ProductionOrdersObjectRow prodOrder, ProdOrderRPTreeNode node, MRPParameters mrpParams,
            MRPDataHolder dholder, IMRPItemDBCache dcache, BxPPSMRPStatistics stats, bool isForward, DateTime cursor, DateTime now, bool save,
            out DateTime opBegin, out DateTime opEnd, out string error)
        {
            ProductionOrderOperationObjectRow op = node.POPosition.ProductionOrdersOperation;
            // A failure hands back a zero-length span at the cursor; AllocateTree then resets both
            // ends to the operation's start.
            opBegin = opEnd = cursor;
            error = null;
            ProductionOrderOperationResourceRequirementsObjectRow wcReq = op.ResourceRequirements.FindRowByResourceTypeWorkCenter();
            if (wcReq == null)
            {
                // Line numbers in messages are one-based, hence the +1. This same message is used
                // for every failure that has no specific error from the allocator.
                error = BxPPSLocalization.L.LineLineNumberCannotAllocateWorkCenterForFormat(node.POPosition.VisualOrderSBO + 1, op.OperationCode);
                return false;
            }
            // A mandatory resource with a preferred work center limits the search to that one work
            // center. Otherwise every active, allocatable work center with the feature is a
            // candidate.
            List<string> wcCodes = wcReq.IsMandatoryResource && !BxCoreUtility.IsEmpty(wcReq.PreferredWorkCenter)
                ? new List<string> { wcReq.PreferredWorkCenter }
                : dcache.GetActiveAndAllocatableWCIDsForResourceFeatures(app, wcReq.Feature, false);
            if (wcCodes == null || wcCodes.Count == 0)
            {
                error = BxPPSLocalization.L.LineLineNumberCannotAllocateWorkCenterForFormat(node.POPosition.VisualOrderSBO + 1, op.OperationCode);
                return false;
            }
            List<BxPPSResourceIdentifier> wcIds = wcCodes.Select(c => new BxPPSResourceIdentifier(VVOperationResourceTypeEnum.WorkCenter, c)).ToList();

            // Maps resource type to feature to candidate resources. A type and feature pair is
            // looked up once, however many requirements share it.
            BxDictionary<VVOperationResourceTypeEnum, BxDictionary<string, List<BxPPSResourceIdentifier>>> byFeature = new BxDictionary<VVOperationResourceTypeEnum, BxDictionary<string, List<BxPPSResourceIdentifier>>>();
            foreach (ProductionOrderOperationResourceRequirementsObjectRow req in op.ResourceRequirements.FindRowsByResourceTypeNotWorkCenter(false))
            {
                BxDictionary<string, List<BxPPSResourceIdentifier>> features;
                if (!byFeature.TryGetValue(req.ResourceType, out features))
                    byFeature.Add(req.ResourceType, features = new BxDictionary<string, List<BxPPSResourceIdentifier>>());
                if (features.ContainsKey(req.Feature))
                    continue;
                List<string> codes;
                // Employees come from the cache, while tools and constraints are queried from the
                // database for each operation. Every type other than employee and tool goes to the
                // constraint query.
                if (req.ResourceType == VVOperationResourceTypeEnum.Employee)
                    codes = dcache.GetActiveAndAllocatableEmpIDsForResourceFeatures(app, req.Feature);
                else if (req.ResourceType == VVOperationResourceTypeEnum.Tool)
                    codes = app.BLLModulesManager.GetBLLModule().ToolsQueryForFeature(app.DBConnectionParams, req.Feature, true).Cast<ToolRow>().Select(r => r.Code).ToList();
                else
                    codes = app.BLLModulesManager.GetBLLModule().ConstraintsQueryForFeature(app.DBConnectionParams, req.Feature, true).Cast<ConstraintRow>().Select(r => r.Code).ToList();
                features.Add(req.Feature, codes.Select(c => new BxPPSResourceIdentifier(req.ResourceType, c)).ToList());
            }

            SResPlan plan = node.ResPlan;
            // This is the shortest job in seconds: for example, a minimum of 5 units at 60 s each
            // gives 300 s.
            decimal minJobDuration = op.MinJobQuantity * plan.JobTime;
            // Quantities are allocated in steps of the order's operation granularity (else whole units, or less for a smaller quantity).
            decimal quantityStep = prodOrder.OperationGranularity > 0 ? prodOrder.OperationGranularity : Math.Min(1m, plan.JobQuantity);
            // A MaxParallelOperations of zero or below counts as one.
            OperationParams opParams = new OperationParams(op.ResourceRequirements, byFeature, plan.JobQuantity, quantityStep, plan.SafetyDuration, plan.SetupDuration,
                plan.JobTime, plan.TeardownDuration, minJobDuration, node.AllocationWindow, op.OperationBreak, Math.Max(1, op.MaxParallelOperations));

            // Forward, the search runs from the cursor up to the later of the MRP end and the
            // cursor, plus the forward margin. Backward, the operation must end by the cursor, and
            // the search goes back by the seek-back margin but never before now. For example, with
            // a cursor 3 days ahead and a margin of 10 days, the backward limit is now.
            DateTime earliest = isForward ? cursor : now;
            DateTime latest = cursor;
            DateTime limit = isForward
                ? (mrpParams.ToDate > cursor ? mrpParams.ToDate : cursor).AddDays(ALLOCATION_SEEKFORWARDFROMDUEMAXDAYS)
                : (cursor.AddDays(-ALLOCATION_SEEKBACKMAXDAYS) > now ? cursor.AddDays(-ALLOCATION_SEEKBACKMAXDAYS) : now);
            // A backward operation that would have to end at or before now has no room left. This
            // happens, for example, once earlier operations have pushed the cursor into the past,
            // and the allocator is not called.
            if (!isForward && cursor <= now)
            {
                error = BxPPSLocalization.L.LineLineNumberCannotAllocateWorkCenterForFormat(node.POPosition.VisualOrderSBO + 1, op.OperationCode);
                return false;
            }
            if (stats != null)
            {
                stats.Allocation.LogAllocationStartParamsDetailed(node, opParams.QuantityStep, opParams.JobTime, opParams.MinimumJobDurationNoScaling, (int)op.OperationBreak, op.IsParallelOperation, plan.JobQuantity);
                stats.Allocation.LogAllocationStartParams(node, wcCodes, wcReq.PreferredWorkCenter, wcReq.IsMandatoryResource, earliest, isForward ? limit : cursor, isForward);
            }

            WCScalingTable scaling = dcache.GetWCScalingTableForFeature(wcReq.Feature);
            BxPPSBSMRP.FeatureLimitGroup limitGroup = dcache.GetSingleFeatureLimitGroupForWorkCenterList(wcCodes);
            OperationAllocatorAlgorithm.AllocationStrategyRunStats runStats;
            List<ProposedAlloc> proposal;
            // Both allocators receive the four shared segment managers and read free capacity from
            // them. earliest and latest are passed by reference, but their returned values are not
            // read again here. Only the parallel allocator takes a thread count.
            if (op.IsParallelOperation)
                proposal = OperationAllocatorAlgorithmParallel.PerformAllocation(config, dholder.CapSegManager, dholder.CapSegManagerEmployee, dholder.CapSegManagerTool, dholder.CapSegManagerConstraint,
                    scaling, wcIds, wcReq.PreferredWorkCenter, opParams, isForward, ref earliest, ref latest, mrpParams.FromDate, mrpParams.ToDate, now, limit,
                    plan.AllowOvertimeAllocation, opParams.MaxThreads, out error, limitGroup, out runStats);
            else
                proposal = OperationAllocatorAlgorithmNonParallel.PerformAllocation(config, dholder.CapSegManager, dholder.CapSegManagerEmployee, dholder.CapSegManagerTool, dholder.CapSegManagerConstraint,
                    scaling, wcIds, wcReq.PreferredWorkCenter, opParams, isForward, ref earliest, ref latest, mrpParams.FromDate, mrpParams.ToDate, now, limit,
                    plan.AllowOvertimeAllocation, out error, limitGroup, out runStats);
            // An empty proposal is a failure. The allocator's own error is kept when it gives one.
            if (proposal == null || proposal.Count == 0)
            {
                if (BxCoreUtility.IsEmpty(error))
                    error = BxPPSLocalization.L.LineLineNumberCannotAllocateWorkCenterForFormat(node.POPosition.VisualOrderSBO + 1, op.OperationCode);
                return false;
            }
            // The operation spans the whole proposal, across all resources and any parallel slots.
            opBegin = proposal.Min(pa => pa.FromDateTime);
            opEnd = proposal.Max(pa => pa.ToDateTime);
            if (stats != null)
                stats.Allocation.LogProposedAllocations(node, proposal);
            // Without save, the proposal is dropped and the managers stay unchanged, which keeps
            // the dates-only runs independent of each other.
            if (save)
                SaveProposedAllocations(prodOrder, node, proposal, dholder, dcache);
            return true;
        }

        /// <summary>
        /// Takes each proposal's capacity in the segment manager of its resource type (an amount
        /// on employees, tools and constraints, the time span on work centers) and adds the
        /// allocation row, linked to the taken segments by its code.
        /// </summary>
        protected static void SaveProposedAllocations(ProductionOrdersObjectRow prodOrder, ProdOrderRPTreeNode node, List<ProposedAlloc> proposal, MRPDataHolder dholder, IMRPItemDBCache dcache)
        {
            // The operation row can be missing here (for example, for externally proposed
            // allocations), so the operation fields further down are filled only when it exists.
            ProductionOrderOperationObjectRow op = node.POPosition != null ? node.POPosition.ProductionOrdersOperation : null;
            foreach (ProposedAlloc pa in proposal)
            {
                ResourceCapacitySegmentManagerBase.CapacitySegment seg = pa.Segment;
                // Collects the segments the manager marks as used, so they can be linked to this
                // proposal's allocation row.
                List<ResourceCapacitySegmentManagerBase.CapacitySegment> taken = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();
                switch (seg.ResourceTypeEn)
                {
                    // Employees, tools and constraints are booked as an amount over the proposal's
                    // time span, so one segment can serve several allocations.
                    case VVOperationResourceTypeEnum.Employee:
                        dholder.CapSegManagerEmployee.ChangeAmountFromCapacitySegment(seg, pa.FromDateTime, pa.ToDateTime, taken, pa.Amount);
                        break;
                    case VVOperationResourceTypeEnum.Tool:
                        dholder.CapSegManagerTool.ChangeAmountFromCapacitySegment(seg, pa.FromDateTime, pa.ToDateTime, taken, pa.Amount);
                        break;
                    case VVOperationResourceTypeEnum.Constraint:
                        dholder.CapSegManagerConstraint.ChangeAmountFromCapacitySegment(seg, pa.FromDateTime, pa.ToDateTime, taken, pa.Amount);
                        break;
                    default:
                        // Work centers are booked as time. An unlimited segment is not reduced and
                        // yields no taken segments, but the allocation row is still added.
                        if (!seg.IsUnlimited)
                            dholder.CapSegManager.TakeFromFreeCapacitySegment(seg, pa.FromDateTime, pa.ToDateTime, taken);
                        break;
                }

                ResourceAllocationRow row = dholder.NewResourceAllocationRow();
                // The code comes from the run's MRP sequence and is also what links the taken
                // segments to this row.
                row.Code = dcache.GetNextMRPSequence();
                row.Name = row.Code;
                row.AllocationType = VVAllocationTypeEnum.ResourceRequirements;
                row.OperationState = VVOperationResourceStateEnum.Plan;
                row.ResourceType = seg.ResourceTypeEn;
                row.WorkCenterCode = seg.WorkCenterCode;
                row.EmployeeResCode = seg.EmployeeResCode;
                row.ToolCode = seg.ToolCode;
                row.ConstraintCode = seg.ConstraintCode;
                row.ResourceCodeTrans = seg.ResourceCodeTrans;
                row.RequirementCode = pa.Code;
                row.DateFrom = pa.FromDateTime.Date;
                row.TimeFrom = pa.FromDateTime.SplitDateTimeIntoTimePart();
                row.DateTo = pa.ToDateTime.Date;
                row.TimeTo = pa.ToDateTime.SplitDateTimeIntoTimePart();
                row.FromDateTimeTrans = pa.FromDateTime;
                row.ToDateTimeTrans = pa.ToDateTime;
                row.Duration = pa.Duration;
                row.PlannedJob = pa.PlannedJobTimeSeconds;
                row.PlannedSafety = pa.PlannedSafetyTimeSeconds;
                row.PlannedSetup = pa.PlannedSetupTimeSeconds;
                row.PlannedTeardown = pa.PlannedTeardownTimeSeconds;
                row.PlannedQuantity = pa.PlannedQuantity;
                // The row stores the proposal's amount with its sign reversed.
                row.Amount = -pa.Amount;
                row.IsManual = false;
                row.ProductionOrderDocEntry = prodOrder.AbsoluteEntrySBO;
                row.ProductionOrderDocNum = prodOrder.DocumentNumberSBO;
                if (node.POPosition != null)
                    row.ProductionOrderDocLineID = node.POPosition.LineNumberSBO;
                if (op != null)
                {
                    row.ProductionOrderOperationID = op.Code;
                    row.OperationCodeTrans = op.OperationCode;
                }
                // Each taken segment records which allocation row uses it.
                foreach (ResourceCapacitySegmentManagerBase.CapacitySegment t in taken)
                    t.ResourceAllocationCode = row.Code;
                dholder.AddResourceAllocation(row);
            }
        }

        /// <summary>The allocated span becomes the operation's and its plan's begin and end (only when kept).</summary>
        protected static void SetOperationDates(ProdOrderRPTreeNode node, DateTime begin, DateTime end, bool save)
        {
            // Runs that only compute dates leave the operation's dates and its plan untouched.
            if (!save)
                return;
            node.ResPlan.BeginDateTime = begin;
            node.ResPlan.EndDateTime = end;
            // The plan's due point is set to the operation's end.
            node.ResPlan.DueDateTime = end;
            // When save is true, the caller must supply a node that has a position and an
            // operation row.
            ProductionOrderOperationObjectRow op = node.POPosition.ProductionOrdersOperation;
            op.BeginDate = begin.SplitDateTimeIntoDatePart();
            op.BeginTime = begin.SplitDateTimeIntoTimePart();
            op.EndDate = end.SplitDateTimeIntoDatePart();
            op.EndTime = end.SplitDateTimeIntoTimePart();
        }

        /// <summary>The strategy's dates of the operation and of its line plan (latest, earliest or preferred).</summary>
        protected static void SetStrategyDates(ProdOrderRPTreeNode node, ProductionOrderOperationObjectRow op, DateTime begin, DateTime end, VVAllocationStrategyEnum strategy)
        {
            // Plans that are not production order line plans get the operation's dates only.
            SResPlanProductionOrderLine plan = node.ResPlan as SResPlanProductionOrderLine;
            switch (strategy)
            {
                case VVAllocationStrategyEnum.Earliest:
                    op.EarliestBeginDate = begin.SplitDateTimeIntoDatePart(); op.EarliestBeginTime = begin.SplitDateTimeIntoTimePart();
                    op.EarliestEndDate = end.SplitDateTimeIntoDatePart(); op.EarliestEndTime = end.SplitDateTimeIntoTimePart();
                    if (plan != null) { plan.EarliestBeginDateTime = begin; plan.EarliestDueDateTime = end; }
                    break;
                case VVAllocationStrategyEnum.Preferred:
                    op.PreferredBeginDate = begin.SplitDateTimeIntoDatePart(); op.PreferredBeginTime = begin.SplitDateTimeIntoTimePart();
                    op.PreferredEndDate = end.SplitDateTimeIntoDatePart(); op.PreferredEndTime = end.SplitDateTimeIntoTimePart();
                    if (plan != null) { plan.PreferredBeginDateTime = begin; plan.PreferredDueDateTime = end; }
                    break;
                // Covers the due-date strategy and any value other than earliest and preferred.
                default:
                    op.LatestBeginDate = begin.SplitDateTimeIntoDatePart(); op.LatestBeginTime = begin.SplitDateTimeIntoTimePart();
                    op.LatestEndDate = end.SplitDateTimeIntoDatePart(); op.LatestEndTime = end.SplitDateTimeIntoTimePart();
                    if (plan != null) { plan.LatestBeginDateTime = begin; plan.LatestDueDateTime = end; }
                    break;
            }
        }
    }
}
