/*
 * Implements one wizard step where the operator picks a posting code for a production order
 * operation and hands it to the wizard. InitializeComponent builds one big push button per posting
 * code, captioned with that code's description. The button layout depends on a configuration flag.
 * OnLoadCompleted must run after the buttons exist: it clears the stored problem code, asks the
 * business module which codes are allowed, enables only those buttons and sets the default button.
 * A button press passes its code to Wizard.OnPostingCodeSelected, while the problem button opens a
 * reason list whose pick (OnCFLElementsPicked) fills myProblemCode before booking.
 */
using System;
using System.Collections.Generic;
using BxLib;
using SAPbobsCOM;
using SAPbouiCOM;
using BxLibCore;
using BxPPSDataSets;
using BxPPSBLLModules;
using BxPPSLocalization;
using BXSRF.BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Wizard page that turns posting-code buttons into calls on the container form's wizard,
    /// carrying the picked problem reason along.
    /// </summary>
    public class Fdr_PDCWizardPostingCodeSelection : Fdr_PDCWizardBase
    {
        /// <summary>
        /// Folder id passed to the base constructor, identifying this step inside the parent tab
        /// strip.
        /// </summary>
        public const string FOLDER_ID           = "BXFDRPCSEL";

        /// <summary>
        /// Form item UIDs of the buttons; each must be unique on the form and is matched again in
        /// OnItemPressed and OnLoadCompleted, so renaming one means changing all three places.
        /// </summary>
        public const string UID_BTSETUPSTART	= "BXSETS";
        public const string UID_BTSETUPPARTIAL	= "BXSETP";
        public const string UID_BTSETUPCOMPLETED	= "BXSETC";
        public const string UID_BTSETUPBREAK    = "BXSETB";
        public const string UID_BTSETUPRESUME   = "BXSETR";

        public const string UID_BTJOBSTART      = "BXJOBS";
        public const string UID_BTJOBPARTIAL    = "BXJOBP";
        public const string UID_BTJOBCOMPLETED  = "BXJOBC";
        public const string UID_BTJOBBREAK      = "BXJOBB";
        public const string UID_BTJOBRESUME     = "BXJOBR";

        public const string UID_BTTEARDOWNSTART     = "BXTDS";
        public const string UID_BTTEARDOWNPARTIAL   = "BXTDP";
        public const string UID_BTTEARDOWNCOMPLETED = "BXTDC";
        public const string UID_BTTEARDOWNBREAK     = "BXTDB";
        public const string UID_BTTEARDOWNRESUME    = "BXTDR";

        /// <summary>
        /// Unlike the other buttons, the problem button books nothing when pressed; it opens a
        /// selection list first, and the close button books Walk_Away.
        /// </summary>
        public const string UID_BTPROBLEM             = "BXPROB";
        public const string UID_BTCLOSE               = "BXCLOSE";

        /// <summary>
        /// Stays null until a problem reason has been picked; reset each time the step is loaded.
        /// </summary>
        protected string myProblemCode;

        #region Fdr_PDCWizardPostingCodeSelection - Properties
        /// <summary>
        /// Read-only view of the reason picked in the problem list, null until a pick happens after
        /// the latest load.
        /// </summary>
        public string ProblemCode { get { return myProblemCode; } }
        #endregion
        #region Fdr_PDCWizardPostingCodeSelection - Controls
        protected BxLabeledItem myOperationAndWorkCenterAndLastPostingCodeInfo = null;
        #endregion

        /// <summary>
        /// Only forwards to the base with the localized posting-code title and the folder id; the
        /// buttons themselves are created in InitializeComponent.
        /// </summary>
        public Fdr_PDCWizardPostingCodeSelection(BxApplication app, BxTabStrip parent) : base(app, parent, BxPPSLocalization.L.PostingCode, FOLDER_ID, 4) { }

        /// <summary>
        /// Base setup runs first, then both branches add the same 17 buttons (five each for setup,
        /// job and teardown, plus problem and close), differing only in grouping and order.
        /// Captions are looked up by converting the enum value with ToInt and passing it to
        /// DescriptionOf, so the label follows the data set's description rather than the UID.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            if (App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled)
            {
                // ciclo di produzione 800600
                BxItemBox box;
                BxPushButtonGroup pbg;

                box = new BxItemBox((BxApplication)App, this, new BxLayoutConditions(3, true, 5, false));
                pbg = new BxPushButtonGroup((BxApplication)App, box, 3, System.Windows.Forms.HorizontalAlignment.Left);
                pbg.AddBig(UID_BTSETUPSTART,               BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Start)));
                pbg.AddBig(UID_BTJOBSTART,                 BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start)));
                pbg.AddBig(UID_BTTEARDOWNSTART,            BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Start)));
                pbg.AddBig(UID_BTSETUPPARTIAL,             BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Partial)));
                pbg.AddBig(UID_BTJOBPARTIAL,               BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Partial)));
                pbg.AddBig(UID_BTTEARDOWNPARTIAL,          BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Partial)));
                pbg.AddBig(UID_BTSETUPBREAK,               BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Break)));
                pbg.AddBig(UID_BTJOBBREAK,                 BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Break)));
                pbg.AddBig(UID_BTTEARDOWNBREAK,            BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Break)));

                box = new BxItemBox((BxApplication)App, this, new BxLayoutConditions(4, true, 1, false));
                pbg = new BxPushButtonGroup((BxApplication)App, box, 4, System.Windows.Forms.HorizontalAlignment.Left);
                pbg.AddBig(UID_BTSETUPRESUME,               BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Resume)));
                pbg.AddBig(UID_BTJOBRESUME,                 BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Resume)));
                pbg.AddBig(UID_BTTEARDOWNRESUME,            BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Resume)));
                pbg.AddBig(UID_BTPROBLEM,                   BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Working_Problems)));
                pbg.AddBig(UID_BTSETUPCOMPLETED,            BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Complete)));
                pbg.AddBig(UID_BTJOBCOMPLETED,              BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete)));
                pbg.AddBig(UID_BTTEARDOWNCOMPLETED,         BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Complete)));
                pbg.AddBig(UID_BTCLOSE,                     BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Walk_Away)));
            }
            else
            {
                // ciclo di produzione standard
                BxItemBox box;
                BxPushButtonGroup pbg;

                box = new BxItemBox((BxApplication)App, this, new BxLayoutConditions(4, true, 5, false));
                pbg = new BxPushButtonGroup((BxApplication)App, box, 3, System.Windows.Forms.HorizontalAlignment.Left);
                pbg.AddBig(UID_BTSETUPSTART,               BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Start)));
                pbg.AddBig(UID_BTJOBSTART,                 BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start)));
                pbg.AddBig(UID_BTTEARDOWNSTART,            BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Start)));
                pbg.AddBig(UID_BTSETUPPARTIAL,             BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Partial)));
                pbg.AddBig(UID_BTJOBPARTIAL,               BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Partial)));
                pbg.AddBig(UID_BTTEARDOWNPARTIAL,          BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Partial)));
                pbg.AddBig(UID_BTSETUPBREAK,               BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Break)));
                pbg.AddBig(UID_BTJOBBREAK,                 BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Break)));
                pbg.AddBig(UID_BTTEARDOWNBREAK,            BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Break)));
                pbg.AddBig(UID_BTSETUPRESUME,              BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Resume)));
                pbg.AddBig(UID_BTJOBRESUME,                BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Resume)));
                pbg.AddBig(UID_BTTEARDOWNRESUME,           BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Resume)));
                pbg.AddBig(UID_BTSETUPCOMPLETED,           BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Complete)));
                pbg.AddBig(UID_BTJOBCOMPLETED,             BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete)));
                pbg.AddBig(UID_BTTEARDOWNCOMPLETED,        BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Complete)));
                pbg.AddBig(UID_BTPROBLEM,                  BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Working_Problems)));
                pbg.AddBig(UID_BTCLOSE,                    BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me.DescriptionOf(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Walk_Away)));
            }
        }
        #region OnLoadCompleted event
        /// <summary>
        /// Called to refresh the step: it decides which buttons are usable for the current
        /// operation and its last booking, so it must not run before InitializeComponent has
        /// created the items.
        /// </summary>
        public void OnLoadCompleted()
        {
            // Clearing here stops a reason picked during an earlier pass from being attached to a
            // new booking.
            myProblemCode = null;
            // The allowed set is decided by the business module from the operation's setup and
            // teardown times in seconds and the last booking row; this method only mirrors that
            // set onto the buttons.
            List<BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum> codes = App.BLLModulesManager.GetPDCBLLModule().PostingCodesGetAllowed(
                App.DBConnectionParams,
                ContainerForm.Wizard.ProductionOrderOperation.SetupTimeInSeconds,
                ContainerForm.Wizard.ProductionOrderOperation.TeardownTimeInSeconds,
                ContainerForm.Wizard.LastPDCBookingRow);

            // Each button is set explicitly to enabled or disabled because form items keep their
            // state from the previous load; a button left out here would keep whatever it had last
            // time.
            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Start))
                SBOFormItems.Item(UID_BTSETUPSTART).Enabled = false;
            else
                SBOFormItems.Item(UID_BTSETUPSTART).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start))
                SBOFormItems.Item(UID_BTJOBSTART).Enabled = false;
            else
                SBOFormItems.Item(UID_BTJOBSTART).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Start))
                SBOFormItems.Item(UID_BTTEARDOWNSTART).Enabled = false;
            else
                SBOFormItems.Item(UID_BTTEARDOWNSTART).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Partial))
                SBOFormItems.Item(UID_BTSETUPPARTIAL).Enabled = false;
            else
                SBOFormItems.Item(UID_BTSETUPPARTIAL).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Partial))
                SBOFormItems.Item(UID_BTJOBPARTIAL).Enabled = false;
            else
                SBOFormItems.Item(UID_BTJOBPARTIAL).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Partial))
                SBOFormItems.Item(UID_BTTEARDOWNPARTIAL).Enabled = false;
            else
                SBOFormItems.Item(UID_BTTEARDOWNPARTIAL).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Complete))
                SBOFormItems.Item(UID_BTSETUPCOMPLETED).Enabled = false;
            else
                SBOFormItems.Item(UID_BTSETUPCOMPLETED).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete))
                SBOFormItems.Item(UID_BTJOBCOMPLETED).Enabled = false;
            else
                SBOFormItems.Item(UID_BTJOBCOMPLETED).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Complete))
                SBOFormItems.Item(UID_BTTEARDOWNCOMPLETED).Enabled = false;
            else
                SBOFormItems.Item(UID_BTTEARDOWNCOMPLETED).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Break))
                SBOFormItems.Item(UID_BTSETUPBREAK).Enabled = false;
            else
                SBOFormItems.Item(UID_BTSETUPBREAK).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Break))
                SBOFormItems.Item(UID_BTJOBBREAK).Enabled = false;
            else
                SBOFormItems.Item(UID_BTJOBBREAK).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Break))
                SBOFormItems.Item(UID_BTTEARDOWNBREAK).Enabled = false;
            else
                SBOFormItems.Item(UID_BTTEARDOWNBREAK).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Resume))
                SBOFormItems.Item(UID_BTSETUPRESUME).Enabled = false;
            else
                SBOFormItems.Item(UID_BTSETUPRESUME).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Resume))
                SBOFormItems.Item(UID_BTJOBRESUME).Enabled = false;
            else
                SBOFormItems.Item(UID_BTJOBRESUME).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Resume))
                SBOFormItems.Item(UID_BTTEARDOWNRESUME).Enabled = false;
            else
                SBOFormItems.Item(UID_BTTEARDOWNRESUME).Enabled = true;

            // The problem button is gated like the others, so when Working_Problems is not
            // allowed, no reason list can be opened from this step.
            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Working_Problems))
                SBOFormItems.Item(UID_BTPROBLEM).Enabled = false;
            else
                SBOFormItems.Item(UID_BTPROBLEM).Enabled = true;

            if (!codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Walk_Away))
                SBOFormItems.Item(UID_BTCLOSE).Enabled = false;
            else
                SBOFormItems.Item(UID_BTCLOSE).Enabled = true;

            // Job_Complete becomes the form's default button when allowed, otherwise Close does,
            // even when Walk_Away itself is not in the allowed set and that button is disabled.
            if (codes.Contains(BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete))
                SBOForm.DefButton = UID_BTJOBCOMPLETED;
            else
                SBOForm.DefButton = UID_BTCLOSE;
        }
        #endregion
        #region OnItemPressed event
        /// <summary>
        /// Reacts only after the press has been processed (BeforeAction false) and never touches
        /// bubbleEvent; any UID not listed in the switch is ignored.
        /// </summary>
        public override void OnItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
            {
                switch (eventData.ItemUID)
                {
                    // Opens the problem-reason list on the container form; the booking happens
                    // later, when the list reports its pick to OnCFLElementsPicked.
                    case UID_BTPROBLEM:
                        App.ServiceManager.UIFactory.NewCFL_PDCProblemReasonSelectionBig(ContainerForm, null);
                        break;
                    case UID_BTCLOSE:
                        // Every booking call sends the enum value cast to int together with
                        // myProblemCode, which is null unless a reason was picked since the last
                        // load.
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Walk_Away, myProblemCode);
                        break;
                    #region Pulsanti Job
                    // Job, setup and teardown buttons each map one-to-one to the posting code of
                    // the same phase and action, so the UID-to-enum pairing here must stay in step
                    // with the captions set in InitializeComponent.
                    case UID_BTJOBSTART:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Start, myProblemCode);
                        break;
                    case UID_BTJOBPARTIAL:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Partial, myProblemCode);
                        break;
                    case UID_BTJOBCOMPLETED:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Complete, myProblemCode);
                        break;
                    case UID_BTJOBBREAK:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Break, myProblemCode);
                        break;
                    case UID_BTJOBRESUME:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Job_Resume, myProblemCode);
                        break;
                    #endregion
                    #region Pulsanti Setup
                    case UID_BTSETUPSTART:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Start, myProblemCode);
                        break;
                    case UID_BTSETUPPARTIAL:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Partial, myProblemCode);
                        break;
                    case UID_BTSETUPCOMPLETED:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Complete, myProblemCode);
                        break;
                    case UID_BTSETUPBREAK:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Break, myProblemCode);
                        break;
                    case UID_BTSETUPRESUME:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Setup_Resume, myProblemCode);
                        break;
                    #endregion
                    #region Pulsanti Teardown
                    case UID_BTTEARDOWNSTART:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Start, myProblemCode);
                        break;
                    case UID_BTTEARDOWNPARTIAL:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Partial, myProblemCode);
                        break;
                    case UID_BTTEARDOWNCOMPLETED:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Complete, myProblemCode);
                        break;
                    case UID_BTTEARDOWNBREAK:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Break, myProblemCode);
                        break;
                    case UID_BTTEARDOWNRESUME:
                        ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Teardown_Resume, myProblemCode);
                        break;
                    #endregion
                }
            }
        }
        #endregion
        #region OnCFLElementsPicked event
        /// <summary>
        /// Callback from the problem-reason list; the context argument is not used, so any list
        /// reporting here is treated as a problem-reason pick.
        /// </summary>
        public void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
        {
            // A null or empty result books nothing and leaves myProblemCode as it was.
            if (result != null && result.Rows.Count > 0)
            {
                System.Data.DataRow row = result.Rows[0];
                // Only the first picked row is used; its Code column must exist or the indexer
                // throws. The code is kept in myProblemCode and is passed along with every later
                // booking from this step until it is loaded again, not only problem bookings.
                myProblemCode = row["Code"].ToString();
                // The pick itself triggers the Working_Problems booking, so no second button press
                // is needed after choosing a reason.
                ContainerForm.Wizard.OnPostingCodeSelected(ContainerForm, (int)BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.Working_Problems, myProblemCode);
            }
        }
        #endregion
    }
}
