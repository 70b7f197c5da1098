/*
 * Checks that a BxProdOrderDataSet hands an operation only the resource requirements whose
 * ProductionOrderOperationID matches its Code, and returns no lines for an order with nothing
 * loaded.
 */
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using Xunit;

namespace AddOnServices.Tests
{
    public class MRPDataSetTests
    {
        [Fact]
        public void OperationGetsOnlyItsOwnRequirementsAndAnUnloadedOrderNoLines()
        {
            var set = new BxProdOrderDataSet();
            set.ProductionOrderOperationResourceRequirements.Add(new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow { Code = "R1", ProductionOrderOperationID = "OP1" });
            // R2 belongs to OP2, so the operation must not receive it.
            set.ProductionOrderOperationResourceRequirements.Add(new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow { Code = "R2", ProductionOrderOperationID = "OP2" });
            var operation = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow { Code = "OP1" };

            // The asserts below read operation.ResourceRequirements, so this call is checked by
            // what it fills into the operation row.
            set.GetProductionOrderOperationResourceRequirementsByProductionOrdersOperation(operation);

            Assert.Single(operation.ResourceRequirements);
            Assert.Equal("R1", operation.ResourceRequirements[0].Code);
            // No order lines were added, so the lookup for AbsoluteEntrySBO 7 must come back
            // empty.
            Assert.Empty(set.GetProductionOrder_LinesRowsByProductionOrder(new BxPPSDataObjectSet.ProductionOrdersObjectRow { AbsoluteEntrySBO = 7 }));
        }
    }
}
