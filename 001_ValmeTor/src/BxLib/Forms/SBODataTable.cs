using System;
using System.Collections.Generic;
using System.Globalization;
using BxLibCore;

namespace BxLib
{
    /// <summary>
    /// The rows of a grid, read from the host grid's data table into memory (BxGridDA.GetDataTableData);
    /// cells are set and read by row and column UID (or the data set column the grid column was
    /// made for), and the whole table is written back with BxGridDA.SetDataTableData.
    /// Values are kept as the host shows them: dates yyyyMMdd, times HHmm, numbers with a point.
    /// </summary>
    public class SBODataTable
    {
        private readonly List<string> myColumns;
        private string[][] myRows;

        public SBODataTable(IList<string> columnUIDs, int rowCount)
        {
            myColumns = new List<string>(columnUIDs);
            InitRows(rowCount);
        }

        public IList<string> Columns { get { return myColumns; } }
        public string[][] Rows { get { return myRows; } }

        /// <summary>Empties the table and gives it rowCount empty rows.</summary>
        public void InitRows(int rowCount)
        {
            myRows = new string[rowCount][];
            for (int i = 0; i < rowCount; i++)
                myRows[i] = NewRow();
        }

        internal string[] NewRow()
        {
            string[] row = new string[myColumns.Count];
            for (int c = 0; c < row.Length; c++)
                row[c] = "";
            return row;
        }

        protected int ColumnIndex(string columnUID)
        {
            int i = myColumns.IndexOf(columnUID);
            if (i < 0)
                throw new ArgumentException("The grid has no column " + columnUID + ".");
            return i;
        }

        protected static string UID(System.Data.DataColumn column)
        {
            return BxGridDA.ColumnUID(column);
        }

        /// <summary>Sets a cell; the column is the one of the UID (the callers' positions count the cells they fill).</summary>
        public void AddCell(int row, int column, string columnUID, string value)
        {
            myRows[row][ColumnIndex(columnUID)] = value ?? "";
        }

        public string GetValueString(int row, string columnUID) { return myRows[row][ColumnIndex(columnUID)]; }
        public string GetValueString(int row, System.Data.DataColumn column) { return GetValueString(row, UID(column)); }
        public int GetValueInt(int row, string columnUID) { return BxGridDA.ToInt(GetValueString(row, columnUID)); }
        public int GetValueInt(int row, System.Data.DataColumn column) { return GetValueInt(row, UID(column)); }
        public decimal GetValueDecimal(int row, string columnUID) { return BxGridDA.ToDecimal(GetValueString(row, columnUID)); }
        public decimal GetValueDecimal(int row, System.Data.DataColumn column) { return GetValueDecimal(row, UID(column)); }
        public bool GetValueBool(int row, string columnUID) { return GetValueString(row, columnUID) == "Y"; }
        public bool GetValueBool(int row, System.Data.DataColumn column) { return GetValueBool(row, UID(column)); }
        public DateTime GetValueDate(int row, string columnUID) { return BxGridDA.ToDate(GetValueString(row, columnUID)); }
        public DateTime GetValueDate(int row, System.Data.DataColumn column) { return GetValueDate(row, UID(column)); }

        public void SetValueString(int row, string columnUID, string value) { myRows[row][ColumnIndex(columnUID)] = value ?? ""; }
        public void SetValueString(int row, System.Data.DataColumn column, string value) { SetValueString(row, UID(column), value); }
        public void SetValueInt(int row, string columnUID, int value) { SetValueString(row, columnUID, value.ToString(CultureInfo.InvariantCulture)); }
        public void SetValueInt(int row, System.Data.DataColumn column, int value) { SetValueInt(row, UID(column), value); }
        public void SetValueDecimal(int row, string columnUID, decimal value) { SetValueString(row, columnUID, value.ToString(CultureInfo.InvariantCulture)); }
        public void SetValueDecimal(int row, System.Data.DataColumn column, decimal value) { SetValueDecimal(row, UID(column), value); }
        public void SetValueBool(int row, string columnUID, bool value) { SetValueString(row, columnUID, value ? "Y" : "N"); }
        public void SetValueBool(int row, System.Data.DataColumn column, bool value) { SetValueBool(row, UID(column), value); }
        public void SetValueDate(int row, string columnUID, DateTime value) { SetValueString(row, columnUID, BxGridDA.FromDate(value)); }
        public void SetValueDate(int row, System.Data.DataColumn column, DateTime value) { SetValueDate(row, UID(column), value); }
        public void SetValueTime(int row, string columnUID, BxTime value) { SetValueString(row, columnUID, value == null || value.IsNull() ? "" : value.SBOInternalFormat); }
        public void SetValueTime(int row, System.Data.DataColumn column, BxTime value) { SetValueTime(row, UID(column), value); }
    }

    /// <summary>The data of a BxGridDA grid (the grid it was read from is known, so it can be written back).</summary>
    public class SBODataTableDA : SBODataTable
    {
        private readonly BxGridDA myGrid;

        public SBODataTableDA(BxGridDA grid, IList<string> columnUIDs, int rowCount)
            : base(columnUIDs, rowCount)
        {
            myGrid = grid;
        }

        public BxGridDA Grid { get { return myGrid; } }
    }
}
