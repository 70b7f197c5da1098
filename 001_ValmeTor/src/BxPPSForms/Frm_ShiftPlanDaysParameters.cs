/*
 * Dialog that collects bulk shift-day settings for one year of a shift plan and hands them back to
 * the Frm_ShiftPlanYear that opened it. InitializeComponent builds a read-only year field, an
 * optional date period, seven day-type combos for even weeks and seven for odd weeks, all starting
 * at the keep-current code. The period dates and the odd-week column stay hidden until their
 * checkboxes are ticked. OnLoadCompleted fills in the year and sets the period to the whole year
 * by default. On Apply the period is checked against the year, every combo value is copied into a
 * ParamValues and passed to myClient.ApplyParameters, and the dialog closes through its cancel
 * button.
 */
using System;

using BxLib;

using BxLibCore;

using BxPPSDataSets;

using BxPPSLocalization;

using ValmeTor.UISupport;


namespace ValmeTor.BxPPSForms
{
  public class Frm_ShiftPlanDaysParameters : BxPPSFormUI
  {

    /// <summary>
    /// Plain carrier of the dialog's choices. Each day field holds a shift day type code, an empty
    /// string or KEEP_CURRENT_SETTING_CODE. The odd-week fields are filled even when
    /// DifferentForEvenOddWeeks is false, and then hold whatever the hidden combos contain, by
    /// default the keep-current code.
    /// </summary>
    public class ParamValues
    {

      public bool    Period;
      public DateTime FromDay;
      public DateTime ToDay;
      public bool    DifferentForEvenOddWeeks;
      public string  MondayEven;
      public string  TuesdayEven;
      public string  WednesdayEven;
      public string  ThursdayEven;
      public string  FridayEven;
      public string  SaturdayEven;
      public string  SundayEven;
      public string  MondayOdd;
      public string  TuesdayOdd;
      public string  WednesdayOdd;
      public string  ThursdayOdd;
      public string  FridayOdd;
      public string  SaturdayOdd;
      public string  SundayOdd;

    }//end of class ParamValues

    
    public const string FORM_TYPE_CODE = "BXPPSSPDBM";

    private const string BUTTON_Ok = "ok";

    /// <summary>
    /// Combo value that means the existing day type is left unchanged. It is added as the last
    /// entry after the real day types, and all fourteen day combos start with it selected.
    /// </summary>
    public const string KEEP_CURRENT_SETTING_CODE = "*";

    private const string UID_Period               = "Period";
    private const string UID_FromDay              = "FromDay";
    private const string UID_ToDay                = "ToDay";
    private const string UID_DifferentForEvenOddWeeks = "DiffEOW";
    private const string UID_EvenWeeks            = "EvWeeks";
    private const string UID_MondayEven           = "EvMon";
    private const string UID_TuesdayEven          = "EvTue";
    private const string UID_WednesdayEven        = "EvWed";
    private const string UID_ThursdayEven         = "EvThu";
    private const string UID_FridayEven           = "EvFri";
    private const string UID_SaturdayEven         = "EvSat";
    private const string UID_SundayEven           = "EvSun";
    private const string UID_OddWeeks             = "OddWeeks";
    private const string UID_MondayOdd            = "OddMon";
    private const string UID_TuesdayOdd           = "OddTue";
    private const string UID_WednesdayOdd         = "OddWed";
    private const string UID_ThursdayOdd          = "OddThu";
    private const string UID_FridayOdd            = "OddFri";
    private const string UID_SaturdayOdd          = "OddSat";
    private const string UID_SundayOdd            = "OddSun";
    private const string UID_Year                 = "Year";

    
    /// <summary>
    /// Year the dialog works on. Every period date must fall in it, and it seeds the default
    /// period.
    /// </summary>
    private int myYear;

