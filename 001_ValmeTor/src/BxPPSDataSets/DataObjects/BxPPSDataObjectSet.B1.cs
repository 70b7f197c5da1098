// Production order and bill of materials operations seen as the shared operation row of the
// matrix checks (BoMOrProdOrderOperation): a row of its own with the operation's values; and an
// operation's purchase order extensions as the list the operation keeps them in.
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

namespace BxPPSDataSets
{
    public partial class BxPPSDataSet
    {
        public partial class PurchaseOrderLineExtensionDataTable
        {
            /// <summary>The rows as the list an operation keeps its purchase orders in.</summary>
            public static implicit operator System.Collections.Generic.List<PurchaseOrderLineExtensionRow>(PurchaseOrderLineExtensionDataTable table)
            {
                if (table == null)
                    return null;
                System.Collections.Generic.List<PurchaseOrderLineExtensionRow> rows = new System.Collections.Generic.List<PurchaseOrderLineExtensionRow>();
                foreach (PurchaseOrderLineExtensionRow row in table)
                    rows.Add(row);
                return rows;
            }
        }
    }
}
