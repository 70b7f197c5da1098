/*
 * Extends the standard MRP wizard form so MRP can run on this add-on's own engine, driven by a
 * "use" checkbox. InitializeComponent adds the checkboxes. ItemEvent_ItemPressed tracks the
 * checkbox value across panes in myBeforeSaveUseBXMRP, taking it from cached scenario rows or from
 * the UI. When the add-on engine is chosen, it cancels the standard Run and calls
 * StartAdvancedMRP, which offers to repair existing production orders before starting the MRP
 * service. After-action presses either write the flag back to the scenario through SaveUseBXMRP or
 * copy it back into the checkbox, and MenuEvent_Remove replaces scenario deletion when MTO is
 * enabled.
 */
using System;
using BxLib;
using System.Collections.Generic;
using SAPbouiCOM;
using BxLibCore;
using BxPPSLocalization;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSDataSets;
using BxPPSBLLModules;
using ValmeTor.UISupport;
using System.Data;
using ValmeTor.BxPPSForms.CustomizationForms;
using ValmeTor.BusinessServiceFramework.VirtualView;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_MRPWizard : BxPPSSBOForm
    {
        public const string FORM_TYPE_CODE = "65200";
        public const string UID_ShowLog = "BXPPSShLg";

        protected const string BUTTON_Run = "3";
        protected const string BUTTON_Back = "74";
        protected const string BUTTON_Next = "75";

        protected const string CHECKBOX_BxMRP = "U_BXPBXMRP";

        /// <summary>
        /// Scenario rows are keyed by scenario code and kept for the life of this form instance, so
        /// a code that has been looked up once is not queried again, even if its result was empty.
        /// </summary>
        protected BxDictionary<string, BxPPSDataSet.MRPScenarioDataTable> myScenarioCache = new BxDictionary<string,BxPPSDataSet.MRPScenarioDataTable>();
        /// <summary>
        /// Carries the use-engine flag from the before-action half of a press to the after-action
        /// half. It is also the value SaveUseBXMRP writes to the scenario.
        /// </summary>
        bool myBeforeSaveUseBXMRP;
        /// <summary>
        /// Set by InitializeComponent when the show-log checkbox already exists on the form; while
        /// it is true, the engine-selection and Run interception at the top of
        /// ItemEvent_ItemPressed is skipped.
        /// </summary>
        protected bool myOtherBXAddOnIsHandlingMRP = false;

        public SBOFrm_MRPWizard(BxApplication app, Form form)
            : base(app, form)
        {
        }

        /// <summary>
        /// Works in two phases: the before-action checks can cancel the press through bubbleEvent,
        /// and the after-action steps persist or restore the flag. The base handler is called in
        /// every case.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!myOtherBXAddOnIsHandlingMRP)
            {
                if (eventData.BeforeAction && eventData.ItemUID == BUTTON_Run)
                {
                    // Checked on Run at the configuration or confirm pane, and checked again in the second
                    // switch below, so an unsupported period setting with the add-on engine sets
                    // bubbleEvent to false before the engine can start.
                    bool periodSupported = true;
                    if (SBOForm.PaneLevel == 4 || SBOForm.PaneLevel == 6) //Config MRP or Confirm MRP
                    {
                        periodSupported = CheckMonthPeriod(bubbleEvent);
                    }

                    // On configuration panes an unsaved scenario shows the message and yields
                    // null, so the add-on run below is skipped but the standard Run is still
                    // cancelled.
                    string scenarioCode = GetScenarioCode(L.MRPOnlyWorksOnSavedScenariosSaveCurrentScenarioBeforeRunningMRP);
                    if (SBOForm.PaneLevel == 3 || SBOForm.PaneLevel == 2) //MTO scenarios
                    {
                        BxPPSDataSet.MRPScenarioDataTable myScenario = GetScenarioByCode(scenarioCode);
                        if (myScenario.Count > 0)
                        {
                            // A scenario row with its own flag value overrides the configured
                            // default; only an empty flag falls back to the configuration service.
                            myBeforeSaveUseBXMRP = myScenario[0].IsBXMRPEmpty() ? App.ServiceManager.ConfigService.UseBXMRP : myScenario[0].BXMRP;
                        }
                        else
                        {
                            myBeforeSaveUseBXMRP = App.ServiceManager.ConfigService.UseBXMRP;
                        }
                    }
                    if (SBOForm.PaneLevel == 6) //Confirm MRP
                    {
                        //make sure it's in sync with the UI
                        myBeforeSaveUseBXMRP = GetUDSBoolValue(BxPPSDataSet.Me.MRPScenario.BXMRPColumn.DBColumnName());
                    }

                    // Once the add-on engine is chosen, the standard Run is always cancelled, even
                    // when no scenario code is found or the period check failed; the flag is saved
                    // before StartAdvancedMRP so the run sees the stored value.
                    if (myBeforeSaveUseBXMRP)
                    {
                        if (!scenarioCode.IsEmpty() && periodSupported)
                        {
                            scenarioCode = SaveUseBXMRP();
                            StartAdvancedMRP();
                        }
                        bubbleEvent.Value = false;
                    }
                }
            }

            // This part runs whether or not another add-on handles MRP.
            if (eventData.BeforeAction)
            {
                switch (eventData.ItemUID)
                {
                    case BUTTON_Run:
                        CheckMonthPeriod(bubbleEvent);
                        break;
                    case BUTTON_Next:
                        string scenarioCode = GetScenarioCode("");
                        // Leaving the configuration pane with an unsupported period setting
                        // cancels the Next press.
                        if (SBOForm.PaneLevel == 4) //Config MRP
                        {
                            CheckMonthPeriod(bubbleEvent);
                        }
                        // Leaving the scenario list records the selected scenario's flag, so the
                        // after-action step can put it into the checkbox on the next pane.
                        if (SBOForm.PaneLevel == 3 || SBOForm.PaneLevel == 2) //MTO scenarios
                        {
                            BxPPSDataSet.MRPScenarioDataTable myScenario = GetScenarioByCode(scenarioCode);
                            if (myScenario.Count > 0)
                            {
                                myBeforeSaveUseBXMRP = myScenario[0].IsBXMRPEmpty() ? App.ServiceManager.ConfigService.UseBXMRP : myScenario[0].BXMRP;
                            }
                            else
                            {
                                myBeforeSaveUseBXMRP = App.ServiceManager.ConfigService.UseBXMRP;
                            }
                        }
                        break;
                    case BUTTON_Back:
                        if (SBOForm.PaneLevel == 6) //Confirm MRP
                        {
                            //make sure it's in sync with the UI
                            myBeforeSaveUseBXMRP = GetUDSBoolValue(BxPPSDataSet.Me.MRPScenario.BXMRPColumn.DBColumnName());
                        }
                        break;
                    // On a failed period check the click is cancelled and the bound value is also
                    // forced to false, so the checkbox cannot stay ticked.
                    case CHECKBOX_BxMRP:
                        if (!CheckMonthPeriod(bubbleEvent))
                        {
                            SetUDSBoolValue(BxPPSDataSet.Me.MRPScenario.BXMRPColumn.DBColumnName(), false);
                        }
                        break;
                }
            }
            else
            {
                // Refreshes the Next and Run buttons after any press on the scenario list pane,
                // including a row selection.
                if (SBOForm.PaneLevel == 3)
                    HandleMTOScenariosButtonState();

                // Run and item "77" persist the flag to the stored scenario, while Back and Next
                // copy the remembered flag into the checkbox of the pane being shown.
                if (eventData.ItemUID == BUTTON_Run)
                {
                    string scenarioCode = SaveUseBXMRP();
                }
                else if (eventData.ItemUID == "77")
                {
                    string scenarioCode = SaveUseBXMRP();
                }
                else if (eventData.ItemUID == BUTTON_Back || eventData.ItemUID == BUTTON_Next)
                {
                    //restore old setting
                    SetUDSBoolValue(BxPPSDataSet.Me.MRPScenario.BXMRPColumn.DBColumnName(), myBeforeSaveUseBXMRP);
                }

            }
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        /// <summary>
        /// An MTO scenario disables both Next and Run. A non-MTO scenario enables them again, and
        /// no selection or no matching row leaves them as they are.
        /// </summary>
        private void HandleMTOScenariosButtonState()
        {
            string scenarioCode = GetScenarioCode("");
            if (!scenarioCode.IsEmpty())
            {
                BxPPSDataSet.MRPScenarioDataTable myScenario = GetScenarioByCode(scenarioCode);
                if (myScenario.Count > 0)
                {
                    bool isMTO = myScenario[0].IsMTO;
                    FindItem(BUTTON_Next).Enabled = !isMTO;
                    FindItem(BUTTON_Run).Enabled = !isMTO;
                }
            }
        }

        private BxPPSDataSet.MRPScenarioDataTable GetScenarioByCode(string scenarioCode)
        {
            // A null code comes from a failed GetScenarioCode; an empty table lets callers fall
            // back to defaults without querying.
            if (scenarioCode == null)
                return new BxPPSDataSet.MRPScenarioDataTable();

            BxPPSDataSet.MRPScenarioDataTable ret;
            if (myScenarioCache.ContainsKey(scenarioCode))
                ret = myScenarioCache[scenarioCode];
            else
            {
                ret = App.BLLModulesManager.GetBLLModule().MRPScenarioQuery(
                    App.DBConnectionParams,
                    BxPPSDataSet.Me.MRPScenario.MRPScenarioCodeSBOColumn.ClauseEQ(scenarioCode));
                myScenarioCache.Add(scenarioCode, ret);
            }
            return ret;
        }

        /// <summary>
        /// Returns false, cancels the event and shows an error only when the engine checkbox reads
        /// "Y" and field "13" holds neither "D" nor "W". For example, "D" with "Y" passes, and any
        /// other value with "Y" fails. With the checkbox off, any period passes.
        /// </summary>
        private bool CheckMonthPeriod(BxBubbleEvent bubbleEvent)
        {
            string periodStatus = GetFieldValue("13");
            string useBxMrp = GetFieldValue(BxPPSDataSet.Me.MRPScenario.U_BXPBXMRPColumn.ColumnName);
            if (string.Compare(periodStatus, "D") != 0 && string.Compare(periodStatus, "W") != 0 && useBxMrp == "Y")
            {
                bubbleEvent.Value = false;
                App.ShowErrorText(L.MonthsParameterNotSupported);
                return false;
            }

            return true;
        }

        /// <summary>
        /// On pane 6 the flag is re-read from the checkbox first. The update is skipped when the
        /// code is null or has no stored scenario row, because GetScenarioByCode then returns an
        /// empty table.
        /// </summary>
        private string SaveUseBXMRP()
        {
            if (SBOForm.PaneLevel == 6)
            {
                //not all panes have this column I get the value from the UI
                myBeforeSaveUseBXMRP = GetUDSBoolValue(BxPPSDataSet.Me.MRPScenario.BXMRPColumn.DBColumnName());
            }
            
            string scenarioCode = GetScenarioCode("");
            BxPPSDataSet.MRPScenarioDataTable dt = GetScenarioByCode(scenarioCode);

            if (dt.Count > 0)
            {
                App.BLLModulesManager.GetBLLModule().MRPScenario_Update(
                    App.DBConnectionParams, 
                    scenarioCode,
                    myBeforeSaveUseBXMRP);
            }

            return scenarioCode;
        }

        protected bool IsMRPScenarioSaved()
        {
            //this check basically checks that the button "add new planning period" was not yet clicked
            return !SBOFormItems.Item("77").Enabled;
        }

        /// <summary>
        /// Pane 3 reads the code from the selected matrix row. Other panes read it from row 0 of
        /// the scenario data source, unless the scenario is unsaved and a message was passed.
        /// Passing "" skips the saved check and always reads the data source.
        /// </summary>
        protected virtual string GetScenarioCode(string messageToDisplayIfNotSaved)
        {
            string scenarioCode = null;
            // First check if I am in the MTO screen
            if (SBOForm.PaneLevel == 3)
            { 
                SAPbouiCOM.Matrix objecto;
                int selectedRow;
                objecto = (Matrix)SBOFormItems.Item("69").Specific;
                selectedRow = objecto.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                
                // GetNextSelectedRow returns a value below 1 when no row is selected, so the code
                // stays null.
                if (selectedRow >= 1)
                {
                    scenarioCode = ((EditText)objecto.GetCellSpecific("2", selectedRow)).Value;
                }
                else
                {
                    App.ShowErrorText(L.NoScenarioSelected);
                }
            }
            else
            {
                if (!IsMRPScenarioSaved() && !messageToDisplayIfNotSaved.IsEmpty())
                {
                    App.ShowErrorText(messageToDisplayIfNotSaved);
                }
                else
                {
                    scenarioCode = SBOFormDBDataSources.Item(BxPPSDataSet.Me.MRPScenario.DBTableName())
                        .GetValue(BxPPSDataSet.Me.MRPScenario.MRPScenarioCodeSBOColumn.DBColumnName(), 0).Trim();
                }
            }
            return scenarioCode;
        }

        /// <summary>
        /// The order matters: license check, then scenario code and the show-log checkbox value,
        /// then ClickCancelButton, then the production order check, then the MRP run with a
        /// progress bar.
        /// </summary>
        protected void StartAdvancedMRP()
        {
            if (!App.CheckBXPPSBasicLicenseAndShowIfErrorInStatus()) return;
            string scenarioCode = GetScenarioCode(L.MRPOnlyWorksOnSavedScenariosSaveCurrentScenarioBeforeRunningMRP);
            if (BxUIComponentBase.IsEmpty(scenarioCode))
            {
                App.ShowErrorText(L.NoScenarioSelectedCannotRunMRP);
                return;
            }
            // Read before ClickCancelButton, while the form item can still be read.
            bool showDetailedSummaryReport = (this.SBOFormItems.Item(UID_ShowLog).Specific as CheckBox).Checked;

            ClickCancelButton();

            //first get the absolute entries of all production orders
            BxPPSDataSet.ProductionOrdersDataTable prOs = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrdersNonBX(App.DBConnectionParams);
            // Keeps only released and planned orders from the non-add-on list. AcceptChanges then
            // removes the deleted rows, so Count reflects just those. For example, 10 orders with
            // 3 released and 2 planned leave 5, and 5 appears in the question.
            for (int i = 0; i < prOs.Count; i++)
            {
                var prO = prOs[i];
                if (prO.ProductionOrderStatusSBO != BxPPSDataSet.VVProductionOrderStatusEnum.C_Whorde_ReleasedVirtualView
                    && prO.ProductionOrderStatusSBO != BxPPSDataSet.VVProductionOrderStatusEnum.D_Whorde_PlannedVirtualView)
                {
                    prO.Delete();
                }
            }
            prOs.AcceptChanges();

            // The repair is optional: answering No skips it and MRP still runs on the same
            // scenario.
            if (prOs.Count > 0 &&
                App.MessageBox(L.ThereWereProductionOrdersWhichWereNotCreaFormat(prOs.Count), 
                               1, L.Yes, L.No) == 1)
            {
                RepairNonBXProdOrders(prOs);
            }
            // The table is emptied and dropped before the long MRP run.
            prOs.Clear();
            prOs = null;

            //now run the MRP
            IBxPPSBSMRP mrpBS = ServiceManager.OpenBxPPSBSMRP();
            mrpBS.RunMRPForScenarioProgressBar(this.App, scenarioCode, showDetailedSummaryReport);
        }

        /// <summary>
        /// Each released or planned row gets a tree and allocation repair followed by a new
        /// allocation. Rows of any other status are skipped without moving the progress bar.
        /// </summary>
        void RepairNonBXProdOrders(BxPPSDataSet.ProductionOrdersDataTable allPrOs)
        {
            App.StartProgressBar(L.RepairingAllProductionOrders, allPrOs.Count);
            int repairedTrees = 0;
            List<BxPPSDataSet.ProductionOrdersRow> prOsDoAllocationList = new List<BxPPSDataSet.ProductionOrdersRow>();
            // Starts at 1 so the status text reads "step 1 of N" for the first order; the total is
            // the row count, not the number repaired.
            int counter = 1;

            BxPPSBLLModule prOBLLModule = App.BLLModulesManager.GetProdOrderBLLModule();
            BxPPSMRPStatistics mrpStatistics;
            // Each order is repaired and then allocated. Any failure ends the whole loop with an
            // exception that names the order, after the progress bar is stopped.
            foreach (BxPPSDataSet.ProductionOrdersRow prO in allPrOs)
            {
                if (prO.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.C_Whorde_ReleasedVirtualView
                    || prO.ProductionOrderStatusSBO == BxPPSDataSet.VVProductionOrderStatusEnum.D_Whorde_PlannedVirtualView)
                {
                    App.ProgressBarSetText(L.RepairingAllProductionOrdersStepOfTotalFormat(counter, allPrOs.Count));
                    // Reset for each order so statistics from one allocation are not passed into
                    // the next.
                    mrpStatistics = null;
                    bool treeRepaired = false, resourceAllocationRepaired = false;
                    try
                    {
                        // The two ref flags report what was repaired for this order; only the tree
                        // flag is counted below.
                        prOBLLModule.ProdOrderRepairIfBrokenByDocEntry(
                            App.DBConnectionParams,
                            prO.AbsoluteEntrySBO,
                            "treeviewimg",
                            ref treeRepaired,
                            ref resourceAllocationRepaired,
                            this.App.ServiceManager.ConfigService.DefaultProdOrderAllocationStrategy);

                        // Allocation runs even when nothing needed repair.
                        ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(prO.AbsoluteEntrySBO, App, false, ref mrpStatistics);
                    }
                    catch (Exception exc)
                    {
                        App.StopProgressBar();
                        throw new Exception(
                            "Problem repairing ProdOrder " + prO.DocumentNumberSBO +
                            " (#" + prO.AbsoluteEntrySBO + ")" + Environment.NewLine + exc.ToString());
                    }

                    if (treeRepaired) repairedTrees++;
                    App.IncrementProgressBar();
                    counter++;
                }
            }
            App.StopProgressBar();
            // Reports trees repaired against all rows passed in, not against orders that failed or
            // were skipped.
            App.ShowGreenText(L.ProductionOrdersSuccessfullyRepairedFormat(repairedTrees, allPrOs.Count));
        }

        /// <summary>
        /// Places new checkboxes below the calculate button, 2 and 3 item heights down. The item
        /// height is the vertical gap between two existing items, chosen by SBO version (below
        /// SAP2007B uses "54"/"56", later versions the other pair). An existing show-log item means
        /// another add-on handles MRP, so it is not added again, but the use-engine checkbox is
        /// always added and bound to a one-character boolean user data source.
        /// base.InitializeComponent runs last, after the items exist.
        /// </summary>
        public override void InitializeComponent()
        {
            myOtherBXAddOnIsHandlingMRP = false;
            Item anotherBXAddOnItem = FindItem(UID_ShowLog);
            Item calculateButton = (App.DBConnectionParams.SBOVersion < BxSAPVersionEnum.SAP2007B) ? SBOFormItems.Item("54") : SBOFormItems.Item("1250000166");
            int pixelsPerItem = ((App.DBConnectionParams.SBOVersion < BxSAPVersionEnum.SAP2007B) ? SBOFormItems.Item("56").Top : SBOFormItems.Item("1250000167").Top) - calculateButton.Top;
            if (anotherBXAddOnItem != null)
            {
                myOtherBXAddOnIsHandlingMRP = true;
                App.DebugWriteLine("Another Add-On is handling MRP, skipping MRP form override");
            }
            else
            {
                //adding a show detailed summary report checkbox
                Item checkBoxItem = SBOFormItems.Add(UID_ShowLog, BoFormItemTypes.it_CHECK_BOX);
                checkBoxItem.FromPane = calculateButton.FromPane;
                checkBoxItem.ToPane = calculateButton.ToPane;
                checkBoxItem.Left = calculateButton.Left;
                checkBoxItem.Top = calculateButton.Top + 2 * pixelsPerItem;
                checkBoxItem.Width = 400;
                (checkBoxItem.Specific as CheckBox).Caption = L.ShowDetailedSummaryReport;
                UserDataSource uds = SBOFormUserDataSources.Add(checkBoxItem.UniqueID, BoDataType.dt_SHORT_TEXT, 20);
                (((CheckBox)checkBoxItem.Specific).DataBind).SetBound(true, null, uds.UID);
            }

            //add the USE BXMRP checkbox
            Item checkBoxItemUseBXMRP = SBOFormItems.Add(BxPPSDataSet.Me.MRPScenario.U_BXPBXMRPColumn.DBColumnName(), BoFormItemTypes.it_CHECK_BOX);
            checkBoxItemUseBXMRP.FromPane = calculateButton.FromPane;
            checkBoxItemUseBXMRP.ToPane = calculateButton.ToPane;
            checkBoxItemUseBXMRP.Left = calculateButton.Left;
            checkBoxItemUseBXMRP.Top = calculateButton.Top + 3 * pixelsPerItem;
            checkBoxItemUseBXMRP.Width = 400;
            (checkBoxItemUseBXMRP.Specific as CheckBox).Caption = L.UseBXMRP;
            CreateUserDataSourceIfDoesNotExist(checkBoxItemUseBXMRP.UniqueID, BxDataType.dt_BOOLEAN, 1);
            (((CheckBox)checkBoxItemUseBXMRP.Specific).DataBind).SetBound(true, null, checkBoxItemUseBXMRP.UniqueID);

            base.InitializeComponent();
        }

        /// <summary>
        /// With MTO enabled the standard remove is cancelled in both phases, and only the
        /// before-action phase asks for confirmation and deletes. Without MTO the base handler
        /// takes over.
        /// </summary>
        public override void MenuEvent_Remove(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (ModuleSettings.MTOEnabled)
            {
                if (eventData.BeforeAction)
                {
                    string scenarioCode = GetScenarioCode(L.PleaseSaveTheCurrentScenarioBeforeDeletingIt);
                    if (!scenarioCode.IsEmpty())
                    {
                        int ret = App.MessageBox(L.AreYouSureYouWantToDeleteTheSelectedScenario, 1, L.Yes, L.No);
                        if (ret == 1)
                        {
                            BxPPSDataSet.MRPScenarioRow dr = App.BusinessTransactions.MRPScenario_GetByScenarioCode(App.DBConnectionParams, scenarioCode);
                            string myParameter;
                            // On failure the out parameter holds the text shown to the user. On
                            // success, pressing Back then Next reloads the pane so the deleted
                            // scenario disappears.
                            if (!App.BusinessTransactions.MRPScenario_DeleteScenarioAndReferences(App.DBConnectionParams, dr.AbsoluteEntrySBO, out myParameter, true))
                            {
                                App.MessageBox(myParameter);
                            }
                            else
                            {
                                (FindItem(BUTTON_Back) as Item).Click();
                                (FindItem(BUTTON_Next) as Item).Click();
                            }
                        }
                    }
                }
                bubbleEvent.Value = false;
            }
            else
            {
                base.MenuEvent_Remove(eventData, bubbleEvent);
            }
        }
    }
}
