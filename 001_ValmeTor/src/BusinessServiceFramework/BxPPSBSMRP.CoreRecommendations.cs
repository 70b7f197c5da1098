/*
 * Drives the core MRP stages on the shared MRPDataHolder, with every step logging into the
 * statistics object. One walk of the item dependency graph creates production recommendations for
 * produced items. A second walk builds purchase recommendations for bought items, cycle by cycle,
 * from their material accounts. An allocation pass schedules pending production receipts, first
 * forward and then backward. After each allocation the order's tree is slid so that linked plans
 * and order dates follow it. In the backward direction the slid items are rechecked, which can
 * create further production recursively. Each stage starts by calling ClearLists on the resource
 * plan array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BxLibCore;
using BxLibCore.BusinessEntity;
using BxLibCore.BusinessObjects;
using BxLibCore.BusinessService;
using BxLibCore.DataAccess;
using BxLibCore.Config;

using BxDALforADONET;
using BxDALforSBODIAPI;

using BxPPSDataSets;
using static BxPPSDataSets.BxPPSDataSet;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSDataSets.DataObjects;
using static BxPPSBLLModules.BxPPSBLLModule;
using BxPPSDALModules;
using BxPPSLocalization;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.BusinessServiceFramework;
using BxPPSBOImplementations.General;
using BxPPSBOImplementations.InventoryGenEntry;
using BxPPSBOImplementations.InventoryGenExit;
using BxPPSBOImplementations.Deliveries;
using BxPPSBOImplementations.ProductionOrder;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        /// <summary>
        /// Propagates dates through a production order tree after allocation. In the forward
        /// direction, each parent plan collected for the root's document is pushed to no earlier
        /// than the order's output due date. In the backward direction, each non-output node pulls
        /// its dependent plans to no later than its own due date, and its produced items are
        /// gathered into itemsToCheckList for a shortage recheck.
        /// </summary>
        private void MRPCore_SlideProdOrder(ProdOrderRPTreeNode rootNode, out BxDictionary<string, List<SResPlan>> itemsToCheckList, BxPPSMRPStatistics mrpStatistic, MRPParameters mrpParam, MRPDataHolder dholder, bool isForward)
        {
            // Only the backward branch fills this dictionary, so a forward call returns it empty
            // and a following MRPCore_CheckItemsAndCreateIfNeeded call does nothing.
            itemsToCheckList = new BxDictionary<string, List<SResPlan>>(BxCoreUtility.DictionaryEqualityComparer);
            if (isForward)
            {
                List<SResPlan> allInputNodesToSlide = new List<SResPlan>();
                MRPCore_CollectAllParentResPlans(rootNode.ResPlan.DocEntry, mrpStatistic, mrpParam, dholder, allInputNodesToSlide);
                foreach (SResPlan resInput in allInputNodesToSlide)
                {
                    // The first ProductionOrderOutput plan found in AllNodesInPOReverse gives the
                    // target date; if the tree has none, the target stays BxCoreUtility.NULL_Date.
                    DateTime newDueDate = BxCoreUtility.NULL_Date;
                    foreach (ProdOrderRPTreeNode resOutput in rootNode.AllNodesInPOReverse) 
                        if ((resOutput.ResPlan != null) && (resOutput.ResPlan.MRPResourceType == VVMRPResourceTypeEnum.ProductionOrderOutput))
                        {
                            newDueDate = resOutput.ResPlan.DueDateTime;
                            break;
                        }
                    // Inputs only ever move later here. For example, an input due Monday 08:00
                    // against an output due Tuesday 14:00 becomes Tuesday 14:00; an input that is
                    // already later is left unchanged and only traced.
                    if (resInput.DueDateTime < newDueDate)
                    {
                        // The plan leaves the array before its due date changes and is added back
                        // afterwards, so the array's date-sorted lists take it under the new date.
                        dholder.ResourcePlanArray.Remove(resInput);
                        resInput.DueDateTime = newDueDate;
                        dholder.ResourcePlanArray.Add(resInput);
                    } else if (resInput.DueDateTime > newDueDate) { 
                        App.DebugWriteLine("SlideDueProblem1: " + resInput);
                    }
                    // For an order input, the owning order's allocation start is raised to the
                    // input's new date but never lowered; a start that is already later is only
                    // traced.
                    if (resInput.MRPResourceType == VVMRPResourceTypeEnum.ProductionOrderInput)
                    {
                        ProductionOrdersObjectRow pok = dholder.GetProdOrder(resInput.DocEntry);
                        if (pok.AllocateBeginDT < resInput.DueDateTime)
                        {
                            pok.AllocateBeginDT = resInput.DueDateTime;
                        }
                        else
                        {
                            if (pok.AllocateBeginDT > resInput.DueDateTime)
                            {
                                App.DebugWriteLine("SlideDueProblem2: " + pok.AbsoluteEntrySBO + ", " + resInput);
                            }
                           
                        }
                             
                    }
                    // Each plan is moved to the MRP log once it has been slid.
                    MRPCore_MoveResPlanToLog(resInput, mrpStatistic);
                }
            }
            else
            {
                foreach (ProdOrderRPTreeNode resOutput in rootNode.AllNodesInPOReverse)
                {
                    // Output nodes are skipped, and each other node that has a plan becomes the
                    // anchor for its dependents.
                    if ((resOutput.ResPlan != null) &&
                        (resOutput.ResPlan.MRPResourceType != VVMRPResourceTypeEnum.ProductionOrderOutput))
                    {
                        MRPCore_MoveResPlanToLog(resOutput.ResPlan, mrpStatistic);
                        List<SResPlan> inlist = new List<SResPlan>();
                        inlist.Add(resOutput.ResPlan);
                        // Dependents are gathered from a one-element list holding only this node's
                        // plan.
                        List<SResPlan> allInputNodesToSlide = MRPCore_CollectAllDependentResPlans(inlist, dholder);
                        
                        foreach (SResPlan resInput in allInputNodesToSlide)
                        {
                            // This mirrors the forward rule: dependents only move earlier, to the
                            // node's due date, with the same remove, change and add order on the
                            // array.
                            if (resInput.DueDateTime > resOutput.ResPlan.DueDateTime)
                            {
                                dholder.ResourcePlanArray.Remove(resInput);
                                resInput.DueDateTime = resOutput.ResPlan.DueDateTime;
                                dholder.ResourcePlanArray.Add(resInput);
                            }
                            else
                            {
                                if (resInput.DueDateTime < resOutput.ResPlan.DueDateTime)
                                {
                                    App.DebugWriteLine("SlideDueProblem1: " + resInput);
                                }
                            }

                            // DeltaQuantity is recomputed after the date move, from the plan and
                            // its item row.
                            resInput.DeltaQuantity = MaterialAccountCalculator.CalculateDeltaQuantity(resInput, GetItemRow(resInput.ResourceCode), App.ServiceManager);
                            // For a production receipt, the order's due date and time (joined into
                            // one value) are pulled back to the receipt's date when they are
                            // later, and are never pushed forward.
                            if (resInput is SResPlanProductionEnter) 
                            {
                                ProductionOrdersObjectRow pok = dholder.GetProdOrder(resInput.DocEntry);
                                DateTime pokNewDueDate = BxCoreUtility.JoinDateTimeComposite(pok.DueDateSBO, pok.DueTime);

                                if (pokNewDueDate > resInput.DueDateTime)
                                {
                                    pok.DueDateSBO = resInput.DueDate;
                                    pok.DueTime = resInput.DueTime;
                                }
                                else
                                {
                                    if (pokNewDueDate < resInput.DueDateTime)
                                    {
                                        App.DebugWriteLine("SlideDueProblem2: " + pok.AbsoluteEntrySBO + ", " + resInput);
                                    }
                                }
                            }
                            MRPCore_MoveResPlanToLog(resInput, mrpStatistic);
                        }

                        // Only produced (non-Buy) items are queued. Each item keeps one list, and
                        // a plan is added to it once even if it is reached again.
                        if (MRPCore_IsItemProduced(resOutput.ResPlan.ResourceCode))
                        {
                            List<SResPlan> itemCheckList;
                            if (!itemsToCheckList.TryGetValue(resOutput.ResPlan.ResourceCode, out itemCheckList))
                            {
                                itemCheckList = new List<SResPlan>();
                                itemsToCheckList.Add(resOutput.ResPlan.ResourceCode, itemCheckList);
                            }

                            if (!itemCheckList.Contains(resOutput.ResPlan))
                            {
                                itemCheckList.Add(resOutput.ResPlan);
                                
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any operation node in the tree has a plan whose MRPResult is 1;
        /// nodes without a plan are ignored.
        /// </summary>
        protected bool ProdOrderAllocationHasErrors(ProdOrderRPTreeNode rootNode)
        {
            foreach (ProdOrderRPTreeNode node in rootNode.AllNodesInPOReverse)
                if ((node.ResPlan != null) &&
                  (node.IsOperation) &&
                  (node.ResPlan.MRPResult == 1))
                    return true;
            return false;
        }

        protected string ProdOrderAllocationGetErrorsString(ProdOrderRPTreeNode rootNode)
        {
            string result = "";
            for (int s = rootNode.AllNodesInPOReverse.Count - 1; s >= 0; s--)
            {
                ProdOrderRPTreeNode node = rootNode.AllNodesInPOReverse[s];
                if ((node.ResPlan != null) && (node.IsOperation) && (node.ResPlan.MRPResult == 1))
                    result += @"Line " + (node.ResPlan.DocLine + 1) + @":" + node.POPosition.ProductionOrdersOperation.Message + Environment.NewLine;
            }
            return result;
        }

        /// <summary>
        /// Allocates pending production receipts one at a time, all forward plans first and then
        /// all backward plans. After each allocation it slides the order's tree and rechecks
        /// shortages. A receipt leaves the pool when it is set to MRPState 9, so each pass picks a
        /// new one until no plan of the phase is left in state 4 as ProductionOrderEnter.
        /// </summary>
        private void MRPCore_AllocateAndSlideRecommendations(BxPPSMRPStatistics mrpStatistic, MRPParameters mrpParam, MRPDataHolder dholder)
        {
            dholder.ResourcePlanArray.ClearLists();

            // This count runs across both phases and feeds both the progress message and the
            // message of the wrapping exception.
            int AllocCnt = 0;
            try
            {
                #region Forward Phase
                while (true)
                {
                    // Ascending date order means the earliest forward receipt is allocated first.
                    MRPResourcePlanSortedDict reslist = dholder.ResourcePlanArray.ListSortedByDateStraight; // application of list sortted straight, see RD03.2-BMS-023
                    SResPlanProductionEnter nextAllocable = null;
                    DateTime nextAllocableDate = DateTime.MinValue;
                    foreach (KeyValuePair<SortedKey, SResPlan> kv in reslist)
                    {
                        SResPlan res = kv.Value;

                        if (!res.IsForward) // In the first phase only forward plans are allocated
                            continue;

                        // Once a candidate exists, the scan ends at the first forward plan with a
                        // different date, whatever its state or type. Only receipts at the
                        // candidate's exact date compete.
                        if ((nextAllocable != null) && (res.DueDateTime != nextAllocableDate))
                            break; // Allocable are only inputs with the same date
                        if (res.MRPState == 4 && res.MRPResourceType == VVMRPResourceTypeEnum.ProductionOrderEnter)
                            if (nextAllocable != null)
                            {
                                // Among receipts at the same date, a later one replaces the
                                // candidate when its item does not depend on the candidate's item.
                                // For example, A at 10:00 followed by B at 10:00, with B not
                                // depending on A: B is allocated in this pass and A waits for a
                                // later pass.
                                if (!dholder.ItemDependencyGraph.DoesNodeDependOn(res.ResourceCode, nextAllocable.ResourceCode)) 
                                    nextAllocable = (SResPlanProductionEnter)res; // we can allocate shortage that has zero item with lower level of dependancy
                            }
                            else
                            {
                                nextAllocable = (SResPlanProductionEnter)res;
                                nextAllocableDate = res.DueDateTime;
                            }
                    }
                    // With no candidate left, the forward phase is done.
                    if (nextAllocable == null)
                        break;

                    SResPlanProductionEnter allocableInput = nextAllocable;
                    dholder.ResourcePlanArray.ValidateDebug();

                    AllocCnt++;
                    if (mrpStatistic.StatusUpdateCallback != null) mrpStatistic.StatusUpdateCallback(BxPPSStatusDisplayMessageType.Status, L.AllocatingRecommendationFormat(AllocCnt), 0);

                    mrpStatistic.Allocation.LogAllocateToDueDateStart(dholder.GetProdOrder(allocableInput.DocEntry), false);
                    // The final true selects forward allocation; the backward phase passes false.
                    ReallocateResPlan(allocableInput, mrpParam, dholder, mrpStatistic, true);
                    // State 9 takes the receipt out of the state-4 selection, so the loop makes
                    // progress.
                    allocableInput.MRPState = 9;
                    ProdOrderRPTreeNode rootNode = dholder.GetProdOrderRPTree(allocableInput.DocEntry);
                    if (ProdOrderAllocationHasErrors(rootNode))
                    {
                        // Negative DocEntry values get the virtual-order message and all others
                        // get the plain one; both carry the per-line errors from
                        // ProdOrderAllocationGetErrorsString.
                        if (allocableInput.DocEntry < 0)
                            mrpStatistic.ErrorLogAdd(VVMRPErrorEntryTypeEnum.ProductionOrderError, 
                                L.MRPErr_CouldntAllocateVirtualProductionOrderProducingFormat(allocableInput.DocNumber,allocableInput.DocEntry,
                                        BxCoreUtility.DecimalToDouble(allocableInput.Quantity),allocableInput.ResourceCode, allocableInput.DueDateTime), 
                                    ProdOrderAllocationGetErrorsString(rootNode), allocableInput.DocNumber, allocableInput.DocEntry);
                        else
                            mrpStatistic.ErrorLogAdd(VVMRPErrorEntryTypeEnum.ProductionOrderError, 
                                L.MRPErr_CouldntAllocateProductionOrderProducingFormat(allocableInput.DocNumber,allocableInput.DocEntry,
                                        BxCoreUtility.DecimalToDouble(allocableInput.Quantity),allocableInput.ResourceCode, allocableInput.DueDateTime), 
                                    ProdOrderAllocationGetErrorsString(rootNode), allocableInput.DocNumber, allocableInput.DocEntry);
                    }
                    dholder.ResourcePlanArray.ValidateDebug();
                    
                    // The allocated receipt is logged before its tree is slid.
                    MRPCore_MoveResPlanToLog(allocableInput, mrpStatistic);
                    
                    BxDictionary<string, List<SResPlan>> itemsToCheckList;
                    // The forward slide pushes parents after the order's output; itemsToCheckList
                    // comes back empty here.
                    MRPCore_SlideProdOrder(rootNode, out itemsToCheckList, mrpStatistic, mrpParam, dholder, true);

                    mrpStatistic.MRPTrace_AddSeparatorItem(L.MRPCore_SlidingProductionOrderFormat(allocableInput.DocEntry, allocableInput.DueDate, allocableInput.Code.ToString()));
                    
                    dholder.ResourcePlanArray.ValidateDebug();

                    MRPCore_CheckItemsAndCreateIfNeeded(itemsToCheckList, mrpStatistic, mrpParam, dholder);
                    dholder.ResourcePlanArray.ValidateDebug();
                }
                #endregion
                #region Backward Phase
                while (true)
                {
                    // Descending date order means the latest backward receipt is allocated first.
                    MRPResourcePlanSortedDict reslist = dholder.ResourcePlanArray.ListSortedByDateReverse; // application of list sortted reverse, see RD03.2-BMS-023
                    SResPlanProductionEnter nextAllocable = null;
                    DateTime nextAllocableDate = DateTime.MinValue;
                    foreach (KeyValuePair<SortedKey, SResPlan> kv in reslist)
                    {
                        SResPlan res = kv.Value;

                        if (res.IsForward) // In the first phase only forward plans are allocated
                            continue;

                        if ((nextAllocable != null) && (res.DueDateTime != nextAllocableDate))
                            break; // Allocable are only inputs with the same date

                        if (res.MRPState == 4 && res.MRPResourceType == VVMRPResourceTypeEnum.ProductionOrderEnter)
                            if (nextAllocable != null)
                            {
                                // This is the opposite test to the forward phase: a same-date
                                // receipt replaces the candidate only when its item does depend on
                                // the candidate's item.
                                if (dholder.ItemDependencyGraph.DoesNodeDependOn(res.ResourceCode, nextAllocable.ResourceCode)) 
                                    nextAllocable = (SResPlanProductionEnter)res; // we can allocate shortage that has zero item with lower level of dependancy
                            }
                            else
                            {
                                nextAllocable = (SResPlanProductionEnter)res;
                                nextAllocableDate = res.DueDateTime;
                            }
                    }
                    if (nextAllocable == null)
                        break;

                    SResPlanProductionEnter allocableInput = nextAllocable;
                    dholder.ResourcePlanArray.ValidateDebug();

                    AllocCnt++;
                    if (mrpStatistic.StatusUpdateCallback != null) mrpStatistic.StatusUpdateCallback(BxPPSStatusDisplayMessageType.Status, L.AllocatingRecommendationFormat(AllocCnt), 0);
                    
                    mrpStatistic.Allocation.LogAllocateToDueDateStart(dholder.GetProdOrder(allocableInput.DocEntry), false);
                    ReallocateResPlan(allocableInput, mrpParam, dholder, mrpStatistic, false);
                    allocableInput.MRPState = 9;

                    ProdOrderRPTreeNode rootNode = dholder.GetProdOrderRPTree(allocableInput.DocEntry);
                    if (ProdOrderAllocationHasErrors(rootNode))
                    {
                        if (allocableInput.DocEntry < 0)
                            mrpStatistic.ErrorLogAdd(VVMRPErrorEntryTypeEnum.ProductionOrderError,
                                L.MRPErr_CouldntAllocateVirtualProductionOrderProducingFormat(allocableInput.DocNumber,allocableInput.DocEntry,
                                        BxCoreUtility.DecimalToDouble(allocableInput.Quantity),allocableInput.ResourceCode, allocableInput.DueDateTime), 
                                ProdOrderAllocationGetErrorsString(rootNode), allocableInput.DocNumber, allocableInput.DocEntry);
                        else
                            mrpStatistic.ErrorLogAdd(VVMRPErrorEntryTypeEnum.ProductionOrderError,
                                L.MRPErr_CouldntAllocateProductionOrderProducingFormat(allocableInput.DocNumber,allocableInput.DocEntry,
                                        BxCoreUtility.DecimalToDouble(allocableInput.Quantity),allocableInput.ResourceCode, allocableInput.DueDateTime), 
                                ProdOrderAllocationGetErrorsString(rootNode), allocableInput.DocNumber, allocableInput.DocEntry);
                    }
                    dholder.ResourcePlanArray.ValidateDebug();
                    
                    MRPCore_MoveResPlanToLog(allocableInput, mrpStatistic);
                    
                    BxDictionary<string, List<SResPlan>> itemsToCheckList;
                    // The backward slide pulls dependents before each node and returns the
                    // produced items whose material accounts must be rechecked.
                    MRPCore_SlideProdOrder(rootNode, out itemsToCheckList, mrpStatistic, mrpParam, dholder, false);

                    mrpStatistic.MRPTrace_AddSeparatorItem(L.MRPCore_SlidingProductionOrderFormat(allocableInput.DocEntry, allocableInput.DueDate, allocableInput.Code.ToString()));

                    dholder.ResourcePlanArray.ValidateDebug();

                    // This call may create new production orders, which are slid and rechecked
                    // recursively before the next pass picks a receipt.
                    MRPCore_CheckItemsAndCreateIfNeeded(itemsToCheckList, mrpStatistic, mrpParam, dholder);
                    dholder.ResourcePlanArray.ValidateDebug();
                }
                #endregion
            }
            catch (Exception e)
            {

                // Any failure is rethrown with the allocation count and the size of FullList as
                // the message, and the original exception is kept as the inner exception.
                throw new Exception(AllocCnt.ToString() + " " + dholder.ResourcePlanArray.FullList.Count.ToString(), e); 
            }

        }

        /// <summary>
        /// For each queued produced item, checks whether its material account goes negative up to
        /// the first queued plan's due date plus the acceptable delay. If it does, and the item has
        /// a BOM with MRP planning, production is created for the missing quantity.
        /// </summary>
        private void MRPCore_CheckItemsAndCreateIfNeeded(BxDictionary<string, List<SResPlan>> itemsToCheckList, BxPPSMRPStatistics mrpStatistic, MRPParameters mrpParam, MRPDataHolder dholder)
        {
            if (itemsToCheckList.Count > 0)
            {
                foreach (string itemCode in itemsToCheckList.Keys) 
                {
                    if (!MRPCore_IsItemProduced(itemCode))
                        continue;
                        
                    // The first plan stored for the item supplies both the date and the template.
                    // For lists from the backward slide, that is the first node reached in
                    // AllNodesInPOReverse.
                    SResPlan minPlan = itemsToCheckList[itemCode][0];
                    DateTime toDueTime = minPlan.DueDateTime;
                    
                    decimal checkResult = MRPCore_CheckMaterialAccNegativeWithAcceptableDelay(itemCode, toDueTime, dholder, mrpParam, mrpStatistic);
                    // A result of 0 means no negative crossing up to the date, so nothing is
                    // created.
                    if (checkResult > 0)
                        if (ItemHasBOMAndPlanningIsMRP(itemCode)) MRPCore_CreateMoreProductionRecursive(itemCode, minPlan, checkResult, dholder, mrpParam, mrpStatistic);
                }
            }
        }

        /// <summary>
        /// Creates one more production order for neededQty, then slides and rechecks it, which can
        /// call back into MRPCore_CheckItemsAndCreateIfNeeded again. The recursion ends when no
        /// shortage remains or ResolveZeroCrossByProduction returns null.
        /// </summary>
        private void MRPCore_CreateMoreProductionRecursive(string itemCode, SResPlan minPlan, decimal neededQty, MRPDataHolder dholder, MRPParameters mrpParam, BxPPSMRPStatistics mrpStats)
        {
            // minPlan is borrowed as the request: its quantity is set to the shortage for the call
            // and restored right after, so the queued plan keeps its own quantity.
            decimal saveQty = minPlan.Quantity;
            minPlan.Quantity = neededQty;
            SResPlanProductionEnter newIOESR = ResolveZeroCrossByProduction(mrpParam, dholder, minPlan, false, mrpStats , null);
            minPlan.Quantity = saveQty; // relax
            if (newIOESR == null)
                return;
            
            ProdOrderRPTreeNode newRootNode = dholder.GetProdOrderRPTree(newIOESR.DocEntry);
            if (newRootNode == null)
                throw new Exception("Cannot get rootNode, shouldn't happen");
            BxDictionary<string, List<SResPlan>> subItemsToCheckList;
            // The new order is slid in its own direction, taken from IsForward of the created
            // receipt.
            MRPCore_SlideProdOrder(newRootNode, out subItemsToCheckList, mrpStats, mrpParam, dholder, newIOESR.IsForward);
            MRPCore_CheckItemsAndCreateIfNeeded(subItemsToCheckList, mrpStats, mrpParam, dholder);
        }

        /// <summary>
        /// Returns the same value for every item: 0.2 days, which is 4.8 hours, or 4 h 48 min.
        /// </summary>
        private double MRPCore_GetItemAcceptableDelayDays(string itemCode)
        {
            return 0.2;
        }

        /// <summary>
        /// Returns the shortage as a positive amount: 0 when no zero crossing is found up to
        /// toDateTime plus the delay, otherwise the negated total at the crossing. For example, a
        /// due time of Monday 10:00 widens to Monday 14:48, and a crossing with TotalQuantity -15
        /// returns 15.
        /// </summary>
        private decimal MRPCore_CheckMaterialAccNegativeWithAcceptableDelay(string itemCode, DateTime toDateTime, MRPDataHolder dholder, MRPParameters mrpParam, BxPPSMRPStatistics mrpStatistics)
        {
            decimal retVal = 0;
            toDateTime = toDateTime.AddDays(MRPCore_GetItemAcceptableDelayDays(itemCode));
            MRPResourcePlanSortedDict resourceList = dholder.ResourcePlanArray.ListForMaterialAccount(itemCode);
            // Accounts are calculated on a new dictionary built from resourceList, while the
            // zero-cross search below reads resourceList itself.
            CalculateMaterialAccounts(mrpParam, new MRPResourcePlanSortedDict(resourceList), itemCode);

            SResPlan zeroCrossingNode = FindZeroCrossUpToDate(resourceList, GetItemManagedByWarehouse(itemCode), toDateTime, 
                mrpParam.DateNow, true, null,
                GetToleranceTimeForItem(itemCode, mrpParam), mrpStatistics);
            
            if (zeroCrossingNode != null)
            {
                // A found crossing must carry a negative total; anything else throws rather than
                // returning a non-positive shortage.
                if (zeroCrossingNode.TotalQuantity >= 0)
                    throw new Exception("Zerocross should have negative total qty");
                retVal = -zeroCrossingNode.TotalQuantity;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the item's order interval row, or null when the item's interval id is 0 or
        /// below. Rows are cached in myInventoryCycleCache by id, so the master data lookup runs
        /// once per id, and whatever it returns, null included, is cached.
        /// </summary>
        private InventoryCyclesRow GetOrderInterval(String itemCode)
        {
            int oiId = GetItemRow(itemCode).OrderIntervalsSBO;
            if (oiId > 0)
            {                
                if (myInventoryCycleCache.ContainsKey(oiId))
                    return myInventoryCycleCache[oiId];
                else
                {
                  
                    InventoryCyclesRow result = App.BLLModulesManager.GetMasterDataBLLModule().
                        InventoryCyclesGetByKey(App.DBConnectionParams, oiId); 
                    myInventoryCycleCache.Add(oiId, result);
                    return result;
                }
            }
            else
                return null;

        }

        private bool GetItemManagedByWarehouse(string itemCode)
        {
            // allways accounting on global level without warehouse level
            return false;
        }

        #region Planning and Procurement
        /// <summary>
        /// An item counts as purchased only when its procurement method is Buy.
        /// </summary>
        protected bool MRPCore_IsItemPurchased(string itemCode)
        {
            ItemsObjectRow item = GetItemRow(itemCode);
            bool result = item.ProcurementMethodSBO == VVProcurementMethodEnum.Buy;
            return result;
        }

        /// <summary>
        /// Any procurement method other than Buy counts as produced, so every item is exactly one
        /// of purchased or produced.
        /// </summary>
        protected bool MRPCore_IsItemProduced(string itemCode)
        {
            return !MRPCore_IsItemPurchased(itemCode);
        }
        #endregion

        #region Create Production
        /// <summary>
        /// Walks the item dependency graph in the order GetNextNodeID yields and creates production
        /// recommendations for each MRP-planned produced item.
        /// </summary>
        protected void MRPCore_CreateRecommendationsProduce(BxPPSMRPStatistics mrpStatistic, MRPParameters mrpParam, MRPDataHolder dholder)
        {
            dholder.ResourcePlanArray.ClearLists();
            dholder.ItemDependencyGraph.StartWalk();
            string itemCode;
            // The progress total is the size of the debug item list, while mf counts the nodes
            // yielded by the walk.
            int mfitemCount = mrpStatistic.MRPCoreDebug_FullItemListSorted.Count;
            int mf = 0;
            while ((itemCode = dholder.ItemDependencyGraph.GetNextNodeID()) != null)
            {
                mf += 1;
                ItemsObjectRow item = GetItemRow(itemCode);
                if (mrpStatistic.StatusUpdateCallback != null) mrpStatistic.StatusUpdateCallback(BxPPSStatusDisplayMessageType.Status, L.ProcessingItemProductionRecommendationsFormat(mf,mfitemCount), 0);

                // Non-MRP items are logged and skipped. MTO items are skipped silently, and only
                // in a normal run with SkipMTOFromNormalMRP set.
                if (item.PlanningSystemSBO != VVPlanningSystemEnum.MRP)
                {
                    mrpStatistic.Log(L.MRPCore_SkippingItemProduceBecauseItIsNotMRPTypeFormat(itemCode));
                    continue;
                }

                if (!mrpParam.RunningMRPForSpecialTopOrder && mrpParam.SkipMTOFromNormalMRP && item.MTOPlanning)
                    continue; // Make-To-Order item - should not be covered in normal MRP (see RD03.2-BMS-020)

                if (MRPCore_IsItemProduced(itemCode))
                    MRPCore_CreateRecommendationsForItemCode(itemCode, mrpParam, dholder, mrpStatistic);
                
            }
        }
        #endregion

        #region Create Purchase
        /// <summary>
        /// Walks the dependency graph and, for each MRP-planned bought item, steps through its
        /// material account plan by plan. It groups plans into order cycles and closes each cycle
        /// through MRPCore_ClosePeriod, which collects new purchase recommendations; these are
        /// added to the data holder once the item is done.
        /// </summary>
        protected void MRPCore_CreateRecommendationsPurchase(BxPPSMRPStatistics mrpStatistic, MRPParameters mrpParam, MRPDataHolder dholder)
        {
            dholder.ResourcePlanArray.ClearLists();
            dholder.ItemDependencyGraph.StartWalk();
            string itemCode;
            while ((itemCode = dholder.ItemDependencyGraph.GetNextNodeID()) != null)
            {
                if (GetItemRow(itemCode).PlanningSystemSBO != VVPlanningSystemEnum.MRP)
                {
                    mrpStatistic.Log(L.MRPCore_SkippingItemPurchaseBecauseItIsNotMRPTFormat(itemCode));
                    continue;
                }

                if (!mrpParam.RunningMRPForSpecialTopOrder && mrpParam.SkipMTOFromNormalMRP && GetItemRow(itemCode).MTOPlanning)
                    continue; // Make-To-Order item - should not be covered in normal MRP (see RD03.2-BMS-020)

                mrpStatistic.Log(L.MRPCoreCheckingIfPurchaseRecommendationsNeeFormat(itemCode));

                // Produced items belong to the production pass; only Buy items continue here.
                if (!MRPCore_IsItemPurchased(itemCode))
                {
                    continue;
                }
                ItemsObjectRow item = GetItemRow(itemCode);

                InventoryCyclesRow orderInterval = GetOrderInterval(itemCode);
                // orderInterval is null when the item's interval id is 0 or below.
                CycleCalculator cCal = new CycleCalculator(orderInterval,mrpParam.FromDate);

                // With a positive tolerance, this pre-pass call is paired with
                // MoveItemWithToleranceAfterPurchasePhase, which runs after the new
                // recommendations are added.
                int toleranceTime = GetToleranceTimeForItem(itemCode, mrpParam);
                if (toleranceTime > 0)
                    MoveItemWithToleranceBeforePurchasePhase(itemCode, toleranceTime, dholder);

                MRPResourcePlanSortedDict reslist = dholder.ResourcePlanArray.ListForMaterialAccount(itemCode);
                MaterialAccountCalculator matAcc = new MaterialAccountCalculator(itemCode, this, App.ServiceManager); // creation at item
                matAcc.Init();

                // These hold the per-warehouse low levels and the plans that drove them. Both are
                // reset at the start and again for each plan at the first due date on or after
                // DateNow.
                BxDictionary<string, decimal> warehouseLowLevelClear = null;
                BxDictionary<string, List<SResPlan>> warehouseLowLevelResPlan = null;
                DateTime cycleStartDate = BxCoreUtility.NULL_Date;

                List<SResPlan> createdPurrec = new List<SResPlan>();
                
                MRPCore_PurchaseWarehouseLowLevelClear(ref warehouseLowLevelClear);
                warehouseLowLevelResPlan = new BxDictionary<string, List<SResPlan>>();
                // At first we have to check if there is not any higher followin purchase
                bool checkForHigherFollowingPurchase = true;
                // Holds the first due date on or after DateNow. While plans keep that date,
                // tracking is reset; the first plan with a different date turns the check off for
                // the rest of the item.
                DateTime checkForHigherFollowingPurchaseDueDate = BxCoreUtility.NULL_Date;

                foreach (KeyValuePair<SortedKey, SResPlan> kv in reslist)
                {
                    SResPlan rpl = kv.Value;
                    // With IgnoreOrderCycleSettings, the cycle is looked up from the date alone,
                    // dropping the time.
                    DateTime cstart = cCal.GetCycleStartDay(mrpParam.IgnoreOrderCycleSettings? rpl.DueDateTime.Date: rpl.DueDateTime);

                    // The first plan opens the first cycle, even if it falls before DateNow.
                    if (BxCoreUtility.IsNullDate(cycleStartDate))
                        cycleStartDate = cstart;
                                        
                    // Unless cycle settings are ignored, plans before DateNow never reset tracking
                    // or close a cycle, so they stay in the cycle opened by the first plan.
                    if ((kv.Value.DueDateTime >= mrpParam.DateNow) || mrpParam.IgnoreOrderCycleSettings)
                    {
                        if (checkForHigherFollowingPurchase)
                        {
                            if (!BxCoreUtility.IsNullDate(checkForHigherFollowingPurchaseDueDate) &&
                                (kv.Value.DueDateTime != checkForHigherFollowingPurchaseDueDate))
                            {
                                checkForHigherFollowingPurchase = false;
                            }
                            else
                            {
                                // The reset happens before Step, so this plan's own effect is
                                // still counted.
                                MRPCore_PurchaseWarehouseLowLevelClear(ref warehouseLowLevelClear);
                                warehouseLowLevelResPlan = new BxDictionary<string, List<SResPlan>>();
                                checkForHigherFollowingPurchaseDueDate = kv.Value.DueDateTime;
                            }
                        }
                        // Close cycle if necessary (but only after cycle start date)
                        if (cstart != cycleStartDate)
                        {
                            // The finished cycle is closed before this plan is stepped, so this
                            // plan opens the next cycle. For example, with weekly cycles, a plan
                            // whose cycle starts next Monday first closes this week's cycle.
                            MRPCore_ClosePeriod(item, cycleStartDate, ref warehouseLowLevelClear, ref createdPurrec, matAcc, mrpStatistic, mrpParam, ref warehouseLowLevelResPlan);
                            cycleStartDate = cstart;
                        }
                    }
                    matAcc.Step(rpl); // Add next day to bucket and count

                    // Consuming plans are recorded both under their own warehouse and under the
                    // ***ALLWHTOTAL*** key, which gathers every warehouse.
                    if (rpl.DeltaQuantity < 0)
                    {
                        if (!warehouseLowLevelResPlan.ContainsKey(rpl.Warehouse)) warehouseLowLevelResPlan.Add(rpl.Warehouse,new List<SResPlan>());
                        if (!warehouseLowLevelResPlan.ContainsKey("***ALLWHTOTAL***")) warehouseLowLevelResPlan.Add("***ALLWHTOTAL***", new List<SResPlan>());
                        warehouseLowLevelResPlan[rpl.Warehouse].Add(rpl);
                        warehouseLowLevelResPlan["***ALLWHTOTAL***"].Add(rpl);
                    }

                    // Reset lowlevel for newly calculated cycle
                    MRPCore_PurchaseWarehouseLowLevelUpdate(matAcc.CurrentWarehouseQuantities,ref warehouseLowLevelClear);
                }
                // Close last cycle even if not closed
                MRPCore_ClosePeriod(item, cycleStartDate, ref warehouseLowLevelClear, ref createdPurrec, matAcc, mrpStatistic, mrpParam, ref warehouseLowLevelResPlan);
                // Add new purchase recommendations to dholder
                if (createdPurrec.Count > 0)
                {
                    // New recommendations enter the data holder only after the loop and the last
                    // close, so they are not part of the reslist walked above.
                    foreach (SResPlan newPurRec in createdPurrec)
                    {
                        dholder.AddResourcePlan(newPurRec);
                        MRPCore_AddResPlanToLog(newPurRec, MRP.MRPCoreDebug.MRPDebugLogType.Generated, mrpStatistic);
                    }
                    mrpStatistic.MRPTrace_AddSeparatorItem(L.MRPCore_CreatedNPurchaseRecommendationsForItemFormat(createdPurrec.Count, itemCode));
                }
                
                if (toleranceTime > 0)
                    MoveItemWithToleranceAfterPurchasePhase(itemCode, toleranceTime, dholder);
            }
        }

        #endregion
    }
}
