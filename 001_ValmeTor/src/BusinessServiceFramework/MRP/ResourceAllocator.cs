using System;
using System.Collections.Generic;
using System.Linq;
using BxLibCore;
using BxPPSDataSets;
using ValmeTor.BusinessObjectFramework;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// The allocation engine's shared parts: the tuning values the MRP service sets from the
    /// configuration, work center scaling, proposed allocations and the pinning check. The
    /// allocation runs (ResourceAllocator.Engine.cs) use them.
    /// </summary>
    public partial class ResourceAllocator
    {
        // Set by BxPPSBSMRP.InitializeGlobalParameters from the configuration (MALSBD, MALSFDD,
        // MALPOSFC, MALEAFNH); the defaults are those of the configuration options.
        public static int ALLOCATION_SEEKBACKMAXDAYS = 40;
        public static int ALLOCATION_SEEKFORWARDFROMDUEMAXDAYS = 35;
        public static double PRODORDER_SAFECOMPLETIONFACTOR = 0.2;
        public static double EARLIESTALLOCATIONFROMNOWHOURS = 1.0;

        /// <summary>
        /// True when an operation line of the production order's tree is pinned (its start was
        /// fixed by hand), so the order's line plans must not be re-added blindly.
        /// </summary>
        public static bool ProductionOrderHasPinnedOperation(ProdOrderRPTreeNode rootNode)
        {
            return rootNode.AllNodesInPOReverse.Any(node => node.IsOperation
                && node.POPosition != null
                && node.POPosition.ProductionOrdersOperation != null
                && node.POPosition.ProductionOrdersOperation.IsPinned);
        }

        /// <summary>
        /// How a work center's times scale for a feature: setup, job and teardown times are divided
        /// by these factors (1 = no scaling).
        /// </summary>
        public class WCScaling
        {
            public readonly decimal SetupTimeScale;
            public readonly decimal JobTimeScale;
            public readonly decimal TeardownTimeScale;

            public static readonly WCScaling NoScaling = new WCScaling(1m, 1m, 1m);

            public WCScaling(decimal setupTimeScale, decimal jobTimeScale, decimal teardownTimeScale)
            {
                SetupTimeScale = setupTimeScale;
                JobTimeScale = jobTimeScale;
                TeardownTimeScale = teardownTimeScale;
            }
        }

        /// <summary>
        /// The scaling of each work center for one feature, by work center code. A work center that
        /// is not in the table (and an empty table, as used for subaltern resources) does not scale.
        /// </summary>
        public class WCScalingTable : BxDictionary<string, WCScaling>
        {
            public WCScalingTable() : base(BxCoreUtility.DictionaryEqualityComparer) { }

            public WCScaling GetScaling(ResourceCapacitySegmentManagerBase.CapacitySegment segment)
            {
                WCScaling scaling;
                return segment != null && segment.ResourceCodeTrans != null && TryGetValue(segment.ResourceCodeTrans, out scaling) ? scaling : WCScaling.NoScaling;
            }
        }

        /// <summary>
        /// An allocation the engine proposes on a capacity segment before it is saved: its time
        /// span, durations in seconds (total, job, safety, setup, teardown), planned quantity, the
        /// group of allocations it belongs to and, on resources with an amount, the amount change
        /// (negative: taken).
        /// </summary>
        public class ProposedAlloc
        {
            public ResourceCapacitySegmentManagerBase.CapacitySegment Segment;
            public WCScaling Scaling;
            public string Code;
            public DateTime FromDateTime;
            public DateTime ToDateTime;
            public decimal Duration;
            public decimal PlannedJobTimeSeconds;
            public decimal PlannedSafetyTimeSeconds;
            public decimal PlannedSetupTimeSeconds;
            public decimal PlannedTeardownTimeSeconds;
            public decimal PlannedQuantity;
            public int GroupNumber;
            public decimal Amount;

            public decimal ProductiveRatio { get { return Segment != null ? Segment.ProductiveRatio : 1m; } }
            public decimal ScaleSetup { get { return (Scaling ?? WCScaling.NoScaling).SetupTimeScale; } }
            public decimal ScaleJob { get { return (Scaling ?? WCScaling.NoScaling).JobTimeScale; } }
            public decimal ScaleTeardown { get { return (Scaling ?? WCScaling.NoScaling).TeardownTimeScale; } }

            public ProposedAlloc(ResourceCapacitySegmentManagerBase.CapacitySegment segment, WCScaling scaling, string code,
                DateTime fromDateTime, DateTime toDateTime, decimal duration, decimal plannedJobTime, decimal safetyDuration,
                decimal setupDuration, decimal teardownDuration, decimal plannedQuantity)
            {
                Segment = segment;
                Scaling = scaling;
                Code = code;
                FromDateTime = fromDateTime;
                ToDateTime = toDateTime;
                Duration = duration;
                PlannedJobTimeSeconds = plannedJobTime;
                PlannedSafetyTimeSeconds = safetyDuration;
                PlannedSetupTimeSeconds = setupDuration;
                PlannedTeardownTimeSeconds = teardownDuration;
                PlannedQuantity = plannedQuantity;
            }

            public ProposedAlloc(ResourceCapacitySegmentManagerBase.CapacitySegment segment, WCScaling scaling, string code,
                DateTime fromDateTime, DateTime toDateTime, decimal duration, decimal plannedJobTime, decimal safetyDuration,
                decimal setupDuration, decimal teardownDuration, decimal plannedQuantity, int groupNumber)
                : this(segment, scaling, code, fromDateTime, toDateTime, duration, plannedJobTime, safetyDuration, setupDuration, teardownDuration, plannedQuantity)
            {
                GroupNumber = groupNumber;
            }

            public ProposedAlloc(ResourceCapacitySegmentManagerBase.CapacitySegment segment, WCScaling scaling, string code,
                DateTime fromDateTime, DateTime toDateTime, decimal duration, decimal plannedJobTime, decimal safetyDuration,
                decimal setupDuration, decimal teardownDuration, decimal plannedQuantity, decimal amount)
                : this(segment, scaling, code, fromDateTime, toDateTime, duration, plannedJobTime, safetyDuration, setupDuration, teardownDuration, plannedQuantity)
            {
                Amount = amount;
            }

            public ProposedAlloc(ProposedAlloc source)
                : this(source.Segment, source.Scaling, source.Code, source.FromDateTime, source.ToDateTime, source.Duration, source.PlannedJobTimeSeconds,
                      source.PlannedSafetyTimeSeconds, source.PlannedSetupTimeSeconds, source.PlannedTeardownTimeSeconds, source.PlannedQuantity)
            {
                GroupNumber = source.GroupNumber;
                Amount = source.Amount;
            }

            /// <summary>
            /// Two allocations merge when they lie on the same segment, for the same code, group and
            /// amount, and one ends exactly where the other begins.
            /// </summary>
            public bool IsMergeable(ProposedAlloc other)
            {
                return other != null && other != this
                    && Segment == other.Segment
                    && Code == other.Code
                    && GroupNumber == other.GroupNumber
                    && Amount == other.Amount
                    && (ToDateTime == other.FromDateTime || other.ToDateTime == FromDateTime);
            }

            /// <summary>Takes the other allocation in: the span covers both, times and quantities add up.</summary>
            public void Merge(ProposedAlloc other)
            {
                if (other.FromDateTime < FromDateTime) FromDateTime = other.FromDateTime;
                if (other.ToDateTime > ToDateTime) ToDateTime = other.ToDateTime;
                Duration += other.Duration;
                PlannedJobTimeSeconds += other.PlannedJobTimeSeconds;
                PlannedSafetyTimeSeconds += other.PlannedSafetyTimeSeconds;
                PlannedSetupTimeSeconds += other.PlannedSetupTimeSeconds;
                PlannedTeardownTimeSeconds += other.PlannedTeardownTimeSeconds;
                PlannedQuantity += other.PlannedQuantity;
            }
        }

        /// <summary>One run's proposal (the allocations of one way of allocating), named for the allocation debug view and scored by the evaluator.</summary>
        public class DebugProposedAlloc
        {
            public List<ProposedAlloc> ProposedAllocations;
            public string Description;
            public decimal Score;

            public DebugProposedAlloc(List<ProposedAlloc> proposedAllocations, string description)
            {
                ProposedAllocations = proposedAllocations;
                Description = description;
            }
        }
    }
}
