/*
 * Lets an administrator add one manual attendance log entry for an employee from a date, a
 * free-text time, an optional reason and an In/Out action. The constructor registers this form
 * with the parent administration form, and closing the form clears that registration. Pressing Add
 * runs CheckFields in the before-action phase, where a false result cancels the press. In the
 * after-action phase AddAttendanceJournalEntry builds and inserts the row, refreshes the parent
 * and resets the fields. GetTime parses the time text and is shared by field validation, checking
 * and insertion, so all three read the time the same way.
 */
using System;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms {
    public class Frm_AddAttendanceJournalEntry : UISupport.BxPPSFormDA {

        public const string FORM_TYPE_CODE = "BXPPAJL";
        public const string UID_Employee = "BXPEmp";
        public const string UID_Date = "BXPDate";
        public const string UID_Time = "BXPTime";
        public const string UID_Reason = "BXPRson";
        public const string UID_Action = "BXPAct";
        public const string UID_BtnAdd = "BXPAdd";

        protected UISupport.BxPPSEmployeeFKFieldSet myEmployee;
        protected BxLabeledItem myDate;
        protected BxLabeledItem myTime;
        protected BxLabeledItem myReason;
        protected BxLabeledItem myAction;

        protected Frm_AttendanceJournalAdministration myAdministrationForm;

        public Frm_AddAttendanceJournalEntry(ValmeTor app, Frm_AttendanceJournalAdministration parentForm)
            : base(app, FORM_TYPE_CODE, L.AttendanceJournalAdministration, 400, 140, 1, null, parentForm) {

            myAdministrationForm = parentForm;
            // Tells the parent which form is open; FormEvent_FormClose passes null to undo this.
            parentForm.SetServerForm(this);
        }

        public override void InitializeComponent() {
            base.InitializeComponent();
            BxItemBox mainBox;
            BxValidValues validValues;

            mainBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, true));
            myEmployee = AddEmployeeFKFieldSet(mainBox, UID_Employee, L.Employee, true, false);
            myDate = mainBox.AddLabeledEditText(L.Date, UID_Date, 0, BxLinkedObject.None, UID_Date, null, BxDataType.Date, 13);
            myTime = mainBox.AddLabeledEditText(L.Time, UID_Time, 0, BxLinkedObject.None, UID_Time, null, BxDataType.AlphabeticNumerical, 8);
            myReason = mainBox.AddLabeledComboBox(L.Reason, UID_Reason, 0, GetReasons(), true);
            validValues = new BxValidValues();
            validValues.Add("N", L.Out);
            validValues.Add("Y", L.In);
            myAction = mainBox.AddLabeledComboBox(L.Action, UID_Action, 0, validValues, true);
            myAction.SetSelectedComboBoxValue("N");

            myEmployee.DataEntryItem.AffectsFormMode = false;
            myEmployee.RightDataEntryItem.AffectsFormMode = false;
            myDate.DataEntryItem.AffectsFormMode = false;
            myTime.DataEntryItem.AffectsFormMode = false;
            myReason.DataEntryItem.AffectsFormMode = false;
            myAction.DataEntryItem.AffectsFormMode = false;

            SBOForm.AutoManaged = false;
            AddButton(L.AddNew, UID_BtnAdd);
            AddCancelButton();
        }

        /// <summary>
        /// Builds the reason list with an empty "-" entry first so that no reason can be chosen.
        /// The other entries come from the absence reasons master data, keyed by code.
        /// </summary>
        protected BxValidValues GetReasons() {
            BxValidValues retVal;
            BxPPSDataSets.BxPPSDataSet.AbsenceReasonsDataTable reasons;
            retVal = new BxValidValues();
            retVal.Add("", "-");
            reasons = App.BLLModulesManager.GetMasterDataBLLModule().AbsenceReasonsQueryAll(App.DBConnectionParams);
            foreach (BxPPSDataSet.AbsenceReasonsRow r in reasons.Rows) {
                retVal.Add(r.Code, r.Reason);
            }
            return retVal;
        }

        /// <summary>
        /// Runs when the time field is left. Non-empty text that GetTime rejects fails validation
        /// and shows an error. Accepted text is rewritten in the master data module's time format,
        /// so "830" is replaced by that format's form of 08:30. An empty field passes here, and
        /// CheckFields reports it instead.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            DateTime time;
            base.ItemEvent_Validate(eventData, bubbleEvent);
            if (eventData.BeforeAction) {
                if (eventData.ItemUID == UID_Time) {
                    if (!BxCoreUtility.IsEmpty(myTime.ValueAsString)) {
                        time = GetTime();
                        bubbleEvent.Value = (time != BxCoreUtility.NULL_Date);
                        if (bubbleEvent.Value) {
                            myTime.ValueAsString = App.BLLModulesManager.GetMasterDataBLLModule().AttendanceLogDateTimeToTimeString(time);
                        } else App.ShowErrorText(L.TimeValueInvalid);
                    }
                }
            }
        }

        /// <summary>
        /// Checking in the before-action phase means the insert in the after-action branch runs
        /// only for input that passed CheckFields.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction) {
                if (eventData.ItemUID == UID_BtnAdd) bubbleEvent.Value = CheckFields();
            } else {
                if (eventData.ItemUID == UID_BtnAdd) AddAttendanceJournalEntry();
            }
        }

        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
            base.FormEvent_FormClose(eventData, bubbleEvent);
            myAdministrationForm.SetServerForm(null);
        }

        private void AddAttendanceJournalEntry() {
            BxPPSDataSets.BxPPSDataSet.AttendanceLogDataTable t;
            BxPPSDataSets.BxPPSDataSet.AttendanceLogRow r;
            DateTime dt;
            DateTime time;
            DateTime dtNo;

            t = BxPPSDataSets.BxPPSDataSet.Me.NewAttendanceLogDataTable();
            r = t.NewAttendanceLogRow();
            // "Y" (In) reads as true and "N" (Out) as false, matching the action combo values.
            r.Action = myAction.ValueAsBool;
            r.AddedByAdministrator = true;
            DateTime now = App.GetDateTimeNow();
            r.AdminDate = now.Date;
            r.AdministratorUser = myAdministrationForm.GetCurrentUserName();
            // The administration time keeps only hour and minute, so seconds are dropped.
            r.AdminTime = new BxTime(now.Hour, now.Minute);
            r.Canceled = false;
            r.EmployeeID = myEmployee.ValueAsInt;
            r.EmployeeCardCode = App.BLLModulesManager.GetMasterDataBLLModule().EmployeeGetCardCode(App.DBConnectionParams, myEmployee.ValueAsInt, App.ServiceManager.ConfigService.EmployeeCodeField);
            r.ErrorCode = "";
            r.ErrorText = "";
            r.ReasonCode = myReason.ValueAsString;
            dt = myDate.ValueAsDateTime;
            time = GetTime();
            // The day comes from the date field and the time of day from GetTime, and the fixed
            // date GetTime returns is discarded. For example, time text "123045" gives the chosen
            // day at 12:30:45.
            dtNo = new DateTime(dt.Year, dt.Month, dt.Day, time.Hour, time.Minute, time.Second);
            r.TimeStamp = App.BLLModulesManager.GetMasterDataBLLModule().AttendanceLogDateTimeToTimeStamp(dtNo);
            r.TimeStampOriginal = r.TimeStamp;
            // The signature is computed from the row as filled so far, so every field must be set
            // before this line.
            r.IntegritySignature = App.BLLModulesManager.GetMasterDataBLLModule().AttendanceLogGenerateSignature(r);
            
            App.BLLModulesManager.GetMasterDataBLLModule().AttendanceLogInsert(App.DBConnectionParams, r);

            myAdministrationForm.OnRefreshPressed();

            // The finally block unfreezes the form even if a reset throws. The action goes back to
            // "N", the same default InitializeComponent sets.
            Freeze();
            try {
                myEmployee.SetValues("", "");
                myDate.ValueAsString = "";
                myTime.ValueAsString = "";
                myReason.SetSelectedComboBoxValue("");
                myAction.SetSelectedComboBoxValue("N");
            } finally {
                UnFreeze();
            }
        }

        /// <summary>
        /// Checks run in order: employee present, employee can book under the default attendance
        /// model, date, time, reason, not in the future, no duplicate. The first failure shows its
        /// message through ErrorText and returns false.
        /// </summary>
        private bool CheckFields() {
            string employee;
            if (BxUIComponentBase.IsEmpty(myEmployee.ValueAsInt))
                return ErrorText(L.EmployeeCodeIsMissing);

            if (!App.BLLModulesManager.GetMasterDataBLLModule()
                .AttendanceLogIsEmployeeCanBook(App.DBConnectionParams, myEmployee.ValueAsInt,
                    App.ServiceManager.ConfigService.DefaultAttendanceModel, out employee))
                return ErrorText(L.EmployeeDoesNotHaveAttendancePlan);

            if (BxUIComponentBase.IsEmpty(myDate.ValueAsDateTime))
                return ErrorText(L.DateIsMissing);

            if (BxUIComponentBase.IsEmpty(myTime.ValueAsString))
                return ErrorText(L.TimeIsMissing);

            // A reason is required only for Out bookings, and only when the
            // mandatory-reason-on-logging-out setting is on.
            if (!myAction.ValueAsBool)
                if (App.ServiceManager.ConfigService.TCPTMMandatoryReasonOnLoggingOut)
                    if (BxUIComponentBase.IsEmpty(myReason.ValueAsString)) return ErrorText(L.ReasonIsMissing);

            DateTime bookingDay, time;
            DateTime dt;

            bookingDay = myDate.ValueAsDateTime;
            time = GetTime();
            // Combines the day and time the same way AddAttendanceJournalEntry does, so the
            // checked moment matches the moment that is stored.
            dt = new DateTime(bookingDay.Year, bookingDay.Month, bookingDay.Day, time.Hour, time.Minute, time.Second);

            if (dt > App.GetDateTimeNow()) return ErrorText(L.CantPerformBookingInTheFuture);

            BxPPSDataSet.AttendanceLogRow r;
            r = App.BLLModulesManager.GetMasterDataBLLModule()
                .AttendanceLogGetByEmployeeAndDateTime(App.DBConnectionParams, myEmployee.ValueAsInt, dt);
            // Any existing log row for this employee at exactly this date and time blocks the add.
            if (r != null) return ErrorText(L.ThereIsABookingOnAttendanceJournalWithTheSameTime);

            return true;
        }

        /// <summary>
        /// Returns NULL_Date for empty, unparseable or out-of-range text. Text without a colon is
        /// read as digit pairs from the right. "7" gives 07:00:00 and "830" gives 08:30:00.
        /// "123045" gives 12:30:45. Seven or more digits push the hour past 23 and are rejected.
        /// With colons, up to three parts are read and any further parts are ignored.
        /// </summary>
        protected DateTime GetTime() {
            string time;
            int h, m, s, i;

            time = myTime.ValueAsString;
            if (time.Length == 0) return BxCoreUtility.NULL_Date;
            h = m = s = 0;
            if (time.Split(':').Length == 1) {
                try {
                    i = int.Parse(time);
                    h = i % 100; i = i / 100;
                    if (i > 0) { m = h; h = i % 100; i = i / 100; }
                    if (i > 0) { s = m; m = h; h = i; }
                } catch (Exception) {
                    return BxCoreUtility.NULL_Date;
                }
            } else {
                try {
                    h = int.Parse(time.Split(':')[0]);
                    if (time.Split(':').Length > 1) m = int.Parse(time.Split(':')[1]);
                    if (time.Split(':').Length > 2) s = int.Parse(time.Split(':')[2]);
                } catch (Exception) {
                    return BxCoreUtility.NULL_Date;
                }
            }
            if ((h < 0) || (h > 23) || (m < 0) || (m > 59) || (s < 0) || (s > 59)) return BxCoreUtility.NULL_Date;
            // Only the time of day is meaningful, because every caller replaces the date.
            return new DateTime(1978, 12, 20, h, m, s);
        }

        /// <summary>
        /// Returns false so that CheckFields can return a failure in one statement.
        /// </summary>
        protected bool ErrorText(string error) {
            App.ShowErrorText(error);
            return false;
        }
    }
}
