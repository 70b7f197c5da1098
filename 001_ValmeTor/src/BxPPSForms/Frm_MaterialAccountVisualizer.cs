/*
 * Draws one item's material account over a date range as a graph in an embedded web browser pane.
 * The form holds the item field, a scale combo and a warehouse-filter combo. On refresh it reads
 * these, fetches the MRP movements, sets the pane's GraphScale and OnlyTotal and calls Render. The
 * pane watches its page title: a title carrying "MatAccSel" followed by a plan code selects that
 * plan from myResPlansDisplayed and opens its SAP Business One document.
 */
using System;
using System.Data;
using System.Windows.Forms;

using SAPbobsCOM;
using SAPbouiCOM;

using BxLib;
using BxLibCore;
using BxLibSBOUtil;

using ValmeTor;
using ValmeTor.BusinessServiceFramework.DemandPlanning;
using ValmeTor.BusinessServiceFramework.MRP;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.Utilities;
using ValmeTor.UISupport;
using BxPPSLocalization;

using BxExtensionModules;
using BxExtensionModules.ExtensionPointProviders;

namespace ValmeTor.BxPPSForms
{
    public class Frm_MaterialAccountVisualizer : BxPPSDateRangeViewerForm
    {
        public const string FORM_TYPE_CODE = "BXPPSMatV";

        protected BxLabeledItem myItemCodeLabeledItem;
        protected const string UID_ItemCode = "ItemCode";
        
        private const string UID_WMVisualizer = "WCCV1";
        /// <summary>
        /// The browser pane's height is the form height minus this many pixels.
        /// </summary>
        private const int VisualizerHeightSubtractFromForm = 115;

        protected string myItemCode;

        protected BxLabeledItem myScaleItem;
        protected BxLabeledItem myTotalItem;

        private WBP_MaterialAccountVisualizer myMaterialAccountVisualizer;

        public Frm_MaterialAccountVisualizer(BxApplication app, string itemCode, DateTime fromDate, DateTime toDate)
            : base(app, FORM_TYPE_CODE, L.MaterialAccountDiagram, 820, 550, false, (Object)new Object[] { itemCode, fromDate, toDate })
        {      
        }

        /// <summary>
        /// Unpacks item and dates. The end date falls back to the last capacity date, then to the
        /// start date plus Frm_MaterialAccount.MATERIALACCOUNTINTERVALDAYSFALLBACK. Unlike
        /// Frm_MaterialAccount, there is no allocation-window step.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            Object[] objs = (Object[])instanceParam;
            myItemCode = (string)objs[0];
            myDateFrom = (DateTime)objs[1];
            myDateTo = (DateTime)objs[2];

            if (BxCoreUtility.IsEmpty(myDateTo))
                myDateTo = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().GetLastCapacityDate(App.DBConnectionParams);

            if (BxCoreUtility.IsEmpty(myDateTo))
                myDateTo = myDateFrom.AddDays(Frm_MaterialAccount.MATERIALACCOUNTINTERVALDAYSFALLBACK);
  
            base.PreInitialize(instanceParam);
        }

        protected override bool AllowLoadingFromSRF
        {
            get
            {
                return false;
            }
        }

        protected override void AddAboveBoxes(BxItemBox boxLeft, BxItemBox boxRight)
        {
            //Filter
            myItemCodeLabeledItem = boxLeft.AddLabeledEditText(L.ItemCode, UID_ItemCode, 3u, BxLinkedObject.InventoryItem,
                UID_ItemCode, null, BxDataType.ALPHANUMERIC, BxPPSDataSet.Me.Items.ItemCodeSBOColumn.MaxLength);
            myItemCodeLabeledItem.AddChooseFromList(this, (int)BoLinkedObject.lf_Items, UID_ItemCode, null);

            // The scale and filter combos are created empty; OnLoadCompleted adds their values.
            myScaleItem = boxLeft.AddLabeledComboBox(L.GraphScale, "SCL", 0u, BxLinkedObject.None, "SCLD", null, BxDataType.ALPHANUMERIC, 1);
            myTotalItem = boxLeft.AddLabeledComboBox(L.GraphFilter, "SCF", 0u, BxLinkedObject.None, "SCFLD", null, BxDataType.ALPHANUMERIC, 1);

            myItemCodeLabeledItem.DataEntryItem.AffectsFormMode = false;
            myScaleItem.DataEntryItem.AffectsFormMode = false;
            myTotalItem.DataEntryItem.AffectsFormMode = false;


            base.AddAboveBoxes(boxLeft, boxRight);
        }

