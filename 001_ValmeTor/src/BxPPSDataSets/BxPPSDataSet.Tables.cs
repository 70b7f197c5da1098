// Finders and row helpers the code calls on the generated tables and rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxLibCore;

namespace BxPPSDataSets
{
    public partial class BxPPSDataSet
    {
        /// <summary>True when the field holds nothing: null, blank text or zero.</summary>
        internal static bool IsEmptyField(DataRow row, DataColumn column)
        {
            // Null is tested first because the indexer would then yield DBNull, which matches none
            // of the type tests below and would be reported as filled; the row must not be
            // Deleted, as both reads use its current version.
            if (row.IsNull(column))
                return true;
            object value = row[column];
            // Text is empty when nothing remains after Trim: "  " is empty, "0" is not.
            if (value is string)
                return ((string)value).Trim().Length == 0;
            // Only these five numeric types count zero as empty: 0, 0m and 0.0 give true, 5 or -1
            // give false; a double outside decimal's range, such as 1e30, makes Convert.ToDecimal
            // throw OverflowException.
            if (value is int || value is decimal || value is double || value is short || value is long)
                return Convert.ToDecimal(value) == 0m;
            // Any other type, such as bool, DateTime, float or byte, is filled once it is not
            // null, so false and a zero byte both count as filled.
            return false;
        }

        public partial class ConstraintDataTable
        {
            /// <summary>
            /// These finders wrap the generated primary-key lookups under the names callers use;
            /// each returns null when no row holds the key.
            /// </summary>
            public ConstraintRow FindRowByCode(string code) { return FindByCode(code); }
        }

        public partial class EmpResourceDataTable
        {
            public EmpResourceRow FindRowByCode(string code) { return FindByCode(code); }
        }

        public partial class ResourceFeatureDataTable
        {
            public ResourceFeatureRow FindRowByCode(string code) { return FindByCode(code); }
        }

        public partial class ToolDataTable
        {
            public ToolRow FindRowByCode(string code) { return FindByCode(code); }
        }

        public partial class WorkCenterDataTable
        {
            public WorkCenterRow FindRowByCode(string code) { return FindByCode(code); }
        }

        public partial class ProductionOrdersDataTable
        {
            /// <summary>
            /// The document entry is looked up in the table's AbsoluteEntrySBO key column.
            /// </summary>
            public ProductionOrdersRow FindRowByDocEntry(int docEntry) { return FindByAbsoluteEntrySBO(docEntry); }
        }

        public partial class ProductionOrders_LinesDataTable
        {
            public ProductionOrders_LinesRow FindRowByDocEntryAndLineNumber(int docEntry, int lineNumber)
            {
                // Arguments go in key order, entry first and line second; swapping them finds a
                // different row or none.
                return FindByDocumentAbsoluteEntrySBOLineNumberSBO(docEntry, lineNumber);
            }
        }

        public partial class PurchaseOrders_LinesDataTable
        {
            public PurchaseOrders_LinesRow FindRowByDocEntryAndLineNumber(int docEntry, int lineNumber)
            {
                return FindByDocEntrySBOLineNumSBO(docEntry, lineNumber);
            }
        }

        public partial class SalesOrders_LinesDataTable
        {
            public SalesOrders_LinesRow FindRowByDocEntryAndLineNumber(int docEntry, int lineNumber)
            {
                return FindByDocEntrySBOLineNumSBO(docEntry, lineNumber);
            }
        }

        public partial class ResourceAllocationDataTable
        {
            public ResourceAllocationRow FindRow(string code) { return FindByCode(code); }

            /// <summary>The allocations of one production order.</summary>
            public ResourceAllocationRow[] FindRowsByDocEntry(int docEntry)
            {
                // A linear scan, since the order entry is not the key; RowState is tested before
                // any field so deleted rows are never read, and IsNull before the typed getter,
                // which throws on DBNull. No match gives an empty array.
                return Rows.Cast<ResourceAllocationRow>()
                           .Where(r => r.RowState != DataRowState.Deleted && !r.IsNull(ProductionOrderDocEntryColumn) && r.ProductionOrderDocEntry == docEntry)
                           .ToArray();
            }
        }

        public partial class ResourceCapacitySegmentDataTable
        {
            /// <summary>The segment of a resource (by any of its resource codes) and shift covering exactly the given period.</summary>
            public ResourceCapacitySegmentRow FindRow(string resourceCode, string shiftCode, DateTime dateFrom, DateTime dateTo,
                                                      BxLibCore.BxTime timeFrom, BxLibCore.BxTime timeTo)
            {
                // A row matches when any of these five columns holds the code, so a code found in
                // ToolCode or in ResourceCodeTrans matches alike; DBNull in the other columns
                // never equals a string.
                DataColumn[] codes = { WorkCenterCodeColumn, EmployeeResCodeColumn, ToolCodeColumn, ConstraintCodeColumn, ResourceCodeTransColumn };
                foreach (ResourceCapacitySegmentRow row in Rows)
                {
                    // Deleted rows are skipped because reading their fields throws.
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    // Static Equals compares the boxed values: strings ordinally and
                    // case-sensitively, DateTimes by ticks, so a dateFrom carrying a time of day
                    // misses a stored date-only value; the period must match exactly, an
                    // overlapping one does not, and a null code never matches DBNull.
                    if (codes.Any(c => Equals(row[c], resourceCode)) && Equals(row[ShiftCodeColumn], shiftCode)
                        && Equals(row[DateFromColumn], dateFrom) && Equals(row[DateToColumn], dateTo)
                        && Equals(row[TimeFromColumn], timeFrom) && Equals(row[TimeToColumn], timeTo))
                        return row;
                }
                // The first matching row in Rows order is returned; with no match the caller gets
                // null.
                return null;
            }
        }

