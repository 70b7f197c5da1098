/*
 * Tracks every transaction this module starts so that they can be disposed together. Each Start
 * method creates a transaction on the module's connection parameters and records it under a lock
 * before returning it. Dispose takes a snapshot of the list, empties the list under the lock, and
 * then disposes the transactions outside it.
 */
using System;
using System.Collections.Generic;
using BxDALforADONET;
using BxDALInterfaces;

namespace BxPPSDALModules
{
    /// <summary>
    /// The add-on's data access module: a scope for the transactions started through it (the BLL's
    /// StartADONETTransaction/StartSBODITransaction); disposing the module rolls back and closes those still open.
    /// </summary>
    public partial class BxPPSDALModule : IDisposable
    {
        private readonly BxDBConnectionParams myParams;
        /// <summary>
        /// Entries are removed only by Dispose, not when a caller finishes with a transaction.
        /// </summary>
        private readonly List<IDisposable> myTransactions = new List<IDisposable>();

        public BxPPSDALModule(BxDBConnectionParams dbConnectionParams)
        {
            myParams = dbConnectionParams;
        }

        public BxDBConnectionParams DBConnectionParams { get { return myParams; } }

        public BxADONETTransaction StartADONETTransaction(bool readOnly)
        {
            BxADONETTransaction result = new BxADONETTransaction(myParams, readOnly);
            lock (myTransactions)
                myTransactions.Add(result);
            return result;
        }

        public BxDALforSBODIAPI.BxSBODITransaction StartSBODITransaction()
        {
            BxDALforSBODIAPI.BxSBODITransaction result = new BxDALforSBODIAPI.BxSBODITransaction(myParams);
            lock (myTransactions)
                myTransactions.Add(result);
            return result;
        }

        public void Dispose()
        {
            List<IDisposable> open;
            lock (myTransactions)
            {
                // Copying and clearing under the lock makes a second Dispose find nothing to
                // dispose, and keeps transaction disposal out of the lock.
                open = new List<IDisposable>(myTransactions);
                myTransactions.Clear();
            }
            foreach (IDisposable transaction in open)
                transaction.Dispose();
        }
    }
}

namespace BxPPSDALModules.DALModules { internal static class NamespaceMarker { } }
namespace BxPPSDALModules.DALInterfaces { internal static class NamespaceMarker { } }
namespace BxPPSDALModules.TransactionExceptionProcessing { internal static class NamespaceMarker { } }
namespace BxPPSDALModules._SBODIAPI { internal static class NamespaceMarker { } }
