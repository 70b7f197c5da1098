/*
 * Finds a stretch of contiguous productive capacity on one or more resources, walking day by day
 * forward or backward in time, and cuts that stretch into proposed allocations. The constructor
 * fixes the window, direction, required amount and parent timing, sorts the previous allocations
 * and places a day cursor. ScanGaplessRegions then calls ScanGaplessRegion repeatedly and keeps
 * the longest result as myBestRegion, which GetProposedAllocations and the two date properties
 * read afterwards. Free amount per segment comes from AmountDictionary profiles of earlier
 * allocations, built once on the first scan, and the day cursor persists and advances across scan
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValmeTor.BusinessObjectFramework;

using BxDALInterfaces;
using BxLibCore;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using BxPPSLocalization;
using BxPPSBLLModules;


using TxBOImplementations;

using SAPbobsCOM;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// Scans for available capacity on given resource(s).
    /// </summary>
    public class ResourceScanner
    {

        /// <summary>
        /// Result of one scan: a gapless time span plus the segments chained to build it, in the
        /// order they were accepted; both ends stay at the null date until the first segment is
        /// accepted.
        /// </summary>
        public class GaplessRegion
        {
            /// <summary>
            /// From when
            /// </summary>
            public DateTime FromTime;
            /// <summary>
            /// To when
            /// </summary>
            public DateTime ToTime;
            /// <summary>
            /// List of used segments.
            /// </summary>
            public List<ResourceCapacitySegmentManagerBase.CapacitySegment> Segments;
            /// <summary>
            /// Creates a new, empty region.
            /// </summary>
            public GaplessRegion()
            {
                FromTime = BxCoreUtility.NULL_Date;
                ToTime = BxCoreUtility.NULL_Date;
                Segments = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();
            }

            /// <summary>
            /// Gets the first segment's resource code.
            /// </summary>
            public string FirstSegmentResourceCode
            {
                get
                {
                    // Null means the region is still empty, which ScanGaplessRegion takes as "any
                    // resource may start it".
                    if (Segments.Count == 0)
                        return null;
                    return Segments[0].ResourceCodeTrans;
                }
            }

            /// <summary>
            /// Gets the total time in seconds.
            /// </summary>
            public decimal Duration
            {
                get
                {
                    // An empty or half-set region counts as zero, so it loses every longest-region
                    // and maximum check; 08:00 to 09:30 gives 5400.
                    if (BxCoreUtility.IsEmpty(FromTime) || BxCoreUtility.IsEmpty(ToTime))
                        return 0.0M;
                    return BxCoreUtility.DoubleToDecimal((ToTime - FromTime).TotalSeconds);
                }
            }
        }

        /// <summary>
        /// Step profile of the amount left on one capacity segment, keyed by the time each level
        /// starts and built with a DateSorter for the scan direction; a value holds until the next
        /// key, AddAllocation lowers the profile over an allocation, and GetMinimalAmount reads its
        /// lowest level.
        /// </summary>
        public class AmountDictionary : BxSortedDictionary<DateTime, decimal>
        {
            protected bool myIsForward;

            public AmountDictionary(bool isForward)
                : base(new BxPPSBLLModules.BxPPSBLLModule.DateSorter(isForward))
            {
                myIsForward = isForward;
            }

            /// <summary>
            /// Linear pass for the nearest key before date in scan direction (latest earlier key
            /// forward, earliest later key backward), so it does not depend on key order; with no
            /// such key it returns DateTime.MinValue or DateTime.MaxValue, which callers then
            /// index, so a seed key at or before every allocation start must already exist.
            /// </summary>
            public virtual DateTime GetPreviousDateTime(DateTime date)
            {
                DateTime prev = myIsForward ? DateTime.MinValue : DateTime.MaxValue;
                foreach (DateTime key in this.Keys)
                {
                    if ((myIsForward && key > prev && key < date) || (!myIsForward && key < prev && key > date))
                        prev = key;
                }
                return prev;
            }

            public virtual decimal GetMinimalAmount()
            {
                // Starting at decimal.MaxValue means an empty profile reports MaxValue, not zero.
                decimal min = decimal.MaxValue;
                foreach (decimal amount in this.Values)
                {
                    if (min > amount)
                        min = amount;
                }
                return min;
            }

            public virtual void AddAllocation(ResourceAllocator.ProposedAlloc alloc)
            {
                AddAllocation(alloc.FromDateTime, alloc.ToDateTime, alloc.Amount);
            }

            /// <summary>
            /// Lowers each level inside the span by the absolute amount, opens a level at the start
            /// if needed and restores the amount at the end. Example, forward, seeded {08:00: 10}:
            /// 08:00-10:00 for 3 gives {08:00: 7, 10:00: 10}; then 09:00-11:00 for 2 lowers 10:00
            /// to 8, adds 09:00 as 7-2=5 and 11:00 as 8+2=10, so the minimum is 5.
            /// </summary>
            public virtual void AddAllocation(DateTime fromDateTime, DateTime toDateTime, decimal amount)
            {
                DateTime start;
                DateTime end;
                if (myIsForward)
                {
                    start = fromDateTime;
                    end = toDateTime;
                }
                else
                {
                    start = toDateTime;
                    end = fromDateTime;
                }

                // Keys are gathered first so values are not changed while the keys are being
                // enumerated; the inclusive test uses the raw from/to, so it fits both directions.
                List<DateTime> dates = new List<DateTime>();

                foreach (DateTime date in this.Keys)
                {
                    if ((date >= fromDateTime) && (date <= toDateTime))
                        dates.Add(date);
                }

                foreach (DateTime date in dates)
                    this[date] = this[date] - Math.Abs(amount);

                // A new start key takes the level in force just before it, minus the amount; an
                // existing start key was already lowered by the loop.
                if (!this.ContainsKey(start))
                {
                    decimal amnt = this[GetPreviousDateTime(start)] - Math.Abs(amount);
                    this.Add(start, amnt);
                }

                // An existing end key was lowered in the loop and gets the amount back, ending net
                // unchanged; a new end key takes the preceding, already lowered, level plus the
                // amount.
                if (this.ContainsKey(end))
                    this[end] = this[end] + Math.Abs(amount);
                else
                {
                    decimal amnt = this[GetPreviousDateTime(end)] + Math.Abs(amount);
                    this.Add(end, amnt);
                }
            }
        }

        /// <summary>
        /// Orders segments by their start clipped to the window, earliest first, and on equal
        /// clipped starts puts the later clipped end first, so GetProposedAllocations takes the
        /// longest piece and drops shorter ones it covers. Example, window from 09:00: 08:00-12:00
        /// and 09:00-10:00 both start at 09:00, and 08:00-12:00 comes first.
        /// </summary>
        public class CapacitySegmentSorterForProposedAllocations : IComparer<ResourceCapacitySegmentManagerBase.CapacitySegment>
        {
            DateTime myFromDate = DateTime.MinValue;
            DateTime myToDate = DateTime.MaxValue;

            public CapacitySegmentSorterForProposedAllocations(DateTime fromDate, DateTime toDate)
            {
                myFromDate = fromDate;
                myToDate = toDate;
            }

            #region IComparer<ResourceCapacitySegment> Members

            public int Compare(ResourceCapacitySegmentManagerBase.CapacitySegment x, ResourceCapacitySegmentManagerBase.CapacitySegment y)
            {
                DateTime xStart = myFromDate > x.FromDateTime ? myFromDate : x.FromDateTime;
                DateTime yStart = myFromDate > y.FromDateTime ? myFromDate : y.FromDateTime;
                int cmp = DateTime.Compare(xStart, yStart);

                if (cmp == 0) // Startdates on same time.
                {
                    DateTime xEnd = myToDate < x.ToDateTime ? myToDate : x.ToDateTime;
                    DateTime yEnd = myToDate < y.ToDateTime ? myToDate : y.ToDateTime;
                    cmp = DateTime.Compare(yEnd, xEnd);
                }
                return cmp;
            }

            #endregion
        }
        #region Private vars

        protected ResourceCapacitySegmentManagerWithAmount myCapSegManager;
        protected DateTime myFromTime;
        protected DateTime myToTime;
        protected bool myIsForward;
        protected bool myAllowResourceChange;
        /// <summary>
        /// Amount each segment must still have free to be used; proposed allocations carry it
        /// negated.
        /// </summary>
        protected decimal myAmount;
        /// <summary>
        /// List with resource identifiers..
        /// </summary>
        protected List<BxPPSResourceIdentifier> myResourceIdentifiers;

        protected List<ResourceCapacitySegmentManagerBase.CapacitySegment> myBlackListedSegments;
        /// <summary>
        /// Sorted in scan direction by the constructor, then turned into the per-segment amount
        /// profiles.
        /// </summary>
        protected List<ResourceAllocator.ProposedAlloc> myPreviousAllocations;
        protected OperationAllocatorAlgorithm.SubAllocationRunStats mySubAllocationRunStats;
        #region Parent Allocation

        protected ResourceCapacitySegmentManagerBase.CapacitySegment myParentSegment;
        /// <summary>
        /// Parent span and times used by GetProposedAllocations to prorate quantity and job time;
        /// the parent span is also passed to the run stats for each scanned segment.
        /// </summary>
        protected DateTime myParentFromDateTime;
        protected DateTime myParentToDateTime;
        protected decimal myParentSetupTime;
        protected decimal myParentJobTime;
        protected decimal myParentTeardownTime;
        protected decimal myParentAllocatedQuantity;

        #endregion

        #region Scanning variables

        /// <summary>
        /// Day cursor: midnight and 23:59 of the current day. It moves one day per pass of
        /// ScanGaplessRegion and is never reset, so a new call resumes on the day where the last
        /// one stopped.
        /// </summary>
        protected DateTime myCurrentDayStart;
        protected DateTime myCurrentDayEnd;
        /// <summary>
        /// Longest region from ScanGaplessRegions; null before that, which the date properties
        /// report as the null date.
        /// </summary>
        protected GaplessRegion myBestRegion;

        #endregion

        #region Allocation Mapping

        /// <summary>
        /// Lowest level left by previous allocations per segment; segments missing here are free up
        /// to their own Amount.
        /// </summary>
        protected BxDictionary<ResourceCapacitySegmentManagerBase.CapacitySegment, decimal> myAllocatedMinimalAmounts;
        protected BxDictionary<ResourceCapacitySegmentManagerBase.CapacitySegment, AmountDictionary> myAllocatedAmountsByDateTime;

        #endregion

        #endregion
        #region Constructors

        /// <summary>
        /// Overload with no black-listed segments and no previous allocations.
        /// </summary>
        public ResourceScanner(ResourceCapacitySegmentManagerWithAmount capSegManager,
            List<BxPPSResourceIdentifier> resourceIdentifiers,
            DateTime fromTime, 
            DateTime toTime,
            bool isForward,
            bool allowResourceChange,
            decimal amount,
            ResourceCapacitySegmentManagerBase.CapacitySegment parentSegment,
            DateTime parentFromDateTime, 
            DateTime parentToDateTime, 
            decimal parentSetupTime, 
            decimal parentJobTime, 
            decimal parentTeardownTime,
            decimal parentAllocatedQuantity,
            OperationAllocatorAlgorithm.SubAllocationRunStats subAllocationRunStats)
            : this(
            capSegManager,
            resourceIdentifiers,
            fromTime,
            toTime,
            isForward,
            allowResourceChange,
            amount,
            parentSegment,
            parentFromDateTime,
            parentToDateTime,
            parentSetupTime, 
            parentJobTime, 
            parentTeardownTime,
            parentAllocatedQuantity,
            subAllocationRunStats,
            new List<ResourceCapacitySegmentManagerBase.CapacitySegment>(),
            new List<ResourceAllocator.ProposedAlloc>())
        {
        }

        public ResourceScanner(ResourceCapacitySegmentManagerWithAmount capSegManager,
            List<BxPPSResourceIdentifier> resourceIdentifiers,
            DateTime fromTime, 
            DateTime toTime, 
            bool isForward,
            bool allowResourceChange,
            decimal amount,
            ResourceCapacitySegmentManagerBase.CapacitySegment parentSegment,
            DateTime parentFromDateTime,
            DateTime parentToDateTime,
            decimal parentSetupTime,
            decimal parentJobTime,
            decimal parentTeardownTime,
            decimal parentAllocatedQuantity,
            OperationAllocatorAlgorithm.SubAllocationRunStats subAllocationRunStats,
            List<ResourceCapacitySegmentManagerBase.CapacitySegment> blackListedSegments,
            List<ResourceAllocator.ProposedAlloc> previousAllocations)
        {
            myCapSegManager = capSegManager;
            myFromTime = fromTime;
            myToTime = toTime;
            myIsForward = isForward;
            myAllowResourceChange = allowResourceChange;
            myAmount = amount;
            myResourceIdentifiers = resourceIdentifiers;
            myBlackListedSegments = blackListedSegments != null ? blackListedSegments : new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();
            myPreviousAllocations = previousAllocations != null ? previousAllocations : new List<ResourceAllocator.ProposedAlloc>();
            // Sorts the caller's list in place, by start forward or by end descending backward, so
            // each segment's profile is seeded at its earliest allocation in scan direction.
            myPreviousAllocations.Sort(ProposedAllocationDateTimeComparer);

            myParentSegment = parentSegment;
            myParentFromDateTime = parentFromDateTime;
            myParentToDateTime = parentToDateTime;
            myParentSetupTime = parentSetupTime;
            myParentJobTime = parentJobTime;
            myParentTeardownTime = parentTeardownTime;
            myParentAllocatedQuantity = parentAllocatedQuantity;
            mySubAllocationRunStats = subAllocationRunStats;

            StartScan();
        }

        #endregion

        protected void StartScan()
        {
            if (myIsForward)
            {
                // Forward starts on the day of myFromTime, backward on the day of myToTime.
                myCurrentDayStart = ((DateTime)myFromTime).Date;
                myCurrentDayEnd = myCurrentDayStart.Date.AddHours(23).AddMinutes(59);
            }
            else
            {
                myCurrentDayStart = ((DateTime)myToTime).Date;
                myCurrentDayEnd = myCurrentDayStart.Date.AddHours(23).AddMinutes(59);
            }
        }

        /// <summary>
        /// Groups by resource code (ordinal), then orders by scan direction: earlier start first
        /// forward, later end first backward, so segments can be chained one after another.
        /// </summary>
        protected int ResCapSegDateTimeComparer(ResourceCapacitySegmentManagerBase.CapacitySegment x, ResourceCapacitySegmentManagerBase.CapacitySegment y)
        {
            int rv = string.CompareOrdinal(x.ResourceCodeTrans, y.ResourceCodeTrans);
            if (rv == 0)
            {
                if (myIsForward)
                    rv = x.FromDateTime.CompareTo(y.FromDateTime);
                else
                    rv = y.ToDateTime.CompareTo(x.ToDateTime);
            }
            return rv;
        }

        protected int ProposedAllocationDateTimeComparer(ResourceAllocator.ProposedAlloc x, ResourceAllocator.ProposedAlloc y)
        {
            if (myIsForward)
                return x.FromDateTime.CompareTo(y.FromDateTime);
            else
                return y.ToDateTime.CompareTo(x.ToDateTime);
        }

        /// <summary>
        /// Keeps the first region with the strictly greatest Duration, so ties go to the earliest
        /// found; null or empty input gives null.
        /// </summary>
        protected GaplessRegion PickLongestGaplessRegion(List<GaplessRegion> regionsList)
        {
            if (regionsList == null || regionsList.Count == 0)
                return null;

            GaplessRegion rv = null;
            foreach (GaplessRegion region in regionsList)
            {
                if (rv == null)
                    rv = region;
                else
                {
                    if (region.Duration > rv.Duration)
                        rv = region;
                }
            }

            return rv;
        }

        /// <summary>
        /// Drops the milliseconds from both ends, e.g. 10:15:30.250 becomes 10:15:30. It runs after
        /// the pick, so durations are compared at full precision, and myBestRegion, being one of
        /// these objects, is truncated too.
        /// </summary>
        protected void SuppressMilliseconds(List<GaplessRegion> regionsList)
        {
            foreach (GaplessRegion region in regionsList)
            {
                region.FromTime = region.FromTime.AddMilliseconds(-region.FromTime.Millisecond);
                region.ToTime = region.ToTime.AddMilliseconds(-region.ToTime.Millisecond);
            }
        }

        /// <summary>
        /// Rescans behind each region found (forward moves from to its end, backward moves to to
        /// its start) until one reaches maximumDuration or a scan finds nothing, and returns
        /// whether any region was found. Since the cursor is shared, once a scan has walked past
        /// the window the next one comes back empty and the loop ends.
        /// </summary>
        public bool ScanGaplessRegions(decimal maximumDuration)
        {
            List<GaplessRegion> regionsList = new List<GaplessRegion>();
            DateTime from = myFromTime;
            DateTime to = myToTime;
            GaplessRegion scannedRegion;
            bool loop = true;

            do
            {
                scannedRegion = ScanGaplessRegion(maximumDuration, from, to);
                if (BxCoreUtility.IsEmpty(scannedRegion.FromTime))
                {
                    loop = false;
                    break;
                }
                regionsList.Add(scannedRegion);

                if (scannedRegion.Duration >= maximumDuration)
                    loop = false;
                else if (myIsForward)
                    from = scannedRegion.ToTime;
                else
                    to = scannedRegion.FromTime;

            } while (loop);

            myBestRegion = PickLongestGaplessRegion(regionsList);
            SuppressMilliseconds(regionsList);

            return regionsList.Count > 0;
        }

        /// <summary>
        /// Builds the profiles only on the first call, so that call's window decides which previous
        /// allocations count. Each profile is seeded with the segment's Amount at its first
        /// allocation's start in scan direction, which gives GetPreviousDateTime a key to find.
        /// </summary>
        protected void InitializeAllocatedAmounts(DateTime fromTime, DateTime toTime)
        {
            // Create mapping of all allocations between 'fromTime' and 'toTime' which are
            // not black-listed, create a dictionary that contains as much allocatable amounts as possible during all allocations
            if (myAllocatedMinimalAmounts == null)
            {
                myAllocatedMinimalAmounts = new BxDictionary<ResourceCapacitySegmentManagerBase.CapacitySegment, decimal>();
                myAllocatedAmountsByDateTime = new BxDictionary<ResourceCapacitySegmentManagerBase.CapacitySegment, AmountDictionary>();

                foreach (ResourceAllocator.ProposedAlloc alloc in myPreviousAllocations)
                {
                    // Allocations that only touch a window edge still count.
                    if (alloc.ToDateTime < fromTime || alloc.FromDateTime > toTime)
                        continue;

                    if (!myAllocatedAmountsByDateTime.ContainsKey(alloc.Segment))
                    {
                        myAllocatedAmountsByDateTime.Add(alloc.Segment, new AmountDictionary(myIsForward));
                        myAllocatedAmountsByDateTime[alloc.Segment].Add(myIsForward ? alloc.FromDateTime : alloc.ToDateTime, alloc.Segment.Amount);
                    }

                    myAllocatedAmountsByDateTime[alloc.Segment].AddAllocation(alloc);
                }

                // Find out, how many amount can be allocated on each segment
                foreach (ResourceCapacitySegmentManagerBase.CapacitySegment key in myAllocatedAmountsByDateTime.Keys)
                {
                    myAllocatedMinimalAmounts.Add(key, myAllocatedAmountsByDateTime[key].GetMinimalAmount());
                }
            }
        }

        /// <summary>
        /// Walks day by day and chains qualifying segments into one region clipped to [fromTime,
        /// toTime]. A segment qualifies if productive, not overtime, reaching the region's growing
        /// end, on the first resource unless change is allowed, overlapping the window, with free
        /// amount at least myAmount and not black-listed. After a gap, later segments begin past
        /// the region's end and fail, so growth stops; the region, possibly empty, is returned when
        /// the days run out.
        /// </summary>
        public GaplessRegion ScanGaplessRegion(decimal maximumDuration, DateTime fromTime, DateTime toTime)
        {
            List<ResourceCapacitySegmentManagerBase.CapacitySegment> segmentsList;
            GaplessRegion currentRegion = new GaplessRegion();

            InitializeAllocatedAmounts(fromTime, toTime);

            while ((myIsForward && myCurrentDayStart <= toTime) || (!myIsForward && myCurrentDayEnd >= fromTime))
            {
                segmentsList = myCapSegManager.GetResourceSegmentsForDays(myResourceIdentifiers, myCurrentDayStart, myCurrentDayEnd, false, true, false);

                segmentsList.Sort(ResCapSegDateTimeComparer);
                foreach (ResourceCapacitySegmentManagerBase.CapacitySegment segment in segmentsList)
                {
                    mySubAllocationRunStats.ScannedSegment(segment, false, myParentFromDateTime, myParentToDateTime);
                    // Example: Amount 10 with minimal level 5 rejects the segment when myAmount is
                    // 6.
                    decimal freeAmount = myAllocatedMinimalAmounts.ContainsKey(segment) ? myAllocatedMinimalAmounts[segment] : segment.Amount;
                    if (segment.IsProductive
                        && !segment.IsOverTime
                        && ((myIsForward && (segment.FromDateTime <= currentRegion.ToTime || BxCoreUtility.IsNullDate(currentRegion.ToTime)))
                            || (!myIsForward && (segment.ToDateTime >= currentRegion.FromTime || BxCoreUtility.IsNullDate(currentRegion.FromTime))))  // If currentRegion hasn't been changed, it doesn't matter if the segments are consecutive
                        && (myAllowResourceChange || currentRegion.FirstSegmentResourceCode == null || string.Compare(segment.ResourceCodeTrans, currentRegion.FirstSegmentResourceCode, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        && (segment.ToDateTime > fromTime && segment.FromDateTime < toTime && freeAmount >= myAmount)
                        && !myBlackListedSegments.Contains(segment))
                    {
                        // Start there, where the current region ends
                        DateTime start = currentRegion.FromTime; 
                        DateTime end = currentRegion.ToTime;
                        // Forward keeps the region's start and moves its end to this segment's
                        // end; backward keeps the end and moves the start. An empty region takes
                        // both ends from the segment.
                        if (myIsForward)
                        {
                            if (BxCoreUtility.IsEmpty(start))
                                start = segment.FromDateTime;
                            end = segment.ToDateTime;
                        }
                        else
                        {
                            start = segment.FromDateTime;
                            if (BxCoreUtility.IsEmpty(end))
                                end = segment.ToDateTime;
                        }

                        if (start < fromTime)
                            start = fromTime;
                        if (end > toTime)
                            end = toTime;

                        // If clipping leaves no positive span, the segment is skipped and the
                        // region is unchanged.
                        if (start < end)
                        {
                            currentRegion.Segments.Add(segment);
                            currentRegion.FromTime = start;
                            currentRegion.ToTime = end;
                            
                            // Cuts the region to exactly maximumDuration from its fixed end.
                            // Example, forward, maximum 5400: 08:00-09:00 then 09:00-10:00 give
                            // 7200 seconds, so ToTime becomes 09:30.
                            if (currentRegion.Duration >= maximumDuration)
                            {
                                if (currentRegion.Duration > maximumDuration)
                                {
                                    if (myIsForward)
                                        currentRegion.ToTime = currentRegion.FromTime.AddSeconds(BxCoreUtility.DecimalToDouble(maximumDuration));
                                    else
                                        currentRegion.FromTime = currentRegion.ToTime.AddSeconds(BxCoreUtility.DecimalToDouble(-maximumDuration));
                                }

                                if (currentRegion.Duration != maximumDuration && currentRegion.Duration != Math.Floor(maximumDuration)) //We want maximal duration, no more, no less...
                                {
                                    throw new Exception("ResourceScanner: Maximum duration reached, but cannot set ToTime to fit maximum duration."); //...or crash when internal error.
                                }
                            }

                            // Returning here leaves the cursor on the current day, so the next
                            // call rereads it.
                            if (currentRegion.Duration == Math.Floor(maximumDuration))
                                return currentRegion;
                        }
                    }
                }

                if (myIsForward)
                {
                    myCurrentDayStart = myCurrentDayStart.AddDays(1);
                    myCurrentDayEnd = myCurrentDayEnd.AddDays(1);
                }
                else
                {
                    myCurrentDayStart = myCurrentDayStart.AddDays(-1);
                    myCurrentDayEnd = myCurrentDayEnd.AddDays(-1);
                }
            }

            return currentRegion;
        }

        /// <summary>
        /// Splits the part of myBestRegion inside [fromDate, toDate] into one allocation per
        /// disjoint segment slice, sharing quantity and job time by each slice's part of the parent
        /// duration. It needs a successful ScanGaplessRegions, reads the first segment for scaling,
        /// and throws if the window lies wholly outside the region.
        /// </summary>
        public List<ResourceAllocator.ProposedAlloc> GetProposedAllocations(BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow requirement, DateTime fromDate, DateTime toDate, decimal totalQuantity, decimal setupTime, decimal jobTime, decimal teardownTime, decimal safetyTime)
        {
            List<ResourceAllocator.ProposedAlloc> allocs = new List<ResourceAllocator.ProposedAlloc>();

            ResourceAllocator.WCScalingTable scalingTable = new ResourceAllocator.WCScalingTable();
            ResourceAllocator.WCScaling scaling = scalingTable.GetScaling(myBestRegion.Segments[0]);

            // Example: parent 10:00-12:00 with 600 s setup and 600 s teardown and positive jobTime
            // gives 6000, so a 1500 s slice gets a quarter of totalQuantity and jobTime.
            decimal parentDuration = BxCoreUtility.DoubleToDecimal((myParentToDateTime - myParentFromDateTime).TotalSeconds);
            if (jobTime > 0.0M)
                parentDuration -= (myParentSetupTime + myParentTeardownTime);

            if (myBestRegion.ToTime < fromDate || myBestRegion.FromTime > toDate)
                throw new Exception("Cannot query allocation outside the best segment!");

            DateTime lastFrom = DateTime.MaxValue;
            DateTime lastTo = DateTime.MinValue;

            List<ResourceCapacitySegmentManagerBase.CapacitySegment> tempBestSegmentsList = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>(myBestRegion.Segments);
            tempBestSegmentsList.Sort(new CapacitySegmentSorterForProposedAllocations(fromDate, toDate));
            foreach (ResourceCapacitySegmentManagerBase.CapacitySegment segment in tempBestSegmentsList)
            {
                if (segment.ToDateTime < fromDate || segment.FromDateTime > toDate)
                    continue;

                DateTime from = segment.FromDateTime > fromDate ? segment.FromDateTime : fromDate;
                DateTime to = segment.ToDateTime < toDate ? segment.ToDateTime : toDate;

                // Keeps slices disjoint: one ending at or before the last kept end is dropped, one
                // starting before it is trimmed. Example: after 09:00-11:00, 10:00-12:00 becomes
                // 11:00-12:00.
                if (to <= lastTo)
                    continue;
                else if (from < lastTo)
                    from = lastTo;

                lastFrom = from;
                lastTo = to;

                decimal segmentDuration = BxCoreUtility.DoubleToDecimal((to - from).TotalSeconds);
                decimal quantity = totalQuantity * (segmentDuration / parentDuration);
                decimal localJobTime = jobTime * (segmentDuration / parentDuration);

                allocs.Add(
                    new ResourceAllocator.ProposedAlloc(
                        segment,
                        scaling,
                        requirement.Code,
                        from, 
                        to, 
                        segmentDuration, 
                        localJobTime,
                        safetyTime, 
                        setupTime, 
                        teardownTime,
                        quantity,
                        -myAmount));
            }

            return allocs;
        }

        /// <summary>
        /// Null date until a scan has found a region; SegmentLastDate below works the same way.
        /// </summary>
        public DateTime SegmentFirstDate
        {
            get
            {
                if (myBestRegion == null)
                    return BxCoreUtility.NULL_Date;
                return myBestRegion.FromTime;
            }
        }

        public DateTime SegmentLastDate
        {
            get
            {
                if (myBestRegion == null)
                    return BxCoreUtility.NULL_Date;
                return myBestRegion.ToTime;
            }
        }
    }
}
