/*
 * Keeps an in-memory cache of capacity segments for one resource type and edits it for
 * allocations, unavailability and shift plan changes. Each segment is a time slice filed by its
 * start day and chained to its neighbours through PrevCode/NextCode plus the neighbour's date.
 * LoadResourceCapacitySegments queries a day range, widens it twice to reach chain neighbours and
 * fills the cache, keyed first by SKey (day, resource type, resource code) and then by segment
 * code. The editing methods split, merge or replace segments in that cache and record each touched
 * segment in the added, modified and deleted lists. CommitChangesIntoDatabase turns those lists
 * into update and delete tables and then clears them. ChangeShiftPlanAdvanced loads, generates new
 * segments from a shift dataset, compares and replaces each day, repairs chain ends and commits,
 * while static helpers run unavailability changes inside a single transaction.
 */
using System;
using System.Collections.Generic;

using BxPPSDataSets;
using BxPPSLocalization;

using BxLibCore;
using BxPPS_DAL;
using BxDALInterfaces;
using BxDALforADONET;
using BxPPSDALModules;
using ValmeTor.BusinessObjectFramework;

namespace ValmeTor.BusinessServiceFramework.MRP
{
	/// <summary>
	/// Abstract base for one resource type (myResourceType); subclasses supply freeing and
	/// feature-limit handling. An instance is stateful: the cache, the pending-change lists and the
	/// date bounds are shared by every method, so loading must come before any take, merge or
	/// lookup.
	/// </summary>
	public abstract class ResourceCapacitySegmentManagerBase
	{
		protected BxPPSIDICore myApplication;

		// KEY: SKey(resourceType, resourceCode, day), KEY: code
		protected BxDictionary<string, BxDictionary<string, CapacitySegment>> myResCapSegmentsByResourceAndDay;
		// KEY: SKey(resourceType, resourceCode, day), KEY: code
		protected BxDictionary<string, BxDictionary<string, BxPPSDataSet.ResourceAllocationRow>> myUnavailableAllocationsByResourceAndDay;

		/// <summary>
		/// Pending changes for CommitChangesIntoDatabase. Modified is kept free of duplicates
		/// through IndexOf checks, while Added and Deleted are appended without checks. A segment
		/// can sit in Added and Modified at once; MergeReplaceDaySegments does this when it links
		/// new day ends.
		/// </summary>
		protected List<CapacitySegment> myResCapSegmentsModified;
		protected List<CapacitySegment> myResCapSegmentsAdded;
		protected List<CapacitySegment> myResCapSegmentsDeleted;

		protected List<string> myNotLoadedCapacitySegmentChanges;
		protected bool myHandleNotLoadedSegments;

		/// <summary>
		/// Supplies the Code and Name for every segment that CreateFromResCapSeg builds, so it must
		/// return a value unique among loaded segments.
		/// </summary>
		public delegate string GetNextSequenceCallback();
		protected GetNextSequenceCallback GetNextSequence;

		/// <summary>
		/// Requested day range, dates only. TakeFromFreeCapacitySegment and
		/// MergeSegmentsWithNeighboursIfPossible reject segments whose start day is outside it, and
		/// GetResourceSegmentsForDays clamps to it.
		/// </summary>
		protected DateTime myFromDay;
		protected DateTime myToDay;

		/// <summary>
		/// Range after ExtendDatesToOnePreviousOrNextSegment; SeekScanForPrevOrNextSegmentExtended
		/// stops searching for neighbours at these bounds.
		/// </summary>
		protected DateTime myFromDayExtended;
		protected DateTime myToDayExtended;

		/// <summary>
		/// Range reported back by LoadResourceCapacitySegments; for work centers it follows the
		/// extended range, for other types it stays the requested one.
		/// </summary>
		protected DateTime myBaseFromDay;
		protected DateTime myBaseToDay;

		protected BxPPSDataSet.VVOperationResourceTypeEnum myResourceType;

		/// <summary>
		/// The one-argument overload further down calls this with a new, empty
		/// unavailable-allocation table.
		/// </summary>
		public abstract void FreeCapacitySegmentsForAllocation(BxPPSDataSet.ResourceAllocationRow alloc, BxPPSDataSet.ResourceAllocationDataTable unavailableAllocations);
		public abstract void AddToFreeCapacitySegment(CapacitySegment notFreeSegment, decimal amount);
		public abstract void FeatureLimitSplitSegments(BxPPSBSMRP.FeatureLimitGroup fgroupTemp);
		public abstract void FeatureLimitMergeSegments(BxPPSBSMRP.FeatureLimitGroup fgroupTemp);

		public BxPPSIDICore App
		{
			get { return myApplication; }
		}

		#region myResCapSegsByResAndDay
		/// <summary>
		/// Builds the cache key as day, numeric resource type and resource code joined by '#', with
		/// the day formatted yyyy-MM-dd; the time of day is dropped, so every segment starting on
		/// the same calendar day for a resource shares one key.
		/// </summary>
		public static string SKey(BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string resourceCode, DateTime day)
		{
			return String.Join("#", new String[] { day.ToString("yyyy-MM-dd"), BxPPSDataSet.VVOperationResourceType.ToInt(resourceType).ToString(), resourceCode });
		}
		#endregion myResCapSegsByResAndDay

		#region myResCapSegsModifiedAddedDeleted

		#endregion
		/// <summary>
		/// Sets the method for generating temporary codes (/names)
		/// </summary>
		/// <param name="nextSequenceMethod"></param>
		public void SetNextSequenceMethod(GetNextSequenceCallback nextSequenceMethod)
		{
			// Replacing the default lets callers generate codes without one backend round trip per
			// new segment.
			GetNextSequence = nextSequenceMethod;
		}

		/// <summary>
		/// DEFAULT Methods uses backend service which requires connection to backend
		/// and these do not perform well..
		/// </summary>
		/// <returns></returns>
		protected string _DefaultGetNextSequenceMethod()
		{
			// One service call per generated segment code.
			return myApplication.ServiceManager.GetNextSequence();
		}

		/// <summary>
		/// Same as the four-argument constructor with no source manager, so the cache starts empty.
		/// </summary>
		public ResourceCapacitySegmentManagerBase(BxPPSIDICore application, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, bool handleNotLoadedSegments)
			: this(application, resourceType, handleNotLoadedSegments, null) { }

		/// <summary>
		/// Filled by MergeReplaceDaySegments with new day ends that found no loaded neighbour;
		/// RepairFirstLastChains clears their outer links and NeedMoreFirstAndLastChaining reports
		/// whether either list has entries.
		/// </summary>
		protected List<CapacitySegment> mySegmentsNeedingFirstChaining = new List<CapacitySegment>();
		protected List<CapacitySegment> mySegmentsNeedingLastChaining = new List<CapacitySegment>();

		/// <summary>
		/// Sets the resource type and the default code generator and builds empty collections. When
		/// a source manager is given, its cache is deep-copied over the empty one and its
		/// myFromDay/myToDay are copied, so takes are allowed in the same range as the source.
		/// </summary>
		public ResourceCapacitySegmentManagerBase(BxPPSIDICore application, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, bool handleNotLoadedSegments, ResourceCapacitySegmentManagerWithAmount sourceCapSegManager)
		{
			myHandleNotLoadedSegments = handleNotLoadedSegments;
			myResourceType = resourceType;
			myApplication = application;
			GetNextSequence = _DefaultGetNextSequenceMethod;
			// Must run before the clone assignment below, which replaces the map created here.
			InitArrays();

			if (sourceCapSegManager != null)
			{
				// Replace WC CapSegs from the generic one
				myResCapSegmentsByResourceAndDay = sourceCapSegManager.CloneResCapSegmentsByResourceAndDay();
				sourceCapSegManager.GetFromDayAndToDay(out myFromDay, out myToDay);
			}
		}

		protected void InitArrays()
		{
			// Keys compare ordinally ignoring case, so resource codes that differ only in letter
			// case share a day entry.
			myResCapSegmentsByResourceAndDay = new BxDictionary<string, BxDictionary<string, CapacitySegment>>(StringComparer.OrdinalIgnoreCase);
			myResCapSegmentsAdded = new List<CapacitySegment>();
			myResCapSegmentsDeleted = new List<CapacitySegment>();
			myResCapSegmentsModified = new List<CapacitySegment>();

			myNotLoadedCapacitySegmentChanges = new List<string>();
		}

		/// <summary>
		/// Copies every segment with the copy constructor, so edits on the clone do not change the
		/// source's segment objects. Day keys and segment codes are kept, while the outer map gets
		/// BxCoreUtility's comparer.
		/// </summary>
		public virtual BxDictionary<string, BxDictionary<string, CapacitySegment>> CloneResCapSegmentsByResourceAndDay()
		{
			BxDictionary<string, BxDictionary<string, CapacitySegment>> clone = new BxDictionary<string, BxDictionary<string, CapacitySegment>>(BxCoreUtility.DictionaryEqualityComparer);
			foreach (string dayKey in myResCapSegmentsByResourceAndDay.Keys)
			{
				clone.Add(dayKey, new BxDictionary<string, CapacitySegment>());
				BxDictionary<string, CapacitySegment> daySegments = myResCapSegmentsByResourceAndDay[dayKey];
				foreach (string code in daySegments.Keys)
				{
					CapacitySegment seg = new CapacitySegment(daySegments[code]);
					clone[dayKey].Add(code, seg);
				}
			}
			return clone;
		}

		/// <summary>
		/// Regenerates capacity for the listed resources from newShiftDataSet and merges it day by
		/// day into the stored segments. An empty list returns an empty report with no error. With
		/// isTest the merge still runs in memory and the report is filled, but nothing is written.
		/// When any day ends in a merge error, nothing is committed and the in-memory edits stay in
		/// the cache and change lists.
		/// </summary>
		public virtual void ChangeShiftPlanAdvanced(List<string> resourceCodes, bool isTest, out BxPPSDataSet.ShiftChangeReportDataTable shiftChangeResults, out bool hasError, BxPPSDataSet newShiftDataSet, int year)
		{
			if (resourceCodes.Count == 0)
			{
				shiftChangeResults = BxPPSDataSet.Me.NewShiftChangeReportDataTable();
				hasError = false;
				return;
			}

			BxPPSDataSet.IResourceDataTable resourceTable;
			// The table type decides which typed rows ImportRow accepts; an unsupported resource
			// type throws before anything is loaded.
			switch (myResourceType)
			{
				case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
					resourceTable = BxPPSDataSet.Me.NewWorkCenterDataTable();
					break;
				case BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResource:
					resourceTable = BxPPSDataSet.Me.NewEmpResourceDataTable();
					break;
				case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
					resourceTable = BxPPSDataSet.Me.NewToolDataTable();
					break;
				case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
					resourceTable = BxPPSDataSet.Me.NewConstraintDataTable();
					break;
				default:
					throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(myResourceType.ToString()));
			}

			// Starts at today's date, so past days are never compared or replaced.
			DateTime fromDate = App.GetDateTimeNow().Date;
			DateTime toDate = BxCoreUtility.NULL_Date;
			foreach (string resourceCode in resourceCodes)
			{
				BxPPSDataSet.IResourceRow newResourceRow;
				switch (myResourceType)
				{
					case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
						newResourceRow = newShiftDataSet.WorkCenter.FindRowByCode(resourceCode);
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResource:
						newResourceRow = newShiftDataSet.EmpResource.FindRowByCode(resourceCode);
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
						newResourceRow = newShiftDataSet.Tool.FindRowByCode(resourceCode);
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
						newResourceRow = newShiftDataSet.Constraint.FindRowByCode(resourceCode);
						break;
					default:
						throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(myResourceType.ToString()));
				}
				if (newResourceRow == null)
					throw new Exception("Cannot find resource row: " + resourceCode);
				((System.Data.DataTable)resourceTable).ImportRow((System.Data.DataRow)newResourceRow);
				// Keeps the latest LastCapacityDate over all resources; the first resource
				// replaces the null start value.
				if (BxCoreUtility.IsNullDate(toDate) || toDate < newResourceRow.LastCapacityDate)
					toDate = newResourceRow.LastCapacityDate;
			}

			// When a year is given, the window is clamped to that year: from moves up to Jan 1 if
			// today is earlier, to moves back to Dec 31 (Jan 1 of the next year minus one day),
			// and an inverted window collapses to the single day fromDate.
			if (!BxCoreUtility.IsNullInt(year))
			{
				if (fromDate.Year < year)
					fromDate = new DateTime(year, 1, 1);
				if (toDate.Year > year)
					toDate = new DateTime(year + 1, 1, 1).AddDays(-1);
				if (fromDate > toDate)
					toDate = fromDate;
			}

			List<BxPPSResourceIdentifier> resourceIdentifiers = new List<BxPPSResourceIdentifier>();
			foreach (BxPPSDataSet.IResourceRow row in resourceTable.Rows)
				resourceIdentifiers.Add(new BxPPSResourceIdentifier(myResourceType, row.Code));

			// Loads one day past toDate; a null toDate is passed on unchanged.
			LoadResourceCapacitySegments(resourceIdentifiers, fromDate, toDate != BxCoreUtility.NULL_Date ? toDate.AddDays(1) : toDate);

			shiftChangeResults = BxPPSDataSet.Me.NewShiftChangeReportDataTable();
			hasError = false;

