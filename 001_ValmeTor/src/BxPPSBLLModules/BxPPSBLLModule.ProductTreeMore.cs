// More reads of bills of materials and their operations: the operations' parameters, resource
// requirements, suppliers and cost amounts by the operation's object entry (its code).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The bill of materials operations with the codes, with their resource requirements and suppliers when asked for.</summary>
        public BxPPSDataObjectSet.ProductTreeOperationObjectList ProductTreeOperationsGetByCodes(BxDBConnectionParams dbParams, IEnumerable<string> codes, bool withRequirements, bool withSuppliers)
        {
            // The list starts empty and comes back empty when no code matches.
            BxPPSDataObjectSet.ProductTreeOperationObjectList operations = new BxPPSDataObjectSet.ProductTreeOperationObjectList();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                BxPPSDataSet.ProductTreeOperationDataTable table = new BxPPSDataSet.ProductTreeOperationDataTable();
                // Null and empty codes are dropped and duplicates removed before the IN list. The
                // rows come sorted by code, so the result follows code order. Each found code is
                // then reloaded in full through ProductTreeOperationGetByCodeInner in the same
                // transaction, which reads the operation row a second time plus its children.
                Fill(tx, table, Q(table.CodeColumn) + " IN (@0)", Q(table.CodeColumn), codes.Where(c => !string.IsNullOrEmpty(c)).Distinct().ToList());
                foreach (BxPPSDataSet.ProductTreeOperationRow row in table)
                    operations.Add(ProductTreeOperationGetByCodeInner(row.Code, withRequirements, withSuppliers, null, tx));
                // The transaction is committed only after all operations and their children are
                // read.
                tx.Commit();
            }
            return operations;
        }

        /// <summary>
        /// This returns typed data rows, not object rows, sorted by number and then code. It runs
        /// on its own connection from dbParams.
        /// </summary>
        public List<BxPPSDataSet.ProductTreeOperationParametersRow> ProductTreeOperationParametersQueryByObjEntry(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.ProductTreeOperationParametersDataTable table = new BxPPSDataSet.ProductTreeOperationParametersDataTable();
            return Fill(dbParams, table, Q(table.ProductTreeOperationIDColumn) + " = @0", Q(table.NumberColumn) + ", " + Q(table.CodeColumn), operationCode)
                .Cast<BxPPSDataSet.ProductTreeOperationParametersRow>().ToList();
        }

        /// <summary>
        /// Requirements come sorted by code, without the feature and resource names that
        /// ProductTreeOperationGetByCodeInner adds.
        /// </summary>
        public BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList ProductTreeOperationRequirementsQueryByObjEntry(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable table = new BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable();
            BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList list = new BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();
            list.LoadFromDataTableWithAllProperties(Fill(dbParams, table, Q(table.ProductTreeOperationIDColumn) + " = @0", Q(table.CodeColumn), operationCode));
            return list;
        }

        /// <summary>
        /// Suppliers come sorted by supplier code here, while the supplier read in
        /// ProductTreeOperationGetByCodeInner gives no order.
        /// </summary>
        public BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList ProductTreeOperationSuppliersQueryByObjEntry(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.ProductTreeOperationSuppliersDataTable table = new BxPPSDataSet.ProductTreeOperationSuppliersDataTable();
            BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList list = new BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList();
            list.LoadFromDataTableWithAllProperties(Fill(dbParams, table, Q(table.ProductTreeOperationIDColumn) + " = @0", Q(table.SupplierCodeColumn), operationCode));
            return list;
        }

        /// <summary>The cost amounts (by cost type) of the bill of materials operation.</summary>
        public BxPPSDataObjectSet.MaCCCostAmountObjectList ProductTreeOperationCostAmountsQueryByObjEntry(BxDBConnectionParams dbParams, string operationCode)
        {
            // This is the same cost amount query as in ProductTreeOperationGetByCodeInner, sorted
            // by cost type, but on its own connection.
            BxPPSDataSet.MaCCCostAmountDataTable table = new BxPPSDataSet.MaCCCostAmountDataTable();
            BxPPSDataObjectSet.MaCCCostAmountObjectList list = new BxPPSDataObjectSet.MaCCCostAmountObjectList();
            list.LoadFromDataTableWithAllProperties(Fill(dbParams, table, Q(table.ProductTreeOperationColumn) + " = @0", Q(table.CostTypeColumn), operationCode));
            return list;
        }

        /// <summary>The bills of materials of the products from code to code (either end open when empty), each with its lines.</summary>
        public BxPPSDataObjectSet.ProductTreesObjectList ProductTreeQueryByProductCodeFromTo(BxDBConnectionParams dbParams, string fromCode, string toCode)
        {
            BxPPSDataSet.ProductTreesDataTable table = new BxPPSDataSet.ProductTreesDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                // A null or empty bound drops its condition, while both arguments are always
                // passed. For example, from "A" and to "" gives every code at or after "A".
                Fill(tx, table, And(string.IsNullOrEmpty(fromCode) ? null : Q(table.TreeCodeSBOColumn) + " >= @0", string.IsNullOrEmpty(toCode) ? null : Q(table.TreeCodeSBOColumn) + " <= @1"),
                    Q(table.TreeCodeSBOColumn), fromCode, toCode);
                // This first fill only yields the matching codes. TreesByProductCodes then reads
                // those trees again, in the same transaction, with their lines and quantity.
                return TreesByProductCodes(tx, table.Cast<BxPPSDataSet.ProductTreesRow>().Select(r => r.TreeCodeSBO));
            }
        }
        /// <summary>The operation codes (the object entries of the operation lines) of the bill of materials, as a sub-query on @0.</summary>
        private static string TreeOperationCodesOf()
        {
            // Returns SQL text, not data, and the caller must bind @0 to the product code.
            BxPPSDataSet.ProductTrees_LinesDataTable lines = new BxPPSDataSet.ProductTrees_LinesDataTable();
            // BxID is cast to CHAR so it can match the string code column of the operations. Lines
            // without a BxID are skipped.
            return "SELECT CAST(" + Q(lines.BxIDColumn) + " AS CHAR) FROM " + Q(lines) + " WHERE " + Q(lines.ParentItemSBOColumn) + " = @0 AND " + Q(lines.BxIDColumn) + " IS NOT NULL";
        }

        /// <summary>Deletes the operations of the product's bill of materials with their resource requirements, suppliers, parameters and cost amounts.</summary>
        public void ProductTreeOperationsDeleteForProductTreeCode(BxDBConnectionParams dbParams, string productCode)
        {
            InTransaction(dbParams, tx =>
            {
                // @0 is renamed to @p0, the parameter name handed to tx.Query with the product
                // code. Each result cell is read as a string code.
                List<string> codes = tx.Query(TreeOperationCodesOf().Replace("@0", "@p0"), "@p0", productCode).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
                // When the tree has no operation lines, nothing is deleted and the transaction
                // body ends at once.
                if (codes.Count == 0)
                    return;
                BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable requirements = new BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable();
                BxPPSDataSet.ProductTreeOperationSuppliersDataTable suppliers = new BxPPSDataSet.ProductTreeOperationSuppliersDataTable();
                BxPPSDataSet.ProductTreeOperationParametersDataTable parameters = new BxPPSDataSet.ProductTreeOperationParametersDataTable();
                BxPPSDataSet.MaCCCostAmountDataTable costAmounts = new BxPPSDataSet.MaCCCostAmountDataTable();
                BxPPSDataSet.ProductTreeOperationDataTable operations = new BxPPSDataSet.ProductTreeOperationDataTable();
                // The children (requirements, suppliers, parameters, cost amounts) are deleted
                // before the operation rows. The bill of materials lines themselves are not
                // touched.
                Execute(tx, "DELETE FROM " + Q(requirements) + " WHERE " + Q(requirements.ProductTreeOperationIDColumn) + " IN (@0)", codes);
                Execute(tx, "DELETE FROM " + Q(suppliers) + " WHERE " + Q(suppliers.ProductTreeOperationIDColumn) + " IN (@0)", codes);
                Execute(tx, "DELETE FROM " + Q(parameters) + " WHERE " + Q(parameters.ProductTreeOperationIDColumn) + " IN (@0)", codes);
                Execute(tx, "DELETE FROM " + Q(costAmounts) + " WHERE " + Q(costAmounts.ProductTreeOperationColumn) + " IN (@0)", codes);
                // The operation rows are deleted last, matched on the same codes.
                Execute(tx, "DELETE FROM " + Q(operations) + " WHERE " + Q(operations.CodeColumn) + " IN (@0)", codes);
            });
        }

        /// <summary>The products whose bill of materials uses the material and has an outsourced operation.</summary>
        public List<string> ProductTreeCodesForOutsourcedProductionTreeOperationsByMaterialCode(BxDBConnectionParams dbParams, string materialCode)
        {
            BxPPSDataSet.ProductTrees_LinesDataTable lines = new BxPPSDataSet.ProductTrees_LinesDataTable();
            BxPPSDataSet.ProductTreeOperationDataTable operations = new BxPPSDataSet.ProductTreeOperationDataTable();
            // m is the line using the material and o is any line of the same product; o's BxID,
            // cast to CHAR, is joined to the operation code, and only operations flagged 'Y' as
            // outsourced count. DISTINCT lists a product once even with several outsourced
            // operations or material lines, and ORDER BY 1 sorts by product code.
            string sql = "SELECT DISTINCT m." + Q(lines.ParentItemSBOColumn) + " FROM " + Q(lines) + " m JOIN " + Q(lines) + " o ON o." + Q(lines.ParentItemSBOColumn) + " = m." + Q(lines.ParentItemSBOColumn)
                + " JOIN " + Q(operations) + " op ON op." + Q(operations.CodeColumn) + " = CAST(o." + Q(lines.BxIDColumn) + " AS CHAR)"
                + " WHERE m." + Q(lines.ItemCodeSBOColumn) + " = @p0 AND op." + Q(operations.IsOutsourcedColumn) + " = 'Y' ORDER BY 1";
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                // The material code is bound as @p0, and each result cell is read as a string
                // product code.
                List<string> codes = tx.Query(sql, "@p0", materialCode).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
                tx.Commit();
                return codes;
            }
        }
    }
}
