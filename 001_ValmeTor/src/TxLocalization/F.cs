// String table TxLocalization.F: each member is the text stored under its own name in the add-on's
// translation file Languages/TxLocalization.F.<culture>.txt (English: TxLocalization.F.en.txt, shipped with
// the add-on), read through BxLibCore.BxResourceManager; the ...Format members fill in their arguments.
using System.Globalization;
using System.Resources;
using BxLibCore;

namespace TxLocalization
{
    /// <summary>
    /// Each member looks its text up again on every access, by a key written as a literal that
    /// equals the member's name.
    /// </summary>
    public class F
    {
        /// <summary>
        /// Public and writable; GetText reads it on each call, so whatever is assigned here serves
        /// every later lookup of F.
        /// </summary>
        public static ResourceManager _resourceManager = new BxResourceManager(typeof(F));

        public static ResourceManager ResourceManager
        {
            get { return _resourceManager; }
        }

        private static string GetText(string key)
        {
            // Uses the UI culture current at call time, so switching it changes the language of
            // the next text read.
            return _resourceManager.GetString(key, CultureInfo.CurrentUICulture);
        }

        private static string FormatText(string key, params object[] args)
        {
            // Arguments are formatted with CurrentCulture while the text comes from
            // CurrentUICulture; a stored text whose placeholders exceed the arguments given makes
            // string.Format throw FormatException.
            return string.Format(CultureInfo.CurrentCulture, GetText(key), args);
        }
        public static string BXLicenseAdministration { get { return GetText("BXLicenseAdministration"); } }
        public static string ChangeDebugMode { get { return GetText("ChangeDebugMode"); } }
        public static string CSVFileExtension { get { return GetText("CSVFileExtension"); } }
        /// <summary>
        /// Two arguments fill {0} and {1} of the stored text, in the order passed.
        /// </summary>
        public static string DragRelateEventForDARIDWithDroppedElementFormat(object arg0, object arg1) { return FormatText("DragRelateEventForDARIDWithDroppedElementFormat", arg0, arg1); }
        public static string ExportTranslationCustomizationTableToCSV { get { return GetText("ExportTranslationCustomizationTableToCSV"); } }
        public static string FunctionOnlyAvailableForSuperUsers { get { return GetText("FunctionOnlyAvailableForSuperUsers"); } }
        public static string ImportTranslationCustomizationFromCSV { get { return GetText("ImportTranslationCustomizationFromCSV"); } }
        public static string MNU_LanguageDictionary { get { return GetText("MNU_LanguageDictionary"); } }
        public static string MNU_ReloadLanguageTranslationFile { get { return GetText("MNU_ReloadLanguageTranslationFile"); } }
        public static string MNU_TranslateUTUDFVVDescriptions { get { return GetText("MNU_TranslateUTUDFVVDescriptions"); } }
        /// <summary>
        /// The single argument fills {0}; a number passed here is converted with CurrentCulture
        /// when the text is built.
        /// </summary>
        public static string ResultHasBeenTruncatedBecauseItContainsMoreThanXRowsFormat(object arg0) { return FormatText("ResultHasBeenTruncatedBecauseItContainsMoreThanXRowsFormat", arg0); }
        public static string ThisOptionIsOnlyAvailableInOKMode { get { return GetText("ThisOptionIsOnlyAvailableInOKMode"); } }
        public static string TranslationCustomization { get { return GetText("TranslationCustomization"); } }
        public static string TranslationDebugModeSwitchedFormat(object arg0) { return FormatText("TranslationDebugModeSwitchedFormat", arg0); }
        public static string TranslationFilesReloadedFormat(object arg0) { return FormatText("TranslationFilesReloadedFormat", arg0); }
        /// <summary>
        /// Like every ...Format member, this only returns the filled text; showing it is left to
        /// the caller.
        /// </summary>
        public static string TranslationFinishedSuccessfullyRestartBxAddOnToApplyChangesFormat(object arg0) { return FormatText("TranslationFinishedSuccessfullyRestartBxAddOnToApplyChangesFormat", arg0); }
    }
}
