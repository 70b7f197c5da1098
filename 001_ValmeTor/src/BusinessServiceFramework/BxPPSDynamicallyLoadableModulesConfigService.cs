/*
 * Declares numbered configuration extension groups and an interface that exposes two module names
 * as read-only strings.
 */
using BxPPSDataSets;
using BSLib = ValmeTor.BusinessServiceFramework;
using BxPPSDataSets.DataObjectUtils;
using BxPPSDataSets.DataObjects;
using ValmeTor.BusinessServiceFramework.MRP;
using static ValmeTor.BusinessServiceFramework.MRP.ResourceAllocator;
using BxLibCore;
using BxXtensiblePropertyLib.Utilities;
using BxLib.BxExtensibility;
using BxLib.BxAddOn;

namespace ValmeTor.BusinessServiceFramework {
    /// <summary>
    /// Values are explicit and run from 0 to 10 with no gaps, so None is also the default of an
    /// uninitialized field.
    /// </summary>
    public enum BxConfExtGroupEnum {
        None = 0,
        PDC = 1,
        MRP = 2,

        ProductionOrder = 3,
        MasterData = 4,

        MTO = 5,
        ThinClient1 = 6,
        ThinClient2 = 7,
        Food = 8,
        ScheduledReallocator = 9,
        CustomSettings = 10
    }

    public interface BxPPSIDynamicallyLoadableModulesConfigService {
        string BxPPS_PDCBLLModuleName {
            get;
        }
        string BxPPS_ProductionOrderBLLModuleName { 
            get; 
        }
    }
    
}
