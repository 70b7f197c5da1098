// The FlexProd monitor: a control that shows the production monitor page of a server, read as
// text (Mono's browser control cannot be had here), and lets the user open it in a browser.
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace BxPPSFlexProdMonitor
{
    public class BxPPSFlexProdMonitorControl : UserControl
    {
        private readonly LinkLabel myLink = new LinkLabel();
        private readonly TextBox myContent = new TextBox();
        private string myServerURL;

        public BxPPSFlexProdMonitorControl()
        {
            myLink.Dock = DockStyle.Top;
            myLink.LinkClicked += (s, e) => { if (!string.IsNullOrEmpty(myServerURL)) System.Diagnostics.Process.Start(myServerURL); };
            myContent.Dock = DockStyle.Fill;
            myContent.Multiline = true;
            myContent.ReadOnly = true;
            myContent.ScrollBars = ScrollBars.Both;
            Controls.Add(myContent);
            Controls.Add(myLink);
        }

        /// <summary>The monitor page's address; the page is read again when the control is shown or the address changes.</summary>
        public string ServerURL
        {
            get { return myServerURL; }
            set
            {
                myServerURL = value;
                myLink.Text = value;
                if (IsHandleCreated && !DesignMode) Reload();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!DesignMode) Reload();
        }

        private void Reload()
        {
            if (string.IsNullOrEmpty(myServerURL)) { myContent.Text = ""; return; }
            WebClient client = new WebClient();
            client.DownloadStringCompleted += (s, e) =>
            {
                if (IsDisposed) return;
                myContent.Text = e.Error != null ? e.Error.Message : e.Result;
                client.Dispose();
            };
            client.DownloadStringAsync(new Uri(myServerURL));
        }
    }
}
