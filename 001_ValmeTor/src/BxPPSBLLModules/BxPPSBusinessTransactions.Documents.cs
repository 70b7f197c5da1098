// The business transactions' reads of the client's documents: a document by its entry or number,
// a line by its number, and the line number of a matrix row (rows show the lines in their
// visual order, the first row is 1).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace ValmeTor.BusinessServiceFramework
{
    using BxPPSBLLModules;

    public partial class BxPPSBusinessTransactions
    {
        /// <summary>
        /// Reads documents, document lines and related reference data, each query running through
        /// Module(dbParams). Header and line lookups either hand off to a module method or build a
        /// fresh typed table and a WHERE text with the column quoted by Q and @-numbered
        /// parameters, then take the first filled row through DocumentRow. DocumentRow returns null
        /// on no match and only the first row when several match. Matrix rows and line numbers are
        /// converted by two shared helpers that differ only in the lines table they are given. The
        /// reference queries read top order line references by scenario or top order, drop grouped
        /// rows on request, and collect the recommendations and scenarios those references point
        /// to.
        /// </summary>
        private static R DocumentRow<R>(BxDBConnectionParams dbParams, DataTable table, string where, params object[] args) where R : DataRow
        {
            Module(dbParams).FillWhere(dbParams, table, where, null, args);
            return table.Rows.Count == 0 ? null : (R)table.Rows[0];
        }

        /// <summary>The line number of the document line shown in the matrix row; -1 when there is none.</summary>
        private static int LineNumberFromGridRow(BxDBConnectionParams dbParams, string linesTable, int docEntry, int gridRow)
        {
            // Matrix rows count from 1 while VisOrder counts from 0, so one is subtracted before
            // the lookup: matrix row 3 asks for VisOrder 2. The table name is placed into the SQL
            // text, while the entry and position go in as parameters @0 and @1. A row past the
            // last line, or row 0, finds nothing and yields -1.
            object value = Module(dbParams).ScalarValue(dbParams, "SELECT [LineNum] FROM [" + linesTable + "] WHERE [DocEntry] = @0 AND [VisOrder] = @1", docEntry, gridRow - 1);
            return value == null ? -1 : Convert.ToInt32(value);
        }

        /// <summary>The matrix row that shows the document line; -1 when there is none.</summary>
        private static int GridRowFromLineNumber(BxDBConnectionParams dbParams, string linesTable, int docEntry, int lineNumber)
        {
            object value = Module(dbParams).ScalarValue(dbParams, "SELECT [VisOrder] FROM [" + linesTable + "] WHERE [DocEntry] = @0 AND [LineNum] = @1", docEntry, lineNumber);
            // This is the reverse of LineNumberFromGridRow: the stored VisOrder gets one added, so
            // VisOrder 0 becomes matrix row 1. A line number not in the document gives -1, never
            // 0, which lets callers tell a missing line from a real row.
            return value == null ? -1 : Convert.ToInt32(value) + 1;
        }

        public BxPPSDataSet.BusinessPartnersRow BusinessPartners_GetByCardCode(BxDBConnectionParams dbParams, string cardCode)
        {
            return Module(dbParams).BusinessPartnerGet(dbParams, cardCode);
        }

        public BxPPSDataSet.ItemsRow Items_GetByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            return Module(dbParams).ItemsGetByItemCode(dbParams, itemCode);
        }

        public string Projects_NameGetByCode(BxDBConnectionParams dbParams, string projectCode)
        {
            object value = Module(dbParams).ScalarValue(dbParams, "SELECT [PrjName] FROM [OPRJ] WHERE [PrjCode] = @0", projectCode);
            // A project code with no match gives an empty string instead of null, so callers can
            // show the result directly.
            return value == null ? "" : value.ToString();
        }

        public BxPPSDataSet.ProductionOrdersRow ProductionOrder_GetByDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            // This looks the order up by its absolute entry, whereas the next method uses the
            // document number. Both return null when nothing matches.
            return DocumentRow<BxPPSDataSet.ProductionOrdersRow>(dbParams, table, Q(table.AbsoluteEntrySBOColumn) + " = @0", docEntry);
        }

        public BxPPSDataSet.ProductionOrdersRow ProductionOrder_GetByDocNumber(BxDBConnectionParams dbParams, int docNumber)
        {
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            return DocumentRow<BxPPSDataSet.ProductionOrdersRow>(dbParams, table, Q(table.DocumentNumberSBOColumn) + " = @0", docNumber);
        }

        public BxPPSDataSet.ProductionOrders_LinesRow ProductionOrderLines_GetByDocEntryAndLineNumber(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            // The line lookup goes through the module, unlike the purchase line lookups below,
            // which use DocumentRow.
            return Module(dbParams).ProdOrderLineGetByDocEntryAndDocLine(dbParams, docEntry, lineNumber);
        }

        /// <summary>
        /// Both conversions for production order lines read the same lines table. A round trip from
        /// row to line and back returns the starting row as long as the line exists.
        /// </summary>
        public int ProductionOrderLines_GetLineNumberFromGridRowNumber(BxDBConnectionParams dbParams, int docEntry, int gridRow)
        {
            return LineNumberFromGridRow(dbParams, "WOR1", docEntry, gridRow);
        }

        public int ProductionOrderLines_GetGridRowNumberFromLineNumber(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            return GridRowFromLineNumber(dbParams, "WOR1", docEntry, lineNumber);
        }

        public BxPPSDataSet.SalesOrdersRow SalesOrder_GetByDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            // The lookup by entry goes through the module, while the lookup by number below builds
            // the filter itself.
            return Module(dbParams).SalesOrdersGetByDocEntry(dbParams, docEntry);
        }

        public BxPPSDataSet.SalesOrdersRow SalesOrder_GetByDocNumber(BxDBConnectionParams dbParams, int docNumber)
        {
            BxPPSDataSet.SalesOrdersDataTable table = new BxPPSDataSet.SalesOrdersDataTable();
            return DocumentRow<BxPPSDataSet.SalesOrdersRow>(dbParams, table, Q(table.DocNumSBOColumn) + " = @0", docNumber);
        }

        public int SalesOrderLines_GetLineNumberFromGridRowNumber(BxDBConnectionParams dbParams, int docEntry, int gridRow)
        {
            return LineNumberFromGridRow(dbParams, "RDR1", docEntry, gridRow);
        }

        public int SalesOrderLines_GetGridRowNumberFromLineNumber(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            return GridRowFromLineNumber(dbParams, "RDR1", docEntry, lineNumber);
        }

        public BxPPSDataSet.PurchaseOrdersRow PurchaseOrder_GetByDocNumber(BxDBConnectionParams dbParams, int docNumber)
        {
            BxPPSDataSet.PurchaseOrdersDataTable table = new BxPPSDataSet.PurchaseOrdersDataTable();
            return DocumentRow<BxPPSDataSet.PurchaseOrdersRow>(dbParams, table, Q(table.DocNumSBOColumn) + " = @0", docNumber);
        }

        public BxPPSDataSet.PurchaseOrders_LinesRow PurchaseOrderLines_GetByDocEntryAndLineNumber(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            BxPPSDataSet.PurchaseOrders_LinesDataTable table = new BxPPSDataSet.PurchaseOrders_LinesDataTable();
            // The filter pairs entry and line number, which together pick out a single line. The
            // column names come from the typed table through Q.
            return DocumentRow<BxPPSDataSet.PurchaseOrders_LinesRow>(dbParams, table, Q(table.DocEntrySBOColumn) + " = @0 AND " + Q(table.LineNumSBOColumn) + " = @1", docEntry, lineNumber);
        }

        public int PurchaseOrderLines_GetLineNumberFromGridRowNumber(BxDBConnectionParams dbParams, int docEntry, int gridRow)
        {
            return LineNumberFromGridRow(dbParams, "POR1", docEntry, gridRow);
        }

        public int PurchaseOrderLines_GetGridRowNumberFromLineNumber(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            return GridRowFromLineNumber(dbParams, "POR1", docEntry, lineNumber);
        }

        public BxPPSDataSet.PurchaseQuotationsRow PurchaseQuotation_GetByDocNumber(BxDBConnectionParams dbParams, int docNumber)
        {
            BxPPSDataSet.PurchaseQuotationsDataTable table = new BxPPSDataSet.PurchaseQuotationsDataTable();
            return DocumentRow<BxPPSDataSet.PurchaseQuotationsRow>(dbParams, table, Q(table.DocNumSBOColumn) + " = @0", docNumber);
        }

        public BxPPSDataSet.PurchaseQuotations_LinesRow PurchaseQuotationLines_GetByDocEntryAndLineNumber(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            // The column names are written out in the WHERE text here instead of coming from the
            // typed table through Q.
            return DocumentRow<BxPPSDataSet.PurchaseQuotations_LinesRow>(dbParams, new BxPPSDataSet.PurchaseQuotations_LinesDataTable(), "[DocEntry] = @0 AND [LineNum] = @1", docEntry, lineNumber);
        }

        public int PurchaseQuotationLines_GetLineNumberFromGridRowNumber(BxDBConnectionParams dbParams, int docEntry, int gridRow)
        {
            return LineNumberFromGridRow(dbParams, "PQT1", docEntry, gridRow);
        }

        public int PurchaseQuotationLines_GetGridRowNumberFromLineNumber(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            return GridRowFromLineNumber(dbParams, "PQT1", docEntry, lineNumber);
        }

        public BxPPSDataSet.PurchaseRequestsRow PurchaseRequest_GetByDocNumber(BxDBConnectionParams dbParams, int docNumber)
        {
            BxPPSDataSet.PurchaseRequestsDataTable table = new BxPPSDataSet.PurchaseRequestsDataTable();
            return DocumentRow<BxPPSDataSet.PurchaseRequestsRow>(dbParams, table, Q(table.DocNumSBOColumn) + " = @0", docNumber);
        }

        public BxPPSDataSet.PurchaseRequests_LinesRow PurchaseRequestLines_GetByDocEntryAndLineNumber(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            return DocumentRow<BxPPSDataSet.PurchaseRequests_LinesRow>(dbParams, new BxPPSDataSet.PurchaseRequests_LinesDataTable(), "[DocEntry] = @0 AND [LineNum] = @1", docEntry, lineNumber);
        }

        public int PurchaseRequestLines_GetLineNumberFromGridRowNumber(BxDBConnectionParams dbParams, int docEntry, int gridRow)
        {
            return LineNumberFromGridRow(dbParams, "PRQ1", docEntry, gridRow);
        }

        public int PurchaseRequestLines_GetGridRowNumberFromLineNumber(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            return GridRowFromLineNumber(dbParams, "PRQ1", docEntry, lineNumber);
        }

        /// <summary>The sales quotation lines planned in the MTO scenario.</summary>
        public BxPPSDataSet.SalesQuotations_LinesDataTable SalesQuotationLines_QueryByScenarioCode(BxDBConnectionParams dbParams, string scenarioCode)
        {
            BxPPSDataSet.SalesQuotations_LinesDataTable table = new BxPPSDataSet.SalesQuotations_LinesDataTable();
            // Every line planned in the scenario is returned, sorted by document entry and then by
            // line number, so lines of one document stay together in line order.
            return Module(dbParams).FillWhere(dbParams, table, Q(table.MTOScenarioColumn) + " = @0", Q(table.DocEntrySBOColumn) + ", " + Q(table.LineNumSBOColumn), scenarioCode);
        }

        /// <summary>The top order line references matching the caller's WHERE text, in the given order.</summary>
        public BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable SOLReferences_QueryFiltered(BxDBConnectionParams dbParams, string where, string orderBy)
        {
            // The caller's WHERE and ORDER BY text is passed on as is, with no parameters added,
            // so any values must already be part of that text.
            return Module(dbParams).FillWhere(dbParams, new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable(), where, orderBy);
        }

        /// <summary>The references of a top order (sales order, sales quotation or production order), of one line unless the line is negative.</summary>
        public BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable SOLReferences_QueryBySalesOrProductionOrderAndLine(BxDBConnectionParams dbParams, BxPPSDataSet.VVOrderTypeEnum topOrderType, int docEntry, int lineNumber, bool includeGrouped)
        {
            // The shared reference query gets the order type, entry and line together with two
            // fixed flags. What the flags choose lies inside that method.
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table = SOLReferences_QueryForSalesOrProdOrPurchOrder(dbParams, topOrderType, true, false, docEntry, lineNumber);
            if (!includeGrouped)
                foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in table.Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>().Where(r => !r.IsIsGroupedNull() && r.IsGrouped).ToList())
                    row.Delete();
            // AcceptChanges commits the deletions so the deleted rows leave the table, and the
            // returned rows carry no pending changes. It runs even when nothing was deleted.
            table.AcceptChanges();
            return table;
        }
        /// <summary>The references of the MTO scenario that have a recommendation, group members too (the group form hides them unless its box shows them).</summary>
        public BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable SOLReferences_QueryForGrouping(BxDBConnectionParams dbParams, string scenarioCode)
        {
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            // COALESCE turns a null recommendation entry into 0, so references with no
            // recommendation, or with a zero one, are left out. The rows come back sorted by item
            // code and then by release date.
            string where = Q(table.MTOScenarioColumn) + " = @0 AND COALESCE(" + Q(table.RecommendationDocEntryColumn) + ", 0) > 0";
            return Module(dbParams).FillWhere(dbParams, table, where, Q(table.ItemCodeColumn) + ", " + Q(table.ReleaseDateColumn), scenarioCode);
        }

        /// <summary>The recommendations the references point to (their recommendation and backup recommendation).</summary>
        public BxPPSDataSet.OrderRecommendationDataTable OrderRecommendations_QueryForTopOrderReferences(BxDBConnectionParams dbParams, BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable references)
        {
            List<int> docEntries = new List<int>();
            foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow reference in references)
            {
                // Null and non-positive entries are skipped for both the recommendation and the
                // backup, so an unset reference adds nothing to the list.
                if (!reference.IsRecommendationDocEntryNull() && reference.RecommendationDocEntry > 0)
                    docEntries.Add(reference.RecommendationDocEntry);
                if (!reference.IsBackupRecommendationDocEntryNull() && reference.BackupRecommendationDocEntry > 0)
                    docEntries.Add(reference.BackupRecommendationDocEntry);
            }
            // Distinct removes repeats before the query. For example, references (5, backup 7) and
            // (5, no backup) collect 5, 7, 5 and ask for {5, 7}.
            return Module(dbParams).OrderRecommendationQueryByDocEntries(dbParams, docEntries.Distinct());
        }

        /// <summary>The MTO scenarios that reference the top order (line), each once.</summary>
        public BxPPSDataSet.MRPScenarioDataTable SOLReferences_QueryScenariosBySalesOrProductionOrderAndLine(BxDBConnectionParams dbParams, BxPPSDataSet.VVOrderTypeEnum topOrderType, int docEntry, int lineNumber)
        {
            // Null and empty scenario codes are dropped, and Distinct keeps each scenario once
            // even when many lines of the order reference it.
            List<string> scenarios = SOLReferences_QueryForSalesOrProdOrPurchOrder(dbParams, topOrderType, true, false, docEntry, lineNumber).Cast<BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow>()
                .Where(r => !r.IsMTOScenarioNull() && r.MTOScenario.Length > 0).Select(r => r.MTOScenario).Distinct().ToList();
            BxPPSDataSet.MRPScenarioDataTable table = new BxPPSDataSet.MRPScenarioDataTable();
            // The whole list is passed as the single parameter @0 inside IN. The scenarios come
            // back sorted by their code.
            return Module(dbParams).FillWhere(dbParams, table, Q(table.MRPScenarioCodeSBOColumn) + " IN (@0)", Q(table.MRPScenarioCodeSBOColumn), scenarios);
        }
    }
}
