// More reads of production orders, their lines and operations: by the object entry (BxID) of
// a line, by number and series, for the choose-from-list and by free WHERE text.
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
        /// <summary>The production order holding the line (material, product or operation) with the object entry, null when none.</summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectRow ProdOrderGetByObjEntry(BxDBConnectionParams dbParams, string objEntry)
        {
            BxPPSDataSet.ProductionOrders_LinesRow line = ProdOrderLineGetByObjEntry(dbParams, objEntry);
            return line == null ? null : ProdOrderGetByDocEntry(dbParams, line.DocumentAbsoluteEntrySBO);
        }

        public BxPPSDataObjectSet.ProductionOrdersObjectRow ProdOrderGetByObjEntry(BxDBConnectionParams dbParams, int objEntry)
        {
            return ProdOrderGetByObjEntry(dbParams, objEntry.ToString());
        }

        private static bool AnySeries(int series)
        {
            return series == BxCoreUtility.NULL_Int || series <= 0;
        }

        /// <summary>The production order with the number in the series (any series when the series is not set), null when none.</summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectRow ProdOrderGetByDocNumAndSeries(BxDBConnectionParams dbParams, int docNum, int series)
        {
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            return ToObjects(Fill(dbParams, table, And(Q(table.DocumentNumberSBOColumn) + " = @0", AnySeries(series) ? null : Q(table.SeriesSBOColumn) + " = @1"),
                Q(table.AbsoluteEntrySBOColumn), docNum, series)).FirstOrDefault();
        }

        /// <summary>The production orders from (number, series) to (number, series), both included, in the order of series and number.</summary>
        public BxPPSDataObjectSet.ProductionOrdersObjectList ProdOrdersGetByDocNumAndSeries(BxDBConnectionParams dbParams, int docNumFrom, int seriesFrom, int docNumTo, int seriesTo)
        {
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            string series = Q(table.SeriesSBOColumn), docNum = Q(table.DocumentNumberSBOColumn);
            return ToObjects(Fill(dbParams, table,
                And("(" + series + " > @0 OR (" + series + " = @0 AND " + docNum + " >= @1))", "(" + series + " < @2 OR (" + series + " = @2 AND " + docNum + " <= @3))"),
                series + ", " + docNum, seriesFrom, docNumFrom, seriesTo, docNumTo));
        }

        /// <summary>The production orders for the choose-from-list: the WHERE text as given, released ones only when asked, in the series when one is set.</summary>
        public BxPPSDataSet.ProductionOrdersDataTable ProdOrdersQueryForCFL(BxDBConnectionParams dbParams, bool onlyReleased, string where, int series)
        {
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            return Fill(dbParams, table, And(where, AnySeries(series) ? null : Q(table.SeriesSBOColumn) + " = @0",
                onlyReleased ? Q(table.ProductionOrderStatusSBOColumn) + " = @1" : null),
                Q(table.DocumentNumberSBOColumn) + " DESC", series, StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum.Released));
        }

        /// <summary>The production order lines matching the WHERE text (all when empty), by order and line unless ordered otherwise.</summary>
        public BxPPSDataObjectSet.ProductionOrders_LinesObjectList ProdOrderLinesQuery(string where, string orderBy)
        {
            BxPPSDataSet.ProductionOrders_LinesDataTable table = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            return ToObjects(Fill(DBConnectionParams, table, where,
                string.IsNullOrEmpty(orderBy) ? Q(table.DocumentAbsoluteEntrySBOColumn) + ", " + Q(table.VisualOrderSBOColumn) : orderBy));
        }

        /// <summary>The line number the user sees (visual order counted from 1) of the order line with the object entry; 0 when there is none.</summary>
        public int ProdOrderLineGetVisualLineNumberByObjEntry(BxDBConnectionParams dbParams, string objEntry)
        {
            BxPPSDataSet.ProductionOrders_LinesRow line = ProdOrderLineGetByObjEntry(dbParams, objEntry);
            return line == null ? 0 : line.VisualOrderSBO + 1;
        }

        /// <summary>The line numbers the user sees, by object entry; object entries without a line are left out.</summary>
        public BxDictionary<string, int> ProdOrderLineGetVisualLineNumberByObjEntries(BxDBConnectionParams dbParams, IEnumerable<string> objEntries)
        {
            BxPPSDataSet.ProductionOrders_LinesDataTable table = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            Fill(dbParams, table, Q(table.BxIDColumn) + " IN (@0)", null, objEntries.Distinct().ToList());
            BxDictionary<string, int> numbers = new BxDictionary<string, int>();
            foreach (BxPPSDataSet.ProductionOrders_LinesRow line in table)
                numbers[line.BxID] = line.VisualOrderSBO + 1;
            return numbers;
        }

        /// <summary>The operations of the order that still have their line in the order.</summary>
        public BxPPSDataObjectSet.ProductionOrderOperationObjectList ProdOrderOperationsQueryForDocEntryAndCheckIfExistInProdOrderLines(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.ProductionOrderOperationDataTable operations = new BxPPSDataSet.ProductionOrderOperationDataTable();
            BxPPSDataSet.ProductionOrders_LinesDataTable lines = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return OperationsWhere(tx, false, false, And(Q(operations.ProductionOrderDocEntryColumn) + " = @0",
                    Q(operations.CodeColumn) + " IN (SELECT " + Q(lines.BxIDColumn) + " FROM " + Q(lines) + " WHERE " + Q(lines.DocumentAbsoluteEntrySBOColumn) + " = @0)"), docEntry);
        }

        /// <summary>The operation's supplier with the code, null when the operation has no such supplier.</summary>
        public BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow ProdOrderOperationSupplierGetByObjEntryAndSupplierCode(BxDBConnectionParams dbParams, string operationCode, string supplierCode)
        {
            BxPPSDataSet.ProductionOrderOperationSuppliersDataTable table = new BxPPSDataSet.ProductionOrderOperationSuppliersDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return SuppliersWhere(tx, And(Q(table.ProductionOrderOperationIDColumn) + " = @0", Q(table.SupplierCodeColumn) + " = @1"), operationCode, supplierCode).FirstOrDefault();
        }

        /// <summary>Stores the operation row alone (not its requirements or suppliers).</summary>
        public void ProductionOrderOperationUpdateOnlyOper(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation)
        {
            InTransaction(dbParams, tx => ProductionOrderOperationUpdateOnlyOperInsideTransaction(operation, tx));
        }
        /// <summary>The planned quantity of the order line made or used in house: planned less the outsourced part.</summary>
        private static decimal PlannedInHouse(BxPPSDataSet.ProductionOrders_LinesDataTable table, BxPPSDataSet.ProductionOrders_LinesRow line)
        {
            decimal planned = line.IsNull(table.PlannedQuantitySBOColumn) ? 0m : line.PlannedQuantitySBO;
            decimal outsourced = line.IsNull(table.PlannedOutsourcedQuantityColumn) ? 0m : line.PlannedOutsourcedQuantity;
            return planned - outsourced;
        }

        /// <summary>The in-house planned quantities of the material lines, in the order of the object entries (0 for an unknown one).</summary>
        public List<decimal> ProdOrderMaterialsGetPlannedInHouseQuantities(BxDBConnectionParams dbParams, IEnumerable<string> materialLineIDs)
        {
            List<string> ids = materialLineIDs.ToList();
            BxPPSDataSet.ProductionOrders_LinesDataTable table = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            Fill(dbParams, table, Q(table.BxIDColumn) + " IN (@0)", null, ids.Distinct().ToList());
            Dictionary<string, decimal> byID = new Dictionary<string, decimal>();
            foreach (BxPPSDataSet.ProductionOrders_LinesRow line in table)
                byID[line.BxID] = PlannedInHouse(table, line);
            return ids.Select(id => id != null && byID.ContainsKey(id) ? byID[id] : 0m).ToList();
        }

        public decimal ProdOrderMaterialGetPlannedInHouseQuantity(BxDBConnectionParams dbParams, string materialLineID)
        {
            return ProdOrderMaterialsGetPlannedInHouseQuantities(dbParams, new[] { materialLineID })[0];
        }

        /// <summary>The in-house planned quantity of the operation line (planned less outsourced).</summary>
        public decimal ProdOrderOperationGetPlannedInHouseQuantity(BxDBConnectionParams dbParams, string operationLineID)
        {
            return ProdOrderMaterialsGetPlannedInHouseQuantities(dbParams, new[] { operationLineID })[0];
        }

        /// <summary>
        /// The planned outsourced quantity of the order's main product; the object entry is the
        /// order's own or that of one of its lines. Left as it is when there is no such order.
        /// </summary>
        public void ProdOrderMainProductGetPlannedOutsourcedQuantity(BxDBConnectionParams dbParams, string objEntry, ref decimal plannedOutsourced)
        {
            BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
            BxPPSDataSet.ProductionOrders_LinesDataTable lines = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            Fill(dbParams, table, Q(table.BxIDColumn) + " = @0 OR " + Q(table.AbsoluteEntrySBOColumn) + " IN (SELECT " + Q(lines.DocumentAbsoluteEntrySBOColumn)
                + " FROM " + Q(lines) + " WHERE " + Q(lines.BxIDColumn) + " = @0)", null, objEntry);
            BxPPSDataSet.ProductionOrdersRow order = table.Cast<BxPPSDataSet.ProductionOrdersRow>().OrderBy(o => o.IsNull(table.BxIDColumn) || o.BxID != objEntry).FirstOrDefault();
            if (order != null)
                plannedOutsourced = order.IsNull(table.PlannedOutsourcedQuantityColumn) ? 0m : order.PlannedOutsourcedQuantity;
        }

        /// <summary>
        /// The item code and name of the product with the object entry: a product line of an order,
        /// or the main product of the order with that object entry; empty when there is none.
        /// </summary>
        public void ProdOrderProductGetProductCodeAndNameForBxID(BxDBConnectionParams dbParams, string objEntry, out string itemCode, out string itemName)
        {
            itemCode = string.Empty;
            itemName = string.Empty;
            BxPPSDataSet.ProductionOrders_LinesRow line = ProdOrderLineGetByObjEntry(dbParams, objEntry);
            if (line != null)
                itemCode = line.ItemNoSBO;
            else
            {
                BxPPSDataSet.ProductionOrdersDataTable table = new BxPPSDataSet.ProductionOrdersDataTable();
                BxPPSDataSet.ProductionOrdersRow order = First<BxPPSDataSet.ProductionOrdersRow>(Fill(dbParams, table, Q(table.BxIDColumn) + " = @0", null, objEntry));
                if (order == null)
                    return;
                itemCode = order.ItemNoSBO;
            }
            BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, itemCode);
            if (item != null)
                itemName = item.ItemNameSBO;
        }
        /// <summary>Stores the completed and rejected quantities (in house and outsourced) of the order line.</summary>
        public void ProdOrderLineUpdateCompletedAndRejectedQuantities(BxDBConnectionParams dbParams, BxPPSDataSet.ProductionOrders_LinesRow line)
        {
            BxPPSDataSet.ProductionOrders_LinesDataTable table = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            InTransaction(dbParams, tx => Execute(tx, "UPDATE " + Q(table) + " SET " + Q(table.CompletedQuantityColumn) + " = @0, " + Q(table.RejectedQuantityColumn) + " = @1, "
                + Q(table.CompletedOutsourcedQuantityColumn) + " = @2, " + Q(table.RejectedOutsourcedQuantityColumn) + " = @3 WHERE "
                + Q(table.DocumentAbsoluteEntrySBOColumn) + " = @4 AND " + Q(table.LineNumberSBOColumn) + " = @5",
                line[table.CompletedQuantityColumn.ColumnName], line[table.RejectedQuantityColumn.ColumnName], line[table.CompletedOutsourcedQuantityColumn.ColumnName],
                line[table.RejectedOutsourcedQuantityColumn.ColumnName], line.DocumentAbsoluteEntrySBO, line.LineNumberSBO));
        }
    }
}
