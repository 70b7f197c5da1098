// Bills of materials: recursive and phantom-expanded lines, operations of lines, saving operations,
// in-house quantities, row images, repair of broken trees, duplication, and the MRP's bill of
// materials cache.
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
        /// <summary>Sets the operation (with requirements and suppliers) of each operation line; lines of phantoms expanded into the list included.</summary>
        public void BoMLinesLoadOperationsConsiderPhantom(BxDBConnectionParams dbParams, IEnumerable<BxPPSDataObjectSet.ProductTrees_LinesObjectRow> lines, string productCode)
        {
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                foreach (BxPPSDataObjectSet.ProductTrees_LinesObjectRow line in lines)
                    if (line.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation && line.Operation == null)
                        line.Operation = ProductTreeOperationGetByCodeInner(line.BxID, true, true, null, tx);
                tx.Commit();
            }
        }

        /// <summary>Every bill of materials with its lines, the operations of their lines and the operations' requirements and suppliers, for an MRP run.</summary>
        public BxMRPDataSet BoMQuery(BxDBConnectionParams dbParams)
        {
            BxMRPDataSet result = new BxMRPDataSet();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                BxPPSDataSet.ProductTreesDataTable trees = new BxPPSDataSet.ProductTreesDataTable();
                Fill(tx, trees, null, null);
                foreach (BxPPSDataObjectSet.ProductTreesObjectRow tree in TreesByProductCodes(tx, trees.Cast<BxPPSDataSet.ProductTreesRow>().Select(t => t.TreeCodeSBO)))
                    result.ProductTreesDictionary[tree.TreeCodeSBO] = tree;
                BxPPSDataSet.ProductTreeOperationDataTable operations = new BxPPSDataSet.ProductTreeOperationDataTable();
                BxPPSDataObjectSet.ProductTreeOperationObjectList operationList = new BxPPSDataObjectSet.ProductTreeOperationObjectList();
                operationList.LoadFromDataTableWithAllProperties(Fill(tx, operations, null, null));
                foreach (BxPPSDataObjectSet.ProductTreeOperationObjectRow operation in operationList)
                    result.ProductTreeOperationsDictionary[operation.Code] = operation;
                result.ProductTreeOperationResurceRequirementDataTable.LoadFromDataTableWithAllProperties(Fill(tx, new BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable(), null, null));
                result.ProductTreeOperationSupplierDataTable.LoadFromDataTableWithAllProperties(Fill(tx, new BxPPSDataSet.ProductTreeOperationSuppliersDataTable(), null, null));
                tx.Commit();
            }
            return result;
        }

        /// <summary>The lines of the product's bill of materials and, below each component that has one, of the component's bill (all levels).</summary>
        public BxPPSDataObjectSet.ProductTrees_LinesObjectList ProductTreesLineQueryByProductCodeRecursive(BxDBConnectionParams dbParams, string productCode)
        {
            BxPPSDataObjectSet.ProductTrees_LinesObjectList result = new BxPPSDataObjectSet.ProductTrees_LinesObjectList();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                AddTreeLines(tx, productCode, result, new HashSet<string>(), false);
                tx.Commit();
            }
            return result;
        }

        /// <summary>The lines of the product's bill of materials; with <paramref name="expandPhantoms"/> a phantom line is replaced by the lines of its own bill (all levels).</summary>
        public BxPPSDataObjectSet.ProductTrees_LinesObjectList ProductTreesLineQueryByProductCodeRecursiveExpandedWithPhantom(BxDBConnectionParams dbParams, string productCode, bool expandPhantoms)
        {
            BxPPSDataObjectSet.ProductTrees_LinesObjectList result = new BxPPSDataObjectSet.ProductTrees_LinesObjectList();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                if (expandPhantoms)
                    AddTreeLines(tx, productCode, result, new HashSet<string>(), true);
                else
                    result.AddRange(ProductTreesLineQueryByProductCodeInTransaction(null, tx, productCode));
                tx.Commit();
            }
            return result;
        }

        /// <summary>Adds the tree's lines, going down into sub-trees (only those of phantoms, which are then left out, when <paramref name="phantomsOnly"/>); a tree met again on the way is not expanded twice.</summary>
        private void AddTreeLines(BxIADONETTransaction tx, string productCode, BxPPSDataObjectSet.ProductTrees_LinesObjectList result, HashSet<string> path, bool phantomsOnly)
        {
            if (!path.Add(productCode))
                return;
            foreach (BxPPSDataObjectSet.ProductTrees_LinesObjectRow line in ProductTreesLineQueryByProductCodeInTransaction(null, tx, productCode))
            {
                bool phantom = line.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Phantom;
                if (!phantomsOnly || !phantom)
                    result.Add(line);
                if ((!phantomsOnly || phantom) && line.RowType != BxPPSDataSet.VVBOMRowTypeEnum.Operation)
                    AddTreeLines(tx, line.ItemCodeSBO, result, path, phantomsOnly);
            }
            path.Remove(productCode);
        }

        /// <summary>The row image of the material lines that use the item: the make icon for a made item, else the material icon.</summary>
        public void ProductTreeChangeRowImagesForMakeItem(BxDBConnectionParams dbParams, string itemCode, bool isMakeItem)
        {
            BxPPSDataSet.ProductTrees_LinesDataTable lines = new BxPPSDataSet.ProductTrees_LinesDataTable();
            InTransaction(dbParams, tx => Execute(tx, "UPDATE " + Q(lines) + " SET " + Q(lines.RowImageColumn) + " = @1 WHERE " + Q(lines.ItemCodeSBOColumn) + " = @0 AND " + Q(lines.RowTypeColumn) + " = @2",
                itemCode, isMakeItem ? MaterialMakeIconPath : MaterialIconPath, BxPPSDataSet.VVBOMRowTypeEnum.Material));
        }

        /// <summary>The in-house quantity of each operation of the bill: the tree quantity less what the operation's suppliers make (not below 0).</summary>
        public void ProductTreeFixInHouseQuantity(BxDBConnectionParams dbParams, string productCode)
        {
            BxPPSDataSet.ProductTreeOperationDataTable operations = new BxPPSDataSet.ProductTreeOperationDataTable();
            BxPPSDataSet.ProductTreeOperationSuppliersDataTable suppliers = new BxPPSDataSet.ProductTreeOperationSuppliersDataTable();
            InTransaction(dbParams, tx =>
            {
                decimal treeQuantity = Convert.ToDecimal(Scalar(tx, "SELECT \"Qauntity\" FROM \"OITT\" WHERE \"Code\" = @0", productCode) ?? 1m);
                Fill(tx, operations, Q(operations.MainProductCodeColumn) + " = @0", null, productCode);
                Fill(tx, suppliers, Q(suppliers.ProductTreeOperationIDColumn) + " IN (@0)", null, operations.Cast<BxPPSDataSet.ProductTreeOperationRow>().Select(o => o.Code).ToList());
                foreach (BxPPSDataSet.ProductTreeOperationRow operation in operations)
                {
                    decimal outsourced = operation.IsOutsourced ? suppliers.Cast<BxPPSDataSet.ProductTreeOperationSuppliersRow>()
                        .Where(s => s.ProductTreeOperationID == operation.Code && !s.IsPlannedQuantityNull()).Sum(s => s.PlannedQuantity) : 0m;
                    decimal inHouse = Math.Max(0m, treeQuantity - outsourced);
                    if (operation.IsInHouseQuantityNull() || operation.InHouseQuantity != inHouse)
                        operation.InHouseQuantity = inHouse;
                }
                Save(tx, operations);
            });
        }

        /// <summary>Saves the operations of a bill of materials (replacing what is stored under their codes), with their requirements, suppliers and parameters as asked.</summary>
        public void ProductTreeOperationCreateOrUpdate(BxDBConnectionParams dbParams, IDictionary<string, BxPPSDataObjectSet.ProductTreeOperationObjectRow> operations, bool withRequirements, bool withSuppliers, bool withParameters)
        {
            InTransaction(dbParams, tx =>
            {
                foreach (BxPPSDataObjectSet.ProductTreeOperationObjectRow operation in operations.Values)
                    SaveTreeOperation(tx, operation, withRequirements, withSuppliers, withParameters);
            });
        }

        public void ProductTreeOperationCreateOrUpdate(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductTreeOperationObjectRow operation, bool withRequirements, bool withSuppliers, bool withParameters)
        {
            InTransaction(dbParams, tx => SaveTreeOperation(tx, operation, withRequirements, withSuppliers, withParameters));
        }

        private static void SaveTreeOperation(BxIADONETTransaction tx, BxPPSDataObjectSet.ProductTreeOperationObjectRow operation, bool withRequirements, bool withSuppliers, bool withParameters)
        {
            BxPPSDataSet.ProductTreeOperationDataTable table = new BxPPSDataSet.ProductTreeOperationDataTable();
            BxPPSDataSet.ProductTreeOperationRow row = table.NewProductTreeOperationRow();
            operation.SaveToDataRowWithAllProperties(row);
            table.AddProductTreeOperationRow(row);
            Execute(tx, "DELETE FROM " + Q(table) + " WHERE " + Q(table.CodeColumn) + " = @0", operation.Code);
            Save(tx, table);
            if (withRequirements && operation.ResourceRequirements != null)
            {
                BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable requirements = new BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable();
                Execute(tx, "DELETE FROM " + Q(requirements) + " WHERE " + Q(requirements.ProductTreeOperationIDColumn) + " = @0", operation.Code);
                foreach (BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow requirement in operation.ResourceRequirements)
                {
                    BxPPSDataSet.ProductTreeOperationResourceRequirementsRow r = requirements.NewProductTreeOperationResourceRequirementsRow();
                    requirement.SaveToDataRowWithAllProperties(r);
                    r.ProductTreeOperationID = operation.Code;
                    if (r.Code == "1") // the details form rebuilds the work center's requirement with the code "1", as the order's
                        r.Code = r.Name = TEMP_CODE;
                    requirements.AddProductTreeOperationResourceRequirementsRow(r);
                }
                Save(tx, requirements);
            }
            if (operation.CostAmounts != null) // the MaCC cost amounts of the operation (its details' grid) replace the stored ones
                OperationCostAmountsReplace(tx, operation.CostAmounts, t => t.ProductTreeOperationColumn, operation.Code, a => a.ProductTreeOperation = operation.Code);
            if (withSuppliers && operation.Suppliers != null)
            {
                BxPPSDataSet.ProductTreeOperationSuppliersDataTable suppliers = new BxPPSDataSet.ProductTreeOperationSuppliersDataTable();
                Execute(tx, "DELETE FROM " + Q(suppliers) + " WHERE " + Q(suppliers.ProductTreeOperationIDColumn) + " = @0", operation.Code);
                foreach (BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow supplier in operation.Suppliers)
                {
                    BxPPSDataSet.ProductTreeOperationSuppliersRow r = suppliers.NewProductTreeOperationSuppliersRow();
                    supplier.SaveToDataRowWithAllProperties(r);
                    r.ProductTreeOperationID = operation.Code;
                    suppliers.AddProductTreeOperationSuppliersRow(r);
                }
                Save(tx, suppliers);
            }
            if (withParameters && operation.Parameters != null)
            {
                BxPPSDataSet.ProductTreeOperationParametersDataTable parameters = new BxPPSDataSet.ProductTreeOperationParametersDataTable();
                Execute(tx, "DELETE FROM " + Q(parameters) + " WHERE " + Q(parameters.ProductTreeOperationIDColumn) + " = @0", operation.Code);
                foreach (BxPPSDataSet.ProductTreeOperationParametersRow parameter in operation.Parameters.Where(p => p.RowState != DataRowState.Deleted))
                {
                    BxPPSDataSet.ProductTreeOperationParametersRow r = parameters.NewProductTreeOperationParametersRow();
                    r.ItemArray = parameter.ItemArray;
                    r.ProductTreeOperationID = operation.Code;
                    parameters.AddProductTreeOperationParametersRow(r);
                }
                Save(tx, parameters);
            }
        }

        /// <summary>The bills of materials of the products from..to, of the item group (all for 0 or less), and of the items of the list when it is not empty.</summary>
        public BxPPSDataObjectSet.ProductTreesObjectList ProductTreeQueryByProductCodeFromToAndItemGroupAndItems(BxDBConnectionParams dbParams, string fromCode, string toCode, int itemGroup, List<string> itemCodes)
        {
            BxPPSDataSet.ProductTreesDataTable table = new BxPPSDataSet.ProductTreesDataTable();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                Fill(tx, table, And(string.IsNullOrEmpty(fromCode) ? null : Q(table.TreeCodeSBOColumn) + " >= @0", string.IsNullOrEmpty(toCode) ? null : Q(table.TreeCodeSBOColumn) + " <= @1",
                    itemGroup > 0 ? Q(table.TreeCodeSBOColumn) + " IN (SELECT \"ItemCode\" FROM \"OITM\" WHERE \"ItmsGrpCod\" = @2)" : null,
                    itemCodes != null && itemCodes.Count > 0 ? Q(table.TreeCodeSBOColumn) + " IN (@3)" : null), Q(table.TreeCodeSBOColumn), fromCode, toCode, itemGroup, itemCodes);
                return TreesByProductCodes(tx, table.Cast<BxPPSDataSet.ProductTreesRow>().Select(r => r.TreeCodeSBO));
            }
        }

        /// <summary>Repairs the bill of materials (see the transaction's variant); <paramref name="modified"/> is set when something was changed.</summary>
        public void ProductTreeRepairIfBroken(BxDBConnectionParams dbParams, string productCode, string imageFolder, ref bool modified, string rejectedWarehouse = null)
        {
            bool changed = false;
            InTransaction(dbParams, tx => changed = RepairTree(tx, productCode, rejectedWarehouse));
            modified |= changed;
        }

        public void ProductTreeRepairIfBroken(BxDBConnectionParams dbParams, List<string> productCodes, string imageFolder, ref bool modified)
        {
            foreach (string productCode in productCodes)
                ProductTreeRepairIfBroken(dbParams, productCode, imageFolder, ref modified, null);
        }

        /// <summary>
        /// Repairs the bill of materials inside the caller's transactions: lines without a BxID (or sharing one)
        /// get a new one, lines without a row type become operation lines with their operation when their item is
        /// an operation item, else materials with the material icon, operation lines without their operation get it made from
        /// the manufacturing operation, and lines without a rejected warehouse get the given one.
        /// </summary>
        public void ProductTreeRepairIfBrokenInTransaction(string productCode, string imageFolder, ref bool modified, BxPPSDALModules.BxPPSDALModule dal, BxIADONETTransaction tx,
            BxISBODITransaction diTx, BxDBConnectionParams dbParams, string rejectedWarehouse)
        {
            modified |= RepairTree(tx, productCode, rejectedWarehouse);
        }

        private bool RepairTree(BxIADONETTransaction tx, string productCode, string rejectedWarehouse)
        {
            BxPPSDataSet.ProductTrees_LinesDataTable lines = new BxPPSDataSet.ProductTrees_LinesDataTable();
            string line = Q(lines.ParentItemSBOColumn) + " = @0 AND " + Q(lines.LineNumberSBOColumn) + " = @1";
            Fill(tx, lines, Q(lines.ParentItemSBOColumn) + " = @0", Q(lines.LineNumberSBOColumn), productCode);
            int changes = 0;
            HashSet<int> seen = new HashSet<int>();
            foreach (BxPPSDataSet.ProductTrees_LinesRow row in lines)
            {
                int count = row.IsBxIDNull() ? 0 : Convert.ToInt32(Scalar(tx, "SELECT COUNT(*) FROM " + Q(lines) + " WHERE " + Q(lines.BxIDColumn) + " = @0", row.BxID));
                int bxID = row.IsBxIDNull() ? 0 : row.BxID;
                if (row.IsBxIDNull() || row.BxID <= 0 || count > 1 || !seen.Add(row.BxID))
                {
                    int next = bxID = Convert.ToInt32(Manager.GetSequenceService().GetNextNumber()); // from the add-on's sequence, as the forms number lines and operations
                    changes += Execute(tx, "UPDATE " + Q(lines) + " SET " + Q(lines.BxIDColumn) + " = @2 WHERE " + line, productCode, row.LineNumberSBO, next);
                    seen.Add(next);
                }
                BxPPSDataSet.ItemsRow item = row.IsNull(lines.RowTypeColumn) || (row.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Operation
                    && ProductTreeOperationGetByCodeInner(bxID, false, false, null, tx) == null) ? ItemsGetByItemCodeInner(row.ItemCodeSBO, null, tx) : null;
                BxPPSDataSet.ManufacturingOperationDataTable source = new BxPPSDataSet.ManufacturingOperationDataTable();
                if (item != null && item.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation && Fill(tx, source, Q(source.OperationCodeColumn) + " = @0", null, item.ItemCodeSBO).Rows.Count > 0)
                {
                    // an operation item's line without a row type or without its operation becomes an operation line whose operation is made from the manufacturing operation, as the BoM form makes it when the code is typed
                    SaveTreeOperationFromManufacturingOperation(tx, (BxPPSDataSet.ManufacturingOperationRow)source.Rows[0], item, productCode, Convert.ToString(bxID));
                    changes += Execute(tx, "UPDATE " + Q(lines) + " SET " + Q(lines.RowTypeColumn) + " = @2, " + Q(lines.RowImageColumn) + " = @3 WHERE " + line,
                        productCode, row.LineNumberSBO, BxPPSDataSet.VVBOMRowTypeEnum.Operation, OperationIconPath);
                }
                else if (row.IsNull(lines.RowTypeColumn))
                    changes += Execute(tx, "UPDATE " + Q(lines) + " SET " + Q(lines.RowTypeColumn) + " = @2, " + Q(lines.RowImageColumn) + " = @3 WHERE " + line,
                        productCode, row.LineNumberSBO, BxPPSDataSet.VVBOMRowTypeEnum.Material, MaterialIconPath);
                if (!BxCoreUtility.IsEmpty(rejectedWarehouse) && (row.IsRejectedWarehouseNull() || row.RejectedWarehouse.Length == 0))
                    changes += Execute(tx, "UPDATE " + Q(lines) + " SET " + Q(lines.RejectedWarehouseColumn) + " = @2 WHERE " + line, productCode, row.LineNumberSBO, rejectedWarehouse);
            }
            return changes > 0;
        }

        /// <summary>
        /// Saves the bill's operation <paramref name="code"/> of the operation item as InitializeBOMLineFromOperationItem makes it:
        /// the manufacturing operation's times and settings (time base 0 as 1, no overlapping) and its resource requirements.
        /// </summary>
        private static void SaveTreeOperationFromManufacturingOperation(BxIADONETTransaction tx, BxPPSDataSet.ManufacturingOperationRow source, BxPPSDataSet.ItemsRow item, string productCode, string code)
        {
            BxPPSDataSet.ProductTreeOperationDataTable operations = new BxPPSDataSet.ProductTreeOperationDataTable();
            BxPPSDataSet.ProductTreeOperationRow operation = operations.NewProductTreeOperationRow();
            foreach (DataColumn column in source.Table.Columns.Cast<DataColumn>().Where(c => operations.Columns.Contains(c.ColumnName)))
                operation[column.ColumnName] = source[column];
            operation.Code = code;
            operation.MainProductCode = productCode;
            operation.OperationName = item.ItemNameSBO;
            if (operation.IsNull(operations.TimeBaseColumn) || operation.TimeBase == 0m)
                operation.TimeBase = 1m;
            operation.IsOverlappingOperation = false;
            operation["OverlappingQuantity"] = source["MinJobQuantity"];
            operations.AddProductTreeOperationRow(operation);
            BxPPSDataSet.OperationResourceRequirementsDataTable master = new BxPPSDataSet.OperationResourceRequirementsDataTable();
            BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable requirements = new BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable();
            foreach (BxPPSDataSet.OperationResourceRequirementsRow from in Fill(tx, master, Q(master.OperationCodeColumn) + " = @0", null, item.ItemCodeSBO))
            {
                BxPPSDataSet.ProductTreeOperationResourceRequirementsRow requirement = requirements.NewProductTreeOperationResourceRequirementsRow();
                foreach (DataColumn column in master.Columns.Cast<DataColumn>().Where(c => requirements.Columns.Contains(c.ColumnName)))
                    requirement[column.ColumnName] = from[column];
                requirement.Code = requirement.Name = TEMP_CODE; // a number of the add-on's sequence
                requirement.ProductTreeOperationID = code;
                requirements.AddProductTreeOperationResourceRequirementsRow(requirement);
            }
            Execute(tx, "DELETE FROM " + Q(operations) + " WHERE " + Q(operations.CodeColumn) + " = @0", code);
            Save(tx, operations, requirements);
        }

        /// <summary>
        /// Makes the bill of <paramref name="newProductCode"/> from the bill of <paramref name="sourceProductCode"/> through
        /// the DI API (its lines keep the source's BxIDs), then gives the new lines their own BxIDs and copies the source's
        /// operations with their requirements, suppliers and parameters to them.
        /// </summary>
        public void ProductTreesDuplicate(BxDBConnectionParams dbParams, string newProductCode, string sourceProductCode)
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(dbParams);
            SAPbobsCOM.ProductTrees tree = (SAPbobsCOM.ProductTrees)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
            if (!tree.GetByKey(sourceProductCode))
                throw new Exception(DIError(company));
            tree.TreeCode = newProductCode; // the source's header and lines added under the new product
            if (tree.Add() != 0)
                throw new Exception(DIError(company));
            BxPPSDataSet.ProductTrees_LinesDataTable lines = new BxPPSDataSet.ProductTrees_LinesDataTable();
            InTransaction(dbParams, tx =>
            {
                Fill(tx, lines, Q(lines.ParentItemSBOColumn) + " = @0", Q(lines.LineNumberSBOColumn), newProductCode);
                foreach (BxPPSDataSet.ProductTrees_LinesRow row in lines)
                {
                    int next = Convert.ToInt32(Manager.GetSequenceService().GetNextNumber()); // from the add-on's sequence, as RepairTree numbers lines
                    Execute(tx, "UPDATE " + Q(lines) + " SET " + Q(lines.BxIDColumn) + " = @2 WHERE " + Q(lines.ParentItemSBOColumn) + " = @0 AND " + Q(lines.LineNumberSBOColumn) + " = @1",
                        newProductCode, row.LineNumberSBO, next);
                    if (row.IsBxIDNull())
                        continue;
                    BxPPSDataObjectSet.ProductTreeOperationObjectRow operation = ProductTreeOperationGetByCodeInner(row.BxID, true, true, null, tx);
                    if (operation == null)
                        continue;
                    BxPPSDataSet.ProductTreeOperationParametersDataTable parameters = new BxPPSDataSet.ProductTreeOperationParametersDataTable();
                    Fill(tx, parameters, Q(parameters.ProductTreeOperationIDColumn) + " = @0", null, Convert.ToString(row.BxID));
                    operation.Parameters = parameters.Cast<BxPPSDataSet.ProductTreeOperationParametersRow>().ToList();
                    operation.Code = operation.Name = Convert.ToString(next);
                    operation.MainProductCode = newProductCode;
                    foreach (BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow requirement in operation.ResourceRequirements)
                        requirement.Code = requirement.Name = null;
                    foreach (BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow supplier in operation.Suppliers)
                        supplier.Code = supplier.Name = null;
                    foreach (BxPPSDataSet.ProductTreeOperationParametersRow parameter in operation.Parameters)
                        parameter.Code = parameter.Name = TEMP_CODE;
                    SaveTreeOperation(tx, operation, true, true, true);
                }
            });
        }
    }
}
