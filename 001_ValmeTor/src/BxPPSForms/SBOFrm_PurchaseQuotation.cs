/*
 * Binds the purchase quotation system form to the shared purchase base. It names the purchase
 * quotations table, its key columns and the order type, and delegates row-to-line mapping to the
 * business transactions layer.
 */
using BxLib;
using ValmeTor.UISupport;
using ValmeTor.BxPPSForms;
using BxPPSLocalization;
using SAPbouiCOM;
using TxLocalization;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_PurchaseQuotation : SBOFrm_PurchaseBase
    {
        //************************************
        //  Constants
        //************************************
        public const string FORM_TYPE_CODE = "540000988";

        //************************************
        //  Methods - Constructor
        //************************************

        public SBOFrm_PurchaseQuotation(BxApplication app, SAPbouiCOM.Form form)
            : base(app, form)
        {
        }
        /// <summary>
        /// Used when a document number is passed, so the base opens the form and searches for that
        /// number.
        /// </summary>
        public SBOFrm_PurchaseQuotation(BxApplication app, SAPbouiCOM.Form form, int docNum)
            : base(app, form, docNum)
        {
        }


        //************************************
        //  Methods - Overriden abstract methods
        //************************************

        protected override System.Data.DataTable DataTable { get { return BxPPSDataSets.BxPPSDataSet.Me.PurchaseQuotations; } }
        /// <summary>
        /// Key columns the base reads from the form's DB data source to get DocEntry and DocNum.
        /// </summary>
        protected override System.Data.DataColumn DocEntrySBOColumn { get { return BxPPSDataSets.BxPPSDataSet.Me.PurchaseQuotations.DocEntrySBOColumn; } }
        protected override System.Data.DataColumn DocNumSBOColumn { get { return BxPPSDataSets.BxPPSDataSet.Me.PurchaseQuotations.DocNumSBOColumn; } }
        protected override BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum OrderType { get { return BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum.SB_PurchaseQuotation; } }
        protected override int GetLineNumberFromGridRowNumber(int docEntry, int docLineVisual)
        {
            // Converts a visible matrix row into the line number of the quotation with this
            // DocEntry, using the database connection parameters.
            return App.BusinessTransactions.PurchaseQuotationLines_GetLineNumberFromGridRowNumber(
                App.DBConnectionParams, docEntry, docLineVisual);
        }
    }
}
