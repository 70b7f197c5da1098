/*
 * Plans material requirements for a scenario and records the results. RunMRPMTOForSpecialTopOrder
 * builds make-to-order parameters from a set of order lines, then hands them to the
 * RunMRPForScenario overload chain. The full overload clears the caches and gathers parameters,
 * virtual production orders from the considered scenarios, items, planned production order options
 * and resource plans into one MRPDataHolder. It then loads capacities and runs the core MRP steps
 * inside a DI company transaction that a finally block always ends with EndTransaction(false).
 * Non-simulation runs then create recommendations, and ProcessingMRPResults writes the simulation
 * data set and refreshes missing capacity reports before releasing the item and BOM caches.
 * CheckIfMRPScenarioIsMTOAndThrowException is a separate guard that rejects scenarios already
 * linked to order references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSBOImplementations;
using BxPPSDataSets;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSLocalization;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        /// <summary>
        /// Runs the MRP for Special Top Order.
        /// </summary>
        /// 
        /// <param name="topOrderLineList">A list of top order lines.</param>
        /// <param name="statusDelegate"></param>
        /// <param name="mrpStatistic">The MRP statistics object used for recording. </param>        
        /// <param name="scenarioCode">The Scenario number (ID).</param>
        /// <param name="isQuotation">Whether the Scenario is a Quotation or not.</param>
        /// <param name="startDate">Start Date for Quotation.</param>
        /// <returns>True if successful.</returns>
        public bool RunMRPMTOForSpecialTopOrder(List<BxOrderReference> topOrderLineList,
                                                BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate,
                                                BxPPSMRPStatistics mrpStatistic,
                                                string scenarioCode,
                                                List<string> consideredScenarioCodes,
                                                bool isQuotation, DateTime startDate)
        {
            // FromDate and ToDate both take mrpStatistic.Parameters.DateNow when mrpStatistic and
            // its Parameters are both non-null, and App.GetDateTimeNow() otherwise, so a repeated
            // run can reuse the earlier run's notion of now.
            MRPParameters mParams =
                MRPParameters.CreateMRPParametersForMakeToOrderTopOrder(App, ((mrpStatistic != null) && (mrpStatistic.Parameters != null)) ? mrpStatistic.Parameters.DateNow : App.GetDateTimeNow(), ((mrpStatistic != null) && (mrpStatistic.Parameters != null)) ? mrpStatistic.Parameters.DateNow : App.GetDateTimeNow());

            mParams.MTOSpecialTopOrders = topOrderLineList;
            mParams.ConsideredScenarioCodes = consideredScenarioCodes;

            mParams.StartDate = startDate; // leads to the scenario terminating in the correct timeframe (according to MTO rules) 
            // The item list starts empty and each order line adds its item once, because every Add
            // below is guarded by Contains, so two lines for the same item give one entry.
            mParams.ItemList = new List<string>();
            // ToDate starts at FromDate and is only ever moved later by the loop, so it ends as
            // the latest relevant date over all lines; for example, with FromDate D, one line
            // delivering on D+10 and another ready on D+12, ToDate becomes D+12.
            mParams.ToDate = mParams.FromDate;
            mParams.ScenarioCode = scenarioCode;
            mParams.IsQuotation = isQuotation;

            //Define MTO quotation horizon.
            var quotationHorizon = ServiceManager.ConfigService.MTOQuotationHorizon;

            // Each reference is resolved by its OrderType; the switch has no default, so a line of
            // any type other than these three adds no item and does not move ToDate.
            foreach (var lineRef in topOrderLineList)
            {
                switch (lineRef.OrderType)
                {
                    case BxPPSDataSet.VVOrderTypeEnum.LineToSalesOrder:
                        // The sales order line is fetched by DocEntry and Line, and both its
                        // delivery date and its ready-for-delivery date may push ToDate later; a
                        // null date is skipped by IsNullDate.
                        var salesOrder = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersLinesQueryForDocEntryAndLine(App.DBConnectionParams, lineRef.DocEntry, lineRef.Line);
                        if (!mParams.ItemList.Contains(salesOrder.ItemCodeSBO))
                        {
                            mParams.ItemList.Add(salesOrder.ItemCodeSBO);
                        }                        
                        // Both checks compare against the current ToDate, so the later of the two
                        // dates wins regardless of their order.
                        if (!BxCoreUtility.IsNullDate(salesOrder.RowDeliveryDateSBO) && mParams.ToDate < salesOrder.RowDeliveryDateSBO)
                        {
                            mParams.ToDate = salesOrder.RowDeliveryDateSBO;
                        }
                        if (!BxCoreUtility.IsNullDate(salesOrder.ReadyForDelivery) && mParams.ToDate < salesOrder.ReadyForDelivery)
                        {
                            mParams.ToDate = salesOrder.ReadyForDelivery;
                        }
                        break;

                    case BxPPSDataSet.VVOrderTypeEnum.LineToSalesQuotation:
                        // Quotation lines follow the same rules as sales order lines, plus a
                        // fallback horizon when they carry neither date.
                        var quotation = App.BLLModulesManager.GetMasterDataBLLModule().SalesQuotationsLinesQueryForDocEntryAndLine(App.DBConnectionParams, lineRef.DocEntry, lineRef.Line);
                       
                        if (!mParams.ItemList.Contains(quotation.ItemCodeSBO))
                        {
                            mParams.ItemList.Add(quotation.ItemCodeSBO);
                        }

                        //Calculate MTO to-date based on quotation's delivery date according to the DB record (if present).
                        if (!BxCoreUtility.IsNullDate(quotation.RowDeliveryDateSBO) && mParams.ToDate < quotation.RowDeliveryDateSBO)
                        {
                            mParams.ToDate = quotation.RowDeliveryDateSBO;
                        }
                        //Calculate MTO to-date based on quotation's ready for delivery if present.
                        if (!BxCoreUtility.IsNullDate(quotation.ReadyForDelivery) && mParams.ToDate < quotation.ReadyForDelivery)
                        {
                            mParams.ToDate = quotation.ReadyForDelivery;
                        }
                        //In case the quotation has no due date, use start date + configurable horizon.
                        if (BxCoreUtility.IsNullDate(quotation.RowDeliveryDateSBO) &&
                            BxCoreUtility.IsNullDate(quotation.ReadyForDelivery))
                        {
                            // The horizon only raises ToDate and never lowers it; with horizon 30,
                            // FromDate D and ToDate still at D, ToDate becomes D+30, but if
                            // another line already set D+45 it stays D+45.
                            if (mParams.ToDate < mParams.FromDate.AddDays(quotationHorizon))
                            {
                                mParams.ToDate = mParams.FromDate.AddDays(quotationHorizon);
                            }
                        }
                        break;

                    case BxPPSDataSet.VVOrderTypeEnum.LineToProductionOrder:
                        // Production order lines contribute their ItemNoSBO and, when set, their
                        // DueDate.
                        var prodOrder = App.BLLModulesManager.GetMasterDataBLLModule().ProdOrderLineGetByDocEntryAndDocLine(App.DBConnectionParams, lineRef.DocEntry, lineRef.Line);
                        if (!mParams.ItemList.Contains(prodOrder.ItemNoSBO))
                        {
                            mParams.ItemList.Add(prodOrder.ItemNoSBO);
                        }                        
                        if (!BxCoreUtility.IsNullDate(prodOrder.DueDate) && mParams.ToDate < prodOrder.DueDate)
                        {
                            mParams.ToDate = prodOrder.DueDate;
                        }
                        break;
                }
            }

            // The scenario argument is null because everything the run needs is carried in
            // mParams, and grouping of orders with the same due date is turned off for this path.
            return RunMRPForScenario(null, statusDelegate, mrpStatistic, mParams, false);          
        }

        /// <summary>
        /// Throws when the scenario cannot be loaded or already has order references; an empty
        /// scenario code passes without any lookup.
        /// </summary>
        public void CheckIfMRPScenarioIsMTOAndThrowException(string scenario)
        {
            if (BxCoreUtility.IsEmpty(scenario))
            {
                return;
            }
            // The query is an equality clause on the scenario code column, and only the first
            // returned row is examined.
            string q = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.MRPScenario.MRPScenarioCodeSBOColumn, scenario);
            BxPPSDataSet.MRPScenarioDataTable mrpScenarios =
                App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().MRPScenarioQuery(App.DBConnectionParams, q);
            if ((mrpScenarios == null) || (mrpScenarios.Rows.Count == 0))
            {
                throw new Exception(L.CannotLoadSBOMRPScenarioFormat(scenario));
            }
            BxPPSDataSet.MRPScenarioRow mrpScenario = (BxPPSDataSet.MRPScenarioRow)mrpScenarios.Rows[0];
            // The existence check uses the scenario's AbsoluteEntrySBO, not the code passed in, so
            // the row must be loaded first.
            bool mtoscen = App.BusinessTransactions.SOLReferences_ExistsForScenario(App.DBConnectionParams, mrpScenario.AbsoluteEntrySBO);
            if (mtoscen)
            {
                throw new Exception(L.MRPScenarioIsMTOAndItCannotBeRunAgainFormat(scenario));
            }
        }

        /// <summary>
        /// Turns the production order recommendations of each considered scenario into planned
        /// virtual production orders and appends them to the given list. When the code list is null
        /// or empty the input is returned as it is, which may be null; otherwise a null input is
        /// replaced by a new list. Unknown scenario codes and recommendations of other object types
        /// are skipped. With a pinning cache, operation lines are registered and pinned starts and
        /// preferred work centers are copied onto them.
        /// </summary>
        public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList
            CreateVirtualProductionOrdersForScenarios(
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList virtualProductionOrders,
                List<String> consideredScenarioCodes, VirtualProductionOrderPinningCache vpoCache)
        {
            if ((consideredScenarioCodes != null) && consideredScenarioCodes.Count > 0)
            {
                if (virtualProductionOrders == null)
                {
                    virtualProductionOrders = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList();
                }

                foreach (string scenario in consideredScenarioCodes)
                {
                    // A scenario code that resolves to no row is silently ignored rather than
                    // raising an error.
                    BxPPSDataSet.MRPScenarioRow scen = App.BusinessTransactions.MRPScenario_GetByScenarioCode(
                        App.DBConnectionParams, scenario);

                    if (scen != null)
                    {
                        BxPPSDataSet.OrderRecommendationDataTable recos =
                            App.BusinessTransactions.OrderRecommendations_QueryByScenario(App.DBConnectionParams, scen.AbsoluteEntrySBO, false);
                        foreach (BxPPSDataSet.OrderRecommendationRow reco in recos)
                        {
                            // Only recommendations whose object type is production orders become
                            // virtual orders; purchase and other recommendation types are left
                            // out.
                            if (reco.ObjTypeSBO == (int)BxPPSDataSets.BxPPSDataSet.VVObjectTypeEnum.ProductionOrders)
                            {
                                MRPCheckItemEntry newProdOrder = new MRPCheckItemEntry();

                                newProdOrder.ItemCode = reco.ItemCodeSBO;
                                newProdOrder.Quantity = reco.QuantitySBO;
                                newProdOrder.Warehouse = reco.WarehouseSBO;
                                // The recommendation stores date and time in separate fields, so
                                // they are joined into one DateTime for the check entry.
                                newProdOrder.BeginDate = BxCoreUtility.JoinDateTimeComposite(reco.BeginDate, reco.BeginTime);
                                newProdOrder.DueDate = BxCoreUtility.JoinDateTimeComposite(reco.DueDateSBO, reco.DueTime);
                                newProdOrder.AllocationStrategy = BxPPSDataSet.VVAllocationStrategyEnum.AsSoonAsPossible;

                                // The order is built from the check entry; a null result means
                                // nothing is added for this recommendation.
                                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow po =
                                    CreateProdOrderForMPRCheck(newProdOrder);

                                if (po != null)
                                {
                                    // Each virtual order is flagged as virtual, tagged with its
                                    // source scenario and set to the Planned state before it is
                                    // added.
                                    po.IsVirtualTrans = true;
                                    po.MTOScenario = scenario;
                                    po.State = BxPPSDataSet.VVProductionOrderCreateStateEnum.Planned;

                                    if (vpoCache != null)
                                    {
                                        // The index i counts every line in ProductionOrders_Lines,
                                        // not only operations, so the cache key (DocEntrySBO, i)
                                        // is the line's position in the full list.
                                        for (int i = 0; i < po.ProductionOrders_Lines.Count; i++)
                                        {
                                            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line = po.ProductionOrders_Lines[i];
                                            if (line.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
                                            {
                                                // The operation's BxID is registered under the key
                                                // before the pinned lookup, so the cache knows the
                                                // line even when it holds no pin.
                                                vpoCache.SetOperation(reco.DocEntrySBO, i, line.BxID);
                                                DateTime? pinnedStart;
                                                DateTime? longestDurationUntil;
                                                string feature;
                                                string workCenter;
                                                if (vpoCache.GetPinnedOperation(reco.DocEntrySBO, i, out pinnedStart, out longestDurationUntil, out feature, out workCenter))
                                                {
                                                    // A lookup can succeed with no pinned start; in that
                                                    // case the line is left unpinned and its resource
                                                    // requirements are not touched.
                                                    if (pinnedStart != null)
                                                    {
                                                        line.ProductionOrdersOperation.IsPinned = true;
                                                        // The pinned start is split back into the separate
                                                        // date and time fields that the operation row
                                                        // stores.
                                                        line.ProductionOrdersOperation.PinnedStartDate = BxCoreUtility.SplitDateTimeIntoDatePart(pinnedStart.Value);
                                                        line.ProductionOrdersOperation.PinnedStartTime = BxCoreUtility.SplitDateTimeIntoTimePart(pinnedStart.Value);
                                                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow req in line.ProductionOrdersOperation.ResourceRequirements)
                                                        {
                                                            // An empty feature matches every work center
                                                            // requirement, while a set feature matches only
                                                            // requirements with that feature; non-work-center
                                                            // resource types are never changed.
                                                            if ((String.IsNullOrEmpty(feature) || req.Feature == feature)
                                                                && req.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
                                                            {
                                                                req.IsMandatoryResource = true;
                                                                req.PreferredWorkCenter = workCenter;
                                                            }
                                                        }
                                                    }
                                                }                                                
                                            }
                                        }
                                    }

                                    virtualProductionOrders.Add(po);
                                }
                            }
                        }
                    }
                }
            }
            return virtualProductionOrders;
        }

        /// <summary>
        /// Defaults to grouping orders with the same due date.
        /// </summary>
        public bool RunMRPForScenario(string scenario, BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate, BxPPSMRPStatistics mrpStatistic, MRPParameters optionalPreparedParameters)
        {
            return RunMRPForScenario(scenario, statusDelegate, mrpStatistic, optionalPreparedParameters, true);
        }

        /// <summary>
        /// Runs with no extra virtual production orders, without forcing relation computation and
        /// without ignoring planned production orders.
        /// </summary>
        public bool RunMRPForScenario(string scenario, BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate, BxPPSMRPStatistics mrpStatistic, MRPParameters optionalPreparedParameters, bool groupOrdersWithSameDueDate)
        {
            return RunMRPForScenario(scenario, statusDelegate, mrpStatistic, optionalPreparedParameters, groupOrdersWithSameDueDate, null, false, false);
        }

        /// <summary>
        /// Main MRP run. mrpStatistic must be non-null because it is written on the first lines.
        /// Preparation errors and core-step errors are each rethrown wrapped in a localized
        /// message. The result is true only when the core steps finish and, for a non-simulation
        /// run, when the recommendation step also reports success. When an exception escapes, the
        /// caches are released in the catch and ProcessingMRPResults is never reached.
        /// </summary>
        public bool RunMRPForScenario(string scenario, BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate, BxPPSMRPStatistics mrpStatistic, MRPParameters optionalPreparedParameters,
            bool groupOrdersWithSameDueDate,
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList virtualProductionOrders,
            bool forceRelationsComputation,
            bool ignorePlannedProductionOrders)
        {
            bool succeeded = false;
            mrpStatistic.IsMRPRun = true;
            mrpStatistic.StatusUpdateCallback = statusDelegate;
            MRPParameters parameters;
            SortedList<string, bool> itemlist;
            SortedList<string, string> resPlanList;
            DependencyGraph depGraph;
            // One data holder is shared by all steps below, collection, capacity loading and the
            // core steps, and is then passed on to result processing.
            MRPDataHolder dholder = new MRPDataHolder(App);

            // Filled by step 3 through ref and later consumed by AllocateExistingProductionOrders
            // when planned production orders are used.
            List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow> productionOrdersFromPlannedAllocationList
                                = new List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow>();

            try
            {
                if (statusDelegate != null)
                    statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Progress, null, 19);

                // Wraps the preparation steps so that any failure in them surfaces with the
                // localized cannot-run message, keeping the original as the inner exception.
                try
                {
                    mrpStatistic.Log(L.StartingMRPScenarioFormat(scenario));

                    mrpStatistic.IncrementStage();
                    // Caches are cleared before every run so that item, BOM and data set rows from
                    // an earlier run are not reused.
                    ClearItemAndBOMCaches();
                    BxPPSDataSet.ClearMe(); // caching data has been cleared; regenerating them again
                    // Full item and BOM data is preloaded unless the prepared parameters mark a
                    // special top order run, where myMRPDataSet is set to null instead.
                    if (optionalPreparedParameters == null || !optionalPreparedParameters.RunningMRPForSpecialTopOrder)
                    {
                        PreloadAllMRPItemRows();
                        LoadAllBOMData(this.App);
                    }
                    else
                        myMRPDataSet = null;

                    //Step 1. Collecting of Parameters and Order Recommendations from Scenario
                    parameters = CollectingParametersFromScenario(scenario, statusDelegate, mrpStatistic,
                                                                  optionalPreparedParameters,
                                                                  groupOrdersWithSameDueDate,
                                                                  ignorePlannedProductionOrders);

                    {
                        // No pinning cache is passed here, so virtual orders built for considered
                        // scenarios carry no pinned operations; the variable is replaced by the
                        // returned list, which stays null when there were no virtual orders and no
                        // considered scenarios.
                        virtualProductionOrders = CreateVirtualProductionOrdersForScenarios(virtualProductionOrders, parameters.ConsideredScenarioCodes, null);
                    }

                    //Step 2. Collecting of work items
                    string prefferedWarehouse;
                    // Produces the item list, the resource plan list and the dependency graph used
                    // by the following steps; itemlist and resPlanList may be extended by step 3
                    // through ref.
                    CollectingItems(statusDelegate, mrpStatistic, parameters, dholder,
                                    out itemlist, out resPlanList, out depGraph, out prefferedWarehouse);

                    //Step 3. Loading of Planned Production Orders Options
                    LoadingPlannedProductionOrdersFeaturesResources(mrpStatistic,
                                                                    virtualProductionOrders,
                                                                    parameters, ref itemlist, ref resPlanList,
                                                                    ref productionOrdersFromPlannedAllocationList);

                    //Step 4. Collecting of Resource Plans
                    CollectingResourcePlans(statusDelegate, mrpStatistic, parameters, itemlist, dholder);
                }
                catch (Exception e)
                {
                    throw new Exception(L.CannotRunMRP0Format(e.Message), e);
                }

                //Loading Capacity and Allocation Data

                succeeded = false;
                // Capacities and allocations are loaded outside the transaction below, into the
                // shared data holder.
                succeeded = GenerateResourceCapacitiesAndLoadAllAllocationsAndCapacities(statusDelegate, succeeded, parameters, resPlanList, dholder);

                //Accomplishing of MRP Logic within transaction

                if (statusDelegate != null)
                    statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ResolvingZeroCrosses, 1);

                try
                {
                    succeeded = false;

                    // The transaction is opened and marked rollback-only before any core step
                    // runs, so nothing written by these steps is committed through it.
                    App.DICompany.StartTransaction();
                    App.DICompany.SetRollbackOnlyTransaction(); // will store results out of MRP transaction manually

                    //Creating recommendations

                    GetNextMRPSequence(); //Resetting Sequence
                    // The same sequence method is handed to the capacity segment manager as a
                    // delegate, so segments draw from the counter that was just reset.
                    dholder.CapSegManager.SetNextSequenceMethod(GetNextMRPSequence);

                    // Allocations are not committed during the core steps.
                    parameters.CommitAllocations = false;

                    //"Clearing MRP Trace and Sorted item list"
                    mrpStatistic.SimulationResultsDataSet.MRPDebugTrace.Clear();
                    // Both collections are emptied before the core steps refill them;
                    // ProcessingMRPResults later walks MRPCoreDebug_FullItemListSorted to save
                    // item rows.
                    mrpStatistic.MRPCoreDebug_FullItemListSorted.Clear();

                    // Existing planned production orders are allocated first, so the core steps
                    // see their capacity use.
                    if (parameters.UseProductionOrderPlanned)
                        AllocateExistingProductionOrders(this.App, productionOrdersFromPlannedAllocationList, parameters, dholder, this, mrpStatistic);

                    // For a special top order, unneeded requirements are cleared before any
                    // recommendation is created, so the later steps only plan for the ordered
                    // products.
                    if (parameters.RunningMRPForSpecialTopOrder)
                    {
                        // if simulating the productions of a top line order, remove all demands, except for the product themselves and their dependents
                        MRPForSpecialSales_ClearUnneededRequirements(dholder, parameters, mrpStatistic);
                    }

                    //"Logging Start of MRP And Filling Required Material Rows"
                    MRPCore_CoreLogStartAndFill(mrpStatistic, parameters, dholder);

                    //"Creating Proposals Production"
                    MRPCore_CreateRecommendationsProduce(mrpStatistic, parameters, dholder);

                    //"Processing Sliding"
                    MRPCore_AllocateAndSlideRecommendations(mrpStatistic, parameters, dholder);

                    //"Creating Proposals External Demand (and internal ones)"
                    MRPCore_CreateRecommendationsPurchase(mrpStatistic, parameters, dholder);

                    // Reached only after all core steps return without an exception.
                    succeeded = true;
                }
                catch (Exception e)
                {
                    // Any core-step failure is wrapped with the same localized message; the
                    // finally still ends the transaction before the exception moves on.
                    throw new Exception(L.CannotRunMRP0Format(e.Message), e);
                }
                finally
                {
                    // end transaction by rollback (the MRP is always simulation, so not even COMMIT is necessary here)
                    App.DICompany.EndTransaction(false);
                }
                //Post-processing in case of non-simulation
                if (!parameters.Simulation)
                {
                    // For a non-simulation run the final result comes from the recommendation and
                    // results step; a simulation keeps the value set after the core steps.
                    succeeded = false;
                    succeeded = CreatingRecommendationsAndMRPResults(scenario, statusDelegate, mrpStatistic, forceRelationsComputation, succeeded, parameters, dholder);
                }
            }
            catch (Exception e)
            {
                // always release item and BOM cache when MBR finishes
                ReleaseItemAndBOMCaches();
                optionalPreparedParameters = null;

                // Rethrown with the same message and the caught exception as inner, after the
                // caches were released in this catch.
                throw new Exception(e.Message, e);
            }
            finally
            {
                // Runs on success and on failure alike; the processing-results status is posted in
                // both cases, even while an exception is propagating.
                if (statusDelegate != null)
                {
                    if (succeeded)
                        statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.EndOfProcess, L.MRPFinishedSuccessfully, 0);
                    else
                        statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Failure, L.MRPStoppedWithError, 0);

                    statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults, 7); // Step 1 of 8
                }
            }

            // Processing of MRP results

            optionalPreparedParameters = ProcessingMRPResults(scenario, statusDelegate, mrpStatistic, optionalPreparedParameters, parameters, itemlist, dholder);

            // Reached only when no exception escaped, after results processing has released the
            // caches.
            return succeeded;
        }

        /// <summary>
        /// Finishes an MRP run. It logs the end, stores the run's parameters on mrpStatistic and
        /// builds the item description dictionary. Only when SaveSimulationData is set does it fill
        /// the simulation data set, write it to an XML file and refresh the missing capacity
        /// report, posting status steps 1/8 to 8/8. The finally always releases the item and BOM
        /// caches and pops the status line, and because it also sets optionalPreparedParameters to
        /// null, the returned value is always null.
        /// </summary>
        private MRPParameters ProcessingMRPResults(string scenario,
                                                   BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate,
                                                   BxPPSMRPStatistics mrpStatistic,
                                                   MRPParameters optionalPreparedParameters,
                                                   MRPParameters parameters, SortedList<string, bool> itemlist,
                                                   MRPDataHolder dholder)
        {
            try
            {
                mrpStatistic.ResetStage(); // just logging
                mrpStatistic.Log(L.EndOfMRP); // MRP part ended

                // Store the final and complete simulation data into an XML file, if requested to.

                BxExtensionModules.BxReportModule.BxReportModule.DumpXSDFiles = true;

                // The parameters must be stored before the filename is computed from
                // mrpStatistic.Parameters further down.
                mrpStatistic.Parameters = parameters;

                if (statusDelegate != null)
                    statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 1/8", 1);

                // The dictionary is created fresh on each run, with the shared comparer used for
                // item codes.
                mrpStatistic.ItemDescriptionsDict = new BxDictionary<string, string>(BxCoreUtility.DictionaryEqualityComparer);

                // The item row cache is read here, before the finally releases the caches.
                var itemObjectList = this.GetItemRowCache();                

                InitializeItemDescriptionsDictionary(mrpStatistic, itemlist, itemObjectList);

                if (mrpStatistic.SaveSimulationData)
                {
                    // Save items and their information.

                    foreach (string itemCode in mrpStatistic.MRPCoreDebug_FullItemListSorted)
                    {
                        // A new row is filled from the cached item for each code in the sorted
                        // item list built during the core steps.
                        BxPPSDataSet.ItemsRow dr = mrpStatistic.SimulationResultsDataSet.Items.NewItemsRow();
                        this.GetItemRow(itemCode).SaveToDataRow(dr);
                        mrpStatistic.SimulationResultsDataSet.Items.AddItemsRow(dr);
                    }

                    // Error log rows are copied into the simulation data set with ImportRow, so
                    // the rows stay in their source table.
                    foreach (BxPPSDataSet.MRPErrorLogRow mel in mrpStatistic.ErrorLog)
                        mrpStatistic.SimulationResultsDataSet.MRPErrorLog.ImportRow(mel);

                    mrpStatistic.CreateMRPSummaryDetailsRecord(mrpStatistic.SimulationResultsDataSet.MRPSummaryDetailsParams);

                    if (statusDelegate != null)
                        statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 2/8", 1);

                    // Work center data for the resource identifiers collected in the data holder
                    // is loaded into the simulation data set.
                    LoadWorkCenterDataIntoSimulationDataSet(dholder.ResourceIdentifiers, mrpStatistic.SimulationResultsDataSet);

                    //Saving Capacity Segments, Allocations, Production Orders

                    List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow>
                        productionOrderList = new List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow>();
                    // The production orders held in the data holder are copied into a plain list
                    // for saving.
                    foreach (var po in dholder.ProdOrders)
                    {
                        productionOrderList.Add(po.Value);
                    }

                    if (statusDelegate != null)
                        statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 3/8", 1);

                    SaveCapacitySegmentsAllocationsAndProdOrdersIntoSimulationDataSet(dholder, productionOrderList, mrpStatistic);
                    // The list is emptied right after saving, as nothing later reads it.
                    productionOrderList.Clear();

                    //Saving Allocation Logs

                    if (statusDelegate != null)
                        statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 4/8", 1);

                    SaveAllocationLogEntriesIntoSimulationDataSet(mrpStatistic);

                    //Saving Resource Plans

                    if (statusDelegate != null)
                        statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 5/8", 1);

                    SaveResourcePlanIntoSimulationDataSet(mrpStatistic.ResPlanDataTable, mrpStatistic.SimulationResultsDataSet);

                    //Saving Missing Capacity Rows

                    if (statusDelegate != null)
                        statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 6/8", 1);

                    // The missing capacity data is read from mrpStatistic as an object list and
                    // then copied into a new data table.
                    BxPPSDataSet.MissingCapacityReportDataTable missingCapacity = BxPPSDataSet.Me.NewMissingCapacityReportDataTable();

                    //load missing capacity into object list (much faster)...
                    BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MissingCapacityReportObjectList missingCapacityObjectList
                        = mrpStatistic.GetMissingCapacity();
                    missingCapacityObjectList.SaveToDataTableWithAllProperties(missingCapacity);

                    // The merge is skipped when the simulation data set or its missing capacity
                    // table is null, but the table is still passed on for the database update
                    // below.
                    if (mrpStatistic != null && mrpStatistic.SimulationResultsDataSet != null
                        && mrpStatistic.SimulationResultsDataSet.MissingCapacityReport != null)
                    {
                        mrpStatistic.SimulationResultsDataSet.MissingCapacityReport.Merge(missingCapacity);
                    }


                    if (statusDelegate != null)
                        statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 7/8", 1);

                    // Store the file...
                    string filename = GetMRPSimulationDataFilename(mrpStatistic.Parameters);

                    // A write failure is logged with DebugWriteLine and rethrown with a localized
                    // message naming the file; the original exception is not attached as the inner
                    // exception.
                    try
                    {
                        mrpStatistic.SimulationResultsDataSet.WriteXml(filename);
                    }
                    catch (Exception e)
                    {
                        App.DebugWriteLine(e.ToString());
                        throw new Exception(L.CannotWriteMRPResultsToFileFormat(filename, e.Message));
                    }

                    if (statusDelegate != null)
                        statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 8/8", 1);

                    // The database update runs only after the XML file has been written; both
                    // arguments go by ref because the method replaces the table and the object
                    // list with reloaded data.
                    ProcessingMRPResults_UpdateMissingCapacities(scenario, statusDelegate, mrpStatistic, ref missingCapacity,
                                                                 ref missingCapacityObjectList);
                }
                
            }
            finally
            {
                ReleaseItemAndBOMCaches();
                optionalPreparedParameters = null;

                if (statusDelegate != null)
                    statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.PopStatusLine, null, 0);
            }
            return optionalPreparedParameters;
        }

        /// <summary>
        /// Pushes this run's missing capacities to the database and reloads them. When rows exist,
        /// it stamps each row and info line with the scenario code and collects the production
        /// order doc entries. It then deletes the scenario's recommendation rows and, if the
        /// configuration enables the report, writes the table. The table is disposed, reloaded by
        /// those doc entries and used to rebuild mrpStatistic's missing capacities. On every path
        /// the table held at the end has its info lines cleared and is disposed.
        /// </summary>
        private void ProcessingMRPResults_UpdateMissingCapacities(string scenario,
                                                                  BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate,
                                                                  BxPPSMRPStatistics mrpStatistic,
                                                                  ref BxPPSDataSet.MissingCapacityReportDataTable missingCapacity,
                                                                  ref BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MissingCapacityReportObjectList missingCapacityObjectList)
        {
            if (missingCapacity.Count > 0)
            {
                foreach (var row in missingCapacity)
                {
                    // The scenario code is set on the rows and on their info lines so that the
                    // update stores them under this scenario.
                    row.MRPScenarioCode = scenario;
                    if (row.MissingCapacityInfoLines != null)
                    {
                        foreach (var line in row.MissingCapacityInfoLines)
                        {
                            line.MRPScenarioCode = scenario;
                        }
                    }
                }

                // The list holds one doc entry per row, so a production order with several missing
                // capacity rows appears more than once.
                List<int> productionOrderList = new List<int>();
                foreach (var missingCapacityRow in missingCapacity)
                {
                    productionOrderList.Add(missingCapacityRow.ProductionOrderDocEntry);
                }

                if (statusDelegate != null)
                    statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 5/7", 1);

                // Existing recommendation rows for the scenario are deleted before the update so
                // that the report is replaced rather than added to.
                App.BLLModulesManager.GetBLLModule().MissingCapacityReportDeleteRecommendationRows(App.DBConnectionParams, scenario, false);

                if (statusDelegate != null)
                    statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 6/7", 1);

                // The update only runs when the configuration enables the missing capacity report;
                // the deletion above runs regardless.
                if (App.ServiceManager.ConfigService.ProdOrderUseMissingCapacityReport)
                    App.BLLModulesManager.GetBLLModule().MissingCapacityReportUpdate(App.DBConnectionParams, missingCapacity, false);

                foreach (BxPPSDataSets.BxPPSDataSet.MissingCapacityReportRow a in missingCapacity)
                {
                    if (a.MissingCapacityInfoLines != null)
                        a.MissingCapacityInfoLines.Clear();
                }

                // The original table is cleared and disposed before the reference is pointed at
                // the reloaded table.
                BxPPSDataSet.ClearDisposeNullDataTable(missingCapacity);

                if (statusDelegate != null)
                    statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Info, L.ProcessingMRPResults + " 7/7", 1);

                // Reloading by doc entry returns the stored rows for those production orders,
                // which then replace the in-memory copy.
                missingCapacity = App.BLLModulesManager.GetBLLModule().MissingCapacityReportByProdOrderDocEntries(
                    App.DBConnectionParams, productionOrderList, true); // the true flag here causes altNotes not to be loaded which makes it faster

                missingCapacityObjectList = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MissingCapacityReportObjectList();
                missingCapacityObjectList.LoadFromDataTableWithAllProperties(missingCapacity);

                // mrpStatistic's list is emptied and refilled from the reloaded rows, so it
                // matches what the database now holds.
                mrpStatistic.ClearMissingCapacities();
                foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MissingCapacityReportObjectRow a in missingCapacityObjectList)
                {
                    mrpStatistic.AddMissingCapacity(a);
                }
            }

            // On the empty path this is the original table; otherwise it is the reloaded one,
            // which is likewise disposed once mrpStatistic holds its object rows.
            foreach (BxPPSDataSets.BxPPSDataSet.MissingCapacityReportRow a in missingCapacity)
            {
                if (a.MissingCapacityInfoLines != null)
                    a.MissingCapacityInfoLines.Clear();
            }

            BxPPSDataSet.ClearDisposeNullDataTable(missingCapacity);
        }

        /// <summary>
        /// Maps item codes to names for every item in the run that is present in the item cache;
        /// codes missing from the cache are skipped.
        /// </summary>
        private static void InitializeItemDescriptionsDictionary(BxPPSMRPStatistics mrpStatistic, SortedList<string, bool> itemlist, BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow> itemObjectList)
        {
            foreach (var itemCode in itemlist.Keys)
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow item;
                if (!itemObjectList.TryGetValue(itemCode, out item))
                {
                    continue;
                }
                // The key is the cached row's ItemCodeSBO, and the first name stored for a code is
                // kept if the same code comes up again.
                if (!mrpStatistic.ItemDescriptionsDict.ContainsKey(item.ItemCodeSBO))
                {
                    mrpStatistic.ItemDescriptionsDict.Add(item.ItemCodeSBO, item.ItemNameSBO);
                }
            }
        }
    }
}
