/*
 * Edits the shifts of one shift day type in a grid bound to the Shift table, with user-defined
 * fields keyed on its Code column. LoadDataForShiftDayType fills the rows and their user-defined
 * fields. Edit, press and row-delete events then recompute the day's time totals on the parent
 * Frm_ShiftDayType and keep one empty row at the bottom for new entries. Before saving, Validate
 * trims those trailing empty rows and checks names and time ranges. CreateTableForAddOrUpdate then
 * builds the rows to store, ordered by start time. A shared flag stops a total recalculation from
 * starting while another one is running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxLib;
using SAPbouiCOM;
using BxLibCore;
using BxLibCore.WindowsForms;
using BxPPSLocalization;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;

namespace ValmeTor.BxPPSForms
{
	public class Grd_Shifts : BxPPSGridDA
	{
		/// <summary>
		/// Set only while CalculateTimeIfPossible runs, so a nested call during that run returns
		/// without recalculating.
		/// </summary>
		protected bool myIsUpdatingTimes;
		public const string UID_GrdWorkCenterFeatures = "9MBShft";

		protected override bool UseUDF
		{
			get { return true; }
		}

		protected override DataTable UDFDataTable
		{
			get { return BxPPSDataSet.Me.Shift; }
		}

		protected override DataColumn UDFPrimaryKeyDataColumn
		{
			get { return BxPPSDataSet.Me.Shift.CodeColumn; }
		}

		public Grd_Shifts(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
			: base(app, parent, layoutConditions, UID_GrdWorkCenterFeatures, rows, false)
		{
		}

		/// <summary>
		/// Columns must be registered before base.InitializeComponent. Code and Name are kept in
		/// the grid but hidden, since CreateTableForAddOrUpdate generates them.
		/// </summary>
		public override void InitializeComponent()
		{
			BxPPSDataSet.ShiftDataTable table = BxPPSDataSet.Me.Shift;

			Editable = true;

			this.AddColumnForDataColumn(table.CodeColumn, BoLinkedObject.lf_None).Visible = false;
			this.AddColumnForDataColumn(table.NameColumn, BoLinkedObject.lf_None).Visible = false;
			this.AddColumnForDataColumn(table.ShiftColumn, BoLinkedObject.lf_None);
			this.AddColumnForDataColumn(table.DescriptionColumn, BoLinkedObject.lf_None);
			this.AddColumnForDataColumn(table.FromTimeColumn, BoLinkedObject.lf_None);
			this.AddColumnForDataColumn(table.ToTimeColumn, BoLinkedObject.lf_None);
			this.AddColumnForDataColumn(table.IsProductiveColumn, BoLinkedObject.lf_None);
			this.AddColumnForDataColumn(table.IsOvertimeColumn, BoLinkedObject.lf_None);
			this.AddColumnForDataColumn(table.ProductiveRatioColumn, BoLinkedObject.lf_None);
			
			base.InitializeComponent();
		}

		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// After a press that is not on a data row (Row is -1), make sure an empty row exists
			// for input.
			if (!eventData.BeforeAction && eventData.Row == -1)
				AppendRowIfNeeded();

			// A check box has its new value once pressed (its click comes before the change).
			if (!eventData.BeforeAction && (eventData.ColUID == BxPPSDataSet.Me.Shift.IsProductiveColumn.ColumnName ||
			    eventData.ColUID == BxPPSDataSet.Me.Shift.IsOvertimeColumn.ColumnName))
				CalculateTimeIfPossible(eventData.Row);

			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		/// <summary>
		/// Replaces the grid contents with the stored shifts of the day type code, then loads each
		/// row's user-defined fields, which needs the rows to exist first.
		/// </summary>
		public void LoadDataForShiftDayType(string code)
		{
			BxPPSDataSet.ShiftDataTable table = App.BLLModulesManager.GetBLLModule().ShiftQueryByShiftDayType(App.DBConnectionParams, code);

			LoadFromDataTable(table, true);

			for (int row = 0; row < RowCount; row++)
			{
				LoadUDFDataFromDatabase(row);
			}

			AutoResizeColumnsAndSetRowHeadersWidth();
		}

		public void ClearAll()
		{
			InitRows(0);
		}

		/// <summary>
		/// Keeps exactly one trailing empty row. A new row defaults to productive with a ratio of
		/// 100. Unfreezing sits in finally so the form is not left frozen if appending fails.
		/// </summary>
		public void AppendRowIfNeeded()
		{
			if (!LastRowIsEmpty())
			{
				try
				{
					ContainerForm.Freeze();

					AppendRows(1);
					SetValueBool(BxPPSDataSet.Me.Shift.IsProductiveColumn, RowCount - 1, true);
					SetValueDecimal(BxPPSDataSet.Me.Shift.ProductiveRatioColumn, RowCount - 1, (decimal)100.0);
				}
				finally
				{
					ContainerForm.UnFreeze();
				}
			}
		}

		public bool LastRowIsEmpty()
		{
			// An empty grid counts as "not empty" here. That makes AppendRowIfNeeded add a first
			// row and ends the DeleteNotNeededRows loop.
			if (RowCount == 0)
				return false;

			SBODataTableDA dataTableData = GetDataTableData();

			// Only the Shift column decides emptiness; times or flags in that row are ignored.
			if(!BxCoreUtility.IsEmpty(dataTableData.GetValueString(RowCount - 1, BxPPSDataSet.Me.Shift.ShiftColumn)))
				return false;

			return true;
		}

		public void DeleteNotNeededRows()
		{
			while (LastRowIsEmpty())
				DeleteRow(RowCount - 1);
		}

		/// <summary>
		/// Builds a new table from the grid. Rows with a blank Shift are skipped, and each
		/// remaining row gets a fresh sequence number as Code and Name. forceAdd marks every row
		/// Added rather than Modified.
		/// </summary>
		public BxPPSDataSet.ShiftDataTable CreateTableForAddOrUpdate(string code, bool forceAdd)
		{
			BxPPSDataSet.ShiftDataTable dtNew = BxPPSDataSet.Me.NewShiftDataTable();
			BxSortedDictionary<BxTime, BxPPSDataSet.ShiftRow> rowsByFromTime = new BxSortedDictionary<BxTime, BxPPSDataSet.ShiftRow>();
			BxDictionary<BxPPSDataSet.ShiftRow, bool> rowsNewState = new BxDictionary<BxPPSDataSet.ShiftRow, bool>();

			for (int row = 0; row < RowCount; row++)
			{
				BxPPSDataSet.ShiftRow rowNew = dtNew.NewShiftRow();
				bool isAdd = forceAdd;

				rowNew.Code = App.ServiceManager.GetNextSequence().ToString();
				rowNew.Name = rowNew.Code;
				rowNew.Shift = GetValueString(dtNew.ShiftColumn, row);

        if (BxCoreUtility.IsEmpty(rowNew.Shift))
          continue;

				rowNew.Description = GetValueString(dtNew.DescriptionColumn, row);
				rowNew.FromTime = GetValueTime(dtNew.FromTimeColumn, row);
				rowNew.ToTime = GetValueTime(dtNew.ToTimeColumn, row);
				rowNew.IsProductive = GetValueBool(dtNew.IsProductiveColumn, row);
				rowNew.IsOvertime = GetValueBool(dtNew.IsOvertimeColumn, row);
				rowNew.ProductiveRatio = GetValueDecimal(dtNew.ProductiveRatioColumn, row);
				rowNew.ShiftDayType = code;


				// Keying by FromTime orders the output by start time, e.g. rows starting 14:00 and
				// 06:00 are added as 06:00 then 14:00.
				rowsByFromTime.Add(rowNew.FromTime, rowNew);
				rowsNewState.Add(rowNew, isAdd);
			}

			foreach (BxTime fromTime in rowsByFromTime.Keys)
			{
				BxPPSDataSet.ShiftRow rowNew = rowsByFromTime[fromTime];
				dtNew.Rows.Add(rowNew);
				BxCoreUtility.SetRowStateAddedOrModified(rowNew, rowsNewState[rowNew]);
			}

			return dtNew;
		}

		/// <summary>
		/// Re-queries the stored shifts of the day type instead of reading the grid, so rows
		/// removed in the grid are still included.
		/// </summary>
		public BxPPSDataSet.ShiftDataTable CreateTableForDelete(string code)
		{
			BxPPSDataSet.ShiftDataTable dtFound = App.BLLModulesManager.GetBLLModule().ShiftQueryByShiftDayType(App.DBConnectionParams, code);

			return dtFound;
		}

		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// After a time change, totals are recalculated, but only once both times of that row
			// are filled.
			if (!eventData.BeforeAction && 
          (eventData.ColUID == BxPPSDataSet.Me.Shift.ToTimeColumn.ColumnName || 
           eventData.ColUID == BxPPSDataSet.Me.Shift.FromTimeColumn.ColumnName))
				CalculateTimeIfPossible(eventData.Row);

      // Before a ratio edit is committed, zero or negative values are rejected by cancelling the
      // event with bubbleEvent.
      if (eventData.BeforeAction && 
          eventData.ColUID == BxPPSDataSet.Me.Shift.ProductiveRatioColumn.ColumnName)
      {
        if (GetValueDecimal(eventData.ColUID, eventData.Row) <= (decimal)0.0)
        {
          App.ShowErrorText(BxPPSLocalization.L.ValueMustBePositive);
          bubbleEvent.Value = false;
        }
      }

      if (!eventData.BeforeAction)
				AppendRowIfNeeded();

			base.ItemEvent_Validate(eventData, bubbleEvent);
		}

		public override void GridEvent_DeleteRow(int row, bool beforeAction, ref bool bubbleEvent)
		{
			// After a deletion the totals are rebuilt over all remaining rows, since the deleted
			// row no longer exists to check.
			base.GridEvent_DeleteRow(row, beforeAction, ref bubbleEvent);

			if (!beforeAction)
				CalculateTime();
		}

		/// <summary>
		/// Negative rows come from events outside the data rows and are ignored.
		/// </summary>
		public void CalculateTimeIfPossible(int row)
		{
			if (row < 0)
				return;

			if (!myIsUpdatingTimes)
			{
				try
				{
					ParentForm.Freeze();

					myIsUpdatingTimes = true;
					string toTime = GetValueString(BxPPSDataSet.Me.Shift.ToTimeColumn, row);
					string fromTime = GetValueString(BxPPSDataSet.Me.Shift.FromTimeColumn, row);

					if (!IsEmpty(fromTime) && !IsEmpty(toTime))
					{
						CalculateTime();
					}
				}
				finally
				{
					myIsUpdatingTimes = false;
					ParentForm.UnFreeze();
				}
			}
		}

		/// <summary>
		/// Rows are visited in order of their start-time text, so each row's gap is measured from
		/// the end of the row visited just before it.
		/// </summary>
		private void CalculateTime()
		{
			string fromTimeString;
			string toTimeString;
			int diffSeconds = 0;
			int totalSeconds = 0;
			int totalProductiveSeconds = 0;
			int totalUnproductiveSeconds = 0;
			int totalOvertimeSeconds = 0;
			int totalCapacityOvertimeSeconds = 0;
			int totalGapSeconds = 0;
			BxTime prevToTime = null;

			BxSortedDictionary<string, int> fromTimesSorted = new BxSortedDictionary<string, int>();

			for (int row = 0; row < RowCount; row++)
			{
				fromTimeString = GetValueString(BxPPSDataSet.Me.Shift.FromTimeColumn, row);

				if (!BxCoreUtility.IsEmpty(fromTimeString))
				{
					fromTimesSorted.Add(fromTimeString, row);
				}
			}

			foreach (int row in fromTimesSorted.Values)
			{
				toTimeString = GetValueString(BxPPSDataSet.Me.Shift.ToTimeColumn, row);
				fromTimeString = GetValueString(BxPPSDataSet.Me.Shift.FromTimeColumn, row);
				diffSeconds = 0;

				int gapSeconds = 0;

				if (!IsEmpty(toTimeString) && !IsEmpty(fromTimeString))
				{
					BxTime fromTime = BxCoreUtility.TimeParse(fromTimeString);
					BxTime toTime = BxCoreUtility.TimeParse(toTimeString);
					
					// Duration of one row, e.g. 06:00 to 14:00 gives 28800 seconds.
					diffSeconds = BxTime.GetDifferenceInSeconds(fromTime, toTime);

					// Equal start and end texts count as a full day, adding 86400 seconds.
					if(fromTimeString.Equals(toTimeString))
						diffSeconds += 24 * 3600;

					if (prevToTime != null)
					{
						// A gap is counted only when the next start is strictly later than the
						// previous end, e.g. 06:00–14:00 then 15:00–22:00 adds 3600. Overlaps add
						// nothing.
						if( prevToTime.CompareTo(fromTime) < 0 )
							gapSeconds = BxTime.GetDifferenceInSeconds(prevToTime, fromTime);
					}

					// Rows missing a time do not move prevToTime, so the next gap is measured from
					// the last complete row.
					prevToTime = toTime;
				}

				// Each duration goes to exactly one of productive/unproductive and to exactly one
				// of overtime/regular.
				if (GetValueBool(BxPPSDataSet.Me.Shift.IsProductiveColumn, row))
				{
					totalProductiveSeconds += diffSeconds;
				}
				else
				{
					totalUnproductiveSeconds += diffSeconds;
				}

				if (GetValueBool(BxPPSDataSet.Me.Shift.IsOvertimeColumn, row))
				{
					totalCapacityOvertimeSeconds += diffSeconds;
				}
				else
				{
					totalSeconds += diffSeconds;
				}

				if (gapSeconds > 0)
				{
					totalGapSeconds += gapSeconds;
				}
			}

			// totalOvertimeSeconds ends up as regular plus overtime time and is shown as the total
			// with overtime.
			totalOvertimeSeconds = totalSeconds + totalCapacityOvertimeSeconds;

			// The totals are written to the parent form, which must be a Frm_ShiftDayType for
			// these assignments.
			Frm_ShiftDayType frm = ParentForm as Frm_ShiftDayType;

			frm.TotalTimeSeconds = frm.SetTime(frm.TotalTimeItem, totalSeconds);
			frm.TotalProductiveTimeSeconds = frm.SetTime(frm.TotalProductiveTimeItem, totalProductiveSeconds);
			frm.TotalUnproductiveTimeSeconds = frm.SetTime(frm.TotalUnProductiveTimeItem, totalUnproductiveSeconds);
			frm.TotalOvertimeSeconds = frm.SetTime(frm.TotalOvertimeItem, totalCapacityOvertimeSeconds);
			frm.TotalWithOvertimeSeconds = frm.SetTime(frm.TotalWithOvertimeItem, totalOvertimeSeconds);
			frm.TotalGapSeconds = frm.SetTime(frm.TotalGapItem, totalGapSeconds);

		}

    public bool Validate()
    {
      // Trailing empty rows are removed first so they are not checked as duplicates or zero-length
      // shifts.
      DeleteNotNeededRows();
      
      List<string> names = new List<string>();
			List<int> fromTimeInts = new List<int>();
			List<int> toTimeInts = new List<int>();

			for (int i = 0; i < RowCount; i++)
      {
        string name = GetValueString(BxPPSDataSet.Me.Shift.ShiftColumn, i);

        if (names.Contains(name))
        {
          App.ShowErrorText(BxPPSLocalization.L.RowShiftMustBeUniqueInShiftDayTypeFormat((i+1).ToString()));
          return false;
        }

        names.Add(name);

        BxTime fromTime = GetValueTime(BxPPSDataSet.Me.Shift.FromTimeColumn, i);
        BxTime toTime = GetValueTime(BxPPSDataSet.Me.Shift.ToTimeColumn, i);

        // Times are compared as HHMM integers, e.g. 14:30 becomes 1430. Seconds are ignored.
        int fromTimeInt = (fromTime.Hour * 100 + fromTime.Minute);
        int toTimeInt = (toTime.Hour * 100 + toTime.Minute);

				// An end of 00:00 means midnight at the end of the day, so 22:00–00:00 becomes
				// 2200–2400.
				if(toTimeInt == 0)
					toTimeInt = 2400;

				// Each earlier row has been appended to these lists, so j matches its grid row.
				// Ranges are half-open: 06:00–14:00 and 14:00–22:00 do not conflict because 1400 <
				// 1400 is false.
				for (int j = 0; j < fromTimeInts.Count; j++)
				{
					if (fromTimeInt < toTimeInts[j] && toTimeInt > fromTimeInts[j])
					{
						App.ShowErrorText(BxPPSLocalization.L.TimeConflictBetweenLineLineFormat((i + 1).ToString(), (j + 1).ToString()));
						return false;
					}
				}
				
				// Shifts may not cross midnight except by ending exactly at 00:00.
				if (fromTimeInt > toTimeInt)
        {
          App.ShowErrorText(BxPPSLocalization.L.ShiftToTimeMustBeHigherThanFromTimeFormat(name));
          return false;
        }

        if (fromTimeInt == toTimeInt)
        {
          App.ShowErrorText(BxPPSLocalization.L.ShiftToTimeMustBeDifferentThanFromTimeFormat(name));
          return false;
        }

        // Only negative ratios fail here. Zero is blocked earlier by the cell validate event.
        if (GetValueDecimal(BxPPSDataSet.Me.Shift.ProductiveRatioColumn, i) < (decimal)0.0)
        {
          App.ShowErrorText(BxPPSLocalization.L.ProductiveRatioCouldNotBeNegativeFormat(name));
          return false;
        }

				fromTimeInts.Add(fromTimeInt);
				toTimeInts.Add(toTimeInt);
			}

      return true;
    }

		/// <summary>
		/// Saves the user-defined fields of every grid row, one row at a time.
		/// </summary>
		public virtual void SaveUDFData()
		{
			for (int row = 0; row < RowCount; row++)
			{
				SaveUDFDataToDatabase(row);
			}
		}

		public override void OnLoadCompleted(BxFormUI form)
		{
			base.OnLoadCompleted(form);

			// The mappings to the Shift table are computed once the form has finished loading.
			CalculateDataColumnMappings(BxPPSDataSet.Me.Shift);
		}
	}
}
