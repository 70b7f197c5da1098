// Stored calculation results (@BXPCALCRESULTS) of production orders and bills of materials: queries,
// links to sales documents, deletion, and writing calculated prices into sales documents.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        private static string CalcResultsOrder(BxPPSDataSet.CalcResultsDataTable t)
        {
            return Q(t.DateColumn) + " DESC, " + Q(t.TimeColumn) + " DESC, " + Q(t.CodeColumn);
        }

        /// <summary>Fills the calculation results (newest first) with the prices they calculated (PriceListN/ResultN/CurrencyN).</summary>
        private BxPPSDataSet.CalcResultsDataTable CalcResultsWhere(BxDBConnectionParams dbParams, string where, params object[] args)
        {
            BxPPSDataSet.CalcResultsDataTable t = new BxPPSDataSet.CalcResultsDataTable();
            Fill(dbParams, t, where, CalcResultsOrder(t), args);
            MaCCCalculationFillPriceLists(dbParams, t);
            return t;
        }

        /// <summary>The calculation results matching the WHERE text (as given), newest first.</summary>
        public BxPPSDataSet.CalcResultsDataTable CalculationResultsQuery(BxDBConnectionParams dbParams, string where)
        {
            return CalcResultsWhere(dbParams, where);
        }

        /// <summary>The calculation results of the production order (all for 0 or less) of the kind, the dates from..to and the items from..to; empty values do not filter.</summary>
        public BxPPSDataSet.CalcResultsDataTable CalculationResultsQuery(BxDBConnectionParams dbParams, int prodOrderDocNum, BxPPSDataSet.VVProductionOrderCalculationTypeEnum calculationType,
            DateTime dateFrom, DateTime dateTo, string itemFrom, string itemTo)
        {
            BxPPSDataSet.CalcResultsDataTable t = new BxPPSDataSet.CalcResultsDataTable();
            return CalcResultsWhere(dbParams, And(prodOrderDocNum > 0 ? Q(t.ProductionOrderDocNumColumn) + " = @0" : null, Q(t.CalculationTypeColumn) + " = @1",
                    BxCoreUtility.IsEmpty(dateFrom) ? null : Q(t.DateColumn) + " >= @2", BxCoreUtility.IsEmpty(dateTo) ? null : Q(t.DateColumn) + " <= @3",
                    BxCoreUtility.IsEmpty(itemFrom) ? null : Q(t.ItemCodeColumn) + " >= @4", BxCoreUtility.IsEmpty(itemTo) ? null : Q(t.ItemCodeColumn) + " <= @5"),
                prodOrderDocNum, calculationType, dateFrom.Date, dateTo.Date, itemFrom, itemTo);
        }

        /// <summary>The calculation results of bills of materials (no production order) of the product (all for an empty one) within the dates.</summary>
        public BxPPSDataSet.CalcResultsDataTable BoMCalculationResultsQuery(BxDBConnectionParams dbParams, string productCode, DateTime dateFrom, DateTime dateTo)
        {
            BxPPSDataSet.CalcResultsDataTable t = new BxPPSDataSet.CalcResultsDataTable();
            return CalcResultsWhere(dbParams, And("COALESCE(" + Q(t.ProductionOrderDocNumColumn) + ", 0) <= 0", BxCoreUtility.IsEmpty(productCode) ? null : Q(t.ItemCodeColumn) + " = @0",
                    BxCoreUtility.IsEmpty(dateFrom) ? null : Q(t.DateColumn) + " >= @1", BxCoreUtility.IsEmpty(dateTo) ? null : Q(t.DateColumn) + " <= @2"),
                productCode, dateFrom.Date, dateTo.Date);
        }

        /// <summary>The calculation results of the item.</summary>
        public BxPPSDataSet.CalcResultsDataTable CalculationResultsByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            return CalcResultsWhere(dbParams, Q(new BxPPSDataSet.CalcResultsDataTable().ItemCodeColumn) + " = @0", itemCode);
        }

        /// <summary>Deletes the calculation results of the table with their details.</summary>
        public void CalculationResultsToDelete(BxDBConnectionParams dbParams, BxPPSDataSet.CalcResultsDataTable results)
        {
            List<string> codes = results.Cast<BxPPSDataSet.CalcResultsRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => r.Code).ToList();
            if (codes.Count > 0)
                InTransaction(dbParams, tx =>
                {
                    MaCCCalculationDeleteDetails(tx, codes);
                    Execute(tx, "DELETE FROM " + Q(results) + " WHERE " + Q(results.CodeColumn) + " IN (@0)", codes);
                });
        }

        /// <summary>Links the calculation results (codes) to the line of the sales document (type and entry) they were calculated for.</summary>
        public void CalculationResultsSetLinkedDocument(BxDBConnectionParams dbParams, List<string> codes, int docType, int docEntry, int docLine)
        {
            if (codes.Count == 0)
                return;
            BxPPSDataSet.CalcResultsDataTable t = new BxPPSDataSet.CalcResultsDataTable();
            InTransaction(dbParams, tx => Execute(tx, "UPDATE " + Q(t) + " SET " + Q(t.LinkedDocTypeColumn) + " = @1, " + Q(t.LinkedDocEntryColumn) + " = @2, " + Q(t.LinkedDocLineColumn) + " = @3 WHERE "
                + Q(t.CodeColumn) + " IN (@0)", codes, docType, docEntry, docLine));
        }

        /// <summary>Writes the new unit prices (by line number) into the lines of the sales document of the lines through the DI API.</summary>
        public void UpdateSalesPrices(BxDBConnectionParams dbParams, SAPbobsCOM.BoObjectTypes documentType, BxPPSDataSet.ISales_LinesDataTable lines, BxDictionary<int, decimal> prices)
        {
            List<int> docEntries = lines.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && !r.IsNull(lines.DocEntrySBOColumn)).Select(r => Convert.ToInt32(r[lines.DocEntrySBOColumn])).Distinct().ToList();
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            foreach (int docEntry in docEntries)
            {
                SAPbobsCOM.Documents document = (SAPbobsCOM.Documents)company.GetBusinessObject(documentType);
                try
                {
                    if (!document.GetByKey(docEntry))
                        throw new Exception("Document " + docEntry + " not found");
                    for (int i = 0; i < document.Lines.Count; i++)
                    {
                        document.Lines.SetCurrentLine(i);
                        decimal price;
                        if (prices.TryGetValue(document.Lines.LineNum, out price))
                            document.Lines.UnitPrice = (double)price;
                    }
                    if (document.Update() != 0)
                    {
                        int code;
                        string text;
                        company.GetLastError(out code, out text);
                        throw new Exception(code + " - " + text);
                    }
                }
                finally
                {
                    if (Marshal.IsComObject(document))
                        Marshal.FinalReleaseComObject(document);
                }
            }
        }
    }
}
