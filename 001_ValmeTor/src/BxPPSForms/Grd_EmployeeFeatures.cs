/*
 * Supplies the features grid used by the employee resource form, pointing the shared grid base at
 * the EmployeeFeatures table, its Code column and the employee resource type. Lookups go through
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
	public class Grd_EmployeeFeatures : Grd_ResourceAndFeatureBase
	{
		protected override IResourceFeatureDataTable ResourceFeatureTable
		{
			get { return BxPPSDataSet.Me.EmployeeFeatures; }
		}

		protected override BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
		{
			get { return BxPPSDataSet.VVOperationResourceTypeEnum.TYPE_EMP; }
		}

		protected override DataColumn ResourceFeatureTableCodeColumn
		{
			get { return BxPPSDataSet.Me.EmployeeFeatures.CodeColumn; }
		}

		/// <summary>
		/// Returns a new EmployeeFeatures table rather than the shared one held by BxPPSDataSet.Me.
		/// </summary>
		protected override IResourceFeatureDataTable GetNewResourceFeaturesDataTable()
		{
			return BxPPSDataSet.Me.NewEmployeeFeaturesDataTable();
		}

		public Grd_EmployeeFeatures(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
			: base(app, parent, layoutConditions, rows)
		{ }

		public override IResourceRow GetFirstResourceForFeature(string featureCode)
		{
			// Queries employee resources having the given feature code, passing false as the last
			// argument, and returns the first row, or null when none is found.
			EmpResourceDataTable empResourceTable = App.BLLModulesManager.GetBLLModule().EmpResourcesQueryForFeature(App.DBConnectionParams, featureCode, false);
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
			// Loads the feature rows of one employee resource code through the BLL.
			return App.BLLModulesManager.GetBLLModule().EmployeeFeaturesQuery(App.DBConnectionParams, resourceCode);
		}
	}
}
