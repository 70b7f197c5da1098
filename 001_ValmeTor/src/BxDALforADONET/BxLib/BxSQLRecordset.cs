using System;
using System.Data;
using BxDALforADONET;
using BxLibCore;

namespace BxLib
{
    /// <summary>
    /// The rows of a statement on the application's company database, walked like the DI API's recordset (EoF,
    /// MoveNext, fields by name). A statement that returns no rows (UPDATE, DELETE) just runs.
    /// </summary>
    public class BxSQLRecordset : IDisposable
    {
        private readonly BxIDIApplication myApp;
        private DataTable myRows;
        private int myPosition;

        public BxSQLRecordset(BxIDIApplication app)
        {
            myApp = app;
        }

        public BxSQLRecordset(BxIDIApplication app, string sql)
            : this(app)
        {
            DoQuery(sql);
        }

        /// <summary>On the data side of a UI application.</summary>
        public BxSQLRecordset(BxApplication app) : this(app.DIApplication) { }

        public BxSQLRecordset(BxApplication app, string sql) : this(app.DIApplication, sql) { }

        public void DoQuery(string sql)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myApp.DBConnectionParams, false))
            {
                myRows = tx.Query(sql);
                tx.Commit();
            }
            myPosition = 0;
        }

        public bool EoF { get { return myRows == null || myPosition >= myRows.Rows.Count; } }

        public void MoveNext()
        {
            if (!EoF)
                myPosition++;
        }

        /// <summary>The field of the current row; null when it is NULL or there is no current row.</summary>
        public object GetFieldValue(string fieldName)
        {
            if (EoF)
                return null;
            object value = myRows.Rows[myPosition][fieldName];
            return value is DBNull ? null : value;
        }

        public string GetFieldString(string fieldName)
        {
            object value = GetFieldValue(fieldName);
            return value == null ? "" : Convert.ToString(value);
        }

        public int GetFieldInt(string fieldName)
        {
            object value = GetFieldValue(fieldName);
            return value == null || GetFieldString(fieldName).Trim().Length == 0 ? 0 : Convert.ToInt32(value);
        }

        public double GetFieldDouble(string fieldName)
        {
            object value = GetFieldValue(fieldName);
            return value == null ? 0.0 : Convert.ToDouble(value);
        }

        /// <summary>Y/N flags (and 1/0) as bool.</summary>
        public bool GetFieldBool(string fieldName)
        {
            string text = GetFieldString(fieldName).Trim();
            return text == "Y" || text == "1" || String.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
        }

        public DateTime GetFieldDate(string fieldName)
        {
            object value = GetFieldValue(fieldName);
            return value == null ? BxCoreUtility.NULL_Date : Convert.ToDateTime(value);
        }

        /// <summary>A time field (HHMM) as BxTime; an empty BxTime when NULL.</summary>
        public BxTime GetFieldTime(string fieldName)
        {
            object value = GetFieldValue(fieldName);
            return value == null ? new BxTime() : new BxTime(Convert.ToInt32(value));
        }

        public void Close()
        {
            if (myRows != null)
                myRows.Dispose();
            myRows = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
