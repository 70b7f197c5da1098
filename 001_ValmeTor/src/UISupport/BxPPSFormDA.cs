/*
 * Acts as a base form that forwards the framework's form events to a shared BxPPSFormCommon helper
 * and gives derived forms ready-made builders for lookup field sets. PreInitialize creates the
 * helper before base initialization runs, and can stop the form from opening depending on module
 * settings. Item-pressed, choose-from-list and validate events reach the helper first and then the
 * base handler. Closing is guarded by a data-loss check that is skipped after a cancel-button
 * press or an Esc key press. Virtual hooks with neutral defaults (empty bodies, null clauses,
 * NULL_Int series) let derived forms steer lookups, and every short Add overload funnels into a
 * full overload that delegates to the helper.
 */
using BxLib;
using SAPbouiCOM;
using ValmeTor.Governor;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.CFL;
using ValmeTor.SRF;
using System.Data;
using BxLibCore;
using BxPPSDataSets.TxDataObjects;
using ValmeTor.TxClasses;
using TxLocalization;
using TxDataSets;
using TxBOImplementations;
using BxPPSBOImplementations;
using BxPPSDALModules;
using ValmeTor.TxCFL;

namespace ValmeTor.UISupport
{
    public partial class BxPPSFormDA : BxFormUI, BxIChooseFromListClient
    {
        public DataRow myCurrentDataRow;
        
        /// <summary>
        /// Set only in the before-action phase of a press on CancelButtonID and cleared by
        /// FormEvent_FormClose when it is consumed. It lets one cancel-driven close skip the
        /// CanGoOnWithDataLoss prompt.
        /// </summary>
        protected bool myIsCancelButtonPressed = false;
        /// <summary>
        /// True from the before-action phase of a close until its after-action phase, so code
        /// running in between can tell that the form is being closed.
        /// </summary>
        protected bool myIsClosingForm = false;

        /// <summary>
        /// Helper that receives the forwarded events and builds the field sets. It is created in
        /// PreInitialize and stays null until then, so members that forward to it must not run
        /// before PreInitialize.
        /// </summary>
        protected BxPPSFormCommon myBxPPSFormCommon;       

        /// <summary>
        /// Passes every argument to the base form unchanged; boxStacks defaults to 1 and the udo
        /// and instanceParam arguments default to null.
        /// </summary>
        public BxPPSFormDA(BxApplication app, BxFormBorderStyle formStyle, string typeID, string caption, int width, int height, int boxStacks = 1, string udo = null, object instanceParam = null)
            : base(app, formStyle, typeID, caption, width, height, boxStacks, udo, instanceParam)
        {}
        /// <summary>
        /// Same as the constructor above, except the border style is fixed to fbsResizable and
        /// boxStacks has no default, so callers must give it.
        /// </summary>
        public BxPPSFormDA(BxApplication app, string typeID, string caption, int width, int height, int boxStacks, string udo = null, object instanceParam = null)
            : base(app, BxFormBorderStyle.fbsResizable, typeID, caption, width, height, boxStacks, udo, instanceParam)
        {}
        /// <summary>
        /// Builds the wrapper around an existing SAPbouiCOM Form instead of creating a new one from
        /// size and caption.
        /// </summary>
        public BxPPSFormDA(BxApplication app, Form frm, object instanceParam)
            : base(app, frm, instanceParam)
        {}       

        /// <summary>
        /// Runs the helper setup and base initialization, then may ask the base to abandon opening
        /// the form.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            // The helper is built before base.PreInitialize so that any overridden member the base
            // calls during initialization already finds a non-null myBxPPSFormCommon. App here is
            // the ValmeTor-typed property declared below.
            myBxPPSFormCommon = new BxPPSFormCommon(App, this);

            base.PreInitialize(instanceParam);

            // The error is raised only when ModuleSettings.ProductionBaseEnabled is false and
            // IsFormAllowedForNonProductionBaseAddons returns true. With the default false from
            // that property the block never runs, so a derived form has to override the property
            // for this check to apply.
            if (!(ModuleSettings.ProductionBaseEnabled) && (IsFormAllowedForNonProductionBaseAddons))
            {
                App.ShowErrorText(BxPPSLocalization.L.ThisFormIsOnlyAvailableInBXCore);
                // The open is not stopped here by an exception or a return; the inherited
                // myCancelFormOpenAfterPreInitialize flag is raised after the error text is shown.
                myCancelFormOpenAfterPreInitialize = true;
            }
        }

