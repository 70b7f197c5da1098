// The client's documents the planning reads (sales orders and quotations, purchase orders and
// quotations with the add-on's outsourcing extension) and small master data of the client.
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
        public BxPPSDataSet.SalesOrdersRow SalesOrdersGetByDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.SalesOrdersDataTable table = new BxPPSDataSet.SalesOrdersDataTable();
            // Filters on the document's entry number bound as parameter @0, with no sort order.
            return First<BxPPSDataSet.SalesOrdersRow>(Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " = @0", null, docEntry));
        }

        public BxPPSDataSet.SalesOrders_LinesRow SalesOrdersLinesQueryForDocEntryAndLine(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            BxPPSDataSet.SalesOrders_LinesDataTable table = new BxPPSDataSet.SalesOrders_LinesDataTable();
            // Both the entry and the line number must match, bound as @0 and @1. The found line
            // then goes through WithNullDates, which passes a null row through unchanged.
            return WithNullDates(First<BxPPSDataSet.SalesOrders_LinesRow>(Fill(dbParams, table, And(Q(table.DocEntrySBOColumn) + " = @0", Q(table.LineNumSBOColumn) + " = @1"), null, docEntry, lineNumber)));
        }

        /// <summary>The line with its empty fields as the client gives them (texts empty, dates NULL_Date), which the planning reads without asking for null.</summary>
        private static T WithNullDates<T>(T row) where T : DataRow
        {
            if (row != null)
            {
                // Only DateTime and string columns are filled in; a null number column stays
                // DBNull. For example, a null date becomes NULL_Date and a null text becomes "".
                foreach (DataColumn column in row.Table.Columns)
                    if (row.IsNull(column) && (column.DataType == typeof(DateTime) || column.DataType == typeof(string)))
                        row[column] = column.DataType == typeof(string) ? (object)string.Empty : BxCoreUtility.NULL_Date;
                // Setting the values marks the row Modified. Accepting the changes returns it to
                // Unchanged, so the substitutes are not taken as edits of the line.
                row.AcceptChanges();
            }
            return row;
        }

        public BxPPSDataSet.SalesQuotationsRow SalesQuotationsGetByDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.SalesQuotationsDataTable table = new BxPPSDataSet.SalesQuotationsDataTable();
            return First<BxPPSDataSet.SalesQuotationsRow>(Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " = @0", null, docEntry));
        }

        public BxPPSDataSet.SalesQuotations_LinesRow SalesQuotationsLinesQueryForDocEntryAndLine(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            BxPPSDataSet.SalesQuotations_LinesDataTable table = new BxPPSDataSet.SalesQuotations_LinesDataTable();
            // Reads the quotation line the same way as a sales order line, with its empty dates
            // and texts filled in.
            return WithNullDates(First<BxPPSDataSet.SalesQuotations_LinesRow>(Fill(dbParams, table, And(Q(table.DocEntrySBOColumn) + " = @0", Q(table.LineNumSBOColumn) + " = @1"), null, docEntry, lineNumber)));
        }

        public BxPPSDataSet.PurchaseOrdersRow PurchaseOrderGetByDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.PurchaseOrdersDataTable table = new BxPPSDataSet.PurchaseOrdersDataTable();
            return First<BxPPSDataSet.PurchaseOrdersRow>(Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " = @0", null, docEntry));
        }

        /// <summary>The outsourcing extension of the purchase order (its first one).</summary>
        public BxPPSDataSet.PurchaseOrderLineExtensionRow PurchaseOrderLineExtensionGetByPurchaseOrderDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable table = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
            // Rows are sorted by Code, so when several extensions point to the order, the one with
            // the lowest Code is returned.
            BxPPSDataSet.PurchaseOrderLineExtensionRow row = First<BxPPSDataSet.PurchaseOrderLineExtensionRow>(Fill(dbParams, table, Q(table.PurchaseOrderDocEntryColumn) + " = @0", Q(table.CodeColumn), docEntry));
            if (row != null)
            {
                PurchaseOrderLineExtensionFillNames(dbParams, row);
                // Accepts the values set by PurchaseOrderLineExtensionFillNames, so the returned
                // row reads as Unchanged.
                row.AcceptChanges();
            }
            return row;
        }

        /// <summary>The purchase orders placed for the outsourced operation, inside the caller's transaction.</summary>
        public List<BxPPSDataSet.PurchaseOrderLineExtensionRow> PurchaseOrderLineExtensionsQueryByOperationBxIdInTransaction(string operationID, object dal, BxIADONETTransaction tx)
        {
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable table = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
            // Reads through the caller's transaction and returns every matching extension sorted
            // by Code; the list is empty when none match.
            return Fill(tx, table, Q(table.ProductionOrderOperationLineIDColumn) + " = @0", Q(table.CodeColumn), operationID).Cast<BxPPSDataSet.PurchaseOrderLineExtensionRow>().ToList();
        }

        public BxPPSDataSet.ItemGroupRow ItemGroupGetByNumber(BxDBConnectionParams dbParams, int number)
        {
            BxPPSDataSet.ItemGroupDataTable table = new BxPPSDataSet.ItemGroupDataTable();
            return First<BxPPSDataSet.ItemGroupRow>(Fill(dbParams, table, Q(table.NumberSBOColumn) + " = @0", null, number));
        }
    }
}

