// Stand-in for the Internet Explorer web browser ActiveX control (interop SHDocVw, ProgID
// "Shell.Explorer.2"), a native renderer that cannot run here. It loads the page it is sent to
// (a local file or a file: URL) and keeps its text and title; scripts sent to the page
// (Document.parentWindow.execScript) are kept in order instead of being run. A host that creates
// ActiveX items by ProgID finds the class by its ProgId attribute; its objects are used in place
// from the add-on's process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace SHDocVw
{
    [ProgId("Shell.Explorer.2")]
    public class WebBrowser : MarshalByRefObject
    {
        private readonly HTMLDocument myDocument = new HTMLDocument();

        public override object InitializeLifetimeService() { return null; }

        public string LocationURL { get; private set; }
        /// <summary>The page's title.</summary>
        public string LocationName { get { return myDocument.title; } }
        public HTMLDocument Document { get { return myDocument; } }

        public void Navigate(string URL)
        {
            LocationURL = URL;
            string path = URL.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(URL).LocalPath : URL;
            myDocument.Load(File.Exists(path) ? File.ReadAllText(path) : "");
        }
    }

    public class HTMLDocument : MarshalByRefObject
    {
        private readonly HTMLWindow myWindow = new HTMLWindow();

        public override object InitializeLifetimeService() { return null; }

        public string body { get; private set; }
        public string title { get; set; }
        public HTMLWindow parentWindow { get { return myWindow; } }

        internal void Load(string html)
        {
            body = html;
            Match m = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            title = m.Success ? m.Groups[1].Value : "";
            myWindow.ExecutedScripts.Clear();
        }
    }

    public class HTMLWindow : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }

        /// <summary>The scripts sent to the page since it was loaded.</summary>
        public List<string> ExecutedScripts { get; } = new List<string>();

        public object execScript(string code, string language)
        {
            ExecutedScripts.Add(code);
            return null;
        }
    }
}
