/*
 * Provides the material-needs report form: it passes its form type and localized caption to the
 * base form and plugs in a Grd_FPMaterialNeedsReport with single-row selection. The grid is
 * created after the base combos exist, so the base AfterLoadCompleted has a grid to fill.
 */
using BxPPSDataSets;
using BxLibCore;
using BxLib;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
    public class Frm_FPDailyMaterialNeedsReport : Frm_FPComponentAndMaterialProductionReportBase
    {
        #region Constants

            public const string FORM_TYPE_CODE = "BXFPMNR";

        #endregion

        #region Constructors

            public Frm_FPDailyMaterialNeedsReport(ValmeTor app, ProductionMaterialPlanningResults planningResults)
                : base(app, FORM_TYPE_CODE, planningResults, BxPPSLocalization.L.MaterialNeedsReport) {
            }

        #endregion

        #region Methods

            public override void InitializeComponent()
            {
                base.InitializeComponent();

                // Grid
                myGrid = new Grd_FPMaterialNeedsReport(App, this);
                myGrid.SelectionMode = BoMatrixSelect.ms_Single;
            }


            protected override void AfterLoadCompleted()
            {
                base.AfterLoadCompleted();

                myIsAfterLoadCompleted = true;
            }

        #endregion
    }
}
