using BxLib;
using BxLibCore;

namespace ValmeTor
{
    /// <summary>The add-on's error log (the trace listeners of the process: the log file when one is configured).</summary>
    public class BxLoggingFacility : BxService
    {
        public static readonly BxLoggingFacility Me = new BxLoggingFacility();

        public void LogError(string text)
        {
            BxCoreUtility.LogError(text);
        }
    }
}

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSServiceManager
    {
        public BxLoggingFacility LoggingService
        {
            get { return BxLoggingFacility.Me; }
        }
    }
}
