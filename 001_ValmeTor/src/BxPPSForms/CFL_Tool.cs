/*
 * Lists tools for selection, optionally limited to one feature. CFL_ToolParams carries the feature
 * and a filter text beside the base where, order-by and data table values. The constructor opens
 * the form with an empty title and then replaces it with the text from GetCFLCaption. GetDataTable
 * queries tools for the feature, using a where clause that joins the caller's where with the
 * filter text on the tool code column.
 */
using BxPPSDALModules;
using BxLib;
using BxPPSDataSets;
using System.Data;
using System.Linq;


namespace ValmeTor.BxPPSForms
{
    public class CFL_ToolParams : BxCFLFormParamsBase
    {
        protected string myFeature;
        protected string myFilterText;

        public string Feature { get { return myFeature; } }
        public string FilterText { get { return myFilterText; } }

        public CFL_ToolParams(string where, string orderBy, DataTable dataTable, string feature, string filterText)
            : base(where, orderBy, dataTable)
        {
            myFeature = feature;
            myFilterText = filterText;
        }
    }

    public class CFL_Tool : BxCFLFormBase
    {

        public const string FORM_TYPE_CODE = "BXPPSCFLTL";

        public override DataColumn ReturnColumn { get { return BxPPSDataSet.Me.Tool.CodeColumn; } }
        protected CFL_ToolParams CFLParams { get { return (CFL_ToolParams)myCFLParams; } }
        protected override DataColumn[] myColumns { get { return new DataColumn[] { BxPPSDataSet.Me.Tool.CodeColumn, BxPPSDataSet.Me.Tool.NameColumn }; } }

        /// <summary>
        /// With a client on the context the caption is always the choose-tool text. Otherwise, no
        /// feature gives the plain tool list caption, and a feature is formatted in, with " - " and
        /// the description appended when present: "F1" and "Drills" give "F1 - Drills".
        /// </summary>
        protected static string GetCFLCaption(BxCFLContextBase context, string feature, string description)
        {
            if (context.Client != null)
            {
                return BxPPSLocalization.L.ChooseTool;
            }
            if (feature == null)
            {
                return BxPPSLocalization.L.ListOfTools;
            }
            if (description != null)
            {
                feature = feature + " - " + description;
            }
            return BxPPSLocalization.L.ListOfTools0Format(feature);
        }

        public CFL_Tool(BxApplication app, BxCFLContextBase context, string feature, string description, string filterText, string where)
            : base(app, context, FORM_TYPE_CODE, "", null, new CFL_ToolParams(where, null, null, feature, filterText))
        {
            SBOForm.Title = GetCFLCaption(context, feature, description);
        }

        /// <summary>
        /// Feature is passed on its own, separate from the where clause that merges Where and
        /// FilterText.
        /// </summary>
        protected override DataTable GetDataTable()
        {
            return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule().ToolsQueryForFeature(((ValmeTor)App).DBConnectionParams, CFLParams.Feature,
                CreateWhereWithWilcardCodeFilterIfNeeded(CFLParams.Where, CFLParams.FilterText, BxPPSDataSet.Me.Tool.CodeColumn), false);
        }
    }

}
