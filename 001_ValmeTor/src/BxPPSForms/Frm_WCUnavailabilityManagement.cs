/*
 * Lists resource unavailability periods for a chosen resource type, resource code and date range,
 * and lets the user add, delete, report conflicts and open linked records. InitializeComponent
 * builds the filter fields and a read-only grid. AfterLoadCompleted sets the starting resource
 * type from the multi-dimension allocation setting and puts the form in find mode. RefreshData
 * queries allocations for the current filters and copies each row into the grid cell by cell. The
 * add, conflicts and delete buttons each call another component and then reload the grid without
 * the empty-result message.
 */
using System;
using System.Linq;
using SAPbouiCOM;

using BxPPSLocalization;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework.MRP;

namespace ValmeTor.BxPPSForms
{
  public class Frm_WCUnavailabilityManagement : BxPPSForm
  {

    public const string FORM_TYPE_CODE = "BXPPSUnav";

    /// <summary>
    /// Holds one row per allocation written by RefreshData; its columns are added in the same order
    /// as the cell indices 0 to 10 that RefreshData writes, so the two must change together.
    /// </summary>
    private BxPPSGridDA myWCUnavailabilityGrid;

    public const string UID_UnavGrid = "UnavGrd";
    public const string UID_Close = "UnavClse";
    public const string UID_Refresh = "UnavRfrs";
    public const string UID_ReportConfilcts = "UnavReCo";
    public const string UID_AddNew = "UnavAddN";
    public const string UID_Delete = "UnavDele";

    public const string UID_DateFrom = "UnavDatF";
    public const string UID_DateTo = "UnavDatT";
    public const string UID_WCCode = "UnavWCCd";
    public const string UID_WCName = "UnavWCNm";

    public const string UID_RESTYPE = "BxResTy";

    public new ValmeTor App
    {
      get
      {
        return (ValmeTor)base.App;
      }
    }

    BxLabeledItem myResourceType;
    BxPPSResourceFKFieldSet myResourceFKFieldSet;
    BxLabeledItem myDateFrom;
    BxLabeledItem myDateTo;

    /// <summary>
    /// Remembers the last resource type other than None picked in the combo; ItemEvent_ComboSelect
    /// clears the resource code only when a new pick differs from it.
    /// </summary>
    protected BxPPSDataSet.VVOperationResourceTypeEnum myPreviousResourceType= 0;

    /// <summary>
    /// The window title depends on the multi-dimension allocation setting: resource wording when it
    /// is on, work center wording when it is off.
    /// </summary>
    public Frm_WCUnavailabilityManagement(ValmeTor app)
      : base(app, FORM_TYPE_CODE, app.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation ? L.ResourceUnavailabilityManagement : L.WorkCenterUnavailabilityManagement, 800, 400, 2)
    {
    }
    /// <summary>
    /// The filter fields set AffectsFormMode to false, so typing a filter does not move the form
    /// out of its mode. The grid is left in single-row selection at the end.
    /// </summary>
    public override void InitializeComponent()
    {
      SupportedModes = (int)BoAutoFormMode.afm_Ok;
      BxPPSDataSet.ResourceAllocationDataTable ra0 = BxPPSDataSet.Me.ResourceAllocation;

      //0 - Top line
      BxItemBox boxTop = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
      myResourceType = boxTop.AddLabeledComboBox(L.ResourceType, UID_RESTYPE,
        0, BxPPSDataSet.VVOperationResourceType.Me);
      myResourceType.DataEntryItem.AffectsFormMode = false;
      myResourceFKFieldSet = AddResourceFKFieldSet(boxTop,
        myResourceType, UID_WCCode, UID_WCName, L.Resource, true, false);
      myResourceFKFieldSet.DataEntryItem.AffectsFormMode = false;

      //1 - date from , to
      BxItemBox boxDates = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));
      myDateFrom = boxDates.AddLabeledEditText(L.DateFrom, UID_DateFrom, 64, BxLinkedObject.undefined, UID_DateFrom, null, BxDataType.dt_DATE, 18);
      myDateFrom.DataEntryItem.AffectsFormMode = false;
      myDateTo = boxDates.AddLabeledEditText(L.DateTo, UID_DateTo, 64, BxLinkedObject.undefined, UID_DateTo, null, BxDataType.dt_DATE, 18);
      myDateTo.DataEntryItem.AffectsFormMode = false;

