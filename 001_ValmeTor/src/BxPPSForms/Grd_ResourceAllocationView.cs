/*
 * Shows resource allocations in a read-only, sortable SAP Business One grid and opens related
 * forms from its link columns. InitializeComponent adds the columns once. FillGrid then copies the
 * rows of a ResourceAllocation table into them by normalized column name or UID, and keeps that
 * table in myAllocations. RefreshGrid redraws the stored rows with a new duration unit, and the
 * document number link looks rows up in the same stored table. FillGrid therefore needs
 * InitializeComponent to have run first.
 */
using BxLib;
using BxLibCore;
using BxPPSBLLModules;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BxLayoutConditions = BxLib.BxLayoutConditions;

namespace ValmeTor.BxPPSForms
{
	public class Grd_ResourceAllocationView : BxPPSGridDA
	{
		public const string UID = "WCAGrd";

		/// <summary>
		/// The resource type and allocation type columns are added under these UIDs instead of
		/// normalized data column names, so FillGrid writes to them by these UIDs.
		/// </summary>
		public const string UID_ResourceType = "BXResTy";
		public const string UID_AllocationType = "AlTyp";

		private BxGridColumn myFeatureCode;
		private BxGridColumn myResourceType;
		private BxGridColumn myProdOrderOperationCode;
		private BxGridColumn myAllocastionType;

		public new Frm_ResourceAllocationView ContainerForm { get { return (Frm_ResourceAllocationView) base.ContainerForm; } }
		public new ValmeTor App { get { return base.App; } }
		public BxPPSServiceManager ServiceManager { get { return App.ServiceManager; } }

		/// <summary>
		/// Holds the rows last given to FillGrid. It is null until the first fill, and FillGrid
		/// replaces a null with an empty table.
		/// </summary>
		BxPPSDataSet.ResourceAllocationDataTable myAllocations = null;


		public Grd_ResourceAllocationView(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows)
			: base(app, parent, layoutConditions, uid, rows, false, null)
		{
		}


		/// <summary>
		/// Columns appear in the order they are added. The resource code column is given
		/// myResourceType, and its caption is then overridden. Editing is turned off and sorting is
		/// enabled only after base.InitializeComponent has run.
		/// </summary>
		public override void InitializeComponent()
		{
			var tbl = BxPPSDataSet.Me.ResourceAllocation;

			AddColumnForDataColumn(tbl.CodeColumn, BoLinkedObject.lf_None, L.AllocID).ComboDisplayDescription = true;
			myAllocastionType = AddColumn(D.BXPRESALLOCATION_BXPAlTyp, UID_AllocationType, BoGridColumnType.gct_ComboBox, BoFieldsType.ft_AlphaNumeric, 40, BoLinkedObject.lf_None);
			myResourceType = AddColumn(D.BXPRESFEAT_BXPResTy, UID_ResourceType, BoGridColumnType.gct_ComboBox, BoFieldsType.ft_Integer, 11, BoLinkedObject.lf_None);
			myResourceType.ValidValues = BxPPSDataSet.VVOperationResourceType.Me;
			myResourceType.ComboDisplayDescription = true;
			BxGridColumn gc;
			gc = AddColumnForDataColumnResourceCode(tbl.WorkCenterCodeColumn, myResourceType);
			gc.Caption = L.ResourceCode;
			gc = AddColumnForDataColumn(tbl.WorkCenterNameTransColumn);
			gc.Caption = L.ResourceName;
			AddColumnForDataColumn(tbl.DateFromColumn);
			AddColumnForDataColumn(tbl.TimeFromColumn);
			AddColumnForDataColumn(tbl.DateToColumn);
			AddColumnForDataColumn(tbl.TimeToColumn);
			AddColumnForDataColumn(tbl.ConvertedDurationTransColumn);
			AddColumnForDataColumnProdOrderDocNum(tbl.ProductionOrderDocNumColumn, BxPPSProdOrderDocNumFilter.tp_ReleasedOnly);
			AddColumnForDataColumn(tbl.ProductionOrderDocLineIDColumn);
			AddColumnForDataColumn(tbl.PlannedQuantityColumn);
			myFeatureCode = AddColumnForDataColumn(tbl.FeatureTransColumn, BoLinkedObject.lf_Items);
			AddColumnForDataColumn(tbl.FeatureNameTransColumn);
			myProdOrderOperationCode = AddColumnForDataColumn(tbl.ProductionOrderOperationIDColumn, BoLinkedObject.lf_ProductionOrder);
			AddColumnForDataColumn(tbl.OperationCodeTransColumn, BoLinkedObject.lf_Items);
			AddColumnForDataColumn(tbl.OperationNameTransColumn);
			AddColumnForDataColumn(tbl.MainProductCodeTransColumn, BoLinkedObject.lf_Items);
			AsGrid.SelectionMode = BoMatrixSelect.ms_Auto;
			AutoResizeColumnsAndSetRowHeadersWidth();
			base.InitializeComponent();
			SetEditable(false);
			foreach (GridColumn c in AsGridColumns)
				c.TitleObject.Sortable = true;
		}


