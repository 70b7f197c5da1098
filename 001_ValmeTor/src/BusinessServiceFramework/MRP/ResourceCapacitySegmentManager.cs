/*
 * Manages machine capacity segments held per resource and day, returning them to free capacity
 * and, for a feature-limit group, taking free time out of use while the group's busy segments
 * reach its limit. FeatureLimitSplitSegments counts busy segments over time with
 * FeatureLimitDictionary, takes the free productive parts of over-limit intervals through
 * TakeFromFreeCapacitySegment and keeps them in myTakenSegmentsBecauseOfFeatureLimit;
 * FeatureLimitMergeSegments later hands them back. The freeing methods go through
 * AddToFreeCapacitySegment, which merges with neighbours, and call DeleteDeletedSegments once
 * after their loops; FreeUnavailability also loads segments first and commits through the given
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeTor.BusinessObjectFramework;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxLibCore;
using BxDALInterfaces;
using System.Data;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    public class ResourceCapacitySegmentManager : ResourceCapacitySegmentManagerBase
    {
        /// <summary>
        /// Assigned only by FeatureLimitSplitSegments, which replaces it on each call with a
        /// non-null group; until a split has run it is null and a merge frees nothing.
        /// </summary>
        protected List<CapacitySegment> myTakenSegmentsBecauseOfFeatureLimit;

        public ResourceCapacitySegmentManager(BxPPSIDICore application, bool handleNotLoadedSegments)
            : this(application, handleNotLoadedSegments, null)
        {

        }
        public ResourceCapacitySegmentManager(BxPPSIDICore application, bool handleNotLoadedSegments, ResourceCapacitySegmentManager sourceCapSegManager)
            : base(application, BxPPSDataSet.VVOperationResourceTypeEnum.Machine, handleNotLoadedSegments)
        {

        }

        public override void FeatureLimitSplitSegments(BxPPSBSMRP.FeatureLimitGroup fgroupTemp)
        {
            if (fgroupTemp != null)
            {
                myTakenSegmentsBecauseOfFeatureLimit = new List<CapacitySegment>();

                // The dictionary starts with myFromDay at count 0, so busy segments added below
                // have an earlier or equal key to build on.
                FeatureLimitDictionary flimitHelper = new FeatureLimitDictionary(myFromDay);

                //Felépítjük a aszokott munkaközponti idõosztó létszám darabjainak idõpont listáját.
                foreach (string workCenterCode in fgroupTemp.WorkCenters)
                {
                    // Every day of the manager's range is scanned for every work centre of the
                    // group, so the counts add up busy segments across all of them.
                    for (DateTime fdate = myFromDay; fdate <= myToDay; fdate = fdate.AddDays(1.0))
                    {
                        string skey = SKey(myResourceType, workCenterCode, fdate);
                        if (myResCapSegmentsByResourceAndDay.ContainsKey(skey))
                        {
                            // Only non-free segments count toward the limit.
                            List<CapacitySegment> list1 = SortDictionary(myResCapSegmentsByResourceAndDay[skey], true).FindAll(currCapacitySegment => !currCapacitySegment.IsFree);
                            foreach (CapacitySegment capSeg in list1)
                            {
                                flimitHelper.AddSegment(capSeg);
                            }
                        }
                    }
                }

                //Ha van olyan pont amihez nincs szükség egyes szakasz, akkor töröljük a széleivel közös szomszédos pont(ok)ot.
                List<DateTime> listDatesDelete = new List<DateTime>();
                // A point whose count equals the one before it adds no change and is dropped; for
                // {08:00:1, 10:00:1, 12:00:0} the 10:00 key goes, leaving 08:00 with 1 up to
                // 12:00. Removals are gathered first and applied after the loop over Keys.
                foreach (DateTime dt in flimitHelper.Keys)
                {
                    DateTime dtNext = flimitHelper.GetNextDateTime(dt);
                    if (dtNext != DateTime.MaxValue)
                    {
                        if (flimitHelper[dt] == flimitHelper[dtNext])
                        {
                            listDatesDelete.Add(dtNext);
                        }
                    }
                }
                foreach (DateTime dt in listDatesDelete) flimitHelper.Remove(dt);

                //Akárcsak a MInimalizeSegments-nél, idõtartamra bontva. 
                //Végigmegyünk minden diszkrét idõpont szakaszon, ha azt componenst szakaszra bontva látjuk, hogy van
                //a szakaszra beesõ szabad kapacitás, akkor levonjuk a diszkrét szakaszból azt a szabad kapacitást amiatt, hogy
                //ne legyen elosztott szakasz és a belõle elraktározott szabad szakaszok miatt "átlépjük" a max komponenst.
                foreach (DateTime fdate in flimitHelper.Keys)
                {
                    //Ha a diszkrét szakasz idõszak méretcsökkentése után is "átlépné" a komponensek számát, akkor limit átlépéssel osztunk szét 
                    //kapacitást...
                    if (flimitHelper[fdate] < fgroupTemp.ParallelWorkCenterLimit)
                        continue;

                    // dtNext ends the interval whose count reached the limit; for the last key it
                    // is DateTime.MaxValue, so the interval runs to each segment's end.
                    DateTime dtNext = flimitHelper.GetNextDateTime(fdate);

                    foreach (string workCenterCode in fgroupTemp.WorkCenters)
                    {
                        string skey = SKey(myResourceType, workCenterCode, fdate);
                        if (myResCapSegmentsByResourceAndDay.ContainsKey(skey))
                        {
                            // Only free productive segments are candidates to take.
                            List<CapacitySegment> list1 = SortDictionary(myResCapSegmentsByResourceAndDay[skey], true).FindAll(seg => seg.IsFree && seg.IsProductive);
                            foreach (CapacitySegment segment in list1)
                            {
                                bool createSplitSegment = true;
                                DateTime dtFrom, dtTo;
                                // The taken part is the overlap of the segment with the interval
                                // from fdate to dtNext: it starts at the later start and ends at
                                // dtNext or the segment's end, and there is none when the segment
                                // ends before fdate or starts after dtNext. Example: interval
                                // 10:00–12:00 and free segment 11:00–14:00 give 11:00–12:00.
                                if (fdate >= segment.FromDateTime && fdate <= segment.ToDateTime)
                                {
                                    dtFrom = fdate;
                                    if (dtNext >= segment.FromDateTime && dtNext <= segment.ToDateTime)
                                        dtTo = dtNext;
                                    else if (dtNext > segment.ToDateTime)
                                        dtTo = segment.ToDateTime;
                                    else
                                    {
                                        dtTo = DateTime.MinValue;
                                        createSplitSegment = false;
                                    }
                                }
                                else if (fdate < segment.FromDateTime)
                                {
                                    dtFrom = segment.FromDateTime;
                                    if (dtNext >= segment.FromDateTime && dtNext <= segment.ToDateTime)
                                        dtTo = dtNext;
                                    else if (dtNext > segment.ToDateTime)
                                        dtTo = segment.ToDateTime;
                                    else
                                    {
                                        dtTo = DateTime.MinValue;
                                        createSplitSegment = false;
                                    }
                                }
                                else
                                {
                                    dtFrom = DateTime.MinValue;
                                    dtTo = DateTime.MinValue;
                                    createSplitSegment = false;
                                }

                                // An empty overlap, such as a segment ending exactly at fdate
                                // (dtFrom and dtTo both equal its end), is skipped.
                                if (createSplitSegment && dtFrom != dtTo)
                                    TakeFromFreeCapacitySegment(segment, dtFrom, dtTo, myTakenSegmentsBecauseOfFeatureLimit);

                            }
                        }
                    }
                }
            }
        }

        public override void FeatureLimitMergeSegments(BxPPSBSMRP.FeatureLimitGroup fgroupTemp)
        {
            if (fgroupTemp != null)
            {
                if (myTakenSegmentsBecauseOfFeatureLimit != null)
                {
                    foreach (CapacitySegment segment in myTakenSegmentsBecauseOfFeatureLimit)
                    {
                        // Each taken piece goes back to free capacity with amount 1.0.
                        AddToFreeCapacitySegment(segment, 1.0M);
                    }
                }
            }

            // Runs even when the group is null.
            DeleteDeletedSegments();

        }

        public virtual void FreeAllSegments()
        {
            // Every non-free segment of every resource and day is returned to free capacity with
            // amount 1.0.
            foreach (BxDictionary<string, CapacitySegment> resCapSegsByResourceAndDay in myResCapSegmentsByResourceAndDay.Values)
            {
                foreach (CapacitySegment segment in resCapSegsByResourceAndDay.Values)
                {
                    if (!segment.IsFree)
                        AddToFreeCapacitySegment(segment, 1.0M);
                }
            }
            DeleteDeletedSegments();
        }

        public override void AddToFreeCapacitySegment(CapacitySegment notFreeSegment, decimal amount)
        {
            // The check compares dates only, so the segment must start on a day from myFromDay to
            // myToDay inclusive; with a range of the 3rd to the 5th, one starting on the 6th at
            // 00:30 throws before anything changes.
            if (notFreeSegment.FromDateTime.Date < myFromDay.Date || notFreeSegment.FromDateTime.Date > myToDay.Date)
                throw new Exception(BxPPSLocalization.L.ResCapSeg_InvalidAddToFreeCapacityDate);
            // The allocation code is cleared before the segment is marked free and merged with its
            // free neighbours.
            notFreeSegment.ResourceAllocationCode = null;
            notFreeSegment.IsFree = true;
            notFreeSegment.Amount = amount;
            MergeSegmentsWithNeighboursIfPossible(notFreeSegment);
        }

        public override void FreeCapacitySegmentsForAllocation(BxPPSDataSet.ResourceAllocationRow alloc, BxPPSDataSet.ResourceAllocationDataTable unavailableAllocations)
        {
            // Walks each calendar day of the allocation and frees only the machine segments of its
            // work centre whose ResourceAllocationCode equals the allocation code.
            for (DateTime dt = alloc.DateFrom.Date; dt <= alloc.DateTo.Date; dt = dt.AddDays(1.0))
            {
                string skey = SKey(BxPPSDataSet.VVOperationResourceTypeEnum.Machine, alloc.WorkCenterCode, dt);
                BxDictionary<string, CapacitySegment> capSegsPerDay;
                if (myResCapSegmentsByResourceAndDay.TryGetValue(skey, out capSegsPerDay))
                {
                    foreach (var kv in capSegsPerDay)
                    {
                        if (kv.Value.ResourceAllocationCode == alloc.Code)
                        {
                            AddToFreeCapacitySegment(kv.Value, 1.0M);
                        }
                    }
                }
                else
                {
                    // A day without segments is accepted only on the last day when the end time
                    // has hour 0 or minute 0, such as an allocation ending at 00:00 with nothing
                    // on its final day; any other such day throws.
                    if (!(dt == alloc.DateTo.Date && (alloc.TimeTo.Hour == 0 || alloc.TimeTo.Minute == 0)))
                    {
                        throw new Exception(string.Format("No resources found to free for Allocation (Code: {0})", alloc.Code));
                    }
                }
            }

            DeleteDeletedSegments();
        }

        public void FillDataTable(BxPPSDataSet.ResourceCapacitySegmentDataTable resourceCapacitySegmentDataTable)
        {
            // Writes every segment under every key as a new row in Added state.
            foreach (string key in myResCapSegmentsByResourceAndDay.Keys)
            {
                foreach (CapacitySegment seg in myResCapSegmentsByResourceAndDay[key].Values)
                    seg.AddToDataTable(resourceCapacitySegmentDataTable, DataRowState.Added, false);
            }
        }

        /// <summary>
        /// Free unavailabitlities from resource own schedule.
        /// </summary>
        public void FreeUnavailability(BxPPSDataSet.ResourceAllocationRow row, BxIADONETTransaction tx)
        {
            // The unavailability interval runs from start date plus start time to end date plus
            // end time; a segment counts as overlapping when it shares time with this interval (a
            // segment that only touches it, such as an order's allocation ending at its start, stays).
            DateTime unavailabilityStart = BxCoreUtility.JoinDateTimeComposite(row.DateFrom, row.TimeFrom);
            DateTime unavailabilityEnd = BxCoreUtility.JoinDateTimeComposite(row.DateTo, row.TimeTo);

            List<global::ValmeTor.BusinessObjectFramework.BxPPSResourceIdentifier> resourceList = new List<global::ValmeTor.BusinessObjectFramework.BxPPSResourceIdentifier>();
            resourceList.Add(new global::ValmeTor.BusinessObjectFramework.BxPPSResourceIdentifier(row.ResourceType, row.ResourceCodeTrans));
            // Segments are loaded for each day from DateFrom to DateTo before being read back for
            // the same days.
            LoadResourceCapacitySegments(resourceList, row.DateFrom.Date, row.DateTo.Date, tx);
            List<ResourceCapacitySegmentManagerBase.CapacitySegment> capSegsList = GetResourceSegmentsForDays(resourceList, row.DateFrom.Date, row.DateTo.Date, true);

            foreach (ResourceCapacitySegmentManagerBase.CapacitySegment capSeg in capSegsList)
            {
                // Overlap is strict at both ends; a freed segment takes row.Amount as its amount,
                // unlike the 1.0 used by the other freeing methods.
                if (capSeg.FromDateTime < unavailabilityEnd && unavailabilityStart < capSeg.ToDateTime && !capSeg.IsFree) 
                {
                    AddToFreeCapacitySegment(capSeg, row.Amount);
                }
            }

            DeleteDeletedSegments();
            // Deleted segments are removed before the changes are written through tx.
            CommitChangesIntoDatabase(tx);
        }

        /// <summary>
        /// Maps each time point to the number of busy segments in effect from that point up to the
        /// next key.
        /// </summary>
        protected class FeatureLimitDictionary : BxSortedDictionary<DateTime, int>
        {
            public FeatureLimitDictionary(DateTime startingDate)
            {
                this.Add(startingDate, 0);
            }

            /// <summary>
            /// Linear scan for the latest key strictly before date; DateTime.MinValue when there is
            /// none.
            /// </summary>
            public virtual DateTime GetPreviousDateTime(DateTime date)
            {
                DateTime prevDT = DateTime.MinValue;
                foreach (DateTime dt in this.Keys)
                {
                    if (dt > prevDT && dt < date)
                        prevDT = dt;
                }
                return prevDT;
            }

            /// <summary>
            /// Linear scan for the earliest key strictly after date; DateTime.MaxValue when there
            /// is none, which callers treat as no next point.
            /// </summary>
            public virtual DateTime GetNextDateTime(DateTime date)
            {
                DateTime nextDT = DateTime.MaxValue;
                foreach (DateTime dt in this.Keys)
                {
                    if (dt < nextDT && dt > date)
                        nextDT = dt;
                }
                return nextDT;
            }

            /// <summary>
            /// Keys from from to to inclusive are raised by one, a missing from key gets the
            /// preceding count plus one, and the to key ends one lower. Example: starting from
            /// {08:00:0}, adding 09:00–11:00 gives {08:00:0, 09:00:1, 11:00:0}; adding 10:00–12:00
            /// then gives {08:00:0, 09:00:1, 10:00:2, 11:00:1, 12:00:0}.
            /// </summary>
            public virtual void AddSegment(CapacitySegment seg)
            {
                DateTime from = seg.FromDateTime;
                DateTime to = seg.ToDateTime;
                List<DateTime> listDatesBetweenFromTo = new List<DateTime>();
                foreach (DateTime dtKey in Keys)
                {
                    if (dtKey >= from && dtKey <= to)
                        listDatesBetweenFromTo.Add(dtKey);
                }
                foreach (DateTime dtBetween in listDatesBetweenFromTo)
                {
                    DateTime dt = dtBetween;
                    this[dt] = this[dt] + 1;
                }
                if (!ContainsKey(from))
                {
                    // Needs a key before from, which holds when from is not earlier than the
                    // starting key.
                    int incremented = this[GetPreviousDateTime(from)] + 1;
                    this.Add(from, incremented);
                }
                // An existing to key was raised in the first loop, so lowering it leaves its count
                // as before, since the segment stops there; a new to key takes the count just
                // before it minus one.
                if (ContainsKey(to))
                {
                    DateTime dt = to;
                    this[dt] = this[dt] - 1;
                }
                else
                {
                    int decremented = this[GetPreviousDateTime(to)] - 1;
                    this.Add(to, decremented);
                }
            }
        }
    }
}
