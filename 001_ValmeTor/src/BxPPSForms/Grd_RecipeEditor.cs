/*
 * Edits the lines of a recipe in a grid. The lines are loaded sorted by VisualOrder, with item
 * name, unit of measure and a row icon looked up per line, and they are written back with sequence
 * codes, blank-item rows removed and VisualOrder renumbered from zero. For material rows, quantity
 * and percent of the form's main quantity are kept in step, while for operation rows the percent
 * value is used directly as the quantity. Validate events check item codes, quantities and
 * percents and ask the containing Frm_RecipeEditor to recompute its totals. Duplicate and delete
 * commands save the grid into the current recipe, change its lines and reload the grid.
 */
using System;
using System.Collections.Generic;
using BxLib;
using BxPPSDataSets;
using BxLibCore;
using System.Data;
using ValmeTor.UISupport;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	public class Grd_RecipeEditor : BxPPSGridDA
	{

		public const string GRID_UID = "BXGREEDT";

		/// <summary>
		/// User-defined field columns are taken from the RecipeLines table and matched to grid rows
		/// by its Code column.
		/// </summary>
		protected override      bool      UseUDF              { get {return true;} }
		protected override      DataTable UDFDataTable        { get {return BxPPSDataSet.Me.RecipeLines;} }
		protected override DataColumn UDFPrimaryKeyDataColumn { get {return BxPPSDataSet.Me.RecipeLines.CodeColumn;} }

		/// <summary>
		/// Set while a Validate event is being handled, so any Validate event raised in that time
		/// returns after the base call.
		/// </summary>
		private bool myIsInValidate = false;
		/// <summary>
		/// Set by the before-action ItemCode validation and read by the after-action one to fill
		/// name, unit and row type. The after-action step therefore depends on the before-action
		/// step having run for the same cell.
		/// </summary>
		private BxPPSDataSet.ItemsRow myItemInValidateBeforeAction;

		List<DataColumn> myHiddenColumns   = new List<DataColumn>();
		List<DataColumn> myDisabledColumns = new List<DataColumn>();


		public Grd_RecipeEditor(ValmeTor app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
			: base(app, parent, layoutConditions, GRID_UID, rows, false, null)
		{
			CalculateDataColumnMappings(BxPPSDataSet.Me.RecipeLines);
		}


		/// <summary>
		/// The item code column links to the Items object through its ItemCodeSBO key, and the row
		/// image column is shown as a picture. Hidden and read-only columns are applied before the
		/// base initialization. Combo columns show descriptions, and the UDF columns get the same
		/// setting in a separate pass after the base call.
		/// </summary>
		public override void InitializeComponent()
		{
			BxPPSDataSet.RecipeLinesDataTable dt = BxPPSDataSet.Me.RecipeLines;
			foreach (DataColumn column in dt.Columns)
			{
				if (column == BxPPSDataSet.Me.RecipeLines.ItemCodeColumn)
					AddColumnForDataColumn(column, SAPbouiCOM.BoLinkedObject.lf_Items, BxPPSDataSet.Me.Items.ItemCodeSBOColumn.ColumnName, null);
				else if (column == BxPPSDataSet.Me.RecipeLines.RowImageColumn)
				{
					BxGridColumn bxColumn = AddColumnForDataColumn(column, SAPbouiCOM.BoLinkedObject.lf_None);
					bxColumn.UIType = SAPbouiCOM.BoGridColumnType.gct_Picture;
				}
				else
					AddColumnForDataColumn(column, SAPbouiCOM.BoLinkedObject.lf_None);
			}

			InitHiddenColumnsList();
			HideColumns(myHiddenColumns);

			InitDisabledColumnsList();
			DisableColumns(myDisabledColumns);

			foreach(BxGridColumn bxColumn in myColumnList)
			{
				if (bxColumn.UIType == SAPbouiCOM.BoGridColumnType.gct_ComboBox)
					bxColumn.ComboDisplayDescription = true;
			}
			base.InitializeComponent();

			foreach(BxGridColumn bxColumn in myUDFColumns)
			{
				if (bxColumn.UIType == SAPbouiCOM.BoGridColumnType.gct_ComboBox)
					bxColumn.ComboDisplayDescription = true;
			}
		}

		/// <summary>
		/// Hides the key and ordering columns that InitData_FromGrid_ToRecipeLines fills itself:
		/// Code, Name, VisualOrder, FatherCode, plus the package item code and the column named
		/// U_BXPRowVr.
		/// </summary>
		private void InitHiddenColumnsList()
		{
			BxPPSDataSet.RecipeLinesDataTable dt = BxPPSDataSet.Me.RecipeLines;
			myHiddenColumns.Add(dt.CodeColumn);
			myHiddenColumns.Add(dt.NameColumn);
			myHiddenColumns.Add(dt.VisualOrderColumn);
			myHiddenColumns.Add(dt.Columns["U_BXPRowVr"]);
			myHiddenColumns.Add(dt.FatherCodeColumn);
            myHiddenColumns.Add(dt.PackageItemCodeColumn);
		}

		/// <summary>
		/// Name and unit are filled from the item lookup, and the icon from the row type. Quantity
		/// starts read-only, but DisableColumnsByQuantityMode can make it editable again.
		/// </summary>
		private void InitDisabledColumnsList()
		{
			BxPPSDataSet.RecipeLinesDataTable dt = BxPPSDataSet.Me.RecipeLines;
			myDisabledColumns.Add(dt.ItemNameTransColumn);
			myDisabledColumns.Add(dt.QuantityColumn);
			myDisabledColumns.Add(dt.InventoryUoMTransColumn);

			myDisabledColumns.Add(dt.RowImageColumn);
		}

		/// <summary>
		/// The form is unfrozen in finally, so it is released even if looking up a column throws.
		/// </summary>
		public void HideColumns(List<DataColumn> columns)
		{
			try
			{
				ContainerForm.Freeze();
				foreach(DataColumn column in columns)
					this.Column(column).Visible = false;
			}
			finally
			{
				ContainerForm.UnFreeze();
			}
		}


		public void DisableColumns(List<DataColumn> columns)
		{
			try
			{
				ContainerForm.Freeze();
				foreach (DataColumn column in columns)
					this.Column(column).Editable = false;
			}
			finally
			{
				ContainerForm.UnFreeze();
			}
		}

		/// <summary>
		/// With isPercent true, AboveNorm and Percent are editable and Quantity is not. With false,
		/// only Quantity is editable of the three.
		/// </summary>
		public void DisableColumnsByQuantityMode(bool isPercent)
		{
			try
			{
				ContainerForm.Freeze();
				this.Column(BxPPSDataSet.Me.RecipeLines.AboveNormColumn).Editable = isPercent;
				this.Column(BxPPSDataSet.Me.RecipeLines.QuantityColumn).Editable = !isPercent;
				this.Column(BxPPSDataSet.Me.RecipeLines.PercentColumn).Editable = isPercent;
			}
			finally
			{
				ContainerForm.UnFreeze();
			}
		}

		/// <summary>
		/// The grid is loaded from the sorted copy, so grid row i is the same line as dt[i] when
		/// the item name, unit and icon are written.
		/// </summary>
		public void InitData_FromRecipeLines_ToGrid(BxPPSDataSet.RecipeLinesDataTable table)
		{
			BxPPSDataSet.RecipeLinesDataTable dt = SortTableByVisualOrder(table);
			LoadFromDataTableNew(dt, true);
			int rowCount = dt.Count;
			for (int i = 0; i < rowCount; i++)
			{
				BxPPSDataSet.ItemsRow itemsRow = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, dt[i].ItemCode);
				SetValueString(BxPPSDataSet.Me.RecipeLines.ItemNameTransColumn, i, itemsRow.ItemNameSBO);
				SetValueString(BxPPSDataSet.Me.RecipeLines.InventoryUoMTransColumn, i, itemsRow.InventoryUOMSBO);

				BxPPSDataSet.RecipeLinesRow recipeLine = dt[i];
				// Material rows get the material icon and operation rows the operation icon. Any
				// other row type keeps the value set here.
				string pixPath = "";
				switch (recipeLine.RowType)
				{
					case BxPPSDataSet.VVBOMRowTypeEnum.Materials:
						pixPath = App.BLLModulesManager.GetBLLModule().MaterialIconPath;
						break;
					case BxPPSDataSet.VVBOMRowTypeEnum.Operation:
						pixPath = App.BLLModulesManager. GetBLLModule().OperationIconPath;
						break;
				}
				SetValueString(BxPPSDataSet.Me.RecipeLines.RowImageColumn, i, pixPath);
			}
			// Load also data for any UDF columns (registered previously)
			LoadUDFDataFromDB();
		}

		/// <summary>
		/// Select with VisualOrder as the sort key returns the rows in ascending order. They are
		/// cloned into a new table, so the table passed in keeps its own rows and order.
		/// </summary>
		private static BxPPSDataSet.RecipeLinesDataTable SortTableByVisualOrder(BxPPSDataSet.RecipeLinesDataTable table)
		{
			BxPPSDataSet.RecipeLinesRow[] dr = (BxPPSDataSet.RecipeLinesRow[])table.Select(null, BxPPSDataSet.Me.RecipeLines.VisualOrderColumn.ColumnName);
			BxPPSDataSet.RecipeLinesDataTable dt = BxPPSDataSet.Me.NewRecipeLinesDataTable();
			foreach (BxPPSDataSet.RecipeLinesRow row in dr)
			{
				BxPPSDataSet.RecipeLinesRow newRow = dt.NewRecipeLinesRow();
				BxCoreUtility.CloneRowTyped<BxPPSDataSet.RecipeLinesRow>(row, newRow);
				dt.AddRecipeLinesRow(newRow);
			}
			return dt;
		}

		/// <summary>
		/// Steps run in this order: blank grid codes get a sequence value (also used as Name), then
		/// the grid is saved into the recipe lines, which are re-sorted. Rows with no item code are
		/// dropped, and the remaining rows get FatherCode and a VisualOrder of 0..n-1. For example,
		/// lines ordered 0, 2, 5 where the middle one has no item end up as two lines numbered 0
		/// and 1.
		/// </summary>
		public void InitData_FromGrid_ToRecipeLines(BxPPSDataSet.RecipeRow recipe)
		{
			int i, rowCount = RowCount;
			// If there are rows without a code provide a sequence value to them
			for (i = 0; i < rowCount; i++)
			{
				if (BxCoreUtility.IsEmpty(GetValueString(BxPPSDataSet.Me.RecipeLines.CodeColumn, i)))
				{
					// Sequence
					string id = App.ServiceManager.GetNextSequence().ToString();
					SetValueString(BxPPSDataSet.Me.RecipeLines.CodeColumn, i, id);
					SetValueString(BxPPSDataSet.Me.RecipeLines.NameColumn, i, id);
				}
			}
			// With no grid rows, nothing is saved and the recipe's existing lines go through the
			// steps below.
			if (rowCount > 0)
				SaveToDataTableNew(recipe.RecipeLines, false);
			recipe.RecipeLines = SortTableByVisualOrder(recipe.RecipeLines);
			// Delete unnecesary rows
			for (i = recipe.RecipeLines.Count - 1; i >= 0; i--)
			{
				BxPPSDataSet.RecipeLinesRow row = recipe.RecipeLines[i];
                if (BxCoreUtility.IsEmpty(row.ItemCode))
					recipe.RecipeLines.RemoveRecipeLinesRow(row);
			}
			// Provider consistent data in the new table
			i = 0;
			foreach (BxPPSDataSet.RecipeLinesRow row in recipe.RecipeLines)
			{
				// Code / Name
				if (BxCoreUtility.IsEmpty(row.Code))
					row.Code = row.Name = App.ServiceManager.GetNextSequence().ToString();
				// Other colums
				row.FatherCode = recipe.Code;
				row.VisualOrder = i;
				i++;
				// boolean columns
				if (!row.AboveNorm)
					row.AboveNorm = false;
			}
		}

		/// <summary>
		/// Adds up Quantity over all rows whose type is not Operation.
		/// </summary>
		public decimal SumOfQuantities()
		{
			// No se tienen en cuenta los subrecetas
			decimal ret = 0;
			for (int i = 0; i < RowCount; i++)
			{
				if (this.GetValueInt(BxPPSDataSet.Me.RecipeLines.RowTypeColumn, i) !=
					(int)BxPPSDataSet.VVBOMRowTypeEnum.Operation)
					ret += GetValueDecimal(BxPPSDataSet.Me.RecipeLines.QuantityColumn, i);
			}
			return ret;
		}

		/// <summary>
		/// Each non-operation row gets percent = quantity * 100 / mainQuantity. For example, main
		/// 200 and quantity 50 give 25. With mainQuantity zero nothing is changed, which avoids a
		/// division by zero.
		/// </summary>
		public void RecalcPercents(decimal mainQuantity)
		{
			decimal rowQuantity = 0;
			decimal rowPercent = 0;
			if (mainQuantity != 0)
			{
				int rowCount = this.RowCount;
				try
				{
					ContainerForm.Freeze();
					for (int i = 0; i < rowCount; i++)
					{
						// No se tienen en cuenta los subrecetas
						if (GetValueInt(BxPPSDataSet.Me.RecipeLines.RowTypeColumn, i) !=
							(int)BxPPSDataSet.VVBOMRowTypeEnum.Operation)
						{
							rowQuantity = GetValueDecimal(BxPPSDataSet.Me.RecipeLines.QuantityColumn, i);
							rowPercent = rowQuantity * 100 / mainQuantity;
							SetValueDecimal(BxPPSDataSet.Me.RecipeLines.PercentColumn, i, rowPercent);
						}
					}
				}
				finally
				{
					ContainerForm.UnFreeze();
				}
			}
		}

		/// <summary>
		/// Inverse of RecalcPercents. Material rows get mainQuantity * percent / 100, for example
		/// 200 * 25 / 100 = 50, while operation rows copy the percent unchanged. A zero
		/// mainQuantity sets every non-operation quantity to zero.
		/// </summary>
		public void RecalcQuantities(decimal mainQuantity)
		{
			decimal rowQuantity = 0;
			decimal rowPercent = 0;
			int rowCount = this.RowCount;
			try
			{
				ContainerForm.Freeze();
				for (int i = 0; i < rowCount; i++)
				{
					rowPercent = GetValueDecimal(BxPPSDataSet.Me.RecipeLines.PercentColumn, i);
					if (GetValueInt(BxPPSDataSet.Me.RecipeLines.RowTypeColumn, i) ==
						(int)BxPPSDataSet.VVBOMRowTypeEnum.Operation)
						rowQuantity = rowPercent;
					else
						rowQuantity = mainQuantity * rowPercent / 100;
					SetValueDecimal(BxPPSDataSet.Me.RecipeLines.QuantityColumn, i, rowQuantity);
				}
			}
			finally
			{
				ContainerForm.UnFreeze();
			}
		}

		/// <summary>
		/// Adds up Percent over non-operation rows whose AboveNorm flag equals the argument, so
		/// normal and above-norm percents are totalled separately.
		/// </summary>
		public decimal SumOfPercentsOrAboveNormalPercents(bool aboveNormal)
		{
			// No se tienen en cuenta los subrecetas
			decimal ret = 0;
			for (int i = 0; i < this.RowCount; i++)
				if (this.GetValueBool(BxPPSDataSet.Me.RecipeLines.AboveNormColumn, i) == aboveNormal)
						if (this.GetValueInt(BxPPSDataSet.Me.RecipeLines.RowTypeColumn, i) !=
							(int)BxPPSDataSet.VVBOMRowTypeEnum.Operation)
					ret += GetValueDecimal(BxPPSDataSet.Me.RecipeLines.PercentColumn, i);
			return ret;
		}

		/// <summary>
		/// Only normal (not above-norm) percents count. A total of exactly 100 passes: 60 + 40 is
		/// valid, while 60 + 41 is not.
		/// </summary>
		public bool IsValidTotalPercent()
		{
			return (SumOfPercentsOrAboveNormalPercents(false) <= 100);
		}

		/// <summary>
		/// A row is appended only when the grid is empty or its last row has an item code, so
		/// repeated calls leave at most one trailing blank row. An unchanged form is switched to
		/// Update mode first.
		/// </summary>
		public void AppendRow()
		{
			try
			{
				ContainerForm.Freeze();
				if (ContainerForm.FormMode == BxFormMode.StatusOk)
					((Frm_RecipeEditor)ContainerForm).ChangeFormMode(BxFormMode.Update);
				int actualRowCount = this.RowCount;
				if (actualRowCount <= 0 || !BxCoreUtility.IsEmpty(GetValueString(BxPPSDataSet.Me.RecipeLines.ItemCodeColumn, actualRowCount - 1)))
				{
					AppendRows(1);
					actualRowCount = this.RowCount;
					SetValueInt(BxPPSDataSet.Me.RecipeLines.RowTypeColumn, actualRowCount - 1, (int)BxPPSDataSet.VVBOMRowTypeEnum.Materials);
					string pixPath = App.BLLModulesManager.GetBLLModule().MaterialIconPath;
					SetValueString(BxPPSDataSet.Me.RecipeLines.RowImageColumn, actualRowCount - 1, pixPath);
					// The new row's VisualOrder is its zero-based grid index.
					SetValueInt(BxPPSDataSet.Me.RecipeLines.VisualOrderColumn, actualRowCount - 1, (actualRowCount - 1));
				}
			}
			finally
			{
				ContainerForm.UnFreeze();
			}
		}


		/// <summary>
		/// Only a before-action press on a real row of the item code column is handled. If that
		/// item has a recipe, its editor is opened and bubbleEvent is cleared to stop further
		/// handling of the press.
		/// </summary>
		public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
			if (!eventData.BeforeAction) return;
			if (eventData.ColUID != BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.RecipeLines.ItemCodeColumn)) return;
			if (eventData.Row < 0) return;
			string itemCode = GetValueString(eventData.ColUID, eventData.Row);
			BxPPSDataSet.RecipeRow recipeRow = App.BLLModulesManager.GetBLLModule().Recipe_QueryByItemCode(itemCode);
			// If exists recipe for selected item, a new edition form for it will be shown
			if (recipeRow != null)
			{
				App.ServiceManager.UIFactory.NewFrm_RecipeEditor(itemCode, recipeRow.Version);
				bubbleEvent.Value = false;
			}
		}

		/// <summary>
		/// A grid with a single row whose item code is blank counts as empty, which is the state
		/// AppendRow leaves behind.
		/// </summary>
		public bool IsEmpty()
		{
			int rowCount = this.RowCount;
			return (rowCount <= 0 || (rowCount == 1 && BxCoreUtility.IsEmpty(GetValueString(BxPPSDataSet.Me.RecipeLines.ItemCodeColumn, 0))));
		}

		public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_Validate(eventData, bubbleEvent);
			if (myIsInValidate) return;
			try
			{
				if (!myIsInValidate)
				{
					myIsInValidate = true;
					if (eventData.Row < 0) return;
					if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.RecipeLines.ItemCodeColumn))
					{
						ValidateEvent_ItemCode(eventData, bubbleEvent);
					}
					else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.RecipeLines.QuantityColumn))
					{
						ValidateEvent_Quantity(eventData, bubbleEvent);
					}
					else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.RecipeLines.PercentColumn))
					{
						ValidateEvent_Percent(eventData, bubbleEvent);
					}
				}
			}
			finally
			{
				myIsInValidate = false;
			}
		}

		/// <summary>
		/// Does nothing, not even the totals recalculation, when the row has no item code. A blank
		/// percent leaves the quantity unchanged but still refreshes the form's percent totals. For
		/// example, a form quantity of 200 and a material percent of 10 give 20.
		/// </summary>
		private void SetQuantityByPercent(int row)
		{
			if (BxCoreUtility.IsEmpty(GetValueString(BxPPSDataSet.Me.RecipeLines.ItemCodeColumn, row))) return;
			decimal percent = GetValueDecimal(BxPPSDataSet.Me.RecipeLines.PercentColumn, row);
			if (!BxCoreUtility.IsEmpty(percent))
			{
				decimal rowQty;
                // No se considera el porcentaje sino directamente la cantidad de la subreceta
				if (GetValueInt(BxPPSDataSet.Me.RecipeLines.RowTypeColumn, row) ==
					(int)BxPPSDataSet.VVBOMRowTypeEnum.Operation)
                {
					rowQty = percent;
                }
				else
                {
					rowQty = ((Frm_RecipeEditor)ContainerForm).Quantity * percent / 100;
                }

				try
				{
					ContainerForm.Freeze();
					SetValueDecimal(BxPPSDataSet.Me.RecipeLines.QuantityColumn, row, rowQty);
				}
				finally
				{
					ContainerForm.UnFreeze();
				}

			}
			((Frm_RecipeEditor)ContainerForm).RecalcTotalPercentUsedAndAboveNormalPercentUsed();
		}

		/// <summary>
		/// Before the change, a percent of zero or less shows an error and cancels the edit. After
		/// a successful change, the row's quantity is derived from the new percent.
		/// </summary>
		private void ValidateEvent_Percent(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction)
			{
				if (GetValueDecimal(BxPPSDataSet.Me.RecipeLines.PercentColumn, eventData.Row) <= decimal.Zero)
				{
					App.ShowErrorText(L.PercentMustBeGreaterThanZero);
					bubbleEvent.Value = false;
				}
				else
				{
				}
			}
			else
			{
				if (eventData.ActionSuccess)
				{
					SetQuantityByPercent(eventData.Row);
				}
			}
		}


		/// <summary>
		/// Before the change, a quantity of zero or less is rejected. After a successful change,
		/// the form's total quantity is recalculated only if the row has an item code.
		/// </summary>
		private void ValidateEvent_Quantity(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction)
			{
				if (GetValueDecimal(BxPPSDataSet.Me.RecipeLines.QuantityColumn, eventData.Row) <= decimal.Zero)
				{
					App.ShowErrorText(L.QuantityMustBeGreaterThanZero);
					bubbleEvent.Value = false;
				}
			}
			else
			{
				if (eventData.ActionSuccess)
				{
					if (!BxCoreUtility.IsEmpty(GetValueString(BxPPSDataSet.Me.RecipeLines.ItemCodeColumn, eventData.Row)))
					{
						((Frm_RecipeEditor)ContainerForm).RecalcTotalQuantity();
					}
				}
			}
		}

		/// <summary>
		/// Before the change, a non-blank code must match an existing item, otherwise the edit is
		/// cancelled. A blank code is accepted without a lookup.
		/// </summary>
		private void ValidateEvent_ItemCode(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// If the after action event fail then the focus
			// will be shown on the battered grid cell
			if (eventData.BeforeAction)
			{
				string itemCode = GetValueString(BxPPSDataSet.Me.RecipeLines.ItemCodeColumn, eventData.Row);
				if (!BxCoreUtility.IsEmpty(itemCode))
				{
					// Validation code
					myItemInValidateBeforeAction = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
					if (myItemInValidateBeforeAction == null)
						bubbleEvent.Value = false;
				}
			}
			else
			{
				if (eventData.ActionSuccess)
				{
					string itemCode = GetValueString(BxPPSDataSet.Me.RecipeLines.ItemCodeColumn, eventData.Row);
					if (!BxCoreUtility.IsEmpty(itemCode))
					{
						try
						{
							ContainerForm.Freeze();
							SetValueString(BxPPSDataSet.Me.RecipeLines.ItemNameTransColumn, eventData.Row, myItemInValidateBeforeAction.ItemNameSBO);
							SetValueString(BxPPSDataSet.Me.RecipeLines.InventoryUoMTransColumn, eventData.Row, myItemInValidateBeforeAction.InventoryUOMSBO);
							// Items whose role is PackingLine become operation rows with the
							// operation icon, and every other item becomes a material row.
							if (myItemInValidateBeforeAction.ItemRole == BxPPSDataSet.VVItemRoleEnum.PackingLine)
							{
								SetValueInt(BxPPSDataSet.Me.RecipeLines.RowTypeColumn, eventData.Row, 
									(int)BxPPSDataSet.VVBOMRowTypeEnum.Operation);
								string pixPath = App.BLLModulesManager.GetBLLModule().OperationIconPath;
								SetValueString(BxPPSDataSet.Me.RecipeLines.RowImageColumn, eventData.Row, pixPath);
							}
							else
							{
								SetValueInt(BxPPSDataSet.Me.RecipeLines.RowTypeColumn, eventData.Row, 
									(int)BxPPSDataSet.VVBOMRowTypeEnum.Materials);
								string pixPath = App.BLLModulesManager.GetBLLModule().MaterialIconPath;
								SetValueString(BxPPSDataSet.Me.RecipeLines.RowImageColumn, eventData.Row, pixPath);
							}
							// If the code column is not filled, it will be filled with a new sequence value.
							if (BxCoreUtility.IsEmpty(GetValueString(BxPPSDataSet.Me.RecipeLines.CodeColumn, eventData.Row)))
							{
								string id = App.ServiceManager.GetNextSequence().ToString();
								SetValueString(BxPPSDataSet.Me.RecipeLines.CodeColumn, eventData.Row, id);
								SetValueString(BxPPSDataSet.Me.RecipeLines.NameColumn, eventData.Row, id);
							}
							((Frm_RecipeEditor)ContainerForm).RecalcTotalPercentUsedAndAboveNormalPercentUsed();
						}
						finally
						{
							ContainerForm.UnFreeze();
						}
					}
				}
			}
		}

		/// <summary>
		/// Row of the last focus event in this grid, starting at -1. Duplicate and delete act on it
		/// and do nothing while it is negative.
		/// </summary>
		int myActualRow = -1;
		public override void ItemEvent_GotFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_GotFocus(eventData, bubbleEvent);

			myActualRow = eventData.Row;
		}

		public override void MenuEvent_AddRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.MenuEvent_AddRow(eventData, bubbleEvent);
			if (eventData.BeforeAction)
			{
				AppendRow();
			}
		}

		/// <summary>
		/// In the before-action phase, bubbleEvent is always cleared, so only the handling below
		/// takes effect.
		/// </summary>
		public override void MenuEvent_DuplicateRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.MenuEvent_DuplicateRow(eventData, bubbleEvent);
			if (eventData.BeforeAction)
			{
				if (myActualRow >= 0)
				{
					try
					{
						ContainerForm.Freeze();
						if (ContainerForm.FormMode == BxFormMode.StatusOk)
							((Frm_RecipeEditor)ContainerForm).ChangeFormMode(BxFormMode.Update);
						BxPPSDataSet.RecipeRow recipe = ((Frm_RecipeEditor)ContainerForm).RecipeCurrent;
						// The grid is first saved to the recipe, which gives every grid row a code and
						// renumbers and sorts the lines by VisualOrder.
						InitData_FromGrid_ToRecipeLines(recipe);
						// Blank rows are dropped from the lines, so the grid row is found by its code.
						BxPPSDataSet.RecipeLinesRow rowToDuplicate = recipe.RecipeLines.FindByCode(GetValueString(BxPPSDataSet.Me.RecipeLines.CodeColumn, myActualRow));
						if (rowToDuplicate != null)
						{
							foreach (BxPPSDataSet.RecipeLinesRow line in recipe.RecipeLines)
								if (line.VisualOrder > rowToDuplicate.VisualOrder) line.VisualOrder++;
							BxPPSDataSet.RecipeLinesRow newRow = recipe.RecipeLines.NewRecipeLinesRow();
							BxCoreUtility.CloneRowTyped<BxPPSDataSet.RecipeLinesRow>(rowToDuplicate, newRow);
							newRow.Code = newRow.Name = App.ServiceManager.GetNextSequence().ToString();
							newRow.VisualOrder++;
							recipe.RecipeLines.AddRecipeLinesRow(newRow);
							InitData_FromRecipeLines_ToGrid(recipe.RecipeLines);
						}
					}
					finally
					{
						ContainerForm.UnFreeze();
					}
				}
				bubbleEvent.Value = false;
			}
		}

		/// <summary>
		/// The base handler is not called. In the before-action phase bubbleEvent is always
		/// cleared, and nothing is removed when the grid counts as empty.
		/// </summary>
		public override void MenuEvent_DeleteRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction)
			{
				if (myActualRow >= 0 && !IsEmpty())
				{
					try
					{
						ContainerForm.Freeze();
						if (ContainerForm.FormMode == BxFormMode.StatusOk)
							((Frm_RecipeEditor)ContainerForm).ChangeFormMode(BxFormMode.Update);
						BxPPSDataSet.RecipeRow recipe = ((Frm_RecipeEditor)ContainerForm).RecipeCurrent;
						InitData_FromGrid_ToRecipeLines(recipe);
						// Blank rows are dropped from the lines, so the grid row is found by its code.
						BxPPSDataSet.RecipeLinesRow rowToDelete = recipe.RecipeLines.FindByCode(GetValueString(BxPPSDataSet.Me.RecipeLines.CodeColumn, myActualRow));
						if (rowToDelete != null)
						{
							// Lines after the deleted one move up one place. For example, deleting
							// order 1 of 0, 1, 2 turns 2 into 1.
							foreach (BxPPSDataSet.RecipeLinesRow line in recipe.RecipeLines)
								if (line.VisualOrder > rowToDelete.VisualOrder) line.VisualOrder--;
							recipe.RecipeLines.RemoveRecipeLinesRow(rowToDelete);
							InitData_FromRecipeLines_ToGrid(recipe.RecipeLines);
						}
						// If no lines are left, a blank material row is added so the grid still
						// offers a row to type into.
						if (recipe.RecipeLines.Count <= 0) AppendRow();
					}
					finally
					{
						ContainerForm.UnFreeze();
					}
				}
				bubbleEvent.Value = false;
			}
		}

		public override void OnLoadCompleted(BxFormUI form)
		{
			base.OnLoadCompleted(form);
			// The column mappings are computed again once the form has loaded, as they were in the
			// constructor.
			CalculateDataColumnMappings(BxPPSDataSet.Me.RecipeLines);
		}
	}
}
