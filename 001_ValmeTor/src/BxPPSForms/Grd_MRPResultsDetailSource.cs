/*
 * Grid listing the MRP resource plan entries behind one result, one row per entry, with
 * recommended orders optionally hidden. Load sizes the grid, then LoadRow fills each row: it maps
 * the resource type to a label and a source number, shows demand-type quantities as negative, and
 * records which document type the Source link opens. Production-order rows whose DocEntry is in
 * the parent form's error set get an error icon, and their DocEntry is kept for lookup by row.
 * ItemEvent_MatrixLinkPressed reads the recorded document type and the Source cell to open the
 * linked document.
 */
using System;
using System.Collections.Generic;
using BxPPSDataSets;
using BxPPSLocalization;
using BxLib;
using BxLibCore;
using SAPbouiCOM;
using BxPPSDataSets.DSBxPPSDataSetTableAdapters;
using BxPPSBLLModules.BLLInterfaces;
using BxDALforADONET.BxDALforADONET_BxPPSDataSet;
using ValmeTor.UISupport;
using BxDALforSBODIAPI;
using BxDALInterfaces;
using TxDataSets;
using SAPbobsCOM;
using ValmeTor.BxPPSForms;
using BxPPSDataSets.DSTxDataSetTableAdapters;

namespace ValmeTor.BxPPSForms
{
  public class Grd_MRPResultsDetailSource : BxGridDA
  {
    public const string UID = "GPXGrd";
    protected const string UID_RESTYPE = "RTYP";
    protected const string UID_SOURCE = "RDOC";

    internal const string UID_COL_StatusPicture = "RSTPC";

    /// <summary>
    /// Maps grid row index to the document type its Source link opens; rebuilt on every Load.
    /// </summary>
    protected BxDictionary<int, BxPPSFormCommon.OpenDocumentTypes> myRowLinkDocType;

    protected BxGridColumn myStatusPictureColumn;

    /// <summary>
    /// Grid row index to production order DocEntry, kept only for rows that show the error icon.
    /// </summary>
    protected BxDictionary<int, int> myRowHavingProductionOrderDocEntry = new BxDictionary<int, int>();

    public Grd_MRPResultsDetailSource(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows)
      : base(app, parent, layoutConditions, uid, rows, false, null)
    {
    }

    /// <summary>
    /// Returns BxCoreUtility.NULL_Int when the row has no flagged production order.
    /// </summary>
    public int GetErrorProductionOrderDocEntryForRowIfExists(int row)
    {
      if (myRowHavingProductionOrderDocEntry.ContainsKey(row))
        return myRowHavingProductionOrderDocEntry[row];
      else
        return BxCoreUtility.NULL_Int;
    }

