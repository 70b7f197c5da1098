using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using BxLibCore;
using SAPbouiCOM;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;

namespace BxLib
{
    /// <summary>
    /// The grid bound to data set tables: LoadFromDataTable fills the grid from a table's rows,
    /// SaveToDataTable makes a row of the table from each grid row. Grid columns and table columns
    /// are matched by name (the grid column UID is the column name); CalculateDataColumnMappings
    /// fixes the matching for a table ahead of time. A grid with UseUDF also shows the user-defined
    /// fields of its UDFDataTable that the data set does not know, read and written by the row's key
    /// (UDFPrimaryKeyDataColumn).
    /// </summary>
    public partial class BxGridDA
    {
        /// <summary>Table column name -> grid column UID, per table schema (by table name).</summary>
        private readonly Dictionary<string, Dictionary<string, string>> myMappings = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>The columns shown for the user-defined fields of UDFDataTable.</summary>
        protected readonly List<BxGridColumn> myUDFColumns = new List<BxGridColumn>();

        /// <summary>The form the grid is on.</summary>
        public BxFormUI ParentForm { get { return ContainerForm; } }
        public SAPbouiCOM.ChooseFromListCollection SBOFormChooseFromLists { get { return ContainerForm.SBOFormChooseFromLists; } }

        /// <summary>Every column of the grid, in the order they were added.</summary>
        protected List<BxGridColumn> myColumnList { get { return myColumns; } }

        /// <summary>While set, SetValueString leaves a cell alone when the value is empty.</summary>
        public bool SetOnlyNonEmptyValuesWithSetValue { get; set; }

        #region Columns, host objects

        public BxGridColumn Column(string uid)
        {
            BxGridColumn c = FindColumn(uid);
            if (c == null)
                throw new ArgumentException("The grid " + UniqueID + " has no column " + uid + ".");
            return c;
        }

        public BxGridColumn Column(DataColumn column) { return Column(ColumnUID(column)); }
        public BxGridColumn Column(int index) { return myColumns[index]; }
        public int ColumnCount { get { return myColumns.Count; } }
        public SAPbouiCOM.GridColumns AsGridColumns { get { return AsGrid.Columns; } }
        public SAPbouiCOM.DataTable AsGridDataTable { get { return myDataTable; } }

        public bool Visible
        {
            get { return myItem.Visible; }
            set { myItem.Visible = value; }
        }

        /// <summary>The pane levels the grid is shown on.</summary>
        public int FromPane { get { return myItem.FromPane; } set { myItem.FromPane = value; } }
        public int ToPane { get { return myItem.ToPane; } set { myItem.ToPane = value; } }

        /// <summary>Empties the grid without handing each row to the row events.</summary>
        public void EmptyFast()
        {
            myDataTable.Rows.Clear();
        }

        /// <summary>A column whose cells hold text, so a number column can also show an empty cell.</summary>
        public BxGridColumn AddColumnForDataColumn(DataColumn column, BoLinkedObject linkedObject, bool asText, string linkedObjectKey = null, string caption = null)
        {
            if (!asText)
                return AddColumnForDataColumn(column, linkedObject, linkedObjectKey, caption);
            BxGridColumn c = AddColumn(caption ?? (IsEmpty(column.Caption) ? column.ColumnName : column.Caption), ColumnUID(column),
                BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 254, column, linkedObject);
            LinkedObjectKeys[c.UniqueID] = linkedObjectKey;
            return c;
        }

        /// <summary>
        /// A column for a linked object whose choose-from-list offers only the objects meeting the
        /// conditions (none: all of them).
        /// </summary>
        public BxGridColumn AddColumnForDataColumn(DataColumn column, BoLinkedObject linkedObject, string linkedObjectKey, BxFormUI.CFLCondition[] conditions, string caption = null)
        {
            BxGridColumn c = AddColumnForDataColumn(column, linkedObject, linkedObjectKey, caption);
            c.CFLConditions = conditions;
            if (linkedObject != BoLinkedObject.lf_None)
                c.CFL = new BxChooseFromListUI(ContainerForm.AddChooseFromList(((int)linkedObject).ToString(CultureInfo.InvariantCulture), conditions));
            return c;
        }

        #endregion

        #region Loading

        /// <summary>Fixes which grid column each column of tables of this schema goes to.</summary>
        public void CalculateDataColumnMappings(DataTable table)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (DataColumn dc in table.Columns)
            {
                BxGridColumn c = FindColumn(ColumnUID(dc));
                if (c != null)
                    map[dc.ColumnName] = c.UniqueID;
            }
            myMappings[table.TableName] = map;
        }

