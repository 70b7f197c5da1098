/*
 * Generates random capacity segments for work centers and loads them into the base manager's
 * cache, or reloads a saved set from XML. LoadRandomResourceCapacitySegments calls
 * GenerateRandomCapacitySegments, which calls AddRandomCapacitySegmentsForDay for each resource
 * and each day. That method picks a random working window and fills it with back-to-back segments.
 * Their types follow a weighted transition table read by GetNextType, and their lengths are drawn
 * between per-type bounds. The fields myCode and myLastSegment carry a running row code and the
 * previous row between calls, and the resulting table is cached and written to a timestamped XML
 * file that the file-based overload can read back.
 */
using System;
using System.Collections.Generic;
using BxLibCore;
using ValmeTor.BusinessObjectFramework;
using static BxPPSDataSets.BxPPSDataSet;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    public class ResourceCapacitySegmentRandomManager : ResourceCapacitySegmentManager
    {

        #region Vlastnosti

        protected Random myRandom;
        /// <summary>
        /// Created on first use and then reused, so every draw in one manager comes from a single
        /// generator.
        /// </summary>
        protected Random Random
        {
            get
            {
                if (this.myRandom == null)
                    this.myRandom = new Random();
                return this.myRandom;
            }
        }

        /// <summary>
        /// Together with DayBeginTimeTo this bounds the random start of each day; Random.Next
        /// excludes the upper value, so starts fall between 4:00 and 7:59.
        /// </summary>
        protected BxTime DayBeginTimeFrom
        {
            get { return new BxTime(4, 0); }
        }

        protected BxTime DayBeginTimeTo
        {
            get { return new BxTime(8, 0); }
        }

        /// <summary>
        /// Together with DayEndTimeTo this bounds the random end of each day, giving ends between
        /// 14:00 and 21:59.
        /// </summary>
        protected BxTime DayEndTimeFrom
        {
            get { return new BxTime(14, 0); }
        }

        protected BxTime DayEndTimeTo
        {
            get { return new BxTime(22, 0); }
        }

        protected BxDictionary<ResourceCapacitySegmentType, decimal> mySegmentMinimumDurationCached;
        /// <summary>
        /// Lower bounds in seconds, because AddRandomCapacitySegmentsForDay measures the day in
        /// TotalSeconds; a Break lasts at least 600 s (10 minutes). Every type has a bound above
        /// zero, so the filling loop always makes progress.
        /// </summary>
        protected BxDictionary<ResourceCapacitySegmentType, decimal> SegmentMinimumDuration
        {
            get {
                if (mySegmentMinimumDurationCached == null)
                {
                    mySegmentMinimumDurationCached = new BxDictionary<ResourceCapacitySegmentType, decimal>();
                    mySegmentMinimumDurationCached.Add(ResourceCapacitySegmentType.Break, 600.0m);
                    mySegmentMinimumDurationCached.Add(ResourceCapacitySegmentType.Free, 300.0m);
                    mySegmentMinimumDurationCached.Add(ResourceCapacitySegmentType.Released, 240.0m);
                }
                return mySegmentMinimumDurationCached;
            }
        }

        protected BxDictionary<ResourceCapacitySegmentType, decimal> mySegmentMaximumDurationCached;
        /// <summary>
        /// Upper bounds in seconds: a Break lasts at most 4800 s (80 minutes), and Free and
        /// Released last up to 28800 s (8 hours).
        /// </summary>
        protected BxDictionary<ResourceCapacitySegmentType, decimal> SegmentMaximumDuration
        {
            get
            {
                if (mySegmentMaximumDurationCached == null)
                {
                    mySegmentMaximumDurationCached = new BxDictionary<ResourceCapacitySegmentType, decimal>();
                    mySegmentMaximumDurationCached.Add(ResourceCapacitySegmentType.Break, 4800.0m);
                    mySegmentMaximumDurationCached.Add(ResourceCapacitySegmentType.Free, 28800.0m);
                    mySegmentMaximumDurationCached.Add(ResourceCapacitySegmentType.Released, 28800.0m);
                }
                return mySegmentMaximumDurationCached;
            }
        }

        /// <summary>
        /// Running number used as both Code and Name of generated rows; it is reset only per
        /// generation, so codes stay unique across all resources and days in one table.
        /// </summary>
        protected int myCode;

        #endregion

        #region Konstruktory

        public ResourceCapacitySegmentRandomManager(BxPPSIDICore application, bool handleNotLoadedSegments)
            :base(application, handleNotLoadedSegments)
        {

        }

        #endregion

        #region Operace

        /// <summary>
        /// Transition weights from the current segment type to the next one. A type with no case
        /// yields an empty table, which makes GetNextType throw.
        /// </summary>
        protected virtual BxDictionary<ResourceCapacitySegmentType, decimal> GetPossibleNextTypesWithProbability(ResourceCapacitySegmentType type)
        {
            BxDictionary<ResourceCapacitySegmentType, decimal> result = new BxDictionary<ResourceCapacitySegmentType, decimal>();
            switch (type)
            {
                case ResourceCapacitySegmentType.Break:
                    result.Add(ResourceCapacitySegmentType.Free, 0.6m);
                    result.Add(ResourceCapacitySegmentType.Released, 0.4m);
                    break;

                case ResourceCapacitySegmentType.Free:
                    result.Add(ResourceCapacitySegmentType.Break, 0.2m);
                    result.Add(ResourceCapacitySegmentType.Released, 0.8m);
                    break;

                case ResourceCapacitySegmentType.Released:
                    result.Add(ResourceCapacitySegmentType.Break, 0.2m);
                    result.Add(ResourceCapacitySegmentType.Free, 0.6m);
                    result.Add(ResourceCapacitySegmentType.Released, 0.2m);
                    break;
            }

            return result;

        }

        /// <summary>
        /// The previously added row, used to link each new row to its predecessor. It is kept
        /// across days, so one resource's segments form a single chain over the whole range.
        /// </summary>
        protected ResourceCapacitySegmentRow myLastSegment;

        /// <summary>
        /// Builds cumulative bounds divided by the weight sum and returns the first type, in
        /// enumeration order, whose bound reaches the random number. From Released the bounds are
        /// 0.2, 0.8 and 1.0, so a draw of 0.5 gives Free. The last bound is the sum divided by
        /// itself, and NextDouble stays below 1, so the exception is reached only for an empty
        /// table.
        /// </summary>
        protected virtual ResourceCapacitySegmentType GetNextType(ResourceCapacitySegmentType type)
        {
            BxDictionary<ResourceCapacitySegmentType, decimal> possibleNextTypes = GetPossibleNextTypesWithProbability(type);
            decimal probabilitySum = 0.0m;
            foreach (KeyValuePair<ResourceCapacitySegmentType, decimal> kvp in possibleNextTypes)
            {
                probabilitySum += kvp.Value;
            }
            BxDictionary<ResourceCapacitySegmentType, decimal> possibleNextTypesWithRange = new BxDictionary<ResourceCapacitySegmentType, decimal>();
            decimal tmpSum = 0.0m;
            foreach (KeyValuePair<ResourceCapacitySegmentType, decimal> kvp in possibleNextTypes)
            {
                tmpSum += kvp.Value;
                possibleNextTypesWithRange.Add(kvp.Key, tmpSum / probabilitySum);
            }
            decimal rnd = BxCoreUtility.DoubleToDecimal(this.Random.NextDouble());
            foreach (KeyValuePair<ResourceCapacitySegmentType, decimal> kvp in possibleNextTypesWithRange)
            {
                if (kvp.Value >= rnd)
                    return kvp.Key;
            }

            throw new Exception("Coultn't find next type. Current:" + type + " Random:" + rnd);
        }

        protected virtual void AddRandomCapacitySegmentsForDay(ResourceCapacitySegmentDataTable table, DateTime day,
            string wcCode)
        {
            // Windows are turned into minutes from midnight. For example, a start of 390 becomes
            // 6:30 and an end of 1080 becomes 18:00, giving 690 minutes, or 41400 seconds, to
            // fill.
            int tmpMinuteFromBegin = (this.DayBeginTimeFrom.Hour * 60) + this.DayBeginTimeFrom.Minute;
            int tmpMinuteToBegin = (this.DayBeginTimeTo.Hour * 60) + this.DayBeginTimeTo.Minute;
            int tmpBeginTime = this.Random.Next(tmpMinuteFromBegin, tmpMinuteToBegin);
            BxTime beginTime = new BxTime(tmpBeginTime / 60, tmpBeginTime % 60);
            int tmpMinuteFromEnd = (this.DayEndTimeFrom.Hour * 60) + this.DayEndTimeFrom.Minute;
            int tmpMinuteToEnd = (this.DayEndTimeTo.Hour * 60) + this.DayEndTimeTo.Minute;
            int tmpEndTime = this.Random.Next(tmpMinuteFromEnd, tmpMinuteToEnd);
            BxTime endTime = new BxTime(tmpEndTime / 60, tmpEndTime % 60);
            DateTime beginTimeExact = day.AddMinutes(beginTime.Minute + (beginTime.Hour * 60));
            TimeSpan diff = endTime.AsDateTime - beginTime.AsDateTime;
            decimal remainingTime = BxCoreUtility.DoubleToDecimal(diff.TotalSeconds);
            decimal addedTime = 0.0m;

            // Each day starts with a type drawn as if the previous segment were Released.
            ResourceCapacitySegmentType actualType = this.GetNextType(ResourceCapacitySegmentType.Released);
            while (remainingTime > 0.0m)
            {
                decimal minDuration = this.SegmentMinimumDuration[actualType];
                decimal maxDuration = this.SegmentMaximumDuration[actualType];
                // The length is spread evenly between the type's bounds and cut to what is left,
                // so the final segment ends exactly at the day's end and the loop stops when
                // remainingTime reaches zero.
                decimal addedRandomedTime = (BxCoreUtility.DoubleToDecimal(this.Random.NextDouble()) * (maxDuration - minDuration)) + minDuration;
                if (addedRandomedTime > remainingTime)
                    addedRandomedTime = remainingTime;
                // Start and end are offsets in whole seconds; both casts drop any fraction of a
                // second.
                DateTime dateFrom = beginTimeExact + new TimeSpan(0, 0, (int)addedTime);
                addedTime += addedRandomedTime;
                DateTime dateTo = dateFrom + new TimeSpan(0, 0, (int)addedRandomedTime);

                ResourceCapacitySegmentRow row = table.NewResourceCapacitySegmentRow();
                row.Code = row.Name = (this.myCode++).ToString();
                row.Duration = addedRandomedTime;
                // Only Released segments are marked not free, and only Break segments are marked
                // not productive.
                row.IsFree = !(actualType == ResourceCapacitySegmentType.Released);
                row.IsOvertime = false;
                row.IsProductive = !(actualType == ResourceCapacitySegmentType.Break);
                row.IsUnlimited = false;
                row.DateFrom = dateFrom;
                row.DateTo = dateTo;
                row.ProductiveRatio = 1.0m;
                row.ResourceAllocationCode = "1";
                row.ResourceType = VVOperationResourceTypeEnum.otWorkCenter;
                row.WorkCenterCode = wcCode;
                row.ShiftCode = "1";
                // Links the row and its predecessor both ways, by code and by the date of the
                // linked segment's start.
                if (myLastSegment != null)
                {
                    row.PrevCode = myLastSegment.Code;
                    row.PrevSegmentDate = myLastSegment.DateFrom.Date;
                    myLastSegment.NextCode = row.Code;
                    myLastSegment.NextSegmentDate = row.DateFrom.Date;
                }

                table.AddResourceCapacitySegmentRow(row);
                myLastSegment = row;
                remainingTime -= addedRandomedTime;
                actualType = this.GetNextType(actualType);
            }
        }

        /// <summary>
        /// Builds one table for all resources. myLastSegment is cleared per resource so chains
        /// never cross resources. Days run from fromDate's date while not after toDate, so 1 March
        /// 00:00 to 3 March 00:00 covers three days.
        /// </summary>
        protected virtual ResourceCapacitySegmentDataTable GenerateRandomCapacitySegments(DateTime fromDate, DateTime toDate, List<BxPPSResourceIdentifier> resourceIdentifiers)
        {
            this.myCode = 0;
            ResourceCapacitySegmentDataTable table = BxPPSDataSets.BxPPSDataSet.Me.NewResourceCapacitySegmentDataTable();

            foreach (BxPPSResourceIdentifier identifier in resourceIdentifiers)
            {
                myLastSegment = null;
                for (DateTime day = fromDate.Date; day <= toDate; day = day.AddDays(1.0d))
                {
                    this.AddRandomCapacitySegmentsForDay(table, day, identifier.ResourceCode);

                }
            }


            return table;
        }

        /// <summary>
        /// Segment kinds used only by the generator; each maps to the IsFree and IsProductive flags
        /// set on generated rows.
        /// </summary>
        protected enum ResourceCapacitySegmentType
        {
            Free = 0,
            Released = 1,
            Break = 2
        }

        #endregion

        #region Nahrazeny

        /// <summary>
        /// Wraps each row as a CapacitySegment and adds it to the base cache. The XML file is
        /// written to a relative path, and two saves within the same second get the same name.
        /// </summary>
        protected virtual void LoadResourceCapacitySegments(ResourceCapacitySegmentDataTable table, bool saveToFile)
        {
            foreach (ResourceCapacitySegmentRow segment in table.Rows)
            {
                CapacitySegment cs = new CapacitySegment(segment);
                this.AddToCache(cs);
            }

            if (saveToFile)
            {
                // The file name uses a 24-hour clock, so two runs twelve hours apart write to
                // different names.
                table.WriteXml("ResCapSegRandom_" + this.App.GetDateTimeNow().ToString("yyyyMMdd-HHmmss") + ".xml");
            }

        }

        /// <summary>
        /// Replays a table saved by the random loader. The dates are recorded as the loaded range
        /// only after the rows are cached; they do not filter the rows read.
        /// </summary>
        public virtual void LoadResourceCapacitySegments(DateTime fromDate, DateTime toDate, string fileName)
        {
            if (!System.IO.File.Exists(fileName))
            {
                throw new Exception("File " + fileName + " doesn't exist!");
            }

            ResourceCapacitySegmentDataTable table = BxPPSDataSets.BxPPSDataSet.Me.NewResourceCapacitySegmentDataTable();
            table.ReadXml(fileName);
            this.LoadResourceCapacitySegments(table, false);
            this.myFromDay = fromDate.Date;
            this.myToDay = toDate.Date;
        }

        /// <summary>
        /// Generates, caches and saves a fresh set, then records the loaded range as whole days.
        /// </summary>
        public virtual void LoadRandomResourceCapacitySegments(DateTime fromDate, DateTime toDate, List<BxPPSResourceIdentifier> resourceIdentifiers)
        {

            ResourceCapacitySegmentDataTable table = this.GenerateRandomCapacitySegments(fromDate, toDate, resourceIdentifiers);
            this.LoadResourceCapacitySegments(table, true);
            this.myFromDay = fromDate.Date;
            this.myToDay = toDate.Date;

        }
        #endregion

    }
}
