using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace BxLibCore
{
    /// <summary>Row and table helpers for the data set's tables.</summary>
    public static partial class BxCoreUtility
    {
        /// <summary>Copies every value of source into the same-named columns of target (both rows of any tables).</summary>
        public static void CloneRow(DataRow source, DataRow target)
        {
            foreach (DataColumn column in source.Table.Columns)
            {
                if (!target.Table.Columns.Contains(column.ColumnName)) continue;
                DataColumn targetColumn = target.Table.Columns[column.ColumnName];
                if (targetColumn.ReadOnly || targetColumn.Expression.Length > 0) continue;
                target[targetColumn] = source[column];
            }
        }

        /// <summary>CloneRow for two rows of one typed table; returns the target (to add it in one step).</summary>
        public static TRow CloneRowTyped<TRow>(TRow source, TRow target) where TRow : DataRow
        {
            CloneRow(source, target);
            return target;
        }

        /// <summary>Appends copies of all rows of source to target, keeping their row states.</summary>
        public static void CopyTableRowsToTableWithImport(DataTable source, DataTable target)
        {
            foreach (DataRow row in source.Rows)
                target.ImportRow(row);
        }

        /// <summary>The rows of a user table by their Code (case-insensitive).</summary>
        public static BxDictionary<string, TRow> CreateCodeIndexForUserTable<TRow>(DataTable table) where TRow : DataRow
        {
            BxDictionary<string, TRow> index = new BxDictionary<string, TRow>(DictionaryEqualityComparer);
            foreach (DataRow row in table.Rows)
                if (row.RowState != DataRowState.Deleted && !row.IsNull("Code"))
                    index[row["Code"].ToString()] = (TRow)row;
            return index;
        }

        /// <summary>The non-deleted rows of a table as a typed list.</summary>
        public static List<TRow> ConvertDataTableToList<TRow>(DataTable table) where TRow : DataRow
        {
            List<TRow> list = new List<TRow>();
            if (table != null)
                foreach (DataRow row in table.Rows)
                    if (row.RowState != DataRowState.Deleted)
                        list.Add((TRow)row);
            return list;
        }

        /// <summary>Drops the table's primary key so that rows with the same key can stand side by side.</summary>
        public static void DisablePKConstraint(DataTable table)
        {
            table.PrimaryKey = new DataColumn[0];
        }

        /// <summary>
        /// Gives a user-table row its Code and Name (the same value): the unifier itself, or, with
        /// makeUnique, a temporary code: "-", a time stamp to the millisecond and the unifier, so rows
        /// made in one go stay apart by their unifier and rows made at other times by the stamp (the
        /// forms take a code beginning with "-" as one not stored yet).
        /// </summary>
        public static void SetCodeAndName(this DataRow row, object unifier, bool makeUnique)
        {
            string code = ToString(unifier);
            if (makeUnique)
                code = "-" + DateTime.Now.ToString("yyMMddHHmmssfff", CultureInfo.InvariantCulture) + code;
            int max = row.Table.Columns["Code"].MaxLength;
            if (max > 0 && code.Length > max) code = code.Substring(code.Length - max);
            row["Code"] = code;
            if (row.Table.Columns.Contains("Name")) row["Name"] = code;
        }

        /// <summary>Marks a row as new (modified false) or changed (modified true) whatever its state was.</summary>
        public static void SetRowStateAddedOrModified(DataRow row, bool modified)
        {
            if (row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted) return;
            if (row.RowState != DataRowState.Unchanged) row.AcceptChanges();
            if (modified) row.SetModified();
            else row.SetAdded();
        }

        /// <summary>
        /// Sets a column from the text a data source of the client holds: dates "yyyyMMdd",
        /// times HHMM, flags "Y"/"N", numbers with "."; empty text sets DBNull.
        /// </summary>
        public static void SetValueForDSString(DataRow row, DataColumn column, string value)
        {
            Type type = column.DataType;
            if (IsEmpty(value) && type != typeof(string))
            {
                row[column] = DBNull.Value;
                return;
            }
            if (type == typeof(string)) row[column] = value ?? string.Empty;
            else if (type == typeof(DateTime)) row[column] = DateParse(value);
            else if (type == typeof(BxTime)) row[column] = TimeParse(value);
            else if (type == typeof(bool)) row[column] = BoolParse(value);
            else if (type == typeof(int)) row[column] = IntParse(value);
            else if (type == typeof(decimal)) row[column] = DecimalParse(value);
            else if (type == typeof(double)) row[column] = DoubleParse(value);
            else row[column] = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
