/*
 * Extends the item master data form with production add-on behaviour: extra right-click entries
 * that open related forms, checks that can cancel add, update, remove and duplicate, and follow-up
 * work once those actions finish. Most data actions run in two phases. The before-action phase
 * reads form values into fields, and the after-action phase consumes those fields and then clears
 * them. Duplication is spread over three handlers. MenuEvent_Duplicate captures the source item or
 * operation, OnAddButtonPressed records the new code and flags, and FormDataEvent_Add copies the
 * operation or offers to copy the bill of materials. LoadExtendedData sets the loaded item code
 * and the operation flag that the update checks and menu building rely on.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;

using SAPbouiCOM;
using BxLibCore;
using ValmeTor;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework;
using BxPPSDataSets.DataObjects;
using BxLib;
using BxPPSDataSets;
#endregion

namespace ValmeTor.BxPPSForms
{
	/// <summary>
    /// This is the form class for Item Master Data. 
	/// </summary>
    public class SBOFrm_ItemMasterData : BxPPSSBOFormDA
	{
		/// <summary>
		/// The form type code of this form.
		/// </summary>
		public const string FORM_TYPE_CODE = "150";

        private const int WIDTH_INCREMENT = 150;
        private const int CLIENT_WIDTH_DIFFERENCE = 8;
        private const int CLIENT_HEIGHT_DIFFERENCE = 34;
        private const int CLIENT_WIDTH_ORIGINAL = 567;
        private const int CLIENT_HEIGHT_ORIGINAL = 418;

        /// <summary>
        /// Specifies the UID for the BxPPS folder which is on addon BOM [...] items.
        /// </summary>
        public const string UID_BxPPSFOLDER = "BPFDR";

        /// <summary>
        /// Specifies the UID for the ItemCode from where we should take the ItemCode when we want to duplicate a BoM.
        /// </summary>
        protected const string UID_ItemNumber = "5";

		/// <summary>
		/// Specifies the UID for the Item Name/Description TextBox Item.
		/// </summary>
		protected const string UID_ItemDescription = "7";


        /// <summary>
        /// UID for the inventory UoM.
        /// </summary>
        protected const string UID_InventoryUoM = "251";

        /// <summary>
        /// UID for the purchase UoM.
        /// </summary>
        protected const string UID_PurchaseUoM = "20";

        /// <summary>
        /// UID for the purchase pack UoM.
        /// </summary>
        protected const string UID_PurchasePackUoM = "151";

        /// <summary>
        /// UID for the sales UoM.
        /// </summary>
        protected const string UID_SalesUoM = "55";

        /// <summary>
        /// UID for the sales pack UoM.
        /// </summary>
        protected const string UID_SalesPackUoM = "155";

        /// <summary>
        /// UID for the additional identifier.
        /// </summary>
        protected const string UID_AdditionalIdentifier = "186";

        /// <summary>
        /// UID for the lead time.
        /// </summary>
        protected const string UID_LeadTime = "123";

        /// <summary>
        /// UID for the days static text.
        /// </summary>
        protected const string UID_DaysStaticText = "124";

        /// <summary>
        /// UID for the item group text box.
        /// </summary>
        protected const string UID_ItemGroup = "39";

        /// <summary>
        /// UID for the issue method static text.
        /// </summary>
        protected const string UID_IssueMethodText = "174";

        /// <summary>
        /// UID for the issue method combo box.
        /// </summary>
        protected const string UID_IssueMethodComboBox = "249";

        /// <summary>
		/// Specifies the UID for the Cancel Button Item.
		/// </summary>
		protected const string UID_CancelButton = "2";

        /// <summary>
        /// UID for the phantom item checkbox
        /// </summary>
        protected const string UID_PhantomItem = "172";

        /// <summary>
        /// UID for the lead time static text
        /// </summary>
        protected const string UID_LeadTimeStaticText = "93";

        /// <summary>
        /// UID for the procurement method
        /// </summary>
        protected const string UID_ProcurementMethod = "49";

        /// <summary>
        /// UID for the series combobox
        /// </summary>
        protected const string UID_ItemSeries = "1320002059";

        /// <summary>
        /// Valid value for the series auto
        /// </summary>
        protected const string VV_ItemSeries_Auto = "70";


        /// <summary>
        /// Standard right click menu item UID for opening the material account grid.
        /// </summary>
        protected const string MNU_MatAccGraph = "BXPPSMAccGr";

        /// <summary>
        /// Standard right click menu item UID for opening the material account.
        /// </summary>
        protected const string MNU_MaterialAccount = "BXPPSMatAcc";

        /// <summary>
        /// Standard right click menu item UID for opening the operation record.
        /// </summary>
        protected const string MNU_OperationMenu = "BXPPSOMfOpPup";

        /// <summary>
        /// Standard right click menu item UID for opening the list of calculated bill of materials.
        /// </summary>
        protected const string MNU_ListOfCalculatedBoMs = "BXPPLOCBOM";

        /// <summary>
        /// Standard right click menu item UID for opening the recipe editor.
        /// </summary>
        protected const string MNU_Recipe = "BXPREC";

        
        /// <summary>
        /// UID for the production uom static text.
        /// </summary>
        protected const string UID_ProductionUoMStaticText = "sttPUoM";

        /// <summary>
        /// UID for the lead time type static text.
        /// </summary>
        protected const string UID_LeadTimeTypeStaticText = "sttLTTy";


        /// <summary>
        /// UID for the slot days static text.
        /// </summary>
        protected const string UID_SlotDaysStaticText = "sttSlDy";

        /// <summary>
        /// UID for the slot days max static text.
        /// </summary>
        protected const string UID_SlotDaysMaxStaticText = "sttSlDm";

        /// <summary>
        /// UID for the slot quantity min static text.
        /// </summary>
        protected const string UID_SlotQtyMinStaticText = "sttSlQm";

        /// <summary>
        /// UID for the slot quantity max static text.
        /// </summary>
        protected const string UID_SlotQtyMaxStaticText = "sttSlQa";

        /// <summary>
        /// UID for the slot period days static text.
        /// </summary>
        protected const string UID_SlotPeriodDaysStaticText = "sttSlPD";

        /// <summary>
        /// UID for the slot period quantity static text.
        /// </summary>
        protected const string UID_SlotPeriodQuantityStaticText = "sttSlPQ";

        /// <summary>
        /// UID for the items per prod unit static text.
        /// </summary>
        protected const string UID_ItemsPerProdUnitStaticText = "sttIPPr";


        /// <summary>
        /// UID for the inventory item
        /// </summary>
        protected const string UID_InventoryItem = "14";
        /// <summary>
        /// Sap standard right click menu item UID for opening the cost product trees form
        /// </summary>
        protected const string UID_CostProductTrees = "BXPCPTRS";


        /// <summary>
        /// Holds the item code as it has been loaded. Needed for the check of the value of the item code after the actual loading.
        /// </summary>
        protected string myItemCodeLoaded;


        /// <summary>
        /// Hold the pane level of the BxPPS Folder that was initially on the item master data form.
        /// </summary>
        protected int myBxPPSFolderPaneLevel;

        /// <summary>
        /// The active subfolder pane for the BxPPS folder
        /// </summary>
        protected int myBxPPSActiveSubFolderPaneLevel = -1;

        /// <summary>
        /// Holds the panel position and width computed by InitializeComponentResize, so the values
        /// can be reused after switching away from this form.
        /// </summary>
        protected class FormLayoutData
        {
            public int myTop;
            public int myLeft;
            public int myWidth;
        }

        /// <summary>
        /// Created once with the form, so it is never null; its fields stay zero until
        /// InitializeComponentResize runs.
        /// </summary>
        protected FormLayoutData myLayoutData = new FormLayoutData();

        protected string myBxPPSFolderID;

        protected SAPbouiCOM.Item myItemGroup;
        /// <summary>
        /// Item code passed as the instance parameter; if it is not null, OnLoadCompleted types it
        /// into the item number field and presses OK.
        /// </summary>
        protected string myItemToFind;

        /// <summary>
        /// Item code being saved. It is set in the before-action phase of FormDataEvent_Update and
        /// set back to null at the end of its after-action phase.
        /// </summary>
        protected string myItemCodeBeingUpdated;
        /// <summary>
        /// True when the form's procurement method equals the Make valid value at the moment the
        /// update starts.
        /// </summary>
        protected bool myIsMakeItem;
        /// <summary>
        /// Procurement-is-Make flag as stored in the database before the update; null when the item
        /// was not found, which suppresses the follow-up image changes.
        /// </summary>
        protected bool? myIsMakeItemDB = null;

        /// <summary>
        /// Single-row copy of the source operation's record, built after a duplicate of an
        /// operation item and consumed and cleared by FormDataEvent_Add after a successful add.
        /// </summary>
        protected BxPPSDataSet.ManufacturingOperationDataTable myOperationToDuplicate;
        /// <summary>
        /// Code and description typed for the new item, read when Add is pressed and used once the
        /// add has succeeded to rename the duplicated operation or to name the bill of materials
        /// target.
        /// </summary>
        protected string myItemCodeBeingAdded;
        protected string myDescriptionBeingAdded;

        /// <summary>
        /// Source product for a possible bill of materials copy; it is set during duplication and
        /// is not cleared by the add handler.
        /// </summary>
        protected string myProductCodeToDuplicate;

        /// <summary>
        /// Set when the typed code already existed before Add, so a failed or repeated add never
        /// offers a bill of materials copy; reset after every add attempt.
        /// </summary>
        protected bool myItemWasAlreadyExistingBeforeAdd = false;        
        /// <summary>
        /// Checkbox states read when Add is pressed; a bill of materials copy is offered only if
        /// either of them is true.
        /// </summary>
        private bool myIsInventoryItem;
        private bool myIsPhantomItem;
        /// <summary>
        /// Distinct parent product codes whose trees need repair after the phantom flag of a
        /// component changes; filled before the update and emptied after it.
        /// </summary>
        private List<string> myProductCodesToRepair = new List<string>();

        /// <summary>
		/// Default constructor.
		/// </summary>
        public SBOFrm_ItemMasterData(BxApplication app, Form form, string itemToFind)
            : base(app, form, itemToFind)
        {
            // The test data source is created only outside edit mode; the cancel-button handler
            // later reads a menu UID from it.
            if (SBOForm.Mode != SAPbouiCOM.BoFormMode.fm_EDIT_MODE)
            {
                CreateTestDataSourceIfNotExists();
            }
        }

        protected override void PreInitialize(object instanceParam)
        {
            // Direct cast: a non-string parameter throws InvalidCastException, while null is
            // accepted and simply disables the automatic search.
            myItemToFind = (string)instanceParam;

            // The item role column is listed before base initialisation runs, so it is among the
            // fields disabled on the user-defined-fields form.
            myUIDsToDisableInUDFForm.Add(BxPPSDataSet.Me.Items.ItemRoleColumn.ColumnName);

            base.PreInitialize(instanceParam);
        }


        protected override void AddValidValuesToUDFFormCategories(ComboBox categoriesComboBox)
        {
            // Base categories are added first; the add-on category is appended after them.
            base.AddValidValuesToUDFFormCategories(categoriesComboBox);

            try {

                // Looks up the category code for the name BXPPS on form type 150; any exception
                // here or in the Add call below is swallowed, leaving only the base categories.
                int uidCategoryCodeID = App.BLLModulesManager.GetMasterDataBLLModule().
                    UDFCategoryGetCodeIDForNameIDAndFormID(App.DBConnectionParams, "BXPPS", BxCoreUtility.IntParse(FORM_TYPE_CODE));
                
                categoriesComboBox.ValidValues.Add(BxCoreUtility.IntToString(uidCategoryCodeID), "BXPPS");
            } catch (Exception) { }

            // Runs whether or not the add-on category could be added.
            UDFForm.Refresh();       
        }

        #region BxPPS Methods

        /// <summary>
        /// Called when the Material account Button is pressed
        /// </summary>        
        public void OnMaterialAccountButtonPressed()
        {
            // Checks run in order and only the first failing one is reported: the form mode must
            // be OK or view, the item role must be Material, and the item must be an inventory
            // item.
            if (FormMode != BxFormMode.fmOk && FormMode != BxFormMode.fmView)
            {
                App.ShowErrorText(BxPPSLocalization.L.CanOnlyVisualizeInOKOrViewMode);
            }
            else if (!IsMaterial)
            {
                App.ShowErrorText(BxPPSLocalization.L.CannotShowMaterialAccountForOperations);
            }
            else if(!IsInventoryItem)
            {
                App.ShowErrorText(BxPPSLocalization.L.CannotShowMaterialAccountForNoninventoryItems);
            }
            else
                ServiceManager.UIFactory.NewFrm_MaterialAccount(ItemCodeDBDS, App.GetDateTimeNow(), false, -1, null);
        }

        /// <summary>
        /// Called when the Visualization Button is pressed
        /// </summary>
        public void OnVisualizeButtonPressed()
        {
            // Same gating as the material account button: the mode must be OK or view, the item
            // must be a material, and it must be an inventory item.
            if (FormMode != BxFormMode.fmOk && FormMode != BxFormMode.fmOk && FormMode != BxFormMode.fmView)
            {
                App.ShowErrorText(BxPPSLocalization.L.CanOnlyVisualizeInOKOrViewMode);
            }
            else if (!IsMaterial)
            {
                App.ShowErrorText(BxPPSLocalization.L.CannotVisualizeOperations);
            }
            else if (!IsInventoryItem)
            {
                App.ShowErrorText(BxPPSLocalization.L.CannotVisualizeNoninventoryItems);
            }
            else
                ServiceManager.UIFactory.NewFrm_MaterialAccountVisualizer(ItemCodeDBDS, App.GetDateTimeNow());
        }
        #endregion

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Base handling runs first, and any cancellation it sets stops all further handling
            // here.
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);

            if (bubbleEvent.Value)
            {
                if (eventData.BeforeAction)
                {
                    if (eventData.ItemUID == CancelButtonID)                    
                    {
                        // A non-empty value is one of the right-click menu UIDs. The cancel press
                        // is then swallowed (bubble set to false) and rerouted to the matching
                        // handler; any other value only suppresses the cancel.
                        string frmType = GetTestDataSourceValueAndClear();

                        if (!BxUIComponentBase.IsEmpty(frmType))
                        {
                            bubbleEvent.Value = false;

                            if (frmType == MNU_OperationMenu)
                                OnOpenManufacturingOperationFormButtonPressed();
                            else if (frmType == MNU_MaterialAccount)
                                OnMaterialAccountButtonPressed();
                            else if (frmType == MNU_MatAccGraph)
                                OnVisualizeButtonPressed();
                        }
                    }
                    else if (eventData.ItemUID == OKButtonID && (FormMode == BxFormMode.fmAdd || FormMode == BxFormMode.fmUpdate))
                    {
                        // Only OK presses in add or update mode are validated; a failed check
                        // cancels the save through the bubble flag.
                        ValidateItemMasterData(bubbleEvent);
                    }
                }
            }
        }

        protected void ValidateItemMasterData(BxBubbleEvent bubbleEvent)
        {            
            bool changesNeedToBeRedone;
            string changesNeedToBeRedoneProperty;


            // Opens the user-defined-fields data for all categories so the schema fields can be
            // read. The two out values record what must be undone and are handed back to
            // RestoreUDFFormState at the end.
            OpenUDFFormAllCategories(out changesNeedToBeRedone, out changesNeedToBeRedoneProperty);

            string priceSchema = GetFieldValueFromUDFForm(BxCoreUtility.DBTableName(BxPPSDataSet.Me.Items), BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.PriceSchemaColumn));
            // An empty price schema is allowed; a non-empty one must match an existing record or
            // the save is cancelled.
            if (!BxCoreUtility.IsEmpty(priceSchema))
            {
                BxPPSDataObjectSet.MaCCPriceSchemaObjectRow rowFound = App.BLLModulesManager.GetBLLModule().MaCCPriceSchemaGetByCode(App.DBConnectionParams, priceSchema);

                if (rowFound == null)
                {
                    App.ShowErrorText(BxPPSLocalization.L.PleaseEnterAValidPriceSchema);
                    bubbleEvent.Value = false;
                }
            }
            

            // The cost schema is checked only if the price schema passed, so at most one error
            // text is shown.
            if (bubbleEvent.Value)
            {
                string costSchema = GetFieldValueFromUDFForm(BxCoreUtility.DBTableName(BxPPSDataSet.Me.Items), BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.CostSchemaColumn));
                if (!BxCoreUtility.IsEmpty(costSchema))
                {
                    BxPPSDataObjectSet.MaCCCostSchemaObjectRow rowFound = App.BLLModulesManager.GetBLLModule().MaCCCostSchemaGetByCode(App.DBConnectionParams, costSchema);

                    if (rowFound == null)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.PleaseEnterAValidCostSchema);
                        bubbleEvent.Value = false;
                    }
                }
            }

            // Runs on every path, including after a failed check, so the form opened above is
            // always followed by this call.
            RestoreUDFFormState(changesNeedToBeRedone, changesNeedToBeRedoneProperty);
        }

        protected void OnOpenManufacturingOperationFormButtonPressed()
        {
            // Outside OK mode the request is ignored without a message.
            if (FormMode == BxFormMode.fmOk)
            {
                string itemCode = GetFieldValue(UID_ItemNumber);

                BxPPSDataSet.ItemsRow itemsRowInDB = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);

                // The role is read from the database row for the code in the field, not from the
                // loaded data row.
                if (itemsRowInDB.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
                {
                    App.ServiceManager.UIFactory.NewFrm_ManufacturingOperation(itemCode);
                } else
                    App.ShowErrorText(BxPPSLocalization.L.FunctionOnlyAvailableForOperations);
            }
        }

        public override void MenuEventHandler(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEventHandler(eventData, bubbleEvent);

            // Menu clicks are handled only after the action and only if the base handler did not
            // cancel; the entries are added in ExtendFormRightClickMenu and AddGotoMenusIfMaCC.
            if (bubbleEvent.Value && !eventData.BeforeAction)
            {
                if (eventData.MenuUID == MNU_OperationMenu)
                    OnOpenManufacturingOperationFormButtonPressed();
                else if (eventData.MenuUID == MNU_MaterialAccount)
                    OnMaterialAccountButtonPressed();
                else if (eventData.MenuUID == MNU_MatAccGraph)
                    OnVisualizeButtonPressed();
                else if (eventData.MenuUID == UID_CostProductTrees)
                {
                    OnOpenCostProductTreesFormButtonPressed();
                }
                else if (eventData.MenuUID == MNU_ListOfCalculatedBoMs)
                {
                    OnOpenCalculationList();
                }
                else if (eventData.MenuUID == MNU_Recipe)
                {
                    OnRecipeEditorButtonPressed();
                }
            }
        }

        private void OnRecipeEditorButtonPressed()
        {
            // No form-mode check: the code currently in the item number field is used even while
            // it is being edited.
            var itemCode = GetFieldValue(UID_ItemNumber);
            var row = App.BLLModulesManager.GetBLLModule().Recipe_QueryByItemCode(itemCode);

            // Opens the editor for the item with a second argument of 0 only when a recipe exists;
            // otherwise the error text names the item code.
            if (row != null)
                App.ServiceManager.UIFactory.NewFrm_RecipeEditor(itemCode, 0);
            else
                App.ShowErrorText(BxPPSLocalization.L.NoRecipeForItemFormat(itemCode));
        }

        private void OnOpenCalculationList()
        {
            // In OK or view mode the list opens for the current item code; in any other mode it
            // opens without a product.
            if (FormMode == BxFormMode.fmOk|| FormMode == BxFormMode.fmView)
            {
                App.ServiceManager.UIFactory.NewFrm_BoMCalculationList(this.GetProductCode());
            }
            else
                App.ServiceManager.UIFactory.NewFrm_BoMCalculationList();
        }

        public override void FormDataEvent_Update(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Update(eventData, bubbleEvent);
            // Before the update, the typed procurement method is captured and compared later with
            // the stored one. For example, an item stored as not Make and switched to Make gives
            // myIsMakeItem true and myIsMakeItemDB false, so both image updates run with true.
            if (eventData.BeforeAction) {
                myItemCodeBeingUpdated = GetFieldValue(UID_ItemNumber);
                myIsMakeItem = GetFieldValue(UID_ProcurementMethod) == BxPPSDataSet.VVProcurementMethod.ToString(BxPPSDataSet.VVProcurementMethodEnum.Make);                
                BxPPSDataSet.ItemsRow rowInDB = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myItemCodeBeingUpdated);
                // Reset first so a value from an earlier update cannot be reused when the item is
                // not found.
                myIsMakeItemDB = null;
                if (rowInDB != null) {
                    myIsMakeItemDB = rowInDB.ProcurementMethodSBO == BxPPSDataSet.VVProcurementMethodEnum.Make;
                }
            } else {
                // Images are changed only when the code is known, the stored value was read, and
                // the Make flag actually changed.
                if (!BxCoreUtility.IsEmpty(myItemCodeBeingUpdated) && myIsMakeItemDB.HasValue && myIsMakeItem != myIsMakeItemDB.Value) {                    
                    App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeChangeRowImagesForMakeItem(App.DBConnectionParams, myItemCodeBeingUpdated, myIsMakeItem);
                    App.BLLModulesManager.GetProdOrderBLLModule().ProductionOrderChangeRowImagesForMakeItem(App.DBConnectionParams, myItemCodeBeingUpdated, myIsMakeItem);
                }
                // Cleared on every after-action call, so the next update starts without a stale
                // code.
                myItemCodeBeingUpdated = null;
            }
        }
        public override void MenuEvent_Duplicate(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_Duplicate(eventData, bubbleEvent);

            if (eventData.BeforeAction && bubbleEvent.Value)
            {
                // For the series with valid value 70, the source code is captured before the
                // action, while the field still holds it; for other series it is read after the
                // action below.
                if(GetFieldValue(UID_ItemSeries) == VV_ItemSeries_Auto)
                    myProductCodeToDuplicate = GetFieldValue(UID_ItemNumber);

                // Duplication is refused outside OK mode, although the code captured just above
                // stays in the field.
                if (FormMode != BxFormMode.fmOk)
                {
                    App.ShowBlueText(BxPPSLocalization.L.DuplicationIsSupportedOnlyInOKModeSaveDataFirst);

                    bubbleEvent.Value = false;
                }
            }
            else if (!eventData.BeforeAction && bubbleEvent.Value)
            {
                // Role of the item loaded before duplication: operations get their operation
                // record copied, and other items may get their bill of materials copied after the
                // add.
                if (CurrentDataRow.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
                {
                    BxPPSDataSet.ManufacturingOperationRow oldOperationDataRow = App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, GetFieldValue(UID_ItemNumber));
                    myOperationToDuplicate = BxPPSDataSet.Me.NewManufacturingOperationDataTable();
                    BxPPSDataSet.ManufacturingOperationRow newOperationDataRow = myOperationToDuplicate.NewManufacturingOperationRow();
                    
                    // The copy is held in a fresh table so its code and name can be overwritten
                    // with the new item's values after the add.
                    BxCoreUtility.CloneRowTyped(oldOperationDataRow, newOperationDataRow);
                    myOperationToDuplicate.AddManufacturingOperationRow(newOperationDataRow);
                }
                else
                {
                    // Outside the series with valid value 70, the source is remembered only if a
                    // product tree exists for it, and null otherwise; this avoids offering a copy
                    // later.
                    if (GetFieldValue(UID_ItemSeries) != VV_ItemSeries_Auto)
                    {
                        BxPPSDataObjectSet.ProductTreesObjectRow productTreesRow = App.BLLModulesManager.GetMasterDataBLLModule().                           
                            ProductTreeGetByProductCode(App.DBConnectionParams, GetFieldValue(UID_ItemNumber));

                        if (productTreesRow != null)
                            myProductCodeToDuplicate = GetFieldValue(UID_ItemNumber);
                        else
                            myProductCodeToDuplicate = null;
                    }
                }
            }
        }

        protected void DuplicateBoM(string destinationProduct, string sourceProduct)
        {
            // The source and destination are stored in the post office before menu item 4353 is
            // activated; the post office is the only link between this call and whatever that menu
            // opens.
            App.ServiceManager.PostOffice.BoM_ProductToDuplicateWhenBoMFormOpened = new BxPPSBoMDuplicationParams(destinationProduct, sourceProduct);
            App.ActivateMenuItem("4353");

        }
       
        public override void FormDataEvent_Add(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormDataEvent_Add(eventData, bubbleEvent);

            if (eventData.BeforeAction)
            {
                // An operation can be added only if the configured default warehouse for
                // operations exists; otherwise the error is shown in the status bar and in a
                // message box, and the add is cancelled.
                if (CurrentDataRow.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
                {
                    // Check if a warehouse for operations has been assigned                 

                    string warehouse = App.ServiceManager.ConfigService.DefaultWarehouseForOperationItem;

                    if (!App.BLLModulesManager.GetMasterDataBLLModule().WarehousesExists(App.DBConnectionParams, warehouse))

                    {
                        
                        App.ShowErrorText(BxPPSLocalization.L.WarehouseConfiguredInSettingsDoesNotExistsFormat(warehouse));
                        App.MessageBox(BxPPSLocalization.L.WarehouseConfiguredInSettingsDoesNotExistsFormat(warehouse));
                        bubbleEvent.Value = false;
                    }
                }
            }
            else
            {
                // Follow-up work runs only when the add succeeded; the pre-existing flag below is
                // reset in either case.
                if (eventData.ActionSuccess)
                {
                    if (myOperationToDuplicate != null)
                    {
                        // The duplicated operation table must hold exactly the row built in
                        // MenuEvent_Duplicate; an empty table is treated as an internal error.
                        if (myOperationToDuplicate.Count == 0)
                            throw new Exception(BxPPSLocalization.L.myOperationToDuplicateShouldHaveOneRecord);

                        // The copied operation takes the new item's code as both its operation
                        // code and its name, plus the new description.
                        myOperationToDuplicate[0].OperationCode = myOperationToDuplicate[0].Name = myItemCodeBeingAdded;
                        myOperationToDuplicate[0].DescriptionTrans = myDescriptionBeingAdded;

                        BxPPSDataSet.ItemsRow itemsRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myItemCodeBeingAdded);

                        // If the new item cannot be read yet, the read is retried once after 500
                        // ms; if it still returns null, null is passed on.
                        if (itemsRow == null)
                        {
                            System.Threading.Thread.Sleep(500);

                            itemsRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myItemCodeBeingAdded);
                        }

                        // The item group comes from configuration by name, and its code is
                        // resolved by a lookup, so a renamed group yields whatever the lookup
                        // returns.
                        myOperationToDuplicate[0].ItemGroupNameTrans = App.ServiceManager.ConfigService.ItemGroupForOperation;
                        myOperationToDuplicate[0].ItemGroupCodeTrans = App.BLLModulesManager.GetMasterDataBLLModule()
                            .ItemGroupGetCodeByGroupName(App.DBConnectionParams, myOperationToDuplicate[0].ItemGroupNameTrans);

                        // Set default warehouse for operations
                        string warehouseCode = App.ServiceManager.ConfigService.DefaultWarehouseForOperationItem;

                        App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationItemsCreateOrUpdate(App.DBConnectionParams, myOperationToDuplicate, itemsRow, null, warehouseCode, App.ServiceManager.ConfigService.OperationItemValuationMethod);

                        // Cleared so that a later add does not copy the operation again.
                        myOperationToDuplicate = null;
                    }
                    else if(bubbleEvent.Value)
                    {
                        if (myProductCodeToDuplicate != null && !myItemWasAlreadyExistingBeforeAdd)
                        {
                            BxPPSDataObjectSet.ProductTreesObjectRow productTree = App.BLLModulesManager.GetMasterDataBLLModule().
                                ProductTreeGetByProductCode(App.DBConnectionParams, myProductCodeToDuplicate);

                            // A copy is offered only when the source has a product tree and the
                            // new item is an inventory item or a phantom. For example, a
                            // non-inventory, non-phantom item gets no prompt.
                            if (productTree != null && (myIsInventoryItem || (!myIsInventoryItem && myIsPhantomItem)))
                            {
                                int answer = App.MessageBox(
                                    BxPPSLocalization.L.WantToDuplicateBoMFromProductForNewProductFormat(myProductCodeToDuplicate, myItemCodeBeingAdded), 1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);

                                // Button 1 is Yes; any other answer skips the copy.
                                if (answer == 1)
                                    DuplicateBoM(myItemCodeBeingAdded, myProductCodeToDuplicate);
                            }
                        }
                    }

                    myItemCodeBeingAdded = null;
                    myDescriptionBeingAdded = null;
                }
                myItemWasAlreadyExistingBeforeAdd = false;
            }
        }

        public override void OnAddButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {            
            if (eventData.BeforeAction)
            {                
                // See BoM remove : clicking OK twice.
                try
                {
                    // The flag is set while the data row is created and reset in finally, even if
                    // creation throws.
                    myUpdatingInProgress = true;

                    if (CurrentDataRow == null)
                        InstanciateNewCurrentDataRow();

                }
                finally
                {
                    myUpdatingInProgress = false;
                }


                // These values are read before the add so the after-add handler can still use them
                // once the form has been reset.
                myItemCodeBeingAdded = GetFieldValue(UID_ItemNumber);
                myDescriptionBeingAdded = GetFieldValue(UID_ItemDescription);     
                myIsInventoryItem = BxCoreUtility.BoolParse(GetFieldValue(UID_InventoryItem));
                myIsPhantomItem = BxCoreUtility.BoolParse(GetFieldValue(UID_PhantomItem));

                // An item found under the typed code means this add is not a fresh item, so no
                // bill of materials copy is offered later.
                BxPPSDataSet.ItemsRow itemExists = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, myItemCodeBeingAdded);

                if (itemExists != null)
                    myItemWasAlreadyExistingBeforeAdd = true;
            }
            else
            {
                try
                {
                    // After the add, focus returns to the configured field on standard forms.
                    if (!IsExtendedForm && UIDToFocusInAddOrFindMode != null)
                    {
                        SBOFormItems.Item(UIDToFocusInAddOrFindMode).Click(BoCellClickType.ct_Regular);
                    }

                    myUpdatingInProgress = true;

                    // The add-on's user data sources are emptied only when the add was not
                    // cancelled, then the screen is redrawn either way.
                    if (bubbleEvent.Value)
                        EmptyAllBxPPSUserDataSources();

                    RedrawScreen();

                }
                finally
                {
                    myUpdatingInProgress = false;
                }
            }
        }

        public override void MenuEvent_Remove(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.MenuEvent_Remove(eventData, bubbleEvent);

            if (eventData.BeforeAction && bubbleEvent.Value)
            {
                string itemCode = GetFieldValue(UID_ItemNumber);
                // Remembered for the after-action phase, when the form no longer shows the removed
                // item.
                myItemCodeBeforeRemove = itemCode;

                string output;

                var results = App.BLLModulesManager.GetBLLModule().CalculationResultsByItemCode(App.DBConnectionParams, itemCode);
                
                if (results != null && results.Count > 0)
                {
                    // Existing calculation results do not block removal on their own; answering
                    // anything but Yes (button 1) cancels it.
                    int answer = App.MessageBox(BxPPSLocalization.L.ItemCantBeDeletedBecauseOfCalcRes,
                        1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);
                    
                    if (answer != 1)
                    {
                        bubbleEvent.Value = false;

                        return;
                    }
                }
                BxPPSDataSet.RecipeRow recipeRow = App.BLLModulesManager.GetBLLModule().
              Recipe_QueryByItemCode(itemCode);

                // An item with a recipe is never removed; this check comes before the operation
                // record is deleted.
                if (recipeRow != null)
                {
                    App.ShowErrorText(BxPPSLocalization.L.RecipeAlreadyExistsForItemCodeFormat(itemCode));

                    bubbleEvent.Value = false;

                    return;
                }

                // The operation record is deleted here, before the item itself is removed, and
                // only when ItemIsRemovable allows it; the message in output is not shown.
                if (App.BLLModulesManager.GetMasterDataBLLModule().ItemIsRemovable(App.DBConnectionParams, itemCode, out output))
                {
                    BxPPSDataSet.ManufacturingOperationRow opRow = App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, itemCode, false);

                    if (opRow != null)
                    {
                        App.BLLModulesManager.GetMasterDataBLLModule()
                            .ManufacturingOperationDeleteByItemCode(App.DBConnectionParams, itemCode);
                    }
                }

            }
            else if (!eventData.BeforeAction) {

                // Calculation results are deleted only if the item is really gone. A cancelled or
                // failed removal leaves the item in the database, so its results stay.
                BxPPSDataSet.ItemsRow itemInDB = App.BLLModulesManager.GetBLLModule().
                       ItemsGetByItemCode(App.DBConnectionParams, myItemCodeBeforeRemove);

                // Remove the calculation results if the items are removed

                if (itemInDB == null) // Item does not exist anymore
                {
                    var results = App.BLLModulesManager.GetBLLModule().
                        CalculationResultsByItemCode(App.DBConnectionParams, myItemCodeBeforeRemove);
                    if (results != null && results.Count > 0)
                        App.BLLModulesManager.GetBLLModule().CalculationResultsToDelete(App.DBConnectionParams, results);
                }
            }
        }

        public override void InitializeComponent()
        {
            base.InitializeComponent();            
        }

        protected void InitializeComponentExtended()
        {
            // Kept as a field for later access to the item group control.
            myItemGroup = SBOFormItems.Item(UID_ItemGroup);

            #region "Production UoM"

            SAPbouiCOM.Item issueMethodStaticText = SBOFormItems.Item(UID_IssueMethodText);
            // The issue method label grows by 20 and its combo box moves 20 to the right, keeping
            // the combo's right edge aligned with the label's end.
            issueMethodStaticText.Width += 20;

            SAPbouiCOM.Item issueMethodComboBox = SBOFormItems.Item(UID_IssueMethodComboBox);
            issueMethodComboBox.Left += 20;

            SAPbouiCOM.Item productionUoMStaticText = SBOFormItems.Add(UID_ProductionUoMStaticText, SAPbouiCOM.BoFormItemTypes.it_STATIC);

            CopyItemProperties(productionUoMStaticText, issueMethodStaticText);
            
            // The new label sits one pixel below the issue method label. For example, a top of 100
            // and height of 14 gives 115, and the next label then lands at 130.
            productionUoMStaticText.Top = issueMethodStaticText.Top + issueMethodStaticText.Height + 1;
            ((SAPbouiCOM.StaticText)productionUoMStaticText.Specific).Caption = BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.Items.ProductionUoMColumn, false);


            SAPbouiCOM.Item additionalIdentifierItem = SBOFormItems.Item(UID_AdditionalIdentifier);

            // The field's UID is the normalized column name, so it matches the name the add-on
            // uses for the column elsewhere.
            SAPbouiCOM.Item productionUoMEditText = SBOFormItems.Add(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Items.ProductionUoMColumn), SAPbouiCOM.BoFormItemTypes.it_EXTEDIT);
            
            // Size and pane range come from the additional identifier field; position and width
            // are then taken from the issue method combo.
            CopyItemProperties(productionUoMEditText, additionalIdentifierItem);
            productionUoMEditText.Top = productionUoMStaticText.Top;
            productionUoMEditText.Left = issueMethodComboBox.Left;
            productionUoMEditText.Width = issueMethodComboBox.Width;
            
            EditText oProductionUoM = (EditText)productionUoMEditText.Specific;


            productionUoMStaticText.LinkTo = productionUoMEditText.UniqueID;
            
            // Forms loaded from an SRF definition are assumed to carry their own data source; only
            // forms built in code create and bind one.
            if (!LoadedFromSRF)
            {
                // Short-text data source with the column's maximum length, bound under the item's
                // own UID.
                CreateUserDataSource(productionUoMEditText.UniqueID, BoDataType.dt_SHORT_TEXT, BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Items.ProductionUoMColumn));
                oProductionUoM.DataBind.SetBound(true, null, productionUoMEditText.UniqueID);
            }
            #endregion

            #region "ItemsPerProdUnitColumn" /"Satdard Quantity per Production Unit"/  

            SAPbouiCOM.Item itemsPerProdUnitStaticText = SBOFormItems.Add(UID_ItemsPerProdUnitStaticText, SAPbouiCOM.BoFormItemTypes.it_STATIC);

            CopyItemProperties(itemsPerProdUnitStaticText, issueMethodStaticText);
            itemsPerProdUnitStaticText.Top = productionUoMStaticText.Top + productionUoMStaticText.Height + 1;
            ((SAPbouiCOM.StaticText)itemsPerProdUnitStaticText.Specific).Caption = BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.Items.ItemsPerProductionUnitColumn, false);


            // Plain edit field. It copies the production UoM field's size and pane, so it is built
            // after that field and placed directly below it.
            SAPbouiCOM.Item itemsPerProdUnitEditText = SBOFormItems.Add(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Items.ItemsPerProductionUnitColumn), SAPbouiCOM.BoFormItemTypes.it_EDIT);
            
            CopyItemProperties(itemsPerProdUnitEditText, productionUoMEditText);
            itemsPerProdUnitEditText.Top = itemsPerProdUnitStaticText.Top;
            itemsPerProdUnitEditText.Left = productionUoMEditText.Left;
            EditText oItemsPerUnitProd = (EditText)itemsPerProdUnitEditText.Specific;
            itemsPerProdUnitStaticText.LinkTo = itemsPerProdUnitEditText.UniqueID;
            
            if (!LoadedFromSRF)
            {
                // Quantity-typed data source, so the field accepts quantity values rather than
                // free text.
                CreateUserDataSource(itemsPerProdUnitEditText.UniqueID, BoDataType.dt_QUANTITY, BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Items.ItemsPerProductionUnitColumn));
                oItemsPerUnitProd.DataBind.SetBound(true, null, itemsPerProdUnitEditText.UniqueID);
            }
            #endregion

            #region Is Unfinished Product checkbox
            SAPbouiCOM.Item phantomItemCheckBoxItem = SBOFormItems.Item(UID_PhantomItem);

            SAPbouiCOM.Item isUnfinishedProductCheckBoxItem = 
                SBOFormItems.Add(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Items.IsUnfinishedProductColumn), SAPbouiCOM.BoFormItemTypes.it_CHECK_BOX);
            // Shares the phantom checkbox's pane range and row; it is then shifted to three pixels
            // left of the issue method combo and made 120 wide.
            CopyItemProperties(isUnfinishedProductCheckBoxItem, phantomItemCheckBoxItem);
            isUnfinishedProductCheckBoxItem.Top = SBOFormItems.Item(UID_PhantomItem).Top;
            isUnfinishedProductCheckBoxItem.Left = SBOFormItems.Item(UID_IssueMethodComboBox).Left -3;
            isUnfinishedProductCheckBoxItem.Width = 120;
            CheckBox cbox = (CheckBox)isUnfinishedProductCheckBoxItem.Specific;            
            cbox.Caption = BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.Items.IsUnfinishedProductColumn, false);
            // Editing is turned off for the form mode mask 4 through the auto-managed attribute.
            isUnfinishedProductCheckBoxItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 4, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
            if (!LoadedFromSRF) {
                CreateUserDataSource(isUnfinishedProductCheckBoxItem.UniqueID, BoDataType.dt_SHORT_TEXT, BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.Items.IsUnfinishedProductColumn));
                cbox.DataBind.SetBound(true, null, isUnfinishedProductCheckBoxItem.UniqueID);
            }
            #endregion

        }
        protected void InitializeComponentResize()
        {
            // Layout items are fetched by fixed UIDs; the method assumes all of them exist on the
            // form.
            SAPbouiCOM.Item panelZone2 = SBOFormItems.Item("102");
            SAPbouiCOM.Item panelZone3 = SBOFormItems.Item("303");
            SAPbouiCOM.Item rightEdgeZone = SBOFormItems.Item("103");
            SAPbouiCOM.Item pane1Zone = SBOFormItems.Item("100");
            SAPbouiCOM.Item otherZone = SBOFormItems.Item("163");
            
            // The two panels are aligned to the left edge of the first, and the edge item is
            // matched to its top.
            panelZone3.Left = panelZone2.Left;
            pane1Zone.Left = panelZone2.Left;

            panelZone2.Top = panelZone3.Top;
            rightEdgeZone.Top = panelZone2.Top;
            
            // The panel's height spans from the top of the panel below to the top of the pane. The
            // edge item takes the same height.
            panelZone2.Height = pane1Zone.Top - panelZone3.Top;
            rightEdgeZone.Height = panelZone2.Height;
            
            // Anchors the edge item five pixels inside the client area. For example, a client
            // width of 600 and a panel left of 10 give an edge at 595 and widths of 585.
            rightEdgeZone.Left = SBOForm.ClientWidth - 5;
            
            panelZone3.Width = rightEdgeZone.Left - panelZone2.Left;
            pane1Zone.Width = panelZone3.Width;
            
            // needed to remember the optimal values if we switch from this form to another form
            myLayoutData.myTop = panelZone3.Top - 19;
            // Left and width come from the first panel and the pane after resizing; the stored top
            // is the panel top minus 19.
            myLayoutData.myLeft = panelZone2.Left;
            myLayoutData.myWidth = pane1Zone.Width;
        }

        /// <summary>
        /// Copies the pane range and full geometry from source to target. Note the argument order
        /// is target first, while CopyItemPropertiesPaneParams takes source first.
        /// </summary>
        protected void CopyItemProperties(SAPbouiCOM.Item targetItem, SAPbouiCOM.Item sourceItem)
        {
            targetItem.FromPane = sourceItem.FromPane;
            targetItem.ToPane = sourceItem.ToPane;
            targetItem.Left = sourceItem.Left;
            targetItem.Top = sourceItem.Top;
            targetItem.Height = sourceItem.Height;
            targetItem.Width = sourceItem.Width;
        }
        /// <summary>
        /// Copies only the pane range, with source first; position and size stay unchanged.
        /// </summary>
        protected void CopyItemPropertiesPaneParams(SAPbouiCOM.Item sourceItem, SAPbouiCOM.Item targetItem)
        {
          targetItem.FromPane = sourceItem.FromPane;
          targetItem.ToPane = sourceItem.ToPane;            
        }

        #region Convenience Properties

        /// <summary>
        /// Read from the database data source, so it reflects the loaded record rather than what is
        /// typed into the field.
        /// </summary>
        protected string ItemCodeDBDS
        {
            get
            {
                return GetDBDataColumnValueAsString(BxPPSDataSet.Me.Items.ItemCodeSBOColumn);
            }
        }

        protected bool IsMaterial
        {
            get
            {
                // The role column holds the enum's integer as text, so the Material value is
                // converted to a string before comparing.
                return GetDBDataColumnValueAsString(BxPPSDataSet.Me.Items.ItemRoleColumn) == BxCoreUtility.IntToString(BxPPSDataSet.VVItemRole.ToInt(BxPPSDataSet.VVItemRoleEnum.Material));               
            }
        }
        protected bool IsInventoryItem
        {
            get
            {
                // Inventory flag as stored, using the "Y" text value.
                return GetDBDataColumnValueAsString(BxPPSDataSet.Me.Items.InventoryItemSBOColumn) == "Y";
            }
        }

        #endregion
                

        protected override void OnLoadCompleted()
        {
            Stopwatch sw = Stopwatch.StartNew();

            base.OnLoadCompleted();

            // An item code passed to the constructor is typed into the number field, then OK is
            // pressed.
            if (myItemToFind != null)
            {
                ((EditText)FindItem(UID_ItemNumber).Specific).Value = myItemToFind;

                ClickOKButton();
            }

            App.StopProgressBar();



            string itemCode = ItemCodeDBDS;

            // Without a valid licence, every add-on column present on the form loses focus;
            // standard columns are left alone.
            if (!LicenseOK)
            {
                foreach (System.Data.DataColumn dataColumn in BxPPSDataSet.Me.Items.Columns)
                {
                    if (!BxCoreUtility.IsSBOColumn(dataColumn) && FindItem(BxCoreUtility.GetNormalizedColumnName(dataColumn)) != null)
                    {
                        DisableFocusForItem(BxCoreUtility.GetNormalizedColumnName(dataColumn));
                    }
                }
            }

            sw.Stop();
            Debug.WriteLine("TimeEx2= " + sw.ElapsedMilliseconds + " ms");

        }

        protected override void InstanciateNewCurrentDataRow()
        {
            // A detached new row: it is created from a fresh table but never added to it.
            CurrentDataRow = BxPPSDataSet.Me.NewItemsDataTable().NewItemsRow();           
        }

        protected BxPPSDataSet.ItemsRow CurrentDataRow
        {
            get
            {
                // Cast of the shared base field; a row of another type throws
                // InvalidCastException, while null passes through.
                return (BxPPSDataSet.ItemsRow)myCurrentDataRow;
            }
            set
            {
                myCurrentDataRow = value;
            }
        }
        protected bool IsOperation
        {
            get
            {
                return myIsOperation;
            }
        }

        /// <summary>
        /// Set only by LoadExtendedData, and false for an empty code or a non-operation item.
        /// </summary>
        private bool myIsOperation;

        protected override void LoadExtendedData(BxBusinessObjectInfo eventData, BxBubbleEvent bubbleEvent)
        {
            base.LoadExtendedData(eventData, bubbleEvent);

            if (bubbleEvent.Value)
            {
                if (!eventData.BeforeAction)
                {
                    // After each load, the loaded code is recorded and the operation flag is
                    // recomputed from the database row.
                    string itemCode = GetFieldValue(UID_ItemNumber);

                    myIsOperation = false;
                    myItemCodeLoaded = itemCode;
                    
                    if (!BxUIComponentBase.IsEmpty(itemCode))
                    {
                        myCurrentDataRow = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);

                        if (CurrentDataRow.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation)
                        {
                            myIsOperation = true;
                            // The item number of an operation is disabled; OnUpdateButtonPressed
                            // also rejects any code change.
                            DisableUIItemIfPossible(UID_ItemNumber);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set in the before-action phase of MenuEvent_Remove and read in its after-action phase.
        /// </summary>
        private string myItemCodeBeforeRemove;

        public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.BeforeAction)
            {
                // Checks for operations run in order and stop at the first that cancels or asks:
                // code changed, then warehouse missing, then valuation method different, then unit
                // checks.
                if (IsOperation)
                {
                    string itemCodeFromDS = GetFieldValue(UID_ItemNumber);
                    string warehouse = "";
                    try
                    {
                        // get the default warehouse from BxPPSDBDS If AllowNull and not set, CurrentDataRow field = null => Exception
                        warehouse = GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSet.Me.ItemWarehouseInfo), BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ItemWarehouseInfo.WarehouseCodeSBOColumn), 0);
                    }
                    catch (Exception) { }
                    // Valuation method as stored; it is compared only when a valuation method for
                    // operations is configured.
                    string evalSystem = GetDBDSValue(BxCoreUtility.DBTableName(BxPPSDataSet.Me.Items), "EvalSystem");

                    // The code must equal the value recorded at load time; renaming an operation
                    // is always refused.
                    if (itemCodeFromDS != myItemCodeLoaded)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.CannotChangeItemCodeOfOperationFormat(myItemCodeLoaded));
                        bubbleEvent.Value = false;
                    }
                    else if (BxCoreUtility.IsEmpty(warehouse))
                    {
                        // A missing warehouse only asks for confirmation; any answer other than
                        // Yes cancels the update.
                        int answer = App.MessageBox(BxPPSLocalization.L.OperationsShouldBeAssignedToAWarehouse,
                            1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);

                        if (answer != 1)
                            bubbleEvent.Value = false;
                    }
                    else if (!BxCoreUtility.IsEmpty(App.ServiceManager.ConfigService.OperationItemValuationMethod) &&
                        evalSystem != App.ServiceManager.ConfigService.OperationItemValuationMethod)
                    {
                        int answer = App.MessageBox(BxPPSLocalization.L.ValuationMethodShouldBeForOperationsFormat(evalSystem, App.ServiceManager.ConfigService.OperationItemValuationMethod),
                        1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No);

                        if (answer != 1)
                            bubbleEvent.Value = false;
                    }
                    else
                    {
                        string formInventoryUnit = GetFieldValue(UID_InventoryUoM);

                        if (CurrentDataRow != null && CurrentDataRow.ItemRole == BxPPSDataSet.VVItemRoleEnum.Operation && formInventoryUnit != CurrentDataRow.InventoryUOMSBO)
                        {
                            // The inventory unit is put back to the stored value before the error,
                            // so the form shows the unchanged unit.
                            SetFieldValue(UID_InventoryUoM, CurrentDataRow.InventoryUOMSBO);

                            App.ShowErrorText(BxPPSLocalization.L.CannotChangeInventoryUoMForOperationsOldUoFormat(CurrentDataRow.InventoryUOMSBO));
                            bubbleEvent.Value = false;
                        }

                        // Checked only if the unit check passed; a production unit typed for an
                        // operation cancels the update.
                        if (bubbleEvent.Value && !BxUIComponentBase.IsEmpty(GetFieldValue(BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.Items.ProductionUoMColumn))))
                        {
                            App.ShowErrorText(BxPPSLocalization.L.ProductionUoMMustBeEmptyForOperationFormat(itemCodeFromDS));
                            bubbleEvent.Value = false;
                        }
                    }
                }
                else
                {
                    // For other items the stored phantom flag is compared with the checkbox; the
                    // lookup uses the code from the database data source.
                    var item = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, ItemCodeDBDS);

                    if (item != null)
                    {
                        if (item.IsPhantomSBO != BxCoreUtility.BoolParse(GetFieldValue(UID_PhantomItem)))
                        {
                            // If the phantom state of an item used as a component has been changed,
                            // the product trees using it have to be repaired.

                            var component = App.BLLModulesManager.GetBLLModule()
                                 .ProductTreesLinesQueryByItemCode(App.DBConnectionParams, item.ItemCodeSBO);

                            if (component.Count > 0)
                            {
                                // The list is reset before the prompt, so a repair from an earlier
                                // update is never repeated.
                                myProductCodesToRepair = new List<string>();
                                
                                if (App.MessageBox(BxPPSLocalization.L.YouChangedTheStateOfPhantomItemCheckboxDo,
                               1, BxPPSLocalization.L.Yes, BxPPSLocalization.L.No) == 1)
                                {
                                    // Collects distinct parent codes. For example, a component
                                    // used twice in P1 and once in P2 yields the list P1, P2.
                                    foreach (BxDataObjectRow<BxPPSDataSet.ProductTrees_LinesRow> row in component)
                                    {
                                        BxPPSDataObjectSet.ProductTrees_LinesObjectRow trueRow = (BxPPSDataObjectSet.ProductTrees_LinesObjectRow)(object)row;

                                        if (!myProductCodesToRepair.Contains(trueRow.ParentItemSBO))
                                            myProductCodesToRepair.Add(trueRow.ParentItemSBO);
                                    }

                                }
                                else
                                {
                                    // Declining cancels the update and returns before
                                    // base.OnUpdateButtonPressed is called.
                                    bubbleEvent.Value = false;
                                    return;

                                }
                            }

                        }
                    }
                }
            }
            else
            {
                // After the update, the listed trees are repaired with the "treeviewimg" argument,
                // then the list is emptied.
                if(myProductCodesToRepair!= null  && myProductCodesToRepair.Count > 0)
                {
                    bool workDone = false;

                    App.BLLModulesManager.GetBLLModule().ProductTreeRepairIfBroken(App.DBConnectionParams, myProductCodesToRepair, "treeviewimg", ref workDone);

                    myProductCodesToRepair = new List<string>();
                }

            }

            // Called last in both phases, after this form's own checks have set the bubble flag.
            base.OnUpdateButtonPressed(eventData, bubbleEvent);
        }
        protected override void ExtendFormRightClickMenu()
        {
            // The operation entry needs the production module. Material-account entries are added
            // otherwise when production or the sales pack is enabled, and their handlers still
            // reject operations and non-inventory items.
            base.ExtendFormRightClickMenu();

            // Operation menus
            if (IsOperation && ModuleSettings.ProductionBaseEnabled)
            {
                string fileLocationOperations = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(
                    App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_BoMOp);
                AppendGoToRightClickMenu(MNU_OperationMenu, BxPPSLocalization.L.ManufacturingOperation, fileLocationOperations);
            }
            else if (ModuleSettings.ProductionBaseEnabled ||
                ModuleSettings.BXSalesPackEnabled)
            {
                // Material account menu
                string fileLocationBomProcess = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(
                    App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_BoMMat);
                AppendGoToRightClickMenu(MNU_MaterialAccount, BxPPSLocalization.L.MaterialAccountGrid, fileLocationBomProcess);

                fileLocationBomProcess = BxDALforSBODIAPI.BxUtility.PathGetFullBxImagePath(
                   App.DICompany._DICompany, App.BLLModulesManager.GetBLLModule().PICPATH_MRP);
                AppendGoToRightClickMenu(MNU_MatAccGraph, BxPPSLocalization.L.MaterialAccountDiagram, fileLocationBomProcess);
            }

            // The recipe entry is added on every form, with no image; its handler reports items
            // without a recipe.
            AddGotoMenusIfMaCC();
            
            AppendGoToRightClickMenu(MNU_Recipe, BxPPSLocalization.L.RecipeEditor, null);
        }

        protected void AddGotoMenusIfMaCC()
        {
            // Both entries exist only with the costing module enabled; MenuEventHandler dispatches
            // them by these UIDs.
            if (ModuleSettings.MaCCEnabled)
            {
                AddToGotoMenuOnSBOSystemForm(UID_CostProductTrees, BxPPSLocalization.L.MaCCCalculateProductTrees);
                
                AddToGotoMenuOnSBOSystemForm(MNU_ListOfCalculatedBoMs, BxPPSLocalization.L.ListOfCalculatedBillOfMaterials);
            }
        }
        protected void OnOpenCostProductTreesFormButtonPressed()
        {
            // Opens the calculation parameters for the code currently in the item number field.
            App.ServiceManager.UIFactory.ServiceManager.UIFactory.NewFrm_MaCCProductTreeCalculationParameters(GetProductCode());
        }

        public string GetProductCode()
        {
            // Reads the form field, so unsaved edits to the code are returned.
            return GetFieldValue(UID_ItemNumber);
        }

    }
}
