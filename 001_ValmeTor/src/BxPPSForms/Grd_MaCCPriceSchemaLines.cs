/*
 * An editable grid of price schema lines that reads and writes a MaCCPriceSchemaLine table.
 * SetData loads a table and attaches the price list and intermediate cost combo values. These
 * values are queried on first use and then cached for the grid's lifetime. GetData builds a new
 * table through SaveToDataTable. That call goes through CanSaveFilledRowToDataTable, to drop an
 * empty trailing row, and OnSaveRowToDataTable, to give codes to new rows. Line numbers are
 * rewritten as 1..n after rows are appended, inserted or deleted.
 */
using System.Data;
using System.Windows.Forms;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
namespace ValmeTor.BxPPSForms
{
	public class Grd_MaCCPriceSchemaLines : BxGridDA
	{
		public new const string UID = "BxPMCCPSG";

		protected string myLineNoUID;
		protected BxLib.BxGridColumn myLineNoColumn;
		protected BxLib.BxGridColumn myLineIDColumn;
		protected BxLib.BxGridColumn myDescriptionColumn;
		protected BxLib.BxGridColumn myPriceListColumn;
		protected BxLib.BxGridColumn myFormulaColumn;
		protected BxLib.BxGridColumn myIntermediateCostColumn;
		protected BxLib.BxGridColumn myValueColumn;
		protected BxLib.BxGridColumn myCodeColumn;

		protected new ValmeTor App => (ValmeTor)base.App;

		protected BxValidValues myIntermediateCostVV = null;
		protected BxValidValues myPriceListVV = null;

		public Grd_MaCCPriceSchemaLines(BxLib.BxApplication app,BxLib.BxUIComponent parent,BxLib.BxLayoutConditions layoutConditions,int rows)
			: base(app, parent, layoutConditions, UID, rows, false, null)
		{
		}

