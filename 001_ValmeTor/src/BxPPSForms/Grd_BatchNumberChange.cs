/*
 * Shows the batches of one item in one warehouse with their stock quantity and an editable change
 * quantity, then moves PDC booking quantities from one batch onto the batches the user filled in.
 * FillGrid loads the rows and resets a per-row array and a running total of change quantities.
 * ItemEvent_Validate keeps that total in step with each edit and reports it to the parent
 * Frm_BatchNumberChange, whose AllMissingQuantity caps it. FillGrid must run before any edit is
 * validated, because the array is indexed by grid row. BatchNumberChange reads the grid, splits
 * the matching PDC serial/batch rows across the chosen batches, logs each move, and hands
 * everything to the BLL module in one call.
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
    public class Grd_BatchNumberChange : global::ValmeTor.UISupport.BxPPSGridDA
    {
        #region Constants

        public const string GRIDUID = "GRDBNC";
		public const string ColUID_ChangeQuantity = "U_BXPCHQ";

        #endregion Constants

		#region Fields

		/// <summary>
		/// Sum of all entries in myChangeQuantities. ItemEvent_Validate keeps it equal to that sum,
		/// so a new row value can be checked without rescanning the grid.
		/// </summary>
		private decimal mySumOfChangeQuantities;

		/// <summary>
		/// Last accepted change quantity per grid row, indexed by row number. FillGrid sizes and
		/// zeroes it, so it is null until FillGrid has run.
		/// </summary>
		private decimal[] myChangeQuantities;

		#endregion Fields

        #region Constructor and Initialization

        protected override bool UseUDF { get { return false; } }

        public Grd_BatchNumberChange(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
			: base(app, parent, layoutConditions, GRIDUID, rows, false)
        {}

		/// <summary>
		/// Batch number and stock quantity are read only; only the change quantity column accepts
		/// input. The base call comes after these three columns are added.
		/// </summary>
		public override void InitializeComponent()
        {
			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, BoLinkedObject.lf_None).Editable = false; // Batch Number
			AddColumnForDataColumn(BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, BoLinkedObject.lf_None).Editable = false; // Batch Quantity
			AddColumn(L.ChangeQuantity, ColUID_ChangeQuantity, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18).Editable = true; // Change Quantity

            // UDF columns
            base.InitializeComponent();
        }

        public void DisableUDFColumns()
        {
            foreach (BxGridColumn column in myUDFColumns)
                column.Editable = false;
        }

        /// <summary>
        /// The checks run in both the before and after phases of the validate event, but the
        /// running totals change only after the action. An entry is rejected when it is negative,
        /// exceeds the row's stock quantity, or would push the grid total past the parent form's
        /// missing quantity.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
			if (eventData.ColUID == ColUID_ChangeQuantity)
			{
				decimal changeQuantity = GetValueDecimal(ColUID_ChangeQuantity, eventData.Row);
				if (changeQuantity < 0)
				{
					bubbleEvent.Value = false;
                    App.ShowErrorText(L.QuantityIsNegative);
				}
				else
				{
					if (changeQuantity > GetValueDecimal(BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, eventData.Row))
					{
						bubbleEvent.Value = false;
						App.ShowErrorText(L.ChangeQuanittyIsMoreThanTheStockQuantity);
					}
					else
					{
						// AllMissingQuantity is negated, so a shortage is held as a negative
						// number. The candidate total swaps this row's old value for the new one.
						// Example: AllMissingQuantity is -10 and the total is 6, of which this row
						// holds 2. Entering 5 gives 9 and is accepted; entering 7 gives 11 and is
						// rejected.
						if (-((Frm_BatchNumberChange)ParentForm).AllMissingQuantity < mySumOfChangeQuantities - myChangeQuantities[eventData.Row] + changeQuantity)
						{
							bubbleEvent.Value = false;
							App.ShowErrorText(L.SumOfChangeQuantitiesIsMoreThanAllMissing);
						}
						else
						{
							// The old row value is subtracted before the new one is added, which
							// keeps the sum exact when a row is edited repeatedly. The parent form
							// then receives the new total.
							if (!eventData.BeforeAction)
							{
								mySumOfChangeQuantities -= myChangeQuantities[eventData.Row];
								myChangeQuantities[eventData.Row] = changeQuantity;
								mySumOfChangeQuantities += myChangeQuantities[eventData.Row];
                                ((Frm_BatchNumberChange)ParentForm).SetAllChangeQuantity(mySumOfChangeQuantities);
							}
						}
					}
				}
			}
        }

        public void FillGrid(string itemCode, string warehouse)
        {
            try
            {
                // The finally block unfreezes the form even if the query or the filling throws.
                ContainerForm.Freeze();
                AsGridDataTable.Rows.Clear();
                BxPPSDataSet.BatchNumbersDataTable batchNumbersTable = App.BLLModulesManager.GetBLLModule().BatchNumbersQueryByItemCodeAndBatchNumberAndWarehouse(App.DBConnectionParams, itemCode, null, warehouse, false, false);
                int batchCnt = batchNumbersTable.Count;
                AppendRows(batchCnt);
                int rowNum = 0;
				// The total is reset and the array rebuilt with one slot per batch row, so both
				// match the freshly cleared grid, whose change column starts at 0.
				mySumOfChangeQuantities = 0;
				myChangeQuantities = new decimal[batchCnt];
                foreach (BxPPSDataSet.BatchNumbersRow batchNumbersRow in batchNumbersTable)
                {
                    SetValueString(rowNum, BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, batchNumbersRow.BatchNumberSBO);
                    SetValueDecimal(rowNum, BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, batchNumbersRow.QuantitySBO);
					SetValueDecimal(rowNum, ColUID_ChangeQuantity, 0);
					myChangeQuantities[rowNum] = 0;
                    rowNum++;
                }
				AutoResizeColumnsAndSetRowHeadersWidth();
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }

		/// <summary>
		/// Moves PDC booking quantity from batchNumber onto the batches given a positive change
		/// quantity. Target batches are used in grid order, and origin rows are taken booking group
		/// by booking group.
		/// </summary>
		public void BatchNumberChange(List<string> bookingCodes, string itemCode, string batchNumber, string comment)
		{
			// Work list of target batches and the quantity each can still take. The head entry is
			// consumed first and removed once it is used up.
			List<KeyValuePair<string, decimal>> newBatchNumbersAndQuantities = new List<KeyValuePair<string, decimal>>();
			int rowCount = RowCount;
			for (int idx = 0; idx < rowCount; idx++)
			{
				decimal changeRowQuantity = GetValueDecimal(ColUID_ChangeQuantity, idx);
				if (changeRowQuantity > 0)
				{
					string rowBatchNumber = GetValueString(BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn, idx);
					newBatchNumbersAndQuantities.Add(new KeyValuePair<string, decimal>(rowBatchNumber, changeRowQuantity));
				}
			}
			// Retrieve the PDC booking codes rows
			BxPPSDataSet.PDCSerialBatchDataTable oldPdcSerialBatchesTable = App.BLLModulesManager.GetBLLModule().PDCSerialBatchQueryForPDCBookingCodesAndItemCodeAndBatchNumber(App.DBConnectionParams, bookingCodes, itemCode, batchNumber);
			if (oldPdcSerialBatchesTable.Count > 0)
			{
				// Sort rows by bookingCode
				BxDictionary<string, List<BxPPSDataSet.PDCSerialBatchRow>> sortedRows = new BxDictionary<string, List<BxPPSDataSet.PDCSerialBatchRow>>();
				foreach (BxPPSDataSet.PDCSerialBatchRow r in oldPdcSerialBatchesTable)
				{
					if (!sortedRows.ContainsKey(r.BookingCode))
						sortedRows.Add(r.BookingCode, new List<BxPPSDataSet.PDCSerialBatchRow>());
					sortedRows[r.BookingCode].Add(r);
				}
				// Supply the batch numbers
				BxPPSDataSet.PDCSerialBatchDataTable newPdcSerialBatchesTable = BxPPSDataSet.Me.NewPDCSerialBatchDataTable();
				BxPPSDataSet.BatchReplaceHistoryDataTable newBatchReplacesHistoryTable = BxPPSDataSet.Me.NewBatchReplaceHistoryDataTable();
                #region Get replaced batch numbers efficently, accross PDC bookings
                // A single query fetches all affected bookings, so the loop can look up each row's
                // booking and its OriginalBooking by code.
                string WHERE = BxCoreUtility.ClauseIN(BxPPSDataSet.Me.PDCBooking.CodeColumn, bookingCodes);
                BxPPSDataSet.PDCBookingDataTable bookings = App.BLLModulesManager.GetBLLModule().PDCBookingsQuery(App.DBConnectionParams, WHERE, null);
                BxDictionary<string, BxPPSDataSet.PDCBookingRow> bookingsDictionaty = new BxDictionary<string, BxPPSDataSet.PDCBookingRow>();
                foreach (BxPPSDataSet.PDCBookingRow row in bookings)
                {
                    bookingsDictionaty.Add(row.Code, row);
                }
                #endregion Get replaced batch numbers efficently, accross PDC bookings
                // Allocate the batch numbers of the PDC bookings of the Current Selection accross new batches
				foreach (KeyValuePair<string, List<BxPPSDataSet.PDCSerialBatchRow>> pdcSerialBatchesBookingRows in sortedRows)
				{
					foreach (BxPPSDataSet.PDCSerialBatchRow pdcSerialBatchesRowOrigin in pdcSerialBatchesBookingRows.Value)
					{
						// Each pass splits off one new row. The loop ends when the origin row is
						// fully reassigned or no target quantity is left; in the second case the
						// remainder is handled by the leftover pass below.
						while (pdcSerialBatchesRowOrigin.Quantity > 0 && newBatchNumbersAndQuantities.Count > 0)
						{
                            #region Allocate batch
                            BxPPSDataSet.PDCSerialBatchRow pdcSerialBatchesRowNew = newPdcSerialBatchesTable.NewPDCSerialBatchRow();
							// The clone is taken before any quantities are adjusted, so it starts
							// with the origin row's remaining quantity and all its other fields.
							// It then gets a fresh sequence code and the target batch number.
							BxCoreUtility.CloneRowTyped(pdcSerialBatchesRowOrigin, pdcSerialBatchesRowNew);
							pdcSerialBatchesRowNew.Name = pdcSerialBatchesRowNew.Code = App.ServiceManager.GetNextSequence();
                            pdcSerialBatchesRowNew.SerialBatchNo = newBatchNumbersAndQuantities[0].Key;
                            #region Record batch replacement history
                            BxPPSDataSet.BatchReplaceHistoryRow batchReplacementHistoryRow = newBatchReplacesHistoryTable.NewBatchReplaceHistoryRow();
                            // The history row shares the new serial/batch row's code, which ties
                            // each history entry to the row it describes.
                            batchReplacementHistoryRow.Name = pdcSerialBatchesRowNew.Code;
                            batchReplacementHistoryRow.Code = pdcSerialBatchesRowNew.Code;
                            DateTime time = App.GetDateTimeNow();
                            batchReplacementHistoryRow.ReplacementDate = time.Date;
                            batchReplacementHistoryRow.ReplacementTime = new BxTime(time.Hour, time.Minute);
                            batchReplacementHistoryRow.PDCBookingCode = pdcSerialBatchesRowOrigin.BookingCode;
                            batchReplacementHistoryRow.PDCBatchRow = pdcSerialBatchesRowNew.Code;
                            string replacedBatch = null;
                            #region Adjust Replaced Batch in case of Maintenance Change
                            // When the booking has an OriginalBooking, the batch logged as
                            // replaced is that booking's first serial/batch row for the item,
                            // whatever its batch. Otherwise, or if that query returns nothing, the
                            // batchNumber argument is logged.
                            if (!BxCoreUtility.IsEmpty(bookingsDictionaty[pdcSerialBatchesRowOrigin.BookingCode].OriginalBooking))
                            {
                                BxPPSDataSet.PDCSerialBatchDataTable pdcSerialsOriginBookings = App.BLLModulesManager.GetBLLModule().PDCSerialBatchQueryForPDCBookingCodesAndItemCodeAndBatchNumber(App.DBConnectionParams, new List<string>(new string[] { bookingsDictionaty[pdcSerialBatchesRowOrigin.BookingCode].OriginalBooking }), itemCode, null);
                                // Select batch number
                                foreach (BxPPSDataSet.PDCSerialBatchRow pdcSerialBatchesRowOriginPrevious in pdcSerialsOriginBookings)
                                {
                                    // Only take the first one (if multiple indexes supported in the future, with bin locations)
                                    replacedBatch = pdcSerialBatchesRowOriginPrevious.SerialBatchNo;
                                    break;
                                }
                            }
                            #endregion Adjust Replaced Batch in case of Maintenance Change
                            batchReplacementHistoryRow.ReplacedBatch = replacedBatch == null ? batchNumber : replacedBatch;
                            #endregion Record batch replacement history
                            // Example: origin rows of 10 and 4, targets A 6 and B 5. The 10 row
                            // takes all of A (new row 6, origin 4, A removed), then B (new row
                            // keeps the cloned 4, B left with 1). The 4 row takes B's last 1
                            // (origin 3, B removed). The list is now empty, so 3 stays for the
                            // leftover pass.
                            if (pdcSerialBatchesRowOrigin.Quantity <= newBatchNumbersAndQuantities[0].Value)
							{
								newBatchNumbersAndQuantities[0] = new KeyValuePair<string, decimal>(newBatchNumbersAndQuantities[0].Key, newBatchNumbersAndQuantities[0].Value - pdcSerialBatchesRowOrigin.Quantity);
								pdcSerialBatchesRowOrigin.Quantity = 0;
							}
							else
							{
								// When the target holds less than the origin has left, the new row
								// carries only the target's quantity and the origin keeps the
								// difference.
								pdcSerialBatchesRowNew.Quantity = newBatchNumbersAndQuantities[0].Value;
								newBatchNumbersAndQuantities[0] = new KeyValuePair<string, decimal>(newBatchNumbersAndQuantities[0].Key, 0);
								pdcSerialBatchesRowOrigin.Quantity -= pdcSerialBatchesRowNew.Quantity;
							}
                            batchReplacementHistoryRow.ReplacedQty = pdcSerialBatchesRowNew.Quantity;
                            batchReplacementHistoryRow.ReplacementBatch = pdcSerialBatchesRowNew.SerialBatchNo;
                            batchReplacementHistoryRow.UserCode = App.DICompany.UserName;
                            if (newBatchNumbersAndQuantities[0].Value <= 0)
								newBatchNumbersAndQuantities.RemoveAt(0);
							newPdcSerialBatchesTable.AddPDCSerialBatchRow(pdcSerialBatchesRowNew);
                            newBatchReplacesHistoryTable.AddBatchReplaceHistoryRow(batchReplacementHistoryRow);
                            #endregion Allocate batch
                        }
					}
				}
				// Store the unallocated batch numbers and undo modified batch quantities
				foreach (KeyValuePair<string, List<BxPPSDataSet.PDCSerialBatchRow>> pdcSerialBatchesBookingRows in sortedRows)
				{
					// Each origin row with quantity left is re-added under a new code with its
					// original batch number. Together with the allocated rows, this covers the
					// original total.
					foreach (BxPPSDataSet.PDCSerialBatchRow pdcSerialBatchesRowOrigin in pdcSerialBatchesBookingRows.Value)
					{
						if (pdcSerialBatchesRowOrigin.Quantity > 0)
						{
							BxPPSDataSet.PDCSerialBatchRow pdcSerialBatchesRowNew = newPdcSerialBatchesTable.NewPDCSerialBatchRow();
							BxCoreUtility.CloneRowTyped(pdcSerialBatchesRowOrigin, pdcSerialBatchesRowNew);
							pdcSerialBatchesRowNew.Name = pdcSerialBatchesRowNew.Code = App.ServiceManager.GetNextSequence();
							newPdcSerialBatchesTable.AddPDCSerialBatchRow(pdcSerialBatchesRowNew);
						}
					}
				}
				// The old table passed here holds the origin rows, whose Quantity fields the loops
				// above reduced in memory.
				App.BLLModulesManager.GetBLLModule().PDCBatchNumberChange(App.DBConnectionParams, oldPdcSerialBatchesTable, newPdcSerialBatchesTable, newBatchReplacesHistoryTable);
			}
		}

        #endregion Constructor and Initialization
    }
}
