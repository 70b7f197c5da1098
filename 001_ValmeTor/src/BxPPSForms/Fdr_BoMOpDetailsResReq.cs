/*
 * Edits the resource requirements of one bill-of-materials operation. The operation's work-center
 * requirement goes to header fields, and every other requirement goes to a grid that exists only
 * when the multi-dimension allocation setting is on; LoadFromDataRow and GetDataTable both allow
 * for the grid being null. GetDataTable rebuilds the full list as the grid rows plus one
 * work-center row built from the header fields. The nested grid looks up display names in master
 * data when it is filled. On save it round-trips rows through a temporary DataTable and marks each
 * row as added, deleted or modified using code lists that are reset on every call.
 */
using System;
using System.Collections.Generic;
using System.Data;

using SAPbouiCOM;
using BxLibCore;
using BxLib;
using BxPPSDataSets;
using BxPPSDataSets.SAPB1.VsaSys;
using BxPPSDataSets.SAPB1.VsaPp;
using BxPPSDataSets.SAPB1.Master;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;

//This class implements a Multi Dimension version of operation Resource Requirements functionality for Bill of Materials Operation Details


namespace ValmeTor.BxPPSForms
{
	public class Fdr_BoMOpDetailsResReq : Fdr_OperationResReqBase
	{
		#region IDs
		new public const string FOLDER_ID = "BXPPSRsRq";
		public const string UID_GRIDREQUIREMENTS = "BXPPSRqGrd";
		#endregion


		#region Load Operation Master Data

		#region Loading and Refreshing

		/// <summary>
		/// Requirements are queried by the operation Code only when the row has none yet, and they
		/// are then stored on the row. If no work-center row is found, the header fields keep their
		/// previous values.
		/// </summary>
		public void LoadFromDataRow(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bomOp)
		{
			//     Resource Requirements
			if (bomOp.ResourceRequirements == null)
				bomOp.ResourceRequirements = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationRequirementsQueryByObjEntry(App.DBConnectionParams, bomOp.Code);

			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow workCenterRow = bomOp.ResourceRequirements.FindRowByResourceTypeWorkCenter();
			if ( workCenterRow != null)
			{
				myFeature.SetValues(workCenterRow.Feature, workCenterRow.FeatureNameTrans);
				myIsMandatoryResource.ValueAsBool = workCenterRow.IsMandatoryResource;
				myPreferredResource.SetValues(workCenterRow.PreferredWorkCenter, workCenterRow.PreferredResourceNameTrans);
			}
			// When the grid does not exist these non-work-center rows are not shown.
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList requirements = bomOp.ResourceRequirements.FindRowsByResourceTypeNotWorkCenter(false);
			if (ResourceRequirementsGrid != null)
				ResourceRequirementsGrid.FillGrid(requirements, false);

		}

		/// <summary>
		/// The header-field row is always appended, even when its feature is empty, with fixed Code
		/// and Name "1" and type WorkCenterResource. Without a grid the result holds only that row.
		/// </summary>
		public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList GetDataTable()
		{
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList requirements;
			if (ResourceRequirementsGrid != null)
				requirements = ResourceRequirementsGrid.GetDataTable();
			else
				requirements = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();

			//     Add the Requirement for the selected Machine
			BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow MachRow = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow();
			MachRow.Feature = myFeature.ValueAsString;
			MachRow.FeatureNameTrans = myFeature.RightValueAsString;
			MachRow.IsMandatoryResource = myIsMandatoryResource.ValueAsBool;
			MachRow.PreferredWorkCenter = myPreferredResource.ValueAsString;
			MachRow.PreferredResourceNameTrans = myPreferredResource.RightValueAsString;
			MachRow.OperationCode = ContainerForm.OperationCode;
            MachRow.ProductTreeOperationID = ContainerForm.ObjEntry;
			MachRow.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenterResource;
			MachRow.Code = MachRow.Name = "1";
			requirements.Add(MachRow);

			return requirements;
		}
		#endregion

