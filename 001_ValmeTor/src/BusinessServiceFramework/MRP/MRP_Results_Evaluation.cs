/*
 * Scores candidate allocations and picks one for an operation. Evaluate turns each
 * DebugProposedAlloc into three raw metrics: seconds from the due date, seconds between the
 * earliest start and the latest end, and the number of distinct group numbers.
 * PickBestProposedAlloc evaluates every candidate into an EvaluationResultsContainer and
 * normalizes the whole set against per-metric medians. It then turns each result into a weighted
 * score from configuration, sorts the candidates ascending by score and takes the first. It may
 * then switch to the best-ranked candidate that runs only on the preferred work center, if its
 * span is within the allocation window. Each candidate's Score and Description are written along
 * the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeTor.BusinessObjectFramework;
using static ValmeTor.BusinessServiceFramework.MRP.ResourceAllocator;
using BxLibCore;
using BxPPSDataSets;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// Keeps one EvaluationResult per candidate so that normalization can look at the whole set at
    /// once rather than at one result in isolation.
    /// </summary>
    public class EvaluationResultsContainer
    {
        protected BxDictionary<DebugProposedAlloc, EvaluationResult> myResults;

        public BxDictionary<DebugProposedAlloc, EvaluationResult> Results { get { return myResults; } }

        public EvaluationResultsContainer()
        {
            myResults = new BxDictionary<DebugProposedAlloc, EvaluationResult>();
        }

        /// <summary>
        /// Every candidate must be added before NormalizeAll runs, because the medians are taken
        /// over whatever results are present at that moment.
        /// </summary>
        public virtual void Add(DebugProposedAlloc alloc, EvaluationResult result)
        {
            myResults.Add(alloc, result);
        }

        /// <summary>
        /// Normalizes every stored result against the medians of the three metrics across all
        /// stored results, so each metric is judged relative to the other candidates.
        /// </summary>
        public virtual void NormalizeAll()
        {
            List<Decimal> dueDateValues = new List<Decimal>();
            List<Decimal> totalTimeValues = new List<Decimal>();
            List<Decimal> fragmentationValues = new List<Decimal>();

            // One pass collects the three metric columns; the median of each column is taken from
            // the value BxCoreUtility.Median returns for that list.
            foreach (EvaluationResult er in myResults.Values)
            {
                dueDateValues.Add(er.TotalTimeFromDueDateInSeconds);
                totalTimeValues.Add(er.TotalTimeInSeconds);
                fragmentationValues.Add(er.Fragmentation);
            }

            Decimal dueDateMedian = BxCoreUtility.Median(dueDateValues);
            Decimal totalTimeMedian = BxCoreUtility.Median(totalTimeValues);
            Decimal fragmentationMedian = BxCoreUtility.Median(fragmentationValues);

            // This second pass runs only after all three medians are known; normalizing inside the
            // first loop would use medians of a partial set.
            foreach (EvaluationResult er in myResults.Values)
            {
                er.Normalize(dueDateMedian, totalTimeMedian, fragmentationMedian);
            }
        }
    }

    public class ProposedAllocationEvaluator
    {

        /// <summary>
        /// Example, forward: allocations 08:00–10:00 (group 1), 10:00–14:00 (group 1) and
        /// 09:00–12:00 (group 3) with due date 12:00 give earliest 08:00 and latest 14:00. Distance
        /// from due date is 14:00−12:00 = 7200 s, span is 21600 s and fragmentation is 2.
        /// </summary>
        public static EvaluationResult Evaluate(DebugProposedAlloc proposedAlloc, DateTime dueDate, Boolean isForward)
        {
            Decimal totalTimeFromDueDate = 0.0M;
            Decimal totalTime = 0.0M;
            Decimal fragmentation = 0;

            // Sentinels at the extreme ends of the DateTime range make the first allocation
            // replace both bounds.
            DateTime earliestStartTime = DateTime.MaxValue;
            DateTime latestEndTime = DateTime.MinValue;
            List<Int32> distinctGroups = new List<int>();

            foreach (ProposedAlloc pa in proposedAlloc.ProposedAllocations)
            {
                if (pa.FromDateTime < earliestStartTime)
                    earliestStartTime = pa.FromDateTime;
                if (pa.ToDateTime > latestEndTime)
                    latestEndTime = pa.ToDateTime;

                // Group numbers are collected without repeats, so fragmentation counts groups
                // rather than allocations.
                if (!distinctGroups.Contains(pa.GroupNumber))
                    distinctGroups.Add(pa.GroupNumber);
            }

            // Forward planning measures how far the last end lies past the due date (positive
            // means late). Backward planning measures how far the first start lies before the due
            // date (positive means early).
            if (isForward)
            {
                TimeSpan dueDateDifference = latestEndTime - dueDate;
                totalTimeFromDueDate = BxCoreUtility.DoubleToDecimal(dueDateDifference.TotalSeconds);
            }
            else
            {
                TimeSpan dueDateDifference = dueDate - earliestStartTime;
                totalTimeFromDueDate = BxCoreUtility.DoubleToDecimal(dueDateDifference.TotalSeconds);
            }
			
            // The span covers gaps between allocations as well as the time actually allocated.
            TimeSpan allocTime = latestEndTime - earliestStartTime;
            totalTime = BxCoreUtility.DoubleToDecimal(allocTime.TotalSeconds);
			
            fragmentation = distinctGroups.Count;

            return new EvaluationResult(totalTimeFromDueDate, totalTime, fragmentation);
        }

        /// <summary>
        /// Returns null with an error message when there are no candidates; otherwise it returns a
        /// candidate and sets the message to null. Each candidate's Score is set and its
        /// Description has the raw metrics and score appended.
        /// </summary>
        public static DebugProposedAlloc PickBestProposedAlloc(BxPPSConfigService configService, List<DebugProposedAlloc> allocs, DateTime dueDate, 
                                                               String preferredWC, Decimal allocationWindow, 
                                                               Boolean isForward, out String allocationErrorMessageIfError)
        {
            if (allocs == null || allocs.Count == 0)
            {
                allocationErrorMessageIfError = BxPPSLocalization.L.AllocationEvaluatorReceivedNoProposedAllocation;
                return null;
            }

            List<DebugProposedAlloc> normalizedAndSortedAllocs = new List<DebugProposedAlloc>();
            DebugProposedAlloc bestProposedAlloc = null;

            EvaluationResultsContainer evaluatedResults = new EvaluationResultsContainer();
            foreach (DebugProposedAlloc proposedAlloc in allocs)
            {
                EvaluationResult result = Evaluate(proposedAlloc, dueDate, isForward);
                evaluatedResults.Add(proposedAlloc, result);
            }
            // Normalization has to finish before scoring, because GetWeightedScore reads the
            // normalized results.
            evaluatedResults.NormalizeAll();

            foreach (DebugProposedAlloc alloc in allocs)
            {
                Decimal score = evaluatedResults.Results[alloc].GetWeightedScore(configService.MRPAlloc_DueDateWeight, configService.MRPAlloc_TotalTimeWeight, configService.MRPAlloc_FragmentationWeight);
                // The text is appended, not assigned, so evaluating the same candidate objects
                // twice adds the suffix twice.
                alloc.Description += " (D:" + BxCoreUtility.DecimalToString(evaluatedResults.Results[alloc].TotalTimeFromDueDateInSeconds) +
                                             ", T:" + BxCoreUtility.DecimalToString(evaluatedResults.Results[alloc].TotalTimeInSeconds) +
                                             ", F:" + BxCoreUtility.DecimalToString(evaluatedResults.Results[alloc].Fragmentation) + ") " +
                                             BxCoreUtility.DecimalToString(score);
                alloc.Score = score;
                normalizedAndSortedAllocs.Add(alloc);
            }
            // With ascending order, the lowest score sorts first and is treated as the best.
            normalizedAndSortedAllocs.Sort(new AllocationScoreComparer(true));

            if (normalizedAndSortedAllocs == null || normalizedAndSortedAllocs.Count == 0)
            {
                allocationErrorMessageIfError = BxPPSLocalization.L.AllocationEvaluatorOutputsNoBestProposedAllocation;
                return null;
            }
            else
            {
                bestProposedAlloc = normalizedAndSortedAllocs[0];
                allocationErrorMessageIfError = null;

                DebugProposedAlloc rankedPreferredWCProposedAlloc = null;
                // Because the list is already sorted, the first candidate whose allocations all
                // use preferredWC is the best-scoring such candidate. A candidate with no
                // allocations passes this check, because hasPreferredWC starts as true.
                foreach (DebugProposedAlloc da in normalizedAndSortedAllocs)
                {
                    Boolean hasPreferredWC = true;
                    foreach (ProposedAlloc pa in da.ProposedAllocations)
                    {
                        hasPreferredWC = hasPreferredWC && pa.Segment.WorkCenterCode == preferredWC;
                    }
                    if (hasPreferredWC)
                    {
                        rankedPreferredWCProposedAlloc = da;
                        break;
                    }
                }

                // The preferred candidate's span is compared with the best candidate's span,
                // measured the same way as in Evaluate.
                if (rankedPreferredWCProposedAlloc != null)
                {
                    DateTime bestAllocEarliestTime = DateTime.MaxValue;
                    DateTime bestAllocLatestTime = DateTime.MinValue;
                    DateTime preferredWCAllocEarliestTime = DateTime.MaxValue;
                    DateTime preferredWCAllocLatestTime = DateTime.MinValue;

                    foreach (ProposedAlloc pa in bestProposedAlloc.ProposedAllocations)
                    {
                        if (pa.FromDateTime < bestAllocEarliestTime)
                            bestAllocEarliestTime = pa.FromDateTime;
                        if (pa.ToDateTime > bestAllocLatestTime)
                            bestAllocLatestTime = pa.ToDateTime;
                    }

                    foreach (ProposedAlloc pa in rankedPreferredWCProposedAlloc.ProposedAllocations)
                    {
                        if (pa.FromDateTime < preferredWCAllocEarliestTime)
                            preferredWCAllocEarliestTime = pa.FromDateTime;
                        if (pa.ToDateTime > preferredWCAllocLatestTime)
                            preferredWCAllocLatestTime = pa.ToDateTime;
                    }

                    TimeSpan bestAllocTime = bestAllocLatestTime - bestAllocEarliestTime;
                    TimeSpan preferredWCAllocTime = preferredWCAllocLatestTime - preferredWCAllocEarliestTime;

                    TimeSpan timeDifference = preferredWCAllocTime - bestAllocTime;
                    Decimal timeDifferenceInDecimal = BxCoreUtility.DoubleToDecimal(timeDifference.TotalSeconds);

                    // Example: best span 3600 s, preferred span 4200 s, difference 600 s; with a
                    // window of 900 the preferred candidate wins, and with 500 the best-scoring
                    // one stays. If they are the same candidate the difference is 0.
                    if (timeDifferenceInDecimal <= allocationWindow)
                        bestProposedAlloc = rankedPreferredWCProposedAlloc;
                }

                // Marks the chosen candidate in its debug description.
                bestProposedAlloc.Description += " (best)";
                return bestProposedAlloc;
            }
        }

        /// <summary>
        /// Orders candidates by Score, ascending when constructed with true and descending with
        /// false. Equal scores fall back to comparing Description strings so the order stays
        /// deterministic.
        /// </summary>
        protected class AllocationScoreComparer : IComparer<DebugProposedAlloc>
        {
            protected Boolean myAsc;

            public AllocationScoreComparer(Boolean asc)
            {
                myAsc = asc;
            }

            public int Compare(DebugProposedAlloc all1, DebugProposedAlloc all2)
            {
                // Multiplying by −1 reverses the ordering for descending sorts; the Description
                // tie-break is not reversed.
                int val = all1.Score.CompareTo(all2.Score) * (myAsc ? 1 : -1);
                if (val == 0)
                    val = all1.Description.CompareTo(all2.Description);
                return val;
            }
        }
    }
}
