using System;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;

namespace BxPPSBLLModules
{
    /// <summary>
    /// The add-on's business logic module on one company database. Its methods are spread over partial files of
    /// this folder, one for each area (master data, production orders, resources, PDC, ...).
    /// </summary>
    public partial class BxPPSBLLModule
    {
        private readonly BxPPS_BLLModulesManager myManager;

        public BxPPSBLLModule(BxPPS_BLLModulesManager manager)
        {
            myManager = manager;
        }

        public BxPPS_BLLModulesManager Manager { get { return myManager; } }

        public BxDBConnectionParams DBConnectionParams { get { return myManager.DBConnectionParams; } }
    }

    /// <summary>Conversions between the units of items and of time.</summary>
    public partial class BxUnitConversionModule
    {
        private readonly BxPPSBLLModule myModule;

        public BxUnitConversionModule(BxPPSBLLModule module)
        {
            myModule = module;
        }

        public BxPPSBLLModule BLLModule { get { return myModule; } }
    }

    /// <summary>The daily production plans of flexible production.</summary>
    public partial class FlexProd
    {
        private readonly BxPPSBLLModule myModule;

        public FlexProd(BxPPSBLLModule module)
        {
            myModule = module;
        }

        public BxPPSBLLModule BLLModule { get { return myModule; } }
    }
}
