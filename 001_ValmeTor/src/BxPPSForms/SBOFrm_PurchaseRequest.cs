/*
 * Connects the purchase request system form to the shared purchase base. It supplies the purchase
 * requests table, its key columns, the request order type and a line-number lookup.
 */
using BxLib;
using BxPPSDataSets;
using ValmeTor.UISupport;
using BxPPSLocalization;
using SAPbouiCOM;
using TxLocalization;

namespace ValmeTor.BxPPSForms
{
	public class SBOFrm_PurchaseRequest : SBOFrm_PurchaseBase
	{
		//************************************
		//  Constants
		//************************************
		public const string FORM_TYPE_CODE = "1470000200";

		//************************************
		//  Methods - Constructor
		//************************************

		public SBOFrm_PurchaseRequest(BxApplication app, SAPbouiCOM.Form form)
			: base(app, form)
		{
		}

		/// <summary>
		/// Passes the document number on, so the base can search for it once the form loads.
		/// </summary>
		public SBOFrm_PurchaseRequest(BxApplication app, SAPbouiCOM.Form form, int docNum)
			: base(app, form, docNum)
		{
		}

		//************************************
		//  Methods - Overriden abstract methods
		//************************************

		protected override System.Data.DataTable DataTable { get { return BxPPSDataSets.BxPPSDataSet.Me.PurchaseRequests; } }
		protected override System.Data.DataColumn DocEntrySBOColumn { get { return BxPPSDataSets.BxPPSDataSet.Me.PurchaseRequests.DocEntrySBOColumn; } }
		protected override System.Data.DataColumn DocNumSBOColumn { get { return BxPPSDataSets.BxPPSDataSet.Me.PurchaseRequests.DocNumSBOColumn; } }
		/// <summary>
		/// The order type handed to the references form opened from the MTO menu.
		/// </summary>
		protected override BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum OrderType { get { return BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.SB_PurchaseRequest; } }
		protected override int GetLineNumberFromGridRowNumber(int docEntry, int docLineVisual)
		{
			// Looks up the request line number for a visible row of the document with this
			// DocEntry.
			return App.BusinessTransactions.PurchaseRequestLines_GetLineNumberFromGridRowNumber(
				App.DBConnectionParams, docEntry, docLineVisual);
		}
	}
}
