/*
 * Runs an MRP allocation simulation and turns MRP resource plans into order recommendations.
 * RunMRPAllocationSimulationProgressBar works out the end of the allocation window and wraps
 * RunMRPAllocationSimulation in a progress bar. That method may first build virtual production
 * orders for the given scenarios. It then loads planned production orders, runs MRP over them, and
 * merges the released allocations and their production orders from the database into the
 * statistics' result data set. CreateRecommendations walks the plan list and builds recommendation
 * rows for generated production and purchase plans, moving purchase dates around holidays and
 * caching prices per item and price list. It can link each row to its top and parent orders
 * through ChainRecommendations and store the rows in batches.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Globalization;

using SAPbobsCOM;
using SAPbouiCOM;

using BxLibCore;

using BxDALInterfaces;

using BxPPSDALModules;
using BxPPSBLLModules;
using BxPPSDataSets;
using ValmeTor.BusinessServiceFramework.MRP;





namespace ValmeTor.BusinessServiceFramework
{
  public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
  {


    /// <summary>
    /// Opens a two-step progress bar, picks the window end and runs the simulation. The bar is
    /// stopped in the finally block even when the run throws; in that case the exception propagates
    /// and nothing is returned.
    /// </summary>
    public BxPPSDataSets.BxPPSDataSet RunMRPAllocationSimulationProgressBar(ValmeTor appUI, BxPPSMRPStatistics mrpStats, bool onlyCalculate, DateTime overrideToDate, List<string> consideredScenarioCodes, VirtualProductionOrderPinningCache vpoCache)
    {
      appUI.StartProgressBar(global::BxPPSLocalization.L.Calculating, 2);
      // Stored in an instance field before the run starts. It stays set after this method returns.
      myAppUITmp = appUI;

      BxPPSDataSets.BxPPSDataSet simulationResultsDataSet = null;
      try
      {
        DateTime toDate;
        BxPPSConfigService useCongigService = appUI.ServiceManager.ConfigService;
        // With no override, the window ends MRP_AllocationWindowDefLength days after today at
        // midnight. Example: now is day D at 14:30 and the length is 14, so toDate is D+14 at
        // 00:00.
        if (BxLibCore.BxCoreUtility.IsEmpty(overrideToDate))
        {
          // Uses the DateNow of the statistics' parameters when they exist, so the window matches
          // the run's own notion of now; otherwise it uses the application clock.
          DateTime dateNow = mrpStats.Parameters != null ? mrpStats.Parameters.DateNow : this.App.GetDateTimeNow(); 
          
          dateNow = dateNow.Date;
          toDate = dateNow.AddDays(useCongigService.MRP_AllocationWindowDefLength);
        }
        else
        {
          toDate = overrideToDate;
        }

        // The recommendation scenario and the virtual production orders are passed as null;
        // virtual orders for consideredScenarioCodes are built inside the called method.
        simulationResultsDataSet = RunMRPAllocationSimulation(toDate, null, mrpStats, RunMRPAllocSimulation_ProdOrderDoneCallback, null, consideredScenarioCodes, onlyCalculate, vpoCache); 
      }
      finally
      {

        appUI.StopProgressBar();
      }
      return simulationResultsDataSet;
    }

    





    /// <summary>
    /// Returns the SimulationResultsDataSet of mrpStats, so the result object belongs to the
    /// statistics instance; a null mrpStats is replaced by a new one.
    /// </summary>
    public BxPPSDataSets.BxPPSDataSet RunMRPAllocationSimulation(DateTime toDate, string recommendationScenario, BxPPSMRPStatistics mrpStats, BxPPSMRPStatistics.ProductionOrderProgressUpdateDelegate prodOrderStatusCallback, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList virtualProductionOrders, List<string> consideredScenarioCodes, bool onlyCalculate, VirtualProductionOrderPinningCache vpoCache)
    {
  
      List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow> prodOrderList;
      SortedList<string, string> featuresToDelete = new SortedList<string, string>();
      SortedList<string, bool> resourceOutOfService = new SortedList<string, bool>();

      if (mrpStats == null)
        mrpStats = new BxPPSMRPStatistics(this.App, true);

      // The callback is invoked directly below with the order count, so callers must pass a
      // non-null delegate.
      mrpStats.ProductionOrderProgressUpdate = prodOrderStatusCallback;
      // Only when scenario codes are given. The item and BOM caches are cleared before and
      // released after building the virtual orders, so that step starts from empty caches.
      if (consideredScenarioCodes != null)
      {
        
        ClearItemAndBOMCaches();
        virtualProductionOrders = CreateVirtualProductionOrdersForScenarios(virtualProductionOrders, consideredScenarioCodes, vpoCache);
        ReleaseItemAndBOMCaches();
      }
      // Loads planned production orders up to toDate together with the virtual ones, and fills the
      // feature and out-of-service collections by reference.
      LoadPlannedProductionOrdersWithFeaturesAndResources(App, out prodOrderList, ref featuresToDelete, ref resourceOutOfService, toDate, virtualProductionOrders);
      // Reports the start of processing with the total number of orders to handle.
      mrpStats.ProductionOrderProgressUpdate(true, prodOrderList.Count);

      RunMRPForProductionOrderList(prodOrderList, onlyCalculate, mrpStats, true, toDate, null);

      // Must run after MRP: it appends the released allocations and their production orders to the
      // same result data set that the MRP run filled.
      LoadProdOrderDataRowsAndExistingAllocationsFromDB(toDate, mrpStats.SimulationResultsDataSet);
      return mrpStats.SimulationResultsDataSet;
    }



    /// <summary>
    /// Two passes over the released allocations between today's date (application clock) and
    /// toDate. The first collects distinct positive production order doc entries so all orders come
    /// back in one query. The second imports every allocation row and adds one ProductionOrders row
    /// per distinct order.
    /// </summary>
    protected void LoadProdOrderDataRowsAndExistingAllocationsFromDB(DateTime toDate, BxPPSDataSets.BxPPSDataSet simulationResultsDataSet)
    {
      BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable resourceAllocations = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationsQueryReleasedBetweenDates(App.DBConnectionParams, App.GetDateTimeNow().Date, toDate, true);

      Set<int> prodOrderDocEntryAdded = new Set<int>();
      BxPPSDataSets.BxPPSDataSet.ProductionOrdersDataTable prodOrderDataTable = simulationResultsDataSet.ProductionOrders;

      List<int> docEntryListNotVirtual=new List<int>();

      
      foreach (BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow resalloc in resourceAllocations)
      {
        // Allocations with a zero or negative doc entry are not looked up.
        if (resalloc.ProductionOrderDocEntry>0 && !docEntryListNotVirtual.Contains(resalloc.ProductionOrderDocEntry))
            docEntryListNotVirtual.Add(resalloc.ProductionOrderDocEntry);
      }

      BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList poList = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrdersQueryByDocEntries(App.DBConnectionParams, docEntryListNotVirtual);

      foreach (BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow resalloc in resourceAllocations)
      {
        
        // Each allocation row is copied into the result, whether or not it has a production order.
        simulationResultsDataSet.ResourceAllocation.ImportRow(resalloc);
        // The set keeps an order that appears in several allocations from being added more than
        // once.
        if (resalloc.ProductionOrderDocEntry > 0 && !prodOrderDocEntryAdded.Contains(resalloc.ProductionOrderDocEntry))
        { 
          // Relies on the query above having returned every requested doc entry.
          BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow poObj = poList.FindByDocEntry(resalloc.ProductionOrderDocEntry);
          BxPPSDataSets.BxPPSDataSet.ProductionOrdersRow poRow = prodOrderDataTable.NewProductionOrdersRow();
          poObj.SaveToDataRowWithAllProperties(poRow);
          simulationResultsDataSet.ProductionOrders.AddProductionOrdersRow(poRow);
          prodOrderDocEntryAdded.Add(resalloc.ProductionOrderDocEntry);
        }
      }
    }




    public void TestRun(ValmeTor appUI)
    {
      try
      {
        
      }
      catch (Exception ex)
      {
        App.DebugWriteLine(ex.ToString());
        throw new Exception(ex.Message, ex);
      }
    }

    /// <summary>
    /// Inverts the DueDateRef links. Each referenced plan maps to the list of plans that point to
    /// it. Example: plans A and B both with DueDateRef C give C mapped to [A, B]. Plans with a null
    /// DueDateRef appear in no list, and a plan that nothing references is not a key.
    /// </summary>
    protected BxDictionary<SResPlan, List<SResPlan>> GenerateReverseDependencyDictionary(MRPResourcePlanArray resourcePlanArray)
    {
      BxDictionary<SResPlan, List<SResPlan>> reverselookup = new BxDictionary<SResPlan, List<SResPlan>>();

      foreach (SResPlan rplan in resourcePlanArray.Values)
      {
          if (rplan.DueDateRef != null)
          {
              if (!reverselookup.ContainsKey(rplan.DueDateRef))
                reverselookup.Add(rplan.DueDateRef, new List<SResPlan>());
              reverselookup[rplan.DueDateRef].Add(rplan);
          }
      }

      return reverselookup;
    }


  
    

    

    

    /// <summary>
    /// Same as the full overload, with forceRelationsComputation false.
    /// </summary>
    public void CreateRecommendations(MRPParameters mrpParameters, MRPResourcePlanManager resourcePlanArray, BxPPSMRPStatistics mrpStats, bool writeToDatabase, out BxPPSDataSet.OrderRecommendationDataTable recommendationTable, out BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable recommRelations)
    {
      CreateRecommendations(mrpParameters, resourcePlanArray, mrpStats, writeToDatabase, out recommendationTable, out recommRelations, false); 
    }





    /// <summary>
    /// With writeToDatabase false, the method works in simulation mode: relations are always
    /// computed, only MTO-planned items qualify, and nothing is deleted or inserted. With
    /// writeToDatabase true, the scenario's open recommendations are deleted first, and rows are
    /// renumbered from the real sequence and inserted. In that mode a relation table is created
    /// only when forceRelationsComputation is set; otherwise recommRelations stays null.
    /// </summary>
    public void CreateRecommendations(MRPParameters mrpParameters, MRPResourcePlanManager resourcePlanArray, BxPPSMRPStatistics mrpStats, bool writeToDatabase, out BxPPSDataSet.OrderRecommendationDataTable recommendationTable, out BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable recommRelations, bool forceRelationsComputation)
    {
      resourcePlanArray.ClearLists();
      BxDictionary<string, BxPPSDataSet.BusinessPartnersRow> dictCardCodeToBusinessPartner = new BxDictionary<string, BxPPSDataSet.BusinessPartnersRow>();
      BxDictionary<string, decimal> dictItemCodePlusPriceListToUnitPrice = new BxDictionary<string, decimal>();
      BxDictionary<string, string> dictItemCodePlusPriceListToCurrency = new BxDictionary<string, string>();
      bool computeRelations = false;
      bool isMTO = false;
      // Never changed below, so purchase date moves always take the branch that sets times to
      // 23:59.
      bool shouldRespectHoursAndMinutes = false;
      // Shared across iterations. Each row overwrites both values from the price cache or from the
      // lookup before using them.
      decimal newPrice = 0;
      string newCurrency = null;

      
      recommRelations = null;
      if (!writeToDatabase)
      {
        
        computeRelations = true;
        isMTO = true;
        recommRelations = BxPPSDataSet.Me.NewOrderRecomTopOrderLinesReferenceDataTable();
      }
      else if (forceRelationsComputation)
      {
        computeRelations = true;
        recommRelations = BxPPSDataSet.Me.NewOrderRecomTopOrderLinesReferenceDataTable();
      }

      // Temporary doc entries count down from -1 (-1, -2, -3 …) so that each row has a distinct
      // key before real numbers are assigned. They stay negative in simulation mode.
      int docEntry = -1;
      int defaultPriceList;
      // Read once; used for rows whose item has no main supplier or whose supplier lookup returned
      // null.
      defaultPriceList = this.App.BLLModulesManager.GetMasterDataBLLModule().PriceListGetDefault(this.App.DBConnectionParams);
      recommendationTable = null;

      using (new BXPerformanceBottleneckDetector("CreateRecommendations"))
      {
      
        if (writeToDatabase)
        {
        
          App.BLLModulesManager.GetBLLModule().DeleteOpenRecommendations(App.DBConnectionParams, mrpParameters.ScenarioID);
        }

        BxPPSBLLModules.BxPPSBLLModule masterDataModule = this.App.BLLModulesManager.GetMasterDataBLLModule();
                 
        // Filled for every generated plan that is neither a sales item nor a production resource.
        // This happens before the validity checks below, so an item can be listed even when no row
        // is created for it.
        mrpStats.ItemsHavingRecommendations.Clear();

        recommendationTable = BxPPSDataSet.Me.NewOrderRecommendationDataTable();

        BxDictionary<SResPlan, List<SResPlan>> reverseDependencyDictionary = null;

        // The reverse map is only needed for chaining, so it is skipped otherwise.
        if (computeRelations)
          reverseDependencyDictionary = GenerateReverseDependencyDictionary(resourcePlanArray.FullList);

        BxDictionary<SResPlan, BxPPSDataSet.OrderRecommendationRow> rplanToRecommendationRowDict = new BxDictionary<SResPlan, BxPPSDataSet.OrderRecommendationRow>();

        int ownerID = this.App.GetCurrentUserNew().InternalKeySBO;
        foreach (SResPlan rplan in resourcePlanArray.FullList.Values)
        {
          
          if (rplan.OrderOrigin == BxPPSDataSet.VVOrderOrigin.Generated && rplan.MRPResourceType != BxPPSDataSet.VVMRPResourceType.SalesItems && rplan.MRPResourceType != BxPPSDataSet.VVMRPResourceType.ProductionResources)
          {
            if (!mrpStats.ItemsHavingRecommendations.Contains(rplan.ResourceCode))
              mrpStats.ItemsHavingRecommendations.Add(rplan.ResourceCode);
          }

          if (rplan.OrderOrigin == BxPPSDataSet.VVOrderOrigin.Generated)
          {
            // Only production, purchase and non-planning purchase plans can become
            // recommendations.
            if (rplan.MRPResourceType == BxPPSDataSet.VVMRPResourceType.ProductionItems || rplan.MRPResourceType == BxPPSDataSet.VVMRPResourceType.PurchaseItems || rplan.MRPResourceType == BxPPSDataSet.VVMRPResourceType.PurchaseItemsNotPlanning)
            {
              bool valid = true; 

              BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow itemProperties = GetItemRow(rplan.ResourceCode);
              // In simulation mode, items without MTOPlanning are rejected.
              if (isMTO)
              {
                if (!itemProperties.MTOPlanning)
                  valid = false;
              }

              BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow bomTree = GetBOMTreeWithExtendedData(rplan.ResourceCode);

              // Items whose BOM tree is a template or sales tree never get a recommendation, for
              // purchase items as well.
              if (bomTree.TreeTypeSBO == BxPPSDataSet.VVTreeTypes.Template || bomTree.TreeTypeSBO == BxPPSDataSet.VVTreeTypes.SalesTree)
              {
                  valid = false; 
              }



              if (valid)
              {
                // In addition, the item's planning system must be MRP.
                if (itemProperties.PlanningSystemSBO == BxPPSDataSet.VVPlanningSystem.PlanningMRP) 
                {
                  bool isPurchase = rplan.MRPResourceType == BxPPSDataSet.VVMRPResourceType.PurchaseItems || rplan.MRPResourceType == BxPPSDataSet.VVMRPResourceType.PurchaseItemsNotPlanning;

                  BxPPSDataSets.BxPPSDataSet.OrderRecommendationRow newRow = recommendationTable.NewOrderRecommendationRow();
                  // Mapping the plan to its row lets ChainRecommendations go from plans back to
                  // rows.
                  rplanToRecommendationRowDict.Add(rplan, newRow);
                  newRow.DocEntrySBO = docEntry;
                  docEntry--;

                  // Document date and time both come from the run's DateNow, not from the plan.
                  newRow.DocDateSBO = BxCoreUtility.SplitDateTimeIntoDatePart(mrpParameters.DateNow);
                  newRow.DocTimeSBO = BxCoreUtility.SplitDateTimeIntoTimePart(mrpParameters.DateNow);

                  newRow.ObjAbsSBO = mrpParameters.ScenarioID;
                  newRow.ObjTypeSBO = 199; 
                  newRow.OriginSBO = "M"; 
                  newRow.StatusSBO = "O";

                  if (isPurchase)
                  {
                    if (mrpParameters.CreatePurchaseRequests)
                      newRow.OrderTypeSBO = BxPPSDataSet.VVMRPOrderType.PurchaseRequest; 
                    else
                      newRow.OrderTypeSBO = BxPPSDataSet.VVMRPOrderType.PurchaseOrder; 
                  }
                  else
                    newRow.OrderTypeSBO = BxPPSDataSet.VVMRPOrderType.ProductionOrder; 
                  newRow.DueDateSBO = rplan.DueDate;
                  newRow.DueTime = rplan.DueTime;
                  newRow.BeginDate = rplan.BeginDate;
                  newRow.BeginTime = rplan.BeginTime;
                  newRow.ItemCodeSBO = itemProperties.ItemCodeSBO;
                  newRow.UserSignSBO = ownerID;

                  // Runs on the begin and due values copied just above, before the quantity and
                  // price are set.
                  if (isPurchase)
                    MovePurchaseRecommendationBeginAndDueTimeBecauseHolidaysIfNeeded(newRow, itemProperties, mrpParameters, shouldRespectHoursAndMinutes);

                  newRow.WarehouseSBO = rplan.Warehouse; 

                  if (isPurchase)
                  {
                    // From connection version 7, the inventory quantity is converted to the
                    // purchase unit; otherwise it is kept as is. The UoM is set to the purchase
                    // unit in both cases.
                    newRow.QuantitySBO = ((int)App.DBConnectionParams.SBOVersion >= 7) ? App.BLLModulesManager.GetMasterDataBLLModule().ItemsUoMConvertFromInventoryUnit(rplan.Quantity, BxPPSDataSet.VVUnitConversionType.PurchaseUnitMode, itemProperties) : rplan.Quantity; 
                    newRow.UOMSBO = itemProperties.PurchaseUnitSBO;
                    newRow.CardCodeSBO = itemProperties.MainsupplierSBO; 
                  }
                  else
                  {
                    newRow.QuantitySBO = Convert.ToDecimal(rplan.Quantity);
                    newRow.UOMSBO = rplan.UoM;
                    newRow.CardCodeSBO = "";
                  }

                  // From version 5, the release date is worked out from the due date and the
                  // item's lead time. FirstRequestDate is set to the due date only if the release
                  // date is after today and the due date is at least lead-time days after the
                  // release. Example: with lead time 5 and release date R, a due date of R+5 sets
                  // it and R+4 does not.
                  if ((int)App.DBConnectionParams.SBOVersion >= 5)
                  {

                    newRow.ReleasDateSBO = AddOrSubtractHolidayPurchasedItem(itemProperties.ItemCodeSBO, newRow.DueDateSBO, itemProperties.LeadTimeSBO, false, mrpParameters);

                    if (newRow.ReleasDateSBO > mrpParameters.DateNow.Date)
                    {
                      if (newRow.DueDateSBO >= newRow.ReleasDateSBO.AddDays(itemProperties.LeadTimeSBO))
                      {
                        newRow.FirstRequestDate = newRow.DueDateSBO;
                      }
                    }
                  }

                  // The supplier lookup result is cached per card code, including a null result,
                  // so each supplier is queried at most once per call.
                  BxPPSDataSets.BxPPSDataSet.BusinessPartnersRow bpRow = null;
                  if (!BxCoreUtility.IsEmpty(itemProperties.MainsupplierSBO))
                  {
                    if (!dictCardCodeToBusinessPartner.ContainsKey(itemProperties.MainsupplierSBO))
                    {
                      bpRow = App.BLLModulesManager.GetMasterDataBLLModule().BusinessPartnerGet(App.DBConnectionParams, itemProperties.MainsupplierSBO);
                      dictCardCodeToBusinessPartner.Add(itemProperties.MainsupplierSBO, bpRow);
                    }
                    else
                      bpRow = dictCardCodeToBusinessPartner[itemProperties.MainsupplierSBO];
                  }

                  int priceList;
                  if (bpRow != null)
                    priceList = bpRow.PriceListNumSBO;
                  else
                    priceList = defaultPriceList;
          
                  // The key joins the item code and the price list with a fixed separator, so
                  // price and currency are fetched once per item and price list pair. Example: one
                  // item seen under price lists 2 and 3 causes two lookups.
                  string finalKey=newRow.ItemCodeSBO + "Y@@##Y" + priceList.ToString();
                  if (!dictItemCodePlusPriceListToUnitPrice.ContainsKey(finalKey))
                  {
                    App.BLLModulesManager.GetMasterDataBLLModule().ItemGetPriceAndCurrencyForPriceList(App.DBConnectionParams, newRow.ItemCodeSBO, priceList, ref newPrice, ref newCurrency);
                    dictItemCodePlusPriceListToUnitPrice.Add(finalKey, newPrice);
                    dictItemCodePlusPriceListToCurrency.Add(finalKey, newCurrency);
                  }
                  else
                  {
                    newPrice = dictItemCodePlusPriceListToUnitPrice[finalKey];
                    newCurrency = dictItemCodePlusPriceListToCurrency[finalKey];
                  }

                  newRow.PriceSBO = Convert.ToDecimal(BxCoreUtility.DecimalToDouble(newPrice));
                  newRow.CurrencySBO = newCurrency;

                  // The UoM is cut to its first five characters. Example: "PIECES" becomes
                  // "PIECE".
                  if (newRow.UOMSBO != null && newRow.UOMSBO.Length > 5)
                    newRow.UOMSBO = newRow.UOMSBO.Substring(0, 5); 

                  recommendationTable.AddOrderRecommendationRow(newRow);
                }
              }
            }
          }
        }

        // Renumbering must come before chaining, because relation rows copy each row's
        // DocEntrySBO.
        if (writeToDatabase)
          ChangeTempDocEntryToRealRecommendationSequence(recommendationTable);

        if (computeRelations)
        {
          ChainRecommendations(recommendationTable, rplanToRecommendationRowDict, reverseDependencyDictionary, recommRelations, isMTO);
        }

        if (writeToDatabase)
        {
          
          // Rows are inserted in intervals of 100. Afterwards the table is passed to
          // ClearDisposeNullDataTable, while the out parameter still refers to it.
          masterDataModule.OrderRecommendationTableInsertByIntervalN(App.DBConnectionParams, recommendationTable, 100);
          BxPPSDataSet.ClearDisposeNullDataTable(recommendationTable); 
        }
      }

    }




    /// <summary>
    /// Moves one day forward, then asks for one day back with the same false flag used for release
    /// dates. The step back is therefore measured from the given date itself.
    /// </summary>
    DateTime EnsureWorkingDayByGoingBackPurchasedItem(string itemCode, DateTime date, MRPParameters mrpParameters)
    {
      return AddOrSubtractHolidayPurchasedItem(itemCode, date.AddDays(1), 1, false, mrpParameters);
    }




    /// <summary>
    /// Keeps the whole-day span between begin and due. The span is taken before any change, using
    /// the begin date without its time.
    /// </summary>
    void MovePurchaseRecommendationBeginAndDueTimeBecauseHolidaysIfNeeded(BxPPSDataSets.BxPPSDataSet.OrderRecommendationRow recommendation, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow item, MRPParameters mrpParameters, bool useExactHourMinute)
    {
      TimeSpan timeSpan = recommendation.DueDateSBO - recommendation.BeginDate.Date;

      if (!useExactHourMinute)
      {
        // Without exact times, the due date moves to the previous day at 23:59 and the begin date
        // is placed the same span earlier, also at 23:59. Example: begin D and due D+5 give a span
        // of 5, due D+4 23:59 and begin D-1 23:59.
        recommendation.DueTime = new BxLibCore.BxTime(23, 59); 
        recommendation.DueDateSBO = recommendation.DueDateSBO.AddDays(-1); 
        // Holiday adjustment applies only when holidays are used and the item's lead time type is
        // Manual.
        if (mrpParameters.UseHolidays && item.LeadTimeType == BxPPSDataSet.VVLeadTimeType.Manual)
          recommendation.DueDateSBO = EnsureWorkingDayByGoingBackPurchasedItem(recommendation.ItemCodeSBO, recommendation.DueDateSBO, mrpParameters); 
 
        recommendation.BeginDate = recommendation.DueDateSBO.AddDays(-timeSpan.TotalDays); 
        recommendation.BeginTime = new BxLibCore.BxTime(23, 59); 
        if (mrpParameters.UseHolidays && item.LeadTimeType == BxPPSDataSet.VVLeadTimeType.Manual)
          recommendation.BeginDate = EnsureWorkingDayByGoingBackPurchasedItem(recommendation.ItemCodeSBO, recommendation.BeginDate, mrpParameters);
      }
      else
      {

        // The working-day date is computed only to compare with the original due date. If they
        // differ, the due time becomes 23:59, and the begin date and time follow from the due date
        // and span.
        DateTime before = recommendation.DueDateSBO;
        DateTime after = before;
        if (mrpParameters.UseHolidays && item.LeadTimeType == BxPPSDataSet.VVLeadTimeType.Manual)
          after = EnsureWorkingDayByGoingBackPurchasedItem(recommendation.ItemCodeSBO, recommendation.DueDateSBO, mrpParameters); 
        if (before != after)
          recommendation.DueTime = new BxLibCore.BxTime(23, 59); 

        recommendation.BeginDate = recommendation.DueDateSBO.AddDays(-timeSpan.TotalDays); 

        recommendation.BeginTime = recommendation.DueTime;
        if (mrpParameters.UseHolidays && item.LeadTimeType == BxPPSDataSet.VVLeadTimeType.Manual)
          recommendation.BeginDate = EnsureWorkingDayByGoingBackPurchasedItem(recommendation.ItemCodeSBO, recommendation.BeginDate, mrpParameters); 
      }
    }



    /// <summary>
    /// Reserves a block of sequence numbers as large as the row count and assigns them in row
    /// order, replacing the temporary negative entries. Example: 3 rows and start 501 give 501,
    /// 502, 503.
    /// </summary>
    private void ChangeTempDocEntryToRealRecommendationSequence(BxPPSDataSet.OrderRecommendationDataTable recommendationTable)
    {
      int startDocEntry;
      int blockSize;
      App.BLLModulesManager.GetMasterDataBLLModule().GetNextSBOSequenceNumberBlockForOrderRecommendations(App.DBConnectionParams, recommendationTable.Rows.Count, out startDocEntry, out blockSize);
      foreach (BxPPSDataSet.OrderRecommendationRow recomRow in recommendationTable)
      {
        recomRow.DocEntrySBO = startDocEntry;
        startDocEntry++;
      }
    }



    /// <summary>
    /// The first pass indexes production order recommendations by their plan's doc entry and maps
    /// each row back to its plan. The second pass finds each recommendation's parent plans and
    /// writes one relation row per parent, filled according to the parent's resource type.
    /// </summary>
    protected void ChainRecommendations(BxPPSDataSet.OrderRecommendationDataTable recommendationTable, BxDictionary<SResPlan, BxPPSDataSet.OrderRecommendationRow> rplanToRecommendationRowDict, BxDictionary<SResPlan, List<SResPlan>> reverseDependencyDict, BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable recommRelations, bool isMTO)
    {
      
      BxDictionary<int, BxPPSDataSet.OrderRecommendationRow> prodOrderDocEntryToRow = new BxDictionary<int, BxPPSDataSet.OrderRecommendationRow>();
      BxDictionary<BxPPSDataSet.OrderRecommendationRow, SResPlan> prodOrderRecRowToRplan = new BxDictionary<BxPPSDataSet.OrderRecommendationRow, SResPlan>();
      foreach (SResPlan rplan in rplanToRecommendationRowDict.Keys)
      {
        BxPPSDataSet.OrderRecommendationRow orderRec = rplanToRecommendationRowDict[rplan];
        if (orderRec.OrderTypeSBO == BxPPSDataSet.VVMRPOrderType.ProductionOrder)
        {
          // These are the plan's own doc entries, which the parent lookup in MTO mode uses to find
          // a parent's recommendation.
          prodOrderDocEntryToRow.Add(rplan.DocEntry, orderRec);
          if (!prodOrderRecRowToRplan.ContainsKey(orderRec))
            prodOrderRecRowToRplan.Add(orderRec, rplan);
        }

      }

      int currDocRelRecID = 1;
      foreach (SResPlan rplan in rplanToRecommendationRowDict.Keys)
      {
        BxPPSDataSet.OrderRecommendationRow orderRec = rplanToRecommendationRowDict[rplan];

        List<SResPlan> parentRPlanList = null;
        if (reverseDependencyDict.ContainsKey(rplan))
        { 
          parentRPlanList = reverseDependencyDict[rplan];
        }
        else
        {
          
          // When the plan itself is not a key, any key with the same due date and time and the
          // same resource code and warehouse (ignoring case) is used. If several keys match, the
          // last one scanned wins.
          foreach (SResPlan keyRplan in reverseDependencyDict.Keys)
          {
            if (keyRplan.DueDateTime == rplan.DueDateTime
                && String.Compare(keyRplan.ResourceCode, rplan.ResourceCode, true, CultureInfo.InvariantCulture) == 0
                && String.Compare(keyRplan.Warehouse, rplan.Warehouse, true, CultureInfo.InvariantCulture) == 0)
            {
              parentRPlanList = reverseDependencyDict[keyRplan];
            }
          }
        }

        // Recommendations with no parent plans get no relation rows.
        if (parentRPlanList != null && parentRPlanList.Count > 0)
        {
          foreach (SResPlan parentRPlan in parentRPlanList) 
          {
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow newRelation = recommRelations.NewOrderRecomTopOrderLinesReferenceRow();

            // Code and Name share a counter that runs 1, 2, 3 … across all relations of this call.
            newRelation.Code = newRelation.Name = (currDocRelRecID++).ToString();
            newRelation.RecommendationDocEntry = orderRec.DocEntrySBO;
            newRelation.Quantity = parentRPlan.Quantity;

            // Only production order recommendations carry their plan's virtual doc entry.
            if (prodOrderRecRowToRplan.ContainsKey(orderRec))
              newRelation.MRPVirtualDocEntryTrans = prodOrderRecRowToRplan[orderRec].DocEntry;

            if (parentRPlan.MRPResourceType == BxPPSDataSet.VVMRPResourceType.SalesOrders)
            {
              newRelation.TopOrderType = BxPPSDataSet.VVOrderType.SalesOrder;
              newRelation.TopSalesOrderDocEntry = parentRPlan.DocEntry;
              newRelation.TopOrderDocNumber = parentRPlan.DocNumber;
              newRelation.TopOrderDocLine = parentRPlan.DocLine;
              newRelation.CustomerRefNo = this.App.BLLModulesManager.GetBLLModule().SalesOrderLineGetCustomerRefNo(this.App.DBConnectionParams, parentRPlan.DocEntry, parentRPlan.DocLine);
            }

            // For plan parents, MTOOrigin decides the top order. A sales order origin fills the
            // sales order fields, and any other origin fills the quotation fields.
            if (parentRPlan.MRPResourceType == BxPPSDataSet.VVMRPResourceType.Plans) 
            {
              newRelation.TopOrderType = parentRPlan.MTOOrigin;
              newRelation.TopOrderDocNumber = parentRPlan.DocNumber;
              newRelation.TopOrderDocLine = parentRPlan.DocLine;

              if (parentRPlan.MTOOrigin == BxPPSDataSet.VVOrderType.SalesOrder)
              {
                newRelation.TopSalesOrderDocEntry = parentRPlan.DocEntry;
                newRelation.CustomerRefNo = this.App.BLLModulesManager.GetBLLModule().SalesOrderLineGetCustomerRefNo(this.App.DBConnectionParams, parentRPlan.DocEntry, parentRPlan.DocLine);
              }
              else
              {
                newRelation.TopSalesQuotationDocEntry = parentRPlan.DocEntry;
                newRelation.CustomerRefNo = this.App.BLLModulesManager.GetBLLModule().SalesQuotationLineGetCustomerRefNo(this.App.DBConnectionParams, parentRPlan.DocEntry, parentRPlan.DocLine);
              }
            }

            if (parentRPlan.MRPResourceType == BxPPSDataSet.VVMRPResourceType.ProductionOrders)
            {
              // Parents with a maintenance order origin leave the top order fields unset, but the
              // parent fields below are still filled.
              if (parentRPlan.MTOOrigin != BxPPSDataSet.VVOrderType.MaintenanceOrder) 
              {
                newRelation.TopOrderType = BxPPSDataSet.VVOrderType.ProductionOrder;
                newRelation.TopProductionOrderDocEntry = parentRPlan.DocEntry;
                newRelation.TopOrderDocNumber = parentRPlan.DocNumber;
                newRelation.TopOrderDocLine = parentRPlan.DocLine;

                newRelation.CustomerRefNo = null;
              }

              // Outside MTO mode, the parent is always recorded as a production order doc entry
              // and number.
              if (!isMTO)
              {
                newRelation.ParentProdOrderDocEntry = parentRPlan.DocEntry;
                newRelation.ParentProdOrderDocNumber = parentRPlan.DocNumber;
              }
              else 
              {
                BxPPSDataSet.OrderRecommendationRow prevRowForOrder;
                // In MTO mode, when the parent's doc entry belongs to a recommendation row that is
                // still attached, the relation points to that recommendation's DocEntrySBO.
                if (prodOrderDocEntryToRow.TryGetValue(parentRPlan.DocEntry, out prevRowForOrder) && prevRowForOrder.RowState != DataRowState.Detached && prevRowForOrder.RowState != DataRowState.Deleted)
                {
                  newRelation.ParentProdOrderRecom = prodOrderDocEntryToRow[parentRPlan.DocEntry].DocEntrySBO; 
                }
                else
                {

                  // Otherwise, if the parent doc entry is negative and counts as a null int, this
                  // recommendation is removed and its remaining parents are skipped; relations
                  // already added for earlier parents stay. A removed row becomes detached, so
                  // children whose parent it was fall into this branch too, via the RowState check
                  // above.
                  if (parentRPlan.DocEntry < 0 && BxCoreUtility.IsNullInt(parentRPlan.DocEntry))
                  {
                    newRelation = null;
                    recommendationTable.Rows.Remove(orderRec);
                    break;
                  }
                  else
                  {

                    newRelation.ParentProdOrderDocEntry = parentRPlan.DocEntry;
                    newRelation.ParentProdOrderDocNumber = parentRPlan.DocNumber;
                  }
                }
              }
            }

            if (newRelation != null)
            {
              newRelation.IsGrouped = false;
              // The recommendation's MRP order type is converted to an order type through its
              // string name.
              newRelation.OrderType = BxPPSDataSet.VVOrderType.ToEnum(BxPPSDataSet.VVMRPOrderType.ToString(orderRec.OrderTypeSBO));
              newRelation.Status = BxPPSDataSet.VVOrderRecomSOLRefStatus.NotProcessed;
              
              recommRelations.AddOrderRecomTopOrderLinesReferenceRow(newRelation);
            }
          }

        }

      }
    }

  }
}
