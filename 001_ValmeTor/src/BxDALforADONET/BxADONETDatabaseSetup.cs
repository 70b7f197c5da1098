using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BxDALInterfaces;
using BxLibCore;

namespace BxDALforADONET
{
    /// <summary>
    /// Creates and upgrades the add-on's tables and fields in the company database from the typed data set: each
    /// stored table ("@..." user tables with Code and Name), each stored "U_" field (added to the client's tables
    /// too), widened where the data set's size grew, the fields registered as user-defined fields (CUFD) and the
    /// user tables (OUTB), unique indexes for the data set's keys and foreign keys for its relations.
    /// </summary>
    public class BxADONETDatabaseSetup
    {
        private readonly BxDBConnectionParams myParams;

        public BxADONETDatabaseSetup(BxDBConnectionParams dbConnectionParams)
        {
            myParams = dbConnectionParams;
        }

        private static readonly string[][] theMarketingDocuments =
        {
            new[] { "ORDR", "OQUT", "ODRF", "OINV", "OPCH", "OPOR", "OPQT", "OPRQ", "OIGN" },
            new[] { "RDR1", "QUT1", "DRF1", "INV1", "PCH1", "POR1", "PQT1", "PRQ1", "IGN1" },
        };

        /// <summary>Foreign keys are installed for the data set's relations only while this is on.</summary>
        public bool InstallForeignKeys { get; set; }

        /// <summary>The stored tables of a data set (those with a database table).</summary>
        public static IEnumerable<DataTable> StoredTables(DataSet dataSet)
        {
            return dataSet.Tables.Cast<DataTable>().Where(t => t.ExtendedProperties.ContainsKey("DBTableName"));
        }

        /// <summary>The columns of a table in the database (upper case), empty when the table does not exist.</summary>
        public static HashSet<string> ExistingColumns(BxADONETTransaction tx, string dbTableName)
        {
            HashSet<string> result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in tx.Query("SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t", "@t", dbTableName).Rows)
                result.Add(Convert.ToString(row[0]));
            return result;
        }

        /// <summary>The SQL type of a column's field from its DBType/DBSize (else from its data type).</summary>
        public static string SQLType(DataColumn column)
        {
            string dbType = Convert.ToString(column.ExtendedProperties["DBType"]);
            string dbSize = Convert.ToString(column.ExtendedProperties["DBSize"]);
            if (dbType.Length == 0)
            {
                Type type = column.DataType;
                if (type == typeof(int) || type == typeof(BxTime) || type.IsEnum) dbType = "int";
                else if (type == typeof(decimal) || type == typeof(double)) dbType = "numeric";
                else if (type == typeof(DateTime)) dbType = "datetime";
                else dbType = "nvarchar";
            }
            switch (dbType.ToLowerInvariant())
            {
                case "int": return "INT";
                case "bigint": return "BIGINT";
                case "numeric":
                case "decimal": return "DECIMAL(" + (dbSize.Length > 0 ? dbSize : "19,6") + ")";
                case "datetime":
                case "date": return "DATETIME";
                case "ntext":
                case "text": return "TEXT";
                default:
                    int size = BxCoreUtility.GetDataColumnMaxLength(column);
                    return size > 4000 ? "TEXT" : "NVARCHAR(" + size + ")";
            }
        }

        private static string CUFDType(DataColumn column)
        {
            string sqlType = SQLType(column);
            if (sqlType == "INT" || sqlType == "BIGINT") return "N";
            if (sqlType.StartsWith("DECIMAL")) return "B";
            if (sqlType == "DATETIME") return "D";
            if (sqlType == "TEXT") return "M";
            return "A";
        }

