/*
 * Base class for forms that turn typed or picked codes into database rows and react to them. It
 * handles two kinds of lookup field: item and business-partner foreign-key field sets, and
 * document-number edit texts for five document kinds (production order, purchase order, purchase
 * quotation, purchase request and sales order). Each Add method builds the UI item in a box and
 * records its UIDs in a dictionary for its kind. The event overrides then find the kind by looking
 * up the event's UID in those dictionaries, resolve the value through App.BusinessTransactions
 * with App.DBConnectionParams, and pass the row to the field set or to a virtual hook that derived
 * forms override. Fields must be added through these methods before events arrive, because a UID
 * that is in no dictionary is ignored.
 */
using BxLib;
using BxPPSDataSets;
using SAPbouiCOM;
using BxLibCore;
using System.Data;

namespace ValmeTor.UISupport
{
    public partial class BxMTOFormDA : BxFormUI, BxMTOItemFKFieldSetContainer, BxMTOBusinessPartnerFKFieldSetContainer, BxIChooseFromListClient
    {
        #region General
        public const string BxFormPrefix = "BXMTO";

        /// <summary>
        /// The cast fails if the application passed in is not a ValmeTor.
        /// </summary>
        public new ValmeTor App
        {
            // Throws InvalidCastException when the property is read, not when the form is built,
            // if base.App holds another BxApplication type. Every App use below goes through this
            // cast, including the database lookups and the PostOffice writes.
            get { return (ValmeTor)base.App; }
        }
        #endregion

        #region GUI
        /// <summary>
        /// One field set can sit under two keys here: its data entry UID (the left UID in the
        /// two-UID overload) and, when present, its choose-from-list button UID. A CFL event from
        /// either item therefore reaches the same field set.
        /// </summary>
        protected new BxDictionary<string, BxMTOItemFKFieldSet> myItemFKFieldSets = new BxDictionary<string, BxMTOItemFKFieldSet>();
        /// <summary>
        /// Uses the same double-keyed layout as the item field sets. ItemEvent_ChooseFromList
        /// checks the item dictionary first, so a UID present in both is handled as an item.
        /// </summary>
        protected new BxDictionary<string, BxMTOBusinessPartnerFKFieldSet> myBusinessPartnerFKFieldSets = new BxDictionary<string, BxMTOBusinessPartnerFKFieldSet>();
        /// <summary>
        /// Filled only by AddDocNumLabeledItem. ItemPressed looks entries up by key (the pressed
        /// button), while both CFL handlers look them up by value with ContainsValue, which scans
        /// every entry.
        /// </summary>
        protected BxDictionary<string, string> myProdOrderDocNumUIDAndLinkedButtonUIDs = new BxDictionary<string, string>();//KEY: linked button UID, VALUE: data entry item UID
        /// <summary>
        /// Has the same button-to-data-entry layout as the production order map. All five maps are
        /// checked in the fixed order production, purchase order, quotation, request, sales order,
        /// and the first map that holds a UID decides how it is handled.
        /// </summary>
        protected BxDictionary<string, string> myPurchOrderDocNumUIDAndLinkedButtonUIDs = new BxDictionary<string, string>();
        protected BxDictionary<string, string> myPurchQuotationDocNumUIDAndLinkedButtonUIDs = new BxDictionary<string, string>();
        protected BxDictionary<string, string> myPurchRequestDocNumUIDAndLinkedButtonUIDs = new BxDictionary<string, string>();
        protected BxDictionary<string, string> mySalesOrderDocNumUIDAndLinkedButtonUIDs = new BxDictionary<string, string>();

        /// <summary>
        /// Passes every argument to BxFormUI unchanged, so the caller chooses the border style.
        /// </summary>
        public BxMTOFormDA(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, int boxStacks, string udo, object instanceParam)
            : base(app, formStyle, typeID, caption, width, height, boxStacks, udo, instanceParam)
        {
        }
        /// <summary>
        /// Same as the first constructor, with the border style fixed at fbs_Fixed.
        /// </summary>
        public BxMTOFormDA(BxApplication app, string typeID, string caption, int width, int height, int boxStacks, string udo, object instanceParam)
            : base(app, BxFormBorderStyle.fbs_Fixed, typeID, caption, width, height, boxStacks, udo, instanceParam)
        {
        }
        /// <summary>
        /// Wraps a SAPbouiCOM.Form that already exists instead of building a new one from a type ID
        /// and size.
        /// </summary>
        public BxMTOFormDA(BxApplication app, SAPbouiCOM.Form frm, object instanceParam)
            : base(app, frm, instanceParam)
        {
        }

