/*
 * Shows PDC booking records in a read-only grid and lets the user act on them. FillGrid takes a
 * booking table, looks up every employee name in one batch query, and writes each booking into the
 * columns declared in InitializeComponent, up to the configured row limit. The link handler opens
 * the related operation, work-center or bin-location form for the clicked cell. SetToUnprocessed
 * reloads every booking shown in the grid from the database, moves those in state Processing back
 * to Unprocessed and saves them. Two selection helpers read or set the selected rows by booking
 * Code.
 */
namespace ValmeTor.BxPPSForms
{
    /// <summary>
    ///		Die Klasse Grd_PDCBookings stellt die Funktionalität des Grids Grd_PDCBookings
    ///     zur Verfügung.
    /// </summary>
    /// <remarks>
    ///		Datenquelle: BxPPSDataSets.BxPPSDataSet.PDCBooking
    /// </remarks>
    public class Grd_PDCBookings : global::ValmeTor.UISupport.BxPPSGridDA
    {
        #region Const
        /// <summary>
        /// Liefert die UID des Grids
        /// </summary>
        public const string GRIDUID = "GRDPDCBOOK";
        #endregion

        #region Properties
        /// <summary>
        /// Liefert (gecastet) die Referenz auf die Anwendung
        /// </summary>
        protected new ValmeTor App { get { return (ValmeTor)base.App; } }

        /// <summary>
        ///     Entscheidet, ob das Grid für UDFs vorbereitet werden soll.
        /// </summary>
        protected override bool UseUDF
        {
            get
            {
                // Always true, so the base grid prepares UDF columns for this grid.
                return true;
            }
        }

        /// <summary>
        ///     Enthält das für UDFs vorgesehene Datenbank-Objekt, auf dem das SAP-Objekt Code liegt.
        /// </summary>
        protected override System.Data.DataTable UDFDataTable
        {
            get
            {
                return BxPPSDataSets.BxPPSDataSet.Me.PDCBooking;
            }
        }

        /// <summary>
        ///     Enthält das für UDFs vorgesehene Datenbank-Feld, in dem der Value des UDFs steht.
        /// </summary>
        protected override System.Data.DataColumn UDFPrimaryKeyDataColumn
        {
            get
            {
                // The Code column is passed to the base as the key field for UDF values, which is
                // why FillGrid writes Code into every row.
                return BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CodeColumn;
            }
        }
        #endregion

        #region Konstruktor/Destruktor
        /// <summary>
        /// Passes GRIDUID as the item UID and the requested row count to the base grid.
        /// </summary>
        public Grd_PDCBookings(BxLib.BxApplication app, BxLib.BxUIComponent parent, BxLib.BxLayoutConditions layoutConditions, int rows)
            : base(app, parent, layoutConditions, GRIDUID, rows, false, null)
        {
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Stellt die Spalten über die Datentabelle zur Verfügung. Danach Aufruf von
        /// InitializeComponent der Basisklasse.
        /// </summary>
        public override void InitializeComponent()
        {
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CodeColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PostingCodeColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PostingDateColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PostingTimeColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessStateColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessErrorColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessDateColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessTimeColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.MachineDurationColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PersonDurationColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.MainProductCodeTransColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            AddColumnForDataColumnProdOrderDocNum(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, global::ValmeTor.UISupport.BxPPSProdOrderDocNumFilter.tp_AllOpen).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn, SAPbouiCOM.BoLinkedObject.lf_Employee).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.EmployeeNameTransColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.BinLocationNameTransColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CommentColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.NeedsApprovalColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.IsApprovedColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.IsRejectedColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.IsUndoneColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
            Column(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PostingCodeColumn).ComboDisplayDescription = true;
            Column(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessStateColumn).ComboDisplayDescription = true;

            base.InitializeComponent();
        }
        #endregion

        #region DisableUDFColumns
        /// <summary>
        /// Makes every UDF column read-only, like the standard columns, which InitializeComponent
        /// already marks non-editable.
        /// </summary>
        public void DisableUDFColumns()
        {
            foreach (BxLib.BxGridColumn c in myUDFColumns)
                c.Editable = false;
        }
        #endregion

