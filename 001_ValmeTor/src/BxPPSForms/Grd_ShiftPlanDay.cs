/*
 * Shows one grid row per day of a shift plan: the date, a computed month, week and day name, an
 * editable shift day type and comment, and a hidden Code. LoadShiftPlanDaysForYear reads stored
 * days into myShiftPlanDayTable; edits are later copied back onto those rows by Code and updated.
 * InitiateShiftPlanDatabaseForYear instead generates a day range with one default type, and
 * SaveShiftPlanDatabaseForYearToDB turns those grid rows into new records. ApplyParameters
 * rewrites the type column by weekday and week parity, using the week column that
 * AppendExtraCalendarInfo fills.
 */
using System;
using System.Diagnostics;
using System.Linq;
using SAPbouiCOM;
using BxLib;
using BxPPSLocalization;
using BxLibCore;
using BxPPSDataSets;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework;

namespace ValmeTor.BxPPSForms
{
  public class Grd_ShiftPlanDay: BxPPSGridDA
  {
    public const string UID = "9SPDGrd";

    public const string COL_Month = "Month";
    public const string COL_Week = "Week";
    public const string COL_DayOfWeek = "DoW";

    /// <summary>
    /// Filled by LoadShiftPlanDaysForYear or rebuilt by SaveShiftPlanDatabaseForYearToDB.
    /// SaveShiftPlanDayDataFromGrid matches grid rows to its rows by Code.
    /// </summary>
    protected BxPPSDataSet.ShiftPlanDayDataTable myShiftPlanDayTable;

    public Grd_ShiftPlanDay(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows)
        : base(app, parent, layoutConditions, uid, rows, false, null) 
    { 
    }
    /// <summary>
    /// The day type combo lists every type from ShiftDayTypeQuery with a null filter, plus an empty
    /// entry so a day can have no type. The hidden Code column is what ties a grid row to its data
    /// row on save.
    /// </summary>
    public override void InitializeComponent()
    {
      BxGridColumn aCol = base.AddColumnForDataColumn(BxPPSDataSet.Me.ShiftPlanDay.DateColumn);
      aCol.Editable = false;

      aCol = base.AddColumn(L.Month, COL_Month, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 50);
      aCol.Editable = false;
      aCol = base.AddColumn(L.Week, COL_Week, BoGridColumnType.gct_EditText, BoFieldsType.ft_Integer,2);
      aCol.Editable = false;
      aCol = base.AddColumn(L.Day, COL_DayOfWeek, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 50);
      aCol.Editable = false;

      aCol = base.AddColumnForDataColumn(BxPPSDataSet.Me.ShiftPlanDay.ShiftDayTypeColumn);
      BxValidValues aVV = new BxValidValues();
      BxPPSDataSet.ShiftDayTypeDataTable sdt = App.BLLModulesManager.GetMasterDataBLLModule().ShiftDayTypeQuery(App.DBConnectionParams, null);
      foreach (BxPPSDataSet.ShiftDayTypeRow sdtRow in sdt)
      {
        aVV.Add(sdtRow.Code, sdtRow.Name);
      }
      aVV.Add("", "");//insert empty string
      aCol.ComboNoTranslation = true;
      aCol.ValidValues = aVV;
      aCol.ComboDisplayDescription = true;

      aCol = base.AddColumnForDataColumn(BxPPSDataSet.Me.ShiftPlanDay.CommentColumn);

      aCol = base.AddColumnForDataColumn(BxPPSDataSet.Me.ShiftPlanDay.CodeColumn);
      aCol.Editable = false;
      aCol.Visible = false;

      AutoResizeColumnsAndSetRowHeadersWidth();
      this.AsGrid.SelectionMode = BoMatrixSelect.ms_Single;
      base.InitializeComponent();
    }
    public override void OnLoadCompleted(BxFormUI form)
    {
      base.OnLoadCompleted(form);
      _RestoreColumnUIProperties();
      AutoResizeColumnsAndSetRowHeadersWidth();
    }
    public BxPPSServiceManager ServiceManager
    {
      get { return this.App.ServiceManager; }
    }
    /// <summary>
    /// A double-click on a row header is cancelled by setting the bubble value to false.
    /// </summary>
    public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (BxGrid.IsRowHeaderEvent(eventData))
          bubbleEvent.Value = false;

