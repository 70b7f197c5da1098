using System;
using System.Data;
using BxLibCore;
using BxPPSDataSets.DataObjects;

namespace BxPPSDataSets
{
    /// <summary>
    /// The bills of materials an MRP run works on, loaded at once (BoMQuery): the product trees by
    /// product item code (with their lines), the tree operations by code, and all the operations'
    /// resource requirements and suppliers.
    /// </summary>
    public class BxMRPDataSet : DataSet
    {
        public BxDictionary<string, BxPPSDataObjectSet.ProductTreesObjectRow> ProductTreesDictionary = new BxDictionary<string, BxPPSDataObjectSet.ProductTreesObjectRow>(BxCoreUtility.DictionaryEqualityComparer);
        public BxDictionary<string, BxPPSDataObjectSet.ProductTreeOperationObjectRow> ProductTreeOperationsDictionary = new BxDictionary<string, BxPPSDataObjectSet.ProductTreeOperationObjectRow>(BxCoreUtility.DictionaryEqualityComparer);
        public BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList ProductTreeOperationResurceRequirementDataTable = new BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();
        public BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList ProductTreeOperationSupplierDataTable = new BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList();

        /// <summary>The operation of an operation line: the operation's code is the line's BxID. Null when not loaded.</summary>
        public BxPPSDataObjectSet.ProductTreeOperationObjectRow GetProductTreeOperationRowByProductTreesLine(BxPPSDataObjectSet.ProductTrees_LinesObjectRow line)
        {
            BxPPSDataObjectSet.ProductTreeOperationObjectRow operation;
            return ProductTreeOperationsDictionary.TryGetValue(Convert.ToString(line.BxID), out operation) ? operation : null;
        }

        public BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList GetProductTreeOperationResourceRequirementsRowsByProductTreeOperation(BxPPSDataObjectSet.ProductTreeOperationObjectRow operation)
        {
            BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList result = new BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();
            result.AddRange(ProductTreeOperationResurceRequirementDataTable.FindAll(r => r.ProductTreeOperationID == operation.Code));
            return result;
        }

        public BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList GetProductTreeOperationSuppliersRowsByProductTreeOperation(BxPPSDataObjectSet.ProductTreeOperationObjectRow operation)
        {
            BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList result = new BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectList();
            result.AddRange(ProductTreeOperationSupplierDataTable.FindAll(r => r.ProductTreeOperationID == operation.Code));
            return result;
        }

        /// <summary>Empties the tables and the lookups.</summary>
        public new void Clear()
        {
            base.Clear();
            ProductTreesDictionary.Clear();
            ProductTreeOperationsDictionary.Clear();
            ProductTreeOperationResurceRequirementDataTable.Clear();
            ProductTreeOperationSupplierDataTable.Clear();
        }
    }
}