        protected override void AddMainElement()
        {
            myMaterialAccountVisualizer = ServiceManager.UIFactory.NewWBP_MaterialAccountVisualizer(this, new BxLayoutConditions(2, true, 1, false), UID_WMVisualizer, SBOForm.Height - VisualizerHeightSubtractFromForm);      
        }

        protected override void RefreshMainElement()
        {
            // The item field's current value is used, so a newly entered item is graphed on
            // refresh.
            myItemCode = myItemCodeLabeledItem.DataEntryAsEditText.Value;

            // The scale stays 1 when nothing is selected or the value cannot be converted. The
            // pane gets the combo value, not the caption: choosing "10x" sets GraphScale to 2.
            int scale = 1;
            if (myScaleItem.DataEntryAsComboBox.Selected != null)
            {
                try
                {
                    scale = Convert.ToInt32(myScaleItem.DataEntryAsComboBox.Selected.Value);
                }
                catch (Exception) { }
            }

            // Value 0 means all warehouses and 1 means only the total; any nonzero value sets
            // OnlyTotal.
            int filter = 0;
            if (myTotalItem.DataEntryAsComboBox.Selected != null)
            {
                try
                {
                    filter = Convert.ToInt32(myTotalItem.DataEntryAsComboBox.Selected.Value);
                }
                catch (Exception) { }
            }

            MRPResourcePlanArray list = ServiceManager.OpenBxPPSBSMRP().GetMaterialAccount(myItemCode, myDateFrom, myDateTo, false);
            // Both settings must be set before Render, which is called with them on every refresh.
            myMaterialAccountVisualizer.GraphScale = scale;
            myMaterialAccountVisualizer.OnlyTotal = filter == 0 ? false : true;
            myMaterialAccountVisualizer.Render(myItemCode, list, myDateFrom, myDateTo);
        }

