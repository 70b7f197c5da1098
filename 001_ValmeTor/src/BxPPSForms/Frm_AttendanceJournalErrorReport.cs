/*
 * Shows attendance log rows reported as errors, filtered by employee, department and date range.
 * Opened without parameters, the form fills the read-only grid only when Refresh is pressed, which
 * queries the master data module with the current filters. Opened with an error table, the
 * constructor passes the filters and the table as an object array. PreInitialize unpacks the array
 * into the ToLoad fields, and OnLoadCompleted copies those into the filter fields and shows the
 * table. The nested grid maps AttendanceLog columns and is set non-editable and disabled after
 * each load.
 */
using System;
using BxLib;
using BxLibCore;
using BxPPSLocalization;
using BxPPSDataSets;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms {
    public class Frm_AttendanceJournalErrorReport : UISupport.BxPPSFormDA {

        public const string FORM_TYPE_CODE = "BXPPAJER";
        public const string UID_Employee = "BXPEmp";
        public const string UID_Department = "BXPDep";
        public const string UID_DateFrom = "BXPDtFr";
        public const string UID_DateTo = "BXPDtTo";
        public const string UID_BtnRefresh = "BXPRfrsh";

        protected UISupport.BxPPSEmployeeFKFieldSet myEmployee;
        protected BxLabeledItem myDateFrom;
        protected BxLabeledItem myDateTo;
        protected BxLabeledItem myDepartment;
        protected Grd_AttendanceJournalErrorReport myGrid;

        /// <summary>
        /// These fields hold the constructor values between PreInitialize and OnLoadCompleted.
        /// </summary>
        protected BxPPSDataSets.BxPPSDataSet.AttendanceLogDataTable myErrorTableToLoad;
        protected int myEmployeeToLoad;
        protected int myDepartmentToLoad;
        protected DateTime myDateFromToLoad;
        protected DateTime myDateToToLoad;

        public Frm_AttendanceJournalErrorReport(ValmeTor app) : base(app, FORM_TYPE_CODE, BxPPSLocalization.L.AttendanceJournalErrorReport, 800, 480, 2, null, null) {
        }

        /// <summary>
        /// The order of this array must match the indexes PreInitialize reads.
        /// </summary>
        public Frm_AttendanceJournalErrorReport(ValmeTor app, int employeeID, int departmentID, DateTime fromDate, DateTime toDate, BxPPSDataSets.BxPPSDataSet.AttendanceLogDataTable errorTable)
            : base(app, FORM_TYPE_CODE, BxPPSLocalization.L.AttendanceJournalErrorReport, 800, 480, 2, null, new object[] { employeeID, departmentID, fromDate, toDate, errorTable }) {
        }

        public override void InitializeComponent() {
            base.InitializeComponent();
            BxItemBox mainBox;

            mainBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
            myEmployee = AddEmployeeFKFieldSet(mainBox, UID_Employee, L.Employee, true, false);
            myDateFrom = mainBox.AddLabeledEditText(L.DateFrom, UID_DateFrom, 0, BxLinkedObject.None, UID_DateFrom, null, BxDataType.Date, 13);
            mainBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, false));
            myDepartment = mainBox.AddLabeledComboBox(L.Department, UID_Department, 0, GetDepartments(), true);
            myDepartment.DataEntryItem.DisplayDesc = true;
            myDateTo = mainBox.AddLabeledEditText(L.DateTo, UID_DateTo, 0, BxLinkedObject.None, UID_DateTo, null, BxDataType.Date, 13);

            myGrid = new Grd_AttendanceJournalErrorReport(App, this);
            myGrid.Editable = false;
            myGrid.Enabled = false;

            myEmployee.DataEntryItem.AffectsFormMode = false;
            myEmployee.RightDataEntryItem.AffectsFormMode = false;
            myDepartment.DataEntryItem.AffectsFormMode = false;
            myDateFrom.DataEntryItem.AffectsFormMode = false;
            myDateTo.DataEntryItem.AffectsFormMode = false;

            SBOForm.AutoManaged = false;

            AddButton(L.Refresh, UID_BtnRefresh);
            AddCancelButton();
        }

        /// <summary>
        /// The department combo is keyed by department code, with an empty "-" entry first.
        /// OnRefreshPressed parses the key as an int.
        /// </summary>
        private BxValidValues GetDepartments() {
            BxValidValues retVal;
            BxPPSDataSets.BxPPSDataSet.DepartmentsDataTable deps;
            retVal = new BxValidValues();
            retVal.Add("", "-");
            deps = App.BLLModulesManager.GetMasterDataBLLModule().DepartmentsQueryAll(App.DBConnectionParams);
            foreach (BxPPSDataSet.DepartmentsRow d in deps) {
                retVal.Add(d.CodeSBO, d.NameSBO);
            }
            return retVal;
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction) {
                if (eventData.ItemUID == UID_BtnRefresh) OnRefreshPressed();
            }
        }

        public void OnRefreshPressed() {
            string department;
            int d;
            department = myDepartment.DataEntryAsComboBox.Selected.Value;
            // No department selected is sent as int.MinValue, the same value OnLoadCompleted
            // treats as no department. int.Parse throws if a code is not numeric.
            d = BxCoreUtility.IsEmpty(department) ? int.MinValue : int.Parse(department);
            myGrid.Refresh(App.BLLModulesManager.GetMasterDataBLLModule()
                .AttendanceLogQueryForErrorReport(App.DBConnectionParams, myEmployee.ValueAsInt, d, myDateFrom.ValueAsDateTime, myDateTo.ValueAsDateTime));
            // The grid is made read-only again after every refresh.
            myGrid.Editable = false;
            myGrid.Enabled = false;
        }

        protected override void PreInitialize(object instanceParam) {
            base.PreInitialize(instanceParam);

            if (instanceParam != null) {
                // Convert unboxes the int and DateTime values stored by the second constructor.
                myEmployeeToLoad = Convert.ToInt32((instanceParam as object[])[0]);
                myDepartmentToLoad = Convert.ToInt32((instanceParam as object[])[1]);
                myDateFromToLoad = Convert.ToDateTime((instanceParam as object[])[2]);
                myDateToToLoad = Convert.ToDateTime((instanceParam as object[])[3]);
                myErrorTableToLoad = (instanceParam as object[])[4] as BxPPSDataSets.BxPPSDataSet.AttendanceLogDataTable;
            }
        }

        protected override void OnLoadCompleted() {
            base.OnLoadCompleted();

            // Runs only when a table was passed in. A zero employee, an int.MinValue department
            // and NULL_Date dates leave those filters unset.
            if (myErrorTableToLoad != null) {
                if (myEmployeeToLoad != 0) myEmployee.ValueAsInt = myEmployeeToLoad;
                if (myDepartmentToLoad != int.MinValue) myDepartment.ValueAsInt = myDepartmentToLoad;
                if (myDateFromToLoad != BxCoreUtility.NULL_Date) myDateFrom.ValueAsDateTime = myDateFromToLoad;
                if (myDateToToLoad != BxCoreUtility.NULL_Date) myDateTo.ValueAsDateTime = myDateToToLoad;

                myGrid.Refresh(myErrorTableToLoad);
                myGrid.Editable = false;
                myGrid.Enabled = false;
            }
        }

        /// <summary>
        /// Read-only single-selection grid over AttendanceLog rows. The Code column is kept but
        /// hidden, and the Action column is titled In.
        /// </summary>
        public class Grd_AttendanceJournalErrorReport : global::ValmeTor.UISupport.BxPPSGridDA {

            public const string UID_Grid = "BXPGrid";

            protected Frm_AttendanceJournalErrorReport myParentForm;

            public Grd_AttendanceJournalErrorReport(ValmeTor app, Frm_AttendanceJournalErrorReport parent) : base(app, parent, new BxLayoutConditions(2, true, 5, false), UID_Grid, 20, false, null) {
                myParentForm = parent;
            }

            public override void InitializeComponent() {
                base.InitializeComponent();
                AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.CodeColumn, BoLinkedObject.lf_None).Visible = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.EmployeeIDColumn, BoLinkedObject.lf_Employee);
                AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.EmployeeNameTransColumn, BoLinkedObject.lf_None);
                AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.ActionColumn, BoLinkedObject.lf_None, L.In);
                AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.PostingDateTransColumn, BoLinkedObject.lf_None);
                AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.PostingTimeTransColumn, BoLinkedObject.lf_None);
                AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.ReasonNameTransColumn, BoLinkedObject.lf_None);
                AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.ErrorKindColumn, BoLinkedObject.lf_None);
            }

            public override void OnLoadCompleted(BxFormUI form) {
                base.OnLoadCompleted(form);
                // Binds the grid columns to the AttendanceLog table once the form has loaded,
                // before any Refresh loads rows.
                CalculateDataColumnMappings(BxPPSDataSet.Me.AttendanceLog);
                Enabled = false;
                SelectionMode = BoMatrixSelect.ms_Single;
            }

            /// <summary>
            /// Loads the given table into the grid and shows a "no data" message when it has no
            /// rows.
            /// </summary>
            public void Refresh(BxPPSDataSets.BxPPSDataSet.AttendanceLogDataTable table) {
                LoadFromDataTable(table, true);
                if (table.Rows.Count == 0) App.ShowBlueText(L.NoDataFound);
            }
        }
    }
}
