/*
 * Wraps one host grid item and the host data table bound to it, and passes every cell through that
 * data table. The constructor takes over or creates the item, binds a data table of the same UID
 * and registers the grid with the form before InitializeComponent adds the columns. Each added
 * column gets a host data column and a BxGridColumn kept in myColumns. Cell values move as text
 * through ToText, ToInt, ToDecimal and ToDate, with invariant numbers, yyyyMMdd dates and Y/N
 * flags. Row counts are read from the host data table, so the data table, not myColumns, decides
 * which rows exist.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BxLibCore;
using SAPbouiCOM;

namespace BxLib
{
    /// <summary>
    /// A grid on a framework form: a host grid item showing a host data table of the same UID.
    /// Derived grids add their columns in InitializeComponent (AddColumnForDataColumn, AddColumn);
    /// rows are filled through GetDataTableData / SetDataTableData or cell by cell. The form hands
    /// the grid the host events of its item (ItemEvent_...) and the row menus while it is the
    /// active item (MenuEvent_AddRow, ...DeleteRow, ...DuplicateRow).
    /// </summary>
    public partial class BxGridDA : BxGrid, BxMultiRowUIItem
    {
        /// <summary>
        /// The host grid item; its Specific object is cast to a Grid by AsGrid on each use.
        /// </summary>
        private readonly SAPbouiCOM.Item myItem;
        /// <summary>
        /// The host data table shown by the grid; RowCount, GetDataTableData and every
        /// GetValue/SetValue read or write it directly.
        /// </summary>
        private readonly SAPbouiCOM.DataTable myDataTable;
        /// <summary>
        /// How many rows high the grid is laid out (see Layout); it does not limit how many data
        /// rows the grid holds.
        /// </summary>
        private readonly int myRows;
        /// <summary>
        /// Set for a grid taken over from a host system form; Layout then leaves its position and
        /// size alone.
        /// </summary>
        private readonly bool mySystemGrid;
        /// <summary>
        /// The grid's columns in the order they were added, including the user-defined field
        /// columns added by InitializeComponent; FindColumn searches this list.
        /// </summary>
        private readonly List<BxGridColumn> myColumns = new List<BxGridColumn>();
        /// <summary>
        /// Editable value given to each column added later, so columns added after
        /// SetEditable(false) start read-only too.
        /// </summary>
        private bool myEditable = true;

        /// <summary>
        /// A grid created on the form, with no instance parameter.
        /// </summary>
        public BxGridDA(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows)
            : this(app, parent, layoutConditions, uid, rows, false, null)
        {
        }

        /// <summary>
        /// Same, letting the caller take over an existing item of a system form.
        /// </summary>
        public BxGridDA(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid)
            : this(app, parent, layoutConditions, uid, rows, systemGrid, null)
        {
        }

        /// <param name="rows">Visible rows: the grid is this many rows high.</param>
        /// <param name="systemGrid">The grid is on a host system form: the item exists already and is only taken over.</param>
        public BxGridDA(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam)
            : base(app, parent, layoutConditions)
        {
            // Stored before PreInitialize and InitializeComponent run, so overrides called from
            // this constructor can read them.
            myRows = rows;
            mySystemGrid = systemGrid;
            // Runs before the item exists. It is the only place a derived grid sees instanceParam
            // before InitializeComponent, because derived constructor bodies have not run yet when
            // these virtual calls are made.
            PreInitialize(instanceParam);
            // The host form the item belongs to.
            Form form = ContainerForm.SBOForm;
            // A system grid's item already exists under this UID and is looked up; Items.Item
            // fails if it is missing. Otherwise a new grid item is added.
            if (systemGrid)
                myItem = form.Items.Item(uid);
            else
                myItem = AddSBOItem(uid, BoFormItemTypes.it_GRID);
            // A grid taken over from a system form or loaded from a form file may already have its
            // data table; that one is reused.
            myDataTable = AsGrid.DataTable;
            if (myDataTable == null)
            {
                // Otherwise a data table named after the grid UID is created and bound, so the
                // grid and its data table share the UID.
                myDataTable = form.DataSources.DataTables.Add(uid);
                AsGrid.DataTable = myDataTable;
            }
            // Registered before InitializeComponent, so the form routes item events to this grid
            // from then on.
            ContainerForm.RegisterEventComponent(uid, this);
            // Runs last, with the item and data table in place, because AddColumn writes host data
            // columns.
            InitializeComponent();
        }

        #region Building

        /// <summary>
        /// Empty hook; derived grids read instanceParam here.
        /// </summary>
        protected virtual void PreInitialize(object instanceParam)
        {
        }

        /// <summary>Adds the grid's columns; derived grids add theirs and call the base, which adds the user-defined field columns (UseUDF).</summary>
        public virtual void InitializeComponent()
        {
            AddUDFColumns();
        }

        /// <summary>Called by the form when it has finished loading.</summary>
        public override void OnLoadCompleted(BxFormUI form)
        {
        }

        /// <summary>UID of the grid column for a data set column: its name, as BxCoreUtility normalizes it.</summary>
        public static string ColumnUID(System.Data.DataColumn column)
        {
            // Grid column UIDs are derived only through this call, so mapping a DataColumn to a
            // cell needs no lookup table.
            return BxCoreUtility.GetNormalizedColumnName(column);
        }

        /// <summary>
        /// Caption is the given title, else the DataColumn's caption, else its name. Length is
        /// MaxLength where positive, else 0 (DataColumn.MaxLength is -1 for non-text columns). A
        /// linked object key of null is still stored.
        /// </summary>
        public BxGridColumn AddColumnForDataColumn(System.Data.DataColumn column, BoLinkedObject linkedObject = BoLinkedObject.lf_None, string linkedObjectKey = null, string title = null)
        {
            // a column of valid values (ClrType VV...Enum) holds their codes as text, as the grids set them
            BxGridColumn c = AddColumn(title ?? (IsEmpty(column.Caption) ? column.ColumnName : column.Caption), ColumnUID(column),
                UITypeOf(column.DataType), (column.ExtendedProperties["ClrType"] as string ?? "").StartsWith("VV") ? BoFieldsType.ft_AlphaNumeric : FieldTypeOf(column.DataType),
                column.MaxLength > 0 ? column.MaxLength : 0, column, linkedObject);
            // Kept by column UID so event code can find the linked object's key field.
            LinkedObjectKeys[c.UniqueID] = linkedObjectKey;
            return c;
        }

        /// <summary>
        /// A column with no DataColumn behind it, such as one added for a user-defined field.
        /// </summary>
        public BxGridColumn AddColumn(string caption, string uid, BoGridColumnType uiType, BoFieldsType fieldType = BoFieldsType.ft_AlphaNumeric, int length = 254)
        {
            return AddColumn(caption, uid, uiType, fieldType, length, null, BoLinkedObject.lf_None);
        }

        /// <summary>
        /// The same, with a linked object for the column's link arrow.
        /// </summary>
        public BxGridColumn AddColumn(string caption, string uid, BoGridColumnType uiType, BoFieldsType fieldType, int length, BoLinkedObject linkedObject)
        {
            return AddColumn(caption, uid, uiType, fieldType, length, null, linkedObject);
        }

        /// <summary>
        /// All the public AddColumn and AddColumnForDataColumn overloads end here.
        /// </summary>
        private BxGridColumn AddColumn(string caption, string uid, BoGridColumnType uiType, BoFieldsType fieldType, int length,
            System.Data.DataColumn dataColumn, BoLinkedObject linkedObject)
        {
            // On a form built from a form file the data table may already hold a column of this
            // UID; adding it again would duplicate it. Only then is the existing column list
            // scanned.
            bool held = false;
            if (ContainerForm.CreatedFromSRFFile)
                foreach (SAPbouiCOM.DataColumn column in myDataTable.Columns)
                    held |= column.Name == uid;
            // On other forms a host data column is added unconditionally.
            if (!held)
                myDataTable.Columns.Add(uid, fieldType, length);
            // Each call makes a new BxGridColumn, so calling twice with one UID puts two entries
            // in myColumns; FindColumn returns the first.
            BxGridColumn c = new BxGridColumn(this, uid, dataColumn, linkedObject);
            myColumns.Add(c);
            // Caption, UI type and editability are set after the data column exists, so the grid
            // column can take them.
            c.Caption = caption;
            c.UIType = uiType;
            // Follows the grid-wide setting current at the time of adding.
            c.Editable = myEditable;
            return c;
        }

        /// <summary>Key column of the linked object of each grid column (by column UID), where one was given.</summary>
        public readonly Dictionary<string, string> LinkedObjectKeys = new Dictionary<string, string>();

        /// <summary>
        /// Boolean DataColumns become check boxes; every other type becomes an edit text.
        /// </summary>
        private static BoGridColumnType UITypeOf(Type type)
        {
            return type == typeof(bool) ? BoGridColumnType.gct_CheckBox : BoGridColumnType.gct_EditText;
        }

        /// <summary>
        /// Integer CLR types map to ft_Integer and floating or decimal types to ft_Float.
        /// Everything else is stored as text, including DateTime and bool, which are kept as
        /// yyyyMMdd and Y/N.
        /// </summary>
        private static BoFieldsType FieldTypeOf(Type type)
        {
            if (type == typeof(int) || type == typeof(long) || type == typeof(short))
                return BoFieldsType.ft_Integer;
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
                return BoFieldsType.ft_Float;
            return BoFieldsType.ft_AlphaNumeric;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The host item itself, for properties not wrapped here.
        /// </summary>
        public SAPbouiCOM.Item Item { get { return myItem; } }
        public string UniqueID { get { return myItem.UniqueID; } }
        public bool SystemGrid { get { return mySystemGrid; } }
        /// <summary>
        /// Re-cast on each access rather than cached.
        /// </summary>
        public SAPbouiCOM.Grid AsGrid { get { return (Grid)myItem.Specific; } }
        public SAPbouiCOM.GridRows AsGridRows { get { return AsGrid.Rows; } }
        public SAPbouiCOM.DataColumns AsGridDataTableColumns { get { return myDataTable.Columns; } }
        public SAPbouiCOM.DataTable SBODataTable { get { return myDataTable; } }
        /// <summary>
        /// The live myColumns list, not a copy: adding or removing through it changes what
        /// FindColumn sees.
        /// </summary>
        public IList<BxGridColumn> Columns { get { return myColumns; } }
        /// <summary>
        /// Counts host data table rows, whether or not they are visible.
        /// </summary>
        public int RowCount { get { return myDataTable.Rows.Count; } }

        /// <summary>
        /// Passed straight to the host grid.
        /// </summary>
        public BoMatrixSelect SelectionMode
        {
            get { return AsGrid.SelectionMode; }
            set { AsGrid.SelectionMode = value; }
        }

        /// <summary>Whether the grid's columns can be edited (each column can still be set on its own).</summary>
        public bool Editable
        {
            // Returns the last grid-wide value, not the state of any single column.
            get { return myEditable; }
            set { SetEditable(value); }
        }

        /// <summary>
        /// Overwrites every existing column, undoing per-column settings made earlier. The value is
        /// also kept in myEditable for columns added later.
        /// </summary>
        public void SetEditable(bool editable)
        {
            // Stored first so AddColumn picks it up.
            myEditable = editable;
            foreach (BxGridColumn c in myColumns)
                c.Editable = editable;
        }

        /// <summary>
        /// Position is read from the item; Bottom adds Height to Top, for stacking items below the
        /// grid.
        /// </summary>
        public int Left { get { return myItem.Left; } }
        public int Top { get { return myItem.Top; } }
        public int Bottom { get { return myItem.Top + myItem.Height; } }

        /// <summary>
        /// Enabled and Visible are separate host item properties.
        /// </summary>
        public bool Enabled
        {
            get { return myItem.Enabled; }
            set { myItem.Enabled = value; }
        }

        /// <summary>
        /// The form that owns the grid.
        /// </summary>
        public BxFormUI GetBxForm()
        {
            return ContainerForm;
        }

        /// <summary>
        /// Linear search, comparing UIDs case-sensitively.
        /// </summary>
        public BxGridColumn FindColumn(string uid)
        {
            foreach (BxGridColumn c in myColumns)
                if (c.UniqueID == uid)
                    return c;
            // The row header column is never in myColumns. A fresh BxGridColumn is made for it on
            // every call so events on the row headers still get a column; any other unknown UID
            // gives null.
            return uid == RowsHeaderColumnUID ? new BxGridColumn(this, uid, null, BoLinkedObject.lf_None) : null; // the host grid's row headers
        }

        /// <summary>The selected rows (grid rows from 0), in row order.</summary>
        public int[] GetSelectedRows()
        {
            // Host selection indexes, taken in row order so callers get them ascending.
            List<int> rows = new List<int>();
            // Read once; the host collection reflects the current selection.
            SelectedRows selected = AsGridRows.SelectedRows;
            for (int i = 0; i < selected.Count; i++)
                rows.Add(selected.Item(i, BoOrderType.ot_RowOrder));
            return rows.ToArray();
        }

        #endregion

        #region Rows and values

        /// <summary>Empties the grid and gives it rowCount empty rows.</summary>
        public void InitRows(int rowCount)
        {
            // Rows are removed from the end one at a time until none are left. The remaining rows
            // are then added in a single call, e.g. InitRows(3) on a 5-row grid removes 5 and adds
            // 3 empty rows.
            while (myDataTable.Rows.Count > 0)
                myDataTable.Rows.Remove(myDataTable.Rows.Count - 1);
            // Zero or negative counts leave the grid empty.
            if (rowCount > 0)
                myDataTable.Rows.Add(rowCount);
        }

        /// <summary>
        /// Empty means no rows at all.
        /// </summary>
        public override void Empty()
        {
            InitRows(0);
        }

        /// <summary>
        /// A count of 0 or less adds nothing and does not raise OnRowsAppended.
        /// </summary>
        public void AppendRows(int count)
        {
            if (count <= 0)
                return;
            // New rows go at the end, so indexes of existing rows do not change.
            myDataTable.Rows.Add(count);
            // Raised only after the host rows exist, so overrides can write into them.
            OnRowsAppended(count);
        }

        /// <summary>
        /// Later rows move up by one, so callers deleting several rows go from the highest index
        /// down, as MenuEvent_DeleteRow does.
        /// </summary>
        public void DeleteRow(int row)
        {
            myDataTable.Rows.Remove(row);
        }

        /// <summary>All the grid's rows, read from the host.</summary>
        public SBODataTableDA GetDataTableData()
        {
            // Columns come from the host data table, not from myColumns, so data columns a system
            // grid already had are read as well.
            List<string> uids = new List<string>();
            foreach (SAPbouiCOM.DataColumn c in myDataTable.Columns)
                uids.Add(c.Name);
            // Sized to the current row count; each cell is filled below.
            SBODataTableDA data = new SBODataTableDA(this, uids, RowCount);
            for (int r = 0; r < data.Rows.Length; r++)
                for (int c = 0; c < uids.Count; c++)
                    data.Rows[r][c] = ToText(myDataTable.GetValue(uids[c], r));
            return data;
        }

        /// <summary>Writes the rows back to the host grid: as many rows as the data has, every cell.</summary>
        public void SetDataTableData(SBODataTable data)
        {
            // The grid is emptied and resized to the data first, so rows beyond the data's count
            // are dropped.
            InitRows(data.Rows.Length);
            // Cells are written by column name, so the data may list its columns in any order as
            // long as each name exists in the host data table.
            for (int r = 0; r < data.Rows.Length; r++)
                for (int c = 0; c < data.Columns.Count; c++)
                    myDataTable.SetValue(data.Columns[c], r, data.Rows[r][c]);
        }

        /// <summary>
        /// Only the exact text "Y" counts as true; "N", an empty cell or any other text gives
        /// false.
        /// </summary>
        public bool GetValueBool(string columnUID, int row) { return GetValueString(columnUID, row) == "Y"; }
        public bool GetValueBool(System.Data.DataColumn column, int row) { return GetValueBool(ColumnUID(column), row); }
        /// <summary>
        /// Flags are written as Y/N text, the form GetValueBool and check box columns read.
        /// </summary>
        public void SetValueBool(int row, string columnUID, bool value) { myDataTable.SetValue(columnUID, row, value ? "Y" : "N"); }
        public void SetValueBool(int row, System.Data.DataColumn column, bool value) { SetValueBool(row, ColumnUID(column), value); }

        /// <summary>
        /// Every typed getter below starts from this text, so all share ToText's formatting.
        /// </summary>
        public string GetValueString(string columnUID, int row) { return ToText(myDataTable.GetValue(columnUID, row)); }
        public string GetValueString(System.Data.DataColumn column, int row) { return GetValueString(ColumnUID(column), row); }
        /// <summary>
        /// Empty cells read as 0, 0m or DateTime.MinValue through the converters below.
        /// </summary>
        public int GetValueInt(string columnUID, int row) { return ToInt(GetValueString(columnUID, row)); }
        public int GetValueInt(System.Data.DataColumn column, int row) { return GetValueInt(ColumnUID(column), row); }
        public decimal GetValueDecimal(string columnUID, int row) { return ToDecimal(GetValueString(columnUID, row)); }
        public decimal GetValueDecimal(System.Data.DataColumn column, int row) { return GetValueDecimal(ColumnUID(column), row); }
        public DateTime GetValueDate(string columnUID, int row) { return ToDate(GetValueString(columnUID, row)); }
        public DateTime GetValueDate(System.Data.DataColumn column, int row) { return GetValueDate(ColumnUID(column), row); }

        /// <summary>
        /// With SetOnlyNonEmptyValuesWithSetValue set, an empty value (as IsEmpty judges it) is
        /// skipped and the old cell text stays. Otherwise null is written as an empty string.
        /// </summary>
        public void SetValueString(int row, string columnUID, string value)
        {
            if (SetOnlyNonEmptyValuesWithSetValue && IsEmpty(value))
                return;
            myDataTable.SetValue(columnUID, row, value ?? "");
        }
        public void SetValueString(int row, System.Data.DataColumn column, string value) { SetValueString(row, ColumnUID(column), value); }
        /// <summary>
        /// The int goes to the host unconverted; unlike SetValueString, no empty-value rule
        /// applies.
        /// </summary>
        public void SetValueInt(int row, string columnUID, int value) { myDataTable.SetValue(columnUID, row, value); }
        public void SetValueInt(int row, System.Data.DataColumn column, int value) { SetValueInt(row, ColumnUID(column), value); }
        /// <summary>
        /// Invariant text keeps a dot as the decimal separator whatever the user's culture, e.g.
        /// 1234.5m becomes "1234.5".
        /// </summary>
        public void SetValueDecimal(int row, string columnUID, decimal value) { myDataTable.SetValue(columnUID, row, value.ToString(CultureInfo.InvariantCulture)); }
        public void SetValueDecimal(int row, System.Data.DataColumn column, decimal value) { SetValueDecimal(row, ColumnUID(column), value); }
        /// <summary>
        /// A date IsNullDate accepts is written as an empty cell; any other date becomes yyyyMMdd
        /// text.
        /// </summary>
        public void SetValueDate(int row, string columnUID, DateTime value) { myDataTable.SetValue(columnUID, row, FromDate(value)); }
        public void SetValueDate(int row, System.Data.DataColumn column, DateTime value) { SetValueDate(row, ColumnUID(column), value); }
        /// <summary>
        /// A null BxTime, or one that reports IsNull, gives an empty cell; otherwise its
        /// SBOInternalFormat text.
        /// </summary>
        public void SetValueTime(int row, string columnUID, BxTime value) { myDataTable.SetValue(columnUID, row, value == null || value.IsNull() ? "" : value.SBOInternalFormat); }
        public void SetValueTime(int row, System.Data.DataColumn column, BxTime value) { SetValueTime(row, ColumnUID(column), value); }

        // the same, with the column first (column, row, value)
        public void SetValueString(string columnUID, int row, string value) { SetValueString(row, columnUID, value); }
        /// <summary>
        /// These overloads only reorder the arguments and forward to the row-first versions above.
        /// </summary>
        public void SetValueString(System.Data.DataColumn column, int row, string value) { SetValueString(row, ColumnUID(column), value); }
        public void SetValueInt(string columnUID, int row, int value) { SetValueInt(row, columnUID, value); }
        public void SetValueInt(System.Data.DataColumn column, int row, int value) { SetValueInt(row, ColumnUID(column), value); }
        public void SetValueDecimal(string columnUID, int row, decimal value) { SetValueDecimal(row, columnUID, value); }
        public void SetValueDecimal(System.Data.DataColumn column, int row, decimal value) { SetValueDecimal(row, ColumnUID(column), value); }
        public void SetValueBool(string columnUID, int row, bool value) { SetValueBool(row, columnUID, value); }
        public void SetValueBool(System.Data.DataColumn column, int row, bool value) { SetValueBool(row, ColumnUID(column), value); }
        public void SetValueDate(string columnUID, int row, DateTime value) { SetValueDate(row, columnUID, value); }
        public void SetValueDate(System.Data.DataColumn column, int row, DateTime value) { SetValueDate(row, ColumnUID(column), value); }
        public void SetValueTime(string columnUID, int row, BxTime value) { SetValueTime(row, columnUID, value); }
        public void SetValueTime(System.Data.DataColumn column, int row, BxTime value) { SetValueTime(row, ColumnUID(column), value); }

        /// <summary>Any value, written as the grid shows it (Y/N, yyyyMMdd, HHmm, invariant numbers).</summary>
        public void SetValueObject(string columnUID, int row, object value) { SetValueString(row, columnUID, CellText(value)); }
        /// <summary>
        /// Goes through SetValueString, so the non-empty-only switch applies here too, unlike the
        /// typed SetValue methods.
        /// </summary>
        public void SetValueObject(System.Data.DataColumn column, int row, object value) { SetValueObject(ColumnUID(column), row, value); }
        /// <summary>
        /// Parsing of the cell text is left to BxCoreUtility.TimeParse.
        /// </summary>
        public BxTime GetValueTime(string columnUID, int row) { return BxCoreUtility.TimeParse(GetValueString(columnUID, row)); }
        public BxTime GetValueTime(System.Data.DataColumn column, int row) { return GetValueTime(ColumnUID(column), row); }

        /// <summary>
        /// Null gives an empty string; DateTime gives yyyyMMdd or empty through FromDate; anything
        /// else uses invariant Convert.ToString.
        /// </summary>
        internal static string ToText(object value)
        {
            if (value == null)
                return "";
            if (value is DateTime)
                return FromDate((DateTime)value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parsed as a decimal and then truncated toward zero, so "12.7" gives 12 and "1,234" gives
        /// 1234. Empty or blank gives 0; text that is not a number throws FormatException.
        /// </summary>
        internal static int ToInt(string s)
        {
            s = (s ?? "").Trim();
            return s.Length == 0 ? 0 : (int)decimal.Parse(s, NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Exponents are allowed as well, so "1.5E3" gives 1500. Empty or blank text gives 0m.
        /// </summary>
        internal static decimal ToDecimal(string s)
        {
            s = (s ?? "").Trim();
            return s.Length == 0 ? 0m : decimal.Parse(s, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Accepts exactly eight digits in year-month-day order after trimming; empty gives
        /// DateTime.MinValue and any other form throws FormatException.
        /// </summary>
        internal static DateTime ToDate(string s)
        {
            s = (s ?? "").Trim();
            return s.Length == 0 ? DateTime.MinValue : DateTime.ParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Inverse of ToDate for real dates; a null date becomes an empty cell rather than
        /// MinValue's text.
        /// </summary>
        internal static string FromDate(DateTime value)
        {
            return BxCoreUtility.IsNullDate(value) ? "" : value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        #endregion

        #region Layout

        /// <summary>
        /// Sizes each column to its contents on the host side.
        /// </summary>
        public void AutoResizeColumns()
        {
            AsGrid.AutoResizeColumns();
        }

        /// <summary>Fits the columns to their contents and the row headers to the number of rows.</summary>
        public void AutoResizeColumnsAndSetRowHeadersWidth()
        {
            // Row header width grows with the digits of the row count: 120 rows have 3 digits,
            // giving 10 + 7 * 3 = 31.
            AsGrid.AutoResizeColumns();
            AsGrid.Columns.Item("RowsHeader").Width = 10 + 7 * RowCount.ToString(CultureInfo.InvariantCulture).Length;
        }

        /// <summary>Fits the row headers to the number of rows.</summary>
        public void SetRowHeadersWidth()
        {
            // The same width rule without resizing the other columns; call again after the row
            // count changes by a power of ten.
            AsGrid.Columns.Item("RowsHeader").Width = 10 + 7 * RowCount.ToString(CultureInfo.InvariantCulture).Length;
        }

        /// <summary>
        /// Returns the height it takes so the caller can place the next component below it.
        /// </summary>
        public override int Layout(int left, int top, int width)
        {
            // One row more than the visible row count, e.g. rows 5 with RowHeight 14 and RowGap 1
            // gives 6 * 15 = 90.
            int height = (myRows + 1) * (RowHeight + RowGap);
            // A system grid keeps the host's placement but still reports this height.
            if (!mySystemGrid)
            {
                myItem.Left = left;
                myItem.Top = top;
                myItem.Width = width;
                myItem.Height = height;
            }
            return height;
        }

        #endregion

        #region Events

        /// <summary>Called by the form for the host events of the grid's item.</summary>
        public virtual void ItemEventHandler(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Null when the event is not on a known column; the Tab check below then does nothing.
            BxGridColumn column = FindColumn(eventData.ColUID);
            // Tab (character 9) pressed before the host acts, on a column with TriggerCFLEvents
            // and a row inside the grid.
            if (eventData.BeforeAction && eventData.EventType == BoEventTypes.et_KEY_DOWN && eventData.CharPressed == 9
                && column != null && column.TriggerCFLEvents && eventData.Row >= 0 && eventData.Row < RowCount)
            {
                // The cell text is handed to the override by ref, so it can replace what is passed
                // on as the search text.
                string text = GetValueString(column.UniqueID, eventData.Row);
                // Starts false: no list is requested unless the override sets it.
                bool popup = false; // the grids ask for the list where the typed code is not found
                // The Ctrl flag lets overrides treat Ctrl+Tab differently from a plain Tab.
                OnChooseFromListBeingTriggered(column.UniqueID, eventData.Row, true, (eventData.Modifiers & BoModifiersEnum.mt_CTRL) != 0, ref text, ref popup);
                // When a list is requested, the host's Tab handling is cancelled and the event is
                // not dispatched below, so ItemEvent_KeyDown does not see this key press.
                if (popup)
                {
                    OnChooseFromListFormRequested(column.UniqueID, eventData.Row, text);
                    bubbleEvent.Value = false;
                    return;
                }
            }
            // Otherwise every event, before and after action, goes to the matching virtual method;
            // event types not listed are ignored.
            switch (eventData.EventType)
            {
                case BoEventTypes.et_ITEM_PRESSED: ItemEvent_ItemPressed(eventData, bubbleEvent); break;
                case BoEventTypes.et_CLICK: ItemEvent_Click(eventData, bubbleEvent); break;
                case BoEventTypes.et_DOUBLE_CLICK: ItemEvent_DoubleClick(eventData, bubbleEvent); break;
                case BoEventTypes.et_VALIDATE: ItemEvent_Validate(eventData, bubbleEvent); break;
                case BoEventTypes.et_COMBO_SELECT: ItemEvent_ComboSelect(eventData, bubbleEvent); break;
                case BoEventTypes.et_GOT_FOCUS: ItemEvent_GotFocus(eventData, bubbleEvent); break;
                case BoEventTypes.et_KEY_DOWN: ItemEvent_KeyDown(eventData, bubbleEvent); break;
                case BoEventTypes.et_MATRIX_LINK_PRESSED: ItemEvent_MatrixLinkPressed(eventData, bubbleEvent); break;
                case BoEventTypes.et_MATRIX_COLLAPSE_PRESSED: ItemEvent_MatrixCollapsePressed(eventData, bubbleEvent); break;
                case BoEventTypes.et_CHOOSE_FROM_LIST: ItemEvent_ChooseFromList(eventData, bubbleEvent); break;
            }
        }

        /// <summary>While a choose-from-list form is open for the grid, its form takes no input.</summary>
        public void DisableForServerForm(BxFormUI serverForm)
        {
            // Forwarded to the form, which handles this for the whole form.
            ContainerForm.DisableForServerForm(serverForm);
        }

        /// <summary>Tab in a cell of a column with TriggerCFLEvents; derived grids may change the text or cancel the list.</summary>
        public virtual void OnChooseFromListBeingTriggered(string columnID, int row, bool tabPressedBefore, bool controlPressedWithTab, ref string currentText, ref bool doCFLPopupForm) { }

        /// <summary>The list for a cell is to be shown; derived grids open their choose-from-list form.</summary>
        public virtual void OnChooseFromListFormRequested(string columnID, int row, string currentValue) { }

        /// <summary>
        /// Empty handlers reached through ItemEventHandler's switch. Overrides check BeforeAction
        /// themselves and set bubbleEvent.Value to false to stop the host's own handling.
        /// </summary>
        public virtual void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_GotFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_KeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_MatrixCollapsePressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }
        public virtual void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent) { }

        /// <summary>
        /// Row count seen at the before-action of the add-row menu; -1 until the first one.
        /// </summary>
        private int myRowsBeforeAddRow = -1;

        /// <summary>A new empty row at the end, after the host's menu action, unless the grid added its own row before it.</summary>
        public virtual void MenuEvent_AddRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // The count is taken before the host acts. After it, one empty row is added only if
            // the host added none. An after-action seen without a before-action compares with -1
            // and adds nothing.
            if (eventData.BeforeAction)
                myRowsBeforeAddRow = RowCount;
            else if (RowCount == myRowsBeforeAddRow)
                AppendRows(1);
        }

        /// <summary>The selected rows are deleted, from the last one up, after the host's menu action; a deleted row puts a form in OK mode into update mode, as a typed cell does.</summary>
        public virtual void MenuEvent_DeleteRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Works only in the after-action, once the host has done its part.
            if (eventData.BeforeAction)
                return;
            // Selection indexes are taken before the selection is cleared, since clearing would
            // lose them.
            int[] rows = GetSelectedRows();
            AsGridRows.SelectedRows.Clear();
            // Highest index first, so each deletion leaves the lower selected indexes pointing at
            // the same rows, e.g. rows 2 and 5 delete 5 and then 2.
            for (int i = rows.Length - 1; i >= 0; i--)
            {
                bool bubble = true;
                // The before-call can keep the row by setting bubble to false; that row is then
                // skipped with no after-call.
                GridEvent_DeleteRow(rows[i], true, ref bubble);
                if (!bubble)
                    continue;
                DeleteRow(rows[i]);
                // Only OK mode is changed; add and find modes are left as they are.
                if (ContainerForm.FormMode == BxFormMode.fm_OK_MODE)
                    ContainerForm.FormMode = BxFormMode.fm_UPDATE_MODE;
                // Receives the index the row had before it was removed.
                GridEvent_DeleteRow(rows[i], false, ref bubble);
            }
        }

        /// <summary>Each selected row is copied to a new row at the end, after the host's menu action.</summary>
        public virtual void MenuEvent_DuplicateRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // After-action only, like delete.
            if (eventData.BeforeAction)
                return;
            // The selection is read once, and copies go at the end, so the selected indexes stay
            // valid while rows are appended.
            foreach (int row in GetSelectedRows())
            {
                // AppendRows also raises OnRowsAppended for each copy.
                AppendRows(1);
                int copy = RowCount - 1;
                // Every host data table column is copied, including those with no BxGridColumn, so
                // hidden values travel with the copy.
                foreach (SAPbouiCOM.DataColumn c in myDataTable.Columns)
                    myDataTable.SetValue(c.Name, copy, myDataTable.GetValue(c.Name, row));
            }
        }

        #endregion
    }
}
