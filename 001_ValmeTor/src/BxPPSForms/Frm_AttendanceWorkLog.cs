/*
 * Shows one employee's bookings for a chosen date up to a chosen time in a read-only grid. The
 * caller's employee ID and date-time pass through the base constructor as an object array and are
 * unpacked in PreInitialize. After the form loads, they fill the filter fields and trigger a query
 * unless the ID is -1. Pressing Refresh first checks for missing fields in the before-action pass,
 * and only if they are all present queries the bookings, derives percent, start, finish and
 * duration values for each row and hands the table to the grid. The Now button fills the date and
 * time from the application clock.
 */
using System;
using System.Linq;
using BxLib;
using SAPbouiCOM;
using BxPPSDataSets.DataObjects;
using ValmeTor.UISupport;
using BxPPSLocalization;
using BxPPSDataSets;
using BxLibCore;

namespace ValmeTor.BxPPSForms
{
    public class Frm_AttendanceWorkLog : BxPPSFormDA
    {
        public const string FORM_TYPE_CODE = "BXPPAWL";
                
        public const string UID_Employee = "BXPEmp";
        public const string UID_Date = "BXPDt";
        public const string UID_Time = "BXPTm";
        
        public const string UID_BtnRefresh = "BXPRfrsh";
        public const string UID_BtnNow = "BXPNow";

        protected BxPPSEmployeeFKFieldSet myEmployee;
        protected BxLabeledItem myDate, myTime;

        protected Grd_AttendanceWorkLog myGrid;

        /// <summary>
        /// These hold the constructor's values until OnLoadCompleted copies them into the filter
        /// fields.
        /// </summary>
        protected DateTime myDateTimeToLoad;
        protected int myEmployeeIDToLoad;


        /// <summary>
        /// Index 0 must be the employee ID and index 1 the date-time, because PreInitialize casts
        /// them in that order; any other array shape throws there.
        /// </summary>
        public Frm_AttendanceWorkLog(ValmeTor app, int employeeID, DateTime dateTime)
            : base(app, FORM_TYPE_CODE, L.AttendanceWorkLog, 800, 600, 2, null,
                new object[] { employeeID, dateTime })
        { }


        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);

