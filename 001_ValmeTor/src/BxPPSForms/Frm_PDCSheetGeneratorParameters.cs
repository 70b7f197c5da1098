/*
 * Collects the filters for the PDC sheet report and passes them to the report factory. A Prefilled
 * checkbox controls whether the employee, production order, operation and work center fields can
 * be edited; turning it off locks and clears them. The production order series is kept in a field.
 * That field is updated when an order is picked from the list or its number changes, and it is
 * used to filter the order list and to open the linked order. Pressing OK checks that the
 * rows-per-allocation count is positive before the report parameters are built.
 */
using SAPbouiCOM;

using BxLibCore;
using BxLib;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using BxPPSLocalization;
using static ValmeTor.BxPPSReports.Rpt_PDCSheet;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Frm_PDCSheetGeneratorParameters : BxPPSFormDA, BxIChooseFromListClient
	{
		protected ValmeTor App
		{
			get
			{
				return (ValmeTor)base.App;
			}
		}
		public const string FORM_TYPE_CODE = "BXPPSPDCSH";
		public const string UID_PREFILLED = "BXPPSPREF";
		/// <summary>
		/// Holds the series of the chosen production order, which is combined with the doc number
		/// to look up the order behind the link button. It stays BxCoreUtility.NULL_Int until an
		/// order is picked or entered.
		/// </summary>
		private int myProductionOrderSeries = BxCoreUtility.NULL_Int;
		public const string UID_PRODORDERFROM = "BXPPSPOF";

		public const string UID_ROWSPERALLOCATION = "BXPPSRPA";

		public const string UID_BUTTONOK = "BXPOK";

		protected BxLabeledItem myPrefilledCheckBox;

		protected BxPPSEmployeeFKFieldSet myEmployeeFKFieldSet;
		protected BxPPSProdOrderFKFieldSet myProdOrderFKFieldSet;
		protected BxPPSItemFKFieldSet myOperationFKFieldSet;
		protected BxPPSWorkCenterFKFieldSet myWorkCenterFKFieldSet;
		protected BxLabeledItem myRowsPerAllocationEditText;

		public Frm_PDCSheetGeneratorParameters(BxApplication app)
			: base(app, BxFormBorderStyle.FIXED_SIZE, FORM_TYPE_CODE, L.PDCSheetGeneratorParameters, 400, 200, 2, null, null)
		{
		}

		public override void InitializeComponent()
		{
			SBOForm.AutoManaged = false;
			this.SupportedModes = 0;

			BxItemBox itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
			myPrefilledCheckBox = itemBox.AddLabeledCheckbox(L.Prefilled
				, UID_PREFILLED, UID_PREFILLED);

			itemBox = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
			myEmployeeFKFieldSet = AddEmployeeFKFieldSet(itemBox, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn)
				, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.EmployeeNameTransColumn)
				, BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.EmployeeIDColumn, false)
				, true, false);

			itemBox = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
			myProdOrderFKFieldSet = AddProdOrderFKFieldSet(itemBox, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn)
				, BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn, false)
				, true, false, true);

			itemBox = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
			myOperationFKFieldSet = AddItemFKFieldSet(itemBox, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn)
				, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.OperationNameTransColumn)
				, BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.OperationCodeColumn, false)
				, true, false, true);

			itemBox = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
			myWorkCenterFKFieldSet = AddWorkCenterFKFieldSet(itemBox, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn)
				, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.WorkCenterNameTransColumn)
				, BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.PDCBooking.WorkCenterColumn, false)
				, true, false);

			itemBox = new BxItemBox(App, this, true, false, 0.3d, new BxLayoutConditions(2, true, 5, false));
			myRowsPerAllocationEditText = itemBox.AddLabeledEditText(L.RowsPerAllocation, UID_ROWSPERALLOCATION, 0, 0
				, UID_ROWSPERALLOCATION, null, BxDataType.INTEGER, 11);
			
			AddButton(L.Ok, UID_BUTTONOK);
			AddCancelButton();

			base.InitializeComponent();
		}

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			FindItem(UID_ROWSPERALLOCATION).Click(BoCellClickType.ct_Regular);//select text

			// The fields start locked and empty; only checking Prefilled unlocks them.
			SetFieldsEditable(false);
		}

		public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			// The checkbox is handled after the action, so ValueAsBool already holds the new
			// state. The OK button is handled before the action.
			if (!eventData.BeforeAction)
			{
				if (eventData.ItemUID == UID_PREFILLED)
				{
					SetFieldsEditable(myPrefilledCheckBox.ValueAsBool);
				}
			}
			else
			{
				if (eventData.ItemUID == UID_BUTTONOK)
				{
					int rows = myRowsPerAllocationEditText.ValueAsInt;
					// A count of zero or below, for example 0 or -3, shows an error and no report
					// is generated.
					if (rows <= 0)
					{
						App.ShowErrorText(L.MustWritePositiveNumberRows);
					}
					else
					{
						GenerateReport();
					}
				}
			}

			base.ItemEvent_ItemPressed(eventData, bubbleEvent);
		}

		public override void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
		{
			base.OnCFLElementsPicked(result, context);
			if (context.ItemUID == myProdOrderFKFieldSet.DataEntryItemUniqueID)
			{
				// After a pick, the series is read from the field set's series combo box.
				this.myProductionOrderSeries = GetCurrentSeriesProductionOrder();
			}
		}

		private int GetCurrentSeriesProductionOrder()
		{
			return BxCoreUtility.ToInt(myProdOrderFKFieldSet.SeriesComboBox.Selected.Value);
		}

		public override void OnProdOrderDocNumChanged(string uid, BxPPSDataObjectSet.ProductionOrdersObjectRow po)
		{
			base.OnProdOrderDocNumChanged(uid, po);
			if (uid == myProdOrderFKFieldSet.DataEntryItemUniqueID)
			{
				// When the doc number changes, the series is taken from the resolved order row.
				myProductionOrderSeries = po.SeriesSBO;
			}
		}
		
		public override int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID)
		{
			// The doc-number list query for this field is limited to the selected series; other
			// edit texts use the base behaviour.
			if(myProdOrderFKFieldSet.DataEntryItemUniqueID == editTextUID)
			{
				return GetCurrentSeriesProductionOrder();
			}
			else
			{
				return base.SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID);
			}
		}

		public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_Click(eventData, bubbleEvent);

			if (eventData.BeforeAction)
			{
				if (eventData.ItemUID == myProdOrderFKFieldSet.LinkedButtonUniqueID)
				{
					// This cancels the default link action. The order is looked up by doc number
					// together with the stored series, and nothing opens if no row is found.
					bubbleEvent.Value = false;
					BxPPSDataObjectSet.ProductionOrdersObjectRow row = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNumAndSeries(App.DBConnectionParams, myProdOrderFKFieldSet.ValueAsInt, myProductionOrderSeries);
					if (row != null)
						App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_ProductionOrder, null, row.AbsoluteEntrySBO.ToString()); 
				}
			}
		}

		public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_ChooseFromList(eventData, bubbleEvent);

			if (eventData.BeforeAction)
			{
				if (eventData.ItemUID == myProdOrderFKFieldSet.DataEntryItemUniqueID)
				{
					ChooseFromList cfl = myProdOrderFKFieldSet.SBOFormChooseFromLists.Item(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCBooking.ProductionOrderDocNumColumn));
					
					SAPbouiCOM.Conditions cons = cfl.GetConditions();
					
					// Resetting to an empty condition set each time stops conditions from an
					// earlier open from piling up.
					cons.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");

					int currentSeries = GetCurrentSeriesProductionOrder();
					// The series filter is added only when a series is selected (a value above 0).
					// Its AND relationship joins it to the status condition added next.
					if(currentSeries > 0)
					{
						Condition con = cons.Add();
						con.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.SeriesSBOColumn);
						con.Operation = BoConditionOperation.co_EQUAL;
						con.CondVal = currentSeries.ToString();
						con.Relationship = BoConditionRelationship.cr_AND;
					}
						
					// This condition is always added, so the list offers only released production
					// orders.
					Condition con2 = cons.Add();
					con2.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn);
					con2.Operation = BoConditionOperation.co_EQUAL;
					con2.CondVal = BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Released);
					
					cfl.SetConditions(cons);
				}
			}
		}

		protected void SetFieldsEditable(bool editable)
		{
			myEmployeeFKFieldSet.Enable = editable;
			myProdOrderFKFieldSet.Enable = editable;
			myOperationFKFieldSet.Enable = editable;
			myWorkCenterFKFieldSet.Enable = editable;

			// Locking also clears codes and names, so GenerateReport then sends empty strings and
			// doc number 0.
			if (!editable)
			{
				myEmployeeFKFieldSet.ValueAsString = "";
				myEmployeeFKFieldSet.RightValueAsString = "";
				myProdOrderFKFieldSet.ValueAsInt = 0;
				myProdOrderFKFieldSet.RightValueAsString = "";
				myOperationFKFieldSet.ValueAsString = "";
				myOperationFKFieldSet.RightValueAsString = "";
				myWorkCenterFKFieldSet.ValueAsString = "";
				myWorkCenterFKFieldSet.RightValueAsString = "";
			}
		}

		protected void GenerateReport()
		{
			PDCReportParameters param = new PDCReportParameters();
			
			param.EmpID = myEmployeeFKFieldSet.ValueAsString;
			param.EmpName = myEmployeeFKFieldSet.RightValueAsString;
			param.ProdOrderDocNumber = myProdOrderFKFieldSet.ValueAsInt;
			param.OperationCode = myOperationFKFieldSet.ValueAsString;
			param.OperationName = myOperationFKFieldSet.RightValueAsString;
			param.WorkCenterID = myWorkCenterFKFieldSet.ValueAsString;
			param.WorkCenterName = myWorkCenterFKFieldSet.RightValueAsString;
			param.Rows = myRowsPerAllocationEditText.ValueAsInt;

			// The report is shown and printed with this form as its owner.
			App.ServiceManager.ReportFactory.NewRpt_PDCSheet(param).ShowDialogAndPrint(this);
		}
	}
}
