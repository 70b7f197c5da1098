/*
 * Gives services a data-side view of a UI application. Each member forwards to the wrapped
 * BxApplication, so every value reflects that application's state at the time of the call. The one
 * exception is the current user: it is looked up through the transactions layer by the DI
 * company's user name.
 */
using System;

namespace BxLib
{
    /// <summary>The application as the services see it (data side): its service manager, log and clock.</summary>
    public interface BxIDIApplication
    {
        BxServiceManager ServiceManager { get; }
        string ShortAddonName { get; }
        string LongAddonName { get; }
        bool DBConnectionParamsInitialized { get; }
        BxDALInterfaces.BxDBConnectionParams DBConnectionParams { get; }
        BxDALforSBODIAPI.BxSBODICompany DICompany { get; }
        void DebugWriteLine(string text);
        DateTime GetDateTimeNow();
        /// <summary>The user logged in to the company (OUSR), or null.</summary>
        TxDataSets.TxDataSet.UsersRow GetCurrentUserNew();
    }

    /// <summary>The data-side application of a UI application: hands the services what the UI application holds.</summary>
    public class BxDIApplication : BxIDIApplication
    {
        /// <summary>
        /// The UI application that every member reads from. It is set once in the constructor and
        /// never replaced.
        /// </summary>
        protected readonly BxApplication myUIApplication;

        public BxDIApplication(BxApplication app)
        {
            myUIApplication = app;
        }

        public BxServiceManager ServiceManager { get { return myUIApplication.ServiceManager; } }
        public string ShortAddonName { get { return myUIApplication.ShortAddonName; } }
        public string LongAddonName { get { return myUIApplication.LongAddonName; } }

        public BxDALInterfaces.BxDBConnectionParams DBConnectionParams
        {
            get { return myUIApplication.DBConnectionParams; }
        }

        public BxDALforSBODIAPI.BxSBODICompany DICompany
        {
            get { return myUIApplication.DICompany; }
        }

        /// <summary>
        /// Virtual so a subclass can report connection readiness differently from the UI
        /// application.
        /// </summary>
        public virtual bool DBConnectionParamsInitialized
        {
            get { return myUIApplication.DBConnectionParamsInitialized; }
        }

        public void DebugWriteLine(string text)
        {
            myUIApplication.DebugWriteLine(text);
        }

        public DateTime GetDateTimeNow()
        {
            return myUIApplication.GetDateTimeNow();
        }

        public TxDataSets.TxDataSet.UsersRow GetCurrentUserNew()
        {
            // Builds a new transactions object on each call and searches the users by the
            // logged-in DI user name, using the current connection parameters.
            return new TxBOImplementations.TxBOTransactions().Users_GetByUserName(DBConnectionParams, DICompany._DICompany.UserName);
        }
    }
}
