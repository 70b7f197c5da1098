// Manufacturing operations: listing, finding and removing them, and the resource requirements
// that use a resource feature.
using System.Data;
using BxDALInterfaces;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The operations' resource requirements (not deleted) that ask for the feature, by operation.</summary>
        public BxPPSDataSet.OperationResourceRequirementsDataTable OperationResourceRequirementsQueryForResourceFeature(BxDBConnectionParams dbParams, string featureCode)
        {
            BxPPSDataSet.OperationResourceRequirementsDataTable table = new BxPPSDataSet.OperationResourceRequirementsDataTable();
            return Fill(dbParams, table, Q(table.FeatureColumn) + " = @0 AND (" + Q(table.HasBeenDeletedColumn) + " IS NULL OR " + Q(table.HasBeenDeletedColumn) + " <> 'Y')", Q(table.OperationCodeColumn), featureCode);
        }

        /// <summary>All manufacturing operations, by operation code.</summary>
        public DataTable ManufacturingOperationsQuery(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.ManufacturingOperationDataTable table = new BxPPSDataSet.ManufacturingOperationDataTable();
            return Fill(dbParams, table, null, Q(table.OperationCodeColumn));
        }

        /// <summary>The operations whose code matches ("*" and "%" as wildcards; all when empty), by operation code, with their requirements.</summary>
        public BxPPSDataSet.ManufacturingOperationDataTable ManufacturingOperationSearch(BxDBConnectionParams dbParams, string operationCode)
        {
            BxPPSDataSet.ManufacturingOperationDataTable table = new BxPPSDataSet.ManufacturingOperationDataTable();
            string code = (operationCode ?? "").Trim();
            return ManufacturingOperationRequirementsRead(dbParams, Fill(dbParams, table, code.Length == 0 ? null : Q(table.OperationCodeColumn) + " LIKE @0", Q(table.OperationCodeColumn), code.Replace('*', '%')));
        }

        /// <summary>Removes the operation of the item with its resource requirements and parameters, in one transaction.</summary>
        public void ManufacturingOperationDeleteByItemCode(BxDBConnectionParams dbParams, string itemCode)
        {
            BxPPSDataSet.ManufacturingOperationDataTable operations = new BxPPSDataSet.ManufacturingOperationDataTable();
            BxPPSDataSet.OperationResourceRequirementsDataTable requirements = new BxPPSDataSet.OperationResourceRequirementsDataTable();
            BxPPSDataSet.ManufacturingOperationParametersDataTable parameters = new BxPPSDataSet.ManufacturingOperationParametersDataTable();
            InTransaction(dbParams, tx =>
            {
                Execute(tx, "DELETE FROM " + Q(requirements) + " WHERE " + Q(requirements.OperationCodeColumn) + " = @0", itemCode);
                Execute(tx, "DELETE FROM " + Q(parameters) + " WHERE " + Q(parameters.OperationCodeColumn) + " = @0", itemCode);
                Execute(tx, "DELETE FROM " + Q(operations) + " WHERE " + Q(operations.OperationCodeColumn) + " = @0", itemCode);
            });
        }
    }
}
