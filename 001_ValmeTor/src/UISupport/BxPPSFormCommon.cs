/*
 * Builds the foreign-key field sets, document-number fields, shift plan, bin location and
 * serial/batch fields of a parent form, and handles the item, validate and choose-from-list events
 * that reach them. Each Add method creates the UI part on a box, records its UIDs in the
 * dictionaries below and registers choose-from-list triggers with the parent; the handlers later
 * match an event's item UID against those dictionaries, or ask the parent for the fieldset owning
 * the UID. Typed text runs through OnChooseFromListBeingTriggered, which either fills the fieldset
 * from the database or raises doCFLPopupForm. OnChooseFromListFormRequested then opens the
 * matching picker, and OnCFLElementsPicked re-reads the picked row and writes it back. Where
 * clauses, series, supplier and change notifications are forwarded to the parent, which must be a
 * BxPPSFormDA (for some, a BxPPSForm) or the call throws, and the Add calls must run before the
 * events they serve arrive.
 */
using System;
using System.Linq;

using SBO = SAPbouiCOM;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using static BxPPSDataSets.BxPPSDataSet;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSDataSets.DataObjects;
using System.Data;

using BxPPSLocalization;
using ValmeTor.BxPPSForms;

namespace ValmeTor.UISupport {
	/// <summary>
	/// Contains common methods where a form is and/or contains other objects which can lead to a UIFactory, 
	/// e.g. a BxPPSFormCommon or a BxPPSForm can contain BxPPSFormCommon objects.
	/// Name, hence, neither clear nor fitting.
	/// A form can have (trees of) objects which can contian BxPPSFormCommon objects.
	/// </summary>
	public class BxPPSFormCommon: BxPPSItemFKFieldSetContainer, BxPPSEmployeeFKFieldSetContainer,
		BxPPSBusinessPartnerFKFieldSetContainer
	{
		/// <summary>
		/// Document kinds accepted by OpenDocumentFormByDocNumber; None, or any value outside the
		/// five cases handled there, makes that method throw.
		/// </summary>
		public enum OpenDocumentTypes {
			None,
			ProductionOrder,
			SalesOrder,
			PurchaseOrder,
			ARReserveInvoice,
			APReserveInvoice
		}

		/// <summary>
		/// Read in this class only through App, which casts it to ValmeTor on every access, so an
		/// application of another type fails at the first use of App, not here.
		/// </summary>
		protected BxApplication myApp;
		/// <summary>
		/// The owning form: every UDS read or write, CFL trigger registration, fieldset lookup by
		/// UID and forwarded callback goes through it. The forwarding methods below accept only a
		/// BxPPSFormDA parent, or for some a BxPPSForm.
		/// </summary>
		protected BxFormUI myParent;

		/// <summary>the unique id of the UI object representing the editable part of the ShiftPlan field of the form</summary>
		protected string myShiftPlanUID = "";
		/// <summary>the unique id of the UI object representing the editable part of the BinLocation field of the form</summary>
		protected string myBinLocationUID = "";

		/// <summary>
		/// Maps a serial/batch edit text UID to the UID of the field that holds its item code.
		/// OnChooseFromListFormRequested reads that item code to choose the picker, and
		/// OnCFLElementsPicked writes the chosen number back into the edit text.
		/// </summary>
		protected BxDictionary<string, string> mySerialBatchNumberUID = new BxDictionary<string, string>();

		/// <summary>
		/// Key is the linked button UID, value the production order doc-number edit text UID.
		/// OnItemPressed looks up by key when the button is pressed; the CFL methods test
		/// ContainsValue with the edit text UID.
		/// </summary>
		protected BxDictionary<string, string> myProdOrderDocNumUIDAndLinkedButtonUIDs = new BxDictionary<string, string>();
		/// <summary>
		/// Keyed by the doc-number edit text UID; true restricts lookup and picker to released
		/// production orders. Every add that puts a value into the map above also adds that value
		/// here, so the indexer reads made after a ContainsValue hit find an entry.
		/// </summary>
		protected BxDictionary<string, bool> myProdOrderDocNumIsOnlyReleased = new BxDictionary<string, bool>();

		/// <summary>
		/// Same layout as the production order map: linked button UID to sales order doc-number
		/// edit text UID, read by OnItemPressed by key and by the CFL methods by value.
		/// </summary>
		protected BxDictionary<string, string> mySalesOrderDocNumUIDAndLinkedButtonUIDs = new BxDictionary<string, string>();
		/// <summary>
		/// Keyed by the sales order doc-number edit text UID and filled together with the map
		/// above; true limits lookup and picker to open sales orders.
		/// </summary>
		protected BxDictionary<string, bool> mySalesOrderDocNumIsOnlyOpen = new BxDictionary<string, bool>();

		/// <summary>
		/// Linked button UID to purchase order doc-number edit text UID, filled only by the
		/// AddPurchaseOrderFKFieldSet overloads when a CFL button is requested.
		/// </summary>
		protected BxDictionary<string, string> myPurchaseOrderDocNumUIDAndLinkedButtonUIDs = new BxDictionary<string, string>();
		/// <summary>
		/// Keyed by the purchase order edit text UID and filled together with the map above; true
		/// means only open purchase orders.
		/// </summary>
		protected BxDictionary<string, bool> myPurchaseOrderDocNumIsOnlyOpen = new BxDictionary<string, bool>();

		// handing the item fieldsets to OnChooseFromList must be made available earlier
		//   => we are not registered yet for the event via BxItemEventSubscriber[CFLOnlyTriggeredByEdittextChange] initiated by BxFormUI
		//      when the OnChooseFromList event comes
		protected BxDictionary<string, BxPPSItemFKFieldSet> myItemFKFieldSets = new BxDictionary<string, BxPPSItemFKFieldSet>();
		/// <summary>
		/// Like the item map, each employee fieldset is stored under its data entry UID and, when
		/// it has one, its CFL button UID, so an event from either item finds the same fieldset.
		/// </summary>
		protected BxDictionary<string, BxPPSEmployeeFKFieldSet> myEmployeeFKFieldSets = new BxDictionary<string, BxPPSEmployeeFKFieldSet>();
		/// <summary>
		/// Business partner fieldsets, keyed the same way; the CFL filter for them compares the
		/// partner card type with the fieldset's CardType.
		/// </summary>
		protected BxDictionary<string, BxPPSBusinessPartnerFKFieldSet> myBusinessPartnerFKFieldSets = new BxDictionary<string, BxPPSBusinessPartnerFKFieldSet>();
		/// <summary>
		/// Production order fieldsets keyed by data entry UID and CFL button UID. Created with a
		/// CFL button, they are also entered in the doc-number maps above.
		/// </summary>
		protected BxDictionary<string, BxPPSProdOrderFKFieldSet> myProdOrderFKFieldSets = new BxDictionary<string, BxPPSProdOrderFKFieldSet>();
		/// <summary>
		/// Sales order fieldsets keyed by data entry UID and CFL button UID; also entered in the
		/// sales doc-number maps when created with a CFL button.
		/// </summary>
		protected BxDictionary<string, BxPPSSalesOrderFKFieldSet> mySalesOrderFKFieldSets = new BxDictionary<string, BxPPSSalesOrderFKFieldSet>();
		/// <summary>
		/// Purchase order fieldsets keyed by data entry UID and CFL button UID; also entered in the
		/// purchase doc-number maps when created with a CFL button.
		/// </summary>
		protected BxDictionary<string, BxPPSPurchaseOrderFKFieldSet> myPurchaseOrderFKFieldSets = new BxDictionary<string, BxPPSPurchaseOrderFKFieldSet>();


		/// <summary>
		/// app must be the ValmeTor instance, because App downcasts it on every use.
		/// </summary>
		public BxPPSFormCommon(BxLib.BxApplication app, BxFormUI parent) {
			// Stored as given; the ValmeTor requirement is only checked when App is first read.
			myApp = app;
			myParent = parent;
		}

		/// <summary>provide App downcasted to ValmeTor</summary>
		public ValmeTor App { get { return (ValmeTor) myApp; } }

		#region Form events
		/// <summary>
		/// Acts only after the press has been processed (BeforeAction false) and only when no
		/// earlier handler cleared bubbleEvent.Value. The branches are checked in order, so the
		/// first match wins.
		/// </summary>
		public void OnItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			if (bubbleEvent.Value && !eventData.BeforeAction) {
				// The emptiness guard is needed because every string contains the empty string:
				// without it, every press on the form would open the shift plan form. Contains
				// also matches any item UID that has the shift plan UID as a substring, not only
				// an exact match.
				if (!BxCoreUtility.IsEmpty(myShiftPlanUID) && eventData.ItemUID.Contains(myShiftPlanUID)) {
					// The current shift plan code is read from the UDS bound to the shift plan UID
					// and loaded into a freshly created shift plan form.
					string shiftPlanCode = myParent.GetUDSStringValue(myShiftPlanUID);
					Frm_ShiftPlan frmShiftPlan = App.ServiceManager.UIFactory.NewFrm_ShiftPlan();
					frmShiftPlan.LoadShiftPlan(shiftPlanCode);

				// e.g. a ProductionOrder is linked to a WorkOrder which has a button on its form to activate the ProdOrdForm with the linked ProdOrder
				} else if (myProdOrderDocNumUIDAndLinkedButtonUIDs.ContainsKey(eventData.ItemUID)) {
					// The pressed item is the linked button; its map value is the edit text whose
					// UDS integer holds the doc number to show.
					int prodOrderDocNum = myParent.GetUDSIntValue(myProdOrderDocNumUIDAndLinkedButtonUIDs[eventData.ItemUID]);
					// The number is stored in the PostOffice before the menu item is activated, so
					// the form opened by that activation can read it from there.
					App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = prodOrderDocNum;
					App.ActivateMenuItem("4369");
				} else if (mySalesOrderDocNumUIDAndLinkedButtonUIDs.ContainsKey(eventData.ItemUID)) {
					// Same pattern for sales orders: the button's edit text supplies the doc
					// number, which is stored in the PostOffice before the menu item is activated.
					int salesOrderDocNum = myParent.GetUDSIntValue(mySalesOrderDocNumUIDAndLinkedButtonUIDs[eventData.ItemUID]);
					App.ServiceManager.PostOffice.SaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened = salesOrderDocNum;
					App.ActivateMenuItem("2050");
				}
			}
		}

