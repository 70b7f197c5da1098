using System;
using System.Windows.Forms;

namespace BxLib
{
    /// <summary>Marks a class whose layout is edited in the Windows Forms designer (the designer needs its parameterless constructor).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class BxWinFormsDesignerControlAttribute : Attribute
    {
    }

    /// <summary>A Windows Forms user control of the add-on, shown on a framework form (BxParentForm).</summary>
    public class TxUserControl : UserControl
    {
        private readonly BxApplication myApp;
        private readonly BxFormUI myParentForm;

        /// <summary>For the Windows Forms designer.</summary>
        public TxUserControl()
        {
        }

        public TxUserControl(BxApplication app, BxFormUI parentForm)
        {
            myApp = app;
            myParentForm = parentForm;
        }

        public BxApplication App { get { return myApp; } }
        public BxFormUI BxParentForm { get { return myParentForm; } }
    }

    /// <summary>A button of the add-on's Windows Forms controls; ButtonText is its caption.</summary>
    public class TxWinButton : Button
    {
        public string ButtonText
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
