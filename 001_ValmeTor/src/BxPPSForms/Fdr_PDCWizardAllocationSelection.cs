/*
 * Lets the shop-floor data collection wizard pick a work-center resource allocation, either by
 * typing its code into an edit text or by clicking a row in a read-only grid of open allocations.
 * On load the grid is filled with open allocations for milestoned operations, leaving out those
 * whose last booking is an End posting, and an allocation the wizard already holds is selected
 * again or appended. A grid click copies the row's code into the edit text. Validation of the edit
 * text first looks for the code in the grid, then in the database, appending it while it is still
 * open, and otherwise clears the form's allocation fields. Flags set by the key and click handlers
 * tell validation whether a tab or the next button triggered it, and the next button hands the
 * edit text's code to the wizard.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SAPbouiCOM;

using BxLib;
using BxLibCore;
using ValmeTor.UISupport;

using TxLocalization;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    public class Fdr_PDCWizardAllocationSelection : Fdr_PDCWizardBase
    {
        #region protected class Grd_WorkCenterAllocations : BxPPSGridDA

        /// <summary>
        /// Read-only grid of resource allocations whose rows are written cell by cell; the
        /// allocation code column is the key every selection lookup compares against.
        /// </summary>
        protected class Grd_WorkCenterAllocations : BxPPSGridDA
        {
            new protected ValmeTor App { get { return base.App; } }

            /// <summary>
            /// Last non-empty code given to SetSelectedAllocationID; PreInitialize resets it to
            /// null, and an empty code leaves it unchanged.
            /// </summary>
            public string SelectedAllocationID;

            protected BxGridColumn myAllocationCodeCol;
            protected BxGridColumn myDocNumCol;
            protected BxGridColumn myLineNumCol;
            protected BxGridColumn myOperationCodeCol;
            protected BxGridColumn myOperationNameCol;
            protected BxGridColumn myResourceCodeCol;
            protected BxGridColumn myResourceNameCol;
            protected BxGridColumn myBeginDateCol;
            protected BxGridColumn myBeginTimeCol;

            public Grd_WorkCenterAllocations(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
                : base(app, parent, layoutConditions, UID_GRID, rows, false, null)
            {
            }

            protected override void PreInitialize(object instanceParam)
            {
                this.SelectedAllocationID = null;
            }

            /// <summary>
            /// Builds nine columns, each bound to a ResourceAllocation data column and made
            /// read-only; the column fields are kept because every fill and lookup addresses cells
            /// by their UniqueID.
            /// </summary>
            public override void InitializeComponent()
            {
                BxGridColumn col;

                myAllocationCodeCol = col = base.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.CodeColumn);
                col.Editable = false;

                myDocNumCol = col = base.AddColumnForDataColumnProdOrderDocNum(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocNumColumn,
                    BxPPSProdOrderDocNumFilter.tp_ReleasedOnly);
                col.Editable = false;

                myLineNumCol = col = base.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocLineIDColumn);
                col.Editable = false;

                myOperationCodeCol = col = base.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.OperationCodeTransColumn, BoLinkedObject.lf_Items);
                col.Editable = false;

                myOperationNameCol = col = base.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.OperationNameTransColumn);
                col.Editable = false;

                myResourceCodeCol = col = base.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.WorkCenterCodeColumn, BoLinkedObject.lf_Items);
                col.Editable = false;

                myResourceNameCol = col = base.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.WorkCenterNameTransColumn, title: L.WorkCenterName);
                col.Editable = false;

                myBeginDateCol = col = base.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.DateFromColumn);
                col.Editable = false;

                myBeginTimeCol = col = base.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.TimeFromColumn);
                col.Editable = false;

                base.InitializeComponent();
            }

            #region Item Event Handlers
            /// <summary>
            /// Lets the base handle the link first. Then, for the work-center code column only, it
            /// cancels the default link in the before phase and opens the work center form for that
            /// row's code instead.
            /// </summary>
            public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

                if (eventData.ColUID == myResourceCodeCol.UniqueID)
                {
                    if (eventData.BeforeAction)
                    {
                        bubbleEvent.Value = false;
                        this.App.ServiceManager.UIFactory.NewFrm_WorkCenter(base.GetValueString(myResourceCodeCol.UniqueID, eventData.Row));
                    }
                }
            }
            #endregion

            /// <summary>
            /// Replaces the grid content with the rows of dataTable that are not finished; a null
            /// table leaves the grid empty. The form stays frozen for the whole rebuild and is
            /// unfrozen in finally, even when a lookup throws.
            /// </summary>
            public void FillGrid(BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable dataTable)
            {
                try
                {
                    base.ContainerForm.Freeze();

                    this.Empty();
                    if (dataTable != null)
                    {
                        int maxGridRows = this.App.ServiceManager.ConfigService.MaxGridRows;
                        List<string> stepIDs = new List<string>();

                        BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable displayTable = BxPPSDataSets.BxPPSDataSet.Me.NewResourceAllocationDataTable();
                        // Last bookings are fetched in one call for all (work center, operation)
                        // pairs, before any row is filtered out.
                        List<KeyValuePair<string, string>> kvpCollection = new List<KeyValuePair<string,string>>();
                        foreach (BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow row in dataTable)
                        {
                            kvpCollection.Add(new KeyValuePair<string,string>(row.WorkCenterCode, row.ProductionOrderOperationID));
                        }
                        List<BxPPSDataSets.BxPPSDataSet.PDCBookingRow> lastBookingsDataTable = this.App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetLast(this.App.DBConnectionParams, kvpCollection, false);

                        int index = 0;
                        foreach (BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow row in dataTable)
                        {
                            // Collects at most maxGridRows + 1 rows, and the extra row only lets
                            // the write loop see that the result was cut off. For example, with
                            // maxGridRows 100 and 150 open rows, 101 rows are imported, 100 grid
                            // rows are appended, and at r = 100 the truncation note is shown.
                            if (displayTable.Count > maxGridRows)
                            {
                                break;
                            }

                            // The booking list is read by position, so its n-th entry is taken as
                            // the last booking of the n-th row.
                            BxPPSDataSets.BxPPSDataSet.PDCBookingRow lastBooking = lastBookingsDataTable[index++];
                            if (lastBooking != null
                                && lastBooking.PostingCode == BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.End
                                )
                            {
                                // PDC Anmeldung beendet -> nicht anzeigen.
                            }
                            else
                            {
                                // Distinct operation IDs only, for the single batch lookup of
                                // visual line numbers below.
                                if (!stepIDs.Contains(row.ProductionOrderOperationID))
                                    stepIDs.Add(row.ProductionOrderOperationID);
                                displayTable.ImportRow(row);
                            }
                        }

                        // Keyed by operation ID; each displayed row's ID was added to stepIDs,
                        // which the indexer in the write loop relies on.
                        BxDictionary<string, int> lineNumbersByObjEntries = this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetVisualLineNumberByObjEntries(this.App.DBConnectionParams, stepIDs);

                        // Grid rows are appended once, capped at maxGridRows, and then filled by
                        // index r.
                        base.AppendRows(Math.Min(displayTable.Count, maxGridRows));

                        int r = 0;
                        foreach (BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow row in displayTable)
                        {
                            if ((r >= maxGridRows))
                            {
                                this.App.ShowBlueText(F.ResultHasBeenTruncatedBecauseItContainsMoreThanXRowsFormat(maxGridRows));
                                break;
                            }

                            base.SetValueString(r, myAllocationCodeCol.UniqueID, row.Code);
                            base.SetValueInt(r, myDocNumCol.UniqueID, row.ProductionOrderDocNum);
                            base.SetValueInt(r, myLineNumCol.UniqueID, lineNumbersByObjEntries[row.ProductionOrderOperationID]);
                            base.SetValueString(r, myOperationCodeCol.UniqueID, row.OperationCodeTrans);
                            base.SetValueString(r, myOperationNameCol.UniqueID, row.OperationNameTrans);
                            base.SetValueString(r, myResourceCodeCol.UniqueID, row.WorkCenterCode);
                            base.SetValueString(r, myResourceNameCol.UniqueID, row.WorkCenterNameTrans);
                            base.SetValueDate(r, myBeginDateCol.UniqueID, row.DateFrom);
                            base.SetValueTime(r, myBeginTimeCol.UniqueID, row.TimeFrom);

                            r++;
                        }

                        base.AutoResizeColumnsAndSetRowHeadersWidth();
                    }
                }
                finally
                {
                    base.ContainerForm.UnFreeze();
                }
            }


            /// <summary>
            /// Returns the code of the first selected row in row order, or an empty string when the
            /// grid has no row collection or nothing is selected.
            /// </summary>
            public string GetSelectedAllocationID()
            {
                if ((base.AsGridRows == null) || (base.AsGridRows.SelectedRows == null) || (base.AsGridRows.SelectedRows.Count == 0))
                    return "";

                int row = base.AsGridRows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                return base.GetValueString(myAllocationCodeCol.UniqueID, row);
            }

            /// <summary>
            /// Selects the first row whose code equals the given one and returns whether such a row
            /// exists. A match that is already selected returns true at once, without refreshing
            /// the form's info. Otherwise the selection is cleared first, so a miss leaves nothing
            /// selected. An empty code clears the selection and returns false.
            /// </summary>
            public bool SetSelectedAllocationID(string workCenterAllocationID)
            {
                if (!BxCoreUtility.IsEmpty(workCenterAllocationID))
                {
                    this.SelectedAllocationID = workCenterAllocationID;

                    if (GetSelectedAllocationID() == workCenterAllocationID)
                        return true;

                    bool result = false;
                    base.AsGridRows.SelectedRows.Clear();
                    int rowCount = base.RowCount;
                    for (int i = 0; i < rowCount; i++)
                    {
                        if (base.GetValueString(myAllocationCodeCol.UniqueID, i) == workCenterAllocationID)
                        {
                            base.AsGridRows.SelectedRows.Add(i);
                            result = true;
                            ((Frm_PDCSimpleShopFloorWizard)base.ContainerForm).DisplayWorkCenterAllocationInfo(workCenterAllocationID);
                            break;
                        }
                    }
                    return result;
                }

                base.AsGridRows.SelectedRows.Clear();
                return false;
            }

            /// <summary>
            /// Adds one row for alloc unless its last booking is an End posting, in which case
            /// nothing is added and false is returned. The operation and work-center name fields
            /// are filled on alloc itself from lookups, so the passed row is changed as a side
            /// effect.
            /// </summary>
            public virtual bool AppendAllocation(BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow alloc)
            {
                try
                {
                    base.ContainerForm.Freeze();

                    BxPPSDataSets.BxPPSDataSet.PDCBookingRow lastBooking = this.App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetLast(this.App.DBConnectionParams, alloc.WorkCenterCode, alloc.ProductionOrderOperationID, false);

                    if (lastBooking != null
                        && lastBooking.PostingCode == BxPPSDataSets.BxPPSDataSet.VVPDCPostingCodeEnum.End
                        )
                    {
                        return false;
                    }

                    base.AppendRows(1);
                    // The appended row is the last one.
                    int i = base.RowCount - 1;

                    BxPPSDataSets.BxPPSDataSet.ProductionOrders_LinesRow opRow = this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(this.App.DBConnectionParams, alloc.ProductionOrderOperationID);
                    alloc.OperationCodeTrans = opRow.ItemNoSBO;
                    alloc.OperationNameTrans = opRow.ItemNameTrans;
                    BxPPSDataSets.BxPPSDataSet.WorkCenterRow wcRow = this.App.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(this.App.DBConnectionParams, alloc.WorkCenterCode);
                    alloc.WorkCenterNameTrans = wcRow.Name;

                    base.SetValueString(myAllocationCodeCol.UniqueID, i, alloc.Code);
                    base.SetValueInt(myDocNumCol.UniqueID, i, alloc.ProductionOrderDocNum);
                    // Here the visual line number is fetched for the single operation, unlike the
                    // batch lookup in FillGrid.
                    int visualLineNumber = this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetVisualLineNumberByObjEntry(this.App.DBConnectionParams, alloc.ProductionOrderOperationID);
                    base.SetValueInt(myLineNumCol.UniqueID, i, visualLineNumber);
                    base.SetValueString(myOperationCodeCol.UniqueID, i, alloc.OperationCodeTrans);
                    base.SetValueString(myOperationNameCol.UniqueID, i, alloc.OperationNameTrans);
                    base.SetValueString(myResourceCodeCol.UniqueID, i, alloc.WorkCenterCode);
                    base.SetValueString(myResourceNameCol.UniqueID, i, alloc.WorkCenterNameTrans);
                    base.SetValueDate(myBeginDateCol.UniqueID, i, alloc.DateFrom);
                    base.SetValueTime(myBeginTimeCol.UniqueID, i, alloc.TimeFrom);

                    return true;
                }
                finally
                {
                    base.ContainerForm.UnFreeze();
                }
            }
        }

        #endregion

        public const string FOLDER_ID = "BXFDRWCALL";   //max. 10 chars!
        public const string UID_GRID = "BXGRDWCA";
        public const string UID_ALLOCATIONCODE = "BXALLCHC";

        /// <summary>
        /// True once the current code has been matched; set false when validation finds no
        /// acceptable allocation.
        /// </summary>
        protected bool myIsValidAllocationID;
        /// <summary>
        /// These two flags are true only between the before and after phases of a next-button click
        /// or a tab in the code field, so OnValidate can tell what triggered it.
        /// </summary>
        protected bool myIsSelectButtonPressed;
        protected bool myIsTabPressed;
        protected bool myRightKeyHasBeenPressed;

        /// <summary>
        /// Labeled edit text whose user data source holds the allocation code that
        /// WorkCenterAllocationID reads and the next button passes on.
        /// </summary>
        protected BxLabeledItem myWorkCenterAllocationID;
        protected Grd_WorkCenterAllocations myGrid;

        public override string GetFirstGridUID()
        {
            return UID_GRID;
        }

        public string WorkCenterAllocationID
        {
            get { return this.ContainerForm.GetUDSStringValue(this.myWorkCenterAllocationID); }
        }

        public Fdr_PDCWizardAllocationSelection(BxApplication app, BxTabStrip parent)
            : base(app, parent, L.Allocation, FOLDER_ID, 2)
        {
        }

        /// <summary>
        /// The grid gets 10 rows with the 800x600 option and 16 otherwise. The HD option overrides
        /// both with 35 minus the height-based decrement, for example 35 − 7 = 28 rows at a client
        /// height of 720. The grid's selection mode is ms_Auto.
        /// </summary>
        public override void InitializeComponent()
        {
            BxItemBox box = new BxItemBox((BxApplication)this.App, (BxUIComponent)this, new BxLayoutConditions(2, false, 5, true));
            myWorkCenterAllocationID = box.AddLabeledEditText(L.AllocationCode, UID_ALLOCATIONCODE, 0, BxLinkedObject.lf_None, UID_ALLOCATIONCODE, null, BxDataType.dt_SHORT_TEXT, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSets.BxPPSDataSet.Me.ResourceAllocation.CodeColumn), true);

            int rows = App.ServiceManager.ConfigService.IsPDCWizardFor800600Enabled ? 10 : 16;
            if (App.ServiceManager.ConfigService.IsPDCWizardForHDEnabled) rows = 35 - this.GetRowsToDisplayDecrementComparedToFHDResolution;
            myGrid = new Grd_WorkCenterAllocations(this.App, this, new BxLayoutConditions(2, true, 5, false), rows);
            myGrid.SelectionMode = BoMatrixSelect.ms_Auto;

            box = new BxItemBox((BxApplication)this.App, (BxUIComponent)this, new BxLayoutConditions(1, false, 5, true));
            BxPushButtonGroup grpPbList = new BxPushButtonGroup((BxApplication)App, (BxUIComponent)box, 1, HorizontalAlignment.Left);

            base.InitializeComponent();
        }

        #region IWizardForm Members

        /// <summary>
        /// Asks for one row more than MaxGridRows so FillGrid can detect truncation. If the wizard
        /// already holds an allocation, its code goes back into the edit text and is selected. When
        /// it is not among the displayed rows, it is fetched by code, appended and selected; if the
        /// append is refused, the second selection attempt just clears the selection.
        /// </summary>
        public void OnLoadCompleted()
        {
            BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable dataTable = this.App.BLLModulesManager.GetProdOrderBLLModule().WorkCenterAllocationsQueryOpenByProdOrderDocNumForMilestonedOperations(this.App.DBConnectionParams, -1, this.App.ServiceManager.ConfigService.MaxGridRows + 1);
            myGrid.FillGrid(dataTable);
            if (this.ContainerForm.Wizard.IsWorkCenterAllocationSelected)
            {
                this.myIsValidAllocationID = true;

                string allocationID = this.ContainerForm.Wizard.PDCBookingRow.AllocationCode;
                this.ContainerForm.SetUDSStringValue(this.myWorkCenterAllocationID, allocationID);

                bool allocationFound = myGrid.SetSelectedAllocationID(allocationID);
                if (!allocationFound)
                {
                    BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow row = this.App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationGetByCode(this.App.DBConnectionParams, allocationID);
                    if (row != null)
                    {
                        myGrid.AppendAllocation(row);
                        myGrid.SetSelectedAllocationID(allocationID);
                    }
                }
            }
        }

        #endregion

        #region IItemEventHandler Members

        /// <summary>
        /// Only presses on grid rows (row &gt;= 0) count. Before the press, the clicked row becomes
        /// the single selection so GetSelectedAllocationID reads that row afterwards. After the
        /// press, its code goes into the edit text and a tab press is sent to the form.
        /// </summary>
        public override void OnItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.ItemUID == UID_GRID)
            {
                if (eventData.Row >= 0)
                {
                    if (!eventData.BeforeAction)
                    {
                        string allocationCode = myGrid.GetSelectedAllocationID();

                        this.ContainerForm.SetUDSStringValue(this.myWorkCenterAllocationID, allocationCode);
                        this.ContainerForm.PressTab();
                    }
                    else
                    {
                        myGrid.AsGridRows.SelectedRows.Clear();
                        myGrid.AsGridRows.SelectedRows.Add(eventData.Row);
                    }
                }
            }
        }

        public override void OnValidate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Acts only if no earlier handler has cancelled the event, and only in the before
            // phase for the code edit text.
            if (bubbleEvent.Value)
            {
                if (eventData.BeforeAction == true && eventData.ItemUID == this.myWorkCenterAllocationID.DataEntryItem.UniqueID)
                {
                    // Cancels when a tab in the field triggered validation, or when the next
                    // button did while the code is not valid. The lookups below still run, so the
                    // grid and form fields are updated either way.
                    if ((this.myIsSelectButtonPressed && !this.myIsValidAllocationID)
                        || this.myIsTabPressed)
                    {
                        bubbleEvent.Value = false;
                    }

                    string workCenterAllocationID = this.ContainerForm.GetUDSStringValue(this.myWorkCenterAllocationID);
                    ContainerForm.SetUDSStringValue(this.myWorkCenterAllocationID, workCenterAllocationID);

                    bool hasSelection = myGrid.AsGridRows != null
                        && myGrid.AsGridRows.SelectedRows != null
                        && myGrid.AsGridRows.SelectedRows.Count > 0;

                    // First tries the displayed rows; a hit also shows the allocation info through
                    // SetSelectedAllocationID.
                    bool found = myGrid.SetSelectedAllocationID(workCenterAllocationID);
                    if (found)
                    {
                        this.myIsValidAllocationID = true;
                    }
                    else
                    {
                        bool res = false;
                        BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow row = null;

                        if (!BxCoreUtility.IsEmpty(workCenterAllocationID))
                        {
                            // An existing code is accepted only if it is among the open milestoned
                            // allocations of its own production order, and AppendAllocation can
                            // still refuse it when its last booking is End.
                            row = this.App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationGetByCode(this.App.DBConnectionParams, workCenterAllocationID);
                            if (row != null)
                            {
                                BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable dt = this.App.BLLModulesManager.GetProdOrderBLLModule().WorkCenterAllocationsQueryOpenByProdOrderDocNumForMilestonedOperations(this.App.DBConnectionParams, row.ProductionOrderDocNum/*Nr des Produktionsauftrages*/, 0);
                                if (dt.FindRow(row.Code) != null)
                                    res = myGrid.AppendAllocation(row);
                                else
                                    res = false;
                            }
                        }

                        if (res)
                        {
                            myGrid.SetSelectedAllocationID(row.Code);
                        }
                        else
                        {
                            // For a code that is empty, unknown or refused, this marks it invalid,
                            // blanks the allocation fields on the form and stops a tab from going
                            // through.
                            this.myIsValidAllocationID = false;
                            this.DisplayWorkCenterAllocationNotFound(workCenterAllocationID);
                            if (this.myIsTabPressed) bubbleEvent.Value = false;
                        }
                    }
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Sets myIsTabPressed for a tab in the code field during the before phase and clears it in
        /// the after phase.
        /// </summary>
        public void OnKeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.ItemUID == this.myWorkCenterAllocationID.DataEntryItem.UniqueID && eventData.CharPressed == (int)SAPCharPressedEnum.HorizontalTab)
            {
                if (eventData.BeforeAction) this.myIsTabPressed = true;
                else this.myIsTabPressed = false;
            }
        }

        /// <summary>
        /// Same pattern for the wizard's next button, identified by its item UID.
        /// </summary>
        public void OnClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.ItemUID == "BXNEXT")
            {
                if (eventData.BeforeAction) this.myIsSelectButtonPressed = true;
                else this.myIsSelectButtonPressed = false;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Copies the grid selection into the edit text and shows its details on the container
        /// form.
        /// </summary>
        protected void OnWorkCenterAllocationSelected()
        {
            string allocationCode = myGrid.GetSelectedAllocationID();

            ContainerForm.SetUDSStringValue(this.myWorkCenterAllocationID, allocationCode);
            ContainerForm.DisplayWorkCenterAllocationInfo(allocationCode);
        }

        #endregion

        #region IWizardForm Members

        /// <summary>
        /// Passes the edit text's code, not the grid selection, to the wizard, with both integer
        /// arguments set to BxCoreUtility.NULL_Int.
        /// </summary>
        public override void OnNextButtonPressed()
        {
            base.OnNextButtonPressed();
            ContainerForm.Wizard.OnWorkCenterAllocationSelected(this.ContainerForm, this.WorkCenterAllocationID, BxCoreUtility.NULL_Int, BxCoreUtility.NULL_Int, null);
        }

        /// <summary>
        /// Resets the container form's fields that show an allocation's data: numeric keys to 0 and
        /// texts to empty.
        /// </summary>
        protected void DisplayWorkCenterAllocationNotFound(string workCenterAllocationID)
        {
            this.ContainerForm.EmployeeFKFieldSet.SetValues("0", "");
            this.ContainerForm.ProdOrderFKFieldSet.SetValues("0", "");
            this.ContainerForm.SetUDSIntValue(this.ContainerForm.ProdOrderDocLineItem, 0);
            this.ContainerForm.SetUDSStringValue(this.ContainerForm.ProdOrderOperationCodeItem, "");
            this.ContainerForm.SetUDSStringValue(this.ContainerForm.AllocationCodeItem, "");

            this.ContainerForm.OperationFKFieldSet.SetValues("", "");
            this.ContainerForm.ProductFKFieldSet.SetValues("", "");
            this.ContainerForm.WorkCenterFKFieldSet.SetValues("", "");
            this.ContainerForm.LastPDCPostingDateTimeFieldSet.SetValues("", "");
            this.ContainerForm.SetUDSStringValue(this.ContainerForm.LastPDCPostingCodeItem, "");
        }

        #endregion

    }
}
