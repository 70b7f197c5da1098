/*
 * Lets the user assign batch or serial numbers to document lines whose items need them, and hands
 * the result back to a parent form. PreInitialize unpacks the constructor arguments and loads the
 * document's existing allocations into AllocatedSerialBatchLines, keyed by line number.
 * AfterLoadCompleted fills the top grid and its totals. Selecting a row refills the available and
 * selected grids for that row's item and warehouse, and the > and < buttons move entries between
 * them while the top row's totals follow. SaveData writes the selected grid back into
 * AllocatedSerialBatchLines, and OK passes the whole dictionary to the parent. The three nested
 * grids reach the form through ContainerForm, and the other two grids read and update the form's
 * myGridRowsFromDocuments.
 */
using System;
using System.Collections.Generic;
using BxLibCore;
using BxLib;
using TxLocalization;
using BxPPSBLLModules;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// The form mode marks pending edits for the current row: OkMode means nothing unsaved, and the
	/// button handlers switch to UpdateMode after a move.
	/// </summary>
	public class Frm_SerBatNumberSelection : BxPPSFormDA
	{

#region Constants - Members

		/// <summary>
		/// Form type code passed to the base constructor.
		/// </summary>
		public const string FORM_TYPE_CODE = "BXPSBSL";

		/// <summary>
		/// Item UIDs created in InitializeComponent, looked up by ButtonRight and ButtonLeft, and
		/// compared against eventData.ItemUID in the event handlers.
		/// </summary>
		public const string UID_LabelRowsFromDocuments = "BXPLRFD";
		public const string UID_LabelAvailableSerBat = "BXPLAVSB";
		public const string UID_LabelSelectedSerBat = "BXPLSLSB";
		public const string UID_SerBatNumberSelector = "BXPSBSEL";
		public const string UID_GridRowsFromDocument = "BXPGRFD";
		public const string UID_GridAvailableSerBat = "BXPGAVSB";
		public const string UID_GridSelectedSerBat = "BXPGSLSB";
		public const string UID_ButtonRight = "BXPBRGHT";
		public const string UID_ButtonLeft = "BXPBLEFT";

		/// <summary>
		/// Receives the final allocations in OnOkButtonPressed.
		/// </summary>
		protected ISerialBatchNumberSelectorParent myParentForm;

		protected Grd_RowsFromDocument myGridRowsFromDocuments;
		protected Grd_AvailableSerBat myGridAvailable;
		protected Grd_SelectedSerBat myGridSelected;

		/// <summary>
		/// Document lines to display, keyed by line number; its keys are also the only keys
		/// InitializeData puts into AllocatedSerialBatchLines.
		/// </summary>
		protected BxDictionary<int, SerialBatchNumberTransferData> mySerialBatchNumberTransferLines;
		/// <summary>
		/// Item rows keyed by item code; read for the batch and serial management flags and the
		/// item name.
		/// </summary>
		protected BxDictionary<string, BxPPSDataSet.ItemsRow> myTransferedItems;
		/// <summary>
		/// For each line number, a list of pairs of batch or serial number and quantity. Being
		/// sorted, the position of a key in Keys is used to map a grid row to its key: with keys
		/// {3, 7, 12}, position 1 gives key 7.
		/// </summary>
		public BxSortedDictionary<int, List<KeyValuePair<string, decimal>>> AllocatedSerialBatchLines;

		/// <summary>
		/// Used as query arguments in InitializeData.
		/// </summary>
		protected int myDocEntry;
		protected int myDocType;
		/// <summary>
		/// Upper bound of the line-number loop in AfterLoadCompleted.
		/// </summary>
		protected int myDocLineCount; 

		protected BxLabel myLabelAvailableSerBat;
		protected BxLabel myLabelSelectedSerBat;
		/// <summary>
		/// Find field; its value is matched against the available grid in ItemEvent_Validate.
		/// </summary>
		protected BxLabeledItem mySerBatNumberSelector;
		/// <summary>
		/// Filled lazily by the ButtonRight and ButtonLeft getters.
		/// </summary>
		protected SAPbouiCOM.Item myButtonRight;
		protected SAPbouiCOM.Item myButtonLeft;
		/// <summary>
		/// True when the current row's item is batch managed; it picks the batch or serial path in
		/// the handlers and the captions in SetBatchOrSerial.
		/// </summary>
		protected bool myIsBatchRowSelected;
		/// <summary>
		/// Value of the top grid's line-number column for the selected row, passed to
		/// IsAlreadySelected.
		/// </summary>
		protected int mySelectedLineNumber;

#endregion Constants - Members

#region Properties

		public BxDictionary<int, SerialBatchNumberTransferData> SerialBatchNumberTransferLinesToDisplay
		{
			get { return mySerialBatchNumberTransferLines; }
			set { mySerialBatchNumberTransferLines = value; }
		}
		public BxDictionary<string, BxPPSDataSet.ItemsRow> TransferedItems
		{
			get { return myTransferedItems; }
		}

#endregion Properties

#region Construction - Destruction - Initialization

		/// <summary>
		/// The arguments are packed into an object array that reaches PreInitialize as
		/// instanceParam, so the array order must match the indices read there.
		/// </summary>
		public Frm_SerBatNumberSelection(
			BxApplication app,
			BxDictionary<string, BxPPSDataSet.ItemsRow> transferedItems, 
			BxDictionary<int, SerialBatchNumberTransferData> serialBatchNumberTransferLines, 
			ISerialBatchNumberSelectorParent parentForm, 
			int docEntry, 
			int docType,
			int docLineCount)
			: base(app, FORM_TYPE_CODE, BxPPSLocalization.L.BatchSerialNumberSelection, 800, 500, 9, (string)null, new object[] { transferedItems, 
			serialBatchNumberTransferLines, parentForm, docEntry, docType, docLineCount })
		{
		}

#endregion Construction - Destruction - Initialization

#region Initialize - Component Initialization and Freeze

		/// <summary>
		/// Hook for locking a row; returning false here leaves button states to the quantity checks
		/// in UpdateButtonStates.
		/// </summary>
		protected virtual bool IsAlreadySelected(int lineNumber)
		{
			return false;
		}

		/// <summary>
		/// Unpacks the constructor's object array by position, then calls InitializeData so
		/// AllocatedSerialBatchLines exists before AfterLoadCompleted and any row selection read
		/// it.
		/// </summary>
		protected override void PreInitialize(object instanceParam)
		{
			#region Init

		  	base.PreInitialize(instanceParam);
			object[] myParams = (object[])instanceParam;
			myTransferedItems = (BxDictionary<string, BxPPSDataSet.ItemsRow>)myParams[0];
			mySerialBatchNumberTransferLines = (BxDictionary<int, SerialBatchNumberTransferData>)myParams[1];
			myParentForm = (ISerialBatchNumberSelectorParent)myParams[2];
			myDocEntry = (int)myParams[3];
			myDocType = (int)myParams[4];
			myDocLineCount = (int)myParams[5];

		  	InitializeData();

		  	#endregion Init
		}

		#region Item initialization

		/// <summary>
		/// Builds the layout from top to bottom: the document-rows label and grid, the labels for
		/// available and selected entries, the find field, the available grid, a button group
		/// holding &gt; and &lt;, the selected grid, and finally OK and Cancel.
		/// </summary>
		public override void InitializeComponent()
		{
			#region Init

			base.InitializeComponent();
		  
			#endregion Init

			#region Rows from document

			BxItemBox myItemBox = new BxItemBox(App, this, new BxLayoutConditions(9, true, 5, false));

			myItemBox.AddLabel(BxPPSLocalization.L.RowsFromDocuments, UID_LabelRowsFromDocuments);

			myGridRowsFromDocuments = new Grd_RowsFromDocument(App, this, new BxLayoutConditions(9, true, 5, false), UID_GridRowsFromDocument, 12);

			#endregion Rows from document

			#region Selector

			myItemBox = new BxItemBox(App, this, new BxLayoutConditions(6, true, 5, false));

			myLabelAvailableSerBat = myItemBox.AddLabel(BxPPSLocalization.L.AvailableBatches, UID_LabelAvailableSerBat);

			myItemBox = new BxItemBox(App, this, new BxLayoutConditions(3, false, 5, true));

			myLabelSelectedSerBat = myItemBox.AddLabel(BxPPSLocalization.L.SelectedBatches, UID_LabelSelectedSerBat);

			myItemBox = new BxItemBox(App, this, new BxLayoutConditions(3, true, 5, false));

			mySerBatNumberSelector = myItemBox.AddLabeledEditText(BxPPSLocalization.L.Find, UID_SerBatNumberSelector, 0, BxLinkedObject.None, UID_SerBatNumberSelector, null, BxDataType.AlphaNumeric, 32);

			myGridAvailable = new Grd_AvailableSerBat(App, this, new BxLayoutConditions(5, true, 5, false), UID_GridAvailableSerBat, 9);
			
			myItemBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));

			BxPushButtonGroup myPushButtonGroup = new BxPushButtonGroup(App, myItemBox, 1, System.Windows.Forms.HorizontalAlignment.Left);

			myPushButtonGroup.Add(UID_ButtonRight, ">");
			myPushButtonGroup.Add(UID_ButtonLeft, "<");

			myGridSelected = new Grd_SelectedSerBat(App, this, new BxLayoutConditions(3, false, 5, true), UID_GridSelectedSerBat, 9);

			#endregion Selector

			#region Buttons

			AddOKButton();
			AddCancelButton();

			#endregion Buttons
		}

		/// <summary>
		/// Stops the two move buttons and the find field from changing the form mode by themselves;
		/// ItemEvent_ItemPressed sets UpdateMode explicitly after a move.
		/// </summary>
		protected override void OnLoadCompleted()
		{
			#region Init

			base.OnLoadCompleted();
			#endregion Init

			#region Need only UIApplication

			ButtonLeft.AffectsFormMode = false;
			ButtonRight.AffectsFormMode = false;
			mySerBatNumberSelector.DataEntryItem.AffectsFormMode = false;

			#endregion Need only UIApplication

		}

		#endregion Item initialization

