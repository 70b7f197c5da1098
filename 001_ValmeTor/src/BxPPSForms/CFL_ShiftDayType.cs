/*
 * A pick-list dialog for shift day types, with a parameter class that carries a filter text next
 * to the usual where, order-by and data-table values. The constructor wraps the filter text in a
 * parameter object with null where, order-by and table values and passes it to the base. It picks
 * the "choose" caption when the context has a Client and the "list" caption otherwise.
 * GetDataTable reads those parameters back through CFLParams, builds a where clause from Where and
 * FilterText against the code column, and passes it to the master-data shift-day-type query.
 */
using System.Data;
using System.Windows.Forms;
using BxLib;
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms
{
    /// <summary>Parametry CFL typu směny</summary>
    public class CFL_ShiftDayTypeParams : BxCFLFormParamsBase
    {
        #region Fields

        /// <summary>
        /// Set only in the constructor and exposed read-only through FilterText.
        /// </summary>
        protected string myFilterText;

        #endregion

        #region Properties

        /// <summary>Text pro filtrování</summary>
        public string FilterText { get { return myFilterText; } }

        #endregion

        #region Constructor

        /// <summary>Konstruktor</summary>
        /// <param name="where">WHERE</param>
        /// <param name="orderBy">ORDER BY</param>
        /// <param name="dataTable">DataTable</param>
        /// <param name="filterText">Text pro filtrování</param>
        public CFL_ShiftDayTypeParams(string where, string orderBy, DataTable dataTable,
            string filterText)
            : base(where, orderBy, dataTable)
        {
            myFilterText = filterText;
        }

        #endregion
    }

    /// <summary>Zvolení typu směny</summary>
    public class CFL_ShiftDayType : BxCFLFormBase
    {
        #region Fields

        /// <summary>Kód typu dialogu</summary>
        public const string FORM_TYPE_CODE = "BXPPSCFLSP";

        #endregion

        #region Properties

        /// <summary>Návratový sloupec</summary>
        public override DataColumn ReturnColumn
        {
            // Selection returns the shift day type code.
            get { return BxPPSDataSet.Me.ShiftDayType.CodeColumn; }
        }

        /// <summary>Sloupce v nabídce</summary>
        protected override DataColumn[] myColumns
        {
            get
            {
                // Code precedes Name among the offered columns.
                return new DataColumn[]
                {
                    BxPPSDataSet.Me.ShiftDayType.CodeColumn,
                    BxPPSDataSet.Me.ShiftDayType.NameColumn
                };
            }
        }

        /// <summary>Parametry</summary>
        protected CFL_ShiftDayTypeParams CFLParams
        {
            // The cast succeeds only while myCFLParams holds a CFL_ShiftDayTypeParams, as this
            // class's constructor supplies; any other parameter object raises
            // InvalidCastException.
            get { return (CFL_ShiftDayTypeParams)myCFLParams; }
        }

        #endregion

        #region Constructor

        /// <summary>Konstruktor</summary>
        /// <param name="app">Instance třídy aplikace</param>
        /// <param name="context">Instance kontextu CFL</param>
        /// <param name="filterText">Text pro filtrování</param>
	    public CFL_ShiftDayType(BxApplication app, BxCFLContextBase context, string filterText)
            : base(app, context, FORM_TYPE_CODE,
            context.Client != null ? BxPPSLocalization.L.ChooseShiftDayType : BxPPSLocalization.L.ListOfShiftDayTypes,
            null, new CFL_ShiftDayTypeParams(null, null, null, filterText))
        {
        }

        #endregion

        #region Methods

        protected override DataTable GetDataTable()
        {
            // Where is null as constructed here, so the helper works from the filter text alone,
            // and because it is given the code column, any wildcard filter matches codes rather
            // than names.
            return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule().ShiftDayTypeQuery(((ValmeTor)App).DBConnectionParams,
                CreateWhereWithWilcardCodeFilterIfNeeded(CFLParams.Where, CFLParams.FilterText,
                BxPPSDataSet.Me.ShiftDayType.CodeColumn));
        }

        #endregion
    }
}
