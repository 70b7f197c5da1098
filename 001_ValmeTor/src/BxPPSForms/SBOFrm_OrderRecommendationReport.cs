using SAPbouiCOM;
using BxLib;
using static ValmeTor.BusinessServiceFramework.BxPPSPostOffice;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Extends the order recommendation report with a button that groups the recommendations of
    /// the scenario chosen in the selection criteria (Frm_GroupOrderRecommendations). The grouping
    /// form reloads the report after each change; when the report is closed, the sales order it was
    /// started from shows its document again.
    /// </summary>
    public class SBOFrm_OrderRecommendationReport : global::ValmeTor.UISupport.BxMTOSBOFormDA
    {
        public const string FORM_TYPE_CODE = "65217";
        public const string UID_GroupRecommendations = "BXMTOGRPB";
        /// <summary>Data > Refresh of the client.</summary>
        public const string MENU_Refresh = "1304";

        protected int myScenarioAbsEntry;
        protected SalesOrdersRefreshData mySalesOrdersRefreshData;
        protected Frm_GroupOrderRecommendations myGroupForm;

        public SBOFrm_OrderRecommendationReport(BxApplication app, Form form, int scenarioAbsEntry, SalesOrdersRefreshData salesOrdersRefreshData)
            : base(app, form, new object[] { scenarioAbsEntry, salesOrdersRefreshData })
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            object[] paramArray = (object[])instanceParam;
            myScenarioAbsEntry = (int)paramArray[0];
            mySalesOrdersRefreshData = (SalesOrdersRefreshData)paramArray[1];
        }

        public override void InitializeComponent()
        {
            // The grouping needs the scenario; a report opened without the selection criteria has none.
            if (myScenarioAbsEntry != 0 && FindItem(UID_GroupRecommendations) == null)
            {
                SAPbouiCOM.Item cancel = SBOFormItems.Item(CancelButtonID);
                SAPbouiCOM.Item button = SBOFormItems.Add(UID_GroupRecommendations, BoFormItemTypes.it_BUTTON);
                button.Left = cancel.Left + cancel.Width + 5;
                button.Top = cancel.Top;
                button.Height = cancel.Height;
                button.Width = 130;
                ((SAPbouiCOM.Button)button.Specific).Caption = BxPPSLocalization.L.GroupRecommendations;
            }
            base.InitializeComponent();
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction && eventData.ItemUID == UID_GroupRecommendations)
            {
                if (myGroupForm != null && myGroupForm.SBOForm != null)
                {
                    myGroupForm.RegisterNewCaller(this);
                    myGroupForm.SBOForm.Select();
                }
                else
                    myGroupForm = App.ServiceManager.UIFactory.NewFrm_GroupOrderRecommendations(myScenarioAbsEntry, this);
            }
        }

        /// <summary>Shows the recommendations again after the grouping form changed them.</summary>
        public virtual void ReloadForm(Frm_GroupOrderRecommendations caller)
        {
            SBOForm.Select();
            App.ActivateMenuItem(MENU_Refresh);
        }

        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormClose(eventData, bubbleEvent);
            if (!eventData.BeforeAction && mySalesOrdersRefreshData != null && mySalesOrdersRefreshData.SalesOrdersForm.SBOForm != null)
                mySalesOrdersRefreshData.SalesOrdersForm.LoadRecord(mySalesOrdersRefreshData.DocNumberToLoad);
        }
    }
}
