/*
 * Defines this service's configuration options and exposes each one as a typed property on top of
 * the inherited TxConfigService helpers. InitializeBxConfigurationOptionDefs fills a dictionary of
 * BxConfOptionDef records keyed by option code. The protected BxConfOptDefDict property builds
 * that dictionary the first time it is used, so any getter or setter can run first.
 * FillConfigurationOptionsList appends every record to the inherited myConfigurationOptionDefs
 * list after the base has run, and EmptyConfigurationOptionsList drops the dictionary so the next
 * access rebuilds it. Each typed property looks its record up by code and passes it to an
 * inherited GetSetting/SetSetting helper, converting enums to and from int where needed.
 */
using System;
using System.Windows.Forms;

using BxLib;

using BxPPSDataSets;
using ValmeTor.Engines.ConfigurationManagement;

namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>
    /// Adds this class's own option definitions to TxConfigService. The inherited members supply
    /// the myConfigurationOptionDefs list and the GetSettingBool/Int/Double/Decimal/String/Date
    /// helpers and their setters that every property below relies on. The only state this class
    /// keeps is the code-to-definition map and the application reference.
    /// </summary>
    public class BxPPSConfigService :
      TxConfigService, BxPPSIDynamicallyLoadableModulesConfigService
    {
        /// <summary>
        /// Maps each option code to its definition. It is null until the first read through
        /// BxConfOptDefDict or a direct call to InitializeBxConfigurationOptionDefs, and
        /// EmptyConfigurationOptionsList sets it back to null. Subclasses can reach the field
        /// directly, but reading it through BxConfOptDefDict guarantees it has been built.
        /// </summary>
        protected BxLibCore.BxDictionary<string, BxConfOptionDef> myBxConfOptDefDict;
        /// <summary>
        /// The application object given to the constructor; the base class receives its
        /// DIApplication member rather than the object itself.
        /// </summary>
        private BxApplication myApp;

        /// <summary>
        /// Hands app.DIApplication to the TxConfigService constructor before the body runs, so a
        /// null app throws NullReferenceException at that point and myApp is never assigned. No
        /// definitions are built here; the dictionary stays null until first use.
        /// </summary>
        public BxPPSConfigService(BxApplication app) : base(app.DIApplication)
        {
            myApp = app;
        }

        /// <summary>
        /// Builds a new dictionary and registers one BxConfOptionDef per option code. Each record
        /// carries, in order: an extension group, a configuration tab group, the code, a label and
        /// a description (mostly BxPPSLocalization members), a value type, a default value, and two
        /// or three flags. IntValidValues entries also get a valid-values set. The key passed to
        /// Add matches the code inside the record, and the properties below look records up by that
        /// key, so renaming one without the other breaks the lookups that use the old name.
        /// </summary>
        public void InitializeBxConfigurationOptionDefs()
        {
            // The dictionary is replaced rather than cleared, so a second call produces new
            // definition objects. Any definitions already copied into myConfigurationOptionDefs
            // keep pointing at the old instances, while the getters start passing the new ones.
            myBxConfOptDefDict = new BxLibCore.BxDictionary<string, BxConfOptionDef>();

            // Backs BxPPSDatabaseVersion, read and written as a string. AlphaNumeric with an empty
            // default, filed under the Other tab group with no extension group.
            myBxConfOptDefDict.Add("BXDBV",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.Other,
                  "BXDBV",
                  BxPPSLocalization.L.CFG_BXDatabaseVersion,
                  BxPPSLocalization.L.BxDBVersionMaintainedByAddOnDBSetup,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                )
                );

            // Backs TransactionNotificationProceduresInstalled. BooleanYN with default "N", and
            // one of the entries that pass a third flag, here true, after the usual two false
            // flags.
            myBxConfOptDefDict.Add("BXPPS009",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.GeneralProductionSchedulingSettings,
                  "BXPPS009",
                  BxPPSLocalization.L.CFG_TransactionNotification,
                  BxPPSLocalization.L.TransactionNotificationConfig,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false,
                  true
                ));

            // Backs PriceListForNonPerpetualInventoryBuy as a string. Its declared default is
            // empty, and PLFNPIFM below shares its tab group, value type and default.
            myBxConfOptDefDict.Add("PLFNPIFB",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.GeneralProductionSchedulingSettings,
                  "PLFNPIFB",
                  BxPPSLocalization.L.CFG_PriceLstForNonPerpInvForBuy,
                  BxPPSLocalization.L.PriceListForNonPerpInvForBuy,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Counterpart of PLFNPIFB, read through PriceListForNonPerpetualInventoryMake. Same
            // tab group, AlphaNumeric type and empty default.
            myBxConfOptDefDict.Add("PLFNPIFM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.GeneralProductionSchedulingSettings,
                  "PLFNPIFM",
                  BxPPSLocalization.L.CFG_PriceLstForNonPerpInvForMake,
                  BxPPSLocalization.L.PriceListForNonPerpInvForMake,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Backs BOMAutoMilestone through GetSettingBool/SetSettingBool. BooleanYN with default
            // "N", in the general production scheduling tab group.
            myBxConfOptDefDict.Add("AUTOMS",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.GeneralProductionSchedulingSettings,
                  "AUTOMS",
                  BxPPSLocalization.L.CFG_BoMAutoMilestone,
                  BxPPSLocalization.L.AutomaticallyAddMilestonesToBoMLines,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs SRFClearCacheOnStart. Its declared default is "Y" rather than "N", so it is
            // one of the flags that starts switched on.
            myBxConfOptDefDict.Add("SRFCC",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.GeneralProductionSchedulingSettings,
                  "SRFCC",
                  BxPPSLocalization.L.CFG_SRFClearCacheOnStart,
                  BxPPSLocalization.L.CFG_SRFClearCacheOnStartDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "Y",
                  false,
                  false
                ));

            // Backs IsSerialBatchPDCEnabled. PDC extension group, PDC settings tab, BooleanYN with
            // default "N".
            myBxConfOptDefDict.Add("PDCSBEN",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PDCSBEN",
                  BxPPSLocalization.L.CFG_IsSerialBatchPDCEnabled,
                  BxPPSLocalization.L.IsSerialBatchPDCEnabled,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs IsPDCWizardFor800600Enabled; same group, tab, type and default as PDCSBEN
            // above.
            myBxConfOptDefDict.Add("PDC800",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PDC800",
                  BxPPSLocalization.L.CFG_IsPDCWizardFor800600Enabled,
                  BxPPSLocalization.L.IsPDCWizardFor800600Enabled,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs IsPDCWizardForHDEnabled. It is kept under its own code, so it and PDC800 are
            // stored and defaulted separately.
            myBxConfOptDefDict.Add("PDCHD",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PDCHD",
                  BxPPSLocalization.L.CFG_IsPDCWizardForHDEnabled,
                  BxPPSLocalization.L.IsPDCWizardForHDEnabled,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs DefaultOutsourcingLeadTimeDays via GetSettingInt. Integer with default 5.
            // Across the entries, defaults are passed as int, double, string and bool values, so
            // the constructor takes defaults of differing types.
            myBxConfOptDefDict.Add("MRPDOLT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,     // FIELD
                  TxConfigurationGroupEnum.PDCSettings,  // TAB
                  "MRPDOLT",
                  BxPPSLocalization.L.CFG_DefaultOutsourcingLeadTime,
                  BxPPSLocalization.L.DefaultOutsourcingLeadTimeForMRP,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  5,
                  false,
                  false
                ));

            // Read as int by MRPAlloc_SeekBackMaxDays. Default 40, compared with 35 for the
            // forward counterpart MALSFDD.
            myBxConfOptDefDict.Add("MALSBD",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,     // FIELD
                  TxConfigurationGroupEnum.PDCSettings,  // TAB
                  "MALSBD",
                  BxPPSLocalization.L.CFG_MRPSeekBackMaxDays,
                  BxPPSLocalization.L.MaximumNumberOfDaysToSeekBackWhenAllocatingFromOperationDueDate,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  40,
                  false,
                  false
                ));

            // Read as int by MRPAlloc_SeekForwardFromDueMaxDays; default 35.
            myBxConfOptDefDict.Add("MALSFDD",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,     // FIELD
                  TxConfigurationGroupEnum.PDCSettings,  // TAB
                  "MALSFDD",
                  BxPPSLocalization.L.CFG_MRPSeekForwardMaxDays,
                  BxPPSLocalization.L.MaximumNumberOfDaysToSeekForwardWhenAllocatingFromOperationDueDate,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  35,
                  false,
                  false
                ));

            // Float option read as double by MRPAlloc_ProdOrderSafeCompletionFactor; default 0.2,
            // passed as a double literal.
            myBxConfOptDefDict.Add("MALPOSFC",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,     // FIELD
                  TxConfigurationGroupEnum.PDCSettings,  // TAB
                  "MALPOSFC",
                  BxPPSLocalization.L.CFG_MRPProdOrderSafeComplFactor,
                  BxPPSLocalization.L.WhenCalculatingPreferredDateThisFactorIsPercentage,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Float,
                  0.2,
                  false,
                  false
                ));

            // Float option read as double by MRPAlloc_EarliestAllocationFromNowHours; default 1.0.
            myBxConfOptDefDict.Add("MALEAFNH",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,     // FIELD
                  TxConfigurationGroupEnum.PDCSettings,  // TAB
                  "MALEAFNH",
                  BxPPSLocalization.L.CFG_MRPEarliestAllocationFromHours,
                  BxPPSLocalization.L.EarliestPossibleAllocationStartTimeFromNOW,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Float,
                  1.0,
                  false,
                  false
                ));

            // Backs MRPAlloc_LeadTimeIsBackorderTime. Although its code follows the BXPPS
            // numbering, it sits in the MRP extension group, with default "N".
            myBxConfOptDefDict.Add("BXPPS008",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,     // FIELD
                  TxConfigurationGroupEnum.PDCSettings,  // TAB
                  "BXPPS008",
                  BxPPSLocalization.L.CFG_LeadTimeIsBackorderTime,
                  BxPPSLocalization.L.CFG_LeadTimeIsBackorderDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs PDCUseDirectStateOption. Its declared default is "Y", unlike most of the
            // surrounding PDC flags.
            myBxConfOptDefDict.Add("PDCUDS",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PDCUDS",
                  BxPPSLocalization.L.CFG_PDCUseDirectState,
                  BxPPSLocalization.L.IfEnabledPDCUsesLocalTransactions,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "Y",
                  false,
                  false
                ));

            // Backs PDCAllowUndo, default "N". PDCUNT below is a separate code with its own stored
            // value, so setting one here does not change the other.
            myBxConfOptDefDict.Add("PDCUND",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PDCUND",
                  BxPPSLocalization.L.CFG_PDCAllowUndo,
                  BxPPSLocalization.L.PDCAllowUndoDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs PDCUndoOnlyNoTransaction; BooleanYN with default "N".
            myBxConfOptDefDict.Add("PDCUNT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PDCUNT",
                  BxPPSLocalization.L.CFG_PDCUndoOnlyNoTransaction,
                  BxPPSLocalization.L.PDCUndoOnlyNoTransactionDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Float read as double by PDC_TooGoodPerformanceThreshold. Default 1.0, the same as
            // PDCTBPT below, so both thresholds are declared equal.
            myBxConfOptDefDict.Add("PDCTGPT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PDCTGPT",
                  BxPPSLocalization.L.CFG_PDCTooGoodPerformanceThreshold,
                  BxPPSLocalization.L.PDCTooGoodPerformanceTreshold,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Float,
                  1.0,
                  false,
                  false
                ));

            // Float read as double by PDC_TooBadPerformanceThreshold; default 1.0.
            myBxConfOptDefDict.Add("PDCTBPT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PDCTBPT",
                  BxPPSLocalization.L.CFG_PDCTooBadPerformanceThreshold,
                  BxPPSLocalization.L.PDCTooBadPerformanceTreshold,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Float,
                  1.0,
                  false,
                  false
                ));

            // Backs PDC_BookDurationInBreakBookings. Default "N", followed by an explicit third
            // flag of false rather than the true that BXPPS009 passes.
            myBxConfOptDefDict.Add("PDCBRDR",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PDCBRDR",
                  BxPPSLocalization.L.CFG_PDCBookDurationInBreakBookings,
                  BxPPSLocalization.L.PDCBookDurationInBreakBookingsDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false,
                  false
                ));

            // Backs MRP_ShowVisualDebugDialog. Label and description both reuse the localization
            // member MRPShowDebugGUIDialog.
            myBxConfOptDefDict.Add("MRPSVDD",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MRPSVDD",
                  BxPPSLocalization.L.MRPShowDebugGUIDialog,
                  BxPPSLocalization.L.MRPShowDebugGUIDialog,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MRP_IgnoreNonApprovedOrders; MRP extension group, BooleanYN with default "N".
            myBxConfOptDefDict.Add("MRPINAO",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MRPINAO",
                  BxPPSLocalization.L.CFG_MRPIgnoreNonApprovedOrders,
                  BxPPSLocalization.L.CFG_MRPIgnoreNonApprovedOrdersDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // First of three Float weights (with MRPDUEWT and MRPTOTWT), each with default 1.0.
            // Unlike MALPOSFC, their properties read them through GetSettingDecimal, so callers
            // get decimal rather than double.
            myBxConfOptDefDict.Add("MRPFRGWT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MRPFRGWT",
                  BxPPSLocalization.L.CFG_MRPFragmentationWeight,
                  BxPPSLocalization.L.MRPFragmentationWeight,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Float,
                  1.0,
                  false,
                  false
                ));

            // Read as decimal by MRPAlloc_DueDateWeight; default 1.0, equal to the other two
            // weights.
            myBxConfOptDefDict.Add("MRPDUEWT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MRPDUEWT",
                  BxPPSLocalization.L.CFG_MRPDueDateWeight,
                  BxPPSLocalization.L.MRPDueDateWeight,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Float,
                  1.0,
                  false,
                  false
                ));

            // Read as decimal by MRPAlloc_TotalTimeWeight; default 1.0.
            myBxConfOptDefDict.Add("MRPTOTWT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MRPTOTWT",
                  BxPPSLocalization.L.CFG_MRPTotalTimeWeight,
                  BxPPSLocalization.L.MRPTotalTimeWeight,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Float,
                  1.0,
                  false,
                  false
                ));

            // Float read as decimal by MRPAlloc_TeardownGap; default 0.0.
            myBxConfOptDefDict.Add("MRPTDG",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MRPTDG",
                  BxPPSLocalization.L.CFG_MRPAllocationTeardownGap,
                  BxPPSLocalization.L.MRPAllocationTeardownGapHours,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Float,
                  0.0,
                  false,
                  false
                ));

            // Integer read by MRPAlloc_MaxDelayForPreferredWorkCenter; default 3600.
            myBxConfOptDefDict.Add("MRPMDPWC",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MRPMDPWC",
                  BxPPSLocalization.L.CFG_MRPMaxDelayForPreferredWorkCenter,
                  BxPPSLocalization.L.MRPMaxDelayForPreferredWorkCenter,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  3600,
                  false,
                  false
                ));

            // Backs ProductionOrderOperationEditableIfHasBookings, whose property is declared far
            // below the others. ProductionOrder group, default "N".
            myBxConfOptDefDict.Add("BXPOOEIR",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPOOEIR",
                  BxPPSLocalization.L.CFG_ProdOrderOperEditableIfHasBookings,
                  BxPPSLocalization.L.CFG_ProdOrderOperEditableIfHasBookings,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs ProdOrder_SimlifiedOutsourcing; ProductionOrder group, BooleanYN with default
            // "N".
            myBxConfOptDefDict.Add("PROSFOS",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PROSFOS",
                  BxPPSLocalization.L.CFGProdOrderSimlifiedOutsourcing,
                  BxPPSLocalization.L.ProdOrderSimlifiedOutsourcing,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MaCC_SeparatedOutsourcing; BooleanYN with default "N".
            myBxConfOptDefDict.Add("BXPMCCSO",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPMCCSO",
                  BxPPSLocalization.L.CFG_MaCC_SeparatedOutsourcing,
                  BxPPSLocalization.L.CFG_MaCC_SeparatedOutsourcingDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Read as int by MaxGridRows; default 500. It uses the general scheduling tab rather
            // than the PDC settings tab that most later entries share.
            myBxConfOptDefDict.Add("CFGMAXGR",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.GeneralProductionSchedulingSettings,
                  "CFGMAXGR",
                  BxPPSLocalization.L.CFG_MaxGridRows,
                  BxPPSLocalization.L.CFG_MaxGridRowsDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  500,
                  false,
                  false
                ));

            // Backs OperationTimeUnitsInSecondsInDB. Like BXPPS009, it is a general-tab entry that
            // passes a third flag of true.
            myBxConfOptDefDict.Add("BXCTMUOM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.GeneralProductionSchedulingSettings,
                  "BXCTMUOM",
                  BxPPSLocalization.L.CFG_OperationTimeUnitsInSecondsInDB,
                  BxPPSLocalization.L.CFG_OperationTimeUnitsInSecondsInDBDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false,
                  true
                ));

            // Backs ProdOrderRunAllocationInSeparateThread; default "N" with an explicit third
            // flag of false.
            myBxConfOptDefDict.Add("BXPPS001",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPS001",
                  BxPPSLocalization.L.CFG_ProdOrderRunAllocationInSeparateThread,
                  BxPPSLocalization.L.CFG_ProdOrderRunAllocationInSeparateThreadDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false,
                  false
                ));

            // Backs RunMRPInSeparateThread. Default "Y", so this flag and BXPPS001 above start
            // from opposite declared defaults.
            myBxConfOptDefDict.Add("BXRMISTT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXRMISTT",
                  BxPPSLocalization.L.CFG_RunMRPInSeparateThread,
                  BxPPSLocalization.L.CFG_RunMRPInSeparateThreadDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "Y",
                  false,
                  false,
                  false
                ));

            // Read as int by ValidatorSQLTimeoutSeconds; default 600. It is the only entry filed
            // under the GlobalBxSettings tab group.
            myBxConfOptDefDict.Add("BXPVLSQL",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.GlobalBxSettings,
                  "BXPVLSQL",
                  BxPPSLocalization.L.CFG_ValidatorSQLTimeout,
                  BxPPSLocalization.L.SQLCommandTimeoutInSeconds,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  600,
                  false,
                  false
                ));

            // Read as int by ProdOrderRowSlowLimit; default 65, the same as BXPBMSLM.
            myBxConfOptDefDict.Add("BXPPRSLM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPRSLM",
                  BxPPSLocalization.L.CFG_ProdOrderRowSlowLimit,
                  BxPPSLocalization.L.CFG_LimitNumberOfRowsAboveSpecialProdOrderValid,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  65,
                  false,
                  false
                ));

            // Read as int by BoMRowSlowLimit; default 65.
            myBxConfOptDefDict.Add("BXPBMSLM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPBMSLM",
                  BxPPSLocalization.L.CFG_BoMRowSlowLimit,
                  BxPPSLocalization.L.CFG_BoMRowSlowLimitDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  65,
                  false,
                  false
                ));

            // Backs UserDefinedFormattedSearchAuto; general scheduling tab, default "N".
            myBxConfOptDefDict.Add("BXPUFFSA",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.GeneralProductionSchedulingSettings,
                  "BXPUFFSA",
                  BxPPSLocalization.L.CFG_UserDefinedFormattedSearchSupport,
                  BxPPSLocalization.L.UserDefinedFormattedSearchRefreshSupportOnU,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MRPAlloc_UseMultiDimensionAllocation; MRP group, default "N".
            myBxConfOptDefDict.Add("MULDIM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MULDIM",
                  BxPPSLocalization.L.CFG_MRPUseMultiDimensionAllocation,
                  BxPPSLocalization.L.CFG_MRPUseMultiDimensionAllocationDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MRP_AllowReschedullingPOOnShiftPlanShrunk. Label and description are the same
            // localization member.
            myBxConfOptDefDict.Add("MARPOSCS",
               new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MARPOSCS",
                  BxPPSLocalization.L.CFG_AllowReschedulePOOnShiftCapacityShrunk,
                  BxPPSLocalization.L.CFG_AllowReschedulePOOnShiftCapacityShrunk,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // First MTO extension-group option; backs AllowMTOOrderTypeChange, default "N".
            myBxConfOptDefDict.Add("MTOODCH",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOODCH",
                  BxPPSLocalization.L.CFG_AllowMTOOrderTypeChange,
                  BxPPSLocalization.L.AllowMTOOrderTypeChangeOnRecommendationsForm,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs SkipMTOFromNormalMRP. It sits in the MTO group even though its code starts
            // with MRP.
            myBxConfOptDefDict.Add("MRPSKMTO",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MRPSKMTO",
                  BxPPSLocalization.L.CFG_SkipMTOFromNormalMRP,
                  BxPPSLocalization.L.SkipMTODontConsiderMTPPurchaseSalesProd,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Read as int by MTODelayLateErrorTreshold; default 0, against 30 for the early
            // counterpart MTOERREA.
            myBxConfOptDefDict.Add("MTOERRLA",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOERRLA",
                  BxPPSLocalization.L.CFG_MTODelayLateErrorTreshold,
                  BxPPSLocalization.L.CFG_MTODelayLateErrorTresholdDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  0,
                  false,
                  false
                ));

            // Read as int by MTODelayEarlyErrorTreshold; default 30.
            myBxConfOptDefDict.Add("MTOERREA",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOERREA",
                  BxPPSLocalization.L.CFG_MTODelayEarlyErrorTreshold,
                  BxPPSLocalization.L.CFG_MTODelayEarlyErrorTresholdDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  30,
                  false,
                  false
                ));

            // Backs MTOShowStockInformation; MTO group, default "N".
            myBxConfOptDefDict.Add("MTOSSTI",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOSSTI",
                  BxPPSLocalization.L.CFG_MTOShowStockInformation,
                  BxPPSLocalization.L.CFG_MTOShowStockInformationOnRecommendationForm,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MTOFromProduction; MTO group, default "N".
            myBxConfOptDefDict.Add("MTOFPRD",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOFPRD",
                  BxPPSLocalization.L.CFG_MTOFromProductionOrder,
                  BxPPSLocalization.L.CFG_MTOFromProductionOrderDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MTOAutoRoll; MTO group, default "N".
            myBxConfOptDefDict.Add("MTOAURO",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOAURO",
                  BxPPSLocalization.L.CFG_MTOAutoRoll,
                  BxPPSLocalization.L.CFG_MTOAutoRollDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MTOMoveEarliest. MTOMLAST below is stored under its own code, so this class
            // allows both to be "Y" at the same time.
            myBxConfOptDefDict.Add("MTOMEARL",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOMEARL",
                  BxPPSLocalization.L.CFG_MTOMoveEarliest,
                  BxPPSLocalization.L.CFG_MTOMoveEarliestDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MTOMoveLatest; default "N".
            myBxConfOptDefDict.Add("MTOMLAST",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOMLAST",
                  BxPPSLocalization.L.CFG_MTOMoveLatest,
                  BxPPSLocalization.L.CFG_MTOMoveLatestDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MTOAutoGroup; default "N".
            myBxConfOptDefDict.Add("MTOAGRP",
             new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOAGRP",
                  BxPPSLocalization.L.CFG_MTOAutoGroup,
                  BxPPSLocalization.L.CFG_MTOAutoGroupDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MRPExportResourcePlan; MRP group, default "N".
            myBxConfOptDefDict.Add("MRPEXRP",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MRPEXRP",
                  BxPPSLocalization.L.CFG_MRPExportResourcePlan,
                  BxPPSLocalization.L.CFG_MRPExportResourcePlanDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs MTOAdvRecommendation; MTO group, default "N".
            myBxConfOptDefDict.Add("MTOAREC",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOAREC",
                  BxPPSLocalization.L.CFG_MTOAdvRecommendation,
                  BxPPSLocalization.L.CFG_MTOAdvRecommendationDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // IntValidValues option. Its default is the int that VVMRPSimulationType.ToInt returns
            // for Full, and VVMRPSimulationType.Me is passed as the set of valid values.
            // SQSimulationType reads it with GetSettingInt and then ToEnum, so a stored
            // ToInt(Full) reads back as Full.
            myBxConfOptDefDict.Add("SQSIMT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "SQSIMT",
                  BxPPSLocalization.L.CFG_SQSimulationType,
                  BxPPSLocalization.L.CFG_SQSimulationTypeDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.IntValidValues,
                  BxPPSDataSet.VVMRPSimulationType.ToInt(BxPPSDataSet.VVMRPSimulationTypeEnum.Full),
                  false,
                  false,
                  false,
                  BxPPSDataSet.VVMRPSimulationType.Me
                ));

            // Read as int by MTOQuotationHorizon; default 90.
            myBxConfOptDefDict.Add("MTOQHO",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MTO,
                  TxConfigurationGroupEnum.PDCSettings,
                  "MTOQHO",
                  BxPPSLocalization.L.CFG_MTOQuotationHorizon,
                  BxPPSLocalization.L.CFG_MTOQuotationHorizonDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  90,
                  false,
                  false
                ));

            // Backs ProdOrderConsiderStartDate; ProductionOrder group, default "N".
            myBxConfOptDefDict.Add("BXPRCSD",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPRCSD",
                  BxPPSLocalization.L.CFG_ProdOrderConsiderStartDate,
                  BxPPSLocalization.L.CFG_ProdOrderConsiderStartDateDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Read as int by TimeDiagramUnitWidth; default 0, filed in the MRP group.
            myBxConfOptDefDict.Add("WCTDIAGW",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "WCTDIAGW",
                  BxPPSLocalization.L.CFG_WorkCenterTimeDiagramUnitW,
                  BxPPSLocalization.L.CFG_WorkCenterTimeDiagramUnitW,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  0,
                  false,
                  false
                ));

            // Backs ItemGroupForOperation as a string. Its default is the
            // BxPPSLocalization.L.OperationItemGroup text, read when the dictionary is built. The
            // default therefore reflects whatever that member returns at build time, and a rebuild
            // after EmptyConfigurationOptionsList reads it again.
            myBxConfOptDefDict.Add("ITMOPGRP",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MasterData,
                  TxConfigurationGroupEnum.PDCSettings,
                  "ITMOPGRP",
                  BxPPSLocalization.L.ItemGroupForOperation,
                  BxPPSLocalization.L.SpecifiesDefaultItemGroupForOperation,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  BxPPSLocalization.L.OperationItemGroup,
                  false,
                  false
                ));

            // Backs DefaultWarehouseForOperationItem; AlphaNumeric with default "01".
            myBxConfOptDefDict.Add("ITMOPWH",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MasterData,
                  TxConfigurationGroupEnum.PDCSettings,
                  "ITMOPWH",
                  BxPPSLocalization.L.DefaultWarehouseForOperationItem,
                  BxPPSLocalization.L.DefaultWarehouseForOperationItem,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "01",
                  false,
                  false
                ));

            // Backs OperationItemValuationMethod; AlphaNumeric with default "S".
            myBxConfOptDefDict.Add("ITMOPVLM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MasterData,
                  TxConfigurationGroupEnum.PDCSettings,
                  "ITMOPVLM",
                  BxPPSLocalization.L.OperationItemValuationMethod,
                  BxPPSLocalization.L.OperationItemValuationMethod,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "S",
                  false,
                  false
                ));

            // Backs BoMRejectedWarehouse; ProductionOrder group, empty default.
            myBxConfOptDefDict.Add("BOMREJWH",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BOMREJWH",
                  BxPPSLocalization.L.RejectedWarehouseBoM,
                  BxPPSLocalization.L.SpecifiesDefaultRejectedWarehouseForBill,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // IntValidValues option built like SQSIMT. The default is
            // VVAllocationStrategy.ToInt(FIFO) and the valid values come from
            // VVAllocationStrategy.Me. DefaultProdOrderAllocationStrategy converts with ToEnum on
            // read and ToInt on write.
            myBxConfOptDefDict.Add("DEFALLST",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "DEFALLST",
                  BxPPSLocalization.L.DefaultPrOrdAllocationStrategy,
                  BxPPSLocalization.L.SpecifiesDefaultProductionOrderAllocationStra,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.IntValidValues,
                  BxPPSDataSet.VVAllocationStrategy.ToInt(BxPPSDataSet.VVAllocationStrategyEnum.FIFO),
                  false,
                  false,
                  false,
                  BxPPSDataSet.VVAllocationStrategy.Me
                ));

            // Backs UseOperationParamsForPDC; PDC group, default "N".
            myBxConfOptDefDict.Add("OPPPDC",
               new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "OPPPDC",
                  BxPPSLocalization.L.UseOperationParameters,
                  BxPPSLocalization.L.UsesOperationParametersForPDC,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs ExtraValidationAfterMassProdOrderCreate; default "Y".
            myBxConfOptDefDict.Add("BXPPEVAL",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPEVAL",
                  BxPPSLocalization.L.ExtraValidationAfterMassPrO,
                  BxPPSLocalization.L.ExtraValidationAfterMassProdOrderCreate,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "Y",
                  false,
                  false
                ));

            // Backs NullIHQtyForOutsourcing; MasterData group, default "N".
            myBxConfOptDefDict.Add("NIHQFO",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MasterData,
                  TxConfigurationGroupEnum.PDCSettings,
                  "NIHQFO",
                  BxPPSLocalization.L.NullIHQtyForOutsourcing,
                  BxPPSLocalization.L.NullIHQtyForOutsourcing,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs AlwaysConsiderPlannedProductionOrders; default "Y".
            myBxConfOptDefDict.Add("ACPPO",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "ACPPO",
                  BxPPSLocalization.L.AlwaysConsiderPlannedProductionOrders,
                  BxPPSLocalization.L.AlwaysConsiderPlannedProductionOrders,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "Y",
                  false,
                  false
                ));

            // Backs DontReloadProductionOrderAfterAddOrUpdate; default "N" with a third flag of
            // false.
            myBxConfOptDefDict.Add("DRPOAU",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "DRPOAU",
                  BxPPSLocalization.L.DontReloadProductionOrderAfterAddOrUpdate,
                  BxPPSLocalization.L.DontReloadProductionOrderAfterAddOrUpdate,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false,
                  false
                ));

            // Backs ImmediateReleaseAfterAdd; default "N".
            myBxConfOptDefDict.Add("IRAA",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "IRAA",
                  BxPPSLocalization.L.ImmediateReleaseAfterAdd,
                  BxPPSLocalization.L.ImmediateReleaseAfterAdd,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs ProdOrderManagementCockpitUDFFilters as one plain string with an empty
            // default. This class neither splits nor checks its contents.
            myBxConfOptDefDict.Add("COCKUDF",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "COCKUDF",
                  BxPPSLocalization.L.CockpitUDFsForFiltering,
                  BxPPSLocalization.L.ProductionOrderManagementCockpitUDFsForFiltering,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // First of four document-series strings, BXPPS002 to BXPPS005, each with an empty
            // default. The properties are not in code order: 002 feeds DocSeries_GoodsIssue, 003
            // DocSeries_ReceiptFromProduction, 004 DocSeries_IssueForProduction and 005
            // DocSeries_GoodsReceipt.
            myBxConfOptDefDict.Add("BXPPS002",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPS002",
                  BxPPSLocalization.L.CFG_DocSeries_GoodsIssue,
                  BxPPSLocalization.L.CFG_DocSeries_GoodsIssue,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Read by DocSeries_ReceiptFromProduction; empty default.
            myBxConfOptDefDict.Add("BXPPS003",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPS003",
                  BxPPSLocalization.L.CFG_DocSeries_ReceiptFromProduction,
                  BxPPSLocalization.L.CFG_DocSeries_ReceiptFromProduction,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Read by DocSeries_IssueForProduction; empty default.
            myBxConfOptDefDict.Add("BXPPS004",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPS004",
                  BxPPSLocalization.L.CFG_DocSeries_IssueForProduction,
                  BxPPSLocalization.L.CFG_DocSeries_IssueForProduction,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Read by DocSeries_GoodsReceipt, although its code comes last of the four.
            myBxConfOptDefDict.Add("BXPPS005",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPS005",
                  BxPPSLocalization.L.CFG_DocSeries_GoodsReceipt,
                  BxPPSLocalization.L.CFG_DocSeries_GoodsReceipt,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Date option with an empty-string default and a third flag of true. It pairs with the
            // Time option BXPPRCTM below, so the date and the time are kept under separate codes.
            myBxConfOptDefDict.Add("BXPPRCDT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPRCDT",
                  BxPPSLocalization.L.CFG_PDCProcessorLastRunDate,
                  BxPPSLocalization.L.CFG_PDCProcessorLastRunDate,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Date,
                  "",
                  false,
                  false,
                  true
                ));

            // Time half of the pair begun by BXPPRCDT; empty default, third flag true.
            myBxConfOptDefDict.Add("BXPPRCTM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPRCTM",
                  BxPPSLocalization.L.CFG_PDCProcessorLastRunTime,
                  BxPPSLocalization.L.CFG_PDCProcessorLastRunTime,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Time,
                  "",
                  false,
                  false,
                  true
                ));

            // AlphaNumeric with default "5;15;60", a semicolon-separated list kept as one string;
            // nothing in this class splits or validates it. It passes a third flag of false.
            myBxConfOptDefDict.Add("BXPPS006",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPS006",
                  BxPPSLocalization.L.CFG_PDCProcessorRetryTimes,
                  BxPPSLocalization.L.CFG_PDCProcessorRetryTimesDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "5;15;60",
                  false,
                  false,
                  false
                ));

            // Backs PreliminaryFeatures; ProductionOrder group, default "N".
            myBxConfOptDefDict.Add("BXPCPF",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPCPF",
                  BxPPSLocalization.L.PreliminaryFeatures,
                  BxPPSLocalization.L.PreliminaryFeatures,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs PDCManagingRejectedBatchedPDCTransactions and heads the related settings
            // BXPPSDWH, BXPPSDWB, BXPPSPRC and BXPPSACC. Those four are separate string codes,
            // each with its own empty default.
            myBxConfOptDefDict.Add("BXPPSRBP",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPSRBP",
                  BxPPSLocalization.L.ManagingRejectedBatchedPDCTransactions,
                  BxPPSLocalization.L.ManagingRejectedBatchedPDCTransactions,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false,
                  false
                ));

            // Read by PDCManagingRejectedBatchedPDCTransactionsDefaultWarehouse; empty default,
            // third flag false.
            myBxConfOptDefDict.Add("BXPPSDWH",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.PDC,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPPSDWH",
                    BxPPSLocalization.L.DefaultProductionWarehouseForManagingRejected,
                    BxPPSLocalization.L.DefaultWarehouseForManagingRejectedBatchedPD,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                    "",
                    false,
                    false,
                    false
                    ));
            // Read by PDCManagingRejectedBatchedPDCTransactionsDefaultBaseItemWarehouse. Label and
            // description share one member.
            myBxConfOptDefDict.Add("BXPPSDWB",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.PDC,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPPSDWB",
                    BxPPSLocalization.L.DefaultBaseItemWarehouseForManagingRejected,
                    BxPPSLocalization.L.DefaultBaseItemWarehouseForManagingRejected,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                    "",
                    false,
                    false,
                    false
                    ));

            // Backs EmployeeCodeField as a string; empty default.
            myBxConfOptDefDict.Add("ECCFL",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "ECCFL",
                  BxPPSLocalization.L.CFG_EmployeeCodeField,
                  BxPPSLocalization.L.CFG_EmployeeCodeField,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));


            // Backs DefaultAttendanceModel as a string; empty default.
            myBxConfOptDefDict.Add("DAMDL",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "DAMDL",
                  BxPPSLocalization.L.CFG_DefaultAttendanceModel,
                  BxPPSLocalization.L.CFG_DefaultAttendanceModel,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Date option that forms a group with the Time option BXPPBSTM and the Integer BXPPPBM
            // below. All three pass a third flag of true.
            myBxConfOptDefDict.Add("BXPPBSDT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPBSDT",
                  BxPPSLocalization.L.CFG_PDCProcessorBlockStartDate,
                  BxPPSLocalization.L.CFG_PDCProcessorBlockStartDate,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Date,
                  "",
                  false,
                  false,
                  true
                ));

            // Time option with an empty default and a third flag of true.
            myBxConfOptDefDict.Add("BXPPBSTM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPBSTM",
                  BxPPSLocalization.L.CFG_PDCProcessorBlockStartTime,
                  BxPPSLocalization.L.CFG_PDCProcessorBlockStartTime,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Time,
                  "",
                  false,
                  false,
                  true
                ));

            // Integer with default 0 and a third flag of true.
            myBxConfOptDefDict.Add("BXPPPBM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPPBM",
                  BxPPSLocalization.L.CFG_PDCProcessorBlockMinutes,
                  BxPPSLocalization.L.CFG_PDCProcessorBlockMinutes,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  0,
                  false,
                  false,
                  true
                ));

            // Read as int by MRP_AllocationWindowDefLength; default 90. The flag BXPWDLMA further
            // down is stored separately.
            myBxConfOptDefDict.Add("BXMAWDL",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXMAWDL",
                  BxPPSLocalization.L.AllocationWindowDeflength,
                  BxPPSLocalization.L.AllocationWindowDeflength,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  90,
                  false,
                  false,
                  false
                ));

            // IntValidValues option whose valid values come from VVThinClientLanguage.Me and whose
            // default is the string "en". DefaultLanguage reads and writes it through
            // GetSettingString and SetSettingString, not the ToEnum/ToInt path used for SQSIMT and
            // DEFALLST.
            myBxConfOptDefDict.Add("BXTCDL",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient1,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXTCDL",
                  BxPPSLocalization.L.DefaultLanguage,
                  BxPPSLocalization.L.DefaultLanguage,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.IntValidValues,
                  "en",
                  false,
                  false,
                  false,
                  BxPPSDataSet.VVThinClientLanguage.Me
                ));

            // Backs EnableUserDependentLanguage; ThinClient1 group, default "Y".
            myBxConfOptDefDict.Add("BXTCEUDL",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient1,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXTCEUDL",
                  BxPPSLocalization.L.EnableUserDependentLanguage,
                  BxPPSLocalization.L.EnableUserDependentLanguage,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "Y",
                  false,
                  false
                ));

            // Backs TCPTMMandatoryReasonOnLoggingOut; default "N".
            myBxConfOptDefDict.Add("BXPRFLOM",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient1,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPRFLOM",
                    BxPPSLocalization.L.CFG_TCPTMMandatoryReasonOnLoggingOut,
                    BxPPSLocalization.L.CFG_TCPTMMandatoryReasonOnLoggingOutDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    "N",
                    false,
                    false
                ));
            // Backs TCPTMEnforceInOutBookings; default "Y".
            myBxConfOptDefDict.Add("BXPTCMIO",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient1,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCMIO",
                    BxPPSLocalization.L.CFG_TCPTMEnforceInOutBookings,
                    BxPPSLocalization.L.CFG_TCPTMEnforceInOutBookingsDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    "Y",
                    false,
                    false
                ));
            // Backs TCPDCSetupBookingsEnabled; default "Y".
            myBxConfOptDefDict.Add("BXPTCSBE",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient1,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCSBE",
                    BxPPSLocalization.L.CFG_TCPDCSetupBookingsEnabled,
                    BxPPSLocalization.L.CFG_TCPDCSetupBookingsEnabledDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    "Y",
                    false,
                    false
                ));
            // Backs TCPDCCustomValidationUserQueriesEnabled; default "Y".
            myBxConfOptDefDict.Add("BXPTCCUQ",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient1,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCCUQ",
                    BxPPSLocalization.L.CFG_TCPDCCustomValidationUserQueriesEnabled,
                    BxPPSLocalization.L.CFG_TCPDCCustomValidationUserQueriesEnabledDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    "Y",
                    false,
                    false
                ));
            // Backs TCPDCModifiableWorkCenterUponStartSetupJob; default "Y".
            myBxConfOptDefDict.Add("BXPTCMWS",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient1,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCMWS",
                    BxPPSLocalization.L.CFG_TCPDCModifiableWorkCenterUponStartSetupJob,
                    BxPPSLocalization.L.CFG_TCPDCModifiableWorkCenterUponStartSetupJobDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    "Y",
                    false,
                    false
                ));
            // Backs TCPDCEnforcePlannedSetups. Default "N", while BXPTCPSO below defaults to "Y".
            myBxConfOptDefDict.Add("BXPTCEPS",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient1,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCEPS",
                    BxPPSLocalization.L.CFG_TCPDCEnforcePlannedSetups,
                    BxPPSLocalization.L.CFG_TCPDCEnforcePlannedSetupsDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    "N",
                    false,
                    false
                ));
            // Backs TCPDCPlannedSetupsOnly; default "Y".
            myBxConfOptDefDict.Add("BXPTCPSO",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient1,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCPSO",
                    BxPPSLocalization.L.CFG_TCPDCPlannedSetupsOnly,
                    BxPPSLocalization.L.CFG_TCPDCPlannedSetupsOnlyDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    "Y",
                    false,
                    false
                ));

            // Backs TCCustomizationFolder as a string. It is the only entry using the
            // ExistingDirectory value type; empty default.
            myBxConfOptDefDict.Add("BXTCCDIR",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient1,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXTCCDIR",
                  BxPPSLocalization.L.CFG_TCCustomizationFolder,
                  BxPPSLocalization.L.CFG_TCCustomizationFolder,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.ExistingDirectory,
                  "",
                  false,
                  false
                ));

            // Backs TCPTMEnableAutomaticEntryCorrection. This BooleanYN entry passes the bool
            // false as its default instead of a "Y"/"N" string, followed by the usual two flags.
            myBxConfOptDefDict.Add("BXPTMEAC",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient1,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPTMEAC",
                  BxPPSLocalization.L.CFG_TCPTMEnableAutomaticEntryCorrection,
                  BxPPSLocalization.L.CFG_TCPTMEnableAutomaticEntryCorrection,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  false,
                  false,
                  false
                ));

            // Read as int by TCPTMAutomaticEntryCorrectionInterval; default 750.
            myBxConfOptDefDict.Add("BXPTMACI",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient1,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPTMACI",
                  BxPPSLocalization.L.CFG_TCPTMAutomaticEntryCorrectionInterval,
                  BxPPSLocalization.L.CFG_TCPTMAutomaticEntryCorrectionInterval,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  750,
                  false,
                  false
                ));

            // Read as int by TCPTMAutomaticEntryCorrectionDuration; default 480.
            myBxConfOptDefDict.Add("BXPTMACD",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient1,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPTMACD",
                  BxPPSLocalization.L.CFG_TCPTMAutomaticEntryCorrectionDuration,
                  BxPPSLocalization.L.CFG_TCPTMAutomaticEntryCorrectionDuration,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  480,
                  false,
                  false
                ));

            // Backs TCPTMDisableLeaveOnPendingOperations; bool false default.
            myBxConfOptDefDict.Add("BXPTMDLP",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient1,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPTMDLP",
                  BxPPSLocalization.L.CFG_TCPTMDisableLeaveOnPendingOperations,
                  BxPPSLocalization.L.CFG_TCPTMDisableLeaveOnPendingOperations,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  false,
                  false,
                  false
                ));

            // Backs
            // AutomaticGenerationOfOutsourcingPurchaseOrdersOnProductionOrderReleaseFromRecommendation;
            // bool false default. The property name ends in FromRecommendation, which the label
            // member does not, so search by code when tracing it.
            myBxConfOptDefDict.Add("BXAGOPPO",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXAGOPPO",
                  BxPPSLocalization.L.AutomaticGenerationOfOutsourcingPurchaseOrderOnProductionOrderRelease,
                  BxPPSLocalization.L.AutomaticGenerationOfOutsourcingPurchaseOrderOnProductionOrderRelease,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  false,
                  false,
                  false
                ));

            // Read by PDCManagingRejectedBatchedPDCTransactionsProfitCenter; empty default.
            myBxConfOptDefDict.Add("BXPPSPRC",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPSPRC",
                  BxPPSLocalization.L.ProfitCenterForManagingRejectedBatchedPDCTr,
                  BxPPSLocalization.L.ProfitCenterForManagingRejectedBatchedPDCTr,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Backs ResetShrinkedProdOrderScrollBarState; default "N".
            myBxConfOptDefDict.Add("BXPPSRSP",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPSRSP",
                  BxPPSLocalization.L.ResetShrinkedProductionOrdersScrollBarState,
                  BxPPSLocalization.L.ResetShrinkedProductionOrdersScrollBarState,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Read by PDCManagingRejectedBatchedPDCTransactionsAccountCode; empty default.
            myBxConfOptDefDict.Add("BXPPSACC",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.PDC,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPPSACC",
                    BxPPSLocalization.L.AccountCodeForManagingRejectedBatchedPDCTra,
                    BxPPSLocalization.L.AccountCodeForManagingRejectedBatchedPDCTra,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                    "",
                    false,
                    false
                ));

            // Backs UseAllocationWindowDefLengthForMaterialAccountDate; MasterData group, bool
            // false default.
            myBxConfOptDefDict.Add("BXPWDLMA",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MasterData,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPWDLMA",
                  BxPPSLocalization.L.UseAllocationWindowDefLengthForMaterialAcc,
                  BxPPSLocalization.L.UseAllocationWindowDefLengthForMaterialAcc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  false,
                  false,
                  false
                ));

            // Backs IncludeOutsourceOperationsInJobRequirementsReport; bool false default.
            myBxConfOptDefDict.Add("BXPIOJRR",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ProductionOrder,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPIOJRR",
                    BxPPSLocalization.L.IncludeOutsourceOperationsInJobRequirementsReport,
                    BxPPSLocalization.L.IncludeOutsourceOperationsInJobRequirementsReport,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    false,
                    false,
                    false
                ));

            // Backs UseProductionOrderDocEntryAndLineForPDC. BXPUPLW below is a companion flag
            // with its own code and default.
            myBxConfOptDefDict.Add("BXPUPOLP",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPUPOLP",
                  BxPPSLocalization.L.UseProductionOrderDocEntryAndLineForPDC,
                  BxPPSLocalization.L.UseProductionOrderDocEntryAndLineForPDC,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  false,
                  false,
                  false
                ));

            // Backs UseProductionOrderDocEntryAndLineForPDCNoWorkCenterChange; bool false default.
            myBxConfOptDefDict.Add("BXPUPLW",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPUPLW",
                  BxPPSLocalization.L.NoWorkCenterChangeWithUseProductionOrderDocEntryAndLineForPDC,
                  BxPPSLocalization.L.NoWorkCenterChangeWithUseProductionOrderDocEntryAndLineForPDC,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  false,
                  false,
                  false
                ));

            // Backs TCPTMShowOriginalTimeOnLastAction; bool false default.
            myBxConfOptDefDict.Add("BXPTMSOT",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient1,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTMSOT",
                    BxPPSLocalization.L.CFG_TCPTMShowOriginalTimeOnLastAction,
                    BxPPSLocalization.L.CFG_TCPTMShowOriginalTimeOnLastAction,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    false,
                    false,
                    false
                ));
            // Backs JobSchedulingControlPanelOptions as a string. Its label and description are
            // fixed English literals rather than BxPPSLocalization members, so they do not change
            // with the localization.
            myBxConfOptDefDict.Add("BXJSCPO",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.Other,
                  "BXJSCPO",
                  "Job scheduling options",
                  "Job scheduling options",
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Backs MaCCCollectCalculationDetails; general scheduling tab, default "Y".
            myBxConfOptDefDict.Add("BXMACCCD",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.GeneralProductionSchedulingSettings,
                  "BXMACCCD",
                  BxPPSLocalization.L.MaCCCollectCalculationDetails,
                  BxPPSLocalization.L.MaCCCollectCalculationDetails,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "Y",
                  false,
                  false
                ));

            // Backs ProdOrderUseMissingCapacityReport; default "N".
            myBxConfOptDefDict.Add("BXPOMC",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPOMC",
                  BxPPSLocalization.L.UseMissingCapacityReport,
                  BxPPSLocalization.L.UseMissingCapacityReport,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs UseBXMRP; MRP group, default "Y".
            myBxConfOptDefDict.Add("BXBXMRP",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXBXMRP",
                  BxPPSLocalization.L.UseBXMRP,
                  BxPPSLocalization.L.UseBXMRP,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "Y",
                  false,
                  false
                ));

            // Backs StickyJobQuantitiesPage; ThinClient1 group, default "N".
            myBxConfOptDefDict.Add("BXPSJQP",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient1,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPSJQP",
                  BxPPSLocalization.L.StickyJobQuantitiesPage,
                  BxPPSLocalization.L.StickyJobQuantitiesPage,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs BoMTreeViewCustomColumns as a single string with an empty default.
            myBxConfOptDefDict.Add("BXPBTVCC",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.MasterData,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPBTVCC",
                  BxPPSLocalization.L.BoMTreeViewCustomColumns,
                    BxPPSLocalization.L.BoMTreeViewCustomColumns,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // First Food-group option; backs FoodModuleEnable, default "N".
            myBxConfOptDefDict.Add("BXPFPMOD",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.Food,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPFPMOD",
                  BxPPSLocalization.L.CFG_FoodModule,
                  BxPPSLocalization.L.CFG_FoodModule,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Read by FPBaseMaterialItemGroup; default string.Empty.
            myBxConfOptDefDict.Add("BXPFPBM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.Food,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPFPBM",
                  BxPPSLocalization.L.CFG_FPBaseMaterialItemGroup,
                  BxPPSLocalization.L.CFG_FPBaseMaterialItemGroup,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  string.Empty,
                  false,
                  false
                ));

            // Read by FPComponentItemGroup; default string.Empty.
            myBxConfOptDefDict.Add("BXPFPCO",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.Food,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPFPCO",
                  BxPPSLocalization.L.CFG_FPComponentItemGroup,
                  BxPPSLocalization.L.CFG_FPComponentItemGroup,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  string.Empty,
                  false,
                  false
                ));

            // Read by FPMainProductItemGroup; default string.Empty.
            myBxConfOptDefDict.Add("BXPFPMP",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.Food,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPFPMP",
                  BxPPSLocalization.L.CFG_FPMainProductItemGroup,
                  BxPPSLocalization.L.CFG_FPMainProductItemGroup,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  string.Empty,
                  false,
                  false
                ));

            // Backs SalesCalcUseSchemasInRecursiveBoMs; MasterData group, default "N".
            myBxConfOptDefDict.Add("BXPSCUSR",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.MasterData,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPSCUSR",
                  BxPPSLocalization.L.SalesCalcUseSchemaForRecursedBoMsAsWell,
                  BxPPSLocalization.L.SalesCalcUseSchemaForRecursedBoMsAsWell,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs SalesCalcTraceCalculatedValues; default "N".
            myBxConfOptDefDict.Add("BXPSCTCV",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.MasterData,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPSCTCV",
                  BxPPSLocalization.L.SalesCalcTraceCalculatedValues,
                  BxPPSLocalization.L.SalesCalcTraceCalculatedValues,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs SalesCalcOverwriteCalculationBaseQuantityInSubBoMs; default "N".
            myBxConfOptDefDict.Add("BXPSCOCQ",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.MasterData,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPSCOCQ",
                  BxPPSLocalization.L.SalesCalcOverwriteCalculationBaseQuantityInSubBoMs,
                  BxPPSLocalization.L.SalesCalcOverwriteCalculationBaseQuantityInSubBoMs,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // Backs ShiftPlanForDailyProductionPlan as a string; default "NORM".
            myBxConfOptDefDict.Add("BXFPDPSP",
                 new BxConfOptionDef(
                  BxConfExtGroupEnum.Food,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXFPDPSP",
                  BxPPSLocalization.L.ShiftPlanForDailyPlanProduction,
                  BxPPSLocalization.L.ShiftPlanForDailyPlanProduction,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "NORM",
                  false,
                  false
                ));

            // Float whose default is written as the int literal 8;
            // WorkingHoursForDailyProductionPlan reads it as decimal.
            myBxConfOptDefDict.Add("BXFPDPWH",
                new BxConfOptionDef(
                   BxConfExtGroupEnum.Food,
                   TxConfigurationGroupEnum.PDCSettings,
                   "BXFPDPWH",
                   BxPPSLocalization.L.WoringkHoursForDailyPlanProduction,
                   BxPPSLocalization.L.WoringkHoursForDailyPlanProduction,
                   TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Float,
                   8,
                   false,
                   false
                ));

            // Float with the int-literal default 28, read as decimal by WorkingHoursForCooking.
            myBxConfOptDefDict.Add("BXFPWHC",
               new BxConfOptionDef(
                   BxConfExtGroupEnum.Food,
                  TxConfigurationGroupEnum.PDCSettings,
                   "BXFPWHC",
                   BxPPSLocalization.L.WorkingkHoursForCooking,
                   BxPPSLocalization.L.WorkingkHoursForCooking,
                   TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Float,
                   28,
                   false,
                   false
               ));

            // Date option behind PDCDeleteAllocationDate, read and written with GetSettingDate and
            // SetSettingDate. Its default is BxCoreUtility.NULL_Date, whereas the other Date
            // options here pass an empty string.
            myBxConfOptDefDict.Add("BXPPDCDA",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPDCDA",
                  BxPPSLocalization.L.PDCDeleteAllocationLastDate,
                  BxPPSLocalization.L.PDCDeleteAllocationLastDate,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Date,
                  BxLibCore.BxCoreUtility.NULL_Date,
                  false,
                  false
                ));

            // First ThinClient2 option; backs TCPDCWorkerCanModifyBookings, default "N". BXPTCAMB
            // below is the approver counterpart.
            myBxConfOptDefDict.Add("BXPTCWMB",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient2,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCWMB",
                    BxPPSLocalization.L.CFG_TCPDCWorkerCanModifyBookings,
                    BxPPSLocalization.L.CFG_TCPDCWorkerCanModifyBookingsDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    "N",
                    false,
                    false
                ));
            // Backs TCPDCApproverCanModifyBookings; default "N".
            myBxConfOptDefDict.Add("BXPTCAMB",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient2,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCAMB",
                    BxPPSLocalization.L.CFG_TCPDCApproverCanModifyBookings,
                    BxPPSLocalization.L.CFG_TCPDCApproverCanModifyBookingsDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    "N",
                    false,
                    false
                ));
            // Read as int by TCPDCGlobalIdleTimeout; default 30.
            myBxConfOptDefDict.Add("BXPTCITM",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient2,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCITM",
                    BxPPSLocalization.L.CFG_TCPDCGlobalIdleTimeout,
                    BxPPSLocalization.L.CFG_TCPDCGlobalIdleTimeoutDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                    30,
                    false,
                    false
                ));
            // Read as int by TCPDCGlobalScreenTimeout; default 0.
            myBxConfOptDefDict.Add("BXPTCSTM",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient2,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCSTM",
                    BxPPSLocalization.L.CFG_TCPDCGlobalScreenTimeout,
                    BxPPSLocalization.L.CFG_TCPDCGlobalScreenTimeoutDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                    0,
                    false,
                    false
                ));
            // Backs TCPDCEmployeeApproverRole as a string; empty default.
            myBxConfOptDefDict.Add("BXPTCAPR",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient2,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPTCAPR",
                  BxPPSLocalization.L.CFG_TCPDCEmployeeApproverRole,
                  BxPPSLocalization.L.CFG_TCPDCEmployeeApproverRoleDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));
            // Backs TCWMRole as a string; empty default.
            myBxConfOptDefDict.Add("BXPTCWMR",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient2,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPTCWMR",
                  BxPPSLocalization.L.CFG_TCWMRole,
                  BxPPSLocalization.L.CFG_TCWMRoleDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));
            // Backs TCQCRole as a string; empty default.
            myBxConfOptDefDict.Add("BXPTCQCR",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient2,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPTCQCR",
                  BxPPSLocalization.L.CFG_TCQCRole,
                  BxPPSLocalization.L.CFG_TCQCRoleDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));
            // String option with an empty default, in the same role group as BXPTCWMR and
            // BXPTCQCR.
            myBxConfOptDefDict.Add("BXPTCWAR",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient2,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPTCWAR",
                  BxPPSLocalization.L.CFG_WCAdminCRole,
                  BxPPSLocalization.L.CFG_WCAdminCRoleDescription,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Backs TCEnablePDC. It is the first of six enable flags (BXPTCEPD, EPT, EQC, EWM,
            // WCJ, WCT), each with default "Y".
            myBxConfOptDefDict.Add("BXPTCEPD",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCEPD",
                        BxPPSLocalization.L.CFG_TCEnablePDC,
                        BxPPSLocalization.L.CFG_TCEnablePDCDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "Y",
                        false,
                        false
                    ));
            // Backs TCEnablePTM; default "Y".
            myBxConfOptDefDict.Add("BXPTCEPT",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCEPT",
                        BxPPSLocalization.L.CFG_TCEnablePTM,
                        BxPPSLocalization.L.CFG_TCEnablePTMDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "Y",
                        false,
                        false
                    ));
            // Backs TCEnableQC; default "Y".
            myBxConfOptDefDict.Add("BXPTCEQC",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCEQC",
                        BxPPSLocalization.L.CFG_TCEnableQC,
                        BxPPSLocalization.L.CFG_TCEnableQCDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "Y",
                        false,
                        false
                    ));
            // Backs TCEnableWM; default "Y".
            myBxConfOptDefDict.Add("BXPTCEWM",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCEWM",
                        BxPPSLocalization.L.CFG_TCEnableWM,
                        BxPPSLocalization.L.CFG_TCEnableWMDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "Y",
                        false,
                        false
                    ));
            // Enable flag in the same ThinClient2 group; default "Y".
            myBxConfOptDefDict.Add("BXPTCWCJ",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCWCJ",
                        BxPPSLocalization.L.CFG_TCEnableWCJ,
                        BxPPSLocalization.L.CFG_TCEnableWCJDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "Y",
                        false,
                        false
                    ));
            // Last of the six enable flags; default "Y".
            myBxConfOptDefDict.Add("BXPTCWCT",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCWCT",
                        BxPPSLocalization.L.CFG_TCEnableWCT,
                        BxPPSLocalization.L.CFG_TCEnableWCTDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "Y",
                        false,
                        false
                    ));

            // Backs PDCEnableLegacyMode. Despite the PDC prefix it belongs to the ThinClient2
            // group; default "N".
            myBxConfOptDefDict.Add("PDCELM",
                     new BxConfOptionDef(
                      BxConfExtGroupEnum.ThinClient2,
                      TxConfigurationGroupEnum.PDCSettings,
                      "PDCELM",
                      BxPPSLocalization.L.EnableLegacyMode,
                      BxPPSLocalization.L.EnableLegacyMode,
                      TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                      "N",
                      false,
                      false
                 ));

            // Backs TCPDCPreFillPlannedMaterialQuantities; default "Y".
            myBxConfOptDefDict.Add("BXPTCPFM",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCPFM",
                        BxPPSLocalization.L.CFG_TCPDCPreFillPlannedMaterialQuantities,
                        BxPPSLocalization.L.CFG_TCPDCPreFillPlannedMaterialQuantitiesDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "Y",
                        false,
                        false
                    ));
            // Backs TCPDCPreFillPlannedByProductQuantities; default "Y".
            myBxConfOptDefDict.Add("BXPTCPFP",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCPFP",
                        BxPPSLocalization.L.CFG_TCPDCPreFillPlannedByProductQuantities,
                        BxPPSLocalization.L.CFG_TCPDCPreFillPlannedByProductQuantitiesDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "Y",
                        false,
                        false
                    ));
            // Backs TCPDCPreFillBinLocationAvailableQuantities. Default "N", unlike the two
            // pre-fill flags above.
            myBxConfOptDefDict.Add("BXPTCPFB",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCPFB",
                        BxPPSLocalization.L.CFG_TCPDCPreFillBinLocationAvailableQuantities,
                        BxPPSLocalization.L.CFG_TCPDCPreFillBinLocationAvailableQuantities,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "N",
                        false,
                        false
                    ));
            // Backs TCPDCSkipMaterialQuantitiesScreen. It is the first of four skip-screen flags
            // (BXPTCSMQ, SPQ, SMS, SPS), each with default "N".
            myBxConfOptDefDict.Add("BXPTCSMQ",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCSMQ",
                        BxPPSLocalization.L.CFG_TCPDCSkipMaterialQuantitiesScreen,
                        BxPPSLocalization.L.CFG_TCPDCSkipMaterialQuantitiesScreenDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "N",
                        false,
                        false
                    ));
            // Backs TCPDCSkipProductQuantitiesScreen; default "N".
            myBxConfOptDefDict.Add("BXPTCSPQ",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCSPQ",
                        BxPPSLocalization.L.CFG_TCPDCSkipByProductQuantitiesScreen,
                        BxPPSLocalization.L.CFG_TCPDCSkipByProductQuantitiesScreenDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "N",
                        false,
                        false
                    ));
            // Backs TCPDCSkipMaterialSerialBatchQuantitiesScreen; default "N".
            myBxConfOptDefDict.Add("BXPTCSMS",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCSMS",
                        BxPPSLocalization.L.CFG_TCPDCSkipMaterialSerialBatchQuantitiesScreen,
                        BxPPSLocalization.L.CFG_TCPDCSkipMaterialSerialBatchQuantitiesScreenDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "N",
                        false,
                        false
                    ));
            // Backs TCPDCSkipProductSerialBatchQuantitiesScreen; default "N".
            myBxConfOptDefDict.Add("BXPTCSPS",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCSPS",
                        BxPPSLocalization.L.CFG_TCPDCSkipProductSerialBatchQuantitiesScreen,
                        BxPPSLocalization.L.CFG_TCPDCSkipProductSerialBatchQuantitiesScreenDescription,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "N",
                        false,
                        false
                    ));
            // Backs TCPDCLogoutAfterBooking; default "Y".
            myBxConfOptDefDict.Add("BXPTCLOU",
                new BxConfOptionDef(
                    BxConfExtGroupEnum.ThinClient2,
                    TxConfigurationGroupEnum.PDCSettings,
                    "BXPTCLOU",
                    BxPPSLocalization.L.CFG_TCPDCLogoutAfterBooking,
                    BxPPSLocalization.L.CFG_TCPDCLogoutAfterBookingDescription,
                    TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                    "Y",
                    false,
                    false
                ));
            // Backs TCPDCEnablePartialBookAndStay; default "N".
            myBxConfOptDefDict.Add("BXPTCEPB",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient2,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPTCEPB",
                  BxPPSLocalization.L.CFG_TCPDCEnablePartialBookAndStay,
                  BxPPSLocalization.L.CFG_TCPDCEnablePartialBookAndStay,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));
            // Backs TCCanInsertNewMaterialsIntoPO; default "N".
            myBxConfOptDefDict.Add("BXPTCCIM",
                     new BxConfOptionDef(
                       BxConfExtGroupEnum.ThinClient2,
                       TxConfigurationGroupEnum.PDCSettings,
                       "BXPTCCIM",
                       BxPPSLocalization.L.CFG_TCPDCCanInsertNewMaterialsIntoPO,
                       BxPPSLocalization.L.CFG_TCPDCCanInsertNewMaterialsIntoPO,
                       TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                       "N",
                       false,
                       false
                 ));

            // Date option with an empty default and a third flag of true. Like BXPPRCDT and
            // BXPPRCTM, it pairs with the Time option BXPPS011 below.
            myBxConfOptDefDict.Add("BXPPS010",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPS010",
                  BxPPSLocalization.L.CFG_FlexProdScheduler_LastRunDate,
                  BxPPSLocalization.L.CFG_FlexProdScheduler_LastRunDate,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Date,
                  "",
                  false,
                  false,
                  true
                ));

            // Time half of the BXPPS010 pair; empty default, third flag true.
            myBxConfOptDefDict.Add("BXPPS011",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPS011",
                  BxPPSLocalization.L.CFG_FlexProdScheduler_LastRunTime,
                  BxPPSLocalization.L.CFG_FlexProdScheduler_LastRunTime,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Time,
                  "",
                  false,
                  false,
                  true
                ));

            // Backs FlexProdDailyPlanGridExtraColumns as a string. It sits in the Food group even
            // though it shares the BXPPS numbering with the PDC entries.
            myBxConfOptDefDict.Add("BXPPS012",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.Food,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPPS012",
                  BxPPSLocalization.L.CFG_FlexProdDailyPlanGridExtraColumns,
                  BxPPSLocalization.L.CFG_FlexProdDailyPlanGridExtraColumns,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                     "",
                  false,
                  false
                ));

            // Backs CompatibilityModeForActiveXComponents; ProductionOrder group, default "N".
            myBxConfOptDefDict.Add("BXPCMFAC",
                 new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPCMFAC",
                  BxPPSLocalization.L.CFG_CompatibilityModeForActiveXComponents,
                  BxPPSLocalization.L.CFG_CompatibilityModeForActiveXComponents,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));
            // Backs TCPDCLoginIsPasswordProtected; bool false default.
            myBxConfOptDefDict.Add("TCPDCLPP",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient2,
                  TxConfigurationGroupEnum.PDCSettings,
                  "TCPDCLPP",
                  BxPPSLocalization.L.CFG_TCPDCLoginIsPasswordProtected,
                  BxPPSLocalization.L.CFG_TCPDCLoginIsPasswordProtected,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  false,
                  false,
                  false
                ));
            
            // Backs TCPDCOnlyJobsOnRunningJobs; default "N".
            myBxConfOptDefDict.Add("TCPDCOJR",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.ThinClient2,
                  TxConfigurationGroupEnum.PDCSettings,
                  "TCPDCOJR",
                  BxPPSLocalization.L.CFG_TCPDCOnlyJobsOnRunningJobs,
                  BxPPSLocalization.L.CFG_TCPDCOnlyJobsOnRunningJobs,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));
            // Backs EnableLostAllocationsInPDCShopFloorWizard; bool false default.
            myBxConfOptDefDict.Add("BXLSTPDC",
                new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXLSTPDC",
                  BxPPSLocalization.L.CFG_EnableLostAllocationsInPDCShopFloorWizard,
                  BxPPSLocalization.L.CFG_EnableLostAllocationsInPDCShopFloorWizard,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  false,
                  false,
                  false
                ));

            // Read as int by PDCProcessorIntervalTime; default 30.
            myBxConfOptDefDict.Add("BXPDCPIT",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPDCPIT",
                  BxPPSLocalization.L.CFG_PDCProcessorIntervalTime,
                  BxPPSLocalization.L.CFG_PDCProcessorIntervalTime,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  30,
                  false,
                  false
                ));

            // Read by the property ForceReallocationIFStrategyChanged, while its label member is
            // CFG_MRPForceReallocationIfPDCBookings. Trace it by the code BXPFRIP rather than by
            // either name.
            myBxConfOptDefDict.Add("BXPFRIP",
                 new BxConfOptionDef(
                  BxConfExtGroupEnum.MRP,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPFRIP",
                  BxPPSLocalization.L.CFG_MRPForceReallocationIfPDCBookings,
                  BxPPSLocalization.L.CFG_MRPForceReallocationIfPDCBookings,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                  "N",
                  false,
                  false
                ));

            // First of five ScheduledReallocator-group strings (SRTMS, SRMAC, SRQRY, SRRCP,
            // SRLST), each read and written as a raw string with an empty default. This class does
            // not parse any of them.
            myBxConfOptDefDict.Add("SRTMS",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ScheduledReallocator,
                  TxConfigurationGroupEnum.PDCSettings,
                  "SRTMS",
                  BxPPSLocalization.L.CFG_SRTimes,
                  BxPPSLocalization.L.CFG_SRTimes,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Read by ScheduledReallocatorMachine; empty default.
            myBxConfOptDefDict.Add("SRMAC",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ScheduledReallocator,
                  TxConfigurationGroupEnum.PDCSettings,
                  "SRMAC",
                  BxPPSLocalization.L.CFG_SRMachine,
                  BxPPSLocalization.L.CFG_SRMachine,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Read by ScheduledReallocatorQuery; empty default.
            myBxConfOptDefDict.Add("SRQRY",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ScheduledReallocator,
                  TxConfigurationGroupEnum.PDCSettings,
                  "SRQRY",
                  BxPPSLocalization.L.CFG_SRQuery,
                  BxPPSLocalization.L.CFG_SRQuery,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Read by ScheduledReallocatorRecipient; empty default.
            myBxConfOptDefDict.Add("SRRCP",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ScheduledReallocator,
                  TxConfigurationGroupEnum.PDCSettings,
                  "SRRCP",
                  BxPPSLocalization.L.CFG_SRRecipient,
                  BxPPSLocalization.L.CFG_SRRecipient,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // Read by ScheduledReallocatorLastExecution as a string, not a Date. It is the only
            // ScheduledReallocator entry with a third flag of true.
            myBxConfOptDefDict.Add("SRLST",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ScheduledReallocator,
                  TxConfigurationGroupEnum.PDCSettings,
                  "SRLST",
                  BxPPSLocalization.L.CFG_SRLastExecution,
                  BxPPSLocalization.L.CFG_SRLastExecution,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false,
                  true
                ));

            // Read as int by JSCPAlignMaxDays; default 7.
            myBxConfOptDefDict.Add("BXPJSMD",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPJSMD",
                  BxPPSLocalization.L.CFG_JSCPAlignMaxDays,
                  BxPPSLocalization.L.CFG_JSCPAlignMaxDaysDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  7,
                  false,
                  false
                ));

            // Read as int by JSCPAlignGapMinutes; default 240.
            myBxConfOptDefDict.Add("BXPJSGM",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "BXPJSGM",
                  BxPPSLocalization.L.CFG_JSCPAlignGapMinutes,
                  BxPPSLocalization.L.CFG_JSCPAlignGapMinutesDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                  240,
                  false,
                  false
                ));

            // IntValidValues option. Its default is VVOverbookingPermission.ToInt(Approval) and
            // its valid values come from VVOverbookingPermission.Me. PDCOverbookingPermission
            // converts with ToEnum on read and ToInt on write.
            myBxConfOptDefDict.Add("PDCOBP",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.PDC,
                  TxConfigurationGroupEnum.PDCSettings,
                  "PDCOBP",
                  BxPPSLocalization.L.PDCOverbookingPermission,
                  BxPPSLocalization.L.PDCOverbookingPermissionDesc,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.IntValidValues,
                  BxPPSDataSet.VVOverbookingPermission.ToInt(BxPPSDataSet.VVOverbookingPermissionEnum.Approval),
                  false,
                  false,
                  false,
                  BxPPSDataSet.VVOverbookingPermission.Me
                ));

            // Backs ReworkOrderSpecialBoMItemCode as a string; empty default.
            myBxConfOptDefDict.Add("ROSBIC",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.ProductionOrder,
                  TxConfigurationGroupEnum.PDCSettings,
                  "ROSBIC",
                  BxPPSLocalization.L.CFG_ReworkOrderSpecialBoMItemCode,
                  BxPPSLocalization.L.CFG_ReworkOrderSpecialBoMItemCode,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false
                ));

            // The only CustomSettings-group option; read as int by CSQuoteItemPropertyNumber,
            // default 0.
            myBxConfOptDefDict.Add("BXPCQIP",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.CustomSettings,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPCQIP",
                        BxPPSLocalization.L.CFG_CSQuoteItemPropertyNumber,
                        BxPPSLocalization.L.CFG_CSQuoteItemPropertyNumber,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.Integer,
                        0,
                        false,
                        false
                    ));
            // Backs PDCForceEnterProductSerialBatchQuantities. Default "N", whereas the material
            // counterpart BXPTCFMB defaults to "Y".
            myBxConfOptDefDict.Add("BXPTCFEB",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCFEB",
                        BxPPSLocalization.L.CFG_TCPDCForceEnterProductSerialBatchQuantities,
                        BxPPSLocalization.L.CFG_TCPDCForceEnterProductSerialBatchQuantities,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "N",
                        false,
                        false
                    ));
            // Backs PDCForceEnterMaterialSerialBatchQuantities; default "Y".
            myBxConfOptDefDict.Add("BXPTCFMB",
                    new BxConfOptionDef(
                        BxConfExtGroupEnum.ThinClient2,
                        TxConfigurationGroupEnum.PDCSettings,
                        "BXPTCFMB",
                        BxPPSLocalization.L.CFG_TCPDCForceEnterMaterialSerialBatchQuantities,
                        BxPPSLocalization.L.CFG_TCPDCForceEnterMaterialSerialBatchQuantities,
                        TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.BooleanYN,
                        "Y",
                        false,
                        false
                    ));
            // Read as a string by ThirdPartySchedulerLastRead. Other tab group with a third flag
            // of true, like BXP3PSLW below.
            myBxConfOptDefDict.Add("BXP3PSLR",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.Other,
                  "BXP3PSLR",
                  BxPPSLocalization.L.CFG_3rdPartyScheduler_LastRead,
                  BxPPSLocalization.L.CFG_3rdPartyScheduler_LastRead,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false,
                  true
                ));

            // Read as a string by ThirdPartySchedulerLastWrite; empty default, third flag true.
            myBxConfOptDefDict.Add("BXP3PSLW",
              new BxConfOptionDef(
                  BxConfExtGroupEnum.None,
                  TxConfigurationGroupEnum.Other,
                  "BXP3PSLW",
                  BxPPSLocalization.L.CFG_3rdPartyScheduler_LastWrite,
                  BxPPSLocalization.L.CFG_3rdPartyScheduler_LastWrite,
                  TxDataSets.TxDataSet.VVConfigurationValueTypesEnum.AlphaNumeric,
                  "",
                  false,
                  false,
                  true
                ));
        }

        /// <summary>
        /// Lazily built accessor that every typed property and FillConfigurationOptionsList go
        /// through, so no setup call is needed before the first read or write. Example: after
        /// EmptyConfigurationOptionsList, reading BOMAutoMilestone finds the field null, rebuilds
        /// every definition, then looks up AUTOMS in the new dictionary.
        /// </summary>
        protected BxLibCore.BxDictionary<string, BxConfOptionDef> BxConfOptDefDict
        {
            get
            {
                // Null means the dictionary has not been built yet or was dropped by
                // EmptyConfigurationOptionsList; either way a full rebuild follows.
                if (myBxConfOptDefDict == null)
                    InitializeBxConfigurationOptionDefs();
                return myBxConfOptDefDict;
            }
        }

        /// <summary>
        /// Runs the base reset first, then drops the definitions. The next BxConfOptDefDict access
        /// then builds fresh objects instead of reusing the ones from before the reset.
        /// </summary>
        public override void EmptyConfigurationOptionsList()
        {
            base.EmptyConfigurationOptionsList();
            // Only the reference is cleared; definitions already handed to
            // myConfigurationOptionDefs or held by callers stay as they are.
            myBxConfOptDefDict = null;
        }

        /// <summary>
        /// Lets the base add its definitions, then appends every entry of this class's dictionary
        /// to myConfigurationOptionDefs. Reading through BxConfOptDefDict builds the dictionary if
        /// it is null, so this works straight after EmptyConfigurationOptionsList. Nothing here
        /// checks for definitions already in the list.
        /// </summary>
        protected override void FillConfigurationOptionsList()
        {
            // The base runs first, so its definitions come before this class's additions.
            base.FillConfigurationOptionsList();

            System.Collections.Generic.KeyValuePair<string, BxConfOptionDef> xKeyValuePair;
            // Only the values are used; each key equals the code already stored inside its
            // definition.
            foreach (System.Collections.Generic.KeyValuePair<string, BxConfOptionDef> xKeyValuePair_loopVariable in BxConfOptDefDict)
            {
                // Copies the loop variable into the outer variable, which still holds the last
                // pair once the loop ends.
                xKeyValuePair = xKeyValuePair_loopVariable;
                myConfigurationOptionDefs.Add(xKeyValuePair.Value);
            }
        }

        /// <summary>
        /// Constant module file name with no directory part; it does not depend on any stored
        /// option.
        /// </summary>
        public string BxPPS_PDCBLLModuleName
        {
            get { return "BxPPS_PDCBLLModule.dll"; }
        }
        /// <summary>
        /// Constant module file name, the production-order counterpart of BxPPS_PDCBLLModuleName.
        /// </summary>
        public string BxPPS_ProductionOrderBLLModuleName
        {
            get { return "BxPPS_ProductionOrderBLLModule.dll"; }
        }

        /// <summary>
        /// Bool view of the AUTOMS flag, declared with default "N". Both accessors fetch the
        /// definition through BxConfOptDefDict, so they rebuild it if it was emptied.
        /// </summary>
        public bool BOMAutoMilestone
        {
            get { return GetSettingBool(BxConfOptDefDict["AUTOMS"]); }
            set { SetSettingBool(BxConfOptDefDict["AUTOMS"], value); }
        }

        /// <summary>
        /// Bool view of SRFCC, declared with default "Y".
        /// </summary>
        public bool SRFClearCacheOnStart
        {
            get { return GetSettingBool(BxConfOptDefDict["SRFCC"]); }
            set { SetSettingBool(BxConfOptDefDict["SRFCC"], value); }
        }

        /// <summary>
        /// Int view of MRPDOLT; declared default 5.
        /// </summary>
        public int DefaultOutsourcingLeadTimeDays
        {
            get { return GetSettingInt(BxConfOptDefDict["MRPDOLT"]); }
            set { SetSettingInt(BxConfOptDefDict["MRPDOLT"], value); }
        }

        /// <summary>
        /// Bool view of PDCUDS, declared with default "Y".
        /// </summary>
        public bool PDCUseDirectStateOption
        {
            get { return GetSettingBool(BxConfOptDefDict["PDCUDS"]); }
            set { SetSettingBool(BxConfOptDefDict["PDCUDS"], value); }
        }

        /// <summary>
        /// Bool view of PDCUND; independent of PDCUndoOnlyNoTransaction in this class.
        /// </summary>
        public bool PDCAllowUndo
        {
            get { return GetSettingBool(BxConfOptDefDict["PDCUND"]); }
            set { SetSettingBool(BxConfOptDefDict["PDCUND"], value); }
        }

        /// <summary>
        /// Bool view of PDCUNT, declared with default "N".
        /// </summary>
        public bool PDCUndoOnlyNoTransaction
        {
            get { return GetSettingBool(BxConfOptDefDict["PDCUNT"]); }
            set { SetSettingBool(BxConfOptDefDict["PDCUNT"], value); }
        }

        /// <summary>
        /// String view of BXDBV, an AlphaNumeric option with an empty default.
        /// </summary>
        public string BxPPSDatabaseVersion
        {
            get { return GetSettingString(BxConfOptDefDict["BXDBV"]); }
            set { SetSettingString(BxConfOptDefDict["BXDBV"], value); }
        }

        /// <summary>
        /// Int view of MALSBD; declared default 40.
        /// </summary>
        public int MRPAlloc_SeekBackMaxDays
        {
            get { return GetSettingInt(BxConfOptDefDict["MALSBD"]); }
            set { SetSettingInt(BxConfOptDefDict["MALSBD"], value); }
        }

        /// <summary>
        /// Int view of MALSFDD; declared default 35.
        /// </summary>
        public int MRPAlloc_SeekForwardFromDueMaxDays
        {
            get { return GetSettingInt(BxConfOptDefDict["MALSFDD"]); }
            set { SetSettingInt(BxConfOptDefDict["MALSFDD"], value); }
        }

        /// <summary>
        /// Double view of the Float option MALPOSFC; declared default 0.2.
        /// </summary>
        public double MRPAlloc_ProdOrderSafeCompletionFactor
        {
            get { return GetSettingDouble(BxConfOptDefDict["MALPOSFC"]); }
            set { SetSettingDouble(BxConfOptDefDict["MALPOSFC"], value); }
        }

        /// <summary>
        /// Double view of the Float option MALEAFNH; declared default 1.0.
        /// </summary>
        public double MRPAlloc_EarliestAllocationFromNowHours
        {
            get { return GetSettingDouble(BxConfOptDefDict["MALEAFNH"]); }
            set { SetSettingDouble(BxConfOptDefDict["MALEAFNH"], value); }
        }

        /// <summary>
        /// Double view of PDCTGPT; declared default 1.0.
        /// </summary>
        public double PDC_TooGoodPerformanceThreshold
        {
            get { return GetSettingDouble(BxConfOptDefDict["PDCTGPT"]); }
            set { SetSettingDouble(BxConfOptDefDict["PDCTGPT"], value); }
        }

        /// <summary>
        /// Double view of PDCTBPT; declared default 1.0.
        /// </summary>
        public double PDC_TooBadPerformanceThreshold
        {
            get { return GetSettingDouble(BxConfOptDefDict["PDCTBPT"]); }
            set { SetSettingDouble(BxConfOptDefDict["PDCTBPT"], value); }
        }

        /// <summary>
        /// Bool view of PDCBRDR, declared with default "N".
        /// </summary>
        public bool PDC_BookDurationInBreakBookings
        {
            get { return GetSettingBool(BxConfOptDefDict["PDCBRDR"]); }
            set { SetSettingBool(BxConfOptDefDict["PDCBRDR"], value); }
        }

        /// <summary>
        /// Bool view of MRPSVDD, declared with default "N".
        /// </summary>
        public bool MRP_ShowVisualDebugDialog
        {
            get { return GetSettingBool(BxConfOptDefDict["MRPSVDD"]); }
            set { SetSettingBool(BxConfOptDefDict["MRPSVDD"], value); }
        }

        /// <summary>
        /// Bool view of MRPINAO, declared with default "N".
        /// </summary>
        public bool MRP_IgnoreNonApprovedOrders
        {
            get { return GetSettingBool(BxConfOptDefDict["MRPINAO"]); }
            set { SetSettingBool(BxConfOptDefDict["MRPINAO"], value); }
        }

        /// <summary>
        /// Bool view of MARPOSCS, declared with default "N".
        /// </summary>
        public bool MRP_AllowReschedullingPOOnShiftPlanShrunk
        {
            get { return GetSettingBool(BxConfOptDefDict["MARPOSCS"]); }
            set { SetSettingBool(BxConfOptDefDict["MARPOSCS"], value); }
        }

        /// <summary>
        /// Decimal view of the Float option MRPFRGWT, read through GetSettingDecimal rather than
        /// GetSettingDouble; declared default 1.0.
        /// </summary>
        public decimal MRPAlloc_FragmentationWeight
        {
            get { return GetSettingDecimal(BxConfOptDefDict["MRPFRGWT"]); }
            set { SetSettingDecimal(BxConfOptDefDict["MRPFRGWT"], value); }
        }

        /// <summary>
        /// Decimal view of MRPDUEWT; declared default 1.0.
        /// </summary>
        public decimal MRPAlloc_DueDateWeight
        {
            get { return GetSettingDecimal(BxConfOptDefDict["MRPDUEWT"]); }
            set { SetSettingDecimal(BxConfOptDefDict["MRPDUEWT"], value); }
        }

        /// <summary>
        /// Decimal view of MRPTOTWT; declared default 1.0.
        /// </summary>
        public decimal MRPAlloc_TotalTimeWeight
        {
            get { return GetSettingDecimal(BxConfOptDefDict["MRPTOTWT"]); }
            set { SetSettingDecimal(BxConfOptDefDict["MRPTOTWT"], value); }
        }

        /// <summary>
        /// Decimal view of MRPTDG; declared default 0.0.
        /// </summary>
        public decimal MRPAlloc_TeardownGap
        {
            get { return GetSettingDecimal(BxConfOptDefDict["MRPTDG"]); }
            set { SetSettingDecimal(BxConfOptDefDict["MRPTDG"], value); }
        }

        /// <summary>
        /// Int view of MRPMDPWC; declared default 3600.
        /// </summary>
        public int MRPAlloc_MaxDelayForPreferredWorkCenter
        {
            get { return GetSettingInt(BxConfOptDefDict["MRPMDPWC"]); }
            set { SetSettingInt(BxConfOptDefDict["MRPMDPWC"], value); }
        }

        /// <summary>
        /// Bool view of MULDIM, declared with default "N".
        /// </summary>
        public bool MRPAlloc_UseMultiDimensionAllocation
        {
            get { return GetSettingBool(BxConfOptDefDict["MULDIM"]); }
            set { SetSettingBool(BxConfOptDefDict["MULDIM"], value); }
        }

        /// <summary>
        /// Bool view of BXPPS008, which sits in the MRP group.
        /// </summary>
        public bool MRPAlloc_LeadTimeIsBackorderTime
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPPS008"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPPS008"], value); }
        }

        /// <summary>
        /// Bool view of PROSFOS, declared with default "N".
        /// </summary>
        public bool ProdOrder_SimlifiedOutsourcing
        {
            get { return GetSettingBool(BxConfOptDefDict["PROSFOS"]); }
            set { SetSettingBool(BxConfOptDefDict["PROSFOS"], value); }
        }

        /// <summary>
        /// Bool view of BXPMCCSO, declared with default "N".
        /// </summary>
        public bool MaCC_SeparatedOutsourcing
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPMCCSO"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPMCCSO"], value); }
        }

        /// <summary>
        /// Int view of CFGMAXGR; declared default 500.
        /// </summary>
        public int MaxGridRows
        {
            get { return GetSettingInt(BxConfOptDefDict["CFGMAXGR"]); }
            set { SetSettingInt(BxConfOptDefDict["CFGMAXGR"], value); }
        }

        /// <summary>
        /// Bool view of BXCTMUOM, one of the entries with a third flag of true.
        /// </summary>
        public bool OperationTimeUnitsInSecondsInDB
        {
            get { return GetSettingBool(BxConfOptDefDict["BXCTMUOM"]); }
            set { SetSettingBool(BxConfOptDefDict["BXCTMUOM"], value); }
        }

        /// <summary>
        /// Bool view of BXRMISTT, declared with default "Y".
        /// </summary>
        public bool RunMRPInSeparateThread
        {
            get { return GetSettingBool(BxConfOptDefDict["BXRMISTT"]); }
            set { SetSettingBool(BxConfOptDefDict["BXRMISTT"], value); }
        }

        /// <summary>
        /// Bool view of BXPPS001, declared with default "N".
        /// </summary>
        public bool ProdOrderRunAllocationInSeparateThread
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPPS001"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPPS001"], value); }
        }

        /// <summary>
        /// Int view of BXPVLSQL; declared default 600.
        /// </summary>
        public int ValidatorSQLTimeoutSeconds
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPVLSQL"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPVLSQL"], value); }
        }

        /// <summary>
        /// Int view of BXPPRSLM; declared default 65.
        /// </summary>
        public int ProdOrderRowSlowLimit
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPPRSLM"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPPRSLM"], value); }
        }

        /// <summary>
        /// Int view of BXPBMSLM; declared default 65.
        /// </summary>
        public int BoMRowSlowLimit
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPBMSLM"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPBMSLM"], value); }
        }

        /// <summary>
        /// Bool view of BXPUFFSA, declared with default "N".
        /// </summary>
        public bool UserDefinedFormattedSearchAuto
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPUFFSA"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPUFFSA"], value); }
        }

        /// <summary>
        /// Bool view of PDCSBEN, declared with default "N".
        /// </summary>
        public bool IsSerialBatchPDCEnabled
        {
            get { return GetSettingBool(BxConfOptDefDict["PDCSBEN"]); }
            set { SetSettingBool(BxConfOptDefDict["PDCSBEN"], value); }
        }
        /// <summary>
        /// Bool view of PDC800, declared with default "N".
        /// </summary>
        public bool IsPDCWizardFor800600Enabled
        {
            get { return GetSettingBool(BxConfOptDefDict["PDC800"]); }
            set { SetSettingBool(BxConfOptDefDict["PDC800"], value); }
        }
        /// <summary>
        /// Bool view of PDCHD, declared with default "N".
        /// </summary>
        public bool IsPDCWizardForHDEnabled
        {
            get { return GetSettingBool(BxConfOptDefDict["PDCHD"]); }
            set { SetSettingBool(BxConfOptDefDict["PDCHD"], value); }
        }

        /// <summary>
        /// Bool view of MTOODCH, declared with default "N".
        /// </summary>
        public bool AllowMTOOrderTypeChange
        {
            get { return GetSettingBool(BxConfOptDefDict["MTOODCH"]); }
            set { SetSettingBool(BxConfOptDefDict["MTOODCH"], value); }
        }

        /// <summary>
        /// Bool view of MRPSKMTO, which is filed in the MTO group.
        /// </summary>
        public bool SkipMTOFromNormalMRP
        {
            get { return GetSettingBool(BxConfOptDefDict["MRPSKMTO"]); }
            set { SetSettingBool(BxConfOptDefDict["MRPSKMTO"], value); }
        }

        /// <summary>
        /// Bool view of BXPPEVAL, declared with default "Y".
        /// </summary>
        public bool ExtraValidationAfterMassProdOrderCreate
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPPEVAL"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPPEVAL"], value); }
        }

        /// <summary>
        /// Int view of MTOERRLA; declared default 0.
        /// </summary>
        public int MTODelayLateErrorTreshold
        {
            get { return GetSettingInt(BxConfOptDefDict["MTOERRLA"]); }
            set { SetSettingInt(BxConfOptDefDict["MTOERRLA"], value); }
        }

        /// <summary>
        /// Int view of MTOERREA; declared default 30.
        /// </summary>
        public int MTODelayEarlyErrorTreshold
        {
            get { return GetSettingInt(BxConfOptDefDict["MTOERREA"]); }
            set { SetSettingInt(BxConfOptDefDict["MTOERREA"], value); }
        }

        /// <summary>
        /// Bool view of MTOSSTI, declared with default "N".
        /// </summary>
        public bool MTOShowStockInformation
        {
            get { return GetSettingBool(BxConfOptDefDict["MTOSSTI"]); }
            set { SetSettingBool(BxConfOptDefDict["MTOSSTI"], value); }
        }

        /// <summary>
        /// Bool view of MTOFPRD, declared with default "N".
        /// </summary>
        public bool MTOFromProduction
        {
            get { return GetSettingBool(BxConfOptDefDict["MTOFPRD"]); }
            set { SetSettingBool(BxConfOptDefDict["MTOFPRD"], value); }
        }

        /// <summary>
        /// Bool view of MTOAURO, declared with default "N".
        /// </summary>
        public bool MTOAutoRoll
        {
            get { return GetSettingBool(BxConfOptDefDict["MTOAURO"]); }
            set { SetSettingBool(BxConfOptDefDict["MTOAURO"], value); }
        }

        /// <summary>
        /// Bool view of MTOMEARL, stored separately from MTOMoveLatest.
        /// </summary>
        public bool MTOMoveEarliest
        {
            get { return GetSettingBool(BxConfOptDefDict["MTOMEARL"]); }
            set { SetSettingBool(BxConfOptDefDict["MTOMEARL"], value); }
        }

        /// <summary>
        /// Bool view of MTOMLAST, declared with default "N".
        /// </summary>
        public bool MTOMoveLatest
        {
            get { return GetSettingBool(BxConfOptDefDict["MTOMLAST"]); }
            set { SetSettingBool(BxConfOptDefDict["MTOMLAST"], value); }
        }

        /// <summary>
        /// Bool view of MTOAGRP, declared with default "N".
        /// </summary>
        public bool MTOAutoGroup
        {
            get { return GetSettingBool(BxConfOptDefDict["MTOAGRP"]); }
            set { SetSettingBool(BxConfOptDefDict["MTOAGRP"], value); }
        }

        /// <summary>
        /// Bool view of MRPEXRP, declared with default "N".
        /// </summary>
        public bool MRPExportResourcePlan
        {
            get { return GetSettingBool(BxConfOptDefDict["MRPEXRP"]); }
            set { SetSettingBool(BxConfOptDefDict["MRPEXRP"], value); }
        }

        /// <summary>
        /// Bool view of MTOAREC, declared with default "N".
        /// </summary>
        public bool MTOAdvRecommendation
        {
            get { return GetSettingBool(BxConfOptDefDict["MTOAREC"]); }
            set { SetSettingBool(BxConfOptDefDict["MTOAREC"], value); }
        }

        /// <summary>
        /// Int view of MTOQHO; declared default 90.
        /// </summary>
        public int MTOQuotationHorizon
        {
            get { return GetSettingInt(BxConfOptDefDict["MTOQHO"]); }
            set { SetSettingInt(BxConfOptDefDict["MTOQHO"], value); }
        }

        /// <summary>
        /// Enum view of the IntValidValues option SQSIMT; the stored value is an int and is
        /// converted in both directions.
        /// </summary>
        public BxPPSDataSet.VVMRPSimulationTypeEnum SQSimulationType
        {
            // Reads the int and maps it back through ToEnum. A value written by the setter
            // round-trips: setting Full stores ToInt(Full), the same int the declared default
            // holds.
            get { return BxPPSDataSet.VVMRPSimulationType.ToEnum(GetSettingInt(BxConfOptDefDict["SQSIMT"])); }
            set { SetSettingInt(BxConfOptDefDict["SQSIMT"], BxPPSDataSet.VVMRPSimulationType.ToInt(value)); }
        }

        /// <summary>
        /// Bool view of BXPRCSD, declared with default "N".
        /// </summary>
        public bool ProdOrderConsiderStartDate
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPRCSD"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPRCSD"], value); }
        }

        /// <summary>
        /// Int view of WCTDIAGW; declared default 0.
        /// </summary>
        public int TimeDiagramUnitWidth
        {
            get { return GetSettingInt(BxConfOptDefDict["WCTDIAGW"]); }
            set { SetSettingInt(BxConfOptDefDict["WCTDIAGW"], value); }
        }

        /// <summary>
        /// String view of ITMOPGRP, whose default is a localized text read when the dictionary is
        /// built.
        /// </summary>
        public string ItemGroupForOperation
        {
            get { return GetSettingString(BxConfOptDefDict["ITMOPGRP"]); }
            set { SetSettingString(BxConfOptDefDict["ITMOPGRP"], value); }
        }

        /// <summary>
        /// String view of ITMOPWH; declared default "01".
        /// </summary>
        public string DefaultWarehouseForOperationItem
        {
            get { return GetSettingString(BxConfOptDefDict["ITMOPWH"]); }
            set { SetSettingString(BxConfOptDefDict["ITMOPWH"], value); }
        }

        /// <summary>
        /// String view of ITMOPVLM; declared default "S".
        /// </summary>
        public string OperationItemValuationMethod
        {
            get { return GetSettingString(BxConfOptDefDict["ITMOPVLM"]); }
            set { SetSettingString(BxConfOptDefDict["ITMOPVLM"], value); }
        }

        /// <summary>
        /// String view of BOMREJWH; empty default.
        /// </summary>
        public string BoMRejectedWarehouse
        {
            get { return GetSettingString(BxConfOptDefDict["BOMREJWH"]); }
            set { SetSettingString(BxConfOptDefDict["BOMREJWH"], value); }
        }

        /// <summary>
        /// Enum view of DEFALLST, whose declared default is the int for FIFO.
        /// </summary>
        public BxPPSDataSet.VVAllocationStrategyEnum DefaultProdOrderAllocationStrategy
        {
            // Converts through VVAllocationStrategy in both directions, so the setter stores
            // ToInt(value) and the getter turns the stored int back into the enum.
            get { return BxPPSDataSet.VVAllocationStrategy.ToEnum(GetSettingInt(BxConfOptDefDict["DEFALLST"])); }
            set { SetSettingInt(BxConfOptDefDict["DEFALLST"], BxPPSDataSet.VVAllocationStrategy.ToInt(value)); }
        }

        /// <summary>
        /// Bool view of OPPPDC, declared with default "N".
        /// </summary>
        public bool UseOperationParamsForPDC
        {
            get { return GetSettingBool(BxConfOptDefDict["OPPPDC"]); }
            set { SetSettingBool(BxConfOptDefDict["OPPPDC"], value); }
        }

        /// <summary>
        /// Bool view of NIHQFO, declared with default "N".
        /// </summary>
        public bool NullIHQtyForOutsourcing
        {
            get { return GetSettingBool(BxConfOptDefDict["NIHQFO"]); }
            set { SetSettingBool(BxConfOptDefDict["NIHQFO"], value); }
        }

        /// <summary>
        /// Bool view of ACPPO, declared with default "Y".
        /// </summary>
        public bool AlwaysConsiderPlannedProductionOrders
        {
            get { return GetSettingBool(BxConfOptDefDict["ACPPO"]); }
            set { SetSettingBool(BxConfOptDefDict["ACPPO"], value); }
        }

        /// <summary>
        /// Bool view of DRPOAU, declared with default "N".
        /// </summary>
        public bool DontReloadProductionOrderAfterAddOrUpdate
        {
            get { return GetSettingBool(BxConfOptDefDict["DRPOAU"]); }
            set { SetSettingBool(BxConfOptDefDict["DRPOAU"], value); }
        }

        /// <summary>
        /// Bool view of IRAA, declared with default "N".
        /// </summary>
        public bool ImmediateReleaseAfterAdd
        {
            get { return GetSettingBool(BxConfOptDefDict["IRAA"]); }
            set { SetSettingBool(BxConfOptDefDict["IRAA"], value); }
        }

        /// <summary>
        /// String view of COCKUDF, returned unparsed.
        /// </summary>
        public string ProdOrderManagementCockpitUDFFilters
        {
            get { return GetSettingString(BxConfOptDefDict["COCKUDF"]); }
            set { SetSettingString(BxConfOptDefDict["COCKUDF"], value); }
        }

        /// <summary>
        /// Bool view of BXPPSRBP, declared with default "N".
        /// </summary>
        public bool PDCManagingRejectedBatchedPDCTransactions
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPPSRBP"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPPSRBP"], value); }
        }

        /// <summary>
        /// String view of BXPPSDWH; empty default.
        /// </summary>
        public string PDCManagingRejectedBatchedPDCTransactionsDefaultWarehouse
        {
            get { return GetSettingString(BxConfOptDefDict["BXPPSDWH"]); }
            set { SetSettingString(BxConfOptDefDict["BXPPSDWH"], value); }
        }

        /// <summary>
        /// String view of BXPPSDWB; empty default.
        /// </summary>
        public string PDCManagingRejectedBatchedPDCTransactionsDefaultBaseItemWarehouse
        {
            get { return GetSettingString(BxConfOptDefDict["BXPPSDWB"]); }
            set { SetSettingString(BxConfOptDefDict["BXPPSDWB"], value); }
        }

        /// <summary>
        /// Reads BXPPS002, the first of the four document-series codes.
        /// </summary>
        public string DocSeries_GoodsIssue
        {
            get { return GetSettingString(BxConfOptDefDict["BXPPS002"]); }
            set { SetSettingString(BxConfOptDefDict["BXPPS002"], value); }
        }

        /// <summary>
        /// Reads BXPPS005, although it is declared second here.
        /// </summary>
        public string DocSeries_GoodsReceipt
        {
            get { return GetSettingString(BxConfOptDefDict["BXPPS005"]); }
            set { SetSettingString(BxConfOptDefDict["BXPPS005"], value); }
        }

        /// <summary>
        /// Reads BXPPS004.
        /// </summary>
        public string DocSeries_IssueForProduction
        {
            get { return GetSettingString(BxConfOptDefDict["BXPPS004"]); }
            set { SetSettingString(BxConfOptDefDict["BXPPS004"], value); }
        }

        /// <summary>
        /// Reads BXPPS003.
        /// </summary>
        public string DocSeries_ReceiptFromProduction
        {
            get { return GetSettingString(BxConfOptDefDict["BXPPS003"]); }
            set { SetSettingString(BxConfOptDefDict["BXPPS003"], value); }
        }

        /// <summary>
        /// Bool view of BXPCPF, declared with default "N".
        /// </summary>
        public bool PreliminaryFeatures
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPCPF"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPCPF"], value); }
        }

        /// <summary>
        /// String view of PLFNPIFB; empty default.
        /// </summary>
        public string PriceListForNonPerpetualInventoryBuy
        {
            get { return GetSettingString(BxConfOptDefDict["PLFNPIFB"]); }
            set { SetSettingString(BxConfOptDefDict["PLFNPIFB"], value); }
        }

        /// <summary>
        /// String view of PLFNPIFM; empty default.
        /// </summary>
        public string PriceListForNonPerpetualInventoryMake
        {
            get { return GetSettingString(BxConfOptDefDict["PLFNPIFM"]); }
            set { SetSettingString(BxConfOptDefDict["PLFNPIFM"], value); }
        }

        /// <summary>
        /// String view of ECCFL; empty default.
        /// </summary>
        public string EmployeeCodeField
        {
            get { return GetSettingString(BxConfOptDefDict["ECCFL"]); }
            set { SetSettingString(BxConfOptDefDict["ECCFL"], value); }
        }

        /// <summary>
        /// String view of DAMDL; empty default.
        /// </summary>
        public string DefaultAttendanceModel
        {
            get { return GetSettingString(BxConfOptDefDict["DAMDL"]); }
            set { SetSettingString(BxConfOptDefDict["DAMDL"], value); }
        }

        /// <summary>
        /// Int view of BXMAWDL; declared default 90.
        /// </summary>
        public int MRP_AllocationWindowDefLength
        {
            get { return GetSettingInt(BxConfOptDefDict["BXMAWDL"]); }
            set { SetSettingInt(BxConfOptDefDict["BXMAWDL"], value); }
        }

        /// <summary>
        /// String view of BXTCDL, which is declared as IntValidValues with default "en" but is read
        /// and written here as a string.
        /// </summary>
        public string DefaultLanguage
        {
            get { return GetSettingString(BxConfOptDefDict["BXTCDL"]); }
            set { SetSettingString(BxConfOptDefDict["BXTCDL"], value); }
        }

        /// <summary>
        /// Bool view of BXTCEUDL, declared with default "Y".
        /// </summary>
        public bool EnableUserDependentLanguage
        {
            get { return GetSettingBool(BxConfOptDefDict["BXTCEUDL"]); }
            set { SetSettingBool(BxConfOptDefDict["BXTCEUDL"], value); }
        }

        /// <summary>
        /// Bool view of BXPPS009, which carries a third flag of true.
        /// </summary>
        public bool TransactionNotificationProceduresInstalled
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPPS009"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPPS009"], value); }
        }

        /// <summary>
        /// Bool view of BXPRFLOM, declared with default "N".
        /// </summary>
        public bool TCPTMMandatoryReasonOnLoggingOut
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPRFLOM"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPRFLOM"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCMIO, declared with default "Y".
        /// </summary>
        public bool TCPTMEnforceInOutBookings
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCMIO"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCMIO"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCSBE, declared with default "Y".
        /// </summary>
        public bool TCPDCSetupBookingsEnabled
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCSBE"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCSBE"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCPSO, declared with default "Y".
        /// </summary>
        public bool TCPDCPlannedSetupsOnly
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCPSO"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCPSO"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCCUQ, declared with default "Y".
        /// </summary>
        public bool TCPDCCustomValidationUserQueriesEnabled
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCCUQ"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCCUQ"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCMWS, declared with default "Y".
        /// </summary>
        public bool TCPDCModifiableWorkCenterUponStartSetupJob
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCMWS"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCMWS"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCEPS, declared with default "N".
        /// </summary>
        public bool TCPDCEnforcePlannedSetups
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCEPS"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCEPS"], value); }
        }

        /// <summary>
        /// String view of BXTCCDIR, the ExistingDirectory option.
        /// </summary>
        public string TCCustomizationFolder
        {
            get { return GetSettingString(BxConfOptDefDict["BXTCCDIR"]); }
            set { SetSettingString(BxConfOptDefDict["BXTCCDIR"], value); }
        }

        /// <summary>
        /// Bool view of BXAGOPPO, declared with default false.
        /// </summary>
        public bool AutomaticGenerationOfOutsourcingPurchaseOrdersOnProductionOrderReleaseFromRecommendation
        {
            get { return GetSettingBool(BxConfOptDefDict["BXAGOPPO"]); }
            set { SetSettingBool(BxConfOptDefDict["BXAGOPPO"], value); }
        }

        /// <summary>
        /// String view of BXPPSPRC; empty default.
        /// </summary>
        public string PDCManagingRejectedBatchedPDCTransactionsProfitCenter
        {
            get { return GetSettingString(BxConfOptDefDict["BXPPSPRC"]); }
            set { SetSettingString(BxConfOptDefDict["BXPPSPRC"], value); }
        }
        /// <summary>
        /// Bool view of BXPPSRSP, declared with default "N".
        /// </summary>
        public bool ResetShrinkedProdOrderScrollBarState
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPPSRSP"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPPSRSP"], value); }
        }

        /// <summary>
        /// String view of BXPPSACC; empty default.
        /// </summary>
        public string PDCManagingRejectedBatchedPDCTransactionsAccountCode
        {
            get { return GetSettingString(BxConfOptDefDict["BXPPSACC"]); }
            set { SetSettingString(BxConfOptDefDict["BXPPSACC"], value); }
        }

        /// <summary>
        /// Bool view of BXPTMEAC, declared with default false.
        /// </summary>
        public bool TCPTMEnableAutomaticEntryCorrection
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTMEAC"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTMEAC"], value); }
        }

        /// <summary>
        /// Int view of BXPTMACI; declared default 750.
        /// </summary>
        public int TCPTMAutomaticEntryCorrectionInterval
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPTMACI"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPTMACI"], value); }
        }

        /// <summary>
        /// Int view of BXPTMACD; declared default 480.
        /// </summary>
        public int TCPTMAutomaticEntryCorrectionDuration
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPTMACD"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPTMACD"], value); }
        }

        /// <summary>
        /// Bool view of BXPTMDLP, declared with default false.
        /// </summary>
        public bool TCPTMDisableLeaveOnPendingOperations
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTMDLP"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTMDLP"], value); }
        }
        /// <summary>
        /// Bool view of BXPTMSOT, declared with default false.
        /// </summary>
        public bool TCPTMShowOriginalTimeOnLastAction
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTMSOT"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTMSOT"], value); }
        }

        /// <summary>
        /// Bool view of BXPWDLMA, declared with default false.
        /// </summary>
        public bool UseAllocationWindowDefLengthForMaterialAccountDate
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPWDLMA"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPWDLMA"], value); }
        }

        /// <summary>
        /// Bool view of BXPIOJRR, declared with default false.
        /// </summary>
        public bool IncludeOutsourceOperationsInJobRequirementsReport
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPIOJRR"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPIOJRR"], value); }
        }

        /// <summary>
        /// Bool view of BXPUPOLP, declared with default false.
        /// </summary>
        public bool UseProductionOrderDocEntryAndLineForPDC
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPUPOLP"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPUPOLP"], value); }
        }

        /// <summary>
        /// Bool view of BXPUPLW, the companion of BXPUPOLP.
        /// </summary>
        public bool UseProductionOrderDocEntryAndLineForPDCNoWorkCenterChange
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPUPLW"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPUPLW"], value); }
        }

        /// <summary>
        /// String view of BXJSCPO, the entry with literal English texts.
        /// </summary>
        public string JobSchedulingControlPanelOptions
        {
            get { return GetSettingString(BxConfOptDefDict["BXJSCPO"]); }
            set { SetSettingString(BxConfOptDefDict["BXJSCPO"], value); }
        }

        /// <summary>
        /// Bool view of BXMACCCD, declared with default "Y".
        /// </summary>
        public bool MaCCCollectCalculationDetails
        {
            get { return GetSettingBool(BxConfOptDefDict["BXMACCCD"]); }
            set { SetSettingBool(BxConfOptDefDict["BXMACCCD"], value); }
        }

        /// <summary>
        /// Bool view of BXPOMC, declared with default "N".
        /// </summary>
        public bool ProdOrderUseMissingCapacityReport
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPOMC"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPOMC"], value); }
        }

        /// <summary>
        /// Bool view of BXBXMRP, declared with default "Y".
        /// </summary>
        public bool UseBXMRP
        {
            get { return GetSettingBool(BxConfOptDefDict["BXBXMRP"]); }
            set { SetSettingBool(BxConfOptDefDict["BXBXMRP"], value); }
        }

        /// <summary>
        /// Bool view of BXPSJQP, declared with default "N".
        /// </summary>
        public bool StickyJobQuantitiesPage
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPSJQP"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPSJQP"], value); }
        }
        /// <summary>
        /// Bool view of PDCELM, which belongs to the ThinClient2 group.
        /// </summary>
        public bool PDCEnableLegacyMode
        {
            get { return GetSettingBool(BxConfOptDefDict["PDCELM"]); }
            set { SetSettingBool(BxConfOptDefDict["PDCELM"], value); }
        }

        /// <summary>
        /// String view of BXPBTVCC, returned unparsed.
        /// </summary>
        public string BoMTreeViewCustomColumns
        {
            get { return GetSettingString(BxConfOptDefDict["BXPBTVCC"]); }
            set { SetSettingString(BxConfOptDefDict["BXPBTVCC"], value); }
        }

        /// <summary>
        /// String view of BXPFPBM; default string.Empty.
        /// </summary>
        public string FPBaseMaterialItemGroup
        {
            get { return GetSettingString(BxConfOptDefDict["BXPFPBM"]); }
            set { SetSettingString(BxConfOptDefDict["BXPFPBM"], value); }
        }

        /// <summary>
        /// String view of BXPFPCO; default string.Empty.
        /// </summary>
        public string FPComponentItemGroup
        {
            get { return GetSettingString(BxConfOptDefDict["BXPFPCO"]); }
            set { SetSettingString(BxConfOptDefDict["BXPFPCO"], value); }
        }

        /// <summary>
        /// String view of BXPFPMP; default string.Empty.
        /// </summary>
        public string FPMainProductItemGroup
        {
            get { return GetSettingString(BxConfOptDefDict["BXPFPMP"]); }
            set { SetSettingString(BxConfOptDefDict["BXPFPMP"], value); }
        }

        /// <summary>
        /// Bool view of BXPSCUSR, declared with default "N".
        /// </summary>
        public bool SalesCalcUseSchemasInRecursiveBoMs
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPSCUSR"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPSCUSR"], value); }
        }

        /// <summary>
        /// Bool view of BXPSCTCV, declared with default "N".
        /// </summary>
        public bool SalesCalcTraceCalculatedValues
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPSCTCV"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPSCTCV"], value); }
        }

        /// <summary>
        /// Bool view of BXPSCOCQ, declared with default "N".
        /// </summary>
        public bool SalesCalcOverwriteCalculationBaseQuantityInSubBoMs
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPSCOCQ"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPSCOCQ"], value); }
        }

        /// <summary>
        /// String view of BXFPDPSP; declared default "NORM".
        /// </summary>
        public string ShiftPlanForDailyProductionPlan
        {
            get { return GetSettingString(BxConfOptDefDict["BXFPDPSP"]); }
            set { SetSettingString(BxConfOptDefDict["BXFPDPSP"], value); }
        }

        /// <summary>
        /// Decimal view of the Float option BXFPDPWH; declared default 8.
        /// </summary>
        public decimal WorkingHoursForDailyProductionPlan
        {
            get { return GetSettingDecimal(BxConfOptDefDict["BXFPDPWH"]); }
            set { SetSettingDecimal(BxConfOptDefDict["BXFPDPWH"], value); }
        }

        /// <summary>
        /// Decimal view of the Float option BXFPWHC; declared default 28.
        /// </summary>
        public decimal WorkingHoursForCooking
        {
            get { return GetSettingDecimal(BxConfOptDefDict["BXFPWHC"]); }
            set { SetSettingDecimal(BxConfOptDefDict["BXFPWHC"], value); }
        }

        /// <summary>
        /// DateTime view of BXPPDCDA; declared default BxCoreUtility.NULL_Date.
        /// </summary>
        public DateTime PDCDeleteAllocationDate
        {
            get { return GetSettingDate(BxConfOptDefDict["BXPPDCDA"]); }
            set { SetSettingDate(BxConfOptDefDict["BXPPDCDA"], value); }
        }

        public bool TCPDCUseServiceBroker
        {
            get { return GetSettingBool(BxConfOptDefDict["BXTCUSVB"]); }
            set { SetSettingBool(BxConfOptDefDict["BXTCUSVB"], value); }
        }

        public string TCPDCServiceBrokerURLBase
        {
            get { return GetSettingString(BxConfOptDefDict["BXTCPDCU"]); }
            set { SetSettingString(BxConfOptDefDict["BXTCPDCU"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCWMB, declared with default "N".
        /// </summary>
        public bool TCPDCWorkerCanModifyBookings
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCWMB"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCWMB"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCAMB, declared with default "N".
        /// </summary>
        public bool TCPDCApproverCanModifyBookings
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCAMB"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCAMB"], value); }
        }

        /// <summary>
        /// Int view of BXPTCITM; declared default 30.
        /// </summary>
        public int TCPDCGlobalIdleTimeout
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPTCITM"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPTCITM"], value); }
        }

        /// <summary>
        /// Int view of BXPTCSTM; declared default 0.
        /// </summary>
        public int TCPDCGlobalScreenTimeout
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPTCSTM"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPTCSTM"], value); }
        }
        /// <summary>
        /// String view of BXPTCAPR; empty default.
        /// </summary>
        public string TCPDCEmployeeApproverRole
        {
            get { return GetSettingString(BxConfOptDefDict["BXPTCAPR"]); }
            set { SetSettingString(BxConfOptDefDict["BXPTCAPR"], value); }
        }

        /// <summary>
        /// String view of BXPTCWMR; empty default.
        /// </summary>
        public string TCWMRole
        {
            get { return GetSettingString(BxConfOptDefDict["BXPTCWMR"]); }
            set { SetSettingString(BxConfOptDefDict["BXPTCWMR"], value); }
        }

        /// <summary>
        /// String view of BXPTCQCR; empty default.
        /// </summary>
        public string TCQCRole
        {
            get { return GetSettingString(BxConfOptDefDict["BXPTCQCR"]); }
            set { SetSettingString(BxConfOptDefDict["BXPTCQCR"], value); }
        }

        /// <summary>
        /// Bool view of BXPFPMOD, the Food group's main flag.
        /// </summary>
        public bool FoodModuleEnable
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPFPMOD"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPFPMOD"], value); }
        }

        /// <summary>
        /// String view of BXPPS012, returned unparsed.
        /// </summary>
        public string FlexProdDailyPlanGridExtraColumns
        {
            get { return GetSettingString(BxConfOptDefDict["BXPPS012"]); }
            set { SetSettingString(BxConfOptDefDict["BXPPS012"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCSMQ, declared with default "N".
        /// </summary>
        public bool TCPDCSkipMaterialQuantitiesScreen
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCSMQ"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCSMQ"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCSPQ, declared with default "N".
        /// </summary>
        public bool TCPDCSkipProductQuantitiesScreen
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCSPQ"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCSPQ"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCSMS, declared with default "N".
        /// </summary>
        public bool TCPDCSkipMaterialSerialBatchQuantitiesScreen
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCSMS"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCSMS"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCSPS, declared with default "N".
        /// </summary>
        public bool TCPDCSkipProductSerialBatchQuantitiesScreen
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCSPS"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCSPS"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCPFM, declared with default "Y".
        /// </summary>
        public bool TCPDCPreFillPlannedMaterialQuantities
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCPFM"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCPFM"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCPFP, declared with default "Y".
        /// </summary>
        public bool TCPDCPreFillPlannedByProductQuantities
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCPFP"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCPFP"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCPFB, declared with default "N".
        /// </summary>
        public bool TCPDCPreFillBinLocationAvailableQuantities
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCPFB"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCPFB"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCLOU, declared with default "Y".
        /// </summary>
        public bool TCPDCLogoutAfterBooking
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCLOU"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCLOU"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCEPB, declared with default "N".
        /// </summary>
        public bool TCPDCEnablePartialBookAndStay
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCEPB"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCEPB"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCEPD, declared with default "Y".
        /// </summary>
        public bool TCEnablePDC
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCEPD"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCEPD"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCEPT, declared with default "Y".
        /// </summary>
        public bool TCEnablePTM
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCEPT"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCEPT"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCEQC, declared with default "Y".
        /// </summary>
        public bool TCEnableQC
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCEQC"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCEQC"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCEWM, declared with default "Y".
        /// </summary>
        public bool TCEnableWM
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCEWM"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCEWM"], value); }
        }

        /// <summary>
        /// Bool view of BXPCMFAC, declared with default "N".
        /// </summary>
        public bool CompatibilityModeForActiveXComponents
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPCMFAC"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPCMFAC"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCCIM, declared with default "N".
        /// </summary>
        public bool TCCanInsertNewMaterialsIntoPO
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCCIM"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCCIM"], value); }
        }

        /// <summary>
        /// Bool view of TCPDCLPP, declared with default false.
        /// </summary>
        public bool TCPDCLoginIsPasswordProtected
        {
            get { return GetSettingBool(BxConfOptDefDict["TCPDCLPP"]); }
            set { SetSettingBool(BxConfOptDefDict["TCPDCLPP"], value); }
        }

        /// <summary>
        /// Bool view of TCPDCOJR, declared with default "N".
        /// </summary>
        public bool TCPDCOnlyJobsOnRunningJobs
        {
            get { return GetSettingBool(BxConfOptDefDict["TCPDCOJR"]); }
            set { SetSettingBool(BxConfOptDefDict["TCPDCOJR"], value); }
        }

        /// <summary>
        /// Bool view of BXLSTPDC, declared with default false.
        /// </summary>
        public bool EnableLostAllocationsInPDCShopFloorWizard
        {
            get { return GetSettingBool(BxConfOptDefDict["BXLSTPDC"]); }
            set { SetSettingBool(BxConfOptDefDict["BXLSTPDC"], value); }
        }

        /// <summary>
        /// Bool view of BXPOOEIR, whose definition sits among the MRP entries near the top.
        /// </summary>
        public bool ProductionOrderOperationEditableIfHasBookings
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPOOEIR"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPOOEIR"], value); }
        }

        /// <summary>
        /// Int view of BXPDCPIT; declared default 30.
        /// </summary>
        public int PDCProcessorIntervalTime
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPDCPIT"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPDCPIT"], value); }
        }

        /// <summary>
        /// Bool view of BXPFRIP; its name differs from that option's label member, so find it by
        /// code.
        /// </summary>
        public bool ForceReallocationIFStrategyChanged
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPFRIP"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPFRIP"], value); }
        }

        /// <summary>
        /// String view of SRMAC; empty default.
        /// </summary>
        public string ScheduledReallocatorMachine
        {
            get { return GetSettingString(BxConfOptDefDict["SRMAC"]); }
            set { SetSettingString(BxConfOptDefDict["SRMAC"], value); }
        }

        /// <summary>
        /// String view of SRTMS, returned without parsing.
        /// </summary>
        public string ScheduledReallocatorTimes
        {
            get { return GetSettingString(BxConfOptDefDict["SRTMS"]); }
            set { SetSettingString(BxConfOptDefDict["SRTMS"], value); }
        }

        /// <summary>
        /// String view of SRRCP; empty default.
        /// </summary>
        public string ScheduledReallocatorRecipient
        {
            get { return GetSettingString(BxConfOptDefDict["SRRCP"]); }
            set { SetSettingString(BxConfOptDefDict["SRRCP"], value); }
        }

        /// <summary>
        /// String view of SRQRY, returned without parsing.
        /// </summary>
        public string ScheduledReallocatorQuery
        {
            get { return GetSettingString(BxConfOptDefDict["SRQRY"]); }
            set { SetSettingString(BxConfOptDefDict["SRQRY"], value); }
        }

        /// <summary>
        /// String view of SRLST, stored as AlphaNumeric rather than Date.
        /// </summary>
        public string ScheduledReallocatorLastExecution
        {
            get { return GetSettingString(BxConfOptDefDict["SRLST"]); }
            set { SetSettingString(BxConfOptDefDict["SRLST"], value); }
        }

        /// <summary>
        /// Int view of BXPJSMD; declared default 7.
        /// </summary>
        public int JSCPAlignMaxDays
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPJSMD"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPJSMD"], value); }
        }

        /// <summary>
        /// Int view of BXPJSGM; declared default 240.
        /// </summary>
        public int JSCPAlignGapMinutes
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPJSGM"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPJSGM"], value); }
        }

        /// <summary>
        /// Enum view of PDCOBP, whose declared default is the int for Approval.
        /// </summary>
        public BxPPSDataSet.VVOverbookingPermissionEnum PDCOverbookingPermission
        {
            // ToEnum turns the stored int back into the enum, and the setter below stores
            // ToInt(value), so each value written this way reads back unchanged.
            get { return BxPPSDataSet.VVOverbookingPermission.ToEnum(GetSettingInt(BxConfOptDefDict["PDCOBP"])); }
            set { SetSettingInt(BxConfOptDefDict["PDCOBP"], BxPPSDataSet.VVOverbookingPermission.ToInt(value)); }
        }

        /// <summary>
        /// String view of ROSBIC; empty default.
        /// </summary>
        public string ReworkOrderSpecialBoMItemCode
        {
            get { return GetSettingString(BxConfOptDefDict["ROSBIC"]); }
            set { SetSettingString(BxConfOptDefDict["ROSBIC"], value); }
        }

        /// <summary>
        /// Int view of BXPCQIP; declared default 0.
        /// </summary>
        public int CSQuoteItemPropertyNumber
        {
            get { return GetSettingInt(BxConfOptDefDict["BXPCQIP"]); }
            set { SetSettingInt(BxConfOptDefDict["BXPCQIP"], value); }
        }

        /// <summary>
        /// Bool view of BXPTCFEB, declared with default "N".
        /// </summary>
        public bool PDCForceEnterProductSerialBatchQuantities
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCFEB"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCFEB"], value); }
        }
        /// <summary>
        /// Bool view of BXPTCFMB, declared with default "Y".
        /// </summary>
        public bool PDCForceEnterMaterialSerialBatchQuantities
        {
            get { return GetSettingBool(BxConfOptDefDict["BXPTCFMB"]); }
            set { SetSettingBool(BxConfOptDefDict["BXPTCFMB"], value); }
        }

        /// <summary>
        /// String view of BXP3PSLR, an Other-tab entry with a third flag of true.
        /// </summary>
        public string ThirdPartySchedulerLastRead
        {
            get { return GetSettingString(BxConfOptDefDict["BXP3PSLR"]); }
            set { SetSettingString(BxConfOptDefDict["BXP3PSLR"], value); }
        }

        /// <summary>
        /// String view of BXP3PSLW, the write-side partner of BXP3PSLR.
        /// </summary>
        public string ThirdPartySchedulerLastWrite
        {
            get { return GetSettingString(BxConfOptDefDict["BXP3PSLW"]); }
            set { SetSettingString(BxConfOptDefDict["BXP3PSLW"], value); }
        }

        /// <summary>
        /// Constant identifier equal to the class name; it does not depend on any option.
        /// </summary>
        public string ServiceName
        {
            get { return "BxPPSConfigService"; }
        }

    }
}
