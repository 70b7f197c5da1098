/*
 * Displays a production order operation's PDC bookings: header items with booked quantities,
 * state, and booked, planned and open times, plus a read-only grid with one row per booking.
 * LoadFromDataRow stores the operation row, fills the header and grid, and rebuilds the time unit
 * combo. It then runs OnTimeUoMChanged with the operation's own time unit. All times are held in
 * base units and converted into the chosen unit for both the header and the grid. The grid's
 * hidden raw duration columns are the source for its visible converted ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDALModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSLocalization;


namespace ValmeTor.BxPPSForms
{
    public class Fdr_ProdOrderOpDetailsPDCBookings : UISupport.BxPPSFolderPane
    {
        #region Constants

        /// <summary>
        /// Identifier passed to the base folder pane in the constructor.
        /// </summary>
        public const string FOLDER_ID = "BXFDROPPDC";
        /// <summary>
        /// Unique ID given to the bookings grid when it is created in InitializeComponent.
        /// </summary>
        public const string UID_GRID = "BXPDCGRD";

        #endregion

        #region Variables

        // Spezielle Controls
        protected BxLabeledItem               myTimeUoM;
        protected BxLabeledItem               myBookedCompletedQtyItem;
        protected BxLabeledItem               myBookedRejectedQtyItem;
        protected BxLabeledItem               myTotalJobTimeBookedItem;
        protected BxLabeledItem               myTotalSetupTimeBookedItem;
        protected BxLabeledItem               myTotalTearDownTimeBookedItem;
        protected BxLabeledItem               myOpenJobTimeItem;
        protected BxLabeledItem               myOpenSetupTimeItem;
        protected BxLabeledItem               myOpenTearDownTimeItem;
        protected BxLabeledItem               myPlannedJobTimeItem;
        protected BxLabeledItem               myPlannedSetupTimeItem;
        protected BxLabeledItem               myPlannedTearDownTimeItem;
        protected BxLabeledItem               myStateItem;

        /// <summary>
        /// Nested grid defined below; filled by UpdateGrid and reconverted whenever the time unit
        /// changes.
        /// </summary>
        protected Grd_ProdOrderOpPDC          myPDCBookingsGrid;

        // Referenzvariablen
        private ProductionOrderOperationObjectRow myProdOrderOp                   = null;

        #endregion

        #region Constructor

        public Fdr_ProdOrderOpDetailsPDCBookings(BxLib.BxApplication app, BxLib.BxTabStrip parent)
            : base(app, parent, L.PDCBookings, FOLDER_ID, 2)
        {
        }

        #endregion

        #region Properties

        
        public new ValmeTor  App
        {
            get {
                return (ValmeTor)base.App;
            }
        }
        

        
        public new Frm_ProdOrderOperationDetails  ContainerForm
        {
            get {
                return (Frm_ProdOrderOperationDetails)base.ContainerForm;
            }
        }
        

        public BxLabeledItem TimeUoMItem
        {
            get { return myTimeUoM; }
        }

        public virtual Grd_ProdOrderOpPDC PDCBookingsGrid
        {
            get { return myPDCBookingsGrid; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds two half-width item boxes and then the grid, and calls the base
        /// InitializeComponent last. The time unit combo is the only item left enabled; every other
        /// header item shows computed or stored values and is disabled.
        /// </summary>
        public override void  InitializeComponent()
        {
            BxItemBox box = null;
            BxLabeledItem li = null;

            //C1box
            box = new BxItemBox((BxApplication)App, this, false, false, 0.5, new BxLayoutConditions(1));
            myTimeUoM = box.AddLabeledComboBoxForDataColumn(BxPPSDataSet.Me.ProductionOrderOperation.TimeUoMTransColumn);
            myTimeUoM.DataEntryItem.AffectsFormMode = false;
            myTotalJobTimeBookedItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.ConvertedBookedJobTransColumn, 0, BxLinkedObject._None, L.BookedJob, false);
            li.Enable = false;
            myTotalSetupTimeBookedItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.ConvertedBookedSetupTransColumn, 0, BxLinkedObject._None, L.BookedSetup, false);
            li.Enable = false;
            myTotalTearDownTimeBookedItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.ConvertedBookedTeardownTransColumn, 0, BxLinkedObject._None, L.BookedTeardown, false);
            li.Enable = false;

            myStateItem = li = box.AddLabeledItemForDataTableColumnWithoutUDS(BxPPSDataSet.Me.ProductionOrderOperation.StateColumn);
            li.Enable = false;

            myBookedCompletedQtyItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.BookedCompletedQuantityColumn);
            li.Enable = false;
            myBookedRejectedQtyItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.BookedRejectedQuantityColumn);
            li.Enable = false;

            //C2box
            box = new BxItemBox((BxApplication)App, this, false, false, 0.5, new BxLayoutConditions(1, false, topLayoutModeDefault: true));
            myOpenJobTimeItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.ConvertedOpenJobTransColumn, 0, BxLinkedObject._None, L.OpenJob, false);
            li.Enable = false;
            myOpenSetupTimeItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.ConvertedOpenSetupTransColumn, 0, BxLinkedObject._None, L.OpenSetup, false);
            li.Enable = false;
            myOpenTearDownTimeItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.ConvertedOpenTeardownTransColumn, 0, BxLinkedObject._None, L.OpenTeardown, false);
            li.Enable = false;
            myPlannedJobTimeItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.ConvertedPlannedJobTransColumn, 0, BxLinkedObject._None, L.PlannedJob, false);
            li.Enable = false;
            myPlannedSetupTimeItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.ConvertedPlannedSetupTransColumn, 0, BxLinkedObject._None, L.PlannedSetup, false);
            li.Enable = false;
            myPlannedTearDownTimeItem = li = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ProductionOrderOperation.ConvertedPlannedTeardownTransColumn, 0, BxLinkedObject._None, L.PlannedTeardown, false);
            li.Enable = false;

            //Grid
            myPDCBookingsGrid        = new Grd_ProdOrderOpPDC(App, this, new BxLayoutConditions(2, true), UID_GRID, 6, false, null);

            base.InitializeComponent();
        }

        /// <summary>
        /// Recomputes every header time in the new unit and then has the grid convert its durations
        /// too. Booked times come from the stored row, and planned totals come from the allocation
        /// module for the container form's operation code. Open times are computed in base units
        /// before conversion, so myProdOrderOp must already be set by LoadFromDataRow.
        /// </summary>
        public void OnTimeUoMChanged(string newTimeUoM)
        {
            // Booked
            decimal x = myProdOrderOp.BookedJob;
            decimal y = myProdOrderOp.BookedSetup;
            decimal z = myProdOrderOp.BookedTeardown;
            myProdOrderOp.ConvertedBookedJobTrans = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(x, newTimeUoM);
            myProdOrderOp.ConvertedBookedSetupTrans = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(y, newTimeUoM);
            myProdOrderOp.ConvertedBookedTeardownTrans = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(z, newTimeUoM);

            // Planned
            decimal p1, p2, p3;
            // The three out values are the planned job, setup and teardown totals in base time
            // units, matching the order of the Converted fields written below.
            App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ProdOrderOperationGetTotalAllocationTimesPlanned(App.DBConnectionParams, ContainerForm.ProdOrderOperation.Code, out p1, out p2, out p3);
            myProdOrderOp.ConvertedPlannedJobTrans = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(p1, newTimeUoM);
            myProdOrderOp.ConvertedPlannedSetupTrans = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(p2, newTimeUoM);
            myProdOrderOp.ConvertedPlannedTeardownTrans = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(p3, newTimeUoM);

            // Open
            decimal o1, o2, o3;
            // Open time is planned minus booked, floored at zero, so overbooking never shows a
            // negative value: planned 120 and booked 45 give 75, while planned 120 and booked 150
            // give 0.
            o1 = Math.Max(decimal.Zero, p1 - x);
            o2 = Math.Max(decimal.Zero, p2 - y);
            o3 = Math.Max(decimal.Zero, p3 - z);
            myProdOrderOp.ConvertedOpenJobTrans = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(o1, newTimeUoM);
            myProdOrderOp.ConvertedOpenSetupTrans = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(o2, newTimeUoM);
            myProdOrderOp.ConvertedOpenTeardownTrans = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(o3, newTimeUoM);


            // Runs after all nine Converted fields are written, because UpdateFields reads the
            // converted values and not the base ones.
            UpdateFields(myProdOrderOp);
            myPDCBookingsGrid.OnTimeUoMChanged(newTimeUoM);
        }

        #endregion

        #region UI Event Methods

        #endregion

        #region Other Event Methods

        #endregion

        #region Control Update Methods

        /// <summary>
        /// Copies quantities and the converted times from the row into the header items. When
        /// called before OnTimeUoMChanged, it shows whatever converted values the row already
        /// holds.
        /// </summary>
        protected void UpdateFields(ProductionOrderOperationObjectRow prodOrderOp)
        {
            myBookedCompletedQtyItem.ValueAsDecimal = prodOrderOp.BookedCompletedQuantity;
            myBookedRejectedQtyItem.ValueAsDecimal = prodOrderOp.BookedRejectedQuantity;
            myTotalJobTimeBookedItem.ValueAsDecimal = prodOrderOp.ConvertedBookedJobTrans;
            myTotalSetupTimeBookedItem.ValueAsDecimal = prodOrderOp.ConvertedBookedSetupTrans;
            myTotalTearDownTimeBookedItem.ValueAsDecimal = prodOrderOp.ConvertedBookedTeardownTrans;
            myOpenJobTimeItem.ValueAsDecimal = prodOrderOp.ConvertedOpenJobTrans;
            myOpenSetupTimeItem.ValueAsDecimal = prodOrderOp.ConvertedOpenSetupTrans;
            myOpenTearDownTimeItem.ValueAsDecimal = prodOrderOp.ConvertedOpenTeardownTrans;
            myPlannedJobTimeItem.ValueAsDecimal = prodOrderOp.ConvertedPlannedJobTrans;
            myPlannedSetupTimeItem.ValueAsDecimal = prodOrderOp.ConvertedPlannedSetupTrans;
            myPlannedTearDownTimeItem.ValueAsDecimal = prodOrderOp.ConvertedPlannedTeardownTrans;

            // A DBNull state is skipped, so the state combo keeps its previous selection.
            if (!(prodOrderOp.State is DBNull))
            {
                // The state value is turned into its int code and then into a string, because the
                // combo is selected by that string key.
                myStateItem.ComboBox.Select(BxCoreUtility.IntToString(BxPPSDataSet.VVOperationLineState.ToInt(prodOrderOp.State)));
            }
        }

        /// <summary>
        /// Queries the bookings for this operation's code and appends them to the grid. Only base
        /// durations are written here; the converted columns are filled later by the grid's
        /// OnTimeUoMChanged.
        /// </summary>
        protected void UpdateGrid(ProductionOrderOperationObjectRow prodOrderOp)
        {           
            BxPPSDataSet.PDCBookingDataTable pdcTable = App.BLLModulesManager.GetPDCBLLModule().PDCBookingsQueryByProdOrderOperationCode(App.DBConnectionParams, prodOrderOp.Code, true);
            myPDCBookingsGrid.AddPDCBookings(pdcTable);
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Order matters: the row must be stored before the updates, and the grid must be filled
        /// before OnTimeUoMChanged so there are rows to convert.
        /// </summary>
        public void LoadFromDataRow(ProductionOrderOperationObjectRow prodOrderOp)
        {
            myProdOrderOp = prodOrderOp;

            UpdateFields(myProdOrderOp);
            UpdateGrid(myProdOrderOp);

            // The loop runs once for each entry present before it starts, calling Remove each
            // time, before the list is rebuilt below.
            if (myTimeUoM.ComboBox.ValidValues.Count >= 0)
            {
                for (int count = myTimeUoM.ComboBox.ValidValues.Count, i = 0; i < count; i++)
                {
                    myTimeUoM.ComboBox.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_ByDescription);
                }
            }

            // An empty first entry is added ahead of the time units supplied by the conversion
            // module.
            myTimeUoM.ComboBox.ValidValues.Add("", "");
            foreach (BxPPSDataSet.TimeUnitsRow timeUoM in App.BLLModulesManager.GetUnitConversionModule().TimeUnits)
            {
                myTimeUoM.ComboBox.ValidValues.Add(timeUoM.Code, timeUoM.Name);
            }
            myTimeUoM.ComboBox.Select(myProdOrderOp.OperationTimeUoM);
            // Runs the conversion explicitly with the operation's unit so the header and grid show
            // values in that unit right after loading.
            OnTimeUoMChanged(myProdOrderOp.OperationTimeUoM);
        }
       
        #endregion

        #region Sub-Classes
        /// <summary>
        /// Bookings grid with only non-editable columns. The raw machine and person duration
        /// columns are hidden and hold base-time values, and the visible converted columns are
        /// derived from them.
        /// </summary>
        public class Grd_ProdOrderOpPDC : BxLib.BxGridDA
        {
            #region Constants

            #endregion

            #region Variables

            // Spezielle Controls
            protected BxGridColumn                        myPostingDateCol=null;
            protected BxGridColumn                        myPostingTimeCol=null;
            protected BxGridColumn                        myPostingCodeCol=null;
            protected BxGridColumn                        myCompletedQtyCol=null;
            protected BxGridColumn                        myRejectedQtyCol=null;
            protected BxGridColumn                        myConvertedMachineDurationCol = null;
            protected BxGridColumn                        myConvertedPersonDurationCol = null;
            protected BxGridColumn                        myMachineDurationCol=null;
            protected BxGridColumn                        myPersonDurationCol=null;
            protected BxGridColumn                        myEmployeeIDCol=null;
            protected BxGridColumn                        myEmployeeNameCol=null;
            protected BxGridColumn                        myProblemReasonCol = null;
            protected BxGridColumn                        myIsUndoneCol=null;
            protected BxGridColumn                        myUndoDateCol=null;
            protected BxGridColumn                        myUndoTimeCol=null;
            protected BxGridColumn                        myUndoUserCol=null;
            protected BxGridColumn                        myUndoCommentCol=null;

            #endregion

            #region Constructors

            public Grd_ProdOrderOpPDC(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions,
                                                 string uid, int rows, bool systemGrid, object instanceParam)
                : base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
            {
            }

            #endregion

            #region Properties

            
            public new ValmeTor  App
            {
                get {
                    return (ValmeTor)base.App;
                }
            }
            

            #endregion

            #region Methods

            public override void InitializeComponent()
			{
                //Bookings
                myPostingDateCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PostingDateColumn);
                myPostingDateCol.Editable = false;
                
                myPostingTimeCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PostingTimeColumn);
                myPostingTimeCol.Editable = false;

                myPostingCodeCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PostingCodeColumn);
                myPostingCodeCol.Editable = false;

                myPostingCodeCol.ComboDisplayDescription = true;

                myCompletedQtyCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn);
                myCompletedQtyCol.Editable = false;

                myRejectedQtyCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn);
                myRejectedQtyCol.Editable = false;

                myConvertedMachineDurationCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ConvertedMachineDurationTransColumn);
                myConvertedMachineDurationCol.Editable = false;

                myConvertedPersonDurationCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ConvertedPersonDurationTransColumn);
                myConvertedPersonDurationCol.Editable = false;

                myMachineDurationCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.MachineDurationColumn);
                myMachineDurationCol.Editable = false;

                myPersonDurationCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.PersonDurationColumn);
                myPersonDurationCol.Editable = false;

                myMachineDurationCol.Visible = false;
                myPersonDurationCol.Visible = false;

                myEmployeeIDCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn);
                myEmployeeIDCol.Editable = false;

                myEmployeeNameCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.EmployeeNameTransColumn);
                myEmployeeNameCol.Editable = false;
                
                myProblemReasonCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.ReasonCodeColumn);
                myProblemReasonCol.Editable = false;

                myIsUndoneCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.IsUndoneColumn);
                myIsUndoneCol.Editable = false;

                myUndoDateCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.UndoDateColumn);
                myUndoDateCol.Editable = false;
                
                myUndoTimeCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.UndoTimeColumn);
                myUndoTimeCol.Editable = false;

                myUndoUserCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.UndoUserColumn);
                myUndoUserCol.Editable = false;
                
                myUndoCommentCol = AddColumnForDataColumn(BxPPSDataSet.Me.PDCBooking.UndoCommentColumn);
                myUndoCommentCol.Editable = false;

                base.InitializeComponent();
			}     

            /// <summary>
            /// Appends one grid row per booking after any existing rows. It writes cells into a
            /// copy of the grid's data table and hands it back at the end. An empty table adds no
            /// rows but still reapplies the posting code values and resizes.
            /// </summary>
            public void AddPDCBookings(BxPPSDataSet.PDCBookingDataTable bookings)
            {
                AppendRows(bookings.Count);

                SBODataTable table = GetDataTableData();

                // First new row index: with 3 existing rows and 4 bookings, RowCount becomes 7
                // after AppendRows, so writing starts at row 3.
                int row = RowCount - bookings.Count;
                foreach (BxPPSDataSet.PDCBookingRow book in bookings)
                {
                    table.SetValueDate(row, myPostingDateCol.UniqueID, book.PostingDate);
                    table.SetValueTime(row, myPostingTimeCol.UniqueID, book.PostingTime);
                    table.SetValueInt(row, myPostingCodeCol.UniqueID, BxPPSDataSet.VVPDCPostingCode.ToInt(book.PostingCode));
                    table.SetValueDecimal(row, myCompletedQtyCol.UniqueID, book.CompletedQuantity);
                    table.SetValueDecimal(row, myRejectedQtyCol.UniqueID, book.RejectedQuantity);
                    table.SetValueDecimal(row, myMachineDurationCol.UniqueID, book.MachineDuration);
                    table.SetValueDecimal(row, myPersonDurationCol.UniqueID, book.PersonDuration);
                    table.SetValueInt(row, myEmployeeIDCol.UniqueID, book.EmployeeID);
                    table.SetValueString(row, myEmployeeNameCol.UniqueID, book.EmployeeNameTrans);
                    table.SetValueString(row, myProblemReasonCol.UniqueID, book.ReasonCode);
                    table.SetValueBool(row, myIsUndoneCol.UniqueID, book.IsUndone);
                    table.SetValueDate(row, myUndoDateCol.UniqueID, book.UndoDate);
                    table.SetValueTime(row, myUndoTimeCol.UniqueID, book.UndoTime);
                    // A null undo user is replaced by 0 on the booking row itself before it is
                    // written as an int cell.
                    if (BxCoreUtility.IsNullInt(book.UndoUser)) book.UndoUser = 0;
                    table.SetValueInt(row, myUndoUserCol.UniqueID, book.UndoUser);
                    table.SetValueString(row, myUndoCommentCol.UniqueID, book.UndoComment);
                    row++;
                }

                // Assigning the posting code value list lets the int codes written above show as
                // descriptions, since ComboDisplayDescription is set on this column.
                Column(myPostingCodeCol.UniqueID).ValidValues = BxPPSDataSet.VVPDCPostingCode.Me;

                // Nothing written to the table copy appears in the grid until it is handed back
                // here.
                SetDataTableData(table);
                AutoResizeColumnsAndSetRowHeadersWidth();
            }

            /// <summary>
            /// Converts each row's hidden base machine and person durations into the new unit and
            /// writes them into the visible converted columns. Rows added later are not converted
            /// until this runs again.
            /// </summary>
            public void OnTimeUoMChanged(string newTimeUoM)
            {
                for (int row = 0; row < RowCount; row++)
                {
                    decimal machDuration = GetValueDecimal(myMachineDurationCol.UniqueID, row);
                    decimal persDuration = GetValueDecimal(myPersonDurationCol.UniqueID, row);

                    decimal convertedMachDur = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(machDuration, newTimeUoM);
                    decimal convertedPersDur = App.BLLModulesManager.GetUnitConversionModule().ConvertFromBaseTime(persDuration, newTimeUoM);

                    SetValueDecimal(myConvertedMachineDurationCol.UniqueID, row, convertedMachDur);
                    SetValueDecimal(myConvertedPersonDurationCol.UniqueID, row, convertedPersDur);

                }
            }

            #endregion
        }   
        #endregion
    }
}
