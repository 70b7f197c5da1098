/*
 * Shows a parameter dialog for the resource capacity chart and prepares that chart's input,
 * running MRP when needed. After the form loads, the scenario combo is filled with non-MTO
 * scenarios and the defaults are set from the multi-dimension allocation setting. Pressing OK
 * starts a worker thread and the UI thread waits for it to finish. The worker builds the chart
 * parameters from the chosen data source, running a simulation or MRP, or loading scenario data,
 * and stores them in myRCCParams and myMrpStats. On success the worker clicks the run-MRP
 * checkbox's label, and the after-action branch of ItemEvent_ItemPressed then opens either the MRP
 * error list or the capacity chart from that shared state.
 */
using System;
using System.Threading;
using BxLib;
using BxLibCore;
using BxPPSLocalization;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor.BxPPSForms
{
    public class Frm_WorkCenterTimeDiagramParameters : BxPPSForm
    {
        #region Constants

        /// <summary>
        /// Form type code passed to the base constructor when the form is created.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPPSWCTDP";

        /// <summary>
        /// Item UIDs of the run-MRP checkbox and the scenario combo; each is also given as the UID
        /// of its bound data source, which the Get/Set helpers below read and write.
        /// </summary>
        private const string UID_RUNMRPNOW = "BXPPSSmPl";
        private const string UID_MRPSCENARIO = "BXPPSMRPS";

        private const string UID_OptionGrp = "BXPPSOpt";
        private const string UID_DataSourceLabel = "BXPPSDSL";
        private const string UID_DisplayDefaults = "BXPPSDSS";

        /// <summary>
        /// Option button UIDs for the data source; ItemEvent_ItemPressed also compares clicked item
        /// UIDs with them to enable or disable the scenario fields.
        /// </summary>
        private const string ID_RELEASED = "BXPPSOR";
        private const string ID_PLANNED = "BXPPSOP";
        private const string ID_RECOMMENDED = "BXPPSOC";

        public const string UID_RESTYPE = "BxResTy";
        public const string UID_FEATURE = "BxFeat";
        public const string UID_RESOURCE = "BxWCFK";

        #endregion


        #region Fields

        private BxLabeledItem myMRPScenario;
        private BxLabeledItem myRunMRPCheckbox;

        private BxOptionButtonGroup myOptions;

        /// <summary>
        /// Chart parameters built by the last OK press and read when the checkbox label is clicked
        /// to open the result.
        /// </summary>
        private Frm_ResourceCapacityChart.RCCParameters myRCCParams = new Frm_ResourceCapacityChart.RCCParameters();
        /// <summary>
        /// MRP statistics from the last OK press; null for the Released option, and reset to null
        /// once the chart path is taken.
        /// </summary>
        private BxPPSMRPStatistics myMrpStats = null;

        /// <summary>
        /// Scenarios loaded in AfterLoadCompleted, searched by code in OnOKButtonPressed, and
        /// dropped before the form closes.
        /// </summary>
        private BxPPSDataSet.MRPScenarioDataTable myScenariosDataTable;
        
        #endregion

        #region Constructors

        /// <summary>
        /// The title depends on the configuration: it uses the resource wording when
        /// multi-dimension allocation is on and the work center wording when it is off.
        /// </summary>
        public Frm_WorkCenterTimeDiagramParameters(ValmeTor app)
            : base(app, FORM_TYPE_CODE, app.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation? 
				L.ResourceTimeDiagramParameters : L.WorkCenterTimeDiagramParameters, 420, 190, 2) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds three item boxes: the data source options, the scenario settings (combo and
        /// run-MRP checkbox), and the display defaults (resource type, feature and resource).
        /// </summary>
        public override void InitializeComponent()
        {
            BxItemBox mrpoptions = new BxItemBox(App, this, true, false, 0.6, new BxLayoutConditions(2, true, 5, false));

            BxLabel label = mrpoptions.AddLabel(L.DataSource, UID_DataSourceLabel);
            label.LabelItem.TextStyle = (int)SAPbouiCOM.BoTextStyle.ts_UNDERLINE;

            myOptions = new BxOptionButtonGroup(App, mrpoptions, 1, UID_OptionGrp);

            myOptions.Add(ID_RELEASED, L.Released);
            myOptions.Add(ID_PLANNED, L.ReleasedAndPlanned);
            myOptions.Add(ID_RECOMMENDED, L.MRPRecommendations);


            BxItemBox scenariosbox = new BxItemBox(App, this, true, false, 0.6, new BxLayoutConditions(2, true, 5, false));
            
            myMRPScenario = scenariosbox.AddLabeledComboBox(L.MRPScenario, UID_MRPSCENARIO, 0,
                                                               BxLinkedObject.None,
                                                               UID_MRPSCENARIO);
            myMRPScenario.DataEntryItem.DisplayDesc = false;
			

            myRunMRPCheckbox = scenariosbox.AddLabeledCheckbox(L.RunMRPNow, UID_RUNMRPNOW, UID_RUNMRPNOW);


            // Display defaults
            BxItemBox resourcebox = new BxItemBox(App, this, true, false, 0.6, new BxLayoutConditions(2, true, 5, false));

            BxLabel displayDefaults = resourcebox.AddLabel(L.DisplayDefaults, UID_DisplayDefaults);
            displayDefaults.LabelItem.TextStyle = (int)SAPbouiCOM.BoTextStyle.ts_UNDERLINE;

            myResourceType = resourcebox.AddLabeledComboBox(L.ResourceType, UID_RESTYPE, 0, BxPPSDataSet.VVOperationResourceType.Me);
            myResourceFeature = AddResourceFeatureFKFieldSet(resourcebox, myResourceType, UID_FEATURE, L.Feature, true, false);
            myResource = AddResourceFKFieldSet(resourcebox, myResourceType, UID_RESOURCE, App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation? L.Resource : L.WorkCenter, true, false);

            AddOKButton();
            AddCancelButton();
        }

        /// <summary>
        /// The scenario combo and run-MRP checkbox are enabled only while the MRP Recommendations
        /// option is chosen.
        /// </summary>
        protected void SetMRPRecommendationFieldsEnabled(bool isEnabled)
        {
            this.myMRPScenario.Enable = isEnabled;
            this.myRunMRPCheckbox.Enable = isEnabled;
        }
        
        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormClose(eventData, bubbleEvent);
            // The scenario table is released in the before-action phase, after base close handling
            // has run.
            if (eventData.BeforeAction)
                this.myScenariosDataTable = null;
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            // Only scenarios whose IsMTO column equals the boolean N value are loaded; each one
            // becomes a combo entry with its code as the value and its description as the text.
            myScenariosDataTable = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().
                MRPScenarioQuery(App.DBConnectionParams, BxCoreUtility.DBColumnName(BxPPSDataSet.Me.MRPScenario.IsMTOColumn) +
                                 " = " + BxCoreUtility.ToSQLString(BxPPSDataSet.VVBoolean.N));

            foreach (BxPPSDataSet.MRPScenarioRow row in myScenariosDataTable)
                myMRPScenario.ComboBox.ValidValues.Add(row.MRPScenarioCodeSBO, row.DescriptionSBO);

            // Released is the default option, so the scenario fields start disabled to match it.
            myOptions.Selected = ID_RELEASED;
            SetMRPRecommendationFieldsEnabled(false);

            // The default resource type is WorkCenter when multi-dimension allocation is off and
            // Universal when it is on.
            if (!App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
                myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
            else
                myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.Universal);

            // When multi-dimension allocation is on, the type is Universal and the resource and
            // feature fields start disabled, as ItemEvent_ComboSelect does for Universal.
            SetResourceAndFeatureFieldsEnabled(!App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);

            SetResourceTypeVisible(App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);
        }

        protected bool GetRunMRPChecked()
        {
            // Reads the checkbox's bound data source instead of the UI item.
            return GetUDSBoolValue(myRunMRPCheckbox);
        }

        protected string GetMRPScenarioSelectedValue()
        {
            return GetUDSStringValue(UID_MRPSCENARIO);
        }

        protected void SetMRPScenarioSelectedValue(string val)
        {
            SetUDSStringValue(UID_MRPSCENARIO, val);
        }
        
        /// <summary>
        /// Runs the OK button handling on a separate thread, since running MRP takes time.
        /// Afterwards the label of the run MRP checkbox is clicked, so that the result form
        /// is opened from the UI event handling.
        /// </summary>
        /// <param name="bubbleEvent">The bubble event of the OK button press.</param>
        public void Work(object bubbleEvent)
        {
            try
            { 
                // OnOKButtonPressed may set Value to false; the label click happens only if Value
                // is still true after it returns.
                OnOKButtonPressed((BxBubbleEvent)bubbleEvent);
                // The following will synchronize the UI, so it will start to update; which will query the database's updated contents
                if (((BxBubbleEvent)bubbleEvent).Value)
                    myRunMRPCheckbox.LabelItem.Click();
            }
            catch (Exception e)
            {
                ((BxBubbleEvent)bubbleEvent).Value = false;
                // The error is reported through the application, and any exception from that
                // reporting is swallowed; the thread is then aborted.
                if (App != null)
                {
                    try
                    {
                        App.HandleException(e);
                    }
                    catch (Exception) { }
                }
                if (Thread.CurrentThread.IsAlive)
                    Thread.CurrentThread.Abort();
            }
        }

        protected void OnOKButtonPressed(BxBubbleEvent bubbleEvent)
        {
            // Nothing is computed when the event was already cancelled.
            if (bubbleEvent.Value)
            {
                Frm_ResourceCapacityChart.RCCParameters p = new Frm_ResourceCapacityChart.RCCParameters();
                p.DefaultFeature = myResourceFeature.ValueAsString;
                p.DefaultResource = myResource.ValueAsString;
                p.ResourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);

                // For Released, the simulation data set and the stats stay null, so the chart gets
                // no simulation data.
                p.SimulationDataSet = null;
                BxPPSMRPStatistics stats = null;

                switch (myOptions.Selected)
                {
                    case ID_RELEASED:
                        {
                            break;
                        }
                    case ID_PLANNED:
                        {
                            // Released and Planned runs an allocation simulation with a progress
                            // bar, collecting statistics, and then clears the MRP service's
                            // manufacturing operation cache.
                            p.SimulatePlannedProductionOrders = true;
                            stats = new BxPPSMRPStatistics(App.DIApplication, false);
                            BxPPSBSMRP mrpService = App.ServiceManager.OpenBxPPSBSMRP();

                            p.SimulationDataSet =
                                mrpService.RunMRPAllocationSimulationProgressBar(App, stats, null);

                            mrpService.ClearManufOperCache();

                            break;
                        }
                    case ID_RECOMMENDED:
                        {
                            // The selected code is matched against the loaded table by a linear
                            // search; an empty selection or an unknown code leaves curscenariorow
                            // null.
                            string mrpScenarioCode = GetMRPScenarioSelectedValue();
                            bool runmrp = GetRunMRPChecked();

                            p.MRPScenarioName = mrpScenarioCode;

                            BxPPSDataSet.MRPScenarioRow curscenariorow = null;

                            foreach (BxPPSDataSet.MRPScenarioRow r in myScenariosDataTable)
                                if (r.MRPScenarioCodeSBO == mrpScenarioCode)
                                {
                                    curscenariorow = r;
                                    break;
                                }

                            if (curscenariorow == null)
                            {
                                App.ShowErrorText(L.CannotLoadScenarioFormat(mrpScenarioCode));
                                bubbleEvent.Value = false;
                            }
                            else
                            {
                                // If the checkbox is set, MRP is run for the scenario before its
                                // data is loaded; otherwise only an empty statistics object is
                                // created.
                                if (runmrp)
                                {
                                    stats = new BxPPSMRPStatistics(App.DIApplication, false);
                                    App.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenarioProgressBar(App, curscenariorow.MRPScenarioCodeSBO, stats, false, true);
                                }
                                else
                                    stats = new BxPPSMRPStatistics(App.DIApplication, false);

                                try
                                {
                                    // Two-step progress bar with one step taken before loading;
                                    // the finally block stops it even if loading throws.
                                    App.StartProgressBar(L.LoadingData, 2);
                                    App.IncrementProgressBar();
                                    p.SimulationDataSet = App.ServiceManager.OpenBxPPSBSMRP().LoadMRPScenarioSimulationData(curscenariorow.MRPScenarioCodeSBO);
                                }
                                finally
                                {
                                    App.StopProgressBar();
                                }

                                // A null result means the scenario data could not be loaded, so
                                // the error is shown and the OK press is cancelled.
                                if (p.SimulationDataSet == null)
                                {
                                    App.ShowErrorText(L.CannotLoadScenarioFormat(mrpScenarioCode));
                                    bubbleEvent.Value = false;
                                }
                            }

                            break;
                        }
                    default:
                        // This exception is caught in Work, which sets Value to false and reports
                        // it.
                        throw new Exception("Unexpected option: " + myOptions.Selected);
                }

                // Both fields are assigned even when a case above set Value to false; in that case
                // Work skips the label click, so they are not used to open a result.
                myRCCParams = p;
                myMrpStats = stats;
            }
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // The worker thread gets the UI culture of the current thread, so that messages
            // shown from it use the same language as the rest of the user interface.
            if (eventData.BeforeAction)
            {             
                // Start followed by Join blocks the UI thread until the worker finishes, so Value
                // has its final state when it is checked at the end of this method.
                if (eventData.ItemUID == OKButtonID)
                {
                    Thread t = new Thread(new ParameterizedThreadStart(Work));
                    t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    try
                    {
                        t.Start(bubbleEvent);
                        t.Join();
                    }
                    catch (Exception e)
                    {
                        // If starting or joining fails, a worker that is still running is aborted
                        // and the error is rethrown wrapped with its message.
                        if (t.IsAlive)
                            t.Abort();
                        throw new Exception(e.Message, e);
                    }
                }
            }
            else
            {
                // After-action clicks on the option buttons enable the scenario fields only for
                // MRP Recommendations.
                if (eventData.ItemUID == ID_PLANNED ||
                    eventData.ItemUID == ID_RELEASED)
                    SetMRPRecommendationFieldsEnabled(false);
                else if (eventData.ItemUID == ID_RECOMMENDED)
                    SetMRPRecommendationFieldsEnabled(true);
                else if (eventData.ItemUID == myRunMRPCheckbox.LabelItem.UniqueID)
                {
                    Frm_ResourceCapacityChart q = new Frm_ResourceCapacityChart(App, myRCCParams);
                    BxPPSDataObjectSet.MissingCapacityReportObjectList missingCapacity = new BxPPSDataObjectSet.MissingCapacityReportObjectList();
                    BxPPSDataSet.MRPErrorLogDataTable resultingdata = BxPPSDataSet.Me.NewMRPErrorLogDataTable();

                    // The simulation data set is preferred over the stats. With Released and
                    // Planned both are set and the data set wins; with Released neither is set, so
                    // an empty list and an empty error log are used.
                    if (myRCCParams != null && myRCCParams.SimulationDataSet != null)
                    {
                        missingCapacity.LoadFromDataTable(myRCCParams.SimulationDataSet.MissingCapacityReport);
                        resultingdata = myRCCParams.SimulationDataSet.MRPErrorLog;
                    }
                    else if (myMrpStats != null)
                    {
                        missingCapacity = myMrpStats.GetMissingCapacity();
                        resultingdata = myMrpStats.ErrorLog;
                    }

                    // The error list opens only when stats exist and the error log has rows;
                    // otherwise the stats are cleared and the chart form is passed to
                    // DisableForServerForm. Example: Released leaves myMrpStats null, so the chart
                    // path is always taken.
                    if (myMrpStats != null && resultingdata.Count > 0)
                        App.ServiceManager.UIFactory.NewFrm_MRPErrorList(resultingdata, myMrpStats.GetAllLogEntries(), missingCapacity);
                    else
                    {
                        myMrpStats = null;
                        this.DisableForServerForm(q);
                    }
                }
            }
            // Base handling runs only if the press was not cancelled, including a cancel set by
            // the worker thread.
            if (bubbleEvent.Value)
                base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }
    
        protected void SetResourceAndFeatureFieldsEnabled(bool enabled)
        {
            myResource.Enable = enabled;
            myResourceFeature.Enable = enabled;
        }

        /// <summary>
        /// Called with false when multi-dimension allocation is off; each field set then moves up
        /// one row into the space the type combo leaves.
        /// </summary>
        protected void SetResourceTypeVisible(bool visible)
        {
            // If not visible, move the focus away and hide it
            if (!visible)
                myResourceFeature.DataEntryItem.Click();
            myResourceType.Visible = visible;
            if (!visible)
            {
                // If not shown, move resource and features to where resource type was
                SAPbouiCOM.Item resourceLinkItem = myResource.DataEntryItem;
                SAPbouiCOM.Item resourceRightLinkItem = myResource.RightDataEntryItem;
                SAPbouiCOM.Item resourceChooseFromListButton = myResource.ChooseFromListButton;

                // The resource is moved first because it takes the feature's current Top; moving
                // the feature first would place both at the type combo's position.
                myResource.LabelItem.Top = myResourceFeature.Top; resourceChooseFromListButton.Top = 
                resourceRightLinkItem.Top = resourceLinkItem.Top = myResourceFeature.Top;

                // Each linked button sits 2 units below the top of its data entry item.
                myResource.LinkedButtonItem.Top = myResource.DataEntryItem.Top + 2; 
            
                SAPbouiCOM.Item featureLinkItem = myResourceFeature.DataEntryItem;
                SAPbouiCOM.Item featureRightLinkItem = myResourceFeature.RightDataEntryItem;
                SAPbouiCOM.Item featureChooseFromListButton = myResourceFeature.ChooseFromListButton;
            
                myResourceFeature.LabelItem.Top = myResourceType.Top; featureChooseFromListButton.Top = 
                featureRightLinkItem.Top = featureLinkItem.Top = myResourceType.Top;

                myResourceFeature.LinkedButtonItem.Top = myResourceFeature.DataEntryItem.Top + 2;
            }
        }

        /// <summary>
        /// Clears both the left and the right value of each field set.
        /// </summary>
        protected void EmptyResourceAndFeatureFields()
        {
            myResource.RightValueAsString = "";
            myResource.ValueAsString = "";
            myResourceFeature.RightValueAsString = "";
            myResourceFeature.ValueAsString = "";
        }

        public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ComboSelect(eventData, bubbleEvent);

            // Only the after-action phase of a resource type change is handled.
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_RESTYPE) // Resource type changed?
                {
                    BxPPSDataSet.VVOperationResourceTypeEnum rt = BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);

                    // Universal means no specific resource, so the fields are emptied and
                    // disabled; myPreviousResourceType is left unchanged.
                    if (rt == BxPPSDataSet.VVOperationResourceTypeEnum.Universal) // No resource?
                    {
                        EmptyResourceAndFeatureFields();
                        SetResourceAndFeatureFieldsEnabled(false);
                    }
                    else
                    {
                        // Values are kept when the same type is picked again. Example: WorkCenter
                        // to WorkCenter keeps the entries, while WorkCenter to another type clears
                        // them.
                        if (myPreviousResourceType != rt) // If the resource type changed, clear data.
                        {
                            EmptyResourceAndFeatureFields();
                            myPreviousResourceType = rt;
                        }
                        SetResourceAndFeatureFieldsEnabled(true);
                    }
                }
            }
        }

        /// <summary>
        /// Last non-Universal resource type chosen; it starts as Universal, so the first specific
        /// type chosen clears the fields.
        /// </summary>
        protected BxPPSDataSet.VVOperationResourceTypeEnum myPreviousResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.Universal;
        protected BxLabeledItem myResourceType;
        protected BxPPSResourceFKFieldSet myResource;
        protected BxPPSResourceFeatureFKFieldSet myResourceFeature;

        #endregion
    }
}
