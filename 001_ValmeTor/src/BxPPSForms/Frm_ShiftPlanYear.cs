/*
 * Form that shows the shift plan days of one plan for one year in a grid and saves, updates or
 * deletes them. A constructor packs the plan, the year, an optional parent form and a date range
 * into _FormParams, which PreInitialize stores. After loading, a negative year lets the user pick
 * one: an existing year is loaded read-only, and a new year gets a full January-to-December grid
 * set up. The Parameters button opens Frm_ShiftPlanDaysParameters, whose ApplyParameters call
 * edits the grid and switches the form to update mode. Update hands BxPPSShiftReallocator the
 * OnShiftChangeRequestConfirmed callback, which saves on a worker thread. Add saves directly and
 * Remove deletes the year. After a successful Add, Remove or confirmed update, the parent form is
 * notified or reloaded if there is one, and the form closes.
 */
using System;
using System.Threading;

using BxPPSDataSets;
using BxPPSLocalization;

using BxLib;

using BxLibCore;

using ValmeTor.UISupport;
using System.Windows.Forms;
using ValmeTor.BusinessServiceFramework;

using SAPbouiCOM;


namespace ValmeTor.BxPPSForms
{
  public class Frm_ShiftPlanYear : BxPPSFormDA
  {

    /// <summary>
    /// Hides the base class's _FormParams. Year is negative when the user should choose the year,
    /// and it is overwritten when a year is picked in the combo. DateFrom and DateTo may be null.
    /// </summary>
    protected new class _FormParams
    {

      public string   ShiftPlan;
      public int      Year;
      public DateTime? DateFrom, DateTo;
      public Frm_ShiftPlan ParentForm;

      public _FormParams(string shiftPlan, int year, Frm_ShiftPlan parentForm, 
                         DateTime? dateFrom = null, DateTime? dateTo = null)
      {
        ShiftPlan = shiftPlan;
        Year = year;
        ParentForm = parentForm;
        DateFrom = dateFrom;
        DateTo = dateTo;
      }

    }//end of nested class _FormParams


    public const string FORM_TYPE_CODE = "BXPPSSPY";

    private const string BUTTON_SPDParameters = "BtnSPDP";

  	private const string UID_ShiftPlan = "ShftPlan";
    private const string UID_Years     = "Years";


    private Grd_ShiftPlanDay  myShiftPlanDayGrid;

    protected _FormParams myFormParams;

    protected BxLabeledItem myYearsComboBox;
    protected BxLabeledItem myShiftPlan;


    /// <summary>
    /// Opens without a parent form. The year is taken from dateFrom, and both dates are passed on
    /// to the grid load in AfterLoadCompleted.
    /// </summary>
    public Frm_ShiftPlanYear(BxApplication app, string shiftPlan, DateTime dateFrom, DateTime dateTo)
      : base(app, FORM_TYPE_CODE, L.ShiftPlanYear, 600, 250, 2,
             formParams: new _FormParams(shiftPlan, dateFrom.Year, null, dateFrom, dateTo))
    {
    }//end of Frm_ShiftPlanYear constructor

    
    /// <summary>
    /// Opens from a Frm_ShiftPlan, which is told about later saves and removals. No date range is
    /// given, so the grid load receives nulls for it.
    /// </summary>
    public Frm_ShiftPlanYear(BxApplication app, string shiftPlan, int year, Frm_ShiftPlan parentForm)
      : base(app, FORM_TYPE_CODE, L.ShiftPlanYear, 600, 250, 2,
             formParams: new _FormParams(shiftPlan, year, parentForm))
    {
    }//end of Frm_ShiftPlanYear constructor


    protected override void PreInitialize(object instanceParam)
    {
      myFormParams = (_FormParams)instanceParam;
      base.PreInitialize(instanceParam);
    }//end of PreInitialize


    /// <summary>
    /// The plan code field is read-only, and the year combo takes its values from
    /// BxYearsValidValues.Me. The Parameters button is added after OK and Cancel.
    /// </summary>
    public override void InitializeComponent()
    {
      BxItemBox ibox1 = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

      myShiftPlan = ibox1.AddLabeledEditText(L.ShiftPlan, UID_ShiftPlan, 0u, BxSBOTools.BxForeignKey_NONE, UID_ShiftPlan, 
                                     dataType: BxDataType.AsText, itemSize: 100);
      myShiftPlan.Enable = false;
      myYearsComboBox = ibox1.AddLabeledComboBox(L.Years, UID_Years, 0u, BxYearsValidValues.Me);

      myShiftPlanDayGrid = new Grd_ShiftPlanDay(App, this, new BxLayoutConditions(2, true, 5, false), "9SPDGrd", 9);
      
      AddOKButton();
      AddCancelButton();

      AddButton(L.Parameters, BUTTON_SPDParameters);

      base.InitializeComponent();
    }//end of InitializeComponent


