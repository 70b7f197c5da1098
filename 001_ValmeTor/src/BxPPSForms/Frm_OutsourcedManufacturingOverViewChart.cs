/*
 * Shows outsourced manufacturing progress as a bubble chart: one X position per distinct operation
 * code, one series per supplier name, and a Y value that measures received plus on-order quantity
 * against the planned quantity. The constructor loads the chart once, and the Refresh button
 * reloads it. Each load rebuilds the chart definition from scratch, queries the purchase order
 * line extensions, and renders the result into the chart control created in InitializeComponent.
 */
using BxLib;
using BxPPSLocalization;
using BxPPSDataSets;
using BxDALInterfaces;
using SAPbouiCOM;
using BxLibCore;
using System.Drawing;
using BxPPSDataSets.DSBxPPSDataSetTableAdapters;
using ValmeTor.UISupport;
using TxLocalization;
using BxPPSBOImplementations;
using BxPPSBOImplementations.TxBOImplementations;
using BxDALforADONET.BxDALforADONET_BxPPSDataSet;
using BxPPSDALModules.DALInterfaces;
using BxDALforSBODIAPI;
using BxPPSDataSets.DSTxDataSetTableAdapters;

namespace ValmeTor.BxPPSForms
{
  public class Frm_OutsourcedManufacturingOverViewChart: BxPPSForm
  {
    public const string FORM_TYPE_CODE = "BXPPSOMC";
    public const string UID_CHART = "BxCHOMO";
    public const string UID_BUTTON_REFRESH = "BxRFRSH";

    /// <summary>
    /// Chart control created in InitializeComponent; RefreshData renders into it.
    /// </summary>
    protected TxChart myChart;

    public Frm_OutsourcedManufacturingOverViewChart(BxApplication app)
      : base(app, FORM_TYPE_CODE, L.OutsourcedManufacturingOverviewChart, 800, 550,
      2, null, null)
    {
      RefreshData();
    } // Frm_OutsourcedManufacturingOverViewChart

    public override void InitializeComponent()
    {
      myChart = new TxChart(App, this, new BxLayoutConditions(colSpan: 2, newRow: true, rowSpan: 5), UID_CHART, FORM_NormalWidth, 520);
      AddButton(L.Refresh, UID_BUTTON_REFRESH);
      AddCancelButton();
      base.InitializeComponent();
    }

    public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
    {
      // Reloads only in the after-action phase of the Refresh button press.
      if ((!eventData.BeforeAction) && (eventData.ItemUID == UID_BUTTON_REFRESH))
      {
        RefreshData();
      }
      base.ItemEvent_ItemPressed(eventData, bubbleEvent);
    } // ItemEvent_ItemPressed

    protected void RefreshData()
    {
      TxChart_Bubble chartData = null;
      bool debugging = BxResourceManagerSet.Me.Debugging;

      chartData = new TxChart_Bubble(base.App, L.OutsourcedManufacturingOverview, "",
        L.OperationCode, L.QuantityReceivedPerQuantityPlanned, TxChartPalette.Default_green_yellow_red_black,
        "OutsourcedManufacturingOverview");
      chartData.ShowXAxisValues = false;
      // Fixes the Y scale at 0 to 100 so the trend lines at 50 and 100 stay in view.
      chartData.SetDivLines(0, 100, 2);
      chartData.AddTrendLine(50, L.Purchased, Color.Orange, false, 1, 100);
      chartData.AddTrendLine(100, L.Received, Color.Green, false, 1, 100);

      BxPPSDataSet.PurchaseOrderLineExtensionDataTable dt = App.BLLModulesManager.GetBLLModule().PurchaseOrderLineExtensionQueryOutsourcedManufacturingOverview(App.DBConnectionParams);
      // With no rows the previous chart is left as it was and only a message is shown.
      if (dt.Count == 0)
      {
        App.ShowBlueText(L.NoData);
      }
      else
      {
        // Numbers each distinct operation code 1, 2, 3… in the order it first appears; these
        // numbers become the X positions of the categories.
        BxDictionary<string, decimal> operationsCodes = new BxDictionary<string, decimal>();
        decimal operationIdAsDecimal = decimal.One;
        foreach (BxPPSDataSet.PurchaseOrderLineExtensionRow r in dt)
        {
          if (!operationsCodes.ContainsKey(r.OperationCode))
          {
            operationsCodes.Add(r.OperationCode, operationIdAsDecimal);
            chartData.AddCategory(r.OperationCode, operationIdAsDecimal);
            operationIdAsDecimal += decimal.One;
          } // if
        } // foreach

        foreach (BxPPSDataSet.PurchaseOrderLineExtensionRow r in dt)
        {
          // Skips rows with zero planned quantity, since it is the divisor below.
          if (r.PlannedQuantityTrans != decimal.Zero)
          {
            if (!chartData.ContainsDataSet(r.SupplierNameTrans))
            {
              chartData.AddDataSet(r.SupplierNameTrans, false);
            } // if
            string toolTip = L.OutsourcedManufacturingOverviewChartToolTipFormat(
              r.OperationCode, r.Supplier, r.QuantityReceived, r.PlannedQuantityTrans
              );
            // Example: received 40, on order 10, planned 25 gives 100*(40+10)/(25*2) = 100, which
            // lands on the Received line.
            chartData.AddValue(r.SupplierNameTrans, operationsCodes[r.OperationCode],
              100*(r.QuantityReceived + r.QuantityOnOrder) / (r.PlannedQuantityTrans*2), r.PlannedQuantityTrans,
              toolTip);
          } // if
        } // foreach

        myChart.Render(chartData);
      } // if
    }
  }
}
