using System;
using System.Collections.Generic;
using System.IO;

namespace TXTesterLibrary
{
    /// <summary>
    /// Translates values written in a script (in English) into the client's language, so a script
    /// can compare captions and cell texts on a client running in another language. The entries
    /// come from "&lt;Language&gt;.dictionary.txt" in the test XML directory, one "english TAB
    /// translation" pair per line; with no such file, or for a text not listed, the text is kept.
    /// </summary>
    public class TXLanguageDictionary
    {
        private Dictionary<string, string> myEntries = new Dictionary<string, string>();

        public TXLanguageDictionary(string language, string testXMLDirectory)
        {
            string file = Path.Combine(testXMLDirectory ?? "", language + ".dictionary.txt");
            if (!File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] pair = line.Split('\t');
                if (pair.Length >= 2 && pair[0].Length > 0)
                    myEntries[pair[0]] = pair[1];
            }
        }

        public string LanguageTransform(string text)
        {
            string translated;
            if (text != null && myEntries.TryGetValue(text, out translated))
                return translated;
            return text;
        }
    }
}
