/*
 * Builds a one-month attendance time-account report for one employee, or for every employee
 * returned by the employee query when none is chosen. The date field is snapped to the first of
 * its month. Refresh first checks the attendance log for integrity errors over that month and, if
 * any are found, opens an error report instead of building the grid. Otherwise, for each employee
 * who passes the booking check, it writes one row per remaining day of the month. Each row
 * combines planned shift times (ShiftDayTypeDescriptor), logged bookings (AttendanceDescriptor)
 * and their reconciliation (CalculatedDescriptor), and the employee's totals go on the first row
 * of the block. The nested grid then copies the in-memory table into the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using BxDALInterfaces;
using BxPPSBLLModules;
using BxPPSDataSets;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework;

namespace ValmeTor.BxPPSForms
{
	public class Frm_AttendanceTimeAccountReport : BxPPSFormDA
	{
		public const string FORM_TYPE_CODE = "BXPPATAR";
		/// <summary>
		/// Item UIDs that the event handlers compare against eventData.ItemUID, so a renamed UID
		/// must stay consistent between creation and handling.
		/// </summary>
		public const string UID_Employee = "BXPEmp";
		public const string UID_DateFrom = "BXPDtFr";
		public const string UID_BtnRefresh = "BXPRfrsh";

		protected BxPPSEmployeeFKFieldSet myEmployee;
		protected BxLabeledItem myDateFrom;

		protected BxLabeledItem myDepartment;

		protected Grd_AttendanceTimeAccountReport myGrid;

		public Frm_AttendanceTimeAccountReport(ValmeTor app) :
			base(app, FORM_TYPE_CODE, BxPPSLocalization.L.AttendanceTimeAccountReport
			, 800, 600, (int)BoAutoFormMode.afm_Add, null, null)
		{}

		public override void InitializeComponent()
		{
			base.InitializeComponent();

			BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

			myEmployee = AddEmployeeFKFieldSet(itemBox, UID_Employee, BxPPSLocalization.L.Employee, true, false);
			myDateFrom = itemBox.AddLabeledEditText(BxPPSLocalization.L.DateFrom, UID_DateFrom, 0, BxLinkedObject.None
				, UID_DateFrom, null, BxDataType.dtDate, 13);

			itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));

			myGrid = new Grd_AttendanceTimeAccountReport(App, this);
			myGrid.Editable = false;
			myGrid.Enabled = false;

			myEmployee.DataEntryItem.AffectsFormMode = false;
			myEmployee.RightDataEntryItem.AffectsFormMode = false;
			myDateFrom.DataEntryItem.AffectsFormMode = false;

			SBOForm.AutoManaged = false;

			AddButton(BxPPSLocalization.L.Refresh, UID_BtnRefresh);
			AddCancelButton();
		}

		/// <summary>
		/// The before-action pass stores the validation result in bubbleEvent, so a missing date
		/// cancels the press and the after-action pass, which runs the report, does not follow.
		/// </summary>
		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);

			if (eventData.BeforeAction)
			{
				if (eventData.ItemUID == UID_BtnRefresh)
					bubbleEvent.Value = OnBeforeRefreshPressed();
			}

			if (!eventData.BeforeAction)
			{
				if (eventData.ItemUID == UID_BtnRefresh)
					OnRefreshPressed();
			}
		}

		protected bool OnBeforeRefreshPressed()
		{
			// Shows the error and returns false through ErrorText, which becomes the bubble value.
			if(myDateFrom.ValueAsDateTime == BxCoreUtility.NULL_Date)
				return ErrorText(BxPPSLocalization.L.DateIsMissing);

			return true;
		}

		public void OnRefreshPressed()
		{
			BxPPSBLLModule module = App.BLLModulesManager.GetMasterDataBLLModule();
			BxDBConnectionParams connParams = App.DBConnectionParams;

			int employeeID = myEmployee.ValueAsInt;
			int badgeID = int.MinValue;
			DateTime dateFrom = myDateFrom.ValueAsDateTime;
			// Last day of the month that starts at dateFrom: from the 1st of a 31-day month,
			// AddMonths(1) gives the 1st of the next month and AddDays(-1) gives the 31st.
			DateTime dateTo = myDateFrom.ValueAsDateTime.AddMonths(1).AddDays(-1);

			BxPPSDataSet.AttendanceLogDataTable allLogs = module.AttendanceLogQueryForErrorReport(
				connParams, employeeID, badgeID, dateFrom, dateTo);

			// Any returned log row blocks the report; the same employee and date range are handed
			// to the error form along with the rows found.
			if (allLogs.Count > 0)
			{
				App.MessageBox(BxPPSLocalization.L.ThereWereIntegrityErrorsInAttendanceLog);
				App.ServiceManager.UIFactory.NewFrm_AttendanceJournalErrorReport(
					myEmployee.ValueAsInt, int.MinValue, myDateFrom.ValueAsDateTime, myDateFrom.ValueAsDateTime.AddMonths(1).AddDays(-1), allLogs);
			}
			else
			{
				BxPPSDataSet.AttendanceRptDataTable table = BxPPSDataSet.Me.NewAttendanceRptDataTable();

				DateTime currentDate = myDateFrom.ValueAsDateTime;

				string holidayCode = App.BLLModulesManager.GetMasterDataBLLModule().CompanyGetHolidayCode(App.DBConnectionParams);
				BxPPSHolidays holiday = new BxPPSHolidays(App.BLLModulesManager, App.DBConnectionParams, holidayCode);

				// Per-refresh caches: plan tables keyed by plan table name and shift descriptors
				// keyed by shift day type code, so employees and days that share one are queried
				// only once.
				Dictionary<string, BxPPSDataSet.ShiftPlanDayDataTable> shiftPlanDayTabs = new Dictionary<string, BxPPSDataSet.ShiftPlanDayDataTable>();
				Dictionary<string, ShiftDayTypeDescriptor> shiftDayTypeDescriptors = new Dictionary<string, ShiftDayTypeDescriptor>();

				List<int> employeeIDs = new List<int>();

				if (BxCoreUtility.IsEmpty(myEmployee.ValueAsInt))
				{
					// Append all *working* employees
					BxPPSDataSet.EmployeesDataTable atb = App.BLLModulesManager.GetBLLModule().EmployeesQuery(App.DBConnectionParams, null);

					foreach (BxPPSDataSet.EmployeesRow emp in atb)
					{
						employeeIDs.Add(emp.EmployeeIDSBO);
					}
				}
				else
					employeeIDs.Add(myEmployee.ValueAsInt);

				// Employees for whom AttendanceLogIsEmployeeCanBook returns false get no rows at
				// all; planTable is only used when it returns true.
				foreach (int id in employeeIDs)
				{
					string planTable;
					if (App.BLLModulesManager.GetMasterDataBLLModule().AttendanceLogIsEmployeeCanBook(App.DBConnectionParams,
						id, App.ServiceManager.ConfigService.DefaultAttendanceModel, out planTable))
					{
						DateTime runningDate = currentDate;

						// The plan table is loaded for the whole year of the start date. Because
						// the report never leaves that month, one cached year per plan table is
						// enough.
						if (!shiftPlanDayTabs.ContainsKey(planTable))
						{
							shiftPlanDayTabs.Add(planTable,
								App.BLLModulesManager.GetMasterDataBLLModule().ShiftPlanDayQueryForYear(
									App.DBConnectionParams, planTable, runningDate.Year, null, null));
						}

						BxPPSDataSet.ShiftPlanDayDataTable day = shiftPlanDayTabs[planTable];

						int plannedSum = 0;
						int actualSum = 0;
						int calculatedSum = 0;

						BxPPSDataSet.AttendanceRptRow outputRow = null;

						// Runs from the start date to the last day of its month, so the 1st of a
						// 30-day month yields 30 rows for each employee.
						while (runningDate.Month == currentDate.Month)
						{
							BxPPSDataSet.AttendanceRptRow row = table.NewAttendanceRptRow();

							// The first row of each employee's block later receives the ID, name
							// and totals.
							if (outputRow == null)
								outputRow = row;

							// The key is day number, "#" and employee ID, so day 7 of employee 42
							// becomes "7#42". This keeps keys unique across employees in one
							// table.
							row.Name = row.Code = runningDate.Day.ToString() + "#" + id.ToString();
							row.DayTrans = BxCoreUtility.DayNameLocalized(runningDate.DayOfWeek, true);
							row.DateTrans = runningDate;
							// Relies on the year table holding one row per day in calendar order,
							// so day-of-year 32 (the 1st of the second month) reads index 31.
							row.AttendancePlanTrans = day[runningDate.DayOfYear - 1].ShiftDayType;
							if (holiday.IsHoliday(runningDate))
								row.StateTrans = BxPPSLocalization.L.Holiday;
							else if (holiday.IsWeekend(runningDate))
								row.StateTrans = BxPPSLocalization.L.Weekend;
							else
								row.StateTrans = "";

							// Starts at minus the planned minutes, and the calculated minutes are
							// added later, so the daily difference is calculated minus planned.
							// For example, a planned 8:00 gives -480, and a calculated 7:30 adds
							// 450, giving -30, which is shown as "-00:30".
							int plannedMinus = 0;

							if (!BxCoreUtility.IsEmpty(row.AttendancePlanTrans))
							{
								if (!shiftDayTypeDescriptors.ContainsKey(row.AttendancePlanTrans))
								{
									shiftDayTypeDescriptors.Add(row.AttendancePlanTrans, new ShiftDayTypeDescriptor(App, row.AttendancePlanTrans));
								}

								if (shiftDayTypeDescriptors[row.AttendancePlanTrans].HasValidData)
								{
									row.PlanInTrans = shiftDayTypeDescriptors[row.AttendancePlanTrans].FirstIn;
									row.PlanOutTrans = shiftDayTypeDescriptors[row.AttendancePlanTrans].LastOut;
									row.PlanDurationTrans = shiftDayTypeDescriptors[row.AttendancePlanTrans].Duration;
									row.PlanBreakTrans = shiftDayTypeDescriptors[row.AttendancePlanTrans].Break;
									plannedMinus = -shiftDayTypeDescriptors[row.AttendancePlanTrans].Duration.Hour * 60
										- shiftDayTypeDescriptors[row.AttendancePlanTrans].Duration.Minute;
									plannedSum += Convert.ToInt32(shiftDayTypeDescriptors[row.AttendancePlanTrans].Duration.AsDateTime.TimeOfDay.TotalMinutes);
								}
							}

							// The 23:59 bound cuts off bookings later in the day and closes a
							// still-open attendance at 23:59.
							AttendanceDescriptor attendance = new AttendanceDescriptor(App, id, runningDate, new BxTime(23, 59));

							if (attendance.HasValidData)
							{
								row.ActualBreakTrans = attendance.Break;
								row.ActualDurationTrans = attendance.Duration;
								row.ActualInTrans = attendance.FirstIn;
								row.ActualOutTrans = attendance.LastOut;
								actualSum += Convert.ToInt32(attendance.Duration.AsDateTime.TimeOfDay.TotalMinutes);
							}

							// Days without a plan code pass a null shift, which makes the
							// descriptor fall back to the raw attendance times.
							CalculatedDescriptor calculated = new CalculatedDescriptor(BxCoreUtility.IsEmpty(row.AttendancePlanTrans)
								? null : shiftDayTypeDescriptors[row.AttendancePlanTrans], attendance);

							if (calculated.HasValidData)
							{
								row.CalculatedBreakTrans = calculated.Break;
								row.CalculatedDurationTrans = calculated.Duration;
								row.CalculatedInTrans = calculated.FirstIn;
								row.CalculatedOutTrans = calculated.LastOut;
								calculatedSum += Convert.ToInt32(calculated.Duration.AsDateTime.TimeOfDay.TotalMinutes);
								plannedMinus += Convert.ToInt32(calculated.Duration.AsDateTime.TimeOfDay.TotalMinutes);
							}

							// Days with neither a valid plan nor any booking leave the difference
							// blank instead of showing "00:00".
							if ((!BxCoreUtility.IsEmpty(row.AttendancePlanTrans) && shiftDayTypeDescriptors[row.AttendancePlanTrans].HasValidData)
								|| attendance.HasValidData)
							{
								row.DifferenceTrans = this.IntToTimeString(plannedMinus);
							}

							// Every row starts with ID 0; only the block's first row gets the real
							// ID after the loop.
							row.EmployeeIDTrans = 0;
							table.AddAttendanceRptRow(row);

							runningDate = runningDate.AddDays(1);
						}

						outputRow.EmployeeIDTrans = id;

						BxPPSDataSet.EmployeesRow er = App.BLLModulesManager.GetBLLModule().EmployeeGetByBadgeID(App.DBConnectionParams, id);
						outputRow.EmployeeNameTrans = BxDALforSBODIAPI.BxUtility.ConcatenateFullName(
							er.FirstNameSBO, er.MiddleNameSBO, er.LastNameSBO, App.Language);
						outputRow.TotalActualTrans = IntToTimeString(actualSum);
						outputRow.TotalPlannedTrans = IntToTimeString(plannedSum);
						outputRow.TotalCalculatedTrans = IntToTimeString(calculatedSum);
						// Uses the same sign convention as the daily difference: calculated minus
						// planned.
						outputRow.TotalDifferenceTrans = IntToTimeString(calculatedSum - plannedSum);
					}
				}

				myGrid.Refresh(table);
				myGrid.Editable = false;
				myGrid.Enabled = false;
			}
		}

		/// <summary>
		/// Converts signed minutes to [-]HH:MM. Hours are not wrapped at 24, so -95 gives "-01:35"
		/// and 2500 gives "41:40"; D2 only pads to at least two digits.
		/// </summary>
		protected string IntToTimeString(int time)
		{
			string sign = (time < 0) ? "-" : "";

			time = Math.Abs(time);

			return sign + (time / 60).ToString("D2") + ":" + (time % 60).ToString("D2");
		}

		/// <summary>
		/// Returns false so that validation code can return the call directly as the bubble-event
		/// result.
		/// </summary>
		protected bool ErrorText(string error)
		{
			App.ShowErrorText(error);

			return false;
		}

		/// <summary>
		/// After a date is validated, it is moved back to the first of its month. The 17th becomes
		/// AddDays(-16), which is the 1st, so the report always starts at the month's first day.
		/// </summary>
		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_Validate(eventData, bubbleEvent);

			if(!eventData.BeforeAction && eventData.ItemUID == UID_DateFrom)
			{
				DateTime date = myDateFrom.ValueAsDateTime;
				if (date != BxCoreUtility.NULL_Date)
				{
					date = date.AddDays(-date.Day + 1);
					myDateFrom.ValueAsDateTime = date;
				}
			}
		}

		#region Descriptor stuff

		/// <summary>
		/// Derives first-in, last-out, productive duration and break from the shift rows of one
		/// shift day type. With no rows, HasValidData is false, Duration and Break are zero, and
		/// FirstIn and LastOut keep their defaults.
		/// </summary>
		public class ShiftDayTypeDescriptor
		{
			public BxTime FirstIn;
			public BxTime LastOut;
			public BxTime Duration;
			public BxTime Break;
			public bool HasValidData;

			public ShiftDayTypeDescriptor(ValmeTor app, string shiftDayTypeCode)
			{
				BxPPSDataSet.ShiftDataTable shift = app.BLLModulesManager.GetMasterDataBLLModule().ShiftQueryByShiftDayType(
					app.DBConnectionParams, shiftDayTypeCode);

				if (shift.Count == 0)
				{
					HasValidData = false;
					Duration =  new BxTime(0);
					Break =  new BxTime(0);
					return;
				}

				HasValidData = true;
				int biggestDuration = 0;
				int biggestBreak = 0;

				// Get first in!

				for (int i = 0; i < shift.Count; i++)
				{
					BxPPSDataSet.ShiftRow row = shift[i];
					// Overtime rows that are not productive are skipped when picking the edges.
					// The first qualifying row in the order returned by the query gives FirstIn,
					// and the loop below takes the last one for LastOut.
					if (row.IsOvertime && !row.IsProductive)
						continue;
					FirstIn = row.FromTime;
					break;
				}

				// Get last out!

				for (int i = shift.Count - 1; i >= 0; i--)
				{
					BxPPSDataSet.ShiftRow row = shift[i];
					if (row.IsOvertime && !row.IsProductive)
						continue;
					LastOut = row.ToTime;
					break;
				}

				// Duration & break!

				biggestDuration = 0;
				biggestBreak = 0;

				// Every productive row, including productive overtime, adds to Duration, and every
				// other row adds to Break. For example, 06:00–10:00 productive, 10:00–10:30 not
				// productive and 10:30–14:30 productive give 8:00 and 0:30.
				foreach (BxPPSDataSet.ShiftRow row in shift)
				{
					if (row.IsProductive)
						biggestDuration += BxTimeToInt(row.ToTime) - BxTimeToInt(row.FromTime);
					else
						biggestBreak += BxTimeToInt(row.ToTime) - BxTimeToInt(row.FromTime);
				}

				Duration = new BxTime(biggestDuration / 60, biggestDuration % 60);
				Break = new BxTime(biggestBreak / 60, biggestBreak % 60);
			}

			private int BxTimeToInt(BxTime time)
			{
				return (time.Hour * 60) + time.Minute;
			}
		}

		/// <summary>
		/// Replays one day's log bookings in the order returned. A booking with Action true counts
		/// as an in and one with Action false as an out. The gap before a non-first in adds to
		/// Break, and the gap before an out adds to Duration.
		/// </summary>
		public class AttendanceDescriptor
		{
			public BxTime FirstIn;
			public BxTime LastOut;
			public BxTime Duration;
			public BxTime Break;
			public BxTime FirstInReal;
			public BxTime LastOutReal;
			public bool HasValidData;
			public bool HasBookAtEnd;
			public string LastBookReason;

			public AttendanceDescriptor(ValmeTor app, int employeeID, DateTime date, BxTime timeBound)
			{
				// Zeroes the accumulating times so that AddMinutes starts from 0:00.
				FirstIn = Duration = LastOut = Break = new BxTime(0, 0);
				HasValidData = false;
				HasBookAtEnd = true;

				BxPPSDataSet.AbsenceReasonsDataTable reasTable = app.BLLModulesManager.GetMasterDataBLLModule().AbsenceReasonsQueryAll(app.DBConnectionParams);
				Dictionary<string, string> reasCodDict = new Dictionary<string, string>();

				foreach (BxPPSDataSet.AbsenceReasonsRow row in reasTable)
				{
					reasCodDict.Add(row.Code, row.Reason);
				}

				BxPPSDataSet.AttendanceLogDataTable table = app.BLLModulesManager.GetMasterDataBLLModule().AttendanceLogQueryByParameters(
					app.DBConnectionParams, employeeID, int.MinValue, date, date, true);

				if (table.Count != 0)
				{
					bool working = false;
					bool first = true;
					// DateTime.Today has a time of 00:00, so if the first booking is an out at
					// 06:00, 360 minutes counted from midnight go into Duration.
					DateTime lastDate = DateTime.Today;

					foreach (BxPPSDataSet.AttendanceLogRow row in table)
					{
						DateTime timeStampOriginal = app.BLLModulesManager.GetMasterDataBLLModule().AttendanceLogTimeStampToDateTime(row.TimeStampOriginal);
						// The cut-off compares the original timestamp against the bound, while
						// durations use the possibly adjusted TimeStamp.
						if (((int)timeStampOriginal.TimeOfDay.TotalMinutes) > ((int)timeBound.AsDateTime.TimeOfDay.TotalMinutes))
							break;

						DateTime timeStamp = app.BLLModulesManager.GetMasterDataBLLModule().AttendanceLogTimeStampToDateTime(row.TimeStamp);

						// Stores the reason text from the absence-reason lookup, falls back to the
						// raw code when it is not found, and uses an empty string when there is no
						// code.
						LastBookReason = row.ReasonCode == null ? ""
							: (reasCodDict.ContainsKey(row.ReasonCode) ? reasCodDict[row.ReasonCode] : row.ReasonCode);

						if (row.Action)
						{
							if (!first)
								Break = Break.AddMinutes(timeStamp.Hour * 60 + timeStamp.Minute - lastDate.Hour * 60 - lastDate.Minute);
							else
							{
								FirstIn = new BxTime(timeStamp.Hour, timeStamp.Minute);
								FirstInReal = new BxTime(timeStampOriginal.Hour, timeStampOriginal.Minute);
							}

							working = true;
						}
						else
						{
							if (first)
							{
								FirstIn = new BxTime(0, 0);
								FirstInReal = new BxTime(0, 0);
							}

							Duration = Duration.AddMinutes(
								timeStamp.Hour * 60 + timeStamp.Minute - lastDate.Hour * 60 - lastDate.Minute);
							
							working = false;
							LastOut = new BxTime(timeStamp.Hour, timeStamp.Minute);
							LastOutReal = new BxTime(timeStampOriginal.Hour, timeStampOriginal.Minute);
						}

						first = false;
						HasValidData = true;
						lastDate = timeStamp;
					}

					// An in with no later out is counted up to the bound: an in at 22:00 adds 119
					// minutes, LastOut becomes 23:59, and HasBookAtEnd is false.
					if (working)
					{
						Duration = Duration.AddMinutes(timeBound.Hour * 60 + timeBound.Minute - lastDate.Hour * 60 - lastDate.Minute);
						LastOut = new BxTime(timeBound.Hour, timeBound.Minute);
						LastOutReal = new BxTime(timeBound.Hour, timeBound.Minute);
						HasBookAtEnd = false;
					}
				}
			}
		}

		/// <summary>
		/// Reconciles actual bookings with the planned shift, comparing times through
		/// SBOInternalFormatInteger. It produces nothing unless the attendance has valid data.
		/// </summary>
		public class CalculatedDescriptor
		{
			public BxTime FirstIn;
			public BxTime LastOut;
			public BxTime Duration;
			public BxTime Break;
			public bool HasValidData;
			public bool HasBookAtEnd;
			public string LastBookReason;

			public CalculatedDescriptor(ShiftDayTypeDescriptor shift, AttendanceDescriptor attendance)
			{
				HasValidData = attendance.HasValidData;
				HasBookAtEnd = attendance.HasBookAtEnd;

				if (HasValidData)
				{
					if (shift != null && shift.HasValidData)
				    {
				        // Takes the later of the actual and planned start, except when the whole
				        // attendance ends before the plan starts. For a 06:00–14:30 plan, an in at
				        // 05:45 becomes 06:00, while an in at 06:10 stays 06:10.
				        if(attendance.FirstIn.SBOInternalFormatInteger > shift.FirstIn.SBOInternalFormatInteger
				            || (attendance.FirstIn.SBOInternalFormatInteger < shift.FirstIn.SBOInternalFormatInteger
				                && attendance.LastOut.SBOInternalFormatInteger < shift.FirstIn.SBOInternalFormatInteger))
				        {
				            FirstIn = new BxTime(attendance.FirstIn.SBOInternalFormatInteger);
				        }
				        else
				        {
				            FirstIn = new BxTime(shift.FirstIn.SBOInternalFormatInteger);
				        }


				        // Takes the earlier of the actual and planned end, except when the whole
				        // attendance begins after the plan ends. For a 06:00–14:30 plan, an out at
				        // 14:40 becomes 14:30.
				        if (attendance.LastOut.SBOInternalFormatInteger < shift.LastOut.SBOInternalFormatInteger
				            || (attendance.LastOut.SBOInternalFormatInteger > shift.FirstIn.SBOInternalFormatInteger
				                && attendance.FirstIn.SBOInternalFormatInteger > shift.LastOut.SBOInternalFormatInteger))
				        {
				            LastOut = new BxTime(attendance.LastOut.SBOInternalFormatInteger);
				        }
				        else
				        {
				            LastOut = new BxTime(shift.LastOut.SBOInternalFormatInteger);
				        }

						// The planned break is subtracted only when the clamped span overlaps the
						// planned span. For example, 06:00–14:30 with a 0:30 break gives 510 - 30
						// = 480 minutes.
						bool subBreak = FirstIn.SBOInternalFormatInteger <= shift.LastOut.SBOInternalFormatInteger 
							&& !(shift.FirstIn.SBOInternalFormatInteger > LastOut.SBOInternalFormatInteger);

						int durationSum = Convert.ToInt32(
							LastOut.AsDateTime.TimeOfDay.TotalMinutes
							- FirstIn.AsDateTime.TimeOfDay.TotalMinutes);

						if (subBreak)
							durationSum -= Convert.ToInt32(shift.Break.AsDateTime.TimeOfDay.TotalMinutes);

						// If subtracting the break drove the result negative, the break is added
						// back, which restores the raw span.
						if (durationSum < 0)
							durationSum += Convert.ToInt32(shift.Break.AsDateTime.TimeOfDay.TotalMinutes);

						Duration = new BxTime(durationSum / 60, durationSum % 60);

						Break = new BxTime(shift.Break.SBOInternalFormatInteger);
					}
					else
				    {
				        // Without a usable plan, the span runs from the actual first in to the
				        // last out with a zero break, so logged breaks are not deducted here.
				        FirstIn = new BxTime(attendance.FirstIn.Hour, attendance.FirstIn.Minute);
				        LastOut = new BxTime(attendance.LastOut.Hour, attendance.LastOut.Minute);
				        Break = new BxTime(0, 0);

				        int durationSum = Convert.ToInt32(LastOut.AsDateTime.TimeOfDay.TotalMinutes
				                                            - FirstIn.AsDateTime.TimeOfDay.TotalMinutes);

				        Duration = new BxTime(durationSum / 60, durationSum % 60);
				    }
				}
			}
		}

		#endregion

		/// <summary>
		/// Read-only grid that shows the report table, one matrix row per table row, with columns
		/// in the order they are added.
		/// </summary>
		public class Grd_AttendanceTimeAccountReport : BxPPSGridDA
		{
			public const string UID_Grid = "BXPJava";

			protected Frm_AttendanceTimeAccountReport myParentForm;

			public Grd_AttendanceTimeAccountReport(ValmeTor app, Frm_AttendanceTimeAccountReport parent)
				: base(app, parent, new BxLayoutConditions(2, true, 5, false), UID_Grid, 29, false, null)
			{
				myParentForm = parent;
			}

			public override void InitializeComponent()
			{
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.CodeColumn, BoLinkedObject.lf_None).Visible = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.EmployeeIDTransColumn, BoLinkedObject.lf_Employee);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.EmployeeNameTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.AttendancePlanTransColumn, BoLinkedObject.lf_BusinessPartner);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.TotalPlannedTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.TotalActualTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.TotalCalculatedTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.TotalDifferenceTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.DayTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.DateTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.StateTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.PlanInTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.PlanOutTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.PlanBreakTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.PlanDurationTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.ActualInTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.ActualOutTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.ActualBreakTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.ActualDurationTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.CalculatedInTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.CalculatedOutTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.CalculatedBreakTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.CalculatedDurationTransColumn, BoLinkedObject.lf_None);
				AddColumnForDataColumn(BxPPSDataSet.Me.AttendanceRpt.DifferenceTransColumn, BoLinkedObject.lf_None);
			}

			/// <summary>
			/// In the before-action phase, a link press on the plan column opens the shift day type
			/// form for that cell's code. It always cancels the default link handling, even when
			/// the cell is empty.
			/// </summary>
			public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
			{
				base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

				if (eventData.BeforeAction
					&& eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.AttendanceRpt.AttendancePlanTransColumn))
				{
					string id = GetValueString(eventData.ColUID, eventData.Row);

					if (!BxCoreUtility.IsEmpty(id))
					{
						App.ServiceManager.UIFactory.NewFrm_ShiftDayType(id);
					}

					bubbleEvent.Value = false;
				}
			}

			public override void OnLoadCompleted(BxFormUI form)
			{
				base.OnLoadCompleted(form);

				CalculateDataColumnMappings(BxPPSDataSet.Me.AttendanceRpt);

				Enabled = false;
				SelectionMode = BoMatrixSelect.ms_Single;
			}

            /// <summary>
            /// Clears the grid, appends one row per table row and writes each value. Empty values
            /// are skipped so their cells stay blank, and each time group is written only when its
            /// Out value is set.
            /// </summary>
            public void Refresh(BxPPSDataSet.AttendanceRptDataTable table)
            {
                // The form stays frozen while cells are written; the finally block resizes and
                // unfreezes it even if a write throws.
                ContainerForm.Freeze();
                try
                {
                    AsGridDataTable.Rows.Clear();
                    AppendRows(table.Count);

                    int i = 0;
                    foreach (BxPPSDataSet.AttendanceRptRow row in table)
                    {
                        SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.CodeColumn, row.Code);
                        if (!BxCoreUtility.IsEmpty(row.EmployeeIDTrans))
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.EmployeeIDTransColumn, BxCoreUtility.ToString(row.EmployeeIDTrans));
                        if (!BxCoreUtility.IsEmpty(row.EmployeeNameTrans))
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.EmployeeNameTransColumn, row.EmployeeNameTrans);

                        if (!BxCoreUtility.IsEmpty(row.TotalPlannedTrans))
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.TotalPlannedTransColumn, row.TotalPlannedTrans);
                        if (!BxCoreUtility.IsEmpty(row.TotalActualTrans))
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.TotalActualTransColumn, row.TotalActualTrans);
                        if (!BxCoreUtility.IsEmpty(row.TotalCalculatedTrans))
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.TotalCalculatedTransColumn, row.TotalCalculatedTrans);
                        if (!BxCoreUtility.IsEmpty(row.TotalDifferenceTrans))
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.TotalDifferenceTransColumn, row.TotalDifferenceTrans);

                        // display

                        SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.DayTransColumn, row.DayTrans);
                        SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.DateTransColumn, BxCoreUtility.ToString(row.DateTrans));

                        if (!BxCoreUtility.IsEmpty(row.StateTrans))
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.StateTransColumn, row.StateTrans);

                        if (!BxCoreUtility.IsEmpty(row.AttendancePlanTrans))
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.AttendancePlanTransColumn, row.AttendancePlanTrans);

                        if (!row.PlanOutTrans.IsNull())
                        {
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.PlanInTransColumn, row.PlanInTrans.SBODisplayFormat);
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.PlanOutTransColumn, row.PlanOutTrans.SBODisplayFormat);
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.PlanBreakTransColumn, row.PlanBreakTrans.SBODisplayFormat);
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.PlanDurationTransColumn, row.PlanDurationTrans.SBODisplayFormat);
                        }

                        if (!row.ActualOutTrans.IsNull())
                        {
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.ActualInTransColumn, row.ActualInTrans.SBODisplayFormat);
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.ActualOutTransColumn, row.ActualOutTrans.SBODisplayFormat);
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.ActualBreakTransColumn, row.ActualBreakTrans.SBODisplayFormat);
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.ActualDurationTransColumn, row.ActualDurationTrans.SBODisplayFormat);
                        }

                        if (!row.CalculatedOutTrans.IsNull())
                        {
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.CalculatedInTransColumn, row.CalculatedInTrans.SBODisplayFormat);
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.CalculatedOutTransColumn, row.CalculatedOutTrans.SBODisplayFormat);
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.CalculatedBreakTransColumn, row.CalculatedBreakTrans.SBODisplayFormat);
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.CalculatedDurationTransColumn, row.CalculatedDurationTrans.SBODisplayFormat);
                        }

                        if (!BxCoreUtility.IsEmpty(row.DifferenceTrans))
                            SetValueString(i, BxPPSDataSet.Me.AttendanceRpt.DifferenceTransColumn, row.DifferenceTrans);

                        i++;
                    }
                }
                finally
                {
                    AutoResizeColumnsAndSetRowHeadersWidth();
                    ContainerForm.UnFreeze();
                }

                // Runs after unfreezing, so an empty month leaves a cleared grid and shows the
                // no-data message.
                if (table.Rows.Count == 0)
                    App.ShowBlueText(BxPPSLocalization.L.NoDataFound);
            }
        }
	}
}
