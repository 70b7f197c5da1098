/*
 * Finds time on resource capacity for one production operation by scanning capacity segments one
 * day window at a time, moving forward or backward from a start point and never past the due date.
 * The constructor stores the segment managers and the scaling table. Initialize must then run
 * before any scan, since it creates the segment lists, sets the direction and places the date
 * cursor. Loaded segments are sorted by date and preferred work center, and ComputeDurations turns
 * a segment's time into a possible quantity with setup, teardown and safety time. AddAllocation
 * rounds the times, records a proposed allocation and updates the run statistics, and derived
 * classes supply stepping and available durations.
 */
using System;
using System.Collections.Generic;

using BxLibCore;

using ValmeTor;
using ValmeTor.BusinessObjectFramework;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// This class is abstract; it's derived classes are required to provide it with segment managers,
    /// operation-requirements details, allocations to free segments, etc. However, this class can be
    /// used through its public interface.
    /// </summary>
    public abstract class OperationAllocatorAlgorithm
    {

        #region Constants and fields ##############################################

        /// <summary>
        /// Each QueryOneMoreWindow call moves myCurrentDate by this many days and queries one
        /// window of this length. With 1, a forward step from day D-1 lands on D and queries D to
        /// D+1.
        /// </summary>
        public const int WINDOWDAYS = 1;
        public const bool IGNOREOVERTIMEFORCHAIN = true;
        /// <summary>
        /// Gap handed in through Initialize. It stays zero until Initialize assigns it.
        /// </summary>
        protected decimal myTeardownGap = 0.0m;

        /// <summary>
        /// Set by QueryOneMoreWindow once the cursor steps beyond myDueDate. The loading loop in
        /// Initialize stops on it.
        /// </summary>
        protected bool myCannotAllocateWithinDueDate = false;
        /// <summary>
        /// Copied from Initialize. Only derived classes use it.
        /// </summary>
        protected int myMaxDelayForPreferredWC;

        /// <summary>
        /// Main segment manager that every window query goes through. The constructor also reads
        /// the config service through its App, so it must not be null.
        /// </summary>
        protected ResourceCapacitySegmentManagerBase myResCapSegManager; 
        /// <summary>
        /// Amount-aware managers for employee, tool and constraint capacity. They are stored as
        /// they are passed in, for derived classes to use.
        /// </summary>
        protected ResourceCapacitySegmentManagerWithAmount myResCapSegManagerEmployee;
        protected ResourceCapacitySegmentManagerWithAmount myResCapSegManagerTool;
        protected ResourceCapacitySegmentManagerWithAmount myResCapSegManagerConstraint;
        /// <summary>
        /// Operation parameters set by Initialize. ComputeDurations and CheckBreakType read them,
        /// so they must be set before either runs.
        /// </summary>
        protected OperationParams myOpParams;

        /// <summary>
        /// Segments gathered so far across all queried windows. Each window's segments are appended
        /// in sorted order. It is null until Initialize creates it, so QueryOneMoreWindow cannot
        /// run before Initialize.
        /// </summary>
        protected List<ResourceCapacitySegmentManagerBase.CapacitySegment> myLoadedSegments = null;
        /// <summary>
        /// Each segment passed to AddAllocation is appended here. A segment that gets more than one
        /// allocation appears once per allocation.
        /// </summary>
        protected List<ResourceCapacitySegmentManagerBase.CapacitySegment> myAllocatedSegments;
        /// <summary>
        /// Gives the per-segment scaling used by ComputeDurations, and the job-time scales keyed by
        /// resource code that the sorters use.
        /// </summary>
        protected ResourceAllocator.WCScalingTable myWCScalingTable;

        protected DateTime myMRPParamFromDate;
        protected DateTime myMRPParamToDate;
        /// <summary>
        /// Scan cursor. Each window query moves it by WINDOWDAYS in the scan direction.
        /// </summary>
        protected DateTime myCurrentDate;
        /// <summary>
        /// Due-date limit. It is the upper bound for a forward scan and the lower bound for a
        /// backward scan.
        /// </summary>
        protected DateTime myDueDate;
        /// <summary>
        /// Initialize starts it at MinValue for a forward scan and MaxValue for a backward one, so
        /// that any real allocation time compares as later or earlier.
        /// </summary>
        protected DateTime myLastDateTimeAllocated;
        protected bool myAllowOvertime;
        protected bool myIsForward;
        protected BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum myResourceType;
        protected BxPPSConfigService myConfigService;

        /// <summary>
        /// Segments that end before this moment are not loaded.
        /// </summary>
        protected DateTime myNowDateTime;
        /// <summary>
        /// Bounds captured before Initialize overwrites its ref parameters. QueryOneMoreWindow
        /// filters segments against these saved values, not against the moved cursor.
        /// </summary>
        protected DateTime myOriginalEarliestDateTime;
        protected DateTime myOriginalLatestDateTime;

        /// <summary>
        /// Built on first access from myWCScalingTable. Later changes to the table are not
        /// reflected in it.
        /// </summary>
        private BxDictionary<string, decimal> myJobTimeScalesByResourceCode = null;
        /// <summary>
        /// Sorters created on demand. Setting _PreferredResource discards them so that they are
        /// rebuilt with the new preferred resource.
        /// </summary>
        private CapacitySegmentsSorterByDateAscAndPreferredWorkCenter myCapacitySegmentsSorterByDateAscAndPreferredWorkCenter;
        private CapacitySegmentsSorterByDateDescAndPreferredWorkCenter myCapacitySegmentsSorterByDateDescAndPreferredWorkCenter;
        private string myPreferredResource;

        /// <summary>
        /// AddAllocation reports to this object, so it must be assigned before any allocation is
        /// added.
        /// </summary>
        protected AllocationStrategyRunStats myAllocateRunStats;
        #endregion

        #region Interfaces to implement #############

        /// <summary>
        /// This method creates a new segment of segment given as paarameter, *step*ped towards 
        /// the future or past, depending on the implementator.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="resourceIdentifiers"></param>
        /// <param name="preferredResource"></param>
        /// <param name="unlocatedQuantity"></param>
        /// <param name="allowOvertime"></param>
        /// <returns></returns>
        protected abstract ResourceCapacitySegmentManagerBase.CapacitySegment StepSegment(ResourceCapacitySegmentManagerBase.CapacitySegment source, ResourceAllocator.ProposedAlloc lastAlloc,
            List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, decimal unlocatedQuantity,
            bool allowOvertime);

        /// <summary>
        /// This method should result with the total amount of time availabale for the job at the
        /// scanned segment
        /// </summary>
        /// <param name="segment"></param>
        /// <param name="availableJobDuration"></param>
        protected abstract void ComputeAvailableJobDuration(ResourceCapacitySegmentManagerBase.CapacitySegment segment,
                        out decimal availableJobDuration);

        /// <summary>
        /// This method should give the boundaries of the job, 
        ///     which will be alloced at the scanned segment and the required amount of material
        /// </summary>
        /// <param name="currentSegment"></param>
        /// <param name="possibleQuantity"></param>
        /// <param name="unlocatedQuantity"></param>
        /// <param name="plannedJobTime"></param>
        /// <param name="quantityToAllocate"></param>
        /// <param name="allocFromDateTime"></param>
        /// <param name="allocToDateTime"></param>
        protected abstract void ComputeAllocationDateTimes(ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment,
            decimal possibleQuantity, decimal unlocatedQuantity, decimal localJobTime, decimal setupDuration, decimal teardownDuration, decimal safetyDuration,
            out decimal plannedJobTime, out decimal quantityToAllocate, out DateTime allocFromDateTime, out DateTime allocToDateTime);

        #endregion

        /// <summary>
        /// Merges proposed allocations into combined entries. For each input that has not yet been
        /// absorbed, it builds a new ProposedAlloc from it and scans the whole input list for a
        /// mergeable entry that has not been absorbed. On a match it merges that entry, marks it
        /// absorbed and restarts the scan. A full pass with no merge ends the entry. A null input
        /// returns an empty list. For example, if A only becomes mergeable with B after absorbing
        /// C, the restart lets A+C pick up B later in the same loop.
        /// </summary>
        public static List<ResourceAllocator.ProposedAlloc> MergeProposedAllocationsWherePossible(List<ResourceAllocator.ProposedAlloc> proposedAllocations)
        {
            List<ResourceAllocator.ProposedAlloc> result = new List<ResourceAllocator.ProposedAlloc>();
            List<ResourceAllocator.ProposedAlloc> mergedAllocations = new List<ResourceAllocator.ProposedAlloc>();
            if (proposedAllocations != null)
            {
                foreach (ResourceAllocator.ProposedAlloc alloc in proposedAllocations)
                {
                    // Inputs already merged into an earlier result entry do not start an entry of
                    // their own.
                    if (mergedAllocations.Contains(alloc))
                        continue;
                    ResourceAllocator.ProposedAlloc mergedAlloc = new ResourceAllocator.ProposedAlloc(alloc);
                    result.Add(mergedAlloc);
                    bool mergedAny;
                    // The scan restarts after each merge because merging changes the entry's
                    // extent. An input rejected earlier in the pass may now pass IsMergeable. The
                    // break also ends the foreach after the match is marked absorbed.
                    do
                    {
                        mergedAny = false;
                        foreach (ResourceAllocator.ProposedAlloc other in proposedAllocations)
                        {
                            if (mergedAllocations.Contains(other))
                                continue;
                            if (mergedAlloc.IsMergeable(other))
                            {
                                mergedAlloc.Merge(other);
                                mergedAllocations.Add(other);
                                mergedAny = true;
                                break;
                            }
                        }
                    } while (mergedAny);
                }
            }
            return result;
        }

        #region Constructors #############################################################


        /// <summary>
        /// Stores the managers, the scaling table and the MRP date range. No segments are loaded
        /// here; the per-operation state is set up by Initialize.
        /// </summary>
        public OperationAllocatorAlgorithm(
            ResourceCapacitySegmentManagerBase resCapSegManager, 
            ResourceCapacitySegmentManagerWithAmount resCapSegManagerEmployee, 
            ResourceCapacitySegmentManagerWithAmount resCapSegManagerTool,
            ResourceCapacitySegmentManagerWithAmount resCapSegManagerConstraint, 
            ResourceAllocator.WCScalingTable wcScalingTable, 
            DateTime mrpParamFromDate, 
            DateTime mrpParamToDate, 
            BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
        {
            myResCapSegManager = resCapSegManager;
            myWCScalingTable = wcScalingTable;
            myMRPParamFromDate = mrpParamFromDate;
            myMRPParamToDate = mrpParamToDate;
            // This dereferences resCapSegManager.App, so a null manager fails at construction.
            myConfigService = resCapSegManager.App.ServiceManager.ConfigService;
            myResourceType = resourceType;
            myResCapSegManagerEmployee = resCapSegManagerEmployee;
            myResCapSegManagerTool = resCapSegManagerTool;
            myResCapSegManagerConstraint = resCapSegManagerConstraint;
        }

        #endregion

        /// <summary>
        /// Resets the per-operation state and loads the first window that has usable segments. The
        /// cursor starts one window outside the range, so the first QueryOneMoreWindow step lands
        /// on the start point itself. The bound on the other side, passed by ref, is rewritten to
        /// that cursor value for the caller. The loop keeps loading windows until a segment is kept
        /// or the due date is passed.
        /// </summary>
        protected virtual void Initialize( List<BxPPSResourceIdentifier> resourceIdentifiers, 
            string preferredResource, OperationParams opParams, ref  DateTime earliestTimePoint,
            ref DateTime latestTimePoint, bool isForward, bool allowOvertime, DateTime dueDateMaxLimit, 
            decimal teardownGap, int maxDelayForPreferredWC, DateTime nowDateTime)
        {
            // These are saved before the ref parameters are rewritten below. That keeps the
            // caller's real bounds for segment filtering.
            myOriginalEarliestDateTime = earliestTimePoint;
            myOriginalLatestDateTime = latestTimePoint;
            myLoadedSegments = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();
            myAllocatedSegments = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();
            myAllowOvertime = allowOvertime;

            myIsForward = isForward;
            myOpParams = opParams;
            myDueDate = dueDateMaxLimit;
            myTeardownGap = teardownGap;

            myNowDateTime = nowDateTime;
            myMaxDelayForPreferredWC = maxDelayForPreferredWC;
            if (myIsForward)
            {
                // Example: if earliestTimePoint is day D at 08:00, the cursor becomes D-1 at
                // 08:00. The first query then steps to D 08:00 and fetches D 08:00 to D+1 08:00.
                myCurrentDate = earliestTimePoint.AddDays(-1);
                latestTimePoint = myCurrentDate;
                myLastDateTimeAllocated = DateTime.MinValue;
            }
            else
            {
                // Backward mirror: the cursor sits one day after latestTimePoint. The first query
                // steps back onto latestTimePoint and fetches the day before it.
                myCurrentDate = latestTimePoint.AddDays(1);
                earliestTimePoint = myCurrentDate;
                myLastDateTimeAllocated = DateTime.MaxValue;
            }

            // Assigning through the property clears both cached sorters, so the window sorts below
            // use this preferred resource.
            _PreferredResource = preferredResource;
            // A window can return segments that are all filtered out, for example because they end
            // before now. In that case the loop keeps stepping until something is kept or the due
            // date stops it.
            while (myLoadedSegments.Count == 0 && !myCannotAllocateWithinDueDate)
                QueryOneMoreWindow(resourceIdentifiers);
        }

        /// <summary>
        /// The ascending sorter is created on first use from the current preferred resource and the
        /// job-time scales. It is reused until _PreferredResource is set again.
        /// </summary>
        protected CapacitySegmentsSorterByDateAscAndPreferredWorkCenter _CapacitySegmentsSorterByDateAscAndPreferredWorkCenter
        {
            get
            {
                if (myCapacitySegmentsSorterByDateAscAndPreferredWorkCenter == null)
                    myCapacitySegmentsSorterByDateAscAndPreferredWorkCenter = new CapacitySegmentsSorterByDateAscAndPreferredWorkCenter(myPreferredResource, JobTimeScalesByResourceCode);
                return myCapacitySegmentsSorterByDateAscAndPreferredWorkCenter;
            }
        }

        /// <summary>
        /// Descending counterpart, used for backward scans. It is created and cleared the same way
        /// as the ascending sorter.
        /// </summary>
        protected CapacitySegmentsSorterByDateDescAndPreferredWorkCenter _CapacitySegmentsSorterByDateDescAndPreferredWorkCenter
        {
            get
            {
                if (myCapacitySegmentsSorterByDateDescAndPreferredWorkCenter == null)
                    myCapacitySegmentsSorterByDateDescAndPreferredWorkCenter = new CapacitySegmentsSorterByDateDescAndPreferredWorkCenter(myPreferredResource, JobTimeScalesByResourceCode);
                return myCapacitySegmentsSorterByDateDescAndPreferredWorkCenter;
            }
        }

        /// <summary>
        /// Loads windows until myLoadedSegments has more than index entries, or the cursor leaves
        /// the due-date range. Since &amp;&amp; binds tighter than ||, the range test reads as:
        /// forward and cursor &lt;= due, or backward and cursor &gt;= due. Setting the preferred
        /// resource first clears the sorters used by these loads.
        /// </summary>
        protected virtual void QueryWindowsUntilIndex(int index, List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource) {
            _PreferredResource = preferredResource;
            while (myLoadedSegments.Count - 1 < index && (myIsForward && myCurrentDate <= myDueDate || !myIsForward && myCurrentDate >= myDueDate))
            {
                QueryOneMoreWindow(resourceIdentifiers);
            }
        }

        /// <summary>
        /// Moves the cursor one window and fetches that window's segments. It returns an empty list
        /// without querying once the cursor has passed the due date. The fetched list is returned
        /// in full. Only entries that are new, overlap the original range in the scan direction and
        /// end no earlier than now are appended to myLoadedSegments.
        /// </summary>
        protected virtual List<ResourceCapacitySegmentManagerBase.CapacitySegment> QueryOneMoreWindow(List<BxPPSResourceIdentifier> resourceIdentifiers) {
            List<ResourceCapacitySegmentManagerBase.CapacitySegment> result;
            if (myIsForward) {
                // The cursor moves first and the due-date check follows. A window starting exactly
                // at the due date is still queried.
                myCurrentDate = myCurrentDate.AddDays(OperationAllocatorAlgorithm.WINDOWDAYS);
                DateTime toDate = myCurrentDate.AddDays(OperationAllocatorAlgorithm.WINDOWDAYS);
                if (myCurrentDate > myDueDate) {
                    myCannotAllocateWithinDueDate = true;
                    return new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();
                }
                result = myResCapSegManager.GetResourceSegmentsForDays(resourceIdentifiers, myCurrentDate, toDate, true, myIsForward, false);
                // The sort only affects where this window's segments go. Segments loaded earlier
                // stay where they are.
                if (result.Count > 0)
                    SortCapacitySegmentsListAsc(result);
            }
            else {
                myCurrentDate = myCurrentDate.AddDays(-OperationAllocatorAlgorithm.WINDOWDAYS);
                // A backward window runs from one window before the new cursor up to the cursor.
                DateTime fromDate = myCurrentDate.AddDays(-OperationAllocatorAlgorithm.WINDOWDAYS);
                if (myCurrentDate < myDueDate) {
                    myCannotAllocateWithinDueDate = true;
                    return new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();
                }
                result = myResCapSegManager.GetResourceSegmentsForDays(resourceIdentifiers, fromDate, myCurrentDate, true, myIsForward, false);
                if (result.Count > 0)
                    SortCapacitySegmentsListDesc(result);
            }
            foreach (ResourceCapacitySegmentManagerBase.CapacitySegment segment in result) {
                // Consecutive windows share a boundary, so the same segment can come back twice.
                // Contains keeps it from being loaded twice. For a forward scan a segment only
                // needs to end at or after the original earliest point; for a backward scan it
                // only needs to start at or before the original latest point.
                if (!myLoadedSegments.Contains(segment)
                    && (myIsForward && segment.ToDateTime >= myOriginalEarliestDateTime
                        || !myIsForward && segment.FromDateTime <= myOriginalLatestDateTime)) {
                    // A segment still in progress at now is kept. Only segments ending before now
                    // are dropped.
                    if (segment.ToDateTime >= myNowDateTime)
                        myLoadedSegments.Add(segment);
                }
            }
            return result;
        }

        /// <summary>
        /// Maps each key of the scaling table to its JobTimeScale. It uses the comparer supplied by
        /// BxCoreUtility and is built once and then cached.
        /// </summary>
        public BxDictionary<string, decimal> JobTimeScalesByResourceCode
        {
            get
            {
                if (myJobTimeScalesByResourceCode == null)
                {
                    myJobTimeScalesByResourceCode = new BxDictionary<string, decimal>(BxCoreUtility.DictionaryEqualityComparer);
                    foreach (KeyValuePair<string, ResourceAllocator.WCScaling> pair in myWCScalingTable)
                    {
                        myJobTimeScalesByResourceCode.Add(pair.Key, pair.Value.JobTimeScale);
                    }
                }
                return myJobTimeScalesByResourceCode;
            }
        }

        /// <summary>
        /// Preferred resource used by both sorters. The setter drops the cached sorters, because a
        /// sorter is created with the preferred resource it had at that time.
        /// </summary>
        protected string _PreferredResource
        {
            get
            {
                return myPreferredResource;
            }
            set
            {
                myPreferredResource = value;
                // Clear the sorters, which will be re-created when needed:
                myCapacitySegmentsSorterByDateAscAndPreferredWorkCenter = null;
                myCapacitySegmentsSorterByDateDescAndPreferredWorkCenter = null;
            }
        }

        /// <summary>
        /// Sorts in place with the cached ascending sorter, which is created here if it was
        /// cleared.
        /// </summary>
        protected virtual void SortCapacitySegmentsListAsc(List<ResourceCapacitySegmentManagerBase.CapacitySegment> segments){
            segments.Sort(_CapacitySegmentsSorterByDateAscAndPreferredWorkCenter);            
        }

        protected virtual void SortCapacitySegmentsListDesc(List<ResourceCapacitySegmentManagerBase.CapacitySegment> segments) {
            segments.Sort(_CapacitySegmentsSorterByDateDescAndPreferredWorkCenter);            
        }

        /// <summary>
        /// Gives the gap, in seconds, between the full bounds of two segments.
        /// </summary>
        protected virtual decimal GetGapBetweenSegments(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2) {
            return GetGapBetweenSegments(seg1.FromDateTime, seg1.ToDateTime, seg2.FromDateTime, seg2.ToDateTime);
        }

        /// <summary>
        /// Returns the number of seconds between two intervals, whichever comes first. It returns
        /// zero when they overlap or touch, because neither strict test holds. Example: 08:00–09:00
        /// and 09:00:45–10:00 give 45; 08:00–09:00 and 09:00–10:00 give 0.
        /// </summary>
        protected virtual decimal GetGapBetweenSegments(DateTime seg1FromDateTime, DateTime seg1ToDateTime, DateTime seg2FromDateTime, DateTime seg2ToDateTime)
        {
            DateTime firstTo, secondFrom;
            if (seg1ToDateTime < seg2FromDateTime)
            {
                firstTo = seg1ToDateTime;
                secondFrom = seg2FromDateTime;
            }
            else if (seg2ToDateTime < seg1FromDateTime)
            {
                firstTo = seg2ToDateTime;
                secondFrom = seg1FromDateTime;
            }
            else
                return 0.0m;
            return BxCoreUtility.DoubleToDecimal((secondFrom - firstTo).TotalSeconds);
        }

        /// <summary>
        /// Decides whether segment may continue after lastAllocation under the operation's break
        /// type. With no previous allocation the answer is always true. NoSplit and NoSplitPause
        /// always pass. The pause variants need the new segment to start or end within 60 seconds
        /// of the allocation's own times, since the gap must be under 61 seconds. CompleteSplit
        /// needs the same ResourceCodeTrans, and CompleteSplitPause needs both. An unknown break
        /// type throws.
        /// </summary>
        protected bool CheckBreakType(ResourceCapacitySegmentManagerBase.CapacitySegment segment, ResourceAllocator.ProposedAlloc lastAllocation)
        {
            if (lastAllocation != null)
            {
                switch (myOpParams.BreakType)
                {
                    case BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.NoSplit:
                    case BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.NoSplitPause:
                        return true;
                    case BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.NoSplitPauseUnlimited:
                        // This measures the gap from the allocated interval, not from the whole
                        // segment it sat in. A segment right after a partly used one can fail if
                        // the allocation ended early.
                        return GetGapBetweenSegments(lastAllocation.FromDateTime, lastAllocation.ToDateTime, segment.FromDateTime, segment.ToDateTime) < 61;
                    case BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.CompleteSplit:
                        return lastAllocation.Segment.ResourceCodeTrans == segment.ResourceCodeTrans;
                    case BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.CompleteSplitPause:
                        return lastAllocation.Segment.ResourceCodeTrans == segment.ResourceCodeTrans && GetGapBetweenSegments(lastAllocation.FromDateTime, lastAllocation.ToDateTime, segment.FromDateTime, segment.ToDateTime) < 61;
                    default:
                        throw new Exception("Undefinied BreakType: " + myOpParams.BreakType.ToString());
                }
            }
            return true;
        }

        /// <summary>
        /// Variant that compares two segments. Here CompleteSplit passes without a resource check,
        /// and both pause types only need the segments' full bounds to lie within 60 seconds of
        /// each other.
        /// </summary>
        protected bool CheckBreakType(ResourceCapacitySegmentManagerBase.CapacitySegment segment, ResourceCapacitySegmentManagerBase.CapacitySegment lastSegment)
        {
            if (lastSegment != null)
            {
                switch (myOpParams.BreakType)
                {
                    case BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.NoSplit:
                    case BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.NoSplitPause:
                        return true;
                    case BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.CompleteSplit:
                        return true;
                    case BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.CompleteSplitPause:
                    case BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.NoSplitPauseUnlimited:
                        return GetGapBetweenSegments(lastSegment.FromDateTime, lastSegment.ToDateTime, segment.FromDateTime, segment.ToDateTime) < 61;
                    default:
                        throw new Exception("Undefinied BreakType: " + myOpParams.BreakType.ToString());
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the NextCode chain (forward) or the PrevCode chain (backward) from source and
        /// returns the first linked segment that is productive and meets the overtime setting and
        /// the break rule. Segments that fail are skipped by recursing from them. If the linked
        /// code is not loaded yet, more windows are loaded and the search repeats. It returns null
        /// when the chain ends or no further segments can be loaded. Free status is not checked
        /// here.
        /// </summary>
        protected virtual ResourceCapacitySegmentManagerBase.CapacitySegment GetNextSegmentOnSameWC(ResourceCapacitySegmentManagerBase.CapacitySegment source,
                List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource)
        {
            string nextSegmentCode = myIsForward ? source.NextCode : source.PrevCode;
            if (BxCoreUtility.IsEmpty(nextSegmentCode))
                return null;

            ResourceCapacitySegmentManagerBase.CapacitySegment result = null;
            bool found = false;
            foreach (ResourceCapacitySegmentManagerBase.CapacitySegment item in myLoadedSegments) {
                if (item.Code == nextSegmentCode) {
                    result = item;
                    found = true;
                    break;
                }
            }
            if (found)
            {
                // During recursion the break rule is checked against the segment just skipped, not
                // against the first source. Each skipped link adds one level of recursion.
                if (!(result.IsProductive && (myAllowOvertime || !result.IsOverTime)) || !CheckBreakType(result, source))
                {
                    result = GetNextSegmentOnSameWC(result, resourceIdentifiers, preferredResource);
                }
            }
            else
            {   // Not found yet, should look in next window!
                int loadedSegmetnsCountBefore = myLoadedSegments.Count;
                // Passing the current count as the index asks for at least one more segment than
                // is loaded now.
                QueryWindowsUntilIndex(myLoadedSegments.Count, resourceIdentifiers, preferredResource);
                // If no segment was added, the due date has been reached and the linked segment
                // cannot be found.
                if (loadedSegmetnsCountBefore == myLoadedSegments.Count)
                    return null;     // We didn't load any new segments, which means they simply don't exist
                // The search restarts from the same source because the new windows may now hold
                // the linked code. If they do not, the next call loads further until no new
                // segment arrives.
                result = GetNextSegmentOnSameWC(source, resourceIdentifiers, preferredResource);
            }

            return result;
        }

        /// <summary>
        /// Works out this segment's job, setup and teardown times and how much quantity fits. Times
        /// are divided by the work center's scale factors, and job time also by the segment's
        /// ProductiveRatio. Setup plus safety and teardown are taken off the derived-class
        /// available duration when needed, and possibleQuantity is available duration divided by
        /// local job time. Example: JobTime 60, JobTimeScale 1.5 and ProductiveRatio 0.8 give
        /// localJobTime 50. Available 3600 minus setup 300 and safety 100 leaves 3200, which is 64
        /// units.
        /// </summary>
        protected virtual void ComputeDurations(ResourceCapacitySegmentManagerBase.CapacitySegment segment, decimal unlocatedQuantity,
                ref bool needSetup, ref bool needTeardown, out decimal localJobTime, out decimal localSetupTime, out decimal localTeardownTime,
                out decimal availableJobDuration, out decimal possibleQuantity, out decimal setupDuration, out decimal teardownDuration, out decimal safetyDuration, bool allowParallel) {

            // The scale is looked up per segment, so the same operation gets different durations
            // on different work centers.
            ResourceAllocator.WCScaling wcScale = myWCScalingTable.GetScaling(segment);
            localJobTime = myOpParams.JobTime / wcScale.JobTimeScale / segment.ProductiveRatio;
            localSetupTime = myOpParams.SetupTime / wcScale.SetupTimeScale;
            localTeardownTime = myOpParams.TeardownTime / wcScale.TeardownTimeScale;

            ComputeAvailableJobDuration(segment, out availableJobDuration);
            // 1. We need to subtract setup, teardown and safety time from that availableJobDuration, since these values are per-operation, and
            //    the operation amount per-resource may be restricted to lower than the total operation quantity.
            //    If we don't subtract the necessary setup and teardown times, we may end up allocating not enough time for a job.
            //    We will assume that only one setup and one teardown need to be allocated per operation across all resources.
            if (needSetup)
                availableJobDuration -= (localSetupTime + myOpParams.SafetyTime);
            if (needTeardown)
                availableJobDuration -= localTeardownTime;
            // This division needs a nonzero local job time. A negative available duration after
            // the deductions gives a negative quantity.
            possibleQuantity = availableJobDuration / localJobTime;
            setupDuration = needSetup ? localSetupTime : 0.0m;
            teardownDuration = needTeardown ? localTeardownTime : 0.0m;
            safetyDuration = needSetup ? myOpParams.SafetyTime : 0.0m;
            // 2. We used to check 'possibleQuantity < unlocatedQuantity' before teardowns and setups, which is incorrect, since we already decided to allocate
            //    at this resource, and we will need to allocate a setup- or teardown time if we use any amount from this resource for this operation.
            //    However, if setup and teardown amounts are actually less than the entire job amount, we should allocate setup and/or teardown
            //    time in favor of the entire operation, not per resource!
            if (possibleQuantity >= unlocatedQuantity && (myIsForward && !needTeardown || !myIsForward && !needSetup))
            {
                // We need to check whether to allocate either setup or teardown times in this operation:
                // Note that we don't check whether doing so would make the entire operation unallocatable!
                if (myIsForward)
                {
                    // 2.1. If we're allocating in the forward direction, we should start with teardown, since
                    //    that is a feasible operation resource for both forward and backward allocations.
                    needTeardown = true;
                    // Continuing the example forward with unlocated quantity 50: teardown 200
                    // lowers 3200 to 3000, or 60 units. Since 60 >= 50, teardown stays in this
                    // allocation.
                    availableJobDuration -= localTeardownTime;
                    possibleQuantity = availableJobDuration / localJobTime;
                    teardownDuration = needTeardown ? localTeardownTime : 0.0m;
                    if (possibleQuantity < unlocatedQuantity)
                    {
                        // 2.2.1. If possible quantity is too small, we skip the entire teardown.
                        needTeardown = false;
                        teardownDuration = 0.0m;
                    }
                }
                else
                {
                    // 2.3. Otherwise, if the allocation is done backwards, we should first check for the setup time,
                    //    since this is usually not possible for a forward allocation. Since the aggregate duration will be
                    //    the same, this change will (or should) not impact the MRP results, but it allows us to optimize!
                    needSetup = true;
                    // In a backward scan the setup and safety time are taken from this segment
                    // when the remaining quantity fits, so this segment carries the operation's
                    // start.
                    availableJobDuration -= (localSetupTime + myOpParams.SafetyTime);
                    possibleQuantity = availableJobDuration / localJobTime;
                    setupDuration = needSetup ? localSetupTime : 0.0m;
                    safetyDuration = needSetup ? myOpParams.SafetyTime : 0.0m;
                    if (possibleQuantity < unlocatedQuantity)
                    {
                        // 2.4.1. If possible quantity is too small, we skip the entire setup,
                        //    together with the safety time.
                        needSetup = false;
                        setupDuration = 0.0m;
                        safetyDuration = 0.0m;
                    }
                }
            }
        }

        /// <summary>
        /// A segment can take a new allocation only if it is free and productive, and overtime
        /// segments only when overtime is allowed.
        /// </summary>
        protected virtual bool IsAllocatableSegment(ResourceCapacitySegmentManagerBase.CapacitySegment segment)
        {
            return segment.IsFree && segment.IsProductive && (myAllowOvertime || !segment.IsOverTime);
        }

        /// <summary>
        /// Records one proposed allocation on currentSegment. The start is cut down to the whole
        /// minute. The end loses its milliseconds, and in a forward scan its seconds are rounded up
        /// to the next minute if the segment reaches that far. Example: 08:12:37.5 to 09:40:15.2
        /// forward becomes 08:12:00 to 09:41:00 when the segment ends at or after 09:41. The
        /// allocation is appended to result, and unlocatedQuantity is reduced through its ref.
        /// </summary>
        protected virtual ResourceAllocator.ProposedAlloc AddAllocation(List<ResourceAllocator.ProposedAlloc> result, ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment,
            ResourceAllocator.WCScaling wcScale, BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow requirement, 
            ref decimal unlocatedQuantity, decimal localJobTime, decimal possibleQuantity, decimal setupDuration, decimal teardownDuration, decimal safetyDuration,
            decimal plannedJobTime, decimal quantityToAllocate, DateTime allocFromDateTime, DateTime allocToDateTime, int groupNumber)
        {
            allocFromDateTime = allocFromDateTime.AddMilliseconds(-allocFromDateTime.Millisecond).AddSeconds(-allocFromDateTime.Second);
            allocToDateTime = allocToDateTime.AddMilliseconds(-allocToDateTime.Millisecond);
            // A backward end time keeps its seconds. A forward end that cannot be rounded up also
            // keeps them.
            if (myIsForward && allocToDateTime.Second != 0)
            {
                DateTime ceilDateTime = allocToDateTime.AddSeconds(-allocToDateTime.Second).AddMinutes(1);
                if (currentSegment.ToDateTime >= ceilDateTime)
                    allocToDateTime = ceilDateTime;
            }

            TimeSpan allocDuration = allocToDateTime - allocFromDateTime;
            // Duration in seconds after rounding. It can differ from the durations computed before
            // rounding.
            decimal durationToAllocate = BxCoreUtility.DoubleToDecimal(allocDuration.TotalSeconds);

            ResourceAllocator.ProposedAlloc alloc = new ResourceAllocator.ProposedAlloc(currentSegment, wcScale, requirement.Code, 
                allocFromDateTime, allocToDateTime, durationToAllocate, plannedJobTime, safetyDuration,
                setupDuration, teardownDuration, quantityToAllocate, groupNumber);

            result.Add(alloc);
            myAllocatedSegments.Add(currentSegment);
            
            // The run stats convert this duration to hours by dividing by 3600.
            myAllocateRunStats.AllocatedOnSegment(currentSegment, durationToAllocate);

            unlocatedQuantity -= quantityToAllocate;
            return alloc;
        }

        /// <summary>
        /// Sets the ref bounds to the earliest start and latest end over all allocations, then
        /// raises each bound to nowDate if it is earlier. A null or empty list leaves both bounds
        /// unchanged. Example: allocations 09:00–10:00 and 07:00–08:00 with now 08:30 give 08:30 to
        /// 10:00.
        /// </summary>
        protected virtual void CalculateEarliestLatestTimes(List<ResourceAllocator.ProposedAlloc> result, ref DateTime earliestTimePoint,
                        ref DateTime latestTimePoint, DateTime nowDate)
        {
            if (result == null || result.Count == 0)
                return;
            earliestTimePoint = result[0].FromDateTime;
            latestTimePoint = result[0].ToDateTime;

            foreach (ResourceAllocator.ProposedAlloc alloc in result)
            {
                if (alloc.ToDateTime > latestTimePoint)
                    latestTimePoint = alloc.ToDateTime;
                if (alloc.FromDateTime < earliestTimePoint)
                    earliestTimePoint = alloc.FromDateTime;
            }

            if (earliestTimePoint < nowDate)
                earliestTimePoint = nowDate;
            if (latestTimePoint < nowDate)
                latestTimePoint = nowDate;
        }

        /// <summary>
        /// Counters and time totals gathered while an allocation scans segments. The three amount
        /// dictionaries hold all, free and already-allocated capacity. Each one starts with a zero
        /// entry at the scan-direction sentinel, which HoursUnion skips because it starts with
        /// previousDate on that same key.
        /// </summary>
        public class AllocationStrategyRunStatsBase
        {
            public int NumberOfSegmentsTotal;
            public int OldAllocatedSegments;
            public int FreeSegments;
            public int FreeOvertimeSegments;
            public int NewlyAllocatedSegments;
            public decimal NewlyAllocatedHours;
            public decimal TotalTimeHours;
            public decimal TotalFreeHours;
            public decimal TotalFreeOvertimeHours;
            public decimal TotalOldAllocatedHours;
            public DateTime EarliestDateScanned;
            public DateTime LatestDateScanned;

            protected Set<string> myScannedSegmentCodes;       // yes, again; just to make sure we don't count the same segment twice

            public decimal PossibleAllocatedQuantity;

            protected bool myIsForward;
            protected ResourceScanner.AmountDictionary myAmountDictionaryAll;
            protected ResourceScanner.AmountDictionary myAmountDictionaryFree;
            protected ResourceScanner.AmountDictionary myAmountDictionaryAllocated;

            /// <summary>
            /// Zero totals and null dates here mean nothing has been scanned. The subclasses test
            /// for the null date before setting the first earliest and latest values.
            /// </summary>
            public AllocationStrategyRunStatsBase(bool isForward)
            {
                NumberOfSegmentsTotal = 0;
                OldAllocatedSegments = 0;
                FreeSegments = 0;
                FreeOvertimeSegments = 0;
                NewlyAllocatedSegments = 0;
                NewlyAllocatedHours = 0;
                TotalTimeHours = 0;
                TotalFreeHours = 0;
                TotalFreeOvertimeHours = 0;
                TotalOldAllocatedHours = 0;
                EarliestDateScanned = BxCoreUtility.NULL_Date;
                LatestDateScanned = BxCoreUtility.NULL_Date;
                myScannedSegmentCodes = new Set<string>();
                myIsForward = isForward;
                myAmountDictionaryAll = new ResourceScanner.AmountDictionary(myIsForward);
                myAmountDictionaryAll.Add(myIsForward ? DateTime.MinValue : DateTime.MaxValue, 0.0m);
                myAmountDictionaryFree = new ResourceScanner.AmountDictionary(myIsForward);
                myAmountDictionaryFree.Add(myIsForward ? DateTime.MinValue : DateTime.MaxValue, 0.0m);
                myAmountDictionaryAllocated = new ResourceScanner.AmountDictionary(myIsForward);
                myAmountDictionaryAllocated.Add(myIsForward ? DateTime.MinValue : DateTime.MaxValue, 0.0m);
            }

            /// <summary>
            /// Returns true only the first time a productive segment's code is seen, and records
            /// the code then. Non-productive segments are never recorded and always give false. The
            /// subclasses only count a segment when this returns true.
            /// </summary>
            internal virtual bool ScannedSegment(ResourceCapacitySegmentManagerBase.CapacitySegment segment, bool allowOvertime)
            {
                if (myScannedSegmentCodes.Contains(segment.Code) || !segment.IsProductive)
                    return false;
                myScannedSegmentCodes.Add(segment.Code);
                return true;
            }

            /// <summary>
            /// Adds one segment and its seconds as hours on every call. Example: 5400 seconds adds
            /// 1.5. A segment allocated twice counts twice.
            /// </summary>
            internal void AllocatedOnSegment(ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment, decimal durationToAllocate)
            {
                NewlyAllocatedSegments++;
                NewlyAllocatedHours += durationToAllocate / 3600;
            }

            #region Properties #################################################################
            /// <summary>
            /// The number of hours covered by all scanned segments, 
            /// without hours overlapping more than one segment
            /// </summary>
            public decimal ScannedHoursUnion
            {
                get
                {
                    return HoursUnion(myAmountDictionaryAll);
                }
            }

            public decimal FreeHoursUnion
            {
                get
                {
                    return HoursUnion(myAmountDictionaryFree);
                }
            }

            /// <summary>
            /// Walks the dictionary entries in its enumeration order. It adds the time from each
            /// key to the next whenever the value at the earlier key is nonzero, and skips keys
            /// equal to the previous one. Example: keys 08:00=2, 10:00=0, 11:00=1 and 12:00=0 give
            /// 2 + 1 = 3 hours. Math.Abs keeps the result positive in both directions.
            /// </summary>
            protected decimal HoursUnion(ResourceScanner.AmountDictionary dic)
            {
                decimal result = 0;
                bool previousAmountIsZero = true;
                DateTime previousDate = myIsForward ? DateTime.MinValue : DateTime.MaxValue;
                foreach (KeyValuePair<DateTime, decimal> pair in dic)
                {
                    DateTime date = pair.Key;
                    if (date == previousDate)
                        continue;
                    decimal amount = pair.Value;
                    if (!previousAmountIsZero)
                    {
                        TimeSpan span = myIsForward ? date - previousDate : previousDate - date;
                        decimal hours = BxCoreUtility.DoubleToDecimal(Math.Abs(span.TotalHours));
                        result += hours;
                    }
                    previousDate = date;
                    previousAmountIsZero = amount == decimal.Zero;
                }
                return result;
            }
            #endregion
        }

        /// <summary>
        /// Run statistics for a whole operation. It holds the scanned work-center codes and one
        /// sub-statistics object per resource type.
        /// </summary>
        public class AllocationStrategyRunStats : AllocationStrategyRunStatsBase
        {
            List<string> WorkCenters;
            public List<SubAllocationRunStats> SubAllocationRunStats;

            /// <summary>
            /// Work-center codes are taken in list order for the text report. A null resource list
            /// would fail here.
            /// </summary>
            public AllocationStrategyRunStats(List<BxPPSResourceIdentifier> resourceList, bool isForward)
                : base(isForward)
            {
                WorkCenters = new List<string>();
                foreach (BxPPSResourceIdentifier rsrc in resourceList)
                    WorkCenters.Add(rsrc.ResourceCode);
                SubAllocationRunStats = new List<OperationAllocatorAlgorithm.SubAllocationRunStats>();
            }

            /// <summary>
            /// Counts a newly scanned productive segment. Time goes to the scanned totals, then
            /// either to already-allocated time (not free) or to free time. Free overtime time
            /// counts as free only when overtime is allowed, but always adds to the overtime tally.
            /// With overtime allowed, a free overtime segment is therefore counted in both.
            /// </summary>
            internal override bool ScannedSegment(ResourceCapacitySegmentManagerBase.CapacitySegment segment, bool allowOvertime)
            {
                bool result = base.ScannedSegment(segment, allowOvertime);
                if (result)
                {
                    DateTime segFrom = segment.FromDateTime;
                    DateTime segTo = segment.ToDateTime;
                    if (BxCoreUtility.IsNullDate(EarliestDateScanned) || EarliestDateScanned > segment.FromDateTime)
                        EarliestDateScanned = segment.FromDateTime;
                    if (BxCoreUtility.IsNullDate(LatestDateScanned) || LatestDateScanned < segment.ToDateTime)
                        LatestDateScanned = segment.ToDateTime;

                    NumberOfSegmentsTotal++;
                    TotalTimeHours += segment.Duration / 3600;
                    myAmountDictionaryAll.AddAllocation(segFrom, segTo, segment.MaxAmount);
                    if (!segment.IsFree)
                    {
                        OldAllocatedSegments++;
                        TotalOldAllocatedHours += segment.Duration / 3600;
                        myAmountDictionaryAllocated.AddAllocation(segFrom, segTo, segment.MaxAmount);
                    }
                    else
                    {
                        if (!segment.IsOverTime || allowOvertime)
                        {
                            FreeSegments++;
                            TotalFreeHours += segment.Duration / 3600;
                            myAmountDictionaryFree.AddAllocation(segFrom, segTo, segment.MaxAmount);
                        }
                        if (segment.IsOverTime)
                        {
                            FreeOvertimeSegments++;
                            TotalFreeOvertimeHours += segment.Duration / 3600;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Builds the report text from the comma-joined work centers, the scanned date range,
            /// and the total, already-allocated and free hours with their segment counts. The
            /// decimals are converted to double for formatting.
            /// </summary>
            internal string DetailsAsText()
            {
                return L.MRPAllocateRunDetailsFormat
                (
                    string.Join(", ", WorkCenters.ToArray()), EarliestDateScanned, LatestDateScanned, BxCoreUtility.DecimalToDouble(TotalTimeHours), NumberOfSegmentsTotal, BxCoreUtility.DecimalToDouble(TotalOldAllocatedHours), OldAllocatedSegments, BxCoreUtility.DecimalToDouble(TotalFreeHours), FreeSegments
                );
            }

            /// <summary>
            /// Returns the first sub-statistics entry of the given type, or null if there is none.
            /// </summary>
            internal SubAllocationRunStats FindSubAllocationRunStatsByResourceType(BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
            {
                foreach (SubAllocationRunStats stats in SubAllocationRunStats)
                    if (stats.ResourceType == resourceType)
                        return stats;
                return null;
            }
        }

        public class SubAllocationRunStats : AllocationStrategyRunStatsBase
        {
            /// <summary>
            /// ReqAmount is the highest Amount among this type's requirements. A segment whose
            /// Amount is below it counts as unusable for this type.
            /// </summary>
            public BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum ResourceType;      // e.g. Employee, Tool etc.
            protected OperationParams myOpParams;
            public decimal ReqAmount;
            public List<string> Resources = new List<string>();
            public List<string> Features = new List<string>();

            /// <summary>
            /// Gathers this resource type's distinct features and the highest required amount from
            /// the operation's requirements. Requirements of other types are ignored.
            /// </summary>
            public SubAllocationRunStats(BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum resourceType, OperationParams opParams, bool isForward)
                : base(isForward)
            {
                ResourceType = resourceType;
                myOpParams = opParams;
                ReqAmount = 0;
                foreach (BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow operationReq in opParams.OperationResourceRequirements)
                {
                    if (operationReq.ResourceType == resourceType)
                    {
                        if (!Features.Contains(operationReq.Feature))
                        {
                            Features.Add(operationReq.Feature);
                        }

                        if (operationReq.Amount > ReqAmount)
                            ReqAmount = operationReq.Amount;
                    }
                }
            }

            /// <summary>
            /// Counts a sub-resource segment while staying inside the parent allocation. A forward
            /// scan clips the start to parentFromDateTime and a backward scan clips the end to
            /// parentToDateTime. Only TotalTimeHours and the dictionaries use the clipped bounds.
            /// The earliest and latest scanned dates and the allocated and free hour totals use the
            /// segment's full time. Example: ReqAmount 2 and segment Amount 1 count as already
            /// allocated even if the segment is free.
            /// </summary>
            internal bool ScannedSegment(ResourceCapacitySegmentManagerBase.CapacitySegment segment, bool allowOvertime, DateTime parentFromDateTime, DateTime parentToDateTime)
            {
                bool result = base.ScannedSegment(segment, allowOvertime);
                if (result)
                {
                    DateTime segFrom = segment.FromDateTime;
                    if (myIsForward)
                        if (parentFromDateTime > segment.FromDateTime)
                            segFrom = parentFromDateTime;
                    DateTime segTo = segment.ToDateTime;
                    if (!myIsForward)
                        if (parentToDateTime < segment.ToDateTime)
                            segTo = parentToDateTime;

                    if (BxCoreUtility.IsNullDate(EarliestDateScanned) || EarliestDateScanned > segment.FromDateTime)
                        EarliestDateScanned = segment.FromDateTime;
                    if (BxCoreUtility.IsNullDate(LatestDateScanned) || LatestDateScanned < segment.ToDateTime)
                        LatestDateScanned = segment.ToDateTime;

                    NumberOfSegmentsTotal++;
                    TotalTimeHours += BxCoreUtility.DoubleToDecimal((segTo - segFrom).TotalSeconds / 3600);
                    myAmountDictionaryAll.AddAllocation(segFrom, segTo, segment.MaxAmount);
                    if (segment.Amount < ReqAmount)   // We cannot allocate anything here; for
                    {                                 // this we simulate that the capacity is allocated
                        OldAllocatedSegments++;
                        TotalOldAllocatedHours += segment.Duration / 3600;
                        myAmountDictionaryAllocated.AddAllocation(segFrom, segTo, segment.MaxAmount);
                    }
                    else
                    {
                        if (!segment.IsOverTime || allowOvertime)
                        {
                            FreeSegments++;
                            TotalFreeHours += segment.Duration / 3600;
                            myAmountDictionaryFree.AddAllocation(segFrom, segTo, segment.MaxAmount);
                        }
                        if (segment.IsOverTime)
                        {
                            FreeOvertimeSegments++;
                            TotalFreeOvertimeHours += segment.Duration / 3600;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Adds a resource code once. Repeated codes are ignored.
            /// </summary>
            internal void AddResource(string resourceCode)
            {
                if (!Resources.Contains(resourceCode))
                    Resources.Add(resourceCode);
            }

            /// <summary>
            /// Adds the resource codes from every feature's identifier list, each code only once
            /// even if it appears under several features.
            /// </summary>
            internal void AddResourceList(BxDictionary<string, List<BxPPSResourceIdentifier>> resourceIdentifiersByFeature)
            {
                foreach (string feature in resourceIdentifiersByFeature.Keys)
                {
                    foreach (BxPPSResourceIdentifier identifier in resourceIdentifiersByFeature[feature])
                    {
                        string resourceCode = identifier.ResourceCode;
                        if (!Resources.Contains(resourceCode))
                            Resources.Add(resourceCode);   
                    }
                }
            }
        }
    }
}
