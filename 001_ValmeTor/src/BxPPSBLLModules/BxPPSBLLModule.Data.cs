// Reading and writing of the data set's tables for the module's methods: a WHERE text with the
// placeholders @0, @1... takes the values as parameters (a list value stands for a list of
// parameters, for IN (...)); the rows are filled and saved through the DAL's typed-table helper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The quoted database name of a column, for WHERE and ORDER BY texts.</summary>
        private static string Q(DataColumn column)
        {
            return column.QDBColumnName();
        }

        /// <summary>The quoted database name of a table.</summary>
        private static string Q(DataTable table)
        {
            return table.QDBTableName();
        }

        /// <summary>
        /// Turns "@0", "@1"... into parameters "@p0", "@p1"...; a list value becomes "@p0_0, @p0_1..."
        /// (an empty list "NULL", so that "IN (@0)" matches nothing).
        /// </summary>
        private static string Bind(string where, object[] args, Dictionary<string, object> parameters)
        {
            if (string.IsNullOrEmpty(where))
                return where;
            return Regex.Replace(where, @"@(\d+)\b", m =>
            {
                int n = int.Parse(m.Groups[1].Value);
                object value = args[n];
                if (value is IEnumerable && !(value is string))
                {
                    List<string> names = new List<string>();
                    int i = 0;
                    foreach (object item in (IEnumerable)value)
                    {
                        string itemName = "@p" + n + "_" + i++;
                        parameters[itemName] = DBValue(item);
                        names.Add(itemName);
                    }
                    return names.Count == 0 ? "NULL" : string.Join(", ", names);
                }
                string name = "@p" + n;
                parameters[name] = DBValue(value);
                return name;
            });
        }

        /// <summary>The parameters as the transaction takes them: name, value, name, value...</summary>
        private static object[] Pairs(Dictionary<string, object> parameters)
        {
            return parameters.SelectMany(p => new object[] { p.Key, p.Value }).ToArray();
        }

        /// <summary>
        /// Gives the added rows of an add-on table that have no code yet (empty or the temporary
        /// code) numbers of the add-on's sequence, as its other codes (allocations) are numbered;
        /// their Name too when it is empty or temporary.
        /// </summary>
        private static void AssignCodes(BxIADONETTransaction tx, DataTable table)
        {
            DataColumn code = table.Columns["Code"];
            if (code == null || code.DataType != typeof(string) || !table.DBTableName().StartsWith("@", StringComparison.Ordinal))
                return;
            List<DataRow> rows = table.Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Added && (r.IsNull(code) || ((string)r[code]).Length == 0 || (string)r[code] == TEMP_CODE)).ToList();
            if (rows.Count == 0)
                return;
            string first, last;
            BxPPS_BLL.BxPPS_BLLModulesManager.Get(tx.DBConnectionParams).GetSequenceService().GetBlock(rows.Count, out first, out last);
            decimal next = decimal.Parse(first);
            DataColumn name = table.Columns["Name"];
            foreach (DataRow row in rows)
            {
                row[code] = next.ToString("0");
                if (name != null && name.DataType == typeof(string) && (row.IsNull(name) || ((string)row[name]).Length == 0 || (string)row[name] == TEMP_CODE))
                    row[name] = row[code];
                next++;
            }
        }

        private static object DBValue(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is Enum)
                return Convert.ToInt32(value);
            if (value is BxTime)
                return ((BxTime)value).IsNull() ? (object)DBNull.Value : ((BxTime)value).SBOInternalFormatInteger;
            if (value is bool)
                return (bool)value ? "Y" : "N";
            return value;
        }

        /// <summary>Fills <paramref name="table"/> with the rows matching <paramref name="where"/> inside the transaction.</summary>
        private static T Fill<T>(BxIADONETTransaction tx, T table, string where, string orderBy, params object[] args) where T : DataTable
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string sqlWhere = Bind(where, args, parameters);
            tx.Fill(table, sqlWhere, orderBy, Pairs(parameters));
            // an allocation's resource code (ResourceCodeTrans) is the code field its resource fills
            BxPPSDataSet.ResourceAllocationDataTable allocations = table as BxPPSDataSet.ResourceAllocationDataTable;
            if (allocations != null)
                foreach (BxPPSDataSet.ResourceAllocationRow row in allocations.Rows.Cast<BxPPSDataSet.ResourceAllocationRow>().Where(r => r.RowState == DataRowState.Unchanged))
                {
                    row.ResourceCodeTrans = new[] { allocations.WorkCenterCodeColumn, allocations.EmployeeResCodeColumn, allocations.ToolCodeColumn, allocations.ConstraintCodeColumn }
                        .Select(c => row[c] as string).FirstOrDefault(code => !string.IsNullOrEmpty(code));
                    row.AcceptChanges();
                }
            // and so is a capacity segment's
            BxPPSDataSet.ResourceCapacitySegmentDataTable segments = table as BxPPSDataSet.ResourceCapacitySegmentDataTable;
            if (segments != null)
                foreach (BxPPSDataSet.ResourceCapacitySegmentRow row in segments.Rows.Cast<BxPPSDataSet.ResourceCapacitySegmentRow>().Where(r => r.RowState == DataRowState.Unchanged))
                {
                    row.ResourceCodeTrans = new[] { segments.WorkCenterCodeColumn, segments.EmployeeResCodeColumn, segments.ToolCodeColumn, segments.ConstraintCodeColumn }
                        .Select(c => row[c] as string).FirstOrDefault(code => !string.IsNullOrEmpty(code));
                    row.AcceptChanges();
                }
            // an order line carries its order's number (DocNumberTrans), and the order's due date where it has none of its own
            BxPPSDataSet.ProductionOrders_LinesDataTable lines = table as BxPPSDataSet.ProductionOrders_LinesDataTable;
            if (lines != null && lines.Rows.Count > 0)
            {
                BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
                Fill(tx, orders, Q(orders.AbsoluteEntrySBOColumn) + " IN (@0)", null, lines.Select(l => l.DocumentAbsoluteEntrySBO).Distinct().ToList());
                foreach (BxPPSDataSet.ProductionOrders_LinesRow line in lines)
                {
                    BxPPSDataSet.ProductionOrdersRow order = orders.FirstOrDefault(o => o.AbsoluteEntrySBO == line.DocumentAbsoluteEntrySBO);
                    if (order == null)
                        continue;
                    line.DocNumberTrans = order.DocumentNumberSBO;
                    if (line.IsNull(lines.DueDateColumn) || BxCoreUtility.IsNullDate(line.DueDate))
                    {
                        line.DueDate = order.DueDateSBO;
                        line.DueTime = order.DueTime;
                    }
                    line.AcceptChanges();
                }
            }
            return table;
        }

        /// <summary>Fills <paramref name="table"/> in a read-only transaction of its own.</summary>
        private T Fill<T>(BxDBConnectionParams dbParams, T table, string where, string orderBy, params object[] args) where T : DataTable
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                Fill(tx, table, where, orderBy, args);
                tx.Commit();
            }
            return table;
        }

        /// <summary>The first row of the table, or null for an empty table.</summary>
        private static R First<R>(DataTable table) where R : DataRow
        {
            return table.Rows.Count == 0 ? null : (R)table.Rows[0];
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of the tables inside the transaction and
        /// accepts their changes. A changed row whose record is not there yet is added (new
        /// capacity segments come as changed rows).
        /// </summary>
        private static void Save(BxIADONETTransaction tx, params DataTable[] tables)
        {
            foreach (DataTable table in tables)
            {
                if (table == null)
                    continue;
                AssignCodes(tx, table);
                DataColumn code = table.Columns["Code"];
                foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
                {
                    switch (row.RowState)
                    {
                        case DataRowState.Added:
                            tx.InsertDataRow(row);
                            break;
                        case DataRowState.Modified:
                            if (code != null && Convert.ToInt32(Scalar(tx, "SELECT COUNT(*) FROM " + Q(table) + " WHERE " + Q(code) + " = @0", row[code, DataRowVersion.Original])) == 0)
                                tx.InsertDataRow(row);
                            else
                                tx.UpdateDataRow(row);
                            break;
                        case DataRowState.Deleted:
                            tx.DeleteDataRow(row);
                            break;
                    }
                }
                table.AcceptChanges();
            }
        }

        /// <summary>A transaction on the company database, started through the DAL module when one is given.</summary>
        public BxIADONETTransaction StartADONETTransaction(BxPPSDALModules.BxPPSDALModule dal, BxDBConnectionParams dbParams)
        {
            return dal != null ? dal.StartADONETTransaction(false) : new BxDALforADONET.BxADONETTransaction(dbParams, false);
        }

        /// <summary>A transaction on the module's company database.</summary>
        public BxIADONETTransaction StartADONETTransaction()
        {
            return StartADONETTransaction(null, DBConnectionParams);
        }

        /// <summary>A transaction that only reads, started through the DAL module when one is given.</summary>
        public BxIADONETTransaction StartADONETReadOnlyTransaction(BxPPSDALModules.BxPPSDALModule dal, BxDBConnectionParams dbParams)
        {
            return dal != null ? dal.StartADONETTransaction(true) : new BxDALforADONET.BxADONETTransaction(dbParams, true);
        }

        /// <summary>Runs the work in a transaction of its own: committed when it ends, rolled back when it throws.</summary>
        private void InTransaction(BxDBConnectionParams dbParams, Action<BxIADONETTransaction> work)
        {
            using (BxIADONETTransaction tx = StartADONETTransaction(null, dbParams))
            {
                try
                {
                    work(tx);
                    tx.Commit();
                }
                catch
                {
                    tx.Rollback();
                    throw;
                }
            }
        }

        /// <summary>Runs a statement with @0, @1... parameters; the number of rows it touched.</summary>
        private static int Execute(BxIADONETTransaction tx, string sql, params object[] args)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string text = Bind(sql, args, parameters);
            return tx.ExecuteSQL(text, Pairs(parameters));
        }

        /// <summary>The first field of the first row of a query with @0, @1... parameters (null when none).</summary>
        private static object Scalar(BxIADONETTransaction tx, string sql, params object[] args)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string text = Bind(sql, args, parameters);
            object value = tx.ExecuteScalar(text, Pairs(parameters));
            return value is DBNull ? null : value;
        }

        private object Scalar(BxDBConnectionParams dbParams, string sql, params object[] args)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                object value = Scalar(tx, sql, args);
                tx.Commit();
                return value;
            }
        }

        /// <summary>Fills the table in a read-only transaction of its own (for the business transactions).</summary>
        internal T FillWhere<T>(BxDBConnectionParams dbParams, T table, string where, string orderBy, params object[] args) where T : DataTable
        {
            return Fill(dbParams, table, where, orderBy, args);
        }

        /// <summary>The first field of a query's first row in a read-only transaction of its own (for the business transactions).</summary>
        internal object ScalarValue(BxDBConnectionParams dbParams, string sql, params object[] args)
        {
            return Scalar(dbParams, sql, args);
        }

        /// <summary>Writes the tables' changes in a transaction of its own.</summary>
        internal void SaveAll(BxDBConnectionParams dbParams, params DataTable[] tables)
        {
            InTransaction(dbParams, tx => Save(tx, tables));
        }

        /// <summary>"WHERE" parts joined by AND, empty ones left out.</summary>
        private static string And(params string[] parts)
        {
            return string.Join(" AND ", parts.Where(p => !string.IsNullOrEmpty(p)).Select(p => "(" + p + ")"));
        }
    }
}
