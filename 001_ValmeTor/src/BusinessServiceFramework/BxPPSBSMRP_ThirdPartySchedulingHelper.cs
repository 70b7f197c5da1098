/*
 * Supports external scheduling in two ways: it frees the resource allocations of given production
 * orders, and it finds production orders whose bookings no longer fit changed shift plan days.
 * ThirdPartySchedulingRemoveAllocations gathers the orders' date range and the work center
 * features they touch, then builds capacities. It loads the allocations for that range into an
 * MRPDataHolder, frees each order's allocations inside one ADO.NET transaction and then writes the
 * capacity segment changes. The item and BOM caches are cleared before this work, and released and
 * cleared again afterwards whether or not it fails.
 */
using System;
using System.Collections.Generic;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxDALInterfaces;
using ValmeTor.BusinessObjectFramework;
using TxDataSets;

namespace ValmeTor.BusinessServiceFramework
{
	public partial class BxPPSBSMRP
	{
		private void ThirdPartySchedulingRemoveAllocations(ValmeTor appCore, String transactionID, DateTime? requestDate, List<BxPPSDataObjectSet.ProductionOrdersObjectRow> bxProductionOrders, List<TxDataSet.LogRow> results)
		{
			// Returning early for an empty list also avoids a load window built from the MaxValue
			// and MinValue starting dates.
			if (bxProductionOrders.Count == 0) return;

			var mrpParameters =
				MRP.MRPParameters.CreateMRPParametersForProdOrderList(App, bxProductionOrders);
			var mrpDataHolder = new MRP.MRPDataHolder(App);
			ClearItemAndBOMCaches();
			var mrpStatistic = new MRP.BxPPSMRPStatistics(App, false);

			var checkFeaturesOfWorkCenters = new SortedList<string, string>();
			var fixWorkCentersNotToWorking = new SortedList<string, bool>();
			{
				var prodOrderKeys = new List<int>();
				DateTime minBeginDate = DateTime.MaxValue;
				DateTime maxEndDate = DateTime.MinValue;
				// One pass collects the SBO entries plus the earliest begin and latest end, e.g.
				// orders running 3–5 May and 4–8 May give 3 May to 8 May.
				foreach (var bxProdOrder in bxProductionOrders)
				{
					prodOrderKeys.Add(bxProdOrder.AbsoluteEntrySBO);
					if (bxProdOrder.BeginDate < minBeginDate)
						minBeginDate = bxProdOrder.BeginDate;
					if (bxProdOrder.EndDate > maxEndDate)
						maxEndDate = bxProdOrder.EndDate;
				}

				var prodOrderAllocations = App.BLLModulesManager.GetBLLModule().ResourceAllocationsGetByProdOrderDocEntries
					(App.DBConnectionParams, prodOrderKeys);
				foreach (var bxProdOrder in bxProductionOrders)
				{
					CollectFeaturesAndFixResourcesFromProdOrder(bxProdOrder,
						ref checkFeaturesOfWorkCenters, ref fixWorkCentersNotToWorking);
					// Features of each work center an order is already booked on are added too, so
					// the capacity generation and allocation loading below also cover those
					// centers; the ContainsKey check keeps each feature once.
					foreach (BxPPSDataSet.ResourceAllocationRow row in prodOrderAllocations.FindRowsByDocEntry(bxProdOrder.AbsoluteEntrySBO))
					{
						var featuresOfAllocated = App.BLLModulesManager.GetBLLModule().WorkCenterFeaturesQuery
							(App.DBConnectionParams, row.ResourceCodeTrans);
						foreach (var featureMap in featuresOfAllocated)
						{
							if (checkFeaturesOfWorkCenters.ContainsKey(featureMap.Feature) == false)
								checkFeaturesOfWorkCenters.Add(featureMap.Feature, featureMap.Feature);
						}
					}
				}

				LoadFeatureWorkCenterLimitsIntoCache(ref checkFeaturesOfWorkCenters);

				try
				{
					MRP.ResourceAllocator.GenerateResourceCapacities(App, ServiceManager,
						mrpParameters, checkFeaturesOfWorkCenters);
				}
				catch (Exception x)
				{
					throw new Exception(BxPPSLocalization.L.CannotRunMRP, x);
				}
				finally
				{
				}
				try
				{
					List<BxPPSResourceIdentifier> frozenResourceIdentifiers =
						new List<BxPPSResourceIdentifier>();
					// The window is widened by one day on each side of the orders' range, e.g. 3–8
					// May becomes 2–9 May.
					MRP.ResourceAllocator.LoadAllAllocationsAndCapacities
						(App, checkFeaturesOfWorkCenters, minBeginDate.AddDays(-1), maxEndDate.AddDays(1),
							mrpDataHolder, frozenResourceIdentifiers);
					using (BxDALInterfaces.BxIADONETTransaction adoTX =
						App.BLLModulesManager.GetBLLModule().StartADONETTransaction())
					{
						try
						{
							// All orders are freed in one transaction: a failure on any order
							// rolls back the frees for all of them and rethrows with the same
							// message.
							foreach (var bxProdOrder in bxProductionOrders)
							{
								FreeAllocationsForAllResourcesForProdOrderInTX(mrpDataHolder, adoTX, bxProdOrder);
							}
							adoTX.Commit();
						}
						catch (Exception x)
						{
							adoTX.Rollback();
							throw new Exception(x.Message, x);
						}
					}
					// Capacity segment changes are written only after the transaction has
					// committed; any failure from loading up to this point is wrapped in the
					// MRPAllocationError exception.
					CommitCapSegManagersChangesIntoDatabase(mrpDataHolder);
				}
				catch (Exception x)
				{
					throw new Exception(BxPPSLocalization.L.MRPAllocationError, x);
				}
				finally
				{
					ReleaseItemAndBOMCaches();
					ClearItemAndBOMCaches();
				}
			}
		}

