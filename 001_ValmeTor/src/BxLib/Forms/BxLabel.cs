using SAPbouiCOM;

namespace BxLib
{
    /// <summary>A text over the whole width of an item box (BxItemBox.AddLabel); its one item is LabelItem.</summary>
    public class BxLabel : BxLabeledItem
    {
        internal BxLabel(BxItemBox box, string caption, string uid)
            : base(box, caption, uid, BoFormItemTypes.it_STATIC, 0u, BxLinkedObject.None, null, null, BxDataType.Text, 0, false)
        {
        }

        public new SAPbouiCOM.Item LabelItem { get { return DataEntryItem; } }
    }
}
