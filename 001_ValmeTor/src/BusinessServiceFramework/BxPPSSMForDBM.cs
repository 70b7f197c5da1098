using BxDALInterfaces;
using BxLib;
using ValmeTor.BusinessServiceFramework.UI;
using ValmeTor.DataAccessObjects;
using BxPPSSolver.Definition;
using BxPPS_BLL;

namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>
    /// Classe che definisce un service manager perchè usa un oggetto CAD alla revision
    /// corrente.
    /// </summary>
    public class BxPPSSMForDBM : BxServiceManager
    {
        public BxPPSSMForDBM(BxApplication app)
            : base(app)
        {
        }

        /// <summary>
        /// Prende e tipizza l'oggetto CAD interno.
        /// </summary>
        protected BxPPSIDICore DICore
        {
            // This casts through object, so an application object of another type fails at run
            // time with an InvalidCastException, not at compile time.
            get { return (BxPPSIDICore)(object) base.App.DIApplication; }
        }

        /// <summary>
        /// Factory per la creazione del ConfigService.
        /// </summary>
        /// <returns></returns>
        protected override BxService ConfigServiceFactory()
        {
            return new BxPPSConfigService(base.App);
        }

        /// <summary>
        /// Apre (e crea se richiesto) il service di configurazione.
        /// </summary>
        public BxPPSConfigService ConfigService
        {
            // OpenService is given the name and a factory. The factory is called only when the
            // manager creates the service, and the result is cast to BxPPSConfigService.
            get { return (BxPPSConfigService) base.OpenService(BxPPSConfigService.cnstServiceName, new ServiceFactory(this.ConfigServiceFactory)); }
        } 

        // --------------------------------------------------------------------

        /// <summary>
        /// Factory for creation of the SBOUtility Service
        /// </summary>
        /// <returns></returns>
        protected virtual BxService BxPPSSBOUtilityFactory()
        {
            // The SBO utility service is built on the typed DI core rather than on the plain
            // application. Override this factory to supply a different implementation.
            return new BxPPSSBOUtility(DICore);
        }

        /// <summary>
        /// Opens (and create if requested) the SBOUtility Service
        /// </summary>
        /// <returns></returns>
        public BxPPSSBOUtility OpenBxPPSSBOUtility()
        {
            // "SBOUTIL" is the key this service is opened under. Reusing the same key for another
            // service would collide with it.
            return (BxPPSSBOUtility)OpenService("SBOUTIL", BxPPSSBOUtilityFactory);
        }

        // --------------------------------------------------------------------

        /// <summary>
        /// Factory per la creazione dell'BxPPSBSBOM
        /// </summary>
        protected virtual BxService BxPPSBSBOMFactory()
        {
            // The BoM service is built on the typed DI core, and this factory is virtual so that
            // derived managers can replace the service.
            return new BxPPSBSBOM(DICore);
        }

        /// <summary>
        /// Apre (e crea se richiesto) il service di gestione della BxPPSBSBOM.
        /// </summary>
        public BxPPSBSBOM OpenBxPPSBSBOM()
        {
            // "BOM" is the key under which the BoM service is opened.
            return (BxPPSBSBOM)OpenService("BOM", BxPPSBSBOMFactory);
        }

		/// <summary>
		/// Factory per la creazione dell'BxPPSBSProductionOrder
		/// </summary>
		protected virtual BxService BxPPSBSProductionOrderFactory()
		{
			return new BxPPSBSProductionOrder(DICore);
		}

		/// <summary>
		/// Apre (e crea se richiesto) il service di gestione della BxPPSBSProductionOrder.
		/// </summary>
		public BxPPSBSProductionOrder OpenBxPPSBSProductionOrder()
		{
			// "ProdOrdr" is the key under which the production order service is opened.
			return (BxPPSBSProductionOrder)OpenService("ProdOrdr", BxPPSBSProductionOrderFactory);
		}

        #region Database Access Services

        /// <summary>
        /// Factory per la creazione del service di accesso al database eventuale
        /// </summary>
        protected override BxService CreateDatabaseManager()
        {
            // Unlike the other factories, this one passes the untyped DIApplication from the base
            // App, not the DICore cast.
            return new BxPPSDatabaseManager(this.App.DIApplication);
        }

        #endregion

        #region User Interface Service

        /// <summary>
        /// Factory per la creazione del service dell'UI manager
        /// </summary>
        protected override BxService CreateUIFactory()
        {
			return null;
        }

        #endregion

        /// <summary>
        /// Method for get the next sequence number in a daatabase indipendent way
        /// </summary>
        /// <returns>The next sequence number to use</returns>
        public virtual string GetNextSequence()
        {
            // A new BLL modules manager lookup is made for each call, using the current connection
            // parameters. The number comes back as a string, not as an int.
            return BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetSequenceService().GetNextNumber();
        }

        /// <summary>
        /// This overload forwards to the three-argument version. The blockSize, first and last
        /// values are the same as for a direct call.
        /// </summary>
        public virtual void GetSequenceBlock(int blockSize, out string firstUsableNumber, out string lastUsableNumber, bool forceStandaloneTransaction)
        {
            GetSequenceBlock(blockSize, out firstUsableNumber, out lastUsableNumber);
        }

        /// <summary>
        /// For example, a block of 5 reserves five consecutive numbers. firstUsableNumber and
        /// lastUsableNumber are both inclusive bounds of that range.
        /// </summary>
        public virtual void GetSequenceBlock(int blockSize, out string firstUsableNumber, out string lastUsableNumber)
        {
            BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetSequenceService().GetBlock(blockSize, out firstUsableNumber, out lastUsableNumber);
        }

		/// <summary>
		/// Method for getting the next sequence number in DBSetup, in a db-independent way
		/// </summary>
		/// <returns>The next sequence number to use in DBSetup</returns>
		public virtual string GetSeqNumForDBSetup()
		{
			// This uses the same sequence service as GetNextSequence, so both methods draw from
			// one shared series.
			return BxPPS_BLL.BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetSequenceService().GetNextNumber();
		}
    }
}
