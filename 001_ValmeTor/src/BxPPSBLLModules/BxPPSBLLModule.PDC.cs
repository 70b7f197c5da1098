// Shop floor data collection: PDC bookings and the quantities, serial and batch numbers and
// operation parameters booked with them.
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
        /// <summary>
        /// This is the sort every booking query uses: posting date, then posting time, then Code as
        /// a tie-breaker, so bookings with the same date and time still come in a fixed order.
        /// PDCBookingsQueryOpenJobsByEmployeeID relies on this order to find each key's latest
        /// booking.
        /// </summary>
        private static string BookingOrder(BxPPSDataSet.PDCBookingDataTable table)
        {
            return Q(table.PostingDateColumn) + ", " + Q(table.PostingTimeColumn) + ", " + Q(table.CodeColumn);
        }

        public BxPPSDataSet.PDCBookingRow PDCBookingGetByCode(BxDBConnectionParams dbParams, string code)
        {
            BxPPSDataSet.PDCBookingDataTable table = new BxPPSDataSet.PDCBookingDataTable();
            // Takes the first row whose Code equals code, passed as @0; no order is needed.
            return First<BxPPSDataSet.PDCBookingRow>(Fill(dbParams, table, Q(table.CodeColumn) + " = @0", null, code));
        }

        /// <summary>Stores the booking row (a new one is added, a loaded one changed).</summary>
        public void PDCBookingUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingRow booking)
        {
            // An Unchanged row is marked Modified so Save sees a change, while Added and Modified
            // rows keep their state. DataRow.SetModified throws unless the row is Unchanged, which
            // is why the state is checked first.
            if (booking.RowState == DataRowState.Unchanged)
                booking.SetModified();
            // The whole table the row belongs to is saved, so other changed rows in that table are
            // stored in the same call.
            InTransaction(dbParams, tx => Save(tx, booking.Table));
        }

        /// <summary>The bookings of the order, oldest first; undone bookings only with <paramref name="includeUndone"/>.</summary>
        public BxPPSDataSet.PDCBookingDataTable PDCBookingsQueryByProdOrderDocEntry(BxDBConnectionParams dbParams, int docEntry, bool includeUndone)
        {
            BxPPSDataSet.PDCBookingDataTable table = new BxPPSDataSet.PDCBookingDataTable();
            // With includeUndone the second condition is null, so undone bookings stay in the
            // result.
            return Fill(dbParams, table, And(Q(table.ProductionOrderDocEntryColumn) + " = @0", includeUndone ? null : NotUndone(table)), BookingOrder(table), docEntry);
        }

        /// <summary>The order's bookings by operation, then time.</summary>
        public BxPPSDataSet.PDCBookingDataTable PDCBookingsQueryByProdOrderDocEntrySorted(BxDBConnectionParams dbParams, int docEntry, bool includeUndone)
        {
            BxPPSDataSet.PDCBookingDataTable table = new BxPPSDataSet.PDCBookingDataTable();
            // Rows are sorted by operation ID first, then by the usual booking order within each
            // operation.
            return Fill(dbParams, table, And(Q(table.ProductionOrderDocEntryColumn) + " = @0", includeUndone ? null : NotUndone(table)),
                Q(table.ProductionOrderOperationIDColumn) + ", " + BookingOrder(table), docEntry);
        }

        public BxPPSDataSet.PDCBookingDataTable PDCBookingsQueryByProdOrderOperationCode(BxDBConnectionParams dbParams, string operationID, bool includeUndone)
        {
            BxPPSDataSet.PDCBookingDataTable table = new BxPPSDataSet.PDCBookingDataTable();
            return Fill(dbParams, table, And(Q(table.ProductionOrderOperationIDColumn) + " = @0", includeUndone ? null : NotUndone(table)), BookingOrder(table), operationID);
        }

        private static string NotUndone(BxPPSDataSet.PDCBookingDataTable table)
        {
            // A null flag counts as 'N', so only rows flagged 'Y' are treated as undone.
            return "COALESCE(" + Q(table.IsUndoneColumn) + ", 'N') <> 'Y'";
        }

        /// <summary>
        /// The employee's open jobs: for each operation and work center the employee's last booking
        /// when that booking started the work (posting code start of setup, job or teardown) and is
        /// not undone.
        /// </summary>
        public BxPPSDataSet.PDCBookingDataTable PDCBookingsQueryOpenJobsByEmployeeID(BxDBConnectionParams dbParams, int employeeID)
        {
            BxPPSDataSet.PDCBookingDataTable table = new BxPPSDataSet.PDCBookingDataTable();
            // Undone bookings are dropped before the latest booking is picked. If a stop booking
            // is undone, the start booking before it becomes the latest again and counts as an
            // open job.
            Fill(dbParams, table, And(Q(table.EmployeeIDColumn) + " = @0", NotUndone(table)), BookingOrder(table), employeeID);
            Dictionary<string, BxPPSDataSet.PDCBookingRow> last = new Dictionary<string, BxPPSDataSet.PDCBookingRow>();
            foreach (BxPPSDataSet.PDCBookingRow row in table)
                last[row.ProductionOrderOperationID + "\u0001" + row.WorkCenter] = row;
            // The loop runs over a ToList copy because rows are deleted inside it. ContainsValue
            // compares DataRow references, so a row survives only if it is its key's latest
            // booking and its posting code starts work.
            foreach (BxPPSDataSet.PDCBookingRow row in table.Cast<BxPPSDataSet.PDCBookingRow>().ToList())
                if (!last.ContainsValue(row) || !IsStartPostingCode(row.PostingCode))
                    row.Delete();
            // AcceptChanges removes the rows marked Deleted, so the caller gets only the open jobs
            // and no pending deletions.
            table.AcceptChanges();
            return table;
        }

        private static bool IsStartPostingCode(object postingCode)
        {
            // Enum.GetName returns null for a value that is not a member of the enum. That null
            // becomes "" and never matches.
            string name = Enum.GetName(typeof(BxPPSDataSet.VVPDCPostingCodeEnum), postingCode) ?? "";
            // This is a case-insensitive substring test on the member name: any name containing
            // Start, Resum or Begin counts as starting work.
            return new[] { "Start", "Resum", "Begin" }.Any(part => name.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public BxPPSDataSet.PDCMaterialQuantitiesDataTable PDCMaterialQuantitiesQueryByBookingCode(BxDBConnectionParams dbParams, string bookingCode)
        {
            // Wraps the single code in a list for the plural query.
            return PDCMaterialQuantitiesQueryByBookingCodes(dbParams, new List<string> { bookingCode });
        }

        public BxPPSDataSet.PDCMaterialQuantitiesDataTable PDCMaterialQuantitiesQueryByBookingCodes(BxDBConnectionParams dbParams, IEnumerable<string> bookingCodes)
        {
            BxPPSDataSet.PDCMaterialQuantitiesDataTable table = new BxPPSDataSet.PDCMaterialQuantitiesDataTable();
            // The booking code column is found by the name "BookingCode". bookingCodes must not be
            // null, and rows are sorted by Code.
            return Fill(dbParams, table, Q(table.Columns["BookingCode"]) + " IN (@0)", Q(table.CodeColumn), bookingCodes.ToList());
        }

        public BxPPSDataSet.PDCProductQuantitiesDataTable PDCProductQuantitiesQueryByBookingCode(BxDBConnectionParams dbParams, string bookingCode)
        {
            return PDCProductQuantitiesQueryByBookingCodes(dbParams, new List<string> { bookingCode });
        }

        public BxPPSDataSet.PDCProductQuantitiesDataTable PDCProductQuantitiesQueryByBookingCodes(BxDBConnectionParams dbParams, IEnumerable<string> bookingCodes)
        {
            BxPPSDataSet.PDCProductQuantitiesDataTable table = new BxPPSDataSet.PDCProductQuantitiesDataTable();
            return Fill(dbParams, table, Q(table.Columns["BookingCode"]) + " IN (@0)", Q(table.CodeColumn), bookingCodes.ToList());
        }

        /// <summary>The serial and batch numbers of the booking, for materials and/or products, of one line unless the line id is empty.</summary>
        public BxPPSDataSet.PDCSerialBatchDataTable PDCSerialBatchQueryForPDCBookingCode(BxDBConnectionParams dbParams, string bookingCode, bool forMaterials, bool forProducts, string lineID)
        {
            BxPPSDataSet.PDCSerialBatchDataTable table = new BxPPSDataSet.PDCSerialBatchDataTable();
            // When both flags are set there is no kind condition. Materials only requires the flag
            // 'Y', and products only requires a flag other than 'Y', with null counting as 'N'.
            // With neither flag, "1 = 0" returns no rows.
            string kind = forMaterials && forProducts ? null : forMaterials ? Q(table.IsForMaterialColumn) + " = 'Y'" : forProducts ? "COALESCE(" + Q(table.IsForMaterialColumn) + ", 'N') <> 'Y'" : "1 = 0";
            int lineNumber;
            // lineID is used only when it parses as an int; null, empty or non-numeric text drops
            // the line filter. TryParse then leaves lineNumber at 0, which is still passed as @1
            // but referred to by no condition.
            string line = int.TryParse(lineID, out lineNumber) ? Q(table.ProductionOrderProductMaterialLineIDColumn) + " = @1" : null;
            return Fill(dbParams, table, And(Q(table.BookingCodeColumn) + " = @0", kind, line), Q(table.CodeColumn), bookingCode, lineNumber);
        }
        public BxPPSDataSet.PDCOperationParametersDataTable PDCOperationParametersGetByPDCBookings(BxDBConnectionParams dbParams, IEnumerable<string> bookingCodes)
        {
            BxPPSDataSet.PDCOperationParametersDataTable table = new BxPPSDataSet.PDCOperationParametersDataTable();
            // Reads the parameter rows of all the listed bookings, ordered by Code; bookingCodes
            // must not be null.
            return Fill(dbParams, table, Q(table.PDCBookingCodeColumn) + " IN (@0)", Q(table.CodeColumn), bookingCodes.ToList());
        }

        /// <summary>Stores the operation parameter values booked (new ones added, loaded ones changed).</summary>
        public void PDCOperationParametersCreateOrUpdate(BxDBConnectionParams dbParams, BxPPSDataSet.PDCOperationParametersDataTable parameters)
        {
            // Saves the whole parameter table with the transaction that InTransaction provides.
            InTransaction(dbParams, tx => Save(tx, parameters));
        }
        /// <summary>
        /// The order's bookings whose inventory transactions are not done yet (neither created in the
        /// company nor found to need none); undone bookings only with <paramref name="includeUndone"/>.
        /// </summary>
        public BxPPSDataSet.PDCBookingDataTable PDCBookingsQueryNonProcessedByProdOrderDocEntry(BxDBConnectionParams dbParams, int docEntry, bool includeUndone)
        {
            BxPPSDataSet.PDCBookingDataTable table = new BxPPSDataSet.PDCBookingDataTable();
            // These states count as done, and the list goes in as @1 of a NOT IN. A booking with
            // no state is compared as -1, so it is returned as not processed.
            List<BxPPSDataSet.VVPDCProcessStateEnum> done = new List<BxPPSDataSet.VVPDCProcessStateEnum> { BxPPSDataSet.VVPDCProcessStateEnum.InventoryTransactionCreatedInSAP, BxPPSDataSet.VVPDCProcessStateEnum.NoInventoryTransacted, BxPPSDataSet.VVPDCProcessStateEnum.P01Processed, BxPPSDataSet.VVPDCProcessStateEnum.P03OK };
            return Fill(dbParams, table, And(Q(table.ProductionOrderDocEntryColumn) + " = @0", "COALESCE(" + Q(table.InventoryProcessStateColumn) + ", -1) NOT IN (@1)", includeUndone ? null : NotUndone(table)), BookingOrder(table), docEntry, done);
        }
    }
}
