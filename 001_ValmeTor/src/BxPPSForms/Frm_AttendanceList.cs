/*
 * Shows, for a chosen day and an optional department and time, one grid row per employee that the
 * master-data module says can book, with planned shift times, booked times, a state flag and the
 * current operation. InitializeComponent builds the filter controls, the grid and the buttons, and
 * ItemEvent_ItemPressed sends Refresh and Now presses to their handlers. ItemEvent_Validate
 * rewrites the time field into HH:mm before it is read. OnRefreshPressed first checks the
 * attendance log for integrity errors and only builds the AttendanceRpt table when there are none,
 * then gives it to Grd_AttendanceList. The grid reads DateTimeBound from this form when a link is
 * pressed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using BxDALforSBODIAPI;
using BxLib;
using BxLibCore;
using BxPPSBLLModules;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Form for handling attendance of employees.
    /// </summary>
    public class Frm_AttendanceList : BxPPSFormDA
    {
        /// <summary>
        /// Form type code identifying this form.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPPATLI";

        /// <summary>
        /// UID of the combo box for entering the department.
        /// </summary>
        public const string UID_Department = "BXPDep";

        /// <summary>
        /// UID of the the text box for entering the date.
        /// </summary>
        public const string UID_Date = "BXPDt";

        /// <summary>
        /// UID of the the text box for entering the start time.
        /// </summary>
        public const string UID_Time = "BXPTm";

        /// <summary>
        /// UID of the button used to fill the time and date fields with now.
        /// </summary>
        public const string UID_BtnNow = "BXPNow";

        /// <summary>
        /// UID of the refresh button.
        /// </summary>
        public const string UID_BtnRefresh = "BXPRfrsh";

        protected BxLabeledItem myDepartment;

        protected BxLabeledItem myDate;

        protected BxLabeledItem myTime;

        protected Grd_AttendanceList myGrid;

        /// <summary>
        /// Maps a department value of 0 to int.MinValue, the same value passed for the employee
        /// argument of the error-report query; any other value is passed through unchanged.
        /// </summary>
        protected int DepartmentFilter
        {
            get { return (myDepartment.ValueAsInt == 0) ? int.MinValue : myDepartment.ValueAsInt; }
        }

        /// <summary>
        /// Creates a new form.
        /// </summary>
        /// <param name="app">The BxBL instance handle.</param>
        public Frm_AttendanceList(ValmeTor app)
            : base(app, FORM_TYPE_CODE, L.AttendanceList, 800, 600, 2, null, null) { }

        /// <summary>
        /// Prepares the form for visual display.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();

            var conditions = new BxItemBox(App, this, new BxLayoutConditions(1, true));

            myDepartment = conditions.AddLabeledComboBox(L.Department, UID_Department, 0, GetDepartments());
            myDepartment.DataEntryItem.DisplayDesc = true;

            myDate = conditions.AddLabeledEditText(L.Date, UID_Date, 0, BxLinkedObject.lf_None,
                UID_Date, null, BxDataType.dt_DATE, 13);
            myTime = conditions.AddLabeledEditText(L.Time, UID_Time, 0, BxLinkedObject.lf_None,
                UID_Time, null, BxDataType.dt_SHORT_TEXT, 5);

            var group = new BxPushButtonGroup(App, conditions, 1, HorizontalAlignment.Left);
            group.Add(UID_BtnNow, L.Now);

            myGrid = new Grd_AttendanceList(App, this);
            myGrid.Editable = false;
            myGrid.Enabled = false;

            myDepartment.DataEntryItem.AffectsFormMode = false;
            myDate.DataEntryItem.AffectsFormMode = false;
            myTime.DataEntryItem.AffectsFormMode = false;

            SBOForm.AutoManaged = false;
            AddButton(L.Refresh, UID_BtnRefresh);
            AddCancelButton();
        }

        /// <summary>
        /// Builds the department combo values, code mapped to name, with a first entry of empty
        /// code shown as "-" so that no department can be chosen.
        /// </summary>
        private BxValidValues GetDepartments()
        {
            var result = new BxValidValues();
            result.Add("", "-");

            var departments = App.BLLModulesManager.GetMasterDataBLLModule().DepartmentsQueryAll(
                App.DBConnectionParams);

            foreach (BxPPSDataSet.DepartmentsRow department in departments)
                result.Add(department.CodeSBO, department.NameSBO);

            return result;
        }
        /// <summary>
        /// On the before-action pass, Refresh gets its bubble value from OnBeforeRefreshPressed, so
        /// a missing date cancels the press before OnRefreshPressed runs on the after-action pass.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            if (eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_BtnRefresh)
                    bubbleEvent.Value = OnBeforeRefreshPressed();
            }
            else
            {
                if (eventData.ItemUID == UID_BtnRefresh)
                    OnRefreshPressed();
                if (eventData.ItemUID == UID_BtnNow)
                    OnNowButtonPressed();
            }
        }

        /// <summary>
        /// Accepts either "H:M" or a plain number read as HHMM, checks the range and writes the
        /// value back as HH:mm; for example "7:5" becomes "07:05", "730" gives 7 hours 30 minutes
        /// and becomes "07:30", and "45" becomes "00:45". An empty field passes unchanged.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);

            if (eventData.BeforeAction && eventData.ItemUID == UID_Time)
            {
                int hours;
                int minutes;

                string time = myTime.ValueAsString;

                if (BxCoreUtility.IsEmpty(time))
                    return;

                if (time.Contains(":"))
                {
                    string[] tokens = time.Split(':');

                    // Input with more than one colon, such as "1:2:3", is rejected here.
                    if (tokens.Length != 2)
                    {
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.InvalidTimeFormat);
                        return;
                    }

                    try
                    {
                        // int.Parse throws on an empty or non-numeric token, so "7:" or "a:10"
                        // ends in the catch below and is rejected.
                        hours = int.Parse(tokens[0]);
                        minutes = int.Parse(tokens[1]);
                    }
                    catch (Exception)
                    {
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.InvalidTimeFormat);
                        return;
                    }
                }
                else
                {
                    int hhmm;

                    if (int.TryParse(time, out hhmm))
                    {
                        // Integer division splits the number: 1815 gives 18 hours and 15 minutes,
                        // while "-5" gives 0 hours and -5 minutes and fails the range check below.
                        hours = hhmm / 100;
                        minutes = hhmm % 100;
                    }
                    else
                    {
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.InvalidTimeFormat);
                        return;
                    }
                }

                // Values such as "2460" (24 hours, 60 minutes) fail here; accepted values are
                // written back zero-padded, which is the form that ValueAsTime later reads in
                // DateTimeBound.
                if (hours < 0 || hours > 23 || minutes < 0 || minutes > 59)
                {
                    bubbleEvent.Value = false;
                    App.ShowErrorText(L.InvalidTimeFormat);
                }
                else
                    myTime.ValueAsString = hours.ToString("D2") + ":" + minutes.ToString("D2");
            }
        }

        /// <summary>
        /// Refresh needs a date, because both the integrity check and DateTimeBound are built from
        /// it.
        /// </summary>
        protected bool OnBeforeRefreshPressed()
        {
            if (myDate.ValueAsDateTime == BxCoreUtility.NULL_Date)
                return ErrorText(L.DateIsMissing);
            else
                return true;
        }
        /// <summary>
        /// Shows the message and returns false so callers can hand the result straight to the
        /// bubble value.
        /// </summary>
        private bool ErrorText(string text)
        {
            App.ShowErrorText(text);
            return false;
        }

        /// <summary>
        /// Combines the date with the entered time, or with 23:59 when the time is empty, so an
        /// empty time covers the whole day. For example, a time of 07:30 gives the chosen day at
        /// 07:30. The grid's link handler reads this value too.
        /// </summary>
        public DateTime DateTimeBound
        {
            get
            {
                DateTime result = myDate.ValueAsDateTime;

                if (!BxCoreUtility.IsEmpty(myTime.ValueAsString))
                    result = result.AddHours(myTime.ValueAsTime.Hour).AddMinutes(myTime.ValueAsTime.Minute);
                else
                    result = result.AddHours(23).AddMinutes(59);
                
                return result;
            }
        }
        protected void OnRefreshPressed()
        {
            DateTime dt = DateTimeBound;
            var mdBLL = App.BLLModulesManager.GetMasterDataBLLModule();

            // Looks for log integrity errors from the chosen date up to one day later; if any
            // exist, a message is shown, the error report is opened for the range from the date to
            // one month later minus one day, and the grid is not refreshed.
            var violations = mdBLL.AttendanceLogQueryForErrorReport(App.DBConnectionParams, int.MinValue, DepartmentFilter, myDate.ValueAsDateTime, myDate.ValueAsDateTime.AddDays(1));
            if (violations.Count > 0)
            {
                App.MessageBox(L.ThereWereIntegrityErrorsInAttendanceLog);
                App.ServiceManager.UIFactory.NewFrm_AttendanceJournalErrorReport(int.MinValue, DepartmentFilter, myDate.ValueAsDateTime,
                    myDate.ValueAsDateTime.AddMonths(1).AddDays(-1), violations);
                return;
            }

            // The employee query is filtered by department only when the combo value is non-empty,
            // comparing the department column with its integer value.
            string whereClause = BxCoreUtility.IsEmpty(myDepartment.ValueAsString) ? null : BxCoreUtility.ClauseEQ(
                BxPPSDataSet.Me.Employees.DepartmentSBOColumn, myDepartment.ValueAsInt);

            var employees = App.BLLModulesManager.GetMasterDataBLLModule().EmployeesQuery(
                App.DBConnectionParams, whereClause);
            var table = BxPPSDataSet.Me.NewAttendanceRptDataTable();

            // Caches one shift-day descriptor per PDC value so that each year plan is read at most
            // once; a PDC whose day type is empty is not cached and is queried again for the next
            // employee with that PDC.
            Dictionary<string, Frm_AttendanceTimeAccountReport.ShiftDayTypeDescriptor> pdD =
                new Dictionary<string, Frm_AttendanceTimeAccountReport.ShiftDayTypeDescriptor>();

            // Counts only the rows added to the table, so Code and Name run 0, 1, 2 without gaps.
            int i = 0;
            foreach (BxPPSDataSet.EmployeesRow employee in employees)
            {
                string PDC;
                // Employees for which this returns false get no row; on true it also supplies the
                // PDC used for the shift lookup.
                if (App.BLLModulesManager.GetMasterDataBLLModule().AttendanceLogIsEmployeeCanBook(App.DBConnectionParams, employee.EmployeeIDSBO, App.ServiceManager.ConfigService.DefaultAttendanceModel, out PDC))
                {
                    if (!pdD.ContainsKey(PDC))
                    {
                        BxPPSDataSet.ShiftPlanDayDataTable shiftPlanYears = App.BLLModulesManager.GetMasterDataBLLModule().ShiftPlanDayQueryForYear(App.DBConnectionParams, PDC, dt.Year, null, null);
                        // Reads the year's rows by DayOfYear - 1, so the first row is used for the
                        // first day of the year.
                        string pdt_today = shiftPlanYears[dt.DayOfYear - 1].ShiftDayType;
                        if (!BxCoreUtility.IsEmpty(pdt_today))
                        {
                            pdD.Add(PDC, new Frm_AttendanceTimeAccountReport.ShiftDayTypeDescriptor(App, pdt_today));
                        }
                    }

                    BxPPSDataSet.AttendanceRptRow row = table.NewAttendanceRptRow();

                    row.Code = row.Name = i.ToString();
                    row.EmployeeIDTrans = employee.EmployeeIDSBO;
                    row.EmployeeNameTrans = BxUtility.ConcatenateFullName(employee.FirstNameSBO, employee.MiddleNameSBO, employee.LastNameSBO, App.Language);
                    row.StateTrans = "";

                    // Planned times are filled only when the cached descriptor for this PDC has
                    // valid data.
                    bool haveShift = false;
                    if (pdD.ContainsKey(PDC) && pdD[PDC].HasValidData)
                    {
                        haveShift = true;
                        row.PlanInTrans = pdD[PDC].FirstIn;
                        row.PlanOutTrans = pdD[PDC].LastOut;
                    }

                    // Attendance is evaluated at the bound date and time, so the entered time
                    // decides which bookings count.
                    Frm_AttendanceTimeAccountReport.AttendanceDescriptor ad = new Frm_AttendanceTimeAccountReport.AttendanceDescriptor(App, employee.EmployeeIDSBO, dt, new BxTime(dt.Hour, dt.Minute));

                    bool valid = false;
                    row.StatePictureTrans = "";
                    // With valid attendance, a booking at the end adds the out times and a yellow
                    // flag; otherwise the flag is green.
                    if (ad.HasValidData)
                    {
                        valid = true;
                        row.CalculatedInTrans = ad.FirstIn;
                        row.ActualInTrans = ad.FirstInReal;
                        if (ad.HasBookAtEnd)
                        {
                            row.CalculatedOutTrans = ad.LastOut;
                            row.ActualOutTrans = ad.LastOutReal;
                            row.StatePictureTrans = BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, "YellowFlag.bmp");
                        }
                        else
                            row.StatePictureTrans = BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, "GreenFlag.bmp");
                        row.ReasonTrans = ad.LastBookReason;
                    }

                    // A planned shift without valid attendance gets a yellow flag with the absence
                    // reason if an absence record exists, otherwise a red flag; with neither shift
                    // nor attendance the picture stays empty.
                    if (haveShift && !valid)
                    {
                        BxPPSDataSet.EmployeeAbsenceInformationRow eai = App.BLLModulesManager.GetMasterDataBLLModule().EmployeeAbsenceInformationGetByEmployeeDateAndTime(App.DBConnectionParams, employee.EmployeeIDSBO, dt);
                        if (eai != null)
                        {
                            row.ReasonTrans = eai.ReasonSBO;
                            row.StatePictureTrans = BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, "YellowFlag.bmp");
                        }
                        else
                            row.StatePictureTrans = BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, "RedFlag.bmp");
                    }

                    // Only employees still present (valid attendance, no booking at the end) get
                    // the operation of their last PDC booking.
                    if (valid && !ad.HasBookAtEnd)
                    {
                        BxPPSDataSet.PDCBookingRow pdb = App.BLLModulesManager.GetPDCBLLModule().PDCBookingGetLast(App.DBConnectionParams, null, null, true,
                            employee.EmployeeIDSBO);
                        if (pdb != null)
                        {
                            row.OperationCodeTrans = pdb.ProductionOrderOperationID;
                            row.OperationNameTrans = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, pdb.OperationCode).ItemNameSBO;
                        }
                    }

                    i++;
                    table.AddAttendanceRptRow(row);
                }
            }

            // Editable and Enabled are set to false again after loading.
            myGrid.Refresh(table);
            myGrid.Editable = false;
            myGrid.Enabled = false;
        }

        protected void OnNowButtonPressed()
        {
            // Both the date and the time come from a single reading of App.GetDateTimeNow.
            DateTime now = App.GetDateTimeNow();
            // Seconds are dropped: the date keeps only the day and the time only hours and
            // minutes.
            myDate.ValueAsDateTime = now.Date;
            myTime.ValueAsTime = new BxTime(now.Hour, now.Minute);
        }
    }
}
