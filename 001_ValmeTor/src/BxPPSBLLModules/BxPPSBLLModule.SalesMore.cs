// Sales orders and sales quotations with their lines, read for the planning forms.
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
        /// <summary>The sales order with the number in the series (any series when the series is not set), null when none.</summary>
        public BxPPSDataSet.SalesOrdersRow SalesOrdersGetByDocNumAndSeries(BxDBConnectionParams dbParams, int docNum, int series)
        {
            BxPPSDataSet.SalesOrdersDataTable table = new BxPPSDataSet.SalesOrdersDataTable();
            bool anySeries = series == BxCoreUtility.NULL_Int || series <= 0;
            return First<BxPPSDataSet.SalesOrdersRow>(Fill(dbParams, table,
                And(Q(table.DocNumSBOColumn) + " = @0", anySeries ? null : Q(table.SeriesSBOColumn) + " = @1"), Q(table.DocEntrySBOColumn), docNum, series));
        }

        public BxPPSDataSet.SalesOrdersDataTable SalesOrdersQueryByDocEntries(BxDBConnectionParams dbParams, IEnumerable<int> docEntries)
        {
            BxPPSDataSet.SalesOrdersDataTable table = new BxPPSDataSet.SalesOrdersDataTable();
            return Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " IN (@0)", Q(table.DocEntrySBOColumn), docEntries.Distinct().ToList());
        }

        /// <summary>The sales orders for the choose-from-list: the WHERE text as given, in the series when one is set, newest first.</summary>
        public BxPPSDataSet.SalesOrdersDataTable SalesOrdersQueryForCFL(BxDBConnectionParams dbParams, string where, int series)
        {
            BxPPSDataSet.SalesOrdersDataTable table = new BxPPSDataSet.SalesOrdersDataTable();
            bool anySeries = series == BxCoreUtility.NULL_Int || series <= 0;
            return Fill(dbParams, table, And(where, anySeries ? null : Q(table.SeriesSBOColumn) + " = @0"), Q(table.DocNumSBOColumn) + " DESC", series);
        }

        /// <summary>The sales order lines of the item that still have an open quantity.</summary>
        public BxPPSDataSet.SalesOrders_LinesDataTable SalesOrdersLinesQueryByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            BxPPSDataSet.SalesOrders_LinesDataTable table = new BxPPSDataSet.SalesOrders_LinesDataTable();
            return Fill(dbParams, table, And(Q(table.ItemCodeSBOColumn) + " = @0", Q(table.OpenQuantitySBOColumn) + " > 0"),
                Q(table.RowDeliveryDateSBOColumn) + ", " + Q(table.DocEntrySBOColumn) + ", " + Q(table.LineNumSBOColumn), itemCode);
        }

        public BxPPSDataSet.SalesOrders_LinesDataTable SalesOrdersLinesQueryForDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.SalesOrders_LinesDataTable table = new BxPPSDataSet.SalesOrders_LinesDataTable();
            return Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " = @0", Q(table.VisualOrderSBOColumn) + ", " + Q(table.LineNumSBOColumn), docEntry);
        }

        public BxPPSDataSet.SalesQuotationsRow SalesQuotationsGetByDocNum(BxDBConnectionParams dbParams, int docNum)
        {
            BxPPSDataSet.SalesQuotationsDataTable table = new BxPPSDataSet.SalesQuotationsDataTable();
            return First<BxPPSDataSet.SalesQuotationsRow>(Fill(dbParams, table, Q(table.DocNumSBOColumn) + " = @0", Q(table.DocEntrySBOColumn), docNum));
        }

        public BxPPSDataSet.SalesQuotations_LinesDataTable SalesQuotationsLinesQueryForDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.SalesQuotations_LinesDataTable table = new BxPPSDataSet.SalesQuotations_LinesDataTable();
            return Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " = @0", Q(table.LineNumSBOColumn), docEntry);
        }
        /// <summary>The customer's reference number (NumAtCard) of the sales order the line belongs to, empty when none.</summary>
        public string SalesOrderLineGetCustomerRefNo(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            return CustomerRefNo(dbParams, new BxPPSDataSet.SalesOrdersDataTable(), new BxPPSDataSet.SalesOrders_LinesDataTable(), docEntry, lineNumber);
        }

        /// <summary>The customer's reference number of the sales quotation the line belongs to, empty when none.</summary>
        public string SalesQuotationLineGetCustomerRefNo(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            return CustomerRefNo(dbParams, new BxPPSDataSet.SalesQuotationsDataTable(), new BxPPSDataSet.SalesQuotations_LinesDataTable(), docEntry, lineNumber);
        }

        private string CustomerRefNo(BxDBConnectionParams dbParams, DataTable headers, DataTable lines, int docEntry, int lineNumber)
        {
            object value = Scalar(dbParams, "SELECT h.\"NumAtCard\" FROM " + Q(headers) + " h JOIN " + Q(lines) + " l ON l.\"DocEntry\" = h.\"DocEntry\" WHERE h.\"DocEntry\" = @0 AND l.\"LineNum\" = @1",
                docEntry, lineNumber);
            return value == null ? string.Empty : value.ToString();
        }
        /// <summary>Takes the make-to-order scenario off the lines of the sales quotation.</summary>
        public void SalesQuotationsLinesRemoveScenario(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.SalesQuotations_LinesDataTable table = new BxPPSDataSet.SalesQuotations_LinesDataTable();
            InTransaction(dbParams, tx => Execute(tx, "UPDATE " + Q(table) + " SET " + Q(table.MTOScenarioColumn) + " = NULL WHERE " + Q(table.DocEntrySBOColumn) + " = @0", docEntry));
        }
    }
}
