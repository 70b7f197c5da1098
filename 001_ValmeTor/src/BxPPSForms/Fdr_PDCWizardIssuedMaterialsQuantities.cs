/*
 * Lets a shop-floor user record which materials, and which serial or batch numbers, a production
 * booking consumed, and keeps required, used and open quantities in step as they are entered. The
 * nested materials grid shows one row per production order material line. The folder ties that
 * grid to the serial/batch grid and to the entry fields. On load, FillGrids either builds the grid
 * from the order's material lines or rebuilds it from quantities stored earlier in the wizard.
 * After that, validate and item-pressed events route scans and typed quantities through the Event_
 * handlers, and each handler ends in RecalculateQtyCellsInMaterialsGrid. OnNextButtonPressed
 * checks that the serial/batch totals match the used quantities before handing control back to the
 * wizard.
 */
using System;
using System.Windows.Forms;
using BxLib;
using BxLibCore;
using SAPbouiCOM;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// Wizard folder that hosts the materials grid, the serial/batch grid and their entry fields
	/// for one booking of the wizard's current production order operation.
	/// </summary>
	public class Fdr_PDCWizardIssuedMaterialsQuantities : Fdr_PDCWizardBase
	{
		/// <summary>
		/// Materials grid. Each row holds a material line's code, name, type, serial/batch flag,
		/// warehouse, and required/used/open quantities for this booking and for all bookings of
		/// the operation. Rows are keyed by the material line ObjEntry (BxID) through the base
		/// class's ObjEntry lookup.
		/// </summary>
		public class Grd_UsedMaterials : Grd_PDCQuantitiesBaseFolders
		{
			/// <summary>
			/// UID of the grid item; OnItemPressed compares event item UIDs against it.
			/// </summary>
			public const string UID_GRIDMATERIALSQUANTITIES = "BXGRDMAT";

			/// <summary>
			/// Column handles are assigned in InitializeComponent; every quantity getter and setter
			/// below reads or writes through their UniqueID.
			/// </summary>
			protected BxGridColumn myMaterialObjEntryColumn;
			protected BxGridColumn myMaterialCodeColumn;
			protected BxGridColumn myMaterialNameColumn;
			protected BxGridColumn myMaterialTypeColumn;
			protected BxGridColumn myMaterialSerialOrBatchedColumn;
			protected BxGridColumn myRequiredQuantityAllOpColumn;
			protected BxGridColumn myUsedQuantityAllOpColumn;
			protected BxGridColumn myOpenQuantityAllOpColumn;
			protected BxGridColumn myRequiredQuantityColumn;
			protected BxGridColumn myUsedQuantityColumn;
			protected BxGridColumn myOpenQuantityColumn;
			protected BxGridColumn myWarehouseColumn;

			protected new ValmeTor App
			{
				get { return base.App; }
			}

			/// <summary>
			/// These overrides give the base class the columns it uses to find rows by ObjEntry and
			/// by item code.
			/// </summary>
			protected override BxGridColumn ObjEntryColumn
			{
				get { return myMaterialObjEntryColumn; }
			}

			protected override BxGridColumn ItemCode
			{
				get { return myMaterialCodeColumn; }
			}

			protected override BxGridColumn ItemName
			{
				get { return myMaterialNameColumn; }
			}
			/// <summary>
			/// Maps material line BxID to the used quantity already booked by other bookings of the
			/// same work center and operation. FillGrid clears and fills it.
			/// RecalculateOpenQuantitiesForObjEntry and RecalculateQtyCellsInMaterialsGrid index it
			/// by ObjEntry to turn this booking's used quantity into an all-bookings total.
			/// </summary>
			public BxDictionary<string, decimal> UsedQtyOtherBookingsInit = new BxDictionary<string, decimal>();
			public Grd_UsedMaterials(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows, Wiz_PDCSimpleShopFloorFoldersTerminalInterface wizard)
				: base(app, parent, layoutConditions, rows, UID_GRIDMATERIALSQUANTITIES, wizard)
			{
			}

			/// <summary>
			/// Columns are added in display order, and every one is read-only; quantities change
			/// only through code. base.InitializeComponent runs last, after all columns exist.
			/// </summary>
			public override void InitializeComponent()
			{
				myMaterialObjEntryColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.ProductionOrderMaterialLineIDColumn);
				myMaterialObjEntryColumn.Editable = false;

				myMaterialCodeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.MaterialCodeColumn, BoLinkedObject.lf_Items);
				myMaterialCodeColumn.Editable = false;

				myMaterialNameColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.MaterialNameTransColumn);
				myMaterialNameColumn.Editable = false;

				myMaterialTypeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.MaterialTypeColumn);
				myMaterialTypeColumn.Editable = false;
				myMaterialTypeColumn.ComboDisplayDescription = true;

				myMaterialSerialOrBatchedColumn = AddColumn(BxPPSLocalization.L.SerialBatch, "SerBatch", BoGridColumnType.gct_EditText, BoFieldsType.ft_Text, 1);
				myMaterialSerialOrBatchedColumn.Editable = false;

				myRequiredQuantityAllOpColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.RequiredQuantityAllOpTransColumn);
				myRequiredQuantityAllOpColumn.Editable = false;

				myUsedQuantityAllOpColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.UsedQuantityAllOpTransColumn);
				myUsedQuantityAllOpColumn.Editable = false;

				myOpenQuantityAllOpColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.OpenQuantityAllOpTransColumn);
				myOpenQuantityAllOpColumn.Editable = false;

				myRequiredQuantityColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.RequiredQuantityTransColumn);
				myRequiredQuantityColumn.Editable = false;

				myUsedQuantityColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.UsedQuantityColumn);
				myUsedQuantityColumn.Editable = false;

				myOpenQuantityColumn = AddColumnForDataColumn(BxPPSDataSet.Me.PDCMaterialQuantities.OpenQuantityTransColumn);
				myOpenQuantityColumn.Editable = false;

				myWarehouseColumn = AddColumnForDataColumn(BxPPSDataSet.Me.ProductionOrders_Lines.WarehouseSBOColumn);
				myWarehouseColumn.Editable = false;

				base.InitializeComponent();
			}

			/// <summary>
			/// Sums UsedQuantity over the stored material quantity rows for this material line,
			/// filtered by the current booking's work center and operation. Returns 0 when the
			/// query finds no rows.
			/// </summary>
			public decimal ComputeUsedQtyOtherBookings(string materialBxID)
			{
			    decimal UsedQtyOtherBookings = 0.0M;
			    BxPPSDataSet.PDCMaterialQuantitiesDataTable PDCMaterialQuantitiesDataTable = App.BLLModulesManager.GetPDCBLLModule().PDCMaterialQuantitiesQueryByMaterialBxIDAndWorkCenterAndOperationID(App.DBConnectionParams, materialBxID, myWizard.PDCBookingRow.WorkCenter, myWizard.PDCBookingRow.ProductionOrderOperationID, false);

			    foreach (var PDCMaterialQuantitiesRow in PDCMaterialQuantitiesDataTable)
			    {
			        UsedQtyOtherBookings += PDCMaterialQuantitiesRow.UsedQuantity;
			    }

			    return UsedQtyOtherBookings;
			}
		    
            /// <summary>
            /// Looks up the item in master data on each call; true when the item is batch-managed,
            /// serial-managed or both.
            /// </summary>
            public bool IsSerialOrBatchNumberedItem2(string item)
            {
                BxPPSDataSet.ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);

                return itemRow.ManageBatchNumbersSBO || itemRow.ManageSerialNumbersSBO;
            }

            /// <summary>
            /// Rebuilds the grid from the production order's material lines. operationQuantity
            /// scales each line's base quantity. totalUsedBookedQuantityUpToNow adds extra demand
            /// for ShavingDisassembly lines. isDisassembly flips the signs of the required
            /// quantities.
            /// </summary>
            public void FillGrid(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectList materials, decimal operationQuantity, decimal totalUsedBookedQuantityUpToNow, bool isDisassembly)
			{
				// Deletes from the last row backwards so the indices of the rows not yet deleted
				// stay valid; the while loop then removes whatever is still left.
				for (int i = RowCount - 1; i >= 0; i--)
				{
					DeleteRow(i);
				}
				while (RowCount > 0) DeleteRow(RowCount - 1);

				// One grid row per material line; index below walks the rows in the same order as
				// the materials list.
				AppendRows(materials.Count);

				var dataTable = GetDataTableData();

				var listMaterialLineID = new System.Collections.Generic.List<string>();
				foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow materialBxID in materials)
				{
					listMaterialLineID.Add(materialBxID.BxID);
				}

				// The planned in-house quantities are read by position
				// (materialsPlannedInHouseQty[index]), so this list is taken to be in the same
				// order as listMaterialLineID.
				System.Collections.Generic.List<decimal> materialsPlannedInHouseQty = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderMaterialsGetPlannedInHouseQuantities(App.DBConnectionParams, listMaterialLineID);
				int index = 0;
				// Cleared here so that the Add calls below start from an empty map for the new set
				// of rows.
				UsedQtyOtherBookingsInit.Clear();

				var itemCodes = new System.Collections.Generic.List<string>();
				foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow materialRow in materials)
				{
					// Collects distinct item codes so the items are loaded with one query instead
					// of one per line.
					if (!itemCodes.Contains(materialRow.ItemNoSBO)) itemCodes.Add(materialRow.ItemNoSBO);
				}
				var materialsItems = App.BLLModulesManager.GetProdOrderBLLModule().ItemsQueryByItemCodes(App.DBConnectionParams, itemCodes);

				foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow materialRow in materials)
				{
					dataTable.SetValueString(index, myMaterialObjEntryColumn.UniqueID, materialRow.BxID);
					dataTable.SetValueString(index, myMaterialCodeColumn.UniqueID, materialRow.ItemNoSBO);
					dataTable.SetValueString(index, myMaterialNameColumn.UniqueID, materialRow.ItemNameTrans);
					dataTable.SetValueInt(index, myMaterialTypeColumn.UniqueID, BxPPSDataSet.VVBOMRowType.ToInt(materialRow.RowType));

				    // When the item is not found in the loaded set, the serial/batch cell is left
				    // unwritten. Batch management wins over serial management when both flags are
				    // set.
				    BxPPSDataSet.ItemsRow materialItemsRow = materialsItems.FindByItemCodeSBO(materialRow.ItemNoSBO);
                    if (materialItemsRow != null)
				    {
				        if (materialItemsRow.ManageBatchNumbersSBO)
				        {
				            dataTable.SetValueString(index, myMaterialSerialOrBatchedColumn.UniqueID, "B");
				        }
				        else if (materialItemsRow.ManageSerialNumbersSBO)
				        {
				            dataTable.SetValueString(index, myMaterialSerialOrBatchedColumn.UniqueID, "S");
				        }
                        else
                        {
                            dataTable.SetValueString(index, myMaterialSerialOrBatchedColumn.UniqueID, "");
                        }
				    }

                    // This value is stored for later recalculations and also feeds the
                    // all-bookings used quantity of this row.
                    decimal UsedQtyOtherBooking = ComputeUsedQtyOtherBookings(materialRow.BxID);
				    UsedQtyOtherBookingsInit.Add(materialRow.BxID, UsedQtyOtherBooking);
				    
					// Required quantity for this booking. Example: operationQuantity 10 and
					// BaseQuantitySBO 2 give rq = 20.
					decimal rq = operationQuantity * materialRow.BaseQuantitySBO;
					decimal rqaop = materialsPlannedInHouseQty[index];
					// ShavingDisassembly lines also need material for the quantity already booked.
					// Continuing the example, 5 already booked adds 5 × 2 = 10, so rq = 30.
					if (materialRow.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.ShavingDisassembly)
                        rq += totalUsedBookedQuantityUpToNow * materialRow.BaseQuantitySBO;
					// For disassembly orders both the per-booking and the all-operations
					// requirement become negative, e.g. rq 30 becomes −30.
					if (isDisassembly)
					{
						rq = -rq;
						rqaop = -rqaop;
					}

					// rqtb keeps the required quantity for display before rq may be zeroed below.
					decimal rqtb = rq;
                    // Serial/batch items start with a used quantity of 0, because their usage has
                    // to come from scanned numbers; other items are prefilled as fully used.
                    if(IsSerialOrBatchNumberedItem2(materialRow.ItemNoSBO))
                    {
                        rq = 0;
                    }
				    // Used quantity for this booking: equals the required quantity, or 0 for
				    // serial/batch items.
				    decimal uqtb = rq;

					// The per-booking open quantity starts at 0;
					// RecalculateOpenQuantitiesForObjEntry computes it properly once a quantity is
					// entered.
					decimal oq = 0.0M;
					decimal oqaop = rqaop;
					// All-bookings used quantity = other bookings + this booking. Example: 30
					// already booked and uqtb 20 give 50.
					decimal uqaop = UsedQtyOtherBooking + uqtb;


					// With a planned in-house quantity of 100 and uqaop 50, openQtyAllOp = 50.
					decimal openQtyAllOp = oqaop - uqaop;

					dataTable.SetValueDecimal(index, myRequiredQuantityColumn.UniqueID, rqtb);
					dataTable.SetValueDecimal(index, myUsedQuantityColumn.UniqueID, uqtb);
					dataTable.SetValueDecimal(index, myOpenQuantityColumn.UniqueID, oq);

					// The "required all operations" column receives the planned in-house quantity
					// (oqaop is a copy of rqaop).
					dataTable.SetValueDecimal(index, myRequiredQuantityAllOpColumn.UniqueID, oqaop);
					dataTable.SetValueDecimal(index, myUsedQuantityAllOpColumn.UniqueID, uqaop);
					dataTable.SetValueDecimal(index, myOpenQuantityAllOpColumn.UniqueID, openQtyAllOp);


					dataTable.SetValueString(index, myWarehouseColumn.UniqueID, materialRow.WarehouseSBO);

					index++;
				}
				SetDataTableData(dataTable);

				// Valid values are assigned after the data table is set, so the type column shows
				// descriptions for the integer codes written above.
				myMaterialTypeColumn.ValidValues = BxPPSDataSet.VVBOMRowType.Me;
				AutoResizeColumnsAndSetRowHeadersWidth();
			}

			/// <summary>
			/// Rebuilds the grid from material quantity rows already entered in the wizard. The
			/// used quantity comes from each stored row instead of being derived. Each row loads
			/// its production order line and planned quantity with separate calls. No disassembly
			/// sign flip or serial/batch zeroing is applied here.
			/// </summary>
			public void ReFillGrid(BxPPSDataSet.PDCMaterialQuantitiesDataTable materials, decimal operationQuantity, decimal totalUsedBookedQuantityUpToNow)
			{
				for (int i = RowCount - 1; i >= 0; i--)
				{
					DeleteRow(i);
				}
				while (RowCount > 0) DeleteRow(RowCount - 1);

				AppendRows(materials.Rows.Count);

				var dataTable = GetDataTableData();
				int index = 0;
				foreach (BxPPSDataSet.PDCMaterialQuantitiesRow materialRow in materials)
				{
					dataTable.SetValueString(index, myMaterialObjEntryColumn.UniqueID, materialRow.ProductionOrderMaterialLineID);
					dataTable.SetValueString(index, myMaterialCodeColumn.UniqueID, materialRow.MaterialCode);
					dataTable.SetValueString(index, myMaterialNameColumn.UniqueID, materialRow.MaterialNameTrans);
					dataTable.SetValueInt(index, myMaterialTypeColumn.UniqueID, BxPPSDataSet.VVBOMRowType.ToInt(materialRow.MaterialType));
					// The stored row carries only the line ObjEntry, so the production order line
					// is loaded to get the base quantity and milestone type.
					BxPPSDataSet.ProductionOrders_LinesRow moLine = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, materialRow.ProductionOrderMaterialLineID);
					decimal UsedQtyOtherBooking = ComputeUsedQtyOtherBookings(materialRow.ProductionOrderMaterialLineID);

					decimal rq = operationQuantity * moLine.BaseQuantitySBO;
					decimal rqaop = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderMaterialGetPlannedInHouseQuantity(App.DBConnectionParams, moLine.BxID);
					if (moLine.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.ShavingDisassembly)
                        rq += totalUsedBookedQuantityUpToNow * moLine.BaseQuantitySBO;
					

					decimal rqtb = rq;
				    
				    // The previously entered quantity is kept as this booking's used quantity.
				    decimal uqtb = materialRow.UsedQuantity;
					decimal oq = 0.0M;
					decimal oqaop = rqaop;
					decimal uqaop = UsedQtyOtherBooking + uqtb;
					
					decimal openQtyAllOp = oqaop - uqaop;


					dataTable.SetValueDecimal(index, myRequiredQuantityColumn.UniqueID, rqtb);
					dataTable.SetValueDecimal(index, myUsedQuantityColumn.UniqueID, uqtb);
					dataTable.SetValueDecimal(index, myOpenQuantityColumn.UniqueID, oq);

					dataTable.SetValueDecimal(index, myRequiredQuantityAllOpColumn.UniqueID, oqaop);
					dataTable.SetValueDecimal(index, myUsedQuantityAllOpColumn.UniqueID, uqaop);
					dataTable.SetValueDecimal(index, myOpenQuantityAllOpColumn.UniqueID, openQtyAllOp);
					
					index++;
				}
				SetDataTableData(dataTable);

				myMaterialTypeColumn.ValidValues = BxPPSDataSet.VVBOMRowType.Me;
				AutoResizeColumnsAndSetRowHeadersWidth();
			}

			/// <summary>
			/// Recomputes both open cells of one row from the cells currently in the grid. Example:
			/// required all ops 100, other bookings 30, used this booking 15 gives open all ops 55.
			/// Required this booking 20 gives open this booking 5. Throws if objEntry is not a key
			/// in UsedQtyOtherBookingsInit.
			/// </summary>
			public void RecalculateOpenQuantitiesForObjEntry(string objEntry)
			{
				decimal rqaop = GetReqQuantityAllOperationsForObjEntry(objEntry);
				decimal rqtb = GetReqQuantityThisBookingForObjEntry(objEntry);

				decimal uqtb = GetUsedQuantityThisBookingForObjEntry(objEntry);

				// The all-bookings used value is rebuilt from the stored other-bookings amount,
				// not read from the grid cell.
				decimal uqaop = UsedQtyOtherBookingsInit[objEntry] + uqtb;

				SetOpenQuantityAllOperationsForObjEntry(objEntry, rqaop - uqaop);
				SetOpenQuantityThisBookingForObjEntry(objEntry, rqtb - uqtb);
			}

			/// <summary>
			/// Reads by row index, unlike the ObjEntry-based getters below.
			/// </summary>
			public decimal GetUsedQuantityThisBooking(int rowNumber)
			{
				return GetValueDecimal(myUsedQuantityColumn.UniqueID, rowNumber);
			}

			/// <summary>
			/// Getters and setters from here on find the row by ObjEntry through the base class and
			/// read or write one named quantity column.
			/// </summary>
			public decimal GetReqQuantityThisBookingForObjEntry(string objEntry)
			{
				return GetQuantityForObjEntry(objEntry, myRequiredQuantityColumn.UniqueID);
			}

			/// <summary>
			/// Totals the required-this-booking column over every row with this item code;
			/// IsAllBatchQtyAlreadyUsedForAnotherOperations compares a batch quantity against this
			/// sum.
			/// </summary>
			public decimal GetAllReqQuantityThisBookingForItemCode(string itemCode)
			{
				return GetAllQuantityForItemCode(itemCode, myRequiredQuantityColumn.UniqueID);
			}

			public decimal GetReqQuantityAllOperationsForObjEntry(string objEntry)
			{
				return GetQuantityForObjEntry(objEntry, myRequiredQuantityAllOpColumn.UniqueID);
			}

			public decimal GetUsedQuantityThisBookingForObjEntry(string objEntry)
			{
				return GetQuantityForObjEntry(objEntry, myUsedQuantityColumn.UniqueID);
			}

			public decimal GetUsedQuantityAllOperationsForObjEntry(string objEntry)
			{
				return GetQuantityForObjEntry(objEntry, myUsedQuantityAllOpColumn.UniqueID);
			}

			public decimal GetOpenQuantityThisBookingForObjEntry(string objEntry)
			{
				return GetQuantityForObjEntry(objEntry, myOpenQuantityColumn.UniqueID);
			}

			public decimal GetOpenQuantityAllOperationsForObjEntry(string objEntry)
			{
				return GetQuantityForObjEntry(objEntry, myOpenQuantityAllOpColumn.UniqueID);
			}

			public void SetReqQuantityThisBookingForObjEntry(string objEntry, decimal quantity)
			{
				SetQuantityForObjEntry(objEntry, myRequiredQuantityColumn.UniqueID, quantity);
			}

			public void SetReqQuantityAllOperationsForObjEntry(string objEntry, decimal quantity)
			{
				SetQuantityForObjEntry(objEntry, myRequiredQuantityAllOpColumn.UniqueID, quantity);
			}

			public void SetUsedQuantityThisBookingForObjEntry(string objEntry, decimal quantity)
			{
				SetQuantityForObjEntry(objEntry, myUsedQuantityColumn.UniqueID, quantity);
			}

			public void SetUsedQuantityAllOperationsForObjEntry(string objEntry, decimal quantity)
			{
				SetQuantityForObjEntry(objEntry, myUsedQuantityAllOpColumn.UniqueID, quantity);
			}

			public void SetOpenQuantityThisBookingForObjEntry(string objEntry, decimal quantity)
			{
				SetQuantityForObjEntry(objEntry, myOpenQuantityColumn.UniqueID, quantity);
			}

			public void SetOpenQuantityAllOperationsForObjEntry(string objEntry, decimal quantity)
			{
				SetQuantityForObjEntry(objEntry, myOpenQuantityAllOpColumn.UniqueID, quantity);
			}

			/// <summary>
			/// Returns false as soon as the user declines one warning; returns true when no row
			/// exceeds its requirement or when the user accepts every warning.
			/// </summary>
			public bool CheckTotalQuantitiesWarning()
			{
				// Show a warning if sum for all bookings of "quantity used" exceeds total quantity
				// planned for all bookings for this production order operation.
				// Let the user decide if he wants to record this booking anyway.
				for (int i = 0; i < RowCount; i++)
				{
					// The production order line is loaded for its BxID, which keys the quantity
					// lookups and appears in the message text.
					var moLine = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, GetObjEntry(i));

					decimal usedQtyThisBooking = GetUsedQuantityThisBooking(i);
					decimal reqQty = GetReqQuantityAllOperationsForObjEntry(moLine.BxID);
					decimal totalUsedBookedQty = GetUsedQuantityAllOperationsForObjEntry(moLine.BxID);

					if (totalUsedBookedQty > reqQty)
					{
						// Message box button 1 is the first button given, the localized "Yes".
						var res = App.MessageBox(BxPPSLocalization.L.MaterialTotalQuantityEnteredWouldResultGreaterTotalPlannedQuantitySureValuesCorrectlyEnteredFormat(moLine.BxID, usedQtyThisBooking.DecimalToString(), totalUsedBookedQty.DecimalToString(), reqQty.DecimalToString()), 1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);
						if (res != 1) return false; // Cancel if the "No" button was pressed
					}
				}
				return true;
			}

			/// <summary>
			/// Warehouse of the row's material line as written by FillGrid; used to scope the batch
			/// lookup.
			/// </summary>
			public string GetWarehouseCode(int rowNumber)
			{
				return GetValueString(myWarehouseColumn.UniqueID, rowNumber);
			}
		}

		/// <summary>
		/// UIDs of the folder and of its own controls; OnItemPressed and InitializeComponent refer
		/// to them.
		/// </summary>
		public const string FOLDER_ID = "BXFDRISMAT";

		public const string UID_GRDSERIALBATCH = "BXGRDSBNMA";
		public const string UID_BTREMOVESERBATNUMBER = "BXPPSRMISB";
		public const string UID_CURRENTPOSTINGCODE = "CURPOSCOD";
		public const string UID_BATCHQUANTITY = "BXPPSBQ2";

		protected bool myRightKeyHasBeenPressed;

		protected BxLabeledItem myMaterialObjEntry;
		protected BxLabeledItem myMaterialItemCode;
		protected BxLabeledItem myMaterialItemName;
		protected BxLabeledItem mySerialBatchNumber;
		protected BxLabeledItem myItemCodeField;
		protected BxLabeledItem myItemNameField;
		protected BxLabeledItem myBatchQuantity;
		protected BxLabeledItem myQuantity;
		protected BxLabeledItem myPostingCodeEditText;
		protected BxLabeledItem myPostingDateEditText;
		protected BxLabeledItem myPostingTimeEditText;
		protected BxLabeledItem myCompletedQtyEditText;
		protected BxLabeledItem myRejectedQtyEditText;
		protected BxLabeledItem myMachineDurationEditText;
		protected BxLabeledItem myPersonDurationEditText;

		/// <summary>
		/// myMaterialGrid holds material lines and their quantities; mySBNumberGrid holds the
		/// serial/batch numbers scanned for this booking, which can be several per item.
		/// </summary>
		protected Grd_UsedMaterials myMaterialGrid;
		protected Grd_SerialAndBatchNumbers mySBNumberGrid;

		public Grd_SerialAndBatchNumbers SBNumberGrid
		{
			get { return mySBNumberGrid; }
		}

		public Grd_UsedMaterials MaterialGrid
		{
			get { return myMaterialGrid; }
		}

		/// <summary>
		/// Gives the wizard the UID of the materials grid as this folder's first grid.
		/// </summary>
		public override string GetFirstGridUID()
		{
			return Grd_UsedMaterials.UID_GRIDMATERIALSQUANTITIES;
		}

		public Fdr_PDCWizardIssuedMaterialsQuantities(BxApplication app, BxTabStrip parent)
			: base(app, parent, BxPPSLocalization.L.IssuedMaterials, FOLDER_ID, 20)
		{
		}

		/// <summary>
		/// Builds two rows of disabled fields showing the booking's completed and rejected
		/// quantities, durations, posting date, time and code. DisplayOperationQuantities fills
		/// them.
		/// </summary>
		protected void AddDebugFields(int boxStacksByItem)
		{
			// first row
			BxItemBox itemBox16 = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(boxStacksByItem, true, 5));
			myCompletedQtyEditText = itemBox16.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn);
			myCompletedQtyEditText.Enable = false;

			myRejectedQtyEditText = itemBox16.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn);
			myRejectedQtyEditText.Enable = false;

			myMachineDurationEditText = itemBox16.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.ConvertedMachineDurationTransColumn, 140, lookAheadLabel: BxPPSLocalization.L.MachineDuration, lookAheadLabelLength: 0);
			myMachineDurationEditText.Enable = false;

			myPersonDurationEditText = itemBox16.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.ConvertedPersonDurationTransColumn, 140, lookAheadLabel: BxPPSLocalization.L.PersonDuration, lookAheadLabelLength: 0);
			myPersonDurationEditText.Enable = false;

			// second row
			BxItemBox itemBoxxx = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(boxStacksByItem, false, 5, true));
			myPostingDateEditText = itemBoxxx.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.PostingDateColumn);
			myPostingDateEditText.Enable = false;

			myPostingTimeEditText = itemBoxxx.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCBooking.PostingTimeColumn);
			myPostingTimeEditText.Enable = false;

			myPostingCodeEditText = itemBoxxx.AddLabeledComboBox(BxPPSLocalization.L.CurrentPostingCode, UID_CURRENTPOSTINGCODE, 0, BxPPSDataSet.VVPDCPostingCode.Me);
			myPostingCodeEditText.Enable = false;

			// When the form does not come from an SRF definition, the posting code combo has no
			// data source yet, so one is created and bound under UID_CURRENTPOSTINGCODE.
			if (!ContainerForm.LoadedFromSRF)
			{
				ContainerForm.CreateUserDataSource(UID_CURRENTPOSTINGCODE, BoDataType.dt_SHORT_NUMBER);
				myPostingCodeEditText.DataEntryAsComboBox.DataBind.SetBound(true, null, UID_CURRENTPOSTINGCODE);
			}
		}

		/// <summary>
		/// Creates the materials grid (7 rows in 800×600 mode, otherwise 8), the material and
		/// serial/batch entry fields, and the serial/batch grid (4 or 5 rows), all with single
		/// selection. The remove button is added only when serial/batch PDC is enabled both in
		/// configuration and in the module settings. Otherwise every serial/batch control is set to
		/// pane -1 instead of the folder's panes; the plain quantity field is left as it is.
		/// </summary>
		public override void InitializeComponent()
		{
			base.InitializeComponent();

			myMaterialGrid = new Grd_UsedMaterials(App, this, new BxLayoutConditions(11, true, 5), App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled ? 7 : 8, ContainerForm.Wizard);
			myMaterialGrid.SelectionMode = BoMatrixSelect.ms_Single;


			BxItemBox itemBox = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(9, false, 5, true));
			myMaterialObjEntry = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCMaterialQuantities.ProductionOrderMaterialLineIDColumn, objEntryEditable: true, lookAheadLabel: BxPPSLocalization.L.MaterialID);
			myMaterialItemCode = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCMaterialQuantities.MaterialCodeColumn, 0, 0, !App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled);
			myMaterialItemCode.Enable = false;
			myMaterialItemName = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCMaterialQuantities.MaterialNameTransColumn, 0, 0, !App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled);
			myMaterialItemName.Enable = false;
			myQuantity = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.BatchNumbers.QuantitySBOColumn, 256, 0, objEntryEditable: true);
			mySerialBatchNumber = ContainerForm.Common.AddSBField(itemBox, BxPPSLocalization.L.SerialBatchNumber, "BXPPSSB2", myMaterialItemCode.DataEntryItemUniqueID, true, true);
			myItemCodeField = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCSerialBatch.ItemCodeColumn, 0, 0, !App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled);
			myItemCodeField.Enable = false;
			myItemNameField = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCSerialBatch.ItemNameTransColumn, 0, 0, !App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled);
			myItemNameField.Enable = false;
			myBatchQuantity = itemBox.AddLabeledEditText(BxPPSLocalization.L.BatchQuantity, UID_BATCHQUANTITY, 256, lookAheadLabel: UID_BATCHQUANTITY, dataType: BxDataType.dt_QUANTITY, subType: 18, looksAheadByItemEditTextNumberChooser:true);
			mySBNumberGrid = new Grd_SerialAndBatchNumbers(App, this, new BxLayoutConditions(11, true, 5), UID_GRDSERIALBATCH, App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled ? 4 : 5, false);
			mySBNumberGrid.SelectionMode = BoMatrixSelect.ms_Single;

			// first row
			itemBox = new BxItemBox(App, this, false, false, 0.5, new BxLayoutConditions(9, false, 5));
			BxPushButtonGroup pushButtonGroup = new BxPushButtonGroup(App, itemBox, 2, HorizontalAlignment.Left);
			if (App.ServiceManager.ConfigService.IsSerialBatchPDCEnabled && ModuleSettings.PDCSerialBatchEnabled)
			{
				pushButtonGroup.AddBig(UID_BTREMOVESERBATNUMBER, BxPPSLocalization.L.RemoveSerialBatchNumber);
			}
			else
			{
				myItemCodeField.LabelItem.FromPane = -1;
				myItemCodeField.LabelItem.ToPane = -1;

				myItemNameField.LabelItem.FromPane = -1;
				myItemNameField.LabelItem.ToPane = -1;

				myItemCodeField.DataEntryItem.FromPane = -1;
				myItemCodeField.DataEntryItem.ToPane = -1;

				myItemNameField.DataEntryItem.FromPane = -1;
				myItemNameField.DataEntryItem.ToPane = -1;

				mySerialBatchNumber.LabelItem.FromPane = -1;
				mySerialBatchNumber.LabelItem.ToPane = -1;

				mySerialBatchNumber.DataEntryItem.FromPane = -1;
				mySerialBatchNumber.DataEntryItem.ToPane = -1;

				mySerialBatchNumber.ChooseFromListButton.FromPane = -1;
				mySerialBatchNumber.ChooseFromListButton.ToPane = -1;

				myBatchQuantity.DataEntryItem.FromPane = -1;
				myBatchQuantity.DataEntryItem.ToPane = -1;

				myBatchQuantity.LabelItem.FromPane = -1;
				myBatchQuantity.LabelItem.ToPane = -1;

				myBatchQuantity.NumberChooserButton.FromPane = -1;
				myBatchQuantity.NumberChooserButton.ToPane = -1;

				mySBNumberGrid.FromPane = -1;
				mySBNumberGrid.ToPane = -1;
			}
		}

		/// <summary>
		/// Blocks the next step while any serial/batch-managed material's used quantity differs
		/// from the sum of its scanned numbers. Only after this check passes does it call the base
		/// handler and ask for the over-usage warning.
		/// </summary>
		public override void OnNextButtonPressed()
		{
			bool ok = true;

            // Sums quantities per item code across the serial/batch grid. Example: rows A=3 and
            // A=2 give A → 5.
            BxDictionary<string ,decimal> mySbnGridItemTotalQty = new BxDictionary<string, decimal>();

		    for (int i = 0; i < mySBNumberGrid.RowCount; i++)
		    {
                decimal sbnQty = mySBNumberGrid.GetQuantity(i);
                string  sbnItem = mySBNumberGrid.GetItemCode(i);

                if (!mySbnGridItemTotalQty.ContainsKey(sbnItem))
                {
                    mySbnGridItemTotalQty.Add(sbnItem, 0);
                }

                mySbnGridItemTotalQty[sbnItem] += sbnQty;
		    }

			// The comparison is per material row against the item-wide total, so two rows of the
			// same item are each checked against the same sum.
			for (int i = 0; i < myMaterialGrid.RowCount; i++)
			{
				string item = myMaterialGrid.GetItemCode(i);
				if (IsSerialOrBatchNumberedItem(item))
				{
					// The value checked is the used quantity for this booking, read from the grid.
					// A used 5 against scanned 5 passes, against scanned 3 fails.
					decimal reqQtyTB = myMaterialGrid.GetUsedQuantityThisBooking(i);
					decimal sbnQty = mySbnGridItemTotalQty.ContainsKey(item)?mySbnGridItemTotalQty[item]:0.0M;
					if (sbnQty != reqQtyTB)
					{
						App.ShowErrorText(BxPPSLocalization.L.UsedQuantityIsNotEqualFormat(item));
						ok = false;
						break;
					}
				}
			}

			if (ok)
			{
			    // The base handler runs first; OnUsedMaterialQuantitiesEntered is reached only if
			    // the user does not decline any over-usage warning.
			    base.OnNextButtonPressed();
				if (myMaterialGrid.CheckTotalQuantitiesWarning()) ContainerForm.Wizard.OnUsedMaterialQuantitiesEntered(ContainerForm);
			}
		}

		/// <summary>
		/// Routes clicks by item UID. The remove button acts after the click. Both grids select
		/// their clicked row before the click (the existing workaround) and then handle the
		/// selection after it.
		/// </summary>
		public override void OnItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.ItemUID == UID_BTREMOVESERBATNUMBER)
			{
				if (eventData.BeforeAction)
				{
				}
				else
				{
					Event_RemoveSBNButtonPressed();
				}
			}
			else if (eventData.ItemUID == Grd_UsedMaterials.UID_GRIDMATERIALSQUANTITIES)
			{
				if (!eventData.BeforeAction)
				{
					// Rows outside 0..RowCount-1, such as header clicks, are ignored.
					if (eventData.Row >= 0 && eventData.Row < myMaterialGrid.RowCount)
						Event_ItemSelectedInMaterialsGrid(myMaterialGrid.GetSelectedObjEntry());
				}
				else
				{
					// workaround for missing right-mouse-click-selection-adjust feature
					if (eventData.Row >= 0)
					{
						myMaterialGrid.AsGridRows.SelectedRows.Clear();
						myMaterialGrid.AsGridRows.SelectedRows.Add(eventData.Row);
					}
				}
			}
			else if (eventData.ItemUID == UID_GRDSERIALBATCH)
			{
				if (!eventData.BeforeAction)
				{
					// Passes the selected number together with the current material field and
					// quantity field values to the row handler.
					if (eventData.Row < mySBNumberGrid.RowCount)
						Event_RowSelectedInSBNGrid(mySBNumberGrid.GetSelectedSBNumber(), ContainerForm.GetUDSStringValue(myMaterialObjEntry), ContainerForm.GetUDSDecimalValue(myQuantity));
				}
				else
				{
					// workaround for missing right-mouse-click-selection-adjust feature
					if (eventData.Row >= 0)
					{
						mySBNumberGrid.AsGridRows.SelectedRows.Clear();
						mySBNumberGrid.AsGridRows.SelectedRows.Add(eventData.Row);
					}
				}
			}
		}

		public override void OnChooseFromListFormRequested(string editTextUID, bool triggeredByEditText, string currentText)
		{
			base.OnChooseFromListFormRequested(editTextUID, triggeredByEditText, currentText);
		}

		/// <summary>
		/// myInValidate guards Event_NumberScannedInSBNField against running again while it opens
		/// the choose-from-list. myItem, mySBNumber and myMaterialId are snapshots taken on each
		/// before-action validate, and the remove button acts on them.
		/// </summary>
		private bool myInValidate = false;
		public string myItem;
		public string mySBNumber;
		public string myMaterialId;
		/// <summary>
		/// Handles only before-action validation. The handlers can cancel it by setting
		/// bubbleEvent.Value to false, which keeps the focus on the rejected field.
		/// </summary>
		public override void OnValidate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction)
			{
			    // The snapshot is taken on every before-action validate of any field, before the
			    // handler for that field runs.
			    myItem = GetValueFromMICField();
			    mySBNumber = GetValueFromSBNField();
                myMaterialId = GetValueFromMOEField();
			}

			if (eventData.BeforeAction && eventData.ItemUID == myMaterialObjEntry.DataEntryItem.UniqueID)
				Event_CodeScannedInMOEField(ContainerForm.GetUDSStringValue(myMaterialObjEntry), bubbleEvent);
			else if (eventData.BeforeAction && eventData.ItemUID == mySerialBatchNumber.DataEntryItem.UniqueID)
				Event_NumberScannedInSBNField(ContainerForm.GetUDSStringValue(mySerialBatchNumber), bubbleEvent);
			else if (eventData.BeforeAction && eventData.ItemUID == myQuantity.DataEntryItem.UniqueID)
				Event_ValueEnteredInQtyField(ContainerForm.GetUDSDecimalValue(myQuantity));
			else if (eventData.BeforeAction && eventData.ItemUID == myBatchQuantity.DataEntryItem.UniqueID)
				Event_ValueEnteredInBatchQtyField(ContainerForm.GetUDSDecimalValue(myBatchQuantity));
		}

		/// <summary>
		/// Writes the typed batch quantity onto the grid row for the current number and item. The
		/// quantity field then becomes the item's serial/batch total, and the materials grid row is
		/// recalculated from it.
		/// </summary>
		public virtual void Event_ValueEnteredInBatchQtyField(decimal batchQuantity)
		{
			string num = ContainerForm.GetUDSStringValue(mySerialBatchNumber);
			if (BxUIComponent.IsEmpty(num))
			{
				Exception_InconsistentState(BxPPSLocalization.L.NoSerialOrBatchNumberEntered);
			}
			else
			{
				// An empty (zero) batch quantity leaves the grid unchanged.
				if (BxUIComponent.IsEmpty(batchQuantity))
					return;
				string item = ContainerForm.GetUDSStringValue(myItemCodeField);

				// The item comes from the serial/batch item code field, not the material field;
				// FillSNFieldsFromSelectedRow and the row handler keep the two equal.
				mySBNumberGrid.SetQuantity(num, item, batchQuantity);

				SetAndDisableQtyFieldToTotalBatchSerial(item);

				RecalculateQtyCellsInMaterialsGrid(myMaterialObjEntry.ValueAsString, true, true);
			}
		}

		// called by owning form when data is loaded
		public void OnLoadCompleted(BxPPSDataObjectSet.ProductionOrders_LinesObjectList materials)
		{
			// Fills the grids first and then resets the entry fields, so no stale selection
			// survives a reload. The quantity field stays disabled until a material is chosen.
			FillGrids(materials);

			SetValueForMaterialObjEntryField("");
			SetValueForMaterialItemCodeAndNameFields("", "");
			SetValueForQtyField(0);
			SetValueForSBNField("");
			myQuantity.Enable = false;

			// Clicking the material ID field puts the focus there so the first scan lands in it.
			myMaterialObjEntry.DataEntryItem.Click();
		}

		/// <summary>
		/// Copies the booking's posting code, date, time, quantities and converted durations into
		/// the fields from AddDebugFields; both duration captions show the booking's time unit.
		/// </summary>
		protected virtual void DisplayOperationQuantities()
		{
			ContainerForm.SetUDSIntValue(myPostingCodeEditText, BxPPSDataSet.VVPDCPostingCode.ToInt(ContainerForm.Wizard.PDCBookingRow.PostingCode));
			ContainerForm.SetUDSDateTimeValue(myPostingDateEditText, ContainerForm.Wizard.PDCBookingRow.PostingDate);
			ContainerForm.SetUDSStringValue(myPostingTimeEditText, ContainerForm.Wizard.PDCBookingRow.PostingTime.SBODisplayFormat);
			ContainerForm.SetUDSDecimalValue(myCompletedQtyEditText, ContainerForm.Wizard.PDCBookingRow.CompletedQuantity);
			ContainerForm.SetUDSDecimalValue(myRejectedQtyEditText, ContainerForm.Wizard.PDCBookingRow.RejectedQuantity);
			ContainerForm.SetUDSDecimalValue(myMachineDurationEditText, ContainerForm.Wizard.PDCBookingRow.ConvertedMachineDurationTrans);
			myMachineDurationEditText.ValueSelectorAsStaticText.Caption = ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans;
			ContainerForm.SetUDSDecimalValue(myPersonDurationEditText, ContainerForm.Wizard.PDCBookingRow.ConvertedPersonDurationTrans);
			myPersonDurationEditText.ValueSelectorAsStaticText.Caption = ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans;
		}

		/// <summary>
		/// Derives the operation quantity and the extra disassembly quantity from the booking, then
		/// fills both grids while the form is frozen.
		/// </summary>
		protected virtual void FillGrids(BxPPSDataObjectSet.ProductionOrders_LinesObjectList materials)
		{
			var dr_Fi = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, ContainerForm.Wizard.PDCBookingRow.ProductionOrderDocEntry);
			
            // Setup bookings use the operation's planned in-house quantity. Other bookings use
            // completed + rejected, e.g. 8 + 2 = 10.
            decimal operationQuantity = 0.0M;
            if (ContainerForm.Wizard.PDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.Setup)
                operationQuantity = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetPlannedInHouseQuantity(App.DBConnectionParams, ContainerForm.Wizard.ProductionOrdersLineForOperation.BxID);
            else
                operationQuantity = ContainerForm.Wizard.PDCBookingRow.CompletedQuantity + ContainerForm.Wizard.PDCBookingRow.RejectedQuantity;

		    // Only collective quantity confirmations pass a non-zero value. It is the sum of two
		    // booked totals for the same work center and operation that differ only in the fourth
		    // argument.
		    decimal disassemblyUsedQuantity = 0.0M;
            if (ContainerForm.Wizard.PDCBookingRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.QuantityCollectiveConfirmation)
            {
                disassemblyUsedQuantity = App.BLLModulesManager.GetPDCBLLModule().TotalCompletedOrRejectedQuantityBookedForWorkCenterAndOperationID(App.DBConnectionParams, ContainerForm.Wizard.PDCBookingRow.WorkCenter, ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID, false, true, false)
                                          + App.BLLModulesManager.GetPDCBLLModule().TotalCompletedOrRejectedQuantityBookedForWorkCenterAndOperationID(App.DBConnectionParams, ContainerForm.Wizard.PDCBookingRow.WorkCenter, ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID, true, true, false);
            }

		    // UnFreeze sits in finally, so an exception while filling does not leave the form
		    // frozen.
		    try
			{
				ContainerForm.Freeze();

				// Quantities entered earlier, or a null material list, make the grid rebuild from
				// the wizard's stored tables and reload the serial/batch numbers. Otherwise the
				// grid starts fresh and the serial/batch grid is emptied.
				if (ContainerForm.Wizard.IsUsedMaterialQuantitiesEntered || materials == null)
				{
					myMaterialGrid.ReFillGrid(ContainerForm.Wizard.PDCMaterialQuantitiesTable, operationQuantity, disassemblyUsedQuantity);
					mySBNumberGrid.Empty();
					mySBNumberGrid.Fill(ContainerForm.Wizard.PDCSerialBatches);
				}
				else
				{
					myMaterialGrid.FillGrid(materials, operationQuantity, disassemblyUsedQuantity, dr_Fi.ProductionOrderTypeSBO == BxPPSDataSet.VVProductionOrderTypeEnum.DisassemblyOrder);
					mySBNumberGrid.Empty();
				}
			}
			finally
			{
				ContainerForm.UnFreeze();
			}
		}

		/// <summary>
		/// Returns false only when the line is found and its milestone type is None; an unknown
		/// ObjEntry counts as a milestone material.
		/// </summary>
		protected bool IsMiletoneMaterial(string objEntry)
		{
			BxPPSDataSet.ProductionOrders_LinesRow material = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, objEntry);
            if (material != null)
            {
                if (material.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.None)
                    return false;
            }
		    return true;
		}

		/// <summary>
		/// Handles a material ObjEntry scanned or typed into the material field. It rejects
		/// non-milestone lines and lines missing from the grid, cancelling validation; otherwise it
		/// selects the grid row and loads the material into the fields.
		/// </summary>
		public void Event_CodeScannedInMOEField(string objEntry, BxBubbleEvent bubbleEvent)
		{
			if (BxUIComponent.IsEmpty(objEntry))
				return;

			ContainerForm.SetUDSStringValue(myMaterialObjEntry, objEntry);

			if (!IsMiletoneMaterial(objEntry))
			{
				App.ShowErrorText(BxPPSLocalization.L.CannotSelectMaterialBecauseMilestoneTypeIsNoneFormat(objEntry));
				bubbleEvent.Value = false;
			}
			else if (!SelectItemInMaterialsGridByObjEntry(objEntry))
			{
				Exception_ItemIsNotValidMaterialForThisProdOrderOperation(objEntry);
				bubbleEvent.Value = false;
			}
			else
				Event_ItemSelectedInMaterialsGrid(objEntry);
		}

		/// <summary>
		/// SelectItemInMaterialsGridByItemCode below selects by item code even though its parameter
		/// is named objEntry.
		/// </summary>
		public bool SelectItemInMaterialsGridByObjEntry(string objEntry)
		{
			return myMaterialGrid.SelectRowByObjEntry(objEntry);
		}

		public bool SelectItemInMaterialsGridByItemCode(string objEntry)
		{
			return myMaterialGrid.SelectRowByItemCode(objEntry);
		}

		/// <summary>
		/// Both helpers load the item from master data on each call and return a single management
		/// flag.
		/// </summary>
		public bool IsSerialNumberedItem(string item)
		{
			BxPPSDataSet.ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);

			return itemRow.ManageSerialNumbersSBO;
		}

		public bool IsBatchNumberedItem(string item)
		{
			BxPPSDataSet.ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);

			return itemRow.ManageBatchNumbersSBO;
		}

		/// <summary>
		/// Loads a material line into the entry fields and sets which fields are editable.
		/// Serial/batch items get their quantity from the scanned numbers and a read-only quantity
		/// field. Other items show the grid's used quantity, editable unless the line is Neutral or
		/// ShavingDisassembly.
		/// </summary>
		public void Event_ItemSelectedInMaterialsGrid(string objEntry)
		{
			if (BxUIComponent.IsEmpty(objEntry))
				return;

			if (!IsMiletoneMaterial(objEntry))
			{
				App.ShowErrorText(BxPPSLocalization.L.CannotSelectMaterialBecauseMilestoneTypeIsNoneFormat(objEntry));
				return;
			}

			ClearSBNField();
			ClearSelectionInSBNGrid();

			// Writes the field only when it differs, so a call that started from a scan leaves the
			// scanned text as it is.
			if (GetValueFromMOEField().CompareTo(objEntry) != 0)
				SetValueForMaterialObjEntryField(objEntry);

			BxPPSDataSet.ProductionOrders_LinesRow moLineRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, objEntry);

			SetValueForMaterialItemCodeAndNameFields(moLineRow.ItemNoSBO, moLineRow.ItemNameTrans);

			// For serial/batch items the quantity field shows the total of that item's scanned
			// numbers and cannot be typed into.
			if (IsSerialOrBatchNumberedItem(moLineRow.ItemNoSBO))
			{
				SetAndDisableQtyFieldToTotalBatchSerial(moLineRow.ItemNoSBO);
				mySerialBatchNumber.Enable = true;

				// SelectRow with a null number selects a row for the item, if the grid has one,
				// and that number is shown in the fields.
				if (SelectItemInSBNGrid(moLineRow.ItemNoSBO))
				{
					myItemCodeField.ValueAsString = moLineRow.ItemNoSBO;
					myItemNameField.ValueAsString = moLineRow.ItemNameTrans;
					string batchNum = mySBNumberGrid.GetSelectedSBNumber();
					SetValueForSBNField(batchNum);

					if (IsBatchNumberForItem(batchNum, moLineRow.ItemNoSBO))
					{
						SetValueForBatchQtyField(mySBNumberGrid.GetSelectedQuantity());
					}
					else
					{
						ClearAndDisableBatchQtyField();
					}
				}

				// Batch items can edit both the number and the batch quantity; serial items only
				// the number, since each serial number counts 1.
				if (IsBatchNumberedItem(moLineRow.ItemNoSBO))
				{
					SetSerialBatchFieldsEnabled(true, true);
				}
				else if (IsSerialNumberedItem(moLineRow.ItemNoSBO))
				{
					SetSerialBatchFieldsEnabled(true, false);
				}
			}
			else
			{
				decimal qty = GetQtyFromMaterialsGrid(objEntry);
				SetValueForQtyField(qty);
				ClearAndDisableBatchQtyField();
				mySerialBatchNumber.Enable = false;
			    // SetValueForQtyField above enabled the field; this decides whether it stays
			    // enabled.
			    if (moLineRow.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Neutral ||
			        moLineRow.MilestoneType ==
			        BxPPSDataSet.VVMilestoneTypeEnum.ShavingDisassembly)
                {
                    myQuantity.Enable = false;
                }
                else
                {
                    myQuantity.Enable = true;
                }
				SetSerialBatchFieldsEnabled(false, false);
			}
		}

		/// <summary>
		/// Passes null as the number so that SelectRow matches on the item code.
		/// </summary>
		protected bool SelectItemInSBNGrid(string itemCode)
		{
			return mySBNumberGrid.SelectRow(null, itemCode);
		}

		/// <summary>
		/// Resets the number, its item code and name, and the batch quantity; the material fields
		/// are left alone.
		/// </summary>
		public void ClearSBNField()
		{
			ContainerForm.SetUDSStringValue(mySerialBatchNumber, "");
			ContainerForm.SetUDSStringValue(myItemCodeField, "");
			ContainerForm.SetUDSStringValue(myItemNameField, "");
			ContainerForm.SetUDSDecimalValue(myBatchQuantity, 0);
		}

		public void ClearSelectionInSBNGrid()
		{
			mySBNumberGrid.AsGridRows.SelectedRows.Clear();
		}

		public void SetValueForMaterialObjEntryField(string objEntry)
		{
			ContainerForm.SetUDSStringValue(myMaterialObjEntry, objEntry);
		}

		public void SetValueForMaterialItemCodeAndNameFields(string itemCode, string itemName)
		{
			ContainerForm.SetUDSStringValue(myMaterialItemCode, itemCode);
			ContainerForm.SetUDSStringValue(myMaterialItemName, itemName);
		}

		public bool IsSerialOrBatchNumberedItem(string item)
		{
			BxPPSDataSet.ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);

			return itemRow.ManageBatchNumbersSBO || itemRow.ManageSerialNumbersSBO;
		}

		public void ClearAndDisableQtyField()
		{
			ContainerForm.SetUDSDecimalValue(myQuantity, 0);
			myQuantity.Enable = false;
		}

		public void SetAndDisableBatchQtyField(decimal qty)
		{
			ContainerForm.SetUDSDecimalValue(myBatchQuantity, qty);
			myBatchQuantity.Enable = false;
		}

		public void ClearAndDisableBatchQtyField()
		{
			SetAndDisableBatchQtyField(0);
		}

		public decimal GetQtyFromMaterialsGrid(string objEntry)
		{
			return myMaterialGrid.GetUsedQuantityThisBookingForObjEntry(objEntry);
		}

		/// <summary>
		/// Enables the field as a side effect; callers that need it read-only disable it
		/// afterwards.
		/// </summary>
		public void SetValueForQtyField(decimal val)
		{
			myQuantity.Enable = true;
			ContainerForm.SetUDSDecimalValue(myQuantity, val);
		}

		public void SetValueForBatchQtyField(decimal val)
		{
			myBatchQuantity.Enable = true;
			ContainerForm.SetUDSDecimalValue(myBatchQuantity, val);
		}

		/// <summary>
		/// The second flag controls the batch quantity field.
		/// </summary>
		public void SetSerialBatchFieldsEnabled(bool sbNumberFieldEnabled, bool quantityFieldEnabled)
		{
			mySerialBatchNumber.Enable = sbNumberFieldEnabled;

			{
				myBatchQuantity.Enable = quantityFieldEnabled;
			}
		}

		/// <summary>
		/// Sets the quantity field to the sum of the grid's quantities for the item and disables
		/// it.
		/// </summary>
		protected void SetAndDisableQtyFieldToTotalBatchSerial(string itemCode)
		{
			//wird nur für batch/ser items benutzt!!!!
			decimal qty = mySBNumberGrid.GetTotalQuantityForItemCode(itemCode);
			ContainerForm.SetUDSDecimalValue(myQuantity, qty);
			myQuantity.Enable = false;
		}

		/// <summary>
		/// Acts only when exactly one serial/batch row is selected. It copies that row's item into
		/// both the serial/batch and the material code/name fields, and enables the batch quantity
		/// only for batch numbers.
		/// </summary>
		protected void FillSNFieldsFromSelectedRow()
		{
			int[] sel = mySBNumberGrid.GetSelectedRows();
			if (sel.Length == 1)
			{
				int row = sel[0];
				string item = mySBNumberGrid.GetItemCode(row);
				string sNum = mySBNumberGrid.GetSBNumber(row);
				var itemRow = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);
				string itemName = itemRow.ItemNameSBO;

				myItemCodeField.ValueAsString = item;
				myItemNameField.ValueAsString = itemName;
				SetValueForMaterialItemCodeAndNameFields(item, itemName);

				if (IsBatchNumberForItem(sNum, item))
				{
					SetValueForBatchQtyField(mySBNumberGrid.GetQuantity(row));
					SetSerialBatchFieldsEnabled(true, true);
				}
				else
				{
					ClearAndDisableBatchQtyField();
					SetSerialBatchFieldsEnabled(true, false);
				}
			}
		}

		/// <summary>
		/// Handles a scanned serial or batch number for the material currently in the fields. A
		/// batch number already in the grid is shown with its quantity. A new batch number is added
		/// with quantity 1 unless the usage check rejects it. A serial number is added once, at
		/// quantity 1, after checks that it belongs to the item and has no recorded usage.
		/// </summary>
		public void Event_NumberScannedInSBNField(string num, BxBubbleEvent bubbleEvent)
		{
            // Returns at once while the choose-from-list below is being opened from this same
            // method.
            if (myInValidate) return;
			if (BxUIComponent.IsEmpty(num))
				return;

			ContainerForm.SetUDSStringValue(mySerialBatchNumber, num);

			string item = GetValueFromMICField();
			string materialObjEntry = GetValueFromMOEField();

			if (BxUIComponent.IsEmpty(item))
			{
				Exception_InconsistentState(BxPPSLocalization.L.NoItemSelected);
				bubbleEvent.Value = false;
			}
			else
			{
				// A number that is a batch of the item takes the batch path; anything else is
				// checked as a serial number.
				if (IsBatchNumberForItem(num, item))
				{
					if (SelectNumberInSBNGrid(num, item))
					{
						// batch number already present -> autofill quantity field
						decimal qty = GetBatchQtyFromSBNGrid(num, item);
						SetValueForBatchQtyField(qty);
						SetAndDisableQtyFieldToTotalBatchSerial(item);
						FillSNFieldsFromSelectedRow();
					}
					else
					{
						// Checked only for batch numbers not yet in the grid, against the
						// material's item and warehouse.
						if (IsAllBatchQtyAlreadyUsedForAnotherOperations(num, materialObjEntry))
						{
							Exception_AllBatchQtyAlreadyUsed(num);
							bubbleEvent.Value = false;
						}
						else
						{
							// A new batch row starts at quantity 1. The materials grid is not
							// recalculated here; that happens when a batch or plain quantity is
							// entered.
							InsertBatchNumberInSBNGrid(num, item);
							SelectNumberInSBNGrid(num, item);
							FillSNFieldsFromSelectedRow();
						}
					}

					SetSerialBatchFieldsEnabled(true, true);
				}
				else
				{
					if (!IsSerialNumberForItem(num, item))
					{
						Exception_SerialBatchNumberItemIsNotValidForThisProdOrderOperation(num, item);
                        // The flag stays set while the choose-from-list is opened, so a nested
                        // validate of this field returns early instead of repeating this check.
                        myInValidate = true;
                        mySerialBatchNumber.ChooseFromListButton.Click();
						bubbleEvent.Value = false;
                        myInValidate = false;
					}
					else
					{
						ClearAndDisableBatchQtyField();

						// A serial number already in the grid is only reselected; its quantity
						// stays 1.
						if (SelectNumberInSBNGrid(num, item))
						{
							FillSNFieldsFromSelectedRow();
						}
						else
						{
							if (IsSerialNumberAlreadyUsedForAnotherOperation(num, item))
							{
								Exception_SerialNumberAlreadyUsed(num);
								bubbleEvent.Value = false;
							}
							else
							{
								InsertSerialNumberInSBNGrid(num, item);
								SelectNumberInSBNGrid(num, item);
								FillSNFieldsFromSelectedRow();
								// Each serial number counts as 1. The quantity field becomes the
								// item's serial count, e.g. 3 scanned serials give 3, and the
								// materials grid row takes that as its used quantity.
								SetAndDisableBatchQtyField(1.0M);
								SetAndDisableQtyFieldToTotalBatchSerial(item);
								RecalculateQtyCellsInMaterialsGrid(GetValueFromMOEField(), true, true);
							}
						}
						SetSerialBatchFieldsEnabled(true, false);
					}
				}
			}
		}

		/// <summary>
		/// True when master data has this batch number for the item; the false argument is passed
		/// through unchanged.
		/// </summary>
		public bool IsBatchNumberForItem(string num, string item)
		{
			var bnRow = App.BLLModulesManager.GetMasterDataBLLModule().BatchNumberGet(App.DBConnectionParams, num, item, false);
			return bnRow != null;
		}

		public bool IsSerialNumberForItem(string serialNumber, string item)
		{
			var snRow = App.BLLModulesManager.GetMasterDataBLLModule().SerialNumberGet(App.DBConnectionParams, serialNumber, item);
			return snRow != null;
		}

		public bool SelectNumberInSBNGrid(string num, string item)
		{
			return mySBNumberGrid.SelectRow(num, item);
		}

		public decimal GetBatchQtyFromSBNGrid(string num, string item)
		{
			return mySBNumberGrid.GetQuantity(num, item);
		}

		/// <summary>
		/// Looks up the batch for the material's item and warehouse. Returns true when no batch is
		/// found, or when the batch's QuantitySBO equals the item's required-this-booking total in
		/// the grid. Example: batch quantity 20 against a required total of 20 returns true;
		/// against 15 it returns false.
		/// </summary>
		public bool IsAllBatchQtyAlreadyUsedForAnotherOperations(string num, string materialObjEntry)
		{
			// Both lookups search for the row index by ObjEntry; a material missing from the grid
			// passes that index straight on.
			string itemCode = myMaterialGrid.GetItemCode(myMaterialGrid.GetRowIndexByObjEntry(materialObjEntry));
			string warehouseCode = myMaterialGrid.GetWarehouseCode(myMaterialGrid.GetRowIndexByObjEntry(materialObjEntry));

			var bnRow = App.BLLModulesManager.GetPDCBLLModule().BatchNumberGet(App.DBConnectionParams, num, itemCode, true, warehouseCode);

            if (bnRow == null)
			    return true;

			decimal UsedOnOtherOperationsThisBooking = bnRow.QuantitySBO;
			// The tolerance of 1e-18 makes this an equality test on decimal quantities.
			if (System.Math.Abs(UsedOnOtherOperationsThisBooking - myMaterialGrid.GetAllReqQuantityThisBookingForItemCode(itemCode)) < new decimal(0.000000000000000001))
			{
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Returns false without changes if the number is already in the grid for this item.
		/// Otherwise it inserts a row with quantity 1, the item's name and inventory unit, and the
		/// item's serial flag.
		/// </summary>
		protected bool InsertBatchOrSerialNumberInSBNGrid(string num, string item)
		{
			if (mySBNumberGrid.ContainsSBNumber(num, item))
				return false;

			var itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);

			var uom = itemRow.InventoryUOMSBO;

			mySBNumberGrid.InsertSBNumberRow(itemRow.ManageSerialNumbersSBO, item, itemRow.ItemNameSBO, num, 1, uom, false);
			return true;
		}

		public bool InsertBatchNumberInSBNGrid(string num, string item)
		{
			return InsertBatchOrSerialNumberInSBNGrid(num, item);
		}

		/// <summary>
		/// Any usage row returned for the number and item counts as already used.
		/// </summary>
		public bool IsSerialNumberAlreadyUsedForAnotherOperation(string num, string item)
		{
			BxPPSDataSet.PDCSerialBatchDataTable tbl = App.BLLModulesManager.GetPDCBLLModule().SerialBatchNumberGetAllUsage(App.DBConnectionParams, num, item);
			return tbl.Rows.Count != 0;
		}

		public bool InsertSerialNumberInSBNGrid(string num, string item)
		{
			return InsertBatchOrSerialNumberInSBNGrid(num, item);
		}

		/// <summary>
		/// Copies the quantity field into the material row's used-this-booking cell, sets
		/// used-all-operations to other bookings + that quantity, and recomputes the open cells.
		/// With isSerialBatch the quantity field is first reset to the item's serial/batch total,
		/// e.g. 3 + 4 gives 7; other bookings 30 then give 37.
		/// </summary>
		public void RecalculateQtyCellsInMaterialsGrid(string objEntry, bool replace, bool isSerialBatch)
		{
			if (isSerialBatch)
				SetValueForQtyField(mySBNumberGrid.GetTotalQuantityForItemCode(myMaterialGrid.GetItemCode(myMaterialGrid.GetRowIndexByObjEntry(objEntry))));
			decimal qty = GetValueFromQtyField();
			
			if (replace)
			{
				myMaterialGrid.SetUsedQuantityThisBookingForObjEntry(objEntry, qty);
				// Throws if objEntry is not a key in UsedQtyOtherBookingsInit.
				myMaterialGrid.SetUsedQuantityAllOperationsForObjEntry(objEntry, myMaterialGrid.UsedQtyOtherBookingsInit[objEntry] + qty);
				myMaterialGrid.RecalculateOpenQuantitiesForObjEntry(objEntry);
			}
			else
			{
				myMaterialGrid.SetUsedQuantityThisBookingForObjEntry(objEntry, qty);
				myMaterialGrid.SetUsedQuantityAllOperationsForObjEntry(objEntry, myMaterialGrid.UsedQtyOtherBookingsInit[objEntry] + qty);
				myMaterialGrid.RecalculateOpenQuantitiesForObjEntry(objEntry);
			}
		}

		/// <summary>
		/// Handles a typed quantity. Without a number in the serial/batch field, it is used as the
		/// plain material's used quantity. With one, it becomes that batch's quantity and the
		/// material total is rebuilt from the serial/batch grid.
		/// </summary>
		public void Event_ValueEnteredInQtyField(decimal qty)
		{
			string materialLineObjEntry = GetValueFromMOEField();
			
			if (BxUIComponent.IsEmpty(materialLineObjEntry)) Exception_InconsistentState(BxPPSLocalization.L.NoItemSelected);
			else
			{
				// An empty (zero) quantity leaves everything unchanged.
				if (BxUIComponent.IsEmpty(qty)) return;
				var materialRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, materialLineObjEntry);
				string num = GetValueFromSBNField();

				// An empty serial/batch field means the plain-item path: the material must be
				// selected in the grid and must not be serial or batch managed.
				if (BxUIComponent.IsEmpty(num))
				{
					if (!IsItemSelectedInMaterialsGrid(materialLineObjEntry)) Exception_InconsistentState(BxPPSLocalization.L.MaterialNotSelectedInMaterialsGridFormat(materialLineObjEntry));
					else if (IsSerialOrBatchNumberedItem(materialRow.ItemNoSBO)) Exception_InconsistentState(BxPPSLocalization.L.MaterialItemCodeSerialOrBatchNumberedFormat(materialRow.ItemNoSBO));
					else
					{
						// Whatever this call writes, the recalculation that follows takes the
						// quantity field's value as this booking's used quantity for the line.
						SetQtyInMaterialsGrid(materialRow.ItemNoSBO, qty);
						RecalculateQtyCellsInMaterialsGrid(materialLineObjEntry, true, false);
					}
				}
				else
				{
					// The number must be selected in the serial/batch grid and be a batch of the
					// item; a serial number cannot take a typed quantity.
					if (!IsBatchNumberSelected(num, materialRow.ItemNoSBO)) Exception_InconsistentState(BxPPSLocalization.L.BatchNumberNotSelectedFormat(num));
					else
					{
						if (IsAllBatchQtyAlreadyUsedForAnotherOperations(num, materialRow.BxID)) Exception_AllBatchQtyAlreadyUsed(num);
						else
						{
							// Example: batches B1=3 and B2=4, B1 selected, 5 typed: B1 becomes 5,
							// and the recalculation turns the quantity field and the used quantity
							// into 9.
							SetBatchQtyInSBNGrid(num, materialRow.ItemNoSBO, qty);
							RecalculateQtyCellsInMaterialsGrid(materialLineObjEntry, false, true);
						}
					}
				}
			}
		}

		public string GetValueFromSBNField()
		{
			return ContainerForm.GetUDSStringValue(mySerialBatchNumber);
		}

		public string GetValueFromMICField()
		{
			return ContainerForm.GetUDSStringValue(myMaterialItemCode);
		}

		public string GetValueFromMOEField()
		{
			return ContainerForm.GetUDSStringValue(myMaterialObjEntry);
		}

		public bool IsItemSelectedInMaterialsGrid(string objEntry)
		{
			return myMaterialGrid.IsItemSelected(objEntry);
		}

		public void SetQtyInMaterialsGrid(string objEntry, decimal qty)
		{
			myMaterialGrid.SetUsedQuantityThisBookingForObjEntry(objEntry, qty);
		}

		public bool IsBatchNumberSelected(string num, string item)
		{
			return mySBNumberGrid.IsSerialBatchSelected(num, item) && IsBatchNumberForItem(num, item);
		}

		public bool IsSerialNumberSelected(string num, string item)
		{
			return mySBNumberGrid.IsSerialBatchSelected(num, item) && IsSerialNumberForItem(num, item);
		}

		public void SetBatchQtyInSBNGrid(string num, string item, decimal qty)
		{
			mySBNumberGrid.SetQuantity(num, item, qty);
		}

		/// <summary>
		/// Removes the number snapshotted at the last validate, after confirmation, then
		/// recalculates the snapshotted material line and clears the snapshots and the serial/batch
		/// fields.
		/// </summary>
		public void Event_RemoveSBNButtonPressed()
		{
			if (BxUIComponent.IsEmpty(mySBNumber))
				DisplayUsageMessage(BxPPSLocalization.L.NoSerialOrBatchNumberEntered);
			else
			{
				if (BxUIComponent.IsEmpty(myItem))
					Exception_InconsistentState(BxPPSLocalization.L.NoItemSelected);
				else
				{
					if (!IsNumberExistsInSBNGrid(mySBNumber, myItem))
						DisplayUsageMessage(BxPPSLocalization.L.SerialOrBatchNumberNotSelectedFormat(mySBNumber));
					else
					{
						// Selects the row about to be removed, so it is the one highlighted while
						// the confirmation shows.
						ClearSelectionInSBNGrid();
						SelectNumberInSBNGrid(mySBNumber,myItem);
						if (GetConfirmationToRemoveNumberFromSBNGrid(mySBNumber, myItem))
						{
							RemoveNumberFromSBNGrid(mySBNumber, myItem);
							RecalculateQtyCellsInMaterialsGrid(myMaterialId, false, true);

							// The snapshots are cleared so a second press without a new validate
							// shows the "no number entered" message.
							mySBNumber = "";
							myItem = "";
							myMaterialId = "";
							ClearSBNField();
						}
					}
				}
			}
		}

		public void DisplayUsageMessage(string text)
		{
			App.MessageBox(text);
		}

		public bool IsNumberExistsInSBNGrid(string num, string item)
		{
			return mySBNumberGrid.IsSerialBatchExists(num, item);
		}

		/// <summary>
		/// Button 1 is the localized "Ok"; any other result counts as a refusal.
		/// </summary>
		public bool GetConfirmationToRemoveNumberFromSBNGrid(string num, string item)
		{
			int res = App.MessageBox(BxPPSLocalization.L.WantRemoveSerialOrBatchForItemFromGridFormat(num, item), 1, BxPPSLocalization.L.Ok, BxPPSLocalization.L.Cancel);
			return res == 1;
		}

		public void RemoveNumberFromSBNGrid(string num, string item)
		{
			mySBNumberGrid.DeleteRow(num, item);
		}

		/// <summary>
		/// Loads a clicked serial/batch row into the fields and selects the row's item in the
		/// materials grid. Batch rows show the item total and the row's batch quantity, both
		/// editable in the batch field. Serial rows show the passed quantity, read-only.
		/// </summary>
		public void Event_RowSelectedInSBNGrid(string num, string materialObjEntry, decimal qty)
		{
			if (BxUIComponent.IsEmpty(materialObjEntry))
				Exception_InconsistentState(BxPPSLocalization.L.NoBxIDEntered);
			else
			{
				int[] sel = mySBNumberGrid.GetSelectedRows();
				if (sel.Length == 1)
				{
					int row = sel[0];
					string item = mySBNumberGrid.GetItemCode(row);
					var itemRow = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);
					string itemName = itemRow.ItemNameSBO;

					// Selection is by item code, so the first material row with this item is
					// chosen.
					SelectItemInMaterialsGridByItemCode(item);
					myItemCodeField.ValueAsString = item;
					myItemNameField.ValueAsString = itemName;
					SetValueForMaterialItemCodeAndNameFields(item, itemName);
					SetValueForSBNField(num);

					if (IsBatchNumberForItem(num, item))
					{
						SetAndDisableQtyFieldToTotalBatchSerial(item);
						SetValueForBatchQtyField(mySBNumberGrid.GetQuantity(row));
						SetSerialBatchFieldsEnabled(true, true);
					}
					else
					{
						// SetValueForQtyField re-enables the field, so it is disabled again right
						// after.
						ClearAndDisableQtyField();
						SetValueForQtyField(qty);
						myQuantity.Enable = false;
						ClearAndDisableBatchQtyField();
						SetSerialBatchFieldsEnabled(true, false);
					}
				}
			}
		}


		public decimal GetValueFromQtyField()
		{
			return ContainerForm.GetUDSDecimalValue(myQuantity);
		}

		public void SetValueForSBNField(string num)
		{
			ContainerForm.SetUDSStringValue(mySerialBatchNumber, num);
		}

		/// <summary>
		/// The Exception_ helpers only show a localized error text and return; nothing is thrown,
		/// so callers must return or set bubbleEvent.Value themselves.
		/// </summary>
		public void Exception_AllBatchQtyAlreadyUsed(string num, string reason = null)
		{
			App.ShowErrorText(BxPPSLocalization.L.AllBatchQuantityAlreadyUsedFormat(num, reason));
		}

		public void Exception_SerialBatchNumberItemIsNotValidForThisProdOrderOperation(string num, string item)
		{
			App.ShowErrorText(BxPPSLocalization.L.SerialOrBatchNumberWithItemNumberIsNotValidForThisProductionOrderOperationFormat(num, item));
		}

		public void Exception_InconsistentState(string reason)
		{
			App.ShowErrorText(BxPPSLocalization.L.InconsistentStateFormat(reason));
		}

		public void Exception_ItemIsNotValidMaterialForThisProdOrderOperation(string item)
		{
			App.ShowErrorText(BxPPSLocalization.L.ItemNotValidMaterialForProductionOrderOperationFormat(item));
		}

		public void Exception_NumberNeitherBatchNorSerialNumber(string num)
		{
			App.ShowErrorText(BxPPSLocalization.L.NumberNeitherBatchNorSerialNumberFormat(num));
		}

		public void Exception_SerialNumberAlreadyUsed(string num, string reason = null)
		{
			App.ShowErrorText(BxPPSLocalization.L.SerialNumberAlreadyUsedFormat(num, reason));
		}

		public void Exception_SerialNumberItemIsNotValidForThisProdOrderOperation(string num, string item)
		{
			App.ShowErrorText(BxPPSLocalization.L.SerialNumberForItemNotValidForProductionOrderOperationFormat(num, item));
		}

		public void Exception_SerialNumberNotValid(string num)
		{
			App.ShowErrorText(BxPPSLocalization.L.SerialNumberNotValidFormat(num));
		}

		/// <summary>
		/// Empties both grids by removing row 0 until no rows remain.
		/// </summary>
		internal void ClearData()
		{
			while (myMaterialGrid.AsGridDataTable.Rows.Count > 0)
				myMaterialGrid.AsGridDataTable.Rows.Remove(0);

			while (mySBNumberGrid.AsGridDataTable.Rows.Count > 0)
				mySBNumberGrid.AsGridDataTable.Rows.Remove(0);
		}
	}
}
