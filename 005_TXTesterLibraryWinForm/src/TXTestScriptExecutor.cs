/*
 * Runs XML test scripts against a WinForms program hosted in-process by TXTestApplication. Start
 * starts the program once, then RunScript reads each script, passes its commands one by one to
 * Execute, and writes the same script object back out as the log, now carrying each command's
 * ExecutionStatus. Outcomes are sorted by exception type: CheckpointFailureException gives 1,
 * ScriptErrorException gives 2, and anything else gives 3. The first nonzero code stops the run
 * and becomes the static ExitCode. Windows are awaited off the UI thread, and every control lookup
 * and access goes through OnUIThread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace TXTesterLibraryWinForm
{
    /// <summary>
    /// Runs WinForms test scripts: starts the program named by /executable: (with /arguments:),
    /// executes each script's commands against its windows, writes every command's ExecutionStatus
    /// into "&lt;script without .xml&gt;.log.xml" and sets ExitCode (0 when every command passed).
    /// </summary>
    public class TXTestScriptExecutor : IDisposable
    {
        /// <summary>
        /// Execute maps command failures to these codes. Start uses 2 or 3 only for exceptions that
        /// escape outside Execute.
        /// </summary>
        public const int ExitCheckpointFailure = 1;
        public const int ExitScriptError = 2;
        public const int ExitProgramError = 3;

        /// <summary>
        /// One serializer both reads the scripts and writes the logs, so a log has the script's own
        /// schema plus the statuses.
        /// </summary>
        private static readonly XmlSerializer ScriptSerializer = new XmlSerializer(typeof(BXTestScript));

        /// <summary>
        /// Result of the last Start in this process: 0, or the Exit* code of the first failure.
        /// </summary>
        public static int ExitCode { get; private set; }

        public TXTestApplication TestApplication { get; private set; }
        public BxTestExecutorParameters Parameters { get; private set; }

        /// <summary>
        /// When true (the default), Dispose also disposes the test application.
        /// </summary>
        public bool DisposeTestApplication { get; set; }

        public TXTestScriptExecutor(TXTestApplication testApplication)
        {
            TestApplication = testApplication;
            // ScriptFileList is never cleared, so a second Start on the same executor runs the
            // earlier files again.
            Parameters = new BxTestExecutorParameters();
            DisposeTestApplication = true;
        }

        /// <summary>
        /// Parses the switches, starts the program, runs the script files (those in args, then
        /// scriptFiles) until one fails, and closes the program again. showGUI and debugMode have no
        /// effect in this runner; startLineIndex is the command index the first script starts at;
        /// when not embedded the process exits with ExitCode.
        /// </summary>
        public void Start(string[] args, bool showGUI, int startLineIndex, bool debugMode, bool embedded, List<string> scriptFiles)
        {
            // ExitCode is static, so it is shared by every executor in the process and reflects
            // only the latest Start.
            ExitCode = 0;
            // Switches are parsed first, so script files named in args run before those in
            // scriptFiles.
            ParseArguments(args);
            if (scriptFiles != null)
                Parameters.ScriptFileList.AddRange(scriptFiles);
            try
            {
                if (Parameters.ScriptFileList.Count == 0)
                    throw new ScriptErrorException("No script files given.");
                // The program is started once for all scripts, so windows left open by one script
                // are still there for the next.
                TestApplication.StartApplication(Parameters.Executable, Parameters.Arguments);
                foreach (string scriptFile in Parameters.ScriptFileList)
                {
                    Parameters.ScriptFile = scriptFile;
                    ExitCode = RunScript(scriptFile, startLineIndex);
                    // Only the first script starts at startLineIndex. For example, with 5 and
                    // scripts a and b, a runs from command 5 and b from command 0.
                    startLineIndex = 0;
                    if (ExitCode != 0)
                        break;
                }
            }
            catch (Exception ex)
            {
                // This catches failures outside Execute, such as a missing executable, an
                // unreadable script or a non-WinForm command item. Such a failure leaves no log
                // for the current script.
                ExitCode = ex is ScriptErrorException ? ExitScriptError : ExitProgramError;
                Console.Error.WriteLine("TXTestScriptExecutor: " + ex.Message);
            }
            finally
            {
                // The program is closed even after a failure, and before Environment.Exit below.
                TestApplication.CloseApplication();
            }
            if (!embedded)
                Environment.Exit(ExitCode);
        }

        /// <summary>
        /// The name is the text before the first colon, lowercased, and the value is everything
        /// after it. "/Executable:C:\app.exe" gives name "/executable" and value "C:\app.exe".
        /// "C:\a.xml" gives name "c", so it falls to the default case and is added whole as a
        /// script file. A switch without a colon gets a null value.
        /// </summary>
        private void ParseArguments(string[] args)
        {
            foreach (string arg in args)
            {
                int colon = arg.IndexOf(':');
                string name = (colon < 0 ? arg : arg.Substring(0, colon)).ToLowerInvariant();
                string value = colon < 0 ? null : arg.Substring(colon + 1);
                switch (name)
                {
                    case "/executable": Parameters.Executable = value; break;
                    case "/arguments": Parameters.Arguments = value; break;
                    case "/connectionstring": Parameters.SQLConnectionString = value; break;
                    case "/hanaschema": Parameters.HANASchema = value; break;
                    case "/disableuserconfirmations": Parameters.DisableUserConfirmations = true; break;
                    case "/ns": Parameters.ScreenCaptureEnabled = false; break;
                    case "/autobackup": Parameters.AutoBackup = true; Parameters.BackupPath = value; break;
                    case "/conslog": Parameters.DebugToConsole = true; break;
                    case "/voice": Parameters.VoiceInMovie = true; Parameters.VoiceSelected = value; break;
                    // This runner records no movie.
                    case "/movie": break;
                    // Anything else is a script file (an absolute path here starts with "/" too).
                    default: Parameters.ScriptFileList.Add(arg); break;
                }
            }
        }

        /// <summary>
        /// The log of a.xml is a.log.xml, where the suite looks for it.
        /// </summary>
        public static string LogFileName(string scriptFile)
        {
            // The comparison is case-sensitive, so "tests/a.xml" gives "tests/a.log.xml" but
            // "a.XML" gives "a.XML.log.xml".
            string shortName = scriptFile.EndsWith(".xml") ? scriptFile.Substring(0, scriptFile.Length - 4) : scriptFile;
            return shortName + ".log.xml";
        }

        /// <summary>
        /// Executes the script's commands from firstCommand on, stopping at the first failure of a
        /// command without IgnoreError, writes the log and returns the exit code of that failure.
        /// </summary>
        private int RunScript(string scriptFile, int firstCommand)
        {
            BXTestScript script;
            using (FileStream stream = File.OpenRead(scriptFile))
                script = (BXTestScript)ScriptSerializer.Deserialize(stream);
            int result = 0;
            // A script without commands deserializes with null Items and still gets a log.
            object[] items = script.Items ?? new object[0];
            // A negative firstCommand is treated as 0, and one past the end runs nothing. The loop
            // ends once result is nonzero. Commands not run keep whatever ExecutionStatus the file
            // already had.
            for (int i = Math.Max(firstCommand, 0); i < items.Length && result == 0; i++)
            {
                // A command item of any other type throws InvalidCastException here, outside
                // Execute, so it reaches Start's catch as a program error.
                BXTestScriptWinFormCommand command = (BXTestScriptWinFormCommand)items[i];
                int code = Execute(command);
                // A command with IgnoreError is still executed and logged, but its failure neither
                // stops the script nor changes the result.
                if (!command.IgnoreError)
                    result = code;
            }
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // An existing log is overwritten.
            using (XmlWriter writer = XmlWriter.Create(LogFileName(scriptFile), settings))
                ScriptSerializer.Serialize(writer, script);
            return result;
        }

        /// <summary>
        /// Executes one command and stores its ExecutionStatus in it; returns 0 or an Exit* code.
        /// </summary>
        public int Execute(BXTestScriptWinFormCommand command)
        {
            ExecutionStatus status = new ExecutionStatus();
            // Each value is paired with its Specified flag so that XmlSerializer writes the
            // optional field at all.
            status.ExecutedOn = DateTime.Now;
            status.ExecutedOnSpecified = true;
            status.User = Environment.UserName;
            status.ClientComputer = Environment.MachineName;
            status.Source = Path.GetFileName(TestApplication.Executable);
            Stopwatch watch = Stopwatch.StartNew();
            int code = 0;
            // OnUIThread rethrows these two exception types unchanged and wraps any other in
            // ApplicationException, so failures raised on the UI thread still reach the right
            // catch.
            try
            {
                status.Text = ExecuteCommand(command);
                status.Status = "OK";
            }
            catch (CheckpointFailureException ex)
            {
                code = ExitCheckpointFailure;
                status.Status = "CheckpointFailure";
                status.CheckpointFailure = status.CheckpointFailureSpecified = true;
                status.Text = ex.Message;
            }
            catch (ScriptErrorException ex)
            {
                code = ExitScriptError;
                status.Status = "ScriptError";
                status.ScriptError = status.ScriptErrorSpecified = true;
                status.Text = ex.Message;
            }
            catch (Exception ex)
            {
                code = ExitProgramError;
                status.Status = "ProgramError";
                status.ProgramError = status.ProgramErrorSpecified = true;
                status.Text = ex.Message;
            }
            // The time includes the wait for the window in ExecuteCommand.
            status.ExecutionMillis = (int)watch.ElapsedMilliseconds;
            status.ExecutionMillisSpecified = true;
            command.ExecutionStatus = status;
            if (Parameters.DebugToConsole)
                Console.WriteLine(command + " " + status.Status + ": " + status.Text);
            return code;
        }

        private string ExecuteCommand(BXTestScriptWinFormCommand command)
        {
            // Every command, even a position change, first waits up to TimeoutMillis for its
            // window. The form is then touched only inside OnUIThread.
            Form form = TestApplication.FindWindow(command.Window);
            // Without a Type, it_Custom reaches FindControl's default case, which accepts any kind
            // of control.
            WhiteUITypes kind = command.TypeSpecified ? command.Type : WhiteUITypes.it_Custom;

            if (command is BXTestScriptClick)
            {
                BXTestScriptClick click = (BXTestScriptClick)command;
                ClickModifiersEnum modifier = click.ModifierSpecified ? click.Modifier : ClickModifiersEnum.mt_None;
                // Click is called from this thread because it marshals and waits on its own.
                TestApplication.Click(form, command.Control, kind, modifier);
                return "Clicked " + command.Control + (modifier == ClickModifiersEnum.mt_None ? "" : " with " + modifier);
            }
            if (command is BXTestScriptSetValue)
            {
                string value = ((BXTestScriptSetValue)command).Value;
                TestApplication.OnUIThread(() =>
                {
                    Control c = TXTestApplication.FindControl(form, command.Control, kind);
                    if (c is CheckBox)
                        ((CheckBox)c).Checked = bool.Parse(value);
                    else
                        c.Text = value;
                    return 0;
                });
                return command.Control + " set to " + value;
            }
            if (command is BXTestScriptCheckValue)
            {
                BXTestScriptCheckValue check = (BXTestScriptCheckValue)command;
                string actual = TestApplication.OnUIThread(() =>
                {
                    Control c = TXTestApplication.FindControl(form, command.Control, kind);
                    // A check box reads as "True" or "False". Because text compares ordinally, an
                    // expected "true" fails.
                    return c is CheckBox ? ((CheckBox)c).Checked.ToString() : c.Text;
                });
                CheckValue(actual, check.OperatorSpecified ? check.Operator : FieldValidationOperators.Equal, check.Value);
                return command.Control + " is '" + actual + "'";
            }
            if (command is BXTestScriptCheckFormMode)
            {
                FormModes expected = ((BXTestScriptCheckFormMode)command).Mode;
                string actual = TestApplication.OnUIThread(() =>
                {
                    // The property is looked up by name on the form's runtime type. Its value and
                    // the expected mode are compared as text, ignoring case.
                    var property = form.GetType().GetProperty("FormMode");
                    if (property == null)
                        throw new ScriptErrorException("Window " + command.Window + " has no FormMode.");
                    return Convert.ToString(property.GetValue(form, null));
                });
                if (!string.Equals(actual, expected.ToString(), StringComparison.OrdinalIgnoreCase))
                    throw new CheckpointFailureException("Form mode of " + command.Window + " is " + actual + ", expected " + expected);
                return "Form mode is " + actual;
            }
            if (command is BXTestScriptSetFormPosition)
            {
                BXTestScriptSetFormPosition position = (BXTestScriptSetFormPosition)command;
                Rectangle bounds = TestApplication.OnUIThread(() =>
                {
                    // The form is restored to Normal first, so the location and bounds set below
                    // apply to a restored window.
                    Rectangle screen = Screen.FromControl(form).Bounds;
                    form.WindowState = FormWindowState.Normal;
                    switch (position.AutoPositionStrategy)
                    {
                        case BXTestScriptSetFormPositionAutoPositionStrategy.Center:
                            form.Location = new Point(screen.Left + (screen.Width - form.Width) / 2, screen.Top + (screen.Height - form.Height) / 2);
                            break;
                        case BXTestScriptSetFormPositionAutoPositionStrategy.Cascade:
                            // Each window of the program opened before this one moves it 30 pixels down and right.
                            int index = 0;
                            foreach (Form f in Application.OpenForms)
                            {
                                if (f == form) break;
                                // Forms owned by other threads are skipped. For example, this
                                // program's third form gets index 2 and is placed 60 pixels from
                                // the top and left.
                                if (!f.InvokeRequired) index++;
                            }
                            form.Location = new Point(screen.Left + 30 * index, screen.Top + 30 * index);
                            break;
                        case BXTestScriptSetFormPositionAutoPositionStrategy.FullScreen:
                            form.Bounds = screen;
                            break;
                        default:
                            // Left and Top are used only when specified. A missing one keeps the
                            // form's current coordinate.
                            form.Location = new Point(position.LeftSpecified ? position.Left : form.Left, position.TopSpecified ? position.Top : form.Top);
                            break;
                    }
                    // The returned bounds go into the log text.
                    return form.Bounds;
                });
                return command.Window + " at " + bounds;
            }
            throw new ScriptErrorException("Command not supported: " + command);
        }

        /// <summary>
        /// Passes when actual relates to expected as the operator says. Values that both read as
        /// invariant numbers compare as numbers, others as exact text; Negative needs a number below
        /// zero; Expression is a regular expression the whole value must match.
        /// </summary>
        public static void CheckValue(string actual, FieldValidationOperators op, string expected)
        {
            // Null is compared as an empty string.
            actual = actual ?? "";
            expected = expected ?? "";
            decimal a, e;
            // The single & runs both parses, so e is always assigned. "1.50" equals "1.5" as
            // numbers, and "1,000" reads as 1000. "10" is greater than "9", whereas as text it
            // would sort lower.
            bool numbers = decimal.TryParse(actual, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out a)
                         & decimal.TryParse(expected, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out e);
            int compare = numbers ? a.CompareTo(e) : string.CompareOrdinal(actual, expected);
            bool ok;
            switch (op)
            {
                case FieldValidationOperators.Equal: ok = compare == 0; break;
                case FieldValidationOperators.Different: ok = compare != 0; break;
                case FieldValidationOperators.Less: ok = compare < 0; break;
                case FieldValidationOperators.Greater: ok = compare > 0; break;
                case FieldValidationOperators.LessOrEqual: ok = compare <= 0; break;
                case FieldValidationOperators.GreaterOrEqual: ok = compare >= 0; break;
                case FieldValidationOperators.Negative:
                    // The expected value is ignored here. "-0" parses as zero and fails the check.
                    ok = decimal.TryParse(actual, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out a) && a < 0;
                    break;
                // This default case covers Expression and any other operator value. The anchors
                // wrap the whole pattern, so "ab|cd" must match all of "ab" or all of "cd", and
                // "abc" fails.
                default:
                    try
                    {
                        ok = Regex.IsMatch(actual, "^(?:" + expected + ")$");
                    }
                    catch (ArgumentException ex)
                    {
                        // A malformed pattern is reported as a fault in the script, not as a
                        // failed check.
                        throw new ScriptErrorException("Invalid expression '" + expected + "': " + ex.Message);
                    }
                    break;
            }
            if (!ok)
                throw new CheckpointFailureException("Check failed: '" + actual + "' is not " + op + (op == FieldValidationOperators.Negative ? "" : " '" + expected + "'"));
        }

        public void Dispose()
        {
            // Setting DisposeTestApplication to false lets a caller keep using the application
            // after this executor is gone.
            if (DisposeTestApplication && TestApplication != null)
                TestApplication.Dispose();
        }
    }
}
