// Adding the client's inventory and purchasing documents through the DI API: goods issues and
// receipts for production, stock transfers, purchase orders and quotations, goods receipts PO.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using BxDALInterfaces;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>One line of a document to add: item, quantity, warehouse (empty: the item's default).</summary>
        internal class DocumentLine
        {
            public string ItemCode;
            public decimal Quantity;
            public string Warehouse;
            public DateTime ShipDate;

            public DocumentLine(string itemCode, decimal quantity, string warehouse)
            {
                ItemCode = itemCode;
                Quantity = quantity;
                Warehouse = warehouse;
            }
        }

        /// <summary>
        /// Adds a document of the type through the DI API and returns its doc entry and number; lines
        /// without quantity are left out, and without any line nothing is added (0). An error of the
        /// DI API is thrown with its code and text.
        /// </summary>
        internal int AddDocument(BxDBConnectionParams dbParams, SAPbobsCOM.BoObjectTypes type, string cardCode, DateTime docDate, DateTime dueDate, string comments, IEnumerable<DocumentLine> lines, out int docNum)
        {
            docNum = 0;
            List<DocumentLine> used = lines.Where(l => l.Quantity > 0 && !string.IsNullOrEmpty(l.ItemCode)).ToList();
            if (used.Count == 0)
                return 0;
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            SAPbobsCOM.Documents document = (SAPbobsCOM.Documents)company.GetBusinessObject(type);
            try
            {
                if (!string.IsNullOrEmpty(cardCode))
                    document.CardCode = cardCode;
                if (docDate != DateTime.MinValue)
                    document.DocDate = docDate;
                if (dueDate != DateTime.MinValue)
                    document.DocDueDate = dueDate;
                if (comments != null)
                    document.Comments = comments.Length > 254 ? comments.Substring(0, 254) : comments;
                for (int i = 0; i < used.Count; i++)
                {
                    if (i > 0)
                        document.Lines.Add();
                    document.Lines.ItemCode = used[i].ItemCode;
                    document.Lines.Quantity = (double)used[i].Quantity;
                    if (!string.IsNullOrEmpty(used[i].Warehouse))
                        document.Lines.WarehouseCode = used[i].Warehouse;
                    if (used[i].ShipDate != DateTime.MinValue)
                        document.Lines.ShipDate = used[i].ShipDate;
                }
                if (document.Add() != 0)
                {
                    int code;
                    string text;
                    company.GetLastError(out code, out text);
                    throw new Exception(code + " - " + text);
                }
                int docEntry = int.Parse(company.GetNewObjectKey());
                if (document.GetByKey(docEntry))
                    docNum = document.DocNum;
                return docEntry;
            }
            finally
            {
                if (Marshal.IsComObject(document))
                    Marshal.FinalReleaseComObject(document);
            }
        }
    }
}
