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
        /// <summary>The form's parameters are handed to PreInitialize as its instance parameter.</summary>
        public BxPPSFormDA(BxApplication app, string typeID, string caption, int width, int height, int boxStacks, object formParams)
            : base(app, BxFormBorderStyle.fbsResizable, typeID, caption, width, height, boxStacks, null, formParams)
        {}
    }
}