namespace ValmeTor.BusinessServiceFramework
{
    using BxPPSBLLModules;

    public partial class BxPPSBusinessTransactions
    {
        public BxPPSDataSet.SalesOrders_LinesRow SalesOrderLines_GetByDocEntryAndLineNumber(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            // Delegates to the module's line lookup, so the line arrives with its empty dates and
            // texts already filled in.
            return Module(dbParams).SalesOrdersLinesQueryForDocEntryAndLine(dbParams, docEntry, lineNumber);
        }

        /// <summary>
        /// The top order line references of an order: as the top order (<paramref name="asTopOrder"/>),
        /// as the parent production order of the orders made for it (<paramref name="asParent"/>), or
        /// as an order made for a top order (a purchase order, quotation or request by its own columns);
        /// of one line unless <paramref name="lineNumber"/> is negative.
        /// </summary>
        public BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable SOLReferences_QueryForSalesOrProdOrPurchOrder(BxDBConnectionParams dbParams, BxPPSDataSet.VVOrderTypeEnum orderType, bool asTopOrder, bool asParent, int docEntry, int lineNumber)
        {
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table = new BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable();
            // The line column stays null whenever the chosen reference has no line; this turns the
            // line filter off further down.
            DataColumn entry, line = null;
            // Both ProductionOrder and Production are treated as production orders.
            bool isProductionOrder = orderType == BxPPSDataSet.VVOrderTypeEnum.ProductionOrder || orderType == BxPPSDataSet.VVOrderTypeEnum.Production;
            if (asTopOrder)
            {
                // As top order, a production order matches on its own column and a sales order on
                // its own. Every other type falls to the sales quotation column.
                entry = isProductionOrder ? table.TopProductionOrderDocEntryColumn
                    : orderType == BxPPSDataSet.VVOrderTypeEnum.SalesOrder ? table.TopSalesOrderDocEntryColumn : table.TopSalesQuotationDocEntryColumn;
                // A top production order is referenced as a whole, so no line column is used and
                // lineNumber is ignored.
                line = isProductionOrder ? null : table.TopOrderDocLineColumn;
            }
            else if (isProductionOrder)
                entry = asParent ? table.ParentProdOrderDocEntryColumn : table.ProductionOrderDocEntryColumn;
            else
            {
                // Purchase quotations and requests use their own columns. Every other type,
                // including a sales order, falls to the purchase order columns.
                entry = orderType == BxPPSDataSet.VVOrderTypeEnum.PurchaseQuotation ? table.PurchaseQuotationDocEntryColumn
                    : orderType == BxPPSDataSet.VVOrderTypeEnum.PurchaseRequest ? table.PurchaseRequestDocEntryColumn : table.PurchaseOrderDocEntryColumn;
                line = orderType == BxPPSDataSet.VVOrderTypeEnum.PurchaseQuotation ? table.PurchaseQuotationDocLineColumn
                    : orderType == BxPPSDataSet.VVOrderTypeEnum.PurchaseRequest ? table.PurchaseRequestDocLineColumn : table.PurchaseOrderDocLineColumn;
            }
            // The line condition is added only when a line column exists and lineNumber is not
            // negative; And drops the null part. For a purchase order with docEntry 12 and
            // lineNumber -1, the filter is only the entry condition, and the unused @1 is still
            // passed.
            string where = And(Q(entry) + " = @0", line != null && lineNumber >= 0 ? Q(line) + " = @1" : null);
            // Results come sorted by Code, and each row gets its MTO order type before it is
            // returned.
            return WithMTOOrderTypes(Module(dbParams).FillWhere(dbParams, table, where, Q(table.CodeColumn), docEntry, lineNumber));
        }

        /// <summary>The references with their MTO order type: their order type, outsourced for a purchase order made for a production order's operation.</summary>
        internal static BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable WithMTOOrderTypes(BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table)
        {
            // Rows with a null OrderType are skipped and keep their MTOOrderTypeTrans. A Purchase
            // row with a non-empty ProductionOrderDocEntry becomes Outsourced. Any other row
            // converts its order type to text and reads that text as an MTO order type, so the two
            // enumerations must share the name.
            foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in table.Where(r => !r.IsNull("OrderType")))
                row.MTOOrderTypeTrans = row.OrderType == BxPPSDataSet.VVOrderTypeEnum.Purchase && !BxCoreUtility.IsEmpty(row["ProductionOrderDocEntry"])
                    ? BxPPSDataSet.VVMTOOrderTypeEnum.Outsourced : BxPPSDataSet.VVMTOOrderType.ToEnum(BxPPSDataSet.VVOrderType.ToString(row.OrderType));
            // Accepting the changes keeps the computed column from marking the rows as Modified.
            table.AcceptChanges();
            return table;
        }

        private static string Q(DataColumn column)
        {
            return column.QDBColumnName();
        }

        private static string And(params string[] parts)
        {
            // Empty or null parts are dropped, and each remaining part is wrapped in parentheses
            // before the parts are joined with AND. For example, And("a = @0", null) gives "(a =
            // @0)", and all-empty parts give "".
            return string.Join(" AND ", parts.Where(p => !string.IsNullOrEmpty(p)).Select(p => "(" + p + ")"));
        }
    }
}