    private BxLabeledItem myPeriod;
    private BxLabeledItem myFromDay;
    private BxLabeledItem myToDay;
    private BxLabeledItem myDifferentForEvenOddWeeks;
    private BxLabeledItem myEvenWeeks;
    private BxLabeledItem myMondayEven;
    private BxLabeledItem myTuesdayEven;
    private BxLabeledItem myWednesdayEven;
    private BxLabeledItem myThursdayEven;
    private BxLabeledItem myFridayEven;
    private BxLabeledItem mySaturdayEven;
    private BxLabeledItem mySundayEven;
    private BxLabeledItem myOddWeeks;
    private BxLabeledItem myMondayOdd;
    private BxLabeledItem myTuesdayOdd;
    private BxLabeledItem myWednesdayOdd;
    private BxLabeledItem myThursdayOdd;
    private BxLabeledItem myFridayOdd;
    private BxLabeledItem mySaturdayOdd;
    private BxLabeledItem mySundayOdd;

    
    /// <summary>
    /// Form that receives the result through ApplyParameters once Apply passes validation.
    /// </summary>
    protected Frm_ShiftPlanYear  myClient;


    public Frm_ShiftPlanDaysParameters(BxApplication app, Frm_ShiftPlanYear parent, int year)
        : base(app, FORM_TYPE_CODE, L.ShiftPlanDaysParameters, 600, 250, 
               2, null, year)
    {
      myClient = parent;
    }//end of Frm_ShiftPlanDaysParameters constructor

    /// <summary>
    /// instanceParam must be a boxed int year, or the cast throws an InvalidCastException.
    /// </summary>
    protected override void PreInitialize(object instanceParam)
    {
      myYear = (int)instanceParam;
      base.PreInitialize(instanceParam);
    }//end of PreInitialize

    
    /// <summary>
    /// Builds three item boxes: one for the read-only year, the period checkbox with From/To dates
    /// and the even/odd split checkbox; one for the even-week combos; one for the odd-week combos.
    /// All fourteen combos share one value list taken from the master-data shift day type query:
    /// every type as code and name, then an empty entry, then the keep-current entry. The dates,
    /// the odd-week combos and both week header checkboxes start hidden, and the headers are also
    /// disabled. SupportedModes is 0 while items are added and 1 afterwards.
    /// </summary>
    public override void InitializeComponent()
    {
      SBOForm.AutoManaged = false;
      SupportedModes = 0;


      BxItemBox ibox1 = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
      ibox1.AddLabeledEditText(L.Year, UID_Year, 0u, BxSBOTools.BxForeignKey_NONE, UID_Year,
                               dataType: BxDataType.AsInteger, itemSize: 10).Enable = false;

      myPeriod = ibox1.AddLabeledCheckbox(L.TimePeriod, UID_Period, UID_Period);
      myFromDay = ibox1.AddLabeledEditText(L.FromDay, UID_FromDay, 64u, 
                                           BxSBOTools.BxForeignKey_NONE, UID_FromDay, 
                                           dataType: BxDataType.AsDate, itemSize: 10);
      myToDay = ibox1.AddLabeledEditText(L.ToDay, UID_ToDay, 64u, 
                                         BxSBOTools.BxForeignKey_NONE, UID_ToDay, 
                                         dataType: BxDataType.AsDate, itemSize: 10);

      myDifferentForEvenOddWeeks = ibox1.AddLabeledCheckbox(L.DifferentOddEvenWeeks, 
                                                            UID_DifferentForEvenOddWeeks, 
                                                            UID_DifferentForEvenOddWeeks);

      
      BxItemBox ibox2 = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

      BxValidValues weekDayValues = new BxValidValues();
      BxPPSDataSet.ShiftDayTypeDataTable shiftDayTypes 
        = App.BLLModulesManager.GetMasterDataBLLModule().ShiftDayTypeQuery(App.DBConnectionParams, null);
      foreach (BxPPSDataSet.ShiftDayTypeRow dayType in shiftDayTypes)
        weekDayValues.Add(dayType.Code, dayType.Name);
      weekDayValues.Add("", "");
      weekDayValues.Add(KEEP_CURRENT_SETTING_CODE, L.KeepCurrent);




      myEvenWeeks = ibox2.AddLabeledCheckbox(L.EvenWeeks, UID_EvenWeeks, UID_EvenWeeks);

      myMondayEven    = ibox2.AddLabeledComboBox(L.Monday, UID_MondayEven, 0u, weekDayValues);
      myTuesdayEven   = ibox2.AddLabeledComboBox(L.Tuesday, UID_TuesdayEven, 0u, weekDayValues);
      myWednesdayEven = ibox2.AddLabeledComboBox(L.Wednesday, UID_WednesdayEven, 0u, weekDayValues);
      myThursdayEven  = ibox2.AddLabeledComboBox(L.Thursday, UID_ThursdayEven, 0u, weekDayValues);
      myFridayEven    = ibox2.AddLabeledComboBox(L.Friday, UID_FridayEven, 0u, weekDayValues);
      mySaturdayEven  = ibox2.AddLabeledComboBox(L.Saturday, UID_SaturdayEven, 0u, weekDayValues);
      mySundayEven    = ibox2.AddLabeledComboBox(L.Sunday, UID_SundayEven, 0u, weekDayValues);

      
      BxItemBox ibox3 = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));

