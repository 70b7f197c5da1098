/*
 * These methods run the steps of an MRP calculation. They read the parameters from a scenario,
 * collect the items, features and dependency graph, and load planned production orders and
 * resource allocations. They then build the resource plan, generate capacities, create
 * recommendations and persist the exported resource plan. State moves between the steps through
 * MRPParameters, MRPDataHolder (resource plan array, item dependency graph) and BxPPSMRPStatistics
 * (log, simulation dataset, result tables). The caches myFeaturesHavingSpecialLimit and
 * myFeatureLimitByWorkCenter are filled by LoadFeatureWorkCenterLimitsIntoCache and read by
 * GetSingleFeatureLimitGroupForWorkCenterList, so the loader must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BxDALInterfaces;
using BxLib;
using BxLibCore;
using BxPPS_BLL;
using BxPPS_DAL;
using BxPPSBLLModules;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSDALModules;
using BxPPSDataSets;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSLocalization;
using CrystalDecisions.Shared;
using TxBOImplementations;
using TxLocalization;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        /// <summary>
        /// Runs recommendation creation, the scenario timestamp update, resource plan table
        /// building and result saving inside one DI company transaction. When it returns, the value
        /// is true. Any failure is rethrown wrapped in the localized cannot-run message, after the
        /// transaction has been ended with false.
        /// </summary>
        private bool CreatingRecommendationsAndMRPResults(
            string scenario, BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate, BxPPSMRPStatistics mrpStatistic, bool forceRelationsComputation, bool result,
            MRPParameters mrpParam, MRPDataHolder dholder)
        {
            // Reset first so that the finally block sees false if any step throws before the end
            // of the try block.
            result = false;
            try
            {
                App.DICompany.StartTransaction();
                if (statusDelegate != null) statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Header, L.CreatingRecommendations, 1);
                // Recommendations are created only for normal runs, since the flag is the negation
                // of RunningMRPForSpecialTopOrder. The recommendations table and the relations are
                // written straight into the statistics object.
                CreateRecommendations(
                    mrpParam, dholder.ResourcePlanArray, mrpStatistic, !mrpParam.RunningMRPForSpecialTopOrder, out mrpStatistic.RecommendationsTable,
                    out mrpStatistic.RecommendationRelations, forceRelationsComputation);

                // The recalculation timestamp is stored only from SBO version v88x on, and only
                // when a scenario code was given. It uses the scenario row's AbsoluteEntrySBO and
                // mrpParam.DateNow.
                if (App.DBConnectionParams.SBOVersion >= BxPPSSBOVersion.v88x && !BxCoreUtility.IsEmpty(scenario))
                {
                    BxPPSDataSet.MRPScenarioRow scenarioRow = App.BusinessTransactions.MRPScenario_GetByScenarioCode(App.DBConnectionParams, scenario);
                    App.BusinessTransactions.MRPScenario_UpdateScenarioRecommendationCalculatedDateTime_FromSBO882(App.DBConnectionParams, scenarioRow.AbsoluteEntrySBO, mrpParam.DateNow);
                }

                // The resource plan data table must be built from the array here, because the
                // array is released right after this.
                CreateResPlanDataTable(
                    mrpParam, dholder.ResourcePlanArray, mrpStatistic);
				
				// Clearing and dropping the array frees its memory before saving. From here on
				// dholder.ResourcePlanArray is null, and saving works only from
				// mrpStatistic.ResPlanDataTable.
				if (dholder.ResourcePlanArray != null) 
					dholder.ResourcePlanArray.Clear();
				dholder.ResourcePlanArray = null;
				SaveMRPResults(mrpParam, mrpStatistic);

				result = true;
			}
            catch (Exception exception)
            {
                throw new Exception(L.CannotRunMRP0Format(exception.Message), exception);
            }
            finally
            {
                // EndTransaction receives true only when every step above completed.
                App.DICompany.EndTransaction(result);
            }
            return result;
        }

		/// <summary>
		/// Exports the resource plan only for normal runs with MRPExportResourcePlan configured. It
		/// uses its own ADO.NET transaction, separate from the caller's DI transaction. The
		/// scenario's old rows are replaced as a whole: if the delete or any insert fails, the
		/// transaction is rolled back and the error is rethrown with the same message.
		/// </summary>
		private void SaveMRPResults(MRPParameters mrpParam, BxPPSMRPStatistics mrpStatistic)
		{
			if (!mrpParam.RunningMRPForSpecialTopOrder && App.ServiceManager.ConfigService.MRPExportResourcePlan)
			{
				using (BxIADONETTransaction tran = App.BLLModulesManager.GetBLLModule().StartADONETTransaction())
				{
					try
					{
						// Deleting every row of this ScenarioID first keeps a rerun of the same
						// scenario from piling up duplicate rows.
						string sqlText =
							"DELETE FROM " + BxPPSDataSet.Me.MRPResourcePlan.QDBTableName() + " WHERE " +
							BxPPSDataSet.Me.MRPResourcePlan.ScenarioIDColumn.ClauseEQ(mrpParam.ScenarioID);
						tran.ExecuteSQL(sqlText);

						foreach (BxPPSDataSet.MRPResourcePlanRow resRow in mrpStatistic.ResPlanDataTable)
						{
							tran.InsertDataRow(resRow);
						}

						tran.Commit();
					}
					catch (Exception exc)
					{
						tran.Rollback();
						throw new Exception(exc.Message, exc);
					}
				}
			}
		}

        /// <summary>
        /// Inside a DI transaction, fetches the next MRP sequence, then generates resource
        /// capacities for the collected features. Next it loads all allocations and capacities
        /// between FromDate and ToDate into the data holder. The transaction is ended with the
        /// result flag, which is set to true only after loading finishes; errors are rethrown with
        /// the cannot-run message.
        /// </summary>
        private bool GenerateResourceCapacitiesAndLoadAllAllocationsAndCapacities(
            BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate, bool result, MRPParameters mrpParam, SortedList<string, string> featureList,
            MRPDataHolder dholder)
        {
            try
            {
                if (statusDelegate != null) statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Header, L.GeneratingResourceCapacities, 1);
                App.DICompany.StartTransaction();
                GetNextMRPSequence();
                ResourceAllocator.GenerateResourceCapacities(
                    App, ServiceManager, mrpParam, featureList);
                ResourceAllocator.LoadAllAllocationsAndCapacities(
                    App, featureList, mrpParam.FromDate, mrpParam.ToDate, dholder, null);
                result = true;
            }
            catch (Exception exception)
            {
                throw new Exception(L.CannotRunMRP0Format(exception.Message), exception);
            }
            finally
            {
                App.DICompany.EndTransaction(result);
            }
            return result;
        }

        /// <summary>
        /// Fills dholder.ResourcePlanArray from the collected items. Sales forecasts are consumed
        /// only when a forecast id is set (non-zero) and ConsumeForecast is on.
        /// </summary>
        private void CollectingResourcePlans(
            BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate, BxPPSMRPStatistics mrpStatistic, MRPParameters mrpParam,
            SortedList<string, bool> itemlist, MRPDataHolder dholder)
        {
            if (statusDelegate != null) statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Header, L.CollectingResourcePlans, 1);
            dholder.ResourcePlanArray = DataCollector.CollectResourcePlan(App, mrpParam, itemlist, this, mrpStatistic);

            if (mrpParam.SalesForecastAbsId != 0 && mrpParam.ConsumeForecast) ConsumeSalesForecasts(itemlist, dholder, mrpParam);
            mrpStatistic.Log(L.CollectingResourcePlans);
        }

        /// <summary>
        /// itemlist, featureList and the planned order list are passed by ref because loading
        /// planned production orders can add items and features, and that changes what the later
        /// filtering and the feature cache see.
        /// </summary>
        private void LoadingPlannedProductionOrdersFeaturesResources(
            BxPPSMRPStatistics mrpStatistic, ProductionOrdersObjectList virtualProductionOrders, MRPParameters mrpParam,
            ref SortedList<string, bool> itemlist, ref SortedList<string, string> featureList, ref List<ProductionOrdersObjectRow> plannedProductionOrders)
        {
            mrpStatistic.Log(L.LoadingPlannedProductionOrdersFeaturesResources);

            if (mrpParam.UseProductionOrderPlanned) LoadPlannedProductionOrdersWithFeaturesAndResources(App, out plannedProductionOrders,
                ref featureList, ref itemlist, mrpParam.ToDate, virtualProductionOrders);

            // Allocations are selected whose DateTo falls between DateNow and ToDate, both ends
            // included.
            string whereClause = BxPPSDataSet.Me.ResourceAllocation.DateToColumn.ClauseLE(mrpParam.ToDate) + " AND " + BxPPSDataSet.Me.ResourceAllocation.DateToColumn.ClauseGE(mrpParam.DateNow);
            BxPPSDataSet.ResourceAllocationDataTable allRBls = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationQuery(App.DBConnectionParams, whereClause, null);

            // The table is walked backwards so that indices stay valid if Delete removes an added
            // row from the table.
            for (int i = allRBls.Count - 1; i >= 0; i--)
            {
                BxPPSDataSet.ResourceAllocationRow rbl = allRBls[i];

                // only if not exists yet
                if (mrpStatistic.SimulationResultsDataSet.ResourceAllocation.FindByCode(rbl.Code) == null)
                    mrpStatistic.SimulationResultsDataSet.ResourceAllocation.ImportRow(rbl);

                // Each source row is deleted and the table is cleared afterwards, so only the
                // copies in the simulation dataset remain.
                rbl.Delete();
                rbl = null;
            }
            BxPPSDataSet.ClearDisposeNullDataTable(allRBls);
            // Marks the imported rows as unchanged in the simulation dataset.
            mrpStatistic.SimulationResultsDataSet.ResourceAllocation.AcceptChanges();

            // MTO items are filtered again for normal runs, because planned production orders may
            // have added some back to itemlist.
            if (!mrpParam.RunningMRPForSpecialTopOrder && mrpParam.SkipMTOFromNormalMRP)
                RemoveMTOItemsForNormalMRPRun(itemlist);

            LogCollectedItems(mrpStatistic, itemlist);

            // Runs last so that it sees the final featureList; it can add more features to it.
            LoadFeatureWorkCenterLimitsIntoCache(ref featureList);
        }

        /// <summary>
        /// Collects items, features and the dependency graph. For special top-order runs, MTO items
        /// are switched to MRP planning. For normal runs with SkipMTOFromNormalMRP, they are
        /// removed from itemlist. ItemListBase is then filled in the graph's walk order.
        /// </summary>
        private void CollectingItems(
            BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate, BxPPSMRPStatistics mrpStatistic, MRPParameters mrpParam,
            MRPDataHolder dholder, out SortedList<string, bool> itemlist, out SortedList<string, string> featureList, out DependencyGraph dgraph, out string items)
        {
            if (statusDelegate != null) statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Header, L.CollectingItems, 1);

            DataCollector.CollectItemList(App, mrpParam, out itemlist, out featureList, out dgraph, this, mrpParam.RunningMRPForSpecialTopOrder);
            if (mrpParam.RunningMRPForSpecialTopOrder) ChangeAllItemsToMRPIfMTOFlagSet(itemlist);
            else if (mrpParam.SkipMTOFromNormalMRP) RemoveMTOItemsForNormalMRPRun(itemlist);

            // collected Items log and storeage
            items = LogCollectedItems(mrpStatistic, itemlist);
            // The graph is stored in the holder for the later steps, and it is walked below.
            dholder.ItemDependencyGraph = dgraph;
            mrpStatistic.ItemListBase = new List<string>();
            // StartWalk must come before GetNextNodeID; a null node id ends the walk.
            dholder.ItemDependencyGraph.StartWalk();
            string node;

            while ((node = dholder.ItemDependencyGraph.GetNextNodeID()) != null)
            {
                // The graph can still hold MTO items removed from itemlist, so they are skipped
                // here by checking the item row, keeping ItemListBase consistent with itemlist.
                if(!mrpParam.RunningMRPForSpecialTopOrder && mrpParam.SkipMTOFromNormalMRP && GetItemRow(node).MTOPlanning)
                {

                } else
                    mrpStatistic.ItemListBase.Add(node);
            }
        }

        /// <summary>
        /// Logs the item codes in comma-separated chunks. A chunk is flushed once it has reached
        /// 1000 characters, checked before the next code is appended. The return value holds only
        /// the last chunk, not the whole list. For an empty itemlist, an empty chunk is logged and
        /// "" is returned.
        /// </summary>
        private static string LogCollectedItems(BxPPSMRPStatistics mrpStatistic, SortedList<string, bool> itemlist)
        {
            string items = "";
            foreach (string itemStr in itemlist.Keys)
            {
                if (items.Length >= 1000)
                {
                    mrpStatistic.Log(L.CollectedItemsFormat(items));
                    items = "";
                }
                if (items != "") items += ", ";
                items += itemStr;
            }
            mrpStatistic.Log(L.CollectedItemsFormat(items));
            return items;
        }

        /// <summary>
        /// Prepared parameters are used as given instead of being read from the scenario, but the
        /// two flags below still change them.
        /// </summary>
        private MRPParameters CollectingParametersFromScenario(string scenario, BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDelegate, BxPPSMRPStatistics mrpStatistic,
                                                               MRPParameters optionalPreparedParameters, bool groupOrdersWithSameDueDate, bool ignorePlannedProductionOrders)
        {
            if (statusDelegate != null) statusDelegate(BxPPSBLLModule.BxPPSStatusDisplayMessageType.Header, L.CollectingParametersFromScenario, 1);
            MRPParameters mrpParam = (optionalPreparedParameters == null) ? MRPParameters.CollectMRPParametersFromScenario(App, scenario) : optionalPreparedParameters;
            if (!groupOrdersWithSameDueDate) mrpParam.GroupRequirementIfOnSameDateTimeMinute = false;
            if (ignorePlannedProductionOrders) mrpParam.UseProductionOrderPlanned = false;

            // From SBO version v88x on, the scenario's restricted documents are loaded. A
            // non-empty code list under key 202 turns off the use of planned production orders.
            if (App.DBConnectionParams.SBOVersion >= BxPPSSBOVersion.v88x)
            {
                mrpParam.restrictedDocuments = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetBLLModule()
                    .RestrictedDocumentsForMRPScenarioFrom882(mrpParam.ScenarioID);
                List<int> docCodes;
                if (mrpParam.restrictedDocuments.TryGetValue(202, out docCodes))
                {
                    if (docCodes.Count > 0)
                    {
                        mrpParam.UseProductionOrderPlanned = false;
                    }
                }
            }         

            mrpStatistic.Log(L.CollectingParameters);
            return mrpParam;
        }

        /// <summary>
        /// Forces a full garbage collection before reading WorkingSet64 so that the number reflects
        /// live memory. Debug.WriteLine output appears only in DEBUG builds. Any exception is
        /// swallowed so this diagnostic never stops a run.
        /// </summary>
        private static void DebugWriteLineMemoryWorkingSet64()
        {
            try
            {
                GC.Collect();
                Process currentProcess = Process.GetCurrentProcess();
                Debug.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                Debug.WriteLine("!!! WorkingSet64: " + currentProcess.WorkingSet64);
                Debug.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keys are gathered first and removed afterwards, because removing from a SortedList while
        /// enumerating its keys throws InvalidOperationException.
        /// </summary>
        protected void RemoveMTOItemsForNormalMRPRun(SortedList<string, bool> itemlist)
        {
            List<string> toRemove = new List<string>();
            foreach (string key in itemlist.Keys)
            {
                ItemsObjectRow row = GetItemRow(key);
                if (row.MTOPlanning) toRemove.Add(key);
            }
            foreach (string key in toRemove) itemlist.Remove(key);
        }

        /// <summary>
        /// Changes the cached item rows in place, so later steps that read GetItemRow see the new
        /// values. An MTO item with procurement Make keeps Make and gets MRP planning. Otherwise, a
        /// purchase item gets Buy and MRP. MTO items matching neither stay unchanged.
        /// </summary>
        protected void ChangeAllItemsToMRPIfMTOFlagSet(SortedList<string, bool> itemlist)
        {
            foreach (string key in itemlist.Keys)
            {
                ItemsObjectRow row = GetItemRow(key);
                if (row.MTOPlanning)
                {
                    if (row.ProcurementMethodSBO == BxPPSDataSet.VVProcurementMethodEnum.Make)
                    {
                        row.ProcurementMethodSBO = BxPPSDataSet.VVProcurementMethodEnum.Make;
                        row.PlanningSystemSBO    = BxPPSDataSet.VVPlanningSystemEnum.MRP;
                    }
                    else if (row.PurchaseItemSBO)
                    {
                        row.ProcurementMethodSBO = BxPPSDataSet.VVProcurementMethodEnum.Buy;
                        row.PlanningSystemSBO    = BxPPSDataSet.VVPlanningSystemEnum.MRP;
                    }
                }
            }
        }


        /// <summary>
        /// Removes every resource plan whose MTOOrigin is MS. Matches are gathered from FullList
        /// first and removed afterwards, so the collection being enumerated is not changed during
        /// the loop.
        /// </summary>
        private void MRPForSpecialSales_ClearUnneededRequirements(MRPDataHolder dholder, MRPParameters mrpParam, BxPPSMRPStatistics mrpStatistic)
        {
            MRPResourcePlanArray resPlanArray = dholder.ResourcePlanArray.FullList;
            List<SResPlan> deleteList = new List<SResPlan>();
            foreach (SResPlan planRow in resPlanArray.Values) {
                if (planRow.MTOOrigin == BxPPSDataSet.VVOrderTypeEnum.MS) {
                    deleteList.Add(planRow);
                }
            }
            foreach (SResPlan planRow in deleteList) dholder.ResourcePlanArray.Remove(planRow);
        }

        /// <summary>
        /// Returns the single feature limit group shared by the listed work centers, or null when
        /// none of them has one. Example: if A maps to G1 and B has no entry, G1 is returned. If A
        /// maps to G1 and B maps to G2, the method throws. Requires
        /// LoadFeatureWorkCenterLimitsIntoCache to have built the cache.
        /// </summary>
        public FeatureLimitGroup GetSingleFeatureLimitGroupForWorkCenterList(List<string> workCenters)
        {
            FeatureLimitGroup limitGroup = null;
            foreach (string wc in workCenters)
            {
                if (myFeatureLimitByWorkCenter.ContainsKey(wc))
                {
                    if (limitGroup != null && limitGroup != myFeatureLimitByWorkCenter[wc]) 
                    {
                        throw new Exception("Error: there are more feature limit groups for work center list: " + String.Join(", ", workCenters.ToArray()));
                    }
                    limitGroup = myFeatureLimitByWorkCenter[wc];
                }
            }
            return limitGroup;
        }

        /// <summary>
        /// Rebuilds both caches from the features whose FeatureLimitExt is greater than 0. Each
        /// feature becomes a group with its limit and its work centers. A work center found in two
        /// limited features throws.
        /// </summary>
        protected void LoadFeatureWorkCenterLimitsIntoCache(ref SortedList<string, string> featureList)
        {
            myFeaturesHavingSpecialLimit = new BxDictionary<string, FeatureLimitGroup>();
            myFeatureLimitByWorkCenter = new BxDictionary<string, FeatureLimitGroup>();
            string whereExpression = BxPPSDataSet.Me.ResourceFeature.FeatureLimitExtColumn.ClauseGT(0);
            BxPPSDataSet.ResourceFeatureDataTable features = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeaturesQuery(App.DBConnectionParams, whereExpression, null, 0);
            foreach (BxPPSDataSet.ResourceFeatureRow feature in features)
            {
                FeatureLimitGroup group = new FeatureLimitGroup();
                group.Feature = feature.Code;
                group.ParallelWorkCenterLimit = feature.FeatureLimitExt;
                BxPPSDataSet.WorkCenterDataTable wcs = App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, group.Feature, true);
                foreach (BxPPSDataSet.WorkCenterRow wc in wcs)
                {
                    group.WorkCenters.Add(wc.Code);
                    if (myFeatureLimitByWorkCenter.ContainsKey(wc.Code))
                    {
                        throw new Exception("Work Center: " + wc.Code + " has more than one special limited feature, cannot continue!"); 
                    }
                    else
                        myFeatureLimitByWorkCenter.Add(wc.Code, group);
                }
                myFeaturesHavingSpecialLimit.Add(feature.Code, group);
            }

            // Second pass: for every work center of a collected feature, any limited feature of
            // that work center is added to featureList. Example: featureList {F1}, and WC1 has F1
            // plus the limited F2, so F2 is added.
            List<string> workCenters = new List<string>();
            foreach (string feature in featureList.Keys)
            {
                BxPPSDataSet.WorkCenterDataTable wcs = App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, feature, true);
                foreach (BxPPSDataSet.WorkCenterRow wc in wcs)
                {
                    if (!workCenters.Contains(wc.Code)) workCenters.Add(wc.Code);
                }
            }
            // No work center features query is issued when the collected features have no work
            // centers.
            if (workCenters.Count > 0)
            {
                string whereClause = BxPPSDataSet.Me.WorkCenterFeatures.WorkCenterColumn.ClauseIN(workCenters);
                BxPPSDataSet.WorkCenterFeaturesDataTable wcfs = App.BLLModulesManager.GetMasterDataBLLModule().WorkCenterFeaturesQueryWhere(App.DBConnectionParams, whereClause);
                foreach (BxPPSDataSet.WorkCenterFeaturesRow wcf in wcfs)
                {
                    if (myFeaturesHavingSpecialLimit.ContainsKey(wcf.Feature))
                    {
                        if (!featureList.ContainsKey(wcf.Feature)) featureList.Add(wcf.Feature, wcf.Feature);
                    }
                }
            }
        }

        protected void SaveAllocationLogEntriesIntoSimulationDataSet(BxPPSMRPStatistics mrpStatistic)
        {
        }

        private string GetMRPSimulationDataFilename(MRPParameters mrpParam)
        {
            return GetMRPSimulationDataFilename(mrpParam.ScenarioCode);
        }

        /// <summary>
        /// Builds the simulation data file path in the company attachment folder. Example: scenario
        /// code S1 gives "MRPData-S1.xml".
        /// </summary>
        private string GetMRPSimulationDataFilename(string scenarioCode)
        {
            string filename = "MRPData-" + scenarioCode + ".xml";
            return Path.Combine(App.DICompany.AttachmentPath, filename);
        }


        /// <summary>
        /// For a production-enter plan, walks its production order tree in reverse, skips
        /// FreeCapacity nodes and recurses into each node's plan. Any other plan follows its
        /// DueDateRef chain recursively. Results from the recursion are merged with a Contains
        /// check.
        /// </summary>
        private List<SResPlan> MRPCore_CollectAllDependentResPlans(List<SResPlan> basePlans, MRPDataHolder dholder)
        {
            // collects all items that are made / ordered by any other resources inside these planRows
            List<SResPlan> allPlans = new List<SResPlan>();
            foreach (SResPlan sourcePlan in basePlans)
            {
                if (sourcePlan is SResPlanProductionEnter)
                {
                    // The tree is found by the source plan's DocEntry.
                    ProdOrderRPTreeNode sourcePlanNode = dholder.GetProdOrderRPTree(sourcePlan.DocEntry);
                    foreach (ProdOrderRPTreeNode node in sourcePlanNode.AllNodesInPOReverse)
                        if(node.ResPlan != null && node.ResPlan.MRPResourceType != BxPPSDataSet.VVMRPResourceTypeEnum.FreeCapacity)
                        {
                            if (!allPlans.Contains(node.ResPlan))
                                allPlans.Add(node.ResPlan);

                            List<SResPlan> rplls = new List<SResPlan>();
                            rplls.Add(node.ResPlan); 

                            List<SResPlan> dependencies =
                                MRPCore_CollectAllDependentResPlans(rplls, dholder);
                            foreach (SResPlan dependency in dependencies) if (!allPlans.Contains(dependency)) allPlans.Add(dependency);
                        }
                    
                } else
                {
                    if (sourcePlan.DueDateRef != null) {
                        allPlans.Add(sourcePlan.DueDateRef);
                        List<SResPlan> rplls = new List<SResPlan>();
                        rplls.Add(sourcePlan.DueDateRef);
                        List<SResPlan> dependencies =
                            MRPCore_CollectAllDependentResPlans(rplls, dholder);
                        foreach (SResPlan dependency in dependencies) if (!allPlans.Contains(dependency)) allPlans.Add(dependency);
                    }
                }
            }
            return allPlans;
        }


        /// <summary>
        /// Adds to parentPlans, recursively, every forward plan whose DueDateRef points at
        /// docEntry. The Contains check keeps a plan from being added or expanded twice, which also
        /// stops the recursion on repeated references. Each call scans the full resource plan list.
        /// </summary>
        private void MRPCore_CollectAllParentResPlans(int docEntry, BxPPSMRPStatistics mrpStatistic, MRPParameters mrpParam, MRPDataHolder dholder, List<SResPlan> parentPlans)
        {
            foreach (SResPlan plLoop in dholder.ResourcePlanArray.FullList.Values)
            {
                //Csak a forward tippek a fontosak
                if (plLoop.IsForward == false) continue;

                if (plLoop.DueDateRef != null && plLoop.DueDateRef.DocEntry == docEntry)
                {
                    if (!parentPlans.Contains(plLoop))
                    {
                        parentPlans.Add(plLoop);
                        MRPCore_CollectAllParentResPlans(
                            plLoop.DocEntry, mrpStatistic, mrpParam, dholder, parentPlans);
                    }
                }
            }
        }

    }
}
