/*
 * Runs a form for editing a product's recipe: a header of recipe fields plus a grid of recipe
 * lines, in Find, Add, Update and Ok modes. Data moves between the form and a recipe row in two
 * directions. InitData_FromFormItems_ToRecipeRow builds a new RecipeRow from the items and grid,
 * and InitData_FromRecipeRow_ToFormItems paints a stored row back onto them. The Add and Update
 * handlers check quantities and percentages, recompute the totals, then call AddOrUpdateAndReload,
 * which saves the header and lines, deletes lines that were dropped and reloads the form. The
 * fields myRecipe, myIsInValidate and myIsIn_ItemPressed_AddButton are shared between the event
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using BxLibCore;
using BxLib;

using BxPPSDataSets;
using ValmeTor.UISupport;
using BxPPSLocalization;


namespace ValmeTor
{
    namespace BxPPSForms
    {
        /// <summary>
        /// Navigable data form keyed by the recipe Code; record navigation, duplication, menu
        /// events and item events arrive through the overrides below.
        /// </summary>
        public class Frm_RecipeEditor : BxPPSFormDANavigable
        {
            #region * * * For Backward Compatibility Only


            public const string FORM_TYPE_CODE = "BXRECED2";      // for backward compatibility only

            
            #endregion


            /// <summary>
            /// Hidden item holding the recipe Code, which keys both the UDF side form and
            /// navigation. When it is empty, InitData_FromFormItems_ToRecipeRow draws a fresh
            /// number from the sequence service for Code and Name.
            /// </summary>
            private BxLabeledItem myCode = null;
            /// <summary>
            /// Product foreign-key field set. Its value is the recipe ItemCode and its right-hand
            /// value the translated item name. An empty value makes RecipeCurrent and Recipe return
            /// null.
            /// </summary>
            private BxPPSItemFKFieldSet myProduct = null;
            private BxLabeledItem myIsReleased = null;
            private BxLabeledItem myVersion = null;
            private BxLabeledItem myQuantity = null;
            /// <summary>
            /// Holds the quantity mode as an int. It is compared both with EditMode values and with
            /// VVRecipeQuantityModeEnum values across this form.
            /// </summary>
            private BxLabeledItem myQuantityMode = null;
            private BxLabeledItem myTechnologyLoss = null;
            private BxLabeledItem myOrderMultipleProdUoM = null;
            private BxLabeledItem myItemSubGroup = null;
            /// <summary>
            /// Read-only total filled by RecalcTotalPercentUsedAndAboveNormalPercentUsed and reset
            /// by OnChanged_QuantityMode.
            /// </summary>
            private BxLabeledItem myTotalPercentUsed = null;
            /// <summary>
            /// Read-only total of the above-normal percentages from the grid; it is zero outside
            /// percent mode.
            /// </summary>
            private BxLabeledItem myTotalAboveNormalPercentUsed = null;


            /// <summary>
            /// Lines grid. It supplies sums, validity checks, UDF data and the RecipeLines rows for
            /// the header row.
            /// </summary>
            private Grd_RecipeEditor myGrid = null;


            /// <summary>
            /// UID of the Release to BoM button; AfterLoadCompleted makes it visible only in Ok
            /// mode.
            /// </summary>
            public const string UID_ReleaseToBoM = "BXRELBOM";
            
            public const string UID_QuantityMode = "BXEDM";
            public const string UID_Product = "BXPROD";
            public const string UID_TotalPercentUsed = "BXPCU";
            public const string UID_TotalAboveNormalPercentUsed = "BXANPCU";

            
            /// <summary>
            /// Thin pass-through to the product field. Setting it to an empty string is how
            /// ClearForm empties the product.
            /// </summary>
            public string Product
            {
                get { return myProduct.ValueAsString; }
                set { myProduct.ValueAsString = value; }
            }
            /// <summary>
            /// Read-only here; code that changes the version writes myVersion directly.
            /// </summary>
            public int Version
            {
                get { return myVersion.ValueAsInt; }
            }
            public decimal Quantity
            {
                // Header quantity. In Normal mode RecalcTotalQuantity overwrites it with the sum
                // of the line quantities; in percent mode the user enters it and the grid derives
                // line quantities from it.
                get { return myQuantity.ValueAsDecimal; }
                set { myQuantity.ValueAsDecimal = value; }
            }
            

            /// <summary>
            /// Asks for a UDF side form. The two overrides below key it by the recipe Code column
            /// and read the key from the hidden myCode item.
            /// </summary>
            public override bool UseTxUDFForm
            {
                get { return true; }
            }
            public override System.Data.DataColumn TxUDFFormPrimaryKeyColumn { get { return BxPPSDataSets.BxPPSDataSet.Me.Recipe.CodeColumn; } }
            public override BxLib.BxLabeledItem TxUDFFormPrimaryKeyItem { get { return myCode; } }

            /// <summary>
            /// After loading in Ok mode, focus goes to the technology loss entry.
            /// </summary>
            protected override string UIDToFocusInOkMode { get { return myTechnologyLoss.DataEntryItemUniqueID; } }


            /// <summary>
            /// With a non-empty itemCode, loads that item's recipe at the given version and
            /// switches to Ok; on failure an error is shown. For example, itemCode "AB*" takes
            /// LoadRecipe's wildcard path, which never returns true, so the error appears even
            /// though the mass-release form opens. With an empty code the form opens in Find mode
            /// with cleared fields.
            /// </summary>
            public Frm_RecipeEditor(ValmeTor app, string itemCode, int version)
                : base(app, FORM_TYPE_CODE, BxPPSLocalization.L.RecipeEditor, 800, 500)
            {
                if (!BxCoreUtility.IsEmpty(itemCode))
                {
                    if (!this.LoadRecipe(itemCode, version))
                        this.App.ShowErrorText(BxPPSLocalization.L.CannotLoadItemFormat(itemCode));
                    else
                        this.ChangeFormMode(BxFormMode.Ok);
                }               
                else
                    this.SwitchToFindMode();
                // Without a UDF side form, the View User-Defined Fields menu is activated when it
                // exists, and this form is then reselected.
                if(this.myTxUDFForm == null)
                {
                    BxLib.BxMenuItem menu = this.App.View_UserDefinedFieldsMenu;
                    if(menu != null)
                        menu.Activate();
                    this.SBOForm.Select();
                }
                // The product can't be edited in Ok mode, so a loaded recipe stays attached to its
                // item.
                this.myProduct.EditableInOKMode = false;
            }


            /// <summary>
            /// Builds the items as item boxes: product, quantity, mode and subgroup; then version,
            /// released flag, technology loss and order multiple; then the lines grid; then the two
            /// totals with the hidden Code. The grid item (UID BXGREEDT) is hidden in Find mode.
            /// The subgroup, version, released flag and totals are display-only. Quantity, mode,
            /// loss and order multiple can't be edited in Find mode, but version can. The
            /// delete-record menu is disabled, and OK, Cancel and Release to BoM buttons are added.
            /// </summary>
            public override void InitializeComponent()
            {
                base.InitializeComponent();

                BxPPSDataSets.BxPPSDataSet.RecipeDataTable recipeDataTable = BxPPSDataSets.BxPPSDataSet.Me.Recipe;

                BxItemBox        box;

                box = new BxItemBox(App, this, new BxLayoutConditions(ItemBoxLayoutOrientation.AlonAbscissa, false, 0, false));
                this.myProduct = AddItemFKFieldSet(box, UID_Product, BxPPSLocalization.L.Product, true, false, true, false);
                this.myQuantity = box.AddLabeledItemForDataTableColumn(recipeDataTable.QuantityColumn, 140);
                this.myQuantity.EditableInFindMode = false;
                this.myQuantityMode = box.AddLabeledItemForDataTableColumn(recipeDataTable.RecipeQuantityModeColumn);
                this.myQuantityMode.EditableInFindMode = false;
                this.myItemSubGroup = box.AddLabeledComboBoxForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.Items.ItemSubGroupColumn, 0);
                this.myItemSubGroup.Enable = false;

                box = new BxItemBox(App, this, new BxLayoutConditions(ItemBoxLayoutOrientation.AlonAbscissa, false, 0, true));
                myVersion = box.AddLabeledItemForDataTableColumn(recipeDataTable.VersionColumn);
                myVersion.Enable = false;
                myVersion.EditableInFindMode = true;
                myIsReleased = box.AddLabeledItemForDataTableColumn(recipeDataTable.ReleasedColumn);
                myIsReleased.Enable = false;
                myTechnologyLoss = box.AddLabeledItemForDataTableColumn(recipeDataTable.TechnologyLossColumn);
                myTechnologyLoss.EditableInFindMode = false;
                myOrderMultipleProdUoM = box.AddLabeledComboBoxForDataColumn(recipeDataTable.OrderMultipleInProdUoMColumn, 0);
                myOrderMultipleProdUoM.EditableInFindMode = false;
                
                myGrid = new Grd_RecipeEditor(App, this, new BxLayoutConditions(ItemBoxLayoutOrientation.AlonOrdinate, true, 0, false), 20);

                SAPbouiCOM.Item gridItem = this.SBOFormItems.Item("BXGREEDT");
                gridItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Visible,
                    (int)SAPbouiCOM.BoAutoFormMode.afm_Find, 
                    SAPbouiCOM.BoModeVisualBehavior.mvb_False);


                box = new BxItemBox(App, this, new BxLayoutConditions(ItemBoxLayoutOrientation.AlonAbscissa, false, 0, false));
                myTotalPercentUsed = box.AddLabeledEditText(BxPPSLocalization.L.TotalPercentageUsed, UID_TotalPercentUsed, 0);
                myTotalPercentUsed.Enable = false;

                box = new BxItemBox(App, this, new BxLayoutConditions(ItemBoxLayoutOrientation.AlonAbscissa, false, 0, true));
                myTotalAboveNormalPercentUsed = box.AddLabeledEditText(BxPPSLocalization.L.TotalAboveNormalPercentageUsed, UID_TotalAboveNormalPercentUsed, 0);
                myTotalAboveNormalPercentUsed.Enable = false;

                myCode = box.AddLabeledItemForDataTableColumn(BxPPSDataSets.BxPPSDataSet.Me.Recipe.CodeColumn);
                myCode.Visible = false;

                this.EnableMenu("1283", false);     // Remove current record
                this.AddOKButton();
                this.AddCancelButton();
                this.AddButton(BxPPSLocalization.L.ReleaseToBoM, UID_ReleaseToBoM);
            }
            protected override void AfterLoadCompleted()
            {
                // The base runs first; the steps below then adjust the loaded form inside a
                // freeze.
                base.AfterLoadCompleted();
                try
                {
                    // Freezing batches the attribute and combo changes into one redraw; the
                    // finally block always unfreezes, even when a combo fill throws.
                    this.Freeze();

                    SAPbouiCOM.Item item = this.SBOFormItems.Item(UID_ReleaseToBoM);
                    // -1 applies to every mode, so the button is first hidden everywhere.
                    item.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Visible, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    // The Ok-mode rule then overrides that, so the button is visible only when a
                    // saved recipe is shown.
                    item.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Visible, (int)SAPbouiCOM.BoAutoFormMode.afm_Ok, SAPbouiCOM.BoModeVisualBehavior.mvb_True);


                    //--------------
                    this.FillComboValidValues();
                    //--------------

                    this.myQuantityMode.ComboBox.Select(((int)EditMode.Normal).ToString(), SAPbouiCOM.BoSearchKey.psk_Index);
                }
                finally
                {
                    this.UnFreeze();
                }               
            }

            private void SwitchToFindMode()
            {
                this.ChangeFormMode(BxFormMode.Find);
                this.ClearForm();
            }

            // fills the valid values of the combo boxes; called in AfterLoadCompleted
            private void FillComboValidValues()
            {
                // The subgroup list is filled first, then the order multiples; each call adds
                // entries, so both fills rely on the combos starting out without entries.
                this.FillComboValidValues_ItemSubGroup();
                this.FillComboValidValues_OrderMultipleInProdUoM();
            }

            /// <summary>
            /// Fills the subgroup combo with a localized "none" entry (used as both value and
            /// description), then one entry per subgroup row from the business layer, keyed by Code
            /// with Name as description. Index 0, the "none" entry, is selected as the default.
            /// </summary>
            private void FillComboValidValues_ItemSubGroup()
            {
                SAPbouiCOM.ValidValues validValues = this.myItemSubGroup.ComboBox.ValidValues;
                BxPPSDataSets.BxPPSDataSet.ItemSubGroupsDataTable subGroupTable = this.App.BLLModulesManager.GetBLLModule().ItemSubGroupsQueryAll();

                validValues.Add(BxPPSLocalization.L.none, BxPPSLocalization.L.none);
                foreach (BxPPSDataSets.BxPPSDataSet.ItemSubGroupsRow subGroupRow in subGroupTable)
                {
                    validValues.Add(subGroupRow.Code, subGroupRow.Name);
                }

                this.myItemSubGroup.ComboBox.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            /// <summary>
            /// Offers three order multiples, 0.25, 0.5 and 1, as values formatted by
            /// BxCoreUtility.ToString with localized descriptions. The value for 1 is selected,
            /// matching what ClearForm resets to.
            /// </summary>
            private void FillComboValidValues_OrderMultipleInProdUoM()
            {
                SAPbouiCOM.ValidValues validValues = this.myOrderMultipleProdUoM.ComboBox.ValidValues;

                validValues.Add(BxCoreUtility.ToString(0.25m), BxPPSLocalization.L.OrderMultipleProdUoM1Per4);
                validValues.Add(BxCoreUtility.ToString(0.5m), BxPPSLocalization.L.OrderMultipleProdUoM1Per2);
                validValues.Add(BxCoreUtility.ToString(Decimal.One), BxPPSLocalization.L.OrderMultipleProdUoM1);

                this.myOrderMultipleProdUoM.ComboBox.Select(BxCoreUtility.ToString(Decimal.One), SAPbouiCOM.BoSearchKey.psk_ByValue);
            }

            #region * * * Events Handling


            /// <summary>
            /// Routes OK, Release to BoM and grid presses to their handlers. The base handler is
            /// called afterwards in every case, including when a handler has set bubbleEvent to
            /// false.
            /// </summary>
            public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                if (eventData.ItemUID == OKButtonID)
                    this.ItemPressed_OKButtonID(eventData, bubbleEvent);
                else
                if (eventData.ItemUID == UID_ReleaseToBoM)
                    this.ItemPressed_ReleaseToBoMButton(eventData, bubbleEvent);
                else
                    if (eventData.ItemUID == "BXGREEDT")
                        this.ItemPressed_Grid(eventData, bubbleEvent);

                base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            }

            /// <summary>
            /// What OK does depends on the mode; in Ok or any other mode none of these branches
            /// runs and only the base handler acts.
            /// </summary>
            private void ItemPressed_OKButtonID(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                switch (this.FormMode)
                {
                    case BxFormMode.Add:
                        this.ItemPressed_AddButton(eventData, bubbleEvent);
                        break;
                    case BxFormMode.Update:
                        this.ItemPressed_UpdateButton(eventData, bubbleEvent);
                        break;
                    case BxFormMode.Find:
                        this.ItemPressed_FindButton(eventData, bubbleEvent);
                        break;
                }
            }
            /// <summary>
            /// Runs before the action. A blank product becomes "*", so LoadRecipe takes its
            /// wildcard path. For example, blank product and version 3 search item codes LIKE "%"
            /// with version 3 and open the mass-release list. The bubble is always cancelled, so
            /// only this lookup runs, and the form goes to Ok only when an exact load succeeds.
            /// </summary>
            private void ItemPressed_FindButton(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                if (eventData.BeforeAction)
                {
                    // The product and version typed in Find mode form the search key.
                    string product = this.Product;
                    int version = myVersion.ValueAsInt;
                    if (BxCoreUtility.IsEmpty(product))
                        product = "*";

                    if (this.LoadRecipe(product, version))
                    {
                        if (this.FormMode != BxFormMode.Ok)
                            this.ChangeFormMode(BxFormMode.Ok);
                        this.App.ShowGreenText(BxPPSLocalization.L.RecipeHasBeenLoaded);
                    }
                    // The default find is always suppressed, whatever LoadRecipe returned.
                    bubbleEvent.Value = false;
                }
            }
            /// <summary>
            /// Runs before the action. It checks the header quantity in percent mode, then every
            /// line, then recomputes the totals and requires a valid total percent. Only then does
            /// it stamp the modification time and save. Any failed check clears bubbleEvent, and
            /// the progress bar is stopped in finally on every path.
            /// </summary>
            private void ItemPressed_UpdateButton(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                if (eventData.BeforeAction)
                {
                    try
                    {
                        // The bar is created with two steps.
                        this.App.StartProgressBar(BxPPSLocalization.L.UpdatingRecipe, 2);

                        // Percent mode derives line quantities from the header quantity, so a zero
                        // or negative header quantity is rejected before the lines are looked at.
                        if (this.myQuantityMode.ValueAsInt == (int)BxPPSDataSets.BxPPSDataSet.VVRecipeQuantityModeEnum.Percentage
                            && this.Quantity <= 0)
                        {
                            this.App.ShowErrorText(BxPPSLocalization.L.QuantityMustBeGreaterThanZero);
                            bubbleEvent.Value = false;
                        }
                        else
                            if (this.IsThereAnyNonPositiveQuantityOrPercent(
                                    BxPPSDataSets.BxPPSDataSet.VVRecipeQuantityMode.ToEnum(this.myQuantityMode.ValueAsInt),
                                    this.RecipeCurrent))
                            {
                                // The per-line check has already shown its own message naming the
                                // line.
                                bubbleEvent.Value = false;
                            }
                        else
                        {
                            // The totals are recomputed from the grid before the total-percent
                            // check, so the check sees current sums rather than stale ones.
                            this.RecalcTotalQuantity();
                            this.RecalcTotalPercentUsedAndAboveNormalPercentUsed();

                            // Whether the sum of percents is acceptable is decided by the grid.
                            if(!this.myGrid.IsValidTotalPercent())
                            {
                                App.ShowErrorText(BxPPSLocalization.L.TotalPercentageUsedWouldBeMoreThan100);
                                bubbleEvent.Value = false;
                            }
                            else
                            {
                                // update of modified date / time
                                BxPPSDataSet.RecipeRow recipeRow = this.RecipeCurrent;
                                // The stamp is kept to minute precision: the date goes to
                                // ModifiedDate and the hour and minute to ModifiedTime.
                                DateTime now = this.App.GetDateTimeNow();
                                recipeRow.ModifiedDate = now.Date;
                                recipeRow.ModifiedTime = new BxTime(now.Hour, now.Minute);

                                string errMsg;

                                if (recipeRow.Released) // the recipe has been released to BOMs - create a new version of the recipe before updating the current one
                                {
                                    // The new version is the Version of the row returned for the
                                    // item code plus one; if that row has version 4 the recipe is
                                    // saved as 5 and marked unreleased.
                                    recipeRow.Version = App.BLLModulesManager.GetBLLModule().Recipe_QueryByItemCode(recipeRow.ItemCode).Version + 1;
                                    recipeRow.Released = false;

                                    string newIDAndName;

                                    recipeRow.Name = newIDAndName = this.App.ServiceManager.GetNextSequence().ToString();   // force a new code
                                    recipeRow.Code = newIDAndName;
                                    // Each line gets its own new sequence code and points at the
                                    // new header code. AddOrUpdateAndReload therefore finds no
                                    // stored lines under the new code: every line is inserted and
                                    // the lines of the previous version are not queued for
                                    // deletion.
                                    foreach (BxPPSDataSet.RecipeLinesRow recipeLineRow in recipeRow.RecipeLines)
                                    {
                                        recipeLineRow.Name = newIDAndName = this.App.ServiceManager.GetNextSequence().ToString();
                                        recipeLineRow.Code = newIDAndName;
                                        recipeLineRow.FatherCode = recipeRow.Code;
                                    }

                                    BxCoreUtility.SetRowStateAddedOrModified(recipeRow, false);   // record added
                                }
                                else
                                    BxCoreUtility.SetRowStateAddedOrModified(recipeRow, true);   // record modified
                                // An empty string means success. Anything else is an error text
                                // from validation, reload or the before-save user query.
                                errMsg = this.AddOrUpdateAndReload(recipeRow);
                                if (BxCoreUtility.IsEmpty(errMsg))
                                    this.App.ShowGreenText(BxPPSLocalization.L.RecipeHasBeenUpdated);
                                else
                                    this.App.ShowErrorText(errMsg);
                            }
                        }
                    }
                    finally
                    {
                        this.App.StopProgressBar();
                    }
                }
            }
            /// <summary>
            /// True only while the Add handler runs. ItemEvent_Validate reads it to skip its
            /// product duplicate check, because the Add handler checks for an existing recipe
            /// itself.
            /// </summary>
            bool myIsIn_ItemPressed_AddButton = false;
            /// <summary>
            /// Before the action, it clears the cached myRecipe so Recipe is rebuilt from the form.
            /// It then applies the same checks as Update and refuses to add when the item-code
            /// query returns a row. After the action, it moves the form to Ok mode if it isn't
            /// there already.
            /// </summary>
            private void ItemPressed_AddButton(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                if (eventData.BeforeAction)
                {
                    try
                    {
                        // Set inside try so the finally block resets it on every exit path,
                        // including exceptions.
                        myIsIn_ItemPressed_AddButton = true;
                        this.App.StartProgressBar(BxPPSLocalization.L.AddingRecipe, 2);

                        // Dropping the cache here means every later use of Recipe in this handler
                        // works on one row built from the current form contents.
                        this.myRecipe = null;

                        if (this.myQuantityMode.ValueAsInt == (int)BxPPSDataSets.BxPPSDataSet.VVRecipeQuantityModeEnum.Percentage
                            && this.Quantity <= 0)
                        {
                            this.App.ShowErrorText(BxPPSLocalization.L.QuantityMustBeGreaterThanZero);
                            bubbleEvent.Value = false;
                        }
                        else
                            if (this.IsThereAnyNonPositiveQuantityOrPercent(
                                    BxPPSDataSets.BxPPSDataSet.VVRecipeQuantityMode.ToEnum(this.myQuantityMode.ValueAsInt),
                                    this.Recipe))
                            {
                                bubbleEvent.Value = false;
                            }
                        else
                        {
                            this.RecalcTotalQuantity();
                            this.RecalcTotalPercentUsedAndAboveNormalPercentUsed();

                            if(!this.myGrid.IsValidTotalPercent())
                            {
                                App.ShowErrorText(BxPPSLocalization.L.TotalPercentageUsedWouldBeMoreThan100);
                                bubbleEvent.Value = false;
                            }
                            else
                            {
                                // Queries by item code with version 0. Any non-null result blocks
                                // the add and shows the recipe-already-exists message.
                                BxPPSDataSets.BxPPSDataSet.RecipeRow recipeRowCheck =
                                    this.App.BLLModulesManager.GetBLLModule().Recipe_QueryByItemCodeAndVersion(this.Recipe.ItemCode, 0, false);
                                if (recipeRowCheck != null)
                                {
                                    this.App.ShowErrorText(BxPPSLocalization.L.RecipeAlreadyExistsForItemCodeFormat(this.Recipe.ItemCode));
                                    bubbleEvent.Value = false;
                                }
                                else
                                {
                                    // Creation time is stamped with minute precision, the same way
                                    // updates stamp modification time.
                                    DateTime now = this.App.GetDateTimeNow();
                                    this.Recipe.CreatedDate = now.Date;
                                    this.Recipe.CreatedTime = new BxTime(now.Hour, now.Minute);

                                    // The header is marked as added; AddOrUpdateAndReload sets the
                                    // state of each line itself.
                                    BxCoreUtility.SetRowStateAddedOrModified(this.Recipe, false);   // record added

                                    string errMsg = this.AddOrUpdateAndReload(this.Recipe);
                                    if (BxCoreUtility.IsEmpty(errMsg))
                                        this.App.ShowGreenText(BxPPSLocalization.L.RecipeHasBeenAdded);
                                    else
                                        this.App.ShowErrorText(errMsg);
                                }
                            }
                        }
                    }
                    finally
                    {
                        myIsIn_ItemPressed_AddButton = false;
                        this.App.StopProgressBar();
                    }
                }
                else
                    if (this.FormMode != BxFormMode.Ok)
                        this.ChangeFormMode(BxFormMode.Ok);
            }

            /// <summary>
            /// Returns true at the first offending line and shows a message with its VisualOrder.
            /// In Absolute mode each line's Quantity must be positive; in any other mode each
            /// line's Percent must be positive. An empty line table returns false, because the
            /// loops never run.
            /// </summary>
            private bool IsThereAnyNonPositiveQuantityOrPercent(
                BxPPSDataSets.BxPPSDataSet.VVRecipeQuantityModeEnum qtyMode,
                BxPPSDataSets.BxPPSDataSet.RecipeRow recipe)
            {
                BxPPSDataSets.BxPPSDataSet.RecipeLinesDataTable recipeLines = recipe.RecipeLines;

                // Only Absolute checks quantities; every other mode value falls into the
                // percentages branch.
                if (qtyMode == BxPPSDataSets.BxPPSDataSet.VVRecipeQuantityModeEnum.Absolute)
                {
                    foreach (BxPPSDataSets.BxPPSDataSet.RecipeLinesRow rl in recipeLines)
                    {
                        if (rl.Quantity <= 0)
                        {
                            this.App.ShowErrorText(BxPPSLocalization.L.QuantityMustBeGreaterThanZeroInLineFormat(rl.VisualOrder));
                            return true;
                        }
                    }
                }
                else    // percentages
                {
                    foreach (BxPPSDataSets.BxPPSDataSet.RecipeLinesRow rl in recipeLines)
                    {
                        if (rl.Percent <= 0)
                        {
                            this.App.ShowErrorText(BxPPSLocalization.L.PercentMustBeGreaterThanZeroInLineFormat(rl.VisualOrder));
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Runs the before-save user query, saves, reloads, and then runs the after-save query
            /// only when no error occurred. For example, form lines L1 and L2 with stored lines L1
            /// and L3 give L1 modified, L2 added and a copy of L3 in the deletion table. With no
            /// lines at all nothing is saved and ThereIsNoLineInRecipe is returned.
            /// </summary>
            private string AddOrUpdateAndReload(BxPPSDataSet.RecipeRow recipe)
            {
                // A non-empty result from this query is not shown as is; it is replaced at the end
                // by a generic message naming the query.
                string errMsg = App.BLLModulesManager.GetBLLModule().UserQueryExecute_Recipe_BeforeAddOrUpdate(recipe);
                if (BxCoreUtility.IsEmpty(errMsg))
                {
                    // Stored lines are looked up under the row's current Code. After a version
                    // bump that code is new, so nothing is found.
                    BxPPSDataSets.BxPPSDataSet.RecipeLinesDataTable dbRecipeLines = App.BLLModulesManager.GetBLLModule().RecipeLines_GetByRecipeCode(recipe.Code);

                    foreach (BxPPSDataSets.BxPPSDataSet.RecipeLinesRow recipeLineRow in recipe.RecipeLines)
                    {
                        // A line whose code isn't stored is marked added; one that is stored is
                        // marked modified.
                        if (dbRecipeLines.FindByCode(recipeLineRow.Code) == null)
                            BxCoreUtility.SetRowStateAddedOrModified(recipeLineRow, false);
                        else
                            BxCoreUtility.SetRowStateAddedOrModified(recipeLineRow, true);
                    }

                    // Stored lines that are no longer on the form are cloned into a separate
                    // table, which is passed to Recipes_Update for deletion.
                    BxPPSDataSets.BxPPSDataSet.RecipeLinesDataTable recipeLinesToDelete = BxPPSDataSets.BxPPSDataSet.Me.NewRecipeLinesDataTable();
                    foreach (BxPPSDataSets.BxPPSDataSet.RecipeLinesRow dbRecipeLineRow in dbRecipeLines)
                    {
                        if (recipe.RecipeLines.FindByCode(dbRecipeLineRow.Code) == null)
                        {
                            BxPPSDataSets.BxPPSDataSet.RecipeLinesRow toDeleteRow = recipeLinesToDelete.NewRecipeLinesRow();
                            BxCoreUtility.CloneRowTyped(dbRecipeLineRow, toDeleteRow);
                            recipeLinesToDelete.AddRecipeLinesRow(toDeleteRow);
                        }
                    }

                    // Saving needs at least one line; otherwise the error below is returned and
                    // the database is left as it was.
                    if (recipe.RecipeLines.Count > 0)
                    {
                        // UDF values from the side form and the grid are read before saving,
                        // because LoadRecipe repaints the form from the database. They are written
                        // back after the reload.
                        BxDictionary<string, string> udfData = (this.myTxUDFForm != null) ? this.myTxUDFForm.ReadDataFromForm(false) : new BxDictionary<string, string>();
                        List<BxDictionary<string, object>> gridUdfData = this.myGrid.ReadUDFData();

                        // The whole header table of the row is passed, together with the lines to
                        // delete.
                        App.BLLModulesManager.GetBLLModule().Recipes_Update(recipe.Table as BxPPSDataSets.BxPPSDataSet.RecipeDataTable, recipeLinesToDelete);

                        // The reload uses the item code from Recipe, which is the cached row or
                        // one rebuilt from the form. A failed reload returns an error before the
                        // UDF data is restored or the after-save query runs.
                        if (!this.LoadRecipe(this.Recipe.ItemCode, recipe.Version))
                            return BxPPSLocalization.L.CannotLoadItemFormat(recipe.ItemCode);
                        if (this.myTxUDFForm != null)
                            this.myTxUDFForm.LoadDataToForm(udfData);
                        this.myGrid.LoadData(gridUdfData);
                        // Grid UDF values are written to the database only after the reload has
                        // given the lines their stored identity.
                        this.myGrid.SaveUDFDataToDB();
                    }
                    else
                        errMsg = BxPPSLocalization.L.ThereIsNoLineInRecipe;
                }
                else
                    errMsg = BxPPSLocalization.L.ValidationErrorBasedOnUserQueryFormat("BXPPS_Recipe_BeforeAddOrUpdate");
                // The after-save user query runs only on success.
                if(BxCoreUtility.IsEmpty(errMsg))
                    App.BLLModulesManager.GetBLLModule().UserQueryExecute_Recipe_AfterAddOrUpdate(recipe);
                return errMsg;
            }
            /// <summary>
            /// Before the action, it builds the current recipe from the form and looks up the
            /// product tree for its item. If that tree already carries this version and the recipe
            /// is flagged released, it refuses. Otherwise it calls the release, logs and shows any
            /// exception without rethrowing it, and reloads the recipe either way.
            /// </summary>
            private void ItemPressed_ReleaseToBoMButton(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                if (eventData.BeforeAction)
                {
                    BxPPSDataSet.RecipeRow recipe = this.RecipeCurrent;

                    BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow productTreesRow = App.BLLModulesManager.GetBLLModule().ProductTreeGetByProductCode(App.DBConnectionParams, recipe.ItemCode);
                    // All three conditions must hold to refuse: a tree exists, its RecipeVersion
                    // equals the recipe's version, and the recipe is marked released.
                    if (productTreesRow != null && productTreesRow.RecipeVersion == recipe.Version && recipe.Released)
                    {
                        App.ShowErrorText(BxPPSLocalization.L.RecipeIsAlreadyReleased);
                        bubbleEvent.Value = false;
                    }
                    else
                    {
                        try
                        {
                            App.StartProgressBar(BxPPSLocalization.L.ReleasingToBoM, 2);

                            try
                            {
                                // The second argument is passed as false.
                                App.BLLModulesManager.GetBLLModule().Recipe_ReleaseToBoM(recipe, false);
                            }
                            catch (Exception ex)
                            {
                                App.ServiceManager.LoggingService.LogError(ex.Message);
                                App.ShowErrorText(ex.Message);
                            }

                            // The reload refreshes flags such as Released; if it fails, the bubble
                            // is cancelled.
                            if (!this.LoadRecipe(recipe.ItemCode, recipe.Version))
                                bubbleEvent.Value = false;
                        }
                        finally
                        {
                            App.StopProgressBar();
                        }
                    }
                }
            }
            /// <summary>
            /// Before the action, a press on the header (Row below 0) in Add, Update or Ok mode
            /// appends a line and cancels the default handling. After the action, a press on a data
            /// row in the AboveNorm column recomputes the totals.
            /// </summary>
            private void ItemPressed_Grid(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                if (eventData.BeforeAction)
                {
                    if ((this.FormMode == BxFormMode.Add || this.FormMode == BxFormMode.Update)
                        || this.FormMode == BxFormMode.Ok)
                    {
                        if (eventData.Row < 0)      // press on header
                        {
                            this.myGrid.AppendRow();
                            bubbleEvent.Value = false;
                        }
                    }
                }
                else
                {
                    // The AboveNorm column is matched by its normalized column name, the form in
                    // which grid column UIDs are reported.
                    if (eventData.Row >= 0 && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.RecipeLines.AboveNormColumn))
                        this.RecalcTotalPercentUsedAndAboveNormalPercentUsed();
                }
            }
            #endregion

            #region * * * New Data Handling

            /// <summary>
            /// Returns true only when an exact product code loads. Empty codes return false. Codes
            /// containing "*" are turned into a LIKE pattern ("*" becomes "%"), optionally filtered
            /// by a positive version, ordered by item code then version descending, and handed to
            /// the mass-release form; that path always returns false. A missing recipe shows
            /// NoRecordsFound.
            /// </summary>
            public bool LoadRecipe(string productCode, int version)
            {
                if (!BxCoreUtility.IsEmpty(productCode))
                {
                    if (productCode.Contains("*"))
                    {
                        string sqlClauseWhere = BxCoreUtility.ClauseLIKE(BxPPSDataSets.BxPPSDataSet.Me.Recipe.ItemCodeColumn, productCode.Replace("*", "%"));
                        // Version 0 or less means any version.
                        if (version > 0)
                            sqlClauseWhere += " AND " + BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.Recipe.VersionColumn, version);

                        // ordering by code and version desc -> the first pile of rows is always made up by the latest versions of recipes
                        string sqlOrderBy = BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.Recipe.ItemCodeColumn) + ", "
                        + BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.Recipe.VersionColumn) + " DESC ";

                        BxPPSDataSets.BxPPSDataSet.RecipeDataTable dtRecipe = App.BLLModulesManager.GetBLLModule().Recipe_Query(sqlClauseWhere, sqlOrderBy, false);
                        if (dtRecipe.Count > 0)
                            this.App.ServiceManager.UIFactory.NewFrm_RecipeMassRelease(dtRecipe, this);
                        else
                            this.App.ShowErrorText(BxPPSLocalization.L.NoRecordsFound);
                    }
                    else
                    {
                        // current state of form (add/update/find)
                        BxFormMode formMode = this.FormMode;

                        BxPPSDataSets.BxPPSDataSet.RecipeRow recipeRow
                           = App.BLLModulesManager.GetBLLModule().Recipe_QueryByItemCodeAndVersion(productCode, version, true);
                        if (recipeRow != null)
                        {
                            // A form in Find mode is switched to Ok before the fields are filled.
                            if (this.FormMode == BxFormMode.Find)
                                this.ChangeFormMode(BxFormMode.Ok);
                            this.InitData_FromRecipeRow_ToFormItems(recipeRow);
                            // After the fill, a form that started in Ok or Find ends in Ok. One
                            // that started in Add or Update is not switched here.
                            if (formMode == BxFormMode.Ok || formMode == BxFormMode.Find)
                                this.ChangeFormMode(BxFormMode.Ok);

                            return true;
                        }
                        else
                            this.App.ShowErrorText(BxPPSLocalization.L.NoRecordsFound);
                    }
                }
                return false;
            }
            /// <summary>
            /// Cache behind Recipe. It is set lazily by that getter and directly by
            /// InitData_FromRecipeRow_ToFormItems, and cleared by the Add and Find menus and at the
            /// start of an Add press.
            /// </summary>
            private BxPPSDataSets.BxPPSDataSet.RecipeRow myRecipe;
            /// <summary>
            /// Returns the cached row, building it from the form on first use. Later edits on the
            /// form are not reflected until the cache is cleared.
            /// </summary>
            public BxPPSDataSets.BxPPSDataSet.RecipeRow Recipe
            {
                get
                {
                    if (this.myRecipe == null)
                        this.myRecipe = this.InitData_FromFormItems_ToRecipeRow();
                    return this.myRecipe;
                }
            }
            /// <summary>
            /// Builds a new row from the form on every call, in a new table. Callers get the
            /// current form contents, but each call with an empty Code also draws a new sequence
            /// number.
            /// </summary>
            public BxPPSDataSets.BxPPSDataSet.RecipeRow RecipeCurrent
            {
                get
                {
                    return this.InitData_FromFormItems_ToRecipeRow();
                }
            }
            /// <summary>
            /// Returns null when no product is entered. Otherwise it builds a header row in a new
            /// Recipe table from the items, with Code and Name set to the same value, adds fresh
            /// lines from the grid, and attaches the row to that table before returning it.
            /// </summary>
            private BxPPSDataSets.BxPPSDataSet.RecipeRow InitData_FromFormItems_ToRecipeRow()
            {
                if (BxCoreUtility.IsEmpty(this.Product))
                    return null;
                else
                {
                    BxPPSDataSets.BxPPSDataSet.RecipeDataTable recipeTable = BxPPSDataSets.BxPPSDataSet.Me.NewRecipeDataTable();
                    BxPPSDataSets.BxPPSDataSet.RecipeRow recipeRow = recipeTable.NewRecipeRow();

                    // The stored Code is kept when present; otherwise a new number from the
                    // sequence service becomes both Code and Name.
                    recipeRow.Code = recipeRow.Name = (!BxCoreUtility.IsEmpty(myCode.ValueAsString)) ? myCode.ValueAsString : App.BLLModulesManager.GetSequenceService().GetNextNumber().ToString();
                    recipeRow.Cancelled = false;
                    // The inventory UoM comes from the quantity item's static caption, which
                    // InitData_FromRecipeRow_ToFormItems fills from the stored row.
                    recipeRow.InventoryUoMTrans = myQuantity.ValueSelectorAsStaticText.Caption;
                    recipeRow.ItemCode = Product;
                    recipeRow.ItemNameTrans = myProduct.RightValueAsString;
                    recipeRow.OrderMultipleInProdUoM = myOrderMultipleProdUoM.ValueAsDecimal;
                    recipeRow.Quantity = Quantity;
                    recipeRow.RecipeQuantityMode = BxPPSDataSets.BxPPSDataSet.VVRecipeQuantityMode.ToEnum(myQuantityMode.ValueAsInt);
                    recipeRow.Released = myIsReleased.ValueAsBool;
                    recipeRow.TechnologyLoss = myTechnologyLoss.ValueAsDecimal;
                    // UserSign is taken from the connected company's user signature.
                    recipeRow.UserSign = this.App.DICompany.UserSignature;
                    recipeRow.Version = myVersion.ValueAsInt;

                    // A new lines table is attached first, so the grid fills a table owned by this
                    // row.
                    recipeRow.RecipeLines = BxPPSDataSets.BxPPSDataSet.Me.NewRecipeLinesDataTable();
                    this.myGrid.InitData_FromGrid_ToRecipeLines(recipeRow);

                    recipeTable.AddRecipeRow(recipeRow);
                    return recipeRow;
                }
            }
            /// <summary>
            /// Inside a freeze, it empties the grid and clears the header, writes every header
            /// field and the lines from the row, and caches the row as myRecipe. It then adapts the
            /// grid and quantity item to the mode, recomputes the totals, and loads the UDF side
            /// form by Code.
            /// </summary>
            private void InitData_FromRecipeRow_ToFormItems(BxPPSDataSets.BxPPSDataSet.RecipeRow recipeRow)
            {
                try
                {
                    this.Freeze();

                    // The grid is emptied before ClearForm so the lines from the previous recipe
                    // don't remain beside the new header.
                    myGrid.Empty();
                    this.ClearForm();

                    myCode.ValueAsString = recipeRow.Code;
                    Product = recipeRow.ItemCode;
                    myProduct.RightValueAsString = recipeRow.ItemNameTrans;
                    Quantity = recipeRow.Quantity;
                    myQuantity.ValueSelectorAsStaticText.Caption = recipeRow.InventoryUoMTrans;
                    myQuantityMode.ValueAsInt = (int)recipeRow.RecipeQuantityMode;
                    myVersion.ValueAsInt = recipeRow.Version;
                    myOrderMultipleProdUoM.ValueAsDecimal = recipeRow.OrderMultipleInProdUoM;
                    myTechnologyLoss.ValueAsDecimal = recipeRow.TechnologyLoss;
                    myIsReleased.ValueAsBool = recipeRow.Released;

                    this.myGrid.InitData_FromRecipeLines_ToGrid(recipeRow.RecipeLines);

                    // The loaded row becomes the cached Recipe, so an Add press or reload after
                    // this point works on it until the cache is cleared.
                    this.myRecipe = recipeRow;

                    // Columns and quantity editability follow the stored mode; only the Percentage
                    // mode counts as percent here.
                    this.OnChanged_QuantityMode(recipeRow.RecipeQuantityMode == BxPPSDataSets.BxPPSDataSet.VVRecipeQuantityModeEnum.Percentage);
                    // Runs after the grid is filled, so it sees the loaded lines.
                    this.QuantityMode_EnableOrDisableBasedOnGridEmptiness();
                    // In Normal mode this overwrites the loaded quantity with the sum of the lines
                    // and recomputes the percents; in percent mode it does nothing.
                    this.RecalcTotalQuantity();
                    this.RecalcTotalPercentUsedAndAboveNormalPercentUsed();

                    // UDF values are loaded by the Code the row was saved under.
                    this.TxUDFFormLoadFromDataBase(this.myRecipe.Code);
                    this.SBOForm.Select();
                }
                finally
                {
                    this.UnFreeze();
                }
            }
            /// <summary>
            /// Inside a freeze, resets the header to defaults: empty product and name, quantity 0,
            /// mode 0, version 0, order multiple 1, loss 0, not released. The grid is not touched
            /// here.
            /// </summary>
            private void ClearForm()
            {
                try
                {
                    this.Freeze();

                    Product = string.Empty;
                    myProduct.RightValueAsString = string.Empty;
                    Quantity = decimal.Zero;
                    myQuantity.ValueSelectorAsStaticText.Caption = string.Empty;
                    myQuantityMode.ValueAsInt = 0;
                    myVersion.ValueAsInt = 0;
                    myOrderMultipleProdUoM.ValueAsDecimal = Decimal.One;
                    myTechnologyLoss.ValueAsDecimal = Decimal.Zero;
                    myIsReleased.ValueAsBool = false;

                    // The UDF form is cleared by reading its current keys and writing an empty
                    // string back for each one.
                    if (this.myTxUDFForm != null)
                    {
                        BxDictionary<string, string> emptyData = this.myTxUDFForm.ReadDataFromForm(false);
                        // Keys are copied into a list first, so the dictionary is not changed
                        // while its key collection is being enumerated.
                        List<string> keys = new List<string>(emptyData.Keys);
                        foreach (string key in keys)
                            emptyData[key] = "";
                        this.myTxUDFForm.LoadDataToForm(emptyData);
                    }
                    try
                    {
                        // Focus moves to the product only when this form is the application's
                        // active form; any exception from this lookup is swallowed, so clearing
                        // never fails because of focus.
                        if (this.App.SBOApplication.Forms.ActiveForm.UniqueID == this.SBOForm.UniqueID)
                            this.SBOForm.ActiveItem = myProduct.DataEntryItemUniqueID;
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    this.UnFreeze();
                }
            }
            /// <summary>
            /// The business layer resolves the next, previous or other record from the key value
            /// and reports the outcome through resultType.
            /// </summary>
            protected override System.Data.DataRow NavigateRecord(object pkValue, BxNavigationType type, out BxNavigationResultType resultType)
            {
                return this.App.BLLModulesManager.GetBLLModule().Recipe_NavigateQuery(pkValue, type, out resultType);
            }
            /// <summary>
            /// The key is the Code of a row rebuilt from the form, or null when no product is
            /// entered.
            /// </summary>
            protected override object CurrentDataRowPKValue
            {
                get
                {
                    BxPPSDataSets.BxPPSDataSet.RecipeRow recipeRow = this.RecipeCurrent;
                    if (recipeRow != null)
                        return recipeRow.Code;
                    else
                        return null;
                }
            }
            /// <summary>
            /// The navigated row is cast to RecipeRow, painted onto the form, and the form is put
            /// in Ok mode.
            /// </summary>
            protected override void LoadDataForDataRow(DataRow row)
            {
                base.LoadDataForDataRow(row);
                this.InitData_FromRecipeRow_ToFormItems(row as BxPPSDataSets.BxPPSDataSet.RecipeRow);
                this.ChangeFormMode(BxFormMode.Ok);
            }
            /// <summary>
            /// In percent mode both totals are summed from the grid: plain percents for the first
            /// and above-normal percents for the second. In any other mode they are fixed at 100
            /// and 0, since all lines together make up the whole quantity.
            /// </summary>
            public void RecalcTotalPercentUsedAndAboveNormalPercentUsed()
            {
                if (myQuantityMode.ValueAsInt == (int)EditMode.Percent)
                {
                    myTotalPercentUsed.ValueAsDecimal = myGrid.SumOfPercentsOrAboveNormalPercents(false);
                    myTotalAboveNormalPercentUsed.ValueAsDecimal = myGrid.SumOfPercentsOrAboveNormalPercents(true);
                }
                else
                {
                    myTotalPercentUsed.ValueAsDecimal = 100;
                    myTotalAboveNormalPercentUsed.ValueAsDecimal = 0;
                }
            }

            /// <summary>
            /// Values 0 and 1, compared with the int held by myQuantityMode; Normal is also the
            /// combo index that AfterLoadCompleted selects.
            /// </summary>
            public enum EditMode
            {
                Normal,
                Percent
            }
            /// <summary>
            /// Only in Normal mode: the header quantity becomes the sum of the line quantities, and
            /// that sum goes back to the grid to recompute its percents. Lines of 2 and 3 give a
            /// quantity of 5, and RecalcPercents is passed 5. In other modes nothing changes.
            /// </summary>
            public void RecalcTotalQuantity()
            {
                if (myQuantityMode.ValueAsInt == (int)EditMode.Normal)
                {
                    decimal totalQuantity = myGrid.SumOfQuantities();
                    this.Quantity = totalQuantity;
                    this.myGrid.RecalcPercents(this.Quantity);
                }
            }
            #endregion


            #region * * * Menu Events Handling


            /// <summary>
            /// After the base handler and the action, it starts a new recipe inside a freeze. The
            /// cache, header and grid are cleared, the version is set to 1, and one empty line is
            /// appended ready for input.
            /// </summary>
            public override void MenuEvent_AddMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.MenuEvent_AddMode(eventData, bubbleEvent);
                if (!eventData.BeforeAction)
                {
                    try
                    {
                        this.Freeze();

                        this.myRecipe = null;
                        this.ClearForm();
                        this.myGrid.Empty();
                        this.myVersion.ValueAsInt = 1;
                        this.myGrid.AppendRow();
                    }
                    finally
                    {
                        this.UnFreeze();
                    }
                }
            }
            /// <summary>
            /// After the action, it clears the cache, the header and the grid so Find starts from
            /// empty fields.
            /// </summary>
            public override void MenuEvent_FindMode(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.MenuEvent_FindMode(eventData, bubbleEvent);
                if (!eventData.BeforeAction)
                {
                    try
                    {
                        this.Freeze();

                        this.myRecipe = null;
                        this.ClearForm();
                        this.myGrid.Empty();
                    }
                    finally
                    {
                        this.UnFreeze();
                    }
                }
            }
            /// <summary>
            /// Only the quantity mode combo is handled. Before the action the change is refused
            /// while the grid has lines; after it, the grid columns and quantity item are adjusted
            /// to the new mode.
            /// </summary>
            public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.ItemEvent_ComboSelect(eventData, bubbleEvent);
                if (eventData.ItemUID == myQuantityMode.DataEntryItemUniqueID)
                {
                    if (!eventData.BeforeAction)
                    {
                        this.OnChanged_QuantityMode(myQuantityMode.ValueAsInt == (int)EditMode.Percent);
                    }
                    else
                    {
                        if (!this.myGrid.IsEmpty())
                        {
                            this.App.ShowErrorText(BxPPSLocalization.L.QuantityModeCantBeChangedTheGridIsNotEm);
                            bubbleEvent.Value = false;
                        }
                    }
                }
            }
            /// <summary>
            /// Acts only when the grid is empty, and then enables the mode combo if it is not
            /// already enabled. With lines present it leaves the combo as it is;
            /// ItemEvent_ComboSelect refuses mode changes in that case.
            /// </summary>
            private void QuantityMode_EnableOrDisableBasedOnGridEmptiness()
            {
                if (this.myGrid.IsEmpty())
                {
                    if(this.myQuantityMode.DataEntryItem.Enabled != this.myGrid.IsEmpty())
                        this.myQuantityMode.Enable = this.myGrid.IsEmpty();
                }
            }
            /// <summary>
            /// Percent mode makes the header quantity editable and resets the percent total to 0.
            /// Other modes lock the quantity, since it is summed from the lines, and set the total
            /// to 100. The grid disables the columns that don't apply.
            /// </summary>
            private void OnChanged_QuantityMode(bool isPercent)
            {
                this.myGrid.DisableColumnsByQuantityMode(isPercent);
                this.myTotalPercentUsed.ValueAsDecimal = isPercent ? 0 : 100;
                this.myQuantity.Enable = isPercent;

                this.RedrawScreen();
            }
            /// <summary>
            /// Re-entrancy guard for ItemEvent_Validate. Each call saves the value on entry and
            /// restores it in finally, so a nested call can't clear the outer call's flag.
            /// </summary>
            private bool myIsInValidate = false;
            /// <summary>
            /// Skipped while the form is closing. A validate that starts while another is in
            /// progress does nothing beyond the base handler.
            /// </summary>
            public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.ItemEvent_Validate(eventData, bubbleEvent);
                if (!this.myIsClosingForm)
                {
                    bool wasInValidate = this.myIsInValidate;
                    try
                    {
                        if (!this.myIsInValidate)
                        {
                            this.myIsInValidate = true;
                            // Quantity checks run before and after the action;
                            // ValidateEvent_Quantity acts only before it.
                            if (eventData.ItemUID == myQuantity.DataEntryItemUniqueID)
                                ValidateEvent_Quantity(eventData, bubbleEvent);

                            if (!eventData.BeforeAction)
                            {
                                // After any validate outside Find mode, the mode combo's enabled
                                // state is refreshed, since a line edit may leave the grid empty.
                                if (this.FormMode != BxFormMode.Find)
                                {
                                    this.QuantityMode_EnableOrDisableBasedOnGridEmptiness();
                                }
                            }
                            else
                            {
                                if (this.FormMode == BxFormMode.Add)
                                {
                                    if (eventData.ItemUID == myProduct.DataEntryItemUniqueID)
                                    {
                                        // In Add mode, leaving the product field checks whether a
                                        // recipe already exists for it. The check is skipped while
                                        // the Add button handler runs, because that handler
                                        // performs its own check.
                                        if (!myIsIn_ItemPressed_AddButton)
                                        {
                                            BxPPSDataSets.BxPPSDataSet.RecipeRow recipeRowCheck = App.BLLModulesManager.GetBLLModule().Recipe_QueryByItemCode(Product);
                                            if (recipeRowCheck != null)
                                            {
                                                this.App.ShowErrorText(BxPPSLocalization.L.RecipeAlreadyExistsForItemCodeFormat(Product));
                                                bubbleEvent.Value = false;
                                                // Returning here still runs the finally block, so
                                                // the guard flag is restored.
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        this.myIsInValidate = wasInValidate;
                    }
                }
            }
            /// <summary>
            /// Before the action and only with a product entered, it rejects a zero or negative
            /// quantity. In Percentage mode it recomputes the line quantities from the header
            /// quantity: with a header of 200, the grid is passed 200 to scale its lines.
            /// </summary>
            private void ValidateEvent_Quantity(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                if (eventData.BeforeAction)
                {
                    if (!BxCoreUtility.IsEmpty(this.Product))
                    {
                        if (this.Quantity <= 0)
                        {
                            this.App.ShowErrorText(BxPPSLocalization.L.QuantityMustBeGreaterThanZero);
                            bubbleEvent.Value = false;
                        }
                        else
                        {
                            if (myQuantityMode.ValueAsInt == (int)BxPPSDataSets.BxPPSDataSet.VVRecipeQuantityModeEnum.Percentage)
                                myGrid.RecalcQuantities(Quantity);
                        }
                    }
                }
            }

            /// <summary>
            /// Reads the side-form and grid UDF values first, then turns the current recipe into a
            /// new unsaved one in Add mode. It gets new sequence codes for the header and every
            /// line, version 1, not released, and a blank item code and name. It paints that row
            /// onto the form and writes the saved UDF values back.
            /// </summary>
            protected override void OnDuplicate()
            {
                base.OnDuplicate();

                try
                {
                    this.Freeze();

                    // The UDF values must be read before InitData_FromRecipeRow_ToFormItems clears
                    // and reloads the side form.
                    BxDictionary<string, string> dataInUdfForm = (this.myTxUDFForm != null) ? this.myTxUDFForm.ReadDataFromForm(false) : new BxDictionary<string,string>();
                    List<BxDictionary<string, object>> dataInGridUdf = this.myGrid.ReadUDFData();

                    BxPPSDataSets.BxPPSDataSet.RecipeRow recipeRow = this.RecipeCurrent;

                    this.ChangeFormMode(BxFormMode.Add);

                    string newIDAndName;

                    recipeRow.Name = newIDAndName = this.App.ServiceManager.GetNextSequence().ToString();   // force a new code
                    recipeRow.Code = newIDAndName;
                    recipeRow.Version = 1;
                    recipeRow.Released = false;

                    // The product is blanked because the Add duplicate check allows only one
                    // recipe per item code.
                    recipeRow.ItemCode = String.Empty;
                    recipeRow.ItemNameTrans = String.Empty;

                    foreach (BxPPSDataSet.RecipeLinesRow recipeLineRow in recipeRow.RecipeLines)
                    {
                        recipeLineRow.Name = newIDAndName = this.App.ServiceManager.GetNextSequence().ToString();   // force a new code
                        recipeLineRow.Code = newIDAndName;
                        // Each line is re-parented to the new header code.
                        recipeLineRow.FatherCode = recipeRow.Code;
                    }

                    this.InitData_FromRecipeRow_ToFormItems(recipeRow);

                    // The copied UDF values replace what the reload put into the side form.
                    if(this.myTxUDFForm != null)
                        this.myTxUDFForm.LoadDataToForm(dataInUdfForm);
                    this.myGrid.LoadData(dataInGridUdf);
                }
                finally
                {
                    this.UnFreeze();
                }
            }
            /// <summary>
            /// After any menu action, menu enablement is reapplied for the mode the form ends up
            /// in.
            /// </summary>
            public override void MenuEventHandler(BxMenuEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.MenuEventHandler(eventData, bubbleEvent);

                if (!eventData.BeforeAction)
                {
                    this.OnFormModeChange();
                }
            }
            /// <summary>
            /// Sets the mode inside a freeze and reapplies the mode-dependent menus and visibility
            /// before unfreezing.
            /// </summary>
            public void ChangeFormMode(BxFormMode newFormMode)
            {
                try
                {
                    this.Freeze();
                    this.FormMode = newFormMode;
                    this.OnFormModeChange();
                }
                finally
                {
                    this.UnFreeze();
                }
            }
            /// <summary>
            /// In Find mode the quantity entry is set to be hidden in Find. In Ok, Update and Add
            /// the duplicate and row menus are enabled, and in any other mode they are disabled.
            /// The delete-record menu is disabled in every mode.
            /// </summary>
            private void OnFormModeChange()
            {
                if (this.FormMode == BxFormMode.Find)
                {
                    this.myQuantity.DataEntryItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Visible, (int)SAPbouiCOM.BoAutoFormMode.afm_Find, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                }

                if (this.FormMode == BxFormMode.Ok)
                {
                    this.EnableMenu("1287", true);     // duplicate
                    this.EnableMenu("1292", true);     // add row
                    this.EnableMenu("1293", true);     // delete row
                    this.EnableMenu("1294", true);     // update row
                }
                else
                    if (this.FormMode == BxFormMode.Update || this.FormMode == BxFormMode.Add)
                    {
                        this.EnableMenu("1287", true);     // duplicate
                        this.EnableMenu("1292", true);     // add row
                        this.EnableMenu("1293", true);     // delete row
                        this.EnableMenu("1294", true);     // update row
                    }
                    else
                    {
                        this.EnableMenu("1287", false);     // duplicate
                        this.EnableMenu("1292", false);     // add row
                        this.EnableMenu("1293", false);     // delete row
                        this.EnableMenu("1294", false);     // update row
                    }
                // Disabled again on every mode change, matching InitializeComponent.
                this.EnableMenu("1283", false);     // Remove current record
            }

            #endregion
        }
    }
}
