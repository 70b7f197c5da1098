using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace BxLibCore
{
    /// <summary>
    /// SQL text built from the data set's metadata: each table and column carries its database
    /// name in ExtendedProperties["DBTableName"] / ["DBColumnName"] (with "DBSize"), and tables or
    /// columns without one are transient (screen-only). Values are written as literals of the
    /// database's T-SQL dialect.
    /// </summary>
    public static partial class BxCoreUtility
    {
        /// <summary>The company database is SAP HANA (quoting with "..." instead of [...]); never here.</summary>
        public static bool DBTYPE_HANA = false;

        private static string Quote(string name)
        {
            return DBTYPE_HANA ? "\"" + name + "\"" : "[" + name + "]";
        }

        private static string Property(PropertyCollection properties, string key)
        {
            return properties.ContainsKey(key) && properties[key] != null ? properties[key].ToString() : null;
        }

        /// <summary>The table's database name ("@BXP..." for the add-on's tables, "OWOR" and the like for SAP's).</summary>
        public static string DBTableName(this DataTable table)
        {
            return Property(table.ExtendedProperties, "DBTableName") ?? table.TableName;
        }

        public static string QDBTableName(this DataTable table)
        {
            return Quote(DBTableName(table));
        }

        /// <summary>The table name as the client's data sources know it.</summary>
        public static string TableName(DataTable table)
        {
            return DBTableName(table);
        }

        /// <summary>The column's database field name ("U_..." for user-defined fields).</summary>
        public static string DBColumnName(this DataColumn column)
        {
            return Property(column.ExtendedProperties, "DBColumnName") ?? column.ColumnName;
        }

        public static string QDBColumnName(this DataColumn column)
        {
            return Quote(DBColumnName(column));
        }

        /// <summary>The field name without its "U_" prefix, as a user table's data source alias.</summary>
        public static string ColumnNameWithoutU_Prefix(DataColumn column)
        {
            string name = DBColumnName(column);
            return name.StartsWith("U_", StringComparison.Ordinal) ? name.Substring(2) : name;
        }

        /// <summary>The name that identifies the column in forms and grids (item, data source and grid column ids).</summary>
        public static string GetNormalizedColumnName(this DataColumn column)
        {
            return column.ColumnName;
        }

        public static bool IsTransientColumn(DataColumn column)
        {
            return Property(column.ExtendedProperties, "DBColumnName") == null;
        }

        /// <summary>A field added by the add-on to a table ("U_" field).</summary>
        public static bool IsUserDefinedField(DataColumn column)
        {
            return !IsTransientColumn(column) && DBColumnName(column).StartsWith("U_", StringComparison.Ordinal);
        }

        /// <summary>A standard field of the client's own tables (stored, not user-defined).</summary>
        public static bool IsSBOColumn(DataColumn column)
        {
            return !IsTransientColumn(column) && !IsUserDefinedField(column);
        }

        public static bool IsBoolColumn(DataColumn column)
        {
            return column.DataType == typeof(bool);
        }

        /// <summary>Field size in characters: the database size, else the column's MaxLength, else a size fitting its type.</summary>
        public static int GetDataColumnMaxLength(this DataColumn column)
        {
            int size;
            if (int.TryParse(Property(column.ExtendedProperties, "DBSize"), NumberStyles.Integer, CultureInfo.InvariantCulture, out size) && size > 0)
                return size;
            if (column.MaxLength > 0) return column.MaxLength;
            Type type = column.DataType;
            if (type == typeof(bool)) return 1;
            if (type == typeof(int) || type == typeof(long) || type == typeof(short)) return 11;
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float)) return 19;
            if (type == typeof(DateTime)) return 10;
            if (type == typeof(BxTime)) return 5;
            return 254;
        }

        public static int GetDataColumnEditSize(DataColumn column)
        {
            return GetDataColumnMaxLength(column);
        }

        #region literals

        public static string StringToSQLString(string value)
        {
            return value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";
        }

        public static string IntToSQLString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string DateToSQLString(DateTime value)
        {
            return "'" + value.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'";
        }

        public static string ToSQLString(this string value) { return StringToSQLString(value); }
        public static string ToSQLString(this bool value) { return "'" + BoolToString(value) + "'"; }
        public static string ToSQLString(int value) { return IntToSQLString(value); }
        public static string ToSQLString(DateTime value) { return DateToSQLString(value); }
        public static string ToSQLString(decimal value) { return value.ToString(CultureInfo.InvariantCulture); }

        /// <summary>
        /// A value as an SQL literal: text quoted, flags 'Y'/'N', dates 'yyyyMMdd', times as HHMM,
        /// valid-value enums as the code they store (their VVCode attribute, else their number),
        /// null as NULL.
        /// </summary>
        public static string ToSQLString(object value)
        {
            if (value == null || value is DBNull) return "NULL";
            if (value is string) return StringToSQLString((string)value);
            if (value is bool) return ToSQLString((bool)value);
            if (value is DateTime) return DateToSQLString((DateTime)value);
            if (value is BxTime) return ((BxTime)value).IsNull() ? "NULL" : IntToSQLString(((BxTime)value).SBOInternalFormatInteger);
            if (value is Enum) return EnumToSQLString((Enum)value);
            if (value is char) return StringToSQLString(value.ToString());
            if (value is IFormattable) return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return StringToSQLString(value.ToString());
        }

        private static string EnumToSQLString(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            if (field != null)
                foreach (Attribute attribute in Attribute.GetCustomAttributes(field))
                {
                    PropertyInfo code = attribute.GetType().GetProperty("Code");
                    if (code != null && code.PropertyType == typeof(string))
                        return StringToSQLString((string)code.GetValue(attribute, null));
                }
            return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region clauses

        private static string Compare(DataColumn column, string op, object value)
        {
            // a field compared with a field of another table (a join): both named with their tables
            if (value is DataColumn)
                return QDBTableName(column.Table) + "." + QDBColumnName(column) + " " + op + " " + QDBTableName(((DataColumn)value).Table) + "." + QDBColumnName((DataColumn)value);
            return QDBColumnName(column) + " " + op + " " + ToSQLString(value);
        }

        /// <summary>"[field] = value"; a null value gives "[field] IS NULL".</summary>
        public static string ClauseEQ(this DataColumn column, object value)
        {
            if (value == null || value is DBNull) return QDBColumnName(column) + " IS NULL";
            return Compare(column, "=", value);
        }

        /// <summary>"[field] <> value"; a null value gives "[field] IS NOT NULL".</summary>
        public static string ClauseNE(this DataColumn column, object value)
        {
            if (value == null || value is DBNull) return ClauseIsNotNull(column);
            return Compare(column, "<>", value);
        }

        public static string ClauseLT(this DataColumn column, object value) { return Compare(column, "<", value); }
        public static string ClauseLE(this DataColumn column, object value) { return Compare(column, "<=", value); }
        public static string ClauseGT(this DataColumn column, object value) { return Compare(column, ">", value); }
        public static string ClauseGE(this DataColumn column, object value) { return Compare(column, ">=", value); }

        /// <summary>"[field] LIKE pattern" with the pattern as given (% and _ wildcards).</summary>
        public static string ClauseLIKE(this DataColumn column, string pattern)
        {
            return QDBColumnName(column) + " LIKE " + StringToSQLString(pattern);
        }

        public static string ClauseIsNotNull(this DataColumn column)
        {
            return QDBColumnName(column) + " IS NOT NULL";
        }

        /// <summary>"[field] = value" for the SET list of an UPDATE (null gives "= NULL").</summary>
        public static string ClauseEQForUpdate(this DataColumn column, object value)
        {
            return QDBColumnName(column) + " = " + ToSQLString(value);
        }

        /// <summary>
        /// From-to range, each end left open when empty: "[f] >= from AND [f] <= to",
        /// "[f] >= from", "[f] <= to", or "1=1" with both empty.
        /// </summary>
        public static string ClauseRange(this DataColumn column, object from, object to)
        {
            bool hasFrom = !IsEmpty(from), hasTo = !IsEmpty(to);
            if (hasFrom && hasTo) return "(" + ClauseGE(column, from) + " AND " + ClauseLE(column, to) + ")";
            if (hasFrom) return ClauseGE(column, from);
            if (hasTo) return ClauseLE(column, to);
            return "1=1";
        }

        public static string ClauseIN<T>(this DataColumn column, IEnumerable<T> values)
        {
            return ClauseIN(QDBColumnName(column), values);
        }

        public static string ClauseIN<T>(this DataColumn column, params T[] values)
        {
            return ClauseIN(QDBColumnName(column), (IEnumerable<T>)values);
        }

        public static string ClauseIN<T>(string quotedColumnName, params T[] values)
        {
            return ClauseIN(quotedColumnName, (IEnumerable<T>)values);
        }

        /// <summary>"field IN (v1, v2, ...)" with duplicates dropped; no values gives "1=0" (matches nothing).</summary>
        public static string ClauseIN<T>(string quotedColumnName, IEnumerable<T> values)
        {
            List<string> literals = new List<string>();
            if (values != null)
                foreach (T value in values)
                {
                    // A list passed as the single argument of the params form is taken as the values.
                    IEnumerable inner = value as IEnumerable;
                    foreach (object item in inner != null && !(value is string) ? inner : new object[] { value })
                    {
                        string literal = ToSQLString(item);
                        if (!literals.Contains(literal)) literals.Add(literal);
                    }
                }
            if (literals.Count == 0) return "1=0";
            return quotedColumnName + " IN (" + string.Join(", ", literals.ToArray()) + ")";
        }

        /// <summary>
        /// The filter of a find: for each (column, value) pair with a value, "[field] LIKE 'value%'"
        /// ("*" in the value also matches anything), joined with AND; empty when no value is given.
        /// </summary>
        public static string QueryFilterForFindWithLike(params object[] columnsAndValues)
        {
            List<string> clauses = new List<string>();
            for (int i = 0; i + 1 < columnsAndValues.Length; i += 2)
            {
                DataColumn column = (DataColumn)columnsAndValues[i];
                string value = ToString(columnsAndValues[i + 1]);
                if (IsEmpty(value)) continue;
                string pattern = value.Replace("*", "%");
                if (!pattern.EndsWith("%", StringComparison.Ordinal)) pattern += "%";
                clauses.Add(ClauseLIKE(column, pattern));
            }
            return string.Join(" AND ", clauses.ToArray());
        }

        #endregion
    }
}
