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
        /// <summary>
        /// Every test passes this connection string to SboGuiApi.Connect.
        /// </summary>
        public const string ConnectionString = "0030002C0030002C00530041005000420044005F00440061007400650076002C0050004C006F006D0056004900490056";
        public readonly Process Host;
        public readonly string Settings;

        public HostFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Binding to port 0 lets the operating system choose a free port. The listener is then
            // stopped so the host can bind that port itself.
            var free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // A settings copy with a unique name keeps the changed port out of the shared settings
            // file; Dispose deletes it.
            Settings = Path.Combine(Path.GetTempPath(), "sbo-test-" + Guid.NewGuid().ToString("N") + ".xml");
            // The template comes from SBO_SETTINGS when that variable is set, otherwise from the
            // settings file next to the test binaries.
            string original = File.ReadAllText(Environment.GetEnvironmentVariable("SBO_SETTINGS") ?? Path.Combine(dir, "SAPBusinessOne.settings.xml"));
            // Only the digits of the port attribute on a uiApi element are replaced; ${1} keeps
            // the text before them. For example, port="30000" becomes port="41234".
            File.WriteAllText(Settings, System.Text.RegularExpressions.Regex.Replace(original, "(<uiApi[^>]*port=\")[0-9]+", "${1}" + port));
            // The variable is also set in this process, so code here that reads SBO_SETTINGS sees
            // the same port as the host.
            Environment.SetEnvironmentVariable("SBO_SETTINGS", Settings);
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "SAPBusinessOne.exe") + "\" --serve --no-addon")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir
            };
            psi.EnvironmentVariables["SBO_SETTINGS"] = Settings;
            Host = Process.Start(psi);
            // The output is read asynchronously and discarded, so the host never stalls writing to
            // a full pipe.
            Host.OutputDataReceived += (s, e) => { };
            Host.BeginOutputReadLine();
            // Up to 100 attempts 200 ms apart (about 20 seconds). The constructor returns on the
            // first successful connection and throws if none succeeds.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(200); }
            }
            throw new Exception("client stand-in did not start");
        }

        public void Dispose()
        {
            // The host is asked to quit, then killed if it has not exited within 5 seconds. Errors
            // are swallowed so the settings copy is still deleted.
            try { Host.StandardInput.WriteLine("quit"); if (!Host.WaitForExit(5000)) Host.Kill(); } catch (Exception) { }
            File.Delete(Settings);
        }
    }

    public class HostStandInTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture myHost;
        /// <summary>
        /// xUnit hands the same fixture instance to every test in the class.
        /// </summary>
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
            // bubble is an out parameter, so it is set to true first on every path.
            app.ItemEvent += (string formUID, ref SAPbouiCOM.ItemEvent e, out bool bubble) =>
            {
                bubble = true;
                if (e.EventType == SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED && e.FormUID == "TST1")
                {
                    pressed.Add(e.ItemUID + (e.BeforeAction ? ":before" : ":after"));
                    // Only the before event of a press is refused, and the expected list shows
                    // that no after event follows a refused press.
                    if (e.BeforeAction && refuse) bubble = false;
                }
            };
            var menus = new List<string>();
            app.MenuEvent += (ref SAPbouiCOM.MenuEvent e, out bool bubble) =>
            {
                menus.Add(e.MenuUID + (e.BeforeAction ? ":before" : ":after"));
                // While refuse is true every menu activation is stopped in its before event.
                bubble = !refuse;
            };

            SAPbouiCOM.Form form = app.Forms.Add("TST1", "TST", 0);
            var edit = (SAPbouiCOM.EditText)form.Items.Add("ed", SAPbouiCOM.BoFormItemTypes.it_EDIT).Specific;
            var matrix = (SAPbouiCOM.Matrix)form.Items.Add("mx", SAPbouiCOM.BoFormItemTypes.it_MATRIX).Specific;
            matrix.Columns.Add("c1", SAPbouiCOM.BoFormItemTypes.it_EDIT);
            // Matrix rows are 1-based here: row 2 is the second of the two rows added.
            matrix.AddRow(2);
            ((SAPbouiCOM.EditText)matrix.GetCellSpecific("c1", 2)).Value = "row2";
            edit.Value = "hello";
            SAPbouiCOM.Item button = form.Items.Add("ok", SAPbouiCOM.BoFormItemTypes.it_BUTTON);

            button.Click();                       // stopped in the before event
            int openForms = app.Forms.Count;
            // Menu 4369 opens a form once allowed; refused, it opens nothing, so the form count
            // stays the same.
            app.ActivateMenuItem("4369");         // stopped: no production order form
            Assert.Equal(openForms, app.Forms.Count);
            refuse = false;
            // With refuse cleared, the press and the menu each raise both a before and an after
            // event, and the menu opens a form of type 65211.
            button.Click();
            app.ActivateMenuItem("4369");

            // The first press gives only ok:before; the second gives ok:before and ok:after.
            Assert.Equal(new[] { "ok:before", "ok:before", "ok:after" }, pressed);
            Assert.Equal(new[] { "4369:before", "4369:before", "4369:after" }, menus);
            Assert.Equal("65211", app.Forms.ActiveForm.TypeEx);
            // The form is looked up again by UID to show that the matrix cell and the edit kept
            // their values after the other form opened.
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
            // Two activations, each with a before and an after event, all reach the new client, so
            // the dead sink does not stop delivery.
            Assert.Equal(new[] { "4369", "4369", "4369", "4369" }, menus);
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls up to 100 times 100 ms apart (about 10 seconds) and returns silently on
            // timeout, leaving the assertions that follow to fail.
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
        }

        [Fact]
        public void ConsoleEditsGridCellsWithTheCellEvents()
        {
            SAPbouiCOM.Application app = Connect();
            var events = new List<string>();
            app.ItemEvent += (string formUID, ref SAPbouiCOM.ItemEvent e, out bool bubble) =>
            {
                // Refuses only the validate-before event for column Name in row 1 of form TSTG, so
                // that one edit is rejected.
                bubble = !(e.BeforeAction && e.ColUID == "Name" && e.EventType == SAPbouiCOM.BoEventTypes.et_VALIDATE && formUID == "TSTG" && e.Row == 1);
                if (formUID == "TSTG" && !e.BeforeAction && (e.EventType == SAPbouiCOM.BoEventTypes.et_VALIDATE || e.EventType == SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED))
                    lock (events) events.Add(e.EventType + " " + e.ItemUID + "." + e.ColUID + "[" + e.Row + "]" + (e.ItemChanged ? " changed" : ""));
            };
            SAPbouiCOM.Form form = app.Forms.Add("TSTG", "TSTG", 0);
            var grid = (SAPbouiCOM.Grid)form.Items.Add("g", SAPbouiCOM.BoFormItemTypes.it_GRID).Specific;
            SAPbouiCOM.DataTable table = form.DataSources.DataTables.Add("DT");
            table.Columns.Add("Name", SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 20);
            table.Columns.Add("Chk", SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 1);
            // Grid data rows are 0-based: the two rows are 0 and 1.
            table.Rows.Add(2);
            table.SetValue("Chk", 0, "N");
            grid.DataTable = table;
            grid.Columns.Item("Chk").Type = SAPbouiCOM.BoGridColumnType.gct_CheckBox;

            // Console commands on the host's standard input: setcell takes form, item, column, row
            // and value; select takes form, item and row.
            myHost.Host.StandardInput.WriteLine("setcell TSTG g Name 0 Alice");
            myHost.Host.StandardInput.WriteLine("setcell TSTG g Name 1 Bob");   // refused by the subscriber
            myHost.Host.StandardInput.WriteLine("setcell TSTG g Chk 0 Y");
            myHost.Host.StandardInput.WriteLine("select TSTG g 1");
            // Three after-events are expected: Alice's validate, the checkbox press and the
            // row-header press from select. The refused edit adds none.
            WaitFor(() => { lock (events) return events.Count >= 3; });

            Assert.Equal("Alice", table.GetValue("Name", 0));
            // The refused edit of row 1 leaves the cell empty.
            Assert.Equal("", table.GetValue("Name", 1));
            Assert.Equal("Y", table.GetValue("Chk", 0));
            Assert.Equal(1, grid.Rows.SelectedRows.Item(0));
            lock (events) Assert.Equal(new[] { "et_VALIDATE g.Name[0] changed", "et_ITEM_PRESSED g.Chk[0] changed", "et_ITEM_PRESSED g.RowsHeader[1]" }, events);
        }

        [Fact]
        public void SalesOrderAddedFromItsFormReachesTheFormDataSubscriber()
        {
            SAPbouiCOM.Application app = Connect();
            var data = new List<string>();
            app.ItemEvent += (string formUID, ref SAPbouiCOM.ItemEvent e, out bool bubble) =>
            {
                bubble = true;
                // Records only presses of button 1 on a sales order form (type 139).
                if (e.FormTypeEx == "139" && e.ItemUID == "1" && e.EventType == SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED) lock (data) data.Add(e.EventType + (e.BeforeAction ? " before" : " after"));
            };
            app.FormDataEvent += (ref SAPbouiCOM.BusinessObjectInfo e, out bool bubble) =>
            {
                bubble = true;
                // the form still shows the document when the add-ons hear that it was added
                if (e.FormTypeEx == "139") lock (data) data.Add(e.EventType + (e.BeforeAction ? " before" : " after " + e.ActionSuccess + " " + e.ObjectKey + " " +
                    ((SAPbouiCOM.EditText)app.Forms.Item(e.FormUID).Items.Item("4").Specific).Value));
            };
            // Menu 2050 opens a sales order form, which becomes the active form.
            app.ActivateMenuItem("2050");
            SAPbouiCOM.Form form = app.Forms.ActiveForm;
            ((SAPbouiCOM.EditText)form.Items.Item("4").Specific).Value = "C1000";
            var lines = (SAPbouiCOM.Matrix)form.Items.Item("38").Specific;
            ((SAPbouiCOM.EditText)lines.GetCellSpecific("1", 1)).Value = "WHEEL";
            ((SAPbouiCOM.EditText)lines.GetCellSpecific("11", 1)).Value = "7";
            // Pressing button 1 adds the document.
            form.Items.Item("1").Click();

            var company = (SAPbobsCOM.Company)app.Company.GetDICompany();
            var rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                // The highest DocEntry is taken as the order just added.
                rs.DoQuery("SELECT MAX([DocEntry]) FROM [ORDR]");
                string key = Convert.ToString(rs.Fields.Item(0).Value);
                // The form-data add events fire between the before and after events of the button
                // press. The after event reports success, the object key XML for form 139 and the
                // card code C1000.
                lock (data) Assert.Equal(new[] { "et_ITEM_PRESSED before", "et_FORM_DATA_ADD before", "et_FORM_DATA_ADD after True " + SAPBusinessOne.StandardForms.ObjectKeyXml("139", key) + " C1000",
                    "et_ITEM_PRESSED after" }, data);
                // Once the add has completed, the form's card code field is empty again.
                Assert.Equal("", ((SAPbouiCOM.EditText)form.Items.Item("4").Specific).Value);
                rs.DoQuery("SELECT h.[CardCode], l.[ItemCode], l.[Quantity] FROM [ORDR] h JOIN [RDR1] l ON l.[DocEntry] = h.[DocEntry] WHERE h.[DocEntry] = " + int.Parse(key));
                Assert.Equal("C1000 WHEEL 7", rs.Fields.Item(0).Value + " " + rs.Fields.Item(1).Value + " " + rs.Fields.Item(2).Value);
                // The lines are deleted before the header so that the order is removed from both
                // tables.
                rs.DoQuery("DELETE FROM [RDR1] WHERE [DocEntry] = " + int.Parse(key));
                rs.DoQuery("DELETE FROM [ORDR] WHERE [DocEntry] = " + int.Parse(key));
            }
            finally { company.Disconnect(); }
        }

        [Fact]
        public void DICompanyFromTheClientAddsProductionOrderWithItsBoM()
        {
            SAPbouiCOM.Application app = Connect();
            var company = (SAPbobsCOM.Company)app.Company.GetDICompany();
            Assert.True(company.Connected);
            // Everything added here is rolled back in the finally block, so no production order
            // stays in the database.
            company.StartTransaction();
            try
            {
                var order = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
                order.ItemNo = "BIKE";
                order.PlannedQuantity = 3;
                // Add returns 0 on success; GetNewObjectKey then gives the new order's DocEntry.
                Assert.Equal(0, order.Add());
                string key = company.GetNewObjectKey();

                var rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                // The component lines are read in LineNum order, so their order in the expected
                // list matters.
                rs.DoQuery("SELECT [ItemCode], [PlannedQty] FROM [WOR1] WHERE [DocEntry] = " + int.Parse(key) + " ORDER BY [LineNum]");
                var lines = new List<string>();
                while (!rs.EoF)
                {
                    lines.Add(rs.Fields.Item("ItemCode").Value + "=" + rs.Fields.Item(1).Value);
                    rs.MoveNext();
                }
                Assert.Equal(new[] { "FRAME=3", "WHEEL=6", "SCREW=24", "WC-ASSY=4.5" }, lines);

                // The same object is reused with an unknown item: Add returns a nonzero code, and
                // the last error message names the item.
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

        /// <summary>
        /// As the order form takes operation details back: closing the form above it activates the loaded order
        /// (et_FORM_ACTIVATE), and the add-on's write into a bound cell of its components puts it into update mode.
        /// </summary>
        [Fact]
        public void ClosingTheFormAboveActivatesTheOrderWhoseCellWriteIsAChange()
        {
            SAPbouiCOM.Application app = Connect();
            var company = (SAPbobsCOM.Company)app.Company.GetDICompany();
            // This order is added outside a transaction and is deleted explicitly at the end of
            // the test.
            var added = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            added.ItemNo = "BIKE";
            added.PlannedQuantity = 1;
            Assert.Equal(0, added.Add());
            string key = company.GetNewObjectKey();
            var activated = new List<string>();
            app.ItemEvent += (string formUID, ref SAPbouiCOM.ItemEvent e, out bool bubble) =>
            {
                bubble = true;
                if (e.EventType == SAPbouiCOM.BoEventTypes.et_FORM_ACTIVATE) lock (activated) activated.Add(formUID);
            };

            // Opening the order by its key activates it once.
            SAPbouiCOM.Form order = app.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_ProductionOrder, "", key);
            // Closing the form opened above the order activates the order a second time.
            app.Forms.Add("TST5", "TST", 0).Close();
            // The activation events are delivered asynchronously, so the test waits for both of
            // them.
            WaitFor(() => { lock (activated) return activated.Count == 2; });
            lock (activated) Assert.Equal(new[] { order.UniqueID, order.UniqueID }, activated);
            // The freshly loaded order is unchanged and in OK mode.
            Assert.Equal(SAPbouiCOM.BoFormMode.fm_OK_MODE, order.Mode);
            ((SAPbouiCOM.EditText)((SAPbouiCOM.Matrix)order.Items.Item("37").Specific).GetCellSpecific("2", 1)).Value = "7";
            Assert.Equal(SAPbouiCOM.BoFormMode.fm_UPDATE_MODE, order.Mode);
            order.Close();
            var rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // The lines are deleted before the header, then the DI connection is closed.
            rs.DoQuery("DELETE FROM [WOR1] WHERE [DocEntry] = " + int.Parse(key));
            rs.DoQuery("DELETE FROM [OWOR] WHERE [DocEntry] = " + int.Parse(key));
            company.Disconnect();
        }
    }
}
