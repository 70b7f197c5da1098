/*
 * Wraps one database session and its transaction, and reads and writes typed DataTables through
 * SQL built from each column's ExtendedProperties. The constructor opens the connection and begins
 * the transaction at once. Every statement goes through CreateCommand, which binds values given as
 * name/value pairs. Fill, FillFromSQL and the row writers convert values with FromDB and ToDB, so
 * flags, times and valid-value enums match what the fields store. Two static caches, one of the
 * database's column names and one of the enum types, are shared by every instance under locks.
 * Callers are expected to end with Commit or Rollback and then Dispose, which rolls back whatever
 * is still open; the static script runners manage their own instance this way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxLibCore;
using MySqlConnector;

namespace BxDALforADONET
{
    /// <summary>
    /// A transaction on the company database (MariaDB through MySqlConnector, each session in sql_mode MSSQL so the
    /// T-SQL of the code runs as written). Reads and writes the typed data set's tables by the database names that
    /// their ExtendedProperties carry (DBTableName, DBColumnName, DBType), values always as parameters.
    /// </summary>
    public class BxADONETTransaction : BxIADONETTransaction
    {
        /// <summary>
        /// Besides holding the connection settings, its string form together with the table name
        /// keys the schema cache in DBColumns.
        /// </summary>
        private readonly BxDBConnectionParams myParams;
        private readonly bool myReadOnly;
        private MySqlConnection myConnection;
        /// <summary>
        /// Null once Commit or Rollback has run; commands created after that get a null
        /// transaction, and InTransaction reports false.
        /// </summary>
        private MySqlTransaction myTransaction;
        /// <summary>
        /// Starts true; AuditDisable turns it off, and nothing here turns it back on.
        /// </summary>
        private bool myAuditEnabled = true;

        /// <summary>
        /// Throws on null settings before any connection is made; otherwise the session stays open
        /// until Dispose, and the transaction is ReadCommitted when read-only and RepeatableRead
        /// when not.
        /// </summary>
        public BxADONETTransaction(BxDBConnectionParams dbConnectionParams, bool readOnly)
        {
            if (dbConnectionParams == null)
                throw new ArgumentNullException("dbConnectionParams");
            myParams = dbConnectionParams;
            myReadOnly = readOnly;
            myConnection = OpenConnection(dbConnectionParams);
            myTransaction = myConnection.BeginTransaction(readOnly ? IsolationLevel.ReadCommitted : IsolationLevel.RepeatableRead);
        }

        public BxADONETTransaction(BxDBConnectionParams dbConnectionParams)
            : this(dbConnectionParams, false)
        {
        }

        /// <summary>Opens a session on the company database in sql_mode MSSQL.</summary>
        public static MySqlConnection OpenConnection(BxDBConnectionParams p)
        {
            // A Port of zero or below falls back to 3306, and a null password is sent as empty.
            MySqlConnectionStringBuilder b = new MySqlConnectionStringBuilder();
            b.Server = p.Server;
            b.Port = (uint)(p.Port > 0 ? p.Port : 3306);
            b.Database = p.CompanyDB;
            b.UserID = p.User;
            b.Password = p.Password ?? "";
            // [@BX...] names in the code's SQL must not be taken for parameters
            b.AllowUserVariables = true;
            b.SslMode = MySqlSslMode.None;
            // With this set, zero dates read back as DateTime.MinValue instead of failing in the
            // reader.
            b.ConvertZeroDateTime = true;
            MySqlConnection connection = new MySqlConnection(b.ConnectionString);
            connection.Open();
            // sql_mode is a session setting, so it must run right after Open and before any other
            // command; a connection opened another way would not accept the bracketed names used
            // throughout.
            using (MySqlCommand cmd = new MySqlCommand("SET sql_mode='MSSQL'", connection))
                cmd.ExecuteNonQuery();
            return connection;
        }

        public BxDBConnectionParams DBConnectionParams { get { return myParams; } }
        public bool IsReadOnly { get { return myReadOnly; } }
        public bool InTransaction { get { return myTransaction != null; } }
        public bool AuditEnabled { get { return myAuditEnabled; } }
        public MySqlConnection Connection { get { return myConnection; } }
        public MySqlTransaction Transaction { get { return myTransaction; } }

        public void AuditDisable()
        {
            myAuditEnabled = false;
        }

        /// <summary>
        /// Does nothing when no transaction is open, and clears the field so that a second call, or
        /// a later Dispose, does not touch finished work.
        /// </summary>
        public void Commit()
        {
            if (myTransaction == null)
                return;
            myTransaction.Commit();
            myTransaction.Dispose();
            myTransaction = null;
        }

        /// <summary>
        /// Same rule as Commit: a no-op without a transaction, and the field is cleared afterwards.
        /// </summary>
        public void Rollback()
        {
            if (myTransaction == null)
                return;
            myTransaction.Rollback();
            myTransaction.Dispose();
            myTransaction = null;
        }

        /// <summary>
        /// Can be called repeatedly, because the second call finds no connection. The rollback is
        /// tried only while the connection is still open, and the finally block disposes the
        /// connection even when the rollback throws.
        /// </summary>
        public void Dispose()
        {
            if (myConnection == null)
                return;
            try
            {
                if (myTransaction != null && myConnection.State == ConnectionState.Open)
                    Rollback();
            }
            finally
            {
                myTransaction = null;
                myConnection.Dispose();
                myConnection = null;
            }
        }

        #region statements

        /// <summary>A command in this transaction; parameters as name/value pairs ("@code", value, ...).</summary>
        public MySqlCommand CreateCommand(string sql, params object[] parameters)
        {
            // Guards every statement path, since all of them create their commands here.
            if (myConnection == null)
                throw new ObjectDisposedException("BxADONETTransaction");
            MySqlCommand cmd = new MySqlCommand(sql, myConnection, myTransaction);
            if (parameters != null)
            {
                // An odd count means a name without its value, for example ("@a", 1, "@b"), and is
                // rejected before anything is bound.
                if (parameters.Length % 2 != 0)
                    throw new ArgumentException("parameters are name/value pairs", "parameters");
                for (int i = 0; i < parameters.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)parameters[i], ParameterValue(parameters[i + 1]));
            }
            return cmd;
        }

        /// <summary>
        /// Lacks ToDB's column context, so a valid-value enum is always sent as its number here,
        /// never as its code.
        /// </summary>
        private static object ParameterValue(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is bool) return BxCoreUtility.BoolToString((bool)value);
            if (value is BxTime) return ((BxTime)value).IsNull() ? (object)DBNull.Value : ((BxTime)value).SBOInternalFormatInteger;
            if (value is Enum) return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            return value;
        }

        public int ExecuteSQL(string sql, params object[] parameters)
        {
            using (MySqlCommand cmd = CreateCommand(sql, parameters))
                return cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar(string sql, params object[] parameters)
        {
            using (MySqlCommand cmd = CreateCommand(sql, parameters))
            {
                object result = cmd.ExecuteScalar();
                // Both a NULL value and an empty result come back as null, so callers cannot tell
                // the two apart.
                return result is DBNull ? null : result;
            }
        }

        /// <summary>
        /// Gives an untyped table whose column names are the ones the SELECT returns; no FromDB
        /// conversion is applied.
        /// </summary>
        public DataTable Query(string sql, params object[] parameters)
        {
            DataTable result = new DataTable();
            using (MySqlCommand cmd = CreateCommand(sql, parameters))
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
                adapter.Fill(result);
            return result;
        }

        #endregion

        #region typed tables

        /// <summary>The stored columns of a typed table (those with a database field).</summary>
        public static List<DataColumn> PersistentColumns(DataTable table)
        {
            // Keeps the table's column order, and INSERT names and values are built in that same
            // order.
            List<DataColumn> result = new List<DataColumn>();
            foreach (DataColumn column in table.Columns)
                if (!BxCoreUtility.IsTransientColumn(column))
                    result.Add(column);
            return result;
        }

        /// <summary>The columns that identify a row: the table's primary key, else Code, else DocEntry (and LineNum).</summary>
        public static DataColumn[] KeyColumns(DataTable table)
        {
            // The order of the result matters: GetByKey binds its key values by position. For a
            // table with no primary key and no Code column but with DocEntry and LineNum, the
            // result is {DocEntry, LineNum}.
            if (table.PrimaryKey != null && table.PrimaryKey.Length > 0)
                return table.PrimaryKey;
            List<DataColumn> columns = PersistentColumns(table);
            DataColumn code = columns.FirstOrDefault(c => BxCoreUtility.DBColumnName(c) == "Code");
            if (code != null)
                return new[] { code };
            DataColumn docEntry = columns.FirstOrDefault(c => BxCoreUtility.DBColumnName(c) == "DocEntry");
            if (docEntry != null)
            {
                DataColumn lineNum = columns.FirstOrDefault(c => BxCoreUtility.DBColumnName(c) == "LineNum");
                return lineNum == null ? new[] { docEntry } : new[] { docEntry, lineNum };
            }
            throw new InvalidOperationException("table " + table.TableName + " has no key column");
        }

        /// <summary>
        /// Maps the connection string form plus the table name to the table's column names, so that
        /// information_schema is asked only once per table.
        /// </summary>
        private static readonly Dictionary<string, HashSet<string>> theDBColumns = new Dictionary<string, HashSet<string>>();

        /// <summary>Forgets the database's columns read so far (after the tables were changed).</summary>
        public static void ClearSchemaCache()
        {
            // Clears the entries of every connection, not just this transaction's.
            lock (theDBColumns)
                theDBColumns.Clear();
        }

        /// <summary>
        /// The stored columns of a typed table that its database table has: a field that the client's table lacks
        /// (the stand-in's company database holds only the client's fields it uses) stays empty in the row.
        /// </summary>
        public List<DataColumn> DBColumns(DataTable table)
        {
            string key = myParams + "|" + BxCoreUtility.DBTableName(table);
            HashSet<string> existing;
            lock (theDBColumns)
                theDBColumns.TryGetValue(key, out existing);
            if (existing == null)
            {
                // Matching ignores case, so a database column U_QTY still matches a DBColumnName
                // of U_Qty.
                existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (DataRow row in Query("SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t", "@t", BxCoreUtility.DBTableName(table)).Rows)
                    existing.Add(Convert.ToString(row[0]));
                // No columns at all is taken to mean that the table is missing; nothing is cached,
                // so the next call asks again.
                if (existing.Count == 0)
                    throw new InvalidOperationException("table " + BxCoreUtility.DBTableName(table) + " does not exist in the company database");
                lock (theDBColumns)
                    theDBColumns[key] = existing;
            }
            // Columns missing from the database are left out of every SELECT, INSERT and UPDATE
            // built from this list.
            return PersistentColumns(table).Where(c => existing.Contains(BxCoreUtility.DBColumnName(c))).ToList();
        }

        private static string CheckedQDBTableName(DataTable table)
        {
            // Refuses a table without DBTableName rather than building SQL against whatever name
            // QDBTableName would give it.
            if (!table.ExtendedProperties.ContainsKey("DBTableName"))
                throw new InvalidOperationException("table " + table.TableName + " is not stored in the database");
            return BxCoreUtility.QDBTableName(table);
        }

        /// <summary>The SELECT list that reads the stored columns of a typed table.</summary>
        public static string SelectList(DataTable table, string alias)
        {
            // Unlike Fill, this lists every persistent column, including ones the database may
            // lack. Each item is aliased back to the typed column name, so FillFromSQL can map it
            // by name.
            return String.Join(", ", PersistentColumns(table).Select(c => (alias == null ? "" : alias + ".") + BxCoreUtility.QDBColumnName(c) + " AS " + "[" + c.ColumnName + "]"));
        }

        /// <summary>
        /// Fills a typed table from its database table. where and orderBy are SQL text as the callers build it
        /// (Clause* helpers) or with parameters given as name/value pairs; returns the number of rows read.
        /// </summary>
        public int Fill(DataTable table, string where, string orderBy, params object[] parameters)
        {
            // The where and orderBy texts are inserted as given; only the values in parameters are
            // bound.
            string sql = "SELECT " + String.Join(", ", DBColumns(table).Select(c => BxCoreUtility.QDBColumnName(c) + " AS [" + c.ColumnName + "]")) + " FROM " + CheckedQDBTableName(table)
                + (String.IsNullOrEmpty(where) ? "" : " WHERE " + where)
                + (String.IsNullOrEmpty(orderBy) ? "" : " ORDER BY " + orderBy);
            return FillFromSQL(table, sql, parameters);
        }

        /// <summary>Fills a typed table from any SELECT whose result columns carry the table's column names or database names.</summary>
        public int FillFromSQL(DataTable table, string sql, params object[] parameters)
        {
            int count = 0;
            // Loading is paused for the whole read, and EndLoadData in finally restores the table
            // even when the reader throws.
            table.BeginLoadData();
            try
            {
                using (MySqlCommand cmd = CreateCommand(sql, parameters))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    // Each result column is matched first by the typed column name and then,
                    // ignoring case, by a persistent column's database name. Columns that match
                    // neither are left null and skipped, so extra SELECT columns do no harm.
                    DataColumn[] targets = new DataColumn[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string name = reader.GetName(i);
                        targets[i] = table.Columns.Contains(name) ? table.Columns[name]
                            : table.Columns.Cast<DataColumn>().FirstOrDefault(c => !BxCoreUtility.IsTransientColumn(c) && String.Equals(BxCoreUtility.DBColumnName(c), name, StringComparison.OrdinalIgnoreCase));
                    }
                    while (reader.Read())
                    {
                        DataRow row = table.NewRow();
                        for (int i = 0; i < targets.Length; i++)
                            if (targets[i] != null)
                                row[targets[i]] = FromDB(targets[i], reader.GetValue(i));
                        table.Rows.Add(row);
                        // Marks each loaded row Unchanged, so that a later SaveDataTable writes
                        // only the edits made after the read.
                        row.AcceptChanges();
                        count++;
                    }
                }
            }
            finally
            {
                table.EndLoadData();
            }
            return count;
        }

        public void InsertDataRow(DataRow row)
        {
            DataTable table = row.Table;
            List<DataColumn> columns = DBColumns(table);
            List<object> parameters = new List<object>();
            StringBuilder names = new StringBuilder(), values = new StringBuilder();
            for (int i = 0; i < columns.Count; i++)
            {
                names.Append(i == 0 ? "" : ", ").Append(BxCoreUtility.QDBColumnName(columns[i]));
                values.Append(i == 0 ? "" : ", ").Append("@p" + i);
                parameters.Add("@p" + i);
                parameters.Add(ToDB(columns[i], row[columns[i], DataRowVersion.Current]));
            }
            // a user table's Name repeats its Code where the data set has no Name of its own
            string tableName = BxCoreUtility.DBTableName(table);
            // For example, a table named "@X" with a Code of "A1" and no Name column gets Name
            // "A1". Both sides go through ToDB of the Code column.
            if (tableName.StartsWith("@") && !columns.Any(c => BxCoreUtility.DBColumnName(c) == "Name") && columns.Any(c => BxCoreUtility.DBColumnName(c) == "Code"))
            {
                names.Append(", [Name]");
                values.Append(", @pName");
                parameters.Add("@pName");
                parameters.Add(ToDB(columns.First(c => BxCoreUtility.DBColumnName(c) == "Code"), row[columns.First(c => BxCoreUtility.DBColumnName(c) == "Code")]));
            }
            ExecuteSQL("INSERT INTO " + CheckedQDBTableName(table) + " (" + names + ") VALUES (" + values + ")", parameters.ToArray());
        }

        private string KeyWhere(DataRow row, List<object> parameters, DataRowVersion version)
        {
            DataColumn[] keys = KeyColumns(row.Table);
            StringBuilder where = new StringBuilder();
            for (int i = 0; i < keys.Length; i++)
            {
                where.Append(i == 0 ? "" : " AND ").Append(BxCoreUtility.QDBColumnName(keys[i])).Append(" = @k" + i);
                parameters.Add("@k" + i);
                parameters.Add(ToDB(keys[i], row[keys[i], version]));
            }
            return where.ToString();
        }

        /// <summary>
        /// Key columns never appear in SET. A table whose stored columns are all key columns
        /// returns early and writes nothing here, not even the insert fallback.
        /// </summary>
        public void UpdateDataRow(DataRow row)
        {
            DataTable table = row.Table;
            DataColumn[] keys = KeyColumns(table);
            List<object> parameters = new List<object>();
            StringBuilder set = new StringBuilder();
            int n = 0;
            foreach (DataColumn column in DBColumns(table))
            {
                if (keys.Contains(column))
                    continue;
                set.Append(n == 0 ? "" : ", ").Append(BxCoreUtility.QDBColumnName(column)).Append(" = @p" + n);
                parameters.Add("@p" + n);
                parameters.Add(ToDB(column, row[column, DataRowVersion.Current]));
                n++;
            }
            if (n == 0)
                return;
            // The Original version is used when the row has one, so the WHERE matches the stored
            // record rather than values edited since the read.
            string where = KeyWhere(row, parameters, row.HasVersion(DataRowVersion.Original) ? DataRowVersion.Original : DataRowVersion.Current);
            // a row that is not in the database yet is written as new (callers hand new rows over as modified too)
            if (ExecuteSQL("UPDATE " + CheckedQDBTableName(table) + " SET " + set + " WHERE " + where, parameters.ToArray()) == 0)
                InsertDataRow(row);
        }

        public void DeleteDataRow(DataRow row)
        {
            List<object> parameters = new List<object>();
            // A deleted row has only its Original version, and reading Current from it would
            // throw; that is why the state is checked first.
            string where = KeyWhere(row, parameters, row.RowState == DataRowState.Deleted || row.HasVersion(DataRowVersion.Original) ? DataRowVersion.Original : DataRowVersion.Current);
            ExecuteSQL("DELETE FROM " + CheckedQDBTableName(row.Table) + " WHERE " + where, parameters.ToArray());
        }

        /// <summary>
        /// Added, Modified and Deleted rows are written in table order, and Unchanged and Detached
        /// rows are skipped. AcceptChanges runs only when every statement succeeded, so after a
        /// failure the row states are still there for another try.
        /// </summary>
        public void SaveDataTable(DataTable table)
        {
            foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
            {
                switch (row.RowState)
                {
                    case DataRowState.Added: InsertDataRow(row); break;
                    case DataRowState.Modified: UpdateDataRow(row); break;
                    case DataRowState.Deleted: DeleteDataRow(row); break;
                }
            }
            table.AcceptChanges();
        }

        #endregion

        #region values

        /// <summary>The value a column's field stores: flags as Y/N, times as HHMM, valid values as their number or code.</summary>
        public static object ToDB(DataColumn column, object value)
        {
            // Order matters: null, bool and BxTime are handled before enums. An enum value of 2 on
            // a char-type column becomes the Code of the enum field whose value is 2, or "2" when
            // no field has that value; on other columns an enum is sent as its number.
            if (value == null || value is DBNull)
                return DBNull.Value;
            if (value is bool)
                return BxCoreUtility.BoolToString((bool)value);
            if (value is BxTime)
                return ((BxTime)value).IsNull() ? (object)DBNull.Value : ((BxTime)value).SBOInternalFormatInteger;
            Type enumType = ValidValuesEnum(column);
            if (enumType != null && IsTextField(column))
                return EnumCode(enumType, Convert.ToInt32(value, CultureInfo.InvariantCulture));
            if (value is Enum)
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>The column's value for what its field stores (an empty time field: the null time, which the code asks with IsNull()).</summary>
        public static object FromDB(DataColumn column, object value)
        {
            // An empty time field becomes a new BxTime, not DBNull. For bool columns, "Y", "y",
            // "1" and "true" in any case give true, and anything else, such as "N", gives false.
            // When no enum field's code matches, a numeric code comes back as an int and anything
            // else, such as "X", as DBNull. A DateTime read into a string column is written as
            // yyyy-MM-ddTHH:mm:ss.
            if (value == null || value is DBNull)
                return column.DataType == typeof(BxTime) ? (object)new BxTime() : DBNull.Value;
            Type type = column.DataType;
            if (type == typeof(bool))
            {
                string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
                return text == "Y" || text == "y" || text == "1" || String.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            }
            if (type == typeof(BxTime))
                return new BxTime(Convert.ToInt32(value, CultureInfo.InvariantCulture));
            Type enumType = ValidValuesEnum(column);
            if (enumType != null && (IsTextField(column) || !(value is int || value is long || value is short || value is decimal)))
            {
                string code = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
                foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (FieldCode(field) == code)
                        return Convert.ChangeType(field.GetValue(null), type, CultureInfo.InvariantCulture);
                int number;
                return Int32.TryParse(code, out number) ? (object)number : DBNull.Value;
            }
            if (type == typeof(string) && value is DateTime)
                return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
            if (type.IsInstanceOfType(value))
                return value;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static bool IsTextField(DataColumn column)
        {
            object dbType = column.ExtendedProperties["DBType"];
            // Matches names ending in "char", such as char, varchar and nvarchar; other text types
            // count as numeric here.
            return dbType != null && dbType.ToString().EndsWith("char", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Keyed by the ClrType text alone and shared by every table. A failed lookup is stored as
        /// null too, so it is not tried again.
        /// </summary>
        private static readonly Dictionary<string, Type> theEnumTypes = new Dictionary<string, Type>();

        /// <summary>The valid-value enum of a column (ExtendedProperties ClrType "VV...Enum"), or null.</summary>
        internal static Type ValidValuesEnum(DataColumn column)
        {
            object clr = column.ExtendedProperties["ClrType"];
            if (clr == null || !clr.ToString().StartsWith("VV"))
                return null;
            string name = clr.ToString();
            lock (theEnumTypes)
            {
                Type result;
                if (!theEnumTypes.TryGetValue(name, out result))
                {
                    // The enum is looked up among the nested types of the table's DataSet type,
                    // or, for a table outside a data set, of the type that declares the table's
                    // class.
                    Type owner = column.Table != null && column.Table.DataSet != null ? column.Table.DataSet.GetType() : column.Table.GetType().DeclaringType;
                    result = owner == null ? null : owner.GetNestedType(name, BindingFlags.Public | BindingFlags.NonPublic);
                    theEnumTypes[name] = result;
                }
                return result;
            }
        }

        /// <summary>
        /// Takes the first attribute that has a string Code property. When there is none, the
        /// field's numeric value is the code, so a field with value 3 gives "3".
        /// </summary>
        private static string FieldCode(FieldInfo field)
        {
            foreach (Attribute attribute in Attribute.GetCustomAttributes(field))
            {
                PropertyInfo code = attribute.GetType().GetProperty("Code");
                if (code != null && code.PropertyType == typeof(string))
                    return (string)code.GetValue(attribute, null);
            }
            return Convert.ToInt32(field.GetValue(null), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A value that no enum field carries is written as its number in text.
        /// </summary>
        private static string EnumCode(Type enumType, int value)
        {
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                if (Convert.ToInt32(field.GetValue(null), CultureInfo.InvariantCulture) == value)
                    return FieldCode(field);
            return value.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region SQL files

        /// <summary>The batches of a script: split at lines holding only GO; {0}, {1}... replaced by args.</summary>
        public static List<string> ReadSQLFile(string fileName, params string[] args)
        {
            // The path is resolved against the application's base directory. Placeholders are
            // replaced as plain text before splitting, and lines holding only GO, optionally with
            // a semicolon, are the separators. For example, "a\nGO\nb" gives the batches "a\n" and
            // "\nb", and empty batches are dropped.
            string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
            if (args != null)
                for (int i = 0; i < args.Length; i++)
                    text = text.Replace("{" + i + "}", args[i]);
            return Regex.Split(text, @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase)
                .Where(b => b.Trim().Length > 0).ToList();
        }

        /// <summary>
        /// Uses the default command timeout; the first failing batch throws out of the loop,
        /// leaving earlier batches in this open transaction.
        /// </summary>
        public void ExecuteSQLFileInThisTransaction(string fileName, params string[] args)
        {
            foreach (string batch in ReadSQLFile(fileName, args))
                ExecuteSQL(batch);
        }

        /// <summary>
        /// Builds SqlError through reflection by matching an 8- or 9-parameter constructor. When
        /// neither exists, it throws with the message instead.
        /// </summary>
        private static SqlError NewSqlError(int number, string message, int line)
        {
            foreach (ConstructorInfo ctor in typeof(SqlError).GetConstructors(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] ps = ctor.GetParameters();
                if (ps.Length == 8)
                    return (SqlError)ctor.Invoke(new object[] { number, (byte)0, (byte)16, "", message, "", line, null });
                if (ps.Length == 9)
                    return (SqlError)ctor.Invoke(new object[] { number, (byte)0, (byte)16, "", message, "", line, 0u, null });
            }
            throw new InvalidOperationException(message);
        }

        /// <summary>Runs a script file in its own transaction, committed at the end; the batches that fail are returned as errors.</summary>
        public static IList<SqlError> ExecuteSQLFile(string fileName, BxDBConnectionParams dbConnectionParams, params string[] args)
        {
            // Uses a 30-second timeout per batch and keeps going past failing batches.
            return ExecuteSQLFileWithTimeout(fileName, dbConnectionParams, 30, false, args);
        }

        /// <summary>
        /// Runs a script file with a timeout in seconds for each batch. stopOnError: the first failing batch rolls
        /// the whole script back; otherwise failing batches are reported and the others are committed.
        /// </summary>
        public static IList<SqlError> ExecuteSQLFileWithTimeout(string fileName, BxDBConnectionParams dbConnectionParams, int timeout, bool stopOnError, params string[] args)
        {
            List<SqlError> errors = new List<SqlError>();
            foreach (string message in RunSQLFile(fileName, dbConnectionParams, timeout, stopOnError, args))
                errors.Add(NewSqlError(50000, message, 0));
            return errors;
        }

        /// <summary>
        /// Returns the same messages as ExecuteSQLFileWithTimeout, but as plain strings.
        /// </summary>
        public static IList<string> ExecuteSQLFileWithTimeoutHANA(string fileName, BxDBConnectionParams dbConnectionParams, int timeout, bool stopOnError, params string[] args)
        {
            return RunSQLFile(fileName, dbConnectionParams, timeout, stopOnError, args);
        }

        /// <summary>
        /// Only MySqlException is caught. Any other exception leaves through the using block, whose
        /// Dispose rolls the script back. With stopOnError the returned list holds exactly the one
        /// failing message.
        /// </summary>
        private static List<string> RunSQLFile(string fileName, BxDBConnectionParams dbConnectionParams, int timeout, bool stopOnError, string[] args)
        {
            List<string> errors = new List<string>();
            using (BxADONETTransaction tx = new BxADONETTransaction(dbConnectionParams, false))
            {
                foreach (string batch in ReadSQLFile(fileName, args))
                {
                    try
                    {
                        using (MySqlCommand cmd = tx.CreateCommand(batch))
                        {
                            cmd.CommandTimeout = timeout;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (MySqlException e)
                    {
                        errors.Add(e.Message);
                        if (stopOnError)
                        {
                            tx.Rollback();
                            return errors;
                        }
                    }
                }
                tx.Commit();
            }
            return errors;
        }

        #endregion
    }
}
