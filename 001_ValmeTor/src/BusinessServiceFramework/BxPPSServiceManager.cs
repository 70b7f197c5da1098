/*
 * Extends the base service manager with this application's concrete services. It builds the
 * scheduled reallocator and third-party scheduler at construction and supplies the database
 * manager and UI factory through overridden factory methods. It opens the MRP service on demand
 * through the base OpenService and creates the post office and report factory lazily on first
 * access. The App and UIFactory properties hide the base members with casts to the concrete types.
 */
using BxLib;
using ValmeTor.Alerting;
using ValmeTor.DataAccessObjects;
using ValmeTor.UISupport;

namespace ValmeTor.BusinessServiceFramework
{
    public partial class BxPPSServiceManager : BxPPSSMForDBM
    {
        private BxPPSPostOffice myPostOffice;
        protected BxPPSReportFactory myReportFactory;

        /// <summary>
        /// Created once in the constructor. The app passed in must be a ValmeTor, or the cast
        /// throws.
        /// </summary>
        public BXPPSScheduledReallocator ScheduledReallocator { get; private set; }
        public BxPPSThirdPartyScheduler ThirdPartyScheduler { get; private set; }

        public BxPPSServiceManager(BxApplication app) : base(app)
        {
            ScheduledReallocator = new BXPPSScheduledReallocator((ValmeTor) app);
            ThirdPartyScheduler = new BxPPSThirdPartyScheduler((ValmeTor)app);
        }

        protected virtual BxService BxPPSBSMRPFactory() { return(new BxPPSBSMRP(App.BxPPSDIApplication)); }
        /// <summary>
        /// The base opens the service under the "MRP" key using the factory; if an override of
        /// BxPPSBSMRPFactory returns another type, this cast throws InvalidCastException.
        /// </summary>
        public BxPPSBSMRP OpenBxPPSBSMRP()
        {
            return ((BxPPSBSMRP) base.OpenService("MRP", BxPPSBSMRPFactory));
        }

        protected override BxService CreateDatabaseManager()
        {
            return new BxPPSDatabaseManager(App.BxPPSDIApplication);
        }

        protected override BxService CreateUIFactory()
        {
            return new BxPPSUIFactory(App);
        }
        
        /// <summary>
        /// Hides the base App with the concrete type. The cast fails if the app is not a ValmeTor.
        /// </summary>
        public new ValmeTor App
        { get { return( (ValmeTor) base.App); } }

        public new BxPPSUIFactory UIFactory
        { get { return( (BxPPSUIFactory) base.UIFactory); } }

        public BxPPSPostOffice PostOffice
        {
            get
            {
                // Created on first read and then reused for every later read.
                if (myPostOffice == null)
                    myPostOffice = new BxPPSPostOffice(App);

                return (myPostOffice);
            }
        }

        public virtual BxPPSReportFactory ReportFactory
        {
            get
            {
                // The field is protected and the property virtual, so a subclass can set its own
                // factory before first read or replace the getter.
                if (myReportFactory == null)
                    myReportFactory = new BxPPSReportFactory(App);

                return (myReportFactory);
            }
        }
    }
}
