using System;
using System.Collections.Generic;
using System.Globalization;
using BxDALInterfaces;
using BxPPSBLLModules;

namespace BxPPS_BLL
{
    /// <summary>
    /// The business logic modules of one company database, looked up by its connection parameters. The module
    /// getters name the area a caller works in; the areas share one module class (BxPPSBLLModule).
    /// </summary>
    public class BxPPS_BLLModulesManager
    {
        private static readonly Dictionary<string, BxPPS_BLLModulesManager> theManagers = new Dictionary<string, BxPPS_BLLModulesManager>();

        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private BxUnitConversionModule myUnitConversionModule;
        private FlexProd myFlexProd;

        protected BxPPS_BLLModulesManager(BxDBConnectionParams dbConnectionParams)
        {
            myParams = dbConnectionParams;
            myModule = new BxPPSBLLModule(this);
        }

        public static BxPPS_BLLModulesManager Get(BxDBConnectionParams dbConnectionParams)
        {
            if (dbConnectionParams == null)
                throw new ArgumentNullException("dbConnectionParams");
            lock (theManagers)
            {
                BxPPS_BLLModulesManager result;
                if (!theManagers.TryGetValue(dbConnectionParams.ToString(), out result))
                {
                    result = new BxPPS_BLLModulesManager(dbConnectionParams);
                    theManagers.Add(dbConnectionParams.ToString(), result);
                }
                return result;
            }
        }

        public BxDBConnectionParams DBConnectionParams { get { return myParams; } }

        public BxPPS_DAL.BxPPS_DALModulesManager DALModulesManager
        {
            get { return BxPPS_DAL.BxPPS_DALModulesManager.Get(myParams); }
        }

        public BxPPSBLLModule GetBLLModule() { return myModule; }

        private readonly Dictionary<Type, BxPPSBLLModule> myModulesByType = new Dictionary<Type, BxPPSBLLModule>();

        /// <summary>The module of the kind (a BxPPSBLLModule with queries of its own), created once per manager.</summary>
        public T GetBLLModule<T>() where T : BxPPSBLLModule
        {
            lock (myModulesByType)
            {
                BxPPSBLLModule module;
                if (!myModulesByType.TryGetValue(typeof(T), out module))
                    myModulesByType.Add(typeof(T), module = (T)Activator.CreateInstance(typeof(T), this));
                return (T)module;
            }
        }
        public BxPPSBLLModule GetMasterDataBLLModule() { return myModule; }
        public BxPPSBLLModule GetProdOrderBLLModule() { return myModule; }
        public BxPPSBLLModule GetManufacturingResourceManagementBLLModule() { return myModule; }
        public BxPPSBLLModule GetPDCBLLModule() { return myModule; }

        public BxUnitConversionModule GetUnitConversionModule()
        {
            if (myUnitConversionModule == null)
                myUnitConversionModule = new BxUnitConversionModule(myModule);
            return myUnitConversionModule;
        }

        public FlexProd GetFlexProdModule()
        {
            if (myFlexProd == null)
                myFlexProd = new FlexProd(myModule);
            return myFlexProd;
        }

        public BxISequenceService GetSequenceService()
        {
            return DALModulesManager.GetSequenceService();
        }

        #region sequence codes

        /// <summary>The code text of a sequence number.</summary>
        public string LongToSequence(long value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The number of a sequence code; 0 when the text is no number.</summary>
        public long SequenceToLong(string sequence)
        {
            long result;
            return Int64.TryParse((sequence ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0L;
        }

        /// <summary>Moves a sequence code on by step (1 unless given) and returns the new code.</summary>
        public string IncrementSequence(ref string sequence, int step = 1)
        {
            sequence = LongToSequence(SequenceToLong(sequence) + step);
            return sequence;
        }

        #endregion
    }
}
