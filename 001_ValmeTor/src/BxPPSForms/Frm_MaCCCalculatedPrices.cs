/*
 * Shows the prices a MaCC calculator produced and lets the user choose which of them to write to
 * the price lists. The calculator and a save flag travel to the base constructor as an object
 * array; PreInitialize unpacks them, and InitializeComponent builds the date field, the price grid
 * and the buttons. The constructor can save the calculation set, then copies the calculated prices
 * into a data table that the grid shows. Editing a new price recomputes that row's difference and
 * update flag, and the two check buttons set the update flags in bulk. OK writes the grid rows
 * back through the price list update, and Cancel clears the calculator's calculated objects.
 */
using System;

using SAPbouiCOM;
using BxLib;
using BxLibCore;
using BxLib.Messages;
using BxPPSLocalization;
using BxPPSDataSets;
using BxPPSBLLModules.MaCC;
using ValmeTor.UISupport;
using BxPPSDataSets.BOForms;
using BxPPSDataSets.DataObjects;
using BxPPSBLLModules;

namespace ValmeTor.BxPPSForms
{
    public partial class Frm_MaCCCalculatedPrices : BxPPSFormDA
    {
        #region Constants

        /// <summary>
        /// Form type code passed to the base constructor.
        /// </summary>
        protected const string FORM_TYPE_CODE = "BXPMCCCP";

        protected const string UID_CalculationDate = "BXPClcDt";
        protected const string UID_PriceGrid = "BXPMainGrd";
        protected const string UID_CalculationDetailsButton = "BXPCalcDt";
        protected const string UID_CheckAllModified = "BXPCAMod";
        protected const string UID_CheckAllModifiedExceptManual = "BXPCAMXM";
        protected const string UID_ErrorList = "BXPERR";
        #endregion

        #region Variables

        /// <summary>
        /// Both fields are filled in PreInitialize from the instance parameter, not in the
        /// constructor body.
        /// </summary>
        protected MaCCCalculator myCalculator;
        protected bool mySaveCalculations;
        #endregion

        #region Components

        private BxItemBox myBox;
        protected BxLabeledItem myCalculationDateItem;
        protected Grd_MaCCCalculationResult myPriceGrid;
        protected BxGridColumn myPriceListColumn;
        protected BxGridColumn myNewPriceColumn;
        #endregion

        #region Properties

        public MaCCCalculator Calculator
        {
            get { return myCalculator; }
        }
        #endregion

        #region Constructors

        public Frm_MaCCCalculatedPrices(BxApplication app, MaCCCalculator calculator, bool saveCalculations)
            : base(app, FORM_TYPE_CODE, L.MaCCCalculatedPrices, 800, 400, 1, null, new object[] { calculator, saveCalculations })
        {
            try
            {
                // Form updates are frozen while data loads; the outer finally always unfreezes,
                // even if loading or saving throws.
                Freeze();

                // A two-step bar that gets only one increment here; the outer finally stops it.
                App.StartProgressBar(L.LoadingData, 2);
                App.IncrementProgressBar();
                FormMode = BxFormMode.fm_OK_MODE;

                myCalculationDateItem.ValueAsDateTime = calculator.CalculationDate;
    
                // mySaveCalculations is read before the constructor body assigns anything, so it
                // relies on PreInitialize having run during base construction.
                if (mySaveCalculations)
                {
                    try
                    {
                        // The inner finally closes both of these bars even when saving fails; the
                        // exception still leaves the constructor.
                        App.StartSBOProgressBar(L.SaveCalculations, 2, false);

                        App.StartProgressBar(L.SaveCalculations, 2);

                        // Only the construction is done here; the new instance is not kept.
                        new BxPPSCalculationSet(App.DBConnectionParams, myCalculator, myCalculator.CalculatedObjects,
                            App.BLLModulesManager.GetBLLModule().MaCCIntermediateCostQueryAsValidValues(App.DBConnectionParams, true),
                            Calculator.PriceListVV);
                    }
                    finally
                    {
                        App.StopProgressBar();
                        App.StopSBOProgressBar();
                    }
                }

                // Calculated prices are copied into a fresh typed table, which becomes the grid's
                // data source.
                BxPPSDataObjectSet.MaCCCalculatedPriceObjectList prices = Calculator.GetCalculatedPrices();
                BxPPSDataSet.MaCCCalculatedPriceDataTable pricesTable = BxPPSDataSet.Me.NewMaCCCalculatedPriceDataTable();
                prices.SaveToDataTable(pricesTable);

                myPriceGrid.SetData(pricesTable);        //Grid does not copy the data 

                //because pricVV is only valid during the form livetime, we add it manually
                myPriceListColumn.ValidValues = Calculator.PriceListVV;
                // The details button is enabled only when the configuration collects calculation
                // details.
                FindItem(UID_CalculationDetailsButton).Enabled = App.ServiceManager.ConfigService.MaCCCollectCalculationDetails;
            }
            finally
            {
                App.StopProgressBar();
                
                UnFreeze();
            }
        }
        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);

