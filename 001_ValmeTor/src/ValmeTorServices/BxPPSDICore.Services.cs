using BxLib;
using ValmeTor.BusinessServiceFramework;

namespace ValmeTor
{
    public partial interface BxPPSIDICore
    {
        /// <summary>The MRP business service of the application.</summary>
        BxPPSBSMRP BSMRP();

        /// <summary>Whether the database setup installs foreign keys for the data set's relations.</summary>
        bool MustInstallForeignKeys { get; }
    }

    public partial class BxPPSDICore
    {
        public BxPPSBSMRP BSMRP()
        {
            return ServiceManager.OpenBxPPSBSMRP();
        }

        public bool MustInstallForeignKeys
        {
            get { return BxDatabaseManager.CheckReferentialIntegrityEnabled; }
        }

        /// <summary>Shows an error report to the user: its title and, below it, the text.</summary>
        protected void _ErrorMessageForm(string title, string text)
        {
            myUIApplication.MessageBox(title + "\r\n\r\n" + text);
        }
    }
}
