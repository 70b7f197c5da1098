/*
 * Builds working copies of bills of materials (BoMs) for MRP and runs MRP for a scenario. BoM
 * roots, lines and operations come either from the in-memory myMRPDataSet or, when it is null,
 * from the database inside a read-only transaction. Phantom children are expanded recursively.
 * Per-operation resource requirement and supplier lists are cached by operation. Finished trees
 * are cached per item in myProductTreeCache. The RunMRPForScenarioProgressBar overloads all funnel
 * into one method, which runs MRP on a worker thread or on the calling thread and then shows the
 * results. The remaining helpers collect features and items from a production order and write
 * resource-plan dates back onto production order lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;


using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;

using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.BxPPSForms;
using ValmeTor.UISupport;
using ValmeTor.Admin;

using BxPPSLocalization;

using BxLibCore;
using BxLibCore.BxFoundation;

using BxPPSDALModules;

using BxDALInterfaces;

using BxPPSBLLModules;


namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        #region SNIPPET Overload of LoadBOMFromMRPDataSetWithOperationsInner including BOM preloading

        /// <summary>
        /// Returns a copy of the item's BoM root and lines, so later edits such as removing phantom
        /// rows or importing their lines never touch the source tree. The source is myMRPDataSet
        /// when it is set, otherwise the database. mainItemCode is only passed on to the recursive
        /// call and to LoadBOM_ImportPhantomLine. When includePhantom is false, Item and Phantom
        /// lines are copied as they are. The recursive call always passes true, so nested phantoms
        /// are expanded too.
        /// </summary>
        protected BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow LoadBOMFromMRPDataSetWithOperationsInner(string mainItemCode, string itemCode, bool includePhantom)
        {
            //Get BoM with operations and suppliers
            if (myMRPDataSet != null)
            {
                // This preload runs only while the dictionary is empty. Later calls add entries
                // one operation at a time at the cache-miss branch below, so once anything is
                // stored this loop is skipped. Example: rows with ProductTreeOperationID 7, 7 and
                // 9 give key 7 a two-row list and key 9 a one-row list.
                if (myProdTreeOperationResourceRequirementsByProductTreeOperation.Count <= 0)
                    foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow row in this.myMRPDataSet.ProductTreeOperationResurceRequirementDataTable)
                    {
                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList resReqs;
                        // Creates the list for an operation id the first time it is seen; later
                        // rows with the same id are appended to that same list.
                        if (!myProdTreeOperationResourceRequirementsByProductTreeOperation.TryGetValue(row.ProductTreeOperationID, out resReqs))
                        {
                            resReqs = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();
                            myProdTreeOperationResourceRequirementsByProductTreeOperation.Add(row.ProductTreeOperationID, resReqs);
                        }
                        resReqs.Add(row);
                    }

                // Same grouping as above, but for the supplier rows. It is also built only once,
                // while the dictionary is still empty.
                if (myProdTreeOperationSuppliersByProductTreeOperation.Count <= 0)
                    foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow row in this.myMRPDataSet.ProductTreeOperationSupplierDataTable)
                    {
                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList resReqs;
                        if (!myProdTreeOperationSuppliersByProductTreeOperation.TryGetValue(row.ProductTreeOperationID, out resReqs))
                        {
                            resReqs = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList();
                            myProdTreeOperationSuppliersByProductTreeOperation.Add(row.ProductTreeOperationID, resReqs);
                        }
                        resReqs.Add(row);
                    }
            }
            // The transaction is opened on both paths, but it is only read from when myMRPDataSet
            // is null: for the root, its lines and each operation. Both the DAL module and the
            // transaction are disposed when the block ends, including when an exception is thrown.
            using (var transactionalDAL = App.DALModulesManager.GetDALModule())
            using (var tx = App.BLLModulesManager.GetBLLModule().StartADONETReadOnlyTransaction(transactionalDAL, App.DBConnectionParams))
            {

                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow treeRoot;
                BxPPSDataSets.BxPPSDataSet.ProductTreesRow pt;

                if (myMRPDataSet == null)
                {
                    // Database path: the root and its lines are read separately, and the lines are
                    // attached to the root in a fresh list.
                    treeRoot = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeGetByProductCodeInsideTransaction(transactionalDAL, tx, itemCode);
                    var ptls = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreesLineQueryByProductCodeInTransaction(transactionalDAL, tx, itemCode);
                    treeRoot.ProductTrees_Lines = new List<ProductTrees_LinesObjectRow>();
                    foreach (var ptl_bx in ptls)
                    {
                        // The cast through object turns the conversion into a runtime type check;
                        // it throws InvalidCastException if the returned line is not a
                        // ProductTrees_LinesObjectRow.
                        var ptl = (ProductTrees_LinesObjectRow)(object)ptl_bx;
                        treeRoot.ProductTrees_Lines.Add(ptl);
                    }
                }
                else
                {
                    // Data-set path: an item missing from ProductTreesDictionary fails with a
                    // localized message; there is no fallback to the database here.
                    if (!myMRPDataSet.ProductTreesDictionary.ContainsKey(itemCode))
                        throw new Exception(L.BOMForItemNotFoundFormat(itemCode));

                    treeRoot = myMRPDataSet.ProductTreesDictionary[itemCode];
                }
                // Clone the root

                var treeClone = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow();
                // Copies the root by saving every property into a temporary DataRow from a new
                // table and loading it into a new object. The temporary row is then deleted. The
                // result has the same values but is not the cached instance.
                pt = BxPPSDataSet.Me.NewProductTreesDataTable().NewProductTreesRow();
                treeRoot.SaveToDataRowWithAllProperties(pt);
                treeClone.LoadFromDataRowWithAllProperties(pt);
                ((System.Data.DataRow)pt).Delete();
                pt = null;


                //Clone child rows
                treeClone.ProductTrees_Lines = new List<ProductTrees_LinesObjectRow>();
                // The loop walks the original treeRoot lines, not the clone's list. This is why
                // the phantom branch can remove a row from treeClone.ProductTrees_Lines without
                // changing the collection being enumerated.
                foreach (var childLine in treeRoot.ProductTrees_Lines)
                {
                    var childLineClone = new ProductTrees_LinesObjectRow();
                    var ptls = BxPPSDataSet.Me.NewProductTrees_LinesDataTable().NewProductTrees_LinesRow();
                    childLine.SaveToDataRowWithAllProperties(ptls);
                    childLineClone.LoadFromDataRowWithAllProperties(ptls);
                    ((System.Data.DataRow)ptls).Delete();
                    ptls = null;
                    treeClone.ProductTrees_Lines.Add(childLineClone);

                    // Only OperationStart, Item and Phantom rows get extra handling; every other
                    // row type stays in the clone as a plain copy.
                    switch (childLineClone.RowType)
                    {
                        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.OperationStart :

                            if (myMRPDataSet != null)
                            {

                                // The operation is copied through a DataRow in the same way as the
                                // root. Its ResourceRequirements and Suppliers lists, however, are
                                // assigned by reference from the shared dictionaries. Every clone
                                // of the same operation therefore shares one list instance, and
                                // changing such a list changes it for all of them.
                                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow prodTreeOper = myMRPDataSet.GetProductTreeOperationRowByProductTreesLine(childLineClone);
                                if (prodTreeOper == null)
                                    throw new Exception(L.OperationObjectIsNotInitializedForBoMLineFormat(treeRoot.TreeCodeSBO, childLineClone.BxID));
                                var prodTreeOper_clone = BxPPSDataSet.Me.ProductTreeOperation.NewProductTreeOperationRow();
                                prodTreeOper.SaveToDataRowWithAllProperties(prodTreeOper_clone);

                                childLineClone.Operation = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow();
                                childLineClone.Operation.LoadFromDataRowWithAllProperties(prodTreeOper_clone);

                                if (childLineClone.Operation == null)
                                    throw new Exception(L.OperationObjectIsNotInitializedForBoMLineFormat(treeRoot.TreeCodeSBO, childLineClone.BxID));

                                // On a miss, the requirements are queried from the data set and
                                // stored, so later trees that use the same operation reuse this
                                // list.
                                if (myProdTreeOperationResourceRequirementsByProductTreeOperation.ContainsKey(childLineClone.Operation.Code))
                                {
                                    childLineClone.Operation.ResourceRequirements = myProdTreeOperationResourceRequirementsByProductTreeOperation[childLineClone.Operation.Code];
                                }
                                else
                                {
                                    childLineClone.Operation.ResourceRequirements = myMRPDataSet.GetProductTreeOperationResourceRequirementsRowsByProductTreeOperation(childLineClone.Operation);
                                    myProdTreeOperationResourceRequirementsByProductTreeOperation.Add(childLineClone.Operation.Code, childLineClone.Operation.ResourceRequirements);
                                }

                                // Same cache-or-query pattern as for resource requirements,
                                // applied to the operation's suppliers.
                                if (myProdTreeOperationSuppliersByProductTreeOperation.ContainsKey(childLineClone.Operation.Code))
                                {
                                    childLineClone.Operation.Suppliers = myProdTreeOperationSuppliersByProductTreeOperation[childLineClone.Operation.Code];
                                }
                                else
                                {
                                    childLineClone.Operation.Suppliers = myMRPDataSet.GetProductTreeOperationSuppliersRowsByProductTreeOperation(childLineClone.Operation);
                                    myProdTreeOperationSuppliersByProductTreeOperation.Add(childLineClone.Operation.Code, childLineClone.Operation.Suppliers);
                                }
                            }
                            else
                            {
                                // Database path: the operation is loaded by the line's BxID inside
                                // the open transaction, and the two caches are not used.
                                childLineClone.Operation = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationGetByCodeInner(childLineClone.BxID, true, false, transactionalDAL, tx);
                            }
                            break;
                        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Item:
                        case BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Phantom:
                            // Phantom expansion happens only on request. An Item row whose item
                            // master is phantom and has a BoM is also expanded, because the check
                            // below looks at item.IsPhantomSBO, not only at the row type.
                            if (includePhantom)
                            {
                                ItemsObjectRow item = GetItemRow(childLineClone.ItemCodeSBO);

                                // be robust : tolerate also Phantom childs which are not BOMs
                                if (childLineClone.RowType == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Phantom && !item.IsPhantomSBO)
                                    throw new System.Exception("Item " + item.ItemCodeSBO + " is not Phantom in BoM " + treeRoot.TreeCodeSBO + " with BxID " + childLine.BxID + " however RowType is Phantom");

                                // A phantom item without a BoM stays as an ordinary line.
                                // Otherwise its BoM is loaded recursively first, so deeper
                                // phantoms are already resolved. The phantom row is then dropped
                                // from the clone, and each of its lines is handed to
                                // LoadBOM_ImportPhantomLine together with the removed row.
                                if (item.IsPhantomSBO && ItemHasBOM(childLineClone.ItemCodeSBO))
                                {
                                    //item has childs -> cut out the row and do the phantom-import
                                    BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow phantomBOM = LoadBOMFromMRPDataSetWithOperationsInner(mainItemCode, childLineClone.ItemCodeSBO, true);
                                    treeClone.ProductTrees_Lines.Remove(childLineClone);
                                    foreach (var phantomBOMLine in phantomBOM.ProductTrees_Lines)
                                    {
                                        LoadBOM_ImportPhantomLine(mainItemCode, treeClone, childLineClone, phantomBOM, phantomBOMLine);
                                    }
                                }
                            }
                            break;
                    }

                }
                // The caller receives the clone, never the cached or database root.
                return treeClone;
            }
        }


        /// <summary>
        /// Builds an in-memory production BoM with no lines for an item that has no BoM. The tree
        /// code is the item code, and IsVirtualTrans marks it as virtual. ToWarehouseSBO is the
        /// item's default warehouse, or an empty string when the item has none.
        /// </summary>
        public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow CreateVirtualBOMForProducedBOMLessItem(string itemCode) {
            var prodOrderItem = GetItemRow(itemCode);
            string defaultWarehouse = "";
            if (!BxCoreUtility.IsEmpty(prodOrderItem.DefaultWarehouseSBO))
                defaultWarehouse = prodOrderItem.DefaultWarehouseSBO;

            var virtualBom = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow();
            var resultPtlDOS = new List<ProductTrees_LinesObjectRow>();

            virtualBom.TreeCodeSBO = prodOrderItem.ItemCodeSBO;
            virtualBom.TreeTypeSBO = BxPPSDataSets.BxPPSDataSet.VVTreeTypesEnum.ProductionBOM;
            virtualBom.ToWarehouseSBO = defaultWarehouse;
            virtualBom.ProductTrees_Lines = resultPtlDOS;
            virtualBom.MilestoneType = BxPPSDataSets.BxPPSDataSet.VVMilestoneTypeEnum.None;
            virtualBom.IsVirtualTrans = true;

            return virtualBom;
        }

        /// <summary>
        /// Memoizes trees per item code in myProductTreeCache. Callers get the cached object
        /// itself, so changes they make stay in place for later calls. A cache miss builds a
        /// virtual empty BoM when the item has no BoM. Otherwise it loads the tree with phantoms
        /// expanded and retypes Start rows as Item before storing it.
        /// </summary>
        public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow GetBOMTreeWithExtendedData(string itemCode)
        {
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow fullBOM;

            if (!myProductTreeCache.TryGetValue(itemCode, out fullBOM))
            {
                if (!ItemHasBOM(itemCode))
                {
                    fullBOM = CreateVirtualBOMForProducedBOMLessItem(itemCode);
                }
                else
                {
                    fullBOM = LoadBOMFromMRPDataSet(itemCode, true);

                    foreach (var childLine in fullBOM.ProductTrees_Lines)
                        if (childLine.RowType == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Start)
                            childLine.RowType = BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Item;
                }

                // Stored only after a miss, so a key is never added twice on one thread.
                myProductTreeCache.Add(itemCode, fullBOM);
            }

            return fullBOM;
        }

        #endregion

        /// <summary>
        /// Creates a fresh statistics object for this App and progressLog flag, then always shows
        /// output on screen.
        /// </summary>
        public void RunMRPForScenarioProgressBar(ValmeTor appUI, string scenario, bool progressLog)
        {
            BxPPSMRPStatistics mrpStatistic = new BxPPSMRPStatistics(this.App, progressLog);
            RunMRPForScenarioProgressBar(appUI, scenario, mrpStatistic, true);
        }

        /// <summary>
        /// The overload chain fills in defaults one at a time: same-thread forcing false, grouping
        /// by due date true, no virtual orders, and showOnlyErrors, forceRelationsComputation and
        /// ignorePlannedProductionOrders all false.
        /// </summary>
        public void RunMRPForScenarioProgressBar(ValmeTor appUI, string scenario, BxPPSMRPStatistics mrpStatistic, 
            bool showOutputOnScreen = true )
        {
            RunMRPForScenarioProgressBar(appUI, scenario, mrpStatistic, 
                showOutputOnScreen, false);
        }

        public void RunMRPForScenarioProgressBar(ValmeTor appUI, string scenario, BxPPSMRPStatistics mrpStatistic, 
            bool showOutputOnScreen, bool forceInSameThread )
        {
            RunMRPForScenarioProgressBar(appUI, scenario, mrpStatistic, 
                showOutputOnScreen, forceInSameThread, true);
        }

        public void RunMRPForScenarioProgressBar(ValmeTor appUI, string scenario, BxPPSMRPStatistics mrpStatistic, 
            bool showOutputOnScreen, bool forceInSameThread, bool groupOrdersWithSameDueDate)
        {
            RunMRPForScenarioProgressBar(appUI, scenario, mrpStatistic, 
                showOutputOnScreen, forceInSameThread, groupOrdersWithSameDueDate, null);
        }

        public void RunMRPForScenarioProgressBar(ValmeTor appUI, string scenario, BxPPSMRPStatistics mrpStatistic,
          bool showOutputOnScreen, bool forceInSameThread, bool groupOrdersWithSameDueDate, ProductionOrdersObjectList virtualProductionOrders)
        {
            RunMRPForScenarioProgressBar(appUI, scenario, mrpStatistic,
                showOutputOnScreen, forceInSameThread, groupOrdersWithSameDueDate, 
                virtualProductionOrders, false, false, false);
        }

        /// <summary>
        /// Main entry point. The worker-thread path is taken only when the caller does not force
        /// the same thread and the configuration enables separate-thread MRP; otherwise MRP runs
        /// synchronously here.
        /// </summary>
        public void RunMRPForScenarioProgressBar(ValmeTor appUI, string scenario, BxPPSMRPStatistics mrpStatistic,
          bool showOutputOnScreen, bool forceInSameThread, bool groupOrdersWithSameDueDate, ProductionOrdersObjectList virtualProductionOrders,
            bool showOnlyErrors, bool forceRelationsComputation, bool ignorePlannedProductionOrders)
        {
            // Set before choosing a path, so both paths see the UI, which may be null.
            mrpStatistic.GUIForSpecialDebugging = appUI;
            if (!forceInSameThread && this.ServiceManager.ConfigService.RunMRPInSeparateThread)
            {
                // All options are copied onto the runner before the thread starts. In this path
                // this method does not call ShowResultsAfterMRPRun itself; showing output is up to
                // the runner's ShowOutputOnScreen and ShowOnlyErrors settings.
                MRPThreadRunner mrpThread = new MRPThreadRunner();
                mrpThread.Scenario = scenario;
                mrpThread.BSMRP = this;
                mrpThread.MRPStatistic = mrpStatistic;
                mrpThread.ShowOutputOnScreen = showOutputOnScreen;
                mrpThread.ShowOnlyErrors = showOnlyErrors;
                mrpThread.GroupOrdersWithSameDueDate = groupOrdersWithSameDueDate;
                mrpThread.VirtualProductionOrders = virtualProductionOrders;
                mrpThread.ForceRelationsComputation = forceRelationsComputation;
                mrpThread.IgnorePlannedProductionOrders = ignorePlannedProductionOrders;

                // Status callbacks and the UI reference are wired only when a UI exists, so a
                // headless run has no status display.
                if (appUI != null)
                {
                    mrpThread.AppUI = appUI;
                    mrpThread.StatusCallback =
                        new BxPPSBLLModule.BxPPSStatusDisplayDelegate(
                            (new MRPStatusDisplaySimple(appUI,
                            L.RunningMRPNoParam, L.RunningMRPFormat)).StatusDisplayParam);
                }

                Thread t = new Thread(mrpThread.Work);
                // The worker inherits the caller's UI culture, so localized messages produced
                // during the run use the same language.
                t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                t.Start();

                // Polls every 100 ms until the worker ends and refreshes the UI live time on each
                // tick. If the static RunMRPInDisconnectedThreadWithoutEventWait flag is set, the
                // method returns at once while MRP keeps running.
                while (!ValmeTor.RunMRPInDisconnectedThreadWithoutEventWait && t.IsAlive)
                {
                    Thread.Sleep(100);
                    if (appUI != null)
                        appUI.RefreshLastSBOLiveTime();
                }
            }
            else
            {
                try
                {
                    // Synchronous path: exceptions from RunMRPForScenario propagate to the caller,
                    // so results are shown only after a normal return.
                    this.RunMRPForScenario(scenario, (new MRPStatusDisplaySimple(appUI,
                            L.RunningMRPNoParam, L.RunningMRPFormat)).StatusDisplayParam, mrpStatistic, null,
                            groupOrdersWithSameDueDate, virtualProductionOrders,
                            forceRelationsComputation,
                            ignorePlannedProductionOrders);
                }
                finally
                {

                }

                // Result display needs a UI; with appUI null, the statistics object is only
                // filled.
                if (appUI != null)
                {
                    ShowResultsAfterMRPRun(appUI, mrpStatistic, showOutputOnScreen, showOnlyErrors);
                }
            }
        }

        /// <summary>
        /// Read-once value: the getter returns the stored reply and clears it, so a second read
        /// gets null until it is set again. The backing field is static and shared by all
        /// instances.
        /// </summary>
        public static MRPMessageBoardReplyMessageIfNeeded ReplyMessageIfNeeded
        {
            get
            {
                MRPMessageBoardReplyMessageIfNeeded returnValue = theReplyMessageIfNeeded;
                theReplyMessageIfNeeded = null;
                return returnValue;
            }
            set
            {
                theReplyMessageIfNeeded = value;
            }
        }

        /// <summary>
        /// Shorthand for the full display with showOnlyErrors false.
        /// </summary>
        private void ShowResultsAfterMRPRun(ValmeTor appUI, BxPPSMRPStatistics mrpStatistic, bool showOutputOnScreen)
        {
            ShowResultsAfterMRPRun(appUI, mrpStatistic, showOutputOnScreen, false);
        }

        /// <summary>
        /// In errors-only mode, no dataset is generated and a form opens only if the error log has
        /// entries. Otherwise the dataset is always generated, even when nothing is shown on
        /// screen, in which case it stays on mrpStatistic.
        /// </summary>
        private void ShowResultsAfterMRPRun(ValmeTor appUI, BxPPSMRPStatistics mrpStatistic, bool showOutputOnScreen, bool showOnlyErrors)
        {

            if (showOnlyErrors)
            {
                // Don't show debug
                if (mrpStatistic.ErrorLog.Count > 0)
                    appUI.ServiceManager.UIFactory.NewFrm_MRPErrorList(mrpStatistic.ErrorLog, mrpStatistic.GetAllLogEntries(), mrpStatistic.GetMissingCapacity());
            }
            else
            {
                #region SNIPPET Generate Dataset and show Results

                // The debug dialog is optional and driven by configuration. The thread sleeps for
                // SEQBLOCKSIZE before asking the dialog to repaint.
                if (appUI.ServiceManager.ConfigService.MRP_ShowVisualDebugDialog)
                {
                    var mrpdbg = appUI.ServiceManager.UIFactory.NewWinFrm_MRPDebug(mrpStatistic.SimulationResultsDataSet);

                    Thread.Sleep(SEQBLOCKSIZE);
                    mrpdbg.Update();
                }

                mrpStatistic.GenerateDataset(appUI.ServiceManager.ConfigService.BxCompanyLogo);

                if (showOutputOnScreen)
                {
                    if (mrpStatistic.ErrorLog.Count > 0)
                        appUI.ServiceManager.UIFactory.NewFrm_MRPErrorList(mrpStatistic.ErrorLog, mrpStatistic.GetAllLogEntries(), mrpStatistic.GetMissingCapacity());

                    // An empty resource-plan table yields an error text instead of the results
                    // form.
                    if (mrpStatistic.ResPlanDataTable.Count > 0)
                        appUI.ServiceManager.UIFactory.NewFrm_MRPResults(mrpStatistic);
                    else
                        appUI.ShowErrorText(L.NoOutputDataToDisplayAfterMRPRun);

                    // The detailed summary report is printed only in progress-log mode, and only
                    // in that mode is the generated dataset kept after display.
                    if (mrpStatistic.ProgressLog)
                        App.ServiceManager.ReportFactory.NewRpt_MRPSummaryDetailed(mrpStatistic).ShowDialogAndPrint();
                    else
                    {

                        // Without the report, the dataset's rows and tables are cleared and the
                        // reference is dropped once the forms have been opened.
                        if (mrpStatistic != null)
                        {
                            if (mrpStatistic.Dataset != null)
                            {
                                mrpStatistic.Dataset.Clear();
                                mrpStatistic.Dataset.Tables.Clear();
                                mrpStatistic.Dataset = null;
                            }
                        }
                    }
                }

                #endregion


            }

        }

      /// <summary>
      /// Adds the order's root item, every Item and EmptyPhantom child, and each feature of its
      /// operations' resource requirements into the caller's sorted lists. Duplicate keys are
      /// skipped. The lists are changed in place, so entries added before an exception remain.
      /// Phantom rows are expected to be resolved already.
      /// </summary>
      protected void CollectFeaturesAndFixResourcesFromProdOrder(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder,
           ref SortedList<string, string> features, ref SortedList<string, bool> itemlist)
        {
            // Add root item
            if (!itemlist.ContainsKey(prodOrder.ItemNoSBO))
                itemlist.Add(prodOrder.ItemNoSBO, true);

            // Sort and collect Features
            using (var transactionalDAL = BxPPS_DAL.BxPPS_DALModulesManager.Get(this.App.DBConnectionParams).GetDALModule())
            using (var tx = BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).GetBLLModule().StartADONETReadOnlyTransaction(transactionalDAL, this.App.DBConnectionParams))
            {
                try
                {
                    // First pass: collects the BxIDs of operation lines that have no operation
                    // object yet, so they can be loaded with one batch query.
                    List<string> unknownPops = new List<string>();
                    foreach (var prodOrderLine_bx in prodOrder.ProductionOrders_Lines)
                    {
                        if (prodOrderLine_bx.RowType == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.OperationStart)
                        {
                            if (prodOrderLine_bx.ProductionOrdersOperation == null && !BxCoreUtility.IsEmpty(prodOrderLine_bx.BxID))
                            {
                                unknownPops.Add(prodOrderLine_bx.BxID);
                            }
                        }
                    }
                    ProductionOrderOperationObjectList prodOrderOperList = 
                        this.App.BLLModulesManager.GetBLLModule().ProdOrderOperationsQueryByCodesInsideTransaction(transactionalDAL, tx, unknownPops, true, false);

                    foreach (var prodOrderLine_bx in prodOrder.ProductionOrders_Lines)
                    {
                        if (prodOrderLine_bx.RowType == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.OperationStart)
                        {
                            if (prodOrderLine_bx.ProductionOrdersOperation == null)
                            {
                                // Orders with AbsoluteEntrySBO of zero or less are treated as
                                // virtual and must already carry their operations. Other orders
                                // take the operation from the batch result by code.
                                if (prodOrder.AbsoluteEntrySBO <= 0)
                                    throw new Exception("Virtual prodOrders should have ProdOrderOperation property filled!");
                                else
                                    prodOrderLine_bx.ProductionOrdersOperation = prodOrderOperList.FindByCode(prodOrderLine_bx.BxID);
                            }

                            // Sort and collect Features
                            foreach (ProductionOrderOperationResourceRequirementsObjectRow @reqLine_bx in prodOrderLine_bx.ProductionOrdersOperation.ResourceRequirements)
                            {
                                //Features
                                if (!features.ContainsKey(@reqLine_bx.Feature))
                                {

                                    // The active-resource check runs only the first time a feature
                                    // is met. A mandatory requirement with a preferred work center
                                    // loads that resource and aborts if it is inactive. Later
                                    // requirements with the same feature are not checked.
                                    if (@reqLine_bx.IsMandatoryResource && @reqLine_bx.PreferredWorkCenter != null)
                                    {
                                        var r = this.App.BLLModulesManager.GetBLLModule().ResourceGetByCodeInner(tx, @reqLine_bx.PreferredWorkCenter, @reqLine_bx.ResourceType);
                                        if (!r.IsActive)
                                            throw new Exception(L.MandatoryResourceIsNotActiveForFeatureAndForOperationFormat(@reqLine_bx.PreferredWorkCenter, @reqLine_bx.Feature, @prodOrderLine_bx.ProductionOrdersOperation.OperationCode));
                                    }

                                    features.Add(@reqLine_bx.Feature, @reqLine_bx.Feature);
                                }
                            }
                        }
                        else if (prodOrderLine_bx.RowType == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Item ||
                            prodOrderLine_bx.RowType == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.EmptyPhantom)
                        {
                            // Add children
                            if (!itemlist.ContainsKey(prodOrderLine_bx.ItemNoSBO))
                                itemlist.Add(prodOrderLine_bx.ItemNoSBO, true);

                            // Note that Phantom are already resolved here!
                        }
                    }

                    // The read-only transaction is committed on success. On failure it is rolled
                    // back, and the exception is rethrown with the same message and the original
                    // as inner exception.
                    tx.Commit();
                }
                catch (Exception ex)
                {
                    tx.Rollback();
                    throw new Exception(ex.Message, ex);
                }
            }

        }


        /// <summary>
        /// Writes one resource-plan result onto a production order line. The due date and time
        /// always come from resplan first. Operation rows then also get their schedule copied and
        /// saved through the transaction. Other rows may have their due date replaced according to
        /// the allocation strategy.
        /// </summary>
        protected void FillProdOrderPositionFromResPlan(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow poPosition,
            SResPlan resplan, AllocationStrategyTypeEnum strategy, BxIADONETTransaction tx)
        {
            // Fill the PO-Position with the resplan result
            poPosition.DueDate = resplan.DueDate;
            poPosition.DueTime = resplan.DueTime;
            // Operation rows require the production-order-line result type, otherwise an exception
            // is thrown. Each date-time is split into separate date and time fields for begin,
            // end, earliest, preferred and latest. Earliest, preferred and latest end come from
            // the matching Due date-time.
            if (poPosition.RowType == BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.OperationStart)
            {

                if (!(resplan is SResPlanProductionOrderLine))
                    throw new Exception(L.ResplanIsWrongClassTypeNotSResPlanProdOrderOperation);

                SResPlanProductionOrderLine r = (SResPlanProductionOrderLine)resplan;
                var po = poPosition.ProductionOrdersOperation;
                po.BeginDate = r.BeginDateTime.SplitDateTimeIntoDatePart();
                po.BeginTime = r.BeginDateTime.SplitDateTimeIntoTimePart();
                po.EndDate = r.EndDateTime.SplitDateTimeIntoDatePart();
                po.EndTime = r.EndDateTime.SplitDateTimeIntoTimePart();

                po.EarliestBeginDate = r.EarliestBeginDateTime.SplitDateTimeIntoDatePart();
                po.EarliestBeginTime = r.EarliestBeginDateTime.SplitDateTimeIntoTimePart();
                po.EarliestEndDate = r.EarliestDueDateTime.SplitDateTimeIntoDatePart();
                po.EarliestEndTime = r.EarliestDueDateTime.SplitDateTimeIntoTimePart();

                po.PreferredBeginDate = r.PreferredBeginDateTime.SplitDateTimeIntoDatePart();
                po.PreferredBeginTime = r.PreferredBeginDateTime.SplitDateTimeIntoTimePart();
                po.PreferredEndDate = r.PreferredDueDateTime.SplitDateTimeIntoDatePart();
                po.PreferredEndTime = r.PreferredDueDateTime.SplitDateTimeIntoTimePart();

                po.LatestBeginDate = r.LatestBeginDateTime.SplitDateTimeIntoDatePart();
                po.LatestBeginTime = r.LatestBeginDateTime.SplitDateTimeIntoTimePart();
                po.LatestEndDate = r.LatestDueDateTime.SplitDateTimeIntoDatePart();
                po.LatestEndTime = r.LatestDueDateTime.SplitDateTimeIntoTimePart();

                // Only the operation is persisted here; the changed due date on poPosition itself
                // is only set on the object.
                App.BLLModulesManager.GetProdOrderBLLModule().ProductionOrderOperationUpdateOnlyOperInsideTransaction(po, tx);
            }
            else
            { 
                   // For non-operation rows, a production-order-line result overrides the due date
                   // according to the strategy. AllocateFromDueDate uses the latest due,
                   // AllocateFromEarliest the earliest due, and AllocateFromPreferred the
                   // preferred due. Any other strategy, or any other result type, keeps
                   // resplan.DueDate.
                   if (resplan is SResPlanProductionOrderLine)
                   {
                       SResPlanProductionOrderLine rpopl = resplan as SResPlanProductionOrderLine;
                       switch(strategy)
                       {
                           case AllocationStrategyTypeEnum.AllocateFromDueDate:
                            poPosition.DueDate = rpopl.LatestDueDateTime.SplitDateTimeIntoDatePart();
                            poPosition.DueTime = rpopl.LatestDueDateTime.SplitDateTimeIntoTimePart();
                               break;
                           case AllocationStrategyTypeEnum.AllocateFromEarliest:
                               poPosition.DueDate = rpopl.EarliestDueDateTime.SplitDateTimeIntoDatePart();
                               poPosition.DueTime = rpopl.EarliestDueDateTime.SplitDateTimeIntoTimePart();
                               break;
                           case AllocationStrategyTypeEnum.AllocateFromPreferred:
                              poPosition.DueDate = rpopl.PreferredDueDateTime.SplitDateTimeIntoDatePart();
                              poPosition.DueTime = rpopl.PreferredDueDateTime.SplitDateTimeIntoTimePart();
                              break;
                       }
                      
                   }
            }
        }

    }
}