		#region Overrides
		/// <summary>
		/// These overrides bind the base header fields to ProductTreeOperation columns.
		/// </summary>
		protected override System.Data.DataColumn myFeatureColumn
		{
			get { return BxPPSDataSet.Me.ProductTreeOperation.FeatureTransColumn; }
		}

		protected override DataColumn myFeatureNameColumn
		{
			get { return BxPPSDataSet.Me.ProductTreeOperation.FeatureNameTransColumn; }
		}

		protected override DataColumn myIsMandatoryResourceColumn
		{
			get { return BxPPSDataSet.Me.ProductTreeOperation.IsMandatoryWorkCenterTransColumn; }
		}

		protected override DataColumn myPreferredResourceColumn
		{
			get { return BxPPSDataSet.Me.ProductTreeOperation.PreferredWorkCenterTransColumn; }
		}

		protected override DataColumn myPreferredResourceNameColumn
		{
			get { return BxPPSDataSet.Me.ProductTreeOperation.PreferredWorkCenterNameTransColumn; }
		}
		#endregion
		#endregion

		#region BxUIComponent Implementation

		public Frm_BoMOperationDetails ContainerForm
		{
			get { return ((Frm_BoMOperationDetails)base.ContainerForm); }
		}

		public Fdr_BoMOpDetailsResReq.BoMOpResReqGrid ResourceRequirementsGrid
		{
			get { return ((Fdr_BoMOpDetailsResReq.BoMOpResReqGrid)this.myResourceRequirementsGrid); }
		}

		public Fdr_BoMOpDetailsResReq(BxLib.BxApplication app, BxLib.BxTabStrip parent)
			:
			base(app, parent, L.ResourceRequirements, FOLDER_ID)
		{ }

		/// <summary>
		/// The grid is built only when the configuration flag is set. Otherwise
		/// ResourceRequirementsGrid stays null, and callers in this class check for that.
		/// </summary>
		public override void InitializeComponent()
		{
			base.InitializeComponent();

			if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
				myResourceRequirementsGrid = new BoMOpResReqGrid(App, this, new BxLayoutConditions(2, true, 5, false), UID_GRIDREQUIREMENTS, 7, false, null);
		}
		#endregion


		#region Internal Grid Class
		/// <summary>
		/// Maps the grid to ProductTreeOperationResourceRequirements columns. Its FillGrid and
		/// GetDataTable go through a temporary typed DataTable.
		/// </summary>
		public class BoMOpResReqGrid : Grd_OperationResourceRequirementsGridBase
		{
			public Frm_BoMOperationDetails ContainerForm
			{
				get { return (Frm_BoMOperationDetails)base.ContainerForm; }
			}

			protected override DataTable myRequirementsDataTable
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements; }
			}

