using BxLib;

namespace ValmeTor.UISupport
{
    /// <summary>
    /// The constructor spellings the add-on's data-entry forms call: a start mode, a place on the
    /// desktop or the host's border style in place of the box-stack count. Each one passes on to
    /// the framework form's constructor of the same meaning.
    /// </summary>
    public partial class BxPPSFormDA
    {
        public BxPPSFormDA(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, BxFormMode mode, string udo = null, object instanceParam = null)
            : base(app, formStyle, typeID, caption, width, height, mode, udo, instanceParam)
        {}
        public BxPPSFormDA(BxApplication app, string typeID, string caption, int width, int height, BxFormMode mode, string udo, object instanceParam)
            : base(app, BxFormBorderStyle.fbsResizable, typeID, caption, width, height, mode, udo, instanceParam)
        {}
        /// <summary>The host's auto-managed mode names the mode the form starts in.</summary>
        public BxPPSFormDA(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, SAPbouiCOM.BoAutoFormMode autoMode, string udo, object instanceParam)
            : base(app, formStyle, typeID, caption, width, height,
                  autoMode == SAPbouiCOM.BoAutoFormMode.afm_Add ? BxFormMode.fm_ADD_MODE
                  : autoMode == SAPbouiCOM.BoAutoFormMode.afm_Find ? BxFormMode.fm_FIND_MODE
                  : autoMode == SAPbouiCOM.BoAutoFormMode.afm_View ? BxFormMode.fm_VIEW_MODE : BxFormMode.fm_OK_MODE,
                  udo, instanceParam)
        {}
        public BxPPSFormDA(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, BxFormPosition position, string udo, object instanceParam)
            : base(app, formStyle, typeID, caption, width, height, position, udo, instanceParam)
        {}
        public BxPPSFormDA(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, BxFormStartPosition position, string udo, object instanceParam)
            : base(app, formStyle, typeID, caption, width, height, position, udo, instanceParam)
        {}
        public BxPPSFormDA(BxApplication app, string typeID, string caption, int width, int height, SAPbouiCOM.BoFormBorderStyle formStyle, string udo, object instanceParam)
            : base(app, (BxFormBorderStyle)formStyle, typeID, caption, width, height, 1, udo, instanceParam)
        {}
        /// <summary>Every framework form is opened as a new host form, so the open mode adds nothing.</summary>
        public BxPPSFormDA(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, OpenFormModeEnum openMode, string udo, object instanceParam)
            : base(app, formStyle, typeID, caption, width, height, 1, udo, instanceParam)
        {}
        /// <summary>
        /// A resizable one-stack form. The host client draws at one scale, so the size is taken
        /// as given whatever the scaling says.
        /// </summary>
        public BxPPSFormDA(BxApplication app, string typeID, string caption, int width, int height, Form_DpiScaling scaling)
            : base(app, BxFormBorderStyle.fbsResizable, typeID, caption, width, height, 1, null, null)
        {}
        /// <summary>The form's parameters are handed to PreInitialize as its instance parameter.</summary>
        public BxPPSFormDA(BxApplication app, string typeID, string caption, int width, int height, int boxStacks, object formParams)
            : base(app, BxFormBorderStyle.fbsResizable, typeID, caption, width, height, boxStacks, null, formParams)
        {}
    }

    public partial class BxMTOFormDA
    {
        /// <summary>
        /// The constructor in panel terms: the size in pixels, the panel columns (box stacks). The
        /// host keeps the fields' own border, so a field-set border style given here changes nothing.
        /// </summary>
        public BxMTOFormDA(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int widthInNewPixel, int heightInNewPixel,
            int panelColumns, object fieldSetBorderStyleParam, object instanceParam)
            : base(app, formStyle, typeID, caption, widthInNewPixel, heightInNewPixel, panelColumns, null, instanceParam)
        {}
    }

    public partial class BxPPSForm
    {
        /// <summary>A form with one box stack and the host's border style.</summary>
        public BxPPSForm(BxApplication app, string typeID, string caption, int width, int height, SAPbouiCOM.BoFormBorderStyle borderStyle)
            : base(app, (BxFormBorderStyle)borderStyle, typeID, caption, width, height, 1, null, null)
        {}
    }
}