		/// <summary>
		/// Adds to conflictDocEntries each production order that has a booking on a changed shift
		/// plan day not lying fully inside any of that day's shifts.
		/// </summary>
		private void ThirdPartySchedulingCollectShiftPlanConflicts(ValmeTor appCore, String transactionID, DateTime? requestDate,
			List<BxPPSDataSet.ShiftPlanDayRow> extShiftPlanDays, List<int> conflictDocEntries, List<TxDataSet.LogRow> results)
		{
			Dictionary<int, int> collectedDocEntries = new Dictionary<int, int>();
			foreach (var shiftPlanDayRow in extShiftPlanDays)
			{
				string shiftPlanCodeAlloc = shiftPlanDayRow.ShiftPlan;
				// The resource type comes from the day row's Comment parsed as an integer, and the
				// shift plan code is the single resource code queried for that one date.
				BxPPSDataSet.VVOperationResourceTypeEnum resourceTypeAlloc = BxPPSDataSet.VVOperationResourceType.ToEnum(BxCoreUtility.IntParse(shiftPlanDayRow.Comment));
				List<string> resourceCodeListAlloc = new List<string>();
				resourceCodeListAlloc.Add(shiftPlanCodeAlloc);
				var resourceAllocationsSet = App.BLLModulesManager.GetBLLModule().ResourceAllocationsQueryByResourcesAndWithinDays(App.DBConnectionParams,
					resourceTypeAlloc, resourceCodeListAlloc, shiftPlanDayRow.Date, shiftPlanDayRow.Date);
				if (resourceAllocationsSet.Count > 0)
				{
					var shifts = App.BLLModulesManager.GetBLLModule().ShiftQueryByShiftDayType(App.DBConnectionParams, shiftPlanDayRow.ShiftDayType);
					foreach (var alloc in resourceAllocationsSet)
					{
						// collectedDocEntries spans all days, so each production order is added to
						// conflictDocEntries at most once even when several of its bookings
						// conflict.
						if (!collectedDocEntries.ContainsKey(alloc.ProductionOrderDocEntry))
						{
							BxTime allocTimeFrom = alloc.TimeFrom;
							BxTime allocTimeTo = alloc.TimeTo;
							// An end time of 00:00 means midnight at the end of the day, so it
							// becomes 24:00; a booking from 22:00 to 00:00 is then covered by an
							// 18:00–00:00 shift.
							if (allocTimeTo.TotalMinutes == 0) allocTimeTo = new BxTime(24, 0);
							bool coveredByShift = false;
							foreach (var shift in shifts)
							{
								BxTime shiftTimeFrom = shift.FromTime;
								BxTime shiftTimeTo = shift.ToTime;
								if (shiftTimeTo.TotalMinutes == 0) shiftTimeTo = new BxTime(24, 0);
								// A booking conflicts if no shift contains it; a shift does not
								// contain it if it starts after it begins or ends before it ends;
								// for example, a booking from 06:00 to 14:00 is not contained in
								// a 07:00–15:00 shift.
								if (!((shiftTimeFrom > allocTimeFrom)
								|| (shiftTimeTo < allocTimeTo)
								))
								{
									coveredByShift = true;
									break;
								}
							}
							// A booking on a day type with no shifts is never covered, so its
							// order is always reported.
							if (!coveredByShift)
							{
								conflictDocEntries.Add(alloc.ProductionOrderDocEntry);
								collectedDocEntries.Add(alloc.ProductionOrderDocEntry, alloc.ProductionOrderDocEntry);
							}
						}
					}
				}
			}

		}
	}
}
