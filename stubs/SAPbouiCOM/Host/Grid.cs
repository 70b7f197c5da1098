// Stand-in for the SAP Business One UI API (SAPbouiCOM): the grid item and the data table it shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SAPbouiCOM.Host
{
    /// <summary>
    /// Keeps a grid whose columns follow its data table. Setting DataTable hooks
    /// ColumnsHost.Rebuild to the table's Changed event and the selection to RowRemoved. Filling,
    /// clearing or adding columns then rebuilds the grid columns, keeping those with the same id
    /// plus a RowsHeader column, and removing rows shifts the selected row numbers. Data table
    /// values are held in one list per column and converted to the column's type on every write.
    /// Click, PressLink and UserSetValue act as a person would, raising before and after events
    /// through the form.
    /// </summary>
    public class GridHost : HostObject, Grid
    {
        internal readonly FormHost Form;
        internal readonly ItemHost Item;
        private DataTableHost myTable;
        internal readonly GridColumnsHost ColumnsHost;
        internal readonly SelectedRowsHost Selection = new SelectedRowsHost();

        public GridHost(FormHost form, ItemHost item) { Form = form; Item = item; ColumnsHost = new GridColumnsHost(this); }

        public GridColumns Columns { get { return ColumnsHost; } }
        public DataTable DataTable
        {
            get { return myTable; }
            set
            {
                if (myTable != null) { myTable.Changed -= ColumnsHost.Rebuild; myTable.RowRemoved -= Selection.RowRemoved; }
                myTable = (DataTableHost)value;
                if (myTable != null) { myTable.Changed += ColumnsHost.Rebuild; myTable.RowRemoved += Selection.RowRemoved; }
                ColumnsHost.Rebuild();
            }
        }
        internal DataTableHost Table { get { return myTable; } }
        Item Grid.Item { get { return Item; } }
        internal readonly CommonSettingHost Settings = new CommonSettingHost();
        public CommonSetting CommonSetting { get { return Settings; } }
        public GridRows Rows { get { return new GridRowsHost(this); } }
        public BoMatrixSelect SelectionMode { get; set; } = BoMatrixSelect.ms_Auto;
        /// <summary>
        /// The body is empty, so column widths stay as they were set; the client fits them to their
        /// contents.
        /// </summary>
        public void AutoResizeColumns() { }
        /// <summary>Number of leading columns the rows are grouped by (0: no grouping).</summary>
        public int CollapseLevel { get; set; }
        /// <summary>Whether the groups are shown collapsed (CollapseAll/ExpandAll); not drawn by the stand-in.</summary>
        public bool Collapsed;
    }

    public class CommonSettingHost : HostObject, CommonSetting
    {
        /// <summary>Background colour (RGB as the client takes it) by row and column.</summary>
        public readonly Dictionary<Tuple<int, int>, int> CellBackColors = new Dictionary<Tuple<int, int>, int>();
        public void SetCellBackColor(int Row, int Column, int Color) { lock (CellBackColors) CellBackColors[Tuple.Create(Row, Column)] = Color; }
    }

    public class GridRowsHost : HostObject, GridRows
    {
        private readonly GridHost myGrid;
        public GridRowsHost(GridHost grid) { myGrid = grid; }
        protected override bool Transient { get { return true; } }
        public int Count { get { return myGrid.Table == null ? 0 : myGrid.Table.RowCount; } }
        public SelectedRows SelectedRows { get { return myGrid.Selection; } }
        public void CollapseAll() { myGrid.Collapsed = true; }
        public void ExpandAll() { myGrid.Collapsed = false; }
    }

    public class SelectedRowsHost : HostObject, SelectedRows
    {
        private readonly List<int> myRows = new List<int>();
        public int Count { get { return myRows.Count; } }
        public int Item(object Index, BoOrderType OrderType = BoOrderType.ot_RowOrder)
        {
            int i = Convert.ToInt32(Index);
            List<int> l = OrderType == BoOrderType.ot_RowOrder ? myRows.OrderBy(r => r).ToList() : myRows;
            if (i < 0 || i >= l.Count) throw Err.Make("SelectedRows - Index out of range [" + i + "]");
            return l[i];
        }
        public void Add(int Row) { if (!myRows.Contains(Row)) myRows.Add(Row); }
        /// <summary>Removes the selection at a position (from 0, in row order).</summary>
        public void Remove(int Index) { myRows.Remove(Item(Index)); }
        public void Clear() { myRows.Clear(); }
        /// <summary>A row of the grid's table was removed (-1: all were): its selection goes, the rows after it move up.</summary>
        internal void RowRemoved(int row)
        {
            if (row < 0) myRows.Clear();
            else for (int i = myRows.Count - 1; i >= 0; i--) if (myRows[i] == row) myRows.RemoveAt(i); else if (myRows[i] > row) myRows[i]--;
        }
        /// <summary>The selected row indexes in row order (a copy, so it crosses to the add-on's process by value).</summary>
        public IEnumerator GetEnumerator() { return myRows.OrderBy(r => r).ToList().GetEnumerator(); }
    }

    public class GridColumnsHost : HostObject, GridColumns
    {
        public const string RowsHeader = "RowsHeader";
        private readonly GridHost myGrid;
        public readonly List<GridColumnHost> List = new List<GridColumnHost>();
        public GridColumnsHost(GridHost grid) { myGrid = grid; }
        public int Count { get { lock (List) return List.Count; } }
        public GridColumn Item(object Index) { return Lookup.Find(List, Index, c => c.UniqueID, "GridColumn"); }

        /// <summary>One grid column per data table column, plus the row header; settings of kept columns stay.</summary>
        internal void Rebuild()
        {
            lock (List)
            {
                var old = List.ToDictionary(c => c.UniqueID);
                List.Clear();
                List.Add(old.ContainsKey(RowsHeader) ? old[RowsHeader] : new GridColumnHost(myGrid, RowsHeader));
                if (myGrid.Table != null)
                    foreach (DataColumnHost d in myGrid.Table.ColumnList)
                        List.Add(old.ContainsKey(d.Name) ? old[d.Name] : new GridColumnHost(myGrid, d.Name) { TitleCaption = d.Name });
            }
        }
        public IEnumerator GetEnumerator() { lock (List) return new SnapshotEnumerator(List.ToArray()); }
    }

    public class GridColumnHost : HostObject, GridColumn
    {
        private readonly GridHost myGrid;
        private readonly ColumnTitleHost myTitle = new ColumnTitleHost();
        public GridColumnHost(GridHost grid, string uid) { myGrid = grid; UniqueID = uid; }
        public string UniqueID { get; private set; }
        public BoGridColumnType Type { get; set; }
        public ColumnTitle TitleObject { get { return myTitle; } }
        internal string TitleCaption { set { myTitle.Caption = value; } }
        public string Description { get; set; } = "";
        public bool Editable { get; set; } = true;
        public bool Visible { get; set; } = true;
        public int Width { get; set; } = 40;
        public bool RightJustified { get; set; }
        /// <summary>Whether editing a cell of the column puts the form into update mode.</summary>
        public bool AffectsFormMode { get; set; } = true;
        /// <summary>Background colour of the column's cells (RGB as an int, -1: the grid's).</summary>
        public int BackColor { get; set; } = -1;

        /// <summary>A click on a cell of this column (grid rows from 0; -1: the column's header), then pressed; the row header selects the row.</summary>
        public void Click(int RowIndex, bool DoubleClick = false, int Modifiers = 0)
        {
            FormHost form = myGrid.Form;
            if (!form.Act(BoEventTypes.et_CLICK, myGrid.Item.UniqueID, UniqueID, RowIndex, () =>
            {
                form.ActiveItemHost = myGrid.Item;
                if (UniqueID == GridColumnsHost.RowsHeader && myGrid.SelectionMode != BoMatrixSelect.ms_None)
                {
                    if ((Modifiers & (int)BoModifiersEnum.mt_CTRL) == 0 || myGrid.SelectionMode == BoMatrixSelect.ms_Single) myGrid.Selection.Clear();
                    myGrid.Selection.Add(RowIndex);
                }
            })) return;
            if (DoubleClick) form.Act(BoEventTypes.et_DOUBLE_CLICK, myGrid.Item.UniqueID, UniqueID, RowIndex, null);
            else if (RowIndex == -1) form.Act(BoEventTypes.et_ITEM_PRESSED, myGrid.Item.UniqueID, UniqueID, -1, null);
            else if (Type == BoGridColumnType.gct_CheckBox && Editable)
                form.Act(BoEventTypes.et_ITEM_PRESSED, myGrid.Item.UniqueID, UniqueID, RowIndex, () =>
                {
                    myGrid.Table.SetValue(UniqueID, RowIndex, System.Convert.ToString(myGrid.Table.GetValue(UniqueID, RowIndex)) == "Y" ? "N" : "Y");
                    if (AffectsFormMode && form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                }, true);
            else form.Act(BoEventTypes.et_ITEM_PRESSED, myGrid.Item.UniqueID, UniqueID, RowIndex, null);
        }

        /// <summary>The link arrow of a cell pressed by the person (grid rows from 0): et_CLICK, then et_MATRIX_LINK_PRESSED, as on a matrix cell.</summary>
        public void PressLink(int row)
        {
            if (myGrid.Table == null || row < 0 || row >= myGrid.Table.RowCount) throw Err.Make("Grid - Row out of range [" + row + "]");
            FormHost form = myGrid.Form;
            if (form.Act(BoEventTypes.et_CLICK, myGrid.Item.UniqueID, UniqueID, row, () => form.ActiveItemHost = myGrid.Item))
                form.Act(BoEventTypes.et_MATRIX_LINK_PRESSED, myGrid.Item.UniqueID, UniqueID, row, null);
        }

        /// <summary>
        /// A value typed or chosen by the person into a cell (grid rows from 0): et_VALIDATE, or
        /// et_COMBO_SELECT in a combo box column, before and after; BubbleEvent=false puts the old
        /// value back. A check box cell takes Y or N: a cell that changes is clicked. A value ending in
        /// {TAB} is left by Tab: et_KEY_DOWN (char 9) on the cell before the validate; BubbleEvent=false
        /// there keeps the typed value and stops (the add-on opened its own list).
        /// </summary>
        public bool UserSetValue(int row, string value)
        {
            bool tab = value.EndsWith("{TAB}");
            if (tab) value = value.Substring(0, value.Length - 5);
            DataTableHost t = myGrid.Table;
            if (t == null || row < 0 || row >= t.RowCount) throw Err.Make("Grid - Row out of range [" + row + "]");
            if (!Editable) throw Err.Make("Grid - Column not editable [" + UniqueID + "]");
            FormHost form = myGrid.Form;
            form.ActiveItemHost = myGrid.Item;
            object old = t.GetValue(UniqueID, row);
            if (Type == BoGridColumnType.gct_CheckBox)
            {
                if (value != "Y" && value != "N") throw Err.Make("Grid - Check box takes Y or N [" + value + "]");
                if (System.Convert.ToString(old) != value) Click(row);
                return System.Convert.ToString(t.GetValue(UniqueID, row)) == value;
            }
            t.SetValue(UniqueID, row, value);
            if (tab && !form.Raise(BoEventTypes.et_KEY_DOWN, true, myGrid.Item.UniqueID, UniqueID, row, charPressed: 9)) return true;
            bool changed = !Equals(old, t.GetValue(UniqueID, row));
            BoEventTypes type = Type == BoGridColumnType.gct_ComboBox ? BoEventTypes.et_COMBO_SELECT : BoEventTypes.et_VALIDATE;
            if (!form.Raise(type, true, myGrid.Item.UniqueID, UniqueID, row, changed))
            {
                t.SetValue(UniqueID, row, old);
                return false;
            }
            if (changed && AffectsFormMode && form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
            form.Raise(type, false, myGrid.Item.UniqueID, UniqueID, row, changed);
            if (type == BoEventTypes.et_VALIDATE) form.Raise(BoEventTypes.et_LOST_FOCUS, false, myGrid.Item.UniqueID, UniqueID, row);
            return true;
        }
    }

    public class DataTablesHost : HostObject, DataTables
    {
        private readonly FormHost myForm;
        public readonly List<DataTableHost> List = new List<DataTableHost>();
        public DataTablesHost(FormHost form) { myForm = form; }
        public int Count { get { lock (List) return List.Count; } }
        public DataTable Item(object Index) { return Lookup.Find(List, Index, t => t.UniqueID, "DataTable"); }
        public DataTable Add(string UID)
        {
            lock (List)
            {
                if (List.Any(t => t.UniqueID == UID)) throw Err.Make("DataTable - Already exists [" + UID + "]");
                var t = new DataTableHost(myForm.App, UID);
                List.Add(t);
                return t;
            }
        }
        public IEnumerator GetEnumerator() { lock (List) return new SnapshotEnumerator(List.ToArray()); }
    }

    public class DataTableHost : HostObject, DataTable
    {
        private readonly ApplicationHost myApp;
        private readonly DataColumnsHost myColumns;
        internal int RowCount;
        internal event Action Changed;
        internal event Action<int> RowRemoved;

        public DataTableHost(ApplicationHost app, string uid) { myApp = app; UniqueID = uid; myColumns = new DataColumnsHost(this); }

        public string UniqueID { get; private set; }
        public DataColumns Columns { get { return myColumns; } }
        internal DataColumnHost[] ColumnList { get { lock (myColumns.List) return myColumns.List.ToArray(); } }
        public DataRows Rows { get { return new DataRowsHost(this); } }
        public bool IsEmpty { get { return RowCount == 0; } }

        private DataColumnHost Col(object column) { return (DataColumnHost)myColumns.Item(column); }
        private void CheckRow(int row) { if (row < 0 || row >= RowCount) throw Err.Make("DataTable - Row out of range [" + row + "]"); }

        public object GetValue(object Column, int rowIndex) { CheckRow(rowIndex); return Col(Column).Values[rowIndex]; }
        public void SetValue(object Column, int rowIndex, object Value) { CheckRow(rowIndex); DataColumnHost c = Col(Column); c.Values[rowIndex] = c.Convert(Value); }

        /// <summary>Runs the query on the company database; the result's columns and rows replace the table's.</summary>
        public void ExecuteQuery(string Query)
        {
            if (myApp.QueryRunner == null) throw Err.Make("DataTable - No company database");
            System.Data.DataTable result;
            try { result = myApp.QueryRunner(Query, null); }
            catch (Exception e) { throw Err.Make("DataTable - Query failed: " + e.Message); }
            Fill(result);
        }

        /// <summary>The result's columns and rows replace the table's.</summary>
        internal void Fill(System.Data.DataTable result)
        {
            lock (myColumns.List)
            {
                myColumns.List.Clear();
                foreach (System.Data.DataColumn dc in result.Columns)
                {
                    var c = new DataColumnHost(this, dc.ColumnName, FieldType(dc.DataType), dc.MaxLength);
                    foreach (System.Data.DataRow r in result.Rows) c.Values.Add(c.Convert(r[dc]));
                    myColumns.List.Add(c);
                }
                RowCount = result.Rows.Count;
            }
            Changed?.Invoke();
        }

        private static BoFieldsType FieldType(Type t)
        {
            if (t == typeof(int) || t == typeof(long) || t == typeof(short)) return BoFieldsType.ft_Integer;
            if (t == typeof(decimal) || t == typeof(double) || t == typeof(float)) return BoFieldsType.ft_Float;
            if (t == typeof(DateTime)) return BoFieldsType.ft_Date;
            return BoFieldsType.ft_AlphaNumeric;
        }

        public void Clear()
        {
            lock (myColumns.List) myColumns.List.Clear();
            RowCount = 0;
            Changed?.Invoke();
        }

        internal void ColumnsChanged() { Changed?.Invoke(); }

        internal void AddRows(int count)
        {
            foreach (DataColumnHost c in ColumnList) for (int i = 0; i < count; i++) c.Values.Add(c.Convert(null));
            RowCount += count;
        }
        internal void ClearRows()
        {
            foreach (DataColumnHost c in ColumnList) c.Values.Clear();
            RowCount = 0;
            RowRemoved?.Invoke(-1);
        }
        internal void RemoveRow(int index)
        {
            CheckRow(index);
            foreach (DataColumnHost c in ColumnList) c.Values.RemoveAt(index);
            RowCount--;
            RowRemoved?.Invoke(index);
        }
    }

    public class DataRowsHost : HostObject, DataRows
    {
        private readonly DataTableHost myTable;
        public DataRowsHost(DataTableHost table) { myTable = table; }
        protected override bool Transient { get { return true; } }
        public int Count { get { return myTable.RowCount; } }
        public void Add(int Count = 1) { myTable.AddRows(Count); }
        public void Remove(int Index) { myTable.RemoveRow(Index); }
        public void Clear() { myTable.ClearRows(); }
    }

    public class DataColumnsHost : HostObject, DataColumns
    {
        private readonly DataTableHost myTable;
        public readonly List<DataColumnHost> List = new List<DataColumnHost>();
        public DataColumnsHost(DataTableHost table) { myTable = table; }
        public int Count { get { lock (List) return List.Count; } }
        public DataColumn Item(object Index) { return Lookup.Find(List, Index, c => c.Name, "DataColumn"); }
        public DataColumn Add(string UID, BoFieldsType ColFieldType, int MaxLength = 0)
        {
            DataColumnHost c;
            lock (List)
            {
                if (List.Any(x => x.Name == UID)) throw Err.Make("DataColumn - Already exists [" + UID + "]");
                c = new DataColumnHost(myTable, UID, ColFieldType, MaxLength);
                for (int i = 0; i < myTable.RowCount; i++) c.Values.Add(c.Convert(null));
                List.Add(c);
            }
            myTable.ColumnsChanged();
            return c;
        }
        public IEnumerator GetEnumerator() { lock (List) return new SnapshotEnumerator(List.ToArray()); }
    }

    public class DataColumnHost : HostObject, DataColumn
    {
        internal readonly DataTableHost Table;
        public readonly List<object> Values = new List<object>();
        internal readonly int MaxLength;
        public DataColumnHost(DataTableHost table, string name, BoFieldsType type, int maxLength) { Table = table; Name = name; Type = type; MaxLength = maxLength; }
        public string Name { get; private set; }
        public BoFieldsType Type { get; private set; }
        public DataCells Cells { get { return new DataCellsHost(this); } }

        /// <summary>Values are kept in the column's type (numbers, dates, text).</summary>
        internal object Convert(object v)
        {
            if (v == DBNull.Value) v = null;
            switch (Type)
            {
                case BoFieldsType.ft_Integer:
                case BoFieldsType.ft_ShortNumber:
                    return v == null || v as string == "" ? 0 : System.Convert.ToInt32(v, CultureInfo.InvariantCulture);
                case BoFieldsType.ft_Float:
                case BoFieldsType.ft_Quantity:
                case BoFieldsType.ft_Price:
                case BoFieldsType.ft_Rate:
                case BoFieldsType.ft_Measure:
                case BoFieldsType.ft_Sum:
                case BoFieldsType.ft_Percent:
                    return v == null || v as string == "" ? 0.0 : System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case BoFieldsType.ft_Date:
                    if (v == null || v as string == "") return new DateTime(1899, 12, 30);
                    if (v is string s && s.Length == 8 && DateTime.TryParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)) return d;
                    return System.Convert.ToDateTime(v, CultureInfo.InvariantCulture);
                default:
                    string t = v == null ? "" : System.Convert.ToString(v, CultureInfo.InvariantCulture);
                    return MaxLength > 0 && t.Length > MaxLength ? t.Substring(0, MaxLength) : t;
            }
        }
    }

    public class DataCellsHost : HostObject, DataCells
    {
        private readonly DataColumnHost myColumn;
        public DataCellsHost(DataColumnHost column) { myColumn = column; }
        protected override bool Transient { get { return true; } }
        public int Count { get { return myColumn.Table.RowCount; } }
        /// <summary>Cells are numbered by row, from 0.</summary>
        public DataCell Item(object Index)
        {
            int row = System.Convert.ToInt32(Index);
            if (row < 0 || row >= myColumn.Table.RowCount) throw Err.Make("DataCells - Row out of range [" + row + "]");
            return new DataCellHost(myColumn, row);
        }
    }

    public class DataCellHost : HostObject, DataCell
    {
        private readonly DataColumnHost myColumn;
        private readonly int myRow;
        public DataCellHost(DataColumnHost column, int row) { myColumn = column; myRow = row; }
        protected override bool Transient { get { return true; } }
        public object Value
        {
            get { return myColumn.Values[myRow]; }
            set { myColumn.Values[myRow] = myColumn.Convert(value); }
        }
    }
}
