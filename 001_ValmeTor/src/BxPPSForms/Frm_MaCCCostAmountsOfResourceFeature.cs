/*
 * Edits the cost amounts stored for one resource feature, with the same load, validate, write and
 * reload flow as the profit center form. The form opens with an empty title. It then asks the
 * parent form to disable itself for this form, and sets the localized title afterwards.
 */
using BxLib;
using static BxPPSDataSets.BxPPSDataSet;
using BxPPSDataSets;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
	public class Frm_MaCCCostAmountsOfResourceFeature: BxPPSFormDA
	{
		public const string UID = "BxPMCCRFCA";

		protected string myResourceFeature;
		Grd_MaCCCostAmount  myCostAmountGrid;

		public Frm_MaCCCostAmountsOfResourceFeature(
			BxApplication  app,
			string resourceFeature,
      BxFormUI parent )
			: base( app, UID, "", 600, 200, 2, null, resourceFeature )
		{
      // The parent is handed this form through DisableForServerForm before any data is loaded.
      parent.DisableForServerForm( this );
      // The title is set here rather than through the base constructor, which received an empty
      // string.
      SBOForm.Title = BxPPSLocalization.L.MaCCCostAmountsOfResourceFeatureFormat( resourceFeature );
    }

		protected override void  PreInitialize(object instanceParam)
		{
			// The instance parameter is the resourceFeature string passed as the last base
			// constructor argument.
			myResourceFeature = (string) instanceParam;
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

			// Amounts are queried and later updated with the ResourceFeature parent kind and this
			// feature's code.
			myCostAmountGrid.SetData( App.BLLModulesManager.GetBLLModule().MaCCCostAmountQuery(
				App.DBConnectionParams, MaCCCostAmountRow.ParentEnum.ResourceFeature, myResourceFeature ) );
		}
		
		public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.OnUpdateButtonPressed (eventData, bubbleEvent);

			if( eventData.BeforeAction ) 
			{
				if( myCostAmountGrid.ValidateData() )
				{
					App.BLLModulesManager.GetBLLModule().MaCCCostAmountUpdate(
						App.DBConnectionParams, MaCCCostAmountRow.ParentEnum.ResourceFeature, myResourceFeature,
						myCostAmountGrid.GetData() );

					// The grid is reloaded from the database after a successful write.
					OnLoadCompleted ();
				}
				else
					bubbleEvent.Value = false;
			}
		}
	}
}
