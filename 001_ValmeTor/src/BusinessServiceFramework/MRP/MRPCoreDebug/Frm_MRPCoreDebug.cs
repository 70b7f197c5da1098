/*
 * Declares two enums for MRP core debugging: a log kind with four members and a step direction
 * whose members are cast to -1, 0 and 1, so a step can act as a signed offset.
 */
using System.Windows.Forms;
using ValmeTor.BusinessServiceFramework.MRP.MRPCoreDebug;
using BxPPSDataSets;
using BxLibCore;
using BxExtensionModules;
using BxExtensionModules.Localization;


namespace ValmeTor.BusinessServiceFramework.MRP.MRPCoreDebug
{
    public enum MRPDebugLogType
    {
        Generated,
        Collected,
        Type3,
        Type4
    }
    public enum MRPDebugStep
    {
        StepBackward = -1,
        Stay = 0,
        StepForward = 1
    }
}
