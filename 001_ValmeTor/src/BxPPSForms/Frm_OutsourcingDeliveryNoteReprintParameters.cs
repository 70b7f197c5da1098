/*
 * Shows the goods issues and inventory transfers recorded against one purchase order and prints
 * the documents the user picks. The constructor packs the purchase order number and business
 * partner code into an object array, which PreInitialize unpacks into fields. Once the form has
 * loaded, two queries fetch header and line tables for both document kinds, and the nested grid
 * merges them into one row per line. Pressing Print turns the selected rows into distinct
 * (DocEntry, isTransfer) pairs and passes them, with the card code and order number, to the
 * outsourcing delivery note report.
 */
using System;
using System.Collections.Generic;

using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// This class lets the user select outsourcing delivery documents to reprint
	/// </summary>
	public class Frm_OutsourcingDeliveryNoteReprintParameters : BxPPSFormDA
	{
		#region Constants
		
		//Method setting constants
		public const string FORM_TYPE_CODE = "BXPOUDELNR";
		
		public const string UID_Grid = "BXPGRID";
		public const string UID_PrintButton = "BXPPRINT";
		
		#endregion Constants
		
		#region Form Variables
		
		/// <summary>
		/// Nested grid that holds one row per goods issue or transfer line and turns the selection
		/// into a document list.
		/// </summary>
		protected Grd_OutsourcingDeliveryNoteReprintParameters myGrid;
		/// <summary>
		/// Purchase order number used for both document queries and passed to the report.
		/// </summary>
		protected int myPuODocNumber;
		protected string myCardCode;
		
		protected new ValmeTor App
		{
			get {return base.App;}
		}
		
		#endregion Form Variables
		
		#region Constructors Destructors
		public Frm_OutsourcingDeliveryNoteReprintParameters(BxApplication app, int puoDocNumber, string cardCode)
			: base(app, BxFormBorderStyle.fbs_Fixed, FORM_TYPE_CODE, L.OutsourcingDeliveryNoteParameters, 600, 400, BxFormMode.fm_UPDATE_MODE, null, new object[] { puoDocNumber, cardCode })
		{
		}
		#endregion Constructors Destructors
		
		#region Form Initialization
		
		protected override void PreInitialize(object instanceParam)
		{
			base.PreInitialize(instanceParam);
			// Array order must match the constructor: index 0 is the int order number, index 1 the
			// card code string.
			object[] p = (object[])instanceParam;
			myPuODocNumber = (int)p[0];
			myCardCode = (string)p[1];
		}
		
		public override void InitializeComponent()
		{
			myGrid = new Grd_OutsourcingDeliveryNoteReprintParameters(App, this, new BxLayoutConditions(2, true, 5), UID_Grid, 15);
			AddButton(L.Print, UID_PrintButton);
			AddCancelButton();
			base.InitializeComponent();
		}
		
		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();
			//Execute Queries to find PuO transfers and GoodsIssues
			BxPPSDataSet.InventoryTransferRowsDataTable trLinesTable;
			BxPPSDataSet.GoodsIssueRowsDataTable giLinesTable;
			// Each query returns headers and fills the out table with their lines; the grid pairs
			// them by DocEntrySBO.
			BxPPSDataSet.InventoryTransferDataTable itHeaderTable = App.BLLModulesManager.GetProdOrderBLLModule().InventoryTransferQueryForPurchaseOrderDocNumber(App.DBConnectionParams, myPuODocNumber, out trLinesTable);//Execute Query returning Data separated in Headers and Lines
			BxPPSDataSet.GoodsIssueDataTable giHeaderTable = App.BLLModulesManager.GetProdOrderBLLModule().GoodsIssueQueryForPurchaseOrderDocNumber(App.DBConnectionParams, myPuODocNumber, out giLinesTable);//Execute Query returning Data separated in Headers and Lines
			//Fill Grid
			myGrid.FillGrid(giHeaderTable, giLinesTable, itHeaderTable, trLinesTable, true);
		}
		#endregion Form Initialization
		
		#region Event Handling
		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction)
			{
				if (eventData.ItemUID == UID_Grid)
				{
					// Negative rows (such as header clicks) fall through to the base handler.
					if (eventData.Row >= 0)
					{
						// Without Ctrl, a click replaces the selection; with Ctrl it adds the row.
						if (eventData.Modifiers != BoModifiersEnum.mt_CTRL)
						{
							myGrid.AsGridRows.SelectedRows.Clear();
						}
						myGrid.AsGridRows.SelectedRows.Add(eventData.Row);
						// Returns before the base handler, so a row click never reaches it.
						return;
					}
				}
			}
			else
			{
				if (eventData.ItemUID == UID_PrintButton)
					OnPrintButtonPressed();
			}
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}
		#endregion Event Handling
		
		#region Form Logic
		protected virtual void OnPrintButtonPressed()
		{
			//Call Report
			List<KeyValuePair<int, bool>> selectedDocuments = myGrid.GetSelectedDocuments();
			// An empty selection shows a message instead of opening the report.
			if (selectedDocuments.Count > 0)
			{
				App.ServiceManager.ReportFactory.NewRpt_OutsourcingDeliveryNote(selectedDocuments, myCardCode, myPuODocNumber).ShowDialogAndPrint(this);
			}
			else
			{
				App.ShowBlueText(L.NoRowSelected);
			}
		}
		#endregion Form Logic
		#region Nested types
		public class Grd_OutsourcingDeliveryNoteReprintParameters : BxPPSGridDA
		{
			#region Constants
			/// <summary>
			/// Text column whose localized value tells goods issue rows from transfer rows;
			/// GetSelectedDocuments reads it back.
			/// </summary>
			public const string COLID_DocType = "BXPCOLDCTY";
			#endregion Constants
			
			public Grd_OutsourcingDeliveryNoteReprintParameters(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows) : base(app, parent, layoutConditions, uid, rows, false) {}
			
			public override void InitializeComponent()
			{
				base.InitializeComponent();
				AddColumnForDataColumn(BxPPSDataSet.Me.GoodsIssue.DocDateSBOColumn);
				AddColumnForDataColumn(BxPPSDataSet.Me.GoodsIssue.DocumentNumberSBOColumn);
				AddColumn(L.DocType, COLID_DocType, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 100);
				AddColumnForDataColumn(BxPPSDataSet.Me.GoodsIssue.DocEntrySBOColumn).Visible = false;
				AddColumnForDataColumn(BxPPSDataSet.Me.GoodsIssueRows.ItemCodeSBOColumn);
				AddColumnForDataColumn(BxPPSDataSet.Me.GoodsIssueRows.ItemNameSBOColumn);
				AddColumnForDataColumn(BxPPSDataSet.Me.GoodsIssueRows.QuantitySBOColumn);
				Editable = false;
			}
			
			public override void OnLoadCompleted(BxFormUI form)
			{
				base.OnLoadCompleted(form);
				SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Single;
			}
    
        	public virtual void FillGrid(BxPPSDataSet.GoodsIssueDataTable giHeaderTable, BxPPSDataSet.GoodsIssueRowsDataTable giLinesTable, BxPPSDataSet.InventoryTransferDataTable itHeaderTable, BxPPSDataSet.InventoryTransferRowsDataTable itLinesTable, bool doFreeze)
			{
				try
				{
					if (doFreeze)
						ContainerForm.Freeze();
					// One grid row per line: 2 goods issue lines and 3 transfer lines give 5 rows,
					// with issues in rows 0 to 1 and transfers in rows 2 to 4.
					InitRows(giLinesTable.Count + itLinesTable.Count);
					SBODataTableDA dataTable = GetDataTableData();
					// A single row counter runs across both loops, so transfers follow the goods
					// issues.
					int transRow = 0;
					//Convert Data In Header Tables to a Dictionary for easier and Faster Data Usage
					BxDictionary<int, BxPPSDataSet.GoodsIssueRow> giHeaderDic = new BxDictionary<int, BxPPSDataSet.GoodsIssueRow>();
					foreach (BxPPSDataSet.GoodsIssueRow giRow in giHeaderTable)
					{
						// If a DocEntry repeats, the first header row is kept.
						if (!giHeaderDic.ContainsKey(giRow.DocEntrySBO))
							giHeaderDic.Add(giRow.DocEntrySBO, giRow);
					}
					//Lines Data
					foreach (BxPPSDataSet.GoodsIssueRowsRow giLinesRow in giLinesTable)
					{
						BxPPSDataSet.GoodsIssueRow giHeader = giHeaderDic[giLinesRow.DocEntrySBO];
						dataTable.SetValueDate(transRow, BxPPSDataSet.Me.GoodsIssue.DocDateSBOColumn, giHeader.DocDateSBO);
						dataTable.SetValueInt(transRow, BxPPSDataSet.Me.GoodsIssue.DocumentNumberSBOColumn, giHeader.DocumentNumberSBO);
						dataTable.SetValueString(transRow, COLID_DocType, L.IssueForProduction);
						dataTable.SetValueInt(transRow, BxPPSDataSet.Me.GoodsIssue.DocEntrySBOColumn, giHeader.DocEntrySBO);
						dataTable.SetValueString(transRow, BxPPSDataSet.Me.GoodsIssueRows.ItemCodeSBOColumn, giLinesRow.ItemCodeSBO);
						dataTable.SetValueString(transRow, BxPPSDataSet.Me.GoodsIssueRows.ItemNameSBOColumn, giLinesRow.ItemNameSBO);
						dataTable.SetValueDecimal(transRow, BxPPSDataSet.Me.GoodsIssueRows.QuantitySBOColumn, giLinesRow.QuantitySBO);
						transRow++;
					}
					//Convert Data In Header Tables to a Dictionary for easier and Faster Data Usage
					BxDictionary<int, BxPPSDataSet.InventoryTransferRow> itHeaderDic = new BxDictionary<int, BxPPSDataSet.InventoryTransferRow>();
					foreach (BxPPSDataSet.InventoryTransferRow itRow in itHeaderTable)
					{
						if (!itHeaderDic.ContainsKey(itRow.DocEntrySBO))
							itHeaderDic.Add(itRow.DocEntrySBO, itRow);
					}
					//Lines Data
					foreach (BxPPSDataSet.InventoryTransferRowsRow itLinesRow in itLinesTable)
					{
						BxPPSDataSet.InventoryTransferRow itHeader = itHeaderDic[itLinesRow.DocEntrySBO];
						dataTable.SetValueDate(transRow, BxPPSDataSet.Me.GoodsIssue.DocDateSBOColumn, itHeader.DocDateSBO);
						dataTable.SetValueInt(transRow, BxPPSDataSet.Me.GoodsIssue.DocumentNumberSBOColumn, itHeader.DocumentNumberSBO);
						dataTable.SetValueString(transRow, COLID_DocType, L.InventoryTransfer);
						dataTable.SetValueInt(transRow, BxPPSDataSet.Me.GoodsIssue.DocEntrySBOColumn, itHeader.DocEntrySBO);
						dataTable.SetValueString(transRow, BxPPSDataSet.Me.GoodsIssueRows.ItemCodeSBOColumn, itLinesRow.ItemCodeSBO);
						dataTable.SetValueString(transRow, BxPPSDataSet.Me.GoodsIssueRows.ItemNameSBOColumn, itLinesRow.ItemNameSBO);
						dataTable.SetValueDecimal(transRow, BxPPSDataSet.Me.GoodsIssueRows.QuantitySBOColumn, itLinesRow.QuantitySBO);
						transRow++;
					}
					SetDataTableData(dataTable);
					AsGrid.CollapseLevel = 1;
					AutoResizeColumnsAndSetRowHeadersWidth();
				}
				finally
				{
					// Unfreezes in finally so an exception while filling does not leave the form
					// frozen.
					if (doFreeze)
						ContainerForm.UnFreeze();
				}
			}
			
			public virtual List<KeyValuePair<int, bool>> GetSelectedDocuments()
			{
				//Get Selected rows
				List<KeyValuePair<int, bool>> rowsList = new List<KeyValuePair<int, bool>>();
				foreach (int row in GetSelectedRows())
				{
					if (row >= 0)
					{
						//Get DocEntry
						int docEntry = GetValueInt(BxPPSDataSet.Me.GoodsIssue.DocEntrySBOColumn, row);
						string docType = GetValueString(COLID_DocType, row);
						// Compares against the same localized text written in FillGrid.
						bool isTransfer = (docType == L.InventoryTransfer);
						KeyValuePair<int, bool> docKey = new KeyValuePair<int, bool>(docEntry,isTransfer);
						//Check if Doc is in grid and add if not
						if (!rowsList.Contains(docKey))
							rowsList.Add(docKey);
					}
				}
				return rowsList;
			}
		}
		
		#endregion Nested types
	}
}
