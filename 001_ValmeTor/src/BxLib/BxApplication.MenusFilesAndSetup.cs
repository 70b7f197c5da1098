using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace BxLib
{
    public abstract partial class BxApplication
    {
        public const string MENU_DATAMANAGEMENT_SUFFIX = "DTMGT";
        public const string MENU_LICENSEADMINISTRATION_SUFFIX = "LCADM";

        /// <summary>The folder of the add-on's assembly (its language files, SRF cache and SQL files live there).</summary>
        public string CurrentRunningDirectory
        {
            get { return Path.GetDirectoryName(typeof(BxApplication).Assembly.Location); }
        }

        /// <summary>The cultures for which the add-on ships language files (Languages/&lt;table&gt;.&lt;culture&gt;.txt).</summary>
        public IList<CultureInfo> CulturesToCopyToTranslationCustomization
        {
            get
            {
                List<CultureInfo> cultures = new List<CultureInfo>();
                string folder = Path.Combine(CurrentRunningDirectory, BxLibCore.BxResourceManager.FOLDER);
                if (!Directory.Exists(folder))
                    return cultures;
                foreach (string file in Directory.GetFiles(folder, "*.txt"))
                {
                    string[] parts = Path.GetFileNameWithoutExtension(file).Split('.');
                    CultureInfo culture;
                    try
                    {
                        culture = CultureInfo.GetCultureInfo(parts[parts.Length - 1]);
                    }
                    catch (CultureNotFoundException)
                    {
                        continue;
                    }
                    if (!cultures.Contains(culture))
                        cultures.Add(culture);
                }
                return cultures;
            }
        }

        // ---- forms cache (SRF: the forms' definitions saved as XML) -----------

        /// <summary>Forms built by the framework are saved as SRF files.</summary>
        public bool SaveToSRF { get; set; }
        /// <summary>Forms are loaded from their SRF file when there is one.</summary>
        public bool LoadFromSRFWhenAvailable { get; set; }

        public string SRFDirectory
        {
            get { return Path.Combine(CurrentRunningDirectory, "SRF"); }
        }

        /// <summary>Deletes the saved form definitions: forms are built again from code.</summary>
        public void RemoveSRFFiles()
        {
            if (!Directory.Exists(SRFDirectory))
                return;
            foreach (string file in Directory.GetFiles(SRFDirectory, "*.srf"))
                File.Delete(file);
        }

        private BxEventDelayer myEventDelayer;

        /// <summary>Item events a form hands back to be replayed when its host form is selected.</summary>
        public BxEventDelayer EventDelayer
        {
            get
            {
                if (myEventDelayer == null)
                    myEventDelayer = new BxEventDelayer(this);
                return myEventDelayer;
            }
        }

        // ---- state ----------------------------------------------------------------

        /// <summary>Set when the client's company cannot be reached through the DI API: the add-on then builds no menus.</summary>
        public bool DoNotStartAddOn { get; protected set; }

        /// <summary>Errors are shown in a message box too (off in demo mode: status bar only).</summary>
        public bool EnableShowExceptionWindow { get; set; } = true;

        /// <summary>Every item event is written to the log.</summary>
        public bool TraceItemEvents { get; set; }

        // ---- menus ----------------------------------------------------------------

        public BxMenuItem AppendMenuWithStringType(BxMenuItem menu, string mid, string title)
        {
            return AppendMenu(menu, mid, title, BxMenuType.String);
        }

        /// <summary>The framework's entries under the add-on's tools popup: the data-management popup and the licence administration.</summary>
        public void ConstructStandardBxMenus(SBODIVVLanguageEnum language, BxMenuItem toolsMenu, out BxMenuItem dataManagement)
        {
            dataManagement = AppendMenu(toolsMenu, ShortAddonNameNonTranslated + MENU_DATAMANAGEMENT_SUFFIX, "Data Management", BxMenuType.PopUp);
            AppendMenuWithStringType(toolsMenu, ShortAddonNameNonTranslated + MENU_LICENSEADMINISTRATION_SUFFIX, TxLocalization.F.BXLicenseAdministration);
        }

        // ---- client release -------------------------------------------------------

        public bool SBOVersionIs2007
        {
            get { return DBConnectionParams.SBOVersion == BxSAPVersionEnum.SAP2007A || DBConnectionParams.SBOVersion == BxSAPVersionEnum.SAP2007B; }
        }

        public bool SBOVersionIs2007OrLater
        {
            get { return DBConnectionParams.SBOVersion >= BxSAPVersionEnum.SAP2007A; }
        }

        public bool SBOVersionIs881OrLater
        {
            get { return DBConnectionParams.SBOVersion >= SBOVersionEnum.SBOVersion81; }
        }

        // ---- drag and relate --------------------------------------------------------

        private readonly Dictionary<string, string> myDragAndRelateEntries = new Dictionary<string, string>();
        private BxAppMenuForm myAppMenuForm;

        /// <summary>The add-on's drag-and-relate entries: ID and title, in the order appended.</summary>
        public IDictionary<string, string> DragAndRelateEntries
        {
            get { return myDragAndRelateEntries; }
        }

        public void AppendDragAndRelateMenu(string darID, string title)
        {
            myDragAndRelateEntries[darID] = title;
        }

        /// <summary>The add-on's drag-and-relate form (opened again when it was closed).</summary>
        public BxAppMenuForm AppMenuForm
        {
            get
            {
                if (myAppMenuForm == null || GetBxFormByID(myAppMenuForm.UniqueID) != myAppMenuForm)
                    myAppMenuForm = new BxAppMenuForm(this);
                return myAppMenuForm;
            }
        }

        // ---- users ----------------------------------------------------------------

        /// <summary>Whether the user logged on to the client is a superuser of the company (OUSR.SUPERUSER).</summary>
        public bool IsCurrentUserSuperUser()
        {
            string userCode = mySBOApplication.Company.UserName;
            using (BxDALforADONET.BxADONETTransaction transaction = new BxDALforADONET.BxADONETTransaction(DBConnectionParams, true))
            {
                object superUser = transaction.ExecuteScalar("SELECT [SUPERUSER] FROM [OUSR] WHERE [USER_CODE] = @userCode", "@userCode", userCode);
                return superUser != null && superUser != DBNull.Value && superUser.ToString() == "Y";
            }
        }

        // ---- about ----------------------------------------------------------------

        public void DisplayAboutBox(string databaseVersion)
        {
            MessageBox(LongAddonName + Environment.NewLine
                + "Version " + typeof(BxApplication).Assembly.GetName().Version + Environment.NewLine
                + "Database version " + databaseVersion);
        }

        /// <summary>Ctrl and Shift held while About is chosen.</summary>
        public bool EnableEasterEgg()
        {
            return (Control.ModifierKeys & (Keys.Control | Keys.Shift)) == (Keys.Control | Keys.Shift);
        }

        // ---- database setup -------------------------------------------------------

        /// <summary>
        /// Creates or upgrades the add-on's tables, fields and indexes in the company database (only what is missing is created),
        /// with the add-on's hooks before and after.
        /// </summary>
        public virtual void OnDatabaseSetupOrUpgradeIfNeeded()
        {
            if (!(ServiceManager.DatabaseManager is BxDatabaseManager))
                return;
            OnBeforeTablesCreatedOrUpgraded();
            OnSetupOrUpgradeFromDataSet();
            if (IndexAndFKParameters != null)
                foreach (string done in IndexAndFKParameters.Run(DBConnectionParams, BxDatabaseManager.CheckReferentialIntegrityEnabled))
                    DebugWriteLine(done);
            OnAfterTablesCreatedOrUpgraded();
        }

        /// <summary>The add-on's indexes, foreign keys and constraints, set up after its tables (none in the base).</summary>
        protected virtual BxDALforADONET.TxIndexAndFKParameters IndexAndFKParameters
        {
            get { return null; }
        }

        public virtual void OnBeforeTablesCreatedOrUpgraded()
        {
        }

        /// <summary>The add-on sets up its data sets here (SetupOrUpgradeFromDataSet).</summary>
        public virtual void OnSetupOrUpgradeFromDataSet()
        {
        }

        public virtual void OnAfterTablesCreatedOrUpgraded()
        {
        }

        protected virtual void OnBeforeCreatingIndexes()
        {
        }

        protected virtual void OnAfterIndexesCreated()
        {
        }

        /// <summary>Creates what the company database lacks of the data set's tables, fields and indexes.</summary>
        protected void SetupOrUpgradeFromDataSet(System.Data.DataSet dataSet)
        {
            OnBeforeCreatingIndexes();
            foreach (string done in ((BxDatabaseManager)ServiceManager.DatabaseManager).SetupOrUpgradeFromDataSet(dataSet, DBConnectionParams))
                DebugWriteLine(done);
            OnAfterIndexesCreated();
        }

        // ---- database checks ------------------------------------------------------

        /// <summary>
        /// Runs a SQL file beside the add-on when its last run (lastCheckDate, lastCheckTime) lies more than intervalMinutes back,
        /// or always when force is set. infoMessages gets the batches that failed; true when there were none.
        /// </summary>
        protected bool RunSQLFileIfNeeded(string fileName, int timeoutSeconds, DateTime lastCheckDate, BxLibCore.BxTime lastCheckTime, decimal intervalMinutes, bool force, out IList<System.Data.SqlClient.SqlError> infoMessages)
        {
            infoMessages = new List<System.Data.SqlClient.SqlError>();
            DateTime lastRun = lastCheckDate.Date.AddMinutes(lastCheckTime == null || lastCheckTime.IsNull() ? 0 : lastCheckTime.TotalMinutes);
            if (!force && GetDateTimeNow() < lastRun.AddMinutes((double)intervalMinutes))
                return true;
            string path = Path.Combine(CurrentRunningDirectory, fileName);
            if (!File.Exists(path))
                return true;
            infoMessages = BxDALforADONET.BxADONETTransaction.ExecuteSQLFileWithTimeout(path, DBConnectionParams, timeoutSeconds, false);
            return infoMessages.Count == 0;
        }

        /// <summary>Runs the add-on's foreign-key checker file once a day; infoMessages gets the references it found broken.</summary>
        protected virtual bool CheckForeignKeyReferencesInner(string fkCheckerFileName, DateTime lastCheckDate, BxLibCore.BxTime lastCheckTime, out IList<System.Data.SqlClient.SqlError> infoMessages)
        {
            return RunSQLFileIfNeeded(fkCheckerFileName, 300, lastCheckDate, lastCheckTime, new decimal(24L * 60L), false, out infoMessages);
        }

        // ---- hooks ----------------------------------------------------------------

        /// <summary>Lists the components the add-on needs (the add-on adds its own).</summary>
        protected virtual void CreateNeededComponentsList()
        {
        }

        /// <summary>Translates a report text; found tells whether a translation exists. The base knows none.</summary>
        public virtual string LanguageTransformForCrystalReport(string text, out bool found)
        {
            found = false;
            return text;
        }
    }
}
