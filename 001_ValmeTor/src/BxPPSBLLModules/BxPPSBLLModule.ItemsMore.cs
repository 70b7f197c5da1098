// Items (OITM) and their warehouse stock (OITW): single field values, field descriptions and stock lists.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using BxDALInterfaces;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The item with the code inside the transaction; null, or an error when <paramref name="throwIfNotFound"/>.</summary>
        public BxPPSDataSet.ItemsRow ItemsGetByKey(BxIADONETTransaction tx, string itemCode, bool throwIfNotFound)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            BxPPSDataSet.ItemsRow row = First<BxPPSDataSet.ItemsRow>(Fill(tx, table, Q(table.ItemCodeSBOColumn) + " = @0", null, itemCode));
            if (row == null && throwIfNotFound)
                throw new KeyNotFoundException("Item not found: " + itemCode);
            return row;
        }

        /// <summary>The value of the item's field (an OITM field name, "U_..." for a user field) as text; "" when none.</summary>
        public string ItemsFieldValueGetByColumnNameAndItemCode(BxDBConnectionParams dbParams, string columnName, string itemCode)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            return Convert.ToString(Scalar(dbParams, "SELECT \"" + FieldName(columnName) + "\" FROM " + Q(table) + " WHERE " + Q(table.ItemCodeSBOColumn) + " = @0", itemCode));
        }

        /// <summary>The description of the item user field (with or without "U_"), or "" when it is not one.</summary>
        public string ItemsGetColumnDescription(BxDBConnectionParams dbParams, string columnName)
        {
            string alias = columnName.StartsWith("U_", StringComparison.Ordinal) ? columnName.Substring(2) : columnName;
            return Convert.ToString(Scalar(dbParams, "SELECT \"Descr\" FROM \"CUFD\" WHERE \"TableID\" = 'OITM' AND \"AliasID\" = @0", alias));
        }

        /// <summary>The item's quantities in stock by warehouse code.</summary>
        public Dictionary<string, decimal> ItemWarehouseInfoGetInStockQuantitiesByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            BxPPSDataSet.ItemWarehouseInfoDataTable table = new BxPPSDataSet.ItemWarehouseInfoDataTable();
            Dictionary<string, decimal> result = new Dictionary<string, decimal>();
            foreach (DataRow row in Query(dbParams, "SELECT " + Q(table.WarehouseCodeSBOColumn) + ", \"OnHand\" FROM " + Q(table) + " WHERE " + Q(table.ItemCodeSBOColumn) + " = @0", itemCode).Rows)
                result[Convert.ToString(row[0])] = Convert.ToDecimal(row[1]);
            return result;
        }

        /// <summary>Those of the items that have stock in the warehouse.</summary>
        public List<string> ItemWarehouseInfosGetWithStockByWarehouseCodeAndItemCodes(BxDBConnectionParams dbParams, string warehouseCode, List<string> itemCodes)
        {
            BxPPSDataSet.ItemWarehouseInfoDataTable table = new BxPPSDataSet.ItemWarehouseInfoDataTable();
            return Query(dbParams, "SELECT " + Q(table.ItemCodeSBOColumn) + " FROM " + Q(table) + " WHERE " + Q(table.WarehouseCodeSBOColumn) + " = @0 AND " + Q(table.ItemCodeSBOColumn) + " IN (@1) AND \"OnHand\" > 0 ORDER BY 1", warehouseCode, itemCodes)
                .Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
        }

        /// <summary>A field name given by the configuration, checked to be a plain name before it goes into SQL.</summary>
        private static string FieldName(string name)
        {
            if (!Regex.IsMatch(name ?? "", "^[A-Za-z_][A-Za-z0-9_]*$"))
                throw new ArgumentException("Not a field name: " + name, "name");
            return name;
        }
    }
}
