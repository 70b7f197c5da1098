// Stands in for the maker's licence server (the store that says which licences a company bought and
// which user each one is assigned to). That server cannot be had, so this store holds no licence and
// refuses every request: no setting, date, debugger flag or start changes that.
using System;
using System.Collections.Generic;

namespace BxExtensionModules.TxLicensingModule
{
    public class TxLicenseStore
    {
        /// <summary>Whether the licence is assigned to the user in the company. Always false: no licence is held.</summary>
        public bool IsLicenseAssigned(string company, string userCode, string licenseCode)
        {
            return false;
        }

        /// <summary>The licences assigned to the user in the company: none.</summary>
        public IList<string> GetAssignedLicenses(string company, string userCode)
        {
            return new List<string>();
        }

        /// <summary>Asks the store to assign a licence; the store has none to give and refuses.</summary>
        public bool AssignLicense(string company, string userCode, string licenseCode, out string refusal)
        {
            refusal = "No license '" + licenseCode + "' is available for company '" + company + "'.";
            return false;
        }
    }
}
