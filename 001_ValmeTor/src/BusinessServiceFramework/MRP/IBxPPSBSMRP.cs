namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>The MRP service as the MRP wizard starts it: a scenario's run with the progress bar.</summary>
    public interface IBxPPSBSMRP
    {
        void RunMRPForScenarioProgressBar(ValmeTor appUI, string scenario, bool progressLog);
    }
}

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSBSMRP : MRP.IBxPPSBSMRP
    {
    }
}
