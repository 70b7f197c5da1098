using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace BxLib
{
    /// <summary>
    /// A web browser on a framework form (the ActiveX web browser, ProgID "Shell.Explorer.2"),
    /// as wide as its place and `height` pixels high. ShowHtml writes a page into a file of the
    /// add-on's temporary folder and has the browser load it; "[IMGDIR]" in the page stands for
    /// the add-on's image folder. ExecuteScript runs a script in the loaded page. The browser is
    /// used late bound, as its ActiveX object.
    /// </summary>
    public class BxWebBrowserPane : BxActiveX
    {
        public const string ProgIDWebBrowser = "Shell.Explorer.2";
        public const string ImageDirectoryPlaceholder = "[IMGDIR]";

        private readonly string myPageFile;

        public BxWebBrowserPane(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int height)
            : base(app, parent, layoutConditions, uid, height, ProgIDWebBrowser, true)
        {
            myPageFile = Path.Combine(Path.GetTempPath(), "BxPPS_" + Guid.NewGuid().ToString("N") + "_" + uid + ".html");
        }

        /// <summary>The page shown last (null: none).</summary>
        public string Html { get; private set; }

        /// <summary>The add-on's image folder, as a file URL.</summary>
        protected string ImageDirectoryUrl
        {
            get { return new Uri(BxDALforSBODIAPI.BxUtility.PathGetFullBxImagesDir(App.DICompany._DICompany) + Path.DirectorySeparatorChar).AbsoluteUri.TrimEnd('/'); }
        }

        public void ShowHtml(string html)
        {
            Html = html.Replace(ImageDirectoryPlaceholder, ImageDirectoryUrl);
            File.WriteAllText(myPageFile, Html, Encoding.UTF8);
            Call(Object, "Navigate", new Uri(myPageFile).AbsoluteUri);
        }

        public void ExecuteScript(string script)
        {
            object document = Get(Object, "Document");
            object window = Get(document, "parentWindow");
            Call(window, "execScript", script, "JavaScript");
        }

        /// <summary>Text made safe for the content of an HTML element or attribute.</summary>
        public static string HtmlEncode(string text)
        {
            return System.Net.WebUtility.HtmlEncode(text ?? "");
        }

        private static object Get(object target, string property)
        {
            return target.GetType().InvokeMember(property, BindingFlags.GetProperty, null, target, null);
        }

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().InvokeMember(method, BindingFlags.InvokeMethod, null, target, args);
        }
    }

    /// <summary>A tree on a framework form, shown in a web browser: nested lists of nodes with their images. Render shows it.</summary>
    public class BxTreeViewPane : BxWebBrowserPane
    {
        public BxTreeViewPane(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int height)
            : base(app, parent, layoutConditions, uid, height)
        {
            RootNode = new BxTreeViewPane_Node(null, "", "");
        }

        public BxTreeViewPane_Node RootNode { get; private set; }

        public void Render()
        {
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"><title></title></head><body style=\"font-family:Tahoma;font-size:8pt\">");
            RootNode.AppendHtml(html);
            ShowHtml(html.Append("</body></html>").ToString());
        }
    }

    public class BxTreeViewPane_Node
    {
        private readonly List<BxTreeViewPane_Node> myChildren = new List<BxTreeViewPane_Node>();

        internal BxTreeViewPane_Node(BxTreeViewPane_Node parent, string key, string text)
        {
            Parent = parent;
            Key = key;
            Text = text;
        }

        public BxTreeViewPane_Node Parent { get; private set; }
        public string Key { get; private set; }
        public string Text { get; set; }
        /// <summary>Image file of the node (may use [IMGDIR]); ImageOpen: while its children are shown.</summary>
        public string Image { get; set; }
        public string ImageOpen { get; set; }

        public BxTreeViewPane_Node AddChild(string key, string text)
        {
            BxTreeViewPane_Node child = new BxTreeViewPane_Node(this, key, text);
            myChildren.Add(child);
            return child;
        }

        internal void AppendHtml(StringBuilder html)
        {
            string image = myChildren.Count > 0 && !string.IsNullOrEmpty(ImageOpen) ? ImageOpen : Image;
            html.Append("<li id=\"").Append(BxWebBrowserPane.HtmlEncode(Key)).Append("\">");
            if (!string.IsNullOrEmpty(image))
                html.Append("<img src=\"").Append(BxWebBrowserPane.HtmlEncode(image)).Append("\"> ");
            html.Append(BxWebBrowserPane.HtmlEncode(Text));
            if (myChildren.Count > 0)
            {
                html.Append("<ul>");
                foreach (BxTreeViewPane_Node child in myChildren)
                    child.AppendHtml(html);
                html.Append("</ul>");
            }
            html.Append("</li>");
        }
    }

    /// <summary>
    /// A Flash movie on a framework form, shown in a web browser as the object "flashMovie";
    /// ExecuteFlashAction runs a script on it (flashMovie.GotoFrame(n); ...). The movie file is
    /// looked up in the add-on's image folder.
    /// </summary>
    public class BxFlashComponent : BxWebBrowserPane
    {
        public BxFlashComponent(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int height)
            : base(app, parent, layoutConditions, uid, height)
        {
            FlashBackgroundColor = DocumentBackgroundColor = "#ffffff";
        }

        public string FlashFilename { get; set; }
        public int FlashWidth { get; set; }
        public int FlashHeight { get; set; }
        public string FlashBackgroundColor { get; set; }
        public string DocumentBackgroundColor { get; set; }

        public void Render()
        {
            string movie = HtmlEncode(ImageDirectoryPlaceholder + "/" + FlashFilename);
            ShowHtml("<html><head><title></title></head><body style=\"margin:0;background-color:" + HtmlEncode(DocumentBackgroundColor) + "\">"
                + "<object id=\"flashMovie\" classid=\"clsid:D27CDB6E-AE6D-11cf-96B8-444553540000\" width=\"" + FlashWidth + "\" height=\"" + FlashHeight + "\">"
                + "<param name=\"movie\" value=\"" + movie + "\"><param name=\"bgcolor\" value=\"" + HtmlEncode(FlashBackgroundColor) + "\">"
                + "<param name=\"allowScriptAccess\" value=\"always\"></object></body></html>");
        }

        public void ExecuteFlashAction(string script)
        {
            ExecuteScript(script);
        }
    }
}
