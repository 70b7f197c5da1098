using System.Windows.Forms;

namespace BxLib.CustomControls
{
    /// <summary>The horizontal scroll bar of the add-on's own drawn controls.</summary>
    public class TxHScrollBar : HScrollBar
    {
    }

    /// <summary>The vertical scroll bar of the add-on's own drawn controls.</summary>
    public class TxVScrollBar : VScrollBar
    {
    }
}
