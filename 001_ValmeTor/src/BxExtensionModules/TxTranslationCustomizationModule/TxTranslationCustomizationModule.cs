/*
 * Keeps translation-customization rows in one semicolon-separated CSV file and turns them into
 * lookup tables of customized texts. Every operation reads the whole file into a dictionary keyed
 * by RowKey (string table, culture, key, user). Writing operations change that dictionary and
 * rewrite the whole file, and no rows are cached between calls.
 * InsertOrUpdateAllRowsForFileAndCulture merges shipped translation files in. UpdateRows and
 * ImportAllFromCSV replace rows. LoadCustomizedTranslations keeps only rows whose text differs
 * from the shipped one. Exports use the table file's own format, so an export can be imported into
 * another company.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BxLib;
using BxLibCore;

namespace BxExtensionModules.TxTranslationCustomizationModule
{
    /// <summary>
    /// The translation-customization table: for every string table, culture and key the shipped text and
    /// the text the company (or one user) uses instead. It is kept in the add-on's language folder
    /// (Languages/TranslationCustomization.csv) and exchanged with other companies as CSV.
    /// </summary>
    public class TxTranslationCustomizationModule
    {
        public const string TABLE_FILE_NAME = "TranslationCustomization.csv";
        /// <summary>
        /// Column order of the file. WriteCsv writes fields in this order, and ReadCsv reads them
        /// by position and needs at least this many per row.
        /// </summary>
        private static readonly string[] COLUMNS = { "StringTable", "Culture", "Key", "UserCode", "OriginalText", "Text" };

        public class Row
        {
            public string StringTable;
            public string Culture;
            public string Key;
            /// <summary>
            /// Empty for company rows; a user code makes the row that user's own.
            /// </summary>
            public string UserCode = "";
            public string OriginalText;
            public string Text;

            /// <summary>
            /// Rows equal in all four fields share a key, so in every dictionary built here the
            /// later one replaces the earlier.
            /// </summary>
            public string RowKey { get { return StringTable + "\u0001" + Culture + "\u0001" + Key + "\u0001" + UserCode; } }
        }

        private readonly BxApplication myApplication;
        private readonly string myTableFile;

        /// <summary>
        /// Default table path: the language folder named by BxResourceManager.FOLDER, beside this
        /// assembly.
        /// </summary>
        public TxTranslationCustomizationModule(BxApplication app)
            : this(app, Path.Combine(Path.Combine(Path.GetDirectoryName(typeof(TxTranslationCustomizationModule).Assembly.Location), BxResourceManager.FOLDER), TABLE_FILE_NAME))
        {
        }

        public TxTranslationCustomizationModule(BxApplication app, string tableFile)
        {
            myApplication = app;
            myTableFile = tableFile;
        }

        public string TableFile { get { return myTableFile; } }

        /// <summary>Copies the shipped texts of a string table for a culture into the table: new keys are added, the shipped text of known keys is updated, customized texts stay.</summary>
        public void InsertOrUpdateAllRowsForFileAndCulture(string directory, Type stringTable, CultureInfo culture)
        {
            string path = BxResourceManager.TranslationFilePath(Path.Combine(directory, BxResourceManager.FOLDER), stringTable, culture);
            BxDictionary<string, string> shipped = BxResourceManager.ReadTranslationFile(path);
            Dictionary<string, Row> rows = LoadTable();
            foreach (KeyValuePair<string, string> entry in shipped)
            {
                // New rows start with Text equal to the shipped text, so they count as
                // uncustomized. Their UserCode is empty, so they are company rows.
                Row row = new Row { StringTable = stringTable.FullName, Culture = culture.Name, Key = entry.Key, OriginalText = entry.Value, Text = entry.Value };
                Row existing;
                // Only the company row can match, because the new row's user is empty. Users' own
                // rows keep their old OriginalText.
                if (rows.TryGetValue(row.RowKey, out existing))
                {
                    // A text still equal to the old shipped text was never customized, so it
                    // follows the new one. Example: shipped Save becomes Store; Text Save becomes
                    // Store, Text Keep stays Keep, and both get OriginalText Store.
                    if (existing.Text == existing.OriginalText)
                        existing.Text = entry.Value;
                    existing.OriginalText = entry.Value;
                }
                else
                    rows.Add(row.RowKey, row);
            }
            SaveTable(rows.Values);
        }

        /// <summary>
        /// The customized texts (those that differ from the shipped text) by string table full name, culture and key:
        /// the user's own rows, and the company's rows (no user) too when withCompanyRows is set; a user's row wins.
        /// </summary>
        public BxDictionary<string, BxDictionary<CultureInfo, BxDictionary<string, string>>> LoadCustomizedTranslations(string userCode, bool withCompanyRows)
        {
            BxDictionary<string, BxDictionary<CultureInfo, BxDictionary<string, string>>> result = new BxDictionary<string, BxDictionary<CultureInfo, BxDictionary<string, string>>>();
            List<Row> rows = new List<Row>(LoadTable().Values);
            rows.Sort((a, b) => a.UserCode.Length.CompareTo(b.UserCode.Length)); // company rows first, the user's rows override them
            foreach (Row row in rows)
            {
                // Uncustomized rows are skipped, so a user row equal to the shipped text does not
                // override a customized company row. Example: company A to B plus user A to A
                // yields B.
                if (row.Text == row.OriginalText)
                    continue;
                // Rows of other users are left out. With userCode "" and withCompanyRows false,
                // company rows still pass, because their UserCode equals userCode.
                if (!(row.UserCode == userCode || (withCompanyRows && row.UserCode == "")))
                    continue;
                BxDictionary<CultureInfo, BxDictionary<string, string>> cultures;
                if (!result.TryGetValue(row.StringTable, out cultures))
                    result[row.StringTable] = cultures = new BxDictionary<CultureInfo, BxDictionary<string, string>>();
                // Throws for a culture name in the file that the framework does not know.
                CultureInfo culture = CultureInfo.GetCultureInfo(row.Culture);
                BxDictionary<string, string> texts;
                if (!cultures.TryGetValue(culture, out texts))
                    cultures[culture] = texts = new BxDictionary<string, string>();
                texts[row.Key] = row.Text;
            }
            return result;
        }

        public List<Row> GetAllRows()
        {
            return new List<Row>(LoadTable().Values);
        }

        /// <summary>Changes the text of rows (from the customization form).</summary>
        public void UpdateRows(IEnumerable<Row> changed)
        {
            Dictionary<string, Row> rows = LoadTable();
            foreach (Row row in changed)
                rows[row.RowKey] = row;
            SaveTable(rows.Values);
        }

        public void ExportAllToCSV(string fileName)
        {
            WriteCsv(fileName, LoadTable().Values);
            myApplication.ShowGreenText(fileName);
        }

        /// <summary>Reads rows from a CSV written by ExportAllToCSV; rows with the same table, culture, key and user are replaced.</summary>
        public void ImportAllFromCSV(string fileName)
        {
            UpdateRows(ReadCsv(fileName).Values);
        }

        private Dictionary<string, Row> LoadTable()
        {
            // A missing file reads as an empty table; the first save creates it.
            return File.Exists(myTableFile) ? ReadCsv(myTableFile) : new Dictionary<string, Row>();
        }

        private void SaveTable(IEnumerable<Row> rows)
        {
            // The folder is created first because File.WriteAllText does not create directories.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(myTableFile)));
            WriteCsv(myTableFile, rows);
        }

        private static void WriteCsv(string fileName, IEnumerable<Row> rows)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join(";", COLUMNS));
            foreach (Row row in rows)
                sb.AppendLine(string.Join(";", new[] { row.StringTable, row.Culture, row.Key, row.UserCode, row.OriginalText, row.Text }.Select(Quote)));
            // Encoding.UTF8 writes a byte-order mark, and ReadCsv reads with the same encoding,
            // which skips it.
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
        }

        private static string Quote(string value)
        {
            // Every field is quoted and inner quotes are doubled, so semicolons and line breaks
            // inside texts survive. Example: a"b is written as "a""b".
            return "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
        }

        private static Dictionary<string, Row> ReadCsv(string fileName)
        {
            Dictionary<string, Row> rows = new Dictionary<string, Row>();
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            string text = File.ReadAllText(fileName, Encoding.UTF8);
            bool quoted = false, header = true;
            // Runs one position past the end, which is treated as a newline, so a last row without
            // a line break is still stored.
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\n';
                if (quoted)
                {
                    // Inside quotes, a doubled quote becomes one literal quote, and semicolons and
                    // newlines are kept as text.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else field.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ';') { fields.Add(field.ToString()); field.Length = 0; }
                else if (c == '\n')
                {
                    fields.Add(field.ToString()); field.Length = 0;
                    // The first line is the header and is skipped whatever it holds. Fields beyond
                    // the sixth are ignored.
                    if (!header && fields.Count >= COLUMNS.Length)
                    {
                        Row row = new Row { StringTable = fields[0], Culture = fields[1], Key = fields[2], UserCode = fields[3], OriginalText = fields[4], Text = fields[5] };
                        // A later line with the same key replaces an earlier one.
                        rows[row.RowKey] = row;
                    }
                    else if (!header && !(fields.Count == 1 && fields[0] == ""))
                        throw new FormatException(fileName + ": a row needs " + COLUMNS.Length + " fields: " + string.Join(";", fields));
                    header = false;
                    fields.Clear();
                }
                else if (c != '\r') field.Append(c);
            }
            return rows;
        }
    }
}
