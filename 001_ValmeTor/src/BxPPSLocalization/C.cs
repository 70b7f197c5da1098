// String table BxPPSLocalization.C: each member is the text stored under its own name in the add-on's
// translation file Languages/BxPPSLocalization.C.<culture>.txt (English: BxPPSLocalization.C.en.txt, shipped with
// the add-on), read through BxLibCore.BxResourceManager; the ...Format members fill in their arguments.
using System.Globalization;
using System.Resources;
using BxLibCore;

namespace BxPPSLocalization
{
    public class C
    {
        public static ResourceManager _resourceManager = new BxResourceManager(typeof(C));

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
        public static string ExceptionNoProdOrderLineNorProdOrderFoundForBxID(object arg0) { return FormatText("ExceptionNoProdOrderLineNorProdOrderFoundForBxID", arg0); }
        public static string ExceptionUnhandledResourceType(object arg0) { return FormatText("ExceptionUnhandledResourceType", arg0); }
    }
}
