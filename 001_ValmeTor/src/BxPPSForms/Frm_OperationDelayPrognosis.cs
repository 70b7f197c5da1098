/*
 * Shows a grid of delay prognoses for production order operations and lets the user pick the time
 * unit the delays are shown in. Once loading finishes, AfterLoadCompleted fills the unit combo,
 * selects the days unit and runs the calculation. The calculation gets a report table from the
 * production order module and hands it to the nested grid. The grid first writes every row, then
 * converts each row's stored second values into the chosen unit. Picking another unit reconverts
 * only the rows already shown, while the Refresh button recalculates the whole table. Link presses
 * in the grid open the related production order, purchase order or employee, passing extra data
 * through the shared PostOffice.
 */
using System;
using BxDALforSBODIAPI;
using BxLib;
using BxLibCore;
using BxPPSBLLModules;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;
using SAPbobsCOM;
using SAPbouiCOM;
using Q = BxPPSDataSets.BxPPSDataSet;
using Recordset = SAPbobsCOM.Recordset;

namespace ValmeTor.BxPPSForms
{
    public class Frm_OperationDelayPrognosis : BxPPSFormDA
    {
        public const string FORM_TYPE_CODE = "BXPPSOpDP";
        public const string UID_BUTTONREFRESH = "BXBTREFR";

        /// <summary>
        /// Nested grid that holds the report rows; it keeps its own reference to the last table it
        /// was filled from.
        /// </summary>
        protected Grd_OperationDelayGrid myGrid;
        /// <summary>
        /// Combo of time units; its selected code drives how delay values are converted for
        /// display.
        /// </summary>
        protected BxLabeledItem myTimeUoMComboBox;

        protected ValmeTor App
        {
            get { return (ValmeTor) base.App; }
        }
        
        /// <summary>
        /// Opens a fixed-size 800x600 form in Add mode with the localized title.
        /// </summary>
        public Frm_OperationDelayPrognosis(BxApplication app)
            : base(app, BxFormBorderStyle.FixedSingle, FORM_TYPE_CODE,
            L.OperationDelayPrognosis, 800, 600, SAPbouiCOM.BoAutoFormMode.afm_Add, null, null)
        {
        }
        
