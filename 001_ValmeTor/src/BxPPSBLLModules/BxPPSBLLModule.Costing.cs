// Costing (MaCC): cost and price schemas read, written and removed by code, and the local currency.
using System;
using System.Data;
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
            BxPPSDataSet.MaCCCostSchemaLineDataTable lines = new BxPPSDataSet.MaCCCostSchemaLineDataTable();
            row.Lines = Fill(dbParams, lines, Q(lines.CostSchemaColumn) + " = @0", Q(lines.LineNoColumn), code);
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

        /// <summary>Writes the added, changed and deleted cost schemas of the list, each with its lines (which replace the stored ones).</summary>
        public void MaCCCostSchemaUpdate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.MaCCCostSchemaObjectList schemas)
        {
            BxPPSDataSet.MaCCCostSchemaDataTable table = new BxPPSDataSet.MaCCCostSchemaDataTable();
            schemas.SaveToDataTableWithAllProperties(table);
            BxPPSDataSet.MaCCCostSchemaLineDataTable lines = new BxPPSDataSet.MaCCCostSchemaLineDataTable();
            InTransaction(dbParams, tx =>
            {
                foreach (BxPPSDataObjectSet.MaCCCostSchemaObjectRow schema in schemas)
                    ReplaceLines(tx, lines, lines.CostSchemaColumn, schema.Code, schema.RowState == DataRowState.Deleted ? null : schema.Lines);
                Save(tx, table, lines);
            });
        }

        /// <summary>Removes the stored lines of the schema and adds <paramref name="newLines"/> (none when null) as its lines.</summary>
        private static void ReplaceLines(BxIADONETTransaction tx, DataTable lines, DataColumn parentColumn, string schemaCode, System.Collections.IEnumerable newLines)
        {
            Execute(tx, "DELETE FROM " + Q(lines) + " WHERE " + Q(parentColumn) + " = @0", schemaCode);
            if (newLines == null)
                return;
            foreach (DataRow line in newLines)
            {
                if (line.RowState == DataRowState.Deleted)
                    continue;
                DataRow copy = lines.NewRow();
                foreach (DataColumn column in lines.Columns)
                    copy[column] = line[column.ColumnName];
                copy[parentColumn] = schemaCode;
                copy["Code"] = copy["Name"] = TEMP_CODE;
                lines.Rows.Add(copy);
            }
        }

        /// <summary>Removes the cost schema with the code.</summary>
        public void MaCCCostSchemaDelete(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.MaCCCostSchemaDataTable table = new BxPPSDataSet.MaCCCostSchemaDataTable();
            BxPPSDataSet.MaCCCostSchemaLineDataTable lines = new BxPPSDataSet.MaCCCostSchemaLineDataTable();
            InTransaction(dbParams, tx =>
            {
                ReplaceLines(tx, lines, lines.CostSchemaColumn, code, null);
                Execute(tx, "DELETE FROM " + Q(table) + " WHERE " + Q(table.CodeColumn) + " = @0", code);
            });
        }

        /// <summary>The price schema with the code, or null.</summary>
        public BxPPSDataObjectSet.MaCCPriceSchemaObjectRow MaCCPriceSchemaGetByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.MaCCPriceSchemaRow row = RowWhere<BxPPSDataSet.MaCCPriceSchemaRow>(dbParams, new BxPPSDataSet.MaCCPriceSchemaDataTable(), "Code", code);
            if (row == null)
                return null;
            BxPPSDataSet.MaCCPriceSchemaLineDataTable lines = new BxPPSDataSet.MaCCPriceSchemaLineDataTable();
            row.Lines = Fill(dbParams, lines, Q(lines.PriceSchemaColumn) + " = @0", Q(lines.LineNoColumn), code);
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
            BxPPSDataSet.MaCCPriceSchemaLineDataTable lines = new BxPPSDataSet.MaCCPriceSchemaLineDataTable();
            InTransaction(dbParams, tx =>
            {
                ReplaceLines(tx, lines, lines.PriceSchemaColumn, code, null);
                Execute(tx, "DELETE FROM " + Q(table) + " WHERE " + Q(table.CodeColumn) + " = @0", code);
            });
        }

        /// <summary>Writes the added, changed and deleted price schemas of the list.</summary>
        public void MaCCPriceSchemaUpdate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.MaCCPriceSchemaObjectList schemas)
        {
            BxPPSDataSet.MaCCPriceSchemaDataTable table = new BxPPSDataSet.MaCCPriceSchemaDataTable();
            schemas.SaveToDataTableWithAllProperties(table);
            BxPPSDataSet.MaCCPriceSchemaLineDataTable lines = new BxPPSDataSet.MaCCPriceSchemaLineDataTable();
            InTransaction(dbParams, tx =>
            {
                foreach (BxPPSDataObjectSet.MaCCPriceSchemaObjectRow schema in schemas)
                    ReplaceLines(tx, lines, lines.PriceSchemaColumn, schema.Code, schema.RowState == DataRowState.Deleted ? null : schema.Lines);
                Save(tx, table, lines);
            });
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
