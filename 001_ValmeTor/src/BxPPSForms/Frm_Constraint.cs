/*
 * Configures the shared resource-and-feature form for constraint resources. The overrides point
 * the base at the Constraint and ConstraintFeatures tables and the constraint resource type. They
 * add an editable quantity item and supply the Grd_ConstraintFeatures grid and the constraint
 * choose-from-list. The quantity moves between the item and ConstraintRow.Quantity on load, clear
 * and save, and validation checks it before the code and name.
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
	public class Frm_Constraint : Frm_ResourceAndFeatureBase
	{
		#region Constants

		public const string FORM_TYPE_CODE = "BXPPSCons";

		#endregion

		protected BxLabeledItem myQuantityItem;

		protected override IResourceDataTable ResourceTable
		{
			get { return BxPPSDataSet.Me.Constraint; }
		}
		protected override IResourceFeatureDataTable ResourceFeatureTable
		{
			get { return BxPPSDataSet.Me.ConstraintFeatures; }
		}
		protected override BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
		{
			get { return BxPPSDataSet.VVOperationResourceTypeEnum.TYPE_CONSTRAINT; }
		}

		protected override string ResourceFeaturesText
		{
			get { return BxPPSLocalization.L.ConstraintFeatures; }
		}

		/// <summary>
		/// MaCC is switched off here and CostAmounts returns null, so this form supplies no cost
		/// amounts.
		/// </summary>
		protected override bool IsMaCCAllowed { get { return false; } }

		#region Constructors

		public Frm_Constraint(BxApplication app)
			: this(app, null)
		{ }
		public Frm_Constraint(BxApplication app, string constraintCodeToLoad)
			: base(app, FORM_TYPE_CODE, BxPPSLocalization.L.Constraint, constraintCodeToLoad)
		{ }

		#endregion

		/// <summary>
		/// Unlike the employee form, the quantity reported to the base is whatever the user typed.
		/// </summary>
		protected override decimal myQuantityValue
		{
			get { return myQuantityItem.ValueAsDecimal; }
		}

		#region Component initializer and it's helpers

		protected override void InitializeAdditionalComponents(BxItemBox box)
		{
			base.InitializeAdditionalComponents(box);

			// The quantity item is bound to the Constraint table's Quantity column and placed in
			// the box after whatever the base adds.
			myQuantityItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.Constraint.QuantityColumn);

			myIsUnlimitedCheckBox.Visible = false;
		}

		protected override Grd_ResourceAndFeatureBase CreateGrid(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
		{
			return new Grd_ConstraintFeatures(app, parent, layoutConditions, rows);
		}

		#endregion

		#region Helper methods to display CFLs

		protected override void DisplayResourceChooseFromList(BxIChooseFromListClient clientForm, string editTextUID, string feature, string filterText, string where)
		{
			App.ServiceManager.UIFactory.NewCFL_Constraint(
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

			ConstraintRow constraintRow = (ConstraintRow)row;

			constraintRow.Quantity = myQuantityItem.ValueAsDecimal;
		}

		protected override void ClearAdditionalValues()
		{
			base.ClearAdditionalValues();
			
			// Clearing resets the quantity to 0, which ValidateFields rejects until the user
			// enters a positive value.
			myQuantityItem.ValueAsDecimal = 0.0m;
		}

		protected override void LoadAdditionalDataForDataRow(DataRow row)
		{
			base.LoadAdditionalDataForDataRow(row);

			myQuantityItem.ValueAsDecimal = ((ConstraintRow)row).Quantity;
		}

		#endregion

		protected override BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCCostAmountObjectList CostAmounts
		{
			get { return null; }
		}

		/// <summary>
		/// Builds a standalone one-row constraint table from the current form values: PressTab runs
		/// before the values are read, and the row is added only after it has been filled.
		/// </summary>
		protected override void GetDataTableAndRowFromResource(out IResourceDataTable table, out IResourceRow row)
		{
			table = BxPPSDataSet.Me.NewConstraintDataTable();
			row = ((ConstraintDataTable)table).NewConstraintRow();
			PressTab();
			GetResourceFormDataIntoDataRowClone(row);
			((ConstraintDataTable)table).AddConstraintRow((ConstraintRow)row);
		}

		protected override bool ValidateFields(bool update)
		{
			// Checks stop at the first failure with an error text. The quantity must be above
			// zero, then the code and the name must be non-empty, and only then do the base checks
			// run. For example, quantity 0 with an empty code reports only the quantity error.
			if (myQuantityItem.ValueAsDecimal <= 0.0m)
			{
				App.ShowErrorText(BxPPSLocalization.L.QuantityMustBeGreaterThanZero);
				return false;
			}
			if (BxCoreUtility.IsEmpty(myResourceCodeItem.ValueAsString))
			{
				App.ShowErrorText(BxPPSLocalization.L.ConstraintCodeIsMissing);
				return false;
			}
			if (BxCoreUtility.IsEmpty(myResourceNameItem.ValueAsString))
			{
				App.ShowErrorText(BxPPSLocalization.L.ConstraintNameIsMissing);
				return false;
			}
			return base.ValidateFields(update);
		}
	}
}
