/*
 * Builds the add-on's permission tree as static TreeNode fields and registers it through
 * BxPermissions.SetupPermissionTree when SetupPermissions runs. Each node gets an id string, a
 * localized label from L, its parent's PermissionID (null for the root), a boolean, a PermOptions
 * value and, for most leaf nodes, one or more trailing strings. Parents are wired by reading
 * another field's PermissionID inside an initializer, so the textual order of the fields is part
 * of the contract. ReportPermissionTreeNodes gathers the nodes last and is the only thing handed
 * to the registration call.
 */
using BxLib;
using BxPPSDataSets;
using BxPPSLocalization;
using TxLocalization;

namespace ValmeTor.BusinessObjectFramework{
	/// <summary>
	/// Holds no instance state; all fields are static and are initialized at the latest when
	/// SetupPermissions first reads ReportPermissionTreeNodes.
	/// </summary>
	public class BxPPSPermissions {
		/// <summary>
		/// Forwards silent as false, so a successful registration is confirmed to the user.
		/// </summary>
		public static void SetupPermissions (BxApplication app) {
			SetupPermissions (app, false);
		}

		/// <summary>
		/// Registers the tree; silent only suppresses the confirmation message and never skips
		/// registration.
		/// </summary>
		public static void SetupPermissions (BxApplication app, bool silent) {
			// SetupPermissionTree is evaluated first, so it runs on every call; for example a
			// result of true with silent false shows L.AuthorizationTokensInstalled, while a
			// result of false, or true with silent true, shows nothing.
			if ((BxPermissions.SetupPermissionTree(app, ReportPermissionTreeNodes)) && (!silent)) {
				app.MessageBox (L.AuthorizationTokensInstalled);
			}
		}

		/// <summary>
		/// Root of the tree, since its parent argument is null; every other node descends from it
		/// through PERM_BxPPSReports, PERM_BxPPSSetup, PERM_BxPPSProduction or
		/// PERM_BxPPSMaCCCalculations.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPS = new BxPermissions.TreeNode ("BXPPS", L.BxPPSAddOn, null, false, BxPermissions.PermOptions.none);
		/// <summary>
		/// Reads PERM_BxPPS.PermissionID during initialization; C# runs static field initializers
		/// in textual order, so moving PERM_BxPPS below this line would leave it null here and the
		/// type initializer would throw a TypeInitializationException. The same rule holds for
		/// every child node below.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSReports = new BxPermissions.TreeNode ("BXPPSRep", L.Reports, PERM_BxPPS.PermissionID, false, BxPermissions.PermOptions.canView);

		/// <summary>
		/// The node id and the trailing strings are separate arguments that need not match; here
		/// both are BXPPSJRRP, but the next node pairs BXPPSRM1 with BXPPSMRRP.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSJobRequirementReportForm = new BxPermissions.TreeNode ("BXPPSJRRP", L.JobRequirementsReportForm, PERM_BxPPSReports.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSJRRP");
		/// <summary>
		/// One of three nodes created with true as the fourth argument, together with PERM_BxPPSMRP
		/// and PERM_BxPPSPDCAdministrationModifyBooking; all others pass false.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSMaterialRequirementReportForm = new BxPermissions.TreeNode ("BXPPSRM1", L.MaterialRequirementsReport, PERM_BxPPSReports.PermissionID, true, BxPermissions.PermOptions.canView, "BXPPSMRRP");
		public static BxPermissions.TreeNode PERM_BxPPSSetup = new BxPermissions.TreeNode ("BXPPSSP", L.Setup, PERM_BxPPS.PermissionID, false, BxPermissions.PermOptions.canView);
		/// <summary>
		/// Parented to PERM_BxPPSSetup, which must therefore stay declared above this line and the
		/// three setup nodes that follow.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSSettings = new BxPermissions.TreeNode ("BXPPSSTF", L.BxSettings, PERM_BxPPSSetup.PermissionID, false, BxPermissions.PermOptions.none, "BXPStg");
		/// <summary>
		/// The only node passing four trailing strings; elsewhere the count ranges from none to
		/// two.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSShiftManagement = new BxPermissions.TreeNode ("BXPPSSSH", L.ShiftManagement, PERM_BxPPSSetup.PermissionID, false, BxPermissions.PermOptions.none, "BXPPSSPY",  "BXPPSSPDBM",  "BXPPSShP", "BXPPSShf");
		public static BxPermissions.TreeNode PERM_BxPPSResourceFeature = new BxPermissions.TreeNode ("BXPPSSRF", L.ResourceFeature, PERM_BxPPSSetup.PermissionID, false, BxPermissions.PermOptions.none, "BXPPSResFT");
		public static BxPermissions.TreeNode PERM_BxPPSWorkCenter = new BxPermissions.TreeNode ("BXPPSWCF", L.WorkCenter, PERM_BxPPSSetup.PermissionID, false, BxPermissions.PermOptions.none, "BXPPSWcF");

