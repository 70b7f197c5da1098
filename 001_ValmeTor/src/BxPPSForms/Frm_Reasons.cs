/*
 * Grid form for maintaining reason codes, built on Frm_TableGridBase. Its overrides supply the
 * typed table, load the rows, look up single codes and save changes through the BLL module, using
 * the application's connection parameters. A code cannot be deleted while any resource allocation
 * still references it. OnCanDeleteRow checks the selected code, and OnUpdateDB repeats the check
 * for every row queued for deletion before anything is written.
 */
using System.Data;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxDALInterfaces.BLLModuleInterfaces;
using BxPPSDataSets.Compatibility;
using BxPPSLocalization;
using SAPbouiCOM;
using TxLocalization;
using DataTable = System.Data.DataTable;

namespace ValmeTor.BxPPSForms
{
    public class Frm_Reasons : Frm_TableGridBase
    {
        public const string FORM_TYPE_CODE = "BXPPSRsn";
        public Frm_Reasons(BxApplication app) : base(app, L.Reasons, FORM_TYPE_CODE)
        {

        }

        protected override DataTable OnQueryDataTable()
        {
            return App.BLLModulesManager.GetBLLModule().ReasonCodesQuery(App.DBConnectionParams);
        }

        protected override bool OnCanDeleteRow(string code, out string reason)
        {
            // An empty code means no row is selected, so deletion is blocked with a prompt to
            // select one. Otherwise the code is blocked when the foreign-key query returns one or
            // more resource allocations.
            reason = "";
            if (!code.IsEmpty())
            {
                var resources = App.BLLModulesManager.GetBLLModule().ResourceAllocationQueryFKCheckDeleteReason(App.DBConnectionParams, code);
                if (resources != null && resources.Count>0)
                {
                    reason = L.ReasonCodeCouldNotBeRemovedIsReferencedByOneOrMoreResourcesFormat(code);
                    return false;
                }
            }
            else
            {
                reason = L.PleaseSelectARow;
                return false;
            }

            return true;
        }

        protected override DataTable DataTableFactory()
        {
            return BxPPSDataSet.Me.NewReasonCodesDataTable();
        }

        protected override void OnUpdateDB(DataTable rowsToAddOrUpdate, DataTable rowsToDelete)
        {
            // Rows whose code is empty are not checked. The first referenced code found aborts the
            // whole save: the error is shown, the grid is reloaded, and neither additions nor
            // deletions are written.
            foreach (DataRow row in rowsToDelete.Rows)
            {
                var code = row["Code"].ToString();
                if (!code.IsEmpty())
                {
                    var resources =
                        App.BLLModulesManager.GetBLLModule().ResourceAllocationQueryFKCheckDeleteReason(App.DBConnectionParams, code);
                    if (resources != null && resources.Count > 0)
                    {
                        App.ShowErrorText(L.ReasonCodeCouldNotBeRemovedIsReferencedByOneOrMoreResourcesFormat(code));
                        RefreshTable();
                        return;
                    }
                }
            }

            // The `as` casts pass null for any table that is not a ReasonCodesDataTable.
            App.BLLModulesManager.GetBLLModule().ReasonCodesUpdate(App.DBConnectionParams, 
                rowsToAddOrUpdate as BxPPSDataSet.ReasonCodesDataTable,
                rowsToDelete as BxPPSDataSet.ReasonCodesDataTable);
        }

        protected override DataRow OnRowGetByCode(string code)
        {
            return App.BLLModulesManager.GetBLLModule().ReasonCodeGetByCode(App.DBConnectionParams, code);
        }

        protected override string GridUID()
        {
            return "9Reasn";
        }

    }
}
