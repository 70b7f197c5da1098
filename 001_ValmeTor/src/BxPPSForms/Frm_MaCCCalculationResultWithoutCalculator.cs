using System.Data;
using System.Windows.Forms;
using BxLib;
using BxPPSDAL.MaCC;
using BxPPSDataSets;
using BxPPSBLLModules.MaCC;

namespace ValmeTor.BxPPSForms
{
    /// <summary>Formulář pro zobrazení kalkulace materiálně-cenových ekvivalentů bez přidané kalkulační třídy</summary>
    public class Frm_MaCCCalculationResultWithoutCalculator : Frm_MaCCCalculationResultBase
    {
        #region Constants

        /// <summary>Kód formuláře</summary>
        protected const string FORM_TYPE_CODE = "BXPMCCC2";

        #endregion

        #region Properties

        /// <summary>DataTable s informacemi o kalkulaci</summary>
        protected override BxPPSDataSet.ICalcResHeaderDataTable CalcResHeaderTable
        {
            get { return BxPPSDataSet.Me.CalcResults; }
        }

        /// <summary>DataTable s informacemi o řádcích schémat cen</summary>
        protected override BxPPSDataSet.ICalcResPriceSchemaDataTable CalcResPriceSchemaTable
        {
            get { return BxPPSDataSet.Me.CalcResLines; }
        }

        /// <summary>DataTable s informacemi o struktuře</summary>
        protected override BxPPSDataSet.ICalcResStructureDataTable CalcResStructureTable
        {
            get { return BxPPSDataSet.Me.CalcResStructure; }
        }

        /// <summary>DataTable s informacemi o řádcích schémat nákladů</summary>
        protected override BxPPSDataSet.ICalcResStructureCostSchemaDataTable CalcResStructureCostSchemaTable
        {
            get { return BxPPSDataSet.Me.CalcResStructCostSchema; }
        }

        /// <summary>DataTable s informacemi o složkách nákladů</summary>
        protected override BxPPSDataSet.ICalcResStructureCostTypeDataTable CalcResStructureCostTypeTable
        {
            get { return BxPPSDataSet.Me.CalcResStructCostType; }
        }

        #endregion

        #region Constructors

        /// <summary>Konstruktor</summary>
        /// <param name="app">Instance třídy aplikace</param>
        /// <param name="calculationID">ID kalkulace</param>
        /// <param name="caption">Text záhlaví formuláře</param>
        public Frm_MaCCCalculationResultWithoutCalculator(BxApplication app, string calculationID, string caption)
            : base(app, BxFormBorderStyle.FixedShowAll, FORM_TYPE_CODE, caption, 800, 600, 1, null,
            new BxPPSCalculationSet(app.DBConnectionParams, calculationID))
        {
            // The form is set to Display because the shown results may not be edited.
            this.FormMode = BxFormMode.Display;

            // The date is read from the first result row only, so the loaded set must hold at
            // least one row or this line throws.
            myCalculationDateItem.ValueAsDateTime = myCalculationSet.CalculationResults[0].Date;
            // Rows come from storage, loaded by calculation ID in the base constructor call;
            // nothing is computed or saved here.
            myMainGrid.SetData(myCalculationSet.CalculationResults);

            // Called once after the grid is filled so the detail parts match the first selection,
            // since no selection event has fired yet.
            OnSelectionChanged();
        }

        #endregion
    }

    /// <summary>Formulář pro zobrazení kalkulace materiálně-cenových ekvivalentů s přidanou kalkulační třídou podle rozpisky</summary>
    public class Frm_MaCCCalculationResultWithCalculatorBoM : Frm_MaCCCalculationResultBase
    {
        #region Constants

        /// <summary>Kód formuláře</summary>
        protected const string FORM_TYPE_CODE = "BXPMCCRB";

        #endregion

        #region Properties

        /// <summary>DataTable s informacemi o kalkulaci</summary>
        protected override BxPPSDataSet.ICalcResHeaderDataTable CalcResHeaderTable
        {
            // The tables from line 267 to 291 are the same set as in the production order form,
            // since both show results taken from a calculator.
            get { return BxPPSDataSet.Me.MaCCCalculatedObject; }
        }

        /// <summary>DataTable s informacemi o řádcích schémat cen</summary>
        protected override BxPPSDataSet.ICalcResPriceSchemaDataTable CalcResPriceSchemaTable
        {
            get { return BxPPSDataSet.Me.MaCCCalculatedPriceSchemaLine; }
        }

        /// <summary>DataTable s informacemi o struktuře</summary>
        protected override BxPPSDataSet.ICalcResStructureDataTable CalcResStructureTable
        {
            get { return BxPPSDataSet.Me.MaCCCalculatedObjectLine; }
        }

        /// <summary>DataTable s informacemi o řádcích schémat nákladů</summary>
        protected override BxPPSDataSet.ICalcResStructureCostSchemaDataTable CalcResStructureCostSchemaTable
        {
            get { return BxPPSDataSet.Me.MaCCCalculatedCostSchemaLine; }
        }

        /// <summary>DataTable s informacemi o složkách nákladů</summary>
        protected override BxPPSDataSet.ICalcResStructureCostTypeDataTable CalcResStructureCostTypeTable
        {
            get { return BxPPSDataSet.Me.MaCCCalculatedCostTypeOfObjectLine; }
        }

        #endregion

        #region Constructors

        /// <summary>Konstruktor</summary>
        /// <param name="app">Instance třídy aplikace</param>
        /// <param name="calculator">Kalkulační třída s kalkulací</param>
        /// <param name="caption">Text záhlaví formuláře</param>
        public Frm_MaCCCalculationResultWithCalculatorBoM(BxApplication app, MaCCCalculator calculator,
                string caption)
            : this(app, calculator, caption, false)
        {
        }