		/// <summary>
		/// Group node under the root; most nodes from here down are parented to it, but several in
		/// between point at PERM_BxPPSReports or PERM_BxPPSPDC instead, so the third argument, not
		/// the position in the file, decides the parent.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSProduction = new BxPermissions.TreeNode ("BXPPSPD", L.Production, PERM_BxPPS.PermissionID, false, BxPermissions.PermOptions.canView);
		public static BxPermissions.TreeNode PERM_BxPPSResourceAllocationManagement = new BxPermissions.TreeNode ("BXPPSRAM", L.ResourceAllocationManagement, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.none, "BXPPSRAM");
		/// <summary>
		/// Passes BXPPSResFT as a trailing string, the same value PERM_BxPPSResourceFeature passes,
		/// so that string is tied to nodes in both the production and setup branches.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSResourceAllocationView = new BxPermissions.TreeNode ("BXPPSRAV", L.ResourceAllocationView, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSWcAl", "BXPPSResFT");
		public static BxPermissions.TreeNode PERM_BxPPSMaterialAccount = new BxPermissions.TreeNode ("BXPPSM2", L.MaterialAccount, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSMatA");
		public static BxPermissions.TreeNode PERM_BxPPSMaterialAccountVisualizer = new BxPermissions.TreeNode ("BXPPSM3", L.MaterialAccountVisualizer, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSMatV");
		/// <summary>
		/// Has no trailing strings, like the group nodes, and is one of the three nodes with true
		/// as the fourth argument.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSMRP = new BxPermissions.TreeNode ("BXPPSMRP", L.MRP, PERM_BxPPSProduction.PermissionID, true, BxPermissions.PermOptions.canView);
		/// <summary>
		/// Group node for the PDC entries, a third-level node under PERM_BxPPSProduction; it must
		/// precede all its children, some of which are declared much later, such as
		/// PERM_BxPPSOperationDelayPrognosis and PERM_BxPPSPDCUndo.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSPDC = new BxPermissions.TreeNode ("BXPPSPDC", L.PDC, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView);
		public static BxPermissions.TreeNode PERM_BxPPSBOMTreeView = new BxPermissions.TreeNode ("BXPPSBT1", L.BOMTreeView, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSBoMTV");
		public static BxPermissions.TreeNode PERM_BxPPSBOMUsage = new BxPermissions.TreeNode ("BXPPSBT2", L.BOMUsage, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSBoMUS");
		public static BxPermissions.TreeNode PERM_BxPPSBOMOperationDetails = new BxPermissions.TreeNode ("BXPPSBO2", L.BOMOperationDetails, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSBoMOp");
		public static BxPermissions.TreeNode PERM_BxPPSProdOrderOperationDetails = new BxPermissions.TreeNode ("BXPPSPO2", L.ProductionOrderOperationDetails, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSPOOp");
		public static BxPermissions.TreeNode PERM_BxPPSResourceCapacityView = new BxPermissions.TreeNode ("BXPPSRCV", L.ResourceCapacityView, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSCpv");

        /// <summary>
        /// Declared among production entries but parented to PERM_BxPPSReports.
        /// </summary>
        public static BxPermissions.TreeNode PERM_BxPPSWorkCenterUsageChart = new BxPermissions.TreeNode("BXPPSWUC", L.WorkCenterUsageChart, PERM_BxPPSReports.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSWCUC", "BXPPSWCUCP");

        public static BxPermissions.TreeNode PERM_BxPPSWorkCenterUnavailable = new BxPermissions.TreeNode ("BXPPSWCU", L.WorkCenterUnavailability, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSUna2");
		public static BxPermissions.TreeNode PERM_BxPPSWCUnavailabilityManagement = new BxPermissions.TreeNode ("BXPPSWUM", L.WorkCenterUnavailabilityManagement, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSUnav");
		/// <summary>
		/// Parented to PERM_BxPPSReports and labeled with L.WorkCenterTimeDiagram, so the displayed
		/// text follows the second argument rather than the field name.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSResourceCapacityChart = new BxPermissions.TreeNode ("BXPPSRCC", L.WorkCenterTimeDiagram, PERM_BxPPSReports.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSRCV2");
		public static BxPermissions.TreeNode PERM_BxPPSResourceAllocationConflicts = new BxPermissions.TreeNode ("BXPPSRAC", L.AllocationConflicts, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSRAC");
		public static BxPermissions.TreeNode PERM_BxPPSReasons = new BxPermissions.TreeNode ("BXPPSREA", L.Reasons, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSRsn");
		public static BxPermissions.TreeNode PERM_BxPPSPurchaseOrderForOutsourcedManufacturingDetails = new BxPermissions.TreeNode ("BXPPSPMD", L.PurchaseOrderForOutsourcedManufacturingDetails, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSPOOMD");
		public static BxPermissions.TreeNode PERM_BxPPSProductionOrderAllocationManagement = new BxPermissions.TreeNode ("BXPPSPAM", L.ProductionManagementCockpit, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSPlPro");

		public static BxPermissions.TreeNode PERM_BxPPSPDCSimpleShopFloorWizard = new BxPermissions.TreeNode ("BXPPSSFW", L.SimplePDCShopFloorWizard, PERM_BxPPSPDC.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSPDCWZ");
		public static BxPermissions.TreeNode PERM_BxPPSPDCSheetGeneratorParameters = new BxPermissions.TreeNode ("BXPPSSGP", L.PDCSheetGeneratorParameters, PERM_BxPPSPDC.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSPDCSH");
		public static BxPermissions.TreeNode PERM_BxPPSPDCBookingsOfficeTerminal = new BxPermissions.TreeNode ("BXPPSBOT", L.PDCBookingsOfficeTerminal, PERM_BxPPSPDC.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSPDCOT");
		public static BxPermissions.TreeNode PERM_BxPPSPDCAdministration = new BxPermissions.TreeNode ("BXPPSPDA", L.PDCBookingsAdministration, PERM_BxPPSPDC.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSPDCAd");
        /// <summary>
        /// Its parent is PERM_BxPPSPDC, not PERM_BxPPSPDCAdministration, so it sits beside the
        /// administration node rather than beneath it; its id is written in mixed case as BxPPSPDE.
        /// </summary>
        public static BxPermissions.TreeNode PERM_BxPPSPDCAdministrationModifyBooking = new BxPermissions.TreeNode("BxPPSPDE", L.PDCBookingsAdministrationModifyBooking, PERM_BxPPSPDC.PermissionID, true, BxPermissions.PermOptions.canView);
		public static BxPermissions.TreeNode PERM_BxPPSOutsourcedManufacturingOverViewChart = new BxPermissions.TreeNode ("BXPPSOMC", L.OutsourcedManufacturingOverviewChart, PERM_BxPPSReports.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSOMC");
		public static BxPermissions.TreeNode PERM_BxPPSOutsourcedManufacturingOverView = new BxPermissions.TreeNode ("BXPPSOMO", L.OutsourcedManufacturingOverview, PERM_BxPPSReports.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSOMO");
		/// <summary>
		/// Declared among report nodes yet parented to PERM_BxPPSPDC.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSOperationDelayPrognosis = new BxPermissions.TreeNode ("BXPPSODP", L.OperationDelayPrognosis, PERM_BxPPSPDC.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSOpDP");
		/// <summary>
		/// Labeled with L.MissingPartsForManufacturing and given two trailing strings, BXPPSOpPrO
		/// and BXPPSMissP.
		/// </summary>
		public static BxPermissions.TreeNode PERM_BxPPSOpenProductionOrders = new BxPermissions.TreeNode ("BXPPSOPO", L.MissingPartsForManufacturing, PERM_BxPPSReports.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSOpPrO", "BXPPSMissP");
		public static BxPermissions.TreeNode PERM_BxPPSMaterialWaiters = new BxPermissions.TreeNode ("BXPPSDMW", L.ProductionMaterialRequirements, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSMaWa");
		public static BxPermissions.TreeNode PERM_BxPPSMaterialShortageDetectionReport = new BxPermissions.TreeNode ("BXPPSMSR", L.MaterialShortageDetectionReport, PERM_BxPPSReports.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSMatSh");
		public static BxPermissions.TreeNode PERM_BxPPSManufacturingOperation = new BxPermissions.TreeNode ("BXPPSPMO", L.ManufacturingOperation, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSManOp");
		public static BxPermissions.TreeNode PERM_BxPPSInventoryManagementForOutsourcing = new BxPermissions.TreeNode ("BXPPSIMO", L.InventoryManagementForOutsourcing, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSInvMO");

        public static BxPermissions.TreeNode PERM_BxPPSAllocationReport = new BxPermissions.TreeNode("BXPPSPAR", L.AllocationReport, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSAlR");
        public static BxPermissions.TreeNode PERM_BxPPSSequenceDiagram = new BxPermissions.TreeNode("BXPPSPSD", L.OperationsSequenceDiagram, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSPSQDG");

        public static BxPermissions.TreeNode PERM_BxPPSAttendanceJournalAdministration = new BxPermissions.TreeNode("BXPPSAJA", L.AttendanceJournalAdministration, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPAJA");
        public static BxPermissions.TreeNode PERM_BxPPSAttendanceJournalErrorReport = new BxPermissions.TreeNode("BXPPSAJE", L.AttendanceJournalErrorReport, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPAJER");
        public static BxPermissions.TreeNode PERM_BxPPSAttendanceList = new BxPermissions.TreeNode("BXPPSATL", L.AttendanceList, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPATLI");
        public static BxPermissions.TreeNode PERM_BxPPSAttendanceWorkLog = new BxPermissions.TreeNode("BXPPSAWL", L.AttendanceWorkLog, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPAWL");
        public static BxPermissions.TreeNode PERM_BxPPSAttendanceTimeAccountReport = new BxPermissions.TreeNode("BXPPSATA", L.AttendanceTimeAccountReport, PERM_BxPPSProduction.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPATAR");

        /// <summary>
        /// Another group directly under the root, declared after the attendance nodes; it must stay
        /// above the nine nodes that follow, since each reads its PermissionID.
        /// </summary>
        public static BxPermissions.TreeNode PERM_BxPPSMaCCCalculations = new BxPermissions.TreeNode("BxPPSCLC", L.MaCCCalculations, PERM_BxPPS.PermissionID, false, BxPermissions.PermOptions.canView);
        public static BxPermissions.TreeNode PERM_BxPPSCalculateBillOfMaterils = new BxPermissions.TreeNode ("BxPPSCBM", L.MaCCCalculateProductTrees, PERM_BxPPSMaCCCalculations.PermissionID, false, BxPermissions.PermOptions.canView, "BXPMaCCPTC");
        public static BxPermissions.TreeNode PERM_BxPPSCalculateProductionOrder = new BxPermissions.TreeNode ("BxPPSCPO", L.MACCCalculateProductionOrder, PERM_BxPPSMaCCCalculations.PermissionID, false, BxPermissions.PermOptions.canView, "BXPMaCCPT2");
        public static BxPermissions.TreeNode PERM_BxPPSListOfCalculatedProductionOrders = new BxPermissions.TreeNode("BxPPSLCPO", L.ListOfCalculatedProductionOrders, PERM_BxPPSMaCCCalculations.PermissionID, false, BxPermissions.PermOptions.canView, "BXPClLst");
        public static BxPermissions.TreeNode PERM_BxPPSListOfCalculatedBillOfMaterials = new BxPermissions.TreeNode("BxPPSLCB", L.ListOfCalculatedBillOfMaterials, PERM_BxPPSMaCCCalculations.PermissionID, false, BxPermissions.PermOptions.canView, "BXPBClLst");

        public static BxPermissions.TreeNode PERM_BxPPSCostTypes = new BxPermissions.TreeNode("BxPPSCT", L.MaCCCostTypes, PERM_BxPPSMaCCCalculations.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSMaCCT");
        public static BxPermissions.TreeNode PERM_BxPPSIntermediateCost = new BxPermissions.TreeNode("BxPPSIC", L.MaCCIntermediateCosts, PERM_BxPPSMaCCCalculations.PermissionID, false, BxPermissions.PermOptions.canView, "BXPPSMaCIC");
        public static BxPermissions.TreeNode PERM_BxPPSCostSchemas = new BxPermissions.TreeNode("BxPPSCS", L.MaCCCostSchemas, PERM_BxPPSMaCCCalculations.PermissionID, false, BxPermissions.PermOptions.canView, "BXPMCCCSF");
        public static BxPermissions.TreeNode PERM_BxPPSPriceSchemas = new BxPermissions.TreeNode("BxPPSPS", L.MaCCPriceSchemas, PERM_BxPPSMaCCCalculations.PermissionID, false, BxPermissions.PermOptions.canView, "BXPMCCPSF");
        public static BxPermissions.TreeNode PERM_BxPPSCalculatePriceLists = new BxPermissions.TreeNode ("BxPPSCPL", L.MaCCCalculatedPrices, PERM_BxPPSMaCCCalculations.PermissionID, false, BxPermissions.PermOptions.canView, "BXPMaCCPLC");

        /// <summary>
        /// Declared last, after the MaCC group, yet parented to PERM_BxPPSPDC; this works only
        /// because PERM_BxPPSPDC is initialized further up.
        /// </summary>
        public static BxPermissions.TreeNode PERM_BxPPSPDCUndo = new BxPermissions.TreeNode("BXPPSPDU", L.PDCUndo, PERM_BxPPSPDC.PermissionID, false, BxPermissions.PermOptions.canView);


        /// <summary>
        /// Declared after every node, so each element is already constructed when the array is
        /// built; moving it above any node would store null in that slot. It lists every node field
        /// of the class, each parent ahead of its children, and despite its name it holds the
        /// setup, production, PDC and MaCC nodes as well as the reports. Because it is the sole
        /// argument passed to SetupPermissionTree, a node left out of it is never registered by
        /// this class.
        /// </summary>
        protected static BxLib.BxPermissions.TreeNode[] ReportPermissionTreeNodes = new BxLib.BxPermissions.TreeNode[] { 
			PERM_BxPPS,
			PERM_BxPPSProduction,
			PERM_BxPPSReports,
			PERM_BxPPSSetup,
			PERM_BxPPSPDC,
            PERM_BxPPSAllocationReport,
            PERM_BxPPSBOMOperationDetails,
			PERM_BxPPSBOMTreeView,
			PERM_BxPPSBOMUsage,
			PERM_BxPPSInventoryManagementForOutsourcing,
			PERM_BxPPSJobRequirementReportForm,
			PERM_BxPPSManufacturingOperation,
			PERM_BxPPSMaterialAccount,
			PERM_BxPPSMaterialAccountVisualizer,
			PERM_BxPPSMaterialRequirementReportForm,
			PERM_BxPPSMaterialShortageDetectionReport,
			PERM_BxPPSMaterialWaiters,
			PERM_BxPPSMRP,
			PERM_BxPPSOpenProductionOrders,
			PERM_BxPPSOperationDelayPrognosis,
			PERM_BxPPSOutsourcedManufacturingOverView,
			PERM_BxPPSOutsourcedManufacturingOverViewChart,
			PERM_BxPPSPDCAdministration,
			PERM_BxPPSPDCBookingsOfficeTerminal,
			PERM_BxPPSPDCSheetGeneratorParameters,
			PERM_BxPPSPDCSimpleShopFloorWizard,
			PERM_BxPPSPDCUndo,
			PERM_BxPPSPDCAdministrationModifyBooking,
			PERM_BxPPSProdOrderOperationDetails,
			PERM_BxPPSProductionOrderAllocationManagement,
			PERM_BxPPSPurchaseOrderForOutsourcedManufacturingDetails,
			PERM_BxPPSReasons,
			PERM_BxPPSResourceAllocationConflicts,
			PERM_BxPPSResourceAllocationManagement,
			PERM_BxPPSResourceAllocationView,
			PERM_BxPPSResourceCapacityChart,
			PERM_BxPPSResourceCapacityView,
			PERM_BxPPSResourceFeature,
            PERM_BxPPSSequenceDiagram,
			PERM_BxPPSSettings,
			PERM_BxPPSShiftManagement,
			PERM_BxPPSWCUnavailabilityManagement,
			PERM_BxPPSWorkCenter,
			PERM_BxPPSWorkCenterUnavailable,
            PERM_BxPPSWorkCenterUsageChart,

            PERM_BxPPSAttendanceJournalAdministration,
            PERM_BxPPSAttendanceJournalErrorReport,
            PERM_BxPPSAttendanceList,
            PERM_BxPPSAttendanceWorkLog,
            PERM_BxPPSAttendanceTimeAccountReport,

            PERM_BxPPSMaCCCalculations,
            PERM_BxPPSCalculateBillOfMaterils,
            PERM_BxPPSCalculateProductionOrder,
            PERM_BxPPSListOfCalculatedProductionOrders,
            PERM_BxPPSListOfCalculatedBillOfMaterials,
            PERM_BxPPSCostTypes,
            PERM_BxPPSIntermediateCost,
            PERM_BxPPSCostSchemas,
            PERM_BxPPSPriceSchemas,
            PERM_BxPPSCalculatePriceLists

		};
	}
}
