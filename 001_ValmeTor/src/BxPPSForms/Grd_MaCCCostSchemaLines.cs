/*
 * Edits the lines of a cost schema in a grid bound to MaCCCostSchemaLine: line number, ID,
 * description, intermediate cost, formula, value and ten source-field/cost-type pairs.
 * InitializeComponent builds the columns, and OnLoadCompleted gives all ten cost-type combos one
 * shared list. SetData loads a data table and then re-applies the intermediate-cost list. Appends,
 * menu inserts and menu deletes each end in UpdateLineNo, which renumbers LineNo from 1 to
 * RowCount. In OK mode the grid neither appends a blank row on a press nor accepts a menu insert.
 */
#pragma warning disable 108,114

namespace ValmeTor.BxPPSForms
{
	using System.Data;
	using System.Data.SqlClient;

	using BxLib;
	using BxLibCore;
	using BxPPSDataSets;

	public class Grd_MaCCCostSchemaLines : BxGridDA
	{
		public const string UID = "BxPMCCCSG";
		/// <summary>
		/// Set from the LineNo column's unique ID in OnLoadCompleted, and null before that.
		/// </summary>
		protected string myLineNoUID;

		protected BxLib.BxGridColumn myLineNoColumn;
		protected BxLib.BxGridColumn myLineIDColumn;
		protected BxLib.BxGridColumn myDescriptionColumn;
		protected BxLib.BxGridColumn myIntermediateCostColumn;
		protected BxLib.BxGridColumn myFormulaColumn;
		protected BxLib.BxGridColumn myValueColumn;
		protected BxLib.BxGridColumn mySourceField1Column;
		protected BxLib.BxGridColumn myCostType1Column;
		protected BxLib.BxGridColumn mySourceField2Column;
		protected BxLib.BxGridColumn myCostType2Column;
		protected BxLib.BxGridColumn mySourceField3Column;
		protected BxLib.BxGridColumn myCostType3Column;
		protected BxLib.BxGridColumn mySourceField4Column;
		protected BxLib.BxGridColumn myCostType4Column;
		protected BxLib.BxGridColumn mySourceField5Column;
		protected BxLib.BxGridColumn myCostType5Column;
		protected BxLib.BxGridColumn mySourceField6Column;
		protected BxLib.BxGridColumn myCostType6Column;
		protected BxLib.BxGridColumn mySourceField7Column;
		protected BxLib.BxGridColumn myCostType7Column;
		protected BxLib.BxGridColumn mySourceField8Column;
		protected BxLib.BxGridColumn myCostType8Column;
		protected BxLib.BxGridColumn mySourceField9Column;
		protected BxLib.BxGridColumn myCostType9Column;
		protected BxLib.BxGridColumn mySourceField0Column;
		protected BxLib.BxGridColumn myCostType0Column;
		protected BxLib.BxGridColumn myCodeColumn;

		protected ValmeTor App
		{
			get { return ((ValmeTor)(base.App)); }
		}

		public Grd_MaCCCostSchemaLines(BxLib.BxApplication app, BxLib.BxUIComponent parent,
			BxLib.BxLayoutConditions layoutConditions, int rows) :
			base(app, parent, layoutConditions, UID, rows, false, null)
		{
		}

		/// <summary>
		/// Backing cache for IntermediateCostVV. It is null until the first read and then kept for
		/// the life of the grid.
		/// </summary>
		protected BxLibCore.BxValidValues myIntermediateCostVV = null;