        #region ItemEvent_MatrixLinkPressed
        /// <summary>
        ///     Handelt das vom Grid gefeuerte Ereignis 'LinkPressed' ab.
        /// </summary>
        /// <param name="eventData">enthält Daten des ausgelösten Ereignisses.</param>
        /// <param name="bubbleEvent">wird auf false gesetzt, wenn das Ereignis bearbeitet wurde.</param>
        public override void ItemEvent_MatrixLinkPressed(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
        {
            // The base handler runs first. The cases below act only in the before-action phase and
            // set bubbleEvent to false so the default link action is not also carried out.
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                // Grid column UIDs are the normalized data column names, so the clicked column is
                // identified by normalizing the same data column.
                if (eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn))
                {
                    bubbleEvent.Value = false;
                    string prodOrderOperationID = GetValueString(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn, eventData.Row);
                    // Opens the operation details form for the operation ID in the clicked row.
                    App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(prodOrderOperationID);
                }
                else if (eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.PDCSerialBatch.WorkCenterColumn))
                {
                    bubbleEvent.Value = false;
                    string workCenter = GetValueString(BxPPSDataSets.BxPPSDataSet.Me.PDCSerialBatch.WorkCenterColumn, eventData.Row);
                    // Opens the work-center form for the value read from the clicked row.
                    App.ServiceManager.UIFactory.NewFrm_WorkCenter(workCenter);
                }
                else if (eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.BinLocationNameTransColumn))
                {
                    bubbleEvent.Value = false;
                    string binLocationName = GetValueString(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.BinLocationNameTransColumn, eventData.Row);
                    // The bin location name must be placed in the PostOffice before the menu item
                    // is activated, so that the bin location form opened by the menu can read it.
                    App.ServiceManager.PostOffice.BinLocation_BinLocationToDisplayWhenBLFormOpened = binLocationName;
                    App.ActivateMenuItem("1611"/*Lagerplatzstämme*/);
                }
            }
        }
        #endregion

        #region SetToUnprocessed
        /// <summary>
        /// Works on every row in the grid, not only the selected ones, and takes current values
        /// from the database rather than from the grid cells.
        /// </summary>
        public void SetToUnprocessed()
        {
            try
            {
                // The form stays frozen during the work; the finally block always stops the
                // progress bar and unfreezes the form, even when the query or the update throws.
                ContainerForm.Freeze();
                int count = RowCount;
                // Two progress steps: one after the query and one after the update.
                App.StartProgressBar(BxPPSLocalization.L.SettingToUnprocessed, 2);
                System.Collections.Generic.List<string> codes = new System.Collections.Generic.List<string>();
                for (int i = 0; i < count; i++)
                {
                    // Reads each Code straight from the grid's data table, by the normalized
                    // column name.
                    codes.Add(BxLibCore.BxCoreUtility.ToString(AsGridDataTable.GetValue(BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CodeColumn), i)));
                }

                // Loads all bookings whose Code is in the collected list with a single IN clause.
                BxPPSDataSets.BxPPSDataSet.PDCBookingDataTable bookings = App.BLLModulesManager.GetBLLModule().PDCBookingsQuery(App.DBConnectionParams, BxLibCore.BxCoreUtility.ClauseIN<string>(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CodeColumn, codes), null);
                App.IncrementProgressBar();

                foreach (BxPPSDataSets.BxPPSDataSet.PDCBookingRow booking in bookings)
                {
                    // Only bookings in state Processing change; those in any other state keep
                    // their state but are still passed to the update.
                    if (booking.InventoryProcessState == BxPPSDataSets.BxPPSDataSet.VVPDCProcessStateEnum.Processing)
                        booking.InventoryProcessState = BxPPSDataSets.BxPPSDataSet.VVPDCProcessStateEnum.Unprocessed;
                }

                // Writes the whole reloaded table back in one call.
                App.BLLModulesManager.GetBLLModule().PDCBookingsUpdate(App.DBConnectionParams, bookings);
                App.IncrementProgressBar();
            }
            finally
            {
                App.StopProgressBar();
                ContainerForm.UnFreeze();
            }
        }
        #endregion

        #region OnSaveRowToDataTable
        /// <summary>
        ///		Mappt eine Zeile pro Row.
        ///		Überschreibt eine virtuelle Memberfunktion der Basisklasse.
        /// </summary>
        protected override void OnSaveRowToDataTable(System.Data.DataTable table, System.Data.DataRow row, int i)
        {
            // Name is set to Code before the row is added, so a row with Code "A1" is stored with
            // Name "A1" as well.
            row[BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.NameColumn.ColumnName] = row[BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CodeColumn.ColumnName];
            ((BxPPSDataSets.BxPPSDataSet.PDCBookingDataTable)table).AddPDCBookingRow((BxPPSDataSets.BxPPSDataSet.PDCBookingRow)row);
        }
        #endregion

        #region FillGrid
        public void FillGrid(BxPPSDataSets.BxPPSDataSet.PDCBookingDataTable bookings)
        {
            try
            {
                // Freezing avoids a redraw for every cell write; the finally block unfreezes even
                // if a query fails.
                ContainerForm.Freeze();
                Empty();
                // The grid is cleared and then gets one row for each booking before any value is
                // written.
                AppendRows(bookings.Count);
                BxLib.SBODataTableDA dt = GetDataTableData();

                int row = 0;

                // Collects distinct employee IDs so that one query returns all names; bookings
                // with IDs 5, 5 and 7 give the list [5, 7].
                System.Collections.Generic.List<int> employeeIDs = new System.Collections.Generic.List<int>();
                foreach (BxPPSDataSets.BxPPSDataSet.PDCBookingRow booking in bookings)
                {
                    if (!employeeIDs.Contains(booking.EmployeeID))
                        employeeIDs.Add(booking.EmployeeID);
                }

                BxPPSDataSets.BxPPSDataSet.EmployeesDataTable employees = App.BLLModulesManager.GetBLLModule().EmployeesQueryByEmployeeIDs(App.DBConnectionParams, employeeIDs);
                // Keyed by EmployeeIDSBO so that each booking's EmployeeID can find its employee
                // row.
                BxLibCore.BxDictionary<int, BxPPSDataSets.BxPPSDataSet.EmployeesRow> employeesDictionary =
                    new BxLibCore.BxDictionary<int, BxPPSDataSets.BxPPSDataSet.EmployeesRow>();
                foreach (BxPPSDataSets.BxPPSDataSet.EmployeesRow employee in employees)
                {
                    employeesDictionary.Add(employee.EmployeeIDSBO, employee);
                }

                foreach (BxPPSDataSets.BxPPSDataSet.PDCBookingRow b in bookings)
                {
                    // Once MaxGridRows rows are filled, the user gets a message naming the limit
                    // and the loop stops; with a limit of 100 and 150 bookings, rows 0 to 99 are
                    // filled.
                    if (row >= App.ServiceManager.ConfigService.MaxGridRows)
                    {
                        App.ShowBlueText(TxLocalization.F.ResultHasBeenTruncatedBecauseItContainsMoreThanXRowsFormat(App.ServiceManager.ConfigService.MaxGridRows));
                        break;
                    }

                    dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CodeColumn, b.Code);
                    // Enum values are stored as ints; the ValidValues set after the loop, together
                    // with ComboDisplayDescription from InitializeComponent, make the combo show
                    // their descriptions.
                    dt.SetValueInt(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PostingCodeColumn, BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.ToInt(b.PostingCode));
                    dt.SetValueDate(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PostingDateColumn, b.PostingDate);
                    dt.SetValueTime(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PostingTimeColumn, b.PostingTime);
                    dt.SetValueInt(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessStateColumn, BxPPSDataSets.BxPPSDataSet.VVPDCProcessState.ToInt(b.InventoryProcessState));
                    dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessErrorColumn, b.InventoryProcessError);
                    dt.SetValueDate(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessDateColumn, b.InventoryProcessDate);
                    dt.SetValueTime(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessTimeColumn, b.InventoryProcessTime);
                    dt.SetValueDecimal(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CompletedQuantityColumn, b.CompletedQuantity);
                    dt.SetValueDecimal(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.RejectedQuantityColumn, b.RejectedQuantity);
                    // Both durations are shown divided by 60, so a stored 120 appears as 2.
                    dt.SetValueDecimal(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.MachineDurationColumn, b.MachineDuration / 60);
                    dt.SetValueDecimal(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PersonDurationColumn, b.PersonDuration / 60);
                    dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.MainProductCodeTransColumn, b.MainProductCodeTrans);
                    dt.SetValueInt(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, b.ProductionOrderDocNum);
                    dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.ProductionOrderOperationIDColumn, b.ProductionOrderOperationID);
                    dt.SetValueInt(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn, b.EmployeeID);
                    BxPPSDataSets.BxPPSDataSet.EmployeesRow employee;
                    // When no employee row matches, the name cell is not written for that booking.
                    if (employeesDictionary.TryGetValue(b.EmployeeID, out employee))
                        dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.EmployeeNameTransColumn, BxDALforSBODIAPI.BxUtility.ConcatenateFullName(employee.FirstNameSBO, employee.MiddleNameSBO, employee.LastNameSBO, App.Language));
                    dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, b.OperationCode);
                    dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, b.WorkCenter);
                    dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.BinLocationNameTransColumn, b.BinLocationNameTrans);
                    dt.SetValueString(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CommentColumn, b.Comment);
                    dt.SetValueBool(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.NeedsApprovalColumn, b.NeedsApproval);
                    dt.SetValueBool(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.IsApprovedColumn, b.IsApproved);
                    dt.SetValueBool(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.IsRejectedColumn, b.IsRejected);
                    dt.SetValueBool(row, BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.IsUndoneColumn, b.IsUndone);

                    row++;
                }
                // Valid values for the two combo columns are assigned after the rows are written.
                Column(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.PostingCodeColumn).ValidValues = BxPPSDataSets.BxPPSDataSet.VVPDCPostingCode.Me;
                Column(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.InventoryProcessStateColumn).ValidValues = BxPPSDataSets.BxPPSDataSet.VVPDCProcessState.Me;
                // Pushes the buffered values into the grid; this must happen before the UDF values
                // are loaded for the same rows.
                SetDataTableData(dt);
                // UDF values are loaded only for the rows actually filled, which is fewer than the
                // bookings when the list was cut at the row limit.
                for (int i = 0; i < row; i++)
                    LoadUDFDataFromDatabase(i);
                AutoResizeColumnsAndSetRowHeadersWidth();
            }
            finally
            {
                ContainerForm.UnFreeze();
            }
        }
        #endregion

        #region GetSelectedBookingCode
        /// <summary>
        /// Returns the Code of the first selected row in the order the user selected rows, or an
        /// empty string when the grid has no row collection or nothing is selected.
        /// </summary>
        public string GetSelectedBookingCode()
        {
            if (AsGridRows == null ||
                AsGridRows.SelectedRows == null ||
                AsGridRows.SelectedRows.Count == 0)
                return "";

            int selectedRow = AsGridRows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
            return GetValueString(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CodeColumn, selectedRow);
        }
        #endregion

        #region SetSelectedBookingCodes
        public bool SetSelectedBookingCodes(System.Collections.Generic.List<string> pdcBookingCodes)
        {
            // Clears the selection first, so an empty list leaves nothing selected and the method
            // returns false.
            AsGridRows.SelectedRows.Clear();
            for (int i = 0; i < RowCount; i++)
            {
                string code = GetValueString(BxPPSDataSets.BxPPSDataSet.Me.PDCBooking.CodeColumn, i);
                // Compares each row's Code with every entry in the list; the break stops the
                // search after the first match, so duplicate codes in the list select a row only
                // once.
                for (int j = 0; j < pdcBookingCodes.Count; j++)
                {
                    if (code == pdcBookingCodes[j])
                    {
                        AsGridRows.SelectedRows.Add(i);
                        break;
                    }
                }
            }
            // True when at least one row matched a given code.
            return AsGridRows.SelectedRows.Count > 0;
        }
        #endregion
    }
}