        /// <summary>Konstruktor</summary>
        /// <param name="app">Instance třídy aplikace</param>
        /// <param name="calculator">Kalkulační třída s kalkulací</param>
        /// <param name="caption">Text záhlaví formuláře</param>
        /// <param name="readOnly">Pouze pro čtení</param>
        public Frm_MaCCCalculationResultWithCalculatorBoM(BxApplication app, MaCCCalculator calculator,
            string caption, bool readOnly)
            : base(app, BxFormBorderStyle.FixedShowAll, FORM_TYPE_CODE, caption, 800, 600, 1, null, readOnly, calculator)
        {
            this.FormMode = BxFormMode.Display;

            // The date is taken from the calculator rather than from any stored rows, because this
            // result has just been computed.
            myCalculationDateItem.ValueAsDateTime = calculator.CalculationDate;
            
            try
            {
                // The bar is set to two steps and is always stopped in the finally block, even
                // when saving throws.
                App.StartSBOProgressBar(BxPPSLocalization.L.SaveCalculations, 2, false);
                // The object is created only for its side effect of saving the calculation; the
                // instance itself is discarded.
                new BxPPSCalculationSet(App.DBConnectionParams, myCalculator, this.CalculatedObjects,
                    App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostQueryAsValidValues(App.DBConnectionParams, true),
                    this.Calculator.PriceListVV);
            }
            finally
            {
                App.StopSBOProgressBar();
            }

            // A fresh table is used for each form, so the shared dataset table is not filled twice
            // when several forms are open.
            var CalculatedObjectTable = BxPPSDataSet.Me.NewMaCCCalculatedObjectDataTable();
            this.CalculatedObjects.SaveToDataTableWithAllProperties(CalculatedObjectTable);
            myMainGrid.SetData(CalculatedObjectTable);

            // Called last, after the grid holds data, so the detail parts show the current row.
            OnSelectionChanged();
        }

        /// <summary>Povolit uložení cen do databáze</summary>
        protected override bool AllowToSavePrices { get { return true; } }

        #endregion
    }

    /// <summary>Formulář pro zobrazení kalkulace materiálně-cenových ekvivalentů s přidanou kalkulační třídou podle výr. příkazu</summary>
    public class Frm_MaCCCalculationResultWithCalculatorProdOrder : Frm_MaCCCalculationResultBase
    {
        #region Constants

        /// <summary>Kód formuláře</summary>
        protected const string FORM_TYPE_CODE = "BXPMCCRP";

        #endregion

        #region Properties

        /// <summary>DataTable s informacemi o kalkulaci</summary>
        protected override BxPPSDataSet.ICalcResHeaderDataTable CalcResHeaderTable
        {
            get { return BxPPSDataSet.Me.MaCCCalculatedObject; }
        }

        /// <summary>DataTable s informacemi o řádcích schémat cen</summary>
        protected override BxPPSDataSet.ICalcResPriceSchemaDataTable CalcResPriceSchemaTable
        {
            get { return BxPPSDataSet.Me.MaCCCalculatedPriceSchemaLine; }
        }

        /// <summary>DataTable s informacemi o struktuře</summary>
        protected override BxPPSDataSet.ICalcResStructureDataTable CalcResStructureTable
        {
            get { return BxPPSDataSet.Me.MaCCCalculatedObjectLine; }
        }

        /// <summary>DataTable s informacemi o řádcích schémat nákladů</summary>
        protected override BxPPSDataSet.ICalcResStructureCostSchemaDataTable CalcResStructureCostSchemaTable
        {
            get { return BxPPSDataSet.Me.MaCCCalculatedCostSchemaLine; }
        }

        /// <summary>DataTable s informacemi o složkách nákladů</summary>
        protected override BxPPSDataSet.ICalcResStructureCostTypeDataTable CalcResStructureCostTypeTable
        {
            get { return BxPPSDataSet.Me.MaCCCalculatedCostTypeOfObjectLine; }
        }

        #endregion

        #region Constructors

        /// <summary>Konstruktor</summary>
        /// <param name="app">Instance třídy aplikace</param>
        /// <param name="calculator">Kalkulační třída s kalkulací</param>
        /// <param name="caption">Text záhlaví formuláře</param>
        public Frm_MaCCCalculationResultWithCalculatorProdOrder(BxApplication app, MaCCCalculator calculator,
            string caption)
            : base(app, BxFormBorderStyle.FixedShowAll, FORM_TYPE_CODE, caption, 800, 600, 1, null, calculator)
        {
            this.FormMode = BxFormMode.Display;

            myCalculationDateItem.ValueAsDateTime = calculator.CalculationDate;
            // Material cost calculations are not saved; only the other calculation types are
            // written to storage before display.
            if (calculator.CalculationType != MaCC.TMaCCCalculationType.ecmMaterialCost)
            {
                try
                {
                    App.StartSBOProgressBar(BxPPSLocalization.L.SaveCalculations, 2, false);
                    new BxPPSCalculationSet(App.DBConnectionParams, myCalculator, this.CalculatedObjects,
                        App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostQueryAsValidValues(App.DBConnectionParams, true),
                        this.Calculator.PriceListVV);
                }
                finally
                {
                    App.StopSBOProgressBar();
                }
            }

            // The grid is filled in both cases, whether or not saving happened.
            var CalculatedObjectTable = BxPPSDataSet.Me.NewMaCCCalculatedObjectDataTable();
            this.CalculatedObjects.SaveToDataTableWithAllProperties(CalculatedObjectTable);
            myMainGrid.SetData(CalculatedObjectTable);

            OnSelectionChanged();
        }
        #endregion
    }
}
