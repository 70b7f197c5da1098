/*
 * Declares a delegate with no parameters and a void return, so any method of that shape can be
 * passed as a ShiftChangeConfirmResultCallback; the delegate itself carries no result value back
 * to its caller.
 */
using System.Timers;
using System.Windows.Forms;
using BxLib;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSDataSets;
using BxPPSDataSets.DataObjectUtils;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using BSLib = ValmeTor.BusinessServiceFramework;
using SAPbouiCOM;
using SBO = SAPbouiCOM;
using TxLocalization;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using BxPPSBOImplementations;
using BxDALInterfaces;
using BxDALForSBODIAPI;
using System.Reflection.Emit;
using BxLibCore;
using BxPPS_BLL;
using BxPPS_DAL;
using BxExtensionModules;

namespace ValmeTor.BusinessServiceFramework {
	public delegate void ShiftChangeConfirmResultCallback ();
}
