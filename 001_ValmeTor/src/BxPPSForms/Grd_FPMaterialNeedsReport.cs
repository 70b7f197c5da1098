/*
 * Narrows the shared report grid to material needs: it queries only the base material item group
 * and hides the subgroup and production-unit quantity columns. When the form finishes loading, it
 * computes data-column mappings for the report table before running the base handling.
 */
using BxPPSDataSets;
using BxLibCore;
using BxLib;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
    public class Grd_FPMaterialNeedsReport : Grd_FPComponentAndMaterialProductionReportBase
    {
        #region Constants
            
            public const string UID_GRID = "CPRGrid";
            
        #endregion
        
        #region Constructors

            public Grd_FPMaterialNeedsReport(ValmeTor app, Frm_FPDailyMaterialNeedsReport parent)
                : base(app, UID_GRID, parent){
            }

        #endregion

        #region Methods

            #region Init manual

                protected override void PreInitialize(object instanceParam)
                {
                    base.PreInitialize(instanceParam);
                    // Set before any FillGrid call, so every planning-results query uses this
                    // group.
                    myItemGroup = FPItemGroups.TheBaseMaterialItemGroup;
                }


                /// <summary>
                /// None of the columns hidden here are toggled by HideOrShowExtraColumns, so they
                /// stay hidden for every display type.
                /// </summary>
                public override void InitializeComponent()
                {
                    base.InitializeComponent();

                    Column(FPCompAndMatProdReportDataTable.ItemSubGroupTransColumn).Visible = false;
                    Column(FPCompAndMatProdReportDataTable.PlannedQuantityProdUoMTransColumn).Visible = false;
                    Column(FPCompAndMatProdReportDataTable.CompletedQuantityTransColumn).Visible = false;
                    Column(FPCompAndMatProdReportDataTable.ReleasedQuantityTransColumn).Visible = false;
                    Column(FPCompAndMatProdReportDataTable.ProdOrderChangeQuantityTransColumn).Visible = false;
                }


                public override void OnLoadCompleted(BxFormUI form)
                {
                    this.CalculateDataColumnMappings(this.FPCompAndMatProdReportDataTable);
                    base.OnLoadCompleted(form);
                }

            #endregion

        #endregion
    }
}
