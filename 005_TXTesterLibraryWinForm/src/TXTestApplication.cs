using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace TXTesterLibraryWinForm
{
    /// <summary>
    /// The WinForms program under test, run in this process: its assembly is loaded and its entry
    /// point runs on a UI thread of its own, and its windows and controls are reached through
    /// Windows Forms (Application.OpenForms, Controls.Find, Invoke).
    /// </summary>
    public class TXTestApplication : IDisposable
    {
        /// <summary>How long to wait for a window, or for the UI thread to take a call.</summary>
        public static int TimeoutMillis = 10000;

        private Thread myUIThread;
        private Control myMarshal;
        private readonly ManualResetEvent myMarshalReady = new ManualResetEvent(false);
        private Exception myMainException;

        public string Executable { get; private set; }

        public bool IsRunning
        {
            get { return myUIThread != null && myUIThread.IsAlive; }
        }

        /// <summary>
        /// Loads the executable's assembly and runs its entry point with the arguments (split like a
        /// command line) on a new STA thread. Returns once that thread can take calls.
        /// </summary>
        public void StartApplication(string executable, string arguments)
        {
            if (string.IsNullOrEmpty(executable))
                throw new ScriptErrorException("No executable given (/executable:).");
            if (IsRunning)
                throw new ScriptErrorException("Application " + Executable + " is already running.");
            Executable = System.IO.Path.GetFullPath(executable);
            if (!System.IO.File.Exists(Executable))
                throw new ScriptErrorException("Executable not found: " + Executable);
            MethodInfo main = Assembly.LoadFrom(Executable).EntryPoint;
            if (main == null)
                throw new ScriptErrorException(Executable + " has no entry point.");
            string[] args = SplitArguments(arguments);
            myMarshalReady.Reset();
            myMainException = null;

            myUIThread = new Thread(() =>
            {
                // A handle made on this thread before the program starts, for calls onto it.
                myMarshal = new Control();
                IntPtr unused = myMarshal.Handle;
                myMarshalReady.Set();
                try
                {
                    main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { args });
                }
                catch (TargetInvocationException ex)
                {
                    myMainException = ex.InnerException;
                }
            });
            myUIThread.SetApartmentState(ApartmentState.STA);
            myUIThread.IsBackground = true;
            myUIThread.Name = "UI " + System.IO.Path.GetFileName(Executable);
            myUIThread.Start();
            myMarshalReady.WaitOne();
        }

        /// <summary>
        /// Closes every window of the program and waits for its UI thread to end.
        /// </summary>
        public void CloseApplication()
        {
            if (!IsRunning)
                return;
            try
            {
                OnUIThread(() =>
                {
                    foreach (Form f in OwnForms())
                        f.Close();
                    return 0;
                });
            }
            catch (ScriptErrorException)
            {
            }
            myUIThread.Join(TimeoutMillis);
        }

        /// <summary>
        /// Runs func on the program's UI thread and returns its result. An exception thrown there is
        /// thrown here; a UI thread that does not answer in time gives a ScriptErrorException.
        /// </summary>
        public T OnUIThread<T>(Func<T> func)
        {
            if (!IsRunning)
                throw new ScriptErrorException("Application " + Executable + " is not running." + (myMainException != null ? " It stopped with: " + myMainException.Message : ""));
            Exception error = null;
            T result = default(T);
            IAsyncResult ar = myMarshal.BeginInvoke(new Action(() =>
            {
                try { result = func(); }
                catch (Exception ex) { error = ex; }
            }));
            if (!ar.AsyncWaitHandle.WaitOne(TimeoutMillis))
                throw new ScriptErrorException("Application " + Executable + " did not respond within " + TimeoutMillis + " ms.");
            if (error != null)
            {
                if (error is TargetInvocationException && error.InnerException != null)
                    error = error.InnerException;
                throw error is ScriptErrorException || error is CheckpointFailureException ? error : new ApplicationException(error.Message, error);
            }
            return result;
        }

        /// <summary>
        /// The open forms that belong to the program's UI thread. Call on that thread.
        /// </summary>
        private List<Form> OwnForms()
        {
            List<Form> forms = new List<Form>();
            foreach (Form f in Application.OpenForms)
                if (!f.InvokeRequired)
                    forms.Add(f);
            return forms;
        }

        /// <summary>
        /// Waits until a window of the program whose Name or caption is windowName is open. Call
        /// off the UI thread; use the form only inside OnUIThread.
        /// </summary>
        public Form FindWindow(string windowName)
        {
            DateTime until = DateTime.Now.AddMilliseconds(TimeoutMillis);
            while (true)
            {
                Form form = OnUIThread(() => OwnForms().Find(f => f.Name == windowName || f.Text == windowName));
                if (form != null)
                    return form;
                if (DateTime.Now > until || !IsRunning)
                    throw new ScriptErrorException("Window not found: " + windowName);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The control named controlName on the form (searched through all children), checked to
        /// be of the kind given. Call on the UI thread.
        /// </summary>
        public static Control FindControl(Form form, string controlName, WhiteUITypes type)
        {
            Control[] found = form.Controls.Find(controlName, true);
            if (found.Length == 0)
                throw new ScriptErrorException("Control not found: " + controlName + " on window " + form.Name);
            Control c = found[0];
            bool kindOk;
            switch (type)
            {
                case WhiteUITypes.it_Button: kindOk = c is ButtonBase && !(c is CheckBox) && !(c is RadioButton); break;
                case WhiteUITypes.it_TextBox: kindOk = c is TextBoxBase; break;
                case WhiteUITypes.it_Panel: kindOk = c is Panel; break;
                case WhiteUITypes.it_Label: kindOk = c is Label; break;
                case WhiteUITypes.it_CheckBox: kindOk = c is CheckBox; break;
                default: kindOk = true; break;
            }
            if (!kindOk)
                throw new ScriptErrorException("Control " + controlName + " is a " + c.GetType().Name + ", not " + type);
            return c;
        }

        /// <summary>
        /// Clicks the control. Without a modifier the click is done in the program (PerformClick, or
        /// the control's OnClick); it is posted, so a modal dialog it opens does not block. With a
        /// modifier, the key is pressed and the mouse clicked on the control through the X server
        /// (XTest), as a user would, so the program sees Control.ModifierKeys.
        /// </summary>
        public void Click(Form form, string controlName, WhiteUITypes type, ClickModifiersEnum modifier)
        {
            Control c = OnUIThread(() => FindControl(form, controlName, type));
            if (modifier == ClickModifiersEnum.mt_None)
            {
                Exception error = null;
                myMarshal.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (c is IButtonControl)
                            ((IButtonControl)c).PerformClick();
                        else
                            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
                    }
                    catch (Exception ex) { error = ex; }
                }));
                // Returns once the click has run, or a modal loop of the program takes calls again.
                OnUIThread(() => 0);
                if (error != null)
                    throw new ApplicationException("Click on " + controlName + " failed: " + (error.InnerException ?? error).Message, error);
                return;
            }

            Keys key = modifier == ClickModifiersEnum.mt_CTRL ? Keys.Control : modifier == ClickModifiersEnum.mt_ALT ? Keys.Alt : Keys.Shift;
            ulong keysym = modifier == ClickModifiersEnum.mt_CTRL ? 0xffe3UL : modifier == ClickModifiersEnum.mt_ALT ? 0xffe9UL : 0xffe1UL;
            Point p = OnUIThread(() =>
            {
                form.Activate();
                c.Focus();
                return c.PointToScreen(new Point(c.Width / 2, c.Height / 2));
            });
            ManualResetEvent mouseUp = new ManualResetEvent(false);
            MouseEventHandler onMouseUp = (s, e) => mouseUp.Set();
            OnUIThread(() => { c.MouseUp += onMouseUp; return 0; });
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
                throw new ScriptErrorException("Cannot open the X display for a click with " + modifier);
            uint keycode = XKeysymToKeycode(display, (IntPtr)(long)keysym);
            try
            {
                XTestFakeMotionEvent(display, -1, p.X, p.Y, IntPtr.Zero);
                XTestFakeKeyEvent(display, keycode, true, IntPtr.Zero);
                XFlush(display);
                WaitUntil(() => (Control.ModifierKeys & key) == key, "key " + modifier + " down");
                XTestFakeButtonEvent(display, 1, true, IntPtr.Zero);
                XTestFakeButtonEvent(display, 1, false, IntPtr.Zero);
                XFlush(display);
                if (!mouseUp.WaitOne(TimeoutMillis))
                    throw new ScriptErrorException("The click on " + controlName + " did not reach the program.");
            }
            finally
            {
                XTestFakeKeyEvent(display, keycode, false, IntPtr.Zero);
                XFlush(display);
                XCloseDisplay(display);
                OnUIThread(() => { c.MouseUp -= onMouseUp; return 0; });
            }
            WaitUntil(() => (Control.ModifierKeys & key) == 0, "key " + modifier + " up");
        }

        private void WaitUntil(Func<bool> condition, string what)
        {
            DateTime until = DateTime.Now.AddMilliseconds(TimeoutMillis);
            while (!OnUIThread(condition))
            {
                if (DateTime.Now > until)
                    throw new ScriptErrorException("Timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Splits a command line into arguments: blanks separate, double quotes group.
        /// </summary>
        private static string[] SplitArguments(string arguments)
        {
            List<string> args = new List<string>();
            if (string.IsNullOrEmpty(arguments))
                return args.ToArray();
            StringBuilder current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in arguments)
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) args.Add(current.ToString());
                    current.Length = 0;
                    any = false;
                }
                else { current.Append(ch); any = true; }
            }
            if (any) args.Add(current.ToString());
            return args.ToArray();
        }

        public void Dispose()
        {
            CloseApplication();
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11.so.6")]
        private static extern int XFlush(IntPtr display);
        [DllImport("libX11.so.6")]
        private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool isPress, IntPtr delay);
        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, IntPtr delay);
        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, IntPtr delay);
    }
}
