// Production order and bill of materials operations seen as the shared operation row of the
// matrix checks (BoMOrProdOrderOperation): a row of its own with the operation's values.
using BxPPSDataSets;

namespace BxPPSDataSets.DataObjects
{
    public partial class BxPPSDataObjectSet
    {
        private static BxPPSDataSet.BoMOrProdOrderOperationRow SharedOperationRow(bool isOutsourced)
        {
            BxPPSDataSet.BoMOrProdOrderOperationDataTable table = new BxPPSDataSet.BoMOrProdOrderOperationDataTable();
            BxPPSDataSet.BoMOrProdOrderOperationRow row = table.NewBoMOrProdOrderOperationRow();
            row.IsOutsourced = isOutsourced;
            table.AddBoMOrProdOrderOperationRow(row);
            return row;
        }

        public partial class ProductionOrderOperationObjectRow
        {
            public static explicit operator BxPPSDataSet.BoMOrProdOrderOperationRow(ProductionOrderOperationObjectRow operation)
            {
                return operation == null ? null : SharedOperationRow(operation.IsOutsourced);
            }
        }

        public partial class ProductTreeOperationObjectRow
        {
            public static explicit operator BxPPSDataSet.BoMOrProdOrderOperationRow(ProductTreeOperationObjectRow operation)
            {
                return operation == null ? null : SharedOperationRow(operation.IsOutsourced);
            }
        }
    }
}
