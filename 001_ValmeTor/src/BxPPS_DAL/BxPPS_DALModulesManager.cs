/*
 * Keeps one data access manager per company database, keyed by the text of its connection
 * parameters, and hands out data access modules and the sequence service for that database. Get
 * creates a manager on the first request, under a lock on the shared dictionary; later requests
 * with parameters of the same text get the same instance. The module getters build a new module on
 * every call. The sequence service is created and set up on first use and then reused.
 */
using System;
using System.Collections.Generic;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPSDALModules;

namespace BxPPS_DAL
{
    /// <summary>The data access modules of one company database, looked up by its connection parameters.</summary>
    public class BxPPS_DALModulesManager
    {
        private static readonly Dictionary<string, BxPPS_DALModulesManager> theManagers = new Dictionary<string, BxPPS_DALModulesManager>();

        private readonly BxDBConnectionParams myParams;
        private BxADONETSequenceService mySequenceService;

        protected BxPPS_DALModulesManager(BxDBConnectionParams dbConnectionParams)
        {
            myParams = dbConnectionParams;
        }

        public static BxPPS_DALModulesManager Get(BxDBConnectionParams dbConnectionParams)
        {
            if (dbConnectionParams == null)
                throw new ArgumentNullException("dbConnectionParams");
            lock (theManagers)
            {
                BxPPS_DALModulesManager result;
                // Two distinct parameter objects whose ToString texts match share one manager.
                if (!theManagers.TryGetValue(dbConnectionParams.ToString(), out result))
                {
                    result = new BxPPS_DALModulesManager(dbConnectionParams);
                    theManagers.Add(dbConnectionParams.ToString(), result);
                }
                return result;
            }
        }

        public BxDBConnectionParams DBConnectionParams { get { return myParams; } }

        /// <summary>A new module; the caller disposes it (with the transactions started through it).</summary>
        public BxPPSDALModule GetDALModule()
        {
            return new BxPPSDALModule(myParams);
        }

        public BxPPSDALModule GetMasterDataDALModule()
        {
            return new BxPPSDALModule(myParams);
        }

        /// <summary>Makes the sequence service ready (its table exists).</summary>
        public void InitializeSequenceService()
        {
            // The field is set only after SetUpSequence returns. If set-up throws, the field stays
            // null and the next GetSequenceService call tries again.
            BxADONETSequenceService service = new BxADONETSequenceService(myParams);
            service.SetUpSequence();
            mySequenceService = service;
        }

        public BxADONETSequenceService GetSequenceService()
        {
            if (mySequenceService == null)
                InitializeSequenceService();
            return mySequenceService;
        }
    }
}
