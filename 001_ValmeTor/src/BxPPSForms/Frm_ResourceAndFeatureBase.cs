/*
 * Maintains one resource record (work center or resource, chosen by the subclass) with its feature
 * grid and, when MaCC is enabled and allowed, a cost amount grid on a second tab. Records reach
 * the form through the constructor code, record navigation, the find button or a choose-from-list
 * pick, and each path ends in LoadDataForCode and LoadDataForDataRow, which fill the fields while
 * events are frozen. On OK, ADD mode validates and calls AddResource. UPDATE mode validates, and
 * UpdateResource stores the edited table and row in myUpdateTmpResourceTable and
 * myUpdateTmpResourceRow before handing them to a shift reallocator.
 * OnShiftChangeRequestConfirmed, the reallocator's callback, reads that stored pair to write the
 * update. Subclasses supply the tables, resource type, grid, cost amounts and the form-to-row
 * conversion.
 */
#region Using Directives

using System;
using System.Data;

using static BxPPSDataSets.BxPPSDataSet;
using BxLibCore;
using BxLib;

using BxPPSDataSets.BxPPSDataSetTableAdapters;
using SAPbouiCOM;
using BxPPSLocalization;
using ValmeTor.UISupport;

#endregion

namespace ValmeTor.BxPPSForms
{
    public abstract class Frm_ResourceAndFeatureBase : global::ValmeTor.UISupport.BxPPSFormDANavigable, BxIChooseFromListClient
    {
        #region Consts

        public bool IsUnlimited
        {
            // Parses the current value of the unlimited check box's form field, not the stored
            // row, so it reflects unsaved edits.
            get { return BxCoreUtility.BoolParse(GetFieldValue(myIsUnlimitedCheckBox.DataEntryItemUniqueID)); }
        }

        protected const String UID_BTALLOCATIONS = "BXPPSBTALL";	// Button to show the allocations.

        protected const String UID_BTPDCACTIVITIES = "BXPPSBTPDC";	// Button to show the productiondata collection

        /// <summary>
        /// UID of the folder pane that holds the feature grid when MaCC is active.
        /// </summary>
        protected const String UID_FEATUREPANE = "BXPPSWCFP";

        /// <summary>
        /// UID of the folder pane that holds the cost amount grid when MaCC is active.
        /// </summary>
        protected const String UID_COSTAMOUNTPANE = "BXPPSWCCAP";

        #endregion

        #region Members
        protected BxLabeledItem myResourceCodeItem;

        protected BxLabeledItem myResourceNameItem;

        protected BxLabeledItem myPlanShiftModelItem;

        protected BxLabeledItem myIsActiveCheckBox; // determines IsActive Status

        protected BxLabeledItem myIsUnlimitedCheckBox; // determines IsUnlimited Status

        protected BxLabeledItem myBinLocationItem;

        protected BxPPSProfitCenterFKFieldSet myProfitCenterItem;

        protected BxTabStrip myTabStrip;

        protected BxFolderPane myResourceFeaturesPane;

        /// <summary>
        /// Created by the subclass in CreateGrid; it is placed inside myResourceFeaturesPane when
        /// MaCC is active, otherwise directly on the form.
        /// </summary>
        protected Grd_ResourceAndFeatureBase myResourceFeaturesGrid;

        /// <summary>
        /// This pane and myCostAmountGrid are only created when ModuleSettings.MaCCEnabled and
        /// IsMaCCAllowed are both true, so every use is guarded by that same condition.
        /// </summary>
        protected BxFolderPane myCostAmountPane;

        protected Grd_MaCCCostAmount myCostAmountGrid;

        //Used during shift model Update
        protected String myOldPlanShiftModel;
        #endregion

        #region Abstract members

        /// <summary>
        /// Datatable for Workcenter or resource
        /// </summary>
        protected abstract IResourceDataTable ResourceTable
        {
            get;
        }

        /// <summary>
        /// Datatable for Workcenterfeature or ressourcefeature
        /// </summary>
        protected abstract IResourceFeatureDataTable ResourceFeatureTable
        {
            get;
        }

        /// <summary>
        /// Resource type of the grid/form
        /// </summary>
        protected abstract VVOperationResourceTypeEnum ResourceType
        {
            get;
        }

        /// <summary>
        /// Create Grid on the form
        /// </summary>
        protected abstract Grd_ResourceAndFeatureBase CreateGrid(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows);

        protected abstract string ResourceFeaturesText
        {
            get;
        }

        protected abstract BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCCostAmountObjectList CostAmounts
        {
            get;
        }

        protected abstract bool IsMaCCAllowed
        {
            get;
        }
        #endregion

        protected abstract void DisplayResourceChooseFromList(BxIChooseFromListClient clientForm, String editTextUID, String feature, String filterText, String where);

