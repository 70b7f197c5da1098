/*
 * Extends the selection criteria form with type code 65215. The constructor packs a scenario
 * AbsEntry and SalesOrdersRefreshData into one object array, which PreInitialize unpacks. If the
 * scenario entry is not empty after load, the form runs itself: it blanks the date, item and
 * vendor filters, resets three combos to their first entry, selects the scenario, presses OK and
 * closes. Each OK press before action copies the selected scenario and the refresh data into the
 * service manager's PostOffice.
 */
using SAPbouiCOM;
using BxLib;
using BxLibCore;
using static ValmeTor.BusinessServiceFramework.BxPPSPostOffice;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    public class SBOFrm_OrderRecommendationsSelectionCriteria : global::ValmeTor.UISupport.BxMTOSBOFormDA
    {
        public const string FORM_TYPE_CODE = "65215";

        public const string UID_Scenario = "44";
        public const string UID_FromDate = "7";
        public const string UID_ToDate = "9";
        public const string UID_FromReleaseDate = "48";
        public const string UID_ToReleaseDate = "49";
        public const string UID_OrderType = "4";
        public const string UID_ItemCodeFrom = "14";
        public const string UID_ItemCodeTo = "34";
        public const string UID_ItemGroup = "18";
        public const string UID_VendorCodeFrom = "32";
        public const string UID_VendroCodeTo = "35";
        public const string UID_VendroGroup = "37";
       
        /// <summary>
        /// Scenario key that drives the automatic run in OnLoadCompleted.
        /// </summary>
        protected int myScenarioAbsEntry;
        /// <summary>
        /// Handed to the PostOffice unchanged on every OK press.
        /// </summary>
        protected SalesOrdersRefreshData mySalesOrdersRefreshData;

        public SBOFrm_OrderRecommendationsSelectionCriteria(BxApplication app, Form form, int scenarioAbsEntry, SalesOrdersRefreshData salesOrdersRefreshData)
            : base(app, form, new object[] { scenarioAbsEntry, salesOrdersRefreshData})
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            // The base call runs before the array is unpacked, so both fields are still unset
            // while it runs.
            base.PreInitialize(instanceParam);
            // The layout is fixed: index 0 must be a boxed int and index 1 must be
            // SalesOrdersRefreshData, or the casts throw.
            object[] paramArray = (object[])instanceParam;
            myScenarioAbsEntry = (int)paramArray[0];
            mySalesOrdersRefreshData = (SalesOrdersRefreshData)paramArray[1];
        }

        protected override string UIDToFocusInOkMode
        {
            get { return UID_FromDate; }
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            // Without a scenario the form stays open for the user to fill in.
            if (!BxCoreUtility.IsEmpty(myScenarioAbsEntry))
            {
                Select();
                ((SAPbouiCOM.ComboBox)(FindItem(UID_OrderType).Specific)).Select(0);
                SetFieldValue(UID_FromDate, "");
                SetFieldValue(UID_ToDate, "");
                SetFieldValue(UID_FromReleaseDate, "");
                SetFieldValue(UID_ToReleaseDate, "");
                SetFieldValue(UID_ItemCodeFrom, "");
                SetFieldValue(UID_ItemCodeTo, "");
                ((SAPbouiCOM.ComboBox)(FindItem(UID_ItemGroup).Specific)).Select(0);
                SetFieldValue(UID_VendorCodeFrom, "");
                SetFieldValue(UID_VendroCodeTo, "");
                ((SAPbouiCOM.ComboBox)(FindItem(UID_VendroGroup).Specific)).Select(0);
                ((SAPbouiCOM.ComboBox)(FindItem(UID_Scenario).Specific)).Select(myScenarioAbsEntry.ToString(), SAPbouiCOM.BoSearchKey.psk_ByValue);
                // OK is pressed before Close, in that order.
                ClickOKButton();  
                Close();                             
            }

        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                if (eventData.ItemUID == OKButtonID)
                {
                    // The scenario is posted only if a combo entry is selected. Otherwise the
                    // PostOffice keeps whatever scenario it held before.
                    if (((SAPbouiCOM.ComboBox)(SBOFormItems.Item(UID_Scenario).Specific)).Selected != null)
                        App.ServiceManager.PostOffice.OrderRecommendations_ScenarioAbsEntry = BxCoreUtility.IntParse(((SAPbouiCOM.ComboBox)(SBOFormItems.Item(UID_Scenario).Specific)).Selected.Value);

                    // Posted on every OK press before action, whether or not a scenario is
                    // selected.
                    App.ServiceManager.PostOffice.OrderRecommendations_SalesOrdersRefreshData = mySalesOrdersRefreshData;
                }
            }
        }        
    }
}
