// The company's batch and serial numbers, employees and their absences as the shop floor reads
// them, the inventory cycles, and the documents issued or transferred for an outsourcing
// purchase order. The stand-in company keeps batch quantities per item only (no warehouse
// split) and no serial or batch allocations of documents.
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
        /// <summary>The batch of the item, or null; with <paramref name="withStock"/> true only when some of it is in stock.</summary>
        public BxPPSDataSet.BatchNumbersRow BatchNumberGet(BxDBConnectionParams dbParams, string batchNumber, string itemCode, bool? withStock, string warehouseCode = null)
        {
            BxPPSDataSet.BatchNumbersDataTable table = BatchNumbersQueryByItemCodeAndBatchNumberAndWarehouse(dbParams, itemCode, batchNumber, warehouseCode, withStock != true, false);
            return First<BxPPSDataSet.BatchNumbersRow>(table);
        }

        public BxPPSDataSet.BatchNumbersDataTable BatchNumbersQueryByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            return BatchNumbersQueryByItemCodeAndBatchNumberAndWarehouse(dbParams, itemCode, null, null, true, false);
        }

        /// <summary>
        /// The batches of the item (of one batch number unless it is empty), the empty ones only with
        /// <paramref name="includeEmpty"/>; with <paramref name="withAllocated"/> the quantity of each
        /// already booked by not undone shop floor bookings is set as its allocated quantity.
        /// </summary>
        public BxPPSDataSet.BatchNumbersDataTable BatchNumbersQueryByItemCodeAndBatchNumberAndWarehouse(BxDBConnectionParams dbParams, string itemCode, string batchNumber, string warehouseCode, bool includeEmpty, bool withAllocated)
        {
            BxPPSDataSet.BatchNumbersDataTable table = new BxPPSDataSet.BatchNumbersDataTable();
            Fill(dbParams, table, And(Q(table.ItemCodeSBOColumn) + " = @0", string.IsNullOrEmpty(batchNumber) ? null : Q(table.BatchNumberSBOColumn) + " = @1",
                includeEmpty ? null : Q(table.QuantitySBOColumn) + " > 0"), Q(table.BatchNumberSBOColumn), itemCode, batchNumber);
            if (withAllocated)
            {
                BxPPSDataSet.PDCSerialBatchDataTable booked = new BxPPSDataSet.PDCSerialBatchDataTable();
                BxPPSDataSet.PDCBookingDataTable bookings = new BxPPSDataSet.PDCBookingDataTable();
                Fill(dbParams, booked, And(Q(booked.ItemCodeColumn) + " = @0", Q(booked.BookingCodeColumn) + " IN (SELECT " + Q(bookings.CodeColumn) + " FROM " + Q(bookings) + " WHERE " + NotUndone(bookings) + ")"), null, itemCode);
                foreach (BxPPSDataSet.BatchNumbersRow batch in table)
                    batch.AllocatedQuantityTrans = booked.Cast<BxPPSDataSet.PDCSerialBatchRow>().Where(b => b.SerialBatchNo == Convert.ToString(batch[table.BatchNumberSBOColumn]) && !b.IsNull(booked.QuantityColumn)).Sum(b => b.Quantity);
                table.AcceptChanges();
            }
            return table;
        }

        /// <summary>The item's batches of the batch numbers (all when none given), empty ones only with <paramref name="includeEmpty"/>.</summary>
        public BxPPSDataSet.BatchNumbersDataTable BatchNumbersQueryByItemCodeAndBatchNumbersAndWarehouse(BxDBConnectionParams dbParams, string itemCode, List<string> batchNumbers, string warehouseCode, bool includeEmpty)
        {
            BxPPSDataSet.BatchNumbersDataTable table = new BxPPSDataSet.BatchNumbersDataTable();
            return Fill(dbParams, table, And(Q(table.ItemCodeSBOColumn) + " = @0", batchNumbers == null || batchNumbers.Count == 0 ? null : Q(table.BatchNumberSBOColumn) + " IN (@1)",
                includeEmpty ? null : Q(table.QuantitySBOColumn) + " > 0"), Q(table.BatchNumberSBOColumn), itemCode, batchNumbers);
        }

        public BxPPSDataSet.SerialNumbersRow SerialNumberGet(BxDBConnectionParams dbParams, string serialNumber, string itemCode)
        {
            BxPPSDataSet.SerialNumbersDataTable table = new BxPPSDataSet.SerialNumbersDataTable();
            return First<BxPPSDataSet.SerialNumbersRow>(Fill(dbParams, table, And("[ItemCode] = @0", Q(table.InternalSerialNumberSBOColumn) + " = @1"), null, itemCode, serialNumber));
        }

        /// <summary>The item's serial numbers; those booked by a not undone shop floor booking are marked allocated and left out unless <paramref name="includeUnavailable"/>.</summary>
        public BxPPSDataSet.SerialNumbersDataTable SerialNumbersQueryByItemCode(BxDBConnectionParams dbParams, string itemCode, bool includeUnavailable)
        {
            BxPPSDataSet.SerialNumbersDataTable table = new BxPPSDataSet.SerialNumbersDataTable();
            Fill(dbParams, table, "[ItemCode] = @0", Q(table.InternalSerialNumberSBOColumn), itemCode);
            BxPPSDataSet.PDCSerialBatchDataTable booked = new BxPPSDataSet.PDCSerialBatchDataTable();
            BxPPSDataSet.PDCBookingDataTable bookings = new BxPPSDataSet.PDCBookingDataTable();
            Fill(dbParams, booked, And(Q(booked.ItemCodeColumn) + " = @0", Q(booked.IsSerialNumberColumn) + " = 'Y'", Q(booked.BookingCodeColumn) + " IN (SELECT " + Q(bookings.CodeColumn) + " FROM " + Q(bookings) + " WHERE " + NotUndone(bookings) + ")"), null, itemCode);
            HashSet<string> allocated = new HashSet<string>(booked.Cast<BxPPSDataSet.PDCSerialBatchRow>().Select(b => b.SerialBatchNo));
            foreach (BxPPSDataSet.SerialNumbersRow serial in table.Cast<BxPPSDataSet.SerialNumbersRow>().ToList())
            {
                serial.IsAllocatedTrans = allocated.Contains(Convert.ToString(serial[table.InternalSerialNumberSBOColumn]));
                if (serial.IsAllocatedTrans && !includeUnavailable)
                    serial.Delete();
            }
            table.AcceptChanges();
            return table;
        }

        public BxPPSDataSet.SerialNumbersDataTable SerialNumbersQueryByItemCodeAndWarehouse(BxDBConnectionParams dbParams, string itemCode, string warehouseCode, bool includeUnavailable)
        {
            return SerialNumbersQueryByItemCode(dbParams, itemCode, includeUnavailable);
        }

        /// <summary>The batch numbers and quantities allocated to the document's lines (of one line unless it is negative), by line number.</summary>
        public BxDictionary<int, List<KeyValuePair<string, decimal>>> BatchNumberQueryAllocatedForDocument(BxDBConnectionParams dbParams, int docEntry, int lineNumber, int docType)
        {
            return new BxDictionary<int, List<KeyValuePair<string, decimal>>>();
        }

        /// <summary>The serial numbers allocated to the document's lines (of one line unless it is negative), by line number.</summary>
        public BxDictionary<int, List<KeyValuePair<string, decimal>>> SerialNumberQueryAllocatedForDocument(BxDBConnectionParams dbParams, int docEntry, int lineNumber, int docType)
        {
            return new BxDictionary<int, List<KeyValuePair<string, decimal>>>();
        }

        /// <summary>The employee with the badge (the employee number), or null.</summary>
        public BxPPSDataSet.EmployeesRow EmployeeGetByBadgeID(BxDBConnectionParams dbParams, int badgeID)
        {
            BxPPSDataSet.EmployeesDataTable table = new BxPPSDataSet.EmployeesDataTable();
            return First<BxPPSDataSet.EmployeesRow>(Fill(dbParams, table, Q(table.EmployeeIDSBOColumn) + " = @0", null, badgeID));
        }

        /// <summary>The employee's absence that covers the moment, or null.</summary>
        public BxPPSDataSet.EmployeeAbsenceInformationRow EmployeeAbsenceInformationGetByEmployeeDateAndTime(BxDBConnectionParams dbParams, int employeeID, DateTime at)
        {
            BxPPSDataSet.EmployeeAbsenceInformationDataTable table = new BxPPSDataSet.EmployeeAbsenceInformationDataTable();
            return First<BxPPSDataSet.EmployeeAbsenceInformationRow>(Fill(dbParams, table, "[empID] = @0 AND [FromDate] <= @1 AND ([ToDate] IS NULL OR [ToDate] >= @2)", "[FromDate] DESC", employeeID, at, at.Date));
        }

        /// <summary>
        /// Whether the employee books attendance: under the employee's shift plan, or the default
        /// attendance model when the employee has none; <paramref name="shiftPlan"/> names it.
        /// </summary>
        public bool AttendanceLogIsEmployeeCanBook(BxDBConnectionParams dbParams, int employeeID, string defaultAttendanceModel, out string shiftPlan)
        {
            BxPPSDataSet.EmployeesRow employee = EmployeeGetByBadgeID(dbParams, employeeID);
            shiftPlan = employee == null ? null : employee.IsNull(employee.Table.Columns["ShiftPlan"]) || employee.ShiftPlan.Length == 0 ? defaultAttendanceModel : employee.ShiftPlan;
            return !string.IsNullOrEmpty(shiftPlan) && ShiftPlanGetByCode(dbParams, shiftPlan) != null;
        }

        public BxPPSDataSet.InventoryCyclesRow InventoryCyclesGetByKey(BxDBConnectionParams dbParams, int code)
        {
            return First<BxPPSDataSet.InventoryCyclesRow>(Fill(dbParams, new BxPPSDataSet.InventoryCyclesDataTable(), "[Code] = @0", null, code));
        }

        /// <summary>The goods issues made for the outsourcing purchase order (their comment names it), with their lines.</summary>
        public BxPPSDataSet.GoodsIssueDataTable GoodsIssueQueryForPurchaseOrderDocNumber(BxDBConnectionParams dbParams, int purchaseOrderDocNum, out BxPPSDataSet.GoodsIssueRowsDataTable lines)
        {
            BxPPSDataSet.GoodsIssueDataTable table = new BxPPSDataSet.GoodsIssueDataTable();
            Fill(dbParams, table, "[Comments] LIKE @0", Q(table.DocEntrySBOColumn), OutsourcingComment(purchaseOrderDocNum));
            lines = new BxPPSDataSet.GoodsIssueRowsDataTable();
            Fill(dbParams, lines, Q(lines.DocEntrySBOColumn) + " IN (@0)", Q(lines.DocEntrySBOColumn) + ", [LineNum]", table.Cast<BxPPSDataSet.GoodsIssueRow>().Select(r => r.DocEntrySBO).ToList());
            return table;
        }

        /// <summary>The stock transfers made for the outsourcing purchase order (their comment names it), with their lines.</summary>
        public BxPPSDataSet.InventoryTransferDataTable InventoryTransferQueryForPurchaseOrderDocNumber(BxDBConnectionParams dbParams, int purchaseOrderDocNum, out BxPPSDataSet.InventoryTransferRowsDataTable lines)
        {
            BxPPSDataSet.InventoryTransferDataTable table = new BxPPSDataSet.InventoryTransferDataTable();
            Fill(dbParams, table, "[Comments] LIKE @0", Q(table.DocEntrySBOColumn), OutsourcingComment(purchaseOrderDocNum));
            lines = new BxPPSDataSet.InventoryTransferRowsDataTable();
            Fill(dbParams, lines, Q(lines.DocEntrySBOColumn) + " IN (@0)", Q(lines.DocEntrySBOColumn) + ", [LineNum]", table.Cast<BxPPSDataSet.InventoryTransferRow>().Select(r => r.DocEntrySBO).ToList());
            return table;
        }

        /// <summary>The goods issues with the doc entries, with their lines.</summary>
        public BxPPSDataSet.GoodsIssueDataTable GoodsIssueQueryByDocEntries(BxDBConnectionParams dbParams, List<int> docEntries, out BxPPSDataSet.GoodsIssueRowsDataTable lines)
        {
            BxPPSDataSet.GoodsIssueDataTable table = new BxPPSDataSet.GoodsIssueDataTable();
            Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " IN (@0)", Q(table.DocEntrySBOColumn), docEntries);
            lines = new BxPPSDataSet.GoodsIssueRowsDataTable();
            Fill(dbParams, lines, Q(lines.DocEntrySBOColumn) + " IN (@0)", Q(lines.DocEntrySBOColumn) + ", [LineNum]", docEntries);
            return table;
        }

        /// <summary>The stock transfers with the doc entries, with their lines.</summary>
        public BxPPSDataSet.InventoryTransferDataTable InventoryTransferQueryByDocEntries(BxDBConnectionParams dbParams, List<int> docEntries, out BxPPSDataSet.InventoryTransferRowsDataTable lines)
        {
            BxPPSDataSet.InventoryTransferDataTable table = new BxPPSDataSet.InventoryTransferDataTable();
            Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " IN (@0)", Q(table.DocEntrySBOColumn), docEntries);
            lines = new BxPPSDataSet.InventoryTransferRowsDataTable();
            Fill(dbParams, lines, Q(lines.DocEntrySBOColumn) + " IN (@0)", Q(lines.DocEntrySBOColumn) + ", [LineNum]", docEntries);
            return table;
        }

        /// <summary>The LIKE pattern of the comment of the inventory documents made for a purchase order (see <see cref="OutsourcingDocumentComment"/>).</summary>
        private static string OutsourcingComment(int purchaseOrderDocNum)
        {
            return "%" + OutsourcingDocumentComment(purchaseOrderDocNum, "") + "%";
        }

        /// <summary>The comment that ties an inventory document to the outsourcing purchase order it was made for.</summary>
        internal static string OutsourcingDocumentComment(int purchaseOrderDocNum, string text)
        {
            return "[PO " + purchaseOrderDocNum + "]" + (string.IsNullOrEmpty(text) ? "" : " " + text);
        }
    }
}