      myOddWeeks    = ibox3.AddLabeledCheckbox(L.OddWeeks, UID_OddWeeks, UID_OddWeeks);

      myMondayOdd    = ibox3.AddLabeledComboBox(L.Monday, UID_MondayOdd, 0u, weekDayValues);
      myMondayOdd.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      myTuesdayOdd   = ibox3.AddLabeledComboBox(L.Tuesday, UID_TuesdayOdd, 0u, weekDayValues);
      myTuesdayOdd.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      myWednesdayOdd = ibox3.AddLabeledComboBox(L.Wednesday, UID_WednesdayOdd, 0u, weekDayValues);
      myWednesdayOdd.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      myThursdayOdd  = ibox3.AddLabeledComboBox(L.Thursday, UID_ThursdayOdd, 0u, weekDayValues);
      myThursdayOdd.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      myFridayOdd    = ibox3.AddLabeledComboBox(L.Friday, UID_FridayOdd, 0u, weekDayValues);
      myFridayOdd.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      mySaturdayOdd  = ibox3.AddLabeledComboBox(L.Saturday, UID_SaturdayOdd, 0u, weekDayValues);
      mySaturdayOdd.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      mySundayOdd    = ibox3.AddLabeledComboBox(L.Sunday, UID_SundayOdd, 0u, weekDayValues);
      mySundayOdd.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);

      AddButton(L.Apply, BUTTON_Ok);
      AddButton(L.Cancel, CancelButtonID);

      myTuesdayEven.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      myWednesdayEven.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      myThursdayEven.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      myFridayEven.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      mySaturdayEven.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      mySundayEven.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);
      myMondayEven.SetSelectedComboBoxValue(KEEP_CURRENT_SETTING_CODE);

      myFromDay.Visible = false;
      myToDay.Visible = false;

      myEvenWeeks.Enable = false;
      myEvenWeeks.Visible = false;
      myOddWeeks.Enable = false;
      myOddWeeks.Visible = false;
      myMondayOdd.Visible = false;
      myTuesdayOdd.Visible = false;
      myWednesdayOdd.Visible = false;
      myThursdayOdd.Visible = false;
      myFridayOdd.Visible = false;
      mySaturdayOdd.Visible = false;
      mySundayOdd.Visible = false;

      base.InitializeComponent();

      
      SupportedModes = 1;

      AutoManaged = false;
    }//end of InitializeComponent


    /// <summary>
    /// Reacts only in the after-action phase and always forwards to the base handler afterwards,
    /// including when validation fails and breaks out of the switch.
    /// </summary>
    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (!eventData.BeforeAction)
      {
        switch (eventData.ItemUID)
        {
          // Ticking or clearing the period shows or hides the From/To dates. Focus moves to the
          // Monday even combo first.
          case UID_Period:
            bool visible = myPeriod.DataEntryAsCheckBox.Checked;
            SBOForm.ActiveItem = UID_MondayEven;
            myFromDay.Visible = visible;
            myToDay.Visible = visible;
            break;
          // Shows or hides the whole odd-week column together with both week header checkboxes.
          case UID_DifferentForEvenOddWeeks:
            bool useSplinting = myDifferentForEvenOddWeeks.DataEntryAsCheckBox.Checked;
            SBOForm.ActiveItem = UID_MondayEven;
            myEvenWeeks.Visible = useSplinting;
            myOddWeeks.Visible = useSplinting;
            myMondayOdd.Visible = useSplinting;
            myTuesdayOdd.Visible = useSplinting;
            myWednesdayOdd.Visible = useSplinting;
            myThursdayOdd.Visible = useSplinting;
            myFridayOdd.Visible = useSplinting;
            mySaturdayOdd.Visible = useSplinting;
            mySundayOdd.Visible = useSplinting;
            break;
          case BUTTON_Ok:
            ParamValues pv = new ParamValues();
            pv.DifferentForEvenOddWeeks = myDifferentForEvenOddWeeks.DataEntryAsCheckBox.Checked;
            pv.Period = myPeriod.DataEntryAsCheckBox.Checked;
            pv.FromDay = GetUDSDateTimeValue(UID_FromDay);
            pv.ToDay = GetUDSDateTimeValue(UID_ToDay);
            // With a period, both dates must be set and must lie in myYear. From is checked first,
            // and its first error shows a message and applies nothing. Example: with myYear Y and
            // From in December of Y-1, FromYearIsDifferent is reported. Without a period the dates
            // are read but not checked.
            if (pv.Period)
            {
              string message = null;
              if (BxCoreUtility.IsNullDate(pv.FromDay))
                message = L.NoFromDateDefined;
              else
                if (pv.FromDay.Year != myYear)
                  message = L.FromYearIsDifferent;
              
              if (message != null)
              {
                App.ShowErrorText(message);
                ClickButton(UID_FromDay);
                break;
              }
              
              // message is still null here, because a From error would already have left the
              // switch, so this check starts fresh.
              if (BxCoreUtility.IsNullDate(pv.ToDay))
                message = L.NoToDateDefined;
              else
                if (pv.ToDay.Year != myYear)
                  message = L.ToYearIsDifferent;

              if (message != null)
              {
                App.ShowErrorText(message);
                ClickButton(UID_ToDay);
                break;
              }
            }
            // All combos are read whether or not they are visible.
            pv.MondayEven    = myMondayEven.GetSelectedComboBoxValue();
            pv.TuesdayEven   = myTuesdayEven.GetSelectedComboBoxValue();
            pv.WednesdayEven = myWednesdayEven.GetSelectedComboBoxValue();
            pv.ThursdayEven  = myThursdayEven.GetSelectedComboBoxValue();
            pv.FridayEven    = myFridayEven.GetSelectedComboBoxValue();
            pv.SaturdayEven  = mySaturdayEven.GetSelectedComboBoxValue();
            pv.SundayEven    = mySundayEven.GetSelectedComboBoxValue();
            pv.MondayOdd     = myMondayOdd.GetSelectedComboBoxValue();
            pv.TuesdayOdd    = myTuesdayOdd.GetSelectedComboBoxValue();
            pv.WednesdayOdd  = myWednesdayOdd.GetSelectedComboBoxValue();
            pv.ThursdayOdd   = myThursdayOdd.GetSelectedComboBoxValue();
            pv.FridayOdd     = myFridayOdd.GetSelectedComboBoxValue();
            pv.SaturdayOdd   = mySaturdayOdd.GetSelectedComboBoxValue();
            pv.SundayOdd     = mySundayOdd.GetSelectedComboBoxValue();

            // The client applies the values, and then the dialog closes itself through the cancel
            // path.
            myClient.ApplyParameters(pv);
            ClickCancelButton();
            break;
        }//end of switch ItemUID...
      }
      base.ItemEvent_ItemPressed(eventData, bubbleEvent);
    }//end of ItemEvent_ItemPressed


    /// <summary>
    /// Runs after the base load. Turns off the add, find and navigation menus. Seeds the year field
    /// and a default period from 1 January to 31 December of myYear, which the date fields hold
    /// even while they are hidden.
    /// </summary>
    protected override void OnLoadCompleted()
    {
      base.OnLoadCompleted();

      EnableAddModeMenu = false;
      EnableFindModeMenu = false;
      EnableNavigationButtons = false;

      SetUDSIntValue(UID_Year, myYear);
      SetUDSDateTimeValue(UID_FromDay, new DateTime(myYear, 1, 1));
      SetUDSDateTimeValue(UID_ToDay, new DateTime(myYear, 12, 31));
    }//end of OnLoadCompleted


    protected override void AfterLoadCompleted()
    {
      base.AfterLoadCompleted();
    }//end of AfterLoadCompleted


  }//end of Frm_ShiftPlanDaysParameters class
}