		public override void InitializeComponent()
		{
			base.InitializeComponent();
			myLineNoColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.LineNoColumn);
			myLineNoColumn.Editable = false;
			myLineIDColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.LineIDColumn);
			myDescriptionColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.DescriptionColumn);
			var dcIntermediateCost = BxPPSDataSet.Me.MaCCCostSchemaLine.IntermediateCostColumn;
			myIntermediateCostColumn = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcIntermediateCost, true), dcIntermediateCost.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcIntermediateCost));
			myIntermediateCostColumn.ComboDisplayDescription = true;
			myIntermediateCostColumn.ComboNoTranslation = true;
			myFormulaColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.FormulaColumn);
			myValueColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.ValueColumn);
			mySourceField1Column = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.SourceField1Column);
			mySourceField1Column.ComboDisplayDescription = true;
			var dcCostType1 = BxPPSDataSet.Me.MaCCCostSchemaLine.CostType1Column;
			myCostType1Column = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType1, true), dcCostType1.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType1));
			myCostType1Column.ComboNoTranslation = true;
			mySourceField2Column = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.SourceField2Column);
			mySourceField2Column.ComboDisplayDescription = true;
			var dcCostType2 = BxPPSDataSet.Me.MaCCCostSchemaLine.CostType2Column;
			myCostType2Column = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType2, true), dcCostType2.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType2));
			myCostType2Column.ComboNoTranslation = true;
			mySourceField3Column = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.SourceField3Column);
			mySourceField3Column.ComboDisplayDescription = true;
			var dcCostType3 = BxPPSDataSet.Me.MaCCCostSchemaLine.CostType3Column;
			myCostType3Column = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType3, true), dcCostType3.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType3));
			myCostType3Column.ComboNoTranslation = true;
			mySourceField4Column = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.SourceField4Column);
			mySourceField4Column.ComboDisplayDescription = true;
			var dcCostType4 = BxPPSDataSet.Me.MaCCCostSchemaLine.CostType4Column;
			myCostType4Column = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType4, true), dcCostType4.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType4));
			myCostType4Column.ComboNoTranslation = true;
			mySourceField5Column = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.SourceField5Column);
			mySourceField5Column.ComboDisplayDescription = true;
			var dcCostType5 = BxPPSDataSet.Me.MaCCCostSchemaLine.CostType5Column;
			myCostType5Column = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType5, true), dcCostType5.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType5));
			myCostType5Column.ComboNoTranslation = true;
			mySourceField6Column = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.SourceField6Column);
			mySourceField6Column.ComboDisplayDescription = true;
			var dcCostType6 = BxPPSDataSet.Me.MaCCCostSchemaLine.CostType6Column;
			myCostType6Column = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType6, true), dcCostType6.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType6));
			myCostType6Column.ComboNoTranslation = true;
			mySourceField7Column = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.SourceField7Column);
			mySourceField7Column.ComboDisplayDescription = true;
			var dcCostType7 = BxPPSDataSet.Me.MaCCCostSchemaLine.CostType7Column;
			myCostType7Column = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType7, true), dcCostType7.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType7));
			myCostType7Column.ComboNoTranslation = true;
			mySourceField8Column = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.SourceField8Column);
			mySourceField8Column.ComboDisplayDescription = true;
			var dcCostType8 = BxPPSDataSet.Me.MaCCCostSchemaLine.CostType8Column;
			myCostType8Column = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType8, true), dcCostType8.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType8));
			myCostType8Column.ComboNoTranslation = true;
			mySourceField9Column = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.SourceField9Column);
			mySourceField9Column.ComboDisplayDescription = true;
			var dcCostType9 = BxPPSDataSet.Me.MaCCCostSchemaLine.CostType9Column;
			myCostType9Column = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType9, true), dcCostType9.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType9));
			myCostType9Column.ComboNoTranslation = true;
			mySourceField0Column = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.SourceField0Column);
			mySourceField0Column.ComboDisplayDescription = true;
			var dcCostType0 = BxPPSDataSet.Me.MaCCCostSchemaLine.CostType0Column;
			myCostType0Column = base.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(dcCostType0, true), dcCostType0.GetNormalizedColumnName(),
				SAPbouiCOM.BoGridColumnType.gct_ComboBox, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, BxCoreUtility.GetDataColumnEditSize(dcCostType0));
			myCostType0Column.ComboNoTranslation = true;
			myCodeColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCostSchemaLine.CodeColumn);
			myCodeColumn.Editable = false;
			myCodeColumn.Visible = false;
		}

		public override void OnLoadCompleted(BxLib.BxFormUI form)
		{
			base.OnLoadCompleted(form);
			base.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;
			// A single query result is shared by all ten cost-type columns.
			var vv = App.BLLModulesManager.GetBLLModule().MaCCCostTypeQueryAsValidValues(App.DBConnectionParams, true);
			myCostType1Column.ValidValues = vv;
			myCostType2Column.ValidValues = vv;
			myCostType3Column.ValidValues = vv;
			myCostType4Column.ValidValues = vv;
			myCostType5Column.ValidValues = vv;
			myCostType6Column.ValidValues = vv;
			myCostType7Column.ValidValues = vv;
			myCostType8Column.ValidValues = vv;
			myCostType9Column.ValidValues = vv;
			myCostType0Column.ValidValues = vv;
			CalculateDataColumnMappings(BxPPSDataSet.Me.MaCCCostSchemaLine);
			myLineNoUID = myLineNoColumn.UniqueID;
		}

		protected void UpdateLineNo()
		{
			if (this.RowCount == 0) return;
			try
			{
				// Freezing holds redraws during the loop. The finally block unfreezes the form
				// even if SetValueInt throws.
				ContainerForm.Freeze();
				for (int i = 0; i < this.RowCount; i++)
				{
					// Numbers are 1-based: row index 0 gets 1, and index 4 gets 5.
					SetValueInt(BxPPSDataSet.Me.MaCCCostSchemaLine.LineNoColumn, i, i + 1);
				}
			}
			finally
			{
				ContainerForm.UnFreeze();
			}
		}

		protected BxLibCore.BxValidValues IntermediateCostVV
		{
			get
			{
				// Queried only on first use; every later SetData call reuses the same list.
				if (myIntermediateCostVV == null)
				{
					myIntermediateCostVV = App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostQueryAsValidValues(App.DBConnectionParams, true);
				}
				return myIntermediateCostVV;
			}
		}

		public void ClearAll()
		{
			// Passing a new empty table to SetData, rather than calling LoadFromDataTable
			// directly, also re-applies the intermediate-cost list.
			SetData(BxPPSDataSet.Me.NewMaCCCostSchemaLineDataTable());
		}

		public void SetData(BxPPSDataSet.MaCCCostSchemaLineDataTable table)
		{
			if (table == null)
			{
				ClearAll();
				return;
			}
			LoadFromDataTable(table, true);
			myIntermediateCostColumn.ValidValues = IntermediateCostVV;
		}

		public bool LastRowIsEmpty()
		{
			if (RowCount == 0) return false;
			BxLib.SBODataTableDA dt = base.GetDataTableData();
			// Emptiness is judged by the Formula cell of the last row only.
			if (!BxCoreUtility.IsEmpty(((BxLib.SBODataTable)dt).GetValueString(RowCount - 1, myFormulaColumn.UniqueID))) return false;
			return true;
		}

		public void AppendRowIfNeeded()
		{
			if (!LastRowIsEmpty())
			{
				try
				{
					// The append and the renumbering run under one freeze, so the new row
					// immediately gets the next number.
					ContainerForm.Freeze();
					AppendRows(1);
					UpdateLineNo();
				}
				finally
				{
					ContainerForm.UnFreeze();
				}
			}
		}

		public override void ItemEvent_ItemPressed(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
		{
			// As in the cost-amount grid, but no row is appended while the form is in OK mode.
			if (!eventData.BeforeAction && eventData.Row == -1 && ContainerForm.FormMode != BxFormMode.mode_OK) AppendRowIfNeeded();
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		public override void MenuEvent_AddRow(BxLib.BxMenuEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
		{
			base.MenuEvent_AddRow(eventData, bubbleEvent);
			// Runs only in the before phase, and only if the base handler left the event bubbling.
			if (eventData.BeforeAction && bubbleEvent.Value)
			{
				if (ContainerForm.FormMode == BxFormMode.mode_OK)
				{
					bubbleEvent.Value = false;
				}
				else
				{
					// The grid is rebuilt: current rows are read into a table, the new row is
					// inserted and the whole table is reloaded. For example, with five rows and
					// row 2 selected, the new row lands at index 2, old rows 2–4 move to 3–5, and
					// UpdateLineNo numbers them 1 to 6.
					var tbl = GetData();
					var row = tbl.NewMaCCCostSchemaLineRow();
					row.DoInitializationToWorkAroundTheADONETInsanity(App.BLLModulesManager.GetBLLModule().TempCode);
					int[] selectedRows = GetSelectedRows();
					// With nothing selected, tbl.Count places the new row at the end.
					int selectedRow = (selectedRows.GetLength(0) > 0) ? selectedRows[0] : tbl.Count;
					tbl.Rows.InsertAt(row, selectedRow);
					SetData(tbl);
					UpdateLineNo();
				}
			}
		}

		public override void MenuEvent_DeleteRow(BxLib.BxMenuEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
		{
			base.MenuEvent_DeleteRow(eventData, bubbleEvent);
			// Has no BeforeAction test, so it renumbers after the base handler in both phases of
			// the event.
			UpdateLineNo();
		}

		protected override bool CanSaveFilledRowToDataTable(DataRow row, int index)
		{
			// Every row but the last is kept. The last is kept only if LineID, Description, Value
			// or Formula is filled; cost types and source fields alone do not keep it.
			if (index < this.RowCount - 1) return true;
			BxPPSDataSet.MaCCCostSchemaLineRow r = (BxPPSDataSet.MaCCCostSchemaLineRow)row;
			if ((!r.LineID.IsEmpty() || !r.Description.IsEmpty() || !r.Value.IsEmpty()) || (!r.Formula.IsEmpty())) return true;
			return false;
		}

		protected override void OnSaveRowToDataTable(DataTable table, DataRow row, int i)
		{
			BxPPSDataSet.MaCCCostSchemaLineRow r = (BxPPSDataSet.MaCCCostSchemaLineRow)row;
			// Code is set before the base call so the stored row carries it. The row state then
			// follows whether a code already existed.
			bool exist = (!r.Code.IsEmpty());
			if (!exist) r.Code = App.BLLModulesManager.GetBLLModule().TempCode;
			r.Name = r.Code;
			base.OnSaveRowToDataTable(table, row, i);
			r.SetRowStateAddedOrModified(exist);
		}

		public BxPPSDataSet.MaCCCostSchemaLineDataTable GetData()
		{
			BxPPSDataSet.MaCCCostSchemaLineDataTable dt = BxPPSDataSet.Me.NewMaCCCostSchemaLineDataTable();
			SaveToDataTable(dt);
			return dt;
		}

		/// <summary>
		/// Wraps the out variant and shows the error text when the check fails.
		/// </summary>
		public bool ValidateData()
		{
			string error;
			if (ValidateData(out error)) return true;
			App.ShowErrorText(error);
			return false;
		}

		public bool ValidateData(out string error)
		{
			var tbl = GetData();
			error = "";
			return true;
		}
	}
}
