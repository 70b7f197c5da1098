/*
 * Positions the operation remarks pane in the operation details form, taking its left edge and
 * width from the "BXPPSSGrd" item.
 */
using System.Windows.Forms;

using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BxPPSDALModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;  


namespace ValmeTor.BxPPSForms
{
    public class Fdr_ProdOrderOpDetailsRemarks : Fdr_OperationRemarksBase
    {
        public Fdr_ProdOrderOpDetailsRemarks(BxLib.BxApplication app, BxLib.BxTabStrip parent)
            :base(app, parent)
        {
        }

        public override void  SetItemsLayout(bool first)
        {
            SAPbouiCOM.Item gridItem = ContainerForm.FindItem("BXPPSSGrd");
            SAPbouiCOM.Item pullUpGridItem = ContainerForm.FindItem("BXPPSPuGrd");

            // The height reaches from the top of the grid to the bottom of the pull-up grid: top
            // 100 with pull-up top 300 and height 80 gives 280.
            int spaceBetween = pullUpGridItem.Top + pullUpGridItem.Height - gridItem.Top;

            // The pane starts 20 units above the grid.
            SetItemsLayoutBase(first, gridItem.Left, gridItem.Top - 20, gridItem.Width, spaceBetween);
        }
    }
}
