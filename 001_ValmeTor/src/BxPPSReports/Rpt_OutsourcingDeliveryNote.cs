/*
 * Builds the data set of the outsourcing delivery note from four sources: the company details, the
 * supplier's business partner row, and the headers and lines of the listed stock transfers and
 * goods issues. The document list is split by each entry's flag, and each half is fetched through
 * the production order module. The base class's ShowDialogAndPrint calls GetData and hands the
 * result to the renderer.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxPPSDataSets;

namespace ValmeTor.BxPPSReports
{
    /// <summary>
    /// Delivery note for an outsourcing supplier: the stock transfers and goods issues that sent
    /// material to the supplier (each given by its DocEntry, the flag telling a transfer from an
    /// issue), with their lines, the supplier and the company.
    /// </summary>
    public class Rpt_OutsourcingDeliveryNote : BxPPSReportDocument
    {
        /// <summary>
        /// Serves as ReportType, so the output files are named OutsDelNote_yyyyMMdd_HHmmss.xml and
        /// the dumped schema OutsDelNote.xsd.
        /// </summary>
        public const string REPORTTYPE = "OutsDelNote";

        /// <summary>
        /// Key is a DocEntry; the value is true for a stock transfer and false for a goods issue.
        /// The constructor stores the caller's list reference as is.
        /// </summary>
        protected List<KeyValuePair<int, bool>> myDocuments;
        protected string myCardCode;
        protected int myPurchaseOrderDocNumber;

        public override string ReportType { get { return REPORTTYPE; } }

        public Rpt_OutsourcingDeliveryNote(ValmeTor app, List<KeyValuePair<int, bool>> docEntriesAndIsTransfer, string cardCode, int purchaseOrderDocNumber)
            : base(app)
        {
            myDocuments = docEntriesAndIsTransfer;
            myCardCode = cardCode;
            myPurchaseOrderDocNumber = purchaseOrderDocNumber;
        }

        public override DataSet GetData()
        {
            DataSet ds = new DataSet("BxPPSOutsourcingDeliveryNote");
            InitCompanyDetails(ds);

            BxPPSDataSet.BusinessPartnersDataTable partners = BxPPSDataSet.Me.NewBusinessPartnersDataTable();
            BxPPSDataSet.BusinessPartnersRow partner = Application.BLLModulesManager.GetMasterDataBLLModule().BusinessPartnerGet(Application.DBConnectionParams, myCardCode);
            // The partners table holds the supplier's row, copied in by ImportRow. When no partner
            // is found, the table is added empty.
            if (partner != null)
                partners.ImportRow(partner);
            ds.Tables.Add(partners);

            // Example: [(10,true),(11,false),(12,true)] gives transfers [10,12] and issues [11].
            // Duplicate DocEntries are not removed.
            List<int> transfers = myDocuments.Where(d => d.Value).Select(d => d.Key).ToList();
            List<int> issues = myDocuments.Where(d => !d.Value).Select(d => d.Key).ToList();

            BxPPSDataSet.InventoryTransferRowsDataTable transferLines;
            // The query returns the header table and hands back the line table through the out
            // parameter. Both go into the set, headers first.
            ds.Tables.Add(Application.BLLModulesManager.GetProdOrderBLLModule().InventoryTransferQueryByDocEntries(Application.DBConnectionParams, transfers, out transferLines));
            ds.Tables.Add(transferLines);

            BxPPSDataSet.GoodsIssueRowsDataTable issueLines;
            ds.Tables.Add(Application.BLLModulesManager.GetProdOrderBLLModule().GoodsIssueQueryByDocEntries(Application.DBConnectionParams, issues, out issueLines));
            ds.Tables.Add(issueLines);

            return ds;
        }
    }
}
