using System;
using System.Collections.Generic;
using System.Data;
using BxLibCore;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;
using DataColumn = System.Data.DataColumn;

namespace BxLib
{
    /// <summary>
    /// A form or grid that opens choose-from-list forms: it gets the picked rows back and is
    /// disabled while the list is open.
    /// </summary>
    public interface BxIChooseFromListClient
    {
        BxFormUI ContainerForm { get; }
        void OnCFLElementsPicked(DataTable result, BxCFLContextBase context);
        void DisableForServerForm(BxFormUI serverForm);
    }

    /// <summary>
    /// Where a choose-from-list was asked for: the client and its edit text, or the grid (matrix),
    /// column and row.
    /// </summary>
    public class BxCFLContextBase
    {
        public BxCFLContextBase(BxIChooseFromListClient client, string itemUID)
        {
            Client = client;
            ItemUID = itemUID;
            MatrixRow = -1;
        }

        public BxCFLContextBase(BxIChooseFromListClient client, string matrixID, string columnID, int row)
        {
            Client = client;
            MatrixID = matrixID;
            ItemUID = columnID;
            MatrixRow = row;
        }

        public BxIChooseFromListClient Client { get; private set; }
        /// <summary>The edit text, or for a grid the column, the list was asked for.</summary>
        public string ItemUID { get; private set; }
        /// <summary>The grid the list was asked for (null for an edit text).</summary>
        public string MatrixID { get; private set; }
        public int MatrixRow { get; private set; }
        public bool IsForMatrix { get { return MatrixID != null; } }
    }

    /// <summary>What a choose-from-list form lists: a where clause and order for its query, or a given table.</summary>
    public class BxCFLFormParamsBase
    {
        public BxCFLFormParamsBase(string where, string orderBy, DataTable dataTable)
        {
            Where = where;
            OrderBy = orderBy;
            DataTable = dataTable;
        }

        /// <summary>The condition; derived params may narrow it in their constructor.</summary>
        protected string myWhere;
        public string Where { get { return myWhere; } private set { myWhere = value; } }
        public string OrderBy { get; private set; }
        public DataTable DataTable { get; private set; }
    }

    /// <summary>
    /// A choose-from-list form: a grid with the rows GetDataTable returns (the columns myColumns
    /// names), OK hands the selected rows to the client (OnCFLElementsPicked) and closes; a double
    /// click on a row picks that row. The client is disabled while the list is open.
    /// </summary>
    public abstract class BxCFLFormBase : BxFormUI
    {
        public const string UID_GRID = "CFLGRID";

        protected BxCFLContextBase myContext;
        protected BxCFLFormParamsBase myCFLParams;
        protected BxGridDA myGrid;
        private DataTable myData;

        protected BxCFLFormBase(BxApplication app, BxCFLContextBase context, string typeID, string caption, string udo, BxCFLFormParamsBase cflParams)
            : this(app, context, typeID, caption, udo, cflParams, false)
        {
        }

        /// <param name="big">A large list, for touch screens.</param>
        protected BxCFLFormBase(BxApplication app, BxCFLContextBase context, string typeID, string caption, string udo, BxCFLFormParamsBase cflParams, bool big)
            : base(app, BxFormBorderStyle.fbs_Sizable, typeID, caption, big ? 700 : 400, big ? 550 : 350, 1, udo, new object[] { context, cflParams })
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            object[] p = (object[])instanceParam;
            myContext = (BxCFLContextBase)p[0];
            myCFLParams = (BxCFLFormParamsBase)p[1];
            base.PreInitialize(instanceParam);
        }

        public BxCFLContextBase Context { get { return myContext; } }

        /// <summary>The column whose value the client takes from the picked row.</summary>
        public abstract DataColumn ReturnColumn { get; }

        /// <summary>The columns the list shows.</summary>
        protected abstract DataColumn[] myColumns { get; }

        /// <summary>The rows to list (the base: the table given in the parameters).</summary>
        protected virtual DataTable GetDataTable()
        {
            return myCFLParams == null ? null : myCFLParams.DataTable;
        }

