// Manufacturing operations: the resource requirements that use a resource feature.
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
    }
}
