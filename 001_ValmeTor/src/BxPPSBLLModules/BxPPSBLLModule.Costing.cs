// Costing (MaCC): cost and price schemas read, written and removed by code, and the local currency.
using System;
using BxDALInterfaces;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The company's local currency (OADM.MainCurncy).</summary>
        public string MaCCGetLocalCurrency(BxDBConnectionParams dbParams)
        {
            return Convert.ToString(Scalar(dbParams, "SELECT \"MainCurncy\" FROM \"OADM\""));
        }

        /// <summary>The cost schema with the code, or null.</summary>
        public BxPPSDataObjectSet.MaCCCostSchemaObjectRow MaCCCostSchemaGetByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.MaCCCostSchemaRow row = RowWhere<BxPPSDataSet.MaCCCostSchemaRow>(dbParams, new BxPPSDataSet.MaCCCostSchemaDataTable(), "Code", code);
            if (row == null)
                return null;
            BxPPSDataObjectSet.MaCCCostSchemaObjectRow schema = new BxPPSDataObjectSet.MaCCCostSchemaObjectRow();
            schema.LoadFromDataRowWithAllProperties(row);
            return schema;
        }

        /// <summary>All cost schemas by code.</summary>
        public BxPPSDataObjectSet.MaCCCostSchemaObjectList MaCCCostSchemaQueryAll(BxDBConnectionParams dbParams)
        {
            BxPPSDataObjectSet.MaCCCostSchemaObjectList list = new BxPPSDataObjectSet.MaCCCostSchemaObjectList();
            list.LoadFromDataTableWithAllProperties(RowsWhere(dbParams, new BxPPSDataSet.MaCCCostSchemaDataTable(), null, null));
            return list;
        }

        /// <summary>Writes the added, changed and deleted cost schemas of the list.</summary>
        public void MaCCCostSchemaUpdate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.MaCCCostSchemaObjectList schemas)
        {
            BxPPSDataSet.MaCCCostSchemaDataTable table = new BxPPSDataSet.MaCCCostSchemaDataTable();
            schemas.SaveToDataTableWithAllProperties(table);
            InTransaction(dbParams, tx => Save(tx, table));
        }

        /// <summary>Removes the cost schema with the code.</summary>
        public void MaCCCostSchemaDelete(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.MaCCCostSchemaDataTable table = new BxPPSDataSet.MaCCCostSchemaDataTable();
            InTransaction(dbParams, tx => Execute(tx, "DELETE FROM " + Q(table) + " WHERE " + Q(table.CodeColumn) + " = @0", code));
        }

        /// <summary>The price schema with the code, or null.</summary>
        public BxPPSDataObjectSet.MaCCPriceSchemaObjectRow MaCCPriceSchemaGetByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.MaCCPriceSchemaRow row = RowWhere<BxPPSDataSet.MaCCPriceSchemaRow>(dbParams, new BxPPSDataSet.MaCCPriceSchemaDataTable(), "Code", code);
            if (row == null)
                return null;
            BxPPSDataObjectSet.MaCCPriceSchemaObjectRow schema = new BxPPSDataObjectSet.MaCCPriceSchemaObjectRow();
            schema.LoadFromDataRowWithAllProperties(row);
            return schema;
        }

        /// <summary>All price schemas by code.</summary>
        public BxPPSDataObjectSet.MaCCPriceSchemaObjectList MaCCPriceSchemaQueryAll(BxDBConnectionParams dbParams)
        {
            BxPPSDataObjectSet.MaCCPriceSchemaObjectList list = new BxPPSDataObjectSet.MaCCPriceSchemaObjectList();
            list.LoadFromDataTableWithAllProperties(RowsWhere(dbParams, new BxPPSDataSet.MaCCPriceSchemaDataTable(), null, null));
            return list;
        }

        /// <summary>Removes the price schema with the code.</summary>
        public void MaCCPriceSchemaDelete(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.MaCCPriceSchemaDataTable table = new BxPPSDataSet.MaCCPriceSchemaDataTable();
            InTransaction(dbParams, tx => Execute(tx, "DELETE FROM " + Q(table) + " WHERE " + Q(table.CodeColumn) + " = @0", code));
        }

        /// <summary>Writes the added, changed and deleted price schemas of the list.</summary>
        public void MaCCPriceSchemaUpdate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.MaCCPriceSchemaObjectList schemas)
        {
            BxPPSDataSet.MaCCPriceSchemaDataTable table = new BxPPSDataSet.MaCCPriceSchemaDataTable();
            schemas.SaveToDataTableWithAllProperties(table);
            InTransaction(dbParams, tx => Save(tx, table));
        }

        /// <summary>The cost schemas whose code and name match those filled in the row ("*" and "%" as wildcards), by code.</summary>
        public BxPPSDataSet.MaCCCostSchemaDataTable MaCCCostSchemaSearch(BxDBConnectionParams dbParams, BxPPSDataSet.MaCCCostSchemaRow pattern)
        {
            return SchemaSearch(dbParams, new BxPPSDataSet.MaCCCostSchemaDataTable(), pattern);
        }

        /// <summary>The price schemas whose code and name match those filled in the row ("*" and "%" as wildcards), by code.</summary>
        public BxPPSDataSet.MaCCPriceSchemaDataTable MaCCPriceSchemaSearch(BxDBConnectionParams dbParams, BxPPSDataSet.MaCCPriceSchemaRow pattern)
        {
            return SchemaSearch(dbParams, new BxPPSDataSet.MaCCPriceSchemaDataTable(), pattern);
        }

        private T SchemaSearch<T>(BxDBConnectionParams dbParams, T table, System.Data.DataRow pattern) where T : System.Data.DataTable
        {
            string code = pattern.IsNull("Code") ? "" : ((string)pattern["Code"]).Trim();
            string name = pattern.IsNull("Name") ? "" : ((string)pattern["Name"]).Trim();
            return Fill(dbParams, table, And(code.Length == 0 ? null : Q(table.Columns["Code"]) + " LIKE @0", name.Length == 0 ? null : Q(table.Columns["Name"]) + " LIKE @1"),
                Q(table.Columns["Code"]), code.Replace('*', '%'), name.Replace('*', '%'));
        }

        /// <summary>
        /// The cost schema set on the item ("" when none); <paramref name="reason"/> tells why there is
        /// none, and is empty when there is one.
        /// </summary>
        public string MaCCCostSchemaGetDefaultForItem(BxDBConnectionParams dbParams, string itemCode, out string reason)
        {
            reason = "";
            return ItemSchema(dbParams, itemCode, "cost", true, ref reason);
        }

        /// <summary>The price schema set on the item ("" when none); <paramref name="reason"/> as for the cost schema.</summary>
        public string MaCCPriceSchemaGetDefaultForItem(BxDBConnectionParams dbParams, string itemCode, ref string reason)
        {
            reason = "";
            return ItemSchema(dbParams, itemCode, "price", false, ref reason);
        }

        private string ItemSchema(BxDBConnectionParams dbParams, string itemCode, string kind, bool cost, ref string reason)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            BxPPSDataSet.ItemsRow item = First<BxPPSDataSet.ItemsRow>(Fill(dbParams, table, Q(table.ItemCodeSBOColumn) + " = @0", null, itemCode));
            System.Data.DataColumn column = cost ? table.CostSchemaColumn : table.PriceSchemaColumn;
            string schema = item == null || item.IsNull(column) ? "" : ((string)item[column]).Trim();
            if (item == null)
                reason = "Item " + itemCode + " not found";
            else if (schema.Length == 0)
                reason = "Item " + itemCode + " has no " + kind + " schema";
            return schema;
        }
    }
}