      myWCUnavailabilityGrid = new BxPPSGridDA(App, this, new BxLayoutConditions(2, true, 1, false), UID_UnavGrid, 18);

      myWCUnavailabilityGrid.SelectionMode = BoMatrixSelect.ms_Auto;

      BxGridColumn aGridCol= myWCUnavailabilityGrid.AddColumnForDataColumn(ra0.ResourceTypeColumn);
      aGridCol.Editable = false;
      aGridCol.ComboDisplayDescription = true;
      aGridCol= myWCUnavailabilityGrid.AddColumnForDataColumnResourceCode(ra0.WorkCenterCodeColumn, aGridCol);
      aGridCol.Editable = false;
      aGridCol = myWCUnavailabilityGrid.AddColumnForDataColumn(ra0.WorkCenterNameTransColumn,
        BoLinkedObject.lf_None, L.ResourceName);
      aGridCol.Editable = false;
      aGridCol = myWCUnavailabilityGrid.AddColumnForDataColumn(ra0.DateFromColumn);
      aGridCol.Editable = false;
      aGridCol = myWCUnavailabilityGrid.AddColumnForDataColumn(ra0.TimeFromColumn);
      aGridCol.Editable = false;
      aGridCol = myWCUnavailabilityGrid.AddColumnForDataColumn(ra0.DateToColumn);
      aGridCol.Editable = false;
      aGridCol = myWCUnavailabilityGrid.AddColumnForDataColumn(ra0.TimeToColumn);
      aGridCol.Editable = false;
      aGridCol = myWCUnavailabilityGrid.AddColumnForDataColumn(ra0.AmountColumn);
      aGridCol.Editable = false;
      aGridCol= myWCUnavailabilityGrid.AddColumnForDataColumn(ra0.ReasonCodeColumn, (BoLinkedObject)110);
      aGridCol.Editable = false;
      aGridCol = myWCUnavailabilityGrid.AddColumnForDataColumn(ra0.ReasonNameTransColumn);
      aGridCol.Editable = false;
      aGridCol = myWCUnavailabilityGrid.AddColumnForDataColumn(ra0.CodeColumn, (BoLinkedObject)110);
      aGridCol.Editable = false;

      myWCUnavailabilityGrid.SelectionMode = BoMatrixSelect.ms_Single;
      AddOKButton();
      AddButton(L.Refresh, UID_Refresh);
      AddButton(L.ReportConflicts, UID_ReportConfilcts);
      AddButton(L.AddNew, UID_AddNew);
      AddButton(L.Delete, UID_Delete);

