/*
 * Test-step handlers for a test suite: each subclass names the command it handles through
 * HandledCommand and implements Run, which receives the step's parameters and the current test.
 * Run stores that test in myTest before logging, because LogMessage and Sleep report through the
 * suite against it. One handler asks desktop client processes to close and then kills them, one
 * zips an add-on file with its matching executable using an external archiver, and one reads a
 * build log to decide pass or fail. A plain class holds database connection settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;

namespace TxTestSuiteLib
{
    /// <summary>
    /// The base defaults are a null command name and a Run that returns false, so a subclass that
    /// overrides neither handles nothing and always fails.
    /// </summary>
    public class ModuleHandlerClass
    {
        /// <summary>
        /// Key for the single unnamed parameter of a step; the build-check handler reads its log
        /// path from it.
        /// </summary>
        public const string PARAM_BASIC = "BASICPARAMETER";

        protected TxTestSuite mySuite;
        /// <summary>
        /// Set at the start of each Run; LogMessage reports against whatever test was stored last,
        /// so logging before Run uses a stale test or null.
        /// </summary>
        protected TxTestSuiteScript.TestSuiteTestGroupTest myTest;

        public virtual string HandledCommand { get { return null; } }
        public virtual bool Run(Dictionary<string, string> parameters, TxTestSuiteScript.TestSuiteTestGroupTest test) { return false; }
        
        public ModuleHandlerClass(TxTestSuite suite)
        {
            mySuite = suite;
        }

        protected void LogMessage(string text)
        {
            mySuite.LogStatus(myTest, TxTestMessageTypeEnum.Message, text);
        }

        /// <summary>
        /// Logs first and then blocks the calling thread, truncating to whole milliseconds, e.g.
        /// 2.5 seconds becomes 2500 ms.
        /// </summary>
        protected void Sleep(double seconds)
        {
            LogMessage("Sleeping " + seconds + " seconds...");
            System.Threading.Thread.Sleep((int)(seconds * 1000));
        }
    }

    public class Module_QuitBusinessOne : ModuleHandlerClass
    {
        public override string HandledCommand { get { return "QuitBusinessOne"; } }

        public Module_QuitBusinessOne(TxTestSuite suite) : base(suite)
        {
        }

        public override bool Run(Dictionary<string, string> parameters, TxTestSuiteScript.TestSuiteTestGroupTest test)
        {
            myTest = test;

            LogMessage("QuitBusinessOne...");
            return KillAllProcesses();                        
        }

        /// <summary>
        /// Reset at the start of KillAllProcesses and set by StopProcess; it decides whether the
        /// forced-kill pass runs.
        /// </summary>
        bool myWasAProcessStopped;
        private void StopProcess(Process process)
        {
            if (process != null)
            {
                LogMessage("Stopping process: " + process.ProcessName);
                // Only a close request; the flag is set whether or not the window accepts it, so
                // the kill pass runs anyway.
                process.CloseMainWindow();
                myWasAProcessStopped = true;
                Sleep(5);
            }
        }

        private void KillProcess(Process process)
        {
            // Skips processes that already exited after the close request and the wait.
            if (process != null && !process.HasExited)
            {
                LogMessage("Killing process: " + process.ProcessName);
                process.Kill();
                Sleep(5);
            }
        }

        private bool KillAllProcesses()
        {
            myWasAProcessStopped = false;
            // Each slot keeps only the last matching process, so earlier processes with the same
            // name are neither closed nor killed.
            Process p1 = null, p2 = null, p3 = null, p4 = null;
            Process[] ps = Process.GetProcesses();
            foreach (Process p0 in ps)
            {
                try { if (p0.ProcessName == null) continue; } catch (InvalidOperationException) { continue; } // ended meanwhile: Mono reads names lazily
                Debug.WriteLine("Title: " + p0.MainWindowTitle + ", " + p0.ProcessName);
                if (p0.ProcessName == "SAP Business One") p1 = p0;
                if (p0.ProcessName == "SAPBOU~1") p2 = p0;
                // The third slot also matches any process whose main window title starts with
                // "Adobe".
                if (p0.ProcessName == "Acrobat" || p0.MainWindowTitle.StartsWith("Adobe")) p3 = p0;
                if (p0.ProcessName == "BxPPSAddOn") p4 = p0;                
            }
            // Returns true both when nothing matched and after stopping, so this step never
            // reports failure.
            if (p4 == null && p1 == null && p2 == null && p3 == null) return true;
            StopProcess(p4);
            StopProcess(p1);
            StopProcess(p3);
            // Forced termination follows a gentle close request, and also runs whenever the second
            // client process was found, since it never receives a close request.
            if (myWasAProcessStopped || p2 != null)
            {
                Sleep(15);
                KillProcess(p4);
                KillProcess(p1);
                KillProcess(p2);
                KillProcess(p3);
            }            
            return true;
        }
    }

    class Module_PackageAddOn : ModuleHandlerClass
    {
        const string PARAM_SOURCEARD = "SourceARD";
        const string PARAM_DESTINATION = "Destination";
        const string XPARAM_ZIPEXE = "ZIPProgram";

        public override string HandledCommand { get { return "PackageAddOn"; } }

        public Module_PackageAddOn(TxTestSuite suite)
            : base(suite)
        {
        }

        public override bool Run(Dictionary<string, string> parameters, TxTestSuiteScript.TestSuiteTestGroupTest test)
        {
            myTest = test;

            // The Dictionary indexer throws KeyNotFoundException if the step omits this parameter.
            string filePath = parameters[PARAM_SOURCEARD];
            // Replace changes every ".ard" in the path, not only the extension; e.g. C:\b\a.ard
            // gives C:\b\a.exe.
            string fileEXE = filePath.Replace(".ard", ".exe");

            if (!File.Exists(filePath)) { LogMessage("Cannot find input ARD file: " + filePath); return false; }
            if (!File.Exists(fileEXE)) { LogMessage("Cannot find input EXE file: " + fileEXE); return false; }

            string outFilePath = parameters[PARAM_DESTINATION];
            string zipEXE = mySuite.GetVariableMandatory(XPARAM_ZIPEXE);
            
            string outputFolder = Path.GetDirectoryName(outFilePath);
            // GetDirectoryName gives an empty string for a bare file name, in which case no folder
            // is created.
            if (!string.IsNullOrEmpty(outputFolder) && !Directory.Exists(outputFolder)) Directory.CreateDirectory(outputFolder);

            // The archive command adds to an existing file, so deleting first makes sure the zip
            // holds only these two files.
            if (File.Exists(outFilePath)) File.Delete(outFilePath);

            LogMessage("PackageAddOn Source=" + filePath + " Dest=" + outFilePath);
            
            Process process = mySuite.RunCommand(zipEXE,
                "a -tzip \"" + outFilePath + "\" \"" + filePath + "\" \"" + fileEXE + "\"",
                true, 900, null);
            // Success is judged solely by an exit code of 0.
            if (process.ExitCode == 0) return true;
            return false;            
        }
    }

    public class Module_CheckVSBuildResults : ModuleHandlerClass
    {
        public override string HandledCommand { get { return "CheckVSBuildResults"; } }

        public Module_CheckVSBuildResults(TxTestSuite suite) : base(suite)
        {
        }

        public override bool Run(Dictionary<string, string> parameters, TxTestSuiteScript.TestSuiteTestGroupTest test)
        {
            myTest = test;

            string inputFilePath = parameters[PARAM_BASIC];
            LogMessage("Checking build results from file: " + inputFilePath);
            
            string[] lines;
            try
            {
                lines = File.ReadAllLines(inputFilePath);
            }
            catch (Exception lEx)
            {  
                LogMessage("Error: "+ lEx.Message);
                return false;
            }

            if (lines.Length < 2) { LogMessage("Not enough lines in log, error"); return false; }
            // The summary is taken from the second-to-last line; e.g. "Rebuild All: 3 succeeded, 0
            // failed, 1 skipped" matches, and the lazy .*? lets other text sit between the label
            // and each count.
            string resLine = lines[lines.Length - 2];            
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"Rebuild All:.*?([0-9]+) succeeded,.*?([0-9]+) failed,.*?([0-9]+) skipped");
            System.Text.RegularExpressions.Match match = reg.Match(resLine);
            if (!match.Success) { LogMessage("Last line didn't match regex, error: " + resLine ); return false; } 
            int iSuccess = int.Parse(match.Groups[1].Value);
            int iFailed = int.Parse(match.Groups[2].Value);
            int iSkipped = int.Parse(match.Groups[3].Value);
            LogMessage("Build results: " + iSuccess + " succeeded, " + iFailed + " failed");
            // Only the failed count decides; "2 succeeded, 1 failed" fails the step even though
            // builds succeeded.
            if (iFailed > 0) return false;            
            return true;
        }
    }

    /// <summary>
    /// Defaults to a trusted connection with no server name; the fields are public and set directly
    /// by callers.
    /// </summary>
    public class TxDatabaseConnectionParams
    {
        public string Username;
        public string Password;
        public bool UseTrustedConnection = true;
        public string ServerName = null;
    }
}
