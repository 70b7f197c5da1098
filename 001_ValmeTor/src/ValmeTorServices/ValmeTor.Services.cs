using System.Data;
using System.Drawing;
using BxDALforADONET;
using BxLibCore;
using BxPPSLocalization;
using BxLib;
using TxBOImplementations;

namespace ValmeTor
{
    /// <summary>
    /// The add-on's module switches as the forms read them (the forms name them without the
    /// application class); the values are those of <see cref="ValmeTor.ModuleSettings"/>.
    /// </summary>
    public static class ModuleSettings
    {
        public static bool ProductionBaseEnabled { get { return ValmeTor.ModuleSettings.ProductionBaseEnabled; } }
        public static bool MTOEnabled { get { return ValmeTor.ModuleSettings.MTOEnabled; } }
        public static bool BXSalesPackEnabled { get { return ValmeTor.ModuleSettings.BXSalesPackEnabled; } }
        public static bool MaCCEnabled { get { return ValmeTor.ModuleSettings.MaCCEnabled; } }
        public static bool MaCCEnabledForProductionOrder { get { return ValmeTor.ModuleSettings.MaCCEnabledForProductionOrder; } }
        public static bool PDCSerialBatchEnabled { get { return ValmeTor.ModuleSettings.PDCSerialBatchEnabled; } }
    }

    /// <summary>Defaults the add-on's jobs share.</summary>
    public static class ValmeTorUtility
    {
        /// <summary>
        /// The pause (milliseconds) before an inventory transaction of a PDC booking is tried again
        /// when the company is busy; the add-on's own booking processing uses the same value.
        /// </summary>
        public static int DefaultInventoryTransactionPriority()
        {
            return 1000;
        }
    }

    public partial class ValmeTor
    {
        /// <summary>Client menu View > System Information: shows technical information in the status bar when checked.</summary>
        public const string MENU_VIEW_SYSTEMINFORMATION = "6657";
        /// <summary>Client menu View > User-Defined Fields: shows the form's user-defined fields side form.</summary>
        public const string MENU_VIEW_USERDEFINEDFIELDS = "6913";

        private TxBOTransactions myTxBOTransactions;

        /// <summary>The framework's transactions (users, numbering series, transaction notification checks).</summary>
        public TxBOTransactions TxBOTransactions
        {
            get
            {
                if (myTxBOTransactions == null)
                    myTxBOTransactions = new TxBOTransactions();
                return myTxBOTransactions;
            }
        }

        /// <summary>Whether the client's "System Information" view is on (false when the client has no such menu).</summary>
        public bool IsSystemInformationMenuChecked
        {
            get { return MenuExists(MENU_VIEW_SYSTEMINFORMATION) && SBOApplication.Menus.Item(MENU_VIEW_SYSTEMINFORMATION).Checked; }
        }

        /// <summary>The client's View > User-Defined Fields menu, or null when the client has none.</summary>
        public BxMenuItem View_UserDefinedFieldsMenu
        {
            get { return GetMenuItem(MENU_VIEW_USERDEFINEDFIELDS); }
        }

        /// <summary>
        /// Whether the client sets matrix cells without validation (SetCellWithoutValidation: 2007
        /// from PL11, 8.8 from PL13 and every later release).
        /// </summary>
        public bool Is_SBO2007_PL11_OR_SBO88_PL13
        {
            get { return SBOVersionIs2007OrLater; }
        }

        /// <summary>The font the client shows its forms in; the client stand-in has no font setting, so the system's dialog font.</summary>
        public Font GetSBOFontFromXML()
        {
            return SystemFonts.DialogFont;
        }

        /// <summary>
        /// Writes the descriptions of the add-on's user tables (OUTB) and user-defined fields (CUFD)
        /// in the current language, then shows the message (the client shows them after a restart).
        /// </summary>
        public void ChangeUTUDVFFDescriptions(DataTableCollection tables, string doneMessage)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(DBConnectionParams))
            {
                foreach (DataTable table in tables)
                {
                    if (!table.ExtendedProperties.ContainsKey("DBTableName"))
                        continue;
                    string dbTable = BxCoreUtility.DBTableName(table);
                    // a table without a translation keeps the description the setup gives it (the data set's table name)
                    string description = BxResourceManagerSet.Me.GetLocalizedString(dbTable.Substring(1));
                    if (dbTable.StartsWith("@"))
                        tx.ExecuteSQL("UPDATE [OUTB] SET [Descr] = @d WHERE [TableName] = @t", "@d", Cut(description == dbTable.Substring(1) ? table.TableName : description), "@t", dbTable.Substring(1));
                    foreach (DataColumn column in table.Columns)
                        if (!BxCoreUtility.IsTransientColumn(column) && BxCoreUtility.DBColumnName(column).StartsWith("U_"))
                            tx.ExecuteSQL("UPDATE [CUFD] SET [Descr] = @d WHERE [TableID] = @t AND [AliasID] = @f",
                                "@d", Cut(BxResourceManagerSet.Me.GetDataColumnCaption(column)), "@t", dbTable, "@f", BxCoreUtility.ColumnNameWithoutU_Prefix(column));
                }
                tx.Commit();
            }
            MessageBox(doneMessage);
        }

        /// <summary>Drops the unique indexes the database setup made on the add-on's tables (named UX_...).</summary>
        public void RemoveIndices()
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(DBConnectionParams))
            {
                foreach (DataRow row in tx.Query("SELECT DISTINCT TABLE_NAME, INDEX_NAME FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = DATABASE() " +
                    "AND TABLE_NAME LIKE '@%' AND LEFT(INDEX_NAME, 3) = 'UX_'").Rows)
                    tx.ExecuteSQL("DROP INDEX [" + row[1] + "] ON [" + row[0] + "]");
                tx.Commit();
            }
            MessageBox(L.Done);
        }

        /// <summary>Creates again what the company lacks of the add-on's tables, indexes and constraints (the setup's index job).</summary>
        public void ReInstallIndices(bool showMessage)
        {
            foreach (string done in IndexAndFKParameters.Run(DBConnectionParams, BxDatabaseManager.CheckReferentialIntegrityEnabled))
                DebugWriteLine(done);
            if (showMessage)
                MessageBox(L.Done);
        }

        /// <summary>Descriptions hold at most 80 characters.</summary>
        private static string Cut(string text)
        {
            return text.Length > 80 ? text.Substring(0, 80) : text;
        }

        /// <summary>
        /// Sends an alert to a user of the company. The client stand-in has no message inbox: the
        /// alert is written to the add-on's debug output and, when it is meant for the user logged
        /// in, shown in the status bar.
        /// </summary>
        public void SendSystemAlertMessage(string subject, string text, string recipientUserCode)
        {
            DebugWriteLine("Alert to " + recipientUserCode + ": " + subject + "\n" + text);
            if (DICompany != null && string.Equals(DICompany._DICompany.UserName, recipientUserCode, System.StringComparison.OrdinalIgnoreCase))
                ShowBlueText(subject + ": " + text);
        }
    }
}
