// User-defined fields (U_ columns) of production orders, read by name for the grids' filters.
using System;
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
        /// <summary>
        /// The values of the user-defined fields of the production orders: by doc entry, then by
        /// field name (only plain field names are read; an order that is not there is left out).
        /// </summary>
        public Dictionary<int, Dictionary<string, object>> ProdOrderGetUDFValues(BxDBConnectionParams dbParams, IEnumerable<int> docEntries, IEnumerable<string> fieldNames)
        {
            Dictionary<int, Dictionary<string, object>> values = new Dictionary<int, Dictionary<string, object>>();
            List<string> fields = (fieldNames ?? new string[0]).Where(f => f != null && Regex.IsMatch(f, "^[A-Za-z_][A-Za-z0-9_]*$")).Distinct().ToList();
            List<int> keys = (docEntries ?? new int[0]).Distinct().ToList();
            if (keys.Count == 0)
                return values;
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            string sql = "SELECT " + Q(table.AbsoluteEntrySBOColumn) + string.Concat(fields.Select(f => ", \"" + f + "\"")) + " FROM " + Q(table)
                + " WHERE " + Q(table.AbsoluteEntrySBOColumn) + " IN (@0)";
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                foreach (DataRow row in tx.Query(Bind(sql, new object[] { keys }, parameters), Pairs(parameters)).Rows)
                {
                    Dictionary<string, object> byField = new Dictionary<string, object>();
                    for (int i = 0; i < fields.Count; i++)
                        byField[fields[i]] = row[i + 1] is DBNull ? null : row[i + 1];
                    values[Convert.ToInt32(row[0])] = byField;
                }
                tx.Commit();
            }
            return values;
        }
    }
}
