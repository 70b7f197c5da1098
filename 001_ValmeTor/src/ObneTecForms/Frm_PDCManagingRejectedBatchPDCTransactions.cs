/*
 * Shows PDC booking transactions in a main grid and, in a second grid, the batch stocks of the
 * item chosen there, and starts follow-up work on the selected rows. Reload queries the
 * transaction table once. FillMainGrid redraws the main grid with the option checkboxes and the
 * item-code prefix, then clears the item summary, so every option change drops the chosen item.
 * Picking a main-grid row fills the summary fields and the batch stocks grid from the grid's rows
 * grouped by item code and from stock queries. Each action button reads the selected rows, sums
 * their quantities per batch number and collects distinct booking codes. It passes these, with the
 * item and warehouse values, to a new child form, or for redo reprocesses the bookings and
 * reloads.
 */
using System;
using System.Collections.Generic;
using BxLib;
using BxLibCore;
using ObneTecLocalization;
using SAPbouiCOM;
using System.Globalization;
using ValmeTor.UISupport;
using ObneTecDataSets;
using BxExtensionModules;
using ValmeTor.BxPPSForms;

namespace ValmeTor.ObneTecForms
{
    /// <summary>
    /// Form-level state is the two grids, the chosen item in myChosenItem and the last applied
    /// item-code prefix. The action buttons take the item code and name from myChosenItem for every
    /// selected row, not from the rows themselves.
    /// </summary>
    public class Frm_PDCManagingRejectedBatchPDCTransactions : ObneTecFormDA
    {
        public const string FORM_TYPE_CODE = "BXPPSMRT";

        public const string UID_BTCLOSE = "BXPPSCLOSE";

        public const string UID_ChosenItem = "BXPCHITM";
        protected ObneTecItemFKFieldSet myChosenItem;

        public const string UID_ProductionWarehouse = "BXPPRWH";
        protected BxLabeledItem myProductionWarehouse;

        public const string UID_BaseItemWarehouse = "BXPBIWH";
        protected BxLabeledItem myBaseItemWarehouse;

        public const string UID_AllFailedTransactions = "BXPPSFTX";
        protected BxLabeledItem myAllFailedTransactions;

        public const string UID_AllStocks = "BXPPSAST";
        protected BxLabeledItem myAllStocks;

        public const string UID_InProductionWarehouses = "BXPPSIPW";
        protected BxLabeledItem myInProductionWarehouses;

        public const string UID_InBaseItemWarehouses = "BXPPSIBW";
        protected BxLabeledItem myInBaseItemWarehouses;

        public const string UID_AllMissingQuantity = "BXPPSAMQ";
        protected BxLabeledItem myAllMissingQuantity;

        public const string UID_ShowSuccessfuls = "BXPPSSS";
        protected BxLabeledItem myShowSuccessfuls;

        public const string UID_FromTheStartOfTheDay = "BXPPSFSD";
        protected BxLabeledItem myFromTheStartOfTheDay;

        public const string UID_GroupedByBatches = "BXPPSGBB";
        protected BxLabeledItem myGroupedByBatches;

        public const string UID_GroupedByWorkCenters = "BXPPSGBWC";
        protected BxLabeledItem myGroupedByWorkCenters;

        public const string UID_GroupedByEmployees = "BXPPSGBE";
        protected BxLabeledItem myGroupedByEmployees;

        public const string UID_OrderByTimeDesc = "BXPPSOBTD";
        protected BxLabeledItem myOrderByTimeDesc;

        public const string UID_FilterItemCodeStartsWith = "BXPPSFICS";
        protected BxLabeledItem myFilterItemCodeStartsWith;
        /// <summary>
        /// Last item-code prefix applied to the main grid. ItemEvent_Validate compares the edit
        /// text against it, so the grid is refilled only when the text really changes. It starts as
        /// an empty string, and that is what FillMainGrid passes until the field is edited.
        /// </summary>
        protected string myItemCodeFilter = "";

        /// <summary>
        /// Main grid. Besides display, its DataRowsByItemCode lookup is the source for the
        /// failed-count and failed-quantity sums, so those sums follow the table that Reload last
        /// assigned.
        /// </summary>
        protected Grd_PDCManagingRejectedBatchPDCTransactions myGridPDCManagingRejectedBatchPDCTransactions;
        protected Grd_PDCBatchStocks myGridPDCBatchStocks;

        /// <summary>
        /// Only delegates to the base form; the controls are created in InitializeComponent, not
        /// here.
        /// </summary>
        public Frm_PDCManagingRejectedBatchPDCTransactions(BxLib.BxApplication app)
            : base(app, BxFormBorderStyle.FixedSizable, FORM_TYPE_CODE, L.ManagingRejectedBatchPDCTransactions, 1000, 600, 4)
        {
        }

        public const string UID_BTReload = "BXPPSREL";
        public const string UID_BTPDCRedo = "BXPPSPDCR";
        public const string UID_BTReceipt = "BXPPSREC";
        public const string UID_BTBatchNumberChange = "BXPPSBNC";
        public const string UID_BTPDCUndo = "BXPPSUNDO";
        public const string UID_BTInventoryTransfer = "BXPPSIT";

        /// <summary>
        /// Builds the controls in order. A first item box holds the read-only item summary fields
        /// and the two editable warehouse fields, which start from configured defaults. A second
        /// box holds the option checkboxes and the item-code prefix field. Then come the two grids
        /// and the bottom buttons, with base.InitializeComponent last, after every item exists.
        /// </summary>
        public override void InitializeComponent()
        {
            SBOForm.AutoManaged = false;

            SupportedModes = 0;

            BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, true));

            myChosenItem = AddItemFKFieldSet(itemBox, UID_ChosenItem, L.ChosenItem, true, false, false);
            myChosenItem.Enable = false;

            myAllFailedTransactions = itemBox.AddLabeledEditText(L.AllFailedTransactions, UID_AllFailedTransactions, 0);
            myAllFailedTransactions.Enable = false;

            myAllStocks = itemBox.AddLabeledEditText(L.AllStocks, UID_AllStocks, 0);
            myAllStocks.Enable = false;

