// String table TxLocalization.T: each member is the text stored under its own name in the add-on's
// translation file Languages/TxLocalization.T.<culture>.txt (English: TxLocalization.T.en.txt, shipped with
// the add-on), read through BxLibCore.BxResourceManager; the ...Format members fill in their arguments.
using System.Globalization;
using System.Resources;
using BxLibCore;

namespace TxLocalization
{
    public class T
    {
        public static ResourceManager _resourceManager = new BxResourceManager(typeof(T));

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
