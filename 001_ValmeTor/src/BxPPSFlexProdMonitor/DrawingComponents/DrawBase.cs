// Drawing helpers of the FlexProd monitor shared with the production overview.
using System.Drawing;

namespace BxPPSFlexProdMonitor.DrawingComponents
{
    public static class DrawBase
    {
        /// <summary>Bar colours, indexed by FPProductionOrderGroup.ColorIndex (FPProductionOrderGroup.COLOR_COUNT entries).</summary>
        public static readonly Color[] COLOR_TABLE = new Color[]
        {
            Color.FromArgb(31, 73, 125), Color.FromArgb(192, 80, 77), Color.FromArgb(79, 129, 189), Color.FromArgb(155, 187, 89),
            Color.FromArgb(128, 100, 162), Color.FromArgb(75, 172, 198), Color.FromArgb(247, 150, 70), Color.FromArgb(0, 128, 128),
            Color.FromArgb(128, 0, 0), Color.FromArgb(0, 100, 0), Color.FromArgb(72, 61, 139), Color.FromArgb(139, 69, 19),
            Color.FromArgb(47, 79, 79), Color.FromArgb(199, 21, 133), Color.FromArgb(85, 107, 47), Color.FromArgb(70, 130, 180),
        };
    }
}
