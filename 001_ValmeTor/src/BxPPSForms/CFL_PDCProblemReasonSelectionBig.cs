/*
 * A pick-list dialog for choosing a production problem reason code. Its rows come from the PDC
 * business module's problem-code query. It shows the code and name columns of the shared
 * ReasonCodes table and returns the code of the chosen row.
 */
using System.Data;
using System.Windows.Forms;
using BxLib;
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms
{
    /// <summary>Zvolení kódu důvodu neefektivity výroby</summary>
    public class CFL_PDCProblemReasonSelectionBig : BxCFLFormBase
    {
        #region Fields

        /// <summary>Kód typu dialogu</summary>
        public const string FORM_TYPE_CODE = "BXPPSPRSB";

        #endregion

        #region Properties

        /// <summary>Návratový sloupec</summary>
        public override DataColumn ReturnColumn
        {
            // The value handed back on selection is the reason code, not its name.
            get { return BxPPSDataSet.Me.ReasonCodes.CodeColumn; }
        }

        /// <summary>Sloupce v nabídce</summary>
        protected override DataColumn[] myColumns
        {
            get
            {
                // Code is listed before Name, and a fresh array is built on each access.
                return new DataColumn[]
                {
                    BxPPSDataSet.Me.ReasonCodes.CodeColumn,
                    BxPPSDataSet.Me.ReasonCodes.NameColumn
                };
            }
        }

        #endregion

        #region Constructor

        /// <summary>Konstruktor</summary>
        /// <param name="app">Instance</param>
        /// <param name="context">Kontext</param>
        public CFL_PDCProblemReasonSelectionBig(BxApplication app, BxCFLContextBase context)
            : base(app, context, FORM_TYPE_CODE,
            BxPPSLocalization.L.ChooseProblemReason, null, null, true)
        {
        }
        
        #endregion

        #region Methods

        protected override DataTable GetDataTable()
        {
            // Casts App to ValmeTor to reach its BLL module manager and connection parameters, so
            // an App of another type raises InvalidCastException here.
            return ((ValmeTor)App).BLLModulesManager.GetPDCBLLModule().PDCProblemCodesQuery(((ValmeTor)App).DBConnectionParams);
        }

        #endregion
    }
}
