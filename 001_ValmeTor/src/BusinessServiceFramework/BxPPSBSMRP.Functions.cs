/*
 * Runs MRP for a scenario on a worker object, turns progress text into frames of a progress form,
 * and builds dependency trees of resource plan rows. It also computes item shortages, computes a
 * single item's material account and logs why a recommendation was made. The shortage path goes
 * from Run_MissingPartsReportMaterialFlow into Run_MissingPartsReport: that collects item lists
 * and resource plans, keeps only the needed items, and steps a material account calculator over
 * each item's plans in material-account order, recording a missing part whenever the running total
 * drops below zero. CycleCalculator maps any date to the start of its weekly, monthly or
 * fixed-length inventory cycle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Collections;

using BxLibCore;

using BxPPSDataSets;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSBLLModules;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.UISupport;
using BxLibCore.BusinessEvents;
using static BxPPSDataSets.BxPPSDataSet;
using BxPPSLocalization;
using System.Globalization;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        #region Constants
        protected static readonly decimal MINIMALNEGATIVEQTY = -0.000001M;

        #endregion

        #region Delegates/Control Threading
        protected static bool RunMRPInSeparateThread = true; //for purpose of debbugging in VS

        public delegate void MRPMessageBoardReplyMessageIfNeeded(string scenarioCode, BxPPSMRPStatistics mrpStatistic);
        private static MRPMessageBoardReplyMessageIfNeeded theReplyMessageIfNeeded = null;

        public delegate void OnCapacitySegmentsUpdate(MRPDataHolder dataHolder, object userData);

        public delegate void ProgressBarIncrementor();

        /// <summary>
        /// Holds everything one MRP run needs, so Work can be started with no arguments. Callers
        /// set the public fields first and read HadException afterwards.
        /// </summary>
        protected class MRPThreadRunner
        {
            public ValmeTor AppUI;
            public string Scenario;
            public BxPPSMRPStatistics MRPStatistic;
            public BxPPSBLLModule.BxPPSStatusDisplayDelegate StatusCallback;
            public BxPPSBSMRP BSMRP;
            public bool ShowOutputOnScreen;
            public bool ShowOnlyErrors;
            public bool GroupOrdersWithSameDueDate;
            public ProductionOrdersObjectList VirtualProductionOrders;
            public bool ForceRelationsComputation;
            public bool HadException = false;
            public bool IgnorePlannedProductionOrders;

            /// <summary>
            /// Runs the scenario with UI events off, then shows the results and clears the shared
            /// data set. Exceptions from any of these steps set HadException and go to the UI's
            /// handler; an exception thrown by that handler is swallowed. The reply delegate is
            /// invoked in every case, including after a failure, with the scenario code and the
            /// statistics.
            /// </summary>
            public void Work()
            {
                try
                {
                    try
                    {
                        AppUI.EnableEvents = false;
                        BSMRP.RunMRPForScenario(Scenario, StatusCallback, MRPStatistic, null, GroupOrdersWithSameDueDate, VirtualProductionOrders, ForceRelationsComputation, IgnorePlannedProductionOrders);
                    }
                    finally
                    {
                        // Done in finally so that UI events come back on even when
                        // RunMRPForScenario throws; in that case ShowResultsAfterMRPRun and
                        // ClearMe are skipped.
                        AppUI.EnableEvents = true;
                    }

                    BSMRP.ShowResultsAfterMRPRun(AppUI, MRPStatistic, ShowOutputOnScreen, ShowOnlyErrors);
                    BxPPSDataSet.ClearMe();
                }
                catch (Exception exc)
                {
                    AppUI.DisableUIEvents = false;
                    HadException = true;
                    if (AppUI != null)

                        try
                        {
                            AppUI.HandleException(exc);
                        }
                        catch (Exception)
                        {
                            //Do nothing
                        }

                    else
                    {
                    }
                }
                finally
                {
                    // Copying the delegate into a local before the null check keeps the test and
                    // the invocation on the same instance.
                    BxPPSBSMRP.MRPMessageBoardReplyMessageIfNeeded evt = ReplyMessageIfNeeded;
                    if (evt != null)
                        evt(Scenario, MRPStatistic);
                }
            }
        }

        /// <summary>
        /// Status display that also moves the MRP progress form to a frame matching the current
        /// phase of the run; the form is optional and every frame change is skipped when it is
        /// null.
        /// </summary>
        public class MRPStatusDisplaySimple : BxPPSStatusDisplaySimple
        {
            public MRPStatusDisplaySimple(ValmeTor app, string startText, BxPPSStatusTextDelegate statusText)
                : this(app, startText, statusText, null)
            {
            }

            public MRPStatusDisplaySimple(ValmeTor app, string startText, BxPPSStatusTextDelegate statusText, BxPPSForms.Frm_MRPProgressForm form)
                : base(app, startText, statusText)
            {
                myStatusForm = form;
            }

            private BxPPSForms.Frm_MRPProgressForm myStatusForm;

            /// <summary>
            /// The base display runs first. For Progress messages the frame comes from the prefix
            /// of the localized text: Collecting gives 1, Generating 2, Resolving 3 and Creating 4.
            /// Any other text leaves the frame unchanged. A TemporaryMessage resets the frame to 0.
            /// </summary>
            public override void StatusDisplayParam(BxPPSBLLModule.BxPPSStatusDisplayMessageType msgType, string text, int steps)
            {
                base.StatusDisplayParam(msgType, text, steps);
                switch (msgType)
                {
                    case BxPPSBLLModule.BxPPSStatusDisplayMessageType.Progress:
                        try
                        {
                            if (myStatusForm != null)
                            {
                                if (text.StartsWith(L.Collecting))
                                    myStatusForm.SetFrame(1);
                                else if (text.StartsWith(L.Generating))
                                    myStatusForm.SetFrame(2);
                                else if (text.StartsWith(L.Resolving))
                                    myStatusForm.SetFrame(3);
                                else if (text.StartsWith(L.Creating))
                                    myStatusForm.SetFrame(4);
                            }
                        }
                        catch (Exception exc)
                        {
                            // A failure while switching frames is only written to the debug
                            // output, so the MRP run carries on.
                            myApp.DebugWriteLine("NonFatal exception workaround 1 " + exc.ToString());
                        }
                        break;
                    case BxPPSBLLModule.BxPPSStatusDisplayMessageType.TemporaryMessage:
                        if (myStatusForm != null)
                            myStatusForm.SetFrame(0);
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion
        #region MRP Recommendation SubProcedures

        /// <summary>
        /// Adds row as a child of parentNode and then rebinds parentNode to the new node, so
        /// everything added below hangs under row. A production order receipt also gets its order
        /// header as a child, and that header's reason rows are expanded recursively beneath it.
        /// Planned receipts and production order issues have their reason rows expanded directly
        /// under their own node. Sales orders and every other type stay leaves.
        /// </summary>
        protected void RP_BuildTreeNode(TreeNode<MRPResourcePlanRow> parentNode, MRPResourcePlanRow row, List<MRPResourcePlanRow> resPlanDataTable)
        {
            parentNode = parentNode.Children.Add(row);
            switch (row.MRPResourceType)
            {
                case VVMRPResourceTypeEnum.ProductionOrderReceipt:
                    MRPResourcePlanRow myProdOrderHeader = RP_FindProductionOrderHeader(row, resPlanDataTable);
                    TreeNode<MRPResourcePlanRow> myProdOrderNode = parentNode.Children.Add(myProdOrderHeader);

                    List<MRPResourcePlanRow> myReasonRows = RP_FindReasonRows(myProdOrderHeader, resPlanDataTable);
                    if (myReasonRows.Count > 0)
                    {
                        foreach (MRPResourcePlanRow item in myReasonRows)
                        {
                            RP_BuildTreeNode(myProdOrderNode, item, resPlanDataTable);
                        }
                    }
                    break;

                case VVMRPResourceTypeEnum.PlannedProductionOrderReceipt:
                case VVMRPResourceTypeEnum.ProductionOrderIssue:
                    myReasonRows = RP_FindReasonRows(row, resPlanDataTable);
                    if (myReasonRows.Count > 0)
                    {
                        foreach (MRPResourcePlanRow item in myReasonRows)
                        {
                            RP_BuildTreeNode(parentNode, item, resPlanDataTable);
                        }
                    }
                    break;

                case VVMRPResourceTypeEnum.SalesOrder:
                    break;
            }

        }
        /// <summary>
        /// Builds the tree under a placeholder root with a null value and returns the root's first
        /// child, which is the node for baseRow. Returns null when nothing was added.
        /// </summary>
        public TreeNode<MRPResourcePlanRow> RP_BuildDependencyTree(MRPResourcePlanRow baseRow, List<MRPResourcePlanRow> resPlanDataTable)
        {
            TreeNode<MRPResourcePlanRow> parentNode = new TreeNode<MRPResourcePlanRow>(null);
            RP_BuildTreeNode(parentNode, baseRow, resPlanDataTable);
            if (parentNode.Children == null || parentNode.Children.Count == 0) return null;
            parentNode = parentNode.Children[0];
            return parentNode;
        }
        #endregion
        #region SharedBetweenFlexAndLoad

        /// <summary>
        /// Turns the shortage lists into report rows over a horizon of 100 days from now. Each
        /// row's Code and Name come from a running counter, so the first shortage gets "0", the
        /// next "1", and so on across all items.
        /// </summary>
        public ItemShortageReportDataTable Run_MissingPartsReportMaterialFlow()
        {
            BxDictionary<string, List<SResPlanMissingResolve>> missingPartList;
            DateTime missingPartUntilDate = App.GetDateTimeNow().AddDays(100);
            int i = 0;
            Run_MissingPartsReport(missingPartUntilDate, out missingPartList);

            ItemShortageReportDataTable missingTable = BxPPSDataSet.Me.NewItemShortageReportDataTable();
            foreach (List<SResPlanMissingResolve> missingPartListI in missingPartList.Values)
            {
                foreach (SResPlanMissingResolve missingPart in missingPartListI)
                {

                    ItemShortageReportRow missingRow = missingTable.NewItemShortageReportRow();
                    missingRow.Code = missingRow.Name = (i++).ToString();
                    missingRow.DocumentEntryTrans = missingPart.RelatedDocumentEntry;
                    missingRow.DocumentNumberTrans = missingPart.RelatedDocumentNumber;
                    missingRow.DocumentLineTrans = missingPart.RelatedDocumentLine;

                    missingRow.ItemCodeTrans = missingPart.ResourceCode;
                    // The item name is filled in only when the code is non-empty and an item row
                    // is found; otherwise it stays unset.
                    if (!BxCoreUtility.IsEmpty(missingRow.ItemCodeTrans) && GetItemRow(missingRow.ItemCodeTrans) != null)
                        missingRow.ItemNameTrans = GetItemRow(missingRow.ItemCodeTrans).ItemNameSBO;
                    missingRow.QuantityTrans = missingPart.Quantity;
                    missingRow.DueDateTrans = missingPart.DueDate;
                    missingRow.DueTimeTrans = missingPart.DueTime;

                    // The order type is chosen in this order: a shortage caused by a production
                    // order line, then one with no document (entry 0), which is treated as a
                    // forecast or an order inside MRP, then any other document. Only the
                    // production order case also fills in the operation and the main product.
                    if (missingPart.RelatedMPlan != null && missingPart.RelatedMPlan is SResPlanProductionOrderLine)
                    {
                        SResPlanProductionOrderLine prodOrderResPlan = (SResPlanProductionOrderLine)missingPart.RelatedMPlan;

                        missingRow.OrderTypeTrans = VVItemShortageOrderTypeEnum.ProductionOrderLine;
                        missingRow.OperationCodeTrans = prodOrderResPlan.ReferredOperationItemCode;

                        missingRow.MainProductCodeTrans = prodOrderResPlan.MainProductCode;
                        if (!BxCoreUtility.IsEmpty(missingRow.MainProductCodeTrans) && GetItemRow(missingRow.MainProductCodeTrans) != null)
                            missingRow.MainProductNameTrans = GetItemRow(missingRow.MainProductCodeTrans).ItemNameSBO;
                    }
                    else if (missingPart.RelatedDocumentEntry == 0)
                    {
                        missingRow.OrderTypeTrans = VVItemShortageOrderTypeEnum.ForcastAndOrderInMRP;
                    }
                    else
                    {
                        missingRow.OrderTypeTrans = VVItemShortageOrderTypeEnum.OtherDocument;
                    }

                    missingTable.AddItemShortageReportRow(missingRow);
                }
            }

            return missingTable;
        }

        /// <summary>
        /// For every needed item, replays its resource plans in material-account order and records
        /// a missing part at each plan that leaves the running total negative. Every needed item
        /// gets an entry in missingPartList, with an empty list when nothing is short.
        /// </summary>
        public void Run_MissingPartsReport(DateTime toDate, out BxDictionary<string, List<SResPlanMissingResolve>> missingPartList)
        {
            DateTime dateNow = App.GetDateTimeNow();
            MRPParameters mrpParameters;
            BxPPSMRPStatistics mrpStatistic = new BxPPSMRPStatistics(App, false);
            {
                mrpParameters = MRPParameters.CreateMRPParametersForMaterialAccount(App, "", dateNow, toDate);
                mrpParameters.ChainCollectedProdOrderMaterialsToLines = true; //this is crucial parameter for Missing parts
                // The caches are cleared before the BOM data is loaded, so the load and the
                // collection below work on fresh data.
                ClearItemAndBOMCaches(); //here to make sure it is really cleared (we do it in ThreadRunner as well)
                LoadAllBOMData(App);
                SortedList<string, bool> itemListTemp;
                List<string> itemListNeeded;

                // Two lists come back: itemListTemp drives collection of the resource plan, while
                // itemListNeeded decides which items are filtered, calculated and reported.
                DataCollector.CollectItemList_ForMissingPartsReport(App, mrpParameters, out itemListTemp, out itemListNeeded, this);

                MRPResourcePlanManager resourcePlan =
                    DataCollector.CollectResourcePlan(App, mrpParameters, itemListTemp, this, mrpStatistic);

                MRPResourcePlanManager filteredResPlan = new MRPResourcePlanManager();
                foreach (SResPlan item in resourcePlan.FullList.Values)
                    if (itemListNeeded.Contains(item.ResourceCode))
                        filteredResPlan.Add(item);

                //count each item and its demand for same day -according to dateNow set in parameters

                missingPartList = new BxDictionary<string, List<SResPlanMissingResolve>>(BxCoreUtility.DictionaryEqualityComparer);
                // The dictionary key is the item code; if an item code occurs twice in
                // itemListNeeded, the second Add is made with a key that is already present.
                foreach (string itemCode in itemListNeeded)
                {
                    missingPartList.Add(itemCode, new List<SResPlanMissingResolve>());

                    MaterialAccountCalculator macalc = new MaterialAccountCalculator(itemCode, this, ServiceManager);
                    macalc.Init();
                    foreach (KeyValuePair<SortedKey, SResPlan> kvp
                             in filteredResPlan.ListForMaterialAccount(itemCode))
                    {
                        SResPlan sResPlan = kvp.Value;
                        // Every plan is stepped, including those due before DateNow, so the
                        // running total includes earlier stock movements even though only plans
                        // from DateNow onward can produce a missing part.
                        macalc.Step(sResPlan);

                        // we want to count total material account for each day
                        // we check total quantity for each item on due date (with the due time at 0:00 try to get close to end of day) and 
                        // if the total qty here is less then 0 we create missing part entry for it.
                        if (macalc.CurrentTotalQuantity < 0 && sResPlan.DueDateTime >= mrpParameters.DateNow)
                        {
                            // The shortage amount is the negated running total. For example, a
                            // total of -5 after this plan gives a missing part of quantity 5, due
                            // at the same date and time and in the same warehouse and unit as the
                            // plan that caused it.
                            SResPlanMissingResolve missingPart = new SResPlanMissingResolve();
                            missingPart.Initialize(sResPlan.ResourceCode, VVMRPResourceTypeEnum.ProductionOrderIssue,
                                                   0, 0, -macalc.CurrentTotalQuantity, sResPlan.IsBaseUoM, sResPlan.Warehouse,
                                                   sResPlan.UoM, sResPlan.DueDate, sResPlan.DueTime, VVOrderOriginEnum.ManualRequest);
                            missingPart.RelatedDocumentEntry = sResPlan.DocEntry;
                            missingPart.RelatedDocumentNumber = sResPlan.DocNumber;
                            missingPart.RelatedDocumentLine = sResPlan.DocLine;
                            missingPart.RelatedMPlan = sResPlan;
                            missingPartList[itemCode].Add(missingPart);
                            macalc.Step(missingPart); //make sure next plan is not true
                        }
                    }
                }
            }
        }

        #endregion
        #region Old Implementation
        /// <summary>
        /// Returns the material account of one item between fromDate and toDate, as plans keyed by
        /// their Code in material-account order. When nullDateForStockPlans is set, DateNow becomes
        /// the null date before collection.
        /// </summary>
        public MRPResourcePlanArray GetMaterialAccount(string itemCode, DateTime fromDate, DateTime toDate, bool nullDateForStockPlans)
        {
            MRPParameters mrpParameters;
            BxPPSMRPStatistics mrpStatistic = new BxPPSMRPStatistics(App, false);
            {
                mrpParameters = MRPParameters.CreateMRPParametersForMaterialAccount(App, itemCode, fromDate, toDate);
                mrpParameters.InitialItemListCollected = new string[] { itemCode };
                if (nullDateForStockPlans)
                    mrpParameters.DateNow = BxCoreUtility.NULL_Date;

                SortedList<string, bool> itemList = new SortedList<string, bool>();
                itemList.Add(itemCode, true);

                ClearItemAndBOMCaches(); //here to make sure it is really cleared (we do it in ThreadRunner as well)
                // The list built just above is replaced through the out parameter, so the
                // collector decides the final item list.
                DataCollector.CollectItemList_ForOnlyMaterialAccount(App, mrpParameters, out itemList, this);
                MRPResourcePlanManager resourcePlan =
                    DataCollector.CollectResourcePlan(App, mrpParameters, itemList, this, mrpStatistic);

                MRPResourcePlanManager filteredResPlan = new MRPResourcePlanManager();
                foreach (SResPlan item in resourcePlan.FullList.Values)
                {
                    // The comparison ignores case using the invariant culture, so plans whose code
                    // differs from itemCode only in letter case are kept as well.
                    if (string.Compare(item.ResourceCode, itemCode, true, CultureInfo.InvariantCulture) == 0)
                    {
                        filteredResPlan.Add(item);
                    }
                }

                MRPResourcePlanSortedDict treat = filteredResPlan.ListForMaterialAccount(itemCode);
                // The material accounts are calculated on a sorted dictionary built from treat.
                // The result array below is then read from treat in its own key order.
                CalculateMaterialAccounts(mrpParameters, new MRPResourcePlanSortedDict((IBxDictionary<SortedKey, SResPlan>)treat), itemCode);

                MRPResourcePlanArray treat2 = new MRPResourcePlanArray();
                foreach (SortedKey item in treat.Keys)
                {
                    treat2.Add(treat[item].Code, treat[item]);
                }

                return treat2;
            }
        }
        #endregion
        /// <summary>
        /// Writes one localized line to the statistics explaining the source of a recommendation. A
        /// production order receipt requires prodOrder and reports that order's item, unit, planned
        /// quantity and due date rather than the plan's. A minimum stock reason logs only the
        /// resource code, and any other type logs nothing.
        /// </summary>
        public void LogRecommendationReason(SResPlan rplan, BxPPSMRPStatistics mrpStatistic, ProductionOrdersObjectRow prodOrder)
        {
            switch (rplan.MRPResourceType)
            {
                case VVMRPResourceTypeEnum.SalesOrder:
                    mrpStatistic.Log(L.RecommendationReasonIsSalesOrderFormat(rplan.DocEntry.ToString(), rplan.ResourceCode, rplan.UoM, rplan.Quantity.ToString(), App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(rplan.DueDate, rplan.DueTime)));
                    break;
                case VVMRPResourceTypeEnum.ARReserveInvoice:
                    mrpStatistic.Log(L.RecommendationReasonIsARReserveInvoiceFormat(rplan.DocEntry.ToString(), rplan.ResourceCode, rplan.UoM, rplan.Quantity.ToString(), App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(rplan.DueDate, rplan.DueTime)));
                    break;
                case VVMRPResourceTypeEnum.SalesForecast:
                    mrpStatistic.Log(L.RecommendationReasonIsSalesForecastFormat(rplan.DocEntry.ToString(), rplan.ResourceCode, rplan.UoM, rplan.Quantity.ToString(), App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(rplan.DueDate, rplan.DueTime)));
                    break;
                case VVMRPResourceTypeEnum.ProductionOrderReceipt:
                    if (prodOrder == null)
                        throw new Exception(L.ProdOrderIsNullForRecommendationReason);
                    mrpStatistic.Log(L.RecommendationReasonIsProductionOrderFormat(rplan.DocEntry.ToString(), prodOrder.ItemNoSBO, prodOrder.InventoryUOMSBO,
                        prodOrder.PlannedQuantitySBO.ToString(), App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.DueDateSBO, prodOrder.DueTime)));
                    break;
                case VVMRPResourceTypeEnum.StockLevelMinimum:
                    mrpStatistic.Log(L.RecommendationReasonIsMinimalStockOfFormat(rplan.ResourceCode));
                    break;
                default:
                    break;
            }
        }
        #region internal mrp scenario data

        /// <summary>
        /// Reads the saved simulation data set for a scenario from its XML file. Returns null when
        /// the file does not exist, so callers must handle a missing snapshot.
        /// </summary>
        public BxPPSDataSet LoadMRPScenarioSimulationData(string scenarioCode)
        {
            string fName = GetMRPSimulationDataFilename(scenarioCode);
            BxPPSDataSet dst = new BxPPSDataSet();
            if (File.Exists(fName))
            {
                dst.ReadXml(fName);
            }
            else
            {
                dst = null;
            }

            return dst;
        }
        #endregion

        /// <summary>
        /// Collects each distinct data table referenced by the cached operation rows and then drops
        /// the cache reference. Does nothing when the cache is already null.
        /// </summary>
        public void ClearManufOperCache()
        {
            List<ManufacturingOperationDataTable> manufoperdts = new List<ManufacturingOperationDataTable>();
            if (myManufOperationRowCache != null)
            {
                foreach (string itemCode in myManufOperationRowCache.Keys)
                {
                    ManufacturingOperationRow row = myManufOperationRowCache[itemCode];
                    if (!manufoperdts.Contains((ManufacturingOperationDataTable)row.Table))
                        manufoperdts.Add((ManufacturingOperationDataTable)row.Table);
                }

                myManufOperationRowCache = null;
                for (int i = 0; i < manufoperdts.Count; i++)
                {
                    manufoperdts[i] = null;
                }
            }
        }

        public class MRPCheckItemEntry
        {
            public string ItemCode;
            internal bool HasBOM; // inits by the called method itself (so the users won't have to search the BOMs).
            internal ItemsRow Item;
            internal ProductionOrdersObjectRow ProdOrder;
            public decimal Quantity;
            public string Warehouse;
            public DateTime StartDate;
            public DateTime BeginDate;
            public DateTime EndDate;
            public DateTime DueDate;
            public VVAllocationStrategyEnum AllocationStrategy;
        }

        public enum AllocationStrategyTypeEnum
        {
            CalculateDates,
            AllocateFromEarliest,
            AllocateFromPreferred,
            AllocateFromDueDate
        }



        public class FeatureLimitGroup
        {
            public string Feature;
            /// <summary>
            /// Starts as an empty list, so work centers can be added right away.
            /// </summary>
            public List<String> WorkCenters = new List<String>();
            public int ParallelWorkCenterLimit;
        }

        #region Internal classes

        /// <summary>
        /// Maps dates to the start day of an inventory cycle. With a null cycle every date is its
        /// own start day. The constructor checks the configured day and fixes the reference date
        /// that the multiple-of-days case counts from.
        /// </summary>
        protected class CycleCalculator
        {
            private DateTime myRefDate;
            private InventoryCyclesRow myCycle;

            public CycleCalculator(InventoryCyclesRow cycle, DateTime currDate)
            {
                myCycle = cycle;
                if (myCycle == null)
                {
                }
                else
                {
                    // Day must be at least 1 for every frequency. Weekly cycles also allow at most
                    // 7 and monthly cycles at most 31; any unknown frequency throws.
                    if (BxCoreUtility.IsNullInt(myCycle.DaySBO) || myCycle.DaySBO < 1)
                        throw new Exception("InventoryCycle '" + myCycle.Name + "' , " + myCycle.FrequencySBO
                            + ", but it has invalid day: " + myCycle.DaySBO);

                    switch (myCycle.FrequencySBO)
                    {
                        case VVInventoryCycleFrequencyEnum.EveryWeek:
                            myRefDate = GetCycleStartDay(currDate);
                            if (myCycle.DaySBO > 7)
                                throw new Exception("InventoryCycle '" + myCycle.Name + "' , " + myCycle.FrequencySBO
                                            + ", but it has invalid day: " + myCycle.DaySBO);
                            break;
                        case VVInventoryCycleFrequencyEnum.EveryMonth:
                            myRefDate = GetCycleStartDay(currDate);
                            if (myCycle.DaySBO > 31)
                                throw new Exception("InventoryCycle '" + myCycle.Name + "' , " + myCycle.FrequencySBO
                                    + ", but it has invalid day: " + myCycle.DaySBO);
                            break;
                        case VVInventoryCycleFrequencyEnum.EveryMultipleOfDays:
                            // For fixed-length cycles the reference is the construction date
                            // itself, so cycle boundaries fall at whole multiples of the day count
                            // away from that date.
                            myRefDate = currDate.Date;
                            break;
                        default:
                            throw new Exception("Unknown cycle frequency type: " + myCycle.FrequencySBO);
                    }
                }

            }

            /// <summary>
            /// The key is the cycle start in the sortable "s" pattern with a time of 00:00:00, so
            /// all dates in one cycle share a key and keys sort in date order.
            /// </summary>
            public string GetDateKey(DateTime date)
            {
                return GetCycleStartDay(date).ToString("s");

            }

            /// <summary>
            /// Configured days 1 to 7 become .NET DayOfWeek values 0 to 6, so day 1 maps to Sunday.
            /// </summary>
            private int ConvertDOWSBOToNET(int cycleDayOfWeek)
            {
                return (int)cycleDayOfWeek - 1;
            }

            /// <summary>
            /// Returns the latest cycle start on or before the date, with the time part dropped.
            /// </summary>
            public DateTime GetCycleStartDay(DateTime date)
            {
                date = date.Date;
                if (myCycle == null)
                    return date;

                DateTime res = date;
                switch (myCycle.FrequencySBO)
                {
                    case VVInventoryCycleFrequencyEnum.EveryWeek:
                        int cycleDayOfWeek = ConvertDOWSBOToNET(myCycle.DaySBO);
                        // Moves back to the most recent configured weekday. For example, with day
                        // 2 (Monday, 1), a Wednesday (3) moves back 2 days, and a Sunday (0) moves
                        // back 7 + 0 - 1 = 6 days to the previous Monday.
                        if ((int)date.DayOfWeek >= cycleDayOfWeek)
                            res = date.AddDays(-((int)date.DayOfWeek - (int)cycleDayOfWeek));
                        else
                            res = date.AddDays(-(7 + (int)date.DayOfWeek - (int)cycleDayOfWeek));
                        break;
                    case VVInventoryCycleFrequencyEnum.EveryMonth:
                        int dayOfmonth = (int)myCycle.DaySBO;
                        if (dayOfmonth < 1 || dayOfmonth > 31)
                            throw new Exception("Inventory cycle day of month is: " + dayOfmonth + ", Cycle:" + myCycle.Name);

                        int calDayOfMonth;
                        int calDayOfPrevMonth;
                        int daysInCurMonth;
                        int daysInPreMonth;

                        calDayOfMonth = calDayOfPrevMonth = dayOfmonth; // here we not calculate day of week because we assume that dayOfWeek is positive all the time
                        DateTime cal = new DateTime(date.Year, date.Month, 1);
                        cal = cal.AddMonths(1);
                        cal = cal.AddDays(-1);
                        daysInCurMonth = cal.Day;
                        cal = new DateTime(date.Year, date.Month, 1);
                        cal = cal.AddDays(-1);
                        daysInPreMonth = cal.Day;
                        // The configured day is clamped to the length of each month. For example,
                        // day 31 in a 28-day month gives the 28th when the date is the 28th. An
                        // earlier date in that month gives the previous month's day, clamped to
                        // that month's length, such as its 31st when it has 31 days.
                        if (calDayOfMonth > daysInCurMonth)
                            calDayOfMonth = daysInCurMonth;
                        if (calDayOfPrevMonth > daysInPreMonth)
                            calDayOfPrevMonth = daysInPreMonth;
                        if (date.Day >= calDayOfMonth)
                            res = new DateTime(date.Year, date.Month, calDayOfMonth);
                        else
                        {
                            cal = new DateTime(date.Year, date.Month, 1);
                            cal = cal.AddMonths(-1);
                            // The first of the previous month plus the clamped day minus one lands
                            // on that day of the previous month.
                            res = cal.AddDays(calDayOfPrevMonth - 1);
                        }
                        break;
                    case VVInventoryCycleFrequencyEnum.EveryMultipleOfDays:
                        int freq = (int)myCycle.DaySBO;
                        int span = (int)((date - myRefDate).TotalDays);
                        // A date before the reference is shifted down by one cycle less a day, so
                        // the truncating division below still rounds down and the result lands on
                        // or before the date.
                        if (span < 0)
                            span -= freq - 1;
                        // The division is integer division on ints, so Math.Floor does not change
                        // its result. For example, with freq 7, a date 10 days after the reference
                        // gives span 10, 10 / 7 = 1 and a start 7 days after the reference. A date
                        // 3 days before it gives span -9, -9 / 7 = -1 and a start 7 days before
                        // the reference.
                        span = ((int)Math.Floor((double)(span / freq)) * freq);
                        res = myRefDate.AddDays(span);
                        break;
                }

                return res;
            }
        }

        #endregion
    }
}
