using System;
using System.Collections.Generic;
using ValmeTor.BusinessObjectFramework;
using BxPPSDataSets;
using BxLibCore;
using TxDataSets;
using BxPPSDataSets.DataObjects;

namespace ValmeTor.BusinessServiceFramework.MRP
{
	//Klasse für Suballokation.
	public class BxSubAllocator
	{
		protected BxPPSConfigService myConfigService;
		protected ResourceCapacitySegmentManagerWithAmount myResCapSegManager;
		protected BxDictionary<string, List<BxPPSResourceIdentifier>> myResourceIdentifiersByFeature;
		protected DateTime myMRPParamFromDate;
		protected DateTime myMRPParamToDate;
		protected OperationAllocatorAlgorithm.SubAllocationRunStats mySubAllocationRunStats;
		//Informations about parent level
		protected ResourceCapacitySegmentManagerBase.CapacitySegment myParentSegment;
		protected DateTime myParentFromDateTime;
		protected DateTime myParentToDateTime;
		protected decimal myParentSetupTime;
		protected decimal myParentJobTime;
		protected decimal myParentTeardownTime;
		protected decimal myParentAllocatedQuantity;

		public BxSubAllocator(  BxPPSConfigService configService, 
                                ResourceCapacitySegmentManagerWithAmount resCapSegManager,
                                BxDictionary<string, List<BxPPSResourceIdentifier>> resourceIdentifiersByFeature,
                                DateTime mrpParamFromDate, DateTime mrpParamToDate,
                                ResourceCapacitySegmentManagerBase.CapacitySegment parentSegment, DateTime parentFromDateTime, DateTime parentToDateTime,
                                decimal parentSetupTime, decimal parentJobTime, decimal parentTeardownTime, decimal parentAllocatedQuantity, OperationAllocatorAlgorithm.SubAllocationRunStats subAllocationRunStats)
		{
			myConfigService = configService;
			myResCapSegManager = resCapSegManager;
			myResourceIdentifiersByFeature = resourceIdentifiersByFeature;
			// The MRP bounds are truncated to whole minutes, so 10:15:42 becomes 10:15:00.
			myMRPParamFromDate = new DateTime(mrpParamFromDate.Year, mrpParamFromDate.Month, mrpParamFromDate.Day, mrpParamFromDate.Hour, mrpParamFromDate.Minute, 0);
			myMRPParamToDate = new DateTime(mrpParamToDate.Year, mrpParamToDate.Month, mrpParamToDate.Day, mrpParamToDate.Hour, mrpParamToDate.Minute, 0);
			myParentSegment = parentSegment;
			myParentFromDateTime = parentFromDateTime;
			myParentToDateTime = parentToDateTime;
			myParentSetupTime = parentSetupTime;
			myParentJobTime = parentJobTime;
			myParentTeardownTime = parentTeardownTime;
			myParentAllocatedQuantity = parentAllocatedQuantity;
			mySubAllocationRunStats = subAllocationRunStats;
		}