        protected abstract Decimal myQuantityValue
        {
            get;
        }

        protected abstract void GetDataTableAndRowFromResource(out IResourceDataTable table, out IResourceRow row);


        #region Constructor
        public Frm_ResourceAndFeatureBase(BxApplication app, String formTypeCode, String formCaption) : this(app, formTypeCode, formCaption, null) {	}
        /// <summary>
        /// With no code, the form opens empty in ADD mode; with a code, the key field is locked and
        /// the record is loaded, and LoadDataForCode switches to ADD if that code is not found.
        /// </summary>
        public Frm_ResourceAndFeatureBase(BxApplication app, String formTypeCode, String formCaption, String resourceToLoad) : base(app, formTypeCode, formCaption, 600, 300, 2, null, null)
        {
            if (BxCoreUtility.IsEmpty(resourceToLoad))
            {
                this.ClearValues();
                this.FormMode = BxFormMode.ADD;
            }
            else
            {
                this.SetFieldsEditable(false);
                this.LoadDataForCode(resourceToLoad);
            }
        }
        #endregion
        /// <summary>
        /// The UDF side form is keyed by the resource code column and code item, and it is filled
        /// from the database in LoadDataForDataRow.
        /// </summary>
        public override bool UseTxUDFForm
        {
            get { return true; }
        }

        public override System.Data.DataColumn TxUDFFormPrimaryKeyColumn
        {
            get { return this.ResourceTable.CodeColumn; }
        }

        public override BxLabeledItem TxUDFFormPrimaryKeyItem
        {
            get { return myResourceCodeItem; }
        }

        #region InitializeComponent
        /// <summary>
        /// Builds two item boxes: the first holds code, name, active and unlimited, the second
        /// holds shift model, profit center, bin location and any subclass fields. The feature grid
        /// then goes either on the form or into a tab pane, and base.InitializeComponent runs last,
        /// after all items exist.
        /// </summary>
        public override void InitializeComponent()
        {
            BxItemBox box;

            box = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

            this.myResourceCodeItem = box.AddLabeledItemForDataTableColumn(this.ResourceTable.CodeColumn, 0, BxLinkedObject.ChooseFromListUse);
            this.myResourceNameItem = box.AddLabeledItemForDataTableColumn(this.ResourceTable.NameColumn, 0, BxLinkedObject.ChooseFromListUse);
            myIsActiveCheckBox = box.AddLabeledItemForDataTableColumn(ResourceTable.IsActiveColumn);
            myIsUnlimitedCheckBox = box.AddLabeledItemForDataTableColumn(ResourceTable.IsUnlimitedColumn);

            box = new BxItemBox(App, this, new BxLayoutConditions(1, false, 2, true));

            myPlanShiftModelItem = AddShiftPlanLabeledItem(box, BxPPSLocalization.D.BXPSHIFTPLAN, BxCoreUtility.GetNormalizedColumnName(this.ResourceTable.ShiftModelColumn), true);
            myProfitCenterItem = AddProfitCenterFKFieldSet(box, BxCoreUtility.GetNormalizedColumnName(this.ResourceTable.ProfitCenterCodeColumn), L.ProfitCenter, true, false, true);
            myBinLocationItem = AddBinLocationLabeledItem(box, BxPPSLocalization.D.BXPWORKCENTER_BXPBinLoc, BxCoreUtility.GetNormalizedColumnName(this.ResourceTable.BinLocationNameTransColumn), BxCoreUtility.GetNormalizedColumnName(this.ResourceTable.BinLocationColumn), true);
            
            InitializeAdditionalComponents(box);

            BxUIComponent gridParent = this;
            if (ModuleSettings.MaCCEnabled && this.IsMaCCAllowed)
            {
                myTabStrip = new BxTabStrip(App, this, new BxLayoutConditions(2, true, 5, false));
                myResourceFeaturesPane = new BxFolderPane(App, myTabStrip, ResourceFeaturesText, UID_FEATUREPANE, 2);
                gridParent = myResourceFeaturesPane;
            }
            myResourceFeaturesGrid = CreateGrid(App, gridParent, new BxLayoutConditions(2, true, 5, false), 9);

            if (ModuleSettings.MaCCEnabled && this.IsMaCCAllowed)
            {
                myCostAmountPane = new BxFolderPane(App, myTabStrip, L.MaCCCostAmounts, UID_COSTAMOUNTPANE, 2);
                myCostAmountGrid = App.ServiceManager.UIFactory.NewGrd_MaCCCostAmount(myCostAmountPane, new BxLayoutConditions(2, true, 5, false), 9);
            }

            // Add Allocations Button to the Form.
            AddOKButton();
            AddCancelButton();
            AddButton(BxPPSLocalization.L.Allocations, UID_BTALLOCATIONS);

            base.InitializeComponent();
        }

