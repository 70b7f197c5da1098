/*
 * Places an operation's quantity onto capacity segments of one or more resources, moving forward
 * or backward in time, and returns the resulting list of proposed allocations. PerformAllocation
 * runs the allocator several times with different resource lists and preferred resources, creating
 * a new OperationAllocatorAlgorithmNonParallel for each run while sharing the segment managers and
 * scaling table. It then lets ProposedAllocationEvaluator choose one run and hands back that run's
 * pieces and time bounds. Within a run, Allocate calls Initialize and then loops. Each pass picks
 * a segment through StepSegment, sizes a piece with ComputeDurations and
 * ComputeAllocationDateTimes, optionally checks employees, tools and constraints through
 * sub-allocators, and adds the piece. The fields myLastDateTimeAllocated,
 * myCannotAllocateWithinDueDate and myWCHasAllocationOpen carry state between these calls, and
 * EvaluationResult separately holds three scores that can be normalized and combined with weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BxLibCore;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.ApplicationServices;
using BxPPSLocalization;
using BxPPSDataSets;


namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// Lays the quantity out in pieces, one segment at a time, following a single allocation
    /// pointer (myLastDateTimeAllocated) shared across all resources of the run.
    /// </summary>
    public class OperationAllocatorAlgorithmNonParallel : OperationAllocatorAlgorithm
    {
        /// <summary>
        /// Per resource code, true while the piece just placed on that resource continues into its
        /// next segment, so the following piece skips setup (forward) or teardown (backward);
        /// Initialize resets every entry to false.
        /// </summary>
        protected BxDictionary<string, bool> myWCHasAllocationOpen;
        /// <summary>
        /// Runs up to 2n+1 allocations for n resources and returns the merged pieces of the run
        /// picked by ProposedAllocationEvaluator, or null when no run succeeds or none is picked.
        /// With n=3 there are three single-resource runs, three all-resource runs each preferring
        /// one resource, and one all-resource run without preference, 7 in total; with n=1 only the
        /// last run happens. allocationErrorMessageIfError and runStats come from that last,
        /// no-preference run, because it is always the final writer of both.
        /// </summary>
        public static List<ResourceAllocator.ProposedAlloc> PerformAllocation(BxPPSConfigService configService, ResourceCapacitySegmentManagerBase resCapSegManager, ResourceCapacitySegmentManagerWithAmount resCapSegManagerEmployee, 
            ResourceCapacitySegmentManagerWithAmount resCapSegManagerTool, ResourceCapacitySegmentManagerWithAmount resCapSegManagerConstraint, ResourceAllocator.WCScalingTable wcScalingTable,
            List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, OperationParams opParams, bool isForward, ref DateTime earliestTimePoint, ref DateTime latestTimePoint,
            DateTime mrpParamFromDate, DateTime mrpParamToDate, DateTime beginDate, DateTime dueDateMaxLimit, bool includeOvertime, out string allocationErrorMessageIfError, BxPPSBSMRP.FeatureLimitGroup fgroupTemp,
            out AllocationStrategyRunStats runStats)
        {
            // An empty list is rejected before any run; every run uses the resource type of the
            // first identifier.
            if (resourceIdentifiers.Count == 0) throw new Exception("Allocation: No resource identifiers found!");
            BxPPSDataSet.VVOperationResourceTypeEnum resType = resourceIdentifiers[0].ResourceType;

            // Segments are split along the feature limits for the duration of the runs and merged
            // back once the proposals were compared.
            if (fgroupTemp != null)
                resCapSegManager.FeatureLimitSplitSegments(fgroupTemp);

            // Pre-calculate setup and teardown gaps
            decimal teardownGap = configService.MRPAlloc_TeardownGap * 3600;
            // The teardown gap above is converted from hours to seconds (0.5 becomes 1800) and is
            // the largest gap over which Allocate continues a piece on the same work center; this
            // delay, in seconds, bounds how far StepSegment looks past the first usable segment
            // for a better-ranked one.
            int maxDelayForPreferredWC = configService.MRPAlloc_MaxDelayForPreferredWorkCenter;

            // Initial time bounds
            DateTime allocEarliestTimePoint = earliestTimePoint;
            // Every run starts from copies of these bounds, because Allocate rewrites its ref
            // bounds and the runs must not shift each other's starting point.
            DateTime allocLatestTimePoint = latestTimePoint;

            List<ResourceAllocator.ProposedAlloc> propSelectedAllocation;

            // Labelled candidate results; additionalInfo keeps the earliest/latest bounds each run
            // produced, so the chosen run's bounds can be returned.
            List<ResourceAllocator.DebugProposedAlloc> runs = new List<ResourceAllocator.DebugProposedAlloc>();

            BxDictionary<ResourceAllocator.DebugProposedAlloc, KeyValuePair<DateTime, DateTime>> additionalInfo
                = new BxDictionary<ResourceAllocator.DebugProposedAlloc, KeyValuePair<DateTime, DateTime>>();

            // The alternative runs are only made for two or more resources; with one resource only
            // the final all-resource run below happens.
            if (resourceIdentifiers.Count > 1)
            {
                // Calculate preferred resource all fits problems on pref. resource (this is why we have to repeat resource ids scaling several times)

                foreach (BxPPSResourceIdentifier resInd in resourceIdentifiers)
                {
                    // Fresh copies per iteration, since the previous run changed its own copies.
                    DateTime alt_earliestTimePoint = allocEarliestTimePoint;
                    DateTime alt_latestTimePoint = allocLatestTimePoint;

                    List<BxPPSResourceIdentifier> possibleRes = new List<BxPPSResourceIdentifier>();
                    // A list holding only this resource makes the run ignore all alternatives.
                    possibleRes.Add(resInd);

                    List<ResourceAllocator.ProposedAlloc> prop;

                    // A new instance per run keeps the pointer, open-work-center flags and
                    // statistics separate between runs, while the segment managers are shared.
                    prop = new OperationAllocatorAlgorithmNonParallel(
                        resCapSegManager
                        , resCapSegManagerEmployee
                        , resCapSegManagerTool
                        , resCapSegManagerConstraint
                        , wcScalingTable
                        , mrpParamFromDate
                        , mrpParamToDate
                        , resType)
                        .Allocate(possibleRes, null, opParams, isForward, ref alt_earliestTimePoint, ref alt_latestTimePoint
                        , beginDate, dueDateMaxLimit, includeOvertime
                        , teardownGap, maxDelayForPreferredWC, out allocationErrorMessageIfError, out runStats);

                    // Allocate returns null when the full quantity cannot be placed; such runs are
                    // left out of the comparison.
                    if (prop != null)
                    {
                        // The label records which variant produced the proposal.
                        ResourceAllocator.DebugProposedAlloc toAdd = new ResourceAllocator.DebugProposedAlloc(prop, "1 " + resInd.ResourceCode + " only");
                        runs.Add(toAdd);
                        additionalInfo.Add(toAdd, new KeyValuePair<DateTime, DateTime>(alt_earliestTimePoint, alt_latestTimePoint));
                    }
                }

                // Calculate second best resource all fits problems on pref. resource

                foreach (BxPPSResourceIdentifier resInd in resourceIdentifiers)
                {
                    DateTime alt_earliestTimePoint = allocEarliestTimePoint;
                    DateTime alt_latestTimePoint = allocLatestTimePoint;

                    List<ResourceAllocator.ProposedAlloc> prop;

                    // Here the resource list stays the same in every iteration; only the preferred
                    // resource handed to StepSegment's ranking changes.
                    prop = new OperationAllocatorAlgorithmNonParallel(
                        resCapSegManager
                        , resCapSegManagerEmployee
                        , resCapSegManagerTool
                        , resCapSegManagerConstraint
                        , wcScalingTable
                        , mrpParamFromDate
                        , mrpParamToDate
                        , resType)
                        .Allocate(resourceIdentifiers, resInd.ResourceCode, opParams, isForward, ref alt_earliestTimePoint, ref alt_latestTimePoint
                        , beginDate, dueDateMaxLimit, includeOvertime
                        , teardownGap, maxDelayForPreferredWC, out allocationErrorMessageIfError, out runStats);

                    if (prop != null)
                    {
                        ResourceAllocator.DebugProposedAlloc toAdd = new ResourceAllocator.DebugProposedAlloc(prop, "2 All (pref. " + resInd.ResourceCode + ")");
                        runs.Add(toAdd);
                        additionalInfo.Add(toAdd, new KeyValuePair<DateTime, DateTime>(alt_earliestTimePoint, alt_latestTimePoint));
                    }
                }
            }

            // Calculate all resource in one sweep mit pref. resource

            {
                DateTime alt_earliestTimePoint = allocEarliestTimePoint;
                DateTime alt_latestTimePoint = allocLatestTimePoint;

                List<ResourceAllocator.ProposedAlloc> prop;

                // All resources without a preferred one; this is the only run when the list has a
                // single entry.
                prop = new OperationAllocatorAlgorithmNonParallel(
                    resCapSegManager
                    , resCapSegManagerEmployee
                    , resCapSegManagerTool
                    , resCapSegManagerConstraint
                    , wcScalingTable
                    , mrpParamFromDate
                    , mrpParamToDate
                    , resType)
                    .Allocate(resourceIdentifiers, null, opParams, isForward, ref alt_earliestTimePoint, ref alt_latestTimePoint
                    , beginDate, dueDateMaxLimit, includeOvertime
                    , teardownGap, maxDelayForPreferredWC, out allocationErrorMessageIfError, out runStats);

                if (prop != null)
                {
                    ResourceAllocator.DebugProposedAlloc toAdd = new ResourceAllocator.DebugProposedAlloc(prop, "3 All (no pref.)");
                    runs.Add(toAdd);
                    additionalInfo.Add(toAdd, new KeyValuePair<DateTime, DateTime>(alt_earliestTimePoint, alt_latestTimePoint));
                }
            }

            // Pick best

            string reasons;
            // The reference point is the caller's unchanged start for forward and end for backward
            // planning, not any run's updated bound.
            ResourceAllocator.DebugProposedAlloc bestAllocProposal = ProposedAllocationEvaluator.PickBestProposedAlloc(configService, runs, isForward ? earliestTimePoint : latestTimePoint, preferredResource, opParams.AllocationWindowInSeconds, isForward, out reasons);

            if (bestAllocProposal == null)
            {
                // Segments split at the start are merged back on both exits.
                if (fgroupTemp != null)
                    resCapSegManager.FeatureLimitMergeSegments(fgroupTemp);
                return null;
            }
            else
            {
                // The chosen run's bounds replace the caller's through the ref parameters.
                earliestTimePoint = additionalInfo[bestAllocProposal].Key;
                latestTimePoint = additionalInfo[bestAllocProposal].Value;
                propSelectedAllocation = bestAllocProposal.ProposedAllocations;

                if (fgroupTemp != null)
                    resCapSegManager.FeatureLimitMergeSegments(fgroupTemp);

                // The chosen pieces are combined wherever MergeProposedAllocationsWherePossible
                // allows, after the segments have been merged back.
                propSelectedAllocation = OperationAllocatorAlgorithm.MergeProposedAllocationsWherePossible(propSelectedAllocation);

                return propSelectedAllocation;
            }
        }

        /// <summary>
        /// Only forwards to the base; per-run state is set later by Initialize.
        /// </summary>
        public OperationAllocatorAlgorithmNonParallel(ResourceCapacitySegmentManagerBase resCapSegManager, ResourceCapacitySegmentManagerWithAmount resCapSegManagerEmployee, 
            ResourceCapacitySegmentManagerWithAmount resCapSegManagerTool, ResourceCapacitySegmentManagerWithAmount resCapSegManagerConstraint, ResourceAllocator.WCScalingTable wcScalingTable
            , DateTime mrpParamFromDate, DateTime mrpParamToDate
            , BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
            : base(resCapSegManager, resCapSegManagerEmployee, resCapSegManagerTool, resCapSegManagerConstraint, wcScalingTable, mrpParamFromDate, mrpParamToDate, resourceType)
        {
        }

        protected override void Initialize(List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, OperationParams opParams, ref DateTime earliestTimePoint, ref DateTime latestTimePoint, bool isForward, bool allowOvertime, DateTime dueDateMaxLimit, decimal teardownGap, int maxDelayForPreferredWC, DateTime nowDateTime)
        {
            // Base setup first, which receives the bounds by ref; then every resource code starts
            // without an open piece.
            base.Initialize(resourceIdentifiers, preferredResource, opParams, ref earliestTimePoint, ref latestTimePoint, isForward, allowOvertime, dueDateMaxLimit, teardownGap, maxDelayForPreferredWC, nowDateTime);
            myWCHasAllocationOpen = new BxDictionary<string, bool>(BxCoreUtility.DictionaryEqualityComparer);
            foreach (BxPPSResourceIdentifier resInd in resourceIdentifiers) myWCHasAllocationOpen.Add(resInd.ResourceCode, false);
        }

        // Prüft, ob seg1 besser ist als seg2.
        protected virtual bool IsBetterSegment(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2, string preferredResource)
        {
            // Ties fall through from preferred resource to productivity to resource ABC order. The
            // result is true only when seg1 compares greater than seg2 in this chain, and
            // StepSegment replaces its current pick (seg1) with the candidate (seg2) exactly in
            // that case.
            CapacitySegmentsSorter capSegSorter = new CapacitySegmentsSorter(preferredResource, JobTimeScalesByResourceCode);

            int comparison;
            comparison = capSegSorter.CompareSegmentsByPreferredResource(seg1, seg2);
            if (comparison == 0) comparison = capSegSorter.CompareSegmentsByProductivity(seg1, seg2);
            if (comparison == 0) comparison = capSegSorter.CompareSegmentsByResourceABC(seg1, seg2);

            return comparison > 0;
        }

        /// <summary>
        /// Returns the segment after source to allocate on next, or null when the loaded segments
        /// run out. It first finds the next allocatable segment whose break type fits lastAlloc and
        /// that reaches beyond source. It then rescans from the first segment of that segment's
        /// calendar day up to myMaxDelayForPreferredWC seconds past refDate, switching to any
        /// candidate that can hold a piece with setup and teardown and that IsBetterSegment ranks
        /// ahead.
        /// </summary>
        protected override ResourceCapacitySegmentManagerBase.CapacitySegment StepSegment(ResourceCapacitySegmentManagerBase.CapacitySegment source, ResourceAllocator.ProposedAlloc lastAlloc, List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, decimal unlocatedQuantity, bool allowOvertime)
        {
            // Determine next faster window to use
            if (myLoadedSegments.Count == 0)
                return null;

            ResourceCapacitySegmentManagerBase.CapacitySegment fastestSegCanBeIgnored;
            DateTime refFromTime, refToTime;
            int ind;

            // Find source index und source daten.
            {
                // With no source the reference times lie outside every segment: forward compares
                // end times against MinValue, backward compares start times against MaxValue, so
                // any segment qualifies.
                if (source == null)
                {
                    ind = -1;
                    refFromTime = DateTime.MaxValue;
                    refToTime = DateTime.MinValue;
                }
                else
                {
                    // The scan resumes right after the position of source in myLoadedSegments.
                    ind = myLoadedSegments.IndexOf(source);
                    refFromTime = source.FromDateTime;
                    refToTime = source.ToDateTime;
                }
            }

            // Find fastest segment that is allocatable
            {
                do
                {
                    ind++;
                    // Windows are loaded on demand, so the list is extended up to ind before it is
                    // read; if it still does not reach ind, there is nothing left to step to.
                    QueryWindowsUntilIndex(ind, resourceIdentifiers, preferredResource);

                    if (myLoadedSegments.Count - 1 < ind)
                        return null;

                    fastestSegCanBeIgnored = myLoadedSegments[ind];
                    // Every inspected segment is recorded in the run statistics.
                    myAllocateRunStats.ScannedSegment(fastestSegCanBeIgnored, allowOvertime);
                }
                // Skip segments that are not allocatable, clash with the break type of the last
                // piece, or end no later than source ends (forward) or start no earlier than
                // source starts (backward).
                while (!(IsAllocatableSegment(fastestSegCanBeIgnored) && CheckBreakType(fastestSegCanBeIgnored, lastAlloc)) ||
                    (myIsForward && fastestSegCanBeIgnored.ToDateTime <= refToTime || !myIsForward && fastestSegCanBeIgnored.FromDateTime >= refFromTime));
            }

            // Determine segment before fastest segment
            bool sameDateCondition;
            // Walk back to the last segment before the found segment's calendar day (start date
            // forward, end date backward), so the rescan covers that whole day. Example: found at
            // index 5, indices 3 and 4 on the same day, index 2 the day before; the loop stops at
            // 2 and ind++ below gives 3.
            do
            {
                ind--;
                sameDateCondition = (ind >= 0) && ((myIsForward && myLoadedSegments[ind].FromDateTime.Date == fastestSegCanBeIgnored.FromDateTime.Date) ||
                    (!myIsForward && (myLoadedSegments[ind].ToDateTime.Date == fastestSegCanBeIgnored.ToDateTime.Date)));
            }
            while (sameDateCondition);

            DateTime refDate;

            if (myIsForward)
            {
                // refDate is the earliest moment a piece could begin: the later of the found
                // segment's start and the allocation pointer (backward: the earlier of its end and
                // the pointer).
                refDate = fastestSegCanBeIgnored.FromDateTime > myLastDateTimeAllocated ? fastestSegCanBeIgnored.FromDateTime : myLastDateTimeAllocated;
            }
            else
            {
                refDate = fastestSegCanBeIgnored.ToDateTime < myLastDateTimeAllocated ? fastestSegCanBeIgnored.ToDateTime : myLastDateTimeAllocated;
            }
            
            ind++;
            QueryWindowsUntilIndex(ind, resourceIdentifiers, preferredResource);

            // If loading cannot reach ind, the found segment is returned unchanged.
            if (myLoadedSegments.Count - 1 < ind)
                return fastestSegCanBeIgnored;

            ResourceCapacitySegmentManagerBase.CapacitySegment current = myLoadedSegments[ind];
            // Loading more windows during the rescan may set myCannotAllocateWithinDueDate, which
            // ends the loop; the flag is restored afterwards so that looking ahead alone does not
            // fail the allocation.
            bool saveCannotAllocateWithinDueDate = myCannotAllocateWithinDueDate;

            _PreferredResource = preferredResource;
            // Example forward: refDate 08:00 with a delay of 3600 s admits candidates starting up
            // to 09:00.
            while (!myCannotAllocateWithinDueDate && (
                (myIsForward && current.FromDateTime <= refDate.AddSeconds(myMaxDelayForPreferredWC)) ||
                (!myIsForward && current.ToDateTime >= refDate.AddSeconds(-myMaxDelayForPreferredWC))))
            {
                // A candidate must fit a piece with both setup and teardown, reach beyond source,
                // rank ahead of the current pick and fit the break type of the last piece.
                if (IsAllocatableSegment(current) && CanAllocateOnSegment(current, unlocatedQuantity, true, true) &&
                    ((myIsForward && current.ToDateTime > refToTime) || (!myIsForward && current.FromDateTime < refFromTime))
                    && IsBetterSegment(fastestSegCanBeIgnored, current, preferredResource)
                    && CheckBreakType(current, lastAlloc))
                {
                    fastestSegCanBeIgnored = current; 
                }

                ind++;
                // Extend the list until ind exists or loading sets the due-date flag; in that case
                // current is not updated and the loop ends.
                while (myLoadedSegments.Count - 1 < ind && !myCannotAllocateWithinDueDate)
                    QueryOneMoreWindow(resourceIdentifiers);

                if (!myCannotAllocateWithinDueDate) current = myLoadedSegments[ind];
            }

            myCannotAllocateWithinDueDate = saveCannotAllocateWithinDueDate;

            return fastestSegCanBeIgnored;
        }

        /// <summary>
        /// True when ComputeDurations reports that a piece on segment could hold a positive
        /// quantity of at least QuantityStep and enough planned job time. The time threshold is the
        /// unscaled minimum divided by the job time scale and the productive ratio: 600 s, scale
        /// 1.5 and ratio 0.8 give 500 s. setup and teardown are copied into locals because
        /// ComputeDurations takes them by ref.
        /// </summary>
        protected virtual bool CanAllocateOnSegment(ResourceCapacitySegmentManagerBase.CapacitySegment segment, decimal unlocatedQuantity, bool setup, bool teardown)
        {
            ResourceAllocator.WCScaling wcScaling = myWCScalingTable.GetScaling(segment);

            decimal duration;
            decimal plannedJobTime;
            decimal localJobTime;
            decimal possibleAvailablePlannedJobTime;
            decimal possibleQuantity;
            decimal possibleDuration;
            decimal possibleWithScaling;
            decimal workerAssignments;

            bool saveSetup = setup, saveTeardown = teardown;

            ComputeDurations(segment, unlocatedQuantity, ref saveSetup, ref saveTeardown, out duration, out plannedJobTime, out localJobTime
                , out possibleAvailablePlannedJobTime, out possibleQuantity, out possibleDuration, out possibleWithScaling, out workerAssignments, false);

            bool result = possibleQuantity > decimal.Zero
                && possibleAvailablePlannedJobTime >= myOpParams.MinimumJobDurationNoScaling / wcScaling.JobTimeScale / segment.ProductiveRatio
                && possibleQuantity >= myOpParams.QuantityStep;

            return result;
        }

        /// <summary>
        /// Seconds usable on segment: clipped at the original earliest bound (forward) or latest
        /// bound (backward), otherwise the full segment duration. When the segment starts before
        /// the pointer (forward) or ends after it (backward), the second step replaces that value
        /// with the time from the pointer to the segment end, or from the segment start to the
        /// pointer. Example forward: segment 08:00–12:00 with the pointer at 10:30 gives 5400 s.
        /// </summary>
        protected override void ComputeAvailableJobDuration(ResourceCapacitySegmentManagerBase.CapacitySegment segment, out decimal availableJobDuration)
        {
            if (myIsForward && segment.FromDateTime < myOriginalEarliestDateTime)
            {
                TimeSpan ts = segment.ToDateTime - myOriginalEarliestDateTime;
                availableJobDuration = BxCoreUtility.DoubleToDecimal(ts.TotalSeconds);
            }
            else if (!myIsForward && segment.ToDateTime > myOriginalLatestDateTime)
            {
                TimeSpan ts = myOriginalLatestDateTime - segment.FromDateTime;
                availableJobDuration = BxCoreUtility.DoubleToDecimal(ts.TotalSeconds);
            }
            else
            {
                availableJobDuration = segment.Duration;
            }

            // Berücksichtigung der bereits erfolgten Einteilung im Segment
            if (myIsForward)
            {
                if (segment.FromDateTime < myLastDateTimeAllocated)
                {
                    TimeSpan ts = segment.ToDateTime - myLastDateTimeAllocated;
                    availableJobDuration = BxCoreUtility.DoubleToDecimal(ts.TotalSeconds);
                }
            }
            else
            {
                if (segment.ToDateTime > myLastDateTimeAllocated)
                {
                    TimeSpan ts = myLastDateTimeAllocated - segment.FromDateTime;
                    availableJobDuration = BxCoreUtility.DoubleToDecimal(ts.TotalSeconds);
                }
            }
        }

        /// <summary>
        /// True for the special, feature-employee and feature-constraint break types and false for
        /// none and normal; any other value throws. Allocate uses it to discard all pieces and
        /// restart with the full quantity when a segment is filled and the piece cannot continue on
        /// the same work center.
        /// </summary>
        private bool IsSpecialOperationBreak
        {
            get
            {
                switch (myOpParams.BreakType)
                {
                    case BxPPSDataSet.VVOperationBreakTypeEnum.NoBreak:
                    case BxPPSDataSet.VVOperationBreakTypeEnum.NormalBreak:
                        return false;
                    case BxPPSDataSet.VVOperationBreakTypeEnum.SpecialBreak:
                    case BxPPSDataSet.VVOperationBreakTypeEnum.FeatureEmployee:
                    case BxPPSDataSet.VVOperationBreakTypeEnum.FeatureConstraint:
                        return true;
                    default:
                        throw new Exception("Invalid break type: " + myOpParams.BreakType.ToString());
                }
            }
        }

        /// <summary>
        /// Places opParams.Quantity on the given resources and returns the pieces, or returns null
        /// with a message when the quantity cannot be placed. The loop ends once the remaining
        /// quantity is at most 1e-18, which counts as zero, or once myCannotAllocateWithinDueDate
        /// is set. Each pass either steps to another segment, or sizes a piece on the current one,
        /// checks the other resource types if required and adds it.
        /// </summary>
        public virtual List<ResourceAllocator.ProposedAlloc> Allocate(List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, OperationParams opParams, bool isForward, ref DateTime earliestTimePoint, ref DateTime latestTimePoint, DateTime nowTodayDate, DateTime dueDateMaxLimit, bool allowOvertime, decimal teardownGap, int maxDelayForPreferredWC, out string allocationErrorMessageIfError, out AllocationStrategyRunStats allocateRunStats)
        {
            // Dingen einmalig zuweisen
            myOpParams = opParams;
            List<ResourceAllocator.ProposedAlloc> allProposedAllocation = new List<ResourceAllocator.ProposedAlloc>();
            // Fresh statistics per call; the same object goes back to the caller through
            // allocateRunStats.
            myAllocateRunStats = new OperationAllocatorAlgorithm.AllocationStrategyRunStats(resourceIdentifiers, isForward);
            // Initialize, called next, gets dueDateMaxLimit as its limit when planning forward and
            // nowTodayDate when planning backward.
            allocateRunStats = myAllocateRunStats;

            // Berechnung der Fenster innerhalb der Grenzen der Allokierungsfenster und Grenzen der Allokierung
            Initialize(resourceIdentifiers, preferredResource, opParams, ref earliestTimePoint, ref latestTimePoint, isForward, allowOvertime, isForward ? dueDateMaxLimit : nowTodayDate, teardownGap, maxDelayForPreferredWC, nowTodayDate);

            // Die verbleibende Menge
            decimal remainingQuantity = myOpParams.Quantity;
            // Das erste Segment, bestimmt durch die Schrittfunktion.
            ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment = StepSegment(null, allProposedAllocation.Count == 0 ? null : allProposedAllocation[allProposedAllocation.Count - 1], resourceIdentifiers, preferredResource, remainingQuantity, allowOvertime);

            // Without a first segment nothing can be placed; the flag skips the loop and leads to
            // the null result.
            if (currentSegment == null)
                myCannotAllocateWithinDueDate = true;

            int localWCAllocationCount = 0;
            string subAllocFailReason = null;

            // Solange etwas verbleibend / Solange myCannotAllocateWithinDueDate false ist
            while (remainingQuantity > BxCoreUtility.DoubleToDecimal(Math.Pow(10, -18))
                && !myCannotAllocateWithinDueDate)
            {
                // Unallocatable segments are stepped over; running out of segments with quantity
                // left ends the run as failed.
                if (!IsAllocatableSegment(currentSegment))
                {
                    currentSegment = StepSegment(currentSegment, allProposedAllocation.Count == 0 ? null : allProposedAllocation[allProposedAllocation.Count - 1], resourceIdentifiers, preferredResource, remainingQuantity, allowOvertime);

                    if (currentSegment == null && remainingQuantity > BxCoreUtility.DoubleToDecimal(Math.Pow(10, -18)))
                    {
                        myCannotAllocateWithinDueDate = true;
                        break;
                    }

                    continue;
                }
                else
                {
                    ResourceAllocator.WCScaling wcScaling = myWCScalingTable.GetScaling(currentSegment); // Skalierung WC/Ressource

                    // Looking up the next segment can load windows and set the due-date flag, so
                    // the flag is saved and restored around it.
                    bool saveCannotAllocateWithinDueDate = myCannotAllocateWithinDueDate;
                    ResourceCapacitySegmentManagerBase.CapacitySegment nextSegmentOnSameWC = GetNextSegmentOnSameWC(currentSegment, resourceIdentifiers, preferredResource);
                    myCannotAllocateWithinDueDate = saveCannotAllocateWithinDueDate; // reset necessary

                    bool nextSegmentOnSameWCLocated;

                    // A piece may continue onto the next segment of the same work center only if
                    // that segment is allocatable, lies within myTeardownGap of this one and can
                    // hold a piece without setup but with teardown (forward), or the reverse
                    // (backward).
                    if (nextSegmentOnSameWC != null && IsAllocatableSegment(nextSegmentOnSameWC)
                        && GetGapBetweenSegments(currentSegment, nextSegmentOnSameWC) <= myTeardownGap && CanAllocateOnSegment(nextSegmentOnSameWC, remainingQuantity, !myIsForward, myIsForward))
                        nextSegmentOnSameWCLocated = true;
                    else
                        nextSegmentOnSameWCLocated = false;

                    bool doSetup, doTeardown;

                    // Forward: teardown only if the piece does not continue, setup only if no
                    // piece is open from the previous segment. Backward mirrors this, because
                    // pieces are laid from the end: the piece placed first carries the teardown
                    // and the last one the setup.
                    if (myIsForward)
                    {
                        doTeardown = !nextSegmentOnSameWCLocated;

                        if (myWCHasAllocationOpen[currentSegment.ResourceCodeTrans])
                            doSetup = false;
                        else
                            doSetup = true;
                    }
                    else
                    {
                        doSetup = !nextSegmentOnSameWCLocated;

                        if (myWCHasAllocationOpen[currentSegment.ResourceCodeTrans])
                            doTeardown = false;
                        else
                            doTeardown = true;
                    }

                    decimal localJobTime;
                    decimal plannedDuration;
                    decimal workerAssignments;
                    decimal possibleAvailablePlannedJobTime; // alleinstehend sozusagen
                    decimal possibleQuantity;
                    decimal setupDuration;
                    decimal teardownDuration;
                    decimal safetyDuration;

                    // Die frei zur Verfügung stehende Arbeitszeit, oder manuell eingestellt; sowie die vorraussichtliche Allokationsdauer;
                    ComputeDurations(currentSegment, remainingQuantity, ref doSetup, ref doTeardown, out localJobTime, out plannedDuration, out workerAssignments
                        , out possibleAvailablePlannedJobTime, out possibleQuantity, out setupDuration, out teardownDuration, out safetyDuration, false);

                    // Es ist möglich, dass die verfügbare Zeit ausreicht, aber Rüst- und Abrüstzeiten usw. zu groß sind, sodass dieser Block dann
                    // nicht genutzt wird.

                    if (possibleAvailablePlannedJobTime > decimal.Zero
                        && possibleQuantity > decimal.Zero
                        && possibleAvailablePlannedJobTime >= myOpParams.MinimumJobDurationNoScaling / wcScaling.JobTimeScale / currentSegment.ProductiveRatio
                        && possibleQuantity >= myOpParams.QuantityStep)
                    {
                        decimal plannedJobTime;
                        decimal quantityToAllocate;
                        DateTime allocFromDateTime, allocToDateTime;

                        // The pointer is kept before ComputeAllocationDateTimes advances it, so a
                        // redo can size the piece again from the same place.
                        DateTime savedLastDateTimeAllocated = myLastDateTimeAllocated;

                        // Planmenge ist nur innerhalb eines Fensters verfügbar
                        ComputeAllocationDateTimes(currentSegment, possibleQuantity, remainingQuantity, localJobTime, setupDuration, teardownDuration, safetyDuration, out plannedJobTime, out quantityToAllocate, out allocFromDateTime, out allocToDateTime);

                        // Include feature allocation governing
                        bool wasSuccess = true;

                        bool redoLoop = false;
                        // A redo happens at most once: the first request lowers the counter to 0
                        // and the loop repeats; a second request lowers it to -1 and the loop
                        // ends, keeping the second pass's values.
                        int maxNumberOfRedos = 1; // Hack to avoid double allocating a 2nd time
                        // MinValue or MaxValue means that no later start is needed; any other
                        // value after the checks asks for a redo.
                        DateTime nextAllocFromDateTime = (myIsForward) ? DateTime.MinValue : DateTime.MaxValue;
                        List<ResourceAllocator.ProposedAlloc> subProposedResult = new List<ResourceAllocator.ProposedAlloc>();

                        do
                        {
                            if (redoLoop)
                            {
                                // Redo: reset the pointer and size the piece again on a copy of
                                // the segment that starts (forward) or ends (backward) at the time
                                // found by the sub-allocations; sub-results of the previous pass
                                // are dropped.
                                this.myLastDateTimeAllocated = savedLastDateTimeAllocated;

                                ResourceCapacitySegmentManagerBase.CapacitySegment newCurrentSegment = new ResourceCapacitySegmentManagerBase.CapacitySegment(currentSegment);

                                if (myIsForward) newCurrentSegment.FromDateTime = nextAllocFromDateTime;
                                else newCurrentSegment.ToDateTime = nextAllocFromDateTime;
                                newCurrentSegment.Duration = BxCoreUtility.DoubleToDecimal((newCurrentSegment.ToDateTime - newCurrentSegment.FromDateTime).TotalSeconds);

                                ComputeDurations(newCurrentSegment, remainingQuantity, ref doSetup, ref doTeardown, out localJobTime, out plannedDuration, out workerAssignments, out possibleAvailablePlannedJobTime, out possibleQuantity, out setupDuration, out teardownDuration, out safetyDuration, false);

                                ComputeAllocationDateTimes(newCurrentSegment, possibleQuantity, remainingQuantity, localJobTime, setupDuration, teardownDuration, safetyDuration, out plannedJobTime, out quantityToAllocate, out allocFromDateTime, out allocToDateTime);

                                subProposedResult = new List<ResourceAllocator.ProposedAlloc>();
                            }

                            redoLoop = false;
                            nextAllocFromDateTime = (myIsForward) ? DateTime.MinValue : DateTime.MaxValue;

                            // Employees, tools and constraints are checked only when allocating
                            // work centers with multi-dimension allocation switched on; otherwise
                            // a single pass runs and the work center piece stands alone.
                            if (this.myResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter && myConfigService.MRPAlloc_UseMultiDimensionAllocation)
                            {
                                foreach (BxPPSDataSet.VVOperationResourceTypeEnum oResType in opParams.OperationResourceRequirements.ResourceTypes)
                                {
                                    // The first failing resource type stops the checks of the
                                    // remaining ones.
                                    if (!wasSuccess)
                                        break;

                                    if (oResType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
                                        continue;

                                    ResourceCapacitySegmentManagerWithAmount resCapSegManager;

                                    // Each resource type has its own segment manager; any other
                                    // type throws.
                                    if (oResType == BxPPSDataSet.VVOperationResourceTypeEnum.Employee)
                                        resCapSegManager = myResCapSegManagerEmployee;
                                    else if (oResType == BxPPSDataSet.VVOperationResourceTypeEnum.Tool)
                                        resCapSegManager = myResCapSegManagerTool;
                                    else if (oResType == BxPPSDataSet.VVOperationResourceTypeEnum.Constraint)
                                        resCapSegManager = myResCapSegManagerConstraint;
                                    else
                                        throw new Exception("Sub-Allocation: " + C.ExceptionUnhandledResourceType(oResType.ToString()));

                                    // Statistics per resource type are shared by all passes and
                                    // pieces of this run and are created on first use.
                                    SubAllocationRunStats subAllocRunStats = myAllocateRunStats.FindSubAllocationRunStatsByResourceType(oResType);

                                    if (subAllocRunStats == null)
                                    {
                                        subAllocRunStats = new SubAllocationRunStats(oResType, opParams, isForward);
                                        myAllocateRunStats.SubAllocationRunStats.Add(subAllocRunStats);
                                    }

                                    subAllocRunStats.AddResourceList(opParams.ResourceIdentifiersByFeature[oResType]);

                                    BxSubAllocator subAllocator = new BxSubAllocator(myConfigService, resCapSegManager, opParams.ResourceIdentifiersByFeature[oResType]
                                         , myMRPParamFromDate, myMRPParamToDate, currentSegment, allocFromDateTime, allocToDateTime, plannedDuration, localJobTime, workerAssignments
                                         , quantityToAllocate, subAllocRunStats);
                                    DateTime subAllocMergedFromDateTime, subAllocMergedToDateTime;
                                    List<ResourceAllocator.ProposedAlloc> proposedResult;
                                    decimal subPlannedJobDuration, subPlannedMachineDuration, subAllocQuantity;

                                    // Do allocation with new segment manager
                                    wasSuccess = subAllocator.DoAllocation(opParams, oResType, myIsForward
                                        , allocFromDateTime, allocToDateTime, setupDuration, teardownDuration, myAllowOvertime, quantityToAllocate
                                        , out subAllocFailReason
                                        , out subAllocMergedFromDateTime, out subAllocMergedToDateTime
                                        , out subPlannedJobDuration, out subPlannedMachineDuration, out subAllocQuantity
                                        , out proposedResult, subProposedResult);

                                    // New: Do quantity correction
                                    decimal lateQuantityCorrection = subPlannedMachineDuration / localJobTime;

                                    // lateQuantityCorrection above is the quantity the
                                    // sub-allocated machine time can produce, e.g. 1800 s at 60 s
                                    // per unit gives 30. A false result or any fail reason counts
                                    // as failure and is written to the debug log.
                                    if (!wasSuccess || !BxCoreUtility.IsEmpty(subAllocFailReason))
                                    {
                                        BxCoreUtility.DebugWriteLine("Sub-Allocation (" + oResType.ToString() + ") failed for WorkCenter allocation from " + allocFromDateTime.ToString() + " to " + allocToDateTime.ToString() + " : " + subAllocFailReason);
                                        wasSuccess = false;
                                    }
                                    else
                                    {
                                        // If the other resource can only start later (forward) and
                                        // the piece does not already reach the segment end, the
                                        // latest such start is kept for a redo instead of
                                        // narrowing the piece; backward mirrors this with the
                                        // earliest end.
                                        if ((myIsForward && subAllocMergedFromDateTime > allocFromDateTime && allocToDateTime < currentSegment.ToDateTime) ||
                                            (!myIsForward && subAllocMergedToDateTime < allocToDateTime && allocFromDateTime > currentSegment.FromDateTime))
                                        {
                                            if (myIsForward)
                                            {
                                                DateTime nextAllocFromDateTimeTemp = subAllocMergedFromDateTime;
                                                if (nextAllocFromDateTimeTemp > nextAllocFromDateTime) nextAllocFromDateTime = nextAllocFromDateTimeTemp;
                                            }
                                            else
                                            {
                                                DateTime nextAllocFromDateTimeTemp = subAllocMergedToDateTime;
                                                if (nextAllocFromDateTimeTemp < nextAllocFromDateTime) nextAllocFromDateTime = nextAllocFromDateTimeTemp;
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise the piece is narrowed to what the
                                            // sub-allocation allowed: job time and quantity only
                                            // shrink, and the window becomes the sub-allocation's
                                            // merged window.
                                            if (subPlannedMachineDuration < plannedJobTime) plannedJobTime = subPlannedMachineDuration;
                                            if (lateQuantityCorrection < quantityToAllocate) quantityToAllocate = lateQuantityCorrection;
                                            allocFromDateTime = subAllocMergedFromDateTime;
                                            allocToDateTime = subAllocMergedToDateTime;
                                        }

                                        // Sub-results are collected even when a redo is requested;
                                        // the redo clears them.
                                        foreach (ResourceAllocator.ProposedAlloc proposedAlloc in proposedResult)
                                            subProposedResult.Add(proposedAlloc);
                                    }
                                }

                                // A start or end that differs from the sentinel, set by any
                                // resource type, triggers a redo of the whole pass.
                                if (nextAllocFromDateTime != DateTime.MinValue && nextAllocFromDateTime != DateTime.MaxValue)
                                {
                                    redoLoop = true;
                                    maxNumberOfRedos--;
                                }
                            }
                        } while (redoLoop && maxNumberOfRedos >= 0);

                        // New: If we are fine with resources in general: Check whether or not ResourceAllocator Result should be added!
                        if (wasSuccess && !myCannotAllocateWithinDueDate)
                        {
                            // Each sub-allocation is clipped into the final work center window and
                            // added ahead of the work center piece.
                            foreach (ResourceAllocator.ProposedAlloc proposedAlloc in subProposedResult)
                            {
                                if (allocFromDateTime > proposedAlloc.FromDateTime) proposedAlloc.FromDateTime = allocFromDateTime;
                                if (allocToDateTime < proposedAlloc.ToDateTime) proposedAlloc.ToDateTime = allocToDateTime;
                                allProposedAllocation.Add(proposedAlloc);
                            }

                            // Counts only pieces that start a new block on a work center, not
                            // continuations into the next segment.
                            if (!myWCHasAllocationOpen[currentSegment.ResourceCodeTrans])
                                localWCAllocationCount++;
                            // AddAllocation lowers remainingQuantity through ref.
                            AddAllocation(allProposedAllocation, currentSegment, wcScaling, opParams.OperationResourceRequirements.FindRowByResourceTypeWorkCenter(),
                                ref remainingQuantity, localJobTime, possibleQuantity, setupDuration, teardownDuration, safetyDuration, plannedJobTime, quantityToAllocate, allocFromDateTime, allocToDateTime, localWCAllocationCount);

                            if (remainingQuantity <= BxCoreUtility.DoubleToDecimal(Math.Pow(10, -18)))
                                break;

                            // The work center stays open only if this piece continues onto its
                            // next segment.
                            myWCHasAllocationOpen[currentSegment.ResourceCodeTrans] = nextSegmentOnSameWCLocated;

                            // ComputeAllocationDateTimes moved the pointer to the end of the piece
                            // before any narrowing; it is pulled back when the sub-allocations
                            // narrowed the window, so the rest of the segment stays usable.
                            if (myIsForward && this.myLastDateTimeAllocated > allocToDateTime)
                                this.myLastDateTimeAllocated = allocToDateTime;
                            else if (!myIsForward && this.myLastDateTimeAllocated < allocFromDateTime)
                                this.myLastDateTimeAllocated = allocFromDateTime;

                            // A piece reaching the segment boundary finishes this segment. When
                            // the piece ends inside the segment, or when the checks above failed,
                            // the loop repeats on the same segment from the pointer, which then
                            // lies after the window just tried.
                            if ((myIsForward && allocToDateTime == currentSegment.ToDateTime) || (!myIsForward && allocFromDateTime == currentSegment.FromDateTime))
                            {
                                if (nextSegmentOnSameWCLocated)
                                {
                                    // Nächstes segment auf gleichem WC ist verfügbar und gefunden - continue!
                                    currentSegment = GetNextSegmentOnSameWC(currentSegment, resourceIdentifiers, preferredResource);

                                    if (currentSegment == null && remainingQuantity > BxCoreUtility.DoubleToDecimal(Math.Pow(10, -18)))
                                    {
                                        myCannotAllocateWithinDueDate = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // With a special break type the pieces placed so far are
                                    // discarded and the full quantity is placed again from the
                                    // next segment onward.
                                    if (IsSpecialOperationBreak)
                                    {
                                        allProposedAllocation = new List<ResourceAllocator.ProposedAlloc>(); // forget allocations
                                        remainingQuantity = myOpParams.Quantity; // Reset quantity
                                    }

                                    currentSegment = StepSegment(currentSegment, allProposedAllocation.Count == 0 ? null : allProposedAllocation[allProposedAllocation.Count - 1], resourceIdentifiers, preferredResource, remainingQuantity, allowOvertime);

                                    if (currentSegment == null && remainingQuantity > BxCoreUtility.DoubleToDecimal(Math.Pow(10, -18)))
                                    {
                                        myCannotAllocateWithinDueDate = true;
                                        break;
                                    }
                                }

                                continue;
                            }
                        }
                    }
                    else
                    {
                        // Nächst. Segment
                        currentSegment = StepSegment(currentSegment, allProposedAllocation.Count == 0 ? null : allProposedAllocation[allProposedAllocation.Count - 1], resourceIdentifiers, preferredResource, remainingQuantity, allowOvertime);

                        // No piece of minimum duration and quantity step fits on this segment;
                        // without a further segment the run fails.
                        if (currentSegment == null && remainingQuantity > BxCoreUtility.DoubleToDecimal(Math.Pow(10, -18)))
                        {
                            myCannotAllocateWithinDueDate = true;
                            break;
                        }

                        continue;
                    }
                }
            }

            if (myCannotAllocateWithinDueDate)
            {
                // Records how much did fit, e.g. 70 of 100; no partial pieces are returned.
                myAllocateRunStats.PossibleAllocatedQuantity = myOpParams.Quantity - remainingQuantity;
                allocationErrorMessageIfError = L.MRPCannotAllocateWithinDueDateFormat(myOpParams.Quantity - remainingQuantity, myOpParams.Quantity, myAllocateRunStats.DetailsAsText());
                return null;
            }
            else
            {
                allocationErrorMessageIfError = null;
                // Bounds are recomputed from the placed pieces and returned through the ref
                // parameters.
                CalculateEarliestLatestTimes(allProposedAllocation, ref earliestTimePoint, ref latestTimePoint, nowTodayDate);
                return allProposedAllocation;
            }
        }
        
        // Setzt plannedJobTime aus quantityToAllocate * localJobTime zusammen
        protected override void ComputeAllocationDateTimes(ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment, decimal possibleQuantity, decimal unlocatedQuantity, decimal localJobTime, decimal setupDuration, decimal teardownDuration, decimal safetyDuration,
            out decimal plannedJobTime, out decimal quantityToAllocate, out DateTime allocFromDateTime, out DateTime allocToDateTime)
        {
            // Round down to a multiple of QuantityStep, then cap at the open quantity: possible 47
            // with step 5 gives 45, capped to 30 if only 30 remain. A step of zero or less
            // disables the rounding.
            quantityToAllocate = possibleQuantity;
            if (myOpParams.QuantityStep > decimal.Zero) quantityToAllocate -= possibleQuantity % myOpParams.QuantityStep;
            if (quantityToAllocate > unlocatedQuantity) quantityToAllocate = unlocatedQuantity;

            // Include setup and teardown
            plannedJobTime = quantityToAllocate * localJobTime;
            decimal plannedDurationTotal = plannedJobTime + setupDuration + safetyDuration + teardownDuration;
            // Even when all parts are zero, the piece lasts at least one second.
            if (plannedDurationTotal < decimal.One) plannedDurationTotal = decimal.One;

            if (myIsForward)
            {
                // Forward: start at the later of segment start and pointer, never before the
                // original earliest bound; the end is not clipped to the segment end, and the
                // pointer moves to it.
                if (currentSegment.FromDateTime > myLastDateTimeAllocated) allocFromDateTime = currentSegment.FromDateTime; else allocFromDateTime = myLastDateTimeAllocated;
                if (allocFromDateTime < myOriginalEarliestDateTime) allocFromDateTime = myOriginalEarliestDateTime;
                allocToDateTime = allocFromDateTime.AddSeconds(BxCoreUtility.DecimalToDouble(plannedDurationTotal));
                myLastDateTimeAllocated = allocToDateTime;
            }
            else
            {
                // Backward: end at the earlier of segment end and pointer, never after the
                // original latest bound.
                if (currentSegment.ToDateTime < myLastDateTimeAllocated) allocToDateTime = currentSegment.ToDateTime; else allocToDateTime = myLastDateTimeAllocated;
                if (allocToDateTime > myOriginalLatestDateTime) allocToDateTime = myOriginalLatestDateTime;
                allocFromDateTime = allocToDateTime.AddSeconds(BxCoreUtility.DecimalToDouble(-plannedDurationTotal));

                // Backward pieces may not start before now. The start moves to now and the job
                // time is recomputed from the shorter span. Example: end 10:00 with 7200 s total
                // gives 08:00; with now at 09:00 the span is 3600 s, minus 600 s setup leaves 3000
                // s, or 50 units at 60 s each, not rounded to QuantityStep. If no job time is
                // left, the due-date flag is set.
                if (allocFromDateTime < myNowDateTime)
                // New: Warning: Out of capacity if bottom-up backwards allocation does not work!
                {
                    allocFromDateTime = myNowDateTime;
                    plannedDurationTotal = BxCoreUtility.DoubleToDecimal((allocToDateTime - allocFromDateTime).TotalSeconds);
                    plannedJobTime = plannedDurationTotal - setupDuration - safetyDuration - teardownDuration;

                    if (plannedJobTime <= 0 || localJobTime <= 0)
                    {
                        myCannotAllocateWithinDueDate = true;
                    }
                    else
                    {
                        quantityToAllocate = plannedJobTime / localJobTime;
                    }
                }
                // The pointer moves to the start of the piece, so the next backward piece ends no
                // later than this one begins.
                myLastDateTimeAllocated = allocFromDateTime;
            }
        }
    }

    /// <summary>
    /// Holds three measures of a proposal. GetWeightedScore combines them linearly, and Normalize
    /// scales each one by a base value.
    /// </summary>
    public class EvaluationResult
    {
        protected decimal myTotalTimeFromDueDateInSeconds;
        protected decimal myTotalTimeInSeconds;
        protected decimal myFragmentation;

        public decimal TotalTimeFromDueDateInSeconds { get { return myTotalTimeFromDueDateInSeconds; } }

        public decimal TotalTimeInSeconds { get { return myTotalTimeInSeconds; } }

        public decimal Fragmentation { get { return myFragmentation; } }

        public EvaluationResult(decimal totalTimeFromDueDateInSeconds, decimal totalTimeInSeconds, decimal fragmentation)
        {
            myTotalTimeFromDueDateInSeconds = totalTimeFromDueDateInSeconds;
            myTotalTimeInSeconds = totalTimeInSeconds;
            myFragmentation = fragmentation;
        }

        /// <summary>
        /// Linear combination: values 1.2, 1.0 and 0.5 with weights 0.5, 0.3 and 0.2 give 0.6 + 0.3
        /// + 0.1 = 1.0.
        /// </summary>
        public virtual decimal GetWeightedScore(decimal weightDueDate, decimal weightTotalTime, decimal weightFragmentation)
        {
            return myTotalTimeFromDueDateInSeconds * weightDueDate
                    + myTotalTimeInSeconds * weightTotalTime
                    + myFragmentation * weightFragmentation;
        }

        /// <summary>
        /// Divides each measure by its base, changing the stored values, so a second call divides
        /// again. Only the fragmentation base may be zero, which yields 0; a zero due-date or
        /// total-time base makes the decimal division throw DivideByZeroException.
        /// </summary>
        public virtual void Normalize(decimal baseDueDate, decimal baseTotalTime, decimal baseFragmentation)
        {
            myTotalTimeFromDueDateInSeconds /= baseDueDate;
            myTotalTimeInSeconds /= baseTotalTime;

            if (baseFragmentation == decimal.Zero)
                myFragmentation = 0;
            else
                myFragmentation /= baseFragmentation;
        }
    }
}