    /// <summary>
    /// Of the record menus only Remove stays enabled. Adding and deleting grid rows through menus
    /// is turned off.
    /// </summary>
    protected override void OnLoadCompleted()
    {
      base.OnLoadCompleted();

      EnableNavigationButtons = false;
      EnableFindModeMenu = false;
      EnableAddModeMenu = false;
      EnableMatrixAddRowMenu = false;
      EnableMatrixDeleteRowMenu = false;
      EnableRemoveMenu = true;
    }//end of OnLoadCompleted


    protected override void AfterLoadCompleted()
    {
      base.AfterLoadCompleted();
      
      myShiftPlan.DataEntryAsEditText.Value = myFormParams.ShiftPlan;

      // A negative year means the caller fixed no year: the form stays in OK mode and waits for
      // ItemEvent_ComboSelect. Otherwise the year is preselected, its days are loaded read-only
      // and the combo is locked.
      if (myFormParams.Year < 0)
      {
        FormMode = BxFormMode.BO_MODE_OK;
        myYearsComboBox.Enable = true;
      }
      else
      {
        FormMode = BxFormMode.BO_MODE_VIEW;
        myYearsComboBox.SetSelectedComboBoxValue(BxCoreUtility.IntToString(myFormParams.Year));
        myShiftPlanDayGrid.LoadShiftPlanDaysForYear(myFormParams.ShiftPlan, myFormParams.Year, 
                                                    myFormParams.DateFrom, myFormParams.DateTo);
        myYearsComboBox.Enable = false;
      }
    }//end of AfterLoadCompleted


    /// <summary>
    /// Before the action, removal is refused outside view mode by clearing bubbleEvent. After a
    /// successful base remove, all days for the plan code and the combo's year are deleted, the
    /// parent plan is reloaded if there is one, and the form closes.
    /// </summary>
    public override void MenuEvent_Remove(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (eventData.BeforeAction)
      {
        if (FormMode != BxFormMode.BO_MODE_VIEW)
        {
          App.ShowErrorText(L.RemoveIsOnlyAvailableInOKMode);
          bubbleEvent.Value = false;
        }
      }
      base.MenuEvent_Remove(eventData, bubbleEvent);
      if (!eventData.BeforeAction && bubbleEvent.Value)
      {
        App.BLLModulesManager.GetMasterDataBLLModule().ShiftPlanDayDeleteByShiftPlanCodeAndYear(App.DBConnectionParams,
                                                                   myShiftPlan.ValueAsString, myYearsComboBox.ValueAsInt);
        if (myFormParams.ParentForm != null)
          myFormParams.ParentForm.LoadShiftPlan(myShiftPlan.ValueAsString);
        Close();
      }
    }//end of MenuEvent_Remove


    /// <summary>
    /// After a year is picked, myFormParams.Year is updated. If days exist for that year, they are
    /// loaded in view mode. Otherwise the grid is initialised for the whole year, with an empty
    /// string as the second argument. Either way the combo is then locked, so a year can be chosen
    /// only once per form. Freeze and UnFreeze sit in try/finally so the form is unfrozen even if
    /// loading throws.
    /// </summary>
    public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (!eventData.BeforeAction && (eventData.ItemUID == UID_Years))
      {
        myFormParams.Year = BxCoreUtility.IntParse((myYearsComboBox.DataEntryAsComboBox.Selected as IValidValue).Value);

        if (App.BLLModulesManager.GetMasterDataBLLModule().ShiftPlanDay_IsYearDefined(myFormParams.ShiftPlan, myFormParams.Year,
                                                                                      App.DBConnectionParams))
        {
          try
          {
            Freeze();
            FormMode = BxFormMode.BO_MODE_VIEW;
            myShiftPlanDayGrid.LoadShiftPlanDaysForYear(myFormParams.ShiftPlan, myFormParams.Year);
            myYearsComboBox.Enable = false;
          }
          finally
          {
            UnFreeze();
          }
          PressTab();
        }
        else
        {
          try
          {
            Freeze();
            myShiftPlanDayGrid.InitiateShiftPlanDatabaseForYear(myFormParams.ShiftPlan, "",
                                                                new DateTime(myFormParams.Year, 1, 1),
                                                                new DateTime(myFormParams.Year, 12, 31));
            myYearsComboBox.Enable = false;
          }
          finally
          {
            UnFreeze();
          }
        }
      }
      base.ItemEvent_ComboSelect(eventData, bubbleEvent);
    }//end of ItemEvent_ComboSelect


    /// <summary>
    /// Callback given to the reallocator in OnUpdateButtonPressed. It runs DoShiftChange on a new
    /// thread and returns at once.
    /// </summary>
    protected void OnShiftChangeRequestConfirmed()
    {
      Thread thread1 = new Thread(new ThreadStart(DoShiftChange));
      thread1.Start();
    }//end of OnShiftChangeRequestConfirmed


