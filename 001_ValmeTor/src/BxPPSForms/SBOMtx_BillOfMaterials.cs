/*
 * Manages the bill-of-materials lines matrix of an SAP Business One form. It keeps an in-memory
 * cache of operation records keyed by each row's BxID. Item choices from the choose-from-list
 * dialog become typed rows. Row duplication gets fresh IDs and cloned operations. Before add or
 * update, every row is checked and operation job times are kept in step with row quantities.
 * Matrix reads go either cell by cell or through an XML snapshot in myCellData. BoMXMLWrapper
 * refreshes that snapshot, and it becomes null when its row count disagrees with the visible rows.
 * AboutToAddOrUpdateBoM must run before SaveBoMOperationData, because only the IDs it puts into
 * myRowsToKeep survive the save.
 */
using System;
using System.Collections.Generic;
using BxLib;
using SAPbouiCOM;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSBLLModules;
using SAPbobsCOM;
using System.Data;
using BxPPSDALModules;
using BxLibCore;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	public class SBOMtx_BillOfMaterials : SBOMtx_BoMOrProdOrder
	{
		/// <summary>
		/// When true, importing an item sets milestone types: Milestone on operation rows, and File
		/// plus a Manual issue method on non-phantom material rows.
		/// </summary>
		protected bool myBoMAutoMilestone;

		protected const string CFLFORMID_Items = "10003";

		/// <summary>
		/// Lazily created cache of operation records, keyed by the operation code that is also
		/// stored in the row's BxID cell; read it through BoMOperations, never directly.
		/// </summary>
		private BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow> myBoMOpDict;

		/// <summary>
		/// Set only while ImportInitialValuesFromItemMasterData runs. While it is set,
		/// LoadBoMOperationFromDB and GetOrLoadOperationBO return a missing operation as null
		/// instead of throwing, and LoadBoMOperationFromDB skips caching.
		/// </summary>
		protected bool myIsOnDuplicateSemaphor;

		/// <summary>
		/// Snapshot of the matrix built by BoMXMLWrapper: one dictionary per row, 0-based, mapping
		/// column UID to cell text. Null means the snapshot did not match the visible row count,
		/// and callers read live cells instead; cached index r corresponds to matrix row r + 1.
		/// </summary>
		protected List<BxDictionary<string, string>> myCellData;

		/// <summary>
		/// Re-exposes the base container form with the bill-of-materials form type so its specific
		/// members such as GetMainQuantity are reachable.
		/// </summary>
		public new SBOFrm_BillOfMaterials ContainerForm
		{
			get { return (SBOFrm_BillOfMaterials)base.ContainerForm; }
		}

		public bool BoMAutoMilestone
		{
			get
			{
				return myBoMAutoMilestone;
			}
			set
			{
				myBoMAutoMilestone = value;
			}
		}

		/// <summary>
		/// Column UIDs used both to find matrix columns and as keys into myCellData; the numeric
		/// ones are fixed UIDs of the matrix's columns, while the others resolve to database column
		/// names of ProductTrees_Lines through DBColumnName.
		/// </summary>
		public const string COLID_UnitPrice = "4";

		public override string COLID_ItemCode
		{
			get { return "1"; }
		}

		public override string COLID_IssueMethod
		{
			get { return "46"; }
		}

		public override string COLID_BaseQuantity
		{
			get { return "2"; }
		}

		public override string COLID_Warehouse
		{
			get { return "3"; }
		}

		public override string COLID_UoM
		{
			get { return "45"; }
		}

		/// <summary>
		/// Derived UIDs are recomputed on every access from the dataset column, so they follow the
		/// column names defined in BxPPSDataSet.
		/// </summary>
		public override string COLID_RowImage
		{
			get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.RowImageColumn); }
		}

		public override string COLID_MilestoneType
		{
			get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.MilestoneTypeColumn); }
		}

		public override string COLID_RowType
		{
			get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.RowTypeColumn); }
		}

		public override string COLID_BxID
		{
			get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn); }
		}

		public override string COLID_ProfitCenter
		{
			get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.ProfitCenterColumn); }
		}

		public override string COLID_RejectedWarehouse
		{
			get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.RejectedWarehouseColumn); }
		}

		public override string COLID_Comment
		{
			get { return "48"; }
		}

		public override string COLID_DrawingPositionNumber
		{
			get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.DrawingPosNumberColumn); }
		}

		public override string COLID_ItemType
		{
			get { return "1880000002"; }
		}

		public SBOMtx_BillOfMaterials(BxApplication app, BxUIComponent parent, Item sboMatrix)
			: base(app, parent, sboMatrix)
		{
		}

		/// <summary>
		/// The base lookup runs first; the issue method column is resolved here, and the row image
		/// column is narrowed to 20 only when the base found it.
		/// </summary>
		protected override void FindColumns()
		{
			base.FindColumns();
			myIssueMethodColumn = this.FindColumn(COLID_IssueMethod);
			if (myRowImageColumn != null)
				myRowImageColumn.Width = 20;			
		}
		/// <summary>
		/// Extends the base lists: for each extra column, its resource-manager caption is appended
		/// to hiddenColumns when the column is invisible and to readOnlyColumns when it is not
		/// editable, so each caption lands in the list matching the column's current state.
		/// </summary>
		protected override void GetListOfNeededHiddenOrReadOnlyColumns(List<string> hiddenColumns, List<string> readOnlyColumns)
		{
			base.GetListOfNeededHiddenOrReadOnlyColumns(hiddenColumns, readOnlyColumns);

			if (myBxIDColumn.Visible == false) hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn, true));
			if (myMilestoneTypeColumn.Visible == false) hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.MilestoneTypeColumn, true));
			if (myProfitCenterColumn.Visible == false) hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.ProfitCenterColumn, true));
			if (myRejectedWarehouseColumn.Visible == false) hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.RejectedWarehouseColumn, true));
			if (myRowImageColumn.Visible == false) hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.RowImageColumn, true));
			if (myRowTypeColumn.Visible == false) hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.RowTypeColumn, true));
			if (myItemTypeColumn.Visible == false) hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.TypeSBOColumn, true));

			if (myBxIDColumn.Editable == false) readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn, true));
			if (myMilestoneTypeColumn.Editable == false) readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.MilestoneTypeColumn, true));
			if (myProfitCenterColumn.Editable == false) readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.ProfitCenterColumn, true));
			if (myRejectedWarehouseColumn.Editable == false) readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.RejectedWarehouseColumn, true));

			if (myIssueMethodColumn.Visible == false) hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.IssueMethodSBOColumn, true));
			if (myIssueMethodColumn.Editable == false) readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.IssueMethodSBOColumn, true));
			if (myRowTypeColumn.Editable == false) readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.RowTypeColumn, true));
			if (myItemTypeColumn.Editable == false) readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductTrees_Lines.TypeSBOColumn, true));
		}
		#region WSBusinessServices

		public global::ValmeTor.BusinessServiceFramework.BxPPSServiceManager ServiceManager
		{
			get { return App.ServiceManager; }
		}
		#endregion
		/// <summary>
		/// Asks the BOM business service for a new sequence value; the duplicate paths use it for
		/// non-operation row IDs, while other paths take IDs from the sequence service's
		/// GetNextNumber.
		/// </summary>
		protected string GetNextSequence()
		{
			return this.ServiceManager.OpenBxPPSBSBOM().GetNextSequence();
		}
		/// <summary>
		/// True only around the SetRowType call at the end of an item import, so ValidateRowType
		/// lets the row type change even though an item code is already filled.
		/// </summary>
		private bool myIsFillMode = false;
		/// <summary>
		/// Row type read from the clicked row when the choose-from-list opens; the import
		/// afterwards uses it to override the type derived from the chosen item.
		/// </summary>
		private BxPPSDataSet.VVBOMRowTypeEnum myBeforeCFLRowType = BxPPSDataSet.VVBOMRowTypeEnum.Empty;

		/// <summary>
		/// BxIDs of rows found during AboutToAddOrUpdateBoM; SaveBoMOperationData drops every
		/// cached operation whose key is not in here.
		/// </summary>
		protected BxDictionary<string, bool> myRowsToKeep = new BxDictionary<string, bool>();

		/// <summary>
		/// Reads the unit price cell text and returns its single numeric token; rows at or below 0,
		/// texts with zero or several numeric tokens, and any exception all yield 0.
		/// </summary>
		public double GetUnitPrice(int row)
		{
			try
			{
				if (row <= 0) return 0;

				string colVal = BxUIColumn.GetEditTextValue(GetUnitPriceColumn(), row);
				// Splitting on spaces isolates the number when the cell also shows a currency or
				// unit token: two tokens where only one parses give that one value.
				string[] vals = colVal.Split(' ');
				List<double> doubleVals = new List<double>();
				foreach (string val in vals)
				{
					if (BxCoreUtility.DoubleParseable(val))
						doubleVals.Add(BxCoreUtility.DoubleParse(val));
				}

				// Ambiguity is treated as no price: two parseable tokens return 0 just like none.
				if (doubleVals.Count != 1) return 0;

				return doubleVals[0];
			}
			catch (Exception)
			{
				return 0;
			}
		}

		protected Column GetUnitPriceColumn()
		{
			return FindColumn(SBOMtx_BillOfMaterials.COLID_UnitPrice);
		}

		/// <summary>
		/// Writes the rejected warehouse of a row and verifies it by reading the cell back,
		/// throwing if the read value differs. Rows at or below 0 are ignored, and so is a call
		/// made while another value write is in progress.
		/// </summary>
		public void SetRejectedWarehouse(int row, string val)
		{
			if (row > 0)
			{
				// mySetValueInProgress is shared with the other setters and with the focus and
				// click handlers, which skip their checks while it is true; it is cleared in
				// finally even if the write fails.
				if (!mySetValueInProgress)
				{
					try
					{
						mySetValueInProgress = true;

						// On this SBO version the cell is written without triggering validation,
						// so the form mode is not changed by SBO and must be switched from OK to
						// Update here for the change to be saved.
						if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
						{
							this.Matrix.SetCellWithoutValidation(row, COLID_RejectedWarehouse, val);
							BoFormMode formMode = this.ContainerForm.SBOForm.Mode;
							if (formMode == BoFormMode.fm_OK_MODE)
								this.ContainerForm.SBOForm.Mode = BoFormMode.fm_UPDATE_MODE;
						}
						else
						{
							BxUIColumn.SetTextValue(App, myRejectedWarehouseColumn, row, val);
						}
					}
					finally
					{
						mySetValueInProgress = false;
					}

					// The read-back runs after the flag is cleared; a mismatch raises the
					// localized exception with the expected and the found value.
					string res = (myRejectedWarehouseColumnCells.Item(row).Specific as EditText).Value;

					if (res != val)
						throw new Exception(L.CellValueForObjEntryIsDifferentNewValueIsButFoundFormat(val, res));
				}
			}
		}
		/// <summary>
		/// Returns the rejected warehouse text of a row, choosing the cell access that matches the
		/// SBO version; rows at or below 0 and any exception give null.
		/// </summary>
		protected string GetRejectedWarehouse(int row)
		{
			try
			{
				if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
				{
					return row > 0 ? (this.Matrix.GetCellSpecific(COLID_RejectedWarehouse, row) as EditText).Value : null;
				}
				else
				{
					return row > 0 ? BxUIColumn.GetEditTextValue(myRejectedWarehouseColumn, row) : null;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes a unit price only when the column is editable and then re-reads the cell,
		/// throwing if it does not equal val; with a read-only column the check succeeds only when
		/// the cell already holds val.
		/// </summary>
		public void SetUnitPrice(int row, double val)
		{
			Column unitPriceColumn = GetUnitPriceColumn();

			if (row > 0)
			{
				if (!mySetValueInProgress)
				{
					try
					{
						mySetValueInProgress = true;

						double unitPrice = BxCoreUtility.DoubleParse(BxUIColumn.GetEditTextValue(unitPriceColumn, row));
						if (unitPriceColumn.Editable) BxUIColumn.SetTextValue(App, unitPriceColumn, row, BxCoreUtility.DoubleToString(val));
					}
					finally
					{
						mySetValueInProgress = false;
					}

					// The comparison is exact on doubles parsed back from the cell text, so the
					// written text must round-trip to the same value.
					double check = BxCoreUtility.DoubleParse(BxUIColumn.GetEditTextValue(unitPriceColumn, row));
					if (check != val)
						throw new Exception(L.CellValueForUnitPriceIsDifferentNewValueIsButFoundFormat(BxCoreUtility.DoubleToString(val), BxCoreUtility.DoubleToString(check)));
				}
			}
		}

		/// <summary>
		/// Returns the BxID of the operation a row belongs to: the row itself if it is an
		/// operation, else the first operation row below it, else null. Example: rows 1 and 2
		/// material, row 3 operation, GetOpRef(1) returns row 3's BxID.
		/// </summary>
		public string GetOpRef(int row)
		{
			if (GetRowType(row) == BxPPSDataSet.VVBOMRowTypeEnum.Operation) return GetBxID(row);

			for (int r = row + 1; r <= RowCount; r++)
			{
				if (GetRowType(r) == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
					return GetBxID(r);
			}

			return null;
		}

		/// <summary>
		/// Bundles the parent form, item, matrix and row into a choose-from-list context object.
		/// </summary>
		private CFLContext CreateCFLContext(string itemUID, int row)
		{
			CFLContext context = new CFLContext();
			context.Client = base.ParentForm;
			context.ItemUID = itemUID;
			context.MatrixID = this.UniqueID;
			context.MatrixRow = row;

			return context;	
		}		

		/// <summary>
		/// menu event that handles duplicate of a row
		/// in this event special handling for the ObjEntry field is needed because an operation line shouldn't
		/// be simply copied because the ObjEntry is a primary key
		/// </summary>
		public override void MenuEvent_DuplicateRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// The base handler performs the duplication; the ID repair below runs only in the
			// after-action pass and only when the event was not cancelled.
			base.MenuEvent_DuplicateRow(eventData, bubbleEvent);

			if (!eventData.BeforeAction && bubbleEvent.Value) // == base.Matrix_MenuEvent processes this event in AfterAction event
			{				
				// Holds the lowest row whose ID was replaced, because the scan runs upward and
				// overwrites it; -1 means nothing was duplicated.
				int dupliRow = -1;
				string lastProcessedObjEntry = null;

				// duplications are always in the following lines of the original, so go from end to begin

				for (int r = RowCount; r > 0; r--)
				{
					// A row is taken as a copy when its BxID equals that of the row just below it;
					// only that upper row of the pair gets new IDs.
					string currentObjEntry = GetBxID(r);

					if (!IsEmpty(currentObjEntry))
					{
						///////////////////////////////
						// duplication detected?

						if (currentObjEntry == lastProcessedObjEntry)
						{
							dupliRow = r;
							App.DebugWriteLine("Row " + r + " is a duplicated line from row " + (r + 1));

							if (GetRowType(r) == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
							{
								BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow dta;

								if(BoMOperations.ContainsKey(currentObjEntry))
									dta = BoMOperations[currentObjEntry];
								else
									dta = LoadBoMOperationFromDB(currentObjEntry);

								// The main product code is saved before cloning and restored on
								// the clone, so the new operation stays tied to this bill of
								// materials.
								string mpc = dta.MainProductCode;
								// The clone gets its own code, which becomes the row's new BxID
								// and a new cache key; the original operation stays cached under
								// the old code.
								dta = ServiceManager.OpenBxPPSBSBOM().DuplicateBOMLineOperation(dta);
								dta.MainProductCode = mpc;
								currentObjEntry = dta.Code;

								SetBxID(r, currentObjEntry);
								BoMOperations.Add(currentObjEntry, dta);
							}
							else
							{
								// Non-operation copies only need a distinct line ID, taken from
								// the BOM sequence.
								SetBxID(r, GetNextSequence());
							}
						}
					}

					// Set after any reassignment, so the comparison for the next row up uses the
					// ID row r now holds.
					lastProcessedObjEntry = currentObjEntry;
				}

				if (dupliRow > -1)
				{
					try
					{
						App.EnableEvents = false;
						// Clicking the item cell with events disabled makes SBO reload the item
						// data for the copied row without re-entering these handlers.
						myItemCodeColumnCells.Item(dupliRow).Click();	// force item lookup on selected row
					}
					finally
					{
						App.EnableEvents = true;
					}
				}
			}
		}
		/// <summary>
		/// Imports master data for every row picked in a multi-select choose-from-list: pick i
		/// fills matrix row eventDataRow + i, so three picks on row 4 fill rows 4, 5 and 6. The row
		/// type captured in myBeforeCFLRowType is what each import receives.
		/// </summary>
		public virtual void DoImportInitialValuesFromItemMasterDate(int eventDataRow, BxChooseFromListEvent cflEvent, BxPPSDataSet.VVBOMRowTypeEnum beforeCFLRowType)
		{
			try
			{
				App.StartProgressBar(BxPPSLocalization.L.LoadingExtendedData, 1);
				// Events are off so the cell writes made by the import do not raise
				// choose-from-list or validation events; finally turns them back on, unfreezes,
				// redraws and stops the progress bar even if an import throws.
				this.App.EnableEvents = false; // no ChooseFromList event (especially not on the cell that is set by the SetCell-methods(for quantity in particular)

				this.ParentForm.Freeze();	// prevents from column blinking

				for (int i = 0; i < cflEvent.RowCount; i++)
				{
					string selRow = cflEvent.CFLMultiResult(0, i);

					this.ImportInitialValuesFromItemMasterData(selRow, eventDataRow + i, myBeforeCFLRowType);
				}
			}
			finally
			{
				this.App.EnableEvents = true;
				this.ParentForm.UnFreeze();
				this.ParentForm.RedrawScreen();
				this.App.StopProgressBar();
			}

		}

		/// <summary>
		/// Before the dialog opens it filters the selectable items by row type; after a selection
		/// it defers the import through the event delayer and performs it once the form is
		/// selected.
		/// </summary>
		public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent) // called if CFL starts and if it was closed with a selection
		{
			// Handled elsewhere in that configuration, so this matrix ignores the event entirely.
			if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

			// While the form is saving or refreshing, the dialog is vetoed so no selection can
			// alter rows mid-update.
			if (GetBxForm().UpdatingInProgress)
				bubbleEvent.Value = false;
			else
			{

				BxChooseFromListEvent cflEvent = (BxChooseFromListEvent)eventData;

				if (eventData.ColUID == myItemCodeColumn.UniqueID) // ItemNumber
				{
					if (cflEvent.BeforeAction)
					{
						BxPPSDataSet.VVBOMRowTypeEnum rowType;

						rowType = GetRowType(eventData.Row);
						// Remembered for the after-action import, which lets a row type the user
						// set beforehand override the type derived from the item.
						myBeforeCFLRowType = rowType;

						// Non-production trees only allow material lines, so the filter is always
						// the material one there.
						if (!IsProductionTreeType()) rowType = BxPPSDataSet.VVBOMRowTypeEnum.Material;

						SAPbouiCOM.Conditions conds;

						conds = App.ServiceManager.OpenBxPPSBSBOM().GetCFLConditionsForBoMRowType(rowType);

						// Conditions come from the BOM service for the row type and are set on the
						// item column's own choose-from-list before it opens.
						this.SBOFormChooseFromLists.Item(myItemCodeColumn.ChooseFromListUID).SetConditions(conds);
					}
					else
					{
						// Delayed events are the ones re-queued below; a non-delayed after-action
						// only schedules work.
						if (eventData.Delayed)
						{
							if (!this.SBOForm.Selected)
							{
								// The form is not active yet, so the same event is queued again to
								// be retried later.
								App.EventDelayer.Add(BxEventTypes.Item, false, "672", eventData);
								return;
							}

							if (!this.SBOForm.Selected)
							{
								// try to set the filled row at a later point in time
								ContainerForm.RowToInitializeDelayedBecauseFormWasNotSelected =
									new SBOFrm_BillOfMaterials.RowToInitializeDelayed(eventData.Row, cflEvent, myBeforeCFLRowType);
							}
							else
							{
								// The form is active: fill the chosen rows, then force SBO's item
								// lookup on the first one with events disabled.
								this.DoImportInitialValuesFromItemMasterDate(eventData.Row, cflEvent, myBeforeCFLRowType);

								try
								{
									App.EnableEvents = false;
									myItemCodeColumnCells.Item(eventData.Row).Click();	// force item lookup on selected row
								}
								finally
								{
									App.EnableEvents = true;
								}
							}
						}
						else
						{
							// An empty first result means nothing new was picked, so no import is
							// scheduled.
							string newItemCode = cflEvent.CFLResult(0);
							if (!BxCoreUtility.IsEmpty(newItemCode))	// this is needed for the case that the item has changed in the CFL
							{
								App.EventDelayer.Add(BxEventTypes.Item, false, "672", eventData);
							}
						}
					}

				}

			}
		}

		/// <summary>
		/// Creates the cache on first access, including after ClearBoMOperations set it to null.
		/// </summary>
		protected BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow> BoMOperations
		{
			get
			{
				if (myBoMOpDict == null) myBoMOpDict = new BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow>();
				return myBoMOpDict;
			}
		}

		/// <summary>
		/// Rebuilds the base class's operation dictionary from the cache, casting each entry to the
		/// shared base row type; keys stay the BxIDs.
		/// </summary>
		protected override void FillBoMOrProdOrderOperDict()
		{
			myBoMOrProdOrderOperDict = new BxDictionary<string, BxPPSDataSet.BoMOrProdOrderOperationRow>();

			foreach (string o in BoMOperations.Keys)
			{
				myBoMOrProdOrderOperDict.Add(o, (BxPPSDataSet.BoMOrProdOrderOperationRow)BoMOperations[o]);
			}
		}

		/// <summary>
		/// Fetches an operation by code from master data and caches it. Outside the duplicate
		/// semaphore a missing code throws and a found one is added to BoMOperations, so callers
		/// check ContainsKey first.
		/// </summary>
		protected BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow LoadBoMOperationFromDB(string code)
		{
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow dta = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationGetByCode(App.DBConnectionParams, code, true, true);

			// Inside the semaphore the result is returned as is, possibly null, and is not cached.
			if (myIsOnDuplicateSemaphor)	// if true we need to return first, because if this is part of a duplicate a file with the code dta.Code
											// is already created via chk.DuplicateBOMLineOperation(p), and if we throw an exception here we can't
											// try to create this file again
				return dta;

			if (dta == null)
				throw new Exception(L.NoBoMOperationFoundForCodeFormat(code));

			BoMOperations.Add(code, dta);

			return dta;
		}

		public void ClearBoMOperations()
		{
			myBoMOpDict = null;
		}

		public int FindBxID(string bxID)
		{
			SAPbouiCOM.Matrix m = this.Matrix;
			int rowCount = m.RowCount;

			// This loop runs over matrix rows 1 to RowCount, as matrix rows start at 1.
			for (int row = 1; row <= rowCount; row++)
			{
				if (bxID == GetBxID(row)) return row;
			}

			return -1;
		}		

		/// <summary>
		/// Opens the operation details dialog for a row, after the license check. It needs an item
		/// code, a BxID, the Operation row type and the production base module; otherwise it only
		/// shows a status message.
		/// </summary>
		public void OpenBoMOperationDetailsForm(int row)
		{
			if (!App.CheckBXPPSBasicLicenseAndShowIfErrorInStatus()) return;

			string itemCode = GetItemCode(row);
			BxPPSDataSet.VVBOMRowTypeEnum rowType = GetRowType(row);

			if (!BxCoreUtility.IsEmpty(itemCode))
			{
				string bxID = GetBxID(row);

				if (!BxCoreUtility.IsEmpty(bxID) && rowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
				{
					if (!ModuleSettings.ProductionBaseEnabled)
					{
						App.ShowErrorText(L.ThisFormIsOnlyAvailableInBXCore);
					}
					else
					{
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo;

						if (BoMOperations.ContainsKey(bxID))
						{
							bo = BoMOperations[bxID];
						}
						else
						{
							bo = LoadBoMOperationFromDB(bxID);
							// Only a freshly loaded operation gets its translated main product
							// name from form field "5"; a cached one keeps its existing value.
							bo.MainProductNameTrans = ParentForm.GetFieldValue("5");
						}

						decimal quantity = ContainerForm.GetMainQuantity();
						// The dialog receives this matrix, the operation object and the row, and
						// the parent form is disabled while it is open.
						ParentForm.DisableForServerForm(new Frm_BoMOperationDetails(App, this, bo, row, quantity));
					}
				}
				else
					App.ShowBlueText(L.MaterialLineOptionsAvailableOnlyForOperationLines);
			}
			else
				App.ShowBlueText(L.FirstSelectItemForRow);
		}

		/// <summary>
		/// Double-clicking the row header column, UID "0", opens the operation details after SBO's
		/// handling; a double-click on the row image column is vetoed beforehand. The base handler
		/// always runs.
		/// </summary>
		public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

			if (eventData.ColUID == "0" && !eventData.BeforeAction)
			{
				OpenBoMOperationDetailsForm(eventData.Row);
			}
			else if ((eventData.ColUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.RowImageColumn)) && eventData.BeforeAction)
			{
				bubbleEvent.Value = false;
			}

			base.ItemEvent_DoubleClick(eventData, bubbleEvent);
		}

		/// <summary>
		/// Keeps the cursor out of cells the user must not edit. In the row type column, focus on a
		/// non-production tree or a vetoed row type tabs away. The BxID column is always skipped
		/// with two tabs unless a value write is in progress.
		/// </summary>
		public override void ItemEvent_GotFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

			base.ItemEvent_GotFocus(eventData, bubbleEvent);

			if (bubbleEvent.Value && !mySetValueInProgress)
			{
				if (eventData.ColUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.RowTypeColumn))
				{
					if (!IsProductionTreeType())
					{
						App.ShowBlueText(L.OnlyMaterialLinesSupportedForNonProductionBoM);
						ContainerForm.PressTab();
					}
					else
					{
						ValidateRowType(eventData, bubbleEvent);
						if (!bubbleEvent.Value)
							ContainerForm.PressTab();
					}
				}
				else if (eventData.ColUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn) && !mySetValueInProgress)
				{
					// skip this column if this focus event was not initiated by setting a value
					ContainerForm.PressTab();
					ContainerForm.PressTab();
				}
			}
		}

		/// <summary>
		/// Recomputes an operation's per-unit job time from the row quantity and compares it, in
		/// the operation's time unit, with the stored job time. On a difference it reports the
		/// change, stores the new base-time value and puts the form into Update mode.
		/// </summary>
		protected void UpdateOperationJobTime(int row, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo, decimal rowOperQuantity, string bomUoM)
		{
			BxUnitConversionModule ucm = App.BLLModulesManager.GetUnitConversionModule();

			// calculate job time and convert back to operation time uom
			decimal newOperationTime = ucm.ConvertToBaseTime(rowOperQuantity, bomUoM);
			decimal mainQuantity = ((SBOFrm_BillOfMaterials)base.ParentForm).GetMainQuantity();
			// Example: a row quantity worth 7200 base time units, TimeBase 1 and main quantity 4
			// gives 1800 per unit; a main quantity of 0 makes this decimal division throw.
			decimal jobTimeInBaseTime = newOperationTime * bo.TimeBase / mainQuantity;
			decimal jobTime = ucm.ConvertFromBaseTime(jobTimeInBaseTime, bo.OperationTimeUoM);

			// Old and new values are compared after conversion to the operation's unit, so only a
			// difference visible in that unit counts as a change.
			decimal oldOperationTime = ucm.ConvertFromBaseTime(bo.JobTimeInSeconds, bo.OperationTimeUoM);

			if (oldOperationTime != jobTime)
			{
				App.ShowBlueText(L.JobTimeHasBeenChangedFromToFormat(row, oldOperationTime, bo.OperationTimeUoM, jobTime, bo.OperationTimeUoM));
				// The stored value stays in base time, the same unit
				// ImportInitialValuesFromItemMasterData and the consistency check convert from.
				bo.JobTimeInSeconds = jobTimeInBaseTime;

				if (ContainerForm.FormMode == BxFormMode.Ok)
					ContainerForm.FormMode = BxFormMode.Update;
			}
		}

		/// <summary>
		/// Returns the operation for a BxID from the cache or the database, throwing when it does
		/// not exist unless the duplicate semaphore is set, in which case null is returned.
		/// </summary>
		protected BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow GetOrLoadOperationBO(string bxID)
		{
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo;

			if (BoMOperations.ContainsKey(bxID)) bo = BoMOperations[bxID];
			else bo = LoadBoMOperationFromDB(bxID);

			if (bo == null)
			{
				if (myIsOnDuplicateSemaphor)	// in duplicate operation it is correct that the job time line does not exist in DB
					return null;

				throw new Exception(L.NoBoMOperationFoundForCodeFormat(bxID));
			}

			// A TimeBase of zero is replaced by one on the shared cached object, so later
			// divisions by TimeBase cannot hit zero through this path.
			if (bo.TimeBase == decimal.Zero)
				bo.TimeBase = decimal.One; // == assume operation is given in PPU

			return bo;
		}

		/// <summary>
		/// Tells whether a row's quantity and the operation's stored job time describe the same
		/// total operation time, both expressed in the operation's time unit.
		/// </summary>
		protected bool CheckIfJobTimeAndBOMRowOperQtyConsistent(decimal operQty, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo, string bomUoM)
		{
			// calculate job time and convert back to operation time uom
			BxUnitConversionModule ucm = App.BLLModulesManager.GetUnitConversionModule();
			// Row side: the row quantity converted from the row's unit to the operation unit,
			// times TimeBase.
			decimal opTimeCalced = bo.TimeBase * ucm.ConvertFromTo(operQty, bomUoM, bo.OperationTimeUoM);
			decimal mainQuantity = ((SBOFrm_BillOfMaterials)base.ParentForm).GetMainQuantity();
			// Stored side: per-unit job time in the operation unit times the form's main quantity.
			// Example: TimeBase 1, 0.5 per unit and main quantity 4 give 2, so a row quantity
			// worth 2 is consistent.
			decimal opTime = ucm.ConvertFromBaseTime(bo.JobTimeInSeconds, bo.OperationTimeUoM) * mainQuantity;

			// Equality is exact on decimals, so any conversion rounding counts as inconsistent.
			return opTimeCalced == opTime;
		}

		/// <summary>
		/// Validates item code and quantity cells of operation rows. Before SBO, a zero quantity or
		/// a non-operation item on an operation row vetoes the change. Afterwards, the job time is
		/// resynchronised. After any item code validation, a filled row without BxID receives one
		/// from the sequence service.
		/// </summary>
		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// Re-entrancy guard: writes made while handling can raise nested validate events,
			// which are ignored until the flag is reset in finally.
			if (!myIsInItemValidate)
			{
				myIsInItemValidate = true;
				try
				{
					if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

					// Extra checks run only when the base validation and earlier handlers kept
					// bubbleEvent true.
					base.ItemEvent_Validate(eventData, bubbleEvent);

					if (bubbleEvent.Value)
					{
						#region Quantity
						// if us changes operation quantity the job time must be changed (according to the quantity in the bom)
						// BEFORE SBO: check that the quantity is greater 0
						if (eventData.ColUID == COLID_BaseQuantity)
						{
							if (eventData.BeforeAction)
							{
								if (GetRowType(eventData.Row) == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
								{
									BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, GetItemCode(eventData.Row));
									if (item != null)
									{
										if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
										{
											// The compared constant is decimal zero written with
											// one decimal place, so the test is quantity <= 0.
											if (GetBaseQuantity(eventData.Row) <= new decimal(0, 0, 0, false, 1))
											{
												App.ShowErrorText(L.JobTimeMustBeGreaterThan0);
												bubbleEvent.Value = false;
												return;
											}
										}
									}
								}
							}
							else
							{
								// actually "do validation/execution" when the user leaves the quantity cell (called AFTER SBO has done its job feed check that it is consistent
								string itemCode = GetItemCode(eventData.Row);
								// After SBO has accepted the quantity, a filled operation row with
								// an operation item and a BxID gets its stored job time recomputed
								// from the new quantity and unit.
								if (!BxCoreUtility.IsEmpty(itemCode))
								{
									BxPPSDataSet.VVBOMRowTypeEnum rowType = GetRowType(eventData.Row);
									if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
									{
										BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
										if (item != null)
										{
											if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
											{
												string bxID = GetBxID(eventData.Row);
												decimal quantity = GetBaseQuantity(eventData.Row);
												string uom = GetUoM(eventData.Row);

												if (!BxCoreUtility.IsEmpty(bxID))
												{
													BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo = GetOrLoadOperationBO(bxID);

													// uom might have changed in the matrix, get uom from current matrix value
													decimal rowQuantity = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(quantity, uom, bo.OperationTimeUoM);
													// The row's current unit is passed along, because
													// the user may have changed it together with the
													// quantity.
													UpdateOperationJobTime(eventData.Row, bo, quantity, uom); // old operationQuantity

												}
											}
										}
									}
								}
							}
						}
						#endregion
						#region ItemCode
						else if (eventData.ColUID == COLID_ItemCode)
						{
							// SBO doesn't set the sbo unit of measure when o_Item_Validate runs, but sets after this event

							// BEFORE SBO: check that the quantity is greater 0 when the user changes the value of a cell in the item code
							if (eventData.BeforeAction)
							{
								// Only rows already typed as Operation are checked before SBO;
								// other row types pass through unchanged.
								if (GetRowType(eventData.Row) == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
								{
									BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, GetItemCode(eventData.Row));
									if (item != null)
									{
										if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
										{
											if (GetBaseQuantity(eventData.Row) <= new decimal(0, 0, 0, false, 1))
											{
												App.ShowErrorText(L.JobTimeMustBeGreaterThan0);
												bubbleEvent.Value = false;
												return;
											}
										}
										else
										{
											// we can't throw the exception here, because SBO hangs on to the validation event
											App.ShowErrorText(L.ItemCodeShouldBelongToAnOperationForRowTypeOperationFormat(item.ItemCodeSBO));
											bubbleEvent.Value = false;
											return;
										}
									}
								}
							}
							else
							{
								// actually "do validation/execution" when the user leaves the cell (called AFTER SBO has done its job -> feed check that it is consistent
								string itemCode = GetItemCode(eventData.Row);
								if (!BxCoreUtility.IsEmpty(itemCode))
								{
									BxPPSDataSet.VVBOMRowTypeEnum rowType = GetRowType(eventData.Row);
									if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
									{
										BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
										if (item != null)
										{
											if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
											{
												string bxID = GetBxID(eventData.Row);
												decimal quantity = GetBaseQuantity(eventData.Row);
												string uom = GetUoM(eventData.Row);

												if (!BxCoreUtility.IsEmpty(bxID))
												{
													BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo = GetOrLoadOperationBO(bxID);

													if (bo != null)
													{
														// uom might have changed in the matrix, get uom from current matrix value
														decimal rowQuantity = App.BLLModulesManager.GetUnitConversionModule().ConvertFromTo(quantity, uom, bo.OperationTimeUoM);
														// The null check matters here: inside the duplicate
														// semaphore GetOrLoadOperationBO may return null.
														UpdateOperationJobTime(eventData.Row, bo, quantity, uom); // old operationQuantity 
													}
												}
											}
										}
									}
								}
							}

							// if this was the last line where the user entered a character, the matrix resizes itself, but only after that many SBO events have fired
							if (!BxCoreUtility.IsEmpty(GetItemCode(eventData.Row)) &&
								BxCoreUtility.IsEmpty(GetBxID(eventData.Row)))
								SetBxID(eventData.Row, App.BLLModulesManager.GetSequenceService().GetNextNumber());
						}
						#endregion
					}
				}
				finally
				{
					// Runs on every exit, including the early returns inside the try, so later
					// validate events are handled again.
					myIsInItemValidate = false;
				}
			}
		}

		/// <summary>
		/// Vetoes a row type change on a row that already has an item code, except while the
		/// import's fill mode is active.
		/// </summary>
		protected void ValidateRowType(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			string itemCode = GetItemCode(eventData.Row);

			if (!BxCoreUtility.IsEmpty(itemCode) && !myIsFillMode)
			{
				App.ShowBlueText(L.CannotChangeRowTypeWhileItemCodeIsNotEmpty);
				bubbleEvent.Value = false;
			}
		}

		/// <summary>
		/// Clicking the row image opens the operation details after SBO's handling. Before SBO,
		/// clicks on the row type column are checked like focus, and clicks on the BxID column are
		/// always vetoed. The base handler always runs.
		/// </summary>
		public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning) return;

			if (eventData.ColUID == BxCoreUtility.DBColumnName( BxPPSDataSet.Me.ProductTrees_Lines.RowImageColumn ) && !eventData.BeforeAction )
			{
				OpenBoMOperationDetailsForm(eventData.Row);
			}
			else
			{
				// Skipped while a value write is in progress, so programmatic cell changes are
				// never vetoed.
				if (eventData.BeforeAction && !mySetValueInProgress)
				{
					if (eventData.ColUID == BxCoreUtility.DBColumnName( BxPPSDataSet.Me.ProductTrees_Lines.RowTypeColumn ))
					{
						if (!IsProductionTreeType())
						{
							App.ShowBlueText(L.OnlyMaterialLinesSupportedForNonProductionBoM);
							bubbleEvent.Value = false;
						}
						else
						{
							ValidateRowType( eventData, bubbleEvent);
						}
					}
					else if (eventData.ColUID == BxCoreUtility.DBColumnName( BxPPSDataSet.Me.ProductTrees_Lines.BxIDColumn ))
					{
						bubbleEvent.Value = false;
					}
				}
			}

			base.ItemEvent_Click(eventData, bubbleEvent);
		}

		/// <summary>
		/// The product code of the bill of materials is read from header field "4".
		/// </summary>
		protected string GetBoMProductCode()
		{
			return ParentForm.GetFieldValue("4");
		}

		/// <summary>
		/// The tree type is read from header field "6"; only the value "P" counts as a production
		/// tree.
		/// </summary>
		protected bool IsProductionTreeType()
		{
			return ParentForm.GetFieldValue("6") == "P";
		}

		/// <summary>
		/// Only logs and moves an unchanged form from OK to Update mode, so the caller's changes to
		/// the operation are saved with the form.
		/// </summary>
		public void UpdateRowDataFromBONew(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow dataRow, int row)
		{
			App.DebugWriteLine(L.DataRowUpdatedForFormat(dataRow.OperationCode));

			if (ParentForm.FormMode == BxFormMode.Ok) // set to update mode
				ParentForm.FormMode = BxFormMode.Update;
		}

		/// <summary>
		/// Guard flag for ItemEvent_Validate; see the check at its start.
		/// </summary>
		private bool myIsInItemValidate;

		/// <summary>
		/// Fills one row from an item's master data. It decides the row type, creates or replaces
		/// the row's operation and sets the quantity, milestone, issue method, rejected warehouse
		/// and BxID. A missing item does nothing. The duplicate semaphore is held throughout and
		/// released in finally.
		/// </summary>
		private void ImportInitialValuesFromItemMasterData(string itemCode, int row, BxPPSDataSet.VVBOMRowTypeEnum rowTypeBefore)
		{
			//
			// get infos from db
			//
			BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);

			if (item != null)
			{
				// Lets operation loaders return null for codes not yet in the database instead of
				// throwing during initialization.
				myIsOnDuplicateSemaphor = true;	// it's part of the initialization when first CFL-selecting a value in a cell, so we're beginning a duplicate here...

				try
				{
					decimal mainQuantity = ContainerForm.GetMainQuantity();
					BxPPSDataSet.VVBOMRowTypeEnum rowType = BxPPSDataSet.VVBOMRowTypeEnum.Empty;

					string objEntry = GetBxID(row);
					// An existing BxID belongs to the previous item, so its cached operation is
					// dropped and the cell cleared before a new ID is assigned.
					if (!BxCoreUtility.IsEmpty(objEntry))
					{
						// remove operation for old entry -> new operation will be created
						BoMOperations.Remove(objEntry);

						SetBxID(row, "");
					}

					BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow p = null;
					bool isOop = false;

					// Operation items always produce an Operation row; on a non-production tree an
					// error is shown but the row is still built.
					if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
					{
						if (!IsProductionTreeType())
						{
							App.ShowErrorText(L.OperationLinesSupportedOnlyInProductionBoMs);
						}

						rowType = BxPPSDataSet.VVBOMRowTypeEnum.Operation;

						string mainBoMProductNumber = GetBoMProductCode();

						// With auto milestone on, the milestone cell is set here as well; the
						// operation branch further down sets it to Milestone again.
						if (myBoMAutoMilestone)
						{
							SetCellValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.MilestoneTypeColumn), 
											 row, BxPPSDataSet.VVMilestoneType.ToInt(BxPPSDataSet.VVMilestoneTypeEnum.Milestone).ToString());
						}

						p = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow(); 

						// The BOM service fills p and its Operation for this item, the main
						// product code and main quantity; the new operation is then validated
						// before it is used.
						this.ServiceManager.OpenBxPPSBSBOM().InitializeBOMLineFromOperationItem(item, ref p, mainBoMProductNumber, mainQuantity);

						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo = p.Operation;
						global::ValmeTor.BusinessServiceFramework.BxPPSValidations.ProductTreeOperation_Validate(App, bo, false);

						//
						// give operation line an ObjEntry and store operation under this ObjEntry
						//
						objEntry = bo.Code;
						// The new operation's code becomes the row's BxID and its cache key; it is
						// not written to the database here.
						SetBxID(row, objEntry);
						BoMOperations.Add(objEntry, bo);

						// Operation fully out of house: outsourced with zero in-house quantity.
						// SetRowType receives this flag.
						isOop = p.Operation.IsOutsourced && p.Operation.InHouseQuantity == 0;
					}
					else
					{
						// Inventory material items become UnfinishedProd, with the unit price
						// forced to 0, or Material. Non-inventory items become PhantomMaterial or
						// NonInventory. An inventory item of another type leaves the row type
						// Empty.
						if (item.InventoryItemSBO)
						{
							if (item.ItemTypeSBO == BxPPSDataSet.VVItemTypeEnum.Material)
							{
								if (item.IsUnfinishedProduct)
								{
									rowType = BxPPSDataSet.VVBOMRowTypeEnum.UnfinishedProd;
									SetUnitPrice(row, 0);
								}
								else
									rowType = BxPPSDataSet.VVBOMRowTypeEnum.Material;
							}
						}
						else
						{
							if (item.IsPhantomSBO)
								rowType = global::BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.PhantomMaterial;
							else
								rowType = BxPPSDataSet.VVBOMRowTypeEnum.NonInventory;
						}

						//-------------------------------------------------------
						// row type by user preference, normal material rows only
						// the preferences are set by calling SetRowType
						//-------------------------------------------------------
						if (rowType != rowTypeBefore && rowTypeBefore != BxPPSDataSet.VVBOMRowTypeEnum.Empty)
							rowType = rowTypeBefore;

						// A remembered Operation type cannot be honoured for a non-operation item,
						// because no operation was created; the row is left without BxID and the
						// rest is skipped.
						if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation) // cfl may return destorted item types -> prevent "object code missing" exception
							return;

						// create new bxid for non-operation rows
						SetBxID(row, App.BLLModulesManager.GetSequenceService().GetNextNumber());
					}


					// Defaults for non-operation rows apply only with auto milestone on and never
					// to phantom rows: Manual issue and the File milestone type.
					if (rowType != BxPPSDataSet.VVBOMRowTypeEnum.Operation)
					{
						if (myBoMAutoMilestone)
						{
							if (rowType != BxPPSDataSet.VVBOMRowTypeEnum.PhantomMaterial)
							{
								SetCellValue(COLID_IssueMethod, row, BxPPSDataSet.VVIssueMethod.ToString(BxPPSDataSet.VVIssueMethodEnum.Manual));
							    SetCellValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.MilestoneTypeColumn), row, BxPPSDataSet.VVMilestoneType.ToInt(BxPPSDataSet.VVMilestoneTypeEnum.File).ToString());
							}
						}
					}
					else
					{
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo = p.Operation;
						BxUnitConversionModule ucm = App.BLLModulesManager.GetUnitConversionModule();

						// Row quantity is the total operation time: per-unit job time times main
						// quantity divided by TimeBase, converted to the item's inventory unit.
						// Example: 1800 base units, main quantity 4, TimeBase 1 gives 7200 base
						// units, then converted.
						decimal uiOperationTime = ucm.ConvertFromBaseTime(bo.JobTimeInSeconds * mainQuantity / bo.TimeBase, item.InventoryUOMSBO);
						p.QuantitySBO = uiOperationTime;
						// copying quantity to row
						SetBaseQuantity(row, p.QuantitySBO);

						SetCellValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.ProfitCenterColumn), row, item.ProfitCenter);

						// Operation rows always get the Milestone type, whatever
						// myBoMAutoMilestone says.
						SetCellValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductTrees_Lines.MilestoneTypeColumn), row, BxPPSDataSet.VVMilestoneType.ToInt(BxPPSDataSet.VVMilestoneTypeEnum.Milestone).ToString());
					}

					// The configured rejected warehouse wins; when none is configured, the row's
					// own warehouse is copied.
					string rejW = App.ServiceManager.ConfigService.BoMRejectedWarehouse;
					if (string.IsNullOrEmpty(rejW)) rejW = GetWarehouse(row);
					SetRejectedWarehouse(row, rejW);

					// Fill mode lets SetRowType change the type although the item code is already
					// set; finally turns it off even if SetRowType throws.
					myIsFillMode = true;
					try
					{
						SetRowType(row, rowType, item, isOop);
					}
					finally
					{
						myIsFillMode = false;
					}
				}
				finally
				{
					myIsOnDuplicateSemaphor = false;
				}
			}
		}

		/// <summary>
		/// Compares the selected combo value with the integer code of the row type written as text.
		/// </summary>
		private bool IsRowTypeOperation(int row)
		{
			ComboBox rowType = ((ComboBox)myRowTypeColumn.Cells.Item(row).Specific);
			return rowType.Selected.Value == BxPPSDataSet.VVBOMRowType.ToInt(BxPPSDataSet.VVBOMRowTypeEnum.Operation).ToString();
		}

		private bool IsRowTypeMaterial(int row)
		{
			ComboBox rowType = ((ComboBox)myRowTypeColumn.Cells.Item(row).Specific);
			return rowType.Selected.Value == BxPPSDataSet.VVBOMRowType.ToInt(BxPPSDataSet.VVBOMRowTypeEnum.Material).ToString();
		}

		/// <summary>
		/// Gives every line of a copied bill of materials new identities. Operation rows get
		/// freshly cloned operations under new codes, and other rows get new sequence numbers. The
		/// operation cache is emptied first, so afterwards it holds only the clones.
		/// </summary>
		public void DuplicateAllRows()
		{
			this.ClearBoMOperations();

			this.ContainerForm.Freeze();
			try
			{
				// MatrixXMLWrapper needed at any time to update myCellData
				if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
				{
					// Refreshes myCellData; when the snapshot does not match the visible rows it
					// comes back null and the live loop below is used.
					if (App.SBOVersionIs2007OrLater)
					{
						this.BoMXMLWrapper(this.Matrix);
					}
				}

				// use myCellData if not null
				if (myCellData != null)
				{
					// we got to use cached data here, since the new matrix lazy loading
					// will cause the wrong object being cloned.

					#region sbo8.8

					for (int row = 0; row < myCellData.Count; row++)
					{
						// Cached rows are 0-based, so every matrix write in this loop targets row
						// + 1.
						string objEntry = GetBxIDXMLCached(row);

						BxPPSDataSet.VVBOMRowTypeEnum rowType = GetRowTypeXMLCached(row);

						if (!BxFormUI.IsEmpty(objEntry)) // SBO set's first column beginning by 1 (like all other matrix functions of SB1)
						{
							if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
							{
								// Loading caches the original, which is removed again right away
								// so only the clone, under its own code, remains in the cache.
								BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow p = LoadBoMOperationFromDB(objEntry);
								BoMOperations.Remove(objEntry);
								p = this.ServiceManager.OpenBxPPSBSBOM().DuplicateBOMLineOperation(p);

								// set objEntry in row cell to new objEntry
								this.SetBxID(row + 1, p.Code, true);

								// store clone in dictionary
								this.BoMOperations.Add(p.Code, p);

								// With MaCC enabled, the clone's cost amounts are marked as added
								// so they are saved as new records.
								if (ModuleSettings.MaCCEnabled)
									App.BLLModulesManager.GetBLLModule().MaCCCostAmountSetAllAdded(p.CostAmounts);

							}
							else
							{
								this.SetBxID(row + 1, GetNextSequence(), true);
							}

						}
					}
					
					#endregion
				}
				else // not sbo 8.8
				{
					#region sbo2007

				// Live path: the same ID replacement, reading each cell directly from 1-based
				// matrix rows.
				for (int row = 1; row <= RowCount; row++)
						{
							string objEntry = GetBxID(row);

							BxPPSDataSet.VVBOMRowTypeEnum rowType = GetRowType(row);

							if (!BxFormUI.IsEmpty(objEntry)) // SBO set's first column beginning by 1 (like all other matrix functions of SB1)
							{
								if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
								{
									BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow p = this.LoadBoMOperationFromDB( objEntry );
									BoMOperations.Remove( objEntry );
									p = this.ServiceManager.OpenBxPPSBSBOM().DuplicateBOMLineOperation(p);

									// set objEntry in row cell to new objEntry
									this.SetBxID(row, p.Code, true );

									// store clone in dictionary
									this.BoMOperations.Add(p.Code, p);

									if (ModuleSettings.MaCCEnabled)
										App.BLLModulesManager.GetBLLModule().MaCCCostAmountSetAllAdded(p.CostAmounts);

								}
								else
								{
									this.SetBxID(row, GetNextSequence(), true );
								}

							}
					}

					#endregion
				}
			}
			finally
			{
				this.ContainerForm.UnFreeze();
			}

			this.ContainerForm.RedrawScreen();
		}
		/// <summary>
		/// Gives every matrix row a new sequence number as BxID. When doFreeze is set, the form is
		/// frozen and unfrozen around each single write.
		/// </summary>
		public void GenerateNewBxIDsIntoMatrix(bool doFreeze)
		{
			int rowCount = this.RowCount;
			for (int row = 1; row <= rowCount; row++)
			{
				string bxID = App.BLLModulesManager.GetSequenceService().GetNextNumber();

				try
				{
					try
					{
						// A failing SetBxID is swallowed so the remaining rows still get IDs; the
						// unfreeze in finally runs either way.
						if (doFreeze) ContainerForm.Freeze();
						SetBxID(row, bxID);
					}
					catch (Exception) // you can i.e. not set cost amount here
					{
					}
				}
				finally
				{
					if (doFreeze) ContainerForm.UnFreeze();
				}
			}
		}

		/// <summary>
		/// Sets a new main product code on every operation of the matrix, loading any operation not
		/// yet cached; an empty code changes nothing.
		/// </summary>
		public void UpdateMainProductCodeForAllOperations(string newProductCode)
		{
			// load all operations so operations can be instantiated if not already done
			if (!BxFormUI.IsEmpty(newProductCode))
			{
				LoadAllBoMOperationsIfNotExist();

				foreach (string code in BoMOperations.Keys)
				{
					BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow op = BoMOperations[code];

					// Assigning only on a real difference avoids marking unchanged rows as
					// modified.
					if (op.MainProductCode != newProductCode)	// faster, because useless calls to OnBeforeSave( DataRow ) don't take place
						op.MainProductCode = newProductCode;
				}
			}
		}

		/// <summary>
		/// Persists the cached operations after AboutToAddOrUpdateBoM has filled myRowsToKeep.
		/// Operations of removed lines are dropped first, unreferenced operations are cleaned up,
		/// and the cache is emptied. Without that earlier call myRowsToKeep would be empty and
		/// every operation would be dropped.
		/// </summary>
		public void SaveBoMOperationData(bool update)
		{
			// remove unneeded operations

			string[] opKeys = new string[BoMOperations.Keys.Count];
			// Iterates a copy of the keys so entries can be removed from the cache inside the
			// loop.
			BoMOperations.Keys.CopyTo(opKeys, 0);
			foreach (string objEntry in opKeys)
			{
				if (!myRowsToKeep.ContainsKey(objEntry))
				{
					BoMOperations.Remove(objEntry);
					App.DebugWriteLine(L.RemovedFromOperationsFormat(objEntry));
				}
			}

			// All remaining operations are created or updated in one call with the dictionary
			// itself.
			App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationCreateOrUpdate(App.DBConnectionParams, BoMOperations, true, true, true);

			// cleanup catalogs
			ServiceManager.OpenBxPPSBSBOM().RemoveUnreferencedBoMOperationsAndRelatedResourceRequirementsAndSuppliers();

			ClearBoMOperations();
		}

		/// <summary>
		/// Makes sure every operation row has its operation in the cache. It reads rows from
		/// myCellData when available, otherwise from live cells, and calls LoadBoMOperation for
		/// each missing code.
		/// </summary>
		protected void LoadAllBoMOperationsIfNotExist()
		{
			if (myCellData != null)
			{
				for (int row = 0; row < myCellData.Count; row++)
				{
					if (GetRowTypeXMLCached(row) == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
					{
						string objEntry = GetBxIDXMLCached(row);

						// The cached index is 0-based, so LoadBoMOperation gets row + 1 as the
						// matrix row.
						if (!BoMOperations.ContainsKey(objEntry)) LoadBoMOperation(objEntry, row + 1);
					}
				}
			}
			else
			{
				for (int row = 1; row < RowCount; row++)
				{
					if (IsOperationRow(row))
					{
						string objEntry = GetBxID(row);

						if (!BoMOperations.ContainsKey(objEntry))
							LoadBoMOperation(objEntry, row);
					}
				}
			}
		}

		/// <summary>
		/// Caches the operation stored under objEntry. If the database has none and the row is an
		/// operation row, one is rebuilt from the stored BOM line and saved. For a non-operation
		/// row it only shows a message.
		/// </summary>
		protected void LoadBoMOperation(string objEntry, int row)
		{
			// try to find operation in db (operation could be created before)
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationGetByCode(App.DBConnectionParams, objEntry, true, true);

			// no operation? get or create by: DB -> new operation
			if (bo == null)
			{
				// operation row? -> get or create new operation from BoM line: DB -> new operation
				if (IsOperationRow(row))
				{
					BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow bomLine = App.BLLModulesManager.GetBLLModule().ProductTreesLineGetByObjEntry(App.DBConnectionParams, objEntry);
					BoMOperations.Add(objEntry, GenerateOperationIfNotExistsNew(App, bomLine));
				}
				else
					// there is no such operation
					App.ShowBlueText(L.NoOperationDetailsAvailableForMaterialRow);
			}
			else
			{
				// add to list of operations to create
				BoMOperations.Add(objEntry, bo);
			}
		}

		/// <summary>
		/// Rebuilds an operation from a saved BOM line: item, parent product, quantity and BxID
		/// come from the line, suppliers are loaded by BxID, and the result is written to the
		/// database at once. A null line yields an empty operation object.
		/// </summary>
		private BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow GenerateOperationIfNotExistsNew(ValmeTor app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow bomLine)
		{
			if (bomLine == null) return new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow();

			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow p = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow();

			BxPPSDataSet.ItemsRow item = app.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(app.DBConnectionParams, bomLine.ItemCodeSBO);
			string mainBoMProductNumber = bomLine.ParentItemSBO;
			app.ServiceManager.OpenBxPPSBSBOM().InitializeBOMLineFromOperationItem(item, ref p, mainBoMProductNumber, bomLine.QuantitySBO, bomLine.BxID);
			p.Operation.Suppliers = app.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationSuppliersQueryByObjEntry(app.DBConnectionParams, p.BxID);

			app.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationCreateOrUpdate(app.DBConnectionParams, p.Operation, true, true, true);

			return p.Operation;
		}

		/// <summary>
		/// Prepares the matrix for adding or updating the bill of materials. Checks that fail
		/// throw, and the caller receives the exception after cleanup. Along the way it fixes row
		/// types and IDs, creates missing operations, fills rejected warehouses, records kept IDs
		/// in myRowsToKeep, and updates operation quantities. Item events are off and the form is
		/// frozen throughout.
		/// </summary>
		public void AboutToAddOrUpdateBoM(bool update)
		{
			try
			{
				// Progress total is six steps per row: one in the row loop and one per row after
				// each of the five final stages.
				App.StartProgressBar(update ? L.BillOfMaterialUpdate : L.BillOfMaterialAdd, 6 * RowCount);

				this.ContainerForm.Freeze();
				this.App.EnableItemEvents = false;

				System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

				//
				// update myCellData
				//
				if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
				{
					if (App.SBOVersionIs2007OrLater)
					{
						this.BoMXMLWrapper(this.Matrix);
					}
				}

				// Throws before anything is changed if a backflushed material row carries a
				// milestone type.
				ValidateAllRows(update);

				// Reset on every run, so IDs from an earlier failed attempt do not count as kept.
				myRowsToKeep = new BxDictionary<string, bool>();
				string boMCode = ContainerForm.GetProductCode();
				decimal mainQuantity = ContainerForm.GetMainQuantity();

				LoadAllBoMOperationsIfNotExist();

				// access database via pre-cached lists
				List<string> itemCodes = new List<string>();

				int matrixRows = RowCount;
				// Item codes are collected into a 0-based list once, so the item lookup below is a
				// single database query; itemCodes[row - 1] belongs to matrix row row.
				if (myCellData != null)
				{
					// sbo 88
					for (int row = 0; row < matrixRows; row++)
					{
						string itemCode = GetItemCodeXMLCached(row);
						itemCodes.Add(itemCode);
					}
				}
				else
				{
					// sb1 2007
					for (int row = 1; row <= matrixRows; row++)
					{
						string itemCode = GetItemCode(row);
						itemCodes.Add(itemCode);
					}
				}

				// Reset at each operation row, so after the loop they describe only the material
				// rows below the last operation.
				int operationCount = 0, itemCountAfterOperation = 0;
				bool itemAfterOperationHasNonEmptyMilestone = false;

				BxPPSDataSet.ItemsDataTable items = App.BLLModulesManager.GetMasterDataBLLModule().ItemsQueryByItemCodes(App.DBConnectionParams, itemCodes);

				// create dictionary for items due to faster searching of items
				BxDictionary<string, BxPPSDataSet.ItemsRow> itemDict = new BxDictionary<string, BxPPSDataSet.ItemsRow>(BxCoreUtility.DictionaryEqualityComparer);
				// Duplicate codes in the result keep their first row; lookups use the comparer
				// from BxCoreUtility.
				foreach (BxPPSDataSet.ItemsRow item in items)
				{
					if (!itemDict.ContainsKey(item.ItemCodeSBO))
						itemDict.Add(item.ItemCodeSBO, item);
				}

				for (int row = 1; row <= RowCount; row++)
				{
					string itemCode = itemCodes[row - 1];

					if (BxCoreUtility.IsEmpty(itemCode))
					{
						App.IncrementProgressBar();
						continue;
					}

					// Rows whose item type is not Item are skipped without a progress step.
					if (GetItemType(row) != BxPPSDataSet.VVBOMItemTypeEnum.Item) continue;

					#region check

					BxPPSDataSet.ItemsRow item = itemDict[itemCode];

					BxPPSDataSet.VVBOMRowTypeEnum rowType = BxPPSDataSet.VVBOMRowTypeEnum.Empty;

					if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
					{
						rowType = myCellData != null ? GetRowTypeXMLCached(row - 1) : GetRowType(row);
					}
					else
					{
						rowType = GetRowType(row);
					}

					// Auto-Determine Row Type
					if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
					{
						// An operation item on an untyped row is made an Operation row, and the
						// cache is filled again so the operation for this row can be found.
						if (rowType == global::BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Empty)
						{
							SetRowType(row, BxPPSDataSet.VVBOMRowTypeEnum.Operation, item, false);
							LoadAllBoMOperationsIfNotExist();
						}
						operationCount++;
						itemCountAfterOperation = 0;
						itemAfterOperationHasNonEmptyMilestone = false;
					}
					else
					{
						// A non-operation item on an Operation row is a hard validation error.
						if (rowType == global::BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation)
						{
							throw new global::BxLib.BxValidationException(App, null, null,
								BxPPSLocalization.L.ItemCodeShouldBelongToAnOperationForRowTypeOperationFormat(itemCode));
						}

						// Only inventory materials are counted as items after an operation, and
						// any milestone type on them is noted.
						if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Material
								&& item.InventoryItemSBO)
						{
							itemCountAfterOperation++;
							BxPPSDataSet.VVMilestoneTypeEnum milestoneType = BxPPSDataSet.VVMilestoneTypeEnum.Empty;
							if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
							{
								milestoneType = myCellData != null ? GetMilestoneTypeXMLCached(row - 1) : GetMilestoneType(row);
							}
							else
							{
								milestoneType = GetMilestoneType(row);
							}

							if (milestoneType != BxPPSDataSet.VVMilestoneTypeEnum.Empty)
							{
								itemAfterOperationHasNonEmptyMilestone = true;
							}
						}
					}
				   #endregion

					// look in DB is necessary since other rows could have same objEntry for different operation items
					string bxID = null;
					if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
					{
						// The cached lookup here uses row - 1, as the neighbouring cached calls
						// do.
						bxID = myCellData != null ? GetBxIDXMLCached(row - 1) : GetBxID(row);
					}
					else
					{
						bxID = GetBxID(row);
					}

					// A filled BxID is kept; if the row is an operation row not yet cached, the
					// database is asked for it.
					if (!BxFormUI.IsEmpty(bxID))
					{
						//
						// try to fetch already cached operation for objEntry needed?
						//
						if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation
								&& !BoMOperations.ContainsKey(bxID))
						{
							BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow chk =
								App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationGetByCode(App.DBConnectionParams, bxID, true, true);

							if (chk != null)
								BoMOperations.Add(bxID, chk);
						}

						//
						// do operation validation if operation should exist
						//

						if (BoMOperations.ContainsKey(bxID))
						{
							BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow op = BoMOperations[bxID];

							// Any cached operation for this ID requires a production tree and
							// passes the operation, resource requirement and supplier validations.
							if (!IsProductionTreeType())
							{
								throw new global::BxLib.BxValidationException(App, null, null,
									BxPPSLocalization.L.OperationLinesSupportedOnlyInProductionBoMs);
							}

							// The validations run for the existing operation before the ID is
							// recorded as kept.
							global::ValmeTor.BusinessServiceFramework.BxPPSValidations.ProductTreeOperation_Validate(App, op, false);
							global::ValmeTor.BusinessServiceFramework.BxPPSValidations.ProductTreeOperation_ValidateResourceRequirements(App, op, false);
							global::ValmeTor.BusinessServiceFramework.BxPPSValidations.ProductTreeOperation_ValidateSuppliers(App, op, false);
						}

						//
						// remember cached operataion to not remove (look up at the end)
						//
						myRowsToKeep.Add(bxID, true);
					}
					else
					{
						//
						// generate new id for new bom line
						//
						this.SetBxID(row, App.BLLModulesManager.GetSequenceService().GetNextNumber());

						// A row without BxID gets a new sequence number and a row type from its
						// item's role: Operation for operation items, Material otherwise.
						if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
						{
							SetRowType(row, BxPPSDataSet.VVBOMRowTypeEnum.Operation, item, false);
						}
						else
						{
							// this is neccessary since we doesn't yet know whether a row
							// contains a new item (was choosen) or was just changed by the user
							SetRowType(row, BxPPSDataSet.VVBOMRowTypeEnum.Material, item, false);
						}
					}

					//
					// create missing operation
					//
					if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation && !BoMOperations.ContainsKey(bxID))
					{
						// An Operation row with no operation found anywhere gets a new one, built
						// for the BOM's product code and main quantity, validated, cached and
						// kept; SaveBoMOperationData writes it later.
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow p = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow();

						this.ServiceManager.OpenBxPPSBSBOM().InitializeBOMLineFromOperationItem(item, ref p, boMCode, mainQuantity);

						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo = p.Operation;
						global::ValmeTor.BusinessServiceFramework.BxPPSValidations.ProductTreeOperation_Validate(App, bo, false);

						// give operation Bx-ID
						bxID = bo.Code;
						SetBxID(row, bxID);
						// do not insert it into database here, it is saved later
						BoMOperations.Add(bxID, bo);

						// remember this line as not to delete
						myRowsToKeep.Add(bxID, true);

						// The outsourced flag decides how SetRowType sets up the row; the same
						// rule drives the icon in RefreshOperationLinePicture.
						bool isNotAnyMore = p.Operation.IsOutsourced && p.Operation.InHouseQuantity == 0;
						SetRowType(row, BxPPSDataSet.VVBOMRowTypeEnum.Operation, item, isNotAnyMore);
					}

					#region 2: warehouse, objentry, rowtype
					//
					// step #2
					//

					//
					// set whs on material lines automatically and manual row type overrie
					//
					string rejectedWarehouse = null;
					// Both warehouses come from the snapshot at row - 1 when it exists, otherwise
					// from live cells.
					string warehouse = null;
					if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
					{
						rejectedWarehouse = myCellData != null ? GetRejectedWarehouseXMLCached(row - 1) : GetRejectedWarehouse(row);
						warehouse = myCellData != null ? GetWarehouseXMLCached(row - 1) : GetWarehouse(row);
					}
					else
					{
						rejectedWarehouse = GetRejectedWarehouse(row);
						warehouse = GetWarehouse(row);
					}

					// default rejected warehouse if not set -> no persistent config settings
					if (BxCoreUtility.IsEmpty(rejectedWarehouse))
					{
						// An empty rejected warehouse is filled from the row's warehouse; unlike
						// the import, no configured default is used here.
						SetRejectedWarehouse(row, warehouse);
					}

					// Reflects the row's current item type and row type, so the role check below
					// can correct a mismatch.
					bool isOperationRow = false;
					if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
					{
						// The item type and the row type are both read from the cache at row - 1.
						isOperationRow = myCellData != null ? (GetItemTypeXMLCached(row - 1) == BxPPSDataSet.VVBOMItemTypeEnum.Item && GetRowTypeXMLCached(row - 1) == BxPPSDataSet.VVBOMRowTypeEnum.Operation) : (GetItemType(row) == BxPPSDataSet.VVBOMItemTypeEnum.Item && GetRowType(row) == BxPPSDataSet.VVBOMRowTypeEnum.Operation);
					}
					else
					{
						isOperationRow = GetItemType(row) == BxPPSDataSet.VVBOMItemTypeEnum.Item && GetRowType(row) == BxPPSDataSet.VVBOMRowTypeEnum.Operation;
					}

					if (item == null)
						throw new global::BxLib.BxValidationException(App, null, null,
							BxPPSLocalization.L.NoItemFoundForCodeFormat(itemCode));
					// Final reconciliation: operation items are forced onto Operation rows and
					// other items off them.
					if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
					{
						bool bomOperationNotAnyMore = false;
						if (BoMOperations.ContainsKey(bxID))
							bomOperationNotAnyMore = BoMOperations[bxID].IsOutsourced && BoMOperations[bxID].InHouseQuantity == 0;

						if (!isOperationRow) SetRowType(row, BxPPSDataSet.VVBOMRowTypeEnum.Operation, item, bomOperationNotAnyMore); // triggers UpdateOperation... (in)directly
					}
					else
					{
						if (isOperationRow) SetRowType(row, BxPPSDataSet.VVBOMRowTypeEnum.Material, item, false); // triggers UpdateOperation... (in)directly
					}


					#endregion

					App.IncrementProgressBar();
				}

				// Uses the counters gathered in the loop; it only reports through status text and
				// does not throw.
				ValidateMilestonesForItemsAndOperations(operationCount, itemCountAfterOperation, itemAfterOperationHasNonEmptyMilestone);
				for (int i = 0; i < RowCount; i++)
				{
					App.IncrementProgressBar();
				}

				//
				// boMTreeType logic
				//
				List<BxPPSDataSet.BoMOrProdOrderMatrixLineCache> matrixCached = GetCachedMatrixData();
				// GetCachedMatrixData serialized the matrix again, so these checks see the IDs and
				// row types written in the loop above.
				ValidateBoMRowTypes(matrixCached, items);
				for (int i = 0; i < RowCount; i++)
				{
					App.IncrementProgressBar();
				}

				// Row order rules are checked on the same snapshot, which lists rows from last to
				// first.
				ValidateRowPositions(matrixCached);
				for (int i = 0; i < RowCount; i++)
				{
					App.IncrementProgressBar();
				}

				// Milestone checks can also change issue methods, so they run after the order
				// check.
				ValidateBoMMilestoneGroupAndType(matrixCached);
				for (int i = 0; i < RowCount; i++)
				{
					App.IncrementProgressBar();
				}

				//
				// operation quantity needs to be set on client side, because quantity might have been changed w/o BoM saving
				// (necessary to validate imported sales orders or for backflushing before first Bom save done)
				//
				UpdateOperationQuantities(matrixCached);
				// Each stage adds one progress step per row, matching the six-per-row total set at
				// the start.
				for (int i = 0; i < RowCount; i++)
				{
					App.IncrementProgressBar();
				}

				watch.Stop();
				TimeSpan ts = watch.Elapsed;
			}
			finally
			{
				// Runs on success and on validation failure alike, so the form never stays frozen
				// with item events off.
				this.ContainerForm.UnFreeze();
				this.App.EnableItemEvents = true;
				this.App.StopProgressBar();
			}
		}

		/// <summary>
		/// Sets every cached operation referenced by a filled row to the BOM's current main
		/// quantity.
		/// </summary>
		protected virtual void UpdateOperationQuantities(List<BxPPSDataSet.BoMOrProdOrderMatrixLineCache> matrixCached)
		{
			decimal bomMainQuantity = ContainerForm.GetMainQuantity();

			foreach(BxPPSDataSet.BoMOrProdOrderMatrixLineCache row in matrixCached)
			{
				if (BoMOperations.ContainsKey(row.ObjEntry))
				{
					BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo = BoMOperations[row.ObjEntry];
					
					// otherwise we have to increment version number even if no update was done...
					if (bo.OperationQuantity != bomMainQuantity)
						bo.OperationQuantity = bomMainQuantity;
				}
			}
		}

		/// <summary>
		/// Material rows after the last operation should have no milestone. With no operation in
		/// the bill this is only a hint; otherwise an error message names how many rows follow the
		/// last operation.
		/// </summary>
		protected void ValidateMilestonesForItemsAndOperations(int operationCount, int itemCountAfterOperation, bool itemAfterOperationHasNonEmptyMilestone)
		{
			// last item rows (rows after last operation row) must not have any milestone defined
			if (itemAfterOperationHasNonEmptyMilestone)
			{
				if (operationCount == 0)
				{
					App.ShowBlueText(L.PleaseEitherDeleteMilestoneOrInsertOperationToTheEndOfBoM);
				}
				else
				{
					App.ShowErrorText(BxPPSLocalization.L.MilestoneTypeMustBeEmptyRowCountOrInsertOperationToTheEndOfBoMFormat( itemCountAfterOperation ));
				}
			}
		}

		/// <summary>
		/// Rejects a backflushed material row with any milestone type. The exception names the
		/// 1-based matrix row: cached index plus one, or the live row.
		/// </summary>
		protected virtual void ValidateAllRows(bool update)
		{
			if (myCellData != null)
			{
				for (int row = 0; row < myCellData.Count; row++)
				{
					if (GetRowTypeXMLCached(row) == BxPPSDataSet.VVBOMRowTypeEnum.Material
							&& GetIssueMethodXMLCached(row) == BxPPSDataSet.VVIssueMethodEnum.Backflush
							&& GetMilestoneTypeXMLCached(row) != BxPPSDataSet.VVMilestoneTypeEnum.Empty)
					{
						throw new global::BxLib.BxValidationException(App, null, null, BxPPSLocalization.L.RowMiletoneTypeMustbeNoneItsIssueTypeIsBackflushFormat(row + 1));
					}
				}
			}
			else
			{
				for (int row = 1; row <= RowCount; row++)
				{
					if (GetRowType(row) == BxPPSDataSet.VVBOMRowTypeEnum.Material
							&& GetIssueMethod(row) == BxPPSDataSet.VVIssueMethodEnum.Backflush
							&& GetMilestoneType(row) != BxPPSDataSet.VVMilestoneTypeEnum.Empty)
					{
						throw new global::BxLib.BxValidationException(App, null, null, BxPPSLocalization.L.RowMiletoneTypeMustbeNoneItsIssueTypeIsBackflushFormat(row));
					}
				}
			}
		}

		/// <summary>
		/// After the base checks, unfinished products must have a unit price of 0 and supplier
		/// material must not be backflushed; each violation throws with the row number.
		/// </summary>
		protected override void ValidateBoMRowTypes(List<BxPPSDataSet.BoMOrProdOrderMatrixLineCache> matrixCached, BxPPSDataSet.ItemsDataTable items)
		{
			// base needs to be called for basic validation to work
			base.ValidateBoMRowTypes(matrixCached, items);

			foreach (BxPPSDataSet.BoMOrProdOrderMatrixLineCache bo in matrixCached)
			{
				if (bo.RowType == BxPPSDataSet.VVBOMRowTypeEnum.UnfinishedProd)
				{
					// GetUnitPrice returns 0 for unreadable price text, so such rows pass this
					// check.
					if (GetUnitPrice(bo.Row) != 0)
						throw new global::BxLib.BxValidationException(App, null, null,
							BxPPSLocalization.L.UnitPriceShouldBeZeroForUnfinishedProductFormat(bo.Row, bo.ItemCode));
				}

				if (bo.RowType == BxPPSDataSet.VVBOMRowTypeEnum.SupplierMaterial
						&& bo.IssueMethod == BxPPSDataSet.VVIssueMethodEnum.Backflush)
				{
					throw new global::BxLib.BxValidationException(App, null, null,
						BxPPSLocalization.L.RowIssueTypeMustBeManualForSupplierFormat(bo.Row));
				}
			}
		}

		/// <summary>
		/// Checks neighbouring row types in list order. With the list from GetCachedMatrixData,
		/// which runs from the last row up, each entry is compared with the row below it. A row
		/// directly above an unfinished product or a by-product must be Material or
		/// SupplierMaterial. Lists with no entries pass.
		/// </summary>
		protected virtual void ValidateRowPositions(List<BxPPSDataSet.BoMOrProdOrderMatrixLineCache> matrixCached)
		{
			if (matrixCached.Count < 1) return;

			bool firstRow = true;
			BxPPSDataSet.VVBOMRowTypeEnum lastRowType = BxPPSDataSet.VVBOMRowTypeEnum.Empty;

			foreach (BxPPSDataSet.BoMOrProdOrderMatrixLineCache bo in matrixCached)
			{
				if (firstRow)
				{
					lastRowType = bo.RowType;

					firstRow = false;
				}
				else
				{
					switch (lastRowType)
					{
						case BxPPSDataSet.VVBOMRowTypeEnum.UnfinishedProd:
							// && binds before ||, so this throws when the row is neither Material
							// nor SupplierMaterial; the PhantomMaterial test falls inside that
							// case already.
							if (bo.RowType != BxPPSDataSet.VVBOMRowTypeEnum.Material && bo.RowType != BxPPSDataSet.VVBOMRowTypeEnum.SupplierMaterial
											|| bo.RowType == BxPPSDataSet.VVBOMRowTypeEnum.PhantomMaterial)
							{
								throw new global::BxLib.BxValidationException(App, null, null,
									BxPPSLocalization.L.AnUnfinishedProductCannotBePrecededByAMaterial);
							}

							break;

						case BxPPSDataSet.VVBOMRowTypeEnum.ByProduct:
							if (bo.RowType != BxPPSDataSet.VVBOMRowTypeEnum.Material &&
									bo.RowType != BxPPSDataSet.VVBOMRowTypeEnum.SupplierMaterial
											|| bo.RowType == BxPPSDataSet.VVBOMRowTypeEnum.PhantomMaterial)
							{
								throw new global::BxLib.BxValidationException(App, null, null,
									BxPPSLocalization.L.AByProductCannotBePrecededByAMaterial);
							}
							break;
					}

					lastRowType = bo.RowType;
				}
			}
		}

		/// <summary>
		/// The XMLCached getters index myCellData from 0 and look cells up by column UID; callers
		/// must ensure the snapshot is not null.
		/// </summary>
		private string GetItemCodeXMLCached(int row)
		{
			return myCellData[row][COLID_ItemCode];
		}

		/// <summary>
		/// Cell text is parsed with SBO's number formatting before conversion to decimal.
		/// </summary>
		private decimal GetBaseQuantityXMLCached(int row)
		{
			BxSBOValueFormaterService vf = ServiceManager.OpenBxSBOValueFormater();
			decimal baseQty = BxCoreUtility.DoubleToDecimal(vf.DoubleParse(myCellData[row][COLID_BaseQuantity]));
			return baseQty;
		}

		/// <summary>
		/// An empty row type cell maps to Empty; otherwise the stored integer code is converted to
		/// the enum.
		/// </summary>
		private BxPPSDataSet.VVBOMRowTypeEnum GetRowTypeXMLCached(int row)
		{
			BxPPSDataSet.VVBOMRowTypeEnum rowType = !BxCoreUtility.IsEmpty(myCellData[row][COLID_RowType]) ? BxPPSDataSet.VVBOMRowType.ToEnum(BxCoreUtility.IntParse(myCellData[row][COLID_RowType])) : BxPPSDataSet.VVBOMRowTypeEnum.Empty;
			return rowType;
		}

		private BxPPSDataSet.VVBOMItemTypeEnum GetItemTypeXMLCached(int row)
		{
			// An empty item type cell counts as Item, so such rows are treated as regular item
			// lines.
			BxPPSDataSet.VVBOMItemTypeEnum itemType = !BxCoreUtility.IsEmpty(myCellData[row][COLID_ItemType]) ? BxPPSDataSet.VVBOMItemType.ToEnum(BxCoreUtility.IntParse(myCellData[row][COLID_ItemType])) : BxPPSDataSet.VVBOMItemTypeEnum.Item;
			return itemType;
		}

		private BxPPSDataSet.VVMilestoneTypeEnum GetMilestoneTypeXMLCached(int row)
		{
			// Only a missing (null) cell maps to Empty; any present text goes through IntParse.
			BxPPSDataSet.VVMilestoneTypeEnum milestoneType = myCellData[row][COLID_MilestoneType] != null ? BxPPSDataSet.VVMilestoneType.ToEnum(BxCoreUtility.IntParse(myCellData[row][COLID_MilestoneType])) : BxPPSDataSet.VVMilestoneTypeEnum.Empty;
			return milestoneType;
		}

		private string GetBxIDXMLCached(int row)
		{
			return myCellData[row][COLID_BxID];
		}

		private string GetUoMXMLCached(int row)
		{
			return myCellData[row][COLID_UoM];
		}

		private string GetRejectedWarehouseXMLCached(int row)
		{
			return myCellData[row][COLID_RejectedWarehouse];
		}

		private string GetWarehouseXMLCached(int row)
		{
			return myCellData[row][COLID_Warehouse];
		}

		private BxPPSDataSet.VVIssueMethodEnum GetIssueMethodXMLCached(int row)
		{
			// An empty issue method cell counts as Manual; otherwise the stored text is converted
			// directly.
			BxPPSDataSet.VVIssueMethodEnum issueMethod = BxCoreUtility.IsEmpty(myCellData[row][COLID_IssueMethod]) ? BxPPSDataSet.VVIssueMethodEnum.Manual : BxPPSDataSet.VVIssueMethod.ToEnum(myCellData[row][COLID_IssueMethod]);
			return issueMethod;
		}

		/// <summary>
		/// caches all values of the matrix for later use
		/// </summary>
		protected List<BxPPSDataSet.BoMOrProdOrderMatrixLineCache> GetCachedMatrixData()
		{
			// Builds a list of the rows with item codes, from the last matrix row to the first,
			// each holding its 1-based row number, item, quantity, row type, milestone type, BxID
			// and issue method.
			List<BxPPSDataSet.BoMOrProdOrderMatrixLineCache> matrixContent = new List<BxPPSDataSet.BoMOrProdOrderMatrixLineCache>();

			BxSBOValueFormaterService vf = ServiceManager.OpenBxSBOValueFormater();
			int rowCount = Matrix.RowCount;

			// MatrixXMLWrapper needed at any time to update myCellData
			if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
			{
				if (App.SBOVersionIs2007OrLater)
				{
					this.BoMXMLWrapper(this.Matrix);
				}
			}

			// use myCellData if not null and consistent with the matrix
			if (myCellData != null && myCellData.Count > 0 && myCellData.Count == Matrix.RowCount)
			{
				// The snapshot is used only when it is non-empty and has exactly as many rows as
				// the matrix; cached index row is matrix row row + 1.
				for (int row = rowCount - 1; row >= 0; row--)
				{
					string itemCode = GetItemCodeXMLCached(row);

					if (BxCoreUtility.IsEmpty(itemCode)) continue;

					BxPPSDataSet.BoMOrProdOrderMatrixLineCache newBo = new BxPPSDataSet.BoMOrProdOrderMatrixLineCache(
								row + 1, itemCode, GetBaseQuantityXMLCached(row), GetRowTypeXMLCached(row), GetMilestoneTypeXMLCached(row), GetBxIDXMLCached(row) );
					newBo.IssueMethod = GetIssueMethodXMLCached(row);
					matrixContent.Add(newBo);
				}
			}
			else
			{
				// Live fallback with the same bottom-up order and the same skipping of rows
				// without item code.
				for (int row = rowCount; row >= 1; row--)
				{
					string itemCode = GetItemCode(row);

					if (BxCoreUtility.IsEmpty(itemCode)) continue;

					BxPPSDataSet.BoMOrProdOrderMatrixLineCache newBo = new BxPPSDataSet.BoMOrProdOrderMatrixLineCache(
								row, itemCode, GetBaseQuantity(row), GetRowType(row), GetMilestoneType(row), GetBxID(row));
					newBo.IssueMethod = GetIssueMethod(row);
					matrixContent.Add(newBo);
				}
			}

			return matrixContent;
		}

		/// <summary>
		/// Three passes over the cached rows. The first rejects invalid milestone settings and
		/// throws before anything is changed. The second makes milestone-carrying material-like
		/// rows Manual. The third requires outsourced operations to be milestones.
		/// </summary>
		protected virtual void ValidateBoMMilestoneGroupAndType(List<BxPPSDataSet.BoMOrProdOrderMatrixLineCache> matrixCached)
		{
			foreach (BxPPSDataSet.BoMOrProdOrderMatrixLineCache dr in matrixCached)
			{
				// Milestone is allowed only on operations; Empty requires an empty milestone
				// group; any other type is rejected on operations.
				if (dr.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.Milestone)
				{
					if (dr.RowType != BxPPSDataSet.VVBOMRowTypeEnum.Operation)
						throw new global::BxLib.BxValidationException(App, null, null,
							BxPPSLocalization.L.RowMilestoneTypeOnlyAvailableForOperationsFormat(dr.Row));
				}
				else if (dr.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.Empty)
				{
					if (!IsEmpty(dr.MilestoneGroup))
						throw new global::BxLib.BxValidationException(App, null, null,
							BxPPSLocalization.L.RowMilestoneGroupMustBeEmptyIfNoMilestoneTypeIsSelectedFormat(dr.Row));
				}
				else if (dr.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
				{
					throw new global::BxLib.BxValidationException(App, null, null,
						BxPPSLocalization.L.RowMilestoneTypeCanOnlyBeMilestoneOrNoneForOperationsFormat(dr.Row));
				}
			}

			foreach (BxPPSDataSet.BoMOrProdOrderMatrixLineCache dr in matrixCached)
			{
				// material-like rows with a milestone type are issued manually
				if (dr.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Empty
					|| dr.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Material
					|| dr.RowType == BxPPSDataSet.VVBOMRowTypeEnum.SupplierMaterial
					|| dr.RowType == BxPPSDataSet.VVBOMRowTypeEnum.PhantomMaterial
				)
				{
					// Any milestone type on an empty, material, supplier or phantom row forces
					// Manual issue in the matrix.
					if (dr.MilestoneType != BxPPSDataSet.VVMilestoneTypeEnum.Empty)
					{
						this.SetIssueMethod(dr.Row, BxPPSDataSet.VVIssueMethodEnum.Manual);
					}
				}
			}

			foreach (BxPPSDataSet.BoMOrProdOrderMatrixLineCache dr in matrixCached)
			{
				if (dr.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation)
				{
					if (BoMOperations.ContainsKey(dr.ObjEntry))
					{
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo = BoMOperations[dr.ObjEntry];
						// Any outsourced operation must have the Milestone type, whatever its
						// in-house quantity.
						if (bo.IsOutsourced
							&& !(dr.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.Milestone)
						   )
							throw new global::BxLib.BxValidationException(App, null, null, BxPPSLocalization.L.RowMilestoneTypeMustBeMilestoneOperationHasPositiveInHouseQuantityFormat(dr.Row));
					}
				}
			}
		}

		/// <summary>
		/// Only the item code decides emptiness, so a row with just a warehouse, unit or ID is
		/// still empty.
		/// </summary>
		protected override bool CheckRowEmpty(int row)
		{
			// row is empty if no item code is filled, even if Row, Id or UoM or WHS were filled
			return IsEmpty(GetItemCode(row));
		}

		/// <summary>
		/// Recomputes the quantity of every operation row whose stored job time no longer matches
		/// it. The new total is job time times bomMainQuantity divided by TimeBase, converted to
		/// the row's unit. The consistency check itself uses the form's current main quantity.
		/// </summary>
		internal void UpdateOperationLineQuantitiesBasedOnBOMQuantityIfNeeded(decimal bomMainQuantity)
		{
			
			BxUnitConversionModule ucm = App.BLLModulesManager.GetUnitConversionModule();

			if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
			{
				if (App.SBOVersionIs2007OrLater)
				{
					this.BoMXMLWrapper(this.Matrix);
				}
			}

			for (int row = 1; row <= RowCount; row++)
			{
				bool isOperationRow = false;
				if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
				{
					// Row type, BxID and unit come from the snapshot at row - 1 when it exists;
					// the quantity is always read live.
					isOperationRow = myCellData != null ? (GetRowTypeXMLCached(row - 1) == BxPPSDataSet.VVBOMRowTypeEnum.Operation) : (GetRowType(row) == BxPPSDataSet.VVBOMRowTypeEnum.Operation);
				}
				else
				{
					isOperationRow = GetRowType(row) == BxPPSDataSet.VVBOMRowTypeEnum.Operation;
				}

				if (isOperationRow) // operation row
				{
					string bxID = null;
					if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
					{
						bxID = myCellData != null ? GetBxIDXMLCached(row - 1) : GetBxID(row);
					}
					else
					{
						bxID = GetBxID(row);
					}

					decimal operQty = GetBaseQuantity(row);
					string uom = null;
					if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
					{
						uom = myCellData != null ? GetUoMXMLCached(row - 1) : GetUoM(row);
					}
					else
					{
						uom = GetUoM(row);
					}

					if (!BxCoreUtility.IsEmpty(bxID))
					{
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bo = GetOrLoadOperationBO(bxID);

						if (!CheckIfJobTimeAndBOMRowOperQtyConsistent(operQty, bo, uom))
						{
							// Example: job time 1800 base units, bomMainQuantity 4, TimeBase 1
							// gives 7200 base units, converted to the row's unit and written as
							// quantity.
							decimal jobTime = ucm.ConvertFromBaseTime(bo.JobTimeInSeconds * bomMainQuantity / bo.TimeBase, uom);

							SetBaseQuantity(row, jobTime);
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the outsourced icon for a cached operation that is outsourced with zero in-house
		/// quantity, otherwise the normal operation icon. The cell is written only when the path
		/// changes.
		/// </summary>
		internal void RefreshOperationLinePicture(int row)
		{
			if (GetRowType(row) == BxPPSDataSet.VVBOMRowTypeEnum.Operation) // operation row
			{
				string bxID = GetBxID(row);

				if (BoMOperations.ContainsKey(bxID))
				{
					bool isOutsourced = BoMOperations[bxID].IsOutsourced && BoMOperations[bxID].InHouseQuantity == 0;
					string newPath = OperationIconPath;
					if (isOutsourced) newPath = OperationOutsourcedIconPath;
					if (GetRowImage(row) != newPath)
						SetRowImage(row, newPath);
				}
			}
		}

		/// <summary>
		/// Returns the first direct child with the given tag name, or null when there is none;
		/// grandchildren are not searched.
		/// </summary>
		protected static System.Xml.XmlNode GetChildNodeByTag(System.Xml.XmlNode baseNode, string childTag)
		{
			foreach (System.Xml.XmlNode node in baseNode.ChildNodes)
				if (node.Name == childTag)
					return node;

			return null;
		}

		protected static string GetTextFromNode(System.Xml.XmlNode node)
		{
			return node.InnerText;
		}

		/// <summary>
		/// Returns the last matrix row with an item code. Example: 5 rows with the last code on row
		/// 3 gives 3. If no row has a code, the full RowCount is returned.
		/// </summary>
		public int GetRowCount()
		{
			int maxRow = this.RowCount;
			for (int row = maxRow; row >= 1; row--)
			{
				string itemCode = GetItemCode(row);

				if (!IsEmpty(itemCode))
				{
					maxRow = row;
					break;
				}
			}

			return maxRow;
		}

		/// <summary>
		/// Rebuilds myCellData from the matrix's XML serialization: one dictionary per Row element,
		/// mapping each column ID to its value text. It sets myCellData to null when the row count
		/// does not match GetRowCount, and callers then read live cells.
		/// </summary>
		public void BoMXMLWrapper(Matrix matrix)
		{
			string someXML = ((SAPbouiCOM.Matrix)matrix).SerializeAsXML(BoMatrixXmlSelect.mxs_All);
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// No resolver is set, so the parser resolves no external references while loading the
			// serialized matrix.
			doc.XmlResolver = null;
			doc.Load(new System.IO.StringReader(someXML));

			myCellData = new List<BxDictionary<string,string>>();

			int rowCount = 0;

			System.Xml.XmlNode matrixNode = GetChildNodeByTag(doc, "Matrix");
			System.Xml.XmlNode rowsNode = GetChildNodeByTag(matrixNode, "Rows");

			// A serialization without a Rows element cannot be cached and raises an exception.
			if (rowsNode == null) throw new Exception("RowsNode is null!");

			foreach (System.Xml.XmlNode rowNode in rowsNode.ChildNodes)
			{
				// Only Row elements create a dictionary, and rowCount counts those only, so
				// myCellData[rowCount] is always the row being filled.
				if (rowNode.Name == "Row")
				{
					// create new dict for adding cell values
					myCellData.Add(new BxDictionary<string, string>());

					System.Xml.XmlNode colsNode = GetChildNodeByTag(rowNode, "Columns");

					foreach (System.Xml.XmlNode colNode in colsNode.ChildNodes)
					{
						if (colNode.Name == "Column")
						{
							System.Xml.XmlNode colIDNode = GetChildNodeByTag(colNode, "ID");
							System.Xml.XmlNode colValueNode = GetChildNodeByTag(colNode, "Value");

							if (colIDNode != null && colValueNode != null)
							{
								string colIDVal = GetTextFromNode(colIDNode);
								string colValueVal = GetTextFromNode(colValueNode);

								// A column ID appearing twice within one row throws instead of
								// overwriting the first value.
								if (myCellData[rowCount].ContainsKey(colIDVal))
									throw new Exception("cellData already filled for " + rowCount + ", " + colIDVal);
								else
									myCellData[rowCount].Add(colIDVal, colValueVal);
							}
						}
					}
					rowCount++;
				}
			}

			// the empty row always created at the end is removed for the comparison with the visible row count,
			// then it is added again
			BxDictionary<string, string> prevRow = null;
			// The trailing row taken out here is inserted again at the same position after a
			// successful count check.
			if (rowCount - 1 > 0 && IsEmpty(GetItemCode(rowCount - 1)))
			{
				prevRow = myCellData[rowCount - 1];

				myCellData.RemoveAt(rowCount - 1);
			}

			// if the number of rows does not match set myCellData null(non xml) read from matrix instead
			if (myCellData.Count != GetRowCount())
				myCellData = null;
			else
				if (prevRow !=  null)
					myCellData.Insert(rowCount - 1, prevRow);
		}

	}
}
