/*
 * Holds the state and output of one MRP calculation: a progress log of stage-tagged entries, an
 * error log table, a missing-capacity list, a debug trace and a lazily built simulation result
 * dataset. Callers advance stages with IncrementStage and write entries through the Log and
 * LogInsert overloads, which all end in one list whose order is kept. GenerateDataset then copies
 * the resource plan, company details, run parameters, error rows and log entries into a fresh
 * DataSet. The nested AllocationLogger turns allocation events for production order tree nodes
 * into localized log lines at fixed levels, and it keeps its own list of strategy starts and
 * errors per order. Parameters must be set before GenerateDataset runs, because the summary record
 * reads them directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BxLib;
using BxLibCore;

using BxPPSDataSets;
using BxPPSLocalization;
using BxPPSDataSets.DataObjects;

using BxPPS_BLL;
using BxPPSBLLModules;

using BxPPSDALModules;

using ValmeTor.BusinessServiceFramework.MRP.MRPCoreDebug;

namespace ValmeTor.BusinessServiceFramework.MRP {
    /// <summary>
    /// One instance serves one run. ResetStage and NullifySimulationDataSet clear parts of it,
    /// while the log, error log and counters keep growing until a new instance is made.
    /// </summary>
    public class BxPPSMRPStatistics {
        #region fields
        #region MRP Parameter names
        /// <summary>
        /// Names both the empty DataSet made by the constructor and the one rebuilt on each
        /// GenerateDataset call.
        /// </summary>
        public const string DatasetName = "Statistics";
        public const string ParameterTableName = "Parameters";
        public const string LogTableName = "Log";
        public const string COL_DateNow = "DateNow";
        public const string COL_FromDate = "FromDate";
        public const string COL_ToDate = "ToDate";
        public const string COL_FromItem = "FromItem";
        public const string COL_ToItem = "ToItem";
        public const string COL_UseHolidays = "UseHolidays";
        public const string COL_UseMinimalStock = "UseMinimalStock";
        public const string COL_UseProductionOrderPlanned = "UseProdOrdPlanned";
        public const string COL_UseProductionOrderReleased = "UseProdOrdReleased";
        public const string COL_UsePurchaseOrder = "UsePurchaseOrder";
        public const string COL_UseSalesOrder = "UseSalesOrder";
        public const string COL_UseStock = "UseStock";
        public const string COL_ShowLog = "ShowLog";
        public const string COL_Stage = "Stage";
        public const string COL_LogDate = "LogDate";
        public const string COL_Log = "Log";
        #endregion
        public BxPPSDataSets.BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable RecommendationRelations;
        public BxPPSDataSets.BxPPSDataSet.OrderRecommendationDataTable RecommendationsTable;

        /// <summary>
        /// Resource plan rows set through ResPlanDataTable; null until then. GenerateDataset clones
        /// each row into its own table and copies nothing while this is null.
        /// </summary>
        private List<BxPPSDataSet.MRPResourcePlanRow> myResPlanDataTable;
        private MRPParameters myParameters;
        private System.Data.DataSet myDataset;
        /// <summary>
        /// Log entries in display order. The order matters because LogInsert can place an entry
        /// after an earlier one, and GenerateDataset numbers the output rows by position in this
        /// list.
        /// </summary>
        private List<BxPPSMRPLogItem> myLog;
        private BxIDIApplication myApplication;
        /// <summary>
        /// Stage stamped onto every new log item at creation. It cycles from None through Fourth
        /// and back to None via IncrementStage, or is set directly through Stage.
        /// </summary>
        private BxPPSMRPStage myStage;
        /// <summary>
        /// Fixed at construction; copied into ShowLogTrans of the summary parameters row and
        /// exposed through ProgressLog.
        /// </summary>
        private bool myProgressLog;
        public BxDictionary<string, string> ItemDescriptionsDict;

        private List<IMRPDebugItem> myMRPCoreDebugLog;
        public List<string> MRPCoreDebug_FullItemListSorted;
        public List<string> ItemListBase;
        public Set<string> ItemsHavingRecommendations;
        public List<BxPPSDataObjectSet.ProductionOrdersObjectRow> ProductionOrderListForMRP;

        // Simulation Data
        private BxPPSDataSets.BxPPSDataSet mySimulationResultsDataSet;

        /// <summary>
        /// Created on first read and again on the first read after NullifySimulationDataSet. The
        /// trace rows and the capacity, allocation and production order tables all come from
        /// whichever instance is current, so a reference taken before nulling keeps pointing at the
        /// old data.
        /// </summary>
        public BxPPSDataSets.BxPPSDataSet SimulationResultsDataSet {
            get {
                if (mySimulationResultsDataSet != null)
                    return mySimulationResultsDataSet;
                else
                    return mySimulationResultsDataSet = new BxPPSDataSets.BxPPSDataSet();
            }
        }
        public ValmeTor GUIForSpecialDebugging;

        /// <summary>
        /// The next read of SimulationResultsDataSet builds an empty dataset. The trace row counter
        /// is not reset here, so new trace codes continue from the last number used.
        /// </summary>
        public void NullifySimulationDataSet() {
            mySimulationResultsDataSet = null;
        }

        public bool SaveSimulationData = true;

        public bool DebugCalculations = false;
        /// <summary>
        /// When true, LogInsert puts the production order number and line in front of every message
        /// it stores.
        /// </summary>
        public bool IsMRPRun = false;
        #endregion

        /// <summary>
        /// Starts with empty logs, an empty missing-capacity list and an error table built from the
        /// shared schema. Parameters and the resource plan stay null until callers set them.
        /// </summary>
        public BxPPSMRPStatistics(BxIDIApplication application, bool progressLog) {
            myProgressLog = progressLog;
            myLog = new List<BxPPSMRPLogItem>();
            myMissingCapacity = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MissingCapacityReportObjectList();

            // Filled through ErrorLogAdd; GenerateDataset copies its rows into the output, so this
            // table keeps growing across calls.
            myErrorLog = BxPPSDataSets.BxPPSDataSet.Me.NewMRPErrorLogDataTable();
                

            myMRPCoreDebugLog = new List<IMRPDebugItem>();
            MRPCoreDebug_FullItemListSorted = new List<string>();
            ItemListBase = new List<string>();
            ItemsHavingRecommendations = new Set<string>();

            myParameters = null;

            myResPlanDataTable = null;
            myDataset = null;

            myApplication = application;

            // Leaves Dataset as an empty set named Statistics until GenerateDataset replaces it.
            myDataset = new System.Data.DataSet(DatasetName);

            // With the stage at None, the first IncrementStage moves to the value after None and
            // logs that stage's start.
            ResetStage();
        }

        #region Stages
        /// <summary>
        /// Sets the stage back to None without writing a log entry; entries logged afterwards carry
        /// None until the next increment.
        /// </summary>
        public void ResetStage() {
            myStage = BxPPSMRPStage.None;
        }

        /// <summary>
        /// Moves one step by integer value, so it relies on the stage values being consecutive
        /// integers up to Fourth. Past Fourth it wraps to None; for example Fourth becomes None
        /// with no message, and a following call logs the start of the first stage again.
        /// </summary>
        public void IncrementStage() {
            if (BxPPSMRPStage.Fourth == myStage)
                myStage = BxPPSMRPStage.None;
            else
                myStage = (BxPPSMRPStage)((int)myStage + 1);

            // Only a real stage logs its start; the wrap back to None stays silent.
            if (myStage != BxPPSMRPStage.None) {
                // The message gets the stage's integer value as text, not the enum name.
                Log(BxPPSLocalization.L.StageStartedFormat(((int)myStage).ToString()));
            }
        }

        public BxPPSMRPStage Stage {
            get { return myStage; }
            set { myStage = value; }
        }
        #endregion

        #region Logging

        #region History
        /// <summary>
        /// A plain entry with the current stage and no level, order or line. It does not pass
        /// through LogInsert, so the IsMRPRun prefix is not added.
        /// </summary>
        public void Log(string logString) {
            myLog.Add(new BxPPSMRPLogItem(myApplication, myStage, logString));
        }

        /// <summary>
        /// Appends at the end with no icon; the entry type falls back to MRP_CommonError through
        /// the six-argument LogInsert.
        /// </summary>
        public void Log(int logLevel, int prodOrderNumber, int prodOrderLine, string logString) {
            LogInsert(null, null, logLevel, prodOrderNumber, prodOrderLine, logString);
        }

        /// <summary>
        /// Same as the overload above but with an icon for the entry.
        /// </summary>
        public void Log(string icon, int logLevel, int prodOrderNumber, int prodOrderLine, string logString) {
            LogInsert(null, icon, logLevel, prodOrderNumber, prodOrderLine, logString);
        }

        /// <summary>
        /// Lets internal callers such as the allocation logger mark the entry with a specific error
        /// type.
        /// </summary>
        internal void Log(string icon, int logLevel, int prodOrderNumber, int prodOrderLine, string logString, BxPPSDataSet.VVMRPErrorEntryTypeEnum etype) {
            LogInsert(null, icon, logLevel, prodOrderNumber, prodOrderLine, logString, etype);
        }

        /// <summary>
        /// Uses MRP_CommonError as the entry type when the caller gives none.
        /// </summary>
        public void LogInsert(InsertPoint insertPoint, String icon, int logLevel, int prodOrderNumber, int prodOrderLine, string logString) {
            LogInsert(insertPoint, icon, logLevel, prodOrderNumber, prodOrderLine, logString, BxPPSDataSet.VVMRPErrorEntryTypeEnum.MRP_CommonError);
        }

        /// <summary>
        /// With a null insert point the entry is appended. Otherwise it goes right after the last
        /// occurrence of insertPoint.ItemBefore. If ItemBefore is null or no longer in the list,
        /// LastIndexOf returns -1, so the entry goes to the front. Several inserts at one point
        /// land in reverse order: with [A,B,C] and a point at B, inserting X1 gives [A,B,X1,C], and
        /// then X2 gives [A,B,X2,X1,C].
        /// </summary>
        public void LogInsert(InsertPoint insertPoint, String icon, int logLevel, int prodOrderNumber, int prodOrderLine, string logString, BxPPSDataSet.VVMRPErrorEntryTypeEnum etype) {
            // Outside an MRP run the message is stored exactly as given.
            if (IsMRPRun)
                logString = BxPPSLocalization.L.MRPLog_ProdOrderAndLinePrefixFormat(prodOrderNumber, prodOrderLine) + logString;

            BxPPSMRPLogItem newItem = new BxPPSMRPLogItem(myApplication, myStage, logString, logLevel, prodOrderNumber, prodOrderLine, icon, etype);
            if (insertPoint == null) {
                myLog.Add(newItem);
            } else {
                // LastIndexOf finds the latest matching entry, so a repeated ItemBefore anchors at
                // its last position.
                int indexOfAdded = myLog.LastIndexOf(insertPoint.ItemBefore) + 1;
                myLog.Insert(indexOfAdded, newItem);
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes by the caller also change what
        /// GenerateDataset writes out.
        /// </summary>
        public List<BxPPSMRPLogItem> GetAllLogEntries() {
            return myLog;
        }

        /// <summary>
        /// Marks the entry after which later entries go. This lets a summary line, written once its
        /// dates are known, appear ahead of the detail lines logged while computing them.
        /// </summary>
        public class InsertPoint {
            public BxPPSMRPLogItem ItemBefore;
            public InsertPoint(BxPPSMRPLogItem itemBefore) {
                this.ItemBefore = itemBefore;
            }
        }

        /// <summary>
        /// Captures the current last entry. When the log is empty the marker holds null, and
        /// inserts made with it go to the front of the list.
        /// </summary>
        internal InsertPoint GetLogInsertPoint() {
            return new InsertPoint(myLog.Count == 0 ? null : myLog[myLog.Count - 1]);
        }
        #endregion

        #endregion

        #region MRP Parameters
        /// <summary>
        /// Must be set before GenerateDataset or CreateMRPSummaryDetailsRecord is called, because
        /// both read its members without checking.
        /// </summary>
        public MRPParameters Parameters {
            get { return myParameters; }
            set { myParameters = value; }
        }
        #endregion

        #region MRP Data
        public System.Data.DataSet Dataset {
            get { return myDataset; }
            set { myDataset = value; }
        }

        /// <summary>
        /// Replaces Dataset with a new set on each call. It adds, in order, resource plan, company
        /// details, summary parameters, error log and summary log tables. clogo is passed to the
        /// company lookup only.
        /// </summary>
        public void GenerateDataset(string clogo)
        {
            myDataset = new System.Data.DataSet(DatasetName);

            BxPPSDataSets.BxPPSDataSet.MRPResourcePlanDataTable resPlanDataTable = BxPPSDataSets.BxPPSDataSet.Me.NewMRPResourcePlanDataTable();
            // Adds the nullable 20-character U_BXPRowVr column with display properties only when
            // the schema lacks it, since adding a second column with the same name would throw.
            if (!resPlanDataTable.Columns.Contains("U_BXPRowVr")) {
                System.Data.DataColumn gwap = new System.Data.DataColumn("U_BXPRowVr", typeof(string));
                gwap.MaxLength = 20; gwap.Caption = "Last Modif."; gwap.AllowDBNull = true;
                gwap.ExtendedProperties.Add("BXATTRID", "LastModification"); gwap.ExtendedProperties.Add("BXEDITSIZE", 20); gwap.ExtendedProperties.Add("BXCOLHEADDESCRIPTION", "LastMod");
                resPlanDataTable.Columns.Add(gwap);
            }
            myDataset.Tables.Add(resPlanDataTable);



            // Rows are cloned into new rows of this table rather than added directly, because a
            // DataRow can belong to only one table. The source list is left untouched.
            if (myResPlanDataTable != null) {
                foreach (BxPPSDataSet.MRPResourcePlanRow resPlanRow in myResPlanDataTable) {
                    BxPPSDataSet.MRPResourcePlanRow newResPlanRow = resPlanDataTable.NewMRPResourcePlanRow();
                    BxCoreUtility.CloneRowTyped(resPlanRow, newResPlanRow);
                    resPlanDataTable.AddMRPResourcePlanRow(newResPlanRow);
                }
            }

            BxPPSDataSets.BxPPSDataSet.CompanyDetailsDataTable companyTable = BxPPSDataSets.BxPPSDataSet.Me.NewCompanyDetailsDataTable();
            myDataset.Tables.Add(companyTable);
            // The row is created from companyTable and filled in place by the master data module's
            // CompanyDetailsGet for the given clogo.
            BxPPSDataSets.BxPPSDataSet.CompanyDetailsRow companyRow = companyTable.NewCompanyDetailsRow();

            BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetMasterDataBLLModule().CompanyDetailsGet(App, clogo, companyRow);

            #region Build a DataSet containing MRPsummarydetailsparams
            BxPPSDataSets.BxPPSDataSet.MRPSummaryDetailsParamsDataTable paramsTable = BxPPSDataSets.BxPPSDataSet.Me.NewMRPSummaryDetailsParamsDataTable();
            myDataset.Tables.Add(paramsTable);

            // Adds exactly one parameters row built from Parameters and the progress-log flag.
            CreateMRPSummaryDetailsRecord(paramsTable);
            

            BxPPSDataSets.BxPPSDataSet.MRPErrorLogDataTable errorTable = BxPPSDataSets.BxPPSDataSet.Me.NewMRPErrorLogDataTable();
            // ImportRow copies each row, so myErrorLog keeps its rows and can go on growing
            // separately from this snapshot.
            foreach (BxPPSDataSet.MRPErrorLogRow mrpErrorTableRow in myErrorLog) {
                errorTable.ImportRow(mrpErrorTableRow);
            }
            myDataset.Tables.Add(errorTable);


            BxPPSDataSets.BxPPSDataSet.MRPSummaryDetailsLogDataTable logTable = BxPPSDataSets.BxPPSDataSet.Me.NewMRPSummaryDetailsLogDataTable();
            myDataset.Tables.Add(logTable);
            // One row per log item carrying stage, date and text only; level, order, line and icon
            // are not copied. Code and Name are the list index, so the third entry gets "2", and
            // inserted entries are numbered by their final position.
            for (int iLog = 0; iLog < myLog.Count; iLog++) {
                BxPPSDataSets.BxPPSDataSet.MRPSummaryDetailsLogRow logTableRow = logTable.NewMRPSummaryDetailsLogRow();
                logTableRow.StageTrans = myLog[iLog].Stage;
                logTableRow.LogDateTrans = myLog[iLog].LogDate;
                logTableRow.LogTrans = myLog[iLog].Log;
                logTableRow.Code = logTableRow.Name = iLog.ToString();
                logTable.AddMRPSummaryDetailsLogRow(logTableRow);
            }

            // Marks every row in the new set as unchanged so the snapshot holds no pending
            // additions.
            myDataset.AcceptChanges();
            #endregion
        }

        /// <summary>
        /// Copies each parameter into its matching Trans column and takes ShowLog from the
        /// constructor flag. Code and Name are fixed to "1", so a second call on the same table
        /// adds another row with the same code.
        /// </summary>
        public void CreateMRPSummaryDetailsRecord(BxPPSDataSets.BxPPSDataSet.MRPSummaryDetailsParamsDataTable paramsTable) {
            BxPPSDataSets.BxPPSDataSet.MRPSummaryDetailsParamsRow mrpTableRow = paramsTable.NewMRPSummaryDetailsParamsRow();

            mrpTableRow.DateNowTrans = myParameters.DateNow;
            mrpTableRow.FromDateTrans = myParameters.FromDate;
            mrpTableRow.FromItemTrans = myParameters.FromItem;
            mrpTableRow.Items = myParameters.Items;
            mrpTableRow.ToDateTrans = myParameters.ToDate;
            mrpTableRow.ToItemTrans = myParameters.ToItem;
            mrpTableRow.UseHolidaysTrans = myParameters.UseHolidays;
            mrpTableRow.UseMinimalStocksTrans = myParameters.UseMinimalStock;
            mrpTableRow.UseProdOrderPlannedTrans = myParameters.UseProductionOrderPlanned;
            mrpTableRow.UseProdOrderReleasedTrans = myParameters.UseProductionOrderReleased;
            mrpTableRow.UsePurchOrderTrans = myParameters.UsePurchaseOrder;
            mrpTableRow.UseSalesOrderTrans = myParameters.UseSalesOrder;
            mrpTableRow.UseStockTrans = myParameters.UseStock;
            mrpTableRow.ShowLogTrans = myProgressLog;
            mrpTableRow.Code = mrpTableRow.Name = "1";
            paramsTable.AddMRPSummaryDetailsParamsRow(mrpTableRow);
		}

        #endregion

        #region Output

        /// <summary>
        /// Opens the value formatter through the application's service manager on every call.
        /// AllocationLogger reaches this through its owner instead of holding its own formatter.
        /// </summary>
        protected string DateTimeToString(DateTime dt) {
            return myApplication.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(dt);
        }

        protected string DateTimeRangeToString(DateTime dateFrom, DateTime dateTo) {
            return myApplication.ServiceManager.OpenBxSBOValueFormater().DateTimeRangeToString(dateFrom, dateTo);
        }
        #endregion

        #region Allocation Logger
        /// <summary>
        /// Created on first use and then kept, so its strategy and error list covers every order
        /// handled during this object's life.
        /// </summary>
        internal AllocationLogger Allocation {
            get {
                if (myAllocationLogger == null)
                    myAllocationLogger = new AllocationLogger(this);
                return myAllocationLogger;
            }
        }
        private AllocationLogger myAllocationLogger;

        /// <summary>
        /// Turns allocation events into localized messages in the owner's log, appending or
        /// inserting at a marker. It also keeps a separate list of strategy starts and allocation
        /// errors per production order.
        /// </summary>
        internal class AllocationLogger {
            protected BxPPSMRPStatistics myMRPStatistics;
            internal AllocationLogger(BxPPSMRPStatistics stats) {
                myMRPStatistics = stats;
                myProdOrderAllocationErrors = new List<ProdOrderAllocationErrorLogEntry>();
            }

            #region Output
            protected string DateTimeToString(DateTime dt) {
                return myMRPStatistics.DateTimeToString(dt);
            }

            protected string DateTimeRangeToString(DateTime dateFrom, DateTime dateTo) {
                return myMRPStatistics.DateTimeRangeToString(dateFrom, dateTo);
            }

            /// <summary>
            /// Durations and quantities share one number format. Decimal quantities are cast to
            /// double first, so digits beyond double precision are lost in the text.
            /// </summary>
            protected string DurationToString(double duration) {
                return BxCoreUtility.DoubleToStringStripZeros(duration);
            }

            protected string QtyToString(double quantity) {
                return BxCoreUtility.DoubleToStringStripZeros(quantity);
            }

            protected string QtyToString(decimal quantity) {
                return BxCoreUtility.DoubleToStringStripZeros((double)quantity);
            }

            protected void Log(int level, ProdOrderRPTreeNode currNode, string logString) {
                myMRPStatistics.Log(level, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1, logString);
            }

            /// <summary>
            /// Goes through the internal overload with a null icon so the entry carries the given
            /// error type.
            /// </summary>
            protected void Log(int level, ProdOrderRPTreeNode currNode, String logString, BxPPSDataSet.VVMRPErrorEntryTypeEnum etype) {
                myMRPStatistics.Log(null, level, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1, logString, etype);
            }

            /// <summary>
            /// Order-level entries pass 0 as the line number.
            /// </summary>
            protected void Log(int level, BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, string logString) {
                myMRPStatistics.Log(level, prodOrder.DocumentNumberSBO, 0, logString);
            }

            protected void Log(string icon, int level, BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, string logString) {
                myMRPStatistics.Log(icon, level, prodOrder.DocumentNumberSBO, 0, logString);
            }

            /// <summary>
            /// The as-cast gives null when the owner's application is not a BxPPSIDICore. The
            /// methods that read icons through App therefore need an application of that type.
            /// </summary>
            public BxPPSIDICore App {
                get {
                    return this.myMRPStatistics.App as BxPPSIDICore;
                }
            }

            /// <summary>
            /// Logged against the operation node's line, while the text names the by-product's
            /// resource code and quantity.
            /// </summary>
            public void LogByProductOverview(ProdOrderRPTreeNode byNode, ProdOrderRPTreeNode operNode, DateTime readyAtDate) {
                myMRPStatistics.Log(null, LEVEL_DETAIL1, operNode.POHeader.DocumentNumberSBO, operNode.POPosition.VisualOrderSBO + 1,
                    BxPPSLocalization.L.ByProductWillBeProducedByFormat(byNode.ResPlan.ResourceCode, QtyToString(byNode.ResPlan.Quantity), DateTimeToString(readyAtDate)));
            }

            /// <summary>
            /// Written at overview level at the marker, so the forward result appears ahead of the
            /// detail lines logged while it was computed.
            /// </summary>
            public void LogMaterialOverviewFwd(BxPPSMRPStatistics.InsertPoint ipoint, ProdOrderRPTreeNode currNode, DateTime readyAtDate, DateTime seekFromDate) {
                string icon = App.BLLModulesManager.GetBLLModule().PICPATH_MaterialIcon;
                myMRPStatistics.LogInsert(ipoint, icon, BxPPSMRPStatistics.AllocationLogger.LEVEL_OVERVIEW, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1,
                    BxPPSLocalization.L.MaterialIsReadyEarliestAtFormat(currNode.POPosition.ItemNoSBO, QtyToString(currNode.ResPlan.Quantity), DateTimeToString(readyAtDate), DateTimeToString(seekFromDate)));
            }

            /// <summary>
            /// Backward counterpart: states when the material has to be ordered so it is ready by
            /// readyAtDate.
            /// </summary>
            public void LogMaterialOverviewBack(BxPPSMRPStatistics.InsertPoint ipoint, ProdOrderRPTreeNode currNode, DateTime orderStartDate, DateTime readyAtDate) {
                string icon = App.BLLModulesManager.GetBLLModule().PICPATH_MaterialIcon;
                myMRPStatistics.LogInsert(ipoint, icon, BxPPSMRPStatistics.AllocationLogger.LEVEL_OVERVIEW, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1,
                    BxPPSLocalization.L.MaterialHasToBeOrderedAtFormat(currNode.POPosition.ItemNoSBO, QtyToString(currNode.ResPlan.Quantity), DateTimeToString(orderStartDate), DateTimeToString(readyAtDate)));
            }
                        /// <summary>
                        /// A null earliest date is shown as the localized Never text instead of a
                        /// formatted date.
                        /// </summary>
                        public void LogMaterialEarliestMatAccount(ProdOrderRPTreeNode currNode, DateTime seekFromDateTime, DateTime earliestDateTime) {
                myMRPStatistics.Log(LEVEL_DETAIL1, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO+1, BxPPSLocalization.L.QuantityIsAvailableEarliestWithMaterialAccountAtDateFormat(QtyToString(currNode.ResPlan.Quantity),
                            BxCoreUtility.IsNullDate(earliestDateTime) ? BxPPSLocalization.L.Never : DateTimeToString(earliestDateTime),
                            DateTimeToString(seekFromDateTime)));
            }

            /// <summary>
            /// Detail line for the date a purchase would make the node's quantity available,
            /// counted from fromDateTime.
            /// </summary>
            internal void LogMaterialPurchaseEarliestCalculatedWithLeadTime(ProdOrderRPTreeNode currNode, DateTime fromDateTime, DateTime purchaseEarliestDateTime) {
                myMRPStatistics.Log(LEVEL_DETAIL1, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1, BxPPSLocalization.L.QUANTITYWouldBeAvailableAtIfPurchasedFormat(QtyToString(currNode.ResPlan.Quantity), DateTimeToString(purchaseEarliestDateTime), DateTimeToString(fromDateTime)));
            }

            /// <summary>
            /// Records that an empty first date was replaced by seekFromDate.
            /// </summary>
            internal void LogCalculateMaterial_FirstDateWasEmpty(ProdOrderRPTreeNode currNode, DateTime seekFromDate) {
                myMRPStatistics.Log(LEVEL_DETAIL1, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1, BxPPSLocalization.L.FirstDateWasEmptySubtitutingWithSeekFromDateFormat(DateTimeToString(seekFromDate)));
            }
            #endregion

            #region Levels
            /// <summary>
            /// Levels stored with each entry, rising from 0 for the per-order strategy start to 4
            /// for the preferred-allocation check. Only LEVEL_DETAIL2 is visible outside this
            /// class.
            /// </summary>
            private const int LEVEL_ALLOCATEMAIN = 0;
            private const int LEVEL_OVERVIEW = 1;
            private const int LEVEL_DETAIL1 = 2;
            public const int LEVEL_DETAIL2 = 3;
            private const int LEVEL_DETAIL3 = 4;
            #endregion

            /// <summary>
            /// Splits the header's planned quantity. For an outsourced operation, in-house is
            /// InHouseQuantity and outsourced is planned minus that; otherwise all is in-house.
            /// With 100 planned and 30 in-house the mixed message shows 30 and 70. With 0 in-house
            /// the all-outsourced message is used. Every other case, including 100 of 100 in-house,
            /// gives the all-in-house message.
            /// </summary>
            internal void LogOperationOverview(BxPPSMRPStatistics.InsertPoint ipoint, ProdOrderRPTreeNode currNode, DateTime beginDate, DateTime endDate) {
                decimal inhouseQty = currNode.POPosition.ProductionOrdersOperation.IsOutsourced ? currNode.POPosition.ProductionOrdersOperation.InHouseQuantity : Convert.ToDecimal(currNode.POHeader.PlannedQuantitySBO);
                decimal outsourcedQty = currNode.POPosition.ProductionOrdersOperation.IsOutsourced ? Convert.ToDecimal(currNode.POHeader.PlannedQuantitySBO) - currNode.POPosition.ProductionOrdersOperation.InHouseQuantity : 0.0M;
                string logString;
                if (inhouseQty == 0.0M)
                    logString = BxPPSLocalization.L.OperationAllOutsourcedFromToFormat(currNode.POPosition.ItemNoSBO,
                                                                              QtyToString(outsourcedQty),
                                                                              DateTimeToString(beginDate),
                                                                              DateTimeToString(endDate));
                else if (inhouseQty > 0.0M && outsourcedQty > 0.0M)
                    logString = BxPPSLocalization.L.OperationInhouseQtyOutsourcedQtyAllocatedOutsourcedFromToFormat(currNode.POPosition.ItemNoSBO,
                                                                              QtyToString(inhouseQty),
                                                                              QtyToString(outsourcedQty),
                                                                              DateTimeToString(beginDate),
                                                                              DateTimeToString(endDate));
                else
                    logString = BxPPSLocalization.L.OperationAllInhouseAllocatedFromToFormat(currNode.POPosition.ItemNoSBO,
                                                                              QtyToString(inhouseQty),
                                                                              DateTimeToString(beginDate),
                                                                              DateTimeToString(endDate));

                // An operation whose MRP result is Error gets the error icon, so failed lines
                // stand out among overview entries.
                string icon = App.BLLModulesManager.GetBLLModule().PICPATH_OperationIcon;
                if (currNode.POPosition.MRPResult == BxPPSDataSet.VVMRPResultEnum.Error) icon = App.BLLModulesManager.GetBLLModule().PICPATH_OperationErrorIcon;
                
                myMRPStatistics.LogInsert(ipoint, icon, LEVEL_OVERVIEW, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1, logString);
            }

            /// <summary>
            /// Reports JobQuantity rather than the planned quantity, inserted at the marker at
            /// detail level.
            /// </summary>
            internal void LogOperationInhouseDates(BxPPSMRPStatistics.InsertPoint ipoint, ProdOrderRPTreeNode currNode, DateTime beginDateTime, DateTime currDueDate) {
                myMRPStatistics.LogInsert(ipoint, null, LEVEL_DETAIL1, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1, BxPPSLocalization.L.InhouseQtyAllocatedFromToFormat(QtyToString(currNode.ResPlan.JobQuantity), DateTimeToString(beginDateTime), DateTimeToString(currDueDate)));
            }


            /// <summary>
            /// The lead time type number is shown through its description from VVLeadTimeType.
            /// </summary>
            internal void LogOperationOutsourcingDates(ProdOrderRPTreeNode currNode, DateTime beginDateTime, DateTime dueDate, int leadTimeDays, int leadTimeType) {
                myMRPStatistics.Log(LEVEL_DETAIL1, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1, BxPPSLocalization.L.OutsourcingAllocatedFromTo0Format(DateTimeToString(beginDateTime), DateTimeToString(dueDate), BxCoreUtility.ToString(leadTimeDays), BxPPSDataSets.BxPPSDataSet.VVLeadTimeType.Me.DescriptionOf(leadTimeType)));
            }

            /// <summary>
            /// Same data as LogOperationOutsourcingDates but uses the second outsourcing message
            /// format.
            /// </summary>
            internal void LogOperationOutsourcingDatesWithFallback(ProdOrderRPTreeNode currNode, DateTime beginDateTime, DateTime dueDate, int leadTimeDays, int leadTimeType) {
                myMRPStatistics.Log(LEVEL_DETAIL1, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1, BxPPSLocalization.L.OutsourcingAllocatedFromTo1Format(DateTimeToString(beginDateTime), DateTimeToString(dueDate), BxCoreUtility.ToString(leadTimeDays), BxPPSDataSets.BxPPSDataSet.VVLeadTimeType.Me.DescriptionOf(leadTimeType)));
            }

            /// <summary>
            /// Appends one level-3 entry per proposed allocation, worded by resource type. A
            /// resource type outside the four cases still adds an entry, with empty text.
            /// </summary>
            internal void LogProposedAllocations(ProdOrderRPTreeNode currNode, List<ResourceAllocator.ProposedAlloc> proposedAllocs) {
                foreach (ResourceAllocator.ProposedAlloc pa in proposedAllocs) {
                    string s = "";
                    switch (pa.Segment.ResourceTypeEn)
                    {
                        case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
                            s = BxPPSLocalization.L.WorkCenterLogFromFormat(pa.Segment.ResourceCodeTrans, DateTimeRangeToString(pa.FromDateTime, pa.ToDateTime), QtyToString(pa.PlannedQuantity));
                            break;
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                            s = BxPPSLocalization.L.EmployeeLogFromFormat(pa.Segment.ResourceCodeTrans, DateTimeRangeToString(pa.FromDateTime, pa.ToDateTime), QtyToString(pa.PlannedQuantity));
                            break;
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                            s = BxPPSLocalization.L.ToolLogFromFormat(pa.Segment.ResourceCodeTrans, DateTimeRangeToString(pa.FromDateTime, pa.ToDateTime), QtyToString(pa.PlannedQuantity));
                            break;
                        case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                            s = BxPPSLocalization.L.ConstraintLogFromFormat(pa.Segment.ResourceCodeTrans, DateTimeRangeToString(pa.FromDateTime, pa.ToDateTime), QtyToString(pa.PlannedQuantity));
                            break;
                        default:
                            s = "";
                            break;
                    }

                    myMRPStatistics.Log(LEVEL_DETAIL2, currNode.POHeader.DocumentNumberSBO, currNode.POPosition.VisualOrderSBO + 1, s);
                }
            }

            /// <summary>
            /// Marked as MRP_AllocationError so these entries can be told apart from common log
            /// entries.
            /// </summary>
            internal void LogAllocationError(ProdOrderRPTreeNode currNode, DateTime beginDateTime, DateTime dueDateTime, string message) {
                Log(LEVEL_DETAIL1, currNode,
                    BxPPSLocalization.L.AllocationERRORFormat(message),
                    BxPPSDataSet.VVMRPErrorEntryTypeEnum.MRP_AllocationError);
            }

            /// <summary>
            /// The estimate is job time multiplied by quantity and divided by 3600; for example, a
            /// job time of 90 with a quantity of 200 gives 18000 / 3600 = 5.
            /// </summary>
            internal void LogAllocationStartParamsDetailed(ProdOrderRPTreeNode currNode, decimal quantityStep, decimal jobTime, decimal minimumJobDuration, int breakType, bool isParallel, decimal plannedQtyForEstimate) 
            {
                decimal totalDurationEstimateHr = (jobTime * plannedQtyForEstimate) / 3600M;

                Log(LEVEL_DETAIL2, currNode, BxPPSLocalization.L.AllocParameters0Format(BxCoreUtility.DecimalToDouble(quantityStep), 
                                                                                        BxCoreUtility.DecimalToDouble(jobTime), 
                                                                                        BxCoreUtility.DecimalToDouble(minimumJobDuration), 
                                                                                        BxPPSDataSet.VVOperationBreakType.Me.DescriptionOf(breakType), 
                                                                                        BxCoreUtility.BoolToString(isParallel), 
                                                                                        BxCoreUtility.DecimalToDouble(totalDurationEstimateHr)));
            }

            /// <summary>
            /// The resource list is joined with ", "; an empty list gives an empty string in the
            /// message.
            /// </summary>
            internal void LogAllocationStartParams(ProdOrderRPTreeNode currNode, List<string> resourceList, string preferredResource, bool isMandatoryResource, DateTime beginDateTime, DateTime dueDateTime, bool isForward)
            {
                Log(LEVEL_DETAIL2, currNode, BxPPSLocalization.L.AllocParameters1Format(string.Join(", ", resourceList.ToArray()), 
                                                                                        preferredResource,
                                                                                        BxCoreUtility.BoolToString(isMandatoryResource),
                                                                                        DateTimeToString(beginDateTime),
                                                                                        DateTimeToString(dueDateTime),
                                                                                        BxCoreUtility.BoolToString(isForward)));
            }

            /// <summary>
            /// Written at the deepest level, 4, with both candidate ranges and whether the
            /// preferred one was accepted.
            /// </summary>
            internal void LogAllocateWithPreferredResults(ProdOrderRPTreeNode currNode, DateTime earliestTimePoint, DateTime latestTimePoint, DateTime earliestTimePointPref, DateTime latestTimePointPref, bool preferredAllocationAcceptable, bool isForward) {
                Log(LEVEL_DETAIL3, currNode,
                    BxPPSLocalization.L.PreferredAllocationAcceptableFormat(DateTimeToString(earliestTimePoint),
                                                                            DateTimeToString(latestTimePoint),
                                                                            DateTimeToString(earliestTimePointPref),
                                                                            DateTimeToString(latestTimePointPref),
                                                                            BxCoreUtility.BoolToString(preferredAllocationAcceptable),
                                                                            BxCoreUtility.BoolToString(isForward)));
            }

            /// <summary>
            /// Each strategy start writes a level-0 entry with the MRP icon and records a
            /// StrategyStart entry with the same text. onlyCalculating only switches between the
            /// calculating and allocating wording.
            /// </summary>
            internal void LogAllocateFromPreferredStart(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, bool onlyCalculating) {
                string icon = App.BLLModulesManager.GetBLLModule().PICPATH_MRP;
                Log(icon, LEVEL_ALLOCATEMAIN, prodOrder, onlyCalculating ? BxPPSLocalization.L.CalculatingAllocationsFromPreferredDate : BxPPSLocalization.L.AllocatingFromPreferredDate);
                LogProdOrderAllocationStrategyStart(onlyCalculating ? BxPPSLocalization.L.CalculatingAllocationsFromPreferredDate : BxPPSLocalization.L.AllocatingFromPreferredDate, prodOrder.AbsoluteEntrySBO, BxPPSDataSet.VVAllocationStrategyEnum.Preferred);
            }

            /// <summary>
            /// Both the log text and the strategy entry include the date the earliest search starts
            /// from.
            /// </summary>
            internal void LogAllocateFromEarliestStart(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, bool onlyCalculating, DateTime earliestDateFrom) {
                string icon = App.BLLModulesManager.GetBLLModule().PICPATH_MRP;
                Log(icon, LEVEL_ALLOCATEMAIN, prodOrder, onlyCalculating ? BxPPSLocalization.L.CalculatingAllocationsFromEarliestPossibleDateStartingFromDateFormat(DateTimeToString(earliestDateFrom)) : BxPPSLocalization.L.AllocatingFromEarliestPossibleDateStartingFromDateFormat(DateTimeToString(earliestDateFrom)) );
                LogProdOrderAllocationStrategyStart(onlyCalculating ? BxPPSLocalization.L.CalculatingAllocationsFromEarliestPossibleDateStartingFromDateFormat(DateTimeToString(earliestDateFrom)) : BxPPSLocalization.L.AllocatingFromEarliestPossibleDateStartingFromDateFormat(DateTimeToString(earliestDateFrom)), prodOrder.AbsoluteEntrySBO, BxPPSDataSet.VVAllocationStrategyEnum.Earliest);
            }

            /// <summary>
            /// The due date shown is DueDateSBO joined with DueTime into one date and time.
            /// </summary>
            internal void LogAllocateToDueDateStart(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, bool onlyCalculating) {
                string icon = App.BLLModulesManager.GetBLLModule().PICPATH_MRP;
                Log(icon, LEVEL_ALLOCATEMAIN, prodOrder, onlyCalculating ? BxPPSLocalization.L.CalculatingAllocationsFromDueDateBackwardsFormat(DateTimeToString(BxCoreUtility.JoinDateTimeComposite(prodOrder.DueDateSBO, prodOrder.DueTime))) : BxPPSLocalization.L.AllocatingFromDueDateBackwardsFormat(DateTimeToString(BxCoreUtility.JoinDateTimeComposite(prodOrder.DueDateSBO, prodOrder.DueTime))));
                LogProdOrderAllocationStrategyStart(onlyCalculating ? BxPPSLocalization.L.CalculatingAllocationsFromDueDateBackwardsFormat(DateTimeToString(BxCoreUtility.JoinDateTimeComposite(prodOrder.DueDateSBO, prodOrder.DueTime))) : BxPPSLocalization.L.AllocatingFromDueDateBackwardsFormat(DateTimeToString(BxCoreUtility.JoinDateTimeComposite(prodOrder.DueDateSBO, prodOrder.DueTime))), prodOrder.AbsoluteEntrySBO, BxPPSDataSet.VVAllocationStrategyEnum.ToDuedate);
            }

            /// <summary>
            /// Logs latest begin, due date, durations, the completion factor, and the preferred
            /// start before and after adjustment.
            /// </summary>
            internal void LogAllocateFromPreferredDetails(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, DateTime latestBeginDate, DateTime dueDate, double prodDurationDays, double safeDurationStartDays, DateTime preferredStartOrig, DateTime preferredStart, double safeCompletionFactor) {
                Log(LEVEL_DETAIL1, prodOrder, BxPPSLocalization.L.ProdOrderLatestBeginDueIsDaysSafeDurationIsDaysPreferredStartWasThenFixedUpToFormat(
                                    DateTimeToString(latestBeginDate),
                                    DateTimeToString(dueDate),
                                    DurationToString(prodDurationDays),
                                    DurationToString(safeDurationStartDays),
                                    BxCoreUtility.DoubleToStringStripZeros(safeCompletionFactor),
                                    DateTimeToString(preferredStartOrig),
                                    DateTimeToString(preferredStart)));
            }

            /// <summary>
            /// Shows the effective due date next to the original due date, the lead time and the
            /// holiday code used.
            /// </summary>
            internal void LogEffectiveDueDate(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, DateTime effectiveDueDateTime, DateTime dueDate, int leadTime, string holidayCode) {
                Log(LEVEL_DETAIL1, prodOrder, BxPPSLocalization.L.EffectiveDueDateForProdOrderIsFormat(DateTimeToString(effectiveDueDateTime), DateTimeToString(dueDate), BxCoreUtility.ToString(leadTime), holidayCode));
            }

            /// <summary>
            /// Logged at overview level with the slide in minutes, the overlapping quantity and the
            /// real job time in seconds.
            /// </summary>
            internal void LogOverlappingTimeSliding(ProdOrderRPTreeNode currNode, DateTime originalDate, DateTime newDate, int slideMinutes, double overlappingQuantity, double jobTimeSecondsReal) {
                Log(LEVEL_OVERVIEW, currNode,
                    BxPPSLocalization.L.OverlappingTimeSlidingToMinutesOverlFormat(
                                    DateTimeToString(originalDate),
                                    DateTimeToString(newDate),
                                    slideMinutes,
                                    overlappingQuantity,
                                    jobTimeSecondsReal));
            }

            /// <summary>
            /// The end methods read AllocateBeginDT and AllocateEndDT from the order, so they must
            /// run after the allocation has set those values.
            /// </summary>
            internal void LogAllocateFromPreferredEnd(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, bool onlyCalculating) {
                Log(LEVEL_OVERVIEW, prodOrder, BxPPSLocalization.L.CalculatedAllocatedPreferredBeginEndFormat(DateTimeToString(prodOrder.AllocateBeginDT), DateTimeToString(prodOrder.AllocateEndDT)));
            }

            internal void LogAllocateFromEarliestEnd(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, bool onlyCalculating) {
                Log(LEVEL_OVERVIEW, prodOrder, BxPPSLocalization.L.CalculatedAllocatedEarliestBeginEndFormat(DateTimeToString(prodOrder.AllocateBeginDT), DateTimeToString(prodOrder.AllocateEndDT)));
            }

            internal void LogAllocateToDueDateEnd(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, bool onlyCalculating) {
                Log(LEVEL_OVERVIEW, prodOrder, BxPPSLocalization.L.CalculatedAllocatedToDueDateBeginEndFormat(DateTimeToString(prodOrder.AllocateBeginDT), DateTimeToString(prodOrder.AllocateEndDT)));
            }

            /// <summary>
            /// Only adds to the per-order list; the main log entry is written by the caller.
            /// </summary>
            internal void LogProdOrderAllocationStrategyStart(string message, int prodOrderDocEntry, BxPPSDataSet.VVAllocationStrategyEnum strategy) {
                ProdOrderAllocationErrorLogEntry oee = new ProdOrderAllocationErrorLogEntry();
                oee.Type = ProdOrderAllocationLogEntryType.StrategyStart;
                oee.Message = message;
                oee.DocEntry = prodOrderDocEntry;
                oee.Strategy = strategy;
                myProdOrderAllocationErrors.Add(oee);
            }

            /// <summary>
            /// The stored text is built from the node's one-based line number and operation code,
            /// keyed by the order's absolute entry.
            /// </summary>
            internal void LogProdOrderOperationAllocationErrorMessage(ProdOrderRPTreeNode currNode, string message, BxPPSDataSet.VVAllocationStrategyEnum strategy) {
                ProdOrderAllocationErrorLogEntry oee = new ProdOrderAllocationErrorLogEntry();
                oee.Type = ProdOrderAllocationLogEntryType.Error;
                oee.Message = BxPPSLocalization.L.LineLineNumberCannotAllocateWorkCenterForFormat(currNode.POPosition.VisualOrderSBO + 1, currNode.POPosition.ProductionOrdersOperation.OperationCode);
                oee.DocEntry = currNode.POHeader.AbsoluteEntrySBO;
                oee.Strategy = strategy;
                myProdOrderAllocationErrors.Add(oee);
            }

            /// <summary>
            /// ToString gives Strategy/Type: Message (#DocEntry), for example Earliest/Error: text
            /// (#123).
            /// </summary>
            public class ProdOrderAllocationErrorLogEntry {
                public BxPPSDataSet.VVAllocationStrategyEnum Strategy;
                public ProdOrderAllocationLogEntryType Type;
                public string Message;
                public int DocEntry;
                public override string ToString() {
                    return String.Format("{1}/{0}: {2} (#{3})", Type, Strategy, Message, DocEntry);
                }
            }

            public enum ProdOrderAllocationLogEntryType {
                StrategyStart, Error
            }

            /// <summary>
            /// One list for all orders in call order. Each StrategyStart is followed by the errors
            /// of that attempt, and DocEntry tells orders apart.
            /// </summary>
            List<ProdOrderAllocationErrorLogEntry> myProdOrderAllocationErrors;
            public List<ProdOrderAllocationErrorLogEntry> ProdOrderAllocationErrors {
                get { return myProdOrderAllocationErrors; }
            }
        }

        #endregion

        /// <summary>
        /// Read by GenerateDataset, which copies the rows rather than the list.
        /// </summary>
        public List<BxPPSDataSets.BxPPSDataSet.MRPResourcePlanRow> ResPlanDataTable {
            get { return myResPlanDataTable; }
            set { myResPlanDataTable = value; }
        }

        /// <summary>
        /// Next trace row code; starts at 1, rises by one per row and is never reset in this class.
        /// </summary>
        internal int myTraceLogTempCnt = 1;

        #region custom trace log
        /// <summary>
        /// Code and Name both get the counter as text, so the first trace row is "1" and the second
        /// "2".
        /// </summary>
        internal void MRPDebugTraceAdd(BxPPSDataSet.MRPDebugTraceRow traceRow) {
            traceRow.Code = traceRow.Name = (myTraceLogTempCnt++).ToString();
            this.SimulationResultsDataSet.MRPDebugTrace.AddMRPDebugTraceRow(traceRow);
        }

        /// <summary>
        /// Every trace method writes only when the config service is not a BxPPSConfigService, or
        /// is one with MRP_ShowVisualDebugDialog set. With any other service type, tracing stays
        /// on.
        /// </summary>
        internal void MRPTrace_AddSeparatorItem(string text) {
            if (!(App.ServiceManager.ConfigService is BxPPSConfigService) || ((BxPPSConfigService)App.ServiceManager.ConfigService).MRP_ShowVisualDebugDialog) {
                BxPPSDataSet.MRPDebugTraceRow newRow = this.SimulationResultsDataSet.MRPDebugTrace.NewMRPDebugTraceRow();
                newRow.TraceTypeTrans = BxPPSDataSet.VVMRPDebugTraceTypeEnum.MRP_RowSeparator;
                newRow.CommentTrans = text;
                MRPDebugTraceAdd(newRow);
            }
        }

        /// <summary>
        /// The check scans all trace rows on each call, so its cost grows with the trace. When an
        /// add for the id already exists, the call becomes an update and itemCode and ltype are
        /// dropped, because update rows carry neither.
        /// </summary>
        internal void MRPTrace_AddAddItem(int id, string itemCode, DateTime dateTime, decimal quantity, string comment, MRPDebugLogType ltype) {
            if (!(App.ServiceManager.ConfigService is BxPPSConfigService) || ((BxPPSConfigService)App.ServiceManager.ConfigService).MRP_ShowVisualDebugDialog) {
                // A plan traced already (the line of a reallocated planned order, traced when it was added, then again with
                // the collected materials) is traced as changed. The debug dialog takes a second add of one plan for an error.
                if (this.SimulationResultsDataSet.MRPDebugTrace.Cast<BxPPSDataSet.MRPDebugTraceRow>().Any(r => r.TraceTypeTrans == BxPPSDataSet.VVMRPDebugTraceTypeEnum.MRP_Add && r.IDTrans == id)) {
                    MRPTrace_AddUpdateItem(id, dateTime, quantity, comment);
                    return;
                }
                BxPPSDataSet.MRPDebugTraceRow newRow = this.SimulationResultsDataSet.MRPDebugTrace.NewMRPDebugTraceRow();
                newRow.TraceTypeTrans = BxPPSDataSet.VVMRPDebugTraceTypeEnum.MRP_Add;
                newRow.IDTrans = id;
                newRow.ItemCodeTrans = itemCode;
                // Date and time are stored as separate columns, split from one value.
                newRow.DateTrans = BxCoreUtility.SplitDateTimeIntoDatePart(dateTime);
                newRow.TimeTrans = BxCoreUtility.SplitDateTimeIntoTimePart(dateTime);
                newRow.QuantityTrans = quantity;
                newRow.CommentTrans = comment;
                // Collected maps to MRP_Collected; any other log type is stored as MRP_Initial.
                newRow.LogStateTrans = ltype == MRPDebugLogType.Collected ? BxPPSDataSet.VVMRPLogStateTypeEnum.MRP_Collected : BxPPSDataSet.VVMRPLogStateTypeEnum.MRP_Initial;
                MRPDebugTraceAdd(newRow);
            }
        }

        /// <summary>
        /// Update rows identify the plan by id only and hold the new date, time, quantity and
        /// comment.
        /// </summary>
        internal void MRPTrace_AddUpdateItem(int id, DateTime dateTime, decimal quantity, string comment) {
            if (!(App.ServiceManager.ConfigService is BxPPSConfigService) || ((BxPPSConfigService)App.ServiceManager.ConfigService).MRP_ShowVisualDebugDialog) {
                BxPPSDataSet.MRPDebugTraceRow newRow = this.SimulationResultsDataSet.MRPDebugTrace.NewMRPDebugTraceRow();
                newRow.TraceTypeTrans = BxPPSDataSet.VVMRPDebugTraceTypeEnum.MRP_Update;
                newRow.IDTrans = id;
                newRow.DateTrans = BxCoreUtility.SplitDateTimeIntoDatePart(dateTime);
                newRow.TimeTrans = BxCoreUtility.SplitDateTimeIntoTimePart(dateTime);
                newRow.QuantityTrans = quantity;
                newRow.CommentTrans = comment;
                MRPDebugTraceAdd(newRow);
            }
        }
        #endregion

        #region Execution context
        /// <summary>
        /// Next error row code; starts at 1 and is shared by every ErrorLogAdd call.
        /// </summary>
        protected int myErrorLogTmpCode = 1;
        public BxPPSBLLModule.BxPPSStatusDisplayDelegate StatusUpdateCallback;
        #endregion

        #region Error log
        protected BxPPSDataSet.MRPErrorLogDataTable myErrorLog;

        /// <summary>
        /// Each row gets the next counter value as Code and Name. Rows added after a
        /// GenerateDataset call appear in the output only when it is called again.
        /// </summary>
        internal void ErrorLogAdd(BxPPSDataSet.VVMRPErrorEntryTypeEnum mrpErrorEntryType, string message, string details, int prodOrderDocNumber, int prodOrderDocEntry) {
                BxPPSDataSet.MRPErrorLogRow newRow = myErrorLog.NewMRPErrorLogRow();
                newRow.Code = newRow.Name = (myErrorLogTmpCode++).ToString();
                newRow.TypeTrans = mrpErrorEntryType;
                newRow.MessageTrans = message;
                newRow.DetailedMessageTrans = details;
                newRow.ProdOrderDocNumberTrans = prodOrderDocNumber;
                newRow.ProdOrderDocEntryTrans = prodOrderDocEntry;
                myErrorLog.AddMRPErrorLogRow(newRow);
            }

            public BxPPSDataSets.BxPPSDataSet.MRPErrorLogDataTable ErrorLog {
                get {
                    return myErrorLog;
                }
            }
        #endregion

        #region progress
        public delegate void ProductionOrderProgressUpdateDelegate(bool totalToDo, int number);
        public ProductionOrderProgressUpdateDelegate ProductionOrderProgressUpdate;
        #endregion

        #region missing capacity
        /// <summary>
        /// Add, Delete and Clear all change this one list, and GetMissingCapacity returns the same
        /// instance rather than a copy.
        /// </summary>
        public BxPPSDataObjectSet.MissingCapacityReportObjectList myMissingCapacity;
        public BxPPSDataObjectSet.MissingCapacityReportObjectList GetMissingCapacity() {
            return this.myMissingCapacity;
        }

        public void AddMissingCapacity(BxPPSDataObjectSet.MissingCapacityReportObjectRow cap) {
            myMissingCapacity.Add(cap);
        }

        public void DeleteMissingCapacity(BxPPSDataObjectSet.MissingCapacityReportObjectRow cap) {
            myMissingCapacity.Remove(cap);
        }

        public void ClearMissingCapacities() {
            myMissingCapacity.Clear();
        }

        /// <summary>
        /// These three tables come from SimulationResultsDataSet, so reading any of them creates
        /// that dataset when it is absent.
        /// </summary>
        public BxPPSDataSets.BxPPSDataSet.ResourceCapacitySegmentDataTable ResourceCapacitySegmentTable {
            get { return SimulationResultsDataSet.ResourceCapacitySegment; }
        }

        public BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationTable {
            get { return SimulationResultsDataSet.ResourceAllocation; }
        }

        public BxPPSDataSets.BxPPSDataSet.ProductionOrdersDataTable ProductionOrdersTable {
            get { return SimulationResultsDataSet.ProductionOrders; }
        }

        /// <summary>
        /// Also read by AllocationLogger.App and by the trace methods to reach the config service.
        /// </summary>
        protected BxIDIApplication App {
            get { return myApplication; }
        }

        public bool ProgressLog {
            get { return myProgressLog; }
        }
        #endregion
    }
}
