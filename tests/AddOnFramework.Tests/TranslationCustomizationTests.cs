/*
 * Round-trips user translation customizations. The module's table is filled with the English texts
 * of TxLocalization.F, a CSV file is imported, and everything is exported and read back by a
 * second module. The manager's customizations are then added to a resource manager, which must
 * return the manager's text and leave a key customized only for another user at its original text.
 */
using System;
using System.Globalization;
using System.IO;
using BxExtensionModules.TxTranslationCustomizationModule;
using BxLibCore;
using Xunit;

namespace AddOnFramework.Tests
{
    public class TranslationCustomizationTests
    {
        /// <summary>
        /// An application with nothing overridden and never connected, for the module's application
        /// argument.
        /// </summary>
        private class NoClient : BxLib.BxApplication
        {
        }

        [Fact]
        public void ImportedCustomizationReachesTheStringTableForItsUserOnly()
        {
            // Each run works in a temporary folder of its own, which the finally block deletes.
            string dir = Path.Combine(Path.GetTempPath(), "trcust-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var module = new TxTranslationCustomizationModule(new NoClient(), Path.Combine(dir, "table.csv"));
                string binDir = AppDomain.CurrentDomain.BaseDirectory;
                CultureInfo en = CultureInfo.GetCultureInfo("en");
                module.InsertOrUpdateAllRowsForFileAndCulture(binDir, typeof(TxLocalization.F), en);

                string import = Path.Combine(dir, "import.csv");
                // Fields are separated by semicolons and quoted, and a doubled quote inside a
                // field stands for one quote, which the first assertion expects back; only the
                // third line belongs to user manager.
                File.WriteAllText(import,
                    "StringTable;Culture;Key;UserCode;OriginalText;Text\n" +
                    "\"TxLocalization.F\";\"en\";\"BXLicenseAdministration\";\"\";\"BX license administration\";\"Licences (company)\"\n" +
                    "\"TxLocalization.F\";\"en\";\"BXLicenseAdministration\";\"manager\";\"BX license administration\";\"My \"\"licences\"\"\"\n" +
                    "\"TxLocalization.F\";\"en\";\"CSVFileExtension\";\"other\";\"CSV files (*.csv)|*.csv\";\"Other user's text\"\n");
                module.ImportAllFromCSV(import);
                string export = Path.Combine(dir, "export.csv");
                module.ExportAllToCSV(export);
                var reread = new TxTranslationCustomizationModule(new NoClient(), export);

                var strings = new BxResourceManager(typeof(TxLocalization.F), Path.Combine(binDir, BxResourceManager.FOLDER));
                strings.AddUserCustomization(reread.LoadCustomizedTranslations("manager", true));

                Assert.Equal("My \"licences\"", strings.GetString("BXLicenseAdministration", en));
                Assert.Equal("CSV files (*.csv)|*.csv", strings.GetString("CSVFileExtension", en));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
