// Reserve invoices: the document number shown for a document entry; inventory transfers by entry.
using System;
using BxDALInterfaces;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The document number of the A/P reserve invoice (OPCH, isIns 'Y') with the entry, or 0.</summary>
        public int APReserveInvoiceGetDocNumForDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            return Convert.ToInt32(Scalar(dbParams, "SELECT \"DocNum\" FROM \"OPCH\" WHERE \"DocEntry\" = @0 AND \"isIns\" = 'Y'", docEntry) ?? 0);
        }

        /// <summary>The document number of the A/R reserve invoice (OINV, isIns 'Y') with the entry, or 0.</summary>
        public int ARReserveInvoiceGetDocNumForDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            return Convert.ToInt32(Scalar(dbParams, "SELECT \"DocNum\" FROM \"OINV\" WHERE \"DocEntry\" = @0 AND \"isIns\" = 'Y'", docEntry) ?? 0);
        }

        /// <summary>The inventory transfer (OWTR) with the entry, or null.</summary>
        public BxPPSDataSet.InventoryTransferRow InventoryTransferGetForDocEntry(BxDBConnectionParams dbParams, int docEntry)
        {
            BxPPSDataSet.InventoryTransferDataTable table = new BxPPSDataSet.InventoryTransferDataTable();
            return First<BxPPSDataSet.InventoryTransferRow>(Fill(dbParams, table, Q(table.DocEntrySBOColumn) + " = @0", null, docEntry));
        }
    }
}
