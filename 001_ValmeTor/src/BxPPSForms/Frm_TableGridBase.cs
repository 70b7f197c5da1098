/*
 * Shows a table of Code/Name records in an editable grid and writes the user's edits back as
 * added, modified and deleted rows. Subclasses supply the query, the row factory, the per-code
 * lookup, the delete check and the database write through the abstract methods. RefreshTable loads
 * the query result into the grid, and a blank row is kept at the bottom for new entries. On
 * Update, OnValidate first trims trailing blank rows and rejects empty or duplicate codes and
 * names. The grid is then compared with a fresh query so that OnUpdateDB receives the rows to add
 * or update and the rows to delete.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using SAPbobsCOM;
using BxPPSDataSets;
using BxLib;
using BxLibCore;
using BxLib.TemplateForms;
using BxLib.DataProviders;
using BxLib.Messager;
using BxDALforADONET;

using BxPPSBLLModules;
using BxPPSDALModules;
using ValmeTor.UISupport;
using System.Data;
using DataTable = System.Data.DataTable;

namespace ValmeTor.BxPPSForms
{
    public abstract class Frm_TableGridBase : BxPPSFormDA
    {
        protected DataTable myTable;
        protected BxPPSGridDA myGrid;
        protected BxGridColumn myCodeColumn;
        protected BxGridColumn myNameColumn;

        /// <summary>
        /// Holds the result of the last OnQueryDataTable call; OnValidate and the selection getters
        /// read its column definitions, so RefreshTable must have run before they are used.
        /// </summary>
        protected DataTable myDataTable;
        protected int myGridRowCount;

        protected BxDictionary<String, DataRow> myRowsByCode = new BxDictionary<string, DataRow>();
        
        /// <summary>
        /// When a subclass sets this to false, the grid stays empty after load until the subclass
        /// calls RefreshTable itself.
        /// </summary>
        protected bool FillGridOnLoadCompleted = true;



        protected abstract DataTable OnQueryDataTable();
        protected abstract String GridUID();
        protected abstract void OnUpdateDB(DataTable rowsToAddOrUpdate, DataTable rowsToDelete);
        protected abstract Boolean OnCanDeleteRow(String code, out string reason);
        protected abstract DataTable DataTableFactory();
        protected abstract DataRow OnRowGetByCode(String code);
        public System.Data.DataTable Table
        {
            get { return myDataTable; }
            set { myDataTable = value; }
        }

        /// <summary>
        /// The shorter constructors fill in defaults: a 600 by 400 form with a 16-row grid and no
        /// extra parameter.
        /// </summary>
        public Frm_TableGridBase(BxApplication app, String title, string formTypeCode)
            : this(app, title, formTypeCode, null)
        {
        }
        public Frm_TableGridBase(BxApplication app, String title, string formTypeCode, object param)
            : this(app, title, formTypeCode, 600, 400, 16, param)
        {
        }
        public Frm_TableGridBase(BxApplication app, String title, string formTypeCode, int width, int height, int gridRowCount)
            :this(app, title, formTypeCode, width, height, gridRowCount, null)
        {
        }

        /// <summary>
        /// The base receives the row count and the caller's parameter packed as an object array, in
        /// that order; PreInitialize unpacks the row count from slot 0.
        /// </summary>
        public Frm_TableGridBase(BxApplication app, String title, string formTypeCode, int width, int height, int gridRowCount, object param)
            : base(app, formTypeCode, title, width, height, BoFormBorderStyle.fbs_Fixed, null, new object[] { gridRowCount, param })
        {
        }
        /// <summary>
        /// Reads the grid row count only when the parameter is an object array whose first element
        /// is an int; otherwise myGridRowCount stays 0. InitializeComponent passes this value as
        /// the grid's row count.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            if (instanceParam is object[] && (instanceParam as object[])[0] is int)
                myGridRowCount = (int)(instanceParam as object[])[0];
            base.PreInitialize(instanceParam);
        }

        /// <summary>
        /// A Cancel button and the matrix delete-row menu are added only for editable forms;
        /// read-only forms get an OK button alone.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();
            myGrid = new BxPPSGridDA(this.App, this, new BxLayoutConditions(BoFormMode.fm_OK_MODE, true, 5, false), GridUID(), myGridRowCount, false, null);
            myGrid.SelectionMode = BoMatrixSelect.ms_Auto;
            OnCreateGridColumns();
            
            AddOKButton();
            if(!IsReadOnlyForm()) AddCancelButton();
            EnableMatrixDeleteRowMenu = !IsReadOnlyForm();

        }
        /// <summary>
        /// Turns off the Add, Find and Duplicate menus, since records are edited only in the grid.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            EnableAddModeMenu = false;
            EnableFindModeMenu = false;
            EnableDuplicateMenu = false;

			if(FillGridOnLoadCompleted)
				RefreshTable();
        }
        /// <summary>
        /// Default row mapping copies Code and Name into grid row index; subclasses with more
        /// columns override this and write the extra values.
        /// </summary>
        protected virtual void OnRowAddedToGrid(SBODataTableDA dt, DataRow row, int index)
        {
            dt.SetValueString(index, row.Table.Columns["Code"], BxCoreUtility.ToString(row["Code"]));
            dt.SetValueString(index, row.Table.Columns["Name"], BxCoreUtility.ToString(row["Name"]));
        }
        protected virtual void OnCreateGridColumns()
        {
            myCodeColumn = myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.WorkCenterFeatures.CodeColumn, default(BoLinkedObject));
            myNameColumn = myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.WorkCenterFeatures.NameColumn, default(BoLinkedObject));
        }

        public virtual bool IsReadOnlyForm()
        { return false; }

        /// <summary>
        /// Freezes the form while the grid is rebuilt, and unfreezes it in finally even if the
        /// query or a row mapping throws. Rows are written into a detached data copy with a running
        /// index and written back in one call. A blank entry row is then appended when the form is
        /// editable.
        /// </summary>
        protected void RefreshTable()
        {
            Freeze();
            try
            {
                this.myDataTable = OnQueryDataTable();
                myGrid.InitRows(this.myDataTable.Rows.Count);
                SBODataTableDA data = myGrid.GetDataTableData();
                int i = 0;
                foreach (DataRow row in myDataTable.Rows)
                {
                    OnRowAddedToGrid(data, row, i++);
                }
                myGrid.SetDataTableData(data);
                myGrid.AutoResizeColumnsAndSetRowHeadersWidth();
                AppendRowIfNeeded();
            }
            finally
            {
                UnFreeze();
            }
        }

        /// <summary>
        /// A press on the grid itself rather than on a data row (Row is -1) also makes sure a blank
        /// entry row exists.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction && eventData.ItemUID == GridUID() && eventData.Row == -1)
                AppendRowIfNeeded();
        }
        /// <summary>
        /// Works only after the action. When OnValidate fails, it cancels the event through
        /// bubbleEvent. Each grid row becomes a new row, marked Modified if its code exists in a
        /// fresh query and Added otherwise. Every matched database row is removed from fromDB, so
        /// fromDB ends up holding only the rows to delete. Example: the database holds A, B and C
        /// and the grid holds A and D; then A is modified, D is added, and B and C are passed for
        /// deletion.
        /// </summary>
        public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
            {
                if (OnValidate())
                {
                    DataTable fromDB = OnQueryDataTable();
                    DataTable rowsToUpdate = DataTableFactory();
                    BxDictionary<string, DataRow> rowByCodeInDB = new BxDictionary<string, DataRow>();

                    foreach (DataRow row in fromDB.Rows)
                    {
                        rowByCodeInDB.Add(row["Code"].ToString(), row);
                    }

                    for (int i = 0; i < myGrid.RowCount; i++)
                    {
                        DataRow newRow = rowsToUpdate.NewRow();
                        string code = myGrid.GetValueString(rowsToUpdate.Columns["Code"], i);
                        string description = myGrid.GetValueString(rowsToUpdate.Columns["Name"], i);

                        newRow["Code"] = code;
                        newRow["Name"] = description;
                        // Lets subclasses copy their extra grid columns into the row before it is
                        // added and its state is set.
                        OnFillRowToAddOrUpdate(newRow, i);

                        rowsToUpdate.Rows.Add(newRow);
                        BxCoreUtility.SetRowStateAddedOrModified(newRow, rowByCodeInDB.ContainsKey(code));
                        
                        if (rowByCodeInDB.ContainsKey(code))
                            fromDB.Rows.Remove(rowByCodeInDB[code]);
                    }
                    OnUpdateDB(rowsToUpdate, fromDB);
                    
                    AppendRowIfNeeded();
                }
                else
                    bubbleEvent.Value = false;
            }
            base.OnUpdateButtonPressed(eventData, bubbleEvent);
        }

        /// <summary>
        /// Removes trailing blank rows first, so the empty entry row does not fail the empty-code
        /// check. The rows are then checked in order, and the first failure shows a message and
        /// returns false. Reported row numbers are 1-based. Example: if rows 0 and 2 share a code,
        /// the conflict message names row 3 and row 1.
        /// </summary>
        protected virtual bool OnValidate()
        {
            DeleteNotNeededRows();
            List<string> codes = new List<string>();
            List<string> names = new List<string>();
            
            for (int i = 0; i < myGrid.RowCount; i++)
            {
                string code = myGrid.GetValueString(myDataTable.Columns["Code"], i);
                string description = myGrid.GetValueString(myDataTable.Columns["Name"], i);
                if (IsEmpty(code))
                {
                    this.App.ShowErrorText(BxPPSLocalization.L.CodeCannotBeEmptyInRowFormat(i + 1));
                    return false;
                }
                else if (IsEmpty(description))
                {
                    this.App.ShowErrorText(BxPPSLocalization.L.NameCannotBeEmptyInRowFormat(i + 1));
                    return false;
                }
                int index = codes.IndexOf(code);
                if (index != -1)
                {
                    this.App.ShowErrorText(BxPPSLocalization.L.CodeConflictInRowsFormat(i + 1, index + 1));
                    return false;
                }
                else
                    codes.Add(code);
                index = names.IndexOf(description);
                if (index != -1)
                {
                    this.App.ShowErrorText(BxPPSLocalization.L.NameConflictInRowsFormat(i + 1, index + 1));
                    return false;
                }
                else
                    names.Add(description);
            }
            return true;
        }

        /// <summary>
        /// Asks OnCanDeleteRow only when exactly one row is selected and its code is not empty. A
        /// refusal cancels the deletion and shows the returned reason.
        /// </summary>
        public override void MenuEvent_DeleteRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_DeleteRow(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                String code = GetSelectedCode();
                if (!IsEmpty(code))
                {
                    String reason;
                    if (!OnCanDeleteRow(code, out reason))
                    {
                        bubbleEvent.Value = false;
                        this.App.ShowErrorText(reason);
                    }
                }
            }
        }

        protected virtual void OnFillRowToAddOrUpdate(DataRow row, int rowNum)
        {
        }

        protected virtual void OnAppendRow(int rowCount)
        {
        }

        /// <summary>
        /// On an empty grid LastRowIsEmpty returns false, so a first blank row is appended.
        /// OnAppendRow receives the count after the append, so the new row's index is rowCount - 1.
        /// </summary>
        public void AppendRowIfNeeded()
        {
            if (!IsReadOnlyForm() && !LastRowIsEmpty())
            {
                myGrid.AppendRows(1);
                OnAppendRow(myGrid.RowCount);
            }
        }

        /// <summary>
        /// Removes blank rows from the bottom until a row with a code is reached. The loop stops on
        /// an empty grid because LastRowIsEmpty returns false when there are no rows.
        /// </summary>
        public void DeleteNotNeededRows()
        {
            while (this.LastRowIsEmpty())
                this.myGrid.DeleteRow(myGrid.RowCount - 1);
        }

        /// <summary>
        /// Only the Code column decides emptiness; a last row with a Name but no Code counts as
        /// empty.
        /// </summary>
        public bool LastRowIsEmpty()
        {
            if (myGrid.RowCount == 0)
                return false;
            else if(!BxCoreUtility.IsEmpty(myGrid.GetValueString(myCodeColumn.UniqueID, myGrid.RowCount - 1)))
                return false;
            return true;
        }

        /// <summary>
        /// After any value in the grid is validated, a new blank row is appended once the previous
        /// last row has received a code.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);

            if (!eventData.BeforeAction && eventData.ItemUID == GridUID())
                AppendRowIfNeeded();
        }

        /// <summary>
        /// Returns null unless exactly one row is selected.
        /// </summary>
        protected string GetSelectedCode()
        {
            int[] rows = myGrid.GetSelectedRows();
            if (rows.GetLength(0) != 1)
                return null;
            return myGrid.GetValueString(myDataTable.Columns["Code"], rows[0]);
        }
        protected string GetSelectedDescription()
        {
            int[] rows = myGrid.GetSelectedRows();
            if (rows.GetLength(0) != 1)
                return null;
            return myGrid.GetValueString(myDataTable.Columns["Name"], rows[0]);
        }

        /// <summary>
        /// Returns -1 unless exactly one row is selected; otherwise it reads the resource type
        /// column of the loaded table for that row.
        /// </summary>
        protected int GetSelectedOperationResourceType()
        {
            int[] rows = myGrid.GetSelectedRows();
            if (rows.GetLength(0) != 1)
                return -1;
            return myGrid.GetValueInt(myDataTable.Columns[BxLibCore.BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ResourceFeature.ResourceTypeColumn)], rows[0]);
        }
        #region 初始化第一行的行
        public override void ItemEvent_GotFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // When focus enters the Code cell of a row whose Code exists in the data, focus is
            // tabbed onward so the key is not edited. It is not tabbed onward when an earlier row,
            // scanned up to the one just before this one, has the same Code. Any failure is ignored so the
            // focus event always continues.
            if (!eventData.BeforeAction && eventData.ItemUID == GridUID() && eventData.ColUID == "Code" && eventData.Row > -1)
            {
                try               
                {
                    
                    string code =myGrid.GetValueString(myDataTable.Columns["Code"], eventData.Row);
                    DataRow row = OnRowGetByCode (code);                 
                    bool ifPass = false;
                    if (row != null)
                    {
                        for (int i = 0; i < eventData.Row; i++)
                        {
                            if (myGrid.GetValueString(myDataTable.Columns["Code"], i) == code)
                            { 
                               ifPass = true;
                            }
                        }
                    }                   
                    
                    if (row != null && !ifPass)
                        this.ContainerForm.PressTab();
                }
                catch (Exception)
                {
                }
            }
            base.ItemEvent_GotFocus(eventData, bubbleEvent);
        }
        #endregion 初始化第一行的行
    }
}
