/*
 * Lists constraints for selection, optionally limited to one feature. CFL_ConstraintParams carries
 * the feature and a filter text beside the base where, order-by and data table values. The
 * constructor opens the form with an empty title and then replaces it with the text from
 * GetCFLCaption. GetDataTable queries constraints for the feature, using a where clause that joins
 * the caller's where with the filter text on the constraint code column.
 */
using BxPPSDALModules;
using BxLib;
using BxPPSDataSets;
using System.Data;
using System.Linq;


namespace ValmeTor.BxPPSForms
{
    public class CFL_ConstraintParams : BxCFLFormParamsBase
    {
        protected string myFeature;
        protected string myFilterText;

        public string Feature { get { return myFeature; } }
        public string FilterText { get { return myFilterText; } }

        public CFL_ConstraintParams(string where, string orderBy, DataTable dataTable, string feature, string filterText)
            : base(where, orderBy, dataTable)
        {
            myFeature = feature;
            myFilterText = filterText;
        }
    }

    public class CFL_Constraint : BxCFLFormBase
    {

        public const string FORM_TYPE_CODE = "BXPPSCFLCS";

        public override DataColumn ReturnColumn { get { return BxPPSDataSet.Me.Constraint.CodeColumn; } }
        protected CFL_ConstraintParams CFLParams { get { return (CFL_ConstraintParams)myCFLParams; } }
        protected override DataColumn[] myColumns { get { return new DataColumn[] { BxPPSDataSet.Me.Constraint.CodeColumn, BxPPSDataSet.Me.Constraint.NameColumn }; } }

        /// <summary>
        /// A client on the context takes precedence over everything else. Otherwise, no feature
        /// gives the plain list caption, and a feature is shown alone or joined with its
        /// description: feature "F1" and description "Steel" format "F1 - Steel".
        /// </summary>
        protected static string GetCFLCaption(BxCFLContextBase context, string feature, string description)
        {
            if (context.Client != null)
            {
                return BxPPSLocalization.L.ChooseConstraint;
            }
            if (feature == null)
            {
                return BxPPSLocalization.L.ListOfConstraints;
            }
            if (description != null)
            {
                feature = feature + " - " + description;
            }
            return BxPPSLocalization.L.ListOfConstraints0Format(feature);
        }

        public CFL_Constraint(BxApplication app, BxCFLContextBase context, string feature, string description, string filterText, string where)
            : base(app, context, FORM_TYPE_CODE, "", null, new CFL_ConstraintParams(where, null, null, feature, filterText))
        {
            SBOForm.Title = GetCFLCaption(context, feature, description);
        }

        /// <summary>
        /// Feature travels as its own argument, separate from the combined where clause.
        /// </summary>
        protected override DataTable GetDataTable()
        {
            return ((ValmeTor)App).BLLModulesManager.GetMasterDataBLLModule().ConstraintsQueryForFeature(((ValmeTor)App).DBConnectionParams, CFLParams.Feature,
                CreateWhereWithWilcardCodeFilterIfNeeded(CFLParams.Where, CFLParams.FilterText, BxPPSDataSet.Me.Constraint.CodeColumn), false);
        }
    }


}