        /// <summary>
        /// Does nothing in this class; derived forms override it to react when an item field set
        /// takes a new item row.
        /// </summary>
        public virtual void OnItemFKFieldSetValueChanged(BxMTOItemFKFieldSet fkFieldSet, BxPPSDataSet.ItemsRow item)
        {
        }
        /// <summary>
        /// Does nothing in this class; derived forms override it to react to a new business partner
        /// row.
        /// </summary>
        public virtual void OnBusinessPartnerFKFieldSetValueChanged(BxMTOBusinessPartnerFKFieldSet fkFieldSet, BxPPSDataSet.BusinessPartnersRow bp)
        {
        }
        #region Events
        /// <summary>
        /// Resolves a picked code into a full row and hands that row to the field set registered
        /// under the event's UID, which sets its values from it.
        /// </summary>
        public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // The base runs first, so it can set bubbleEvent.Value to false and thereby stop the
            // lookup below.
            base.ItemEvent_ChooseFromList(eventData, bubbleEvent);

            // Before-action events and events whose bubble was cancelled are skipped; only the
            // after-action pass is processed.
            if (bubbleEvent.Value && (!eventData.BeforeAction))
            {
                //ITEM
                if (myItemFKFieldSets.ContainsKey(eventData.ItemUID))
                {
                    // CFLResult(0) reads only the first result; no other result is read here.
                    string itemCode = ((BxChooseFromListEvent)eventData).CFLResult(0);
                    // An empty code leaves the field set untouched and makes no database call.
                    if (!BxCoreUtility.IsEmpty(itemCode))
                    {
                        // Loads the item by code with the application's connection parameters, and
                        // the field set receives the whole row.
                        BxPPSDataSet.ItemsRow item = App.BusinessTransactions.Items_GetByItemCode(App.DBConnectionParams, itemCode);
                        myItemFKFieldSets[eventData.ItemUID].SetValuesForItem(item);
                    }
                }
                //BP
                else if (myBusinessPartnerFKFieldSets.ContainsKey(eventData.ItemUID))
                {
                    // Same flow as the item branch, using the first CFL result as the business
                    // partner's card code.
                    string bpCardCode = ((BxChooseFromListEvent)eventData).CFLResult(0);
                    if (!BxCoreUtility.IsEmpty(bpCardCode))
                    {
                        // The business partner row is fetched by card code and passed on as
                        // returned.
                        BxPPSDataSet.BusinessPartnersRow bp = App.BusinessTransactions.BusinessPartners_GetByCardCode(App.DBConnectionParams, bpCardCode);
                        myBusinessPartnerFKFieldSets[eventData.ItemUID].SetValuesForBusinessPartner(bp);
                    }
                }
			}
		}
		#endregion


        #region CFLs
		/// <summary>
		/// Returns null for every UID in this class; derived forms override it to return a where
		/// clause chosen by the edit text UID.
		/// </summary>
		public virtual string ItemGetWhereClauseForCFL(string editTextUID)
		{
			return null;
		}
		/// <summary>
		/// Returns null for every UID; this is the override point for business partner CFL
		/// filtering.
		/// </summary>
		public virtual string BusinessPartnerGetWhereClauseForCFL(string editTextUID)
		{
			return null;
		}
		/// <summary>
		/// Returns null for every UID; this is the override point for warehouse CFL filtering.
		/// </summary>
		public virtual string WarehouseGetWhereClauseForCFL(string editTextUID)
		{
			return null;
		}
        #endregion

