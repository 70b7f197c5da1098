using System.Collections.Generic;
using System.Data;
using BxLib;
using BxPPSDataSets;
using SAPbouiCOM;
using DataColumn = System.Data.DataColumn;

namespace ValmeTor.UISupport
{
    /// <summary>
    /// A grid of the make-to-order forms: columns for the document numbers of sales orders,
    /// production, purchase orders, purchase quotations and purchase requests, each with the
    /// choose-from-list of its documents; pressing a number's link opens the document (the number
    /// is left in the post office for the document form, then the form's menu is activated).
    /// </summary>
    public class BxMTOGridDA : BxGridDA
    {
        private const string MENU_SALESORDER = "2050";
        private const string MENU_PRODUCTIONORDER = "4369";
        private const string MENU_PURCHASEORDER = "2305";
        private const string MENU_PURCHASEQUOTATION = "39698";
        private const string MENU_PURCHASEREQUEST = "39724";
        /// <summary>The host's object type of purchase requests.</summary>
        private const BoLinkedObject PurchaseRequestObject = (BoLinkedObject)1470000113;

        /// <summary>Document-number column UID -> the menu that opens its document form.</summary>
        private readonly Dictionary<string, string> myDocNumColumns = new Dictionary<string, string>();

        protected new global::ValmeTor.ValmeTor App { get { return (global::ValmeTor.ValmeTor)base.App; } }

        public BxMTOGridDA(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, string uid, int rows, bool systemGrid, object instanceParam)
            : base(app, parent, layoutConditions, uid, rows, systemGrid, instanceParam)
        {
        }

        private BxGridColumn AddDocNumColumn(DataColumn col, BoLinkedObject linkedObject, string menu, params BxFormUI.CFLCondition[] conditions)
        {
            BxGridColumn result = AddColumnForDataColumn(col, linkedObject, "DocNum", conditions.Length == 0 ? null : conditions);
            myDocNumColumns[result.UniqueID] = menu;
            return result;
        }

        public virtual BxGridColumn AddColumnForDataColumnSalesOrderDocNum(DataColumn col)
        {
            return AddDocNumColumn(col, BoLinkedObject.lf_Order, MENU_SALESORDER);
        }

        /// <summary>The choose-from-list offers the production orders the filter lets through (released, planned or all open).</summary>
        public virtual BxGridColumn AddColumnForDataColumnProdOrderDocNum(DataColumn col, BxMTOProdOrderDocNumFilter filter)
        {
            switch (filter)
            {
                case BxMTOProdOrderDocNumFilter.tp_ReleasedOnly:
                    return AddDocNumColumn(col, BoLinkedObject.lf_ProductionOrder, MENU_PRODUCTIONORDER, new BxFormUI.CFLCondition("Status", BoConditionOperation.co_EQUAL, "R"));
                case BxMTOProdOrderDocNumFilter.tp_PlannedOnly:
                    return AddDocNumColumn(col, BoLinkedObject.lf_ProductionOrder, MENU_PRODUCTIONORDER, new BxFormUI.CFLCondition("Status", BoConditionOperation.co_EQUAL, "P"));
                default:
                    return AddDocNumColumn(col, BoLinkedObject.lf_ProductionOrder, MENU_PRODUCTIONORDER);
            }
        }

        public virtual BxGridColumn AddColumnForDataColumnPurchOrderDocNum(DataColumn col, bool onlyOpen)
        {
            return onlyOpen ? AddDocNumColumn(col, BoLinkedObject.lf_PurchaseOrder, MENU_PURCHASEORDER, new BxFormUI.CFLCondition("DocStatus", BoConditionOperation.co_EQUAL, "O"))
                : AddDocNumColumn(col, BoLinkedObject.lf_PurchaseOrder, MENU_PURCHASEORDER);
        }

        public virtual BxGridColumn AddColumnForDataColumnPurchQuotationDocNum(DataColumn col, bool onlyOpen)
        {
            return onlyOpen ? AddDocNumColumn(col, BoLinkedObject.lf_PurchaseQuotation, MENU_PURCHASEQUOTATION, new BxFormUI.CFLCondition("DocStatus", BoConditionOperation.co_EQUAL, "O"))
                : AddDocNumColumn(col, BoLinkedObject.lf_PurchaseQuotation, MENU_PURCHASEQUOTATION);
        }

        public virtual BxGridColumn AddColumnForDataColumnPurchRequestDocNum(DataColumn col, bool onlyOpen)
        {
            return onlyOpen ? AddDocNumColumn(col, PurchaseRequestObject, MENU_PURCHASEREQUEST, new BxFormUI.CFLCondition("DocStatus", BoConditionOperation.co_EQUAL, "O"))
                : AddDocNumColumn(col, PurchaseRequestObject, MENU_PURCHASEREQUEST);
        }

        /// <summary>A document number's link opens its document: the number waits in the post office for the form the menu opens.</summary>
        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
            string menu;
            if (!eventData.BeforeAction || !myDocNumColumns.TryGetValue(eventData.ColUID, out menu))
                return;
            int docNum = GetValueInt(eventData.ColUID, eventData.Row);
            if (docNum <= 0)
                return;
            bubbleEvent.Value = false;
            switch (menu)
            {
                case MENU_SALESORDER: App.ServiceManager.PostOffice.SaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened = docNum; break;
                case MENU_PRODUCTIONORDER: App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = docNum; break;
                case MENU_PURCHASEORDER: App.ServiceManager.PostOffice.PuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened = docNum; break;
                case MENU_PURCHASEQUOTATION: App.ServiceManager.PostOffice.PuQ_PurchaseQuotationDocNumToDisplayWhenPuQFormOpened = docNum; break;
                case MENU_PURCHASEREQUEST: App.ServiceManager.PostOffice.PuR_PurchaseRequestDocNumToDisplayWhenPuRFormOpened = docNum; break;
            }
            App.ActivateMenuItem(menu);
        }
    }
}