      base.InitializeComponent();
    }

    protected override void OnLoadCompleted()
    {
      base.OnLoadCompleted();
      // Navigation buttons are turned off because the grid is filled by query, not by browsing
      // records.
      EnableNavigationButtons = false;

      myWCUnavailabilityGrid.AutoResizeColumns();
    }
    /// <summary>
    /// Without multi-dimension allocation the type is fixed to WorkCenter, the combo is hidden and
    /// the resource field stays enabled. With it, the type starts at None and the resource field
    /// stays disabled until a type is chosen.
    /// </summary>
    protected override void AfterLoadCompleted()
    {
      base.AfterLoadCompleted();

      if (!App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
        myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
      else
        myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSet.VVOperationResourceTypeEnum.None);

      // The resource field is clicked before the next line may disable it.
      myResourceFKFieldSet.DataEntryItem.Click();
      SetResourceFieldEnabled(!App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);
      SetResourceTypeVisible(App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation);

      FormMode = BxFormMode.fm_FIND_MODE;
      EnableMatrixDeleteRowMenu = false;
    }

    protected void SetResourceFieldEnabled(Boolean enabled)
    {
      myResourceFKFieldSet.Enable = enabled;
    }

    protected void EmptyResourceField()
    {
      myResourceFKFieldSet.SetValues("", "");
    }

    /// <summary>
    /// When the combo is hidden, the resource label, both entry fields and the choose-from-list
    /// button move up to the combo's row, so no empty line is left. The link arrow sits 2 units
    /// below the entry's top.
    /// </summary>
    protected void SetResourceTypeVisible(Boolean visible)
    {
      this.myResourceType.Visible = visible;

      if (!visible)
      {
        var vitem = myResourceFKFieldSet.DataEntryItem;
        var vrightitem = myResourceFKFieldSet.RightDataEntryItem;

        myResourceFKFieldSet.ChooseFromListButton.Top =
        myResourceFKFieldSet.LabelItem.Top =
        vitem.Top =
        vrightitem.Top = myResourceType.Top;

        myResourceFKFieldSet.LinkedButtonItem.Top = myResourceFKFieldSet.DataEntryItem.Top + 2;
      }
    }

    /// <summary>
    /// Acts only after the selection is applied. None clears and disables the resource field.
    /// Example: WorkCenter then Tool clears the code. WorkCenter, then None, then WorkCenter clears
    /// it at None, because None does not update myPreviousResourceType.
    /// </summary>
    public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (!eventData.BeforeAction)
      {
        if (eventData.ItemUID == UID_RESTYPE)
        {
          BxPPSDataSet.VVOperationResourceTypeEnum newResourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);
          if (newResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.None)
          {
            EmptyResourceField();
            SetResourceFieldEnabled(false);
          }
          else
          {
            
              if (!myPreviousResourceType.Equals(newResourceType))
              {
                EmptyResourceField();
                myPreviousResourceType = newResourceType;
              }
              SetResourceFieldEnabled(true);
          }

        }
      }
      base.ItemEvent_ComboSelect(eventData, bubbleEvent);
    }

    private BxPPSDataSet.VVOperationResourceTypeEnum GetResourceType()
    {
      return BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceType.ValueAsInt);
    }

    /// <summary>
    /// Only the Refresh button passes checkEmpty as true, so the no-data message appears only for
    /// an explicit refresh.
    /// </summary>
    public void RefreshData(bool checkEmpty)
    {
      DateTime dateFrom = GetUDSDateTimeValue(myDateFrom);
      DateTime dateTo = GetUDSDateTimeValue(myDateTo);

      BxPPSDataSet.VVOperationResourceTypeEnum resourceTypeValue = GetResourceType();
      String resourceCodeValue = GetUDSStringValue(myResourceFKFieldSet);

      try
      {
        // The form is frozen during the fill, and the finally block unfreezes it even if the query
        // or a lookup throws.
        this.Freeze();

        SBODataTable dt = myWCUnavailabilityGrid.GetDataTableData();

        BxPPSDataSet.ResourceAllocationDataTable tbl = App.BLLModulesManager.GetBLLModule().ResourceAllocationQueryForUnavability(App.DBConnectionParams, resourceCodeValue, resourceTypeValue, dateFrom, dateTo);
        // Rows are sized to the query result before filling; runner is the row index and ends
        // equal to the row count.
        dt.InitRows(tbl.Rows.Count);
        var runner = 0;
        foreach (BxPPSDataSet.ResourceAllocationRow row in tbl.Rows)
        {
          // The type is stored in its integer form, which the delete and link handlers read back
          // with GetValueInt.
          dt.AddCell(runner, 0, BxCoreUtility.GetNormalizedColumnName(tbl.ResourceTypeColumn), BxPPSDataSet.VVOperationResourceType.ToInt(row.ResourceType).ToString());
          dt.AddCell(runner, 1, BxCoreUtility.GetNormalizedColumnName(tbl.WorkCenterCodeColumn), row.ResourceCodeTrans);
          
          // The name column is filled from a separate lookup by code and type for each row, so a
          // refresh makes one extra query per row.
          BxPPSDataSet.IResourceRow resource = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceGetByCode(App.DBConnectionParams, row.ResourceCodeTrans, row.ResourceType);
          
          dt.AddCell(runner, 2, BxCoreUtility.GetNormalizedColumnName(tbl.WorkCenterNameTransColumn), resource.Name);
          dt.AddCell(runner, 3, BxCoreUtility.GetNormalizedColumnName(tbl.DateFromColumn), BxCoreUtility.ToString(row.DateFrom));
          dt.AddCell(runner, 4, BxCoreUtility.GetNormalizedColumnName(tbl.TimeFromColumn), row.TimeFrom.SBODisplayFormat);
          dt.AddCell(runner, 5, BxCoreUtility.GetNormalizedColumnName(tbl.DateToColumn), BxCoreUtility.ToString(row.DateTo));
          dt.AddCell(runner, 6, BxCoreUtility.GetNormalizedColumnName(tbl.TimeToColumn), row.TimeTo.SBODisplayFormat);
          dt.AddCell(runner, 7, BxCoreUtility.GetNormalizedColumnName(tbl.AmountColumn), BxCoreUtility.DecimalToString(row.Amount));
          dt.AddCell(runner, 8, BxCoreUtility.GetNormalizedColumnName(tbl.ReasonCodeColumn), row.ReasonCode);
          dt.AddCell(runner, 9, BxCoreUtility.GetNormalizedColumnName(tbl.ReasonNameTransColumn), row.ReasonNameTrans);
          dt.AddCell(runner, 10, BxCoreUtility.GetNormalizedColumnName(tbl.CodeColumn), row.Code);

          runner++;
        }

        myWCUnavailabilityGrid.SetDataTableData(dt);
        myWCUnavailabilityGrid.AutoResizeColumnsAndSetRowHeadersWidth();

        if (runner == 0 && checkEmpty)
          App.ShowBlueText(L.NoDataFound);
      }
      finally
      {
        this.UnFreeze();
      }
    }


    /// <summary>
    /// Each button branch runs only after the action, and the base handler is called in every case.
    /// </summary>
    public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (!eventData.BeforeAction)
      {
        if (eventData.ItemUID == UID_Refresh)
        {
          RefreshData(true);    
        }
      }
      if (!eventData.BeforeAction)
      {
        if (eventData.ItemUID == UID_ReportConfilcts)
        {
          App.ServiceManager.UIFactory.NewFrm_ResourceAllocationConflicts(this);
          RefreshData(false);
        }
      }
      if (!eventData.BeforeAction)
      {
        if (eventData.ItemUID == UID_AddNew)
        {
          // The current resource code and type are passed on to the new unavailability form.
          App.ServiceManager.UIFactory.NewFrm_WorkCenterUnavailable(this, null, myResourceFKFieldSet.ValueAsString, GetResourceType());
          RefreshData(false);
        }
      }
      if (!eventData.BeforeAction)
      {
        if (eventData.ItemUID == UID_Delete)
        {
          // Every selected row is deleted one at a time, using its Code and its own resource type,
          // and the grid is reloaded once at the end. An empty selection only shows an error.
          int[] selectedIndextes= myWCUnavailabilityGrid.GetSelectedRows();
          if (selectedIndextes.Length > 0)
          {
            
            string[] myWCUnavailabilityCodeList = new string[selectedIndextes.Length];
            for (int i = 0; i < selectedIndextes.Length; i++)
            {
              myWCUnavailabilityCodeList[i] = myWCUnavailabilityGrid.GetValueString(BxPPSDataSet.Me.ResourceAllocation.CodeColumn, selectedIndextes[i]);
              BxPPSDataSet.VVOperationResourceTypeEnum resourceType= BxPPSDataSet.VVOperationResourceType.ToEnum(myWCUnavailabilityGrid.GetValueInt(BxPPSDataSet.Me.ResourceAllocation.ResourceTypeColumn, selectedIndextes[i]));
              ResourceCapacitySegmentManagerBase.DoDeleteUnavailability(App, myWCUnavailabilityCodeList[i], resourceType);
            }
            RefreshData(false);
          }
          else
            App.ShowErrorText(L.SelectLinesToDelete); 
        }
      }
      base.ItemEvent_Click(eventData, bubbleEvent);
    }

    /// <summary>
    /// Link presses on this grid are handled here and are not passed to the base handler. Other
    /// items go to the base.
    /// </summary>
    public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      if (eventData.ItemUID == UID_UnavGrid)
      {
        if (!eventData.BeforeAction)
        {
          string value = myWCUnavailabilityGrid.GetValueString(eventData.ColUID, eventData.Row);

          if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.CodeColumn))
            App.ServiceManager.UIFactory.NewFrm_WorkCenterUnavailable(this, value);
          else
            if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.WorkCenterCodeColumn))
            {
              // The code opens the form of the row's own resource type.
              BxPPSDataSet.VVOperationResourceTypeEnum linkResourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myWCUnavailabilityGrid.GetValueInt(BxPPSDataSet.Me.ResourceAllocation.ResourceTypeColumn, eventData.Row));
              // Resource types other than these four open no form.
              if (linkResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
                App.ServiceManager.UIFactory.NewFrm_WorkCenter(value);
              else if (linkResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Employee)
                App.ServiceManager.UIFactory.NewFrm_EmpResource(value);
              else if (linkResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Tool)
                App.ServiceManager.UIFactory.NewFrm_Tool(value);
              else if (linkResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Constraint)
                App.ServiceManager.UIFactory.NewFrm_Constraint(value);
            }
            else
              if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.ReasonCodeColumn))
                App.ServiceManager.UIFactory.NewFrm_Reasons();
        }
      }
      else
        base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
    }
  }
}
