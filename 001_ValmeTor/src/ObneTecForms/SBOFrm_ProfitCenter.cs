/*
 * Wraps the profit center system form so that it can open on a given code and link to cost
 * amounts. A profit center code can be passed to the constructor, which hands it to PreInitialize.
 * After the form loads, that code drives an automatic search: find mode is set, the code is
 * entered and OK is clicked. When the MaCC module setting is on, a cost amounts entry is added to
 * the goto menu. Choosing that entry opens the cost amounts form for the displayed code, but only
 * while the form is in OK mode.
 */
namespace ValmeTor.ObneTecForms {
    using System;
    using System.Windows.Forms;
    using BxLib;
    using static BxPPSDataSets.BxPPSDataSet;
    using BxPPSBOImplementations;
    using BxLibCore;
    using ObneTecLocalization;
    using SAPbouiCOM;
    using global::ValmeTor.UISupport;

    /// <summary>
    /// SBO Template for the 'Profit Center' form (SBO Type ID #810)
    /// </summary>
    public class SBOFrm_ProfitCenter : BxPPSSBOForm
    {
        /// <summary>
        /// SBO Form Type ID of 'Profit Center'
        /// </summary>
        public const string FORM_TYPE_CODE = "810";

        protected const string UID_PRCCODE = "5";
        protected const string UID_PRCNAME = "6";

        public const string UID_CostAmounts = "BXPMCCPCCA";

        /// <summary>
        /// PrcCode to find when the form is loaded
        /// </summary>
        protected string myPrcCodeToFind;

        
        #region (De-)Initialization

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="app"></param>
        /// <param name="form"></param>
        /// <param name="prcCodeToFind">the PrcCode to find when the form is loaded</param>
        public SBOFrm_ProfitCenter(BxApplication app, SAPbouiCOM.Form form, string prcCodeToFind)
            : base(app, form, prcCodeToFind) { }

        /// <summary>
        /// Is called before the form reference is available
        /// </summary>
        /// <param name="instanceParam">InstanceParam is the instance param from the constructor</param>
        protected override void PreInitialize(object instanceParam)
        {
            // The constructor passes prcCodeToFind to the base as the instance parameter, and the
            // base hands it back here. It is stored before the base runs. A null or empty value
            // later makes FormEvent_FormLoad skip the automatic search.
            myPrcCodeToFind = (string)instanceParam;
            base.PreInitialize(instanceParam);
        }

        #endregion //(De-)Initialization


        #region Event handling

        public override void FormEvent_FormLoad(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormLoad(eventData, bubbleEvent);
            // The search runs only after the load has finished, and only when a code was supplied.
            if (!eventData.BeforeAction && !BxCoreUtility.IsEmpty(myPrcCodeToFind))
            {
                // Order matters here: find mode must be active before the code is typed into the
                // field, so that clicking OK runs a search and not an update.
                this.Select();
                this.FormMode = BxFormMode.Find;
                ((EditText)this.FindItem(UID_PRCCODE).Specific).Value = myPrcCodeToFind;
                this.ClickOKButton();
            }
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            // The goto entry is added both after the load completes and after extended data loads,
            // so it is present whichever way the form gets its data.
            AddGotoMenuIfMaCC();
        }

        protected override void LoadExtendedData(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.LoadExtendedData(eventData, bubbleEvent);
            AddGotoMenuIfMaCC();
        }

        protected void AddGotoMenuIfMaCC()
        {
            if (ValmeTor.ModuleSettings.MaCCEnabled)
                this.AddToGotoMenuOnSBOSystemForm(UID_CostAmounts, L.MaCCCostAmounts, null);
        }

        public override void MenuEventHandler(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEventHandler(eventData, bubbleEvent);
            // A false bubble value means the base handler cancelled the event, so the menu action
            // is not run.
            if (bubbleEvent.Value)
            {
                if (!eventData.BeforeAction) { switch (eventData.MenuUID) {
                    case UID_CostAmounts:
                        OnOpenCostAmountFormButtonPressed();
                        break;
                } }
            }
        }

        protected void OnOpenCostAmountFormButtonPressed()
        {
            string prcCode = ((EditText)FindItem(UID_PRCCODE).Specific).Value;
            // The code is read before this check but used only in OK mode, which means a saved
            // record is shown. In any other mode the user gets a message and nothing opens.
            if (!(SBOForm.Mode == BoFormMode.fm_OK_MODE)) {App.ShowBlueText(L.FormIsNotInOKMode); return;}
            // An empty code opens nothing.
            if (!BxCoreUtility.IsEmpty(prcCode))
            {
                this.App.ServiceManager.UIFactory.NewFrm_MaCCCostAmountsOfProfitCenter(prcCode);
            }
        }

        #endregion //Event handling
    }
}
