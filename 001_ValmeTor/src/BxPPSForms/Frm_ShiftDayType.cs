/*
 * Maintains shift day types through a form: a code, a name, six read-only duration totals shown as
 * day.hh:mm, and a grid of shifts. Records are fetched by code from the BLL module through
 * navigation, through a find with like-filters, or through a choose-from-list when the typed code
 * contains '*'. Loading fills the fields, the totals and the grid, and locks the code field. Add
 * and update both validate the fields, then build a one-row ShiftDayType table from the fields and
 * the stored second totals. Add saves at once. Update hands the grid rows to BxPPSShiftReallocator
 * with a callback, and only that callback, OnShiftChangeRequestConfirmed, writes the pending
 * tables, reallocates shift periods and reloads the record. Removal needs OK mode and a code that
 * is not referenced elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.UISupport;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    public class Frm_ShiftDayType : BxPPSFormDANavigable, BxIChooseFromListClient
    {
        public const string FORM_TYPE_CODE = "BXPPSShf";

        /// <summary>
        /// Code to open once loading completes. PreInitialize sets it from the instance parameter,
        /// and OnLoadCompleted passes it to LoadDataForCode.
        /// </summary>
        protected string myShiftDayTypeToLoad;

        protected BxLabeledItem myShiftDayTypeCode;
        protected BxLabeledItem myShiftDayTypeName;
        protected BxLabeledItem myTotalProductiveTimeItem;
        protected BxLabeledItem myTotalUnproductiveTimeItem;
        protected BxLabeledItem myTotalOvertimeItem;
        protected BxLabeledItem myTotalTimeItem;
        protected BxLabeledItem myTotalWithOvertimeItem;
        protected BxLabeledItem myTotalGapItem;
        /// <summary>
        /// Raw second values behind the six read-only total fields. SetTime and DeleteTimes set
        /// them, and add or update copies them into the saved ShiftDayType row.
        /// </summary>
        protected int myTotalProductiveTimeSeconds;
        protected int myTotalUnproductiveTimeSeconds;
        protected int myTotalOvertimeSeconds;
        protected int myTotalTimeSeconds;
        protected int myTotalWithOvertimeSeconds;
        protected int myTotalGapSeconds;

        protected Grd_Shifts myShiftGrid;

        /// <summary>
        /// Pending tables kept by OnUpdateButtonPressed. The parameterless
        /// OnShiftChangeRequestConfirmed callback reads them back from here to save the update.
        /// </summary>
        protected BxPPSDataSet.ShiftDataTable myRowsToAddOrUpdateTmp;
        protected BxPPSDataSet.ShiftDataTable myRowsToDeleteTmp;
        protected BxPPSDataSet.ShiftDayTypeDataTable myUpdateTmpShiftDayTypeTable;

        protected string myLastCode;

        #region Public properties

        /// <summary>
        /// Direct accessors to the stored totals. Setting one changes only the stored value, not
        /// the text shown in its field.
        /// </summary>
        public int TotalProductiveTimeSeconds
        {
            get { return myTotalProductiveTimeSeconds; }
            set { myTotalProductiveTimeSeconds = value; }
        }

        public int TotalUnproductiveTimeSeconds
        {
            get { return myTotalUnproductiveTimeSeconds; }
            set { myTotalUnproductiveTimeSeconds = value; }
        }

        public int TotalOvertimeSeconds
        {
            get { return myTotalOvertimeSeconds; }
            set { myTotalOvertimeSeconds = value; }
        }

        public int TotalTimeSeconds
        {
            get { return myTotalTimeSeconds; }
            set { myTotalTimeSeconds = value; }
        }

        public int TotalWithOvertimeSeconds
        {
            get { return myTotalWithOvertimeSeconds; }
            set { myTotalWithOvertimeSeconds = value; }
        }

        public int TotalGapSeconds
        {
            get { return myTotalGapSeconds; }
            set { myTotalGapSeconds = value; }
        }

        /// <summary>
        /// Expose the read-only total fields so other code can read or change what they show.
        /// </summary>
        public BxLabeledItem TotalProductiveTimeItem
        {
            get { return this.myTotalProductiveTimeItem; }
        }

        public BxLabeledItem TotalUnProductiveTimeItem
        {
            get { return this.myTotalUnproductiveTimeItem; }
        }

        public BxLabeledItem TotalOvertimeItem
        {
            get { return this.myTotalOvertimeItem; }
        }

        public BxLabeledItem TotalTimeItem
        {
            get { return this.myTotalTimeItem; }
        }

        public BxLabeledItem TotalWithOvertimeItem
        {
            get { return this.myTotalWithOvertimeItem; }
        }

        public BxLabeledItem TotalGapItem
        {
            get { return this.myTotalGapItem; }
        }

        #endregion //Public properties

        /// <summary>
        /// Opens the form with a null shift day type code. OnLoadCompleted then looks up null, and
        /// when no row comes back the form starts in add mode.
        /// </summary>
        public Frm_ShiftDayType(BxApplication app)
            : this(app, null)
        {
        }

        public Frm_ShiftDayType(BxApplication app, string shiftDayType)
            : base(app, FORM_TYPE_CODE, L.ShiftDayType, 600, 300, 2, null, shiftDayType)
        {
        }

        /// <summary>
        /// Lays out the code and name box, two boxes of three disabled total fields, the shift grid
        /// and the OK/Cancel buttons. The totals are disabled because they only display values
        /// derived from the loaded row.
        /// </summary>
        public override void InitializeComponent()
        {
            //ShiftDayTypeCode and ShiftDayTypeName
            BxItemBox TopBox = new BxItemBox(this.App, this, new BxLayoutConditions(1, true, 5, false));
            myShiftDayTypeCode = TopBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ShiftDayType.CodeColumn);
            myShiftDayTypeName = TopBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ShiftDayType.NameColumn);

            TopBox = new BxItemBox(this.App, this, false, false, 0.4, new BxLayoutConditions(1, true, 5, false));
            myTotalProductiveTimeItem = TopBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ShiftDayType.ConvertedTotalProductiveTimeTransColumn);
            myTotalProductiveTimeItem.Enable = false;
            myTotalUnproductiveTimeItem = TopBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ShiftDayType.ConvertedTotalUnproductiveTimeTransColumn);
            myTotalUnproductiveTimeItem.Enable = false;
            myTotalOvertimeItem = TopBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ShiftDayType.ConvertedTotalOvertimeTransColumn);
            myTotalOvertimeItem.Enable = false;

            BxItemBox SecondLeftBox = new BxItemBox(this.App, this, false, false, 0.4, new BxLayoutConditions(1, false, 5, true));
            myTotalTimeItem = SecondLeftBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ShiftDayType.ConvertedTotalTimeTransColumn);
            myTotalTimeItem.Enable = false;
            myTotalWithOvertimeItem = SecondLeftBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ShiftDayType.ConvertedTotalTimeWithOvertimeTransColumn);
            myTotalWithOvertimeItem.Enable = false;
            myTotalGapItem = SecondLeftBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ShiftDayType.ConvertedTotalGapTransColumn);
            myTotalGapItem.Enable = false;

            //Main Grid
            myShiftGrid = new Grd_Shifts(
                this.App, this, new BxLayoutConditions(2, true, 5, false), 9);


            AddOKButton();
            AddCancelButton();

            base.InitializeComponent();

            EnableDuplicateMenu = true;
            EnableRemoveMenu = true;
        }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);//MUST LEAVE THIS CALL HERE
            // Stores the parameter's string form only when one was given, so a null parameter
            // leaves nothing to load.
            if (instanceParam != null) myShiftDayTypeToLoad = instanceParam.ToString();
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            // A form that finished loading without a current row opens ready for a new entry.
            if (myCurrentDataRow == null) this.FormMode = BxFormMode.fmAdd;
        }

        /// <summary>
        /// The Code of the current row serves as its key for navigation, or null when no row is
        /// loaded.
        /// </summary>
        protected override object CurrentDataRowPKValue
        {
            get
            {
                if (this.CurrentDataRow == null) return null;
                return CurrentDataRow.Code;
            }
        }

        protected BxPPSDataSet.ShiftDayTypeRow CurrentDataRow
        {
            get { return (BxPPSDataSet.ShiftDayTypeRow)myCurrentDataRow; }
            set { myCurrentDataRow = value; }
        }

        /// <summary>
        /// Works in two steps: the navigate call returns the code of the target record, and a
        /// second call fetches the full row for that code.
        /// </summary>
        protected override DataRow NavigateRecord(object pkValue, BxNavigationType type, out BxNavigationResultType resultType)
        {
            string response = App.BLLModulesManager.GetBLLModule().ShiftDayTypeNavigate(App.DBConnectionParams, type, pkValue, out resultType);
            return App.BLLModulesManager.GetBLLModule().ShiftDayTypeGetByCode(App.DBConnectionParams, response);
        }


        /// <summary>
        /// Reads each total from the current row, using 0 when IsEmpty reports it empty, and shows
        /// it through SetTime. With no current row, every total shows 00:00. The with-overtime
        /// total is computed here as TotalTime plus TotalOvertime, not read from the row: 28800 +
        /// 3600 = 32400, shown as "09:00".
        /// </summary>
        public void DisplayTotalTimes()
        {
            int totalTimeSeconds = 0;
            int totalPTSeconds = 0;
            int totalUTSeconds = 0;
            int totalOTSeconds = 0;
            int totalTimeWOTSeconds = 0;
            int totalGapSeconds = 0;

            if (CurrentDataRow != null)
            {
                totalTimeSeconds = IsEmpty(CurrentDataRow.TotalTime) ? 0 : CurrentDataRow.TotalTime;
                totalPTSeconds = IsEmpty(CurrentDataRow.TotalProductiveTime) ? 0 : CurrentDataRow.TotalProductiveTime;
                totalUTSeconds = IsEmpty(CurrentDataRow.TotalUnproductiveTime) ? 0 : CurrentDataRow.TotalUnproductiveTime;
                totalOTSeconds = IsEmpty(CurrentDataRow.TotalOvertime) ? 0 : CurrentDataRow.TotalOvertime;
                totalTimeWOTSeconds = totalTimeSeconds + totalOTSeconds;
                totalGapSeconds = IsEmpty(CurrentDataRow.TotalGap) ? 0 : CurrentDataRow.TotalGap;
            }

            myTotalTimeSeconds = SetTime(myTotalTimeItem, totalTimeSeconds);
            myTotalProductiveTimeSeconds = SetTime(myTotalProductiveTimeItem, totalPTSeconds);
            myTotalUnproductiveTimeSeconds = SetTime(myTotalUnproductiveTimeItem, totalUTSeconds);
            myTotalOvertimeSeconds = SetTime(myTotalOvertimeItem, totalOTSeconds);
            myTotalWithOvertimeSeconds = SetTime(myTotalWithOvertimeItem, totalTimeWOTSeconds);
            myTotalGapSeconds = SetTime(myTotalGapItem, totalGapSeconds);
        }

        /// <summary>
        /// Writes the formatted text into the field and returns the same seconds, so callers can
        /// store the value in one expression.
        /// </summary>
        public int SetTime(BxLabeledItem item, int seconds)
        {
            item.DataEntryAsEditText.Value = ConvertTimeToString(seconds);
            return seconds;
        }


        /// <summary>
        /// Blanks the code, name, totals and grid. The add handler calls it after a successful save
        /// so the form is ready for the next entry.
        /// </summary>
        protected void ClearValues()
        {
            this.myShiftDayTypeCode.DataEntryAsEditText.Value = "";
            this.myShiftDayTypeName.DataEntryAsEditText.Value = "";

            DeleteTimes();
        }
        /// <summary>
        /// Empties the total fields rather than showing 00:00, resets every stored total to 0, and
        /// clears the shift grid.
        /// </summary>
        protected void DeleteTimes()
        {
            myTotalTimeItem.DataEntryAsEditText.Value = "";
            myTotalTimeSeconds = 0;
            myTotalProductiveTimeItem.DataEntryAsEditText.Value = "";
            myTotalProductiveTimeSeconds = 0;
            myTotalUnproductiveTimeItem.DataEntryAsEditText.Value = "";
            myTotalUnproductiveTimeSeconds = 0;
            myTotalOvertimeItem.DataEntryAsEditText.Value = "";
            myTotalOvertimeSeconds = 0;
            myTotalWithOvertimeItem.DataEntryAsEditText.Value = "";
            myTotalWithOvertimeSeconds = 0;
            myTotalGapItem.DataEntryAsEditText.Value = "";
            myTotalGapSeconds = 0;

            myShiftGrid.ClearAll();
        }

        /// <summary>
        /// Splits seconds into days, hours and minutes and drops leftover seconds. Hours and
        /// minutes are zero-padded, and the day part appears only when it is above 0. Example:
        /// 93784 gives 1 day, 7384 left, 2 hours, 184 left, 3 minutes, so "1.02:03". 3000 gives
        /// "00:50".
        /// </summary>
        protected string ConvertTimeToString(int seconds)
        {
            int day = seconds / (60 * 60 * 24);
            int hours = (seconds - day * (60 * 60 * 24)) / (60 * 60);
            int minutes = (seconds - day * (60 * 60 * 24) - hours * (60 * 60)) / 60;

            string dayString = BxCoreUtility.IntToString(day);
            string hoursString = (hours < 10 ? "0" : "") + BxCoreUtility.IntToString(hours);
            string minutesString = (minutes < 10 ? "0" : "") + BxCoreUtility.IntToString(minutes);
            return (day > 0 ? dayString + "." : "") + hoursString + ":" + minutesString;
        }

        /// <summary>
        /// In add, find and OK mode alike, focus goes to the code field.
        /// </summary>
        protected override string UIDToFocusInAddOrFindMode
        {
            get
            {
                return myShiftDayTypeCode.DataEntryItem.UniqueID;
            }
        }

        protected override string UIDToFocusInOkMode
        {
            get
            {
                return myShiftDayTypeCode.DataEntryItem.UniqueID;
            }
        }


        /// <summary>
        /// Fills the code, name, totals and grid for the row and locks the code field so the key
        /// cannot be edited. FormMode is captured first and restored in the finally block, so
        /// setting field values cannot leave the form in a different mode, even when a step throws.
        /// Freeze and UnFreeze enclose the field updates.
        /// </summary>
        protected override void LoadDataForDataRow(DataRow row)
        {
            base.LoadDataForDataRow(row);

            BxPPSDataSet.ShiftDayTypeRow theRow = (BxPPSDataSet.ShiftDayTypeRow)row;

            this.Freeze();
            BxFormMode myMode = this.FormMode;

            try
            {
                SetUDSStringValue(myShiftDayTypeCode, theRow.Code);
                SetUDSStringValue(myShiftDayTypeName, theRow.Name);

                DisplayTotalTimes();
                myShiftGrid.LoadDataForShiftDayType(theRow.Code);
                SetFieldsEditable(false);

                // The row becomes current only after the fields are filled. DisplayTotalTimes
                // above therefore reads whatever row was current before, and LoadDataForCode calls
                // it again afterwards.
                myCurrentDataRow = row;
            }
            finally
            {
                this.UnFreeze();
                FormMode = myMode;
            }
        }

        #region Event Handling

        public override void OnCFLElementsPicked(DataTable result, BxCFLContextBase context)
        {
            base.OnCFLElementsPicked(result, context);
            // Runs only in find mode, for the list opened from the code field by a '*' search.
            // When several rows are picked, only the first one's code is loaded.
            if (FormMode == BxFormMode.fmFind)
            {
                if (context.ItemUID == myShiftDayTypeCode.DataEntryItemUniqueID &&
                    result.Rows.Count > 0)
                {
                    string shiftCode = result.Rows[0][BxPPSDataSets.BxPPSDataSet.Me.ShiftDayType.CodeColumn.ColumnName].ToString();
                    LoadDataForCode(shiftCode);
                }
            }
        }

        public override void OnFindButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnFindButtonPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                string code = myShiftDayTypeCode.DataEntryAsEditText.Value;
                string name = myShiftDayTypeName.DataEntryAsEditText.Value;

                // A '*' in the code hands the search to a choose-from-list seeded with the typed
                // code. OnCFLElementsPicked then loads the selection, and no query runs here.
                if (code.Contains("*"))
                {
                    App.ServiceManager.UIFactory.NewCFL_ShiftDayType(this, myShiftDayTypeCode.DataEntryItemUniqueID, code);
                    return;
                }
                string query;
                BxPPSDataSets.BxPPSDataSet.ShiftDayTypeDataTable table = BxPPSDataSets.BxPPSDataSet.Me.ShiftDayType;
                // Builds a like-style filter from both the code and name fields, so either field
                // can narrow the search.
                query = BxCoreUtility.QueryFilterForFindWithLike(table.CodeColumn, code,
                    table.NameColumn, name);

                BxPPSDataSet.ShiftDayTypeDataTable results = App.BLLModulesManager.GetBLLModule().ShiftDayTypeQuery(App.DBConnectionParams, query);
                if (results != null)
                {
                    int count = results.Count;
                    if (count == 0)
                    {
                        App.ShowErrorText(L.NoMatchingRecordsFound);
                        bubbleEvent.Value = false;
                        return;
                    }

                    // With several matches, only the first returned row is loaded.
                    LoadDataForCode(results[0].Code);
                }
                else
                {
                    App.ShowErrorText(L.NoMatchingRecordsFound);
                    bubbleEvent.Value = false;
                }
            }
        }

        public override void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnAddButtonPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                // Before the action, validation decides whether the add goes ahead. Passing false
                // makes it also reject a code or name that already exists.
                bubbleEvent.Value = ValidateFields(false);
            }
            else
            {
                if (bubbleEvent.Value)
                {
                    // Builds a one-row ShiftDayType table from the field values and the stored
                    // second totals, then marks its row state as added.
                    BxPPSDataSet.ShiftDayTypeDataTable shiftDayTypeTable = BxPPSDataSet.Me.NewShiftDayTypeDataTable();
                    BxPPSDataSet.ShiftDayTypeRow shiftDayType = shiftDayTypeTable.NewShiftDayTypeRow();
                    shiftDayType.Code = myShiftDayTypeCode.DataEntryAsEditText.Value;
                    shiftDayType.Name = myShiftDayTypeName.DataEntryAsEditText.Value;
                    shiftDayType.TotalGap = myTotalGapSeconds;
                    shiftDayType.TotalOvertime = myTotalOvertimeSeconds;
                    shiftDayType.TotalProductiveTime = myTotalProductiveTimeSeconds;
                    shiftDayType.TotalTime = myTotalTimeSeconds;
                    shiftDayType.TotalTimeWithOvertime = myTotalWithOvertimeSeconds;
                    shiftDayType.TotalUnproductiveTime = myTotalUnproductiveTimeSeconds;
                    shiftDayTypeTable.Rows.Add(shiftDayType);
                    BxCoreUtility.SetRowStateAddedOrModified(shiftDayType, false);

                    // The grid supplies the shift rows tied to the new code. Null is passed for
                    // deletions, since a new type has no stored rows to remove.
                    BxPPSDataSet.ShiftDataTable shift = myShiftGrid.CreateTableForAddOrUpdate(myShiftDayTypeCode.DataEntryAsEditText.Value,true);
                    App.BLLModulesManager.GetBLLModule().ShiftDayTypeUpdate(App.DBConnectionParams, shiftDayTypeTable, shift, null);
                    myShiftGrid.SaveUDFData();

                    // After saving, the form is cleared so another shift day type can be entered.
                    ClearValues();
                }
            }
        }

        /// <summary>
        /// Callback run when the reallocator's shift change request is confirmed. It saves the
        /// ShiftDayType row and the add/update and delete shift tables kept by
        /// OnUpdateButtonPressed, then reallocates shift periods with a reallocator that has no
        /// callback and false for its last argument. Finally it saves the grid's UDF data, reloads
        /// the current row and returns the form to OK mode.
        /// </summary>
        protected void OnShiftChangeRequestConfirmed()
        {
            //Gap
            if (myRowsToAddOrUpdateTmp.Rows.Count > 0 && IsEmpty(((BxPPSDataSet.ShiftRow)myRowsToAddOrUpdateTmp.Rows[myRowsToAddOrUpdateTmp.Rows.Count - 1]).Shift ))
            {
                myRowsToAddOrUpdateTmp.Rows.Remove(myRowsToAddOrUpdateTmp.Rows[myRowsToAddOrUpdateTmp.Rows.Count - 1]);
            }
           
            App.BLLModulesManager.GetBLLModule().ShiftDayTypeUpdate(App.DBConnectionParams, myUpdateTmpShiftDayTypeTable, myRowsToAddOrUpdateTmp, myRowsToDeleteTmp);
            //Shift periods must be updated too
            BxPPSShiftReallocator shiftReallocator = new BxPPSShiftReallocator(this.App, null);

            string shiftDayTypeCode = this.myShiftDayTypeCode.DataEntryAsEditText.Value;
            //Gap
            if (myRowsToAddOrUpdateTmp.Rows.Count > 0 && IsEmpty(((BxPPSDataSet.ShiftRow)myRowsToAddOrUpdateTmp.Rows[myRowsToAddOrUpdateTmp.Rows.Count - 1]).Shift))
            {
                myRowsToAddOrUpdateTmp.Rows.Remove(myRowsToAddOrUpdateTmp.Rows[myRowsToAddOrUpdateTmp.Rows.Count - 1]);
            }
            // The reallocator gets the code from the form field and the add/update table after the
            // trailing-empty-Shift check.
            shiftReallocator.UpdateShiftDayType(shiftDayTypeCode, myRowsToAddOrUpdateTmp, this, false);

            myShiftGrid.SaveUDFData();
            // Reloading redraws the fields, totals and grid from the row set as current in
            // OnUpdateButtonPressed.
            LoadDataForDataRow(CurrentDataRow);

            this.FormMode = BxFormMode.fmOk;
        }

        public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnUpdateButtonPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                // Validation with isUpdate true skips the duplicate code and name checks, since
                // the record itself already exists.
                bubbleEvent.Value = ValidateFields(true);
            }
            else
            {
                if (bubbleEvent.Value)
                {
                    // Same one-row table as in add, but its row state is marked as modified.
                    BxPPSDataSet.ShiftDayTypeDataTable shiftDayTypeTable = BxPPSDataSet.Me.NewShiftDayTypeDataTable();
                    BxPPSDataSet.ShiftDayTypeRow shiftDayType = shiftDayTypeTable.NewShiftDayTypeRow();
                    shiftDayType.Code = myShiftDayTypeCode.DataEntryAsEditText.Value;
                    shiftDayType.Name = myShiftDayTypeName.DataEntryAsEditText.Value;
                    shiftDayType.TotalGap = myTotalGapSeconds;
                    shiftDayType.TotalOvertime = myTotalOvertimeSeconds;
                    shiftDayType.TotalProductiveTime = myTotalProductiveTimeSeconds;
                    shiftDayType.TotalTime = myTotalTimeSeconds;
                    shiftDayType.TotalTimeWithOvertime = myTotalWithOvertimeSeconds;
                    shiftDayType.TotalUnproductiveTime = myTotalUnproductiveTimeSeconds;
                    shiftDayTypeTable.Rows.Add(shiftDayType);
                    BxCoreUtility.SetRowStateAddedOrModified(shiftDayType, true);

                    //Table containing all rows to add or update
                    BxPPSDataSet.ShiftDataTable rowsToAddOrUpdate = myShiftGrid.CreateTableForAddOrUpdate(myShiftDayTypeCode.DataEntryAsEditText.Value, true);

                    //Table containing all the rows to remove;
                    BxPPSDataSet.ShiftDataTable rowsToRemove = myShiftGrid.CreateTableForDelete(myShiftDayTypeCode.DataEntryAsEditText.Value);

                    //Copy these tables to local variables, because we are going to use them in the confirm callback if needed
                    myRowsToAddOrUpdateTmp = rowsToAddOrUpdate;
                    myRowsToDeleteTmp = rowsToRemove;
                    myUpdateTmpShiftDayTypeTable = shiftDayTypeTable;
                    // The tables are kept in fields before this reallocator is created with
                    // OnShiftChangeRequestConfirmed as its callback, because that callback takes
                    // no arguments. No update is saved in this handler itself.
                    BxPPSShiftReallocator shiftReallocator = new BxPPSShiftReallocator(this.App, new ShiftChangeConfirmResultCallback(OnShiftChangeRequestConfirmed));

                    string shiftDayTypeCode = this.myShiftDayTypeCode.DataEntryAsEditText.Value;
                    //Gap
                    if (rowsToAddOrUpdate.Rows.Count > 0 && IsEmpty(((BxPPSDataSet.ShiftRow)rowsToAddOrUpdate.Rows[rowsToAddOrUpdate.Rows.Count - 1]).Shift))
                    {
                        rowsToAddOrUpdate.Rows.Remove(rowsToAddOrUpdate.Rows[rowsToAddOrUpdate.Rows.Count - 1]);
                    }
                    
                    // Update mode is set before the reallocator is called with true as its last
                    // argument.
                    FormMode = BxFormMode.fmUpdate;
                    shiftReallocator.UpdateShiftDayType(shiftDayTypeCode, rowsToAddOrUpdate, this, true);
                    // The unsaved row becomes current so its totals are displayed, and
                    // OnShiftChangeRequestConfirmed later reloads from this row.
                    myCurrentDataRow = shiftDayType;
                    DisplayTotalTimes();
                }
            }
        }

        /// <summary>
        /// Copies the loaded record into a new entry: the grid and totals are reloaded from the
        /// current row's code, then the code and name are blanked and unlocked in add mode. A
        /// current row must already be loaded, since its Code is read.
        /// </summary>
        protected override void OnDuplicate()
        {
            base.OnDuplicate();

            SetFieldsEditable(true);
            FormMode = BxFormMode.fmAdd;

            Freeze();
            myShiftGrid.LoadDataForShiftDayType(CurrentDataRow.Code);
            DisplayTotalTimes();
            myShiftDayTypeCode.DataEntryAsEditText.Value = "";
            myShiftDayTypeName.DataEntryAsEditText.Value = "";
            UnFreeze();
        }

        /// <summary>
        /// Checks in order and stops at the first failure, after showing its message. The order is:
        /// code present, name present, on add only no existing row with that code and then that
        /// name, a confirmation when the stored gap total is above 0, and finally the grid's own
        /// Validate.
        /// </summary>
        protected bool ValidateFields(bool isUpdate)
        {
            if (IsEmpty(myShiftDayTypeCode.DataEntryAsEditText.Value))
            {
                App.ShowErrorText(L.ShiftDayTypeCodeIsMissing);
                return false;
            }

            if (IsEmpty(myShiftDayTypeName.DataEntryAsEditText.Value))
            {
                App.ShowErrorText(L.ShiftDayTypeNameIsMissing);
                return false;
            }
            
            if (!isUpdate)
            {
                BxPPSDataSet.ShiftDayTypeRow existingShiftDayType = App.BLLModulesManager.GetMasterDataBLLModule().ShiftDayTypeGetByCode(App.DBConnectionParams, myShiftDayTypeCode.DataEntryAsEditText.Value);
                if (existingShiftDayType != null)
                {
                    App.ShowErrorText(L.ShiftDayTypeCodeAlreadyExists);
                    return false;
                }

                existingShiftDayType = App.BLLModulesManager.GetMasterDataBLLModule().ShiftDayTypeGetByName(App.DBConnectionParams, myShiftDayTypeName.DataEntryAsEditText.Value);
                if (existingShiftDayType != null)
                {
                    App.ShowErrorText(L.ShiftDayTypeNameAlreadyExists);
                    return false;
                }
            }
            //Gap
            if (myTotalGapSeconds > 0)
            {
                int result1 = this.App.MessageBox(L.TotalGapIsGreaterThan0WantToContinue, 1, L.Ok, L.Cancel, "");

                if (result1 != 1)
                    return false;
            }
          

            return this.myShiftGrid.Validate();
        }

        #endregion Event Handling

        /// <summary>
        /// A found row puts the form in OK mode and loads it. Otherwise the form switches to add
        /// mode with no current row. Either way the totals are shown again, as 00:00 when nothing
        /// was found.
        /// </summary>
        protected void LoadDataForCode(string shiftCode)
        {
            BxPPSDataSet.ShiftDayTypeRow row = App.BLLModulesManager.GetBLLModule().ShiftDayTypeGetByCode(App.DBConnectionParams, shiftCode);
            if (row != null)
            {
                this.FormMode = BxFormMode.fmOk;
                LoadDataForDataRow(row);
            }
            else
            {
                this.FormMode = BxFormMode.fmAdd;
                CurrentDataRow = null;
            }
            DisplayTotalTimes();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            // Loads only once the code field exists, that is, after InitializeComponent has
            // created the items.
            if (myShiftDayTypeCode != null) LoadDataForCode(this.myShiftDayTypeToLoad);
        }

        /// <summary>
        /// Only the code field is locked or unlocked. The name stays editable in every mode.
        /// </summary>
        private void SetFieldsEditable(bool editable)
        {
            this.myShiftDayTypeCode.Enable = editable;
        }

        /// <summary>
        /// Entering add mode or find mode unlocks the code and resets totals and grid, but only
        /// when the base handler has not cancelled the event.
        /// </summary>
        public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_AddMode(eventData, bubbleEvent);
            if (eventData.BeforeAction && bubbleEvent.Value)
            {
                SetFieldsEditable(true);
                DeleteTimes();
            }
        }
        public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_FindMode(eventData, bubbleEvent);
            if (eventData.BeforeAction && bubbleEvent.Value)
            {
                SetFieldsEditable(true);
                DeleteTimes();
            }
        }


        /// <summary>
        /// Acts only before the action and only in OK mode. The user must confirm, and a non-empty
        /// code referenced elsewhere blocks removal with an error. After removal the grid is reset
        /// to zero rows, the fields are cleared and unlocked, and the form moves to add mode. An
        /// empty code skips the reference check.
        /// </summary>
        public override void MenuEvent_Remove(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (bubbleEvent.Value && eventData.BeforeAction)
            {
                if (this.SBOForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    if (ConfirmRemoval())
                    {
                        try
                        {
                            String shiftDayTypeCode = myShiftDayTypeCode.DataEntryAsEditText.Value;
                            if (!IsEmpty(shiftDayTypeCode) && App.BLLModulesManager.GetMasterDataBLLModule().ShiftDayTypeIsReferenced(App.DBConnectionParams, shiftDayTypeCode))
                            {
                                App.ShowErrorText(L.ShiftDayTypeCannotBeRemovedIsReferencedFormat(shiftDayTypeCode));
                                bubbleEvent.Value = false;
                                return;
                            }

                            App.BLLModulesManager.GetBLLModule().ShiftDayTypeRemove(App.DBConnectionParams, shiftDayTypeCode);
                            myShiftGrid.InitRows(0);
                            DeleteTimes();
                            SetFieldsEditable(true);
                            myShiftDayTypeCode.DataEntryAsEditText.Value = "";
                            myShiftDayTypeName.DataEntryAsEditText.Value = "";
                            FormMode = BxFormMode.fmAdd;

                            App.ShowGreenText(L.RemoveOperationEndedSuccessfully);
                        }
                        catch (Exception e)
                        {
                            // Validation errors are shown on the form. Any other exception is
                            // thrown again as a new Exception that keeps the original as its inner
                            // exception.
                            if (e is BxValidationException)
                            {
                                DisplayValidationException((BxValidationException)e);
                            }
                            else
                            {
                                throw new Exception(e.Message, e);
                            }
                        }
                    }
                    else
                    {
                        bubbleEvent.Value = false;
                    }
                }
                else if (!(this.SBOForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE))
                {
                    App.ShowBlueText(L.MustBeInOKModeToRemove);
                    bubbleEvent.Value = false;
                }
            }
        }


        /// <summary>
        /// Explicit interface implementation that delegates to the inherited DisableForServerForm.
        /// </summary>
        void BxIChooseFromListClient.DisableForServerForm(BxFormUI serverForm)
        {
            base.DisableForServerForm(serverForm);
        }
    }
}
