/*
 * Shows a read-only form describing one order, or one of its lines, together with a grid of the
 * sales or production order lines it references. The constructor packs the order details into an
 * object array; PreInitialize unpacks them by position before InitializeComponent builds the
 * header fields and grid. Once loading completes, the grid's column mappings are calculated first.
 * Then the header is filled, fields are shown or hidden depending on whether a single line is
 * involved, and the reference rows are queried and loaded. Every field and grid column is disabled
 * or non-editable.
 */
using System;
using SAPbouiCOM;

using BxLib;
using BxLibCore;
using ValmeTor;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
	public class Frm_SOLReferences : BxMTOFormDA
	{
		#region fOrm controls
		protected Grd_SOLReferences myGrid;

		protected BxLabeledItem myOrderTypeItem;
		protected BxLabeledItem myOrderDocNumItem;
		protected BxLabeledItem myOrderLineItem;
		protected BxMTOItemFKFieldSet myItemFKFieldSet;
		protected BxLabeledItem myQuantityItem;
		protected BxLabeledItem myUoMItem;
		protected BxLabeledItem myDueDateItem;

		public const string UID_OrderType = "ProcOrdTy";
		public const string UID_OrderDocNumber = "ProcOrdNo";
		public const string UID_OrderLine = "ProcOrdLn";
		public const string UID_ItemCode = "ItemCode";
		public const string UID_ItemName = "ItemName";
		public const string UID_Quantity = "Quantity";
		public const string UID_UoM = "UoM";
		public const string UID_DueDate = "DueDate";
		public const string UID_Grid = "SORefGrid";
		#endregion


		#region Control variables
		protected BxPPSDataSet.VVOrderTypeEnum myOrderType;
		protected int myOrderDocEntry;
		protected int myOrderDocNumber;
		protected int myOrderLineNumber;
		protected int myOrderLineVisual;
		protected string myItemCode;
		protected string myItemName;
		protected decimal myQuantity;
		protected string myUoM;
		protected DateTime myDueDate;
		#endregion

		/// <summary>
		/// The ten values are boxed into instanceParam in a fixed order that PreInitialize reads
		/// back by index, so both places must change together.
		/// </summary>
		public Frm_SOLReferences(BxApplication app, BxPPSDataSet.VVOrderTypeEnum orderType, int orderDocEntry ,int orderDocNum, int orderLineNumber,
								int orderLineVisual, string itemCode, string itemName, decimal quantity, string uom, DateTime dueDate)
				: base(app, BxFormBorderStyle.Sizable, "BXMTOSRF", L.MTOTopOrderReferences, widthInNewPixel:800,
				heightInNewPixel:500,
					panelColumns: 2, fieldSetBorderStyleParam: null, instanceParam :
					new object[] { orderType, orderDocEntry, orderDocNum, orderLineNumber, orderLineVisual, itemCode, itemName, quantity, uom, dueDate })
		{
			// Empty
		}

		protected override void PreInitialize(object instanceParam)
		{
			base.PreInitialize(instanceParam);

			// Each element is unboxed to its exact type, so a value boxed as a different numeric
			// type throws InvalidCastException. Index 3 is the internal line number used for the
			// query; index 4 is the line number shown to the user.
			object[] iParams = (object[])instanceParam;

			myOrderType= (BxPPSDataSet.VVOrderTypeEnum)iParams[0];
			myOrderDocEntry = (int)iParams[1];
			myOrderDocNumber = (int)iParams[2];
			myOrderLineNumber = (int)iParams[3];
			myOrderLineVisual = (int)iParams[4];
			myItemCode = (string)iParams[5];
			myItemName = (string)iParams[6];
			myQuantity = (decimal)iParams[7];
			myUoM = (string)iParams[8];
			myDueDate = (DateTime)iParams[9];
		}
		
		/// <summary>
		/// The order type picks which document-number field is created; only the four listed types
		/// get one. base.InitializeComponent runs last, after all items, the grid and the buttons
		/// are added.
		/// </summary>
		public override void InitializeComponent()
		{
			BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(panelColumn:1,newRow:true, percentualWidth:5,percentualHeight:false));

			myOrderTypeItem = itemBox.AddLabeledComboBox(L.OrderType, UID_OrderType, 0, BxLinkedObject.LO_NONE, UID_OrderType, null, BxDataType.DT_SHORT_TEXT, 1);
			myOrderTypeItem.SetValidValues(BxPPSDataSet.VVOrderType.Me, false);
			myOrderTypeItem.Enable = false;

			switch (myOrderType)
			{
				case BxPPSDataSet.VVOrderTypeEnum.PurchaseQuotation:
					myOrderDocNumItem = AddPurchQuotationDocNumLabeledItem(itemBox, L.OrderNumber, UID_OrderDocNumber, false);
					break;
				case BxPPSDataSet.VVOrderTypeEnum.Production:
					myOrderDocNumItem = AddProdOrderDocNumLabeledItem(itemBox, L.OrderNumber, UID_OrderDocNumber, false);
					break;
				case BxPPSDataSet.VVOrderTypeEnum.Purchase:
					myOrderDocNumItem = AddPurchOrderDocNumLabeledItem(itemBox, L.OrderNumber, UID_OrderDocNumber, false);
					break;
				case BxPPSDataSet.VVOrderTypeEnum.PurchaseRequest:
					myOrderDocNumItem = AddPurchRequestDocNumLabeledItem(itemBox, L.OrderNumber, UID_OrderDocNumber, false);
					break;
			}
			myOrderDocNumItem.Enable = false;
			myOrderLineItem = itemBox.AddLabeledEditText(L.OrderLine, UID_OrderLine, 0, BxLinkedObject.LO_NONE, UID_OrderLine, null, BxDataType.DT_INTEGER, 11);
			myOrderLineItem.Enable = false;

			itemBox = new BxItemBox(App, this, new BxLayoutConditions(panelColumn: 1, newRow: false, percentualWidth: 5, percentualHeight: true));
			myItemFKFieldSet = new BxMTOItemFKFieldSet(App, this, itemBox, UID_ItemCode, UID_ItemName, BxPPSLocalization.L.Item, true, false, false);
			((BxLabeledItem)myItemFKFieldSet).Enable = false;
			myQuantityItem = itemBox.AddLabeledEditText(L.Quantity, UID_Quantity, 0, BxLinkedObject.LO_NONE, UID_Quantity, null, BxDataType.DT_QUANTITY, 18);
			myQuantityItem.Enable = false;
			myUoMItem = itemBox.AddLabeledEditText(L.UoM, UID_UoM, 0, BxLinkedObject.LO_NONE, UID_UoM, null, BxDataType.DT_SHORT_TEXT, 5);
			myUoMItem.Enable = false;
			myDueDateItem = itemBox.AddLabeledEditText(L.DueDate, UID_DueDate, 0, BxLinkedObject.LO_NONE, UID_DueDate, null, BxDataType.DT_DATE, 11);
			myDueDateItem.Enable = false;
			
			myGrid = new Grd_SOLReferences(App, this, new BxLayoutConditions(panelColumn: 2, newRow: true, percentualWidth: 5, percentualHeight: false),
				rows: 22);
			
			AddOKButton();
			AddCancelButton();
			base.InitializeComponent();
		}

		protected override void OnLoadCompleted()
		{
 			base.OnLoadCompleted();
		
			// The grid's column mappings are calculated here, before AfterLoadCompleted fills the
			// grid.
			myGrid.MapColumns();
		}

		protected override void AfterLoadCompleted()
		{
 			base.AfterLoadCompleted();
			
			myOrderTypeItem.ValueAsString = BxPPSDataSet.VVOrderType.ToString(myOrderType);
			myOrderDocNumItem.ValueAsInt = myOrderDocNumber;
			myOrderLineItem.ValueAsInt = myOrderLineVisual;
			// A purchase order with a visual line of zero or less means the whole order. The line
			// fields are then cleared and hidden, and the grid shows its item columns because the
			// rows may refer to different items. Otherwise the header shows the single item and
			// the grid hides those columns.
			if (myOrderType == BxPPSDataSet.VVOrderTypeEnum.Purchase && myOrderLineVisual <=0)
			{
				myItemFKFieldSet.SetValues("", "");
				myQuantityItem.ValueAsDecimal = 0.0m;
				myUoMItem.ValueAsString = "";
				myDueDateItem.ValueAsString = "";

				myOrderLineItem.Visible = false;
				myItemFKFieldSet.Visible = false;
				myItemFKFieldSet.RightDataEntryItem.Visible = false;
				myQuantityItem.Visible = false;
				myUoMItem.Visible = false;
				myDueDateItem.Visible = false;

				myGrid.HideOrShowColumns(true);
			}
			else
			{
				myItemFKFieldSet.SetValues(myItemCode, myItemName);
				myQuantityItem.ValueAsDecimal = myQuantity;
				myUoMItem.ValueAsString = myUoM;
				myDueDateItem.ValueAsDateTime = myDueDate;

				myOrderLineItem.Visible = true;
				myItemFKFieldSet.Visible = true;
				myItemFKFieldSet.RightDataEntryItem.Visible = true;
				myQuantityItem.Visible = true;
				myUoMItem.Visible = true;
				myDueDateItem.Visible = true;

				myGrid.HideOrShowColumns(false);
			}

			LoadSOLReferences();

			// OK mode is set last, after all header values and grid rows have been written.
			FormMode = BxFormMode.fm_OK_MODE;
		}

		protected virtual void LoadSOLReferences()
		{
			BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable soLReferencesDataTable;

			// Queries by the order's document entry and internal line number, not by the visual
			// line shown in the header.
			soLReferencesDataTable = App.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder
				(App.DBConnectionParams, myOrderType, false, false, myOrderDocEntry, myOrderLineNumber);

			myGrid.FillGrid(soLReferencesDataTable, true);
		}

		#region local classes
		protected class Grd_SOLReferences : BxMTOGridDA
		{
            protected BxGridColumn myStatusColumn;
			protected BxGridColumn myItemCodeColumn;
			protected BxGridColumn myItemNameColumn;

            public Grd_SOLReferences(BxApplication app, BxFormUI parent, BxLayoutConditions layout,
				int rows)
				: base(app, parent, layout, Frm_SOLReferences.UID_Grid, rows,false, null)
				{
				// Empty
				}

			/// <summary>
			/// Every column is non-editable. The item and status columns are kept in fields so they
			/// can be toggled or adjusted later, and the status combo displays descriptions instead
			/// of raw values.
			/// </summary>
			public override void InitializeComponent()
			{
				AddColumnForDataColumnSalesOrderDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopSalesOrderDocNumberTransColumn).Editable = false;
				AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopProductionOrderDocNumberTransColumn, BxMTOProdOrderDocNumFilter.tp_AllOpen).Editable = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocLineColumn, BoLinkedObject.lf_None).Editable = false;

				myItemCodeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ItemCodeColumn, BoLinkedObject.lf_Items);
				myItemCodeColumn.Editable = false;

				myItemNameColumn = AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ItemNameColumn, BoLinkedObject.lf_None);
				myItemNameColumn.Editable = false;

				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.QuantityColumn, BoLinkedObject.lf_None).Editable = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ScheduledDateColumn, BoLinkedObject.lf_None).Editable = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderLineQuantityColumn, BoLinkedObject.lf_None).Editable = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderLineDueDateColumn, BoLinkedObject.lf_None).Editable = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.IsGroupedColumn, BoLinkedObject.lf_None).Editable = false;

				myStatusColumn = AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.StatusColumn, BoLinkedObject.lf_None);
				myStatusColumn.Editable = false;
				
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderLineOpenQuantityTransColumn, BoLinkedObject.lf_None).Editable = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.MTOScenarioColumn, BoLinkedObject.lf_None).Editable = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.CustomerRefNoColumn, BoLinkedObject.lf_None).Editable = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.DocCustomerRefNoTransColumn, BoLinkedObject.lf_None).Editable = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProjectColumn, BoLinkedObject.lf_Projects).Editable = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProjectNameTransColumn, BoLinkedObject.lf_None).Editable = false;

                myStatusColumn.ComboDisplayDescription = true;
				base.InitializeComponent();
			}

			public virtual void FillGrid(BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table, bool doFreeze)
			{

				// Before loading, each row copies its document number into the column for its
				// top-order type and converts TopOrderDocLine from a line number to a grid row
				// number. This costs one business call per row.
				foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in table)
				{
					switch (row.TopOrderType)
					{
						case BxPPSDataSet.VVOrderTypeEnum.SalesOrder:
							row.TopSalesOrderDocNumberTrans = row.TopOrderDocNumber;
							row.TopOrderDocLine = App.BusinessTransactions.SalesOrderLines_GetGridRowNumberFromLineNumber(App.DBConnectionParams, row.TopSalesOrderDocEntry, row.TopOrderDocLine);
							break;
						case BxPPSDataSet.VVOrderTypeEnum.Production:
							row.TopProductionOrderDocNumberTrans = row.TopOrderDocNumber;
							row.TopOrderDocLine = App.BusinessTransactions.ProductionOrderLines_GetGridRowNumberFromLineNumber(App.DBConnectionParams, row.TopProductionOrderDocEntry, row.TopOrderDocLine);
							break;
						// Any other top-order type throws before LoadFromDataTable runs, so the
						// grid is left unfilled.
						default:
							throw new Exception(L.OnlySalesAndProductionOrderTypeAllowed);
					}
				}

				LoadFromDataTable(table, doFreeze, true);
				SetEmptyStringInSomeCells();
			}

			/// <summary>
			/// Each row fills only one of the two document-number columns, so the other reads 0.
			/// For example, a sales row with document 123 keeps 123 in the sales column and gets an
			/// empty production cell.
			/// </summary>
			protected virtual void SetEmptyStringInSomeCells()
			{
				for (int i = 0; i < this.RowCount; i++)
				{

					int fieldData = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopSalesOrderDocNumberTransColumn, i);
					if (fieldData == 0)
						SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopSalesOrderDocNumberTransColumn, i, string.Empty);

					fieldData = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopProductionOrderDocNumberTransColumn, i);
					if (fieldData == 0)
						SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopProductionOrderDocNumberTransColumn, i, string.Empty);

				}
			}
						
			public virtual void MapColumns()
			{
				CalculateDataColumnMappings(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference);
			}

			/// <summary>
			/// Passing true shows the item code and name columns; passing false hides them.
			/// </summary>
			public virtual void HideOrShowColumns(bool show)
			{
				myItemCodeColumn.Visible = show;
				myItemNameColumn.Visible = show;
			}
		}
		#endregion

	}
}