        /// <summary>
        /// Hook for subclasses; the base adds nothing.
        /// </summary>
        protected virtual void InitializeAdditionalComponents(BxItemBox box)
        {
        }
        #endregion

        #region Private: ClearValues, LoadDataInGrid

        /// <summary>
        /// Loads the source record's features into the grid before the code and name are blanked.
        /// The grid needs the old code, so reversing these steps would load features for an empty
        /// code.
        /// </summary>
        protected override void OnDuplicate()
        {
            base.OnDuplicate();
            SetFieldsEditable(true);
            this.FormMode = BxFormMode.ADD;

            Freeze();
            myResourceFeaturesGrid.LoadDataForResourceCode(myResourceCodeItem.ValueAsString);
            this.myResourceCodeItem.ValueAsString = "";
            this.myResourceNameItem.ValueAsString = "";
            UnFreeze();
        }

        /// <summary>
        /// In the before phase the removal is refused with an error and the event is cancelled; the
        /// base handler is still called with the cancelled bubble event.
        /// </summary>
        public override void MenuEvent_Remove(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction)
            {
                App.ShowErrorText(L.RemovalIsntSupportedYet);
                bubbleEvent.Value = false;
            }
            base.MenuEvent_Remove(eventData, bubbleEvent);
        }

        public override void MenuEvent_Duplicate(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_Duplicate(eventData, bubbleEvent);
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            // The width increase is only applied when the form was built in code, not loaded from
            // an SRF definition. With increase = 80, each of the two folder tabs grows by 80 on
            // top of its built width.
            if (!this.LoadedFromSRF)
            {
                // increase width of form, because this type has more infos than standard-workcenter
                int increase = 80;

                if (ModuleSettings.MaCCEnabled && this.IsMaCCAllowed)
                {
                    Item pane = myResourceFeaturesPane.FolderItem;
                    pane.Width += increase;
                    Item pane2 = myCostAmountPane.FolderItem;
                    pane2.Width += increase;
                }
            }
            
            // Selects the features tab so it is the visible pane after loading.
            if (ModuleSettings.MaCCEnabled && this.IsMaCCAllowed)
                myResourceFeaturesPane.Folder.Select();
        }

        #endregion

        #region Public methods: MenuEvent, UserEvent...
        protected override Object CurrentDataRowPKValue
        {
            // Null when no record is loaded, for example after LoadDataForCode found no row.
            get
            {
                // The code is the PK of the resource table
                if (CurrentDataRow == null)
                    return null;
                else
                    return CurrentDataRow.Code;
            }
        }

        /// <summary>
        /// Hides the base property and casts the stored DataRow to IResourceRow. A null value
        /// passes through both casts, and a non-null value must be a DataRow for the setter's cast
        /// to succeed.
        /// </summary>
        protected new IResourceRow CurrentDataRow
        {
            get
            {
                return (IResourceRow) myCurrentDataRow;
            }
            set
            {
                myCurrentDataRow = (DataRow) value;
            }
        }

        /// <summary>
        /// Two round trips: the BLL first resolves the neighbouring record's code and sets
        /// resultType, then the row for that code is fetched by type.
        /// </summary>
        protected override DataRow NavigateRecord(Object pkValue, BxNavigationType type, out BxNavigationResultType resultType)
        {
            string resultCode = ConstBxApplication.BLLModulesManager.GetBLLModule().ResourceNavigate(ConstBxApplication.DBConnectionParams, this.ResourceType, type, pkValue, out resultType);
            return (DataRow) ConstBxApplication.BLLModulesManager.GetBLLModule().ResourceGetByCode(ConstBxApplication.DBConnectionParams, resultCode, this.ResourceType);
        }

        #endregion

        #region Protected members : LoadDataForForm, ClearPopulationPaneValues
        /// <summary>
        /// Add, find and OK mode all put the cursor on the resource code field.
        /// </summary>
        protected override String UIDToFocusInAddOrFindMode
        {
            get
            {
                return myResourceCodeItem.DataEntryItemUniqueID;
            }
        }
        protected override String UIDToFocusInOkMode
        {
            get
            {
                return myResourceCodeItem.DataEntryItemUniqueID;
            }
        }

        /// <summary>
        /// Hook for subclasses to fill their extra fields; it runs inside the frozen block, before
        /// the profit center and bin location are set.
        /// </summary>
        protected virtual void LoadAdditionalDataForDataRow(DataRow row)
        {
            // by default, do nothing.									
        }

