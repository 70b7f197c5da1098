/*
 * Drives a test run. Start parses the command-line switches, connects to the client through the
 * TXTestApplication, deserializes the script XML and hands its Items to RunCommands, which passes
 * them one at a time through ExecuteCommand and the Execute dispatcher. Call, RunScriptlet and the
 * recursive RunCommands share the instance's variables, scriptlet definitions and current-row
 * table, so a value set in a called script or scriptlet is still visible to its caller afterwards.
 * The exit code, stop flag and per-command counters are static, so every executor in the process
 * shares them; Start resets the exit code and stop flag at the beginning of each run. Each
 * command's outcome goes into its ExecutionStatus, and the finally block in Start serializes the
 * script with those statuses as the log, closes the movie input and reports completion to the
 * front end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

using SAPbouiCOM;
using BxLibCore;

namespace TXTesterLibrary
{
    /// <summary>
    /// Runs a BXTestScript file command by command against the connected client and writes the
    /// script back as a log, each command carrying its ExecutionStatus. The run stops at the first
    /// failing command that does not ignore errors. ExitCode: 0 passed, 1 checkpoint failure,
    /// 2 script error, 3 program error, 4 stopped by StopRun.
    /// </summary>
    public class TXTestScriptExecutor : IDisposable
    {
        /// <summary>
        /// The codes are ordered by severity because SetExitCode only ever raises the code: with 1
        /// already set, setting 0 or 1 changes nothing and setting 3 gives 3.
        /// </summary>
        public const int EXIT_OK = 0;
        public const int EXIT_CHECKPOINTFAILURE = 1;
        public const int EXIT_SCRIPTERROR = 2;
        public const int EXIT_PROGRAMERROR = 3;
        public const int EXIT_STOPPED = 4;

        /// <summary>Form type of the client's message box; its buttons are items "1", "2", "3".</summary>
        public const string MESSAGEBOX_FORMTYPE = "0";
        /// <summary>
        /// How long the auto-click thread watches for a message box; ActivateMenu waits this plus
        /// 500 ms for the thread to finish.
        /// </summary>
        private const int AUTOCLICK_MILLIS = 3000;
        /// <summary>
        /// Pixels per instance for the Cascade strategy: instance 2 is placed at 40,40.
        /// </summary>
        private const int CASCADE_OFFSET = 20;

        /// <summary>
        /// Static, so it accumulates across every executor in the process until Start resets it; it
        /// is read through ExitCode.
        /// </summary>
        private static int theExitCode = EXIT_OK;
        /// <summary>
        /// Volatile because StopRun may set it from another thread while RunCommands polls it
        /// before each command.
        /// </summary>
        private static volatile bool theStopRequested = false;
        /// <summary>
        /// Keyed by command name without its prefix and shared by all runs; it is locked on itself
        /// both when counting and when written out.
        /// </summary>
        private static Dictionary<string, int> theCommandCounters = new Dictionary<string, int>();
        /// <summary>
        /// Copied from the parameters in Start so that the static WriteLog can echo to the console
        /// without an instance.
        /// </summary>
        private static bool theConsoleLog = false;

        private TXTestApplication myApp;
        private BxTestExecutorParameters myParameters;
        private string myTestXMLDirectory;
        private IBxTesterGUI myGUI = new DummyTesterGUI();
        /// <summary>
        /// Script variables referenced as ${name}; the main script, called scripts and scriptlets
        /// all share them, so values survive across those boundaries.
        /// </summary>
        private Dictionary<string, string> myVariables = new Dictionary<string, string>();
        /// <summary>
        /// Current row per qualified item ID, set by LocateRow and passed to each
        /// TXTestCommandContext.
        /// </summary>
        private Dictionary<string, int> myCurrentRows = new Dictionary<string, int>();
        /// <summary>
        /// Scriptlets by name, registered when their DefineScriptlet runs; a later definition with
        /// the same name replaces the earlier one.
        /// </summary>
        private Dictionary<string, BXTestScriptDefineScriptlet> myScriptlets = new Dictionary<string, BXTestScriptDefineScriptlet>();
        private ExpressionLibrary myExpressionLibrary = new ExpressionLibrary();
        /// <summary>
        /// Created on first use by the LanguageDictionary property.
        /// </summary>
        private TXLanguageDictionary myLanguageDictionary;
        private string myScriptFile;
        private string myLogFile;
        /// <summary>
        /// Log folder plus the script name without extension; the screenshot files and the movie
        /// input file are named from it.
        /// </summary>
        private string myMovieBase;
        /// <summary>
        /// Non-null only while a movie is recorded; ExecuteCommand and ActivateMenu test it to
        /// decide whether to take screenshots.
        /// </summary>
        private StreamWriter myMovieInput;
        /// <summary>
        /// Numbers screenshots from 1 in a three-digit format.
        /// </summary>
        private int myScreenshotCounter;
        /// <summary>
        /// Cursor position at the previous screenshot, written alongside the current one; it starts
        /// at 0,0.
        /// </summary>
        private Point myLastCursorPosition;
        private BXMobileTester.MobileApplicationDistributor myMobileApplicationDistributor;
        private string myMobileApplicationId;
        private string myPlatform;

        /// <summary>False when the application belongs to the caller, who disposes it.</summary>
        public bool DisposeTestApplication = true;

        /// <summary>
        /// Only stores its arguments; nothing connects until Start, which also changes fields of
        /// the parameters object.
        /// </summary>
        public TXTestScriptExecutor(TXTestApplication app, BxTestExecutorParameters parameters, string testXMLDirectory)
        {
            myApp = app;
            myParameters = parameters;
            myTestXMLDirectory = testXMLDirectory;
        }

        #region Static members
        public static int ExitCode
        {
            get { return theExitCode; }
        }

        /// <summary>Result of the /libfn1 library function: the connected company database.</summary>
        public static string LibFNResult_DatabaseName { get; set; }

        /// <summary>Asks a running script to stop before its next command; callable from any thread.</summary>
        public static void StopRun()
        {
            // Only raises the flag: RunCommands checks it before each command, so the current
            // command finishes first. Start clears it again.
            theStopRequested = true;
        }

        /// <summary>Replaces every ${name} whose name is defined; unknown names stay as written.</summary>
        public static string SubstituteVariable(string text, Dictionary<string, string> variables)
        {
            // Returns the text unchanged when there is nothing to replace. Example: with name=Bob,
            // "Hi ${name} ${age}" becomes "Hi Bob ${age}".
            if (text == null || variables == null || text.IndexOf("${") < 0)
                return text;
            foreach (KeyValuePair<string, string> v in variables)
                text = text.Replace("${" + v.Key + "}", v.Value);
            return text;
        }

        /// <summary>Invariant culture, no trailing zeros: 2.50 gives "2.5", 3.00 gives "3".</summary>
        public static string DecimalToString(decimal d)
        {
            // The format has 28 optional digits after the point, which is decimal's maximum scale,
            // so no digits are lost; the invariant culture always uses a dot.
            return d.ToString("0.############################", CultureInfo.InvariantCulture);
        }

        /// <summary>Writes how often each command type ran since the last call, then starts counting anew.</summary>
        public static void WriteCommandCountersToLogAndReinitialize()
        {
            // Names are sorted so the log order does not depend on the dictionary. Clearing inside
            // the same lock means no count can slip in between writing and reset.
            lock (theCommandCounters)
            {
                List<string> names = new List<string>(theCommandCounters.Keys);
                names.Sort();
                foreach (string name in names)
                    WriteLog("Command " + name + " executed " + theCommandCounters[name] + " times");
                theCommandCounters.Clear();
            }
        }

        private static void WriteLog(string text)
        {
            // Trace output is compiled in when TRACE is defined, unlike the Debug output in Log,
            // which needs DEBUG.
            Trace.WriteLine(text, "TXTestScriptExecutor");
            if (theConsoleLog)
                Console.WriteLine(text);
        }

        private static void SetExitCode(int code)
        {
            // Only raises the code, so the most severe outcome of a run wins.
            if (code > theExitCode)
                theExitCode = code;
        }
        #endregion Static members

        public void SetMobileEnvironment(BXMobileTester.MobileApplicationDistributor distributor, string mobileApplicationId, string platform)
        {
            myMobileApplicationDistributor = distributor;
            myMobileApplicationId = mobileApplicationId;
            myPlatform = platform;
        }

        public TXLanguageDictionary LanguageDictionary
        {
            get
            {
                // Built on first use and then kept, so the dictionary file is read at most once
                // per executor, with the application's language at that time.
                if (myLanguageDictionary == null)
                    myLanguageDictionary = new TXLanguageDictionary(myApp.Language, myTestXMLDirectory);
                return myLanguageDictionary;
            }
        }

        public string SubstituteVariable(string text)
        {
            return SubstituteVariable(text, myVariables);
        }

        /// <summary>
        /// Runs the script named in args, or the library function or backup the switches ask for.
        /// startLineIndex below 0 takes the front end's StartLineIndex. Unless embedded, the process
        /// exit code is set too.
        /// </summary>
        public void Start(string[] args, bool remoteRun, int startLineIndex, bool debugMode, bool embedded)
        {
            // Both fields are static and are reset here so that a previous run in the same process
            // does not carry a stop request or exit code into this one.
            theStopRequested = false;
            theExitCode = EXIT_OK;
            // The caller's flags are applied before the switches are parsed.
            myParameters.RemoteRun = remoteRun;
            myParameters.DebugMode = debugMode;
            BXTestScript script = null;
            try
            {
                // Parsing comes first because it decides which mode runs: library function, full
                // backup or script.
                ParseArguments(args);
                theConsoleLog = myParameters.DebugToConsole;
                // The /libfn1 mode only connects and publishes the database name; the finally
                // block still runs and reports completion.
                if (myParameters.LibraryFN1)
                {
                    Connect();
                    LibFNResult_DatabaseName = myApp.DatabaseName;
                    return;
                }
                // A full backup needs no script. A backup failure throws a plain Exception, which
                // the catch turns into exit code 3.
                if (myParameters.FullBackup)
                {
                    Connect();
                    BackupDatabase();
                    return;
                }
                if (TXTestCommandContext.IsEmpty(myScriptFile))
                    throw new ScriptErrorException("Usage: <script.xml> [<log.xml>] [/conslog] [/ns] [/movie [/voice[:name]]] [/autobackup:<file>] [/fullbackup:<file>] [/libfn1] [/connectionstring:<value>] [/disableuserconfirmations]");
                // Default log name: script.xml gives script.xml.log.xml in the same folder.
                if (TXTestCommandContext.IsEmpty(myLogFile))
                    myLogFile = myScriptFile + ".log.xml";

                // The script is read before connecting, so a missing or malformed file fails
                // without touching the client; once set, it makes the finally block write the log
                // even if a later step throws.
                script = ReadScript(myScriptFile);
                Connect();
                // Opening the movie input needs myLogFile and myScriptFile, which are settled
                // above.
                if (myParameters.AlwaysTakeScreenShots)
                    OpenMovieInput();
                myGUI.SetCurrentFile(myScriptFile);
                Log("Running " + myScriptFile + " on " + myApp.DatabaseName);
                // A negative startLineIndex defers to the front end's index. Errors from the
                // commands are not rethrown here, because ExecuteCommand has already recorded them
                // in the exit code.
                RunCommands(script.Items, Path.GetFileName(myScriptFile), startLineIndex < 0 ? myGUI.StartLineIndex : startLineIndex);
                // A backup only follows a run that ended with exit code 0, so a failed or stopped
                // run is not backed up.
                if (myParameters.AutoBackup && theExitCode == EXIT_OK)
                    BackupDatabase();
            }
            catch (Exception e)
            {
                // Exceptions that escape the run, such as an unreadable script or a failed
                // connection or backup, are classified like command errors.
                SetExitCode(ExitCodeFor(e));
                Log("Error: " + e.Message);
                myGUI.Error("Error", e.Message);
            }
            finally
            {
                // The log is written even after a failure and carries the statuses of the commands
                // that ran.
                if (script != null)
                    WriteScript(script, myLogFile);
                CloseMovieInput();
                Log("Exit code " + theExitCode);
                myGUI.ExecutionCompleted(theExitCode == EXIT_OK);
                // An embedded run leaves the process exit code alone; the caller reads ExitCode
                // instead.
                if (!embedded)
                    Environment.ExitCode = theExitCode;
            }
        }

        /// <summary>
        /// Switches are matched case-insensitively; the first other argument is the script, the
        /// second the log file.
        /// </summary>
        private void ParseArguments(string[] args)
        {
            // Any argument that is not a recognized switch is positional: first the script, then
            // the log, and a third one is a script error.
            foreach (string arg in args)
            {
                // Only the copy used for comparison is lower-cased; values after a colon come from
                // the original argument, so paths and voice names keep their case.
                string a = arg.ToLowerInvariant();
                if (a == "/conslog") myParameters.DebugToConsole = true;
                else if (a == "/ns") myParameters.ScreenCaptureEnabled = false;
                else if (a == "/movie") myParameters.AlwaysTakeScreenShots = true;
                else if (a == "/voice") myParameters.VoiceInMovie = true;
                else if (a.StartsWith("/voice:"))
                {
                    myParameters.VoiceInMovie = true;
                    myParameters.VoiceSelected = arg.Substring("/voice:".Length);
                }
                else if (a.StartsWith("/autobackup:"))
                {
                    myParameters.AutoBackup = true;
                    // Both /autobackup: and /fullbackup: write BackupPath, so when both are given
                    // the later one's path is used.
                    myParameters.BackupPath = arg.Substring("/autobackup:".Length);
                }
                else if (a.StartsWith("/fullbackup:"))
                {
                    myParameters.FullBackup = true;
                    myParameters.BackupPath = arg.Substring("/fullbackup:".Length);
                }
                else if (a == "/libfn1") myParameters.LibraryFN1 = true;
                else if (a.StartsWith("/connectionstring:")) myParameters.SQLConnectionString = arg.Substring("/connectionstring:".Length);
                else if (a == "/disableuserconfirmations") myParameters.DisableUserConfirmations = true;
                else if (myScriptFile == null) myScriptFile = arg;
                else if (myLogFile == null) myLogFile = arg;
                else throw new ScriptErrorException("Unexpected argument: " + arg);
            }
        }

        private void Connect()
        {
            // Does nothing while the application is already connected.
            if (myApp.SboApplication == null)
                myApp.Connect(null);
        }

        /// <summary>
        /// The is checks also match subclasses, so these map to the same codes; any other exception
        /// counts as a program error.
        /// </summary>
        private static int ExitCodeFor(Exception e)
        {
            if (e is CheckpointFailureException) return EXIT_CHECKPOINTFAILURE;
            if (e is ScriptErrorException) return EXIT_SCRIPTERROR;
            return EXIT_PROGRAMERROR;
        }

        private void Log(string text)
        {
            // The console echo depends on DebugToConsole at the time of each call.
            Debug.WriteLine(text, "TXTestScriptExecutor");
            if (myParameters.DebugToConsole)
                Console.WriteLine(text);
        }

        #region Script files
        private BXTestScript ReadScript(string path)
        {
            // A missing file is reported as a script error (exit code 2) rather than as an I/O
            // exception.
            if (!File.Exists(path))
                throw new ScriptErrorException("Script file not found: " + path);
            try
            {
                using (StreamReader reader = new StreamReader(path))
                    return (BXTestScript)new XmlSerializer(typeof(BXTestScript)).Deserialize(reader);
            }
            catch (InvalidOperationException e)
            {
                // XmlSerializer reports malformed XML as an InvalidOperationException whose inner
                // exception holds the detail, so both messages are kept.
                throw new ScriptErrorException("Script " + path + " cannot be read: " + e.Message + (e.InnerException != null ? " " + e.InnerException.Message : ""));
            }
        }

        private void WriteScript(BXTestScript script, string path)
        {
            // UTF8Encoding(false) writes no byte-order mark; an existing file is overwritten.
            using (StreamWriter writer = new StreamWriter(path, false, new UTF8Encoding(false)))
                new XmlSerializer(typeof(BXTestScript)).Serialize(writer, script);
        }

        /// <summary>A relative path is taken from the calling script's folder, else from the test XML directory.</summary>
        private string ResolveScriptPath(string path, string callerFile)
        {
            if (Path.IsPathRooted(path))
                return path;
            // Example: calling sub.xml from tests\main.xml first tries tests\sub.xml and only
            // falls back to the test XML directory if that file is absent. The result is returned
            // even if neither exists, and ReadScript then reports the missing file.
            string candidate = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(callerFile)), path);
            if (!File.Exists(candidate) && !TXTestCommandContext.IsEmpty(myTestXMLDirectory))
                candidate = Path.Combine(myTestXMLDirectory, path);
            return candidate;
        }
        #endregion Script files

        #region Command execution
        /// <summary>
        /// Runs the commands from startIndex on; returns the error that stopped them, or null. A
        /// CallEnd ends the list it is in.
        /// </summary>
        private Exception RunCommands(object[] items, string source, int startIndex)
        {
            // A script or scriptlet with no items runs nothing and succeeds.
            if (items == null)
                return null;
            for (int i = startIndex; i < items.Length; i++)
            {
                // Checked before each command, so a stop takes effect between commands. Returning
                // null makes callers treat the stop as success, and exit code 4 records it.
                if (theStopRequested || myGUI.StopRequested)
                {
                    SetExitCode(EXIT_STOPPED);
                    Log("Run stopped.");
                    return null;
                }
                int line = i;
                // HighLightLine may change i through the ref parameter, and the loop continues
                // from the new index; an index outside the list ends this list.
                myGUI.HighLightLine(line, ref i);
                if (i < 0 || i >= items.Length)
                    break;
                IBXTestScriptCommand cmd = items[i] as IBXTestScriptCommand;
                // Items that are not commands are skipped and get no status.
                if (cmd == null)
                    continue;
                myGUI.DisplayNextCommand(CommandName(cmd));
                // Lets the front end hold the run before the command executes.
                myGUI.PauseThreadUntilNextCommandAllowed();
                Exception e = ExecuteCommand(cmd, source);
                myGUI.StepHappened();
                // The first error that is not ignored ends this list and goes back to the caller;
                // Call and RunScriptlet turn it into their own failure.
                if (e != null)
                    return e;
                // CallEnd ends only the innermost list, so a calling script continues after its
                // Call.
                if (cmd is BXTestScriptCallEnd)
                    break;
            }
            return null;
        }

        private static string CommandName(IBXTestScriptCommand cmd)
        {
            // Drops the 12-character prefix: BXTestScriptActivateMenu becomes ActivateMenu.
            return cmd.GetType().Name.Substring("BXTestScript".Length);
        }

        private static object GetCommandAttribute(IBXTestScriptCommand cmd, string name)
        {
            // Looked up by reflection so that attributes such as IgnoreError and Comments can be
            // read from any command class that has them; a class without the property yields null.
            PropertyInfo p = cmd.GetType().GetProperty(name);
            return p == null ? null : p.GetValue(cmd, null);
        }

        private bool IsTrue(string value)
        {
            value = SubstituteVariable(value);
            // Accepts true, 1, Y and yes, ignoring case; null or anything else is false. Variables
            // are substituted first, so Skip can be written as ${flag}.
            return value != null && (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1"
                || value.Equals("Y", StringComparison.OrdinalIgnoreCase) || value.Equals("yes", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Runs one command and fills its ExecutionStatus; returns the error unless the command
        /// ignores errors, in which case the status is marked as a warning.
        /// </summary>
        private Exception ExecuteCommand(IBXTestScriptCommand cmd, string source)
        {
            // The status is attached before anything can fail, so even a skipped or failed command
            // carries its time, source and machine in the log.
            ExecutionStatus status = new ExecutionStatus();
            cmd.ExecutionStatus = status;
            status.ExecutedOn = DateTime.Now;
            status.ExecutedOnSpecified = true;
            status.Source = source;
            status.ClientComputer = Environment.MachineName;
            try
            {
                // Database and user are best effort: reading them throws when, for example,
                // SboApplication is null, and that must not stop the command.
                status.Database = myApp.DatabaseName;
                status.User = myApp.SboApplication.Company.UserName;
            }
            catch { }
            string name = CommandName(cmd);
            // Skipped commands are not counted, timed or captured on screen.
            if (IsTrue(cmd.Skip))
            {
                status.Status = "Skipped";
                Log(name + ": skipped");
                return null;
            }
            // Locked because the counters are static and also read and cleared by
            // WriteCommandCountersToLogAndReinitialize.
            lock (theCommandCounters)
            {
                int count;
                // A missing name leaves count at 0, so the first run of a command records 1.
                theCommandCounters.TryGetValue(name, out count);
                theCommandCounters[name] = count + 1;
            }

            Stopwatch watch = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                status.Text = Execute(cmd, status);
                status.Status = "OK";
            }
            catch (Exception e)
            {
                // Reflection calls wrap the real exception in a TargetInvocationException;
                // unwrapping it lets the checks below classify the actual failure.
                error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            }
            status.ExecutionMillis = (int)watch.ElapsedMilliseconds;
            status.ExecutionMillisSpecified = true;

            if (error != null)
            {
                // Exactly one of the three flags is set, matching the exit-code classes.
                if (error is CheckpointFailureException)
                    status.CheckpointFailure = status.CheckpointFailureSpecified = true;
                else if (error is ScriptErrorException)
                    status.ScriptError = status.ScriptErrorSpecified = true;
                else
                    status.ProgramError = status.ProgramErrorSpecified = true;
                // Only program errors get the exception type name in front, for example
                // "NullReferenceException: ..."; checkpoint and script errors show the message
                // alone.
                status.Text = status.ProgramError ? error.GetType().Name + ": " + error.Message : error.Message;
                // Equals with a boxed true matches only a bool property set to true; a missing
                // property or a value of another type does not count.
                if (Equals(GetCommandAttribute(cmd, "IgnoreError"), true))
                {
                    status.Status = "ErrorIgnored";
                    status.Warning = status.WarningSpecified = true;
                    // Clearing the error lets RunCommands continue, and the exit code is left
                    // untouched.
                    error = null;
                }
                else
                {
                    status.Status = "Failed";
                    SetExitCode(ExitCodeFor(error));
                    myGUI.Error(status.Status, status.Text);
                }
            }
            // During a movie run, a screenshot follows each executed command, captioned with its
            // substituted Comments.
            if (myMovieInput != null)
                TakeMovieScreenshot(SubstituteVariable((string)GetCommandAttribute(cmd, "Comments")));
            Log(name + ": " + status.Status + (status.Text != null ? " - " + status.Text : ""));
            return error;
        }

        private string Execute(IBXTestScriptCommand cmd, ExecutionStatus status)
        {
            // Type patterns are tested in order; a command class without a case here fails as a
            // script error.
            switch (cmd)
            {
                case BXTestScriptActivateMenu c: return ActivateMenu(c, status);
                case BXTestScriptBreakPoint c:
                    // Pauses through the front end; the break point itself always succeeds.
                    myGUI.Step();
                    return "Break point";
                case BXTestScriptCall c: return Call(c, status);
                case BXTestScriptCallEnd c: return "End of call";
                case BXTestScriptCallModule c: return CallModule(c);
                case BXTestScriptDefineScriptlet c:
                    // The scriptlet is registered only when this define command is reached, so a
                    // RunScriptlet placed before its DefineScriptlet fails with "not defined".
                    myScriptlets[SubstituteVariable(c.Name)] = c;
                    return "Scriptlet " + c.Name + " defined";
                case BXTestScriptRunScriptlet c: return RunScriptlet(c, status);
                case BXTestScriptLocateRow c: return LocateRow(c);
                case BXTestScriptSetFormPosition c: return SetFormPosition(c);
                default: throw new ScriptErrorException("Command " + CommandName(cmd) + " is not supported.");
            }
        }

        /// <summary>Keeps the kind of a failure from a called script while naming where it happened.</summary>
        private static Exception Wrap(Exception e, string where)
        {
            // Prefixes the location but keeps the class, so the caller's ExitCodeFor yields the
            // same code: a checkpoint failure "Value wrong" becomes "Call sub.xml: Value wrong".
            // Any other exception becomes a plain Exception that keeps the original as its inner
            // exception and still counts as a program error.
            if (e is CheckpointFailureException) return new CheckpointFailureException(where + e.Message);
            if (e is ScriptErrorException) return new ScriptErrorException(where + e.Message);
            return new Exception(where + e.GetType().Name + ": " + e.Message, e);
        }

        /// <summary>
        /// Check compares the menu's caption with MenuTitle (translated); an empty MenuID activates
        /// the user-defined object menu titled MenuTitle. AutoMsgBox names the message-box button to
        /// click, TraceEvents lists the item events raised.
        /// </summary>
        private string ActivateMenu(BXTestScriptActivateMenu c, ExecutionStatus status)
        {
            string id = SubstituteVariable(c.MenuID);
            // The title is translated after substitution, so a variable holding English text is
            // translated too.
            string title = c.MenuTitle == null ? null : LanguageDictionary.LanguageTransform(SubstituteVariable(c.MenuTitle));
            if (c.Check)
            {
                MenuItem menu;
                try
                {
                    // Any failure to look up the menu counts as a checkpoint failure, not a
                    // program error.
                    menu = myApp.Menus.Item(id);
                }
                catch (Exception)
                {
                    throw new CheckpointFailureException("Menu " + id + " not found.");
                }
                // Without a title, the caption comparison is skipped and only the menu's existence
                // is checked.
                if (title != null && menu.String != title)
                    throw new CheckpointFailureException(String.Format("Menu {0} is '{1}', expected '{2}'.", id, menu.String, title));
            }
            // TraceEvents counts only when it is specified in the XML.
            bool trace = c.TraceEventsSpecified && c.TraceEvents;
            if (trace)
            {
                myApp.TraceEvents = myApp.CollectItemEvents = true;
                myApp.GetCollectedEvents();
            }
            // The text names the menu ID, or the title when the menu is activated by name.
            string text = "Menu " + (TXTestCommandContext.IsEmpty(id) ? title : id) + " activated";
            // The clicker starts before the activation, so it is already watching when a message
            // box opens; with no button given, no thread is started.
            Thread clicker = StartAutoClick(SubstituteVariable(c.AutoMsgBox));
            try
            {
                if (TXTestCommandContext.IsEmpty(id))
                    myApp.ActivateMenuItemByName(title);
                else if (myParameters.UseInteractiveMenus)
                    myApp.ActivateMenuItemInteractive(id, myMovieInput == null ? null : (TXTestApplication.AutoScreenshotCallback)delegate { TakeMovieScreenshot(null); });
                else
                    myApp.ActivateMenuItem(id);
            }
            finally
            {
                // Waits half a second past the watch period before giving up on the thread.
                if (clicker != null && !clicker.Join(AUTOCLICK_MILLIS + 500))
                    clicker.Abort();
                if (trace)
                {
                    // Tracing is switched off in finally so that a failed activation does not
                    // leave event collection on; each collected event is appended on its own line.
                    myApp.TraceEvents = myApp.CollectItemEvents = false;
                    foreach (BxItemEvent ev in myApp.GetCollectedEvents())
                        text += "\n" + ev;
                }
            }
            // A message box that never appeared only marks a warning; the command still succeeds.
            if (clicker != null)
            {
                if (myAutoClicked)
                    text += "; message box button " + c.AutoMsgBox + " clicked";
                else
                {
                    status.Warning = status.WarningSpecified = true;
                    text += "; no message box appeared to click " + c.AutoMsgBox;
                }
            }
            return text;
        }

        /// <summary>
        /// Written by the clicker thread and read by the command thread, hence volatile;
        /// StartAutoClick resets it.
        /// </summary>
        private volatile bool myAutoClicked;

        /// <summary>Watches for a message box for a while and clicks the given button on it.</summary>
        private Thread StartAutoClick(string button)
        {
            // Reset before the empty check so that a command without AutoMsgBox never reports a
            // click left over from an earlier one.
            myAutoClicked = false;
            if (TXTestCommandContext.IsEmpty(button))
                return null;
            Thread thread = new Thread(delegate ()
            {
                // Polls every 100 ms until AUTOCLICK_MILLIS has passed, which is about 30
                // attempts.
                DateTime end = DateTime.Now.AddMilliseconds(AUTOCLICK_MILLIS);
                while (DateTime.Now < end)
                {
                    int instance = 0;
                    Form box = myApp.GetLastForm(MESSAGEBOX_FORMTYPE, ref instance);
                    // Looks up the requested button by item ID on the most recent message box.
                    SAPbouiCOM.Item item = box == null ? null : TXTestApplication.FindFormItem(box, button);
                    if (item != null)
                    {
                        item.Click(BoCellClickType.ct_Regular);
                        myAutoClicked = true;
                        return;
                    }
                    Thread.Sleep(100);
                }
            });
            // A background thread does not keep the process alive if it is still polling at exit.
            thread.IsBackground = true;
            myApp.AutoClickThread = thread;
            thread.Start();
            return thread;
        }

        /// <summary>Runs another script file; its own log is written beside this run's log.</summary>
        private string Call(BXTestScriptCall c, ExecutionStatus status)
        {
            // myScriptFile is passed as the caller, so relative paths resolve against the
            // top-level script's folder even inside nested calls.
            string path = ResolveScriptPath(SubstituteVariable(c.Path), myScriptFile);
            BXTestScript sub = ReadScript(path);
            // Example: with the log at out\main.xml.log.xml, a call to sub.xml writes
            // out\sub.xml.log.xml; calling the same file twice overwrites its log.
            string subLog = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(myLogFile)), Path.GetFileName(path) + ".log.xml");
            Exception e;
            try
            {
                // The sub-script starts at index 0 and shares this executor's variables,
                // scriptlets and current rows.
                e = RunCommands(sub.Items, Path.GetFileName(path), 0);
            }
            finally
            {
                // Written in finally so that the sub-script's statuses are kept even when its run
                // throws.
                WriteScript(sub, subLog);
            }
            // A failure inside has already set the exit code; rethrowing it wrapped makes the Call
            // command fail as well.
            if (e != null)
                throw Wrap(e, "Call " + c.Path + ": ");
            return "Called " + path + ", log " + subLog;
        }

        /// <summary>
        /// Calls the expression-library function named Name whose parameter names are those of the
        /// Parameter elements; the result is stored in Variable when given.
        /// </summary>
        private string CallModule(BXTestScriptCallModule c)
        {
            // Keys ignore case, so parameter names match the method's regardless of case; a
            // repeated name keeps its last value.
            Dictionary<string, string> args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (c.Parameter != null)
                foreach (BXTestScriptCallModuleParameter p in c.Parameter)
                    args[p.Name] = SubstituteVariable(p.Value);
            // Only public instance methods declared on ExpressionLibrary itself are candidates,
            // and among overloads the first one whose parameter names all match is used.
            foreach (MethodInfo m in typeof(ExpressionLibrary).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                ParameterInfo[] pars = m.GetParameters();
                // Example: Name round with parameters value and digits matches a method
                // Round(value, digits) but not Round(value); the count and every name must agree.
                if (!m.Name.Equals(c.Name, StringComparison.OrdinalIgnoreCase) || pars.Length != args.Count
                    || !Array.TrueForAll(pars, delegate (ParameterInfo p) { return args.ContainsKey(p.Name); }))
                    continue;
                object[] values = new object[pars.Length];
                for (int i = 0; i < pars.Length; i++)
                {
                    try
                    {
                        // Each string is converted to the parameter type with the invariant
                        // culture, so decimals use a dot.
                        values[i] = Convert.ChangeType(args[pars[i].Name], pars[i].ParameterType, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException)
                    {
                        // Only a FormatException becomes a script error; other conversion
                        // failures, such as overflow, propagate as program errors.
                        throw new ScriptErrorException(String.Format("Parameter {0} of module {1}: '{2}' is not a {3}.", pars[i].Name, c.Name, args[pars[i].Name], pars[i].ParameterType.Name));
                    }
                }
                object result;
                try
                {
                    result = m.Invoke(myExpressionLibrary, values);
                }
                catch (TargetInvocationException e)
                {
                    // An exception thrown by the method itself is unwrapped into a script error
                    // carrying its message.
                    throw new ScriptErrorException("Module " + c.Name + ": " + e.InnerException.Message);
                }
                // Formatted by ToValueString, so a result of 2.50m is stored as 2.5 and a void
                // method stores "".
                string value = ToValueString(result);
                if (!TXTestCommandContext.IsEmpty(c.Variable))
                    myVariables[c.Variable] = value;
                return c.Name + " = " + value;
            }
            // No method matched; the message lists the parameter names that were given, for
            // comparison with the library's signatures.
            throw new ScriptErrorException("Module " + c.Name + " with parameters (" + String.Join(", ", new List<string>(args.Keys).ToArray()) + ") not found.");
        }

        /// <summary>
        /// Sets the scriptlet's parameters as variables (given Value, else DefaultValue), runs its
        /// commands, then copies each Out parameter into the caller's Variable.
        /// </summary>
        private string RunScriptlet(BXTestScriptRunScriptlet c, ExecutionStatus status)
        {
            string name = SubstituteVariable(c.Name);
            BXTestScriptDefineScriptlet def;
            if (!myScriptlets.TryGetValue(name, out def))
                throw new ScriptErrorException("Scriptlet " + name + " not defined.");
            // A scriptlet without parameters uses an empty array, so both loops run zero times.
            BXTestScriptDefineScriptletParam[] defParams = def.Param ?? new BXTestScriptDefineScriptletParam[0];
            foreach (BXTestScriptDefineScriptletParam p in defParams)
            {
                BXTestScriptRunScriptletParam arg = FindParam(c.Param, p.Name);
                // A Value from the caller wins, even an empty string; only a missing argument or a
                // missing Value falls back to DefaultValue.
                string value = arg != null && arg.Value != null ? SubstituteVariable(arg.Value) : p.DefaultValue;
                if (value == null)
                {
                    // Out parameters may stay unset; any other parameter without a value is a
                    // script error.
                    if (p.Out) continue;
                    throw new ScriptErrorException("Parameter " + p.Name + " missing for scriptlet " + name + ".");
                }
                // Validated before assignment, so a bad value leaves this variable unchanged,
                // although earlier parameters are already set.
                CheckDataType(p, value);
                // Parameters become ordinary shared variables under their own names, so they
                // overwrite any variable with the same name and remain set after the scriptlet.
                myVariables[p.Name] = value;
            }
            // The body runs in the same variable space, so it reads and writes the parameters
            // directly.
            Exception e = RunCommands(def.Items, "Scriptlet " + name, 0);
            if (e != null)
                throw Wrap(e, "Scriptlet " + name + ": ");
            string text = "Scriptlet " + name + " run";
            foreach (BXTestScriptDefineScriptletParam p in defParams)
            {
                BXTestScriptRunScriptletParam arg = FindParam(c.Param, p.Name);
                string value;
                // An Out value is copied only when the caller names a Variable and the parameter
                // variable exists: Out parameter Total set to 12 with Variable Sum gives Sum = 12.
                if (p.Out && arg != null && !TXTestCommandContext.IsEmpty(arg.Variable) && myVariables.TryGetValue(p.Name, out value))
                {
                    myVariables[arg.Variable] = value;
                    text += "; " + arg.Variable + " = " + value;
                }
            }
            return text;
        }

        /// <summary>
        /// Names are compared exactly and case-sensitively; the first match wins.
        /// </summary>
        private static BXTestScriptRunScriptletParam FindParam(BXTestScriptRunScriptletParam[] pars, string name)
        {
            if (pars != null)
                foreach (BXTestScriptRunScriptletParam p in pars)
                    if (p.Name == name) return p;
            return null;
        }

        private static void CheckDataType(BXTestScriptDefineScriptletParam p, string value)
        {
            int i;
            decimal d;
            DateTime dt;
            bool ok = true;
            // DataType is compared with the VariableType enum names, and any other type, or none,
            // is accepted unchecked. Integer and Decimal use the invariant culture, so "1.5" fails
            // as an Integer.
            if (p.DataType == VariableType.Integer.ToString()) ok = int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i);
            else if (p.DataType == VariableType.Decimal.ToString()) ok = decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out d);
            else if (p.DataType == VariableType.Date.ToString()) ok = BxCoreUtility.DateTryParse(value, out dt);
            if (!ok)
                throw new ScriptErrorException(String.Format("Parameter {0}: '{1}' is not a {2}.", p.Name, value, p.DataType));
        }

        /// <summary>
        /// Finds the first matrix or grid row matching every condition and makes it the item's
        /// current row (row 0 of later commands). No match is a checkpoint failure.
        /// </summary>
        private string LocateRow(BXTestScriptLocateRow c)
        {
            TXTestCommandContext ctx = new TXTestCommandContext(myApp, c.FormType, c.InstanceSpecified ? c.Instance : 0, SubstituteVariable(c.ItemID), null, 0, false, null, myCurrentRows, myVariables);
            // The context's exception is thrown as it is, keeping its class and thus its exit
            // code.
            if (ctx.Exception != null)
                throw ctx.Exception;
            RowLocator locator = new RowLocator(c, this);
            // A locator without conditions is refused as a script error.
            if (locator.IsEmpty)
                throw new ScriptErrorException("LocateRow needs a Column or a LocateColumn condition.");
            int found = -1;
            if (ctx.Matrix != null)
            {
                // Matrix rows are 1-based, and the loop stops at the first match.
                for (int row = 1; row <= ctx.Matrix.RowCount && found < 0; row++)
                    if (locator.Matches(ctx.Matrix, row, this)) found = row;
            }
            else if (ctx.Grid != null)
            {
                // Grid data rows are 0-based; script rows are 1-based.
                for (int row = 0; row < ctx.Grid.Rows.Count && found < 0; row++)
                    if (locator.Matches(ctx.Grid, row, this)) found = row + 1;
            }
            else
                throw new ScriptErrorException("Item is neither a matrix nor a grid. " + ctx);
            // No match is a checkpoint failure, which counts as a test result rather than a script
            // error.
            if (found < 0)
                throw new CheckpointFailureException("No row found where " + locator.ConditionAsString + ". " + ctx);
            // Stored under the item's qualified ID; a later LocateRow on the same item replaces
            // it.
            myCurrentRows[ctx.QualifiedItemID] = found;
            return "Row " + found + " found where " + locator.ConditionAsString;
        }

        /// <summary>
        /// Center and FullScreen use the desktop size, Cascade offsets each instance; Left and Top,
        /// when given, are applied last.
        /// </summary>
        private string SetFormPosition(BXTestScriptSetFormPosition c)
        {
            TXTestCommandContext ctx = new TXTestCommandContext(myApp, c.FormType, c.InstanceSpecified ? c.Instance : 0, null, null, 0, false, null, myCurrentRows, myVariables);
            if (ctx.Exception != null)
                throw ctx.Exception;
            Form form = ctx.Form;
            Desktop desktop = myApp.Desktop;
            // Without a specified strategy nothing is placed automatically, and only Left and Top
            // apply.
            switch (c.AutoPositionStrategySpecified ? c.AutoPositionStrategy : BXTestScriptSetFormPositionAutoPositionStrategy.Off)
            {
                case BXTestScriptSetFormPositionAutoPositionStrategy.Center:
                    // Example: with a desktop 1280 wide and a form 800 wide, Left is 240; a form
                    // wider than the desktop is clamped to 0.
                    form.Left = Math.Max(0, (desktop.Width - form.Width) / 2);
                    form.Top = Math.Max(0, (desktop.Height - form.Height) / 2);
                    break;
                case BXTestScriptSetFormPositionAutoPositionStrategy.Cascade:
                    // Uses the instance the context resolved: instance 3 goes to 60,60.
                    form.Left = form.Top = CASCADE_OFFSET * ctx.Instance;
                    break;
                case BXTestScriptSetFormPositionAutoPositionStrategy.FullScreen:
                    form.Left = form.Top = 0;
                    form.Width = desktop.Width;
                    form.Height = desktop.Height;
                    break;
            }
            // Applied after the strategy so that explicit coordinates override it; Center with
            // Left 0 keeps only the vertical centering.
            if (c.LeftSpecified) form.Left = c.Left;
            if (c.TopSpecified) form.Top = c.Top;
            // Reported from the form's properties after the changes.
            return String.Format("Form {0} at {1},{2} size {3}x{4}", form.UniqueID, form.Left, form.Top, form.Width, form.Height);
        }
        #endregion Command execution

        #region Values
        /// <summary>Reads the value a user sees in an item or matrix cell of the given type.</summary>
        public string GetValue(object itemSpecific, BoFormItemTypes type)
        {
            // The cast must match the given type; a mismatch throws InvalidCastException, which
            // ExecuteCommand reports as a program error.
            switch (type)
            {
                case BoFormItemTypes.it_EDIT:
                case BoFormItemTypes.it_EXTEDIT:
                case BoFormItemTypes.it_LINKED_BUTTON:
                    return ((EditText)itemSpecific).Value;
                case BoFormItemTypes.it_COMBO_BOX:
                    return ((ComboBox)itemSpecific).Value;
                case BoFormItemTypes.it_CHECK_BOX:
                    return ((CheckBox)itemSpecific).Checked ? "Y" : "N";
                case BoFormItemTypes.it_STATIC:
                    return ((StaticText)itemSpecific).Caption;
                default:
                    throw new ScriptErrorException("Values of item type " + type + " cannot be read.");
            }
        }

        /// <summary>Numbers without trailing zeros, dates as TxDate, everything else invariant.</summary>
        public string ToValueString(object value)
        {
            // Null becomes an empty string, which is also what a void module stores.
            if (value == null) return "";
            if (value is decimal) return DecimalToString((decimal)value);
            // double and float go through decimal to get the same format, so 1.25 gives "1.25"; a
            // value beyond decimal's range throws OverflowException.
            if (value is double || value is float) return DecimalToString(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
            if (value is DateTime) return new TxDate((DateTime)value).date;
            if (value is TxDate) return ((TxDate)value).date;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        #endregion Values

        #region Movie
        /// <summary>
        /// Starts the flash-movie generator's input file beside the log: a header line, then one line
        /// per screenshot (file, previous and current cursor position, comment, comment position).
        /// </summary>
        private void OpenMovieInput()
        {
            // Example: a log in out\ and the script tests\main.xml give out\main, hence
            // out\main.movie.txt and out\main.shot001.png.
            myMovieBase = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(myLogFile)), Path.GetFileNameWithoutExtension(myScriptFile));
            myMovieInput = new StreamWriter(myMovieBase + ".movie.txt", false, new UTF8Encoding(false));
            // The first line holds the marker, a tab, then the script name and today's date.
            myMovieInput.WriteLine("*FLASHMOVIEINPUT*\t" + Path.GetFileNameWithoutExtension(myScriptFile) + " " + DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            Log("Movie input: " + myMovieBase + ".movie.txt");
        }

        private void TakeMovieScreenshot(string comment)
        {
            if (myMovieInput == null)
                return;
            Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // The counter is incremented before formatting, so the first shot is shot001; past 999
            // the number simply gets more digits.
            string file = myMovieBase + ".shot" + (++myScreenshotCounter).ToString("000") + ".png";
            // Only the primary screen is captured.
            using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                bitmap.Save(file, ImageFormat.Png);
            }
            Point cursor = System.Windows.Forms.Cursor.Position;
            // Line format: file, last x;y, current x;y, comment and BOTTOM, separated by tabs.
            // Line breaks in the comment become the two characters \n and tabs become spaces, so
            // each screenshot stays on one line.
            myMovieInput.WriteLine(String.Format("{0}\t{1};{2}\t{3};{4}\t{5}\tBOTTOM", file, myLastCursorPosition.X, myLastCursorPosition.Y, cursor.X, cursor.Y,
                (comment ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\t", " ")));
            myLastCursorPosition = cursor;
        }

        private void CloseMovieInput()
        {
            if (myMovieInput != null)
            {
                // Closing flushes the file; setting the field to null makes later screenshot and
                // close calls do nothing.
                myMovieInput.Close();
                myMovieInput = null;
            }
        }
        #endregion Movie

        #region Backup
        /// <summary>
        /// Dumps the connected company database to BackupPath with mysqldump; the user and password
        /// come from /connectionstring:, encoded as "Y|N###user###password".
        /// </summary>
        private void BackupDatabase()
        {
            // Split on ###: the second part is the user and the third the password. A missing
            // string gives a single part, so neither is passed.
            string[] parts = (myParameters.SQLConnectionString ?? "").Split(new string[] { "###" }, StringSplitOptions.None);
            ProcessStartInfo info = new ProcessStartInfo("mysqldump");
            string host = myApp.ServerName;
            string port = null;
            // A host:port server name is split at the last colon, so dbhost:3307 gives
            // --host=dbhost --port=3307; with no colon, or one at position 0, the name stays
            // whole.
            int colon = host.LastIndexOf(':');
            if (colon > 0)
            {
                port = host.Substring(colon + 1);
                host = host.Substring(0, colon);
            }
            info.Arguments = "--host=" + host + (port != null ? " --port=" + port : "")
                + (parts.Length > 1 && parts[1].Length > 0 ? " --user=" + parts[1] : "")
                + " --result-file=\"" + myParameters.BackupPath + "\" --databases " + myApp.DatabaseName;
            if (parts.Length > 2)
                info.EnvironmentVariables["MYSQL_PWD"] = parts[2];
            // UseShellExecute must be false both to set environment variables and to redirect
            // standard error.
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            Log("Backup of " + myApp.DatabaseName + " to " + myParameters.BackupPath);
            using (Process process = Process.Start(info))
            {
                // Standard error is read to the end before WaitForExit so that a full pipe cannot
                // block the child process.
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit throws a plain Exception, which Start classifies as a program
                // error.
                if (process.ExitCode != 0)
                    throw new Exception("Backup failed: " + errors.Trim());
            }
        }
        #endregion Backup

        public void Dispose()
        {
            // Closes any open movie file; the application is disposed only when
            // DisposeTestApplication is set, and the reference is dropped either way, so a second
            // call disposes nothing.
            CloseMovieInput();
            if (DisposeTestApplication && myApp != null)
                myApp.Dispose();
            myApp = null;
        }
    }
}
