/*
 * Shows and edits the resource requirements of a production order operation on a tab page.
 * LoadFromDataRow splits the operation's requirements in two. The work center requirement goes
 * into the folder's own feature, mandatory and preferred-resource fields, and every other
 * requirement goes into the nested grid. GetDataTable reverses this: it takes the grid's rows and
 * appends a work center row built from the folder fields. The grid is created in
 * InitializeComponent only when multi-dimension allocation is configured, so both the load and the
 * save path check it for null. The nested grid maps its base class onto the
 * ProductionOrderOperationResourceRequirements table, resolves display names in FillGrid, and uses
 * myDeletedRows during a save to flag rows as deleted.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Collections.Generic;


using BxLib;
using BxLibCore;
using BxPPSDataSets;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSImplementations.BxPPSBOImplementations;
using BxPPSLocalization;
using static BxPPSDataSets.BxPPSDataSet;

namespace ValmeTor.BxPPSForms {
	public class Fdr_ProdOrderOpDetailsResReq : Fdr_OperationResReqBase {
        #region BxForm overrides

        public const string FOLDER_ID = "BXPPSRsRq";
        public const string UID_GRIDREQUIREMENTS = "BXPPSRqGrd";
        /// <summary>
        /// Casts the base container, so the folder must be hosted by Frm_ProdOrderOperationDetails
        /// or this getter throws; GetDataTable reads OperationCode and ObjEntry through it.
        /// </summary>
        public new Frm_ProdOrderOperationDetails ContainerForm {
			get { return (Frm_ProdOrderOperationDetails)base.ContainerForm; }
		}

		/// <summary>
		/// Typed view of the base grid field; it is null when InitializeComponent did not create
		/// the grid.
		/// </summary>
		public ProdOrderOpResReqGrid ResourceRequirementsGrid {
			get { return (ProdOrderOpResReqGrid)myResourceRequirementsGrid; }
		}

		public Fdr_ProdOrderOpDetailsResReq(BxApplication app, BxTabStrip parent):
            base(app, parent, BxPPSLocalization.L.ResourceRequirements, FOLDER_ID) {}

        /// <summary>
        /// The base runs first so the folder's fields exist. The grid is then added with 10 rows as
        /// a non-system grid, and only when the allocation setting is on.
        /// </summary>
        public override void InitializeComponent() {
            base.InitializeComponent();
            if (App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
                myResourceRequirementsGrid = new ProdOrderOpResReqGrid(App, this, new BxLayoutConditions(2, true, 5), UID_GRIDREQUIREMENTS, 10, false, null);
        }

        /// <summary>
        /// A null operation leaves the folder untouched.
        /// </summary>
        public void LoadFromDataRow(ProductionOrderOperationObjectRow prodOrderOp) {
            if (prodOrderOp != null) {
                // Requirements are queried by the operation's Code only when missing, and the
                // result is stored on the row, so later loads of the same object skip the query.
                if (prodOrderOp.ResourceRequirements == null)
                    prodOrderOp.ResourceRequirements = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationResourceRequirementsQueryByObjEntry(App.DBConnectionParams, prodOrderOp.Code);
                // When the operation has no work center requirement, the feature, mandatory and
                // preferred fields keep whatever values they already held.
                var wcRow = prodOrderOp.ResourceRequirements.FindRowByResourceTypeWorkCenter();

                if (wcRow != null)
                {
                    myFeature.SetValues(wcRow.Feature, wcRow.FeatureNameTrans);
                    myIsMandatoryResource.ValueAsBool = wcRow.IsMandatoryResource;
                    myPreferredResource.SetValues(wcRow.PreferredWorkCenter, wcRow.PreferredResourceNameTrans);
                }
                var requirements = prodOrderOp.ResourceRequirements.FindRowsByResourceTypeNotWorkCenter(false);
                // Without a grid, the non-work-center requirements are read but not displayed.
                if (ResourceRequirementsGrid != null)
                    ResourceRequirementsGrid.FillGrid(requirements, false);
            }
        }

        /// <summary>
        /// The grid rows come first and the work center row is appended last, so a list holds the
        /// work center row even when the grid is missing or empty.
        /// </summary>
        public ProductionOrderOperationResourceRequirementsObjectList GetDataTable() {
            ProductionOrderOperationResourceRequirementsObjectList dt;
            if (ResourceRequirementsGrid != null)
                dt = ResourceRequirementsGrid.GetDataTable();
            else
                dt = new ProductionOrderOperationResourceRequirementsObjectList();

			//---- Work Center Data

			var workCenterRow = new ProductionOrderOperationResourceRequirementsObjectRow();
			workCenterRow.Feature = myFeature.ValueAsString;
			workCenterRow.FeatureNameTrans = myFeature.RightValueAsString;
            workCenterRow.IsMandatoryResource = myIsMandatoryResource.ValueAsBool;    
            workCenterRow.PreferredWorkCenter = myPreferredResource.ValueAsString;
			workCenterRow.PreferredResourceNameTrans = myPreferredResource.RightValueAsString;
			// The operation keys come from the container form, not from the loaded row, so the
			// container must already hold the current operation.
			workCenterRow.OperationCode = ContainerForm.OperationCode;
			workCenterRow.ProductionOrderOperationID = ContainerForm.ObjEntry;
			workCenterRow.ResourceType = VVOperationResourceTypeEnum.WorkCenter;
            // Each call builds a fresh work center row with the same fixed Code and Name.
            workCenterRow.Code = workCenterRow.Name = "1";

			dt.Add(workCenterRow);
            return dt;
		}
		#endregion

		/// <summary>
		/// These overrides tell the base folder which ProductionOrderOperation columns back the
		/// feature, mandatory and preferred-resource fields.
		/// </summary>
		protected override System.Data.DataColumn myFeatureColumn {
			get { return BxPPSDataSet.Me.ProductionOrderOperation.FeatureTransColumn; }
		}

		protected override System.Data.DataColumn myFeatureNameColumn {
			get { return BxPPSDataSet.Me.ProductionOrderOperation.FeatureNameTransColumn; }
		}

        protected override System.Data.DataColumn myIsMandatoryResourceColumn {
            get { return BxPPSDataSet.Me.ProductionOrderOperation.IsMandatoryWorkCenterTransColumn; }
        }

        protected override System.Data.DataColumn myPreferredResourceColumn {
            get { return BxPPSDataSet.Me.ProductionOrderOperation.PreferredWorkCenterTransColumn; }
        }

		protected override System.Data.DataColumn myPreferredResourceNameColumn {
			get { return BxPPSDataSet.Me.ProductionOrderOperation.PreferredWorkCenterNameTransColumn; }
		}

		/// <summary>
		/// Grid of the non-work-center requirements, bound to the
		/// ProductionOrderOperationResourceRequirements table through the column overrides below.
		/// </summary>
		public class ProdOrderOpResReqGrid: Grd_OperationResourceRequirementsGridBase {
			
            public new Frm_ProdOrderOperationDetails ContainerForm {
				get { return (Frm_ProdOrderOperationDetails)base.ContainerForm; }
			}

			protected override System.Data.DataTable myRequirementsDataTable {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements; }
			}

			protected override System.Data.DataColumn myCodeDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.CodeColumn; }
			}

			protected override System.Data.DataColumn myNameDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.NameColumn; }
			}

			protected override System.Data.DataColumn myFeatureCodeDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.FeatureColumn; }
			}

			protected override System.Data.DataColumn myFeatureNameDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.FeatureNameTransColumn; }
			}

			/// <summary>
			/// PreferredWorkCenter holds the resource code for every resource type, and FillGrid
			/// looks up employees, tools and constraints by this same column.
			/// </summary>
			protected override System.Data.DataColumn myResourceCodeDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.PreferredWorkCenterColumn; }
			}

			protected override System.Data.DataColumn myResourceNameDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.PreferredResourceNameTransColumn; }
			}

			protected override System.Data.DataColumn myIsMandatoryResourceDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.IsMandatoryResourceColumn; }
			}

			protected override System.Data.DataColumn myResourceTypeDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.ResourceTypeColumn; }
			}

			protected override System.Data.DataColumn myAmountDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.AmountColumn; }
			}

			protected override System.Data.DataColumn myIsNeededForSetupDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.IsNeededForSetupColumn; }
			}

			protected override System.Data.DataColumn myIsNeededForJobDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.IsNeededForJobColumn; }
			}

			protected override System.Data.DataColumn myIsNeededForTeardownDataColumn {
				get { return BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements.IsNeededForTeardownColumn; }
			}

			public ProdOrderOpResReqGrid(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam):
				base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam) {
			}

			/// <summary>
			/// Both tracking lists are reset on each call so codes from an earlier save do not
			/// carry over; SetCustomFieldsOnSave adds codes to myDeletedRows.
			/// </summary>
			public ProductionOrderOperationResourceRequirementsObjectList GetDataTable() {
				var dt = new ProductionOrderOperationResourceRequirementsObjectList();
				
				myCreatedRows = new List<string>();
				myDeletedRows = new List<string>();

				var table = BxPPSDataSet.Me.NewProductionOrderOperationResourceRequirementsDataTable();
				
				SaveToDataTable(table);
				dt.LoadFromDataTableWithAllProperties(table);

				// A row is flagged by Code. For example, a row with Code "A" and an empty Feature
				// was recorded during the save, so here it gets HasBeenDeleted = true.
				foreach(var resReqRow in dt) {
					if (myDeletedRows.Contains(resReqRow.Code))
						resReqRow.HasBeenDeleted = true;
				}
				return dt;
			}

			/// <summary>
			/// Copies the typed row into an object row to read its values, and checks only rows
			/// with both Code and Name filled in.
			/// </summary>
			protected override void SetCustomFieldsOnSave(System.Data.DataRow row) {
				var resRequirementRow = (ProductionOrderOperationResourceRequirementsRow)row;
                var resReqRowObj = new ProductionOrderOperationResourceRequirementsObjectRow();
                resReqRowObj.LoadFromDataRowWithAllProperties(resRequirementRow);
                if (!BxCoreUtility.IsEmpty(resReqRowObj.Code) && !BxCoreUtility.IsEmpty(resReqRowObj.Name)) {
                    // An empty Feature is restored from the stored requirement with the same Code
                    // when one exists, and the row is recorded as deleted whether or not that
                    // lookup found anything.
                    if (BxCoreUtility.IsEmpty(resReqRowObj.Feature)) {
                        var dbRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationResourceRequirementsGetByCode(App.DBConnectionParams, resReqRowObj.Code);
                        if (dbRow != null) resRequirementRow.Feature = resReqRowObj.Feature = dbRow.Feature;
                        myDeletedRows.Add(resReqRowObj.Code);
                    }
                    // A ResourceType left at the enum default also records the row as deleted. A
                    // code can be added twice, which the Contains check in GetDataTable tolerates.
                    if (resReqRowObj.ResourceType == default(VVOperationResourceTypeEnum)) {
                        myDeletedRows.Add(resReqRowObj.Code);
                    }
                }

				// The operation keys are written after the base call, so these are the last values
				// the row receives, on both the data row and its object copy.
				base.SetCustomFieldsOnSave(row);
				resRequirementRow.OperationCode = resReqRowObj.OperationCode = ContainerForm.OperationCode;
				resRequirementRow.ProductionOrderOperationID = resReqRowObj.ProductionOrderOperationID = ContainerForm.ObjEntry;
			}

			/// <remarks>
			/// Throws exceptions whenever unknown Resource Type is found
			/// </remarks>
			public virtual void FillGrid(ProductionOrderOperationResourceRequirementsObjectList requirements, bool doFreeze) {

				// Distinct feature codes, plus resource codes grouped by type, let each lookup
				// table be queried once for all rows rather than once per row.
				var relatedFeatureCodes = new List<string>();
				var relatedResourceCodesByType = new BxDictionary<VVOperationResourceTypeEnum, List<string>>();

			    foreach (ProductionOrderOperationResourceRequirementsObjectRow row in requirements) {
			        if (!relatedFeatureCodes.Contains(row.Feature)) relatedFeatureCodes.Add(row.Feature);
			        if (!relatedResourceCodesByType.ContainsKey(row.ResourceType)) relatedResourceCodesByType.Add(row.ResourceType, new List<string>());
			        if (!relatedResourceCodesByType[row.ResourceType].Contains(row.PreferredWorkCenter)) relatedResourceCodesByType[row.ResourceType].Add(row.PreferredWorkCenter);
			    }

				ResourceFeatureDataTable resourceFeatureDataTable = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeaturesQueryForFeatureList(App.DBConnectionParams, relatedFeatureCodes, 0);

                // A resource type absent from the requirements gets a new empty table and no
                // query.
                WorkCenterDataTable workCenterDataTable;
                if (relatedResourceCodesByType.ContainsKey(VVOperationResourceTypeEnum.WorkCenter))
                    workCenterDataTable = App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryByWorkCenterCodes(App.DBConnectionParams, relatedResourceCodesByType[VVOperationResourceTypeEnum.WorkCenter]);
                else
                    workCenterDataTable = BxPPSDataSet.Me.NewWorkCenterDataTable();

			    EmpResourceDataTable empResourceDataTable;
                if (relatedResourceCodesByType.ContainsKey(VVOperationResourceTypeEnum.EmployeeResource))
                    empResourceDataTable = App.BLLModulesManager.GetBLLModule().DataTableQueryByCodes<EmpResourceDataTable>(App.DBConnectionParams, relatedResourceCodesByType[VVOperationResourceTypeEnum.EmployeeResource]);
                else
                    empResourceDataTable = BxPPSDataSet.Me.NewEmpResourceDataTable();

                ToolDataTable toolDataTable;
                if (relatedResourceCodesByType.ContainsKey(VVOperationResourceTypeEnum.ToolResource))
                    toolDataTable = App.BLLModulesManager.GetMasterDataBLLModule().ToolsQueryByToolCodes(App.DBConnectionParams, relatedResourceCodesByType[VVOperationResourceTypeEnum.ToolResource]);
                else
                    toolDataTable = BxPPSDataSet.Me.NewToolDataTable();

                ConstraintDataTable constraintDataTable;
                if (relatedResourceCodesByType.ContainsKey(VVOperationResourceTypeEnum.ConstraintResource))
                    constraintDataTable = App.BLLModulesManager.GetMasterDataBLLModule().ConstraintsQueryByConstraintCodes(App.DBConnectionParams, relatedResourceCodesByType[VVOperationResourceTypeEnum.ConstraintResource]);
                else
                    constraintDataTable = BxPPSDataSet.Me.NewConstraintDataTable();

				// A row whose feature or resource is not found keeps its existing name texts.
				foreach (ProductionOrderOperationResourceRequirementsObjectRow currentRow in requirements) {

					ResourceFeatureRow resourceFeatureRow = resourceFeatureDataTable.FindRowByCode(currentRow.Feature);
					if (resourceFeatureRow != null) currentRow.FeatureNameTrans = resourceFeatureRow.Name;
				
					//---- Resource Name
				    switch (currentRow.ResourceType) {
						case VVOperationResourceTypeEnum.WorkCenter:
							WorkCenterRow workCenterRow = workCenterDataTable.FindRowByCode(currentRow.PreferredWorkCenter);
					        if (workCenterRow != null) currentRow.PreferredResourceNameTrans = workCenterRow.Name;
					        break;
						case VVOperationResourceTypeEnum.EmployeeResource:
							EmpResourceRow empResourceRow = empResourceDataTable.FindRowByCode(currentRow.PreferredWorkCenter);
				            if (empResourceRow != null) currentRow.PreferredResourceNameTrans = empResourceRow.Name;
				            break;
						case VVOperationResourceTypeEnum.ToolResource:
							ToolRow toolRow = toolDataTable.FindRowByCode(currentRow.PreferredWorkCenter);
				            if (toolRow != null) currentRow.PreferredResourceNameTrans = toolRow.Name;
				            break;
						case VVOperationResourceTypeEnum.ConstraintResource:
						    ConstraintRow constraintRow = constraintDataTable.FindRowByCode(currentRow.PreferredWorkCenter);
				            if (constraintRow != null) currentRow.PreferredResourceNameTrans = constraintRow.Name;
				            break;
						// Any resource type outside the four handled ones throws here, after all
						// queries have run and before the grid is reloaded, so the grid keeps its
						// previous content.
						default: 
				            throw new Exception(C.ExceptionUnhandledResourceType(currentRow.ResourceType.ToString()));
					}
				}
				// The object list is converted back to a typed DataTable because the base grid
				// loads from a table.
				ProductionOrderOperationResourceRequirementsDataTable dt = BxPPSDataSet.Me.NewProductionOrderOperationResourceRequirementsDataTable();
				requirements.SaveToDataTableWithAllProperties(dt);
				LoadFromDataTable(dt, doFreeze);
				// Runs after loading so it applies to the rows just filled.
				DisableSomeFields();
			}
		}
	}
}
