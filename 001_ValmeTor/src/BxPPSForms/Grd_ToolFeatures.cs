/*
 * Tool version of the resource-feature grid, which binds the base grid to the ToolFeatures table
 * and its Code column and reads tool data through the BLL module.
 */
using System.Data;
using BxLib;
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms
{
	public class Grd_ToolFeatures : Grd_ResourceAndFeatureBase
	{
		protected override BxPPSDataSets.BxPPSDataSet.IResourceFeatureDataTable ResourceFeatureTable
		{
			get { return BxPPSDataSet.Me.ToolFeatures; }
		}

		protected override BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
		{
			get { return BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Tool; }
		}

		protected override DataColumn ResourceFeatureTableCodeColumn
		{
			get { return BxPPSDataSets.BxPPSDataSet.Me.ToolFeatures.CodeColumn; }
		}

		protected override BxPPSDataSets.BxPPSDataSet.IResourceFeatureDataTable GetNewResourceFeaturesDataTable()
		{
			return BxPPSDataSets.BxPPSDataSet.Me.NewToolFeaturesDataTable();
		}

		public Grd_ToolFeatures(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
			: base(app, parent, layoutConditions, rows)
		{
		}

		/// <summary>
		/// Queries the tools that have the feature and returns the first one, or null when none has
		/// it.
		/// </summary>
		public override BxPPSDataSets.BxPPSDataSet.IResourceRow GetFirstResourceForFeature(string featureCode)
		{
			BxPPSDataSet.ToolDataTable table = App.BLLModulesManager.GetBLLModule().ToolsQueryForFeature(App.DBConnectionParams, featureCode, false);

			if (table.Count > 0)
			{
				return table[0];
			}

			return null;
		}

		/// <summary>
		/// Returns the feature rows of a single tool, selected by its code.
		/// </summary>
		public override BxPPSDataSets.BxPPSDataSet.IResourceFeatureDataTable ResourceFeaturesQuery(string resourceCode)
		{
			return App.BLLModulesManager.GetBLLModule().ToolFeaturesQuery(App.DBConnectionParams, resourceCode);
		}
	}
}
