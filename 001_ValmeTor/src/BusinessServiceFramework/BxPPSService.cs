using System.Windows.Forms;
using BxDALInterfaces;
using BxLib;
using ValmeTor.ApplicationDevelopmentFramework.SBOForms;
using ValmeTor.BusinessOperations.BillOfMaterialsCustomizations;
using SAPbobsCOM;
using TxLocalization;
using ValmeTor.BusinessServiceFramework.UI;
using ValmeTor.DataAccessObjects;

namespace ValmeTor.BusinessServiceFramework
{
    /// <summary>
    /// Classe generica per la implementazione di un service dell'applicazione
    /// </summary>
    public abstract class BxPPSService : BxService
    {
        /// <summary>
        /// This is set only by the constructor. Derived services reach the DI core through App and
        /// the service manager through ServiceManager.
        /// </summary>
        private BxPPSIDICore myApp;

        /// <summary>
        /// Nome descrittivo dl service.
        /// Utilizzato per registrare e aprire il servizio.
        /// </summary>
        public abstract string ServiceName { get; }

        /// <summary>
        /// Riferimento all'applicazione principale.
        /// </summary>
        public BxPPSIDICore App
        {
            get
            {
                return this.myApp;
            }
        }

        /// <summary>
        /// Mandatory costructor: prende l'istanza dell'applicazione principale per effettuarle accessibile nelle classi derivate.
        /// </summary>
        /// <param name="app"></param>
        protected BxPPSService(BxPPSIDICore app)
        {
            this.myApp = app;
        }

        /// <summary>
        /// Riferimento al SM inizializzato con tipo specifico alla revisione corrente.
        /// </summary>
        public BxPPSSMForDBM ServiceManager
        {
            // The service manager is taken from the application on every access and is not cached
            // here, so it always matches what App currently returns.
            get { return this.App.ServiceManager; }
        }
    }
}
