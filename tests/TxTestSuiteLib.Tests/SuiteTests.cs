/*
 * Each test writes a TestSuite XML into a fresh temp folder, loads it into TxTestSuite and checks
 * the result. The checks cover variable expansion, set selection, process handling and the status
 * reported through the handlers. The runner test calls the console Main and compares its console
 * output line by line. The commands use /bin and /proc, so these tests expect a Unix-like host.
 */
using System;
using System.IO;
using System.Linq;
using TxTestSuiteLib;
using Xunit;

public class SuiteTests : IDisposable
{
  readonly string dir = Path.Combine(Path.GetTempPath(), "txsuite-" + Guid.NewGuid().ToString("N"));

  public SuiteTests() { Directory.CreateDirectory(dir); }
  public void Dispose() { Directory.Delete(dir, true); }

  string Write(string name, string body)
  {
    string path = Path.Combine(dir, name);
    // Every suite file gets the TestSuite root with its namespace around the given body.
    File.WriteAllText(path, "<TestSuite xmlns=\"http://tempuri.org/TxTestSuiteScript.xsd\">" + body + "</TestSuite>");
    return path;
  }

  [Fact]
  public void Load_ExpandsDefinesAndIncludesInDocumentOrder()
  {
    // Trace: A = alpha and C = before. The include then sets B = alpha-inc and redefines C =
    // fromInclude, and the missing include is skipped because Ignore is true. So D becomes
    // fromInclude/alpha-inc/${Z}, leaving the unknown ${Z} as written. The path define collapses
    // b\.. to give C:\a\c.
    string inc = Write("inc.xml", "<Define Name='B' Value='${A}-inc'/><Define Name='C' Value='fromInclude'/>"
      + "<TestGroup><IncludeInSet SetName='x'/><Test Name='ignored'/></TestGroup>");
    string suite = Write("suite.xml", "<Define Name='A' Value='alpha'/><Define Name='C' Value='before'/>"
      + "<Include FileName='" + inc + "'/><Include FileName='missing.xml' Ignore='true'/>"
      + "<Define Name='D' Value='${C}/${B}/${Z}'/><Define Name='P' Type='path' Value='C:\\a\\b\\..\\c'/>"
      + "<TestSets><TestSet Name='smoke'/><TestSet Name='full'/></TestSets>");
    using (var s = new TxTestSuite())
    {
      s.Load(suite);
      Assert.Equal("fromInclude/alpha-inc/${Z}", s.GetVariable("D"));
      Assert.Equal("C:\\a\\c", s.GetVariable("P"));
      Assert.Equal(new[] { "smoke", "full" }, s.SetNames.ToArray());
      Assert.True(File.Exists(Path.Combine(s.GetVariable("TestExeDirectory"), "TxTestSuiteLib.dll")));
      Assert.Equal(dir, s.TestFileXMLDirectory);
    }
  }

  [Fact]
  public void Load_KeepsLeadingParentSegmentsOfARelativePathDefine()
  {
    // Only y\.. collapses; the leading ..\..\ has nothing before it to cancel and stays.
    string suite = Write("suite.xml", "<Define Name='R' Type='path' Value='..\\..\\x\\y\\..\\z'/>");
    using (var s = new TxTestSuite())
    {
      s.Load(suite);
      Assert.Equal("..\\..\\x\\z", s.GetVariable("R"));
    }
  }

  [Fact]
  public void GetTestNodesForSet_GroupIncludeTakesAllButMarkedTests()
  {
    // Group 1 is in "full": a counts, b is excluded by its own mark, and c also joins "smoke".
    // Group 2 has no set, so only d is taken, through its own IncludeInSet, and e is in no set.
    string suite = Write("suite.xml",
      "<TestGroup><IncludeInSet SetName='full'/><Test Name='a'/><Test Name='b'><ExcludeFromSet SetName='full'/></Test>"
      + "<Test Name='c'><IncludeInSet SetName='smoke'/></Test></TestGroup>"
      + "<TestGroup><Test Name='d'><IncludeInSet SetName='smoke'/></Test><Test Name='e'/></TestGroup>");
    using (var s = new TxTestSuite())
    {
      s.Load(suite);
      Assert.Equal("a c", string.Join(" ", s.GetTestNodesForSet("full").Select(t => t.Name)));
      Assert.Equal("c d", string.Join(" ", s.GetTestNodesForSet("smoke").Select(t => t.Name)));
      // Each returned test points back to the TestGroup item it came from.
      Assert.Same(s.TestItems[0], s.GetTestNodesForSet("full")[0].ParentGroup);
    }
  }

