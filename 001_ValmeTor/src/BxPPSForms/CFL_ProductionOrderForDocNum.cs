/*
 * Lists production orders by document number. CFL_PrOParams adds a released-only flag and a series
 * to the base where, order and table. The constructors chain down to the six-argument one,
 * defaulting the flag to false and the where and table to null. GetDataTable returns a preset
 * table if one was given. Otherwise it runs the production-order query with those parameters and
 * replaces null origin numbers with zero before returning.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// Holds the released-only flag and series given to its constructor, exposed through get-only
  /// properties.
  /// </summary>
  public class CFL_PrOParams : BxCFLFormParamsBase
  {
    protected bool myOnlyReleased;
    protected int mySeries;

    public bool OnlyReleased
    {
      get { return myOnlyReleased; }
    }

    public int Series
    {
      get { return mySeries; }
    }

    public CFL_PrOParams(string where, string orderBy,
      DataTable dataTable, bool onlyReleased, int series)
      : base(where, orderBy, dataTable)
    {
      myOnlyReleased = onlyReleased;
      mySeries = series;
    }

  }

  public class CFL_ProductionOrderForDocNum : BxCFLFormBase
  {
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn; }
    }

    protected CFL_PrOParams CFLParams
    {
      get { return (CFL_PrOParams)myCFLParams; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        return new DataColumn[]
        {
          BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn,
          BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn,
          BxPPSDataSet.Me.ProductionOrders.ItemNameTransColumn,
          BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn,
          BxPPSDataSet.Me.ProductionOrders.OrderDateSBOColumn,
          BxPPSDataSet.Me.ProductionOrders.CustomerCodeSBOColumn,
          BxPPSDataSet.Me.ProductionOrders.OriginNumberSBOColumn,
          BxPPSDataSet.Me.ProductionOrders.CardCodeColumn,
          BxPPSDataSet.Me.ProductionOrders.ProductionOrderTypeSBOColumn
        };
      }
    }

    /// <summary>
    /// Calls the base first so the grid columns exist before the origin number column's caption is
    /// replaced with the sales order label.
    /// </summary>
    protected override void AfterCreateCFLGridColumns()
    {
      base.AfterCreateCFLGridColumns();
      myGrid.Column(BxPPSDataSet.Me.ProductionOrders.OriginNumberSBOColumn).Caption =
        L.SalesOrder;
    }

    public const string FORM_TYPE_CODE = "BXPPSCFLPO";

    /// <summary>
    /// Chains to the bool overload with onlyReleased false, which reaches the full constructor with
    /// where and table null.
    /// </summary>
    public CFL_ProductionOrderForDocNum(BxApplication app, BxCFLContextBase context, int series)
      : this(app, context, false, series) { }

    /// <summary>
    /// Keeps onlyReleased false while passing the caller's where clause on.
    /// </summary>
    public CFL_ProductionOrderForDocNum(BxApplication app, BxCFLContextBase context,
      string where, int series)
      : this(app, context, false, where, series)
    {      
    }

    public CFL_ProductionOrderForDocNum(BxApplication app, BxCFLContextBase context,
      bool onlyReleased, int series)
      : this(app, context, onlyReleased, null, series)
    {      
    }

    public CFL_ProductionOrderForDocNum(BxApplication app, BxCFLContextBase context,
      bool onlyReleased, string where, int series)
      : this(app, context, onlyReleased, where, null, series)
    {      
    }

    /// <summary>
    /// The preset table, where clause, flag and series all land in one CFL_PrOParams; the sort
    /// order is always null.
    /// </summary>
    public CFL_ProductionOrderForDocNum(BxApplication app, BxCFLContextBase context,
      bool onlyReleased, string where, BxPPSDataSet.ProductionOrdersDataTable prodOrderTable,
      int series)
      : base(app, context, FORM_TYPE_CODE, L.ListOfProductionOrder, null,
      new CFL_PrOParams(where, null, prodOrderTable, onlyReleased, series)) 
    {
    }

    protected override System.Data.DataTable GetDataTable()
    {
      // A preset table is returned as is, so its null origin numbers are not replaced and the
      // flag, where clause and series are not applied.
      if (CFLParams.DataTable != null)
        return CFLParams.DataTable;

      BxPPSDataSet.ProductionOrdersDataTable table = ((ValmeTor)App).BLLModulesManager.GetProdOrderBLLModule().
        ProdOrdersQueryForCFL(((ValmeTor)App).DBConnectionParams, CFLParams.OnlyReleased, 
        CFLParams.Where, CFLParams.Series);

      // Sets each null origin number to 0 so every queried row holds a value in that column; for
      // example, a row with no origin number ends up holding 0 under the sales order caption.
      foreach (BxPPSDataSet.ProductionOrdersRow row in table)
      {
        if (row.IsOriginNumberSBONull())
        {
          row.OriginNumberSBO = 0;
        }
      }

      return table;
    }
  }

}