            myProductionWarehouse = itemBox.AddLabeledEditText(L.ProductionWarehouse, UID_ProductionWarehouse, 2, BxLinkedObject.TableOrView, UID_ProductionWarehouse, null, BxDataType.Freetext, BxCoreUtility.GetDataColumnEditSize(ObneTecDataSet.Me.Warehouses.WhsCodeColumn));
            myProductionWarehouse.ValueAsString = App.ServiceManager.ConfigService.PDCManagingRejectedBatchedPDCTransactionsDefaultWarehouse;
            myProductionWarehouse.Enable = true;

            myInProductionWarehouses = itemBox.AddLabeledEditText(L.InProductionWarehouses, UID_InProductionWarehouses, 0);
            myInProductionWarehouses.Enable = false;

            myBaseItemWarehouse = itemBox.AddLabeledEditText(L.BaseItemWarehouse, UID_BaseItemWarehouse, 2, BxLinkedObject.TableOrView, UID_BaseItemWarehouse, null, BxDataType.Freetext, BxCoreUtility.GetDataColumnEditSize(ObneTecDataSet.Me.Warehouses.WhsCodeColumn));
            myBaseItemWarehouse.ValueAsString = App.ServiceManager.ConfigService.PDCManagingRejectedBatchedPDCTransactionsDefaultBaseItemWarehouse;
            myBaseItemWarehouse.Enable = true;

            myInBaseItemWarehouses = itemBox.AddLabeledEditText(L.InBaseItemWarehouses, UID_InBaseItemWarehouses, 0);
            myInBaseItemWarehouses.Enable = false;

            myAllMissingQuantity = itemBox.AddLabeledEditText(L.AllMissingQuantity, UID_AllMissingQuantity, 0);
            myAllMissingQuantity.Enable = false;

            itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));

            myShowSuccessfuls = itemBox.AddLabeledCheckbox(L.ShowSuccessful, UID_ShowSuccessfuls, UID_ShowSuccessfuls);
            myShowSuccessfuls.ValueAsBool = true;
            myShowSuccessfuls.Enable = true;

            myFromTheStartOfTheDay = itemBox.AddLabeledCheckbox(L.FromTheStartOfTheDay, UID_FromTheStartOfTheDay, UID_FromTheStartOfTheDay);
            myFromTheStartOfTheDay.ValueAsBool = true;
            myFromTheStartOfTheDay.Enable = true;

            myGroupedByBatches = itemBox.AddLabeledCheckbox(L.GroupedByBatches, UID_GroupedByBatches, UID_GroupedByBatches);
            myGroupedByBatches.Enable = true;

            myGroupedByWorkCenters = itemBox.AddLabeledCheckbox(L.GroupedByWorkCenters, UID_GroupedByWorkCenters, UID_GroupedByWorkCenters);
            myGroupedByWorkCenters.Enable = true;

            myGroupedByEmployees = itemBox.AddLabeledCheckbox(L.GroupedByEmployees, UID_GroupedByEmployees, UID_GroupedByEmployees);
            myGroupedByEmployees.Enable = true;

            myOrderByTimeDesc = itemBox.AddLabeledCheckbox(L.OrderByTimeDescending, UID_OrderByTimeDesc, UID_OrderByTimeDesc);
            myOrderByTimeDesc.Enable = true;

            myFilterItemCodeStartsWith = itemBox.AddLabeledEditText(L.BeginningOfTheItemCode, UID_FilterItemCodeStartsWith, 0);

            myGridPDCManagingRejectedBatchPDCTransactions = new Grd_PDCManagingRejectedBatchPDCTransactions(App, this, new BxLayoutConditions(4, true, 5, false), 16);
            myGridPDCManagingRejectedBatchPDCTransactions.SelectionMode = BoMatrixSelect.ms_Single;

            myGridPDCBatchStocks = new Grd_PDCBatchStocks(App, this, new BxLayoutConditions(2, true, 5, false), 10);

            ExpectedBottomButtons = 1 + 1 + 8;

            AddOKButton();
            AddCancelButton();

            AddButton(L.Reload, UID_BTReload);
            AddButton(L.PDCRedo, UID_BTPDCRedo);
            AddButton(L.Receipt, UID_BTReceipt);
            AddButton(L.BatchNumberChange, UID_BTBatchNumberChange);
            AddButton(L.Undo, UID_BTPDCUndo);
            AddButton(L.InventoryTransfer, UID_BTInventoryTransfer);

            base.InitializeComponent();
        }

        /// <summary>
        /// When the form was not built from an SRF file, every item is set not to affect the form
        /// mode. Typing into the warehouse or prefix fields or ticking options then leaves the
        /// form's mode unchanged.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            if (!LoadedFromSRF)
            {
                foreach (SAPbouiCOM.Item i in SBOFormItems)
                {
                    i.AffectsFormMode = false;
                }
            }

            base.OnLoadCompleted();
        }

        /// <summary>
        /// Runs after loading: fills the grids, enables stored form preferences for the main grid,
        /// and records the size that the resize handler later restores.
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            Reload();

            // The main grid is addressed by its item ID, the same ID the click and press handlers
            // compare against.
            EnableFormPreferencesForMatrixID("GRDPDCMRB");

            // The size is captured after Reload and the preferences, so this is the size the form
            // is held to from the second resize on.
            myFormHeight = this.SBOForm.Height;
            myFormWidth = this.SBOForm.Width;
        }

        /// <summary>
        /// Queries the transaction table through the BLL module, hands it to the main grid, then
        /// redraws with FillMainGrid, which also clears the item summary. The progress bar is
        /// stopped in finally even if the query throws, but in that case FillMainGrid is not
        /// reached.
        /// </summary>
        public void Reload()
        {
            try
            {
                App.StartProgressBar(L.Reload, 1);

                // The warehouse argument is the configured default production warehouse from
                // ConfigService, not the current text of the production warehouse field.
                ObneTecDataSet.PDCManagingRejectedBatchPDCTransactionsDataTable pdcManagingRejectedBatchPDCTransactionsDataTable = App.BLLModulesManager.GetBLLModule().PDCManagingRejectedBatchPDCTransactionsQuery(App.DBConnectionParams, App.Language, App.ServiceManager.ConfigService.PDCManagingRejectedBatchedPDCTransactionsDefaultWarehouse);
                myGridPDCManagingRejectedBatchPDCTransactions.Table = pdcManagingRejectedBatchPDCTransactionsDataTable;
            }
            finally
            {
                App.StopProgressBar();
            }

            FillMainGrid();
        }

        public const string ROWSHEADER = "RowsHeader";

        /// <summary>
        /// Form size recorded in AfterLoadCompleted and written back by FormEvent_FormResize.
        /// </summary>
        private int myFormHeight;
        private int myFormWidth;
        /// <summary>
        /// True until the first resize event has been let through unchanged.
        /// </summary>
        private bool myIsFirstResize = true;

        /// <summary>
        /// Holds the form size fixed. The first resize event is accepted and only clears
        /// myIsFirstResize. Every later one sets the height and width back to the values stored in
        /// AfterLoadCompleted, each only when it differs. The base handler always runs first.
        /// </summary>
        public override void FormEvent_FormResize(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormResize(eventData, bubbleEvent);

            if (!myIsFirstResize)
            {
                if (!(this.SBOForm.Height == myFormHeight))
                    this.SBOForm.Height = myFormHeight;
                if (!(this.SBOForm.Width == myFormWidth))
                    this.SBOForm.Width = myFormWidth;
            }
            else
                myIsFirstResize = false;
        }

        /// <summary>
        /// A click on the main grid with a negative row number, which is not a data row, is
        /// cancelled by setting bubbleEvent.Value to false and is not passed to the base handler.
        /// Every other click goes to the base.
        /// </summary>
        public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.ItemUID == "GRDPDCMRB")
            {
                if (eventData.Row < 0)
                {
                    bubbleEvent.Value = false;
                    return;
                }
            }

            base.ItemEvent_Click(eventData, bubbleEvent);
        }

        /// <summary>
        /// After the prefix field is validated with a changed value, the main grid is refilled with
        /// it. The before-action pass and other items only reach the base handler.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_FilterItemCodeStartsWith)
                {
                    string v = myFilterItemCodeStartsWith.ValueAsString;
                    // The comparison ignores case, so changing "ab" to "AB" does not refill the
                    // grid, and myItemCodeFilter keeps "ab".
                    if (string.Compare(v, myItemCodeFilter, true, CultureInfo.InvariantCulture) != 0)
                    {
                        myItemCodeFilter = v;
                        FillMainGrid();
                    }
                }
            }

            base.ItemEvent_Validate(eventData, bubbleEvent);
        }

        /// <summary>
        /// Re-entry flag for ItemEvent_ItemPressed; only the call that set it clears it.
        /// </summary>
        private bool myIsInItemPressed = false;

        /// <summary>
        /// Dispatches after-action presses. Each action button goes to its handler, and all six
        /// option checkboxes lead to a main-grid refill. Presses on either grid go to the selection
        /// and column-width logic. A nested press that finds the flag set skips all of this,
        /// including the base handler.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            bool setInThisCall = false;
            try
            {
                // The flag stops a button press that raises further ItemPressed events on this
                // form from being handled again while the first is still running; the finally
                // clears it in the call that set it, even on an exception.
                if (!myIsInItemPressed)
            {
                myIsInItemPressed = true;
                setInThisCall = true;

                // Only the after-action pass runs the handlers, so each press triggers its action
                // once.
                if (!eventData.BeforeAction)
                {
                    if (eventData.ItemUID == UID_BTReload)
                        Reload();
                    else if (eventData.ItemUID == UID_BTPDCRedo)
                        OnPDCRedoButtonPressed();
                    else if (eventData.ItemUID == UID_BTReceipt)
                        OnReceiptButtonPressed();
                    else if (eventData.ItemUID == UID_BTBatchNumberChange)
                        OnBatchNumberChangeButtonPressed();
                    else if (eventData.ItemUID == UID_BTPDCUndo)
                        OnUndoButtonPressed();
                    else if (eventData.ItemUID == UID_BTInventoryTransfer)
                        OnInventoryTransferButtonPressed();
                    else if (eventData.ItemUID == UID_ShowSuccessfuls)
                        OnShowSuccessfulsPressed();
                    else if (eventData.ItemUID == UID_FromTheStartOfTheDay)
                        OnFromTheStartOfTheDayPressed();
                    else if (
                        eventData.ItemUID == UID_GroupedByBatches ||
                        eventData.ItemUID == UID_GroupedByWorkCenters ||
                        eventData.ItemUID == UID_GroupedByEmployees ||
                        eventData.ItemUID == UID_OrderByTimeDesc
                        )
                        FillMainGrid();

                    else if (eventData.ItemUID == "GRDPDCMRB" || eventData.ItemUID == "GRDPBS")
                    {
                        // Freeze keeps the form from redrawing while the selection, summary and
                        // widths change. UnFreeze runs in finally, also on the early return below.
                        try
                        {
                            Freeze();

                            if (eventData.ItemUID == "GRDPDCMRB")
                            {
                                // A negative row is not a data row and leaves the selection and
                                // summary untouched, but the width save and restore below still
                                // runs.
                                if (eventData.Row >= 0)
                                {
                                    SelectedRows selectedRows = myGridPDCManagingRejectedBatchPDCTransactions.AsGridRows.SelectedRows;
                                    DataTable d = myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable;

                                    // When Modifiers equals either of the two values checked here
                                    // and rows are already selected, the clicked row must belong
                                    // to the item shown in myChosenItem.
                                    if ((int)eventData.Modifiers == 4096 || (int)eventData.Modifiers == 512)
                                    {
                                        if (selectedRows.Count > 0)
                                        {
                                            string chosenItemCode = myChosenItem.ValueAsString;
                                            // The main-grid column for a dataset column is named
                                            // by the dataset column name without its first five
                                            // characters, as in every grid read in this form.
                                            string clickedItemCode = BxCoreUtility.ToString(d.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.ItemCodeTransColumn.ColumnName.Substring(5), eventData.Row));
                                            if (chosenItemCode != clickedItemCode)
                                            {
                                                // If the clicked row belongs to another item, the
                                                // row last in selection order is removed from the
                                                // selection and an error is shown. The method then
                                                // returns, so the summary, the width restore and the
                                                // base handler are all skipped for this press. This
                                                // check compares codes case-sensitively, unlike the
                                                // one below.
                                                selectedRows.Remove(selectedRows.Item(selectedRows.Count - 1, BoOrderType.ot_SelectionOrder));
                                                App.ShowErrorText(L.YouCanSelectRowsForOnlyOneItem);
                                                return; // ezt azért csináltam, hogy ha kattintás után az újonnan odakattintott sor fog kijelölődni, mindenféle SHIFT, CTRL nélkül.
                                            }
                                        }
                                    }
                                    
                                    // With a selection, the clicked row's item becomes the chosen
                                    // item. The summary and batch grid are rebuilt only when its
                                    // code differs from myChosenItem ignoring case, so clicking
                                    // more rows of the same item keeps them. With nothing
                                    // selected, the summary is cleared.
                                    if (selectedRows.Count > 0)
                                    {
                                        string itemCode = BxCoreUtility.ToString(d.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.ItemCodeTransColumn.ColumnName.Substring(5), eventData.Row));
                                        if (string.Compare(myChosenItem.ValueAsString, itemCode, true, CultureInfo.InvariantCulture) != 0)
                                        {
                                            string itemName = BxCoreUtility.ToString(d.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.ItemNameTransColumn.ColumnName.Substring(5), eventData.Row));
                                            // The first itemCode.Length + 2 characters of the name
                                            // column are cut off. For code "A100" (length 4) the
                                            // name is taken from index 6 on. A shorter value
                                            // throws ArgumentOutOfRangeException.
                                            itemName = itemName.Substring(itemCode.Length + 2);
                                            SetItems(itemCode, itemName);

                                            SetBatchStocksGrid(itemCode, itemName);
                                        }
                                    }
                                    else
                                    {
                                        ClearItems();
                                    }
                                }
                            }

                            // Column widths of both grids are saved by index before
                            // EnableFormPreferencesForMatrixID and written back after it, so the
                            // call leaves the widths as they were. The restore indexes the saved
                            // dictionaries, so the column counts must not change in between.
                            BxDictionary<int, int> columnWidthsGrd_PDCManagingRejectedBatchPDCTransactions = new BxDictionary<int, int>();
                            BxDictionary<int, int> columnWidthsGrd_PDCBatchStocks = new BxDictionary<int, int>();
                            for (int i = 0; i < myGridPDCManagingRejectedBatchPDCTransactions.ColumnCount; i++)
                            {
                                columnWidthsGrd_PDCManagingRejectedBatchPDCTransactions.Add(i, myGridPDCManagingRejectedBatchPDCTransactions.Column(i).Width);
                            }
                            for (int i = 0; i < myGridPDCBatchStocks.ColumnCount; i++)
                            {
                                columnWidthsGrd_PDCBatchStocks.Add(i, myGridPDCBatchStocks.Column(i).Width);
                            }

                            // Applied for whichever grid was pressed, main or batch stocks.
                            EnableFormPreferencesForMatrixID(eventData.ItemUID);
                                                        
                            for (int i = 0; i < myGridPDCManagingRejectedBatchPDCTransactions.ColumnCount; i++)
                            {
                                myGridPDCManagingRejectedBatchPDCTransactions.Column(i).Width = columnWidthsGrd_PDCManagingRejectedBatchPDCTransactions[i];
                            }
                            for (int i = 0; i < myGridPDCBatchStocks.ColumnCount; i++)
                            {
                                myGridPDCBatchStocks.Column(i).Width = columnWidthsGrd_PDCBatchStocks[i];
                            }
                        }
                        finally
                        {
                            UnFreeze();
                        }
                    }
                }
            }

            // The base handler runs once per non-nested press, for both the before-action and
            // after-action passes, unless the item check above returned early.
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            }
            finally
            {
                if (setInThisCall)
                    myIsInItemPressed = false;
            }
        }

        /// <summary>
        /// Collects the distinct batch numbers of every row the main grid lists under the item
        /// code, successful or not. It then fills the batch stocks grid with the stock and
        /// failed-quantity pair per batch and the base item warehouse code. Duplicate detection
        /// here is case-sensitive.
        /// </summary>
        private void SetBatchStocksGrid(string itemCode, string itemName)
        {
            List<string> batchNumbers = new List<string>();
            foreach (ObneTecDataSet.PDCManagingRejectedBatchPDCTransactionsRow prow in myGridPDCManagingRejectedBatchPDCTransactions.DataRowsByItemCode[itemCode])
            {
                string batchNumber = prow.BatchNumberTrans;
                if (!batchNumbers.Contains(batchNumber))
                    batchNumbers.Add(batchNumber);
            }
            BxDictionary<string, KeyValuePair<decimal, decimal> > dic = GetQuantitiesAllMissingQuantitiesByItemCodeAndBatchNumbers(itemCode, batchNumbers);
            myGridPDCBatchStocks.FillGrid(itemCode, itemName, dic, myBaseItemWarehouse.ValueAsString);
        }

        /// <summary>
        /// Returns one pair per requested batch. Key is the summed stock of that batch in the
        /// production warehouse, and Value is the summed quantity of the item's unsuccessful
        /// transactions for that batch. Stock rows come from one query for all batches and are
        /// grouped by batch number with the shared comparer. Example: batch B1 with stock rows 4
        /// and 6 and failed rows 3 and 2 gives B1 the pair (10, 5).
        /// </summary>
        private BxDictionary<string, KeyValuePair<decimal, decimal> > GetQuantitiesAllMissingQuantitiesByItemCodeAndBatchNumbers(string itemCode, List<string> batchNumbers)
        {
            BxDictionary<string, KeyValuePair<decimal, decimal> > retVal = new BxDictionary<string, KeyValuePair<decimal, decimal>>();

            // Stock is read from the warehouse currently in the production warehouse field, not
            // the configured default passed to the Reload query.
            ObneTecDataSet.BatchNumbersDataTable batchNumbersDT = App.BLLModulesManager.GetBLLModule().BatchNumbersQueryByItemCodeAndBatchNumbersAndWarehouse(App.DBConnectionParams, itemCode, batchNumbers, myProductionWarehouse.ValueAsString, false);

            BxDictionary<string, List<ObneTecDataSet.BatchNumbersRow> > batchNumberRows = new BxDictionary<string, List<ObneTecDataSet.BatchNumbersRow>>(BxCoreUtility.DictionaryEqualityComparer);
            foreach (ObneTecDataSet.BatchNumbersRow br in batchNumbersDT)
            {
                List<ObneTecDataSet.BatchNumbersRow> l;
                if (!batchNumberRows.TryGetValue(br.BatchNumberSBO, out l))
                {
                    l = new List<ObneTecDataSet.BatchNumbersRow>();
                    batchNumberRows.Add(br.BatchNumberSBO, l);
                }
                l.Add(br);
            }

            // Every requested batch gets an entry, with Key 0 when no stock row matched it.
            foreach (string batchNumber in batchNumbers)
            {
                decimal q = 0;

                List<ObneTecDataSet.BatchNumbersRow> l;
                if (batchNumberRows.TryGetValue(batchNumber, out l))
                {
                    foreach (ObneTecDataSet.BatchNumbersRow r in l)
                    {
                        q += r.QuantitySBO;
                    }
                }

                // The failed quantity is matched to the batch ignoring case inside
                // GetAllQuantityForItemAndBatchNumber.
                decimal allForBatchNumber = GetAllQuantityForItemAndBatchNumber(itemCode, batchNumber);
                retVal.Add(batchNumber, new KeyValuePair<decimal, decimal>(q, allForBatchNumber));
            }
            return retVal;
        }

        /// <summary>
        /// Does the same stock lookup as
        /// GetQuantitiesAllMissingQuantitiesByItemCodeAndBatchNumbers, but the batches are the keys
        /// of quantitiesByBatchNumber. Each pair's Value is the negated selected quantity. Example:
        /// a selected quantity of 5 for batch B1 with 12 in stock gives B1 the pair (12, -5). The
        /// result is handed to the child forms opened by the action buttons.
        /// </summary>
        private BxDictionary<string, KeyValuePair<decimal, decimal>> GetQuantitiesAllFailedQuantitiesByItemCodeAndBatchNumbers(string itemCode, BxDictionary<string, decimal> quantitiesByBatchNumber)
        {
            BxDictionary<string, KeyValuePair<decimal, decimal>> retVal = new BxDictionary<string, KeyValuePair<decimal, decimal>>();

            ObneTecDataSet.BatchNumbersDataTable batchNumbersDT = App.BLLModulesManager.GetBLLModule().BatchNumbersQueryByItemCodeAndBatchNumbersAndWarehouse(App.DBConnectionParams, itemCode, new List<string>(quantitiesByBatchNumber.Keys), myProductionWarehouse.ValueAsString, false);

            // This dictionary uses the shared comparer, so a stock row whose batch number differs
            // only in letter case from the selected key is still counted.
            BxDictionary<string, List<ObneTecDataSet.BatchNumbersRow>> batchNumberRows = new BxDictionary<string, List<ObneTecDataSet.BatchNumbersRow>>(BxCoreUtility.DictionaryEqualityComparer);
            foreach (ObneTecDataSet.BatchNumbersRow br in batchNumbersDT)
            {
                List<ObneTecDataSet.BatchNumbersRow> l;
                if (!batchNumberRows.TryGetValue(br.BatchNumberSBO, out l))
                {
                    l = new List<ObneTecDataSet.BatchNumbersRow>();
                    batchNumberRows.Add(br.BatchNumberSBO, l);
                }
                l.Add(br);
            }

            foreach (KeyValuePair<string, decimal> kvp in quantitiesByBatchNumber)
            {
                string batchNumber = kvp.Key;

                decimal q = 0;

                List<ObneTecDataSet.BatchNumbersRow> l;
                if (batchNumberRows.TryGetValue(batchNumber, out l))
                {
                    foreach (ObneTecDataSet.BatchNumbersRow r in l)
                    {
                        q += r.QuantitySBO;
                    }
                }

                retVal.Add(batchNumber, new KeyValuePair<decimal, decimal>(q, -kvp.Value));
            }
            return retVal;
        }

        /// <summary>
        /// Fills the item summary for a newly chosen item; when itemCode equals the current code
        /// exactly, nothing is recomputed. The failed count and failed quantity come from the main
        /// grid's rows for the item, and the stock figures from BLL queries.
        /// </summary>
        private void SetItems(string itemCode, string itemName)
        {
            if (myChosenItem.ValueAsString != itemCode)
            {
                myChosenItem.ValueAsString = itemCode;
                myChosenItem.RightValueAsString = itemName;

                myAllFailedTransactions.ValueAsInt = GetAllFailedTransactionsCountForItemAndBatchNumber(itemCode, null);

                myAllStocks.ValueAsDecimal = App.BLLModulesManager.GetBLLModule().ItemWarehouseInfoGetInStockQuantityByItemCode(App.DBConnectionParams, itemCode);

                // A warehouse quantity is queried only when its warehouse field is not empty.
                // Otherwise that summary field keeps what it held, which is 0 after FillMainGrid
                // or ClearItems.
                string productionWarehouse = myProductionWarehouse.ValueAsString;
                if (!BxCoreUtility.IsEmpty(productionWarehouse))
                {
                    myInProductionWarehouses.ValueAsDecimal = App.BLLModulesManager.GetBLLModule().ItemWarehouseInfoGetInStockQuantityByItemCodeAndWarehouseCode(App.DBConnectionParams, itemCode, productionWarehouse);
                }

                string baseItemWarehouse = myBaseItemWarehouse.ValueAsString;
                if (!BxCoreUtility.IsEmpty(baseItemWarehouse))
                {
                    myInBaseItemWarehouses.ValueAsDecimal = App.BLLModulesManager.GetBLLModule().ItemWarehouseInfoGetInStockQuantityByItemCodeAndWarehouseCode(App.DBConnectionParams, itemCode, baseItemWarehouse);
                }

                decimal allQuantityForItem = GetAllQuantityForItemAndBatchNumber(itemCode, null);
                // Missing quantity is total stock minus the item's summed unsuccessful quantity
                // over all batches. For example, 100 in stock and failed rows of 30 and 20 give
                // 50. The result is negative when failed quantity exceeds stock.
                myAllMissingQuantity.ValueAsDecimal = myAllStocks.ValueAsDecimal - allQuantityForItem;
            }
        }

        /// <summary>
        /// Empties the chosen item, the summary fields and the batch stocks grid, with the failed
        /// count set to BxCoreUtility.NULL_Int. Because the chosen code becomes empty, the next
        /// SetItems call with a non-empty code always recomputes.
        /// </summary>
        private void ClearItems()
        {
            myChosenItem.ValueAsString = "";
            myChosenItem.RightValueAsString = "";

            myAllFailedTransactions.ValueAsInt = BxCoreUtility.NULL_Int;

            myAllStocks.ValueAsDecimal = 0M;
            myInProductionWarehouses.ValueAsDecimal = 0M;
            myInBaseItemWarehouses.ValueAsDecimal = 0M;
            myAllMissingQuantity.ValueAsDecimal = 0M;

            myGridPDCBatchStocks.Empty();
        }

        /// <summary>
        /// Redraws the main grid with the current option checkboxes and myItemCodeFilter, then
        /// clears the item summary and batch grid, so no chosen item survives a redraw.
        /// </summary>
        private void FillMainGrid()
        {
            myGridPDCManagingRejectedBatchPDCTransactions.FillGrid(myShowSuccessfuls.Checked, myItemCodeFilter,
                myFromTheStartOfTheDay.ValueAsBool, myGroupedByBatches.ValueAsBool, myGroupedByWorkCenters.ValueAsBool, myGroupedByEmployees.ValueAsBool, myOrderByTimeDesc.ValueAsBool);
            ClearItems();
        }

        /// <summary>
        /// Both option checkboxes only trigger a redraw of the main grid.
        /// </summary>
        private void OnFromTheStartOfTheDayPressed()
        {
            FillMainGrid();
        }

        private void OnShowSuccessfulsPressed()
        {
            FillMainGrid();
        }

        /// <summary>
        /// Counts the item's rows whose inventory processing did not succeed. A null batchNumber
        /// counts every batch; otherwise only rows whose batch number matches ignoring case are
        /// counted.
        /// </summary>
        private int GetAllFailedTransactionsCountForItemAndBatchNumber(string itemCode, string batchNumber)
        {
            int i = 0;
            foreach (ObneTecDataSet.PDCManagingRejectedBatchPDCTransactionsRow row in myGridPDCManagingRejectedBatchPDCTransactions.DataRowsByItemCode[itemCode])
            {
                if (batchNumber != null && string.Compare(row.BatchNumberTrans, batchNumber, true, CultureInfo.InvariantCulture) != 0)
                    continue;
                if (!row.InventoryProcessSuccessTrans) //nem sikeres
                    i++;
            }
            return i;
        }

        /// <summary>
        /// Sums QuantityTrans over the item's unsuccessful rows, over all batches when batchNumber
        /// is null or over one batch matched ignoring case. Example: failed rows B1 3, b1 2 and B2
        /// 4 give 5 for "B1" and 9 for null.
        /// </summary>
        private decimal GetAllQuantityForItemAndBatchNumber(string itemCode, string batchNumber)
        {
            decimal q = 0;
            foreach (ObneTecDataSet.PDCManagingRejectedBatchPDCTransactionsRow row in myGridPDCManagingRejectedBatchPDCTransactions.DataRowsByItemCode[itemCode])
            {
                if (!row.InventoryProcessSuccessTrans) //nem sikeres
                {
                    if (batchNumber != null && string.Compare(row.BatchNumberTrans, batchNumber, true, CultureInfo.InvariantCulture) != 0)
                        continue;
                    q += row.QuantityTrans;
                }
            }
            return q;
        }

        /// <summary>
        /// Opens the inventory transfer form for the selected failed rows. Quantities are summed
        /// per batch, then batches with no positive stock in the base item warehouse are dropped.
        /// With rows selected but none failed it shows NoFailedRowSelected, and with nothing
        /// selected it shows NoRowSelected.
        /// </summary>
        private void OnInventoryTransferButtonPressed()
        {
            List<string> batchNumbers = new List<string>();
            List<string> bookingCodes = new List<string>();
            BxDictionary<string, decimal> quantitiesByBatchNumber = new BxDictionary<string, decimal>();

            SelectedRows selectedRows = myGridPDCManagingRejectedBatchPDCTransactions.AsGridRows.SelectedRows;
            if (selectedRows.Count > 0)
            {
                // Passing false for doIfSuccess keeps only failed rows.
                GetQuantitiesByBatchNumbersGetBookingCodes(batchNumbers, bookingCodes, quantitiesByBatchNumber, selectedRows, false);

                if (batchNumbers.Count > 0)
                {
                    BxDictionary<string, KeyValuePair<decimal, decimal> > dic = GetQuantitiesAllFailedQuantitiesByItemCodeAndBatchNumbers(myChosenItem.ValueAsString, quantitiesByBatchNumber);

                    // Batches to drop are collected first and removed after the loop, so dic is
                    // not changed while its keys are being enumerated.
                    List<string> bnToRemove = new List<string>();
                    foreach (string bn in dic.Keys)
                    {
                        // One stock query per batch in the base item warehouse. Its rows are
                        // summed, and a total of 0 or less drops the batch; rows of 5 and -5 give
                        // 0, so that batch is not offered for transfer.
                        ObneTecDataSet.BatchNumbersDataTable dt = App.BLLModulesManager.GetBLLModule().BatchNumbersQueryByItemCodeAndBatchNumberAndWarehouse(App.DBConnectionParams, myChosenItem.ValueAsString, bn, myBaseItemWarehouse.ValueAsString, false, false);
                        decimal quantityInWarehouse = 0;
                        foreach (ObneTecDataSet.BatchNumbersRow br in dt)
                        {
                            quantityInWarehouse += br.QuantitySBO;
                        }
                        if (quantityInWarehouse <= 0M)
                            bnToRemove.Add(bn);
                    }
                    foreach (string bn in bnToRemove)
                    {
                        dic.Remove(bn);
                    }
                    // With no batch left the error is shown and the transfer form is not opened.
                    if (!(dic.Count > 0))
                    {
                        App.ShowErrorText(L.ThereIsNoStockInForItemFormat(myBaseItemWarehouse.ValueAsString, myChosenItem.ValueAsString));
                        return;
                    }

                    // The child form gets the booking codes, the item code and name, the remaining
                    // batch pairs and both warehouse codes, and this form is set as its parent.
                    App.ServiceManager.UIFactory.NewFrm_InventoryTransferForRejectedBatchedPDCTransactions(bookingCodes, myChosenItem.ValueAsString, myChosenItem.RightValueAsString, dic, myProductionWarehouse.ValueAsString, myBaseItemWarehouse.ValueAsString).ParentForm = this;
                }
                else
                    App.ShowErrorText(L.NoFailedRowSelected);
            }
            else
                App.ShowErrorText(L.NoRowSelected);
        }

        /// <summary>
        /// Collects, from the selected main-grid rows whose success flag equals doIfSuccess, the
        /// distinct batch numbers, the distinct booking codes and the summed quantity per batch. It
        /// appends to the caller's collections and skips negative row numbers.
        /// </summary>
        private void GetQuantitiesByBatchNumbersGetBookingCodes(List<string> batchNumbers, List<string> bookingCodes, BxDictionary<string, decimal> quantitiesByBatchNumber, SelectedRows selRows, bool doIfSuccess)
        {
            foreach (int rownum in selRows)
            {
                if (rownum < 0)
                    continue;

                // Values are read by row number from the grid's data table, not from the dataset
                // rows behind DataRowsByItemCode.
                bool r = BxCoreUtility.BoolParse(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.InventoryProcessSuccessTransColumn.ColumnName.Substring(5), rownum));
                if (r == doIfSuccess)
                {
                    string bookingCode = BxCoreUtility.ToString(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.PDCBookingTransColumn.ColumnName.Substring(5), rownum));
                    string bn = BxCoreUtility.ToString(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.BatchNumberTransColumn.ColumnName.Substring(5), rownum));
                    // On HANA the batch number is upper-cased first, so "b1" and "B1" from
                    // different rows become one list entry and one sum.
                    if (BxCoreUtility.DBTYPE_HANA)
                        bn = bn.ToUpper();
                    // Example: selected rows B1 with 3, B1 with 2 and B2 with 4 give batch numbers
                    // B1 and B2, with quantities B1 5 and B2 4.
                    if (!batchNumbers.Contains(bn))
                        batchNumbers.Add(bn);
                    decimal q = BxCoreUtility.ToDecimal(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.QuantityTransColumn.ColumnName.Substring(5), rownum));

                    // ha ugyanabban az időben egy tételt egynek küldenek el visszautasításra, az pedig kis darabokra lesz bontva, ez adja össze őket.
                    if (!quantitiesByBatchNumber.ContainsKey(bn))
                        quantitiesByBatchNumber.Add(bn, q);
                    else
                        quantitiesByBatchNumber[bn] += q;

                    if (!bookingCodes.Contains(bookingCode))
                        bookingCodes.Add(bookingCode);
                }
            }
        }

        /// <summary>
        /// Undo works on successful rows, the opposite of the other actions, and opens the batch
        /// issue undo form with the production warehouse. With rows selected but none successful it
        /// shows NoSuccessfulRowSelected.
        /// </summary>
        private void OnUndoButtonPressed()
        {
            List<string> batchNumbers = new List<string>();
            List<string> bookingCodes = new List<string>();
            BxDictionary<string, decimal> quantitiesByBatchNumber = new BxDictionary<string, decimal>();

            SelectedRows selectedRows = myGridPDCManagingRejectedBatchPDCTransactions.AsGridRows.SelectedRows;
            if (selectedRows.Count > 0)
            {
                // Passing true for doIfSuccess keeps only successful rows.
                GetQuantitiesByBatchNumbersGetBookingCodes(batchNumbers, bookingCodes, quantitiesByBatchNumber, selectedRows, true);
               
                if (batchNumbers.Count > 0)
                {
                    BxDictionary<string, KeyValuePair<decimal, decimal> > dic = GetQuantitiesAllFailedQuantitiesByItemCodeAndBatchNumbers(myChosenItem.ValueAsString, quantitiesByBatchNumber);
                    
                    App.ServiceManager.UIFactory.NewFrm_UndoingBatchIssues(bookingCodes, myChosenItem.ValueAsString, myChosenItem.RightValueAsString, dic, myProductionWarehouse.ValueAsString).ParentForm = this;
                }
                else
                    App.ShowErrorText(L.NoSuccessfulRowSelected);
            }
            else
                App.ShowErrorText(L.NoRowSelected);
        }

        /// <summary>
        /// Batch number change uses failed rows of one batch only. The first failed row's batch
        /// number becomes newBatchNumber, and later failed rows with a different batch number,
        /// compared ignoring case, are skipped. Example: selected failed rows B1, b1 and B2 keep B1
        /// and b1 and ignore B2.
        /// </summary>
        private void OnBatchNumberChangeButtonPressed()
        {
            List<string> bookingCodes = new List<string>();
            // This dictionary uses the shared comparer, which treats keys differing only in letter
            // case as the same, so B1 and b1 add up under the key seen first.
            BxDictionary<string, decimal> quantitiesByBatchNumber = new BxDictionary<string, decimal>(BxCoreUtility.DictionaryEqualityComparer);

            string newBatchNumber = null;

            SelectedRows selectedRows = myGridPDCManagingRejectedBatchPDCTransactions.AsGridRows.SelectedRows;
            if (selectedRows.Count > 0)
            {
                foreach (int rownum in selectedRows)
                {
                    if (rownum < 0)
                        continue;

                    bool inventoryProcessSuccess = BxCoreUtility.BoolParse(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.InventoryProcessSuccessTransColumn.ColumnName.Substring(5), rownum));
                    if (!inventoryProcessSuccess) //hibás
                    {
                        string bookingCode = BxCoreUtility.ToString(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.PDCBookingTransColumn.ColumnName.Substring(5), rownum));
                        string bn = BxCoreUtility.ToString(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.BatchNumberTransColumn.ColumnName.Substring(5), rownum));
                        if (newBatchNumber == null)
                            newBatchNumber = bn;
                        else if (string.Compare(newBatchNumber, bn, true, CultureInfo.InvariantCulture) != 0)
                            continue;

                        decimal q = BxCoreUtility.ToDecimal(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.QuantityTransColumn.ColumnName.Substring(5), rownum));

                        // ha ugyanabban az időben egy tételt egynek küldenek el visszautasításra, az pedig kis darabokra lesz bontva, ez adja össze őket.
                        if (!quantitiesByBatchNumber.ContainsKey(bn))
                            quantitiesByBatchNumber.Add(bn, q);
                        else
                            quantitiesByBatchNumber[bn] += q;

                        if (!bookingCodes.Contains(bookingCode))
                            bookingCodes.Add(bookingCode);
                    }
                }
                // newBatchNumber stays null only when no selected row failed, and it is also
                // passed on to the change form.
                if (newBatchNumber != null)
                {
                    BxDictionary<string, KeyValuePair<decimal, decimal>> dic = GetQuantitiesAllFailedQuantitiesByItemCodeAndBatchNumbers(myChosenItem.ValueAsString, quantitiesByBatchNumber);

                    App.ServiceManager.UIFactory.NewFrm_BatchNumberChange(bookingCodes, myChosenItem.ValueAsString, myChosenItem.RightValueAsString, dic, myProductionWarehouse.ValueAsString, newBatchNumber).ParentForm = this;
                }
                else
                    App.ShowErrorText(L.NoFailedRowSelected);
            }
            else
                App.ShowErrorText(L.NoRowSelected);
        }

        /// <summary>
        /// Collects failed rows as GetQuantitiesByBatchNumbersGetBookingCodes does with doIfSuccess
        /// false, but without upper-casing batch numbers on HANA. It then opens the
        /// missing-quantity receipt form with the production warehouse.
        /// </summary>
        private void OnReceiptButtonPressed()
        {
            List<string> batchNumbers = new List<string>();
            List<string> bookingCodes = new List<string>();
            BxDictionary<string, decimal> quantitiesByBatchNumber = new BxDictionary<string, decimal>();

            SelectedRows selectedRows = myGridPDCManagingRejectedBatchPDCTransactions.AsGridRows.SelectedRows;
            if (selectedRows.Count > 0)
            {
                foreach (int rownum in selectedRows)
                {
                    if (rownum < 0)
                        continue;

                    bool inventoryProcessSuccess = BxCoreUtility.BoolParse(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.InventoryProcessSuccessTransColumn.ColumnName.Substring(5), rownum));
                    if (!inventoryProcessSuccess) //hibás
                    {

                        string bookingCode = BxCoreUtility.ToString(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.PDCBookingTransColumn.ColumnName.Substring(5), rownum));
                        string bn = BxCoreUtility.ToString(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.BatchNumberTransColumn.ColumnName.Substring(5), rownum));
                        if (!batchNumbers.Contains(bn))
                            batchNumbers.Add(bn);
                        decimal q = BxCoreUtility.ToDecimal(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.QuantityTransColumn.ColumnName.Substring(5), rownum));

                        // ha ugyanabban az időben egy tételt egynek küldenek el visszautasításra, az pedig kis darabokra lesz bontva, ez adja össze őket.
                        if (!quantitiesByBatchNumber.ContainsKey(bn))
                            quantitiesByBatchNumber.Add(bn, q);
                        else
                            quantitiesByBatchNumber[bn] += q;
                        if (!bookingCodes.Contains(bookingCode))
                            bookingCodes.Add(bookingCode);
                    }
                }
                if (batchNumbers.Count > 0)
                {
                    BxDictionary<string, KeyValuePair<decimal, decimal>> dic = GetQuantitiesAllFailedQuantitiesByItemCodeAndBatchNumbers(myChosenItem.ValueAsString, quantitiesByBatchNumber);

                    App.ServiceManager.UIFactory.NewFrm_ReceiptOfMissingQuantities(bookingCodes, myChosenItem.ValueAsString, myChosenItem.RightValueAsString, dic, myProductionWarehouse.ValueAsString).ParentForm = this;
                }
                else
                    App.ShowErrorText(L.NoFailedRowSelected);
            }
            else
                App.ShowErrorText(L.NoRowSelected);
        }

        /// <summary>
        /// Reprocesses the PDC bookings of the selected failed rows one by one, then reloads. The
        /// progress bar first shows a single step while the codes are collected, then restarts with
        /// one step per booking. The finally block stops it on every path, including the
        /// no-selection error.
        /// </summary>
        private void OnPDCRedoButtonPressed()
        {
            try
            {
                App.StartProgressBar(L.PDCRedo, 1);

                List<string> bookingCodes = new List<string>();

                SelectedRows selectedRows = myGridPDCManagingRejectedBatchPDCTransactions.AsGridRows.SelectedRows;
                if (selectedRows.Count > 0)
                {
                    foreach (int rownum in selectedRows)
                    {
                        if (rownum < 0)
                            continue;

                        bool inventoryProcessSuccess = BxCoreUtility.BoolParse(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.InventoryProcessSuccessTransColumn.ColumnName.Substring(5), rownum));
                        if (!inventoryProcessSuccess) //hibás
                        {
                            string bookingCode = BxCoreUtility.ToString(myGridPDCManagingRejectedBatchPDCTransactions.AsGridDataTable.GetValue(ObneTecDataSet.Me.PDCManagingRejectedBatchPDCTransactions.PDCBookingTransColumn.ColumnName.Substring(5), rownum));
                            if (!bookingCodes.Contains(bookingCode))
                                bookingCodes.Add(bookingCode);
                        }
                    }

                    App.StopProgressBar();
                    App.StartProgressBar(L.PDCRedo, bookingCodes.Count);

                    string errorText = null;
                    List<string> alreadyProcesseds = new List<string>();
                    foreach (string bookingCode in bookingCodes)
                    {
                        ObneTecDataSet.PDCBookingRow booking = App.BLLModulesManager.GetBLLModule().PDCBookingGetByCode(App.DBConnectionParams, bookingCode);

                        // Bookings whose inventory process state is already IPDone are not
                        // reprocessed; their codes are listed together in one blue message.
                        if (booking.InventoryProcessState != ObneTecDataSet.VVPDCProcessStateEnum.IPDone)
                        {
                            // errorText is passed by reference to every PDCBookingProcess call and
                            // is not reset between bookings; it is shown once, after the reload.
                            App.BLLModulesManager.GetPDCBLLModule().PDCBookingProcess(App.DBConnectionParams, booking, ref errorText, (new global::ValmeTor.BusinessServiceFramework.BxPPSBSMRP(App.DIApplication as BxPPSIDICore)).FreeAllocationsForOperation, 1, 1000);
                        }
                        else
                            alreadyProcesseds.Add(booking.Code);
                        App.IncrementProgressBar();
                    }
                    if (alreadyProcesseds.Count > 0)
                        App.ShowBlueText(L.TheseBookingsWereAlreadyProcessedFormat(string.Join(", ", alreadyProcesseds.ToArray())));

                    // Reload runs even when no booking was processed, for example when every
                    // selected row was successful and bookingCodes is empty. Through FillMainGrid
                    // it also clears the item summary.
                    Reload();

                    // The error text, if any, is shown only after the grids have been reloaded.
                    if (!BxCoreUtility.IsEmpty(errorText))
                        App.ShowErrorText(errorText);
                }
                else
                    App.ShowErrorText(L.NoRowSelected);
            }
            finally
            {
                App.StopProgressBar();
            }
        }
    }
}
