/*
 * Shows cost amounts per cost type in an editable grid bound to the MaCCCostAmount table, and
 * converts between the grid and an object list. InitializeComponent creates the columns, and
 * OnLoadCompleted then fills the cost-type combo and the column mappings. SetData and GetData move
 * rows through a temporary data table that is disposed after each transfer. A press that is not on
 * a row appends a blank input row, and rows without a code are given a temporary code when they
 * are saved.
 */
#pragma warning disable 108,114

namespace ValmeTor.BxPPSForms
{
	using System.Data;
	using System.Data.SqlClient;

	using BxLib;
	using BxLibCore;
	using BxPPSDataSets;

	public class Grd_MaCCCostAmount : BxGridDA
	{
		public const string UID = "BxPMCCCA";
		private BxLib.BxGridColumn myCostTypeColumn;
		private BxLib.BxGridColumn mySetupAmountColumn;
		private BxLib.BxGridColumn myJobAmountColumn;
		private BxLib.BxGridColumn myCycleAmountColumn;
		private BxLib.BxGridColumn myTeardownAmountColumn;
		private BxLib.BxGridColumn myQuantityAmountColumn;
		private BxLib.BxGridColumn myFixAmountColumn;
		private BxLib.BxGridColumn myCodeColumn;

		protected ValmeTor App
		{
			get { return ((ValmeTor)(base.App)); }
		}

		public Grd_MaCCCostAmount(BxLib.BxApplication app, BxLib.BxUIComponent parent,
			BxLib.BxLayoutConditions layoutConditions, int rows) :
			base(app, parent, layoutConditions, UID, rows, false, null)
		{
		}

		public override void InitializeComponent()
		{
			base.InitializeComponent();
			var dcCostType = BxPPSDataSet.Me.MaCCCostAmount.CostTypeColumn;
			myCostTypeColumn = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType, true), dcCostType.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType));
			myCostTypeColumn.ComboDisplayDescription = true;
			myCostTypeColumn.ComboNoTranslation = true;
			mySetupAmountColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostAmount.SetupAmountColumn);
			myJobAmountColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostAmount.JobAmountColumn);
			myTeardownAmountColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostAmount.TeardownAmountColumn);
			myCycleAmountColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostAmount.CycleAmountColumn);
			myQuantityAmountColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostAmount.QuantityAmountColumn);
			myFixAmountColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostAmount.FixAmountColumn);
			myCodeColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostAmount.CodeColumn);
			myCodeColumn.Editable = false;
			myCodeColumn.Visible = false;
		}

		public override void OnLoadCompleted(BxLib.BxFormUI form)
		{
			base.OnLoadCompleted(form);
			// The cost-type list is read on each load. CalculateDataColumnMappings runs here,
			// after InitializeComponent has added every column.
			myCostTypeColumn.ValidValues = App.BLLModulesManager.GetBLLModule().MaCCCostTypeQueryAsValidValues(App.DBConnectionParams, false);
			CalculateDataColumnMappings(BxPPSDataSet.Me.MaCCCostAmount);
			base.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;
		}

		public void ClearAll()
		{
			LoadFromDataTable(BxPPSDataSet.Me.NewMaCCCostAmountDataTable(), true);
		}

		public void SetData(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCCostAmountObjectList table)
		{
			// A null list clears the grid by loading a new, empty table instead of leaving the old
			// rows in place.
			if (table == null)
			{
				ClearAll();
				return;
			}
			BxPPSDataSet.MaCCCostAmountDataTable dt = BxPPSDataSet.Me.NewMaCCCostAmountDataTable();
			table.SaveToDataTableWithAllProperties(dt);
			LoadFromDataTable(dt, true);
			BxPPSDataSet.ClearDisposeNullDataTable(dt);
		}

		public bool LastRowIsEmpty()
		{
			// An empty grid reports false, so AppendRowIfNeeded still adds a first row. Only the
			// cost type is tested, so a last row with amounts but no cost type counts as empty and
			// gets no new row after it.
			if (RowCount == 0) return false;
			BxLib.SBODataTableDA dt = base.GetDataTableData();
			if (!BxCoreUtility.IsEmpty(((BxLib.SBODataTable)dt).GetValueString(RowCount - 1, myCostTypeColumn.UniqueID))) return false;
			return true;
		}

		public void AppendRowIfNeeded()
		{
			if (!LastRowIsEmpty())
			{
				AppendRows(1);
			}
		}

		public override void ItemEvent_ItemPressed(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
		{
			// Acts only after the press has been handled and only when it was not on a row (Row is
			// -1).
			if (!eventData.BeforeAction && eventData.Row == -1) AppendRowIfNeeded();
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		protected override bool CanSaveFilledRowToDataTable(DataRow row, int index)
		{
			// Every row except the last passes unchecked. For example, with 3 rows, indexes 0 and
			// 1 return true and only index 2 is tested, so a blank trailing input row is refused.
			// Code is not among the tested fields.
			if (index < this.RowCount - 1) return true;
			BxPPSDataSet.MaCCCostAmountRow r = (BxPPSDataSet.MaCCCostAmountRow)row;
			if ((!r.CostType.IsEmpty() || !r.SetupAmount.IsEmpty() || !r.JobAmount.IsEmpty() || !r.TeardownAmount.IsEmpty() || !r.CycleAmount.IsEmpty() || !r.QuantityAmount.IsEmpty()) || (!r.FixAmount.IsEmpty())) return true;
			return false;
		}

		protected override void OnSaveRowToDataTable(DataTable table, DataRow row, int i)
		{
			BxPPSDataSet.MaCCCostAmountRow r = (BxPPSDataSet.MaCCCostAmountRow)row;
			// Code is set before the base call so that the stored row already carries it. The row
			// state is set afterwards from whether a code existed beforehand.
			bool exist = (!r.Code.IsEmpty());
			if (!exist) r.Code = App.BLLModulesManager.GetBLLModule().TempCode;
			r.Name = r.Code;
			base.OnSaveRowToDataTable(table, row, i);
			r.SetRowStateAddedOrModified(exist);
		}

		public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCCostAmountObjectList GetData()
		{
			BxPPSDataSet.MaCCCostAmountDataTable dt = BxPPSDataSet.Me.NewMaCCCostAmountDataTable();
			SaveToDataTable(dt);
			var result = new BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCCostAmountObjectList();
			result.LoadFromDataTableWithAllProperties(dt);
			BxPPSDataSet.ClearDisposeNullDataTable(dt);
			return result;
		}

		public bool ValidateData()
		{
			string error;
			if (ValidateData(out error)) return true;
			App.ShowErrorText(error);
			return false;
		}

		public bool ValidateData(out string error)
		{
			// The check runs on a fresh copy built by GetData, not on the grid cells directly.
			return App.BLLModulesManager.GetBLLModule().MaCCCostAmountCheckUpdate(App.DBConnectionParams, GetData(), out error);
		}
	}
}
