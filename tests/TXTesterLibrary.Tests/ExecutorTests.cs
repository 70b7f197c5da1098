using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using SAPbouiCOM;
using SAPbouiCOM.Host;
using TXTesterLibrary;
using Xunit;

// The executor's exit code and the command context's cache are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TXTesterLibrary.Tests
{
    /// <summary>
    /// Runs the executor and the command context against the UI API stand-in in this process: a
    /// host with menu 2050 "Sales Order" under 43520, form 139 with matrix 38 (column 1: v1..v3)
    /// and form 140 with grid "g" (column Code: c0..c3 in data rows 0..3).
    /// </summary>
    public class ExecutorTests : IDisposable
    {
        /// <summary>
        /// Script and log elements are in this namespace, so every element lookup on the log has to
        /// be qualified with it.
        /// </summary>
        private static readonly XNamespace NS = "http://tempuri.org/BXTestScript.xsd";
        private readonly string myDir = Path.Combine(Path.GetTempPath(), "txtest-" + Guid.NewGuid().ToString("N"));
        private readonly Application myApp;
        private readonly TXTestApplication myTestApp;

        public ExecutorTests()
        {
            Directory.CreateDirectory(myDir);
            myApp = new ApplicationSession(new ApplicationHost(new StandInSettings()));
            myApp.Menus.Add("43520", "Modules", BoMenuType.mt_POPUP, 0).SubMenus.Add("2050", "Sales Order", BoMenuType.mt_STRING, 0);
            Form f = myApp.Forms.Add("F_1", "139");
            Matrix m = (Matrix)f.Items.Add("38", BoFormItemTypes.it_MATRIX).Specific;
            m.Columns.Add("1", BoFormItemTypes.it_EDIT);
            // Matrix rows are 1-based: v1 to v3 fill rows 1 to 3.
            m.AddRow(3);
            for (int r = 1; r <= 3; r++)
                ((EditText)m.GetCellSpecific("1", r)).Value = "v" + r;
            Form g = myApp.Forms.Add("F_2", "140");
            DataTable dt = g.DataSources.DataTables.Add("DT");
            dt.Columns.Add("Code", BoFieldsType.ft_AlphaNumeric);
            // Grid data rows are 0-based: c0 to c3 fill rows 0 to 3.
            dt.Rows.Add(4);
            for (int r = 0; r < 4; r++)
                dt.SetValue("Code", r, "c" + r);
            ((Grid)g.Items.Add("g", BoFormItemTypes.it_GRID).Specific).DataTable = dt;
            myTestApp = new TXTestApplication(myApp, null);
        }

        public void Dispose()
        {
            Directory.Delete(myDir, true);
        }

        private string Script(string name, string commands)
        {
            string path = Path.Combine(myDir, name);
            // Wraps the commands in the root element with the script namespace.
            File.WriteAllText(path, "<BXTestScript xmlns=\"http://tempuri.org/BXTestScript.xsd\">" + commands + "</BXTestScript>");
            return path;
        }

        private TXTestScriptExecutor Executor()
        {
            // DisposeTestApplication is false so the executor leaves myTestApp usable for later
            // runs and checks in the same test.
            return new TXTestScriptExecutor(myTestApp, new BxTestExecutorParameters(), myDir) { DisposeTestApplication = false };
        }

        /// <summary>Runs the script; returns each command's ExecutionStatus element from the log (null when not run).</summary>
        private List<XElement> Run(string script)
        {
            using (TXTestScriptExecutor x = Executor())
                x.Start(new[] { script, script + ".log.xml" }, false, -999, false, true);
            var result = new List<XElement>();
            foreach (XElement cmd in XDocument.Load(script + ".log.xml").Root.Elements())
                result.Add(cmd.Element(NS + "ExecutionStatus"));
            return result;
        }

        [Fact]
        public void ScriptRunsEveryCommandAndLogsItsStatus()
        {
            // In the called script, CallEnd ends it, so the ActivateMenu after it is never run.
            Script("sub.xml", "<BreakPoint/><CallEnd/><ActivateMenu MenuID=\"nope\"/>");
            string main = Script("main.xml",
                "<ActivateMenu MenuID=\"2050\" Check=\"true\" MenuTitle=\"Sales Order\"/>" +
                "<LocateRow FormType=\"139\" ItemID=\"38\" Column=\"1\" Value=\"V2\"/>" +
                "<Call Path=\"sub.xml\"/>" +
                "<CallModule Name=\"RoundNumber\" Variable=\"r\"><Parameter Name=\"number\" Value=\"2.5\"/><Parameter Name=\"decimals\" Value=\"0\"/></CallModule>" +
                "<DefineScriptlet Name=\"find\"><Param Name=\"val\" DataType=\"String\"/><LocateRow FormType=\"140\" ItemID=\"g\" Column=\"Code\" Value=\"${val}\"/></DefineScriptlet>" +
                "<RunScriptlet Name=\"find\"><Param Name=\"val\" Value=\"c${r}\"/></RunScriptlet>");

            List<XElement> status = Run(main);

            Assert.Equal(0, TXTestScriptExecutor.ExitCode);
            Assert.All(status, s => Assert.Equal("OK", (string)s.Attribute("Status")));
            Assert.Equal("SBODEMO", (string)status[0].Attribute("Database"));
            // The value V2 matches the cell v2, so LocateRow compares without regard to case.
            Assert.StartsWith("Row 2 found", status[1].Element(NS + "Text").Value);
            // 2.5 rounded to 0 decimals gives 3, so halves are rounded up.
            Assert.Equal("RoundNumber = 3", status[3].Element(NS + "Text").Value);
            XElement[] sub = new List<XElement>(XDocument.Load(Path.Combine(myDir, "sub.xml.log.xml")).Root.Elements()).ToArray();
            // CallEnd is logged as run, but the command after it has no status.
            Assert.NotNull(sub[1].Element(NS + "ExecutionStatus"));
            Assert.Null(sub[2].Element(NS + "ExecutionStatus"));
        }

        [Fact]
        public void FailingCheckStopsTheRunAndSaysWhy()
        {
            string script = Script("fail.xml",
                "<ActivateMenu MenuID=\"2050\" Check=\"true\" MenuTitle=\"Purchase\" IgnoreError=\"true\"/>" +
                "<RunScriptlet Name=\"undefined\" Skip=\"true\"/>" +
                "<LocateRow FormType=\"139\" ItemID=\"38\" Column=\"1\" Value=\"zz\"><LocateColumn Column=\"1\" CondOper=\"!=\" Value=\"v1\"/></LocateRow>" +
                "<ActivateMenu MenuID=\"2050\"/>");

            List<XElement> status = Run(script);

            Assert.Equal(TXTestScriptExecutor.EXIT_CHECKPOINTFAILURE, TXTestScriptExecutor.ExitCode);
            // IgnoreError turns the failed title check into ErrorIgnored with a warning, and the
            // run goes on.
            Assert.Equal("ErrorIgnored", (string)status[0].Attribute("Status"));
            Assert.Equal("true", (string)status[0].Attribute("Warning"));
            Assert.Equal("Menu 2050 is 'Sales Order', expected 'Purchase'.", status[0].Element(NS + "Text").Value);
            // Skip bypasses the command before its undefined scriptlet is looked up.
            Assert.Equal("Skipped", (string)status[1].Attribute("Status"));
            Assert.Equal("true", (string)status[2].Attribute("CheckpointFailure"));
            // The failure text lists the row value condition followed by the LocateColumn
            // condition.
            Assert.StartsWith("No row found where 1 = zz; 1 != v1.", status[2].Element(NS + "Text").Value);
            // A checkpoint failure stops the run, so the last command has no status.
            Assert.Null(status[3]);
        }

        [Fact]
        public void ScriptErrorsGiveExitCodeTwo()
        {
            Script("errsub.xml", "<RunScriptlet Name=\"undefined\"/>");
            List<XElement> status = Run(Script("err.xml", "<Call Path=\"errsub.xml\"/>"));

            Assert.Equal(TXTestScriptExecutor.EXIT_SCRIPTERROR, TXTestScriptExecutor.ExitCode);
            Assert.Equal("true", (string)status[0].Attribute("ScriptError"));
            // An error inside a called script is reported on the Call command, with the called
            // script's path put before the message.
            Assert.Equal("Call errsub.xml: Scriptlet undefined not defined.", status[0].Element(NS + "Text").Value);
        }

        [Fact]
        public void LibraryFunctionReturnsConnectedDatabase()
        {
            // The static result is preset so the assertion proves that /libfn1 set it.
            TXTestScriptExecutor.LibFNResult_DatabaseName = "?";
            using (TXTestScriptExecutor x = Executor())
                x.Start(new[] { "/libfn1" }, false, -999, false, true);
            Assert.Equal("SBODEMO", TXTestScriptExecutor.LibFNResult_DatabaseName);
        }

        private TXTestCommandContext Context(string formType, string item, string column, int row, Dictionary<string, int> currentRows)
        {
            var vars = new Dictionary<string, string> { { "FT", formType } };
            // The form type is passed as ${FT}, so the context has to resolve it from the
            // variables to find the form.
            return new TXTestCommandContext(myTestApp, "${FT}", 0, item, column, row, true, null, currentRows, vars);
        }

        [Fact]
        public void MatrixRowRules()
        {
            var rows = new Dictionary<string, int>();
            // Negative rows count back from the end: -1 is row 3 and -2 is row 2, and -7 goes past
            // the start and gives row 1.
            Assert.Equal(3, Context("139", "38", "1", -1, rows).Row);
            Assert.Equal(2, Context("139", "38", "1", -2, rows).Row);
            Assert.Equal(1, Context("139", "38", "1", -7, rows).Row);
            // Row 0 takes the row last resolved through the same dictionary (1 after the -7 call).
            // With an empty dictionary there is no such row, and the constructor throws.
            Assert.Equal(1, Context("139", "38", "1", 0, rows).Row);
            Assert.Throws<ScriptErrorException>(() => Context("139", "38", "1", 0, new Dictionary<string, int>()));
            // A row beyond RowCount does not throw; the error is kept in the context's Exception.
            TXTestCommandContext tooFar = Context("139", "38", "1", 4, rows);
            Assert.StartsWith("Row 4 is greater than RowCount 3 of Matrix 38", tooFar.Exception.Message);
            Assert.Equal("v2", ((EditText)Context("139", "38", "1", 2, rows).MatrixCellSpecific).Value);
            Assert.StartsWith("Column zz not found for Matrix 38", Context("139", "38", "zz", 1, rows).Exception.Message);
            Assert.StartsWith("Item not found.", Context("139", "99", "1", 1, rows).Exception.Message);
        }

        [Fact]
        public void GridRowsAreOneBasedOverZeroBasedCells()
        {
            var rows = new Dictionary<string, int>();
            TXTestCommandContext last = Context("140", "g", "Code", -1, rows);
            // Grid rows follow the same rules but are 1-based over 0-based cells: row 4 is data
            // row 3 holding c3.
            Assert.Equal(4, last.Row);
            Assert.Equal("c3", last.GridDataCell.Value);
            // -9 goes past the start and gives the first row, c0.
            Assert.Equal("c0", Context("140", "g", "Code", -9, rows).GridDataCell.Value);
            Assert.NotNull(Context("140", "g", "Code", 5, rows).Exception);
        }

        [Fact]
        public void ConditionRules()
        {
            using (TXTestScriptExecutor x = Executor())
            {
                // Numbers are compared with a small tolerance: 1.0005 and 1.001 count as equal to
                // 1, but 1.002 does not.
                Assert.True(new Condition("c", "=", "1", x).Matches("1.0005"));
                Assert.False(new Condition("c", "=", "1", x).Matches("1.002"));
                // An empty operator acts as equality and ignores case.
                Assert.True(new Condition("c", "", "ABC", x).Matches("abc"));
                // * matches any non-empty value.
                Assert.True(new Condition("c", "=", "*", x).Matches("x"));
                Assert.False(new Condition("c", "=", "*", x).Matches(""));
                Assert.False(new Condition("c", "!=", "1", x).Matches("1.001"));
                Assert.True(new Condition("c", "!=", "a", x).Matches("b"));
                // An unsupported operator throws ScriptErrorException when Matches is called.
                Assert.Throws<ScriptErrorException>(() => new Condition("c", "<", "1", x).Matches("0"));
            }
        }

        [Fact]
        public void DisposeReleasesStandInAndUnconnectedApplications()
        {
            var app = new TXTestApplication();
            // Disposing before any connection is allowed, and the same object can still be
            // connected afterwards.
            app.Dispose();
            app.Connect(myApp);
            // Connecting turns off metadata auto-refresh on the session, and the later Dispose
            // clears SboApplication.
            Assert.False(myApp.MetadataAutoRefresh);
            app.Dispose();
            Assert.Null(app.SboApplication);
        }
    }
}
