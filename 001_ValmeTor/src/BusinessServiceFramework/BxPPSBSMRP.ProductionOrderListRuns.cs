/*
 * Runs the MRP resource allocation for a list of production orders. It also applies an externally
 * computed schedule and rolls make-to-order child orders in behind their parents. The central
 * overload resolves the date range and features, loads items, capacities and existing allocations,
 * and frees the listed orders' old allocations in one transaction. It then plans each active order
 * in two passes (dates first, then the real strategy), saves lines and missing-capacity reports,
 * and commits capacity segments unless only calculating or simulating. Item and BOM caches are
 * filled during a run and released in its finally block. The third-party scheduling run and the
 * MTO roll both end by calling back into this allocation run.
 */
using BxDALInterfaces;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSDALModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.BusinessServiceFramework.MRP;
using System;
using System.Collections.Generic;
using System.Linq;
using TxDataSets;
using static BxPPSDataSets.BxPPSDataSet;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        /// <summary>
        /// Re-plans the orders that lost their allocations during third-party scheduling, using a
        /// committing MRP run with a fresh statistics object. Because that run loads all existing
        /// allocations and frees only those of the listed orders, the externally set allocations
        /// stay in place while these orders are planned.
        /// </summary>
        private void ThirdPartySchedulingReallocateRemovedProductionOrders(ValmeTor appCore, string transactionID, DateTime? requestDate, List<ProductionOrdersObjectRow> removedProductionOrders, 
            List<TxDataSet.LogRow> results)
        {
            BxPPSMRPStatistics mrpLog = new BxPPSMRPStatistics(App, false);
            // onlyCalculate is false, so the overload chain uses its defaults: no simulation, no
            // UI, no start date and auto-roll enabled.
            RunMRPForProductionOrderList(removedProductionOrders, false, mrpLog);
        }

        /// <summary>
        /// Applies an external schedule in a fixed order. It removes the old allocations of the
        /// externally scheduled orders, collects orders that conflict with the new shift days or
        /// orders, and removes their allocations too. It then validates and writes the shift days,
        /// writes the external dates and allocations, and finally re-plans the conflicting orders.
        /// Every step appends its log rows to one list, which is returned.
        /// </summary>
        public List<TxDataSet.LogRow> RunThirdPartyScheduling(ValmeTor appCore, string transactionID, DateTime? requestDate,
            List<BxPPSDataSet.ShiftPlanDayRow> extShiftPlanDays, Dictionary<int, ProductionOrdersObjectRow> extProductionOrders,
            Dictionary<int, List<ProductionOrderOperationObjectRow>> extOperations, Dictionary<int, List<BxPPSDataSet.ResourceAllocationRow>> extAllocations,
            Dictionary<int, List<BxPPSDataSet.ResourceCapacitySegmentRow>> extResources)
        {
            List<TxDataSet.LogRow> results = new List<TxDataSet.LogRow>();
            InitializeGlobalParameters();

            // External orders are matched to stored orders by AbsoluteEntrySBO.
            List<int> extProdOrderDocEntries = new List<int>();
            foreach (ProductionOrdersObjectRow extProdOrder in extProductionOrders.Values)
            {
                extProdOrderDocEntries.Add(extProdOrder.AbsoluteEntrySBO);
            }
            List<ProductionOrdersObjectRow> extBussProdOrders = null;
            Dictionary<string, ProductionOrders_LinesObjectRow> extBussProdOrderLinesByKeys = null;
            // These stored copies are the rows whose allocations are removed; the external rows in
            // extProductionOrders still supply the new dates and allocations later.
            LoadProductionOrdersForReallocation(extProdOrderDocEntries, null, out extBussProdOrders, out extBussProdOrderLinesByKeys);
            List<int> conflictedProdOrderDocEntries = new List<int>();
            // The external orders' own old allocations are removed before either conflict check
            // runs.
            ThirdPartySchedulingRemoveAllocations(appCore, transactionID, requestDate, extBussProdOrders, results);

            // Both collect steps append into conflictedProdOrderDocEntries, so the list holds the
            // conflicts found by both.
            ThirdPartySchedulingCollectShiftPlanConflicts(appCore, transactionID, requestDate, extShiftPlanDays, conflictedProdOrderDocEntries, results);
            ThirdPartySchedulingCollectProductionOrderConflicts(appCore, transactionID, requestDate, extProductionOrders, extOperations, extAllocations, extResources, conflictedProdOrderDocEntries, results);

            List<ProductionOrdersObjectRow> conflictedProductionOrders = null;
            // The lines map is reset and reused only as the out target; just
            // conflictedProductionOrders is used afterwards.
            extBussProdOrderLinesByKeys = null;
            LoadProductionOrdersForReallocation(conflictedProdOrderDocEntries, null, out conflictedProductionOrders, out extBussProdOrderLinesByKeys);
            // Conflicting orders lose their allocations before the new shift days and external
            // allocations are written; they get new ones only in the final step.
            ThirdPartySchedulingRemoveAllocations(appCore, transactionID, requestDate, conflictedProductionOrders, results);

            ThirdPartySchedulingValidateShiftPlanSingularity(appCore, transactionID, requestDate, extShiftPlanDays, results);

            ThirdPartySchedulingSetShiftDays(appCore, transactionID, requestDate, extShiftPlanDays, results);

            // Gets both the stored copies and the external rows, with their operations,
            // allocations and resource segments keyed by order.
            ThirdPartySchedulingSetDatesAndAllocations(appCore, transactionID, requestDate, extBussProdOrders, extProductionOrders, extOperations, extAllocations, extResources, results);

            // Runs last, so the conflicting orders are planned against the new shift days and
            // external allocations.
            ThirdPartySchedulingReallocateRemovedProductionOrders(appCore, transactionID, requestDate, conflictedProductionOrders, results);
            return results;
        }
        /// <summary>
        /// Shortest form: no simulation, no UI, no start date, auto-roll enabled and no update
        /// callbacks.
        /// </summary>
        public void RunMRPForProductionOrderList(List<ProductionOrdersObjectRow> prodOrderList, bool onlyCalculate, BxPPSMRPStatistics mrpLog)
        {
            RunMRPForProductionOrderList(prodOrderList, onlyCalculate, mrpLog, false, BxCoreUtility.NULL_Date, null);
        }
        public void RunMRPForProductionOrderList(List<ProductionOrdersObjectRow> prodOrderList, bool onlyCalculate, BxPPSMRPStatistics mrpLog, ValmeTor appUI)
        {
            RunMRPForProductionOrderList(prodOrderList, onlyCalculate, mrpLog, false, BxCoreUtility.NULL_Date, appUI); 
        }
        /// <summary>
        /// Adds simulation control; dateNowIsFromDate stays false.
        /// </summary>
        public void RunMRPForProductionOrderList(List<ProductionOrdersObjectRow> prodOrderList, bool onlyCalculate, BxPPSMRPStatistics mrpLog, bool plannedSimulationMode, DateTime toDateSimulation, ValmeTor appUI)
        {
            RunMRPForProductionOrderList(prodOrderList, onlyCalculate, mrpLog, plannedSimulationMode, toDateSimulation, appUI, false);
        }
        public void RunMRPForProductionOrderList(List<ProductionOrdersObjectRow> prodOrderList, bool onlyCalculate, 
            BxPPSMRPStatistics mrpLog, bool plannedSimulationMode, DateTime toDateSimulation, ValmeTor appUI, bool dateNowIsFromDate)
        {
            // Fills the rest with defaults: empty start date, auto-roll not disabled, and no
            // callbacks or user data.
            RunMRPForProductionOrderList(prodOrderList, onlyCalculate, mrpLog, plannedSimulationMode, toDateSimulation, appUI, dateNowIsFromDate, BxCoreUtility.NULL_Date, false, null, null, null);
        }
        /// <summary>
        /// Full MRP run. onlyCalculate plans without committing and copies the result allocations
        /// into the log. plannedSimulationMode also skips commits and instead writes results into
        /// the log's simulation data set. startDate and dateNowIsFromDate shape the from date.
        /// disableAutoRoll suppresses the MTO child roll. onProductionOrderUpdate is handed to each
        /// order save, and onCapacitySegmentsUpdate is called just before the capacity segments are
        /// committed, each with userData.
        /// </summary>
        public void RunMRPForProductionOrderList(List<ProductionOrdersObjectRow> prodOrderList, bool onlyCalculate,
            BxPPSMRPStatistics mrpLog, bool plannedSimulationMode, DateTime toDateSimulation, ValmeTor appUI, bool dateNowIsFromDate,
            DateTime startDate, bool disableAutoRoll,
            BxPPSBLLModule.OnProductionOrderUpdate onProductionOrderUpdate,
            OnCapacitySegmentsUpdate onCapacitySegmentsUpdate,
            object userData)
        {
            // An empty list returns before the caches are cleared or any parameter or log object
            // is created.
            if (prodOrderList.Count == 0) return;
            
            MRPParameters mrpParams = MRPParameters.CreateMRPParametersForProdOrderList(App, prodOrderList, dateNowIsFromDate, startDate);
            MRPDataHolder mrpData = new MRPDataHolder(App);

            ClearItemAndBOMCaches();

            InitializeGlobalParameters();
            // Without a caller log a new one is created, but the merge of missing-capacity rows
            // into simulation results further down checks only the caller's mrpLog.
            BxPPSMRPStatistics curMrpLog = (mrpLog != null) ? mrpLog : new BxPPSMRPStatistics(App, true);
            curMrpLog.DebugCalculations = true;
            curMrpLog.ProductionOrderListForMRP = prodOrderList;

            // Simulation never commits, and its range is only ever widened. For example, if the
            // computed ToDate is day 20 and toDateSimulation is day 30, planning runs to day 30;
            // if the computed ToDate is later, it is kept.
            if (plannedSimulationMode)
            {
                mrpParams.CommitAllocations = false;
                mrpParams.PlannedSimulation = true;
                if (mrpParams.ToDate < toDateSimulation) mrpParams.ToDate = toDateSimulation;
            }
            // features uses the feature name as both key and value; fixedResources is filled by
            // CollectFeaturesAndFixResourcesFromProdOrder.
            SortedList<string, string> features = new SortedList<string, string>();
            SortedList<string, bool> fixedResources = new SortedList<string, bool>();

            List<int> prodOrderDocEntries = new List<int>();
            foreach (ProductionOrdersObjectRow prodOrderRow in prodOrderList)
            {
                prodOrderDocEntries.Add(prodOrderRow.AbsoluteEntrySBO);
            }
            // One query fetches the existing allocations for all listed orders; each order then
            // picks its own rows with FindRowsByDocEntry.
            BxPPSDataSet.ResourceAllocationDataTable resourceAllocationDataTable = this.App.BLLModulesManager.GetBLLModule().ResourceAllocationsGetByProdOrderDocEntries(App.DBConnectionParams, prodOrderDocEntries);

            foreach (ProductionOrdersObjectRow prodOrder in prodOrderList)
            {
                CollectFeaturesAndFixResourcesFromProdOrder(prodOrder, ref features, ref fixedResources);
                // Features of work centers that already carry allocations for these orders are
                // added as well, so their limits and capacities are loaded along with the orders'
                // own features.
                foreach (BxPPSDataSet.ResourceAllocationRow resourceAllocationRow in resourceAllocationDataTable.FindRowsByDocEntry(prodOrder.AbsoluteEntrySBO))
                {
                    BxPPSDataSet.WorkCenterFeaturesDataTable workCenterFeaturesTable = this.App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().WorkCenterFeaturesQuery(this.App.DBConnectionParams, resourceAllocationRow.ResourceCodeTrans);
                    foreach (BxPPSDataSet.WorkCenterFeaturesRow workCenterFeaturesRow in workCenterFeaturesTable)
                    {
                        if (!features.ContainsKey(workCenterFeaturesRow.Feature))
                            features.Add(workCenterFeaturesRow.Feature, workCenterFeaturesRow.Feature);
                    }
                }
            }
            LoadFeatureWorkCenterLimitsIntoCache(ref features);

            // Item codes are deduplicated with a linear Contains check before the single batch
            // query.
            List<string> itemCodes = new List<string>();
            foreach (ProductionOrdersObjectRow prodOrder in prodOrderList)
            {
                foreach (ProductionOrders_LinesObjectRow pol in prodOrder.ProductionOrders_Lines)
                {
                    string itemCode = (pol).ItemNoSBO;
                    if (!itemCodes.Contains(itemCode)) itemCodes.Add(itemCode);
                }
            }
            //Get all items into temp cache, because we may use them a lot of times
            BxPPSDataSet.ItemsDataTable itemsDataTable = App.BLLModulesManager.GetMasterDataBLLModule().ItemsQueryByItemCodes(App.DBConnectionParams, itemCodes);
            this.ItemsAddToCache(itemsDataTable);

            mrpData.ResourcePlanArray = DataCollector.CollectResourcePlan(App, mrpParams, fixedResources, this, curMrpLog);

            // A failure while generating capacities is rethrown as a new exception with the
            // original as inner exception, before the cache-releasing finally block is entered.
            try
            {
                ResourceAllocator.GenerateResourceCapacities(App, ServiceManager, mrpParams, features);
            }
            catch (Exception e)
            { throw new Exception(L.CannotRunMRP, e); }

            // Each order gets its current checksum stored and its ForceReallocation flag cleared
            // before planning starts.
            foreach (ProductionOrdersObjectRow prodOrder in prodOrderList)
            {
                string checkSumHash = this.App.ServiceManager.OpenBxPPSBSProductionOrder().ProductionOrders_GetCheckSumHash(prodOrder, false);
                prodOrder.AllocationChecksum = checkSumHash;
                prodOrder.ForceReallocation = false;
            }
            
            try
            {
                List<BxPPSResourceIdentifier> loadedResources = new List<BxPPSResourceIdentifier>();
                // Loads every allocation and capacity in the FromDate to ToDate range into
                // mrpData; loadedResources receives the resources that were loaded, which
                // simulation copies into its data set.
                ResourceAllocator.LoadAllAllocationsAndCapacities(App, features, mrpParams.FromDate, mrpParams.ToDate, mrpData, loadedResources);
                if (plannedSimulationMode)
                    LoadWorkCenterDataIntoSimulationDataSet(loadedResources, curMrpLog.SimulationResultsDataSet);

                // Frees the old allocations of every listed order in one transaction, in every
                // mode, including onlyCalculate and simulation. On any failure it rolls back and
                // rethrows with the same message, which the outer catch wraps again.
                using (BxIADONETTransaction tx = this.App.BLLModulesManager.GetBLLModule().StartADONETTransaction())
                {
                    try
                    {
                        foreach (ProductionOrdersObjectRow prodOrder in prodOrderList)
                        {
                            FreeAllocationsForAllResourcesForProdOrderInTX(mrpData, tx, prodOrder);
                        }
                        tx.Commit();
                    }
                    catch (Exception e)
                    {
                        tx.Rollback();
                        throw new Exception(e.Message, e);
                    }
                }

                // The progress counter shows "n/max" over the whole list.
                int progressNow = 0;
                int progressMax = prodOrderList.Count;
                foreach (ProductionOrdersObjectRow prodOrder in prodOrderList)
                {
                    if (appUI != null)
                        appUI.ShowProgressbarText(L.RunningMRPFormat(string.Join("", new string[] { (++progressNow).ToString(), "/", progressMax.ToString() })));

                    if (curMrpLog.ProductionOrderProgressUpdate != null)
                        curMrpLog.ProductionOrderProgressUpdate(false, 1);

                    // Closed and canceled orders are skipped after progress has been reported, so
                    // they are neither re-planned nor saved.
                    if (prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.ProductionOrderClosed || prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.ProductionOrderCanceled)
                    {
                        continue; //ProdOrder isn't active, so no Allocation is made
                    }

                    // Lines are recalculated against their order header before planning.
                    foreach (ProductionOrders_LinesObjectRow prodOrderLine in prodOrder.ProductionOrders_Lines)
                    {
                        prodOrderLine.Recalculate(prodOrder);
                    }

                    prodOrder.AllocationState = VVProductionOrderAllocationStateEnum.Planning;
                    // A SystemDefault strategy is replaced on the order itself by the configured
                    // default, so the saved order keeps the resolved value.
                    if (prodOrder.AllocationStrategy == VVAllocationStrategyEnum.SystemDefault)
                        prodOrder.AllocationStrategy = App.ServiceManager.ConfigService.DefaultProdOrderAllocationStrategy;

                    // First Pass - needed for date calculation
                    ResourceAllocator.AllocateProductionOrderAndSaveToMem(App, ServiceManager, prodOrder, mrpParams, mrpData, this, curMrpLog, AllocationStrategyTypeEnum.CalculateDates, null);

                    // This is set after the first order's date pass. Because mrpParams is shared,
                    // it stays false for every later order.
                    if (onlyCalculate)
                        mrpParams.CommitAllocations = false;

                    // Second (actual) pass
                    ResourceAllocator.AllocateProductionOrderAndSaveToMem(App, ServiceManager, prodOrder, mrpParams, mrpData, this, curMrpLog, ConvertAllocationStrategyToEnum(prodOrder.AllocationStrategy), mrpData.GetProdOrderRPTree(prodOrder.AbsoluteEntrySBO));
                    // Lines and allocation error messages are saved only for orders with a
                    // non-negative AbsoluteEntrySBO, and only outside simulation.
                    if (prodOrder.AbsoluteEntrySBO >= 0 && !plannedSimulationMode)
                    {
                        SaveProductionOrderLineDataFromMRP(prodOrder, mrpData);
                        if (curMrpLog != null)
                            SaveProdOrderAllocationErrorMessagesIfNeeded(prodOrder, curMrpLog, prodOrder.AllocationStrategy);
                    }

                    if (onlyCalculate)
                    {
                        // Wenn wir nur rechnen, dann schreiben wir die Strategiedaten jetzt einfach mal an die Zeilen dran
                        CopyProductionOrderStragetyTimesToLines(prodOrder);
                    }

                    // Operation rows get an icon from the planning result: error first, then the
                    // outsourced icon only when the operation is outsourced with an in-house
                    // quantity of 0, and otherwise the normal icon.
                    prodOrder.State = VVProductionOrderCreateStateEnum.Normal;
                    foreach (ProductionOrders_LinesObjectRow prodOrderLine in prodOrder.ProductionOrders_Lines)
                    {
                        if (prodOrderLine.RowType == VVBOMRowTypeEnum.Operation)
                        {
                            prodOrderLine.RowImage = prodOrderLine.MRPResult == VVMRPResultEnum.Error
                            ? App.BLLModulesManager.GetBLLModule().OperationErrorIconPath
                            : (prodOrderLine.ProductionOrdersOperation.IsOutsourced
                               && prodOrderLine.ProductionOrdersOperation != null
                               && prodOrderLine.ProductionOrdersOperation.InHouseQuantity == 0)
                              ? App.BLLModulesManager.GetBLLModule().OperationOutsourcedIconPath
                              : App.BLLModulesManager.GetBLLModule().OperationIconPath;
                            // In-house operations are reset to make everything in house. For
                            // example, a planned quantity of 50 gives an in-house quantity of 50,
                            // a ratio of 1.0, and 0 quantity and 0 ratio for every supplier line.
                            // This happens after the icon has been chosen.
                            if (!prodOrderLine.ProductionOrdersOperation.IsOutsourced)
                            {
                                prodOrderLine.ProductionOrdersOperation.InHouseQuantity = prodOrderLine.ProductionOrdersOperation.PlannedQuantity;
                                prodOrderLine.ProductionOrdersOperation.InHouseRatio = 1.0m;

                                if (prodOrderLine.ProductionOrdersOperation.Suppliers != null)
                                {
                                    foreach (ProductionOrderOperationSuppliersObjectRow supplierLine in prodOrderLine.ProductionOrdersOperation.Suppliers)
                                    {
                                        supplierLine.PlannedQuantity = 0;
                                        supplierLine.SupplierRatio = 0;
                                    }
                                }
                            }
                        }
                    }

                    if (prodOrder.AbsoluteEntrySBO >= 0 && !plannedSimulationMode)
                    {
                        // The missing capacity collected so far is read from the log and copied
                        // into a new report table.
                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MissingCapacityReportObjectList missingCapacities = curMrpLog.GetMissingCapacity();
                        BxPPSDataSets.BxPPSDataSet.MissingCapacityReportDataTable missingCapReportsDataTable = BxPPSDataSets.BxPPSDataSet.Me.NewMissingCapacityReportDataTable();
                        if (missingCapacities.Count > 0)
                        {
                            missingCapacities.SaveToDataTableWithAllProperties(missingCapReportsDataTable);
                            // Rows are merged into the caller's simulation results only when that
                            // log and its report table exist.
                            if (mrpLog != null && mrpLog.SimulationResultsDataSet != null && mrpLog.SimulationResultsDataSet.MissingCapacityReport != null)
                            {
                                mrpLog.SimulationResultsDataSet.MissingCapacityReport.Merge(missingCapReportsDataTable);
                            }
                        }
                        // The text field is cleared, then the order is saved with its lines,
                        // passing on the update callback and userData.
                        prodOrder.MissingCapacity = "";
                        App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderUpdateWithProdOrderLines(App.DBConnectionParams, prodOrder, false, onProductionOrderUpdate, userData);

                        // With no missing capacity, any stored reports for this order are read and
                        // deleted.
                        if (!(missingCapReportsDataTable.Count > 0))
                        {
                            missingCapReportsDataTable = App.BLLModulesManager.GetBLLModule().MissingCapacityReportByProdOrderDocEntry(App.DBConnectionParams, prodOrder.AbsoluteEntrySBO, true);
                            App.BLLModulesManager.GetBLLModule().MissingCapacityReportDelete(App.DBConnectionParams, missingCapReportsDataTable);
                        }
                        else
                        {
                            // Reports are written only when the configuration enables them. The
                            // stored reports for this order are then re-read, and the log's
                            // entries for the order are replaced by those database rows.
                            if (App.ServiceManager.ConfigService.ProdOrderUseMissingCapacityReport)
                                App.BLLModulesManager.GetBLLModule().MissingCapacityReportUpdate(App.DBConnectionParams, missingCapReportsDataTable, false);

                            missingCapReportsDataTable = App.BLLModulesManager.GetBLLModule().MissingCapacityReportByProdOrderDocEntry(App.DBConnectionParams, prodOrder.AbsoluteEntrySBO, true);

                            missingCapacities.RemoveAll((misCapRow => { return ((MissingCapacityReportObjectRow)misCapRow).ProductionOrderDocEntry == prodOrder.AbsoluteEntrySBO; }));
                            missingCapacities = new MissingCapacityReportObjectList();
                            missingCapacities.LoadFromDataTableWithAllProperties(missingCapReportsDataTable);
                            foreach (MissingCapacityReportObjectRow misCapRow in missingCapacities)
                            {
                                curMrpLog.AddMissingCapacity(misCapRow);
                            }
                        }
                    }
                    // Skipped orders leave the loop earlier, so the bar advances only for planned
                    // orders.
                    if (appUI != null) appUI.IncrementProgressBar();
                }
                // Capacity segments are committed only in a committing, non-simulation run, and
                // the callback sees mrpData just before that commit.
                if (!onlyCalculate && !plannedSimulationMode)
                {
                    if (onCapacitySegmentsUpdate != null)
                    {
                        onCapacitySegmentsUpdate(mrpData, userData);
                    }
                    CommitCapSegManagersChangesIntoDatabase(mrpData);
                }
                // The MTO roll runs only when the configuration enables it, auto-roll is not
                // disabled, and the run is committing and not a simulation.
                if (App.ServiceManager.ConfigService.MTOAutoRoll && !disableAutoRoll && !onlyCalculate && !plannedSimulationMode)
                {
                    // The counter restarts for the roll pass with the same maximum.
                    progressNow = 0;
                    foreach (ProductionOrdersObjectRow prodOrder in prodOrderList)
                    {
                        if (appUI != null)
                            appUI.ShowProgressbarText(L.RunningMRPFormat(string.Join("", new string[] { (++progressNow).ToString(), "/", progressMax.ToString() })));

                        if (curMrpLog.ProductionOrderProgressUpdate != null)
                            curMrpLog.ProductionOrderProgressUpdate(false, 1);

                        if (prodOrder.ProductionOrderStatusSBO==VVProductionOrderStatusEnum.ProductionOrderMTO)
                        {
                            RollMTOChilds(prodOrder, curMrpLog, appUI, dateNowIsFromDate);
                        }
                    }
                }

                // Simulation stores segments, allocations and orders in the simulation data set.
                // Calculate-only copies each in-memory allocation row into the log's allocation
                // table instead.
                if (plannedSimulationMode)
                {
                    SaveCapacitySegmentsAllocationsAndProdOrdersIntoSimulationDataSet(mrpData, prodOrderList, curMrpLog);
                }
                else 
                {
                    if (onlyCalculate)
                    {
                        foreach (BxPPSDataSet.ResourceAllocationRow row in mrpData.ResourceAllocations)
                        {
                            BxPPSDataSet.ResourceAllocationRow newRow = curMrpLog.ResourceAllocationTable.NewResourceAllocationRow();
                            curMrpLog.ResourceAllocationTable.AddResourceAllocationRow(BxCoreUtility.CloneRowTyped(row, newRow));
                        }
                    }
                }
            }
            catch (Exception e)
            { throw new Exception(L.MRPAllocationError, e); }
            finally
            {
                // Caches are released and cleared whether the run succeeds or throws.
                ReleaseItemAndBOMCaches();
                ClearItemAndBOMCaches();
            }
        }
        
        /// <summary>
        /// Re-plans the auto-roll MTO children linked to a parent order so that they finish when
        /// the parent begins. The nested run may roll their own children in turn.
        /// </summary>
        private void RollMTOChilds(ProductionOrdersObjectRow parentProdOrder, BxPPSMRPStatistics mrpLog, ValmeTor appUI, bool dateNowIsFromDate)
        {
            int prodOrderDocEntry = parentProdOrder.AbsoluteEntrySBO;
            // Looks up the order references linked to the parent's doc entry.
            var mtoConnectionRows = App.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder(App.DBConnectionParams,
                VVOrderTypeEnum.ProductionOrder,
                false, true, prodOrderDocEntry, 0);
            if (mtoConnectionRows.Rows.Count > 0)
            {
                List<ProductionOrdersObjectRow> mtoChildProdOrders = new List<ProductionOrdersObjectRow>();
                foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow mtoConnectionRow in mtoConnectionRows.Rows)
                {
                    // Only references of production-order type are handled; other order types are
                    // ignored.
                    switch (mtoConnectionRow.OrderType)
                    { 
                        case VVOrderTypeEnum.ProductionOrder :
                            int curProdOrderDocEntry = mtoConnectionRow.ProductionOrderDocEntry;
                            // Load ProdOrder (also with Op-Lines)
                            if (!BxCoreUtility.IsEmpty(curProdOrderDocEntry))
                            {
                                // The loaded data row is copied into an object row, and then the
                                // data row is deleted.
                                BxPPSDataSet.ProductionOrdersRow prodOrderRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(App.DBConnectionParams, curProdOrderDocEntry);
                                ProductionOrdersObjectRow curProdOrderObj = null;
                                if (prodOrderRow != null)
                                {
                                    curProdOrderObj = new ProductionOrdersObjectRow();
                                    curProdOrderObj.LoadFromDataRowWithAllProperties(prodOrderRow);
                                    prodOrderRow.Delete();
                                    prodOrderRow = null;
                                }
                                // Only children still in MTO status with IsAutoRoll set are
                                // re-planned.
                                if ((curProdOrderObj != null) && curProdOrderObj.ProductionOrderStatusSBO==VVProductionOrderStatusEnum.ProductionOrderMTO && curProdOrderObj.IsAutoRoll)
                                {
                                    LoadOperationData(curProdOrderObj.ProductionOrders_Lines, App.DBConnectionParams);
                                    mtoChildProdOrders.Add(curProdOrderObj);
                                    if (curProdOrderObj.AllocationStrategy == VVAllocationStrategyEnum.SystemDefault)
                                    {
                                        // An unset strategy becomes Forward rather than the
                                        // configured default.
                                        curProdOrderObj.AllocationStrategy = VVAllocationStrategyEnum.Forward;
                                    }
                                    // The child is due when the parent begins. For example, a
                                    // parent beginning at 08:00 on day D makes the child due, and
                                    // release due, at 08:00 on day D. A null time becomes 00:00.
                                    curProdOrderObj.DueDateSBO = parentProdOrder.BeginDate;
                                    curProdOrderObj.DueTime = parentProdOrder.BeginTime;
                                    if (curProdOrderObj.DueTime.IsNull()) curProdOrderObj.DueTime = new BxTime(0, 0);
                                    curProdOrderObj.ReleaseDueDate = curProdOrderObj.DueDateSBO;
                                    curProdOrderObj.ReleaseDueTime = curProdOrderObj.DueTime;
                                }
                            }
                            break;
                    }
                }
                if (mtoChildProdOrders.Count > 0)
                {
                    // The nested run commits and leaves auto-roll enabled, so MTO children of
                    // these children are rolled in turn during that run.
                    ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrderList(mtoChildProdOrders,
                        false,
                        mrpLog,
                        false, BxCoreUtility.NULL_Date,
                        appUI, dateNowIsFromDate);
                }
            }
        }
        /// <summary>
        /// Moves one planned or MTO order to its earliest feasible start with forward-roll
        /// planning. It then records the order's end under its parent in prodOrderSyncDates. A
        /// later call for the parent therefore starts no earlier than its latest-ending child
        /// handled before it.
        /// </summary>
        void MoveOneEarliest(int docEntry, int parentDocEntry, 
            Dictionary<int, DateTime> prodOrderSyncDates, 
            DateTime beginDate, bool ignoreStartDate,
            BxPPSMRPStatistics mrpLog, ValmeTor appUI)
        {
            var prodOrderRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(App.DBConnectionParams, docEntry);
            ProductionOrdersObjectRow prodOrderObjRow = null;
            if (prodOrderRow != null)
            {
                prodOrderObjRow = new ProductionOrdersObjectRow();
                prodOrderObjRow.LoadFromDataRowWithAllProperties(prodOrderRow);
                prodOrderRow.Delete();
                prodOrderRow = null;
            }
            // Orders in any status other than planned or MTO, and orders that cannot be loaded,
            // are left unchanged.
            if ((prodOrderObjRow != null)
                && ((prodOrderObjRow.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.ProductionOrderPlanned)
                    ||(prodOrderObjRow.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.ProductionOrderMTO)))
            {
                LoadOperationData(prodOrderObjRow.ProductionOrders_Lines, App.DBConnectionParams);
                // The stored strategy is always overridden with ForwardRoll.
                prodOrderObjRow.AllocationStrategy = VVAllocationStrategyEnum.ForwardRoll;
                // The begin date is the latest of three values: the given beginDate if not empty,
                // this order's sync date, and its own start date unless ignoreStartDate is set.
                // For example, day 10, day 12 and day 11 give day 12.
                DateTime realBeginDate = BxCoreUtility.NULL_Date;

                if (!BxCoreUtility.IsEmpty(beginDate))
                {
                    realBeginDate = beginDate;
                }
                DateTime syncDate;
                if (prodOrderSyncDates.TryGetValue(docEntry, out syncDate))
                {
                    if (syncDate > realBeginDate)
                    {
                        realBeginDate = syncDate;
                    }
                }
                if (!ignoreStartDate && !BxCoreUtility.IsEmpty(prodOrderObjRow.StartDateSBO))
                {
                    if (prodOrderObjRow.StartDateSBO > realBeginDate)
                    {
                        realBeginDate = prodOrderObjRow.StartDateSBO;
                    }
                }
                ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrder(prodOrderObjRow, false, mrpLog, appUI, false, realBeginDate, true);

                // The end date and end time are combined after planning to give this order's
                // finish.
                DateTime prodOrderEnd = BxCoreUtility.JoinDateTimeComposite(prodOrderObjRow.EndDate, prodOrderObjRow.EndTime);
                // A parentDocEntry of -1 means there is nothing to propagate. Otherwise the
                // parent's sync date becomes the later of its stored value and this end. For
                // example, children ending on day 5 and day 7 leave day 7.
                if (parentDocEntry != -1)
                {
                    if (prodOrderSyncDates.TryGetValue(parentDocEntry, out syncDate))
                    {
                        if (prodOrderEnd > syncDate)
                        {
                            prodOrderSyncDates[parentDocEntry] = prodOrderEnd;
                        }
                    }
                    else
                    {
                        prodOrderSyncDates.Add(parentDocEntry, prodOrderEnd);
                    }
                }
            }
        }
        /// <summary>
        /// Forwards with the last two arguments null.
        /// </summary>
        public void MoveMTOEarliest(string mtoScenario, DateTime beginDate, bool ignoreStartDate, BxPPSMRPStatistics mrpLog, ValmeTor appUI)
        {
            MoveMTOEarliest(mtoScenario, beginDate, ignoreStartDate, mrpLog, appUI, null, null);
        }
    }
}
