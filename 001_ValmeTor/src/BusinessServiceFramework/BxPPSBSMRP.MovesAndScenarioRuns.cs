/*
 * Moves the production orders of an MTO scenario to their earliest or latest dates. It walks the
 * order tree stored in the scenario's top-order-line reference rows, re-runs MRP for each order,
 * and shares each order's scheduled date with the next order through a dictionary keyed by doc
 * entry. It also reloads production orders for reallocation: pinned operations are unpinned and
 * work centers are forced. After MRP runs over the list, a callback re-pins those operations.
 * Smaller helpers free and commit the capacity segment managers and copy results into statistics
 * tables. Others pick a shift-change manager by resource type, re-run quotation scenarios, build
 * allocation error messages and map allocation strategy enums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BxLib;
using BxLibCore;
using System.Windows.Forms;
using BxExtensions;
using BxPPSDataSets;
using BxPPSBLLModules;
using BxPPSBOImplementations;
using ValmeTor.BusinessServiceFramework.MRP;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using ValmeTor.BusinessObjectFramework;
using BxDALInterfaces;
using System.Data;
using static BxPPSDataSets.BxPPSDataSet;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        /// <summary>
        /// Works bottom-up. It first filters the reference rows and frees their allocations. It
        /// then makes repeated passes and moves only orders that no remaining row names as its
        /// parent, so the deepest orders move first. It moves the top production order last.
        /// </summary>
        public void MoveMTOEarliest(string mtoScenario, DateTime beginDate, bool ignoreStartDate, BxPPSMRPStatistics mrpLog, global::ValmeTor.ValmeTor appUI, int? docFilter, int? lineFilter)
        {
            //Load number of rows in TopOrderLineReference table and TopOrderType
            OrderRecomTopOrderLinesReferenceDataTable refTable = App.BusinessTransactions.SOLReferences_QueryByMRPScenario(App.DBConnectionParams, mtoScenario);
            // An empty reference table leaves every order untouched.
            if (refTable.Rows.Count > 0)
            {
                // The top order type comes from the first row only, so every row of the scenario
                // is expected to share it.
                VVOrderTypeEnum topOrderType = refTable[0].TopOrderType;

                //variabel to check whether only one production order or one position order is to move
                int? moveMTOProdOrder = null;
                // When the first row has no top production order doc entry, the final top-order
                // move below is skipped.
                if (!refTable[0].IsTopProductionOrderDocEntryEmpty())
                {
                    moveMTOProdOrder = refTable[0].TopProductionOrderDocEntry;
                }

                //Remove unnecessary ProdOrder/SalesOrder (specified by docEntry)
                for (int i = refTable.Rows.Count - 1; i >= 0; i--)
                {
                    // The loop runs in reverse, so RemoveAt never shifts a row that has not been
                    // visited yet.
                    var r = refTable[i];
                    // A row is kept only if it is a production order. With docFilter set, its top
                    // doc entry for the current top order type must equal docFilter or be empty.
                    // With lineFilter set, TopOrderDocLine must match. Example: top type
                    // SalesOrder and docFilter 15 keeps rows with TopSalesOrderDocEntry 15 or
                    // empty, and drops rows with 16.
                    if (r.OrderType == VVOrderTypeEnum.ProductionOrder &&
                        (!docFilter.HasValue || //不用过滤
                            ((topOrderType != VVOrderTypeEnum.SalesOrder || r.IsTopSalesOrderDocEntryEmpty() || r.TopSalesOrderDocEntry == docFilter.Value) &&
                            (topOrderType != VVOrderTypeEnum.QuotationProd || r.IsTopSalesQuotationDocEntryEmpty() || r.TopSalesQuotationDocEntry == docFilter.Value) &&
                            (topOrderType != VVOrderTypeEnum.ProductionOrder || r.IsTopProductionOrderDocEntryEmpty() || r.TopProductionOrderDocEntry == docFilter.Value))) &&
                        (!lineFilter.HasValue || (r.TopOrderDocLine == lineFilter.Value)))
                    {
                        //keep this row
                    }
                    else
                    {
                        // The continue skips the allocation removal below, so dropped rows keep
                        // their allocations.
                        refTable.Rows.RemoveAt(i);
                        continue;
                    }

                    // Allocations of every kept order are removed before any order is moved, so
                    // the moves schedule against freed capacity.
                    if (!r.IsProductionOrderDocEntryEmpty())
                        RemoveAllocationsForReleasedProductionOrder(r.ProductionOrderDocEntry);
                }

                //Move the prod order to its earliest possible dates
                Dictionary<int, DateTime> prodOrderSyncDates = new Dictionary<int, DateTime>();
                // Each pass removes at least one row or ends the loop, so the loop stops after at
                // most as many passes as there are rows.
                for (; ; )
                {
                    bool orderFinished = true;
                    // The loop runs in reverse again, because moved rows are removed inside the
                    // same pass.
                    for (int i = refTable.Rows.Count - 1; i >= 0; i--)
                    {
                        // Find an order none of whose sub-orders is left in the table.
                        OrderRecomTopOrderLinesReferenceRow r = refTable[i];
                        // Rows lacking a production order or parent doc entry are never moved or
                        // removed here.
                        if (!r.IsProductionOrderDocEntryEmpty() && !r.IsParentProdOrderDocEntryEmpty())
                        {
                            int docEntry = r.ProductionOrderDocEntry;
                            int parDocEntry = r.ParentProdOrderDocEntry;
                            bool parentRemoved = true;
                            // parentRemoved stays true only when no other row still lists this
                            // order as its parent. Example: chain A→B→C where C is the deepest. C
                            // qualifies first; B qualifies once C's row is gone, which can happen
                            // later in the same pass if C sat at a higher index.
                            for (int j = 0; j < refTable.Rows.Count; j++)
                            {
                                OrderRecomTopOrderLinesReferenceRow rr = refTable[j];
                                if (j != i && !rr.IsParentProdOrderDocEntryEmpty() && rr.ParentProdOrderDocEntry == docEntry) 
                                {
                                    parentRemoved = false; 
                                    break; 
                                }
                            }
                            if (parentRemoved)
                            {
                                // Move this order
                                MoveOneEarliest(docEntry, parDocEntry, prodOrderSyncDates, beginDate, ignoreStartDate, mrpLog, appUI);

                                // Removing the row is what lets its parent qualify in a later
                                // check.
                                refTable.Rows.RemoveAt(i);
                                orderFinished = false;
                            }
                        }
                    }

                    // A pass that moved nothing ends the walk, even if unqualified rows remain.
                    if (orderFinished)
                    {
                        // Here, since no prod order can be deeper, we can move the top prod order.
                        if (topOrderType == VVOrderTypeEnum.ProductionOrder && moveMTOProdOrder.HasValue)
                        {
                            // The top order has no parent, so -1 is passed; this is the only place
                            // it moves in this method.
                            MoveOneEarliest(moveMTOProdOrder.Value, -1, prodOrderSyncDates, beginDate, ignoreStartDate, mrpLog, appUI);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reschedules one order backward from a due date and records its resulting start as the
        /// sync date for its children. Only planned or released orders are moved; a missing order
        /// or any other status does nothing and records no date.
        /// </summary>
        private void MoveOneLatest(int docEntry, int parentDocEntry, Dictionary<int, DateTime> prodOrderSyncDates, DateTime endDate, bool ignoreDueDate, BxPPSMRPStatistics mrpLog, global::ValmeTor.ValmeTor appUI)
        {
            //Load the prod order document
            ProductionOrdersRow po = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(App.DBConnectionParams, docEntry);
            // The order is copied into an object row, and the data row is deleted and released, so
            // all later work uses only myPO.
            ProductionOrdersObjectRow myPO = null;
            if (po != null)
            {
                myPO = new ProductionOrdersObjectRow();
                myPO.LoadFromDataRowWithAllProperties(po);
                po.Delete();
                po = null;
            }
            if (myPO != null && (myPO.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Planned ||
                myPO.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Released))
            {
                // Operation data is loaded onto the lines before MRP runs, and the reverse
                // scheduling strategy is set.
                LoadOperationData(myPO.ProductionOrders_Lines, App.DBConnectionParams);
                myPO.AllocationStrategy = VVAllocationStrategyEnum.ReverseScheduling;

                // If endDate is empty and due dates are not ignored, the order's own due date is
                // used. With ignoreDueDate set and no parent date, cdue stays empty.
                DateTime cdue = endDate;
                if (!ignoreDueDate && BxCoreUtility.IsEmpty(cdue))
                    cdue = BxCoreUtility.JoinDateTimeComposite(myPO.DueDateSBO, myPO.DueTime);

                DateTime certainParentSyncDate;
                // A child must finish by its parent's start. Example: the own due date is day 20
                // and the parent starts on day 15, so cdue becomes day 15.
                if (prodOrderSyncDates.TryGetValue(parentDocEntry, out certainParentSyncDate))
                {
                    //certainParentSyncDate stores the syncdate already updated
                    if (BxCoreUtility.IsEmpty(cdue) || certainParentSyncDate < cdue)
                        cdue = certainParentSyncDate;
                }

                // The chosen due moment is split back into the order's separate date and time
                // fields.
                myPO.DueDateSBO = BxCoreUtility.SplitDateTimeIntoDatePart(cdue);
                myPO.DueTime = BxCoreUtility.SplitDateTimeIntoTimePart(cdue);

                // BeginDate and BeginTime are read right after this call, so they are expected to
                // hold the newly scheduled start.
                App.ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrder(myPO, false, mrpLog, appUI, false, BxCoreUtility.NULL_Date, true);

                //保存当前订单的排程时间
                DateTime curSchDate = BxCoreUtility.JoinDateTimeComposite(myPO.BeginDate, myPO.BeginTime);   //当前订单的排程开始时间
                // Dictionary.Add throws on a repeated key, so each doc entry can be moved at most
                // once per MTO move.
                prodOrderSyncDates.Add(docEntry, curSchDate);
            }
        }

        public void MoveMTOLatest(string mtoScenario, bool ignoreDueDate, BxPPSMRPStatistics mrpLog, global::ValmeTor.ValmeTor appUI)
        {
            // Overload that applies no document or line filter.
            MoveMTOLatest(mtoScenario, ignoreDueDate, mrpLog, appUI, null, null);
        }

        /// <summary>
        /// Works top-down. It moves the top production order first, then repeatedly moves orders
        /// whose parent order no longer has a row, so each child is capped by its parent's fresh
        /// start.
        /// </summary>
        public void MoveMTOLatest(string mtoScenario, bool ignoreDueDate, BxPPSMRPStatistics mrpLog, global::ValmeTor.ValmeTor appUI, int? docFilter, int? lineFilter)
        {
            //Load number of rows in TopOrderLineReference table and TopOrderType
            OrderRecomTopOrderLinesReferenceDataTable refTable = App.BusinessTransactions.SOLReferences_QueryByMRPScenario(App.DBConnectionParams, mtoScenario);
            if (refTable.Rows.Count > 0)
            {
                VVOrderTypeEnum topOrderType = refTable[0].TopOrderType;

                //variabel to check whether only one production order or one position order is to move
                int? moveMTOProdOrder = null;
                if (!refTable[0].IsTopProductionOrderDocEntryEmpty())
                {
                    moveMTOProdOrder = refTable[0].TopProductionOrderDocEntry;
                }

                //Remove unnecessary ProdOrder/SalesOrder (specified by docEntry)
                for (int i = refTable.Rows.Count - 1; i >= 0; i--)
                {
                    var r = refTable[i];
                    if (r.OrderType == VVOrderTypeEnum.ProductionOrder && 
                        (!docFilter.HasValue || //不用过滤
                            ((topOrderType != VVOrderTypeEnum.SalesOrder || r.IsTopSalesOrderDocEntryEmpty() || r.TopSalesOrderDocEntry == docFilter.Value) &&
                            (topOrderType != VVOrderTypeEnum.QuotationProd || r.IsTopSalesQuotationDocEntryEmpty() || r.TopSalesQuotationDocEntry == docFilter.Value) &&
                            (topOrderType != VVOrderTypeEnum.ProductionOrder || r.IsTopProductionOrderDocEntryEmpty() || r.TopProductionOrderDocEntry == docFilter.Value))) &&
                        (!lineFilter.HasValue || (r.TopOrderDocLine == lineFilter.Value)))
                    {
                        //keep this row
                    }
                    else
                    {
                        refTable.Rows.RemoveAt(i);
                        continue;
                    }

                    if (!r.IsProductionOrderDocEntryEmpty())
                        RemoveAllocationsForReleasedProductionOrder(r.ProductionOrderDocEntry);
                }

                //Move the prod orders to its latest possible dates
                Dictionary<int, DateTime> prodOrderSyncDates = new Dictionary<int,DateTime>();
                // Caches sales order line delivery dates under the key "docEntry@line", for
                // example "15@2", so each line is queried once.
                Dictionary<string, DateTime> dnLineDateCache = new Dictionary<string,DateTime>();
                // lastDueDate persists across iterations. It is only refreshed for sales order
                // tops and stays empty otherwise, so each order then falls back to its own due
                // date.
                DateTime lastDueDate = BxCoreUtility.NULL_Date;

                //Move the top prodOrder first (the one which has sub prodOrders)
                if (topOrderType == VVOrderTypeEnum.ProductionOrder && moveMTOProdOrder.HasValue)
                {
                    // The top order may not appear as a row itself, so its allocations are freed
                    // explicitly here.
                    RemoveAllocationsForReleasedProductionOrder(moveMTOProdOrder.Value);
                    // Parent -1 and ignoreDueDate false mean the top order is placed by its own
                    // due date alone.
                    MoveOneLatest(moveMTOProdOrder.Value, -1, prodOrderSyncDates, lastDueDate, false, mrpLog, appUI);
                }

                while (true)
                {
                    //Remove all ProdOrder with non-ProdOrder parent or SaleOrder one-by-one in reverse order 
                    bool orderFinished = true;
                    // The loop runs in reverse because moved rows are removed during the pass.
                    for (int i = refTable.Rows.Count - 1; i >= 0; i--)
                    {
                        //Find a sub-order whose parent order is not in the table any more.
                        OrderRecomTopOrderLinesReferenceRow r = refTable[i];
                        // Rows lacking a production order or parent doc entry are never moved or
                        // removed here.
                        if (!r.IsProductionOrderDocEntryEmpty() && !r.IsParentProdOrderDocEntryEmpty())
                        {
                            int theProdOrder = r.ProductionOrderDocEntry;
                            int parentProdOrder = r.ParentProdOrderDocEntry;
                            bool parentRemoved = true;
                            for (int j = 0; j < refTable.Rows.Count; j++)
                            {
                                OrderRecomTopOrderLinesReferenceRow rr = refTable[j];
                                // Unlike the earliest move, this checks whether the parent order
                                // itself still has a row. Children of the top order therefore
                                // qualify in the first pass.
                                if (j != i && !rr.IsProductionOrderDocEntryEmpty() && rr.ProductionOrderDocEntry == parentProdOrder)
                                {
                                    parentRemoved = false;
                                    break;
                                }
                            }
                            if (parentRemoved)
                            {
                                if (topOrderType == VVOrderTypeEnum.SalesOrder)
                                {
                                    // For sales order tops, the due date is the delivery date and
                                    // time of the originating sales order line.
                                    string r_key = string.Format("{0}@{1}", r.TopSalesOrderDocEntry, r.TopOrderDocLine);
                                    if (!dnLineDateCache.TryGetValue(r_key, out lastDueDate))
                                    {
                                        SalesOrders_LinesRow row = App.BusinessTransactions.SalesOrderLines_GetByDocEntryAndLineNumber(App.DBConnectionParams, r.TopSalesOrderDocEntry, r.TopOrderDocLine);
                                        lastDueDate = BxCoreUtility.JoinDateTimeComposite(row.RowDeliveryDateSBO, row.DeliveryTime);
                                        dnLineDateCache.Add(r_key, lastDueDate);
                                    }
                                }
                                // The parent doc entry lets MoveOneLatest cap the due date at the
                                // parent's recorded start.
                                MoveOneLatest(theProdOrder, parentProdOrder, prodOrderSyncDates, lastDueDate, ignoreDueDate, mrpLog, appUI);

                                // Removing the row frees this order's children to qualify in a
                                // later check.
                                refTable.Rows.RemoveAt(i);
                                orderFinished = false;
                            }
                        }
                    }

                    //Until finished
                    if (orderFinished)
                        break;
                }
            }
        }

        /// <summary>
        /// Update callback used after list MRP. userData carries the operations that were unpinned
        /// before scheduling, keyed by BxID. Each matching line is pinned again at the begin date
        /// and time it was just given, so its new position stays fixed. When isDI is true, nothing
        /// changes.
        /// </summary>
        private void RePinOperationOnProductionOrderUpdate(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow productionOrder, bool isDI, object userData)
        {
            if (!isDI)
            {
                var pinnedDictionary = userData as Dictionary<string, ProductionOrders_LinesObjectRow>;
                if (userData != null)
                {
                    foreach (ProductionOrders_LinesObjectRow pol in productionOrder.ProductionOrders_Lines)
                    {
                        if (pinnedDictionary.ContainsKey(pol.BxID))
                        {
                            pol.ProductionOrdersOperation.IsPinned = true;
                            pol.ProductionOrdersOperation.PinnedStartDate = pol.ProductionOrdersOperation.BeginDate;
                            pol.ProductionOrdersOperation.PinnedStartTime = pol.ProductionOrdersOperation.BeginTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads each doc entry for reallocation with the earliest strategy. Doc entries that are
        /// not found are skipped. Pinned operations are unpinned, with their pinned start cleared,
        /// and collected so they can be re-pinned later.
        /// </summary>
        public void LoadProductionOrdersForReallocation(List<int> docEntries, Dictionary<string, string> operationMandatoryWorkCenters, out List<ProductionOrdersObjectRow> prodOrderList, out Dictionary<string, ProductionOrders_LinesObjectRow> pinnedOperations)
        {
            prodOrderList = new List<ProductionOrdersObjectRow>();
            pinnedOperations = new Dictionary<string, ProductionOrders_LinesObjectRow>();
            foreach (int pdocEntry in docEntries)
            {
                ProductionOrdersRow po = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(App.DBConnectionParams, pdocEntry);
                ProductionOrdersObjectRow myPO = null;
                if (po != null)
                {
                    myPO = new ProductionOrdersObjectRow();
                    myPO.LoadFromDataRowWithAllProperties(po);
                    // The data row is deleted after copying, so only the object row is used from
                    // here on.
                    po.Delete();
                    po = null;
                }
                if (myPO == null)
                    continue;
                LoadOperationData(myPO.ProductionOrders_Lines, App.DBConnectionParams); 
                prodOrderList.Add(myPO);
                myPO.AllocationStrategy = VVAllocationStrategyEnum.Earliest;
                foreach (var pol in myPO.ProductionOrders_Lines)
                {
                    if (pol.RowType == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation)
                    {
                        if (pol.ProductionOrdersOperation.IsPinned)
                        {
                            // Add throws if two operations share a BxID.
                            pinnedOperations.Add(pol.BxID, pol);
                            pol.ProductionOrdersOperation.IsPinned = false;
                            pol.ProductionOrdersOperation.PinnedStartDate = BxCoreUtility.NULL_Date;
                            pol.ProductionOrdersOperation.PinnedStartTime = new BxTime();
                        }
                        if (operationMandatoryWorkCenters != null)
                        {
                            string preferredWorkCenterCode = null;
                            // Operations listed in operationMandatoryWorkCenters get their
                            // work-center requirement made mandatory with the given preferred
                            // code.
                            if (operationMandatoryWorkCenters.TryGetValue(pol.BxID, out preferredWorkCenterCode))
                            {
                                foreach (ProductionOrderOperationResourceRequirementsObjectRow orRow in pol.ProductionOrdersOperation.ResourceRequirements)
                                {
                                    if (orRow.ResourceType == BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
                                    {
                                        orRow.IsMandatoryResource = true;
                                        orRow.PreferredWorkCenter = preferredWorkCenterCode;
                                        // Only the first work-center requirement of an operation
                                        // is changed.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // A planned order with no planned due date records its current due date as that
                // date. A null time becomes midnight.
                if (myPO.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Planned && BxCoreUtility.IsEmpty(myPO.PlannedDueDate))
                {
                    myPO.PlannedDueDate = myPO.DueDateSBO; myPO.PlannedDueTime = myPO.DueTime;
                    if (myPO.PlannedDueTime.IsNull()) myPO.PlannedDueTime = new BxTime(0, 0);
                }
                // Released orders get the same treatment for the release due date and time.
                if (myPO.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Released && BxCoreUtility.IsEmpty(myPO.ReleaseDueDate))
                {
                    myPO.ReleaseDueDate = myPO.DueDateSBO; myPO.ReleaseDueTime = myPO.DueTime;
                    if (myPO.ReleaseDueTime.IsNull()) myPO.ReleaseDueTime = new BxTime(0, 0);
                }
            }
        }

        /// <summary>
        /// Reallocates the given orders from startDate. The load step unpins their pinned
        /// operations, and RePinOperationOnProductionOrderUpdate receives pinnedOperations as user
        /// data so it can pin them again at their new begin times.
        /// </summary>
        public void AlignProductionOrders(List<int> docEntries, DateTime startDate, BxPPSMRPStatistics mrpLog, global::ValmeTor.ValmeTor appUI, Dictionary<string, string> operationMandatoryWorkCenters)
        {
            List<ProductionOrdersObjectRow> prodOrderList;
            Dictionary<string, ProductionOrders_LinesObjectRow> pinnedOperations;
            LoadProductionOrdersForReallocation(docEntries, operationMandatoryWorkCenters, out prodOrderList, out pinnedOperations);

            RunMRPForProductionOrderList(prodOrderList, false, mrpLog, false, BxCoreUtility.NULL_Date, appUI, false,
                startDate, false, RePinOperationOnProductionOrderUpdate, null, pinnedOperations);
        }

        /// <summary>
        /// Frees the order's allocations on all four capacity segment managers inside the same
        /// transaction.
        /// </summary>
        private void FreeAllocationsForAllResourcesForProdOrderInTX(MRPDataHolder dholder, BxIADONETTransaction tx, ProductionOrdersObjectRow prodOrder)
        {
            FreeAllocationsForProdOrderInTX(prodOrder, dholder.CapSegManager, VVOperationResourceTypeEnum.WorkCenter, tx);
            FreeAllocationsForProdOrderInTX(prodOrder, dholder.CapSegManagerEmployee, VVOperationResourceTypeEnum.Employee, tx);
            FreeAllocationsForProdOrderInTX(prodOrder, dholder.CapSegManagerTool, VVOperationResourceTypeEnum.ToolAndMold, tx);
            FreeAllocationsForProdOrderInTX(prodOrder, dholder.CapSegManagerConstraint, VVOperationResourceTypeEnum.CapacityConstraint, tx);
        }

        /// <summary>
        /// Commits the four capacity segment managers within the given transaction.
        /// </summary>
        private static void CommitCapSegManagersChangesIntoDatabase(MRPDataHolder dholder, BxIADONETTransaction tx)
        {
            dholder.CapSegManager.CommitChangesIntoDatabase(tx);
            dholder.CapSegManagerEmployee.CommitChangesIntoDatabase(tx);
            dholder.CapSegManagerTool.CommitChangesIntoDatabase(tx);
            dholder.CapSegManagerConstraint.CommitChangesIntoDatabase(tx);
        }

        /// <summary>
        /// Commits the four capacity segment managers without a transaction.
        /// </summary>
        private static void CommitCapSegManagersChangesIntoDatabase(MRPDataHolder dholder)
        {
            dholder.CapSegManager.CommitChangesIntoDatabase();
            dholder.CapSegManagerEmployee.CommitChangesIntoDatabase();
            dholder.CapSegManagerTool.CommitChangesIntoDatabase();
            dholder.CapSegManagerConstraint.CommitChangesIntoDatabase();
        }

        /// <summary>
        /// Copies into the statistics tables the segments of the work center, tool and employee
        /// managers, a clone of every resource allocation row, and each production order as a
        /// header row.
        /// </summary>
        protected void SaveCapacitySegmentsAllocationsAndProdOrdersIntoSimulationDataSet(
            MRPDataHolder dholder, List<ProductionOrdersObjectRow> prodOrderList, BxPPSMRPStatistics mrpStatistic)
        {
            dholder.CapSegManager.FillDataTable(mrpStatistic.ResourceCapacitySegmentTable);
            dholder.CapSegManagerTool.FillDataTable(mrpStatistic.ResourceCapacitySegmentTable);
            dholder.CapSegManagerEmployee.FillDataTable(mrpStatistic.ResourceCapacitySegmentTable);
            foreach (var row in dholder.ResourceAllocations)
            {
                var ar = mrpStatistic.ResourceAllocationTable.NewResourceAllocationRow();
                mrpStatistic.ResourceAllocationTable.AddResourceAllocationRow(BxCoreUtility.CloneRowTyped(row, ar));
            }
            if (prodOrderList != null)
            {
                foreach (ProductionOrdersObjectRow prodOrder in prodOrderList)
                {
                    var prodrow = mrpStatistic.ProductionOrdersTable.NewProductionOrdersRow();
                    prodOrder.SaveToDataRowWithAllProperties(prodrow);
                    // Line rows are cleared, so only the production order header reaches the
                    // statistics table.
                    if (prodrow.ProductionOrders_Lines != null) { prodrow.ProductionOrders_Lines.Clear(); prodrow.ProductionOrders_Lines = null; }
                    //Skip operations: to make it simple, we don't check the production order line structure.
                    mrpStatistic.ProductionOrdersTable.AddProductionOrdersRow(prodrow);
                }
            }
        }

        public void Run_ChangeShiftPlanAdvanced(List<string> resourceCodes, bool isTest, out ShiftChangeReportDataTable shiftChangeResults, out bool hasError, BxPPSDataSet newShiftDataSet, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, int year)
        {
            // Work centers use the plain segment manager. Employee, tool and capacity constraint
            // resources use the amount-based manager built for that type. Any other type throws.
            switch (resourceType)
            {
                case VVOperationResourceTypeEnum.WorkCenter:
                    var csManager1 = new ResourceCapacitySegmentManager(App, false); //无消息显示实例 默认情况下：主线程 
                    csManager1.ChangeShiftPlanAdvanced(resourceCodes, isTest, out shiftChangeResults, out hasError, newShiftDataSet, year);
                    break;
                case VVOperationResourceTypeEnum.Employee:
                case VVOperationResourceTypeEnum.ToolAndMold:
                case VVOperationResourceTypeEnum.CapacityConstraint:
                    var csManager2 = new ResourceCapacitySegmentManagerWithAmount(App, false, resourceType); //无消息显示实例 默认情况下：主线程
                    csManager2.ChangeShiftPlanAdvanced(resourceCodes, isTest, out shiftChangeResults, out hasError, newShiftDataSet, year);
                    break;
                default:
                    throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(resourceType.ToString()));
            }
        }

        /// <summary>
        /// Builds a quotation reference for each line of the scenario's sales quotation. It re-runs
        /// the MTO scenario for those lines as a quotation and turns the result into order
        /// recommendations. It returns the count reported for the recommendations created.
        /// </summary>
        public int ReRun_SQScenario(global::ValmeTor.ValmeTor appUI, string scenarioCode, List<string> consideredScenarioCodes, DateTime startDate)
        {
            var lines = App.BusinessTransactions.SalesQuotationLines_QueryByScenarioCode(App.DBConnectionParams, scenarioCode);

            List<BxPPSBOImplementations.BxOrderReference> lineKeys = new List<BxPPSBOImplementations.BxOrderReference>();
            foreach (BxPPSDataSets.BxPPSDataSet.SalesQuotations_LinesRow row in lines)
            {
                BxOrderReference lineKey = new BxPPSBOImplementations.BxOrderReference(VVOrderTypeEnum.QuotationProd, row.DocEntrySBO, row.LineNumSBO);
                lineKeys.Add(lineKey);
            }
            BxPPSDataSet newResult = Run_MTOScenario(appUI, scenarioCode, lineKeys, consideredScenarioCodes, true, startDate);
            OrderRecommendationDataTable theResultTmp;
            int resultCnt = App.BusinessTransactions.OrderRecommendations_CreateFromPPS(App.DBConnectionParams, scenarioCode, newResult, true, out theResultTmp);

            //Order recommendation list contain the created scenario 
            return resultCnt;
        }

        /// <summary>
        /// Runs MTO MRP for the given order lines and returns a new data set holding the
        /// recommendations, their top-order-line relations and the resource plan rows.
        /// </summary>
        public BxPPSDataSet Run_MTOScenario(global::ValmeTor.ValmeTor appUI, string scenarioCode, List<BxPPSBOImplementations.BxOrderReference> orderLines, List<string> consideredScenarioCodes, bool isQuotation, DateTime startDate)
        {
            BxPPSMRPStatistics mrpLog = new BxPPSMRPStatistics(appUI.DIApplication, true);
            try
            {
                appUI.StartProgressBar(BxPPSLocalization.L.RunningMRPNoParam, 2);
                RunMRPMTOForSpecialTopOrder(orderLines, null, mrpLog, scenarioCode, consideredScenarioCodes, isQuotation, startDate);
            }
            finally
            {
                // The progress bar is stopped even when MRP throws. In that case the exception
                // propagates and nothing is returned.
                appUI.StopProgressBar();
            }
            BxPPSDataSet ret = new BxPPSDataSet();
            BxCoreUtility.CopyTableRowsToTableWithImport(mrpLog.RecommendationsTable, ret.OrderRecommendation);
            BxCoreUtility.CopyTableRowsToTableWithImport(mrpLog.RecommendationRelations, ret.OrderRecomTopOrderLinesReference);
            foreach (DataRow row in mrpLog.ResPlanDataTable)
                ret.MRPResourcePlan.ImportRow(row);

            return ret;
        }

        public void Run_Test()
        {
        }
        /// <summary>
        /// Scans the allocation log entries for this order. A StrategyStart entry switches the
        /// current strategy; once a strategy is left, it joins extraInfoStrats, and errors logged
        /// after it starts again are ignored. Example: start Earliest, errors e1 and e2, start
        /// Preferred, error e3. The message reads "Earliest header\re1\re2\rPreferred
        /// header\re3\r". The state becomes Problem only if errors fell under the order's own
        /// strategy.
        /// </summary>
        private void SaveProdOrderAllocationErrorMessagesIfNeeded(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, BxPPSMRPStatistics mrpStatistic, VVAllocationStrategyEnum prodOrderAllocationStrategy)
        {
            List<BxPPSMRPStatistics.AllocationLogger.ProdOrderAllocationErrorLogEntry> items = mrpStatistic.Allocation.ProdOrderAllocationErrors;
            bool hasErrorsForProdOrderStrategy = false;
            string message = "";
            Set<VVAllocationStrategyEnum> extraInfoStrats = new Set<VVAllocationStrategyEnum>(); //由于存在“顺延”的情况，所以此处的extra主要指的是“顺延的情况”
            VVAllocationStrategyEnum currentStrat = VVAllocationStrategyEnum.Unspecified;
            VVAllocationStrategyEnum lastErrorStrat = VVAllocationStrategyEnum.Unspecified;
            foreach (BxPPSMRPStatistics.AllocationLogger.ProdOrderAllocationErrorLogEntry item in items) 
            {
                if (item.DocEntry == prodOrder.AbsoluteEntrySBO) 
                {
                    if (item.Type == BxPPSMRPStatistics.AllocationLogger.ProdOrderAllocationLogEntryType.StrategyStart)
                    {
                        // Errors logged before any StrategyStart count under Unspecified, which is
                        // never added to the set.
                        if (currentStrat != VVAllocationStrategyEnum.Unspecified && !extraInfoStrats.Contains(currentStrat))
                            extraInfoStrats.Add(currentStrat); //由于存在“顺延”的情况，所以此处的extra主要指的是“顺延的情况”
                        currentStrat = item.Strategy;
                    }
                    else if (!extraInfoStrats.Contains(currentStrat))
                    {
                        if (item.Type == BxPPSMRPStatistics.AllocationLogger.ProdOrderAllocationLogEntryType.Error)
                        {
                            if (currentStrat == prodOrderAllocationStrategy)
                            {
                                hasErrorsForProdOrderStrategy = true;
                            }
                            // The strategy description heads each run of consecutive errors under
                            // one strategy.
                            if (lastErrorStrat != currentStrat)
                            {
                                message += VVAllocationStrategy.Me.DescriptionOf((int)currentStrat) + "\r";
                                lastErrorStrat = currentStrat;
                            }
                            message += item.Message + "\r";
                        }
                    }
                }
            }
            // The state is reset to Normal first, so an order whose errors have cleared loses a
            // previous Problem state.
            prodOrder.AllocationState = VVProductionOrderAllocationStateEnum.Normal;
            if (hasErrorsForProdOrderStrategy)
                prodOrder.AllocationState = VVProductionOrderAllocationStateEnum.Problem;
            prodOrder.AllocationMessage = message;
        }

        /// <summary>
        /// Maps the business-object strategy onto the allocator's enum. Reverse scheduling maps to
        /// due-date allocation, Earliest to earliest allocation and Preferred to preferred
        /// allocation. Any other value, including Unspecified, throws.
        /// </summary>
        private static AllocationStrategyTypeEnum ConvertAllocationStrategyToEnum(VVAllocationStrategyEnum allocationStrategyFromBO)
        {
            AllocationStrategyTypeEnum allocationStrategy = AllocationStrategyTypeEnum.AllocateFromPreferred;
            switch (allocationStrategyFromBO)
            {
                case VVAllocationStrategyEnum.ReverseScheduling: allocationStrategy = AllocationStrategyTypeEnum.AllocateFromDueDate; break;
                case VVAllocationStrategyEnum.Earliest: allocationStrategy = AllocationStrategyTypeEnum.AllocateFromEarliest; break;
                case VVAllocationStrategyEnum.Preferred: allocationStrategy = AllocationStrategyTypeEnum.AllocateFromPreferred; break;
                default: throw new Exception(BxPPSLocalization.L.UnknownAllocationStragegyForProdOrderFormat(allocationStrategyFromBO));
            }
            return allocationStrategy;
        }


    }
}
