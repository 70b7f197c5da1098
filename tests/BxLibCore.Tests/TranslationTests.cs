/*
 * Checks how BxResourceManager finds texts. The generated string tables read the shipped English
 * file. A manager built on a directory reads one key=value file per type and culture, falls back
 * from a specific culture to its neutral one and then to English, and lets user customization
 * override the files. When nothing is found it returns the key itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BxLibCore;
using Xunit;

namespace BxLibCore.Tests
{
    public class TranslationTests
    {
        /// <summary>
        /// Collects the logged lines so the test can count them.
        /// </summary>
        private class Log : BxIResourceManagerLogTextHandler
        {
            public readonly List<string> Lines = new List<string>();
            public void LogText(string text) { Lines.Add(text); }
        }

        [Fact]
        public void StringTableMembersReadTheShippedEnglishFile()
        {
            Assert.Equal("A node with the same identifier already exists", BxPPSLocalization.L.NodeWithSameIdentifierAlreadyExists);
            Assert.Equal("Production order 12, line 3: ", BxPPSLocalization.L.MRPLog_ProdOrderAndLinePrefixFormat(12, 3));
            Assert.Equal("Result has been truncated because it contains more than 500 rows", TxLocalization.F.ResultHasBeenTruncatedBecauseItContainsMoreThanXRowsFormat(500));
        }

        [Fact]
        public void MissingKeyGivesTheKeyAndIsLogged_CultureFileAndCustomizationComeFirst()
        {
            string dir = Path.Combine(Path.GetTempPath(), "bxlng" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Files are named after the full type name and the culture. The escaped \n in a
                // value is read back as a newline.
                File.WriteAllText(Path.Combine(dir, "BxLibCore.Tests.TranslationTests.en.txt"), "# test\nHello=Hello\nBye=Good\\nbye\n");
                File.WriteAllText(Path.Combine(dir, "BxLibCore.Tests.TranslationTests.de.txt"), "Hello=Hallo\n");
                BxResourceManager manager = new BxResourceManager(typeof(TranslationTests), dir);
                Log log = new Log();
                manager.LogTextHandler = log;

                // A missing key returns the key itself and writes exactly one log line.
                Assert.Equal("NoSuchKey", manager.GetString("NoSuchKey", CultureInfo.GetCultureInfo("en-US")));
                Assert.Single(log.Lines);
                Assert.Equal("Hallo", manager.GetString("Hello", CultureInfo.GetCultureInfo("de-AT")));
                Assert.Equal("Good\nbye", manager.GetString("Bye", CultureInfo.GetCultureInfo("de-AT")));

                var custom = new BxDictionary<string, BxDictionary<CultureInfo, BxDictionary<string, string>>>();
                custom.Add(typeof(TranslationTests).FullName, new BxDictionary<CultureInfo, BxDictionary<string, string>>());
                custom[typeof(TranslationTests).FullName].Add(CultureInfo.GetCultureInfo("de"), new BxDictionary<string, string> { { "Hello", "Servus" } });
                manager.AddUserCustomization(custom);
                // The customization for de wins over the de file for de-AT, while en-GB still
                // reads the file.
                Assert.Equal("Servus", manager.GetString("Hello", CultureInfo.GetCultureInfo("de-AT")));
                Assert.Equal("Hello", manager.GetString("Hello", CultureInfo.GetCultureInfo("en-GB")));
            }
            finally
            {
                // Runs even if an assertion fails, so the temporary directory is always removed.
                Directory.Delete(dir, true);
            }
        }
    }
}