			foreach (BxPPSDataSet.IResourceRow resourceRow in resourceTable.Rows)
			{
				// The generation window is the overlap of the loaded extended range and
				// fromDate..toDate. The generator may widen it through the ref arguments, and the
				// widened bounds are written back into fromDate/toDate, which later resources in
				// the loop then start from.
				DateTime minLoadDate = myFromDayExtended < fromDate ? fromDate : myFromDayExtended;
				DateTime maxLoadDate = myToDayExtended > toDate ? toDate : myToDayExtended;
				BxDictionary<string, BxDictionary<string, CapacitySegment>> newResCapSegs = ChangeShift_GenerateNewCapacitySegmentsIntoMemoryUsingDataset(resourceRow, ref minLoadDate, ref maxLoadDate, newShiftDataSet);
				if (!BxCoreUtility.IsNullDate(minLoadDate) && minLoadDate < fromDate)
					fromDate = minLoadDate;
				if (!BxCoreUtility.IsNullDate(maxLoadDate) && maxLoadDate > toDate)
					toDate = maxLoadDate;
				// Without new segments both capacity dates become the null date.
				resourceRow.FirstCapacityDate = newResCapSegs.Count > 0 ? fromDate : BxCoreUtility.NULL_Date;
				resourceRow.LastCapacityDate = newResCapSegs.Count > 0 ? toDate : BxCoreUtility.NULL_Date;

				// Every day from fromDate through the resource's new LastCapacityDate gets a
				// status and a report row, including unchanged days.
				for (DateTime day = fromDate; day <= resourceRow.LastCapacityDate; day = day.AddDays(1))
				{
					ShiftChangeDayStatus status = new ShiftChangeDayStatus(day, resourceRow.Code, resourceRow.ResourceType);
					// onlyTest is false, so MergeReplaceDaySegments edits the cache even in a test
					// run; isTest only prevents the commit further down.
					ChangeShift_MergeShiftPlanChange(newResCapSegs, resourceRow.Code, day, status, false);
					if (status.Status != ShiftChangeStatusEnum.OK || status.MergeStatus == ShiftChangeMergeStatusEnum.Merged)
						myApplication.DebugWriteLine(status.ToString());
					// Only a merge error blocks the commit; an Error status caused by an
					// allocation that no longer fits is reported but does not set hasError.
					if (status.MergeStatus == ShiftChangeMergeStatusEnum.Error)
						hasError = true;
					status.AddToDataTable(shiftChangeResults);
				}
			}

			// Chain repair runs only for error-free runs, after every day has been merged, so a
			// day merged later can still link a queued end first.
			if (!hasError && NeedMoreFirstAndLastChaining())
				RepairFirstLastChains();

			if (hasError)
				return;

