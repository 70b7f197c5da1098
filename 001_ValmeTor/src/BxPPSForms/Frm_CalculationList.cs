/*
 * Shows stored production-order calculation results in a read-only grid. The grid is filtered by
 * production order and series, calculation type, date range and item range. InitializeComponent
 * builds the filter controls before the base creates the SBO form. OnQueryDataTable reads every
 * filter value to fetch the rows, and OnRowAddedToGrid copies each typed result row into the
 * grid's data table by column name. The production order's series is kept in
 * myProductionOrderSeries; it comes from choose-from-list picks and doc-number changes and is
 * paired with the doc number to open one specific order from the link button. Rows cannot be
 * deleted and OnUpdateDB writes nothing.
 */
using System;
using System.Data;
using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using BoFormMode = SAPbouiCOM.BoFormMode;
using BoSearchKey = SAPbouiCOM.BoSearchKey;
using BoLinkedObject = SAPbouiCOM.BoLinkedObject;
using BoFormObjectEnum = SAPbouiCOM.BoFormObjectEnum;

namespace ValmeTor.BxPPSForms
{
    /// <summary>Form, that show list of all calculations</summary>
    public class Frm_CalculationList : Frm_TableGridBase
    {
        /// <summary>The Type code of form</summary>
        public const string FORM_TYPE_CODE = "BXPClLst";

        ///<summary>Unique ID of grid</summary>
        public const string UID_GRID = "BXPCLGD";
        /// <summary>Unique ID of date from filter</summary>
        public const string UID_DATEFROM = "BXPDTFM";
        /// <summary>Unique ID of date to filter</summary>
        public const string UID_DATETO = "BXPDTTO";
        /// <summary>Unique ID of item from filter</summary>
        public const string UID_ITEMFROM = "BXPITMFM";
        /// <summary>Unique ID of item to filter</summary>
        public const string UID_ITEMTO = "BXPITMTO";
        /// <summary>Unique ID of refresh button</summary>
        public const string UID_REFRESH = "BXPRFRSH";
        /// <summary>For production order item</summary>
        public const string UID_PRODORDER = "BXPPROR";

        #region protected variables and UI components links
        /// <summary>Link to ProdOrder item</summary>
        protected BxPPSProdOrderFKFieldSet myProdOrderDocNumItem;
        /// <summary>Link to calc type item</summary>
        protected BxLabeledItem myCalculationTypeItem;
        /// <summary>Link to filter date from item</summary>
        protected BxLabeledItem myDateFromItem;
        /// <summary>Link to filter date to item</summary>
        protected BxLabeledItem myDateToItem;
        /// <summary>Link to filter item from item</summary>
        protected BxPPSItemFKFieldSet myItemFromItem;
        /// <summary>Link to filter item to item</summary>
        protected BxPPSItemFKFieldSet myItemToItem;
        #endregion