            // The index order must match the array built in the constructor call: 0 is the
            // calculator, 1 is the save flag. Any other shape fails the casts.
            myCalculator = (MaCCCalculator)((object[])instanceParam)[0];
            mySaveCalculations = (bool)((object[])instanceParam)[1];
        }
        #endregion

        #region Initialization

        public override void InitializeComponent()
        {
            EnableAddModeMenu = false;
            EnableFindModeMenu = false;

            myBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

            myCalculationDateItem = myBox.AddLabeledEditText(
                L.MaCCCalculationDate,
                UID_CalculationDate, 0, BxLinkedObject.None, UID_CalculationDate, null, BxDataType.dt_DATE, 10);
            myCalculationDateItem.EditableInOKMode = false;

            myPriceGrid = new Grd_MaCCCalculationResult(App, this, new BxLayoutConditions(1, true, 5, false),
                UID_PriceGrid, 19);
            myPriceGrid.AddColumnForLinkedDataColumn(
                BxPPSDataSet.Me.MaCCCalculatedPrice.ItemCodeTransColumn, Grd_MaCCCalculationResult.LinkType.Item).Editable = false;

            //we use a special ctrl for the valid values column
            myPriceListColumn = myPriceGrid.AddColumn(BxResourceManagerSet.Me.GetDataColumnCaption(
                BxPPSDataSet.Me.MaCCCalculatedPrice.PriceListTransColumn, true),
                BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.MaCCCalculatedPrice.PriceListTransColumn),
                BoGridColumnType.gct_ComboBox, BoFieldsType.ft_Integer, 11);
            myPriceListColumn.ComboDisplayDescription = true;
            myPriceListColumn.ComboNoTranslation = true;
            myPriceListColumn.Editable = false;

            myPriceGrid.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCalculatedPrice.OldPriceTransColumn).Editable = false;
            myPriceGrid.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCalculatedPrice.IsManualTransColumn).Editable = false;
            myNewPriceColumn = myPriceGrid.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCalculatedPrice.NewPriceTransColumn);
            myPriceGrid.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCalculatedPrice.UpdateItTransColumn);
            myPriceGrid.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCalculatedPrice.DifferenceTransColumn).Editable = false;
            myPriceGrid.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCalculatedPrice.CurrencyTransColumn).Editable = false;

            //the last two columns are maschine columns and should not be visible
            BxGridColumn codeColumn = myPriceGrid.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCalculatedPrice.CodeColumn);
            codeColumn.Visible = false;
            codeColumn.Editable = false;
            BxGridColumn nameColumn = myPriceGrid.AddColumnForDataColumn(BxPPSDataSet.Me.MaCCCalculatedPrice.NameColumn);
            nameColumn.Visible = false;
            nameColumn.Editable = false;

            ExpectedBottomButtons = 6;

            AddOKButton();
            AddCancelButton();

            AddButton(L.MaCCCheckAllModified, UID_CheckAllModified);
            AddButton(L.MaCCCheckAllModifiedExceptManual, UID_CheckAllModifiedExceptManual);
            AddButton(L.MaCCCalculationDetails, UID_CalculationDetailsButton);
            AddButton(L.ShowErrorList, UID_ErrorList);
            
            base.InitializeComponent();
        }

        /// <summary>
        /// Grid columns are mapped to the price table schema only once loading has completed.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            myPriceGrid.MapColumns(BxPPSDataSet.Me.MaCCCalculatedPrice);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// After a change in the new price column, the difference is recomputed as new minus old.
        /// For example, old 10 and new 12.5 give 2.5.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Validate(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                if (eventData.ColUID == myNewPriceColumn.UniqueID)
                {
                    decimal oldPrice = myPriceGrid.GetValueDecimal(BxPPSDataSet.Me.MaCCCalculatedPrice.OldPriceTransColumn, eventData.Row);
                    decimal newPrice = myPriceGrid.GetValueDecimal(BxPPSDataSet.Me.MaCCCalculatedPrice.NewPriceTransColumn, eventData.Row);
                    decimal difference = newPrice - oldPrice;
                    decimal oldDifference = myPriceGrid.GetValueDecimal(BxPPSDataSet.Me.MaCCCalculatedPrice.DifferenceTransColumn, eventData.Row);

                    // The difference and update flag are written only when the value actually
                    // changed, so validating the same price again keeps the user's own UpdateIt
                    // choice.
                    if (!object.Equals(difference, oldDifference))      //handles BxCoreUtility.EMPTY_DECIAML
                    {
                        myPriceGrid.SetValueDecimal(BxPPSDataSet.Me.MaCCCalculatedPrice.DifferenceTransColumn, eventData.Row, difference);
                        myPriceGrid.SetValueBool(BxPPSDataSet.Me.MaCCCalculatedPrice.UpdateItTransColumn, eventData.Row,
                            !BxCoreUtility.IsEmpty(difference));
                    }
                }
            }
        }
        public override void OnUpdateButtonPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.OnUpdateButtonPressed(eventData, bubbleEvent);
            // Runs only before the action and only if the base has not cancelled it. The update's
            // result becomes the bubble value, so a false result stops the OK.
            if (eventData.BeforeAction && bubbleEvent.Value)
            {
                //update price list
                BxPPSDataSet.MaCCCalculatedPriceDataTable prices = BxPPSDataSet.Me.NewMaCCCalculatedPriceDataTable();
                // The table is read back from the grid, so it holds the user's edited NewPrice and
                // UpdateIt values.
                myPriceGrid.GetData(prices);

                //io
                bubbleEvent.Value = App.BLLModulesManager.GetBLLModule().MaCCPriceListUpdate(App.DBConnectionParams, prices, false);
            }

            // Re-evaluated on every update press, both before and after the action.
            FindItem(UID_CalculationDetailsButton).Enabled = App.ServiceManager.ConfigService.MaCCCollectCalculationDetails;
        }
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            // Buttons are handled only after the action, and only when nothing cancelled it.
            if (!eventData.BeforeAction && bubbleEvent.Value)
            {
                switch (eventData.ItemUID)
                {
                    case UID_CheckAllModified:
                        OnCheckAllModified(false);
                        break;
                    case UID_CheckAllModifiedExceptManual:
                        OnCheckAllModified(true);
                        break;
                    case UID_CalculationDetailsButton:
                        App.ServiceManager.UIFactory.NewFrm_MaCCCalculationResult(myCalculator, L.MaCCPriceListCalculationDetails, false);
                        break;
                    case UID_ErrorList:
                        App.ServiceManager.UIFactory.NewFrm_MaCCErrorList(myCalculator.ErrorList);
                        break;
                }
            }
            else if (bubbleEvent.Value && eventData.ItemUID == CancelButtonID)
            {
                myCalculator.ClearCalculatedObjects();
            }
        }
        #endregion

        #region Logic

        /// <summary>
        /// Sets UpdateIt on every row; any earlier checks the user made are overwritten.
        /// </summary>
        protected void OnCheckAllModified(bool exceptManual)
        {
            try
            {
                Freeze();

                int cnt = myPriceGrid.RowCount;
                for (int i = 0; i < cnt; i++)
                {
                    decimal difference = myPriceGrid.GetValueDecimal(BxPPSDataSet.Me.MaCCCalculatedPrice.DifferenceTransColumn, i);
                    bool isManual = myPriceGrid.GetValueBool(BxPPSDataSet.Me.MaCCCalculatedPrice.IsManualTransColumn, i);

                    // For example, a row with difference 5 and IsManual true is checked when
                    // exceptManual is false, and unchecked when it is true. A row with an empty
                    // difference is always unchecked.
                    bool update =
                        !BxCoreUtility.IsEmpty(difference) &&       //this handles decimal and double
                        (!exceptManual || !isManual);

                    myPriceGrid.SetValueBool(BxPPSDataSet.Me.MaCCCalculatedPrice.UpdateItTransColumn, i, update);
                }
            }
            finally
            {
                UnFreeze();
            }
        }
        #endregion


    }

}
