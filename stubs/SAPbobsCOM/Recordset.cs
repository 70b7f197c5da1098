// Stand-in for the SAP Business One DI API (SAPbobsCOM): Recordset, Fields and Field.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using SAPbobsCOM.StandIn;

namespace SAPbobsCOM
{
    /// <summary>One row's values by column name, with the columns' metadata.</summary>
    [Serializable]
    internal class RowData
    {
        public readonly List<string> Names = new List<string>();
        public readonly Dictionary<string, Type> Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, int> Sizes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public static RowData FromSchema(DataTable schema)
        {
            var r = new RowData();
            foreach (DataRow c in schema.Rows)
            {
                string n = (string)c["ColumnName"];
                r.Names.Add(n);
                r.Types[n] = (Type)c["DataType"];
                r.Sizes[n] = Convert.ToInt32(c["ColumnSize"]);
                r.Values[n] = null;
            }
            return r;
        }

        public RowData Fresh()
        {
            var r = new RowData();
            r.Names.AddRange(Names);
            foreach (var kv in Types) r.Types[kv.Key] = kv.Value;
            foreach (var kv in Sizes) r.Sizes[kv.Key] = kv.Value;
            foreach (string n in Names) r.Values[n] = null;
            return r;
        }

        public void Load(DataRow row)
        {
            foreach (string n in Names) Values[n] = row.Table.Columns.Contains(n) ? Norm(row[n]) : null;
        }

        /// <summary>Values as the DI API gives them: text, int, double, date.</summary>
        public static object Norm(object v)
        {
            if (v == null || v == DBNull.Value) return null;
            if (v is decimal d) return (double)d;
            if (v is float f) return (double)f;
            if (v is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            if (v is short s) return (int)s;
            return v;
        }

