/*
 * Configures the shared resource-and-feature form for employee resources. The overrides select the
 * EmpResource and EmployeeFeatures tables and the employee resource type, and add an employee
 * lookup field set. They also supply the Grd_EmployeeFeatures grid and the employee
 * choose-from-list. The quantity is fixed at 1, the chosen employee's ID is stored in
 * EmpResourceRow.EmployeeID, and choosing an employee fills the resource name.
 */
using System.Data;
using SAPbouiCOM;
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
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Frm_EmpResource : Frm_ResourceAndFeatureBase
	{
		#region Constants

		public const string FORM_TYPE_CODE = "BXPPSEmpR";

		#endregion

		protected BxPPSEmployeeFKFieldSet myEmployeeFKFieldSet;

		protected override IResourceDataTable ResourceTable
		{
			get { return BxPPSDataSet.Me.EmpResource; }
		}
		protected override IResourceFeatureDataTable ResourceFeatureTable
		{
			get { return BxPPSDataSet.Me.EmployeeFeatures; }
		}
		protected override BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
		{
			get { return BxPPSDataSet.VVOperationResourceTypeEnum.TYPE_EMP; }
		}

		protected override string ResourceFeaturesText
		{
			get { return BxPPSLocalization.L.EmployeeFeatures; }
		}

		/// <summary>
		/// MaCC is switched off and CostAmounts returns null, so this form supplies no cost
		/// amounts.
		/// </summary>
		protected override bool IsMaCCAllowed { get { return false; } }

		#region Constructors

		public Frm_EmpResource(BxApplication app)
			: this(app, null)
		{ }
		public Frm_EmpResource(BxApplication app, string empResCodeToLoad)
			: base(app, FORM_TYPE_CODE, BxPPSLocalization.L.Employee, empResCodeToLoad)
		{ }
		
		#endregion

		/// <summary>
		/// An employee resource always counts as one unit, and GetResourceFormDataIntoDataRowClone
		/// writes the same 1.0 to the row.
		/// </summary>
		protected override decimal myQuantityValue
		{
			get { return 1.0m; }
		}

		#region Component initializer and it's helpers

		protected override void InitializeAdditionalComponents(BxItemBox box)
		{
			base.InitializeAdditionalComponents(box);

			// The field set's UID is the normalized EmployeeID column name, and its caption is
			// that column's caption from the resource manager.
			myEmployeeFKFieldSet = AddEmployeeFKFieldSet(box, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.EmpResource.EmployeeIDColumn), BxLibCore.BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.EmpResource.EmployeeIDColumn, false), true, false, true);

			myIsUnlimitedCheckBox.Visible = false;
		}

		protected override Grd_ResourceAndFeatureBase CreateGrid(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
		{
			return new Grd_EmployeeFeatures(app, parent, layoutConditions, rows);
		}

		#endregion

		#region Helper methods to display CFLs

		protected override void DisplayResourceChooseFromList(BxIChooseFromListClient clientForm, string editTextUID, string feature, string filterText, string where)
		{
			App.ServiceManager.UIFactory.NewCFL_EmpResource(
				clientForm,
				editTextUID,
				feature,
				filterText,
				where);
		}

		#endregion

		#region Form data integration methods

		protected override void GetResourceFormDataIntoDataRowClone(IResourceRow row)
		{
			base.GetResourceFormDataIntoDataRowClone(row);
			
			EmpResourceRow empResourceRow = (EmpResourceRow)row;
			int empID = myEmployeeFKFieldSet.ValueAsInt;
			// An empty employee ID is stored as BxCoreUtility.NULL_Int; otherwise the selected ID
			// is stored as is.
			if (BxCoreUtility.IsEmpty(empID))
				empResourceRow.EmployeeID = BxCoreUtility.NULL_Int;
			else
				empResourceRow.EmployeeID = empID;
			empResourceRow.Quantity = 1.0m;
		}

		protected override void ClearAdditionalValues()
		{
			base.ClearAdditionalValues();
			myEmployeeFKFieldSet.SetValues("", "");
		}

		protected override void LoadAdditionalDataForDataRow(DataRow row)
		{
			base.LoadAdditionalDataForDataRow(row);
			EmpResourceRow empResourceRow = (EmpResourceRow)row;
			// The row's EmployeeID is passed to EmployeeGetByBadgeID. When no employee comes back,
			// the field set is emptied so a previous record's employee is not left showing.
			EmployeesRow employee = App.BLLModulesManager.GetMasterDataBLLModule().EmployeeGetByBadgeID(App.DBConnectionParams, empResourceRow.EmployeeID);
			if (employee != null)
				myEmployeeFKFieldSet.SetValuesForEmployee(employee);
			else
				myEmployeeFKFieldSet.SetValues("", "");
		}

		#endregion

		public override void OnEmployeeFKFieldSetValueChanged(BxPPSEmployeeFKFieldSet fkFieldSet, EmployeesRow item)
		{
			base.OnEmployeeFKFieldSetValueChanged(fkFieldSet, item);
			// Choosing an employee overwrites any typed resource name with the first, middle and
			// last names joined for App.Language.
			myResourceNameItem.ValueAsString = BxDALforSBODIAPI.BxUtility.ConcatenateFullName(item.FirstNameSBO, item.MiddleNameSBO, item.LastNameSBO, App.Language);
		}

		protected override BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCCostAmountObjectList CostAmounts
		{
			get { return null; }
		}

		protected override void GetDataTableAndRowFromResource(out IResourceDataTable table, out IResourceRow row)
		{
			// Builds a standalone one-row EmpResource table from the form values, running PressTab
			// before reading them and adding the row only after it is filled.
			table = BxPPSDataSet.Me.NewEmpResourceDataTable();
			row = ((EmpResourceDataTable)table).NewEmpResourceRow();
			PressTab();
			GetResourceFormDataIntoDataRowClone(row);
			((EmpResourceDataTable)table).AddEmpResourceRow((EmpResourceRow)row);
		}

		protected override bool ValidateFields(bool update)
		{
			// The code and then the name must be non-empty before the base checks run, and the
			// first missing one shows its error and returns false. There is no quantity check
			// because the quantity is fixed at 1.
			if (BxCoreUtility.IsEmpty(myResourceCodeItem.ValueAsString))
			{
				App.ShowErrorText(BxPPSLocalization.L.EmployeeCodeIsMissing);
				return false;
			}
			if (BxCoreUtility.IsEmpty(myResourceNameItem.ValueAsString))
			{
				App.ShowErrorText(BxPPSLocalization.L.EmployeeNameIsMissing);
				return false;
			}
			return base.ValidateFields(update);
		}
	}
}
