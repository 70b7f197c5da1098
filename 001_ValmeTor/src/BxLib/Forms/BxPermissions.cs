using System;
using System.Collections.Generic;
using BxDALforADONET;

namespace BxLib
{
    /// <summary>
    /// The add-on's branches of the company's authorization tree. SetupPermissionTree installs the
    /// nodes (table OUPT: permission, name, parent, options; OUPT1: the form types a node covers);
    /// each user's authorization for a node is in USR3 (F full, R read-only, N none). A superuser
    /// has full authorization everywhere; another user has none where nobody granted one.
    /// </summary>
    public static class BxPermissions
    {
        /// <summary>Which authorizations a node can be given.</summary>
        public enum PermOptions
        {
            /// <summary>A grouping node: full or none.</summary>
            none = 0,
            /// <summary>Full, read-only or none.</summary>
            canView = 1,
        }

        public enum Permission
        {
            None = 0,
            ReadOnly = 1,
            Full = 2,
        }

        /// <summary>A node of the authorization tree and the form types it covers.</summary>
        public class TreeNode
        {
            public TreeNode(string permissionID, string name, string parentID, bool isItem, PermOptions options, params string[] formTypes)
            {
                PermissionID = permissionID;
                Name = name;
                ParentID = parentID;
                IsItem = isItem;
                Options = options;
                FormTypes = formTypes ?? new string[0];
            }

            public string PermissionID { get; private set; }
            public string Name { get; private set; }
            public string ParentID { get; private set; }
            /// <summary>The node is an item of its parent (shown with it) rather than a branch of its own.</summary>
            public bool IsItem { get; private set; }
            public PermOptions Options { get; private set; }
            public string[] FormTypes { get; private set; }
        }

        /// <summary>
        /// Adds the nodes the company does not have yet (parents before children, as listed);
        /// true if any node was added.
        /// </summary>
        public static bool SetupPermissionTree(BxApplication app, IEnumerable<TreeNode> nodes)
        {
            bool added = false;
            using (BxADONETTransaction transaction = new BxADONETTransaction(app.DBConnectionParams))
            {
                foreach (TreeNode node in nodes)
                {
                    object count = transaction.ExecuteScalar("SELECT COUNT(*) FROM [OUPT] WHERE [PermId] = @permId", "@permId", node.PermissionID);
                    if (Convert.ToInt32(count) > 0)
                        continue;
                    transaction.ExecuteSQL("INSERT INTO [OUPT] ([PermId], [Name], [ParentID], [IsItem], [Options]) VALUES (@permId, @name, @parent, @isItem, @options)",
                        "@permId", node.PermissionID, "@name", node.Name, "@parent", (object)node.ParentID ?? DBNull.Value,
                        "@isItem", node.IsItem ? "Y" : "N", "@options", (int)node.Options);
                    foreach (string formType in node.FormTypes)
                        transaction.ExecuteSQL("INSERT INTO [OUPT1] ([PermId], [FormType]) VALUES (@permId, @formType)",
                            "@permId", node.PermissionID, "@formType", formType);
                    added = true;
                }
                transaction.Commit();
            }
            return added;
        }

        /// <summary>The authorization of the user logged on to the client for the node.</summary>
        public static Permission GetCurrentUserPermission(BxApplication app, TreeNode node)
        {
            if (app.IsCurrentUserSuperUser())
                return Permission.Full;
            using (BxADONETTransaction transaction = new BxADONETTransaction(app.DBConnectionParams, true))
            {
                object value = transaction.ExecuteScalar(
                    "SELECT T1.[Permission] FROM [USR3] T1 INNER JOIN [OUSR] T0 ON T0.[USERID] = T1.[UserLink] WHERE T0.[USER_CODE] = @userCode AND T1.[PermId] = @permId",
                    "@userCode", app.SBOApplication.Company.UserName, "@permId", node.PermissionID);
                switch (value == null || value == DBNull.Value ? "N" : value.ToString())
                {
                    case "F": return Permission.Full;
                    case "R": return node.Options == PermOptions.canView ? Permission.ReadOnly : Permission.None;
                    default: return Permission.None;
                }
            }
        }

        public static bool IsFullAccess(Permission permission)
        {
            return permission == Permission.Full;
        }
    }
}
