using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;

namespace BxLibCore
{
    /// <summary>Receives the resource managers' notes, e.g. a text asked for that no translation file holds.</summary>
    public interface BxIResourceManagerLogTextHandler
    {
        void LogText(string text);
    }

    /// <summary>
    /// The strings of one string table class (BxPPSLocalization.L, TxLocalization.F, ...), read
    /// from the translation files shipped with the add-on: Languages/&lt;Namespace.Class&gt;.&lt;culture&gt;.txt
    /// beside the assembly that holds the class. A file holds one "Key=Text" per line (lines
    /// starting with # are comments; \n, \t and \\ in a text stand for a line break, a tab and a
    /// backslash). A text is looked up in the file of the user interface culture, then in that of
    /// its parent culture, then in the English file; user customizations (from the translation
    /// customization table) come before all files. A key that no file holds gives the key itself.
    /// </summary>
    public class BxResourceManager : ResourceManager
    {
        public const string FOLDER = "Languages";
        public static readonly CultureInfo FallbackCulture = CultureInfo.GetCultureInfo("en");

        private readonly Type myResourceType;
        private readonly string myDirectory;
        private readonly Dictionary<string, Dictionary<string, string>> myFilesByCulture = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Dictionary<string, string>> myCustomizationsByCulture = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly object myLock = new object();

        public BxResourceManager(Type resourceType)
            : this(resourceType, Path.Combine(AssemblyDirectory(resourceType.Assembly), FOLDER))
        {
        }

        /// <summary>Where the assembly was loaded from (its original place, also when it runs from a shadow copy).</summary>
        private static string AssemblyDirectory(System.Reflection.Assembly assembly)
        {
            string path = assembly.Location;
            try
            {
                Uri codeBase = new Uri(assembly.CodeBase);
                if (codeBase.IsFile) path = codeBase.LocalPath;
            }
            catch (Exception)
            {
            }
            return Path.GetDirectoryName(path);
        }

        public BxResourceManager(Type resourceType, string directory)
        {
            myResourceType = resourceType;
            myDirectory = directory;
            BaseNameField = resourceType.FullName;
            MainAssembly = resourceType.Assembly;
        }

        public BxIResourceManagerLogTextHandler LogTextHandler { get; set; }

        /// <summary>The translation file of a string table class for a culture.</summary>
        public static string TranslationFilePath(string directory, Type resourceType, CultureInfo culture)
        {
            return Path.Combine(directory, resourceType.FullName + "." + culture.Name + ".txt");
        }

        /// <summary>All "Key=Text" entries of a translation file; empty when there is no such file.</summary>
        public static BxDictionary<string, string> ReadTranslationFile(string path)
        {
            BxDictionary<string, string> entries = new BxDictionary<string, string>();
            if (!File.Exists(path)) return entries;
            foreach (string rawLine in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = rawLine.TrimStart();
                if (line.Length == 0 || line[0] == '#') continue;
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                entries[line.Substring(0, eq).Trim()] = Unescape(line.Substring(eq + 1));
            }
            return entries;
        }

        private static string Unescape(string text)
        {
            if (text.IndexOf('\\') < 0) return text;
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char n = text[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private Dictionary<string, string> FileFor(CultureInfo culture)
        {
            lock (myLock)
            {
                Dictionary<string, string> entries;
                if (!myFilesByCulture.TryGetValue(culture.Name, out entries))
                {
                    entries = ReadTranslationFile(TranslationFilePath(myDirectory, myResourceType, culture));
                    myFilesByCulture[culture.Name] = entries;
                }
                return entries;
            }
        }

        /// <summary>The text for key in culture (or its fallbacks); false when no file or customization holds it.</summary>
        public bool TryGetString(string key, CultureInfo culture, out string text)
        {
            text = null;
            if (key == null) return false;
            for (CultureInfo c = culture ?? CultureInfo.CurrentUICulture; ; c = c.Parent)
            {
                Dictionary<string, string> custom;
                if (myCustomizationsByCulture.TryGetValue(c.Name, out custom) && custom.TryGetValue(key, out text)) return true;
                if (c.Name.Length > 0 && FileFor(c).TryGetValue(key, out text)) return true;
                if (c.Equals(CultureInfo.InvariantCulture)) break;
            }
            return FileFor(FallbackCulture).TryGetValue(key, out text);
        }

        public override string GetString(string name, CultureInfo culture)
        {
            string text;
            if (!TryGetString(name, culture, out text))
            {
                if (LogTextHandler != null)
                    LogTextHandler.LogText("Missing translation " + BaseName + "." + name);
                text = name;
            }
            return BxResourceManagerSet.Me.Debugging ? "[" + name + "] " + text : text;
        }

        public override object GetObject(string name, CultureInfo culture)
        {
            return GetString(name, culture);
        }

        /// <summary>
        /// Takes the user's customized texts: by string table (its full class name), then culture,
        /// then key. They replace the files' texts until the manager is made anew.
        /// </summary>
        public void AddUserCustomization(BxDictionary<string, BxDictionary<CultureInfo, BxDictionary<string, string>>> customizations)
        {
            BxDictionary<CultureInfo, BxDictionary<string, string>> mine;
            if (customizations == null || !customizations.TryGetValue(BaseName, out mine)) return;
            lock (myLock)
            {
                foreach (KeyValuePair<CultureInfo, BxDictionary<string, string>> byCulture in mine)
                {
                    Dictionary<string, string> target;
                    if (!myCustomizationsByCulture.TryGetValue(byCulture.Key.Name, out target))
                        myCustomizationsByCulture[byCulture.Key.Name] = target = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, string> entry in byCulture.Value)
                        target[entry.Key] = entry.Value;
                }
            }
        }
    }
}
