using System;

namespace TXTesterLibrary
{
    /// <summary>
    /// TXTestExecutor &lt;script.xml&gt; &lt;log.xml&gt; /conslog [switches]: runs the script against the
    /// running client and returns the executor's exit code.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            using (TXTestScriptExecutor executor = new TXTestScriptExecutor(new TXTestApplication(), new BxTestExecutorParameters(), ""))
                executor.Start(args, false, -999, false, false);
            return TXTestScriptExecutor.ExitCode;
        }
    }
}