        public partial class OperationResourceRequirementsDataTable
        {
            /// <summary>A copy of the requirements for anything but a work center (employees, tools, constraints).</summary>
            public OperationResourceRequirementsDataTable FindRowsByResourceTypeNotWorkCenter()
            {
                // Clone copies only the schema, giving an empty table of the same typed class, so
                // the cast holds and rows added to or changed in the result leave this table
                // untouched.
                var result = (OperationResourceRequirementsDataTable)Clone();
                // Rows with no resource type are kept too; the Deleted test runs first and IsNull
                // runs before the typed ResourceType getter, so neither a deleted row nor DBNull
                // is read.
                foreach (OperationResourceRequirementsRow row in Rows)
                    if (row.RowState != DataRowState.Deleted && (row.IsNull(ResourceTypeColumn) || row.ResourceType != VVOperationResourceTypeEnum.WorkCenter))
                        result.ImportRow(row);
                // ImportRow copies values and RowState, so an Added requirement stays Added in the
                // copy; with no match the result is an empty table, not null.
                return result;
            }
        }

        public partial class MaCCCostSchemaLineRow
        {
            /// <summary>A new line gets the temporary code and no DBNull in any field, so the grid and the DataTable agree.</summary>
            public void DoInitializationToWorkAroundTheADONETInsanity(string tempCode)
            {
                // Both schema line rows share this one helper; tempCode fills Name as well as
                // Code.
                InitializeFields(this, tempCode);
            }
        }

        public partial class MaCCPriceSchemaLineRow
        {
            public void DoInitializationToWorkAroundTheADONETInsanity(string tempCode)
            {
                InitializeFields(this, tempCode);
            }
        }

        /// <summary>
        /// Example: for columns Code, Name, Amount (decimal), Active (bool), Remark (string) and
        /// ValidFrom (DateTime), a new row gets tempCode, tempCode, 0m, false, "" and keeps its
        /// ValidFrom value, DBNull unless the column has a default; reference-type columns other
        /// than string are left alone too.
        /// </summary>
        private static void InitializeFields(DataRow row, string tempCode)
        {
            // Works on a detached row as well, since NewRow already sets Table; every column of
            // the table is visited, including ones the grid does not show.
            foreach (DataColumn column in row.Table.Columns)
            {
                // Code and Name are tested first so they get tempCode although they are strings;
                // the name test is case-sensitive.
                if (column.ColumnName == "Code" || column.ColumnName == "Name")
                    row[column] = tempCode;
                else if (column.DataType == typeof(string))
                    row[column] = "";
                else if (column.DataType == typeof(bool))
                    row[column] = false;
                else if (column.DataType.IsValueType && column.DataType != typeof(DateTime))
                    row[column] = Activator.CreateInstance(column.DataType);
            }
        }

        // What a row holds beside its fields: the rows that belong to it, gathered by the code
        // that loads it (production order lines, an operation's requirements and suppliers...).
        public partial class ProductionOrdersRow
        {
            /// <summary>
            /// These are plain properties on the row object, not columns: the table does not store
            /// them, a row copied by ImportRow comes without them, and they stay null until the
            /// loading code sets them.
            /// </summary>
            public List<ProductionOrders_LinesRow> ProductionOrders_Lines { get; set; }
        }

        public partial class ProductionOrders_LinesRow
        {
            public ProductionOrderOperationRow ProductionOrdersOperation { get; set; }
        }

        public partial class ProductionOrderOperationRow
        {
            /// <summary>
            /// Null until the operation's loader sets them, so a null table means not loaded, not
            /// an empty list.
            /// </summary>
            public ProductionOrderOperationResourceRequirementsDataTable ResourceRequirements { get; set; }
            public ProductionOrderOperationSuppliersDataTable Suppliers { get; set; }
        }

        public partial class ManufacturingOperationRow
        {
            public ManufacturingOperationParametersDataTable Parameters { get; set; }
            public OperationResourceRequirementsDataTable ResourceRequirements { get; set; }
        }

        public partial class MaCCCostSchemaRow
        {
            /// <summary>
            /// The lines of the schema, set by the loading code; null until then.
            /// </summary>
            public MaCCCostSchemaLineDataTable Lines { get; set; }
        }

