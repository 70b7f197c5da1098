using System.Collections.Generic;
using BxDALforADONET;
using BxDALInterfaces;
using BxLib;

namespace BxExtensionModules.TxAuditLogModule
{
    /// <summary>
    /// The audit log of the framework: entries (time, user, table, action, key, details) of the
    /// changes recorded for an add-on, in the table BX_AUDITLOG. Its view is guarded by an
    /// authorization of its own under the add-on's tree.
    /// </summary>
    public class TxAuditLogModule
    {
        public const string PERM_AUDITLOGVIEW = "TXAUDITLOG";
        public const string AUDITLOGTABLE = "BX_AUDITLOG";

        /// <summary>Creates the audit log table when the company has none yet.</summary>
        public static void EnsureLogTable(BxDBConnectionParams dbParams)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(dbParams))
            {
                tx.ExecuteSQL("CREATE TABLE IF NOT EXISTS [" + AUDITLOGTABLE + "] ([LogDate] DATETIME NOT NULL, [AddOnID] NVARCHAR(20) NOT NULL, " +
                    "[UserCode] NVARCHAR(25), [TableName] NVARCHAR(50), [Action] CHAR(1), [KeyValue] NVARCHAR(100), [Details] TEXT)");
                tx.Commit();
            }
        }

        /// <summary>Creates the log table and installs the authorization for the audit log view, below the add-on's root node.</summary>
        public void SetupPermissions(BxApplication app)
        {
            EnsureLogTable(app.DBConnectionParams);
            BxPermissions.SetupPermissionTree(app, new List<BxPermissions.TreeNode>
            {
                new BxPermissions.TreeNode(PERM_AUDITLOGVIEW, BxPPSLocalization.L.MNU_AuditLogView, app.AddOnID, false, BxPermissions.PermOptions.canView)
            });
        }
    }
}
