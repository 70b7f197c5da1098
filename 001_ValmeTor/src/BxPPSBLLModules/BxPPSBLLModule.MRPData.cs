// The data an MRP run collects in one go: all items, all bill of materials lines (with their
// items), the items of open sales order and production order lines, the company's defaults.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The rows of a query with @0, @1... parameters, with the fields' database names as columns.</summary>
        private DataTable Query(BxDBConnectionParams dbParams, string sql, params object[] args)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                string text = Bind(sql, args, parameters);
                return tx.Query(text, Pairs(parameters));
            }
        }

        /// <summary>Every item, for the bill of materials usage tree.</summary>
        public BxPPSDataObjectSet.ItemsObjectList _ItemsQueryForBoMNodes(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ItemsDataTable table = new BxPPSDataSet.ItemsDataTable();
            BxPPSDataObjectSet.ItemsObjectList items = new BxPPSDataObjectSet.ItemsObjectList();
            items.LoadFromDataTable(Fill(dbParams, table, null, Q(table.ItemCodeSBOColumn)));
            return items;
        }

        /// <summary>Every bill of materials line naming an item (not the client's resource lines), for the bill of materials usage tree.</summary>
        public BxPPSDataObjectSet.ProductTrees_LinesObjectList _ProductTreeLinesQueryForBoMNodes(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ProductTrees_LinesDataTable lines = new BxPPSDataSet.ProductTrees_LinesDataTable();
            BxPPSDataSet.ItemsDataTable items = new BxPPSDataSet.ItemsDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return TreeLinesWhere(tx, Q(lines.ItemCodeSBOColumn) + " IN (SELECT " + Q(items.ItemCodeSBOColumn) + " FROM " + Q(items) + ")");
        }

        /// <summary>
        /// Every bill of materials line with the name, inventory unit, MTO planning and procurement
        /// method of its item; the columns carry the fields' database names.
        /// </summary>
        public DataTable _ProductTreeQueryForBoMNodes(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ProductTrees_LinesDataTable lines = new BxPPSDataSet.ProductTrees_LinesDataTable();
            BxPPSDataSet.ItemsDataTable items = new BxPPSDataSet.ItemsDataTable();
            string select = string.Join(", ", new[] { lines.ParentItemSBOColumn, lines.LineNumberSBOColumn, lines.ItemCodeSBOColumn, lines.QuantitySBOColumn, lines.RowTypeColumn }.Select(c => "T0." + Q(c))
                .Concat(new[] { items.ItemNameSBOColumn, items.InventoryUOMSBOColumn, items.MTOPlanningColumn, items.ProcurementMethodSBOColumn }.Select(c => "T1." + Q(c))));
            return Query(dbParams, "SELECT " + select + " FROM " + Q(lines) + " T0 INNER JOIN " + Q(items) + " T1 ON T1." + Q(items.ItemCodeSBOColumn) + " = T0." + Q(lines.ItemCodeSBOColumn)
                + " ORDER BY T0." + Q(lines.ParentItemSBOColumn) + ", T0." + Q(lines.LineNumberSBOColumn));
        }

        /// <summary>The items of the open sales order lines, phantom items left out.</summary>
        public List<string> GetItemCodeListFromOpenSalesOrderLinesSkipPhantoms(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.SalesOrdersDataTable orders = new BxPPSDataSet.SalesOrdersDataTable();
            BxPPSDataSet.SalesOrders_LinesDataTable lines = new BxPPSDataSet.SalesOrders_LinesDataTable();
            BxPPSDataSet.ItemsDataTable items = new BxPPSDataSet.ItemsDataTable();
            return ItemCodes(Query(dbParams, "SELECT DISTINCT T0." + Q(lines.ItemCodeSBOColumn) + " FROM " + Q(lines) + " T0 INNER JOIN " + Q(orders) + " T2 ON T2." + Q(orders.DocEntrySBOColumn) + " = T0." + Q(lines.DocEntrySBOColumn)
                + " INNER JOIN " + Q(items) + " T1 ON T1." + Q(items.ItemCodeSBOColumn) + " = T0." + Q(lines.ItemCodeSBOColumn)
                + " WHERE T2.[DocStatus] = 'O' AND T2.[CANCELED] <> 'Y' AND COALESCE(T1." + Q(items.IsPhantomSBOColumn) + ", 'N') <> 'Y' ORDER BY 1"));
        }

        /// <summary>The items of the lines of production orders that are not closed or cancelled, phantom items left out.</summary>
        public List<string> GetItemCodeListFromProductionOrderLinesSkipPhantoms(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
            BxPPSDataSet.ProductionOrders_LinesDataTable lines = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            BxPPSDataSet.ItemsDataTable items = new BxPPSDataSet.ItemsDataTable();
            return ItemCodes(Query(dbParams, "SELECT DISTINCT T0." + Q(lines.ItemNoSBOColumn) + " FROM " + Q(lines) + " T0 INNER JOIN " + Q(orders) + " T2 ON T2." + Q(orders.AbsoluteEntrySBOColumn) + " = T0." + Q(lines.DocumentAbsoluteEntrySBOColumn)
                + " INNER JOIN " + Q(items) + " T1 ON T1." + Q(items.ItemCodeSBOColumn) + " = T0." + Q(lines.ItemNoSBOColumn)
                + " WHERE T2." + Q(orders.ProductionOrderStatusSBOColumn) + " NOT IN ('L', 'C') AND COALESCE(T1." + Q(items.IsPhantomSBOColumn) + ", 'N') <> 'Y' ORDER BY 1"));
        }

        private static List<string> ItemCodes(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Where(r => !r.IsNull(0)).Select(r => Convert.ToString(r[0])).ToList();
        }

        /// <summary>The company's default warehouse (from the DI API's administration data).</summary>
        public string CompanyGetDefaultWarehouse(BxDBConnectionParams dbParams)
        {
            return BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams).GetCompanyService().GetAdminInfo().DefaultWarehouse;
        }
    }
}
