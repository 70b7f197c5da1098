/*
 * Core of the add-on application class: it runs the SBO connection sequence, licensing, menu
 * construction, database setup and upgrades, and attaches wrappers to SBO forms. Connect, or
 * BrokerConnect for a session without UI, gets the BLL and DAL managers for the session, checks
 * configuration and calls StartLicensing. StartLicensing fills the static ModuleSettings that
 * menus, form hooks and add-on names read later. Database work has two phases:
 * OnDatabaseSetupOrUpgradeIfNeeded records the old schema version before the base upgrade, and
 * OnAfterTablesCreatedOrUpgraded uses it for version-gated fixes and then stores the current
 * version.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BxPPSForms;
using ValmeTor.BxPPSReports;
using BxPPSBOImplementations;
using BxPPSBLLModules;
using BxPPSDALModules;
using TxDataSets;
using TxBOImplementations;
using BxDALInterfaces;
using BxDALforSBODIAPI;
using BxDALforADONET;
using System.Runtime.InteropServices;
using ValmeTor.BusinessServiceFramework.MRP;
using GalnoVik;

namespace ValmeTor {

    public partial class ValmeTor : BxApplication {

        /// <summary>
        /// Thresholds compared with the stored database version in
        /// DoDatabaseUpgradeMigrationsIfNeeded: below 1140 operation times may still need
        /// converting to seconds, below 1150 foreign keys are prepared, and at 1182 or below work
        /// center amounts are updated.
        /// </summary>
        protected const int DBVERSION_FIRSTUSINGSECONDS = 1140;
        protected const int DBVERSION_FIRSTUSINGFOREIGNKEYS = 1150;
        protected const int DBVERSION_LASTHAVINGZEROAMOUNTS = 1182;

        /// <summary>
        /// Decimal tolerance of 1e-18, public for use by other code.
        /// </summary>
        public const decimal EPSILON = (decimal)1e-18;
        public static bool RunMRPInDisconnectedThreadWithoutEventWait = true;

        /// <summary>
        /// Chooses the product name and exit menu ID shown. The ModuleSettingsClass helpers set MTO
        /// and PDC; nothing in this class sets SP.
        /// </summary>
        public enum BxPPSAddOnMode
        {
            PPS = 0,
            PDC = 1,
            MTO = 2,
            SP = 3,
        }

        /// <summary>
        /// Feature switches for the add-on, reached through the static ModuleSettings instance;
        /// StartLicensing later changes these defaults.
        /// </summary>
        public class ModuleSettingsClass {
            /// <summary>
            /// True when at least one feature flag is set; PDCSerialBatchEnabled and AddOnMode are
            /// not part of the test.
            /// </summary>
            public bool IsAnyModuleEnabled {
                get {
                    return ProductionBaseEnabled ||
                            MTOEnabled ||
                            BXSalesPackEnabled ||
                            MaCCEnabled ||
                            MaCCEnabledForProductionOrder ||
                            PDCEnabled ||
                            PDCOnlyModeEnabled;
                }
            }
            /// <summary>
            /// Starts as PPS and changes only through EnableMTO or EnablePDCOnlyMode in this code.
            /// </summary>
            public BxPPSAddOnMode AddOnMode = BxPPSAddOnMode.PPS;
            public bool ProductionBaseEnabled = true;
            public bool MTOEnabled = false;
            public bool BXSalesPackEnabled = false;

            public bool MaCCEnabled = true;
            public bool MaCCEnabledForProductionOrder = true;

            public bool PDCEnabled = true;
            public bool PDCSerialBatchEnabled = true;

            public bool PDCOnlyModeEnabled = false;

            /// <summary>
            /// Also switches the mode used for names and the exit menu to MTO; the other flags are
            /// untouched.
            /// </summary>
            public void EnableMTO() {
                MTOEnabled = true;
                AddOnMode = BxPPSAddOnMode.MTO;
            }

            /// <summary>
            /// Keeps PDC while turning off the production base; the PDC mode then drives
            /// ShortAddonName and GetExitMenuID.
            /// </summary>
            public void EnablePDCOnlyMode() {
                ProductionBaseEnabled = false;
                PDCEnabled = true;
                AddOnMode = BxPPSAddOnMode.PDC;
                PDCOnlyModeEnabled = true;
            }
        }

        /// <summary>
        /// Static, so every application instance in the process reads and changes the same
        /// switches.
        /// </summary>
        protected static ModuleSettingsClass myModuleSettings = new ModuleSettingsClass();

        public static ModuleSettingsClass ModuleSettings
        {
            get
            {
                return myModuleSettings;
            }
        }

        private System.Windows.Forms.Timer SchedulerTimer { get; set; }

        /// <summary>
        /// Cache for IsNotProductionBaseAndPPSAddOnAlsoRunning: the first flag records that the
        /// second already holds the computed answer.
        /// </summary>
        protected bool myIsNotProductionBaseAndPPSAddOnAlsoRunningAlreadyCalculated = false;
        protected bool myIsNotProductionBaseAndPPSAddOnAlsoRunning = false;

        /// <summary>
        /// License codes passed to the licensing module by StartLicensing and the license check
        /// helpers.
        /// </summary>
        protected const string LIC_BXPPSBASIC = "BXPPSBASIC";
        protected const string LIC_BXPDC = "BXPDCBASIC";
        protected const string LIC_BXMTO = "BXMTOBASIC";
        protected const string LIC_BXSALESPACK = "BXSPBASIC";

        protected BxExtensionModules.TxLicensingModule.TxILicensingModule myLicensingModule;

        private BxExtensionModules.BxReportModule.BxReportModule myReportModule;
        private BxMenuItem myBXPPSToolsMenus;
        private BxMenuItem myBXDataManagement;
        private BxMenuItem myProductionReportsMenu;
        public bool ReasoningProdOrderAllocator = false;
        public bool IsPPSAddOnRunning = true;
        /// <summary>
        /// XML conditions document whose root element holds no condition entries.
        /// </summary>
        public const string EMPTY_CONDITIONS_XML =
        @"<?xml version=""1.0"" encoding=""UTF-16""?><conditions> </conditions>";
        public ValmeTor()
        {
        }

        public ValmeTor(bool diOnly) : base(diOnly)
        {
        }

        /// <summary>
        /// IDs of menus added through AppendAdministratorMenu; each ID is stored once, however
        /// often its menu is appended.
        /// </summary>
        protected Set<String> myAdminMenuIDs = new Set<string>();

        protected const string MSGCODE_RUNMTOFORSALES = "RUNMTOSALES";
        protected const string MSGCODE_RUNMTOFORSALESRESULTS = "RUNMTORESULTS";

        /// <summary>
        /// Codes and keys of message-board messages. Each message has a Code, a Source and
        /// Destination such as MSGDEST_BXPPS, and Data entries keyed by the MSGPARM strings, as in
        /// the XML that TestMessageBoard writes.
        /// </summary>
        public const string MSGCODE_INITPRODORDER = "InitPrO";
        public const string MSGCODE_FIXUPPRODORDER = "FixUpPro";
        public const string MSGCODE_FIXUPPRODORDERDONE = "FixUpProDone";

        public const string MSGCODE_BOMREPAIRDONE = "BoMRepairDone";

        public const string MSGCODE_REALLOCPRODORDER = "ReallocPro";
        public const string MSGCODE_REALLOCPRODORDERINONESTEP = "ReallocProOneStep";
        public const string MSGCODE_REALLOCPRODORDERDONE = "ReallocProDone";

        public const string MSGCODE_CLOSEPRODORDERALLOCS = "ClosePrOrdAlloc";
        public const string MSGCODE_CLOSEPRODORDERALLOCSDONE = "ClosePrOrdAllocDone";

        public const string MSGCODE_RUNMRP = "RunMRP";
        public const string MSGCODE_RUNMRPSIMULATION = "RunMRPSim";

        public const string MSGCODE_RUNMRPDONE = "RunMRPDone";
        public const string MSGCODE_FLEXPRODGENERATIONDONE = "FlexProdGenerationDone";
        public const string MSGCODE_RUNMRPSIMULATIONDONE = "RunMRPSimDone";

        public const string MSGCODE_OPENSHIFTPLANYEAR = "MSGOPENSPY";
        /// <summary>
        /// Parameter keys of the open-shift-plan-year message: start date, end date and shift plan
        /// type.
        /// </summary>
        public const string MSGPARM_DATEFROM = "XXXDTFROM";
        public const string MSGPARM_DATETO = "XXXDTTO";
        public const string MSGPARM_SPTYPE = "XXXSPTYPE";

        public const string MSGDEST_BXPPS = "BXPPS";
        protected const string MSGDEST_BXMTO = "BXMTO";

        // message parameters
        protected const string MSGPARM_SALES = "SalesOrders";
        protected const string MSGPARM_RECOMM = "Recommendations";
        public const string MSGPARM_SCENARIO = "MRPScenario";
        public const string MSGPARM_MRPSHOWERRORS = "MRPShowErrors";
        public const string MSGPARM_MRPSHOWRESULTS = "MRPShowResults";
        public const string MSGPARM_MRPSIMULATIONVIRTUALPRODORDERSFILE = "MRPSimulationVirtPrOFile";
        public const string MSGPARM_MRPSIMULATIONRESULTFILE = "MRPSimulationResultFile";
        public const string MSGPARM_MRPFORCERELATIONSCOMPUTATION = "MRPForceRelationsComputation";
        public const string MSGPARM_MRPIGNOREPLANNEDPRODUCTIONORDERS = "MRPIgnorePlannedProductionOrders";
        public const string MSGPARM_MRPRECOMMENDATIONRELATIONSFILENAME = "MRPRecommendationRelations";
        public const string MSGPARM_MRPDONOTGROUPORDERSWITHSAMEDUEDATE = "MRPDoNotGroupOrdersWithSameDueDate";
        public const string MSGPARM_PRODORDERDOCENTRYLIST = "PrODocEntryList";
        public const string MSGPARM_BOMPRODUCTCODELIST = "BoMProductCodeList";
        public const string MSGPARM_RECOMANDPRODORDERDOCENTRYLIST = "RecomPrODocEntryList";

        public const string MSGPARM_PRODORDERUPDATEERRORDOCNUMLIST = "PrOUpdErrDocNumList";
        public const string MSGPARM_ERRORFILENAME = "ErrorFileName";
        public const string MSGPARM_ITEMCODELIST = "ItemCodeList";
        public const string MSGPARM_ERROR = "Error";
        public const string MSGPARM_ERRORLIST = "ErrorList";


        public const string MSGPARM_ORDERRECOMMENDATIONDOCENTRYLIST = "OrdRecDocEntryList";

        public const string MSGPARM_REQUESTANSWER = "RequestAnswer";


        public const string MSGCODE_PRODORDERREPAIR = "RepairProdOrdersX";
        public const string MSGCODE_BOMREPAIR = "RepairBoMsX";

        public const string MSGCODE_CREATEPRODORDERANDFIX = "CreateAndFixProdOrders";
        public const string MSGCODE_CREATEPRODORDERANDFIXDONE = "CreateAndFixProdOrdersDone";

        /// <summary>
        /// Names used by CreateDBValidatorStoredProcedures for the HANA foreign key validator; the
        /// create script file name is relative, so it resolves against the process working
        /// directory.
        /// </summary>
        public const string SBO_SP_VALIDATEDB_FILENAME = "HANA_validateDB.sql";
        public const string SBO_SP_FOREIGNKEYVALIDATOR_CREATE_FILENAME = "HANA_foreignkeyvalidator_create.sql";
        public const string SBO_SP_FOREIGNKEYVALIDATOR_NAME = "SBO_SP_FOREIGNKEYVALIDATOR";

        protected string myMessageBoardSourceForMRPAnswer;
        protected string myMessageBoardDestinationForMRPAnswer;

        /// <summary>
        /// Filled on first read of BusinessTransactions and then shared.
        /// </summary>
        protected BxPPSBusinessTransactions myBusinessTransactionsCached;

        public const bool CONF_AllowRetrogradeBeforeOperationInBOMAndProdOrder = true;

        protected override string AddOnIdentifier
        {
            get
            {
                return "<ADD_ON_IDENTIFIER>";
            }
        }

        /// <summary>
        /// Get(session) is called on each manager only so that the manager exists for this session
        /// before later steps use it; GetType just discards the returned instance.
        /// </summary>
        protected virtual void InitializeBLLandDALModulesManagers(BxDBConnectionParams session)
        {
            BxPPS_DAL.BxPPS_DALModulesManager.Get(session).GetType();
            BxPPS_BLL.BxPPS_BLLModulesManager.Get(session).GetType();
        }

        public override string LogFilePrefix
        {
            get
            {
                return base.LogFilePrefix;
            }
        }

        /// <summary>
        /// Computed on the first read and then cached for the life of the instance. It is true when
        /// the production base is off but a menu with ID BXPPSAbout exists. This class adds that
        /// menu only in the production-base branch of ConstructMenus.
        /// </summary>
        public bool IsNotProductionBaseAndPPSAddOnAlsoRunning
        {
            get
            {
                if (!myIsNotProductionBaseAndPPSAddOnAlsoRunningAlreadyCalculated)
                {
                    myIsNotProductionBaseAndPPSAddOnAlsoRunning = !ModuleSettings.ProductionBaseEnabled && MenuExists("BXPPSAbout");
                    myIsNotProductionBaseAndPPSAddOnAlsoRunningAlreadyCalculated = true;
                }
                return myIsNotProductionBaseAndPPSAddOnAlsoRunning;
            }
        }

        public override void OnServiceManagerCreated()
        {
            ServiceManager.ThirdPartyScheduler.Initialize();
        }

        /// <summary>
        /// Connect path without the SBO UI. It marks the instance broker-only, which
        /// CreateServiceManager checks to skip resource managers. It then repeats the data-side
        /// steps of Connect, without SQL settings checks, SRF handling, licensing or time-unit
        /// checks, and sets up the sequence service.
        /// </summary>
        public void BrokerConnect(BxDBConnectionParams session)
        {
            myBrokerOnly = true;
            base.BrokerConnect(session);
            InitializeBLLandDALModulesManagers(DBConnectionParams);
            AddOperationItemGroup(ServiceManager.ConfigService.ItemGroupForOperation, ServiceManager.ConfigService.OperationItemValuationMethod);
            // Referential integrity checks in the database manager are turned off for both
            // connection paths.
            BxDatabaseManager.CheckReferentialIntegrityEnabled = false;
            InitializeBoConfiguration();
            DALModulesManager.InitializeSequenceService();
        }

        /// <summary>
        /// Connect path for the UI client, in a fixed order. The managers must exist before any
        /// configuration-driven check runs. CheckIfOperationDataAlreadyInSeconds throws and so
        /// aborts the connection. Licensing settles ModuleSettings before the FP item groups and BO
        /// configuration are set up.
        /// </summary>
        public override void Connect(SAPbouiCOM.Application sboApplication)
        {
            // Set before base.Connect so that bubble event changes are logged from the start of
            // the connection.
            LogBubbleEventChanges = true;
            base.Connect(sboApplication);
            InitializeBLLandDALModulesManagers(DBConnectionParams);
            CheckSQLDBSettings();
            AddOperationItemGroup(ServiceManager.ConfigService.ItemGroupForOperation, ServiceManager.ConfigService.OperationItemValuationMethod);
            BxDatabaseManager.CheckReferentialIntegrityEnabled = false;

            if (IsStartedBySBO)
            {
                // SRF caching is set up only when SBO launched the add-on: cached files are
                // cleared if configuration asks for it, and forms are then saved to and loaded
                // from SRF.
                if (ServiceManager.ConfigService.SRFClearCacheOnStart)
                    RemoveSRFFiles();

                ShowBlueText(L.LoadingFormsFromSRFActive);
                SaveToSRF = true;
                LoadFromSRFWhenAvailable = true;
            }

            // Copies the configured advanced progress bar choice before any long-running step can
            // start a bar.
            myForceAdvancedProgressBar = ServiceManager.ConfigService.AdvancedProgressBar;
            CheckDisplayTimeUoM();
            // Throws a fatal exception unless configuration says operation times are already
            // stored in seconds.
            CheckIfOperationDataAlreadyInSeconds();
            StartLicensing();
            InitFPItemGroups();
            InitializeBoConfiguration();
        }

        /// <summary>
        /// Copies MTO grouping, the quotation horizon and the PMX interface switch into the BO
        /// factory's shared configuration; it reads config and BLL state, so the managers must
        /// already be initialized.
        /// </summary>
        private void InitializeBoConfiguration()
        {
            BoConfiguration boConfiguration = BxPPSBOFactoryImpl.Me.BoConfiguration;
            boConfiguration.MTOAutoGroup = ServiceManager.ConfigService.MTOAutoGroup;
            boConfiguration.MTOQuotationHorizon = ServiceManager.ConfigService.MTOQuotationHorizon;
            boConfiguration.PMXInterfaceEnabled = BLLModulesManager.GetBLLModule().PMXInterfaceEnabled;
        }

        /// <summary>
        /// Resolves the configured base material, component and main product item group names to
        /// codes and passes each code with its name to a new FPItemGroups; the object is not kept
        /// here, so constructing it is the only effect.
        /// </summary>
        private void InitFPItemGroups()
        {
            int baseMaterialGroupCode = BLLModulesManager.GetBLLModule().ItemGroupCodeGetByName(DBConnectionParams, ServiceManager.ConfigService.FPBaseMaterialItemGroup);
            int componentGroupCode = BLLModulesManager.GetBLLModule().ItemGroupCodeGetByName(DBConnectionParams, ServiceManager.ConfigService.FPComponentItemGroup);
            int mainProductGroupCode = BLLModulesManager.GetBLLModule().ItemGroupCodeGetByName(DBConnectionParams, ServiceManager.ConfigService.FPMainProductItemGroup);

            KeyValuePair<int, string> baseMaterialGroup = new KeyValuePair<int, string>(baseMaterialGroupCode, ServiceManager.ConfigService.FPBaseMaterialItemGroup);
            KeyValuePair<int, string> componentGroup = new KeyValuePair<int, string>(componentGroupCode, ServiceManager.ConfigService.FPComponentItemGroup);
            KeyValuePair<int, string> mainProductGroup = new KeyValuePair<int, string>(mainProductGroupCode, ServiceManager.ConfigService.FPMainProductItemGroup);

            new FPItemGroups(baseMaterialGroup, componentGroup, mainProductGroup);
        }

        /// <summary>
        /// Bitmap file names for the MTO and load-from-BoM icons; virtual so a derived application
        /// can return other file names.
        /// </summary>
        public virtual string RightMenuIcon_MTOPlanning
        {
            get { return "mtoPlanning.bmp"; }
        }

        public virtual string RightMenuIcon_MTOOrders
        {
            get { return "mtoOrders.bmp"; }
        }

        public virtual string RightMenuIcon_MTOGraph
        {
            get { return "mtoGraph.bmp"; }
        }

        public virtual string RightMenuIcon_MTOGrouping
        {
            get { return "mtoGrouping.bmp"; }
        }

        public virtual string RightMenuIcon_MTOReferences
        {
            get { return "mtoReferences.bmp"; }
        }

        public virtual string RightMenuIcon_LoadFromBoM
        {
            get { return "loadFromBoM.bmp"; }
        }

        /// <summary>
        /// Runs once per instance: later calls return at once because the module is kept. The
        /// checks run in order, and later ones overwrite the flags set by earlier ones. Example: a
        /// user with MTO and PDC licenses but no basic license goes through EnableMTO (mode MTO),
        /// then EnablePDCOnlyMode (mode PDC, PDC-only on), then the MTO-without-basic block, which
        /// turns PDC and PDC-only off and MTO on. AddOnMode stays PDC.
        /// </summary>
        protected void StartLicensing()
        {
            if (myLicensingModule != null)
                return;

            myLicensingModule = new BxExtensionModules.TxLicensingModule.TxLicensingModule(DBConnectionParams);
            myLicensingModule.Initialize(this);

            // The warning about unassigned licenses is given only on or after the global sunrise
            // date.
            if (GetDateTimeNow() >= BxExtensionModules.TxLicensingModule.TxLicensingModule.GlobalLicensingSunriseDate)
                myLicensingModule.CheckIfNoLicenseAssignedAndWarn(this);

            if (myLicensingModule.CheckLicenseForCurrentUser(this, LIC_BXMTO))
                ModuleSettings.EnableMTO();

            if (!myLicensingModule.CheckLicenseForCurrentUser(this, LIC_BXPPSBASIC) && myLicensingModule.CheckLicenseForCurrentUser(this, LIC_BXPDC))
                ModuleSettings.EnablePDCOnlyMode();

            // Reduces the add-on to MTO alone when the user has MTO but not the basic license,
            // overriding anything set above.
            if (!myLicensingModule.CheckLicenseForCurrentUser(this, LIC_BXPPSBASIC) && myLicensingModule.CheckLicenseForCurrentUser(this, LIC_BXMTO))
            {
                ModuleSettings.ProductionBaseEnabled = false;
                ModuleSettings.PDCSerialBatchEnabled = false;
                ModuleSettings.PDCOnlyModeEnabled = false;
                ModuleSettings.PDCEnabled = false;
                ModuleSettings.MTOEnabled = true;
                ModuleSettings.MaCCEnabled = false;
                ModuleSettings.MaCCEnabledForProductionOrder = false;
                ModuleSettings.BXSalesPackEnabled = false;
            }

            // A basic license, or an attached debugger below, turns every module flag back on,
            // whatever the previous checks decided.
            if (myLicensingModule.CheckLicenseForCurrentUser(this, LIC_BXPPSBASIC))
                EnableAllModules();

            if (Debugger.IsAttached)
                EnableAllModules();
        }

        /// <summary>
        /// Sets every flag true, PDCOnlyModeEnabled included, and leaves AddOnMode unchanged.
        /// </summary>
        private static void EnableAllModules()
        {
            ModuleSettings.ProductionBaseEnabled = true;
            ModuleSettings.PDCSerialBatchEnabled = true;
            ModuleSettings.PDCOnlyModeEnabled = true;
            ModuleSettings.PDCEnabled = true;
            ModuleSettings.MTOEnabled = true;
            ModuleSettings.MaCCEnabled = true;
            ModuleSettings.MaCCEnabledForProductionOrder = true;
            ModuleSettings.BXSalesPackEnabled = true;
        }

        /// <summary>
        /// Before the global licensing start date every function counts as licensed. After that
        /// date, licensing is started if needed. The user passes with a basic license, or with a
        /// PDC license while PDC-only mode is on. Otherwise an error text is shown and false is
        /// returned.
        /// </summary>
        public bool CheckBXPPSBasicLicenseAndShowIfErrorInStatus()
        {
            if (GetDateTimeNow() < BxExtensionModules.TxLicensingModule.TxLicensingModule.GlobalLicensingStartDate)
                return true;

            if (myLicensingModule == null)
                StartLicensing();

            bool licensed = (ModuleSettings.PDCOnlyModeEnabled && myLicensingModule.CheckLicenseForCurrentUser(this, LIC_BXPDC))
                            || myLicensingModule.CheckLicenseForCurrentUser(this, LIC_BXPPSBASIC);
            if (!licensed)
            {
                ShowErrorText(L.ThisBXFunctionIsNotLicensedNoLicenseIsAs);
                return false;
            }
            return true;
        }

        protected void CheckIfOperationDataAlreadyInSeconds()
        {
            if (!ServiceManager.ConfigService.OperationTimeUnitsInSecondsInDB)
                throw new Exception(L.FATALOperationTimesHaveNotBeenConvertedTo);
        }

        /// <summary>
        /// Checks the default display time unit. An empty code, or one the master data does not
        /// know, is replaced by the seconds unit's code and the user is told. A known code is left
        /// as it is.
        /// </summary>
        protected void CheckDisplayTimeUoM()
        {
            string timeUoM = ServiceManager.ConfigService.DisplayTimeUoMDefault;
            if (BxCoreUtility.IsEmpty(timeUoM))
            {
                ServiceManager.ConfigService.DisplayTimeUoMDefault = BLLModulesManager.GetUnitConversionModule().TimeUnits.GetSecondsUnit().Code;
                MessageBox(L.NoDefaultTimeUoMFoundFormat(BLLModulesManager.GetUnitConversionModule().TimeUnits.GetSecondsUnit().Name));
            }
            else
            {
                BxPPSDataSet.TimeUnitsRow timeUnitRow = BLLModulesManager.GetMasterDataBLLModule().TimeUnitsGetByKey(DBConnectionParams, timeUoM);
                if (timeUnitRow == null)
                {
                    ServiceManager.ConfigService.DisplayTimeUoMDefault = BLLModulesManager.GetUnitConversionModule().TimeUnits.GetSecondsUnit().Code;
                    MessageBox(L.DefaultTimeUoMInvalidFormat(timeUoM, BLLModulesManager.GetUnitConversionModule().TimeUnits.GetSecondsUnit().Name));
                }
            }
        }

        public void CheckBitmaps()
        {
            string sourceDirectory = Assembly.GetExecutingAssembly().CodeBase;
            if (sourceDirectory.StartsWith("file:///"))
                sourceDirectory = sourceDirectory.Substring("file:///".Length);
            sourceDirectory = Path.Combine(Path.GetDirectoryName(sourceDirectory), "treeviewimg");

            if (Directory.Exists(sourceDirectory))
            {
                string sboBitmapDirectory = BxDALforSBODIAPI.BxUtility.PathGetFullSBOBitMapDir(DIApplication.DICompany._DICompany);
                string bxImagesDirectory = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagesDir(DIApplication.DICompany._DICompany);

                if (!Directory.Exists(sboBitmapDirectory))
                {
                    MessageBox(L.SBOImagePathNotExistsFormat(sboBitmapDirectory));
                    DebugWriteLine(L.SBOImagePathNotValidFormat(sboBitmapDirectory));
                }
                else
                {
                    // The add-on images directory is created on demand, but only after the SBO
                    // bitmap directory has been found.
                    if (!Directory.Exists(bxImagesDirectory))
                    {
                        DebugWriteLine(L.CreatingBxBitmapDirectoryFormat(bxImagesDirectory));
                        Directory.CreateDirectory(bxImagesDirectory);
                    }

                    foreach (string sourceFile in Directory.GetFiles(sourceDirectory))
                    {
                        string targetFile = Path.Combine(bxImagesDirectory, Path.GetFileName(sourceFile));
                        if (!File.Exists(targetFile))
                            File.Copy(sourceFile, targetFile);
                    }
                }
            }
        }

        /// <summary>
        /// Only warns when the SQL user name is blank; the connection continues.
        /// </summary>
        protected virtual void CheckSQLDBSettings()
        {
            if (BxCoreUtility.IsEmpty(ServiceManager.ConfigService.SQLDatabaseUser))
            {
                MessageBox(L.WarningSQLDBUsernameIsNotFilledGoToAdministrationSetupGeneralBxSQLParams, 0, L.Ok, null, null);
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public virtual BxExtensionModules.BxReportModule.BxReportModule ReportModule
        {
            get
            {
                if (myReportModule == null)
                    myReportModule = new BxExtensionModules.BxReportModule.BxReportModule(this);
                return myReportModule;
            }
        }

        /// <summary>
        /// Returns a new parameters object on every read.
        /// </summary>
        protected override TxIndexAndFKParameters IndexAndFKParameters
        {
            get
            {
                return new BxPPSIndexAndFKParameters(this);
            }
        }

        protected override void OnBeforeCreatingIndexes()
        {
        }

        /// <summary>
        /// Once indexes exist, the BLL module adds its includes for them and for SBO indexes.
        /// </summary>
        protected override void OnAfterIndexesCreated()
        {
            BLLModulesManager.GetBLLModule().AddIncludesForIndexesAndSBOIndexes(DBConnectionParams);
        }

        /// <summary>
        /// Casts the base service manager to the add-on's own type, which is the type
        /// CreateServiceManager builds.
        /// </summary>
        public BxPPSServiceManager ServiceManager
        {
            get
            {
                return (BxPPSServiceManager)base.ServiceManager;
            }
        }

        protected override string HelpBaseFileName
        {
            get
            {
                return "BxPPS";
            }
        }

        /// <summary>
        /// Resource managers are set up only for UI connections; BrokerConnect sets myBrokerOnly
        /// before this runs.
        /// </summary>
        protected override BxServiceManager CreateServiceManager()
        {
            if (!myBrokerOnly)
                SetupResourceManagers();
            return new BxPPSServiceManager(this);
        }

        public virtual BxMenuItem AppendAdminMenuWithStringType(BxMenuItem menu, string mid, string title)
        {
            return AppendAdministratorMenu(menu, mid, title, BxMenuType.String);
        }

        /// <summary>
        /// Records the ID as an administrator menu (once per ID) and then appends it like any other
        /// menu.
        /// </summary>
        public virtual BxMenuItem AppendAdministratorMenu(BxMenuItem menu, string mid, string title, BxMenuType type)
        {
            if (!myAdminMenuIDs.Contains(mid))
                myAdminMenuIDs.Add(mid);
            return AppendMenu(menu, mid, title, type);
        }

        /// <summary>
        /// Builds all add-on menus. With the production base off, the tools and data management
        /// popups appear only when MTO is on. With it on, the full tools, data management, setup,
        /// production and report menus are added, plus the food module menus if configured. Titles
        /// follow the allocation mode: resource titles for multi-dimension allocation, work center
        /// titles otherwise. The add-on, settings, PDC and MTO scenario menus follow in either
        /// case. MaCC and drag-and-relate menus need the production base.
        /// </summary>
        public override void ConstructMenus(SBODIVVLanguageEnum language)
        {
            if (DoNotStartAddOn)
                return;

            // Starts licensing here as well, so ModuleSettings is settled before any flag is read,
            // even if Connect has not run it.
            StartLicensing();
            AppendAttendanceJournalReportMenus();

            if (!ModuleSettings.ProductionBaseEnabled)
            {
                if (ModuleSettings.MTOEnabled)
                {
                    myBXPPSToolsMenus = AppendMenu(ToolsMenu, "BXPPSExtMTOMn", L.MNU_melnomexBXMTO, BxMenuType.PopUp);
                    ConstructStandardBxMenus(language, myBXPPSToolsMenus, out myBXDataManagement);
                    AppendBXDataManagementMenusProductionBaseDisabledAndMTOEnabled();
                    AppendMainBXPPSToolsMenusProductionBaseDisabledAndMTOEnabled();
                }
            }
            else
            {
                myBXPPSToolsMenus = AppendMenu(ToolsMenu, "BXPPSExtMn", L.MNU_melnomexBX, BxMenuType.PopUp);
                ConstructStandardBxMenus(language, myBXPPSToolsMenus, out myBXDataManagement);
                AppendBXDataManagementMenusProductionBaseEnabled();
                AppendDeveloperToolsMenus();
                AppendSRFFileManagementMenus();

                if (ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
                {
                    AppendSetupProductionMenus(L.ResourceFeatures);
                    AddMainProductionMenus(L.ResourceUnavailabilityManagement);
                    // The production reports popup is looked up under a fixed SBO menu ID and kept
                    // for AppendMenuToProductionReports.
                    myProductionReportsMenu = ProductionMenu.SubMenuItem("43542");
                    AppendProductionReportsMenus(L.ResourceUsageChart, L.ResourceTimeDiagram, L.ResourceAllocations);
                }
                else
                {
                    AppendSetupProductionMenus(L.WorkCenterFeatures);
                    AddMainProductionMenus(L.WorkCenterUnavailabilityManagement);
                    myProductionReportsMenu = ProductionMenu.SubMenuItem("43542");
                    AppendProductionReportsMenus(L.WorkCenterUsageChart, L.WorkCenterTimeDiagram, L.WorkCenterAllocations);
                }

                if (ServiceManager.ConfigService.FoodModuleEnable)
                {
                    AppendFlexProdMenus();
                    AppendRecipesMenus();
                }
            }

            AppendBXPPSAddOnMenus();

            // Debug and test entries are added only when SBO did not start the add-on; they go
            // into the tools popup.
            if (!IsStartedBySBO)
                AppendDebugMenus();

            // The settings entry goes under a fixed SBO menu ID and is recorded as an
            // administrator menu.
            BxMenuItem administrationSetupMenu = GetMenuItem("8448");
            AppendAdminMenuWithStringType(administrationSetupMenu, "BXPStng", L.BxSettingsMenu);

            AppendPDCMenus();

            // The MTO scenario entry goes into the MRP menu with the MTO planning bitmap from the
            // add-on images directory.
            if (ModuleSettings.MTOEnabled)
            {
                AddMenu(MRPMenu, "BxMTOScn", L.MNU_MakeToOrderScenario, BxMenuType.String, 3,
                        BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(DICompany._DICompany, RightMenuIcon_MTOPlanning));
            }

            if (ModuleSettings.ProductionBaseEnabled)
            {
                AppendMaCCMenus();
                AppendDragAndRelateMenus();
            }
        }

        /// <summary>
        /// These three helpers append to the popups stored by ConstructMenus, so they must run
        /// after those fields are set; only the data management helper records administrator IDs.
        /// </summary>
        private void AppendMenuToBXPPSTools(string mid, string title)
        {
            AppendMenuWithStringType(myBXPPSToolsMenus, mid, title);
        }

        private void AppendMenuToBXDataManagement(string mid, string title)
        {
            AppendAdminMenuWithStringType(myBXDataManagement, mid, title);
        }

        private void AppendMenuToProductionReports(string mid, string title)
        {
            AppendMenuWithStringType(myProductionReportsMenu, mid, title);
        }

        private void AppendMainBXPPSToolsMenusProductionBaseDisabledAndMTOEnabled()
        {
            AppendMenuToBXPPSTools("BxMTOPRB", L.MTOProblemReport);
            AppendMenuToBXPPSTools("BXPPSLDSRM", L.MNU_LoadSaveFormsFromSRF);
            AppendMenuToBXPPSTools("BXPPSMTOAbout", L.MNU_AboutMelnomexBXMTO);
        }

        /// <summary>
        /// Add-ons menu popup with settings and license administration, both recorded as
        /// administrator menus.
        /// </summary>
        private void AppendBXPPSAddOnMenus()
        {
            BxMenuItem addOnMenu = AppendMenu(AddOnsMenu, "BXPPSADD", L.BxPPSAddOn, BxMenuType.PopUp);
            AppendAdminMenuWithStringType(addOnMenu, "BXPStngX", L.BxSettingsMenu);
            AppendAdminMenuWithStringType(addOnMenu, "BXPPSLCADMX", TxLocalization.F.BXLicenseAdministration);
        }

        private void AppendDeveloperToolsMenus()
        {
            BxMenuItem developerTools = AppendMenu(myBXPPSToolsMenus, "BXPPSDevTs", L.MNU_DeveloperTools, BxMenuType.PopUp);
            AppendLanguageDictionaryMenus(developerTools);
            AppendAdminMenuWithStringType(developerTools, "BXPADLGV", L.MNU_AuditLogView);
            AppendAdminMenuWithStringType(developerTools, "BXPPSEvTrc", L.MNU_EnableDisableEventTracing);
            // The MRP trace visualizer entry appears only when the configuration switch is set.
            if (ServiceManager.ConfigService.MRP_ShowVisualDebugDialog)
                AppendAdminMenuWithStringType(developerTools, "BXPPSMDTRV", L.MRPDebugTraceVisualizer);
            AppendAdminMenuWithStringType(developerTools, "BXPPSRSNA", L.MNU_ShowAllocationSummary);
            AppendAdminMenuWithStringType(developerTools, "BXPPSDemMd", L.MNU_ToggleDemoMode);
            AppendAdminMenuWithStringType(developerTools, "BXPPSSDNR", L.MNU_ShowDragAndRelate);
        }

        private void AppendSRFFileManagementMenus()
        {
            BxMenuItem srfMenu = AppendMenu(myBXPPSToolsMenus, "BXPPSSRFFM", L.MNU_SRFFileManagement, BxMenuType.PopUp);
            AppendMenuWithStringType(srfMenu, "BXPPSLDSRF", L.MNU_LoadSaveFormsFromSRF);
            AppendMenuWithStringType(srfMenu, "BXPPSRMSRFs", L.MNU_RemoveSRFFiles);
            // The About entry with ID BXPPSAbout goes into the tools popup, not the SRF popup;
            // IsNotProductionBaseAndPPSAddOnAlsoRunning checks for this ID.
            AppendMenuToBXPPSTools("BXPPSAbout", L.MNU_AboutMelnomexBX);
        }

        /// <summary>
        /// Attendance journal administration and its report popup go under the human resources
        /// menu, whatever the module settings.
        /// </summary>
        private void AppendAttendanceJournalReportMenus()
        {
            AddMenu(HumanResourcesMenu, "BXPAJA", L.AttendanceJournalAdministration, BxMenuType.String, 1);
            BxMenuItem reportsMenu = AppendMenu(HumanResourcesMenu, "BXPAJR", L.AttendanceJournalReports, BxMenuType.PopUp);
            AppendMenuWithStringType(reportsMenu, "BXPATAR", L.AttendanceTimeAccountReport);
            AppendMenuWithStringType(reportsMenu, "BXPATL", L.AttendanceList);
            AppendMenuWithStringType(reportsMenu, "BXPAWL", L.AttendanceWorkLog);
            AppendMenuWithStringType(reportsMenu, "BXPAJER", L.AttendanceJournalErrorReport);
        }

        private void AppendLanguageDictionaryMenus(BxMenuItem developerTools)
        {
            BxMenuItem languageMenu = AppendMenu(developerTools, "BXPPSLng", TxLocalization.F.MNU_LanguageDictionary, BxMenuType.PopUp);
            AppendAdminMenuWithStringType(languageMenu, "BXPPSTUUV", TxLocalization.F.MNU_TranslateUTUDFVVDescriptions);
            AppendAdminMenuWithStringType(languageMenu, "BXPPSLANGL", TxLocalization.F.MNU_ReloadLanguageTranslationFile);
            AppendAdminMenuWithStringType(languageMenu, "BXPPSDEBUG", TxLocalization.F.ChangeDebugMode);
            AppendAdminMenuWithStringType(languageMenu, "BXPPSTCEx", TxLocalization.F.ExportTranslationCustomizationTableToCSV);
            AppendAdminMenuWithStringType(languageMenu, "BXPPSTCIm", TxLocalization.F.ImportTranslationCustomizationFromCSV);
            AppendAdminMenuWithStringType(languageMenu, "BXPPSTRCUS", TxLocalization.F.TranslationCustomization);
        }

        /// <summary>
        /// Data management entries for full production mode; the SOL reference fix appears only
        /// when MTO is on.
        /// </summary>
        private void AppendBXDataManagementMenusProductionBaseEnabled()
        {
            AppendMenuToBXDataManagement("BXPREMIND", L.MNU_RemoveIndices);
            AppendMenuToBXDataManagement("BXPREIIND", L.MNU_ReInstallIndices);
            AppendMenuToBXDataManagement("BXPPSVLDDB", L.MNU_ValidateBXDataConsistency);
            AppendMenuToBXDataManagement("BXPPSEnblDBCV", L.MNU_EnableDisableAutomatedDBConsistencyValidations);
            AppendMenuToBXDataManagement("BXPPSITNT", L.InstallTransactionNotification);
            AppendMenuToBXDataManagement("BXPPSITNR", L.RemoveTransactionNotification);
            AppendMenuToBXDataManagement("BXPPSIFKY", L.InstallForeignKeys);
            AppendMenuToBXDataManagement("BXPPSRFKY", L.RemoveForeignKeys);
            AppendMenuToBXDataManagement("BXPPSINSUQS", L.MNU_ReInstallBXUserQueries);
            AppendMenuToBXDataManagement("BXPPSAutRepB", L.MNU_AutomaticRepairingOfBoMs);
            AppendMenuToBXDataManagement("BXPPSAutRepP", L.MNU_AutomaticRepairingOfProdOrders);
            if (ModuleSettings.MTOEnabled)
                AppendMenuToBXDataManagement("BxMTOFIX", L.MNU_FixSOLReferences);
            AppendMenuToBXDataManagement("BXPPSCapIn", L.MNU_AutomaticRepairingOfResourceCapacityInconsistencies);
            AppendMenuToBXDataManagement("BXPPSIBOM", L.MNU_ImportBoM);
            AppendMenuToBXDataManagement("BXPPSIMANO", L.MNU_ImportManOp);
            AppendMenuToBXDataManagement("BXPPSIPROR", L.MNU_ImportProdOrder);
            AppendMenuToBXDataManagement("BXPPSRemUnOp", L.MNU_RemoveUnreferencedProdOrderOperations);
            AppendMenuToBXDataManagement("BXPPSRmUnBOp", L.MNU_RemoveUnreferencedProdTreeOperations);
            AppendMenuToBXDataManagement("BxFAPDC", L.MNU_FreeAllocationsByPDCBookingsBasedOnUserQuery);
            AppendMenuToBXDataManagement("BxFARCS", L.MNU_FreeAllocationsAndRemoveCapacitySegments);
        }

        /// <summary>
        /// Reduced data management set for MTO without the production base; here the SOL reference
        /// fix is always present.
        /// </summary>
        private void AppendBXDataManagementMenusProductionBaseDisabledAndMTOEnabled()
        {
            AppendMenuToBXDataManagement("BXPREMIND", L.MNU_RemoveIndices);
            AppendMenuToBXDataManagement("BXPREIIND", L.MNU_ReInstallIndices);
            AppendMenuToBXDataManagement("BxMTOFIX", L.MNU_FixSOLReferences);
        }

        /// <summary>
        /// Employee, tool and constraint setup entries appear only with multi-dimension allocation.
        /// </summary>
        private void AppendSetupProductionMenus(string featuresMenuTitle)
        {
            BxMenuItem setupProduction = AppendMenu(SetupMenu, "BXPPSSetupPrd", L.Production, BxMenuType.PopUp);
            AppendMenuWithStringType(setupProduction, "BXPPSShtD", L.ShiftDayTypes);
            AppendMenuWithStringType(setupProduction, "BXPPSShtP", L.ShiftPlans);
            AppendMenuWithStringType(setupProduction, "BXPPSRESFR", featuresMenuTitle);
            AppendMenuWithStringType(setupProduction, "BXPPSWoCe", L.WorkCenters);
            if (ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
            {
                AppendMenuWithStringType(setupProduction, "BXPPSEmpR", L.Employees);
                AppendMenuWithStringType(setupProduction, "BXPPSTool", L.Tools);
                AppendMenuWithStringType(setupProduction, "BXPPSCons", L.Constraints);
            }
            AppendMenuWithStringType(setupProduction, "BXPPSReasons", L.Reasons);
        }

        /// <summary>
        /// Fixed production menu entries; only the unavailability title changes with the allocation
        /// mode.
        /// </summary>
        private void AddMainProductionMenus(string unavailabilityManagementMenuTitle)
        {
            AddMenu(ProductionMenu, "BXPPSMANOP", L.ManufacturingOperations, BxMenuType.String, 1);
            AddMenu(ProductionMenu, "BXPPSIMFO", L.InventoryManagementForOutsourcing, BxMenuType.String, 5);
            AddMenu(ProductionMenu, "BXPPSWCUA", unavailabilityManagementMenuTitle, BxMenuType.String, 6);
            AddMenu(ProductionMenu, "BXPPSPPOAM", L.ProductionManagementCockpit, BxMenuType.String, 7);
            AddMenu(ProductionMenu, "BXPPSMASHO", L.MaterialShortageDetection, BxMenuType.String, 8);
        }

        private void AppendFlexProdMenus()
        {
            BxMenuItem flexProdMenu = AppendMenu(ProductionMenu, "BXFLEXPR", L.FlexibleProduction, BxMenuType.PopUp);
            AppendMenuWithStringType(flexProdMenu, "BXFPDP", L.DailyProductionPlan);
        }

        private void AppendRecipesMenus()
        {
            BxMenuItem recipesMenu = AppendMenu(ProductionMenu, "BXRECIPE", L.Recipes, BxMenuType.PopUp);
            AppendMenuWithStringType(recipesMenu, "BXREMREL", L.RecipeMassRelease);
            AppendMenuWithStringType(recipesMenu, "BXRECEDT", L.RecipeEditor);
        }

        private void AppendDragAndRelateMenus()
        {
            AppendDragAndRelateMenu("PPSBoMTree", L.BoMTree);
            AppendDragAndRelateMenu("PPSBoMTWOO", L.BoMTreeWOOperations);
            AppendDragAndRelateMenu("PPSBoMUsage", L.BOMUsage);
            AppendDragAndRelateMenu("PPSMaW", L.ProductionMaterialRequirements);
            AppendDragAndRelateMenu("PPSMatG", L.MaterialAccountGrid);
            AppendDragAndRelateMenu("PPSMatH", L.MaterialAccountDiagram);
            AppendDragAndRelateMenu("PPSSeqD", L.OperationsSequenceDiagram);
            AppendDragAndRelateMenu("PPSJobR", L.JobRequirementsReport);
            AppendDragAndRelateMenu("PPSAllS", L.AllocationStatus);
        }

        /// <summary>
        /// Adds nothing unless MaCC is enabled.
        /// </summary>
        private void AppendMaCCMenus()
        {
            if (ModuleSettings.MaCCEnabled)
            {
                BxMenuItem maccMenu = AppendMenu(ProductionMenu, "BxPPSMaCC", L.MaCC, BxMenuType.PopUp);
                AppendMenuWithStringType(maccMenu, "BXPPSMaCCT", L.MaCCCostTypes);
                AppendMenuWithStringType(maccMenu, "BXPPSMaCIC", L.MaCCIntermediateCosts);
                AppendMenuWithStringType(maccMenu, "BXPPSMaCCCS", L.MaCCCostSchemas);
                AppendMenuWithStringType(maccMenu, "BXPPSMaCCPS", L.MaCCPriceSchemas);
                AppendMenuWithStringType(maccMenu, "BXPPMCCCPL", L.MaCCCalculatePriceLists);
                AppendMenuWithStringType(maccMenu, "BXPPMCCCPT", L.MaCCCalculateProductTrees);
                AppendMenuWithStringType(maccMenu, "BXPLSTCBOM", L.ListOfCalculatedBillOfMaterials);
                AppendMenuWithStringType(maccMenu, "BXPLSTOCPO", L.ListOfCalculatedProductionOrders);
            }
        }

        /// <summary>
        /// PDC popup only when PDC is enabled; the rejected batch entry also depends on a
        /// configuration switch.
        /// </summary>
        private void AppendPDCMenus()
        {
            if (ModuleSettings.PDCEnabled)
            {
                BxMenuItem pdcMenu = AddMenu(ProductionMenu, "BXPPSPDC", L.PDC, BxMenuType.PopUp, 10);
                AppendMenuWithStringType(pdcMenu, "BXPPSPDCOT", L.PDCBookingsOfficeTerminal);
                AppendMenuWithStringType(pdcMenu, "BXPPSPDCSG", L.PDCSheetGenerator);
                AppendMenuWithStringType(pdcMenu, "BXPPSPDCAdmin", L.PDCAdministration);
                AppendMenuWithStringType(pdcMenu, "BXPPSPDCZ", L.SimplePDCShopFloorWizard);
                if (ServiceManager.ConfigService.PDCManagingRejectedBatchedPDCTransactions)
                    AppendMenuWithStringType(pdcMenu, "BXPPSMRB", L.ManagingRejectedBatchPDCTransactions);
            }
        }

        private void AppendProductionReportsMenus(string usageChartMenuTitle, string timeDiagramMenuTitle, string allocationViewMenuTitle)
        {
            AppendMenuToProductionReports("BXPPSJBRQ", L.JobRequirements);
            AppendMenuToProductionReports("BXPPSMTRQ", L.MaterialRequirements);
            AppendMenuToProductionReports("BXPPSOPRO", L.MissingPartsForManufacturing);
            AppendMenuToProductionReports("BXPPSREAL", allocationViewMenuTitle);
            AppendMenuToProductionReports("BXPPSRECW", L.WorkCenterCapacityUsage);
            AppendMenuToProductionReports("BXPPSOPDPR", L.OperationDelayPrognosis);
            AppendMenuToProductionReports("BXPPSOMOM", L.OutsourcedManufacturingOverview);
            AppendMenuToProductionReports("BXPPSOMOCH", L.OutsourcedManufacturingOverviewChart);
            AppendMenuToProductionReports("BXPRESREP", L.JobSchedulingControlPanel);
            AppendMenuToProductionReports("BXPPSWCUC", usageChartMenuTitle);
            AppendMenuToProductionReports("BXPPSWCT", timeDiagramMenuTitle);
        }

        /// <summary>
        /// Also turns off loading forms from SRF for this session. The last entry is the exit menu,
        /// whose ID follows the add-on mode.
        /// </summary>
        private void AppendDebugMenus()
        {
            LoadFromSRFWhenAvailable = false;
            AppendMenuToBXPPSTools("BXPPSReportTest", "Report Test");
            AppendMenuToBXPPSTools("BXPPSTST4ANNA", "Test Anna Stuff");
            AppendMenuToBXPPSTools("BXPPSTST4BERT", "Test Bert Stuff");
            AppendMenuToBXPPSTools("BXPPSTSTM", "Test Something");
            AppendMenuToBXPPSTools("BXPPSTST4CLEO", "Test Cleo Stuff");
            AppendMenuToBXPPSTools("BXPPSTST4DOR", "Test Dora Stuff");
            AppendMenuToBXPPSTools("BXPPSTST1EMI", "Test Emil Stuff");
            AppendMenuToBXPPSTools("BXPPSFi-Fi", "Test Finn Stuff");
            AppendMenuToBXPPSTools("BXPPSEXCPT", "Throw an Exception");
            AppendMenuToBXPPSTools("BXPPSLPOMO", L.MNU_LinkProdOrderMaterialsToOperations);
            AppendMenuToBXPPSTools("BXPPSCSBDB", "Create Skateboard Demo Data");
            AppendMenuToBXPPSTools("BXPPSCBKDB", "Create Bike World(R) Demo Data");
            AppendMenuToBXPPSTools("BXPPSCMIT", "Create Many Test Items");
            AppendMenuToBXPPSTools("BXPPSVRF", "Verify SBO Fields");
            AppendMenuToBXPPSTools("BXPPSMTXC", "Reorder Matrix Columns");
            AppendMenuToBXPPSTools("BXPPSTPC2", "Validate Operation Materials Chain");
            AppendMenuToBXPPSTools("BXPPSFKVAL", "Validate Database FK Integrity");
            AppendMenuToBXPPSTools(GetExitMenuID(), L.MNU_ExitMelnomexBX);
        }

        /// <summary>
        /// PPS, and any mode not listed, get BXPPSExitMnu.
        /// </summary>
        private static string GetExitMenuID()
        {
            switch (ModuleSettings.AddOnMode)
            {
                case BxPPSAddOnMode.PDC:
                    return "BXPDCExitMnu";
                case BxPPSAddOnMode.MTO:
                    return "BXMTOExitMnu";
                case BxPPSAddOnMode.SP:
                    return "BXSPExitMnu";
                default:
                    return "BXPPSExitMnu";
            }
        }

        /// <summary>
        /// Processes PDC bookings that are not undone, returned by the BLL query for the current
        /// time and the stored delete-allocation date. Each booking frees its allocations through
        /// the MRP service delegate. The stored date moves to today only when every booking
        /// succeeds. Any other failure is passed to HandleException, and the progress bar is
        /// stopped in every case.
        /// </summary>
        private void FreeAllocationsByPDCBookingsBasedOnUserQuery()
        {
            try
            {
                StartProgressBar(L.MNU_FreeAllocationsByPDCBookingsBasedOnUserQuery, 2);
                IncrementProgressBar();

                // Taken before processing, so the stored date is the start day even if the run
                // passes midnight.
                DateTime today = DateTime.Today;
                BxPPSDataSet.PDCBookingDataTable bookings = BLLModulesManager.GetBLLModule().PDCBookingTableQueryNotUndoneByProcessState(
                        DBConnectionParams, 0, false, GetDateTimeNow(), ServiceManager.ConfigService.PDCDeleteAllocationDate, true);
                string message = null;
                bool allProcessed = true;

                for (int index = 0; index < bookings.Count; index++)
                {
                    BxPPSDataSet.PDCBookingRow booking = bookings[index];
                    try
                    {
                        // Each booking is processed as a clone in its own one-row table, accepted
                        // so that it starts in the unchanged state; the queried table itself is
                        // not modified.
                        BxPPSDataSet.PDCBookingDataTable bookingTable = BxPPSDataSet.Me.NewPDCBookingDataTable();
                        BxPPSDataSet.PDCBookingRow bookingCopy = bookingTable.NewPDCBookingRow();
                        BxCoreUtility.CloneRow(booking, bookingCopy);
                        bookingTable.AddPDCBookingRow(bookingCopy);
                        bookingTable.AcceptChanges();

                        BLLModulesManager.GetBLLModule().PDCBookingProcess(DBConnectionParams, bookingCopy, ref message,
                                new BxPPSBLLModule.FreeAllocationForOperationDelegate(ServiceManager.OpenBxPPSBSMRP().FreeAllocationsForOperation),
                                1, 1000);
                    }
                    catch (Exception e)
                    {
                        // A failing booking does not stop the loop, but it keeps the stored date
                        // from advancing.
                        allProcessed = false;
                        string messages = e.Message;
                        string stackTraces = e.StackTrace;
                        // Walks the inner exception chain, joining messages and stack traces with
                        // commas, and writes them as a single debug line.
                        Exception inner = e;
                        while (inner.InnerException != null)
                        {
                            inner = inner.InnerException;
                            messages = messages + ", " + inner.Message;
                            stackTraces = stackTraces + ", STACKIN=" + inner.StackTrace;
                        }
                        DebugWriteLine("EXCEPTION= " + messages + System.Environment.NewLine + stackTraces);
                    }
                }

                if (allProcessed)
                    ServiceManager.ConfigService.PDCDeleteAllocationDate = today;
            }
            catch (Exception e)
            {
                try
                {
                    // Thread aborts are not reported, and a failure inside HandleException is
                    // swallowed so the finally block still stops the progress bar.
                    if (!(e is ThreadAbortException))
                        HandleException(e);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                StopProgressBar();
            }
        }

        /// <summary>
        /// Shows a staff form when EnableEasterEgg returns true; otherwise shows the about box with
        /// the stored database version.
        /// </summary>
        protected void OnAboutClicked()
        {
            if (EnableEasterEgg())
                new TxUserControlForm<UC_Staff>(this, BxFormBorderStyle.Sizable, "BXPSTFF", "The Staff", 640, 480, null);
            else
                DisplayAboutBox(ServiceManager.ConfigService.BxPPSDatabaseVersion);
        }

        /// <summary>
        /// Opens the same job scheduling control panel form, with the same form ID, as
        /// OnJobSchedulingControlPanelClicked.
        /// </summary>
        protected void OnStockFlowTableClicked()
        {
            new TxUserControlForm<GalnoVikContainer>(this, BxFormBorderStyle.None, "BXPJSCP", L.JobSchedulingControlPanel, 640, 500, null);
        }

        protected void OnJobSchedulingControlPanelClicked()
        {
            new TxUserControlForm<GalnoVikContainer>(this, BxFormBorderStyle.None, "BXPJSCP", L.JobSchedulingControlPanel, 640, 500, null);
        }

        /// <summary>
        /// Null gives an empty string. Longer text is cut after a warning to the user. Example:
        /// "ABCDEFG" with length 5 returns "ABCDE".
        /// </summary>
        private string TruncateDescription(string description, int length)
        {
            if (description == null)
                return "";

            if (description.Length > length)
            {
                MessageBox(L.DescriptionIsLongerThanCharactersWillBeTruncatedFormat(description, length));
                description = description.Substring(0, length);
            }
            return description;
        }

        /// <summary>
        /// Created once on first access and shared; OnApplicationConnected and
        /// OnAfterTablesCreatedOrUpgraded give it the DAL sequence service.
        /// </summary>
        public virtual BxPPSBusinessTransactions BusinessTransactions
        {
            get
            {
                if (myBusinessTransactionsCached == null)
                    myBusinessTransactionsCached = new BxPPSBusinessTransactions();
                return myBusinessTransactionsCached;
            }
        }

        /// <summary>
        /// Fixes sales order line references and shows the fixed count, followed by any error text.
        /// Production orders the fixer collected are handed to the scheduled reallocator; an empty
        /// list skips reallocation.
        /// </summary>
        protected void FixSOLReferences()
        {
            string errors;
            List<int> productionOrdersToReallocate = new List<int>();
            int fixedCount = BusinessTransactions.SOLReferences_Fixer(DBConnectionParams, null, ServiceManager.ConfigService.AllowMTOOrderTypeChange, out errors, productionOrdersToReallocate);

            string message = L.ReferencesHaveBeenSuccessfullyFixedFormat(fixedCount);
            if (!BxCoreUtility.IsEmpty(errors))
                message = message + System.Environment.NewLine + System.Environment.NewLine + errors;

            MessageBox(message);

            if (productionOrdersToReallocate.Count > 0)
                ServiceManager.ScheduledReallocator.ReAllocateByDocEntries(productionOrdersToReallocate);
        }

        protected void RemoveUnreferencedProdOrderOperations()
        {
            string message = L.RemoveUnreferencedProdOrderOperationsHasBeenSuccessfullyFinished;
            BLLModulesManager.GetBLLModule().RemoveUnreferencedProdOrderOperationsAndRelatedResourceRequirementsAndSuppliers(DBConnectionParams);
            MessageBox(message);
        }

        protected void RemoveUnreferencedProdTreeOperations()
        {
            string message = L.RemoveUnreferencedProdTreeOperationsHasBeenSuccessfullyFinished;
            BLLModulesManager.GetBLLModule().RemoveUnreferencedProdTreeOperationsAndRelatedResourceRequirementsAndSuppliersAndParameters(DBConnectionParams);
            MessageBox(message);
        }

        /// <summary>
        /// Runs only when the user picks the first button (Yes), which MessageBox reports as 1.
        /// </summary>
        protected void FreeAllocationsRemoveCapacitySegments()
        {
            if (MessageBox(L.PDCUndoMessageBoxWarning, 2, L.Yes, L.No, null) == 1)
            {
                string message = L.FreeAllocationsAndRemoveCapacitySegmentsFinished;
                BLLModulesManager.GetBLLModule().FreeAllocationsRemoveCapacitySegments(DBConnectionParams);
                MessageBox(message);
            }
        }

        /// <summary>
        /// Throws with the list of invalid constraints whenever the BLL returns any text; the green
        /// success text appears only when requested.
        /// </summary>
        private void ValidateFKConstraints(bool showOkMessage)
        {
            string invalidConstraints = BLLModulesManager.GetBLLModule().ValidateFKConstraints(DBConnectionParams);
            if (invalidConstraints.Length > 0)
                throw new Exception(L.FKConstraintsVerifiedSomeInvalidFormat(invalidConstraints));

            if (showOkMessage)
                ShowGreenText(L.FKConstraintsVerifiedValid);
        }

        private void ValidateBxIDColumns(bool showOkMessage)
        {
            string invalidColumns = ValidateBxIDColumns();
            if (invalidColumns.Length > 0)
                throw new Exception(L.BxIDColumnsVerifiedSomeInvalidFormat(invalidColumns));

            if (showOkMessage)
                ShowGreenText(L.BxIDColumnsVerifiedValid);
        }

        /// <summary>
        /// Sends the quoted table names of purchase orders, production orders and their lines, and
        /// product trees and their lines, to the BLL check; an empty result means all ID columns
        /// are valid.
        /// </summary>
        private string ValidateBxIDColumns()
        {
            List<string> tableNames = new List<string>();
            tableNames.Add(BxCoreUtility.QDBTableName(BxPPSDataSet.Me.PurchaseOrders));
            tableNames.Add(BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductionOrders));
            tableNames.Add(BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductionOrders_Lines));
            tableNames.Add(BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees));
            tableNames.Add(BxCoreUtility.QDBTableName(BxPPSDataSet.Me.ProductTrees_Lines));
            return BLLModulesManager.GetBLLModule().ValidateBxIDColumns(DBConnectionParams, tableNames);
        }

        /// <summary>
        /// Attaches the add-on's wrappers to SBO forms as they load, choosing by form type string.
        /// Nothing is attached when the base handler has cleared the bubble flag, and unknown form
        /// types are left alone.
        /// </summary>
        protected override void OnFormLoadEvent(SAPbouiCOM.Form form, ref BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnFormLoadEvent(form, ref eventData, bubbleEvent);

            if (!bubbleEvent.Value)
                return;

            switch (eventData.FormTypeEx)
            {
                case "65215":
                    ServiceManager.UIFactory.NewSBOFrm_OrderRecommendationsSelectionCriteria(form);
                    break;
                case "65217":
                    ServiceManager.UIFactory.NewSBOFrm_OrderRecommendationReport(form);
                    break;
                case "150":
                    ServiceManager.UIFactory.NewSBOFrm_ItemMasterData(form);
                    break;
                case "672":
                    ServiceManager.UIFactory.NewSBOFrm_BillOfMaterialsNew(form);
                    break;
                case "65211":
                    ServiceManager.UIFactory.NewSBOFrm_ProductionOrderNew(form);
                    break;
                case "65200":
                    // The MRP wizard is attached only when the production base or MTO is enabled.
                    if (ModuleSettings.ProductionBaseEnabled || ModuleSettings.MTOEnabled)
                        new SBOFrm_MRPWizard(this, form);
                    break;
                case "142":
                    ServiceManager.UIFactory.NewSBOFrm_PurchaseOrder(form);
                    break;
                case "540000988":
                    ServiceManager.UIFactory.NewSBOFrm_PurchaseQuotation(form);
                    break;
                case "1470000200":
                    ServiceManager.UIFactory.NewSBOFrm_PurchaseRequest(form);
                    break;
                case "139":
                    ServiceManager.UIFactory.NewSBOFrm_SalesOrder(form);
                    break;
                case "60091":
                    ServiceManager.UIFactory.NewSBOFrm_ARReserveInvoice(form);
                    break;
                case "60092":
                    ServiceManager.UIFactory.NewSBOFrm_APReserveInvoice(form);
                    break;
                case "149":
                    ServiceManager.UIFactory.NewSBOFrm_SalesQuotation(form);
                    break;
                case "810":
                    ServiceManager.UIFactory.NewSBOFrm_ProfitCenter(form);
                    break;
                case "65214":
                    ServiceManager.UIFactory.NewSBOFrm_ReceiptFromProduction(form);
                    break;
                case "65213":
                    ServiceManager.UIFactory.NewSBOFrm_IssueForProduction(form);
                    break;
                case "60100":
                    ServiceManager.UIFactory.NewSBOFrm_EmployeeMasterData(form);
                    break;
                case "143":
                    ServiceManager.UIFactory.NewSBOFrm_GoodsReceiptPO(form);
                    break;
                case "182":
                    ServiceManager.UIFactory.NewSBOFrm_GoodsReturn(form);
                    break;
                case "940":
                    ServiceManager.UIFactory.NewSBOFrm_InventoryTransfer(form);
                    break;
                case "540010007":
                    ServiceManager.UIFactory.NewSBOFrm_ProcurementConfirmationWizard(form);
                    break;
                case "1470000002":
                    ServiceManager.UIFactory.NewSBOFrm_BinLocationMasterData(form);
                    break;
                case "133":
                    ServiceManager.UIFactory.NewSBOFrm_ARInvoice(form);
                    break;
                case "140":
                    ServiceManager.UIFactory.NewSBOFrm_Delivery(form);
                    break;
                case "10022":
                    ServiceManager.UIFactory.NewSBOFrm_SalesQuotationChooser(form);
                    break;
            }
        }

        /// <summary>
        /// Fetched from the per-session manager on every read instead of being cached in this
        /// class; DALModulesManager below works the same way.
        /// </summary>
        public virtual BxPPS_BLL.BxPPS_BLLModulesManager BLLModulesManager
        {
            get
            {
                return BxPPS_BLL.BxPPS_BLLModulesManager.Get(DBConnectionParams);
            }
        }

        public virtual BxPPS_DAL.BxPPS_DALModulesManager DALModulesManager
        {
            get
            {
                return BxPPS_DAL.BxPPS_DALModulesManager.Get(DBConnectionParams);
            }
        }

        /// <summary>
        /// Looks up the text as a resource key. A missing or empty entry returns the input
        /// unchanged with found set to false.
        /// </summary>
        public override String LanguageTransformForCrystalReport(String text, out bool found)
        {
            String result = BxPPSLocalization.R.ResourceManager.GetString(text);

            if (BxCoreUtility.IsEmpty(result))
            {
                found = false;
                result = text;
            }
            else
            {
                found = true;
            }
            return result;

        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Clears cached configuration options and values after the base switch, so later reads
            // load them again under the new language.
            ServiceManager.ConfigService.EmptyConfigurationOptionsList();
            ServiceManager.ConfigService.InvalidateCache();
        }

        protected override void OnCompanyChanged()
        {
            base.OnCompanyChanged();
        }

        private void ReportTest()
        {
            BxExtensionModules.BxReportModule.BxReportModule.DebugLoadXML = true;
        }

        /// <summary>
        /// Created on first access; DIApplication returns this same instance.
        /// </summary>
        private BxPPSIDICore myDIApplication;
        public BxPPSIDICore BxPPSDIApplication
        {
            get
            {
                if (myDIApplication == null)
                    myDIApplication = new BxPPSDICore(this);
                return myDIApplication;
            }
        }
        public override BxLib.BxIDIApplication DIApplication
        {
            get
            {
                return BxPPSDIApplication;
            }
        }
        public BxPPSBLLModules.BxUnitConversionModule UnitConversionModule
        {
            get
            {
                return BLLModulesManager.GetUnitConversionModule();
            }
        }

        /// <summary>
        /// Creates a production order through the DI API with a fixed item, quantity 1, series 41
        /// and a due date one day ahead. The COM object is released before the last error is read.
        /// A nonzero result throws with the error code and description; otherwise SUCCESS is shown.
        /// </summary>
        public void TestZoty314Stuff()
        {
            SAPbobsCOM.ProductionOrders productionOrder = (SAPbobsCOM.ProductionOrders)DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            int result = 0;
            try
            {
                productionOrder.ItemNo = "p1";
                productionOrder.DueDate = DateTime.Now.AddDays(1);
                productionOrder.PlannedQuantity = 1;
                productionOrder.Series = 41;
                result = productionOrder.Add();
            }
            finally
            {
                if (Marshal.IsComObject(productionOrder)) Marshal.FinalReleaseComObject(productionOrder);
                productionOrder = null;
            }
            int errNo;
            string errDesc;
            DICompany._DICompany.GetLastError(out errNo, out errDesc);
            if (result != 0)
                throw new Exception(errNo + " - " + errDesc);
            this.ShowGreenText("SUCCESS");
        }

        /// <summary>
        /// Writes the IN clause from each ClauseIN overload for the same two values to debug
        /// output, so they can be compared.
        /// </summary>
        private static void UnitTest_ClauseIN()
        {
            List<string> values = new List<string>();
            values.Add("a");
            values.Add("b");

            Debug.WriteLine(BxCoreUtility.ClauseIN(BxPPSDataSet.Me.Items.ItemCodeSBOColumn, values[0], values[1]));
            Debug.WriteLine(BxCoreUtility.ClauseIN(BxPPSDataSet.Me.Items.ItemCodeSBOColumn, values));
            Debug.WriteLine(BxCoreUtility.ClauseIN<string>(BxPPSDataSet.Me.Items.ItemCodeSBOColumn, values));
            Debug.WriteLine(BxCoreUtility.ClauseIN<string>(BxCoreUtility.QDBColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn), values[0], values[1]));
            Debug.WriteLine(BxCoreUtility.ClauseIN<string>(BxCoreUtility.QDBColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn), values));
            Debug.WriteLine(BxCoreUtility.ClauseIN(BxCoreUtility.QDBColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn), values[0], values[1]));
            Debug.WriteLine(BxCoreUtility.ClauseIN(BxCoreUtility.QDBColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn), values));
        }

        /// <summary>
        /// Round-trips a message through the message board form. It opens the board and finds the
        /// first form whose unique ID starts with BXSMSGBRD. It writes a BoM repair request to the
        /// form's user data source, clicks the item and reports success if the value reads back
        /// unchanged. Nothing happens if no such form exists.
        /// </summary>
        private void TestMessageBoard()
        {
            this.ActivateMenuItem("BXPPSMSGBRD");
            SAPbouiCOM.Form messageBoardForm = null;
            foreach (SAPbouiCOM.Form form in SBOApplication.Forms)
            {
                if (form.UniqueID.StartsWith("BXSMSGBRD"))
                {
                    messageBoardForm = form;
                    break;
                }
            }

            if (messageBoardForm != null)
            {
                SAPbouiCOM.UserDataSource dataSource = (SAPbouiCOM.UserDataSource)messageBoardForm.DataSources.UserDataSources.Item("BXSMSGBRD");
                SAPbouiCOM.Item item = (SAPbouiCOM.Item)messageBoardForm.Items.Item("BXSMSGBRD");

                string newValue = "<?xml version=\"1.0\" encoding=\"utf-16\"?> <BXBoardMessage xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"> <Code>RepairBoMsX</Code> <Description>Run Bill of Material Fix</Description> <Destination>BXPPS</Destination> <Source>BXPPS</Source> <Data Key=\"BoMProductCodeList\"> <Value>tst1</Value> </Data> <Data Key=\"RequestAnswer\"> <Value>Y</Value> </Data> </BXBoardMessage>";
                dataSource.ValueEx = newValue;

                item.Click(SAPbouiCOM.BoCellClickType.ct_Regular);

                string s = dataSource.ValueEx;

                if (newValue == s)
                    Debug.WriteLine("Test successful");
            }
        }

        /// <summary>
        /// Creates the operation item group only when it is missing. Valuation codes A, S and F map
        /// to moving average, standard and FIFO. Any other code is replaced by the configured
        /// method, and if that is unknown too, standard is used. Example: "X" with a configured "F"
        /// gives FIFO. A failed Add throws with the DI error, and the COM object is released in
        /// every case.
        /// </summary>
        public void AddOperationItemGroup(String groupName, String valuationMethod)
        {
            if (!BLLModulesManager.GetMasterDataBLLModule().ItemGroupOperationExists(DBConnectionParams, groupName))
            {
                SAPbobsCOM.ItemGroups itemGroup = (SAPbobsCOM.ItemGroups)DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItemGroups);
                try
                {
                itemGroup.GroupName = groupName;

                if (valuationMethod != "A" &&
                    valuationMethod != "S" &&
                    valuationMethod != "F")
                {
                    valuationMethod = ServiceManager.ConfigService.OperationItemValuationMethod;
                }

                if (valuationMethod == "A")
                {
                    itemGroup.InventorySystem = SAPbobsCOM.BoInventorySystem.bis_MovingAverage;
                }
                else if (valuationMethod == "S")
                {
                    itemGroup.InventorySystem = SAPbobsCOM.BoInventorySystem.bis_Standard;
                }
                else if (valuationMethod == "F")
                {
                    itemGroup.InventorySystem = SAPbobsCOM.BoInventorySystem.bis_FIFO;
                }
                else
                {
                    itemGroup.InventorySystem = SAPbobsCOM.BoInventorySystem.bis_Standard;
                }

                // Add returns 0 on success; any other value means the DI API rejected the group.
                int result = itemGroup.Add();

                if (result != 0)
                {
                    int errorCode;
                    String errorDescription;

                    DICompany._DICompany.GetLastError(out errorCode, out errorDescription);
                    throw new Exception(L.CouldntCreateItemGroupFormat(groupName, errorCode, errorDescription));
                }
                }
                finally
                {
                    if (Marshal.IsComObject(itemGroup)) Marshal.ReleaseComObject(itemGroup);
                    itemGroup = null;
                }
            }
        }

        /// <summary>
        /// Fills the period, work center and free flag of a capacity segment row.
        /// </summary>
        private void CreateResCapSegrow(BxPPSDataSet.ResourceCapacitySegmentRow row, String wcCode, DateTime fromDate, BxTime fromTime, DateTime toDate, BxTime toTime, Boolean isFree)
        {
            row.DateFrom = fromDate;
            row.DateTo = toDate;
            row.TimeFrom = fromTime;
            row.TimeTo = toTime;
            row.WorkCenterCode = wcCode;
            row.IsFree = isFree;
        }

        /// <summary>
        /// Sets the remaining fields to fixed values: codes "1", duration 100, productive ratio 1
        /// and the work center resource type. It also copies the row's own dates into the previous
        /// and next segment dates, so DateFrom and DateTo must be set first.
        /// </summary>
        private void UpdateResCapSegrow(BxPPSDataSet.ResourceCapacitySegmentRow row)
        {
            row.Code = "1";
            row.Name = "1";
            row.Duration = 100;
            row.IsOvertime = false;
            row.IsProductive = false;
            row.IsUnlimited = false;
            row.NextCode = "1";
            row.PrevCode = "1";
            row.ProductiveRatio = 1;
            row.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            row.ShiftCode = "1";
            row.PrevSegmentDate = row.DateFrom;
            row.NextSegmentDate = row.DateTo;
        }

        /// <summary>
        /// Runs the scheduled reallocator directly, outside the timer.
        /// </summary>
        private void TestZseZseStuff()
        {
            ServiceManager.ScheduledReallocator.JustDoIt();
        }

        /// <summary>
        /// Version-gated upgrades, called only for non-HANA databases, before the new version is
        /// stored. Example: stored version 1135 with times not yet in seconds runs the seconds
        /// conversion and then sets the flag; version 1140 or later only sets the flag. Below 1150,
        /// when foreign keys must be installed, FK columns are nulled and then validated, which
        /// throws on any invalid constraint.
        /// </summary>
        protected void DoDatabaseUpgradeMigrationsIfNeeded()
        {
            if (BxCoreUtility.IntParse(ServiceManager.ConfigService.BxPPSDatabaseVersion) < DBVERSION_FIRSTUSINGSECONDS)
            {
                if (ServiceManager.ConfigService.OperationTimeUnitsInSecondsInDB == false)
                {
                    BLLModulesManager.GetBLLModule().UpgradeDBFromVersion1135_ChangeSeconds(DBConnectionParams);
                    ServiceManager.ConfigService.OperationTimeUnitsInSecondsInDB = true;
                }
            }
            else
            {
                ServiceManager.ConfigService.OperationTimeUnitsInSecondsInDB = true;
            }

            // Reads the myDIApplication field directly, so BxPPSDIApplication must already have
            // been created.
            if (BxCoreUtility.IntParse(ServiceManager.ConfigService.BxPPSDatabaseVersion) < DBVERSION_FIRSTUSINGFOREIGNKEYS && myDIApplication.MustInstallForeignKeys)
            {
                BLLModulesManager.GetBLLModule().FKConstraintsSetNull(DBConnectionParams);
                ValidateFKConstraints(false);
            }

            if (BxCoreUtility.IntParse(ServiceManager.ConfigService.BxPPSDatabaseVersion) <= DBVERSION_LASTHAVINGZEROAMOUNTS)
            {
                BLLModulesManager.GetBLLModule().UpdateWorkCenterAmounts(DBConnectionParams);
            }

            // These two QUT1 user fields are removed on every run if present, before the general
            // BLL migrations.
            DeleteUDF("QUT1", "BXPMRPDt");
            DeleteUDF("QUT1", "BXPMRPTm");


            BLLModulesManager.GetBLLModule().DoDatabaseMigrations(DBConnectionParams);
        }

        /// <summary>
        /// Removes a user-defined field when the BLL finds its ID; -1 means the field is absent. A
        /// failed Remove is not reported, and the COM object is released either way.
        /// </summary>
        private void DeleteUDF(string tableName, string fieldName)
        {
            int fieldID = BLLModulesManager.GetBLLModule().GetUDFFieldID(DBConnectionParams,
                            tableName, fieldName);

            if (fieldID > -1)
            {
                SAPbobsCOM.UserFieldsMD oUDF = (SAPbobsCOM.UserFieldsMD)DIApplication.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);

                try
                {
                    if (oUDF.GetByKey(tableName, fieldID))
                    {
                        if (oUDF.Remove() != 0)
                        {
                            int error = 1;
                        }
                    }
                }
                finally
                {
                    Marshal.ReleaseComObject(oUDF);
                    oUDF = null;
                }
            }
        }

        /// <summary>
        /// Schema version read before the base upgrade; null for a fresh database that has no
        /// config table yet.
        /// </summary>
        protected string myOldVersion = null;

        /// <summary>
        /// Reads the version before base.OnDatabaseSetupOrUpgradeIfNeeded, so
        /// OnAfterTablesCreatedOrUpgraded can compare against the value from before the upgrade
        /// after it stores the new one.
        /// </summary>
        public override void OnDatabaseSetupOrUpgradeIfNeeded()
        {
            myOldVersion = null;
            if (ServiceManager.ConfigService.DoesConfigTableExist(base.DICompany._DICompany))
                myOldVersion = ServiceManager.ConfigService.BxPPSDatabaseVersion;

            base.OnDatabaseSetupOrUpgradeIfNeeded();
        }

        /// <summary>
        /// Post-upgrade setup in a fixed order. The ADO.NET sequence is created and shared by the
        /// DAL manager and the business transactions. UDF form categories, time units and settings
        /// are installed, database-specific migrations run, and then the current version is stored.
        /// Reports, permissions and, when installed, transaction notification validations are set
        /// up last.
        /// </summary>
        public override void OnAfterTablesCreatedOrUpgraded()
        {
            base.OnAfterTablesCreatedOrUpgraded();
            // The sequence must exist before the DAL manager initializes its sequence service,
            // which the business transactions then reuse.
            BxADONETSequenceService lSequenceService = new BxADONETSequenceService(DBConnectionParams);
            lSequenceService.SetUpSequence();
            DALModulesManager.InitializeSequenceService();
            BusinessTransactions.InitializeSequenceServiceFromExisting( DALModulesManager.GetSequenceService());

            ServiceManager.OpenBxPPSSBOUtility().SetupUDFFormCategories();

            InstallTimeUnits();

            ServiceManager.ConfigService.InitializeAllSettings();

            if (!BxCoreUtility.DBTYPE_HANA)
            {
                DoDatabaseUpgradeMigrationsIfNeeded();

                // After the migrations, check constraints are removed on non-HANA databases.
                BLLModulesManager.GetBLLModule().RemoveCheckConstraints(DBConnectionParams);
            }
            else
            {
                // Create stored procedures needed
                CreateDBValidatorStoredProcedures();

                // HANA databases are marked as storing operation times in seconds, with no
                // conversion step.
                ServiceManager.ConfigService.OperationTimeUnitsInSecondsInDB = true;
            }

            // Stored only after the migrations above, so a failure in them leaves the old version
            // in place for the next attempt.
            ServiceManager.ConfigService.BxPPSDatabaseVersion = BxPPSVersions.DATABASEVERSION;

            if (!BxCoreUtility.DBTYPE_HANA)
            {
                // Skipped on fresh installs, where myOldVersion is null or empty.
                if (!BxCoreUtility.IsEmpty(myOldVersion))
                {
                    // These tests compare versions as text, which follows numeric order only for
                    // versions with the same number of digits. Example: old "1266" runs all three
                    // fixes; "1272" runs only the last one.
                    if (myOldVersion.CompareTo("1266") <= 0)
                    {
                        BusinessTransactions.FixPermissionId(DBConnectionParams);
                    }
                    if (myOldVersion.CompareTo("1272") < 0)
                    {
                        BusinessTransactions.FixBXMRPToNULLable(DBConnectionParams);
                    }
                    if (myOldVersion.CompareTo("1273") < 0)
                    {
                        BusinessTransactions.DeleteCanceledClosedAllocations(DBConnectionParams);
                    }
                }
            }

            ReportManager.Setup(this);

            BxPPSPermissions.SetupPermissions(this, true);
            new BxExtensionModules.TxAuditLogModule.TxAuditLogModule().SetupPermissions(this);

            // Validation setup is refreshed for both the data set tables and the BO notification
            // definitions, but only where the procedures are installed.
            if (ServiceManager.ConfigService.TransactionNotificationProceduresInstalled)
            {
                TxBOTransactions.TransactionNotificationValidation_Setup(DBConnectionParams, BxPPSDataSet.Me, MSGDEST_BXPPS, true);
                TxBOTransactions.TransactionNotificationValidation_Setup(DBConnectionParams, TransactionNotificationDefinitions.GetBOTransactionNotificationDefinition(), MSGDEST_BXPPS, true);
            }
        }

        /// <summary>
        /// Creates the HANA foreign key validator procedure if the PROCEDURES catalog has none with
        /// that name in the company schema. Quotes in the schema name are doubled. The create
        /// script is read from the working directory and runs in the same transaction. Any failure
        /// rolls back and is rethrown with the same message and the original as the inner
        /// exception.
        /// </summary>
        private void CreateDBValidatorStoredProcedures()
        {
            using (BxADONETTransaction transaction = new BxADONETTransaction(DBConnectionParams, false))
            {
                try
                {
                    string sqlCheckExist = String.Format(
                        "SELECT COUNT(*) FROM PROCEDURES WHERE SCHEMA_NAME = '{0}' AND PROCEDURE_NAME = '{1}'",
                        (DICompany._DICompany.CompanyDB ?? "").Replace("'", "''"), SBO_SP_FOREIGNKEYVALIDATOR_NAME);

                    bool createNew = false;

                    using (BxSqlCommand existSqlCommand = new BxSqlCommand(sqlCheckExist, transaction))
                    {
                        // A count of 0 means the procedure does not exist yet; an existing one is
                        // never replaced.
                        createNew = BxCoreUtility.ToInt(existSqlCommand.ExecuteScalar()) == 0;
                    }

                    if (createNew)
                    {
                        StreamReader reader = new StreamReader(SBO_SP_FOREIGNKEYVALIDATOR_CREATE_FILENAME);
                        try
                        {
                            string sqlCreateSP = reader.ReadToEnd();
                            using (BxSqlCommand createCommand = new BxSqlCommand(sqlCreateSP, transaction, true))
                            {
                                createCommand.ExecuteNonQuery();
                            }
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }

                    // Commits even when nothing was created, ending the transaction opened for the
                    // existence check.
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    transaction.Rollback();
                    throw new Exception(e.Message, e);
                }
            }
        }

        public override void OnBeforeTablesCreatedOrUpgraded()
        {
            base.OnBeforeTablesCreatedOrUpgraded();

            // Reading both manager properties makes sure the managers exist for this session
            // before tables change; the returned types are not used.
            this.DALModulesManager.GetType();
            this.BLLModulesManager.GetType();
        }

        /// <summary>
        /// On HANA the check is skipped and reports success with no messages. Otherwise, once the
        /// base check passes, check_constraints.sql runs through RunSQLFileIfNeeded with 300 and an
        /// interval of 1440 (24 × 60). Its messages are appended to the base list, or become the
        /// list when the base returned none.
        /// </summary>
        protected override bool CheckForeignKeyReferencesInner(
                                                string fkCheckerFileName,
                                                DateTime lastCheckDate,
                                                BxTime lastCheckTime,
                                                out IList<SqlError> infoMessages)
        {
            if (BxCoreUtility.DBTYPE_HANA)
            {
                infoMessages = new List<SqlError>();
                return true;
            }
            else
            {
                bool result = base.CheckForeignKeyReferencesInner(fkCheckerFileName, lastCheckDate, lastCheckTime, out infoMessages);

                if (result)
                {
                    IList<SqlError> checkInfoMessages;

                    RunSQLFileIfNeeded(
                            "check_constraints.sql", 300,
                            lastCheckDate, lastCheckTime, new Decimal(24L * 60L), false,
                            out checkInfoMessages);

                    if (infoMessages != null)
                    {
                        foreach (SqlError infoMessage in checkInfoMessages)
                        {
                            infoMessages.Add(infoMessage);
                        }

                    }
                    else
                        infoMessages = checkInfoMessages;
                }

                return result;
            }
        }

        private BxExtensionModules.TxTranslationCustomizationModule.TxTranslationCustomizationModule myTranslationCustomizationModule = null;

        public virtual BxExtensionModules.TxTranslationCustomizationModule.TxTranslationCustomizationModule TranslationCustomizationModule
        {
            get
            {
                if (myTranslationCustomizationModule == null)
                    myTranslationCustomizationModule = new BxExtensionModules.TxTranslationCustomizationModule.TxTranslationCustomizationModule(this);
                return myTranslationCustomizationModule;
            }
        }

        public override void OnSetupOrUpgradeFromDataSet()
        {
            base.OnSetupOrUpgradeFromDataSet();
            // Applies the add-on's own data set schema after the base setup.
            base.SetupOrUpgradeFromDataSet(BxPPSDataSet.Me);

            // For each culture, strings from the five localization resource types are inserted or
            // updated in the translation customization table.
            foreach (CultureInfo cultureInfo in CulturesToCopyToTranslationCustomization)
            {
                TranslationCustomizationModule.InsertOrUpdateAllRowsForFileAndCulture(
                                                    CurrentRunningDirectory, typeof(BxPPSLocalization.D), cultureInfo);
                TranslationCustomizationModule.InsertOrUpdateAllRowsForFileAndCulture(
                                                    CurrentRunningDirectory, typeof(BxPPSLocalization.L), cultureInfo);
                TranslationCustomizationModule.InsertOrUpdateAllRowsForFileAndCulture(
                                                    CurrentRunningDirectory, typeof(BxPPSLocalization.R), cultureInfo);
                TranslationCustomizationModule.InsertOrUpdateAllRowsForFileAndCulture(
                                                    CurrentRunningDirectory, typeof(TxLocalization.T), cultureInfo);
                TranslationCustomizationModule.InsertOrUpdateAllRowsForFileAndCulture(
                                                    CurrentRunningDirectory, typeof(TxLocalization.F), cultureInfo);
            }
        }

        /// <summary>
        /// Adds five time units with their length in seconds: 1, 60, 3600, 86400 and 604800 (7 ×
        /// 86400). Resource debugging is turned off while the localized names are read and then
        /// restored to its earlier value.
        /// </summary>
        protected void InstallTimeUnits()
        {
            BxPPSBLLModule mdModule = BLLModulesManager.GetMasterDataBLLModule();
            bool savedDebugging = BxResourceManagerSet.Me.Debugging;
            BxResourceManagerSet.Me.Debugging = false;
            mdModule.TimeUnitsAddWithADO(DBConnectionParams, L.SecondsShort, L.Seconds, 1);
            mdModule.TimeUnitsAddWithADO(DBConnectionParams, L.MinutesShort, L.Minutes, 60);
            mdModule.TimeUnitsAddWithADO(DBConnectionParams, L.HoursShort, L.Hours, 3600);
            mdModule.TimeUnitsAddWithADO(DBConnectionParams, L.DaysShort, L.Days, 86400);
            mdModule.TimeUnitsAddWithADO(DBConnectionParams, L.WeeksShort, L.Weeks, 7 * 86400);
            BxResourceManagerSet.Me.Debugging = savedDebugging;
        }

        /// <summary>
        /// Runs the ID migrator script once without arguments and then for three table pairs, each
        /// with OWOR as first argument. All SQL errors are collected and each message goes to debug
        /// output; errors do not stop the run.
        /// </summary>
        protected void InitializeBxIDs()
        {
            List<SqlError> errors = new List<SqlError>(BxADONETTransaction.ExecuteSQLFile("bxidmigratortemplate.sql", DBConnectionParams));
            errors.AddRange(BxADONETTransaction.ExecuteSQLFile("bxidmigratortemplate.sql", DBConnectionParams, "OWOR", "WOR1"));
            errors.AddRange(BxADONETTransaction.ExecuteSQLFile("bxidmigratortemplate.sql", DBConnectionParams, "OWOR", "OITT"));
            errors.AddRange(BxADONETTransaction.ExecuteSQLFile("bxidmigratortemplate.sql", DBConnectionParams, "OWOR", "ITT1"));
            foreach (SqlError sqlError in errors)
            {
                BxCoreUtility.DebugWriteLine(sqlError.Message);
            }

        }

        /// <summary>
        /// PPS, and any mode not listed, use the PPS name.
        /// </summary>
        public override String ShortAddonName
        {
            get
            {
                switch (ModuleSettings.AddOnMode)
                {
                    case BxPPSAddOnMode.PDC:
                        return L.BxPDCAddOn;
                    case BxPPSAddOnMode.MTO:
                        return L.BxMTOAddOn;
                    case BxPPSAddOnMode.SP:
                        return L.BxSPAddOn;
                    case BxPPSAddOnMode.PPS:
                    default:
                        return L.BxPPSAddOn;
                }
            }
        }

        /// <summary>
        /// Every mode returns the same long name, so the switch has no effect on the result.
        /// </summary>
        public override String LongAddonName
        {
            get
            {
                switch (ModuleSettings.AddOnMode)
                {
                    case BxPPSAddOnMode.PDC:
                        break;
                    case BxPPSAddOnMode.MTO:
                        break;
                    case BxPPSAddOnMode.SP:
                        break;
                    case BxPPSAddOnMode.PPS:
                    default:
                        break;
                }

                return L.BxPPSAddOnLong;
            }
        }

        /// <summary>
        /// Untranslated short names; the MTO and PPS cases reuse the message destination constants.
        /// </summary>
        public override String ShortAddonNameNonTranslated
        {
            get
            {
                switch (ModuleSettings.AddOnMode)
                {
                    case BxPPSAddOnMode.PDC:
                        return "BXPDC";
                    case BxPPSAddOnMode.MTO:
                        return MSGDEST_BXMTO;
                    case BxPPSAddOnMode.SP:
                        return "BXSP";
                    case BxPPSAddOnMode.PPS:
                    default:
                        return MSGDEST_BXPPS;
                }
            }
        }

        protected override void CreateNeededComponentsList()
        {
            base.CreateNeededComponentsList();
        }

        protected BxPPSReportManager myReportManager = null;

        public virtual BxPPSReportManager ReportManager
        {
            get
            {
                if (myReportManager == null)
                    myReportManager = new BxPPSReportManager();
                return myReportManager;
            }
        }
        public override String AddOnID
        {
            get
            {
                return MSGDEST_BXPPS;
            }
        }

        /// <summary>
        /// Creation failures are swallowed, leaving mySBOProgressBar unchanged.
        /// </summary>
        internal void StartSBOProgressBar(String text, int maxSteps, bool hasCancel = false)
        {
            try
            {
                mySBOProgressBar = SBOApplication.StatusBar.CreateProgressBar(text, maxSteps, hasCancel);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops and releases the bar, ignoring failures in either step, and clears the field so a
        /// second call does nothing.
        /// </summary>
        internal void StopSBOProgressBar()
        {
            if (mySBOProgressBar != null)
            {
                try
                {
                    mySBOProgressBar.Stop();
                }
                catch (Exception)
                {
                }
                try
                {
                    Marshal.ReleaseComObject(mySBOProgressBar);
                }
                catch (Exception)
                {
                }
                mySBOProgressBar = null;
            }
        }

        /// <summary>
        /// Needs a bar created by StartSBOProgressBar, because the field is used without a null
        /// check.
        /// </summary>
        internal void IncrementSBOProgressBar(int amount = 1)
        {
            mySBOProgressBar.Value = mySBOProgressBar.Value + amount;
        }

        /// <summary>
        /// An MTO license is enough on its own; otherwise the basic license check decides and may
        /// show an error. Uses myLicensingModule directly, so StartLicensing must have run.
        /// </summary>
        internal bool CheckBXMTOBasicLicenseAndShowIfErrorInStatus()
        {
            if (myLicensingModule.CheckLicenseForCurrentUser(this, LIC_BXMTO))
                return true;

            return CheckBXPPSBasicLicenseAndShowIfErrorInStatus();
        }

        public void SetupEventHandlers()
        {
            base.SetupEventHandlers();
        }

        public void StopEventHandlers()
        {
            base.StopEventHandlers();
        }

    }
}
