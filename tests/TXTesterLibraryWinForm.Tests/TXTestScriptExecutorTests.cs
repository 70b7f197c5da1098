/*
 * Each test writes an XML script in the BXTestScript namespace to a temp folder and runs it
 * through Run against the sample greeter program. It then reads back "<name>.log.xml", whose root
 * children the tests treat as the script's commands in order, and checks each command's
 * ExecutionStatus and the static ExitCode. TXTestApplication.TimeoutMillis is static, shared
 * state, so the test that lowers it restores it in a finally block. The last test calls CheckValue
 * directly, with no program started.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TXTesterLibraryWinForm;
using Xunit;

namespace TXTesterLibraryWinForm.Tests
{
    // Runs scripts against SampleApp.exe (built beside this assembly) in this process; needs an X
    // display (xvfb-run).
    public class TXTestScriptExecutorTests
    {
        /// <summary>
        /// The same namespace is written on the script root and used to find ExecutionStatus and
        /// Text elements in the log.
        /// </summary>
        static readonly XNamespace Ns = "http://tempuri.org/BXTestScript.xsd";
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "txwinform-tests");

        static List<XElement> Run(string name, string commands)
        {
            Directory.CreateDirectory(Dir);
            string script = Path.Combine(Dir, name + ".xml");
            File.WriteAllText(script, "<BXTestScript xmlns=\"" + Ns + "\">" + commands + "</BXTestScript>");
            // The CodeBase URI of the test assembly is turned into a local path so SampleApp.exe
            // is found in the folder beside it.
            string exe = Path.Combine(Path.GetDirectoryName(new System.Uri(typeof(TXTestScriptExecutorTests).Assembly.CodeBase).LocalPath), "SampleApp.exe");
            // "/arguments:" passes "Test Greeter" as the form title, so a command can find the
            // window by that title as well as by its Name, "MainForm".
            using (var executor = new TXTestScriptExecutor(new TXTestApplication()))
                executor.Start(new[] { "/executable:" + exe, "/arguments:\"Test Greeter\"", "/connectionstring:x", "/hanaschema:" },
                    false, 0, false, true, new List<string> { script });
            // The log name comes from the script name, so "pass" is read back from pass.log.xml.
            return XDocument.Load(Path.Combine(Dir, name + ".log.xml")).Root.Elements().ToList();
        }

        static string Status(XElement command)
        {
            XElement status = command.Element(Ns + "ExecutionStatus");
            // A null result means the command has no ExecutionStatus, which the tests read as
            // "never executed".
            return status == null ? null : (string)status.Attribute("Status");
        }

        [Fact]
        public void PassingScriptSetsTextClicksAndChecks()
        {
            // Trace: typing "World" fires TextChanged, so FormMode is Update. The click writes
            // "Hello World" and sets FormMode back to OK.
            var log = Run("pass",
                "<SetValue Window='Test Greeter' Control='txtName' Type='it_TextBox' Value='World'/>" +
                "<CheckFormMode Window='MainForm' Mode='Update'/>" +
                "<Click Window='MainForm' Control='btnGreet' Type='it_Button'/>" +
                "<CheckValue Window='MainForm' Control='lblGreeting' Type='it_Label' Value='Hello World'/>" +
                "<SetFormPosition Window='MainForm' AutoPositionStrategy='FullScreen'/>");
            Assert.Equal(0, TXTestScriptExecutor.ExitCode);
            Assert.All(log, c => Assert.Equal("OK", Status(c)));
        }

        [Fact]
        public void FailingCheckStopsScriptWithReasonInLog()
        {
            // With Shout checked and no Ctrl held, the click yields "Hello " in capitals, "HELLO
            // ", so the third command must fail.
            var log = Run("fail",
                "<SetValue Window='MainForm' Control='chkShout' Type='it_CheckBox' Value='true'/>" +
                "<Click Window='MainForm' Control='btnGreet'/>" +
                "<CheckValue Window='MainForm' Control='lblGreeting' Value='Hello '/>" +
                "<Click Window='MainForm' Control='btnGreet'/>");
            Assert.Equal(TXTestScriptExecutor.ExitCheckpointFailure, TXTestScriptExecutor.ExitCode);
            // log[2] is the third command, the failed CheckValue.
            XElement status = log[2].Element(Ns + "ExecutionStatus");
            Assert.Equal("true", (string)status.Attribute("CheckpointFailure"));
            Assert.Equal("Check failed: 'HELLO ' is not Equal 'Hello '", (string)status.Element(Ns + "Text"));
            // The fourth command is expected never to run after the checkpoint failure.
            Assert.Null(Status(log[3]));
        }

        [Fact]
        public void CtrlClickReachesProgramAsModifierKey()
        {
            // The real click goes through the X server: move the window away from other tests' windows.
            var log = Run("ctrl",
                "<SetFormPosition Window='MainForm' AutoPositionStrategy='Off' Left='900' Top='650'/>" +
                "<SetValue Window='MainForm' Control='txtName' Value='X'/>" +
                "<Click Window='MainForm' Control='btnGreet' Type='it_Button' Modifier='mt_CTRL'/>" +
                "<CheckValue Window='MainForm' Control='lblGreeting' Value='Hello X!'/>");
            Assert.All(log, c => Assert.Equal("OK", Status(c)));
        }

        [Fact]
        public void WrongControlKindIsScriptErrorAndIgnoreErrorGoesOn()
        {
            // Lowered so the lookup of NoSuchWindow gives up after a second instead of ten.
            TXTestApplication.TimeoutMillis = 1000;
            List<XElement> log;
            try
            {
                log = Run("kind",
                    "<Click Window='MainForm' Control='txtName' Type='it_Button' IgnoreError='true'/>" +
                    "<Click Window='NoSuchWindow' Control='btnGreet'/>" +
                    "<Click Window='MainForm' Control='btnGreet'/>");
            }
            finally
            {
                TXTestApplication.TimeoutMillis = 10000;
            }
            Assert.Equal(TXTestScriptExecutor.ExitScriptError, TXTestScriptExecutor.ExitCode);
            // The first command clicks a TextBox as a button, which is a ScriptError, but
            // IgnoreError lets the script go on. The second command stops the script, so the third
            // has no status.
            Assert.Equal("ScriptError", Status(log[0]));
            Assert.Equal("ScriptError", Status(log[1]));
            Assert.Null(Status(log[2]));
        }

        [Fact]
        public void CheckValueComparesNumbersAsNumbers()
        {
            // Numeric comparison: "10" is greater than "9", although as strings it sorts first.
            TXTestScriptExecutor.CheckValue("10", FieldValidationOperators.Greater, "9");
            TXTestScriptExecutor.CheckValue("-0.5", FieldValidationOperators.Negative, null);
            TXTestScriptExecutor.CheckValue("AB-12", FieldValidationOperators.Expression, "AB-\\d+");
            // "1.0" and "1" are equal as numbers, so Different fails. An invalid pattern such as
            // "(" is a script error, not a failed check.
            Assert.Throws<CheckpointFailureException>(() => TXTestScriptExecutor.CheckValue("1.0", FieldValidationOperators.Different, "1"));
            Assert.Throws<ScriptErrorException>(() => TXTestScriptExecutor.CheckValue("a", FieldValidationOperators.Expression, "("));
        }
    }
}