      base.ItemEvent_DoubleClick(eventData, bubbleEvent);
    }
    /// <summary>
    /// The progress bar is started with 5 steps and stopped in the finally block, even on failure.
    /// The method returns the number of grid rows filled.
    /// </summary>
    public int LoadShiftPlanDaysForYear(string shiftPlan, int year, DateTime? dateFrom=null, DateTime? dateTo=null)
    {
      try
      {
        App.StartProgressBar(L.LoadingShiftPlanDays, 5);
        this.myShiftPlanDayTable = App.BLLModulesManager.GetMasterDataBLLModule()
          .ShiftPlanDayQueryForYear(App.DBConnectionParams, shiftPlan, year, dateFrom, dateTo);
        App.IncrementProgressBar();
        base.InitRows(myShiftPlanDayTable.Count);
        SBODataTableDA dt = base.GetDataTableData();
        for (int row = 0; row < myShiftPlanDayTable.Count; row++)
        {
          BxPPSDataSet.ShiftPlanDayRow aRow = myShiftPlanDayTable[row];
          dt.SetValueString(row, BxPPSDataSet.Me.ShiftPlanDay.CodeColumn, aRow.Code);
          dt.SetValueDate(row, BxPPSDataSet.Me.ShiftPlanDay.DateColumn, aRow.Date);
          dt.SetValueString(row, BxPPSDataSet.Me.ShiftPlanDay.ShiftDayTypeColumn, aRow.ShiftDayType);
          dt.SetValueString(row, BxPPSDataSet.Me.ShiftPlanDay.CommentColumn, aRow.Comment);
          //Only in Grd_ShiftPlanDay
          AppendExtraCalendarInfo(dt, row, aRow.Date);
        }
        App.IncrementProgressBar();

        base.SetDataTableData(dt);
        App.IncrementProgressBar();
        AutoResizeColumnsAndSetRowHeadersWidth();
        return dt.Rows.Length;
      }
      finally
      {
        App.StopProgressBar();
      }

    }
    /// <summary>
    /// Only for Grd_ShiftPlanDay
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="aDay"></param>
    /// <param name="row"></param>
    protected void AppendExtraCalendarInfo(SBODataTable dt, int row, DateTime aDay)
    {
      // Fills the three computed columns, which are never stored; the week number comes from
      // App.GetWeekOfYear.
      dt.SetValueString(row, COL_DayOfWeek, BxCoreUtility.DayNameLocalized(aDay.DayOfWeek, false));
      dt.SetValueString(row, COL_Month, BxCoreUtility.MonthNameLocalized(aDay.Month));
      dt.SetValueInt(row, COL_Week, App.GetWeekOfYear(aDay));
    }
    /// <summary>
    /// The range is counted first, inclusive of both ends, to size the rows: 1 to 3 January gives 3
    /// rows, and an end before the start gives 0. The Code column is not filled here.
    /// </summary>
    public void InitiateShiftPlanDatabaseForYear(string shiftPlan, string shiftDayType, DateTime dtStart, DateTime dtEnd)
    {
      System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
      int days = 0;
      for (DateTime aDay = dtStart; aDay <= dtEnd; aDay += new TimeSpan(1, 0, 0, 0))
        days++;

      base.InitRows(days);
      SBODataTableDA dt = base.GetDataTableData();

      days = 0;
      for (DateTime aDay = dtStart; aDay <= dtEnd; aDay += new TimeSpan(1, 0, 0, 0))
      {
        dt.SetValueDate(days, BxPPSDataSet.Me.ShiftPlanDay.DateColumn, aDay);
        dt.SetValueString(days, BxPPSDataSet.Me.ShiftPlanDay.ShiftDayTypeColumn, shiftDayType);
        AppendExtraCalendarInfo(dt, days, aDay);//Only in Grd_ShiftPlanDay
        days++;
      }

      base.SetDataTableData(dt);

      stopWatch.Stop();
      App.DebugWriteLine(days.ToString() + " days inserted into " + base.UniqueID + " in " + stopWatch.Elapsed);

      AutoResizeColumnsAndSetRowHeadersWidth();
    }
    /// <summary>
    /// Only the shift day type and comment are copied back; dates in the table keep their loaded
    /// values. A null match for a grid code throws. updateCount ends equal to the grid row count.
    /// </summary>
    protected void SaveShiftPlanDayDataFromGrid(out int updateCount)
    {
      SBODataTableDA dt = base.GetDataTableData();

      updateCount = 0;

      BxDictionary<string, BxPPSDataSet.ShiftPlanDayRow> dictCode= BxCoreUtility.CreateCodeIndexForUserTable<BxPPSDataSet.ShiftPlanDayRow>(myShiftPlanDayTable);
      for (int row = 0; row < dt.Rows.Length; row++)
      {
        //Get Code
        string code = dt.GetValueString(row, BxPPSDataSet.Me.ShiftPlanDay.CodeColumn);

        //Find row by code
        BxPPSDataSet.ShiftPlanDayRow aRow = dictCode[code];
        if (aRow == null)
          throw new Exception(L.NoUOFoudForCodeFormat(code));
        //Update DataRow
        aRow.ShiftDayType = dt.GetValueString(row, BxPPSDataSet.Me.ShiftPlanDay.ShiftDayTypeColumn);
        aRow.Comment = dt.GetValueString(row, BxPPSDataSet.Me.ShiftPlanDay.CommentColumn);
        updateCount++;
      }
    }
    /// <summary>
    /// Returns the loaded table with the grid edits applied, without writing to the database.
    /// </summary>
    public BxPPSDataSet.ShiftPlanDayDataTable GetShiftPlanDayCurrentDataFromGrid()
    {
      int cnt;
      SaveShiftPlanDayDataFromGrid(out cnt);

      return myShiftPlanDayTable;
    }
    public void UpdateShiftPlanDaysForYear(string shiftPlan, int year)
    {
      Stopwatch stopWatch = Stopwatch.StartNew();

      int updateCount;
      SaveShiftPlanDayDataFromGrid(out updateCount);
      App.BLLModulesManager.GetMasterDataBLLModule().ShiftPlanDayUpdate(myShiftPlanDayTable, App.DBConnectionParams);

      stopWatch.Stop();
      App.DebugWriteLine(updateCount.ToString() + " days updated in " + stopWatch.Elapsed);

    }
    /// <summary>
    /// All grid rows become new records with codes numbered from 1, and are added in one call.
    /// myShiftPlanDayTable is replaced by this new table.
    /// </summary>
    public void SaveShiftPlanDatabaseForYearToDB(string shiftPlan)
    {
      System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();

      SBODataTableDA dt = base.GetDataTableData();
      int rows = RowCount;

      int row = 0;
      int runNumberList = 1;
      myShiftPlanDayTable = BxPPSDataSet.Me.NewShiftPlanDayDataTable();
      while (row < rows)
      {
        BxPPSDataSet.ShiftPlanDayRow addRow = myShiftPlanDayTable.NewShiftPlanDayRow();
        BxCoreUtility.SetCodeAndName(addRow, runNumberList++, true);
        addRow.ShiftPlan = shiftPlan;
        addRow.Date = dt.GetValueDate(row, BxPPSDataSet.Me.ShiftPlanDay.DateColumn);
        addRow.ShiftDayType = dt.GetValueString(row, BxPPSDataSet.Me.ShiftPlanDay.ShiftDayTypeColumn);
        addRow.Comment = dt.GetValueString(row, BxPPSDataSet.Me.ShiftPlanDay.CommentColumn);
        myShiftPlanDayTable.AddShiftPlanDayRow(addRow);
        row++;
      }
      App.BLLModulesManager.GetMasterDataBLLModule().ShiftPlanDayAdd(myShiftPlanDayTable, App.DBConnectionParams);
      stopWatch.Stop();
      App.DebugWriteLine(row.ToString() + " days inserted in " + stopWatch.Elapsed);
    }
    public void ApplyParameters(Frm_ShiftPlanDaysParameters.ParamValues pv)
    {
      System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();

      SBODataTableDA dt = base.GetDataTableData();

      //For all rows
      int row = 0;
      while (row < dt.Rows.Length)
      {
        //Read the DateValue from the date column

        DateTime day = dt.GetValueDate(row, BxPPSDataSet.Me.ShiftPlanDay.DateColumn);
        // When Period is false every row is changed; otherwise only dates from FromDay to ToDay
        // inclusive are changed.
        if (pv.Period == false || (pv.FromDay <= day && day <= pv.ToDay) || pv.Period == false)
        {
          int week = dt.GetValueInt(row, COL_Week);
          bool evenWeek = true;
          // Week 14 is even and week 15 is odd. With the option off, every week uses the Even
          // values.
          if (pv.DifferentForEvenOddWeeks)
            evenWeek = (week % 2 == 0);
          string newType= null;
          switch (day.DayOfWeek)
          {
            case DayOfWeek.Monday: newType = evenWeek ? pv.MondayEven : pv.MondayOdd; break;
            case DayOfWeek.Tuesday: newType = evenWeek ? pv.TuesdayEven : pv.TuesdayOdd; break;
            case DayOfWeek.Wednesday: newType = evenWeek ? pv.WednesdayEven : pv.WednesdayOdd; break;
            case DayOfWeek.Thursday: newType = evenWeek ? pv.ThursdayEven : pv.ThursdayOdd; break;
            case DayOfWeek.Friday: newType = evenWeek ? pv.FridayEven : pv.FridayOdd; break;
            case DayOfWeek.Saturday: newType = evenWeek ? pv.SaturdayEven : pv.SaturdayOdd; break;
            case DayOfWeek.Sunday: newType = evenWeek ? pv.SundayEven : pv.SundayOdd; break;
          }

          // A value of "*" leaves that day's type unchanged.
          if (newType != "*")
          {
            //Set the value for the vv="" as value=""
            dt.SetValueString(row, BxPPSDataSet.Me.ShiftPlanDay.ShiftDayTypeColumn, newType == null ? "" : newType);
          }
        }
        row++;
      }
      this.SetDataTableData(dt);
      stopWatch.Stop();

      AutoResizeColumnsAndSetRowHeadersWidth();
      App.DebugWriteLine(row.ToString() + " days inserted into in " + stopWatch.Elapsed);
    }
  }
}
