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
            BxPPSDataObjectSet.ProductTreeOperationObjectList operations = new BxPPSDataObjectSet.ProductTreeOperationObjectList();
            using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, dbParams))
            {
                BxPPSDataSet.ProductTreeOperationDataTable table = new BxPPSDataSet.ProductTreeOperationDataTable();
                Fill(tx, table, Q(table.CodeColumn) + " IN (@0)", Q(table.CodeColumn), codes.Where(c => !string.IsNullOrEmpty(c)).Distinct().ToList());
                foreach (BxPPSDataSet.ProductTreeOperationRow row in table)
                    operations.Add(ProductTreeOperationGetByCodeInner(row.Code, withRequirements, withSuppliers, null, tx));
                tx.Commit();
            }
            return operations;
        }

        public List<BxPPSDataSet.ProductTreeOperationParametersRow> ProductTreeOperationParametersQueryByObjEntry(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.ProductTreeOperationParametersDataTable table = new BxPPSDataSet.ProductTreeOperationParametersDataTable();
            return Fill(dbParams, table, Q(table.ProductTreeOperationIDColumn) + " = @0", Q(table.NumberColumn) + ", " + Q(table.CodeColumn), operationCode)
                .Cast<BxPPSDataSet.ProductTreeOperationParametersRow>().ToList();
        }

        public BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList ProductTreeOperationRequirementsQueryByObjEntry(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable table = new BxPPSDataSet.ProductTreeOperationResourceRequirementsDataTable();
            BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList list = new BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectList();
            list.LoadFromDataTableWithAllProperties(Fill(dbParams, table, Q(table.ProductTreeOperationIDColumn) + " = @0", Q(table.CodeColumn), operationCode));
            return list;
        }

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
                Fill(tx, table, And(string.IsNullOrEmpty(fromCode) ? null : Q(table.TreeCodeSBOColumn) + " >= @0", string.IsNullOrEmpty(toCode) ? null : Q(table.TreeCodeSBOColumn) + " <= @1"),
                    Q(table.TreeCodeSBOColumn), fromCode, toCode);
                return TreesByProductCodes(tx, table.Cast<BxPPSDataSet.ProductTreesRow>().Select(r => r.TreeCodeSBO));
            }
        }
    }
}
