/*
 * Shows the wrapped form as a modal dialog owned by whatever window is in the foreground after a
 * 200 ms pause, keeping it out of the taskbar. WindowWrapper turns that raw handle into the
 * IWin32Window owner that ShowDialog takes.
 */
using System;
using System.Windows.Forms;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Win Wrapper
    /// </summary>
    public class WinFrm_Wrapper
    {
        private Form myForm;

        /// <summary>
        /// Wrapper for form object
        /// </summary>
        public WinFrm_Wrapper(Form form)
        {
            myForm = form;
        }

        public void Dispose()
        {
            myForm.Dispose();
        }

        public void ShowDialog()
        {
            // The owner is whichever window is foreground after this pause.
            System.Threading.Thread.Sleep(200);
            IntPtr lwinHwnd = BxLib.TxWinAPI.GetForegroundWindow();

            WindowWrapper lwinWrapper = new WindowWrapper(lwinHwnd);
            myForm.ShowInTaskbar = false;
            // Blocks until the dialog closes.
            myForm.ShowDialog(lwinWrapper);
            lwinWrapper = null;
        }

        public class WindowWrapper : System.Windows.Forms.IWin32Window
        {
            private IntPtr myHwnd;

            public virtual IntPtr Handle
            {
                get
                {
                    return myHwnd;
                }
            }

            /// <summary>
            /// The handle is stored unchecked.
            /// </summary>
            public WindowWrapper(IntPtr handle)
            {
                myHwnd = handle;
            }
        }

    }

}