		/// <summary>
		/// Finds the job window first, then the setup before it and the teardown after it. The full
		/// period covers setup through teardown, and the job period is the part between them.
		/// Returns false as soon as any step fails, and the out values are then only partly set.
		/// </summary>
		protected virtual bool GetFreePeriodForAllRequirements(
   			OperationParams opParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, bool isForward,
			decimal setupTime, decimal teardownTime, DateTime fromTime, DateTime toTime, 
			out DateTime freePeriodFromTime, out DateTime freePeriodToTime, out DateTime freeJobPeriodFromTime, out DateTime freeJobPeriodToTime)
		{
			freePeriodFromTime = BxCoreUtility.NULL_Date; //closed empty interval
			freePeriodToTime = BxCoreUtility.NULL_Date; //closed empty interval
			freeJobPeriodFromTime = BxCoreUtility.NULL_Date; //closed empty interval
			freeJobPeriodToTime = BxCoreUtility.NULL_Date; //closed empty interval

			bool found = true;
			DateTime setupFreeFromTime, setupFreeToTime, teardownFreeFromTime, teardownFreeToTime;
			bool setupRequirementsFound, teardownRequirementsFound;

			setupRequirementsFound = teardownRequirementsFound = false;

			// The job scan excludes the setup and teardown spans. For example, fromTime 08:00 with
			// 600 s of setup gives 08:10, and toTime 12:00 with 900 s of teardown gives 11:45.
			DateTime setupToTime = fromTime.AddSeconds(BxCoreUtility.DecimalToDouble(setupTime));
			DateTime teardownFromTime = toTime.AddSeconds(BxCoreUtility.DecimalToDouble(-teardownTime));

			// A durationOverride of 0 makes the job scan cover the whole interval between
			// setupToTime and teardownFromTime.
			found &= GetFreePeriodForRequirements(opParams, resourceType, isForward,
				setupToTime, teardownFromTime, 0.0M,
				out freePeriodFromTime, out freePeriodToTime, out bool jobRequirementsFound,
				false, true, false);
			if (!found) return false;

			//Set the free Job interval by the same interval of free period (common base)
			if (jobRequirementsFound)
			{
				//fromTime and toTime determined by FreePeriod available for all requirements
				freeJobPeriodFromTime = freePeriodFromTime;
				freeJobPeriodToTime = freePeriodToTime;
			}
			else
			{
				//fromTime and toTime determined by passed interval
				freePeriodFromTime = setupToTime;
				freePeriodToTime = teardownFromTime;
				freeJobPeriodFromTime = setupToTime;
				freeJobPeriodToTime = teardownFromTime;
			}
			
			if (setupTime > 0M)
			{	
				//Find common period in the setup time interval always starting from the beginning, even if Forward-Allocation
				DateTime setupRequirementFromTimeTmp;
				DateTime setupRequirementToTimeTmp;

				if (jobRequirementsFound)
				{	//fromTime is the job start, so scan for setup freePeriod always starting with a valid job start
					// The setup scan starts opParams.SetupTime seconds before the found job start,
					// so the setup ends exactly where the job begins.
					setupRequirementFromTimeTmp = freePeriodFromTime.AddSeconds(BxCoreUtility.DecimalToDouble(-opParams.SetupTime));
					setupRequirementToTimeTmp = freePeriodToTime;
				}
				else
				{	//no job, fromTime is the first requirement and serves as scanning starting point
					setupRequirementFromTimeTmp = fromTime;
					setupRequirementToTimeTmp = fromTime.AddSeconds(BxCoreUtility.DecimalToDouble(setupTime));
				}

				// Setup is always scanned forward, whatever direction the allocation runs.
				found &= GetFreePeriodForRequirements(opParams, resourceType, true,
					setupRequirementFromTimeTmp, setupRequirementToTimeTmp, opParams.SetupTime,
					out setupFreeFromTime, out setupFreeToTime, out setupRequirementsFound,
					true, false, false);
				if (!found) return false;

				if (setupRequirementsFound) //Add the failure times to master req period and reduce FreeStartTime properly
				{
					freePeriodFromTime = setupFreeFromTime; //The from time of the free interval is determined by the setup
					// If the found setup ends after the job start, the job start is pushed to the
					// setup end so the two do not overlap.
					if (setupFreeToTime.CompareTo(freeJobPeriodFromTime) > 0)
					{ //The job could start too early (job after prod stop)
						freeJobPeriodFromTime = setupFreeToTime; //The new from time of the free job interval is the end of the setup, which results from the setup process
					}
				}
				else
				{
					//simply move the from time forward, because we want to check a whole period of the setupTime duration
					freePeriodFromTime = setupRequirementFromTimeTmp;
				}
			}

			if (teardownTime > 0M)
			{
				DateTime teardownRequirementFromTimeTmp;
				DateTime teardownRequirementToTimeTmp;

				if (jobRequirementsFound)
				{
					teardownRequirementFromTimeTmp = freePeriodFromTime;
					teardownRequirementToTimeTmp = freePeriodToTime.AddSeconds(BxCoreUtility.DecimalToDouble(opParams.TeardownTime));
				}
				else
				{
					teardownRequirementFromTimeTmp = toTime.AddSeconds(BxCoreUtility.DecimalToDouble(-teardownTime));
					teardownRequirementToTimeTmp = toTime;
				}

				// Teardown is always scanned backward from its end.
				found &= GetFreePeriodForRequirements(opParams, resourceType, false,
					teardownRequirementFromTimeTmp, teardownRequirementToTimeTmp, opParams.TeardownTime,
					out teardownFreeFromTime, out teardownFreeToTime, out teardownRequirementsFound,
					false, false, true);
				if (!found) return false;

				if (teardownRequirementsFound)
				{
					freePeriodToTime = teardownFreeToTime; //Kick the endTime forward by the period it needs a found teardown after the job, must be bigger than pass-in parameter
					// If the found teardown starts before the job end, the job end is pulled back
					// so the two do not overlap.
					if (teardownFreeFromTime.CompareTo(freeJobPeriodToTime) < 0)
					{
						freeJobPeriodToTime = teardownFreeFromTime; //The allowed JobTime to end is the from time of the teardown which results correpsonding to the master requirement period
					}
				}
				else
				{
					freePeriodToTime = teardownRequirementToTimeTmp;
				}
			}

			return found;
		}

