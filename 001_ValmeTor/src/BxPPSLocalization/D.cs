// String table BxPPSLocalization.D: each member is the text stored under its own name in the add-on's
// translation file Languages/BxPPSLocalization.D.<culture>.txt (English: BxPPSLocalization.D.en.txt, shipped with
// the add-on), read through BxLibCore.BxResourceManager; the ...Format members fill in their arguments.
using System.Globalization;
using System.Resources;
using BxLibCore;

namespace BxPPSLocalization
{
    public class D
    {
        public static ResourceManager _resourceManager = new BxResourceManager(typeof(D));

        public static ResourceManager ResourceManager
        {
            get { return _resourceManager; }
        }

        private static string GetText(string key)
        {
            return _resourceManager.GetString(key, CultureInfo.CurrentUICulture);
        }

        private static string FormatText(string key, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetText(key), args);
        }
        public static string BXPRESALLOCATION_BXPAlTyp { get { return GetText("BXPRESALLOCATION_BXPAlTyp"); } }
        public static string BXPRESFEAT_BXPResTy { get { return GetText("BXPRESFEAT_BXPResTy"); } }
        public static string BXPSHIFTPLAN { get { return GetText("BXPSHIFTPLAN"); } }
        public static string BXPWORKCENTER_BXPBinLoc { get { return GetText("BXPWORKCENTER_BXPBinLoc"); } }
        public static string VVOperationBreakType_0 { get { return GetText("VVOperationBreakType_0"); } }
        public static string VVOperationBreakType_1 { get { return GetText("VVOperationBreakType_1"); } }
        public static string VVOperationBreakType_2 { get { return GetText("VVOperationBreakType_2"); } }
        public static string VVOperationBreakType_3 { get { return GetText("VVOperationBreakType_3"); } }
        public static string VVOperationBreakType_4 { get { return GetText("VVOperationBreakType_4"); } }
        public static string VVOperationBreakType_5 { get { return GetText("VVOperationBreakType_5"); } }
    }
}
