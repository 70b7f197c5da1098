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
        private BxApplication myApp;
        private BxFormUI myParentForm;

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

        /// <summary>Sets the application and form of a control made with the designer's constructor.</summary>
        internal void Attach(BxApplication app, BxFormUI parentForm)
        {
            myApp = app;
            myParentForm = parentForm;
        }

        /// <summary>Fills the control for the form's instance parameter, after it is on the form.</summary>
        public virtual void Initialize(object param)
        {
        }
    }

    /// <summary>
    /// A framework form that shows a Windows Forms user control of type T. The host form stands
    /// for it in the client; the control itself is shown in a window of the add-on's process with
    /// the host form's caption and size, and is closed with the host form.
    /// </summary>
    public class TxUserControlForm<T> : BxFormUI where T : TxUserControl
    {
        private T myControl;
        private System.Windows.Forms.Form myWindow;
        private object myParam;

        public TxUserControlForm(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, object instanceParam)
            : base(app, formStyle, typeID, caption, width, height, 1, null, instanceParam)
        {
        }

        public T Control { get { return myControl; } }

        protected override void PreInitialize(object instanceParam)
        {
            myParam = instanceParam;
            base.PreInitialize(instanceParam);
        }

        /// <summary>Makes the control with its (application, form) constructor, else with its designer constructor.</summary>
        public override void InitializeComponent()
        {
            System.Reflection.ConstructorInfo ctor = null;
            foreach (System.Reflection.ConstructorInfo c in typeof(T).GetConstructors())
            {
                System.Reflection.ParameterInfo[] p = c.GetParameters();
                if (p.Length == 2 && p[0].ParameterType.IsInstanceOfType(App) && p[1].ParameterType.IsAssignableFrom(GetType()))
                    ctor = c;
            }
            if (ctor != null)
                myControl = (T)ctor.Invoke(new object[] { App, this });
            else
            {
                myControl = (T)Activator.CreateInstance(typeof(T));
                myControl.Attach(App, this);
            }
            myControl.Dock = DockStyle.Fill;
            myWindow = new System.Windows.Forms.Form();
            myWindow.Text = SBOForm.Title;
            myWindow.Width = SBOForm.Width;
            myWindow.Height = SBOForm.Height;
            myWindow.Controls.Add(myControl);
            base.InitializeComponent();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            myControl.Initialize(myParam);
            myWindow.Show();
        }

        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormClose(eventData, bubbleEvent);
            if (!eventData.BeforeAction && myWindow != null)
            {
                myWindow.Close();
                myWindow.Dispose();
                myWindow = null;
            }
        }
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
