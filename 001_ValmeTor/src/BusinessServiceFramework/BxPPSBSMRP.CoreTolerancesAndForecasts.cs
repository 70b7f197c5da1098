/*
 * Builds and adjusts the MRP resource plans of one item at a time, all held in the shared
 * dholder.ResourcePlanArray. Its methods shift supply plans by a tolerance, turn per-warehouse low
 * levels into purchase plans when a period closes, and run the per-item loop that finds the first
 * zero cross and resolves it. They also link AutoMRP production input lines to their production
 * plans, net sales forecasts against demand that consumes them, and write trace entries to the
 * statistics object. A plan whose due time changes is removed from the array and added again, so
 * the array can place it by its new time. Each pass of the zero-cross loop recalculates material
 * accounts before searching again, because the resolvers add new plans between passes.
 */
#define BETA_API

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using BxLibCore;

using BxLib;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxDALInterfaces;
using BxPPSLocalization;
using ValmeTor.BusinessServiceFramework.MRP;
using static BxPPSDataSets.BxPPSDataSet;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        /// <summary>
        /// Moves plans later by toleranceSeconds, but leaves AutoMRP purchase order lines where
        /// they are (see the isBefore check below).
        /// </summary>
        protected void MoveItemWithToleranceAfterPurchasePhase(string itemCode, int toleranceSeconds, MRPDataHolder dholder)
        {
            MoveItemWithToleranceBeforeAfter(itemCode, toleranceSeconds, dholder, false);
        }

        /// <summary>
        /// Moves plans earlier by toleranceSeconds; unlike the after variant, AutoMRP purchase
        /// order lines are moved too.
        /// </summary>
        protected void MoveItemWithToleranceBeforePurchasePhase(string itemCode, int toleranceSeconds, MRPDataHolder dholder)
        {
            MoveItemWithToleranceBeforeAfter(itemCode, toleranceSeconds, dholder, true);
        }

        /// <summary>
        /// Collects the new due times first and re-inserts the plans afterwards. Example:
        /// toleranceSeconds 3600 and a due time of 10:00 give 09:00 when isBefore is true and 11:00
        /// when it is false.
        /// </summary>
        protected void MoveItemWithToleranceBeforeAfter(string itemCode, int toleranceSeconds, MRPDataHolder dholder, bool isBefore)
        {
            MRPResourcePlanSortedDict sortedPlanDict = dholder.ResourcePlanArray.ListForMaterialAccount(itemCode);

            // The shifts are gathered in a separate dictionary so that the sorted plan list is not
            // changed while it is being enumerated.
            BxDictionary<SResPlan, DateTime> moveShifts = new BxDictionary<SResPlan, DateTime>();
            foreach (var kvp in sortedPlanDict)
            {
                var rsPlan = kvp.Value;
                // When moving after, purchase lines created by this MRP run stay at their computed
                // time.
                if (
                        !isBefore
                     && rsPlan.MRPResourceType == VVMRPResourceTypeEnum.PurchaseOrderLine
                     && rsPlan.OrderOrigin == VVOrderOriginEnum.AutoMRP
                   )
                {
                    continue;
                }

                // The stock balance entry is never moved.
                if (rsPlan.MRPResourceType == VVMRPResourceTypeEnum.StockBalance)
                    continue;

                // Only plans with a positive DeltaQuantity are shifted; plans with zero or
                // negative delta keep their time.
                if (rsPlan.DeltaQuantity > 0)
                {
                    DateTime oldDueDateTime = rsPlan.DueDateTime;
                    DateTime newDueDateTime = oldDueDateTime.AddSeconds(isBefore ? -toleranceSeconds : toleranceSeconds);
                    moveShifts.Add(rsPlan, newDueDateTime);
                }
            }
            // Each plan is removed while it still has its old due time and added again after the
            // change, so the array places it by the new time instead of leaving it under the old
            // one.
            foreach (var kvp in moveShifts)
            {
                var rsPlan = kvp.Key;
                dholder.ResourcePlanArray.Remove(rsPlan);
                rsPlan.DueDateTime = kvp.Value;
                dholder.ResourcePlanArray.Add(rsPlan);
            }
        }

        /// <summary>
        /// Turns negative low levels collected during a period into purchase plans due at
        /// periodStartDay. Because bWarehouseIsBPL is false here, only the "***ALLWHTOTAL***" entry
        /// can yield a plan. Example: a total low level of -40 gives a plan of 40, or the
        /// FixupOrderQuantity result when min/multiple quantities are in use.
        /// </summary>
        private void MRPCore_ClosePeriod(
            ItemsObjectRow item,
            DateTime periodStartDay,
            ref BxDictionary<string, decimal> warehouseLowLevels,
            ref List<SResPlan> tobeAddedPurchasePlans,
            MaterialAccountCalculator calc,
            BxPPSMRPStatistics mrpStats,
            MRPParameters mrpParam,
            ref BxDictionary<string, List<SResPlan>> warehouseRequirementPlans
        )
        {
            bool bWarehouseIsBPL = false;

            var addedPlans = new List<SResPlan>();
            // Builds the log text as "code=level" pairs joined by "; ", with the total entry shown
            // under the localized Total label.
            string periodInformation = "";
            foreach (string warehouseCode in warehouseLowLevels.Keys)
            {
                if (!BxCoreUtility.IsEmpty(periodInformation)) periodInformation += "; ";
                periodInformation +=
                    "" +
                    ((warehouseCode == "***ALLWHTOTAL***") ? L.Total : warehouseCode) +
                    "=" + warehouseLowLevels[warehouseCode].ToString();
            }
            mrpStats.Log(L.MRPCoreClosePeriodWarehouseLowLevelsFormat(BxCoreUtility.DateToString(periodStartDay), periodInformation));
            foreach (string warehouseCode in warehouseLowLevels.Keys)
            {
                if (bWarehouseIsBPL)
                {
                    //Skip totalValue, select only valid warehouses
                    if (warehouseCode == "***ALLWHTOTAL***") continue;
                }
                else
                {
                    if (warehouseCode != "***ALLWHTOTAL***") continue;
                }

                // Zero or positive low levels mean the period never fell short, so no purchase is
                // needed.
                if (warehouseLowLevels[warehouseCode] < 0)
                {
                    decimal plannedQuantity = -warehouseLowLevels[warehouseCode];
                    decimal plannedQuantityComplyed = plannedQuantity;
                    // Without the parameter the exact shortfall is planned; with it the quantity
                    // is adjusted by FixupOrderQuantity for the item.
                    if (mrpParam.UsePurchaseOrderMinAndMultipleQuantity)
                        plannedQuantityComplyed = FixupOrderQuantity(plannedQuantity, item);

                    string plannedUOM = item.InventoryUOMSBO;

                    DateTime fixPlannedOrNot = periodStartDay;

                    // Begin time is the period start minus the lead time in days and minus the
                    // safety lead time. SafetyLeadTime is converted to double, so fractional days
                    // are possible. Example: start day 10, lead time 5, safety 2 gives a begin on
                    // day 3.
                    DateTime plannedOrderDueDateTime = fixPlannedOrNot
                                                         .AddDays(-(item.LeadTimeSBO))
                                                             .AddDays(BxCoreUtility.DecimalToDouble(-item.SafetyLeadTime));

                    string refWarehouseCode;

                    // The warehouse is chosen in this order: the item's default warehouse, the
                    // company default, the first key that is not the total, and otherwise "".
                    if (bWarehouseIsBPL)
                    {
                        refWarehouseCode = warehouseCode;
                    }
                    else
                    {
                        // If item doesn't have a default warehouse
                        if (!BxCoreUtility.IsEmpty(item.DefaultWarehouseSBO))
                            refWarehouseCode = item.DefaultWarehouseSBO;
                        // If company mrp params don't has a default warehouse
                        else if (!BxCoreUtility.IsEmpty(mrpParam.CompanyDefaultWarehouse))
                            refWarehouseCode = mrpParam.CompanyDefaultWarehouse;
                        // Obtain warehouse from itemization
                        else
                        {
                            refWarehouseCode = "";
                            foreach (string whrsCode in warehouseLowLevels.Keys)
                            {
                                if (whrsCode != "***ALLWHTOTAL***")
                                {
                                    refWarehouseCode = whrsCode;
                                    break;
                                }
                            }
                        }
                    }

                    var rpPurch = new SResPlan();
                    // The plan's due date and time come from periodStartDay. Its state is NEW and
                    // its origin AutoMRP; the begin time is set separately below.
                    rpPurch.Initialize(item.ItemCodeSBO, VVMRPResourceTypeEnum.PurchaseOrderLine, 0, 0, plannedQuantityComplyed, true, refWarehouseCode, plannedUOM, BxCoreUtility.SplitDateTimeIntoDatePart(fixPlannedOrNot), BxCoreUtility.SplitDateTimeIntoTimePart(fixPlannedOrNot), VVOrderOriginEnum.AutoMRP);
                    rpPurch.MRPState = (int)MRPState.NEW;

                    rpPurch.BeginDateTime = plannedOrderDueDateTime;

                    // Every requirement stored under this key gets the new purchase as its
                    // DueDateRef. The purchase points back to the first of them through
                    // RequirementRef.
                    if (
                            warehouseRequirementPlans.ContainsKey(warehouseCode)
                            && warehouseRequirementPlans[warehouseCode].Count > 0
                       )
                    {
                        // set purchase
                        warehouseRequirementPlans[warehouseCode][0].DueDateRef = rpPurch;
                        foreach (var rp in warehouseRequirementPlans[warehouseCode])
                            rp.DueDateRef = rpPurch;
                        rpPurch.RequirementRef = warehouseRequirementPlans[warehouseCode][0];
                    }
                    addedPlans.Add(rpPurch);
                }
            }
            // New plans go through calc.Step and are queued in tobeAddedPurchasePlans; they are
            // not added to the resource plan array here.
            if (addedPlans.Count > 0)
            {
                var logRecommendations = new StringBuilder("");
                foreach (var rp in addedPlans)
                {
                    if (!BxCoreUtility.IsEmpty(logRecommendations)) logRecommendations.Append("; ");
                    calc.Step(rp);
                    tobeAddedPurchasePlans.Add(rp);
                    logRecommendations
                        .Append("Due=")
                        .Append(BxCoreUtility.DateToString(rp.DueDate))
                        .Append(", WH=")
                        .Append(rp.Warehouse)
                        .Append(", Qty=")
                        .Append(rp.Quantity);
                }
                mrpStats.Log(L.MRPCoreRecommendedPurchasesFormat(logRecommendations.ToString()));
            }
            // Both ref dictionaries are replaced with new instances, so the caller starts the next
            // period with empty requirement and low-level maps.
            warehouseRequirementPlans = new BxDictionary<string, List<SResPlan>>();
            MRPCore_PurchaseWarehouseLowLevelClear(ref warehouseLowLevels);
        }

        /// <summary>
        /// Replaces the instance rather than clearing it, so anyone still holding the old
        /// dictionary keeps its values.
        /// </summary>
        private void MRPCore_PurchaseWarehouseLowLevelClear(ref BxDictionary<string, decimal> warehouseLowLevels)
        {
            warehouseLowLevels = new BxDictionary<string, decimal>();
        }

        /// <summary>
        /// Keeps the lowest level seen per warehouse since the last clear. New keys start at 0, so
        /// a low level is never above 0. Example: levels 5, -3, 2 give a low level of 0, then -3,
        /// then -3.
        /// </summary>
        private void MRPCore_PurchaseWarehouseLowLevelUpdate(BxDictionary<string, decimal> warehouseCurrLevels, ref BxDictionary<string, decimal> warehouseLowLevels)
        {
            foreach(var whrsCode in warehouseCurrLevels.Keys)
            {
                decimal lowLevel;
                if (!warehouseLowLevels.TryGetValue(whrsCode, out lowLevel))
                    warehouseLowLevels.Add(whrsCode, 0);
                decimal currLevel = warehouseCurrLevels[whrsCode];
                if (currLevel < lowLevel)
                    warehouseLowLevels[whrsCode] = currLevel;
            }
        }

        /// <summary>
        /// Returns the tolerance in seconds. Days come from the item group when the item says to
        /// use it, otherwise from the item. Any nonzero day count wins over the global
        /// ToleranceTimeSeconds. Example: 2 days gives 2*86400 = 172800.
        /// </summary>
        private int GetToleranceTimeForItem(string itemCode, MRPParameters mrpParam)
        {
            var itemRow = GetItemRow(itemCode);
            ItemGroupRow itemGroupRow = GetItemGroupRow(itemRow.ItemsGroupCodeSBO);

            int toleranceDays = 0;
            if (itemRow.UseItemGroupsToleranceDays)
            {
                toleranceDays = itemGroupRow.ToleranceDaysSBO;
            }
            else
            {
                toleranceDays = itemRow.ToleranceDaysSBO;
            }

            if (toleranceDays != 0)
                return toleranceDays * 60 * 60 * 24;

            return mrpParam.ToleranceTimeSeconds;
        }

        /// <summary>
        /// Adds a zero-quantity stock-balance entry with state BACKORDER one minute after DateNow
        /// plus the backorder time. That is just after the date from which
        /// MRPCore_CreateRecommendationsForItemCode starts its zero-cross search, so the balance
        /// there is taken into account.
        /// </summary>
        private void MRPCore_AddBackorderSpecialPlan(
            string itemCode,
            int backorderTimeForItemSeconds, MRPDataHolder dholder, MRPParameters mrpParam)
        {
            DateTime deliveryTime = mrpParam.DateNow.AddSeconds(backorderTimeForItemSeconds);
            deliveryTime = deliveryTime.AddMinutes(1);

            var rpSpecialBackorderPlan = new SResPlan();
            rpSpecialBackorderPlan.Initialize(
                itemCode, VVMRPResourceTypeEnum.StockBalance, 0, 0, 0, false, "", "", 
                BxCoreUtility.SplitDateTimeIntoDatePart(deliveryTime), 
                BxCoreUtility.SplitDateTimeIntoTimePart(deliveryTime), VVOrderOriginEnum.None);
            rpSpecialBackorderPlan.MRPState = (int)MRPState.BACKORDER;
            rpSpecialBackorderPlan.OrderOrigin = VVOrderOriginEnum.None;
            rpSpecialBackorderPlan.DeltaQuantity = rpSpecialBackorderPlan.Quantity;
            dholder.ResourcePlanArray.Add(rpSpecialBackorderPlan);
        }

        /// <summary>
        /// Repeats: recalculate material accounts, find the first zero cross from the start date,
        /// and resolve it by production or sales-tree balancing. It stops when none is found, or
        /// when the same plan is returned twice in a row, which is logged as an error instead of
        /// looping forever.
        /// </summary>
        private void MRPCore_CreateRecommendationsForItemCode(string itemCode, MRPParameters mrpParam, MRPDataHolder dholder, BxPPSMRPStatistics mrpStatistic)
        {
            var itemRow = GetItemRow(itemCode);
            SResPlan referenceSResPlanForZeroCross = null;
            bool managedByWarehouse = false;
            
            bool itemIsPurchased = itemRow.ProcurementMethodSBO == VVProcurementMethodEnum.BuyItem;
            int leadTimeToleranceTimeForItem = GetToleranceTimeForItem(itemCode, mrpParam);
            // When BackOrder itemizes, the stock is already high when re-itemizing and there are no purchase planned orders
            bool bFirstIteration = true;

            // Adds a fake RP Balance to itemize even if everything is green at the beginning of the first line 
           
            int backorderTimeForItemSeconds = GetBackorderTimeForItem(itemCode, mrpParam);

            // Special top-order runs get no backorder entry, matching their NULL_Date search start
            // below.
            if (backorderTimeForItemSeconds > 0 && !mrpParam.RunningMRPForSpecialTopOrder)
            {
                MRPCore_AddBackorderSpecialPlan(itemCode, backorderTimeForItemSeconds, dholder, mrpParam);
            }
            // At most one stock balance is added, dated DateNow with IDLE state, and only when
            // none exists for the item yet.
            if (mrpParam.UseStock)
            {
                bool bAlreadyExists = false;
                var sortedPlanDict = dholder.ResourcePlanArray.ListForMaterialAccount(itemCode);
                foreach (var kvp in sortedPlanDict)
                {
                    if (kvp.Value.MRPResourceType == VVMRPResourceTypeEnum.StockBalance)
                    {
                        bAlreadyExists = true;
                        break;
                    }
                }

                if (!bAlreadyExists)
                {
                    var rpBalance = new SResPlan();
                    var dtBalance = mrpParam.DateNow;
                    rpBalance.Initialize(itemCode, 
                                         VVMRPResourceTypeEnum.StockBalance, 0, 0, 0, false, MRPSTOCKBALANCE, itemRow.InventoryUOMSBO,
                                         BxCoreUtility.SplitDateTimeIntoDatePart(dtBalance),
                                         BxCoreUtility.SplitDateTimeIntoTimePart(dtBalance),
                                         VVOrderOriginEnum.Initial);

                    rpBalance.MRPState = (int)MRPState.IDLE;
                    dholder.ResourcePlanArray.Add(rpBalance);
                }
            }
            
            while (true)
            {
                // Fetched again on each pass because the resolvers add plans to the array.
                var sortedPlanDict = dholder.ResourcePlanArray.ListForMaterialAccount(itemCode);
                CalculateMaterialAccounts(mrpParam, new MRPResourcePlanSortedDict(sortedPlanDict), itemCode);

                var affectedPlans = new List<SResPlan>();
                #region ReqStuck
                // Throw the backordered requirements away (backorder) before cross calculation
                DateTime dateToStartItemization = mrpParam.RunningMRPForSpecialTopOrder? 
                    BxCoreUtility.NULL_Date
                    : 
                    mrpParam.DateNow.AddSeconds(backorderTimeForItemSeconds);
                // The search starts at NULL_Date for special top-order runs, and otherwise at
                // DateNow plus the backorder time, so earlier shortfalls are left as backorder.
                var referenceSResPlan = FindZeroCrossFromDate(
                    sortedPlanDict, managedByWarehouse, dateToStartItemization, mrpParam.GroupRequirementIfOnSameDateTimeMinute, affectedPlans,
                    leadTimeToleranceTimeForItem, mrpStatistic);
                #endregion
                // If resolving the previous cross did not move the first cross, another pass would
                // find it again; the error is logged and the loop ends.
                if (referenceSResPlanForZeroCross != null && referenceSResPlanForZeroCross == referenceSResPlan)
                {
                    mrpStatistic.ErrorLogAdd(
                        VVMRPErrorEntryTypeEnum.Error,
                        L.MRPImpossibleToResolveRequirementFormat(referenceSResPlan.ResourceCode, BxCoreUtility.DecimalToDouble(referenceSResPlan.Quantity), referenceSResPlan.DueDateTime, referenceSResPlan.Warehouse),
                        "", 0, 0
                     );
                    referenceSResPlan = null;
                    break;
                }
                referenceSResPlanForZeroCross = referenceSResPlan;
                if (referenceSResPlan == null)
                {
                    // Solved
                    break;
                }

                #region resolve everything after this with no backorder

                // Notice that backorder plans are already used by best effort 
                if (
                        !mrpParam.RunningMRPForSpecialTopOrder
                        && bFirstIteration
                        && backorderTimeForItemSeconds > 0
                    )
                {
                    // Only on the first pass, a second search from DateNow shows whether the
                    // backorder window pushed the first cross later; if it did, that is logged.
                    var referenceSResPlan2 = FindZeroCrossFromDate(
                        sortedPlanDict, managedByWarehouse, mrpParam.DateNow, mrpParam.GroupRequirementIfOnSameDateTimeMinute, affectedPlans,
                        leadTimeToleranceTimeForItem, mrpStatistic);
                    if (referenceSResPlan.DueDateTime > referenceSResPlan2.DueDateTime)
                    {
                        LogBackorderApplied(referenceSResPlan, referenceSResPlan2, mrpStatistic, backorderTimeForItemSeconds);
                    }
                }
                #endregion
                #region Seek for solution
                // Purchased items that still have a zero cross end here with an exception; they
                // reach the chaining step below only when no cross is found.
                if (itemIsPurchased)
                {
                    throw new Exception("This code should not be reached, obsolete. - Purchase is handled by another method");
                        
                }

                // The plan quantity is temporarily set to the negated warehouse or total balance
                // (ungrouped, the balance it leaves at its due time, as the receipts of that time
                // sorted after it cover it) so the resolvers see the shortfall as a positive amount;
                // it is restored right after.
                decimal originalQuantity = referenceSResPlan.Quantity;
                decimal newQuantity;
                // Example: a TotalQuantity of -25 makes the plan's quantity 25 for the resolver.
                if (!mrpParam.GroupRequirementIfOnSameDateTimeMinute)
                    newQuantity = -FindZero_BalanceLeftAtDueTime(sortedPlanDict, referenceSResPlan, managedByWarehouse);
                else if (managedByWarehouse)
                    newQuantity = -referenceSResPlan.WarehouseQuantity;
                else
                    newQuantity = -referenceSResPlan.TotalQuantity;

                // Input warehouse or total
                referenceSResPlan.Quantity = newQuantity;

                // Leaf sales-order lines are balanced through the sales tree; every other cross is
                // resolved by production.
                if (referenceSResPlan is SResPlanSalesOrderLine
                    && ((SResPlanSalesOrderLine)referenceSResPlan).TreeType == VVTreeTypesEnum.Leaf)
                {
                    ResolveZeroCrossWithSalesTreeBalancing(mrpParam, dholder, referenceSResPlan, managedByWarehouse, mrpStatistic);
                }
                else
                {
                    ResolveZeroCrossByProduction(mrpParam, dholder, referenceSResPlan, managedByWarehouse, mrpStatistic, affectedPlans);
                }

                // The real quantity is restored so that the next material account calculation uses
                // the original demand.
                referenceSResPlan.Quantity = originalQuantity;
                #endregion

                bFirstIteration = false;

                // Logged after the restore, so the trace shows the plan's original quantity.
                mrpStatistic.MRPTrace_AddSeparatorItem(
                    L.MRPCore_CreatingRecommendationForZeroCrossFormat(referenceSResPlan.ResourceCode, BxCoreUtility.DecimalToDouble(referenceSResPlan.Quantity), referenceSResPlan.DueDate, referenceSResPlan.DueTime));
            }
            #region If the item is produced with an order multiple, or has a minimum order, the planned production orders should be chained
            // Chaining runs for produced items with an order multiple, or for any item with a
            // minimum order quantity.
            if ((!itemIsPurchased
                    && itemRow.OrderMultipleSBO > 0)
                || itemRow.MinOrderQuantitySBO > 0)
            {
                MRPCore_ProdOrderMultipleFixup_ChainDueDatesMultiple(itemCode, dholder, mrpParam);
            }
            #endregion
        }


        /// <summary>
        /// Backorder time is the item's lead time in days, counted only when
        /// LeadTimeIsBackorderTime is set and the lead time is positive. Example: 3 days gives
        /// 259200 seconds; otherwise 0.
        /// </summary>
        private int GetBackorderTimeForItem(string itemCode, MRPParameters mrpParam)
        {
            if (!mrpParam.LeadTimeIsBackorderTime)
                return 0;

            var itemRow = GetItemRow(itemCode);

            if (itemRow.LeadTimeSBO <= 0)
                return 0;
            return itemRow.LeadTimeSBO * 60 * 60 * 24; // In days
        }
        
        /// <summary>
        /// Walks the item's plans in sorted order. AutoMRP input lines with no DueDateRef that
        /// follow an AutoMRP planned production order are linked to the nearest such order before
        /// them. Input lines before the first production order are not linked. Example: P1, I1, I2,
        /// P2, I3 links I1 and I2 to P1 and I3 to P2.
        /// </summary>
        protected void MRPCore_ProdOrderMultipleFixup_ChainDueDatesMultiple(
            string itemCode, MRPDataHolder dholder, MRPParameters mrpParam)
        {
            var sortedPlanDict = dholder.ResourcePlanArray.ListForMaterialAccount(itemCode);
            // Do re-evaluation
            CalculateMaterialAccounts(mrpParam, new MRPResourcePlanSortedDict(sortedPlanDict), itemCode);
            var affectedPlans = new List<SResPlan>();
            SResPlan lastProductionPlan = null;
            foreach (var planId in sortedPlanDict.Keys)
            {
                var rplan = sortedPlanDict[planId];
                if (rplan.OrderOrigin == VVOrderOriginEnum.AutoMRP && rplan.MRPResourceType == VVMRPResourceTypeEnum.PlannedProductionOrder)
                {
                    // Main plan, push
                    MRPCore_ProdOrderMultipleFixup_AssignDeps(lastProductionPlan, affectedPlans);
                    lastProductionPlan = rplan;
                }
                else if (lastProductionPlan != null
                            && rplan.OrderOrigin == VVOrderOriginEnum.AutoMRP
                            && rplan.MRPResourceType == VVMRPResourceTypeEnum.ProductionOrderInputLine
                            && rplan.DueDateRef == null)
                {
                    affectedPlans.Add(rplan);
                }
            }
            MRPCore_ProdOrderMultipleFixup_AssignDeps(lastProductionPlan, affectedPlans);
        }

        /// <summary>
        /// With a null base nothing happens and the list is kept. Otherwise each plan gets the base
        /// as its DueDateRef and the list is emptied, so the next group starts fresh.
        /// </summary>
        protected void MRPCore_ProdOrderMultipleFixup_AssignDeps(SResPlan depPlanBase, List<SResPlan> depPlans)
        {
            if (depPlanBase == null)
                return;
            foreach (var depPlanOrig in depPlans)
                depPlanOrig.DueDateRef = depPlanBase;
            depPlans.Clear();
        }

        /// <summary>
        /// Adds a BOMCellPlan entry carrying the shortfall quantity that the caller temporarily set
        /// on zeroCross. It has the same warehouse, UoM and due time as zeroCross, BACKORDER state,
        /// and a DeltaQuantity equal to its quantity. It links back through RequirementRef and is
        /// logged as Generated.
        /// </summary>
        private SResPlan ResolveZeroCrossWithSalesTreeBalancing(
            MRPParameters mrpParam,
            MRPDataHolder dholder, 
            SResPlan zeroCross, 
            bool managedByWarehouse, 
            BxPPSMRPStatistics mrpStatistic)
        {
            var rp = new SResPlanSalesTreeBalancingEnter();
            rp.Initialize(
                    zeroCross.ResourceCode, VVMRPResourceTypeEnum.BOMCellPlan,
                    0, 0, zeroCross.Quantity,  
                    false, zeroCross.Warehouse, zeroCross.UoM,
                    zeroCross.DueDate, 
                    zeroCross.DueTime,
                    VVOrderOriginEnum.None);
            rp.MRPState = (int)MRPState.BACKORDER;
            rp.OrderOrigin = VVOrderOriginEnum.None;
            rp.DeltaQuantity = rp.Quantity;
            rp.RequirementRef = zeroCross;
            MRPCore_AddResPlanToLog(rp, MRP.MRPCoreDebug.MRPDebugLogType.Generated, mrpStatistic);
            dholder.ResourcePlanArray.Add(rp);
            return rp;
        }

        /// <summary>
        /// A plan counts as material only when GetItemRow finds an item for its ResourceCode.
        /// </summary>
        protected bool IsResPlanMaterial(SResPlan rplan)
        {
            //The only way to be 100% sure, considering
            //the frominsert feature
            if (GetItemRow(rplan.ResourceCode) != null)
                return true;
            else return false;
        }

        /// <summary>
        /// Format: due time, resource type, "#" document number, and the plan code in brackets.
        /// </summary>
        private string MRPCore_RPLogMessage(SResPlan rplan)
        {
            return rplan.DueDateTime + " " + rplan.MRPResourceType + "#" + rplan.DocNumber + " [" + rplan.Code + "]";
        }

        /// <summary>
        /// Records a new trace entry of the given log type; MRPCore_MoveResPlanToLog records an
        /// update to an existing one.
        /// </summary>
        private void MRPCore_AddResPlanToLog(SResPlan rplan, MRP.MRPCoreDebug.MRPDebugLogType ltype, BxPPSMRPStatistics mrpStatistic)
        {
            mrpStatistic.MRPTrace_AddAddItem(rplan.Code, rplan.ResourceCode, rplan.DueDateTime, rplan.DeltaQuantity, MRPCore_RPLogMessage(rplan), ltype);
        }

        private void MRPCore_MoveResPlanToLog(SResPlan rplan, BxPPSMRPStatistics mrpStatistic)
        {
            mrpStatistic.MRPTrace_AddUpdateItem(rplan.Code, rplan.DueDateTime, rplan.DeltaQuantity, MRPCore_RPLogMessage(rplan));
        }
        /// <summary>
        /// This method is responsible to:
        /// 1. Save the Full item list sorted that has been collected during dependecygraph for debugging
        /// 2. Log the dependency graph
        /// and does a bit of calculus for delta quantity
        /// </summary>
        /// <param name="mrpStatistic"></param>
        /// <param name="mrpParam"></param>
        /// <param name="dholder"></param>
        protected void MRPCore_CoreLogStartAndFill(
            BxPPSMRPStatistics mrpStatistic, MRPParameters mrpParam, MRPDataHolder dholder)
        {
            // StartWalk must come before GetNextNodeID; the node IDs are recorded in the order the
            // graph returns them until it returns null.
            dholder.ItemDependencyGraph.StartWalk();
            string nodeId;
            while ((nodeId = dholder.ItemDependencyGraph.GetNextNodeID()) != null)
            {
                mrpStatistic.MRPCoreDebug_FullItemListSorted.Add(nodeId);
            }

            decimal deltaQuantity = -1;
            // For every material plan, computes the delta quantity. A zero result leaves the
            // plan's existing DeltaQuantity untouched and writes no trace entry.
            foreach (var resPlan in dholder.ResourcePlanArray.FullList.Values)
            {
                if (!IsResPlanMaterial(resPlan))
                {
                    continue;
                }

                deltaQuantity = MaterialAccountCalculator.CalculateDeltaQuantity(
                    resPlan, GetItemRow(resPlan.ResourceCode), App.ServiceManager);
                if (deltaQuantity == 0)
                {
                    // Ignore 0
                    continue;
                }
                resPlan.DeltaQuantity = deltaQuantity;

                // Update materials involved
                MRPCore_AddResPlanToLog(resPlan, MRP.MRPCoreDebug.MRPDebugLogType.Collected, mrpStatistic);
            }
            // An empty separator marks the end of the collected entries in the trace.
            mrpStatistic.MRPTrace_AddSeparatorItem("");
        }

        /// <summary>
        /// Try to search a sales balance (forecast) to consume. Search backwards
        /// </summary>
        /// <param name="rpArr"></param>
        /// <param name="consumeDaysBack"></param>
        protected void ConsumeSalesForecasts_BackwardDays(KeyValuePair<SortedKey, SResPlan>[] rpArr, int consumeDaysBack, int currIdx, SResPlan forecastPlan)
        {
            // A window of zero days or less consumes nothing. The scan goes backwards from the
            // plan before the forecast and stops at the first plan due before the window, relying
            // on rpArr being in due order.
            if (consumeDaysBack <= 0)
                return;

            var consumeDate = forecastPlan.DueDate.AddDays(-consumeDaysBack);
            for (int i = currIdx - 1; i >= 0; --i)
            {
                var rplan = rpArr[i].Value;
                if (rplan.DueDate < consumeDate)
                    return;
                if ((rplan.MRPResourceType == VVMRPResourceTypeEnum.BOMRootCellPlan
                   || rplan.MRPResourceType == VVMRPResourceTypeEnum.ConsumePlan)
                    && rplan.ConsumeSalesForecast == true // Filter for forecasted sales 
                    && rplan.AlreadyConsumedByForecast == false // Not consumed by another Forecast
                    )
                {
                    // The forecast is reduced and floored at zero. The demand is marked consumed
                    // even when the forecast is already zero. Example: forecast 100 and demands of
                    // 30 and 90 give 70 and then 0.
                    forecastPlan.Quantity -= rplan.Quantity;
                    if (forecastPlan.Quantity < 0) forecastPlan.Quantity = 0;
                    rplan.AlreadyConsumedByForecast = true;
                }
            }
        }

        /// <summary>
        /// Try to search a sales balance (forecast) to consume. Search forwards.
        /// </summary>
        /// <param name="rpArr"></param>
        /// <param name="currIdx"></param>
        protected void ConsumeSalesForecasts_ForwardDays(KeyValuePair<SortedKey, SResPlan>[] rpArr, int consumeDaysForward, int currIdx, SResPlan forecastPlan)
        {
            // The forward mirror of the backward scan: it starts after the forecast and stops at
            // the first plan due after the window.
            if (consumeDaysForward <= 0)
                return;

            var consumeDate = forecastPlan.DueDate.AddDays(+consumeDaysForward);
            for (int i = currIdx + 1; i < rpArr.Length; i++)
            {
                var rplan = rpArr[i].Value;
                if (rplan.DueDate > consumeDate)
                    return;
                if ((rplan.MRPResourceType == VVMRPResourceTypeEnum.BOMRootCellPlan
                   || rplan.MRPResourceType == VVMRPResourceTypeEnum.ConsumePlan)
                    && rplan.ConsumeSalesForecast == true // Filter for forecasted sales 
                    && rplan.AlreadyConsumedByForecast == false // Not consumed by another Forecast
                    )
                {
                    forecastPlan.Quantity -= rplan.Quantity;
                    if (forecastPlan.Quantity < 0) forecastPlan.Quantity = 0;
                    rplan.AlreadyConsumedByForecast = true;
                }
            }
        }

        /// <summary>
        /// For each item, every SalesForecast plan is netted against nearby forecast-consuming
        /// demand. ForwardsOtherBackwards scans forward then backward, BackwardsOtherForwards
        /// backward then forward, and any other method backward only. Both directions use
        /// ConsumeDaysBack as the window.
        /// </summary>
        protected void ConsumeSalesForecasts(
                SortedList<string, bool> itemlist,
                MRPDataHolder dholder, MRPParameters mrpParam)
        {
            foreach (string item in itemlist.Keys)
            {
                var sortedPlanDict = dholder.ResourcePlanArray.ListForMaterialAccount(item);
                // The array copy gives the helpers index access to neighbouring plans; the
                // quantity changes land on the shared plan objects themselves.
                var rpArr = new KeyValuePair<SortedKey, SResPlan>[sortedPlanDict.Count];
                sortedPlanDict.CopyTo(rpArr, 0);
                for (int i = 0; i < rpArr.Length; i++)
                {
                    // Search a Sales Forecast
                    if (rpArr[i].Value.MRPResourceType == VVMRPResourceTypeEnum.SalesForecast)
                    {
                        var forecastPlan = rpArr[i].Value;
                        if (mrpParam.ConsumeMethod == VVConsumeMethodEnum.ForwardsOtherBackwards)
                        {
                            ConsumeSalesForecasts_ForwardDays(rpArr, mrpParam.ConsumeDaysBack, i, forecastPlan);
                        }
                        ConsumeSalesForecasts_BackwardDays(rpArr, mrpParam.ConsumeDaysBack, i, forecastPlan);
                        if (mrpParam.ConsumeMethod == VVConsumeMethodEnum.BackwardsOtherForwards)
                        {
                            ConsumeSalesForecasts_ForwardDays(rpArr, mrpParam.ConsumeDaysBack, i, forecastPlan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Progress callback: totalToDo restarts the bar with number as its total, and any other
        /// call advances it by one. Without a UI it does nothing.
        /// </summary>
        protected void RunMRPAllocSimulation_ProdOrderDoneCallback(bool totalToDo, int number)
        {
            if (myAppUITmp == null)
                return;
            if (totalToDo)
            {
                myAppUITmp.StopProgressBar();
                myAppUITmp.StartProgressBar(L.Calculating, number);
            }
            else
            {
                myAppUITmp.IncrementProgressBar();
            }
        }
        
        /// <summary>
        /// Runs the full simulation with false, DateTime.MinValue and a null item list for the
        /// extra parameters.
        /// </summary>
        public BxPPSDataSet RunMRPAllocationSimulationProgressBar(
            ValmeTor appUI, BxPPSMRPStatistics mrpStats, VirtualProductionOrderPinningCache vpoCache = null)
        {
            return RunMRPAllocationSimulationProgressBar(appUI, mrpStats, false, DateTime.MinValue, (List<string>)null, vpoCache);
        }
    }
}
