/*
 * Lets a user repair every production order between two chosen orders, each picked by series and
 * number, and then optionally re-run allocation on orders the repair changed. Pressing the repair
 * button reads both selections on the UI thread and hands them as an int array to
 * AutoRepairProductionOrders on a worker thread. That method loads the matching orders and runs
 * RepairProdOrdersForList twice: once over the loaded list, then again over the orders repaired in
 * the first pass. Both passes add to the same two lists of document entries, repaired and needing
 * update, which drive the result text and the allocation prompt.
 */
#region Using directives

using System;
using BxLib;
using SAPbouiCOM;

#endregion

namespace ValmeTor.BxPPSForms
{
	public class Frm_ProductionOrdersRepairParameters
		: global::ValmeTor.UISupport.BxPPSFormDA
	{
		/// <summary>
		/// Form type code handed to the base constructor when the form is created.
		/// </summary>
		public const string FORM_TYPE_CODE = "BXPPSPRORP";
		/// <summary>
		/// Narrows the base App to the ValmeTor application type; an App of any other type fails
		/// here with InvalidCastException.
		/// </summary>
		protected new global::ValmeTor.ValmeTor App
		{
			get { return (global::ValmeTor.ValmeTor)base.App; }
		}
		#region UID Constants
        /// <summary>
        /// Item unique IDs for the two order selectors; the button UID is matched against ItemUID
        /// in ItemEvent_ItemPressed.
        /// </summary>
        public const string UID_ProdOrderFrom = "BXPPrOFr";
		public const string UID_ProdOrderTo = "BXPPrOTo";

		// Buttons
		public const string UID_RepairButton = "BXPButRp";

		#endregion

		#region Attributes

		protected BxLabeledItem myPrefilledCheckBox;
        /// <summary>
        /// The From and To order selectors: the click handler reads ValueAsInt and SeriesComboBox
        /// from each, and SeriesForQuery… matches on their DataEntryItemUniqueID.
        /// </summary>
        protected global::ValmeTor.UISupport.BxPPSProdOrderFKFieldSet myProdOrderFromFKFieldSet;       
		protected global::ValmeTor.UISupport.BxPPSProdOrderFKFieldSet myProdOrderToFKFieldSet;
		
		#endregion

		#region Constructors

        public Frm_ProductionOrdersRepairParameters(BxApplication app)
            : base(app, BxLib.BxFormBorderStyle.bsd_Fixed, FORM_TYPE_CODE, BxPPSLocalization.L.ProductionOrdersRepairing, 400, 200, 2, null, null)
		{
		}
		#endregion

		#region XML BusinesAssistant DataEntry Items Handling
		/// <summary>
		/// Turns off automatic form management and allows only OK mode. It then places each order
		/// selector in its own item box, adds the repair and cancel buttons, and calls
		/// base.InitializeComponent last, after every item is added.
		/// </summary>
		public override void InitializeComponent()
		{
            SBOForm.AutoManaged = false;
            this.SupportedModes = (int)SAPbouiCOM.BoAutoFormMode.afm_Ok;
			
            BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
            myProdOrderFromFKFieldSet = AddProdOrderFKFieldSet(itemBox, UID_ProdOrderFrom, BxPPSLocalization.L.ProductionOrderFrom, true, false, false);

            itemBox = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
            myProdOrderToFKFieldSet = AddProdOrderFKFieldSet(itemBox, UID_ProdOrderTo, BxPPSLocalization.L.ProductionOrderTo, true, false, false);
			
            AddButton(BxPPSLocalization.L.Repair, UID_RepairButton);
			AddCancelButton();
			base.InitializeComponent();
		}


		protected override void AfterLoadCompleted()
		{
            base.AfterLoadCompleted();
            // Find mode is set only after the base load work has run.
            FormMode = BxLib.BxFormMode.fm_FIND_MODE;
		}
        
        public override void ItemEvent_ItemPressed(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
        {
            // Only the after-action pass is handled, so the repair starts once the press has
            // completed; base handling runs in both passes.
            if (!eventData.BeforeAction)//listen to the event after it took place
            {
                if (eventData.ItemUID == UID_RepairButton)
                {
                    // All four values are read here on the UI thread, before the worker starts, so
                    // the worker gets a fixed snapshot of the selection.
                    int SelectedSeriesCodeProdOrderFrom = myProdOrderFromFKFieldSet.ValueAsInt;
                    int SelectedSeriesCodeProdOrderTo = myProdOrderToFKFieldSet.ValueAsInt;
                    // The series combo's selected value is converted with ToInt.
                    int SelectedSeriesIDProdOrderFrom = BxLibCore.BxCoreUtility.ToInt(((IComboBox)myProdOrderFromFKFieldSet.SeriesComboBox).Selected.Value);
                    int SelectedSeriesIDProdOrderTo = BxLibCore.BxCoreUtility.ToInt(((IComboBox)myProdOrderToFKFieldSet.SeriesComboBox).Selected.Value);
                    System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(AutoRepairProductionOrders));
                    // Copies the UI culture so localized progress and message strings on the
                    // worker come out in the same language.
                    thread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                    // Array order is From value, From series, To value, To series;
                    // AutoRepairProductionOrders reads indexes 0 to 3 in that order.
                    thread.Start(new int[] {SelectedSeriesCodeProdOrderFrom, SelectedSeriesIDProdOrderFrom, SelectedSeriesCodeProdOrderTo, SelectedSeriesIDProdOrderTo});
                    
                }
            }
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }
        
        private int GetCurrentSeriesProductionOrderFrom()
        {
            return BxLibCore.BxCoreUtility.ToInt(((IComboBox)myProdOrderFromFKFieldSet.SeriesComboBox).Selected.Value);
        }
        
        private int GetCurrentSeriesProductionOrderTo()
        {
            return BxLibCore.BxCoreUtility.ToInt(((IComboBox)myProdOrderToFKFieldSet.SeriesComboBox).Selected.Value);
        }
        
        /// <summary>
        /// When a choose-from-list is opened for one of the two order edit texts, the query is
        /// limited to the series selected in that selector's own combo; any other edit text falls
        /// back to the base answer.
        /// </summary>
        public override int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID)
        {
            if (myProdOrderFromFKFieldSet.DataEntryItemUniqueID == editTextUID)
            {
                return GetCurrentSeriesProductionOrderFrom();
            }
            else if (myProdOrderToFKFieldSet.DataEntryItemUniqueID == editTextUID)
            {
                return GetCurrentSeriesProductionOrderTo();
            }
            return base.SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID); 
        }

        #endregion


        #region Tree Related logic

        /// <summary>
        /// Repairs a prod order selecting transaction scope.
        /// </summary>
        /// <param name="proToRepairList">List of pro orders to repair</param>
        /// <param name="repairedDocEntries">List repaired doc entries to return.</param>
        protected virtual void RepairProdOrdersForList(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList proToRepairList,  ref System.Collections.Generic.List<int> repairedDocEntries, ref System.Collections.Generic.List<int> docEntriesToUpdate)
        {
            // Rows whose status is Planned or Released are never repaired. The others are grouped
            // into batches, and each batch is processed in one DAL module and transaction scope.
            // Results go into the two ref lists, which already hold entries from earlier calls, so
            // the Contains checks keep each entry listed once across passes.
            App.DebugWriteLine("Repairing " + proToRepairList.Count + " pro orders...");
            BxPPSBLLModules.BxPPSBLLModule bllModule = App.BLLModulesManager.GetBLLModule();
            int currentProdOrder = 1;
        
            int batchProcessSize = 0;
        
            System.Collections.Generic.List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow> batchProcessRow = new System.Collections.Generic.List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow>();
            
            // Batch size limit; one batch can reach 101 rows, as traced below.
            const int maxRepairBatchSize = 100;
            int lastAbsoluteEntrySBO = 0;
            // Finds the AbsoluteEntrySBO of the last row that is neither Planned nor Released,
            // which marks the end of the final batch. If no such row exists, it stays 0 and
            // nothing is processed.
            foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrderRow in proToRepairList)
            {
                if (prodOrderRow.ProductionOrderStatusSBO != BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Planned
                  && prodOrderRow.ProductionOrderStatusSBO != BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                    lastAbsoluteEntrySBO = prodOrderRow.AbsoluteEntrySBO;
            }
            foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow updatableProdOrdersRow in proToRepairList)
            {
                
                if (updatableProdOrdersRow.ProductionOrderStatusSBO == BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Planned
                  || updatableProdOrdersRow.ProductionOrderStatusSBO == BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                {
                    continue;
                }


                // With more than one row, eligible rows are collected until 100 are held. The next
                // row then takes the else branch and joins them, giving a batch of 101. The last
                // eligible row also takes the else branch and closes the final batch. For 250
                // eligible rows this gives batches of 101, 101 and 48. With a single row, the
                // first test fails and the else branch catches that row as the last one.
                if (proToRepairList.Count > 1 &&( batchProcessSize < maxRepairBatchSize && lastAbsoluteEntrySBO != updatableProdOrdersRow.AbsoluteEntrySBO))
                {
            
                    batchProcessRow.Add(updatableProdOrdersRow);
                    batchProcessSize++;
                    
                    if (proToRepairList.Count > 1)
                        continue;

                }
                else if (batchProcessSize == maxRepairBatchSize || lastAbsoluteEntrySBO == updatableProdOrdersRow.AbsoluteEntrySBO)  
                    batchProcessRow.Add(updatableProdOrdersRow);

                // Each batch gets its own DAL module and is disposed by the using block, even when
                // the batch throws.
                using (BxPPSDALModules.BxPPSDALModule dalModule = BxPPS_DAL.BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
                {
                        /* Transaction Support */
                    BxDALInterfaces.BxIADONETTransaction transaction = bllModule.StartADONETTransaction(dalModule, App.DBConnectionParams);
                    transaction.AuditDisable();
                    try
                    {
                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow batchProdOrderToRepairRow in batchProcessRow)
                        {                        
                            // currentProdOrder keeps counting across batches, but the total shown
                            // is the full list count, skipped rows included.
                            App.ProgressBarSetText(BxPPSLocalization.L.RepairingProductionOrdersStepOfTotalFormat(currentProdOrder, proToRepairList.Count));

                            bool repaired = false;
                            bool modifiedItSelf = false;
                            try
                            {
                                // Repairs one row, reporting through the two flags whether it was
                                // repaired and whether it changed itself.
                                bllModule.ProdOrderRepairIfBrokenInner(batchProdOrderToRepairRow, "treeviewimg", ref repaired, ref modifiedItSelf, dalModule, transaction, App.ServiceManager.ConfigService.DefaultProdOrderAllocationStrategy);
                                // When the row reports it modified itself and the status test
                                // holds, its entry is queued once for the later allocation prompt.
                                if (modifiedItSelf && updatableProdOrdersRow.ProductionOrderStatusSBO != BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Planned && updatableProdOrdersRow.ProductionOrderStatusSBO != BxPPSDataSets.BxPPSDataSet.VVProductionOrderStatusEnum.Released)
                                {
                                    if (!docEntriesToUpdate.Contains(batchProdOrderToRepairRow.AbsoluteEntrySBO))
                                        docEntriesToUpdate.Add(batchProdOrderToRepairRow.AbsoluteEntrySBO);

                                }
                            }
                            catch (System.Exception e)
                            {
                                // Wraps the failure with the order's document number and entry so
                                // the message names the failing order; the outer catch then rolls
                                // back.
                                throw new System.Exception("Problem repairing ProdOrder " + batchProdOrderToRepairRow.DocumentNumberSBO + " (#" + batchProdOrderToRepairRow.AbsoluteEntrySBO + ")" + Environment.NewLine + e.ToString());
                            }

                            if (repaired)
                            {
                                if (!repairedDocEntries.Contains(batchProdOrderToRepairRow.AbsoluteEntrySBO))
                                    repairedDocEntries.Add(batchProdOrderToRepairRow.AbsoluteEntrySBO);
                                // Each repaired row is committed at once and a fresh transaction
                                // is opened with audit disabled. A later failure in the batch then
                                // rolls back only the work done since the last repair.
                                transaction.Commit();
                                transaction.Dispose();
                                transaction = bllModule.StartADONETTransaction(dalModule, App.DBConnectionParams);
                                transaction.AuditDisable();
                            }
                            this.App.IncrementProgressBar();
                            currentProdOrder += 1;
                        }
                        // Commits whatever unrepaired rows did since the last per-row commit.
                        transaction.Commit();
                        transaction.Dispose();
                    }
                    catch (System.Exception ex)
                    {
                        // Rolls back only the open transaction; rows already committed stay saved,
                        // and the exception ends the whole call.
                        transaction.Rollback();
                        transaction.Dispose();
                        throw new System.Exception("ProdOrder Repairing", ex);
                    }
                }
                
                // Starts an empty batch for the rows after this one.
                batchProcessRow = new System.Collections.Generic.List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow>();
                batchProcessSize = 0 ;
                
            }
        }

        /// <summary>
        /// The action to be taken on selecting the repair button
        /// </summary>
        protected virtual void AutoRepairProductionOrders(object param)
        {
            // Runs on the worker thread started by the repair button and expects the four-int
            // array built there.
            try
            {
                int[] prodOrderSelection = (int[])param;
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList proToRepairList;
                BxPPSBLLModules.BxPPSBLLModule bllModule = App.BLLModulesManager.GetBLLModule();
                
                int selectedSeriesCodeFrom = prodOrderSelection[0];
                int docNumFrom = prodOrderSelection[1];
                int selectedSeriesCodeTo = prodOrderSelection[2];
                int docNumTo = prodOrderSelection[3];

                // Loads the orders in the range defined by the two value and series pairs.
                proToRepairList = bllModule.ProdOrdersGetByDocNumAndSeries(App.DBConnectionParams, selectedSeriesCodeFrom, docNumFrom, selectedSeriesCodeTo, docNumTo);
                
                // Both the SBO and the add-on progress bars are sized to the loaded order count.
                App.StartSBOProgressBar(BxPPSLocalization.L.RepairingProductionOrders, proToRepairList.Count);
                App.StartProgressBar(BxPPSLocalization.L.RepairingProductionOrders, proToRepairList.Count);

                System.Collections.Generic.List<int> repairedDocEntries = new System.Collections.Generic.List<int>();
                System.Collections.Generic.List<int> docEntriesToUpdate = new System.Collections.Generic.List<int>();
                try
                {
                    // Events are turned off for both passes and the allocation step; the finally
                    // below turns them back on even if a pass throws.
                    App.EnableEvents = false;//We try to minimize applying BuisnessLogic at reading time and wait till its all updated off
                    
                    //First Pass
                    RepairProdOrdersForList(proToRepairList, ref repairedDocEntries, ref docEntriesToUpdate);
                    // Second pass: repaired orders are re-read by entry and repaired again. The
                    // same lists are passed in, so repeats are not added twice.
                    if (repairedDocEntries.Count > 0)
                    {
                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList repairedPOList = bllModule.ProdOrdersQueryByDocEntries(App.DBConnectionParams, repairedDocEntries);
                        RepairProdOrdersForList(repairedPOList, ref repairedDocEntries, ref docEntriesToUpdate);
                    }

                    App.StopProgressBar();
                
                    // Only orders that reported self-modification are offered for automatic
                    // update.
                    if (docEntriesToUpdate.Count > 0)
                    {
                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList productionOrdersToUpdate = bllModule.ProdOrdersQueryByDocEntries(App.DBConnectionParams, docEntriesToUpdate);
                        string docNums = "";
                        int currentProdOrder = 1;
                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow po in productionOrdersToUpdate)
                        {
                            // Builds a comma-separated list of document numbers, e.g. orders 12,
                            // 15 and 20 give "12, 15, 20".
                            if (currentProdOrder > 1) docNums += ", ";
                            docNums += po.DocumentNumberSBO;
                            currentProdOrder++;
                        }
                        // A result of 1 means the first button, labelled Yes, was chosen.
                        int choose = App.MessageBox(BxPPSLocalization.L.TheFollowingProductionOrdersNeedToBeUpdatedDoYouWantBxPPSToUpdateThemAutomaticallyFormat(docNums), 1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);
                        if (choose == 1)
                        {
                            App.StartProgressBar(BxPPSLocalization.L.UpdatingProductionOrders, productionOrdersToUpdate.Count);
                            currentProdOrder = 1;
                            foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow po in productionOrdersToUpdate)
                            {
                                App.ProgressBarSetText(BxPPSLocalization.L.UpdatingProductionOrdersStepOfTotalFormat(currentProdOrder, productionOrdersToUpdate.Count));
                                global::ValmeTor.BusinessServiceFramework.MRP.BxPPSMRPStatistics statistics = null;
                                // Re-runs allocation for each order in turn; the statistics output
                                // starts as null on every call.
                                App.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(po.AbsoluteEntrySBO, App, false, ref statistics);
                                App.IncrementProgressBar();
                                currentProdOrder++;
                            }
                            App.StopProgressBar();
                        }
                    }
                }
                finally
                {
                    App.EnableEvents = true;
                }
                int repaired = repairedDocEntries.Count;
                // Reports how many distinct entries were repaired out of the total loaded, e.g. 3
                // of 40.
                App.ShowGreenText(BxPPSLocalization.L.ProductionOrdersSuccessfullyRepairedFormat(repaired, proToRepairList.Count));
            }
            catch (Exception ex)
            {
                try
                {
                    // A thread abort is not reported, and a failure inside HandleException itself
                    // is swallowed so the worker ends quietly.
                    if (!(ex is System.Threading.ThreadAbortException))
                        App.HandleException(ex);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                // The SBO progress bar is stopped on every exit path, including failures.
                App.StopSBOProgressBar();
            }
        }
		#endregion
    }
}
