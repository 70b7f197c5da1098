/*
 * Implements the "received products" step of a shop-floor data-collection booking wizard. It lets
 * the operator pick a product line of the current production order operation, enter a quantity for
 * it and, for serial- or batch-managed items, scan numbers into a second grid. When the folder
 * opens, Event_FormOpened works out completed and rejected fractions from the booking row, and the
 * nested Grd_IssuedProducts grid is filled from production order lines, or refilled from
 * quantities entered earlier. Scans and edits then go through the Event_* handlers. These keep the
 * serial/batch grid, the quantity field and the products grid's per-booking and all-operation
 * columns in step. The mySBNItemTotal* fields carry totals between these updates. Pressing Next
 * checks the serial/batch amounts and the totals against plan before handing over to the wizard.
 */
using System;
using System.Collections.Generic;
using BxLib;
using BxLibCore;
using SAPbouiCOM;
using BxPPSDataSets;
using static BxPPSDataSets.BxPPSDataSet;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using ValmeTor;
using BxPPSDALModules;
using System.Windows.Forms;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// A wizard folder with two grids: products on the left, serial/batch numbers below the entry
    /// fields. ContainerForm.Wizard supplies the PDC booking row that every quantity here is
    /// derived from.
    /// </summary>
    public class Fdr_PDCWizardReceivedProductsQuantities : Fdr_PDCWizardBase
    {
        public const string FOLDER_ID = "BXFDRRECPR";
        /// <summary>
        /// UID_GRDSERIALBATCH and UID_BTREMOVESERBATNUMBER are the keys that OnItemPressed uses to
        /// route clicks. The quantity, batch quantity and serial/batch number UIDs are passed to
        /// AddLabeledEditText twice, once as item UID and once as binding name, so renaming one
        /// changes both.
        /// </summary>
        public const string UID_GRDSERIALBATCH = "BXGRDSBNPR";
        public const string UID_BTREMOVESERBATNUMBER = "BXPPSREMSB";
        public const string UID_CURRENTPOSTINGCODE = "CURPOSCOD";
        public const string UID_QUANTITY = "BXPPSQTY";
        public const string UID_BATCHQUANTITY = "BXPPSBQ1";
        /// <summary>
        /// Also used as the user data source name created in InitializeComponent, which the
        /// checkbox is then bound to.
        /// </summary>
        public const string UID_ISREJECTED = "BXPPSISRJ";
        public const string UID_SBNUMBER = "BXPPSSB1";
        protected bool myRightKeyHasBeenPressed;

        /// <summary>
        /// Product selection fields. The object entry field is where a product ID is scanned or
        /// typed. Code and name are display-only and are filled from the production order line, or
        /// from the order itself.
        /// </summary>
        protected BxLib.BxLabeledItem myProductItemObjEntry;
        protected BxLib.BxLabeledItem myProductItemCode;
        protected BxLib.BxLabeledItem myProductItemName;

        /// <summary>
        /// Serial/batch entry fields. They stay null until InitializeComponent runs, so no handler
        /// may run before it.
        /// </summary>
        protected BxLib.BxLabeledItem mySerialBatchNumber = null;
        protected BxLib.BxLabeledItem myQuantity = null;
        protected BxLib.BxLabeledItem myBatchQuantity = null;
        protected BxLib.BxLabeledItem myIsRejected = null;

        /// <summary>
        /// Read-only fields that show the booking row. They are created only by AddDebugFields, so
        /// DisplayOperationQuantities needs AddDebugFields to have run first.
        /// </summary>
        protected BxLib.BxLabeledItem myPostingCodeEditText;
        protected BxLib.BxLabeledItem myPostingDateEditText;
        protected BxLib.BxLabeledItem myPostingTimeEditText;
        protected BxLib.BxLabeledItem myCompletedQtyEditText;
        protected BxLib.BxLabeledItem myRejectedQtyEditText;
        protected BxLib.BxLabeledItem myMachineDurationEditText;
        protected BxLib.BxLabeledItem myPersonDurationEditText;
        /// <summary>
        /// The products grid and the serial/batch grid are built in InitializeComponent and exposed
        /// read-only through the properties below.
        /// </summary>
        protected Grd_IssuedProducts myProductsGrid;
        protected Grd_SerialAndBatchNumbers mySBNumberGrid;
        /// <summary>
        /// Tells the wizard base which grid UID comes first in this folder; it is the products
        /// grid.
        /// </summary>
        public override String GetFirstGridUID()
        {
            return Grd_IssuedProducts.UID_GRIDPRODUCTSQUANTITIES;
        }

        public Grd_IssuedProducts ProductsGrid
        {
            get
            {
                return myProductsGrid;
            }
        }
        public Grd_SerialAndBatchNumbers SBNumberGrid
        {
            get
            {
                return mySBNumberGrid;
            }
        }

        /// <summary>
        /// Completed and rejected totals of the selected item in the serial/batch grid, both
        /// starting at 0.0. SetAndDisableQtyFieldToTotalBatchSerial refreshes them, and
        /// RecalculateQtyCellsInProductsGrid reads the rejected one. The order in which those two
        /// are called therefore matters.
        /// </summary>
        protected decimal mySBNItemTotalCompletedQuantity = new Decimal(0, 0, 0, false, 1);
        protected decimal mySBNItemTotalRejectedQuantity = new Decimal(0, 0, 0, false, 1);

        public Fdr_PDCWizardReceivedProductsQuantities(BxLib.BxApplication app, BxLib.BxTabStrip parent)
            : base(app, parent, BxPPSLocalization.L.ReceivedProducts, FOLDER_ID, 20)
        {
        }

        /// <summary>
        /// Builds two half-width boxes of disabled fields that mirror the booking row: quantities
        /// and durations in the first, posting date, time and code in the second. boxStacksByItem
        /// is passed into both layout conditions, so the two boxes share the same stacking
        /// position.
        /// </summary>
        protected void AddDebugFields(int boxStacksByItem)
        {
            BxItemBox productQtyDebugInfoItemBox = new BxLib.BxItemBox(
                (BxApplication)this.App,
                (BxUIComponent)this,
                false,
                false,
                0.5,
                new BxLib.BxLayoutConditions(boxStacksByItem, true, 5, false));
            BxLabeledItem labeledItem;
            // Each field is assigned to its member and to labeledItem in one statement, so the
            // next line can disable the field that was just created.
            this.myCompletedQtyEditText = labeledItem =
                productQtyDebugInfoItemBox.AddLabeledItemForDataTableColumn(
                BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn,
                0U, 0U);
            labeledItem.Enable = false;
            this.myRejectedQtyEditText = labeledItem =
                productQtyDebugInfoItemBox.AddLabeledItemForDataTableColumn(
                BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn,
                0U, 0U);
            labeledItem.Enable = false;
            // The two duration fields get a fixed width of 140. DisplayOperationQuantities later
            // puts the booking's time unit in their value-selector caption.
            this.myMachineDurationEditText = labeledItem =
                productQtyDebugInfoItemBox.AddLabeledItemForDataTableColumn(
                BxPPSDataSet.Me.PDCBooking.ConvertedMachineDurationTransColumn,
                140U, 0U, BxPPSLocalization.L.MachineDuration);
            labeledItem.Enable = false;
            this.myPersonDurationEditText = labeledItem =
                productQtyDebugInfoItemBox.AddLabeledItemForDataTableColumn(
                BxPPSDataSet.Me.PDCBooking.ConvertedPersonDurationTransColumn,
                140U, 0U, BxPPSLocalization.L.PersonDuration);
            labeledItem.Enable = false;

            //second debug item-box (transactional fields)
            productQtyDebugInfoItemBox = new BxLib.BxItemBox(
                (BxApplication)this.App,
                (BxUIComponent)this,
                false,
                false,
                0.5,
                new BxLib.BxLayoutConditions(boxStacksByItem, false, 5, true));

            this.myPostingDateEditText = labeledItem =
                productQtyDebugInfoItemBox.AddLabeledItemForDataTableColumn(
                BxPPSDataSet.Me.PDCBooking.PostingDateColumn,
                0U, 0U);
            labeledItem.Enable = false;

            this.myPostingTimeEditText = labeledItem =
               productQtyDebugInfoItemBox.AddLabeledItemForDataTableColumn(
               BxPPSDataSet.Me.PDCBooking.PostingTimeColumn,
               0U, 0U);
            labeledItem.Enable = false;

            // The posting code is shown as a combo box of the posting code valid values. It is
            // bound to a user data source instead of a table column, so DisplayOperationQuantities
            // can set it as an integer.
            this.myPostingCodeEditText = labeledItem =
                productQtyDebugInfoItemBox.AddLabeledComboBox(
                BxPPSLocalization.L.CurrentPostingCode, UID_CURRENTPOSTINGCODE, 0U,
                VVPDCPostingCode.Me);
            labeledItem.Enable = false;

            // The data source and the binding are created only when the form is built in code. A
            // form loaded from SRF is expected to carry them already, and creating them again
            // there is skipped.
            if (!this.ContainerForm.LoadedFromSRF)
            {
                this.ContainerForm.CreateUserDataSource(
                    UID_CURRENTPOSTINGCODE, BoDataType.dt_SHORT_TEXT, 100
                );
                this.myPostingCodeEditText.DataEntryAsComboBox.DataBind.SetBound(
                    true, null, UID_CURRENTPOSTINGCODE
                );
            }
        }

        /// <summary>
        /// Lays out the folder in this order: the products grid, an item box with the product and
        /// serial/batch entry fields, the serial/batch grid, and a button box. The visible row
        /// counts of both grids drop by one when the 800x600 layout option is on. When serial/batch
        /// PDC is switched off in either the config service or the module settings, the
        /// serial/batch controls are moved to pane -1 instead of being left out. That keeps every
        /// member non-null for the handlers.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            // first item box column

            myProductsGrid = new Grd_IssuedProducts(
                App,
                 this,
                new BxLib.BxLayoutConditions(11, true, 5, false), App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled ? 7 : 8,
                 ContainerForm.Wizard);
            this.myProductsGrid.SelectionMode = BoMatrixSelect.ms_Auto;

            // second item box column



            BxItemBox itemBox = new BxLib.BxItemBox((BxApplication)this.App, (BxUIComponent)this, false, false, 0.5, new BxLib.BxLayoutConditions(9, false, 5, true));
            this.myProductItemObjEntry = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductionOrderProductLineIDColumn, 0U, 0U, true);
            this.myProductItemCode = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductCodeColumn, 0U, 0U, !App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled);
            this.myProductItemCode.Enable = false;
            this.myProductItemName = itemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductNameTransColumn, 0U, 0U, !App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled);
            this.myProductItemName.Enable = false;
            this.myQuantity = itemBox.AddLabeledEditText(BxPPSLocalization.L.Quantity, UID_QUANTITY, 0x100U, 0U, UID_QUANTITY, null, BxDataType.FLOAT, 0x12, true);
            this.mySerialBatchNumber = itemBox.AddLabeledEditText(BxPPSLocalization.L.SerialBatchNumber, UID_SBNUMBER, 0U, 0U, UID_SBNUMBER, null, BxDataType.ALPHANUMERIC_STRING, 20, true);
            this.myBatchQuantity = itemBox.AddLabeledEditText(BxPPSLocalization.L.BatchQuantity, UID_BATCHQUANTITY, 0x100U, 0U, UID_BATCHQUANTITY, null, BxDataType.FLOAT, 0x12, true);

            if (!this.ContainerForm.LoadedFromSRF)
            {
                this.ContainerForm.CreateUserDataSource(
                    UID_ISREJECTED, BoDataType.dt_SHORT_TEXT, 1
                );
            }
            this.myIsRejected = itemBox.AddLabeledCheckbox(BxPPSLocalization.L.IsRejected, UID_ISREJECTED, true);
            this.myIsRejected.DataEntryAsCheckBox.DataBind.SetBound(true, null, UID_ISREJECTED);

            //SerialBatchNumberGrid

            this.mySBNumberGrid = new Grd_SerialAndBatchNumbers(App, this,
                new BxLib.BxLayoutConditions(11, true, 5, false), UID_GRDSERIALBATCH, App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled ? 4 : 5, true);
            this.mySBNumberGrid.SelectionMode = BoMatrixSelect.ms_Auto;

            //RemoveSerialBatchNumberButton

            itemBox = new BxLib.BxItemBox((BxApplication)this.App, (BxUIComponent)this, false, false, 0.5, new BxLib.BxLayoutConditions(9, false, 5, false));

            BxPushButtonGroup pushButtonGroup = new BxLib.BxPushButtonGroup((BxApplication)App, (BxUIComponent)itemBox, 2, System.Windows.Forms.HorizontalAlignment.Left);
            if (App.ServiceManager.ConfigService.IsSerialBatchPDCEnabled && ValmeTor.ModuleSettings.PDCSerialBatchEnabled)
                pushButtonGroup.AddBig(UID_BTREMOVESERBATNUMBER, BxPPSLocalization.L.RemoveSerialBatchNumber);
            else // hide serial batch entry fields
            {
                mySerialBatchNumber.LabelItem.FromPane = -1;
                mySerialBatchNumber.LabelItem.ToPane = -1;
                mySerialBatchNumber.DataEntryItem.FromPane = -1;
                mySerialBatchNumber.DataEntryItem.ToPane = -1;
                myBatchQuantity.DataEntryItem.FromPane = -1;
                myBatchQuantity.DataEntryItem.ToPane = -1;
                myBatchQuantity.LabelItem.FromPane = -1;
                myBatchQuantity.LabelItem.ToPane = -1;
                myBatchQuantity.NumberChooserButton.FromPane = -1;
                myBatchQuantity.NumberChooserButton.ToPane = -1;
                myIsRejected.DataEntryItem.FromPane = -1;
                myIsRejected.DataEntryItem.ToPane = -1;
                myIsRejected.LabelItem.FromPane = -1;
                myIsRejected.LabelItem.ToPane = -1;
                mySBNumberGrid.FromPane = -1;
                mySBNumberGrid.ToPane = -1;
            }
        }

        /// <summary>
        /// Sets the editability of the serial/batch number field and of the batch quantity field
        /// separately. Serial-numbered items pass false for the quantity, because each serial
        /// number counts as one unit.
        /// </summary>
        protected void SetSerialBatchFieldsEnabled(Boolean sbNumberFieldEnabled, Boolean quantityFieldEnabled)
        {
            mySerialBatchNumber.Enable = sbNumberFieldEnabled;
            myBatchQuantity.Enable = quantityFieldEnabled;
        }

        /// <summary>
        /// The base handler runs first. The serial/batch amount check must pass before the
        /// over-plan warning is shown, and only if the user accepts that warning does the wizard go
        /// on to OnProductQuantitiesEntered.
        /// </summary>
        public override void OnNextButtonPressed()
        {
            base.OnNextButtonPressed();
            if (!CheckSerialBatchNumberAmounts())
                return;
            if (myProductsGrid.CheckTotalQuantitiesWarning())
                ContainerForm.Wizard.OnProductQuantitiesEntered(ContainerForm);
        }

        /// <summary>
        /// For each products-grid row whose item is serial- or batch-managed, compares the
        /// serial/batch grid total for that item code with the row's planned quantity for this
        /// booking. For example, if the plan is 5 and three serials are scanned, it shows the error
        /// text and a message with code, ID and required quantity, then returns false. Non-managed
        /// rows are skipped, and an empty grid returns true.
        /// </summary>
        private bool CheckSerialBatchNumberAmounts()
        {
            String itemCode, objEntry;
            Decimal plannedObjectEntryQuantity;
            for (int row = 0; row < myProductsGrid.RowCount; row++)
            {
                itemCode = myProductsGrid.GetItemCode(row);
                objEntry = myProductsGrid.GetObjEntry(row);
                if (this.IsSerialNumberedItem(itemCode) || this.IsBatchNumberedItem(itemCode))
                {
                    plannedObjectEntryQuantity = myProductsGrid.GetPlannedQuantityThisBookingForObjEntry(objEntry);
                    // The comparison is exact decimal equality, so 4.99 against 5 fails just as 3
                    // against 5 does.
                    if (mySBNumberGrid.GetTotalQuantityForItemCode(itemCode) != plannedObjectEntryQuantity)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.TheAmountOfDefinedSerialNumbersShouldBe);
                        App.MessageBox(
                            BxPPSLocalization.L.ProductItemCodeObjEntryReqQtyDoesnFormat(
                            itemCode, objEntry, plannedObjectEntryQuantity));
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Routes clicks. The remove button acts on its after-action. Grid clicks select the
        /// clicked row in the before-action, so that the after-action's GetSelected* calls read
        /// that row. The rejected checkbox re-applies the batch quantity on its after-action.
        /// </summary>
        public override void OnItemPressed(BxLib.BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction && (eventData.ItemUID == UID_BTREMOVESERBATNUMBER))
                Event_RemoveSBNButtonPressed((String)ContainerForm.GetUDSStringValue(this.mySerialBatchNumber));
            else if (eventData.ItemUID == Grd_IssuedProducts.UID_GRIDPRODUCTSQUANTITIES)
            {
                if (!eventData.BeforeAction)
                {
                    // Rows outside 0..RowCount-1, such as clicks on the header, are ignored.
                    if (eventData.Row >= 0 && eventData.Row < myProductsGrid.RowCount)
                        Event_ItemSelectedInProductsGrid(myProductsGrid.GetSelectedObjEntry());
                }
                else
                {
                    // Replaces any existing selection with just the clicked row, so at most one
                    // product is selected at a time.
                    if (eventData.Row >= 0)
                    {
                        myProductsGrid.AsGridRows.SelectedRows.Clear();
                        myProductsGrid.AsGridRows.SelectedRows.Add(eventData.Row);
                    }
                }
            }
            else if (eventData.ItemUID == UID_GRDSERIALBATCH)
            {
                if (!eventData.BeforeAction)
                {
                    // This check has only an upper bound. The product object entry and the
                    // quantity passed along are read from the entry fields, not from the clicked
                    // row.
                    if (eventData.Row < mySBNumberGrid.RowCount)
                        Event_RowSelectedInSBNGrid(
                            mySBNumberGrid.GetSelectedSBNumber(),
                            (string)ContainerForm.GetUDSStringValue(this.myProductItemObjEntry),
                            (decimal)ContainerForm.GetUDSDecimalValue(this.myQuantity)
                        );
                }
                else
                {
                    if (eventData.Row >= 0)
                    {
                        mySBNumberGrid.AsGridRows.SelectedRows.Clear();
                        mySBNumberGrid.AsGridRows.SelectedRows.Add(eventData.Row);
                    }
                }
            } else if (eventData.ItemUID == myIsRejected.DataEntryItemUniqueID && !eventData.BeforeAction) {
                Event_RejectedCheckboxChanged();
            }
        }

        /// <summary>
        /// Only before-action validations are handled. Scan handlers can set bubbleEvent.Value to
        /// false, which cancels the validation so the bad value is not accepted. The quantity
        /// handlers get no bubbleEvent and cannot reject input.
        /// </summary>
        public override void OnValidate(BxLib.BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction && eventData.ItemUID == this.myProductItemObjEntry.DataEntryItem.UniqueID)
            {
                Event_CodeScannedInPOEField(
                    (String)ContainerForm.GetUDSStringValue(this.myProductItemObjEntry),
                    bubbleEvent);
            }
            else if (eventData.BeforeAction && eventData.ItemUID == this.mySerialBatchNumber.DataEntryItem.UniqueID)
                Event_NumberScannedInSBNField(
                    (String)ContainerForm.GetUDSStringValue(this.mySerialBatchNumber), bubbleEvent);
            else if (eventData.BeforeAction && eventData.ItemUID == this.myQuantity.DataEntryItem.UniqueID)
                Event_ValueEnteredInQtyField(
                    (Decimal)ContainerForm.GetUDSDecimalValue(this.myQuantity));
            else if (eventData.BeforeAction && eventData.ItemUID == this.myBatchQuantity.DataEntryItem.UniqueID)
                Event_ValueEnteredInBatchQtyField((decimal)this.myBatchQuantity.ValueAsDecimal);
        }

        //***WIZARD EVENT HANDLERS***

        //Case EH_LOAD_COMPLETED
        public void OnLoadCompleted()
        {
            // Fills the products grid first, then clears the entry fields. SetValueForQtyField
            // enables the quantity field, so it is disabled again afterwards.
            Event_FormOpened();
            SetValueForProductItemObjEntryField("");
            SetValueForProductItemCodeAndNameFields("", "");
            SetValueForQtyField(new Decimal(0, 0, 0, false, 1));
            SetValueForSBNField("");
            this.myQuantity.Enable = false;
            // Puts the cursor in the product ID field, so the next scan lands there.
            this.myProductItemObjEntry.DataEntryItem.Click();
        }

        /// <summary>
        /// Copies posting code, date, time, completed and rejected quantity and both durations from
        /// the booking row into the debug fields. Both duration captions are set to the booking's
        /// time unit.
        /// </summary>
        protected virtual void DisplayOperationQuantities()
        {
            this.ContainerForm.SetUDSIntValue(
                this.myPostingCodeEditText, VVPDCPostingCode.ToInt(ContainerForm.Wizard.PDCBookingRow.PostingCode));

            this.ContainerForm.SetUDSDateTimeValue(
                this.myPostingDateEditText, ContainerForm.Wizard.PDCBookingRow.PostingDate);
            this.ContainerForm.SetUDSStringValue(
                this.myPostingTimeEditText, ContainerForm.Wizard.PDCBookingRow.PostingTime.SBODisplayFormat);
            this.ContainerForm.SetUDSDecimalValue(
                this.myCompletedQtyEditText, ContainerForm.Wizard.PDCBookingRow.CompletedQuantity);
            this.ContainerForm.SetUDSDecimalValue(
                this.myRejectedQtyEditText, ContainerForm.Wizard.PDCBookingRow.RejectedQuantity);

            this.ContainerForm.SetUDSDecimalValue(
                this.myMachineDurationEditText, ContainerForm.Wizard.PDCBookingRow.ConvertedMachineDurationTrans);
            this.myMachineDurationEditText.ValueSelectorAsStaticText.Caption =
                ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans;
            this.ContainerForm.SetUDSDecimalValue(
                this.myPersonDurationEditText, ContainerForm.Wizard.PDCBookingRow.ConvertedPersonDurationTrans);
            this.myPersonDurationEditText.ValueSelectorAsStaticText.Caption =
                ContainerForm.Wizard.PDCBookingRow.TimeUoMTrans;
        }

        //Case EH_FORM_OPENED
        public void Event_FormOpened()
        {
            // The fractions are the booked completed and rejected quantities divided by the
            // operation's planned in-house quantity. For example, 30 completed of 120 planned
            // gives 0.25, so a line with 8 planned in-house is proposed as 2. A planned quantity
            // of zero gives fractions of zero instead of dividing.
            Decimal inHouse = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetPlannedInHouseQuantity(
                App.DBConnectionParams, ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID);

            Decimal pct = inHouse == Decimal.Zero ?
                 Decimal.Zero : ContainerForm.Wizard.PDCBookingRow.CompletedQuantity / inHouse;
            Decimal pctRejected = inHouse == Decimal.Zero ?
                 Decimal.Zero : ContainerForm.Wizard.PDCBookingRow.RejectedQuantity / inHouse;

            // Repair quantity updates propose the full planned quantity: 1.0 completed and 0
            // rejected, whatever was booked.
            if (ContainerForm.Wizard.PDCBookingRow.PostingCode == VVPDCPostingCodeEnum.UpdateRepairQuantity)
            {
                pct = new decimal(10, 0, 0, false, 1);
                pctRejected = decimal.Zero;
            }

            InsertProductsRowsForOperationsInProductsGrid(pct, pctRejected);

            // Resized again here, after InsertProductsRowsForOperationsInProductsGrid has already
            // resized the grid from inside the fill methods.
            myProductsGrid.AutoResizeColumnsAndSetRowHeadersWidth();
        }

        /// <summary>
        /// Loads the order and its milestoned product lines for this booking. Then it either
        /// rebuilds the grid from quantities the wizard already holds, or builds it fresh from the
        /// lines plus, if milestone groups match, the main product. A fresh fill also empties the
        /// serial/batch grid. The form is frozen while the grid changes and unfrozen in finally,
        /// even if a fill throws.
        /// </summary>
        public void InsertProductsRowsForOperationsInProductsGrid(decimal completedQuantityPercent, decimal rejectedQuantityPercent)
        {
            ProductionOrdersObjectRow po = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(
                App.DBConnectionParams,
                ContainerForm.Wizard.PDCBookingRow.ProductionOrderDocEntry
                );

            ProductionOrders_LinesObjectList
                products = App.BLLModulesManager.GetProdOrderBLLModule().ProductsGetAllMilestonedForProdOrderOperationAndPDCBooking(
                App.DBConnectionParams,
                ContainerForm.Wizard.PDCBookingRow
                );

            // Start at 0.0. Only Machine bookings fill them, so for other posting codes the
            // ProductionBatchStart adjustments in the grid add or subtract nothing.
            Decimal totalCompletedBookedQuantityUpToNow = new Decimal(0, 0, 0, false, 1);
            Decimal totalRejectedBookedQuantityUpToNow = new Decimal(0, 0, 0, false, 1);
            Decimal totalCompletedBookedQuantityUpToNowByCompletedJob = new Decimal(0, 0, 0, false, 1);
            Decimal totalRejectedBookedQuantityUpToNowByCompletedJob = new Decimal(0, 0, 0, false, 1);

            // Four totals for this work center and operation: completed and rejected (the fourth
            // argument, false then true) over all bookings, and the same restricted to the Machine
            // posting code. The grid uses the difference between the all-bookings total and the
            // Machine-only total for production-batch-start lines.
            if (ContainerForm.Wizard.PDCBookingRow.PostingCode == VVPDCPostingCodeEnum.Machine)
            {
                totalCompletedBookedQuantityUpToNow = App.BLLModulesManager.GetPDCBLLModule().TotalCompletedOrRejectedQuantityBookedForWorkCenterAndOperationID(
                          App.DBConnectionParams,
                          ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                          ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID,
                          false, true, false);

                totalRejectedBookedQuantityUpToNow = App.BLLModulesManager.GetPDCBLLModule().TotalCompletedOrRejectedQuantityBookedForWorkCenterAndOperationID(
                          App.DBConnectionParams,
                          ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                          ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID,
                          true, true, false);

                totalCompletedBookedQuantityUpToNowByCompletedJob = App.BLLModulesManager.GetPDCBLLModule().TotalCompletedOrRejectedQuantityBookedForWorkCenterAndOperationIDAndPostingCode(
                        App.DBConnectionParams,
                        ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                        ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID,
                        false, true, false, VVPDCPostingCodeEnum.Machine);

                totalRejectedBookedQuantityUpToNowByCompletedJob = App.BLLModulesManager.GetPDCBLLModule().TotalCompletedOrRejectedQuantityBookedForWorkCenterAndOperationIDAndPostingCode(
                        App.DBConnectionParams,
                        ContainerForm.Wizard.PDCBookingRow.WorkCenter,
                        ContainerForm.Wizard.PDCBookingRow.ProductionOrderOperationID,
                        true, true, false, VVPDCPostingCodeEnum.Machine);
            }

            try
            {
                this.ContainerForm.Freeze();
                // Once the wizard marks quantities as entered, the grid is rebuilt from its saved
                // PDCProductQuantities table. Entered values therefore survive leaving and
                // re-entering the folder, and the serial/batch grid is kept.
                if (ContainerForm.Wizard.IsProductQuantitiesEntered)
                {

                    myProductsGrid.ReFillGrid(ContainerForm.Wizard.PDCProductQuantitiesTable,
                                        completedQuantityPercent, rejectedQuantityPercent,
                                        totalCompletedBookedQuantityUpToNow, totalRejectedBookedQuantityUpToNow);
                }
                else
                {
                    // Disassembly orders are flagged, so the grid leaves out subassembly lines and
                    // negates quantities.
                    myProductsGrid.FillGridByAndUnfinishedProducts(
                        products, completedQuantityPercent, rejectedQuantityPercent,
                        totalCompletedBookedQuantityUpToNow, totalRejectedBookedQuantityUpToNow,
                        totalCompletedBookedQuantityUpToNowByCompletedJob, totalRejectedBookedQuantityUpToNowByCompletedJob,
                        po.ProductionOrderTypeSBO == VVProductionOrderTypeEnum.Disassembly);

                    // The main product is listed only when the order's milestone group equals that
                    // of the line the wizard holds for this operation.
                    if (po.MilestoneGroup ==
                        ContainerForm.Wizard.ProductionOrdersLineForOperation.MilestoneGroup)
                    {
                        myProductsGrid.AppendGridMainProduct(po,
                            completedQuantityPercent, rejectedQuantityPercent,
                            totalCompletedBookedQuantityUpToNow, totalRejectedBookedQuantityUpToNow,
                            totalCompletedBookedQuantityUpToNowByCompletedJob, totalRejectedBookedQuantityUpToNowByCompletedJob,
                            po.ProductionOrderTypeSBO == VVProductionOrderTypeEnum.Disassembly);
                    }
                    // A fresh product list drops any scanned numbers, because they refer to the
                    // previous proposal.
                    mySBNumberGrid.Empty();
                }

            }
            finally
            {
                this.ContainerForm.UnFreeze();
            }
        }
        /// <summary>
        /// Returns false only when a production order line exists for the ID and its milestone type
        /// is none of Operations, ProductionBatchStart or MaterialByBOM. An ID with no line, such
        /// as the order's own main product ID, counts as a milestone product.
        /// </summary>
        protected bool IsMiletoneProduct(string objEntry)
        {
            ProductionOrders_LinesRow row = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(
                     App.DBConnectionParams, objEntry);

            if (row != null && row.MilestoneType != VVMilestoneTypeEnum.Operations
                && row.MilestoneType != VVMilestoneTypeEnum.ProductionBatchStart
                && row.MilestoneType != VVMilestoneTypeEnum.MaterialByBOM)
                return false;

            return true;
        }

        //Case EH_CODE_SCANNED
        public void Event_CodeScannedInPOEField(String objEntry, BxBubbleEvent bubbleEvent)
        {
            // Empty input is ignored, so tabbing out of an empty field does nothing.
            if (IsEmpty(objEntry))
                return;

            // The value is written back before any check, so the scanned ID stays visible even
            // when it is rejected.
            ContainerForm.SetUDSStringValue(this.myProductItemObjEntry, objEntry);
            if (!IsMiletoneProduct(objEntry))
            {
                App.ShowErrorText(
                     BxPPSLocalization.L.CannotSelectProductNotMilestoneDependentFormat(objEntry));
                // Cancels the validation for a non-milestone product, and also when no grid row
                // matches the ID.
                bubbleEvent.Value = false;
            }
            else if (!SelectItemInProductsGridByObjEntry(objEntry))
            {
                Exception_ItemIsNotValidProductForThisProdOrderOperation(objEntry);
                bubbleEvent.Value = false;
            }
            else
                Event_ItemSelectedInProductsGrid(objEntry);
        }
        public bool SelectItemInProductsGridByObjEntry(String objEntry)
        {
            return myProductsGrid.SelectRowByObjEntry(objEntry);
        }

        //Case EH_ITEM_SELECTED
        public void Event_ItemSelectedInProductsGrid(String objEntry)
        {
            // Runs for grid clicks and for scans. A non-milestone product only shows an error and
            // leaves the current fields untouched. Otherwise it clears the serial/batch field and
            // grid selection, syncs the ID field, and looks up code and name from the line,
            // falling back to the order. The quantity and serial/batch fields are then set up by
            // item type.
            if (IsEmpty(objEntry))
                return;
            if (!IsMiletoneProduct(objEntry))
            {
                App.ShowErrorText(
                     BxPPSLocalization.L.CannotSelectProductNotMilestoneFormat(objEntry));
            }
            else
            {
                int selectedRow = myProductsGrid.GetSelectedRows().Length != 0 ?
                    myProductsGrid.GetSelectedRows()[0] : -1;

                ClearSBNField();
                ClearSelectionInSBNGrid();

                // Compares first, so that writing the same value into the ID field does not happen
                // needlessly.
                if (GetValueFromPOEField().CompareTo(objEntry) != 0)
                    SetValueForProductItemObjEntryField(objEntry);

                string itemCode;
                string itemName;
                ProductionOrders_LinesRow productionOrdersRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, objEntry);
                if (productionOrdersRow != null)
                {
                    itemCode = productionOrdersRow.ItemNoSBO;
                    itemName = productionOrdersRow.ItemNameTrans;
                }
                else
                {
                    // With no line found, the ID is taken to be the order's own ID, that is, the
                    // main product row added by AppendGridMainProduct.
                    ProductionOrdersObjectRow productionOrders = App.BLLModulesManager.GetProdOrderBLLModule()
                        .ProdOrderGetByObjEntry(App.DBConnectionParams, objEntry);

                    itemCode = productionOrders.ItemNoSBO;
                    itemName = productionOrders.ItemNameTrans;
                }

                SetValueForProductItemCodeAndNameFields(itemCode, itemName);

                // Serial- or batch-managed items get their quantity only from scanned numbers, so
                // the quantity field shows the grid total and is locked.
                if (IsSerialOrBatchNumberedItem(itemCode))
                {
                    SetAndDisableQtyFieldToTotalBatchSerial(itemCode);
                    if (IsSerialNumberedItem(itemCode))
                    {
                        // Serial items: the batch quantity is preset to 1 and locked, and
                        // InsertBatchOrSerialNumberInSBNGrid reads that 1 for each scanned serial.
                        SetValueForBatchQtyFieldAndEnable(1, true, false);
                    }
                    else
                    {
                        SetSerialBatchFieldsEnabled(true, true);
                    }
                }
                else
                {
                    // Other items take the quantity from the grid's completed-this-booking column.
                    // It can be edited only for a text-type BOM line. A main product with no line
                    // stays locked.
                    Decimal qty = GetQtyFromProductsGrid(objEntry);

                    SetValueForQtyField(qty);
                    if (productionOrdersRow != null && productionOrdersRow.RowType == VVBOMRowTypeEnum.Text)
                        this.myQuantity.Enable = true;
                    else
                        this.myQuantity.Enable = false;
                    SetSerialBatchFieldsEnabled(false, false);
                }
               
            }
        }

        public void ClearSBNField()
        {
            ContainerForm.SetUDSStringValue(this.mySerialBatchNumber, "");
        }

        public void ClearSelectionInSBNGrid()
        {
            mySBNumberGrid.AsGridRows.SelectedRows.Clear();
        }
        public void SetValueForProductItemObjEntryField(String objEntry)
        {
            ContainerForm.SetUDSStringValue(this.myProductItemObjEntry, objEntry);
        }
        public String GetProductItemCode()
        {
            return myProductItemCode.ValueAsString;
        }
        public void SetValueForProductItemCodeAndNameFields(String itemCode, String itemName)
        {
            ContainerForm.SetUDSStringValue(this.myProductItemCode, itemCode);
            ContainerForm.SetUDSStringValue(this.myProductItemName, itemName);
        }
        /// <summary>
        /// Reads the item master each time it is called. A true from either management flag routes
        /// the item to the scanning path.
        /// </summary>
        public bool IsSerialOrBatchNumberedItem(String item)
        {
            ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);
            return itemRow.ManageBatchNumbersSBO || itemRow.ManageSerialNumbersSBO;
        }
        /// <summary>
        /// Resets the quantity to 0.0 and locks it.
        /// </summary>
        public void ClearAndDisableQtyField()
        {
            ContainerForm.SetUDSDecimalValue(this.myQuantity, new Decimal(0, 0, 0, false, 1));
            this.myQuantity.Enable = false;
        }
        public Decimal GetQtyFromProductsGrid(String objEntry)
        {
            return this.myProductsGrid.GetCompletedQuantityThisBookingForObjEntry(objEntry);
        }
        /// <summary>
        /// Also enables the field as a side effect. Callers that want it locked must disable it
        /// afterwards, as OnLoadCompleted does.
        /// </summary>
        public void SetValueForQtyField(Decimal val)
        {
            this.myQuantity.Enable = true;
            ContainerForm.SetUDSDecimalValue(this.myQuantity, val);
        }
        /// <summary>
        /// Enables the fields before writing the value; the value is read later by
        /// InsertBatchOrSerialNumberInSBNGrid.
        /// </summary>
        public void SetValueForBatchQtyFieldAndEnable(Decimal val,
            Boolean sbNumberFieldEnabled, Boolean quantityFieldEnabled)
        {
            this.SetSerialBatchFieldsEnabled(sbNumberFieldEnabled, quantityFieldEnabled);
            ContainerForm.SetUDSDecimalValue(this.myBatchQuantity, val);
        }
        //Case EH_NUMBER_SCANNED
        public void Event_NumberScannedInSBNField(String num, BxBubbleEvent bubbleEvent)
        {
            // Handles a scanned serial or batch number. The number is checked against the selected
            // product's item code: numbers already in the grid are just reselected, and new ones
            // are checked and added. A number with no product selected, a serial already used in
            // another booking, or a number for an item that is neither serial- nor batch-managed
            // cancels the validation.
            if (IsEmpty(num))
                return;
            ContainerForm.SetUDSStringValue(this.mySerialBatchNumber, num);

            String productObjEntry = GetValueFromPOEField();
            if (IsEmpty(productObjEntry))
            {
                Exception_InconsistentState(BxPPSLocalization.L.NoProductSelected);
                bubbleEvent.Value = false;
            }
            else
            {
                String productItemCode;
                String productItemName;

                // Code and name are resolved from the ID field through the order module, not from
                // the grid row.
                App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderProductGetProductCodeAndNameForBxID(
                    App.DBConnectionParams, productObjEntry, out productItemCode, out productItemName);

                // If the number is already listed for this item, the scan only reselects it,
                // re-selects the product row and refreshes code and name; nothing is added.
                if (SelectNumberInSBNGrid(num, productItemCode))
                {
                    SelectItemInProductsGridByObjEntry(productObjEntry);
                    SetValueForProductItemCodeAndNameFields(productItemCode, productItemName);
                }
                else
                {
                    // The current checkbox state is captured before insertion, so each new number
                    // is stored as completed or rejected as the checkbox reads at scan time.
                    bool isRejected = this.GetIsRejected();
                    if (IsSerialNumberedItem(productItemCode))
                    {
                        // Any recorded usage of the serial number for this item, in any booking,
                        // blocks the scan.
                        if (this.IsSerialNumberUsedInAnotherJobCompletedBooking(num, productItemCode))
                        {
                            Exception_SerialNumberUsedInAnotherJobCompletedBooking(num);
                            bubbleEvent.Value = false;
                        }
                        else
                        {
                            // Refuses the scan once the grid row count reaches the planned
                            // quantity for this booking. For a plan of 3 with three rows in the
                            // grid, a fourth serial is refused. The count covers every row in the
                            // serial/batch grid. The early return leaves bubbleEvent untouched, so
                            // the validation is not cancelled.
                            if (myProductsGrid.GetPlannedQuantityThisBookingForObjEntry(GetValueFromPOEField())
                                <= mySBNumberGrid.RowCount)
                            {
                                App.ShowErrorText(BxPPSLocalization.L.ThereAreAtLeastTheRequiredAmountOfDefined);
                                return;
                            }

                            this.InsertSerialNumberInSBNGrid(num, productItemCode, isRejected);
                            this.SetAndDisableQtyFieldToTotalBatchSerial(productItemCode);
                            RecalculateQtyCellsInProductsGrid(productObjEntry, true);
                        }
                    }
                    else
                    {
                        if (IsBatchNumberedItem(productItemCode))
                        {
                            if (myProductsGrid.GetPlannedQuantityThisBookingForObjEntry(GetValueFromPOEField())
                                <= mySBNumberGrid.RowCount)
                            {
                                App.ShowErrorText(BxPPSLocalization.L.ThereAreAtLeastTheRequiredAmountOfDefined);
                                return;
                            }

                            // Proposes the rest of the plan as the batch quantity, floored at 0.
                            // For example, planned 10 with 6 already in the grid gives 4, and
                            // planned 10 with 12 gives 0. The field must be set before the insert,
                            // because the insert reads its value.
                            Decimal quantityPDCInInventoryUoM = (Decimal)myProductsGrid.GetPlannedQuantityThisBookingForObjEntry(productObjEntry)
                                - mySBNumberGrid.GetTotalQuantityForItemCode(productItemCode);
                            if (quantityPDCInInventoryUoM < 0)
                                quantityPDCInInventoryUoM = 0;
                            SetValueForBatchQtyFieldAndEnable(quantityPDCInInventoryUoM, true, true);

                            // Unlike the serial path, this does not recalculate the products grid.
                            // That happens when the batch quantity is confirmed in
                            // Event_ValueEnteredInBatchQtyField.
                            this.InsertBatchNumberInSBNGrid(num, productItemCode, isRejected);
                            this.SetAndDisableQtyFieldToTotalBatchSerial(productItemCode);
                        }
                        else
                        {
                            // Reached only when the item is neither serial- nor batch-managed.
                            Exception_SerialNumberNotValid(num);
                            bubbleEvent.Value = false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// True when the master data module returns a batch row for this number and item; the third
        /// lookup argument is null.
        /// </summary>
        public Boolean IsBatchNumberForItem(String num, String item)
        {
            BatchNumbersRow batchNumbersRow = App.BLLModulesManager.GetMasterDataBLLModule().BatchNumberGet(App.DBConnectionParams, num, item, null);

            return batchNumbersRow != null;
        }
        public Boolean IsSerialNumberForItem(String serialNumber, String item)
        {
            SerialNumbersRow serialNumberRow = App.BLLModulesManager.GetMasterDataBLLModule().SerialNumberGet(App.DBConnectionParams, serialNumber, item);
            return serialNumberRow != null;
        }
        /// <summary>
        /// Returns the grid's result for finding and selecting the row that matches number and
        /// item.
        /// </summary>
        public bool SelectNumberInSBNGrid(String num, String item)
        {
            return mySBNumberGrid.SelectRow(num,item);
        }
        public Decimal GetBatchQtyFromSBNGrid(String num, String item)
        {
            return mySBNumberGrid.GetQuantity(num, item);
        }
        public String GetValueFromPICField()
        {
            return (String)ContainerForm.GetUDSStringValue(this.myProductItemCode);
        }
        public String GetValueFromPOEField()
        {
            return (String)ContainerForm.GetUDSStringValue(this.myProductItemObjEntry);
        }
        public void DisplayUsageMessage(String text)
        {
            App.MessageBox(text);
        }
        public bool IsSerialNumberedItem(String item)
        {
            ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);
            return itemRow.ManageSerialNumbersSBO;
        }
        public bool IsBatchNumberedItem(String item)
        {
            ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);
            return itemRow.ManageBatchNumbersSBO;
        }
        public Boolean InsertBatchNumberInSBNGrid(String num, String item, bool isRejected)
        {
            return InsertBatchOrSerialNumberInSBNGrid(num, item, isRejected);
        }

        /// <summary>
        /// True when the usage query returns at least one row for this number and item. A null
        /// result counts as unused.
        /// </summary>
        public Boolean IsSerialNumberUsedInAnotherJobCompletedBooking(String num, String item)
        {
            PDCSerialBatchDataTable usages = App.BLLModulesManager.GetPDCBLLModule().SerialBatchNumberGetAllUsage(App.DBConnectionParams, num, item);
            return usages != null && usages.Count > 0;
        }
        public Boolean InsertSerialNumberInSBNGrid(String num, String item, bool isRejected)
        {
            return InsertBatchOrSerialNumberInSBNGrid(num, item, isRejected);
        }
        /// <summary>
        /// Writes the quantity field's value into the products grid's completed column, which also
        /// updates the all-operation completed and open columns. For serial/batch items it first
        /// reloads the quantity field from the serial/batch grid total for the item code of the
        /// product row. It then writes the rejected total held in mySBNItemTotalRejectedQuantity,
        /// so SetAndDisableQtyFieldToTotalBatchSerial must have run for that item beforehand.
        /// </summary>
        public void RecalculateQtyCellsInProductsGrid(String objEntry, Boolean isSerialBatch)
        {
            Decimal quantity = (Decimal)ContainerForm.GetUDSDecimalValue(this.myQuantity);
            Decimal quantityRejected = new Decimal(0, 0, 0, false, 1);

            if (isSerialBatch)
            {
                // The item code is resolved through the products grid row for objEntry, so the
                // product must be present in that grid.
                SetValueForQtyField(
                    mySBNumberGrid.GetTotalQuantityForItemCode(
                        myProductsGrid.GetItemCode(
                            myProductsGrid.GetRowIndexByObjEntry(objEntry))));
                quantity = GetValueFromQtyField();
                quantityRejected = mySBNItemTotalRejectedQuantity;
            }

            myProductsGrid.SetIssuedQuantityThisBookingForObjEntry(
                objEntry, quantity);

            if (isSerialBatch)
            {
                myProductsGrid.SetIssuedRejectedQuantityThisBookingForObjEntry(
                    objEntry, quantityRejected);
            }
        }

        /// <summary>
        /// Adds one row per number and item pair; a pair already present returns false and changes
        /// nothing. Unit, name and the serial flag come from the item master. The quantity is
        /// whatever the batch quantity field currently holds, so callers set that field first.
        /// </summary>
        protected Boolean InsertBatchOrSerialNumberInSBNGrid(string num, string item, bool isRejected)
        {
            // does grid already contain this sbn+item
            if (mySBNumberGrid.ContainsSBNumber(num, item))
                return false;

            String itemName;
            String inventoryUoM;
            bool serialNumbered;

            ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);
            inventoryUoM = itemRow.InventoryUOMSBO;
            itemName = itemRow.ItemNameSBO;
            serialNumbered = itemRow.ManageSerialNumbersSBO;

            this.mySBNumberGrid.InsertSBNumberRow(serialNumbered, item, itemName, num, this.myBatchQuantity.ValueAsDecimal, inventoryUoM, isRejected);
            return true;
        }

        /// <summary>
        /// Splits the serial/batch grid total for the item into completed and rejected. It keeps
        /// both in fields for later recalculation, then shows their sum, locked, in the quantity
        /// field. For example, 4 completed plus 1 rejected shows 5.
        /// </summary>
        protected void SetAndDisableQtyFieldToTotalBatchSerial(String itemCode)
        {
            mySBNItemTotalCompletedQuantity = mySBNumberGrid.GetTotalQuantityForItemCode(itemCode, false);
            mySBNItemTotalRejectedQuantity = mySBNumberGrid.GetTotalQuantityForItemCode(itemCode, true);
            Decimal totalQuantity = mySBNItemTotalCompletedQuantity + mySBNItemTotalRejectedQuantity;
            ContainerForm.SetUDSDecimalValue(
                this.myQuantity, totalQuantity
            );
            this.myQuantity.Enable = false;
        }

        protected void SetIsRejected(Boolean isRejected)
        {
            ContainerForm.SetUDSBoolValue(myIsRejected, isRejected);
        }
        protected Boolean GetIsRejected()
        {
            return ContainerForm.GetUDSBoolValue(myIsRejected);
        }

        /// <summary>
        /// Re-applying the current batch quantity stores the row again with the new rejected flag,
        /// which moves its amount between the completed and rejected totals.
        /// </summary>
        public void Event_RejectedCheckboxChanged()
        {
            Event_ValueEnteredInBatchQtyField((decimal)this.myBatchQuantity.ValueAsDecimal);
        }

        /// <summary>
        /// Stores the batch quantity and rejected flag on the grid row for the number in the field
        /// and the item code in the code field. It then refreshes the totals and pushes them into
        /// the products grid. With no number entered it shows an inconsistent-state error; a
        /// quantity that IsEmpty treats as empty is ignored.
        /// </summary>
        public void Event_ValueEnteredInBatchQtyField(Decimal batchQuantity)
        {
            String sbn = (String)ContainerForm.GetUDSStringValue(this.mySerialBatchNumber);
            if (IsEmpty(sbn))
            {
                Exception_InconsistentState(BxPPSLocalization.L.NoSerialOrBatchNumberEntered);
            }
            else
            {
                if (IsEmpty(batchQuantity))
                    return;
                string item = GetProductItemCode();
                bool isRejected = GetIsRejected();
                mySBNumberGrid.SetQuantity(sbn, item, batchQuantity, isRejected);
                // This order is required, because the recalculation below reads the rejected total
                // that this call stores.
                SetAndDisableQtyFieldToTotalBatchSerial(item);
                RecalculateQtyCellsInProductsGrid(myProductItemObjEntry.ValueAsString, true);
            }
        }

        /// <summary>
        /// Handles a typed product quantity. With no serial/batch number in the field, it is
        /// written straight to the completed column and the dependent columns. With a number, it is
        /// applied only if that number is selected in the grid and is a batch of the item;
        /// otherwise the value is ignored.
        /// </summary>
        public void Event_ValueEnteredInQtyField(Decimal qty)
        {
            String productObjEntry = GetValueFromPOEField();
            if (IsEmpty(productObjEntry))
                Exception_InconsistentState(BxPPSLocalization.L.NoProductSelected);
            else
            {
                if (IsEmpty(qty))
                    return;
                String num = GetValueFromSBNField();
                if (IsEmpty(num))
                {
                    SetQtyInProductsGrid(productObjEntry, qty);
                    // isSerialBatch is false, so this writes the quantity field value again and
                    // leaves the rejected column alone.
                    RecalculateQtyCellsInProductsGrid(productObjEntry, false);
                }
                else
                {
                    String productItemCode;
                    String productItemName;
                    App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderProductGetProductCodeAndNameForBxID(
                        App.DBConnectionParams, productObjEntry, out productItemCode, out productItemName);
                    if (IsBatchNumberSelectedInSBNGrid(num, productItemCode))
                    {
                        SetBatchQtyInSBNGrid(num, productItemCode, qty);
                        RecalculateQtyCellsInProductsGrid(productObjEntry, true);
                    }
                }
            }
        }
        public String GetValueFromSBNField()
        {
            return (String)ContainerForm.GetUDSStringValue(this.mySerialBatchNumber);
        }
        /// <summary>
        /// Requires both the grid selection and a batch master record, so a serial number never has
        /// its quantity changed this way.
        /// </summary>
        public Boolean IsBatchNumberSelectedInSBNGrid(String num, String item)
        {
            return mySBNumberGrid.IsSerialBatchSelected(num, item) && IsBatchNumberForItem(num, item);
        }
        public void SetQtyInProductsGrid(String objEntry, Decimal qty)
        {
            myProductsGrid.SetIssuedQuantityThisBookingForObjEntry(objEntry, qty);
        }
        public void SetBatchQtyInSBNGrid(String num, String item, Decimal qty)
        {
            mySBNumberGrid.SetQuantity(num, item, qty);
        }
        /// <summary>
        /// Syncs the entry fields to a clicked serial/batch row: focus moves to the number field,
        /// then the product row is selected, code and name come from the item master, and the
        /// totals are refreshed. The row's quantity and rejected flag are loaded only when exactly
        /// one row is selected. The quantity is locked for serial items and editable for batches.
        /// </summary>
        public void Event_RowSelectedInSBNGrid(String num, String productObjEntry, Decimal qty)
        {
            // Needs a product ID in the entry field, which comes from an earlier product selection
            // or scan.
            if (IsEmpty(productObjEntry))
                Exception_InconsistentState(BxPPSLocalization.L.NoBxIDEntered);
            else
            {
                this.mySerialBatchNumber.DataEntryItem.Click();

                SelectItemInProductsGridByObjEntry(productObjEntry);
                String productItemCode = myProductsGrid.GetItemCode(
                    myProductsGrid.GetRowIndexByObjEntry(productObjEntry));
                ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, productItemCode);
                SetValueForProductItemCodeAndNameFields(productItemCode, itemRow.ItemNameSBO);
                SetValueForSBNField(num);
                SetAndDisableQtyFieldToTotalBatchSerial(productItemCode);

                int[] selectedRows = this.SBNumberGrid.GetSelectedRows();
                if (selectedRows.Length == 1)
                {
                    int row = selectedRows[0];

                    if (IsSerialNumberedItem(productItemCode))
                        SetValueForBatchQtyFieldAndEnable(mySBNumberGrid.GetQuantity(row), true, false);
                    else
                        SetValueForBatchQtyFieldAndEnable(mySBNumberGrid.GetQuantity(row), true, true);
                    SetIsRejected(mySBNumberGrid.GetIsRejected(row));
                }
            }
        }

        public Decimal GetValueFromQtyField()
        {
            return (Decimal)ContainerForm.GetUDSDecimalValue(this.myQuantity);
        }
        public void SetValueForSBNField(String num)
        {
            ContainerForm.SetUDSStringValue(this.mySerialBatchNumber, num);
        }
        //Case EH_REMOVE_SBNUMBER_BUTTON_PRESSED
        public void Event_RemoveSBNButtonPressed(String sbnFieldValue)
        {
            // Removes the number in the field for the item in the code field, after an OK/Cancel
            // confirmation. The number must be selected in the grid. After removal the field is
            // cleared and the products grid quantities are recomputed from what remains.
            if (IsEmpty(sbnFieldValue))
                DisplayUsageMessage(BxPPSLocalization.L.NoSerialOrBatchNumberEntered);
            else
            {
                ContainerForm.SetUDSStringValue(this.mySerialBatchNumber, sbnFieldValue);
                String productItemCode = GetValueFromPICField();
                if (IsEmpty(productItemCode))
                    Exception_InconsistentState(BxPPSLocalization.L.NoProductSelected);
                else
                {
                    // Only a number that is selected in the grid can be removed, so the user
                    // clicks the row before pressing the button.
                    if (!IsNumberSelectedInSBNGrid(sbnFieldValue, productItemCode))
                        DisplayUsageMessage(
                            BxPPSLocalization.L.SerialOrBatchNumberNotSelectedFormat(sbnFieldValue));
                    else
                    {
                        if (GetConfirmationToRemoveNumberFromSBNGrid(sbnFieldValue, productItemCode))
                        {
                            RemoveNumberFromSBNGrid(sbnFieldValue, productItemCode);
                            this.mySerialBatchNumber.ValueAsString = (String.Empty);
                            RecalculateQtyCellsInProductsGrid(GetValueFromPOEField(), true);
                        }
                    }
                }
            }
        }
        public Boolean IsNumberSelectedInSBNGrid(String num, String item)
        {
            return mySBNumberGrid.IsSerialBatchSelected(num, item);
        }
        public Boolean GetConfirmationToRemoveNumberFromSBNGrid(String num, String item)
        {
            // The default button is the first one, so reply 1 is OK and anything else counts as
            // cancel.
            int reply = App.MessageBox(
                BxPPSLocalization.L.WantRemoveSerialOrBatchForItemFromGridFormat(num, item),
                1, BxPPSLocalization.L.Ok, BxPPSLocalization.L.Cancel);
            return (reply == 1);
        }
        public void RemoveNumberFromSBNGrid(String num, String item)
        {
            this.mySBNumberGrid.DeleteRow(num, item);
        }
        public void Exception_InconsistentState(String reason)
        {
            App.ShowErrorText(
                BxPPSLocalization.L.InconsistentStateFormat(reason));
        }
        public void Exception_ItemIsNotValidProductForThisProdOrderOperation(String item)
        {
            App.ShowErrorText(
                BxPPSLocalization.L.ItemNotValidMaterialForProductionOrderOperationFormat(
                item));
        }
        public void Exception_SerialNumberUsedInAnotherJobCompletedBooking(String num)
        {
            App.ShowErrorText(
                BxPPSLocalization.L.SerialNumberUsedInAnotherJobCompletedBookingFormat(num));
        }
        public void Exception_NumberNeitherBatchNorSerialNumber(String num)
        {
            App.ShowErrorText(
                BxPPSLocalization.L.NumberNeitherBatchNorSerialNumberFormat(num));
        }
        public void Exception_SerialNumberNotValid(String num)
        {
            App.ShowErrorText(
                   BxPPSLocalization.L.SerialNumberNotValidFormat(num));
        }

        /// <summary>
        /// Removes rows from index 0 until each grid's data table is empty, products first and
        /// serial/batch numbers second.
        /// </summary>
        internal void ClearData()
        {
            while (this.myProductsGrid.AsGridDataTable.Rows.Count > 0)
                this.myProductsGrid.AsGridDataTable.Rows.Remove(0);
            while (this.mySBNumberGrid.AsGridDataTable.Rows.Count > 0)
                this.mySBNumberGrid.AsGridDataTable.Rows.Remove(0);
        }

        //***GRIDS***
        public class Grd_IssuedProducts : Grd_PDCQuantitiesBaseFolders
        {
            /// <summary>
            /// Products grid of this folder. Its rows are order lines plus, optionally, the main
            /// product. Each row holds this booking's proposed, completed and rejected quantities
            /// next to the all-operation planned, completed, rejected and open quantities. Two
            /// dictionaries keyed by product ID keep the completed and rejected sums from other
            /// bookings, so later edits can recompute the all-operation columns.
            /// </summary>
            public const String UID_GRIDPRODUCTSQUANTITIES = "BXGRDPROD";
            protected BxGridColumn myProductObjEntryColumn;
            protected BxGridColumn myProductCodeColumn;
            protected BxGridColumn myProductNameColumn;
            protected BxGridColumn myProductTypeColumn;
            protected BxGridColumn myRejectedQuantityAllOpColumn;
            protected BxGridColumn myRejectedQuantityColumn;
            protected BxGridColumn myCompletedQuantityAllOpColumn;
            protected BxGridColumn myCompletedQuantityColumn;
            protected BxGridColumn myPlannedQuantityAllOpColumn;
            protected BxGridColumn myPlannedQuantityColumn;
            protected BxGridColumn myOpenQuantityAllOpColumn;

            /// <summary>
            /// Filled by FillGridByAndUnfinishedProducts, AppendGridMainProduct and ReFillGrid, and
            /// read by the two Set*ThisBookingForObjEntry methods. A setter can therefore only be
            /// used after a fill has added the product's key.
            /// </summary>
            protected BxLibCore.BxDictionary<String, Decimal> myCompletedQuantityOtherBookings =
                new BxLibCore.BxDictionary<String, decimal>();
            protected BxLibCore.BxDictionary<String, Decimal> myRejectedQuantityOtherBookings =
                new BxLibCore.BxDictionary<String, decimal>();

            /// <summary>
            /// Tells the base grid which columns hold the product ID, code and name, for ID
            /// lookups, selection and item-code reads.
            /// </summary>
            protected override BxGridColumn ObjEntryColumn
            {
                get
                {
                    return myProductObjEntryColumn;
                }
            }
            protected override BxGridColumn ItemCode
            {
                get
                {
                    return myProductCodeColumn;
                }
            }
            protected override BxGridColumn ItemName
            {
                get
                {
                    return myProductNameColumn;
                }
            }

            public Grd_IssuedProducts(
                BxApplication app,
                BxUIComponent parent,
                BxLayoutConditions layoutConditions,
                int rows,
                Wiz_PDCSimpleShopFloorFoldersTerminalInterface wizard)
                : base(app, parent, layoutConditions, rows, UID_GRIDPRODUCTSQUANTITIES, wizard)
            {
            }

            /// <summary>
            /// The column order here is the display order. All columns are read-only, because
            /// quantities change only through the folder's handlers. The columns are added before
            /// base.InitializeComponent runs.
            /// </summary>
            public override void InitializeComponent()
            {
                BxGridColumn column;
                this.myProductObjEntryColumn = column =
                    base.AddColumnForDataColumn(BxPPSDataSet.Me.PDCProductQuantities.ProductionOrderProductLineIDColumn,
                    BoLinkedObject.lf_None);
                column.Editable = false;
                this.myProductCodeColumn = column =
                    base.AddColumnForDataColumn(
                    BxPPSDataSet.Me.PDCProductQuantities.ProductCodeColumn,
                    BoLinkedObject.lf_Items);
                column.Editable = false;
                this.myProductNameColumn = column =
                    base.AddColumnForDataColumn(
                    BxPPSDataSet.Me.PDCProductQuantities.ProductNameTransColumn,
                    BoLinkedObject.lf_None);
                column.Editable = false;
                this.myProductTypeColumn = column =
                    base.AddColumnForDataColumn(
                    BxPPSDataSet.Me.PDCProductQuantities.ProductTypeColumn,
                    BoLinkedObject.lf_None);
                column.Editable = false;
                column.ComboDisplayDescription = true;

                this.myRejectedQuantityAllOpColumn = column =
                 base.AddColumnForDataColumn(
                 BxPPSDataSet.Me.PDCProductQuantities.TotalRejectedQuantityAllOpTransColumn,
                 BoLinkedObject.lf_None);
                column.Editable = false;
                this.myCompletedQuantityAllOpColumn = column =
                base.AddColumnForDataColumn(
                BxPPSDataSet.Me.PDCProductQuantities.TotalCompletedQuantityTransColumn,
                BoLinkedObject.lf_None);
                column.Editable = false;
                this.myPlannedQuantityAllOpColumn = column =
                    base.AddColumnForDataColumn(
                    BxPPSDataSet.Me.PDCProductQuantities.RequiredQuantityAllOpTransColumn,
                    BoLinkedObject.lf_None);
                column.Editable = false;

                this.myOpenQuantityAllOpColumn = column =
                  base.AddColumnForDataColumn(
                  BxPPSDataSet.Me.PDCProductQuantities.OpenQuantityAllOpTransColumn,
                  BoLinkedObject.lf_None);
                column.Editable = false;

                this.myRejectedQuantityColumn = column =
                    base.AddColumnForDataColumn(
                    BxPPSDataSet.Me.PDCProductQuantities.RejectedQuantityColumn,
                    BoLinkedObject.lf_None);
                column.Editable = false;
                this.myCompletedQuantityColumn = column =
                    base.AddColumnForDataColumn(
                    BxPPSDataSet.Me.PDCProductQuantities.CompletedQuantityColumn,
                    BoLinkedObject.lf_None);
                column.Editable = false;
                this.myPlannedQuantityColumn = column =
                    base.AddColumnForDataColumn(
                    BxPPSDataSet.Me.PDCProductQuantities.RequiredQuantityTransColumn,
                    BoLinkedObject.lf_None);
                column.Editable = false;

                base.InitializeComponent();
            }

            /// <summary>
            /// Sums the completed and rejected quantities of the PDC product quantity rows returned
            /// for this product ID, the booking's work center and operation. An empty result gives
            /// 0.0 for both.
            /// </summary>
            public void ComputeCompletedAndRejectedQtyOtherBookings(string productBxID, out Decimal completedQuantityOtherBookings, out Decimal rejectedQuantityOtherBookings)
            {
                completedQuantityOtherBookings = new decimal(0, 0, 0, false, 1);
                rejectedQuantityOtherBookings = new decimal(0, 0, 0, false, 1);

                PDCProductQuantitiesDataTable productQuantities = App.BLLModulesManager.GetPDCBLLModule().PDCProductQuantitiesQueryByProductBxIDAndWorkCenterAndOperationID(
                    App.DBConnectionParams, productBxID,
                    myWizard.PDCBookingRow.WorkCenter,
                    myWizard.PDCBookingRow.ProductionOrderOperationID, false);

                foreach (PDCProductQuantitiesRow row in productQuantities)
                {
                    completedQuantityOtherBookings = completedQuantityOtherBookings + row.CompletedQuantity;
                    rejectedQuantityOtherBookings = rejectedQuantityOtherBookings + row.RejectedQuantity;
                }
            }

            /// <summary>
            /// Same item master lookups as the folder's own methods, used inside the fill methods
            /// that decide the completed columns.
            /// </summary>
            public bool IsSerialNumberedItem(String item)
            {
                ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams,item);
                return itemRow.ManageSerialNumbersSBO;
            }
            public bool IsBatchNumberedItem(String item)
            {
                ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, item);
                return itemRow.ManageBatchNumbersSBO;
            }

            /// <summary>
            /// Rebuilds the grid from the order lines. Every row is deleted, rows are appended for
            /// the lines kept (in disassembly, every line except subassemblies), and each row is
            /// filled from planned in-house quantity times the fractions. Other-booking sums are
            /// stored per line ID. The data table is written back once at the end.
            /// </summary>
            public void FillGridByAndUnfinishedProducts(
                ProductionOrders_LinesObjectList products,
                Decimal completedQuantityPercent,
                Decimal rejectedQuantityPercent,
                decimal totalCompletedBookedQuantityUpToNow,
                decimal totalRejectedBookedQuantityUpToNow,
                decimal totalCompletedBookedQuantityUpToNowByCompletedJob,
                decimal totalRejectedBookedQuantityUpToNowByCompletedJob,
                bool isDisassembly)
            {
                // Deletes from the end, so the remaining indices stay valid while rows go.
                while (this.RowCount > 0)
                    base.DeleteRow(this.RowCount - 1);

                int rows = 0;

                // The rows are counted in a first pass so they can be appended at once. The second
                // pass must skip exactly the same lines, or the row indices shift.
                foreach (ProductionOrders_LinesObjectRow row in products)
                {
                    if (row.ProductTypeTrans != VVProductTypeEnum.Subassembly ||
                        !isDisassembly)
                        rows++;
                }

                base.AppendRows(rows);

                SBODataTable pdcProducts = base.GetDataTableData();

                int currentDataTableRow = 0;
                foreach (ProductionOrders_LinesObjectRow row in products)
                {
                    // Dictionary entries are added for every line, including skipped
                    // subassemblies, before the skip test.
                    if (!myCompletedQuantityOtherBookings.ContainsKey(row.BxID))
                        myCompletedQuantityOtherBookings.Add(row.BxID, new decimal(0, 0, 0, false, 1));
                    if (!myRejectedQuantityOtherBookings.ContainsKey(row.BxID))
                        myRejectedQuantityOtherBookings.Add(row.BxID, new decimal(0, 0, 0, false, 1));

                    if (row.ProductTypeTrans == VVProductTypeEnum.Subassembly & isDisassembly)
                        continue;

                    // For example, planned in-house 8 with a completed fraction of 0.25 and a
                    // rejected fraction of 0 proposes 2 completed and 0 rejected.
                    Decimal quantity = row.PlannedInhouseQuantityTrans * completedQuantityPercent;
                    Decimal quantityRejected = row.PlannedInhouseQuantityTrans * rejectedQuantityPercent;
                    Decimal plannedInInventoryUoM = row.PlannedInhouseQuantityTrans;

                    Decimal rejectedQuantityOtherBookings = new decimal(0, 0, 0, false, 1);
                    Decimal completedQuantityOtherBookings = new decimal(0, 0, 0, false, 1);

                    ComputeCompletedAndRejectedQtyOtherBookings(
                        row.BxID,
                        out completedQuantityOtherBookings, out rejectedQuantityOtherBookings);

                    myCompletedQuantityOtherBookings[row.BxID] = completedQuantityOtherBookings;
                    myRejectedQuantityOtherBookings[row.BxID] = rejectedQuantityOtherBookings;

                    // For example, with 10 completed over all bookings and 6 from Machine
                    // bookings, a base quantity of 0.5 lowers the proposal by (10-6)*0.5=2. A
                    // proposal of 2 becomes 0. Rejected works the same way.
                    if (row.MilestoneType == VVMilestoneTypeEnum.ProductionBatchStart)
                    {
                        // Quantities of other done jobs are subtracted, but only if they
                        // were completed before.

                        quantity = quantity - (totalCompletedBookedQuantityUpToNow - totalCompletedBookedQuantityUpToNowByCompletedJob) * row.BaseQuantitySBO;
                        quantityRejected = quantityRejected - (totalRejectedBookedQuantityUpToNow - totalRejectedBookedQuantityUpToNowByCompletedJob) * row.BaseQuantitySBO;
                    }

                    pdcProducts.SetValueString(currentDataTableRow, myProductObjEntryColumn.UniqueID, row.BxID);
                    pdcProducts.SetValueString(currentDataTableRow, myProductCodeColumn.UniqueID, row.ItemNoSBO);
                    pdcProducts.SetValueString(currentDataTableRow, myProductNameColumn.UniqueID, row.ItemNameTrans);
                    pdcProducts.SetValueInt(currentDataTableRow, myProductTypeColumn.UniqueID, VVProductType.ToInt(row.ProductTypeTrans));

                    // Disassembly turns the proposed completed and planned quantities negative,
                    // while the rejected proposal keeps its sign.
                    if (isDisassembly)
                    {
                        quantity = -quantity;
                        plannedInInventoryUoM = -plannedInInventoryUoM;
                    }

                    Decimal effectiveQuantity = quantity;
                    Decimal effectiveCompletedQuantityOtherBookings = quantity;
                    Decimal effectiveRejectedQuantityOtherBookings = quantityRejected;
                    Decimal effectivePlannedInInventoryUoM = plannedInInventoryUoM;

                    // The condition is true when the item is batch-managed, or when it is
                    // serial-managed and quantities are not yet entered. The folder calls this
                    // method only before quantities are entered, so every serial- or batch-managed
                    // row starts with 0 completed. That quantity then comes from scanning.
                    if (!(((Frm_PDCSimpleShopFloorWizard)this.ContainerForm).Wizard.IsProductQuantitiesEntered
                        || !this.IsSerialNumberedItem(row.ItemNoSBO))
                        || this.IsBatchNumberedItem(row.ItemNoSBO))
                        effectiveCompletedQuantityOtherBookings = new decimal(0, 0, 0, false, 1);

                    Decimal totalQuantity =
                        effectivePlannedInInventoryUoM;
                    // Example for a plain item: other bookings 3, plus 2 proposed now, gives 5
                    // done. With 8 planned the open quantity is 3.
                    Decimal totalAlreadyDone =
                        myCompletedQuantityOtherBookings[row.BxID] + effectiveCompletedQuantityOtherBookings;
                    Decimal totalAlreadyDoneRejected =
                        myRejectedQuantityOtherBookings[row.BxID] + effectiveRejectedQuantityOtherBookings;
                    // Open is computed before the zeroing below. For a batch item with 8 planned
                    // and 3 from other bookings, open shows 5 while the all-operation completed
                    // column shows 0.
                    Decimal openQuantity = totalQuantity - totalAlreadyDone;

                    if (!(((Frm_PDCSimpleShopFloorWizard)this.ContainerForm).Wizard.IsProductQuantitiesEntered
                        || !this.IsSerialNumberedItem(row.ItemNoSBO))
                        || this.IsBatchNumberedItem(row.ItemNoSBO))
                        totalAlreadyDone = new decimal(0, 0, 0, false, 1);

                    // The planned column for this booking holds the proposed quantity, not the
                    // full plan. Serial/batch checks and entries compare against this value.
                    pdcProducts.SetValueDecimal(currentDataTableRow, myPlannedQuantityColumn.UniqueID, effectiveQuantity);
                    pdcProducts.SetValueDecimal(currentDataTableRow, myCompletedQuantityColumn.UniqueID, effectiveCompletedQuantityOtherBookings);
                    pdcProducts.SetValueDecimal(currentDataTableRow, myRejectedQuantityColumn.UniqueID, effectiveRejectedQuantityOtherBookings);
                    pdcProducts.SetValueDecimal(currentDataTableRow, myPlannedQuantityAllOpColumn.UniqueID, effectivePlannedInInventoryUoM);
                    pdcProducts.SetValueDecimal(currentDataTableRow, myCompletedQuantityAllOpColumn.UniqueID, totalAlreadyDone);
                    pdcProducts.SetValueDecimal(currentDataTableRow, myRejectedQuantityAllOpColumn.UniqueID, totalAlreadyDoneRejected);
                    pdcProducts.SetValueDecimal(currentDataTableRow, myOpenQuantityAllOpColumn.UniqueID, openQuantity);
                    currentDataTableRow++;
                }

                base.SetDataTableData(pdcProducts);
                // Valid values are assigned after the data is set, so the type column shows
                // descriptions through ComboDisplayDescription.
                myProductTypeColumn.ValidValues = VVProductType.Me;

                base.AutoResizeColumnsAndSetRowHeadersWidth();
            }

            /// <summary>
            /// Appends one row for the order's main product under its order ID. The planned
            /// quantity is the order's planned quantity minus the planned outsourced part, for
            /// example 100 - 20 = 80. All writes target the last row, RowCount - 1, which is the
            /// one just appended.
            /// </summary>
            public void AppendGridMainProduct(
                ProductionOrdersObjectRow po,
                Decimal completedQuantityPercent,
                Decimal rejectedQuantityPercent,
                decimal totalCompletedBookedQuantityUpToNow,
                decimal totalRejectedBookedQuantityUpToNow,
                decimal totalCompletedBookedQuantityUpToNowByCompletedJob,
                decimal totalRejectedBookedQuantityUpToNowByCompletedJob,
                bool isDisassembly)
            {
                base.AppendRows(1);

                SBODataTable dt = base.GetDataTableData();

                if (!myCompletedQuantityOtherBookings.ContainsKey(po.BxID))
                    myCompletedQuantityOtherBookings.Add(po.BxID, new decimal(0, 0, 0, false, 1));
                if (!myRejectedQuantityOtherBookings.ContainsKey(po.BxID))
                    myRejectedQuantityOtherBookings.Add(po.BxID, new decimal(0, 0, 0, false, 1));

                decimal plannedOutsourced = decimal.Zero;
                // The outsourced quantity is passed by ref and starts at zero, so it stays zero if
                // the call sets nothing.
                App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderMainProductGetPlannedOutsourcedQuantity(
                    App.DBConnectionParams, po.BxID, ref plannedOutsourced);

                Decimal plannedInInventoryUoM = po.PlannedQuantitySBO - plannedOutsourced;

                Decimal quantity = plannedInInventoryUoM * completedQuantityPercent;
                Decimal quantityRejected = plannedInInventoryUoM * rejectedQuantityPercent;

                Decimal rejectedQuantityOtherBookings;
                Decimal completedQuantityOtherBookings;
                Decimal effectivePlannedInInventoryUoM = plannedInInventoryUoM;

                ComputeCompletedAndRejectedQtyOtherBookings(po.BxID, out completedQuantityOtherBookings, out rejectedQuantityOtherBookings);

                myCompletedQuantityOtherBookings[po.BxID] = completedQuantityOtherBookings;
                myRejectedQuantityOtherBookings[po.BxID] = rejectedQuantityOtherBookings;

                // Here the difference between all-bookings and Machine-only totals, times the
                // order's base quantity, is added to the proposal. The order lines in
                // FillGridByAndUnfinishedProducts subtract it.
                if (po.MilestoneType == VVMilestoneTypeEnum.ProductionBatchStart)
                {
                    quantity += (totalCompletedBookedQuantityUpToNow - totalCompletedBookedQuantityUpToNowByCompletedJob) * po.BaseQuantity;
                    quantityRejected += (totalRejectedBookedQuantityUpToNow - totalRejectedBookedQuantityUpToNowByCompletedJob) * po.BaseQuantity;
                }

                dt.SetValueString(this.RowCount - 1, myProductObjEntryColumn.UniqueID, po.BxID);
                dt.SetValueString(this.RowCount - 1, myProductCodeColumn.UniqueID, po.ItemNoSBO);
                dt.SetValueString(this.RowCount - 1, myProductNameColumn.UniqueID, po.ItemNameTrans);
                dt.SetValueInt(this.RowCount - 1, myProductTypeColumn.UniqueID,
                    VVProductType.ToInt(VVProductTypeEnum.MainProduct));
                if (isDisassembly)
                {
                    quantity = -quantity;
                    effectivePlannedInInventoryUoM = -effectivePlannedInInventoryUoM;
                }

                Decimal effectiveQuantity = quantity;
                Decimal effectiveCompletedQuantityOtherBookings = quantity;
                Decimal effectiveRejectedQuantityOtherBooking = quantityRejected;
                // The same rule as for lines: completed-this-booking is zeroed for batch items,
                // and for serial items before quantities are entered.
                if (!(((Frm_PDCSimpleShopFloorWizard)this.ContainerForm).Wizard.IsProductQuantitiesEntered
                    || !this.IsSerialNumberedItem(po.ItemNoSBO))
                    || this.IsBatchNumberedItem(po.ItemNoSBO))
                    effectiveCompletedQuantityOtherBookings = new decimal(0, 0, 0, false, 1);

                Decimal totalQuantity = effectivePlannedInInventoryUoM;
                Decimal totalAlreadyDone =
                    myCompletedQuantityOtherBookings[po.BxID] + effectiveCompletedQuantityOtherBookings;
                // Here the zeroing runs before the open quantity is computed, so a zeroed
                // serial/batch main product shows its whole plan as open.
                if (!(((Frm_PDCSimpleShopFloorWizard)this.ContainerForm).Wizard.IsProductQuantitiesEntered
                    || !this.IsSerialNumberedItem(po.ItemNoSBO))
                    || this.IsBatchNumberedItem(po.ItemNoSBO))
                    totalAlreadyDone = new decimal(0, 0, 0, false, 1);
                Decimal totalAlreadyDoneRejected =
                    myRejectedQuantityOtherBookings[po.BxID] + effectiveRejectedQuantityOtherBooking;
                Decimal openQuantity = totalQuantity - totalAlreadyDone;

                dt.SetValueDecimal(this.RowCount - 1, myPlannedQuantityColumn.UniqueID, effectiveQuantity);
                dt.SetValueDecimal(this.RowCount - 1, myCompletedQuantityColumn.UniqueID, effectiveCompletedQuantityOtherBookings);
                dt.SetValueDecimal(this.RowCount - 1, myRejectedQuantityColumn.UniqueID, effectiveRejectedQuantityOtherBooking);
                dt.SetValueDecimal(this.RowCount - 1, myPlannedQuantityAllOpColumn.UniqueID, effectivePlannedInInventoryUoM);
                dt.SetValueDecimal(this.RowCount - 1, myCompletedQuantityAllOpColumn.UniqueID, totalAlreadyDone);
                dt.SetValueDecimal(this.RowCount - 1, myRejectedQuantityAllOpColumn.UniqueID, totalAlreadyDoneRejected);
                dt.SetValueDecimal(this.RowCount - 1, myOpenQuantityAllOpColumn.UniqueID, openQuantity);

                base.SetDataTableData(dt);
                myProductTypeColumn.ValidValues = VVProductType.Me;

                base.AutoResizeColumnsAndSetRowHeadersWidth();
            }

            /// <summary>
            /// Rebuilds the grid from the wizard's saved quantities. Completed and rejected for
            /// this booking come from the saved rows, while the proposal column is recomputed from
            /// plan and fractions. Each saved ID is resolved to an order line, or else to the
            /// order. An ID matching neither throws.
            /// </summary>
            public void ReFillGrid(
                PDCProductQuantitiesDataTable products,
                Decimal completedQuantityPercent, Decimal rejectedQuantityPercent,
                decimal totalCompletedBookedQuantityUpToNow,
                decimal totalRejectedBookedQuantityUpToNow)
            {
                while (this.RowCount > 0)
                    base.DeleteRow(this.RowCount - 1);

                // One grid row per saved row, with no subassembly filtering and no sign change.
                base.AppendRows(products.Count);

                SBODataTable dt = base.GetDataTableData();

                int rowNumber = 0;
                foreach (PDCProductQuantitiesRow p in products)
                {
                    if (!myCompletedQuantityOtherBookings.ContainsKey(p.ProductionOrderProductLineID))
                        myCompletedQuantityOtherBookings.Add(p.ProductionOrderProductLineID, new decimal(0, 0, 0, false, 1));
                    if (!myRejectedQuantityOtherBookings.ContainsKey(p.ProductionOrderProductLineID))
                        myRejectedQuantityOtherBookings.Add(p.ProductionOrderProductLineID, new decimal(0, 0, 0, false, 1));
                    ProductionOrders_LinesObjectRow productionOrdersLines = null;
                    ProductionOrdersObjectRow productionOrders = null;
                    // The data row is copied into an object row, then deleted and dropped, so only
                    // the copy is read below.
                    ProductionOrders_LinesRow productionOrderLinesRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(
                        App.DBConnectionParams,
                        p.ProductionOrderProductLineID);
                    if (productionOrderLinesRow != null)
                    {
                        productionOrdersLines = new ProductionOrders_LinesObjectRow();
                        productionOrdersLines.LoadFromDataRowWithAllProperties(productionOrderLinesRow);
                        productionOrderLinesRow.Delete();
                        productionOrderLinesRow = null;
                    }


                    decimal plannedInInventoryUoM;
                    VVMilestoneTypeEnum milestoneType;
                    Decimal baseQuantity;
                    if (productionOrdersLines != null)
                    {
                        plannedInInventoryUoM = productionOrdersLines.PlannedInhouseQuantityTrans;
                        milestoneType = productionOrdersLines.MilestoneType;
                        baseQuantity = productionOrdersLines.BaseQuantitySBO;
                    }
                    else
                    {
                        // The main product row: planned is the order quantity minus planned
                        // outsourced, with the order's milestone type and base quantity.
                        productionOrders = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByObjEntry(
                            App.DBConnectionParams,
                            p.ProductionOrderProductLineID);
                        if (productionOrders == null)
                            throw new Exception(
                                BxPPSLocalization.C.ExceptionNoProdOrderLineNorProdOrderFoundForBxID(p.ProductionOrderProductLineID));

                        Decimal plannedOutsourced = decimal.Zero;
                        App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderMainProductGetPlannedOutsourcedQuantity(
                          App.DBConnectionParams, p.ProductionOrderProductLineID, ref plannedOutsourced);
                        
                        plannedInInventoryUoM = productionOrders.PlannedQuantitySBO - plannedOutsourced;
                        milestoneType = productionOrders.MilestoneType;
                        baseQuantity = productionOrders.BaseQuantity;
                    }

                    // Unlike the fresh fill, production-batch-start rows add the whole booked
                    // totals times base quantity, with no Machine-only subtraction.
                    Decimal quantity = plannedInInventoryUoM * completedQuantityPercent;
                    Decimal quantityRejected = plannedInInventoryUoM * rejectedQuantityPercent;
                    Decimal rejectedQuantityOtherBookings;
                    Decimal completedQuantityOtherBookings;
                    // Other bookings are looked up by p.ProductionOrderProductLineID, the same key
                    // the dictionaries use.
                    ComputeCompletedAndRejectedQtyOtherBookings(
                        p.ProductionOrderProductLineID, out completedQuantityOtherBookings,
                        out rejectedQuantityOtherBookings);

                    myCompletedQuantityOtherBookings[p.ProductionOrderProductLineID] = completedQuantityOtherBookings;
                    myRejectedQuantityOtherBookings[p.ProductionOrderProductLineID] = rejectedQuantityOtherBookings;

                    if (productionOrdersLines != null)
                    {
                        if (productionOrdersLines.MilestoneType == VVMilestoneTypeEnum.ProductionBatchStart)
                        {
                            quantity += (totalCompletedBookedQuantityUpToNow) * baseQuantity;
                            quantityRejected += (totalRejectedBookedQuantityUpToNow) * baseQuantity;
                        }
                    }
                    else
                    {
                        if (productionOrders.MilestoneType == VVMilestoneTypeEnum.ProductionBatchStart)
                        {
                            quantity += (totalCompletedBookedQuantityUpToNow) * baseQuantity;
                            quantityRejected += (totalRejectedBookedQuantityUpToNow) * baseQuantity;
                        }
                    }

                    dt.SetValueString(rowNumber, myProductObjEntryColumn.UniqueID, p.ProductionOrderProductLineID);
                    dt.SetValueString(rowNumber, myProductCodeColumn.UniqueID, p.ProductCode);
                    dt.SetValueString(rowNumber, myProductNameColumn.UniqueID, p.ProductNameTrans);
                    dt.SetValueInt(rowNumber, myProductTypeColumn.UniqueID, VVProductType.ToInt(p.ProductType));

                    // Saved completed and rejected values are used as they are. The all-operation
                    // columns add the other-booking sums to them.
                    Decimal quantityToInserInTableCompleted = quantity;
                    Decimal quantityBeforeBooking = p.CompletedQuantity;
                    Decimal quantityToInsertInTableRejected = p.RejectedQuantity;
                    Decimal quantityToInsertInTablePlanned = plannedInInventoryUoM;
                    Decimal quantityToInsertInTableCompletedAllOp =
                        myCompletedQuantityOtherBookings[p.ProductionOrderProductLineID] + quantityBeforeBooking;
                    Decimal quantityToInsertInTableRejectedAllOp =
                        myRejectedQuantityOtherBookings[p.ProductionOrderProductLineID] + quantityToInsertInTableRejected;
                    // Open is the full plan minus the completed sum. For example, 8 planned, 3
                    // from other bookings and 2 saved gives 3; rejected quantities do not reduce
                    // it.
                    Decimal quantityToInsertInTableOpenAllOp =
                        quantityToInsertInTablePlanned - quantityToInsertInTableCompletedAllOp;

                    dt.SetValueDecimal(rowNumber, myPlannedQuantityColumn.UniqueID, quantityToInserInTableCompleted);
                    dt.SetValueDecimal(rowNumber, myCompletedQuantityColumn.UniqueID, quantityBeforeBooking);
                    dt.SetValueDecimal(rowNumber, myRejectedQuantityColumn.UniqueID, quantityToInsertInTableRejected);
                    dt.SetValueDecimal(rowNumber, myPlannedQuantityAllOpColumn.UniqueID, quantityToInsertInTablePlanned);
                    dt.SetValueDecimal(rowNumber, myCompletedQuantityAllOpColumn.UniqueID, quantityToInsertInTableCompletedAllOp);
                    dt.SetValueDecimal(rowNumber, myRejectedQuantityAllOpColumn.UniqueID, quantityToInsertInTableRejectedAllOp);
                    dt.SetValueDecimal(rowNumber, myOpenQuantityAllOpColumn.UniqueID, quantityToInsertInTableOpenAllOp);
                    rowNumber++;
                }

                base.SetDataTableData(dt);
                myProductTypeColumn.ValidValues = VVProductType.Me;

                base.AutoResizeColumnsAndSetRowHeadersWidth();
            }

            /// <summary>
            /// The row-index getters below read raw decimal cells. The ...ForObjEntry variants
            /// first locate the row whose ID column matches.
            /// </summary>
            public Decimal GetCompletedQuantityThisBooking(int rowNumber)
            {
                return base.GetValueDecimal(myCompletedQuantityColumn.UniqueID, rowNumber);
            }
            public Decimal GetRejectedQuantityThisBooking(int rowNumber)
            {
                return base.GetValueDecimal(myRejectedQuantityColumn.UniqueID, rowNumber);
            }
            public Decimal GetCompletedQuantityAllBookings(int rowNumber)
            {
                return base.GetValueDecimal(myCompletedQuantityAllOpColumn.UniqueID, rowNumber);
            }
            public Decimal GetRejectedQuantityAllBookings(int rowNumber)
            {
                return base.GetValueDecimal(myRejectedQuantityAllOpColumn.UniqueID, rowNumber);
            }
            public Decimal
                GetPlannedQuantityAllOperationsForObjEntry(String objEntry)
            {
                return GetQuantityForObjEntry(objEntry, myPlannedQuantityAllOpColumn.UniqueID);
            }
            public decimal GetPlannedQuantityThisBookingForObjEntry(String objEntry)
            {
                return GetQuantityForObjEntry(objEntry, myPlannedQuantityColumn.UniqueID);
            }
            public decimal GetCompletedQuantityThisBookingForObjEntry(String objEntry)
            {
                return GetQuantityForObjEntry(objEntry, myCompletedQuantityColumn.UniqueID);
            }
            public VVProductTypeEnum GetProductType(int rowNumber)
            {
                return VVProductType.ToEnum(base.GetValueInt(myProductTypeColumn.UniqueID, rowNumber));
            }
            public void SetPlannedQuantityThisBookingForObjEntry(String objEntry, Decimal quantity)
            {
                SetQuantityForObjEntry(objEntry, myPlannedQuantityColumn.UniqueID, quantity);
            }
            public void SetPlannedQuantityAllOperationsForObjEntry(String objEntry, Decimal quantity)
            {
                SetQuantityForObjEntry(objEntry, myPlannedQuantityAllOpColumn.UniqueID, quantity);
            }
            /// <summary>
            /// Writes this booking's completed quantity, then recomputes completed over all
            /// operations as the other-booking sum plus this quantity. Open becomes the
            /// all-operation plan minus that sum. For example, a plan of 8 with 3 from others and 4
            /// entered gives 7 completed and 1 open.
            /// </summary>
            public void SetIssuedQuantityThisBookingForObjEntry(String objEntry, Decimal quantity)
            {
                SetQuantityForObjEntry(objEntry, myCompletedQuantityColumn.UniqueID, quantity);

                // completedQuantity = inputQuantity + alreadyDoneQuantityFromOtherBookings

                Decimal completedQuantity = myCompletedQuantityOtherBookings[objEntry] + quantity;
                Decimal openQuantity = GetPlannedQuantityAllOperationsForObjEntry(objEntry) - completedQuantity;

                SetQuantityForObjEntry(objEntry, myCompletedQuantityAllOpColumn.UniqueID, completedQuantity);
                SetQuantityForObjEntry(objEntry, myOpenQuantityAllOpColumn.UniqueID, openQuantity);
            }

            /// <summary>
            /// Before leaving the step, checks each row's completed plus rejected over all bookings
            /// against its planned quantity. The plan comes from the line's planned in-house
            /// quantity, or the order quantity minus outsourced. Any excess asks Yes/No, showing
            /// this booking's and the overall total. Answering No stops at once and returns false;
            /// an ID with neither line nor order throws.
            /// </summary>
            public Boolean CheckTotalQuantitiesWarning()
            {
                for (int row = 0; row < RowCount; row++)
                {
                    String itemBxId = GetObjEntry(row);
                    ProductionOrders_LinesRow productionOrdersRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(
                        App.DBConnectionParams,
                        itemBxId);
                    ProductionOrders_LinesObjectRow productionOrdersLine = null;
                    ProductionOrdersObjectRow productionOrders = null;
                    if (productionOrdersRow != null)
                    {
                        productionOrdersLine = new ProductionOrders_LinesObjectRow();
                        productionOrdersLine.LoadFromDataRowWithAllProperties(productionOrdersRow);
                        productionOrdersRow.Delete();
                        productionOrdersRow = null;
                    }

                    decimal plannedQuantity;
                    if (productionOrdersLine != null)
                    {
                        plannedQuantity = productionOrdersLine.PlannedInhouseQuantityTrans;
                    }
                    else
                    {
                        productionOrders = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByObjEntry(
                            App.DBConnectionParams,
                            itemBxId);
                        if (productionOrders == null)
                            throw new Exception(BxPPSLocalization.L.NoProductLineNorProductionOrderFoundForIDFormat(itemBxId));

                        Decimal plannedOutsourced = decimal.Zero;
                        App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderMainProductGetPlannedOutsourcedQuantity(
                          App.DBConnectionParams, itemBxId, ref plannedOutsourced);

                        plannedQuantity = productionOrders.PlannedQuantitySBO - plannedOutsourced;
                    }

                    // This booking's total is computed only for the message; the decision uses the
                    // all-bookings total.
                    Decimal quantityThisBooking = GetCompletedQuantityThisBooking(row)
                        + GetRejectedQuantityThisBooking(row);
                    Decimal quantityAllBookings = GetCompletedQuantityAllBookings(row)
                        + GetRejectedQuantityAllBookings(row);
                    if (quantityAllBookings > plannedQuantity)
                    {
                        int reply = App.MessageBox(
                            BxPPSLocalization.L.ProductTotalQuantityEnteredWouldResultInGreaterTotalThanPlannedQuantitySureThatValuesCorrectlyEnteredFormat(
                            productionOrdersLine == null ? "-" : productionOrdersLine.BxID,
                            BxCoreUtility.DecimalToString(quantityThisBooking),
                            BxCoreUtility.DecimalToString(quantityAllBookings),
                            BxCoreUtility.DecimalToString(plannedQuantity)),
                            1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);
                        if (reply != 1)
                            return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Writes this booking's rejected quantity and sets rejected over all operations to the
            /// other-booking sum plus it. The open column is not changed, so rejected amounts do
            /// not reduce the open quantity.
            /// </summary>
            internal void SetIssuedRejectedQuantityThisBookingForObjEntry(String objEntry, Decimal quantity)
            {
                SetQuantityForObjEntry(objEntry, myRejectedQuantityColumn.UniqueID, quantity);
                SetQuantityForObjEntry(objEntry, myRejectedQuantityAllOpColumn.UniqueID,
                    myRejectedQuantityOtherBookings[objEntry] + quantity);
            }
        }

    }
}
