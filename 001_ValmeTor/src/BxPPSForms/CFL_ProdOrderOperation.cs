/*
 * Lets the user pick a production order operation by code. The text passed in at construction is
 * kept in CFL_ProdOrderOperationParams and given to the production-order module's query. The
 * object list that query returns is then copied into a fresh typed table for display.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  public class CFL_ProdOrderOperationParams : BxCFLFormParamsBase
  {
    protected string myCurrentText;
    public string CurrentText
    {
      get { return myCurrentText; }
    }

    /// <summary>
    /// Only CurrentText is added; the base where, order and table are passed through unchanged.
    /// </summary>
    public CFL_ProdOrderOperationParams(string where, string orderBy, 
      DataTable dataTable, string currentText)
      : base(where, orderBy, dataTable)
    {
      myCurrentText = currentText;
    }
  }

  public class CFL_ProdOrderOperation : BxCFLFormBase
  {
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.ProductionOrderOperation.CodeColumn; }
    }

    protected CFL_ProdOrderOperationParams CFLParams
    {
      get { return (CFL_ProdOrderOperationParams) myCFLParams; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        return new DataColumn[]
        {
          BxPPSDataSet.Me.ProductionOrderOperation.CodeColumn,
          BxPPSDataSet.Me.ProductionOrderOperation.NameColumn
        };
      }
    }

    public const string FORM_TYPE_CODE = "BXPPSCOP";

    /// <summary>
    /// Unlike the other lists here, this constructor takes ValmeTor rather than BxApplication. It
    /// sets where, order and table to null, so only the current text reaches the query.
    /// </summary>
    public CFL_ProdOrderOperation(ValmeTor app, BxCFLContextBase context, 
      string currentText) 
      : base(app, context, FORM_TYPE_CODE, L.ChooseProductionOrderOperation, null,
      new CFL_ProdOrderOperationParams(null, null, null, currentText))
    {
    }

    protected override System.Data.DataTable GetDataTable()
    {
      // A new empty table from the shared data set receives the rows, because the query returns an
      // object list rather than a table.
      BxPPSDataSet.ProductionOrderOperationDataTable table =
        BxPPSDataSet.Me.NewProductionOrderOperationDataTable();

      BxPPSDataObjectSet.ProductionOrderOperationObjectList list =
        ((ValmeTor)App).BLLModulesManager.GetProdOrderBLLModule()
        .ProdOrderOperationsQuery(((ValmeTor)App).DBConnectionParams, CFLParams.CurrentText);

      // Fills the table from the object list; the grid is given only the Code and Name columns
      // through myColumns.
      list.SaveToDataTableWithAllProperties(table);

      return table;
    }
  }

}
