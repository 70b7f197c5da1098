/*
 * Lists what GalnoVik can do, from nothing to expanding or collapsing, or opening an order,
 * operation, item or resource.
 */
namespace GalnoVik
{
    public enum GalnoVikAction
    {
        Nothing,
        NothingResource,
        ExpandOrCollapse,
        OpenProductionOrder,
        OpenProductionOrderOperation,
        OpenItem,
        OpenResource
    }
}
