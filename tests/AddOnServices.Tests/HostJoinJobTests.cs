/*
 * Starts the stub client host under mono with the add-on loaded, on a free loopback port written
 * into a temporary copy of the settings file. It then connects this test process as a second UI
 * API client and waits until the add-on has built its menus and its start-up message boxes have
 * stopped appearing. Meanwhile the host's output is watched and each message box is clicked on its
 * button 1 through standard input. HostJoinJobTests takes the connected Application from this
 * fixture and drives menus and the message board, polling through Wait.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using BXSRFTools;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// The client stand-in on a port of its own with the add-on started in it, as a person starts it; the
    /// company database is the one of the settings in use (SBO_SETTINGS). Message boxes are answered with
    /// their first button. The test process is a second client of the same UI API.
    /// </summary>
    public sealed class HostWithAddOn : IDisposable
    {
        public const string ConnectionString = "0030002C0030002C00530041005000420044005F00440061007400650076002C0050004C006F006D0056004900490056";
        private readonly Process myHost;
        private readonly string mySettings;
        public readonly SAPbouiCOM.Application App;

        public HostWithAddOn()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Five directories above the test output directory is taken as the repository root,
            // and the host and add-on executables are located from it below.
            string repo = Path.GetFullPath(Path.Combine(dir, "../../../../.."));
            // Port 0 lets the system choose a free loopback port; the listener stops at once so
            // the host can bind that port.
            var free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string original = Environment.GetEnvironmentVariable("SBO_SETTINGS");
            // An unset or empty SBO_SETTINGS falls back to the settings file beside the test
            // binaries.
            if (string.IsNullOrEmpty(original)) original = Path.Combine(dir, "SAPBusinessOne.settings.xml");
            mySettings = Path.Combine(Path.GetTempPath(), "sbo-hostjoin-" + Guid.NewGuid().ToString("N") + ".xml");
            // Only the digits of each uiApi element's port attribute change, because ${1} writes
            // back the captured prefix: port="1234" becomes port="54321" when 54321 was chosen.
            File.WriteAllText(mySettings, Regex.Replace(File.ReadAllText(original), "(<uiApi [^>]*port=\")\\d+", "${1}" + port));

            string host = Path.Combine(repo, "stubs/SAPBusinessOne/bin/Debug/net48/SAPBusinessOne.exe");
            string addOn = Path.Combine(repo, "001_ValmeTor/bin/Debug/net48/BxPPSAddOn.exe");
            var psi = new ProcessStartInfo("mono", "\"" + host + "\" --addon \"" + addOn + "\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(host)
            };
            psi.EnvironmentVariables["SBO_SETTINGS"] = mySettings;
            myHost = Process.Start(psi);
            myHost.OutputDataReceived += (s, e) =>
            {
                // Data is null when the output stream ends, and Match.Empty is not a success, so
                // no click is sent then.
                Match box = e.Data == null ? Match.Empty : Regex.Match(e.Data, @"message box (F_\d+): .*answer with");
                // The lock keeps these writes from interleaving with the quit that Dispose sends
                // on the same input.
                if (box.Success) lock (myHost) myHost.StandardInput.WriteLine("click " + box.Groups[1].Value + " 1");
            };
            myHost.BeginOutputReadLine();

            // The UI API client reads the host's port from the settings when it connects; the other tests keep theirs.
            string before = Environment.GetEnvironmentVariable("SBO_SETTINGS");
            // The temporary settings are visible only while connecting; the finally restores the
            // previous value even if the connection times out.
            Environment.SetEnvironmentVariable("SBO_SETTINGS", mySettings);
            var api = new SAPbouiCOM.SboGuiApiClass();
            // Connect throws until the host listens, so it is retried every 200 ms for up to 60
            // seconds.
            try { Wait(() => { try { api.Connect(ConnectionString); return true; } catch (Exception) { return false; } }, 60, "client stand-in did not start"); }
            finally { Environment.SetEnvironmentVariable("SBO_SETTINGS", before); }
            App = api.GetApplication(-1);
            Wait(() => App.Menus.Exists("BXPPSShtD"), 300, "the add-on built no menus");
            // the add-on's start-up boxes (answered above) come one after another: until none came for a while
            DateTime quiet = DateTime.Now;
            // Any moment with more than one form open restarts the quiet clock, so this passes
            // only after 5 seconds with just the main form; boxes at 2 s and 6 s would end it no
            // sooner than 11 s.
            Wait(() => { if (App.Forms.Count > 1) quiet = DateTime.Now; return DateTime.Now - quiet > TimeSpan.FromSeconds(5); }, 120, "start-up boxes not answered");
        }

        public static void Wait(Func<bool> done, int seconds, string failure)
        {
            // The condition is checked before the deadline, so a condition already true returns at
            // once, and the last check can fall up to 200 ms after the deadline.
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(200))
                if (DateTime.Now > end) throw new TimeoutException(failure);
        }

        public void Dispose()
        {
            // Errors from a host that has already exited are swallowed so the settings copy is
            // still deleted.
            try { lock (myHost) myHost.StandardInput.WriteLine("quit"); if (!myHost.WaitForExit(15000)) myHost.Kill(); } catch (Exception) { }
            File.Delete(mySettings);
        }
    }

    /// <summary>Triggers of the jobs joined to their handlers in the running client: menus, forms extended on load, message board.</summary>
    public class HostJoinJobTests : IClassFixture<HostWithAddOn>
    {
        private readonly SAPbouiCOM.Application myApp;

        public HostJoinJobTests(HostWithAddOn host) { myApp = host.App; }

        [Fact]
        public void LicensedMenuAnswersWithTheLicenceMessageAndProductionOrderGetsTheAddOnsItemsOnLoad()
        {
            var status = new List<string>();
            myApp.StatusBarEvent += (text, type) => { lock (status) status.Add(type + " " + text); };
            // The form count is recorded so the licence refusal can be shown to open no form.
            int forms = myApp.Forms.Count;
            myApp.ActivateMenuItem("BXPPSShtD");
            string licence = "smt_Error " + BxPPSLocalization.L.ThisBXFunctionIsNotLicensedNoLicenseIsAs;
            HostWithAddOn.Wait(() => { lock (status) return status.Contains(licence); }, 30, "no licence message");
            Assert.Equal(forms, myApp.Forms.Count);

            myApp.ActivateMenuItem("4369");
            SAPbouiCOM.Form order = myApp.Forms.ActiveForm;
            Assert.Equal("65211", order.TypeEx);
            // The extension happens on the form's load event, so its item is polled for rather
            // than read at once.
            HostWithAddOn.Wait(() => order.Items.Count > 0 && Enumerable.Range(0, order.Items.Count).Any(i => order.Items.Item(i).UniqueID == "BXALERR"), 30, "production order not extended");
            Assert.Contains("BXALWAR", Enumerable.Range(0, order.Items.Count).Select(i => order.Items.Item(i).UniqueID));
            // Any error message other than the licence refusal fails the test.
            lock (status) Assert.DoesNotContain(status, s => s.StartsWith("smt_Error") && s != licence);
        }

        [Fact]
        public void MessageBoardCommandReachesItsHandlerAndIsAnswered()
        {
            var board = new BXMessageBoard(myApp);
            string product = "NOBOM" + Guid.NewGuid().ToString("N").Substring(0, 8);
            board.SendMessage(new BXBoardMessage(ValmeTor.ValmeTor.MSGCODE_BOMREPAIR, "test", ValmeTor.ValmeTor.MSGDEST_BXPPS, "TEST",
                ValmeTor.ValmeTor.MSGPARM_BOMPRODUCTCODELIST, product, ValmeTor.ValmeTor.MSGPARM_REQUESTANSWER, "true"));
            BXBoardMessage answer = null;
            // The request itself may be read back from the board, so the wait goes on past
            // messages that still carry the request code.
            HostWithAddOn.Wait(() => (answer = board.GetMessage()) != null && answer.Code != ValmeTor.ValmeTor.MSGCODE_BOMREPAIR, 60, "no answer on the board");
            Assert.Equal(ValmeTor.ValmeTor.MSGCODE_BOMREPAIRDONE, answer.Code);
            Assert.Equal("TEST", answer.Destination);
            Assert.Equal(ValmeTor.ValmeTor.MSGDEST_BXPPS, answer.Source);
        }
    }
}
