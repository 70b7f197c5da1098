/*
 * Lists MTO scenario values for selection from the OrderRecomTopOrderLinesReference scenario
 * column, which is the only column shown and the one returned. The params keep an MTO code string
 * and a condition. The form title depends on whether the context has a client. GetDataTable hands
 * the master data module a filter built from these values plus the stored where.
 */
using System.Data;

using BxLib;
using BxPPSDALModules;
using BxPPSDataSets;


namespace ValmeTor.BxPPSForms
{
    public class CFL_MTOScenarioParams : BxCFLFormParamsBase
    {
        protected string myMTOCodeStr;
        protected string myMTOCodeStrCondition;


        public string MTOCodeStr { get { return myMTOCodeStr; } }
        public string MTOCodeStrCondition { get { return myMTOCodeStrCondition; } }

        /// <summary>
        /// The base gets mtoCodeStr and condition in its where and order-by positions. myWhere is
        /// then set to condition, so Where read later yields condition.
        /// </summary>
        public CFL_MTOScenarioParams(string mtoCodeStr, string condition)
            : base(mtoCodeStr, condition, null)
        {

            myWhere = condition;
            myMTOCodeStr = mtoCodeStr;

        }


    }

    public class CFL_MTOScenario : BxCFLFormBase
    {

        public const string FORM_TYPE_CODE = "BXPPSCFLMS";

        /// <summary>
        /// Shadows the base App with a ValmeTor-typed view, so GetDataTable can reach
        /// BLLModulesManager and DBConnectionParams without casts.
        /// </summary>
        public new ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        public override DataColumn ReturnColumn { get { return BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.MTOScenarioColumn; } }
        protected CFL_MTOScenarioParams CFLParams { get { return (CFL_MTOScenarioParams)myCFLParams; } }
        protected override DataColumn[] myColumns { get { return new DataColumn[] { BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.MTOScenarioColumn }; } }

        public CFL_MTOScenario(BxApplication app, BxCFLContextBase context, string mtoCodeStr, string condition)
            : base(app, context, FORM_TYPE_CODE, (context.Client != null) ? BxPPSLocalization.L.ChooseMTOScenario : BxPPSLocalization.L.ListOfMTOScenarios, null, new CFL_MTOScenarioParams(mtoCodeStr, condition))
        {
        }



        protected override DataTable GetDataTable()
        {            
            return App.BLLModulesManager.GetMasterDataBLLModule().MTOScenariosQueryForCode(App.DBConnectionParams,
                                            CreateWhereWithWilcardCodeFilterIfNeeded(CFLParams.MTOCodeStrCondition, CFLParams.MTOCodeStr, BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.MTOScenarioColumn), CFLParams.Where);
        }

    }
}
