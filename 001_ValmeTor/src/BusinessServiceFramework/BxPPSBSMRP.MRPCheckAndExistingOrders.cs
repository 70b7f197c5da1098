/*
 * Runs a quick MRP feasibility check for a list of sales lines and re-plans planned production
 * orders that already exist against a shared resource plan. RunMRPCheck builds a temporary
 * in-memory production order for each line that is made in-house from a BOM. It runs MRP once over
 * those orders, then folds their earliest end dates with stock and lead-time dates into one
 * latest-ready date. For reallocation, planned orders are loaded and allocated latest-due first
 * into an MRPDataHolder. Their resource plans are added to its ResourcePlanArray, and
 * UpdateDependencyDates later pushes changed dates onto the plans that reference a re-allocated
 * order.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;

using BxLibCore;
using ValmeTor.UISupport;
using BxPPSLocalization;
using BxPPSDataSets;
using static BxPPSDataSets.BxPPSDataSet;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSDataSets.Utils;
using VVPlanningSystemEnum = BxPPSDataSets.BxPPSDataSet.VVPlanningSystemEnum;
using VVProcurementMethodEnum = BxPPSDataSets.BxPPSDataSet.VVProcurementMethodEnum;
using BxPPSDataSets.Properties;
using BxPPSBLLModules;
using BxPPSStatusDisplayMessageType = BxPPSBLLModules.BxPPSBLLModule.BxPPSStatusDisplayMessageType;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSBLLModules.BLLModuleCommon;

#endregion

namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>
    /// Business object handling resource planning functionality for BxPPS (planning and manufacturing) framework.
    /// </summary>
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        #region MRP Check functions
        /// <summary>
        /// Run MRP check with progress bar.
        /// </summary>
        /// <param name="app">Application</param>
        /// <param name="salesList">Sales order list that needs MRP check</param>
        /// <param name="earliestDate">Output </param>
        /// <param name="mrpStatistic">Statistics</param>
        public void RunMRPCheckWithProgressBar(ValmeTor app, List<MRPCheckItemEntry> salesList, out DateTime earliestDate, BxPPSMRPStatistics mrpStatistic)
        {

            // The status display is bound to the application and a localized format, and only its
            // StatusDisplayParam delegate is passed on, so RunMRPCheck reports progress without
            // knowing about the UI.
            MRPStatusDisplaySimple statDispSimple = new MRPStatusDisplaySimple(app, L.RunningMRPNoParam, new BxPPSStatusTextDelegate(L.RunningMRPFormat));
            RunMRPCheck(salesList, out earliestDate, statDispSimple.StatusDisplayParam, mrpStatistic);
        }

        /// <summary>
        /// Create production order for calculation from MRP item Entry item, parse production order and return with the created production order.
        /// </summary>
        /// <param name="entry">Entry item</param>
        /// <returns>Created production order.</returns>
        protected ProductionOrdersObjectRow CreateProdOrderForMPRCheck(MRPCheckItemEntry entry)
        {
            // The BOM tree is loaded with extended data because the production order is built from
            // the tree rather than from the item alone.
            ProductTreesObjectRow bomTree = GetBOMTreeWithExtendedData(entry.ItemCode);
            ProductionOrdersObjectRow prodOrder = null;
            // When the tree is virtual, no order is built here and the method returns null, so
            // RunMRPCheck adds nothing to its MRP list for that line.
            if (bomTree.IsVirtualTrans == true) //We need to use VCD model.
            {
            }
            else
            {
                // The order is sized to the line's quantity only; lines are not merged by item, so
                // two lines for the same item get two separate orders.
                decimal sumQty = entry.Quantity;
                prodOrder = 
                    ServiceManager.OpenBxPPSBSProductionOrder().CreateProductionOrder(
                    bomTree, GetItemRow(bomTree.TreeCodeSBO), sumQty,
                    GetTempSequenceNumber);
                // A temporary doc entry is used as both the absolute entry and the document
                // number, which gives the in-memory order a key that the MRP run and the result
                // pass can use without saving it.
                prodOrder.AbsoluteEntrySBO = GetTempDocEntry();
                prodOrder.DocumentNumberSBO = prodOrder.AbsoluteEntrySBO;
                prodOrder.StartDateSBO = entry.StartDate;
                prodOrder.AllocationStrategy = entry.AllocationStrategy;
                // Each combined date/time on the entry is split into the separate date and time
                // fields that the production order row stores, for due, begin and end alike.
                prodOrder.DueDateSBO = BxCoreUtility.SplitDateTimeIntoDatePart(entry.DueDate);
                prodOrder.DueTime = BxCoreUtility.SplitDateTimeIntoTimePart(entry.DueDate);
                prodOrder.BeginDate = BxCoreUtility.SplitDateTimeIntoDatePart(entry.BeginDate);
                prodOrder.BeginTime = BxCoreUtility.SplitDateTimeIntoTimePart(entry.BeginDate);
                prodOrder.EndDate = BxCoreUtility.SplitDateTimeIntoDatePart(entry.EndDate);
                prodOrder.EndTime = BxCoreUtility.SplitDateTimeIntoTimePart(entry.EndDate);
            }
            return prodOrder;
        }
        /// <summary>
        /// Run MRP check.
        /// </summary>
        /// <param name="salesList">Sales list that requires MRP allocation check.</param>
        /// <param name="earliestDate">Earliest production completion date, which is indicator of whether allocations were possible by specified date and the suggested date for such allocations.</param>
        public void RunMRPCheck(List<MRPCheckItemEntry> salesList, out DateTime earliestDate, BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate, BxPPSMRPStatistics mrpStatistic)
        {
            try
            {
                
                // Starts as the null date so the first real candidate date always replaces it; if
                // no candidate is found, the null date is what the caller receives.
                DateTime actualEarliestDate = BxCoreUtility.NULL_Date;
                
                if (statusDelegate != null)
                    statusDelegate(BxPPSStatusDisplayMessageType.INCREMENT, null, 12);
                // Parameters are initialized and the item/BOM caches are cleared before the BOM
                // data is reloaded, so every lookup in this check sees current data rather than
                // leftovers from an earlier run.
                InitializeGlobalParameters();
                ClearItemAndBOMCaches();
                LoadAllBOMData(App);

                List<ProductionOrdersObjectRow> quickCheckPRList = new List<ProductionOrdersObjectRow>();
                int quickCheckPRListCount = 0;
                // First pass: resolve each line's item and decide whether it needs a production
                // order; the second pass below computes dates from the results.
                foreach (MRPCheckItemEntry sal in salesList)
                {
                    ItemsObjectRow item = new ItemsObjectRow();
                    ItemsRow itemRow = BxPPSDataSets.BxPPSDataSet.Me.Items.NewItemsRow();
                    item = GetItemRow(sal.ItemCode);
                    // An item that cannot be found stops the whole check; the catch block below
                    // reports the error on the status display and rethrows.
                    if (item == null)
                        throw new Exception(L.CannotFindOrLoadItemFormat(sal.ItemCode));
                    // A copy of the item is stored on the entry as an ItemsRow, so the second pass
                    // reads stock and lead time from it without another lookup.
                    item.SaveToDataRow(itemRow);
                    sal.HasBOM = false;
                    sal.Item = itemRow;

                    // Only items planned by BOM, procured in-house and with a BOM present are
                    // checked through MRP; all other lines are judged by stock and lead time in
                    // the second pass.
                    if (item.PlanningSystemSBO == VVPlanningSystemEnum.BOM &&
                        item.ProcurementMethodSBO == VVProcurementMethodEnum.InHouse && ItemHasBOM(sal.ItemCode))
                    {
                        sal.HasBOM = true;
                        sal.ProdOrder = CreateProdOrderForMPRCheck(sal);
                        if (sal.ProdOrder != null)
                        {
                            quickCheckPRList.Add(sal.ProdOrder);
                            quickCheckPRListCount++;
                        }
                    }
                }

                // All temporary orders go through one MRP run, so they compete for the same
                // resources and stock, as real orders would. When the list is empty, the run is
                // skipped.
                if (quickCheckPRListCount > 0)
                    RunMRPForProductionOrderList(quickCheckPRList, true, mrpStatistic);
                // Second pass: earliestDate is the latest of all per-line dates, because the sale
                // can only be filled once every line is ready. Example: one BOM line ends on day 5
                // and one bought line with a 3-day lead time is ready on day 3, so the result is
                // day 5.
                foreach (MRPCheckItemEntry se in salesList)
                {
                    if (se.HasBOM && se.ProdOrder != null)
                    {
                        // A null earliest end date from MRP is skipped, so that line adds nothing
                        // to the result.
                        if (!BxCoreUtility.IsNullDate(se.ProdOrder.EarliestEndDate))
                        {
                            if (BxCoreUtility.IsNullDate(actualEarliestDate) ||
                                se.ProdOrder.EarliestEndDate > actualEarliestDate)
                            {
                                actualEarliestDate = se.ProdOrder.EarliestEndDate;
                            }
                        }
                    }
                    else
                    {
                        // A line counts as in stock only when stock on hand covers its full
                        // quantity; partial stock is treated like no stock.
                        bool instockAvailable = (se.Item.QuantityOnStockSBO >= se.Quantity);
                        // The check's notion of "now" comes from the statistics parameters when
                        // they are supplied, which lets a run use a fixed reference time.
                        // Otherwise the application clock is used.
                        DateTime nowDateTime = (mrpStatistic != null && mrpStatistic.Parameters != null) ? mrpStatistic.Parameters.DateNow : App.GetDateTimeNow();
                        if (instockAvailable)
                        {
                            DateTime dtm = nowDateTime;
                            if (BxCoreUtility.IsNullDate(actualEarliestDate) ||
                                dtm > actualEarliestDate)
                            {
                                actualEarliestDate = dtm;
                            }
                        }
                        else
                        {
                            DateTime lastedt;
                            // For purchased-item lead times the date is moved by LeadTimeSBO with
                            // holidays taken into account. All other lead-time types simply add
                            // LeadTimeSBO calendar days, so 4 days from now lands 4 days later
                            // even across a holiday.
                            if (se.Item.LeadTimeType == BxPPSDataSets.BxPPSDataSet.VVLeadTimeTypeEnum.PurchasedItem)
                                lastedt = AddOrSubtractHolidayPurchasedItem(se.ItemCode, nowDateTime, se.Item.LeadTimeSBO, true, null);
                            else
                                lastedt = nowDateTime.AddDays(se.Item.LeadTimeSBO);
                            if (BxCoreUtility.IsNullDate(actualEarliestDate) ||
                                lastedt > actualEarliestDate)
                            {
                                actualEarliestDate = lastedt;
                            }
                        }
                    }
                }
                earliestDate = actualEarliestDate;
            }
            catch (Exception x)
            {
                if (statusDelegate != null)
                {
                    statusDelegate(BxPPSStatusDisplayMessageType.SWITCHFROMINCREMENTTOMARQUEE, null, 0);
                    statusDelegate(BxPPSStatusDisplayMessageType.MESSAGEERROR, L.MRPCheckStoppedWithError, 0);
                }
                // The original exception is wrapped as the inner exception with its message kept,
                // after the progress bar has been switched off and the error shown.
                throw new Exception(x.Message, x);
            }
            // Reached only on success, since the catch always rethrows. The progress bar is
            // switched to marquee before the final message is shown.
            if (statusDelegate != null)
                statusDelegate(BxPPSStatusDisplayMessageType.SWITCHFROMINCREMENTTOMARQUEE, null, 0);
            // An empty result is shown as the localized "none" text instead of a formatted date.
            string earliestDateString = BxCoreUtility.IsEmpty(earliestDate) ? L.none : ServiceManager.OpenBxSBOValueFormater().DateToString(earliestDate);
            if (statusDelegate != null)
                statusDelegate(BxPPSStatusDisplayMessageType.MESSAGE, L.MRPCheckFinishedSuccessfullyWithDateFormat(earliestDateString), 0);
        }
        #endregion

        #region MRP Run functions

        /// <summary>
        /// Update dependency dates for productination order production enter (resource plan) requirements. This function is necessary after re-allocation, when dates change.
        /// </summary>
        /// <param name="prodOrderAbsEntry">Production order absolute entry that is being re-allocated.</param>
        /// <param name="dholder">Data holder.</param>
        protected void UpdateDependencyDates(int prodOrderAbsEntry, MRPDataHolder dholder, bool isForward)
        {
            // Forward plans are pulled later to the date of the plan they reference, and backward
            // plans are pulled earlier. The two branches mirror each other, and each touches only
            // plans whose IsForward matches the direction.
            if (isForward)
            {
                //1. Find all production enter requirements and remember them in dictionary indexed py original code.
                BxDictionary<int, SResPlan> origMap = new BxDictionary<int, SResPlan>();
                // Maps the code of every forward plan whose DueDateRef belongs to the re-allocated
                // order to that referenced plan, which now holds the new date.
                foreach (SResPlan r in dholder.ResourcePlanArray.FullList.Values)
                {
                    if (r.IsForward == false)
                    {
                        continue;
                    }
                    if (r.DueDateRef != null)
                    {
                        var rType2 = r.DueDateRef;
                        if (rType2 != null)
                        {
                            if (rType2.DocEntry == prodOrderAbsEntry)
                            {
                                origMap[r.Code] = rType2; 
                            }
                        }
                    }
                }
                //2. Find updated dates went through the same record set.
                var codes = new List<int>(origMap.Keys);
                // The codes are sorted because List.BinarySearch below gives correct results only
                // on a sorted list.
                codes.Sort();
                BxDictionary<SResPlan, DateTime> updatedDates = new BxDictionary<SResPlan, DateTime>();
                foreach (var kvp in dholder.ResourcePlanArray.FullList)
                {
                    if (kvp.Value.IsForward == false)
                    {
                        continue;
                    }
                    if (codes.BinarySearch(kvp.Key) >= 0)
                    {
                        SResPlan origRPlan = origMap[kvp.Key];
                        // Forward plans may only move later. A plan already due after its
                        // reference is logged and left alone; otherwise it takes the reference's
                        // date. Example: the plan is due 08:00 and its reference 10:00, so the
                        // plan becomes 10:00.
                        if (kvp.Value.DueDateTime > origRPlan.DueDateTime)
                        {
                            App.DebugWriteLine("RPlanError Slide minor: " + kvp.Value.ToString());
                        }
                        else
                        {
                            updatedDates.Add(kvp.Value, origRPlan.DueDateTime);
                        }
                    }
                }
                //3. Update the changed due dates.
                foreach (var kvp in updatedDates)
                {
                    SResPlan updatedEvent = kvp.Key;
                    // The plan is removed before its DueDateTime changes and added back
                    // afterwards, so the array sees the entry leave and come back with the new
                    // date rather than changing under it.
                    dholder.ResourcePlanArray.Remove(updatedEvent);
                    updatedEvent.DueDateTime = kvp.Value;
                    dholder.ResourcePlanArray.Add(updatedEvent);
                }
            }
            else
            {
                //1. Find all production enter requirements and remember them in dictionary indexed py original code.
                BxDictionary<int, SResPlan> origMap = new BxDictionary<int, SResPlan>();
                // Backward case: each backward plan of the re-allocated order that has a
                // DueDateRef is mapped by the referenced plan's code. Later entries for the same
                // code overwrite earlier ones.
                foreach (SResPlan r in dholder.ResourcePlanArray.FullList.Values)
                {
                    if (r.IsForward == true)
                    {
                        continue;
                    }
                    SResPlan rType2 = r.DueDateRef;
                    if (r.DocEntry == prodOrderAbsEntry && rType2 != null)
                    {
                        origMap[rType2.Code] = r;
                    }
                }
                //2. Find updated dates went through the same record set.
                var codes = new List<int>(origMap.Keys);
                codes.Sort();
                // For every code, keeps in origMap the backward plan with the earliest due date
                // among all plans that reference that code, and not only among this order's plans.
                // The map itself is changed here, but only its values; the key list stays as
                // built.
                foreach (SResPlan r in dholder.ResourcePlanArray.FullList.Values)
                {
                    if (r.IsForward == true)
                    {
                        continue;
                    }
                    var rType2 = r.DueDateRef;
                    SResPlan orgProdEnter = null;
                    if (rType2 != null && codes.BinarySearch(rType2.Code) >= 0 &&
                        (orgProdEnter = origMap[rType2.Code]) != null &&
                        r != orgProdEnter)
                    {
                        if (r.DueDateTime < orgProdEnter.DueDateTime)
                        {
                            origMap[rType2.Code] = r;
                        }
                    }
                }
                BxDictionary<SResPlan, DateTime> updatedDates = new BxDictionary<SResPlan, DateTime>();
                foreach (var kvp in dholder.ResourcePlanArray.FullList)
                {
                    if (kvp.Value.IsForward == true)
                    {
                        continue;
                    }
                    if (codes.BinarySearch(kvp.Key) >= 0)
                    {
                        SResPlan origR = origMap[kvp.Key];
                        // Backward plans may only move earlier. A referenced plan already due
                        // before the earliest referencing plan is logged; otherwise it takes that
                        // earlier date. Example: a referenced plan due 14:00 with referrers due
                        // 12:00 and 09:00 becomes 09:00.
                        if (kvp.Value.DueDateTime < origR.DueDateTime)
                        {
                            App.DebugWriteLine("RPlanError Slide minor: " + kvp.Value.ToString());
                        }
                        else
                        {
                            updatedDates.Add(kvp.Value, origR.DueDateTime);
                        }
                    }
                }
                //3. Update the changed due dates.
                foreach (var kvp in updatedDates)
                {
                    SResPlan updatedEvent = kvp.Key;
                    dholder.ResourcePlanArray.Remove(updatedEvent);
                    updatedEvent.DueDateTime = kvp.Value;
                    dholder.ResourcePlanArray.Add(updatedEvent);
                }
            }
        }

        /// <summary>
        /// Reallocate production order for existing resource plan.
        /// </summary>
        /// <param name="resPlan">Resource plan.</param>
        /// <param name="mrpParam">MRP parameters.</param>
        /// <param name="dholder">Data holder.</param>
        /// <param name="mrpStatistic">Statistics to use.</param>
        protected void ReallocateResPlan(SResPlan resPlan, MRPParameters mrpParam, MRPDataHolder dholder, BxPPSMRPStatistics mrpStatistic, bool isForward)
        {
            App.DebugWriteLine("Reallocate item: " + resPlan.ResourceCode + " (Doc#" + resPlan.DocEntry + ") date: " + resPlan.DueDateTime.ToString("s") + " qty: " + resPlan.Quantity);
            // The order and its RP tree are found through the plan's DocEntry; both must already
            // be in the data holder, or an exception is thrown.
            ProductionOrdersObjectRow prodOrder = dholder.GetProdOrder(resPlan.DocEntry);
            ProdOrderRPTreeNode prodOrderRPtree = dholder.GetProdOrderRPTree(resPlan.DocEntry);
            if (prodOrder == null || prodOrderRPtree == null)
                throw new Exception(L.CannotFindProdOrderRPTreeRootInMemory);
            // Only full MRP runs write the reallocation to the statistics log; a quick check
            // allocates silently.
            if (mrpStatistic.IsMRPRun == true)
            {
                mrpStatistic.Log(L.MRPLog_ReallocatingProdOrderFormat(prodOrder.DocumentNumberSBO, prodOrder.AbsoluteEntrySBO, resPlan.ResourceCode, resPlan.DueDateTime.ToString("s"), BxCoreUtility.DecimalToDouble(resPlan.Quantity)));
            }
            // The resource plan array is validated before and after allocation, so any
            // inconsistency can be told apart as coming from the allocator or from before it.
            dholder.ResourcePlanArray.ValidateDebug();
            // Forward reallocation schedules from the earliest possible start; backward
            // reallocation uses the RP-tree allocator that works toward the due date.
            if (isForward)
            {
                ResourceAllocator.AllocateProductionOrderUsingRPTreeEarliest(App, prodOrder, prodOrderRPtree, mrpParam, dholder, this, mrpStatistic, true); 
            }
            else
            {
                ResourceAllocator.AllocateProductionOrderUsingRPTree(App, prodOrder, prodOrderRPtree, mrpParam, dholder, this, mrpStatistic, true);
            }
            dholder.ResourcePlanArray.ValidateDebug();
            // A forward plan takes the new begin, end and due times, with due equal to the new
            // end. A backward plan keeps its due date and only takes the new begin.
            if (isForward)
            {
                resPlan.BeginDateTime = prodOrder.AllocateBeginDT;
                resPlan.EndDateTime = prodOrder.AllocateEndDT;
                resPlan.DueDateTime = prodOrder.AllocateEndDT;
            }
            else
            {
                resPlan.BeginDateTime = prodOrder.AllocateBeginDT;

            }
            // Runs after the plan's own dates are set, so the dependency pass reads the
            // reallocated order's current dates.
            UpdateDependencyDates(prodOrder.AbsoluteEntrySBO, dholder, isForward);
        }
        #region BackwardReallocation Functions
        #region Load Planned Production Order With Features And Resources
        /// <summary>
        /// Load existing planned production orders with features collection from database, to prepare for the upcoming backward reallocation process.
        /// </summary>
        /// <param name="app">Application.</param>
        /// <param name="plannedProductionOrders">Output, list of planned production order objects.</param>
        /// <param name="featureList">IN-OUTPUT, input contains previous items' features, output contains this and previous items' features.</param>
        /// <param name="itemList">IN-OUTPUT, input contains previous items, output contains this and previous items.</param>
        /// <param name="toDueDate">If not null date, all production orders for the current MRP window will be in output. Other productuion orders may or may not be there.</param>
        /// <param name="virtualProductionOrders">A list containing in-memory created virtual production orders (in the case of VCD), hash code will also be filled out.</param>
        protected void LoadPlannedProductionOrdersWithFeaturesAndResources(BxPPSIDICore app, out List<ProductionOrdersObjectRow> plannedProductionOrders, ref SortedList<string, string> featureList, ref SortedList<string, bool> itemList, DateTime toDueDate, ProductionOrdersObjectList virtualProductionOrders)
        {
            // The query also receives the virtual orders, so both database and in-memory planned
            // orders come back in one data set.
            BxProdOrderDataSet prdset = app.BLLModulesManager.GetProdOrderBLLModule()
                .ProdOrderQueryIfPlannedDSet(app.DBConnectionParams, virtualProductionOrders);
            // The out list is always assigned, and is empty rather than null when the query finds
            // no orders.
            if (prdset.ProductionOrdersDocEntryDictionary != null && prdset.ProductionOrdersDocEntryDictionary.Count > 0)
                plannedProductionOrders = LoadProductionOrdersWithFeaturesAndResources(ref featureList, ref itemList, prdset, toDueDate);
            else
                plannedProductionOrders = new List<ProductionOrdersObjectRow>();
        }

        private List<ProductionOrdersObjectRow> LoadProductionOrdersWithFeaturesAndResources(ref SortedList<string, string> featureList, ref SortedList<string, bool> itemList, BxProdOrderDataSet prdset, DateTime toDueDate)
        {
            List<ProductionOrdersObjectRow> plannedProductionOrders = new List<ProductionOrdersObjectRow>();
            foreach(ProductionOrdersObjectRow poRow in prdset.ProductionOrdersDocEntryDictionary.Values)
            {
                // Related lines, operations, requirements and suppliers are loaded before any
                // filtering, so orders dropped below have still been fully loaded.
                ProductionOrdersObjectRow poObj = LoadUsingPRODataSet(prdset, poRow, true);
                // Only orders in creation state D are reallocated, and only those due on or before
                // toDueDate. The due-date test runs before the midnight shift below.
                if (poObj.State != VVProductionOrderCreateStateEnum.D)
                    continue;
                if (poObj.DueDateSBO > toDueDate)
                    continue;
                // A due time of exactly 00:00 is moved to 23:59 of the previous day. Example: due
                // on day D at 00:00 becomes day D−1 at 23:59, so the order finishes within the
                // previous day.
                if (poObj.DueTime == new BxTime(0, 0))
                {
                    poObj.DueDateSBO = poObj.DueDateSBO.AddDays(-1);
                    poObj.DueTime = new BxTime(23, 59);
                }
                // Each order is marked not allocated so the allocation pass places it again from
                // scratch.
                poObj.AllocationState = VVProductionOrderAllocationStateEnum.NotAllocated;
                plannedProductionOrders.Add(poObj);
                // Features and fixed resources of every kept order are added to the shared ref
                // lists, which keep growing across calls.
                CollectFeaturesAndFixResourcesFromProdOrder(poObj, ref featureList, ref itemList);
            }
            return plannedProductionOrders;
        }
        #endregion
        #region Load Planned Production Order Database Data For BC And Creation
        /// <summary>
        /// Load production order and related records from database.
        /// </summary>
        /// <param name="prdset">Simplified data set converter using datarrows.</param>
        /// <param name="prodOrderBO">Production order.</param>
        /// <param name="allData">Load the related line, operation, resource requirement and supplier data.</param>
        /// <returns>Production order array row.</returns>
        public static ProductionOrdersObjectRow LoadUsingPRODataSet(BxProdOrderDataSet prdset, ProductionOrdersObjectRow prodOrderBO, bool allData)
        {
            // With allData false, nothing is loaded and the row is returned unchanged.
            if (allData == true)
            {
                foreach(ProductionOrders_LinesObjectRow draw in prdset.GetProductionOrder_LinesRowsByProductionOrder(prodOrderBO))
                {
                    // Only resource-type lines carry an operation. A resource line without its
                    // operation row is an error naming the order's absolute entry, while other
                    // line types are passed over.
                    if (draw.RowType == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Resource)
                    {
                        draw.ProductionOrdersOperation = prdset.GetProductionOrdersOperationRowByProductionOrders_Line(draw);
                        if (draw.ProductionOrdersOperation == null)
                            throw new Exception(BxPPSLocalization.L.ProdOrderOperRowIsNullForProdOrderDocEntryFormat(prodOrderBO.AbsoluteEntrySBO));
                        prdset.GetProductionOrderOperationResourceRequirementsByProductionOrdersOperation(draw.ProductionOrdersOperation);
                        prdset.GetProductionOrderOperationSuppliersByProductionOrdersOperation(draw.ProductionOrdersOperation);
                    }
                }
            }
            // The same row that was passed in is returned; the related rows are reached through
            // it.
            return prodOrderBO;
        }
        #endregion

        #region Allocate Existing Production Orders
        /// <summary>
        /// Compares prod2 with prod1, the reverse of the usual order, so sorting puts the latest
        /// due date/time first. Example: orders due day 3 and day 1 sort as day 3, then day 1.
        /// </summary>
        protected int ProdOrderReverseDateComparer(ProductionOrdersObjectRow prod1, ProductionOrdersObjectRow prod2)
        {
            DateTime prod1DT = BxCoreUtility.JoinDateTimeComposite(prod1.DueDateSBO, prod1.DueTime);
            return BxCoreUtility.JoinDateTimeComposite(prod2.DueDateSBO, prod2.DueTime).CompareTo(prod1DT);
        }
        /// <summary>
        /// The caller's list is sorted in place, so its order after the call is latest-due first.
        /// </summary>
        protected void AllocateExistingProductionOrders(BxPPSIDICore app, List<ProductionOrdersObjectRow> plannedProductionOrders, MRPParameters mparam, MRPDataHolder dholder, IMRPItemDBCache dcache, BxPPSMRPStatistics mrpStats)
        {
            // Sort tasks -- we need them sorted descendig by DueDate and Time
            //              because backward allocation (potentially) allocates latter things first
            plannedProductionOrders.Sort(ProdOrderReverseDateComparer);
            int count = 0;
            foreach (ProductionOrdersObjectRow p in plannedProductionOrders)
            {
                count++;
                // Progress is reported as an index against the total for every order, including
                // those skipped below.
                if (mrpStats.StatusUpdateCallback != null)
                    mrpStats.StatusUpdateCallback(BxPPSStatusDisplayMessageType.UPDATE, L.ProcessingExistingProductionOrdersFormat(count, plannedProductionOrders.Count), 0);
                // Closed and released orders are left as they are and are not reallocated.
                if (p.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Closed ||
                    p.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Released)
                    continue;
                // Line quantities are recalculated from the order before allocation, so the
                // allocator works with current figures.
                foreach (var line in p.ProductionOrders_Lines)
                {
                    line.Recalculate(p);
                }
                var item = dcache.GetItemRow(p.ItemNoSBO);
                // The production-enter plan records the finished item entering stock, in the
                // item's inventory unit of measure.
                SResPlanProductionEnter prodEnterRPlan =
                    CreateProductionEnterForExistingPlannedProdOrder(
                        p, item.InventoryUOMSBO);
                // Due-date allocation is the default and covers any strategy value not listed
                // here.
                AllocationStrategyTypeEnum allocatationStrategyProdOrder = AllocationStrategyTypeEnum.AllocateFromDueDate;
                if (p.AllocationStrategy == BxPPSDataSets.BxPPSDataSet.VVAllocationStrategyEnum.Earliest)
                    allocatationStrategyProdOrder = AllocationStrategyTypeEnum.AllocateFromEarliest;
                else if (p.AllocationStrategy == BxPPSDataSets.BxPPSDataSet.VVAllocationStrategyEnum.Preferred)
                    allocatationStrategyProdOrder = AllocationStrategyTypeEnum.AllocateFromPreferred;
                else if (p.AllocationStrategy == BxPPSDataSets.BxPPSDataSet.VVAllocationStrategyEnum.Due)
                    allocatationStrategyProdOrder = AllocationStrategyTypeEnum.AllocateFromDueDate;
                ResourceAllocator.AllocateProductionOrderAndSaveToMem(app, app.ServiceManager, p, mparam, dholder, dcache, mrpStats, allocatationStrategyProdOrder, null);

                // The begin date/time set by the allocator is copied onto the production-enter
                // plan. For backward orders the due date is also moved to the begin, so the output
                // is expected at the start of the order.
                prodEnterRPlan.BeginDate = p.BeginDate;
                prodEnterRPlan.BeginTime = p.BeginTime;
                if (p.ProductionOrderTypeSBO == VVProductionOrderTypeEnum.Backward)
                {
                    prodEnterRPlan.DueDate = p.BeginDate;
                    prodEnterRPlan.DueTime = p.BeginTime;
                }
                dholder.AddResourcePlan(prodEnterRPlan);
                ProdOrderRPTreeNode prodOrderRPtree = dholder.GetProdOrderRPTree(p.AbsoluteEntrySBO);
                // An order that fails to allocate is logged with its errors, and the loop goes on
                // to the remaining orders.
                if (ProdOrderAllocationHasErrors(prodOrderRPtree))
                {
                    mrpStats.ErrorLogAdd(VVMRPErrorEntryTypeEnum.Error,
                        L.MRPErr_CouldntAllocateProductionOrderProducingFormat(prodEnterRPlan.DocNumber, prodEnterRPlan.DocEntry, BxCoreUtility.DecimalToDouble(prodEnterRPlan.Quantity), prodEnterRPlan.ResourceCode, prodEnterRPlan.DueDateTime),
                        ProdOrderAllocationGetErrorsString(prodOrderRPtree),
                        prodEnterRPlan.DocNumber, prodEnterRPlan.DocEntry);
                }
                // Only earliest and preferred strategies add the order's line plans here, and
                // these need the RP tree built by the allocation above.
                if (p.AllocationStrategy == BxPPSDataSets.BxPPSDataSet.VVAllocationStrategyEnum.Earliest ||
                    p.AllocationStrategy == BxPPSDataSets.BxPPSDataSet.VVAllocationStrategyEnum.Preferred)
                {
                    if (prodOrderRPtree == null)
                        throw new Exception("Cannot find Planned RPTree for " + p.AbsoluteEntrySBO);
                    AddProdOrderLinesResPlansToDHolder(prodOrderRPtree, dholder, mrpStats, prodEnterRPlan, true);
                }
            }
            dholder.ResourcePlanArray.ValidateDebug();
        }
        /// <summary>
        /// Adds the component plans of an allocated order's RP tree to the data holder, in the
        /// direction and quantity set by the production-enter plan.
        /// </summary>
        protected void AddProdOrderLinesResPlansToDHolder(ProdOrderRPTreeNode rootNode, MRPDataHolder dholder, BxPPSMRPStatistics mrpStatistic, SResPlan prodEnterRPlan, bool afterAllocation)
        {
            bool isAnyOperationPinned = false;
            bool pinningNeedsChecking = false;
            // When any operation is pinned, line plans already in the array are skipped so they
            // are not added a second time.
            if (ResourceAllocator.ProductionOrderHasPinnedOperation(rootNode))
            {
                isAnyOperationPinned = true;
                pinningNeedsChecking = true;
            }
            // Tree nodes are walked in reverse order, and only non-operation nodes that carry a
            // plan are added.
            foreach (var line_ in rootNode.AllNodesInPOReverse)
            {
                if (line_.ResPlan != null && line_.IsOperation == false)
                {
                    if (pinningNeedsChecking && isAnyOperationPinned && dholder.ResourcePlanArray.Contains(line_.ResPlan))
                    {
                        continue;
                    }
                    // Positive componentResPlan quantities mean that the production order 
                    // has gotten SHORTER than it was in production.
                    // Negative componentResPlan quantities mean that the production order
                    // has gotten LONGER than it was in production.
                    line_.ResPlan.IsForward = prodEnterRPlan.IsForward;
                    // Before allocation a line plan takes the production-enter due date; after
                    // allocation the allocator's date is kept.
                    if (afterAllocation == false)
                    {
                        line_.ResPlan.DueDateTime = prodEnterRPlan.DueDateTime;

                    }
                    // Example: a production-enter quantity of 5 gives a delta of −5 on each line
                    // plan.
                    line_.ResPlan.DeltaQuantity = -prodEnterRPlan.Quantity;
                    MRPCore_AddResPlanToLog(line_.ResPlan, MRP.MRPCoreDebug.MRPDebugLogType.Generated, mrpStatistic);
                    dholder.ResourcePlanArray.Add(line_.ResPlan);
                }
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