			protected override DataColumn myCodeDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.CodeColumn; }
			}

			protected override DataColumn myNameDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.NameColumn; }
			}

			protected override DataColumn myFeatureCodeDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.FeatureColumn; }
			}

			protected override DataColumn myFeatureNameDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.FeatureNameTransColumn; }
			}

			protected override DataColumn myResourceCodeDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.PreferredWorkCenterColumn; }
			}

			protected override DataColumn myResourceNameDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.PreferredResourceNameTransColumn; }
			}

			protected override DataColumn myIsMandatoryResourceDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.IsMandatoryResourceColumn; }
			}

			protected override DataColumn myResourceTypeDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.ResourceTypeColumn; }
			}

			protected override DataColumn myAmountDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.AmountColumn; }
			}

			protected override DataColumn myIsNeededForSetupDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.IsNeededForSetupColumn; }
			}

			protected override DataColumn myIsNeededForJobDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.IsNeededForJobColumn; }
			}

			protected override DataColumn myIsNeededForTeardownDataColumn
			{
				get { return BxPPSDataSet.Me.ProductTreeOperationResourceRequirements.IsNeededForTeardownColumn; }
			}


			// Constructor
			public BoMOpResReqGrid(BxLib.BxApplication app, BxLib.BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam)
				: base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
			{
			}

			/// <summary>
			/// Grid rows are written into a temporary table, accepted and loaded back into the
			/// object list, and the table is then disposed. The two code lists are emptied first,
			/// so only codes recorded during this save affect the states below.
			/// </summary>
			public virtual BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList GetDataTable()
			{
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList resourceRequirements = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();

				myCreatedRows = new List<string>();
				myDeletedRows = new List<string>();

                BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable tempDataTable = BxPPSDataSet.Me.NewProductTreeOperationResourceRequirementsDataTable();

                resourceRequirements.SaveToDataTableWithAllProperties(tempDataTable);

				this.SaveToDataTable(tempDataTable, false);
				tempDataTable.AcceptChanges();
				resourceRequirements.LoadFromDataTableWithAllProperties(tempDataTable);
				
				BxPPSDataSet.ClearDisposeNullDataTable(tempDataTable);

				foreach (var requirement in resourceRequirements)
				{
					// The created list is checked first, so a code in both lists becomes Added. A
					// code found in neither list is marked Modified.
					if (myCreatedRows.Contains(requirement.Code)) requirement.RowState = System.Data.DataRowState.Added;
					else if (myDeletedRows.Contains(requirement.Code)) requirement.HasBeenDeleted = true;
					else requirement.RowState = System.Data.DataRowState.Modified;
				}

				return resourceRequirements;
			}

			/// <summary>
			/// Applies only to rows with both Code and Name set. A row with an empty feature gets
			/// its Feature back from the stored record with the same Code and is marked for
			/// deletion. A row of Undefined type is marked for deletion too. A code may be added
			/// twice, which does not change the Contains checks in GetDataTable.
			/// </summary>
			protected override void SetCustomFieldsOnSave(System.Data.DataRow row)
			{
				BxPPSDataSet.ProductTreeOperationResourceRequirementsRow requirement = (BxPPSDataSet.ProductTreeOperationResourceRequirementsRow)row;

				//      Special case for machines
				if (!BxCoreUtility.IsEmpty(requirement.Code) && !BxCoreUtility.IsEmpty(requirement.Name))
				{
					if (BxCoreUtility.IsEmpty(requirement.Feature))
					{
						BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow wRow = App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationResourceRequirementsGetByKey(App.DBConnectionParams, requirement.Code);
						requirement.Feature = wRow.Feature;
						myDeletedRows.Add(requirement.Code);
					}
					// 1- Row without a resource type: we always delete
					if (requirement.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.Undefined)
					{
						myDeletedRows.Add(requirement.Code);
					}
				}

				base.SetCustomFieldsOnSave(row);
				// These are assigned after the base call, so they replace whatever the base set on
				// these columns.
				requirement.OperationCode = ContainerForm.OperationCode;
                requirement.ProductTreeOperationID = ContainerForm.ObjEntry;
			}

			/// <summary>
			/// Fetches master data in one query per kind of resource instead of one per row. For
			/// example, requirements Labor E1, Labor E1 and Tool T1 give the resources {Labor:
			/// [E1], Tool: [T1]}. Only the labor and tool queries run, and the work-center and
			/// constraint tables are created empty.
			/// </summary>
			public virtual void FillGrid(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList requirements, bool doFreeze)
			{
				//      Collect codes
				List<string> features = new List<string>();
				BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>> resources = new BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, List<string>>();
				foreach (var requirement in requirements)
				{
					//          1-      Remove the duplicates
					if ( ! features.Contains(requirement.Feature)) features.Add(requirement.Feature);
					if (!resources.ContainsKey(requirement.ResourceType)) resources.Add(requirement.ResourceType, new List<string>());
					if (!resources[requirement.ResourceType].Contains(requirement.PreferredWorkCenter)) resources[requirement.ResourceType].Add(requirement.PreferredWorkCenter);
				}

				//     2-      Get the master data
				BxPPSDataSet.ResourceFeatureDataTable fetures = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeaturesQueryForFeatureList(App.DBConnectionParams, features, 0);
				
                BxPPSDataSet.WorkCenterDataTable workCenters;
				if (resources.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenterResource))
					workCenters = App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryByWorkCenterCodes(App.DBConnectionParams, resources[BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenterResource]);
				else
					workCenters = BxPPSDataSet.Me.NewWorkCenterDataTable();
				BxPPSDataSet.EmpResourceDataTable labors;
				if (resources.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.LaborResource))
					labors = App.BLLModulesManager.GetBLLModule().DataTableQueryByCodes<BxPPSDataSet.EmpResourceDataTable>(App.DBConnectionParams, resources[BxPPSDataSet.VVOperationResourceTypeEnum.LaborResource]);
				else
					labors = BxPPSDataSet.Me.NewEmpResourceDataTable();
				BxPPSDataSet.ToolDataTable tools;
				if (resources.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.ToolResource))
					tools = App.BLLModulesManager.GetMasterDataBLLModule().ToolsQueryByToolCodes(App.DBConnectionParams, resources[BxPPSDataSet.VVOperationResourceTypeEnum.ToolResource]);
				else
					tools = BxPPSDataSet.Me.NewToolDataTable();
				BxPPSDataSet.ConstraintDataTable constraints;
				if (resources.ContainsKey(BxPPSDataSet.VVOperationResourceTypeEnum.ConstraintResource))
					constraints = App.BLLModulesManager.GetMasterDataBLLModule().ConstraintsQueryByConstraintCodes(App.DBConnectionParams, resources[BxPPSDataSet.VVOperationResourceTypeEnum.ConstraintResource]);
				else
					constraints = BxPPSDataSet.Me.NewConstraintDataTable();

				//     3-      Fill the descriptions
				foreach (var requirement in requirements)
				{
					//          3.1-       Feature
					BxPPSDataSet.ResourceFeatureRow fetureRow = fetures.FindRowByCode(requirement.Feature);
					//          Fix for when the machine does not exist any more
					if (fetureRow != null)
						requirement.FeatureNameTrans = fetureRow.Name;

					//          3.2-       Actual Resource
					switch (requirement.ResourceType)
					{
						case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenterResource:
							BxPPSDataSet.WorkCenterRow workCenterRow = workCenters.FindRowByCode(requirement.PreferredWorkCenter);
							if (workCenterRow != null)
								requirement.PreferredResourceNameTrans = workCenterRow.Name;
							break;

						case BxPPSDataSet.VVOperationResourceTypeEnum.LaborResource:
							BxPPSDataSet.EmpResourceRow laborRow = labors.FindRowByCode(requirement.PreferredWorkCenter);
							if (laborRow != null)
								requirement.PreferredResourceNameTrans = laborRow.Name;
							break;

						case BxPPSDataSet.VVOperationResourceTypeEnum.ToolResource:
							BxPPSDataSet.ToolRow toolRow = tools.FindRowByCode(requirement.PreferredWorkCenter);
							if (toolRow != null)
								requirement.PreferredResourceNameTrans = toolRow.Name;
							break;

						case BxPPSDataSet.VVOperationResourceTypeEnum.ConstraintResource:
							BxPPSDataSet.ConstraintRow constraintRow = constraints.FindRowByCode(requirement.PreferredWorkCenter);
							if (constraintRow != null)
								requirement.PreferredResourceNameTrans = constraintRow.Name;
							break;

						// Only the four listed types are handled. Any other value, Undefined
						// included, throws and stops the fill before the grid is loaded.
						default:
							throw new Exception(C.ExceptionUnhandledResourceType(requirement.ResourceType.ToString()));
					}
				}

				// The list is converted through a temporary table that is disposed after loading.
				// DisableSomeFields runs after the rows are in place.
				BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable tempDataTable = BxPPSDataSet.Me.NewProductTreeOperationResourceRequirementsDataTable();

				requirements.SaveToDataTableWithAllProperties(tempDataTable);

				LoadFromDataTable(tempDataTable, doFreeze);
				BxPPSDataSet.ClearDisposeNullDataTable(tempDataTable);

				// Finish up
				DisableSomeFields();
			}
		}
		#endregion
	}
}
