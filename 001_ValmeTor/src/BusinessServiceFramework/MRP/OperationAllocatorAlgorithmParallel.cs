/*
 * Plans an operation's quantity across the capacity segments of several resources, while limiting
 * how many allocations may overlap at any moment. PerformAllocation either runs one Allocate with
 * the given preferred resource, or, when none is given, runs a fresh allocator with each resource
 * as preferred plus one with no preference, and keeps the result ProposedAllocationEvaluator
 * picks. Allocate calls Initialize, seeds the free-thread timeline, takes a first segment from
 * StepSegment and then lets LoopAllocate use up the quantity one segment at a time. Each
 * allocation added through AddAllocation takes one thread for its span in MaxThreadsDictionary, so
 * later start times move past fully used periods. Backward runs mirror every comparison of forward
 * runs.
 */
using System;
using System.Collections.Generic;
using BxLibCore;
using System.Text.RegularExpressions;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSBOImplementations;
using BxPPSBLLModules;
using BxPPSDALModules;
using BxPPSFlexProdMonitor;
using ValmeTor.BusinessObjectFramework;
using VVOperationResourceTypeEnum = BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    public class OperationAllocatorAlgorithmParallel : OperationAllocatorAlgorithm
    {
        /// <summary>
        /// Timeline of free threads keyed by DateTime. Each key's value is the number of free
        /// threads from that key up to the next key in planning direction. Allocate seeds one entry
        /// at the planning start with the thread limit. AddAllocation then splits the timeline at
        /// allocation bounds. Forward runs look for the latest key before a time; backward runs
        /// look for the earliest key after it.
        /// </summary>
        protected class MaxThreadsDictionary : BxSortedDictionary<DateTime, int>
        {
            /// <summary>
            /// Chooses both the sorter order and whether "previous" means an earlier key (forward)
            /// or a later key (backward) in every lookup.
            /// </summary>
            protected bool myIsForward;

            public MaxThreadsDictionary(bool isForward)
                : base(new BxPPSBLLModule.DateSorter(isForward))
            {
                myIsForward = isForward;
            }

            /// <summary>
            /// Returns the first DateTime that can be allocated between segment.FromDateTime and .ToDateTime
            /// </summary>
            public virtual DateTime GetPossibleStartingDateTime(ResourceCapacitySegmentManagerBase.CapacitySegment segment)
            {
                // Forward runs take the segment start and backward runs take the segment end. In
                // either case the count that applies there comes from the key strictly before that
                // point in planning direction.
                DateTime prevDate = GetPreviousDateTime(myIsForward ? segment.FromDateTime : segment.ToDateTime);
                // With no earlier key there is no recorded thread use before the segment edge, so
                // the edge itself is returned without scanning.
                if (myIsForward && prevDate == DateTime.MinValue)
                    return segment.FromDateTime;
                else if (!myIsForward && prevDate == DateTime.MaxValue)
                    return segment.ToDateTime;

                // The sentinel means "no key with a free thread seen yet". A forward result of
                // MaxValue (or backward MinValue) falls outside every segment, and callers use
                // that to reject the segment.
                DateTime lastDateWithFreeThread = myIsForward ? DateTime.MaxValue : DateTime.MinValue;
                foreach (DateTime curDate in Keys)
                {
                    // Only keys from the governing previous key up to the far edge of the segment
                    // are considered. Keys outside that window cannot affect whether a thread is
                    // free inside the segment.
                    if ((myIsForward && curDate >= prevDate && curDate <= segment.ToDateTime) || (!myIsForward && curDate <= prevDate && curDate >= segment.FromDateTime))
                    {
                        int curFreeThread = this[curDate];

                        // A key with no free thread breaks the current run, so a start found
                        // before it no longer counts. The result is the first key of the last
                        // unbroken run of positive counts, in the dictionary's key order.
                        if (curFreeThread <= 0)
                        {
                            lastDateWithFreeThread = myIsForward ? DateTime.MaxValue : DateTime.MinValue;
                        }
                        else
                        {
                            // Only the first key of a run is kept. Later positive keys in the same
                            // run leave the start unchanged.
                            if ((myIsForward && lastDateWithFreeThread == DateTime.MaxValue) || (!myIsForward && lastDateWithFreeThread == DateTime.MinValue))
                            {
                                lastDateWithFreeThread = curDate;
                            }
                        }
                    }
                }
                // A run that began at the previous key, before the segment, is clamped to the
                // segment edge. Example, forward, keys visited in ascending order: {08:00→2,
                // 10:00→0, 12:00→1}, segment 09:00–14:00. prevDate is 08:00. The run starts at
                // 08:00, is reset at 10:00 and restarts at 12:00, so the result is 12:00. Without
                // the 10:00 entry the result would be 08:00, clamped to 09:00.
                if (myIsForward && lastDateWithFreeThread < segment.FromDateTime)
                    lastDateWithFreeThread = segment.FromDateTime;
                if (!myIsForward && lastDateWithFreeThread > segment.ToDateTime)
                    lastDateWithFreeThread = segment.ToDateTime;

                return lastDateWithFreeThread;
            }

            /// <summary>
            /// Reads the count in force at the date, taken from the governing key strictly before
            /// it. This expects such a key to exist, normally the seed entry added by Allocate.
            /// </summary>
            public virtual int GetFreeThreadsOnDateTime(DateTime date)
            {
                return this[GetPreviousDateTime(date)];
            }

            /// <summary>
            /// Linear scan over all keys that works whatever the key order. The comparison is
            /// strict, so a key equal to the date is never its own previous key.
            /// </summary>
            public virtual DateTime GetPreviousDateTime(DateTime date)
            {
                DateTime result = myIsForward ? DateTime.MinValue : DateTime.MaxValue;
                foreach (DateTime currentDate in Keys)
                {
                    if ((myIsForward && currentDate > result && currentDate < date) || (!myIsForward && currentDate < result && currentDate > date))
                        result = currentDate;
                }

                return result;
            }

            /// <summary>
            /// Takes one thread for the allocation's span. Keys inside the span are decremented. A
            /// key is inserted at the start with one less than the count before it. At the end, the
            /// count goes back up to the level that held before the allocation.
            /// </summary>
            public virtual void AddAllocation(ResourceAllocator.ProposedAlloc alloc)
            {
                DateTime start;
                DateTime end;
                if (myIsForward)
                {
                    start = alloc.FromDateTime;
                    end = alloc.ToDateTime;
                }
                else
                {
                    start = alloc.ToDateTime;
                    end = alloc.FromDateTime;
                }

                // Keys are collected first and changed afterwards, because the loop enumerates the
                // dictionary's Keys while changing values. Both bounds are inclusive, so a key
                // exactly at the end is also decremented here.
                List<DateTime> keysAffected = new List<DateTime>();
                foreach (DateTime key in Keys)
                {
                    if (key >= alloc.FromDateTime && key <= alloc.ToDateTime)
                        keysAffected.Add(key);
                }

                foreach (DateTime key in keysAffected)
                {
                    this[key]--;
                }

                // If the start is already a key, the loop above has decremented it. Otherwise a
                // new key takes the count that applied just before it, minus one. Example:
                // {08:00→3} with alloc 09:00–10:00 adds 09:00→2.
                if (!ContainsKey(start))
                {
                    int prevAmount = this[GetPreviousDateTime(start)];
                    Add(start, prevAmount - 1);
                }

                // An existing end key was decremented above, so the increment undoes that: the
                // thread is free again from the end onward. A new end key takes the count before
                // it plus one. Continuing the example: 10:00→3, giving {08:00→3, 09:00→2,
                // 10:00→3}.
                if (ContainsKey(end))
                {
                    this[end]++;
                }
                else
                {
                    int prevAmount = this[GetPreviousDateTime(end)];
                    Add(end, prevAmount + 1);
                }
            }
        }


        /// <summary>
        /// Entry point for one operation. On success, earliestTimePoint and latestTimePoint are
        /// updated and the allocations are returned after MergeProposedAllocationsWherePossible. It
        /// returns null when the evaluator picks nothing or when the single preferred run fails. An
        /// empty identifier list throws before any work.
        /// </summary>
        public static List<ResourceAllocator.ProposedAlloc> PerformAllocation(BxPPSConfigService configService, ResourceCapacitySegmentManagerBase resCapSegManager, ResourceCapacitySegmentManagerWithAmount resCapSegManagerEmployee, ResourceCapacitySegmentManagerWithAmount resCapSegManagerTool, ResourceCapacitySegmentManagerWithAmount resCapSegManagerConstraint, ResourceAllocator.WCScalingTable wcScalingTable, List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, OperationParams opParams, bool isForward, ref DateTime earliestTimePoint, ref DateTime latestTimePoint, DateTime mrpParamFromDate, DateTime mrpParamToDate, DateTime beginDate, DateTime dueDate, bool includeOvertime, int maxThreads, out string allocationErrorMessageIfError, BxPPSBSMRP.FeatureLimitGroup fgroupTemp, out AllocationStrategyRunStats runStats)
        {
            if (resourceIdentifiers.Count == 0)
                throw new System.Exception("Allocation: No resource identifiers found!");
            // Every run below uses the resource type of the first identifier as the type for the
            // whole list.
            VVOperationResourceTypeEnum resourceType = resourceIdentifiers[0].ResourceType;

            // For example, a configured gap of 0.5 becomes 1800.
            decimal teardownGap = configService.MRPAlloc_TeardownGap * new decimal(3600); // setze teardown-Gap von Stunde auf Sekunden um
            int maxDelayForPreferredWC = configService.MRPAlloc_MaxDelayForPreferredWorkCenter;

            DateTime originalEarliest = earliestTimePoint;
            DateTime originalLatest = latestTimePoint;

            // With no preferred resource, every resource gets a turn as preferred and one more run
            // uses no preference. Each run builds a new allocator, because the instance keeps
            // per-run state (free threads, open flags, stepped segments). The out values
            // allocationErrorMessageIfError and runStats are left from the last run, the one with
            // no preference.
            if (BxCoreUtility.IsEmpty(preferredResource))
            {
                List<ResourceAllocator.DebugProposedAlloc> possibleAllocations = new List<ResourceAllocator.DebugProposedAlloc>();
                // find dict. for DebugProposedAlloc: tuple holding earliest and latest
                BxDictionary<ResourceAllocator.DebugProposedAlloc, KeyValuePair<DateTime, DateTime>> DPAToTime = new BxDictionary<ResourceAllocator.DebugProposedAlloc, KeyValuePair<DateTime, DateTime>>();
                foreach (BxPPSResourceIdentifier resIdentifier in resourceIdentifiers)
                {
                    // Each trial starts again from the caller's window and writes into its own
                    // locals. The window a trial produced is stored with its result, so only the
                    // winner's window reaches the caller.
                    DateTime earliest = originalEarliest;
                    DateTime latest = originalLatest;
                    List<ResourceAllocator.ProposedAlloc> result = new OperationAllocatorAlgorithmParallel(resCapSegManager, resCapSegManagerEmployee, resCapSegManagerTool, resCapSegManagerConstraint, wcScalingTable, mrpParamFromDate, mrpParamToDate, resourceType).Allocate(resourceIdentifiers, resIdentifier.ResourceCode, opParams, isForward, ref earliest, ref latest, beginDate, dueDate, includeOvertime, teardownGap, maxDelayForPreferredWC, maxThreads, out allocationErrorMessageIfError, out runStats);
                    if (result == null) continue; // happens if no results found
                    ResourceAllocator.DebugProposedAlloc DPA = new ResourceAllocator.DebugProposedAlloc(result, "1 All (pref. " + resIdentifier.ResourceCode + ")");
                    possibleAllocations.Add(DPA);
                    DPAToTime.Add(DPA, new KeyValuePair<DateTime, DateTime>(earliest, latest));
                }
                // try without preferred WC
                {
                    DateTime earliest = originalEarliest;
                    DateTime latest = originalLatest;

                    List<ResourceAllocator.ProposedAlloc> result = new OperationAllocatorAlgorithmParallel(resCapSegManager, resCapSegManagerEmployee, resCapSegManagerTool, resCapSegManagerConstraint, wcScalingTable, mrpParamFromDate, mrpParamToDate, resourceType).Allocate(resourceIdentifiers, null, opParams, isForward, ref earliest, ref latest, beginDate, dueDate, includeOvertime, teardownGap, maxDelayForPreferredWC, maxThreads, out allocationErrorMessageIfError, out runStats);
                    if (result != null) // happens if no results found
                    {
                        ResourceAllocator.DebugProposedAlloc DPA = new ResourceAllocator.DebugProposedAlloc(result, "2 All (no pref.)");
                        possibleAllocations.Add(DPA);
                        DPAToTime.Add(DPA, new KeyValuePair<DateTime, DateTime>(earliest, latest));
                    }
                }
                string returnValueMessage;
                // The reference point is the caller's original earliest time when planning forward
                // and the original latest time when planning backward.
                ResourceAllocator.DebugProposedAlloc bestResult = ProposedAllocationEvaluator.PickBestProposedAlloc(configService, possibleAllocations, isForward ? originalEarliest : originalLatest, preferredResource, opParams.AllocationWindowInSeconds, isForward, out returnValueMessage);
                if (bestResult == null)
                    return null;
                // The dictionary keys are the DebugProposedAlloc instances created above, so the
                // chosen result finds the window its own run produced.
                earliestTimePoint = DPAToTime[bestResult].Key;
                latestTimePoint = DPAToTime[bestResult].Value;
                return MergeProposedAllocationsWherePossible(bestResult.ProposedAllocations);
            }
            else
            {
                // With a preferred resource there is one run, and it writes straight into the
                // caller's ref window. A null result from Allocate is passed on to
                // MergeProposedAllocationsWherePossible as it is.
                List<ResourceAllocator.ProposedAlloc> result = new OperationAllocatorAlgorithmParallel(resCapSegManager, resCapSegManagerEmployee, resCapSegManagerTool, resCapSegManagerConstraint, wcScalingTable, mrpParamFromDate, mrpParamToDate, resourceType).Allocate(resourceIdentifiers, preferredResource, opParams, isForward, ref earliestTimePoint, ref latestTimePoint, beginDate, dueDate, includeOvertime, teardownGap, maxDelayForPreferredWC, maxThreads, out allocationErrorMessageIfError, out runStats);
                return MergeProposedAllocationsWherePossible(result);
            }
        }


        /// <summary>
        /// Per resource code: true while the current allocation on that resource continues into the
        /// next segment without closing setup/teardown. LoopAllocate uses it to decide whether
        /// setup (forward) or teardown (backward) is needed, and Allocate uses it to add the
        /// closing piece after the loop.
        /// </summary>
        protected BxDictionary<string, bool> myWCHasAllocationOpen;

        /// <summary>
        /// Per resource code: the last segment LoopAllocate committed an allocation on.
        /// </summary>
        protected BxDictionary<string, ResourceCapacitySegmentManagerBase.CapacitySegment> myWCOpenSegment;

        protected MaxThreadsDictionary myFreeThreads; // tells how many free threads are there on a particular time

        /// <summary>
        /// Snapshot of myAllocatedSegments taken by CanFinishBeforeDateTime and extended during the
        /// simulated run. GetNextCandidateSegment and StepSegment skip these only while
        /// myIsCalculatingVirtually is true.
        /// </summary>
        protected List<ResourceCapacitySegmentManagerBase.CapacitySegment> myVirtuallyAllocatedSegments; // during virtual calc: avoids infinite loop when checking next avail slot if job can be finished

        /// <summary>
        /// While true, LoopAllocate only simulates: it adds no allocations and does not touch the
        /// thread timeline, and it restores myCannotAllocateWithinDueDate when done.
        /// </summary>
        protected bool myIsCalculatingVirtually;

        /// <summary>
        /// Keyed by WorkCenterCode, unlike the other maps, which use ResourceCodeTrans.
        /// ComputeAllocationDateTimes writes the end of the newest allocation (the start when
        /// backward), and LoopAllocate pulls it back when sub-allocation shortens the times.
        /// </summary>
        protected BxDictionary<string, DateTime> myLastDateTimeAllocatedByWC;

        /// <summary>
        /// MinValue means unset. When set, GetNextCandidateSegment steps from this time once
        /// instead of from the source segment's free start, and then clears it.
        /// </summary>
        protected DateTime myDateTimeToStepFrom = DateTime.MinValue;

        /// <summary>
        /// Every segment StepSegment has returned. Later candidate searches skip them, so stepping
        /// moves on and does not return the same segment again.
        /// </summary>
        protected List<ResourceCapacitySegmentManagerBase.CapacitySegment> mySteppedSegments = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();


        public OperationAllocatorAlgorithmParallel(ResourceCapacitySegmentManagerBase resCapSegManager, ResourceCapacitySegmentManagerWithAmount resCapSegManagerEmployee, ResourceCapacitySegmentManagerWithAmount resCapSegManagerTool, ResourceCapacitySegmentManagerWithAmount resCapSegManagerConstraint, ResourceAllocator.WCScalingTable wcScalingTable, DateTime mrpParamFromDate, DateTime mrpParamToDate, VVOperationResourceTypeEnum resourceType)
            : base(resCapSegManager, resCapSegManagerEmployee, resCapSegManagerTool, resCapSegManagerConstraint, wcScalingTable, mrpParamFromDate, mrpParamToDate, resourceType)
        {
        }

        /// <summary>
        /// The per-resource maps are rebuilt here from the identifier list, with every resource
        /// closed and no open segment. myFreeThreads is replaced with an empty timeline, so the
        /// seed entry has to be added after this call, as Allocate does.
        /// </summary>
        protected override void Initialize(List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, OperationParams opParams, ref DateTime earliestTimePoint, ref DateTime latestTimePoint, bool isForward, bool allowOvertime, DateTime dueDate, decimal teardownGap, int maxDelayForPreferredWC, DateTime nowDateTime)
        {
            base.Initialize(resourceIdentifiers, preferredResource, opParams, ref earliestTimePoint, ref latestTimePoint, isForward, allowOvertime, dueDate, teardownGap, maxDelayForPreferredWC, nowDateTime);

            myWCHasAllocationOpen = new BxDictionary<string, bool>();
            myWCOpenSegment = new BxDictionary<string, ResourceCapacitySegmentManagerBase.CapacitySegment>();
            myLastDateTimeAllocatedByWC = new BxDictionary<string, DateTime>();
            foreach (BxPPSResourceIdentifier resIdentifier in resourceIdentifiers)
            {
                myWCHasAllocationOpen.Add(resIdentifier.ResourceCode, false);
                myWCOpenSegment.Add(resIdentifier.ResourceCode, null);
            }
            myFreeThreads = new MaxThreadsDictionary(myIsForward);
        }

        /// <summary>
        /// Ranks by preferred resource first, then productivity, then the resource's ABC class, and
        /// each later criterion only breaks ties. StepSegment calls it as (current candidate, new
        /// segment) and switches to the new segment when this returns true.
        /// </summary>
        protected virtual bool IsBetterSegment(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2, string preferredResource)
        {
            CapacitySegmentsSorter sorter = new CapacitySegmentsSorter(preferredResource, JobTimeScalesByResourceCode);
            int compare = sorter.CompareSegmentsByPreferredResource(seg1, seg2);
            if (compare == 0)
                compare = sorter.CompareSegmentsByProductivity(seg1, seg2);
            if (compare == 0)
                compare = sorter.CompareSegmentsByResourceABC(seg1, seg2);

            return compare > 0;
        }

        /// <summary>
        /// Finds the next usable segment after source without comparing quality. The search starts
        /// at the first loaded segment whose free-thread start is no earlier than the reference
        /// time minus myMaxDelayForPreferredWC (forward) or no later than it plus the delay
        /// (backward). Returns null once QueryWindowsUntilIndex can load no further segment.
        /// </summary>
        protected virtual ResourceCapacitySegmentManagerBase.CapacitySegment GetNextCandidateSegment(ResourceCapacitySegmentManagerBase.CapacitySegment source, List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, decimal unlocatedQuantity)
        {
            ResourceCapacitySegmentManagerBase.CapacitySegment candidate;
            DateTime nextDateTime;
            if (myDateTimeToStepFrom == DateTime.MinValue)
            {
                DateTime curAvailableDateTime = myFreeThreads.GetPossibleStartingDateTime(source);
                // Example, forward: the free start on source is 10:00 and the delay is 3600 s, so
                // the scan starts at the first segment that can start at or after 09:00. Segments
                // up to an hour before the source's start are considered again.
                nextDateTime = curAvailableDateTime.AddSeconds(BxCoreUtility.DecimalToDouble(myMaxDelayForPreferredWC * (myIsForward ? -1 : 1)));
            }
            else
            {
                nextDateTime = myDateTimeToStepFrom.AddSeconds(BxCoreUtility.DecimalToDouble(myMaxDelayForPreferredWC * (myIsForward ? -1 : 1)));
                myDateTimeToStepFrom = DateTime.MinValue;
            }
            int i = 0;
            // If no segment qualifies, i ends at Count. The decrement and the first increment in
            // the do-loop below bring it back there, and the loop then asks QueryWindowsUntilIndex
            // to load more.
            for (; i < myLoadedSegments.Count; i++)
            {
                ResourceCapacitySegmentManagerBase.CapacitySegment segment = myLoadedSegments[i];
                if ((myIsForward && myFreeThreads.GetPossibleStartingDateTime(segment) >= nextDateTime) || (!myIsForward && myFreeThreads.GetPossibleStartingDateTime(segment) <= nextDateTime))
                {
                    break;
                }
            }
            i--;
            do
            {
                i++;
                QueryWindowsUntilIndex(i, resourceIdentifiers, preferredResource);
                if (myLoadedSegments.Count - 1 < i)
                    return null; // all segments checked
                // A segment is skipped when it is not allocatable, cannot take a valid job of the
                // remaining quantity with setup and teardown, or was already allocated (really, or
                // virtually during simulation). It is also skipped when it is the source, when it
                // has no free thread before its far edge, or when it was already stepped to.
                candidate = myLoadedSegments[i];
            } while (!IsAllocatableSegment(candidate) || !CanAllocateOnSegment(candidate, unlocatedQuantity, true, true) || myAllocatedSegments.Contains(candidate) || (myIsCalculatingVirtually && myVirtuallyAllocatedSegments.Contains(candidate)) || candidate == source || (myIsForward && myFreeThreads.GetPossibleStartingDateTime(candidate) >= candidate.ToDateTime) || (!myIsForward && myFreeThreads.GetPossibleStartingDateTime(candidate) <= candidate.FromDateTime) || mySteppedSegments.Contains(candidate));
            return candidate;
        }

        /// <summary>
        /// Chooses the segment to allocate on next. The first candidate is segment 0 when source is
        /// null, otherwise the next usable one after source. Segments of the candidate's day are
        /// then compared, and a better-ranked one replaces the candidate if it can start within
        /// myMaxDelayForPreferredWC of the candidate's free start. The choice is recorded in
        /// mySteppedSegments.
        /// </summary>
        protected override ResourceCapacitySegmentManagerBase.CapacitySegment StepSegment(ResourceCapacitySegmentManagerBase.CapacitySegment source, ResourceAllocator.ProposedAlloc lastAlloc, List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, decimal unlocatedQuantity, bool allowOvertime)
        {
            if (myLoadedSegments.Count == 0)
                return null; // happens if (preferred) WC is not available on this date (FSTPRS-185109)
            // find the first segment which is useable and where underlying windows are guaranteed to be loaded, step through all segments and choose candidate with highest productivity

            ResourceCapacitySegmentManagerBase.CapacitySegment candidate;
            int i;
            // With no source, the first loaded segment is taken without the usability checks.
            // LoopAllocate tests IsAllocatableSegment itself and steps on if needed.
            if (source == null)
            {
                i = 0;
                candidate = myLoadedSegments[0];
            }
            else
            {
                candidate = GetNextCandidateSegment(source, resourceIdentifiers, preferredResource, unlocatedQuantity);
                i = myLoadedSegments.IndexOf(candidate);
            }

            if (candidate == null)
                return null; // no candidate anymore..

            // The candidate's free-thread start is the reference for the delay tolerance used in
            // the comparison loop below.
            DateTime curAvailableDateTime = myFreeThreads.GetPossibleStartingDateTime(candidate);
            DateTime prevDateTime = curAvailableDateTime;
            // Walks back over the adjacent earlier segments whose date matches the candidate's
            // (start date forward, end date backward), so the comparison covers the candidate's
            // whole day and not just later segments.
            do
            {
                i--;
            } while (i >= 0 && ((myIsForward && myLoadedSegments[i].FromDateTime.Date == candidate.FromDateTime.Date) || (!myIsForward && myLoadedSegments[i].ToDateTime.Date == candidate.ToDateTime.Date)));
            i++;
            QueryWindowsUntilIndex(i, resourceIdentifiers, preferredResource);
            if (myLoadedSegments.Count - 1 < i)
                return candidate;
            ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment = myLoadedSegments[i];
            DateTime currentAvailableDateTime = myFreeThreads.GetPossibleStartingDateTime(currentSegment);
            // The scan stops once segments begin more than the delay after the reference. Example,
            // forward: the reference is 10:00 and the delay is 1800 s, so segments starting up to
            // 10:30 are compared, and one replaces the candidate only if its own free start is
            // also no later than 10:30.
            while ((myIsForward && currentSegment.FromDateTime <= prevDateTime.AddSeconds(myMaxDelayForPreferredWC)) ||
                  (!myIsForward && currentSegment.ToDateTime >= prevDateTime.AddSeconds(-myMaxDelayForPreferredWC)))
            {
                // A replacement must pass the same usability tests as in GetNextCandidateSegment
                // and must also rank better. Because source is excluded, a step from a segment
                // cannot return to it.
                if (IsAllocatableSegment(currentSegment) && CanAllocateOnSegment(currentSegment, unlocatedQuantity, true, true)
                    && ((myIsForward && currentAvailableDateTime <= prevDateTime.AddSeconds(myMaxDelayForPreferredWC)) || (!myIsForward && currentAvailableDateTime >= prevDateTime.AddSeconds(-myMaxDelayForPreferredWC)))
                    && IsBetterSegment(candidate, currentSegment, preferredResource) && currentSegment != source && !myAllocatedSegments.Contains(currentSegment) && (!myIsCalculatingVirtually || !myVirtuallyAllocatedSegments.Contains(currentSegment))
                    && !mySteppedSegments.Contains(currentSegment))
                    candidate = currentSegment;
                i++;
                QueryWindowsUntilIndex(i, resourceIdentifiers, preferredResource);
                if (myLoadedSegments.Count - 1 < i)
                {
                    break;
                }
                currentSegment = myLoadedSegments[i];
                // Only segments reached by advancing are counted in the run statistics. The first
                // segment of the scan window is not counted.
                myAllocateRunStats.ScannedSegment(currentSegment, allowOvertime);
                currentAvailableDateTime = myFreeThreads.GetPossibleStartingDateTime(currentSegment);
            }

            // Recording the choice means later searches will not offer this segment again.
            if (!mySteppedSegments.Contains(candidate))
                mySteppedSegments.Add(candidate);
            return candidate;
        }

        /// <summary>
        /// Dry check of whether the segment can take a job for the remaining quantity. Local copies
        /// of the setup/teardown flags are used, because ComputeDurations may change them by ref.
        /// The segment passes only if it yields a positive quantity, a long enough job and at least
        /// one quantity step.
        /// </summary>
        protected virtual bool CanAllocateOnSegment(ResourceCapacitySegmentManagerBase.CapacitySegment segment, decimal unlocatedQuantity, bool setup, bool teardown)
        {
            ResourceAllocator.WCScaling wcScale = myWCScalingTable.GetScaling(segment);
            decimal localJobTime;
            decimal plannedDurationLabor;
            decimal plannedDurationMachine;
            decimal plannedJobDuration;
            decimal originalQuantity;
            decimal setupDuration;
            decimal teardownDuration;
            decimal safetyDuration;
            bool localSetup = setup;
            bool localTearDown = teardown;


            ComputeDurations(segment, unlocatedQuantity, ref localSetup, ref localTearDown, out localJobTime, out plannedDurationLabor, out plannedDurationMachine, out plannedJobDuration, out originalQuantity, out setupDuration, out teardownDuration, out safetyDuration, false);

            bool passes;
            // The minimum duration is scaled down by the segment's time scale and productive
            // ratio. Example: a minimum of 600 s, JobTimeScale 2 and ProductiveRatio 0.5 give a
            // threshold of 600 / 2 / 0.5 = 600 s. A ProductiveRatio of 0.25 would raise it to 1200
            // s.
            if (originalQuantity <= 0)
                passes = false;
            else if (plannedJobDuration < myOpParams.MinimumJobDurationNoScaling / wcScale.JobTimeScale / segment.ProductiveRatio)
                passes = false;
            else if (originalQuantity < myOpParams.QuantityStep)
                passes = false;
            else
                passes = true;
            return passes;
        }

        /// <summary>
        /// Time a job can use on the segment. The segment is first cut at the original window edge
        /// when it straddles that edge, and then capped by the time left after the segment's first
        /// free-thread start.
        /// </summary>
        protected override void ComputeAvailableJobDuration(ResourceCapacitySegmentManagerBase.CapacitySegment segment, out decimal availableJobDuration)
        {
            // Example, forward: segment 08:00–16:00 and original earliest 10:00 give 6 h = 21600 s
            // instead of the full duration.
            if (myIsForward && segment.FromDateTime < myOriginalEarliestDateTime)
            {
                TimeSpan durationUntilOriginalEarliest = segment.ToDateTime - myOriginalEarliestDateTime;
                availableJobDuration = BxCoreUtility.DoubleToDecimal(durationUntilOriginalEarliest.TotalSeconds);
            }
            else if (!myIsForward && segment.ToDateTime > myOriginalLatestDateTime)
            {
                TimeSpan durationUntilOriginalLatest = myOriginalLatestDateTime - segment.FromDateTime;
                availableJobDuration = BxCoreUtility.DoubleToDecimal(durationUntilOriginalLatest.TotalSeconds);
            }
            else
            {
                availableJobDuration = segment.Duration;
            }

            // MultiThreading
            DateTime freeThreadDateTime = myFreeThreads.GetPossibleStartingDateTime(segment);
            // Continuing the example: if the first free thread on the segment is at 12:00, only
            // 16:00 − 12:00 = 14400 s remain. A sentinel start of MaxValue (MinValue backward)
            // gives a negative span, which becomes the result.
            TimeSpan availableDurationForJob = myIsForward ? segment.ToDateTime - freeThreadDateTime : freeThreadDateTime - segment.FromDateTime;
            if (BxCoreUtility.DoubleToDecimal(availableDurationForJob.TotalSeconds) < availableJobDuration)
                availableJobDuration = BxCoreUtility.DoubleToDecimal(availableDurationForJob.TotalSeconds);
        }

        /// <summary>
        /// Simulates allocating the remaining quantity, starting from the segment after
        /// currentSegment, and reports whether the simulated end lies no later than limit (forward)
        /// or no earlier than it (backward). The simulation adds no proposed allocations and leaves
        /// the thread timeline as it is. ComputeAllocationDateTimes still runs, however, so
        /// myLastDateTimeAllocated and myLastDateTimeAllocatedByWC are updated.
        /// </summary>
        protected virtual bool CanFinishBeforeDateTime(DateTime limit, decimal unlocatedQuantity, ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment, List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, OperationParams opParams, bool allowOvertime)
        {
            DateTime earliest;
            DateTime latest;

            if (myIsForward)
            {
                earliest = DateTime.MinValue;
                latest = DateTime.MaxValue;
            }
            else
            {
                earliest = DateTime.MaxValue;
                latest = DateTime.MinValue;
            }

            List<ResourceAllocator.ProposedAlloc> result = new List<ResourceAllocator.ProposedAlloc>();

            // The simulated run starts from a copy of the really allocated segments, so it avoids
            // them and records its own picks without changing myAllocatedSegments.
            myVirtuallyAllocatedSegments = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();

            foreach (ResourceCapacitySegmentManagerBase.CapacitySegment segment in myAllocatedSegments)
                myVirtuallyAllocatedSegments.Add(segment);

            ResourceCapacitySegmentManagerBase.CapacitySegment candidate = GetNextCandidateSegment(currentSegment, resourceIdentifiers, preferredResource, unlocatedQuantity);

            // The flag must be set only around this call. GetNextCandidateSegment above runs
            // before it, so that call does not filter by the virtual list.
            myIsCalculatingVirtually = true;
            DateTime allocEndDate = LoopAllocate(resourceIdentifiers, preferredResource, opParams, ref earliest, ref latest, unlocatedQuantity, candidate, result, out unlocatedQuantity, allowOvertime);
            myIsCalculatingVirtually = false;

            // The virtual list is emptied afterwards. If no segment took any quantity,
            // allocEndDate keeps its sentinel (MinValue forward), and the forward test then
            // returns true.
            myVirtuallyAllocatedSegments = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();
            if (myIsForward)
                return allocEndDate <= limit;
            else
                return allocEndDate >= limit;
        }

        /// <summary>
        /// Renumbers groups across all resources, taking them in identifier order. Within one
        /// resource, each change of the original GroupNumber between consecutive allocations starts
        /// a new global number. Example: with resources A, B and allocations A(1), A(1), B(1),
        /// A(2), A gets 1, 1, 2 and B gets 3.
        /// </summary>
        protected virtual void ComputeGroupNumbers(List<ResourceAllocator.ProposedAlloc> result, List<BxPPSResourceIdentifier> resourceIdentifiers)
        {
            int groupCount = 0;
            foreach (BxPPSResourceIdentifier resIdentifier in resourceIdentifiers)
            {
                // works already for more than 2 resources because list is already sorted
                int oldGroup = -1;
                foreach (ResourceAllocator.ProposedAlloc alloc in result)
                {
                    // Resource codes are compared case-insensitively with the invariant culture,
                    // matching the check in Allocate.
                    if (String.Compare(alloc.Segment.ResourceCodeTrans, resIdentifier.ResourceCode, true, System.Globalization.CultureInfo.InvariantCulture) == 0) // only for this WC
                    {
                        // oldGroup keeps the original number read before it is overwritten, so the
                        // comparison is always between original values and not against numbers
                        // already assigned.
                        if (alloc.GroupNumber != oldGroup)
                        {
                            groupCount++; // generiere neue Group-Nr'n
                            oldGroup = alloc.GroupNumber;
                        }
                        alloc.GroupNumber = groupCount;
                    }
                }
            }
        }

        /// <summary>
        /// Runs one full allocation for the given preference. Returns null and fills
        /// allocationErrorMessageIfError when the quantity cannot be placed. Otherwise it returns
        /// the allocations, with closing setup/teardown pieces added for any resource left open,
        /// and updates the ref window.
        /// </summary>
        public virtual List<ResourceAllocator.ProposedAlloc> Allocate(List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, OperationParams opParams, bool isForward, ref DateTime earliestTimePoint, ref DateTime latestTimePoint, DateTime nowTodayDate, DateTime dueDate, bool allowOvertime, decimal teardownGap, int maxDelayForPreferredWC, int maxThreads, out string allocationErrorMessageIfError, out AllocationStrategyRunStats runStats)
        {
            DateTime originalEarliest = earliestTimePoint;
            DateTime originalLatest = latestTimePoint;
            List<ResourceAllocator.ProposedAlloc> result = new List<ResourceAllocator.ProposedAlloc>();
            myAllocateRunStats = new AllocationStrategyRunStats(resourceIdentifiers, isForward);
            runStats = myAllocateRunStats;

            // The limit passed as the due date depends on direction: dueDate when planning
            // forward, nowTodayDate when planning backward.
            Initialize(resourceIdentifiers, preferredResource, opParams, ref earliestTimePoint, ref latestTimePoint, isForward, allowOvertime, isForward ? dueDate : nowTodayDate, teardownGap, maxDelayForPreferredWC, nowTodayDate);
            // The single seed entry at the planning start (now forward, due date backward) makes
            // the whole timeline begin with maxThreads free. A value of zero or less means
            // int.MaxValue, which in practice is no limit.
            myFreeThreads.Add(isForward ? nowTodayDate : dueDate, maxThreads > 0 ? maxThreads : int.MaxValue);

            decimal unlocatedQuantity;
            decimal possibleQuantity = myOpParams.Quantity;
            // The first step uses the full order quantity. A null segment marks the run as failed,
            // and LoopAllocate then does not enter its loop.
            ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment = StepSegment(null, null, resourceIdentifiers, preferredResource, possibleQuantity, allowOvertime);
            if (currentSegment == null)
                myCannotAllocateWithinDueDate = true;
            myIsCalculatingVirtually = false;
            // Allocate ignores the end date that LoopAllocate returns; only the virtual runs in
            // CanFinishBeforeDateTime use it.
            LoopAllocate(resourceIdentifiers, preferredResource, opParams, ref earliestTimePoint, ref latestTimePoint, possibleQuantity, currentSegment, result, out unlocatedQuantity, allowOvertime);
            ComputeGroupNumbers(result, resourceIdentifiers);

            // The message reports how much was placed (order quantity minus what is left) against
            // the order quantity, together with the run statistics text.
            if (myCannotAllocateWithinDueDate)
            {
                allocationErrorMessageIfError = BxPPSLocalization.L.MRPCannotAllocateWithinDueDateFormat(myOpParams.Quantity - unlocatedQuantity, myOpParams.Quantity, myAllocateRunStats.DetailsAsText());
                return null;
            }

            // find latest alloc by WC to get next segments in order to maybe extend the times -> extend/merge here
            foreach (string resCode in myWCHasAllocationOpen.Keys)
            {
                if (myWCHasAllocationOpen[resCode])
                {
                    // find latest Allocation for WC resCode
                    ResourceAllocator.ProposedAlloc latestAllocOnThisWC = null;
                    // "Latest" means the largest ToDateTime in both directions, found among this
                    // resource's allocations by the same case-insensitive code match.
                    foreach (ResourceAllocator.ProposedAlloc alloc in result)
                        if (String.Compare(alloc.Segment.ResourceCodeTrans, resCode, true, System.Globalization.CultureInfo.InvariantCulture) == 0 && (latestAllocOnThisWC == null || alloc.ToDateTime > latestAllocOnThisWC.ToDateTime))
                        {
                            latestAllocOnThisWC = alloc;
                        }
                    if (latestAllocOnThisWC == null)
                    {
                        allocationErrorMessageIfError = "latestAllocOnThisWC not found for WC=" + resCode;
                        continue;
                    }
                    // find next segment on WC
                    ResourceCapacitySegmentManagerBase.CapacitySegment nextSegmentOnSameWC = GetNextSegmentOnSameWC(latestAllocOnThisWC.Segment, resourceIdentifiers, preferredResource);
                    // Same continuation test as in LoopAllocate. If the next segment on the
                    // resource is close enough, usable and can take a job, the open allocation is
                    // closed on it rather than left without setup/teardown.
                    if(nextSegmentOnSameWC != null && IsAllocatableSegment(nextSegmentOnSameWC) && GetGapBetweenSegments(latestAllocOnThisWC.Segment, nextSegmentOnSameWC) <= myTeardownGap && CanAllocateOnSegment(nextSegmentOnSameWC, possibleQuantity, !myIsForward, myIsForward) && !myIsCalculatingVirtually)
                    { // -> merge it
                        bool isTearDown;
                        bool isSetup;
                        // Only the closing piece is requested: teardown for forward runs and setup
                        // for backward runs.
                        if (myIsForward)
                        {
                            isTearDown = true;
                            isSetup = false;
                        }
                        else
                        {
                            isSetup = true;
                            isTearDown = false;
                        }
                        // compute available time on nextSegmentOnSameWC
                        decimal localJobTime;
                        decimal plannedDurationLabor;
                        decimal plannedDurationMachine;
                        decimal plannedJobDuration;
                        decimal originalQuantity;
                        decimal setupDuration;
                        decimal teardownDuration;
                        decimal safetyDuration;
                        ComputeDurations(nextSegmentOnSameWC, possibleQuantity, ref isSetup, ref isTearDown, out localJobTime, out plannedDurationLabor, out plannedDurationMachine, out plannedJobDuration, out originalQuantity, out setupDuration, out teardownDuration, out safetyDuration, true);

                        // The piece is added only if ComputeDurations gives positive machine
                        // duration (forward) or labour duration (backward) on that segment.
                        if ((myIsForward && plannedDurationMachine > 0) || (!myIsForward && plannedDurationLabor > 0))
                        {
                            DateTime startDateTime;
                            DateTime endDateTime;
                            // The duration is cast to whole seconds, so a teardown of 900.7 s
                            // becomes 900 s. The piece sits at the start of the next segment when
                            // forward and at its end when backward.
                            TimeSpan mergedDuration = new TimeSpan(0, 0, myIsForward ? (int)teardownDuration : (int)setupDuration);
                            if (myIsForward)
                            {
                                startDateTime = nextSegmentOnSameWC.FromDateTime;
                                endDateTime = startDateTime + mergedDuration;
                            }
                            else
                            {
                                endDateTime = nextSegmentOnSameWC.ToDateTime;
                                startDateTime = endDateTime - mergedDuration;
                            }
                            ResourceAllocator.WCScaling wcScale2 = myWCScalingTable.GetScaling(nextSegmentOnSameWC);
                            // The piece carries no job time and no quantity, and it keeps the
                            // group number of the allocation it closes. Going through
                            // AddAllocation also takes a thread for its span.
                            AddAllocation(result, nextSegmentOnSameWC, wcScale2, opParams.OperationResourceRequirements.FindRowByResourceTypeWorkCenter(), ref possibleQuantity, localJobTime, originalQuantity, setupDuration, teardownDuration, safetyDuration, decimal.Zero, decimal.Zero, startDateTime, endDateTime, latestAllocOnThisWC.GroupNumber);
                        }
                    }
                }
            }
            allocationErrorMessageIfError = null;
            // The caller's window is recomputed from the final allocations.
            CalculateEarliestLatestTimes(result, ref earliestTimePoint, ref latestTimePoint, nowTodayDate);
            return result;
        }

        /// <summary>
        /// Main loop. It takes segments from StepSegment and places as much of the remaining
        /// quantity on each as rules and free threads allow, until the remainder is no more than
        /// 1e-18 or no segment is left. In real mode it adds allocations to result. In virtual mode
        /// it only reduces the remainder, records the segments and returns the furthest end
        /// reached.
        /// </summary>
        protected virtual DateTime LoopAllocate(List<BxPPSResourceIdentifier> resourceIdentifiers, string preferredResource, OperationParams opParams, ref DateTime earliestTimePoint, ref DateTime latestTimePoint, decimal unlocatedQuantity, ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment, List<ResourceAllocator.ProposedAlloc> result, out decimal unlocatedQuantityAtEnd, bool allowOvertime)
        {
            // Counts the runs opened on each resource during this loop. The counter value becomes
            // the GroupNumber of the allocations, so a continued run keeps its number and a new
            // run gets the next one.
            BxDictionary<string, int> resourceOpenCounter = new BxDictionary<string, int>(BxCoreUtility.DictionaryEqualityComparer);  // key is WC; for right assignment of GroupNumber
            DateTime allocEndDate = myIsForward ? DateTime.MinValue : DateTime.MaxValue;
            // Saved so that a virtual run can give back the failure flag it may set while
            // searching.
            bool oldCTWD = myCannotAllocateWithinDueDate;
            string returnValueMessage = null;
            while (unlocatedQuantity > 0.000000000000000001m && !myCannotAllocateWithinDueDate)
            {
                // Unusable segments are skipped by stepping. Running out of segments marks the
                // operation as not allocatable within the due date.
                if (!IsAllocatableSegment(currentSegment))
                {
                    currentSegment = StepSegment(currentSegment, null, resourceIdentifiers, preferredResource, unlocatedQuantity, allowOvertime);
                    if (currentSegment == null)
                    {
                        myCannotAllocateWithinDueDate = true;
                        break;
                    }
                    continue;
                }
                ResourceAllocator.WCScaling wcScale = myWCScalingTable.GetScaling(currentSegment);

                ResourceCapacitySegmentManagerBase.CapacitySegment nextSegmentOnSameWC = GetNextSegmentOnSameWC(currentSegment, resourceIdentifiers, preferredResource);
                // True when the next segment on the same resource is usable, within the teardown
                // gap and can take the job. The allocation then continues there, so forward runs
                // skip teardown here and backward runs skip setup. This is never true in virtual
                // mode.
                bool nextCheckFurtherSegmentsAndPassesWithoutSetupAndTeardown = nextSegmentOnSameWC != null && IsAllocatableSegment(nextSegmentOnSameWC) && GetGapBetweenSegments(currentSegment, nextSegmentOnSameWC) <= myTeardownGap && CanAllocateOnSegment(nextSegmentOnSameWC, unlocatedQuantity, !myIsForward, myIsForward) && !myIsCalculatingVirtually;

                bool isSetup;
                bool isTearDown;
                // Forward: setup is needed only when opening a new run on the resource, and
                // teardown only when the run will not continue. Backward swaps the roles.
                if (myIsForward)
                {
                    isTearDown = !nextCheckFurtherSegmentsAndPassesWithoutSetupAndTeardown;
                    isSetup = !myWCHasAllocationOpen[currentSegment.ResourceCodeTrans];
                }
                else
                {
                    isSetup = !nextCheckFurtherSegmentsAndPassesWithoutSetupAndTeardown;
                    isTearDown = !myWCHasAllocationOpen[currentSegment.ResourceCodeTrans];
                }

                decimal localJobTime;
                decimal plannedDurationLabor;
                decimal plannedDurationMachine;
                decimal plannedJobDuration;
                decimal originalQuantity;
                decimal setupDuration;
                decimal teardownDuration;
                decimal safetyDuration;
                bool oldSetup = isSetup;
                bool oldTearDown = isTearDown;
                bool isLastSegment = false;
                ComputeDurations(currentSegment, unlocatedQuantity, ref isSetup, ref isTearDown, out localJobTime, out plannedDurationLabor, out plannedDurationMachine, out plannedJobDuration, out originalQuantity, out setupDuration, out teardownDuration, out safetyDuration, true);
                // ComputeDurations may turn on teardown (forward) or setup (backward) that was
                // off. The allocation then has to close here, so the run is marked to end after
                // this segment even though a continuation was planned.
                if (!myIsCalculatingVirtually && ((myIsForward && !oldTearDown && isTearDown) || (!myIsForward && !oldSetup && isSetup)))
                {
                    isLastSegment = true;
                }

                bool segmentHasCapacityLeft = false;
                // The same three tests as CanAllocateOnSegment. If any fails, nothing is placed
                // and the segment is left by stepping.
                if (originalQuantity > 0 && plannedJobDuration > 0)
                {
                    if (plannedJobDuration >= myOpParams.MinimumJobDurationNoScaling / wcScale.JobTimeScale / currentSegment.ProductiveRatio)
                    {
                        if (originalQuantity >= myOpParams.QuantityStep)
                        {
                            // set allocation date times
                            decimal plannedJobTime;
                            decimal quantityToAllocate;
                            DateTime allocFromDateTime, allocToDateTime;

                            // Kept for the retry path, which needs to restore the value after
                            // ComputeAllocationDateTimes changes it.
                            DateTime oldLastDateTimeAllocated = myLastDateTimeAllocated;
                            ComputeAllocationDateTimes(currentSegment, originalQuantity, unlocatedQuantity, localJobTime, setupDuration, teardownDuration, safetyDuration, out plannedJobTime, out quantityToAllocate, out allocFromDateTime, out allocToDateTime);

                            // do the accounting with markers
                            if (!myIsCalculatingVirtually)
                            {

                                // A resource without an open run starts a new group, so its
                                // counter goes up before the allocation is added.
                                if (!myWCHasAllocationOpen[currentSegment.ResourceCodeTrans])
                                {
                                    if (!resourceOpenCounter.ContainsKey(currentSegment.ResourceCodeTrans))
                                        resourceOpenCounter.Add(currentSegment.ResourceCodeTrans, 0);
                                    resourceOpenCounter[currentSegment.ResourceCodeTrans]++; // for GroupNumber
                                }

                                // Stays true unless a sub-allocation fails. In that case nothing
                                // from this attempt is added, segmentHasCapacityLeft stays false
                                // and the loop steps to another segment.
                                bool nextIterationRequired = true;
                                bool retryWithoutResource = false;
                                int maxOuterRetries = 1;
                                DateTime retryStart = myIsForward?DateTime.MinValue:DateTime.MaxValue;
                                List<ResourceAllocator.ProposedAlloc> groupedProposedAllocations = new List<ResourceAllocator.ProposedAlloc>();
                                do
                                {
                                    if (retryWithoutResource)
                                    {
                                        myLastDateTimeAllocated = oldLastDateTimeAllocated;
                                        ResourceCapacitySegmentManagerBase.CapacitySegment oldSegment = new ResourceCapacitySegmentManagerBase.CapacitySegment(currentSegment);
                                        if (myIsForward) oldSegment.FromDateTime = retryStart; else oldSegment.ToDateTime = retryStart;
                                        oldSegment.Duration = BxCoreUtility.DoubleToDecimal((oldSegment.ToDateTime - oldSegment.FromDateTime).TotalSeconds);

                                        ComputeDurations(oldSegment, unlocatedQuantity, ref isSetup, ref isTearDown, out localJobTime, out plannedDurationLabor, out plannedDurationMachine, out plannedJobDuration, out originalQuantity, out setupDuration, out teardownDuration, out safetyDuration, false);
                                        ComputeAllocationDateTimes(oldSegment, originalQuantity, unlocatedQuantity, localJobTime, setupDuration, teardownDuration, safetyDuration, out plannedJobTime, out quantityToAllocate, out allocFromDateTime, out allocToDateTime);
                                        groupedProposedAllocations = new List<ResourceAllocator.ProposedAlloc>();
                                    }
                                    retryWithoutResource = false;
                                    retryStart = myIsForward ? DateTime.MinValue : DateTime.MaxValue;
                                // Multi-dimensional allocation applies only to work-center runs
                                // with the config switch on. Each other required resource type
                                // (employee, tool, constraint) must also be sub-allocated within
                                // the proposed window, and any other type throws.
                                if (myResourceType == VVOperationResourceTypeEnum.WorkCenter && myConfigService.MRPAlloc_UseMultiDimensionAllocation)
                                {
                                    foreach (VVOperationResourceTypeEnum resourceType in opParams.OperationResourceRequirements.ResourceTypes)
                                    {
                                        if (!nextIterationRequired)
                                            break;

                                        if (resourceType == VVOperationResourceTypeEnum.WorkCenter)
                                            continue;

                                        ResourceCapacitySegmentManagerWithAmount resCapSegMgr;
                                        if (resourceType == VVOperationResourceTypeEnum.Employee)
                                            resCapSegMgr = myResCapSegManagerEmployee;
                                        else if (resourceType == VVOperationResourceTypeEnum.Tool)
                                            resCapSegMgr = myResCapSegManagerTool;
                                        else if (resourceType == VVOperationResourceTypeEnum.Constraint)
                                            resCapSegMgr = myResCapSegManagerConstraint;
                                        else
                                            throw new System.Exception("Sub-Allocation: " + BxPPSLocalization.C.ExceptionUnhandledResourceType(resourceType.ToString()));

                                        // ready to suballoc:
                                        SubAllocationRunStats currentSubAllocationRunStats = myAllocateRunStats.FindSubAllocationRunStatsByResourceType(resourceType);
                                        if (currentSubAllocationRunStats == null)
                                        {
                                            currentSubAllocationRunStats = new SubAllocationRunStats(resourceType, opParams, myIsForward);
                                            myAllocateRunStats.SubAllocationRunStats.Add(currentSubAllocationRunStats);
                                        }
                                        currentSubAllocationRunStats.AddResourceList(opParams.ResourceIdentifiersByFeature[resourceType]);

                                        // The sub-allocator gets the work-center segment, the
                                        // proposed window and the durations, and it can see the
                                        // allocations already in result.
                                        BxSubAllocator subAllocator = new BxSubAllocator(myConfigService, resCapSegMgr, opParams.ResourceIdentifiersByFeature[resourceType], myMRPParamFromDate, myMRPParamToDate, currentSegment, allocFromDateTime, allocToDateTime, plannedDurationLabor, localJobTime, plannedDurationMachine, quantityToAllocate, currentSubAllocationRunStats);
                                        DateTime earliestSubDueDateTime;
                                        DateTime latestSubDueDateTime;
                                        List<ResourceAllocator.ProposedAlloc> subResults;
                                        decimal subDurationMachine;
                                        decimal subDurationFeature;
                                        decimal subDurationLabor;
                                        bool subAllocationSuccessfull = subAllocator.DoAllocation(opParams, resourceType, myIsForward, allocFromDateTime, allocToDateTime, setupDuration, teardownDuration, myAllowOvertime, quantityToAllocate, out returnValueMessage, out earliestSubDueDateTime, out latestSubDueDateTime, out subDurationMachine, out subDurationFeature, out subDurationLabor, out subResults, result);
                                        // Converts the time the sub-resource can cover into
                                        // quantity. Example: 3000 s covered at 60 s per unit gives
                                        // 50 units, so a proposed 80 units is reduced to 50.
                                        decimal subQuantity = subDurationFeature / localJobTime;

                                        // A failure, or any message even with success, rejects
                                        // this segment's allocation and stops the remaining
                                        // resource types.
                                        if (!subAllocationSuccessfull || !BxCoreUtility.IsEmpty(returnValueMessage))
                                        {
                                            BxCoreUtility.DebugWriteLine("Sub-Allocation (" + resourceType + ") failed for WorkCenter allocation from " + allocFromDateTime + " to " + allocToDateTime + " : " + returnValueMessage);
                                            nextIterationRequired = false;
                                        }
                                        else
                                        {
                                            // The work-center job shrinks to what the sub-resource
                                            // can support and takes the window the sub-allocation
                                            // found, so each later resource type is fitted into
                                            // the narrowed result.
                                            if (subDurationFeature < plannedJobTime)
                                                plannedJobTime = subDurationFeature;
                                            if (subQuantity < quantityToAllocate)
                                                quantityToAllocate = subQuantity;
                                            allocFromDateTime = earliestSubDueDateTime;
                                            allocToDateTime = latestSubDueDateTime;
                                            foreach (ResourceAllocator.ProposedAlloc groupedProposedAlloc in subResults)
                                                groupedProposedAllocations.Add(groupedProposedAlloc);
                                        }
                                    }
                                    if (retryStart != DateTime.MinValue && retryStart != DateTime.MaxValue)
                                    {
                                        retryWithoutResource = true;
                                        maxOuterRetries--;
                                    }
                                }
                                } while (retryWithoutResource && maxOuterRetries >= 0);
                                // Sub-results go into result before the work-center allocation and
                                // only when all sub-allocations succeeded. AddAllocation then
                                // takes a thread and reduces the remaining quantity.
                                if (nextIterationRequired && !myCannotAllocateWithinDueDate)
                                {
                                    foreach (ResourceAllocator.ProposedAlloc groupedProposedAlloc in groupedProposedAllocations)
                                        result.Add(groupedProposedAlloc);

                                    AddAllocation(result, currentSegment, wcScale, opParams.OperationResourceRequirements.FindRowByResourceTypeWorkCenter(), ref unlocatedQuantity, localJobTime, originalQuantity, setupDuration, teardownDuration, safetyDuration, plannedJobTime, quantityToAllocate, allocFromDateTime, allocToDateTime, resourceOpenCounter[currentSegment.ResourceCodeTrans]);
                                    // The open flag follows the continuation test unless
                                    // ComputeDurations forced a close, in which case isLastSegment
                                    // sets it back to false.
                                    myWCHasAllocationOpen[currentSegment.ResourceCodeTrans] = nextCheckFurtherSegmentsAndPassesWithoutSetupAndTeardown;
                                    if (isLastSegment)
                                        myWCHasAllocationOpen[currentSegment.ResourceCodeTrans] = false;

                                    myWCOpenSegment[currentSegment.ResourceCodeTrans] = currentSegment;

                                    // ComputeAllocationDateTimes already stored the unadjusted
                                    // time. This keeps the earlier end (forward) or later start
                                    // (backward) when sub-allocation shortened the window.
                                    if (myLastDateTimeAllocatedByWC.ContainsKey(currentSegment.WorkCenterCode))
                                    {
                                        if (myIsForward && myLastDateTimeAllocatedByWC[currentSegment.WorkCenterCode] > allocToDateTime)
                                            myLastDateTimeAllocatedByWC[currentSegment.WorkCenterCode] = allocToDateTime;
                                        else if (!myIsForward && myLastDateTimeAllocatedByWC[currentSegment.WorkCenterCode] < allocFromDateTime)
                                            myLastDateTimeAllocatedByWC[currentSegment.WorkCenterCode] = allocFromDateTime;
                                    }
                                    // The start is truncated to the minute and the end rounded up
                                    // to the next full minute when it has seconds. Example: an end
                                    // of 14:59:20 becomes 15:00:00. Only the Second field is
                                    // checked, so milliseconds alone do not round up.
                                    DateTime allocFromDateTimeWithoutSeconds = new DateTime(allocFromDateTime.Year, allocFromDateTime.Month, allocFromDateTime.Day, allocFromDateTime.Hour, allocFromDateTime.Minute, 0);
                                    DateTime allocToDateTimeWithoutSeconds = allocToDateTime.Second > 0 ? allocToDateTime.AddMinutes(1) : allocToDateTime;
                                    allocToDateTimeWithoutSeconds = new DateTime(allocToDateTimeWithoutSeconds.Year, allocToDateTimeWithoutSeconds.Month, allocToDateTimeWithoutSeconds.Day, allocToDateTimeWithoutSeconds.Hour, allocToDateTimeWithoutSeconds.Minute, 0);
                                    // If the rounded allocation does not reach the segment's far
                                    // edge, the same segment is tried again on the next pass. The
                                    // updated thread timeline then gives it a later start (earlier
                                    // end backward).
                                    if (!((myIsForward && allocToDateTimeWithoutSeconds == currentSegment.ToDateTime)
                                        || (!myIsForward && allocFromDateTimeWithoutSeconds == currentSegment.FromDateTime)))
                                    {
                                        segmentHasCapacityLeft = true;
                                    }

                                }
                            }
                            else
                            {
                                // calc next useable 
                                if (myIsForward && allocEndDate < allocToDateTime)
                                    allocEndDate = allocToDateTime;
                                else if (!myIsForward && allocEndDate > allocFromDateTime)
                                    allocEndDate = allocFromDateTime;
                                // Virtual mode records the segment so that candidate searches skip
                                // it, and reduces the remainder directly. The thread timeline
                                // stays as it is.
                                myVirtuallyAllocatedSegments.Add(currentSegment);
                                unlocatedQuantity -= quantityToAllocate;
                            }
                        }
                    }
                }
                // Unless the segment still has room, the loop moves on. Running out of segments
                // ends it as a failure.
                if (!segmentHasCapacityLeft)
                {
                    currentSegment = StepSegment(currentSegment, null, resourceIdentifiers, preferredResource, unlocatedQuantity, allowOvertime);
                    if (currentSegment == null)
                    {
                        myCannotAllocateWithinDueDate = true;
                        break;
                    }
                }
            }
            // In real mode a failure records the quantity actually placed. A virtual run restores
            // the flag instead, so its failures do not mark the real run.
            unlocatedQuantityAtEnd = unlocatedQuantity;
            if (!myIsCalculatingVirtually)
            {
                if (myCannotAllocateWithinDueDate)
                {
                    myAllocateRunStats.PossibleAllocatedQuantity = myOpParams.Quantity - unlocatedQuantity;
                }
            }
            else
            {
                myCannotAllocateWithinDueDate = oldCTWD;
            }
            // In real mode this stays at the sentinel, because only the virtual branch moves it.
            return allocEndDate;
        }

        /// <summary>
        /// Decides the quantity and the time span of one allocation on the segment. The quantity is
        /// rounded down to whole quantity steps and capped at the remainder. The duration is job
        /// time plus setup, safety and teardown, at least 1 s. The span starts (forward) or ends
        /// (backward) at the segment's first free-thread time, limited by the original window.
        /// </summary>
        protected override void ComputeAllocationDateTimes(ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment, decimal possibleQuantity, decimal unlocatedQuantity, decimal localJobTime, decimal setupDuration, decimal teardownDuration, decimal safetyDuration, out decimal plannedJobTime, out decimal quantityToAllocate, out DateTime allocFromDateTime, out DateTime allocToDateTime)
        {
            // get allocated segment
            quantityToAllocate = possibleQuantity;

            // Example: 47 possible with a step of 5 leaves 47 − 2 = 45. The cap below can still
            // give a remainder that is not a multiple of the step.
            if (myOpParams.QuantityStep > decimal.Zero) // round off fraction
                quantityToAllocate -= (possibleQuantity % myOpParams.QuantityStep);

            if (quantityToAllocate > unlocatedQuantity) // not more than needed
            {
                quantityToAllocate = unlocatedQuantity;
            }
            plannedJobTime = quantityToAllocate * localJobTime; // localJobTime includes scaling
            decimal plannedDuration = plannedJobTime + setupDuration + safetyDuration + teardownDuration;
            // Example: 45 units × 60 s plus 600 s setup plus 300 s teardown gives 3600 s, one
            // hour. A total under one second is raised to 1 s.
            if (plannedDuration < new decimal(1))
                plannedDuration = new decimal(1);

            DateTime lastDateTimeAllocatedByWC = myLastDateTimeAllocatedByWC.ContainsKey(currentSegment.WorkCenterCode) ? myLastDateTimeAllocatedByWC[currentSegment.WorkCenterCode] : myIsForward ? DateTime.MinValue : DateTime.MaxValue;
            if (myIsForward)
            {
                // The start is not moved to the segment start, only to the original earliest time.
                // The end is not capped at the segment end here.
                allocFromDateTime = myFreeThreads.GetPossibleStartingDateTime(currentSegment);
                if (allocFromDateTime < myOriginalEarliestDateTime)
                    allocFromDateTime = myOriginalEarliestDateTime;
                allocToDateTime = allocFromDateTime.AddSeconds(BxCoreUtility.DecimalToDouble(plannedDuration));
                myLastDateTimeAllocated = allocToDateTime;
                if (!myLastDateTimeAllocatedByWC.ContainsKey(currentSegment.WorkCenterCode))
                    myLastDateTimeAllocatedByWC.Add(currentSegment.WorkCenterCode, allocToDateTime);
                else
                    myLastDateTimeAllocatedByWC[currentSegment.WorkCenterCode] = allocToDateTime;
            }
            else
            {
                // Mirror of the forward case. The end is the free-thread time, no later than the
                // original latest time, and the start lies plannedDuration seconds before it.
                allocToDateTime = myFreeThreads.GetPossibleStartingDateTime(currentSegment);
                if (allocToDateTime > myOriginalLatestDateTime)
                    allocToDateTime = myOriginalLatestDateTime;
                allocFromDateTime = allocToDateTime.AddSeconds(BxCoreUtility.DecimalToDouble(-plannedDuration));
                myLastDateTimeAllocated = allocFromDateTime;
                myLastDateTimeAllocatedByWC[currentSegment.WorkCenterCode] = allocFromDateTime;
            }
        }

        /// <summary>
        /// Adds the allocation through the base class and then takes one thread for its span, so
        /// each allocation made this way counts against maxThreads.
        /// </summary>
        protected override ResourceAllocator.ProposedAlloc AddAllocation(List<ResourceAllocator.ProposedAlloc> result, ResourceCapacitySegmentManagerBase.CapacitySegment currentSegment, ResourceAllocator.WCScaling wcScale, BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow requirement, ref decimal unlocatedQuantity, decimal localJobTime, decimal possibleQuantity, decimal setupDuration, decimal teardownDuration, decimal safetyDuration, decimal plannedJobTime, decimal quantityToAllocate, DateTime allocFromDateTime, DateTime allocToDateTime, int groupNumber)
        {
            ResourceAllocator.ProposedAlloc result2 = base.AddAllocation(result, currentSegment, wcScale, requirement, ref unlocatedQuantity, localJobTime, possibleQuantity, setupDuration, teardownDuration, safetyDuration, plannedJobTime, quantityToAllocate, allocFromDateTime, allocToDateTime, groupNumber);
            myFreeThreads.AddAllocation(result2);
            return result2;
        }

    }
}