        protected virtual void BeforeCreateCFLGridColumns() { }
        protected virtual void AfterCreateCFLGridColumns() { }
        public virtual void OnNewButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }

        public const string UID_FIND = "CFLFIND";
        private BxLabeledItem myFindItem;

        /// <summary>The list shows at most this many rows; a longer result is cut off with a message.</summary>
        public virtual int MaxGridRows { get { return int.MaxValue; } }

        /// <summary>
        /// A value was typed into the list's Find field and is not among the listed rows: derived
        /// lists look it up and append its row when it is valid.
        /// </summary>
        protected virtual void AppendRowToGridIfValidValueEntered(string text)
        {
        }

        /// <summary>The listed row whose return value is the text, -1 when none.</summary>
        private int FindListedRow(string text)
        {
            string uid = BxGridDA.ColumnUID(ReturnColumn);
            for (int r = 0; r < myGrid.RowCount; r++)
                if (string.Equals(myGrid.GetValueString(uid, r), text, StringComparison.OrdinalIgnoreCase))
                    return r;
            return -1;
        }

        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
            if (eventData.BeforeAction || eventData.ItemUID != UID_FIND)
                return;
            string text = (myFindItem.ValueAsString ?? "").Trim();
            if (text.Length == 0)
                return;
            if (FindListedRow(text) < 0)
                AppendRowToGridIfValidValueEntered(text);
            int row = FindListedRow(text);
            if (row >= 0)
            {
                myGrid.AsGridRows.SelectedRows.Clear();
                myGrid.AsGridRows.SelectedRows.Add(row);
            }
        }

        public override void InitializeComponent()
        {
            myFindItem = new BxItemBox(App, this, new BxLayoutConditions(1, true, 1, true)).AddLabeledEditText("Find", UID_FIND);
            myGrid = new BxGridDA(App, this, new BxLayoutConditions(1, true, 15, true), UID_GRID, 15);
            myGrid.SelectionMode = myContext != null && myContext.Client != null ? BoMatrixSelect.ms_Single : BoMatrixSelect.ms_None;
            BeforeCreateCFLGridColumns();
            foreach (DataColumn column in myColumns)
                if (myGrid.FindColumn(BxGridDA.ColumnUID(column)) == null) // a derived list may have added it already (with its link)
                    myGrid.AddColumnForDataColumn(column).Editable = false;
            AfterCreateCFLGridColumns();
            if (myContext != null && myContext.Client != null)
                AddOKButton();
            AddCancelButton();
            base.InitializeComponent();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            if (myContext != null && myContext.Client != null)
                myContext.Client.DisableForServerForm(this);
            Reload();
        }

        /// <summary>Queries the rows again and shows them.</summary>
        public void Reload()
        {
            myData = GetDataTable();
            DataColumn[] columns = myColumns;
            int count = myData == null ? 0 : myData.Rows.Count;
            if (count > MaxGridRows)
            {
                count = MaxGridRows;
                App.ShowBlueText(TxLocalization.F.ResultHasBeenTruncatedBecauseItContainsMoreThanXRowsFormat(MaxGridRows));
            }
            SBODataTableDA data = myGrid.GetDataTableData();
            data.InitRows(count);
            for (int r = 0; r < count; r++)
                foreach (DataColumn column in columns)
                    data.SetValueString(r, BxGridDA.ColumnUID(column), CellText(myData.Rows[r], column));
            myGrid.SetDataTableData(data);
        }

        private static string CellText(DataRow row, DataColumn column)
        {
            DataColumn c = row.Table.Columns[column.ColumnName];
            if (c == null || row.IsNull(c))
                return "";
            object value = row[c];
            return value is DateTime ? BxGridDA.FromDate((DateTime)value) : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.ItemUID == OKButtonID && eventData.BeforeAction)
            {
                if (!Pick(myGrid.GetSelectedRows()))
                {
                    App.ShowErrorText("Select a row.");
                    bubbleEvent.Value = false;
                }
                return;
            }
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction && eventData.ItemUID == UID_GRID && eventData.Row >= 0 && myContext != null && myContext.Client != null)
            {
                if (Pick(new int[] { eventData.Row }))
                    Close();
                return;
            }
            base.ItemEvent_DoubleClick(eventData, bubbleEvent);
        }

        /// <summary>Hands the rows to the client; false if there are none.</summary>
        private bool Pick(int[] rows)
        {
            if (rows.Length == 0 || myData == null)
                return false;
            DataTable result = myData.Clone();
            foreach (int r in rows)
                if (r < myData.Rows.Count)
                    result.ImportRow(myData.Rows[r]);
                else if (result.Columns.Contains(ReturnColumn.ColumnName))
                {
                    // a row appended for a value typed into Find: its return value is taken from the grid
                    DataRow typed = result.NewRow();
                    DataColumn rc = result.Columns[ReturnColumn.ColumnName];
                    typed[rc] = Convert.ChangeType(myGrid.GetValueString(BxGridDA.ColumnUID(ReturnColumn), r), rc.DataType, System.Globalization.CultureInfo.InvariantCulture);
                    result.Rows.Add(typed);
                }
            if (result.Rows.Count == 0)
                return false;
            myContext.Client.OnCFLElementsPicked(result, myContext);
            return true;
        }

        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormClose(eventData, bubbleEvent);
            if (!eventData.BeforeAction && myContext != null && myContext.Client != null && myContext.Client.ContainerForm != null)
                myContext.Client.ContainerForm.EnableAfterServerForm(this);
        }

        /// <summary>
        /// The where clause with a filter on the code column added when a filter text is given:
        /// the text is a prefix, '*' stands for any characters.
        /// </summary>
        protected string CreateWhereWithWilcardCodeFilterIfNeeded(string where, string filterText, DataColumn codeColumn)
        {
            if (IsEmpty(filterText))
                return where;
            string pattern = filterText.Trim().Replace("'", "''").Replace("*", "%");
            if (!pattern.EndsWith("%"))
                pattern += "%";
            string filter = BxCoreUtility.QDBColumnName(codeColumn) + " LIKE N'" + pattern + "'";
            return IsEmpty(where) ? filter : "(" + where + ") AND " + filter;
        }
    }
}

namespace BxLib
{
    /// <summary>A host choose-from-list of a field or grid column; ID is the UID the form's list collection knows it by.</summary>
    public class BxChooseFromListUI
    {
        public BxChooseFromListUI(SAPbouiCOM.ChooseFromList cfl)
        {
            SBOChooseFromList = cfl;
        }

        public SAPbouiCOM.ChooseFromList SBOChooseFromList { get; private set; }
        public string ID { get { return SBOChooseFromList.UniqueID; } }
    }
}
