// Flexible production daily plans: the reasons for changing a plan.
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>All reasons for changing a daily plan, by code.</summary>
        public BxPPSDataSet.FPDailyPlanChangeReasonsDataTable DailyPlanChangeReasons_QueryAll()
        {
            return RowsWhere(DBConnectionParams, new BxPPSDataSet.FPDailyPlanChangeReasonsDataTable(), null, null);
        }
    }
}
