/*
 * Builds a resource allocation form bound to ResourceAllocation columns. Header, middle and final
 * item boxes are laid out with OK, Cancel, New, Assign and Delete buttons. It opens in browse
 * mode, and matrix rows cannot be added or deleted from the menu.
 */
namespace ValmeTor.BxPPSForms {
	using BxLib;
	using global::ValmeTor.UISupport;
	using BxPPSDataSets;
	using BxPPSDataSets.BxPPSDataSetTableAdapters;
	using BxPPSDataSets.DataObjects;
	using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
	using BxPPSLocalization;
	
	
	public class Frm_ResourceAllocationManagement : BxPPSForm {
		
		public const string FORM_TYPE_CODE = "BXPPSRAM";
		
		protected const string UID_New = "BtnNew";
		
		protected const string UID_Assign = "BtnAsg";
		
		protected const string UID_Delete = "BtnDel";
		
		public Frm_ResourceAllocationManagement(BxApplication app) : 
				base(app, FORM_TYPE_CODE, L.ResourceAllocationManagement, 600, 300, 2, null, null) {
		}
		
		public override void InitializeComponent() {
			BxItemBox headerGroup = new BxItemBox(this.App, this, new BxLayoutConditions(1, true, 5));
			BxItemBox headerSubGroupLeft = new BxItemBox(this.App, this, new BxLayoutConditions(1, false, 5));
			
			headerGroup.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocNumColumn);
			headerGroup.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.RequirementCodeColumn);
			headerSubGroupLeft.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocLineIDColumn);
			
			BxItemBox middleGroup = new BxItemBox(this.App, this, new BxLayoutConditions(1, true, 5));
			BxItemBox middleSubGroupRight = new BxItemBox(this.App, this, new BxLayoutConditions(1, false, 5, true));

			middleGroup.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.DateFromColumn);
			middleSubGroupRight.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.TimeFromColumn);
			middleGroup.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.DateToColumn);
			middleSubGroupRight.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.TimeToColumn);
			middleGroup.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.FeatureTransColumn);
			middleSubGroupRight.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.FeatureNameTransColumn);
			middleGroup.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.WorkCenterCodeColumn);
			middleSubGroupRight.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.WorkCenterNameTransColumn);
			middleGroup.AddLabeledItemForDataTableColumn(BxPPSDataSet.Me.ResourceAllocation.IsManualColumn);
			
			BxItemBox finalGroup = new BxItemBox(this.App, this, new BxLayoutConditions(2, true, 5));
			
			this.AddOKButton();
			this.AddCancelButton();
			this.AddButton(L.New, UID_New);			
			this.AddButton(L.Assign, UID_Assign);
			this.AddButton(L.Delete, UID_Delete);
		}
		
		protected override void OnLoadCompleted() {
			// The mode is set before the base load logic runs.
			this.FormMode = BxLib.BxFormMode.fm_BROWSE_MODE;
			base.OnLoadCompleted();
			
			//Matrix rows cannot be added from the menu
			this.EnableMatrixAddRowMenu = false;
			//Matrix rows cannot be deleted from the menu
			this.EnableMatrixDeleteRowMenu = false;
		}
	}
}