        private Dictionary<string, string> MappingFor(DataTable table)
        {
            if (!myMappings.ContainsKey(table.TableName))
                CalculateDataColumnMappings(table);
            return myMappings[table.TableName];
        }

        public void LoadFromDataTable(DataTable table, bool doFreeze)
        {
            LoadFromDataTable(table, doFreeze, false);
        }

        /// <summary>
        /// Fills the grid with the rows of the table that CanLoadRowFromDataTable accepts, all cells
        /// at once; setDefaultIfDBNull: a DBNull value shows as an empty cell instead of leaving the
        /// cell's default.
        /// </summary>
        public virtual void LoadFromDataTable(DataTable table, bool doFreeze, bool setDefaultIfDBNull)
        {
            if (doFreeze)
                ContainerForm.Freeze();
            try
            {
                List<DataRow> rows = RowsToLoad(table);
                InitRows(rows.Count);
                SBODataTableDA data = GetDataTableData();
                for (int i = 0; i < rows.Count; i++)
                    CopyFromDataRow(rows[i], i, data, setDefaultIfDBNull);
                SetDataTableData(data);
                if (UseUDF)
                    LoadUDFDataFromDB();
            }
            finally
            {
                if (doFreeze)
                    ContainerForm.UnFreeze();
            }
        }

        /// <summary>As LoadFromDataTable, but each cell is written to the host grid as it is copied (CopyFromDataRowNew).</summary>
        public virtual void LoadFromDataTableNew(DataTable table, bool doFreeze, bool setDefaultIfDBNull = false)
        {
            if (doFreeze)
                ContainerForm.Freeze();
            try
            {
                List<DataRow> rows = RowsToLoad(table);
                InitRows(rows.Count);
                for (int i = 0; i < rows.Count; i++)
                    CopyFromDataRowNew(rows[i], i, setDefaultIfDBNull);
                if (UseUDF)
                    LoadUDFDataFromDB();
            }
            finally
            {
                if (doFreeze)
                    ContainerForm.UnFreeze();
            }
        }

