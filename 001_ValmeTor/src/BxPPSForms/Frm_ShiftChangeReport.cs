/*
 * Shows per work center and day how a shift change alters productive and overtime hours, and runs
 * a callback only after the user confirms. The constructor packs the result table and the callback
 * into an object array that PreInitialize unpacks. FillGrid rebuilds the grid from the results,
 * filtered by three status checkboxes, and records in myHasError whether any row has Error status.
 * AfterLoadCompleted uses that flag with two config settings to hide the confirmation controls.
 * Proceed starts disabled and is enabled only by pressing the confirmation checkbox. Clicking a
 * message link opens a details form for that row.
 */
using System;

using BxLib;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSLocalization;
using ValmeTor.BusinessServiceFramework;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// This class shows the results of a shift change and asks for confirmation before proceeding
	/// </summary>
	public class Frm_ShiftChangeReport : BxPPSFormDA
	{
		#region Constants
		
		//Method setting constants
		public const string FORM_TYPE_CODE = "BXPSHCRP";
		
		protected const string UID_ChangeLogGrid = "CHLGG";
		public const string UID_COL_Type = "BXPTYPCOL";
		public const string UID_COL_Message = "BXPMSGCOL";
		public const string UID_ProceedButton = "BXPRBUT";
		public const string UID_COL_Status      = "BXPSTCOL";
		
		public const string UID_Label1 = "BXPLBL1";
		public const string UID_Label2 = "BXPLBL2";
		public const string UID_Confirm = "BXPCONF";
		
		public const string UID_CHECKBOX_OK    = "BXPCHO";
		public const string UID_CHECKBOX_WARNING = "BXPCHW";
		public const string UID_CHECKBOX_ERROR   = "BXPCHE";
		#endregion Constants
		
		#region Form Variables
		protected BxGridDA myChangeLogGrid;
		protected BxGridColumn myStatusPictureColumn;
		
        protected BxLabel myConfirmLabel;

        protected BxLabeledItem myConfirmCheckbox;

		/// <summary>
		/// Called with no arguments once the user confirms and the form has closed; may be null.
		/// </summary>
		protected ShiftChangeConfirmResultCallback myShiftChangeConfirmCallback;
		
		protected BxLabeledItem myOkCheckBox;
		
		protected BxLabeledItem myWarningCheckBox;
		
		protected BxLabeledItem myErrorCheckBox;
		
		protected BxPPSDataSet.ShiftChangeReportDataTable myShiftChangeResults;
		/// <summary>
		/// Set by FillGrid whenever any row has Error status, even if errors are filtered out of
		/// the grid.
		/// </summary>
		protected bool myHasError;
		
		public new ValmeTor App
		{
			get {return base.App;}
		}
		
		public BxPPSDataSet.ShiftChangeReportDataTable ShiftChangeResults
		{
			get {return myShiftChangeResults;}
		}
		
		protected string WarningIconPath
		{
			// Builds the full image path on each read from the relative path held by the BLL
			// module.
			get {return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_WarningIcon);}
		}
		protected string ErrorIconPath
		{
			get {return BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_ErrorIcon);}
		}
		#endregion Form Variables
		
		#region Constructors Destructors
		public Frm_ShiftChangeReport(BxApplication app, BxPPSDataSet.ShiftChangeReportDataTable shiftChangeResults, BxFormUI parent, ShiftChangeConfirmResultCallback shiftChangeCallback) 
			: base(app, FORM_TYPE_CODE, L.ReallocatorReport, 600, 400, BxFormMode.fm_ADD_MODE, null, new object[] { shiftChangeResults, shiftChangeCallback })
		{
			// With no parent, this call is skipped.
			if (parent != null)
				parent.DisableForServerForm(this);
		}
		#endregion Constructors Destructors
		
		#region Form Initialization
		
		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

		    // All three filters start checked so the first fill shows every changed row.
		    myOkCheckBox.ValueAsBool = true;
		    myErrorCheckBox.ValueAsBool = true;
		    myWarningCheckBox.ValueAsBool = true;
		    FillGrid();
			if (myHasError)
			{
				// Hiding the confirmation checkbox leaves Proceed disabled, since only a press on
				// that checkbox enables it.
				if (!App.ServiceManager.ConfigService.MRP_AllowReschedullingPOOnShiftPlanShrunk
					|| App.ServiceManager.ConfigService.MRPAlloc_UseMultiDimensionAllocation)
				{
					myConfirmLabel.Visible = false;
					myConfirmCheckbox.Visible = false;
				}
			}
			FindItem(UID_ProceedButton).Enabled = false;
		}
		
		protected override void PreInitialize(object instanceParam)
		{
			base.PreInitialize(instanceParam);
			object[] p = (object[])instanceParam;
			myShiftChangeResults = (BxPPSDataSet.ShiftChangeReportDataTable)p[0];
			// Cast order must match the constructor's array: results first, callback second.
			myShiftChangeConfirmCallback = (ShiftChangeConfirmResultCallback)p[1];			
		}
		
		public override bool ConfirmDataLoss()
		{
			return true;
		}
		
		public override void InitializeComponent()
		{
			BxItemBox itemBoxOk = new BxItemBox(App, this, new BxLayoutConditions(1,true,5));
			BxItemBox itemBoxWarning = new BxItemBox(App, this, new BxLayoutConditions(1,false,5,true));
			BxItemBox itemBoxError = new BxItemBox(App, this, new BxLayoutConditions(1,false,5,true));
			myOkCheckBox = itemBoxOk.AddLabeledCheckbox(L.Ok,UID_CHECKBOX_OK,UID_CHECKBOX_OK);
			myOkCheckBox.DataEntryItem.AffectsFormMode = false;
			myWarningCheckBox = itemBoxWarning.AddLabeledCheckbox(L.Warning,UID_CHECKBOX_WARNING,UID_CHECKBOX_WARNING);
			myWarningCheckBox.DataEntryItem.AffectsFormMode = false;
			myErrorCheckBox = itemBoxError.AddLabeledCheckbox(L.Error,UID_CHECKBOX_ERROR,UID_CHECKBOX_ERROR);
			myErrorCheckBox.DataEntryItem.AffectsFormMode = false;
			
			BxItemBox itemBox1 = new BxItemBox(App, this, new BxLayoutConditions(3, true, 5));
			itemBox1.AddLabel(L.ListOfWorkCentersAndDaysToBeChanged, UID_Label1);
			
			myChangeLogGrid = new BxGridDA(App, this, new BxLayoutConditions(3, true, 1), UID_ChangeLogGrid, 14);

		    itemBox1 = new BxItemBox(App, this, new BxLayoutConditions(3, true, 5));
			myConfirmLabel = itemBox1.AddLabel(L.IAcknowledgeThatTheseShiftChangesMayAffect, UID_Label2);
            myConfirmCheckbox = itemBox1.AddLabeledCheckbox(L.Confirmation, UID_Confirm, UID_Confirm);

			myChangeLogGrid.AddColumnForDataColumn(BxPPSDataSet.Me.ShiftChangeReport.ResourceTypeTransColumn).ComboDisplayDescription = true;
            myChangeLogGrid.AddColumnForDataColumn(BxPPSDataSet.Me.ShiftChangeReport.WorkCenterTransColumn);
            myChangeLogGrid.AddColumnForDataColumn(BxPPSDataSet.Me.ShiftChangeReport.DayTransColumn);
            myStatusPictureColumn = myChangeLogGrid.AddColumn(L.Type, UID_COL_Type, BoGridColumnType.gct_Picture, BoFieldsType.ft_AlphaNumeric, 100);
			myChangeLogGrid.AddColumnForDataColumn(BxPPSDataSet.Me.ShiftChangeReport.ProductiveHoursDeltaTransColumn);
			myChangeLogGrid.AddColumnForDataColumn(BxPPSDataSet.Me.ShiftChangeReport.OvertimeHoursDeltaTransColumn);
			myChangeLogGrid.AddColumn(L.Status, UID_COL_Status, BoGridColumnType.gct_EditText, BoFieldsType.ft_AlphaNumeric, 50);
			myChangeLogGrid.AddColumnForDataColumn(BxPPSDataSet.Me.ShiftChangeReport.MessageTransColumn, BoLinkedObject.lf_Items);
			
			myChangeLogGrid.SetEditable(false);
			// Buttons
			AddButton(L.Proceed, UID_ProceedButton);
			AddCancelButton();
			
			base.InitializeComponent();
		}

		#endregion Form Initialization

		#region Event Handling
		
		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
			// Acts only after the item's own handling and only if nothing cancelled the event.
			if (bubbleEvent.Value && !eventData.BeforeAction)
			{
				if (eventData.ItemUID == UID_ProceedButton)
				{
					if (!myConfirmCheckbox.ValueAsBool)
					{
						App.ShowErrorText(L.YouMustCheckTheConfirmationCheckboxBeforePr) ;
					}
					else
					{
						// The form closes before the callback runs.
						Close();
						if (myShiftChangeConfirmCallback != null)
							myShiftChangeConfirmCallback();
					}
				}
				else if (eventData.ItemUID == UID_Confirm)
				{
					FindItem(UID_ProceedButton).Enabled = myConfirmCheckbox.ValueAsBool;
				}			
				else if (eventData.ItemUID == UID_CHECKBOX_ERROR || eventData.ItemUID == UID_CHECKBOX_WARNING || eventData.ItemUID == UID_CHECKBOX_OK)
				{
					// Any filter change rebuilds the whole grid from the stored results.
					FillGrid();
				}
			}
		}
		
		public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_MatrixLinkPressed (eventData, bubbleEvent);
			if (eventData.BeforeAction && eventData.ItemUID == UID_ChangeLogGrid && eventData.ColUID == BxLibCore.BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ShiftChangeReport.MessageTransColumn))
			{
				DateTime day = myChangeLogGrid.GetValueDate(BxPPSDataSet.Me.ShiftChangeReport.DayTransColumn, eventData.Row);
				BxPPSDataSet.VVOperationResourceTypeEnum resourceType = BxPPSDataSet.VVOperationResourceType.ToEnum(myChangeLogGrid.GetValueInt(BxPPSDataSet.Me.ShiftChangeReport.ResourceTypeTransColumn,eventData.Row));
				string wc = myChangeLogGrid.GetValueString(BxPPSDataSet.Me.ShiftChangeReport.WorkCenterTransColumn, eventData.Row);				
				App.ServiceManager.UIFactory.NewFrm_ShiftChangeReportDetails(wc, resourceType, day);
				// Cancels the event so the default link handling does not run.
				bubbleEvent.Value = false;
			}
			
		}
		#endregion Event Handling
		
		#region Form Logic
		public void FillGrid()
		{
			Freeze();
			try
			{
				bool showErrors = myErrorCheckBox.ValueAsBool;
				bool showOkAllocations = myOkCheckBox.ValueAsBool;
				bool showWarnings = myWarningCheckBox.ValueAsBool;
				myHasError = false;
				// The first pass counts visible rows so the grid can be sized before any value is
				// written.
				int dimensionSize = 0;
				foreach (BxPPSDataSet.ShiftChangeReportRow audit in myShiftChangeResults)
				{
					// If a row as no modification, do not display it
					if (audit.ProductiveHoursDeltaTrans == 0 && audit.OvertimeHoursDeltaTrans == 0 && audit.ChangeStatusTrans == BxPPSDataSet.VVShiftChangeStatusEnum.Ok) { continue;}					
					if (audit.ChangeStatusTrans == BxPPSDataSet.VVShiftChangeStatusEnum.Error)
					{
						myHasError = true;
						if (showErrors) dimensionSize++;
					}					
					else if (audit.ChangeStatusTrans == BxPPSDataSet.VVShiftChangeStatusEnum.Warning)
					{
						if (showWarnings) dimensionSize++;
					}
					else // Ok
					{
						if (showOkAllocations) dimensionSize++;
					}
				}
				
				// Clears previous rows before resizing to the new count.
				myChangeLogGrid.Empty();
				myChangeLogGrid.InitRows(dimensionSize);
				SBODataTableDA changeLogDataTable = myChangeLogGrid.GetDataTableData();
				
				int transRow = 0;
				foreach (BxPPSDataSet.ShiftChangeReportRow audit in myShiftChangeResults)
				{
					// If a row as no modification, do not display it
					if (audit.ProductiveHoursDeltaTrans == 0 && audit.OvertimeHoursDeltaTrans == 0 && audit.ChangeStatusTrans == BxPPSDataSet.VVShiftChangeStatusEnum.Ok) { continue;}
					
					bool canDisplayLine = false;
					if (audit.ChangeStatusTrans == BxPPSDataSet.VVShiftChangeStatusEnum.Error)
					{
						if (showErrors)
						{
							changeLogDataTable.SetValueString(transRow, myStatusPictureColumn.UniqueID, ErrorIconPath);
							canDisplayLine = true;
						}
					}					
					else if (audit.ChangeStatusTrans == BxPPSDataSet.VVShiftChangeStatusEnum.Warning)
					{
						if (showWarnings)
						{
							changeLogDataTable.SetValueString(transRow, myStatusPictureColumn.UniqueID, WarningIconPath);
							canDisplayLine = true;
						}
					}
					else
						canDisplayLine = showOkAllocations; // Ok
						
					if (canDisplayLine)
					{
						changeLogDataTable.SetValueDate(transRow, BxPPSDataSet.Me.ShiftChangeReport.DayTransColumn, audit.DayTrans);
						changeLogDataTable.SetValueInt(transRow, BxPPSDataSet.Me.ShiftChangeReport.ResourceTypeTransColumn, (int)audit.ResourceTypeTrans);
						changeLogDataTable.SetValueString(transRow, BxPPSDataSet.Me.ShiftChangeReport.WorkCenterTransColumn, audit.WorkCenterTrans);
						changeLogDataTable.SetValueDecimal(transRow, BxPPSDataSet.Me.ShiftChangeReport.ProductiveHoursDeltaTransColumn, audit.ProductiveHoursDeltaTrans);
						changeLogDataTable.SetValueDecimal(transRow, BxPPSDataSet.Me.ShiftChangeReport.OvertimeHoursDeltaTransColumn, audit.OvertimeHoursDeltaTrans);
						changeLogDataTable.SetValueString(transRow, UID_COL_Status, BxPPSDataSet.VVShiftChangeStatus.Me.DescriptionOf((int)audit.ChangeStatusTrans));
						changeLogDataTable.SetValueString(transRow, BxPPSDataSet.Me.ShiftChangeReport.MessageTransColumn, audit.MessageTrans);
						// The counter advances only for written rows, so it ends equal to the
						// count from the first pass.
						transRow++;
					}
				}
				
				myChangeLogGrid.SetDataTableData(changeLogDataTable);
				
				myChangeLogGrid.AutoResizeColumnsAndSetRowHeadersWidth();
			}
			finally
			{
				UnFreeze();
			}
		}
		#endregion Form Logic
	}
}
