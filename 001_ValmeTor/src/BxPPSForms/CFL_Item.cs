/*
 * Lists items for choosing by item code. Both an optional where clause and an operation flag go to
 * the master-data items query. CFL_ItemParams extends the base parameters with that flag so
 * GetDataTable can read it back.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// The flag is set in the constructor and exposed only through a get-only property.
  /// </summary>
  public class CFL_ItemParams : BxCFLFormParamsBase
  {
    protected bool myIsOperation;
    public bool IsOperation
    {
      get { return myIsOperation; }
    }

    public CFL_ItemParams(string where, string orderBy, 
      DataTable dataTable, bool isOperation)
      : base(where, orderBy, dataTable)
    {
      myIsOperation = isOperation;
    }

  }

  public class CFL_Item : BxCFLFormBase
  {
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.Items.ItemCodeSBOColumn; }
    }

    /// <summary>
    /// Downcasts the stored parameters; the cast holds because both constructors of this form build
    /// a CFL_ItemParams.
    /// </summary>
    protected CFL_ItemParams CFLParams
    {
      get { return (CFL_ItemParams)myCFLParams; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        return new DataColumn[]
        {
          BxPPSDataSet.Me.Items.ItemCodeSBOColumn,
          BxPPSDataSet.Me.Items.ItemNameSBOColumn,
          BxPPSDataSet.Me.Items.QuantityOnStockSBOColumn
        };
      }
    }

    public const string FORM_TYPE_CODE = "BXPPSCFLIT";

    public CFL_Item(BxApplication app, BxCFLContextBase context, 
      bool isOperation)
      : this(app, context, isOperation, null)
    {
    }

    public CFL_Item(BxApplication app, BxCFLContextBase context, 
      bool isOperation, string where)
      : base(app, context, FORM_TYPE_CODE, L.ListOfItems, null,
      new CFL_ItemParams(where, null, null, isOperation))
    {
    }

    /// <summary>
    /// The operation flag and the where clause both go to ItemsQuery; how the flag narrows the
    /// items is decided by that query.
    /// </summary>
    protected override System.Data.DataTable GetDataTable()
    {
      return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule().
        ItemsQuery(((ValmeTor)App).DBConnectionParams, CFLParams.IsOperation,
        CFLParams.Where);
    }
  }
}