        private List<DataRow> RowsToLoad(DataTable table)
        {
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in table.Rows)
                if (row.RowState != DataRowState.Deleted && CanLoadRowFromDataTable(row))
                    rows.Add(row);
            return rows;
        }

        protected virtual bool CanLoadRowFromDataTable(DataRow row)
        {
            return true;
        }

        protected virtual void CopyFromDataRow(DataRow row, int rowNumber, SBODataTableDA dt, bool setDefaultIfDBNull)
        {
            foreach (KeyValuePair<string, string> m in MappingFor(row.Table))
            {
                object value = row[m.Key];
                if (value is DBNull && !setDefaultIfDBNull)
                    continue;
                dt.SetValueString(rowNumber, m.Value, CellText(value));
            }
        }

        protected virtual void CopyFromDataRowNew(DataRow row, int rowNumber, bool setDefaultIfDBNull)
        {
            foreach (KeyValuePair<string, string> m in MappingFor(row.Table))
            {
                object value = row[m.Key];
                if (value is DBNull && !setDefaultIfDBNull)
                    continue;
                myDataTable.SetValue(m.Value, rowNumber, CellText(value));
            }
        }

        /// <summary>A value as the host grid shows it: Y/N, yyyyMMdd, HHmm, invariant numbers, an enum by its number.</summary>
        private static string CellText(object value)
        {
            if (value == null || value is DBNull)
                return "";
            if (value is bool)
                return (bool)value ? "Y" : "N";
            if (value is BxTime)
                return ((BxTime)value).IsNull() ? "" : ((BxTime)value).SBOInternalFormat;
            if (value is Enum)
                return Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            return ToText(value);
        }

        /// <summary>Called after rows were added at the end of the grid.</summary>
        protected virtual void OnRowsAppended(int rowsAppended)
        {
        }

        /// <summary>A row is being deleted (beforeAction: bubbleEvent false keeps it) or has been deleted.</summary>
        public virtual void GridEvent_DeleteRow(int row, bool beforeAction, ref bool bubbleEvent)
        {
        }

        #endregion

        #region Saving

        public void SaveToDataTable(DataTable table)
        {
            SaveToDataTable(table, false);
        }

        /// <summary>
        /// Adds a row to the table for each grid row that CanSaveRowToDataTable and, once filled,
        /// CanSaveFilledRowToDataTable accept (OnSaveRowToDataTable adds it). The grid is read at
        /// once; setDBNullIfEmpty: an empty cell gives DBNull instead of the column's empty value.
        /// </summary>
        public virtual void SaveToDataTable(DataTable table, bool setDBNullIfEmpty)
        {
            SBODataTableDA data = GetDataTableData();
            for (int i = 0; i < data.Rows.Length; i++)
                SaveRow(table, i, setDBNullIfEmpty, uid => data.GetValueString(i, uid));
        }

        /// <summary>As SaveToDataTable, reading each cell from the host grid as it is needed.</summary>
        public virtual void SaveToDataTableNew(DataTable table, bool setDBNullIfEmpty)
        {
            for (int i = 0; i < RowCount; i++)
                SaveRow(table, i, setDBNullIfEmpty, uid => GetValueString(uid, i));
        }

        private void SaveRow(DataTable table, int i, bool setDBNullIfEmpty, Func<string, string> cell)
        {
            if (!CanSaveRowToDataTable(table, i))
                return;
            DataRow row = table.NewRow();
            foreach (KeyValuePair<string, string> m in MappingFor(table))
            {
                DataColumn dc = table.Columns[m.Key];
                if (dc.ReadOnly || dc.AutoIncrement)
                    continue;
                object value = FromCellText(dc, cell(m.Value));
                if (value is DBNull && !setDBNullIfEmpty && !dc.AllowDBNull)
                    continue;
                if (value is DBNull && !setDBNullIfEmpty && dc.DataType == typeof(string))
                    value = "";
                else if (value is DBNull && !setDBNullIfEmpty && dc.DataType == typeof(bool))
                    value = false;   // an unchecked check box cell of a new row is empty
                row[dc] = value;
            }
            if (CanSaveFilledRowToDataTable(row, i))
                OnSaveRowToDataTable(table, row, i);
        }

        private static object FromCellText(DataColumn dc, string text)
        {
            if (IsEmpty(text))
                return DBNull.Value;
            Type t = dc.DataType;
            if (t == typeof(string)) return text;
            if (t == typeof(bool)) return text == "Y";
            if (t == typeof(DateTime)) return ToDate(text);
            if (t == typeof(BxTime)) return BxCoreUtility.TimeParse(text);
            if (t.IsEnum) return Enum.ToObject(t, ToInt(text));
            if (t == typeof(int) || t == typeof(short) || t == typeof(long) || t == typeof(decimal) || t == typeof(double) || t == typeof(float))
                return Convert.ChangeType(ToDecimal(text), t, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }

        protected virtual bool CanSaveRowToDataTable(DataTable table, int i)
        {
            return true;
        }

        protected virtual bool CanSaveFilledRowToDataTable(DataRow row, int i)
        {
            return true;
        }

        protected virtual void OnSaveRowToDataTable(DataTable table, DataRow row, int i)
        {
            table.Rows.Add(row);
        }

        #endregion

        #region User-defined fields

        protected virtual bool UseUDF { get { return false; } }
        protected virtual DataTable UDFDataTable { get { return null; } }
        protected virtual DataColumn UDFPrimaryKeyDataColumn { get { return null; } }

        private string UDFTable { get { return BxCoreUtility.DBTableName(UDFDataTable); } }

        /// <summary>
        /// Adds a column for each user-defined field of UDFDataTable's table (CUFD) that the data
        /// set has no column for, with the field's description and valid values (UFD1).
        /// </summary>
        private void AddUDFColumns()
        {
            if (!UseUDF || UDFDataTable == null)
                return;
            HashSet<string> known = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn dc in UDFDataTable.Columns)
                known.Add(BxCoreUtility.DBColumnName(dc));
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(App.DBConnectionParams, true))
            {
                DataTable fields = tx.Query("SELECT \"FieldID\", \"AliasID\", \"Descr\", \"EditSize\" FROM \"CUFD\" WHERE \"TableID\" = @t ORDER BY \"FieldID\"", "@t", UDFTable);
                foreach (DataRow f in fields.Rows)
                {
                    string uid = "U_" + f["AliasID"];
                    if (known.Contains(uid) || FindColumn(uid) != null)
                        continue;
                    int size = f.IsNull("EditSize") ? 0 : Convert.ToInt32(f["EditSize"], CultureInfo.InvariantCulture);
                    BxGridColumn c = AddColumn(f.IsNull("Descr") ? uid : (string)f["Descr"], uid, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, size > 0 ? size : 254);
                    DataTable values = tx.Query("SELECT \"FldValue\", \"Descr\" FROM \"UFD1\" WHERE \"TableID\" = @t AND \"FieldID\" = @f ORDER BY \"IndexID\"", "@t", UDFTable, "@f", f["FieldID"]);
                    if (values.Rows.Count > 0)
                    {
                        BxValidValues vv = new BxValidValues();
                        foreach (DataRow v in values.Rows)
                            vv[Convert.ToString(v["FldValue"], CultureInfo.InvariantCulture)] = Convert.ToString(v["Descr"], CultureInfo.InvariantCulture);
                        c.ValidValues = vv;
                    }
                    myUDFColumns.Add(c);
                }
                tx.Commit();
            }
        }

        /// <summary>Fills the user-defined field columns of each row from the table, by the row's key.</summary>
        public void LoadUDFDataFromDB()
        {
            for (int r = 0; r < RowCount; r++)
                LoadUDFDataFromDatabase(r);
        }

        /// <summary>Fills the user-defined field columns of the row from the table, by the row's key.</summary>
        public void LoadUDFDataFromDatabase(int row)
        {
            if (myUDFColumns.Count == 0)
                return;
            string key = GetValueString(ColumnUID(UDFPrimaryKeyDataColumn), row);
            if (IsEmpty(key))
                return;
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(App.DBConnectionParams, true))
            {
                DataTable found = tx.Query("SELECT " + UDFSelectList() + " FROM " + BxCoreUtility.QDBTableName(UDFDataTable)
                    + " WHERE " + BxCoreUtility.QDBColumnName(UDFPrimaryKeyDataColumn) + " = @k", "@k", key);
                if (found.Rows.Count > 0)
                    foreach (BxGridColumn c in myUDFColumns)
                        myDataTable.SetValue(c.UniqueID, row, CellText(found.Rows[0][c.UniqueID]));
                tx.Commit();
            }
        }

        private string UDFSelectList()
        {
            List<string> names = new List<string>();
            foreach (BxGridColumn c in myUDFColumns)
                names.Add("\"" + c.UniqueID + "\"");
            return string.Join(", ", names.ToArray());
        }

        /// <summary>The names of the user-defined fields the grid shows.</summary>
        public List<string> UDFFieldNames
        {
            get
            {
                List<string> names = new List<string>();
                foreach (BxGridColumn c in myUDFColumns)
                    names.Add(c.UniqueID);
                return names;
            }
        }

        /// <summary>The user-defined field values of a grid row (its Code is left for the caller).</summary>
        public BxUserTableCustomRow ReadUDFColumnsFromGridRow(int row)
        {
            BxUserTableCustomRow result = new BxUserTableCustomRow();
            foreach (BxGridColumn c in myUDFColumns)
                result.FieldsValues[c.UniqueID] = GetValueString(c.UniqueID, row);
            return result;
        }

        /// <summary>The user-defined field values of each row (field -> value), in row order.</summary>
        public List<BxDictionary<string, object>> ReadUDFData()
        {
            List<BxDictionary<string, object>> result = new List<BxDictionary<string, object>>();
            for (int r = 0; r < RowCount; r++)
            {
                BxDictionary<string, object> values = new BxDictionary<string, object>();
                foreach (BxGridColumn c in myUDFColumns)
                    values[c.UniqueID] = GetValueString(c.UniqueID, r);
                result.Add(values);
            }
            return result;
        }

        /// <summary>Writes values read with ReadUDFData back into the rows, row by row.</summary>
        public void LoadData(List<BxDictionary<string, object>> udfData)
        {
            for (int r = 0; r < udfData.Count && r < RowCount; r++)
                foreach (KeyValuePair<string, object> v in udfData[r])
                    if (FindColumn(v.Key) != null)
                        myDataTable.SetValue(v.Key, r, CellText(v.Value));
        }

        /// <summary>Stores the user-defined field values of each row that has a key in the table.</summary>
        public void SaveUDFDataToDB()
        {
            for (int r = 0; r < RowCount; r++)
                SaveUDFDataToDatabase(r);
        }

        /// <summary>Stores the user-defined field values of the row in the table, by the row's key.</summary>
        public void SaveUDFDataToDatabase(int row)
        {
            if (myUDFColumns.Count == 0)
                return;
            string key = GetValueString(ColumnUID(UDFPrimaryKeyDataColumn), row);
            if (IsEmpty(key))
                return;
            List<string> sets = new List<string>();
            List<object> parameters = new List<object>();
            for (int i = 0; i < myUDFColumns.Count; i++)
            {
                sets.Add("\"" + myUDFColumns[i].UniqueID + "\" = @v" + i);
                string value = GetValueString(myUDFColumns[i].UniqueID, row);
                parameters.Add("@v" + i);
                parameters.Add(IsEmpty(value) ? null : value);
            }
            parameters.Add("@k");
            parameters.Add(key);
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(App.DBConnectionParams))
            {
                tx.ExecuteSQL("UPDATE " + BxCoreUtility.QDBTableName(UDFDataTable) + " SET " + string.Join(", ", sets.ToArray())
                    + " WHERE " + BxCoreUtility.QDBColumnName(UDFPrimaryKeyDataColumn) + " = @k", parameters.ToArray());
                tx.Commit();
            }
        }

        #endregion
    }
}
