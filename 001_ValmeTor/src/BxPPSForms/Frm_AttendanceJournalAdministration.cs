using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using BxLib;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;
using BxLibCore;
using SAPbouiCOM;
using SAPbobsCOM;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Form for reviewing attendance log entries. It filters them by employee, department and date
    /// range, cancels the selected entries, and opens a separate form for adding new ones.
    /// </summary>
    public class Frm_AttendanceJournalAdministration : BxPPSFormDA
    {
        public const string FORM_TYPE_CODE = "BXPPAJA";
        
        public const string UID_Employee = "BXPEmp";
        public const string UID_Department = "BXPDep";
        public const string UID_DateFrom = "BXPDtFr";
        public const string UID_DateTo = "BXPDtTo";

        public const string UID_BtnAdd = "BXPAdd";
        public const string UID_BtnCancel = "BXPCn";
        public const string UID_BtnRefresh = "BXPRf";

        /// <summary>
        /// Filter inputs; OnRefreshPressed reads their current values each time it runs, so
        /// changing a filter has no effect until Refresh is pressed.
        /// </summary>
        protected BxPPSEmployeeFKFieldSet myEmployee;
        protected BxLabeledItem myDateFrom;
        protected BxLabeledItem myDateTo;
        protected BxLabeledItem myDepartment;

        protected Grd_AttendanceJournalAdministration myGrid;

        public Frm_AttendanceJournalAdministration(ValmeTor app)
            : base(app, FORM_TYPE_CODE, L.AttendanceJournalAdministration, 800, 600, 2, null, null)
        {

        }

        /// <summary>
        /// Editing the filter fields does not change the form mode because AffectsFormMode is off
        /// on each of them, and the form is not auto-managed. The grid starts read-only and
        /// disabled.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, true));
            myEmployee = AddEmployeeFKFieldSet(itemBox, UID_Employee, L.Employee, true);
            myDateFrom = itemBox.AddLabeledEditText(L.DateFrom, UID_DateFrom, 0, BxLinkedObject.CTE_UNDEFINED,
                UID_DateFrom, null, BxDataType.Date);

            itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, false));
            myDepartment = itemBox.AddLabeledComboBox(L.Department, UID_Department, 0, GetDepartments(), true);
            myDepartment.DataEntryItem.DisplayDesc = true;
            myDateTo = itemBox.AddLabeledEditText(L.DateTo, UID_DateTo, 0, BxLinkedObject.CTE_UNDEFINED,
                UID_DateTo, null, BxDataType.Date);

            myGrid = new Grd_AttendanceJournalAdministration(App, this);
            myGrid.Editable = false;
            myGrid.Enabled = false;

            myEmployee.DataEntryItem.AffectsFormMode = false;
            myEmployee.RightDataEntryItem.AffectsFormMode = false;
            myDateFrom.DataEntryItem.AffectsFormMode = false;
            myDateTo.DataEntryItem.AffectsFormMode = false;
            myDepartment.DataEntryItem.AffectsFormMode = false;

            SBOForm.AutoManaged = false;
            AddButton(L.Refresh, UID_BtnRefresh);
            AddCancelButton();
            AddButton(L.AddNewEntry, UID_BtnAdd);
            AddButton(L.CancelEntry, UID_BtnCancel);
        }

        /// <summary>
        /// The first entry has an empty code shown as "-", so the department filter can be left
        /// unset; OnRefreshPressed maps that empty code to int.MinValue.
        /// </summary>
        private BxValidValues GetDepartments()
        {
            BxValidValues result = new BxValidValues();

            result.Add("", "-");
            var departments = App.BLLModulesManager.GetMasterDataBLLModule().DepartmentsQueryAll(App.DBConnectionParams);
            
            foreach (BxPPSDataSet.DepartmentsRow department in departments)
            {
                result.Add(department.CodeSBO, department.NameSBO);
            }
            return result;
        }

        /// <summary>
        /// The base handler runs first, and buttons are handled only in the after-action phase.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_BtnRefresh) OnRefreshPressed();
                else if (eventData.ItemUID == UID_BtnCancel) OnCancelPressed();
                else if (eventData.ItemUID == UID_BtnAdd) OnAddPressed();
            }
        }

        /// <summary>
        /// Selected grid rows are resolved through their hidden Code column, and each matching log
        /// row is loaded fresh by key.
        /// </summary>
        private void OnCancelPressed()
        {
            int[] atIndexes = myGrid.GetSelectedRows();

            if (atIndexes.Length == 0)
            {
                App.ShowErrorText(L.PleaseSelectARow);
            }
            else
            {
                var log = BxPPSDataSet.Me.NewAttendanceLogDataTable();
                foreach (int index in atIndexes)
                {
                    string rowKey = this.myGrid.GetValueString(BxPPSDataSet.Me.AttendanceLog.CodeColumn, index);
                    var row = App.BLLModulesManager.GetMasterDataBLLModule().AttendanceLogGetByKey(App.DBConnectionParams, rowKey) as BxPPSDataSet.AttendanceLogRow;

                    // Rows that are already canceled are skipped, so pressing cancel again does
                    // not restamp them or re-sign them.
                    if (!row.Canceled)
                    {
                        row.Canceled = true;
                        // Date, hour and minute come from a single GetDateTimeNow read, so they always
                        // belong to the same moment.
                        var now = App.GetDateTimeNow();
                        row.AdminTime = new BxTime(
                                                now.Hour,
                                                now.Minute);
                        row.AdminDate = now.Date;
                        row.AdministratorUser = GetCurrentUserName();
                        // The signature is generated only after Canceled, AdminTime, AdminDate and
                        // AdministratorUser are set. Moving this call earlier would sign the old
                        // values.
                        row.IntegritySignature = App.BLLModulesManager
                            .GetMasterDataBLLModule().AttendanceLogGenerateSignature(row);
                        // ImportRow copies the loaded row into the batch table passed to
                        // AttendanceLogUpdate.
                        log.ImportRow(row);
                    }                    
                    
                    // The update call is skipped when no row was collected.
                    if (log.Rows.Count > 0)
                        App.BLLModulesManager.GetMasterDataBLLModule()
                            .AttendanceLogUpdate(App.DBConnectionParams, log);
                    OnRefreshPressed();
                    App.ShowGreenText(L.RowsCanceledFormat(log.Rows.Count));
                }
            }
            
        }

        private void OnAddPressed()
        {
            App.ServiceManager.UIFactory.NewFrm_AddAttendanceJournalEntry(this);
        }

        /// <summary>
        /// The COM user object is released in the finally block, whether or not reading UserName
        /// succeeds.
        /// </summary>
        public string GetCurrentUserName()
        {
            string result = "";

            SAPbobsCOM.Users user = null;
            try
            {
                user = App.DICompany.GetCurrentUser();
                result = user.UserName;
            }
            finally
            {
                if (Marshal.IsComObject(user)) Marshal.ReleaseComObject(user);
                user = null;
            }

            return result;            
        }

        public void OnRefreshPressed()
        {
            // Example: the "-" entry yields an empty value, which becomes int.MinValue; a value of
            // "12" parses to 12.
            var val = ((SAPbouiCOM.ComboBox)this.myDepartment.DataEntryAsComboBox).Selected.Value;

            int departmentId = BxCoreUtility.IsEmpty(val) ? int.MinValue : int.Parse(val);
            this.myGrid.Refresh(this.myEmployee.ValueAsInt, departmentId, this.myDateFrom.ValueAsDateTime, this.myDateTo.ValueAsDateTime);
            // Refresh reloads the grid, so it is forced back to read-only and disabled afterwards.
            this.myGrid.Editable = false;
            this.myGrid.Enabled = false;
        }

        public void SetServerForm(Frm_AddAttendanceJournalEntry serverForm)
        {
            this.myServerForm = serverForm;
        }
    }

    public class Grd_AttendanceJournalAdministration : BxPPSGridDA
    {
        public const string UID_Grid = "BXPGrid";

        protected Frm_AttendanceJournalAdministration myParentForm;

        public Grd_AttendanceJournalAdministration(ValmeTor app, Frm_AttendanceJournalAdministration parent)
            : base(app, parent, new BxLayoutConditions(2), UID_Grid, 29, false, null)
        {
            myParentForm = parent;
        }

        /// <summary>
        /// Code and Name are added but hidden. OnCancelPressed still reads Code by column to find
        /// each row's key, so that column must stay.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.CodeColumn, 0).Visible = false;
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.NameColumn, 0).Visible = false;
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.CanceledColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.EmployeeIDColumn, BoLinkedObject.lf_Employee);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.EmployeeNameTransColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.DepartmentNameTransColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.PostingDateTransColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.PostingTimeTransColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.OriginalPostingDateTransColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.OriginalPostingTimeTransColumn);
            
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.ActionColumn, 0, L.In);
            
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.ReasonNameTransColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.ErrorCodeColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.ErrorTextColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.AdministratorUserColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.AddedByAdministratorColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.AdminDateColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.AdminTimeColumn);
            this.AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceLog.IntegritySignatureColumn).Visible = false;
        }

        public override void OnLoadCompleted(BxFormUI form)
        {
            base.OnLoadCompleted(form);
            // Column mappings are calculated against the AttendanceLog table only after the form
            // has loaded, and the grid is then limited to single-row selection.
            this.CalculateDataColumnMappings(BxPPSDataSet.Me.AttendanceLog);
            this.Enabled = false;
            this.SelectionMode = BoMatrixSelect.ms_Single;
        }

        /// <summary>
        /// Both the employee and department filters are passed through unchanged, so an unset
        /// department arrives as int.MinValue.
        /// </summary>
        public void Refresh(int employeeID, int department, DateTime dateFrom, DateTime dateTo)
        {
            BxPPSDataSet.AttendanceLogDataTable AttendanceLogDataTable = App.BLLModulesManager.GetMasterDataBLLModule()
                .AttendanceLogQueryByParameters(App.DBConnectionParams, employeeID, department, dateFrom, dateTo, false);

            // The query result replaces the grid contents; when it returns no rows, the user sees
            // a no-data message instead.
            this.LoadFromDataTable(AttendanceLogDataTable, true);

            if (AttendanceLogDataTable.Rows.Count == 0)
                App.ShowBlueText(L.NoDataFound);
        }
        
    }
}
