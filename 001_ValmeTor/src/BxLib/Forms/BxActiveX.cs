using SAPbouiCOM;

namespace BxLib
{
    /// <summary>
    /// An ActiveX control on a framework form: an ActiveX item whose object the host creates from
    /// the control's ProgID. The item is as wide as the component and `height` pixels high.
    /// </summary>
    public class BxActiveX : BxUIComponent
    {
        private readonly SAPbouiCOM.Item myItem;
        private readonly int myHeight;
        private readonly string myProgID;
        private readonly bool myFillWidth;

        /// <param name="fillWidth">The control takes the whole width of its place (else the width it was given by the caller).</param>
        public BxActiveX(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int height, string progID, bool fillWidth)
            : base(app, parent, layoutConditions)
        {
            myHeight = height;
            myProgID = progID;
            myFillWidth = fillWidth;
            myItem = AddSBOItem(uid, BoFormItemTypes.it_ACTIVE_X);
            myItem.Height = height;
            ActiveX.ClassID = progID;
        }

        public SAPbouiCOM.Item Item { get { return myItem; } }
        public SAPbouiCOM.Item ActiveXItem { get { return myItem; } }
        public string UniqueID { get { return myItem.UniqueID; } }
        public string ProgID { get { return myProgID; } }
        public SAPbouiCOM.ActiveX ActiveX { get { return (SAPbouiCOM.ActiveX)myItem.Specific; } }
        /// <summary>The control's object, as the host created it.</summary>
        public object Object { get { return ActiveX.Object; } }

        public override int Layout(int left, int top, int width)
        {
            myItem.Left = left;
            myItem.Top = top;
            if (myFillWidth || myItem.Width <= 0)
                myItem.Width = width;
            myItem.Height = myHeight;
            return myHeight;
        }
    }
}
