// Stand-in for the SAP Business One UI API (SAPbouiCOM): a form's data sources (user data
// sources, DB data sources on the company database, data tables).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SAPbouiCOM.Host
{
    public class DataSourcesHost : HostObject, DataSources
    {
        public readonly UserDataSourcesHost Users = new UserDataSourcesHost();
        public readonly DBDataSourcesHost DBs;
        public readonly DataTablesHost Tables;
        public DataSourcesHost(FormHost form) { DBs = new DBDataSourcesHost(form); Tables = new DataTablesHost(form); }
        public UserDataSources UserDataSources { get { return Users; } }
        public DBDataSources DBDataSources { get { return DBs; } }
        public DataTables DataTables { get { return Tables; } }
    }

    public class UserDataSourcesHost : HostObject, UserDataSources
    {
        public readonly List<UserDataSourceHost> List = new List<UserDataSourceHost>();
        public int Count { get { lock (List) return List.Count; } }
        public UserDataSource Item(object Index) { return Lookup.Find(List, Index, u => u.UID, "UserDataSource"); }
        public UserDataSource Add(string UID, BoDataType DataType, int Length = 10)
        {
            lock (List)
            {
                if (List.Any(u => u.UID == UID)) throw Err.Make("UserDataSource - Already exists [" + UID + "]");
                var u = new UserDataSourceHost(UID, DataType, Length);
                List.Add(u);
                return u;
            }
        }
        public IEnumerator GetEnumerator() { lock (List) return new SnapshotEnumerator(List.ToArray()); }
    }

    public class UserDataSourceHost : HostObject, UserDataSource
    {
        private string myValue = "";
        public UserDataSourceHost(string uid, BoDataType type, int length) { UID = uid; DataType = type; Length = length; }
        public string UID { get; private set; }
        public BoDataType DataType { get; private set; }
        public int Length { get; private set; }
        public string Value { get { return myValue; } }
        /// <summary>Text values are cut to the source's length, as the client does.</summary>
        public string ValueEx
        {
            get { return myValue; }
            set
            {
                string v = value ?? "";
                if ((DataType == BoDataType.dt_SHORT_TEXT) && Length > 0 && v.Length > Length) v = v.Substring(0, Length);
                myValue = v;
            }
        }
    }

    public class DBDataSourcesHost : HostObject, DBDataSources
    {
        private readonly FormHost myForm;
        public readonly List<DBDataSourceHost> List = new List<DBDataSourceHost>();
        public DBDataSourcesHost(FormHost form) { myForm = form; }
        public int Count { get { lock (List) return List.Count; } }
        public DBDataSource Item(object Index) { return Lookup.Find(List, Index, d => d.TableName, "DBDataSource"); }
        public DBDataSource Add(string TableName)
        {
            lock (List)
            {
                DBDataSourceHost d = List.FirstOrDefault(x => x.TableName == TableName);
                if (d != null) return d;
                d = new DBDataSourceHost(myForm.App, TableName);
                List.Add(d);
                return d;
            }
        }
        public IEnumerator GetEnumerator() { lock (List) return new SnapshotEnumerator(List.ToArray()); }
    }

    /// <summary>Records of one company-database table, read by Query, held as text as the UI API shows them.</summary>
    public class DBDataSourceHost : HostObject, DBDataSource
    {
        private readonly ApplicationHost myApp;
        private readonly List<Dictionary<string, string>> myRecords = new List<Dictionary<string, string>>();
        private List<string> myFields;

        public DBDataSourceHost(ApplicationHost app, string table) { myApp = app; TableName = table; }

        public string TableName { get; private set; }
        public int Size { get { return myRecords.Count; } }
        public int Offset { get; set; }

        /// <summary>
        /// Without a company database the field list stays unknown. In this stub that means any
        /// field name is accepted and every numeric field index throws, whereas a real DB data
        /// source always knows its table's fields.
        /// </summary>
        private string Field(object index)
        {
            if (myFields == null) LoadFields();
            if (index is int i)
            {
                if (myFields == null || i < 0 || i >= myFields.Count) throw Err.Make("DBDataSource - Invalid field index [" + i + "]");
                return myFields[i];
            }
            string name = Convert.ToString(index);
            if (myFields != null && !myFields.Contains(name, StringComparer.OrdinalIgnoreCase)) throw Err.Make("DBDataSource - Invalid field [" + name + "]");
            return myFields?.First(f => string.Equals(f, name, StringComparison.OrdinalIgnoreCase)) ?? name;
        }

        private void LoadFields()
        {
            if (myApp.QueryRunner == null) return;
            System.Data.DataTable t = myApp.QueryRunner("SELECT * FROM [" + TableName + "] WHERE 1 = 0", null);
            myFields = t.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName).ToList();
        }

        private Dictionary<string, string> Record(int n)
        {
            if (n < 0 || n >= myRecords.Count) throw Err.Make("DBDataSource - Invalid record [" + n + "]");
            return myRecords[n];
        }

        public string GetValue(object Index, int RecordNumber)
        {
            string v;
            return Record(RecordNumber).TryGetValue(Field(Index), out v) ? v : "";
        }
        public void SetValue(object Index, int RecordNumber, string NewVal) { Record(RecordNumber)[Field(Index)] = NewVal ?? ""; }

        public void InsertRecord(int RecordNumber)
        {
            int at = RecordNumber < 0 || RecordNumber > myRecords.Count ? myRecords.Count : RecordNumber;
            myRecords.Insert(at, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
        }
        public void RemoveRecord(int RecordNumber) { Record(RecordNumber); myRecords.RemoveAt(RecordNumber); }
        public void Clear() { myRecords.Clear(); Offset = 0; }

        /// <summary>Reads the table's records matching the conditions (values go as parameters).</summary>
        public void Query(Conditions Conditions = null)
        {
            if (myApp.QueryRunner == null) throw Err.Make("DBDataSource - No company database");
            var parameters = new Dictionary<string, object>();
            string where = Conditions == null ? "" : ConditionsHost.CopyOf(Conditions).ToSql(parameters);
            System.Data.DataTable t = myApp.QueryRunner("SELECT * FROM [" + TableName + "]" + (where == "" ? "" : " WHERE " + where), parameters);
            myFields = t.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName).ToList();
            myRecords.Clear();
            foreach (System.Data.DataRow r in t.Rows)
            {
                var rec = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (System.Data.DataColumn c in t.Columns) rec[c.ColumnName] = Text(r[c]);
                myRecords.Add(rec);
            }
            Offset = 0;
        }

        /// <summary>Dates as yyyyMMdd, numbers with a dot, as DB data sources give them.</summary>
        internal static string Text(object v)
        {
            if (v == null || v == DBNull.Value) return "";
            if (v is DateTime d) return d.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }
}
