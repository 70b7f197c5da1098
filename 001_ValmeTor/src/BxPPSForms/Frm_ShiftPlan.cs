/*
 * Maintains shift plans (a code and a name) on a navigable form and lists each plan's years in a
 * read-only grid, with all reads and writes going through the BLL modules. Add, update, find,
 * remove and duplicate run through the base form's button and menu handlers, and each is guarded
 * by Validate or a mode check. Duplication is shared state: MenuEvent_Duplicate records the source
 * code and raises a flag, the Add handler passes that code to ShiftPlanAddOrUpdate, and the next
 * FormMode assignment through this class clears both. Years are edited in a separate year form,
 * opened from the add-new-year button or from a click on a grid year, with this form as its
 * parent. A code handed in before load is kept by PreInitialize and loaded in OnLoadCompleted.
 */
using System;
using System.Windows.Forms;

using BxLib;

using System.Data;
using BxPPSDataSets;
using BxLibCore;

using SAPbouiCOM;
using BxPPSLocalization;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    public class Frm_ShiftPlan : BxPPSFormDANavigable
    {
        public const String FORM_TYPE_CODE = "BXPPSShP";
        /// <summary>
        /// OpenShiftYearForm compares event ItemUID and ColUID against these two UIDs, so renaming
        /// them changes which clicks open the year form.
        /// </summary>
        public const String UID_GRID = "9SPYGrd";
        public const String UID_BUTTON_AddNewYear = "BtnANY";
        public const String UID_COL_Year = "Year";

        #region components

        protected BxGridDA myShiftPlanYearGrid;
        protected BxLabeledItem myShiftPlanCode;
        protected BxLabeledItem myShiftPlanName;
        #endregion

        /// <summary>
        /// Set only in PreInitialize. If it is still null when loading completes, the form opens in
        /// add mode instead of loading a plan.
        /// </summary>
        protected String myShiftPlanToLoad;

        public Frm_ShiftPlan(BxApplication app)
            : this(app, null)
        {
        }

        /// <summary>
        /// The code of the plan being copied, sent as the third argument of ShiftPlanAddOrUpdate
        /// when Add is pressed. It is empty unless a Duplicate menu came before.
        /// </summary>
        protected string myDuplicationBasedOnCode = "";

        /// <summary>
        /// True from the Duplicate menu until the next FormMode assignment through this class.
        /// While it is set, year forms cannot be opened.
        /// </summary>
        protected bool myInDuplicationState = false;

        /// <summary>
        /// The one-argument constructor passes null here, so the base receives no plan code.
        /// </summary>
        public Frm_ShiftPlan(BxApplication app, String shiftPlan)
            : base(app, FORM_TYPE_CODE, L.ShiftPlan, 500, 250, 1, null, shiftPlan)
        {

        }

        /// <summary>
        /// ExpectedBottomButtons is 3 to match the OK, Cancel and add-new-year buttons added below.
        /// The grid is made non-editable, so years change only through the year form. The base
        /// InitializeComponent runs last, after every component exists.
        /// </summary>
        public override void InitializeComponent()
        {
            ExpectedBottomButtons = 3;
            BxItemBox bx = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

            myShiftPlanCode = bx.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ShiftPlan.CodeColumn);
            myShiftPlanName =bx.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ShiftPlan.NameColumn);

            myShiftPlanYearGrid = new BxGridDA(App, this, new BxLayoutConditions(1, true, 5, false), UID_GRID, 9, false, null);

            myShiftPlanYearGrid.AddColumn(L.Year, UID_COL_Year, BoGridColumnType.gct_EditText, BoFieldsType.ft_Integer, 10, BoLinkedObject.lf_Items);
            myShiftPlanYearGrid.SetEditable(false);

            AddOKButton();
            AddCancelButton();

            AddButton(L.AddNewYear, UID_BUTTON_AddNewYear);
            base.InitializeComponent();
        }

        /// <summary>
        /// Returns whatever the code field holds, which in add mode may be blank or not yet saved.
        /// </summary>
        public String GetShiftPlanCode()
        {
            return myShiftPlanCode.ValueAsString;
        }

        protected override string UIDToFocusInAddOrFindMode
        {
            get { return myShiftPlanCode.DataEntryItemUniqueID; }
        }

        protected override string UIDToFocusInOkMode
        {
            get { return myShiftPlanName.DataEntryItemUniqueID; }
        }

        protected override object CurrentDataRowPKValue
        {
            // Navigation uses the row's Code as the key. It is null while no row is loaded, for
            // example after LoadShiftPlan falls back to add mode.
            get { return CurrentDataRow == null ? null : CurrentDataRow.Code; }
        }

        protected override void LoadDataForDataRow(DataRow row)
        {
            base.LoadDataForDataRow(row);
            BxPPSDataSet.ShiftPlanRow sp = (BxPPSDataSet.ShiftPlanRow)row;
            Freeze();

            // The mode is saved here and put back in the finally block, so the mode the caller
            // chose (OK mode in LoadShiftPlan) holds after the fields are filled, even if an
            // exception is thrown. Because the restore goes through the overridden setter, loading
            // also ends any duplication.
            BxFormMode formMode = FormMode;

            try
            {
                // The code must be written before RefreshGrid, because RefreshGrid queries years
                // for the code currently in that field.
                myShiftPlanCode.ValueAsString = sp.Code;
                myShiftPlanName.ValueAsString = sp.Name;
                RefreshGrid();
                // The code is the key, so it becomes read-only once a stored row is shown.
                SetFieldsEditable(false);
                myCurrentDataRow = row;
            }
            finally
            {
                FormMode = formMode;
                UnFreeze();
            }
        }

        protected BxPPSDataSet.ShiftPlanRow CurrentDataRow
        {
            get { return (BxPPSDataSet.ShiftPlanRow)myCurrentDataRow; }
            set { myCurrentDataRow = value; }
        }

        protected override DataRow NavigateRecord(object pkValue, BxNavigationType type, out BxNavigationResultType resultType)
        {
            // Two round trips are made. The first finds the code of the neighbouring record for
            // the navigation type and reports the result type, and the second fetches the full row
            // for that code.
            string newCode = App.BLLModulesManager.GetBLLModule().ShiftPlanNavigate(App.DBConnectionParams, type, pkValue, out resultType);
            return App.BLLModulesManager.GetBLLModule().ShiftPlanGetByCode(App.DBConnectionParams, newCode);
        }

        public void LoadShiftPlan(String code)
        {
            BxPPSDataSet.ShiftPlanRow row = App.BLLModulesManager.GetBLLModule().ShiftPlanGetByCode(App.DBConnectionParams, code);
            // If a row is found, the form switches to OK mode before loading. Otherwise it drops
            // to add mode and clears the current row, but the field contents are left as they
            // were.
            if (row != null)
            {
                FormMode = BxFormMode.fm_OK_MODE;
                LoadDataForDataRow(row);
            }
            else
            {
                FormMode = BxFormMode.fm_ADD_MODE;
                CurrentDataRow = null;
            }
        }

        private void SetFieldsEditable(bool editable)
        {
            // Only the code field is toggled. The name field stays editable in every mode.
            myShiftPlanCode.Enable = editable;
        }

        public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_AddMode(eventData, bubbleEvent);
            OnGoingToAddOrFindMode();
        }

        public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_FindMode(eventData, bubbleEvent);
            OnGoingToAddOrFindMode();
        }

        /// <summary>
        /// Unlocks the code field and blanks both fields. Clearing the code also makes a later
        /// parameterless RefreshGrid query with an empty code.
        /// </summary>
        protected virtual void OnGoingToAddOrFindMode()
        {
            SetFieldsEditable(true);
            myShiftPlanName.ValueAsString = "";
            myShiftPlanCode.ValueAsString = "";
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Acts only before the action. The year form needs a saved plan (OK or update mode),
            // no duplication in progress, and at least one shift day type. A year of -1 is passed
            // when a new year is being added, unlike a clicked row's real year.
            if (eventData.BeforeAction && eventData.ItemUID == UID_BUTTON_AddNewYear)
            {
                if (FormMode == BxFormMode.fm_OK_MODE
                 || FormMode == BxFormMode.fm_UPDATE_MODE)
                {
                    if (myInDuplicationState)
                    {
                        App.ShowErrorText(L.FinishDuplicationFirstWithAddButtonBeforeAddingNewYears);
                    }
                    else
                    {
                        BxPPSDataSet.ShiftDayTypeDataTable sdt = App.BLLModulesManager.GetMasterDataBLLModule().ShiftDayTypeQuery(App.DBConnectionParams, null);
                        if (sdt != null && sdt.Count > 0)
                        {
                            String newShiftPlanToLoad = GetShiftPlanCode();
                            DisableForServerForm(App.ServiceManager.UIFactory.NewFrm_ShiftPlanYear(newShiftPlanToLoad, -1, this));
                        }
                        else
                            App.ShowBlueText(L.NoShiftDayTypesDefined);
                    }
                }
                else
                    App.ShowErrorText(L.FunctionIsAvailableInOKOrUpdateMode);
            }
            // The base handler runs for every pressed item, including this button, even when a
            // message was shown.
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        public override void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnAddButtonPressed(eventData, bubbleEvent);
            // A failed validation cancels the add by setting bubbleEvent to false. After a
            // successful save, the fields are cleared and the year grid is emptied, ready for the
            // next entry.
            if (eventData.BeforeAction)
            {
                if (Validate(false))
                {
                    BxPPSDataSet.ShiftPlanDataTable sPlanTable = BxPPSDataSet.Me.NewShiftPlanDataTable();
                    BxPPSDataSet.ShiftPlanRow sCopy = sPlanTable.NewShiftPlanRow();
                    sCopy.Code = myShiftPlanCode.ValueAsString;
                    sCopy.Name = myShiftPlanName.ValueAsString;
                    sPlanTable.Rows.Add(sCopy);
                    // myDuplicationBasedOnCode is empty for a plain add. After Duplicate, it
                    // carries the source plan's code.
                    App.BLLModulesManager.GetBLLModule().ShiftPlanAddOrUpdate(App.DBConnectionParams, sPlanTable, myDuplicationBasedOnCode);
                    OnGoingToAddOrFindMode();
                    myShiftPlanYearGrid.Empty();
                }
                else
                    bubbleEvent.Value = false;
            }
        }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            if(instanceParam!=null)
                myShiftPlanToLoad = instanceParam.ToString();
        }
        public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnUpdateButtonPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                if (Validate(true))
                {
                    BxPPSDataSet.ShiftPlanDataTable sPlanTable = BxPPSDataSet.Me.NewShiftPlanDataTable();
                    BxPPSDataSet.ShiftPlanRow sCopy = sPlanTable.NewShiftPlanRow();
                    sCopy.Code = myShiftPlanCode.ValueAsString;
                    sCopy.Name = myShiftPlanName.ValueAsString;
                    sPlanTable.Rows.Add(sCopy);
                    // A row just added to a table is in the Added state. This helper call with
                    // true sets the state before the save, and null is passed as the duplication
                    // source.
                    BxCoreUtility.SetRowStateAddedOrModified(sCopy, true);
                    App.BLLModulesManager.GetBLLModule().ShiftPlanAddOrUpdate(App.DBConnectionParams, sPlanTable, null);
                }
                else
                    bubbleEvent.Value = false;
            }
        }

        public override void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
        {
            base.OnCFLElementsPicked(result, context);
            // Only a choose-from-list on the code field in find mode loads a plan. The code is
            // taken from the first picked row's Code column.
            if (FormMode == BxFormMode.fm_FIND_MODE && context.ItemUID == myShiftPlanCode.DataEntryItemUniqueID && result.Rows.Count > 0)
            {
                String resultingCode = result.Rows[0][BxPPSDataSet.Me.ShiftPlan.CodeColumn.ColumnName].ToString();
                LoadShiftPlan(resultingCode);
            }
        }

        public override void OnFindButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnFindButtonPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                String code = myShiftPlanCode.ValueAsString;
                String name = myShiftPlanName.ValueAsString;

                // A code with a wildcard, such as "SP*", opens the choose-from-list with that
                // pattern, and the pick then arrives in OnCFLElementsPicked. A code such as "SP1"
                // is instead used with the name in a LIKE filter.
                if (code.Contains("*"))
                {
                    App.ServiceManager.UIFactory.NewCFL_ShiftPlan(this, myShiftPlanCode.DataEntryItemUniqueID, code);
                }
                else
                {
                    BxPPSDataSet.ShiftPlanDataTable dtss = BxPPSDataSet.Me.ShiftPlan;
                    String queryFilter = BxCoreUtility.QueryFilterForFindWithLike(dtss.CodeColumn, code,
                        dtss.NameColumn, name);

                    BxPPSDataSet.ShiftPlanDataTable items = App.BLLModulesManager.GetBLLModule().ShiftPlanQuery(App.DBConnectionParams, queryFilter);
                    if (items != null)
                    {
                        int len = items.Count;
                        // With several matches, only the first one, items[0], is loaded. A null
                        // result also cancels the event, while an empty result only shows a
                        // message.
                        if (len == 0)
                        {
                            App.ShowErrorText(L.NoMatchingRecordsFound);
                        }
                        else
                        {
                            LoadShiftPlan(items[0].Code);
                        }
                    }
                    else
                    {
                        App.ShowErrorText(L.NoMatchingRecordsFound);
                        bubbleEvent.Value = false;
                    }
                }
            }
        }

        public override BxFormMode FormMode
        {
            get
            {
                return base.FormMode;
            }
            set
            {
                // Any mode change set through this property ends duplication, which is why
                // MenuEvent_Duplicate writes base.FormMode directly.
                if (myInDuplicationState)
                {
                    myInDuplicationState = false;
                    myDuplicationBasedOnCode = "";
                }

                base.FormMode = value;
            }
        }

        public void NewYearAddedOrUpdated()
        {
            // Reloads the year grid for the code currently in the code field.
            RefreshGrid();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            if(myShiftPlanToLoad!=null){
                LoadShiftPlan(myShiftPlanToLoad);
            }
            else{
                FormMode = BxFormMode.fm_ADD_MODE;
                // In add mode, matrix row menus are turned off because the grid is read-only, and
                // Duplicate and Remove are turned on.
                EnableMatrixAddRowMenu = false;
                EnableMatrixDeleteRowMenu = false;
                EnableDuplicateMenu = true;
                EnableRemoveMenu = true;
                RefreshGrid();
            }
        }

        public override void MenuEvent_Duplicate(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Acts only before the action and only if nothing has cancelled it yet. The base
            // handler is not called, and the default duplicate handling is cancelled at the end.
            if (bubbleEvent.Value && eventData.BeforeAction)
            {
                myDuplicationBasedOnCode = myShiftPlanCode.ValueAsString;
                myInDuplicationState = true;
                SetFieldsEditable(true);
                // base.FormMode is used to skip this class's setter, which would reset the
                // duplication state that was just set.
                base.FormMode = BxFormMode.fm_ADD_MODE;
                // The source plan's years are loaded before OnGoingToAddOrFindMode blanks the code
                // field. In the other order, the query would run with an empty code.
                RefreshGrid(myDuplicationBasedOnCode);
                OnGoingToAddOrFindMode();
                
                bubbleEvent.Value = false;
            }
        }

        public override void MenuEvent_Remove(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction)
            {
                // Removal is refused unless a saved plan is shown unchanged (OK mode), or while
                // any reference to the plan exists.
                if (FormMode != BxFormMode.fm_OK_MODE)
                {
                    App.ShowErrorText(L.RemoveIsOnlyAvailableInOKMode);
                    bubbleEvent.Value = false;
                }
                else
                {
                    bool hasBlocking;
                    bool hasReferences = App.BLLModulesManager.GetMasterDataBLLModule().ShiftPlanIsReferenced(App.DBConnectionParams, myShiftPlanCode.ValueAsString, out hasBlocking);

                    if (hasReferences)
                    {
                        App.ShowErrorText(L.CannotRemoveThisShiftPlanBecauseItsReferencedByAtLeastOneWorkCenter);
                        bubbleEvent.Value = false;
                    }
                }
            }
            // The base handler runs in every case and receives bubbleEvent, which may already have
            // been cancelled above.
            base.MenuEvent_Remove(eventData, bubbleEvent);
        }

        protected override bool OnRemove()
        {
            // The base result is returned whatever happens. The BLL delete is always attempted
            // afterwards, using the code still in the field.
            bool ret = base.OnRemove();
            String code = myShiftPlanCode.ValueAsString;
            App.BLLModulesManager.GetMasterDataBLLModule().ShiftPlanDeleteByCode(App.DBConnectionParams, code);
            OnGoingToAddOrFindMode();
            // The form ends in find mode with blank fields. Because the setter is used, any
            // duplication state is cleared as well.
            FormMode = BxFormMode.fm_FIND_MODE;
            return ret;
        }

        /// <summary>
        /// Checks run in this order: code present, name present, name unique, then code unique (add
        /// only). The first failure shows its message and returns false.
        /// </summary>
        protected bool Validate(bool isUpdate)
        {
            if (BxUIComponentBase.IsEmpty(myShiftPlanCode.ValueAsString))
            {
                App.ShowErrorText(L.ShiftPlanCodeIsMissing);
                return false;
            }
            else if(BxUIComponentBase.IsEmpty(myShiftPlanName.ValueAsString))
            {
                App.ShowErrorText(L.ShiftPlanNameIsMissing);
                return false;
            }
            else
            {
                // Uniqueness of the name is checked when adding and updating, where on update the
                // plan's own name is allowed. Uniqueness of the code is checked only when adding,
                // because on update the code field is read-only.
                BxPPSDataSet.ShiftPlanRow spr = App.BLLModulesManager.GetBLLModule().ShiftPlanGetByName(App.DBConnectionParams, myShiftPlanName.ValueAsString);
                // For example, updating plan "P1" with a name that only "P1" has passes, because
                // the codes are equal. The same name owned by "P2" fails, and when adding, any
                // existing owner fails.
                if (spr != null && (!isUpdate || spr.Code != myShiftPlanCode.ValueAsString))
                {
                    App.ShowErrorText(L.NameMustBeUnique);
                    return false;
                }

                if (!isUpdate)
                {
                    spr = App.BLLModulesManager.GetBLLModule().ShiftPlanGetByCode(App.DBConnectionParams, myShiftPlanCode.ValueAsString);
                    if (spr != null)
                    {
                        App.ShowErrorText(L.CodeMustBeUnique);
                        return false;
                    }

                }

                return true;
            }
        }

        protected void RefreshGrid(string code)
        {
            Freeze();
            try
            {
                System.Data.DataTable couples = App.BLLModulesManager.GetBLLModule().ShiftPlanYearQuery(App.DBConnectionParams, code);
                // The grid gets one row per result row, and each row's first column is written as
                // text into the Year cell at the same index. For example, three years fill rows 0,
                // 1 and 2.
                myShiftPlanYearGrid.InitRows(couples.Rows.Count);
                SBODataTableDA dtd = myShiftPlanYearGrid.GetDataTableData();
                int i = 0;
                
                foreach (DataRow coupleDr in couples.Rows)
                {
                    dtd.SetValueString(i, UID_COL_Year, coupleDr[0].ToString());
                    i++;
                }

                // The edited data table is written back before the columns are resized, so the
                // widths fit the new values.
                myShiftPlanYearGrid.SetDataTableData(dtd);
                myShiftPlanYearGrid.AutoResizeColumnsAndSetRowHeadersWidth();
            }
            finally
            {
                UnFreeze();
            }
        }

        protected void RefreshGrid()
        {
            RefreshGrid(myShiftPlanCode.ValueAsString);
        }

        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            OpenShiftYearForm(eventData);
            // The default link action is always cancelled. The year form opens only for the Year
            // column of this grid.
            bubbleEvent.Value = false;
        }

        protected void OpenShiftYearForm(BxItemEvent eventData)
        {
            if (eventData.ItemUID == UID_GRID && eventData.ColUID == UID_COL_Year && eventData.BeforeAction)
            {
                // The year is read from the clicked row's cell and cast to int.
                int year = (int)myShiftPlanYearGrid.AsGridDataTableColumns.Item(UID_COL_Year).Cells.Item(eventData.Row).Value;
                if (myInDuplicationState)
                {
                    App.ShowErrorText(L.FinishDuplicationFirstWithAddButtonBeforeModifyingYears);
                }
                else
                {
                    String shiftPlanCode = GetShiftPlanCode();
                    // The plan code and the real year are passed, with this form as parent, so
                    // that NewYearAddedOrUpdated can refresh the grid.
                    DisableForServerForm(App.ServiceManager.UIFactory.NewFrm_ShiftPlanYear(shiftPlanCode, year, this));
                }
            }
        }

        public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_DoubleClick(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                // A negative row index is filtered out here. Only the column is checked at this
                // point, and OpenShiftYearForm checks the item UID.
                if (eventData.ColUID == UID_COL_Year && eventData.Row >= 0)
                {
                    OpenShiftYearForm(eventData);
                }
            }
        }
    }
}
