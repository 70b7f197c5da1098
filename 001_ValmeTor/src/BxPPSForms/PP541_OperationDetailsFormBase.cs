/*
 * Three abstract folder panes for an operation details form, built on the SAP Business One UI API:
 * outsourcing settings, remarks with a picture and text, and resource requirements. Subclasses
 * supply the bound data columns, the grids and the concrete layout. Each InitializeComponent
 * creates or finds its items, and the panes then hand edits back to the form. The validation
 * handlers cancel the UI event by setting bubbleEvent.Value to false. The two choose-from-list
 * filters in the resource pane restrict each field by the current value of the other.
 */
using System;
using System.IO;
using System.Data;
using BxLib;
using SAPbouiCOM;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxLibCore;
using BxDALforSBODIAPI;
using System.Globalization;
using DataColumn = System.Data.DataColumn;

namespace ValmeTor.BxPPSForms
{
    #region Operation Outsourcing Folder Base

    /// <summary>
    /// Pane for outsourcing fields; subclasses must assign myGridOutsourcing before Disable, Enable
    /// or ValidateSupplierCodeIsUnique run, because all three dereference it without a null check.
    /// </summary>
    public abstract class Fdr_OperationOutsourcingBase : BxPPSFolderPane
    {
        #region Fields

        protected Grd_OperationSuppliersGridBase myGridOutsourcing;

        protected BxLabeledItem myIsOutSourced;
        protected BxLabeledItem myInHouseQuantity;
        protected BxLabeledItem myOutsourcingUoM;
        protected BxLabeledItem myItemsPerOutsourcingUoM;

        #endregion

        #region Properties

        /// <summary>
        /// Abstract columns from which InitializeComponent builds labeled items, so binding and
        /// captions come from the subclass's data table.
        /// </summary>
        protected abstract DataColumn myIsOutsourcedColumn { get; }
        protected abstract DataColumn myInhouseQuantityColumn { get; }
        protected abstract DataColumn myOutsourcingUoMColumn { get; }
        protected abstract DataColumn myItemsPerOutsourcingUoMColumn { get; }

        protected abstract DataColumn OutsourcingLeadTimeColumn { get; }

        public new ValmeTor App { get { return (ValmeTor)base.App; } }

        public BxLabeledItem IsOutSourced { get { return myIsOutSourced; } }
        public BxLabeledItem InHouseQuantity { get { return myInHouseQuantity; } }
        public BxLabeledItem OutsourcingUoM { get { return myOutsourcingUoM; } }
        public BxLabeledItem ItemsPerOutsourcingUoM { get { return myItemsPerOutsourcingUoM; } }

        public BxLabeledItem OutsourcingLeadTime { get; protected set; }

        #endregion

        #region Constructors

        public Fdr_OperationOutsourcingBase(BxApplication app, BxTabStrip parent, string caption, string uid, int boxStacks)
            : base(app, parent, caption, uid, boxStacks) { }

        #endregion

        #region Base overrides

        /// <summary>
        /// Creates all labeled items before calling base.InitializeComponent. The lead time item
        /// gets width 140 and a days caption as its static text. The UoM item is disabled on the
        /// 2007 platform version, and the items-per-UoM value starts at 1.
        /// </summary>
        override public void InitializeComponent()
        {
            BxItemBox miscellanyBox1 = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));

            myIsOutSourced = miscellanyBox1.AddLabeledItemForDataTableColumn(myIsOutsourcedColumn);
            OutsourcingLeadTime = miscellanyBox1.AddLabeledItemForDataTableColumn(OutsourcingLeadTimeColumn, 140);

            OutsourcingLeadTime.ValueSelectorAsStaticText.Caption = BxPPSLocalization.L.Days;

