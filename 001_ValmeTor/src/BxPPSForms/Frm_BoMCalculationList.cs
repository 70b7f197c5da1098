/*
 * Shows a read-only grid of bill-of-materials calculation results, filtered by one item code and a
 * date range. The base grid form calls OnQueryDataTable to fetch rows through the BLL module,
 * builds the grid with OnCreateGridColumns, then copies each returned row into the grid's data
 * table through OnRowAddedToGrid. PreInitialize can take an item code from the instance parameter;
 * InitializeComponent then pre-fills the item filter and lets the grid fill on load, otherwise the
 * user sets filters and presses Refresh. Link presses on the code, price schema and cost schema
 * columns open their detail forms, while deleting rows and writing to the database do nothing.
 */
using System.Data;

using BxPPSDataSets;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Frm_BoMCalculationList : Frm_TableGridBase
	{
		/// <summary>
		/// Form type code handed to the base constructor.
		/// </summary>
		public const string FORM_TYPE_CODE = "BXPBClLst";

		/// <summary>
		/// Returned by GridUID so the base form can locate its grid item.
		/// </summary>
		public const string UID_GRID = "BXBPCLGD";

		public const string UID_DATEFROM = "BXPDTFM";
		public const string UID_DATETO = "BXPDTTO";
		public const string UID_ITEMFROM = "BXPITMFM";
		public const string UID_ITEMTO = "BXPITMTO";

		/// <summary>
		/// Matched in ItemEvent_ItemPressed to rerun the query.
		/// </summary>
		public const string UID_REFRESH = "BXPRFRSH";

		public const string UID_BOM = "BXPBOM";

		/// <summary>
		/// Item filter; its ValueAsString is the item code sent to the results query, and
		/// InitializeComponent fills it when myBoMToFilter names an existing item.
		/// </summary>
		protected BxPPSItemFKFieldSet myBoMProduct;

		protected BxLib.BxLabeledItem myDateFromItem;
		protected BxLib.BxLabeledItem myDateToItem;

		/// <summary>
		/// Item code taken from the instance parameter in PreInitialize and read in
		/// InitializeComponent; empty, or a code with no matching item, leaves the filter blank and
		/// the grid unfilled on load.
		/// </summary>
		protected string myBoMToFilter;

		/// <summary>
		/// Delegates with an empty product code, so no item is pre-selected.
		/// </summary>
		public Frm_BoMCalculationList(BxLib.BxApplication app)
			: this(app, "")
		{
		}

		/// <summary>
		/// Passes the localized title, the form type code, the size values and the product code on
		/// to the base grid form.
		/// </summary>
		public Frm_BoMCalculationList(BxLib.BxApplication app, string productCode): base(app, BxPPSLocalization.L.ListOfCalculatedBillOfMaterials, FORM_TYPE_CODE, 900, 600, 29, productCode)
		{
		}

		protected override DataTable OnQueryDataTable()
		{
			// Passes the current item code and both date fields to the results query, so the
			// filters take effect each time the table is queried, on load or on Refresh.
			DataTable result = App.BLLModulesManager.GetBLLModule().BoMCalculationResultsQuery(App.DBConnectionParams, myBoMProduct.ValueAsString,
				myDateFromItem.ValueAsDateTime,
				myDateToItem.ValueAsDateTime);
			// An empty result only shows a status message; the empty table is still returned so
			// the grid is cleared.
			if (result.Rows.Count == 0)
				App.ShowBlueText(BxPPSLocalization.L.NoMatchingRecordsFound);
			return result;
		}

		/// <summary>
		/// Every row is refused for deletion, with an empty reason, which fits the read-only form.
		/// </summary>
		protected override bool OnCanDeleteRow(string code, out string reason)
		{
			reason = "";
			return false;
		}

		protected override void PreInitialize(object instanceParam)
		{
			// Reads the item code only when the parameter is an object array whose second element
			// is a string; the string test also skips a null element. The value is stored before
			// the base PreInitialize runs.
			if (instanceParam is object[] && ((object[])instanceParam)[1] is string)
				myBoMToFilter = ((object[])instanceParam)[1].ToString();
			base.PreInitialize(instanceParam);
		}

		/// <summary>
		/// FillGridOnLoadCompleted starts false and becomes true only when myBoMToFilter resolves
		/// to an item row, so the grid fills on load only for a valid pre-selected item. The item
		/// field goes into the left box and the two date fields into the right one, and every
		/// filter field is marked not to affect the form mode. The Refresh button is added only
		/// after the base InitializeComponent has run.
		/// </summary>
		public override void InitializeComponent()
		{
			FillGridOnLoadCompleted = false;

			BxLib.BxItemBox advSelectionArea2 = new BxLib.BxItemBox(App, this, new BxLib.BxLayoutConditions(1, true, 5, false));
			BxLib.BxItemBox advSelectionArea2R = new BxLib.BxItemBox(App, this, new BxLib.BxLayoutConditions(1, false, 5, false));

			//add selection conditions
			myBoMProduct = AddItemFKFieldSet(advSelectionArea2, UID_BOM, BxPPSLocalization.L.ItemCode, true, false, true, false);
			myDateFromItem = advSelectionArea2R.AddLabeledEditText(BxPPSLocalization.L.DateFrom, UID_DATEFROM, 0u, BxLib.BxLinkedObject.lf_None, UID_DATEFROM, null, BxLib.BxDataType.dt_DATE, 32);
			myDateToItem = advSelectionArea2R.AddLabeledEditText(BxPPSLocalization.L.DateTo, UID_DATETO, 0u, BxLib.BxLinkedObject.lf_None, UID_DATETO, null, BxLib.BxDataType.dt_DATE, 32);

			myBoMProduct.DataEntryItem.AffectsFormMode = false;

			if (!BxLibCore.BxCoreUtility.IsEmpty(myBoMToFilter))
			{
				BxPPSDataSet.ItemsRow foundRow = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myBoMToFilter);
				if (foundRow != null)
				{
					myBoMProduct.SetValuesForItem(foundRow);
					FillGridOnLoadCompleted = true;
				}
			}

			myDateFromItem.DataEntryItem.AffectsFormMode = false;
			myDateToItem.DataEntryItem.AffectsFormMode = false;
			base.InitializeComponent();

			AddButton(BxPPSLocalization.L.Refresh, UID_REFRESH);
		}

		/// <summary>
		/// Every column is read-only; only the code, cost schema and price schema columns get a
		/// link object type, which is what lets ItemEvent_MatrixLinkPressed receive link presses
		/// for them.
		/// </summary>
		protected override void OnCreateGridColumns()
		{
			//we don't need two columns for one result, so just add Calculation Documents' Code here
			myCodeColumn = myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.WorkCenterFeatures.CodeColumn, SAPbouiCOM.BoLinkedObject.lf_BusinessPartner);
			// Stored in the base class's code column field as well as added to the grid.
			myCodeColumn.Editable = false;

			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.DateColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.TimeColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.QuantityProducedColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.CostSchemaColumn, SAPbouiCOM.BoLinkedObject.lf_BusinessPartner).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.PriceSchemaColumn, SAPbouiCOM.BoLinkedObject.lf_BusinessPartner).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.CalculationBaseQuantityColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.ErrorColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;

			// The eight translated price-list slots each take three columns, in the order price
			// list, result, currency, from slot 1 to slot 8.
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.PriceList1TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Result1TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Currency1TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;

			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.PriceList2TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Result2TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Currency2TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;

			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.PriceList3TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Result3TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Currency3TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;

			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.PriceList4TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Result4TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Currency4TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;

			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.PriceList5TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Result5TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Currency5TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;

			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.PriceList6TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Result6TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Currency6TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;

			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.PriceList7TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Result7TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Currency7TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;

			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.PriceList8TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Result8TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
			myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.CalcResults.Currency8TransColumn, default(SAPbouiCOM.BoLinkedObject)).Editable = false;
		}

		/// <summary>
		/// The row is cast with "as" to a typed results row, so it must come from the typed table
		/// made by DataTableFactory; any other row type gives null, and the first property read
		/// throws. Each value is written under the normalized column name with the setter for its
		/// type, which is how it lands in the matching grid column.
		/// </summary>
		protected override void OnRowAddedToGrid(BxLib.SBODataTableDA dt, DataRow row, int index)
		{
			BxPPSDataSet.CalcResultsRow resRow = row as BxPPSDataSet.CalcResultsRow;

			// The code, date and time use their own setters, so dates and times keep their types
			// in the grid's data table.
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.CodeColumn), resRow.Code);
			dt.SetValueDate(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.DateColumn), resRow.Date);
			dt.SetValueTime(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.TimeColumn), resRow.Time);

			dt.SetValueDecimal(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.QuantityProducedColumn), resRow.QuantityProduced);

			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.CostSchemaColumn), resRow.CostSchema);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.PriceSchemaColumn), resRow.PriceSchema);
			dt.SetValueDecimal(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.CalculationBaseQuantityColumn), resRow.CalculationBaseQuantity);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.ErrorColumn), resRow.Error);

			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.PriceList1TransColumn), resRow.PriceList1Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.PriceList2TransColumn), resRow.PriceList2Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.PriceList3TransColumn), resRow.PriceList3Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.PriceList4TransColumn), resRow.PriceList4Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.PriceList5TransColumn), resRow.PriceList5Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.PriceList6TransColumn), resRow.PriceList6Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.PriceList7TransColumn), resRow.PriceList7Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.PriceList8TransColumn), resRow.PriceList8Trans);

			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Currency1TransColumn), resRow.Currency1Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Currency2TransColumn), resRow.Currency2Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Currency3TransColumn), resRow.Currency3Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Currency4TransColumn), resRow.Currency4Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Currency5TransColumn), resRow.Currency5Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Currency6TransColumn), resRow.Currency6Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Currency7TransColumn), resRow.Currency7Trans);
			dt.SetValueString(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Currency8TransColumn), resRow.Currency8Trans);

			dt.SetValueDecimal(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Result1TransColumn), resRow.Result1Trans);
			dt.SetValueDecimal(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Result2TransColumn), resRow.Result2Trans);
			dt.SetValueDecimal(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Result3TransColumn), resRow.Result3Trans);
			dt.SetValueDecimal(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Result4TransColumn), resRow.Result4Trans);
			dt.SetValueDecimal(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Result5TransColumn), resRow.Result5Trans);
			dt.SetValueDecimal(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Result6TransColumn), resRow.Result6Trans);
			dt.SetValueDecimal(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Result7TransColumn), resRow.Result7Trans);
			dt.SetValueDecimal(index, BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.Result8TransColumn), resRow.Result8Trans);
		}

		protected override string GridUID()
		{
			return UID_GRID;
		}

		/// <summary>
		/// Acts only in the before-action phase: a press on the code column opens the calculation
		/// result form for that row's code, a press on the price schema or cost schema column opens
		/// the matching schema form. Each handled case sets the bubble value to false, which
		/// suppresses the platform's default link action and skips the base handler.
		/// </summary>
		public override void ItemEvent_MatrixLinkPressed(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction && eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.CodeColumn))
			{
				bubbleEvent.Value = false;
				App.ServiceManager.UIFactory.NewFrm_MaCCCalculationResult(
					myGrid.GetValueString(eventData.ColUID, eventData.Row),
					BxPPSLocalization.L.MaCCProductTreeCalculationResult);
			}

			if (eventData.BeforeAction && eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.PriceSchemaColumn))
			{
				bubbleEvent.Value = false;
				App.ServiceManager.UIFactory.NewFrm_MaCCPriceSchema(
					myGrid.GetValueString(eventData.ColUID, eventData.Row));
			}

			if (eventData.BeforeAction && eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.CalcResults.CostSchemaColumn))
			{
				bubbleEvent.Value = false;
				App.ServiceManager.UIFactory.NewFrm_MaCCCostSchema(
					myGrid.GetValueString(eventData.ColUID, eventData.Row));
			}

			// Reached with the value still true for any other column or for the after-action
			// phase, so those presses keep the base behaviour.
			if (bubbleEvent.Value)
				base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
		}

		/// <summary>
		/// Marks the whole form as read-only for the base form's handling.
		/// </summary>
		public override bool IsReadOnlyForm()
		{
			return true;
		}

		public override void ItemEvent_ItemPressed(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
		{
			// Runs only after the button press has completed, so RefreshTable rereads the filters
			// as they are now; the event is still passed to the base handler.
			if (!eventData.BeforeAction && eventData.ItemUID == UID_REFRESH)
			{
				RefreshTable();
			}

			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		/// <summary>
		/// Left empty, so grid changes are never saved, in line with the read-only form.
		/// </summary>
		protected override void OnUpdateDB(DataTable rowsToAddOrUpdate, DataTable rowsToDelete)
		{
		}

		/// <summary>
		/// Supplies the typed results table, which is what makes the cast in OnRowAddedToGrid
		/// succeed.
		/// </summary>
		protected override DataTable DataTableFactory()
		{
			return BxPPSDataSet.Me.NewCalcResultsDataTable();
		}

		protected override DataRow OnRowGetByCode(string code)
		{
			// Looks a result up by an equality clause on its code and returns the first match, or
			// null when nothing matches.
			BxPPSDataSet.CalcResultsDataTable calc = App.BLLModulesManager.GetBLLModule().CalculationResultsQuery(App.DBConnectionParams,
				BxLibCore.BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.CalcResults.CodeColumn, code));
			if (calc.Count > 0)
				return calc[0];
			else
				return null;
		}
	}
}
