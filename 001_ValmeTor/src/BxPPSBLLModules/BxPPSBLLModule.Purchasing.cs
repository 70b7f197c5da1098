// Purchase orders, quotations and requests, and the add-on's purchase order line extensions
// (the outsourced operation each purchase order line stands for) with their materials.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        #region purchase orders

        public BxPPSDataSet.PurchaseOrdersDataTable PurchaseOrdersQuery(BxDBConnectionParams dbParams, string where, string orderBy)
        {
            BxPPSDataSet.PurchaseOrdersDataTable table = new BxPPSDataSet.PurchaseOrdersDataTable();
            return Fill(dbParams, table, where, string.IsNullOrEmpty(orderBy) ? Q(table.DocEntrySBOColumn) : orderBy);
        }

        /// <summary>The purchase orders with the doc entries; cancelled ones only with <paramref name="includeCancelled"/>.</summary>
        public BxPPSDataSet.PurchaseOrdersDataTable PurchaseOrdersQueryByDocEntries(BxDBConnectionParams dbParams, IEnumerable<int> docEntries, bool includeCancelled)
        {
            BxPPSDataSet.PurchaseOrdersDataTable table = new BxPPSDataSet.PurchaseOrdersDataTable();
            return Fill(dbParams, table, And(Q(table.DocEntrySBOColumn) + " IN (@0)", includeCancelled ? null : NotCancelled(table)),
                Q(table.DocEntrySBOColumn), docEntries.Distinct().ToList());
        }

        private static string NotCancelled(BxPPSDataSet.PurchaseOrdersDataTable table)
        {
            return "COALESCE(" + Q(table.CancelledSBOColumn) + ", 'N') <> 'Y'";
        }

        /// <summary>The purchase orders for the choose-from-list (the WHERE text as given), newest first.</summary>
        public BxPPSDataSet.PurchaseOrdersDataTable PurchaseOrdersQueryForCFL(BxDBConnectionParams dbParams, string where)
        {
            BxPPSDataSet.PurchaseOrdersDataTable table = new BxPPSDataSet.PurchaseOrdersDataTable();
            return Fill(dbParams, table, where, Q(table.DocNumSBOColumn) + " DESC");
        }

        /// <summary>The purchase order the add-on created with the id, null when none.</summary>
        public BxPPSDataSet.PurchaseOrdersRow PurchaseOrderGetByBxId(BxDBConnectionParams dbParams, string bxID)
        {
            BxPPSDataSet.PurchaseOrdersDataTable table = new BxPPSDataSet.PurchaseOrdersDataTable();
            return First<BxPPSDataSet.PurchaseOrdersRow>(Fill(dbParams, table, Q(table.BxIDColumn) + " = @0", Q(table.DocEntrySBOColumn), bxID));
        }

        /// <summary>The purchase order with the number in the series (any series when the series is not set), null when none.</summary>
        public BxPPSDataSet.PurchaseOrdersRow PurchaseOrderGetByDocNumAndSeries(BxDBConnectionParams dbParams, int docNum, int series)
        {
            BxPPSDataSet.PurchaseOrdersDataTable table = new BxPPSDataSet.PurchaseOrdersDataTable();
            bool anySeries = series == BxCoreUtility.NULL_Int || series <= 0;
            return First<BxPPSDataSet.PurchaseOrdersRow>(Fill(dbParams, table,
                And(Q(table.DocNumSBOColumn) + " = @0", anySeries ? null : Q(table.SeriesSBOColumn) + " = @1"), Q(table.DocEntrySBOColumn), docNum, series));
        }

        /// <summary>The open purchase order lines of the item, earliest delivery first.</summary>
        public BxPPSDataSet.PurchaseOrders_LinesDataTable PurchaseOrderLinesQueryByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            BxPPSDataSet.PurchaseOrders_LinesDataTable table = new BxPPSDataSet.PurchaseOrders_LinesDataTable();
            return Fill(dbParams, table, And(Q(table.ItemCodeSBOColumn) + " = @0", Q(table.OpenQuantitySBOColumn) + " > 0"),
                Q(table.RowDeliveryDateSBOColumn) + ", " + Q(table.DocEntrySBOColumn) + ", " + Q(table.LineNumSBOColumn), itemCode);
        }

        /// <summary>The first line of the purchase order for the item (the operation item of an outsourced operation), null when none.</summary>
        public BxPPSDataSet.PurchaseOrders_LinesRow PurchaseOrderLineGetByDocEntryAndItemCode(BxDBConnectionParams dbParams, int docEntry, string itemCode)
        {
            BxPPSDataSet.PurchaseOrders_LinesDataTable table = new BxPPSDataSet.PurchaseOrders_LinesDataTable();
            return First<BxPPSDataSet.PurchaseOrders_LinesRow>(Fill(dbParams, table,
                And(Q(table.DocEntrySBOColumn) + " = @0", Q(table.ItemCodeSBOColumn) + " = @1"), Q(table.LineNumSBOColumn), docEntry, itemCode));
        }

        public BxPPSDataSet.PurchaseQuotationsRow PurchaseQuotationGetByDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.PurchaseQuotationsDataTable table = new BxPPSDataSet.PurchaseQuotationsDataTable();
            return First<BxPPSDataSet.PurchaseQuotationsRow>(Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " = @0", null, docEntry));
        }

        public BxPPSDataSet.PurchaseRequestsRow PurchaseRequestGetByDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.PurchaseRequestsDataTable table = new BxPPSDataSet.PurchaseRequestsDataTable();
            return First<BxPPSDataSet.PurchaseRequestsRow>(Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " = @0", null, docEntry));
        }

        #endregion

        #region purchase order line extensions

        private static string ExtensionOrder(BxPPSDataSet.PurchaseOrderLineExtensionDataTable table)
        {
            return Q(table.PurchaseOrderDocEntryColumn) + ", " + Q(table.CodeColumn);
        }

        public BxPPSDataSet.PurchaseOrderLineExtensionDataTable PurchaseOrderLineExtensionsGetByProductionOrderDocEntry(BxDBConnectionParams dbParams, int prodOrderDocEntry)
        {
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable table = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
            return Fill(dbParams, table, Q(table.ProductionOrderDocEntryColumn) + " = @0", ExtensionOrder(table), prodOrderDocEntry);
        }

        public BxPPSDataSet.PurchaseOrderLineExtensionDataTable PurchaseOrderLineExtensionsGetByProductionOrderDocEntries(BxDBConnectionParams dbParams, IEnumerable<int> prodOrderDocEntries)
        {
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable table = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
            return Fill(dbParams, table, Q(table.ProductionOrderDocEntryColumn) + " IN (@0)", ExtensionOrder(table), prodOrderDocEntries.Distinct().ToList());
        }

        /// <summary>The purchase order line extensions of the production order operation.</summary>
        public BxPPSDataSet.PurchaseOrderLineExtensionDataTable PurchaseOrderLineExtensionsQueryByOperationBxId(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable table = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
            return Fill(dbParams, table, Q(table.ProductionOrderOperationLineIDColumn) + " = @0", ExtensionOrder(table), operationCode);
        }

        public BxPPSDataSet.PurchaseOrderLineExtensionDataTable PurchaseOrderLineExtensionsQueryByOperationBxIdAndSupplierCode(BxDBConnectionParams dbParams, string operationCode, string supplierCode)
        {
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable table = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
            return Fill(dbParams, table, And(Q(table.ProductionOrderOperationLineIDColumn) + " = @0", Q(table.SupplierColumn) + " = @1"), ExtensionOrder(table), operationCode, supplierCode);
        }

        /// <summary>Stores the added, changed and deleted material rows.</summary>
        public void PurchaseOrderLineMaterialsUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.PurchaseOrderLineMaterialsDataTable materials)
        {
            // the quantity to transfer that the details form changes is what of the planned quantity is not yet transferred
            foreach (BxPPSDataSet.PurchaseOrderLineMaterialsRow row in materials)
                row["QuantityPlanned"] = Dec(row, "QuantityTransfered") + Dec(row, "QuantityToTransferTrans");
            InTransaction(dbParams, tx => Save(tx, materials));
        }

        #endregion
        /// <summary>The purchase order line materials of the production order's operations (also those whose order line is gone).</summary>
        public BxPPSDataSet.PurchaseOrderLineMaterialsDataTable PurchaseOrderLineMaterialsGetByProdOrderDocEntry(int prodOrderDocEntry)
        {
            BxPPSDataSet.PurchaseOrderLineMaterialsDataTable table = new BxPPSDataSet.PurchaseOrderLineMaterialsDataTable();
            BxPPSDataSet.ProductionOrderOperationDataTable operations = new BxPPSDataSet.ProductionOrderOperationDataTable();
            return Fill(DBConnectionParams, table, Q(table.ProductionOrderOperationIDColumn) + " IN (SELECT " + Q(operations.CodeColumn) + " FROM " + Q(operations)
                + " WHERE " + Q(operations.ProductionOrderDocEntryColumn) + " = @0)", Q(table.CodeColumn), prodOrderDocEntry);
        }

        /// <summary>Deletes the stored material rows of the table and adds the new rows (made for the same table), all or nothing.</summary>
        public void PurchaseOrderLineMaterialsDeleteAndUpdate(BxPPSDataSet.PurchaseOrderLineMaterialsDataTable rowsToDelete, List<BxPPSDataSet.PurchaseOrderLineMaterialsRow> newRows)
        {
            BxPPSDataSet.PurchaseOrderLineMaterialsDataTable added = new BxPPSDataSet.PurchaseOrderLineMaterialsDataTable();
            foreach (BxPPSDataSet.PurchaseOrderLineMaterialsRow row in newRows ?? new List<BxPPSDataSet.PurchaseOrderLineMaterialsRow>())
                added.Rows.Add(row.ItemArray);
            List<string> codes = rowsToDelete == null ? new List<string>() : rowsToDelete.Cast<DataRow>()
                .Select(r => r[rowsToDelete.CodeColumn, r.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current])
                .Where(c => !(c is DBNull)).Select(c => (string)c).ToList();
            InTransaction(DBConnectionParams, tx =>
            {
                if (codes.Count > 0)
                    Execute(tx, "DELETE FROM " + Q(added) + " WHERE " + Q(added.CodeColumn) + " IN (@0)", codes);
                Save(tx, added);
            });
        }
    }
}
