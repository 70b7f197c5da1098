/*
 * Supplies the work-center variant of the shared feature grid: the overrides bind the base grid to
 * the work-center feature table, its code column and resource type, and route feature and resource
 * lookups to work-center queries.
 */
using System.Data;

using BxLib;

using BxPPSDataSets;

namespace ValmeTor
{
    namespace BxPPSForms
    {
		public class Grd_WorkCenterFeatures
			: Grd_ResourceAndFeatureBase
		{
			protected override BxPPSDataSet.IResourceFeatureDataTable ResourceFeatureTable
			{
				get { return BxPPSDataSet.Me.WorkCenterFeatures; }
			}

			protected override BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
			{
				get { return BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter; }
			}

			protected override DataColumn ResourceFeatureTableCodeColumn
			{
				get { return BxPPSDataSet.Me.WorkCenterFeatures.CodeColumn; }
			}

			protected override BxPPSDataSet.IResourceFeatureDataTable GetNewResourceFeaturesDataTable()
			{
				return BxPPSDataSet.Me.NewWorkCenterFeaturesDataTable();
			}

			public Grd_WorkCenterFeatures(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
				: base(app, parent, layoutConditions, rows)
			{
			}

			/// <summary>
			/// Returns the first work center the query reports for the feature, or null when none
			/// is found; which one comes first depends on the query's row order.
			/// </summary>
			public override BxPPSDataSet.IResourceRow GetFirstResourceForFeature(string featureCode)
			{
				BxPPSDataSet.WorkCenterDataTable resources = base.App.BLLModulesManager.GetBLLModule().WorkCentersQueryForFeature(base.App.DBConnectionParams, featureCode, false);
				if (resources.Count > 0)
				{
					return resources[0];
				}

                return null;
			}

			/// <summary>
			/// Stored features for one work center code; Frm_WorkCenter runs the same query to
			/// compare stored features with the grid.
			/// </summary>
			public override BxPPSDataSet.IResourceFeatureDataTable ResourceFeaturesQuery(string resourceCode)
			{
				return base.App.BLLModulesManager.GetBLLModule().WorkCenterFeaturesQuery(base.App.DBConnectionParams, resourceCode);
			}
		}
	}
}