    public override void InitializeComponent()
    {
      AddColumn(L.Source, UID_SOURCE, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 20, BoLinkedObject.lf_Items);
      this.myStatusPictureColumn = AddColumn(L.PictureColumnHeader, Grd_MRPResultsDetailSource.UID_COL_StatusPicture, BoGridColumnType.gct_Picture, BoFieldsType.ft_AlphaNumeric, 100, BoLinkedObject.lf_None);
      this.myStatusPictureColumn.Editable = false;
      AddColumn(L.Type, UID_RESTYPE, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 100, BoLinkedObject.lf_None);
      AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.DueDateColumn, BoLinkedObject.lf_None);
      AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.DueTimeColumn, BoLinkedObject.lf_None);
      AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.QuantityColumn, BoLinkedObject.lf_None);
      AddColumnForDataColumn(BxPPSDataSet.Me.MRPResourcePlan.WarehouseCodeColumn, BoLinkedObject.lf_None);
      DisableColumns();
      base.InitializeComponent();
    }

    public void DisableColumns()
    {
      // Makes every column read-only, including the ones added just before this call.
      for (int r = 0; r < this.ColumnCount; r++)
      {
        Column(r).Editable = false;
      }
    }

    protected void LoadRow(BxPPSDataSet.MRPResourcePlanRow rpRow, SBODataTable dtable, int idx)
    {
      bool qPositive;
      string stDoc;
      string stDocNumber;
      // Stays None for types that have no document to open; a link press on such a row shows a
      // message instead of opening anything.
      BxPPSFormCommon.OpenDocumentTypes docType = BxPPSFormCommon.OpenDocumentTypes.None;
      // Rows that came from an MRP recommendation have no real document, so they show the main
      // product code or nothing instead of a document number.
      bool simulatedOrder = rpRow.OrderOrigin == BxPPSDataSet.VVOrderOriginEnum.MRP_recommendation;
      qPositive = true;
      switch (rpRow.MRPResourceType)
      {
        case BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrderComponent:
          qPositive = true;
          if (simulatedOrder)
          {
            stDoc = L.MRPRecommendedProductionByProductFormat(rpRow.DocEntry.ToString(), rpRow.DocLine.ToString());
            stDocNumber = rpRow.MainProductCode;
          }
          else
          {
            stDoc = L.ProductionOrderByProductFormat(rpRow.DocLine.ToString());
            stDocNumber = rpRow.DocNumber.ToString();
            docType = BxPPSFormCommon.OpenDocumentTypes.ProductionOrder;
          }
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrder:
          qPositive = true;
          if (simulatedOrder)
          {
            stDoc = L.MRPRecommendedProductionFormat(rpRow.DocEntry.ToString());
            stDocNumber = rpRow.MainProductCode;
          }
          else
          {
            stDoc = L.ProductionOrder;
            stDocNumber = rpRow.DocNumber.ToString();
            docType = BxPPSFormCommon.OpenDocumentTypes.ProductionOrder;
          }
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.PurchaseOrder:
          qPositive = true;
          if (simulatedOrder)
          {
            stDoc = L.MRPRecommendedPurchase;
            stDocNumber = "";
          }
          else
          {
            stDoc = L.PurchaseOrder;
            stDocNumber = rpRow.DocNumber.ToString();
            docType = BxPPSFormCommon.OpenDocumentTypes.PurchaseOrder;
          }
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.TPurchaseInvoiceOpen:
          qPositive = true;
          stDoc = L.APReserveInvoice;
          stDocNumber = rpRow.DocNumber.ToString();
          docType = BxPPSFormCommon.OpenDocumentTypes.APReserveInvoice;
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.TCategoryComplexDemandSupply:
          qPositive = true;
          stDoc = L.SalesTreeBalancing;
          stDocNumber = "";
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.Stock:
          qPositive = true;
          stDoc = L.Stock;
          stDocNumber = "";
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.Forecast:
          // From here on the types are demands, so qPositive is false and their quantity is shown
          // negated.
          qPositive = false;
          stDoc = L.Forecast;
          stDocNumber = rpRow.ForecastCode;
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.MinimalStockLevel:
          qPositive = false;
          stDoc = L.MinimalStockLevel;
          stDocNumber = "";
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.TSalesInvoiceOpen:
          qPositive = false;
          stDoc = L.ARReserveInvoice;
          stDocNumber = rpRow.DocNumber.ToString();
          docType = BxPPSFormCommon.OpenDocumentTypes.ARReserveInvoice;
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.TSalesOrderOpen:
          qPositive = false;
          stDoc = L.SalesOrder;
          stDocNumber = rpRow.DocNumber.ToString();
          docType = BxPPSFormCommon.OpenDocumentTypes.SalesOrder;
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.SafetyStockDemand:
          qPositive = false;
          stDoc = L.RequiredStockLevel;
          stDocNumber = "";
          break;
        case BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrder1:
          qPositive = false;
          if (simulatedOrder)
          {
            stDoc = L.MRPRecommendedProduction2Format(rpRow.DocEntry.ToString(), rpRow.DocLine.ToString());
            stDocNumber = rpRow.MainProductCode;
          }
          else
          {
            stDoc = L.ProductionOrder1Format(rpRow.DocLine.ToString());
            stDocNumber = rpRow.DocNumber.ToString();
            docType = BxPPSFormCommon.OpenDocumentTypes.ProductionOrder;
          }
          break;
        default:
          // Any resource type not listed stops the whole Load with an exception.
          throw new Exception(L.UnsupportedResourceTypeFormat(rpRow.MRPResourceType));
      }

      // Add throws on a duplicate key; Load recreates the dictionary so each index is added once.
      myRowLinkDocType.Add(idx, docType);
      dtable.SetValueString(idx, UID_SOURCE, stDocNumber);
      dtable.SetValueString(idx, UID_RESTYPE, stDoc);
      dtable.SetValueDate(idx, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.DueDateColumn), 
        rpRow.DueDate);
      dtable.SetValueTime(idx, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.DueTimeColumn), 
        rpRow.DueTime);
      dtable.SetValueString(idx, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.WarehouseCodeColumn), 
        rpRow.WarehouseCode);
      decimal qVal;
      qVal = rpRow.Quantity;
      // Example: a sales order row with Quantity 5 is written as -5, while a purchase order row
      // with 5 stays 5.
      if (!qPositive)
        qVal = -qVal;                          
      dtable.SetValueDecimal(idx, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MRPResourcePlan.QuantityColumn), qVal);

      // Only the three production order types are checked against the parent's error DocEntries;
      // this relies on the parent being Frm_MPRResultsDetail.
      if ((rpRow.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrder 
        || rpRow.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrder1        
        || rpRow.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrderComponent)
      && ((Frm_MPRResultsDetail)ParentForm).ProdOrderErrorDocEntries.Contains( rpRow.DocEntry ))
      {
        dtable.SetValueString(idx, myStatusPictureColumn.UniqueID, ErrorIconPath);
        myRowHavingProductionOrderDocEntry.Add(idx, rpRow.DocEntry);
      }
    }

    protected string ErrorIconPath
    {
      get
      {
        // Builds the full image path from the error icon path that the BLL module holds.
        return BxUtility.PathGetFullBxImagePath(base.App.DICompany._DICompany, ((ValmeTor)base.App).BLLModulesManager.GetBLLModule().PICPATH_ErrorIcon);
      } // get
    }

    protected BxPPSFormUI GetBxForm()
    {
      return (base.GetBxForm() as BxPPSFormUI);
    }

    public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData,
    BxBubbleEvent bubbleEvent)
    {
      // Acts in the before-action phase on Source cells of real rows (Row >= 0).
      if ((eventData.BeforeAction)
      && (eventData.ColUID == UID_SOURCE)
      && (eventData.Row >= 0))
      {
        BxPPSFormCommon.OpenDocumentTypes docType = myRowLinkDocType[eventData.Row];
        if (docType == BxPPSFormCommon.OpenDocumentTypes.None)
        {
          App.ShowBlueText(L.NotPossibleToLoadThisTypeOfDocument);
        }
        else
        {
          // For linkable rows the Source cell holds DocNumber, so it parses as the document
          // number.
          int docNumber = GetValueInt(UID_SOURCE, eventData.Row);
          GetBxForm().Common.OpenDocumentFormByDocNumber(docType, docNumber);
        } // else
        // Setting the bubble event to false stops the grid's default item link from running after
        // the custom handling.
        bubbleEvent.Value = false;
      } // if
      base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
    } // ItemEvent_MatrixLinkPressed

    public void Load(List<BxPPSDataSet.MRPResourcePlanRow> rpRows, bool showRecommendations)
    {
      // Resets both row maps so indexes from an earlier load cannot leak into this one.
      myRowLinkDocType = new BxDictionary<int,BxPPSFormCommon.OpenDocumentTypes>();
      myRowHavingProductionOrderDocEntry = new BxDictionary<int, int>();
      int rows = 0;
      // The first pass only counts rows, so InitRows can size the grid before it is filled.
      foreach (BxPPSDataSet.MRPResourcePlanRow rpRow in rpRows)
      {
        if (rpRow.OrderOrigin == BxPPSDataSet.VVOrderOriginEnum.MRP_recommendation && !showRecommendations)
          continue;
        rows++;
      }

      this.InitRows(rows);
      SBODataTable dtable = GetDataTableData();
      int idx = 0;

      // Applies the same filter as the counting pass, so idx runs from 0 to rows-1 and matches the
      // grid row indexes that the row maps use.
      foreach (BxPPSDataSet.MRPResourcePlanRow rpRow in rpRows)
      {
        if (rpRow.OrderOrigin == BxPPSDataSet.VVOrderOriginEnum.MRP_recommendation && !showRecommendations)
          continue;
        LoadRow(rpRow, dtable, idx);
        idx++;
      }
      SetDataTableData(dtable);

      // Sizes the columns after the data is set so they fit the loaded contents.
      AutoResizeColumnsAndSetRowHeadersWidth();
    }
  }
}
