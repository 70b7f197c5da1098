/*
 * Tool master-data form built on the shared resource-and-feature form. It points the base class at
 * the Tool and ToolFeatures tables, the Tool resource type, a Grd_ToolFeatures grid and the tool
 * choose-from-list. It adds a Quantity field that is copied into a ToolRow on save, reset on clear
 * and read back on load. It hides the unlimited checkbox and turns off MaCC costing.
 */
using SAPbouiCOM;
using BxLib;
using BxPPSDataSets;
using System.Data;
using BxLibCore;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	public class Frm_Tool : Frm_ResourceAndFeatureBase
	{
		public const string FORM_TYPE_CODE = "BXPPSTool";

		protected BxLabeledItem myQuantityItem;

		protected override BxPPSDataSets.BxPPSDataSet.IResourceDataTable ResourceTable
		{
			get { return BxPPSDataSet.Me.Tool; }
		}

		protected override BxPPSDataSets.BxPPSDataSet.IResourceFeatureDataTable ResourceFeatureTable
		{
			get { return BxPPSDataSet.Me.ToolFeatures; }
		}

		protected override BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum ResourceType
		{
			get { return BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Tool; }
		}

		protected override string ResourceFeaturesText
		{
			get { return BxPPSLocalization.L.ToolFeatures; }
		}

		protected override bool IsMaCCAllowed
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Opens the form without preloading any tool.
		/// </summary>
		public Frm_Tool(BxLib.BxApplication app)
			: this(app, null)
		{
		}

		public Frm_Tool(BxLib.BxApplication app, string toolCodeToLoad)
			: base(app, FORM_TYPE_CODE, BxPPSLocalization.L.Tool, toolCodeToLoad)
		{
		}

		/// <summary>
		/// Gives the base form the current value of the Quantity field.
		/// </summary>
		protected override decimal myQuantityValue
		{
			get { return myQuantityItem.ValueAsDecimal; }
		}

		protected override void InitializeAdditionalComponents(BxLib.BxItemBox box)
		{
			base.InitializeAdditionalComponents(box);

			myQuantityItem = box.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.Tool.QuantityColumn);
			// The checkbox is created by the base form, so it can be hidden only after the base
			// call.
			myIsUnlimitedCheckBox.Visible = false;
		}

		protected override Grd_ResourceAndFeatureBase CreateGrid(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
		{
			return new Grd_ToolFeatures(app, parent, layoutConditions, rows);
		}

		protected override void DisplayResourceChooseFromList(BxIChooseFromListClient clientForm, string editTextUID, string feature, string filterText, string @where)
		{
			App.ServiceManager.UIFactory.NewCFL_Tool(clientForm, editTextUID, feature, filterText, @where);
		}

		/// <summary>
		/// The base fills the common fields; the cast requires the row to be a ToolRow.
		/// </summary>
		protected override void GetResourceFormDataIntoDataRowClone(BxPPSDataSets.BxPPSDataSet.IResourceRow row)
		{
			base.GetResourceFormDataIntoDataRowClone(row);

			((BxPPSDataSet.ToolRow)row).Quantity = myQuantityItem.ValueAsDecimal;
		}

		protected override void ClearAdditionalValues()
		{
			base.ClearAdditionalValues();

			// Clearing sets Quantity to zero, which ValidateFields then rejects as empty.
			myQuantityItem.ValueAsDecimal = (decimal)0.0;
		}

		protected override void LoadAdditionalDataForDataRow(DataRow row)
		{
			base.LoadAdditionalDataForDataRow(row);

			myQuantityItem.ValueAsDecimal = ((BxPPSDataSet.ToolRow)row).Quantity;
		}

		protected override BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCCostAmountObjectList CostAmounts
		{
			get { return null; }
		}

		/// <summary>
		/// Builds a new tool table that holds a single row filled from the form. PressTab is called
		/// before the fields are read.
		/// </summary>
		protected override void GetDataTableAndRowFromResource(out BxPPSDataSets.BxPPSDataSet.IResourceDataTable table, out BxPPSDataSets.BxPPSDataSet.IResourceRow row)
		{
			table = BxPPSDataSets.BxPPSDataSet.Me.NewToolDataTable();
			row = ((BxPPSDataSet.ToolDataTable)table).NewToolRow();

			PressTab();
			GetResourceFormDataIntoDataRowClone(row);

			((BxPPSDataSet.ToolDataTable)table).AddToolRow((BxPPSDataSet.ToolRow)row);
		}

		/// <summary>
		/// Checks quantity, code and name in that order; the first one that is empty shows its
		/// error and returns false. The base validation runs only when all three are present.
		/// </summary>
		protected override bool ValidateFields(bool update)
		{
			if (BxCoreUtility.IsEmpty(myQuantityItem.ValueAsDecimal))
			{
				App.ShowErrorText(BxPPSLocalization.L.QuantityMustBeGreaterThanZero);

				return false;
			}

			if (BxCoreUtility.IsEmpty(myResourceCodeItem.ValueAsString))
			{
				App.ShowErrorText(BxPPSLocalization.L.ToolCodeIsMissing);

				return false;
			}

			if (BxCoreUtility.IsEmpty(myResourceNameItem.ValueAsString))
			{
				App.ShowErrorText(BxPPSLocalization.L.ToolNameIsMissing);

				return false;
			}

			return base.ValidateFields(update);
		}
	}
}
