using System;
using System.Drawing;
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
        protected BxApplication myApp;
        private BxFormUI myParentForm;
        /// <summary>The colour skin the control draws with.</summary>
        protected TxColorSkin myColorSkin = TxWinForm.DefaultColorSkin;

        /// <summary>For the Windows Forms designer.</summary>
        public TxUserControl()
        {
            InitializeControls();
        }

        public TxUserControl(BxApplication app, BxFormUI parentForm)
        {
            myApp = app;
            myParentForm = parentForm;
            InitializeControls();
        }

        /// <summary>Creates the control's child controls (derived controls call their designer's InitializeComponent).</summary>
        protected virtual void InitializeControls()
        {
        }

        public TxColorSkin ColorSkin
        {
            get { return myColorSkin; }
            set { myColorSkin = value; }
        }

        public Color GetColorByType(TxColorType type)
        {
            return TxColors.GetColor(myColorSkin, type);
        }

        /// <summary>Closes the framework form the control is shown on.</summary>
        public void Close()
        {
            if (myParentForm != null)
                myParentForm.Close();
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
                myWindow = null;
            }
        }
    }

    /// <summary>A window of the add-on's own (Windows Forms) with the application and a colour skin.</summary>
    public class TxWinForm : Form
    {
        /// <summary>The skin windows and controls start with.</summary>
        public const TxColorSkin DefaultColorSkin = TxColorSkin.Skinable;

        protected BxApplication myApp;
        protected TxColorSkin myColorSkin = DefaultColorSkin;

        public TxColorSkin ColorSkin
        {
            get { return myColorSkin; }
            set { myColorSkin = value; }
        }

        public Color GetColorByType(TxColorType type)
        {
            return TxColors.GetColor(myColorSkin, type);
        }

        /// <summary>Gives the window its application and fills it for the parameters (ParameterInitialize).</summary>
        public void Initialize(BxApplication app, object initParams)
        {
            myApp = app;
            ParameterInitialize(initParams);
        }

        protected virtual void ParameterInitialize(object initParams)
        {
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