        /// <summary>
        /// Fills every field from the row inside Freeze/UnFreeze. FormMode is saved and restored in
        /// finally, so the mode set by the caller (LoadDataForCode sets OK) survives the field
        /// writes even if one of them throws.
        /// </summary>
        protected override void LoadDataForDataRow(DataRow row)
        {
            base.LoadDataForDataRow(row);

            IResourceRow castedRow = (IResourceRow) row;

            //disable grid events 
            Freeze();

            BxFormMode oldMode = this.FormMode;

            try
            {
                SetUDSStringValue(myResourceCodeItem, castedRow.Code);
                SetUDSStringValue(myResourceNameItem, castedRow.Name);
                SetUDSStringValue(myPlanShiftModelItem, castedRow.ShiftModel);
                SetUDSBoolValue(myIsActiveCheckBox, castedRow.IsActive);
                SetUDSBoolValue(myIsUnlimitedCheckBox, castedRow.IsUnlimited);
                
                LoadAdditionalDataForDataRow(row);
                
                // Remembers the stored shift model so a later update can compare it with the
                // edited one.
                myOldPlanShiftModel = castedRow.ShiftModel;

                string profitCenterName = string.Empty;

                ProfitCenterRow profitCenter = null;
                // The profit center name is only looked up for a non-empty code; an unknown or
                // empty code leaves the name field empty.
                if (!BxUIComponentBase.IsEmpty(castedRow.ProfitCenterCode))
                    profitCenter = App.BLLModulesManager.GetBLLModule().ProfitCenterGetByCode(App.DBConnectionParams, castedRow.ProfitCenterCode);
                if (profitCenter != null)
                    profitCenterName = profitCenter.PrcNameSBO;
                myProfitCenterItem.SetValues(castedRow.ProfitCenterCode, profitCenterName);

                string binLocationName = string.Empty;

                BinLocationsRow binLocation = null;
                // The row holds the bin location's internal ID, but the form shows the bin
                // location's code, so the ID is resolved here. GetResourceFormDataIntoDataRowClone
                // maps the code back to the ID.
                if (!BxUIComponentBase.IsEmpty(castedRow.BinLocation))
                    binLocation = App.BLLModulesManager.GetBLLModule().BinLocationGetByID(App.DBConnectionParams, castedRow.BinLocation, true);
                if (binLocation != null)
                    binLocationName = binLocation.BinLocationCodeSBO;
                SetUDSStringValue(myBinLocationItem, binLocationName);

                myResourceFeaturesGrid.LoadDataForResourceCode(castedRow.Code);
                
                // Cost amounts are queried with the WORK_CENTER parent type and the resource code.
                if (ModuleSettings.MaCCEnabled && this.IsMaCCAllowed)
                    myCostAmountGrid.SetData(App.BLLModulesManager.GetBLLModule().MaCCCostAmountQuery(App.DBConnectionParams, BxPPSDataSets.BxPPSDataSet.MaCCCostAmountRow.ParentEnum.WORK_CENTER, castedRow.Code));

                SetFieldsEditable(false);

                TxUDFFormLoadFromDataBase(castedRow.Code);

                // The current row is replaced only after every step above succeeded; if one
                // throws, the previously loaded row stays current.
                myCurrentDataRow = row;
            }
            finally
            {
                //restore form mode
                FormMode = oldMode;
                
                //undo disabling (renew event enable counter)
                UnFreeze();
            }
        }
		#endregion        

        #region Protected methods: LoadFirstDataRowForFilter
        /// <summary>
        /// Acts only in FIND mode, only for picks on the code field, and only on the first picked
        /// row, whose code column is read by name and loaded.
        /// </summary>
        public override void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
        {
            base.OnCFLElementsPicked(result, context);
            if (this.FormMode == BxFormMode.FIND && context.ItemUID == this.myResourceCodeItem.DataEntryItemUniqueID && result.Rows.Count > 0)
            {					
                String resourceCode = result.Rows[0][this.ResourceTable.CodeColumn.ColumnName].ToString();
                //Load just that row
                LoadDataForCode(resourceCode);
            }
        }		        

        /// <summary>
        /// Results are ordered by code, so the record with the lowest code among the matches is
        /// loaded. An empty result only shows an error. A null result also cancels the event.
        /// </summary>
        protected virtual void LoadFirstDataRowForFilter(String filter, BxBubbleEvent bubbleEvent)
        {
            string orderByPart = BxCoreUtility.QDBColumnName(this.ResourceTable.CodeColumn);
            IResourceDataTable resourceTable = App.BLLModulesManager.GetBLLModule().ResourcesQuery(this.App.DBConnectionParams, this.ResourceType, filter, orderByPart);
            if (resourceTable != null)
            {
                int rowCount = resourceTable.Count;
                if (rowCount != 0)
                {
                    this.LoadDataForCode(((IResourceRow) resourceTable.Rows[0]).Code);
                }
                else
                {
                    this.App.ShowErrorText(L.NoMatchingRecordsFound);
                }
            }
            else
            {
                this.App.ShowErrorText(L.NoMatchingRecordsFound);
                bubbleEvent.Value = false;
            }
        }