        /// <summary>Document number of production order for preselecting</summary>
        protected int myProdOrderToFilter;
        /// <summary>Ctor</summary>
        public Frm_CalculationList(BxApplication app) : this(app, -1) { }
        /// <summary>Ctor</summary>
        /// <param name="docNum">Document number of production order for preselecting</param>
        public Frm_CalculationList(BxApplication app, int docNum)
            : base(app, BxPPSLocalization.L.ListOfCalculatedProductionOrders, FORM_TYPE_CODE, 900, 600, 29, docNum)
        {

        }
        /// <summary>
        /// Series of the production order chosen in the filter. It starts as
        /// BxCoreUtility.NULL_Int. A choose-from-list pick sets it from the series combo, and a
        /// doc-number change sets it from the order row. ItemEvent_Click pairs it with the doc
        /// number to find the order.
        /// </summary>
        private int myProductionOrderSeries = BxCoreUtility.NULL_Int;
        /// <summary>
        /// Builds the grid's source table from the current filter values. The calculation type
        /// combo holds an int, which ToEnum turns back into the enum the query expects.
        /// </summary>
        protected override DataTable OnQueryDataTable()
        {
            DataTable result = App.BLLModulesManager.GetBLLModule().CalculationResultsQuery(App.DBConnectionParams,
                              myProdOrderDocNumItem.ValueAsInt,
                              BxPPSDataSets.BxPPSDataSet.VVProductionOrderCalculationType.ToEnum(myCalculationTypeItem.ValueAsInt),
                              myDateFromItem.ValueAsDateTime,
                              myDateToItem.ValueAsDateTime,
                              myItemFromItem.ValueAsString,
                              myItemToItem.ValueAsString);
            // An empty result is still returned as it is; the blue status text only tells the user
            // that nothing matched the filters.
            if(result.Rows.Count == 0)
                App.ShowBlueText(BxPPSLocalization.L.NoMatchingRecordsFound);

            return result;
        }
        /// <summary>
        /// Every row is refused, so no result can be deleted from this list; the empty reason goes
        /// with each refusal.
        /// </summary>
        protected override bool OnCanDeleteRow(string code, out string reason)
        {
            reason = "";
            return false;
        }
        /// <summary>
        /// Takes the production order doc number to preselect from the second element of an
        /// object-array instance parameter, but only when that element is an int. Otherwise
        /// myProdOrderToFilter keeps its current value. InitializeComponent reads the field later.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            if (instanceParam is object[] && ((object[])instanceParam)[1] is int)
                myProdOrderToFilter = (int)((object[])instanceParam)[1];
            base.PreInitialize(instanceParam);
        }
        /// <summary>
        /// Sets up the filter controls, then calls base.InitializeComponent, which creates the SBO
        /// form; the Refresh button and OK mode come after, because they need that form. Every
        /// filter has AffectsFormMode turned off. When myProdOrderToFilter is not -1 and an order
        /// with that doc number exists, its values go into the filter and FillGridOnLoadCompleted
        /// becomes true; otherwise it stays false. The calculation type defaults to standard. An
        /// empty series entry is added and selected unless the form was loaded from an SRF.
        /// </summary>
        public override void InitializeComponent()
        {
            FillGridOnLoadCompleted = false;

            #region Set UI Components links
            BxItemBox ib1 = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
            BxItemBox ib2 = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, false));

            myProdOrderDocNumItem = AddProdOrderFKFieldSet(ib1, UID_PRODORDER, BxPPSLocalization.L.ProdOrder, true, false, true, false);
            myCalculationTypeItem = ib2.AddLabeledComboBoxForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CalculationTypeColumn, 0);
            myCalculationTypeItem.SetValidValues(BxPPSDataSets.BxPPSDataSet.VVProductionOrderCalculationType.Me, false);

            myDateFromItem = ib1.AddLabeledEditText(BxPPSLocalization.L.DateFrom, UID_DATEFROM, 0, BxLinkedObject.LayoutItem_Below, UID_DATEFROM, null, BxDataType.dtDate);
            myDateToItem = ib2.AddLabeledEditText(BxPPSLocalization.L.DateTo, UID_DATETO, 0, BxLinkedObject.LayoutItem_Below, UID_DATETO, null, BxDataType.dtDate);

            myItemFromItem = AddItemFKFieldSet(ib1, UID_ITEMFROM, BxPPSLocalization.L.ItemFrom, true, false, true, false);
            myItemToItem = AddItemFKFieldSet(ib2, UID_ITEMTO, BxPPSLocalization.L.ItemTo, true, false, true, false);
            #endregion

            #region Default values and IUD off
            myProdOrderDocNumItem.DataEntryItem.AffectsFormMode = false;

            //Preselect ProdOrder if insance param contains docNum
            if (myProdOrderToFilter != -1)
            {
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow pr = this.App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNum(App.DBConnectionParams, myProdOrderToFilter);
                if (pr != null)
                {
                    myProdOrderDocNumItem.SetValuesForProdOrder(pr);
                    FillGridOnLoadCompleted = true;
                }
            }

            myCalculationTypeItem.DataEntryItem.AffectsFormMode = false;
            myCalculationTypeItem.LabelItem.DisplayDesc = true;
            myCalculationTypeItem.ValueAsInt = BxPPSDataSets.BxPPSDataSet.VVProductionOrderCalculationType.ToInt(BxPPSDataSets.BxPPSDataSet.VVProductionOrderCalculationTypeEnum.cltStandard);

            myDateFromItem.DataEntryItem.AffectsFormMode = false;
            myDateToItem.DataEntryItem.AffectsFormMode = false;
            myItemFromItem.DataEntryItem.AffectsFormMode = false;
            myItemToItem.DataEntryItem.AffectsFormMode = false;

            //Do not add empty option to combobox when opening as a report
            if (!this.LoadedFromSRF)
            {
                myProdOrderDocNumItem.SeriesComboBox.ValidValues.Add("", "");
                myProdOrderDocNumItem.SeriesComboBox.Select("", BoSearchKey.psk_ByValue);
            }
            #endregion

            //Call Base DI API Initializer
            //This causes Form creation
            base.InitializeComponent();

            //Add buttons
            base.AddButton(BxPPSLocalization.L.Refresh, UID_REFRESH);

            //Default FormMode is set after SBOForm was created
            SBOForm.Mode = BoFormMode.fm_OK_MODE;
        }
        /// <summary>
        /// After a choose-from-list pick on the production order field, remembers the series shown
        /// in the combo, so the link button later opens the order from that series.
        /// </summary>
        public override void OnCFLElementsPicked(DataTable result, BxCFLContextBase context)
        {
            base.OnCFLElementsPicked(result, context);
            if (context.ItemUID == myProdOrderDocNumItem.DataEntryItemUniqueID)
            {
                myProductionOrderSeries = GetCurrentSeriesProductionOrder();
            }
        }
        /// <summary>
        /// Reads the series combo's selected value as an int. The choose-from-list condition, the
        /// series-for-query override and the pick handler all read the series through here.
        /// </summary>
        private int GetCurrentSeriesProductionOrder()
        {
            return BxCoreUtility.ToInt( myProdOrderDocNumItem.SeriesComboBox.Selected.Value);
        }
        /// <summary>
        /// When this form's production order doc number changes, takes the series from the order
        /// row itself rather than from the combo.
        /// </summary>
        public override void OnProdOrderDocNumChanged(string uid, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow po)
        {
            base.OnProdOrderDocNumChanged(uid, po);
            if (uid == myProdOrderDocNumItem.DataEntryItemUniqueID)
            {
                // Example: choosing order 120 from series 25 stores 25 here. A later link press
                // then asks for doc number 120 within series 25.
                myProductionOrderSeries = po.SeriesSBO;
            }
        }

        /// <summary>
        /// Supplies the series that limits the production order choose-from-list query. For this
        /// form's production order field it is the current combo series; any other edit text gets
        /// the base answer.
        /// </summary>
        public override int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID)
        {
            if(myProdOrderDocNumItem.DataEntryItemUniqueID == editTextUID)
            {
                return GetCurrentSeriesProductionOrder();
            }
            else
            {
                return base.SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID);
            }
        }

        /// <summary>
        /// Runs the base handler first, then intercepts the production order link button before its
        /// default action.
        /// </summary>
        public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Click(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                // Opens the order through SBO instead of the default link behaviour. The doc
                // number alone can repeat across series, so the lookup also passes
                // myProductionOrderSeries.
                if (eventData.ItemUID == myProdOrderDocNumItem.LinkedButtonUniqueID)
                {
                    //Open production order linked via link button
                    bubbleEvent.Value = false;
                    BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow row = App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNumAndSeries(App.DBConnectionParams, myProdOrderDocNumItem.ValueAsInt, myProductionOrderSeries);

                    // If no order matches the doc number and series, nothing opens and the default
                    // action stays cancelled.
                    if (row != null)
                        App.SBOApplication.OpenForm(BoFormObjectEnum.fo_ProductionOrder, null, row.AbsoluteEntrySBO.ToString());
                }
            }
        }

        /// <summary>
        /// Before the production order choose-from-list opens, rebuilds its conditions from the
        /// current series. After any choose-from-list event, the form goes back to OK mode.
        /// </summary>
        public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                if (eventData.ItemUID == myProdOrderDocNumItem.DataEntryItemUniqueID)
                {
                    //ProdOrder filtering by series
                    SAPbouiCOM.ChooseFromList cfl = myProdOrderDocNumItem.SBOFormChooseFromLists.Item(UID_PRODORDER);
                    SAPbouiCOM.Conditions cons = cfl.GetConditions();
                    // Resets the conditions to an empty set, so a series condition from an earlier
                    // opening does not stay when the series is now blank or different.
                    cons.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");

                    int series = GetCurrentSeriesProductionOrder();
                    // A non-positive series adds no condition, which leaves the list unfiltered by
                    // series.
                    if (series > 0)
                    {
                        SAPbouiCOM.Condition cond = cons.Add();
                        // Filters on the database column behind SeriesSBO; with series 25 the list
                        // shows only orders whose series equals 25.
                        cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders.SeriesSBOColumn);
                        cond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        cond.CondVal = series.ToString();
                        // cr_NONE is used because this is the only condition in the set.
                        cond.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;
                    }
                    // The edited conditions take effect only once they are written back through
                    // SetConditions.
                    cfl.SetConditions(cons);
                }
            }
            else
            {
                // Brings the form back to the OK mode that InitializeComponent set, so picking a
                // filter value does not leave it in another mode.
                SBOForm.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        /// <summary>
        /// Defines the grid columns, all read-only, in display order. OnRowAddedToGrid fills them
        /// by normalized column name, so its order does not have to match this one.
        /// </summary>
        protected override void OnCreateGridColumns()
        {
            // The code column is kept in myCodeColumn. ItemEvent_MatrixLinkPressed handles its
            // link arrow by opening the calculation result form.
            myCodeColumn = myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.WorkCenterFeatures.CodeColumn, BoLinkedObject.lf_BusinessPartner);
            myCodeColumn.Editable = false;

            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.DateColumn, BoLinkedObject.lf_None).Editable = false;

            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.ItemCodeColumn, BoLinkedObject.lf_Items).Editable = false;
            // The production order doc number column is built by a dedicated helper with the
            // all-open doc number filter.
            myGrid.AddColumnForDataColumnProdOrderDocNum(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.ProductionOrderDocNumColumn, BxPPSProdOrderDocNumFilter.tp_AllOpen).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.QuantityProducedColumn, BoLinkedObject.lf_None).Editable = false;
            // The calculation type cell holds the int written in OnRowAddedToGrid;
            // ComboDisplayDescription makes it show the description instead.
            BxGridColumn col = myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CalculationTypeColumn, BoLinkedObject.lf_None);
            col.Editable = false;
            col.ComboDisplayDescription = true;

            // The cost and price schema columns have link arrows that ItemEvent_MatrixLinkPressed
            // turns into opening the matching schema form.
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CostSchemaColumn, BoLinkedObject.lf_BusinessPartner).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceSchemaColumn, BoLinkedObject.lf_BusinessPartner).Editable = false;

            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CalculationBaseQuantityColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.ErrorColumn, BoLinkedObject.lf_None).Editable = false;
            // Eight groups of price list, result and currency follow, one group for each slot from
            // 1 to 8.
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList1TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result1TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency1TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList2TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result2TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency2TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList3TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result3TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency3TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList4TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result4TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency4TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList5TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result5TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency5TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList6TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result6TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency6TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList7TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result7TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency7TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList8TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result8TransColumn, BoLinkedObject.lf_None).Editable = false;
            myGrid.AddColumnForDataColumn(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency8TransColumn, BoLinkedObject.lf_None).Editable = false;
        }

        /// <summary>
        /// Copies one typed result row into the SBO data table at the given index. Each value is
        /// written by its normalized column name with the setter that matches its type: string,
        /// date, int or decimal.
        /// </summary>
        protected override void OnRowAddedToGrid(SBODataTableDA dt, DataRow row, int index)
        {
            // The row is expected to be a CalcResultsRow, the row type of the table that
            // DataTableFactory creates.
            BxPPSDataSets.BxPPSDataSet.CalcResultsRow res = row as BxPPSDataSets.BxPPSDataSet.CalcResultsRow;
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CodeColumn), res.Code);
            dt.SetValueDate(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.DateColumn), res.Date);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.ItemCodeColumn), res.ItemCode);
            dt.SetValueInt(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.ProductionOrderDocNumColumn), res.ProductionOrderDocNum);
            dt.SetValueDecimal(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.QuantityProducedColumn), res.QuantityProduced);
            // The calculation type enum is stored as its int, so the combo-style column can map it
            // to a description.
            dt.SetValueInt(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CalculationTypeColumn), BxPPSDataSets.BxPPSDataSet.VVProductionOrderCalculationType.ToInt(res.CalculationType));
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CostSchemaColumn), res.CostSchema);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceSchemaColumn), res.PriceSchema);
            dt.SetValueDecimal(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CalculationBaseQuantityColumn), res.CalculationBaseQuantity);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.ErrorColumn), res.Error);

            // Price list names for slots 1 to 8 are written as strings.
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList1TransColumn), res.PriceList1Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList2TransColumn), res.PriceList2Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList3TransColumn), res.PriceList3Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList4TransColumn), res.PriceList4Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList5TransColumn), res.PriceList5Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList6TransColumn), res.PriceList6Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList7TransColumn), res.PriceList7Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceList8TransColumn), res.PriceList8Trans);

            // Currencies for slots 1 to 8 are written as strings.
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency1TransColumn), res.Currency1Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency2TransColumn), res.Currency2Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency3TransColumn), res.Currency3Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency4TransColumn), res.Currency4Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency5TransColumn), res.Currency5Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency6TransColumn), res.Currency6Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency7TransColumn), res.Currency7Trans);
            dt.SetValueString(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Currency8TransColumn), res.Currency8Trans);

            // Results for slots 1 to 8 are written as decimals.
            dt.SetValueDecimal(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result1TransColumn), res.Result1Trans);
            dt.SetValueDecimal(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result2TransColumn), res.Result2Trans);
            dt.SetValueDecimal(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result3TransColumn), res.Result3Trans);
            dt.SetValueDecimal(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result4TransColumn), res.Result4Trans);
            dt.SetValueDecimal(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result5TransColumn), res.Result5Trans);
            dt.SetValueDecimal(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result6TransColumn), res.Result6Trans);
            dt.SetValueDecimal(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result7TransColumn), res.Result7Trans);
            dt.SetValueDecimal(index, BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.Result8TransColumn), res.Result8Trans); 
        }

        protected override string GridUID()
        {
            return UID_GRID;
        }

        /// <summary>
        /// Each of the three link columns opens its own form from the clicked cell's value and
        /// clears bubbleEvent.Value to cancel the default link action.
        /// </summary>
        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            //Open calculation result
            if (eventData.BeforeAction && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CodeColumn))
            {
                bubbleEvent.Value = false;
                // The cell holds the calculation result code, which opens the result form under a
                // fixed title.
                App.ServiceManager.UIFactory.NewFrm_MaCCCalculationResult(myGrid.GetValueString(eventData.ColUID, eventData.Row), BxPPSLocalization.L.ProductionOrderCalculationResults);
            }

            //Open price schema
            if (eventData.BeforeAction && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.PriceSchemaColumn))
            {
                bubbleEvent.Value = false;
                // The cell holds the price schema code, which opens the price schema form.
                App.ServiceManager.UIFactory.NewFrm_MaCCPriceSchema(myGrid.GetValueString(eventData.ColUID, eventData.Row));
            }

            //Open cost schema
            if (eventData.BeforeAction && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CostSchemaColumn))
            {
                bubbleEvent.Value = false;
                // The cell holds the cost schema code, which opens the cost schema form.
                App.ServiceManager.UIFactory.NewFrm_MaCCCostSchema(myGrid.GetValueString(eventData.ColUID, eventData.Row));
            }
            // The base handler runs only while bubbleEvent.Value is still true, that is, when none
            // of the three columns above handled the link.
            if (bubbleEvent.Value)
                base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
        }

        public override bool IsReadOnlyForm()
        {
            return true;
        }

        /// <summary>
        /// Refresh re-runs the table fill only in the after-action phase of the press. The base
        /// handler still runs in both phases.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_REFRESH)
                {
                    RefreshTable();
                }
            }
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
        }

        protected override void OnUpdateDB(DataTable rowsToAddOrUpdate, DataTable rowsToDelete)
        {
            //No dbupdates - this form is read only
        }
        /// <summary>
        /// Supplies an empty table of the typed CalcResults schema, whose rows are the
        /// CalcResultsRow type that OnRowAddedToGrid casts to.
        /// </summary>
        protected override DataTable DataTableFactory()
        {
            return BxPPSDataSets.BxPPSDataSet.Me.NewCalcResultsDataTable();
        }
        /// <summary>
        /// Looks up one result by code using an equality clause. It returns the first match, or
        /// null when the query finds none.
        /// </summary>
        protected override DataRow OnRowGetByCode(string code)
        {
            BxPPSDataSets.BxPPSDataSet.CalcResultsDataTable t = App.BLLModulesManager.GetBLLModule().CalculationResultsQuery(App.DBConnectionParams, BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.CalcResults.CodeColumn, code));
            if (t.Count > 0) return t[0];
            else return null;
        }
    }
}
