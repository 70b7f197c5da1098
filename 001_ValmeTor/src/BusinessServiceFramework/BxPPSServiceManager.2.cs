using System.Timers;
using System.Windows.Forms;
using BxLib;
using BxLib.BxAddOn;
using BxLib.BxExtensibility;
using BxLib.BxPP;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSDataSets;
using BxPPSDataSets.DataObjectUtils;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using BxXtensiblePropertyLib;
using BxXtensiblePropertyLib.Utilities;
using BSLib = ValmeTor.BusinessServiceFramework;
using SAPbouiCOM;
using SBO = SAPbouiCOM;
using BxPPSPermissions = ValmeTor.BusinessObjectFramework.BxPPSPermissions;
using TxLocalization;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSBOImplementations;
using BxDALInterfaces;
using BxDALForSBODIAPI;
using SharpFileSysLib;
using System.Reflection.Emit;
using BxPPS.BG;
using ICSharpCode.SharpZipLib.Zip;
using BxLibCore;
using BxPPS_BLL;
using BxPPS_DAL;
using BxPPS.BO.Events;
using ExtendedAlgorithmUtils;
using BxExtensionModules;

namespace ValmeTor.BusinessServiceFramework {
	/// <summary>
	/// Callback with no arguments and no result. Only the fact that it is called carries
	/// information.
	/// </summary>
	public delegate void ShiftChangeConfirmResultCallback ();
}
