/*
 * Resolves the target of a script command into SAP Business One UI objects held in public fields:
 * a form by type and instance, and optionally an item, a matrix or grid column and a row. Most
 * failures are stored in Exception instead of thrown, so it must be checked after construction,
 * while an undefined current row throws directly. Static fields cache the last form, item and
 * column lookups; the short constructors fill and keep them, while the full constructor chains to
 * a short one, reads and refills them and clears them all in its finally block. Each resolved row
 * is written back to the shared currentRows dictionary, so row 0 in a later command means the row
 * last used on that item.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;

namespace TXTesterLibrary
{
    public class TXTestCommandContext
    {
        /// <summary>
        /// These fields are filled only as far as resolution gets: the Grid fields stay null for a
        /// matrix item, and the cell fields stay null when no row is given or the row is -9999.
        /// </summary>
        public string FormType;
        public string ItemID;
        public Form Form;
        public Item Item;
        public Items FormItems;

        public Matrix Matrix;
        public Columns MatrixColumns;
        public Column MatrixColumn;
        public Cell MatrixCell;

        public Grid Grid;
        public GridColumns GridColumns;
        public GridColumn GridColumn;
        public GridColumn GridWhereColumn;
        public DataTable GridDataTable;
        public DataColumns GridDataTableColumns;
        public DataColumn GridDataColumn;
        public DataColumn GridWhereDataColumn;
        public DataCell GridDataCell;

        public string Column;
        public string WhereColumn;
        public int Row;
        public int Instance;

        public Exception Exception;
        public object ItemSpecific;
        public object MatrixCellSpecific;

        /// <summary>
        /// Column name for the grid's row header; for it no DataTable column or data cell is
        /// fetched and only the row number is resolved.
        /// </summary>
        public const string ROWSHEADER = "RowsHeader";

        protected Dictionary<string, string> myVariables;

        // used as a simple cache
        private bool myIsSameForm;
        /// <summary>
        /// Set when this instance reused a cached parent; myIsSameItem, for example, lets the grid
        /// or matrix and its columns come from the cache, and each level is reused only when the
        /// level above matched.
        /// </summary>
        private bool myIsSameItem;
        private bool myIsSameColumn;
        private bool myIsSameWhereColumn;
        /// <summary>
        /// Static, so this cache is shared by every context in the process rather than kept per
        /// instance.
        /// </summary>
        private static string theLastFormType;
        private static int theLastInstance;
        private static string theLastItemID;
        private static string theLastColumn;
        private static string theLastWhereColumn;
        private static Form theLastForm;
        private static Items theLastFormItems;
        private static Item theLastItem;
        private static Matrix theLastMatrix;
        private static Columns theLastMatrixColumns;
        private static Column theLastMatrixColumn;
        private static Grid theLastGrid;
        private static GridColumns theLastGridColumns;
        private static GridColumn theLastGridColumn;
        private static GridColumn theLastGridWhereColumn;
        private static DataTable theLastGridDataTable;
        private static DataColumns theLastGridDataTableColumns;
        private static DataColumn theLastGridDataColumn;
        private static DataColumn theLastGridWhereDataColumn;

        // empties the private cache - to be called when leaving the constructor.
        private static void EmptyCache()
        {
            theLastColumn = null;
            theLastForm = null;
            theLastFormItems = null;
            theLastFormType = null;
            theLastGrid = null;
            theLastGridColumns = null;
            theLastGridColumn = null;
            theLastGridDataTableColumns = null;
            theLastGridDataColumn = null;
            theLastGridDataTable = null;
            theLastGridWhereColumn = null;
            theLastGridWhereDataColumn = null;
            theLastInstance = 0;
            theLastItem = null;
            theLastItemID = null;
            theLastMatrix = null;
            theLastMatrixColumns = null;
            theLastMatrixColumn = null;
            theLastWhereColumn = null;
        }

        /// <summary>
        /// Resolves only the form and records a missing form in Exception.
        /// </summary>
        public TXTestCommandContext(TXTestApplication app, string formType, int instance, Dictionary<string, string> variables)
            : this(app, formType, instance, variables, false)
        {
        }

        public TXTestCommandContext(TXTestApplication app, string formType, int instance, Dictionary<string, string> variables, bool allowNullForm)
        {
            myVariables = variables;
            // Variables are substituted before the cache comparison, so the cache key is the
            // resolved form type.
            FormType = TXTestScriptExecutor.SubstituteVariable(formType, myVariables);
            // A cache hit needs theLastInstance to match the requested instance argument.
            if (theLastFormType == FormType && theLastInstance == instance){
                Instance = instance;
                Form = theLastForm;
                FormItems = theLastFormItems;
                myIsSameForm = true;
            }
            else{
                // Instance 0 asks for the latest form of this type, and GetLastForm reports that
                // form's instance number back through Instance.
                if (instance == 0) Form = app.GetLastForm(FormType, ref Instance);
                else {
                    Instance = instance;
                    Form = app.GetForm(FormType, Instance);
                }
                theLastFormType = FormType;
                theLastInstance = Instance;
                theLastForm = Form;
                if (Form != null) theLastFormItems = FormItems = Form.Items;
            }
            // allowNullForm suppresses this error. The message shows the requested instance
            // argument, so it reads 0 when the latest form was asked for.
            if (Form == null && !allowNullForm)
            {
                Exception = new ScriptErrorException(String.Format("Form instance {1} not found for type {0}", FormType, instance));


            }
        }

        /// <summary>
        /// Key into currentRows that remembers one row per form and item; both Form and Item must
        /// already be resolved.
        /// </summary>
        public string QualifiedItemID { get { return Form.UniqueID + "." + Item.UniqueID; } }

        public override string ToString()
        {
            return String.Format("FormType={0}({1}), ItemID={2}, Column={3}, Row={4}, WhereColumn={5}", FormType, Instance, ItemID, Column, Row, WhereColumn);

        }
        /// <summary>
        /// Resolves item, column and row on top of the form. An empty itemID stops after the form
        /// without an error. Without a column, a matrix or grid item only gets Matrix or Grid set;
        /// with a column, the grid or matrix helper continues. Other item types only get
        /// ItemSpecific.
        /// </summary>
        public TXTestCommandContext(TXTestApplication app, string formType, int instance, string itemID, string column, int row, bool rowSpecified, string whereColumn, Dictionary<string, int> currentRows, Dictionary<string, string> variables)
            : this(app, formType, instance, variables)
        {
            try
            {
                ItemID = itemID;
                Column = column;
                WhereColumn = whereColumn;
                Row = row;

                // When the form is missing, the "Form not found" error replaces the message
                // already set by the chained constructor.
                if (Form != null)
                {
                    if (!IsEmpty(itemID))
                    {
                        if (myIsSameForm && theLastItemID == ItemID && theLastItem != null){
                            Item = theLastItem;
                            myIsSameItem = true;
                        }
                        else{
                            try
                            {
                                // A lookup failure is swallowed and leaves Item null, so the "Item
                                // not found" error below is recorded instead.
                                Item = FormItems.Item(ItemID);
                            }
                            catch { }
                            theLastItemID = ItemID;
                            theLastItem = Item;
                        }

                        if (Item != null)
                        {
                            ItemSpecific = Item.Specific;
                            if (!IsEmpty(column))
                            {
                                switch (Item.Type)
                                {
                                    case BoFormItemTypes.it_MATRIX:
                                        GetMatrixPropertries(formType, itemID, column, row, rowSpecified, currentRows);
                                        break;
                                    case BoFormItemTypes.it_GRID:
                                        GetGridProperties(formType, itemID, column, row, rowSpecified, whereColumn, currentRows); break;

                                }

                            }
                            else
                            {
                                switch (Item.Type)
                                {
                                    case BoFormItemTypes.it_MATRIX:
                                        Matrix = (Matrix)Item.Specific;
                                        break;
                                    case BoFormItemTypes.it_GRID:
                                        Grid = (Grid)Item.Specific;
                                        break;

                                }
                            }
                        }
                        else Exception = new ScriptErrorException("Item not found. " + this);

                    }
                }
                else Exception = new ScriptErrorException("Form not found. " + this);
            }
            finally
            {
                // Runs even when a current-row lookup throws, so no entry cached during this
                // construction outlives it.
                EmptyCache();
            }

        }

        /// <summary>
        /// Resolves the grid, its DataTable, the target column and an optional where column, then
        /// the row and data cell. Errors only set Exception, and the row steps are skipped once it
        /// is set; a missing column does not stop the where-column check.
        /// </summary>
        private void GetGridProperties(string formType, string itemID, string column, int row, bool rowSpecified, string whereColumn, Dictionary<string, int> currentRows)
        {
            if (myIsSameItem && theLastGrid != null)
            {
                Grid = theLastGrid;
                GridColumns = theLastGridColumns;
                GridDataTable = theLastGridDataTable;
                GridDataTableColumns = theLastGridDataTableColumns;

            } else{
                Grid = (Grid)Item.Specific;
                theLastGrid = Grid;
                if (Grid != null)
                {
                    theLastGridColumns = GridColumns = Grid.Columns;
                    theLastGridDataTable = GridDataTable = Grid.DataTable;
                    // A grid without a DataTable leaves GridDataTable null, which becomes an error
                    // below only when a row is requested.
                    if (GridDataTable != null) theLastGridDataTableColumns = GridDataTableColumns = GridDataTable.Columns;
                }
            }

            if (myIsSameItem && theLastColumn == Column && theLastGridColumn != null)
            {
                GridColumn = theLastGridColumn;
                myIsSameColumn = true;
            }
            else {
                try
                {
                    GridColumn = GridColumns.Item(Column);
                }
                catch { }
                theLastColumn = Column;
                theLastGridColumn = GridColumn;
            }
            
            if (GridColumn == null) Exception = new ScriptErrorException("Column not found in Grid. " + this);

            if (!IsEmpty(WhereColumn))
            {
                if (myIsSameItem && theLastWhereColumn == WhereColumn && theLastGridWhereColumn != null)
                {
                    GridWhereColumn = theLastGridWhereColumn;
                    myIsSameWhereColumn = true;
                }
                else{
                    try
                    {
                        GridWhereColumn = GridColumns.Item(WhereColumn);
                    }
                    catch { }
                    theLastWhereColumn = WhereColumn;
                    theLastGridWhereColumn = GridWhereColumn;
                }
                if (GridWhereColumn == null) Exception = new ScriptErrorException("Where Column not found in Grid." + this);
            }

            if (Exception == null)
            {
                if (Column != ROWSHEADER && GridDataTable != null){
                    if (myIsSameColumn && theLastGridDataColumn != null)
                        GridDataColumn = theLastGridDataColumn;
                    else{
                        GridDataColumn = GridDataTableColumns.Item(Column);
                        theLastGridDataColumn = GridDataColumn;
                    }
                    if (GridWhereColumn != null){
                        if (myIsSameWhereColumn && theLastGridWhereDataColumn != null)
                            GridWhereDataColumn = theLastGridWhereDataColumn;
                        else{
                            GridWhereDataColumn = GridDataTableColumns.Item(WhereColumn);
                            theLastGridWhereDataColumn = GridWhereDataColumn;
                        }
                    }
                }

                if (rowSpecified)
                {
                    if (GridDataTable == null)
                    {
                        Exception = new ScriptErrorException(String.Format("DataTable not found for Grid {0} for form type {1}", itemID, formType));
                    }
                    else
                    {
                        // The value -9999 leaves the row unresolved: no cell is fetched and Row
                        // keeps the value passed in.
                        if (row != -9999)
                        {
                            // Negative rows are shortcuts: with 5 rows, -1 gives 5, -2 gives 4 and
                            // any other negative value such as -7 gives 1. Row 0 means the row
                            // last stored for this form and item.
                            if (row < 0)
                            {
                                if (row == -1) row = Grid.Rows.Count;
                                else if (row == -2) row = Grid.Rows.Count - 1;
                                else row = 1;
                            }
                            else if (row == 0)
                            {
                                if (currentRows.ContainsKey(QualifiedItemID)) row = currentRows[QualifiedItemID];
                                else throw new ScriptErrorException(String.Format("Current row not defined for FormType {0} and ItemID {1}", formType, itemID));
                            }

                            // Both bounds are checked; row 0 or less after resolution,
                            // such as -2 on a one-row grid, is recorded as an error.
                            if (row < 1) Exception = new ScriptErrorException(String.Format("Row {0} is less than 1 for Grid {1} on Form {2}", row, itemID, formType));
                            else if (row > Grid.Rows.Count) Exception = new ScriptErrorException(String.Format("Row {0} is greater than RowCount {1} of Grid {2} on Form {3}", row, Grid.Rows.Count, itemID, formType));
                            else
                            {
                                if (Column != ROWSHEADER)
                                {
                                    // Rows are one-based here, so the DataTable cell index is row
                                    // - 1, whereas the matrix path passes the row unchanged.
                                    GridDataCell = GridDataColumn.Cells.Item(row - 1);
                                }
                                Row = row;
                                // Stored so that a later command with row 0 on the same item gets
                                // this row.
                                currentRows[QualifiedItemID] = Row;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Follows the grid steps for a matrix: it reuses or fetches the matrix and its columns,
        /// finds the column by ID, then resolves the row and fetches the cell and its Specific
        /// object.
        /// </summary>
        private void GetMatrixPropertries(string formType, string itemID, string column, int row, bool rowSpecified, Dictionary<string, int> currentRows)
        {
            if (myIsSameItem && theLastMatrix != null)
            {
                Matrix = theLastMatrix;
                MatrixColumns = theLastMatrixColumns;
            }
            else {
                Matrix = (Matrix)Item.Specific;
                theLastMatrix = Matrix;
                theLastMatrixColumns = MatrixColumns = Matrix.Columns;
            }
            if (myIsSameItem && theLastColumn == Column && theLastMatrixColumn != null)
            {
                MatrixColumn = theLastMatrixColumn;
                myIsSameColumn = true;
            }
            else {
                MatrixColumn = TXTestApplication.FindMatrixColumn(Matrix, column);
                theLastColumn = Column;
                theLastMatrixColumn = MatrixColumn;
            }

            if (MatrixColumn == null)
            {
                Exception = new ScriptErrorException(String.Format("Column {2} not found for Matrix {0} for form type {1}", itemID, formType, column));
            }

            if (Exception == null)
            {
                if (rowSpecified)
                {
                    if (row != -9999)
                    {
                        // The shortcuts match the grid's: with RowCount 3, -1 gives 3, -2 gives 2
                        // and -5 gives 1, and row 0 reads currentRows. On a one-row matrix -2
                        // gives 0, which fails the check below.
                        if (row == -1) row = Matrix.RowCount;
                        else if (row == -2) row = Matrix.RowCount - 1;
                        else if (row < 0) row = 1;
                        else if (row == 0)
                        {
                            if (currentRows.ContainsKey(QualifiedItemID)) row = currentRows[QualifiedItemID];
                            else throw new ScriptErrorException(String.Format("Current row not defined for FormType {0} and ItemID {1}", formType, itemID));
                        }

                        if (row < 1) Exception = new ScriptErrorException(String.Format("Row {0} is less than 1 for Matrix {1} on Form {2}", row, itemID, formType));
                        else if (row > Matrix.RowCount) Exception = new ScriptErrorException(String.Format("Row {0} is greater than RowCount {1} of Matrix {2} on Form {3}", row, Matrix.RowCount, itemID, formType));
                        else
                        {
                            MatrixCell = MatrixColumn.Cells.Item(row);
                            MatrixCellSpecific = MatrixCell.Specific;
                            Row = row;
                            currentRows[QualifiedItemID] = Row;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only null and "" count as empty; a string of spaces does not.
        /// </summary>
        public static bool IsEmpty(string v)
        {
            return v == null || v.Length == 0;
        }
    }
}
