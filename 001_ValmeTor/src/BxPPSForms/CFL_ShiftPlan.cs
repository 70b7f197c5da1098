/*
 * Lists shift plans by code, narrowed by a filter text given at construction. The where clause
 * sent to the master-data query is built from the stored where clause and that text, checked
 * against the code column.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  /// <summary>
  /// Adds only FilterText to the base parameters, set in the constructor and exposed through a
  /// get-only property.
  /// </summary>
  public class CFL_ShiftPlanParams : BxCFLFormParamsBase
  {
    protected string myFilterText;

    public string FilterText
    {
      get { return myFilterText; }
    }

    public CFL_ShiftPlanParams(string where, string orderBy,
      DataTable dataTable, string filterText)
      : base(where, orderBy, dataTable)
    {
      myFilterText = filterText;
    }
  }

  public class CFL_ShiftPlan : BxCFLFormBase
  {
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.ShiftPlan.CodeColumn; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        return new DataColumn[] {
          BxPPSDataSet.Me.ShiftPlan.CodeColumn,
          BxPPSDataSet.Me.ShiftPlan.NameColumn };
      }
    }

    protected CFL_ShiftPlanParams CFLParams
    {
      get { return (CFL_ShiftPlanParams)myCFLParams; }
    }

    public const string FORM_TYPE_CODE = "BXPPSCFLSP";

    /// <summary>
    /// Where, order and table are null, so the filter text is the only caller input to the query's
    /// where clause. The title switches on whether the context has a client.
    /// </summary>
    public CFL_ShiftPlan(BxApplication app, BxCFLContextBase context,
      string filterText)
      : base(app, context, FORM_TYPE_CODE, context.Client != null ? L.ChooseShiftPlan : L.ListShiftPlans,
      null, new CFL_ShiftPlanParams(null, null, null, filterText))
    {
    }

    protected override System.Data.DataTable GetDataTable()
    {
      // CreateWhereWithWilcardCodeFilterIfNeeded is given CFLParams.Where, which is always null
      // from this constructor, along with the filter text and the code column.
      return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule().
        ShiftPlanQuery(((ValmeTor)App).DBConnectionParams, CreateWhereWithWilcardCodeFilterIfNeeded(CFLParams.Where, CFLParams.FilterText,
          BxPPSDataSet.Me.ShiftPlan.CodeColumn));
    }
  }
}
