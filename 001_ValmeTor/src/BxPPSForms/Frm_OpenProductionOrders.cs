/*
 * Lists the open production orders in a selectable grid and, on Report, hands the checked ones to
 * the missing-parts report. The grid is filled once after loading, from the production-order BLL
 * module's query of opened orders. Button presses are handled after the base handler and only in
 * the after-action phase. Report delegates to the grid's GenerateReport, and Close closes the
 * form.
 */
using System.Windows.Forms;
using TxLocalization;
using BxLib;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSLocalization;
using BxPPSBOImplementations;
using TxBOImplementations;

namespace ValmeTor.BxPPSForms
{
    public class Frm_OpenProductionOrders : BxFormUI
    {
        #region Uid's
        public const string FORM_TYPE_CODE = "BXPPSOpPrO";
        public const string UID_BUTTONREPORT = "BTREPORT";
        public const string UID_BUTTONCLOSE = "BTCLOSE";
        #endregion

        protected Grd_ProductionOrders myGrid;

        protected ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }


        public Frm_OpenProductionOrders(BxApplication app)
            : base(app, BxFormBorderStyle.Fixed, FORM_TYPE_CODE, BxPPSLocalization.L.MissingPartsReportSelectionCriteria, 950, 580, 8, null, null)
        {
        }

        public override void InitializeComponent()
        {
            myGrid = new Grd_ProductionOrders(App, this, new BxLayoutConditions(8, true, 5, false), 28);

            BxItemBox box1 = new BxItemBox(App, this, new BxLayoutConditions(4, true, 5, false));
            BxPushButtonGroup buttons = new BxPushButtonGroup(App, box1, 5, HorizontalAlignment.Left);
            buttons.Add(UID_BUTTONREPORT, BxPPSLocalization.L.Report);
            buttons.Add(UID_BUTTONCLOSE, BxPPSLocalization.L.Close);

            base.InitializeComponent();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            // Runs after the base load step, so the grid created in InitializeComponent is in
            // place before rows are written.
            FillGrid();
        }


        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_BUTTONREPORT)
                {
                    OnReportButtonPressed();
                }
                else if (eventData.ItemUID == UID_BUTTONCLOSE)
                {
                    OnCloseButtonPressed();
                }
            }
        }

        protected void OnReportButtonPressed()
        {
            // The grid reads the checked rows itself and opens the report form even when none are
            // checked.
            myGrid.GenerateReport();
        }

        protected void OnCloseButtonPressed()
        {
            Close();
        }


        protected void FillGrid()
        {
            myGrid.FillGrid(App.BLLModulesManager.GetProdOrderBLLModule().ProdOrdersQueryOpened(App.DBConnectionParams));
        }
    }
}
