/*
 * Dialog that gathers MRP simulation settings for a sales quotation: a scenario code, which
 * simulation scenarios to include, and whether to rerun MRP. The constructor packs the inputs into
 * a _FormParams object that PreInitialize stores before calling the base initialization.
 * AfterLoadCompleted then copies those values into the controls. Calculate and Show both read the
 * controls, close the dialog and hand the values to the parent quotation form, with Show passed as
 * a flag.
 */
using System.Collections.Generic;

using SAPbouiCOM;

using BxLib;

using ValmeTor;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.UISupport;

using BxPPSDataSets;

using BxPPSLocalization;

using BxLibCore;
using System;
using System.Windows.Forms;
using BxPPSDataSets.DataObjects;

namespace ValmeTor.BxPPSForms
{
	public class Frm_SQSimulationParameters : BxPPSFormDA
	{
		public const string FORM_TYPE_CODE = "BXPPSSQSP";

		private const string BUTTON_Calculate = "BtnSQC";
		private const string BUTTON_Show = "BtnSQS";

		private const string UID_MyScenario = "MyScen";
		private const string UID_SimScenarios = "SimScens";
		private const string UID_ReRunMRP = "Rerun";

		protected _FormParams myFormParams;

		private Grd_SimScenarios mySimScenariosGrid;
		protected BxLabeledItem myScenarioCode;
		protected BxLabeledItem myRerunMRPCheckBox;

		public Frm_SQSimulationParameters(
			BxApplication app,
			string scenarioCode,
			List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>> simScenarioCodes,
			bool rerunMRP,
			SBOFrm_SalesQuotation parentForm )
			: base( app, FORM_TYPE_CODE, L.SQSimulationParameters, 600, 250, 2, null, new _FormParams( scenarioCode, simScenarioCodes, rerunMRP, parentForm ) ) { }

		protected override void PreInitialize( object instanceParam )
		{
			// Cast without a check, because the constructor passes a new _FormParams.
			myFormParams = (_FormParams) instanceParam;
			base.PreInitialize( instanceParam );
		}

		public override void InitializeComponent()
		{
			BxItemBox itemBox = new BxItemBox( App, this, new BxLayoutConditions( 1, true, 5 ) );

			myScenarioCode =
				itemBox.AddLabeledEditText( BxPPSLocalization.L.Scenario, UID_MyScenario, 0, BxLinkedObject.None, UID_MyScenario, null, BxDataType.Alfanumeric, 100 );
			mySimScenariosGrid =
				new Grd_SimScenarios( App, this, new BxLayoutConditions( 2, true, 5 ), Grd_SimScenarios.UID, 9 );
			myRerunMRPCheckBox = itemBox.AddLabeledCheckbox( BxPPSLocalization.L.RunMRPNow, UID_ReRunMRP, UID_ReRunMRP );

			AddButton( BxPPSLocalization.L.Calculate, BUTTON_Calculate );
			AddButton( BxPPSLocalization.L.Show, BUTTON_Show );
			AddCancelButton();

			base.InitializeComponent();
		}

		protected override void OnLoadCompleted()
		{
			base.OnLoadCompleted();

			EnableNavigationButtons = false;
			EnableFindModeMenu = false;
			EnableAddModeMenu = false;
			EnableMatrixAddRowMenu = false;
			EnableMatrixDeleteRowMenu = false;
			EnableRemoveMenu = false;
		}

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			// When no code is given, a new one is built from the current time as SQ_ followed by
			// yyyyMMddHHmmss. The form then starts in Add mode so the code can be edited. An
			// existing code opens in OK mode, where the code is read-only.
			if( BxCoreUtility.IsEmpty( myFormParams.ScenarioCode ) )
			{
				myFormParams.ScenarioCode = String.Format( "SQ_{0:yyyyMMddHHmmss}", App.GetDateTimeNow() );
				FormMode = BxFormMode.AddMode;
			}
			else
			{
				FormMode = BxFormMode.OKMode;
			}

			myScenarioCode.DataEntryAsEditText.Value = myFormParams.ScenarioCode;

			myScenarioCode.EditableInAddMode = true;
			myScenarioCode.EditableInOKMode = false;

			mySimScenariosGrid.LoadSimScenarios( myFormParams.SimScenarioCodes );

			myRerunMRPCheckBox.DataEntryAsCheckBox.Checked = myFormParams.RerunMRP;
		}

		public override void ItemEvent_ItemPressed( BxItemEvent eventData, BxBubbleEvent bubbleEvent )
		{
			if( eventData.BeforeAction && ( eventData.ItemUID == BUTTON_Calculate || eventData.ItemUID == BUTTON_Show ) )
			{
				// Values are read before Close so they come from the controls while the form is
				// still open.
				List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>> result = mySimScenariosGrid.UpdateSimScenarios();

				string scenCode = myScenarioCode.DataEntryAsEditText.Value;
				bool rerunMRP = myRerunMRPCheckBox.DataEntryAsCheckBox.Checked;

				FormMode = BxFormMode.OKMode;
				Close();

				_FormParams formParams = myFormParams;
				// The first argument is true only for the Show button.
				formParams.ParentForm.OnMRPCalculateButtonPressed( eventData.ItemUID == BUTTON_Show, scenCode, result, rerunMRP );
			}

			base.ItemEvent_ItemPressed( eventData, bubbleEvent );
		}

		/// <summary>
		/// Carries the constructor arguments through the base form's instance parameter.
		/// ScenarioCode is overwritten when a new code is generated.
		/// </summary>
		protected class _FormParams
		{
			public string ScenarioCode;
			public List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>> SimScenarioCodes;
			public bool RerunMRP;
			public SBOFrm_SalesQuotation ParentForm;


			public _FormParams( string scenarioCode,
				List<KeyValuePair<BxPPSDataSet.MRPScenarioRow, bool>> simScenarioCodes,
				bool rerunMRP,
				SBOFrm_SalesQuotation parentForm )
			{
				ScenarioCode = scenarioCode;
				SimScenarioCodes = simScenarioCodes;
				RerunMRP = rerunMRP;
				ParentForm = parentForm;
			}
		}
	}
}
