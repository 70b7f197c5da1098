/*
 * Component variant of the production report form. The shared base does the layout, and this class
 * adds its own component grid with single-row selection. After the base finishes loading, the form
 * re-selects the display type's current value, hides the day type choice, sets the loaded flag and
 * makes every grid column sortable.
 */
using System.Windows.Forms;
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSLocalization;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSDataSets.Sorters;

using SAPbouiCOM;



namespace ValmeTor.BxPPSForms
{
	[BxWinFormsDesignerControl()]
	public class Frm_FPComponentProductionReport : Frm_FPComponentAndMaterialProductionReportBase
	{
		public const string FORM_TYPE_CODE = "BXFPCPR";
		
		
		public Frm_FPComponentProductionReport( ValmeTor app, ProductionMaterialPlanningResults planningResults ) :
			base( app, FORM_TYPE_CODE, planningResults, L.ComponentProductionReport )
		{
		}
		
		
		public override void InitializeComponent()
		{
			base.InitializeComponent();
			
			myGrid = new Grd_FPComponentProductionReport( App, this );
			myGrid.SelectionMode = BoMatrixSelect.ms_Single;
		}
		
		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();
			myDisplayTypeComboBox.ComboBox.Select( myDisplayTypeComboBox.ComboBox.Selected.Value, BoSearchKey.psk_ByValue );
			myDayTypeComboBox.Visible = false;
			myIsAfterLoadCompleted = true;
			
			foreach ( GridColumn gc in myGrid.AsGridColumns )
			{
				gc.TitleObject.Sortable = true;
			}
		}
	}
}
