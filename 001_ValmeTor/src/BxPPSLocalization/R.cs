// String table BxPPSLocalization.R: each member is the text stored under its own name in the add-on's
// translation file Languages/BxPPSLocalization.R.<culture>.txt (English: BxPPSLocalization.R.en.txt, shipped with
// the add-on), read through BxLibCore.BxResourceManager; the ...Format members fill in their arguments.
using System.Globalization;
using System.Resources;
using BxLibCore;

namespace BxPPSLocalization
{
    public class R
    {
        public static ResourceManager _resourceManager = new BxResourceManager(typeof(R));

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
    }
}