			if (!isTest)
			{
				// Commits before re-reading so the query below sees the new segment rows.
				CommitChangesIntoDatabase();
				foreach (BxPPSDataSet.IResourceRow resourceRow in resourceTable.Rows)
				{
					BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> resourceCodesByType = new BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>();
					List<string> codes = new List<string>();
					codes.Add(resourceRow.Code);
					resourceCodesByType.Add(myResourceType, codes);
					// Null bounds query every date for this one resource; the first and last
					// capacity dates become the smallest and largest DateFrom found.
					BxPPSDataSet.ResourceCapacitySegmentDataTable segments = App.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiers(App.DBConnectionParams, resourceCodesByType, BxCoreUtility.NULL_Date, BxCoreUtility.NULL_Date, true);
					DateTime firstDate = DateTime.MaxValue;
					DateTime lastDate = DateTime.MinValue;
					foreach (BxPPSDataSet.ResourceCapacitySegmentRow segmentRow in segments)
					{
						if (firstDate > segmentRow.DateFrom)
							firstDate = segmentRow.DateFrom;
						if (lastDate < segmentRow.DateFrom)
							lastDate = segmentRow.DateFrom;
					}
					// The sentinels survive only when the resource has no rows, in which case the
					// dates set earlier in this method are kept.
					if (firstDate < DateTime.MaxValue)
						resourceRow.FirstCapacityDate = firstDate;
					if (lastDate > DateTime.MinValue)
						resourceRow.LastCapacityDate = lastDate;
				}
				App.BLLModulesManager.GetBLLModule().ResourceUpdate(App.DBConnectionParams, myResourceType, resourceTable, null, null, null);
			}
		}

		/// <summary>
		/// Replaces every segment of one resource-day with newDay. The old day is unhooked from its
		/// outside neighbours, all of its segments go to the deleted list, and the used ones are
		/// remembered. newDay is installed and marked added, its ends are linked to the nearest
		/// loaded segments on other days or queued for repair, and each remembered span is taken
		/// again in the new day. An allocated span with no matching new segment throws after the
		/// cache has already been changed.
		/// </summary>
		protected void MergeReplaceDaySegments(string resourceCode, DateTime date, BxDictionary<string, CapacitySegment> newDay, ShiftChangeDayStatus status)
		{
			string sKey = SKey(myResourceType, resourceCode, date);
			List<CapacitySegment> allocatedSegments = new List<CapacitySegment>();

			if (myResCapSegmentsByResourceAndDay.ContainsKey(sKey) && myResCapSegmentsByResourceAndDay[sKey] != null)
			{
				CapacitySegment prevOutsideSeg = null;
				CapacitySegment nextOutsideSeg = null;
				CapacitySegment firstSeg, lastSeg;
				FindFirstAndLastSegmentInDay(myResCapSegmentsByResourceAndDay[sKey], out firstSeg, out lastSeg);
				// Only the day's earliest and latest segments, by FromDateTime, carry links that
				// leave the day.
				if (firstSeg != null && !BxCoreUtility.IsEmpty(firstSeg.PrevCode))
					prevOutsideSeg = GetExactCapacitySegmentByDayAndCode(firstSeg.ResourceCodeTrans, firstSeg.PrevSegmentDate, firstSeg.PrevCode);
				if (lastSeg != null && !BxCoreUtility.IsEmpty(lastSeg.NextCode))
					nextOutsideSeg = GetExactCapacitySegmentByDayAndCode(firstSeg.ResourceCodeTrans, lastSeg.NextSegmentDate, lastSeg.NextCode);

				// Both outside neighbours lose their link into the removed day. When both exist
				// they are joined to each other, and that link is later replaced when the new day
				// is linked in below.
				if (prevOutsideSeg != null)
				{
					prevOutsideSeg.NextCode = null;
					prevOutsideSeg.NextSegmentDate = BxCoreUtility.NULL_Date;
					FlagSegmentAsModified(prevOutsideSeg);
				}
				if (nextOutsideSeg != null)
				{
					nextOutsideSeg.PrevCode = null;
					nextOutsideSeg.PrevSegmentDate = BxCoreUtility.NULL_Date;
					FlagSegmentAsModified(nextOutsideSeg);
				}
				if (nextOutsideSeg != null && prevOutsideSeg != null)
				{
					LinkSegmentsPrevToNext(prevOutsideSeg, nextOutsideSeg);
					FlagSegmentAsModified(prevOutsideSeg);
					FlagSegmentAsModified(nextOutsideSeg);
				}

				foreach (CapacitySegment oldSeg in myResCapSegmentsByResourceAndDay[sKey].Values)
				{
					myResCapSegmentsDeleted.Add(oldSeg);
					// For amount-based types a segment with any used amount (Amount below
					// MaxAmount) counts as allocated, not only a non-free one.
					if (!oldSeg.IsFree || (myResourceType != BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter && oldSeg.Amount < oldSeg.MaxAmount))
						allocatedSegments.Add(oldSeg);
				}
				// A null entry stands for a day with no segments; the scanners treat it like an
				// empty day.
				myResCapSegmentsByResourceAndDay[sKey] = null;
			}

			myResCapSegmentsByResourceAndDay[sKey] = newDay;
			if (myResCapSegmentsByResourceAndDay[sKey] != null)
			{
				foreach (CapacitySegment addedSeg in myResCapSegmentsByResourceAndDay[sKey].Values)
					myResCapSegmentsAdded.Add(addedSeg);

				CapacitySegment firstNewSeg, lastNewSeg;
				FindFirstAndLastSegmentInDay(myResCapSegmentsByResourceAndDay[sKey], out firstNewSeg, out lastNewSeg);
				// The scans skip days that are empty or not in the cache and stop at the extended
				// load bounds, returning null there.
				CapacitySegment prevSeg = SeekScanForPrevOrNextSegmentExtended(resourceCode, date, false);
				CapacitySegment nextSeg = SeekScanForPrevOrNextSegmentExtended(resourceCode, date, true);

				// A new end with no neighbour keeps whatever link the generator gave it until
				// RepairFirstLastChains clears it.
				if (prevSeg != null)
				{
					LinkSegmentsPrevToNext(prevSeg, firstNewSeg);
					FlagSegmentAsModified(prevSeg);
					FlagSegmentAsModified(firstNewSeg);
				}
				else
					mySegmentsNeedingFirstChaining.Add(firstNewSeg);

				if (nextSeg != null)
				{
					LinkSegmentsPrevToNext(lastNewSeg, nextSeg);
					FlagSegmentAsModified(lastNewSeg);
					FlagSegmentAsModified(nextSeg);
				}
				else
					mySegmentsNeedingLastChaining.Add(lastNewSeg);
			}

			foreach (CapacitySegment allocatedSeg in allocatedSegments)
			{
				// The old span must start inside a new segment with the same overtime flag; when
				// newDay is null no segment is found and the method throws.
				CapacitySegment targetSeg = FindSegmentInDayIncludingTime(allocatedSeg.FromDateTime, myResCapSegmentsByResourceAndDay[sKey], allocatedSeg.IsOverTime);
				if (targetSeg == null)
					throw new Exception("Cannot reallocate segment! " + allocatedSeg.FromDateTime);
				List<CapacitySegment> takenSegments = new List<CapacitySegment>();
				// Amount-based types take the span again with the amount that was in use, negated.
				// Example: MaxAmount 3 and Amount 1 give a delta of -2, so 2 units stay in use in
				// the new segment. Work centers take the whole span.
				if (myResourceType != BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
					ChangeAmountFromCapacitySegment(targetSeg, allocatedSeg.FromDateTime, allocatedSeg.ToDateTime, takenSegments, -(allocatedSeg.MaxAmount - allocatedSeg.Amount));
				else
					TakeFromFreeCapacitySegment(targetSeg, allocatedSeg.FromDateTime, allocatedSeg.ToDateTime, takenSegments);
				// Carries the allocation type, allocation code and free flag from the replaced
				// segment onto each new piece.
				foreach (CapacitySegment takenSeg in takenSegments)
					takenSeg.CopyAllocationDataFromObsoleteSegment(allocatedSeg);
			}

			// Reached only on success; an exception leaves MergeStatus to the caller's handler.
			status.MergeStatus = ShiftChangeMergeStatusEnum.Merged;
		}

		public enum ShiftChangeMergeStatusEnum { None = 0, Unchanged, Merged, Error };

		/// <summary>
		/// If OldSeg.Productive.TotalSeconds < NewSeg.Productive.TotalSeconds, then 'Longer'
		/// </summary>
		public enum ShiftFitEnum { Same, Shorter, Longer };

		public enum ShiftChangeStatusEnum { OK, Error, Warning };

		/// <summary>
		/// Holds the comparison and merge result for one resource and day; Status is derived from
		/// the fields on each read.
		/// </summary>
		public class ShiftChangeDayStatus
		{
			/// <summary>
			/// Static and shared by every status object, so report row codes keep counting up
			/// across reports and managers in the same process.
			/// </summary>
			protected static int TempCodeHack = 1;
			public string ResourceCode;
			public DateTime Day;

			public ShiftFitEnum ProductiveFits;
			public ShiftFitEnum OvertimeFits;

			/// <summary>
			/// Differences (new minus old, in seconds) for reporting.
			/// </summary>
			public decimal ProductiveDurationDelta;
			public decimal OvertimeDurationDelta;

			public bool HasAllocation;
			public bool AllocationFits;

			public BxPPSDataSet.VVOperationResourceTypeEnum ResourceType;

			/// <summary>
			/// Error has priority: an allocation that does not fit or a failed merge outranks any
			/// Shorter warning, and Longer is reported as OK.
			/// </summary>
			public ShiftChangeStatusEnum Status
			{
				get
				{
					if (HasAllocation && !AllocationFits)
						return ShiftChangeStatusEnum.Error;
					if (MergeStatus == ShiftChangeMergeStatusEnum.Error)
						return ShiftChangeStatusEnum.Error;
					if ((ProductiveFits == ShiftFitEnum.Shorter) || (OvertimeFits == ShiftFitEnum.Shorter))
						return ShiftChangeStatusEnum.Warning;
					else
						return ShiftChangeStatusEnum.OK;
				}
			}
			public ShiftChangeMergeStatusEnum MergeStatus;
			public string MergeMessage;

			/// <summary>
			/// Starts as a day with no allocation, everything fitting and no merge attempted.
			/// </summary>
			public ShiftChangeDayStatus(DateTime day, string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
			{
				Day = day.Date;
				ProductiveFits = ShiftFitEnum.Same;
				OvertimeFits = ShiftFitEnum.Same;
				HasAllocation = false;
				AllocationFits = true;
				MergeStatus = ShiftChangeMergeStatusEnum.None;
				MergeMessage = null;
				ResourceCode = resourceCode;
				ProductiveDurationDelta = OvertimeDurationDelta = 0;
				ResourceType = resourceType;
			}

			public override string ToString()
			{
				string s = Day.ToString("yyyy-MM-dd")
					+ ", ProductiveFits=" + ProductiveFits.ToString()
					+ ", OvertimeFits=" + OvertimeFits.ToString()
					+ ", HasAllocation=" + HasAllocation.ToString()
					+ ", AllocationFits=" + AllocationFits.ToString()
					+ ", Status=" + Status.ToString()
					+ ", MergeStatus=" + MergeStatus.ToString();
				return s;
			}

			/// <summary>
			/// Converts the second-based deltas to hours, so 5400 seconds become 1.5. The change
			/// type is New unless the merge failed.
			/// </summary>
			internal void AddToDataTable(BxPPSDataSet.ShiftChangeReportDataTable shiftChangeResults)
			{
				BxPPSDataSet.ShiftChangeReportRow row = shiftChangeResults.NewShiftChangeReportRow();
				row.Code = row.Name = (TempCodeHack++).ToString();
				row.DayTrans = Day;
				row.WorkCenterTrans = ResourceCode;
				row.ProductiveHoursDeltaTrans = this.ProductiveDurationDelta / 3600;
				row.OvertimeHoursDeltaTrans = this.OvertimeDurationDelta / 3600;
				row.ChangeStatusTrans = BxPPSDataSet.VVShiftChangeStatusEnum.OK;
				if (this.Status == ShiftChangeStatusEnum.Warning) row.ChangeStatusTrans = BxPPSDataSet.VVShiftChangeStatusEnum.Warning;
				else if (this.Status == ShiftChangeStatusEnum.Error) row.ChangeStatusTrans = BxPPSDataSet.VVShiftChangeStatusEnum.Error;
				row.ChangeTypeTrans = BxPPSDataSet.VVShiftChangeTypeEnum.New;
				if (this.MergeStatus == ShiftChangeMergeStatusEnum.Error) row.ChangeTypeTrans = BxPPSDataSet.VVShiftChangeTypeEnum.Error;
				row.HasAllocationTrans = this.HasAllocation;
				row.MessageTrans = this.MergeMessage;
				row.ResourceTypeTrans = this.ResourceType;
				shiftChangeResults.AddShiftChangeReportRow(row);
			}
		}

		/// <summary>
		/// Copies the source segment, then gives the copy the new bounds, a duration in seconds,
		/// the free flag and allocation code, and a fresh code used as both Code and Name. The link
		/// codes are copied from the source, so callers must relink the copy. Example: 10:00 to
		/// 11:30 gives Duration 5400.
		/// </summary>
		private CapacitySegment CreateFromResCapSeg(CapacitySegment resCapSeg, DateTime fromDateTime, DateTime toDateTime, bool isFree, string resourceAllocationCode)
		{
			CapacitySegment capacitySegment = new CapacitySegment(resCapSeg);
			
			capacitySegment.FromDateTime = fromDateTime;
			capacitySegment.ToDateTime = toDateTime;
			capacitySegment.Duration = BxCoreUtility.DoubleToDecimal((toDateTime - fromDateTime).TotalSeconds);
			capacitySegment.IsFree = isFree;
			capacitySegment.ResourceAllocationCode = resourceAllocationCode;
			capacitySegment.Name = capacitySegment.Code = GetNextSequence();
			capacitySegment.NextSegmentDate = resCapSeg.NextSegmentDate;
			capacitySegment.PrevSegmentDate = resCapSeg.PrevSegmentDate;
			capacitySegment.ShiftCode = resCapSeg.ShiftCode;
			capacitySegment.Shift  = resCapSeg.Shift;
			capacitySegment.ShiftDay = resCapSeg.ShiftDay ;
			return capacitySegment;
		}

		/// <summary>
		/// Assumption: baseSegment, PrevCode/NextCode must be valid or exceptions will be raised (dev decision, not a user experience decisions).
		/// </summary>
		/// <param name="baseSegment"></param>
		/// <param name="direction"></param>
		/// <returns></returns>
		protected CapacitySegment SearchSiblingResourceCapacitySegment(CapacitySegment baseSegment, int direction)
		{
			if (direction == 1 && !BxCoreUtility.IsEmpty(baseSegment.NextCode))
			{
				string sKey = SKey(baseSegment.ResourceTypeEn, baseSegment.ResourceCodeTrans, baseSegment.NextSegmentDate);
				if (myResCapSegmentsByResourceAndDay[sKey].ContainsKey(baseSegment.NextCode))
				{
					return myResCapSegmentsByResourceAndDay[sKey][baseSegment.NextCode];
				}
				else
				{
					throw new Exception(L.ResCapSegErrorSegmentNotLoadedFormat(baseSegment.NextCode));
				}
			}
			else if (direction == -1 && !BxCoreUtility.IsEmpty(baseSegment.PrevCode))
			{
				string sKey = SKey(baseSegment.ResourceTypeEn, baseSegment.ResourceCodeTrans, baseSegment.PrevSegmentDate);
				if (myResCapSegmentsByResourceAndDay[sKey].ContainsKey(baseSegment.PrevCode))
				{
					return (myResCapSegmentsByResourceAndDay[sKey][baseSegment.PrevCode]);
				}
				else
				{
					throw new Exception(L.ResCapSegErrorSegmentNotLoadedFormat(baseSegment.PrevCode));

				}
			}

			return null;
		}

		/// <summary>
		/// Duration is in seconds and must be refreshed after any bound change, because
		/// CheckResourceSegmentValid requires an exact match.
		/// </summary>
		protected void RecalculateSegmentDuration(CapacitySegment resCapSeg)
		{
			resCapSeg.Duration = BxCoreUtility.DoubleToDecimal((resCapSeg.ToDateTime - resCapSeg.FromDateTime).TotalSeconds);
		}

		/// <summary>
		/// Writes both directions of a link. A null on either side clears the other segment's link.
		/// The stored neighbour date is the neighbour's start day, matching how SKey files
		/// segments.
		/// </summary>
		protected void LinkSegmentsPrevToNext(CapacitySegment prevSeg, CapacitySegment nextSeg)
		{
			if (prevSeg != null)
			{
				if (nextSeg != null)
				{
					prevSeg.NextCode = nextSeg.Code;
					prevSeg.NextSegmentDate = nextSeg.FromDateTime.Date;
				}
				else
				{
					prevSeg.NextCode = null;
					prevSeg.NextSegmentDate = BxCoreUtility.NULL_Date;
				}
			}
			if (nextSeg != null)
			{
				if (prevSeg != null)
				{
					nextSeg.PrevCode = prevSeg.Code;
					nextSeg.PrevSegmentDate = prevSeg.FromDateTime.Date;
				}
				else
				{
					nextSeg.PrevCode = null;
					nextSeg.PrevSegmentDate = BxCoreUtility.NULL_Date;
				}
			}
		}

		/// <summary>
		/// XAF Available Segment:    Ex: 8:00 - 12:00
		/// X         Take Segment:    Ex: 8:00 - 12:00
		/// R            ReSegment:    Ex: 8:00 - 12:00
		/// 
		/// We might need to create 0-3 new segments.  0-2 to split the available segment, and 1 to split the taken segment.
		/// </summary>
		/// <param name="resCapSeg"></param>
		/// <param name="fromDateTime"></param>
		/// <param name="toDateTime"></param>
		protected virtual void TakeFromFreeCapacitySegment(CapacitySegment resCapSeg, DateTime fromDateTime, DateTime toDateTime, List<CapacitySegment> takenSegments, bool needMoreAlloc)
		{
			if (resCapSeg.FromDateTime.Date < myFromDay.Date || resCapSeg.FromDateTime.Date > myToDay.Date)
				throw NewInvalidTakeException(resCapSeg, fromDateTime, toDateTime);
			// Seconds are dropped from both times, so 9:14:59 becomes 9:14, matching the
			// hour:minute precision segments are stored with.
			fromDateTime = new DateTime(fromDateTime.Year, fromDateTime.Month, fromDateTime.Day, fromDateTime.Hour, fromDateTime.Minute, 0);
			toDateTime = new DateTime(toDateTime.Year, toDateTime.Month, toDateTime.Day, toDateTime.Hour, toDateTime.Minute, 0);
			if (resCapSeg.FromDateTime < fromDateTime)
			{
				if (resCapSeg.ToDateTime > toDateTime)
				{
					// Resize/Clip original segment to end at FromTime, create two new segments one for take part
					// and one that was remainder.
					//          original_____
					//          XXXXXXXXXXXXXXX[r1____][t1____][r2____]
					CapacitySegment r1 = CreateFromResCapSeg(resCapSeg, fromDateTime, toDateTime, false, "");
					// Built before the original is clipped, so the remainder reaches the original
					// end and keeps its free flag and allocation code.
					CapacitySegment r2 = CreateFromResCapSeg(resCapSeg, toDateTime, resCapSeg.ToDateTime, resCapSeg.IsFree, resCapSeg.ResourceAllocationCode);
					// Read before relinking, because afterwards NextCode points at the new piece.
					CapacitySegment cap1 = SearchSiblingResourceCapacitySegment(resCapSeg, 1);

					resCapSeg.ToDateTime = fromDateTime;
					RecalculateSegmentDuration(resCapSeg);

					// Resulting chain: original, then taken piece, then remainder, then the old
					// next segment.
					LinkSegmentsPrevToNext(resCapSeg, r1);
					LinkSegmentsPrevToNext(r1, r2);
					LinkSegmentsPrevToNext(r2, cap1);

					if (cap1 != null)
					{
						if (myResCapSegmentsModified.IndexOf(cap1) == -1)
							myResCapSegmentsModified.Add(cap1);
					}

					if (myResCapSegmentsModified.IndexOf(resCapSeg) == -1)
						myResCapSegmentsModified.Add(resCapSeg);

					myResCapSegmentsAdded.Add(r1);
					myResCapSegmentsAdded.Add(r2);

					// New pieces are filed under their own start day and must be in the cache
					// before validation, which looks up link targets there.
					AddToCache(r1);
					AddToCache(r2);
					CheckResourceSegmentValid(r1);
					CheckResourceSegmentValid(r2);
					CheckResourceSegmentValid(resCapSeg);
					takenSegments.Add(r1);
				}
				else if (resCapSeg.ToDateTime == toDateTime)
				{
					//      original_____  original_____
					//		XXXXXXXXXXXXXXXX[r1____][t1____]
					CapacitySegment r1 = CreateFromResCapSeg(resCapSeg, fromDateTime, toDateTime, false, "");
					CapacitySegment cap1 = SearchSiblingResourceCapacitySegment(resCapSeg, 1);

					resCapSeg.ToDateTime = fromDateTime;
					RecalculateSegmentDuration(resCapSeg);

					LinkSegmentsPrevToNext(resCapSeg, r1);
					LinkSegmentsPrevToNext(r1, cap1);

					if (cap1 != null)
					{
						if (myResCapSegmentsModified.IndexOf(cap1) == -1)
							myResCapSegmentsModified.Add(cap1);
					}

					if (myResCapSegmentsModified.IndexOf(resCapSeg) == -1)
						myResCapSegmentsModified.Add(resCapSeg);

					myResCapSegmentsAdded.Add(r1);

					AddToCache(r1);
					CheckResourceSegmentValid(r1);
					CheckResourceSegmentValid(resCapSeg);
					CheckResourceSegmentValid(cap1);
					takenSegments.Add(r1);
				}
				else throw NewInvalidTakeException(resCapSeg, fromDateTime, toDateTime);
			}//resCapSeg.FromTime < fromTime
			else if (resCapSeg.FromDateTime == fromDateTime)
			{
				if (resCapSeg.ToDateTime == toDateTime)
				{
					//original_____ original_____ original_____        EXACT CASE!
					//          XXXXXXXXXXXXXXXXXXXXXXXXX[t1____]
					resCapSeg.IsFree = false;
					if(myResCapSegmentsModified.IndexOf(resCapSeg) == -1)
						myResCapSegmentsModified.Add(resCapSeg);
					CheckResourceSegmentValid(resCapSeg);
					takenSegments.Add(resCapSeg);
				}
				else if (resCapSeg.ToDateTime > toDateTime)
				{
					// The remainder takes over the original free flag and allocation code before
					// the original is marked taken.
					CapacitySegment r1 = CreateFromResCapSeg(resCapSeg, toDateTime, resCapSeg.ToDateTime, resCapSeg.IsFree, resCapSeg.ResourceAllocationCode);
					CapacitySegment cap1 = SearchSiblingResourceCapacitySegment(resCapSeg, 1);

					resCapSeg.IsFree = false;
					resCapSeg.ToDateTime = toDateTime;
					RecalculateSegmentDuration(resCapSeg);

					LinkSegmentsPrevToNext(resCapSeg, r1);
					LinkSegmentsPrevToNext(r1, cap1);

					if (cap1 != null)
					{
						if (myResCapSegmentsModified.IndexOf(cap1) == -1)
							myResCapSegmentsModified.Add(cap1);
					}

					if (myResCapSegmentsModified.IndexOf(resCapSeg) == -1)
						myResCapSegmentsModified.Add(resCapSeg);

					myResCapSegmentsAdded.Add(r1);

					AddToCache(r1);
					CheckResourceSegmentValid(r1);
					CheckResourceSegmentValid(resCapSeg);
					takenSegments.Add(resCapSeg);
				}
				else throw NewInvalidTakeException(resCapSeg, fromDateTime, toDateTime);
			}//resCapSeg.FromTime == fromTime
			else throw NewInvalidTakeException(resCapSeg, fromDateTime, toDateTime);
		}

		/// <summary>
		/// Two segments can merge when free, overtime and productive flags, productive ratio and
		/// shift code agree, and the later one starts on the day the earlier one ends. An end at
		/// exactly 00:00 counts as the previous day, so 22:00 to 00:00 still pairs with a segment
		/// on that earlier day. Whether the times touch is checked by the caller.
		/// </summary>
		protected virtual bool IsMergeable(CapacitySegment testSegment, CapacitySegment otherSegment)
		{
			if ((testSegment.IsFree == otherSegment.IsFree)
					&& (testSegment.IsOverTime == otherSegment.IsOverTime)
					&& (testSegment.IsProductive == otherSegment.IsProductive)
					&& (testSegment.ProductiveRatio == otherSegment.ProductiveRatio)
					&& (testSegment.ShiftCode == otherSegment.ShiftCode))
				if ((testSegment.FromDateTime > otherSegment.FromDateTime
					&& (otherSegment.FromDateTime.Date == testSegment.ToDateTime.Date
						|| (otherSegment.FromDateTime.Date == testSegment.ToDateTime.Date.AddDays(-1) && (testSegment.ToDateTime.Hour == 0 && testSegment.ToDateTime.Minute == 0))))
					|| (testSegment.FromDateTime < otherSegment.FromDateTime && (otherSegment.ToDateTime.Date == testSegment.FromDateTime.Date || (otherSegment.ToDateTime.Date == testSegment.FromDateTime.Date.AddDays(1) && (otherSegment.ToDateTime.Hour == 0 && otherSegment.ToDateTime.Minute == 0)))))
					return true;
			return false;
		}


		/// <summary>
		/// Need this method because Contain(A from time, B of comparison) returns true if A is == B, AND A is == toTime.
		/// </summary>
		/// <param name="resCapSeg"></param>
		/// <param name="fromDateTime"></param>
		/// <returns></returns>
		protected bool SegmentContainsDateTime(CapacitySegment seg, DateTime fromDateTime)
		{
			// Half-open interval: 8:00 to 12:00 contains 8:00 but not 12:00.
			return ((seg.FromDateTime <= fromDateTime && fromDateTime < seg.ToDateTime));
		}

		/// <summary>
		/// Get segments for WC/EmplRes/Tool/Cst, for days
		/// </summary>
		/// <param name="resourceIdentifiers"></param>
		/// <param name="date"></param>
		/// <returns></returns>
		public virtual List<CapacitySegment> GetResourceSegmentsForDays(List<BxPPSResourceIdentifier> resourceIdentifiers, DateTime fromDay, DateTime toDay, bool includeOvertime, bool isForward)
		{
			return GetResourceSegmentsForDays(resourceIdentifiers, fromDay, toDay, includeOvertime, isForward, true);
		}

		/// <summary>
		/// Walks each resource, then each day from fromDay to toDay, appending the segments of
		/// every cached day. The range is clamped to the loaded myFromDay..myToDay, so the result
		/// can be empty. When sorting, each day is ordered on its own, by start ascending or by end
		/// descending, so days stay in ascending order even when isForward is false.
		/// </summary>
		public virtual List<CapacitySegment> GetResourceSegmentsForDays(List<BxPPSResourceIdentifier> resourceIdentifiers, DateTime fromDay, DateTime toDay, bool includeOvertime, bool isForward, bool sort)
		{
			#region Check Params
			// Checked before clamping: a null start or a start day after the end day throws.
			if (fromDay == BxCoreUtility.NULL_Date || fromDay.Date > toDay.Date)
			{
				throw new Exception(BxPPSLocalization.L.ResCapSeg_InvalidDateParameter);
			}
			if (fromDay < myFromDay)
				fromDay = myFromDay;
			if (toDay > myToDay)
				toDay = myToDay;
			fromDay = fromDay.Date;
			toDay = toDay.Date;
			#endregion Check Params

			List<CapacitySegment> resCapSegments = new List<CapacitySegment>();//Segments filtered for available times.

			foreach (BxPPSResourceIdentifier ri in resourceIdentifiers)
			{
				DateTime fromTime = fromDay;
				while (fromTime <= toDay)
				{
					string resCapSegmentSKey = SKey(ri.ResourceType, ri.ResourceCode, fromTime);
					BxDictionary<string, CapacitySegment> resCapSegmentsByResourceAndDayForSkey;
					if (myResCapSegmentsByResourceAndDay.TryGetValue(resCapSegmentSKey, out resCapSegmentsByResourceAndDayForSkey))
					{
						resCapSegments.AddRange(
							sort ? SortDictionary(resCapSegmentsByResourceAndDayForSkey, isForward, includeOvertime) : DictionaryToList(resCapSegmentsByResourceAndDayForSkey, includeOvertime)
							);
					}
					fromTime = fromTime.AddDays(1);
				}//foreach DateTime
			}//foreach resource identifier

			return resCapSegments;
		}

		/// <summary>
		/// Defaults: overtime excluded, forward, sorted.
		/// </summary>
		public virtual List<CapacitySegment> GetResourceSegmentsForDays(List<BxPPSResourceIdentifier> resourceIdentifiers, DateTime fromDay, DateTime toDay)
		{
			return GetResourceSegmentsForDays(resourceIdentifiers, fromDay, toDay, false);
		}

		public virtual List<CapacitySegment> GetResourceSegmentsForDays(List<BxPPSResourceIdentifier> resourceIdentifiers, DateTime fromDay, DateTime toDay, bool includeOvertime)
		{
			return GetResourceSegmentsForDays(resourceIdentifiers, fromDay, toDay, includeOvertime, true);
		}

		/// <summary>
		/// The sorters hold no state, so one shared instance of each serves every call.
		/// </summary>
		private static SegmentsSorterForward theSegmentsSorterForward2 = new SegmentsSorterForward();
		private static SegmentsSorterBackward theSegmentsSorterBackward2 = new SegmentsSorterBackward();
		protected List<CapacitySegment> SortDictionary(BxDictionary<string, CapacitySegment> resCapSegmentsByResourceAndDayForSkey, bool isForward)
		{
			// This overload keeps overtime segments.
			return SortDictionary(resCapSegmentsByResourceAndDayForSkey, isForward, true);
		}

		protected List<CapacitySegment> SortDictionary(BxDictionary<string, CapacitySegment> resCapSegmentsByResourceAndDayForSkey, bool isForward, bool includeOvertime)
		{
			List<CapacitySegment> resCapSegments = DictionaryToList(resCapSegmentsByResourceAndDayForSkey, includeOvertime);
			if (isForward)
				resCapSegments.Sort(theSegmentsSorterForward2);
			else
				resCapSegments.Sort(theSegmentsSorterBackward2);
			return resCapSegments;
		}

		protected List<CapacitySegment> DictionaryToList(BxDictionary<string, CapacitySegment> resCapSegmentsByResourceAndDayForSkey, bool includeOvertime)
		{
			// Copies the values so sorting or filtering never touches the cached day.
			List<CapacitySegment> resCapSegments = new List<CapacitySegment>(resCapSegmentsByResourceAndDayForSkey.Values);
			if (!includeOvertime)
				resCapSegments = resCapSegments.FindAll(
					delegate(CapacitySegment seg) { return (!seg.IsOverTime); });
			return resCapSegments;
		}

        public virtual bool IsDeletedSegment(CapacitySegment seg)
        {
            // CapacitySegment does not override Equals, so this is an identity search through the
            // list.
            bool isDeleted = myResCapSegmentsDeleted.Contains(seg);

            return isDeleted;
        }

		/// <summary>
		/// Returns false for an unloaded day instead of throwing, unlike
		/// SearchSiblingResourceCapacitySegment.
		/// </summary>
		protected bool CheckIfNextOrPrevSegmentExists(CapacitySegment baseSegment, string checkCode, DateTime checkDate)
		{
			string sKey = SKey(baseSegment.ResourceTypeEn, baseSegment.ResourceCodeTrans, checkDate);
			if (!myResCapSegmentsByResourceAndDay.ContainsKey(sKey))
				return false;
			else if (myResCapSegmentsByResourceAndDay[sKey].ContainsKey(checkCode))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Same checks as CheckResourceSegmentValid except the previous-link lookup.
		/// </summary>
		protected void CheckResourceSegmentValidPartialCheck(CapacitySegment resCapSeg)
		{
			CheckResourceSegmentValidBase(resCapSeg, true);
		}

		protected void CheckResourceSegmentValid(CapacitySegment resCapSeg)
		{
			CheckResourceSegmentValidBase(resCapSeg, false);
		}

		/// <summary>
		/// Null is accepted. The method throws when the end is before the start, the duration is
		/// negative or differs from the span in seconds, or a link target is missing from the
		/// cache. An Amount outside 0..MaxAmount is only logged and reset to MaxAmount, and that
		/// assignment passes through the Amount setter with its unavailable-amount bookkeeping. The
		/// amount check is skipped when MaxAmount is empty.
		/// </summary>
		protected void CheckResourceSegmentValidBase(CapacitySegment resCapSeg, bool partialCheck)
		{
			if (resCapSeg == null)
				return;
			if (resCapSeg.ToDateTime < resCapSeg.FromDateTime)
				throw new Exception(L.InvalidResourceSegmentToTimeLessThanFromFormat(resCapSeg.ToString()));
			if (resCapSeg.Duration < 0)
				throw new Exception(L.DurationIsNegativeForResourceSegment);
			if (resCapSeg.Duration != BxCoreUtility.DoubleToDecimal((resCapSeg.ToDateTime - resCapSeg.FromDateTime).TotalSeconds))
				throw new Exception(L.DurationIsBadForResourceSegment);
			if (!BxCoreUtility.IsEmpty(resCapSeg.NextCode))
			{
				if (!CheckIfNextOrPrevSegmentExists(resCapSeg, resCapSeg.NextCode, resCapSeg.NextSegmentDate))
					throw new Exception(L.CannotFindNextSegmentFormat(resCapSeg.Code, resCapSeg.NextCode));
			}
			if (!partialCheck)
			{
				if (!BxCoreUtility.IsEmpty(resCapSeg.PrevCode))
				{
					if (!CheckIfNextOrPrevSegmentExists(resCapSeg, resCapSeg.PrevCode, resCapSeg.PrevSegmentDate))
						throw new Exception(L.CannotFindPrevSegmentFormat(resCapSeg.Code, resCapSeg.PrevCode));
				}
			}
			if (!BxCoreUtility.IsEmpty(resCapSeg.MaxAmount) && (resCapSeg.Amount < 0 || resCapSeg.Amount > resCapSeg.MaxAmount))
			{
				BxCoreUtility.DebugWriteLine(L.InvalidAmountValueFormat(resCapSeg.Amount) + " Capacity Code: " + resCapSeg.Code);
				resCapSeg.Amount = resCapSeg.MaxAmount;
			}
		}

		/// <summary>
		/// Builds the exception without throwing it; callers write throw themselves.
		/// </summary>
		protected Exception NewInvalidTakeException(CapacitySegment resCapSeg, DateTime fromDateTime, DateTime toDateTime)
		{
			string message = L.InvalidAllocationOfResourceCapacitySegmentAllocationTimeFromToSegmentCodeSegmentTimeFromToFormat(fromDateTime.ToString(), toDateTime.ToString(), resCapSeg.Code, resCapSeg.FromDateTime.ToString(), resCapSeg.ToDateTime.ToString());
			return new Exception(message);
		}

		protected Exception NewInvalidTakeException(string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, DateTime fromDateTime, DateTime toDateTime)
		{
			string message = L.CouldNotFindSegmentsForAllocationFormat(resourceCode, resourceType.ToString(), fromDateTime.ToString(), toDateTime.ToString());
			return new Exception(message);
		}

		/// <summary>
		/// Absorbs the previous and next segments when they are mergeable and touch exactly.
		/// Absorbed segments go to the deleted list but stay in the cache until
		/// DeleteDeletedSegments runs. Example: free 8:00-9:00, then this 9:00-10:00, then free
		/// 10:00-11:00, all mergeable, give one segment 8:00-11:00.
		/// </summary>
		public void MergeSegmentsWithNeighboursIfPossible(CapacitySegment notFreeSegment)
		{
			if (notFreeSegment.FromDateTime.Date < myFromDay.Date || notFreeSegment.FromDateTime.Date > myToDay.Date)
				throw new Exception(L.ResCapSeg_InvalidAddToFreeCapacityDate);
			// Both neighbours are read before either merge changes the links.
			CapacitySegment prevSeg = SearchSiblingResourceCapacitySegment(notFreeSegment, -1);
			CapacitySegment nextSeg = SearchSiblingResourceCapacitySegment(notFreeSegment, 1);

			if (prevSeg != null && IsMergeable(notFreeSegment, prevSeg) && prevSeg.ToDateTime == notFreeSegment.FromDateTime)
			{
				notFreeSegment.FromDateTime = prevSeg.FromDateTime;
				RecalculateSegmentDuration(notFreeSegment);
				// The segment before the absorbed one is linked straight to this segment, so the
				// chain skips the deleted one.
				CapacitySegment prevPrevSeg = SearchSiblingResourceCapacitySegment(prevSeg, -1);
				LinkSegmentsPrevToNext(prevPrevSeg, notFreeSegment);
				if (prevPrevSeg != null)
					if (myResCapSegmentsModified.IndexOf(prevPrevSeg) == -1)
						myResCapSegmentsModified.Add(prevPrevSeg);
				myResCapSegmentsDeleted.Add(prevSeg);
				CheckResourceSegmentValid(notFreeSegment);
				CheckResourceSegmentValidPartialCheck(prevPrevSeg);
			}

			if (nextSeg != null && IsMergeable(notFreeSegment, nextSeg) && nextSeg.FromDateTime == notFreeSegment.ToDateTime)
			{
				notFreeSegment.ToDateTime = nextSeg.ToDateTime;
				RecalculateSegmentDuration(notFreeSegment);
				CapacitySegment nextNextSeg = SearchSiblingResourceCapacitySegment(nextSeg, 1);
				LinkSegmentsPrevToNext(notFreeSegment, nextNextSeg);
				if (nextNextSeg != null)
					if (myResCapSegmentsModified.IndexOf(nextNextSeg) == -1)
						myResCapSegmentsModified.Add(nextNextSeg);
				myResCapSegmentsDeleted.Add(nextSeg);
				CheckResourceSegmentValid(notFreeSegment);
				CheckResourceSegmentValidPartialCheck(nextNextSeg);
			}

			if (myResCapSegmentsModified.IndexOf(notFreeSegment) == -1)
				myResCapSegmentsModified.Add(notFreeSegment);
		}

		public void ChangeAmountFromCapacitySegment(CapacitySegment resCapSeg, DateTime fromDateTime, DateTime toDateTime, List<CapacitySegment> takenSegments, decimal deltaAmount)
		{
			ChangeAmountFromCapacitySegment(resCapSeg, fromDateTime, toDateTime, takenSegments, deltaAmount, true);
		}

		/// <summary>
		/// Finds the segment again by resource and time through the string overload; the passed
		/// segment only supplies its resource code and type. That overload splits out exactly one
		/// piece, whose Amount is then shifted by deltaAmount and whose stored free flag becomes
		/// Amount &gt; 0. Example: Amount 3 with delta -2 leaves 1, still free. The piece is then
		/// merged with its neighbours unless doMerge is false.
		/// </summary>
		public void ChangeAmountFromCapacitySegment(CapacitySegment resCapSeg, DateTime fromDateTime, DateTime toDateTime, List<CapacitySegment> takenSegments, decimal deltaAmount, bool doMerge)
		{
			List<CapacitySegment> splitSegments = new List<CapacitySegment>();
			TakeFromFreeCapacitySegment(resCapSeg.ResourceCodeTrans, resCapSeg.ResourceTypeEn, fromDateTime, toDateTime, splitSegments, false);
			if (splitSegments.Count != 1)
				throw new Exception("Shouldn't happen");
			CapacitySegment changedSeg = splitSegments[0];
			changedSeg.Amount += deltaAmount;
			changedSeg.IsFree = changedSeg.Amount > 0;
			CheckResourceSegmentValid(changedSeg);
			if (doMerge)
				MergeSegmentsWithNeighboursIfPossible(changedSeg);
			takenSegments.Add(changedSeg);
		}

		public void TakeFromFreeCapacitySegment(CapacitySegment resCapSeg, DateTime fromDateTime, DateTime toDateTime, List<CapacitySegment> takenSegments)
		{
			TakeFromFreeCapacitySegment(resCapSeg, fromDateTime, toDateTime, takenSegments, true);
		}

		public void TakeFromFreeCapacitySegment(string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, DateTime fromDateTime, DateTime toDateTime, List<CapacitySegment> takenSegments)
		{
			TakeFromFreeCapacitySegment(resourceCode, resourceType, fromDateTime, toDateTime, takenSegments, true);
		}

		/// <summary>
		/// Finds the cached segment that holds the span by walking the start day's segments in
		/// dictionary order, collecting the one containing fromDateTime and any segments that
		/// follow on without a gap until toDateTime is reached. The day must be loaded, there must
		/// be no gap, and exactly one segment may be collected, else it throws. Example: segments
		/// 8:00-10:00 and 10:00-12:00 with a take of 9:00-11:00 collect two and throw.
		/// </summary>
		public void TakeFromFreeCapacitySegment(string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, DateTime fromDateTime, DateTime toDateTime, List<CapacitySegment> takenSegments, bool needMoreAlloc)
		{
			string sKey = SKey(resourceType, resourceCode, fromDateTime);
			if (!myResCapSegmentsByResourceAndDay.ContainsKey(sKey))
				throw NewInvalidTakeException(resourceCode, resourceType, fromDateTime, toDateTime);

			List<CapacitySegment> segmentsToTake = new List<CapacitySegment>();
			DateTime lastToDateTime = DateTime.MinValue;
			foreach (CapacitySegment seg in myResCapSegmentsByResourceAndDay[sKey].Values)
			{
				// Segments ending at or before the start of the take cannot hold any of it.
				if (seg.ToDateTime <= fromDateTime)
					continue;
				if (seg.FromDateTime <= fromDateTime || (lastToDateTime != DateTime.MinValue && seg.FromDateTime == lastToDateTime))
				{
					// Compares the segment end with toDateTime by date, then by hour and minute;
					// ending earlier means more segments are needed, otherwise this one covers the
					// end and the walk stops.
					if (seg.ToDateTime.Date < toDateTime.Date
						|| (seg.ToDateTime.Date == toDateTime.Date && new BxTime(seg.ToDateTime.Hour, seg.ToDateTime.Minute).CompareTo(new BxTime(toDateTime.Hour, toDateTime.Minute)) == -1))
					{
						lastToDateTime = seg.ToDateTime;
						segmentsToTake.Add(seg);
					}
					else
					{
						segmentsToTake.Add(seg);
						break;
					}
				}
				else if (lastToDateTime != DateTime.MinValue && seg.FromDateTime > lastToDateTime)
				{
					throw NewInvalidTakeException(resourceCode, resourceType, fromDateTime, toDateTime);
				}
			}

			if (segmentsToTake.Count != 1)
				throw NewInvalidTakeException(resourceCode, resourceType, fromDateTime, toDateTime);

			foreach (CapacitySegment seg in segmentsToTake)
			{
				// The span is clipped to the segment bounds before the split.
				TakeFromFreeCapacitySegment(seg, fromDateTime > seg.FromDateTime ? fromDateTime : seg.FromDateTime, toDateTime < seg.ToDateTime ? toDateTime : seg.ToDateTime, takenSegments, needMoreAlloc);
			}
		}

		/// <summary>
		/// Matches on the Code field by linear scan, using this manager's resource type; an
		/// unloaded or null day returns null.
		/// </summary>
		protected CapacitySegment GetExactCapacitySegmentByDayAndCode(string resourceCode, DateTime date, string code)
		{
			string sKey = SKey(myResourceType, resourceCode, date);
			if (myResCapSegmentsByResourceAndDay.ContainsKey(sKey) && myResCapSegmentsByResourceAndDay[sKey] != null)
			{
				foreach (CapacitySegment seg in myResCapSegmentsByResourceAndDay[sKey].Values)
				{
					if (seg.Code == code)
						return seg;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a segment to the modified list once, comparing by reference.
		/// </summary>
		protected void FlagSegmentAsModified(CapacitySegment seg)
		{
			if (myResCapSegmentsModified.IndexOf(seg) == -1)
				myResCapSegmentsModified.Add(seg);
		}

		public virtual void GetFromDayAndToDay(out DateTime fromDay, out DateTime toDay)
		{
			fromDay = myFromDay;
			toDay = myToDay;
		}

		public virtual void CommitChangesIntoDatabase()
		{
			CommitChangesIntoDatabase(null);
		}

		/// <summary>
		/// Writes the pending changes, inside tx when one is given. Added segments are written
		/// twice, first as Added rows without link codes and then as Modified rows with them.
		/// Modified segments are written with links, and deleted ones are written as Modified rows
		/// without links and again into the delete table with links. The three lists are cleared
		/// only after the write returns; the cache is left as it is.
		/// </summary>
		public virtual void CommitChangesIntoDatabase(BxIADONETTransaction tx)
		{
			BxPPSDataSet.ResourceCapacitySegmentDataTable updateTable = BxPPSDataSet.Me.NewResourceCapacitySegmentDataTable();
			// The same code appears in several rows of this table, so its primary key constraint
			// is turned off.
			BxCoreUtility.DisablePKConstraint(updateTable);
			BxPPSDataSet.ResourceCapacitySegmentDataTable deleteTable = BxPPSDataSet.Me.NewResourceCapacitySegmentDataTable();

			foreach (CapacitySegment seg in myResCapSegmentsAdded)
				seg.AddToDataTable(updateTable, System.Data.DataRowState.Added, false);
			foreach (CapacitySegment seg in myResCapSegmentsAdded)
				seg.AddToDataTable(updateTable, System.Data.DataRowState.Modified, true);
			foreach (CapacitySegment seg in myResCapSegmentsModified)
				seg.AddToDataTable(updateTable, System.Data.DataRowState.Modified, true);
			foreach (CapacitySegment seg in myResCapSegmentsDeleted)
				seg.AddToDataTable(updateTable, System.Data.DataRowState.Modified, false);
			foreach (CapacitySegment seg in myResCapSegmentsDeleted)
				seg.AddToDataTable(deleteTable, System.Data.DataRowState.Deleted, true);

			if (tx != null)
				myApplication.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentUpdateAndDeleteInner(tx, updateTable, deleteTable);
			else
				myApplication.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentUpdateAndDelete(myApplication.DBConnectionParams, updateTable, deleteTable);

			myResCapSegmentsAdded.Clear();
			myResCapSegmentsModified.Clear();
			myResCapSegmentsDeleted.Clear();
		}

		public void FreeCapacitySegmentsForAllocation(BxPPSDataSet.ResourceAllocationRow alloc)
		{
			FreeCapacitySegmentsForAllocation(alloc, BxPPSDataSet.Me.NewResourceAllocationDataTable());
		}

		/// <summary>
		/// Removes every segment on the deleted list from the cache; it must run before
		/// CommitChangesIntoDatabase clears that list.
		/// </summary>
		protected virtual void DeleteDeletedSegments()
		{
			foreach (CapacitySegment seg in myResCapSegmentsDeleted)
			{
				DeleteFromCache(seg);
			}
		}

		/// <summary>
		/// Uses the segment's own start-day key; a segment that is not cached is ignored.
		/// </summary>
		protected void DeleteFromCache(CapacitySegment resCapSegment)
		{
			string sKey = resCapSegment.SKey();
			BxDictionary<string, CapacitySegment> daySegments;
			if (myResCapSegmentsByResourceAndDay.TryGetValue(sKey, out daySegments) && daySegments.ContainsKey(resCapSegment.Code))
			{
				daySegments.Remove(resCapSegment.Code);
			}
		}

		public virtual CapacitySegmentBaseDateInterval LoadResourceCapacitySegments(List<BxPPSResourceIdentifier> resourceIdentifiers, DateTime fromDay, DateTime toDay)
		{
			return LoadResourceCapacitySegments(resourceIdentifiers, fromDay, toDay, null);
		}

		/// <summary>
		/// Sets all date bounds to the requested days, throws on an empty identifier list and keeps
		/// only identifiers of this manager's type. If none match, it returns the interval without
		/// querying and the cache stays as it was. Otherwise every row of the widened query is
		/// cached, and codes already cached keep their existing in-memory object and its edits.
		/// </summary>
		public virtual CapacitySegmentBaseDateInterval LoadResourceCapacitySegments(List<BxPPSResourceIdentifier> resourceIdentifiers, DateTime fromDay, DateTime toDay, BxIADONETTransaction tx)
		{
			myFromDay = fromDay.Date;
			myToDay = toDay.Date;
			myFromDayExtended = myFromDay;
			myToDayExtended = myToDay;

			if (resourceIdentifiers.Count == 0)
				throw new Exception(L.ListOfResourceIdentifiersIsEmpty);

			// Used only to tell whether any identifier matched.
			List<string> resourceCodes = new List<string>();
			BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> resourceCodesByType = new BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>();
			resourceCodesByType.Add(myResourceType, new List<string>());
			foreach (BxPPSResourceIdentifier ri in resourceIdentifiers)
			{
				if (myResourceType == ri.ResourceType)
				{
					resourceCodes.Add(ri.ResourceCode);
					resourceCodesByType[myResourceType].Add(ri.ResourceCode);
				}
			}

			myBaseFromDay = fromDay.Date;
			myBaseToDay = toDay.Date;
			CapacitySegmentBaseDateInterval interval = new CapacitySegmentBaseDateInterval();
			interval.FromDate = myBaseFromDay;
			interval.ToDate = myBaseToDay;

			if (resourceCodes.Count == 0)
				return interval;

			BxPPSDataSet.ResourceCapacitySegmentDataTable table;
			if (tx != null)
				table = myApplication.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiersInner(tx, resourceCodesByType, fromDay, toDay, false);
			else
				table = myApplication.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiers(myApplication.DBConnectionParams, resourceCodesByType, fromDay, toDay, false);

			// Each call widens the range to the link dates found in the current table and queries
			// again; the second call also reaches the neighbours of rows brought in by the first.
			ExtendDatesToOnePreviousOrNextSegment(ref table, resourceCodesByType, tx);
			ExtendDatesToOnePreviousOrNextSegment(ref table, resourceCodesByType, tx);

			foreach (BxPPSDataSet.ResourceCapacitySegmentRow row in table)
			{
				CapacitySegment seg = new CapacitySegment(row);
				AddToCache(seg);
			}

			interval.FromDate = myBaseFromDay;
			interval.ToDate = myBaseToDay;
			return interval;
		}

		/// <summary>
		/// Creates the day entry on demand; when the code is already present the cached object
		/// stays and the new one is dropped.
		/// </summary>
		protected virtual void AddToCache(CapacitySegment resCapSegment)
		{
			string sKey = resCapSegment.SKey();
			BxDictionary<string, CapacitySegment> daySegments = null;
			if (!myResCapSegmentsByResourceAndDay.TryGetValue(sKey, out daySegments))
			{
				daySegments = new BxDictionary<string, CapacitySegment>();
				myResCapSegmentsByResourceAndDay.Add(sKey, daySegments);
			}
			if (!daySegments.ContainsKey(resCapSegment.Code))
			{
				daySegments.Add(resCapSegment.Code, resCapSegment);
			}
		}

		protected virtual void ExtendDatesToOnePreviousOrNextSegment(ref BxPPSDataSet.ResourceCapacitySegmentDataTable table, BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> resourceCodesByType)
		{
			ExtendDatesToOnePreviousOrNextSegment(ref table, resourceCodesByType, null);
		}

		/// <summary>
		/// Takes the earliest previous-link date and the latest next-link date over the current
		/// rows, re-queries with that range and replaces the table. Work centers widen without
		/// limit and move the base range along. Other types only accept dates inside
		/// myBaseFromDay..myBaseToDay, which LoadResourceCapacitySegments sets to the requested
		/// range, so their range stays the requested one. Example for a work center: days 10..20
		/// loaded with a row on day 10 linking back to day 7 widen the start to day 7.
		/// </summary>
		protected virtual void ExtendDatesToOnePreviousOrNextSegment(ref BxPPSDataSet.ResourceCapacitySegmentDataTable table, BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> resourceCodesByType, BxIADONETTransaction tx)
		{
			DateTime fromDay = myFromDay;
			DateTime toDay = myToDay;
			foreach (BxPPSDataSet.ResourceCapacitySegmentRow row in table)
			{
				if (myResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
				{
					if (row.PrevSegmentDate.Date != BxCoreUtility.NULL_Date && row.PrevSegmentDate.Date < fromDay)
						fromDay = row.PrevSegmentDate.Date;
					if (row.NextSegmentDate != BxCoreUtility.NULL_Date && row.NextSegmentDate.Date > toDay)
						toDay = row.NextSegmentDate.Date;
				}
				else
				{
					if (row.PrevSegmentDate.Date != BxCoreUtility.NULL_Date && row.PrevSegmentDate.Date < fromDay.Date && row.PrevSegmentDate.Date >= myBaseFromDay.Date)
						fromDay = row.PrevSegmentDate.Date;
					if (row.NextSegmentDate.Date != BxCoreUtility.NULL_Date && row.NextSegmentDate.Date > toDay.Date && row.NextSegmentDate.Date <= myBaseToDay.Date)
						toDay = row.NextSegmentDate.Date;
				}
			}

			if (tx != null)
				table = myApplication.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiersInner(tx, resourceCodesByType, fromDay, toDay, false);
			else
				table = myApplication.BLLModulesManager.GetBLLModule().ResourceCapacitySegmentQueryByDateAndResourceTypeAndIdentifiers(myApplication.DBConnectionParams, resourceCodesByType, fromDay, toDay, false);

			myFromDayExtended = fromDay;
			myToDayExtended = toDay;
			if (myResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
			{
				myBaseFromDay = fromDay;
				myBaseToDay = toDay;
			}
		}

		/// <summary>
		/// Walks from the old start, jumping to the end of each new segment that contains the
		/// current time and has the same overtime flag; the first uncovered instant fails. Example:
		/// old 8:00-12:00 fits new 8:00-10:00 and 10:00-12:00, but not new 8:00-10:00 and
		/// 10:30-12:00. The new segments need not be free.
		/// </summary>
		protected bool ChangeShift_DoesSegmentFitInNew(CapacitySegment oldSeg, BxDictionary<string, CapacitySegment> newDay, bool isOvertime)
		{
			DateTime currFromTime = oldSeg.FromDateTime;
			while (currFromTime < oldSeg.ToDateTime)
			{
				CapacitySegment foundSeg = ChangeShift_FindSegmentIncludingTime(currFromTime, newDay, isOvertime);

				if (foundSeg == null)
					return false;

				currFromTime = foundSeg.ToDateTime;
			}
			return true;
		}

		/// <summary>
		/// A null or empty day counts as all free; for amount-based types any used amount makes the
		/// day not all free.
		/// </summary>
		protected bool ChangeShift_IsAllFree(BxDictionary<string, CapacitySegment> dday)
		{
			if (dday == null || dday.Count == 0)
				return true;
			foreach (CapacitySegment seg in dday.Values)
				if (!seg.IsFree
					|| (myResourceType != BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter && seg.Amount < seg.MaxAmount))
					return false;
			return true;
		}

		/// <summary>
		/// Find a CapSeg that contains fromTime
		/// </summary>
		/// <param name="currFromTime"></param>
		/// <param name="newDay"></param>
		/// <param name="isOvertime"></param>
		/// <returns></returns>
		protected CapacitySegment ChangeShift_FindSegmentIncludingTime(DateTime currFromTime, BxDictionary<string, CapacitySegment> newDay, bool isOvertime)
		{
			foreach (CapacitySegment seg in newDay.Values)
				if (seg.IsOverTime == isOvertime && seg.FromDateTime <= currFromTime && currFromTime < seg.ToDateTime)
					return seg;
			return null;
		}

		protected bool ChangeShift_IsEmpty(BxDictionary<string, CapacitySegment> dday)
		{
			if (dday == null || dday.Count == 0)
				return true;
			return false;
		}

		/// <summary>
		/// Find a CapSeg that contains fromTime
		/// </summary>
		/// <param name="currFromTime"></param>
		/// <param name="newDay"></param>
		/// <param name="isOvertime"></param>
		/// <returns></returns>
		protected CapacitySegment FindSegmentInDayIncludingTime(DateTime currFromTime, BxDictionary<string, CapacitySegment> newDay, bool isOvertime)
		{
			if (newDay == null)
				return null;
			foreach (CapacitySegment seg in newDay.Values)
				if (seg.IsOverTime == isOvertime && seg.FromDateTime <= currFromTime && currFromTime < seg.ToDateTime)
					return seg;
			return null;
		}

		/// <summary>
		/// Find Prev for ex: "X" for searching segment 
		/// <code>                Seg
		///  |0:00       X                 24:00|
		/// <code>
		/// </summary>
		/// <param name="newDay"></param>
		/// <returns></returns>
		protected CapacitySegment SeekScanForPrevOrNextSegmentExtended(string resourceCode, DateTime date, bool isForward)
		{
			while (true)
			{ // SEEK FOR NEXT/PREV DAY
				date = date.AddDays(isForward ? 1 : -1);
				if (isForward && date > this.myToDayExtended)
					return null;
				if (!isForward && date < this.myFromDayExtended)
					return null;
				string sKey = SKey(this.myResourceType, resourceCode, date);
				// An unloaded day falls through to the next loop pass just like an empty one.
				if (!myResCapSegmentsByResourceAndDay.ContainsKey(sKey))
				{ // NOT LOADED OUTSIDE
				}
				else
				{ // MATCHING
					if (myResCapSegmentsByResourceAndDay[sKey] == null || myResCapSegmentsByResourceAndDay[sKey].Count == 0)
					{ // EMPTY
						continue;
					}
					else
					{ // FOUND
						CapacitySegment firstSeg, lastSeg;
						FindFirstAndLastSegmentInDay(myResCapSegmentsByResourceAndDay[sKey], out firstSeg, out lastSeg);
						if (isForward && firstSeg != null)
							return firstSeg;
						if (!isForward && lastSeg != null)
							return lastSeg;
					}
				}
			}
		}

		/// <summary>
		/// First and last are chosen by FromDateTime; on equal starts the segment enumerated first
		/// wins, and a null or empty day yields two nulls.
		/// </summary>
		protected void FindFirstAndLastSegmentInDay(BxDictionary<string, CapacitySegment> newDay, out CapacitySegment firstSeg, out CapacitySegment lastSeg)
		{
			firstSeg = null;
			lastSeg = null;
			if (newDay == null || newDay.Values.Count == 0)
				return;
			foreach (CapacitySegment i in newDay.Values)
			{
				firstSeg = lastSeg = i;
				break;
			}
			foreach (CapacitySegment cap in newDay.Values)
			{
				if (cap.FromDateTime < firstSeg.FromDateTime)
					firstSeg = cap;
				if (cap.FromDateTime > lastSeg.FromDateTime)
					lastSeg = cap;
			}
		}

		internal bool NeedMoreFirstAndLastChaining()
		{
			if (mySegmentsNeedingFirstChaining != null && mySegmentsNeedingFirstChaining.Count > 0)
				return true;
			else if (mySegmentsNeedingLastChaining != null && mySegmentsNeedingLastChaining.Count > 0)
				return true;
			else return false;
		}

		/// Computes difference in duration for Productive and OVERTIME!
		///  
		/// IMPORANT NOTE: Assumes there is only 1 set of segments for a given day and same resource of same 'resourceType'
		protected void ChangeShift_CalculateDurationDifferences(BxDictionary<string, CapacitySegment> oldDay, BxDictionary<string, CapacitySegment> newDay, ShiftChangeDayStatus status)
		{
			status.ProductiveDurationDelta = 0;
			status.OvertimeDurationDelta = 0;
			decimal oldProductiveDuration1 = 0;
			decimal oldOvertimeProductiveDuration1 = 0;
			ChangeShift_CalculateDurations(oldDay, out oldProductiveDuration1, out oldOvertimeProductiveDuration1);
			decimal newProductiveDuration1 = 0;
			decimal newOvertimeProductiveDuration1 = 0;
			ChangeShift_CalculateDurations(newDay, out newProductiveDuration1, out newOvertimeProductiveDuration1);
			status.ProductiveDurationDelta = newProductiveDuration1 - oldProductiveDuration1;
			status.OvertimeDurationDelta = newOvertimeProductiveDuration1 - oldOvertimeProductiveDuration1;
		}

		/// Computes differences in duration for Productive and OVERTIME!
		/// IMPORANT NOTE: Assumes there is only 1 set of segments for a given day and same resource of same 'resourceType'
		protected void ChangeShift_CalculateDurations(BxDictionary<string, CapacitySegment> daySegments, out decimal normalProductiveDuration, out decimal overtimeProductiveDuration)
		{
			normalProductiveDuration = 0;
			overtimeProductiveDuration = 0;

			if (daySegments == null)
				return;

			foreach (CapacitySegment seg in daySegments.Values)
			{
				if (seg.IsProductive)
				{
					if (!seg.IsOverTime)
						normalProductiveDuration += seg.Duration;
					else
						//NOTE: OvertimeProductive is already productive
						overtimeProductiveDuration += seg.Duration;
				} // if seg.Productive
			} // foreach seg
		}

		/// <summary>
		/// Checks each productive old segment against the new day. An allocated one that does not
		/// fit clears AllocationFits, and a free one marks its category Shorter. Categories not
		/// marked Shorter then become Longer when their duration delta is positive, else Same, so
		/// the deltas must already be set. A null day on either side changes nothing.
		/// </summary>
		protected void ChangeShift_CompareDay_SegmentsFit(BxDictionary<string, CapacitySegment> oldDay, BxDictionary<string, CapacitySegment> newDay, ShiftChangeDayStatus status)
		{
			if (oldDay == null || newDay == null)
				return;
			foreach (CapacitySegment oldSeg in oldDay.Values)
			{
				if (!oldSeg.IsProductive)
					continue;
				bool doesFit = ChangeShift_DoesSegmentFitInNew(oldSeg, newDay, oldSeg.IsOverTime);
				if (!doesFit)
				{
					if (!oldSeg.IsFree)
						status.AllocationFits = false;
					else
					{
						if (!oldSeg.IsOverTime)
							status.ProductiveFits = ShiftFitEnum.Shorter;
						else
							status.OvertimeFits = ShiftFitEnum.Shorter;
					}
				}
			}
			if (status.ProductiveFits != ShiftFitEnum.Shorter)
			{
				status.ProductiveFits = ShiftFitEnum.Same;
				if (status.ProductiveDurationDelta > 0)
					status.ProductiveFits = ShiftFitEnum.Longer;
			}
			if (status.OvertimeFits != ShiftFitEnum.Shorter)
			{
				status.OvertimeFits = ShiftFitEnum.Same;
				if (status.OvertimeDurationDelta > 0)
					status.OvertimeFits = ShiftFitEnum.Longer;
			}
		}

        /// <summary>
        /// Looks up the old and new segments for one resource-day (missing entries become null),
        /// fills status through the comparison and, unless onlyTest, replaces the day.
        /// </summary>
        public virtual void ChangeShift_MergeShiftPlanChange(BxDictionary<string, BxDictionary<string, CapacitySegment>> newResCapSegsByResourceAndDay, string resourceCode, DateTime date, ShiftChangeDayStatus status, bool onlyTest)
		{
			/* FORM OF SEGMENT;
			 * Assume author of any statement that there are two Shifts, A & B, containing multiple segments.
			 *   A: Shift A has segments: |0:00-1:00A|6:00-7:00-break|1:00-6:00A|
			 *   B: Shift B has segments: |0:00-1:00B|6:00-7:00-break|1:00-2:00B|5:00-6:00B|
			 *   Day: For some resource (wc for sake of discussion), replace Shift A from 1:00-6:00A with Shift B segment (this segment plus break for-the-sake-of-argument)
			 */
			string sKey = ResourceCapacitySegmentManagerBase.SKey(this.myResourceType, resourceCode, date);

			BxDictionary<string, CapacitySegment> newDay = null;
			if (newResCapSegsByResourceAndDay.ContainsKey(sKey))
                newDay = newResCapSegsByResourceAndDay[sKey];

			BxDictionary<string, CapacitySegment> oldDay = null;
			if ((myResCapSegmentsByResourceAndDay).ContainsKey(sKey))
				oldDay = this.myResCapSegmentsByResourceAndDay[sKey];

			ChangeShift_CompareDay(oldDay, newDay, status);

			if (!onlyTest)
				ChangeShift_MergeDayIfNeeded(resourceCode, date, oldDay, newDay, status);
		}

		/// <summary>
		/// A replacement error is stored in the status instead of being thrown; cache edits made
		/// before the failure point are kept.
		/// </summary>
		protected void ChangeShift_MergeDayIfNeeded(string resourceCode, DateTime date, BxDictionary<string, CapacitySegment> oldDay, BxDictionary<string, CapacitySegment> newDay, ShiftChangeDayStatus status)
		{
			if (status.ProductiveFits == ShiftFitEnum.Same && status.OvertimeFits == ShiftFitEnum.Same)
			{
				status.MergeStatus = ShiftChangeMergeStatusEnum.Unchanged;
			}
			else
			{
				try
				{
					MergeReplaceDaySegments(resourceCode, date, newDay, status);
				}
				catch (Exception ex)
				{
					status.MergeStatus = ShiftChangeMergeStatusEnum.Error;
					status.MergeMessage = ex.Message;
					myApplication.DebugWriteLine(ex.ToString());
				}
			}
		}

		/// <summary>
		/// Sets HasAllocation, the duration deltas and the fit flags for one day. Both days empty
		/// give Same, an empty old day gives Longer, and an empty new day gives Shorter, which
		/// Status reports as a warning.
		/// </summary>
		protected void ChangeShift_CompareDay(BxDictionary<string, CapacitySegment> oldDay, BxDictionary<string, CapacitySegment> newDay, ShiftChangeDayStatus status)
		{
			bool oldIsEmpty = ChangeShift_IsEmpty(oldDay);
			bool newIsEmpty = ChangeShift_IsEmpty(newDay);
			bool oldIsAllFree = ChangeShift_IsAllFree(oldDay);
			if (!oldIsAllFree)
				status.HasAllocation = true;

			// Must come before ChangeShift_CompareDay_SegmentsFit, which reads the deltas to
			// choose between Same and Longer.
			ChangeShift_CalculateDurationDifferences(oldDay, newDay, status);

			if (oldIsEmpty)
			{
				if (newIsEmpty)
				{
					status.ProductiveFits = ShiftFitEnum.Same;
					status.OvertimeFits = ShiftFitEnum.Same;
				}
				else
				{
					status.ProductiveFits = ShiftFitEnum.Longer;
					status.OvertimeFits = ShiftFitEnum.Longer;
				}
			}
			else
			{
				if (newIsEmpty)
				{
					status.ProductiveFits = ShiftFitEnum.Shorter;
					status.OvertimeFits = ShiftFitEnum.Shorter;
				}
				else
				{
					ChangeShift_CompareDay_SegmentsFit(oldDay, newDay, status);
				}
			}

			// After this ProductiveFits is never Same, so ChangeShift_MergeDayIfNeeded sends every
			// compared day to MergeReplaceDaySegments.
			if (status.ProductiveFits == ShiftFitEnum.Same)
				status.ProductiveFits = ShiftFitEnum.Longer;
		}

		/// <summary>
		/// Chain ends that had no loaded neighbour get empty links. A segment outside
		/// myFromDay..myToDay throws, because its real neighbour could lie outside memory (a null
		/// myToDay loaded every later segment).
		/// </summary>
		protected virtual void RepairFirstLastChains()
		{
			foreach (CapacitySegment seg in mySegmentsNeedingLastChaining)
			{
				if (!BxCoreUtility.IsNullDate(myToDay) && seg.ToDateTime.Date > myToDay.Date)
					throw new Exception("SegNeedLastChaining is out of range: " + seg);
				seg.NextCode = "";
				seg.NextSegmentDate = BxCoreUtility.NULL_Date;
			}
			foreach (CapacitySegment seg in mySegmentsNeedingFirstChaining)
			{
				if (seg.FromDateTime.Date < myFromDay.Date)
					throw new Exception("SegNeedFirstChaining is out of range: " + seg);
				seg.PrevCode = "";
				seg.PrevSegmentDate = BxCoreUtility.NULL_Date;
			}
		}

		/// <summary>
		/// Runs the data-layer segment generator inside a transaction that is always rolled back,
		/// so only the returned table is used and nothing is stored. The generator can widen
		/// minLoadDate and maxLoadDate through ref. The rows are grouped into days keyed by SKey of
		/// their start, in the same layout as the cache.
		/// </summary>
		protected virtual BxDictionary<string, BxDictionary<string, CapacitySegment>> ChangeShift_GenerateNewCapacitySegmentsIntoMemoryUsingDataset(BxPPSDataSet.IResourceRow resRow, ref DateTime minLoadDate, ref DateTime maxLoadDate, BxPPSDataSet newShiftDataSet)
		{
			BxPPSDataSet.ResourceCapacitySegmentDataTable segmentTable = null;
			BxPPSDataSet.ResourceCapacitySegmentRow lastSegmentRow = null;
			BxPPSDataSet.ResourceCapacitySegmentRow previousSegmentRow = null;
			BxISequenceService sequenceService = myApplication.BLLModulesManager.GetSequenceService();
			string lastCode = null;

			using (BxPPSDALModule dalModule = BxPPS_DALModulesManager.Get(myApplication.DBConnectionParams).GetDALModule())
			{
				using (BxIADONETTransaction tx = new BxADONETTransaction(myApplication.DBConnectionParams, true))
				{
					try
					{
						dalModule.ResourceCapacitySegmentCreateCoreToDataTable(tx, resRow, ref minLoadDate, ref maxLoadDate, previousSegmentRow, sequenceService, ref segmentTable, ref lastSegmentRow, ref lastCode, newShiftDataSet);
					}
					finally
					{
						// Rolls back on success as well as on failure.
						tx.Rollback();
					}
				}
			}

			BxDictionary<string, BxDictionary<string, CapacitySegment>> newResCapSegs = new BxDictionary<string, BxDictionary<string, CapacitySegment>>();
			foreach (BxPPSDataSet.ResourceCapacitySegmentRow row in segmentTable)
			{
				CapacitySegment seg = new CapacitySegment(row);
				string sKey = SKey(myResourceType, seg.ResourceCodeTrans, seg.FromDateTime);
				BxDictionary<string, CapacitySegment> daySegments;
				if (!newResCapSegs.TryGetValue(sKey, out daySegments))
					newResCapSegs.Add(sKey, daySegments = new BxDictionary<string, CapacitySegment>());
				daySegments.Add(seg.Code, seg);
			}
			return newResCapSegs;
		}

		/// <summary>
		/// Splits out the span without merging, then sets each piece's stored free flag from its
		/// Amount.
		/// </summary>
		public void SplitSegmentForUnavailability(CapacitySegment resCapSeg, DateTime fromDateTime, DateTime toDateTime, decimal unavailableAmount)
		{
			List<CapacitySegment> takenSegments = new List<CapacitySegment>();
			TakeFromFreeCapacitySegment(resCapSeg, fromDateTime, toDateTime, takenSegments, false);
			foreach (CapacitySegment seg in takenSegments)
			{
				seg.IsFree = seg.Amount > 0;
			}
		}

		/// <summary>
		/// Loads only this allocation's resource for its days and takes the overlap of the
		/// allocation with each segment, overtime included. Work centers mark each taken piece not
		/// free with the allocation code; other types only split. Changes are committed inside tx.
		/// Example: an allocation 9:00-14:00 over segments 8:00-12:00 and 13:00-17:00 takes
		/// 9:00-12:00 and 13:00-14:00.
		/// </summary>
		public void AllocateUnavailability(BxPPSDataSet.ResourceAllocationRow row, BxIADONETTransaction tx)
		{
			DateTime fromDateTime = BxCoreUtility.JoinDateTimeComposite(row.DateFrom, row.TimeFrom);
			DateTime toDateTime = BxCoreUtility.JoinDateTimeComposite(row.DateTo, row.TimeTo);
			List<BxPPSResourceIdentifier> resourceIdentifiers = new List<BxPPSResourceIdentifier>();
			resourceIdentifiers.Add(new BxPPSResourceIdentifier(row.ResourceType, row.ResourceCodeTrans));
			LoadResourceCapacitySegments(resourceIdentifiers, row.DateFrom.Date, row.DateTo.Date, tx);
			// The list is built before any split, so pieces created below are not visited again.
			List<CapacitySegment> segments = GetResourceSegmentsForDays(resourceIdentifiers, row.DateFrom.Date, row.DateTo.Date, true);
			foreach (CapacitySegment seg in segments)
			{
				if (seg.FromDateTime < toDateTime && fromDateTime < seg.ToDateTime)
				{
					DateTime takeFrom = seg.FromDateTime > fromDateTime ? seg.FromDateTime : fromDateTime;
					DateTime takeTo = seg.ToDateTime < toDateTime ? seg.ToDateTime : toDateTime;
					List<CapacitySegment> takenSegments = new List<CapacitySegment>();
					if (myResourceType != BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
						SplitSegmentForUnavailability(seg, takeFrom, takeTo, row.Amount);
					else
					{
						TakeFromFreeCapacitySegment(seg, takeFrom, takeTo, takenSegments);
						foreach (CapacitySegment takenSeg in takenSegments)
						{
							takenSeg.IsFree = false;
							takenSeg.ResourceAllocationCode = row.Code;
						}
					}
				}
			}
			CommitChangesIntoDatabase(tx);
		}

		/// <summary>
		/// Creates the allocation row first and then takes capacity with a new manager for the
		/// row's type, all in the caller's transaction. A fresh manager per call means no cache is
		/// shared between calls.
		/// </summary>
		public static void DoAddUnavailabilityInner(ValmeTor app, BxIADONETTransaction tx, BxPPSDataSet.ResourceAllocationRow allocationRow)
		{
			app.BLLModulesManager.GetBLLModule().ResourceAllocationCreateInner(tx, allocationRow);
			switch (allocationRow.ResourceType)
			{
				case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
					ResourceCapacitySegmentManager wcManager = new ResourceCapacitySegmentManager(app.DIApplication as BxPPSIDICore, false);
					wcManager.AllocateUnavailability(allocationRow, tx);
					break;
				case BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResource:
				case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
				case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
					ResourceCapacitySegmentManagerWithAmount amountManager = new ResourceCapacitySegmentManagerWithAmount(app.DIApplication as BxPPSIDICore, false, allocationRow.ResourceType);
					amountManager.AllocateUnavailability(allocationRow, tx);
					break;
				default:
					throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(allocationRow.ResourceType.ToString()));
			}
		}

		/// <summary>
		/// Commits on success; any failure rolls back both the allocation row and the segment
		/// changes and is rethrown wrapped.
		/// </summary>
		public static void DoAddUnavailability(ValmeTor app, BxPPSDataSet.ResourceAllocationRow allocationRow)
		{
			using (BxPPSDALModule dalModule = BxPPS_DALModulesManager.Get(app.DBConnectionParams).GetDALModule())
			{
				using (BxIADONETTransaction tx = app.BLLModulesManager.GetBLLModule().StartADONETTransaction(dalModule, app.DBConnectionParams))
				{
					try
					{
						DoAddUnavailabilityInner(app, tx, allocationRow);
						tx.Commit();
					}
					catch (Exception ex)
					{
						tx.Rollback();
						throw new Exception("Error in DoAddUnavailability", ex);
					}
				}
			}
		}

		/// <summary>
		/// Reads the allocation, releases its capacity through the manager's FreeUnavailability and
		/// only then deletes the row. The manager is chosen by the resourceType argument, not by
		/// the row's type.
		/// </summary>
		public static void DoDeleteUnavailabilityInner(ValmeTor app, BxIADONETTransaction tx, string allocationCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
		{
			BxPPSDataSet.ResourceAllocationRow allocationRow = app.BLLModulesManager.GetBLLModule().ResourceAllocationGetByCodeInner(tx, allocationCode);
			switch (resourceType)
			{
				case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
					ResourceCapacitySegmentManager wcManager = new ResourceCapacitySegmentManager(app.DIApplication as BxPPSIDICore, false);
					wcManager.FreeUnavailability(allocationRow, tx);
					break;
				case BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResource:
				case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
				case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
					ResourceCapacitySegmentManagerWithAmount amountManager = new ResourceCapacitySegmentManagerWithAmount(app.DIApplication as BxPPSIDICore, false, resourceType);
					amountManager.FreeUnavailability(allocationRow, tx);
					break;
				default:
					throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(resourceType.ToString()));
			}
			app.BLLModulesManager.GetBLLModule().ResourceAllocationDeleteByCodesInner(tx, new string[] { allocationCode });
		}

		public static void DoDeleteUnavailability(ValmeTor app, string allocationCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
		{
			using (BxPPSDALModule dalModule = BxPPS_DALModulesManager.Get(app.DBConnectionParams).GetDALModule())
			{
				using (BxIADONETTransaction tx = app.BLLModulesManager.GetBLLModule().StartADONETTransaction(dalModule, app.DBConnectionParams))
				{
					try
					{
						DoDeleteUnavailabilityInner(app, tx, allocationCode, resourceType);
						tx.Commit();
					}
					catch (Exception ex)
					{
						tx.Rollback();
						throw new Exception("Error in DoDeleteUnavailability", ex);
					}
				}
			}
		}

		/// <summary>
		/// Deletion of the old allocation and creation of the new one share one transaction, so a
		/// failure in either leaves both as they were.
		/// </summary>
		public static void DoUpdateUnavailability(ValmeTor app, BxPPSDataSet.ResourceAllocationRow allocationRow, BxPPSDataSet.ResourceAllocationRow oldRow)
		{
			using (BxPPSDALModule dalModule = BxPPS_DALModulesManager.Get(app.DBConnectionParams).GetDALModule())
			{
				using (BxIADONETTransaction tx = app.BLLModulesManager.GetBLLModule().StartADONETTransaction(dalModule, app.DBConnectionParams))
				{
					try
					{
						DoDeleteUnavailabilityInner(app, tx, oldRow.Code, oldRow.ResourceType);
						DoAddUnavailabilityInner(app, tx, allocationRow);
						tx.Commit();
					}
					catch (Exception ex)
					{
						tx.Rollback();
						throw new Exception("Error in DoUpdateUnavailability", ex);
					}
				}
			}
		}

        /// <summary>
        /// Structured form of the SKey parts, ordered by date, then numeric type, then code
        /// ignoring case. Hash ignores the code, so keys for the same day and type collide but
        /// still compare unequal. GetHashCode is not overridden, so hashing by Hash goes through
        /// SKeyClassEqualityComparer.
        /// </summary>
        public class SKeyClass : IComparable<SKeyClass>, IEquatable<SKeyClass>
        {
            public BxPPSDataSet.VVOperationResourceTypeEnum ResourceType;
            public int ResourceTypeInt;
            public string ResourceCode;
            public DateTime Date;
			public string SKey;
			public int Hash;

            /// <summary>
            /// Converts the numeric type to the enum before delegating.
            /// </summary>
            public SKeyClass(int resourceType, string resourceCode, DateTime date)
                : this(BxPPSDataSet.VVOperationResourceType.ToEnum(resourceType)
					, resourceCode, date)
            {}

            public SKeyClass(BxPPSDataSet.VVOperationResourceTypeEnum resourceType, string resourceCode, DateTime date)
            {
                ResourceType = resourceType;
                ResourceCode = resourceCode;
                Date = date;
                ResourceTypeInt = (int)ResourceType;
				Hash = Date.GetHashCode() * 5 + ResourceTypeInt; // hashCode returns don't need to be unique
            }

            /// <summary>
            /// Sorts on Date(yyyy-mm-dd), ResourceType(int), ResourceCode
            /// </summary>
            /// <param name="other"></param>
            /// <returns></returns>
            public int CompareTo(SKeyClass other)
            {
                int c = this.Date.CompareTo(other.Date);
                if (c == 0)
                {
                    c = this.ResourceTypeInt.CompareTo(other.ResourceTypeInt);
                    if (c == 0)
                        c = System.String.Compare(this.ResourceCode, other.ResourceCode, true);
                }
                return c;
            }

            public bool Equals(SKeyClass other)
            {
                return Date.CompareTo(other.Date) == 0
                    && ResourceTypeInt.CompareTo(other.ResourceTypeInt) == 0
                    && System.String.Compare(ResourceCode, other.ResourceCode, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
            }
        }

		/// <summary>
		/// Same equality as SKeyClass.Equals, with the precomputed Hash for hashing.
		/// </summary>
		public class SKeyClassEqualityComparer : IEqualityComparer<SKeyClass>
		{
			public bool Equals(SKeyClass x, SKeyClass y)
			{
				return x.Date.CompareTo(y.Date) == 0
					&& x.ResourceTypeInt.CompareTo(y.ResourceTypeInt) == 0
					&& System.String.Compare(x.ResourceCode, y.ResourceCode, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
			}

			public int GetHashCode(SKeyClass obj)
			{
				return obj.Hash;
			}
		}

		/// <summary>
		/// Same ordering as SKeyClass.CompareTo.
		/// </summary>
		public class SKeyClassComparer : IComparer<SKeyClass>
		{
			public int Compare(SKeyClass x, SKeyClass y)
			{
				int c = x.Date.CompareTo(y.Date);
				if (c == 0)
				{
					c = x.ResourceTypeInt.CompareTo(y.ResourceTypeInt);
					if (c == 0)
						c = System.String.Compare(x.ResourceCode, y.ResourceCode, true);
				}
				return c;
			}
		}

        #region SegmentSorterForward2
		/// <summary>
		/// Orders by start time, earliest first.
		/// </summary>
		protected class SegmentsSorterForward : System.Collections.Generic.IComparer<CapacitySegment>
		{
			public virtual int Compare(CapacitySegment pair1, CapacitySegment pair2)
			{
				return pair1.FromDateTime.CompareTo(pair2.FromDateTime);
			}
		}
		#endregion SegmentSorterForward2

		#region SegmentsSorterBackward2
		/// <summary>
		/// Orders by end time, latest first.
		/// </summary>
		protected class SegmentsSorterBackward : System.Collections.Generic.IComparer<CapacitySegment>
		{
			public virtual int Compare(CapacitySegment pair1, CapacitySegment pair2)
			{
				return pair2.ToDateTime.CompareTo(pair1.ToDateTime);
			}
		}
		#endregion SegmentsSorterBackward2

		/// <summary>
		/// Day range returned by LoadResourceCapacitySegments.
		/// </summary>
		public class CapacitySegmentBaseDateInterval
		{
			public DateTime FromDate;
			public DateTime ToDate;
		}

		#region CapacitySegment
		/// <summary>
		/// In-memory form of one capacity segment row, with date and time joined into
		/// FromDateTime/ToDateTime and neighbours referenced by code plus start day. Amounts track
		/// unavailability in two parts, the amount not yet taken and the total, which AmountDB
		/// folds back into one stored value.
		/// </summary>
		public class CapacitySegment
		{
			public string Code;
			public DateTime FromDateTime;
			public DateTime ToDateTime;
			public decimal Duration;
			
			/// <summary>
			/// Read only for work centers; other types derive freedom from their amounts.
			/// </summary>
			protected bool myIsFree;

			public bool IsOverTime;
			public bool IsProductive;
			public bool IsUnlimited;
			public string Name;

			/// <summary>
			/// Work centers return the stored flag, amount-based types return AmountDB &gt; 0, and
			/// any other type throws. The setter always writes the stored flag.
			/// </summary>
			public bool IsFree
			{
				get
				{
					if (ResourceTypeEn == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
					{
						return myIsFree;
					}
					else if (ResourceTypeEn == BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResource
						|| ResourceTypeEn == BxPPSDataSet.VVOperationResourceTypeEnum.Tool
						|| ResourceTypeEn == BxPPSDataSet.VVOperationResourceTypeEnum.Constraint)
					{
						return this.AmountDB > 0.0M;
					}
					else
					{
						throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(ResourceTypeEn.ToString()));
					}
				}
				set
				{ myIsFree = value; }
			}

			/// <summary>
			/// ALWAYS non-negative value.
			/// </summary>
			public decimal UnavailableTaken
			{
				get
				{
					decimal ret = this.TotalUnavailableAmount - this.UnavailableNotTaken;
					if (ret > TotalUnavailableAmount) 
						throw new Exception("Should not happen. UnavailableTaken > TotalUnavailableAmount in segment " + Code);
					if (ret < 0.0M)
						throw new Exception("Should not happen. UnavailableTaken is negative in segment " + Code);
					return ret;
				}
			}

			public decimal MaxAmount;
			public string NextCode;
			public string PrevCode;
			public DateTime PrevSegmentDate;
			public DateTime NextSegmentDate;
			public decimal ProductiveRatio;
			public string ResourceAllocationCode;

			/// <summary>
			/// mirrors myResourceType
			/// </summary>
			private sbyte myResourceTypeEn;
			public BxPPSDataSet.VVOperationResourceTypeEnum ResourceTypeEn 
			{
				get { return BxPPSDataSet.VVOperationResourceType.ToEnum(myResourceTypeEn);  }
				set { myResourceTypeEn = (sbyte)value; }
			}
			public string WorkCenterCode;
			public string EmployeeResCode;
			public string ToolCode;
			public string ConstraintCode;

			// cache of ResourceCodeTrans
			public string myResourceCodeTrans;
			public string ResourceCodeTrans
			{
				get
				{
					if (myResourceCodeTrans == null)
					{
						switch (ResourceTypeEn)
						{
							case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
								myResourceCodeTrans = WorkCenterCode;
								break;
							case BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResource:
								myResourceCodeTrans = EmployeeResCode;
								break;
							case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
								myResourceCodeTrans = ToolCode;
								break;
							case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
								myResourceCodeTrans = ConstraintCode;
								break;
							default:
								throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(ResourceTypeEn.ToString()));
						}
					}
					return myResourceCodeTrans;
				}
			}

			/// <summary>
			/// Value written to the database Amount column. Work centers store 1 or 0 from IsFree;
			/// amount-based types store Amount plus UnavailableTaken. Example: Amount 2, total 3
			/// and 1 not taken give 2 + 2 = 4.
			/// </summary>
			public decimal AmountDB
			{
				get 
				{
					switch (ResourceTypeEn)
					{
						case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
							return this.IsFree ? 1.0M : 0.0M;
						case BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResource:
						case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
						case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
							return Amount + UnavailableTaken;
						default:
							throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(ResourceTypeEn.ToString()));
					}
				}
			}

			protected decimal myAmount;
			/// <summary>
			/// While any unavailable amount is still untaken, an assigned value first pays it down
			/// and only the surplus becomes Amount. Example with 3 untaken: assigning 5 leaves 0
			/// untaken and Amount 2, while assigning 2 leaves 1 untaken and Amount unchanged. With
			/// nothing untaken the value is stored as given.
			/// </summary>
			public decimal Amount
			{
				get
				{
					return myAmount;
				}
				set
				{
					decimal takeAmount = value;
					if (UnavailableNotTaken > 0.0M)
					{
						UnavailableNotTaken -= takeAmount;
						if (UnavailableNotTaken < 0.0M)
						{
							myAmount =  -UnavailableNotTaken;
							UnavailableNotTaken = 0.0M;
						}
						if (UnavailableTaken > TotalUnavailableAmount)
							throw new Exception("Should not happen. UnavailableTaken > TotalUnavailableAmount in segment " + Code);
					}
					else
					{
						myAmount = takeAmount;
					}
				}
			}

			public decimal TotalUnavailableAmount;
			public decimal UnavailableNotTaken;

			public sbyte myAllocationType;
			public BxPPSDataSet.VVAllocationTypeEnum AllocationType
			{ 
				get { return (BxPPSDataSet.VVAllocationTypeEnum)(new sbyte[] { (sbyte)1, (sbyte)2, (sbyte)3 }[myAllocationType - 1]); } // convert OnlyBS, FromBS, AdHoc
				set { myAllocationType = (sbyte)value; }
			}

			public bool IsRecommendation = false;
			public decimal Productivity = decimal.MinValue;
			public string ShiftCode;
			public string Shift;
			public string ShiftDay;

			/// <summary>
			/// Amount is assigned while UnavailableNotTaken is still zero, so the setter stores the
			/// row value unchanged; the unavailable fields are loaded afterwards. The allocation
			/// code is read only when its column is not null.
			/// </summary>
			public CapacitySegment(BxPPSDataSet.ResourceCapacitySegmentRow dataRow)
			{
				Code = dataRow.Code;
				Name = dataRow.Name;
				this.Amount = dataRow.Amount;
				this.MaxAmount = dataRow.MaxAmount;
				FromDateTime = BxCoreUtility.JoinDateTimeComposite(dataRow.DateFrom, dataRow.TimeFrom);
				ToDateTime = BxCoreUtility.JoinDateTimeComposite(dataRow.DateTo, dataRow.TimeTo);
				Duration = dataRow.Duration;
				IsFree = dataRow.IsFree;
				IsOverTime = dataRow.IsOvertime;
				IsProductive = dataRow.IsProductive;
				IsUnlimited = dataRow.IsUnlimited;
				if (!dataRow.IsT_BXPIsRecNull())
					IsRecommendation = dataRow.IsRecommendedTrans;
				NextCode = dataRow.NextCode;
				PrevCode = dataRow.PrevCode;
				ProductiveRatio = dataRow.ProductiveRatio;
				if (!dataRow.IsU_BXPResACNull())
					ResourceAllocationCode = dataRow.ResourceAllocationCode;
				ResourceTypeEn = dataRow.ResourceType;
				WorkCenterCode = dataRow.WorkCenterCode;
				EmployeeResCode = dataRow.EmployeeResCode;
				ToolCode = dataRow.ToolCode;
				ConstraintCode = dataRow.ConstraintCode;
				ShiftCode = dataRow.ShiftCode;
				Shift = dataRow.Shift;
				ShiftDay = dataRow.ShiftDay;
				PrevSegmentDate = dataRow.PrevSegmentDate;
				NextSegmentDate = dataRow.NextSegmentDate;
				TotalUnavailableAmount = dataRow.TotalUnavailableAmountTrans;
				UnavailableNotTaken = dataRow.UnavailableNotTakenTrans;

				// For Backward Compatibility we force a default of 'FromBS' type if it's not set.
				if (!dataRow.IsT_BXPAlTypNull()) AllocationType = dataRow.AllocationTypeTrans;
				else AllocationType = BxPPSDataSet.VVAllocationTypeEnum.FromBS;

			}

			/// <summary>
			/// Same field order as the row constructor, so Amount is copied unchanged; Code is
			/// kept, so the copy collides with the original in any dictionary keyed by code.
			/// </summary>
			public CapacitySegment(CapacitySegment capacitySegment)
			{
				Code = capacitySegment.Code;
				Name = capacitySegment.Name;
				this.Amount = capacitySegment.Amount;
				this.MaxAmount = capacitySegment.MaxAmount;
				FromDateTime = capacitySegment.FromDateTime;
				ToDateTime = capacitySegment.ToDateTime;
				Duration = capacitySegment.Duration;
				IsFree = capacitySegment.IsFree;
				IsOverTime = capacitySegment.IsOverTime;
				IsProductive = capacitySegment.IsProductive;
				IsUnlimited = capacitySegment.IsUnlimited;
				IsRecommendation = capacitySegment.IsRecommendation;
				NextCode = capacitySegment.NextCode;
				PrevCode = capacitySegment.PrevCode;
				ProductiveRatio = capacitySegment.ProductiveRatio;
				ResourceAllocationCode = capacitySegment.ResourceAllocationCode;
				ResourceTypeEn = capacitySegment.ResourceTypeEn;
				WorkCenterCode = capacitySegment.WorkCenterCode;
				EmployeeResCode = capacitySegment.EmployeeResCode;
				ToolCode = capacitySegment.ToolCode;
				ConstraintCode = capacitySegment.ConstraintCode;
				ShiftCode = capacitySegment.ShiftCode;
				Shift = capacitySegment.Shift;
				ShiftDay = capacitySegment.ShiftDay;
				PrevSegmentDate = capacitySegment.PrevSegmentDate;
				NextSegmentDate = capacitySegment.NextSegmentDate;
				TotalUnavailableAmount = capacitySegment.TotalUnavailableAmount;
				UnavailableNotTaken = capacitySegment.UnavailableNotTaken;
				this.AllocationType = capacitySegment.AllocationType;
			}

			/// <summary>
			/// Text for debug output; an unknown resource type throws.
			/// </summary>
			public override string ToString()
			{
				string tempIdentifier = "";
				switch (ResourceTypeEn)
				{
					case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
						tempIdentifier = "WC=";
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResource:
						tempIdentifier = "EmpRes=";
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
						tempIdentifier = "Tool=";
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
						tempIdentifier = "Constraint=";
						break;
					default:
						throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType(ResourceTypeEn.ToString()));
				}
				return "[" + Code + "]"
					+ ", " + tempIdentifier + ResourceCodeTrans
					+ ", Date=" + FromDateTime.ToString("yyyy-MM-dd h:mm tt") + "-" + ToDateTime.ToString("h:mm tt")
					+ ", Free=" + IsFree.ToString()
					+ ", (" + Amount.ToString() + "/" + MaxAmount.ToString() + ") "
					+ ", OverTm=" + IsOverTime.ToString()
					+ ", Prod.=" + IsProductive.ToString()
					+ ", Unlim.=" + IsUnlimited.ToString()
					+ ", Recomm.=" + IsRecommendation.ToString()
					+ ", PrevCode=" + PrevCode
					+ ", NextCode=" + NextCode
					+ ", ProdRatio=" + ProductiveRatio
					+ ", ResAllocCode=" + ResourceAllocationCode
					+ ", ResType=" + ResourceTypeEn.ToString()
					+ ", PrevSegmentDate=" + PrevSegmentDate.ToString()
					+ ", NextSegmentDate=" + NextSegmentDate.ToString()
					+ ", TotalUnavailableAmount=" + TotalUnavailableAmount
					+ ", AllocationType=" + AllocationType.ToString();
			}

			/// <summary>
			/// Key of the day this segment starts on, used to file it in the cache.
			/// </summary>
			public string SKey()
			{
				return ResourceCapacitySegmentManagerBase.SKey(ResourceTypeEn, ResourceCodeTrans, FromDateTime);
			}

			/// <summary>
			/// Moves the allocation type, allocation code and free flag from a replaced segment
			/// onto its successor.
			/// </summary>
			public void CopyAllocationDataFromObsoleteSegment(CapacitySegment obsSeg)
			{
				this.AllocationType = obsSeg.AllocationType;
				this.ResourceAllocationCode = obsSeg.ResourceAllocationCode;
				this.IsFree = obsSeg.IsFree;
			}

			/// <summary>
			/// Builds one row with Amount taken from AmountDB and the times split into date plus
			/// hour:minute, so seconds are lost. Link codes are written only when forcePrevNext is
			/// set. Only the Modified state is acted on here; otherwise the row keeps the state it
			/// gets when added to the table.
			/// </summary>
			internal void AddToDataTable(BxPPSDataSet.ResourceCapacitySegmentDataTable dtable, System.Data.DataRowState dataRowState, bool forcePrevNext)
			{
				BxPPSDataSet.ResourceCapacitySegmentRow row = dtable.NewResourceCapacitySegmentRow();
				row.Code = Code;
				row.Name = Name;
				row.Amount = this.AmountDB;
				row.MaxAmount = this.MaxAmount;
				row.DateFrom = FromDateTime.Date;
				row.DateTo = ToDateTime.Date;
				row.Duration = Duration;
				row.IsFree = IsFree;
				row.IsOvertime = IsOverTime;
				row.IsProductive = IsProductive;
				row.IsUnlimited = IsUnlimited;
				row.IsRecommendedTrans = IsRecommendation;
				if (forcePrevNext)
				{
					row.NextCode = NextCode;
					row.PrevCode = PrevCode;
				}
				row.ProductiveRatio = ProductiveRatio;
				row.ResourceAllocationCode = ResourceAllocationCode;
				row.ResourceType = ResourceTypeEn;
				row.TimeFrom = new BxTime(FromDateTime.Hour, FromDateTime.Minute);
				row.TimeTo = new BxTime(ToDateTime.Hour, ToDateTime.Minute);
				row.WorkCenterCode = WorkCenterCode;
				row.EmployeeResCode = EmployeeResCode;
				row.ToolCode = ToolCode;
				row.ConstraintCode = ConstraintCode;
				row.ShiftCode = ShiftCode;
				row.Shift = Shift;
				row.ShiftDay = ShiftDay;
				row.PrevSegmentDate = PrevSegmentDate;
				row.NextSegmentDate = NextSegmentDate;
				row.TotalUnavailableAmountTrans = this.TotalUnavailableAmount;
				row.UnavailableTakenTrans = this.UnavailableTaken; // for info only. upon reading, ignore it.
				row.UnavailableNotTakenTrans = this.UnavailableNotTaken;
				row.AllocationTypeTrans = AllocationType;

				dtable.AddResourceCapacitySegmentRow(row);

				if (dataRowState == System.Data.DataRowState.Modified)
					BxCoreUtility.SetRowStateAddedOrModified(row, true);

			}
		}
		#endregion CapacitySegment

	}
}
