/*
 * Manages capacity segments for employee, tool and constraint resources, whose segments carry a
 * remaining amount. It gives unavailabilities and allocations back by adding their amounts to the
 * overlapping segments, splitting segments at the affected span and merging neighbours again
 * through base-class helpers. Segments merge only when all their amount fields match,
 * feature-limit splitting and merging do nothing, and FillDataTable exports every loaded segment
 * as a new row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValmeTor.BusinessObjectFramework;

using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using BxExtensionModules;

using TxBOImplementations;

using BxPPSLocalization;

using static ValmeTor.BusinessServiceFramework.BxPPSBSMRP;

using BxDALInterfaces;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    public class ResourceCapacitySegmentManagerWithAmount : ResourceCapacitySegmentManagerBase
    {
        #region Constructor
        public ResourceCapacitySegmentManagerWithAmount(BxPPSIDICore application, bool handleNotLoadedSegments, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
            : this(application, handleNotLoadedSegments, resourceType, null)
        {
        }

        /// <summary>
        /// Any other resource type throws, after the base constructor has already run.
        /// </summary>
        public ResourceCapacitySegmentManagerWithAmount(BxPPSIDICore application, bool handleNotLoadedSegments, BxPPSDataSet.VVOperationResourceTypeEnum resourceType,  ResourceCapacitySegmentManagerWithAmount sourceCapSegManager)
            : base(application, resourceType, handleNotLoadedSegments)
        {
            #region Enums
            switch (resourceType)
            {
                case BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
                case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
                case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
                    //Everything is fine right here
                    break;
                default:
                    throw new Exception("ResourceCapacitySegmentManagerWithAmount: " + C.ExceptionUnhandledResourceType(resourceType.ToString()));
            }
            #endregion
        }
        #endregion

        #region Feature limit operations

        /// <summary>
        /// Amount-based segments are neither split nor merged by feature limits.
        /// </summary>
        public override void FeatureLimitSplitSegments(FeatureLimitGroup fgroupTemp)
        {
            //Nothing to do here.
        }

        public override void FeatureLimitMergeSegments(FeatureLimitGroup fgroupTemp)
        {
            //No need to merge either.
        }
        #endregion

        #region Unavailabilities

        /// <summary>
        /// Loads the row's resource for its days, then for each overlapping segment: productive
        /// ones regain row.Amount and lose it from both unavailable counters; every overlapping one
        /// is split at the overlap and merged. Deleted segments are removed and changes are written
        /// through tx.
        /// </summary>
        public void FreeUnavailability(BxPPSDataSet.ResourceAllocationRow row, BxIADONETTransaction tx)
        {
            DateTime from = BxCoreUtility.JoinDateTimeComposite(row.DateFrom, row.TimeFrom);
            DateTime to = BxCoreUtility.JoinDateTimeComposite(row.DateTo, row.TimeTo);

            List<BxPPSResourceIdentifier> resIds = new List<BxPPSResourceIdentifier>();
            resIds.Add(new BxPPSResourceIdentifier(row.ResourceType, row.ResourceCodeTrans));

            LoadResourceCapacitySegments(resIds, row.DateFrom.Date, row.DateTo.Date, tx);
            List<CapacitySegment> segments = GetResourceSegmentsForDays(resIds, row.DateFrom.Date, row.DateTo.Date, true);
            foreach (CapacitySegment res in segments)
            {
                // Segment starts inside, ends inside or covers the span. Example, span
                // 10:00-12:00: 09:00-11:00, 11:00-13:00 and 08:00-14:00 match; 12:00-13:00 does
                // not.
                if ((res.FromDateTime >= from && res.FromDateTime < to)
                    || (res.ToDateTime <= to && res.ToDateTime > from)
                    || (res.FromDateTime <= from && res.ToDateTime >= to))
                {
                    DateTime realFrom = res.FromDateTime > from ? res.FromDateTime : from;
                    DateTime realTo = res.ToDateTime < to ? res.ToDateTime : to;
                    if (res.IsProductive)
                    {
                        res.Amount += row.Amount;
                        res.TotalUnavailableAmount -= row.Amount;
                        res.UnavailableNotTaken -= row.Amount;
                        // Floored so releasing more than was recorded leaves zero, not a negative
                        // count.
                        if (res.UnavailableNotTaken < 0.0M)
                        {
                            res.UnavailableNotTaken = 0.0M;
                        }
                    }
                    MergeSegmentForUnavailability(res, realFrom, realTo, -row.Amount);
                }
            }

            DeleteDeletedSegments();
            CommitChangesIntoDatabase(tx);
        }

        /// <summary>
        /// Releases an allocation one day key at a time; days with no loaded segments for its
        /// resource are skipped.
        /// </summary>
        public override void FreeCapacitySegmentsForAllocation(BxPPSDataSet.ResourceAllocationRow alloc, BxPPSDataSet.ResourceAllocationDataTable unavailableAllocations)
        {
            DateTime from = BxCoreUtility.JoinDateTimeComposite(alloc.DateFrom, alloc.TimeFrom);
            DateTime to = BxCoreUtility.JoinDateTimeComposite(alloc.DateTo, alloc.TimeTo);

            for (DateTime date = alloc.DateFrom.Date; date <= alloc.DateTo.Date; date = date.AddDays(1))
            {
                string key = SKey(alloc.ResourceType, alloc.ResourceCodeTrans, date);
                BxDictionary<string, CapacitySegment> dict;
                if (myResCapSegmentsByResourceAndDay.TryGetValue(key, out dict))
                {
                    List<KeyValuePair<string, CapacitySegment>> list = new List<KeyValuePair<string, CapacitySegment>>();
                    foreach (KeyValuePair<string, CapacitySegment> entry in dict)
                    {
                        CapacitySegment res = entry.Value;
                        // Strict overlap: a segment only touching the span, such as 08:00-10:00
                        // against 10:00-12:00, is left alone. Matches are gathered before any
                        // change, so the later passes work on a fixed set.
                        if (alloc.ResourceType == myResourceType && BxCoreUtility.StringCompareCaseInsensitive(alloc.ResourceCodeTrans, res.ResourceCodeTrans) == 0
                            && (from < res.ToDateTime && res.FromDateTime < to))
                        {
                            list.Add(entry);
                        }
                    }

                    foreach (KeyValuePair<string, CapacitySegment> entry in list)
                    {
                        CapacitySegment res = entry.Value;
                        List<CapacitySegment> resList = new List<CapacitySegment>();
                        DateTime realFrom = from > res.FromDateTime ? from : res.FromDateTime;
                        DateTime realTo = to < res.ToDateTime ? to : res.ToDateTime;
                        ChangeAmountFromCapacitySegment(res, realFrom, realTo, resList, alloc.Amount, false);
                    }

                    // Merging waits until every matching segment of the day has had its amount
                    // changed.
                    foreach (KeyValuePair<string, CapacitySegment> entry in list)
                    {
                        CapacitySegment res = entry.Value;
                        MergeSegmentsWithNeighboursIfPossible(res);
                    }
                }
            }
            DeleteDeletedSegments();
        }

        /// <summary>
        /// Splits out the span, marks each resulting piece free when its amount is positive, then
        /// merges the pieces with neighbours.
        /// </summary>
        public void MergeSegmentForUnavailability(CapacitySegment resCapSeg, DateTime fromDateTime, DateTime toDateTime, decimal unavailableAmount)
        {
            List<CapacitySegment> resCapSegs = new List<CapacitySegment>();
            TakeFromFreeCapacitySegment(resCapSeg, fromDateTime, toDateTime, resCapSegs, false);
            foreach (CapacitySegment rseg in resCapSegs)
            {
                rseg.IsFree = rseg.Amount > 0M;
            }
            foreach (CapacitySegment rseg in resCapSegs)
            {
                MergeSegmentsWithNeighboursIfPossible(rseg);
            }
        }
        #endregion

        /// <summary>
        /// Beyond the base checks, maximum, current and both unavailable amounts must be equal, so
        /// merging never blends different amount levels.
        /// </summary>
        protected override bool IsMergeable(CapacitySegment testSegment, CapacitySegment otherSegment)
        {
            if (base.IsMergeable(testSegment, otherSegment))
            {
                if (testSegment.MaxAmount == otherSegment.MaxAmount
                    && testSegment.Amount == otherSegment.Amount
                    && testSegment.TotalUnavailableAmount == otherSegment.TotalUnavailableAmount
                    && testSegment.UnavailableNotTaken == otherSegment.UnavailableNotTaken)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Throws unless the segment's day lies inside the loaded range. The sign is dropped, so -3
        /// and 3 both add 3; the allocation code is cleared, the segment is free when its amount is
        /// positive, and it is validated and merged.
        /// </summary>
        public override void AddToFreeCapacitySegment(CapacitySegment notFreeSegment, decimal amount)
        {
            if (notFreeSegment.FromDateTime.Date < myFromDay.Date || notFreeSegment.FromDateTime.Date > myToDay.Date)
                throw new Exception(L.ResCapSeg_InvalidAddToFreeCapacityDate);

            if (amount < 0M) amount = -amount;

            notFreeSegment.ResourceAllocationCode = null;
            notFreeSegment.Amount += amount;
            notFreeSegment.IsFree = notFreeSegment.Amount > 0M;

            CheckResourceSegmentValid(notFreeSegment);
            MergeSegmentsWithNeighboursIfPossible(notFreeSegment);
        }

        #region Storno, etc
        /// <summary>
        /// Adds every loaded segment, across all resource-and-day keys, with row state Added.
        /// </summary>
        public void FillDataTable(BxPPSDataSet.ResourceCapacitySegmentDataTable resourceCapacitySegmentDataTable)
        {
            foreach (string key in myResCapSegmentsByResourceAndDay.Keys)
            {
                foreach (CapacitySegment capsegment in myResCapSegmentsByResourceAndDay[key].Values)
                {
                    capsegment.AddToDataTable(resourceCapacitySegmentDataTable, System.Data.DataRowState.Added, false);
                }
            }
        }
        #endregion
    }
}
