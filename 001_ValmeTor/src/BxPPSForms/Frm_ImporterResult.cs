/*
 * Shows the outcome of an import in read-only fields: the file name, delimiter, comment token and
 * the two option flags used. Below them, three tabs hold successful rows, format errors and
 * content errors. The constructor packs the import parameters, code link object and document form
 * into an object array that PreInitialize unpacks, so they are ready before InitializeComponent
 * builds the layout from the result list counts. AfterLoadCompleted then copies the settings into
 * the fields, locks them and sets the form to read mode.
 */
using System;
using System.Linq;
using BxLib;
using ValmeTor.UISupport;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
    public class Frm_ImporterResult : BxPPSFormDA
    {

        public const string FORM_TYPE_CODE = "BXPPSBIMPR";

        public const string UID_SELECTEDFILE = "BXPPSSELFI";
        public const string UID_DELIMITERPARAMETER = "BXPPSDELPM";
        public const string UID_COMMENTTOKENPARAMETER = "BXPPSTOKPM";
        public const string UID_EXISTINGBOMPARAMETER = "BXPPSEXBPM";
        public const string UID_ONLYVALIDATIONPARAMETER = "BXPPSOVPM";

        public const string UID_SUCCESSPANE = "BXPPSFSUCP";
        public const string UID_SUCCESSGRID = "BXPPSFSUCG";
        public const string UID_FORMATERRORPANE = "BXPPSFERRP";
        public const string UID_FORMATERRORGRID = "BXPPSFERRG";


        public const string UID_CONTENTERRORPANE = "BXPPSFCNTP";
        public const string UID_CONTENTERRORGRID = "BXPPSFCNTG";



        protected new ValmeTor App { get { return (ValmeTor) base.App; } }

        protected ImporterParameters myImportParams;
        protected BoLinkedObject myCodeLinkedObject;
        protected BoFormObjectEnum myDocForm;

        // Parameters
        protected BxLabeledItem myFilename;
        protected BxLabeledItem myDelimiter;
        protected BxLabeledItem myCommentToken;
        protected BxLabeledItem myOverrideExistingBoMCheckbox;
        protected BxLabeledItem myOnlyValidationCheckbox;

        // Tabs
        protected BxTabStrip myMainTab;
        protected BxFolderPane myFormatErrorsPane;
        protected Grd_ImportResult formatErrorsGrid;
        protected BxFolderPane mySuccessPane;
        protected Grd_ImportResult successGrid;
        protected BxFolderPane myContentErrorsPane;
        protected Grd_ImportResult contentErrorsGrid;

        public Frm_ImporterResult(BxApplication app, ImporterParameters importParams, String itemName, BoLinkedObject codeLinkedObject, BoFormObjectEnum docForm)
            : base(app, BxFormBorderStyle.Fixed, FORM_TYPE_CODE, BxPPSLocalization.L.ImporterResultsFormat(itemName), 400, 200,10, null, new object[] { importParams, codeLinkedObject, docForm })
        {            
        }

        /// <summary>
        /// Indices must follow the order of the array built in the constructor; a mismatch throws
        /// InvalidCastException on these casts.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            object[] parameters = (object[])instanceParam;
            myImportParams = (ImporterParameters)parameters[0];
            myCodeLinkedObject = (BoLinkedObject)parameters[1];
            myDocForm = (BoFormObjectEnum)parameters[2];
            base.PreInitialize(instanceParam);
        }

        /// <summary>
        /// Each grid gets its list's count plus one rows, so 3 successes give 4. In validation-only
        /// mode the success grid gets lf_None and fo_None, so no document number column is added
        /// and codes get no link. Otherwise it gets the caller's link object and document form.
        /// </summary>
        public override void InitializeComponent()
        {
            SBOForm.AutoManaged = true;
            SupportedModes = 1;

            BxItemBox FEditLayout = new BxItemBox(App, this, new BxLayoutConditions(BxLayoutHeight.FillRemaining, true, 5, false));
            myFilename = FEditLayout.AddLabeledEditText(BxPPSLocalization.L.FileName, UID_SELECTEDFILE, 0, BxLinkedObject.no_LinkedObject, UID_SELECTEDFILE, null, BxDataType.ALPHANUMERIC, 120);
                        
            FEditLayout = new BxItemBox(App, this, new BxLayoutConditions(BxLayoutHeight.CurrentRow, true, 5, false));
            myDelimiter = FEditLayout.AddLabeledEditText(BxPPSLocalization.L.BoMImporterDelimiter, UID_DELIMITERPARAMETER, 0, BxLinkedObject.no_LinkedObject, UID_DELIMITERPARAMETER, null, BxDataType.ALPHA, 1);
            FEditLayout = new BxItemBox(App, this, new BxLayoutConditions(BxLayoutHeight.CurrentRow, false, 5, true));
            myCommentToken = FEditLayout.AddLabeledEditText(BxPPSLocalization.L.BoMImporterCommentToken, UID_COMMENTTOKENPARAMETER, 0, BxLinkedObject.no_LinkedObject, UID_COMMENTTOKENPARAMETER, null, BxDataType.ALPHA, 1);

            FEditLayout = new BxItemBox(App, this, new BxLayoutConditions(BxLayoutHeight.CurrentRow, true, 5, false));
            myOnlyValidationCheckbox = FEditLayout.AddLabeledCheckbox(BxPPSLocalization.L.BoMImporterOnlyValidation, UID_ONLYVALIDATIONPARAMETER, UID_ONLYVALIDATIONPARAMETER);
            FEditLayout = new BxItemBox(App, this, new BxLayoutConditions(BxLayoutHeight.CurrentRow, false, 5, true));
            myOverrideExistingBoMCheckbox = FEditLayout.AddLabeledCheckbox(BxPPSLocalization.L.BoMImporterOverride, UID_EXISTINGBOMPARAMETER, UID_EXISTINGBOMPARAMETER);

            FEditLayout = new BxItemBox(App, this, new BxLayoutConditions(BxLayoutHeight.FillRemaining, true, 5, false));
            myMainTab = new BxTabStrip(App, this, new BxLayoutConditions(BxLayoutHeight.FillRemaining, true, 5, false));

            mySuccessPane = myMainTab.AddFolder(BxPPSLocalization.L.BoMImporterResultSuccessTabFormat(myImportParams.successList.Count), UID_SUCCESSPANE, 1);
            if (myImportParams.isOnlyValidation)
            {
                successGrid = new Grd_ImportResult(App, mySuccessPane, new BxLayoutConditions(BxLayoutHeight.Rows, true, 5, false), UID_SUCCESSGRID, myImportParams.successList.Count + 1, myImportParams.successList, this, BoLinkedObject.lf_None, BoFormObjectEnum.fo_None);
            }
            else
            {
                successGrid = new Grd_ImportResult(App, mySuccessPane, new BxLayoutConditions(BxLayoutHeight.Rows, true, 5, false), UID_SUCCESSGRID, myImportParams.successList.Count + 1, myImportParams.successList, this, myCodeLinkedObject, myDocForm);
            }

            myFormatErrorsPane = myMainTab.AddFolder(BxPPSLocalization.L.BoMImporterResultFormatErrorsTabFormat(myImportParams.formatErrorList.Count), UID_FORMATERRORPANE, 1);
            formatErrorsGrid = new Grd_ImportResult(App, myFormatErrorsPane, new BxLayoutConditions(BxLayoutHeight.Rows, true, 5, false), UID_FORMATERRORGRID, myImportParams.formatErrorList.Count + 1, myImportParams.formatErrorList, this, BoLinkedObject.lf_None, BoFormObjectEnum.fo_None);

            myContentErrorsPane = myMainTab.AddFolder(BxPPSLocalization.L.BoMImporterResultContentErrorsTabFormat(myImportParams.contentErrorList.Count), UID_CONTENTERRORPANE, 1);
            contentErrorsGrid = new Grd_ImportResult(App, myContentErrorsPane, new BxLayoutConditions(BxLayoutHeight.Rows, true, 5, false), UID_CONTENTERRORGRID, myImportParams.contentErrorList.Count + 1, myImportParams.contentErrorList, this, BoLinkedObject.lf_None, BoFormObjectEnum.fo_None);

            mySuccessPane.FolderItem.Width *= 2;
            myContentErrorsPane.FolderItem.Width *= 2;
            myFormatErrorsPane.FolderItem.Width *= 2;

            FEditLayout = new BxItemBox(App, this, new BxLayoutConditions(BxLayoutHeight.FillRemaining, false, 5, true));

            AddCancelButton();
            
            base.InitializeComponent();

        }

        /// <summary>
        /// Freeze and UnFreeze bracket the updates, and the finally block unfreezes the form even
        /// when a setter throws.
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            try
            {
                Freeze();

                myFilename.ValueAsString = myImportParams.fileName;
                myFilename.Enable = false;

                myDelimiter.ValueAsString = myImportParams.delimiter;
                myDelimiter.Enable = false;

                myCommentToken.ValueAsString = myImportParams.commentToken;
                myCommentToken.Enable = false;

                myOverrideExistingBoMCheckbox.ValueAsBool = myImportParams.isOverrideExisting;
                myOverrideExistingBoMCheckbox.Enable = false;

                myOnlyValidationCheckbox.ValueAsBool = myImportParams.isOnlyValidation;
                myOnlyValidationCheckbox.Enable = false;


                mySuccessPane.Folder.Select();

                FormMode = BxFormMode.READ;


            }
            finally
            {
                UnFreeze();
            }
        }
        
    }
}
