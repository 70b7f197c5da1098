/*
 * Collects the settings for a resource or work center usage chart: a date range, a resource type,
 * default resource and feature, and a data source. The data source can be released orders,
 * released plus planned orders run through an allocation simulation, or the recommendations of a
 * stored MRP scenario that can be rerun first. AfterLoadCompleted fills the scenario combo and
 * keeps the queried table in myScenariosDataTable, which OnOKButtonPressed searches later and
 * which is cleared when the form closes. Before the OK press is handled, the chart parameters are
 * built, and bubbleEvent is set to false if a scenario fails to load. After a press, the option
 * buttons enable or disable the scenario fields, and a resource type selection clears or enables
 * the resource fields. MRPAlloc_UseMultiDimensionAllocation switches the labels, the default
 * resource type and whether the type combo is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using BxLib;
using BxPPSDataSets;
using BxLibCore;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor.BxPPSForms
{
  public class Frm_WorkCenterUsageChartParameters : BxPPSForm
  {
    public const string FORM_TYPE_CODE = "BXPPSWCUCP";

    private const string UID_RUNMRPNOW = "BXPPSSmPl";
    private const string UID_MRPSCENARIO = "BXPPSMRPS";
    private const string UID_OptionGrp = "BXPPSOpt";
    private const string UID_DataSourceLabel = "BXPPSDSL";
    private const string UID_DisplayDefaults = "BXPPSDSS";

    public const string UID_RESTYPE = "BxResTy";
    public const string UID_FEATURE = "BxFeat";
    public const string UID_WORKCENTER = "BxWCFK";
    public const string UID_FROMDATE = "BxDtFr";
    public const string UID_TODATE = "BxToDt";

    /// <summary>
    /// These IDs serve as option values and also as the item UIDs that ItemEvent_ItemPressed
    /// compares against to toggle the scenario fields.
    /// </summary>
    private const string ID_RELEASED = "BXPPSOR";
    private const string ID_PLANNED = "BXPPSOP";
    private const string ID_RECOMMENDED = "BXPPSOC";

    protected BxLabeledItem myFromDate;
    protected BxLabeledItem myToDate;

    private BxLabeledItem myMRPScenario;
    private BxLabeledItem myRunMRPCheckbox;

    private BxOptionButtonGroup myOptions;

    /// <summary>
    /// Holds the rows whose codes fill the scenario combo, so OnOKButtonPressed can map the
    /// selected code back to a row. It is null before loading and after the form closes.
    /// </summary>
    private BxPPSDataSet.MRPScenarioDataTable myScenariosDataTable;

    protected BxLabeledItem myResourceType;
    protected BxPPSResourceFKFieldSet myResource;
    protected BxPPSResourceFeatureFKFieldSet myResourceFeature;

    /// <summary>
    /// Holds the type chosen at the previous combo selection, so the resource fields are cleared
    /// only when the type actually changes. It starts as Any.
    /// </summary>
    protected BxPPSDataSet.VVOperationResourceTypeEnum myPreviousResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.Any;

    /// <summary>
    /// The title reads "resource" or "work center" depending on the multi-dimension allocation
    /// setting.
    /// </summary>
    public Frm_WorkCenterUsageChartParameters(ValmeTor app)
        : base(
          app,
          FORM_TYPE_CODE,
          app.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation ? L.ResourceUsageChartParameters : L.WorkCenterUsageChartParameters,
          420,
          230,
          2
        )
    {
    }

    /// <summary>
    /// Builds three boxes: the data source options, the scenario combo with its Run MRP checkbox,
    /// and the display defaults. The feature and resource field sets are tied to the resource type
    /// combo.
    /// </summary>
    public override void InitializeComponent()
    {
      BxItemBox parent1 = new BxItemBox(App, this, true, false, 0.6, new BxLayoutConditions(2, autoplaceNewItems: true, forceNumberPerRow: 5));

      BxLabel defaultModeLabelitem = parent1.AddLabel(L.DataSource, UID_DataSourceLabel);
      defaultModeLabelitem.LabelItem.TextStyle = (int)SAPbouiCOM.BoTextStyle.ts_UNDERLINE;

      myOptions = new BxOptionButtonGroup(App, parent1, 1, UID_OptionGrp);
      myOptions.Add(ID_RELEASED, L.Released);
      myOptions.Add(ID_PLANNED, L.ReleasedAndPlanned);
      myOptions.Add(ID_RECOMMENDED, L.MRPRecommendations);

      const int scenarioFieldWidth = 100;

      BxItemBox parent2 = new BxItemBox(App, this, true, false, 0.6, new BxLayoutConditions(2, autoplaceNewItems: true, forceNumberPerRow: 5));
      myMRPScenario = parent2.AddLabeledComboBox(L.MRPScenario, UID_MRPSCENARIO, textboxFixedWidth: scenarioFieldWidth);
      myRunMRPCheckbox = parent2.AddLabeledCheckbox(L.RunMRPNow, UID_RUNMRPNOW, UID_RUNMRPNOW);

      BxItemBox parent3 = new BxItemBox(App, this, true, false, 0.6, new BxLayoutConditions(2, autoplaceNewItems: true, forceNumberPerRow: 5));

      BxLabel labelItem = parent3.AddLabel(L.DisplayDefaults, UID_DisplayDefaults);
      labelItem.LabelItem.TextStyle = (int)SAPbouiCOM.BoTextStyle.ts_UNDERLINE;

      myFromDate = parent3.AddLabeledEditText(L.FromDate, UID_FROMDATE, dataType: BxDataType.Date, textboxFixedWidth: 18);
      myToDate = parent3.AddLabeledEditText(L.ToDate, UID_TODATE, dataType: BxDataType.Date, textboxFixedWidth: 18);
      myResourceType = parent3.AddLabeledComboBox(L.ResourceType, UID_RESTYPE, validValues: BxPPSDataSet.VVOperationResourceType.Me);
      myResourceFeature = AddResourceFeatureFKFieldSet(parent3, myResourceType, UID_FEATURE, L.Feature);
      myResource = AddResourceFKFieldSet(parent3, myResourceType, UID_WORKCENTER, App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation ? L.Resource : L.WorkCenter);

      AddOKButton();
      AddCancelButton();
    }
    /// <summary>
    /// These two fields matter only for the MRP recommendations option.
    /// </summary>
    protected void SetMRPRecommendationFieldsEnabled(bool isEnabled)
    {
      myMRPScenario.Enable = isEnabled;
      myRunMRPCheckbox.Enable = isEnabled;
    }

    public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.FormEvent_FormClose(eventData, bubbleEvent);
      // Only the before-action pass drops the scenario table reference.
      if (eventData.BeforeAction)
        myScenariosDataTable = null;
    }

    protected override void AfterLoadCompleted()
    {
      base.AfterLoadCompleted();

      // Each scenario row adds its code as the combo value and its description as the displayed
      // text.
      myScenariosDataTable = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().MRPScenarioQuery(App.DBConnectionParams);
      foreach (BxPPSDataSet.MRPScenarioRow scenario in myScenariosDataTable)
        myMRPScenario.ComboBox.ValidValues.Add(scenario.MRPScenarioCodeSBO, scenario.DescriptionSBO);

      // The form starts on Released, which matches the scenario fields being disabled.
      myOptions.Selected = ID_RELEASED;
      SetMRPRecommendationFieldsEnabled(false);

      // Without multi-dimension allocation, the type is fixed to WorkCenter, the resource fields
      // are enabled and the combo is hidden. With it, the type is Any, the fields are disabled and
      // the combo is shown, the same rule ComboSelect applies to Any.
      if (!App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
        myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
      else
        myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.Any);

      SetResourceAndFeatureFieldsEnabled(!App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);
      SetResourceTypeVisible(App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);

      // The default range runs from now to 30 days ahead.
      SetUDSDateTimeValue(myFromDate, App.GetDateTimeNow());
      SetUDSDateTimeValue(myToDate, App.GetDateTimeNow().AddDays(30));
    }

    protected bool GetRunMRPChecked()
    { return GetUDSBoolValue(myRunMRPCheckbox); }

    protected string GetMRPScenarioSelectedValue()
    { return GetUDSStringValue(UID_MRPSCENARIO); }

    protected void SetMRPScenarioSelectedValue(string val)
    { SetUDSStringValue(UID_MRPSCENARIO, val); }

    /// <summary>
    /// Called during the before-action pass of the OK press. Setting bubbleEvent.Value to false
    /// stops the chart from opening and skips the base handler.
    /// </summary>
    protected void OnOKButtonPressed(BxBubbleEvent bubbleEvent)
    {
      Frm_WorkCenterUsageChart.WCUCParameters parameters = new Frm_WorkCenterUsageChart.WCUCParameters();
      parameters.DefaultFeature = myResourceFeature.ValueAsString;
      parameters.DefaultResource = myResource.ValueAsString;
      parameters.ResourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);
      // Stays null for Released, so the chart works without simulation data.
      parameters.SimulationDataSet = null;
      parameters.FromDate = myFromDate.ValueAsDateTime;
      parameters.ToDate = myToDate.ValueAsDateTime;

      BxPPSMRPStatistics statistics = null;

      switch (myOptions.Selected)
      {
        case ID_RELEASED:
          // Do nothing
          break;

        case ID_PLANNED:
          // Runs the allocation simulation with a progress bar. The resulting data set feeds the
          // chart.
          parameters.SimulatePlannedProductionOrders = true;

          statistics = new BxPPSMRPStatistics(App.DIApplication, false);
          BxPPSBSMRP bsmrp = App.ServiceManager.OpenBxPPSBSMRP();
          parameters.SimulationDataSet = bsmrp.RunMRPAllocationSimulationProgressBar(App, statistics);
          // Builds an error-only log with one entry per production order DocEntry. It keeps only
          // entries of type Error that match a row in ProductionOrdersTable and have a non-empty
          // message. For example, two such errors for DocEntry 17 produce one entry.
          if (statistics.Allocation.ProdOrderAllocationErrors.Count > 0)
          {
            var allocErrors = new List<int>();
            BxPPSMRPStatistics errorLogOnly = new BxPPSMRPStatistics(App.DIApplication, true);
            foreach (BxPPSMRPStatistics.AllocationLogger.ProdOrderAllocationErrorLogEntry item in statistics.Allocation.ProdOrderAllocationErrors)
            {
              if (item.Type != BxPPSMRPStatistics.AllocationLogger.ProdOrderAllocationLogEntryType.Error)
                continue;
              if (allocErrors.Contains(item.DocEntry)) continue;
              foreach (BxPPSDataSet.ProductionOrdersRow prodOrderRow in statistics.ProductionOrdersTable)
              {
                if (prodOrderRow.AbsoluteEntrySBO != item.DocEntry) continue;
                string msg = item.Message;
                if (!BxCoreUtility.IsEmpty(msg))
                {
                  allocErrors.Add(item.DocEntry);
                  errorLogOnly.ErrorLogAdd(
                      mrpErrorEntryType: BxPPSDataSet.VVMRPErrorEntryTypeEnum.Error,
                      message: L.MRPErr_CouldntAllocateProductionOrderProducingFormat(prodOrderRow.DocumentNumberSBO, prodOrderRow.AbsoluteEntrySBO, BxCoreUtility.DecimalToDouble(prodOrderRow.PlannedQuantitySBO), prodOrderRow.ItemNoSBO, prodOrderRow.DueDateSBO),
                      details: msg,
                      prodOrderDocNumber: prodOrderRow.DocumentNumberSBO,
                      prodOrderDocEntry: prodOrderRow.AbsoluteEntrySBO);
                }
              }
            }
            // Opens a separate error list with no log items, and the chart still opens afterwards.
            if (errorLogOnly.ErrorLog.Count > 0)
              App.ServiceManager.UIFactory.NewFrm_MRPErrorList(errorLogOnly.ErrorLog, new List<BxPPSMRPLogItem>(), statistics.GetMissingCapacity());
          }
          // Clears the operation cache once the simulation is finished.
          bsmrp.ClearManufOperCache();
          break;

        case ID_RECOMMENDED:
          string scenarioName = GetMRPScenarioSelectedValue();
          bool runMRPChecked = GetRunMRPChecked();

          parameters.MRPScenarioName = scenarioName;
          BxPPSDataSet.MRPScenarioRow scenarioToLoad = null;
          // Linear search of the loaded scenarios by code. An empty or unknown code leaves
          // scenarioToLoad null.
          foreach (BxPPSDataSet.MRPScenarioRow scenario in myScenariosDataTable)
            if (scenario.MRPScenarioCodeSBO == scenarioName)
            { scenarioToLoad = scenario; break; }
          if (scenarioToLoad == null)
          {
            App.ShowErrorText(L.CannotLoadScenarioFormat(scenarioName));
            bubbleEvent.Value = false;
          }
          else
          {
            // When the box is checked, MRP is rerun for the scenario before its data is loaded.
            // Statistics are created in both branches, so the error check further down always has
            // an object to read.
            if (runMRPChecked)
            {
              statistics = new BxPPSMRPStatistics(App.DIApplication, false);
              App.ServiceManager.OpenBxPPSBSMRP().RunMRPForScenarioProgressBar(App, scenarioToLoad.MRPScenarioCodeSBO, statistics, true, true);
            }
            else
              statistics = new BxPPSMRPStatistics(App.DIApplication, false);
            try
            {
              // A two-step progress bar. The finally block stops it even if the load throws.
              App.StartProgressBar(L.LoadingData, 2);
              App.IncrementProgressBar();
              parameters.SimulationDataSet = App.ServiceManager.OpenBxPPSBSMRP().LoadMRPScenarioSimulationData(scenarioToLoad.MRPScenarioCodeSBO);
            }
            finally
            {
              App.StopProgressBar();
            }
            // A null result from the load is treated like an unknown scenario.
            if (parameters.SimulationDataSet == null)
            {
              App.ShowErrorText(L.CannotLoadScenarioFormat(scenarioName));
              bubbleEvent.Value = false;
            }
          }
          break;
        default:
          throw new Exception("Unexpected option: " + myOptions.Selected);
      }

      // Reached only if nothing above cancelled the event.
      if (bubbleEvent.Value)
      {
        Frm_WorkCenterUsageChart frm = App.ServiceManager.UIFactory.NewFrm_WorkCenterUsageChart(parameters);
        BxPPSDataObjectSet.MissingCapacityReportObjectList missingCapacity = new BxPPSDataObjectSet.MissingCapacityReportObjectList();
        BxPPSDataSet.MRPErrorLogDataTable errLog = BxPPSDataSet.Me.NewMRPErrorLogDataTable();

        // Errors and missing capacity come from the simulation data set when there is one,
        // otherwise from statistics. For Released both are null, so the empty defaults stay in
        // place.
        if (parameters != null && parameters.SimulationDataSet != null)
        {
          missingCapacity.LoadFromDataTable(parameters.SimulationDataSet.MissingCapacityReport);
          errLog = parameters.SimulationDataSet.MRPErrorLog;
        }
        else if (statistics != null)
        {
          missingCapacity = statistics.GetMissingCapacity();
          errLog = statistics.ErrorLog;
        }

        // The error list opens only when statistics exist and the log has rows. In every other
        // case, including Released, DisableForServerForm is applied to the chart form.
        if (statistics != null && errLog.Count > 0)
          App.ServiceManager.UIFactory.NewFrm_MRPErrorList(errLog, statistics.GetAllLogEntries(), missingCapacity);
        else
          DisableForServerForm(frm);
      }
    }

    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (eventData.BeforeAction && eventData.ItemUID == OKButtonID)
        OnOKButtonPressed(bubbleEvent);
      // The after-action pass keeps the scenario fields enabled only while the MRP recommendations
      // option is selected.
      if (!eventData.BeforeAction)
      {
        if (eventData.ItemUID == ID_PLANNED || eventData.ItemUID == ID_RELEASED)
          SetMRPRecommendationFieldsEnabled(false);
        if (eventData.ItemUID == ID_RECOMMENDED)
          SetMRPRecommendationFieldsEnabled(true);
      }
      // A cancelled OK press does not reach the base handler.
      if (bubbleEvent.Value)
        base.ItemEvent_ItemPressed(eventData, bubbleEvent);
    }

    protected void SetResourceAndFeatureFieldsEnabled(bool enabled)
    {
      myResource.Enable = enabled;
      myResourceFeature.Enable = enabled;
    }

    protected void SetResourceTypeVisible(bool visible)
    {
      // Only when the combo is hidden: the feature entry is clicked before the type combo's
      // visibility changes.
      if (!visible)
        myResourceFeature.DataEntryItem.Click(SAPbouiCOM.BoCellClickType.ct_Regular);

      myResourceType.Visible = visible;

      // Moves the resource row up to the feature row's position and the feature row up to the type
      // combo's position, closing the gap left by the hidden combo. The resource row must move
      // first, because its target comes from the feature row's current Top.
      if (!visible)
      {
        SAPbouiCOM.Item resBase = myResource.DataEntryItem;
        SAPbouiCOM.Item resBaseRight = myResource.RightDataEntryItem;
        SAPbouiCOM.Item resButton = myResource.ChooseFromListButton;

        int yPos;
        myResource.LabelItem.Top = yPos = myResourceFeature.Top;
        resButton.Top = yPos;
        resBaseRight.Top = yPos;
        resBase.Top = yPos;

        // Linked buttons sit 2 units below their entry field's top.
        myResource.LinkedButtonItem.Top = myResource.DataEntryItem.Top + 2;

        SAPbouiCOM.Item feature = myResourceFeature.DataEntryItem;
        SAPbouiCOM.Item featureRight = myResourceFeature.RightDataEntryItem;
        SAPbouiCOM.Item featureButton = myResourceFeature.ChooseFromListButton;

        myResourceFeature.LabelItem.Top = yPos = myResourceType.Top;
        featureButton.Top = yPos;
        featureRight.Top = yPos;
        feature.Top = yPos;

        myResourceFeature.LinkedButtonItem.Top = myResourceFeature.DataEntryItem.Top + 2;
      }
    }

    /// <summary>
    /// Clears both the code and the right-hand value of each field set.
    /// </summary>
    protected void EmptyResourceAndFeatureFields()
    {
      myResource.RightValueAsString = "";
      myResource.ValueAsString = "";
      myResourceFeature.RightValueAsString = "";
      myResourceFeature.ValueAsString = "";
    }

    public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_ComboSelect(eventData, bubbleEvent);

      if (!eventData.BeforeAction)
      {
        // Choosing Any clears and disables both fields. Choosing a specific type enables them, and
        // clears them only if the type differs from the previous selection.
        if (eventData.ItemUID == UID_RESTYPE)
        {
          BxPPSDataSet.VVOperationResourceTypeEnum newResourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);

          if (newResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Any)
          {
            EmptyResourceAndFeatureFields();
            SetResourceAndFeatureFieldsEnabled(false);
          }
          else
          {
            // Values are kept when the same type is reselected and cleared only when the type
            // changes. myPreviousResourceType holds the type selected before this one.
            if (myPreviousResourceType != newResourceType)
              EmptyResourceAndFeatureFields();
            SetResourceAndFeatureFieldsEnabled(true);
          }
          // Saved after every selection, including Any, so a later change away from Any counts as
          // a change.
          myPreviousResourceType = newResourceType;
        }
      }
    }
  }
}
