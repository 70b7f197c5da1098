/*
 * Defines the exceptions a test run uses to tell a failed checkpoint from a script error, plus
 * enums for UI element kinds and click modifier keys.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using System.Drawing.Text;

namespace TXTesterLibraryWinForm
{
    /// <summary>
    /// Adds nothing to Exception but its type, so a catch block can separate the two failures.
    /// </summary>
    public class CheckpointFailureException : Exception
    {
        public CheckpointFailureException(string message)
            : base(message)
        {
        }
    }
    public class ScriptErrorException : Exception
    {
        public ScriptErrorException(string message)
            : base(message)
        {
        }
    }
    
    public enum WhiteUITypes { it_Button, it_TextBox, it_Panel, it_Label, it_CheckBox, it_Custom };

    public enum ClickModifiersEnum { mt_CTRL, mt_ALT, mt_SHIFT, mt_None };

}
