// Resource allocations of production orders read for the shop floor papers.
using System;
using System.Data;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>
        /// The production orders' resource allocations of the order number, the work center and the
        /// operation (item code of the operation), each only when given; by start time.
        /// </summary>
        public BxPPSDataSet.ResourceAllocationDataTable ResourceAllocationQueryByDocNumOrWorkCenterIDOrOperationCode(BxDBConnectionParams dbParams, int docNum, string workCenterID, string operationCode)
        {
            BxPPSDataSet.ResourceAllocationDataTable table = new BxPPSDataSet.ResourceAllocationDataTable();
            BxPPSDataSet.ProductionOrderOperationDataTable operations = new BxPPSDataSet.ProductionOrderOperationDataTable();
            string where = And(Q(table.ProductionOrderDocEntryColumn) + " IS NOT NULL",
                BxCoreUtility.IsEmpty(docNum) ? null : Q(table.ProductionOrderDocNumColumn) + " = @0",
                BxCoreUtility.IsEmpty(workCenterID) ? null : Q(table.WorkCenterCodeColumn) + " = @1",
                BxCoreUtility.IsEmpty(operationCode) ? null : Q(table.ProductionOrderOperationIDColumn) + " IN (SELECT " + Q(operations.CodeColumn) + " FROM " + Q(operations)
                    + " WHERE " + Q(operations.OperationCodeColumn) + " = @2)");
            return Fill(dbParams, table, where, Q(table.DateFromColumn) + ", " + Q(table.TimeFromColumn) + ", " + Q(table.CodeColumn), docNum, workCenterID, operationCode);
        }
    }
}