        /// <summary>Creates what is missing and widens what grew; returns the statements it ran.</summary>
        public List<string> SetupOrUpgradeFromDataSet(DataSet dataSet)
        {
            List<string> done = new List<string>();
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                bool hasOUTB = ExistingColumns(tx, "OUTB").Count > 0;
                bool hasCUFD = ExistingColumns(tx, "CUFD").Count > 0;
                foreach (DataTable table in StoredTables(dataSet))
                {
                    string tableName = BxCoreUtility.DBTableName(table);
                    HashSet<string> existing = ExistingColumns(tx, tableName);
                    if (existing.Count == 0)
                    {
                        if (!tableName.StartsWith("@"))
                            continue; // the client's own tables are the client's
                        // a user table is keyed by Code (with its Name); a table of the data set without Code by its own key
                        List<DataColumn> stored = BxADONETTransaction.PersistentColumns(table);
                        DataColumn[] keys = stored.Any(c => BxCoreUtility.DBColumnName(c) == "Code")
                            || !(table.PrimaryKey.Length > 0 || stored.Any(c => BxCoreUtility.DBColumnName(c) == "DocEntry"))
                            ? null : BxADONETTransaction.KeyColumns(table);
                        Run(tx, done, "CREATE TABLE " + BxCoreUtility.QDBTableName(table) + (keys == null
                            ? " ([Code] NVARCHAR(50) NOT NULL PRIMARY KEY, [Name] NVARCHAR(100) NULL)"
                            : " (" + String.Join(", ", keys.Select(c => BxCoreUtility.QDBColumnName(c) + " " + SQLType(c) + " NOT NULL")) + ", PRIMARY KEY (" + String.Join(", ", keys.Select(c => BxCoreUtility.QDBColumnName(c))) + "))"));
                        if (hasOUTB)
                            tx.ExecuteSQL("INSERT INTO OUTB (TableName, Descr, ObjectType) VALUES (@t, @d, 0)", "@t", tableName.Substring(1), "@d", table.TableName.Length > 80 ? table.TableName.Substring(0, 80) : table.TableName);
                        existing = ExistingColumns(tx, tableName);
                    }
                    foreach (DataColumn column in BxADONETTransaction.PersistentColumns(table))
                    {
                        string columnName = BxCoreUtility.DBColumnName(column);
                        // the client keeps one set of user fields for its marketing documents: a field of the
                        // sales order lines is one of the invoice, purchase order... lines too
                        if (BxCoreUtility.IsUserDefinedField(column))
                            foreach (string[] documents in theMarketingDocuments.Where(d => d.Contains(tableName) && !tableName.StartsWith("@")))
                                foreach (string other in documents.Where(d => d != tableName && ExistingColumns(tx, d).Count > 0 && !ExistingColumns(tx, d).Contains(columnName)))
                                    Run(tx, done, "ALTER TABLE [" + other + "] ADD " + BxCoreUtility.QDBColumnName(column) + " " + SQLType(column) + " NULL");
                        if (existing.Contains(columnName))
                        {
                            if (BxCoreUtility.IsUserDefinedField(column))
                                WidenIfNeeded(tx, done, table, column);
                            if (hasCUFD)
                            {
                                SetDefaultIfNeeded(tx, table, column);
                                SetValidValuesIfNeeded(tx, table, column);
                            }
                            continue;
                        }
                        // standard fields of the client's tables are not the add-on's to create
                        if (!tableName.StartsWith("@") && !BxCoreUtility.IsUserDefinedField(column))
                            continue;
                        Run(tx, done, "ALTER TABLE " + BxCoreUtility.QDBTableName(table) + " ADD " + BxCoreUtility.QDBColumnName(column) + " " + SQLType(column) + " NULL");
                        existing.Add(columnName);
                        if (hasCUFD && BxCoreUtility.IsUserDefinedField(column))
                        {
                            int fieldID = Convert.ToInt32(tx.ExecuteScalar("SELECT COALESCE(MAX(FieldID), -1) + 1 FROM CUFD WHERE TableID = @t", "@t", tableName), CultureInfo.InvariantCulture);
                            string caption = column.Caption.Length > 80 ? column.Caption.Substring(0, 80) : column.Caption;
                            tx.ExecuteSQL("INSERT INTO CUFD (TableID, FieldID, AliasID, Descr, TypeID, EditSize, NotNull) VALUES (@t, @f, @a, @d, @ty, @s, 'N')",
                                "@t", tableName, "@f", fieldID, "@a", BxCoreUtility.ColumnNameWithoutU_Prefix(column), "@d", caption,
                                "@ty", CUFDType(column), "@s", BxCoreUtility.GetDataColumnMaxLength(column));
                            SetDefaultIfNeeded(tx, table, column);
                            SetValidValuesIfNeeded(tx, table, column);
                        }
                    }
                    CreateUniqueIndexes(tx, done, table, existing);
                }
                if (InstallForeignKeys)
                    CreateForeignKeys(tx, done, dataSet);
                tx.Commit();
            }
            BxADONETTransaction.ClearSchemaCache();
            return done;
        }

        private static void Run(BxADONETTransaction tx, List<string> done, string sql)
        {
            tx.ExecuteSQL(sql);
            done.Add(sql);
        }

        /// <summary>
        /// A user field with a default value (the data set column's default, e.g. an item's role Material): as the
        /// client does when a field gets its default, the default is recorded (CUFD.Dflt) and written into the rows
        /// that hold none. A yes/no field of the client's tables without a default of its own defaults to N.
        /// </summary>
        private static void SetDefaultIfNeeded(BxADONETTransaction tx, DataTable table, DataColumn column)
        {
            object value = YesNo(table, column) && (column.DefaultValue == null || column.DefaultValue == DBNull.Value) ? false : column.DefaultValue;
            if (value == null || value == DBNull.Value || !BxCoreUtility.IsUserDefinedField(column))
                return;
            string tableName = BxCoreUtility.DBTableName(table), alias = BxCoreUtility.ColumnNameWithoutU_Prefix(column);
            string dflt = Convert.ToString(BxADONETTransaction.ToDB(column, value), CultureInfo.InvariantCulture);
            if (Convert.ToInt32(tx.ExecuteScalar("SELECT COUNT(*) FROM CUFD WHERE TableID = @t AND AliasID = @a AND Dflt = @d", "@t", tableName, "@a", alias, "@d", dflt), CultureInfo.InvariantCulture) > 0)
                return;
            tx.ExecuteSQL("UPDATE CUFD SET Dflt = @d WHERE TableID = @t AND AliasID = @a", "@t", tableName, "@a", alias, "@d", dflt);
            tx.ExecuteSQL("UPDATE " + BxCoreUtility.QDBTableName(table) + " SET " + BxCoreUtility.QDBColumnName(column) + " = @d WHERE " + BxCoreUtility.QDBColumnName(column) + " IS NULL", "@d", dflt);
        }

        /// <summary>
        /// A user field of a valid-value enum (VV...Enum): its values, each stored value once with its first name,
        /// are recorded as the field's valid values (UFD1), which the client shows as a combo box; a yes/no user
        /// field of the client's tables gets Y and N.
        /// </summary>
        private static void SetValidValuesIfNeeded(BxADONETTransaction tx, DataTable table, DataColumn column)
        {
            Type enumType = BxADONETTransaction.ValidValuesEnum(column);
            if ((enumType == null && !YesNo(table, column)) || !BxCoreUtility.IsUserDefinedField(column))
                return;
            string tableName = BxCoreUtility.DBTableName(table);
            object fieldID = tx.ExecuteScalar("SELECT FieldID FROM CUFD WHERE TableID = @t AND AliasID = @a", "@t", tableName, "@a", BxCoreUtility.ColumnNameWithoutU_Prefix(column));
            if (fieldID == null || Convert.ToInt32(tx.ExecuteScalar("SELECT COUNT(*) FROM UFD1 WHERE TableID = @t AND FieldID = @f", "@t", tableName, "@f", fieldID), CultureInfo.InvariantCulture) > 0)
                return;
            int index = 0;
            if (enumType == null)
            {
                foreach (bool value in new[] { true, false })
                    tx.ExecuteSQL("INSERT INTO UFD1 (TableID, FieldID, IndexID, FldValue, Descr) VALUES (@t, @f, @i, @v, @d)", "@t", tableName, "@f", fieldID, "@i", index++,
                        "@v", BxADONETTransaction.ToDB(column, value), "@d", value ? "Yes" : "No");
                return;
            }
            foreach (var value in enumType.GetFields(BindingFlags.Public | BindingFlags.Static).GroupBy(f => Convert.ToInt32(f.GetValue(null), CultureInfo.InvariantCulture)).OrderBy(g => g.Key))
                tx.ExecuteSQL("INSERT INTO UFD1 (TableID, FieldID, IndexID, FldValue, Descr) VALUES (@t, @f, @i, @v, @d)", "@t", tableName, "@f", fieldID, "@i", index++,
                    "@v", Convert.ToString(BxADONETTransaction.ToDB(column, value.Key), CultureInfo.InvariantCulture), "@d", value.First().Name);
        }

        /// <summary>A yes/no (boolean) field of a client's table, which the client shows as a combo box of Y and N.</summary>
        private static bool YesNo(DataTable table, DataColumn column)
        {
            return column.DataType == typeof(bool) && !BxCoreUtility.DBTableName(table).StartsWith("@");
        }

        private static void WidenIfNeeded(BxADONETTransaction tx, List<string> done, DataTable table, DataColumn column)
        {
            string sqlType = SQLType(column);
            if (!sqlType.StartsWith("NVARCHAR"))
                return;
            object length = tx.ExecuteScalar("SELECT CHARACTER_MAXIMUM_LENGTH FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t AND COLUMN_NAME = @c",
                "@t", BxCoreUtility.DBTableName(table), "@c", BxCoreUtility.DBColumnName(column));
            if (length != null && Convert.ToInt64(length, CultureInfo.InvariantCulture) < BxCoreUtility.GetDataColumnMaxLength(column))
                Run(tx, done, "ALTER TABLE " + BxCoreUtility.QDBTableName(table) + " MODIFY " + BxCoreUtility.QDBColumnName(column) + " " + sqlType + " NULL");
        }

        private static string IndexName(string prefix, DataTable table, IEnumerable<DataColumn> columns)
        {
            string name = prefix + "_" + BxCoreUtility.DBTableName(table).TrimStart('@') + "_" + String.Join("_", columns.Select(c => BxCoreUtility.DBColumnName(c)));
            return name.Length > 64 ? name.Substring(0, 56) + ((uint)name.GetHashCode()).ToString("X8") : name;
        }

        /// <summary>A unique index for each key of the data set's table other than Code (the user table's own key).</summary>
        private static void CreateUniqueIndexes(BxADONETTransaction tx, List<string> done, DataTable table, HashSet<string> existing)
        {
            foreach (UniqueConstraint unique in table.Constraints.OfType<UniqueConstraint>())
            {
                DataColumn[] columns = unique.Columns;
                if (columns.Any(c => BxCoreUtility.IsTransientColumn(c) || !existing.Contains(BxCoreUtility.DBColumnName(c))))
                    continue;
                if (columns.Length == 1 && BxCoreUtility.DBColumnName(columns[0]) == "Code")
                    continue;
                if (!BxCoreUtility.DBTableName(table).StartsWith("@"))
                    continue;
                string name = IndexName("UX", table, columns);
                if (tx.Query("SELECT 1 FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t AND INDEX_NAME = @i", "@t", BxCoreUtility.DBTableName(table), "@i", name).Rows.Count > 0)
                    continue;
                Run(tx, done, "CREATE UNIQUE INDEX [" + name + "] ON " + BxCoreUtility.QDBTableName(table) + " (" + String.Join(", ", columns.Select(c => BxCoreUtility.QDBColumnName(c))) + ")");
            }
        }

        /// <summary>A foreign key for each relation of the data set between stored tables of the add-on.</summary>
        private static void CreateForeignKeys(BxADONETTransaction tx, List<string> done, DataSet dataSet)
        {
            foreach (DataRelation relation in dataSet.Relations)
            {
                DataTable child = relation.ChildTable, parent = relation.ParentTable;
                if (!child.ExtendedProperties.ContainsKey("DBTableName") || !parent.ExtendedProperties.ContainsKey("DBTableName"))
                    continue;
                if (relation.ChildColumns.Concat(relation.ParentColumns).Any(BxCoreUtility.IsTransientColumn))
                    continue;
                string name = IndexName("FK", child, relation.ChildColumns);
                if (tx.Query("SELECT 1 FROM information_schema.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t AND CONSTRAINT_NAME = @c", "@t", BxCoreUtility.DBTableName(child), "@c", name).Rows.Count > 0)
                    continue;
                Run(tx, done, "ALTER TABLE " + BxCoreUtility.QDBTableName(child) + " ADD CONSTRAINT [" + name + "] FOREIGN KEY (" + String.Join(", ", relation.ChildColumns.Select(c => BxCoreUtility.QDBColumnName(c)))
                    + ") REFERENCES " + BxCoreUtility.QDBTableName(parent) + " (" + String.Join(", ", relation.ParentColumns.Select(c => BxCoreUtility.QDBColumnName(c))) + ")");
            }
        }

        /// <summary>True when every stored table of the data set and every field of the add-on exists in the database.</summary>
        public bool IsInstalled(DataSet dataSet)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
            {
                foreach (DataTable table in StoredTables(dataSet))
                {
                    string tableName = BxCoreUtility.DBTableName(table);
                    HashSet<string> existing = ExistingColumns(tx, tableName);
                    if (existing.Count == 0)
                    {
                        if (tableName.StartsWith("@"))
                            return false;
                        continue; // a table of the client that the company database does not have
                    }
                    foreach (DataColumn column in BxADONETTransaction.PersistentColumns(table))
                        if ((tableName.StartsWith("@") || BxCoreUtility.IsUserDefinedField(column)) && !existing.Contains(BxCoreUtility.DBColumnName(column)))
                            return false;
                }
            }
            return true;
        }
    }
}
