/*
 * Places the remarks tab's items in the same rectangle as the outsourcing grid, which it finds on
 * the container form by that grid's UID.
 */
using SAPbouiCOM;
using BxPPSDataSets.SAPB1.VsaSys;
using BxLib;
using BxPPSLocalization;


namespace ValmeTor.BxPPSForms
{
	public class Fdr_BoMOpDetailsRemarks : Fdr_OperationRemarksBase
	{

		public Fdr_BoMOpDetailsRemarks(BxApplication app, BxTabStrip parent)
			: base(app, parent)
		{
		}

		#region Overrides

		public override void SetItemsLayout(bool first)
		{
			Item target = ContainerForm.FindItem(Fdr_BoMOpDetailsOutsourcing.UID_GRID);

			SetItemsLayoutBase(first,
				target.Left,
				target.Top,
				target.Width,
				target.Height);
		}
		#endregion

	}
}
