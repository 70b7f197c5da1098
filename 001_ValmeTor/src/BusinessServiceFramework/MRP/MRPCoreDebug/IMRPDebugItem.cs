namespace ValmeTor.BusinessServiceFramework.MRP.MRPCoreDebug
{
    /// <summary>An entry of the MRP core debug log (separator, remove, update, add, log item).</summary>
    public interface IMRPDebugItem
    {
    }
}
