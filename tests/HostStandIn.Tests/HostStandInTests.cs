using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace HostStandIn.Tests
{
    /// <summary>Starts the client program stand-in in its own process on a port of its own.</summary>
    public sealed class HostFixture : IDisposable
    {
        public const string ConnectionString = "0030002C0030002C00530041005000420044005F00440061007400650076002C0050004C006F006D0056004900490056";
        public readonly Process Host;
        public readonly string Settings;

        public HostFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Settings = Path.Combine(Path.GetTempPath(), "sbo-test-" + Guid.NewGuid().ToString("N") + ".xml");
            string original = File.ReadAllText(Path.Combine(dir, "SAPBusinessOne.settings.xml"));
            File.WriteAllText(Settings, original.Replace("port=\"30300\"", "port=\"" + port + "\""));
            Environment.SetEnvironmentVariable("SBO_SETTINGS", Settings);
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "SAPBusinessOne.exe") + "\" --serve --no-addon")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir
            };
            psi.EnvironmentVariables["SBO_SETTINGS"] = Settings;
            Host = Process.Start(psi);
            Host.OutputDataReceived += (s, e) => { };
            Host.BeginOutputReadLine();
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(200); }
            }
            throw new Exception("client stand-in did not start");
        }

        public void Dispose()
        {
            try { Host.StandardInput.WriteLine("quit"); if (!Host.WaitForExit(5000)) Host.Kill(); } catch (Exception) { }
            File.Delete(Settings);
        }
    }

    public class HostStandInTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture myHost;
        public HostStandInTests(HostFixture host) { myHost = host; }

        private SAPbouiCOM.Application Connect()
        {
            SAPbouiCOM.SboGuiApi api = new SAPbouiCOM.SboGuiApiClass();
            api.Connect(HostFixture.ConnectionString);
            return api.GetApplication(-1);
        }

        [Fact]
        public void AddOnFormGetsItemPressedAndMenuEventsWithBubbleEventHonoured()
        {
            SAPbouiCOM.Application app = Connect();
            var pressed = new List<string>();
            bool refuse = true;
            app.ItemEvent += (string formUID, ref SAPbouiCOM.ItemEvent e, out bool bubble) =>
            {
                bubble = true;
                if (e.EventType == SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED && e.FormUID == "TST1")
                {
                    pressed.Add(e.ItemUID + (e.BeforeAction ? ":before" : ":after"));
                    if (e.BeforeAction && refuse) bubble = false;
                }
            };
            var menus = new List<string>();
            app.MenuEvent += (ref SAPbouiCOM.MenuEvent e, out bool bubble) =>
            {
                menus.Add(e.MenuUID + (e.BeforeAction ? ":before" : ":after"));
                bubble = !refuse;
            };

            SAPbouiCOM.Form form = app.Forms.Add("TST1", "TST", 0);
            var edit = (SAPbouiCOM.EditText)form.Items.Add("ed", SAPbouiCOM.BoFormItemTypes.it_EDIT).Specific;
            var matrix = (SAPbouiCOM.Matrix)form.Items.Add("mx", SAPbouiCOM.BoFormItemTypes.it_MATRIX).Specific;
            matrix.Columns.Add("c1", SAPbouiCOM.BoFormItemTypes.it_EDIT);
            matrix.AddRow(2);
            ((SAPbouiCOM.EditText)matrix.GetCellSpecific("c1", 2)).Value = "row2";
            edit.Value = "hello";
            SAPbouiCOM.Item button = form.Items.Add("ok", SAPbouiCOM.BoFormItemTypes.it_BUTTON);

            button.Click();                       // stopped in the before event
            int openForms = app.Forms.Count;
            app.ActivateMenuItem("4369");         // stopped: no production order form
            Assert.Equal(openForms, app.Forms.Count);
            refuse = false;
            button.Click();
            app.ActivateMenuItem("4369");

            Assert.Equal(new[] { "ok:before", "ok:before", "ok:after" }, pressed);
            Assert.Equal(new[] { "4369:before", "4369:before", "4369:after" }, menus);
            Assert.Equal("65211", app.Forms.ActiveForm.TypeEx);
            var again = (SAPbouiCOM.Matrix)app.Forms.Item("TST1").Items.Item("mx").Specific;
            Assert.Equal("row2", ((SAPbouiCOM.EditText)again.Columns.Item("c1").Cells.Item(2).Specific).Value);
            Assert.Equal("hello", ((SAPbouiCOM.EditText)app.Forms.Item("TST1").Items.Item("ed").Specific).Value);
        }

        [Fact]
        public void ClientWhoseProcessIsGoneDoesNotBreakTheNextClientsMenu()
        {
            SAPbouiCOM.Application gone = Connect();
            // The first client's process ends: its event sink stops answering.
            var sink = (MarshalByRefObject)gone.GetType().GetField("mySink", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gone);
            System.Runtime.Remoting.RemotingServices.Disconnect(sink);

            SAPbouiCOM.Application app = Connect();
            var menus = new List<string>();
            app.MenuEvent += (ref SAPbouiCOM.MenuEvent e, out bool bubble) => { bubble = true; menus.Add(e.MenuUID); };
            app.ActivateMenuItem("4369");
            app.ActivateMenuItem("4369");
            Assert.Equal(new[] { "4369", "4369", "4369", "4369" }, menus);
        }

        [Fact]
        public void DICompanyFromTheClientAddsProductionOrderWithItsBoM()
        {
            SAPbouiCOM.Application app = Connect();
            var company = (SAPbobsCOM.Company)app.Company.GetDICompany();
            Assert.True(company.Connected);
            company.StartTransaction();
            try
            {
                var order = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
                order.ItemNo = "BIKE";
                order.PlannedQuantity = 3;
                Assert.Equal(0, order.Add());
                string key = company.GetNewObjectKey();

                var rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rs.DoQuery("SELECT [ItemCode], [PlannedQty] FROM [WOR1] WHERE [DocEntry] = " + int.Parse(key) + " ORDER BY [LineNum]");
                var lines = new List<string>();
                while (!rs.EoF)
                {
                    lines.Add(rs.Fields.Item("ItemCode").Value + "=" + rs.Fields.Item(1).Value);
                    rs.MoveNext();
                }
                Assert.Equal(new[] { "FRAME=3", "WHEEL=6", "SCREW=24", "WC-ASSY=4.5" }, lines);

                order.ItemNo = "NO-SUCH-ITEM";
                Assert.NotEqual(0, order.Add());
                company.GetLastError(out int code, out string message);
                Assert.Contains("NO-SUCH-ITEM", message);
            }
            finally
            {
                company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                company.Disconnect();
            }
        }
    }
}