        /// <summary>
        /// Builds a one-row box with the unit combo, a 30-row grid below it, plus Refresh and
        /// Cancel buttons. The combo does not affect the form mode, so changing the unit leaves the
        /// Add-mode form unchanged. The test data source is created here so that
        /// CalculateDelayPrognosis can later read and clear it.
        /// </summary>
        public override void InitializeComponent()
        {
            BxItemBox mainControlsGroup = new BxItemBox(App, this,
                new BxLayoutConditions(1,true));


            myTimeUoMComboBox = mainControlsGroup.AddLabeledComboBox(
                BxResourceManagerSet.Me.GetDataColumnCaption(Q.Me.OperationDelayPrognosisReport.DelayTimeUnitTransColumn, false), 
                BxCoreUtility.GetNormalizedColumnName(Q.Me.OperationDelayPrognosisReport.DelayTimeUnitTransColumn), 
                0, BxLinkedObject.None, BxCoreUtility.GetNormalizedColumnName(Q.Me.OperationDelayPrognosisReport.DelayTimeUnitTransColumn), null, 
                BxDataType.String, BxCoreUtility.GetDataColumnMaxLength(Q.Me.OperationDelayPrognosisReport.DelayTimeUnitTransColumn));
            myTimeUoMComboBox.DataEntryItem.AffectsFormMode = false;

            myGrid = new Grd_OperationDelayGrid(App, this, 
                new BxLayoutConditions(2,true), 30);

            AddButton(L.Refresh, UID_BUTTONREFRESH);  
            AddCancelButton();
            CreateTestDataSourceIfNotExists();

            base.InitializeComponent();
        }


        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            // Reacts only to the after-action phase, so refresh runs once the press has been
            // processed.
            if (!eventData.BeforeAction)
            {
                switch (eventData.ItemUID)
                {
                    case UID_BUTTONREFRESH:
                        OnRefreshButtonPressed();
                        break;
                }
            }
        }

        
        public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ComboSelect(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                // Only the unit combo is handled; the grid is reconverted in place, with freezing,
                // without recalculating.
                if (eventData.ItemUID == myTimeUoMComboBox.DataEntryItem.UniqueID)
                {
                    string delayTimeUoMCurrent = myTimeUoMComboBox.ValueAsString;
                    myGrid.OnDelayTimeUoMChanged(delayTimeUoMCurrent, true);
                    // Remembering the unit here makes the next Refresh calculate with the newly
                    // chosen unit.
                    myTimeUoM = delayTimeUoMCurrent;
                }
            }
        }

        
        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            // The combo must be filled before a value is set on it, so that the days code set next
            // is one of its entries.
            FillComboBoxValues();
            myTimeUoM = App.BLLModulesManager.GetUnitConversionModule().TimeUnits.GetDaysUnit().Code;
            base.SetUDSStringValue(myTimeUoMComboBox, myTimeUoM);
            // Runs the first calculation automatically, so the grid is populated as soon as the
            // form opens.
            CalculateDelayPrognosis();
        }


        #region Delays calculation

        /// <summary>
        /// Unit code passed to the delay calculation; set to days at load and replaced on each
        /// combo selection.
        /// </summary>
        private string myTimeUoM;
        
        protected void FillComboBoxValues()
        {
            Q.TimeUnitsDataTable timeUnits = App.BLLModulesManager.GetUnitConversionModule().TimeUnits;
            // Adds one combo entry per time unit, with its code as the value and its name as the
            // description.
            foreach (Q.TimeUnitsRow item in timeUnits)
            {
                myTimeUoMComboBox.ComboBox.ValidValues.Add(item.Code, item.Name);
            }
        }

        protected void OnRefreshButtonPressed()
        {
            CalculateDelayPrognosis();
        }

        /// <summary>
        /// The outer try/finally always stops the progress bar, and the inner one always unfreezes
        /// the form, even when the calculation or grid fill throws.
        /// </summary>
        protected void CalculateDelayPrognosis()
        {
            try
            {
                App.StartProgressBar(L.CalculatingOperationDelayPrognosis, 1);

                string imagesDir = BxUtility.PathGetFullBxImagesDir(App.DICompany._DICompany);
                DateTime now = App.GetDateTimeNow();

                // A positive integer in the test data source shifts "now" forward by that many
                // days. For example, "3" makes the calculation run for today plus 3 days and shows
                // a blue note. Empty, zero or negative values leave the real current time. The
                // value is cleared when read, so the shift applies to a single calculation only.
                string testDataSourceValue = GetTestDataSourceValueAndClear();
                if (!BxCoreUtility.IsEmpty(testDataSourceValue)
                    && BxCoreUtility.IntParse(testDataSourceValue) > 0)
                {
                    int addDays = BxCoreUtility.IntParse(testDataSourceValue);
                    now = App.GetDateTimeNow().AddDays(addDays);
                    App.ShowBlueText(L.TestHelperDelayWillBeCalculatedForNowFormat(addDays, now.ToShortDateString()));
                }

                // The calculation receives the stored unit, the images directory and the possibly
                // shifted time, and returns the full report table.
                Q.OperationDelayPrognosisReportDataTable delaysDataTable = App.BLLModulesManager.GetProdOrderBLLModule()
                    .CalculateDelayPrognosis(App.DBConnectionParams, myTimeUoM, imagesDir, now);
                    
                try
                {
                    // The grid methods below get doFreeze false because the form is already frozen
                    // here.
                    Freeze();

                    string delayTimeUoMCurrent = myTimeUoMComboBox.ValueAsString;
                    myGrid.FillGrid(delaysDataTable, false);
                    // Rows are written first and then converted to the unit currently shown in the
                    // combo, because the conversion reads from the table that FillGrid has just
                    // stored.
                    myGrid.OnDelayTimeUoMChanged(delayTimeUoMCurrent, false);
                }
                finally { UnFreeze(); }
            }
            finally { App.StopProgressBar(); }
        }

        public static readonly decimal DELAY_TOLERANCE_FACTOR = 0.1M;

        #endregion

        /// <summary>
        /// Shows all delays in production orders/ their operations in a grid.
        /// </summary>
        public class Grd_OperationDelayGrid : BxPPSGridDA
        {
            /// <summary>
            /// Unique ID of the grid item on the form.
            /// </summary>
            public const string GRIDUID = "GRDOPDEL";


            protected BxGridColumn myOperationCodeColumn;
            protected BxGridColumn myOperationNameColumn;
            protected BxGridColumn myMainProductCodeColumn;
            protected BxGridColumn myMainProductNameColumn;
            protected BxGridColumn myProdOrderDocNumberColumn;
            protected BxGridColumn myProdOrderDocEntryColumn;
            protected BxGridColumn myProdOrderDocLineColumn;
            protected BxGridColumn myProdOrderLineVisualOrderColumn;
            protected BxGridColumn myProdOrderOperationIDColumn;
            protected BxGridColumn myDelayTypeIconColumn;
            protected BxGridColumn myDelayTypeColumn;
            protected BxGridColumn myDelayPlannedColumn;
            protected BxGridColumn myDelayRealColumn;
            protected BxGridColumn myDelayTimeUoMColumn;
            /// <summary>
            /// Source table of the rows currently shown. Grid row i matches table row i, and
            /// OnDelayTimeUoMChanged depends on that.
            /// </summary>
            protected Q.OperationDelayPrognosisReportDataTable myDelaysTable;

            
            /// <summary>
            /// The row count given by the form (30) sets the grid's initial row count; the grid is
            /// created read-only.
            /// </summary>
            public Grd_OperationDelayGrid(BxApplication app, BxUIComponent parent, 
                BxLayoutConditions layoutConditions, int rows)
                : base(app, parent, layoutConditions, GRIDUID, rows, false, null)
            { }

            /// <summary>
            /// Declares the columns in display order. The DocEntry, DocLine, employee ID and
            /// purchase order DocEntry columns are hidden but still filled, because the link
            /// handler reads them to find which document or employee to open. The picture column
            /// shows the delay type icon, and combo columns show descriptions instead of codes.
            /// </summary>
            public override void InitializeComponent()
            {
                var r = Q.Me.OperationDelayPrognosisReport;

                myDelayTypeIconColumn = AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(r.DelayTypeIconTransColumn, true),
                    BxCoreUtility.GetNormalizedColumnName(r.DelayTypeIconTransColumn),
                    BoGridColumnType.gct_Picture, BoFieldsType.ft_AlphaNumeric, 100);
                myDelayTypeColumn = AddColumnForDataColumn(r.DelayTypeTransColumn);
                myDelayTypeColumn.ComboDisplayDescription = true;
                myOperationCodeColumn = AddColumnForDataColumn(r.OperationCodeTransColumn, BoLinkedObject.lf_Items);
                myOperationNameColumn = AddColumnForDataColumn(r.OperationNameTransColumn);
                myMainProductCodeColumn = AddColumnForDataColumn(r.MainProductCodeTransColumn, BoLinkedObject.lf_Items);
                myMainProductNameColumn = AddColumnForDataColumn(r.MainProductNameTransColumn);

                myProdOrderDocNumberColumn = AddColumnForDataColumnProdOrderDocNum(r.ProductionOrderDocNumTransColumn, BxPPSProdOrderDocNumFilter.tp_AllOpen);


                myProdOrderDocEntryColumn = AddColumnForDataColumn(r.ProductionOrderDocEntryTransColumn);
                myProdOrderDocEntryColumn.Visible = false;
                myProdOrderDocLineColumn = AddColumnForDataColumn(r.ProductionOrderDocLineTransColumn);
                myProdOrderLineVisualOrderColumn = AddColumnForDataColumn(r.ProductionOrderLineVisualOrderTransColumn);

                myProdOrderDocLineColumn.Visible = false;
                myProdOrderOperationIDColumn = AddColumnForDataColumn(r.ProductionOrderOperationIDTransColumn, BoLinkedObject.lf_Items);
                
                AddColumnForDateAndTime(r.OperationBeginDateTransColumn);
                AddColumnForDateAndTime(r.OperationDueDateTransColumn);
                AddColumnForDateAndTime(r.ExpectedPlannedEndDateFromLastPDCTransColumn);
                AddColumnForDateAndTime(r.ExpectedRealEndDateFromLastPDCTransColumn);
                myDelayPlannedColumn = AddColumnForDataColumn(r.DelayWithPlannedPerformanceFromLastPDCConvertedTransColumn);
                myDelayRealColumn = AddColumnForDataColumn(r.DelayWithRealPerformanceFromLastPDCConvertedTransColumn);

                AddColumnForDateAndTime(r.ExpectedPlannedEndDateFromNowTransColumn);
                AddColumnForDateAndTime(r.ExpectedRealEndDateFromNowTransColumn);
                AddColumnForDataColumn(r.DelayWithPlannedPerformanceFromNowConvertedTransColumn);
                AddColumnForDataColumn(r.DelayWithRealPerformanceFromNowConvertedTransColumn);
                myDelayTimeUoMColumn = AddColumnForDataColumn(r.DelayTimeUnitTransColumn);
                myDelayTimeUoMColumn.ComboDisplayDescription = true;
                
                AddColumnForDataColumn(r.PlannedQuantityTransColumn);
                AddColumnForDataColumn(r.CompletedQuantityTransColumn);
                AddColumnForDataColumn(r.RejectedQuantityTransColumn);
                AddColumnForDateAndTime(r.LastPDCDateTransColumn);
                BxGridColumn lastPDCBookingTypeColumn = AddColumnForDataColumn(r.LastPDCBookingTypeTransColumn);
                lastPDCBookingTypeColumn.ComboDisplayDescription = true;
                AddColumnForDataColumn(r.LastPDCEmployeeIDTransColumn, BoLinkedObject.lf_Employee).Visible = false;
                AddColumnForDataColumn(r.LastPDCEmployeeNameTransColumn, BoLinkedObject.lf_Items);

                AddColumnForDataColumn(r.IsPinnedTransColumn);
                AddColumnForDateAndTime(r.PinnedStartDateTransColumn);

                AddColumnForDataColumn(r.SupplierCodeTransColumn, BoLinkedObject.lf_BusinessPartner);
                AddColumnForDataColumn(r.SupplierNameTransColumn);
                AddColumnForDataColumn(r.PurchaseOrderDocEntryTransColumn, BoLinkedObject.lf_PurchaseOrder).Visible = false;
                AddColumnForDataColumn(r.PurchaseOrderDocNumberTransColumn, BoLinkedObject.lf_PurchaseOrder);
                AddColumnForDataColumn(r.PurchaseOrderDueDateTransColumn);
                AddColumnForDataColumn(r.PurchaseOrderMaterialCodeTransColumn, BoLinkedObject.lf_Items);
                AddColumnForDataColumn(r.PurchaseOrderMaterialNameTransColumn);
                AddColumnForDataColumn(r.PurchaseOrderOpenQuantityTransColumn);
                AddColumnForDataColumn(r.PurchaseOrderOrderedQuantityTransColumn);
                SelectionMode = BoMatrixSelect.ms_Auto;
                Editable = false;

                base.InitializeComponent();
            }




            /// <summary>
            /// Replaces the grid content with the given table. After clearing, exactly
            /// delaysTable.Count rows are appended and filled in enumeration order, so row indexes
            /// line up with the stored table. Freezing is optional so that callers that already
            /// froze the form do not nest it. Converted delay columns are not written here;
            /// OnDelayTimeUoMChanged fills them.
            /// </summary>
            public void FillGrid(Q.OperationDelayPrognosisReportDataTable delaysTable, bool doFreeze)
            {
                try
                {
                    if (doFreeze)
                        ContainerForm.Freeze();

                    EmptyFast();
                    AppendRows(delaysTable.Count);
                    SBODataTableDA dt = GetDataTableData();

                    int row = 0;

                    // Stored before the loop so that later unit changes read the same rows that
                    // are displayed.
                    myDelaysTable = delaysTable;
                    foreach (Q.OperationDelayPrognosisReportRow r in delaysTable)
                    {
                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.OperationCodeTransColumn, r.OperationCodeTrans);
                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.OperationNameTransColumn, r.OperationNameTrans);
                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.MainProductCodeTransColumn, r.MainProductCodeTrans);
                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.MainProductNameTransColumn, r.MainProductNameTrans);
                        dt.SetValueInt(row, Q.Me.OperationDelayPrognosisReport.ProductionOrderDocNumTransColumn, r.ProductionOrderDocNumTrans);
                        dt.SetValueInt(row, Q.Me.OperationDelayPrognosisReport.ProductionOrderDocEntryTransColumn, r.ProductionOrderDocEntryTrans);
                        dt.SetValueInt(row, Q.Me.OperationDelayPrognosisReport.ProductionOrderDocLineTransColumn, r.ProductionOrderDocLineTrans);
                        dt.SetValueInt(row, Q.Me.OperationDelayPrognosisReport.ProductionOrderLineVisualOrderTransColumn, r.ProductionOrderLineVisualOrderTrans);
                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.ProductionOrderOperationIDTransColumn, r.ProductionOrderOperationIDTrans);

                        // Date and time come as separate fields and are merged into one grid cell
                        // by SetDateAndTimeValue.
                        SetDateAndTimeValue(dt, row, Q.Me.OperationDelayPrognosisReport.OperationBeginDateTransColumn, 
                            r.OperationBeginDateTrans, r.OperationBeginTimeTrans);
                        SetDateAndTimeValue(dt, row, Q.Me.OperationDelayPrognosisReport.OperationDueDateTransColumn, 
                            r.OperationDueDateTrans, r.OperationDueTimeTrans);

                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.DelayTypeIconTransColumn, r.DelayTypeIconTrans);
                        // Enumerated values are stored as integers; the combo column maps them
                        // back to descriptions through ValidValues.
                        dt.SetValueInt(row, Q.Me.OperationDelayPrognosisReport.DelayTypeTransColumn, Q.VVDelayType.ToInt(r.DelayTypeTrans));

                        SetDateAndTimeValue(dt, row, Q.Me.OperationDelayPrognosisReport.ExpectedPlannedEndDateFromLastPDCTransColumn, 
                            r.ExpectedPlannedEndDateFromLastPDCTrans, r.ExpectedPlannedEndTimeFromLastPDCTrans);
                        SetDateAndTimeValue(dt, row, Q.Me.OperationDelayPrognosisReport.ExpectedPlannedEndDateFromNowTransColumn, 
                            r.ExpectedPlannedEndDateFromNowTrans, r.ExpectedPlannedEndTimeFromNowTrans);
                        SetDateAndTimeValue(dt, row, Q.Me.OperationDelayPrognosisReport.ExpectedRealEndDateFromLastPDCTransColumn, 
                            r.ExpectedRealEndDateFromLastPDCTrans, r.ExpectedRealEndTimeFromLastPDCTrans);
                        SetDateAndTimeValue(dt, row, Q.Me.OperationDelayPrognosisReport.ExpectedRealEndDateFromNowTransColumn, 
                            r.ExpectedRealEndDateFromNowTrans, r.ExpectedRealEndTimeFromNowTrans);
                        
                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.DelayTimeUnitTransColumn, r.DelayTimeUnitTrans);
                        dt.SetValueDecimal(row, Q.Me.OperationDelayPrognosisReport.PlannedQuantityTransColumn, r.PlannedQuantityTrans);
                        dt.SetValueDecimal(row, Q.Me.OperationDelayPrognosisReport.CompletedQuantityTransColumn, r.CompletedQuantityTrans);
                        dt.SetValueDecimal(row, Q.Me.OperationDelayPrognosisReport.RejectedQuantityTransColumn, r.RejectedQuantityTrans);
                        SetDateAndTimeValue(dt, row, Q.Me.OperationDelayPrognosisReport.LastPDCDateTransColumn, 
                            r.LastPDCDateTrans, r.LastPDCTimeTrans);
                        dt.SetValueInt(row, Q.Me.OperationDelayPrognosisReport.LastPDCBookingTypeTransColumn, Q.VVPDCPostingCode.ToInt(r.LastPDCBookingTypeTrans));
                        dt.SetValueInt(row, Q.Me.OperationDelayPrognosisReport.LastPDCEmployeeIDTransColumn, r.LastPDCEmployeeIDTrans);
                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.LastPDCEmployeeNameTransColumn, r.LastPDCEmployeeNameTrans);

                        dt.SetValueBool(row, Q.Me.OperationDelayPrognosisReport.IsPinnedTransColumn, r.IsPinnedTrans);
                        SetDateAndTimeValue(dt, row, Q.Me.OperationDelayPrognosisReport.PinnedStartDateTransColumn, r.PinnedStartDateTrans, 
                            r.PinnedStartTimeTrans);

                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.SupplierCodeTransColumn, r.SupplierCodeTrans);
                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.SupplierNameTransColumn, r.SupplierNameTrans);
                        dt.SetValueInt(row, Q.Me.OperationDelayPrognosisReport.PurchaseOrderDocEntryTransColumn, r.PurchaseOrderDocEntryTrans);
                        dt.SetValueInt(row, Q.Me.OperationDelayPrognosisReport.PurchaseOrderDocNumberTransColumn, r.PurchaseOrderDocNumberTrans);
                        dt.SetValueDate(row, Q.Me.OperationDelayPrognosisReport.PurchaseOrderDueDateTransColumn, r.PurchaseOrderDueDateTrans);
                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.PurchaseOrderMaterialCodeTransColumn, r.PurchaseOrderMaterialCodeTrans);
                        dt.SetValueString(row, Q.Me.OperationDelayPrognosisReport.PurchaseOrderMaterialNameTransColumn, r.PurchaseOrderMaterialNameTrans);
                        dt.SetValueDecimal(row, Q.Me.OperationDelayPrognosisReport.PurchaseOrderOpenQuantityTransColumn, r.PurchaseOrderOpenQuantityTrans);
                        dt.SetValueDecimal(row, Q.Me.OperationDelayPrognosisReport.PurchaseOrderOrderedQuantityTransColumn, r.PurchaseOrderOrderedQuantityTrans);

                        row++;
                    }

                    // Valid values for the delay type column are assigned after the rows are
                    // written and before the data table is pushed back to the grid.
                    myDelayTypeColumn.ValidValues = Q.VVDelayType.Me;

                    // Values are written into a local data table copy and pushed back in one step,
                    // then columns and row headers are sized to the new content.
                    SetDataTableData(dt);
                    AutoResizeColumns();
                    SetRowHeadersWidth();
                }
                finally
                {
                    if (doFreeze)
                        ContainerForm.UnFreeze();
                }
            }





            /// <summary>
            /// Converts the four stored delay durations of each displayed row from seconds into the
            /// given unit and writes the results and the unit code into the grid. It walks RowCount
            /// rows and indexes myDelaysTable by the same position, so FillGrid must have been
            /// called first with a table of at least that many rows.
            /// </summary>
            public void OnDelayTimeUoMChanged(string newDelayTimeUoM, bool doFreeze)
            {
                try
                {
                    if (doFreeze)
                        ContainerForm.Freeze();

                    BxUnitConversionModule umc = App.BLLModulesManager.GetUnitConversionModule();
                    for (int row = 0; row < RowCount; row++)
                    {
                        Q.OperationDelayPrognosisReportRow r = myDelaysTable[row];
                        decimal delayPlannedWithLastPDC = umc.ConvertFromBaseTime(r.DelayWithPlannedPerformanceFromLastPDCSecondsTrans, newDelayTimeUoM);
                        decimal delayPlannedWithNow = umc.ConvertFromBaseTime(r.DelayWithPlannedPerformanceFromNowSecondsTrans, newDelayTimeUoM);
                        decimal delayRealWithLastPDC = umc.ConvertFromBaseTime(r.DelayWithRealPerformanceFromLastPDCSecondsTrans, newDelayTimeUoM);
                        decimal delayRealWithNow = umc.ConvertFromBaseTime(r.DelayWithRealPerformanceFromNowSecondsTrans, newDelayTimeUoM);

                        SetValueDecimal(row, Q.Me.OperationDelayPrognosisReport.DelayWithPlannedPerformanceFromLastPDCConvertedTransColumn, delayPlannedWithLastPDC);
                        SetValueDecimal(row, Q.Me.OperationDelayPrognosisReport.DelayWithPlannedPerformanceFromNowConvertedTransColumn, delayPlannedWithNow);
                        SetValueDecimal(row, Q.Me.OperationDelayPrognosisReport.DelayWithRealPerformanceFromLastPDCConvertedTransColumn, delayRealWithLastPDC);
                        SetValueDecimal(row, Q.Me.OperationDelayPrognosisReport.DelayWithRealPerformanceFromNowConvertedTransColumn, delayRealWithNow);
                        SetValueString(Q.Me.OperationDelayPrognosisReport.DelayTimeUnitTransColumn, row, newDelayTimeUoM);
                    }
                }
                finally
                {
                    if (doFreeze)
                        ContainerForm.UnFreeze();
                }
            }



            public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                // Runs before the default link action. For the three handled columns, setting
                // bubbleEvent to false cancels the default link so the code can open the target
                // itself.
                base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
                if (eventData.BeforeAction)
                {

                    if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(Q.Me.OperationDelayPrognosisReport.ProductionOrderOperationIDTransColumn))
                    {
                        bubbleEvent.Value = false;
                        // One less than the visual order is stored, e.g. visual order 3 is stored
                        // as 2, before the production order form is opened by its DocEntry.
                        int lineNum = GetValueInt(Q.Me.OperationDelayPrognosisReport.ProductionOrderLineVisualOrderTransColumn, eventData.Row);
                        App.ServiceManager.PostOffice.ProductionOrderOperationLineNumToShowInProductionOrderForm = lineNum - 1;

                        int docEntry = GetValueInt(Q.Me.OperationDelayPrognosisReport.ProductionOrderDocEntryTransColumn, eventData.Row);
                        App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, docEntry.ToString());
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(Q.Me.OperationDelayPrognosisReport.PurchaseOrderDocNumberTransColumn))
                    {
                        bubbleEvent.Value = false;
                        // The visible number column is a purchase order DocNum, but the form is
                        // opened by the DocEntry taken from the hidden column of the same row.
                        int docEntry = GetValueInt(Q.Me.OperationDelayPrognosisReport.PurchaseOrderDocEntryTransColumn, eventData.Row);
                        App.SBOApplication.OpenForm(BoFormObjectEnum.fo_PurchaseOrder, null, docEntry.ToString());
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(Q.Me.OperationDelayPrognosisReport.LastPDCEmployeeNameTransColumn))
                    {
                        bubbleEvent.Value = false;
                        // The employee ID from the hidden column is put into the PostOffice before
                        // the menu item is activated, so it is already set when that item's form
                        // opens.
                        int empID = GetValueInt(Q.Me.OperationDelayPrognosisReport.LastPDCEmployeeIDTransColumn, eventData.Row);
                        App.ServiceManager.PostOffice.EMP_EmployeeToDisplayWhenEMDFormOpened = empID;
                        App.ActivateMenuItem("3590");
                    }
                }
            }
        }
    }
}
