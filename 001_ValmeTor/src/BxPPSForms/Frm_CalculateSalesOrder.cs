/*
 * Calculation-option dialog for a sales order: each read of Sales_LinesDataTable loads the lines
 * of the stored order key through the BLL module, and the dialog reports document type 17, which
 * the results grid uses when linking results.
 */
using System.Windows.Forms;

using BxLib;
using BxLibCore;
using BxPPSLocalization;

using BxPPSDataSets;

using SAPbouiCOM;



namespace ValmeTor.BxPPSForms
{
	[BxWinFormsDesignerControl()]
	public class Frm_CalculateSalesOrder : Frm_CalculateSalesBase
	{
		public const string FORM_TYPE_CODE = "BXPPSCSO";
		
		
		
		#region Contructor
		public Frm_CalculateSalesOrder( BxApplication app, int docEntry ) :
			base( app, L.CalculateSalesOrder, FORM_TYPE_CODE, docEntry )
		{}
		#endregion
		
		
		public override BxPPSDataSet.ISales_LinesDataTable Sales_LinesDataTable
		{
			get
			{
				return App.BLLModulesManager.GetBLLModule().SalesOrdersLinesQueryForDocEntry( App.DBConnectionParams, myDocEntry );
			}
		}
		
		public override int DocType
		{
			get
			{
				return 17;
			}
		}
	}
}