		/// <summary>
		/// Only before-action events are handled here. Setting bubbleEvent to false stops the
		/// default link handling. The feature and operation branches still fall through to the base
		/// handler, while the document number branch returns before it.
		/// </summary>
		public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			if (eventData.BeforeAction)
			{
				if (eventData.ColUID == myFeatureCode.UniqueID)
				{
					// The feature code is read from the clicked row and used to open the resource
					// feature form.
					string featCode = GetValueString(BxPPSDataSet.Me.ResourceAllocation.FeatureTransColumn, eventData.Row);
					Frm_ResourceFeature frm = App.ServiceManager.UIFactory.NewFrm_ResourceFeature(featCode);
					bubbleEvent.Value = false;
				}
				else if (eventData.ColUID == myProdOrderOperationCode.UniqueID)
				{
					// The clicked cell itself holds the production order operation ID that is
					// passed to the details form.
					App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(GetValueString(eventData.ColUID, eventData.Row));
					bubbleEvent.Value = false;
				}
				else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocNumColumn))
				{
					// The grid shows the document number, but the form is opened by DocEntry. The
					// row's Code is therefore used to find its source row in myAllocations. If no
					// row matches, the event goes to the base handler unchanged.
					string code = GetValueString(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.ResourceAllocation.CodeColumn), eventData.Row);
					BxPPSDataSet.ResourceAllocationRow row = myAllocations.FindByCode(code);
					if (row != null)
					{
						int docEntry = row.ProductionOrderDocEntry;
						App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, docEntry.ToString());
						bubbleEvent.Value = false;
						return;
					}
				}
			}
			base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
		}

		/// <summary>
		/// Left-pads to four digits and splits the value into hours and minutes. For example, "930"
		/// becomes "0930" and then "09:30", and "" becomes "00:00". Characters past the fourth are
		/// dropped.
		/// </summary>
		string GetTime(string tmpValue)
		{
			if (tmpValue.Length < 4)
				tmpValue = tmpValue.PadLeft(4, '0');
			string hour = tmpValue.Substring(0, 2).Length == 0 ? "00" : tmpValue.Substring(0, 2);
			string minute = tmpValue.Substring(2, 2).Length == 0 ? "00" : tmpValue.Substring(2, 2);
			return hour + ":" + minute;
		}

		/// <summary>
		/// Passing null keeps the stored rows, so only the duration unit changes.
		/// </summary>
		public void RefreshGrid(string uom)
		{
			FillGrid(null, uom);
		}

		public void FillGrid(BxPPSDataSet.ResourceAllocationDataTable table, string uom)
		{
			try
			{
				BxPPSDataSet.ResourceAllocationDataTable tbl = BxPPSDataSet.Me.ResourceAllocation;
				// A non-null table replaces the stored one.
				if (table != null)
					myAllocations = table;

				if (myAllocations == null)
					myAllocations = new BxPPSDataSet.ResourceAllocationDataTable();
				ContainerForm.Freeze();
				// The grid is cleared and then given exactly one row per data row, so the row
				// counter stays in step with the loop below.
				Empty();
				AppendRows(myAllocations.Rows.Count);
				int row = 0;
				BxUnitConversionModule mUnitConversion = App.BLLModulesManager.GetUnitConversionModule();

				var code = BxCoreUtility.GetNormalizedColumnName(myAllocations.CodeColumn);
				var allocType = UID_AllocationType;

				var workCenterCode = BxCoreUtility.GetNormalizedColumnName(myAllocations.WorkCenterCodeColumn);
				var workCenterName = BxCoreUtility.GetNormalizedColumnName(myAllocations.WorkCenterNameTransColumn);
				var dateFrom = BxCoreUtility.GetNormalizedColumnName(myAllocations.DateFromColumn);
				var timeFrom = BxCoreUtility.GetNormalizedColumnName(myAllocations.TimeFromColumn);
				var dateTo = BxCoreUtility.GetNormalizedColumnName(myAllocations.DateToColumn);
				var timeTo = BxCoreUtility.GetNormalizedColumnName(myAllocations.TimeToColumn);
				var convDuration = BxCoreUtility.GetNormalizedColumnName(myAllocations.ConvertedDurationTransColumn);
				var productionOrderDocNum = BxCoreUtility.GetNormalizedColumnName(myAllocations.ProductionOrderDocNumColumn);
				var productionOrderDocLine = BxCoreUtility.GetNormalizedColumnName(myAllocations.ProductionOrderDocLineIDColumn);
				var plannedQty = BxCoreUtility.GetNormalizedColumnName(myAllocations.PlannedQuantityColumn);
				var feature = BxCoreUtility.GetNormalizedColumnName(myAllocations.FeatureTransColumn);
				var featureName = BxCoreUtility.GetNormalizedColumnName(myAllocations.FeatureNameTransColumn);
				var productionOrderCode = BxCoreUtility.GetNormalizedColumnName(myAllocations.ProductionOrderOperationIDColumn);
				var operationCode = BxCoreUtility.GetNormalizedColumnName(myAllocations.OperationCodeTransColumn);
				var operationName = BxCoreUtility.GetNormalizedColumnName(myAllocations.OperationNameTransColumn);
				var mainProductCode = BxCoreUtility.GetNormalizedColumnName(myAllocations.MainProductCodeTransColumn);

				var prodOrderOperationIDsList = new List<string>();

				// Seznam ID operací výrobního příkazu. na jednotlivých řádcích se mohou opakovat, přitom se pro získání skutečného pořadového čísla operace výrobního příkazu vyžaduje tentýž
				// prodOrderOperationID. Najdu si seznam unikátních prodOrderOperationID a najednou si zjistím informace o skutečném pořadovém čísle.
				foreach (BxPPSDataSet.ResourceAllocationRow r in myAllocations.Rows)
				{
					if (!prodOrderOperationIDsList.Contains(r.ProductionOrderOperationID))
						prodOrderOperationIDsList.Add(r.ProductionOrderOperationID);
				}


				// One call resolves every distinct operation ID, and the result is then read per
				// row with TryGetValue.
				var list = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetVisualLineNumberByObjEntries(App.DBConnectionParams, prodOrderOperationIDsList);

				// This flag is on for most writes in the loop and is switched off only around the
				// line number.
				SetOnlyNonEmptyValuesWithSetValue = true;
				foreach (BxPPSDataSet.ResourceAllocationRow rc in myAllocations.Rows)
				{
					SetValueString(row, code, rc.Code);
					// The allocation type is shown as localized text. The resource key is
					// "VVAllocationType_" followed by the type's integer value.
					SetValueString(row, allocType, D._resourceManager.GetString("VVAllocationType_" + BxPPSDataSet.VVAllocationType.ToInt(rc.AllocationType)));
					SetValueInt(row, UID_ResourceType, BxPPSDataSet.VVOperationResourceType.ToInt(rc.ResourceType));
					// The shared code and name columns are filled from the fields that match the
					// resource type. An unhandled type throws, which stops the fill partway; the
					// finally block still unfreezes the form.
					switch (rc.ResourceType)
					{
						case BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
							SetValueString(row, workCenterCode, rc.WorkCenterCode);
							SetValueString(row, workCenterName, rc.WorkCenterNameTrans);
							break;
						case BxPPSDataSet.VVOperationResourceTypeEnum.EmployeeResource:
							SetValueString(row, workCenterCode, rc.EmployeeResCode);
							SetValueString(row, workCenterName, rc.EmpResourceNameTrans);
							break;
						case BxPPSDataSet.VVOperationResourceTypeEnum.MachineTool:
							SetValueString(row, workCenterCode, rc.ToolCode);
							SetValueString(row, workCenterName, rc.ToolNameTrans);
							break;
						case BxPPSDataSet.VVOperationResourceTypeEnum.ResourceConstraint:
							SetValueString(row, workCenterCode, rc.ConstraintCode);
							SetValueString(row, workCenterName, rc.ConstraintNameTrans);
							break;
						default:
							throw new Exception(C.ExceptionUnhandledResourceType(rc.ResourceType.ToString()));
					}

					SetValueDate(row, dateFrom, rc.DateFrom);
					SetValueTime(row, timeFrom, rc.TimeFrom);
					SetValueDate(row, dateTo, rc.DateTo);
					SetValueTime(row, timeTo, rc.TimeTo);
					// The duration is stored in the base time unit and is converted to uom for
					// display.
					SetValueDecimal(row, convDuration, mUnitConversion.ConvertFromBaseTime(rc.Duration, uom));
					SetValueInt(row, productionOrderDocNum, rc.ProductionOrderDocNum);

					// visLineNum stays 0 when the operation ID is empty or is missing from the
					// lookup.
					int visLineNum = 0;
					if (!BxCoreUtility.IsEmpty(rc.ProductionOrderOperationID))
						list.TryGetValue(rc.ProductionOrderOperationID, out visLineNum);
					// The flag is turned off here so that this value is written even when it is 0.
					SetOnlyNonEmptyValuesWithSetValue = false;
					SetValueInt(row, productionOrderDocLine, visLineNum);
					SetOnlyNonEmptyValuesWithSetValue = true;
					SetValueDecimal(row, plannedQty, rc.PlannedQuantity);

					// Manual allocations leave the feature, operation and main product columns
					// unset. For the other rows, empty fields are overwritten with "" on the
					// source row itself, which changes myAllocations.
					if (!rc.IsManual)
					{
						if (BxUIComponentBase.IsEmpty(rc.FeatureTrans))
							rc.FeatureTrans = "";
						if (BxUIComponentBase.IsEmpty(rc.FeatureNameTrans))
							rc.FeatureNameTrans = "";
						
						if (BxUIComponentBase.IsEmpty(rc.ProductionOrderOperationID))
							rc.ProductionOrderOperationID = "";
						if (BxUIComponentBase.IsEmpty(rc.OperationCodeTrans))
							rc.OperationCodeTrans = "";
						if (BxUIComponentBase.IsEmpty(rc.OperationNameTrans))
							rc.OperationNameTrans = "";
						if (BxUIComponentBase.IsEmpty(rc.MainProductCodeTrans))
							rc.MainProductCodeTrans = "";

						SetValueString(row, feature, rc.FeatureTrans);
						SetValueString(row, featureName, rc.FeatureNameTrans);
						SetValueString(row, productionOrderCode, rc.ProductionOrderOperationID);
						SetValueString(row, operationCode, rc.OperationCodeTrans);
						SetValueString(row, operationName, rc.OperationNameTrans);
						SetValueString(row, mainProductCode, rc.MainProductCodeTrans);
					}

					row++;
				}
				// The "no data" message appears only when the caller supplied a table, so a
				// refresh of an empty stored table shows nothing.
				if ((myAllocations.Rows.Count == 0) && (table != null))
					App.ShowBlueText(L.NoData);
				AutoResizeColumnsAndSetRowHeadersWidth();
			}
			finally
			{
				// The flag is reset and the form is unfrozen even if filling throws.
				SetOnlyNonEmptyValuesWithSetValue = false;
				ContainerForm.UnFreeze();
			}
		}
	}
}
