/*
 * Declares a void callback type taking a display message type, status text and an integer step
 * count.
 */
using System;

namespace ValmeTor.BusinessServiceFramework
{
    public delegate void BxPPSMRPStatusDelegate(BxPPSBLLModules.BxPPSBLLModule.BxPPSStatusDisplayMessageType msgType, String statusText, Int32 steps);
}
