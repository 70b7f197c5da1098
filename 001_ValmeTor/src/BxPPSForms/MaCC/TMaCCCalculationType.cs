// Costing (MaCC): the kinds of calculation the result forms tell apart. A calculator whose type
// was never set (a plain material cost roll-up of bills of materials) is not stored; production
// order calculations always have a type of the production order calculation types.
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms.MaCC
{
    public static class TMaCCCalculationType
    {
        public const BxPPSDataSet.VVProductionOrderCalculationTypeEnum ecmMaterialCost = BxPPSDataSet.VVProductionOrderCalculationTypeEnum.None;
    }
}
