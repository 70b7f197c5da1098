/*
 * Shows, for one item, the production orders waiting on its material in a read-only grid, below
 * disabled fields holding the item's code and name. The constructor stores the item code and calls
 * RefreshData, which loads the item and its report rows through the BLL modules and copies them
 * cell by cell into the grid's data table.
 */
using System;
using BxLib;
using BxLibCore;
using SAPbouiCOM;
using ValmeTor.UISupport;

using BxPPSLocalization;
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms
{
  public class Frm_MaterialWaiters : BxFormUI
  {
    #region Konstanten.

    public const string FORM_TYPE_CODE = "BXPPSMaWa";
    public const string UID_OutsourceGrid = "MaWaGRD";
    #endregion

    #region Initialisierung.

    /// <summary>
    /// Initializes a new instance of the <see cref="Frm_MaterialWaiters"/> class.
    /// </summary>
    public Frm_MaterialWaiters(BxApplication app, string itemCode)
      : base(app, BxFormBorderStyle.fbs_Fixed, FORM_TYPE_CODE, L.ProductionMaterialRequirements, 800, 600, BxFormMode.fm_UPDATE_MODE)
    {
      FormMode = BxFormMode.fm_ADD_MODE;
      // Must be set before RefreshData, which queries by this code.
      myItemCode = itemCode;

      // RefreshData uses the grid and labeled items that InitializeComponent creates.
      RefreshData();
    }
    #endregion

    #region Properties (Eigenschaften).
    public new ValmeTor App
    {
      get { return (ValmeTor)base.App; }
    }

    protected BxPPSGridDA myMaterialWaitersGrid;
    protected string myItemCode;

    protected BxLabeledItem myItemCodeItem;
    protected BxLabeledItem myItemNameItem;
    #endregion
    #region Event Handling

    /// <summary>
    /// Grid columns are added in the order 0 to 6 that RefreshData uses for its cells, so any
    /// reordering here needs the same change there.
    /// </summary>
    public override void InitializeComponent()
    {
      BxItemBox myItemBox = new BxItemBox(App, this, new BxLayoutConditions(1,true,5,false));
      myItemCodeItem = myItemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.Items.ItemCodeSBOColumn, 2, BxLinkedObject.lf_Items);
      myItemCodeItem.DataEntryItem.AffectsFormMode = false;
      myItemCodeItem.Enable = false;
      myItemNameItem = myItemBox.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.Items.ItemNameSBOColumn);
      myItemNameItem.DataEntryItem.AffectsFormMode = false;
      myItemNameItem.Enable = false;


      myMaterialWaitersGrid = new BxPPSGridDA(App, this,new BxLayoutConditions(2, true, 1, false),UID_OutsourceGrid, 31);

      BxPPSDataSets.BxPPSDataSet.MaterialWaitersReportDataTable c = BxPPSDataSet.Me.MaterialWaitersReport;
      myMaterialWaitersGrid.AddColumnForDataColumnProdOrderDocNum(c.ProductionOrderDocNumTransColumn, BxPPSProdOrderDocNumFilter.tp_AllOpen).Editable = false;
      myMaterialWaitersGrid.AddColumnForDataColumn(c.ProductionOrderDocLineTransColumn).Editable = false;
      myMaterialWaitersGrid.AddColumnForDataColumn(c.OperationBeginDateTransColumn).Editable = false;
      myMaterialWaitersGrid.AddColumnForDataColumn(c.OperationBeginTimeTransColumn).Editable = false;
      myMaterialWaitersGrid.AddColumnForDataColumn(c.ProdOrderBeginDateTransColumn).Editable = false;
      myMaterialWaitersGrid.AddColumnForDataColumn(c.ProdOrderBeginTimeTransColumn).Editable = false;
      myMaterialWaitersGrid.AddColumnForDataColumn(c.QuantityTransColumn).Editable = false;


      AddOKButton();

      base.InitializeComponent();
    }
    /// <summary>
    /// Artikeldaten laden und die auf Material wartenden Aufträge im Grid anzeigen
    /// </summary>
    private void RefreshData()
    {
      try
      {
        // Freezing holds off redraw while cells are filled, and the finally block unfreezes even
        // if a lookup throws.
        this.Freeze();

        BxPPSDataSets.BxPPSDataSet.ItemsRow Item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myItemCode);

        // An unknown item code leaves the fields and grid unfilled.
        if (Item != null)
        {
          SetUDSStringValue(myItemCodeItem, Item.ItemCodeSBO);
          SetUDSStringValue(myItemNameItem, Item.ItemNameSBO);

          SBODataTable gridData = myMaterialWaitersGrid.GetDataTableData();

          BxPPSDataSets.BxPPSDataSet.MaterialWaitersReportDataTable reportTable = App.BLLModulesManager.GetBLLModule().MaterialWaitersQueryByItemCode(App.DBConnectionParams, myItemCode);
          // Rows are preallocated for the report count and i starts at 0, so with three report
          // rows the cells go to rows 0, 1 and 2.
          gridData.InitRows(reportTable.Rows.Count);
          int i = 0;

          foreach (BxPPSDataSets.BxPPSDataSet.MaterialWaitersReportRow aReportRow in reportTable.Rows)
          {          
            gridData.AddCell(i, 0, BxCoreUtility.GetNormalizedColumnName(reportTable.ProductionOrderDocNumTransColumn), BxCoreUtility.IntToString(aReportRow.ProductionOrderDocNumTrans));
            gridData.AddCell(i, 1, BxCoreUtility.GetNormalizedColumnName(reportTable.ProductionOrderDocLineTransColumn), BxCoreUtility.ToString(aReportRow.ProductionOrderDocLineTrans));
            gridData.AddCell(i, 2, BxCoreUtility.GetNormalizedColumnName(reportTable.OperationBeginDateTransColumn), BxCoreUtility.ToString(aReportRow.OperationBeginDateTrans));
            // Times are written in their display format; the other values use BxCoreUtility string
            // conversions.
            gridData.AddCell(i, 3, BxCoreUtility.GetNormalizedColumnName(reportTable.OperationBeginTimeTransColumn), aReportRow.OperationBeginTimeTrans.SBODisplayFormat);
            gridData.AddCell(i, 4, BxCoreUtility.GetNormalizedColumnName(reportTable.ProdOrderBeginDateTransColumn), BxCoreUtility.ToString(aReportRow.ProdOrderBeginDateTrans));
            gridData.AddCell(i, 5, BxCoreUtility.GetNormalizedColumnName(reportTable.ProdOrderBeginTimeTransColumn), aReportRow.ProdOrderBeginTimeTrans.SBODisplayFormat);
            gridData.AddCell(i, 6, BxCoreUtility.GetNormalizedColumnName(reportTable.QuantityTransColumn), BxCoreUtility.ToString(aReportRow.QuantityTrans));
            i++;
          }

          // The filled data table is written back to the grid, and the columns are then resized to
          // fit.
          myMaterialWaitersGrid.SetDataTableData(gridData);
          myMaterialWaitersGrid.AutoResizeColumnsAndSetRowHeadersWidth();
        }
      }
      finally
      {
        this.UnFreeze();
      }
    }

    #endregion

  }
}
