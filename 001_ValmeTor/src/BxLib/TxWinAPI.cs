using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace BxLib
{
    /// <summary>
    /// The window calls the add-on makes (foreground and active window, finding the client's process).
    /// They are answered through Windows Forms and System.Diagnostics, so they work wherever the
    /// add-on's own windows run: a handle that belongs to no window of this process is left alone.
    /// </summary>
    public static class TxWinAPI
    {
        /// <summary>Handle of the active window of this program, IntPtr.Zero when none is active.</summary>
        public static IntPtr GetForegroundWindow()
        {
            Form form = Form.ActiveForm;
            return form != null ? form.Handle : IntPtr.Zero;
        }

        /// <summary>Brings the window (or the form holding the control) of the handle to the front.</summary>
        /// <returns>false when the handle is no window of this program</returns>
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = FormOf(hWnd);
            if (form == null)
                return false;
            form.BringToFront();
            form.Activate();
            return true;
        }

        /// <summary>Activates the window of the handle.</summary>
        /// <returns>the window active before, IntPtr.Zero when the handle is no window of this program</returns>
        public static IntPtr SetActiveWindow(IntPtr hWnd)
        {
            Form form = FormOf(hWnd);
            if (form == null)
                return IntPtr.Zero;
            IntPtr previous = GetForegroundWindow();
            form.Activate();
            return previous;
        }

        /// <summary>
        /// The first running process whose name or main window title contains the text (case ignored),
        /// null when there is none.
        /// </summary>
        public static Process FindProcessByNameOrWindowTitlePartMatch(string namePart)
        {
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process.ProcessName.IndexOf(namePart, StringComparison.OrdinalIgnoreCase) >= 0
                        || process.MainWindowTitle.IndexOf(namePart, StringComparison.OrdinalIgnoreCase) >= 0)
                        return process;
                }
                catch (InvalidOperationException)
                {
                    // the process ended while it was looked at
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // no access to the process
                }
            }
            return null;
        }

        private static Form FormOf(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
                return null;
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return null;
            return control as Form ?? control.FindForm();
        }
    }
}
