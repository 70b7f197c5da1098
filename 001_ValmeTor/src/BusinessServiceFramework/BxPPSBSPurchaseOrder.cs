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
    /// This Business Service provides functionality related to PurchaseOrders.
    /// </summary>
    public class BxPPSBSPurchaseOrder : BxPPSService
    {
        #region CONSTANTS

        /// <summary>
        /// The ServiceName of this BusinessService.
        /// </summary>
        public const string SERVICE_NAME = "PurchaseOrder";

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Constructor for the BxPPSBSPurchaseOrder.
        /// </summary>
        /// <param name="app"></param>
        public BxPPSBSPurchaseOrder(BxPPSIDICore app)
            : base(app)
        {
            
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        /// <summary>
        /// This service name "PurchaseOrder".
        /// </summary>
        public override string ServiceName
        {
            // The name returned here is the constant SERVICE_NAME, so code that looks the service
            // up by its constant and by this property always gets the same string.
            get { return SERVICE_NAME; }
        }

        #endregion PROPERTIES
    }
}
