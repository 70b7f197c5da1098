/*
 * Turns the MRP run's resource plans into typed dataset rows, and copies those rows and the
 * resources they use into a simulation results dataset. CreateResPlanDataTable first reserves one
 * sequence code per plan. It then builds an MRPResourcePlan table whose rows carry those codes,
 * adds the table to the statistics dataset and stores the row list on the statistics object.
 * SaveResourcePlanIntoSimulationDataSet clones such a row list into the simulation dataset.
 * LoadWorkCenterDataIntoSimulationDataSet does the same for work centers, employee resources,
 * tools and constraints that it looks up by code and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TxDataSets;
using BxDALInterfaces;
using BxDALInterfaces.DataObjects;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.BusinessServiceFramework.MRP;
using TxBOImplementations;
using BxLibCore;

namespace ValmeTor.BusinessServiceFramework
{
	public partial class BxPPSBSMRP
	{
		/// <summary>
		/// Does nothing when no resource plan manager is given, so the statistics object then gets
		/// neither the table nor the row list.
		/// </summary>
		private void CreateResPlanDataTable(MRP.MRPParameters parameters, MRP.MRPResourcePlanManager resourcePlanManager, MRP.BxPPSMRPStatistics mrpStatistic)
		{
			if (resourcePlanManager != null)
			{
				var resPlanMap2DocNo = new Dictionary<int, String>();
				var resPlan2SResPlan = new Dictionary<int, SResPlan>();
				String seqCode, dummy;
				// Reserves a block as large as the plan count so each plan gets its own code;
				// seqCode receives the first code of the block and is stepped forward once per
				// plan below.
				BxPPS_BLL.BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetSequenceService().GetBlock(resourcePlanManager.FullList.Count, out seqCode, out dummy);
				// Codes are assigned in a separate first pass because rows reference other plans'
				// codes through DueDateRef and RequirementRef, which may come later in the
				// enumeration; the Add calls throw if two plans share a Code.
				foreach (var plan in resourcePlanManager.FullList.Values)
				{
					resPlanMap2DocNo.Add(plan.Code, seqCode);
					resPlan2SResPlan.Add(plan.Code, plan);
					BxPPS_BLL.BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref seqCode);
				}
				List<BxPPSDataSets.BxPPSDataSet.MRPResourcePlanRow> resPlanRowList =
					new List<BxPPSDataSets.BxPPSDataSet.MRPResourcePlanRow>(resourcePlanManager.FullList.Count);
				BxPPSDataSets.BxPPSDataSet.MRPResourcePlanDataTable resPlanTable =
					BxPPSDataSets.BxPPSDataSet.Me.NewMRPResourcePlanDataTable();
				foreach (var plan in resourcePlanManager.FullList.Values)
				{
					var row = resPlanTable.NewMRPResourcePlanRow();
					// The reserved sequence code serves as both code and name, while the plan's
					// own integer code is kept in PlanIDTrans.
					row.Code = row.Name = resPlanMap2DocNo[plan.Code];
					row.PlanIDTrans = plan.Code;
					row.ScenarioID = parameters.ScenarioID;
					row.ScenarioCode = parameters.ScenarioCode;
					row.BeginDate = plan.BeginDate;
					row.BeginTime = plan.BeginTime;
					row.BeginDateTimeTrans = plan.BeginDateTime;
					row.DeltaQuantity = plan.DeltaQuantity;
					row.DocEntry = plan.DocEntry;
					// Falls back to DocEntry when the plan has no positive document number, e.g.
					// DocNumber 0 and DocEntry 512 give 512.
					row.DocNumber = plan.DocNumber > 0 ? plan.DocNumber : plan.DocEntry;
					row.DocLine = plan.DocLine;
					row.DueDate = plan.DueDate;
					row.DueTime = plan.DueTime;
					row.DueDateTimeTrans = plan.DueDateTime;
					// The referenced plan must be in FullList, otherwise the dictionary lookup
					// throws; without a reference the code is empty and the ID below is 0.
					row.DueDateRefCode = plan.DueDateRef != null
						? resPlanMap2DocNo[plan.DueDateRef.Code]
						: String.Empty;
					row.DueDateRefIDTrans = plan.DueDateRef != null ? plan.DueDateRef.Code : 0;
					row.EndDate = plan.EndDate;
					row.EndTime = plan.EndTime;
					row.EndDateTimeTrans = plan.EndDateTime;
					row.IsBaseUoM = plan.IsBaseUoM;
					row.JobDuration = plan.JobDuration;
					row.JobQuantity = plan.JobQuantity;
					row.JobTime = plan.JobTime;
					row.MainProductCode = plan.MainProductCode;
					row.MRPResourceType = plan.MRPResourceType;
					row.MRPResult = BxPPSDataSet.VVMRPResult.ToEnum(plan.MRPResult);
					row.MRPState = BxPPSDataSet.VVMRPState.ToEnum(plan.MRPState);
					row.MTOOrigin = plan.MTOOrigin;
					row.OperationCode = plan.OperationCode;
					row.OperationResourceType =
						BxPPSDataSet.VVOperationResourceType.ToEnum(plan.OperationResourceType);
					row.OrderOrigin = plan.OrderOrigin;
					// Several entry project codes become one comma-separated string, e.g. A and B
					// give "A,B"; a null list leaves the column null.
					row.ProjectCodeEnter = plan.ProjectCodeEnter != null
						? String.Join(",", plan.ProjectCodeEnter)
						: null;
					row.ProjectCodeExit = plan.ProjectCodeExit;
					row.Quantity = plan.Quantity;
					row.ResourceCode = plan.ResourceCode;
					row.RequirementRefCode = plan.RequirementRef != null
						? resPlanMap2DocNo[plan.RequirementRef.Code]
						: String.Empty;
					row.RequirementRefIDTrans = plan.RequirementRef != null
						? plan.RequirementRef.Code
						: 0;
					row.SafetyDuration = plan.SafetyDuration;
					row.SetupDuration = plan.SetupDuration;
					row.TeardownDuration = plan.TeardownDuration;
					row.TotalQuantity = plan.TotalQuantity;
					row.UoM = plan.UoM;
					row.WarehouseCode = plan.Warehouse;
					row.WarehouseQuantity = plan.WarehouseQuantity;
					// The subtype checks are independent, so a plan gets the extra columns of each
					// subtype it matches; other plans leave these columns unset.
					if (plan is SResPlanSalesForecast)
					{
						var forecastResPlan = plan as SResPlanSalesForecast;
						row.ForecastCode = forecastResPlan.ForecastCode;
					}
					if (plan is SResPlanProductionOrderLine)
					{
						var prodResPlan = plan as SResPlanProductionOrderLine;
						// Each production-order window is stored three ways: the date part, the
						// time part and the full DateTime in the Trans column.
						row.EarliestBeginDate = BxCoreUtility.SplitDateTimeIntoDatePart(prodResPlan.EarliestBeginDateTime);
						row.EarliestBeginTime = BxCoreUtility.SplitDateTimeIntoTimePart(prodResPlan.EarliestBeginDateTime);
						row.EarliestBeginDateTimeTrans = prodResPlan.EarliestBeginDateTime;
						row.EarliestDueDate = BxCoreUtility.SplitDateTimeIntoDatePart(prodResPlan.EarliestDueDateTime);
						row.EarliestDueTime = BxCoreUtility.SplitDateTimeIntoTimePart(prodResPlan.EarliestDueDateTime);
						row.EarliestDueDateTimeTrans = prodResPlan.EarliestDueDateTime;
						row.PreferredBeginDate = BxCoreUtility.SplitDateTimeIntoDatePart(prodResPlan.PreferredBeginDateTime);
						row.PreferredBeginTime = BxCoreUtility.SplitDateTimeIntoTimePart(prodResPlan.PreferredBeginDateTime);
						row.PreferredBeginDateTimeTrans = prodResPlan.PreferredBeginDateTime;
						row.PrefereedDueDate = BxCoreUtility.SplitDateTimeIntoDatePart(prodResPlan.PreferredDueDateTime);
						row.PreferredDueTime = BxCoreUtility.SplitDateTimeIntoTimePart(prodResPlan.PreferredDueDateTime);
						row.PreferredDueDateTimeTrans = prodResPlan.PreferredDueDateTime;
						row.LatestBeginDate = BxCoreUtility.SplitDateTimeIntoDatePart(prodResPlan.LatestBeginDateTime);
						row.LatestBeginTime = BxCoreUtility.SplitDateTimeIntoTimePart(prodResPlan.LatestBeginDateTime);
						row.LatestBeginDateTimeTrans = prodResPlan.LatestBeginDateTime;
						row.LatestDueDate = BxCoreUtility.SplitDateTimeIntoDatePart(prodResPlan.LatestDueDateTime);
						row.LatestDueTime = BxCoreUtility.SplitDateTimeIntoTimePart(prodResPlan.LatestDueDateTime);
						row.LatestDueDateTimeTrans = prodResPlan.LatestDueDateTime;
						row.ReferredOperationCode = prodResPlan.ReferredOperationItemCode;
					}
					if (plan is SResPlanSalesOrderLine)
					{
						var prodResPlan = plan as SResPlanSalesOrderLine;
						row.TreeType = prodResPlan.TreeType;
					}
					resPlanTable.AddMRPResourcePlanRow(row);
					resPlanRowList.Add(row);
				}
				// The row list holds the same rows as the table, so
				// SaveResourcePlanIntoSimulationDataSet can copy them from the statistics object
				// without reading the dataset.
				mrpStatistic.Dataset.Tables.Add(resPlanTable);
				mrpStatistic.ResPlanDataTable = resPlanRowList;
			}
		}

		protected void SaveResourcePlanIntoSimulationDataSet(List<BxPPSDataSets.BxPPSDataSet.MRPResourcePlanRow> resourcePlans,
			BxPPSDataSets.BxPPSDataSet simulationResultsDataSet)
		{
			BxPPSDataSets.BxPPSDataSet.MRPResourcePlanDataTable dataTable
				= simulationResultsDataSet.MRPResourcePlan;
			// Each row is cloned into a new row of the target table because an ADO.NET DataRow can
			// belong to only one table; the source rows stay where they are.
			foreach (var resPlanRow in resourcePlans)
			{
				dataTable.AddMRPResourcePlanRow(
					BxCoreUtility.CloneRowTyped(resPlanRow, dataTable.NewMRPResourcePlanRow()));
			}
		}

		protected void LoadWorkCenterDataIntoSimulationDataSet(List<BxPPSResourceIdentifier> resourceIdentifiers,
		BxPPSDataSets.BxPPSDataSet simulationResultsDataSet)
		{
			// A null list leaves the dataset unchanged, just as an empty list does.
			if (resourceIdentifiers == null) return;
			foreach (var identifier in resourceIdentifiers)
			{
				// Each branch fetches the resource row through GetResource, casts it to the typed
				// row of its kind and clones it into the matching table of the simulation dataset.
				switch (identifier.ResourceType)
				{
					case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
						BxPPSDataSet.WorkCenterDataTable workCenterTable
							= simulationResultsDataSet.WorkCenter;
						var loadedWorkCenter = BxCoreUtility.CloneRowTyped(GetResource(identifier.ResourceCode, identifier.ResourceType)
							as BxPPSDataSet.WorkCenterRow,
							workCenterTable.NewWorkCenterRow());
						workCenterTable.AddWorkCenterRow(loadedWorkCenter);
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.EmpResource:
						BxPPSDataSet.EmpResourceDataTable empResTable
							= simulationResultsDataSet.EmpResource;
						var loadedEmpRes = BxCoreUtility.CloneRowTyped(GetResource(identifier.ResourceCode, identifier.ResourceType)
							as BxPPSDataSet.EmpResourceRow,
							empResTable.NewEmpResourceRow());
						empResTable.AddEmpResourceRow(loadedEmpRes);
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.Tool:
						BxPPSDataSet.ToolDataTable toolTable
							= simulationResultsDataSet.Tool;
						var loadedTool = BxCoreUtility.CloneRowTyped(GetResource(identifier.ResourceCode, identifier.ResourceType)
							as BxPPSDataSet.ToolRow,
							toolTable.NewToolRow());
						toolTable.AddToolRow(loadedTool);
						break;
					case BxPPSDataSet.VVOperationResourceTypeEnum.Constraint:
						BxPPSDataSet.ConstraintDataTable constraintTable
							= simulationResultsDataSet.Constraint;
						var loadedConstraint = BxCoreUtility.CloneRowTyped(GetResource(identifier.ResourceCode, identifier.ResourceType)
							as BxPPSDataSet.ConstraintRow,
							constraintTable.NewConstraintRow());
						constraintTable.AddConstraintRow(loadedConstraint);
						break;
					// A resource type outside these four stops the load with an exception naming
					// the type; rows already cloned for earlier identifiers stay in the dataset.
					default:
						throw new Exception(BxPPSLocalization.C.ExceptionUnhandledResourceType
							(identifier.ResourceType.ToString()));
				};

			}
		}
	}
}
