/*
 * Edits the cost amounts of an SBO production order in a grid dialog. The production order form
 * passed to the constructor comes back in PreInitialize, and its CostAmounts fill the grid after
 * load completes. On OK, validated grid data are written back and that form is put into update
 * mode; invalid data cancel the press.
 */
using BxLib;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    /// <summary>Form for editing cost amounts of a production order</summary>
    public class Frm_MaCCCostAmountsOfProductionOrder : BxPPSFormDA
    {
        /// <summary>Unique UID of form</summary>
        public const string UID = "BxPMCCPTCA";

        #region protected variables
        /// <summary>Link to SBO Production Order form as in instanceParam</summary>
        protected SBOFrm_ProductionOrder myProductionOrderForm;
        #endregion
        /// <summary>Cost Amount values grid</summary>
        private Grd_MaCCCostAmount myCostAmountGrid;
        /// <summary>Ctor</summary>
        public Frm_MaCCCostAmountsOfProductionOrder(BxApplication app, SBOFrm_ProductionOrder productionOrderForm)
            : base(app, UID, BxPPSLocalization.L.MaCCCostAmountsOfProductionOrder, 600, 200, 2, null, productionOrderForm)
        {
            
        }

        protected override void PreInitialize(object instanceParam)
        {
            // The instance parameter must be the production order form handed to the constructor;
            // any other type makes this cast throw.
            myProductionOrderForm = (SBOFrm_ProductionOrder)instanceParam;
            base.PreInitialize(instanceParam);
        }

        public override void InitializeComponent()
        {
            base.InitializeComponent();

            #region Create UI Components and set Events, Layout and IUD
            myCostAmountGrid = App.ServiceManager.UIFactory.NewGrd_MaCCCostAmount(this, new BxLayoutConditions(2, true, 5, false), 9);
            #endregion

            #region Buttons
            base.AddOKButton();
            base.AddCancelButton();
            #endregion

            base.EnableMatrixDeleteRowMenu = true;
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            // Filling happens after load completion, by which time InitializeComponent has created
            // the grid.
            myCostAmountGrid.SetData(myProductionOrderForm.CostAmounts);
        }

        public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnUpdateButtonPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                // Write-back happens only in the before-action phase; if validation fails,
                // clearing bubbleEvent.Value cancels the OK press and nothing is copied.
                if (myCostAmountGrid.ValidateData())
                {
                    myProductionOrderForm.CostAmounts = myCostAmountGrid.GetData();
                    ((BxFormUI)myProductionOrderForm).FormMode = BxFormMode.fm_UPDATE_MODE;
                }
                else
                {
                    bubbleEvent.Value = false;
                }
            }
        }
    }
}
