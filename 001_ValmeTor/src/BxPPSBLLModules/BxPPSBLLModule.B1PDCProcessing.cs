// Shop floor data collection: creating a booking with its quantities, posting its inventory
// transactions (goods issue of the materials used, receipt of the products made) through the
// DI API, undoing a booking by an adjusting one, changing booked batch numbers, and the
// administration's queries.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>
        /// The quantities a booking books, worked out from the operation: each material of its
        /// milestone group is used as its base quantity per piece times the pieces made (good and
        /// rejected), each product is made as its base quantity times the good and rejected pieces.
        /// No serial or batch numbers are chosen.
        /// </summary>
        public void PDCBookingGenerateQuantities(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingRow booking, out BxPPSDataSet.PDCSerialBatchDataTable serialBatches,
            out BxPPSDataSet.PDCMaterialQuantitiesDataTable materials, out BxPPSDataSet.PDCProductQuantitiesDataTable products)
        {
            serialBatches = BxPPSDataSet.Me.NewPDCSerialBatchDataTable();
            materials = BxPPSDataSet.Me.NewPDCMaterialQuantitiesDataTable();
            products = BxPPSDataSet.Me.NewPDCProductQuantitiesDataTable();
            // A null completed or rejected quantity counts as zero, so a booking with only
            // rejected pieces still books materials and products.
            decimal good = booking.IsNull(booking.Table.Columns["CompletedQuantity"]) ? 0m : booking.CompletedQuantity;
            decimal rejected = booking.IsNull(booking.Table.Columns["RejectedQuantity"]) ? 0m : booking.RejectedQuantity;
            // When nothing was made or rejected, the three tables go back empty and the order
            // lines are not queried at all.
            if (good == 0m && rejected == 0m)
                return;
            // Each material line of the operation's milestone group becomes one row; its Code is
            // TEMP_CODE until it is stored, and its booking code is set later by CreateAndProcess.
            foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in MaterialsGetAllMilestonedForProdOrderOperationAndPDCBooking(dbParams, booking))
            {
                BxPPSDataSet.PDCMaterialQuantitiesRow row = materials.NewPDCMaterialQuantitiesRow();
                row.Code = TEMP_CODE;
                row.MaterialCode = line.ItemNoSBO;
                row.MaterialType = line.RowType;
                row[materials.ProductionOrderMaterialLineIDColumn] = line.BxID;
                row["ProductionOrderOperationID"] = booking.ProductionOrderOperationID;
                // Used quantity is base quantity per piece times all pieces made, good or
                // rejected: base 0.5, good 10 and rejected 2 give 0.5 × 12 = 6. The base quantity
                // keeps its sign, so a negative base gives a negative used quantity, which Process
                // posts as a receipt rather than an issue.
                row.UsedQuantity = line.BaseQuantitySBO * (good + rejected);
                materials.AddPDCMaterialQuantitiesRow(row);
            }
            foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in ProductsGetAllMilestonedForProdOrderOperationAndPDCBooking(dbParams, booking))
            {
                BxPPSDataSet.PDCProductQuantitiesRow row = products.NewPDCProductQuantitiesRow();
                row.Code = TEMP_CODE;
                row.ProductCode = line.ItemNoSBO;
                row[products.ProductionOrderProductLineIDColumn] = line.BxID;
                row["ProductionOrderOperationID"] = booking.ProductionOrderOperationID;
                // Math.Abs makes a product line with a negative base quantity still yield positive
                // quantities: base -2, good 3 and rejected 1 give completed 6 and rejected 2.
                row.CompletedQuantity = Math.Abs(line.BaseQuantitySBO) * good;
                row.RejectedQuantity = Math.Abs(line.BaseQuantitySBO) * rejected;
                products.AddPDCProductQuantitiesRow(row);
            }
        }

        /// <summary>
        /// Stores the new booking with its serial and batch numbers, material and product
        /// quantities, updates the operation's statistics and posts the inventory transactions;
        /// <paramref name="processInfo"/> gets what the posting reported, <paramref name="bookingCode"/>
        /// the new booking's code. An end of operation frees the operation's allocations.
        /// </summary>
        public bool PDCBookingCreateAndProcess(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingRow booking, BxPPSDataSet.PDCSerialBatchDataTable serialBatches,
            BxPPSDataSet.PDCMaterialQuantitiesDataTable materials, BxPPSDataSet.PDCProductQuantitiesDataTable products, ref string processInfo, ref string bookingCode,
            FreeAllocationForOperationDelegate freeAllocations)
        {
            string issueNumber, receiptNumber, message;
            // The document numbers are not passed on by this overload; only the success flag, the
            // booking's code as stored and the posting message are.
            bool done = CreateAndProcess(dbParams, booking, serialBatches, materials, products, freeAllocations, out receiptNumber, out issueNumber, out message);
            bookingCode = booking.Code;
            processInfo = message;
            return done;
        }

        /// <summary>As the other overload; gives the document numbers of the receipt and the goods issue posted (empty when none).</summary>
        public bool PDCBookingCreateAndProcess(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingRow booking, BxPPSDataSet.PDCSerialBatchDataTable serialBatches,
            BxPPSDataSet.PDCMaterialQuantitiesDataTable materials, BxPPSDataSet.PDCProductQuantitiesDataTable products, out string receiptNumber, out string goodsIssueNumber,
            Action<BxPPSDataObjectSet.ProductionOrderOperationObjectRow> freeAllocations)
        {
            string message;
            // The action is wrapped in the delegate type the shared path expects; a null action
            // stays null, and then no allocations are freed.
            return CreateAndProcess(dbParams, booking, serialBatches, materials, products, freeAllocations == null ? null : new FreeAllocationForOperationDelegate(freeAllocations),
                out receiptNumber, out goodsIssueNumber, out message);
        }

        private bool CreateAndProcess(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingRow booking, BxPPSDataSet.PDCSerialBatchDataTable serialBatches,
            BxPPSDataSet.PDCMaterialQuantitiesDataTable materials, BxPPSDataSet.PDCProductQuantitiesDataTable products, FreeAllocationForOperationDelegate freeAllocations,
            out string receiptNumber, out string goodsIssueNumber, out string message)
        {
            // A detached row is added to its own table first, so Save inserts it as a new row.
            if (booking.RowState == DataRowState.Detached)
                ((BxPPSDataSet.PDCBookingDataTable)booking.Table).AddPDCBookingRow(booking);
            // An empty or null code is replaced by TEMP_CODE, the same placeholder the quantity
            // rows get.
            if (booking.IsNull(booking.Table.Columns["Code"]) || booking.Code.Length == 0)
                booking.Code = TEMP_CODE;
            // The state is reset to Unprocessed so Process does not skip the booking, even when
            // the row was copied from one already marked processed.
            booking.InventoryProcessState = BxPPSDataSet.VVPDCProcessStateEnum.Unprocessed;
            // The booking and its child rows are stored in one transaction. The booking is saved
            // first, so the child rows take booking.Code as it stands after that save.
            InTransaction(dbParams, tx =>
            {
                Save(tx, booking.Table);
                foreach (DataTable table in new DataTable[] { serialBatches, materials, products })
                {
                    if (table == null)
                        continue;
                    // Deleted rows are skipped because their values cannot be written. Unchanged
                    // rows are switched to Added so they are inserted under this booking, not left
                    // out as already stored.
                    foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted))
                    {
                        row["BookingCode"] = booking.Code;
                        if (row.RowState == DataRowState.Unchanged)
                            row.SetAdded();
                    }
                    Save(tx, table);
                }
            });
            // Statistics are recalculated before posting, so they include the booking even when
            // the inventory posting fails.
            ProdOrderOperationRecalculateStatistics(dbParams, booking.ProductionOrderOperationID, true, true);
            message = null;
            // One try and no wait; the stored process state and error let a later
            // PDCBookingProcess call try again.
            bool done = Process(dbParams, booking, ref message, 1, 0, out receiptNumber, out goodsIssueNumber);
            // Allocations are freed whether or not the posting succeeded.
            FreeAllocationsAtEnd(dbParams, booking, freeAllocations);
            return done;
        }

        private void FreeAllocationsAtEnd(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingRow booking, FreeAllocationForOperationDelegate freeAllocations)
        {
            // Only an end-of-operation booking with a delegate frees anything, and only when the
            // operation is found.
            if (freeAllocations != null && booking.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.EndOfOperation)
            {
                BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = ProdOrderOperationGetByCode(dbParams, booking.ProductionOrderOperationID);
                if (operation != null)
                    freeAllocations(operation);
            }
        }

        /// <summary>
        /// Posts the booking's inventory transactions when they are not posted yet: a goods issue of
        /// the materials used and a receipt of the products made (goods taken back and products
        /// reversed for a negative, adjusting booking), trying up to <paramref name="tries"/> times
        /// <paramref name="waitMilliseconds"/> apart. The booking's process state, date, time and
        /// error are stored; an error's text is added to <paramref name="message"/>. An end of
        /// operation frees the operation's allocations.
        /// </summary>
        public bool PDCBookingProcess(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingRow booking, ref string message, FreeAllocationForOperationDelegate freeAllocations, int tries, int waitMilliseconds)
        {
            string receipt, issue;
            bool done = Process(dbParams, booking, ref message, tries, waitMilliseconds, out receipt, out issue);
            FreeAllocationsAtEnd(dbParams, booking, freeAllocations);
            return done;
        }

        /// <summary>
        /// These states count as done: Process returns true for them without posting again, and the
        /// rejected-batch query reports them as a success.
        /// </summary>
        private static readonly BxPPSDataSet.VVPDCProcessStateEnum[] ProcessedStates =
        {
            BxPPSDataSet.VVPDCProcessStateEnum.InventoryTransactionCreatedInSAP, BxPPSDataSet.VVPDCProcessStateEnum.NoInventoryTransacted
        };

        private bool Process(BxDBConnectionParams dbParams, BxPPSDataSet.PDCBookingRow booking, ref string message, int tries, int waitMilliseconds, out string receiptNumber, out string goodsIssueNumber)
        {
            receiptNumber = goodsIssueNumber = "";
            // A null process state is treated as not processed, so the posting goes ahead.
            if (!booking.IsNull(booking.Table.Columns["InventoryProcessState"]) && ProcessedStates.Contains(booking.InventoryProcessState))
                return true;
            // Quantities are read back from the database by booking code, so only rows already
            // stored under this booking are posted.
            BxPPSDataSet.PDCMaterialQuantitiesDataTable materials = PDCMaterialQuantitiesQueryByBookingCode(dbParams, booking.Code);
            BxPPSDataSet.PDCProductQuantitiesDataTable products = PDCProductQuantitiesQueryByBookingCode(dbParams, booking.Code);
            BxPPSDataObjectSet.ProductionOrders_LinesObjectList lines = ProdOrderLinesQueryByDocEntry(dbParams, booking.ProductionOrderDocEntry);
            BxPPSDataObjectSet.ProductionOrdersObjectRow order = ProdOrderGetByDocEntry(dbParams, booking.ProductionOrderDocEntry);
            // Warehouse for a line: the order line's own warehouse if it has one, else the order's
            // warehouse, else null when the order is not found either.
            Func<string, string> warehouseOf = bxID =>
            {
                BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line = lines.FindRowByBxID(bxID);
                return line != null && !string.IsNullOrEmpty(line.WarehouseSBO) ? line.WarehouseSBO : order == null ? null : order.WarehouseSBO;
            };
            List<DocumentLine> issued = new List<DocumentLine>(), received = new List<DocumentLine>();
            // The sign picks the document. A positive used quantity is issued; a negative one, as
            // on an adjusting booking, is received back as its absolute value, so -6 becomes a
            // receipt line of 6. Null and zero quantities give no line.
            foreach (BxPPSDataSet.PDCMaterialQuantitiesRow m in materials.Cast<BxPPSDataSet.PDCMaterialQuantitiesRow>().Where(m => !m.IsNull(materials.UsedQuantityColumn) && m.UsedQuantity != 0))
                (m.UsedQuantity > 0 ? issued : received).Add(new DocumentLine(m.MaterialCode, Math.Abs(m.UsedQuantity), warehouseOf(Convert.ToString(m[materials.ProductionOrderMaterialLineIDColumn]))));
            foreach (BxPPSDataSet.PDCProductQuantitiesRow p in products)
            {
                // Completed and rejected pieces are summed. A positive total is received and a
                // negative one is issued: completed -6 plus rejected -2 gives an issue line of 8.
                decimal quantity = (p.IsNull(products.CompletedQuantityColumn) ? 0m : p.CompletedQuantity) + (p.IsNull(products.RejectedQuantityColumn) ? 0m : p.RejectedQuantity);
                if (quantity != 0)
                    (quantity > 0 ? received : issued).Add(new DocumentLine(p.ProductCode, Math.Abs(quantity), warehouseOf(Convert.ToString(p[products.ProductionOrderProductLineIDColumn]))));
            }
            // The document comment names the booking and, when the order is found, its document
            // number; each document type adds its own prefix.
            string comments = "PDC " + booking.Code + (order == null ? "" : " / " + order.DocumentNumberSBO);
            string error = null;
            // At least one attempt is made even when tries is zero or negative.
            for (int attempt = 1; attempt <= Math.Max(1, tries); attempt++)
            {
                try
                {
                    int number;
                    // The number checks keep a document already added in an earlier attempt from
                    // being added again. If the issue succeeds and the receipt throws, the next
                    // attempt adds only the receipt.
                    if (issued.Count > 0 && goodsIssueNumber.Length == 0)
                    {
                        AddDocument(dbParams, SAPbobsCOM.BoObjectTypes.oInventoryGenExit, null, booking.PostingDate, DateTime.MinValue, BXPREFIX_InventoryManagementMaterialsIssue + comments, issued, out number);
                        goodsIssueNumber = number.ToString();
                    }
                    if (received.Count > 0 && receiptNumber.Length == 0)
                    {
                        AddDocument(dbParams, SAPbobsCOM.BoObjectTypes.oInventoryGenEntry, null, booking.PostingDate, DateTime.MinValue, BXPREFIX_InventoryManagementMainProductReceipt + comments, received, out number);
                        receiptNumber = number.ToString();
                    }
                    // Success clears an error left by an earlier attempt.
                    error = null;
                    break;
                }
                catch (Exception e)
                {
                    error = e.Message;
                    // There is no wait after the last attempt, or when no wait was asked for.
                    if (attempt < tries && waitMilliseconds > 0)
                        Thread.Sleep(waitMilliseconds);
                }
            }
            DateTime now = DateTime.Now;
            // A remaining error gives P01Processed. Success with no lines gives
            // NoInventoryTransacted, and success with at least one document gives
            // InventoryTransactionCreatedInSAP.
            booking.InventoryProcessState = error != null ? BxPPSDataSet.VVPDCProcessStateEnum.P01Processed
                : issued.Count + received.Count == 0 ? BxPPSDataSet.VVPDCProcessStateEnum.NoInventoryTransacted : BxPPSDataSet.VVPDCProcessStateEnum.InventoryTransactionCreatedInSAP;
            // The process time is kept to the minute only.
            booking.InventoryProcessDate = now.Date;
            booking.InventoryProcessTime = new BxTime(now.Hour, now.Minute);
            booking.InventoryProcessError = error ?? "";
            // An unchanged row is marked modified so Save writes the new state even when the row
            // was loaded with no pending edits.
            if (booking.RowState == DataRowState.Unchanged)
                booking.SetModified();
            InTransaction(dbParams, tx => Save(tx, booking.Table));
            // The error is added to any message the caller passed in, on a new line.
            if (error != null)
                message = string.IsNullOrEmpty(message) ? error : message + Environment.NewLine + error;
            return error == null;
        }

        /// <summary>
        /// Undoes the booking: it is marked undone (by the user, now, with the comment) and an
        /// adjusting booking with the negated quantities and durations is stored and posted, which
        /// takes its inventory transactions back; a booking never posted (its posting failed or not
        /// made yet) is done with, as its adjusting booking: neither is posted. False when the
        /// booking is not found, already undone, or the adjusting posting fails.
        /// </summary>
        public bool PDCBookingUndo(BxDBConnectionParams dbParams, string bookingCode, int userKey, string comment, out string adjustingBookingCode)
        {
            adjustingBookingCode = null;
            BxPPSDataSet.PDCBookingRow booking = PDCBookingGetByCode(dbParams, bookingCode);
            // A missing or already undone booking gives false and nothing is stored.
            if (booking == null || (!booking.IsNull(booking.Table.Columns["IsUndone"]) && booking.IsUndone))
                return false;
            DateTime now = DateTime.Now;
            BxPPSDataSet.PDCBookingDataTable table = (BxPPSDataSet.PDCBookingDataTable)booking.Table;
            BxPPSDataSet.PDCBookingRow adjusting = table.NewPDCBookingRow();
            // The adjusting booking copies every value of the original, then gets the placeholder
            // code and name and a link back to the original through OriginalBooking.
            adjusting.ItemArray = booking.ItemArray;
            adjusting.Code = adjusting.Name = TEMP_CODE;
            adjusting.OriginalBooking = booking.Code;
            // Quantities and durations are negated, so completed 10 becomes -10; null columns stay
            // null.
            foreach (string column in new[] { "CompletedQuantity", "RejectedQuantity", "MachineDuration", "PersonDuration" })
                if (!adjusting.IsNull(column))
                    adjusting[column] = -Convert.ToDecimal(adjusting[column]);
            // The adjusting booking is itself marked undone, so PDCBookingUndo refuses it just as
            // it refuses the original.
            adjusting.IsUndone = true;
            // Unprocessed, because the copy took over the original's posted state and Process
            // would otherwise skip it.
            adjusting.InventoryProcessState = BxPPSDataSet.VVPDCProcessStateEnum.Unprocessed;
            table.AddPDCBookingRow(adjusting);
            booking.IsUndone = true;
            booking.UndoDate = now.Date;
            booking.UndoTime = new BxTime(now.Hour, now.Minute);
            booking.UndoUser = userKey;
            booking.UndoComment = comment ?? "";
            // The original's material and product rows are read before the transaction; their
            // negated copies are stored under the adjusting booking.
            BxPPSDataSet.PDCMaterialQuantitiesDataTable materials = PDCMaterialQuantitiesQueryByBookingCode(dbParams, bookingCode);
            BxPPSDataSet.PDCProductQuantitiesDataTable products = PDCProductQuantitiesQueryByBookingCode(dbParams, bookingCode);
            BxPPSDataSet.PDCMaterialQuantitiesDataTable negatedMaterials = BxPPSDataSet.Me.NewPDCMaterialQuantitiesDataTable();
            BxPPSDataSet.PDCProductQuantitiesDataTable negatedProducts = BxPPSDataSet.Me.NewPDCProductQuantitiesDataTable();
            InTransaction(dbParams, tx =>
            {
                // One save stores the new adjusting row and the edited original. The adjusting
                // code read next for the child rows is the one it has after this save.
                Save(tx, table);
                foreach (BxPPSDataSet.PDCMaterialQuantitiesRow m in materials)
                {
                    BxPPSDataSet.PDCMaterialQuantitiesRow n = negatedMaterials.NewPDCMaterialQuantitiesRow();
                    // Each copy keeps every value of the original row except its own code, its
                    // booking and the negated quantities.
                    n.ItemArray = m.ItemArray;
                    n.Code = TEMP_CODE;
                    n.BookingCode = adjusting.Code;
                    if (!m.IsNull(materials.UsedQuantityColumn))
                        n.UsedQuantity = -m.UsedQuantity;
                    negatedMaterials.AddPDCMaterialQuantitiesRow(n);
                }
                foreach (BxPPSDataSet.PDCProductQuantitiesRow p in products)
                {
                    BxPPSDataSet.PDCProductQuantitiesRow n = negatedProducts.NewPDCProductQuantitiesRow();
                    n.ItemArray = p.ItemArray;
                    n.Code = TEMP_CODE;
                    n.BookingCode = adjusting.Code;
                    if (!p.IsNull(products.CompletedQuantityColumn))
                        n.CompletedQuantity = -p.CompletedQuantity;
                    if (!p.IsNull(products.RejectedQuantityColumn))
                        n.RejectedQuantity = -p.RejectedQuantity;
                    negatedProducts.AddPDCProductQuantitiesRow(n);
                }
                Save(tx, negatedMaterials, negatedProducts);
            });
            adjustingBookingCode = adjusting.Code;
            string message = null;
            // Posted means the original's state as loaded was InventoryTransactionCreatedInSAP; a
            // failed, unprocessed or no-transaction booking does not count as posted.
            bool wasPosted = !booking.IsNull(table.InventoryProcessStateColumn) && booking.InventoryProcessState == BxPPSDataSet.VVPDCProcessStateEnum.InventoryTransactionCreatedInSAP;
            // Only a posted booking has its adjusting booking posted, and then done is that
            // posting's result; otherwise done is true without any posting.
            bool done = !wasPosted || PDCBookingProcess(dbParams, adjusting, ref message, null, 1, 0);
            if (!wasPosted)
            {
                // Both bookings are marked NoInventoryTransacted, so a query by process state for
                // unprocessed or failed bookings no longer returns them.
                booking.InventoryProcessState = adjusting.InventoryProcessState = BxPPSDataSet.VVPDCProcessStateEnum.NoInventoryTransacted;
                InTransaction(dbParams, tx => Save(tx, table));
            }
            // Statistics are recalculated whatever the posting gave, as both bookings are stored
            // by now.
            ProdOrderOperationRecalculateStatistics(dbParams, booking.ProductionOrderOperationID, true, true);
            return done;
        }

        /// <summary>
        /// Takes back the issue of the item's batches booked by the bookings: a goods receipt of
        /// each batch quantity (with the comment) and the bookings' batch rows reduced by it.
        /// </summary>
        public bool PDCUndoForItemAndBatchNumbers(BxDBConnectionParams dbParams, IDictionary<string, decimal> batchNumbersAndQuantities, List<string> bookingCodes, string itemCode, out string errorMessage, string comment)
        {
            errorMessage = null;
            try
            {
                int number;
                // The receipt goes to the item's default warehouse, read from the item master
                // table.
                string warehouse = Convert.ToString(Scalar(dbParams, "SELECT [DfltWH] FROM [OITM] WHERE [ItemCode] = @0", itemCode));
                // One receipt line carries the sum of the positive batch quantities: batches of 3
                // and 2 give a single line of 5. The receipt is added before any batch row is
                // changed.
                AddDocument(dbParams, SAPbobsCOM.BoObjectTypes.oInventoryGenEntry, null, DateTime.Today, DateTime.MinValue, comment,
                    new[] { new DocumentLine(itemCode, batchNumbersAndQuantities.Values.Where(q => q > 0).Sum(), warehouse) }, out number);
                InTransaction(dbParams, tx =>
                {
                    foreach (KeyValuePair<string, decimal> batch in batchNumbersAndQuantities)
                    {
                        decimal left = batch.Value;
                        BxPPSDataSet.PDCSerialBatchDataTable rows = new BxPPSDataSet.PDCSerialBatchDataTable();
                        // The batch rows of the given bookings with this item and batch number are
                        // loaded by code order and reduced in that order.
                        Fill(tx, rows, And(Q(rows.BookingCodeColumn) + " IN (@0)", Q(rows.ItemCodeColumn) + " = @1", Q(rows.SerialBatchNoColumn) + " = @2"), Q(rows.CodeColumn), bookingCodes, itemCode, batch.Key);
                        foreach (BxPPSDataSet.PDCSerialBatchRow row in rows)
                        {
                            // Each row gives up as much as it holds until the batch quantity is
                            // used up. With 5 to take back and rows of 3 and 4, the first drops to
                            // 0 and the second to 2; any further rows keep their quantity.
                            decimal taken = Math.Min(left, row.Quantity);
                            row.Quantity -= taken;
                            left -= taken;
                        }
                        Save(tx, rows);
                    }
                });
                return true;
            }
            catch (Exception e)
            {
                // Any exception, whether from the document or from the transaction, gives false
                // with its message.
                errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>Replaces the booked batch rows by the new ones and stores the replacement history, in one transaction.</summary>
        public void PDCBatchNumberChange(BxDBConnectionParams dbParams, BxPPSDataSet.PDCSerialBatchDataTable oldRows, BxPPSDataSet.PDCSerialBatchDataTable newRows, BxPPSDataSet.BatchReplaceHistoryDataTable history)
        {
            // The rows are listed first because Delete changes their state while the loop runs.
            // Rows only added in memory are left as they are. RejectChanges drops pending edits,
            // so each stored row is deleted as it was loaded.
            foreach (BxPPSDataSet.PDCSerialBatchRow row in oldRows.Cast<BxPPSDataSet.PDCSerialBatchRow>().Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Added).ToList())
            {
                row.RejectChanges();
                row.Delete();
            }
            // The deletions, the new rows and the history are saved together in one transaction.
            InTransaction(dbParams, tx => Save(tx, oldRows, newRows, history));
        }

        /// <summary>
        /// Adds to the production order the materials the booking used that the order has no line
        /// for, through the DI API, each as a material of the booking's operation.
        /// </summary>
        public void PDCBooking_InsertMissingMaterials(BxPPSDataSet.PDCBookingRow booking)
        {
            // The module's own connection parameters are used, not ones passed by the caller.
            BxDBConnectionParams dbParams = DBConnectionParams;
            BxPPSDataObjectSet.ProductionOrders_LinesObjectList lines = ProdOrderLinesQueryByDocEntry(dbParams, booking.ProductionOrderDocEntry);
            // A material counts as missing when no line of the order, material or product, has its
            // item code.
            List<BxPPSDataSet.PDCMaterialQuantitiesRow> missing = PDCMaterialQuantitiesQueryByBookingCode(dbParams, booking.Code).Cast<BxPPSDataSet.PDCMaterialQuantitiesRow>()
                .Where(m => !lines.Any(l => l.ItemNoSBO == m.MaterialCode)).ToList();
            if (missing.Count == 0)
                return;
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            SAPbobsCOM.ProductionOrders order = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            // If the production order is not found, nothing is added.
            if (!order.GetByKey(booking.ProductionOrderDocEntry))
                return;
            foreach (BxPPSDataSet.PDCMaterialQuantitiesRow m in missing)
            {
                // Each missing material gets a new order line with its used quantity as the
                // planned quantity; a null used quantity plans 0.
                order.Lines.Add();
                order.Lines.ItemNo = m.MaterialCode;
                order.Lines.PlannedQuantity = (double)(m.IsNull("UsedQuantity") ? 0m : m.UsedQuantity);
            }
            // A non-zero result from Update throws the DI API's last error code and text.
            if (order.Update() != 0)
            {
                int code;
                string text;
                company.GetLastError(out code, out text);
                throw new Exception(code + " - " + text);
            }
        }

        /// <summary>
        /// The bookings of the filters: employee, work center, operation code, production order
        /// numbers (and series), operation ids, posting time range, only those with an inventory
        /// error, undone ones, item (main product) and at most <paramref name="maxRows"/> rows. An
        /// empty or zero value does not filter.
        /// </summary>
        public BxPPSDataSet.PDCBookingDataTable PDCBookingsQueryByManyFilters(BxDBConnectionParams dbParams, int employeeID, string workCenter, string operationCode, int prodOrderFrom, int seriesFrom,
            int prodOrderTo, int seriesTo, string operationIDFrom, string operationIDTo, DateTime dateFrom, BxTime timeFrom, DateTime dateTo, BxTime timeTo, bool errorsOnly, bool includeUndone,
            int maxRows, string itemCode)
        {
            BxPPSDataSet.PDCBookingDataTable t = new BxPPSDataSet.PDCBookingDataTable();
            BxPPSDataSet.ProductionOrdersDataTable o = BxPPSDataSet.Me.ProductionOrders;
            // Start of a subquery selecting production order entries; the order-number and item
            // filters add their conditions to it.
            string order = "SELECT " + Q(o.AbsoluteEntrySBOColumn) + " FROM " + Q(o) + " WHERE ";
            // Each filter with an empty or zero value gives null, which And leaves out. The series
            // condition only joins its order-number bound when the series is positive.
            string where = And(employeeID > 0 ? Q(t.EmployeeIDColumn) + " = @0" : null,
                string.IsNullOrEmpty(workCenter) ? null : Q(t.WorkCenterColumn) + " = @1",
                string.IsNullOrEmpty(operationCode) ? null : Q(t.OperationCodeColumn) + " = @2",
                prodOrderFrom > 0 ? Q(t.ProductionOrderDocEntryColumn) + " IN (" + order + And(Q(o.DocumentNumberSBOColumn) + " >= @3", seriesFrom > 0 ? Q(o.SeriesSBOColumn) + " = @4" : null) + ")" : null,
                prodOrderTo > 0 ? Q(t.ProductionOrderDocEntryColumn) + " IN (" + order + And(Q(o.DocumentNumberSBOColumn) + " <= @5", seriesTo > 0 ? Q(o.SeriesSBOColumn) + " = @6" : null) + ")" : null,
                string.IsNullOrEmpty(operationIDFrom) ? null : Q(t.ProductionOrderOperationIDColumn) + " >= @7",
                string.IsNullOrEmpty(operationIDTo) ? null : Q(t.ProductionOrderOperationIDColumn) + " <= @8",
                BxCoreUtility.IsEmpty(dateFrom) ? null : "(" + Q(t.PostingDateColumn) + " > @9 OR (" + Q(t.PostingDateColumn) + " = @9 AND " + Q(t.PostingTimeColumn) + " >= @10))",
                BxCoreUtility.IsEmpty(dateTo) ? null : "(" + Q(t.PostingDateColumn) + " < @11 OR (" + Q(t.PostingDateColumn) + " = @11 AND " + Q(t.PostingTimeColumn) + " <= @12))",
                errorsOnly ? "COALESCE(" + Q(t.InventoryProcessErrorColumn) + ", '') <> ''" : null,
                includeUndone ? null : NotUndone(t),
                string.IsNullOrEmpty(itemCode) ? null : Q(t.ProductionOrderDocEntryColumn) + " IN (" + order + Q(o.ItemNoSBOColumn) + " = @13)");
            // Arguments follow the @0 to @13 order of the conditions. A missing from time becomes
            // 00:00 and a missing to time 23:59, so whole days are taken.
            Fill(dbParams, t, where, BookingOrder(t), employeeID, workCenter, operationCode, prodOrderFrom, seriesFrom, prodOrderTo, seriesTo, operationIDFrom, operationIDTo,
                dateFrom.Date, timeFrom == null || timeFrom.IsNull() ? new BxTime(0, 0) : timeFrom, dateTo.Date, timeTo == null || timeTo.IsNull() ? new BxTime(23, 59) : timeTo, itemCode);
            // Rows past maxRows are dropped from the end of the ordered result; zero or less keeps
            // all of them.
            if (maxRows > 0)
            {
                while (t.Rows.Count > maxRows)
                    t.Rows.RemoveAt(t.Rows.Count - 1);
            }
            // the main product the administration's list shows for a booking: its order's product
            foreach (BxPPSDataSet.PDCBookingRow booking in t)
            {
                BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = booking.IsNull("ProductionOrderDocEntry") ? null : ProdOrderGetByDocEntry(dbParams, booking.ProductionOrderDocEntry);
                // A booking with no order entry, or whose order is not found, shows an empty main
                // product.
                booking.MainProductCodeTrans = prodOrder == null ? "" : prodOrder.ItemNoSBO;
            }
            // AcceptChanges keeps the main product values just set from counting as edits if the
            // table is saved.
            t.AcceptChanges();
            return t;
        }

        /// <summary>As the other overload without series, row limit and item.</summary>
        public BxPPSDataSet.PDCBookingDataTable PDCBookingsQueryByManyFilters(BxDBConnectionParams dbParams, int employeeID, string workCenter, string operationCode, int prodOrderFrom, int prodOrderTo,
            string operationIDFrom, string operationIDTo, DateTime dateFrom, BxTime timeFrom, DateTime dateTo, BxTime timeTo, bool errorsOnly, bool includeUndone)
        {
            // Zero series and zero row limit switch those filters off, and a null item does not
            // filter.
            return PDCBookingsQueryByManyFilters(dbParams, employeeID, workCenter, operationCode, prodOrderFrom, 0, prodOrderTo, 0, operationIDFrom, operationIDTo,
                dateFrom, timeFrom, dateTo, timeTo, errorsOnly, includeUndone, 0, null);
        }

        /// <summary>
        /// The not undone bookings in the process state posted from <paramref name="from"/> up to
        /// <paramref name="until"/>; with <paramref name="withErrorOnly"/> only those with an
        /// inventory error; oldest first, or newest first without <paramref name="oldestFirst"/>.
        /// </summary>
        public BxPPSDataSet.PDCBookingDataTable PDCBookingTableQueryNotUndoneByProcessState(BxDBConnectionParams dbParams, int processState, bool withErrorOnly, DateTime until, DateTime from, bool oldestFirst)
        {
            BxPPSDataSet.PDCBookingDataTable t = new BxPPSDataSet.PDCBookingDataTable();
            // The until date is compared as given, while the from date is cut to its day; an empty
            // from date gives no lower bound.
            return Fill(dbParams, t, And(Q(t.InventoryProcessStateColumn) + " = @0", NotUndone(t), withErrorOnly ? "COALESCE(" + Q(t.InventoryProcessErrorColumn) + ", '') <> ''" : null,
                Q(t.PostingDateColumn) + " <= @1", BxCoreUtility.IsEmpty(from) ? null : Q(t.PostingDateColumn) + " >= @2"),
                oldestFirst ? BookingOrder(t) : BookingOrderDescending(t), processState, until, from.Date);
        }

        /// <summary>
        /// The rejected batches booked by the not undone bookings, one row each with its booking,
        /// production order, employee, inventory state and the warehouse they are kept in; the item is
        /// named "code: name", as the form takes the name from it.
        /// </summary>
        public BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsDataTable PDCManagingRejectedBatchPDCTransactionsQuery(BxDBConnectionParams dbParams, BxLib.SBODIVVLanguageEnum language, string warehouse)
        {
            BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsDataTable result = new BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsDataTable();
            BxPPSDataSet.PDCSerialBatchDataTable batches = new BxPPSDataSet.PDCSerialBatchDataTable();
            BxPPSDataSet.PDCBookingDataTable bookings = new BxPPSDataSet.PDCBookingDataTable();
            // All not-undone bookings are loaded once and matched to the batches in memory.
            Fill(dbParams, bookings, NotUndone(bookings), BookingOrder(bookings));
            // Only rejected batch rows that are not serial numbers and belong to a not-undone
            // booking are read.
            Fill(dbParams, batches, And(Q(batches.IsRejectedColumn) + " = 'Y'", "COALESCE(" + Q(batches.IsSerialNumberColumn) + ", 'N') <> 'Y'",
                Q(batches.BookingCodeColumn) + " IN (SELECT " + Q(bookings.CodeColumn) + " FROM " + Q(bookings) + " WHERE " + NotUndone(bookings) + ")"), Q(batches.CodeColumn));
            foreach (BxPPSDataSet.PDCSerialBatchRow batch in batches)
            {
                BxPPSDataSet.PDCBookingRow booking = bookings.Cast<BxPPSDataSet.PDCBookingRow>().FirstOrDefault(b => b.Code == batch.BookingCode);
                // A batch whose booking is not among the loaded ones is skipped.
                if (booking == null)
                    continue;
                BxPPSDataObjectSet.ProductionOrdersObjectRow order = ProdOrderGetByDocEntry(dbParams, booking.ProductionOrderDocEntry);
                BxPPSDataSet.ItemsRow item = ItemsGetByItemCode(dbParams, batch.ItemCode);
                BxPPSDataSet.PDCManagingRejectedBatchPDCTransactionsRow row = result.NewPDCManagingRejectedBatchPDCTransactionsRow();
                row["Code"] = row["Name"] = batch.Code;
                row["BatchNumberTrans"] = batch.SerialBatchNo;
                row["ItemCodeTrans"] = batch.ItemCode;
                // A missing item still gives "code: " with an empty name.
                row["ItemNameTrans"] = batch.ItemCode + ": " + (item == null ? "" : item.ItemNameSBO);
                row["QuantityTrans"] = Dec(batch, "Quantity");
                row["PDCBookingTrans"] = booking.Code;
                row["DateTrans"] = booking.PostingDate;
                row["TimeTrans"] = booking.PostingTime;
                row["EmployeeIDTrans"] = booking["EmployeeID"];
                row["WorkCenterCodeTrans"] = booking.WorkCenter;
                row["ProductionOrderDocEntryTrans"] = booking.ProductionOrderDocEntry;
                row["ProductionOrderDocNumTrans"] = order == null ? (object)DBNull.Value : order.DocumentNumberSBO;
                row["ProductCodeTrans"] = order == null ? "" : order.ItemNoSBO;
                row["InventoryProcessStateTrans"] = Convert.ToString(booking["InventoryProcessState"]);
                // Success means a processed state; a null state counts as Unprocessed, so it shows
                // as not successful.
                row["InventoryProcessSuccessTrans"] = ProcessedStates.Contains(booking.IsNull("InventoryProcessState") ? BxPPSDataSet.VVPDCProcessStateEnum.Unprocessed : booking.InventoryProcessState);
                // Every row shows the warehouse passed in, not one read for the batch.
                row["WarehouseTrans"] = warehouse;
                result.AddPDCManagingRejectedBatchPDCTransactionsRow(row);
            }
            result.AcceptChanges();
            return result;
        }

        /// <summary>The bin locations booked by the booking, for materials and/or products, of one line unless the line id is empty.</summary>
        public BxPPSDataSet.PDCBinLocationDataTable PDCBinLocationQueryForPDCBookingCode(BxDBConnectionParams dbParams, string bookingCode, bool forMaterials, bool forProducts, string lineID)
        {
            BxPPSDataSet.PDCBinLocationDataTable t = new BxPPSDataSet.PDCBinLocationDataTable();
            // Both kinds set give no filter and materials only means the flag is 'Y'. Products
            // only means anything else, null included. Neither kind gives 1 = 0, so no rows come
            // back.
            string kind = forMaterials && forProducts ? null : forMaterials ? Q(t.IsForMaterialColumn) + " = 'Y'" : forProducts ? "COALESCE(" + Q(t.IsForMaterialColumn) + ", 'N') <> 'Y'" : "1 = 0";
            int lineNumber;
            // The line filter is only used when the line id parses as an integer; otherwise
            // lineNumber is 0 and @1 goes unused.
            string line = int.TryParse(lineID, out lineNumber) ? Q(t.ProductionOrderProductMaterialLineIDColumn) + " = @1" : null;
            return Fill(dbParams, t, And(Q(t.Columns["BookingCode"]) + " = @0", kind, line), Q(t.CodeColumn), bookingCode, lineNumber);
        }
    }
}
