using BxLibCore;
using TxBOImplementations;
using BxPPSDALModules;
using BxDALInterfaces;
using BxExtensionModules;
using BxPPSLocalization;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>
    /// This Business Service provides functionality related to SalesOrders.
    /// </summary>
    public class BxPPSBSSalesOrder : BxPPSService
    {
        #region CONSTANTS

        /// <summary>
        /// The ServiceName of this BusinessService.
        /// </summary>
        public const string SERVICE_NAME = "SalesOrder";

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Constructor for the BxPPSBSSalesOrder.
        /// </summary>
        /// <param name="app"></param>
        public BxPPSBSSalesOrder(BxPPSIDICore app)
            : base(app)
        {
            
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        /// <summary>
        /// This service name "SalesOrder".
        /// </summary>
        public override string ServiceName
        {
            // Returns SERVICE_NAME, so a lookup by the constant and one by this property always
            // agree; renaming the constant changes the key under which this service is found.
            get { return SERVICE_NAME; }
        }

        #endregion PROPERTIES
    }
}
