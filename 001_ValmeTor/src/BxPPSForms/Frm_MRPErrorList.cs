/*
 * Shows an MRP error log as a read-only grid with three columns: a type icon, a production order
 * number and a message. The constructor packs the error table, all log entries and the
 * missing-capacity list into an object array, and PreInitialize unpacks them into fields. The grid
 * is filled once loading completes. Clicking the type icon, or double-clicking any row, shows that
 * row's detailed message. If the row has a production order, it also opens an allocation report
 * built from all log entries. After the form closes, the log list and error table are cleared so
 * they are no longer held.
 */
using System;
using System.Collections.Generic;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSBOImplementations;
using ValmeTor.BusinessServiceFramework.ProdOrder;
using ValmeTor.BusinessServiceFramework.MRP;
using ValmeTor.JPMacros;
using ValmeTor.UISupport;
using BxPPSLocalization;
using SAPbouiCOM;
using ValmeTor.Reports;
using CBxLib;

namespace ValmeTor.BxPPSForms
{
	public class Frm_MRPErrorList : BxPPSFormDA
	{
		public new const string FORM_TYPE_CODE = "BXPMRPELT";
		public const string UID_Grid = "BXPMELGr";
		public const string UID_COL_Type = "BXPTYPCOL";
		public const string UID_COL_Message = "BXPMSGCOL";
		protected const string UID_MissingCapacityReport = "BTMISCAP";

		public BxPPSGridDA myGrid;
		public BxGridColumn myEntryTypeColumn;
		public BxGridColumn myEntryMessageColumn;
		public BxGridColumn myProdOrderDocNumberColumn;
		public BxPPSDataSet.MRPErrorLogDataTable myErrorList;
		protected BxPPSDataObjectSet.MissingCapacityReportObjectList myMissingCapacityReportList;
		public List<BxPPSMRPLogItem> myAllLogEntries;

		/// <summary>
		/// The path is resolved again on every access, from the BLL module's picture path setting
		/// and the company object. The two icon properties below work the same way.
		/// </summary>
		protected string InformationIconPath
		{
			get {
				return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath (App.DICompany._DICompany,App.BLLModulesManager.GetBLLModule ().PICPATH_InformationIcon);
			}
		}

		protected string WarningIconPath
		{
			get {
				return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath (App.DICompany._DICompany,App.BLLModulesManager.GetBLLModule ().PICPATH_WarningIcon);
			}
		}

		protected string ErrorIconPath
		{
			get {
				return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath (App.DICompany._DICompany,App.BLLModulesManager.GetBLLModule ().PICPATH_ErrorIcon);
			}
		}

		/// <summary>
		/// The array order (error list, all log entries, missing-capacity list) must match the
		/// indexes PreInitialize reads.
		/// </summary>
		public Frm_MRPErrorList (BxLib.BxApplication app,BxPPSDataSet.MRPErrorLogDataTable errorList,List<BxPPSMRPLogItem> allLogEntries, BxPPSDataObjectSet.MissingCapacityReportObjectList missingCapacityList)
			: base(app,FORM_TYPE_CODE,BxPPSLocalization.L.MRPErrorList,600,300,BoFormBorderStyle.fbs_Sizable,null,new object[] {errorList,allLogEntries,missingCapacityList})
		{
		}

		protected override void PreInitialize (object instanceParam)
		{
			base.PreInitialize (instanceParam);

			// The indexes 0, 1 and 2 follow the constructor's array. Because the casts use `as`,
			// an element of the wrong type becomes null instead of throwing.
			object[] parms = instanceParam as object[];
			myErrorList = parms [0] as BxPPSDataSet.MRPErrorLogDataTable;
			myAllLogEntries = parms [1] as List<BxPPSMRPLogItem>;
			myMissingCapacityReportList = parms [2] as BxPPSDataObjectSet.MissingCapacityReportObjectList;
		}

		public override void InitializeComponent ()
		{
			base.InitializeComponent ();
			// Every record, navigation and matrix-row menu is switched off because the form only
			// displays the log.
			this.EnableAddModeMenu = false;
			this.EnableCancelMenu = false;
			this.EnableDuplicateMenu = false;
			this.EnableFindModeMenu = false;
			this.EnableMatrixAddRowMenu = false;
			this.EnableMatrixDeleteRowMenu = false;
			this.EnableNavigationButtons = false;
			this.EnableRemoveMenu = false;
			this.EnableRestoreMenu = false;

			myGrid = new BxPPSGridDA (App,this,new BxLayoutConditions (BoFormMode.fm_UPDATE_MODE),UID_Grid,15,false);

			myEntryTypeColumn = myGrid.AddColumn (BxPPSLocalization.L.Type,UID_COL_Type,BoGridColumnType.gct_Picture,BoFieldsType.ft_AlphaNumeric,100);
			myEntryTypeColumn.Editable = false;

			// This column is bound to the table's ProdOrderDocNumberTrans column, using the filter
			// for all open production orders.
			myProdOrderDocNumberColumn = myGrid.AddColumnForDataColumnProdOrderDocNum (BxPPSDataSet.Me.MRPErrorLog.ProdOrderDocNumberTransColumn,BxPPSProdOrderDocNumFilter.tp_AllOpen);
			myProdOrderDocNumberColumn.Caption = BxPPSLocalization.L.ProdOrder;
			myProdOrderDocNumberColumn.Editable = false;

			myEntryMessageColumn = myGrid.AddColumn (BxPPSLocalization.L.Message,UID_COL_Message,BoGridColumnType.gct_EditText,BoFieldsType.ft_AlphaNumeric,254);
			myEntryMessageColumn.Editable = false;

			this.AddOKButton ();

			// The button exists only when this setting is on. Its press is handled in
			// ItemEvent_Click.
			if (App.ServiceManager.ConfigService.ProdOrderUseMissingCapacityReport == true) {
				base.AddButton (BxPPSLocalization.L.MissingCapacityReport, UID_MissingCapacityReport);
			}
		}

