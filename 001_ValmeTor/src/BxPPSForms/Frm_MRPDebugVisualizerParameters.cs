/*
 * Lets the user pick an MRP scenario from a combo box, then loads that scenario's simulation data
 * and opens a debug window on it. The combo box is filled after the form loads, from a scenario
 * query. The query's table is kept in a field so the OK handler can match the chosen code back to
 * its row. OK handling runs in the before-action pass of the item press, ahead of the base
 * handling. Setting the bubble value to false there skips the base handling, so the dialog stays
 * open.
 */
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using ValmeTor.UISupport;
using BxPPSLocalization;
using BxPPSBOImplementations;
using ValmeTor;
using ValmeTor.BusinessServiceFramework.MRP;
using SAPbouiCOM;
using ValmeTor.BusinessServiceFramework.ProdOrder;

namespace ValmeTor.BxPPSForms
{
	public class Frm_MRPDebugVisualizerParameters : BxPPSForm
	{
		public new const string FORM_TYPE_CODE = "BXPPSMDVP";
		private const string UID_MRPSCENARIO = "BXPPSMRPS";
		private const string UID_DataSourceLabel = "BXPPSDSL";
		private const string UID_DisplayDefaults = "BXPPSDSS";

		private BxPPSDataSets.BxPPSDataSet.MRPScenarioDataTable myScenariosDataTable;
		private BxLabeledItem myMRPScenario;

		protected BxPPSWorkCenterFKFieldSet myWorkCenter;
		protected BxPPSWorkCenterFeatureFKFieldSet myWCFeature;

		public Frm_MRPDebugVisualizerParameters(BxLib.BxApplication app)
			: base(app,FORM_TYPE_CODE,BxPPSLocalization.L.MRPDebugVisualizerParameters,420,190,
				   BoFormBorderStyle.fbs_Sizable)
		{
		}

		public override void InitializeComponent()
		{
			BxItemBox box = new BxItemBox(App,this,true,false,0.6,new BxLayoutConditions (BoFormMode.fm_UPDATE_MODE));

			myMRPScenario = box.AddLabeledComboBox (BxPPSLocalization.L.MRPScenario,UID_MRPSCENARIO,
				0,(BxLinkedObject)SAPbouiCOM.BoLinkedObject.lf_None,UID_MRPSCENARIO,
				null,BxDataType.Text,100);

			this.AddOKButton ();
			this.AddCancelButton ();
		}

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted ();
			// The query result is kept for OnOKButtonPressed. Each combo entry stores the scenario
			// code as its value and the description as its caption.
			myScenariosDataTable =
				(App.BLLModulesManager.GetManufacturingResourceManagementBLLModule ().
					MRPScenarioQuery (App.DBConnectionParams, null));

			foreach (BxPPSDataSet.MRPScenarioRow row in myScenariosDataTable) {
				myMRPScenario.ComboBox.ValidValues.Add (row.MRPScenarioCodeSBO, row.DescriptionSBO);
			}
		}

		protected string GetMRPScenarioSelectedValue()
		{
			return this.GetUDSStringValue (UID_MRPSCENARIO);
		}
		protected void SetMRPScenarioSelectedValue(string val)
		{
			this.SetUDSStringValue (UID_MRPSCENARIO,val);
		}

		protected void OnOKButtonPressed(BxBubbleEvent bubbleEvent)
		{
			string mrpScenarioCode = this.GetMRPScenarioSelectedValue();

			BxPPSDataSet d = null;

			BxPPSDataSets.BxPPSDataSet.MRPScenarioRow scenario = null;
			// Linear search by code. If nothing matches, for example when no scenario is selected,
			// scenario stays null and the error branch below runs.
			foreach (BxPPSDataSet.MRPScenarioRow row in myScenariosDataTable) {
				if (row.MRPScenarioCodeSBO == mrpScenarioCode) {
					scenario = row;
					break;
				}
			}
			if (scenario == null) {
				App.ShowErrorText(BxPPSLocalization.L.CannotLoadScenarioFormat(mrpScenarioCode));
				bubbleEvent.Value = false;
				return;
			}

			try{
				// The progress bar has two steps and is stopped in the finally block, so it is
				// closed even when loading throws.
				App.StartProgressBar(BxPPSLocalization.L.LoadingData,2);
				App.IncrementProgressBar();
				d = App.ServiceManager.OpenBxPPSBSMRP ().LoadMRPScenarioSimulationData(scenario.MRPScenarioCodeSBO);
			}finally{
				App.StopProgressBar ();
			}
			if (d == null) {
				App.ShowErrorText(BxPPSLocalization.L.CannotLoadScenarioFormat(mrpScenarioCode));
				bubbleEvent.Value = false;
				return;
			}

			// The debug window is created through the UI factory, and the returned reference is
			// not used further here.
			WinFrm_MRPDebug debugFrm = App.ServiceManager.UIFactory.NewWinFrm_MRPDebug(d);
		}

		public override void ItemEvent_ItemPressed(BxItemEvent eventData,BxBubbleEvent bubbleEvent)
		{
			// Only the before-action pass of the OK button loads data. If OnOKButtonPressed sets
			// Value to false, the base handler is skipped as well.
			if (eventData.BeforeAction && eventData.ItemUID == OKButtonID)
				this.OnOKButtonPressed (bubbleEvent);

			if (bubbleEvent.Value)
				base.ItemEvent_ItemPressed(eventData,bubbleEvent);
		}
	}
}
