// Inventory documents the add-on's screens post through the DI API from request rows: issue of
// materials for production, stock transfers, receipts of products from production (in house and
// from an outsourcing supplier), goods receipts and goods receipts PO. An error is given back in
// the caller's message; outsourcing documents also update the purchase order's extension rows.
// The warehouse management (PMX) interface is not installed: its lookups find nothing.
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
        private static string Remarks(string reference2, string remarks, string journalMemo)
        {
            return string.Join(" ", new[] { remarks, reference2, journalMemo }.Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>The tag that ties an inventory document to the purchase order of the outsourcing extension (none without one).</summary>
        private string OutsourcingTag(BxDBConnectionParams dbParams, string purchaseOrderLineExtensionCode)
        {
            if (string.IsNullOrEmpty(purchaseOrderLineExtensionCode))
                return "";
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable t = new BxPPSDataSet.PurchaseOrderLineExtensionDataTable();
            BxPPSDataSet.PurchaseOrderLineExtensionRow row = First<BxPPSDataSet.PurchaseOrderLineExtensionRow>(Fill(dbParams, t, Q(t.CodeColumn) + " = @0", null, purchaseOrderLineExtensionCode));
            return row == null ? "" : " " + OutsourcingDocumentComment(row.PurchaseOrderDocNum, "");
        }

        /// <summary>Runs the posting; an error goes to <paramref name="errorMessage"/> and gives 0.</summary>
        private static int Posting(Func<int> post, ref string errorMessage)
        {
            try
            {
                return post();
            }
            catch (Exception e)
            {
                errorMessage = string.IsNullOrEmpty(errorMessage) ? e.Message : errorMessage + Environment.NewLine + e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Issues the requested materials for the production order (from the warehouse given, else
        /// each line's) and, for an outsourcing purchase order extension, adds the quantities to
        /// the delivered quantities of its materials; the goods issue's doc entry (0 on error).
        /// </summary>
        public int IssueForProduction(BxDBConnectionParams dbParams, BxPPSDataSet.IssueForProductionLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialBatches,
            DataTable binLocations, int prodOrderDocEntry, DateTime docDate, string purchaseOrderLineExtensionCode, string reference2, string remarks, string journalMemo,
            bool canPreValidateCorrespondents, ref string errorMessage, string warehouse)
        {
            return Posting(() =>
            {
                int number;
                int entry = AddDocument(dbParams, SAPbobsCOM.BoObjectTypes.oInventoryGenExit, null, docDate, DateTime.MinValue, Remarks(reference2, remarks, journalMemo) + OutsourcingTag(dbParams, purchaseOrderLineExtensionCode),
                    lines.Cast<BxPPSDataSet.IssueForProductionLineRequestRow>().Select(l => new DocumentLine(l.ItemCodeTrans, l.QuantityTrans, string.IsNullOrEmpty(warehouse) ? l.WarehouseCodeTrans : warehouse)), out number);
                if (entry > 0 && !string.IsNullOrEmpty(purchaseOrderLineExtensionCode))
                    AddToOutsourcedMaterials(dbParams, purchaseOrderLineExtensionCode, "QuantityDelivered",
                        lines.Cast<BxPPSDataSet.IssueForProductionLineRequestRow>().Select(l => new KeyValuePair<string, decimal>(Convert.ToString(l["ProductionOrderMaterialLineIDTrans"]), l.QuantityTrans)));
                return entry;
            }, ref errorMessage);
        }

        /// <summary>Adds quantities to a quantity column of the extension's materials, by their production order line.</summary>
        private void AddToOutsourcedMaterials(BxDBConnectionParams dbParams, string extensionCode, string column, IEnumerable<KeyValuePair<string, decimal>> quantitiesByLine)
        {
            BxPPSDataSet.PurchaseOrderLineMaterialsDataTable t = new BxPPSDataSet.PurchaseOrderLineMaterialsDataTable();
            InTransaction(dbParams, tx =>
            {
                Fill(tx, t, Q(t.Columns["PurchaseOrderLineExtensionCode"]) + " = @0", null, extensionCode);
                foreach (KeyValuePair<string, decimal> q in quantitiesByLine)
                {
                    BxPPSDataSet.PurchaseOrderLineMaterialsRow row = t.Cast<BxPPSDataSet.PurchaseOrderLineMaterialsRow>().FirstOrDefault(r => r.ProductionOrderMaterialLineID == q.Key);
                    if (row != null)
                        row[column] = Dec(row, column) + q.Value;
                }
                Save(tx, t);
            });
        }

        /// <summary>
        /// Transfers the requested items from the warehouse to the lines' target warehouses (an
        /// outsourcing transfer to the supplier's stock, also adding to the transferred quantities
        /// of the extension's materials); the transfer's doc entry (0 on error).
        /// </summary>
        public int StockTransfer(BxDBConnectionParams dbParams, BxPPSDataSet.StockTransferLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialBatches,
            string fromWarehouse, string linkedCustomer, string purchaseOrderLineExtensionCode, DateTime docDate, string reference2, string remarks, string journalMemo,
            bool canPreValidateCorrespondents, ref string errorMessage, bool isPmxManagedWarehouse, int prodOrderDocEntry)
        {
            return Posting(() =>
            {
                int number;
                int entry = AddDocument(dbParams, SAPbobsCOM.BoObjectTypes.oStockTransfer, linkedCustomer, docDate, DateTime.MinValue, Remarks(reference2, remarks, journalMemo) + " (" + fromWarehouse + ")" + OutsourcingTag(dbParams, purchaseOrderLineExtensionCode),
                    lines.Cast<BxPPSDataSet.StockTransferLineRequestRow>().Select(l => new DocumentLine(l.ItemCodeTrans, l.QuantityTrans, l.ToWarehouseTrans)), out number);
                if (entry > 0 && !string.IsNullOrEmpty(purchaseOrderLineExtensionCode))
                {
                    BxPPSDataObjectSet.ProductionOrders_LinesObjectList orderLines = ProdOrderLinesQueryByDocEntry(dbParams, prodOrderDocEntry);
                    AddToOutsourcedMaterials(dbParams, purchaseOrderLineExtensionCode, "QuantityTransfered", lines.Cast<BxPPSDataSet.StockTransferLineRequestRow>().Select(l =>
                    {
                        BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line = orderLines.FirstOrDefault(o => o.LineNumberSBO == Convert.ToInt32(l["ProductionOrderDocLineTrans"]));
                        return new KeyValuePair<string, decimal>(line == null ? null : line.BxID, l.QuantityTrans);
                    }));
                }
                return entry;
            }, ref errorMessage);
        }

        /// <summary>Transfers the requested items from the warehouse, for the shop floor transaction of the type (no outsourcing); the error, if any, in <paramref name="errorMessage"/>.</summary>
        public int StockTransfer(BxDBConnectionParams dbParams, BxPPSDataSet.StockTransferLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialBatches,
            string fromWarehouse, string linkedCustomer, int prodOrderDocEntry, DateTime docDate, string reference2, string remarks, string journalMemo, bool canPreValidateCorrespondents,
            out string errorMessage, BxPPSDataSet.VVPDCTransactionTypeEnum transactionType)
        {
            errorMessage = null;
            return StockTransfer(dbParams, lines, serialBatches, fromWarehouse, linkedCustomer, null, docDate, reference2, remarks, journalMemo, canPreValidateCorrespondents, ref errorMessage, false, prodOrderDocEntry);
        }

        /// <summary>Receives the requested products (a goods receipt), for the shop floor transaction of the type; the error, if any, in <paramref name="errorMessage"/>.</summary>
        public int GoodsReceipt(BxDBConnectionParams dbParams, BxPPSDataSet.ReceiptFromProductionLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialBatches,
            DataTable binLocations, int prodOrderDocEntry, DateTime docDate, string reference2, string remarks, string journalMemo, bool canPreValidateCorrespondents, out string errorMessage,
            int docSeries, BxPPSDataSet.VVPDCTransactionTypeEnum transactionType)
        {
            errorMessage = null;
            return ReceiveProducts(dbParams, lines, null, docDate, reference2, remarks, journalMemo, ref errorMessage);
        }

        /// <summary>
        /// Receives the requested products from production (each into its line's warehouse) and,
        /// for an outsourcing extension, adds the quantities to the received quantities of its products.
        /// </summary>
        private int ReceiveProducts(BxDBConnectionParams dbParams, BxPPSDataSet.ReceiptFromProductionLineRequestDataTable lines, string purchaseOrderLineExtensionCode, DateTime docDate,
            string reference2, string remarks, string journalMemo, ref string errorMessage)
        {
            return Posting(() =>
            {
                int number;
                int entry = AddDocument(dbParams, SAPbobsCOM.BoObjectTypes.oInventoryGenEntry, null, docDate, DateTime.MinValue, Remarks(reference2, remarks, journalMemo) + OutsourcingTag(dbParams, purchaseOrderLineExtensionCode),
                    lines.Cast<BxPPSDataSet.ReceiptFromProductionLineRequestRow>().Select(l => new DocumentLine(l.ProductCodeTrans, l.QuantityTrans, l.WarehouseCodeTrans)), out number);
                if (entry > 0 && !string.IsNullOrEmpty(purchaseOrderLineExtensionCode))
                {
                    BxPPSDataSet.PurchaseOrderLineProductsDataTable t = new BxPPSDataSet.PurchaseOrderLineProductsDataTable();
                    InTransaction(dbParams, tx =>
                    {
                        Fill(tx, t, Q(t.Columns["PurchaseOrderLineExtensionCode"]) + " = @0", null, purchaseOrderLineExtensionCode);
                        foreach (BxPPSDataSet.ReceiptFromProductionLineRequestRow l in lines)
                        {
                            BxPPSDataSet.PurchaseOrderLineProductsRow row = t.Cast<BxPPSDataSet.PurchaseOrderLineProductsRow>()
                                .FirstOrDefault(r => Convert.ToString(r["Code"]) == Convert.ToString(l["PurchaseOrderLineProductCodeTrans"]));
                            if (row != null)
                                row["QuantityReceived"] = Dec(row, "QuantityReceived") + l.QuantityTrans;
                        }
                        Save(tx, t);
                    });
                }
                return entry;
            }, ref errorMessage);
        }

        public void ReceiptFromProductionMainProductOutsourced(BxDBConnectionParams dbParams, BxPPSDataSet.ReceiptFromProductionLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialBatches,
            DataTable binLocations, string purchaseOrderLineExtensionCode, DateTime docDate, string reference2, string remarks, string journalMemo, bool canPreValidateCorrespondents, ref string errorMessage)
        {
            ReceiveProducts(dbParams, lines, purchaseOrderLineExtensionCode, docDate, reference2, remarks, journalMemo, ref errorMessage);
        }

        public void ReceiptFromProductionByOrUfProductOutsourced(BxDBConnectionParams dbParams, BxPPSDataSet.ReceiptFromProductionLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialBatches,
            DataTable binLocations, string purchaseOrderLineExtensionCode, DateTime docDate, string reference2, string remarks, string journalMemo, bool canPreValidateCorrespondents, ref string errorMessage)
        {
            ReceiveProducts(dbParams, lines, purchaseOrderLineExtensionCode, docDate, reference2, remarks, journalMemo, ref errorMessage);
        }

        public void ReceiptFromProductionMainProductInHouse(BxDBConnectionParams dbParams, BxPPSDataSet.ReceiptFromProductionLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialBatches,
            DataTable binLocations, DateTime postingDateTime, string reference2, string comments, string journalMemo, bool canPreValidateCorrespondents, ref string errorMessage)
        {
            ReceiveProducts(dbParams, lines, null, postingDateTime, reference2, comments, journalMemo, ref errorMessage);
        }

        public void ReceiptFromProductionByOrUfProductInHouse(BxDBConnectionParams dbParams, BxPPSDataSet.ReceiptFromProductionLineRequestDataTable lines, BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable serialBatches,
            DataTable binLocations, DateTime postingDateTime, string reference2, string comments, string journalMemo, bool canPreValidateCorrespondents, ref string errorMessage)
        {
            ReceiveProducts(dbParams, lines, null, postingDateTime, reference2, comments, journalMemo, ref errorMessage);
        }

        /// <summary>Receives the outsourced operation's quantity from the supplier against the purchase order (a goods receipt PO).</summary>
        public void GoodsReceiptPOCreate(BxDBConnectionParams dbParams, string supplierCode, int purchaseOrderDocEntry, string operationCode, double quantity, DateTime docDate,
            string reference2, string remarks, string journalMemo, string vendorRefNum, bool canPreValidateCorrespondents, ref string errorMessage)
        {
            BxPPSDataSet.PurchaseOrdersRow po = PurchaseOrderGetByDocEntry(dbParams, purchaseOrderDocEntry);
            string text = Remarks(reference2, remarks, journalMemo) + (po == null ? "" : " [PO " + po.DocNumSBO + "]") + (string.IsNullOrEmpty(vendorRefNum) ? "" : " " + vendorRefNum);
            Posting(() =>
            {
                int number;
                return AddDocument(dbParams, SAPbobsCOM.BoObjectTypes.oPurchaseDeliveryNotes, supplierCode, docDate, DateTime.MinValue, text,
                    new[] { new DocumentLine(operationCode, (decimal)quantity, null) }, out number);
            }, ref errorMessage);
        }

        /// <summary>
        /// After a receipt of <paramref name="quantity"/> of the order's main product in the client,
        /// which backflushes the order's backflush materials: what shop floor bookings or the
        /// outsourcing supplier already consumed of them is received back, so it is not taken twice.
        /// </summary>
        public void CompensateStocksForPDCAndOutsourcedLines(BxDBConnectionParams dbParams, int prodOrderDocEntry, decimal quantity, out string errorMessage)
        {
            errorMessage = null;
            BxPPSDataObjectSet.ProductionOrders_LinesObjectList lines = ProdOrderLinesQueryByDocEntry(dbParams, prodOrderDocEntry);
            List<DocumentLine> compensation = new List<DocumentLine>();
            BxPPSDataSet.PDCMaterialQuantitiesDataTable m = BxPPSDataSet.Me.PDCMaterialQuantities;
            BxPPSDataSet.PDCBookingDataTable b = BxPPSDataSet.Me.PDCBooking;
            BxPPSDataSet.PurchaseOrderLineMaterialsDataTable o = BxPPSDataSet.Me.PurchaseOrderLineMaterials;
            foreach (BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line in lines.Where(l => l.ProductionOrderIssueTypeSBO == BxPPSDataSet.VVIssueMethodEnum.Backflush
                && l.RowType != BxPPSDataSet.VVBOMRowTypeEnum.Operation && !IsProductRow(l.RowType)))
            {
                object booked = Scalar(dbParams, "SELECT SUM(" + Q(m.UsedQuantityColumn) + ") FROM " + Q(m) + " WHERE " + Q(m.ProductionOrderMaterialLineIDColumn) + " = @0 AND "
                    + Q(m.BookingCodeColumn) + " IN (SELECT " + Q(b.CodeColumn) + " FROM " + Q(b) + " WHERE " + NotUndone(b) + ")", line.BxID);
                object outsourced = Scalar(dbParams, "SELECT SUM(" + Q(o.QuantityDeliveredColumn) + ") FROM " + Q(o) + " WHERE " + Q(o.ProductionOrderMaterialLineIDColumn) + " = @0", line.BxID);
                decimal consumed = (booked == null ? 0m : Convert.ToDecimal(booked)) + (outsourced == null ? 0m : Convert.ToDecimal(outsourced));
                decimal already = Math.Max(0m, line.IssuedQuantitySBO - line.BaseQuantitySBO * quantity);
                decimal back = Math.Min(line.BaseQuantitySBO * quantity, Math.Max(0m, consumed - already));
                if (back > 0)
                    compensation.Add(new DocumentLine(line.ItemNoSBO, back, line.WarehouseSBO));
            }
            Posting(() =>
            {
                int number;
                return AddDocument(dbParams, SAPbobsCOM.BoObjectTypes.oInventoryGenEntry, null, DateTime.Today, DateTime.MinValue, "BX compensation " + prodOrderDocEntry, compensation, out number);
            }, ref errorMessage);
        }

        /// <summary>The default quality status of products received from production in the warehouse management system (none installed: empty).</summary>
        public string PMX_GetDefaultQualityStatusForProduction(BxDBConnectionParams dbParams)
        {
            return "";
        }

        /// <summary>The warehouse management data of the production order (none installed: no rows).</summary>
        public BxPPSDataSet.PMXProductionOrderExtensionDataTable PMX_GetProductionOrderPmxDatas(BxDBConnectionParams dbParams, int prodOrderDocEntry)
        {
            return new BxPPSDataSet.PMXProductionOrderExtensionDataTable();
        }

        /// <summary>Whether the production order's warehouse is run by the warehouse management system (only when its interface is installed).</summary>
        public bool PMX_GetProductionOrderWarehouseIsPMXManagedWarehouse(BxDBConnectionParams dbParams, int prodOrderDocEntry)
        {
            return PMXInterfaceEnabled;
        }
    }
}