        /// <summary>
        /// Derived forms override this to supply their caption. The default is the localized
        /// NoFormCaptionDefined text.
        /// </summary>
        public virtual string FormCaption
        {
            get
            {
                return BxPPSLocalization.L.NoFormCaptionDefined;
            }
        }

        /// <summary>
        /// Read by PreInitialize together with ModuleSettings.ProductionBaseEnabled. The default
        /// false keeps that check from cancelling the form open.
        /// </summary>
        public virtual bool IsFormAllowedForNonProductionBaseAddons
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// This hides the base App with the production-specific type. The cast assumes the form was
        /// created with a ValmeTor application object.
        /// </summary>
        public new ValmeTor App
        {
            get
            {
                // This is a direct cast, so if base.App holds some other type every access throws
                // InvalidCastException instead of yielding null. Code that holds the form as a
                // BxFormUI reaches the base App, not this one, because the property is hidden with
                // new rather than overridden.
                return (ValmeTor)base.App;
            }
        }

        /// <summary>
        /// Gives callers the same helper instance the event handlers use. It returns null before
        /// PreInitialize.
        /// </summary>
        public BxPPSFormCommon Common
        {
            get
            {
                return myBxPPSFormCommon;
            }
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // The flag is recorded in the before-action phase only, so a later FormEvent_FormClose
            // in the same interaction can see that the close came from the cancel button.
            if (eventData.BeforeAction && eventData.ItemUID == CancelButtonID)
                myIsCancelButtonPressed = true;

            // The helper sees the press before the base handler. A change the helper makes to
            // bubbleEvent is therefore already in place when base.ItemEvent_ItemPressed runs.
            myBxPPSFormCommon.OnItemPressed(eventData, bubbleEvent);
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Same order as for item presses: helper first, then the base handler, each with the
            // same bubbleEvent.
            myBxPPSFormCommon.OnChooseFromList(eventData, bubbleEvent);
            base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
        }

        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Validation goes to the helper before the base, so the helper's checks run ahead of
            // the base's own handling.
            myBxPPSFormCommon.OnValidate(eventData, bubbleEvent);
            base.ItemEvent_Validate(eventData, bubbleEvent);
        }

        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Before-action decides whether the close may go ahead. After-action only clears
            // myIsClosingForm.
            if (eventData.BeforeAction)
            {
                myIsClosingForm = true;
                // Cancel-button case: the flag is consumed here, so only this one close skips the
                // prompt. For example, cancel pressed gives flag true, then close, flag false and
                // no prompt; a later close through any other route prompts again unless Esc was
                // pressed.
                if (myIsCancelButtonPressed)
                    myIsCancelButtonPressed = false;
                else
                    if (!myIsEscKeyPressed)
                        if (!CanGoOnWithDataLoss())
                        {
                            // Vetoing through bubbleEvent and returning at once means
                            // base.FormEvent_FormClose is not called for a refused close.
                            bubbleEvent.Value = false;
                            return;
                        }
                    
            }
            else
            {
                // Reached in the after-action phase, once the close has gone through.
                myIsClosingForm = false;
            }

            // Reached for an allowed before-action close and for every after-action close.
            base.FormEvent_FormClose(eventData, bubbleEvent);
        }

        /// <summary>
        /// Decides whether the choose-from-list popup should open for editTextUID, through the ref
        /// doCFLPopupForm.
        /// </summary>
        public override void OnChooseFromListBeingTriggered(string editTextUID, bool triggeredByEditText, bool tabPressedBefore, bool controlPressedWithTab, ref string currentText, ref bool doCFLPopupForm)
        {
            // While the inherited myUpdatingInProgress flag is set the popup is suppressed and the
            // helper is not asked at all, so programmatic updates of a field do not open lookups.
            if (myUpdatingInProgress)
                doCFLPopupForm = false;
            else
            {
                myBxPPSFormCommon.OnChooseFromListBeingTriggered(editTextUID, triggeredByEditText, tabPressedBefore, controlPressedWithTab, ref currentText, ref doCFLPopupForm);
            }
            
            // The base handler always runs last and receives currentText and doCFLPopupForm as the
            // helper, or the updating check, left them.
            base.OnChooseFromListBeingTriggered(editTextUID, triggeredByEditText, tabPressedBefore, controlPressedWithTab, ref currentText, ref doCFLPopupForm);
        }

        public override void OnChooseFromListFormRequested(string editTextUID, bool triggeredByEditText, string currentText)
        {
            // Helper first, then base, with the same editTextUID, trigger flag and current text.
            myBxPPSFormCommon.OnChooseFromListFormRequested(editTextUID, triggeredByEditText, currentText);
            base.OnChooseFromListFormRequested(editTextUID, triggeredByEditText, currentText);
        }

        /// <summary>
        /// Declared virtual rather than override, so there is no base call to chain. Picked rows in
        /// result and their context go only to the helper unless a derived form overrides this.
        /// </summary>
        public virtual void OnCFLElementsPicked(System.Data.DataTable result, BxCFLContextBase context)
        {
            myBxPPSFormCommon.OnCFLElementsPicked(result, context);
        }

        /// <summary>
        /// Like the other On...Erased and On...Changed hooks below, the body is empty, so a derived
        /// form sees these notifications only by overriding them.
        /// </summary>
        public virtual void OnProdOrderDocNumErased(string uid)
        {

        }

        public virtual void OnProdOrderDocNumChanged(string uid, BxPPSDataObjectSet.ProductionOrdersObjectRow po)
        {            
        }

        /// <summary>
        /// Note the argument order: onlyReleased comes before chooseFromListButton here, whereas
        /// the AddProdOrderFKFieldSet overloads put withCFLButton before isOnlyReleased.
        /// </summary>
        public virtual BxLabeledItem AddProdOrderDocNumLabeledItem(BxItemBox box, string caption, string uid, bool onlyReleased, bool chooseFromListButton)
        {
            return myBxPPSFormCommon.AddProdOrderDocNumLabeledItem(box, caption, uid, onlyReleased, chooseFromListButton);
        }

        public virtual void OnSalesOrderDocNumErased(string uid)
        {

        }

        public virtual void OnSalesOrderDocNumChanged(string uid, BxPPSDataSet.SalesOrdersRow so)
        {
        }

        public virtual void OnPurchOrderDocNumErased(string uid)
        {

        }

        public virtual void OnPurchOrderDocNumChanged(string uid, BxPPSDataSet.PurchaseOrdersRow puo)
        {
        }

        /// <summary>
        /// Returns null unless a derived form overrides it to supply a supplier value for the
        /// lookup behind editTextUID.
        /// </summary>
        public virtual string SupplierForQueryWhenPurchOrderDocNumChooseFromListFormRequested(string editTextUID)
        {
            return null;
        }

        /// <summary>
        /// The three Series hooks return the BxCoreUtility.NULL_Int marker rather than a real
        /// series number unless a derived form overrides them for a given editTextUID.
        /// </summary>
        public virtual int SeriesForQueryWhenPurchOrderDocNumChooseFromListFormRequested(string editTextUID)
        {
            return BxCoreUtility.NULL_Int;
        }

        public virtual int SeriesForQueryWhenSalesOrderDocNumChooseFromListFormRequested(string editTextUID)
        {
            return BxCoreUtility.NULL_Int;
        }

        public virtual int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID)
        {
            return BxCoreUtility.NULL_Int;
        }
        
        /// <summary>
        /// Like every ...GetWhereClauseForCFL hook below, this returns null unless overridden. A
        /// derived form supplies a clause string per editTextUID to shape the matching lookup.
        /// </summary>
        public virtual string ItemGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        /// <summary>
        /// Called with the field set whose value changed and the resolved ItemsRow. Empty here, so
        /// only overriding forms react.
        /// </summary>
        public virtual void OnItemFKFieldSetValueChanged(BxPPSItemFKFieldSet fkFieldSet, BxPPSDataSet.ItemsRow item)
        {           
        }

        public virtual void OnItemFKFieldSetValueErased(BxPPSItemFKFieldSet fkFieldSet)
        {
        }

        public virtual string EmployeeGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual void OnEmployeeFKFieldSetValueChanged(BxPPSEmployeeFKFieldSet fkFieldSet, BxPPSDataSet.EmployeesRow item)
        {
        }

        public virtual void OnEmployeeFKFieldSetValueErased(BxPPSEmployeeFKFieldSet fkFieldSet)
        {
        }

        public virtual string BusinessPartnerGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual void OnBusinessPartnerFKFieldSetValueChanged(BxPPSBusinessPartnerFKFieldSet fkFieldSet, BxPPSDataSet.BusinessPartnersRow bp)
        {
        }

        public virtual void OnBusinessPartnerFKFieldSetValueErased(BxPPSBusinessPartnerFKFieldSet fkFieldSet)
        {
        }

        public virtual string WorkCenterGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual string ResourceGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual string WorkCenterFeatureGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual string ResourceFeatureGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual string ProdOrderGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual string SalesOrderGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual string PurchaseOrderGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual string ProfitCenterGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual string ReasonCodesGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        public virtual string BinLocationGetWhereClauseForCFL(string editTextUID)
        {
            return null;
        }

        /// <summary>
        /// No short overload exists here, so this method is the only place to change how shift plan
        /// items are added; it forwards every argument to the helper.
        /// </summary>
        public virtual BxLabeledItem AddShiftPlanLabeledItem(BxItemBox box, string caption, string uid, bool chooseFromListButton)
        {
            return myBxPPSFormCommon.AddShiftPlanLabeledItem(box, caption, uid, chooseFromListButton);
        }

        /// <summary>
        /// Forwards the map string to the helper unchanged along with the other arguments.
        /// </summary>
        public virtual BxLabeledItem AddBinLocationLabeledItem(BxItemBox box, string caption, string uid, string map, bool chooseFromListButton)
        {
            return myBxPPSFormCommon.AddBinLocationLabeledItem(box, caption, uid, map, chooseFromListButton);
        }               

        /// <summary>
        /// Short form: fills in withCFLButton = true and calls the full virtual overload on this,
        /// so overriding the full overload also changes every short call. For example,
        /// AddItemFKFieldSet(box, "u", "c") becomes the full call with bindToUDS true, isMandatory
        /// false, withCFLButton true and isOperation false.
        /// </summary>
        public virtual BxPPSItemFKFieldSet AddItemFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS = true, bool isMandatory = false, bool isOperation = false)
        {
            // The six-bool-free call AddItemFKFieldSet(box, "u", "c", true, false, true) binds
            // here with isOperation true. Adding a seventh bool switches to the full overload,
            // where that sixth bool becomes withCFLButton instead.
            return AddItemFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true, isOperation);
        }

        /// <summary>
        /// Two-id variant: leftUid and rightUid replace the single uid, and the call goes to the
        /// full two-id overload with withCFLButton true.
        /// </summary>
        public virtual BxPPSItemFKFieldSet AddItemFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool isOperation = false)
        {
            return AddItemFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true, isOperation);
        }

        public virtual BxPPSItemFKFieldSet AddItemFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOperation)
        {
            // Full overload: the only place these item arguments reach the helper, so changes here
            // affect both the short and the full call paths.
            return myBxPPSFormCommon.AddItemFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton, isOperation);
        }

        public virtual BxPPSItemFKFieldSet AddItemFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOperation)
        {
            return myBxPPSFormCommon.AddItemFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton, isOperation);
        }

        /// <summary>
        /// isMandatory has a default only in this single-uid short form; the two-id short form
        /// below requires it.
        /// </summary>
        public virtual BxPPSEmployeeFKFieldSet AddEmployeeFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory = false)
        {
            return AddEmployeeFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSEmployeeFKFieldSet AddEmployeeFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddEmployeeFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSEmployeeFKFieldSet AddEmployeeFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            // Both employee short forms end here or in the two-id full overload, which pass
            // everything on to the helper.
            return myBxPPSFormCommon.AddEmployeeFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSEmployeeFKFieldSet AddEmployeeFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddEmployeeFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        /// <summary>
        /// The card type goes last in every business partner overload and is passed through to the
        /// helper unchanged in each path.
        /// </summary>
        public virtual BxPPSBusinessPartnerFKFieldSet AddBusinessPartnerFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, BxPPSDataSet.VVCardTypesEnum cardType)
        {
            return AddBusinessPartnerFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true, cardType);
        }

        public virtual BxPPSBusinessPartnerFKFieldSet AddBusinessPartnerFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, BxPPSDataSet.VVCardTypesEnum cardType)
        {
            return AddBusinessPartnerFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true, cardType);
        }

        public virtual BxPPSBusinessPartnerFKFieldSet AddBusinessPartnerFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, BxPPSDataSet.VVCardTypesEnum cardType)
        {
            return myBxPPSFormCommon.AddBusinessPartnerFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton, cardType);
        }

        public virtual BxPPSBusinessPartnerFKFieldSet AddBusinessPartnerFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, BxPPSDataSet.VVCardTypesEnum cardType)
        {
            return myBxPPSFormCommon.AddBusinessPartnerFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton, cardType);
        }

        public virtual BxPPSWorkCenterFKFieldSet AddWorkCenterFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddWorkCenterFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSWorkCenterFKFieldSet AddWorkCenterFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddWorkCenterFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSWorkCenterFKFieldSet AddWorkCenterFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddWorkCenterFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSWorkCenterFKFieldSet AddWorkCenterFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddWorkCenterFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        /// <summary>
        /// resourceTypeItem is passed through untouched to the helper in all four resource
        /// overloads, and again the short forms add withCFLButton = true.
        /// </summary>
        public virtual BxPPSResourceFKFieldSet AddResourceFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddResourceFKFieldSet(box, resourceTypeItem, uid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSResourceFKFieldSet AddResourceFKFieldSet(BxItemBox box,  BxUIComponent resourceTypeItem, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddResourceFKFieldSet(box, resourceTypeItem, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSResourceFKFieldSet AddResourceFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddResourceFKFieldSet(box, resourceTypeItem, uid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSResourceFKFieldSet AddResourceFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddResourceFKFieldSet(box, resourceTypeItem, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSWorkCenterFeatureFKFieldSet AddWorkCenterFeatureFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddWorkCenterFeatureFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSWorkCenterFeatureFKFieldSet AddWorkCenterFeatureFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddWorkCenterFeatureFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSWorkCenterFeatureFKFieldSet AddWorkCenterFeatureFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddWorkCenterFeatureFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSWorkCenterFeatureFKFieldSet AddWorkCenterFeatureFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddWorkCenterFeatureFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSResourceFeatureFKFieldSet AddResourceFeatureFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddResourceFeatureFKFieldSet(box, resourceTypeItem, uid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSResourceFeatureFKFieldSet AddResourceFeatureFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddResourceFeatureFKFieldSet(box, resourceTypeItem, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSResourceFeatureFKFieldSet AddResourceFeatureFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddResourceFeatureFKFieldSet(box, resourceTypeItem, uid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSResourceFeatureFKFieldSet AddResourceFeatureFKFieldSet(BxItemBox box, BxUIComponent resourceTypeItem, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddResourceFeatureFKFieldSet(box, resourceTypeItem, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        /// <summary>
        /// Positional trap: in this six-argument form the last bool is isOnlyReleased, while in the
        /// seven-argument form the sixth bool is withCFLButton. For example, (box, "u", "c", true,
        /// false, true) gives released-only with a CFL button, whereas (box, "u", "c", true, false,
        /// true, false) gives a CFL button and all orders.
        /// </summary>
        public virtual BxPPSProdOrderFKFieldSet AddProdOrderFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool isOnlyReleased)
        {
            return AddProdOrderFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true, isOnlyReleased);
        }

        public virtual BxPPSProdOrderFKFieldSet AddProdOrderFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool isOnlyReleased)
        {
            return AddProdOrderFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true, isOnlyReleased);
        }

        public virtual BxPPSProdOrderFKFieldSet AddProdOrderFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyReleased)
        {
            return myBxPPSFormCommon.AddProdOrderFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyReleased);
        }

        public virtual BxPPSProdOrderFKFieldSet AddProdOrderFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyReleased)
        {
            return myBxPPSFormCommon.AddProdOrderFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyReleased);
        }

        /// <summary>
        /// Same shape as the production order overloads, with isOnlyOpen last. In the
        /// seven-argument form the sixth bool is withCFLButton, not isOnlyOpen.
        /// </summary>
        public virtual BxPPSSalesOrderFKFieldSet AddSalesOrderFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool isOnlyOpen)
        {
            return AddSalesOrderFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true, isOnlyOpen);
        }

        public virtual BxPPSSalesOrderFKFieldSet AddSalesOrderFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool isOnlyOpen)
        {
            return AddSalesOrderFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true, isOnlyOpen);
        }

        public virtual BxPPSSalesOrderFKFieldSet AddSalesOrderFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyOpen)
        {
            return myBxPPSFormCommon.AddSalesOrderFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyOpen);
        }

        public virtual BxPPSSalesOrderFKFieldSet AddSalesOrderFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyOpen)
        {
            return myBxPPSFormCommon.AddSalesOrderFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyOpen);
        }

        /// <summary>
        /// Mirrors the sales order overloads: isOnlyOpen last, and withCFLButton defaults to true
        /// in the short forms.
        /// </summary>
        public virtual BxPPSPurchaseOrderFKFieldSet AddPurchaseOrderFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool isOnlyOpen)
        {
            return AddPurchaseOrderFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true, isOnlyOpen);
        }

        public virtual BxPPSPurchaseOrderFKFieldSet AddPurchaseOrderFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool isOnlyOpen)
        {
            return AddPurchaseOrderFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true, isOnlyOpen);
        }

        public virtual BxPPSPurchaseOrderFKFieldSet AddPurchaseOrderFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyOpen)
        {
            return myBxPPSFormCommon.AddPurchaseOrderFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyOpen);
        }

        public virtual BxPPSPurchaseOrderFKFieldSet AddPurchaseOrderFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton, bool isOnlyOpen)
        {
            return myBxPPSFormCommon.AddPurchaseOrderFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyOpen);
        }

        /// <summary>
        /// The date-time field set also takes withCFLButton, and the short forms set it to true
        /// just as the lookup field sets do.
        /// </summary>
        public virtual BxPPSDateTimeFieldSet AddDateTimeFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddDateTimeFieldSet(box, uid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSDateTimeFieldSet AddDateTimeFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddDateTimeFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSDateTimeFieldSet AddDateTimeFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddDateTimeFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSDateTimeFieldSet AddDateTimeFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddDateTimeFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        /// <summary>
        /// Short forms default withCFLButton to true and route through the virtual full overloads,
        /// which hand everything to the helper.
        /// </summary>
        public virtual BxPPSReasonCodeFKFieldSet AddReasonCodeFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddReasonCodeFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSReasonCodeFKFieldSet AddReasonCodeFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddReasonCodeFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSReasonCodeFKFieldSet AddReasonCodeFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddReasonCodeFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSReasonCodeFKFieldSet AddReasonCodeFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddReasonCodeFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        /// <summary>
        /// Same pattern: the short forms fill in withCFLButton = true, and the full forms delegate
        /// to the helper.
        /// </summary>
        public virtual BxPPSProfitCenterFKFieldSet AddProfitCenterFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddProfitCenterFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSProfitCenterFKFieldSet AddProfitCenterFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddProfitCenterFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSProfitCenterFKFieldSet AddProfitCenterFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddProfitCenterFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSProfitCenterFKFieldSet AddProfitCenterFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddProfitCenterFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        /// <summary>
        /// The method name and its return type differ in wording (CostAmount and CostSchema); both
        /// forwarding paths keep the helper's matching AddMaCCCostAmountFKFieldSet name.
        /// </summary>
        public virtual BxPPSMaCCCostSchemaFKFieldSet AddMaCCCostAmountFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddMaCCCostAmountFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSMaCCCostSchemaFKFieldSet AddMaCCCostAmountFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddMaCCCostAmountFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSMaCCCostSchemaFKFieldSet AddMaCCCostAmountFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddMaCCCostAmountFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSMaCCCostSchemaFKFieldSet AddMaCCCostAmountFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddMaCCCostAmountFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        /// <summary>
        /// The last overload family follows the same rule: short forms call the full virtual
        /// overload with withCFLButton true, and the full forms call the helper.
        /// </summary>
        public virtual BxPPSMaCCPriceSchemaFKFieldSet AddMaCCPriceSchemaFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddMaCCPriceSchemaFKFieldSet(box, uid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSMaCCPriceSchemaFKFieldSet AddMaCCPriceSchemaFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory)
        {
            return AddMaCCPriceSchemaFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, true);
        }

        public virtual BxPPSMaCCPriceSchemaFKFieldSet AddMaCCPriceSchemaFKFieldSet(BxItemBox box, string uid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddMaCCPriceSchemaFKFieldSet(box, uid, caption, bindToUDS, isMandatory, withCFLButton);
        }

        public virtual BxPPSMaCCPriceSchemaFKFieldSet AddMaCCPriceSchemaFKFieldSet(BxItemBox box, string leftUid, string rightUid, string caption, bool bindToUDS, bool isMandatory, bool withCFLButton)
        {
            return myBxPPSFormCommon.AddMaCCPriceSchemaFKFieldSet(box, leftUid, rightUid, caption, bindToUDS, isMandatory, withCFLButton);
        }
    }
}
