/*
 * Edits the cost amounts stored for one profit center. The profit center code arrives as the
 * instance parameter. Amounts are queried from the business module when loading completes. On
 * update the validated grid data is written back, and the grid is then reloaded from the database.
 */
using BxLib;
using static BxPPSDataSets.BxPPSDataSet;
using BxPPSDataSets;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Frm_MaCCCostAmountsOfProfitCenter: BxPPSFormDA
	{
		public const string UID = "BxPMCCPCCA";

		protected string myProfitCenter;
		Grd_MaCCCostAmount  myCostAmountGrid;

		public Frm_MaCCCostAmountsOfProfitCenter(
			BxApplication  app,
			string profitCenter )
			: base( app, UID, BxPPSLocalization.L.MaCCCostAmountsOfProfitCenterFormat( profitCenter ), 600, 200, 2, null, profitCenter )
		{ }

		protected override void  PreInitialize(object instanceParam)
		{
			// The instance parameter is the profitCenter string passed as the last base
			// constructor argument.
			myProfitCenter = (string) instanceParam;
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

			// Amounts are queried with the ProfitCenter parent kind, so the same grid type can
			// serve other parent kinds.
			myCostAmountGrid.SetData( App.BLLModulesManager.GetBLLModule().MaCCCostAmountQuery(
				App.DBConnectionParams, MaCCCostAmountRow.ParentEnum.ProfitCenter, myProfitCenter ) );
		}
		
		public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.OnUpdateButtonPressed (eventData, bubbleEvent);

			if( eventData.BeforeAction ) 
			{
				if( myCostAmountGrid.ValidateData() )
				{
					App.BLLModulesManager.GetBLLModule().MaCCCostAmountUpdate(
						App.DBConnectionParams, MaCCCostAmountRow.ParentEnum.ProfitCenter, myProfitCenter,
						myCostAmountGrid.GetData() );

					// Reloading after the update makes the grid show what the database now holds.
					OnLoadCompleted ();
				}
				else
					bubbleEvent.Value = false;
			}
		}
	}
}