        /// <summary>
        /// Runs in the after phase. A code containing "*", such as "WC*", opens the
        /// choose-from-list with that text as the filter. Otherwise, code, name, shift model and
        /// profit center are combined into one LIKE filter and the first match is loaded.
        /// </summary>
        public override void OnFindButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnFindButtonPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction == false)
            {
                String resourceCode = this.myResourceCodeItem.ValueAsString;
                String resourceName = this.myResourceNameItem.ValueAsString;
                String shiftModel = this.myPlanShiftModelItem.ValueAsString;
                String profitCenterNo = ((BxLabeledItem) this.myProfitCenterItem).ValueAsString;
                if (resourceCode.Contains("*"))
                {
                    DisplayResourceChooseFromList(this, this.myResourceCodeItem.DataEntryItemUniqueID, null, resourceCode, null);
                }
                else
                {
                    String queryFilter = BxCoreUtility.QueryFilterForFindWithLike(
                        this.ResourceTable.CodeColumn, resourceCode,
                        this.ResourceTable.NameColumn, resourceName,
                        this.ResourceTable.ShiftModelColumn, shiftModel,
                        this.ResourceTable.ProfitCenterCodeColumn, profitCenterNo
                    );
                    LoadFirstDataRowForFilter(queryFilter, bubbleEvent);
                }
            }
        }
        #endregion

        #region Load resource
        /// <summary>
        /// Virtual so subclasses can change how a single resource is fetched; LoadDataForCode goes
        /// through it.
        /// </summary>
        protected virtual IResourceRow ResourceGetByCode(String resourceCode)
        {
            return this.App.BLLModulesManager.GetBLLModule().ResourceGetByCode(this.App.DBConnectionParams, resourceCode, this.ResourceType);
        }

        /// <summary>
        /// A found code switches to OK mode before loading. A missing code switches to ADD and
        /// drops the current row, but it leaves the field values as they were.
        /// </summary>
        protected void LoadDataForCode(String resourceCode)
        {
            IResourceRow resourceRow = this.ResourceGetByCode(resourceCode);
            if (resourceRow != null)
            {
                FormMode = BxFormMode.OK;
                LoadDataForDataRow((DataRow) resourceRow);
            }
            else
            {
                FormMode = BxFormMode.ADD;
                CurrentDataRow = null;
            }
        }
		#endregion               

        #region Dynamic form update
        /// <summary>
        /// Only the key field is toggled: it stays locked while a stored record is shown and is
        /// opened for add, find and duplicate.
        /// </summary>
        private void SetFieldsEditable(bool editable)
        {
            this.myResourceCodeItem.Enable = editable;		// Key fields...
        }
        #endregion

        #region public event handlers
        /// <summary>
        /// In the before phase, the fields and grid are cleared, the code field is unlocked and a
        /// new resource defaults to active.
        /// </summary>
        public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_AddMode(eventData, bubbleEvent);
            if (eventData.BeforeAction && bubbleEvent.Value)
            {
                ClearValues();
                ((BxGrid) this.myResourceFeaturesGrid).Empty();
                this.SetFieldsEditable(true);

                //set new resources active
                myIsActiveCheckBox.ValueAsBool = true;
            }
            // the base's after phase empties the fields (EmptyAllBxPPSUserDataSources): a new resource is active again
            else if (!eventData.BeforeAction && bubbleEvent.Value)
                myIsActiveCheckBox.ValueAsBool = true;
        }

        /// <summary>
        /// Same reset as add mode, but without forcing the active flag, so find starts from the
        /// cleared defaults.
        /// </summary>
        public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_FindMode(eventData, bubbleEvent);
            if (eventData.BeforeAction && bubbleEvent.Value)
            {
                ClearValues();
                ((BxGrid) this.myResourceFeaturesGrid).Empty();
                SetFieldsEditable(true);
            }
        }
		#endregion

        #region public event handlers

        /// <summary>
        /// Handles the allocations button, the data collection button and the OK button, then
        /// always passes the event to the base handler.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if ((eventData.BeforeAction == false) && eventData.ItemUID == UID_BTALLOCATIONS)
            {
                // Allocations are shown only for a stored record, so ADD and FIND modes get a hint
                // instead.
                if (this.FormMode == BxFormMode.UPDATE || this.FormMode == BxFormMode.OK)
                {
                    String resourceCode = this.GetFieldValue(BxCoreUtility.GetNormalizedColumnName(this.ResourceTable.CodeColumn));
                    this.App.ServiceManager.UIFactory.NewFrm_ResourceAllocationView(resourceCode, this.ResourceType);
                }
                else
                {
                    App.ShowBlueText(L.FunctionIsAvailableInOKOrUpdateMode);
                }
            }

            if (eventData.BeforeAction == false && eventData.ItemUID == UID_BTPDCACTIVITIES)
            {
                App.ShowBlueText(L.FeatureNotImplemented);
            }

            if (eventData.BeforeAction && eventData.ItemUID == OKButtonID)
            {
                // In ADD mode a valid form is saved here in the before phase and the event keeps
                // bubbling, so the base handler continues. A failed validation cancels the OK
                // press.
                if (this.FormMode == BxFormMode.ADD)
                {
                    if (ValidateFields(false))
                        AddResource();
                    else
                        bubbleEvent.Value = false;
                }
                else if (this.FormMode == BxFormMode.UPDATE)
                {
                    if (ValidateFields(true))
                    {
                        // SwitchedToUnlimited comes from the grid. Answering Yes (button 1)
                        // deletes the resource's allocations and capacity segments now; answering
                        // No turns the unlimited check box back off, and the update still
                        // proceeds.
                        if (myResourceFeaturesGrid.SwitchedToUnlimited)
                        {
                            if (App.MessageBox(L.WorkCenterAllocationsCapSegsDeleteWarning,1,L.Yes,L.No) == 1)
                            {
                                IResourceDataTable resourceTbl;
                                IResourceRow resourceRow;

                                this.GetDataTableAndRowFromResource(out resourceTbl, out resourceRow);
                                if (resourceRow != null)
                                    App.BLLModulesManager.GetBLLModule().ResourceAllocationAndResourceCapacitySegmentsDeleteForUnlimitedWorkCenter(App.DBConnectionParams, resourceRow.Code);
                            }
                            else
                                myIsUnlimitedCheckBox.ValueAsBool = false;
                        }                    
                        // The update only runs while the event is still allowed. When the user
                        // confirms that switch, allocations and capacity segments are deleted
                        // before the update.
                        if(bubbleEvent.Value)
                            UpdateResource(bubbleEvent);                         
                    }
                    else
                        bubbleEvent.Value = false;
                }
            }

            // After a successful add, the form is emptied for the next entry.
            if (eventData.BeforeAction == false && eventData.ItemUID == OKButtonID && FormMode == BxFormMode.ADD)
            {
                ClearValues();
            }

            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        #endregion

        #region Form manipulation: Update, Add...
        /// <summary>
        /// The subclass builds the table and row from the form. The feature table is built with the
        /// add flag set, no delete table is passed, and the subclass's CostAmounts go with it.
        /// </summary>
        protected virtual void AddResource()
        {
            IResourceDataTable resourceTbl;
            IResourceRow resourceRow;

            GetDataTableAndRowFromResource(out resourceTbl, out resourceRow);
            App.BLLModulesManager.GetBLLModule().ResourceUpdate(App.DBConnectionParams, ResourceType, resourceTbl, myResourceFeaturesGrid.CreateTableForAddOrUpdate(resourceRow.Code, true), null, CostAmounts);
        }

		/// <summary>
		/// Asks for confirmation (1 is the Yes button). Only on Yes are the resource's allocations
		/// deleted and its capacity segments freed, and the method returns true. No leaves
		/// everything unchanged and returns false.
		/// </summary>
		protected virtual Boolean DeleteAllocationsAndSetProdOrdersAllocationStateToError(IResourceRow row)
		{
			if (App.MessageBox(L.WorkCenterAllocationsDeleteWarning, 1, L.Yes, L.No) == 1)
			{
				App.BLLModulesManager.GetBLLModule().ResourceAllocationDeleteAndResourceCapacitySegmentsSetFreeByResourceAllocationCodes(App.DBConnectionParams, ResourceType, row.Code, App.DIApplication);                
				return true;
			}
			else
				return false;
		}

        /// <summary>
        /// Shared between UpdateResource and OnShiftChangeRequestConfirmed: the callback has no
        /// parameters, so it reads the pending table and row from these fields, and they must be
        /// set before the reallocator runs.
        /// </summary>
        protected IResourceDataTable myUpdateTmpResourceTable;
        protected IResourceRow myUpdateTmpResourceRow;

        /// <summary>
        /// Deactivating a resource first requires confirmation to drop its allocations; declining
        /// cancels the OK press. The database write for an update in this class is in
        /// OnShiftChangeRequestConfirmed, handed to the reallocator as its callback. The event is
        /// always cancelled at the end, so the base OK handling does not run after this method.
        /// </summary>
        protected virtual void UpdateResource(BxBubbleEvent bubbleEvent)
        {
            IResourceDataTable resourceTbl;
            IResourceRow resourceRow;

            this.GetDataTableAndRowFromResource(out resourceTbl, out resourceRow);

            // Marks the row as added or modified so it is picked up as a change when the table is
            // saved.
            BxCoreUtility.SetRowStateAddedOrModified((DataRow) resourceRow, true);

            myUpdateTmpResourceTable = resourceTbl;
            myUpdateTmpResourceRow = resourceRow;
                        
            if (resourceRow.IsActive == false)
            {
                //Delete
                if (DeleteAllocationsAndSetProdOrdersAllocationStateToError(resourceRow) == false)
                {
                    bubbleEvent.Value = false;
                    return;
                }
            }

            // The reallocator gets the callback and is called with the flag set to true;
            // OnShiftChangeRequestConfirmed later calls it again with false and no callback.
            BusinessServiceFramework.BxPPSShiftReallocator bssReallocator = new BusinessServiceFramework.BxPPSShiftReallocator(App, OnShiftChangeRequestConfirmed);
            bssReallocator.UpdateResource(resourceRow, this, true, this.ResourceType);
                        
            bubbleEvent.Value = false;
        }

        protected virtual void ClearAdditionalValues()
        {
            //by default, do nothing.		
        }

        /// <summary>
        /// Resets every field to the defaults of a new resource: empty texts, active on, unlimited
        /// off. Freeze/UnFreeze in try/finally keeps the value changes from raising update events,
        /// even if a step throws.
        /// </summary>
        protected void ClearValues()
        {
            //desable update events (raised by the change of values in the form)
            Freeze();

            try {
                this.myResourceCodeItem.ValueAsString = "";
                this.myResourceNameItem.ValueAsString = "";
                this.myPlanShiftModelItem.ValueAsString = "";
                myBinLocationItem.ValueAsString = "";
                this.myProfitCenterItem.SetValues("", "");
                myIsActiveCheckBox.ValueAsBool = true;
                myIsUnlimitedCheckBox.ValueAsBool = false;

                this.ClearAdditionalValues();
                this.myResourceFeaturesGrid.ClearAll();

                // The cost amount grid exists only under MaCC, so it is cleared only then.
                if (ModuleSettings.MaCCEnabled && this.IsMaCCAllowed)
                    myCostAmountGrid.ClearAll();
            }
            finally
            {
                //undo disabling (renew event enable counter)
                 UnFreeze();
            }
        }

        #endregion

        #region Common functions
        /// <summary>
        /// Starts from a copy of the loaded row, when there is one, so columns without a form field
        /// keep their stored values, and then overwrites the edited columns.
        /// </summary>
        protected virtual void GetResourceFormDataIntoDataRowClone(IResourceRow row)
        {
            if (this.CurrentDataRow != null)
                BxCoreUtility.CloneRow((DataRow) this.CurrentDataRow, (DataRow) row);

            row.Code = myResourceCodeItem.ValueAsString;
            row.Name = myResourceNameItem.ValueAsString;

            row.ProfitCenterCode = ((BxLabeledItem) myProfitCenterItem).ValueAsString;
            row.ShiftModel = myPlanShiftModelItem.ValueAsString;

            row.BinLocationNameTrans = myBinLocationItem.ValueAsString;

            // The form holds the bin location's code, but the row stores its internal number. An
            // empty code sets 0. A code that is not found leaves the copied number unchanged;
            // ValidateFields rejects unknown codes before an add or update.
            if (!String.IsNullOrEmpty(row.BinLocationNameTrans))
            {
                BinLocationsRow binLocationRow = App.BLLModulesManager.GetMasterDataBLLModule().BinLocationGetByCode(App.DBConnectionParams, row.BinLocationNameTrans, true);
                if (binLocationRow != null)
                {
                    row.BinLocation = binLocationRow.InternalNumberSBO;
                }
            }
            else
            {
                row.BinLocation = 0;
            }

            row.IsActive = myIsActiveCheckBox.ValueAsBool;
            row.IsUnlimited = myIsUnlimitedCheckBox.ValueAsBool;
        }

        //Method called if inverval doesn´t change
        protected virtual void OnShiftChangeRequestConfirmed()
        {
            #region Get capacity shortterm planning interval
            /*
             * start of shortterm planning interval gets updated during query
             * we need it to recalculate interval
             */

            IResourceRow row = App.BLLModulesManager.GetBLLModule().ResourceGetByCode(App.DBConnectionParams, myUpdateTmpResourceRow.Code, this.ResourceType);
            // Re-reads the stored resource because its capacity dates may have changed since the
            // form loaded, and copies them into the pending row before it is written.
            myUpdateTmpResourceRow.FirstCapacityDate = row.FirstCapacityDate;
            myUpdateTmpResourceRow.LastCapacityDate = row.LastCapacityDate;

            #endregion

            // Writes the pending resource with the grid's update table (add flag false) and delete
            // table. Cost amounts are passed only when MaCC is active, otherwise null.
            App.BLLModulesManager.GetBLLModule().ResourceUpdate(App.DBConnectionParams, ResourceType, myUpdateTmpResourceTable, myResourceFeaturesGrid.CreateTableForAddOrUpdate(myUpdateTmpResourceRow.Code, false), myResourceFeaturesGrid.CreateTableForDelete(myUpdateTmpResourceRow.Code), (ModuleSettings.MaCCEnabled && this.IsMaCCAllowed) ? myCostAmountGrid.GetData() : null);                                            
            
            // Feature UDF data is saved only after the resource and feature rows are written.
            myResourceFeaturesGrid.SaveUDFData();
                        
            // Second reallocator pass on the saved row, with the flag false and no callback.
            BusinessServiceFramework.BxPPSShiftReallocator bssReallocator = new BusinessServiceFramework.BxPPSShiftReallocator(App, null);
            bssReallocator.UpdateResource(myUpdateTmpResourceRow, this, false, this.ResourceType);

            // The saved shift model becomes the new baseline for the next update, and the form
            // returns to OK mode.
            myOldPlanShiftModel = myUpdateTmpResourceRow.ShiftModel;
            FormMode = BxFormMode.OK;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows its own error. The order
        /// is shift model required, bin location code must exist, uniqueness, locked quantity, then
        /// the grid's unlimited rules.
        /// </summary>
        protected virtual Boolean ValidateFields(Boolean update)
        {
            if (BxUIComponentBase.IsEmpty(myPlanShiftModelItem.ValueAsString))
            {
                App.ShowErrorText(L.ShiftPlanCodeIsMissing);
                return false;
            }

            if (!string.IsNullOrEmpty(myBinLocationItem.ValueAsString))
            {
                BinLocationsRow bin = App.BLLModulesManager.GetBLLModule().BinLocationGetByCode(App.DBConnectionParams, myBinLocationItem.ValueAsString, false);
                if (bin == null)
                {
                    App.ShowErrorText(String.Format(L.BinLocationNotFoundForCode, myBinLocationItem.ValueAsString));
                    return false;
                }
            }

            // An add needs both code and name unused. An update only checks the name against other
            // codes, so the record's own name does not count as a clash.
            if (!update)
            {
                //Check uniqueness of Code
                IResourceDataTable dt = App.BLLModulesManager.GetBLLModule().ResourcesQuery(App.DBConnectionParams, this.ResourceType, BxCoreUtility.ClauseEQ(this.ResourceTable.CodeColumn, myResourceCodeItem.ValueAsString));
                if (dt != null && dt.Count > 0)
                {
                    App.ShowErrorText(L.CodeMustBeUnique);
                    return false;
                }
                dt = App.BLLModulesManager.GetBLLModule().ResourcesQuery(App.DBConnectionParams, this.ResourceType, BxCoreUtility.ClauseEQ(this.ResourceTable.NameColumn, myResourceNameItem.ValueAsString));
                if (dt != null && dt.Count > 0)
                {
                    App.ShowErrorText(L.NameMustBeUnique);
                    return false;
                }
            }
            else
            {
                IResourceDataTable dt = App.BLLModulesManager.GetBLLModule().ResourcesQuery(App.DBConnectionParams, this.ResourceType, BxCoreUtility.ClauseEQ(this.ResourceTable.NameColumn, myResourceNameItem.ValueAsString) + " AND " + BxCoreUtility.ClauseNE(this.ResourceTable.CodeColumn, myResourceCodeItem.ValueAsString));
                if (dt != null && dt.Count > 0)
                {
                    App.ShowErrorText(L.NameMustBeUnique);
                    return false;
                }
            }

            IResourceRow row = App.BLLModulesManager.GetBLLModule().ResourceGetByCode(App.DBConnectionParams, myResourceCodeItem.ValueAsString, this.ResourceType);

            if(row != null)
            {
                // The quantity cannot change once the resource has both capacity dates set. For
                // example, stored 2 and form 3 with both dates filled is rejected; with either
                // date empty the change is allowed.
                if (row.Quantity != myQuantityValue && !BxCoreUtility.IsEmpty(row.FirstCapacityDate)
                && !BxCoreUtility.IsEmpty(row.LastCapacityDate))
                {
                    App.ShowErrorText(L.CannotUpdateQuantityBecauseThisResourceHasAlreadyBeenUsed);
                    return false;
                }
            }

            // Last check: the feature grid decides whether its rows fit the current unlimited
            // setting.
            return this.myResourceFeaturesGrid.ValidateRowsForUnlimited(myIsUnlimitedCheckBox.ValueAsBool);
        }    
        #endregion
    }
}
