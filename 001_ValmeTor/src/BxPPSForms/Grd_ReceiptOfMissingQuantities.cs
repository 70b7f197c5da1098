/*
 * Lists, per batch of one item, the stock quantity and the failed quantity, proposes a receipt
 * quantity that lifts stock to cover the shortfall, and posts the entered quantities as one goods
 * receipt. FillGrid seeds the rows from a dictionary keyed by batch number. ItemEvent_Validate
 * recomputes the new stock column as the user edits a receipt quantity. GoodsReceipt turns the
 * grid into one request header with one serial/batch line per grid row and passes both tables to
 * the BLL module.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BxLib;
using BxPPSFlexProdMonitor;
using BxPPSDataSets;
using SAPbouiCOM;
using ValmeTor.Properties;
using BxPPSLocalization;
using BxLibCore;

namespace ValmeTor.BxPPSForms
{
    public class Grd_ReceiptOfMissingQuantities : global::ValmeTor.UISupport.BxPPSGridDA
    {
        #region Constants

        public const string GRIDUID = "GRDRMQ";
		public const string ColUID_MissingQuantity = "U_BXPMQ";
		public const string ColUID_ReceiptQuantity = "U_BXPRQ";
		public const string ColUID_NewStockQuantity = "U_BXPNSQ";

        #endregion Constants

        #region Constructor and Initialization

        protected override bool UseUDF { get { return false; } }

        public Grd_ReceiptOfMissingQuantities(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
			: base(app, parent, layoutConditions, GRIDUID, rows, false)
        {}

		public override void InitializeComponent()
        {
			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.ItemCodeSBOColumn, BoLinkedObject.lf_Items).Editable = false; // Item Code
			AddColumnForDataColumn(BxPPSDataSet.Me.Items.ItemNameSBOColumn, BoLinkedObject.lf_None).Editable = false; // Description
			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, BoLinkedObject.lf_None).Editable = false; // Batch Number

			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, BoLinkedObject.lf_None).Editable = false; // Stock Quantity
			AddColumn(L.FailedQuantity, ColUID_MissingQuantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18).Editable = false; // Failed Quantity
			AddColumn(L.ReceiptQuantity, ColUID_ReceiptQuantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18).Editable = true; // Receipt Quantity
			AddColumn(L.NewStockQuantity, ColUID_NewStockQuantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18).Editable = false; // New Stock Quantity

            // UDF columns
            base.InitializeComponent();
        }

        public void DisableUDFColumns()
        {
            foreach (BxGridColumn column in myUDFColumns)
                column.Editable = false;
        }

        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
            // The work happens only in the before phase, so a negative entry can be refused by
            // clearing bubbleEvent before it is committed.
            if(eventData.BeforeAction)
            {
				if (eventData.ColUID == ColUID_ReceiptQuantity)
				{
					// Rows below zero are skipped, since there is no row cell to read.
					if (eventData.Row >= 0)
					{
						decimal receiptQuantity = GetValueDecimal(eventData.ColUID, eventData.Row);
						if (receiptQuantity < 0) // Receipt quantity must be non-negative -> submit bubbling
						{
                            App.ShowErrorText(L.QuantityIsNegative);
							bubbleEvent.Value = false;
						}
						else
						{
                            decimal stockQuantity = GetValueDecimal(BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, eventData.Row);
                            decimal newStockQuantity = GetValueDecimal(ColUID_MissingQuantity, eventData.Row);
                            // New stock is stock plus the receipt being entered; for example,
                            // stock 3 with a receipt of 2 shows 5.
                            SetValueDecimal(ColUID_NewStockQuantity, eventData.Row, stockQuantity + receiptQuantity);
						}
					}
				}
            }
        }

        /// <summary>
        /// The result is BxCoreUtility.IsEmpty applied to the error message. When the grid total is
        /// zero, nothing is posted and errorMessage stays null.
        /// </summary>
        public bool GoodsReceipt(string itemCode, string comment, string warehouseCode, out string errorMessage)
        {
            BxPPSDataSet.ReceiptFromProductionLineRequestDataTable prodLineReceiptTable = BxPPSDataSet.Me.NewReceiptFromProductionLineRequestDataTable();
            int rowCount = RowCount;
            BxPPSDataSet.ReceiptFromProductionLineRequestRow prodLineReceiptRow = prodLineReceiptTable.NewReceiptFromProductionLineRequestRow();
            // The header uses the fixed code "0", and each line points back to it through
            // ReceiveFromProductionLineReqCodeTrans.
            prodLineReceiptRow.Name = prodLineReceiptRow.Code = "0";
			prodLineReceiptRow.ProductCodeTrans = itemCode;
			// Starts at 0 and is raised by each line's quantity in the loop, so the header
			// quantity ends up as the sum of the receipt column.
			prodLineReceiptRow.QuantityTrans = 0;
			prodLineReceiptRow.RejectedTrans = false; // Goods are good goods (no missing quantities here)
            prodLineReceiptRow.WarehouseCodeTrans = warehouseCode;
            // The profit center and account come from configuration service settings.
            prodLineReceiptRow.CostingCodeTrans = App.ServiceManager.ConfigService.PDCManagingRejectedBatchedPDCTransactionsProfitCenter;
            prodLineReceiptRow.AccountCodeTrans = App.ServiceManager.ConfigService.PDCManagingRejectedBatchedPDCTransactionsAccountCode;
            BxPPSDataSet.IssueReceiptLineSerialBatchRequestDataTable prodLineReceiptSerialBatchTable = BxPPSDataSet.Me.NewIssueReceiptLineSerialBatchRequestDataTable();
            // Every grid row becomes a line, including rows with a zero receipt quantity. Line
            // codes are the row index.
            for (int rowIdx = 0; rowIdx < rowCount; rowIdx++)
            {
                BxPPSDataSet.IssueReceiptLineSerialBatchRequestRow prodLineReceiptSerialBatchRow = prodLineReceiptSerialBatchTable.NewIssueReceiptLineSerialBatchRequestRow();
                prodLineReceiptSerialBatchRow.Name = prodLineReceiptSerialBatchRow.Code = rowIdx.ToString();
                prodLineReceiptSerialBatchRow.ItemCodeTrans = itemCode;
                prodLineReceiptSerialBatchRow.QuantityTrans = GetValueDecimal(ColUID_ReceiptQuantity, rowIdx);
                prodLineReceiptRow.QuantityTrans += prodLineReceiptSerialBatchRow.QuantityTrans;
                prodLineReceiptSerialBatchRow.ReceiveFromProductionLineReqCodeTrans = prodLineReceiptRow.Code;
                prodLineReceiptSerialBatchRow.SerialBatchNoTrans = GetValueString(BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, rowIdx);
                prodLineReceiptSerialBatchTable.AddIssueReceiptLineSerialBatchRequestRow(prodLineReceiptSerialBatchRow);
            }
            prodLineReceiptTable.AddReceiptFromProductionLineRequestRow(prodLineReceiptRow);
            errorMessage = null;
            if (prodLineReceiptRow.QuantityTrans > 0)
            {
                string docSeries = App.ServiceManager.ConfigService.DocSeries_GoodsReceipt;
                // Resolves the configured goods-receipt series name to its numbering series ID for
                // the DI API inventory entry object type.
                int docSeriesID = App.BLLModulesManager.GetBLLModule().GetDocumentNumberingSeriesByName(App.DBConnectionParams, docSeries, SAPbobsCOM.BoObjectTypes.oInventoryGenEntry);
                // One timestamp serves as the document time and, cut to the minute, as the time
                // formatted into the comment by L.BATCHFIXFormat.
                DateTime time = App.GetDateTimeNow();
                BxTime docTime = new BxTime(time.Hour, time.Minute);
                comment = L.BATCHFIXFormat(docTime.SBODisplayFormat, comment);
				App.BLLModulesManager.GetBLLModule().GoodsReceipt(App.DBConnectionParams, prodLineReceiptTable, prodLineReceiptSerialBatchTable, null, BxCoreUtility.NULL_Int, time, null, comment, null, false, out errorMessage, docSeriesID, BxPPSDataSets.BxPPSDataSet.VVPDCTransactionTypeEnum.ReceiptOfTheConfirmedItem);
            }
			return BxCoreUtility.IsEmpty(errorMessage);
        }

        /// <summary>
        /// Each dictionary entry is one batch: Key is the batch number, Value.Key its stock
        /// quantity, and Value.Value its failed quantity, which the formulas below treat as
        /// negative.
        /// </summary>
        public void FillGrid(string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllFailedQuantitiesByBatchNumber)
        {
            try
            {
                // The finally block unfreezes the form even if filling throws.
                ContainerForm.Freeze();
                AsGridDataTable.Rows.Clear();
                AppendRows(quantitiesAllFailedQuantitiesByBatchNumber.Count);
                int rowNum = 0;
                foreach (KeyValuePair<string, KeyValuePair<decimal, decimal>> batchNumberQuantities in quantitiesAllFailedQuantitiesByBatchNumber)
                {
                    SetValueString(rowNum, BxPPSDataSet.Me.BatchNumbers.ItemCodeSBOColumn, itemCode);
                    SetValueString(rowNum, BxPPSDataSet.Me.Items.ItemNameSBOColumn, itemName);
                    SetValueString(rowNum, BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, batchNumberQuantities.Key);
                    SetValueDecimal(rowNum, BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, batchNumberQuantities.Value.Key);
					SetValueDecimal(rowNum, ColUID_MissingQuantity, batchNumberQuantities.Value.Value);
					// When stock is below the shortfall (-failed), the proposed receipt is the gap
					// and new stock equals the shortfall; otherwise the receipt is 0 and stock is
					// unchanged. Example: stock 3 with failed -5 gives receipt 2 and new stock 5.
					// Stock 7 with failed -5 gives receipt 0 and new stock 7.
					SetValueDecimal(rowNum, ColUID_ReceiptQuantity, batchNumberQuantities.Value.Key < -batchNumberQuantities.Value.Value ? -batchNumberQuantities.Value.Value - batchNumberQuantities.Value.Key : 0);
					SetValueDecimal(rowNum, ColUID_NewStockQuantity, batchNumberQuantities.Value.Key < -batchNumberQuantities.Value.Value ? -batchNumberQuantities.Value.Value : batchNumberQuantities.Value.Key);
                    rowNum++;
                }
				AutoResizeColumnsAndSetRowHeadersWidth();
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }

        #endregion Constructor and Initialization
    }
}