		//Only the requirement types (Setup, Job, Teardown) whose include flag is true will be queried
		protected virtual bool GetFreePeriodForRequirements(
			OperationParams opParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, bool isForward,
			DateTime fromTime, DateTime toTime, decimal durationOverride,
			out DateTime freePeriodFromTime, out DateTime freePeriodToTime, out bool requirementsFound,
			bool includeSetupRequirements, bool includeJobRequirements, bool includeTeardownRequirements)
		{
			// Only rows of the given resource type with at least one included phase are scanned.
			// The result reflects the last scan, because the loop stops at the first failure.
			bool found = true;
			requirementsFound = false;
			freePeriodFromTime = BxCoreUtility.NULL_Date;
			freePeriodToTime = BxCoreUtility.NULL_Date;
			foreach (BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow row in opParams.OperationResourceRequirements)
			{
				if (row.ResourceType == resourceType
                    && (((row.IsNeededForSetup && includeSetupRequirements) || (row.IsNeededForJob && includeJobRequirements)) || (row.IsNeededForTeardown && includeTeardownRequirements)))
				{
					requirementsFound = true;

                    List<BxPPSResourceIdentifier> resourceIdentifierList = GetResourceIdentifiersForRequirement(row);

                    ResourceScanner scanner = new ResourceScanner(myResCapSegManager, resourceIdentifierList, fromTime, toTime,
                                                                  isForward, true, row.Amount, 
                                                                  myParentSegment, myParentFromDateTime, myParentToDateTime,
                                                                  myParentSetupTime, myParentJobTime, myParentTeardownTime, myParentAllocatedQuantity, mySubAllocationRunStats);
                    TimeSpan ts = toTime - fromTime;
                    decimal gaplessScanSeconds = BxCoreUtility.DoubleToDecimal(ts.TotalSeconds);
					// The scan length is the interval length unless a positive override is given.
					if (durationOverride > 0.0M)
						gaplessScanSeconds = durationOverride; //Override duration for speed and accuracy to avoid scanning around an interspersion that would only be a few seconds in reality
					found = scanner.ScanGaplessRegions(gaplessScanSeconds);
					if (!found)
					{
						break;
					}

					//Kick out the timeframe after that scanning process to be sure that there is no freeTime between a setup and job time frame, just because of the scanning process
					if (BxCoreUtility.IsEmpty(freePeriodFromTime)) freePeriodFromTime = scanner.SegmentFirstDate;
					else if (freePeriodFromTime < scanner.SegmentFirstDate) freePeriodFromTime = scanner.SegmentFirstDate; //ToDateTimes are not continuous! (Ressource free of capacity between two segments)
					if (BxCoreUtility.IsEmpty(freePeriodToTime)) freePeriodToTime = scanner.SegmentLastDate;
					else if (freePeriodToTime > scanner.SegmentLastDate) freePeriodToTime = scanner.SegmentLastDate;
				}
			}
			
			// If no rows match, the result is success. If rows match, the resulting period must be
			// non-empty, meaning from is strictly before to.
			if (!requirementsFound) found = true; //If no one is found, this is o.k. because this part of the resource type is not needed
			else if (!(freePeriodFromTime.CompareTo(freePeriodToTime) < 0)) found = false; //No free period found - not o.k.

			return found;
		}