#endregion Initialize - Component Initialization and Freeze

		#region Data loading

		protected override void AfterLoadCompleted()
		{
		  	#region Init

			base.AfterLoadCompleted();
			EnableFormPreferencesForMatrixID(UID_GridRowsFromDocument);
			LoadData(0);
			
			for (int i = 0; i < myDocLineCount; i++)
			{
				if (AllocatedSerialBatchLines.ContainsKey(i))
				{
					List<KeyValuePair<string, decimal>> currentBatches = AllocatedSerialBatchLines[i];
					decimal selectedBatchQty = 0.0M;
				  	foreach (var selectedSerBatch in currentBatches) selectedBatchQty += selectedSerBatch.Value;
					// Position of key i among all keys, used as the top-grid row index.
					int lineKeyIndex = new List<int>(AllocatedSerialBatchLines.Keys).IndexOf(i); // give the index of that entry

					myIsBatchRowSelected = TransferedItems[myGridRowsFromDocuments.GetItemCodeForRow(lineKeyIndex)].ManageBatchNumbersSBO;

					if (myIsBatchRowSelected)
					{
						myGridRowsFromDocuments.AddToSelectedQuantityBatch(selectedBatchQty, false, true, lineKeyIndex);
						// UpdateTotalBatches writes only while the top grid's batch flag, last set
						// by SetBatchOrSerial for the selected row, is true.
						myGridRowsFromDocuments.UpdateTotalBatches(currentBatches.Count, false, lineKeyIndex);
					}
					else myGridRowsFromDocuments.AddToSelectedQuantitySerial(true, false, lineKeyIndex);
				}
			}
			OnRowSelectionChanged(true);
			FormMode = BxFormMode.OkMode;
		  	#endregion Init
		}

		/// <summary>
		/// Only allocations already stored by SaveData, on Update or on answering Yes when
		/// switching rows, reach the parent before the form closes.
		/// </summary>
		protected override void OnOkButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
		  	#region Init

			base.OnOkButtonPressed(eventData, bubbleEvent);

			myParentForm.SetSelectedSerialBatches(AllocatedSerialBatchLines);

			Close();

			#endregion Init
		} 

		/// <summary>
		/// Every displayed line first gets an empty list. Batch results then replace it for known
		/// lines, and serial results replace it after that, so a serial result wins on the same
		/// line. Result lines not displayed are ignored. Example: lines {1, 2}, batch {1: [A, 5]},
		/// serial {2: [S1, 1], 9: [...]} gives {1: [A, 5], 2: [S1, 1]}.
		/// </summary>
		protected virtual void InitializeData()
		{
			#region Load data from document

			BxDictionary<int, List<KeyValuePair<string, decimal>>> trans = App.BLLModulesManager.GetMasterDataBLLModule().BatchNumberQueryAllocatedForDocument(App.DBConnectionParams, myDocEntry, -1, myDocType);
			BxDictionary<int, List<KeyValuePair<string, decimal>>> serTrans = App.BLLModulesManager.GetMasterDataBLLModule().SerialNumberQueryAllocatedForDocument(App.DBConnectionParams, myDocEntry, -1, myDocType);

			AllocatedSerialBatchLines = new BxSortedDictionary<int, List<KeyValuePair<string, decimal>>>();
			foreach (int lineNumber in mySerialBatchNumberTransferLines.Keys)
			{
				AllocatedSerialBatchLines.Add(lineNumber, new List<KeyValuePair<string, decimal>>());
			}
			foreach (int lineNumber in trans.Keys)
			{
				if (mySerialBatchNumberTransferLines.ContainsKey(lineNumber)) AllocatedSerialBatchLines[lineNumber] = trans[lineNumber];
			}
			foreach (int lineNumber in serTrans.Keys)
			{
				if (mySerialBatchNumberTransferLines.ContainsKey(lineNumber)) AllocatedSerialBatchLines[lineNumber] = serTrans[lineNumber];
			}

			#endregion Load data from document
		} 


		/// <summary>
		/// Delegates to LoadData.
		/// </summary>
		protected virtual void ReLoadData(int rowToSelect)
		{
			#region Init

			LoadData(rowToSelect);
			#endregion Init
		}

		/// <summary>
		/// Freezes the form around the refill. The row is reselected only if the grid has rows, and
		/// OnRowSelectionChanged gets false because the form is already frozen. The finally block
		/// unfreezes even if the fill throws.
		/// </summary>
		protected virtual void LoadData(int rowToSelect)
		{
			#region Init

			try
			{
				Freeze();
			  	myGridRowsFromDocuments.FillGrid(false);
				myGridRowsFromDocuments.AsGrid.Rows.SelectedRows.Clear();
				if (myGridRowsFromDocuments.AsGrid.Rows.Count > 0) myGridRowsFromDocuments.AsGrid.Rows.SelectedRows.Add(rowToSelect);
				OnRowSelectionChanged(false);
			}
			finally
			{
				UnFreeze();
			}

			#endregion Init
		}

		#endregion Data Loading

		#region Form - Specific UI Handling

		/// <summary>
		/// Looks up the item once and caches it; the item must already exist, so this works only
		/// after InitializeComponent has created it.
		/// </summary>
		protected SAPbouiCOM.Item ButtonRight
		{
			get
			{
			  	#region Init

				if (myButtonRight == null)
					myButtonRight = ContainerForm.FindItem(UID_ButtonRight);
				return myButtonRight;

				#endregion Init
			}
		}

		/// <summary>
		/// Switches the editable attribute of the &gt; button on or off through the auto-managed
		/// attributes.
		/// </summary>
		protected virtual void SetButtonRightEnabled(bool enabled)
		{
			#region Init
			
			ButtonRight.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, enabled ? SAPbouiCOM.BoModeVisualBehavior.mvb_True : SAPbouiCOM.BoModeVisualBehavior.mvb_False);
			#endregion Init
		}

		protected SAPbouiCOM.Item ButtonLeft
		{
			get
			{
			  	#region Init

				if (myButtonLeft == null) 
					myButtonLeft = ContainerForm.FindItem(UID_ButtonLeft);
				return myButtonLeft;
				#endregion Init
			}
		}

		/// <summary>
		/// Same as SetButtonRightEnabled, for the &lt; button.
		/// </summary>
		protected virtual void SetButtonLeftEnabled(bool enabled)
		{
			#region Init

			ButtonLeft.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, enabled ? SAPbouiCOM.BoModeVisualBehavior.mvb_True : SAPbouiCOM.BoModeVisualBehavior.mvb_False);
			
			#endregion Init
		}

		/// <summary>
		/// If IsAlreadySelected is true, both buttons are disabled. Otherwise &gt; is enabled only
		/// while the selected row still needs a positive quantity, and &lt; only while the selected
		/// grid has rows. Example: needed 0 disables &gt;. With no document rows, the button states
		/// are left as they were.
		/// </summary>
		protected virtual void UpdateButtonStates()
		{
			#region Init

			if (IsAlreadySelected(mySelectedLineNumber))
			{
				SetButtonRightEnabled(false);
		  		SetButtonLeftEnabled(false);
			}
			else
			{

			if (myGridRowsFromDocuments.AsGrid.Rows.Count > 0)
			{
				decimal neededQty = myGridRowsFromDocuments.GetSelectedNeededQuantity();

				SetButtonRightEnabled(neededQty > 0.0M);
				SetButtonLeftEnabled(myGridSelected.RowCount > 0);
			}

			}
			#endregion Init
		}

		/// <summary>
		/// Order matters. The available grid is queried for the row's item and warehouse, then the
		/// selected grid is cleared and refilled from the stored list. That refill rewrites the
		/// row's selected and needed totals, which UpdateButtonStates reads next. SetBatchOrSerial
		/// runs last to set captions and column visibility.
		/// </summary>
		protected virtual void OnRowSelectionChanged(bool doFreeze)
		{
		  	#region Init

			try
			{
			  	if (doFreeze) Freeze();

				mySelectedLineNumber = myGridRowsFromDocuments.GetSelectedLineNumber();
				myIsBatchRowSelected = TransferedItems[myGridRowsFromDocuments.GetSelectedItemCode()].ManageBatchNumbersSBO;
				myGridAvailable.PreFillGrid(mySelectedLineNumber, myIsBatchRowSelected, false);
				myGridSelected.EmptyFast();

				// The line-number column holds a grid row position, so it indexes the key list by
				// position to find the dictionary key.
				int lineKeyIndex = new List<int>(AllocatedSerialBatchLines.Keys)[myGridRowsFromDocuments.GetSelectedLineNumber()];
				myGridSelected.PreFillGrid(AllocatedSerialBatchLines[lineKeyIndex], false);

				UpdateButtonStates();

				SetBatchOrSerial();

			}
			finally
			{
				if (doFreeze) UnFreeze();
			}
			
			#endregion Init
		}

		/// <summary>
		/// Sets both captions by the batch flag and passes the flag to all three grids, which show
		/// or hide their quantity columns.
		/// </summary>
		protected virtual void SetBatchOrSerial()
		{
			((SAPbouiCOM.StaticText)myLabelAvailableSerBat.LabelItem.Specific).Caption = myIsBatchRowSelected ? BxPPSLocalization.L.AvailableBatches : BxPPSLocalization.L.AvailableSerialNumbers;
			((SAPbouiCOM.StaticText)myLabelSelectedSerBat.LabelItem.Specific).Caption = myIsBatchRowSelected ? BxPPSLocalization.L.SelectedBatches : BxPPSLocalization.L.SelectedSerialNumbers;

			myGridRowsFromDocuments.SetIsForBatch(myIsBatchRowSelected);
			myGridAvailable.SetIsForBatch(myIsBatchRowSelected);
			myGridSelected.SetIsForBatch(myIsBatchRowSelected);
		}

		#endregion Form - Specific UI Handling

		#region Event handlers

		/// <summary>
		/// After validation of the find field, the text is looked up case-insensitively in the
		/// available grid. A match is selected and the field is cleared; with no match the typed
		/// text stays.
		/// </summary>
		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			#region Init

			base.ItemEvent_Validate(eventData, bubbleEvent);

		    if (bubbleEvent.Value)
			{
		        if (! eventData.BeforeAction)
				{
					string serBatNumber = mySerBatNumberSelector.ValueAsString;
					int row = myGridAvailable.GetRowForSerBatNumber(serBatNumber);

					if (row >= 0)
					{
						myGridAvailable.AsGrid.Rows.SelectedRows.Clear();
						myGridAvailable.AsGrid.Rows.SelectedRows.Add(row);
						mySerBatNumberSelector.ValueAsString = "";
					}
				}
			}

			#endregion Init
		}

		/// <summary>
		/// Before action, clicks on grid rows set the selection manually. After action, the &gt;
		/// and &lt; buttons move entries. Each branch requires the available grid's last validation
		/// to have succeeded.
		/// </summary>
		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			#region Init

			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		    if (bubbleEvent.Value)
		    {
		    if (eventData.BeforeAction)
		    {
				if (eventData.ItemUID == UID_GridRowsFromDocument && eventData.Row >= 0 && myGridAvailable.IsLastValidationSuccessful)
				{
					bool continueToSwitchRow;
					// In OkMode nothing is pending, so the switch happens at once. Otherwise Yes
					// saves first and switches only if SaveData succeeds, No switches and drops
					// the edits, and Cancel sets bubbleEvent false so the click is stopped.
					if (FormMode == BxFormMode.OkMode)
					{
						continueToSwitchRow = true;
					}
					else
					{
						int clickedButton = App.MessageBox(myIsBatchRowSelected ? BxPPSLocalization.L.SaveSelectedBatchNumbers : 
							BxPPSLocalization.L.SaveSelectedSerials, 1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No, BxPPSLocalization.L.Cancel);
						if (clickedButton == 1) 
						{
							if (SaveData()) continueToSwitchRow = true;
							else continueToSwitchRow = false;
						}
						else if( clickedButton == 2)
						{
							continueToSwitchRow = true;
						}
						else
						{
							bubbleEvent.Value = false;
							continueToSwitchRow = false;
						}
					}

					// After a switch the new row's grids are reloaded and the form returns to
					// OkMode, since the reloaded state matches what is stored.
					if (continueToSwitchRow)
					{
						myGridRowsFromDocuments.AsGrid.Rows.SelectedRows.Clear();
						myGridRowsFromDocuments.AsGrid.Rows.SelectedRows.Add(eventData.Row);
						OnRowSelectionChanged(true);
						FormMode = BxFormMode.OkMode;
					}
					
				}

				else if (eventData.ItemUID == UID_GridAvailableSerBat && eventData.Row >= 0 && myGridAvailable.IsLastValidationSuccessful)
				{
					myGridAvailable.AsGrid.Rows.SelectedRows.Clear();
					myGridAvailable.AsGrid.Rows.SelectedRows.Add(eventData.Row);
				}

				else if (eventData.ItemUID == UID_GridSelectedSerBat && eventData.Row >= 0 && myGridAvailable.IsLastValidationSuccessful)
				{
					myGridSelected.AsGrid.Rows.SelectedRows.Clear();
					myGridSelected.AsGrid.Rows.SelectedRows.Add(eventData.Row);
				}
			}
			else
			{
				// Batch path: the quantity moved is the one the user typed in the available grid's
				// selected-quantity column. If it is larger than the row still needs, a Yes/No
				// prompt appears, and No cancels. Example: needed 10 and typed 12 with Yes gives
				// selected 12 and needed -2.
				if (eventData.ItemUID == UID_ButtonRight)
				{
					decimal selectedRowNeededQty = myGridRowsFromDocuments.GetSelectedNeededQuantity();
					string selectedAvailableSerBat = myGridAvailable.GetSelectedSerBatNumber();

					if (!BxCoreUtility.IsEmpty(selectedAvailableSerBat))
					{
						if (myIsBatchRowSelected)
						{
							// With no available row selected this is 0, and the amount check below
							// then skips the move.
							decimal availableBatQty = myGridAvailable.GetSelectedQuantity();

							if (availableBatQty > 0.0M)
							{
								bool addBatch = true;
								if (availableBatQty > selectedRowNeededQty)
								{

									if (myIsBatchRowSelected)
									{
										int selectedButton = App.MessageBox(
											BxPPSLocalization.L.TheTotalSelectedQuantityWillExceedThePlannedQuantityAreYouSureYouWantToContinueFormat(availableBatQty, selectedRowNeededQty), 2, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);
										if (selectedButton == 2) addBatch = false;
									}
									else
									{
										addBatch = false;
									}
								}

								if (addBatch)
								{
									try
									{
										Freeze();
										// Adds to or merges into the selected grid, lowers the
										// available quantity (which rebuilds the available grid
										// without emptied batches), then adds the amount to the
										// top row as a delta.
										myGridSelected.AddBatchQuantity(selectedAvailableSerBat, availableBatQty, false);
										myGridAvailable.TakeBatchQuantity(selectedAvailableSerBat, availableBatQty, false);
										myGridRowsFromDocuments.AddToSelectedQuantityBatch(availableBatQty, false, false, -1);
										if (myIsBatchRowSelected) myGridRowsFromDocuments.UpdateTotalBatches(myGridSelected.RowCount, false, -1);
									}
									finally
									{
										UnFreeze();
									}
								}
							}
						}
						else
						{
							// Serial path: a serial showing an allocated quantity is refused with
							// an error. Otherwise it is moved only while the row needs more than
							// 0, so with needed 1, one move brings needed to 0 and
							// UpdateButtonStates disables >.
							bool allocated = myGridAvailable.GetAllocatedQuantity() > 0.0M;

							if (allocated)
							{
								App.ShowErrorText(BxPPSLocalization.L.ThisSerialNumberIsAlreadyAllocated);
							}
							else
							{
								if (selectedRowNeededQty > 0.0M)
								{
									try
									{
										Freeze();
										myGridSelected.AddSeriaNumber(selectedAvailableSerBat, false);
										myGridAvailable.TakeSerialNumber(selectedAvailableSerBat, false);
										myGridRowsFromDocuments.AddToSelectedQuantitySerial(true, false, -1);
										if (myIsBatchRowSelected) myGridRowsFromDocuments.UpdateTotalBatches(myGridSelected.RowCount, false, -1);
									}
									finally
									{
										UnFreeze();
									}
								}
							}
						}

						UpdateButtonStates();

						// Reached whenever an entry was selected, even if the branch above added
						// nothing, such as after answering No.
						if (FormMode != BxFormMode.UpdateMode)
							FormMode = BxFormMode.UpdateMode;
					}

				}

				else if (eventData.ItemUID == UID_ButtonLeft)
				{
					// For batches, the whole batch row leaves the selected grid and its quantity
					// is added back to the available grid. TakeBatch rebuilds the selected grid,
					// which resets the top row from what remains: quantity 10 with A 4 and B 6
					// selected, removing A gives selected 6 and needed 4.
					string selectedAvailableSerBat = myGridSelected.GetSelectedSerBatNumber();

					if (!BxCoreUtility.IsEmpty(selectedAvailableSerBat))
					{
						if (myIsBatchRowSelected)
						{
							decimal selectedBatQty = myGridSelected.GetSelectedQuantity();

							try
							{
								Freeze();
								myGridSelected.TakeBatch(selectedAvailableSerBat, false);
								myGridAvailable.AddBatchAvailableQuantity(selectedAvailableSerBat, selectedBatQty, false);
								if (myIsBatchRowSelected) myGridRowsFromDocuments.UpdateTotalBatches(myGridSelected.RowCount, false, -1);
							}
							finally
							{
								UnFreeze();
							}
						}
						else
						{
							try
							{
								Freeze();
								myGridSelected.TakeSerialNumber(selectedAvailableSerBat, false);
								myGridAvailable.AddSeriaNumber(selectedAvailableSerBat, false);
								if (myIsBatchRowSelected) myGridRowsFromDocuments.UpdateTotalBatches(myGridSelected.RowCount, false, -1);
							}
							finally
							{
								UnFreeze();
							}
						}

						UpdateButtonStates();

						if (FormMode != BxFormMode.UpdateMode)
							FormMode = BxFormMode.UpdateMode;
					}
				}
			}
			}

			#endregion Init
		}

		#endregion Event handlers

		#region Save data/Validate Data

		/// <summary>
		/// Hook for blocking a save; true here lets every save through.
		/// </summary>
		protected virtual bool ValidateData()
		{
			return true;
		}

		/// <summary>
		/// Replaces, rather than merges, the stored list for the selected row's key with the
		/// selected grid's contents, where each serial counts as 1.
		/// </summary>
		protected virtual bool SaveData()
		{
			if (!ValidateData()) return false;

			int lineKeyIndex = new List<int>(AllocatedSerialBatchLines.Keys)[myGridRowsFromDocuments.GetSelectedLineNumber()];
			AllocatedSerialBatchLines[lineKeyIndex] = myGridSelected.GetSelectedQuantities();
			return true;
		}

		/// <summary>
		/// Before action, the Update press goes on only if SaveData returns true.
		/// </summary>
		public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			#region Init

			base.OnUpdateButtonPressed(eventData, bubbleEvent);

		    if (bubbleEvent.Value)
			{
		        if (eventData.BeforeAction)
				{
					bubbleEvent.Value = SaveData();
				}
			}

			#endregion Init
		}

		#endregion Save data/Validate Data

