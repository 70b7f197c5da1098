// Further reads by codes and keys and plain table updates the forms and jobs use.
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
        public BxPPSDataSet.EmpResourceDataTable EmployeeResourcesQueryByEmployeeResourceCodes(BxDBConnectionParams dbParams, IEnumerable<string> codes)
        {
            BxPPSDataSet.EmpResourceDataTable table = new BxPPSDataSet.EmpResourceDataTable();
            // A null sequence is replaced by an empty array, so ToList cannot throw. The filter,
            // the order and the argument all use the typed table's Code column.
            return Fill(dbParams, table, Q(table.CodeColumn) + " IN (@0)", Q(table.CodeColumn), (codes ?? new string[0]).ToList());
        }

        /// <summary>
        /// This non-generic overload returns exactly what
        /// EmployeeResourcesQueryByEmployeeResourceCodes returns for the same codes. It reads
        /// employee resources only.
        /// </summary>
        public BxPPSDataSet.EmpResourceDataTable DataTableQueryByCodes(BxDBConnectionParams dbParams, IEnumerable<string> codes)
        {
            return EmployeeResourcesQueryByEmployeeResourceCodes(dbParams, codes);
        }

        /// <summary>The rows of the typed table (an add-on table keyed by Code) with the codes.</summary>
        public T DataTableQueryByCodes<T>(BxDBConnectionParams dbParams, IEnumerable<string> codes) where T : DataTable, new()
        {
            // The table is created to supply its name and Code column to the query, and is then
            // filled and returned.
            T table = new T();
            // The column is looked up by the name "Code", and DataColumnCollection returns null
            // for a name it lacks, so T needs such a column. Null codes become an empty list, as
            // in the employee resource query.
            return Fill(dbParams, table, Q(table.Columns["Code"]) + " IN (@0)", Q(table.Columns["Code"]), (codes ?? new string[0]).ToList());
        }

        /// <summary>
        /// Reads the employees whose SBO employee ID is in the list, ordered by that ID. A null
        /// sequence becomes an empty list.
        /// </summary>
        public BxPPSDataSet.EmployeesDataTable EmployeesQueryByEmployeeIDs(BxDBConnectionParams dbParams, IEnumerable<int> employeeIDs)
        {
            BxPPSDataSet.EmployeesDataTable table = new BxPPSDataSet.EmployeesDataTable();
            return Fill(dbParams, table, Q(table.EmployeeIDSBOColumn) + " IN (@0)", Q(table.EmployeeIDSBOColumn), (employeeIDs ?? new int[0]).ToList());
        }

        /// <summary>
        /// The where text is passed unchanged as the whole filter, with no arguments, so the caller
        /// writes the complete condition. Rows are ordered by SBO employee ID.
        /// </summary>
        public BxPPSDataSet.EmployeesDataTable EmployeesQuery(BxDBConnectionParams dbParams, string where)
        {
            BxPPSDataSet.EmployeesDataTable table = new BxPPSDataSet.EmployeesDataTable();
            return Fill(dbParams, table, where, Q(table.EmployeeIDSBOColumn));
        }

        /// <summary>
        /// Reads order recommendations by SBO document entry, ordered by it. Unlike the code and ID
        /// queries above, docEntries is not replaced when null, so the caller must pass a sequence;
        /// LINQ's ToList throws ArgumentNullException on null.
        /// </summary>
        public BxPPSDataSet.OrderRecommendationDataTable OrderRecommendationQueryByDocEntries(BxDBConnectionParams dbParams, IEnumerable<int> docEntries)
        {
            BxPPSDataSet.OrderRecommendationDataTable table = new BxPPSDataSet.OrderRecommendationDataTable();
            return Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " IN (@0)", Q(table.DocEntrySBOColumn), docEntries.ToList());
        }

        /// <summary>Stores the changed booking rows.</summary>
        public void PDCBookingsUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingDataTable bookings)
        {
            // Save runs with the transaction tx that InTransaction provides for the connection
            // parameters.
            InTransaction(dbParams, tx => Save(tx, bookings));
        }

        /// <summary>Stores the added and changed reason codes and removes the deleted ones, all or nothing.</summary>
        public void ReasonCodesUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.ReasonCodesDataTable rowsToAddOrUpdate, BxPPSDataSet.ReasonCodesDataTable rowsToDelete)
        {
            // The save and the delete both use the same tx, which is what lets the update be all
            // or nothing.
            InTransaction(dbParams, tx =>
            {
                // Added and changed rows are saved before any delete runs. rowsToAddOrUpdate is
                // passed on without a null check.
                Save(tx, rowsToAddOrUpdate);
                // The DELETE is skipped for a null or empty table, so no statement with an empty
                // IN list is built. Otherwise the codes of all its rows, collected by Codes, go in
                // as @0, and the rows are removed by code rather than by their row state.
                if (rowsToDelete != null && rowsToDelete.Rows.Count > 0)
                    Execute(tx, "DELETE FROM " + Q(rowsToDelete) + " WHERE " + Q(rowsToDelete.CodeColumn) + " IN (@0)", Codes(rowsToDelete));
            });
        }

        /// <summary>
        /// Opens a read-only transaction just for this read and disposes it as the result is
        /// returned. ProdOrderOperationsQueryByCodesInsideTransaction does the work, with null for
        /// dal and true for both flags.
        /// </summary>
        public BxPPSDataObjectSet.ProductionOrderOperationObjectList ProdOrderOperationsQueryByCodes(BxDBConnectionParams dbParams, IEnumerable<string> codes)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return ProdOrderOperationsQueryByCodesInsideTransaction(null, tx, codes, true, true);
        }

        /// <summary>
        /// Reads the operations of one production order inside the caller's transaction tx, which
        /// the caller keeps owning and disposing.
        /// </summary>
        public BxPPSDataObjectSet.ProductionOrderOperationObjectList ProdOrderOperationsQueryForDocEntryInTransaction(int docEntry, object dal, BxIADONETTransaction tx)
        {
            // A new typed table is built only to take the name of its order DocEntry column.
            // OperationsWhere gets the same true, true flags as the code query and docEntry as @0.
            BxPPSDataSet.ProductionOrderOperationDataTable table = new BxPPSDataSet.ProductionOrderOperationDataTable();
            return OperationsWhere(tx, true, true, Q(table.ProductionOrderDocEntryColumn) + " = @0", docEntry);
        }

        /// <summary>The order with its lines inside the caller's transaction (the cockpit recalculates what it returns);
        /// <paramref name="forUpdate"/> is not needed here.</summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectRow ProdOrderGetByDocEntryWithProdOrderLineInner(object dal, BxIADONETTransaction tx, int docEntry, bool forUpdate)
        {
            // OrdersByDocEntries gets a one-element array with lines requested (true).
            // FirstOrDefault yields null when no order has the entry, and that null is returned as
            // is.
            BxPPSDataObjectSet.ProductionOrdersObjectRow order = OrdersByDocEntries(tx, new[] { docEntry }, true).FirstOrDefault();
            if (order != null) // the cockpit's grid shows the recalculated order's product name from it
                order.ItemNameTrans = Convert.ToString(Scalar(tx, "SELECT [ItemName] FROM [OITM] WHERE [ItemCode] = @0", order.ItemNoSBO));
            return order;
        }

        public BxPPSDataObjectSet.ProductionOrders_LinesObjectRow ProdOrderLinesQueryByDocEntryAndLine(BxDBConnectionParams dbParams, int docEntry, int lineNumber)
        {
            BxPPSDataSet.ProductionOrders_LinesDataTable table = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            Fill(dbParams, table, And(Q(table.DocumentAbsoluteEntrySBOColumn) + " = @0", Q(table.LineNumberSBOColumn) + " = @1"), null, docEntry, lineNumber);
            return ToObjects(table).FirstOrDefault();
        }

        /// <summary>True when material was issued for a line of the order.</summary>
        public bool ProdOrderHasIssuedLinesByDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.ProductionOrders_LinesDataTable table = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            // Counts the order's lines with an issued quantity above zero. Any count over 0 gives
            // true, so lines with issued quantity 0 or below do not count.
            return Convert.ToInt32(Scalar(dbParams, "SELECT COUNT(*) FROM " + Q(table) + " WHERE " + Q(table.DocumentAbsoluteEntrySBOColumn) + " = @0 AND " + Q(table.IssuedQuantitySBOColumn) + " > 0", docEntry)) > 0;
        }

        /// <summary>The capacity segments of every resource that start within the days of from..to.</summary>
        public BxPPSDataSet.ResourceCapacitySegmentDataTable ResourceCapacitySegmentQueryByDate(BxDBConnectionParams dbParams, DateTime from, DateTime to)
        {
            BxPPSDataSet.ResourceCapacitySegmentDataTable table = new BxPPSDataSet.ResourceCapacitySegmentDataTable();
            // Both bounds are cut to midnight with .Date, and both comparisons are inclusive. Rows
            // come sorted by start date, then start time.
            return Fill(dbParams, table, And(Q(table.DateFromColumn) + " >= @0", Q(table.DateFromColumn) + " <= @1"), Q(table.DateFromColumn) + ", " + Q(table.TimeFromColumn), from.Date, to.Date);
        }

        /// <summary>The unavailabilities of the resource (of every resource of the type without one) that overlap the days from..to.</summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationQueryForUnavability(BxDBConnectionParams dbParams, string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, DateTime dateFrom, DateTime dateTo)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            // All five arguments are passed in a fixed order (@0 allocation type, @1 resource
            // type, @2 code, @3 start, @4 end) even when a condition is left out as null, so the
            // placeholder numbers stay valid. An empty resource code drops @2 and reads every
            // resource of the type, with the code column chosen by ResourceCodeColumn. An empty
            // dateFrom or dateTo drops that bound. The overlap test is DateTo >= from and DateFrom
            // <= to, so an unavailability running Monday to Friday matches a query for Wednesday
            // only.
            Fill(dbParams, table, And(Q(table.AllocationTypeColumn) + " = @0", Q(table.ResourceTypeColumn) + " = @1",
                    string.IsNullOrEmpty(resourceCode) ? null : Q(ResourceCodeColumn(table, resourceType)) + " = @2",
                    BxCoreUtility.IsEmpty(dateFrom) ? null : Q(table.DateToColumn) + " >= @3", BxCoreUtility.IsEmpty(dateTo) ? null : Q(table.DateFromColumn) + " <= @4"),
                AllocationOrder(table), BxPPSDataSet.VVAllocationTypeEnum.IsUnavailability, resourceType, resourceCode, dateFrom.Date, dateTo.Date);
            foreach (BxPPSDataSet.ResourceAllocationRow row in table) // the list shows each reason's name
            {
                // ReasonCodeGetByCode runs once per row, so n rows cost n further reads. A null
                // reason code, or a lookup that returns null, leaves an empty name rather than
                // null.
                BxPPSDataSet.ReasonCodesRow reason = row.IsReasonCodeNull() ? null : ReasonCodeGetByCode(dbParams, row.ReasonCode);
                row.ReasonNameTrans = reason == null ? "" : reason.Name;
            }
            return table;
        }

        public BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable ProductTreeOperationRequirementsQuery(BxDBConnectionParams dbParams, string where)
        {
            BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable table = new BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable();
            // The caller's where text is the whole filter, and rows are ordered by Code.
            return Fill(dbParams, table, where, Q(table.CodeColumn));
        }

        public BxPPSDataSet.ProfitCenterRow ProfitCenterGetByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.ProfitCenterDataTable table = new BxPPSDataSet.ProfitCenterDataTable();
            // First takes the first row whose SBO profit center code equals code.
            // ItemGroupCodeGetByName below treats a null result from the same helper as no match.
            return First<BxPPSDataSet.ProfitCenterRow>(Fill(dbParams, table, Q(table.PrcCodeSBOColumn) + " = @0", null, code));
        }

        public BxPPSDataSet.ProfitCenterDataTable ProfitCenterQuery(BxDBConnectionParams dbParams, string where)
        {
            BxPPSDataSet.ProfitCenterDataTable table = new BxPPSDataSet.ProfitCenterDataTable();
            return Fill(dbParams, table, where, Q(table.PrcCodeSBOColumn));
        }

        public BxPPSDataSet.MRPScenarioWarehousesDataTable MRPScenarioWarehousesQuery(BxDBConnectionParams dbParams, string where)
        {
            // No order column is given, so rows come in whatever order the database returns them.
            return Fill(dbParams, new BxPPSDataSet.MRPScenarioWarehousesDataTable(), where, null);
        }
        /// <summary>The quantity of the item in stock in the warehouse (0 when the item is not kept there).</summary>
        public decimal ItemWarehouseInfoGetInStockQuantityByItemCodeAndWarehouseCode(BxDBConnectionParams dbParams, string itemCode, string warehouseCode)
        {
            BxPPSDataSet.ItemWarehouseInfoDataTable table = new BxPPSDataSet.ItemWarehouseInfoDataTable();
            // SUM adds the OnHand values of every matching row. When the item has no row for the
            // warehouse, a null from Scalar is mapped to 0.
            object value = Scalar(dbParams, "SELECT SUM([OnHand]) FROM " + Q(table) + " WHERE " + Q(table.ItemCodeSBOColumn) + " = @0 AND " + Q(table.WarehouseCodeSBOColumn) + " = @1", itemCode, warehouseCode);
            return value == null ? 0m : Convert.ToDecimal(value);
        }

        /// <summary>The quantity of the item in stock in all warehouses.</summary>
        public decimal ItemWarehouseInfoGetInStockQuantityByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            BxPPSDataSet.ItemWarehouseInfoDataTable table = new BxPPSDataSet.ItemWarehouseInfoDataTable();
            // This is the same sum without the warehouse condition, so every warehouse row of the
            // item counts.
            object value = Scalar(dbParams, "SELECT SUM([OnHand]) FROM " + Q(table) + " WHERE " + Q(table.ItemCodeSBOColumn) + " = @0", itemCode);
            return value == null ? 0m : Convert.ToDecimal(value);
        }

        /// <summary>The number of the item group with the name; -1 when there is none.</summary>
        public int ItemGroupCodeGetByName(BxDBConnectionParams dbParams, string groupName)
        {
            BxPPSDataSet.ItemGroupDataTable table = new BxPPSDataSet.ItemGroupDataTable();
            BxPPSDataSet.ItemGroupRow row = First<BxPPSDataSet.ItemGroupRow>(Fill(dbParams, table, Q(table.GroupNameSBOColumn) + " = @0", null, groupName));
            // The first group with exactly that name gives its SBO number, and no match gives -1.
            return row == null ? -1 : row.NumberSBO;
        }

        /// <summary>The production orders that are not closed or cancelled.</summary>
        public BxPPSDataSet.ProductionOrdersDataTable ProdOrdersQueryOpened(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            // StatusCode turns Closed and Cancelled into the codes the database stores, and they
            // are passed as one list for @0. Any other status value therefore counts as open, and
            // rows come by absolute entry.
            Fill(dbParams, table, Q(table.ProductionOrderStatusSBOColumn) + " NOT IN (@0)", Q(table.AbsoluteEntrySBOColumn),
                new[] { BxPPSDataSet.VVProductionOrderStatusEnum.Closed, BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled }.Select(StatusCode).ToList());
            foreach (BxPPSDataSet.ProductionOrdersRow row in table)
            {
                // Each order's item is read separately to fill ItemNameTrans, one read per order.
                // A missing item gives an empty name.
                BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, row.ItemNoSBO);
                row.ItemNameTrans = item == null ? "" : item.ItemNameSBO;
            }
            return table;
        }

        /// <summary>The open production orders that make the item.</summary>
        public BxPPSDataSet.ProductionOrdersDataTable ProdOrdersQueryByProductCode(BxDBConnectionParams dbParams, string itemCode)
        {
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            // The item code is @0 and the same closed and cancelled list is @1. Orders are sorted
            // by due date, earliest first.
            return Fill(dbParams, table, And(Q(table.ItemNoSBOColumn) + " = @0", Q(table.ProductionOrderStatusSBOColumn) + " NOT IN (@1)"), Q(table.DueDateSBOColumn), itemCode,
                new[] { BxPPSDataSet.VVProductionOrderStatusEnum.Closed, BxPPSDataSet.VVProductionOrderStatusEnum.Cancelled }.Select(StatusCode).ToList());
        }

        /// <summary>The text the database stores for the order status (its valid value code).</summary>
        private static string StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum status)
        {
            // ToDB converts the enum against the status column, so the text matches what that
            // column stores. A new table is made on each call just to reach the column.
            return Convert.ToString(BxDALforADONET.BxADONETTransaction.ToDB(new BxPPSDataSet.ProductionOrdersDataTable().ProductionOrderStatusSBOColumn, status));
        }

        public BxPPSDataObjectSet.ProductionOrdersObjectList ProdOrdersQueryByDocNumbers(BxDBConnectionParams dbParams, IEnumerable<int> docNumbers)
        {
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            // docNumbers must not be null. Orders are matched by document number, sorted by
            // absolute entry, and turned into data objects.
            return ToObjects(Fill(dbParams, table, Q(table.DocumentNumberSBOColumn) + " IN (@0)", Q(table.AbsoluteEntrySBOColumn), docNumbers.ToList()));
        }

        public BxPPSDataObjectSet.ProductionOrders_LinesObjectList ProdOrderLinesQueryByDocEntries(BxDBConnectionParams dbParams, IEnumerable<int> docEntries)
        {
            // FillLines reads the lines of all the entries inside a read-only transaction. That
            // transaction is disposed once the objects are built.
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return ToObjects(FillLines(tx, docEntries));
        }

        /// <summary>The document number of the sales order; 0 when there is none.</summary>
        public int SalesOrdersGetDocNumForDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            // A null sales order gives 0 instead of a document number.
            BxPPSDataSet.SalesOrdersRow order = SalesOrdersGetByDocEntry(dbParams, docEntry);
            return order == null ? 0 : order.DocNumSBO;
        }
    }
}
