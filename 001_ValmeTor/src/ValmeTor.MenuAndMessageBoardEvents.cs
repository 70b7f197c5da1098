/*
 * Handles the add-on's menu clicks and the messages other programs leave on its message board.
 * MenuEventHandler acts only in the after-action pass. It first runs three gates: licence, MTO
 * menu ownership and administrator rights. It then dispatches on the menu ID to a form factory
 * call, a flag toggle or a maintenance routine, and finally hands the event to the base class.
 * MessageBoardEventHandler takes at most one message per call and dispatches the codes addressed
 * to MSGDEST_BXPPS: some handlers run inline and three start a thread of their own. The handlers
 * parse comma-separated doc entries and boolean flags from the message's key/value data, do the
 * work behind a progress bar and, when MSGPARM_REQUESTANSWER is true, send a reply message built
 * from the request's Source and Destination.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;
using System.IO;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.BxPPSForms;
using BxPPSBOImplementations;
using BxPPSBLLModules;
using BxPPSDALModules;
using BxDALInterfaces;
using TxBOImplementations;
using TxDataSets;

namespace ValmeTor
{
    public partial class ValmeTor : BxApplication
    {
        /// <summary>
        /// Returns true when the menu may run. Menus that this application does not own, the about
        /// and licence-administration entries, the settings entries while any module is enabled,
        /// and the MTO scan entry while MTO is enabled all pass without a licence check. Every
        /// other menu of this application passes only when
        /// CheckBXPPSBasicLicenseAndShowIfErrorInStatus returns true.
        /// </summary>
        protected bool CheckLicensedMenuAndIfNotError(string menuID)
        {
            // Only this application's own menus are restricted here. Any other menu ID is let
            // through, so that the later gates and the base handler still see it.
            if (!IsThisApplicationsMenu(menuID))
                return true;

            // These four IDs skip the licence check. One of them is built at run time from
            // ShortAddonNameNonTranslated plus "LCADM", which is the same ID that opens the
            // licensing administration form after the switch in MenuEventHandler.
            if (menuID == "BXPPSAbout" ||
                menuID == ShortAddonNameNonTranslated + "LCADM" ||
                menuID == "BXPPSLCADMX" ||
                menuID == "BXPPSMTOAbout")
                return true;

            // The settings menus stay reachable without the basic licence as soon as at least one
            // module is enabled.
            if (ModuleSettings.IsAnyModuleEnabled && (menuID == "BXPStngX" || menuID == "BXPStng"))
                return true;

            // "BxMTOScn" bypasses the basic licence only while the MTO module is on. With MTO off
            // it falls to the licence check and, if that passes, reaches a case that opens
            // nothing.
            if (ModuleSettings.MTOEnabled && menuID == "BxMTOScn")
                return true;

            return CheckBXPPSBasicLicenseAndShowIfErrorInStatus();
        }

        /// <summary>
        /// Shows an error in the status line and returns false when the current user is not a super
        /// user; otherwise returns true without any message.
        /// </summary>
        private bool CheckAdministratorRights()
        {
            if (!IsCurrentUserSuperUser())
            {
                ShowErrorText(TxLocalization.F.FunctionOnlyAvailableForSuperUsers);
                return false;
            }
            return true;
        }

        protected bool CheckAdministratorRightsNeededForMenuAndWarn(string menuID)
        {
            // The && short-circuits, so the super-user check and its error text run only for IDs
            // listed in myAdminMenuIDs. Every other menu returns true without looking at the user.
            if (myAdminMenuIDs.Contains(menuID) && !CheckAdministratorRights())
                return false;
            return true;
        }

        protected override void MenuEventHandler(BxMenuEvent pVal, BxBubbleEvent bubbleEvent)
        {
            // All dispatching happens in the after-action pass. The before-action pass does
            // nothing here and goes straight to the base handler.
            if (!pVal.BeforeAction)
            {
                // Each of these three early returns also skips base.MenuEventHandler at the end,
                // so a blocked menu is not handled by the base class either.
                if (!CheckLicensedMenuAndIfNotError(pVal.MenuUID)) return;
                // With the MTO module on, menus of other applications stop here. With it off, they
                // continue through the switch (where only the exit case checks ownership again)
                // and on to the base handler.
                if (ModuleSettings.MTOEnabled && !IsThisApplicationsMenu(pVal.MenuUID)) return;
                if (!CheckAdministratorRightsNeededForMenuAndWarn(pVal.MenuUID)) return;

                // Each ID opens a form through ServiceManager.UIFactory, flips a flag and reports
                // its new value, or runs a routine. An ID with no case only reaches the licensing
                // check after the switch and the base handler.
                switch (pVal.MenuUID)
                {
                    case "BXPPSTCEx":
                        {
                            // When the save dialog gives back an empty name, nothing is exported.
                            string exportFileName = BxFileDialog.SaveAFile(this, TxLocalization.F.CSVFileExtension);
                            if (!BxCoreUtility.IsEmpty(exportFileName))
                                TranslationCustomizationModule.ExportAllToCSV(exportFileName);
                        }
                        break;
                    case "BXPPSTCIm":
                        {
                            // The language file is reloaded only after the CSV import has
                            // finished, so the reload reads the imported texts. An empty file name
                            // skips both steps.
                            string importFileName = BxFileDialog.PickAFile(this, TxLocalization.F.CSVFileExtension);
                            if (!BxCoreUtility.IsEmpty(importFileName))
                            {
                                TranslationCustomizationModule.ImportAllFromCSV(importFileName);
                                ReloadLanguageFile();
                            }
                        }
                        break;
                    case "BXPPSDemMd":
                        // The message gets the negated flag, so demo mode is reported as on
                        // exactly when the exception window is switched off.
                        EnableShowExceptionWindow = !EnableShowExceptionWindow;
                        MessageBox(L.DemoModeIsNowStatusFormat(!EnableShowExceptionWindow));
                        break;
                    case "BXPPSDEBUG":
                        // Each toggle of translation debugging also runs RemoveSRFFiles, the same
                        // call the "BXPPSRMSRFs" menu makes on its own. The message then shows the
                        // new state as L.Yes or L.No.
                        BxResourceManagerSet.Me.Debugging = !BxResourceManagerSet.Me.Debugging;
                        RemoveSRFFiles();
                        MessageBox(TxLocalization.F.TranslationDebugModeSwitchedFormat(BxResourceManagerSet.Me.Debugging ? L.Yes : L.No));
                        break;
                    case "BXPPSLANGL":
                        ReloadLanguageFile();
                        break;
                    case "BXPPSDBCS":
                        ServiceManager.UIFactory.NewFrm_DBConnectionSetup();
                        break;
                    case "BXPPSShtD":
                        ServiceManager.UIFactory.NewFrm_ShiftDayType();
                        break;
                    case "BXPPSShtP":
                        ServiceManager.UIFactory.NewFrm_ShiftPlan();
                        break;
                    case "BXPPSRMSRFs":
                        RemoveSRFFiles();
                        break;
                    case "BXPPSMDTRV":
                        ServiceManager.UIFactory.NewFrm_MRPDebugVisualizerParameters();
                        break;
                    case "BXPPSMTOAbout":
                        // The MTO about box is shown with the database version read from
                        // ServiceManager.ConfigService.
                        DisplayAboutBox(ServiceManager.ConfigService.BxPPSDatabaseVersion);
                        break;
                    case "BXPPSAbout":
                        OnAboutClicked();
                        break;
                    case "BXPPSExitMnu":
                    case "BXPDCExitMnu":
                    case "BXMTOExitMnu":
                    case "BXSPExitMnu":
                        // The four exit IDs share one case, but Exit runs only for the ID that
                        // IsThisApplicationsMenu accepts. This application therefore does not quit
                        // on another add-on's exit entry that reaches this switch.
                        if (IsThisApplicationsMenu(pVal.MenuUID))
                            Exit();
                        break;
                    case "BXPPSReportTest":
                        ReportTest();
                        break;
                    case "BXPPSTSTM":
                        TestSomething();
                        break;
                    case "BXPPSRSNA":
                        // The new flag value goes into the message through bool.ToString, so the
                        // user sees "True" or "False".
                        ReasoningProdOrderAllocator = !ReasoningProdOrderAllocator;
                        MessageBox(L.ReasoningProdOrderAllocatorEnabledFormat(ReasoningProdOrderAllocator.ToString()));
                        break;
                    case "BXPPSEvTrc":
                        TraceItemEvents = !TraceItemEvents;
                        MessageBox(L.EventTracingEnabledFormat(TraceItemEvents.ToString()));
                        break;
                    case "BXPPSVLDDB":
                        ValidateDBConsistency();
                        break;
                    case "BXPPSTST4ANNA":
                        TestMikiStuff();
                        break;
                    case "BXPPSTST4BERT":
                        TestZoty314Stuff();
                        break;
                    case "BXPPSTST4DOR":
                        TestMartinStuff();
                        break;
                    case "BXPPSTST1EMI":
                        TestZsuzsaStuff();
                        break;
                    case "BXPPSFi-Fi":
                        TestZseZseStuff();
                        break;
                    case "BXPPSEXCPT":
                        // Throws on purpose. The exception leaves MenuEventHandler before the base
                        // handler is called.
                        throw new Exception("This is a test error message from BxPPS.\nPlease don't worry about it, just be happy!");
                    case "BXPPSTRCUS":
                        new BxExtensionModules.TxTranslationCustomizationModule.TxTranslationCustomizationForm(this, TranslationCustomizationModule);
                        break;
                    case "BXPPSLOAFM":
                        LayoutActiveForm();
                        break;
                    case "BXPPSINSUQS":
                        ReinstallUserQueries();
                        break;
                    case "BXPADLGV":
                        new BxExtensionModules.TxAuditLogModule.TxAuditLogViewerForm(this, ShortAddonNameNonTranslated);
                        break;
                    case "BXPPSTST4CLEO":
                        TestVicStuff();
                        break;
                    case "BXPPSLDSRF":
                    case "BXPPSLDSRM":
                        // Both IDs do the same thing: SaveToSRF is set to the new
                        // LoadFromSRFWhenAvailable value, so loading forms from SRF files and
                        // saving them to SRF files are switched on and off together.
                        LoadFromSRFWhenAvailable = !LoadFromSRFWhenAvailable;
                        SaveToSRF = LoadFromSRFWhenAvailable;
                        MessageBox(L.FormsLoadedSavedFromSRFFilesWhenAvailableFormat(LoadFromSRFWhenAvailable.ToString()));
                        break;
                    case "BXPPSEnblDBCV":
                        // The flag is a static member of BxPPSDIApplication. ValidateDBConsistency
                        // below forces it on for its own run and then restores the value set here.
                        BxPPSDIApplication.EnableAutomatedDBConsistencyValidation = !BxPPSDIApplication.EnableAutomatedDBConsistencyValidation;
                        MessageBox(L.AutomatedDBConsistencyValidationEnabledFormat(BxPPSDIApplication.EnableAutomatedDBConsistencyValidation.ToString()));
                        break;
                    case "BXPPSIFKY":
                    case "BXPPSRFKY":
                        {
                            // The ID alone decides the direction: "BXPPSIFKY" installs the foreign
                            // key constraints and "BXPPSRFKY" removes them. The same "done"
                            // message follows in both cases.
                            bool install = pVal.MenuUID == "BXPPSIFKY";
                            if (install)
                                BLLModulesManager.GetBLLModule().InstallFKConstraints(DBConnectionParams);
                            else
                                BLLModulesManager.GetBLLModule().RemoveFKConstraints(DBConnectionParams);
                            MessageBox(L.Done);
                        }
                        break;
                    case "BXPPSITNT":
                    case "BXPPSITNR":
                        {
                            // Setup runs twice with the same install flag, first for the tables of
                            // BxPPSDataSet.Me and then for the business-object definitions from
                            // TransactionNotificationDefinitions. Afterwards
                            // ServiceManager.ConfigService.TransactionNotificationProceduresInstalled
                            // records which state was chosen.
                            bool install = pVal.MenuUID == "BXPPSITNT";
                            TxBOTransactions.TransactionNotificationValidation_Setup(DBConnectionParams, BxPPSDataSet.Me, MSGDEST_BXPPS, install);
                            TxBOTransactions.TransactionNotificationValidation_Setup(DBConnectionParams, TransactionNotificationDefinitions.GetBOTransactionNotificationDefinition(), MSGDEST_BXPPS, install);
                            ServiceManager.ConfigService.TransactionNotificationProceduresInstalled = install;
                            MessageBox(L.TransactionNotificationValidationEnabledFormat(install.ToString()));
                        }
                        break;
                    case "BXPPSAutRepB":
                        ServiceManager.UIFactory.NewFrm_BillOfMaterialsRepairParameters();
                        break;
                    case "BXPPSAutRepP":
                        ServiceManager.UIFactory.NewFrm_ProductionOrdersRepairParameters();
                        break;
                    case "BXPPSRemUnOp":
                        RemoveUnreferencedProdOrderOperations();
                        break;
                    case "BXPPSRmUnBOp":
                        RemoveUnreferencedProdTreeOperations();
                        break;
                    case "BXPPSCapIn":
                        ServiceManager.UIFactory.NewFrm_ResourceCapacityInconsistency();
                        break;
                    case "BXPPSIBOM":
                        ServiceManager.UIFactory.NewFrm_BoMImporterParameters();
                        break;
                    case "BXPPSIMANO":
                        ServiceManager.UIFactory.NewFrm_ManOpImporterParameters();
                        break;
                    case "BXPPSIPROR":
                        ServiceManager.UIFactory.NewFrm_ProdOrderImporterParameters();
                        break;
                    case "BXPPSLPOMO":
                        // The three steps run in order: validate BoM consistency, fix the
                        // production orders' material-to-operation chain (passing -1), then
                        // validate production order consistency. The green text appears only if
                        // none of them throws.
                        ServiceManager.OpenBxPPSBSBOM().ValidateBoMConsistency(true);
                        ServiceManager.OpenBxPPSBSProductionOrder().FixProdOrderMaterialsAndOperationsChain(this, true, -1);
                        ServiceManager.OpenBxPPSBSProductionOrder().ValidateProductionOrdersConsistency(true);
                        ShowGreenText(L.LinkProdOrderMaterialsToOperationsDone);
                        break;
                    case "BXPStngX":
                    case "BXPStng":
                        ServiceManager.UIFactory.NewFrm_Settings();
                        break;
                    case "BXPPSRsMg":
                        ServiceManager.UIFactory.NewFrm_ResourceAllocationManagement();
                        break;
                    case "BXPPSREAL":
                        ServiceManager.UIFactory.NewFrm_ResourceAllocationView();
                        break;
                    case "BXPPSRECW":
                        ServiceManager.UIFactory.NewFrm_ResourceCapacityView();
                        break;
                    case "BXPPSRCVP":
                        ServiceManager.UIFactory.NewFrm_ReceiptProductsFromProduction();
                        break;
                    case "BXPPSRESFR":
                        ServiceManager.UIFactory.NewFrm_ResourceFeature();
                        break;
                    case "BXPPSWoCe":
                        ServiceManager.UIFactory.NewFrm_WorkCenter();
                        break;
                    case "BXPPSEmpR":
                        ServiceManager.UIFactory.NewFrm_EmpResource();
                        break;
                    case "BXPPSTool":
                        ServiceManager.UIFactory.NewFrm_Tool();
                        break;
                    case "BXPPSCons":
                        ServiceManager.UIFactory.NewFrm_Constraint();
                        break;
                    case "BXPPSReasons":
                        ServiceManager.UIFactory.NewFrm_Reasons();
                        break;
                    case "BXPPSPDCZ":
                        ServiceManager.UIFactory.NewFrm_PDCSimpleShopFloorWizard();
                        break;
                    case "BXPPSJBRQ":
                        ServiceManager.UIFactory.NewFrm_JobRequirementReportParameters(true);
                        break;
                    case "BXPPSMTRQ":
                        // Without full access to the material requirement report form, the user
                        // gets an error and the break leaves the switch. Otherwise the same
                        // parameters form as "BXPPSJBRQ" opens, with false in place of true.
                        if (!BxPermissions.IsFullAccess(BxPermissions.GetCurrentUserPermission(this, BxPPSPermissions.PERM_BxPPSMaterialRequirementReportForm)))
                        {
                            ShowErrorText(L.DontHavePermissionsForThisForm);
                            break;
                        }
                        ServiceManager.UIFactory.NewFrm_JobRequirementReportParameters(false);
                        break;
                    case "BXPPSTPC2":
                        TestValidateOperationMaterialsChain();
                        break;
                    case "BXPPSOMOM":
                        ServiceManager.UIFactory.NewFrm_OutsourcedManufacturingOverview();
                        break;
                    case "BXPPSOMOCH":
                        ServiceManager.UIFactory.NewFrm_OutsourcedManufacturingOverViewChart();
                        break;
                    case "BXPPSIMFO":
                        ServiceManager.UIFactory.NewFrm_InventoryManagementForOutsourcing();
                        break;
                    case "BXPPSPDCOT":
                        ServiceManager.UIFactory.NewFrm_PDCBookingsOfficeTerminal();
                        break;
                    case "BXPPSPDCSG":
                        ServiceManager.UIFactory.NewFrm_PDCSheetGeneratorParameters();
                        break;
                    case "BXPPSWCUA":
                        ServiceManager.UIFactory.NewFrm_WCUnavailabilityManagement();
                        break;
                    case "BXPPSMANOP":
                        ServiceManager.UIFactory.NewFrm_ManufacturingOperation();
                        break;
                    case "BXPPSPPOAM":
                        ServiceManager.UIFactory.NewFrm_ProductionOrderAllocationManagement();
                        break;
                    case "BXPPSOPRO":
                        ServiceManager.UIFactory.NewFrm_OpenProductionOrders();
                        break;
                    case "BXPPSOPDPR":
                        ServiceManager.UIFactory.NewFrm_OperationDelayPrognosis();
                        break;
                    case "BXPPSMASHO":
                        ServiceManager.UIFactory.NewFrm_MaterialShortageDetectionReport();
                        break;
                    case "BXPPSPDCAdmin":
                        ServiceManager.UIFactory.NewFrm_PDCAdministration();
                        break;
                    case "BXPPSMRB":
                        ServiceManager.UIFactory.NewFrm_PDCManagingRejectedBatchPDCTransactions();
                        break;
                    case "BXPPSFKVAL":
                        // ValidateFKConstraints is called with true here and with false inside
                        // ValidateDBConsistency.
                        ValidateFKConstraints(true);
                        break;
                    case "BXPPSTUUV":
                        // The descriptions are rewritten for every table in BxPPSDataSet.Me. The
                        // passed text asks the user to restart the add-on, naming it by
                        // ShortAddonName.
                        ChangeUTUDVFFDescriptions(BxPPSDataSet.Me.Tables, TxLocalization.F.TranslationFinishedSuccessfullyRestartBxAddOnToApplyChangesFormat(ShortAddonName));
                        break;
                    case "BXPPSWCUC":
                        ServiceManager.UIFactory.NewFrm_WorkCenterUsageChartParameters();
                        break;
                    case "BXPPSWCT":
                        ServiceManager.UIFactory.NewFrm_WorkCenterTimeDiagramParameters();
                        break;
                    case "BXPPSMaCCT":
                        ServiceManager.UIFactory.NewFrm_MaCCCostType();
                        break;
                    case "BXPPSMaCIC":
                        ServiceManager.UIFactory.NewFrm_MaCCIntermediateCost();
                        break;
                    case "BXPPSMaCCCS":
                        ServiceManager.UIFactory.NewFrm_MaCCCostSchema();
                        break;
                    case "BXPPSMaCCPS":
                        ServiceManager.UIFactory.NewFrm_MaCCPriceSchema();
                        break;
                    case "BXPPMCCCPL":
                        ServiceManager.UIFactory.NewFrm_MaCCPriceListCalculationParameters();
                        break;
                    case "BXPPMCCCPT":
                        ServiceManager.UIFactory.NewFrm_MaCCProductTreeCalculationParameters();
                        break;
                    case "BXPLSTCBOM":
                        ServiceManager.UIFactory.NewFrm_BoMCalculationList();
                        break;
                    case "BXPLSTOCPO":
                        ServiceManager.UIFactory.NewFrm_CalculationList();
                        break;
                    case "BxMTOScn":
                        // This second MTO check keeps the scan form closed whenever MTO is off,
                        // even if the licence check has let the ID through.
                        if (ModuleSettings.MTOEnabled)
                            ServiceManager.UIFactory.NewFrm_SOLPicker();
                        break;
                    case "BxMTOFIX":
                        FixSOLReferences();
                        break;
                    case "BxMTOPRB":
                        ServiceManager.UIFactory.NewFrm_MTOProblemReport();
                        break;
                    case "BXPRESREP":
                        OnJobSchedulingControlPanelClicked();
                        break;
                    case "BXPSTFLT":
                        OnStockFlowTableClicked();
                        break;
                    case "BXPAJA":
                        ServiceManager.UIFactory.NewFrm_AttendanceJournalAdministration();
                        break;
                    case "BXPAJER":
                        ServiceManager.UIFactory.NewFrm_AttendanceJournalErrorReport();
                        break;
                    case "BXPATAR":
                        ServiceManager.UIFactory.NewFrm_AttendanceTimeAccountReport();
                        break;
                    case "BXPAWL":
                        ServiceManager.UIFactory.NewFrm_AttendanceWorkLog();
                        break;
                    case "BXPATL":
                        ServiceManager.UIFactory.NewFrm_AttendanceList();
                        break;
                    case "BXPREMIND":
                        RemoveIndices();
                        break;
                    case "BXPREIIND":
                        ReInstallIndices(true);
                        break;
                    case "BXFPDP":
                        ServiceManager.App.ServiceManager.UIFactory.NewFrm_FPDailyProductionPlan();
                        break;
                    case "BxFAPDC":
                        {
                            // The allocation release runs on a thread of its own. The menu handler
                            // does not wait for it and returns at once.
                            Thread freeAllocationsThread = new Thread(new ThreadStart(FreeAllocationsByPDCBookingsBasedOnUserQuery));
                            freeAllocationsThread.Start();
                        }
                        break;
                    case "BXREMREL":
                        ServiceManager.UIFactory.NewFrm_RecipeMassRelease();
                        break;
                    case "BXRECEDT":
                        ServiceManager.UIFactory.NewFrm_RecipeEditor();
                        break;
                    case "BxFARCS":
                        FreeAllocationsRemoveCapacitySegments();
                        break;
                    case "BXPPSSDNR":
                        AppMenuForm.ActivateDragAndRelateMenu();
                        break;
                }

                // Neither licensing-administration ID has a case in the switch; one of them is not
                // a constant and could not have one. This is their only action.
                if (pVal.MenuUID == "BXPPSLCADMX" || pVal.MenuUID == ShortAddonNameNonTranslated + "LCADM")
                    myLicensingModule.OpenAdministrationForm(this);
            }

            // Reached on the before-action pass and after any after-action dispatch that did not
            // return early or throw.
            base.MenuEventHandler(pVal, bubbleEvent);
        }

        protected void TestPDCBooking()
        {
        }

        protected void ReinstallUserQueries()
        {
            // The user queries are installed through the master-data BLL module using the
            // application's DBConnectionParams. The success text is shown only if the install does
            // not throw.
            this.BLLModulesManager.GetMasterDataBLLModule().InstallUserQueries(DBConnectionParams);
            this.ShowGreenText(L.UserQueriesReInstalledSuccessfully);
        }

        protected void LayoutActiveForm()
        {
            // Works on whichever form GetActiveForm returns. With no active form, only an error
            // text is shown.
            BxFormUI form = this.GetActiveForm();

            if (form != null)
            {
                try
                {
                    // The form is frozen during the layout. The finally block unfreezes and
                    // redraws it even when Layout throws, so the form is never left frozen. The
                    // green text is shown only when Layout succeeds.
                    form.Freeze();
                    // The layout starts at the top-left corner with 10 pixels less than the host
                    // form's width; a form 800 wide is laid out in 790.
                    form.Layout(0, 0, form.SBOForm.Width - 10);
                }
                finally
                {
                    form.UnFreeze();
                    form.RedrawScreen();
                }

                this.ShowGreenText(L.Done);
            }
            else
            {
                this.ShowErrorText(L.NoActiveForm);
            }
        }

        protected void TestMikiStuff()
        {

        }

        protected void TestVicStuff()
        {
            ShowGreenText("Test Done");
        }

        protected void TestBackOffice()
        {
            BxPPSDataSets.BxPPSDataSet bxPpsDataSet = new BxPPSDataSets.BxPPSDataSet();
        }

        protected void TestMartinStuff()
        {

        }

        protected void TestZsuzsaStuff()
        {
            // Opens the same BoM importer parameters form as the "BXPPSIBOM" menu entry.
            ServiceManager.UIFactory.NewFrm_BoMImporterParameters();
        }

        public int GetWeekOfYear(DateTime dt)
        {
            // Weeks start on Monday, and week 1 is the first week with at least four days in the
            // new year. In a year that begins on a Friday, the first three days belong to the last
            // week of the previous year, so the result for them is 52 or 53, not 1.
            GregorianCalendar calendar = new GregorianCalendar();
            return calendar.GetWeekOfYear(dt, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// Returns the ISO-style day number 1 to 7 with Monday first, to match the Monday-based
        /// weeks of GetWeekOfYear.
        /// </summary>
        public int GetDayOfWeekInt(DayOfWeek day)
        {
            // DayOfWeek numbers Sunday as 0 and Monday to Saturday as 1 to 6. Only Sunday needs
            // remapping, to 7; Wednesday returns (int)Wednesday = 3.
            if (day == DayOfWeek.Sunday)
                return 7;
            else
                return (int)day;
        }

        protected void TestSomething()
        {
            // Runs a FlexProd schedule on the main BLL module for the current time taken from
            // GetDateTimeNow.
            new FlexProd(this.BLLModulesManager.GetBLLModule()).ScheduleForTime(GetDateTimeNow());
        }

        protected void ValidateDBConsistency()
        {
            // The static validation flag is saved here, forced to true for the checks, and
            // restored in the finally block whether they succeed, fail or throw.
            bool oldValue = BxPPSDIApplication.EnableAutomatedDBConsistencyValidation;
            try
            {
                // The progress bar is started with a maximum of 6 and advanced once after
                // switching the flag and once after each of the four checks.
                this.StartProgressBar(L.ValidatingDatabase, 6);
                BxPPSDIApplication.EnableAutomatedDBConsistencyValidation = true;
                this.IncrementProgressBar();

                String errors;
                // Only the BoM check fills errors. The |= on the next checks does not
                // short-circuit, so every check runs even after an earlier one has reported an
                // error.
                bool error = BxPPSDIApplication.ValidateBoMDBConsistency(null, false, out errors);
                this.IncrementProgressBar();
                error |= BxPPSDIApplication.ValidateProductionOrdersDBConsistency(0);
                this.IncrementProgressBar();
                error |= BxPPSDIApplication.ValidateDBConsistency();
                this.IncrementProgressBar();
                // The foreign key validation runs with false, and its outcome is not part of
                // error.
                this.ValidateFKConstraints(false);
                this.IncrementProgressBar();

                this.StopProgressBar();

                // With no error, success is shown both in the status bar and in a message box.
                // With an error, an exception is thrown only when the BoM check supplied text; \n
                // is turned into \r\n so the lines break in a Windows text box. When error is set
                // but errors is null, nothing is shown.
                if (!error)
                {
                    ShowGreenText(L.ValidationDoneSuccessfullyNoErrors);
                    MessageBox(L.ValidationDoneSuccessfullyNoErrors);
                }
                else
                {
                    if (errors != null)
                        throw new Exception(L.Error0Format(errors.Replace("\n", "\r\n")));
                }
            }
            catch (Exception e)
            {
                // The thrown error-text exception also lands here. The bar is stopped again
                // because the exception may have come before the StopProgressBar call above. The
                // cause is kept as the inner exception of the wrapper.
                this.StopProgressBar();
                throw new Exception("Error in ValidateDBConsistency", e);
            }
            finally
            {
                // Restores the flag value the user had before the validation, whatever path was
                // taken.
                BxPPSDIApplication.EnableAutomatedDBConsistencyValidation = oldValue;
            }
        }

        public override void MessageBoardEventHandler()
        {
            // The base handler runs first, on every call. After that, this method reads at most
            // one message from MessageBoard.
            base.MessageBoardEventHandler();

            BXSRFTools.BXBoardMessage message = null;
            // When there is no board or no message, nothing else happens.
            if (MessageBoard != null)
                message = MessageBoard.GetMessage();
            if (message == null)
                return;

            // Messages for other destinations, and MSGDEST_BXPPS codes without a case, are ignored
            // here.
            if (message.Destination == MSGDEST_BXPPS)
            {
                // The three ...ThreadStarter handlers start their own thread and return at once.
                // All other handlers shown here run to the end on the calling thread before this
                // method returns.
                switch (message.Code)
                {
                    case MSGCODE_RUNMRP:
                        OnMessageBoardRunMRPMessageReceived(message);
                        break;
                    case MSGCODE_OPENSHIFTPLANYEAR:
                        OnMessageBoardOpenShiftPlanYear(message);
                        break;
                    case MSGCODE_RUNMRPSIMULATION:
                        OnMessageBoardRunMRPSimulationMessageReceived(message);
                        break;
                    case MSGCODE_INITPRODORDER:
                        OnMessageBoardInitializeProductionOrdersMessageReceived(message);
                        break;
                    case MSGCODE_FIXUPPRODORDER:
                        OnMessageBoardFixUpProductionOrdersMessageReceived(message);
                        break;
                    case MSGCODE_REALLOCPRODORDER:
                        OnMessageBoardReallocateProductionOrdersMessageReceived(message);
                        break;
                    case MSGCODE_REALLOCPRODORDERINONESTEP:
                        OnMessageBoardReallocateProductionOrdersInOneStepMessageReceivedThreadStarter(message);
                        break;
                    case MSGCODE_PRODORDERREPAIR:
                        OnMessageBoardProdOrderRepair(message);
                        break;
                    case MSGCODE_BOMREPAIR:
                        OnMessageBoardBoMRepair(message);
                        break;
                    case MSGCODE_CLOSEPRODORDERALLOCS:
                        OnMessageBoardCloseProdOrderAllocationsThreadStarter(message);
                        break;
                    case MSGCODE_CREATEPRODORDERANDFIX:
                        OnMessageBoardProdOrderCreateAndFixThreadStarter(message);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs an MRP scenario on request. Keys it does not know are ignored, and a repeated key
        /// keeps its last value. Without a scenario it does nothing and sends no reply. Otherwise
        /// it runs the scenario with a progress bar, shows the error list if asked to and there are
        /// errors, and answers with MSGCODE_RUNMRPDONE carrying the scenario code when requested.
        /// </summary>
        protected void OnMessageBoardRunMRPMessageReceived(BXSRFTools.BXBoardMessage message)
        {
            String mrpRun = null;
            bool showErrors = false;
            bool showResults = false;
            bool requestAnswer = false;

            foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
            {
                if (keyValue.Key == MSGPARM_SCENARIO)
                {
                    mrpRun = keyValue.Value;
                }
                else if (keyValue.Key == MSGPARM_MRPSHOWERRORS)
                {
                    showErrors = BxCoreUtility.BoolParse(keyValue.Value);
                }
                else if (keyValue.Key == MSGPARM_MRPSHOWRESULTS)
                {
                    showResults = BxCoreUtility.BoolParse(keyValue.Value);
                }
                else if (keyValue.Key == MSGPARM_REQUESTANSWER)
                {
                    requestAnswer = BxCoreUtility.BoolParse(keyValue.Value);
                }
            }

            if (! BxCoreUtility.IsEmpty(mrpRun))
            {
                // A new statistics object collects the error log, log entries and missing capacity
                // of this one run.
                BxPPSMRPStatistics mrpStatistic = new BxPPSMRPStatistics(this.DIApplication, false);
                ServiceManager.OpenBxPPSBSMRP().RunMRPForScenarioProgressBar(this, mrpRun, mrpStatistic, showResults, true);

                // The error form opens only when the request asked for errors and the run logged
                // at least one.
                if (showErrors)
                    if (mrpStatistic.ErrorLog.Count > 0)
                        ServiceManager.UIFactory.NewFrm_MRPErrorList(mrpStatistic.ErrorLog, mrpStatistic.GetAllLogEntries(), mrpStatistic.GetMissingCapacity());

                if (requestAnswer)
                {
                    // The reply reuses the request's Source and Destination in the same argument
                    // order as every other reply in this file, and carries the scenario code under
                    // MSGPARM_SCENARIO.
                    BXSRFTools.BXBoardMessage messageNew = new BXSRFTools.BXBoardMessage(
                        MSGCODE_RUNMRPDONE, "MRP Run Done", message.Source, message.Destination,
                        MSGPARM_SCENARIO, mrpRun);
                    this.MessageBoard.SendMessage(messageNew);
                }
            }
        }

        private void OnMessageBoardCloseProdOrderAllocationsThreadStarter(BXSRFTools.BXBoardMessage message)
        {
            // Starts a new thread with the message as its argument, so the message board handler
            // returns without waiting for the allocations to close.
            Thread thread = new Thread(this.OnMessageBoardCloseProdOrderAllocations);
            thread.Start(message);
        }

        protected void OnMessageBoardCloseProdOrderAllocations(object data)
        {
            try
            {
                // ChangeCultureInfo runs first on the new thread, before any localized progress
                // text is formatted.
                ChangeCultureInfo();

                BXSRFTools.BXBoardMessage message = (BXSRFTools.BXBoardMessage)data;

                bool requestAnswer = false;

                List<int> prodOrders = new List<int>();

                foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
                {
                    if (keyValue.Key == MSGPARM_PRODORDERDOCENTRYLIST)
                    {

                        // Each comma-separated entry is parsed with IntParse. Only values above
                        // zero that are not yet in the list are kept, so "12,12,15" gives [12,
                        // 15].
                        String[] productionOrderDocEntryStrings = keyValue.Value.Split(',');

                        foreach (String productionOrderDocEntryString in productionOrderDocEntryStrings)
                        {
                            int productionOrderDocEntry = BxCoreUtility.IntParse(productionOrderDocEntryString);
                            if (productionOrderDocEntry > 0 && !prodOrders.Contains(productionOrderDocEntry))
                                prodOrders.Add(productionOrderDocEntry);
                        }
                    }
                    else if (keyValue.Key == MSGPARM_REQUESTANSWER)
                    {
                        requestAnswer = BxCoreUtility.BoolParse(keyValue.Value);
                    }
                }

                try
                {
                    int step = 1;
                    // step is the number of the order being processed. It is advanced and the text
                    // refreshed after each order, against a bar whose maximum is the number of
                    // orders.
                    this.StartProgressBar(L.ClosingProductionOrderAllocationsStepOfCountFormat(step, prodOrders.Count), prodOrders.Count);

                    foreach (int docEntry in prodOrders)
                    {
                        // The order is loaded with its lines and copied into an object row with
                        // all properties. The data row is then deleted and the reference dropped,
                        // so only the object row goes on.
                        BxPPSDataSet.ProductionOrdersRow row = this.BLLModulesManager.GetMasterDataBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(DBConnectionParams, docEntry);
                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = null;

                        if (row != null)
                        {
                            prodOrder = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow();
                            prodOrder.LoadFromDataRowWithAllProperties(row);
                            row.Delete(); row = null;
                        }

                        // When no order exists for the doc entry, prodOrder stays null and is
                        // still passed to DoDeleteAllocations.
                        ServiceManager.OpenBxPPSBSMRP().DoDeleteAllocations(prodOrder);

                        step++;
                        this.ProgressBarSetText(L.ClosingProductionOrderAllocationsStepOfCountFormat(step, prodOrders.Count));
                    }
                }
                finally
                {
                    // The bar is stopped even if an allocation deletion throws.
                    this.StopProgressBar();
                }

                // The reply carries only the done code and text, no data.
                if (requestAnswer)
                {
                    BXSRFTools.BXBoardMessage messageNew = new BXSRFTools.BXBoardMessage(
                        MSGCODE_CLOSEPRODORDERALLOCSDONE, "Close Prod Order Allocations Done", message.Source, message.Destination);
                    this.MessageBoard.SendMessage(messageNew);
                }
            }
            catch (Exception e)
            {
                try
                {
                    // Any exception other than ThreadAbortException goes to HandleException.
                    // Failures inside HandleException are swallowed too, so no exception leaves
                    // the thread; in .NET an unhandled exception on a thread ends the process.
                    if (!(e is ThreadAbortException))
                        HandleException(e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs an MRP simulation that can include virtual production orders supplied in an XML
        /// file named by the message. The file is read, linked into object rows and deleted. The
        /// run's answer is sent later by MRPMessageBoardReplyMessage through a callback.
        /// </summary>
        protected void OnMessageBoardRunMRPSimulationMessageReceived(BXSRFTools.BXBoardMessage message)
        {
            String mrpRun = null;
            String virtualProductionOrdersFileName = null;
            bool showErrors = false;
            bool showResults = false;


            // These defaults apply when the message omits the key. For the grouping key, a true
            // value sets doNotGroupOrdersWithSameDueDate to false, and a false value leaves it
            // true.
            bool doNotGroupOrdersWithSameDueDate = true;
            bool forcerelationscomputation = false;
            bool ignoreplannedproductionorders = false;

            bool requestAnswer = false;

            BxPPSDataSet bxPpsDataSetTemp;

            foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
            {
                if (keyValue.Key == MSGPARM_SCENARIO)
                {
                    mrpRun = keyValue.Value;
                }
                else if (keyValue.Key == MSGPARM_MRPSIMULATIONVIRTUALPRODORDERSFILE)
                {
                    virtualProductionOrdersFileName = keyValue.Value;
                }
                else if (keyValue.Key == MSGPARM_MRPSHOWERRORS)
                {
                    showErrors = BxCoreUtility.BoolParse(keyValue.Value);
                }
                else if (keyValue.Key == MSGPARM_MRPSHOWRESULTS)
                {
                    showResults = BxCoreUtility.BoolParse(keyValue.Value);
                }
                else if (keyValue.Key == MSGPARM_MRPDONOTGROUPORDERSWITHSAMEDUEDATE)
                {
                    doNotGroupOrdersWithSameDueDate = !BxCoreUtility.BoolParse(keyValue.Value);
                }
                else if (keyValue.Key == MSGPARM_MRPFORCERELATIONSCOMPUTATION)
                {
                    forcerelationscomputation = BxCoreUtility.BoolParse(keyValue.Value);
                }
                else if (keyValue.Key == MSGPARM_MRPIGNOREPLANNEDPRODUCTIONORDERS)
                {
                    ignoreplannedproductionorders = BxCoreUtility.BoolParse(keyValue.Value);
                }
                else if (keyValue.Key == MSGPARM_REQUESTANSWER)
                {
                    requestAnswer = BxCoreUtility.BoolParse(keyValue.Value);
                }
            }
            bxPpsDataSetTemp = new BxPPSDataSet();
            // If no file name is given or the file is missing, the temporary dataset stays empty
            // and the simulation runs without virtual orders.
            if (!BxCoreUtility.IsEmpty(virtualProductionOrdersFileName) && File.Exists(virtualProductionOrdersFileName))
            {
                bxPpsDataSetTemp.ReadXml(virtualProductionOrdersFileName);
                // The file is deleted right after it is read, so the same virtual orders cannot be
                // read a second time.
                File.Delete(virtualProductionOrdersFileName);

                // The rows are linked by hand. Each order gets the lines whose
                // DocumentAbsoluteEntrySBO equals its AbsoluteEntrySBO. Each line gets the
                // operation whose Code equals its BxID. Each such operation gets new tables of the
                // resource requirements and suppliers whose ProductionOrderOperationID equals its
                // Code. The loops are nested, so the work grows with orders times lines times
                // operations times their rows.
                foreach (BxPPSDataSet.ProductionOrdersRow row in bxPpsDataSetTemp.ProductionOrders)
                {
                    row.ProductionOrders_Lines = new List<BxPPSDataSet.ProductionOrders_LinesRow>();
                    foreach (BxPPSDataSet.ProductionOrders_LinesRow row2 in bxPpsDataSetTemp.ProductionOrders_Lines)
                    {
                        if (row2.DocumentAbsoluteEntrySBO == row.AbsoluteEntrySBO)
                        {
                            row.ProductionOrders_Lines.Add(row2);
                            foreach (BxPPSDataSet.ProductionOrderOperationRow row3 in bxPpsDataSetTemp.ProductionOrderOperation)
                            {
                                if (row3.Code == row2.BxID)
                                {
                                    row2.ProductionOrdersOperation = row3;
                                    row3.ResourceRequirements = bxPpsDataSetTemp.NewProductionOrderOperationResourceRequirementsDataTable();
                                    foreach (BxPPSDataSet.ProductionOrderOperationResourceRequirementsRow row4 in bxPpsDataSetTemp.ProductionOrderOperationResourceRequirements)
                                    {
                                        if (row4.ProductionOrderOperationID == row3.Code)
                                            ((DataTable)row3.ResourceRequirements).ImportRow(row4);
                                    }
                                    row3.Suppliers = bxPpsDataSetTemp.NewProductionOrderOperationSuppliersDataTable();
                                    foreach (BxPPSDataSet.ProductionOrderOperationSuppliersRow row4 in bxPpsDataSetTemp.ProductionOrderOperationSuppliers)
                                    {
                                        if (row4.ProductionOrderOperationID == row3.Code)
                                            ((DataTable)row3.Suppliers).ImportRow(row4);
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // Without a scenario code nothing is run and no reply is sent, although the virtual
            // orders file has already been deleted.
            if (!BxCoreUtility.IsEmpty(mrpRun))
            {
                BxPPSMRPStatistics mrpStatistic = new BxPPSMRPStatistics(this.DIApplication, false);
                mrpStatistic.SaveSimulationData = false;
                if (requestAnswer)
                {
                    // The addresses and the static BxPPSBSMRP.ReplyMessageIfNeeded callback are
                    // set only when an answer is requested. They are shared by all simulations, so
                    // a later request overwrites them, and this method never clears the callback.
                    this.myMessageBoardSourceForMRPAnswer = message.Destination;
                    this.myMessageBoardDestinationForMRPAnswer = message.Source;
                    BxPPSBSMRP.ReplyMessageIfNeeded = this.MRPMessageBoardReplyMessage;
                }

                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList virtualProductionOrdersTemp = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList();
                // The virtual orders are copied into an object list. The temporary dataset is then
                // emptied, its relations and tables removed, and the dataset disposed, so only the
                // object list carries the virtual orders into the run.
                virtualProductionOrdersTemp.LoadFromDataTableWithAllProperties(bxPpsDataSetTemp.ProductionOrders);
                bxPpsDataSetTemp.Clear();
                bxPpsDataSetTemp.Relations.Clear();
                bxPpsDataSetTemp.Tables.Clear();
                bxPpsDataSetTemp.Dispose();
                bxPpsDataSetTemp = null;

                // Runs the scenario with the virtual orders and the message's flags: showResults,
                // the grouping choice, forced relations computation and ignoring planned
                // production orders.
                ServiceManager.OpenBxPPSBSMRP().RunMRPForScenarioProgressBar(this, mrpRun, mrpStatistic, showResults, false, doNotGroupOrdersWithSameDueDate, virtualProductionOrdersTemp, true, forcerelationscomputation, ignoreplannedproductionorders);
            }
        }

        /// <summary>
        /// Called by the MRP service through BxPPSBSMRP.ReplyMessageIfNeeded when a requested
        /// simulation finishes. It uses the reply addresses stored by
        /// OnMessageBoardRunMRPSimulationMessageReceived.
        /// </summary>
        public void MRPMessageBoardReplyMessage(string scenarioCode, BxPPSMRPStatistics mrpStatistic)
        {
            String relationGraphFileName = "";
            // When the run produced recommendation relations, they are written as XML into the
            // company's attachment folder, under "MRPRecomRel" plus a timestamp from
            // GetDateTimeNow. Otherwise the file name sent is the empty string.
            if (mrpStatistic.RecommendationRelations != null)
            {
                relationGraphFileName = Path.Combine(this.DICompany.AttachmentPath, "MRPRecomRel" + GetDateTimeNow().ToString("yyyyMMddmmssfff"));
                mrpStatistic.RecommendationRelations.WriteXml(relationGraphFileName);
            }
            BXSRFTools.BXBoardMessage message = new BXSRFTools.BXBoardMessage(
                MSGCODE_RUNMRPSIMULATIONDONE, "MRP Run Simulation Done", this.myMessageBoardDestinationForMRPAnswer, this.myMessageBoardSourceForMRPAnswer,
                MSGPARM_SCENARIO, scenarioCode,
                MSGPARM_MRPRECOMMENDATIONRELATIONSFILENAME, relationGraphFileName);
            this.MessageBoard.SendMessage(message);
        }

        /// <summary>
        /// Fixes up the listed production orders and, when asked, answers with
        /// MSGCODE_FIXUPPRODORDERDONE. Unlike the close-allocations handler, the entries are not
        /// filtered, so zeros and duplicates from IntParse are passed on as they are.
        /// </summary>
        protected void OnMessageBoardFixUpProductionOrdersMessageReceived(BXSRFTools.BXBoardMessage message)
        {
            List<int> productionOrderDocEntries = new List<int>();
            bool requestAnswer = false;

            foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
            {
                if (keyValue.Key == MSGPARM_PRODORDERDOCENTRYLIST)
                {
                    String[] productionOrderDocEntryStrings = keyValue.Value.Split(',');
                    foreach (String productionOrderDocEntryString in productionOrderDocEntryStrings)
                    {
                        productionOrderDocEntries.Add(BxCoreUtility.IntParse(productionOrderDocEntryString));
                    }
                }
                else if (keyValue.Key == MSGPARM_REQUESTANSWER)
                {
                    requestAnswer = BxCoreUtility.BoolParse(keyValue.Value);
                }
            }

            // With an empty list no fix-up runs. A requested reply is still sent.
            if (productionOrderDocEntries.Count > 0)
            {
                try
                {
                    // The bar has a single step. Its text shows how many orders are being fixed
                    // up.
                    this.StartProgressBar(L.FixingUpProductionOrdersFormat(productionOrderDocEntries.Count), 1);
                    BxDictionary<int, KeyValuePair<int, string>> errorIndex = new BxDictionary<int, KeyValuePair<int, string>>();
                    ServiceManager.OpenBxPPSBSProductionOrder().FixupProductionOrdersIfNeeded(productionOrderDocEntries, errorIndex, this);
                }
                finally
                {
                    this.StopProgressBar();
                }
            }

            if (requestAnswer)
            {
                BXSRFTools.BXBoardMessage messageNew = new BXSRFTools.BXBoardMessage(
                    MSGCODE_FIXUPPRODORDERDONE, "FixUp done ", message.Source, message.Destination);
                this.MessageBoard.SendMessage(messageNew);
            }
        }

        private void OnMessageBoardReallocateProductionOrdersInOneStepMessageReceivedThreadStarter(BXSRFTools.BXBoardMessage message)
        {
            Thread thread = new Thread(this.OnMessageBoardReallocateProductionOrdersInOneStepMessageReceived);
            thread.Start(message);
        }


        /// <summary>
        /// Opens the shift plan year form for a plan type and a date range given in the message. If
        /// the type or either date is missing, nothing opens.
        /// </summary>
        private void OnMessageBoardOpenShiftPlanYear(BXSRFTools.BXBoardMessage message)
        {
            DateTime fromDate = BxCoreUtility.NULL_Date;
            DateTime toDate = BxCoreUtility.NULL_Date;
            string shiftPlanType = "";
            foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
            {
                // DateTime.Parse uses the current culture, and a text it cannot parse throws out
                // of this handler.
                if (keyValue.Key == MSGPARM_DATEFROM)
                    fromDate = DateTime.Parse( keyValue.Value);
                if (keyValue.Key == MSGPARM_DATETO)
                    toDate = DateTime.Parse(keyValue.Value);
                if (keyValue.Key == MSGPARM_SPTYPE)
                    shiftPlanType = keyValue.Value;
            }
            if (string.IsNullOrEmpty(shiftPlanType) || fromDate == BxCoreUtility.NULL_Date || toDate == BxCoreUtility.NULL_Date)
                return;
            ServiceManager.UIFactory.NewFrm_ShiftPlanYear(shiftPlanType, fromDate, toDate);
        }

        /// <summary>
        /// Runs on its own thread. It fixes up the listed production orders, reloads them, runs MRP
        /// allocation grouped by item code, shows any MRP errors and sends
        /// MSGCODE_REALLOCPRODORDERDONE when asked. It finally clears the shared BxPPSDataSet.
        /// </summary>
        private void OnMessageBoardReallocateProductionOrdersInOneStepMessageReceived(object data)
        {
            try
            {
                ChangeCultureInfo();

                BXSRFTools.BXBoardMessage message = (BXSRFTools.BXBoardMessage)data;
                List<int> productionOrderDocEntries = new List<int>();
                bool requestAnswer = false;

                foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
                {
                    if (keyValue.Key == MSGPARM_PRODORDERDOCENTRYLIST)
                    {
                        String[] productionOrderDocEntryStrings = keyValue.Value.Split(',');
                        foreach (String productionOrderDocEntryString in productionOrderDocEntryStrings)
                        {
                            productionOrderDocEntries.Add(BxCoreUtility.IntParse(productionOrderDocEntryString));
                        }
                    }
                    else if (keyValue.Key == MSGPARM_REQUESTANSWER)
                    {
                        requestAnswer = BxCoreUtility.BoolParse(keyValue.Value);
                    }
                }

                // Receives the fix-up errors. Nothing else in this method reads it afterwards.
                BxDictionary<int, KeyValuePair<int, string>> errorIndex = new BxDictionary<int, KeyValuePair<int, string>>();

                try
                {
                    this.StartProgressBar(L.UpdatingCreatedProductionOrders, 1);
                    ServiceManager.OpenBxPPSBSProductionOrder().FixupProductionOrdersIfNeeded(productionOrderDocEntries, errorIndex, this);
                }
                finally
                {
                    this.StopProgressBar();
                }

                BxPPSMRPStatistics mrpStatistics = new BxPPSMRPStatistics(this.DIApplication, false);
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList prodOrders;

                // The orders are reloaded after the fix-up, so the allocation sees the fixed data.
                prodOrders = this.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntries(DBConnectionParams, productionOrderDocEntries);

                // Groups the doc entries by item code: orders 10 and 12 for item A and order 11
                // for item B give A → [10, 12] and B → [11].
                BxDictionary<String, List<int>> productOrderDocEntriesByItemCodes = new BxDictionary<String, List<int>>();
                foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow row in prodOrders)
                {
                    if (!productOrderDocEntriesByItemCodes.ContainsKey(row.ItemNoSBO))
                    {
                        productOrderDocEntriesByItemCodes.Add(row.ItemNoSBO, new List<int>());
                    }
                    productOrderDocEntriesByItemCodes[row.ItemNoSBO].Add(row.AbsoluteEntrySBO);
                }

                try
                {
                    // The bar's maximum and its "1/N" text count the requested doc entries, not
                    // the orders found.
                    this.StartProgressBar(L.RunningMRPAllocationForProductionOrder + " 1/" + productionOrderDocEntries.Count, productionOrderDocEntries.Count);
                    int step = 1;

                    foreach (List<int> productionOrderDocEntriesForOneItemCode in productOrderDocEntriesByItemCodes.Values)
                    {
                        // step and mrpStatistics are passed by ref, so the progress counter
                        // carries on across item groups and a single statistics object collects
                        // the log of all groups.
                        ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntries(productionOrderDocEntriesForOneItemCode, this, ref step, productionOrderDocEntries.Count, ref mrpStatistics);
                    }

                    List<BxPPSMRPLogItem> logEntries = mrpStatistics.GetAllLogEntries();
                    if (mrpStatistics.ErrorLog.Count > 0)
                    {
                        // Errors are shown once, after all groups have been allocated, together
                        // with all log entries and the missing capacity.
                        ServiceManager.UIFactory.NewFrm_MRPErrorList(mrpStatistics.ErrorLog, logEntries, mrpStatistics.GetMissingCapacity());
                    }
                }
                finally
                {
                    this.StopProgressBar();
                }

                if (requestAnswer)
                {
                    BXSRFTools.BXBoardMessage messageNew = new BXSRFTools.BXBoardMessage(
                                                MSGCODE_REALLOCPRODORDERDONE, "Allocation done ", message.Source, message.Destination);
                    this.MessageBoard.SendMessage(messageNew);
                }

                // Runs only on the successful path; when an exception reaches the catch below, the
                // shared dataset is not cleared here.
                BxPPSDataSet.ClearMe();
            }
            catch (Exception e)
            {
                try
                {
                    if (!(e is ThreadAbortException))
                        HandleException(e);
                }
                catch (Exception)
                {
                }
            }
        }


        private void OnMessageBoardProdOrderCreateAndFixThreadStarter(BXSRFTools.BXBoardMessage message)
        {
            // Starts the create-and-fix work on a new thread with the message as its argument and
            // returns at once.
            Thread thread = new Thread(this.OnMessageBoardProdOrderCreateAndFix);
            thread.Start(message);
        }

        /// <summary>
        /// Creates and releases production orders from order recommendations and then updates the
        /// created orders. Each run of rows for one item gets its own DI API transaction. The
        /// recommendations of a committed transaction are marked deleted. The answer lists failed
        /// item codes, orders created without update errors, recommendation-to-order pairs, orders
        /// whose update failed, and a file holding the error text.
        /// </summary>
        private void OnMessageBoardProdOrderCreateAndFix(object data)
        {
            try
            {
                ChangeCultureInfo();

                BXSRFTools.BXBoardMessage message = (BXSRFTools.BXBoardMessage)data;

                bool requestAnswer = false;
                List<int> docEntries = new List<int>();

                foreach (BXSRFTools.BXBoardMessage.KeyValue keyValue in message.Data)
                {
                    if (keyValue.Key == MSGPARM_ORDERRECOMMENDATIONDOCENTRYLIST)
                    {
                        String[] orderRecommendationDocEntriesString = keyValue.Value.Split(',');
                        foreach (String orderRecommendationDocEntryString in orderRecommendationDocEntriesString)
                        {
                            docEntries.Add(BxCoreUtility.IntParse(orderRecommendationDocEntryString));
                        }
                    }
                    else if (keyValue.Key == MSGPARM_REQUESTANSWER)
                    {
                        requestAnswer = BxCoreUtility.BoolParse(keyValue.Value);
                    }
                }

                // productionOrderCreatedDocEntries holds the created order keys, and the
                // dictionary maps recommendation doc entry to created order. itemCodes is a set of
                // failed item codes whose bool values are only placeholders. error collects
                // per-order messages, and exceptionText holds the message of an exception that
                // stopped a phase.
                List<int> productionOrderCreatedDocEntries = new List<int>();
                Dictionary<int, int> recommendationProductionOrderCreatedDocEntries = new Dictionary<int, int>();
                BxLibCore.BxDictionary<String, bool> itemCodes = new BxLibCore.BxDictionary<String, bool>();

                String error = "";
                String exceptionText = "";

                // Holds the recommendations whose orders belong to the open transaction. They are
                // marked deleted only after that transaction commits, and dropped from the
                // tracking lists if it rolls back.
                List<int> docEntriesForTransaction = new List<int>();
                BxPPSBLLModule bxBllModule = this.BLLModulesManager.GetBLLModule();
                BxPPSDataSet.OrderRecommendationDataTable orderRecommendationTable = this.BLLModulesManager.GetBLLModule().OrderRecommendationQueryByDocEntries(DBConnectionParams, docEntries);
                
                try
                {
                    // recomentationError holds the item code of the last failure.
                    // transactionStartedForItem holds the item whose orders the open transaction
                    // contains.
                    String recomentationError = "";
                    String transactionStartedForItem = "";

                    this.StartProgressBar(L.CreatingProductionOrders + " 1/" + orderRecommendationTable.Count, orderRecommendationTable.Count);

                    int step = 1;
                    // A transaction is open before the first row is handled.
                    this.DICompany.StartTransaction();

                    foreach (BxPPSDataSet.OrderRecommendationRow orderRecommendationRow in orderRecommendationTable)
                    {
                        this.ShowProgressbarText(L.CreatingProductionOrders + " " + step + "/" + orderRecommendationTable.Count);
                        step++;
                        // The bar advances for every row, including rows skipped below.
                        this.IncrementProgressBar();
                        // Recommendations with status "D" are skipped.
                        if (orderRecommendationRow.StatusSBO == "D")
                        { 
                            continue;
                        }
                        else
                        {
                            // After a failure, further rows with the same item code are skipped.
                            // The first row with another item clears the failure and starts a
                            // transaction if none is open. The skip therefore covers only
                            // consecutive rows of the failed item.
                            if (!BxCoreUtility.IsEmpty(recomentationError))
                            {
                                if (orderRecommendationRow.ItemCodeSBO == recomentationError)
                                {
                                    continue;
                                }
                                else
                                {
                                    recomentationError = "";
                                    if (!this.DICompany.InTransaction)
                                        this.DICompany.StartTransaction();
                                }
                            }
                            else
                            {
                                // When the item changes, the open transaction is committed, its
                                // recommendations are marked deleted, and a new transaction is
                                // started for the new item. Rows A, A, B commit both A orders when
                                // the first B row arrives; the B orders are committed after the
                                // loop.
                                if (!BxCoreUtility.IsEmpty(transactionStartedForItem) && transactionStartedForItem != orderRecommendationRow.ItemCodeSBO)
                                {
                                    this.DICompany.EndTransaction(true);
                                    bxBllModule.OrderRecommendationUpdateStatusToDelete(DBConnectionParams, docEntriesForTransaction);
                                    docEntriesForTransaction.Clear();
                                    this.DICompany.StartTransaction();
                                    transactionStartedForItem = orderRecommendationRow.ItemCodeSBO;
                                }
                                else
                                {
                                    transactionStartedForItem = orderRecommendationRow.ItemCodeSBO;
                                }

                                // The COM production order object is wrapped and disposed in the
                                // finally block below, whether the add succeeds, fails or throws.
                                BxDALforSBODIAPI.COMObjRef<SAPbobsCOM.ProductionOrders> oProductionOrder =
                                    new BxDALforSBODIAPI.COMObjRef<SAPbobsCOM.ProductionOrders>(this.DICompany._DICompany,
                                        SAPbobsCOM.BoObjectTypes.oProductionOrders);
                                try
                                {
                                    SAPbobsCOM.Fields prodOrderFields = oProductionOrder.Obj.UserFields.Fields;

                                    // The order takes its item, due date, quantity and, when
                                    // given, the warehouse, due time and comments from the
                                    // recommendation. Its allocation state is set to 2 with the
                                    // "no allocation" message.
                                    oProductionOrder.Obj.ItemNo = orderRecommendationRow.ItemCodeSBO;
                                    oProductionOrder.Obj.DueDate = orderRecommendationRow.DueDateSBO;
                                    oProductionOrder.Obj.PlannedQuantity = (double)orderRecommendationRow.QuantitySBO;

                                    if (!BxCoreUtility.IsEmpty(orderRecommendationRow.WarehouseSBO))
                                    {
                                        oProductionOrder.Obj.Warehouse = orderRecommendationRow.WarehouseSBO;
                                    }

                                    if (!BxCoreUtility.IsEmpty(orderRecommendationRow.DueTime))
                                    {
                                        prodOrderFields.Item(BxPPSDataSet.Me.ProductionOrders.DueTimeColumn.DBColumnName()).Value = orderRecommendationRow.DueTime.AsDateTime;
                                    }

                                    if (!BxCoreUtility.IsEmpty(orderRecommendationRow.BXProductionComments))
                                    {
                                        prodOrderFields.Item(BxPPSDataSet.Me.ProductionOrders.BXProductionCommentsColumn.DBColumnName()).Value = orderRecommendationRow.BXProductionComments;
                                    }

                                    prodOrderFields.Item(BxPPSDataSet.Me.ProductionOrders.AllocationStateColumn.DBColumnName()).Value = 2;
                                    prodOrderFields.Item(BxPPSDataSet.Me.ProductionOrders.AllocationMessageColumn.DBColumnName()).Value = L.NoAllocation;

                                    try
                                    {
                                        // check number of orders with the item
                                        SAPbobsCOM.Recordset mycount = null;
                                        // The orders for the item are counted before and after
                                        // Add. An Add that returns 0 without raising the count is
                                        // still treated as a failure. The item code goes through
                                        // ToSQLString before it is put into the SQL text.
                                        String sql = "SELECT COUNT(1) as cnt FROM OWOR WHERE ItemCode = " + BxCoreUtility.ToSQLString(orderRecommendationRow.ItemCodeSBO);
                                        int countBefore = 0;
                                        try
                                        {
                                            mycount = (SAPbobsCOM.Recordset)this.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                                            mycount.DoQuery(sql);
                                            if (!mycount.EoF)
                                                countBefore = (int)mycount.Fields.Item("cnt").Value;
                                        }
                                        finally
                                        {
                                            // Each recordset is released as soon as it is read, so
                                            // no COM reference stays open across the Add call.
                                            if (mycount != null && Marshal.IsComObject(mycount))
                                            {
                                                Marshal.ReleaseComObject(mycount);
                                                mycount = null;
                                            }
                                        }

                                        int iret = oProductionOrder.Obj.Add();
                                        // A nonzero return from Add records the DI API's last
                                        // error text with the item code, logs it and marks the
                                        // item as failed. The transaction is not rolled back here.
                                        if (iret != 0)
                                        {
                                            String errorMessage = this.DICompany.GetLastErrorDescription() + " " + orderRecommendationRow.ItemCodeSBO;
                                            error = error + errorMessage + System.Environment.NewLine;
                                            BxLoggingFacility.Me.LogError(errorMessage);
                                            if (!itemCodes.ContainsKey(orderRecommendationRow.ItemCodeSBO))
                                            {
                                                itemCodes.Add(orderRecommendationRow.ItemCodeSBO, true);
                                            }
                                            recomentationError = orderRecommendationRow.ItemCodeSBO;
                                        }
                                        else
                                        {

                                            int countAfter = 0;
                                            try
                                            {
                                                mycount = (SAPbobsCOM.Recordset)this.DICompany._DICompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                                                mycount.DoQuery(sql);
                                                if (!mycount.EoF)
                                                    countAfter = (int)mycount.Fields.Item("cnt").Value;
                                            }
                                            finally
                                            {
                                                if (mycount != null && Marshal.IsComObject(mycount))
                                                {
                                                    Marshal.ReleaseComObject(mycount);
                                                    mycount = null;
                                                }
                                            }
                                            if (countAfter <= countBefore)
                                            {
                                                String errorMessage = "Production order hasn't been generated for item " + orderRecommendationRow.ItemCodeSBO;
                                                error = error + errorMessage + System.Environment.NewLine;
                                                BxLoggingFacility.Me.LogError(errorMessage);
                                                if (!itemCodes.ContainsKey(orderRecommendationRow.ItemCodeSBO))
                                                {
                                                    itemCodes.Add(orderRecommendationRow.ItemCodeSBO, true);
                                                }
                                                recomentationError = orderRecommendationRow.ItemCodeSBO;
                                            }
                                            else
                                            {
                                                // The new order's key comes from GetNewObjectKey and
                                                // is recorded in both tracking lists and in the
                                                // transaction's recommendation list before the
                                                // status update.
                                                int createdProductionOrderDocEntry = BxCoreUtility.IntParse(this.DICompany._DICompany.GetNewObjectKey());
                                                productionOrderCreatedDocEntries.Add(createdProductionOrderDocEntry);
                                                recommendationProductionOrderCreatedDocEntries.Add(orderRecommendationRow.DocEntrySBO, createdProductionOrderDocEntry);

                                                docEntriesForTransaction.Add(orderRecommendationRow.DocEntrySBO);

                                                // The created order is reloaded by its key and set
                                                // to released. If Update fails, the item is marked
                                                // as failed, but the order stays in the tracking
                                                // lists.
                                                oProductionOrder.Obj.GetByKey(createdProductionOrderDocEntry);
                                                oProductionOrder.Obj.ProductionOrderStatus = SAPbobsCOM.BoProductionOrderStatusEnum.boposReleased;
                                                iret = oProductionOrder.Obj.Update();
                                                if (iret != 0)
                                                {
                                                    String errorMessage = this.DICompany.GetLastErrorDescription() + " " + orderRecommendationRow.ItemCodeSBO;
                                                    error = error + errorMessage + System.Environment.NewLine;
                                                    BxLoggingFacility.Me.LogError(errorMessage);
                                                    if (!itemCodes.ContainsKey(orderRecommendationRow.ItemCodeSBO))
                                                    {
                                                        itemCodes.Add(orderRecommendationRow.ItemCodeSBO, true);
                                                    }
                                                    recomentationError = orderRecommendationRow.ItemCodeSBO;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        // On an exception, the open transaction is rolled back and
                                        // every order it created is removed from both tracking
                                        // lists, using the recommendation-to-order map. The item
                                        // is then marked as failed.
                                        if (this.DICompany.InTransaction)
                                        {
                                            this.DICompany._DICompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                                            foreach (int rolledBackDocEntry in docEntriesForTransaction)
                                            {
                                                productionOrderCreatedDocEntries.Remove(recommendationProductionOrderCreatedDocEntries[rolledBackDocEntry]);
                                                recommendationProductionOrderCreatedDocEntries.Remove(rolledBackDocEntry);
                                            }
                                            docEntriesForTransaction.Clear();
                                        }
                                        if (!itemCodes.ContainsKey(orderRecommendationRow.ItemCodeSBO))
                                        {
                                            itemCodes.Add(orderRecommendationRow.ItemCodeSBO, true);
                                        }
                                        recomentationError = orderRecommendationRow.ItemCodeSBO;
                                        BxLoggingFacility.Me.LogError(exception.Message);
                                    }
                                }
                                finally
                                {
                                    if (oProductionOrder != null)
                                        ((IDisposable)oProductionOrder).Dispose();
                                }
                            }
                        }
                    }

                    // Commits the last open transaction. The mark-as-deleted call below covers
                    // only the recommendations of this last transaction; earlier ones were handled
                    // at each item change.
                    if (this.DICompany.InTransaction)
                    {
                        this.DICompany._DICompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                        //update the finished Orderrecommendations
                        bxBllModule.OrderRecommendationUpdateStatusToDelete(DBConnectionParams, docEntriesForTransaction);
                        docEntriesForTransaction.Clear();
                    }
                }
                catch (Exception e)
                {
                    // An exception outside the per-row handling rolls back any open transaction
                    // and sets exceptionText, which stops the update phase below.
                    if (this.DICompany.InTransaction)
                        this.DICompany._DICompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);

                    exceptionText = e.Message;
                    BxLoggingFacility.Me.LogError(exceptionText);
                }
                finally
                {
                    this.StopProgressBar();
                }

                // Keyed by production order doc entry; the pair's Key is what goes into the
                // MSGPARM_PRODORDERUPDATEERRORDOCNUMLIST list of the reply, and its Value is the
                // error text.
                BxDictionary<int, KeyValuePair<int, string>> errorIndex = new BxDictionary<int, KeyValuePair<int, string>>();
                try
                {
                    this.StartProgressBar(L.UpdatingCreatedProductionOrders + "1/" + productionOrderCreatedDocEntries.Count, productionOrderCreatedDocEntries.Count);
                    // The created orders are updated only when the creation phase ended without an
                    // exception and created at least one order.
                    if (BxCoreUtility.IsEmpty(exceptionText) && productionOrderCreatedDocEntries.Count > 0)
                    {
                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList prods = bxBllModule.ProdOrdersQueryByDocEntries(DBConnectionParams, productionOrderCreatedDocEntries);
                        BxLibCore.BxDictionary<String, List<int>> productOrderDocEntriesByItemCodes = new BxLibCore.BxDictionary<String, List<int>>();
                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow row in prods)
                        {
                            if (!productOrderDocEntriesByItemCodes.ContainsKey(row.ItemNoSBO))
                            {
                                productOrderDocEntriesByItemCodes.Add(row.ItemNoSBO, new List<int>());
                            }
                            productOrderDocEntriesByItemCodes[row.ItemNoSBO].Add(row.AbsoluteEntrySBO);
                        }
                        // The DAL module lives for the whole update phase. Each item group reads
                        // its orders, lines, item and BoM inside its own read-only ADO.NET
                        // transaction, which is disposed when the group is done.
                        using (BxPPSDALModule myDAL = BxPPS_DAL.BxPPS_DALModulesManager.Get(DBConnectionParams).GetDALModule())
                        {
                            int step = 1;
                            List<int> loggedErrorKeys = new List<int>();

                            // Read all data in transaction
                            foreach (List<int> productionOrderDocEntries in productOrderDocEntriesByItemCodes.Values)
                            {
                                using (BxIADONETTransaction myDALTransaction = bxBllModule.StartADONETReadOnlyTransaction(myDAL, DBConnectionParams))
                                {
                                    BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList prodOrdersNew = 
                                        bxBllModule.ProdOrdersQueryByDocEntriesInTransaction(productionOrderDocEntries, myDAL, myDALTransaction);

                                    foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrderNewRow in prodOrdersNew)
                                    {
                                        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectList prodOrdersLinesForNewRow =
                                            bxBllModule.ProdOrderLinesQueryByDocEntryInner(
                                                myDAL,
                                                myDALTransaction,
                                                prodOrderNewRow.AbsoluteEntrySBO);

                                        // Each reloaded order gets a new list holding the lines
                                        // read for its AbsoluteEntrySBO in the same transaction.
                                        prodOrderNewRow.ProductionOrders_Lines = new List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow>();
                                        foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow lineRow in prodOrdersLinesForNewRow)
                                            prodOrderNewRow.ProductionOrders_Lines.Add(lineRow);
                                    }

                                    // Item and BoM rows are looked up once per distinct item code
                                    // in the group, keyed with BxCoreUtility.SortedListComparer.
                                    SortedList<String, BxPPSDataSet.ItemsRow> itemRowsFQ = new SortedList<string, BxPPSDataSet.ItemsRow>(BxCoreUtility.SortedListComparer);
                                    SortedList<String, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow> bomsFQ = new SortedList<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow>(BxCoreUtility.SortedListComparer);

                                    foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrderNewRow in prodOrdersNew)
                                    {
                                        if (!itemRowsFQ.ContainsKey(prodOrderNewRow.ItemNoSBO))
                                            itemRowsFQ.Add(prodOrderNewRow.ItemNoSBO, bxBllModule.ItemsGetByItemCodeInner(prodOrderNewRow.ItemNoSBO, myDAL, myDALTransaction));
                                        if (!bomsFQ.ContainsKey(prodOrderNewRow.ItemNoSBO))
                                            bomsFQ.Add(prodOrderNewRow.ItemNoSBO,
                                                       bxBllModule.ProductTreeGetByProductCodeInsideTransaction(
                                                            myDAL,
                                                            myDALTransaction, prodOrderNewRow.ItemNoSBO));
                                    }
                                    
                                    // The orders are updated with an empty fix-up list. step is
                                    // shared by ref across groups, and errorIndex collects the
                                    // errors of every group.
                                    ServiceManager.OpenBxPPSBSMRP().UpdateSBOCreatedProdOrders(
                                                    prodOrdersNew,
                                                    itemRowsFQ,
                                                    bomsFQ,
                                                    new List<BxPPSBSProductionOrder.ProdOrderFixupDataEntry>(),
                                                    this, ref step, productionOrderCreatedDocEntries.Count, errorIndex);

                                    // Force log errors
                                    foreach (int key in errorIndex.Keys)
                                    {
                                        // errorIndex keeps the entries of earlier groups, so
                                        // loggedErrorKeys stops each key's text from being
                                        // appended and logged more than once.
                                        if (loggedErrorKeys.Contains(key))
                                            continue;
                                        loggedErrorKeys.Add(key);
                                        error = error + errorIndex[key].Value + System.Environment.NewLine;
                                        BxLoggingFacility.Me.LogError(errorIndex[key].Value);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    exceptionText = e.Message;
                    BxLoggingFacility.Me.LogError(exceptionText);
                }
                finally
                {
                    this.StopProgressBar();
                }

                if (requestAnswer)
                {
                    // The failed item codes are joined with commas, for example "A,B".
                    String failedOrderItemCodes = "";
                    foreach (String itemCode in itemCodes.Keys)
                    {
                        if (!BxCoreUtility.IsEmpty(failedOrderItemCodes))
                            failedOrderItemCodes += ",";
                        failedOrderItemCodes += itemCode;
                    }

                    // Orders with update errors are removed, so failedOrderCSlist below lists the
                    // created orders that had no update error.
                    foreach (int key in errorIndex.Keys)
                        productionOrderCreatedDocEntries.Remove(key);

                    String failedOrderCSlist = "";
                    foreach (int prodOrderDocEntry in productionOrderCreatedDocEntries)
                    {
                        if (!BxCoreUtility.IsEmpty(failedOrderCSlist))
                            failedOrderCSlist += ",";
                        failedOrderCSlist += prodOrderDocEntry.ToString();
                    }

                    // Pairs are written as recommendation*order. Recommendation 501 that created
                    // order 730 gives "501*730". This map still includes orders whose update
                    // failed.
                    String recommendationProductionOrderComplements = "";
                    foreach (int recommendationDocEntry in recommendationProductionOrderCreatedDocEntries.Keys)
                    {
                        int prodOrderdocEntry = recommendationProductionOrderCreatedDocEntries[recommendationDocEntry];
                        if (!BxCoreUtility.IsEmpty(recommendationProductionOrderComplements))
                            recommendationProductionOrderComplements += ",";
                        recommendationProductionOrderComplements += recommendationDocEntry.ToString() + "*" + prodOrderdocEntry.ToString();
                    }

                    String failedProductionOrderUpdate = "";
                    BxLibCore.BxDictionary<int, bool> updateErrorIndex = new BxLibCore.BxDictionary<int, bool>();
                    // Each update error's pair Key is added to the list once, and its text is
                    // logged again here.
                    foreach (int key in errorIndex.Keys)
                    {
                        if (productionOrderCreatedDocEntries.Contains(key))
                        {
                            productionOrderCreatedDocEntries.Remove(key);
                        }

                        if (!updateErrorIndex.ContainsKey(key))
                        {
                            if (!BxCoreUtility.IsEmpty(failedProductionOrderUpdate))
                                failedProductionOrderUpdate += ",";
                            failedProductionOrderUpdate += errorIndex[key].Key.ToString();
                            updateErrorIndex.Add(key, true);
                            BxLoggingFacility.Me.LogError(errorIndex[key].Value);
                        }
                    }

                    String fileName = "";
                    // The collected error text is written to a new temporary file, whose name
                    // travels in the reply. With no errors, the file name stays empty.
                    if (!BxCoreUtility.IsEmpty(error))
                    {
                        fileName = System.IO.Path.GetTempFileName();
                        using (StreamWriter writer = new StreamWriter(fileName))
                        {
                            writer.Write(error);
                        }
                    }
                    // The reply carries the exception text, the failed item codes, the created
                    // orders list, the recommendation-to-order pairs, the orders whose update
                    // failed, and the error file name.
                    BXSRFTools.BXBoardMessage messageNew = new BXSRFTools.BXBoardMessage(
                        MSGCODE_CREATEPRODORDERANDFIXDONE, "Production Order Fix ", message.Source, message.Destination,
                        MSGPARM_ERROR, exceptionText,
                        MSGPARM_ITEMCODELIST, failedOrderItemCodes,
                        MSGPARM_PRODORDERDOCENTRYLIST, failedOrderCSlist,
                        MSGPARM_RECOMANDPRODORDERDOCENTRYLIST, recommendationProductionOrderComplements,
                        MSGPARM_PRODORDERUPDATEERRORDOCNUMLIST, failedProductionOrderUpdate,
                        MSGPARM_ERRORFILENAME, fileName);
                    this.MessageBoard.SendMessage(messageNew);
                }

                // Like the reallocation handler, this clears the shared dataset only when the work
                // got this far without an exception.
                BxPPSDataSet.ClearMe();
            }
            catch (Exception e)
            {
                // Exceptions other than ThreadAbortException go to HandleException, and anything
                // it throws is swallowed, so no exception escapes this thread.
                try
                {
                    if (!(e is ThreadAbortException))
                        HandleException(e);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
