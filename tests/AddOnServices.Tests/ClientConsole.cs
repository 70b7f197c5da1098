using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>
    /// For a form job's test through the form as the client sends it. The client stand-in runs on a port of its own
    /// without the add-on (--no-addon), on the company database of the settings in use (SBO_SETTINGS); the add-on
    /// (AddOn, a ValmeTor) is connected to it in the test process as Program.cs (and the try-addon shell) connect it,
    /// on a UI thread of its own. A test opens what a menu handler calls after its licence check and drives the form
    /// with the client's console commands (set, click, setcell, select, cfl, rows, items, status, close...):
    ///
    ///   [Collection(ClientConsole.Collection)]           // one client and add-on for the classes of the collection
    ///   public class XJobTests
    ///   {
    ///       private readonly ClientConsole myClient;
    ///       public XJobTests(ClientConsole client) { myClient = client; }
    ///       [Fact] public void X()
    ///       {
    ///           string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_X());  // its UniqueID
    ///           myClient.Send("set " + form + " Code A1");
    ///           string answer = myClient.Send("click " + form + " 1");   // the client's output for the command, with
    ///           myClient.Send("close " + form);                          // "status bar [smt_Error]: ..." lines
    ///       }
    ///   }
    ///
    /// Send returns once the client prompts again, every message box is answered and the output is quiet (work the add-on
    /// goes on with on threads of its own is not waited for: HostWithAddOn.Wait). A message box is answered with button
    /// BoxAnswer (1 unless the test sets it; 0: the test answers with "click F_n 2"). The mode a form expects comes
    /// as from the client: "menu 1282" (Add), "menu 1281" (Find); typing into a form in OK mode puts it into update mode.
    /// Run(() => ...) runs add-on code on the add-on's UI thread. Leave no form open.
    /// </summary>
    public sealed class ClientConsole : IDisposable
    {
        public const string Collection = "client console";
        public ValmeTor.ValmeTor AddOn { get; private set; }
        public int BoxAnswer = 1;
        private readonly Process myHost;
        private readonly StringBuilder myOut = new StringBuilder();
        private readonly string mySettings, myPreviousSettings = Environment.GetEnvironmentVariable("SBO_SETTINGS");
        private Control myUI;
        private int myBoxes, myAnswered;

        public ClientConsole()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string repo = Path.GetFullPath(Path.Combine(dir, "../../../../.."));
            var free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string original = string.IsNullOrEmpty(myPreviousSettings) ? Path.Combine(dir, "SAPBusinessOne.settings.xml") : myPreviousSettings;
            // beside the original: the add-on's path in it (whose folder holds the ActiveX controls' assemblies) is relative to it
            mySettings = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(original)), "sbo-console-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(mySettings, Regex.Replace(File.ReadAllText(original), "(<uiApi [^>]*port=\")\\d+", "${1}" + port));
            // the add-on reads the client's port from the settings; the company database stays the same
            Environment.SetEnvironmentVariable("SBO_SETTINGS", mySettings);

            string host = Path.Combine(repo, "stubs/SAPBusinessOne/bin/Debug/net48/SAPBusinessOne.exe");
            var psi = new ProcessStartInfo("mono", "\"" + host + "\" --no-addon")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(host)
            };
            psi.EnvironmentVariables["SBO_SETTINGS"] = mySettings;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            myHost = Process.Start(psi);
            new Thread(ReadOutput) { IsBackground = true }.Start();

            var ready = new ManualResetEvent(false);
            new Thread(() =>
            {
                myUI = new Control();
                myUI.CreateControl();
                IntPtr handle = myUI.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true }.Start();
            ready.WaitOne();
            Run(() =>
            {
                var api = new SAPbouiCOM.SboGuiApiClass();
                HostWithAddOn.Wait(() => { try { api.Connect(HostWithAddOn.ConnectionString); return true; } catch (Exception) { return false; } }, 60, "client stand-in did not start");
                AddOn = new ValmeTor.ValmeTor();
                AddOn.Connect(api.GetApplication(-1));
                return AddOn;
            });
            Send("status");
        }

        /// <summary>Reads the client's output; answers a message box with BoxAnswer.</summary>
        private void ReadOutput()
        {
            var line = new StringBuilder();
            int c;
            while ((c = myHost.StandardOutput.Read()) >= 0)
            {
                lock (myOut) myOut.Append((char)c);
                if (c != '\n') { line.Append((char)c); continue; }
                Match box = Regex.Match(line.ToString(), @"message box (F_\d+)(:| answered)");
                line.Clear();
                if (!box.Success) continue;
                lock (myOut) { if (box.Groups[2].Value == ":") myBoxes++; else myAnswered++; }
                if (box.Groups[2].Value == ":" && BoxAnswer > 0) Write("click " + box.Groups[1].Value + " " + BoxAnswer);
            }
        }

        private void Write(string command)
        {
            lock (myHost) { myHost.StandardInput.WriteLine(command); myHost.StandardInput.Flush(); }
        }

        /// <summary>Sends a console command to the client; returns the client's output for it.</summary>
        public string Send(string command, int seconds = 120)
        {
            int mark;
            lock (myOut) mark = myOut.Length;
            Write(command);
            string last = null;
            for (DateTime end = DateTime.Now.AddSeconds(seconds); ; Thread.Sleep(300))
            {
                string now;
                bool answered;
                lock (myOut) { now = myOut.ToString(mark, myOut.Length - mark); answered = BoxAnswer == 0 || myAnswered >= myBoxes; }
                // the prompt ends the output; a box's answer may be told after it
                if (now == last && answered && Regex.IsMatch(now, @"sbo> (\s*\[client\] message box F_\d+ answered: \d+\s*)*$"))
                    return now;
                if (DateTime.Now > end) throw new TimeoutException("client did not finish '" + command + "': " + now);
                last = now;
            }
        }

        /// <summary>Closes a form whose add-on work goes on after the client's prompt (told late, on a thread of its own).</summary>
        public void CloseAfterWork(string form)
        {
            SendAfterWork("close " + form);
        }

        /// <summary>Sends a command while add-on work goes on after the client's prompt: asks the console again ("forms") until it answers in time; returns the last answer.</summary>
        public string SendAfterWork(string command)
        {
            for (int i = 0; ; i++)
                try { return Send(i == 0 ? command : "forms", 30); }
                catch (TimeoutException) when (i < 3) { }
        }

        /// <summary>The number of a grid's last row in the console's "rows" answer.</summary>
        public int LastRow(string form, string grid)
        {
            MatchCollection rows = Regex.Matches(Send("rows " + form + " " + grid), @"(?m)^(\d+)\*? \|");
            return int.Parse(rows[rows.Count - 1].Groups[1].Value);
        }

        /// <summary>Runs add-on code on the add-on's UI thread.</summary>
        public T Run<T>(Func<T> code)
        {
            return (T)myUI.Invoke(code);
        }

        /// <summary>Opens a form of the add-on (what a menu handler calls after its check); returns its UniqueID.</summary>
        public string Open(Func<BxLib.BxFormUI> open)
        {
            string uid = Run(() => open().UniqueID);
            Send("status"); // the client's traces of the opening are read here, not taken for the next command's answer
            return uid;
        }

        public void Dispose()
        {
            try { Write("quit"); if (!myHost.WaitForExit(15000)) myHost.Kill(); } catch (Exception) { }
            try { myUI.Invoke((MethodInvoker)Application.ExitThread); } catch (Exception) { }
            Environment.SetEnvironmentVariable("SBO_SETTINGS", myPreviousSettings);
            File.Delete(mySettings);
        }
    }

    [CollectionDefinition(ClientConsole.Collection)]
    public class ClientConsoleCollection : ICollectionFixture<ClientConsole> { }
}