		public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.FormEvent_FormClose(eventData, bubbleEvent);
			// Cleanup runs only in the after-action pass, once the close has taken place, so the
			// before-action pass still sees the data.
			if (!eventData.BeforeAction) {
				//Don't leak BxPPSMRPLogItems, 'cause they sit in a framework's list and keep the list and other stuff alive (as long as there are references to this form somewhere else)
				for (int i = 0; i < myAllLogEntries.Count; i++)
					myAllLogEntries [i] = null;
				myAllLogEntries = null;
				myErrorList.Clear ();
				myErrorList = null;
			}
		}

		protected override void OnLoadCompleted()
		{
			base.OnLoadCompleted();

			RefreshGrid ();
		}

		protected void OnMissingCapacityReportButtonPressed() {
			App.ServiceManager.UIFactory.NewFrm_MissingCapacityReport(this.myMissingCapacityReportList, false);
		}

		protected void ShowRowDetail(int row)
		{
			// The grid row index is used directly as the table index. This works because
			// RefreshGrid writes the table rows in order, one grid row each.
			App.MessageBox (myErrorList[row].DetailedMessageTrans);
			// Zero means the entry has no production order. The report receives the full log list,
			// not only this row.
			if (myErrorList [row].ProdOrderDocNumberTrans != 0)
				App.ServiceManager.UIFactory.NewFrm_AllocationReport (myAllLogEntries,myErrorList [row].ProdOrderDocNumberTrans);
		}

		public override void ItemEvent_Click (BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_Click (eventData, bubbleEvent);
			if (!eventData.BeforeAction && eventData.ItemUID == UID_Grid) {
				// A single click reacts only on the type column, while a double-click reacts
				// anywhere on a row. Checking Row >= 0 ignores events that carry no data row.
				if (eventData.Row >= 0 && eventData.ColUID == UID_COL_Type) {
					ShowRowDetail (eventData.Row);
				}
			}
			if (!eventData.BeforeAction && eventData.ItemUID == UID_MissingCapacityReport) {
				OnMissingCapacityReportButtonPressed ();
			}
		}

		public override void ItemEvent_DoubleClick (BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_DoubleClick (eventData, bubbleEvent);
			if (!eventData.BeforeAction && eventData.ItemUID == UID_Grid) {
				if (eventData.Row >= 0) {
					ShowRowDetail (eventData.Row);
				}
			}
		}

		protected void RefreshGrid()
		{
			// The form is frozen while rows are written, and UnFreeze sits in finally so the form
			// is never left frozen.
			this.Freeze();
			try
			{
				// The grid gets one row per error entry, and r keeps the grid row aligned with the
				// table row being read.
				myGrid.InitRows(myErrorList.Count);
				int r = 0;
				foreach (BxPPSDataSet.MRPErrorLogRow row in myErrorList)
				{
					// A type outside the three cases keeps the empty path, so its row shows no
					// icon.
					string picturePath = "";
					switch (row.TypeTrans)
					{
						case BxPPSDataSet.VVMRPErrorEntryTypeEnum.Information:
							picturePath = InformationIconPath; break;
						case BxPPSDataSet.VVMRPErrorEntryTypeEnum.Warning:
							picturePath = WarningIconPath; break;
						case BxPPSDataSet.VVMRPErrorEntryTypeEnum.Error:
							picturePath = ErrorIconPath; break;
					}
					myGrid.SetValueString(myEntryTypeColumn.UniqueID, r, picturePath);
					myGrid.SetValueString(myEntryMessageColumn.UniqueID, r, row.MessageTrans);
					// The order number is written only when it is positive. Otherwise the cell is
					// left as InitRows made it.
					if (row.ProdOrderDocNumberTrans > 0)
						myGrid.SetValueInt(myProdOrderDocNumberColumn.UniqueID, r, row.ProdOrderDocNumberTrans);
					r++;
				}

				myGrid.AutoResizeColumnsAndSetRowHeadersWidth();
				// The width is set after auto-resize because auto-resize would otherwise widen the
				// icon column.
				myEntryTypeColumn.Width = 32;
			}
			finally{
				this.UnFreeze();
			}
		}
	}
}
