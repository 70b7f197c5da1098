// Price lists and time units of the company, also as valid values for the grids.
using System;
using System.Data;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>
        /// Looks the price list up by the PriceListNameSBO column and hands the filled table to
        /// First for the single row.
        /// </summary>
        public BxPPSDataSet.PriceListRow PriceListGetByName(BxDBConnectionParams dbParams, string name)
        {
            BxPPSDataSet.PriceListDataTable table = new BxPPSDataSet.PriceListDataTable();
            return First<BxPPSDataSet.PriceListRow>(Fill(dbParams, table, Q(table.PriceListNameSBOColumn) + " = @0", null, name));
        }

        /// <summary>The price list with the number (ListNum), null when none.</summary>
        public BxPPSDataSet.PriceListRow PriceListGetByNumber(BxDBConnectionParams dbParams, int number)
        {
            BxPPSDataSet.PriceListDataTable table = new BxPPSDataSet.PriceListDataTable();
            // The list number column is written here as the quoted literal "ListNum" instead of
            // being built with Q from the table's column.
            return First<BxPPSDataSet.PriceListRow>(Fill(dbParams, table, "\"ListNum\" = @0", null, number));
        }

        /// <summary>The price lists by number with their names.</summary>
        public BxValidValues PriceListsQueryAsValidValues(BxDBConnectionParams dbParams, bool withEmptyValue)
        {
            BxPPSDataSet.PriceListDataTable table = new BxPPSDataSet.PriceListDataTable();
            BxValidValues values = new BxValidValues();
            // The empty pair is added first, so a grid shows a blank choice ahead of all price
            // lists.
            if (withEmptyValue)
                values.Add("", "");
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                // Both values go through Convert.ToString, so list number 2 becomes the key "2";
                // rows arrive sorted by ListNum and are added in that order.
                foreach (DataRow row in tx.Query("SELECT \"ListNum\", " + Q(table.PriceListNameSBOColumn) + " FROM " + Q(table) + " ORDER BY \"ListNum\"").Rows)
                    values.Add(Convert.ToString(row[0]), Convert.ToString(row[1]));
                tx.Commit();
            }
            return values;
        }

        /// <summary>The time units by code with their names.</summary>
        public BxValidValues TimeUnitsQueryAsValidValues(BxDBConnectionParams dbParams, bool withEmptyValue)
        {
            BxPPSDataSet.TimeUnitsDataTable table = new BxPPSDataSet.TimeUnitsDataTable();
            BxValidValues values = new BxValidValues();
            if (withEmptyValue)
                values.Add("", "");
            // The WHERE text is null, so every time unit is read; Code is passed as Fill's
            // ordering argument.
            foreach (BxPPSDataSet.TimeUnitsRow unit in Fill(dbParams, table, null, Q(table.CodeColumn)))
                values.Add(unit.Code, unit.IsNull(table.NameColumn) ? unit.Code : unit.Name);
            return values;
        }
    }
}
