/*
 * Collects price-list calculation parameters and runs the calculation on a background thread. The
 * form's fields supply the calculation date, item group, product range, item-property filter and
 * save flag. Calculate first narrows items by the item-property filter and fetches the matching
 * product trees. It then drops trees whose procurement method is Buy and loads the rest into a
 * calculator. The calculator then works through them one object at a time. Any errors open a
 * results form; otherwise a calculated-prices form opens with the save flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BxLib;
using BxLibCore;
using BxPPSLocalization;
using ValmeTor.UISupport;
using BxPPSBLLModules;
using BxPPSBLLModules.MaCC;
using BxPPSBOImplementations;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSIBOImplementations;
using SAPbobsCOM;
using System.Threading;
using SAPbouiCOM;
using ItemsDataTable = BxPPSDataSets.BxPPSDataSet.ItemsDataTable;
using ItemsRow = BxPPSDataSets.BxPPSDataSet.ItemsRow;
using ProductTreesRow = BxPPSDataSets.BxPPSDataSet.ProductTreesRow;
using VVProcurementMethodEnum = BxPPSDataSets.BxPPSDataSet.VVProcurementMethodEnum;
using ProductTreesObjectList = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectList;
using ProductTreesObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow;

namespace ValmeTor.BxPPSForms
{
    public class Frm_MaCCPriceListCalculationParameters : BxPPSFormDA
    {
        public const string FORM_TYPE_CODE = "BXPMaCCPLC";
        protected const string UID_CalculationDate          = "BXPClcDt";
        protected const string UID_ItemGroup                = "BXPItmGr";
        protected const string UID_ProductFrom              = "BXPPrdFr";
        protected const string UID_ProductTo                = "BXPPrdTo";
        protected const string UID_Calculate                = "BXPMCalc";
        protected const string UID_SaveCalculations         = "BXPSC";
        protected const string UID_ItemProperties           = "BXPIP";
        protected const string UID_ItemPropertiesEditText   = "BXPIPE";

        private BxLib.BxItemBox                  myBox = null;
        private BxLib.BxLabeledItem              myCalculationDateItem = null;
        private BxLib.BxLabeledItem              myItemGroupItem = null;
        private BxPPSItemFKFieldSet              myProductFromItem;
        private BxPPSItemFKFieldSet              myProductToItem;
        private BxLib.BxLabeledItem              mySaveCalculations = null;
        private SAPbouiCOM.Item                  myItemPropertiesEditTextItem = null;
        private ItemPropertiesParameters         myItemPropertiesParameters = null;

        protected override bool UseBxFormPreferences
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Relies on InitializeComponent having already run, because the fields used here are
        /// assigned there and start as null.
        /// </summary>
        public Frm_MaCCPriceListCalculationParameters(BxLib.BxApplication app)
            : base(app, FORM_TYPE_CODE, L.MaCCCalculatePriceLists
                     , 600, 135, 1)
        {
            FormMode = BxFormMode.fmOK;            
            myCalculationDateItem.ValueAsDateTime = DateTime.Today;
            // Fills the item-group combo box with the groups returned by the BLL module.
            myItemGroupItem.SetValidValues(App.BLLModulesManager.GetBLLModule()
                .ItemGroupQueryAsValidValues(App.DBConnectionParams, true), false);
            SAPbouiCOM.Item itemPropertiesButton = FindItem(UID_ItemProperties);
            // The item-properties button is sized to the date label, less 5. A disabled edit text
            // is placed beside it, aligned with the date entry field, to display the chosen
            // properties.
            itemPropertiesButton.Width = myCalculationDateItem.LabelItem.Width - 5;
            myItemPropertiesEditTextItem =
                AddEditText(myCalculationDateItem.DataEntryItem.Left, itemPropertiesButton.Top + 2, 
                            myCalculationDateItem.DataEntryItem.Width, UID_ItemPropertiesEditText);
            myItemPropertiesEditTextItem.Enabled = false;
            SBOForm.AutoManaged = false; // Sorry, its a hack.
        }

        public override void InitializeComponent()
        {
            EnableAddModeMenu = EnableFindModeMenu = false;

            myBox = new BxLib.BxItemBox(App, this, layoutConditions: new BxLib.BxLayoutConditions(1));
            myCalculationDateItem = myBox.AddLabeledEditText(L.MaCCCalculationDate, UID_CalculationDate, 0, default(BxLinkedObject), UID_CalculationDate, null, BxDataType.dtDateTime, 10);
            myItemGroupItem = myBox.AddLabeledComboBox(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ItemGroup.GroupNameSBOColumn, true), UID_ItemGroup, 0, default(BxLinkedObject), UID_ItemGroup, null, default(BxDataType), 11);
            myItemGroupItem.DataEntryItem.DisplayDesc = true;
            myItemGroupItem.ComboNoTranslation = true;
            myProductFromItem = AddItemFKFieldSet(myBox, UID_ProductFrom, L.ProductFrom);
            myProductToItem = AddItemFKFieldSet(myBox, UID_ProductTo, L.ProductTo);
            BxPushButtonGroup buttons = new BxPushButtonGroup(App, myBox);
            buttons.Add(UID_ItemProperties, L.ItemProperties);
            mySaveCalculations = myBox.AddLabeledCheckbox(L.SaveCalculations, UID_SaveCalculations, UID_SaveCalculations);
            AddButton(L.MaCCCalculate, UID_Calculate);
            AddCancelButton();

            base.InitializeComponent();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            // The save-calculations checkbox always starts unchecked after the form loads.
            mySaveCalculations.ValueAsBool = false;
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                switch (eventData.ItemUID)
                {
                    case UID_Calculate: 
                        // Saving results needs the collected calculation details, so a checked box
                        // is refused while that setting is off.
                        if (mySaveCalculations.ValueAsBool && !App.ServiceManager.ConfigService.MaCCCollectCalculationDetails)
                        {
                            App.ShowErrorText(L.CalculationResultsCannotBeSavedIfCollectCalculationDetailsInBXCoreSettingsIsTurnedOff);
                        }
                        else
                        {
                            // Calculate runs on its own thread. The UI culture is copied to it so
                            // the localized texts it shows use the same language as the form.
                            Thread newThread = new Thread(Calculate);
                            newThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                            newThread.Start();
                        }
                        break;
                    case UID_ItemProperties:
                        // Opens the item-properties form on the shared parameters object and
                        // passes the read-only edit text as its target.
                        App.ServiceManager.UIFactory.NewFrm_ItemProperties(ItemPropertiesParameters, (EditText)myItemPropertiesEditTextItem.Specific);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Created lazily on first access, so the item-properties form and Calculate work on the
        /// same instance.
        /// </summary>
        public ItemPropertiesParameters ItemPropertiesParameters
        {
            get
            {
                if (myItemPropertiesParameters == null) myItemPropertiesParameters = new ItemPropertiesParameters(App);
                return myItemPropertiesParameters;
            }
            set
            {
                myItemPropertiesParameters = value;
            }
        }
        
        protected void Calculate()
        {
            try
            {
                App.StartSBOProgressBar(L.MaCCCalculationInProgress, 1, false);
                // Holds one flag per item property, all false until the filter rows set them.
                bool[] props = new bool[64] {false,false,false,false,false,false,false,false,false,false,//10
                                            false,false,false,false,false,false,false,false,false,false,//20
                                            false,false,false,false,false,false,false,false,false,false,//30
                                            false,false,false,false,false,false,false,false,false,false,//40
                                            false,false,false,false,false,false,false,false,false,false,//50
                                            false,false,false,false,false,false,false,false,false,false,false,false,false,false};
                List<string> itemList = new List<string>();
                if (!ItemPropertiesParameters.IgnoreProperties)
                {
                    int pCount = ItemPropertiesParameters.DataTable.Rows.Count;
                    for (int count = 0; count < pCount; count++)
                    {
                        // Row n of the property table sets flag n. The flag is true only when the
                        // row's second column reads "True".
                        props[count] = (ItemPropertiesParameters.DataTable.Rows[count].ItemArray[1].ToString() == "True");
                    }

                    // Item codes matching the selected properties are gathered to restrict the
                    // product-tree query. ExactlyMatch is passed through, and the Or link is
                    // passed as a boolean.
                    ItemsDataTable data2 = App.BLLModulesManager.GetBLLModule()
                                                                .ItemsQueryByItemProperties(App.DBConnectionParams, 
                                                                                            props, 
                                                                                            ItemPropertiesParameters.ExactlyMatch, 
                                                                                            ItemPropertiesParameters.Link == ItemPropertiesLinkEnum.Or);
                    foreach (ItemsRow row2 in data2) 
                        itemList.Add(row2.ItemCodeSBO);
                }
                // When the filter is active but matched no items, the query is skipped and an
                // empty list is used. That leads to the "no product tree" error below.
                ProductTreesObjectList productTrees = 
                                        (ItemPropertiesParameters.IgnoreProperties || itemList.Count > 0) 
                                        ? (App.BLLModulesManager.GetBLLModule()
                                              .ProductTreeQueryByProductCodeFromToAndItemGroupAndItems(App.DBConnectionParams, myProductFromItem.ValueAsString, myProductToItem.ValueAsString, myItemGroupItem.ValueAsInt, itemList)) 
                                        : new ProductTreesObjectList();
                
                if (productTrees == null || productTrees.Count <= 0)
                {
                    App.ShowErrorText(L.MaCCNoProductTreeFound);
                    return;
                }
                using (MaCCCalculator calculator = App.BLLModulesManager.GetBLLModule().MaCCNewCalculator(
                                                        App.DBConnectionParams, 
                                                        App.BLLModulesManager.GetUnitConversionModule(),
                                                        updateNSVInDT: true, 
                                                        collectCalculationDetails: App.ServiceManager.ConfigService.MaCCCollectCalculationDetails))
                {
                    calculator.Recursively = true;
                    calculator.RecurseSameSchema = false;
                    calculator.CalculationDate = myCalculationDateItem.ValueAsDateTime;
                    int treeCount = productTrees.Count;
                    // The bar maximum is twice the tree count: the first half covers loading trees
                    // and the second half covers calculating.
                    App.StartVariableProgressBar(L.MaCCCalculationInProgress, treeCount * 2);
                    List<string> pCodeList = new List<string>();
                    foreach (BxDataObjectRow<ProductTreesRow> row in productTrees)
                    {
                        ProductTreesObjectRow pRow = row as ProductTreesObjectRow;
                        pCodeList.Add(pRow.TreeCodeSBO);
                    }
                    // Maps each tree's item code to its procurement method, using the library's
                    // dictionary comparer.
                    BxDictionary<string, VVProcurementMethodEnum> mProcurementMethodsDict = 
                        new BxDictionary<string, VVProcurementMethodEnum>(BxCoreUtility.DictionaryEqualityComparer);
                    if (pCodeList.Count > 0)
                    {
                        ItemsDataTable mProcurementMethods = 
                            App.BLLModulesManager.GetBLLModule()
                               .ItemsQueryByItemCodes(App.DBConnectionParams, pCodeList);
                        foreach (ItemsRow row3 in mProcurementMethods) 
                            mProcurementMethodsDict.Add(row3.ItemCodeSBO, row3.ProcurementMethodSBO);
                    }
                    // Stays true when the dictionary is empty, so having no procurement data also
                    // produces the "all Buy" message.
                    bool AllProcurementMethodsAreBuy = true;
                    foreach (VVProcurementMethodEnum method in mProcurementMethodsDict.Values)
                    {
                        if (method != VVProcurementMethodEnum.Buy)
                        {
                            AllProcurementMethodsAreBuy = false;
                            break;
                        }
                    }
                    if (AllProcurementMethodsAreBuy) 
                    {
                        App.ShowErrorText(L.AllProductsProcurementMethodAreBuy);
                        return; 
                    }
                    // Only trees whose procurement method is not Buy are added to the calculator.
                    for (int i = 0; i < productTrees.Count; i++)
                    {
                        if (mProcurementMethodsDict[((ProductTreesObjectRow)productTrees[i]).TreeCodeSBO] != VVProcurementMethodEnum.Buy)
                        {
                            // Shows a zero-based position; for 5 trees the text runs from 0/5 to
                            // 4/5.
                            App.ProgressBarSetText(L.LoadingData + " " + L.BillOfMaterialsFormat(i.ToString() + "/" + productTrees.Count));
                            string errorText;
                            if (calculator.AddProductTree((ProductTreesObjectRow)productTrees[i], null, null, out errorText))
                            {
                                App.UpdateVariableProgressBar(i);
                            }
                            else
                            {
                                // The first tree that fails to load stops the run: its error is
                                // shown and all loaded state is cleared.
                                App.ShowErrorText(errorText);
                                App.StopVariableProgressBar();
                                productTrees.Clear();
                                calculator.ClearCalculatedObjects();
                                return;
                            }
                        }
                    }
                    // The tree count is kept before the list is cleared, because it is the offset
                    // for the second half of the progress bar.
                    int count2 = productTrees.Count;
                    productTrees.Clear();
                    App.ProgressBarSetText(L.MaCCCalculationInProgress);
                    // CalculateOne is called until it returns false. After each step the lines of
                    // the last calculated object are cleared.
                    while (calculator.CalculateOne())
                    {
                        calculator.ClearLastCalculatedObjectLines();
                        App.ProgressBarSetText(string.Concat(new string[]
			            {
				            L.Calculating,
				            " ",
				            calculator.ReadyCount.ToString(),
				            "/",
				            calculator.CalculatedObjects.Count.ToString()
			            }));
                        // With 5 trees, 3 ready and 8 calculated objects, progress is 8 of 13.
                        App.UpdateVariableProgressBar(count2 + calculator.ReadyCount, count2 + calculator.CalculatedObjects.Count);
                    }
                    App.StopVariableProgressBar();
                    App.StopSBOProgressBar();
                    if (calculator.ErrorCount > 0)
                    {
                        App.ShowErrorText(L.MaCCErrorOccuredDuringCalculation);
                        // Filters the calculator's results before they are shown on the error
                        // results form.
                        calculator.FilterErrors(false);
                        App.ServiceManager.UIFactory.NewFrm_MaCCCalculationResult(calculator, L.MaCCErrorsOccuredDuringPriceListCalculation, false);
                    }
                    else
                    {
                        // The save flag is read here, after calculation, and is passed to the
                        // prices form.
                        App.ServiceManager.UIFactory.NewFrm_MaCCCalculatedPrices(calculator, mySaveCalculations.ValueAsBool);
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    App.StopSBOProgressBar();
                }
                catch { }
                try
                {
                    // A ThreadAbortException only stops the progress bar; every other exception
                    // goes to the application's handler.
                    if (!(ex is ThreadAbortException)) App.HandleException(ex);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                // The SBO progress bar is stopped again here whatever the outcome, and any error
                // from doing so is ignored.
                try { App.StopSBOProgressBar(); }
                catch { }
            }
        }
 
    }
    
}
