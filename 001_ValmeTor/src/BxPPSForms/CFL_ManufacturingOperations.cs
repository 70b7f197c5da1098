using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// Selection list of manufacturing operations; the operation name serves as the returned code.
  /// </summary>
  public class CFL_ManufacturingOperations : BxCFLFormBase
  {
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.ManufacturingOperation.NameColumn; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        return new DataColumn[]
        {
          BxPPSDataSet.Me.ManufacturingOperation.NameColumn,
          BxPPSDataSet.Me.ManufacturingOperation.DescriptionTransColumn
        };
      }
    }

    public const string FORM_TYPE_CODE = "BXPPSClMOp";

    public CFL_ManufacturingOperations(BxApplication app, BxCFLContextBase context) 
      : this(app, context, null)
    {
    }

    /// <summary>
    /// The table given here is stored in the form parameters and listed by GetDataTable below
    /// instead of the query.
    /// </summary>
    public CFL_ManufacturingOperations(BxApplication app, BxCFLContextBase context, 
      BxPPSDataSet.ManufacturingOperationDataTable table)
      : base(app, context, FORM_TYPE_CODE, L.ListOfManufacturingOperations, null,
        new BxCFLFormParamsBase(null, null, table))
    {
    }

    /// <summary>
    /// A preset table is listed as it stands; otherwise the query takes no where clause, so every
    /// operation is listed.
    /// </summary>
    protected override System.Data.DataTable GetDataTable()
    {
      if (myCFLParams.DataTable != null)
        return myCFLParams.DataTable;
      return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule().
        ManufacturingOperationsQuery(((ValmeTor)App).DBConnectionParams);
    }
  }
}
