/*
 * Lists, per batch of one item, the quantity issued, an editable quantity to undo, and the stock
 * before and after, then asks the BLL module to reverse the chosen amounts for a set of PDC
 * bookings. FillGrid seeds the rows with nothing undone. ItemEvent_Validate keeps each undo
 * between 0 and the issued quantity and refreshes the new stock column. Undo collects the batches
 * with a positive undo quantity and passes them in a single call.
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
    public class Grd_UndoingBatchIssues : global::ValmeTor.UISupport.BxPPSGridDA
    {
        #region Constants

        public const string GRIDUID = "GRDUBI";
		public const string ColUID_UndoneQuantity = "U_BXPUDQ";
		public const string ColUID_IssuedQuantity = "U_BXPIQ";
		public const string ColUID_ReceiptQuantity = "U_BXPRQ";
		public const string ColUID_NewStockQuantity = "U_BXPNSQ";

        #endregion Constants

        #region Constructor and Initialization

        protected override bool UseUDF { get { return false; } }

        public Grd_UndoingBatchIssues(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
			: base(app, parent, layoutConditions, GRIDUID, rows, false)
        {}

		public override void InitializeComponent()
        {
			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.ItemCodeSBOColumn, BoLinkedObject.lf_Items).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.Items.ItemNameSBOColumn, BoLinkedObject.lf_None).Editable = false; // Description
			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, BoLinkedObject.lf_None).Editable = false; // Batch Number
			AddColumn(L.IssuedQuantity, ColUID_IssuedQuantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18).Editable = false; // Issued Quantity
			AddColumn(L.UndoneQuantity, ColUID_UndoneQuantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18).Editable = true; // Undone Quantity
			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, BoLinkedObject.lf_None).Editable = false; // Stock Quantity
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
            // The checks run in the before phase, so an out-of-range value can be refused by
            // clearing bubbleEvent before it is committed.
            if(eventData.BeforeAction)
            {
				if (eventData.ColUID == ColUID_UndoneQuantity)
				{
					if (eventData.Row >= 0)
					{
						decimal undoneQuantity = GetValueDecimal(eventData.ColUID, eventData.Row);
						if (undoneQuantity < 0) // Undone quantity must be non-negative -> submit bubbling
						{
							App.ShowErrorText(L.QuantityIsNegative);
							bubbleEvent.Value = false;
						}
                        else if (undoneQuantity > GetValueDecimal(ColUID_IssuedQuantity, eventData.Row))
                        {
                            App.ShowErrorText(L.UndoneQuantityIsMoreThanTheIssuedQuantity);
                            bubbleEvent.Value = false;
                        }
						else
						{
							decimal stockQuantity = GetValueDecimal(BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, eventData.Row);
                            // Example: with 8 issued and stock 2, undoing 5 shows new stock 7;
                            // undoing 9 would have been refused above.
                            SetValueDecimal(ColUID_NewStockQuantity, eventData.Row, stockQuantity + undoneQuantity);
						}
					}
				}
            }
        }

		public virtual string BXPREFIX_BXP
		{
			get { return "BXP"; }
		}

		/// <summary>
		/// Returns the BLL module's result, and errorMessage is whatever that call reports.
		/// </summary>
		public bool Undo(List<string> bookingCodes, string itemCode, string comment, out string errorMessage)
		{
			// Only rows with a positive undo quantity are added, keyed by batch number using the
			// library's dictionary comparer.
			BxDictionary<string, decimal> batchNumbersAndQuantities = new BxDictionary<string, decimal>(BxCoreUtility.DictionaryEqualityComparer);
			int rowCount = RowCount;
			for (int idx = 0; idx < rowCount; idx++)
			{
				decimal undoneRowQuantity = GetValueDecimal(ColUID_UndoneQuantity, idx);
				if (undoneRowQuantity > 0)
				{
					string rowBatchNumber = GetValueString(BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, idx);
					batchNumbersAndQuantities.Add(rowBatchNumber, undoneRowQuantity);
				}
			}
            errorMessage = null;
            DateTime time = App.GetDateTimeNow();
            BxTime docTime = new BxTime(time.Hour, time.Minute);
            // The comment is prefixed with the current time, to the minute, via L.BATCHFIXFormat
            // before it reaches the BLL call.
            comment = L.BATCHFIXFormat(docTime.SBODisplayFormat, comment);
            return App.BLLModulesManager.GetBLLModule().PDCUndoForItemAndBatchNumbers(App.DBConnectionParams, batchNumbersAndQuantities, bookingCodes, itemCode, out errorMessage, comment);
		}

        /// <summary>
        /// Value.Value is negated to show the issued quantity. Value.Key is the stock quantity,
        /// which also seeds the new stock column, since nothing is undone yet.
        /// </summary>
        public void FillGrid(string itemCode, string itemName, BxDictionary<string, KeyValuePair<decimal, decimal>> quantitiesAllFailedQuantitiesByBatchNumber)
        {
            try
            {
                ContainerForm.Freeze();
                AsGridDataTable.Rows.Clear();
                AppendRows(quantitiesAllFailedQuantitiesByBatchNumber.Count);
                int rowNum = 0;
                foreach (KeyValuePair<string, KeyValuePair<decimal, decimal>> batchNumberQuantities in quantitiesAllFailedQuantitiesByBatchNumber)
                {
                    SetValueString(rowNum, BxPPSDataSet.Me.BatchNumbers.ItemCodeSBOColumn, itemCode);
                    SetValueString(rowNum, BxPPSDataSet.Me.Items.ItemNameSBOColumn, itemName);
                    SetValueString(rowNum, BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, batchNumberQuantities.Key);
					SetValueDecimal(rowNum, ColUID_IssuedQuantity, -batchNumberQuantities.Value.Value);
					SetValueDecimal(rowNum, ColUID_UndoneQuantity, 0);
					SetValueDecimal(rowNum, BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, batchNumberQuantities.Value.Key);
					SetValueDecimal(rowNum, ColUID_NewStockQuantity, batchNumberQuantities.Value.Key);
                    rowNum++;
                }
				AutoResizeColumnsAndSetRowHeadersWidth();
            }
            finally
            {
                // The finally block unfreezes the form even if filling throws.
                ContainerForm.UnFreeze();
            }
        }

        #endregion Constructor and Initialization
    }
}
