/*
 * Lists all profit centers for choosing by code, with no filter parameters. The constructor passes
 * null for the form parameters, and the data comes from the master-data module's query for every
 * profit center.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  public class CFL_ProfitCenter : BxCFLFormBase
  {
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.ProfitCenter.PrcCodeSBOColumn; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        return new DataColumn[]
        {
          BxPPSDataSet.Me.ProfitCenter.PrcCodeSBOColumn,
          BxPPSDataSet.Me.ProfitCenter.PrcNameSBOColumn
        };
      }
    }

    public const string FORM_TYPE_CODE = "BXPPSCFLPC";

    /// <summary>
    /// Null parameters fit this form because GetDataTable never reads myCFLParams.
    /// </summary>
    public CFL_ProfitCenter(BxApplication app, BxCFLContextBase context)
      : base(app, context, FORM_TYPE_CODE, L.ListOfProfitCenters, null, null)
    {
    }

    protected override System.Data.DataTable GetDataTable()
    {
      return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule().
        ProfitCenterQueryAll(((ValmeTor)App).DBConnectionParams);
    }
  }
}
