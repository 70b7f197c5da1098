/*
 * Calculation-option dialog for a sales quotation: each read loads the lines of the stored
 * quotation key, and document type 23 makes the results grid read the header as a quotation rather
 * than as an order.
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
	public class Frm_CalculateSalesQuotation : Frm_CalculateSalesBase
	{
		public const string FORM_TYPE_CODE = "BXPPSCSQ";
		
		
		
		#region Contructor
		public Frm_CalculateSalesQuotation( BxApplication app, int docEntry ) :
			base( app, L.CalculateSalesQuotation, FORM_TYPE_CODE, docEntry )
		{}
		#endregion

		
		public override BxPPSDataSet.ISales_LinesDataTable Sales_LinesDataTable
		{
			get
			{
				return App.BLLModulesManager.GetBLLModule().SalesQuotationsLinesQueryForDocEntry( App.DBConnectionParams, myDocEntry );
			}
		}
		
		public override int DocType
		{
			get
			{
				return 23;
			}
		}
	}
}