        public partial class MaCCPriceSchemaRow
        {
            public MaCCPriceSchemaLineDataTable Lines { get; set; }
        }

        public partial class MissingCapacityReportRow
        {
            public List<MissingCapacityInfoRow> MissingCapacityInfoLines { get; set; }
        }

        public partial class MRPSummaryDetailsParamsRow
        {
            /// <summary>
            /// The list is held by reference, so later changes made through another reference to it
            /// show here too; null until set.
            /// </summary>
            public List<string> Items { get; set; }
        }

        public partial class ManufacturingOperationRow
        {
            /// <summary>Copies this row's fields into <paramref name="target"/>.</summary>
            public void CloneRowTyped(ManufacturingOperationRow target) { BxCoreUtility.CloneRowTyped(this, target); }
        }

        public partial class ManufacturingOperationParametersRow
        {
            /// <summary>
            /// Delegates to BxCoreUtility.CloneRowTyped with this row as the source and target as
            /// the destination.
            /// </summary>
            public void CloneRowTyped(ManufacturingOperationParametersRow target) { BxCoreUtility.CloneRowTyped(this, target); }
        }

        public partial class MaCCCostAmountRow
        {
            /// <summary>
            /// Passes the flag unchanged to BxCoreUtility.SetRowStateAddedOrModified for this row.
            /// </summary>
            public void SetRowStateAddedOrModified(bool modified) { BxCoreUtility.SetRowStateAddedOrModified(this, modified); }
        }

        public partial class MaCCCostSchemaLineRow
        {
            public void SetRowStateAddedOrModified(bool modified) { BxCoreUtility.SetRowStateAddedOrModified(this, modified); }
        }

        public partial class ProductionOrdersRow
        {
            /// <summary>The date of an order a date range filters on.</summary>
            public enum DateTypeEnum
            {
                /// <summary>
                /// The members take the values 0 to 4 in this order.
                /// </summary>
                ReleaseDate,
                DueDate,
                BeginDate,
                OrderDate,
                StartDate
            }
        }

        public partial class MissingCapacityReportRow
        {
            /// <summary>
            /// Unlike the generated Is...Null checks, these count blank text and numeric zero as
            /// empty too, so a ResourceType stored as 0 reads as unset.
            /// </summary>
            public bool IsResourceTypeEmpty() { return IsEmptyField(this, tableMissingCapacityReport.ResourceTypeColumn); }
        }

        public partial class ResourceAllocationRow
        {
            public bool IsAllocationTypeEmpty() { return IsEmptyField(this, tableResourceAllocation.AllocationTypeColumn); }
        }

        public partial class ResourceCapacitySegmentRow
        {
            public bool IsAllocationTypeTransEmpty() { return IsEmptyField(this, tableResourceCapacitySegment.AllocationTypeTransColumn); }
            // the allocation code's field (U_BXPResAC of the first commit) is ResourceAllocationCode, as a segment is read
            public bool IsU_BXPResACNull() { return IsResourceAllocationCodeNull(); }
        }

        public partial class MRPScenarioRow
        {
            public bool IsBXMRPEmpty() { return IsEmptyField(this, tableMRPScenario.BXMRPColumn); }
        }

        public partial class PurchaseOrderLineExtensionRow
        {
            public bool IsPurchaseOrderDocEntryEmpty() { return IsEmptyField(this, tablePurchaseOrderLineExtension.PurchaseOrderDocEntryColumn); }
        }

        public partial class OrderRecomTopOrderLinesReferenceRow
        {
            /// <summary>
            /// Shorthand for the shared test on this row; each check below passes one column of the
            /// row's own table.
            /// </summary>
            private bool Empty(DataColumn column) { return IsEmptyField(this, column); }
            public bool IsParentProdOrderDocEntryEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.ParentProdOrderDocEntryColumn); }
            public bool IsProductionOrderDocEntryEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.ProductionOrderDocEntryColumn); }
            public bool IsPurchaseOrderDocEntryEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.PurchaseOrderDocEntryColumn); }
            /// <summary>
            /// A DocLine of 0 counts as empty, the same as DBNull, so a line numbered 0 reads the
            /// same as no line.
            /// </summary>
            public bool IsPurchaseOrderDocLineEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.PurchaseOrderDocLineColumn); }
            public bool IsPurchaseQuotationDocEntryEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.PurchaseQuotationDocEntryColumn); }
            public bool IsPurchaseQuotationDocLineEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.PurchaseQuotationDocLineColumn); }
            public bool IsPurchaseRequestDocEntryEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.PurchaseRequestDocEntryColumn); }
            public bool IsPurchaseRequestDocLineEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.PurchaseRequestDocLineColumn); }
            public bool IsTopProductionOrderDocEntryEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.TopProductionOrderDocEntryColumn); }
            public bool IsTopSalesOrderDocEntryEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.TopSalesOrderDocEntryColumn); }
            public bool IsTopSalesQuotationDocEntryEmpty() { return Empty(tableOrderRecomTopOrderLinesReference.TopSalesQuotationDocEntryColumn); }
        }
    }
}