        public bool Has(string n) { return Types.ContainsKey(n); }
        public object Get(string n) { object v; return Values.TryGetValue(n, out v) ? v : null; }
        public string Str(string n) { object v = Get(n); return v == null ? "" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture); }
        public double Num(string n) { object v = Get(n); return v == null || v as string == "" ? 0 : Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture); }
        public DateTime Date(string n) { object v = Get(n); return v == null ? new DateTime(1899, 12, 30) : Convert.ToDateTime(v); }
        public void Set(string n, object v)
        {
            if (!Has(n)) throw new COMException("Invalid field name [" + n + "]", -1);
            // a date field holds no time of day; a time field (an integer column) holds only the time of day, HHMM
            Values[n] = v is DateTime d ? (Types[n] == typeof(int) ? (object)(d.Hour * 100 + d.Minute) : d.Date) : v;
        }
    }

    public class Recordset : DIObject
    {
        private readonly Company myCompany;
        private readonly List<RowData> myRows = new List<RowData>();
        private RowData myColumns = new RowData();
        private int myPos;

        internal Recordset(Company company) { myCompany = company; }

        /// <summary>Runs the statement; a query's rows are read in full, the first becomes current.</summary>
        public void DoQuery(string QueryStr)
        {
            myRows.Clear();
            myPos = 0;
            myColumns = new RowData();
            DataTable t;
            try { t = myCompany.Query(QueryStr); }
            catch (Exception e)
            {
                myCompany.Fail(-1, e.Message);
                // Whatever server the query ran on, the message always starts with the same SQL
                // Server client prefix, while the DI API passes on the text of the database driver
                // actually in use.
                throw new COMException("1). [Microsoft][SQL Server Native Client]" + e.Message, -1);
            }
            foreach (DataColumn c in t.Columns)
            {
                myColumns.Names.Add(c.ColumnName);
                myColumns.Types[c.ColumnName] = c.DataType;
                // DataColumn.MaxLength is -1 for a column whose table carries no length, so Size
                // then reports -1 and Type reads such a text column as db_Alpha even if it holds
                // long text, where the DI API reports the column's real size.
                myColumns.Sizes[c.ColumnName] = c.MaxLength;
            }
            foreach (DataRow r in t.Rows)
            {
                RowData d = myColumns.Fresh();
                d.Load(r);
                myRows.Add(d);
            }
        }

        public int RecordCount { get { return myRows.Count; } }
        public bool EoF { get { return myPos >= myRows.Count; } }
        public bool BoF { get { return myPos < 0 || myRows.Count == 0; } }
        public void MoveFirst() { myPos = 0; }
        public void MoveNext() { if (myPos < myRows.Count) myPos++; }
        public void MovePrevious() { if (myPos >= 0) myPos--; }
        public void MoveLast() { myPos = myRows.Count - 1; }
        public Fields Fields { get { return new Fields(() => myPos >= 0 && myPos < myRows.Count ? myRows[myPos] : myColumns, myColumns.Names, false); } }
    }

    public class Fields : DIObject
    {
        private readonly Func<RowData> myRow;
        private readonly List<string> myNames;
        private readonly bool myWritable;
        internal Fields(Func<RowData> row, List<string> names, bool writable) { myRow = row; myNames = names; myWritable = writable; }
        public int Count { get { return myNames.Count; } }
        /// <summary>By name (case-insensitive) or 0-based index.</summary>
        public Field Item(object Index)
        {
            string name;
            if (Index is int i)
            {
                if (i < 0 || i >= myNames.Count) throw new COMException("Invalid index [" + i + "]", -1);
                name = myNames[i];
            }
            else
            {
                name = myNames.FirstOrDefault(n => string.Equals(n, Convert.ToString(Index), StringComparison.OrdinalIgnoreCase));
                if (name == null) throw new COMException("Item - Invalid field name [" + Index + "]", -1);
            }
            return new Field(myRow, name, myWritable);
        }
    }

    public class Field : DIObject
    {
        private readonly Func<RowData> myRow;
        private readonly bool myWritable;
        internal Field(Func<RowData> row, string name, bool writable) { myRow = row; Name = name; myWritable = writable; }
        public string Name { get; private set; }
        public string Description { get { return Name; } }
        public object Value
        {
            get
            {
                RowData r = myRow();
                object v = r.Get(Name);
                if (v != null) return v;
                Type t;
                r.Types.TryGetValue(Name, out t);
                if (t == typeof(string)) return "";
                if (t == typeof(DateTime)) return new DateTime(1899, 12, 30);
                return 0;
            }
            set
            {
                if (!myWritable) throw new COMException("Field is read only [" + Name + "]", -1);
                myRow().Set(Name, value);
            }
        }
        public BoFieldTypes Type
        {
            get
            {
                RowData r = myRow();
                Type t;
                r.Types.TryGetValue(Name, out t);
                if (t == typeof(int) || t == typeof(long) || t == typeof(short)) return BoFieldTypes.db_Numeric;
                if (t == typeof(decimal) || t == typeof(double) || t == typeof(float)) return BoFieldTypes.db_Float;
                if (t == typeof(DateTime)) return BoFieldTypes.db_Date;
                int size;
                return r.Sizes.TryGetValue(Name, out size) && size > 254 ? BoFieldTypes.db_Memo : BoFieldTypes.db_Alpha;
            }
        }
        public BoFldSubTypes SubType { get { return BoFldSubTypes.st_None; } }
        public int Size { get { int s; return myRow().Sizes.TryGetValue(Name, out s) ? s : 0; } }
    }

    /// <summary>The user-defined fields (U_ columns) of a business object's row.</summary>
    public class UserFields : DIObject
    {
        private readonly Func<RowData> myRow;
        internal UserFields(Func<RowData> row) { myRow = row; }
        public Fields Fields { get { RowData r = myRow(); return new Fields(myRow, r.Names.Where(n => n.StartsWith("U_", StringComparison.OrdinalIgnoreCase)).ToList(), true); } }
    }
}