        #region ItemFKFieldSet
        /// <summary>
        /// Builds the field set first, then registers it, so its button UID is known when the
        /// second key is added. The data entry UID is always added; the button UID is added only
        /// when non-empty.
        /// </summary>
        public virtual BxMTOItemFKFieldSet AddItemFKFieldSet(
            BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            BxMTOItemFKFieldSet ret = new BxMTOItemFKFieldSet(
                App, this, box, uid, caption, bindToUDS, isMandatory, withCFLButton);
            this.myItemFKFieldSets.Add(uid, ret);
            // The non-empty check keeps an empty button UID from becoming a dictionary key.
            if (!BxCoreUtility.IsEmpty(ret.ChooseFromListButtonUniqueID))
                this.myItemFKFieldSets.Add(ret.ChooseFromListButtonUniqueID, ret);
            return ret;
        }
        /// <summary>
        /// Only leftUid and the button UID are registered, so a CFL event whose UID is rightUid
        /// finds no entry in the dictionary.
        /// </summary>
        public virtual BxMTOItemFKFieldSet AddItemFKFieldSet(
            BxItemBox box, string leftUid, string rightUid, string caption,
            bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            BxMTOItemFKFieldSet ret = new BxMTOItemFKFieldSet(
                App, this, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
            this.myItemFKFieldSets.Add(leftUid, ret);
            if (!BxCoreUtility.IsEmpty(ret.ChooseFromListButtonUniqueID))
                this.myItemFKFieldSets.Add(ret.ChooseFromListButtonUniqueID, ret);
            return ret;
        }
        /// <summary>
        /// Same as the six-argument overload, with withCFLButton set to true.
        /// </summary>
        public virtual BxMTOItemFKFieldSet AddItemFKFieldSet(
            BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddItemFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true);
        }
        /// <summary>
        /// Same as the two-UID overload, with withCFLButton set to true.
        /// </summary>
        public virtual BxMTOItemFKFieldSet AddItemFKFieldSet(
            BxItemBox box, string leftUid, string rightUid, string caption,
            bool bindToUDS, bool isMandatory)
        {
            return AddItemFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }
        #endregion

        #region BusinessPartnerFKFieldSet
        /// <summary>
        /// Mirrors AddItemFKFieldSet for business partners, putting the same two keys into
        /// myBusinessPartnerFKFieldSets.
        /// </summary>
        public virtual BxMTOBusinessPartnerFKFieldSet AddBusinessPartnerFKFieldSet(
            BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            BxMTOBusinessPartnerFKFieldSet ret = new BxMTOBusinessPartnerFKFieldSet(
                App, this, box, uid, caption, bindToUDS, isMandatory, withCFLButton);
            this.myBusinessPartnerFKFieldSets.Add(uid, ret);
            if (!BxCoreUtility.IsEmpty(ret.ChooseFromListButtonUniqueID))
                this.myBusinessPartnerFKFieldSets.Add(ret.ChooseFromListButtonUniqueID, ret);
            return ret;
        }
        public virtual BxMTOBusinessPartnerFKFieldSet AddBusinessPartnerFKFieldSet(
            BxItemBox box, string leftUid, string rightUid, string caption,
            bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            // As in the item version, only leftUid and a non-empty button UID become keys.
            BxMTOBusinessPartnerFKFieldSet ret = new BxMTOBusinessPartnerFKFieldSet(
                App, this, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
            this.myBusinessPartnerFKFieldSets.Add(leftUid, ret);
            if (!BxCoreUtility.IsEmpty(ret.ChooseFromListButtonUniqueID))
                this.myBusinessPartnerFKFieldSets.Add(ret.ChooseFromListButtonUniqueID, ret);
            return ret;
        }
        /// <summary>
        /// Defaults withCFLButton to true.
        /// </summary>
        public virtual BxMTOBusinessPartnerFKFieldSet AddBusinessPartnerFKFieldSet(
            BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddBusinessPartnerFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true);
        }
        /// <summary>
        /// Defaults withCFLButton to true for the two-UID form.
        /// </summary>
        public virtual BxMTOBusinessPartnerFKFieldSet AddBusinessPartnerFKFieldSet(
            BxItemBox box, string leftUid, string rightUid, string caption,
            bool bindToUDS, bool isMandatory)
        {
            return AddBusinessPartnerFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }
        #endregion


        #region ProdOrder
        /// <summary>
        /// Takes the caption from the resource manager and uses the normalized column name as the
        /// UID, so the same column always yields the same UID.
        /// </summary>
        public virtual BxLabeledItem AddProdOrderDocNumLabeledItem(BxItemBox box, System.Data.DataColumn col, bool chooseFromListButton)
        {
            return AddProdOrderDocNumLabeledItem(
                box, BxResourceManagerSet.Me.GetDataColumnCaption(col, false), BxCoreUtility.GetNormalizedColumnName(col), chooseFromListButton);
        }
        /// <summary>
        /// Passing the production order map here is what makes ItemPressed and the CFL handlers
        /// treat this edit text as a production order number.
        /// </summary>
        public virtual BxLabeledItem AddProdOrderDocNumLabeledItem(BxItemBox box, string caption, string uid, bool chooseFromListButton)
        {
            return AddDocNumLabeledItem(box, caption, uid, chooseFromListButton, this.myProdOrderDocNumUIDAndLinkedButtonUIDs);
        }
        #endregion

