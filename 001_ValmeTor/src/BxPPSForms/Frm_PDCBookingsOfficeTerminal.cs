/*
 * Runs a borderless form where office staff type many PDC bookings into one grid and post them
 * together when OK is pressed in Add mode. The form builds a read-only auto-update checkbox and
 * the Grd_PDCMassDataCollector grid, then keeps a blank row at the end of the grid. A
 * configuration flag picks how a row names its work. With the flag off, the row names an
 * allocation code whose lookup fills in the operation and work center. With the flag on, the row
 * names a production order DocNum or DocEntry, a line number and a work center, each checked
 * against the database as it is validated. On OK, InsertAllRows trims blank trailing rows, rejects
 * the batch at the first incomplete row, and posts each row not yet marked Inserted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using BxDALforSBODIAPI;
using BxDALforADONET;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSBLLModules;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Single-grid form; all booking logic lives in the nested grid class, and the form only builds
    /// the layout, starts the grid and reacts to the OK button.
    /// </summary>
    public class Frm_PDCBookingsOfficeTerminal : BxFormUI
    {
        #region Constants (adjust)

        /// <summary>
        /// Form type code passed to the base constructor; it identifies this form to the base form
        /// framework.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPPSPDCOT";
        #endregion



        #region Initialize


        /// <summary>
        /// Passes a localized title, a 900 by 600 size and the remaining base arguments through
        /// unchanged.
        /// </summary>
        public Frm_PDCBookingsOfficeTerminal(BxApplication app)
            : base(app, BxFormBorderStyle.None, FORM_TYPE_CODE,
                   BxPPSLocalization.L.PDCBookingsOfficeTerminal,
                   900, 600, 2)
        {
            // myDataCollectorGrid is assigned only in InitializeComponent, so this call needs that
            // method to have run during base construction; it then reapplies the column
            // editability that depends on the configuration flag.
            myDataCollectorGrid.SetColumnsEditabilityForUseProductionOrderDocEntryAndLine();
        }

        #region Variables

        /// <summary>
        /// Read-only checkbox built in InitializeComponent; nothing else in this form reads its
        /// value.
        /// </summary>
        protected BxLabeledItem myAutoUpdateRowsCheckBox;
        protected Grd_PDCMassDataCollector myDataCollectorGrid;
        /// <summary>
        /// Created only when the configuration enables automatic user-defined formatted searches,
        /// so it stays null otherwise.
        /// </summary>
        protected BxFormattedSearchEngineExtension myFormattedSearchExtension;

        /// <summary>
        /// A public instance field rather than a constant; it is passed twice to AddLabeledCheckbox
        /// and is also used to look the item up again in InitializeComponent.
        /// </summary>
        public string UID_AUTOUPDATEROWS = "BXPPSAUROW";

        /// <summary>
        /// Casts the base application to the concrete application type; a different application
        /// type would throw an InvalidCastException here.
        /// </summary>
        protected ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Child items are added in layout rows 1 and 2, and the grid is given 31 rows;
        /// base.InitializeComponent runs last so that every child already exists when it runs.
        /// </summary>
        public override void InitializeComponent()
        {
            BxItemBox autoUpdateRowsItemBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
            myAutoUpdateRowsCheckBox = autoUpdateRowsItemBox.AddLabeledCheckbox(BxPPSLocalization.L.AutoUpdateRows,
                                                                                UID_AUTOUPDATEROWS, UID_AUTOUPDATEROWS);

            myDataCollectorGrid = new Grd_PDCMassDataCollector(App, this, new BxLayoutConditions(2, true, 5, false), 31);

            FindItem(UID_AUTOUPDATEROWS).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);


            AddOKButton();
            AddCancelButton();

            base.InitializeComponent();
        }

        #endregion

        #region Setup (Behaviour)


        /// <summary>
        /// The base load finishes first, then the grid gets its starting blank row, form
        /// preferences are turned on for the grid, and the optional formatted search extension is
        /// set up.
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            // IsLastRowEmpty returns false when the grid has no rows, so a freshly loaded grid
            // always gets one row here.
            myDataCollectorGrid.AppendRowIfNeeded();

            EnableFormPreferencesForMatrixID(Grd_PDCMassDataCollector.GRIDUID);

            // The extension is created only when this setting is on; every other path leaves
            // myFormattedSearchExtension null.
            if (App.ServiceManager.ConfigService.UserDefinedFormattedSearchAuto)
            {
                myFormattedSearchExtension = new BxFormattedSearchEngineExtension(this);
                myFormattedSearchExtension.Initialize();
            }
        }

        #endregion

        #endregion


        #region Controls events

        #region Behaviour on data loss

        /// <summary>
        /// Always true, so the base form's ESC handling in Update and Add mode asks before data is
        /// discarded.
        /// </summary>
        public override bool ConfirmDataLossOnESCPressedInUpdateAndAddMode
        {
            get { return true; }
        }

        #endregion

        #endregion

        #region Item Events

        /// <summary>
        /// Handles only a press of the OK button in Add mode, and only before the action; in that
        /// case the bubble is always cancelled, so the base add never runs.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            if ((eventData.ItemUID == OKButtonID) && (FormMode == BxFormMode.fmAdd))
            {
                if (eventData.BeforeAction)
                {
                    bool done;
                    bool insertSucceeded;

                    // done is false when row validation failed; insertSucceeded is false when at
                    // least one posted row reported failure.
                    myDataCollectorGrid.InsertAllRows(out done, out insertSucceeded);

                    // On failed validation the form stays in Add mode with the rows as typed, and
                    // the update-in-progress flag from the base form is cleared so another OK
                    // press is accepted.
                    if (!done)
                    {
                        bubbleEvent.Value = false;
                        myUpdatingInProgress = false;
                    }
                    else
                    {
                        // Rows skipped because of serial or batch items do not change
                        // insertSucceeded, so the green message can appear even when some rows
                        // were not inserted.
                        if (!insertSucceeded)
                            App.ShowBlueText(BxPPSLocalization.L.PostingInventoryTransactionsFailure);
                        else
                            App.ShowGreenText(BxPPSLocalization.L.PDCBookingsSuccessfullyCreated);
                        bubbleEvent.Value = false;
                        // After a completed run the form switches to Find mode and leaves the grid
                        // contents in place; the bubble is still cancelled, so the base never
                        // performs its own add.
                        FormMode = BxFormMode.fmFind;
                        myUpdatingInProgress = false;
                    }
                }
            }
        }

        #endregion

        #region Event handlers for components



        #endregion

        #region Subclasses
        
        /// <summary>
        /// Editable grid bound to the PDCBooking table. Each row becomes one booking when
        /// InsertAllRows runs. It acts as its own choose-from-list client for allocation codes and
        /// keeps per-row memory of the last accepted order, line and work center.
        /// </summary>
        public class Grd_PDCMassDataCollector : BxPPSGridDA, BxIChooseFromListClient
        {
            #region Constants

            /// <summary>
            /// Grid UID; it is also used to enable form preferences and to match the grid in
            /// choose-from-list results.
            /// </summary>
            public const string GRIDUID = "GRDPDCMDC";

            /// <summary>
            /// The three PREV columns are unbound and read-only; they show the date, time and
            /// posting code of the last booking found for the row's work center and operation.
            /// </summary>
            public const string UID_PREVPOSTDATE = "PREVDATE";
            public const string UID_PREVPOSTTIME = "PREVTIME";
            public const string UID_PREVPOSTCODE = "PREVCODE";
            /// <summary>
            /// Set on a row once it has been posted, so a later run of InsertAllRows skips it.
            /// </summary>
            public const string UID_INSERTED = "INSERTED";
            /// <summary>
            /// Free-text line number column; it exists only when the production order DocEntry and
            /// line configuration flag is on.
            /// </summary>
            public const string UID_PRODORDLINENUM = "LinNm";
            /// <summary>
            /// Sentinel meaning that no default posting code has been read yet, or that none was
            /// found.
            /// </summary>
            protected const int NO_DEFAULT_POSTING_CODE = -1;

            #endregion

            #region Variables

            /// <summary>
            /// Column and row of the last focused cell, recorded after GotFocus; AppendRowIfNeeded
            /// uses them to carry a quantity or duration value across an append.
            /// </summary>
            protected string myCurrentColID = null;
            protected int myCurrentRow = -1;
            /// <summary>
            /// The four dictionaries below are keyed by grid row index and hold the last value
            /// accepted for that row, so validation queries the database again only when the value
            /// changes.
            /// </summary>
            private BxDictionary<int, int> myCurrentDocEntry = new BxDictionary<int, int>();
            private BxDictionary<int, int> myCurrentDocNum = new BxDictionary<int, int>();
            private BxDictionary<int, string> myCurrentDocLineString = new BxDictionary<int, string>();
            private BxDictionary<int, string> myCurrentWorkCenter = new BxDictionary<int, string>();
            /// <summary>
            /// Cache behind DefaultPostingCode; it stays at the sentinel until a default is found.
            /// </summary>
            protected int myDefaultPostingCode = NO_DEFAULT_POSTING_CODE;

            #endregion

            #region Constructors

            /// <summary>
            /// The rows count is passed to the base unchanged; the form passes 31.
            /// </summary>
            public Grd_PDCMassDataCollector(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
                : base(app, parent, layoutConditions, GRIDUID, rows, false, null)
            {
            }

            #endregion

            #region Overrides

            /// <summary>
            /// These three overrides tell the base grid that its rows map to the PDCBooking table,
            /// keyed by the Code column; InsertAllRows writes the booking code into that column
            /// before calling SaveUDFDataToDatabase.
            /// </summary>
            protected override bool UseUDF
            {
                get { return true; }
            }

            protected override System.Data.DataTable UDFDataTable
            {
                get { return BxPPSDataSets.BxPPSDataSet.Me.PDCBooking; }
            }

            protected override System.Data.DataColumn UDFPrimaryKeyDataColumn
            {
                get { return BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CodeColumn; }
            }

            /// <summary>
            /// Re-exposes base.App without a cast, because the base grid already exposes the
            /// concrete application type.
            /// </summary>
            protected ValmeTor App
            {
                get { return base.App; }
            }

            #endregion

            #region Initialization

            /// <summary>
            /// Column order here is the visual order. Editability of the allocation code, DocNum
            /// and work center columns depends on the production order DocEntry and line flag, and
            /// SetColumnsEditabilityForUseProductionOrderDocEntryAndLine repeats those choices.
            /// TriggerCFLEvents on the allocation code column routes typing in that column through
            /// OnChooseFromListBeingTriggered. The reason code column is hidden and filled from the
            /// reason name column through the reason callbacks below. The DocEntry column, with a
            /// choose-from-list filtered on Status equal to "R", and the line number column are
            /// added only when the flag is on. base.InitializeComponent is called last.
            /// </summary>
            public override void InitializeComponent()
            {
                AddColumn(BxPPSLocalization.L.Inserted, UID_INSERTED, BoGridColumnType.gct_CheckBox, BoFieldsType.ft_AlphaNumeric, 1).Editable = false;
                BxGridColumn colCode = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.CodeColumn);
                colCode.Editable = false;
                colCode.Visible = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn, BoLinkedObject.lf_Employee, "empID");
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.EmployeeNameTransColumn).Editable = false;
                BxGridColumn colAllocCode = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn);
                colAllocCode.Editable = !App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC;
                colAllocCode.TriggerCFLEvents = true;
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PostingDateColumn);
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PostingTimeColumn);
                BxGridColumn colPostingCode = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PostingCodeColumn);
                colPostingCode.ValidValues = (BxValidValues)BxPPSDataSet.VVPDCPostingCode.Me;
                colPostingCode.ComboDisplayDescription = true;
                BxGridColumn colReasonCode = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ReasonCodeColumn);
                colReasonCode.Editable = false;
                colReasonCode.Visible = false;
                AddColumnForDataColumnReasonName(BxPPSDataSet.Me.PDCBooking.ReasonNameTransColumn);
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn);
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn);
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ConvertedMachineDurationTransColumn);
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ConvertedPersonDurationTransColumn);
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.TimeUoMTransColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn).Editable = false;

                if (App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
                {
                    BxFormUI.CFLCondition[] cond =
                        new BxFormUI.CFLCondition[]{
						new BxFormUI.CFLCondition("Status", BoConditionOperation.co_EQUAL, "R")
					};
                    AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, BoLinkedObject.lf_ProductionOrder, "DocEntry", cond, BxPPSLocalization.L.DocEntry);
                }

                AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, BxPPSProdOrderDocNumFilter.tp_ReleasedOnly).Editable = App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC;

                if (App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
                {
                    AddColumn(BxPPSLocalization.L.LineNumber, UID_PRODORDLINENUM, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 11);
                }
                
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocLineColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, BoLinkedObject.lf_Items, "ItemCode").Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.OperationNameTransColumn).Editable = false;
                BxGridColumn colWorkCenter = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn);
                colWorkCenter.Editable = App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC;
                AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn).Editable = false;
                AddColumn(BxPPSLocalization.L.PrevPostingDate, UID_PREVPOSTDATE, BoGridColumnType.gct_EditText, BoFieldsType.ft_Date, 10).Editable = false;
                AddColumn(BxPPSLocalization.L.PrevPostingTime, UID_PREVPOSTTIME, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 10).Editable = false;
                BxGridColumn colPrevPostCode = AddColumn(BxPPSLocalization.L.PrevPostingCode, UID_PREVPOSTCODE, BoGridColumnType.gct_ComboBox, BoFieldsType.ft_AlphaNumeric, 30);
                colPrevPostCode.ValidValues = (BxValidValues)BxPPSDataSet.VVPDCPostingCode.Me;
                colPrevPostCode.ComboDisplayDescription = true;
                colPrevPostCode.Editable = false;

                SelectionMode = BoMatrixSelect.ms_Auto;
                base.InitializeComponent();
            }

            /// <summary>
            /// Applies the same flag-dependent editability as InitializeComponent. The line number
            /// column is touched only when the flag is on, because that is the only case in which
            /// the column was added.
            /// </summary>
            public void SetColumnsEditabilityForUseProductionOrderDocEntryAndLine()
            {
                Column(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn)).Editable = !App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC;
                if (App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
                    Column(UID_PRODORDLINENUM).Editable = true;
                Column(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn)).Editable = App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC;
                
            }

            /// <summary>
            /// Makes the reason name required only when the row's posting code is
            /// NoProductionMachine; the column argument is ignored.
            /// </summary>
            public override bool IsReasonNameMandatory(string columnUID, int row)
            {
                BxPPSDataSet.VVPDCPostingCodeEnum pcode = BxPPSDataSet.VVPDCPostingCode.ToEnum(GetValueInt(BxPPSDataSet.Me.PDCBooking.PostingCodeColumn, row));

                if (pcode == BxPPSDataSet.VVPDCPostingCodeEnum.NoProductionMachine)
                    return true;

                return false;
            }

            /// <summary>
            /// After a reason name is chosen, focus moves to the completed quantity cell of the
            /// same row.
            /// </summary>
            public override void ReasonNameClickOnNextColumn(string columnUID, int row)
            {
                FindColumn(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn)).Click(row);
            }

            /// <summary>
            /// Copies the picked reason's code into the hidden reason code column, but only for
            /// changes made in one of the two reason columns. InsertAllRows later reads that hidden
            /// code for NoProductionMachine rows.
            /// </summary>
            public override void OnReasonNameChanged(string columnUID, int row, BxPPSDataSet.ReasonCodesRow reason)
            {
                base.OnReasonNameChanged(columnUID, row, reason);

                if (
                (columnUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ReasonCodeColumn)) ||
                (columnUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ReasonNameTransColumn))
                )
                {
                    SetValueString(BxPPSDataSet.Me.PDCBooking.ReasonCodeColumn, row, reason.Code);
                }
            }

            /// <summary>
            /// Mirrors OnReasonNameChanged by clearing the hidden reason code when either reason
            /// column is erased.
            /// </summary>
            public override void OnReasonNameErased(string columnUID, int row)
            {
                base.OnReasonNameErased(columnUID, row);

                if (
                (columnUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ReasonCodeColumn)) ||
                (columnUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ReasonNameTransColumn))
                )
                {
                    SetValueString(BxPPSDataSet.Me.PDCBooking.ReasonCodeColumn, row, "");
                }
            }

            public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                // After a press whose row is -1, a blank row is appended if the last row has
                // content; the base handler still runs afterwards.
                if(!eventData.BeforeAction && eventData.Row == -1)
                    AppendRowIfNeeded();

                base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            }

            /// <summary>
            /// Decides whether typing in a cell opens the choose-from-list popup or is handled
            /// inline, then hands the possibly changed flag to the base.
            /// </summary>
            public override void OnChooseFromListBeingTriggered(string columnID, int row, bool tabPressedBefore, bool controlPressedWithTab, ref string currentText, ref bool doCFLPopupForm)
            {
                if (columnID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn))
                {
                    // An empty allocation code opens the popup after Tab; otherwise it counts as
                    // erasing the code and clears the row's dependent fields.
                    if (BxUIComponentBase.IsEmpty(currentText))
                    {
                        if(tabPressedBefore)
                            doCFLPopupForm = true;
                        else
                            OnAllocationCodeErased(row);
                    }
                    else
                    {
                        // A typed code is accepted only if the allocation exists, matches the
                        // row's DocNum when one is set, has type ProductionOrders or
                        // LimitedResources, and has a work center. Each failed check sets the
                        // popup flag instead of rejecting the text.
                        BxPPSDataSet.ResourceAllocationRow alloc = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationGetByCode(App.DBConnectionParams, currentText);
                        if (alloc == null)
                        {
                            doCFLPopupForm = true;
                        }
                        else
                        {
                            int docNum = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, row);
                            // For example, if the row shows DocNum 1050 and the typed allocation
                            // belongs to order 1049, the popup opens.
                            if (!BxCoreUtility.IsEmpty(docNum) && alloc.ProductionOrderDocNum != docNum)
                                doCFLPopupForm = true;

							if(
								(alloc.AllocationType != BxPPSDataSet.VVAllocationTypeEnum.ProductionOrders) &&
								(alloc.AllocationType != BxPPSDataSet.VVAllocationTypeEnum.LimitedResources)
							)
								doCFLPopupForm = true;

							if (BxCoreUtility.IsEmpty(alloc.WorkCenterCode))
								doCFLPopupForm = true;
                        }

                        // Fields are filled inline only when no popup will open; a choice made in
                        // the popup comes back through OnCFLElementsPicked instead.
                        if(!doCFLPopupForm)
                            OnAllocationCodeChanged(alloc, row);
                    }
                }
                else if (
                    (columnID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.PostingDateColumn))
                    )
                {
                    // Posting date: an empty cell opens the popup only after Tab; text that parses
                    // as a date stays in the cell, and any other text opens the popup.
                    if (BxUIComponentBase.IsEmpty(currentText))
                    {
                        if (tabPressedBefore)
                            doCFLPopupForm = true;
                    }
                    else
                    {
                        if (BxCoreUtility.DateParseable(currentText))
                            doCFLPopupForm = false;
                        else
                            doCFLPopupForm = true;
                    }
                }

                base.OnChooseFromListBeingTriggered(columnID, row, tabPressedBefore, controlPressedWithTab, ref currentText, ref doCFLPopupForm);
            }

            /// <summary>
            /// For the allocation code column, opens the work center allocation list and passes it
            /// the row's current DocNum; other columns go only to the base.
            /// </summary>
            public override void OnChooseFromListFormRequested(string columnID, int row, string currentValue)
            {
                int docNum = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, row);

                if (columnID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn))
                    App.ServiceManager.UIFactory.NewCFL_WorkCenterAllocation(this, GRIDUID, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn), row, docNum);
                
                base.OnChooseFromListFormRequested(columnID, row, currentValue);
            }

            /// <summary>
            /// Handles only results for this grid's allocation code column, and takes only the
            /// first selected row's Code.
            /// </summary>
            public override void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
            {
                if (context.MatrixID == GRIDUID && context.ItemUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn))
                {
                    if (result != null && result.Rows.Count > 0)
                    {
                        System.Data.DataRow selectedRow = result.Rows[0];
                        string code = selectedRow["Code"].ToString();
                        try
                        {
                            // The form stays frozen while the code is written and the dependent
                            // fields are filled. OnAllocationCodeChanged freezes and unfreezes
                            // again inside this pair.
                            ContainerForm.Freeze();
                            SetValueString(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn, context.MatrixRow, code);
                            BxPPSDataSet.ResourceAllocationRow alloc = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationGetByCode(App.DBConnectionParams, code);
                            OnAllocationCodeChanged(alloc, context.MatrixRow);
                        }
                        finally
                        {
                            ContainerForm.UnFreeze();
                        }
                    }
                }

                base.OnCFLElementsPicked(result, context);
            }

            public override void ItemEvent_GotFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.ItemEvent_GotFocus(eventData, bubbleEvent);

                // Position is recorded only after the focus change has happened, so it reflects
                // the cell that now has focus.
                if (!eventData.BeforeAction)
                {
                    myCurrentColID = eventData.ColUID;
                    myCurrentRow = eventData.Row;
                }
            }

			public override void ItemEvent_KeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
			{
				base.ItemEvent_KeyDown(eventData, bubbleEvent);
			}

			/// <summary>
			/// After-action validation fills display values (employee name) or appends a row.
			/// Before-action validation checks order, line and work center input and may cancel the
			/// edit by setting the bubble value to false. Negative row indexes are ignored in both
			/// phases.
			/// </summary>
			public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.ItemEvent_Validate(eventData, bubbleEvent);

                if (!eventData.BeforeAction)
                {
                    if (eventData.Row < 0)
                        return;

                    if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn))
                    {
                        // The typed number is looked up as a badge ID; values of zero or below are
                        // not checked at all.
                        int id = GetValueInt(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn, eventData.Row);
                        if (id > 0)
                        {
                            BxPPSDataSet.EmployeesRow res = App.BLLModulesManager.GetMasterDataBLLModule().EmployeeGetByBadgeID(App.DBConnectionParams, id);
                            if (res == null)
                                bubbleEvent.Value = false;
                            else
                            {
                                try
                                {
                                    ContainerForm.Freeze();
                                    // The flag makes SetValueString write only a non-empty name;
                                    // it is reset in finally so it never affects later writes.
                                    SetOnlyNonEmptyValuesWithSetValue = true;
                                    SetValueString(BxPPSDataSet.Me.PDCBooking.EmployeeNameTransColumn, eventData.Row, BxUtility.ConcatenateFullName(res.FirstNameSBO, res.MiddleNameSBO, res.LastNameSBO, App.Language));
                                }
                                finally
                                {
                                    SetOnlyNonEmptyValuesWithSetValue = false;
                                    ContainerForm.UnFreeze();
                                }
                            }
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ConvertedPersonDurationTransColumn))
                    {
                        try
                        {
                            ContainerForm.Freeze();
                            // Leaving the person duration cell appends a blank row when the last
                            // row has content.
                            AppendRowIfNeeded();
                        }
                        finally
                        {
                            ContainerForm.UnFreeze();
                        }
                    }
                }
                else
                {
                    if (eventData.Row < 0)
                        return;

                    // With the flag on, DocNum, DocEntry, line number and work center are
                    // validated; with it off, only the work center is.
                    if (App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
                    {
                        if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn))
                        {
                            try
                            {
                                ContainerForm.Freeze();

                                int docNum = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, eventData.Row);
                                // The order is looked up only when the row has no remembered
                                // DocNum or the value differs. For example, if row 3 remembers
                                // 1200, typing 1200 again does nothing, while typing 1201 queries
                                // again.
                                if (!BxCoreUtility.IsEmpty(docNum))
                                {
                                    int prevDocNum;

                                    if (!myCurrentDocNum.TryGetValue(eventData.Row, out prevDocNum) || docNum != prevDocNum)
                                    {
                                        BxPPSDataObjectSet.ProductionOrdersObjectRow pro = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNum(App.DBConnectionParams, docNum);

                                        // An unknown DocNum only shows an error; the edit is not
                                        // cancelled and the remembered values are left alone.
                                        if (pro == null)
                                        {
                                            App.ShowErrorText(BxPPSLocalization.L.ProductionOrderWithDocNumDoesntExistFormat(docNum));
                                        }
                                        else
                                        {
                                            SetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, eventData.Row, pro.AbsoluteEntrySBO);
                                            // A new order invalidates the line number and every
                                            // field derived from it, so all of them are cleared
                                            // before the new DocNum and DocEntry are remembered.
                                            SetValueString(UID_PRODORDLINENUM, eventData.Row, "");
                                            EmptySomeFields(eventData);

                                            // The accepted DocNum and its DocEntry are remembered
                                            // per row index.
                                            myCurrentDocNum[eventData.Row] = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, eventData.Row);
                                            myCurrentDocEntry[eventData.Row] = pro.AbsoluteEntrySBO;
                                        }
                                    }
                                }
                                else
                                {
                                    // Clearing DocNum clears DocEntry and the line-derived fields;
                                    // the remembered DocNum for the row is left unchanged.
                                    SetValueObject(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, eventData.Row, "");
                                    SetValueString(UID_PRODORDLINENUM, eventData.Row, "");
                                    EmptySomeFields(eventData);
                                }
                            }
                            finally
                            {
                                ContainerForm.UnFreeze();
                            }
                        }
                        else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn))
                        {
                            try
                            {
                                ContainerForm.Freeze();

                                // Mirror of the DocNum branch: a changed DocEntry is resolved to
                                // its DocNum, and the line-derived fields are cleared.
                                int docEntry = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, eventData.Row);
                                if (!BxCoreUtility.IsEmpty(docEntry))
                                {
                                    int prevDocEntry;

                                    if (!myCurrentDocEntry.TryGetValue(eventData.Row, out prevDocEntry) || docEntry != prevDocEntry)
                                    {
                                        BxPPSDataObjectSet.ProductionOrdersObjectRow pro = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocEntryWithProdOrderLine(App.DBConnectionParams, docEntry);

                                        if (pro == null)
                                        {
                                            App.ShowErrorText(BxPPSLocalization.L.ProductionOrderWithIDDoesntExistFormat(docEntry));
                                        }
                                        else
                                        {
                                            SetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, eventData.Row, pro.DocumentNumberSBO);
                                            SetValueString(UID_PRODORDLINENUM, eventData.Row, "");                                            
                                            EmptySomeFields(eventData);

                                            myCurrentDocEntry[eventData.Row] = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, eventData.Row);
                                            myCurrentDocNum[eventData.Row] = pro.DocumentNumberSBO;
                                        }
                                    }
                                }
                                else
                                {
                                    SetValueObject(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, eventData.Row, "");
                                    SetValueString(UID_PRODORDLINENUM, eventData.Row, "");
                                    EmptySomeFields(eventData);
                                }
                            }
                            finally
                            {
                                ContainerForm.UnFreeze();
                            }
                        }
                        else if (eventData.ColUID == UID_PRODORDLINENUM)
                        {
                            try
                            {
                                ContainerForm.Freeze();
                                                                
                                // The line number is parsed with the application's value
                                // formatter, and prodOrdLine stays -1 when the text is not an
                                // integer.
                                string prodOrdLineString = GetValueString(UID_PRODORDLINENUM, eventData.Row);
                                BxSBOValueFormaterService fmtSvc = App.ServiceManager.OpenBxSBOValueFormater();
                                bool isInt = fmtSvc.IntParseable(prodOrdLineString);
                                int prodOrdLine = -1;
                                if (isInt)
                                    prodOrdLine = fmtSvc.IntParse(prodOrdLineString);

                                // Both operands of & are evaluated, and the branch is taken only
                                // for a non-empty integer text; anything else, for example "abc",
                                // falls to the else branch, which clears the cell.
                                if (!BxCoreUtility.IsEmpty(prodOrdLineString) & isInt)
                                {
                                    int prodOrdDocEntry = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, eventData.Row);
                                    // A line number requires an order: without a DocEntry above
                                    // zero the text is cleared and an error is shown.
                                    if (prodOrdDocEntry <= 0)
                                    {
                                        App.ShowErrorText(BxPPSLocalization.L.ProductionOrderShouldBeSelectedBeforeSetting);
                                        SetValueString(UID_PRODORDLINENUM, eventData.Row, "");
                                    }
                                    else
                                    {
                                        string prevProdOrdLineString;

                                        // The line is looked up again only when its text differs
                                        // from the text remembered for this row.
                                        if (!myCurrentDocLineString.TryGetValue(eventData.Row, out prevProdOrdLineString) || prodOrdLineString != prevProdOrdLineString)
                                        {
                                            BxPPSDataSet.ProductionOrders_LinesRow prodOrdLine2 = App.BLLModulesManager.GetBLLModule().ProdOrderLineGetByDocEntryAndDocLine(App.DBConnectionParams, prodOrdDocEntry, prodOrdLine);

                                            if (prodOrdLine2 == null)
                                            {
                                                App.ShowErrorText(BxPPSLocalization.L.ThereIsNoLineNumberInTheGivenProductionFormat(prodOrdLine));
                                                SetValueString(UID_PRODORDLINENUM, eventData.Row, "");
                                                bubbleEvent.Value = false;
                                            }
                                            else
                                            {
                                                // The order line must resolve to an operation
                                                // through its BxID; otherwise the edit is cancelled
                                                // and the line text is kept.
                                                BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrdOper = App.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, prodOrdLine2.BxID, true);

                                                if (prodOrdOper == null)
                                                {
                                                    App.ShowErrorText(BxPPSLocalization.L.TheGivenProductionOrderLineIsNotAnOperatio);
                                                    bubbleEvent.Value = false;
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        // The displayed line is one-based: a VisualOrderSBO
                                                        // of 0 shows as 1, and InsertAllRows subtracts 1
                                                        // again before posting.
                                                        SetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocLineColumn, eventData.Row, prodOrdLine2.VisualOrderSBO + 1);
                                                        SetValueString(BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn, eventData.Row, prodOrdOper.Code);
                                                        SetValueString(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, eventData.Row, prodOrdOper.OperationCode);
                                                        SetOnlyNonEmptyValuesWithSetValue = true;
                                                        SetValueString(BxPPSDataSet.Me.PDCBooking.OperationNameTransColumn, eventData.Row, prodOrdOper.OperationName);
                                                        SetOnlyNonEmptyValuesWithSetValue = false;
                                                        // Choosing a new line clears the work center and
                                                        // resets its remembered value, so the next work
                                                        // center validation always runs its checks.
                                                        SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, eventData.Row, "");
                                                        SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn, eventData.Row, "");
                                                        SetValueString(BxPPSDataSet.Me.PDCBooking.TimeUoMTransColumn, eventData.Row, prodOrdOper.OperationTimeUoM);
                                                        myCurrentWorkCenter[eventData.Row] = "";
                                                    }
                                                    finally 
                                                    {
                                                        SetOnlyNonEmptyValuesWithSetValue = false;
                                                    }

                                                    // The line text is remembered only after the
                                                    // operation has been resolved, so a failed attempt
                                                    // is retried on the next validation.
                                                    myCurrentDocLineString[eventData.Row] = GetValueString(UID_PRODORDLINENUM, eventData.Row);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    SetValueString(UID_PRODORDLINENUM, eventData.Row, "");
                                    EmptySomeFields(eventData);
                                }
                            }
                            finally
                            {
                                ContainerForm.UnFreeze();
                            }
                        }
                        else if ((eventData.ColUID) == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn))
                        {
                            try
                            {
                                ContainerForm.Freeze();

                                string workCenterCode = GetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, eventData.Row);

                                if (!BxCoreUtility.IsEmpty(workCenterCode))
                                {
                                    // A failed existence check cancels the edit but does not
                                    // return, so the order and line checks below still run and may
                                    // show further messages.
                                    if (!CheckWorkCenterCodeExists(workCenterCode))
                                    {
                                        App.ShowErrorText(BxPPSLocalization.L.WorkCenterCodeDoesNotExistFormat(workCenterCode));
                                        bubbleEvent.Value = false;
                                    }
                                    
                                    int prodOrdDocEntry = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, eventData.Row);
                                    if (prodOrdDocEntry <= 0)
                                    {
                                        App.ShowErrorText(BxPPSLocalization.L.ProductionOrderShouldBeSelectedBeforeSetting);
                                        // With no order selected, the line number cell is set to
                                        // null while the work center stays as typed.
                                        SetValueObject(UID_PRODORDLINENUM, eventData.Row, null);
                                    }
                                    else
                                    {
                                        string prodOrdLineString = GetValueString(UID_PRODORDLINENUM, eventData.Row);
                                        BxSBOValueFormaterService fmtSvc = App.ServiceManager.OpenBxSBOValueFormater();
                                        bool isInt = fmtSvc.IntParseable(prodOrdLineString);
                                        int prodOrdLine = -1;
                                        if (isInt)
                                            prodOrdLine = fmtSvc.IntParse(prodOrdLineString);


                                        // Same parsing as the line number branch; the work center
                                        // can be checked only against a valid integer line of the
                                        // order.
                                        if (!BxCoreUtility.IsEmpty(prodOrdLineString) && isInt)
                                        {
                                            BxPPSDataSet.ProductionOrders_LinesRow prodOrdLine2 = App.BLLModulesManager.GetBLLModule().ProdOrderLineGetByDocEntryAndDocLine(App.DBConnectionParams, prodOrdDocEntry, prodOrdLine);

                                            if (prodOrdLine2 == null)
                                            {
                                                App.ShowErrorText(BxPPSLocalization.L.ThereIsNoLineNumberInTheGivenProductionFormat(prodOrdLine));

                                                // When the line no longer exists, the line number,
                                                // displayed line, work center and its name are all
                                                // cleared, and the edit is cancelled.
                                                SetValueObject(UID_PRODORDLINENUM, eventData.Row, null);
                                                SetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocLineColumn, eventData.Row, 0);
                                                SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, eventData.Row, "");
                                                SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn, eventData.Row, "");

                                                bubbleEvent.Value = false;
                                            }
                                            else
                                            {
                                                BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrdOper = App.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, prodOrdLine2.BxID, true);

                                                if (prodOrdOper == null)
                                                {
                                                    App.ShowErrorText(BxPPSLocalization.L.TheGivenProductionOrderLineIsNotAnOperatio);
                                                    bubbleEvent.Value = false;
                                                }
                                                else
                                                {
                                                    string prevWorkCenter;

                                                    // The feature test runs only when the work center
                                                    // differs from the one remembered for the row.
                                                    if (!myCurrentWorkCenter.TryGetValue(eventData.Row, out prevWorkCenter) || workCenterCode != prevWorkCenter)
                                                    {
                                                        string feature = null;
                                                        // The feature comes from the operation's first
                                                        // machine resource requirement; with none, feature
                                                        // stays null and is passed to the query as null.
                                                        BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow res = prodOrdOper.ResourceRequirements.FindFirstRowByOperationIDAndResourceType(prodOrdOper.Code, BxPPSDataSet.VVOperationResourceTypeEnum.Machine);

                                                        if (res != null)
                                                            feature = res.Feature;

                                                        BxPPSDataSet.WorkCenterDataTable workCenters = App.BLLModulesManager.GetBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, feature, true);
                                                        // The typed work center must be among the work
                                                        // centers returned for that feature; otherwise the
                                                        // edit is cancelled and the remembered value is not
                                                        // updated.
                                                        BxPPSDataSet.WorkCenterRow workCenter = workCenters.FindByCode(workCenterCode);

                                                        if (workCenter == null)
                                                        {
                                                            App.ShowErrorText(BxPPSLocalization.L.WorkCenterIsNotValidForTheGivenProductioFormat(workCenterCode));
                                                            bubbleEvent.Value = false;
                                                        }
                                                        else
                                                        {
                                                            SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn, eventData.Row, workCenter.Name);

                                                            // Fills the PREV columns from the last booking for
                                                            // this work center and operation line. When none
                                                            // exists, any earlier PREV values stay in the row.
                                                            BxPPSDataSet.PDCBookingRow pdcBol = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetLast(App.DBConnectionParams, workCenterCode, prodOrdLine2.BxID, false);
                                                            if (pdcBol != null)
                                                            {
                                                                SetValueDate(UID_PREVPOSTDATE, eventData.Row, pdcBol.PostingDate);
                                                                SetValueTime(UID_PREVPOSTTIME, eventData.Row, pdcBol.PostingTime);
                                                                SetValueInt(UID_PREVPOSTCODE, eventData.Row, BxPPSDataSet.VVPDCPostingCode.ToInt(pdcBol.PostingCode));
                                                            }

                                                            BxPPSDataSet.ResourceAllocationDataTable resourceAllocationTable = App.BLLModulesManager.GetBLLModule().ResourceAllocationsReleasedAndUnlimitedQueryByOperationIDAndWorkCenter(App.DBConnectionParams, prodOrdOper.Code, workCenterCode);                                                        
                                                            // When released or unlimited allocations exist for
                                                            // the operation and work center, the first one's
                                                            // code is written to the row; otherwise the
                                                            // allocation code is left as it was.
                                                            if (resourceAllocationTable.Count > 0)
                                                            {
                                                                SetValueString(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn, eventData.Row, resourceAllocationTable[0].Code);
                                                            }

                                                            myCurrentWorkCenter[eventData.Row] = GetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, eventData.Row);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            App.ShowErrorText(BxPPSLocalization.L.LineNumberShouldBeDefined);

                                            SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, eventData.Row, "");
                                            SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn, eventData.Row, "");
                                        }
                                    }
                                }
                                else
                                {
                                    SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn, eventData.Row, "");
                                }
                            }
                            finally
                            {
                                ContainerForm.UnFreeze();
                            }
                        }
                    }
                    else
                    {
                        // With the flag off, work center validation only checks that the code
                        // exists and, when an allocation code is set, that the work center fits
                        // the feature of the allocation's operation. It sets no name or PREV
                        // values.
                        if ((eventData.ColUID) == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn))
                        {
                            try
                            {
                                ContainerForm.Freeze();

                                string workCenterCode = GetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, eventData.Row);

                                if (!BxCoreUtility.IsEmpty(workCenterCode))
                                {
                                    if (!CheckWorkCenterCodeExists(workCenterCode))
                                    {
                                        App.ShowErrorText(BxPPSLocalization.L.WorkCenterCodeDoesNotExistFormat(workCenterCode));
                                        bubbleEvent.Value = false;
                                    }

                                    string allocationCode = GetValueString(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn, eventData.Row);
                                    if (!BxCoreUtility.IsEmpty(allocationCode))
                                    {
                                        BxPPSDataSet.ResourceAllocationRow alloc = App.BLLModulesManager.GetBLLModule().ResourceAllocationGetByCode(App.DBConnectionParams, allocationCode);

                                        // Any lookup that returns null (allocation or operation)
                                        // skips the feature check without cancelling the edit.
                                        if (alloc != null)
                                        {
                                            BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrdOper = App.BLLModulesManager.GetBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, alloc.ProductionOrderOperationID, true);

                                            if (prodOrdOper != null)
                                            {
                                                string feature = null;
                                                BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow res = prodOrdOper.ResourceRequirements.FindFirstRowByOperationIDAndResourceType(prodOrdOper.Code, BxPPSDataSet.VVOperationResourceTypeEnum.Machine);
                                                if (res != null)
                                                    feature = res.Feature;

                                                BxPPSDataSet.WorkCenterDataTable workCenters = App.BLLModulesManager.GetBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, feature, true);
                                                BxPPSDataSet.WorkCenterRow workCenter = workCenters.FindByCode(workCenterCode);

                                                if (workCenter == null)
                                                {
                                                    App.ShowErrorText(BxPPSLocalization.L.WorkCenterIsNotValidForTheGivenProductioFormat(workCenterCode));
                                                    bubbleEvent.Value = false;
                                                }
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn, eventData.Row, "");
                                }
                            }
                            finally
                            {
                                ContainerForm.UnFreeze();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Queries with a one-element code list and returns true when at least one work center
            /// row comes back.
            /// </summary>
            private bool CheckWorkCenterCodeExists(string workCenterCode)
            {
                List<string> l = new List<string>();
                l.Add(workCenterCode);

                BxPPSDataSet.WorkCenterDataTable res = App.BLLModulesManager.GetBLLModule().WorkCentersQueryByWorkCenterCodes(App.DBConnectionParams, l);

                return (res.Count > 0);
            }
            
            
            /// <summary>
            /// Clears the fields derived from the production order line and resets the remembered
            /// line text and work center to empty, so the next validation of either column runs its
            /// lookups again. It does not clear the line number cell, the allocation code, the time
            /// UoM or the PREV columns; callers clear the line number themselves.
            /// </summary>
            private void EmptySomeFields(BxItemEvent eventData)
            {
                SetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocLineColumn, eventData.Row, 0);
                SetValueString(BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn, eventData.Row, "");
                SetValueString(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, eventData.Row, "");
                SetValueString(BxPPSDataSet.Me.PDCBooking.OperationNameTransColumn, eventData.Row, "");
                SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, eventData.Row, "");
                SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn, eventData.Row, "");
                myCurrentDocLineString[eventData.Row] = "";
                myCurrentWorkCenter[eventData.Row] = "";
            }


            /// <summary>
            /// Fills the row from an allocation: the work center from the allocation itself; the
            /// operation code, name and ID and the DocNum from the production order line found
            /// through the allocation's operation ID; the displayed line from its visual line
            /// number (stored in bxID); the time UoM from the manufacturing operation of the line's
            /// item; and the PREV columns from the last booking. It writes neither the DocEntry
            /// column nor the per-row dictionaries.
            /// </summary>
            protected void OnAllocationCodeChanged(BxPPSDataSet.ResourceAllocationRow alloc, int row)
            {
                // Freeze is paired with UnFreeze through finally, so an exception cannot leave
                // the form frozen.
                ContainerForm.Freeze();
                try
                {

                SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, row, alloc.WorkCenterCode);
                SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn, row, alloc.WorkCenterNameTrans);

                BxPPSDataSet.ProductionOrders_LinesRow prodOrd = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, alloc.ProductionOrderOperationID);
                SetValueString(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, row, prodOrd.ItemNoSBO);
                SetValueString(BxPPSDataSet.Me.PDCBooking.OperationNameTransColumn, row, prodOrd.ItemNameTrans);
                SetValueString(BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn, row, prodOrd.BxID);
                // DocNum is set through SetProdOrderDocNum rather than a plain cell write, using
                // the normalized DocNum column name.
                SetProdOrderDocNum(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn), row, prodOrd.DocNumberTrans);
                
                int bxID = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetVisualLineNumberByObjEntry(App.DBConnectionParams, alloc.ProductionOrderOperationID);
                SetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocLineColumn, row, bxID);

                BxPPSDataSet.ManufacturingOperationRow mo = App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, prodOrd.ItemNoSBO);
                SetValueString(BxPPSDataSet.Me.PDCBooking.TimeUoMTransColumn, row, mo.OperationTimeUoM);

                BxPPSDataSet.PDCBookingRow pdcBol = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetLast(App.DBConnectionParams, alloc.WorkCenterCode, prodOrd.BxID, false);
                if(pdcBol != null)
                {
                    SetValueDate(UID_PREVPOSTDATE, row, pdcBol.PostingDate);
                    SetValueTime(UID_PREVPOSTTIME, row, pdcBol.PostingTime);
                    SetValueInt(UID_PREVPOSTCODE, row, BxPPSDataSet.VVPDCPostingCode.ToInt(pdcBol.PostingCode));
                }                

                }
                finally
                {
                    ContainerForm.UnFreeze();
                }
            }

            /// <summary>
            /// Clears every field that OnAllocationCodeChanged fills except the DocNum, and resets
            /// the PREV posting code to Unspecified. It leaves the allocation code itself
            /// unchanged; callers clear it when needed.
            /// </summary>
            protected void OnAllocationCodeErased(int row)
            {
                ContainerForm.Freeze();

                SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, row, "");
                SetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn, row, "");

                SetValueString(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, row, "");
                SetValueString(BxPPSDataSet.Me.PDCBooking.OperationNameTransColumn, row, "");
                SetValueString(BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn, row, "");
                SetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocLineColumn, row, 0);
                SetValueString(BxPPSDataSet.Me.PDCBooking.TimeUoMTransColumn, row, "");

                SetValueString(UID_PREVPOSTDATE, row, "");
                SetValueString(UID_PREVPOSTTIME, row, "");
                SetValueInt(UID_PREVPOSTCODE, row, BxPPSDataSet.VVPDCPostingCode.ToInt(BxPPSDataSet.VVPDCPostingCodeEnum.Unspecified));

                ContainerForm.UnFreeze();
            }

            /// <summary>
            /// An allocation belongs to one order, so erasing the DocNum also clears the allocation
            /// code and everything derived from it.
            /// </summary>
            public override void OnProdOrderDocNumErased(string columnUID, int row)
            {
                base.OnProdOrderDocNumErased(columnUID, row);

                if (columnUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn))
                {
                    SetValueString(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn, row, "");
                    OnAllocationCodeErased(row);
                }
            }

            /// <summary>
            /// Changing the DocNum to another order likewise drops the allocation code and its
            /// derived fields.
            /// </summary>
            public override void OnProdOrderDocNumChanged(string columnUID, int row, BxPPSDataObjectSet.ProductionOrdersObjectRow pro)
            {
                base.OnProdOrderDocNumChanged(columnUID, row, pro);

                if (columnUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn))
                {
                    SetValueString(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn, row, "");
                    OnAllocationCodeErased(row);
                }
            }
            
            #endregion


            #region PDC Specifics

            /// <summary>
            /// A row counts as empty only if it has no employee, no identifying field for the
            /// current mode, no posting date and no posting code other than the default. Quantities, durations and time
            /// are ignored, so a row with only a quantity still counts as empty.
            /// </summary>
            protected bool IsLastRowEmpty()
            {
                // An empty grid is reported as not empty, so AppendRowIfNeeded adds the first row
                // and the trimming loop in CheckAllRowsFilled stops.
                if (RowCount == 0)
                    return false;

                // Values are read from the underlying data table at the last index instead of
                // through the grid's cell getters.
                SBODataTableDA dataTable = GetDataTableData();

                if (!BxCoreUtility.IsEmpty(dataTable.GetValueInt(RowCount - 1, BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn)))
                    return false;

                if (!App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
                {
                    if (!BxCoreUtility.IsEmpty(dataTable.GetValueString(RowCount - 1, BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn)))
                        return false;
                }
                else
                {
                    // With the flag on, the DocEntry, operation ID and work center each count as
                    // identifying; any one of them being set makes the row non-empty.
                    if (!BxCoreUtility.IsEmpty(dataTable.GetValueString(RowCount - 1, BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn)))
                        return false;

                    if (!BxCoreUtility.IsEmpty(dataTable.GetValueString(RowCount - 1, BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn)))
                        return false;

                    if (!BxCoreUtility.IsEmpty(dataTable.GetValueString(RowCount - 1, BxPPSDataSet.Me.PDCBooking.WorkCenterColumn)))
                        return false;
                }


                if (!BxCoreUtility.IsEmpty(dataTable.GetValueDate(RowCount - 1, BxPPSDataSet.Me.PDCBooking.PostingDateColumn)))
                    return false;

                // For example, if the default read is 3 and the row holds 3, the row can still
                // count as empty; any other non-empty code makes it non-empty.
                int postingCode = dataTable.GetValueInt(RowCount - 1, BxPPSDataSet.Me.PDCBooking.PostingCodeColumn);
                if (!BxCoreUtility.IsEmpty(postingCode) && postingCode != DefaultPostingCode)
                    return false;

                return true;
            }

            /// <summary>
            /// Reads the posting code column's default from the CUFD user-defined field table,
            /// matching the table name and the alias without its U_ prefix, and caches the result.
            /// </summary>
            protected int DefaultPostingCode
            {
                get
                {
                    if (myDefaultPostingCode == NO_DEFAULT_POSTING_CODE)
                    {
                        string sqlDefaultSelect =
                            "SELECT Dflt FROM CUFD " +
                            " WHERE TableID = " + BxCoreUtility.ToSQLString(BxCoreUtility.DBTableName(BxPPSDataSet.Me.PDCBooking)) +
                            " AND AliasID = " + BxCoreUtility.ToSQLString(BxCoreUtility.ColumnNameWithoutU_Prefix(BxPPSDataSet.Me.PDCBooking.PostingCodeColumn));

                        using (BxADONETRecordSet defaultRS = new BxADONETRecordSet(App.DBConnectionParams, sqlDefaultSelect))
                        {
                            // When Dflt is null the cache stays at the sentinel, so the query runs
                            // again on the next read.
                            if (defaultRS.GetFieldValue("Dflt") != null)
                                myDefaultPostingCode = defaultRS.GetFieldInt("Dflt");
                        }
                    }
                    return myDefaultPostingCode;
                }
            }

            /// <summary>
            /// Appends exactly one row when the last row has content and does nothing otherwise.
            /// </summary>
            public void AppendRowIfNeeded()
            {
                if (!IsLastRowEmpty())
                {
                    // When focus is in one of the two quantity columns or the two duration columns
                    // and a focus position has been recorded, that cell's value is read before the
                    // append and written back after it, so it is kept across AppendRows.
                    if (
                        (
                            myCurrentColID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn) ||
                            myCurrentColID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn) ||
                            myCurrentColID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ConvertedMachineDurationTransColumn) ||
                            myCurrentColID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ConvertedPersonDurationTransColumn)
                        ) &&
                        (!BxCoreUtility.IsEmpty(myCurrentColID) && myCurrentRow >= 0)
                    )
                    {
                        decimal prevVal = GetValueDecimal(myCurrentColID, myCurrentRow);
                        AppendRows(1);
                        SetValueDecimal(myCurrentColID, myCurrentRow, prevVal);
                    }
                    else
                    {   
                        AppendRows(1);
                    }
                    // The default is read again here through the property; when none exists, the
                    // new row keeps whatever posting code AppendRows gives it.
                    if (DefaultPostingCode != NO_DEFAULT_POSTING_CODE)
                    {
                        // IsLastRowEmpty ignores a posting code equal to this default, so the
                        // appended row still counts as empty and is trimmed before validation.
                        SetValueInt(BxPPSDataSet.Me.PDCBooking.PostingCodeColumn, RowCount - 1, DefaultPostingCode);
                    }
                }
            }

            /// <summary>
            /// Returns false at the first row that fails a check, after showing a message with the
            /// one-based row number. For example, a third row without an employee reports "3".
            /// Trailing empty rows are deleted first and are never checked; rows already marked
            /// Inserted are still checked.
            /// </summary>
            protected bool CheckAllRowsFilled()
            {
                // Stops once the last row has content or the grid is empty, because IsLastRowEmpty
                // returns false when RowCount is 0.
                while (IsLastRowEmpty())
                    DeleteRow(RowCount - 1);

                SBODataTable dataTable = GetDataTableData();

                for (int i = 0; i < RowCount; i++)
                {
                    int empID = GetValueInt(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn, i);
                    string allocCode = GetValueString(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn, i);
                    DateTime postingDate = GetValueDate(BxPPSDataSet.Me.PDCBooking.PostingDateColumn, i);
                    string postingTime = GetValueString(BxPPSDataSet.Me.PDCBooking.PostingTimeColumn, i);
                    int postCode = GetValueInt(BxPPSDataSet.Me.PDCBooking.PostingCodeColumn, i);
                    decimal compquant = GetValueDecimal(BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn, i);
                    decimal rejecquant = GetValueDecimal(BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn, i);
                    decimal duration = GetValueDecimal(BxPPSDataSet.Me.PDCBooking.ConvertedMachineDurationTransColumn, i);
                    decimal prodTime = GetValueDecimal(BxPPSDataSet.Me.PDCBooking.ConvertedPersonDurationTransColumn, i);

                    // Outside the production order DocEntry and line mode these two values are set
                    // to null placeholders and are not checked.
                    int prodOrdDocEntry = (App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC) ? (GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, i)) : (BxCoreUtility.NULL_Int);
                    string prodOrdString = (App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC) ? (GetValueString(UID_PRODORDLINENUM, i)) : (null);
                    string workCenter = GetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, i);

                    if (BxUIComponentBase.IsEmpty(empID))
                    {
                        App.ShowErrorText(BxPPSLocalization.L.RowEmployeeIDIsMissingFormat((i + 1).ToString()));
                        return false;
                    }

                    if (!App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
                    {
                        // With the flag off, a row needs both an allocation code and a work
                        // center; the work center normally comes from the allocation.
                        if (BxUIComponentBase.IsEmpty(allocCode))
                        {
                            App.ShowErrorText(BxPPSLocalization.L.RowAllocationCodeIsMissingFormat((i + 1).ToString()));
                            return false;
                        }
                        if (BxUIComponentBase.IsEmpty(workCenter))
                        {
                            App.ShowErrorText(BxPPSLocalization.L.RowProductionOrderDocEntryDocLineAndWoFormat((i + 1).ToString()));
                            return false;
                        }
                    }
                    else
                    {
                        // With the flag on, the line number text is checked rather than the
                        // displayed DocLine column.
                        if ((BxUIComponentBase.IsEmpty(prodOrdDocEntry) || BxUIComponentBase.IsEmpty(prodOrdString)) || BxUIComponentBase.IsEmpty(workCenter))
                        {
                            App.ShowErrorText(BxPPSLocalization.L.RowProductionOrderDocEntryDocLineAndWoFormat((i + 1).ToString()));
                            return false;
                        }
                    }
                            
                    
                    if (BxUIComponentBase.IsEmpty(postingDate))
                    {
                        App.ShowErrorText(BxPPSLocalization.L.RowPostingDateIsMissingFormat((i + 1).ToString()));
                        return false;
                    }

                    if (BxUIComponentBase.IsEmpty(postingTime))
                    {
                        App.ShowErrorText(BxPPSLocalization.L.RowPostingTimeIsMissingFormat((i + 1).ToString()));
                        return false;
                    }

                    if (BxUIComponentBase.IsEmpty(postCode))
                    {
                        App.ShowErrorText(BxPPSLocalization.L.RowPostingCodeIsMissingFormat((i + 1).ToString()));
                        return false;
                    }

                    // Quantities and durations may be zero but must not be negative.
                    if (compquant < 0.0M)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.RowCompletedQuantityIsNegativeFormat((i + 1).ToString()));
                        return false;
                    }

                    if (rejecquant < 0.0M)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.RowRejectedQuantityIsNegativeFormat((i + 1).ToString()));
                        return false;
                    }

                    if (duration < 0.0M)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.RowMachineDurationIsNegativeFormat((i + 1).ToString()));
                        return false;
                    }

                    if (prodTime < 0.0M)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.RowPersonDurationIsNegativeFormat((i + 1).ToString()));
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Posts every valid row not yet marked Inserted. done is false only when validation
            /// fails; inventoryTransactionSuccess is the AND of the posting results of the rows
            /// actually posted.
            /// </summary>
            public void InsertAllRows(out bool done, out bool inventoryTransactionSuccess)
            {
                if (!CheckAllRowsFilled())
                {
                    done = false;
                    inventoryTransactionSuccess = false;
                    return;
                }

                SBODataTable dataTable = GetDataTableData();

                // After the trimming in CheckAllRowsFilled the last row normally has content; this
                // check leaves out an empty last row should one remain.
                int max = RowCount - 1;
                if (IsLastRowEmpty())
                    max--;

                inventoryTransactionSuccess = true;

                string processInfo = null;
                string bookingCode = null;

                for (int i = 0; i <= max; i++)
                {
                    // Skipping already inserted rows lets OK be pressed again after a partial run
                    // without posting those rows twice.
                    bool inserted = GetValueBool(UID_INSERTED, i);
                    if (inserted)
                        continue;
                    
                    // Each row gets its own one-row booking table and its own output tables for
                    // serial/batch, material and product quantities.
                    BxPPSDataSet.PDCBookingDataTable res = BxPPSDataSet.Me.NewPDCBookingDataTable();
                    BxPPSDataSet.PDCBookingRow newRow = res.NewPDCBookingRow();
                    BxPPSDataSet.PDCSerialBatchDataTable serbatTable = BxPPSDataSet.Me.NewPDCSerialBatchDataTable();
                    BxPPSDataSet.PDCMaterialQuantitiesDataTable matquantTable = BxPPSDataSet.Me.NewPDCMaterialQuantitiesDataTable();
                    BxPPSDataSet.PDCProductQuantitiesDataTable prodquantTable = BxPPSDataSet.Me.NewPDCProductQuantitiesDataTable();
                            
                    //Retrieving information from the matrix
                    newRow.EmployeeID = GetValueInt(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn, i);
                    newRow.EmployeeNameTrans = GetValueString(BxPPSDataSet.Me.PDCBooking.EmployeeNameTransColumn, i);
                    newRow.AllocationCode = GetValueString(BxPPSDataSet.Me.PDCBooking.AllocationCodeColumn, i);
                    newRow.PostingDate = GetValueDate(BxPPSDataSet.Me.PDCBooking.PostingDateColumn, i);
                    newRow.PostingTime = GetValueTime(BxPPSDataSet.Me.PDCBooking.PostingTimeColumn, i);
                    newRow.PostingCode = BxPPSDataSet.VVPDCPostingCode.ToEnum(GetValueInt(BxPPSDataSet.Me.PDCBooking.PostingCodeColumn, i));
                    // The hidden reason code is copied only for NoProductionMachine bookings, and
                    // only when it is not empty.
                    if (newRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.NoProductionMachine)
                    {
                        string reasonCode = GetValueString(BxPPSDataSet.Me.PDCBooking.ReasonCodeColumn, i);

                        if (!BxCoreUtility.IsEmpty(reasonCode))
                            newRow.ReasonCode = reasonCode;
                    }
                    newRow.CompletedQuantity = GetValueDecimal(BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn, i);
                    newRow.RejectedQuantity = GetValueDecimal(BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn, i);
                    newRow.ConvertedMachineDurationTrans = GetValueDecimal(BxPPSDataSet.Me.PDCBooking.ConvertedMachineDurationTransColumn, i);
                    newRow.ConvertedPersonDurationTrans = GetValueDecimal(BxPPSDataSet.Me.PDCBooking.ConvertedPersonDurationTransColumn, i);
                    newRow.TimeUoMTrans = GetValueString(BxPPSDataSet.Me.PDCBooking.TimeUoMTransColumn, i);
                    newRow.ProductionOrderOperationID = GetValueString(BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn, i);
                    // The DocEntry comes from the grid only when the flag is on; otherwise it is
                    // resolved from the DocNum below.
                    if(App.ServiceManager.ConfigService.UseProductionOrderDocEntryAndLineForPDC)
                        newRow.ProductionOrderDocEntry = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocEntryColumn, i);

                    BxPPSDataObjectSet.ProductionOrdersObjectRow pro = null;
                    // With a DocEntry, the order is looked up by it and the DocNum is taken from
                    // the order. Without one, or when that lookup finds nothing, the DocNum cell
                    // is used to find the order and its DocEntry.
                    if(!BxCoreUtility.IsEmpty(newRow.ProductionOrderDocEntry))
                        pro = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, newRow.ProductionOrderDocEntry);
                    if (pro == null)
                    {
                        newRow.ProductionOrderDocNum = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, i);
                        pro = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocNum(App.DBConnectionParams, newRow.ProductionOrderDocNum);
                        newRow.ProductionOrderDocEntry = pro.AbsoluteEntrySBO;
                    }
                    else
                        newRow.ProductionOrderDocNum = pro.DocumentNumberSBO;

                    // Converts the one-based displayed line back to zero-based; for example, a
                    // cell showing 4 is stored as 3.
                    newRow.ProductionOrderDocLine = GetValueInt(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocLineColumn, i) - 1;
                    newRow.OperationCode = GetValueString(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, i);
                    newRow.OperationNameTrans = GetValueString(BxPPSDataSet.Me.PDCBooking.OperationNameTransColumn, i);
                    newRow.WorkCenter = GetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, i);
                    newRow.WorkCenterNameTrans = GetValueString(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn, i);
                    BxUnitConversionModule ucm = App.BLLModulesManager.GetUnitConversionModule();
                    // Durations are converted from the row's time UoM to the base time unit,
                    // passing through double and back to decimal.
                    newRow.MachineDuration = Convert.ToDecimal(ucm.ConvertToBaseTime(Convert.ToDouble(newRow.ConvertedMachineDurationTrans), newRow.TimeUoMTrans));
                    newRow.PersonDuration = Convert.ToDecimal(ucm.ConvertToBaseTime(Convert.ToDouble(newRow.ConvertedPersonDurationTrans), newRow.TimeUoMTrans));

					// This configuration option decides whether a new booking starts as
					// DeclarationInWork or as PendingDeclaration.
					if (App.ServiceManager.ConfigService.PDCUseDirectStateOption)
						newRow.InventoryProcessState = BxPPSDataSet.VVPDCProcessStateEnum.DeclarationInWork;
					else
						newRow.InventoryProcessState = BxPPSDataSet.VVPDCProcessStateEnum.PendingDeclaration;

                    BxCoreUtility.SetCodeAndName(newRow, 1, true);

                    res.AddPDCBookingRow(newRow);
                            
                    // The quantity tables generated here are passed both to the serial/batch check
                    // and to the posting call below.
                    App.BLLModulesManager.GetPDCBLLModule().PDCBookingGenerateQuantities(App.DBConnectionParams, newRow, out serbatTable, out matquantTable, out prodquantTable);

                    // Rows whose generated materials or products include serial or batch managed
                    // items are not posted. Only a message box is shown, the row stays unmarked,
                    // and it does not affect inventoryTransactionSuccess.
                    if (App.BLLModulesManager.GetPDCBLLModule().PDCBookingContainsSerBatItem(App.DBConnectionParams, matquantTable, prodquantTable))
                    {
                        App.MessageBox(BxPPSLocalization.L.PDCBookingAtLineCouldNotBeInsertedBecauseSomeOfTheMilestonedMaterialsOrProductsAreManagedBySerialOrBatchNumbersFormat(i+1));
                    }
                    else
                    {
                        // processInfo and bookingCode are passed by reference and shared across
                        // iterations; bookingCode receives the code written into the row below.
                        bool postDoc = App.BLLModulesManager.GetPDCBLLModule().PDCBookingCreateAndProcess(App.DBConnectionParams, newRow,
                                                                      serbatTable, matquantTable, prodquantTable, ref processInfo, ref bookingCode,
                                                                      new BxPPSBLLModule.FreeAllocationForOperationDelegate(new BxPPSBSMRP(App.DIApplication as BxPPSIDICore).FreeAllocationsForOperation));

                        // EndOfOperation bookings also free the operation's allocations through
                        // the MRP service after the booking is processed.
                        if (newRow.PostingCode == BxPPSDataSet.VVPDCPostingCodeEnum.EndOfOperation)
                        {
                            BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrdOper = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, newRow.ProductionOrderOperationID);
                            App.ServiceManager.OpenBxPPSBSMRP().FreeAllocationsForOperation(prodOrdOper);
                        }

                        inventoryTransactionSuccess = inventoryTransactionSuccess && postDoc;

                        // The row is marked Inserted and gets its booking code even when postDoc
                        // is false; that failure is reported only through the combined success
                        // flag.
                        SetValueBool(UID_INSERTED, i, true);

                        SetValueString(BxPPSDataSet.Me.PDCBooking.CodeColumn, i, bookingCode);

                        // Writes the row's user-defined data, keyed by the booking code just set,
                        // to the database.
                        SaveUDFDataToDatabase(i);

                    }
                }
                        
                // Reached after every unmarked row has been either posted or skipped for
                // serial/batch items.
                done = true;
            }

            #endregion
        }
        #endregion
    }
}