  [Fact]
  public void Runner_StopsAtFirstFailingTestWithExitCode1()
  {
    // t1 echoes ${W} expanded to "one", t2 exits with 3 and fails, and t3 must never start. The
    // runner then returns 1.
    string suite = Write("suite.xml", "<Define Name='W' Value='one'/><TestGroup><IncludeInSet SetName='s'/>"
      + "<Test Name='t1'><Execute Command='/bin/echo ${W}'/></Test>"
      + "<Test Name='t2'><Execute Command='/bin/sh -c \"exit 3\"'/></Test>"
      + "<Test Name='t3'><Execute Command='/bin/echo three'/></Test></TestGroup>");
    var output = new StringWriter();
    TextWriter old = Console.Out;
    Console.SetOut(output);
    int exit;
    try { exit = TxTestSuiteRunner.Program.Main(new[] { suite, "s" }); }
    finally { Console.SetOut(old); }
    string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    Assert.Equal(1, exit);
    Assert.Equal(new[] {
      "[StartedTest] t1: Execute test file: ", "[Message] t1: Execute: /bin/echo ${W}", "[Message] t1: (Real command: /bin/echo one)",
      "out> one", "[Message] t1: Finished, exit code: 0", "[FinishedTest] t1: Finished",
      "[StartedTest] t2: Execute test file: ", "[Message] t2: Execute: /bin/sh -c \"exit 3\"",
      "[Message] t2: Failed, exit code: 3", "[FailedTest] t2: Failed",
      "[FinishedAllFail] Failed at test t2", "[FinishedAllFail] Failed" }, lines);
  }

  [Fact]
  public void KillAllStartedProcesses_EndsARunningBackgroundCommand()
  {
    // The shell prints its PID via $$, then exec replaces it with sleep under the same PID, so
    // output[0] is the PID of the sleep. The handler adds under a lock.
    string suite = Write("suite.xml", "<TestGroup><IncludeInSet SetName='s'/>"
      + "<Test Name='bg'><Execute Background='true' Command='/bin/sh -c \"echo $$; exec sleep 60\"'/></Test></TestGroup>");
    var output = new System.Collections.Generic.List<string>();
    using (var s = new TxTestSuite())
    {
      s.CommandOutputHandler = text => { lock (output) output.Add(text); };
      s.Load(suite);
      s.Run(s.GetTestNodesForSet("s"));
      s.KillAllStartedProcesses();
    }
    string proc = "/proc/" + output[0];
    // Polls for up to 50 × 100 ms = 5 s for /proc/<pid> to disappear.
    for (int i = 0; i < 50 && Directory.Exists(proc); i++) System.Threading.Thread.Sleep(100);
    bool running = Directory.Exists(proc);
    // Kills any leftover sleep so a failed assertion does not leave it running for 60 s.
    if (running) System.Diagnostics.Process.GetProcessById(int.Parse(output[0])).Kill();
    Assert.False(running);
  }

  [Fact]
  public void Run_WinFormTestWithoutConfigFails()
  {
    // A test with a WinFormApplicationId must fail at once when no config file is found.
    string suite = Write("suite.xml", "<TestGroup><IncludeInSet SetName='s'/><Test Name='w' WinFormApplicationId='app1'><WinTest Filename='w.xml'/></Test></TestGroup>");
    var log = new System.Collections.Generic.List<string>();
    using (var s = new TxTestSuite())
    {
      s.LogStatusHandler = (t, m, text) => log.Add(m + " " + text);
      s.Load(suite);
      s.Run(s.GetTestNodesForSet("s"));
    }
    Assert.Equal(new[] { "StartedTest Execute test file: ", "FailedTest Failed, error: No config file found for WinForm test!",
      "FinishedAllFail Failed at test w", "FinishedAllFail Failed" }, log.ToArray());
  }

  [Fact]
  public void Run_FailedScriptTestPointsToItsLogAndStartBusinessOneNeedsARunningClient()
  {
    // Created beforehand so the failed script test has a log file to point to.
    File.WriteAllText(Path.Combine(dir, "missing.xml.log.xml"), "<log/>");
    // /bin/false exits with 1, so starting Business One fails and log[3] reports the failure at
    // sbo. The second run, on set b, fails on the missing script, and its last message names the
    // log.
    string suite = Write("suite.xml", "<Define Name='SAPBusinessOneProgram' Value='/bin/false'/><TestGroup>"
      + "<Test Name='sbo'><IncludeInSet SetName='a'/><StartBusinessOne Company='C'/></Test>"
      + "<Test Name='f' Filename='missing.xml'><IncludeInSet SetName='b'/></Test></TestGroup>");
    var log = new System.Collections.Generic.List<string>();
    using (var s = new TxTestSuite())
    {
      s.LogStatusHandler = (t, m, text) => log.Add(m + " " + text);
      s.Load(suite);
      s.Run(s.GetTestNodesForSet("a"));
      s.Run(s.GetTestNodesForSet("b"));
    }
    Assert.Contains("Message Business One exited, exit code: 1", log);
    Assert.Equal("FinishedAllFail Failed at test sbo", log[3]);
    Assert.Equal("Message See log: " + Path.Combine(dir, "missing.xml.log.xml"), log.Last());
  }
}