        #region PurchOrder
        /// <summary>
        /// Column-based overload that follows the same caption and UID rules as the production
        /// order version.
        /// </summary>
        public virtual BxLabeledItem AddPurchOrderDocNumLabeledItem(BxItemBox box, System.Data.DataColumn col, bool chooseFromListButton)
        {
            return AddPurchOrderDocNumLabeledItem(
                box, BxResourceManagerSet.Me.GetDataColumnCaption(col, false), BxCoreUtility.GetNormalizedColumnName(col), chooseFromListButton);
        }
        /// <summary>
        /// Registers the item in the purchase order map.
        /// </summary>
        public virtual BxLabeledItem AddPurchOrderDocNumLabeledItem(BxItemBox box, string caption, string uid, bool chooseFromListButton)
        {
            return AddDocNumLabeledItem(box, caption, uid, chooseFromListButton, this.myPurchOrderDocNumUIDAndLinkedButtonUIDs);
        }
        #endregion

        #region PurchQuotation
        /// <summary>
        /// Column-based overload for purchase quotations.
        /// </summary>
        public virtual BxLabeledItem AddPurchQuotationDocNumLabeledItem(BxItemBox box, System.Data.DataColumn col, bool chooseFromListButton)
        {
            return AddPurchQuotationDocNumLabeledItem(
                box, BxResourceManagerSet.Me.GetDataColumnCaption(col, false), BxCoreUtility.GetNormalizedColumnName(col), chooseFromListButton);
        }
        /// <summary>
        /// Registers the item in the purchase quotation map.
        /// </summary>
        public virtual BxLabeledItem AddPurchQuotationDocNumLabeledItem(BxItemBox box, string caption, string uid, bool chooseFromListButton)
        {
            return AddDocNumLabeledItem(box, caption, uid, chooseFromListButton, this.myPurchQuotationDocNumUIDAndLinkedButtonUIDs);
        }
        #endregion

        #region PurchRequest
        /// <summary>
        /// Column-based overload for purchase requests.
        /// </summary>
        public virtual BxLabeledItem AddPurchRequestDocNumLabeledItem(BxItemBox box, System.Data.DataColumn col, bool chooseFromListButton)
        {
            return AddPurchRequestDocNumLabeledItem(
                box, BxResourceManagerSet.Me.GetDataColumnCaption(col, false), BxCoreUtility.GetNormalizedColumnName(col), chooseFromListButton);
        }
        /// <summary>
        /// Registers the item in the purchase request map.
        /// </summary>
        public virtual BxLabeledItem AddPurchRequestDocNumLabeledItem(BxItemBox box, string caption, string uid, bool chooseFromListButton)
        {
            return AddDocNumLabeledItem(box, caption, uid, chooseFromListButton, this.myPurchRequestDocNumUIDAndLinkedButtonUIDs);
        }
        #endregion


        #region SalesOrder
        /// <summary>
        /// Column-based overload for sales orders.
        /// </summary>
        public virtual BxLabeledItem AddSalesOrderDocNumLabeledItem(BxItemBox box, System.Data.DataColumn col, bool chooseFromListButton)
        {
            return AddSalesOrderDocNumLabeledItem(
                box, BxResourceManagerSet.Me.GetDataColumnCaption(col, false), BxCoreUtility.GetNormalizedColumnName(col), chooseFromListButton);
        }
        /// <summary>
        /// Registers the item in the sales order map.
        /// </summary>
        public virtual BxLabeledItem AddSalesOrderDocNumLabeledItem(BxItemBox box, string caption, string uid, bool chooseFromListButton)
        {
            return AddDocNumLabeledItem(box, caption, uid, chooseFromListButton, this.mySalesOrderDocNumUIDAndLinkedButtonUIDs);
        }
        #endregion


