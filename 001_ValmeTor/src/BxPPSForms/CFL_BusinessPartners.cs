/*
 * Builds a choose-from-list form over business partners. The list rows come from the master-data
 * module's business-partner query, filtered by an optional where clause held in the form
 * parameters. The card code column is the value handed back.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
  public class CFL_BusinessPartners : BxCFLFormBase
  {
    /// <summary>
    /// The chosen row's card code is the value this list returns, and it is also the first
    /// displayed column.
    /// </summary>
    public override DataColumn ReturnColumn
    {
      get { return BxPPSDataSet.Me.BusinessPartners.CardCodeSBOColumn; }
    }

    protected override DataColumn[] myColumns
    {
      get
      {
        return new DataColumn[]
        {
          
          BxPPSDataSet.Me.BusinessPartners.CardCodeSBOColumn,          
          BxPPSDataSet.Me.BusinessPartners.CurrentAccountBalanceSBOColumn,          
          BxPPSDataSet.Me.BusinessPartners.CardNameSBOColumn
        };
      }
    }

    public const string FORM_TYPE_CODE = "BXPPSCFLBP";

    public CFL_BusinessPartners(BxApplication app, BxCFLContextBase context)
      : this(app, context, null)
    {
    }

    /// <summary>
    /// The where clause is stored in a new BxCFLFormParamsBase with no sort order and no preset
    /// table; the shorter constructor passes null for it.
    /// </summary>
    public CFL_BusinessPartners(BxApplication app, BxCFLContextBase context,
      string where)
      : base(app, context, FORM_TYPE_CODE, L.ListOfBusinessPartners, null,
      new BxCFLFormParamsBase(where, null, null))
    {
    }

    protected override System.Data.DataTable GetDataTable()
    {
      // Casts App to ValmeTor to reach the module manager and connection parameters, so App must
      // be a ValmeTor at runtime or the cast throws InvalidCastException.
      return ((ValmeTor) App).BLLModulesManager.GetMasterDataBLLModule()
        .BusinessPartnersQuery(((ValmeTor) App).DBConnectionParams, myCFLParams.Where);
    }
  }
}
