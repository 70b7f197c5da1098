/*
 * Loads an XML test-suite script and an optional sibling ".config.xml", builds a variable table
 * from its define and include items, and runs a chosen list of tests in order, stopping at the
 * first failure. Load must run first: it fills the variable dictionary, the executor settings, the
 * set names and the parent group links that GetTestNodesForSet and Run rely on. Run then creates
 * the shared test application and the tracked-process dictionary. Each test is either handed to a
 * script executor (an XML test file or a WinForm application) or has its block items dispatched
 * one by one to handlers for execute, sleep, module calls and database backup or restore. Progress
 * and child-process output go out through LogStatusHandler and CommandOutputHandler, and both are
 * silenced once Quit is set.
 */
namespace TxTestSuiteLib
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Diagnostics;
  using System.Windows.Forms;
  using System.IO;
  using System.Xml.Serialization;
  using TxTestSuiteScript;
  using TxTestSuiteConfig;
  using TXTesterLibrary;
  using BradeRia;

  /// <summary>
  /// Holds the loaded suite, its config and its variables for the life of the object; Dispose
  /// releases only the mobile application distributor.
  /// </summary>
  public class TxTestSuite : IDisposable
  {
    /// <summary>
    /// Run passes a null test for suite-wide messages such as the final success or failure, so
    /// handlers must accept null.
    /// </summary>
    public delegate void TxTestLogStatus(TestSuiteTestGroupTest test, TxTestMessageTypeEnum mtype, string message);

    /// <summary>
    /// Called only through LogStatus, which skips it while Quit is true.
    /// </summary>
    public TxTestLogStatus LogStatusHandler;

    public delegate void TxTestCommandOutputHandler(string text);

    /// <summary>
    /// Receives each line of redirected standard output from processes started by RunCommand; the
    /// line is null when a stream ends, and the call comes from the process's asynchronous reader
    /// rather than the caller's thread.
    /// </summary>
    public TxTestCommandOutputHandler CommandOutputHandler;

    /// <summary>
    /// Load fills this from the define named by CONF_SAPEXE; it stays null when the suite does not
    /// define it.
    /// </summary>
    public string SAPBusinessOneExe;
    public string TestExecutorProgram;
    public string TestExecutorGUIProgram;
    /// <summary>
    /// Load replaces this default only when the matching define exists and is non-empty.
    /// </summary>
    public string TestExecutorProgramPlusParams = "/conslog";
    
    /// <summary>
    /// Load sets this to the TestXMLDirectory define or, failing that, the folder of the suite
    /// file; every test file and log path is combined with it.
    /// </summary>
    public string TestFileXMLDirectory;
    /// <summary>
    /// Timeout for foreground commands in Cmd_Execute and ExecuteCommand: 1200 seconds is 1,200,000
    /// ms passed to WaitForExit.
    /// </summary>
    public int TestFileXMLTimeoutSeconds = 1200;
    /// <summary>
    /// When true, ExecuteTestFile passes "/ns" to the script executor.
    /// </summary>
    public bool IgnoreScreenshotTags = false;
    /// <summary>
    /// CreateFlashMovie adds "/movie" for every file test; CreateMoviesForVideoTests adds it only
    /// for tests whose Video flag is set.
    /// </summary>
    public bool CreateFlashMovie = false;
    public bool UseInteractiveTestRunner = false;
    /// <summary>
    /// Adds "/disableuserconfirmations" together with the encoded connection string to each file
    /// test.
    /// </summary>
    public bool DisableUserConfirmations = false;
    public bool CreateMoviesForVideoTests = false;
    public bool VoiceInMovies = false;
    /// <summary>
    /// With VoiceInMovies on, a non-empty selection becomes "/voice:&lt;selection&gt;"; null or
    /// empty gives a bare "/voice".
    /// </summary>
    public string VoiceSelectionForMovies = null;

    /// <summary>
    /// Only stops LogStatus and command output from reaching the handlers; it does not stop a run
    /// on its own.
    /// </summary>
    public bool Quit;

    /// <summary>
    /// Names of defines that Load reads after all variables are loaded.
    /// </summary>
    protected const string CONF_TESTPROGRAM = "TestExecutorProgram";
    protected const string CONF_TESTGUIPROGRAM = "TestExecutorGUIProgram";
    protected const string CONF_TESTPROGRAMPLUSPARAMS = "TestExecutorProgramPlusParams";
    protected const string CONF_TESTXMLDIR = "TestXMLDirectory";
    protected const string CONF_SAPEXE = "SAPBusinessOneProgram";

    /// <summary>
    /// Besides the setter, autobackup items in a test block switch this at run time through
    /// Cmd_AutoBackupTag, and the value carries over to later tests.
    /// </summary>
    protected bool myAutomaticBackupEnabled = false;
    protected string myAutomaticBackupFilename;
    public bool AutomaticBackupEnabled { set { myAutomaticBackupEnabled = value; } }
    public string AutomaticBackupFilename { set { myAutomaticBackupFilename = value; } }
    protected bool myAutomaticBackupFullBackup = false;
    public bool AutomaticBackupFullBackup { set { myAutomaticBackupFullBackup = value; } }
    /// <summary>
    /// Remembers the autobackup item that last enabled backups.
    /// </summary>
    protected TestSuiteTestGroupTestAutoBackup myAutomaticBackupLastTag = null;

    private TestSuite myTestSuite;
    private TestSuiteConfig myTestSuiteConfig;
    public TestSuiteConfig TestSuiteConfig { get { return myTestSuiteConfig; } }

    /// <summary>
    /// LoadSets appends to this list without clearing it, so a second Load adds the names again.
    /// </summary>
    protected List<string> mySetNames;
    public List<string> SetNames { get { return mySetNames; } }

    /// <summary>
    /// Created by InitDefinedVariables during Load; until then GetVariable and
    /// SubstituteStringWithVariables throw because the dictionary is null.
    /// </summary>
    private Dictionary<string, string> myDefinedVariables;
    /// <summary>
    /// Holds the most recent process started by RunCommand; each new start overwrites it.
    /// </summary>
    private Process myCurrentlyRunningCommand;
    /// <summary>
    /// Keys are the started processes and the value is always true. Run creates it, so RunCommand
    /// needs Run to have been entered. Foreground commands are removed after they finish, which
    /// leaves only background ones for KillAllStartedProcesses.
    /// </summary>
    private Dictionary<Process, bool> myRunningProcessList;
    /// <summary>
    /// Shared by every script-file test in one Run; executors are told not to dispose it, and Run's
    /// using block does.
    /// </summary>
    private TXTestApplication myTestApplication;
    private BXMobileTester.MobileApplicationDistributor myMobileApplicationDistributor = null;

    /// <summary>
    /// Resolved by a database query each time it appears in a substituted string, after all user
    /// variables have been applied.
    /// </summary>
    const string CURRENTDB_DYNAMICVAR = "${#CURRENTCOMPANYDBNAME}";

    public TxTestSuite()
    {
      mySetNames = new List<string>();
      myDatabaseConnectionParams = new TxDatabaseConnectionParams();
      myMobileApplicationDistributor = new BXMobileTester.MobileApplicationDistributor();
      InitializeModuleHandlers();
    }

    /// <summary>
    /// Cmd_CallModule takes the first handler whose HandledCommand matches, so the order of these
    /// adds decides which handler wins when names collide.
    /// </summary>
    private void InitializeModuleHandlers()
    {
      myModuleHandlers = new List<ModuleHandlerClass>();
      myModuleHandlers.Add(new Module_StartBusinessOne(this));
      myModuleHandlers.Add(new Module_QuitBusinessOne(this));
      myModuleHandlers.Add(new Module_CheckVSBuildResults(this));
      myModuleHandlers.Add(new Module_PackageAddOn(this));
    }

    protected TxDatabaseConnectionParams myDatabaseConnectionParams;
    public TxDatabaseConnectionParams DatabaseConnectionParams { get { return myDatabaseConnectionParams; } }

    /// <summary>
    /// An item with an empty name is ignored. The value is expanded only with variables known at
    /// that moment, so a define can refer only to earlier ones: with A="x" then B="${A}\y", B
    /// becomes "x\y", while in the reverse order B keeps the literal "${A}\y".
    /// </summary>
    protected void LoadVariable(TestSuiteDefine def)
    {
      if (!IsEmpty(def.Name))
      {
        string str = SubstituteStringWithVariables(def.Value);

        // For path types, ".." segments are collapsed textually against the segment before them.
        // For example "C:\a\b\..\c" becomes "C:\a\c". A leading ".." with nothing before it to
        // collapse, as in the relative "..\..\x", is kept.
        if (def.TypeSpecified && def.Type == TestSuiteDefineType.path)
        {
          // Only backslashes separate segments; forward slashes stay inside a segment and are not
          // collapsed.
          string[] absolutePathSplit = str.Split('\\');
          List<string> absolutePathList = new List<string>();
          // Going above the first segment also removes it: "C:\a\..\..\b" keeps [C:], then [C:,
          // a], then [C:], then [], and ends as "b".
          foreach (string path_part in absolutePathSplit)
            if (path_part == ".." && absolutePathList.Count > 0 && absolutePathList[absolutePathList.Count - 1] != "..")
              absolutePathList.RemoveAt(absolutePathList.Count - 1);
            else
              absolutePathList.Add(path_part);
          str = string.Join("\\", absolutePathList.ToArray());
        }

        // A later define with the same name replaces the earlier value, including the built-in
        // values from InitDefinedVariables.
        if (!myDefinedVariables.ContainsKey(def.Name))
          myDefinedVariables.Add(def.Name, str);
        else
          myDefinedVariables[def.Name] = str;
      }
    }

    /// <summary>
    /// The file name is used as written, without variable substitution, and a relative name
    /// resolves against the process's current directory. A missing file returns quietly when ignore
    /// is set; otherwise it shows a modal message box and loading goes on.
    /// </summary>
    protected void IncludeDefinitions(string fileName, bool ignore)
    {
      if (!File.Exists(fileName))
      {
        if (!ignore)
        {
          string errstr = "Error: Includable file '" + fileName + "' doesn't exist.";
          MessageBox.Show(errstr);
          Debug.WriteLine(errstr);
        }
        return;
      }

      TestSuite includeSuite = TxTestSuiteScript.ReadXml(fileName);

      // Only define items are kept, so include items inside an included file are not followed.
      List<object> onlyDefineItems = new List<object>();
      foreach (object item in includeSuite.Items)
        if (item is TestSuiteDefine)
          onlyDefineItems.Add(item);

      object[] onlyDefineItemsArray = new object[onlyDefineItems.Count];
      onlyDefineItems.CopyTo(onlyDefineItemsArray, 0);

      // Included defines join the same table in place, so they can refer to defines loaded before
      // the include item and can be overridden by later ones.
      LoadVariables(onlyDefineItemsArray);

    }

    /// <summary>
    /// Walks the top-level items in document order, so includes and defines take effect in the
    /// order they appear.
    /// </summary>
    protected void LoadVariables()
    {
      LoadVariables(myTestSuite.Items);
    }

    protected void LoadVariables(object[] items)
    {
      foreach (object item in items)
      {
        if (item is TestSuiteInclude)
        {
          TestSuiteInclude include = (TestSuiteInclude)item;
          IncludeDefinitions(include.FileName, include.Ignore);
        }

        if (item is TestSuiteDefine)
          LoadVariable((TestSuiteDefine)item);
      }
    }

    /// <summary>
    /// Throws a plain Exception naming the variable when it is not defined.
    /// </summary>
    public string GetVariableMandatory(string varName)
    {
      string returnvalue = GetVariable(varName);
      if (returnvalue == null)
        throw new Exception("Required variable not found: " + varName);
      return returnvalue;
    }

    /// <summary>
    /// Returns null for an unknown name, because TryGetValue leaves the out value at its default.
    /// </summary>
    public string GetVariable(string varName)
    {
      string returnvalue;
      myDefinedVariables.TryGetValue(varName, out returnvalue);
      return returnvalue;
    }

    /// <summary>
    /// Each defined name is replaced in a single pass, in dictionary enumeration order. A value
    /// that itself holds "${Y}" is expanded only if Y's turn comes after that value has been
    /// inserted. Unknown "${...}" tokens are left in the text unchanged, and null input returns
    /// null.
    /// </summary>
    public string SubstituteStringWithVariables(string str)
    {
      if (str == null) return null;

      string retstr = str;
      foreach (string key in myDefinedVariables.Keys)
        retstr = retstr.Replace("${" + key + "}", myDefinedVariables[key]);

      // The query runs only when the token is present, so strings without it never touch the
      // database.
      if (retstr.Contains(CURRENTDB_DYNAMICVAR))
      {
        string currentdbname = GetCurrentConnectedSAPCompanyDBName();
        retstr = retstr.Replace(CURRENTDB_DYNAMICVAR, currentdbname);
      }

      return retstr;
    }

    /// <summary>
    /// Opens the local default SQL Server instance's master database with Windows authentication
    /// and reads the database of the first session whose program_name matches the client name in
    /// the query, excluding the common database. It returns "&lt;UNKNOWN&gt;" when no row is found;
    /// connection and query errors propagate to the caller.
    /// </summary>
    private string GetCurrentConnectedSAPCompanyDBName()
    {
      System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(@"Integrated Security=SSPI;database=master;server=(local)");
      string sqlstr = @"SELECT dbs.name FROM sysprocesses, sys.databases as dbs WHERE program_name = 'SAP Business One' AND dbs.database_id = sysprocesses.dbid AND dbs.name <> 'SBO-COMMON'";
      System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sqlstr, conn);

      conn.Open();
      System.Data.SqlClient.SqlDataReader rdr = cmd.ExecuteReader();
      string retStr = "<UNKNOWN>";
      if (rdr.Read())
      {
        retStr = rdr.GetSqlValue(0).ToString();
      }
      conn.Close();
      return retStr;
    }


    private string GetExeDirectory()
    {
      System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
      string codeBase = assembly.CodeBase;
      if (codeBase.StartsWith("file:///")) codeBase = new Uri(codeBase).LocalPath;

      string directory = Path.GetDirectoryName(codeBase);
      return directory;
    }

    /// <summary>
    /// Collects the names of every set, from every test-sets item, in document order.
    /// </summary>
    protected void LoadSets()
    {
      foreach (object obj in myTestSuite.Items)
      {
        if (obj is TestSuiteTestSets)
        {
          TestSuiteTestSets ts = (TestSuiteTestSets)obj;
          foreach (TestSuiteTestSetsTestSet tests in ts.TestSet)
          {
            mySetNames.Add(tests.Name);
          }
        }
      }
    }

    /// <summary>
    /// The config path replaces the last four characters of the suite path: "suite.xml" becomes
    /// "suite.config.xml". Without that file TestSuiteConfig is null, and WinForm tests then fail.
    /// </summary>
    public void Load(string filename)
    {
      myTestSuite = TxTestSuiteScript.ReadXml(filename);

      string confFile = filename.Substring(0, filename.Length - 4) + ".config.xml";
      if (File.Exists(confFile))
      {
        myTestSuiteConfig = TxTestSuiteConfig.ReadXml(confFile);
      }
      else
      {
        myTestSuiteConfig = null;
      }

      string xmlSuiteDirectory = Path.GetDirectoryName(filename);
      // Built-in variables are added before the suite's defines, so defines can use them and can
      // also overwrite them.
      InitDefinedVariables(xmlSuiteDirectory);

      LoadVariables();
      TestExecutorGUIProgram = GetVariable(CONF_TESTGUIPROGRAM);
      TestExecutorProgram = GetVariable(CONF_TESTPROGRAM);
      if (!IsEmpty(GetVariable(CONF_TESTPROGRAMPLUSPARAMS))) TestExecutorProgramPlusParams = GetVariable(CONF_TESTPROGRAMPLUSPARAMS);
      // A non-empty TestXMLDirectory define wins; otherwise test files are looked up next to the
      // suite file.
      if (!IsEmpty(GetVariable(CONF_TESTXMLDIR))) TestFileXMLDirectory = GetVariable(CONF_TESTXMLDIR); else TestFileXMLDirectory = xmlSuiteDirectory;
      SAPBusinessOneExe = GetVariable(CONF_SAPEXE);

      LoadSets();
      // Runs last, and only links tests directly inside top-level groups to their group.
      SetParentGroups();
    }

    /// <summary>
    /// DATETIMESTAMP is fixed once per Load in yyyyMMddHHmm form, so every use within that load
    /// shares one value.
    /// </summary>
    private void InitDefinedVariables(string xmlSuiteDirectory)
    {
      myDefinedVariables = new Dictionary<string, string>();
      myDefinedVariables.Add("TestExeDirectory", GetExeDirectory());
      myDefinedVariables.Add("WorkingDirectory", Directory.GetCurrentDirectory());
      myDefinedVariables.Add("DATETIMESTAMP", DateTime.Now.ToString("yyyyMMddHHmm"));
      myDefinedVariables.Add("TestSuiteXMLDirectory", xmlSuiteDirectory);
    }

    protected void SetParentGroups()
    {
      foreach (object item in myTestSuite.Items)
      {
        if (item is TestSuiteTestGroup)
        {
          TestSuiteTestGroup group = (TestSuiteTestGroup)item;
          foreach (object testitem in group.Items)
          {
            if (testitem is TestSuiteTestGroupTest)
            {
              ((TestSuiteTestGroupTest)testitem).ParentGroup = group;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the suite's top-level items as read, without filtering by set.
    /// </summary>
    public object[] TestItems
    {
      get { return myTestSuite.Items; }
    }

    internal void LogStatus(TestSuiteTestGroupTest test, TxTestMessageTypeEnum mtype, string message)
    {
      if (LogStatusHandler != null && !Quit) LogStatusHandler(test, mtype, message);
    }

    /// <summary>
    /// Tries each tracked process twice with growing waits before Process.Kill ends it. Exceptions
    /// are logged per process so that one failure does not stop the rest.
    /// </summary>
    public void KillAllStartedProcesses()
    {
      if (myRunningProcessList != null)
      {
        // Entries are not removed here, so a killed process stays in the dictionary until Run
        // replaces it.
        foreach (Process process in myRunningProcessList.Keys)
        {
          if (process != null)
          {
            try
            {
              // Checking HasExited before each attempt means a process that ends during the first
              // wait is not killed a second time.
              if (!process.HasExited) KillProcess(process, "Killing proc/2: ", 2000);
              if (!process.HasExited) KillProcess(process, "Killing proc/3: ", 5000);
            }
            catch (Exception ex)
            {
              Debug.WriteLine("ProcKill exception: " + ex.ToString());
            }
          }
        }
      }
    }

    /// <summary>
    /// Blocks the calling thread for sleepTime milliseconds before the kill, so a process that
    /// survives both attempts costs up to 7 seconds.
    /// </summary>
    private void KillProcess(Process process, string textOnDebugWriteLineBeforeProcessName, int sleepTime)
    {
      Debug.WriteLine(textOnDebugWriteLineBeforeProcessName + process.ProcessName);
      System.Threading.Thread.Sleep(sleepTime);
      process.Kill();
    }

    /// <summary>
    /// Stops the static script executor first, then kills the external processes started during the
    /// run.
    /// </summary>
    public void AbortRun()
    {
      TXTestScriptExecutor.StopRun();
      KillAllStartedProcesses();
    }

    /// <summary>
    /// Kills only the most recently started command, even if earlier background commands are still
    /// running.
    /// </summary>
    public void StopCurrentlyRunningCommand()
    {
      if (myCurrentlyRunningCommand != null) myCurrentlyRunningCommand.Kill();
    }

    /// <summary>
    /// Output is forwarded line by line to CommandOutputHandler. When waiting, the timeout is in
    /// seconds. If it passes first, the process is left running and still returned, and reading its
    /// ExitCode afterwards throws; ExecuteTestBlock's catch then reports the test as failed.
    /// </summary>
    internal Process RunCommand(string exeName, string commandLine, bool waitForExit, int timeoutSeconds, string workingDirectory)
    {
      Process process = new Process();
      SetProcessStartInfo(exeName, commandLine, workingDirectory, process);
      process.OutputDataReceived += RunCmd_OutputDataReceived;

      Debug.WriteLine("Starting " + process.StartInfo.FileName + " with parameters: " + process.StartInfo.Arguments);

      process.Start();
      process.BeginOutputReadLine();

      // Set before waiting, so StopCurrentlyRunningCommand called from another thread can end a
      // foreground command during the wait.
      myCurrentlyRunningCommand = process;

      if (waitForExit)
      {
        process.WaitForExit(1000 * timeoutSeconds);
        if (process.HasExited) process.WaitForExit(); // lets the asynchronous output reach its end first
      }

      // Added only after the wait, so a foreground command is tracked just until its caller
      // removes it.
      myRunningProcessList.Add(process, true);

      return process;
    }

    /// <summary>
    /// UseShellExecute must be false for standard output to be redirected. With no working
    /// directory given, the folder of exeName is used; for a bare name such as "cmd.exe" that
    /// folder is an empty string, which leaves the current directory in effect.
    /// </summary>
    private static void SetProcessStartInfo(string exeName, string commandLine, string workingDirectory, Process process)
    {
      process.StartInfo.UseShellExecute = false;
      process.StartInfo.CreateNoWindow = true;
      process.StartInfo.FileName = exeName;
      process.StartInfo.Arguments = commandLine;
      process.StartInfo.RedirectStandardOutput = true;
      process.StartInfo.WorkingDirectory = IsEmpty(workingDirectory) ? Path.GetDirectoryName(exeName) : workingDirectory;
    }

    public static bool IsEmpty(string str)
    {
      return string.IsNullOrEmpty(str);
    }

    private void RunCmd_OutputDataReceived(object sender, DataReceivedEventArgs e)
    {
      if (CommandOutputHandler != null && !Quit) CommandOutputHandler(e.Data);
    }

    /// <summary>
    /// Produces "Y" or "N" for integrated security, then user and password, joined by "###"; for
    /// example an untrusted login "u" with password "p" gives "N###u###p", and a trusted one gives
    /// "Y######". The server name is set on the builder but is not part of the returned text.
    /// </summary>
    protected string CreateConnectionStringEncodedHack()
    {
      System.Data.SqlClient.SqlConnectionStringBuilder conBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
      if (IsEmpty(DatabaseConnectionParams.ServerName))
        conBuilder.DataSource = "(local)";
      else
        conBuilder.DataSource = DatabaseConnectionParams.ServerName;
      conBuilder.IntegratedSecurity = DatabaseConnectionParams.UseTrustedConnection;
      if (!DatabaseConnectionParams.UseTrustedConnection)
      {
        conBuilder.UserID = DatabaseConnectionParams.Username;
        conBuilder.Password = DatabaseConnectionParams.Password;
      }

      return (conBuilder.IntegratedSecurity ? "Y" : "N") + "###" + conBuilder.UserID + "###" + conBuilder.Password;
    }

    /// <summary>
    /// Runs a separate executor with its own new test application and only the "/fullbackup:" and
    /// connection arguments; its exit code is not checked, so the run goes on either way.
    /// </summary>
    protected void DoFullBackup()
    {
      if (LogStatusHandler != null)
        LogStatus(null, TxTestMessageTypeEnum.Message, "Doing full backup to " + myAutomaticBackupFilename);

      var cmd = new List<string>();
      cmd.Add("/fullbackup:" + myAutomaticBackupFilename);
      cmd.Add("/connectionstring:" + CreateConnectionStringEncodedHack());

      using (TXTestScriptExecutor executor = new TXTestScriptExecutor(new TXTestApplication(), new BxTestExecutorParameters(), ""))
      {
        executor.Start(cmd.ToArray(), false, -999, false, true);
      }
    }

    /// <summary>
    /// Maps the test's platform to the string given to SetMobileEnvironment; any other value maps
    /// to null.
    /// </summary>
    protected string GetPlatform(PlatformType platformType)
    {
      switch (platformType)
      {
        case PlatformType.SBO:
          return "SBO";
        case PlatformType.WinForm:
          return "WinForm";
        case PlatformType.Android:
          return "Android";
        case PlatformType.iOS:
          return "iOS";
        case PlatformType.WinUniversal:
          return "WinUniversal";
        default:
          return null;
      }
    }

    /// <summary>
    /// Handles two modes. Without a WinForm application id, the test file and its ".log.xml" path
    /// are passed first, followed by the flags. With an id, those two paths are left out and the
    /// test's child items supply the files. Any exception is logged as a failed test and returns
    /// false.
    /// </summary>
    private bool ExecuteTestFile(TestSuiteTestGroupTest test)
    {
      LogStatus(test, TxTestMessageTypeEnum.StartedTest, "Execute test file: " + test.Filename);
      try
      {
        List<string> commandLineArgs = new List<string>();

        // the test to execute
        if (string.IsNullOrEmpty(test.WinFormApplicationId))
        {
          commandLineArgs.Add(Path.Combine(TestFileXMLDirectory, test.Filename));
          commandLineArgs.Add(Path.Combine(TestFileXMLDirectory, test.Filename + ".log.xml"));
        }

        // various flags to pass to the test executor
        if (DisableUserConfirmations)
        {
          commandLineArgs.Add("/disableuserconfirmations");
          // When automatic backup is also on, the connection string appears twice in the argument
          // list.
          commandLineArgs.Add("/connectionstring:" + CreateConnectionStringEncodedHack());
        }

        if (IgnoreScreenshotTags)
          commandLineArgs.Add("/ns");
        if (CreateFlashMovie || (CreateMoviesForVideoTests && test.Video))
        {
          commandLineArgs.Add("/movie");
          if (VoiceInMovies)
          {
            if (VoiceSelectionForMovies != null && VoiceSelectionForMovies.Length > 0)
              commandLineArgs.Add("/voice:" + VoiceSelectionForMovies);
            else
              commandLineArgs.Add("/voice");
          }
        }
        if (myAutomaticBackupEnabled)
        {
          commandLineArgs.Add("/autobackup:" + myAutomaticBackupFilename);
          commandLineArgs.Add("/connectionstring:" + CreateConnectionStringEncodedHack());
        }

        if (string.IsNullOrEmpty(test.WinFormApplicationId))
        {
          TXTestScriptExecutor executor = null;
          try
          {
            executor = new TXTestScriptExecutor(myTestApplication, new BxTestExecutorParameters(), TestFileXMLDirectory);
            // Without an explicit platform the executor gets null and the test's mobile
            // application id as stored.
            string platform = test.PlatformSpecified ? GetPlatform(test.Platform) : null;

            executor.SetMobileEnvironment(myMobileApplicationDistributor, test.MobileApplicationId, platform);

            // Keeps the shared myTestApplication alive for later tests; Run's using block disposes
            // it at the end.
            executor.DisposeTestApplication = false;
            executor.Start(commandLineArgs.ToArray(), false, -999, false, true);
          }
          finally
          {
            if (executor != null) executor.Dispose();
          }
          // ExitCode is static, so it is read after the executor is disposed and reflects the last
          // executor run in the process.
          if (TXTestScriptExecutor.ExitCode == 0)
          {
            LogStatus(test, TxTestMessageTypeEnum.FinishedTest, "Finished, exit code: " + TXTestScriptExecutor.ExitCode);
            return true;
          }
          else
          {
            LogStatus(test, TxTestMessageTypeEnum.FailedTest, "Failed, exit code: " + TXTestScriptExecutor.ExitCode);
            return false;
          }
        }
        else
        {
          if (TestSuiteConfig == null)
            throw new Exception("No config file found for WinForm test!");

          List<string> winFormArgList = new List<string>();
          foreach (var item in test.Items)
          {
            // Every child item must be a WinTest; any other type throws InvalidCastException here,
            // which the outer catch reports as a failed test.
            var formTest = (TestSuiteTestGroupTestWinTest)item;
            winFormArgList.Add(Path.Combine(TestFileXMLDirectory, formTest.Filename));
          }

          TestSuiteConfigApplication formApp = null;
          // The first application in the config with a matching id is used.
          foreach (var app in TestSuiteConfig.Items)
          {
            if (app.Id == test.WinFormApplicationId)
            {
              formApp = app;
              break;
            }
          }
          if (formApp == null)
            throw new Exception("No application found in config file matching id " + test.WinFormApplicationId);

          commandLineArgs.Add("/executable:" + formApp.WinFormExecutable);
          commandLineArgs.Add("/arguments:" + formApp.WinFormArguments);
          commandLineArgs.Add("/connectionstring:" + TestSuiteConfig.ConnectionString);
          commandLineArgs.Add("/hanaschema:" + TestSuiteConfig.HANASchema);

          // Each WinForm test gets its own application object rather than the shared one.
          var wft = new TXTesterLibraryWinForm.TXTestApplication();
          using (TXTesterLibraryWinForm.TXTestScriptExecutor executor = new TXTesterLibraryWinForm.TXTestScriptExecutor(wft))
          {
            executor.DisposeTestApplication = false;
            executor.Start(commandLineArgs.ToArray(), false, 0, false, true, winFormArgList);
          }
          if (TXTesterLibraryWinForm.TXTestScriptExecutor.ExitCode == 0)
          {
            LogStatus(test, TxTestMessageTypeEnum.FinishedTest, "Finished, exit code: " + TXTesterLibraryWinForm.TXTestScriptExecutor.ExitCode);
            return true;
          }
          else
          {
            LogStatus(test, TxTestMessageTypeEnum.FailedTest, "Failed, exit code: " + TXTesterLibraryWinForm.TXTestScriptExecutor.ExitCode);
            return false;
          }
        }
      }
      catch (Exception ex)
      {
        LogStatus(test, TxTestMessageTypeEnum.FailedTest, "Failed, error: " + ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Substitution writes the expanded text back into the item, so running the same item again
    /// sees the expanded command, and a current-database token is not looked up a second time.
    /// </summary>
    private bool Cmd_Execute(TestSuiteTestGroupTest test, TestSuiteTestGroupTestExecute cmd)
    {
      LogStatus(test, TxTestMessageTypeEnum.Message, "Execute: " + cmd.Command);

      string commandBeforeSubstitution = cmd.Command;
      cmd.Command = SubstituteStringWithVariables(cmd.Command);
      cmd.WorkingDirectory = SubstituteStringWithVariables(cmd.WorkingDirectory);

      if (cmd.Command != commandBeforeSubstitution) LogStatus(test, TxTestMessageTypeEnum.Message, "(Real command: " + cmd.Command + ")");

      string exe, cmdline;
      // For a quoted command such as "\"C:\p q\a.exe\" -x", the text after the first quote gives
      // exe "C:\p q\a.exe", and the arguments start two characters after the closing quote,
      // skipping the quote and one separator, giving "-x". At least one character must follow the
      // closing quote, or Substring throws.
      if (cmd.Command.StartsWith("\""))
      {
        string quickmessigescape = cmd.Command.Substring(1);
        exe = quickmessigescape.Substring(0, quickmessigescape.IndexOf("\""));
        cmdline = quickmessigescape.Substring(quickmessigescape.IndexOf("\"") + 2);
      }
      else if (cmd.Command.Contains(" "))
      {
        exe = cmd.Command.Substring(0, cmd.Command.IndexOf(" "));
        cmdline = cmd.Command.Substring(cmd.Command.IndexOf(" ") + 1);
      }
      else
      {
        exe = cmd.Command;
        cmdline = "";
      }

      bool waitforexit = true;
      if (cmd.BackgroundSpecified && cmd.Background) waitforexit = false;

      Process process = RunCommand(exe, cmdline, waitforexit, TestFileXMLTimeoutSeconds, cmd.WorkingDirectory);

      // Background processes stay in myRunningProcessList so KillAllStartedProcesses can end them
      // later; their exit codes are never checked.
      if (!waitforexit)
      {
        if (process == null)
        {
          LogStatus(test, TxTestMessageTypeEnum.Message, "Failed");
          return false;
        }
        else
        {
          LogStatus(test, TxTestMessageTypeEnum.Message, "Running in background...");
          return true;
        }
      }

      // Removed so a later kill pass does not touch a process that has already finished.
      myRunningProcessList.Remove(process);

      // IgnoreExitCode turns any exit code into success, though the code is still logged.
      if (!cmd.IgnoreExitCode && process.ExitCode != 0)
      {
        LogStatus(test, TxTestMessageTypeEnum.Message, "Failed, exit code: " + process.ExitCode);
        return false;
      }
      else
      {
        LogStatus(test, TxTestMessageTypeEnum.Message, "Finished, exit code: " + process.ExitCode);
        return true;
      }
    }

    /// <summary>
    /// Like Cmd_Execute but with exe and arguments already separate and no substitution here. The
    /// working directory is left empty, so the exe's folder is used, and any non-zero exit code
    /// always counts as failure.
    /// </summary>
    private bool ExecuteCommand(TestSuiteTestGroupTest test, string exe, string args, bool waitForExit)
    {
      string workDir = null;

      LogStatus(test, TxTestMessageTypeEnum.Message, "Execute: " + exe + " " + args);

      Process process = RunCommand(exe, args, waitForExit, TestFileXMLTimeoutSeconds, workDir);

      if (!waitForExit)
      {
        if (process == null)
        {
          LogStatus(test, TxTestMessageTypeEnum.Message, "Failed");
          return false;
        }
        else
        {
          LogStatus(test, TxTestMessageTypeEnum.Message, "Running in background...");
          return true;
        }
      }

      myRunningProcessList.Remove(process);

      if (!false && process.ExitCode != 0)
      {
        LogStatus(test, TxTestMessageTypeEnum.Message, "Failed, exit code: " + process.ExitCode);
        return false;
      }
      else
      {
        LogStatus(test, TxTestMessageTypeEnum.Message, "Finished, exit code: " + process.ExitCode);
        return true;
      }
    }

    /// <summary>
    /// The log shows whole seconds while the sleep keeps fractions: 2.5 logs "Sleeping 2 seconds"
    /// and sleeps 2500 ms.
    /// </summary>
    private bool Cmd_Sleep(TestSuiteTestGroupTest test, TestSuiteTestGroupTestSleep cmd)
    {
      LogStatus(test, TxTestMessageTypeEnum.Message, "Sleeping " + (int)cmd.Seconds + " seconds");
      System.Threading.Thread.Sleep((int)(1000f * cmd.Seconds));
      return true;
    }

    /// <summary>
    /// Matching uses exact, case-sensitive string equality on the module name. Parameter values are
    /// expanded, and "BASICPARAMETER" is set last, so it overrides a Param of the same name. With
    /// no matching handler it returns false, which fails the block.
    /// </summary>
    private bool Cmd_CallModule(TestSuiteTestGroupTest test, TestSuiteTestGroupTestCallModule cmd)
    {
      LogStatus(test, TxTestMessageTypeEnum.Message, "CallModule: " + cmd.Name);
      foreach (ModuleHandlerClass mod in myModuleHandlers)
      {
        if (mod.HandledCommand == cmd.Name)
        {
          Dictionary<string, string> param = new Dictionary<string, string>();
          if (cmd.Param != null)
            foreach (TestSuiteTestGroupTestCallModuleParam p in cmd.Param)
              param[p.Name] = SubstituteStringWithVariables(p.Value);
          param["BASICPARAMETER"] = SubstituteStringWithVariables(cmd.Parameter);

          return mod.Run(param, test);
        }
      }

      return false;
    }

    /// <summary>
    /// Expanded on each use; if OSQLEXE is undefined, the literal "${OSQLEXE}" is used as the
    /// program name and starting it throws.
    /// </summary>
    private string MSSQL_OSQLExe { get { return SubstituteStringWithVariables("${OSQLEXE}"); } }

    /// <summary>
    /// Brackets a name and doubles any "]": "my]db" becomes "[my]]db]". A name already starting
    /// with "[" and null or empty names are returned unchanged.
    /// </summary>
    private static string QuoteSqlIdentifier(string name)
    {
      if (IsEmpty(name) || name.StartsWith("[")) return name;
      return "[" + name.Replace("]", "]]") + "]";
    }

    /// <summary>
    /// Doubles single quotes for use inside a SQL string literal: "a'b" becomes "a''b".
    /// </summary>
    private static string EscapeSqlString(string str)
    {
      return str == null ? null : str.Replace("'", "''");
    }

    private bool BackupDatabase(TestSuiteTestGroupTest test, string databaseServer, string databaseName, string backupFilename, string backupsetName, bool overwrite, bool differential)
    {
      databaseServer = SubstituteStringWithVariables(databaseServer);
      databaseName = SubstituteStringWithVariables(databaseName);
      backupFilename = SubstituteStringWithVariables(backupFilename);
      backupsetName = SubstituteStringWithVariables(backupsetName);

      // Options are comma-joined and prefixed once with WITH: a set name "S" with overwrite gives
      // "NAME='S' ", then "NAME='S' , INIT ", and finally "WITH NAME='S' , INIT ".
      string options = "";
      if (differential) options = "DIFFERENTIAL ";
      if (!IsEmpty(backupsetName)) options = options + (!IsEmpty(options) ? ", " : "") + "NAME='" + EscapeSqlString(backupsetName) + "' ";
      if (overwrite) options = options + (!IsEmpty(options) ? ", " : "") + "INIT ";
      if (!IsEmpty(options)) options = "WITH " + options;

      // osql's -S selects the server, -E uses Windows authentication and -Q runs the single query
      // and exits.
      string args = "-S \"{0}\" -E -Q\"BACKUP DATABASE {1} TO disk = '{2}' {3}\" ";
      args = string.Format(args, databaseServer, QuoteSqlIdentifier(databaseName), EscapeSqlString(backupFilename), options);

      if (!ExecuteCommand(test, MSSQL_OSQLExe, args, true)) return false;
      else return true;
    }

    private bool RestoreDatabase(TestSuiteTestGroupTest test, string databaseServer, string databaseName, string backupFilename)
    {
      databaseServer = SubstituteStringWithVariables(databaseServer);
      databaseName = SubstituteStringWithVariables(databaseName);
      backupFilename = SubstituteStringWithVariables(backupFilename);

      // REPLACE lets the restore overwrite an existing database of that name.
      string options = "WITH REPLACE ";

      string args = "-S \"{0}\" -E -Q\"RESTORE DATABASE {1} FROM disk = '{2}' {3}\" ";
      args = string.Format(args, databaseServer, QuoteSqlIdentifier(databaseName), EscapeSqlString(backupFilename), options);

      if (!ExecuteCommand(test, MSSQL_OSQLExe, args, true)) return false;
      else return true;
    }

    private bool Cmd_BackupDatabase(TestSuiteTestGroupTest test, TestSuiteTestGroupTestBackupDatabase cmd)
    {
      // Overwrite counts only when the attribute is present, and a differential backup is never
      // requested from here.
      return BackupDatabase(test, cmd.DatabaseServer, cmd.DatabaseName, cmd.BackupFilename, cmd.BackupSetName, cmd.OverwriteSpecified ? cmd.Overwrite : false, false);
    }

    private bool Cmd_RestoreDatabase(TestSuiteTestGroupTest test, TestSuiteTestGroupTestRestoreDatabase cmd)
    {
      return RestoreDatabase(test, cmd.DatabaseServer, cmd.DatabaseName, cmd.BackupFilename);
    }

    /// <summary>
    /// Only non-empty fields are passed, after expansion. A fresh module instance is used rather
    /// than the one in myModuleHandlers.
    /// </summary>
    private bool Cmd_StartBusinessOne(TestSuiteTestGroupTest test, TestSuiteTestGroupTestStartBusinessOne cmd)
    {
      Dictionary<string, string> param = new Dictionary<string, string>();
      if (!IsEmpty(cmd.Company)) param["Company"] = SubstituteStringWithVariables(cmd.Company);
      if (!IsEmpty(cmd.Username)) param["Username"] = SubstituteStringWithVariables(cmd.Username);
      if (!IsEmpty(cmd.Password)) param["Password"] = SubstituteStringWithVariables(cmd.Password);

      return new Module_StartBusinessOne(this).Run(param, test);
    }

    private bool Cmd_QuitBusinessOne(TestSuiteTestGroupTest test, TestSuiteTestGroupTestQuitBusinessOne cmd)
    {
      Dictionary<string, string> param = new Dictionary<string, string>();

      return new Module_QuitBusinessOne(this).Run(param, test);
    }

    /// <summary>
    /// Enabling makes every later file test in this and later runs add "/autobackup:" until a
    /// disabling item is met; the tag itself always succeeds.
    /// </summary>
    private bool Cmd_AutoBackupTag(TestSuiteTestGroupTest test, TestSuiteTestGroupTestAutoBackup cmd)
    {
      if (cmd.Enable)
      {
        myAutomaticBackupEnabled = true;
        myFirstBackupAfterEnable = true;
        myAutomaticBackupLastTag = cmd;
        LogStatus(test, TxTestMessageTypeEnum.Message, "Automatic backups enabled");
      }
      else
      {
        myAutomaticBackupEnabled = false;
        LogStatus(test, TxTestMessageTypeEnum.Message, "Automatic backups disabled");
      }
      return true;
    }

    protected bool myFirstBackupAfterEnable = false;

    /// <summary>
    /// Dispatches on item type. Only a failed Execute logs FailedTest here; other failures return
    /// false quietly. Web test items are skipped because CheckAndHandleWebTests already ran them,
    /// and unrecognised item types count as success.
    /// </summary>
    private bool HandleItem(TestSuiteTestGroupTest test, object item)
    {
      if (item is TestSuiteTestGroupTestCallModule)
      {
        if (!Cmd_CallModule(test, item as TestSuiteTestGroupTestCallModule))
          return false;
      }
      else
        if (item is TestSuiteTestGroupTestSleep)
        {
          if (!Cmd_Sleep(test, item as TestSuiteTestGroupTestSleep))
            return false;
        }
        else
          if (item is TestSuiteTestGroupTestExecute)
          {
            if (!Cmd_Execute(test, item as TestSuiteTestGroupTestExecute))
            {
              LogStatus(test, TxTestMessageTypeEnum.FailedTest, "Failed");
              return false;
            }
          }
          else
            if (item is TestSuiteTestGroupTestBackupDatabase)
            {
              if (!Cmd_BackupDatabase(test, item as TestSuiteTestGroupTestBackupDatabase))
                return false;
            }
            else
              if (item is TestSuiteTestGroupTestRestoreDatabase)
              {
                if (!Cmd_RestoreDatabase(test, item as TestSuiteTestGroupTestRestoreDatabase))
                  return false;
              }
              else
                if (item is TestSuiteTestGroupTestStartBusinessOne)
                {
                  if (!Cmd_StartBusinessOne(test, item as TestSuiteTestGroupTestStartBusinessOne))
                    return false;
                }
                else
                  if (item is TestSuiteTestGroupTestQuitBusinessOne)
                  {
                    if (!Cmd_QuitBusinessOne(test, item as TestSuiteTestGroupTestQuitBusinessOne))
                      return false;
                  }
                  else
                    if (item is TestSuiteTestGroupTestAutoBackup)
                    {
                      if (!Cmd_AutoBackupTag(test, item as TestSuiteTestGroupTestAutoBackup))
                        return false;
                    }
                    else
                      if (item is TestSuiteTestGroupTestWebTest)
                      {
                      }
      return true;
    }

    /// <summary>
    /// Needs the WebTest.SeleniumServer and WebTest.WebSite defines; a missing one throws
    /// KeyNotFoundException. The database name comes from the connected client through
    /// GetSBOConnectedDatabaseName.
    /// </summary>
    protected DraleRenCore NewWebTestCore()
    {
      var seleniumServer = myDefinedVariables["WebTest.SeleniumServer"];
      var webSite = myDefinedVariables["WebTest.WebSite"];
      var returnobj = new DraleRenCore(seleniumServer);
      var dbname = GetSBOConnectedDatabaseName();
      returnobj.SetupDBConnection("(local)", "", "", true, dbname);
      returnobj.Setup(webSite, 50);
      return returnobj;
    }

    /// <summary>
    /// Gathers every web test in the block into one batch, run before any other item. Teardown runs
    /// only when the batch does not throw, but the core is always disposed.
    /// </summary>
    private void CheckAndHandleWebTests(TestSuiteTestGroupTest test)
    {
      List<string> webtestlist = new List<string>();
      foreach (var item in test.Items)
        if (item is TestSuiteTestGroupTestWebTest)
          webtestlist.Add(GetTestFilenameWithPath(((TestSuiteTestGroupTestWebTest)item).Filename));

      if (webtestlist.Count > 0)
      {
        var testcore = NewWebTestCore();
        try
        {
          testcore.RunWebTests(webtestlist);
          testcore.Teardown();
        }
        finally
        {
          if (testcore != null) testcore.Dispose();
        }
      }

    }

    /// <summary>
    /// Any exception from the web batch or an item ends the block as a failed test, with the
    /// exception written to debug output.
    /// </summary>
    private bool ExecuteTestBlock(TestSuiteTestGroupTest test)
    {
      LogStatus(test, TxTestMessageTypeEnum.StartedTest, "Execute test file: " + test.Filename);
      try
      {
        // handle the Web tests first by executing them in one batch
        CheckAndHandleWebTests(test);

        foreach (object item in test.Items)
        {
          if (!HandleItem(test, item))
            return false;
        }
      }
      catch (Exception ex)
      {
        LogStatus(test, TxTestMessageTypeEnum.FailedTest, "Error: " + ex.Message);
        Debug.WriteLine(ex);
        return false;
      }

      LogStatus(test, TxTestMessageTypeEnum.FinishedTest, "Finished");
      return true;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so a test is a file test when it has a non-empty Filename
    /// or a WinForm application id; otherwise its items run as a block.
    /// </summary>
    private bool ExecuteTest(TestSuiteTestGroupTest test)
    {
      if (test.Filename != null && test.Filename.Length > 0 || !string.IsNullOrEmpty(test.WinFormApplicationId))
      {
        bool retvalue = ExecuteTestFile(test);
        return retvalue;
      }
      else
      {
        return ExecuteTestBlock(test);
      }
    }

    protected List<ModuleHandlerClass> myModuleHandlers;

    [STAThread]
    public void Run(List<TestSuiteTestGroupTest> tests)
    {
      // The test application is started once and shared by all file tests in this run.
      myTestApplication = new TXTestApplication();
      using (myTestApplication)
      {
        myTestApplication.Run();

        // A new dictionary each run, so processes left from an earlier run are no longer tracked
        // for killing.
        myRunningProcessList = new Dictionary<Process, bool>();

        bool finished = true;
        // The full backup, if requested, is taken before the first test.
        if (this.myAutomaticBackupFullBackup)
          DoFullBackup();
        TestSuiteTestGroupTest lastRunTest = null;
        // Tests run in list order, and the first failure stops the loop.
        foreach (TestSuiteTestGroupTest test in tests)
        {
          if (!ExecuteTest(test))
          {
            // On failure, receivers get FinishedAllFail twice: first naming the test, then with
            // "Failed".
            LogStatus(null, TxTestMessageTypeEnum.FinishedAllFail, "Failed at test " + test.Name);
            finished = false;
            lastRunTest = test;
            break;
          }
        }
        if (finished)
          LogStatus(null, TxTestMessageTypeEnum.FinishedAllSuccess, "Success");
        else
        {
          LogStatus(null, TxTestMessageTypeEnum.FinishedAllFail, "Failed");

          // Only tests with a Filename have a log to show. It is opened with its associated
          // program, and if none can open it, only the path is logged.
          if (lastRunTest != null && !IsEmpty(lastRunTest.Filename))
          {
            string logFilename = GetTestLogFilenameWithPath(lastRunTest);
            if (File.Exists(logFilename))
              try { Process.Start(logFilename); } catch (System.ComponentModel.Win32Exception) { LogStatus(null, TxTestMessageTypeEnum.Message, "See log: " + logFilename); }
            else
              LogStatus(null, TxTestMessageTypeEnum.Message, logFilename + " doesn't exist.");
          }
        }

        TXTestScriptExecutor.WriteCommandCountersToLogAndReinitialize();
      }
    }

    /// <summary>
    /// Strips a trailing ".xml" before adding the suffix: "a.xml" gives "a.log.xml", whereas the
    /// overload below turns "a.xml" into "a.xml.log.xml".
    /// </summary>
    public string GetTestLogFilenameWithPath(TestSuiteTestGroupTestWinTest test)
    {
      string shortLogName = test.Filename.EndsWith(".xml") ? test.Filename.Substring(0, test.Filename.Length - 4) : test.Filename;
      return Path.Combine(TestFileXMLDirectory, shortLogName + ".log.xml");
    }

    public string GetTestLogFilenameWithPath(TestSuiteTestGroupTest test)
    {
      return GetTestFilenameWithPath(test.Filename + ".log.xml");
    }

    public string GetTestFilenameWithPath(string fileName)
    {
      return Path.Combine(TestFileXMLDirectory, fileName);
    }

    /// <summary>
    /// Same check as ExcludeNodeFromSet; whether a match means include or exclude is decided by
    /// GetAllTestsInGroupForSet.
    /// </summary>
    protected bool IncludeNodeInSet(TestSuiteTestGroupTest test, string selectSet)
    {
      return ExcludeFromOrIncludeInNodeFromSet(test, selectSet);
    }

    protected bool ExcludeNodeFromSet(TestSuiteTestGroupTest test, string selectSet)
    {
      return ExcludeFromOrIncludeInNodeFromSet(test, selectSet);
    }

    /// <summary>
    /// True when any child item of the test implements the set-marker interface with exactly this
    /// set name; a null set name is always false.
    /// </summary>
    private bool ExcludeFromOrIncludeInNodeFromSet(TestSuiteTestGroupTest test, string selectSet)
    {
      if (selectSet == null) return false;
      if (test.Items != null)
      {
        foreach (var item in test.Items)
        {
          if (item is ITestSuiteTestGroupTestExcludeFromOrIncludeInSet)
          {
            ITestSuiteTestGroupTestExcludeFromOrIncludeInSet sis = (ITestSuiteTestGroupTestExcludeFromOrIncludeInSet)item;
            if (sis.SetName == selectSet)
              return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// If the group has an include-in-set item for setName, every test is taken except those marked
    /// with the set; otherwise only tests marked with the set are taken. For set "Q", a group with
    /// IncludeInSet "Q" and tests t1 (marked Q) and t2 returns [t2]; without it, the result is
    /// [t1].
    /// </summary>
    protected List<TestSuiteTestGroupTest> GetAllTestsInGroupForSet(TestSuiteTestGroup group, string setName)
    {
      List<TestSuiteTestGroupTest> retlist = new List<TestSuiteTestGroupTest>();
      if (group.Items != null)
      {
        bool hasIncludeListForThisSet = false;
        foreach (var item in group.Items) // Here we're scanning the group conditions.
          if (item is TestSuiteTestGroupIncludeInSet)
            if (((TestSuiteTestGroupIncludeInSet)item).SetName == setName)
              hasIncludeListForThisSet = true;
        foreach (var item in group.Items) // This loop is where we scan individual items.
        {
          if (item is TestSuiteTestGroupTest) // If it's an individual item that
            // we're scanning...
          {
            TestSuiteTestGroupTest itemTest = (TestSuiteTestGroupTest)item;
            if (hasIncludeListForThisSet)
            {
              if (!ExcludeNodeFromSet(itemTest, setName)) // If the item itself is not excluded
                retlist.Add((TestSuiteTestGroupTest)item); // Add it.
            }
            else
            {
              if (IncludeNodeInSet(itemTest, setName)) // If the item itself is included
                retlist.Add((TestSuiteTestGroupTest)item); // Add it.
            }
          }
        }
      }
      return retlist;
    }

    /// <summary>
    /// Concatenates the matching tests of each top-level group in document order; tests outside
    /// groups are never returned.
    /// </summary>
    public List<TestSuiteTestGroupTest> GetTestNodesForSet(string setName)
    {
      List<TestSuiteTestGroupTest> retlist = new List<TestSuiteTestGroupTest>();
      foreach (object obj in myTestSuite.Items)
      {
        if (obj is TestSuiteTestGroup)
        {
          TestSuiteTestGroup group = (TestSuiteTestGroup)obj;
          retlist.AddRange(GetAllTestsInGroupForSet(group, setName));
        }
      }
      return retlist;
    }

    /// <summary>
    /// Runs the executor's "/libfn1" function, which writes the name into a static field. The field
    /// is reset to "?" first, and errors are swallowed, so a failure returns "?".
    /// </summary>
    public string GetSBOConnectedDatabaseName()
    {
      var args = new List<string>();
      args.Add("/libfn1");
      try
      {
        TXTestScriptExecutor.LibFNResult_DatabaseName = "?";
        using (var exec = new TXTestScriptExecutor(new TXTestApplication(), new BxTestExecutorParameters(), ""))
        {
          exec.Start(args.ToArray(), false, -999, false, true);
        }
      }
      catch
      {
      }
      return TXTestScriptExecutor.LibFNResult_DatabaseName;
    }

    /// <summary>
    /// The field is set to null after disposal, so a second call does nothing.
    /// </summary>
    public void Dispose()
    {
      if (myMobileApplicationDistributor != null)
      {
        myMobileApplicationDistributor.Dispose();
        myMobileApplicationDistributor = null;
      }
    }
  }
}
