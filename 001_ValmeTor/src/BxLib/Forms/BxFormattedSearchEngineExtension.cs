using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;

namespace BxLib
{
    /// <summary>
    /// Runs the company's formatted searches on a form of the add-on: a field with a formatted search
    /// (CSHS: form type, item, column, user query OUQR, "refresh when" field FieldID, automatic
    /// refresh Refresh = 'Y') gets the first value of its query's result when the field it depends
    /// on has been changed. In the query
    /// $[$item.col.0] stands for the value of an item of the form; it is passed as a parameter.
    /// </summary>
    public class BxFormattedSearchEngineExtension
    {
        private class Search
        {
            public string ItemUID;
            public string ColumnUID;
            public string TriggerUID;
            public string Query;
        }

        private static readonly Regex FieldReference = new Regex(@"\$\[\$([^\.\]]+)\.([^\.\]]+)\.[^\]]*\]");
        private readonly BxFormUI myForm;
        private readonly List<Search> mySearches = new List<Search>();

        public BxFormattedSearchEngineExtension(BxFormUI form)
        {
            myForm = form;
        }

        /// <summary>Reads the form type's automatic formatted searches and starts listening to the form's events.</summary>
        public void Initialize()
        {
            mySearches.Clear();
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(myForm.App.DBConnectionParams, true))
            {
                if (tx.ExecuteScalar("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = 'CSHS'") is long n && n == 0)
                    return;
                DataTable found = tx.Query("SELECT S.\"ItemID\", S.\"ColID\", S.\"FieldID\", Q.\"QString\" FROM \"CSHS\" S JOIN \"OUQR\" Q ON Q.\"IntrnalKey\" = S.\"QueryId\""
                    + " WHERE S.\"FormID\" = @f AND S.\"Refresh\" = 'Y'", "@f", myForm.TypeID);
                foreach (DataRow r in found.Rows)
                    mySearches.Add(new Search
                    {
                        ItemUID = Convert.ToString(r["ItemID"], CultureInfo.InvariantCulture),
                        ColumnUID = r.IsNull("ColID") ? "" : Convert.ToString(r["ColID"], CultureInfo.InvariantCulture),
                        TriggerUID = r.IsNull("FieldID") ? null : Convert.ToString(r["FieldID"], CultureInfo.InvariantCulture),
                        Query = Convert.ToString(r["QString"], CultureInfo.InvariantCulture),
                    });
                tx.Commit();
            }
            myForm.ItemEventHandled -= OnItemEvent;
            myForm.ItemEventHandled += OnItemEvent;
        }

        private void OnItemEvent(BxItemEvent eventData)
        {
            if (eventData.BeforeAction || eventData.EventType != BoEventTypes.et_VALIDATE || !eventData.ItemChanged)
                return;
            foreach (Search s in mySearches)
                if (s.TriggerUID == eventData.ItemUID && myForm.FindItem(s.ItemUID) != null)
                    Run(s);
        }

        private void Run(Search s)
        {
            List<object> parameters = new List<object>();
            string sql = FieldReference.Replace(s.Query, m =>
            {
                string name = "@fs" + parameters.Count / 2;
                parameters.Add(name);
                parameters.Add(myForm.FindItem(m.Groups[1].Value) == null ? "" : myForm.GetFieldValue(m.Groups[1].Value));
                return name;
            });
            object value;
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(myForm.App.DBConnectionParams, true))
            {
                value = tx.ExecuteScalar(sql, parameters.ToArray());
                tx.Commit();
            }
            myForm.SetFieldValue(s.ItemUID, value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
