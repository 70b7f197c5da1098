// Costing (MaCC): the parameters of the cost calculation of bills of materials (menu BXPPMCCCPT,
// GoTo BXPCPTRS of the item and bill of materials forms): the products from / to, the price and
// cost schema (empty: each product's own), whether made components use the product's schemas,
// tracing and the calculation date. The calculation runs on a worker thread and ends in the
// bill of materials result form.
using System;
using System.Threading;
using BxLib;
using BxLibCore;
using BxPPSBLLModules.MaCC;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Collects the calculation's inputs and, when Calculate is pressed, runs the costing on a
    /// worker thread that reports through progress bars and ends by opening the result form.
    /// </summary>
    public class Frm_MaCCProductTreeCalculationParameters : BxPPSFormDA
    {
        public const string FORM_TYPE_CODE = "BXPMaCCPTC";

        protected const string UID_ProductFrom = "BXPPrdFr";
        protected const string UID_ProductTo = "BXPPrdTo";
        protected const string UID_PriceSchema = "BXPPrSch";
        protected const string UID_CostSchema = "BXPCsSch";
        protected const string UID_CalculationDate = "BXPClcDt";
        protected const string UID_RecurseSameSchema = "BXPRcSch";
        protected const string UID_TraceCalculations = "BXPMTRC";
        protected const string UID_Calculate = "BXPMCalc";

        protected BxItemBox myBox;
        protected BxPPSItemFKFieldSet myProductFromItem;
        protected BxPPSItemFKFieldSet myProductToItem;
        protected BxPPSMaCCPriceSchemaFKFieldSet myPriceSchemaItem;
        protected BxPPSMaCCCostSchemaFKFieldSet myCostSchemaItem;
        protected BxLabeledItem myCalculationDateItem;
        protected BxLabeledItem myRecurseSameSchemaItem;
        protected BxLabeledItem myTraceCalculationsItem;
        protected string myItemCode;

        public Frm_MaCCProductTreeCalculationParameters(BxApplication app)
            : this(app, null)
        {
        }

        /// <summary>With an item code, the product range starts and ends with that product.</summary>
        public Frm_MaCCProductTreeCalculationParameters(BxApplication app, string itemCode)
            : base(app, FORM_TYPE_CODE, L.MaCCCalculateProductTrees, 600, 160, 1, null, itemCode)
        {
        }

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            // The cast with as gives null when the form is opened without an item code, which
            // leaves the product range empty.
            myItemCode = instanceParam as string;
        }

        public override void InitializeComponent()
        {
            EnableAddModeMenu = false;
            EnableFindModeMenu = false;

            myBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
            myProductFromItem = AddItemFKFieldSet(myBox, UID_ProductFrom, L.ProductFrom, true, false, true, false);
            myProductToItem = AddItemFKFieldSet(myBox, UID_ProductTo, L.ProductTo, true, false, true, false);
            myPriceSchemaItem = AddMaCCPriceSchemaFKFieldSet(myBox, UID_PriceSchema, L.MaCCPriceSchema, true, false, true);
            myCostSchemaItem = AddMaCCCostAmountFKFieldSet(myBox, UID_CostSchema, L.MaCCCostSchema, true, false, true);
            myCalculationDateItem = myBox.AddLabeledEditText(L.MaCCCalculationDate, UID_CalculationDate, 0, BxLinkedObject.None, UID_CalculationDate, null, BxDataType.Date, 10);
            myRecurseSameSchemaItem = myBox.AddLabeledCheckbox(L.MaCCRecurseSameSchema, UID_RecurseSameSchema, UID_RecurseSameSchema);
            myTraceCalculationsItem = myBox.AddLabeledCheckbox(L.MaCCTraceCalculations, UID_TraceCalculations, UID_TraceCalculations);

            AddButton(L.MaCCCalculate, UID_Calculate);
            AddCancelButton();

            base.InitializeComponent();
        }

        protected override void AfterLoadCompleted()
        {
            // Defaults are set on every load: today's date, both checkboxes off, and with an item
            // code both ends of the range set to that product.
            FormMode = BxFormMode.Add;
            myCalculationDateItem.ValueAsDateTime = DateTime.Today;
            myRecurseSameSchemaItem.ValueAsBool = false;
            myTraceCalculationsItem.ValueAsBool = false;
            if (!BxCoreUtility.IsEmpty(myItemCode))
                myProductFromItem.ValueAsString = myProductToItem.ValueAsString = myItemCode;
            base.AfterLoadCompleted();
        }

        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            // Acts only after the press is handled and only for the Calculate button; each press
            // starts a new thread, so the form stays responsive meanwhile.
            if (!eventData.BeforeAction && eventData.ItemUID == UID_Calculate)
            {
                Thread thread = new Thread(Calculate);
                // The worker copies the user's UI culture so localized messages it shows are in
                // the same language as the form.
                thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                thread.Start();
            }
        }

        /// <summary>Worker thread: every exception ends here, as an unhandled one would end the add-on.</summary>
        protected void Calculate()
        {
            try
            {
                App.StartSBOProgressBar(L.MaCCCalculationInProgress, 1, false);
                BxPPSDataObjectSet.ProductTreesObjectList productTrees = App.BLLModulesManager.GetBLLModule()
                    .ProductTreeQueryByProductCodeFromTo(App.DBConnectionParams, myProductFromItem.ValueAsString, myProductToItem.ValueAsString);
                // An empty product range shows an error and returns; the finally block still stops
                // the progress bar.
                if (productTrees.Count == 0)
                {
                    App.ShowErrorText(L.MaCCNoProductTreeFound);
                    return;
                }
                MaCCCalculator calculator = App.BLLModulesManager.GetBLLModule().MaCCNewCalculator(App.DBConnectionParams,
                    App.BLLModulesManager.GetUnitConversionModule(), false, App.ServiceManager.ConfigService.MaCCCollectCalculationDetails);
                calculator.Recursively = true;
                calculator.RecurseSameSchema = myRecurseSameSchemaItem.ValueAsBool;
                calculator.DebugCalcResult = myTraceCalculationsItem.ValueAsBool;
                calculator.CalculationDate = myCalculationDateItem.ValueAsDateTime;

                // Two steps per bill of materials: the first half tracks adding them, the second
                // half tracks the calculation; with 10 bills the bar has 20 steps.
                App.StartVariableProgressBar(L.MaCCCalculationInProgress, productTrees.Count * 2);
                for (int i = 0; i < productTrees.Count; i++)
                {
                    string errorText;
                    // The first bill that cannot be added shows the calculator's error text and
                    // stops the whole run before any calculation.
                    if (!calculator.AddProductTree(productTrees[i], myPriceSchemaItem.ValueAsString, myCostSchemaItem.ValueAsString, out errorText))
                    {
                        App.ShowErrorText(errorText);
                        App.StopVariableProgressBar();
                        return;
                    }
                    App.UpdateVariableProgressBar(i);
                }
                // Calculates one object per call until none is left; the bar's position and
                // maximum are both re-read from the calculator on every step.
                while (calculator.CalculateOne())
                    App.UpdateVariableProgressBar(productTrees.Count + calculator.ReadyCount, productTrees.Count + calculator.CalculatedObjects.Count);
                App.StopVariableProgressBar();
                App.StopSBOProgressBar();
                // Calculation errors only add a message; the result form opens anyway with
                // whatever was calculated.
                if (calculator.ErrorCount > 0)
                    App.ShowErrorText(L.MaCCErrorOccuredDuringCalculation);
                App.ServiceManager.UIFactory.NewFrm_MaCCCalculationResult(calculator, L.MaCCProductTreeCalculationResult, true);
            }
            catch (Exception e)
            {
                try
                {
                    // Nothing may escape the worker thread: an abort is not reported, and a
                    // failure inside the handler itself is swallowed.
                    if (!(e is ThreadAbortException))
                        App.HandleException(e);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                // Runs also on the early returns and after exceptions, so the progress bar is
                // always stopped; a failure here is ignored.
                try { App.StopSBOProgressBar(); }
                catch { }
            }
        }
    }
}