		public override void InitializeComponent()
		{
			base.InitializeComponent();

			myLineNoColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MaCCPriceSchemaLine.LineNoColumn);
			myLineNoColumn.Editable = false;
			myLineIDColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MaCCPriceSchemaLine.LineIDColumn, SAPbouiCOM.BoLinkedObject.lf_None);
			myDescriptionColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MaCCPriceSchemaLine.DescriptionColumn);
			myPriceListColumn = AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(
				                              BxPPSDataSet.Me.MaCCPriceSchemaLine.PriceListColumn, true),
				                              BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MaCCPriceSchemaLine.PriceListColumn),
				                              SAPbouiCOM.BoGridColumnType.gct_ComboBox,
												  SAPbouiCOM.BoFieldsType.ft_Integer, 11, SAPbouiCOM.BoLinkedObject.lf_None);
			myPriceListColumn.ComboDisplayDescription = true;
			myPriceListColumn.ComboNoTranslation = true;
			myFormulaColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MaCCPriceSchemaLine.FormulaColumn);
			myIntermediateCostColumn = AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(
													BxPPSDataSet.Me.MaCCPriceSchemaLine.IntermediateCostColumn, true),
													BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MaCCPriceSchemaLine.IntermediateCostColumn),
													SAPbouiCOM.BoGridColumnType.gct_ComboBox,
													SAPbouiCOM.BoFieldsType.ft_AlphaNumeric,
													BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.MaCCCostSchemaLine.IntermediateCostColumn));
			myIntermediateCostColumn.ComboDisplayDescription = true;
			myIntermediateCostColumn.ComboNoTranslation = true;
			myValueColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MaCCPriceSchemaLine.ValueColumn, SAPbouiCOM.BoLinkedObject.lf_None);
			myCodeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MaCCPriceSchemaLine.CodeColumn, SAPbouiCOM.BoLinkedObject.lf_None);
			myCodeColumn.Editable = false;
			myCodeColumn.Visible = false;
		}

		public override void OnLoadCompleted(BxFormUI form)
		{
			base.OnLoadCompleted(form);
			base.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;
			CalculateDataColumnMappings(BxPPSDataSet.Me.MaCCPriceSchemaLine);
			// The UID is read only after loading completes, once the column exists on the form.
			myLineNoUID = myLineNoColumn.UniqueID;
		}

		protected void UpdateLineNo()
		{
			if (RowCount == 0)
				return;
			// Numbers are rewritten from scratch, so with three rows the values become 1, 2 and 3
			// whatever they were before.
			for (int i = 0;i < RowCount;i++)
				base.SetValueInt(BxPPSDataSet.Me.MaCCPriceSchemaLine.LineNoColumn, i, i + 1);
		}

		protected BxValidValues IntermediateCostVV
		{
			get
			{
				if (myIntermediateCostVV == null)
				{
					// The query runs only once per grid. Later loads reuse the cached values.
					myIntermediateCostVV = App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostQueryAsValidValues(App.DBConnectionParams, true);
				}
				return myIntermediateCostVV;
			}
		}

		protected BxValidValues PriceListVV
		{
			get
			{
				if (myPriceListVV == null)
				{
					myPriceListVV = App.BLLModulesManager.GetBLLModule().PriceListsQueryAsValidValues(App.DBConnectionParams, true);
				}
				return myPriceListVV;
			}
		}

		public void ClearAll()
		{
			// SetData with null calls ClearAll, which passes a fresh empty table, so the two
			// methods do not loop.
			this.SetData(BxPPSDataSet.Me.NewMaCCPriceSchemaLineDataTable());
		}

		public void SetData(BxPPSDataSet.MaCCPriceSchemaLineDataTable table)
		{
			if (table == null)
			{
				ClearAll();
				return;
			}

			this.LoadFromDataTable(table, true);

			// The valid values are reassigned after every load because LoadFromDataTable rebuilds
			// the columns' contents.
			myIntermediateCostColumn.ValidValues = this.IntermediateCostVV;
			myPriceListColumn.ValidValues = this.PriceListVV;
		}

		public bool LastRowIsEmpty ()
		{
			if (RowCount == 0)
				return false;

			SBODataTableDA dataTableData = this.GetDataTableData ();
			// Only the Formula cell decides emptiness. A last row that has other fields filled but
			// no formula still counts as empty.
			if (!BxCoreUtility.IsEmpty (dataTableData.GetValueString (this.RowCount - 1, this.myFormulaColumn.UniqueID)))
				return false;

			return true;
		}

		public void AppendRowIfNeeded ()
		{
			if (!LastRowIsEmpty ()) {
				base.AppendRows (1);
				this.UpdateLineNo();
			}
		}
		public override void ItemEvent_ItemPressed(BxItemEvent eventData,BxBubbleEvent bubbleEvent)
		{
			// A press after action that is not tied to a data row adds a blank row at the end,
			// unless the last row is already empty.
			if (!eventData.BeforeAction && eventData.Row == -1)
				this.AppendRowIfNeeded ();
			base.ItemEvent_ItemPressed(eventData,bubbleEvent);
		}

		public override void MenuEvent_AddRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.MenuEvent_AddRow(eventData,bubbleEvent);
			// The new row is inserted at the first selected row, or at the end if nothing is
			// selected. For example, with row 2 selected it goes to index 2 and the old row 2
			// moves down. The table comes from GetData, so an empty trailing row may already have
			// been dropped.
			if (eventData.BeforeAction && bubbleEvent.Value) {
				BxPPSDataSet.MaCCPriceSchemaLineDataTable dt = this.GetData ();
				BxPPSDataSet.MaCCPriceSchemaLineRow newRow = dt.NewMaCCPriceSchemaLineRow ();
				newRow.DoInitializationToWorkAroundTheADONETInsanity (App.BLLModulesManager.GetBLLModule ().TempCode);
				int[] selRows = this.GetSelectedRows ();
				int targetRowIndex = selRows.GetLength (0) > 0 ? selRows [0] : dt.Count;
				dt.Rows.InsertAt(newRow, targetRowIndex);
				this.SetData(dt);
				this.UpdateLineNo();
			}
		}

		public override void MenuEvent_DeleteRow(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.MenuEvent_DeleteRow(eventData,bubbleEvent);
			// Renumbering happens after the base delete, whatever the bubble value.
			this.UpdateLineNo();
		}

		protected override bool CanSaveFilledRowToDataTable(DataRow row,int index)
		{
			// Every row except the last is always saved. The last is saved only if LineID,
			// Description or Value is filled, or if Formula is filled.
			if (index<RowCount-1) {
				return true;
			}
			BxPPSDataSet.MaCCPriceSchemaLineRow priceRow = row as BxPPSDataSet.MaCCPriceSchemaLineRow;
			return !(BxCoreUtility.IsEmpty(priceRow.LineID)&&BxCoreUtility.IsEmpty(priceRow.Description)
				&&BxCoreUtility.IsEmpty(priceRow.Value))||(BxCoreUtility.IsEmpty(priceRow.Formula)==false);
		}

		protected override void OnSaveRowToDataTable(DataTable table,DataRow row,int i)
		{
			BxPPSDataSet.MaCCPriceSchemaLineRow typedRow = row as BxPPSDataSet.MaCCPriceSchemaLineRow;
			// An empty Code marks a row not yet stored. Such rows get the module's TempCode. Name
			// always copies Code, and the row state is set after the base copy so it is marked as
			// added or modified correctly.
			bool isOldRow = !BxCoreUtility.IsEmpty(typedRow.Code);
			if (!isOldRow)
				typedRow.Code = App.BLLModulesManager.GetBLLModule().TempCode;

			typedRow.Name = typedRow.Code;

			base.OnSaveRowToDataTable(table,row,i);

			BxCoreUtility.SetRowStateAddedOrModified(row,isOldRow);
		}

		public BxPPSDataSet.MaCCPriceSchemaLineDataTable GetData()
		{
			BxPPSDataSet.MaCCPriceSchemaLineDataTable dt = BxPPSDataSet.Me.NewMaCCPriceSchemaLineDataTable();
			this.SaveToDataTable (dt, false);
			return dt;
		}
	}
}