        protected override void OnLoadCompleted()
        {
            // Combo values are added here once the form has loaded, so they exist before the first
            // refresh reads them.
            myScaleItem.DataEntryAsComboBox.ValidValues.Add("1", "1x");
            myScaleItem.DataEntryAsComboBox.ValidValues.Add("2", "10x");
            myScaleItem.DataEntryAsComboBox.Select("1", BoSearchKey.psk_Index);
            myTotalItem.DataEntryAsComboBox.ValidValues.Add("0", L.AllWarehouses);
            myTotalItem.DataEntryAsComboBox.ValidValues.Add("1", L.OnlyTotal);
            myTotalItem.DataEntryAsComboBox.Select("0", BoSearchKey.psk_Index);

            myItemCodeLabeledItem.DataEntryAsEditText.Value = myItemCode;
            base.OnLoadCompleted();
        }
    }
    public partial class WBP_MaterialAccountVisualizer : BxWebBrowserPane
    {
        /// <summary>
        /// Display options set by Frm_MaterialAccountVisualizer before each Render call.
        /// </summary>
        public int GraphScale = 1;
        public bool OnlyTotal = false;
        /// <summary>
        /// Hides the base App with a typed view, so members of ValmeTor can be reached without
        /// casting at each use.
        /// </summary>
        public new ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }
        
        public WBP_MaterialAccountVisualizer(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int height)
            : base(app, parent, layoutConditions, uid, height)
        {
        }

        /// <summary>
        /// Joins a date and a BxTime into one DateTime and converts it.
        /// </summary>
        private static long ToUnixTimeStamp(DateTime date, BxTime time)
        {
            return ToUnixTimeStamp(BxCoreUtility.JoinDateTimeComposite(date, time));
        }

        /// <summary>
        /// Seconds since the Unix epoch, taken from the DateTime as given with no time-zone
        /// conversion; the cast truncates fractions, so 90.7 seconds becomes 90.
        /// </summary>
        private static long ToUnixTimeStamp(DateTime date)
        {
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return (long)(date - unixEpoch).TotalSeconds;
        }

        /// <summary>
        /// Plans searched by OnTitleChanged to match a selected code.
        /// </summary>
        protected MRPResourcePlanArray myResPlansDisplayed;

        /// <summary>
        /// Same type-to-form mapping as Frm_MaterialAccount.LoadSBODocument, so the two need to be
        /// changed together.
        /// </summary>
        protected void LoadSBODocument(BxPPSDataSet.VVMRPResourceTypeEnum docType, int docEntry, int docLine)
        {
            switch (docType)
            {
                case BxPPSDataSet.VVMRPResourceTypeEnum.PRODUCTION_ORDER_FORECAST:
                case BxPPSDataSet.VVMRPResourceTypeEnum.PRODUCTION_ORDER:
                    BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, docEntry);
                    App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, docEntry.ToString());
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.PURCHASE_ORDER:
                    BxPPSDataSet.PurchaseOrdersRow purchaseOrder = App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderGetByDocEntry(App.DBConnectionParams, docEntry);
                    App.SBOApplication.OpenForm(BoFormObjectEnum.fo_PurchaseOrder, null, docEntry.ToString());
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.APR_PURCHASE_ORDER:
                    int numberAPRO = App.BLLModulesManager.GetMasterDataBLLModule().APReserveInvoiceGetDocNumForDocEntry(App.DBConnectionParams, docEntry);
                    App.ServiceManager.PostOffice.APR_APReserveInvoiceDocNumToDisplayWhenAPROrderFormOpened = numberAPRO;
                    App.ActivateMenuItem("2314");
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.A_R_SALES_ORDERS:
                    int numberARRO = App.BLLModulesManager.GetMasterDataBLLModule().ARReserveInvoiceGetDocNumForDocEntry(App.DBConnectionParams, docEntry);
                    App.ServiceManager.PostOffice.ARR_ARReserveInvoiceDocNumToDisplayWhenARROrderFormOpened = numberARRO;
                    App.ActivateMenuItem("2056");
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.SALES_ORDER:
                    int salesOrder = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersGetDocNumForDocEntry(App.DBConnectionParams, docEntry);
                    App.SBOApplication.OpenForm(BoFormObjectEnum.fo_Order, null, docEntry.ToString());
                    break;
                case BxPPSDataSet.VVMRPResourceTypeEnum.SALES_FORECAST:
                    break;
            }
        }

        protected void ResPlanSelected(SResPlan resPlan)
        {
            if (resPlan.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.STOCK) { }
            else
            {
                LoadSBODocument(resPlan.MRPResourceType, resPlan.DocEntry, resPlan.DocLine);
            }
        }

        /// <summary>
        /// Last title handled; OnTitleChanged ignores a title equal to it, so the same title
        /// arriving twice in a row opens a document only once.
        /// </summary>
        private string myOldTitle = null;

        /// <summary>
        /// Acts on page title changes. Everything up to and including the first "[]" is dropped,
        /// and a remaining "MatAccSel" prefix is followed by a plan code. For example,
        /// "x[]MatAccSel42" leaves "42", which selects the first displayed plan whose Code prints
        /// as "42". Titles without that prefix are only logged.
        /// </summary>
        protected void OnTitleChanged(string newText)
        {
            if (myOldTitle == newText) return;

            App.DebugWriteLine("TitleChange: " + newText);
  
            myOldTitle = newText;

            if (newText.IndexOf("[]") >= 0)
                newText = newText.Substring(newText.IndexOf("[]") + 2);

            if (newText.StartsWith("MatAccSel"))
            {
                string parsed = newText.Substring("MatAccSel".Length);

                foreach (SResPlan plan in myResPlansDisplayed.Values)
                    if (plan.Code.ToString() == parsed)
                    {
                        ResPlanSelected(plan);
                        break;
                    }
            }
        }
    }
}
