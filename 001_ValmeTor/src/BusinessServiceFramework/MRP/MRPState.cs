namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// The named states of a resource plan in the MRP core (SResPlan.MRPState): idle (a stock
    /// balance, nothing to plan), new (a requirement or receipt to plan) and backorder (a
    /// zero-quantity plan that itemizes a shortage). The core also uses 4 (a production enter
    /// waiting for allocation) and 9 (allocated) as plain numbers.
    /// </summary>
    public enum MRPState
    {
        IDLE = 0,
        NEW = 1,
        BACKORDER = 2
    }
}
