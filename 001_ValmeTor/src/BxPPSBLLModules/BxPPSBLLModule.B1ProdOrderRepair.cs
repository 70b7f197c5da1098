// Production orders: repairs of orders whose add-on data is missing or broken (made in the client,
// or damaged), the in-house quantity of the operations, invalidated dates, row images, user fields
// copied from the bill of materials, the cost and receipt lookups of the order form, and the
// delay prognosis of the released orders' operations.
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
        #region repairs

        /// <summary>
        /// Repairs the order inside the caller's transaction: lines without a BxID get one (an operation
        /// line the order's operation of its code that no line refers to), each operation line without its
        /// operation gets one made from its BoM operation as the fix-up makes it (else from the line: quantity, item),
        /// operations no line refers to are removed, and an order without an allocation strategy
        /// gets <paramref name="strategy"/>. <paramref name="repaired"/> tells that the operation
        /// tree changed, <paramref name="modifiedItSelf"/> that the order itself did.
        /// </summary>
        public void ProdOrderRepairIfBrokenInner(BxPPSDataObjectSet.ProductionOrdersObjectRow order, string imageFolder, ref bool repaired, ref bool modifiedItSelf,
            BxPPSDALModules.BxPPSDALModule dal, BxIADONETTransaction tx, BxPPSDataSet.VVAllocationStrategyEnum strategy)
        {
            BxPPSDataSet.ProductionOrders_LinesDataTable lines = FillLines(tx, new[] { order.AbsoluteEntrySBO });
            string line = Q(lines.DocumentAbsoluteEntrySBOColumn) + " = @0 AND " + Q(lines.LineNumberSBOColumn) + " = @1";
            HashSet<string> seen = new HashSet<string>();
            BxPPSDataSet.ProductionOrderOperationDataTable operations = new BxPPSDataSet.ProductionOrderOperationDataTable();
            Fill(tx, operations, Q(operations.ProductionOrderDocEntryColumn) + " = @0", null, order.AbsoluteEntrySBO);
            List<BxPPSDataSet.ProductionOrderOperationRow> unreferenced = operations.Where(o => !lines.Any(l => !l.IsNull(lines.BxIDColumn) && l.BxID == o.Code)).ToList();
            foreach (BxPPSDataSet.ProductionOrders_LinesRow row in lines)
            {
                string bxID = row.IsNull(lines.BxIDColumn) ? "" : row.BxID;
                if (bxID.Length == 0 || !seen.Add(bxID))
                {
                    // an operation line takes back the order's operation of its operation code that no line refers to
                    BxPPSDataSet.ProductionOrderOperationRow own = row.IsNull(lines.RowTypeColumn) || row.RowType != BxPPSDataSet.VVBOMRowTypeEnum.Operation ? null
                        : unreferenced.FirstOrDefault(o => !o.IsNull(operations.OperationCodeColumn) && o.OperationCode == row.ItemNoSBO);
                    unreferenced.Remove(own);
                    bxID = own != null ? own.Code : Manager.GetSequenceService().GetNextNumber(); // from the add-on's sequence, as the forms and the fix-up number lines and operations
                    Execute(tx, "UPDATE " + Q(lines) + " SET " + Q(lines.BxIDColumn) + " = @2 WHERE " + line, order.AbsoluteEntrySBO, row.LineNumberSBO, bxID);
                    seen.Add(bxID);
                    repaired = true;
                }
                if (!row.IsNull(lines.RowTypeColumn) && row.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
                {
                    BxPPSDataSet.ProductionOrderOperationDataTable ops = new BxPPSDataSet.ProductionOrderOperationDataTable();
                    BxPPSDataObjectSet.ProductTrees_LinesObjectRow bomLine = Fill(tx, ops, Q(ops.CodeColumn) + " = @0", null, bxID).Rows.Count > 0 ? null
                        : ProductTreesLineQueryByProductCodeInTransaction(null, tx, order.ItemNoSBO).FirstOrDefault(l => l.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation && l.ItemCodeSBO == row.ItemNoSBO);
                    if (bomLine != null && (bomLine.Operation = ProductTreeOperationGetByCodeInner(bomLine.BxID, true, true, null, tx)) != null)
                    {
                        // made as the fix-up makes it: from the line's BoM operation, for the order's quantity
                        BxPPSDataObjectSet.ProductionOrders_LinesObjectRow made = new BxPPSDataObjectSet.ProductionOrders_LinesObjectRow { BxID = bxID };
                        string first = null;
                        InitializeProdOrderLineFromBoMLineNew(tx.DBConnectionParams, bomLine, ref made, order, order.ItemNoSBO, bxID, ref first, null, true, false);
                        made.ProductionOrdersOperation.InHouseQuantity = order.PlannedQuantitySBO;
                        SaveOperations(tx, new BxPPSDataObjectSet.ProductionOrderOperationObjectList { made.ProductionOrdersOperation }, true, true, true);
                        repaired = true;
                    }
                    else if (ops.Rows.Count == 0)
                    {
                        BxPPSDataSet.ProductionOrderOperationRow op = ops.NewProductionOrderOperationRow();
                        op.Code = op.Name = bxID;
                        op.OperationCode = row.ItemNoSBO;
                        op.ProductionOrderDocEntry = order.AbsoluteEntrySBO;
                        op["PlannedQuantity"] = row.PlannedQuantitySBO;
                        op["InHouseQuantity"] = row.PlannedQuantitySBO;
                        ops.AddProductionOrderOperationRow(op);
                        Save(tx, ops);
                        repaired = true;
                    }
                }
            }
            foreach (BxPPSDataSet.ProductionOrderOperationRow op in operations.Cast<BxPPSDataSet.ProductionOrderOperationRow>().Where(o => !seen.Contains(o.Code)).ToList())
            {
                foreach (DataTable related in new DataTable[] { new BxPPSDataSet.ProductionOrderOperationResourceRequirementsDataTable(), new BxPPSDataSet.ProductionOrderOperationSuppliersDataTable(),
                    new BxPPSDataSet.ProductionOrderOperationParametersDataTable() })
                    Execute(tx, "DELETE FROM " + Q(related) + " WHERE " + Q(related.Columns["ProductionOrderOperationID"]) + " = @0", op.Code);
                op.Delete();
                repaired = true;
            }
            Save(tx, operations);
            BxPPSDataSet.ProductionOrdersDataTable orders = new BxPPSDataSet.ProductionOrdersDataTable();
            if (Execute(tx, "UPDATE " + Q(orders) + " SET " + Q(orders.AllocationStrategyColumn) + " = @1 WHERE " + Q(orders.AbsoluteEntrySBOColumn) + " = @0 AND " + Q(orders.AllocationStrategyColumn) + " IS NULL",
                order.AbsoluteEntrySBO, strategy) > 0)
            {
                order.AllocationStrategy = strategy;
                modifiedItSelf = true;
            }
        }

        /// <summary>Repairs the order (see <see cref="ProdOrderRepairIfBrokenInner"/>) in a transaction of its own.</summary>
        public void ProdOrderRepairIfBrokenByDocEntry(BxDBConnectionParams dbParams, int docEntry, string imageFolder, ref bool repaired, ref bool modifiedItSelf, BxPPSDataSet.VVAllocationStrategyEnum strategy)
        {
            BxPPSDataObjectSet.ProductionOrdersObjectRow order = ProdOrderGetByDocEntry(dbParams, docEntry);
            if (order == null)
                return;
            bool r = false, m = false;
            InTransaction(dbParams, tx => ProdOrderRepairIfBrokenInner(order, imageFolder, ref r, ref m, null, tx, strategy));
            repaired |= r;
            modifiedItSelf |= m;
        }

        public void ProdOrdRepairIfBrokenByDocEntry(BxDBConnectionParams dbParams, int docEntry, string imageFolder, ref bool repaired, ref bool modifiedItSelf, BxPPSDataSet.VVAllocationStrategyEnum strategy)
        {
            ProdOrderRepairIfBrokenByDocEntry(dbParams, docEntry, imageFolder, ref repaired, ref modifiedItSelf, strategy);
        }

        /// <summary>
        /// Makes an order added in the client an order of the add-on: it is repaired (BxIDs,
        /// operations) and gets the add-on's fields the service set on it; an error is noted under
        /// its doc entry.
        /// </summary>
        public void ProdOrderFixupSBOCreated(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, BxDictionary<int, KeyValuePair<int, string>> errors)
        {
            try
            {
                bool repaired = false, modified = false;
                InTransaction(dbParams, tx => ProdOrderRepairIfBrokenInner(prodOrder, null, ref repaired, ref modified, null, tx, prodOrder.AllocationStrategy));
                ProdOrderUpdateWithProdOrderLines(dbParams, prodOrder, false, null, null);
                // the operations the service made from the bill of materials for the operation lines
                BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
                operations.AddRange(prodOrder.ProductionOrders_Lines.Where(l => l.ProductionOrdersOperation != null).Select(l => l.ProductionOrdersOperation));
                ProductionOrderOperationCreateOrUpdate(dbParams, operations, true, true, true);
            }
            catch (Exception e)
            {
                errors[prodOrder.AbsoluteEntrySBO] = new KeyValuePair<int, string>(prodOrder.DocumentNumberSBO, e.Message);
            }
        }

        /// <summary>The in-house quantity of each operation of the order: its planned quantity less what its suppliers make (not below 0).</summary>
        public void ProdOrderFixInHouseQuantity(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.ProductionOrderOperationDataTable operations = new BxPPSDataSet.ProductionOrderOperationDataTable();
            BxPPSDataSet.ProductionOrderOperationSuppliersDataTable suppliers = new BxPPSDataSet.ProductionOrderOperationSuppliersDataTable();
            InTransaction(dbParams, tx =>
            {
                Fill(tx, operations, Q(operations.ProductionOrderDocEntryColumn) + " = @0", null, docEntry);
                Fill(tx, suppliers, Q(suppliers.ProductionOrderOperationIDColumn) + " IN (@0)", null, operations.Cast<BxPPSDataSet.ProductionOrderOperationRow>().Select(o => o.Code).ToList());
                foreach (BxPPSDataSet.ProductionOrderOperationRow op in operations)
                {
                    decimal outsourced = !op.IsNull(operations.IsOutsourcedColumn) && op.IsOutsourced
                        ? suppliers.Cast<BxPPSDataSet.ProductionOrderOperationSuppliersRow>().Where(s => s.ProductionOrderOperationID == op.Code).Sum(s => Dec(s, "PlannedQuantity")) : 0m;
                    decimal inHouse = Math.Max(0m, Dec(op, "PlannedQuantity") - outsourced);
                    if (Dec(op, "InHouseQuantity") != inHouse || op.IsNull(operations.InHouseQuantityColumn))
                        op["InHouseQuantity"] = inHouse;
                }
                Save(tx, operations);
            });
        }

        /// <summary>Marks the dates of the planned and released orders as to be worked out again.</summary>
        public void ProdOrderInvalidateDueAndBeginDates(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ProductionOrdersDataTable t = new BxPPSDataSet.ProductionOrdersDataTable();
            InTransaction(dbParams, tx => Execute(tx, "UPDATE " + Q(t) + " SET " + Q(t.IsDueAndBeginDatesInvalidatedColumn) + " = 'Y' WHERE " + Q(t.ProductionOrderStatusSBOColumn) + " IN (@0)",
                new[] { BxPPSDataSet.VVProductionOrderStatusEnum.Planned, BxPPSDataSet.VVProductionOrderStatusEnum.Released }.Select(StatusCode).ToList()));
        }

        /// <summary>The material lines of the item in the orders show the make icon when the item is made, else the material icon.</summary>
        public void ProductionOrderChangeRowImagesForMakeItem(BxDBConnectionParams dbParams, string itemCode, bool isMakeItem)
        {
            BxPPSDataSet.ProductionOrders_LinesDataTable lines = new BxPPSDataSet.ProductionOrders_LinesDataTable();
            InTransaction(dbParams, tx => Execute(tx, "UPDATE " + Q(lines) + " SET " + Q(lines.RowImageColumn) + " = @1 WHERE " + Q(lines.ItemNoSBOColumn) + " = @0 AND " + Q(lines.RowTypeColumn) + " IN (@2)",
                itemCode, isMakeItem ? MaterialMakeIconPath : MaterialIconPath,
                new[] { BxPPSDataSet.VVBOMRowTypeEnum.Material, BxPPSDataSet.VVBOMRowTypeEnum.RawMaterial, BxPPSDataSet.VVBOMRowTypeEnum.UnfinishedMaterial }.Select(e => (int)e).ToList()));
        }

        #endregion

        #region user fields

        /// <summary>The client's own user fields (U_, not the add-on's U_BXP) that two tables both have.</summary>
        private static List<string> SharedUserFields(BxIADONETTransaction tx, string from, string to)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string sql = Bind("SELECT a.COLUMN_NAME FROM information_schema.COLUMNS a JOIN information_schema.COLUMNS b ON b.TABLE_SCHEMA = a.TABLE_SCHEMA AND b.COLUMN_NAME = a.COLUMN_NAME "
                + "WHERE a.TABLE_SCHEMA = DATABASE() AND a.TABLE_NAME = @0 AND b.TABLE_NAME = @1 AND a.COLUMN_NAME LIKE 'U\\_%' AND a.COLUMN_NAME NOT LIKE 'U\\_BXP%'", new object[] { from, to }, parameters);
            return tx.Query(sql, Pairs(parameters)).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
        }

        /// <summary>Copies the values of the client's user fields of the bill of materials (header and lines by item) to the production order.</summary>
        public void UDFCopyFromBoMToProdOrder(BxDBConnectionParams dbParams, int docEntry)
        {
            UDFCopyFromBoMsToProdOrders(dbParams, new List<int> { docEntry });
        }

        public void UDFCopyFromBoMsToProdOrders(BxDBConnectionParams dbParams, List<int> docEntries)
        {
            if (docEntries == null || docEntries.Count == 0)
                return;
            InTransaction(dbParams, tx =>
            {
                List<string> head = SharedUserFields(tx, "OITT", "OWOR");
                if (head.Count > 0)
                    Execute(tx, "UPDATE [OWOR] w JOIN [OITT] t ON t.[Code] = w.[ItemCode] SET " + string.Join(", ", head.Select(f => "w.[" + f + "] = t.[" + f + "]")) + " WHERE w.[DocEntry] IN (@0)", docEntries);
                List<string> lines = SharedUserFields(tx, "ITT1", "WOR1");
                if (lines.Count > 0)
                    Execute(tx, "UPDATE [WOR1] l JOIN [OWOR] w ON w.[DocEntry] = l.[DocEntry] JOIN [ITT1] t ON t.[Father] = w.[ItemCode] AND t.[Code] = l.[ItemCode] SET "
                        + string.Join(", ", lines.Select(f => "l.[" + f + "] = t.[" + f + "]")) + " WHERE l.[DocEntry] IN (@0)", docEntries);
            });
        }

        #endregion

        #region costs and receipts

        /// <summary>
        /// The value of the materials taken for the order: with <paramref name="setByPDC"/> what its
        /// not undone shop floor bookings used, else what was issued to it; at each item's average
        /// price in the warehouse journal.
        /// </summary>
        public decimal ProductionOrderQueryComponentCost(BxDBConnectionParams dbParams, int docEntry, bool setByPDC)
        {
            decimal total = 0m;
            if (setByPDC)
            {
                BxPPSDataSet.PDCBookingDataTable b = BxPPSDataSet.Me.PDCBooking;
                BxPPSDataSet.PDCMaterialQuantitiesDataTable m = new BxPPSDataSet.PDCMaterialQuantitiesDataTable();
                Fill(dbParams, m, Q(m.BookingCodeColumn) + " IN (SELECT " + Q(b.CodeColumn) + " FROM " + Q(b) + " WHERE " + And(Q(b.ProductionOrderDocEntryColumn) + " = @0", NotUndone(b)) + ")", null, docEntry);
                foreach (BxPPSDataSet.PDCMaterialQuantitiesRow row in m)
                    total += Dec(row, "UsedQuantity") * AveragePrice(dbParams, row.MaterialCode);
            }
            else
                foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in ProdOrderLinesQueryByDocEntry(dbParams, docEntry).Where(l => l.IssuedQuantitySBO != 0))
                    total += line.IssuedQuantitySBO * AveragePrice(dbParams, line.ItemNoSBO);
            return total;
        }

        private decimal AveragePrice(BxDBConnectionParams dbParams, string itemCode)
        {
            object value = Scalar(dbParams, "SELECT AVG([Price]) FROM [OINM] WHERE [ItemCode] = @0 AND [Price] <> 0", itemCode);
            return value == null ? 0m : Convert.ToDecimal(value);
        }

        /// <summary>
        /// The goods receipts that took back materials of the order's undone shop floor bookings,
        /// with the warehouse journal and journal entry lines of those receipts (the stand-in
        /// company keeps no link from its journals to documents: none).
        /// </summary>
        public void ProductionOrderQueryUndoneReceiptFromProductions(BxDBConnectionParams dbParams, int docEntry, out BxPPSDataSet.GoodsReceiptDataTable receipts,
            out BxPPSDataSet.WarehouseJournal_PartialForIDX3DataTable warehouseJournal, out BxPPSDataSet.JournalEntryLines_PartialForIDX1DataTable journalLines)
        {
            receipts = new BxPPSDataSet.GoodsReceiptDataTable();
            warehouseJournal = new BxPPSDataSet.WarehouseJournal_PartialForIDX3DataTable();
            journalLines = new BxPPSDataSet.JournalEntryLines_PartialForIDX1DataTable();
            BxPPSDataSet.PDCBookingDataTable b = new BxPPSDataSet.PDCBookingDataTable();
            Fill(dbParams, b, And(Q(b.ProductionOrderDocEntryColumn) + " = @0", "COALESCE(" + Q(b.OriginalBookingColumn) + ", '') <> ''"), null, docEntry);
            foreach (BxPPSDataSet.PDCBookingRow adjusting in b)
            {
                object entry = Scalar(dbParams, "SELECT MAX([DocEntry]) FROM [OIGN] WHERE [Comments] LIKE @0", "%PDC " + adjusting.Code + " /%");
                if (entry == null)
                    continue;
                BxPPSDataSet.GoodsReceiptRow row = receipts.NewGoodsReceiptRow();
                row.Code = row.Name = Convert.ToString(entry);
                receipts.AddGoodsReceiptRow(row);
            }
            receipts.AcceptChanges();
        }

        /// <summary>
        /// The journal entry correction after closing an order whose material costs were changed by
        /// undone shop floor bookings; the stand-in company keeps no journal entries, so there is
        /// none to post.
        /// </summary>
        public void ProductionOrderDoJournalEntryCorrectionForClose(BxDBConnectionParams dbParams, int docEntry)
        {
        }

        #endregion

        #region delay prognosis

        /// <summary>
        /// For each open operation of the released orders: when it will end, going on from now and
        /// from its last booking, at the planned speed (job time per piece) and at the speed booked
        /// so far, and the delay of each against its planned end; an operation later than a tenth
        /// of its planned duration is delayed, earlier by as much early, else on time.
        /// </summary>
        public BxPPSDataSet.OperationDelayPrognosisReportDataTable CalculateDelayPrognosis(BxDBConnectionParams dbParams, string timeUoM, string imagesDir, DateTime now)
        {
            BxPPSDataSet.OperationDelayPrognosisReportDataTable report = new BxPPSDataSet.OperationDelayPrognosisReportDataTable();
            BxPPSDataSet.ProductionOrdersDataTable o = new BxPPSDataSet.ProductionOrdersDataTable();
            Fill(dbParams, o, Q(o.ProductionOrderStatusSBOColumn) + " = @0", Q(o.AbsoluteEntrySBOColumn), StatusCode(BxPPSDataSet.VVProductionOrderStatusEnum.Released));
            BxUnitConversionModule uc = Manager.GetUnitConversionModule();
            foreach (BxPPSDataSet.ProductionOrdersRow order in o)
            {
                BxPPSDataSet.ItemsRow product = ItemsGetByItemCode(dbParams, order.ItemNoSBO);
                BxPPSDataObjectSet.ProductionOrders_LinesObjectList lines = ProdOrderLinesQueryByDocEntry(dbParams, order.AbsoluteEntrySBO);
                foreach (BxPPSDataObjectSet.ProductionOrderOperationObjectRow op in ProdOrderOperationsQueryForDocEntry(dbParams, order.AbsoluteEntrySBO))
                {
                    if (op.State == BxPPSDataSet.VVOperationLineStateEnum.Closed || BxCoreUtility.IsEmpty(op.EndDate))
                        continue;
                    BxPPSDataSet.PDCBookingDataTable bookings = PDCBookingsQueryByProdOrderOperationCode(dbParams, op.Code, false);
                    decimal done = bookings.Cast<BxPPSDataSet.PDCBookingRow>().Sum(r => Dec(r, "CompletedQuantity") + Dec(r, "RejectedQuantity"));
                    decimal remaining = Math.Max(0m, op.PlannedQuantity - done);
                    decimal perPiece = op.JobTimeInSeconds / Math.Max(1, op.TimeBase);
                    decimal booked = bookings.Cast<BxPPSDataSet.PDCBookingRow>().Sum(r => Dec(r, "MachineDuration"));
                    decimal realPerPiece = done > 0 ? booked / done : perPiece;
                    BxPPSDataSet.PDCBookingRow last = bookings.Cast<BxPPSDataSet.PDCBookingRow>().LastOrDefault();
                    DateTime lastPDC = last == null ? now : BxCoreUtility.JoinDateTimeComposite(last.PostingDate, last.PostingTime);
                    DateTime due = BxCoreUtility.JoinDateTimeComposite(op.EndDate, op.EndTime);
                    Func<DateTime, decimal, DateTime> end = (from, speed) => from.AddSeconds((double)(remaining * speed));
                    Func<DateTime, decimal, decimal> delay = (from, speed) => (decimal)(end(from, speed) - due).TotalSeconds;

                    BxPPSDataSet.OperationDelayPrognosisReportRow row = report.NewOperationDelayPrognosisReportRow();
                    row.OperationCodeTrans = op.OperationCode;
                    row.OperationNameTrans = op.OperationName;
                    row.MainProductCodeTrans = order.ItemNoSBO;
                    row.MainProductNameTrans = product == null ? "" : product.ItemNameSBO;
                    row.ProductionOrderDocEntryTrans = order.AbsoluteEntrySBO;
                    row.ProductionOrderDocNumTrans = order.DocumentNumberSBO;
                    row["ProductionOrderOperationIDTrans"] = op.Code;
                    BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line = lines.FindRowByBxID(op.Code);
                    if (line != null)
                    {
                        row["ProductionOrderDocLineTrans"] = line.LineNumberSBO;
                        row["ProductionOrderLineVisualOrderTrans"] = line.VisualOrderSBO + 1;
                    }
                    row.OperationBeginDateTrans = op.BeginDate;
                    row.OperationBeginTimeTrans = op.BeginTime;
                    row.OperationDueDateTrans = op.EndDate;
                    row.OperationDueTimeTrans = op.EndTime;
                    row["PlannedQuantityTrans"] = op.PlannedQuantity;
                    row["CompletedQuantityTrans"] = done;
                    row.RejectedQuantityTrans = bookings.Cast<BxPPSDataSet.PDCBookingRow>().Sum(r => Dec(r, "RejectedQuantity"));
                    row.LastPDCBookingTypeTrans = BxPPSDataSet.VVPDCPostingCodeEnum.NotPosted;
                    if (last != null)
                    {
                        row["LastPDCDateTrans"] = last.PostingDate;
                        row.LastPDCTimeTrans = last.PostingTime;
                        row.LastPDCBookingTypeTrans = last.PostingCode;
                        row["LastPDCEmployeeIDTrans"] = last.EmployeeID;
                        row.LastPDCEmployeeNameTrans = last.EmployeeNameTrans;
                    }
                    row.IsPinnedTrans = op.IsPinned;
                    row.PinnedStartDateTrans = op.PinnedStartDate;
                    row.PinnedStartTimeTrans = op.PinnedStartTime;
                    row.ExpectedPlannedEndDateFromNowTrans = end(now, perPiece).Date;
                    row.ExpectedPlannedEndTimeFromNowTrans = end(now, perPiece).SplitDateTimeIntoTimePart();
                    row.ExpectedRealEndDateFromNowTrans = end(now, realPerPiece).Date;
                    row.ExpectedRealEndTimeFromNowTrans = end(now, realPerPiece).SplitDateTimeIntoTimePart();
                    row.ExpectedPlannedEndDateFromLastPDCTrans = end(lastPDC, perPiece).Date;
                    row.ExpectedPlannedEndTimeFromLastPDCTrans = end(lastPDC, perPiece).SplitDateTimeIntoTimePart();
                    row.ExpectedRealEndDateFromLastPDCTrans = end(lastPDC, realPerPiece).Date;
                    row.ExpectedRealEndTimeFromLastPDCTrans = end(lastPDC, realPerPiece).SplitDateTimeIntoTimePart();
                    row.DelayWithPlannedPerformanceFromNowSecondsTrans = delay(now, perPiece);
                    row.DelayWithRealPerformanceFromNowSecondsTrans = delay(now, realPerPiece);
                    row.DelayWithPlannedPerformanceFromLastPDCSecondsTrans = delay(lastPDC, perPiece);
                    row.DelayWithRealPerformanceFromLastPDCSecondsTrans = delay(lastPDC, realPerPiece);
                    decimal tolerance = op.PlannedQuantity * perPiece * 0.1m;
                    decimal worst = row.DelayWithRealPerformanceFromNowSecondsTrans;
                    row.DelayTypeTrans = worst > tolerance ? BxPPSDataSet.VVDelayTypeEnum.Delayed : worst < -tolerance ? BxPPSDataSet.VVDelayTypeEnum.Early : BxPPSDataSet.VVDelayTypeEnum.OnTime;
                    row.DelayTypeIconTrans = System.IO.Path.Combine(imagesDir ?? "", row.DelayTypeTrans == BxPPSDataSet.VVDelayTypeEnum.Delayed ? "RedFlag.bmp"
                        : row.DelayTypeTrans == BxPPSDataSet.VVDelayTypeEnum.Early ? "YellowFlag.bmp" : "GreenFlag.bmp");
                    row["DelayTimeUnitTrans"] = timeUoM;
                    report.AddOperationDelayPrognosisReportRow(row);
                }
            }
            report.AcceptChanges();
            return report;
        }

        #endregion
    }
}
