/*
 * Lists reason codes for choosing by code, either from a table supplied by the caller or from the
 * module's reason code query. The form title depends on whether the context has a client.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  public class CFL_Reason : BxCFLFormBase
  {
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.ReasonCodes.CodeColumn; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        return new DataColumn[] {
          BxPPSDataSet.Me.ReasonCodes.CodeColumn,
          BxPPSDataSet.Me.ReasonCodes.NameColumn };
      }
    }

    public const string FORM_TYPE_CODE = "BXPPSCFLRE";

    /// <summary>
    /// Chains with a null table, so GetDataTable falls back to the query.
    /// </summary>
    public CFL_Reason(BxApplication app, BxCFLContextBase context)
      : this(app, context, (BxPPSDataSet.ReasonCodesDataTable)null)
    {
    }

    /// <summary>
    /// With a client in the context, the title is the choose-reason label, otherwise the
    /// list-of-reasons label. Context must not be null, since Client is read while the base
    /// constructor's arguments are built, before either body runs.
    /// </summary>
    public CFL_Reason(BxApplication app, BxCFLContextBase context, BxPPSDataSet.ReasonCodesDataTable table)
      : base(app, context, FORM_TYPE_CODE, context.Client != null ? L.ChooseReason : L.ListOfReasons,
      null, new BxCFLFormParamsBase(null, null, table))
    {
    }

    /// <summary>
    /// A preset table from the caller is listed as it stands; otherwise the query passes no filter
    /// and sorts by the code column name.
    /// </summary>
    protected override System.Data.DataTable GetDataTable()
    {
      if (myCFLParams.DataTable != null)
        return myCFLParams.DataTable;
      return ((ValmeTor)App).BLLModulesManager.GetBLLModule().
        ReasonCodesQuery(((ValmeTor)App).DBConnectionParams, null, BxPPSDataSet.Me.ReasonCodes.CodeColumn.ColumnName);
    }
  }
}
