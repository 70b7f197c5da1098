/*
 * Shows a choose-from-list of work centers with code and name columns, and defines the parameter
 * holder it uses. The constructor packs the where clause, feature and filter text into
 * CFL_WorkCenterParams and sets the title from the context and feature. GetDataTable later reads
 * those parameters back through CFLParams to query the work centers for the feature. The code
 * column is a read-only linked column, and pressing its link opens the work center form instead of
 * running the default handling.
 */
using System.Data;

using BxLib;
using BxLibCore;
using BxPPSDataSets;


namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// List of work centers whose selected columns are determined by the specified columns of the logical table in <see cref="BxPPSDataSet"/>.
    /// </summary>
    public class CFL_WorkCenter : BxCFLFormBase
    {
        public const string FORM_TYPE_CODE = "BXPPSCFLWC";

        public new ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        public override DataColumn ReturnColumn
        {
            get { return BxPPSDataSet.Me.WorkCenter.CodeColumn; }
        }

        protected CFL_WorkCenterParams CFLParams
        {
            get { return (CFL_WorkCenterParams)myCFLParams; }
        }

        protected override void BeforeCreateCFLGridColumns()
        {
            base.BeforeCreateCFLGridColumns();

            // Adds the code column as a linked column of item type and makes it read-only so the
            // listed codes cannot be edited.
            BxGridColumn columnCode = myGrid.AddColumnForDataColumn(BxPPSDataSet.Me.WorkCenter.CodeColumn, SAPbouiCOM.BoLinkedObject.lf_Items);
            columnCode.Editable = false;
        }

        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

            // Acts only in the before phase and on non-negative row indexes.
            if (eventData.BeforeAction && eventData.Row >= 0)
            {
                if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.WorkCenter.CodeColumn))
                {
                    string code = myGrid.GetValueString(eventData.ColUID, eventData.Row);

                    // An empty code opens nothing, but the event is still cancelled below.
                    if (!BxCoreUtility.IsEmpty(code))
                        App.ServiceManager.UIFactory.NewFrm_WorkCenter(code);

                    // Cancelling the bubble stops the default link handling, so the work center
                    // form opened above is the only reaction.
                    bubbleEvent.Value = false;
                }
            }
        }

        /// <summary>
        /// Columns displayed in the form. Others may be added manually by the
        /// user.
        /// </summary>
        protected override DataColumn[] myColumns
        {
            get
            {
                return new DataColumn[]
                {
                    BxPPSDataSet.Me.WorkCenter.CodeColumn,
                    BxPPSDataSet.Me.WorkCenter.NameColumn
                };
            }
        }

        /// <summary>
        /// The caption depends on the context and feature. With a client set, it is
        /// ChooseWorkCenter whatever the feature. With no client and a null feature, it is
        /// ListOfWorkCenters. Feature "F" with description "D" formats "F - D"; a null description
        /// formats just "F".
        /// </summary>
        protected static string GetCFLCaption(BxCFLContextBase context, string feature, string description)
        {
            if (context.Client != null)
            {
                return BxPPSLocalization.L.ChooseWorkCenter;
            }
            else if (feature == null)
            {
                return BxPPSLocalization.L.ListOfWorkCenters;
            }
            else
            {
                if (description != null)
                    feature += " - " + description;
                return BxPPSLocalization.L.ListOfWorkCenters0Format(feature);
            }
        }

        /// <summary>
        /// Creates a CFL for nested use.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="context">Context that holds the CFL</param>
        /// <param name="feature"></param>
        /// <param name="description"></param>
        /// <param name="filterText"></param>
        /// <param name="where"></param>
        public CFL_WorkCenter(BxApplication app, BxCFLContextBase context, string feature, string description, string filterText, string @where)
            : base(app, context,
            FORM_TYPE_CODE,
            "",
            null,
            new CFL_WorkCenterParams(where, null, null, feature, filterText)
            )
        {
            // Replaces the empty caption passed to the base constructor with one chosen from the
            // context and feature.
            SBOForm.Title = GetCFLCaption(context, feature, description);
        }

        protected override DataTable GetDataTable()
        {
            // The stored where clause is combined with a wildcard code filter built from the
            // filter text before the feature query runs.
            return App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, CFLParams.Feature,
                CreateWhereWithWilcardCodeFilterIfNeeded(CFLParams.Where, CFLParams.FilterText, BxPPSDataSet.Me.WorkCenter.CodeColumn),
                false);
        }
    }
    
    /// <summary>
    /// Parameters passed to <see cref="CFL_WorkCenter"/>.
    /// Based on the 'feature' id, this will dynamically change the query.
    /// </summary>
    public class CFL_WorkCenterParams : BxCFLFormParamsBase
    {
        protected string myFeature;
        protected string myFilterText;

        public string Feature { get { return myFeature; } }

        public string FilterText { get { return myFilterText; } }

        /// <summary>
        /// CFL_WorkCenter passes null for orderBy and dataTable, so only where, feature and filter
        /// text carry values there.
        /// </summary>
        public CFL_WorkCenterParams(string @where, string orderBy, DataTable dataTable, string feature,
            string filterText)
            : base(@where, orderBy, dataTable)
        {
            myFeature = feature;
            myFilterText = filterText;
        }
    }
}
