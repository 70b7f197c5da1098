// The DI API transaction that the repair runs use beside their database transaction.
using System;
using BxDALInterfaces;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>
        /// A DI API transaction on the company of the connection, started through the DAL module when
        /// one is given (disposing the module then rolls it back if still open). The DI API knows no
        /// read-only transactions: a read-only one is an ordinary transaction the caller does not commit.
        /// </summary>
        public BxISBODITransaction StartSBODITransaction(BxPPSDALModules.BxPPSDALModule dal, BxDBConnectionParams dbParams, bool readOnly)
        {
            return dal != null ? dal.StartSBODITransaction() : new BxDALforSBODIAPI.BxSBODITransaction(dbParams);
        }
    }
}
