/*
 * Handles message-board requests that refresh, reallocate or repair production orders and bills of
 * materials, and it rebuilds the localization resource managers. Each handler reads
 * comma-separated lists from the message's key-value data and loops over the entries with a
 * progress bar. The bar starts on the first processed entry and is stopped in a finally block, so
 * it closes even if a service call throws. Two handlers can send a completion message back when
 * the request-answer parameter is true. SetupResourceManagers replaces the managers in the shared
 * set and can reapply user translation customizations, and ReloadLanguageFile chains it with
 * RemoveSRFFiles.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;
using System.Globalization;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BxPPSForms;
using BxPPSBOImplementations;
using BxPPSBLLModules;
using BxPPSDALModules;
using BxDALInterfaces;
using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor
{
	public partial  class ValmeTor : BxApplication 
	{
        /// <summary>
        /// Loads all requested orders, their items and their product trees in three batch queries,
        /// then runs UpdateSBOCreatedProdOrder once per order. Each order's ItemNoSBO must have
        /// both an item row and a product tree keyed by that code, otherwise the SortedList indexer
        /// throws KeyNotFoundException; the finally block still stops the progress bar.
        /// </summary>
        protected void OnMessageBoardInitializeProductionOrdersMessageReceived(BXSRFTools.BXBoardMessage message)
		{
            foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
			{
                if (keyValue.Key == MSGPARM_PRODORDERDOCENTRYLIST)
				{
                    // For example, "12,15,12" splits into three strings, and the duplicate check
                    // below reduces them to the entries 12 and 15.
                    String[] productionOrderDocEntryStrings = keyValue.Value.Split(',');
                    List<int> productionOrderDocEntries = new List<int>();
                    foreach (String productionOrderDocEntryString in productionOrderDocEntryStrings)
                    {
                        int i = BxCoreUtility.IntParse(productionOrderDocEntryString);
                        if (! productionOrderDocEntries.Contains(i))
                            productionOrderDocEntries.Add(i);
                    }
					try
					{
						bool progresBarStarted = false;
						int step = 1;

                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList allProductionOrderRows = this.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntries(DBConnectionParams, productionOrderDocEntries, true);

                        List<String> itemCodes = new List<string>();
                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow productionOrderRow in allProductionOrderRows)
                        {
                            String itemNo = productionOrderRow.ItemNoSBO;
                            if (!itemCodes.Contains(itemNo))
                                itemCodes.Add(itemNo);
                        }

                        // Only the first row for each item code is kept, and later rows with the
                        // same code are ignored.
                        SortedList<String, BxPPSDataSet.ItemsRow> itemRows = new SortedList<String, BxPPSDataSet.ItemsRow>(BxCoreUtility.SortedListComparer);

                        BxPPSDataSet.ItemsDataTable itemTable = this.BLLModulesManager.GetBLLModule().ItemsQueryByItemCodes(DBConnectionParams, itemCodes);
                        foreach (BxPPSDataSet.ItemsRow itemRow in itemTable)
                        {
                            if (!itemRows.ContainsKey(itemRow.ItemCodeSBO))
                                itemRows.Add(itemRow.ItemCodeSBO, itemRow);
                        }

                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectList allProductTreesRows = this.BLLModulesManager.GetBLLModule().ProductTreesGetByProductCodes(DBConnectionParams, itemCodes);
                        // Product trees are keyed by TreeCodeSBO but are looked up below by the
                        // order's ItemNoSBO, so this only works where the tree code equals the
                        // product's item code.
                        SortedList<String, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow> boMs = new SortedList<String, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow>(BxCoreUtility.SortedListComparer);

                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow boMRow in allProductTreesRows)
                        {
                            if (!boMs.ContainsKey(boMRow.TreeCodeSBO))
                                boMs.Add(boMRow.TreeCodeSBO, boMRow);
                        }

                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow productionOrderRow in allProductionOrderRows)
                        {
                            // Orders with a non-positive AbsoluteEntrySBO are skipped without
                            // advancing step, while the displayed total stays
                            // allProductionOrderRows.Count. With 5 rows and one skipped, the text
                            // therefore stops at step 4 of 5.
                            if (productionOrderRow.AbsoluteEntrySBO <= 0) continue;

                            // The bar is started lazily, so nothing is shown if no order
                            // qualifies. StopProgressBar in the finally block is still called in
                            // that case.
                            if (!progresBarStarted)
                            {
                                this.StartProgressBar(L.UpdatingCreatedProductionOrdersStepOfCountFormat(step, allProductionOrderRows.Count), allProductionOrderRows.Count);
                                progresBarStarted = true;
                            }
                            else
                            {
                                this.ProgressBarSetText(L.UpdatingCreatedProductionOrdersStepOfCountFormat(step, allProductionOrderRows.Count));
                            }

                            // Product tree lines are queried once per order rather than in a
                            // batch, so two orders for the same item run the same query twice.
                            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectList allProductTreesLinesRows = 
                                this.BLLModulesManager.GetBLLModule().ProductTreesLineQueryByProductCode
                                (DBConnectionParams, productionOrderRow.ItemNoSBO);
                            ServiceManager.OpenBxPPSBSMRP().UpdateSBOCreatedProdOrder(productionOrderRow,
                                itemRows[productionOrderRow.ItemNoSBO],
                                boMs[productionOrderRow.ItemNoSBO],
                                allProductTreesLinesRows,
                                null);
                            step++;
                        }
					}
					finally
					{
						this.StopProgressBar();
					}
				}
			}
		}

        /// <summary>
        /// Collects every parameter first and processes afterwards, so the request-answer flag
        /// applies wherever it appears among the keys. Unlike the initialize handler, duplicate
        /// entries are not removed here, so a repeated entry is allocated again.
        /// </summary>
        protected void OnMessageBoardReallocateProductionOrdersMessageReceived(BXSRFTools.BXBoardMessage message)
        {
            List<int> productionOrderDocEntries = new List<int>();
            bool requestAnswer = false;

            foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
            {
                if (keyValue.Key == MSGPARM_PRODORDERDOCENTRYLIST)
                {
                    String[] productionOrderDocEntryStrings = keyValue.Value.Split(',');
                    foreach (String productionOrderDocEntryString in productionOrderDocEntryStrings)
                    {
                        productionOrderDocEntries.Add(BxCoreUtility.IntParse(productionOrderDocEntryString));
                    }
                }
                else if (keyValue.Key == MSGPARM_REQUESTANSWER)
                {
                    requestAnswer = BxCoreUtility.BoolParse(keyValue.Value);
                }
            }

            try
            {
                bool progresBarStarted = false;
                int step = 1;

                foreach (int i in productionOrderDocEntries)
                {
                    // Non-positive entries are skipped without advancing step, but they still
                    // count in the total shown in the text.
                    if (i <= 0) continue;

                    if (!progresBarStarted)
                    {
                        this.StartProgressBar(L.ReallocatingProductionOrdersStepOfCountFormat(step, productionOrderDocEntries.Count), productionOrderDocEntries.Count);
                        progresBarStarted = true;
                    }
                    else
                    {
                        this.ProgressBarSetText(L.ReallocatingProductionOrdersStepOfCountFormat(step, productionOrderDocEntries.Count));
                    }

                    // A fresh statistics object is created for each order and passed by reference
                    // into the allocation call.
                    BxPPSMRPStatistics mrpStatistics = new BxPPSMRPStatistics(this.DIApplication, false);
                    ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(
                            i,
                            this,
                            false,
                            ref mrpStatistics);
                    step++;
                }
            }
            finally
            {
                this.StopProgressBar();
            }

            // The answer is sent only after the finally block. If an exception leaves the loop, no
            // completion message goes out.
            if (requestAnswer)
            {
                // Reuses the incoming message's Source and Destination in the same argument
                // positions.
                BXSRFTools.BXBoardMessage messageNew = new BXSRFTools.BXBoardMessage(
                    MSGCODE_REALLOCPRODORDERDONE, "Allocation done ", message.Source, message.Destination);
                this.MessageBoard.SendMessage(messageNew);
            }
        }

        /// <summary>
        /// Unlike the other order handlers, this one processes every entry as parsed, including
        /// duplicates and non-positive values. For each entry it runs the repair first and
        /// allocation second, with null statistics.
        /// </summary>
        protected void OnMessageBoardProdOrderRepair(BXSRFTools.BXBoardMessage message)
        {
            foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
            {
                if (keyValue.Key == MSGPARM_PRODORDERDOCENTRYLIST)
                {
                    String[] productionOrderDocEntryStrings = keyValue.Value.Split(',');
                    try
                    {
                        bool progresBarStarted = false;
                        int step = 1;

                        foreach (String productionOrderDocEntryString in productionOrderDocEntryStrings)
                        {
                            int i = BxCoreUtility.IntParse(productionOrderDocEntryString);
                            if (!progresBarStarted)
                            {
                                this.StartProgressBar(L.UpdatingCreatedProductionOrdersStepOfCountFormat(step, productionOrderDocEntryStrings.Length), productionOrderDocEntryStrings.Length);
                                progresBarStarted = true;
                            }
                            else
                            {
                                this.ProgressBarSetText(L.UpdatingCreatedProductionOrdersStepOfCountFormat(step, productionOrderDocEntryStrings.Length));
                            }

                            BxPPSMRPStatistics mrpStatistics = null;
                            bool eModified = false;
                            bool e2Modified = false;
                            // Both modified flags are discarded, so allocation runs whether or not
                            // the repair changed anything.
                            this.BLLModulesManager.GetProdOrderBLLModule().ProdOrderRepairIfBrokenByDocEntry(DBConnectionParams, i, "treeviewimg", ref eModified, ref e2Modified, ServiceManager.ConfigService.DefaultProdOrderAllocationStrategy);
                            ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(
                                    i,
                                    this,
                                    false,
                                    ref mrpStatistics);
                            // This handler advances the bar explicitly after each entry, which the
                            // reallocation handler does not do.
                            this.IncrementProgressBar();
                            step++;
                        }
                    }
                    finally
                    {
                        this.StopProgressBar();
                    }
                }
            }
        }

        /// <summary>
        /// Repairs the product tree of each listed product code one by one. If requested, it
        /// answers only after every data item has been handled.
        /// </summary>
        protected void OnMessageBoardBoMRepair(BXSRFTools.BXBoardMessage message)
        {
            bool requestAnswer = false;

            foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
            {
                if (keyValue.Key == MSGPARM_BOMPRODUCTCODELIST)
                {
                    String[] productCodes = keyValue.Value.Split(',');
                    try
                    {
                        bool progresBarStarted = false;
                        int step = 1;

                        foreach (String productCode in productCodes)
                        {
                            if (!progresBarStarted)
                            {
                                // The progress text includes the product code being repaired, in
                                // addition to the step and the total.
                                this.StartProgressBar(L.RepairingBillsOfMaterialsStepOfTotalFormat(productCode, step, productCodes.Length), productCodes.Length);
                                progresBarStarted = true;
                            }
                            else
                            {
                                this.ProgressBarSetText(L.RepairingBillsOfMaterialsStepOfTotalFormat(productCode, step, productCodes.Length));
                            }

                            bool modified = false;
                            // The modified flag is ignored, and every code counts as one progress
                            // step whether or not it changed.
                            BLLModulesManager.GetBLLModule().ProductTreeRepairIfBroken(DBConnectionParams, productCode, "treeviewimg", ref modified);

                            this.IncrementProgressBar();
                            step++;
                        }
                    }
                    finally
                    {
                        this.StopProgressBar();
                    }
                }
                else if (keyValue.Key == MSGPARM_REQUESTANSWER)
                {
                    requestAnswer = BxCoreUtility.BoolParse(keyValue.Value);
                }
            }

            if (requestAnswer)
            {
                BXSRFTools.BXBoardMessage message2 = new BXSRFTools.BXBoardMessage(
                    MSGCODE_BOMREPAIRDONE, "BoM Repair done", message.Source, message.Destination);
                this.MessageBoard.SendMessage(message2);
            }
        }

        /// <summary>
        /// Replaces the resource managers of D, L, R, TxLocalization.F and TxLocalization.T with
        /// new BxResourceManager instances that log through this application.
        /// </summary>
        public void SetupResourceManagers()
        {
            // Removal is done before the fields below are reassigned.
            BxResourceManagerSet.Me.Remove(D.ResourceManager);
            BxResourceManagerSet.Me.Remove(R.ResourceManager);
            BxResourceManagerSet.Me.Remove(TxLocalization.F.ResourceManager);
            BxResourceManagerSet.Me.Remove(TxLocalization.T.ResourceManager);

            // Each new manager gets its own log handler bound to this application instance.
            D._resourceManager = new BxResourceManager(typeof(D));
            ((BxResourceManager)D._resourceManager).LogTextHandler = new BxDefaultResourceManagerLogTextHandler(this);
            L._resourceManager = new BxResourceManager(typeof(L));
            ((BxResourceManager)L._resourceManager).LogTextHandler = new BxDefaultResourceManagerLogTextHandler(this);
            R._resourceManager = new BxResourceManager(typeof(R));
            ((BxResourceManager)R._resourceManager).LogTextHandler = new BxDefaultResourceManagerLogTextHandler(this);

            TxLocalization.F._resourceManager = new BxResourceManager(typeof(TxLocalization.F));
            TxLocalization.T._resourceManager = new BxResourceManager(typeof(TxLocalization.T));
            ((BxResourceManager)TxLocalization.F._resourceManager).LogTextHandler = new BxDefaultResourceManagerLogTextHandler(this);
            ((BxResourceManager)TxLocalization.T._resourceManager).LogTextHandler = new BxDefaultResourceManagerLogTextHandler(this);

            // Only D, F, T and R are registered in the shared set. L is recreated and customized
            // but is neither removed from the set nor added to it.
            BxResourceManagerSet.Me.Add(BxPPSLocalization.D.ResourceManager);
            BxResourceManagerSet.Me.Add(TxLocalization.F.ResourceManager);
            BxResourceManagerSet.Me.Add(TxLocalization.T.ResourceManager);
            BxResourceManagerSet.Me.Add(BxPPSLocalization.R.ResourceManager);

            // Customizations are applied only when myServiceManager is set. Otherwise the new
            // managers carry no user customizations until
            // LoadAllCustomizedTranslationCustomizations is called.
            if (myServiceManager != null)
                LoadAllCustomizedTranslationCustomizations();
        }

        /// <summary>
        /// Loads the customized translations for the current user's code and hands the same nested
        /// dictionary to all five managers. The managers must already be BxResourceManager
        /// instances, as SetupResourceManagers creates them, or the casts throw
        /// InvalidCastException.
        /// </summary>
        public override void LoadAllCustomizedTranslationCustomizations()
        {
            // The outer key is a string, then a CultureInfo, then a string-to-string map of
            // translations.
            BxDictionary<String, BxDictionary<CultureInfo, BxDictionary<String, String>>>
                customizations = TranslationCustomizationModule.LoadCustomizedTranslations(DIApplication.GetCurrentUserNew().UserCodeSBO, true);

            ((BxResourceManager)L._resourceManager).AddUserCustomization(customizations);
            ((BxResourceManager)D._resourceManager).AddUserCustomization(customizations);
            ((BxResourceManager)R._resourceManager).AddUserCustomization(customizations);
            ((BxResourceManager)TxLocalization.F._resourceManager).AddUserCustomization(customizations);
            ((BxResourceManager)TxLocalization.T._resourceManager).AddUserCustomization(customizations);
        }

        /// <summary>
        /// A public entry point that only forwards to RemoveSRFFiles.
        /// </summary>
        public void RemoveSRFFilesCore()
        {
            RemoveSRFFiles();
        }

        /// <summary>
        /// The order is to rebuild the resource managers, remove the SRF files, then report success
        /// with the current UI culture name, for example "de-DE".
        /// </summary>
        protected virtual void ReloadLanguageFile()
        {
            SetupResourceManagers();
            RemoveSRFFiles();
            ShowGreenText(TxLocalization.F.TranslationFilesReloadedFormat(Thread.CurrentThread.CurrentUICulture.Name));
        }

       
    }
}
