/*
 * Shows a read-only grid of item shortages produced by the MRP service, with links that open the
 * related production order, reserve invoice or sales order. After the form has loaded, a
 * background thread calls the service, passes the resulting table to the nested grid's FillGrid
 * and drives two progress bars. The grid keeps that table so that a later link click can map the
 * clicked row back to its document entry. The Close button closes the form once the press has been
 * processed.
 */
using System;

using BxLib;
using BxLibCore;
using SAPbouiCOM;
using ValmeTor.UISupport;

using BxPPSLocalization;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace ValmeTor.BxPPSForms
{
  public class Frm_MaterialShortageDetectionReport : BxPPSFormDA
  {
    public new const string FORM_TYPE_CODE = "BXPPSMatSh";

    #region Grid

    /// <summary>
    /// Nested grid whose columns follow the ItemShortageReport table; it remembers the table it was
    /// last filled from.
    /// </summary>
    public class Grd_MaterialShortage : BxGridDA
    {
      public const string GRIDUID = "GRDMATSHO";

      /// <summary>
      /// Set by FillGrid. Link handling indexes into it by grid row, so it must be the same table
      /// that was loaded into the grid.
      /// </summary>
      protected BxPPSDataSets.BxPPSDataSet.ItemShortageReportDataTable myItemShortageTable;

      protected new ValmeTor App
      {
        get { return (ValmeTor)base.App; }
      }

      public Grd_MaterialShortage(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
          : base(app, parent, layoutConditions, GRIDUID, rows)
      {
      }

      /// <summary>
      /// Columns appear in the order they are added here. The order-type column shows combo
      /// descriptions, and Editable is cleared before the base initialization runs.
      /// </summary>
      public override void InitializeComponent()
      {
        BxPPSDataSets.BxPPSDataSet.ItemShortageReportDataTable t = BxPPSDataSets.BxPPSDataSet.Me.ItemShortageReport;

        AddColumnForDataColumn(t.ItemCodeTransColumn, BoLinkedObject.lf_Items);
        AddColumnForDataColumn(t.ItemNameTransColumn);
        AddColumnForDataColumn(t.DueDateTransColumn);
        AddColumnForDataColumn(t.DueTimeTransColumn);
        AddColumnForDataColumn(t.QuantityTransColumn);

        var cboc = AddColumnForDataColumn(t.OrderTypeTransColumn);
        cboc.ComboDisplayDescription = true;

        AddColumnForDataColumn(t.DocumentNumberTransColumn, BoLinkedObject.lf_Items);
        AddColumnForDataColumn(t.DocumentLineTransColumn);

        AddColumnForDataColumn(t.MainProductCodeTransColumn);
        AddColumnForDataColumn(t.MainProductNameTransColumn);

        AddColumnForDataColumn(t.OperationCodeTransColumn);

        Editable = false;

        base.InitializeComponent();
      }

      /// <summary>
      /// Only the document-number column gets custom handling; every other link column falls
      /// through to the base behavior.
      /// </summary>
      public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
      {
        if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.ItemShortageReport.DocumentNumberTransColumn))   // Spezialbehandlung der Links
        {
          BxPPSDataSets.BxPPSDataSet.ItemShortageReportRow  current_row = null;
          int r = eventData.Row;
          // An out-of-range row leaves current_row null, so nothing opens, but the default link
          // action is still suppressed.
          if (r >= 0 && r < myItemShortageTable.Count)
            current_row = myItemShortageTable[r];

          if (current_row != null)
          {
            // Each order type maps to one resource type: Production to production orders,
            // SalesReservations to AR reserve invoices, and SalesOrders to sales orders. Any other
            // order type opens nothing.
            if (current_row.OrderTypeTrans == BxPPSDataSets.BxPPSDataSet.VVItemShortageOrderTypeEnum.Production)
              LoadSBODocument(BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum.rt_ProductionOrders, current_row.DocumentEntryTrans, current_row.DocumentLineTrans);
            if (current_row.OrderTypeTrans == BxPPSDataSets.BxPPSDataSet.VVItemShortageOrderTypeEnum.SalesReservations)
              LoadSBODocument(BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum.rt_ARReserveInvoices, current_row.DocumentEntryTrans, current_row.DocumentLineTrans);
            if (current_row.OrderTypeTrans == BxPPSDataSets.BxPPSDataSet.VVItemShortageOrderTypeEnum.SalesOrders)
              LoadSBODocument(BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum.rt_SalesOrders, current_row.DocumentEntryTrans, current_row.DocumentLineTrans);
          }
          // Cancels the default link handling for this column, because the target document has
          // been chosen above.
          bubbleEvent.Value = false;
        } else
          base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
      }
      public void FillGrid(BxPPSDataSets.BxPPSDataSet.ItemShortageReportDataTable materialsFlowTable)
      {
        // Column mappings come from the shared dataset's table definition, so the table passed in
        // must have that schema.
        CalculateDataColumnMappings(BxPPSDataSet.Me.ItemShortageReport);

        LoadFromDataTable(materialsFlowTable, true, true);

        AsGrid.CollapseLevel = 1;

        myItemShortageTable = materialsFlowTable;
      }
      /// <summary>
      /// Production, purchase and sales orders are opened directly by document entry. Reserve
      /// invoices first look up their document number and post it to the PostOffice before the menu
      /// item is activated, so the value is already in place when the form opens. Forecast types do
      /// nothing.
      /// </summary>
      protected void LoadSBODocument(BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum docType, int docEntry, int docLine)
      {
        switch (docType)
        {
          case BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum.rt_ProductionOrders:
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow Po = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, docEntry);
            App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, docEntry.ToString());
            break;

          case BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum.rt_PurchaseOrders:
            BxPPSDataSets.BxPPSDataSet.PurchaseOrdersRow PuOrder = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderGetByDocEntry(App.DBConnectionParams, docEntry);
            App.SBOApplication.OpenForm(BoFormObjectEnum.fo_PurchaseOrder, null, docEntry.ToString());
            break;

          case BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum.rt_APReserveInvoices:
            int apdocnum = App.BLLModulesManager.GetMasterDataBLLModule().APReserveInvoiceGetDocNumForDocEntry(App.DBConnectionParams, docEntry);
            App.ServiceManager.PostOffice.APR_APReserveInvoiceDocNumToDisplayWhenAPROrderFormOpened = apdocnum;
            App.ActivateMenuItem("2314");
            break;

          case BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum.rt_ARReserveInvoices:
            int docnum = App.BLLModulesManager.GetMasterDataBLLModule().ARReserveInvoiceGetDocNumForDocEntry(App.DBConnectionParams, docEntry);
            App.ServiceManager.PostOffice.ARR_ARReserveInvoiceDocNumToDisplayWhenARROrderFormOpened = docnum;
            App.ActivateMenuItem("2056");
            break;
          case BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum.rt_SalesOrders:
            int docnum2 = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersGetDocNumForDocEntry(App.DBConnectionParams, docEntry);
            App.SBOApplication.OpenForm(BoFormObjectEnum.fo_Order, null, docEntry.ToString());
            break;
          case BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum.rt_SalesForecasts:
            break;
          case BxPPSDataSets.BxPPSDataSet.VVMRPResourceTypeEnum.rt_PurchaseForecasts:
            break;
        }
      }
    }

    #endregion

    #region Constructor.

    /// <summary>
    /// Initializes a new instance of the <see cref="Frm_MaterialShortageDetectionReport" /> class.
    /// </summary>
    public Frm_MaterialShortageDetectionReport(BxApplication app)
      : base(app, BxFormBorderStyle.fbs_Fixed, FORM_TYPE_CODE, L.MaterialShortageDetectionReport, 920, 600, BxFormMode.fm_UPDATE_MODE)
    {
    }

    #endregion

    #region Properties. (Access to子コンポーネント)

    protected Grd_MaterialShortage myGrid;

    protected BxLabeledItem myTimeUoMComboBox;

    protected new ValmeTor App
    {
      get { return (ValmeTor)base.App; }
    }

    #endregion

    #region Initialization. 

    public new const string UID_BUTTONCLOSE = "BXBTCLO";

    /// <summary>
    /// Initializes the components.
    /// </summary>
    public override void InitializeComponent()
    {
      myGrid = new Grd_MaterialShortage(App, this, new BxLayoutConditions(2, true, 5, false), 27);

      AddButton(L.Close, UID_BUTTONCLOSE);

      base.InitializeComponent();
    }

    /// <summary>
    /// Base handling runs first. The form closes only in the after-action phase of a Close button
    /// press.
    /// </summary>
    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      base.ItemEvent_ItemPressed(eventData, bubbleEvent);
      if (!eventData.BeforeAction
          && (eventData.ItemUID == UID_BUTTONCLOSE))
        OnCloseButtonPressed();
    }

    /// <summary>
    /// The calculation starts only after base loading has completed.
    /// </summary>
    protected override void AfterLoadCompleted()
    {
      base.AfterLoadCompleted();
      CalculateMaterialShortage();

    }
    protected void OnCloseButtonPressed()
    {
      Close();
    }

    /// <summary>
    /// Runs on the worker thread. Both progress bars are sized for two steps and advanced once,
    /// after the service call; the finally block stops them whether the run succeeds or fails.
    /// </summary>
    private void Run_MissingPartsReportMaterialFlowThread()
    {
      try
      {
        App.StartSBOProgressBar(BxPPSLocalization.L.MaterialShortageDetection, 2, false);
        App.StartProgressBar(BxPPSLocalization.L.MaterialShortageDetection, 2);

        //Get Services

        BxPPSDataSets.BxPPSDataSet.ItemShortageReportDataTable shortageTable = App.ServiceManager.OpenBxPPSBSMRP().Run_MissingPartsReportMaterialFlow();
        
        App.IncrementSBOProgressBar(1);
        App.IncrementProgressBar();


       
        myGrid.FillGrid(shortageTable);

      }
      catch (Exception e)
      {
        // A ThreadAbortException is not reported. Exceptions from the handler itself are swallowed
        // so that nothing escapes the worker thread, where an unhandled exception would end the
        // process.
        try { if (!(e is System.Threading.ThreadAbortException)) App.HandleException(e); }
        catch (Exception) { }
      }
      finally
      {
        App.StopProgressBar();
        App.StopSBOProgressBar();
      }
    }
    protected void CalculateMaterialShortage()
    {
      System.Threading.Thread calculationThread = new System.Threading.Thread(Run_MissingPartsReportMaterialFlowThread);
      // Copies the caller's UI culture so that localized texts produced on the worker thread use
      // the form's language.
      calculationThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
      calculationThread.Start();
    }
    #endregion
  }
}
