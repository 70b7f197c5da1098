/*
 * Lists non-canceled purchase orders by document number. CFL_PuOParams carries an open-only flag,
 * a from-BX flag, a supplier code and a series alongside the base where, order and table. The
 * seven constructors each fill a different subset of these and pass fixed defaults for the rest.
 * GetDataTable always runs the production-order module's purchase order query with these values.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// All values are set in the constructor and exposed only through get-only properties.
  /// </summary>
  public class CFL_PuOParams : BxCFLFormParamsBase
  {
    protected bool myOnlyOpen;
    protected bool myOnlyFromBX;
    protected string mySupplierCode;
    protected int mySeries;

    public bool OnlyOpen
    {
      get { return myOnlyOpen; }
    }

    public bool OnlyFromBX
    {
      get { return myOnlyFromBX; }
    }

    public string SupplierCode
    {
      get { return mySupplierCode; }
    }

    public int Series
    {
      get { return mySeries; }
    }

    public CFL_PuOParams(string where, string orderBy,
      DataTable dataTable, bool onlyOpen, bool onlyFromBX,
      string supplierCode, int series) : base(where, orderBy, dataTable)
    {
      myOnlyOpen = onlyOpen;
      myOnlyFromBX = onlyFromBX;
      mySupplierCode = supplierCode;
      mySeries = series;
    }
  }

  public class CFL_PurchaseOrderForDocNum : BxCFLFormBase
  {
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.PurchaseOrders.DocNumSBOColumn; }
    }

    protected CFL_PuOParams CFLParams
    {
      get { return (CFL_PuOParams)myCFLParams; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        return new DataColumn[]
        {
          BxPPSDataSet.Me.PurchaseOrders.DocNumSBOColumn,
          BxPPSDataSet.Me.PurchaseOrders.DocDateSBOColumn,
          BxPPSDataSet.Me.PurchaseOrders.CardNameSBOColumn,
          BxPPSDataSet.Me.PurchaseOrders.CommentsSBOColumn,
          BxPPSDataSet.Me.PurchaseOrders.DocDueDateSBOColumn
        };
      }
    }

    public const string FORM_TYPE_CODE = "BXPPSCFLPU";

    public CFL_PurchaseOrderForDocNum(BxApplication app, BxCFLContextBase context,
      string where)
      : this(app, context, where, null)
    {
    }

    /// <summary>
    /// Overloads that take no series pass BxCoreUtility.NULL_Int for it.
    /// </summary>
    public CFL_PurchaseOrderForDocNum(BxApplication app, BxCFLContextBase context,
      string where, BxPPSDataSet.PurchaseOrdersDataTable purchaseOrderTable)
      : this(app, context, where, purchaseOrderTable, BxCoreUtility.NULL_Int)
    { }

    /// <summary>
    /// On this path both flags are false and the supplier code is null; only the where clause,
    /// table and series come from the caller.
    /// </summary>
    public CFL_PurchaseOrderForDocNum(BxApplication app, BxCFLContextBase context,
      string where, BxPPSDataSet.PurchaseOrdersDataTable purchaseOrderTable, int series)
      : base(app, context, FORM_TYPE_CODE, L.ListOfPurchaseOrders, null,
      new CFL_PuOParams(where, null, purchaseOrderTable, false, false, null, series))
    {
    }

    /// <summary>
    /// Takes a where clause plus open-only and supplier filters, while the from-BX flag is always
    /// false here.
    /// </summary>
    public CFL_PurchaseOrderForDocNum(BxApplication app, BxCFLContextBase context,
      string where, bool onlyOpen, string supplierCode, int series)
      : base(app, context, FORM_TYPE_CODE, L.ListOfPurchaseOrders, null,
      new CFL_PuOParams(where, null, null, onlyOpen, false, supplierCode, series))
    {
    }

    /// <summary>
    /// Chains to the flag overload with both flags false, no supplier code, and NULL_Int as the
    /// series.
    /// </summary>
    public CFL_PurchaseOrderForDocNum(BxApplication app, BxCFLContextBase context)
      : this(app, context, false, false, null)
    { }

    public CFL_PurchaseOrderForDocNum(BxApplication app, BxCFLContextBase context,
      bool onlyOpen, bool onlyFromBX, string supplierCode)
      : this(app, context, onlyOpen, onlyFromBX, supplierCode, BxCoreUtility.NULL_Int)
    {}

    /// <summary>
    /// The where clause is null on this path, so the caller's filtering comes only from the flags,
    /// the supplier code and the series.
    /// </summary>
    public CFL_PurchaseOrderForDocNum(BxApplication app, BxCFLContextBase context,
      bool onlyOpen, bool onlyFromBX, string supplierCode, int series)
      : base(app, context, FORM_TYPE_CODE, L.ListOfPurchaseOrders, null,
      new CFL_PuOParams(null, null, null, onlyOpen, onlyFromBX, supplierCode, series))
    {
    }

    /// <summary>
    /// Passes the where clause, both flags, the supplier code and the series to
    /// PurchaseOrdersQueryNonCanceled; the sort order is not passed.
    /// </summary>
    protected override System.Data.DataTable GetDataTable()
    {
      return ((ValmeTor)App).BLLModulesManager.GetProdOrderBLLModule().PurchaseOrdersQueryNonCanceled(
        ((ValmeTor)App).DBConnectionParams, CFLParams.Where, CFLParams.OnlyOpen, CFLParams.OnlyFromBX,
        CFLParams.SupplierCode, CFLParams.Series);
    }
  }

}
