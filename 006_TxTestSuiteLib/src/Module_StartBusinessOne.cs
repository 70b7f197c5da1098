using System;
using System.Collections.Generic;
using TXTesterLibrary;

namespace TxTestSuiteLib
{
    /// <summary>
    /// Starts the client program named by the suite variable SAPBusinessOneProgram, logged in with
    /// the step's company, user and password, and returns once its UI API answers.
    /// </summary>
    public class Module_StartBusinessOne : ModuleHandlerClass
    {
        const int WAIT_SECONDS = 60;

        public override string HandledCommand { get { return "StartBusinessOne"; } }

        public Module_StartBusinessOne(TxTestSuite suite) : base(suite)
        {
        }

        public override bool Run(Dictionary<string, string> parameters, TxTestSuiteScript.TestSuiteTestGroupTest test)
        {
            myTest = test;

            if (TxTestSuite.IsEmpty(mySuite.SAPBusinessOneExe)) { LogMessage("Variable SAPBusinessOneProgram is not defined"); return false; }

            string args = "";
            string value;
            if (parameters.TryGetValue("Company", out value)) args += " \"/company:" + value + "\"";
            if (parameters.TryGetValue("Username", out value)) args += " \"/user:" + value + "\"";
            if (parameters.TryGetValue("Password", out value)) args += " \"/password:" + value + "\"";

            LogMessage("StartBusinessOne: " + mySuite.SAPBusinessOneExe + " company " + (parameters.TryGetValue("Company", out value) ? value : ""));
            System.Diagnostics.Process process = mySuite.RunCommand(mySuite.SAPBusinessOneExe, args.Trim(), false, 0, null);

            // The client is up once a UI API session can be opened, the way the test executor opens it.
            for (int i = 0; i < WAIT_SECONDS; i++)
            {
                if (process.HasExited) { LogMessage("Business One exited, exit code: " + process.ExitCode); return false; }
                try
                {
                    using (TXTestApplication app = new TXTestApplication())
                    {
                        app.Connect(null);
                        LogMessage("Business One is running, company: " + app.CompanyName);
                    }
                    return true;
                }
                catch (Exception)
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
            LogMessage("Business One did not answer within " + WAIT_SECONDS + " seconds");
            return false;
        }
    }
}
