/*
 * Three production order number filters: all open, released only or planned only.
 */
using BxPPSDataSets;


namespace ValmeTor.UISupport
{
    public enum BxPPSProdOrderDocNumFilter
    {
        tp_AllOpen,
        tp_ReleasedOnly,
        tp_PlannedOnly
    }
}
