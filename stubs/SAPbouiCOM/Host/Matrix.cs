// Stand-in for the SAP Business One UI API (SAPbouiCOM): the matrix item, its columns and cells.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM.Host
{
    public class MatrixHost : HostObject, Matrix
    {
        internal readonly FormHost Form;
        internal readonly ItemHost Item;
        private readonly ColumnsHost myColumns;
        private int myRows;
        private readonly List<int> mySelection = new List<int>();
        private CellHost myFocus;

        public MatrixHost(FormHost form, ItemHost item) { Form = form; Item = item; myColumns = new ColumnsHost(this); }

        public Columns Columns { get { return myColumns; } }
        public IEnumerable<ColumnHost> ColumnList { get { lock (myColumns.List) return myColumns.List.ToArray(); } }
        public int RowCount { get { return myRows; } }
        public int VisualRowCount { get { return myRows; } }
        public BoMatrixSelect SelectionMode { get; set; } = BoMatrixSelect.ms_Auto;

        private void CheckRow(int row)
        {
            if (row < 1 || row > myRows) throw Err.Make("Matrix - Row out of range [" + row + "]");
        }

        public void AddRow(int RowCount = 1, int Position = -1)
        {
            int at = Position < 0 || Position > myRows ? myRows : Position;
            foreach (ColumnHost c in ColumnList)
                for (int i = 0; i < RowCount; i++) c.Values.Insert(at, "");
            myRows += RowCount;
        }

        public void DeleteRow(int Row)
        {
            CheckRow(Row);
            foreach (ColumnHost c in ColumnList) c.Values.RemoveAt(Row - 1);
            myRows--;
            mySelection.Remove(Row);
            for (int i = 0; i < mySelection.Count; i++) if (mySelection[i] > Row) mySelection[i]--;
        }

        public void Clear()
        {
            foreach (ColumnHost c in ColumnList) c.Values.Clear();
            myRows = 0;
            mySelection.Clear();
        }

        private IEnumerable<ColumnHost> DBBound { get { return ColumnList.Where(c => c.Bind.DataBound && c.Bind.TableName != ""); } }

        /// <summary>Rows become the records of the DB data source(s) the columns are bound to.</summary>
        public void LoadFromDataSource()
        {
            ColumnHost[] bound = DBBound.ToArray();
            if (bound.Length == 0) return;
            int size = bound.Max(c => ((DBDataSourceHost)Form.DataSourcesHost.DBs.Item(c.Bind.TableName)).Size);
            Clear();
            AddRow(size);
            foreach (ColumnHost c in bound)
                for (int r = 0; r < size; r++) c.Values[r] = c.Bind.Read(r);
        }

        /// <summary>The DB data source(s) get one record per row, holding the cells' values.</summary>
        public void FlushToDataSource()
        {
            foreach (ColumnHost c in DBBound)
            {
                var ds = (DBDataSourceHost)Form.DataSourcesHost.DBs.Item(c.Bind.TableName);
                while (ds.Size < myRows) ds.InsertRecord(ds.Size);
                while (ds.Size > myRows) ds.RemoveRecord(ds.Size - 1);
                for (int r = 0; r < myRows; r++) c.Bind.Write(c.Values[r], r);
            }
        }

        /// <summary>Copies a row's cells into the data sources the columns are bound to.</summary>
        public void GetLineData(int Row)
        {
            CheckRow(Row);
            foreach (ColumnHost c in ColumnList.Where(c => c.Bind.DataBound))
                c.Bind.Write(c.Values[Row - 1], Row - 1);
        }

        /// <summary>Copies the bound data sources' values into a row's cells.</summary>
        public void SetLineData(int Row)
        {
            CheckRow(Row);
            foreach (ColumnHost c in ColumnList.Where(c => c.Bind.DataBound))
                c.Values[Row - 1] = c.Bind.Read(Row - 1);
        }

        public object GetCellSpecific(object ColumnUID, int RowNumber)
        {
            return myColumns.Item(ColumnUID).Cells.Item(RowNumber).Specific;
        }

        public void SelectRow(int Row, bool Select, bool MultiSelect)
        {
            CheckRow(Row);
            if (Select)
            {
                if (!MultiSelect) mySelection.Clear();
                if (!mySelection.Contains(Row)) mySelection.Add(Row);
            }
            else mySelection.Remove(Row);
        }

        public bool IsRowSelected(int Row) { return mySelection.Contains(Row); }

        /// <summary>Next selected row after AfterRow (0 = from the start); -1 when there is none.</summary>
        public int GetNextSelectedRow(int AfterRow = 0, BoOrderType OrderType = BoOrderType.ot_SelectionOrder)
        {
            if (OrderType == BoOrderType.ot_RowOrder)
            {
                var next = mySelection.Where(r => r > AfterRow).OrderBy(r => r).ToList();
                return next.Count > 0 ? next[0] : -1;
            }
            int i = AfterRow <= 0 ? 0 : mySelection.IndexOf(AfterRow) + 1;
            if (AfterRow > 0 && i == 0) return -1;
            return i < mySelection.Count ? mySelection[i] : -1;
        }

        public CellPosition GetCellFocus() { return myFocus; }

        public void SetCellFocus(int Row, int Column)
        {
            CheckRow(Row);
            myFocus = new CellHost((ColumnHost)myColumns.Item(Column), Row);
        }

        /// <summary>
        /// The body is empty in this stub, so column widths never change, whereas in the UI API
        /// this call resizes the matrix's columns to fit their contents.
        /// </summary>
        public void AutoResizeColumns() { }

        /// <summary>Sets a cell's value with no validation event.</summary>
        public void SetCellWithoutValidation(int RowNumber, string ColumnUID, string Value)
        {
            CheckRow(RowNumber);
            ((ColumnHost)myColumns.Item(ColumnUID)).Values[RowNumber - 1] = Value ?? "";
        }

        /// <summary>The rows as XML: Matrix/Rows/Row/Columns/Column with ID and Value (all rows, or the selected ones).</summary>
        public string SerializeAsXML(BoMatrixXmlSelect XmlSelect)
        {
            var doc = new System.Xml.XmlDocument();
            var matrix = doc.AppendChild(doc.CreateElement("Matrix"));
            matrix.AppendChild(doc.CreateElement("UniqueID")).InnerText = Item.UniqueID;
            var rows = matrix.AppendChild(doc.CreateElement("Rows"));
            for (int r = 1; r <= myRows; r++)
            {
                if (XmlSelect == BoMatrixXmlSelect.mxs_Selected && !IsRowSelected(r)) continue;
                var cols = rows.AppendChild(doc.CreateElement("Row")).AppendChild(doc.CreateElement("Columns"));
                foreach (ColumnHost c in ColumnList)
                {
                    var col = cols.AppendChild(doc.CreateElement("Column"));
                    col.AppendChild(doc.CreateElement("ID")).InnerText = c.UniqueID;
                    col.AppendChild(doc.CreateElement("Value")).InnerText = c.Values[r - 1];
                }
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-16\"?>" + doc.OuterXml;
        }

        /// <summary>
        /// A choice from a cell's choose-from-list (its column's ChooseFromListUID) as by the person:
        /// et_CHOOSE_FROM_LIST before (a subscriber may stop the list), after with the chosen objects'
        /// rows (keys of the list's object type; none = cancelled, null); the client then writes the
        /// first chosen key into the cell, validated as typed.
        /// </summary>
        internal bool ChooseFromList(ColumnHost col, int row, string[] keys)
        {
            CheckRow(row);
            if (col.ChooseFromListUID == "") throw Err.Make("Column - No choose from list [" + col.UniqueID + "]");
            var cfl = (ChooseFromListHost)Form.ChooseFromLists.Item(col.ChooseFromListUID);
            DataTableHost chosen = keys.Length == 0 ? null : cfl.Rows(Form.App, keys);
            if (!Form.RaiseChooseFromList(true, Item.UniqueID, cfl.UniqueID, null, col.UniqueID, row)) return false;
            Form.RaiseChooseFromList(false, Item.UniqueID, cfl.UniqueID, chosen, col.UniqueID, row);
            return chosen == null || ((SpecificBase)col.CellSpecific(row)).UserSet(keys[0], Item.UniqueID, col.UniqueID, row);
        }

        /// <summary>A click on a cell as by the person: et_CLICK (selects the row), and the double-click or link event.</summary>
        internal void ClickCell(ColumnHost col, int row, BoCellClickType type, int modifiers)
        {
            CheckRow(row);
            string itemUID = Item.UniqueID;
            bool multi = (modifiers & (int)BoModifiersEnum.mt_CTRL) != 0 && SelectionMode == BoMatrixSelect.ms_Auto;
            if (!Form.Act(BoEventTypes.et_CLICK, itemUID, col.UniqueID, row, () =>
            {
                myFocus = new CellHost(col, row);
                Form.ActiveItemHost = Item;
                if (SelectionMode != BoMatrixSelect.ms_None) SelectRow(row, true, multi);
            })) return;
            if (type == BoCellClickType.ct_Double) Form.Act(BoEventTypes.et_DOUBLE_CLICK, itemUID, col.UniqueID, row, null);
            else if (type == BoCellClickType.ct_Linked) Form.Act(BoEventTypes.et_MATRIX_LINK_PRESSED, itemUID, col.UniqueID, row, null);
            else if (col.Type == BoFormItemTypes.it_CHECK_BOX)
                Form.Act(BoEventTypes.et_ITEM_PRESSED, itemUID, col.UniqueID, row, () => ((CheckBoxHost)col.CellSpecific(row)).Toggle());
        }
    }

    public class ColumnsHost : HostObject, Columns
    {
        private readonly MatrixHost myMatrix;
        public readonly List<ColumnHost> List = new List<ColumnHost>();
        public ColumnsHost(MatrixHost matrix) { myMatrix = matrix; }
        public int Count { get { lock (List) return List.Count; } }
        public Column Item(object Index) { return Lookup.Find(List, Index, c => c.UniqueID, "Column"); }
        public Column Add(string UniqueID, BoFormItemTypes Type)
        {
            lock (List)
            {
                if (List.Any(c => c.UniqueID == UniqueID)) throw Err.Make("Column - Already exists [" + UniqueID + "]");
                var c = new ColumnHost(myMatrix, UniqueID, Type);
                for (int i = 0; i < myMatrix.RowCount; i++) c.Values.Add("");
                List.Add(c);
                return c;
            }
        }
        public IEnumerator GetEnumerator() { lock (List) return new SnapshotEnumerator(List.ToArray()); }
    }

    public class ColumnTitleHost : HostObject, ColumnTitle
    {
        public string Caption { get; set; } = "";
        public bool Sortable { get; set; }
    }

    public class ColumnHost : HostObject, Column
    {
        internal readonly MatrixHost Matrix;
        public readonly List<string> Values = new List<string>();
        private readonly ValidValuesHost myValidValues = new ValidValuesHost();
        private readonly ColumnTitleHost myTitle = new ColumnTitleHost();
        internal readonly DataBindHost Bind;

        public ColumnHost(MatrixHost matrix, string uid, BoFormItemTypes type)
        {
            Matrix = matrix;
            UniqueID = uid;
            Type = type;
            Bind = new DataBindHost(matrix.Form);
        }
        public string UniqueID { get; private set; }
        public BoFormItemTypes Type { get; private set; }
        private CellsHost myCells;
        /// <summary>One per column, living with it: an add-on may keep a column's cells for the form's life.</summary>
        public Cells Cells { get { return myCells ?? (myCells = new CellsHost(this)); } }
        public DataBind DataBind { get { return Bind; } }
        public ValidValues ValidValues { get { return myValidValues; } }
        public ColumnTitle TitleObject { get { return myTitle; } }
        public string Description { get; set; } = "";
        public bool Editable { get; set; } = true;
        public bool Visible { get; set; } = true;
        public int Width { get; set; } = 40;
        public bool DisplayDesc { get; set; }
        public bool RightJustified { get; set; }
        public bool AffectsFormMode { get; set; } = true;
        public int BackColor { get; set; } = -1;
        public int ForeColor { get; set; } = -1;
        public string ChooseFromListUID { get; set; } = "";
        public string ChooseFromListAlias { get; set; } = "";

        /// <summary>The specific object of one cell, reading and writing the cell's value.</summary>
        internal object CellSpecific(int row)
        {
            Func<string> get = () => Values[row - 1];
            Action<string> set = v => Values[row - 1] = v;
            SpecificBase cell;
            switch (Type)
            {
                case BoFormItemTypes.it_COMBO_BOX: cell = new ComboBoxHost(Matrix.Form, null, get, myValidValues, set); break;
                case BoFormItemTypes.it_CHECK_BOX: cell = new CheckBoxHost(Matrix.Form, null, get, set); break;
                case BoFormItemTypes.it_PICTURE: cell = new PictureBoxHost(Matrix.Form, null, get, set); break;
                default: cell = new EditTextHost(Matrix.Form, null, get, set); break;
            }
            cell.CodeWriteUpdates = Bind.DataBound && Bind.TableName != "" && AffectsFormMode;
            cell.ClientReaction = () => Matrix.Form.App.ClientReact(Matrix.Form, new ItemEventData { EventType = BoEventTypes.et_VALIDATE, FormUID = Matrix.Form.UniqueID,
                FormTypeEx = Matrix.Form.TypeEx, ItemUID = Matrix.Item.UniqueID, ColUID = UniqueID, Row = row, ItemChanged = true });
            return cell;
        }
    }

    public class CellsHost : HostObject, Cells
    {
        private readonly ColumnHost myColumn;
        public CellsHost(ColumnHost column) { myColumn = column; }
        public int Count { get { return myColumn.Matrix.RowCount; } }
        /// <summary>Cells are numbered by row, from 1.</summary>
        public Cell Item(object Index)
        {
            int row = Convert.ToInt32(Index);
            if (row < 1 || row > myColumn.Matrix.RowCount) throw Err.Make("Cells - Row out of range [" + row + "]");
            return new CellHost(myColumn, row);
        }
    }

    /// <summary>A cell; it also serves as a cell position (row, column, specific).</summary>
    public class CellHost : HostObject, Cell, CellPosition
    {
        private readonly ColumnHost myColumn;
        private readonly int myRow;
        public CellHost(ColumnHost column, int row) { myColumn = column; myRow = row; }
        protected override bool Transient { get { return true; } }
        public object Specific { get { return myColumn.CellSpecific(myRow); } }
        public int rowIndex { get { return myRow; } }
        public string ColumnUID { get { return myColumn.UniqueID; } }
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular, int modifiers = 0)
        {
            myColumn.Matrix.ClickCell(myColumn, myRow, ClickType, modifiers);
        }
        /// <summary>
        /// A value typed by the person into the cell (validated; BubbleEvent=false restores it). In a
        /// column with a choose-from-list, a value that is the key of one of the list's objects picks
        /// that object as the client does (the list's events, then the validation); another value is taken as typed.
        /// </summary>
        public bool UserSetValue(string value)
        {
            if (!myColumn.Editable) throw Err.Make("Cell - Not editable [" + myColumn.UniqueID + "]");
            if (myColumn.ChooseFromListUID != "" && value != "" && IsListKey(value)) return ChooseFromList(value);
            return ((SpecificBase)Specific).UserSet(value, myColumn.Matrix.Item.UniqueID, myColumn.UniqueID, myRow);
        }

        /// <summary>A choice from the cell's choose-from-list (no key: cancelled).</summary>
        public bool ChooseFromList(params string[] keys) { return myColumn.Matrix.ChooseFromList(myColumn, myRow, keys); }

        private bool IsListKey(string value)
        {
            try { ((ChooseFromListHost)myColumn.Matrix.Form.ChooseFromLists.Item(myColumn.ChooseFromListUID)).Rows(myColumn.Matrix.Form.App, new[] { value }); return true; }
            catch (System.Runtime.InteropServices.COMException) { return false; }
        }
    }
}