		/// <summary>
		/// Before the picker opens, it puts a filter on both CFL objects of the triggering
		/// fieldset; after a pick, it reads the first result value, reloads the row and passes it
		/// to the fieldset. Nothing happens when bubbleEvent.Value is false. Branches are tried in
		/// the order item, employee, business partner, production, sales, purchase order, and an
		/// unregistered UID falls through untouched.
		/// </summary>
		public void OnChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			if (bubbleEvent.Value) {
				if (eventData.BeforeAction) {
					// Matches both the data entry UID and the CFL button UID, since the Add
					// methods register the fieldset under both.
					if (myItemFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSItemFKFieldSet fieldSetTrigger = myItemFKFieldSets[eventData.ItemUID];

						// A new Conditions object is created for each event and holds a single
						// bracketed condition on the item role column.
						SBO.Conditions conditions = (SBO.Conditions) App.SBOApplication.CreateObject(SBO.BoCreatableObjectType.cot_Conditions);
						SBO.Condition condition = conditions.Add();
						condition.BracketOpenNum = 1;
						condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.ItemRoleColumn);
						// Operation fieldsets list only items whose role equals Operation. All other
						// fieldsets list every item except Operation.
						condition.Operation = fieldSetTrigger.IsOperation ? SAPbouiCOM.BoConditionOperation.co_EQUAL : SAPbouiCOM.BoConditionOperation.co_NOT_EQUAL;
						// The compared value is the integer code of the Operation role turned into
						// a string; only the operator differs between the two kinds of fieldset.
						condition.CondVal = BxPPSDataSet.VVItemRole.ToInt(BxPPSDataSet.VVItemRoleEnum.Operation).ToString();
						condition.BracketCloseNum = 1;

						// CFL and CFL2 of the fieldset get the same condition set, so both lists
						// carry the same role filter.
						myParent.SBOFormChooseFromLists.Item(fieldSetTrigger.CFL.ID).SetConditions(conditions);
						myParent.SBOFormChooseFromLists.Item(fieldSetTrigger.CFL2.ID).SetConditions(conditions);
					} else if (myEmployeeFKFieldSets.ContainsKey(eventData.ItemUID)) {
						// Employee CFLs get no condition at this point; the branch only claims the
						// UID so that none of the later branches runs for it.
						BxPPSEmployeeFKFieldSet fieldSetTrigger = myEmployeeFKFieldSets[eventData.ItemUID];
						// there is no condition required for employees at this stage, it is e.g. specified by the fieldset container
						// that only employees who are BxResource .. and a corresponding condition is injected via an overrideable method
						// e.g. BxPPSDALModules.IResourceDAL.EmployeeGetWhereClauseForCFL()
					} else if (myBusinessPartnerFKFieldSets.ContainsKey(eventData.ItemUID)) {
						// Business partner lists are limited to the fieldset's CardType, converted
						// by VVCardTypes.ToString into the form stored in the card type column.
						BxPPSBusinessPartnerFKFieldSet fieldSetTrigger = myBusinessPartnerFKFieldSets[eventData.ItemUID];
						SBO.Conditions conditions = (SBO.Conditions) App.SBOApplication.CreateObject(SBO.BoCreatableObjectType.cot_Conditions);
						SBO.Condition condition = conditions.Add();
						condition.BracketOpenNum = 1;
						condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.BusinessPartners.CardTypeSBOColumn);
						condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
						condition.CondVal = BxPPSDataSet.VVCardTypes.ToString(fieldSetTrigger.CardType);
						condition.BracketCloseNum = 1;
						myParent.SBOFormChooseFromLists.Item(fieldSetTrigger.CFL.ID).SetConditions(conditions);
						myParent.SBOFormChooseFromLists.Item(fieldSetTrigger.CFL2.ID).SetConditions(conditions);
					} else if (myProdOrderFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSProdOrderFKFieldSet fieldSetTrigger = myProdOrderFKFieldSets[eventData.ItemUID];
						// Only released-only fieldsets get a status filter; otherwise this handler
						// leaves the CFL conditions as they are.
						if (fieldSetTrigger.IsOnlyReleased) {
							SBO.Conditions conditions = (SBO.Conditions) App.SBOApplication.CreateObject(SBO.BoCreatableObjectType.cot_Conditions);
							SBO.Condition condition = conditions.Add();
							condition.BracketOpenNum = 1;
							condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.ProductionOrderStatusSBOColumn);
							condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
							// The compared value is the Released status converted by
							// VVProductionOrderStatus.ToString into its stored string form.
							condition.CondVal = BxPPSDataSet.VVProductionOrderStatus.ToString(BxPPSDataSet.VVProductionOrderStatusEnum.Released);
							condition.BracketCloseNum = 1;
							myParent.SBOFormChooseFromLists.Item(fieldSetTrigger.CFL.ID).SetConditions(conditions);
							myParent.SBOFormChooseFromLists.Item(fieldSetTrigger.CFL2.ID).SetConditions(conditions);
						}

					} else if (mySalesOrderFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSSalesOrderFKFieldSet fieldSetTrigger = mySalesOrderFKFieldSets[eventData.ItemUID];
						// Only open-only fieldsets get a document status filter on the sales order
						// CFLs.
						if (fieldSetTrigger.IsOnlyOpen) {
							SBO.Conditions conditions = (SBO.Conditions) App.SBOApplication.CreateObject(SBO.BoCreatableObjectType.cot_Conditions);
							SBO.Condition condition = conditions.Add();
							condition.BracketOpenNum = 1;
							condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesOrders.DocStatusColumn);
							condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
							condition.CondVal = BxPPSDataSet.VVSalesOrderStatus.ToString(BxPPSDataSet.VVSalesOrderStatusEnum.Open);
							condition.BracketCloseNum = 1;
							myParent.SBOFormChooseFromLists.Item(fieldSetTrigger.CFL.ID).SetConditions(conditions);
							myParent.SBOFormChooseFromLists.Item(fieldSetTrigger.CFL2.ID).SetConditions(conditions);
						}
					} else if (myPurchaseOrderFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSPurchaseOrderFKFieldSet fieldSetTrigger = myPurchaseOrderFKFieldSets[eventData.ItemUID];
						// Same rule for purchase orders: a DocStatus equal to Open condition is
						// set only when IsOnlyOpen is true.
						if (fieldSetTrigger.IsOnlyOpen) {
							SBO.Conditions conditions = (SBO.Conditions) App.SBOApplication.CreateObject(SBO.BoCreatableObjectType.cot_Conditions);
							SBO.Condition condition = conditions.Add();
							condition.BracketOpenNum = 1;
							condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.PurchaseOrders.DocStatusSBOColumn);
							condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
							condition.CondVal = BxPPSDataSet.VVPurchaseOrderStatus.ToString(BxPPSDataSet.VVPurchaseOrderStatusEnum.Open);
							condition.BracketCloseNum = 1;
							myParent.SBOFormChooseFromLists.Item(fieldSetTrigger.CFL.ID).SetConditions(conditions);
							myParent.SBOFormChooseFromLists.Item(fieldSetTrigger.CFL2.ID).SetConditions(conditions);
						}
					}
				} else {
					// After-action branch: the picked key is taken from the first CFL result and
					// the full row is reloaded before the fieldset is filled.
					if (myItemFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSItemFKFieldSet fieldSetTrigger = myItemFKFieldSets[eventData.ItemUID];
						// only handle the directly triggering item edittext not the cfl trigger (cannot be manually changed without edittext)
						// note: when observing any triggering cfl see the datatable structure! the EditText columns are e.g. named as ItemCode or VesselType of the view
						string tmp = ((BxChooseFromListEvent) eventData).CFLResult(0);
						if (!BxCoreUtility.IsEmpty(tmp)) {
							// The item is fetched by code through the master data module, and all
							// dependent values of the fieldset are set from that row.
							ItemsRow itemRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, tmp);
							fieldSetTrigger.SetValuesForItem(itemRow);
						}
					} else if (myEmployeeFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSEmployeeFKFieldSet fieldSetTrigger = myEmployeeFKFieldSets[eventData.ItemUID];
						// only handle the directly triggering item edittext not the cfl trigger (cannot be manually changed without edittext)
						// note: when observing any triggering cfl see the datatable structure! the EditText columns are e.g. named as ItemCode or VesselType of the view
						string tmp = ((BxChooseFromListEvent) eventData).CFLResult(0);
						// Employee CFL results carry the badge ID as text; it is parsed to int and
						// the emptiness test is applied to the parsed number.
						int empBadgeID = BxCoreUtility.IntParse(tmp);
						if (!BxCoreUtility.IsEmpty(empBadgeID)) {
							EmployeesRow empRow = App.BLLModulesManager.GetMasterDataBLLModule().EmployeeGetByBadgeID(App.DBConnectionParams, empBadgeID);
							fieldSetTrigger.SetValuesForEmployee(empRow);
						}
					} else if (myBusinessPartnerFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSBusinessPartnerFKFieldSet fieldSetTrigger = myBusinessPartnerFKFieldSets[eventData.ItemUID];
						// only handle the directly triggering item edittext not the cfl trigger (cannot be manually changed without edittext)
						// note: when observing any triggering cfl see the datatable structure! the EditText columns are e.g. named as ItemCode or VesselType of the view
						string tmp = ((BxChooseFromListEvent) eventData).CFLResult(0);
						if (!BxCoreUtility.IsEmpty(tmp)) {
							// Business partners are looked up by the picked code as is, without
							// parsing.
							BusinessPartnersRow bpRow = App.BLLModulesManager.GetMasterDataBLLModule().BusinessPartnerGet(App.DBConnectionParams, tmp);
							fieldSetTrigger.SetValuesForBusinessPartner(bpRow);
						}
					} else if (myProdOrderFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSProdOrderFKFieldSet fieldSetTrigger = myProdOrderFKFieldSets[eventData.ItemUID];
						// only handle the directly triggering item edittext not the cfl trigger (cannot be manually changed without edittext)
						// note: when observing any triggering cfl see the datatable structure! the EditText columns are e.g. named as ItemCode or VesselType of the view
						string tmp = ((BxChooseFromListEvent) eventData).CFLResult(0);
						// For production orders the picked value is parsed as the document entry,
						// not the doc number, and fetched with ProdOrderGetByDocEntry.
						int docEntry = BxCoreUtility.IntParse(tmp);
						if (!BxCoreUtility.IsEmpty(docEntry)) {
						ProductionOrdersObjectRow prodOrderRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, docEntry);
						fieldSetTrigger.SetValuesForProdOrder(prodOrderRow);
						// The parent is notified with the fieldset's data entry UID rather than
						// the event UID, so a pick made through the CFL button is reported against
						// the edit text.
						OnProdOrderDocNumChanged(fieldSetTrigger.DataEntryItemUniqueID, prodOrderRow);
						}
					} else if (mySalesOrderFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSSalesOrderFKFieldSet fieldSetTrigger = mySalesOrderFKFieldSets[eventData.ItemUID];
						// only handle the directly triggering item edittext not the cfl trigger (cannot be manually changed without edittext)
						// note: when observing any triggering cfl see the datatable structure! the EditText columns are e.g. named as ItemCode or VesselType of the view
						string tmp = ((BxChooseFromListEvent) eventData).CFLResult(0);
						// Sales order results are also parsed as document entries and reloaded by
						// entry before the fieldset is filled.
						int docEntry = BxCoreUtility.IntParse(tmp);
						if (!BxCoreUtility.IsEmpty(docEntry)) {
						SalesOrdersRow soRow = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersGetByDocEntry(App.DBConnectionParams, docEntry);
						fieldSetTrigger.SetValuesForSalesOrder(soRow);
						// As with production orders, the change is reported under the data entry
						// UID of the fieldset.
						OnSalesOrderDocNumChanged(fieldSetTrigger.DataEntryItemUniqueID, soRow);
						}
					} else if (myPurchaseOrderFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSPurchaseOrderFKFieldSet fieldSetTrigger = myPurchaseOrderFKFieldSets[eventData.ItemUID];
						// only handle the directly triggering item edittext not the cfl trigger (cannot be manually changed without edittext)
						// note: when observing any triggering cfl see the datatable structure! the EditText columns are e.g. named as ItemCode or VesselType of the view
						string tmp = ((BxChooseFromListEvent) eventData).CFLResult(0);
						// Purchase order results are parsed as document entries; the reload and
						// the notification follow the same order as for sales orders.
						int docEntry = BxCoreUtility.IntParse(tmp);
						if (!BxCoreUtility.IsEmpty(docEntry)) {
						PurchaseOrdersRow poRow = App.BLLModulesManager.GetMasterDataBLLModule().PurchaseOrderGetByDocEntry(App.DBConnectionParams, docEntry);
						fieldSetTrigger.SetValuesForPurchaseOrder(poRow);
						OnPurchOrderDocNumChanged(fieldSetTrigger.DataEntryItemUniqueID, poRow);
						}
					}
				}
			}
		}

		/// <summary>
		/// After validation, a registered edit text that is now empty clears both values of its
		/// fieldset. Non-empty text is not checked here; that happens in
		/// OnChooseFromListBeingTriggered.
		/// </summary>
		public void OnValidate(BxItemEvent eventData, BxBubbleEvent bubbleEvent) {
			if (bubbleEvent.Value) {
				if (!eventData.BeforeAction) {
					if (myItemFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSItemFKFieldSet fieldSetTrigger = myItemFKFieldSets[eventData.ItemUID];
						// The check reads the fieldset's own value, so clearing happens only when
						// the key value itself is empty.
						if (BxCoreUtility.IsEmpty(fieldSetTrigger.ValueAsString)) {
							fieldSetTrigger.SetValues("", "");
						}
					} else if (myEmployeeFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSEmployeeFKFieldSet fieldSetTrigger = myEmployeeFKFieldSets[eventData.ItemUID];
						if (BxCoreUtility.IsEmpty(fieldSetTrigger.ValueAsString)) {
							fieldSetTrigger.SetValues("", "");
						}
					} else if (myBusinessPartnerFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSBusinessPartnerFKFieldSet fieldSetTrigger = myBusinessPartnerFKFieldSets[eventData.ItemUID];
						if (BxCoreUtility.IsEmpty(fieldSetTrigger.ValueAsString)) {
							fieldSetTrigger.SetValues("", "");
							// In this handler only the business partner branch also tells the
							// parent that the value was erased; the other kinds are cleared
							// without a callback.
							OnBusinessPartnerFKFieldSetValueErased(fieldSetTrigger);
						}
					} else if (myProdOrderFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSProdOrderFKFieldSet fieldSetTrigger = myProdOrderFKFieldSets[eventData.ItemUID];
						if (BxCoreUtility.IsEmpty(fieldSetTrigger.ValueAsString)) {
							// Production order fieldsets are cleared with empty strings here, not
							// the "0" that OnCFLElementsPicked writes for an unknown entry.
							fieldSetTrigger.SetValues("", "");
						}
					} else if (mySalesOrderFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSSalesOrderFKFieldSet fieldSetTrigger = mySalesOrderFKFieldSets[eventData.ItemUID];
						if (BxCoreUtility.IsEmpty(fieldSetTrigger.ValueAsString)) {
							fieldSetTrigger.SetValues("", "");
						}
					} else if (myPurchaseOrderFKFieldSets.ContainsKey(eventData.ItemUID)) {
						BxPPSPurchaseOrderFKFieldSet fieldSetTrigger = myPurchaseOrderFKFieldSets[eventData.ItemUID];
						if (BxCoreUtility.IsEmpty(fieldSetTrigger.ValueAsString)) {
							fieldSetTrigger.SetValues("", "");
						}
					}
				}
			}
		}

		/// <summary>
		/// decides whether a CFL-popup shall appear when the given editText is left or its CFL button is pressed
		/// a CFL-popup is requested for:
		///  - empty text (when tab was pressed)
		///  - nonempty but not present or not valid text
		/// when the entered text is valid, the values of the corresponding field set are set directly
		/// </summary>
		public void OnChooseFromListBeingTriggered(string editTextUID, bool triggeredByEditText, bool tabPressedBefore, bool controlPressedWithTab, ref string currentText, ref bool doCFLPopupForm) {
			// open cfl when linkedbutton/triggeritem is linked to a prod order editText and new value is not empty AND not identical to the current value
			if (myProdOrderDocNumUIDAndLinkedButtonUIDs.ContainsValue(editTextUID)) {
				// The text is parsed as a doc number and the emptiness test runs on the parsed
				// value. doCFLPopupForm is only ever set to true in this method, never back to
				// false, so the caller's initial value stands when every check passes.
				int currentDocNum = BxCoreUtility.IntParse(currentText);
				// empty text entered
				// ... store null and don't do cfl
				// ... store null and do cfl
				if (BxCoreUtility.IsEmpty(currentDocNum)) {
				// means: empty edittext nonempty key and goal: go to next dataentry item, therefore dont open cfl
					if (tabPressedBefore)
						doCFLPopupForm = true;
					else
						OnProdOrderDocNumErased(editTextUID);
				} else {
					// check for valid document
					bool isOnlyReleased = myProdOrderDocNumIsOnlyReleased[editTextUID];

					// Doc numbers are looked up together with the series the parent supplies for
					// this edit text; a null result means no such order and forces the picker.
					ProductionOrdersObjectRow prodOrder = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocNumAndSeries(App.DBConnectionParams, currentDocNum, SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID));
					if (prodOrder == null) {
						doCFLPopupForm = true;
					} else {
						// A found order that is not released also forces the picker when the field
						// is limited to released orders.
						if (isOnlyReleased && !(prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Released))
							doCFLPopupForm = true;
					}
					// only extension: store internal DataModel data..., so that we do not have to requery this in OnChooseFromList
					if (!doCFLPopupForm)
						OnProdOrderDocNumChanged(editTextUID, prodOrder);
				}
			} else if (mySalesOrderDocNumUIDAndLinkedButtonUIDs.ContainsValue(editTextUID)) {
				// Same flow as production orders: parse the doc number, treat empty as erase or
				// tab, otherwise validate against the series and the open-only flag.
				int currentDocNum = BxCoreUtility.IntParse(currentText);
				// empty text entered
				// ... store null and don't do cfl
				// ... store null and do cfl
				if (BxCoreUtility.IsEmpty(currentDocNum)) {
				// means: empty edittext nonempty key and goal: go to next dataentry item, therefore dont open cfl
					if (tabPressedBefore)
						doCFLPopupForm = true;
					else
						OnSalesOrderDocNumErased(editTextUID);
				} else {
					// check for valid document
					bool isOnlyOpen = mySalesOrderDocNumIsOnlyOpen[editTextUID];

					// A sales order is looked up by doc number and the series the parent supplies;
					// not found forces the picker.
					SalesOrdersRow salesOrder = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersGetByDocNumAndSeries(App.DBConnectionParams, currentDocNum, SeriesForQueryWhenSalesOrderDocNumChooseFromListFormRequested(editTextUID));
					if (salesOrder == null) {
						doCFLPopupForm = true;
					} else {
						// An order that is not open forces the picker only when the field is
						// open-only; otherwise any status is accepted.
						if (isOnlyOpen && !(salesOrder.DocumentStatusSBO == VVSalesOrderStatusEnum.Open))
							doCFLPopupForm = true;
					}
					// only extension: store internal DataModel data..., so that we do not have to requery this in OnChooseFromList
					if (!doCFLPopupForm)
						OnSalesOrderDocNumChanged(editTextUID, salesOrder);
				}
			} else if (!BxCoreUtility.IsEmpty(myShiftPlanUID) && myShiftPlanUID == editTextUID) {
				// Empty shift plan text opens the picker only after tab; otherwise nothing
				// happens, not even clearing. A non-empty code opens it only when no shift plan
				// with that code exists.
				if (BxCoreUtility.IsEmpty(currentText)) {
					if (tabPressedBefore)
						doCFLPopupForm = true;
				} else {
					if (App.BLLModulesManager.GetBLLModule().ShiftPlanGetByCode(App.DBConnectionParams, currentText) == null)
						doCFLPopupForm = true;
				}
			} else if (!BxCoreUtility.IsEmpty(myBinLocationUID) && myBinLocationUID == editTextUID) {
				// Same rule for the bin location field: empty text opens the picker only after
				// tab, and an unknown code always opens it.
				if (BxCoreUtility.IsEmpty(currentText)) {
					if (tabPressedBefore)
						doCFLPopupForm = true;
				} else {
					if (App.BLLModulesManager.GetBLLModule().BinLocationGetByCode(App.DBConnectionParams, currentText, false) == null)
						doCFLPopupForm = true;
				}
			} else {
				// Any other edit text is handled through the fieldset the parent has for it; if
				// the parent returns null, the call does nothing.
				BxFKFieldSet fieldset = myParent.GetFKFieldSetForDataEntryItemUID(editTextUID);
				if (fieldset != null) {
					 if (fieldset is BxPPSProfitCenterFKFieldSet) {
						BxPPSProfitCenterFKFieldSet profCenterFieldSetTrigger = (BxPPSProfitCenterFKFieldSet) fieldset;
						if (BxCoreUtility.IsEmpty(currentText)) {
							// Because | binds tighter than &&, this reads tabPressedBefore &&
							// (IsMandatory | controlPressedWithTab): e.g. tab on an optional field
							// without control empties the right-hand item instead of opening the
							// picker. The same rule recurs in every branch below.
							if (tabPressedBefore && profCenterFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							// Two checks follow: the code must exist, and it must also be among
							// the rows the parent's CFL where clause selects. Typed text is thus
							// accepted only if the picker itself could have listed it.
							ProfitCenterRow prfCenterRow = App.BLLModulesManager.GetBLLModule().ProfitCenterGetByCode(App.DBConnectionParams, currentText);
							if (prfCenterRow == null) {
								doCFLPopupForm = true;
							} else {
								string nameOriginalWhereClause = ProfitCenterGetWhereClauseForCFL(editTextUID);
								ProfitCenterDataTable tmpDataTable = App.BLLModulesManager.GetBLLModule().ProfitCenterQuery(App.DBConnectionParams, nameOriginalWhereClause);
								bool objectFound = false;
								// Rows are compared by PrcCodeSBO; the loop stops at the first
								// match.
								foreach (ProfitCenterRow row in tmpDataTable) {
									if (row.PrcCodeSBO == prfCenterRow.PrcCodeSBO) {
										objectFound = true;
										break;
									}
								}
								if (!objectFound) doCFLPopupForm = true;
							}
							// The fieldset is filled only when neither check, nor the caller,
							// raised the flag; otherwise it keeps its old values and the picker
							// opens.
							if (!doCFLPopupForm) {
								profCenterFieldSetTrigger.SetValuesForProfitCenter(prfCenterRow);
							}
						}
					} else if (fieldset is BxPPSWorkCenterFKFieldSet) {
						BxPPSWorkCenterFKFieldSet wrkCenterFieldSetTrigger = (BxPPSWorkCenterFKFieldSet) fieldset;
						if (BxCoreUtility.IsEmpty(currentText)) {
							if (tabPressedBefore && wrkCenterFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							// Work centers use the same existence-then-membership check, with the
							// membership list from WorkCentersQueryForFeature filtered by the
							// parent's where clause.
							WorkCenterRow wrkCenterRow = App.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(App.DBConnectionParams, currentText);
							if (wrkCenterRow == null) {
								doCFLPopupForm = true;
							} else {
								string nameOriginalWhereClause = WorkCenterGetWhereClauseForCFL(editTextUID);
								WorkCenterDataTable tmpDataTable = App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, null, nameOriginalWhereClause, true);
								bool objectFound = false;
								foreach (WorkCenterRow row in tmpDataTable) {
									// Work center rows are compared by Code.
									if (row.Code == wrkCenterRow.Code) {
										objectFound = true;
										break;
									}
								}
								if (!objectFound) doCFLPopupForm = true;
							}
							if (!doCFLPopupForm) {
								wrkCenterFieldSetTrigger.SetValuesForWorkCenter(wrkCenterRow);
							}
						}
					} else if (fieldset is BxPPSResourceFKFieldSet) {
						// Resource fieldsets carry a ResourceType; the lookup by code and the
						// membership query both use that type.
						BxPPSResourceFKFieldSet resourceFieldSetTrigger = (BxPPSResourceFKFieldSet) fieldset;
						if (BxCoreUtility.IsEmpty(currentText)) {
							if (tabPressedBefore && resourceFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							IResourceRow tmpIDataRow = App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, currentText, resourceFieldSetTrigger.ResourceType);
							if (tmpIDataRow == null) {
								doCFLPopupForm = true;
							} else {
								string nameOriginalWhereClause = ResourceGetWhereClauseForCFL(editTextUID);
								IResourceDataTable tmpDataTable;
								// Each resource type has its own query; a type outside the four
								// cases throws with a localized message, which also keeps
								// tmpDataTable definitely assigned in the cases that fall through.
								switch (resourceFieldSetTrigger.ResourceType) {
									case VVOperationResourceTypeEnum.WorkCenter:
										tmpDataTable = App.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(App.DBConnectionParams, null, nameOriginalWhereClause, false);
										break;
									case VVOperationResourceTypeEnum.Employee:
										tmpDataTable = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().EmployeesQueryForFeature(App.DBConnectionParams, null, nameOriginalWhereClause, false);
										break;
									case VVOperationResourceTypeEnum.Tool:
										tmpDataTable = App.BLLModulesManager.GetMasterDataBLLModule().ToolsQueryForFeature(App.DBConnectionParams, null, nameOriginalWhereClause, false);
										break;
									case VVOperationResourceTypeEnum.Constraint:
										tmpDataTable = App.BLLModulesManager.GetMasterDataBLLModule().ConstraintsQueryForFeature(App.DBConnectionParams, null, nameOriginalWhereClause, false);
										break;
									default:
										throw new Exception(C.ExceptionUnhandledResourceType(resourceFieldSetTrigger.ResourceType.ToString()));
								}
								bool isRowFound = false;
								// Iterates the Rows of the interface-typed table and compares
								// codes through IResourceRow.
								foreach (IResourceRow tmpRow in tmpDataTable.Rows) {
									if (tmpRow.Code == tmpIDataRow.Code) {
										isRowFound = true;
										break;
									}
								}
								if (!isRowFound) doCFLPopupForm = true;
							}
							if (!doCFLPopupForm) {
								resourceFieldSetTrigger.SetValuesForResource(tmpIDataRow);
							}
						}
					} else if (fieldset is BxPPSWorkCenterFeatureFKFieldSet) {
						BxPPSWorkCenterFeatureFKFieldSet resourceFieldSetTrigger = (BxPPSWorkCenterFeatureFKFieldSet) fieldset;
						if (BxCoreUtility.IsEmpty(currentText)) {
							if (tabPressedBefore && resourceFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							// Work center features are found by code alone; the restriction to
							// work centers comes from the linked-feature query below, which asks
							// for WorkCenter.
							ResourceFeatureRow resFeatRow = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, currentText);
							if (resFeatRow == null) {
								doCFLPopupForm = true;
							} else {
								string nameOriginalWhereClause = WorkCenterFeatureGetWhereClauseForCFL(editTextUID);
								// The list contains features linked to the WorkCenter resource
								// type and filtered by the parent's where clause; a code missing
								// from it forces the picker.
								ResourceFeatureDataTable resFeatTable = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeaturesQueryLinked(App.DBConnectionParams, VVOperationResourceTypeEnum.WorkCenter, null, nameOriginalWhereClause);
								bool isRowFound = false;
								foreach (ResourceFeatureRow tmpRow in resFeatTable) {
									if (tmpRow.Code == resFeatRow.Code) {
										isRowFound = true;
										break;
									}
								}
								if (!isRowFound) doCFLPopupForm = true;
							}
							if (!doCFLPopupForm) {
								resourceFieldSetTrigger.SetValuesForResourceFeature(resFeatRow);
							}
						}
					} else if (fieldset is BxPPSResourceFeatureFKFieldSet) {
						BxPPSResourceFeatureFKFieldSet resourceFieldSetTrigger = (BxPPSResourceFeatureFKFieldSet) fieldset;
						if (BxCoreUtility.IsEmpty(currentText)) {
							if (tabPressedBefore && resourceFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							ResourceFeatureRow resFeatRow = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, currentText);
							// A feature whose ResourceType differs from the fieldset's is handled
							// like an unknown code.
							if (resFeatRow == null || resFeatRow.ResourceType != resourceFieldSetTrigger.ResourceType) {
								doCFLPopupForm = true;
							} else {
								string nameOriginalWhereClause = ResourceFeatureGetWhereClauseForCFL(editTextUID);
								// The membership list is restricted to features linked to the
								// fieldset's ResourceType and to the parent's where clause.
								ResourceFeatureDataTable resFeatTable = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeaturesQueryLinked(App.DBConnectionParams, resourceFieldSetTrigger.ResourceType, null, nameOriginalWhereClause);
								bool isRowFound = false;
								foreach (ResourceFeatureRow tmpRow in resFeatTable) {
									if (tmpRow.Code == resFeatRow.Code) {
										isRowFound = true;
										break;
									}
								}
								if (!isRowFound) doCFLPopupForm = true;
							}
							if (!doCFLPopupForm) {
								resourceFieldSetTrigger.SetValuesForResourceFeature(resFeatRow);
							}
						}
					} else if (fieldset is BxPPSProdOrderFKFieldSet) {
						BxPPSProdOrderFKFieldSet prodOrderFieldSetTrigger = (BxPPSProdOrderFKFieldSet) fieldset;
						// The text is parsed as a doc number; the empty test uses the parsed
						// value, as in the doc-number branches above.
						int docNum = BxCoreUtility.IntParse(currentText);
						if (BxCoreUtility.IsEmpty(docNum)) {
							if (tabPressedBefore && prodOrderFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							// Production order fieldsets are looked up by doc number and series,
							// the same way as the doc-number fields above.
							ProductionOrdersObjectRow prodOrderRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocNumAndSeries(App.DBConnectionParams, docNum, SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID));
							if (prodOrderRow == null) {
								doCFLPopupForm = true;
							} else {
								// A non-released order raises the flag, but the membership query
								// below still runs; it can only add to that result, never undo it.
								if (prodOrderFieldSetTrigger.IsOnlyReleased && !(prodOrderRow.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Released))
									doCFLPopupForm = true;

								string nameOriginalWhereClause = ProdOrderGetWhereClauseForCFL(editTextUID);
								// The membership query gets the released-only flag, the parent's
								// where clause and the series, so it lists what the picker would
								// show.
								ProductionOrdersDataTable tmpDataTable = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrdersQueryForCFL(App.DBConnectionParams, prodOrderFieldSetTrigger.IsOnlyReleased, nameOriginalWhereClause, SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID));
								bool isRowFound = false;
								foreach (ProductionOrdersRow row in tmpDataTable) {
									// Production orders are compared by AbsoluteEntrySBO, so two
									// rows with the same doc number in different series are not
									// confused.
									if (row.AbsoluteEntrySBO == prodOrderRow.AbsoluteEntrySBO) {
										isRowFound = true;
										break;
									}
								}
								if (!isRowFound) doCFLPopupForm = true;
							}
							if (!doCFLPopupForm) {
								prodOrderFieldSetTrigger.SetValuesForProdOrder(prodOrderRow);
							}
						}
					} else if (fieldset is BxPPSSalesOrderFKFieldSet) {
						BxPPSSalesOrderFKFieldSet salesOrderFieldSetTrigger = (BxPPSSalesOrderFKFieldSet) fieldset;
						int docNum = BxCoreUtility.IntParse(currentText);
						if (BxCoreUtility.IsEmpty(docNum)) {
							if (tabPressedBefore && salesOrderFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							// Sales orders are looked up by doc number and the parent's series for
							// this edit text.
							SalesOrdersRow salesOrderRow = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersGetByDocNumAndSeries(App.DBConnectionParams, docNum, SeriesForQueryWhenSalesOrderDocNumChooseFromListFormRequested(editTextUID));
							if (salesOrderRow == null) {
								doCFLPopupForm = true;
							} else {
								string nameOriginalWhereClause = SalesOrderGetWhereClauseForCFL(editTextUID);
								// The membership list is built from the parent's where clause and
								// series; rows are compared by DocEntrySBO.
								SalesOrdersDataTable tmpDataTable = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersQueryForCFL(App.DBConnectionParams, nameOriginalWhereClause, SeriesForQueryWhenSalesOrderDocNumChooseFromListFormRequested(editTextUID));
								bool isRowFound = false;
								foreach (SalesOrdersRow row in tmpDataTable) {
									if (row.DocEntrySBO == salesOrderRow.DocEntrySBO) {
										isRowFound = true;
										break;
									}
								}
								if (!isRowFound) doCFLPopupForm = true;
							}
							if (!doCFLPopupForm) {
								salesOrderFieldSetTrigger.SetValuesForSalesOrder(salesOrderRow);
							}
						}
					} else if (fieldset is BxPPSPurchaseOrderFKFieldSet) {
						BxPPSPurchaseOrderFKFieldSet purchaseOrderFieldSetTrigger = (BxPPSPurchaseOrderFKFieldSet) fieldset;
						int docNum = BxCoreUtility.IntParse(currentText);
						if (BxCoreUtility.IsEmpty(docNum)) {
							if (tabPressedBefore && purchaseOrderFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							// Purchase orders are looked up by doc number and the series the
							// parent gives for purchase order fields.
							PurchaseOrdersRow purchaseOrderRow = App.BLLModulesManager.GetMasterDataBLLModule().PurchaseOrderGetByDocNumAndSeries(App.DBConnectionParams, docNum, SeriesForQueryWhenPurchOrderDocNumChooseFromListFormRequested(editTextUID));
							if (purchaseOrderRow == null) {
								doCFLPopupForm = true;
							} else {
								string nameOriginalWhereClause = PurchaseOrderGetWhereClauseForCFL(editTextUID);
								// The membership query here takes only the parent's where clause;
								// the series is used in the lookup above, not in this list.
								PurchaseOrdersDataTable tmpDataTable = App.BLLModulesManager.GetMasterDataBLLModule().PurchaseOrdersQueryForCFL(App.DBConnectionParams, nameOriginalWhereClause);
								bool isRowFound = false;
								foreach (PurchaseOrdersRow row in tmpDataTable) {
									if (row.DocEntrySBO == purchaseOrderRow.DocEntrySBO) {
										isRowFound = true;
										break;
									}
								}
								if (!isRowFound) doCFLPopupForm = true;
							}
							if (!doCFLPopupForm) {
								purchaseOrderFieldSetTrigger.SetValuesForPurchaseOrder(purchaseOrderRow);
							}
						}

					} else if (fieldset is BxPPSReasonCodeFKFieldSet) {
						BxPPSReasonCodeFKFieldSet reasonFieldSetTrigger = (BxPPSReasonCodeFKFieldSet) fieldset;
						if (BxCoreUtility.IsEmpty(currentText)) {
							if (tabPressedBefore && reasonFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							// Reason codes are looked up by code and then searched for in the list
							// the parent's where clause selects.
							ReasonCodesRow reasonRow = App.BLLModulesManager.GetBLLModule().ReasonCodeGetByCode(App.DBConnectionParams, currentText);
							if (reasonRow == null) {
								doCFLPopupForm = true;
							} else {
								string nameOriginalWhereClause = ReasonCodesGetWhereClauseForCFL(editTextUID);
								ReasonCodesDataTable tmpDataTable = App.BLLModulesManager.GetBLLModule().ReasonCodesQuery(App.DBConnectionParams, null, nameOriginalWhereClause);
								bool objectFound = false;
								foreach (ReasonCodesRow row in tmpDataTable) {
									if (row.Code == reasonRow.Code) {
										objectFound = true;
										break;
									}
								}
								if (!objectFound) doCFLPopupForm = true;
							}
							if (!doCFLPopupForm) {
								reasonFieldSetTrigger.SetValuesForReason(reasonRow);
							}
						}
					} else if (fieldset is BxPPSMaCCCostSchemaFKFieldSet) {
						BxPPSMaCCCostSchemaFKFieldSet costSchemaFieldSetTrigger = (BxPPSMaCCCostSchemaFKFieldSet) fieldset;
						if (BxCoreUtility.IsEmpty(currentText)) {
							if (tabPressedBefore && costSchemaFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							// Cost schemas have no parent where clause: the membership list is the
							// full list from MaCCCostSchemaQueryAll.
							MaCCCostSchemaObjectRow costSchemaRow = App.BLLModulesManager.GetBLLModule().MaCCCostSchemaGetByCode(App.DBConnectionParams, currentText);
							if (costSchemaRow == null) {
								doCFLPopupForm = true;
							} else {
								MaCCCostSchemaObjectList tmpDataTable = App.BLLModulesManager.GetBLLModule().MaCCCostSchemaQueryAll(App.DBConnectionParams);
								bool objectFound = false;
								foreach (MaCCCostSchemaObjectRow row in tmpDataTable) {
									if (row.Code == costSchemaRow.Code) {
										objectFound = true;
										break;
									}
								}
								if (!objectFound) doCFLPopupForm = true;
							}
							if (!doCFLPopupForm) {
								costSchemaFieldSetTrigger.SetValuesForCostSchema(costSchemaRow);
							}
						}
					} else if (fieldset is BxPPSMaCCPriceSchemaFKFieldSet) {
						BxPPSMaCCPriceSchemaFKFieldSet priceSchemaFieldSetTrigger = (BxPPSMaCCPriceSchemaFKFieldSet) fieldset;
						if (BxCoreUtility.IsEmpty(currentText)) {
							if (tabPressedBefore && priceSchemaFieldSetTrigger.IsMandatory | controlPressedWithTab)
								doCFLPopupForm = true;
							else
								fieldset.EmptyRightDataEntryItem();
						} else {
							// Price schemas follow the same pattern as cost schemas, checked
							// against MaCCPriceSchemaQueryAll.
							MaCCPriceSchemaObjectRow priceSchemaRow = App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaGetByCode(App.DBConnectionParams, currentText);
							if (priceSchemaRow == null) {
								doCFLPopupForm = true;
							} else {
								MaCCPriceSchemaObjectList tmpDataTable = App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaQueryAll(App.DBConnectionParams);
								bool objectFound = false;
								foreach (MaCCPriceSchemaObjectRow row in tmpDataTable) {
									if (row.Code == priceSchemaRow.Code) {
										objectFound = true;
										break;
									}
								}
								if (!objectFound) doCFLPopupForm = true;
							}
							if (!doCFLPopupForm) {
								priceSchemaFieldSetTrigger.SetValuesForPriceSchema(priceSchemaRow);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// called when the given editText's CFL button is pressed or the CFL-popup on the given editText was triggered
		/// determines the kind of the edittext and opens the matching CFL-form
		/// </summary>
		public void OnChooseFromListFormRequested(string editTextUID, bool triggeredByEditText, string currentText) {
			// If the edit text shows no value, its UDS is set to "" before a picker opens, so the
			// bound value matches the empty display. The item must be an EditText, or the cast
			// throws.
			if (BxCoreUtility.IsEmpty(((SBO.EditText) myParent.FindItem(editTextUID).Specific).Value))
				myParent.SetUDSStringValue(editTextUID, "");

			// Branch order matters: shift plan, bin location, serial/batch, production and sales
			// doc-number maps, and only then the parent's fieldset. When a fieldset's uid is also
			// stored as a value in a doc-number map, the map branch is taken and the fieldset
			// branch below is skipped.
			if (!BxCoreUtility.IsEmpty(myShiftPlanUID) && myShiftPlanUID == editTextUID) {
				App.ServiceManager.UIFactory.NewCFL_ShiftPlan(myParent, editTextUID);

			} else if (!BxCoreUtility.IsEmpty(myBinLocationUID) && myBinLocationUID == editTextUID) {
				App.ServiceManager.UIFactory.NewCFL_BinLocation(myParent, editTextUID);

			} else if (mySerialBatchNumberUID.ContainsKey(editTextUID)) {
				// determine if we have to open a batch or a batch&serial chooser
				string itemCode = myParent.GetFieldValue(mySerialBatchNumberUID[editTextUID]);
				// The item code is read from the field linked to this serial/batch edit text; if
				// no item has that code, no picker opens.
				ItemsRow itemRow = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
				if (itemRow != null) {
					// the function internally chooses which query type to execute, either batches alone or batch+serial combined
					App.ServiceManager.UIFactory.NewCFL_SerialBatch(myParent, editTextUID, itemCode, itemRow.ManageSerialNumbersSBO, false);
				}

			} else if (myProdOrderDocNumUIDAndLinkedButtonUIDs.ContainsValue(editTextUID)) {
				// The released-only flag and the series are resolved per edit text before the
				// doc-number picker opens; this path passes no where clause.
				bool isOnlyReleased = myProdOrderDocNumIsOnlyReleased[editTextUID];
				int series = SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID);
				App.ServiceManager.UIFactory.NewCFL_ProductionOrderForDocNum(myParent, editTextUID, isOnlyReleased, series);
			} else if (mySalesOrderDocNumUIDAndLinkedButtonUIDs.ContainsValue(editTextUID)) {
				// For sales orders the flag comes from the open-only map, even though the local
				// variable is named isOnlyReleased.
				bool isOnlyReleased = mySalesOrderDocNumIsOnlyOpen[editTextUID];
				int series = SeriesForQueryWhenSalesOrderDocNumChooseFromListFormRequested(editTextUID);
				App.ServiceManager.UIFactory.NewCFL_SalesOrderForDocNum(myParent, editTextUID, isOnlyReleased, series);
			} else {
				// determine type of FKFieldSet of the given EditText
				BxFKFieldSet fieldset = myParent.GetFKFieldSetForDataEntryItemUID(editTextUID);

				// A UID matched by none of the branches above and without a parent fieldset opens
				// nothing.
				if (fieldset != null) {
					if (fieldset is BxPPSProfitCenterFKFieldSet) {
						// Profit center pickers open without a where clause from the parent.
						App.ServiceManager.UIFactory.NewCFL_ProfitCenter(myParent, editTextUID);
					} else if (fieldset is BxPPSWorkCenterFKFieldSet) {
						// Work center pickers get the parent's where clause; the two null
						// arguments are passed as they are.
						string nameOriginalWhereClause = WorkCenterGetWhereClauseForCFL(editTextUID);
						App.ServiceManager.UIFactory.NewCFL_WorkCenter(myParent, editTextUID, null, null, nameOriginalWhereClause);
					} else if (fieldset is BxPPSResourceFKFieldSet) {
						BxPPSResourceFKFieldSet resourceFieldSetTrigger = (BxPPSResourceFKFieldSet) fieldset;
						string nameOriginalWhereClause = ResourceGetWhereClauseForCFL(editTextUID);
						// The picker kind follows the fieldset's ResourceType, with the same four
						// cases and the same exception as in the validation path.
						switch (resourceFieldSetTrigger.ResourceType) {
							case VVOperationResourceTypeEnum.WorkCenter:
								App.ServiceManager.UIFactory.NewCFL_WorkCenter(myParent, editTextUID, null, null, nameOriginalWhereClause);
								break;
							case VVOperationResourceTypeEnum.Employee:
								App.ServiceManager.UIFactory.NewCFL_EmpResource(myParent, editTextUID, null, null, nameOriginalWhereClause);
								break;
							case VVOperationResourceTypeEnum.Tool:
								App.ServiceManager.UIFactory.NewCFL_Tool(myParent, editTextUID, null, null, nameOriginalWhereClause);
								break;
							case VVOperationResourceTypeEnum.Constraint:
								App.ServiceManager.UIFactory.NewCFL_Constraint(myParent, editTextUID, null, null, nameOriginalWhereClause);
								break;
							default:
								throw new Exception(C.ExceptionUnhandledResourceType(resourceFieldSetTrigger.ResourceType.ToString()));
						}
					} else if (fieldset is BxPPSWorkCenterFeatureFKFieldSet) {
						string nameOriginalWhereClause = WorkCenterFeatureGetWhereClauseForCFL(editTextUID);
						// Work center feature pickers are fixed to the WorkCenter resource type.
						App.ServiceManager.UIFactory.NewCFL_ResourceFeature(myParent, editTextUID, VVOperationResourceTypeEnum.WorkCenter, null, nameOriginalWhereClause);
					} else if (fieldset is BxPPSResourceFeatureFKFieldSet) {
						BxPPSResourceFeatureFKFieldSet resourceFieldSetTrigger = (BxPPSResourceFeatureFKFieldSet) fieldset;
						string nameOriginalWhereClause = ResourceFeatureGetWhereClauseForCFL(editTextUID);
						// Resource feature pickers use the fieldset's own ResourceType together
						// with the parent's where clause.
						App.ServiceManager.UIFactory.NewCFL_ResourceFeature(myParent, editTextUID, resourceFieldSetTrigger.ResourceType, null, nameOriginalWhereClause);
					} else if (fieldset is BxPPSProdOrderFKFieldSet) {
						BxPPSProdOrderFKFieldSet prodOrderFieldSetTrigger = (BxPPSProdOrderFKFieldSet) fieldset;
						string nameOriginalWhereClause = ProdOrderGetWhereClauseForCFL(editTextUID);
						// This overload passes the where clause and the fieldset's released-only
						// flag, unlike the doc-number map branch above.
						App.ServiceManager.UIFactory.NewCFL_ProductionOrderForDocNum(myParent, editTextUID, prodOrderFieldSetTrigger.IsOnlyReleased, nameOriginalWhereClause, SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID));
					} else if (fieldset is BxPPSSalesOrderFKFieldSet) {
						BxPPSSalesOrderFKFieldSet salesOrderFieldSetTrigger = (BxPPSSalesOrderFKFieldSet) fieldset;
						string nameOriginalWhereClause = SalesOrderGetWhereClauseForCFL(editTextUID);
						// Sales order pickers get the fieldset's open-only flag, the parent's
						// where clause and the series.
						App.ServiceManager.UIFactory.NewCFL_SalesOrderForDocNum(myParent, editTextUID, salesOrderFieldSetTrigger.IsOnlyOpen, nameOriginalWhereClause, SeriesForQueryWhenSalesOrderDocNumChooseFromListFormRequested(editTextUID));
					} else if (fieldset is BxPPSPurchaseOrderFKFieldSet) {
						BxPPSPurchaseOrderFKFieldSet purchaseOrderFieldSetTrigger = (BxPPSPurchaseOrderFKFieldSet) fieldset;
						string nameOriginalWhereClause = PurchaseOrderGetWhereClauseForCFL(editTextUID);

						// Purchase order pickers additionally get a supplier from the parent, so
						// the list can be narrowed to one partner.
						App.ServiceManager.UIFactory.NewCFL_PurchaseOrderForDocNum(myParent, editTextUID, nameOriginalWhereClause, purchaseOrderFieldSetTrigger.IsOnlyOpen,SupplierForQueryWhenPurchOrderDocNumChooseFromListFormRequested(editTextUID), SeriesForQueryWhenPurchOrderDocNumChooseFromListFormRequested(editTextUID));
					} else if (fieldset is BxPPSReasonCodeFKFieldSet) {
						// Reason code, cost schema and price schema pickers open without a where
						// clause from this class.
						App.ServiceManager.UIFactory.NewCFL_Reason(myParent, editTextUID);
					} else if (fieldset is BxPPSMaCCCostSchemaFKFieldSet) {
						App.ServiceManager.UIFactory.NewCFL_MaCCCostSchemas(myParent, editTextUID);
					} else if (fieldset is BxPPSMaCCPriceSchemaFKFieldSet) {
						App.ServiceManager.UIFactory.NewCFL_MaCCPriceSchemas(myParent, editTextUID);
					}
				}
			}
		}

		/// <summary>
		/// called after the CFL-Result was evaluated
		/// subclasses (forms) can extend it
		/// </summary>
		/// <param name="result"></param>
		/// <param name="context">provides all relevant info of the CFL-Form and what the result means to the caller</param>
		public virtual void OnCFLElementsPicked(DataTable result, BxCFLContextBase context) {
			// Only the first row of the result is used; a null or empty result does nothing.
			if (result != null && result.Rows.Count > 0) {
				DataRow row = result.Rows[0];
				// The fieldset is fetched first, and the fieldset block below is a separate if
				// rather than an else, so it runs after whichever of the special branches matched.
				BxFKFieldSet fieldset = myParent.GetFKFieldSetForDataEntryItemUID(context.ItemUID);
				// the ShiftPlan field does not have a proper dataobject.
				if (!BxCoreUtility.IsEmpty(myShiftPlanUID) && myShiftPlanUID == context.ItemUID) {
					// The picked code is cast to string from the ShiftPlan Code column and re-read
					// from the database; if it no longer exists, the UDS is set to "".
					string shiftPlanCode = (string) row[BxPPSDataSet.Me.ShiftPlan.CodeColumn.ColumnName];
					ShiftPlanRow shiftPlanRow = App.BLLModulesManager.GetBLLModule().ShiftPlanGetByCode(App.DBConnectionParams, shiftPlanCode);
					if (shiftPlanRow != null) {
						myParent.SetUDSStringValue(context.ItemUID, shiftPlanRow.Code);
					} else {
						myParent.SetUDSStringValue(context.ItemUID, "");
					}
					// Writing to a UDS does not change the form mode by itself here, so a form in
					// OK mode is moved to Update mode; other modes are left alone.
					if (myParent.FormMode == BxFormMode.fm_OK_MODE)
						myParent.FormMode = BxFormMode.fm_UPDATE_MODE;
				} else if (!BxCoreUtility.IsEmpty(myBinLocationUID) && myBinLocationUID == context.ItemUID) {
					// The bin location code is read from the BinLocationCodeSBO column and
					// re-validated with the same lookup used in OnChooseFromListBeingTriggered.
					string nameCode = (string) row[BxPPSDataSet.Me.BinLocations.BinLocationCodeSBOColumn.ColumnName];
					BinLocationsRow nameRow = App.BLLModulesManager.GetBLLModule().BinLocationGetByCode(App.DBConnectionParams, nameCode, false);
					if (nameRow != null) {
						myParent.SetUDSStringValue(context.ItemUID, nameRow.BinLocationCodeSBO);
					} else {
						myParent.SetUDSStringValue(context.ItemUID, "");
					}
					if (myParent.FormMode == BxFormMode.fm_OK_MODE)
						myParent.FormMode = BxFormMode.fm_UPDATE_MODE;
				} else if (mySerialBatchNumberUID.ContainsKey(context.ItemUID)) {
					// it now normally depends on the input params of the internally chosen executed query
					//  the result set for batches is always uniformed, the one for serials(&batches) is not
					string nameValue = "";
					// The batch column's presence tells which query produced the result: if it is
					// absent, the internal serial number column is read instead.
					if (!result.Columns.Contains(BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn.ColumnName)) {
						nameValue = (string) row[BxPPSDataSet.Me.SerialNumbers.InternalSerialNumberSBOColumn.ColumnName];
					} else {
						nameValue = (string) row[BxPPSDataSet.Me.BatchNumbers.BatchNumberSBOColumn.ColumnName];
					}
					// Serial/batch values go through SetFieldValue rather than the UDS setter used
					// for shift plan and bin location, and the form mode is not changed here.
					myParent.SetFieldValue(context.ItemUID, nameValue);
				}

				if (fieldset != null) {
					if (fieldset is BxPPSProfitCenterFKFieldSet) {
						BxPPSProfitCenterFKFieldSet profCenterFieldSetTrigger = (BxPPSProfitCenterFKFieldSet) fieldset;
						// Each fieldset branch re-reads the picked key from the database; a
						// missing row clears the fieldset instead of keeping the old value.
						string nameCode = (string) row[BxPPSDataSet.Me.ProfitCenter.PrcCodeSBOColumn.ColumnName];
						ProfitCenterRow nameRow = App.BLLModulesManager.GetMasterDataBLLModule().ProfitCenterGetByCode(App.DBConnectionParams, nameCode);
						if (nameRow != null) {
							profCenterFieldSetTrigger.SetValuesForProfitCenter(nameRow);
						} else {
							profCenterFieldSetTrigger.SetValues("", "");
						}
					} else if (fieldset is BxPPSWorkCenterFKFieldSet) {
						BxPPSWorkCenterFKFieldSet wrkCenterFieldSetTrigger = (BxPPSWorkCenterFKFieldSet) fieldset;
						string nameCode = (string) row[BxPPSDataSet.Me.WorkCenter.CodeColumn.ColumnName];
						WorkCenterRow nameRow = App.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(App.DBConnectionParams, nameCode);
						if (nameRow != null) {
							wrkCenterFieldSetTrigger.SetValuesForWorkCenter(nameRow);
						} else {
							wrkCenterFieldSetTrigger.SetValues("", "");
						}
					} else if (fieldset is BxPPSResourceFKFieldSet) {
						BxPPSResourceFKFieldSet resourceFieldSetTrigger = (BxPPSResourceFKFieldSet) fieldset;
						// The code column name comes from the fieldset's ResourceTable, since the
						// result layout depends on the resource type that was picked.
						string nameCode = (string) row[resourceFieldSetTrigger.ResourceTable.CodeColumn.ColumnName];
						IResourceRow nameRow = App.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(App.DBConnectionParams, nameCode, resourceFieldSetTrigger.ResourceType);
						if (nameRow != null) {
							resourceFieldSetTrigger.SetValuesForResource(nameRow);
						} else {
							resourceFieldSetTrigger.SetValues("", "");
						}
					} else if (fieldset is BxPPSWorkCenterFeatureFKFieldSet) {
						BxPPSWorkCenterFeatureFKFieldSet resourceFieldSetTrigger = (BxPPSWorkCenterFeatureFKFieldSet) fieldset;
						string nameCode = (string) row[BxPPSDataSet.Me.ResourceFeature.CodeColumn.ColumnName];
						ResourceFeatureRow nameRow = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, nameCode);
						// A work center feature is accepted only when its type is WorkCenter; any
						// other type clears the fieldset, as an unknown code does.
						if (nameRow != null && (nameRow.ResourceType == VVOperationResourceTypeEnum.WorkCenter)) {
							resourceFieldSetTrigger.SetValuesForResourceFeature(nameRow);
						} else {
							resourceFieldSetTrigger.SetValues("", "");
						}
					} else if (fieldset is BxPPSResourceFeatureFKFieldSet) {
						BxPPSResourceFeatureFKFieldSet resourceFieldSetTrigger = (BxPPSResourceFeatureFKFieldSet) fieldset;
						string nameCode = (string) row[BxPPSDataSet.Me.ResourceFeature.CodeColumn.ColumnName];
						ResourceFeatureRow nameRow = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(App.DBConnectionParams, nameCode);
						// Resource features must match the fieldset's ResourceType, otherwise the
						// fieldset is cleared.
						if (nameRow != null && (nameRow.ResourceType == resourceFieldSetTrigger.ResourceType)) {
							resourceFieldSetTrigger.SetValuesForResourceFeature(nameRow);
						} else {
							resourceFieldSetTrigger.SetValues("", "");
						}
					} else if (fieldset is BxPPSProdOrderFKFieldSet) {
						BxPPSProdOrderFKFieldSet prodOrderFieldSetTrigger = (BxPPSProdOrderFKFieldSet) fieldset;

						// The cast unboxes the cell, so the column value must be stored as an int;
						// any other boxed type throws InvalidCastException.
						int objectID = (int) row[BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn.ColumnName];
						ProductionOrdersObjectRow nameRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(App.DBConnectionParams, objectID);
						if (nameRow != null) {
							prodOrderFieldSetTrigger.SetValuesForProdOrder(nameRow);
							// Only when the order was found is the parent notified, here under the
							// CFL context's item UID.
							OnProdOrderDocNumChanged(context.ItemUID, nameRow);
						} else {
							// An unknown entry sets the key to "0" rather than the "" the
							// code-based branches use.
							prodOrderFieldSetTrigger.SetValues("0", "");
						}
					} else if (fieldset is BxPPSSalesOrderFKFieldSet) {
						BxPPSSalesOrderFKFieldSet salesOrderFieldSetTrigger = (BxPPSSalesOrderFKFieldSet) fieldset;

						// Sales order results carry the document entry, which is unboxed as int
						// and used to reload the order.
						int objectID = (int) row[BxPPSDataSet.Me.SalesOrders.DocEntrySBOColumn.ColumnName];
						SalesOrdersRow nameRow = App.BLLModulesManager.GetMasterDataBLLModule().SalesOrdersGetByDocEntry(App.DBConnectionParams, objectID);
						if (nameRow != null) {
							salesOrderFieldSetTrigger.SetValuesForSalesOrder(nameRow);
							OnSalesOrderDocNumChanged(context.ItemUID, nameRow);
						} else {
							// Like production orders, an unknown sales order sets the key to "0".
							salesOrderFieldSetTrigger.SetValues("0", "");
						}
					} else if (fieldset is BxPPSPurchaseOrderFKFieldSet) {
						BxPPSPurchaseOrderFKFieldSet purchaseOrderFieldSetTrigger = (BxPPSPurchaseOrderFKFieldSet) fieldset;
						// Purchase order results are unboxed from DocEntrySBO; a found order is
						// written and the parent is notified, otherwise the key becomes "0".
						int objectID = (int) row[BxPPSDataSet.Me.PurchaseOrders.DocEntrySBOColumn.ColumnName];
						PurchaseOrdersRow nameRow = App.BLLModulesManager.GetMasterDataBLLModule().PurchaseOrderGetByDocEntry(App.DBConnectionParams, objectID);
						if (nameRow != null) {
							purchaseOrderFieldSetTrigger.SetValuesForPurchaseOrder(nameRow);
							OnPurchOrderDocNumChanged(context.ItemUID, nameRow);
						} else {
							purchaseOrderFieldSetTrigger.SetValues("0", "");
						}
					} else if (fieldset is BxPPSReasonCodeFKFieldSet) {
						BxPPSReasonCodeFKFieldSet reasonFieldSetTrigger = (BxPPSReasonCodeFKFieldSet) fieldset;
						// Reason codes, cost schemas and price schemas are re-read by the code in
						// the picked row; an unknown code clears the fieldset.
						string nameCode = (string) row[BxPPSDataSet.Me.ReasonCodes.CodeColumn.ColumnName];
						ReasonCodesRow nameRow = App.BLLModulesManager.GetBLLModule().ReasonCodeGetByCode(App.DBConnectionParams, nameCode);
						if (nameRow != null) {
							reasonFieldSetTrigger.SetValuesForReason(nameRow);
						} else {
							reasonFieldSetTrigger.SetValues("", "");
						}
					} else if (fieldset is BxPPSMaCCCostSchemaFKFieldSet) {
						BxPPSMaCCCostSchemaFKFieldSet costSchemaFieldSetTrigger = (BxPPSMaCCCostSchemaFKFieldSet) fieldset;
						string nameCode = (string) row[BxPPSDataSet.Me.MaCCCostSchema.CodeColumn.ColumnName];
						MaCCCostSchemaObjectRow nameRow = App.BLLModulesManager.GetBLLModule().MaCCCostSchemaGetByCode(App.DBConnectionParams, nameCode);
						if (nameRow != null) {
							costSchemaFieldSetTrigger.SetValuesForCostSchema(nameRow);
						} else {
							costSchemaFieldSetTrigger.SetValues("", "");
						}
					} else if (fieldset is BxPPSMaCCPriceSchemaFKFieldSet) {
						BxPPSMaCCPriceSchemaFKFieldSet priceSchemaFieldSetTrigger = (BxPPSMaCCPriceSchemaFKFieldSet) fieldset;
						string nameCode = (string) row[BxPPSDataSet.Me.MaCCPriceSchema.CodeColumn.ColumnName];
						MaCCPriceSchemaObjectRow nameRow = App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaGetByCode(App.DBConnectionParams, nameCode);
						if (nameRow != null) {
							priceSchemaFieldSetTrigger.SetValuesForPriceSchema(nameRow);
						} else {
							priceSchemaFieldSetTrigger.SetValues("", "");
						}
					}

				}
			}
		}

		#endregion

		#region BxPPSItemFKFieldSetContainer Members
		/// <summary>
		/// Forwards to the parent so the filter can differ per form; any parent other than a
		/// BxPPSFormDA throws with a localized message that names the parent's type.
		/// </summary>
		public string ItemGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).ItemGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Virtual so a subclass can react itself; the base version only forwards to a BxPPSFormDA
		/// parent.
		/// </summary>
		public virtual void OnItemFKFieldSetValueChanged(BxPPSItemFKFieldSet fkFieldSet, ItemsRow item) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnItemFKFieldSetValueChanged(fkFieldSet, item);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Forwarding only; the parent decides what erasing an item value means for the rest of the
		/// form.
		/// </summary>
		public void OnItemFKFieldSetValueErased(BxPPSItemFKFieldSet fkFieldSet) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnItemFKFieldSetValueErased(fkFieldSet);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Called by the profit center branch of OnChooseFromListBeingTriggered to build the
		/// membership list for typed text.
		/// </summary>
		public string ProfitCenterGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).ProfitCenterGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}
		#endregion

		#region BxPPSEmployeeFKFieldSetContainer Members

		/// <summary>
		/// Forwarded to a BxPPSFormDA parent; no handler in this class uses it to filter employee
		/// CFLs.
		/// </summary>
		public string EmployeeGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).EmployeeGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Virtual like the item variant; the base version forwards the new employee row to the
		/// parent.
		/// </summary>
		public virtual void OnEmployeeFKFieldSetValueChanged(BxPPSEmployeeFKFieldSet fkFieldSet, BxPPSDataSet.EmployeesRow emp) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnEmployeeFKFieldSetValueChanged(fkFieldSet, emp);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		public void OnEmployeeFKFieldSetValueErased(BxPPSEmployeeFKFieldSet fkFieldSet) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnEmployeeFKFieldSetValueErased(fkFieldSet);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		#endregion

		#region BxPPSBusinessPartnerFKFieldSetContainer Members

		/// <summary>
		/// Forwarded to a BxPPSFormDA parent; the card type filter on business partner CFLs is set
		/// separately in OnChooseFromList.
		/// </summary>
		public string BusinessPartnerGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).BusinessPartnerGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		public void OnBusinessPartnerFKFieldSetValueChanged(BxPPSBusinessPartnerFKFieldSet fkFieldSet, BusinessPartnersRow bp) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnBusinessPartnerFKFieldSetValueChanged(fkFieldSet, bp);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Called by OnValidate when a business partner edit text is left empty, after the fieldset
		/// has been cleared.
		/// </summary>
		public void OnBusinessPartnerFKFieldSetValueErased(BxPPSBusinessPartnerFKFieldSet fkFieldSet) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnBusinessPartnerFKFieldSetValueErased(fkFieldSet);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		#endregion

		#region BxPPSWorkCenterFKFieldSetContainer Members

		public string WorkCenterGetWhereClauseForCFL(string editTextUID) {
			// BxPPSForm is tested before BxPPSFormDA, so for a parent that is both, the BxPPSForm
			// version is used.
			if (myParent is BxPPSForm) return ((BxPPSForm) myParent).WorkCenterGetWhereClauseForCFL(editTextUID);
			else if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).WorkCenterGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		#endregion

		#region BxPPSResourceFKFieldSetContainer Members

		/// <summary>
		/// Used both to validate typed resource codes and to filter the resource pickers; the same
		/// BxPPSForm-first order applies.
		/// </summary>
		public string ResourceGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSForm) return ((BxPPSForm) myParent).ResourceGetWhereClauseForCFL(editTextUID);
			else if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).ResourceGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		#endregion

		#region BxPPSReasonCodeFKFieldSetContainer Members

		/// <summary>
		/// Only a BxPPSFormDA parent supplies reason code filters; any other parent throws.
		/// </summary>
		public string ReasonCodesGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).ReasonCodesGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		#endregion

		#region BxPPSWorkCenterFeatureFKFieldSetcontainer Members
		/// <summary>
		/// Accepts BxPPSForm or BxPPSFormDA, checked in that order.
		/// </summary>
		public string WorkCenterFeatureGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSForm) return ((BxPPSForm) myParent).WorkCenterFeatureGetWhereClauseForCFL(editTextUID);
			else if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).WorkCenterFeatureGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		#endregion

		#region BxPPSResourceFeatureFKFieldSetContainer Members

		/// <summary>
		/// Same dispatch as the work center feature variant; used for both validation and picker
		/// filtering of resource features.
		/// </summary>
		public string ResourceFeatureGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSForm) return ((BxPPSForm) myParent).ResourceFeatureGetWhereClauseForCFL(editTextUID);
			else if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).ResourceFeatureGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		#endregion

		#region BxPPSProdOrderFKFieldsetContainer Members

		/// <summary>
		/// Used for production order fieldsets, both in the membership check and in the picker
		/// request.
		/// </summary>
		public string ProdOrderGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).ProdOrderGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Used for sales order fieldsets in the membership check and the picker request.
		/// </summary>
		public string SalesOrderGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).SalesOrderGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Used for purchase order fieldsets in the membership check and the picker request.
		/// </summary>
		public string PurchaseOrderGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).PurchaseOrderGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Called from OnChooseFromListBeingTriggered when a doc-number edit text is left empty
		/// without tab.
		/// </summary>
		public void OnProdOrderDocNumErased(string uid) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnProdOrderDocNumErased(uid);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Reached from three places: typed text that passed validation (edit text UID), a CFL pick
		/// in OnChooseFromList (fieldset data entry UID) and OnCFLElementsPicked (context item
		/// UID).
		/// </summary>
		public void OnProdOrderDocNumChanged(string uid, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow po) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnProdOrderDocNumChanged(uid, po);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}
		#endregion

		#region BxPPSBinLocationFKFieldSetContainer Members

		/// <summary>
		/// Forwarded to a BxPPSFormDA parent; the bin location paths above validate and open
		/// pickers without calling it.
		/// </summary>
		public string BinLocationGetWhereClauseForCFL(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).BinLocationGetWhereClauseForCFL(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		#endregion

		#region BxPPSProdOrderFKFieldSetPackage Methods

		/// <summary>
		/// Creates a plain labeled edit text for a production order doc number, not a fieldset.
		/// With chooseFromListButton, the button is registered as a trigger for the edit text and
		/// the edit text as a trigger for itself.
		/// </summary>
		public virtual BxLabeledItem AddProdOrderDocNumLabeledItem(BxItemBox box, string caption, string uid, bool onlyReleased, bool chooseFromListButton) {
			BxLabeledItem labeledItem;
			if (chooseFromListButton) {
				labeledItem = box.AddLabeledEditText(caption, uid, 3u, BxLinkedObject.MatrixColumn, uid, null, BxDataType.None, 11);
				myParent.AddChooseFromListTrigger(labeledItem.ChooseFromListButtonUniqueID, labeledItem.DataEntryItem.UniqueID);
				myParent.AddChooseFromListTrigger(labeledItem.DataEntryItem.UniqueID);
			} else
				labeledItem = box.AddLabeledEditText(caption, uid, 2u, BxLinkedObject.MatrixColumn, uid, null, BxDataType.None, 11);
			// Keyed by the linked button UID, valued by uid: OnItemPressed reads the key, the CFL
			// methods search the values.
			myProdOrderDocNumUIDAndLinkedButtonUIDs.Add(labeledItem.LinkedButtonUniqueID, uid);
			// uid gets its released-only flag here; it is read whenever this doc number is
			// validated or picked.
			myProdOrderDocNumIsOnlyReleased.Add(uid, onlyReleased);
			return labeledItem;
		}
		#endregion


		#region BxPPSSalesOrderFKFieldSetPackage Methods

		/// <summary>
		/// Called from OnChooseFromListBeingTriggered when a sales doc-number edit text is left
		/// empty without tab.
		/// </summary>
		public void OnSalesOrderDocNumErased(string uid) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnSalesOrderDocNumErased(uid);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Reached with the edit text UID from typed input, or with the fieldset or context UID
		/// after a pick.
		/// </summary>
		public void OnSalesOrderDocNumChanged(string uid, SalesOrdersRow so) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnSalesOrderDocNumChanged(uid, so);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		#endregion

		#region BxPPSPurchaseOrderFKFieldSetPackage Methods

		/// <summary>
		/// Used only when a purchase order picker is requested, to narrow its list to one supplier.
		/// </summary>
		public string SupplierForQueryWhenPurchOrderDocNumChooseFromListFormRequested(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).SupplierForQueryWhenPurchOrderDocNumChooseFromListFormRequested(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}
		/// <summary>
		/// Supplies the series for both the purchase order lookup by doc number and the picker.
		/// </summary>
		public int SeriesForQueryWhenPurchOrderDocNumChooseFromListFormRequested(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).SeriesForQueryWhenPurchOrderDocNumChooseFromListFormRequested(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Sales doc numbers are resolved with this series in validation and in both picker
		/// branches.
		/// </summary>
		public int SeriesForQueryWhenSalesOrderDocNumChooseFromListFormRequested(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).SeriesForQueryWhenSalesOrderDocNumChooseFromListFormRequested(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Production doc numbers are resolved with this series in validation, in the membership
		/// query and in the picker.
		/// </summary>
		public int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID) {
			if (myParent is BxPPSFormDA) return ((BxPPSFormDA) myParent).SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		public void OnPurchOrderDocNumErased(string uid) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnPurchOrderDocNumErased(uid);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		/// <summary>
		/// Called only after a purchase order pick, once the fieldset has been filled.
		/// </summary>
		public void OnPurchOrderDocNumChanged(string uid, BxPPSDataSets.BxPPSDataSet.PurchaseOrdersRow puo) {
			if (myParent is BxPPSFormDA) ((BxPPSFormDA) myParent).OnPurchOrderDocNumChanged(uid, puo);
			else throw new Exception(L.BxPPSFormCommonUnknownParentTypeFormat(myParent.GetType()));
		}

		#endregion

		#region BxShiftPlanPackage Methods

		/// <summary>
		/// Only one shift plan field per instance: a later call replaces myShiftPlanUID, and all
		/// shift plan branches in the handlers then follow the new UID.
		/// </summary>
		public virtual BxLabeledItem AddShiftPlanLabeledItem(BxItemBox box, string caption, string uid, bool chooseFromListButton) {
			myShiftPlanUID = uid;
			BxLabeledItem labeledItem;
			if (chooseFromListButton) {
				// The edit size is taken from the ShiftPlan code column, so the field accepts as
				// many characters as the column holds.
				labeledItem = box.AddLabeledEditText(caption, uid, 3u, BxLinkedObject.MatrixColumn, uid, null, BxDataType.ShortText, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.ShiftPlan.CodeColumn));

				// The button triggers the CFL for the edit text, and the edit text is registered
				// as a trigger for itself, so both a click and leaving the field can open the
				// picker.
				myParent.AddChooseFromListTrigger(labeledItem.ChooseFromListButtonUniqueID, labeledItem.DataEntryItem.UniqueID);
				myParent.AddChooseFromListTrigger(labeledItem.DataEntryItem.UniqueID);
			} else
				labeledItem = box.AddLabeledEditText(caption, uid, 2u, BxLinkedObject.MatrixColumn, uid, null, BxDataType.ShortText, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.ShiftPlan.CodeColumn));
			return labeledItem;
		}
		#endregion

		#region BxBinLocationPackage Methods

		/// <summary>
		/// Edit length used by both bin location edit text variants.
		/// </summary>
		public const int BINLOCATION_EDIT_LENGTH = 30;

		public virtual BxLabeledItem AddBinLocationLabeledItem(BxItemBox box, string caption, string uid, string map, bool chooseFromListButton) {
			// Like the shift plan field, only one bin location field per instance: the latest call
			// sets the UID that the handlers compare against.
			myBinLocationUID = uid;
			BxLabeledItem labeledItem;
			if (chooseFromListButton) {
				labeledItem = box.AddLabeledEditText(caption, uid, 3u, BxLinkedObject.MatrixColumn, uid, null, BxDataType.ShortText, BINLOCATION_EDIT_LENGTH);

				myParent.AddChooseFromListTrigger(labeledItem.ChooseFromListButtonUniqueID, labeledItem.DataEntryItem.UniqueID);
				myParent.AddChooseFromListTrigger(labeledItem.DataEntryItem.UniqueID);
			} else
				labeledItem = box.AddLabeledEditText(caption, uid, 2u, BxLinkedObject.MatrixColumn, uid, null, BxDataType.ShortText, BINLOCATION_EDIT_LENGTH);

			return labeledItem;
		}

		#endregion

		#region BxPPSItemFKFieldSetPackage Methods
		/// <summary>a call of this method calls BxPPSItemFKFieldSet(BxApplication app, BxPPSItemFKFieldSetContainer formMgr, BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOperation)</summary>
		public virtual BxPPSItemFKFieldSet AddItemFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOperation) {
			// this is passed as the container interface the class implements, whose members
			// forward to the parent.
			BxPPSItemFKFieldSet fieldSet = new BxPPSItemFKFieldSet(App, this, box, uid, caption, bindToUDS, isMandatory, withCFLButton, isOperation);
			// Registered under uid and, when the fieldset has one, its CFL button UID, so
			// OnChooseFromList and OnValidate find it from either item.
			myItemFKFieldSets.Add(uid, fieldSet);
            if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
                myItemFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			return fieldSet;
		}

		public virtual BxPPSItemFKFieldSet AddItemFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOperation) {
			BxPPSItemFKFieldSet fieldSet = new BxPPSItemFKFieldSet(App, this, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton, isOperation);
			// In the two-UID variant the left UID is the dictionary key, alongside the CFL button
			// UID.
			myItemFKFieldSets.Add(leftUid, fieldSet);
            if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
                myItemFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			return fieldSet;
		}

		public virtual BxPPSEmployeeFKFieldSet AddEmployeeFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			// Employee fieldsets are registered under their UID and CFL button UID like item
			// fieldsets, and also receive this class as container.
			BxPPSEmployeeFKFieldSet fieldSet = new BxPPSEmployeeFKFieldSet(App, this, box, uid, caption, bindToUDS, isMandatory, withCFLButton);
			myEmployeeFKFieldSets.Add(uid, fieldSet);
            if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
                myEmployeeFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			return fieldSet;
		}

		public virtual BxPPSEmployeeFKFieldSet AddEmployeeFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSEmployeeFKFieldSet fieldSet = new BxPPSEmployeeFKFieldSet(App, this, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
			myEmployeeFKFieldSets.Add(leftUid, fieldSet);
            if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
                myEmployeeFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			return fieldSet;
		}

		public virtual BxPPSBusinessPartnerFKFieldSet AddBusinessPartnerFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, VVCardTypesEnum cardType) {
			// cardType is stored in the fieldset and later used as the card type filter on its
			// CFLs.
			BxPPSBusinessPartnerFKFieldSet fieldSet = new BxPPSBusinessPartnerFKFieldSet(App, this, box, uid, caption, bindToUDS, isMandatory, withCFLButton, cardType);
			myBusinessPartnerFKFieldSets.Add(uid, fieldSet);
			if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
				myBusinessPartnerFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			return fieldSet;
		}

		public virtual BxPPSBusinessPartnerFKFieldSet AddBusinessPartnerFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, VVCardTypesEnum cardType) {
			BxPPSBusinessPartnerFKFieldSet fieldSet = new BxPPSBusinessPartnerFKFieldSet(App, this, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton, cardType);
			myBusinessPartnerFKFieldSets.Add(leftUid, fieldSet);
			if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
				myBusinessPartnerFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			return fieldSet;
		}

		public virtual BxPPSWorkCenterFKFieldSet AddWorkCenterFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			// Work center fieldsets are not kept in a dictionary; the handlers find them through
			// the parent's GetFKFieldSetForDataEntryItemUID. With a CFL button, the button and the
			// data entry item are both registered as triggers.
			BxPPSWorkCenterFKFieldSet fieldSet = new BxPPSWorkCenterFKFieldSet(App, box, uid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSWorkCenterFKFieldSet AddWorkCenterFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSWorkCenterFKFieldSet fieldSet = new BxPPSWorkCenterFKFieldSet(App, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSResourceFKFieldSet AddResourceFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			// resourceTypeItem is handed to the fieldset, whose ResourceType then decides queries
			// and pickers in the handlers above.
			BxPPSResourceFKFieldSet fieldSet = new BxPPSResourceFKFieldSet(App, box, resourceTypeItem, uid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSResourceFKFieldSet AddResourceFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSResourceFKFieldSet fieldSet = new BxPPSResourceFKFieldSet(App, box, resourceTypeItem, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSWorkCenterFeatureFKFieldSet AddWorkCenterFeatureFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			// Found later only through the parent's fieldset lookup; its validation and picker are
			// fixed to the WorkCenter type.
			BxPPSWorkCenterFeatureFKFieldSet fieldSet = new BxPPSWorkCenterFeatureFKFieldSet(App, box, uid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSWorkCenterFeatureFKFieldSet AddWorkCenterFeatureFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSWorkCenterFeatureFKFieldSet fieldSet = new BxPPSWorkCenterFeatureFKFieldSet(App, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSResourceFeatureFKFieldSet AddResourceFeatureFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			// Takes the same resourceTypeItem as resource fieldsets; the chosen feature must match
			// that type or the fieldset is cleared.
			BxPPSResourceFeatureFKFieldSet fieldSet = new BxPPSResourceFeatureFKFieldSet(App, box, resourceTypeItem, uid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSResourceFeatureFKFieldSet AddResourceFeatureFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSResourceFeatureFKFieldSet fieldSet = new BxPPSResourceFeatureFKFieldSet(App, box, resourceTypeItem, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSProfitCenterFKFieldSet AddProfitCenterFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			// Profit center fieldsets are handled by the generic fieldset branches; their picker
			// opens without a where clause.
			BxPPSProfitCenterFKFieldSet fieldSet = new BxPPSProfitCenterFKFieldSet(App, box, uid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSProfitCenterFKFieldSet AddProfitCenterFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSProfitCenterFKFieldSet fieldSet = new BxPPSProfitCenterFKFieldSet(App, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSProdOrderFKFieldSet AddProdOrderFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyReleased) {
			// Registered in the production order fieldset map under uid and, if present, the CFL
			// button UID.
			BxPPSProdOrderFKFieldSet fieldSet = new BxPPSProdOrderFKFieldSet(App, box, uid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyReleased);
			myProdOrderFKFieldSets.Add(uid, fieldSet);
			if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
				myProdOrderFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			// With a CFL button, the fieldset also joins the doc-number maps under its linked
			// button UID, so a press on that button is handled by OnItemPressed, and both triggers
			// are registered with the parent.
			if (withCFLButton) {
				myProdOrderDocNumUIDAndLinkedButtonUIDs.Add(fieldSet.LinkedButtonUniqueID, uid);
				myProdOrderDocNumIsOnlyReleased.Add(uid, isOnlyReleased);
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}
		public virtual BxPPSProdOrderFKFieldSet AddProdOrderFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyReleased) {
			BxPPSProdOrderFKFieldSet fieldSet = new BxPPSProdOrderFKFieldSet(App, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyReleased);
			myProdOrderFKFieldSets.Add(leftUid, fieldSet);
			if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
				myProdOrderFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			if (withCFLButton) {
				// The two-UID variant stores leftUid as the doc-number edit text UID in both maps.
				myProdOrderDocNumUIDAndLinkedButtonUIDs.Add(fieldSet.LinkedButtonUniqueID, leftUid);
				myProdOrderDocNumIsOnlyReleased.Add(leftUid, isOnlyReleased);
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSSalesOrderFKFieldSet AddSalesOrderFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyOpen) {
			// Same registration as production orders, with the open-only flag in place of
			// released-only.
			BxPPSSalesOrderFKFieldSet fieldSet = new BxPPSSalesOrderFKFieldSet(App, box, uid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyOpen);
			mySalesOrderFKFieldSets.Add(uid, fieldSet);
			if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
				mySalesOrderFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			if (withCFLButton) {
				// Lets OnItemPressed handle the linked button for this sales order field.
				mySalesOrderDocNumUIDAndLinkedButtonUIDs.Add(fieldSet.LinkedButtonUniqueID, uid);
				mySalesOrderDocNumIsOnlyOpen.Add(uid, isOnlyOpen);
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}
		public virtual BxPPSSalesOrderFKFieldSet AddSalesOrderFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyOpen) {
			BxPPSSalesOrderFKFieldSet fieldSet = new BxPPSSalesOrderFKFieldSet(App, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyOpen);
			mySalesOrderFKFieldSets.Add(leftUid, fieldSet);
			if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
				mySalesOrderFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			if (withCFLButton) {
				mySalesOrderDocNumUIDAndLinkedButtonUIDs.Add(fieldSet.LinkedButtonUniqueID, leftUid);
				mySalesOrderDocNumIsOnlyOpen.Add(leftUid, isOnlyOpen);
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSPurchaseOrderFKFieldSet AddPurchaseOrderFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyOpen) {
			// Same three registrations as the sales order variant: fieldset map, doc-number maps
			// and CFL triggers.
			BxPPSPurchaseOrderFKFieldSet fieldSet = new BxPPSPurchaseOrderFKFieldSet(App, box, uid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyOpen);
			myPurchaseOrderFKFieldSets.Add(uid, fieldSet);
			if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
				myPurchaseOrderFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			if (withCFLButton) {
				myPurchaseOrderDocNumUIDAndLinkedButtonUIDs.Add(fieldSet.LinkedButtonUniqueID, uid);
				myPurchaseOrderDocNumIsOnlyOpen.Add(uid, isOnlyOpen);
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSPurchaseOrderFKFieldSet AddPurchaseOrderFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyOpen) {
			BxPPSPurchaseOrderFKFieldSet fieldSet = new BxPPSPurchaseOrderFKFieldSet(App, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyOpen);
			myPurchaseOrderFKFieldSets.Add(leftUid, fieldSet);
			if (!BxCoreUtility.IsEmpty(fieldSet.ChooseFromListButtonUniqueID))
				myPurchaseOrderFKFieldSets.Add(fieldSet.ChooseFromListButtonUniqueID, fieldSet);
			if (withCFLButton) {
				myPurchaseOrderDocNumUIDAndLinkedButtonUIDs.Add(fieldSet.LinkedButtonUniqueID, leftUid);
				myPurchaseOrderDocNumIsOnlyOpen.Add(leftUid, isOnlyOpen);
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSMaCCPriceSchemaFKFieldSet AddMaCCPriceSchemaFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			// Price schema fieldsets are found through the parent's lookup and checked against the
			// full price schema list.
			BxPPSMaCCPriceSchemaFKFieldSet fieldSet = new BxPPSMaCCPriceSchemaFKFieldSet(App, box, uid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSMaCCPriceSchemaFKFieldSet AddMaCCPriceSchemaFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSMaCCPriceSchemaFKFieldSet fieldSet = new BxPPSMaCCPriceSchemaFKFieldSet(App, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSMaCCCostSchemaFKFieldSet AddMaCCCostAmountFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			// Despite the method name, this creates a cost schema fieldset, handled by the cost
			// schema branches above.
			BxPPSMaCCCostSchemaFKFieldSet fieldSet = new BxPPSMaCCCostSchemaFKFieldSet(App, box, uid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSMaCCCostSchemaFKFieldSet AddMaCCCostAmountFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSMaCCCostSchemaFKFieldSet fieldSet = new BxPPSMaCCCostSchemaFKFieldSet(App, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSDateTimeFieldSet AddDateTimeFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			// No dictionary entry and no CFL trigger; none of the handlers above has a date-time
			// branch.
			BxPPSDateTimeFieldSet fieldSet = new BxPPSDateTimeFieldSet(App, box, uid, caption, bindToUDS, isMandatory, withCFLButton);
			return fieldSet;
		}

		public virtual BxPPSDateTimeFieldSet AddDateTimeFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSDateTimeFieldSet fieldSet = new BxPPSDateTimeFieldSet(App, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
			return fieldSet;
		}

		public virtual BxPPSReasonCodeFKFieldSet AddReasonCodeFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSReasonCodeFKFieldSet fieldSet = new BxPPSReasonCodeFKFieldSet(App, box, uid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSReasonCodeFKFieldSet AddReasonCodeFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton) {
			BxPPSReasonCodeFKFieldSet fieldSet = new BxPPSReasonCodeFKFieldSet(App, box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
			if (withCFLButton) {
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItemUniqueID);
				myParent.AddChooseFromListTrigger(fieldSet.DataEntryItemUniqueID);
			}
			return fieldSet;
		}

		public virtual BxPPSSBField AddSBField(BxItemBox box, string caption, string uid, string itemCodeUid, bool withCFL, bool isBig) {
			// The item code UID is recorded before the field exists, so the serial/batch picker
			// can read the item code later.
			mySerialBatchNumberUID.Add(uid, itemCodeUid);
			BxPPSSBField fieldSet = new BxPPSSBField(App, box, caption, uid, withCFL, isBig);
			if (withCFL) {
				// Only the button is registered as a trigger for the data entry item, unlike the
				// fieldset helpers, which also register the data entry item for itself.
				myParent.AddChooseFromListTrigger(fieldSet.ChooseFromListButtonUniqueID, fieldSet.DataEntryItem.UniqueID);
			}
			return fieldSet;
		}
		#endregion

		#region BxPPSDocumentOpenFormPackage Methods
		/// <summary>
		/// opens the corresponding form, i.e. when opened, it will display the given documentNumber
		/// </summary>
		public virtual void OpenDocumentFormByDocNumber(OpenDocumentTypes documentType, int documentNumber) {
			// Stores the number in the PostOffice slot for the target document kind, then
			// activates the menu item by its id, the same order OnItemPressed uses. None, or any
			// value without a case, throws with a localized message.
			switch (documentType) {
				case OpenDocumentTypes.ProductionOrder:
					// The production order and sales order cases set the same PostOffice slots and
					// activate the same menu ids as OnItemPressed.
					App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = documentNumber;
					App.ActivateMenuItem("4369");
					break;
				case OpenDocumentTypes.PurchaseOrder:
					// Purchase orders and the two reserve invoice kinds each have their own
					// PostOffice slot, filled before their menu item is activated.
					App.ServiceManager.PostOffice.PuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened = documentNumber;
					App.ActivateMenuItem("2305");
					break;
				case OpenDocumentTypes.SalesOrder:
					App.ServiceManager.PostOffice.SaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened = documentNumber;
					App.ActivateMenuItem("2050");
					break;
				case OpenDocumentTypes.APReserveInvoice:
					App.ServiceManager.PostOffice.APR_APReserveInvoiceDocNumToDisplayWhenAPROrderFormOpened = documentNumber;
					App.ActivateMenuItem("2314");
					break;
				case OpenDocumentTypes.ARReserveInvoice:
					App.ServiceManager.PostOffice.ARR_ARReserveInvoiceDocNumToDisplayWhenARROrderFormOpened = documentNumber;
					App.ActivateMenuItem("2056");
					break;
				default:
					throw new Exception(L.UnsupportedDocTypeFormat(documentType));
			}
		}
		#endregion

	}
}
