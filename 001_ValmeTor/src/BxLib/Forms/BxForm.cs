namespace BxLib
{
    /// <summary>A framework form built on a host form of its own or on a host form the client opened.</summary>
    public class BxForm : BxFormUI
    {
        public BxForm(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, int boxStacks, string udo, object instanceParam)
            : base(app, formStyle, typeID, caption, width, height, boxStacks, udo, instanceParam)
        {
        }

        public BxForm(BxApplication app, SAPbouiCOM.Form frm)
            : base(app, frm, null)
        {
        }

        public BxForm(BxApplication app, SAPbouiCOM.Form frm, object instanceParam)
            : base(app, frm, instanceParam)
        {
        }
    }
}