            BxItemBox miscellanyBox2 = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, true));

            myInHouseQuantity = miscellanyBox2.AddLabeledItemForDataTableColumn(myInhouseQuantityColumn);
            myOutsourcingUoM = miscellanyBox2.AddLabeledItemForDataTableColumn(myOutsourcingUoMColumn);
            if (App.SBOVersionIs2007)
                myOutsourcingUoM.Enable = false;
            myItemsPerOutsourcingUoM = miscellanyBox2.AddLabeledItemForDataTableColumn(myItemsPerOutsourcingUoMColumn);
            myItemsPerOutsourcingUoM.ValueAsDecimal = 1;

            base.InitializeComponent();
        }

        /// <summary>
        /// Locks the check, quantity, lead time and the whole grid including every column; the UoM
        /// and items-per-UoM items are not touched here.
        /// </summary>
        public virtual void Disable()
        {
            myIsOutSourced.Enable = false;
            myInHouseQuantity.Enable = false;
            myGridOutsourcing.Enabled = false;
            OutsourcingLeadTime.Enable = false;

            for (int i = 0; i < myGridOutsourcing.ColumnCount; i++)
            {
                myGridOutsourcing.Column(i).Editable = false;
            }
        }

        /// <summary>
        /// Mirror of Disable; because OutsourcingUoM is left alone, its 2007-version disabled state
        /// survives this call.
        /// </summary>
        public virtual void Enable()
        {
            myIsOutSourced.Enable = true;
            myInHouseQuantity.Enable = true;
            myGridOutsourcing.Enabled = true;
            OutsourcingLeadTime.Enable = true;

            for (int i = 0; i < myGridOutsourcing.ColumnCount; i++)
            {
                myGridOutsourcing.Column(i).Editable = true;
            }
        }
        #endregion

        #region Operation event handlers

        /// <summary>
        /// Delegates to the grid, which decides whether to veto the event through bubbleEvent.
        /// </summary>
        public void ValidateSupplierCodeIsUnique(BxBubbleEvent bubbleEvent)
        {
            myGridOutsourcing.ValidateSupplierCodeIsUnique(bubbleEvent);
        }
        #endregion
    }
    #endregion

    #region Operation Remarks Folder Base

    /// <summary>
    /// Remarks pane: a picture box and an extended text edit side by side, with image buttons to
    /// browse for or clear the picture. The UID constants let items be found by the same IDs when
    /// the form comes from an SRF file.
    /// </summary>
    public abstract class Fdr_OperationRemarksBase : BxPPSFolderPane
    {
        #region Constants

        public const string FOLDER_ID = "BXPPSOpRms";
        public const string UID_OPERATIONREMARKTEXT = "OPREMARKT";
        public const string UID_OPERATIONREMARKPICTURE = "OPREMARKP";
        public const string UID_PICTUREBROWSE = "BTNPICB";
        public const string UID_PICTUREDELETE = "BTNPICD";

        #endregion

        #region Fields

        // -- UI Items --

        protected Item myRemarksPictureItem;
        protected PictureBox myRemarksPicture;
        protected Item myRemarksTextItem;
        protected Item myRemarksPictureBrowseButtonItem;
        protected Button myRemarksPictureBrowseButton;
        protected Item myRemarksPictureDeleteButtonItem;
        protected Button myRemarksPictureDeleteButton;

        #endregion

        #region Public methods of Base

        /// <summary>
        /// Implementations compute the container bounds and call SetItemsLayoutBase; pass true for
        /// a full layout, false to only re-split picture and text.
        /// </summary>
        public abstract void SetItemsLayout(bool first);

        public PictureBox RemarksPcitureBox
        {
            get { return myRemarksPicture; }
        }

        public Item RemarksTextItem
        {
            get { return myRemarksTextItem; }
        }

        /// <summary>
        /// Sets the auto-managed editable attribute of the four remark items for one form mode
        /// only; other modes keep their settings.
        /// </summary>
        public void SetAllItemsEditable(BoAutoFormMode formMode, bool editable)
        {
            SBOFormItems.Item(UID_OPERATIONREMARKPICTURE).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                (int)formMode, editable ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);

            SBOFormItems.Item(UID_OPERATIONREMARKTEXT).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                (int)formMode, editable ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);

            SBOFormItems.Item(UID_PICTUREBROWSE).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                (int)formMode, editable ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);

            SBOFormItems.Item(UID_PICTUREDELETE).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                (int)formMode, editable ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
        }

        #endregion

        #region Properties

        public new ValmeTor App { get { return (ValmeTor)base.App; } }


        #endregion

        #region Constructors

        /// <summary>
        /// Caption, folder UID and two box stacks are fixed, so subclasses only choose the
        /// application and tab strip.
        /// </summary>
        public Fdr_OperationRemarksBase(BxApplication app, BxTabStrip parent)
            : base(app, parent, BxPPSLocalization.L.Documentation, FOLDER_ID, 2)
        {
        }

        #endregion

        #region BxUIComponentBase Members

        /// <summary>
        /// On the SRF path the items are only looked up, so the two Button fields stay unassigned
        /// there. Otherwise each item is created on this pane's level, and the buttons become
        /// 16-pixel image buttons with images from the BLL module paths.
        /// </summary>
        override public void InitializeComponent()
        {
            if (ContainerForm.LoadedFromSRF)
            {
                myRemarksPictureItem = ContainerForm.FindItem(UID_OPERATIONREMARKPICTURE);
                myRemarksTextItem = ContainerForm.FindItem(UID_OPERATIONREMARKTEXT);

                myRemarksPictureBrowseButtonItem = ContainerForm.FindItem(UID_PICTUREBROWSE);
                myRemarksPictureDeleteButtonItem = ContainerForm.FindItem(UID_PICTUREDELETE);

                myRemarksPicture = myRemarksPictureItem.Specific as PictureBox;
            }
            else
            {
                myRemarksPictureItem = SBOFormItems.Add(UID_OPERATIONREMARKPICTURE, BoFormItemTypes.it_PICTURE);
                myRemarksPictureItem.FromPane = PaneLevel;
                myRemarksPictureItem.ToPane = PaneLevel;
                myRemarksPicture = myRemarksPictureItem.Specific as PictureBox;

                myRemarksTextItem = SBOFormItems.Add(UID_OPERATIONREMARKTEXT, BoFormItemTypes.it_EXTEDIT);
                myRemarksTextItem.FromPane = myRemarksPictureItem.FromPane;
                myRemarksTextItem.ToPane = myRemarksPictureItem.ToPane;

                myRemarksPictureBrowseButtonItem = SBOFormItems.Add(UID_PICTUREBROWSE, BoFormItemTypes.it_BUTTON);
                myRemarksPictureBrowseButton = myRemarksPictureBrowseButtonItem.Specific as Button;
                myRemarksPictureBrowseButton.Type = BoButtonTypes.bt_Image;
                myRemarksPictureBrowseButton.Image = BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany,
                    App.BLLModulesManager.GetBLLModule().PICPATH_PictureBrowse);
                myRemarksPictureBrowseButtonItem.FromPane = myRemarksPictureItem.FromPane;
                myRemarksPictureBrowseButtonItem.ToPane = myRemarksPictureItem.ToPane;

                myRemarksPictureDeleteButtonItem = SBOFormItems.Add(UID_PICTUREDELETE, BoFormItemTypes.it_BUTTON);
                myRemarksPictureDeleteButton = myRemarksPictureDeleteButtonItem.Specific as Button;
                myRemarksPictureDeleteButton.Type = BoButtonTypes.bt_Image;
                myRemarksPictureDeleteButton.Image = BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany,
                    App.BLLModulesManager.GetBLLModule().PICPATH_PictureDelete);
                myRemarksPictureDeleteButtonItem.FromPane = myRemarksPictureItem.FromPane;
                myRemarksPictureDeleteButtonItem.ToPane = myRemarksPictureItem.ToPane;
            }

            base.InitializeComponent();
        }

        /// <summary>
        /// Example with left 10, top 20, width 500, height 300: the picture sits at (10,20) with
        /// height 274 and width 240, and the text starts at left 260 with width 240. The browse
        /// button sits at top 304, left 484, and the delete button at left 458.
        /// </summary>
        protected void SetItemsLayoutBase(bool first, int containerLeft, int containerTop, int containerWidth, int containerHeight)
        {
            if (first)
            {
                myRemarksPictureItem.Left = containerLeft;
                myRemarksPictureItem.Top = containerTop;
                myRemarksPictureItem.Height = containerHeight - 26;
                myRemarksPictureItem.Width = containerWidth / 2 - 10;

                myRemarksTextItem.Top = myRemarksPictureItem.Top;
                myRemarksTextItem.Left = myRemarksPictureItem.Left + myRemarksPictureItem.Width + 10;
                myRemarksTextItem.Height = myRemarksPictureItem.Height;
                myRemarksTextItem.Width = myRemarksPictureItem.Width;

                myRemarksPictureBrowseButtonItem.Width = 16;
                myRemarksPictureBrowseButtonItem.Height = 16;
                myRemarksPictureBrowseButtonItem.Top = myRemarksTextItem.Top + myRemarksTextItem.Height + 10;
                myRemarksPictureBrowseButtonItem.Left = myRemarksTextItem.Left + myRemarksTextItem.Width - 16;

                myRemarksPictureDeleteButtonItem.Width = 16;
                myRemarksPictureDeleteButtonItem.Height = 16;
                myRemarksPictureDeleteButtonItem.Top = myRemarksPictureBrowseButtonItem.Top;
                myRemarksPictureDeleteButtonItem.Left = myRemarksPictureBrowseButtonItem.Left - 26;
            }

            // Checked on every call: with no picture the text spans both halves, so at width 240
            // it covers 490; otherwise it returns to the right half.
            if (BxCoreUtility.IsEmpty(myRemarksPicture.Picture))
            {
                myRemarksTextItem.Left = myRemarksPictureItem.Left;
                myRemarksTextItem.Width = myRemarksPictureItem.Width * 2 + 10;
            }
            else
            {
                myRemarksTextItem.Left = myRemarksPictureItem.Left + myRemarksPictureItem.Width + 10;
                myRemarksTextItem.Width = myRemarksPictureItem.Width;
            }
        }

        /// <summary>
        /// Acts only in Update, Add or Find mode; a cancelled dialog returns null and nothing
        /// changes.
        /// </summary>
        public void OnPictureBrowseButtonPressed()
        {
            if ((((BxFormUI)(this.Parent.Parent)).FormMode == BxFormMode.Update ||
                ((BxFormUI)(this.Parent.Parent)).FormMode == BxFormMode.Add) ||
                (((BxFormUI)(this.Parent.Parent)).FormMode == BxFormMode.Find))
            {
                string fileName = BxFileDialog.PickAFile(App, BxPPSLocalization.L.GraphicsFilesExtensions);
                if (fileName != null)
                {
                    int fileCounter = 0;
                    string fileSBOPath = BxUtility.PathGetFullSBOImagePath(App.DICompany._DICompany, Path.GetFileName(fileName));
                    // Case-insensitive compare, so a file picked directly from the image folder is
                    // reused instead of copied onto itself.
                    if (string.Compare(fileSBOPath, fileName, true, CultureInfo.InvariantCulture) != 0)
                    {
                        // Avoids overwriting: if logo.png exists, logo1.png and then logo2.png are
                        // tried until a free name is found.
                        while (File.Exists(fileSBOPath))
                        {
                            fileCounter++;
                            fileSBOPath = BxUtility.PathGetFullSBOImagePath(App.DICompany._DICompany, Path.GetFileNameWithoutExtension(fileName)
                                + fileCounter + Path.GetExtension(fileName));
                        }
                        File.Copy(fileName, fileSBOPath);
                    }

                    // The box holds the full path, and PictureName later strips it to the bare
                    // file name.
                    RemarksPcitureBox.Picture = fileSBOPath;
                    SetItemsLayout(false);

                    // Moving Find to PreUpdate marks the record as changed so the new picture can
                    // be saved.
                    if (((BxFormUI)(this.Parent.Parent)).FormMode == BxFormMode.Find)
                        ((BxFormUI)(this.Parent.Parent)).FormMode = BxFormMode.PreUpdate;
                }
            }
        }

        /// <summary>
        /// Only clears the box reference; the copied file stays in the image folder.
        /// </summary>
        public void OnPictureDeleteButtonPressed()
        {
            if ((((BxFormUI)(this.Parent.Parent)).FormMode == BxFormMode.Update ||
                ((BxFormUI)(this.Parent.Parent)).FormMode == BxFormMode.Add) ||
                (((BxFormUI)(this.Parent.Parent)).FormMode == BxFormMode.Find))
            {
                // The empty path makes the next layout pass widen the text over the picture area.
                RemarksPcitureBox.Picture = "";
                SetItemsLayout(false);

                if (((BxFormUI)(this.Parent.Parent)).FormMode == BxFormMode.Find)
                    ((BxFormUI)(this.Parent.Parent)).FormMode = BxFormMode.PreUpdate;
            }
        }

        /// <summary>
        /// Loads stored values: the name is resolved against the image folder, then a full layout
        /// runs because first is true.
        /// </summary>
        public void SetPictureAndText(string pictureName, string description)
        {
            ContainerForm.SetFieldValue(UID_OPERATIONREMARKTEXT, description);
            if (BxCoreUtility.IsEmpty(pictureName))
                RemarksPcitureBox.Picture = "";
            else
                RemarksPcitureBox.Picture = BxUtility.PathGetFullSBOImagePath(App.DICompany._DICompany, pictureName);
            SetItemsLayout(true);
        }

        public string Description
        {
            get
            {
                return ContainerForm.GetFieldValue(UID_OPERATIONREMARKTEXT);
            }
        }

        /// <summary>
        /// Returns only the file name, matching the name format that SetPictureAndText expects
        /// back.
        /// </summary>
        public string PictureName
        {
            get
            {
                return System.IO.Path.GetFileName(RemarksPcitureBox.Picture);
            }
        }

        #endregion
    }

    #endregion

    #region Operation Resource Requirements Folder Base

    /// <summary>
    /// Pane for resource requirements: a work center feature, a mandatory flag and a preferred work
    /// center, plus an optional grid owned by the subclass.
    /// </summary>
    public abstract class Fdr_OperationResReqBase : BxPPSFolderPane
    {
        #region Fields

        protected BxPPSWorkCenterFeatureFKFieldSet myFeature;
        protected BxLabeledItem myIsMandatoryResource;
        protected BxPPSWorkCenterFKFieldSet myPreferredResource;

        /// <summary>
        /// May stay null; ValidateAmounts checks it before use.
        /// </summary>
        protected Grd_OperationResourceRequirementsGridBase myResourceRequirementsGrid;

        #endregion

        #region Properties

        protected abstract DataColumn myFeatureColumn { get; }
        protected abstract DataColumn myFeatureNameColumn { get; }
        protected abstract DataColumn myIsMandatoryResourceColumn { get; }
        protected abstract DataColumn myPreferredResourceColumn { get; }
        protected abstract DataColumn myPreferredResourceNameColumn { get; }

        public new ValmeTor App { get { return (ValmeTor)base.App; } }
        /// <summary>
        /// Cast so the FK field set factories of BxPPSFormDA are reachable.
        /// </summary>
        public new BxPPSFormDA ContainerForm { get { return (BxPPSFormDA)base.ContainerForm; } }

        #endregion

        #region Constructors

        public Fdr_OperationResReqBase(BxApplication app, BxTabStrip parent, string caption, string uid)
            : base(app, parent, caption, uid, 2)
        {
        }
        #endregion

        #region Field accessors

        public BxPPSWorkCenterFeatureFKFieldSet Feature { get { return myFeature; } }
        public BxLabeledItem IsMandatoryResource { get { return myIsMandatoryResource; } }
        public BxPPSWorkCenterFKFieldSet PreferredResource { get { return myPreferredResource; } }

        #endregion

        #region Base overrides

        /// <summary>
        /// Both FK field sets are named after the normalized column names and captioned through the
        /// resource manager; the feature set is added first, so it precedes the flag and the
        /// preferred resource in the box.
        /// </summary>
        override public void InitializeComponent()
        {
            BxItemBox resourceRequirementsBox = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(1, true, 2, false));

            myFeature = ContainerForm.AddWorkCenterFeatureFKFieldSet(resourceRequirementsBox,
                BxCoreUtility.GetNormalizedColumnName(myFeatureColumn),
                BxCoreUtility.GetNormalizedColumnName(myFeatureNameColumn),
                BxResourceManagerSet.Me.GetDataColumnCaption(myFeatureColumn, false),
                true,
                true
           );

            myIsMandatoryResource = resourceRequirementsBox.AddLabeledItemForDataTableColumn(myIsMandatoryResourceColumn);

            myPreferredResource = ContainerForm.AddWorkCenterFKFieldSet(resourceRequirementsBox,
                BxCoreUtility.GetNormalizedColumnName(myPreferredResourceColumn),
                BxCoreUtility.GetNormalizedColumnName(myPreferredResourceNameColumn),
                BxResourceManagerSet.Me.GetDataColumnCaption(myPreferredResourceColumn, false),
                true,
                false);
        }

        #endregion

        #region Operation event handlers

        /// <summary>
        /// Rejects a feature that has no work center: a null or empty query result shows the error
        /// and cancels the event.
        /// </summary>
        public void ValidateFeatureHasWorkCenter(BxBubbleEvent bubbleEvent)
        {
            string featureCode = Feature.ValueAsString;

            BxPPSDataSet.WorkCenterDataTable workCenters =
                App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, featureCode, true);

            if (workCenters == null || workCenters.Count == 0)
            {
                App.ShowErrorText(BxPPSLocalization.L.ResourceFeatureDoesntHaveLinkedWorkCenterFormat(featureCode));
                bubbleEvent.Value = false;
            }
        }

        public void ValidateAmounts(BxBubbleEvent bubbleEvent)
        {
            if (myResourceRequirementsGrid != null)
                myResourceRequirementsGrid.ValidateAmounts(bubbleEvent);
        }

        /// <summary>
        /// Returns null unless the request comes from the feature field; with a preferred work
        /// center set, only features linked to it in the work center features table are offered.
        /// </summary>
        public virtual string WorkCenterFeatureGetWhereClauseForCFL(string editTextUID)
        {
            string result = null;
            if (editTextUID == Feature.DataEntryItemUniqueID)
            {
                string criteria = "";
                string workCenter = PreferredResource.ValueAsString;
                if (!IsEmpty(workCenter))
                {
                    criteria +=
                        BxPPSDataSet.Me.ResourceFeature.CodeColumn.ColumnName + " IN ( SELECT " +
                        BxPPSDataSet.Me.WorkCenterFeatures.FeatureColumn.ColumnName + " FROM " +
                        BxCoreUtility.QDBTableName(BxPPSDataSet.Me.WorkCenterFeatures) + " WHERE " +
                        BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.WorkCenterFeatures.WorkCenterColumn, workCenter) + ")";
                }
                // Criteria stays empty when no work center is chosen, so null is returned then
                // too.
                if (!IsEmpty(criteria))
                    result = criteria;
            }
            return result;
        }

        /// <summary>
        /// Reverse filter for the preferred resource: only work centers linked to the chosen
        /// feature whose link is marked active; null when the UID differs or no feature is set.
        /// </summary>
        public virtual string WorkCenterGetWhereClauseForCFL(string editTextUID)
        {
            string result = null;
            if (editTextUID == PreferredResource.DataEntryItemUniqueID)
            {
                string criteria = "";
                string feature = Feature.ValueAsString;
                if (!IsEmpty(feature))
                {
                    criteria +=
                        BxPPSDataSet.Me.WorkCenter.CodeColumn.ColumnName + " IN ( SELECT " +
                        BxPPSDataSet.Me.WorkCenterFeatures.WorkCenterColumn.ColumnName + " FROM " +
                        BxCoreUtility.QDBTableName(BxPPSDataSet.Me.WorkCenterFeatures) + " WHERE " +
                        BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.WorkCenterFeatures.FeatureColumn, feature) + " AND " +
                        BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.WorkCenterFeatures.IsActiveColumn, true) + ")";
                }
                if (!IsEmpty(criteria))
                    result = criteria;
            }
            return result;
        }

        #endregion
    }

    #endregion
}