        /// <summary>
        /// Builds a labeled short-text edit text and records linked button UID → data entry UID in
        /// dic; the dic the caller passes decides which document kind later events treat it as. The
        /// given uid is passed twice to AddLabeledEditText, and later code reads and writes the
        /// number through GetUDSIntValue and SetUDSIntValue under the data entry UID.
        /// </summary>
        public virtual BxLabeledItem AddDocNumLabeledItem(BxItemBox box, string caption, string uid, bool chooseFromListButton, BxDictionary<string, string> dic)
        {
            BxLabeledItem li;
            if (chooseFromListButton)
            {
                // This call and the one in the else branch differ only in the third argument, 3
                // here and 2 without a button.
                li = box.AddLabeledEditText(
                    caption, uid, 3, BxLinkedObject.lo_None, uid, null, BxDataType.dt_SHORT_TEXT, 11);
                // Registers the button as a trigger aimed at the data entry item, then the data
                // entry item itself, so both the button and the edit text start the CFL for the
                // same edit text UID.
                base.AddChooseFromListTrigger(li.ChooseFromListButtonUniqueID, li.DataEntryItem.UniqueID);
                base.AddChooseFromListTrigger(li.DataEntryItem.UniqueID);
            }
            else
            {
                li = box.AddLabeledEditText(
                    caption, uid, 2, BxLinkedObject.lo_None, uid, null, BxDataType.dt_SHORT_TEXT, 11);
            }
            // Added whether or not a CFL button exists, so a press on the linked button works in
            // both cases.
            dic.Add(li.LinkedButtonUniqueID, li.DataEntryItemUniqueID);
            return li;
        }
        #endregion


        #region Event Handlers
        /// <summary>
        /// The Erased hooks run when a watched edit text is left empty without a preceding Tab. The
        /// Changed hooks run with the row found for a typed or picked number. All ten hooks do
        /// nothing here.
        /// </summary>
        public virtual void OnProdOrderDocNumErased(string uid)
        {
        }
        public virtual void OnProdOrderDocNumChanged(string uid, BxPPSDataSet.ProductionOrdersRow pro)
        {
        }
        public virtual void OnPurchOrderDocNumErased(string uid)
        {
        }
        public virtual void OnPurchOrderDocNumChanged(string uid, BxPPSDataSet.PurchaseOrdersRow puo)
        {
        }
        public virtual void OnPurchQuotationDocNumErased(string uid)
        {
        }
        public virtual void OnPurchQuotationDocNumChanged(string uid, BxPPSDataSet.PurchaseQuotationsRow puo)
        {
        }
        public virtual void OnPurchRequestDocNumErased(string uid)
        {
        }
        public virtual void OnPurchRequestDocNumChanged(string uid, BxPPSDataSet.PurchaseRequestsRow puo)
        {
        }
        public virtual void OnSalesOrderDocNumErased(string uid)
        {
        }
        public virtual void OnSalesOrderDocNumChanged(string uid, BxPPSDataSet.SalesOrdersRow so)
        {
        }
        #endregion



