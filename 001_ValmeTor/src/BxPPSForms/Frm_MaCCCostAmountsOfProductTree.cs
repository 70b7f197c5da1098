/*
 * Shows the cost amounts of a bill of materials in an editable grid and writes the edits back into
 * that bill-of-materials form, not into the database. The parent form arrives as the instance
 * parameter. Its CostAmounts fill the grid once loading completes. On update, validated grid data
 * replaces them and the parent switches to update mode.
 */
using BxLib;
using static BxPPSDataSets.BxPPSDataSet;
using BxPPSDataSets;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Frm_MaCCCostAmountsOfProductTree: BxPPSFormDA
	{
		public const string UID = "BxPMCCPTCA";

		protected SBOFrm_BillOfMaterials myProductTreeForm;
		Grd_MaCCCostAmount  myCostAmountGrid;

		public Frm_MaCCCostAmountsOfProductTree( BxApplication  app, SBOFrm_BillOfMaterials productTreeForm )
			: base( app, UID, BxPPSLocalization.L.MaCCCostAmountsOfProductTreeFormat( productTreeForm.GetProductCode() ), 600, 200, 2, null,  productTreeForm )
		{ }

		protected override void  PreInitialize(object instanceParam)
		{
			// The instance parameter is the productTreeForm passed as the last base constructor
			// argument.
			myProductTreeForm = (SBOFrm_BillOfMaterials) instanceParam;
			base.PreInitialize (instanceParam);
		}

		public override void InitializeComponent()
		{
			base.InitializeComponent ();

			myCostAmountGrid =  App.ServiceManager.UIFactory.NewGrd_MaCCCostAmount( this,
				new BxLayoutConditions( 2, true, 5, false ),
				9 );

			base.AddOKButton();
			base.AddCancelButton();
			
			base.EnableMatrixDeleteRowMenu = true;
		}

		protected override void  OnLoadCompleted()
		{
			base.OnLoadCompleted ();

			myCostAmountGrid.SetData( myProductTreeForm.CostAmounts );
		}

		public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.OnUpdateButtonPressed (eventData, bubbleEvent);

			// Work happens only in the before-action phase, so invalid grid data can cancel the
			// update by clearing bubbleEvent.
			if( eventData.BeforeAction ) 
			{
				if( myCostAmountGrid.ValidateData() )
				{
					myProductTreeForm.CostAmounts = myCostAmountGrid.GetData();
          // Putting the parent into update mode marks it as changed; nothing is written to the
          // database here.
          myProductTreeForm.FormMode = BxFormMode.Update;
				}
				else
					bubbleEvent.Value = false;
			}
		}


	}
}
