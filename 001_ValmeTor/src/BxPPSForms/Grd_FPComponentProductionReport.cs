/*
 * Component variant of the production report grid. Before base initialization it sets the item
 * group to the component group. Once the form has loaded, it builds the data column mappings from
 * the report table before the base load handling runs.
 */
using System.Windows.Forms;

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
	public class Grd_FPComponentProductionReport : Grd_FPComponentAndMaterialProductionReportBase
	{
		public const string UID_GRID	= "CPRGrid";
		
		
		
		public Grd_FPComponentProductionReport( ValmeTor app, Frm_FPComponentProductionReport parent ) :
			base(app, UID_GRID, parent )
		{}
		
		
		
		protected override void PreInitialize( object instanceParam )
		{
			base.PreInitialize( instanceParam );
			
			myItemGroup = FPItemGroups.TheComponentItemGroup;
		}
		
		
		
		public override void InitializeComponent()
		{
			base.InitializeComponent();
		}
		
		
		public override void OnLoadCompleted( BxFormUI form )
		{
			CalculateDataColumnMappings( FPCompAndMatProdReportDataTable );
			base.OnLoadCompleted( form );
		}
	}
}