            this.myEmployeeIDToLoad = (int)(instanceParam as object[])[0];
            this.myDateTimeToLoad = (DateTime)(instanceParam as object[])[1];
        }

        public override void InitializeComponent()
        {
            base.InitializeComponent();

            BxItemBox hbox = new BxItemBox(App, this, new BxLayoutConditions(1, true));

            myEmployee = AddEmployeeFKFieldSet(hbox, UID_Employee, L.Employee, true, false);
            myDate = hbox.AddLabeledEditText(L.Date, UID_Date, 0, BxLinkedObject.None, UID_Date, null, BxDataType.Date, 13);
            myTime = hbox.AddLabeledEditText(L.Time, UID_Time, 0, BxLinkedObject.None, UID_Time, null, BxDataType.Time, 5);

            BxPushButtonGroup btnGroup = new BxPushButtonGroup(App, hbox);
            btnGroup.Add(UID_BtnNow, L.Now);

            myGrid = new Grd_AttendanceWorkLog(App, this);
            myGrid.Editable = false;
            
            myGrid.Enabled = false;

            myEmployee.DataEntryItem.AffectsFormMode = false;
            myEmployee.RightDataEntryItem.AffectsFormMode = false;
            myDate.DataEntryItem.AffectsFormMode = false;
            myTime.DataEntryItem.AffectsFormMode = false;

            SBOForm.AutoManaged = false;

            AddButton(L.Refresh, UID_BtnRefresh);
            AddCancelButton();
        }

        /// <summary>
        /// The before-action pass only validates: a false from OnBeforeRefreshPressed cancels the
        /// press, so OnRefreshPressed does not run in the after-action pass.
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


        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
            int hoursOutOfFormat = 0;
            int minutesOutOfFormat = 0;

            // Accepts either H:M with one colon or plain digits read as HHMM, and rewrites valid
            // input as HH:MM; anything else cancels the validation and shows an error.
            if (eventData.BeforeAction && eventData.ItemUID == Frm_AttendanceWorkLog.UID_Time)
            {
                string item = myTime.ValueAsString;

                // An empty time passes validation here; OnBeforeRefreshPressed reports it instead.
                if (BxCoreUtility.IsEmpty(item)) return;
                if (item.Contains(":"))
                {
                    string[] timeValues = item.Split(':');
                    // Only exactly one colon is allowed, so 1:2:3 is rejected; non-numeric parts
                    // make int.Parse throw, and that is reported the same way.
                    if (timeValues.Length != 2)
                    {
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.InvalidTimeFormat);
                        return;
                    }
                    try
                    {
                        hoursOutOfFormat = int.Parse(timeValues[0]);
                        minutesOutOfFormat = int.Parse(timeValues[1]);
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
                    int time;
                    if (int.TryParse(item, out time))
                    {

                        // Example: 930 gives 9 hours and 30 minutes, while 75 gives 0 and 75 and
                        // fails the range check below.
                        hoursOutOfFormat = time / 100;
                        minutesOutOfFormat = time % 100;
                    }
                    else
                    {
                        bubbleEvent.Value = false;
                        App.ShowErrorText(L.InvalidTimeFormat);
                        return;
                    }
                }

                // A negative part or 24:00 fails here; accepted values are zero-padded, so 7:5
                // becomes 07:05.
                if (!((hoursOutOfFormat >= 0 && hoursOutOfFormat <= 23) && minutesOutOfFormat >= 0 && minutesOutOfFormat <= 59))
                {
                    bubbleEvent.Value = false;
                    App.ShowErrorText(L.InvalidTimeFormat);
                }
                else
                    myTime.ValueAsString = hoursOutOfFormat.ToString("D2") + ":" + minutesOutOfFormat.ToString("D2");
            }

        }
        protected void OnNowButtonPressed()
        {
            // The date and the time both come from a single reading of the application clock.
            DateTime now = App.GetDateTimeNow();
            myDate.ValueAsDateTime = now.Date;
            myTime.ValueAsTime = new BxTime(now.Hour, now.Minute);
        }

        protected bool OnBeforeRefreshPressed()
        {
            // The fields are checked in the order employee, date, time, and only the first missing
            // one is reported.
            if (BxCoreUtility.IsEmpty(myEmployee.ValueAsString))
                return ErrorText(L.EmployeeCodeIsMissing);
            else if (myDate.ValueAsDateTime == BxCoreUtility.NULL_Date)
                return ErrorText(L.DateIsMissing);
            else if (BxCoreUtility.IsEmpty(myTime.ValueAsString))
                return ErrorText(L.TimeIsMissing);
            else return true;
        }
        /// <summary>
        /// Returns false so that each check can return this call directly as its cancel result.
        /// </summary>
        private bool ErrorText(string text)
        {
            App.ShowErrorText(text);
            return false;
        }

        /// <summary>
        /// This runs after a Refresh press and also from OnLoadCompleted; the second path skips
        /// OnBeforeRefreshPressed.
        /// </summary>
        protected void OnRefreshPressed()
        {
            // Besides the employee ID, the chosen date is passed twice, once paired with 00:00 and
            // once with the entered time.
            BxPPSDataSet.PDCBookingDataTable table = App.BLLModulesManager.GetPDCBLLModule().PDCBookingsQueryByManyFilters(App.DBConnectionParams,
                myEmployee.ValueAsInt,
                null,
                null,
                0,
                0,
                null,
                null,
                myDate.ValueAsDateTime, new BxTime(0, 0), myDate.ValueAsDateTime, myTime.ValueAsTime, false, true);


            foreach (var bookingRow in table)
            {

               BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOperationRow = App.BLLModulesManager.GetProdOrderBLLModule().
                   ProdOrderOperationGetByCode(App.DBConnectionParams, bookingRow.ProductionOrderOperationID);
               // Example: 30 completed of an operation quantity of 120 gives 30 / 120 * 100 = 25;
               // a zero operation quantity yields 0 instead of dividing.
               bookingRow.OperationCompletedQuantityPercentTrans = prodOrderOperationRow.OperationQuantity != 0 ?
                   bookingRow.CompletedQuantity / prodOrderOperationRow.OperationQuantity * 100.0M : 0;
                bookingRow.OperationFinishTimeTrans = bookingRow.PostingTime;
               bookingRow.OperationDurationTrans = bookingRow.PersonDuration;
                try
                {
                    // The start is the posting time minus PersonDuration / 60 minutes: posting
                    // 10:00 with PersonDuration 5400 gives 08:30. The hour is then reduced modulo
                    // 24, and any exception sets the start to 00:00.
                    BxTime startTime = bookingRow.PostingTime.SubMinutes(Convert.ToInt32(bookingRow.PersonDuration / 60));
                    startTime.Hour = startTime.Hour % 24;
                    bookingRow.OperationStartTimeTrans = startTime;
                   
                }
                catch (Exception) {  bookingRow.OperationStartTimeTrans = new BxTime(0, 0); }


            }
            // Editable and Enabled are set false again after loading, keeping the read-only state
            // set in InitializeComponent.
            myGrid.Refresh(table);
            myGrid.Editable = false;
            myGrid.Enabled = false;
            
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            // An ID of -1 opens the form empty without querying; only the hour and minute of the
            // passed date-time go into the time field.
            if (myEmployeeIDToLoad != -1)
            {
                myEmployee.ValueAsInt = myEmployeeIDToLoad;
                myDate.ValueAsDateTime = myDateTimeToLoad;
                myTime.ValueAsTime = new BxTime(myDateTimeToLoad.Hour, myDateTimeToLoad.Minute);

                OnRefreshPressed();
            }
        }
    }   
}