    /// <summary>
    /// Writes the grid's day changes for the year, then runs the reallocator again with no callback
    /// and false as the last argument. An exception is shown as an error text and ends the method
    /// without notifying the parent or closing. The progress bar is stopped in both cases.
    /// </summary>
    private void DoShiftChange()
    {
      try
      {
        App.StartProgressBar(L.SavingExtendedData, 2, cancellable: true);

        myShiftPlanDayGrid.UpdateShiftPlanDaysForYear(myFormParams.ShiftPlan, myFormParams.Year);
        BxPPSShiftReallocator shiftReallocator = new BxPPSShiftReallocator(App, null);
        shiftReallocator.UpdateShiftPlan(myShiftPlan.DataEntryAsEditText.Value,
                                         myShiftPlanDayGrid.GetShiftPlanDayCurrentDataFromGrid(),
                                         Convert.ToInt32((myYearsComboBox.DataEntryAsComboBox.Selected as IValidValue).Value), this, false);
      }
      catch (Exception ex)
      {
        App.ShowErrorText(ex.Message);
        return;
      }
      finally
      {
        App.StopProgressBar();
      }
      if (myFormParams.ParentForm != null)
        myFormParams.ParentForm.NewYearAddedOrUpdated();
      
      ClickCancelButton();
    }//end of DoShiftChange


    /// <summary>
    /// After the base handler, the form is set to update mode and the selected year is compared
    /// with the current year. An earlier year is rejected with PreviousYearsCantBeChanged.
    /// Otherwise the reallocator gets the grid data, true as the last argument and the confirmation
    /// callback. bubbleEvent is cleared in both cases. Example: with current year Y, Y-1 is
    /// refused, while Y and Y+1 go on.
    /// </summary>
    public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.OnUpdateButtonPressed(eventData, bubbleEvent);
      if (!eventData.BeforeAction)
      {
        BxPPSShiftReallocator shiftReallocator = new BxPPSShiftReallocator(App, OnShiftChangeRequestConfirmed);
        FormMode = BxFormMode.BO_MODE_UPDATE;
        int year = Convert.ToInt32((myYearsComboBox.DataEntryAsComboBox.Selected as IValidValue).Value);
        if (year >= App.GetDateTimeNow().Year)
        {
          shiftReallocator.UpdateShiftPlan(myShiftPlan.DataEntryAsEditText.Value,
                                           myShiftPlanDayGrid.GetShiftPlanDayCurrentDataFromGrid(), year, this, true);
        }
        else
          App.ShowErrorText(L.PreviousYearsCantBeChanged);
        bubbleEvent.Value = false;
      }
    }//end of OnUpdateButtonPressed


    /// <summary>
    /// After the base handler, the grid's data for the new year is written to the database under a
    /// progress bar. The parent, if any, is told a year was added, and the form closes. A failing
    /// save skips the notification and the close, because only stopping the progress bar is in
    /// finally.
    /// </summary>
    public override void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.OnAddButtonPressed(eventData, bubbleEvent);
      if (!eventData. BeforeAction)
      {
        try
        {
          App.StartProgressBar(L.SavingExtendedData, 2);
          myShiftPlanDayGrid.SaveShiftPlanDatabaseForYearToDB(myFormParams.ShiftPlan);
        }
        finally
        {
          App.StopProgressBar();
        }
        if (myFormParams.ParentForm != null)
          myFormParams.ParentForm.NewYearAddedOrUpdated();

        ClickCancelButton();
      }
    }//end of OnAddButtonPressed

    
    /// <summary>
    /// Parameters opens only when a year greater than zero is known. The dialog receives this form
    /// as its client together with the year, and is opened through DisableForServerForm. Without a
    /// year the user is told to select one first.
    /// </summary>
    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (eventData.BeforeAction &&
          (eventData.ItemUID == BUTTON_SPDParameters))
      {
        if (myFormParams.Year > 0)
        {
          DisableForServerForm(new Frm_ShiftPlanDaysParameters(App, this, myFormParams.Year));
        }
        else
          App.ShowBlueText(L.SelectYearFirst);
      }
      base.ItemEvent_ItemPressed(eventData, bubbleEvent);
    }//end of ItemEvent_ItemPressed


    /// <summary>
    /// Called by Frm_ShiftPlanDaysParameters on Apply. The grid applies the values, and a form in
    /// view mode switches to update mode so the changes can be saved with Update. Other modes are
    /// left as they are.
    /// </summary>
    public void ApplyParameters(Frm_ShiftPlanDaysParameters.ParamValues pv)
    {
      try
      {
        Freeze();
        myShiftPlanDayGrid.ApplyParameters(pv);
        if (FormMode == BxFormMode.BO_MODE_VIEW)
          FormMode = BxFormMode.BO_MODE_UPDATE;
      }
      finally
      {
        UnFreeze();
      }
    }//end of ApplyParameters

  }//end of Frm_ShiftPlanYear class
}
