/*
 * Supplies the features grid used by the constraint form, pointing the shared grid base at the
 * ConstraintFeatures table, its Code column and the constraint resource type. Lookups go through
 * the main BLL module with the application's connection parameters.
 */
using System.Data;
using BxDALInterfaces;
using BxDALforSBODB;
using BxDALforSBODIAPI;
using BxDALforADONET;
using BxLib;
using BxLib.DB;
using BxAppInformation;
using BxLibCore;
using BxLocalization;
using BxPPSDataSets;
using static BxPPSDataSets.BxPPSDataSet;
using BxPPSResources;
using BxPPSResources.UIResources;
using BxPPSBLLModules;
using BxPPSBLLModules.BLLModules;
using BxPPSDALModules;
using BxPPSDALModules.DALModules;
using BxExceptions;
using BxExceptions.PPSExceptions;
using BxExtensionModules;
using BxPPSContexts;
using ValmeTor.BusinessServiceFramework;

namespace ValmeTor.BxPPSForms
{
	public class Grd_ConstraintFeatures : Grd_ResourceAndFeatureBase
	{
		protected override IResourceFeatureDataTable ResourceFeatureTable
		{
			get { return BxPPSDataSet.Me.ConstraintFeatures; }
		}

		protected override BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
		{
			get { return BxPPSDataSet.VVOperationResourceTypeEnum.TYPE_CONSTRAINT; }
		}

		protected override DataColumn ResourceFeatureTableCodeColumn
		{
			get { return BxPPSDataSet.Me.ConstraintFeatures.CodeColumn; }
		}

		/// <summary>
		/// Returns a new ConstraintFeatures table rather than the shared one held by
		/// BxPPSDataSet.Me.
		/// </summary>
		protected override IResourceFeatureDataTable GetNewResourceFeaturesDataTable()
		{
			return BxPPSDataSet.Me.NewConstraintFeaturesDataTable();
		}

		public Grd_ConstraintFeatures(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
			: base(app, parent, layoutConditions, rows)
		{ }

		public override IResourceRow GetFirstResourceForFeature(string featureCode)
		{
			// Queries constraints having the given feature code, passing false as the last
			// argument, and returns the first row, or null when the query yields no rows.
			ConstraintDataTable empResourceTable = App.BLLModulesManager.GetBLLModule().ConstraintsQueryForFeature(App.DBConnectionParams, featureCode, false);
			if (empResourceTable.Count > 0) 
			{ 
				return empResourceTable[0];
			} 
			else
			{
				return null;
			}
		}

		public override IResourceFeatureDataTable ResourceFeaturesQuery(string resourceCode)
		{
			// Loads the feature rows of one constraint resource code through the BLL.
			return App.BLLModulesManager.GetBLLModule().ConstraintFeaturesQuery(App.DBConnectionParams, resourceCode);
		}
	}
}