#region Nested UISupport Classes

	/// <summary>
	/// Top grid with one row per document line whose item is batch or serial managed. Needed is
	/// kept equal to Quantity minus Selected by AddToSelectedQuantityBatch, and TotalBatches counts
	/// selected batches.
	/// </summary>
	public class Grd_RowsFromDocument : BxPPSGridDA
	{
		#region Constants  - Members

		/// <summary>
		/// The line-number column is hidden and holds the row's position, not the document line
		/// number.
		/// </summary>
		public const string COLID_LineNumber = "LinNm";
		public const string COLID_ItemCode = "ItmCd";
		public const string COLID_ItemDescription = "ItmNm";
		public const string COLID_WarehouseCode = "WhsCd";
		public const string COLID_Quantity = "Qty";
		public const string COLID_TotalNeeded = "TotNd";
		public const string COLID_TotalSelected = "TotSl";
		public const string COLID_TotalBatches = "TotBa";
		public const string COLID_Direction = "Dir";

		/// <summary>
		/// Set by SetIsForBatch; when false, UpdateTotalBatches does nothing.
		/// </summary>
		protected bool myIsForBatch;
		protected BxGridColumn myTotalBatchesColumn;

		#endregion Constants  - Members

		#region Proterties

		public Frm_SerBatNumberSelection ContainerForm
		{
			get { return (Frm_SerBatNumberSelection)base.ContainerForm; }
		}

		#endregion Proterties

		#region Construction - Destruction - Initialization

		public Grd_RowsFromDocument(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows)
			: base(app, parent, layoutConditions, uid, rows, false)
		{
		}

		#endregion Construction - Destruction - Initialization

		/// <summary>
		/// Stores the flag and shows the batch-count column only for batch items.
		/// </summary>
		public virtual void SetIsForBatch(bool isForBatch)
		{
			myIsForBatch = isForBatch;
			myTotalBatchesColumn.Visible = isForBatch;
			AutoResizeColumnsAndSetRowHeadersWidth();
		}

		#region Initialization

		/// <summary>
		/// All columns are read-only; the item and warehouse columns link to their master records.
		/// </summary>
		public override void InitializeComponent()
		{
			#region Init

			base.InitializeComponent();

			BxGridColumn myColumn = AddColumn(BxPPSLocalization.L.LineNo, COLID_LineNumber, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Integer
				, 11, SAPbouiCOM.BoLinkedObject.lf_None);
			myColumn.Editable = false; myColumn.Visible = false;
			myColumn = AddColumn(BxPPSLocalization.L.ItemNo, COLID_ItemCode, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 20, SAPbouiCOM.BoLinkedObject.lf_Items);
			myColumn.Editable = false;
			myColumn = AddColumn(BxPPSLocalization.L.ItemDescription, COLID_ItemDescription, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 100, SAPbouiCOM.BoLinkedObject.lf_None);
			myColumn.Editable = false;
			myColumn = AddColumn(BxPPSLocalization.L.Warehouse, COLID_WarehouseCode, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 8, SAPbouiCOM.BoLinkedObject.lf_Warehouses);
			myColumn.Editable = false;
			myColumn = AddColumn(BxPPSLocalization.L.Quantity, COLID_Quantity, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Float, 18, SAPbouiCOM.BoLinkedObject.lf_None);
			myColumn.Editable = false;
			myColumn = AddColumn(BxPPSLocalization.L.TotalNeeded, COLID_TotalNeeded, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Float, 18, SAPbouiCOM.BoLinkedObject.lf_None);
			myColumn.Editable = false;
			myColumn = AddColumn(BxPPSLocalization.L.TotalSelected, COLID_TotalSelected, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Float, 18, SAPbouiCOM.BoLinkedObject.lf_None);
			myColumn.Editable = false;
			myColumn = myTotalBatchesColumn = AddColumn(BxPPSLocalization.L.TotalBatches, COLID_TotalBatches, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Integer, 11, SAPbouiCOM.BoLinkedObject.lf_None);
			myColumn.Editable = false;
			myColumn = AddColumn(BxPPSLocalization.L.Direction, COLID_Direction, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 20, SAPbouiCOM.BoLinkedObject.lf_None);
			myColumn.Editable = false;

			SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;

			#endregion Init
		}

		#endregion Initialization

		/// <summary>
		/// Appends one row per transfer line, then writes only lines whose item is known and batch
		/// or serial managed, moving currentRow only after a write. Needed starts equal to
		/// Quantity, and Selected and the batch count start at 0. Row 0 is selected after the fill,
		/// outside the freeze block.
		/// </summary>
		public virtual void FillGrid(bool doFreeze)
		{
			#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();

				EmptyFast();

				AppendRows(ContainerForm.SerialBatchNumberTransferLinesToDisplay.Count);

				BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();

				int currentRow = 0;
				foreach (SerialBatchNumberTransferData myData in ContainerForm.SerialBatchNumberTransferLinesToDisplay.Values)
				{
					if (!ContainerForm.TransferedItems.ContainsKey(myData.ItemCode) || (!ContainerForm.TransferedItems[myData.ItemCode].ManageBatchNumbersSBO && !ContainerForm.TransferedItems[myData.ItemCode].ManageSerialNumbersSBO)) continue;
					myDataTable.SetValueInt(currentRow, COLID_LineNumber, currentRow);
					myDataTable.SetValueString(currentRow, COLID_ItemCode, myData.ItemCode);
					myDataTable.SetValueString(currentRow, COLID_ItemDescription, ContainerForm.TransferedItems[myData.ItemCode].ItemNameSBO);
					myDataTable.SetValueString(currentRow, COLID_WarehouseCode, myData.Warehouse);
					myDataTable.SetValueDecimal(currentRow, COLID_Quantity, myData.QuantityToTransfer);
					myDataTable.SetValueDecimal(currentRow, COLID_TotalNeeded, myData.QuantityToTransfer);
					myDataTable.SetValueDecimal(currentRow, COLID_TotalSelected, decimal.Zero);
					myDataTable.SetValueInt(currentRow, COLID_TotalBatches, 0);
					myDataTable.SetValueString(currentRow, COLID_Direction, BxPPSLocalization.L.Out);
					currentRow++;
				}

				
				SetDataTableData(myDataTable);
				AutoResizeColumnsAndSetRowHeadersWidth();
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}

			AsGrid.Rows.SelectedRows.Clear();
			AsGrid.Rows.SelectedRows.Add(0);
			#endregion Init
		}

		public virtual int GetSelectedRow()
		{
			#region Init
			// Returns -1 when the grid has no rows collection or nothing is selected.
			if (AsGrid.Rows == null || AsGrid.Rows.SelectedRows == null || AsGrid.Rows.SelectedRows.Count == 0) return -1;

			int selectedRow = AsGrid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder);

			return selectedRow;
			#endregion Init
		}

		/// <summary>
		/// Collects the line-number column for every row in order.
		/// </summary>
		public virtual List<int> GetLineNumbers()
		{
			#region Init
			List<int> selectedLineNumbers = new List<int>();

		    for (int i = 0; i < RowCount; i++)
			{
				int currentlineNumber = GetValueInt(COLID_LineNumber, i);
				selectedLineNumbers.Add(currentlineNumber);
			}

			return selectedLineNumbers;
			#endregion Init
		}

		/// <summary>
		/// Linear search; returns the first row holding lineNumber, or -1.
		/// </summary>
		public virtual int GetRowForLineNumber(int lineNumber)
		{
			#region Init
			for (int i = 0; i < RowCount; i++)
			{
				int currentlineNumber = GetValueInt(COLID_LineNumber, i);
				if (currentlineNumber == lineNumber) return i;
			}
			return -1;
			#endregion Init
		}

		public virtual int GetSelectedLineNumber()
		{
			#region Init

			// The GetSelected readers all pass GetSelectedRow, which is -1 when nothing is
			// selected.
			return GetValueInt(COLID_LineNumber, GetSelectedRow());

			#endregion Init
		}

		public virtual string GetSelectedItemCode()
		{
			#region Init

			return GetValueString(COLID_ItemCode, GetSelectedRow());

			#endregion Init
		}

		public virtual string GetSelectedWarehouseCode()
		{
			#region Init

			return GetValueString(COLID_WarehouseCode, GetSelectedRow());

			#endregion Init
		}

		public virtual decimal GetSelectedNeededQuantity()
		{
			#region Init

			return GetValueDecimal(COLID_TotalNeeded, GetSelectedRow());

			#endregion Init
		}

		public virtual string GetItemCode(int row)
		{
			#region Init

			return GetValueString(COLID_ItemCode, row);

			#endregion Init
		}

		public virtual string GetWarehouseCode(int row)
		{
			#region Init

			return GetValueString(COLID_WarehouseCode, row);

			#endregion Init
		}

		public virtual decimal GetNeededQuantity(int row)
		{
			#region Init

			return GetValueDecimal(COLID_TotalNeeded, row);

			#endregion Init
		}

		public virtual decimal GetTotalQuantity(int row)
		{
			#region Init

			return GetValueDecimal(COLID_Quantity, row);

			#endregion Init
		}

		public virtual decimal GetSelectedQuantity(int row)
		{
			#region Init

			return GetValueDecimal(COLID_TotalSelected, row);

			#endregion Init
		}

		public virtual string GetItemCodeForRow(int row)
		{
			#region Init

			return GetValueString(COLID_ItemCode, row);

			#endregion Init
		}

		/// <summary>
		/// A negative rowNumber means the selected row. Needed is recomputed from Quantity, not
		/// from the old Needed. Example: quantity 10 and selected 4 with delta 3 gives selected 7
		/// and needed 3; absolute 3 gives selected 3 and needed 7.
		/// </summary>
		public virtual void AddToSelectedQuantityBatch(decimal selectedQty, bool doFreeze, bool isAbsoluteQuantity, int rowNumber)
		{
			#region Init

			try
			{
			if (doFreeze) ContainerForm.Freeze();

				int selectedRow = rowNumber >= 0 ? rowNumber : GetSelectedRow();
				decimal totalNeeded = GetValueDecimal(COLID_TotalNeeded, selectedRow);
				decimal totalSelected = GetValueDecimal(COLID_TotalSelected, selectedRow);
				decimal quantity = GetValueDecimal(COLID_Quantity, selectedRow);

				SetValueDecimal(COLID_TotalSelected, selectedRow, isAbsoluteQuantity ? selectedQty : totalSelected + selectedQty);
				SetValueDecimal(COLID_TotalNeeded, selectedRow, quantity - (isAbsoluteQuantity ? selectedQty : totalSelected + selectedQty));
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}
			
			#endregion Init
		}

		/// <summary>
		/// Moves Selected and Needed by one in opposite directions, based on their current values:
		/// needed 2 and selected 0 with isSelected true gives 1 and 1.
		/// </summary>
		public virtual void AddToSelectedQuantitySerial(bool isSelected, bool doFreeze, int rowNumber)
		{
			#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();

				int selectedRow = rowNumber >= 0 ? rowNumber : GetSelectedRow();
				decimal totalNeeded = GetValueDecimal(COLID_TotalNeeded, selectedRow);
				decimal totalSelected = GetValueDecimal(COLID_TotalSelected, selectedRow);

				SetValueDecimal(COLID_TotalNeeded, selectedRow, totalNeeded - ((decimal)(isSelected ? 1 : -1)));
				SetValueDecimal(COLID_TotalSelected, selectedRow, totalSelected + ((decimal)(isSelected ? 1 : -1)));
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}

			#endregion Init
		}

		/// <summary>
		/// Sets the batch count on the given row, or on the selected row when rowNumber is
		/// negative, but only in batch mode.
		/// </summary>
		public virtual void UpdateTotalBatches(int totalBatches, bool doFreeze, int rowNumber)
		{
			#region Init

			if (!myIsForBatch) return;

			try
			{
			if (doFreeze) ContainerForm.Freeze();

				int selectedRow = rowNumber >= 0 ? rowNumber : GetSelectedRow();
				SetValueInt(COLID_TotalBatches, selectedRow, totalBatches);
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}

			#endregion Init
		}
	} // class UISupport.GridRowsFromDocument

	/// <summary>
	/// Candidate batches or serials for the selected document row's item and warehouse. For
	/// batches, the user types the amount to move into the editable selected-quantity column.
	/// </summary>
	public class Grd_AvailableSerBat : BxPPSGridDA
	{
		#region Constants - Members

		public const string COLID_SerBatNumber = "SBNum";
		public const string COLID_AvailableQuantity = "AvQty";
		public const string COLID_SelectedQuantity = "SlQty";
		public const string COLID_AllocatedQuantity = "AlQty";

		protected bool myIsForBatch;
		protected BxGridColumn mySerBatNumberColumn;
		protected BxGridColumn myAvailableQtyColumn;
		protected BxGridColumn mySelectedQtyColumn;
		protected BxGridColumn myAllocatedQtyColumn;

		#endregion Constants - Members

		#region Properties

		public Frm_SerBatNumberSelection ContainerForm
		{
			get { return (Frm_SerBatNumberSelection)base.ContainerForm; }
		}

		#endregion Properties

		#region Construction - Destruction - Initialization

		public Grd_AvailableSerBat(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows)
			: base(app, parent, layoutConditions, uid, rows, false)
		{

		}

		/// <summary>
		/// Hides all three quantity columns for serials and renames the number column. Available
		/// and allocated stay read-only, while the selected-quantity column keeps its editability
		/// from InitializeComponent.
		/// </summary>
		public virtual void SetIsForBatch(bool isForBatch)
		{
			#region Init
			myIsForBatch = isForBatch;
			myAvailableQtyColumn.Visible = isForBatch;
			mySelectedQtyColumn.Visible = isForBatch;
			myAllocatedQtyColumn.Visible = isForBatch;
			mySerBatNumberColumn.Caption = myIsForBatch ? BxPPSLocalization.L.Batch : BxPPSLocalization.L.SerialNumber;
			myAvailableQtyColumn.Editable = false;
			myAllocatedQtyColumn.Editable = false;

			AutoResizeColumnsAndSetRowHeadersWidth();
			#endregion Init
		}

		#endregion Construction - Destruction - Initialization

		#region Initialization

		/// <summary>
		/// The selected-quantity column is the only one left editable.
		/// </summary>
		public override void InitializeComponent()
		{
			#region Init

			base.InitializeComponent();
		  
			mySerBatNumberColumn = AddColumn(BxPPSLocalization.L.Batch, COLID_SerBatNumber, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 32, SAPbouiCOM.BoLinkedObject.lf_None);
			mySerBatNumberColumn.Editable = false;
			myAvailableQtyColumn = AddColumn(BxPPSLocalization.L.AvailableQty, COLID_AvailableQuantity, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Float, 18, SAPbouiCOM.BoLinkedObject.lf_None);
			myAvailableQtyColumn.Editable = false;
			mySelectedQtyColumn = AddColumn(BxPPSLocalization.L.SelectedQty, COLID_SelectedQuantity, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Float, 18, SAPbouiCOM.BoLinkedObject.lf_None);
			myAllocatedQtyColumn = AddColumn(BxPPSLocalization.L.AllocatedQty, COLID_AllocatedQuantity, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Float, 18, SAPbouiCOM.BoLinkedObject.lf_None);
			myAllocatedQtyColumn.Editable = false;

			SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;

			#endregion Init
		}

		#endregion Initialization

		#region Data loading

		/// <summary>
		/// Reads item and warehouse from the top grid's selected row. Batches keep their stock and
		/// allocated quantities, with selected starting at 0. Serials flagged as allocated are left
		/// out, and the rest get available 1 and allocated 0.
		/// </summary>
		public virtual void PreFillGrid(int lineNumber, bool isForBatch, bool doFreeze)
		{
			#region Init

			List<AvailableSerBatLine> possibleItems = new List<AvailableSerBatLine>();

			string selectedItemCode = ContainerForm.myGridRowsFromDocuments.GetSelectedItemCode();
			string selectedWarehouse = ContainerForm.myGridRowsFromDocuments.GetSelectedWarehouseCode();

			if (isForBatch)
			{

				BxPPSDataSet.BatchNumbersDataTable batches = App.BLLModulesManager.GetMasterDataBLLModule().BatchNumbersQueryByItemCodeAndBatchNumberAndWarehouse(App.DBConnectionParams, selectedItemCode, null, selectedWarehouse, false, true);

				foreach (BxPPSDataSet.BatchNumbersRow batchNumber in batches)
				{
					possibleItems.Add(new AvailableSerBatLine(batchNumber.BatchNumberSBO, batchNumber.QuantitySBO, 0.0M, batchNumber.AllocatedQuantityTrans));
				}
			}

			else
			{
				BxPPSDataSet.SerialNumbersDataTable serials = App.BLLModulesManager.GetMasterDataBLLModule().SerialNumbersQueryByItemCodeAndWarehouse(App.DBConnectionParams, selectedItemCode, selectedWarehouse, false);

				foreach (BxPPSDataSet.SerialNumbersRow serial in serials)
				{
					if (!serial.IsAllocatedTrans)
						possibleItems.Add(new AvailableSerBatLine(serial.InternalSerialNumberSBO, 1.0M, 0.0M, 0.0M));
				}

			}

			FillGrid(possibleItems, doFreeze);

			#endregion Init
		}

		/// <summary>
		/// Rebuilds the grid from the list: it empties the grid, appends one row per entry and
		/// writes all four columns.
		/// </summary>
		protected virtual void FillGrid(List<AvailableSerBatLine> tableContents, bool doFreeze)
		{
			#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();

				EmptyFast();

				AppendRows(tableContents.Count);

				BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();
				int currentRow = 0;

				foreach (AvailableSerBatLine myAvialSerBatLine in tableContents)
				{
					myDataTable.SetValueString(currentRow, COLID_SerBatNumber, myAvialSerBatLine.SerBatNumber);
					myDataTable.SetValueDecimal(currentRow, COLID_AvailableQuantity, myAvialSerBatLine.AvailableQty);
					myDataTable.SetValueDecimal(currentRow, COLID_SelectedQuantity, myAvialSerBatLine.SelectedQty);
					myDataTable.SetValueDecimal(currentRow, COLID_AllocatedQuantity, myAvialSerBatLine.AllocatedQty);

					currentRow++;
				}

				SetDataTableData(myDataTable);
				AutoResizeColumnsAndSetRowHeadersWidth();
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}

			
			#endregion Init
		}

		#endregion Data Loading

		/// <summary>
		/// Starts true; the form's click handlers check it before acting on grid clicks.
		/// </summary>
		protected bool myIsLastValidationSuccessful = true;

		public bool IsLastValidationSuccessful
		{
			get { return myIsLastValidationSuccessful; }
		}

		/// <summary>
		/// Before the selected quantity is accepted, it rejects values where selected plus
		/// allocated exceeds available, except 0. Example: available 10 and allocated 4 accepts 6,
		/// rejects 7, and always accepts 0.
		/// </summary>
		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			#region Init

			base.ItemEvent_Validate(eventData, bubbleEvent);
		    if (bubbleEvent.Value)
		    {
				if (eventData.BeforeAction)
				{
					if (eventData.ColUID == COLID_SelectedQuantity)
					{
						decimal selectedQty = GetValueDecimal(COLID_SelectedQuantity, eventData.Row);
						decimal availableQty = GetValueDecimal(COLID_AvailableQuantity, eventData.Row);
						decimal allocatedQty = GetValueDecimal(COLID_AllocatedQuantity, eventData.Row);
						if (selectedQty + allocatedQty > availableQty && selectedQty != 0.0M)
						{
							App.ShowErrorText(BxPPSLocalization.L.DeviatesFromQuantityForCurrentBatch);
							bubbleEvent.Value = false;
							
						}
					}
				}
			}

			#endregion Init
		}

		#region Operations

		/// <summary>
		/// -1 when nothing is selected.
		/// </summary>
		protected virtual int GetSelectedRow()
		{
			#region Init
			if (AsGrid.Rows == null || AsGrid.Rows.SelectedRows == null || AsGrid.Rows.SelectedRows.Count == 0) return -1;

			int selectedRow = AsGrid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder);

			return selectedRow;
			#endregion Init
		}

		/// <summary>
		/// Returns the first row whose number matches ignoring case, or -1.
		/// </summary>
		public virtual int GetRowForSerBatNumber(string serBatNumber)
		{
			#region Init
			int resultRow = -1;

			BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();
			for (int i = 0; i < myDataTable.Rows.Length; i++)
			{
				string availSerBatNumber = (string)myDataTable.GetValueString(i, COLID_SerBatNumber);
				if (availSerBatNumber.ToLower() == serBatNumber.ToLower()) return i;
			}

			return resultRow;
			#endregion Init
		}

		/// <summary>
		/// Null when nothing is selected; the &gt; handler checks for empty before moving.
		/// </summary>
		public virtual string GetSelectedSerBatNumber()
		{
			#region Init

			int selectedRow = GetSelectedRow();
			if (selectedRow == -1) return null;

			return GetValueString(COLID_SerBatNumber, selectedRow);

			#endregion Init
		}

		/// <summary>
		/// For serials each entry counts as 1; for batches it is the typed selected quantity, or 0
		/// with no selection.
		/// </summary>
		public virtual decimal GetSelectedQuantity()
		{
			#region Init
			if (myIsForBatch)
			{
				int selectedRow = GetSelectedRow();
				if (selectedRow == -1) return 0.0M;

				return GetValueDecimal(COLID_SelectedQuantity, selectedRow);
			}
			else
			{
				return 1.0M;
			}
			#endregion Init
		}

		/// <summary>
		/// Allocated quantity of the selected row; serial rows loaded by PreFillGrid carry 0.
		/// </summary>
		public virtual decimal GetAllocatedQuantity()
		{
			#region Init

			return GetValueDecimal(COLID_AllocatedQuantity, GetSelectedRow());

			#endregion Init
		}

		/// <summary>
		/// An exact, case-sensitive match adds to the available quantity. Otherwise the loop leaves
		/// i equal to the row count, so the appended row is written at the new last index with only
		/// the number and available quantity.
		/// </summary>
		public virtual void AddBatchAvailableQuantity(string batchNumber, decimal quantity, bool doFreeze)
		{
			#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();

				BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();
				bool found = false;
				int i;
				for (i = 0; i < myDataTable.Rows.Length; i++)
				{
					string currentBatchNumber = (string)myDataTable.GetValueString(i, COLID_SerBatNumber);
					if (currentBatchNumber == batchNumber)
					{
						decimal currentQuantity = (decimal)myDataTable.GetValueDecimal(i, COLID_AvailableQuantity);
						SetValueDecimal(COLID_AvailableQuantity, i, currentQuantity + quantity);
						found = true;
						break;
					}
				}

				if (!found)
				{
					AppendRows(1);
					SetValueString(COLID_SerBatNumber, i, batchNumber);
					SetValueDecimal(COLID_AvailableQuantity, i, quantity);
				}
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}

			#endregion Init
		}

		/// <summary>
		/// Appends the serial as the new last row; the quantity columns are left unset.
		/// </summary>
		public virtual void AddSeriaNumber(string serialNumber, bool doFreeze)
		{
			#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();

				AppendRows(1);
				SetValueString(COLID_SerBatNumber, RowCount - 1, serialNumber);
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}
			
			#endregion Init
		}

		/// <summary>
		/// Rebuilds the list. The matching batch is reduced by the quantity and its typed selection
		/// reset to 0, and the method throws if the result is below 0. Every row whose available
		/// quantity is 0 or less is dropped: taking all 5 of batch A removes A from the grid.
		/// </summary>
		public virtual void TakeBatchQuantity(string batchNumber, decimal quantity, bool doFreeze)
		{
			#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();
				List<AvailableSerBatLine> possibleItems = new List<AvailableSerBatLine>();

				BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();
				int i;
				for (i = 0; i < myDataTable.Rows.Length; i++)
				{
					string currentBatchNumber = (string)myDataTable.GetValueString(i, COLID_SerBatNumber);
					decimal currentAvailableQuantity = (decimal)myDataTable.GetValueDecimal(i, COLID_AvailableQuantity);
					decimal currentSelectedQuantity = (decimal)myDataTable.GetValueDecimal(i, COLID_SelectedQuantity);
					decimal currentAllocatedQuantity = (decimal)myDataTable.GetValueDecimal(i, COLID_AllocatedQuantity);
					if (batchNumber == currentBatchNumber)
					{
						currentAvailableQuantity -= quantity;
						if (currentAvailableQuantity < 0.0M) throw new Exception("Available quantity is negative!");
						currentSelectedQuantity = 0.0M;
					}

					if (currentAvailableQuantity > 0.0M) possibleItems.Add(new AvailableSerBatLine(currentBatchNumber, currentAvailableQuantity, currentSelectedQuantity, currentAllocatedQuantity));
				}

				FillGrid(possibleItems, false);
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}

			#endregion Init
		}

		/// <summary>
		/// Rebuilds the grid without that serial; the kept rows come from the one-argument
		/// constructor, so their quantities are 0.
		/// </summary>
		public virtual void TakeSerialNumber(string serialNumber, bool doFreeze)
		{
			#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();
				List<AvailableSerBatLine> possibleItems = new List<AvailableSerBatLine>();

				BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();
				int i;
				for (i = 0; i < myDataTable.Rows.Length; i++)
				{
					string currentSerialNumber = (string)myDataTable.GetValueString(i, COLID_SerBatNumber);
					if (currentSerialNumber != serialNumber) possibleItems.Add(new AvailableSerBatLine(currentSerialNumber));
				}

				FillGrid(possibleItems, false);
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}
			
			#endregion Init
		}

		#endregion Operations

		#region Utility class

		/// <summary>
		/// One row of the available grid.
		/// </summary>
		protected class AvailableSerBatLine
		{
			public string SerBatNumber;
			public decimal AvailableQty;
			public decimal SelectedQty;
			public decimal AllocatedQty;

			#region AvailableSerBatLine

			/// <summary>
			/// For serial rows; all quantities are 0.
			/// </summary>
			public AvailableSerBatLine(string serBatNumber)
			{
				#region Init

				SerBatNumber = serBatNumber;
				AvailableQty = 0.0M;
				SelectedQty = 0.0M;
				AllocatedQty = 0.0M;

				#endregion Init
			}
			public AvailableSerBatLine(string serBatNumber, decimal availableQty, decimal selectedQty, decimal allocatedQty)
			{
				#region Init

				SerBatNumber = serBatNumber;
				AvailableQty = availableQty;
				SelectedQty = selectedQty;
				AllocatedQty = allocatedQty;
				#endregion Init
			}

			#endregion AvailableSerBatLine
		}

		#endregion Utility class
	} // class UISupport.Grd_AvailableSerBat

	/// <summary>
	/// Entries chosen for the current document row; GetSelectedQuantities turns its rows into the
	/// list SaveData stores.
	/// </summary>
	public class Grd_SelectedSerBat : BxPPSGridDA
	{
		#region Constants - Members

		/// <summary>
		/// Same column IDs as the available grid, but in a separate grid.
		/// </summary>
		public const string COLID_SerBatNumber = "SBNum";
		public const string COLID_SelectedQty = "SlQty";

		protected bool myIsForBatch;
		protected BxGridColumn mySerBatNumberColumn;
		protected BxGridColumn mySelectedQtyColumn;

		#endregion Constants - Members

		#region Properties

		public Frm_SerBatNumberSelection ContainerForm
		{
			get { return (Frm_SerBatNumberSelection)base.ContainerForm; }
		}

		#endregion Properties

		#region Construction - Destruction - Initialization

		public Grd_SelectedSerBat(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows)
			: base(app, parent, layoutConditions, uid, rows, false)
		{

		}

		/// <summary>
		/// Shows the quantity column only for batches, keeps it read-only and renames the number
		/// column.
		/// </summary>
		public virtual void SetIsForBatch(bool isForBatch)
		{
			#region Init
			myIsForBatch = isForBatch;
			mySelectedQtyColumn.Visible = isForBatch;
			mySelectedQtyColumn.Editable = false;
			mySerBatNumberColumn.Caption = myIsForBatch ? BxPPSLocalization.L.Batch : BxPPSLocalization.L.SerialNumber;
			AutoResizeColumnsAndSetRowHeadersWidth();
			#endregion Init
		}

		#endregion Construction - Destruction - Initialization

		#region Initialization

		/// <summary>
		/// Both columns are read-only; rows change only through the move buttons.
		/// </summary>
		public override void InitializeComponent()
		{
			#region Init

			base.InitializeComponent();
		  
			mySerBatNumberColumn = AddColumn(BxPPSLocalization.L.Batch, COLID_SerBatNumber, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 32, SAPbouiCOM.BoLinkedObject.lf_None);
			mySerBatNumberColumn.Editable = false;
			mySelectedQtyColumn = AddColumn(BxPPSLocalization.L.SelectedQty, COLID_SelectedQty, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Float, 18, SAPbouiCOM.BoLinkedObject.lf_None);
			mySelectedQtyColumn.Editable = false;

			SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;

			#endregion Init
		}

		#endregion Initialization

		#region Data loading

		/// <summary>
		/// Turns the stored pairs into rows and fills the grid.
		/// </summary>
		public virtual void PreFillGrid(List<KeyValuePair<string, decimal>> batchQtyToTake, bool doFreeze)
		{
			#region Init

			List<SelectedSerBatLine> possibleItems = new List<SelectedSerBatLine>();

			foreach (var batch in batchQtyToTake)
			{
				possibleItems.Add(new SelectedSerBatLine(batch.Key, batch.Value));
			}

			FillGrid(possibleItems, doFreeze);
			#endregion Init
		}

		/// <summary>
		/// After the fill, the summed quantities are written as an absolute value into the top
		/// grid's selected row, along with the row count as batch count in batch mode. So every
		/// rebuild (row switch, TakeBatch, TakeSerialNumber) resyncs the top row, while
		/// AddBatchQuantity and AddSeriaNumber do not, and the &gt; handler updates the top row
		/// itself.
		/// </summary>
		protected virtual void FillGrid(List<SelectedSerBatLine> tableContents, bool doFreeze)
		{
		  	#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();

				EmptyFast();

				AppendRows(tableContents.Count);

				BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();
				decimal totalSelected = 0.0M;
				int currentRow = 0;

				foreach (SelectedSerBatLine mySelecSerBatLine in tableContents)
				{
					myDataTable.SetValueString(currentRow, COLID_SerBatNumber, mySelecSerBatLine.SerBatNumber);
					myDataTable.SetValueDecimal(currentRow, COLID_SelectedQty, mySelecSerBatLine.SelectedQty);
					totalSelected += mySelecSerBatLine.SelectedQty;

					currentRow++;
				}
				
				SetDataTableData(myDataTable);
				AutoResizeColumnsAndSetRowHeadersWidth();
				ContainerForm.myGridRowsFromDocuments.AddToSelectedQuantityBatch(totalSelected, false, true, -1);
				if (myIsForBatch) ContainerForm.myGridRowsFromDocuments.UpdateTotalBatches(currentRow, false, -1);
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}

		  	#endregion Init
		}

		#endregion Data loading

		#region Operations

		/// <summary>
		/// One pair per grid row; batches read the quantity column, and serials always report 1.
		/// </summary>
		public virtual List<KeyValuePair<string, decimal>> GetSelectedQuantities()
		{
			#region Init
			List<KeyValuePair<string, decimal>> result = new List<KeyValuePair<string, decimal>>();

			BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();
			for (int i = 0; i < RowCount; i++)
			{
				string selectedSerBatNumber = (string)myDataTable.GetValueString(i, COLID_SerBatNumber);
				decimal selectedBatQty = myIsForBatch ? (decimal)myDataTable.GetValueDecimal(i, COLID_SelectedQty) : 1.0M;

				result.Add(new KeyValuePair<string, decimal>(selectedSerBatNumber, selectedBatQty));
			}

			return result;
			#endregion Init
		}

		/// <summary>
		/// An exact match adds to the existing quantity. Otherwise i equals the row count after the
		/// loop, and the new last row gets the number and quantity.
		/// </summary>
		public virtual void AddBatchQuantity(string batchNumber, decimal quantity, bool doFreeze)
		{
			#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();

				BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();
				bool found = false;
				int i;
				for (i = 0; i < myDataTable.Rows.Length; i++)
				{
					string currentBatchNumber = (string)myDataTable.GetValueString(i, COLID_SerBatNumber);
					if (currentBatchNumber == batchNumber)
					{
						decimal currentQuantity = (decimal)myDataTable.GetValueDecimal(i, COLID_SelectedQty);
						SetValueDecimal(COLID_SelectedQty, i, currentQuantity + quantity);
						found = true;
						break;
					}
				}

				if (!found)
				{
					AppendRows(1);
					SetValueString(COLID_SerBatNumber, i, batchNumber);
					SetValueDecimal(COLID_SelectedQty, i, quantity);
				}
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}

			#endregion Init
		}

		/// <summary>
		/// Appends the serial as the new last row without writing a quantity.
		/// </summary>
		public virtual void AddSeriaNumber(string serialNumber, bool doFreeze)
		{
			#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();

				AppendRows(1);
				SetValueString(COLID_SerBatNumber, RowCount - 1, serialNumber);
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}
			
			#endregion Init
		}

		/// <summary>
		/// Rebuilds the grid without any row carrying that batch number, keeping the other
		/// quantities, so FillGrid resets the top row to the remaining sum.
		/// </summary>
		public virtual void TakeBatch(string batchNumber, bool doFreeze)
		{
			#region Init

			try
			{
				if (doFreeze) ContainerForm.Freeze();
				List<SelectedSerBatLine> possibleItems = new List<SelectedSerBatLine>();

				BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();
				int i;
				for (i = 0; i < myDataTable.Rows.Length; i++)
				{
					string currentBatchNumber = (string)myDataTable.GetValueString(i, COLID_SerBatNumber);
					decimal currentSelectedQuantity = (decimal)myDataTable.GetValueDecimal(i, COLID_SelectedQty);
					if (batchNumber != currentBatchNumber) possibleItems.Add(new SelectedSerBatLine(currentBatchNumber, currentSelectedQuantity));
				}

				FillGrid(possibleItems, false);
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}

			#endregion Init
		}

		/// <summary>
		/// Rebuilds the grid without that serial; each kept row counts as 1, so the top row's
		/// selected total becomes the remaining count.
		/// </summary>
		public virtual void TakeSerialNumber(string serialNumber, bool doFreeze)
		{
			#region Init
			try
			{
				if (doFreeze) ContainerForm.Freeze();
				List<SelectedSerBatLine> possibleItems = new List<SelectedSerBatLine>();

				BxLib.SBODataTableDA myDataTable = (BxLib.SBODataTableDA)GetDataTableData();
				int i;
				for (i = 0; i < myDataTable.Rows.Length; i++)
				{
					string currentSerialNumber = (string)myDataTable.GetValueString(i, COLID_SerBatNumber);
					if (currentSerialNumber != serialNumber) possibleItems.Add(new SelectedSerBatLine(currentSerialNumber));
				}

				FillGrid(possibleItems, false);
			}
			finally
			{
				if (doFreeze) ContainerForm.UnFreeze();
			}

			#endregion Init
		}

		/// <summary>
		/// -1 when nothing is selected.
		/// </summary>
		protected virtual int GetSelectedRow()
		{
			#region Init
			if (AsGrid.Rows == null || AsGrid.Rows.SelectedRows == null || AsGrid.Rows.SelectedRows.Count == 0) return -1;

			int selectedRow = AsGrid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder);

			return selectedRow;
			#endregion Init
		}

		/// <summary>
		/// Null when nothing is selected; the &lt; handler checks for empty before moving.
		/// </summary>
		public virtual string GetSelectedSerBatNumber()
		{
			#region Init

			int selectedRow = GetSelectedRow();
			if (selectedRow == -1) return null;

			return GetValueString(COLID_SerBatNumber, selectedRow);

			#endregion Init
		}

		/// <summary>
		/// With no selection a batch gives 0; a serial always gives 1.
		/// </summary>
		public virtual decimal GetSelectedQuantity()
		{
			#region Init
			if (myIsForBatch)
			{
				int selectedRow = GetSelectedRow();
				if (selectedRow == -1) return 0.0M;

				return GetValueDecimal(COLID_SelectedQty, selectedRow);
			}
			else
			{
				return 1.0M;
			}
			#endregion Init
		}

		#endregion Operations

		#region Utility class

		/// <summary>
		/// One row of the selected grid; the one-argument constructor sets the quantity to 1, so a
		/// serial counts as a single unit in the totals.
		/// </summary>
		protected class SelectedSerBatLine
		{
			public string SerBatNumber;
			public decimal SelectedQty;

			#region SelectedSerBatLine
			public SelectedSerBatLine(string serBatNumber)
			{
				#region Init

				SerBatNumber = serBatNumber;
				SelectedQty = 1.0M;

				#endregion Init
			}
			public SelectedSerBatLine(string serBatNumber, decimal selectedQty)
			{
				#region Init

				SerBatNumber = serBatNumber;
				SelectedQty = selectedQty;
				#endregion Init
			}

			#endregion SelectedSerBatLine
		}
		#endregion Utility class
	} // class UISupport.Grd_SelectedSerBat

#endregion Nested UISupport Classes
	}
}
