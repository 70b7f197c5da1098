/*
 * Comparers that order capacity segments for sorting. The base class holds the tie-breakers:
 * preferred resource first, higher productivity next, and resource code alphabetically. Its own
 * Compare throws, so it is only usable through a subclass. The date subclasses order by ToDateTime
 * descending or FromDateTime ascending. The PreferredWorkCenter variants fall back to preferred
 * resource, then productivity, when dates are equal. Comparing can write a computed value into a
 * segment's Productivity, so sorting changes the segments.
 */
using System;
using System.Collections.Generic;
using BxLibCore;
using System.Xml.Serialization;
using System.Globalization;

namespace ValmeTor.BusinessServiceFramework.MRP
{
	public class CapacitySegmentsSorter : IComparer<ResourceCapacitySegmentManagerBase.CapacitySegment>
	{
		protected string myPreferredResource;
		/// <summary>
		/// Keyed by ResourceCodeTrans; the productivity comparison looks up any segment whose
		/// Productivity is still unset.
		/// </summary>
		protected BxDictionary<string, decimal> myJobTimeScalesByResourceCode;

		/// <summary>
		/// Leaves both fields null, so the preferred-resource comparison always yields 0.
		/// </summary>
		public CapacitySegmentsSorter()
		{

		}

		public CapacitySegmentsSorter(string preferredResource, BxDictionary<string, decimal> jobTimeScalesByResourceCode)
		{
			// An empty preferred resource becomes null so that the preference check is skipped
			// entirely.
			if (BxCoreUtility.IsEmpty(preferredResource))
				myPreferredResource = null;
			else
				myPreferredResource = preferredResource;
			myJobTimeScalesByResourceCode = jobTimeScalesByResourceCode;
		}

		public virtual int CompareSegmentsByPreferredResource(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2)
		{
			if (myPreferredResource != null)
			{
				int prefIs1 = (String.Compare(myPreferredResource, seg1.ResourceCodeTrans, true, CultureInfo.InvariantCulture) == 0) ? +1 : 0;
				int prefIs2 = (String.Compare(myPreferredResource, seg2.ResourceCodeTrans, true, CultureInfo.InvariantCulture) == 0) ? +1 : 0;
				// Case-insensitive, invariant match. If seg1 is preferred and seg2 is not, this
				// gives -1+0 = -1, so seg1 sorts first; if both or neither match, it gives 0.
				return -prefIs1 + prefIs2;
			}
			return 0;
		}

		public virtual int CompareSegmentsByProductivity(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2)
		{
			decimal jobTime2; //Calc or get job time of segment 2
			// Decimal.MinValue marks a value not yet computed. It is computed once as scale times
			// ProductiveRatio and stored on the segment for later comparisons.
			if (seg2.Productivity == Decimal.MinValue)
			{
				seg2.Productivity = jobTime2 = myJobTimeScalesByResourceCode[seg2.ResourceCodeTrans] * seg2.ProductiveRatio;
			}
			else
			{
				jobTime2 = seg2.Productivity;
			}
			decimal jobTime1; //Calc or get job time of segment 1
			if (seg1.Productivity == Decimal.MinValue)
			{
				seg1.Productivity = jobTime1 = myJobTimeScalesByResourceCode[seg1.ResourceCodeTrans] * seg1.ProductiveRatio;
			}
			else
			{
				jobTime1 = seg1.Productivity;
			}

			// The arguments are reversed so the larger value sorts first: 1.2 against 0.8 puts the
			// 1.2 segment ahead.
			return Decimal.Compare(jobTime2, jobTime1);
		}

		public virtual int CompareSegmentsByResourceABC(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2)
		{
			// Uses a case-insensitive comparison in the current culture, unlike the invariant
			// comparison used for the preferred resource.
			return String.Compare(seg1.ResourceCodeTrans, seg2.ResourceCodeTrans, true);
		}

		public virtual int Compare(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2)
		{
			throw new Exception("Compare method must be overridden!");
		}
	}

	public class CapacitySegmentsSorterByDateDesc : CapacitySegmentsSorter
	{
		public CapacitySegmentsSorterByDateDesc(string preferredResource, BxDictionary<string, decimal> jobTimeScalesByResourceCode)
			: base(preferredResource, jobTimeScalesByResourceCode)
		{

		}

		public override int Compare(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2)
		{
			// Swapping the arguments puts the latest end time first.
			return DateTime.Compare(seg2.ToDateTime, seg1.ToDateTime); //Desc regarding ToDateTime
		}
	}

	public class CapacitySegmentsSorterByDateAsc : CapacitySegmentsSorter
	{
		public CapacitySegmentsSorterByDateAsc(string preferredResource, BxDictionary<string, decimal> jobTimeScalesByResourceCode)
			: base(preferredResource, jobTimeScalesByResourceCode)
		{

		}

		public override int Compare(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2)
		{
			return DateTime.Compare(seg1.FromDateTime, seg2.FromDateTime); //Asc regarding FromDateTime
		}
	}

	public class CapacitySegmentsSorterByDateDescAndPreferredWorkCenter : CapacitySegmentsSorterByDateDesc
	{
		public CapacitySegmentsSorterByDateDescAndPreferredWorkCenter(string preferredResource, BxDictionary<string, decimal> jobTimeScalesByResourceCode)
			: base(preferredResource, jobTimeScalesByResourceCode)
		{

		}

		public override int Compare(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2)
		{
			int result = base.Compare(seg1, seg2);
			// The tie-breakers run only when both dates are equal.
			if (result == 0)
			{
				result = CompareSegmentsByPreferredResource(seg1, seg2);
				if (result == 0)
					result = CompareSegmentsByProductivity(seg1, seg2);
			}
			return result;
		}
	}

	public class CapacitySegmentsSorterByDateAscAndPreferredWorkCenter : CapacitySegmentsSorterByDateAsc
	{
		public CapacitySegmentsSorterByDateAscAndPreferredWorkCenter(string preferredResource, BxDictionary<string, decimal> jobTimeScalesByResourceCode)
			: base(preferredResource, jobTimeScalesByResourceCode)
		{

		}

		public override int Compare(ResourceCapacitySegmentManagerBase.CapacitySegment seg1, ResourceCapacitySegmentManagerBase.CapacitySegment seg2)
		{
			int result = base.Compare(seg1, seg2);
			if (result == 0)
			{
				result = CompareSegmentsByPreferredResource(seg1, seg2);
				if (result == 0)
					result = CompareSegmentsByProductivity(seg1, seg2);
			}
			return result;
		}
	}
}