		public virtual bool DoAllocation(OperationParams opParams, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, bool isForward, DateTime beginDate, DateTime dueDate,
			decimal setupTime, decimal teardownTime, bool includeOvertime, decimal quantity,
			out string allocationErrorMessageIfError, 
			out DateTime allocatedBeginDateTime, out DateTime allocatedEndDateTime, out decimal allocatedSetupTime, out decimal allocatedJobTime, out decimal allocatedTeardownTime,
            out List<ResourceAllocator.ProposedAlloc> proposedAllocs, List<ResourceAllocator.ProposedAlloc> previousAllocations)
		{
			List<ResourceAllocator.ProposedAlloc> proposedAllocationsForMe = new List<ResourceAllocator.ProposedAlloc>();

			// Truncated to the minute. In forward mode the due date is rounded up instead, so
			// 10:15:30 becomes 10:16:00 and the partial minute stays covered.
			beginDate = new DateTime(beginDate.Year, beginDate.Month, beginDate.Day, beginDate.Hour, beginDate.Minute, 0); //Seconds and below must be 0 for exact matching database
			if (isForward) //Not the end of a timeFrame to the begin of the next, but only the beginning of the next should compare
			{
				bool dueDateHadSecondsToCover = (dueDate.Second > 0);
				dueDate = new DateTime(dueDate.Year, dueDate.Month, dueDate.Day, dueDate.Hour, dueDate.Minute, 0);
				if (dueDateHadSecondsToCover)
					dueDate = dueDate.AddMinutes(1);
			} //else: No change in backwards case: endDate must be cutted to finest resolution (1 minute)
			allocationErrorMessageIfError = null;

			bool found = GetFreePeriodForAllRequirements(opParams, resourceType, isForward, setupTime, teardownTime, beginDate, dueDate,
				out DateTime fromTime, out DateTime toTime, out DateTime jobFromTime, out DateTime jobToTime);
			if (found)
			{
				allocatedBeginDateTime = fromTime;
				allocatedEndDateTime = toTime;

                //Create a list of segments of the allocated segments of other AllocationGroups
                List<ResourceCapacitySegmentManagerBase.CapacitySegment> setupAllocatedSegments = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();
                List<ResourceCapacitySegmentManagerBase.CapacitySegment> jobAllocatedSegments = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();
                List<ResourceCapacitySegmentManagerBase.CapacitySegment> teardownAllcoatedSegments = new List<ResourceCapacitySegmentManagerBase.CapacitySegment>();

                foreach (BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow req in opParams.OperationResourceRequirements)
				{
					if (req.ResourceType == resourceType)
					{
                        List<BxPPSResourceIdentifier> resourceIdentifierList = GetResourceIdentifiersForRequirement(req);

                        //Setup-Section
                        if (req.IsNeededForSetup && !BxCoreUtility.IsEmpty(setupTime))
						{
							DateTime scanFromTime = fromTime;
							DateTime scanToTime = jobFromTime;
                            TimeSpan ts = scanToTime - scanFromTime;
                            decimal durationSeconds = BxCoreUtility.DoubleToDecimal(ts.TotalSeconds);

                            ResourceScanner scanner = new ResourceScanner(myResCapSegManager, resourceIdentifierList, scanFromTime, scanToTime,
																		isForward, true, req.Amount,
                                                                        myParentSegment, myParentFromDateTime, myParentToDateTime,
                                                                        myParentSetupTime, myParentJobTime, myParentTeardownTime, myParentAllocatedQuantity, mySubAllocationRunStats,
                                                                        setupAllocatedSegments, previousAllocations); //Other setup allocations
                            found = scanner.ScanGaplessRegions(durationSeconds);
							if (!found)
							{
								allocationErrorMessageIfError = BxPPSLocalization.L.CannotScanGaplessRegionForAllocationFormat(req.PreferredWorkCenter, scanFromTime, scanToTime);
								// A failure stops the remaining requirements. The allocated
								// durations below are still computed, but the method returns
								// false.
								break;
							}
							// The durations are passed in setup, job, teardown order. Only the job
							// call passes a quantity.
							List<ResourceAllocator.ProposedAlloc> proposedAllocationsSetup = scanner.GetProposedAllocations(req, scanFromTime, scanToTime, 0M, durationSeconds, 0M, 0M, 0M);
							foreach (ResourceAllocator.ProposedAlloc alloc in proposedAllocationsSetup)
							{
								proposedAllocationsForMe.Add(alloc);
								if (!setupAllocatedSegments.Contains(alloc.Segment))
									setupAllocatedSegments.Add(alloc.Segment);
							}
						}
						//Job-Section
						if (req.IsNeededForJob)
						{
							DateTime scanFromTime = jobFromTime;
							DateTime scanToTime = jobToTime;
                            TimeSpan ts = scanToTime - scanFromTime;
                            decimal durationSeconds = BxCoreUtility.DoubleToDecimal(ts.TotalSeconds);

                            ResourceScanner scanner = new ResourceScanner(myResCapSegManager, resourceIdentifierList, scanFromTime, scanToTime,
                                                                        isForward, true, req.Amount, 
                                                                        myParentSegment, myParentFromDateTime, myParentToDateTime,
                                                                        myParentSetupTime, myParentJobTime, myParentTeardownTime, myParentAllocatedQuantity, mySubAllocationRunStats,
                                                                        jobAllocatedSegments, previousAllocations); //Other job allocations
                            found = scanner.ScanGaplessRegions(durationSeconds);
							if (!found)
							{
								allocationErrorMessageIfError = BxPPSLocalization.L.CannotScanGaplessRegionForAllocationFormat(req.PreferredWorkCenter, scanFromTime, scanToTime);
								break;
							}
							List<ResourceAllocator.ProposedAlloc> proposedAllocationsJob = scanner.GetProposedAllocations(req, scanFromTime, scanToTime, quantity, 0M, durationSeconds, 0M, 0M);
							foreach (ResourceAllocator.ProposedAlloc alloc in proposedAllocationsJob)
							{
								proposedAllocationsForMe.Add(alloc);
								if (!jobAllocatedSegments.Contains(alloc.Segment))
									jobAllocatedSegments.Add(alloc.Segment);
							}
						}
						//Teardown-Section
						if (req.IsNeededForTeardown && !BxCoreUtility.IsEmpty(teardownTime))
						{
							DateTime scanFromTime = jobToTime;
							DateTime scanToTime = toTime;
                            TimeSpan ts = scanToTime - scanFromTime;
                            decimal durationSeconds = BxCoreUtility.DoubleToDecimal(ts.TotalSeconds);

                            ResourceScanner scanner = new ResourceScanner(myResCapSegManager, resourceIdentifierList, scanFromTime, scanToTime,
                                                                        isForward, true, req.Amount, 
                                                                        myParentSegment, myParentFromDateTime, myParentToDateTime,
                                                                        myParentSetupTime, myParentJobTime, myParentTeardownTime, myParentAllocatedQuantity, mySubAllocationRunStats,
                                                                        teardownAllcoatedSegments, previousAllocations); //Other teardown allocations
                            found = scanner.ScanGaplessRegions(durationSeconds);
							if (!found)
							{
								allocationErrorMessageIfError = BxPPSLocalization.L.CannotScanGaplessRegionForAllocationFormat(req.PreferredWorkCenter, scanFromTime, scanToTime);
								break;
							}
							List<ResourceAllocator.ProposedAlloc> proposedAllocationsTeardown = scanner.GetProposedAllocations(req, scanFromTime, scanToTime, 0M, 0M, 0M, durationSeconds, 0M);
							foreach (ResourceAllocator.ProposedAlloc alloc in proposedAllocationsTeardown)
							{
								proposedAllocationsForMe.Add(alloc);
								if (!teardownAllcoatedSegments.Contains(alloc.Segment))
									teardownAllcoatedSegments.Add(alloc.Segment);
							}
						}
					}                    
                }
                // For example, a job period of 08:10 to 11:45 gives 12900 s. Setup and teardown
                // are the spans on either side of the job period.
                TimeSpan tsAllocJobTime = jobToTime - jobFromTime;
                allocatedJobTime = BxCoreUtility.DoubleToDecimal(tsAllocJobTime.TotalSeconds);
                TimeSpan tsAllocSetupTime = jobFromTime - fromTime;
				allocatedSetupTime = BxCoreUtility.DoubleToDecimal(tsAllocSetupTime.TotalSeconds);
				TimeSpan tsAllocTeardownTime = toTime - jobToTime;
				allocatedTeardownTime = BxCoreUtility.DoubleToDecimal(tsAllocTeardownTime.TotalSeconds);
			}
			else
			{
				// On failure every output is cleared, and proposedAllocs is an empty list rather
				// than null.
				allocatedBeginDateTime = BxCoreUtility.NULL_Date;
				allocatedEndDateTime = BxCoreUtility.NULL_Date;
				allocatedSetupTime = allocatedJobTime = allocatedTeardownTime = 0M;
			}
			proposedAllocs = proposedAllocationsForMe;
			return found;
		}

        protected virtual List<BxPPSResourceIdentifier> GetResourceIdentifiersForRequirement(BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow req)
        {            
            List<BxPPSResourceIdentifier> resourceIdentifierList = new List<BxPPSResourceIdentifier>();
            ResourceAllocator.WCScalingTable wcScalingTable = new ResourceAllocator.WCScalingTable(); //Only with work center ScaleFactor == 1.0 for subalterns, so no scaling at all
            if (req.IsMandatoryResource)
            {
                // A mandatory requirement uses only its preferred work center.
                resourceIdentifierList.Add(new BxPPSResourceIdentifier(req.ResourceType, req.PreferredWorkCenter));
            }
            else //Not mandatory, use the resources in the resource scaling table, which are only the preferred + available resources
            {
                // Returns the dictionary's own list instance, so callers must not modify it. The
                // Feature key must be present in the dictionary.
                resourceIdentifierList = myResourceIdentifiersByFeature[req.Feature];
            }
            return resourceIdentifierList;
        }
	}
}
