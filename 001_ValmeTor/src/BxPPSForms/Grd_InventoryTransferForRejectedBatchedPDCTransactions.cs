/*
 * Lets the user move quantities of one item's batches from a source warehouse to a destination
 * warehouse through an editable grid. FillGrid writes one row per batch with its destination and
 * failed quantities, sums the batch's stock in the source warehouse, and proposes a transfer
 * quantity capped by that stock. ItemEvent_Validate keeps each edited transfer quantity between
 * zero and the row's source quantity. InventoryTransfer reads the positive transfer quantities
 * back out of the grid and submits them as a single stock transfer line with one batch request per
 * batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using BxLib;
using BxPPSDataSets;
using BxLibCore;
using ValmeTor.UISupport;

using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Class to inventory Transfer For Rejected Batched PDC Transactions
    /// </summary>
    public class Grd_InventoryTransferForRejectedBatchedPDCTransactions : BxPPSGridDA
    {
        /// <summary>
        /// The UID by default for the this custom grid
        /// </summary>
        public const string GRIDUID = "GRDIT";
        #region ColUIDs

        /// <summary>
        /// Mising Quantity
        /// </summary>
        public const string ColUID_MissingQuantity = "U_BXPMQ";

        /// <summary>
        /// Transfer Quantity
        /// </summary>
        public const string ColUID_TransferQuantity = "U_BXPTQ";

        /// <summary>
        /// Source Quantity
        /// </summary>
        public const string ColUID_SourceQuantity = "U_BXPSQ";

        /// <summary>
        /// Destination Quantity
        /// </summary>
        public const string ColUID_DestinationQuantity = "U_BXPDQ";

        #endregion

        /// <summary>
        /// This grid adds no UDF columns.
        /// </summary>
        protected override bool UseUDF { get { return false; } }

        /// <summary>
        /// Grd Inventory Transfer For Rejected Batched PDC Transactionsr constructor
        /// </summary>
        /// <param name="app">The application</param>
        /// <param name="parent">The parent bx UI component</param>
        /// <param name="layoutConditions">The Layout condition </param>
        /// <param name="rows">The grid rows </param>
        public Grd_InventoryTransferForRejectedBatchedPDCTransactions(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
            : base(app, parent, layoutConditions, GRIDUID, rows, false, null)
        {
        }

        /// <summary>
        /// Initialize Component 
        /// </summary>
        public override void InitializeComponent()
        {
            this.AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.ItemCodeSBOColumn, BoLinkedObject.lf_Items).Editable = false;
            this.AddColumnForDataColumn(BxPPSDataSet.Me.Items.ItemNameSBOColumn, BoLinkedObject.lf_None).Editable = false;
            this.AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, BoLinkedObject.lf_None).Editable = false;
            this.AddColumn(BxPPSLocalization.L.DestinationQuantity, Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_DestinationQuantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18, BoLinkedObject.lf_None).Editable = false;
            this.AddColumn(BxPPSLocalization.L.FailedQuantity, Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_MissingQuantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18, BoLinkedObject.lf_None).Editable = false;
            this.AddColumn(BxPPSLocalization.L.SourceQuantity, Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_SourceQuantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18, BoLinkedObject.lf_None).Editable = false;
            this.AddColumn(BxPPSLocalization.L.TransferQuantity, Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_TransferQuantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18, BoLinkedObject.lf_None).Editable = true;
            base.InitializeComponent();
        }

        /// <summary>
        /// To disable the UDF columns
        /// </summary>
        public void DisableUDFColumns()
        {
            foreach (var col in myUDFColumns)
                col.Editable = false;
        }

        /// <summary>
        /// Item event Validate
        /// </summary>
        /// <param name="eventData">The btx item event</param>
        /// <param name="bubbleEvent">The btx bubble event</param>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
            // The checks run before the value is committed, so setting bubbleEvent to false
            // rejects the edit.
            if (eventData.BeforeAction)
            {
                // Only the transfer quantity column on a data row (Row >= 0) is checked. It is the
                // only editable column.
                if ((eventData.ColUID == Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_TransferQuantity) && (eventData.Row >= 0))
                {
                    decimal transferQuantity = GetValueDecimal(eventData.ColUID, eventData.Row);
                    // Zero passes this check and simply leaves the batch out of a later
                    // InventoryTransfer. A value above the source column, such as 7 against a
                    // source of 5, is rejected by the next check.
                    if (transferQuantity < 0)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.QuantityIsNegative);
                        bubbleEvent.Value = false;
                    }
                    else if (transferQuantity > GetValueDecimal(Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_SourceQuantity, eventData.Row))
                    {
                        App.ShowErrorText(BxPPSLocalization.L.TransferQuantityIsMoreThanTheSourceQuantity);
                        bubbleEvent.Value = false;
                    }
                }
            }
        }

        public virtual string BXPREFIX_BXP
        {
            get { return "BXP"; }
        }

        /// <summary>
        /// Inventory Transfer
        /// </summary>
        /// <param name="bookingCodes">The list of booking codes</param>
        /// <param name="itemCode">The item code</param>
        /// <param name="sourceWarehouse">The source warehouse</param>
        /// <param name="destinationWarehouse">The destinatio warehouse</param>
        /// <param name="comment">The comment</param>
        /// <param name="errorMessage">The out error message</param>
        /// <returns>True if the inventory Transfer is completed, false otherwise</returns>
        public bool InventoryTransfer(List<string> bookingCodes, string itemCode, string sourceWarehouse, string destinationWarehouse, string comment, out string errorMessage)
        {
            // Maps batch number to quantity for rows whose transfer quantity is above zero. If
            // every row is zero, no batch requests are built and the line quantity stays 0.
            BxDictionary<string, decimal> _quantitiesByBatchNumber = new BxDictionary<string, decimal>(BxCoreUtility.DictionaryEqualityComparer);
            int rowCount = this.RowCount;
            for (int row = 0; row < rowCount; row++)
            {
                decimal transferQuantity = GetValueDecimal(Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_TransferQuantity, row);
                if (transferQuantity > 0)
                {
                    string batchNumber = GetValueString(BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, row);
                    _quantitiesByBatchNumber.Add(batchNumber, transferQuantity);
                }
            }

            BxPPSDataSet.StockTransferLineRequestDataTable stockTransferLineRequests = BxPPSDataSet.Me.NewStockTransferLineRequestDataTable();

            // A single transfer line is built for the item. Its quantity starts at 0 and is summed
            // from the batch entries in the loop below.
            BxPPSDataSet.StockTransferLineRequestRow stockTransferLineRequest = stockTransferLineRequests.NewStockTransferLineRequestRow();
            stockTransferLineRequest.ItemCodeTrans = itemCode;
            stockTransferLineRequest.QuantityTrans = 0;
            stockTransferLineRequest.ToWarehouseTrans = destinationWarehouse;
            stockTransferLineRequest.DistributionRuleTrans = App.ServiceManager.ConfigService.PDCManagingRejectedBatchedPDCTransactionsProfitCenter;
            // Each batch request row refers back to the line through its code "1", via
            // StockTransferLineReqCodeTrans.
            stockTransferLineRequest.Name = stockTransferLineRequest.Code = "1";

            int i = 0;
            BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable issueReceiptLineSerialBatchRequests = BxPPSDataSet.Me.NewIssueReceiptLineSerialBatchRequestDataTable();
            foreach (var pair in _quantitiesByBatchNumber)
            {
                BxPPSDataSet.IssueReceiptLineSerialBatchRequestRow issueReceiptLineSerialBatchRequest = issueReceiptLineSerialBatchRequests.NewIssueReceiptLineSerialBatchRequestRow();
                // Batch request codes count up from "0". For example, batches A with 3 and B with
                // 2 get codes "0" and "1", and the line quantity becomes 5.
                issueReceiptLineSerialBatchRequest.Name = issueReceiptLineSerialBatchRequest.Code = (i++).ToString();
                issueReceiptLineSerialBatchRequest.ItemCodeTrans = itemCode;
                issueReceiptLineSerialBatchRequest.SerialBatchNoTrans = pair.Key;
                issueReceiptLineSerialBatchRequest.QuantityTrans = pair.Value;
                stockTransferLineRequest.QuantityTrans += pair.Value;
                issueReceiptLineSerialBatchRequest.StockTransferLineReqCodeTrans = stockTransferLineRequest.Code;
                issueReceiptLineSerialBatchRequests.AddIssueReceiptLineSerialBatchRequestRow(issueReceiptLineSerialBatchRequest);
            }

            // The line is added only after the loop, so it enters the table with its final summed
            // quantity.
            stockTransferLineRequests.AddStockTransferLineRequestRow(stockTransferLineRequest);

            DateTime tasksDateTime = App.GetDateTimeNow();
            BxTime bxTime = new BxTime(tasksDateTime.Hour, tasksDateTime.Minute);
            // The comment is rebuilt with the current hour and minute through BATCHFIXFormat
            // before it is sent.
            comment = BxPPSLocalization.L.BATCHFIXFormat(bxTime.SBODisplayFormat, comment);

            // The transfer issues from sourceWarehouse, while each line carries
            // destinationWarehouse. The call is tagged with the rejected-batched-PDC transaction
            // type, and its outcome comes back only through errorMessage.
            App.BLLModulesManager.GetBLLModule().StockTransfer(App.DBConnectionParams, stockTransferLineRequests, issueReceiptLineSerialBatchRequests, sourceWarehouse, null, BxCoreUtility.NULL_Int, tasksDateTime, null, comment, null, false, out errorMessage, BxPPSDataSet.VVPDCTransactionTypeEnum.PDCTransactionsManagingRejectedBatchedPDCTransactions);

            // Success is judged only by the error message being empty.
            return BxCoreUtility.IsEmpty(errorMessage);
        }

        /// <summary>
        /// To fill to have a more easy access to the grid
        /// Also easier to access to all the field and modify some fields without problems of read-only
        /// </summary>
        /// <param name="itemCode">Item code to display</param>
        /// <param name="itemName">Item name text to display</param>
        /// <param name="quantitiesAllFailedQuantitiesByBatchNumber">The batch numbers</param>
        /// <param name="sourceWarehouse">The source warehouse</param>
        public void FillGrid(string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllFailedQuantitiesByBatchNumber, string sourceWarehouse)
        {
            try
            {
                // Freeze sits inside the try, so the finally block's UnFreeze runs even if a
                // lookup or write fails.
                ContainerForm.Freeze();

                // Existing rows are dropped before the new rows are appended, so each call
                // replaces the grid content.
                this.AsGridDataTable.Rows.Clear();
                this.AppendRows(quantitiesAllFailedQuantitiesByBatchNumber.Count);

                int i = 0;
                // Each key is a batch number. Its value holds the destination quantity (Key) and
                // the failed quantity (Value).
                foreach (var pair in quantitiesAllFailedQuantitiesByBatchNumber)
                {
                    this.SetValueString(i, BxPPSDataSet.Me.BatchNumbers.ItemCodeSBOColumn, itemCode);
                    this.SetValueString(i, BxPPSDataSet.Me.Items.ItemNameSBOColumn, itemName);
                    this.SetValueString(i, BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, pair.Key);
                    this.SetValueDecimal(i, Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_DestinationQuantity, pair.Value.Key);
                    this.SetValueDecimal(i, Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_MissingQuantity, pair.Value.Value);

                    decimal sourceQuantity = 0;
                    // The source quantity sums QuantitySBO over every row returned for this item,
                    // batch and source warehouse. If no rows come back, it is 0.
                    BxPPSDataSet.BatchNumbersDataTable _results = App.BLLModulesManager.GetBLLModule().BatchNumbersQueryByItemCodeAndBatchNumberAndWarehouse(App.DBConnectionParams, itemCode, pair.Key, sourceWarehouse, false, false);
                    foreach (var _row in _results)
                    {
                        sourceQuantity += _row.QuantitySBO;
                    }
                    this.SetValueDecimal(i, Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_SourceQuantity, sourceQuantity);

                    // The proposal is the amount by which the negated failed quantity exceeds the
                    // destination quantity, or else 0. For example, destination 2 with failed -5
                    // gives 5 - 2 = 3, while destination 6 with failed -5 gives 0.
                    decimal transferQuantity = pair.Value.Key >= -pair.Value.Value ? 0 : (-pair.Value.Value - pair.Value.Key);

                    // The proposal is capped at the available stock. A proposal of 3 against a
                    // source quantity of 1 writes 1, which also passes the check in
                    // ItemEvent_Validate.
                    if (transferQuantity > sourceQuantity)
                        transferQuantity = sourceQuantity;

                    this.SetValueDecimal(i, Grd_InventoryTransferForRejectedBatchedPDCTransactions.ColUID_TransferQuantity, transferQuantity);

                    i++;
                }

                AutoResizeColumnsAndSetRowHeadersWidth();
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }
    }
}
