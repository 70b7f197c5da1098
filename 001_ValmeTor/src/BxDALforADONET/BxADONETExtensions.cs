using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;

namespace BxDALforADONET
{
    /// <summary>Typed reads for the modules: a typed table by a WHERE text, a row by its key.</summary>
    public static class BxADONETExtensions
    {
        /// <summary>A new typed table filled from the database; where/orderBy are SQL text (null for none), values as parameters.</summary>
        public static TTable QueryTable<TTable>(this BxIADONETTransaction tx, string where, string orderBy, params object[] parameters)
            where TTable : DataTable, new()
        {
            TTable result = new TTable();
            tx.Fill(result, where, orderBy, parameters);
            return result;
        }

        /// <summary>The row with the given key values (in the order of the table's key columns), or null when there is none.</summary>
        public static TRow GetByKey<TTable, TRow>(this BxIADONETTransaction tx, params object[] keyValues)
            where TTable : DataTable, new()
            where TRow : DataRow
        {
            TTable table = new TTable();
            DataColumn[] keys = BxADONETTransaction.KeyColumns(table);
            if (keys.Length != keyValues.Length)
                throw new ArgumentException("the key of " + table.TableName + " has " + keys.Length + " columns", "keyValues");
            List<object> parameters = new List<object>();
            List<string> where = new List<string>();
            for (int i = 0; i < keys.Length; i++)
            {
                where.Add(BxCoreUtility.QDBColumnName(keys[i]) + " = @key" + i);
                parameters.Add("@key" + i);
                parameters.Add(BxADONETTransaction.ToDB(keys[i], keyValues[i]));
            }
            tx.Fill(table, String.Join(" AND ", where), null, parameters.ToArray());
            return table.Rows.Count == 0 ? null : (TRow)table.Rows[0];
        }
    }
}
