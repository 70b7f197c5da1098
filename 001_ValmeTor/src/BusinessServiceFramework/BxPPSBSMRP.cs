/*
 * Performs MRP planning for a resource. It scans a time-ordered resource plan for the first point
 * where stock falls below zero, either per warehouse or in total, optionally from or up to a date
 * and with a tolerance window. It resolves such a shortage by creating a temporary production
 * order, which it sizes by minimum and multiple and gives a negative doc entry. It then builds the
 * order's plan tree, adds its plans to the MRPDataHolder, and links the crossing and the order
 * plan to each other through DueDateRef and RequirementRef. State shared between calls includes
 * the block of MRP sequence numbers, the temporary doc entry counter and the lookup caches, while
 * InitializeGlobalParameters writes static allocator limits once per instance. The class also
 * hands material account work to MaterialAccountCalculator, collects production orders from
 * released shift changes, and logs applied tolerance and backorder times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.BusinessServiceFramework.MRP;
using System.Collections;
using BxLibCore.Cache;
using BxLibCore.Dictionary.SBOPreviousState;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : BxPPSService, IMRPItemDBCache
    {
        public const string SERVICE_NAME = "MRP";
        private const string MRPSEQUENCENAME = "MRPSEQ";
        private const string MRPSTOCKBALANCE = "@StkBal@";
        /// <summary>
        /// Number of sequence numbers requested from the service manager each time
        /// GetNextMRPSequence has used up the block in hand.
        /// </summary>
        private const int SEQBLOCKSIZE = 50;

        //Main service cache
        private String mySequenceNumCurrent;
        /// <summary>
        /// Together with mySequenceNumCurrent this bounds the block of MRP sequence numbers in
        /// hand: GetNextMRPSequence increments the current number until it reaches this last usable
        /// one, then both fields are replaced by a new block.
        /// </summary>
        private String mySequenceLastUsableNum;
        /// <summary>
        /// Cache fields without an initializer are null until assigned, while myEmpByFeatureCache,
        /// myProductTreeCodesByLineItemCodes and the two product tree operation dictionaries are
        /// created empty with the instance.
        /// </summary>
        private BxDictionary<String, MRP.ResourceAllocator.WCScalingTable> myWorkCenterScalingCache;
        /// <summary>
        /// GetItemRowCache returns this dictionary object itself, so every caller shares its
        /// entries and can change them.
        /// </summary>
        private BxDictionary<String, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow> myItemRowCache;
        private BxDictionary<int, BxPPSDataSets.BxPPSDataSet.ItemGroupRow> myItemGroupRowCache;
        private BxPPSDataSets.BxPPSDataSet.ItemsDataTable myItemsDataTableDummy; //Used for searching, nearly non-persistent
        private BxDictionary<String, BxPPSDataSets.BxPPSDataSet.ManufacturingOperationRow> myManufOperationRowCache;
        private BxDictionary<String, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow> myProductTreeCache;
        private BxDictionary<String,String> myVendorHolidayCodes;
        private BxDictionary<String, BxPPSHolidays> myHolidayCache;
        private BxDictionary<String, List<String>> myWCByFeatureCache;
        private BxDictionary<String, List<String>> myEmpByFeatureCache = new BxDictionary<string, List<string>>();
        /// <summary>
        /// Built with BxCoreUtility.DictionaryEqualityComparer, unlike myEmpByFeatureCache, so keys
        /// are matched by that comparer instead of default string equality.
        /// </summary>
        private BxDictionary<String, SortedList<String, bool>> myProductTreeCodesByLineItemCodes = new BxDictionary<string, SortedList<string, bool>>(BxCoreUtility.DictionaryEqualityComparer);
        private BxDictionary<String, BxPPSDataSets.BxPPSDataSet.WorkCenterRow> myWorkCentersByCodeCache;
        private BxDictionary<BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum,
            BxDictionary<String, BxPPSDataSets.BxPPSDataSet.IResourceRow>> myResourceCache;

        protected BxDictionary<String, BxPPSBSMRP.FeatureLimitGroup> myFeaturesHavingSpecialLimit;
        protected BxDictionary<String, BxPPSBSMRP.FeatureLimitGroup> myFeatureLimitByWorkCenter;

        protected BxDictionary<String, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList> myProdTreeOperationResourceRequirementsByProductTreeOperation = new BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList>();
        protected BxDictionary<String, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList> myProdTreeOperationSuppliersByProductTreeOperation = new BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList>();

        private BxDictionary<int, BxPPSDataSets.BxPPSDataSet.InventoryCyclesRow> myInventoryCycleCache;

        //Temporary working objects
        protected ValmeTor myAppUITmp;

        protected String myTempSequenceNumber;
        protected BxMRPDataSet myMRPDataSet;
        /// <summary>
        /// Guards InitializeGlobalParameters; the flag is per instance, while the values that
        /// method copies go to static fields.
        /// </summary>
        private bool myGlobalParametersInitialized = false;
        /// <summary>
        /// Counter behind GetTempDocEntry, which decrements before returning, so the first
        /// temporary entry is -1001, then -1002, and so on.
        /// </summary>
        private int myGetTempDocEntry = -1000;


        /// <summary>
        /// Both sequence fields start from LongToSequence(-1) and LongToSequence(-2). If
        /// SequenceToLong maps them back to -1 and -2, the current number is not below the last
        /// usable one, so the first GetNextMRPSequence call fetches a block instead of
        /// incrementing.
        /// </summary>
        public BxPPSBSMRP(BxPPSIDICore app) : base(app)
        {
            this.mySequenceNumCurrent = BxPPS_BLL.BxPPS_BLLModulesManager.Get(app.DBConnectionParams).LongToSequence( -1);
            this.mySequenceLastUsableNum = BxPPS_BLL.BxPPS_BLLModulesManager.Get(app.DBConnectionParams).LongToSequence(-2);
            this.myTempSequenceNumber = BxPPS_BLL.BxPPS_BLLModulesManager.Get(App.DBConnectionParams).LongToSequence(-1);
        }

        public override string ServiceName
        {
            get { return BxPPSBSMRP.SERVICE_NAME; }
        }

        /// <summary>
        /// Casts the base service manager, so the getter throws InvalidCastException if that object
        /// is not a BxPPSServiceManager.
        /// </summary>
        public BxPPSServiceManager ServiceManager
        {
            get { return (BxPPSServiceManager) base.ServiceManager; }
        }

        public virtual String GetNextMRPSequence()
        {
            return GetNextMRPSequence(true);
        }

        /// <summary>
        /// While the current number converts to a smaller long than the last usable one, it is
        /// incremented in place and returned. Otherwise a block of SEQBLOCKSIZE numbers is
        /// requested, both fields are overwritten, and the new current number is returned as it is.
        /// If a block sets current to 100 and last usable to 149, the fetching call returns 100,
        /// later calls return 101 through 149, and the call after 149 fetches again.
        /// </summary>
        public virtual String GetNextMRPSequence(bool createIfNotExists)
        {
            if (BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).SequenceToLong(this.mySequenceNumCurrent)
                < BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).SequenceToLong(this.mySequenceLastUsableNum))
            {
                BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).IncrementSequence(ref this.mySequenceNumCurrent);
                return this.mySequenceNumCurrent;
            }
            else
            {
                App.ServiceManager.GetSequenceBlock(BxPPSBSMRP.SEQBLOCKSIZE, out this.mySequenceNumCurrent, out this.mySequenceLastUsableNum);
                return this.mySequenceNumCurrent;
            }
        }

        /// <summary>
        /// Builds a calculator for this single item over the data holder and asks it for the
        /// earliest time the quantity is available; skipProdOrderDocEntry is passed straight
        /// through to FindEarliestQuantity.
        /// </summary>
        public DateTime CalculateMaterialAccountEarliest(DateTime nowDateTime, DateTime fromDateTime, String itemCode, decimal quantity, String uom, String warehouse, MRPDataHolder dholder, int skipProdOrderDocEntry)
        {
            MRP.MaterialAccountCalculator macalc = new MRP.MaterialAccountCalculator(itemCode, dholder, this, ServiceManager);
            return macalc.FindEarliestQuantity(quantity, uom, warehouse, nowDateTime, fromDateTime, skipProdOrderDocEntry);
        }

        /// <summary>
        /// A new calculator is created on every call over the given resource plans, with itemCode
        /// passed as given (null by default), and CalculateAll does the work.
        /// </summary>
        public void CalculateMaterialAccounts(MRPParameters mrpParameter, MRPResourcePlanSortedDict resourcePlanArray, String itemCode = null)
        {
            MRP.MaterialAccountCalculator macalc = new MRP.MaterialAccountCalculator(itemCode, resourcePlanArray, this, ServiceManager);
            macalc.CalculateAll();
        }

        /// <summary>
        /// Copies four allocation limits from the config service into static fields of
        /// ResourceAllocator, so they apply to every allocator in the process. The flag turns later
        /// calls on this instance into no-ops, so config changes made after the first call are not
        /// picked up by this instance.
        /// </summary>
        public void InitializeGlobalParameters()
        {
            if (myGlobalParametersInitialized)
                return;
            BxPPSConfigService conf = App.ServiceManager.ConfigService;
            MRP.ResourceAllocator.ALLOCATION_SEEKBACKMAXDAYS  = conf.MRPAlloc_SeekBackMaxDays;
            MRP.ResourceAllocator.ALLOCATION_SEEKFORWARDFROMDUEMAXDAYS  = conf.MRPAlloc_SeekForwardFromDueMaxDays;
            MRP.ResourceAllocator.PRODORDER_SAFECOMPLETIONFACTOR = conf.MRPAlloc_ProdOrderSafeCompletionFactor;
            MRP.ResourceAllocator.EARLIESTALLOCATIONFROMNOWHOURS = conf.MRPAlloc_EarliestAllocationFromNowHours;
            myGlobalParametersInitialized = true;
        }

        protected void DebugDumpPlan(MRPResourcePlanManager arr)
        {
            App.DebugWriteLine("--- Resource Plans ---");
        }

        /// <summary>
        /// Scans the time-ordered plan for the first point where stock drops below 0.000001, either
        /// per warehouse or in total depending on managedByWarehouse. A null toDateTime means no
        /// upper bound and a null fromDateTime means the whole plan is valid from the start. With
        /// findLastZeroCrossForTime the last negative entry sharing the first crossing's due time
        /// is returned instead, and zeroCrosses collects the crossings found. Either way a receipt of
        /// the crossing's due time that brings the balance back to zero or above covers it; without
        /// findLastZeroCrossForTime a negative entry crosses only if the receipts of its due time
        /// sorted after it leave it below zero, so the requirements of one minute are found in turn.
        /// </summary>
        protected SResPlan FindZeroCrossUpToDate(MRPResourcePlanSortedDict marr, bool managedByWarehouse, DateTime toDateTime, DateTime fromDateTime, bool findLastZeroCrossForTime, List<SResPlan> zeroCrosses = null, int toleranceTimeSeconds = 0, BxPPSMRPStatistics mrpStatistics = null)
        {
            bool fromDateValid = false;
            if (BxCoreUtility.IsNullDate(fromDateTime))
                fromDateValid = true;

            SResPlan ret = null;
            if (zeroCrosses != null)
                zeroCrosses.Clear();
            // The sorted values are copied into an array so that helpers can move the loop index
            // by ref: the fast-forward and the tolerance look-ahead both advance i past entries
            // they have consumed.
            SResPlan[] rpArr = new SResPlan[marr.Count];
            marr.Values.CopyTo(rpArr, 0);
            int rpArrLen = rpArr.Length;
            for (int i = 0; i < rpArrLen; i++)
            {
                SResPlan curr = rpArr[i];
                // Entries are in time order, so the first entry past toDateTime ends the scan; a
                // crossing held at that point is returned, otherwise null.
                if (!BxCoreUtility.IsNullDate(toDateTime) && curr.DueDateTime > toDateTime)
                {
                    break;
                }

                // Runs once, on the first entry at or after fromDateTime. If the balance there is
                // already under 0.000001 and the entry is a receipt, the index moves forward
                // within the same due time, so the entry checked below is the first issue of that
                // time or the group's last entry.
                if ((!BxCoreUtility.IsNullDate(fromDateTime)) && curr.DueDateTime >= fromDateTime && (!fromDateValid))
                {
                    fromDateValid = true; // Now we are in a valid area- when fromdate is specified
                    if
                    (
                           (managedByWarehouse && (curr.WarehouseQuantity < 0.000001m))
                        || ((!managedByWarehouse) && curr.TotalQuantity < 0.000001m)
                    )
                    {
                        //Go forward to the last quantity of this sequence (because the last entry is the one which is decisive)
                        if (curr.DeltaQuantity >= 0)
                            FindZero_FastForwardToLastPlus(ref i, rpArr, ref curr);
                    }
                }

                // A crossing is held, so the scan continues only to settle entries of the same due
                // time, and the first entry with a later due time returns it.
                if (ret != null)
                {
                    if (curr.DueDateTime != ret.DueDateTime)
                    {
                        return ret;
                    }
                    // Within the same due time, an entry with a delta below 0.000001 becomes the
                    // result when grouping, so the last such entry wins (ungrouped, the first
                    // stays); a receipt that brings the balance back to zero or above at that time
                    // covers the cross.
                    if (curr.DeltaQuantity < 0.000001m)
                    {
                        if (findLastZeroCrossForTime)
                            ret = curr;
                    }
                    else if (!FindZero_IsNegativeAndMoreThanMin(curr, managedByWarehouse))
                    {
                        // The receipt lifted the balance to at least -0.000001, so the held
                        // crossing and the collected list are dropped and the next entry is
                        // checked as a possible new first crossing.
                        ret = null;
                        if (zeroCrosses != null)
                            zeroCrosses.Clear();
                    }
                }
                else
                {
                    //First zero cross
                    if (fromDateValid)
                    {
                        // is negative now or at time tolerance interval?
                        if (FindZero_IsNegativeWithToleranceTime(ref i, rpArr, curr, managedByWarehouse, toleranceTimeSeconds, mrpStatistics)
                            && (findLastZeroCrossForTime || FindZero_BalanceLeftAtDueTime(marr, curr, managedByWarehouse) < -0.000001m))
                        {
                            // Only the entry that opens a crossing is added here. Later entries
                            // that replace ret at the same due time are not added, and a reset
                            // clears the list, so it holds at most one entry when the method
                            // returns.
                            if (findLastZeroCrossForTime)
                            {
                                if (zeroCrosses != null)
                                    zeroCrosses.Add(curr);
                            }
                            // When the tolerance look-ahead found cover, the condition above is
                            // false and i has already jumped onto the covering entry, so the loop
                            // resumes after it.
                            ret = curr;
                        }
                    }
                }
            }
            // Reached when the plan ends: the result is either null or a crossing at the last due
            // time scanned.
            return ret;
        }

        /// <summary>
        /// For each row whose status is Released, queries the resource allocations of that work
        /// center for that single day and collects the doc entries of production order allocations.
        /// Each doc entry appears once, in the order it was first met, and one query runs per
        /// released row.
        /// </summary>
        public List<int> GetReleasedProductionOrderDocEntriesFromChangeResult(BxPPSDataSets.BxPPSDataSet.ShiftChangeReportDataTable changeResults)
        {
            List<int> ret = new List<int>();
            foreach (BxPPSDataSets.BxPPSDataSet.ShiftChangeReportRow row in changeResults)
            {
                if (row.ChangeStatusTrans == BxPPSDataSet.VVShiftChangeStatusEnum.Released)
                {
                    BxPPSDataSet.ResourceAllocationDataTable allocData = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule()
                        .ResourceAllocationQueryByDateAndResourceIdentifiers(App.DBConnectionParams, new List<string>(new string[]{row.WorkCenterTrans}), row.DayTrans, row.DayTrans);
                    foreach (BxPPSDataSet.ResourceAllocationRow allocrow in allocData)
                    {
                        if (allocrow.AllocationType == BxPPSDataSet.VVAllocationTypeEnum.ProdOrder)
                            if (!ret.Contains(allocrow.ProductionOrderDocEntry))
                                ret.Add(allocrow.ProductionOrderDocEntry);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Despite the names, both figures are in days. The gap between the two due times is
        /// rounded to two decimals of days, and backorderTimeSeconds is divided by 86400, so 172800
        /// seconds gives 2. The text is added to the statistics as an Information entry.
        /// </summary>
        protected void LogBackorderApplied(SResPlan originalZeroCross, SResPlan backOrderZeroCross, BxPPSMRPStatistics mrpStats, int backorderTimeSeconds)
        {
            //No zero cross found, but backorder time defined
            //Calculate zero cross time for first item:
            BxLib.BxSBOValueFormaterService formater = App.ServiceManager.OpenBxSBOValueFormater();

            DateTime zeroTime = originalZeroCross.DueDateTime;
            DateTime backorderZeroTime = backOrderZeroCross.DueDateTime;

            //Write to log:
            double appliedHours = BxCoreUtility.Round((backorderZeroTime - zeroTime).TotalDays, 2);
            double maxHours = backorderTimeSeconds / 3600.0 / 24;
            String what = BxPPSLocalization.L.BackorderTimeAppliedItemFormat(originalZeroCross.ResourceCode, formater.DateTimeToString(zeroTime), formater.DateTimeToString(backorderZeroTime), appliedHours, maxHours);
            mrpStats.ErrorLogAdd(BxPPSDataSet.VVMRPErrorEntryTypeEnum.Information, what, what, 0, 0);
        }

        /// <summary>
        /// Reports in hours. A shortage at 10:00 covered at 10:45, with 3600 seconds allowed, logs
        /// 0.75 of 1 hour as an Information entry.
        /// </summary>
        protected void FindZero_LogToleranceApplied(SResPlan originalZeroCross, SResPlan fulfill, BxPPSMRPStatistics mrpStats, int allowedToleranceSeconds)
        {
            BxLib.BxSBOValueFormaterService formater = App.ServiceManager.OpenBxSBOValueFormater();
            DateTime zeroTime = originalZeroCross.DueDateTime;
            DateTime fulfillZeroTime = fulfill.DueDateTime;
            double appliedHours = BxCoreUtility.Round((fulfillZeroTime - zeroTime).TotalHours,2);

            double maxHours = allowedToleranceSeconds / 3600.0;
            String what = BxPPSLocalization.L.ToleranceTimeAppliedItemNegativeDateFormat(originalZeroCross.ResourceCode, formater.DateTimeToString(zeroTime), formater.DateTimeToString(fulfillZeroTime), appliedHours, maxHours);
            mrpStats.ErrorLogAdd(BxPPSDataSet.VVMRPErrorEntryTypeEnum.Information, what, what, 0, 0);
        }

        //Invoke this method when wanting to find first zero cross in manner that Find FIRST Zero-crossing.. Clause 3.
        private bool FindZero_IsNegativeWithToleranceTime(ref int idx, SResPlan[] rpArr, SResPlan curr, bool managedByWarehouse, int toleranceTimeSeconds, BxPPSMRPStatistics mrpStats)
        {
            //Ok, find first one that is negative:
            //If one item is negative in warehouse but the rest is in another warehouse, it does not really matter
            if (FindZero_IsNegativeAndMoreThanMin(curr, managedByWarehouse))
            {
                //Item is negative, if allowed tolerance time, look backwards:
                if (toleranceTimeSeconds <= 0)
                    return true; //soorry, item is negative and not allowed to apply tolerance time
                else
                {
                    // Only reached for a shortage when a positive tolerance is given. Later
                    // entries are scanned up to toleranceTimeSeconds after the due time, and the
                    // first whose balance is not below -0.000001 covers the shortage: it moves the
                    // caller's index onto itself, is logged, and makes the result false. If none
                    // covers it within the window, the result is true. With 7200 seconds, a
                    // shortage at 08:00 is covered by a non-negative balance at 09:30, but not by
                    // one at 10:30.
                    DateTime noDaysLater = curr.DueDateTime.AddSeconds(toleranceTimeSeconds);

                    //Items list is sorted by time, lets go forward in list:
                    for (int i = idx + 1; i < rpArr.Length; i++)
                    {
                        SResPlan next = rpArr[i];
                        if (next.DueDateTime > noDaysLater)
                        {
                            break;
                        }

                        if (!FindZero_IsNegativeAndMoreThanMin(next, managedByWarehouse))
                        {
                            //Ah quantity was not negative in next items!, lets apply the tolerance time
                            idx = i;
                            // The log call uses mrpStats, so callers that pass a positive
                            // tolerance also pass statistics.
                            FindZero_LogToleranceApplied(curr, next, mrpStats, toleranceTimeSeconds);
                            return false;
                        }
                    }

                    //Couldn't apply tolerance, everythign negative after curr:
                    return true;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// The threshold -0.000001 treats tiny negative rounding remainders of decimal sums as empty
        /// stock; an empty stock is no shortage.
        /// </summary>
        private bool FindZero_IsNegativeAndMoreThanMin(SResPlan curr, bool managedByWarehouse)
        {
            //Ok, find first one that is negative:
            //If one item is negative in warehouse but the rest is in another warehouse, it does not really matter
            return ((managedByWarehouse && (curr.WarehouseQuantity < -0.000001m))
                || ((!managedByWarehouse) && curr.TotalQuantity < -0.000001m))
                ;
        }

        /// <summary>
        /// The balance (per warehouse or in total) the plan leaves at its due time: its own plus the
        /// receipts of that due time sorted after it. For example -5 (balance -5), -2 (-7) and a
        /// receipt of 5 (-2) in one minute leave the first entry at 0 and the second at -2.
        /// </summary>
        private decimal FindZero_BalanceLeftAtDueTime(MRPResourcePlanSortedDict marr, SResPlan plan, bool managedByWarehouse)
        {
            decimal balance = managedByWarehouse ? plan.WarehouseQuantity : plan.TotalQuantity;
            bool after = false;
            // Walks the whole dictionary in order. Only entries after the plan itself that have
            // its exact due time and a positive delta (and, per warehouse, the same warehouse) are
            // added.
            foreach (SResPlan next in marr.Values)
            {
                if (after && next.DueDateTime == plan.DueDateTime && next.DeltaQuantity > 0 && (!managedByWarehouse || next.Warehouse == plan.Warehouse))
                    balance += next.DeltaQuantity;
                // Set after the test, so the plan's own delta, which is already inside its
                // balance, is never added a second time.
                after = after || next == plan;
            }
            return balance;
        }

        /// <summary>
        /// Moves curr and idx onto following entries of the same due time as long as the entry just
        /// taken is a receipt, stopping after it lands on the first issue or at the group's last
        /// entry. With deltas +3, +2, -4, +1 at one due time, starting at +3 ends on -4.
        /// </summary>
        private void FindZero_FastForwardToLastPlus(ref int idx, SResPlan[] rpArr, ref SResPlan curr)
        {
            // Callers start only from a receipt; starting from an issue throws.
            if (curr.DeltaQuantity < 0)
                throw new Exception("Invalid SResPlan, DeltaQty should be >= 0");

            for (int i = idx + 1; i < rpArr.Length; i++)
                if ((curr.DueDateTime == rpArr[i].DueDateTime) && (curr.DeltaQuantity >= 0))
                {
                    curr = rpArr[i];
                    idx = i;
                }
                else
                    return;
        }

        /// <summary>
        /// Scans from fromDate with no upper bound and passes the list for crossings at the same
        /// time.
        /// </summary>
        protected SResPlan FindZeroCrossFromDate(MRPResourcePlanSortedDict marr, bool managedByWarehouse, DateTime fromDate, bool findLastZeroCrossForTime, List<SResPlan> zeroCrossesAtSameTime, int toleranceTimeSeconds, BxPPSMRPStatistics mrpStatistics)
        {
            return FindZeroCrossUpToDate(marr, managedByWarehouse, BxCoreUtility.NULL_Date, fromDate, findLastZeroCrossForTime, zeroCrossesAtSameTime, toleranceTimeSeconds, mrpStatistics);
        }

        /// <summary>
        /// Scans the whole plan with no date bounds and collects no list of crossings.
        /// </summary>
        protected SResPlan FindZeroCross(MRPResourcePlanSortedDict marr, bool managedByWarehouse, bool findLastZeroCrossForTime, int toleranceTimeSeconds, BxPPSMRPStatistics mrpStatistics)
        {
            return FindZeroCrossUpToDate(marr, managedByWarehouse, BxCoreUtility.NULL_Date, BxCoreUtility.NULL_Date, findLastZeroCrossForTime, null, toleranceTimeSeconds, mrpStatistics);
        }

        /// <summary>
        /// Raises the quantity to the item's minimum, then rounds it up to the next multiple of
        /// OrderMultipleSBO, so the result can exceed the minimum. For example, 7 with a minimum of
        /// 10 and a multiple of 4 becomes 10, then ceiling(2.5) times 4 gives 12. A multiple of 0
        /// skips the rounding.
        /// </summary>
        protected decimal FixupOrderQuantity(decimal quantityD, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow item)
        {
            decimal resultQ = quantityD;
            if (resultQ < item.MinOrderQuantitySBO)
                resultQ = item.MinOrderQuantitySBO;
            if (item.OrderMultipleSBO != 0m)
            {
                resultQ = Math.Ceiling(resultQ / item.OrderMultipleSBO) * item.OrderMultipleSBO;
            }

            return resultQ;
        }

        /// <summary>
        /// Wraps an existing production order as a plan with Manual origin; a disassembly order
        /// gets a negated quantity, so 5 becomes -5.
        /// </summary>
        protected SResPlanProductionEnter CreateProductionEnterForExistingPlannedProdOrder(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, String uom)
        {
            SResPlanProductionEnter planProductionEnter = new SResPlanProductionEnter();
            decimal q = prodOrder.PlannedQuantitySBO;
            if (prodOrder.ProductionOrderTypeSBO == BxPPSDataSet.VVProductionOrderTypeEnum.Disassembly)
                q = -q;
            planProductionEnter.Initialize(prodOrder.ItemNoSBO, BxPPSDataSet.VVMRPResourceTypeEnum.ProdOrder, prodOrder.AbsoluteEntrySBO, 0, q, false,
                    prodOrder.WarehouseSBO, uom, prodOrder.DueDateSBO, prodOrder.DueTime, BxPPSDataSet.VVOrderOriginEnum.Manual);
            planProductionEnter.DocNumber = prodOrder.DocumentNumberSBO;
            planProductionEnter.MRPState = 1;
            return planProductionEnter;
        }

        /// <summary>
        /// Plans a new order for the crossed resource at the date and time parts of dueDateTime,
        /// with PlannedExternalByRule origin, and points it back to the crossing through
        /// RequirementRef.
        /// </summary>
        protected SResPlanProductionEnter CreateProductionEnter(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, SResPlan zeroCrossItem, DateTime dueDateTime, decimal quantity, String uom, string warehouse)
        {
            SResPlanProductionEnter planProductionEnter = new SResPlanProductionEnter();
            planProductionEnter.Initialize(zeroCrossItem.ResourceCode, BxPPSDataSet.VVMRPResourceTypeEnum.ProdOrder, prodOrder.AbsoluteEntrySBO, 0, quantity, false,
                    warehouse, uom, dueDateTime.SplitDateTimeIntoDatePart(), dueDateTime.SplitDateTimeIntoTimePart(), BxPPSDataSet.VVOrderOriginEnum.PlannedExternalByRule);
            planProductionEnter.MRPState = 1;
            planProductionEnter.RequirementRef = zeroCrossItem;
            return planProductionEnter;
        }

        /// <summary>
        /// Temporary entries run -1001, -1002 and so on, so every one is negative; IsTempDocEntry
        /// treats any negative entry as temporary.
        /// </summary>
        protected int GetTempDocEntry()
        {
            myGetTempDocEntry--;
            return myGetTempDocEntry;
        }

        internal static bool IsTempDocEntry(int docEntry)
        {
            return docEntry < 0;
        }

        /// <summary>
        /// Resolves a shortage with a new temporary production order. It sizes and places the
        /// order, builds its plan tree, adds the line plans, the order and its enter plan to the
        /// data holder, and links the crossings to it. Throws when the BOM tree or the plan tree
        /// cannot be built, or when statistics are given and the parent production order of a
        /// component crossing cannot be found.
        /// </summary>
        protected SResPlanProductionEnter ResolveZeroCrossByProduction(MRPParameters mrpParam, MRPDataHolder dholder, SResPlan zeroCrossItem, bool managedByWarehouse, BxPPSMRPStatistics mrpStatistic, List<SResPlan> zeroCrossesAtSameTime)
        {
            App.DebugWriteLine("ResolveByProduction: " + zeroCrossItem.ToString());

            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow item = GetItemRow(zeroCrossItem.ResourceCode);
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow bomTree = GetBOMTreeWithExtendedData(zeroCrossItem.ResourceCode);
            if (bomTree == null)
                throw new Exception(BxPPSLocalization.L.CannotLoadBOMTreeForItemFormat(zeroCrossItem.ResourceCode));
            // 1.2 If the zero crossing time's BOM is a recipe and doesn't include item's lead time, difference is ignored.
            if (bomTree.TreeTypeSBO == BxPPSDataSet.VVTreeTypesEnum.RecipeOrder)
            {
                // The zero lead time is written to the row object GetItemRow returned, so any
                // other holder of that same object sees it too.
                item.LeadTimeSBO = 0;
            }

            Decimal quantity = zeroCrossItem.Quantity;
            // The BOM's target warehouse is used unless planning is per warehouse and no special
            // warehouse source is set; in that case the order goes to the shortage's warehouse.
            String toWarehouse = bomTree.ToWarehouseSBO;
            if (managedByWarehouse && !mrpParam.UseSpecialWHSourceForSalesAndProdOrders)
                toWarehouse = zeroCrossItem.Warehouse;

            // 2 When the zero cross point is invalid (or zero-crossing doesn't exist), and further order quantities and feature limits are taken into account, on the zero crossing point a new production order must be added to satisfy demand and supply.
            // 2.2 Order quantities affects for zero cross resource item order quantity (QUANT in item master data)

            //  - Also for Production Orders minimum order size must be taken into account: item.ordering.min-quantity
            //  - minimum affects in sub plan's new sum value. New sum value must be increased if required by this parameter.
            Decimal origQuantity = quantity;
            // origQuantity keeps the shortage quantity, because the log reports it next to the
            // adjusted quantity.
            if (mrpParam.UseProductionOrderMinAndMultipleQuantity)
                quantity = FixupOrderQuantity(quantity, item);

            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = ServiceManager.OpenBxPPSBSProductionOrder().CreateProductionOrder(bomTree,
                                    GetItemRow(bomTree.TreeCodeSBO), quantity, new BxPPSBSProductionOrder.GetSequenceNumberDelegate(this.GetTempSequenceNumber));
            // The temporary negative entry also serves as the document number, and the order takes
            // the shortage's due date, due time and the chosen warehouse.
            prodOrder.AbsoluteEntrySBO = GetTempDocEntry();
            prodOrder.DocumentNumberSBO = prodOrder.AbsoluteEntrySBO;
            prodOrder.DueDateSBO = zeroCrossItem.DueDate;
            prodOrder.DueTime = zeroCrossItem.DueTime;
            prodOrder.WarehouseSBO = toWarehouse;
            // For a forward-planned crossing, allocation may begin at the run's current date.
            if (zeroCrossItem.IsForward)
            {
                prodOrder.AllocateBeginDT = mrpParam.DateNow;
            }

            SResPlanProductionEnter planProdOrderEnter = CreateProductionEnter(prodOrder, zeroCrossItem, BxCoreUtility.JoinDateTimeComposite(prodOrder.DueDateSBO, prodOrder.DueTime), quantity, item.InventoryUOMSBO, toWarehouse);
            // The plan's DocEntry is copied into DocNumber, so the plan carries the same number as
            // its order.
            planProdOrderEnter.DocNumber = planProdOrderEnter.DocEntry;

            if (mrpStatistic != null)
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow recommendedProductionOrder = null;
                // For a component crossing, the parent production order is looked up in the data
                // holder first, then in the database, and a missing one throws; it is passed on to
                // LogRecommendationReason.
                if (zeroCrossItem.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.ProdOrderComponent)
                {
                    recommendedProductionOrder = dholder.GetProdOrder(zeroCrossItem.DocEntry);
                    if (recommendedProductionOrder == null)
                    {
                        //Retrieve:
                        recommendedProductionOrder = this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(this.App.DBConnectionParams, zeroCrossItem.DocEntry);
                    }
                    if (recommendedProductionOrder == null)
                        throw new Exception(BxPPSLocalization.L.CannotFindProductionOrderForDocEntryFormat(zeroCrossItem.DocEntry.ToString()));
                }
                mrpStatistic.Log(BxPPSLocalization.L.RecommendingProductionOrderOrigQtyOfDueFormat(prodOrder.DocumentNumberSBO.ToString(), quantity.ToString(), item.InventoryUOMSBO, origQuantity.ToString(), item.ItemCodeSBO, item.ItemNameSBO, App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.DueDateSBO, prodOrder.DueTime)));
                LogRecommendationReason(zeroCrossItem, mrpStatistic, recommendedProductionOrder);
            }

            // These overwrite values set by CreateProductionEnter: the delta becomes the full
            // quantity and MRPState becomes 4.
            planProdOrderEnter.IsForward = zeroCrossItem.IsForward;
            planProdOrderEnter.DeltaQuantity = planProdOrderEnter.Quantity;
            planProdOrderEnter.OrderOrigin = BxPPSDataSet.VVOrderOriginEnum.PlannedExternalByRule;
            planProdOrderEnter.MRPState = 4;

            MRPCore_AddResPlanToLog(planProdOrderEnter, MRP.MRPCoreDebug.MRPDebugLogType.Generated, mrpStatistic);

            // The plan tree is built for the order, and the plans of its lines are added to the
            // holder before the order and its own enter plan are registered.
            ProdOrderRPTreeNode rootNode = ProdOrderRPTreeNode.CreateProdOrderRPTree(App, App.ServiceManager, prodOrder, this);
            if (rootNode == null)
                throw new Exception("rootNode is null! ItemCode=" + zeroCrossItem.ResourceCode);
            this.AddProdOrderLinesResPlansToDHolder(rootNode, dholder, mrpStatistic, planProdOrderEnter, false);

            dholder.AddProductionOrderWithRPTree(prodOrder, rootNode);

            // The crossing points to the new enter plan through DueDateRef, and every crossing
            // collected for the same time points to that same plan, so one order answers the whole
            // group.
            zeroCrossItem.DueDateRef = planProdOrderEnter;
            planProdOrderEnter.RequirementRef = zeroCrossItem;

            if (zeroCrossesAtSameTime != null)
            {
                foreach (SResPlan zeroCrossI in zeroCrossesAtSameTime)
                {
                    zeroCrossI.DueDateRef = planProdOrderEnter;
                }
            }

            dholder.AddResourcePlan(planProdOrderEnter);

            // The second log reads the order's BeginDate and BeginTime after the plan tree and
            // line plans exist, and repeats the parent lookup of the first log.
            if (mrpStatistic != null)
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow recommendedProductionOrder = null;
                if (zeroCrossItem.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.ProdOrderComponent)
                {
                    recommendedProductionOrder = dholder.GetProdOrder(zeroCrossItem.DocEntry);
                    if (recommendedProductionOrder == null)
                    {
                        //Retrieve:
                        recommendedProductionOrder = this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(this.App.DBConnectionParams, zeroCrossItem.DocEntry);
                    }
                    if (recommendedProductionOrder == null)
                        throw new Exception(BxPPSLocalization.L.CannotFindProductionOrderForDocEntryFormat(zeroCrossItem.DocEntry.ToString()));
                }
                mrpStatistic.Log(BxPPSLocalization.L.ProductionOrderCalculatedBeginFormat(prodOrder.DocumentNumberSBO.ToString(), App.ServiceManager.OpenBxSBOValueFormater().DateTimeToString(prodOrder.BeginDate, prodOrder.BeginTime)));
                LogRecommendationReason(zeroCrossItem, mrpStatistic, recommendedProductionOrder);
            }

            return planProdOrderEnter;
        }

        //Caching methods:
        public BxDictionary<String, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow> GetItemRowCache()
        {
            return myItemRowCache;
        }
    }
}