        #region Event Handlers
        /// <summary>
        /// A press on a registered linked button reads the number from the paired data entry item's
        /// UDS, stores it in the PostOffice, and activates a fixed menu UID for that document kind.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // The base handles the press first and may cancel it through bubbleEvent.Value.
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            if (bubbleEvent.Value && (!eventData.BeforeAction))
            {
                //PROD ORDER
                if (this.myProdOrderDocNumUIDAndLinkedButtonUIDs.ContainsKey(eventData.ItemUID))
                {
                    // The key is the pressed button's UID; the value is the data entry UID whose
                    // UDS holds the document number.
                    int docNum = base.GetUDSIntValue(this.myProdOrderDocNumUIDAndLinkedButtonUIDs[eventData.ItemUID]);
                    // Written before ActivateMenuItem, so any code that runs during menu
                    // activation can already read the number.
                    App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = docNum;
                    App.ActivateMenuItem("4369");
                }
                //PURCH ORDER
                else if (this.myPurchOrderDocNumUIDAndLinkedButtonUIDs.ContainsKey(eventData.ItemUID))
                {
                    // Same steps for purchase orders, with their own PostOffice property and menu
                    // UID.
                    int docNum = base.GetUDSIntValue(this.myPurchOrderDocNumUIDAndLinkedButtonUIDs[eventData.ItemUID]);
                    App.ServiceManager.PostOffice.PuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened = docNum;
                    App.ActivateMenuItem("2305");
                }
                //PURCH QUOTATION
                else if (this.myPurchQuotationDocNumUIDAndLinkedButtonUIDs.ContainsKey(eventData.ItemUID))
                {
                    // Same steps for purchase quotations.
                    int docNum = base.GetUDSIntValue(this.myPurchQuotationDocNumUIDAndLinkedButtonUIDs[eventData.ItemUID]);
                    App.ServiceManager.PostOffice.PuQ_PurchaseQuotationDocNumToDisplayWhenPuQFormOpened = docNum;
                    App.ActivateMenuItem("39698");
                }
                //PURCH REQUEST
                else if (this.myPurchRequestDocNumUIDAndLinkedButtonUIDs.ContainsKey(eventData.ItemUID))
                {
                    // Same steps for purchase requests.
                    int docNum = base.GetUDSIntValue(this.myPurchRequestDocNumUIDAndLinkedButtonUIDs[eventData.ItemUID]);
                    App.ServiceManager.PostOffice.PuR_PurchaseRequestDocNumToDisplayWhenPuRFormOpened = docNum;
                    App.ActivateMenuItem("39724");
                }
                //SALES ORDER
                else if (this.mySalesOrderDocNumUIDAndLinkedButtonUIDs.ContainsKey(eventData.ItemUID))
                {
                    // Same steps for sales orders.
                    int docNum = base.GetUDSIntValue(this.mySalesOrderDocNumUIDAndLinkedButtonUIDs[eventData.ItemUID]);
                    App.ServiceManager.PostOffice.SaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened = docNum;
                    App.ActivateMenuItem("2050");
                }
            }
        }

        /// <summary>
        /// Decides, for a watched document-number edit text, whether to open the CFL popup or to
        /// accept the typed text as is. It raises the Erased or Changed hook when it accepts.
        /// </summary>
        public override void OnChooseFromListBeingTriggered(string editTextUID, bool triggeredByEditText, bool tabPressedBefore, bool controlPressedWithTab, ref string currentText, ref bool doCFLPopupForm)
        {
            // The base runs first and may already set doCFLPopupForm. This override only ever sets
            // it to true, never back to false.
            base.OnChooseFromListBeingTriggered(editTextUID, triggeredByEditText, tabPressedBefore, controlPressedWithTab, ref currentText, ref doCFLPopupForm);
            // Matched by value, because editTextUID is the data entry UID, not the linked button
            // UID.
            if (myProdOrderDocNumUIDAndLinkedButtonUIDs.ContainsValue(editTextUID))
            {
                //if empty?
                if (BxCoreUtility.IsEmpty(currentText))
                {
                    //if triggering CFL? do CFL
                    //if typing? erased
                    if (tabPressedBefore)
                        doCFLPopupForm = true;
                    else
                        this.OnProdOrderDocNumErased(editTextUID);
                }
                else
                {
                    // For example, currentText "125" is parsed to 125. If production order 125
                    // exists, the popup flag stays as the base left it and, if still false,
                    // OnProdOrderDocNumChanged receives the row. If it does not exist, the popup
                    // is forced and no Changed call is made.
                    BxPPSDataSet.ProductionOrdersRow pro = App.BusinessTransactions.ProductionOrder_GetByDocNumber(
                        App.DBConnectionParams, BxCoreUtility.IntParse(currentText));
                    //if not exist? do CFL
                    if (pro == null)
                        doCFLPopupForm = true;
                    // This also skips the Changed call when the base already asked for the popup,
                    // even though the row was found.
                    if (!doCFLPopupForm)
                        this.OnProdOrderDocNumChanged(editTextUID, pro);
                }
            }
            else if (myPurchOrderDocNumUIDAndLinkedButtonUIDs.ContainsValue(editTextUID))
            {
                //if empty?
                if (BxCoreUtility.IsEmpty(currentText))
                {
                    //if triggering CFL? do CFL
                    //if typing? erased
                    if (tabPressedBefore)
                        doCFLPopupForm = true;
                    else
                        this.OnPurchOrderDocNumErased(editTextUID);
                }
                else
                {
                    // Same lookup and popup rule, using purchase orders.
                    BxPPSDataSet.PurchaseOrdersRow puo = App.BusinessTransactions.PurchaseOrder_GetByDocNumber(
                        App.DBConnectionParams, BxCoreUtility.IntParse(currentText));
                    //if not exist? do CFL
                    if (puo == null)
                        doCFLPopupForm = true;
                    if (!doCFLPopupForm)
                        this.OnPurchOrderDocNumChanged(editTextUID, puo);
                }
            }
            else if (myPurchQuotationDocNumUIDAndLinkedButtonUIDs.ContainsValue(editTextUID))
            {
                //if empty?
                if (BxCoreUtility.IsEmpty(currentText))
                {
                    //if triggering CFL? do CFL
                    //if typing? erased
                    if (tabPressedBefore)
                        doCFLPopupForm = true;
                    else
                        this.OnPurchQuotationDocNumErased(editTextUID);
                }
                else
                {
                    // Same lookup and popup rule, using purchase quotations.
                    BxPPSDataSet.PurchaseQuotationsRow puo = App.BusinessTransactions.PurchaseQuotation_GetByDocNumber(
                        App.DBConnectionParams, BxCoreUtility.IntParse(currentText));
                    //if not exist? do CFL
                    if (puo == null)
                        doCFLPopupForm = true;
                    if (!doCFLPopupForm)
                        this.OnPurchQuotationDocNumChanged(editTextUID, puo);
                }
            }
            else if (myPurchRequestDocNumUIDAndLinkedButtonUIDs.ContainsValue(editTextUID))
            {
                //if empty?
                if (BxCoreUtility.IsEmpty(currentText))
                {
                    //if triggering CFL? do CFL
                    //if typing? erased
                    if (tabPressedBefore)
                        doCFLPopupForm = true;
                    else
                        this.OnPurchRequestDocNumErased(editTextUID);
                }
                else
                {
                    // Same lookup and popup rule, using purchase requests.
                    BxPPSDataSet.PurchaseRequestsRow puo = App.BusinessTransactions.PurchaseRequest_GetByDocNumber(
                        App.DBConnectionParams, BxCoreUtility.IntParse(currentText));
                    //if not exist? do CFL
                    if (puo == null)
                        doCFLPopupForm = true;
                    if (!doCFLPopupForm)
                        this.OnPurchRequestDocNumChanged(editTextUID, puo);
                }
            }
            else if (mySalesOrderDocNumUIDAndLinkedButtonUIDs.ContainsValue(editTextUID))
            {
                //if empty?
                if (BxCoreUtility.IsEmpty(currentText))
                {
                    //if triggering CFL? do CFL
                    //if typing? erased
                    if (tabPressedBefore)
                        doCFLPopupForm = true;
                    else
                        this.OnSalesOrderDocNumErased(editTextUID);
                }
                else
                {
                    // Same lookup and popup rule, using sales orders.
                    BxPPSDataSet.SalesOrdersRow so = App.BusinessTransactions.SalesOrder_GetByDocNumber(
                        App.DBConnectionParams, BxCoreUtility.IntParse(currentText));
                    //if not exist? do CFL
                    if (so == null)
                        doCFLPopupForm = true;
                    if (!doCFLPopupForm)
                        this.OnSalesOrderDocNumChanged(editTextUID, so);
                }
            }
        }

        public override void OnChooseFromListFormRequested(string editTextUID, bool triggeredByEditText, string currentText)
        {
            base.OnChooseFromListFormRequested(editTextUID, triggeredByEditText, currentText);
        }


        #endregion


        #region Pickers
        /// <summary>
        /// Takes the first row returned by a CFL popup for a document-number edit text and reloads
        /// the document by that number. It writes the stored number into the edit text's UDS, or 0
        /// when no document is found, and raises the Changed hook only on success.
        /// </summary>
        public virtual void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
        {
            // context.ItemUID is the data entry UID, so it is matched by value, as in
            // OnChooseFromListBeingTriggered.
            if (this.myProdOrderDocNumUIDAndLinkedButtonUIDs.ContainsValue(context.ItemUID))
            {
                // A null or empty result changes nothing, so the previous UDS value stays.
                if (result != null && result.Rows.Count > 0)
                {
                    DataRow dr = result.Rows[0];
                    // The (int) cast unboxes the cell, so the cell must hold a boxed Int32; a
                    // DBNull or a boxed value of another numeric type throws InvalidCastException.
                    // Production orders read DocumentNumberSBOColumn, while the other kinds read
                    // DocNumSBOColumn.
                    int docNum = (int)(dr[BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn.ColumnName]);
                    BxPPSDataSet.ProductionOrdersRow pro = App.BusinessTransactions.ProductionOrder_GetByDocNumber(
                        App.DBConnectionParams, docNum);
                    // The UDS is written with the document number from the reloaded row before the
                    // hook is called, so the hook sees the updated field.
                    if (pro != null)
                    {
                        this.SetUDSIntValue(context.ItemUID, pro.DocumentNumberSBO);
                        this.OnProdOrderDocNumChanged(context.ItemUID, pro);
                    }
                    else
                    {
                        // No matching document resets the field to 0, and no Changed hook runs.
                        this.SetUDSIntValue(context.ItemUID, 0);
                    }
                }
            }
            else if (this.myPurchOrderDocNumUIDAndLinkedButtonUIDs.ContainsValue(context.ItemUID))
            {
                if (result != null && result.Rows.Count > 0)
                {
                    DataRow dr = result.Rows[0];
                    // Purchase orders follow the production order flow with their own table and
                    // hook.
                    int docNum = (int)(dr[BxPPSDataSet.Me.PurchaseOrders.DocNumSBOColumn.ColumnName]);
                    BxPPSDataSet.PurchaseOrdersRow puo = App.BusinessTransactions.PurchaseOrder_GetByDocNumber(
                        App.DBConnectionParams, docNum);
                    if (puo != null)
                    {
                        this.SetUDSIntValue(context.ItemUID, puo.DocNumSBO);
                        this.OnPurchOrderDocNumChanged(context.ItemUID, puo);
                    }
                    else
                    {
                        this.SetUDSIntValue(context.ItemUID, 0);
                    }
                }
            }
            else if (this.myPurchQuotationDocNumUIDAndLinkedButtonUIDs.ContainsValue(context.ItemUID))
            {
                if (result != null && result.Rows.Count > 0)
                {
                    DataRow dr = result.Rows[0];
                    // Same flow for purchase quotations.
                    int docNum = (int)(dr[BxPPSDataSet.Me.PurchaseQuotations.DocNumSBOColumn.ColumnName]);
                    BxPPSDataSet.PurchaseQuotationsRow puo = App.BusinessTransactions.PurchaseQuotation_GetByDocNumber(
                        App.DBConnectionParams, docNum);
                    if (puo != null)
                    {
                        this.SetUDSIntValue(context.ItemUID, puo.DocNumSBO);
                        this.OnPurchQuotationDocNumChanged(context.ItemUID, puo);
                    }
                    else
                    {
                        this.SetUDSIntValue(context.ItemUID, 0);
                    }
                }
            }
            else if (this.myPurchRequestDocNumUIDAndLinkedButtonUIDs.ContainsValue(context.ItemUID))
            {
                if (result != null && result.Rows.Count > 0)
                {
                    DataRow dr = result.Rows[0];
                    // Same flow for purchase requests.
                    int docNum = (int)(dr[BxPPSDataSet.Me.PurchaseRequests.DocNumSBOColumn.ColumnName]);
                    BxPPSDataSet.PurchaseRequestsRow puo = App.BusinessTransactions.PurchaseRequest_GetByDocNumber(
                        App.DBConnectionParams, docNum);
                    if (puo != null)
                    {
                        this.SetUDSIntValue(context.ItemUID, puo.DocNumSBO);
                        this.OnPurchRequestDocNumChanged(context.ItemUID, puo);
                    }
                    else
                    {
                        this.SetUDSIntValue(context.ItemUID, 0);
                    }
                }
            }
            else if (this.mySalesOrderDocNumUIDAndLinkedButtonUIDs.ContainsValue(context.ItemUID))
            {
                if (result != null && result.Rows.Count > 0)
                {
                    DataRow dr = result.Rows[0];
                    // Same flow for sales orders.
                    int docNum = (int)(dr[BxPPSDataSet.Me.SalesOrders.DocNumSBOColumn.ColumnName]);
                    BxPPSDataSet.SalesOrdersRow so = App.BusinessTransactions.SalesOrder_GetByDocNumber(
                        App.DBConnectionParams, docNum);
                    if (so != null)
                    {
                        this.SetUDSIntValue(context.ItemUID, so.DocNumSBO);
                        this.OnSalesOrderDocNumChanged(context.ItemUID, so);
                    }
                    else
                    {
                        this.SetUDSIntValue(context.ItemUID, 0);
                    }
                }
            }
        }

        #endregion


        #region BxIChooseFromListClient Members

        /// <summary>
        /// This explicit interface implementation forwards to the base form's DisableForServerForm.
        /// It can be called only through a BxIChooseFromListClient reference.
        /// </summary>
        void BxIChooseFromListClient.DisableForServerForm(BxFormUI serverForm)
        {
            base.DisableForServerForm(serverForm);
        }

        #endregion
    }
}
