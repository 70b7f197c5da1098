/*
 * Maintains intermediate costs in the generic table grid of Frm_TableGridBase, using only its base
 * columns. This class supplies the typed table factory, the query and a lookup by code. Its save
 * checks the changed and deleted rows in the business module before writing them.
 */
using System.Data;

using BxLib;
using BxLibCore;

using BxPPSDataSets;
using static BxPPSDataSets.BxPPSDataSet;

namespace ValmeTor.BxPPSForms
{
  public class Frm_MaCCIntermediateCost: Frm_TableGridBase
	{
	  public const string FORM_TYPE_CODE = "BXPPSMaCIC";

    protected override string GridUID() { return "MaCCIC";  }

    public Frm_MaCCIntermediateCost( BxApplication app )
      : base(app, BxPPSLocalization.L.MaCCIntermediateCosts, FORM_TYPE_CODE)
    { }

    protected override System.Data.DataTable DataTableFactory()
    {
      return BxPPSDataSet.Me.NewMaCCIntermediateCostDataTable();
    }

		protected override System.Data.DataTable OnQueryDataTable ()
		{
			// The business module's table is returned as is, without copying into a new typed
			// table.
			return App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostQueryAll( App.DBConnectionParams );
		}

    protected override void OnUpdateDB(DataTable rowsToAddOrUpdate, DataTable rowsToDelete)
    {
      string msg;
      // A failed check shows its message and skips the update entirely; the tables are cast to the
      // typed intermediate cost table.
      if(!App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostCheckUpdate(
        App.DBConnectionParams, rowsToAddOrUpdate as MaCCIntermediateCostDataTable,
        rowsToDelete as MaCCIntermediateCostDataTable, out msg ) )
      {
        App.ShowErrorText( msg );
      }
      else
        App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostUpdate(
          App.DBConnectionParams, rowsToAddOrUpdate as MaCCIntermediateCostDataTable, rowsToDelete as MaCCIntermediateCostDataTable );
    }

    /// <summary>
    /// Deletion is always allowed here; any refusal must come from MaCCIntermediateCostCheckUpdate.
    /// </summary>
    protected override bool OnCanDeleteRow(string code, out string reason)
    {
      reason = string.Empty;
      return true;
    }

    protected override DataRow OnRowGetByCode(string code)
    {
      return App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostGetByCode( App.DBConnectionParams, code );
    }
	}
}
