using System;
using System.Collections.Generic;

namespace BxLib
{
    /// <summary>Base of the application's services, opened by name through the service manager.</summary>
    public abstract class BxService
    {
    }

    public delegate BxService ServiceFactory();

    /// <summary>Holds the application's services; an add-on derives its own manager and creates it in CreateServiceManager.
    /// A service is created by its factory on first use and kept under its name.</summary>
    public class BxServiceManager
    {
        private readonly BxApplication myApplication;
        private readonly Dictionary<string, BxService> myServices = new Dictionary<string, BxService>();

        public BxServiceManager(BxApplication app)
        {
            myApplication = app;
        }

        public BxApplication App { get { return myApplication; } }

        protected BxService OpenService(string name, ServiceFactory factory)
        {
            BxService service;
            lock (myServices)
            {
                if (!myServices.TryGetValue(name, out service))
                {
                    service = factory();
                    myServices[name] = service;
                }
            }
            return service;
        }

        protected virtual BxService ConfigServiceFactory() { return null; }
        protected virtual BxService CreateDatabaseManager() { return new BxDatabaseManager(myApplication.DIApplication); }
        protected virtual BxService CreateUIFactory() { return null; }

        public BxService DatabaseManager
        {
            get { return OpenService("DBManager", CreateDatabaseManager); }
        }

        /// <summary>The add-on's configuration (made by ConfigServiceFactory).</summary>
        public TxConfigService ConfigService
        {
            get { return (TxConfigService)OpenService(TxConfigService.cnstServiceName, ConfigServiceFactory); }
        }

        /// <summary>The formatter of dates and numbers in the company's display settings.</summary>
        public BxSBOValueFormaterService OpenBxSBOValueFormater()
        {
            return (BxSBOValueFormaterService)OpenService("BxSBOValueFormater", () => new BxSBOValueFormaterService(myApplication));
        }

        public BxService UIFactory
        {
            get { return OpenService("UIFactory", CreateUIFactory); }
        }
    }
}
