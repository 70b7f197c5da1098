// Bills of materials (product trees), their lines and the operations with their resource
// requirements and suppliers.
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
        /// <summary>
        /// Every read of bill of materials lines in this class goes through this helper. It fills a
        /// lines table with the caller's WHERE text and positional arguments, then copies every row
        /// into object rows. ProductTreesLineQueryByProductCodeInTransaction,
        /// ProductTreesLinesQueryByItemCode, ProductTreesLineGetByObjEntry and TreesByProductCodes
        /// all depend on it, so a change here reaches all four.
        /// </summary>
        private static BxPPSDataObjectSet.ProductTrees_LinesObjectList TreeLinesWhere(BxIADONETTransaction tx, string where, params object[] args)
        {
            BxPPSDataSet.ProductTrees_LinesDataTable table = new BxPPSDataSet.ProductTrees_LinesDataTable();
            // Rows come sorted by parent item and then line number. TreesByProductCodes splits the
            // lines per tree with Where, which keeps this order, so each tree's lines stay in
            // line-number order.
            Fill(tx, table, where, Q(table.ParentItemSBOColumn) + ", " + Q(table.LineNumberSBOColumn), args);
            BxPPSDataObjectSet.ProductTrees_LinesObjectList lines = new BxPPSDataObjectSet.ProductTrees_LinesObjectList();
            lines.LoadFromDataTableWithAllProperties(table);
            return lines;
        }

        /// <summary>The bills of materials of the products, each with its lines.</summary>
        private static BxPPSDataObjectSet.ProductTreesObjectList TreesByProductCodes(BxIADONETTransaction tx, IEnumerable<string> productCodes)
        {
            // The codes are materialised once because they feed two IN lists, the trees query and
            // the lines query, from a single enumeration of the caller's sequence.
            List<string> codes = productCodes.ToList();
            BxPPSDataSet.ProductTreesDataTable table = new BxPPSDataSet.ProductTreesDataTable();
            Fill(tx, table, Q(table.TreeCodeSBOColumn) + " IN (@0)", Q(table.TreeCodeSBOColumn), codes);
            BxPPSDataObjectSet.ProductTreesObjectList trees = new BxPPSDataObjectSet.ProductTreesObjectList();
            trees.LoadFromDataTableWithAllProperties(table);
            // When no code matched a tree (an empty or unknown code list), the method returns
            // before the lines query and before any per-tree quantity lookup.
            if (trees.Count == 0)
                return trees;
            // All lines of all found trees are read in one query and split in memory below,
            // instead of one lines query per tree.
            BxPPSDataObjectSet.ProductTrees_LinesObjectList lines = TreeLinesWhere(tx, Q(new BxPPSDataSet.ProductTrees_LinesDataTable().ParentItemSBOColumn) + " IN (@0)", codes);
            foreach (BxPPSDataObjectSet.ProductTreesObjectRow tree in trees)
            {
                // Each tree gets a new list, replacing whatever the loader set. A tree without
                // lines ends with an empty list, not null.
                tree.ProductTrees_Lines = new BxPPSDataObjectSet.ProductTrees_LinesObjectList();
                // Lines are matched to their tree by parent item equal to the tree code. For
                // example, codes A and B give one lines query, and the lines with parent A go only
                // to tree A.
                tree.ProductTrees_Lines.AddRange(lines.Where(l => l.ParentItemSBO == tree.TreeCodeSBO));
                // the quantity the tree is for (OITT.Qauntity) is no field of the data set's table
                tree.QuantitySBO = Convert.ToDecimal(Scalar(tx, "SELECT Qauntity FROM OITT WHERE Code = @0", tree.TreeCodeSBO) ?? 0m);
            }
            return trees;
        }

        /// <summary>
        /// Opens its own read-only transaction. It returns null when the product has no bill of
        /// materials, because TreesByProductCodes then gives an empty list.
        /// </summary>
        public BxPPSDataObjectSet.ProductTreesObjectRow ProductTreeGetByProductCode(BxDBConnectionParams dbParams, string productCode)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return TreesByProductCodes(tx, new[] { productCode }).FirstOrDefault();
        }

        /// <summary>
        /// Reads inside the caller's transaction and opens none of its own. The dal argument is not
        /// read.
        /// </summary>
        public BxPPSDataObjectSet.ProductTreesObjectRow ProductTreeGetByProductCodeInsideTransaction(object dal, BxIADONETTransaction tx, string productCode)
        {
            return TreesByProductCodes(tx, new[] { productCode }).FirstOrDefault();
        }

        /// <summary>
        /// Codes without a bill of materials are left out of the result. Each tree still costs one
        /// extra scalar query for its quantity.
        /// </summary>
        public BxPPSDataObjectSet.ProductTreesObjectList ProductTreesGetByProductCodes(BxDBConnectionParams dbParams, IEnumerable<string> productCodes)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return TreesByProductCodes(tx, productCodes);
        }

        /// <summary>The lines of the product's bill of materials.</summary>
        public BxPPSDataObjectSet.ProductTrees_LinesObjectList ProductTreesLineQueryByProductCode(BxDBConnectionParams dbParams, string productCode)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return ProductTreesLineQueryByProductCodeInTransaction(null, tx, productCode);
        }

        /// <summary>
        /// Runs in the caller's transaction, and dal is not read. The lines come in line-number
        /// order.
        /// </summary>
        public BxPPSDataObjectSet.ProductTrees_LinesObjectList ProductTreesLineQueryByProductCodeInTransaction(object dal, BxIADONETTransaction tx, string productCode)
        {
            return TreeLinesWhere(tx, Q(new BxPPSDataSet.ProductTrees_LinesDataTable().ParentItemSBOColumn) + " = @0", productCode);
        }

        /// <summary>The bill of materials lines that use the item (where-used).</summary>
        public BxPPSDataObjectSet.ProductTrees_LinesObjectList ProductTreesLinesQueryByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return TreeLinesWhere(tx, Q(new BxPPSDataSet.ProductTrees_LinesDataTable().ItemCodeSBOColumn) + " = @0", itemCode);
        }

        /// <summary>The bill of materials line of the object (operation or material) with the BxID.</summary>
        public BxPPSDataObjectSet.ProductTrees_LinesObjectRow ProductTreesLineGetByObjEntry(BxDBConnectionParams dbParams, string bxID)
        {
            // The BxID column is compared as an integer. For example, "12" finds the line with
            // BxID 12, while "A12" returns null without opening a transaction or querying.
            int id;
            if (!int.TryParse(bxID, out id))
                return null;
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return TreeLinesWhere(tx, Q(new BxPPSDataSet.ProductTrees_LinesDataTable().BxIDColumn) + " = @0", id).FirstOrDefault();
        }

        /// <summary>
        /// Wraps ProductTreeOperationGetByCodeInner in its own read-only transaction and passes the
        /// code on unchanged.
        /// </summary>
        public BxPPSDataObjectSet.ProductTreeOperationObjectRow ProductTreeOperationGetByCode(BxDBConnectionParams dbParams, string code, bool withRequirements, bool withSuppliers)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
                return ProductTreeOperationGetByCodeInner(code, withRequirements, withSuppliers, null, tx);
        }

        /// <summary>The bill of materials operation with the code (null when none), with its resource requirements and suppliers when asked for.</summary>
        public BxPPSDataObjectSet.ProductTreeOperationObjectRow ProductTreeOperationGetByCodeInner(object code, bool withRequirements, bool withSuppliers, object dal, BxIADONETTransaction tx)
        {
            // The code may arrive as any object and is turned into a string, so an int 7 is
            // searched as "7". The same key is used for the operation and for every child table
            // below.
            string key = Convert.ToString(code);
            BxPPSDataSet.ProductTreeOperationDataTable table = new BxPPSDataSet.ProductTreeOperationDataTable();
            Fill(tx, table, Q(table.CodeColumn) + " = @0", null, key);
            // When no operation has the code, null is returned before any child table is read.
            if (table.Rows.Count == 0)
                return null;
            BxPPSDataObjectSet.ProductTreeOperationObjectRow operation = new BxPPSDataObjectSet.ProductTreeOperationObjectRow();
            // Only the first row is taken, even if the code matched several.
            operation.LoadFromDataRowWithAllProperties((BxPPSDataSet.ProductTreeOperationRow)table.Rows[0]);
            BxPPSDataSet.MaCCCostAmountDataTable amounts = new BxPPSDataSet.MaCCCostAmountDataTable();
            // Cost amounts are loaded whatever the two flags say, sorted by cost type.
            operation.CostAmounts.LoadFromDataTableWithAllProperties(Fill(tx, amounts, Q(amounts.ProductTreeOperationColumn) + " = @0", Q(amounts.CostTypeColumn), key));
            if (withRequirements)
            {
                BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable requirements = new BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable();
                Fill(tx, requirements, Q(requirements.ProductTreeOperationIDColumn) + " = @0", Q(requirements.CodeColumn), key);
                // The requirements list is replaced only when asked for. Otherwise the new object
                // row keeps its default list.
                operation.ResourceRequirements = new BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();
                operation.ResourceRequirements.LoadFromDataTableWithAllProperties(requirements);
                // the operation details show the names of its requirements' feature and preferred resource
                foreach (BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow r in operation.ResourceRequirements)
                {
                    // Two lookups run per requirement, both in the same transaction: one for the
                    // feature name and one for the preferred resource name. Ten requirements mean
                    // twenty extra calls.
                    r.FeatureNameTrans = FeatureName(tx, r.Feature);
                    r.PreferredResourceNameTrans = ResourceName(tx, r.PreferredWorkCenter, r.ResourceType);
                }
            }
            if (withSuppliers)
            {
                BxPPSDataSet.ProductTreeOperationSuppliersDataTable suppliers = new BxPPSDataSet.ProductTreeOperationSuppliersDataTable();
                // Suppliers are read with no sort order, unlike the requirements, which are sorted
                // by code.
                Fill(tx, suppliers, Q(suppliers.ProductTreeOperationIDColumn) + " = @0", null, key);
                operation.Suppliers = new BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList();
                operation.Suppliers.LoadFromDataTableWithAllProperties(suppliers);
            }
            return operation;
        }
    }
}
