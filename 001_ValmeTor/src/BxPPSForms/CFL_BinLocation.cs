/*
 * Lists bin locations for selection. CFL_BinLocationParams adds a filter text to the where,
 * order-by and data table values kept by its base, and CFL_BinLocation creates it with only that
 * text set. When the list needs rows, GetDataTable asks the master data BLL module for bin
 * locations. It narrows them with a where clause built from the params' Where and FilterText
 * against the bin code column.
 */
using BxLib;
using BxPPSDALModules;
using BxPPSDataSets;
using System.Data;
using System.Linq;


namespace ValmeTor.BxPPSForms
{
    public class CFL_BinLocationParams : BxCFLFormParamsBase
    {
        protected string myFilterText;

        public string FilterText { get { return myFilterText; } }

        public CFL_BinLocationParams(string where, string orderBy, DataTable dataTable, string filterText)
            : base(where, orderBy, dataTable)
        {
            myFilterText = filterText;
        }
    }

    public class CFL_BinLocation : BxCFLFormBase
    {

        public const string FORM_TYPE_CODE = "BXPPSCFLBL";

        public override DataColumn ReturnColumn { get { return BxPPSDataSet.Me.BinLocations.BinLocationCodeSBOColumn; } }
        protected override DataColumn[] myColumns
        {
            get
            {
                return new DataColumn[]
                {
                    BxPPSDataSet.Me.BinLocations.BinLocationCodeSBOColumn,
                    BxPPSDataSet.Me.BinLocations.DescriptionSBOColumn,
                    BxPPSDataSet.Me.BinLocations.IsSystemBinSBOColumn,
                    BxPPSDataSet.Me.BinLocations.IsSingleBatchSBOColumn
                };
            }
        }
        /// <summary>
        /// The cast holds because the constructor below always hands a CFL_BinLocationParams to the
        /// base.
        /// </summary>
        protected CFL_BinLocationParams CFLParams { get { return (CFL_BinLocationParams)myCFLParams; } }


        public CFL_BinLocation(BxApplication app, BxCFLContextBase context, string filterText)
            : base(app, context, FORM_TYPE_CODE, BxPPSLocalization.L.BinLocations, null, new CFL_BinLocationParams(null, null, null, filterText))
        {
        }

        /// <summary>
        /// Where is null for forms built by this class's constructor, so the clause depends only on
        /// FilterText.
        /// </summary>
        protected override DataTable GetDataTable()
        {
            return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule().BinLocationsQuery(((ValmeTor)App).DBConnectionParams,
                CreateWhereWithWilcardCodeFilterIfNeeded(CFLParams.Where, CFLParams.FilterText, BxPPSDataSet.Me.BinLocations.BinLocationCodeSBOColumn));
        }
    }


}
