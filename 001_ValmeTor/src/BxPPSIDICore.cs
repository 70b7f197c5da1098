/*
 * Extends BxIDIApplication into the add-on's application contract, adding access to the service,
 * BLL and DAL module managers, overloads that check database consistency for a BoM tree, one or
 * several production orders or the whole database, and a version flag. It also redeclares three
 * inherited members with new, giving BusinessTransactions the narrower BxPPSBusinessTransactions
 * type.
 */
using System.Collections.Generic;
using BxLib;
using BxLib.BxAddOn;
using BxLib.BxExtensibility;
using ValmeTor.BusinessServiceFramework;
using BxPPSDataSets;
using BxPPSDataSets.DataObjectUtils;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using BxPPSPermissions = ValmeTor.BusinessObjectFramework.BxPPSPermissions;
using TxLocalization;
using BSLib = ValmeTor.BusinessServiceFramework;
using SAPbouiCOM;
using BxPPSBOImplementations;
using BxDALInterfaces;
using BxDALForSBODIAPI;
using SharpFileSysLib;
using BxPPS_BLL;
using BxPPS_DAL;

namespace ValmeTor {
	public partial interface BxPPSIDICore : BxLib.BxIDIApplication {
		// Service Layer
		global::ValmeTor.BusinessServiceFramework.BxPPSServiceManager ServiceManager { get; }
        BxPPS_BLL.BxPPS_BLLModulesManager BLLModulesManager { get; }
        BxPPS_DAL.BxPPS_DALModulesManager DALModulesManager { get; }

		//DB Consistency Validation
		bool EnableAutomatedDBConsistencyValidation { get; set; }
		bool ValidateBoMDBConsistency (string treeCode);
		bool ValidateBoMDBConsistency (string treeCode, bool showErrorFormIfNeeded);
		/// <summary>
		/// The out overload returns the error text to the caller as well as the boolean result.
		/// </summary>
		bool ValidateBoMDBConsistency (string treeCode, bool showErrorFormIfNeeded, out string errors);
		bool ValidateProductionOrdersDBConsistency (int docEntry);
		bool ValidateProductionOrdersDBConsistency (int docEntry, bool showErrorMessageOnError);
		bool ValidateProductionOrdersDBConsistency (List<int> docEntries);
		bool ValidateProductionOrdersDBConsistency (List<int> docEntries, bool showErrorFormOnError);
		bool ValidateDBConsistency ();

		/// <summary>
		/// new hides the inherited member of the same name, so callers holding BxPPSIDICore see
		/// this one while callers holding BxIDIApplication see the base one, and an implementation
		/// may answer the two separately.
		/// </summary>
		new string ShortAddonName { get; }
		new string LongAddonName { get; }
		new BxPPSBusinessTransactions BusinessTransactions { get; }

		bool SBOVersionIs2007OrLater { get; }
	}
}
