using System;
using TxTestSuiteLib;

namespace TxTestSuiteRunner
{
  /// <summary>
  /// Suite runner: TxTestSuiteRunner.exe &lt;suite.xml&gt; &lt;set name&gt;. Prints the status lines and
  /// the commands' output; exits with 1 when the run failed.
  /// </summary>
  public static class Program
  {
    [STAThread]
    public static int Main(string[] args)
    {
      if (args.Length != 2) { Console.Error.WriteLine("Usage: TxTestSuiteRunner <suite.xml> <set name>"); return 2; }
      bool failed = false;
      using (TxTestSuite suite = new TxTestSuite())
      {
        suite.LogStatusHandler = (test, mtype, message) =>
        {
          if (mtype == TxTestMessageTypeEnum.FinishedAllFail) failed = true;
          Console.WriteLine("[" + mtype + "] " + (test != null ? test.Name + ": " : "") + message);
        };
        suite.CommandOutputHandler = text => { if (text != null) Console.WriteLine("out> " + text); };
        suite.Load(args[0]);
        suite.Run(suite.GetTestNodesForSet(args[1]));
      }
      return failed ? 1 : 0;
    }
  }
}
