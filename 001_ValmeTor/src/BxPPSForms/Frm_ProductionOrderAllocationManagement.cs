/*
 * Filters production orders and shows them in a Grd_OpenProductionOrders grid. The filter fields
 * are checkboxes, ranges, date type, item group, MTO scenario and configurable UDF edit texts.
 * GetDataToLoad turns them into a ProdOrderParams query, and FillGrid loads the result under a
 * progress bar. ItemEvent_ItemPressed dispatches the buttons: load, recalculate selected orders on
 * a background thread, change selected rows, open a missing capacity report, or move MTO scenarios
 * earliest or latest, each move ending with a reload. Series values for the sales and production
 * order ranges are tracked from the pickers and feed both the ChooseFromList conditions and the
 * linked-button lookups.
 */
#region Using-Direktiven
using System;
using System.Data;
using System.Resources;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using BxLib;
using BxLibCore;
using ValmeTor.UISupport;
using ValmeTor.BusinessServiceFramework;
using BxPPSBOImplementations;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSLocalization;
using BxPPSBLLModules.QueryParamClasses;
#endregion

namespace ValmeTor.BxPPSForms
{
    public class Frm_ProductionOrderAllocationManagement : BxPPSFormDA
    {
        /// <summary>
        /// Form type code passed to the base constructor.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPPSPlPro";

        /// <summary>
        /// Status checkbox UIDs; each is passed as both item UID and data-source key, so
        /// GetDataToLoad reads them back with GetUDSBoolValue using the same string.
        /// </summary>
        public const string UID_PLANNED = "BXPLND";
        public const string UID_RELEASED = "BXRLSD";
        public const string UID_CANCELLED = "BXCNCD";
        public const string UID_CLOSED = "BXCLSD";

        public const string UID_SORTBYITEMCODE = "BXSIC";
        public const string UID_SORTBYITEMDESCRIPTION = "BXSID";

        /// <summary>
        /// UID_DATEFROM and UID_DATETO double as data-source keys read by GetUDSDateTimeValue in
        /// GetDataToLoad, while the UID_DATETYPE combo decides which date the range applies to.
        /// </summary>
        public const string UID_DATEFROM = "BXDTFR";
        public const string UID_DATETO = "BXDTTO";
        public const string UID_DATETYPE = "BXDTTY";

        public const string UID_PRODUCTFROM = "BXPRDF";
        public const string UID_PRODUCTTO = "BXPRDT";

        public const string UID_SALESORDERFROM = "BXSOF";
        public const string UID_SALESORDERTO = "BXSOT";

        public const string UID_PRODUCTIONORDERFROM = "BXPOF";
        public const string UID_PRODUCTIONORDERTO = "BXPOT";

        public const string UID_PROJECTFROM = "BXPJF";
        public const string UID_PROJECTTO = "BXPJT";

        public const string UID_ONLYERRORS = "BXPERR";
        public const string UID_HIDESUBASSEMBLYORDERS = "BXHSAO";

        /// <summary>
        /// These UIDs are compared in ItemEvent_ItemPressed. BTMISCAP, BTEARL and BTLAST are only
        /// added when their config switches are on; with all three on, seven buttons exist, the
        /// number set in ExpectedBottomButtons.
        /// </summary>
        public const string UID_BUTTONLOAD = "BTLOAD";
        public const string UID_BUTTONRECALCULATE = "BTRECALC";
        public const string UID_BUTTONCLOSE = "BTCLOSE";
        public const string UID_BUTTONMISSINGCAPACITY = "BTMISCAP";
        public const string UID_CHANGESELECTED = "BTCHANGES";

        public const string UID_ITEMGROUP = "BXPITGR";

        public const string UID_MTOSCENARIO = "BXPMTO";
        public const string UID_CUSTOMCODE = "BXPCUSC";
        public const string UID_STARTDATE = "BXDTST";
        public const string UID_BUTTONEARLIEST = "BTEARL";
        public const string UID_BUTTONLATEST = "BTLAST";
        public const string UID_IGNORESTARTDATE = "BXIST";
        public const string UID_IGNOREDUEDATE = "BXIDU";


        protected BxLabeledItem myPlannedItem;
        protected BxLabeledItem myReleasedItem;
        protected BxLabeledItem myCancelledItem;
        protected BxLabeledItem myClosedItem;

        protected BxLabeledItem mySortByItemCode;
        protected BxLabeledItem mySortByItemDescription;

        protected BxLabeledItem myDateFromItem;
        protected BxLabeledItem myDateToItem;

        /// <summary>
        /// Field sets bring their own ChooseFromList objects, linked buttons and, for order fields,
        /// a series combo; the event handlers below compare against their DataEntryItemUniqueID and
        /// LinkedButtonUniqueID.
        /// </summary>
        protected BxPPSItemFKFieldSet myProductFromItem;
        protected BxPPSItemFKFieldSet myProductToItem;

        protected BxLabeledItem myMTOScenario;
        protected BxLabeledItem myCustomCode;
        protected BxLabeledItem myStartDateItem;

        protected BxPPSProdOrderFKFieldSet myProductionOrderFrom;
        protected BxPPSProdOrderFKFieldSet myProductionOrderTo;
      
        protected BxPPSSalesOrderFKFieldSet mySalesOrderFrom;
        protected BxPPSSalesOrderFKFieldSet mySalesOrderTo;

        protected BxLabeledItem myProjectCodeFrom;
        protected BxLabeledItem myProjectCodeTo;

        protected BxLabeledItem myOnlyErrorsCheckBox;
        protected BxLabeledItem myHideSubassemblyOrdersCheckBox;

        protected BxLabeledItem myDateType;
        /// <summary>
        /// Created empty in InitializeComponent and given one edit text per configured UDF; each
        /// item UID is the UDF column name itself, which GetDataToLoad puts straight into its
        /// filter text.
        /// </summary>
        protected List<BxLabeledItem> myUDFFilterItems = null;

        /// <summary>
        /// Grid that receives the query result and whose COLSEL checkbox column marks the rows the
        /// move, report and change actions work on.
        /// </summary>
        protected Grd_OpenProductionOrders myGrid;

        protected BxLabeledItem myItemGroup;
        protected BxLabeledItem myIgnoreStartDateItem;
        protected BxLabeledItem myIgnoreDueDateItem;

        /// <summary>
        /// Optional restriction to specific documents handed to ProdOrderParams; set by the
        /// document-list constructor and replaced with new empty lists in AfterLoadCompleted.
        /// </summary>
        private List<int> myDocEntriesToShow;
        private List<int> myDocNumbersToShow;

        /// <summary>
        /// Filter text for the MTO scenario picker, rebuilt from scratch by
        /// CollectCurrentConditions on every click of the picker button.
        /// </summary>
        protected string myCondition;

        /// <summary>
        /// XML of each product picker's conditions as first seen, captured on its first
        /// ChooseFromList event and restored on later ones, so the item group condition is not
        /// appended once more on every opening.
        /// </summary>
        private string myProductFromBaseConditions;
        private string myProductToBaseConditions;

        /// <summary>
        /// Hides the base App with a cast to ValmeTor so the form can use ServiceManager,
        /// BLLModulesManager and SBOApplication directly; the cast throws if base.App is of another
        /// type.
        /// </summary>
        protected new ValmeTor App
        {
            get
            {
                return (ValmeTor)base.App;
            }
        }

        /// <summary>
        /// Null until InitializeComponent creates the list.
        /// </summary>
        public List<BxLabeledItem> UDFFilterItems
        {
            get { return myUDFFilterItems; }
        }

        /// <summary>
        /// Opens the form without the errors-only preset.
        /// </summary>
        public Frm_ProductionOrderAllocationManagement(BxApplication app) : this(app, false) {}

        /// <summary>
        /// Series of the chosen range documents, starting at NULL_Int. OnCFLElementsPicked and the
        /// DocNum-changed callbacks update them, and ItemEvent_Click uses them with the entered
        /// number to find the document its linked button opens.
        /// </summary>
        private int myProductionOrderFromSeries = BxCoreUtility.NULL_Int;
        private int myProductionOrderToSeries = BxCoreUtility.NULL_Int;

        private int mySalesOrderFromSeries = BxCoreUtility.NULL_Int;
        private int mySalesOrderToSeries = BxCoreUtility.NULL_Int;

        public Frm_ProductionOrderAllocationManagement(BxApplication app, bool onlyErrors)
            : base(app, BxFormBorderStyle.Fixed, FORM_TYPE_CODE, L.ProductionManagementCockpit, 800, 600, 7, null, onlyErrors)
        {
            
            // Guarded because myDateType is only assigned in InitializeComponent; DueDate is the
            // same date type AfterLoadCompleted selects.
            if (myDateType != null) myDateType.ComboBox.Select(DateType.DueDate.ToString());

            // The errors-only box is ticked before loading, so this first FillGrid already sends
            // OnlyErrors = true.
            if (onlyErrors && myOnlyErrorsCheckBox != null)
            {
                myOnlyErrorsCheckBox.ValueAsBool = true;
                OnLoadButtonPressed();
            }
        }

        /// <summary>
        /// Runs the chained constructor first, then sets the document lists and loads at once, so
        /// this load is limited to those documents; after AfterLoadCompleted swaps them for empty
        /// lists, later loads are not.
        /// </summary>
        public Frm_ProductionOrderAllocationManagement(ValmeTor App, List<int> docEntriesToShow, List<int> docNumbersToShow)
            : this((BxApplication) App)
        {
            myDocEntriesToShow = docEntriesToShow;
            myDocNumbersToShow = docNumbersToShow;
            OnLoadButtonPressed();
        }

        /// <summary>
        /// Builds the filter rows in item boxes, then the grid and buttons, and calls
        /// base.InitializeComponent last. Date type values are added only when LoadedFromSRF is
        /// false, whereas the item group combo is always emptied and refilled from
        /// ItemGroupQueryAsValidValues. The order series combos get an empty entry, which is
        /// selected. A UDF setting like "U_Color, U_Size" gives edit texts with UIDs "U_Color" and
        /// "U_Size", labelled by the description looked up for "Color", or "U_Color" when none is
        /// found. The grid receives 27 minus the UDF count, so two UDFs give 25. The listed filter
        /// fields have AffectsFormMode off.
        /// </summary>
        public override void InitializeComponent()
        {
            SupportedModes = 1;

            this.ExpectedBottomButtons = 7;

            BxItemBox itemBoxLines1 = new BxItemBox(App, this, true, false, 0.35,
                                                      new BxLayoutConditions(1, true, 5, false));

            myPlannedItem = itemBoxLines1.AddLabeledCheckbox(L.Planned, UID_PLANNED, UID_PLANNED);
            myReleasedItem = itemBoxLines1.AddLabeledCheckbox(L.Released, UID_RELEASED, UID_RELEASED);

            itemBoxLines1 = new BxItemBox(App, this, true, false, 0.35,
                                                      new BxLayoutConditions(1, false, 0, false));

            myCancelledItem = itemBoxLines1.AddLabeledCheckbox(L.Cancelled, UID_CANCELLED, UID_CANCELLED);
            myClosedItem = itemBoxLines1.AddLabeledCheckbox(L.Closed, UID_CLOSED, UID_CLOSED);

            itemBoxLines1 = new BxItemBox(App, this, true, false, 0.35, new BxLayoutConditions(1, false, 5, false));
            mySortByItemCode = itemBoxLines1.AddLabeledCheckbox(L.SortByItemCode, UID_SORTBYITEMCODE,
                                                                UID_SORTBYITEMCODE);
            mySortByItemDescription = itemBoxLines1.AddLabeledCheckbox(L.SortByItemDescription, UID_SORTBYITEMDESCRIPTION,
                                                                       UID_SORTBYITEMDESCRIPTION);


            BxItemBox itemBoxLines2 = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, true));

            myDateType = itemBoxLines2.AddLabeledComboBox(L.DateType, UID_DATETYPE);
            if (!LoadedFromSRF)
            {
                var validValues = myDateType.ComboBox.ValidValues;
                validValues.Add(DateType.ALLDATES.ToString(), L.AllDates);
                validValues.Add(DateType.ReleaseDate.ToString(), L.ReleaseDate);
                validValues.Add(DateType.DueDate.ToString(), L.DueDate);
                validValues.Add(DateType.BeginDate.ToString(), L.BeginDate);
                validValues.Add(DateType.OrderDate.ToString(), L.OrderDate);
                validValues.Add(DateType.StartDate.ToString(), L.StartDate);
            }

            myDateFromItem = itemBoxLines2.AddLabeledEditText(L.DateFrom, UID_DATEFROM, 64u, BxLinkedObject.None, UID_DATEFROM, null, BxDataType.Date, 11);
            myDateToItem = itemBoxLines2.AddLabeledEditText(L.DateTo, UID_DATETO, 64u, BxLinkedObject.None, UID_DATETO, null, BxDataType.Date, 11);

            BxItemBox itemBoxLines25 = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, true));

            myItemGroup = itemBoxLines25.AddLabeledComboBox(L.ItemGroup,UID_ITEMGROUP);
            var vv = myItemGroup.ComboBox.ValidValues;
            while (vv.Count > 0)
            {
                vv.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            BxValidValues validValues1 =
                App.BLLModulesManager.GetBLLModule().ItemGroupQueryAsValidValues(App.DBConnectionParams, true);
            foreach (string key in validValues1.Keys)
            {
                vv.Add(key, (string)validValues1[key]);
            }

            myProductFromItem = AddItemFKFieldSet(itemBoxLines25, UID_PRODUCTFROM, L.ProductFrom, true, false, true, false);
            myProductToItem = AddItemFKFieldSet(itemBoxLines25, UID_PRODUCTTO, L.ProductTo, true, false, true, false);

            BxItemBox itemBoxLines3 = new BxItemBox(App, this, new BxLayoutConditions(3, true, 5, false));

            myProductionOrderFrom = AddProdOrderFKFieldSet(itemBoxLines3, UID_PRODUCTIONORDERFROM,
                                                           L.ProductionOrderFrom, true, false, true, false);
            myProductionOrderTo = AddProdOrderFKFieldSet(itemBoxLines3, UID_PRODUCTIONORDERTO,
                                                         L.ProductionOrderTo, true, false, true, false);
            if (!LoadedFromSRF) myProductionOrderFrom.SeriesComboBox.ValidValues.Add("", "");
            myProductionOrderFrom.SeriesComboBox.Select("", SAPbouiCOM.BoSearchKey.psk_ByValue);
            if (!LoadedFromSRF) myProductionOrderTo.SeriesComboBox.ValidValues.Add("", "");
            myProductionOrderTo.SeriesComboBox.Select("", SAPbouiCOM.BoSearchKey.psk_ByValue);

            myMTOScenario = itemBoxLines3.AddLabeledEditText(L.MTOScenario, UID_MTOSCENARIO, 1u);
            myCustomCode = itemBoxLines3.AddLabeledEditText(L.CustomCode, UID_CUSTOMCODE);
            myHideSubassemblyOrdersCheckBox = itemBoxLines3.AddLabeledCheckbox(L.HideSubassemblyOrders, UID_HIDESUBASSEMBLYORDERS, UID_HIDESUBASSEMBLYORDERS);

            BxItemBox itemBoxLines4 = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, false));

            mySalesOrderFrom = AddSalesOrderFKFieldSet(itemBoxLines4, UID_SALESORDERFROM, L.SalesOrderFrom, true, false, true, false);
            mySalesOrderTo = AddSalesOrderFKFieldSet(itemBoxLines4, UID_SALESORDERTO, L.SalesOrderTo, true, false, true, false);
            if (!LoadedFromSRF) mySalesOrderFrom.SeriesComboBox.ValidValues.Add("", "");
            mySalesOrderFrom.SeriesComboBox.Select("", SAPbouiCOM.BoSearchKey.psk_ByValue);
            if (!LoadedFromSRF) mySalesOrderTo.SeriesComboBox.ValidValues.Add("", "");
            mySalesOrderTo.SeriesComboBox.Select("", SAPbouiCOM.BoSearchKey.psk_ByValue);

            myStartDateItem = itemBoxLines4.AddLabeledEditText(L.StartDate, UID_STARTDATE, 64u, BxLinkedObject.None, UID_STARTDATE, null, BxDataType.Date, 11);
            myOnlyErrorsCheckBox = itemBoxLines4.AddLabeledCheckbox(L.ErrorsOnly, UID_ONLYERRORS, UID_ONLYERRORS);

            BxItemBox itemBoxLines5 = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, true));

            myProjectCodeFrom = itemBoxLines5.AddLabeledEditText(L.ProjectCodeFrom, UID_PROJECTFROM);
            myProjectCodeTo = itemBoxLines5.AddLabeledEditText(L.ProjectCodeTo, UID_PROJECTTO);

            myIgnoreStartDateItem = itemBoxLines5.AddLabeledCheckbox(L.IgnoreStartDate, UID_IGNORESTARTDATE, UID_IGNORESTARTDATE);
            myIgnoreDueDateItem = itemBoxLines5.AddLabeledCheckbox(L.IgnoreDueDate, UID_IGNOREDUEDATE, UID_IGNOREDUEDATE);

            myUDFFilterItems = new List<BxLabeledItem>();

            if (!BxCoreUtility.IsEmpty(App.ServiceManager.ConfigService.ProdOrderManagementCockpitUDFFilters))
            {
                List<string> udfFilters = new List<String>(App.ServiceManager.ConfigService.ProdOrderManagementCockpitUDFFilters.Split(','));

                foreach (string udfString in udfFilters)
                {
                    string udf = udfString.Trim();
                    string udfName = udf;

                    if (udfName.StartsWith("U_"))
                        udfName = udf.Substring(2);

                    string label = App.BLLModulesManager.GetBLLModule().GetUserTableFieldDescriptionFromSBO(App.DBConnectionParams,
                        BxCoreUtility.DBTableName(BxPPSDataSet.Me.ProductionOrders), udfName);
                    if (label == null)
                        label = udf;

                    BxLabeledItem udfItem = itemBoxLines5.AddLabeledEditText(label, udf);
                    myUDFFilterItems.Add(udfItem);
                }
            }

            myGrid = new Grd_OpenProductionOrders(App, this,
                  new BxLayoutConditions(7, true, 5, false), 
                  27 - myUDFFilterItems.Count);

            AddButton(L.Load, UID_BUTTONLOAD);
            AddButton(L.Recalculate, UID_BUTTONRECALCULATE);
            AddButton(L.ChangeSelected, UID_CHANGESELECTED);

            if (App.ServiceManager.ConfigService.ProdOrderUseMissingCapacityReport)
            {
                AddButton(L.MissingCapacityReport, UID_BUTTONMISSINGCAPACITY);
            }

            if (App.ServiceManager.ConfigService.MTOMoveEarliest)
            {
                AddButton(L.MoveEarliest, UID_BUTTONEARLIEST);
            }

            if (App.ServiceManager.ConfigService.MTOMoveLatest)
            {
                AddButton(L.MoveLatest, UID_BUTTONLATEST);
            }

            AddButton(L.Close, UID_BUTTONCLOSE); 
            

            myPlannedItem.DataEntryItem.AffectsFormMode = false;
            myReleasedItem.DataEntryItem.AffectsFormMode = false;
            myDateFromItem.DataEntryItem.AffectsFormMode = false;
            myDateToItem.DataEntryItem.AffectsFormMode = false;
            myStartDateItem.DataEntryItem.AffectsFormMode = false;
            myProductFromItem.DataEntryItem.AffectsFormMode = false;
            myProductToItem.DataEntryItem.AffectsFormMode = false;
            myMTOScenario.DataEntryItem.AffectsFormMode = false;
            myCustomCode.DataEntryItem.AffectsFormMode = false;
            myHideSubassemblyOrdersCheckBox.DataEntryItem.AffectsFormMode = false;
            myIgnoreStartDateItem.DataEntryItem.AffectsFormMode = false;
            myIgnoreDueDateItem.DataEntryItem.AffectsFormMode = false;

            base.InitializeComponent();
        }

        /// <summary>
        /// Runs after base load completion: resets the document filters, sets Ok mode and relabels
        /// the missing capacity button only when that button was added.
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            myDocEntriesToShow = new List<int>();
            myDocNumbersToShow = new List<int>();
            this.FormMode = BxFormMode.Ok;
            if (App.ServiceManager.ConfigService.ProdOrderUseMissingCapacityReport)
            {
                FindItem(UID_BUTTONMISSINGCAPACITY).Description = L.MissingCapacityReportForSelectedProductionOrders;
            }
            // Any exception from selecting DueDate is swallowed, so a failed selection does not
            // escape AfterLoadCompleted.
            try
            {
                //Korrektur: Da in der Form die Datumsfilter bereits von Beginn an der Aktion 2 
                // befüllt sind, filtert die Cockpit ohnehin auch schon nach Scheduled Date
                // was aber leider nicht in der ComboBox angezeigt wird -> auf Wert 2 
                // vorselektieren zum besseren Verständnis
                myDateType.ComboBox.Select("" + DateType.DueDate);
            }
            catch { }
        }

        /// <summary>
        /// The four series getters read the live combo selection, unlike the my...Series fields,
        /// which hold the series of the last picked or typed document.
        /// </summary>
        private int GetCurrentSeriesSalesOrderFrom()
        {
            return BxCoreUtility.ToInt(mySalesOrderFrom.SeriesComboBox.Selected.Value);
        }

        private int GetCurrentSeriesSalesOrderTo()
        {
            return BxCoreUtility.ToInt(mySalesOrderTo.SeriesComboBox.Selected.Value);
        }

        private int GetCurrentSeriesProductionOrderFrom()
        {
            return BxCoreUtility.ToInt(myProductionOrderFrom.SeriesComboBox.Selected.Value);
        }

        private int GetCurrentSeriesProductionOrderTo()
        {
            return BxCoreUtility.ToInt(myProductionOrderTo.SeriesComboBox.Selected.Value);
        }

        /// <summary>
        /// Base handling runs first; then the series of the picked range document is copied from
        /// the matching combo into its series field.
        /// </summary>
        public override void OnCFLElementsPicked(DataTable result, BxCFLContextBase context)
        {
            base.OnCFLElementsPicked(result, context);
            if (context.ItemUID == myProductionOrderFrom.DataEntryItemUniqueID)
            {
                myProductionOrderFromSeries = GetCurrentSeriesProductionOrderFrom();
            }
            else if (context.ItemUID == myProductionOrderTo.DataEntryItemUniqueID)
            {
                myProductionOrderToSeries = GetCurrentSeriesProductionOrderTo();
            }
            else if (context.ItemUID == mySalesOrderFrom.DataEntryItemUniqueID)
            {
                mySalesOrderFromSeries = GetCurrentSeriesSalesOrderFrom();
            }
            else if (context.ItemUID == mySalesOrderTo.DataEntryItemUniqueID)
            {
                mySalesOrderToSeries = GetCurrentSeriesSalesOrderTo();
            }
            else if (context.ItemUID == myMTOScenario.DataEntryItemUniqueID)
            {
                // Only a single picked row is copied into the scenario field; zero or several rows
                // leave it unchanged.
                if (result.Rows.Count == 1)
                {
                    myMTOScenario.EditText.Value = (string)result.Rows[0][
                        BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.MTOScenarioColumn.ColumnName];
                }
            }
        }

        /// <summary>
        /// After an item group choice, both product bounds are cleared, so a product picked under
        /// the previous group does not stay in the range.
        /// </summary>
        public override void ItemEvent_ComboSelect(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ComboSelect(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == myItemGroup.DataEntryItemUniqueID)
                {
                    myProductFromItem.SetValues("","");
                    myProductToItem.SetValues("", "");
                }
            }
        }
        
        /// <summary>
        /// Before a picker opens, its conditions are rebuilt. Order pickers start from an empty
        /// conditions element and, when a series is selected, get one equality condition on the
        /// series column. The sales order branches test series != 0 and the production order
        /// branches series &gt; 0.
        /// </summary>
        public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ChooseFromList(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            { 
                if (eventData.ItemUID == mySalesOrderFrom.DataEntryItemUniqueID)
                {
                    SAPbouiCOM.ChooseFromList chooseFromList = mySalesOrderTo.SBOFormChooseFromLists.Item(UID_SALESORDERFROM);
                    int series = GetCurrentSeriesSalesOrderFrom();

                    SAPbouiCOM.Conditions cfl_xml = chooseFromList.GetConditions();
                    // Loading the empty conditions element drops any series condition left from an
                    // earlier opening.
                    cfl_xml.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");

                    if (series != 0)
                    {
                        SAPbouiCOM.Condition condition = cfl_xml.Add();
                        condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesOrders.SeriesSBOColumn);
                        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        condition.CondVal = series.ToString();
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;
                    }

                    chooseFromList.SetConditions(cfl_xml);
                }
                else if (eventData.ItemUID == mySalesOrderTo.DataEntryItemUniqueID)
                {
                    SAPbouiCOM.ChooseFromList chooseFromList = mySalesOrderTo.SBOFormChooseFromLists.Item(UID_SALESORDERTO);
                    int series = GetCurrentSeriesSalesOrderTo();

                    SAPbouiCOM.Conditions cfl_xml = chooseFromList.GetConditions();
                    cfl_xml.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");

                    if (series != 0)
                    {
                        SAPbouiCOM.Condition condition = cfl_xml.Add();
                        condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.SalesOrders.SeriesSBOColumn);
                        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        condition.CondVal = series.ToString();
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;
                    }

                    chooseFromList.SetConditions(cfl_xml);
                }

                else if (eventData.ItemUID == myProductionOrderFrom.DataEntryItemUniqueID)
                {
                    SAPbouiCOM.ChooseFromList chooseFromList = myProductionOrderFrom.SBOFormChooseFromLists.Item(UID_PRODUCTIONORDERFROM);
                    

                    SAPbouiCOM.Conditions cfl_xml = chooseFromList.GetConditions();
                    cfl_xml.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");

                    int series = GetCurrentSeriesProductionOrderFrom();

                    if (series > 0)
                    {
                        SAPbouiCOM.Condition condition = cfl_xml.Add();
                        condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.SeriesSBOColumn);
                        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        condition.CondVal = series.ToString();
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;
                    }

                    chooseFromList.SetConditions(cfl_xml);
                }

                else if (eventData.ItemUID == myProductionOrderTo.DataEntryItemUniqueID)
                {
                    SAPbouiCOM.ChooseFromList chooseFromList = myProductionOrderTo.SBOFormChooseFromLists.Item(UID_PRODUCTIONORDERTO);

                    SAPbouiCOM.Conditions cfl_xml = chooseFromList.GetConditions();
                    cfl_xml.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");

                    int series = GetCurrentSeriesProductionOrderTo();

                    if (series > 0)
                    {
                        SAPbouiCOM.Condition condition = cfl_xml.Add();
                        condition.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders.SeriesSBOColumn);
                        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        condition.CondVal = series.ToString();
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;
                    }

                    chooseFromList.SetConditions(cfl_xml);
                }
                else if (eventData.ItemUID == myProductFromItem.DataEntryItemUniqueID
                    || eventData.ItemUID ==  myProductFromItem.ChooseFromListButtonUniqueID)
                { 
                    SAPbouiCOM.ChooseFromList chooseFromList = myProductFromItem.SBOFormChooseFromLists.Item(UID_PRODUCTFROM);
                    // Here the conditions the list had at its first opening are kept and extended,
                    // so the group condition is added to what the list already filters on.
                    SAPbouiCOM.Conditions cfl_xml = chooseFromList.GetConditions();
                    if (myProductFromBaseConditions == null)
                        myProductFromBaseConditions = cfl_xml.GetAsXML();
                    else
                        cfl_xml.LoadFromXML(myProductFromBaseConditions);

                    // The group filter is added only when a group with a non-empty description is
                    // selected. Setting item 0 to AND links the existing conditions to the
                    // appended group equality; with no base conditions the group condition stands
                    // alone.
                    if (myItemGroup.ComboBox.Selected != null
                        && !BxCoreUtility.IsEmpty(myItemGroup.ComboBox.Selected.Description))
                    {
                        if (cfl_xml.Count > 0)
                        {
                            var con1 = cfl_xml.Item(0);
                            con1.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
                        }

                        var con = cfl_xml.Add();
                        con.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.ItemsGroupCodeSBOColumn);
                        con.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        con.CondVal = myItemGroup.ComboBox.Selected.Value;
                    }
                    // The same conditions go to both CFL and CFL2 of the field set, so both of its
                    // pickers filter alike.
                    myProductFromItem.SBOFormChooseFromLists.Item(myProductFromItem.CFL.ID).SetConditions(cfl_xml);
                    myProductFromItem.SBOFormChooseFromLists.Item(myProductFromItem.CFL2.ID).SetConditions(cfl_xml);
                }
                else if (eventData.ItemUID == myProductToItem.DataEntryItemUniqueID
                    || eventData.ItemUID == myProductToItem.ChooseFromListButtonUniqueID)
                { 
                    SAPbouiCOM.ChooseFromList chooseFromList = myProductToItem.SBOFormChooseFromLists.Item(UID_PRODUCTTO);
                    SAPbouiCOM.Conditions cfl_xml = chooseFromList.GetConditions();
                    // Same capture-then-restore scheme as the From product, with its own stored
                    // XML.
                    if (myProductToBaseConditions == null)
                        myProductToBaseConditions = cfl_xml.GetAsXML();
                    else
                        cfl_xml.LoadFromXML(myProductToBaseConditions);

                        if (myItemGroup.ComboBox.Selected != null
                            && !BxCoreUtility.IsEmpty(myItemGroup.ComboBox.Selected.Description))
                        {
                            if (cfl_xml.Count > 0)
                            {
                                var con1 = cfl_xml.Item(0);
                                con1.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
                            }

                            var con = cfl_xml.Add();
                            con.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.ItemsGroupCodeSBOColumn);
                            con.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                            con.CondVal = myItemGroup.ComboBox.Selected.Value;
                            con.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;
                        }
                        myProductToItem.SBOFormChooseFromLists.Item(myProductToItem.CFL.ID).SetConditions(cfl_xml);
                        myProductToItem.SBOFormChooseFromLists.Item(myProductToItem.CFL2.ID).SetConditions(cfl_xml);
                    }
            }
        }

        /// <summary>
        /// Product pickers only offer items whose inventory flag equals true; all other pickers
        /// keep the base clause.
        /// </summary>
        public override string ItemGetWhereClauseForCFL(string editTextUID)
        {
            if (editTextUID == UID_PRODUCTFROM
                    || editTextUID == UID_PRODUCTTO)
            {
                return BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.Items.InventoryItemSBOColumn, true);
            }
            else
                return base.ItemGetWhereClauseForCFL(editTextUID);
        }
               

        /// <summary>
        /// Buttons act after the press; before-action presses only reach the base.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_BUTTONRECALCULATE)
                    OnRecalculateButtonPressed();
                else if (eventData.ItemUID == UID_BUTTONCLOSE)
                    OnCloseButtonPressed();
                else if (eventData.ItemUID == UID_BUTTONLOAD)
                    OnLoadButtonPressed();
                else if (eventData.ItemUID == UID_CHANGESELECTED)
                    OnChangeSelected();
                else if (eventData.ItemUID == UID_BUTTONMISSINGCAPACITY)
                    OnMissingCapacityReportButtonPressed();
                else if (eventData.ItemUID == UID_BUTTONEARLIEST)
                    OnEarliestButtonPressed();
                else if (eventData.ItemUID == UID_BUTTONLATEST)
                    OnLatestButtonPressed();
            }
        }
        /// <summary>
        /// Acts before the click, so setting bubbleEvent to false stops the default handling. Each
        /// linked button looks up its document by the entered number plus the stored series, then
        /// opens the order or production order form through SBOApplication.OpenForm with the
        /// document's entry.
        /// </summary>
        public override void ItemEvent_Click(BxItemEvent eventData,
                                            BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_Click(eventData, bubbleEvent);
            if (eventData.BeforeAction)
            {
                if (eventData.ItemUID == mySalesOrderFrom.LinkedButtonUniqueID)
                {
                    bubbleEvent.Value = false;
                    BxPPSDataSet.SalesOrdersRow so = 
                    App.BLLModulesManager.GetBLLModule().SalesOrdersGetByDocNumAndSeries(App.DBConnectionParams, mySalesOrderFrom.ValueAsInt, mySalesOrderFromSeries);

                    App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Order, null, so.DocEntrySBO.ToString());
                }
                else if (eventData.ItemUID == mySalesOrderTo.LinkedButtonUniqueID)
                {
                    bubbleEvent.Value = false;
                    BxPPSDataSet.SalesOrdersRow so = 
                    App.BLLModulesManager.GetBLLModule().SalesOrdersGetByDocNumAndSeries(App.DBConnectionParams, mySalesOrderTo.ValueAsInt, mySalesOrderToSeries);

                    App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Order, null, so.DocEntrySBO.ToString());
                }
                else if (eventData.ItemUID == myProductionOrderFrom.LinkedButtonUniqueID)
                {
                    bubbleEvent.Value = false;
                    BxPPSDataObjectSet.ProductionOrdersObjectRow po =
                    App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNumAndSeries(App.DBConnectionParams, myProductionOrderFrom.ValueAsInt, myProductionOrderFromSeries);

                    // No form opens when no production order matches the number and series.
                    if (po != null)
                        App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_ProductionOrder, null, po.AbsoluteEntrySBO.ToString());
                }
                else if (eventData.ItemUID == myProductionOrderTo.LinkedButtonUniqueID)
                {
                    bubbleEvent.Value = false;
                    BxPPSDataObjectSet.ProductionOrdersObjectRow po =
                    App.BLLModulesManager.GetBLLModule().ProdOrderGetByDocNumAndSeries(App.DBConnectionParams, myProductionOrderTo.ValueAsInt, myProductionOrderToSeries);

                    if (po != null)
                        App.SBOApplication.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_ProductionOrder, null, po.AbsoluteEntrySBO.ToString());
                }
                else if (eventData.ItemUID == myMTOScenario.ChooseFromListButtonUniqueID)
                {
                    // The current filters are turned into myCondition first, so the scenario
                    // picker receives them together with the typed value.
                    CollectCurrentConditions();
                    App.ServiceManager.UIFactory.NewCFL_MTOScenario(this, myMTOScenario.DataEntryItem.UniqueID, myMTOScenario.ValueAsString, myCondition);
                    bubbleEvent.Value = false;
                }
                else
                {
                    //no op
                }
            } 
        }

        /// <summary>
        /// Always starts with a non-null production order entry clause, then adds range clauses on
        /// reference-table columns. The order number bounds come from the edit texts only, without
        /// series, and the date range uses the column GetDateFilterColumn picks.
        /// </summary>
        private void CollectCurrentConditions()
        {
            myCondition = BxCoreUtility.ClauseIsNotNull(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProductionOrderDocEntryColumn);

            SetFilterCondition(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProductionOrderDocNumberColumn, 
                            myProductionOrderFrom.EditText.Value, myProductionOrderTo.EditText.Value);

            SetFilterCondition(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopSalesOrderDocNumberTransColumn,
                            mySalesOrderFrom.EditText.Value, mySalesOrderTo.EditText.Value);

            SetFilterCondition(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ItemCodeColumn,
                            myProductFromItem.EditText.Value, myProductToItem.EditText.Value);

            SetFilterCondition(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProjectColumn,
                            myProjectCodeFrom.EditText.Value, myProjectCodeTo.EditText.Value);

            SetFilterCondition(GetDateFilterColumn(),
                            GetUDSDateTimeValue(myDateFromItem), GetUDSDateTimeValue(myDateToItem));
        }

        /// <summary>
        /// Appends ClauseGE for a filled lower bound and ClauseLE for a filled upper bound, each
        /// after " AND ". Example: From 100 with To empty adds only the GE clause, and two empty
        /// bounds leave myCondition unchanged.
        /// </summary>
        private void SetFilterCondition(DataColumn dc, object valueFrom, object valueTo)
        {
            if (!BxCoreUtility.IsEmpty(valueFrom))
            {
                if (!BxCoreUtility.IsEmpty(myCondition)) myCondition += " AND ";
                myCondition += BxCoreUtility.ClauseGE(dc, valueFrom);
            }
            if (!BxCoreUtility.IsEmpty(valueTo))
            {
                if (!BxCoreUtility.IsEmpty(myCondition)) myCondition += " AND ";
                myCondition += BxCoreUtility.ClauseLE(dc, valueTo);
            }
        }

        /// <summary>
        /// ReleaseDate maps to ReleaseDateColumn, DueDate to ScheduledDateColumn, BeginDate to
        /// BeginDateColumn and OrderDate to TopOrderLineDueDateColumn. ALLDATES, StartDate and any
        /// other value fall through to BeginDateColumn.
        /// </summary>
        private DataColumn GetDateFilterColumn()
        {
            string currentDateTypeFilterColum = myDateType.GetSelectedComboBoxValue();

            if (currentDateTypeFilterColum == "" + DateType.ReleaseDate)
                return BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ReleaseDateColumn;

            else if (currentDateTypeFilterColum == "" + DateType.DueDate)
                return BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ScheduledDateColumn;

            else if (currentDateTypeFilterColum == "" + DateType.BeginDate)
                return BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.BeginDateColumn;

            else if (currentDateTypeFilterColum == "" + DateType.OrderDate)
                return BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderLineDueDateColumn;

            return BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.BeginDateColumn;
        }

        /// <summary>
        /// Keeps the stored series in step with a typed order number, so the linked button later
        /// finds the same production order.
        /// </summary>
        public override void OnProdOrderDocNumChanged(string uid, BxPPSDataObjectSet.ProductionOrdersObjectRow po)
        {
            base.OnProdOrderDocNumChanged(uid, po);

            if (uid == myProductionOrderFrom.DataEntryItemUniqueID)
            {
                myProductionOrderFromSeries = po.SeriesSBO;
            }
            else if (uid == myProductionOrderTo.DataEntryItemUniqueID)
            {
                myProductionOrderToSeries = po.SeriesSBO;
            }
        }
        /// <summary>
        /// Sales order counterpart of OnProdOrderDocNumChanged, feeding the sales order
        /// linked-button lookups.
        /// </summary>
        public override void OnSalesOrderDocNumChanged(string uid, BxPPSDataSet.SalesOrdersRow so)
        {
            base.OnSalesOrderDocNumChanged(uid, so);
            if (uid == mySalesOrderFrom.DataEntryItemUniqueID)
            {
                mySalesOrderFromSeries = so.SeriesSBO;
            }
            else if (uid == mySalesOrderTo.DataEntryItemUniqueID)
            {
                mySalesOrderToSeries = so.SeriesSBO;
            }

           
        }

        /// <summary>
        /// Gives the production order number picker the series currently selected in the matching
        /// range combo; other fields fall back to the base.
        /// </summary>
        public override int SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(string editTextUID)
        {
            if (myProductionOrderFrom.DataEntryItemUniqueID == editTextUID)
            {
                return GetCurrentSeriesProductionOrderFrom();
            }
            else if (myProductionOrderTo.DataEntryItemUniqueID == editTextUID)
            {
                return GetCurrentSeriesProductionOrderTo();
            }
            else
            {
                return base.SeriesForQueryWhenProductionOrderDocNumChooseFromListFormRequested(editTextUID);
            }
        }

        /// <summary>
        /// Collects the AbsoluteEntrySBO of every row whose COLSEL box is ticked; for example, rows
        /// 0 and 2 ticked give two entries. The report rows are loaded into an object list and
        /// shown in a new report form. With nothing ticked, only a blue message appears.
        /// </summary>
        protected void OnMissingCapacityReportButtonPressed()
        {
            int rows = myGrid.RowCount;
            List<int> docEntries = new List<int>();
            for (int i = 0; i < rows; i++)
            {
                if (myGrid.GetValueBool("COLSEL", i))
                {
                    int docEntry = myGrid.GetValueInt(BxPPSDataSet.Me.ProductionOrders.AbsoluteEntrySBOColumn, i);
                    docEntries.Add(docEntry);
                }
            }
            if (docEntries.Count > 0)
            {
                BxPPSDataSet.MissingCapacityReportDataTable dt =
                    App.BLLModulesManager.GetBLLModule().MissingCapacityReportByProdOrderDocEntries(App.DBConnectionParams, docEntries, true);
                
                BxPPSDataObjectSet.MissingCapacityReportObjectList bos = new BxPPSDataObjectSet.MissingCapacityReportObjectList();
                bos.LoadFromDataTableWithAllProperties(dt);

                App.ServiceManager.UIFactory.NewFrm_MissingCapacityReport(bos, false);
            }
            else
            {
                App.ShowBlueText(L.NoRowSelected);
            }
        }

        /// <summary>
        /// Opens the change form only when checkbox rows are selected, passing this form to it;
        /// DisableForServerForm is then applied with that form.
        /// </summary>
        protected void OnChangeSelected()
        {
            if (myGrid.GetCheckboxSelectedRows().Length == 0)
            {
                App.ShowErrorText(L.PleaseFirstSelectTheRowsToBeChanged);
            }
            else
            {
                Frm_ProductionOrderCockpitChangeParams frm = new Frm_ProductionOrderCockpitChangeParams(App, this);
                DisableForServerForm(frm);
            }
        }

        /// <summary>
        /// Reloads the grid with the current filters; the constructors call it too.
        /// </summary>
        protected virtual void OnLoadButtonPressed()
        {
            FillGrid();
        }

        /// <summary>
        /// Returns the distinct non-empty MTO scenarios of ticked rows, each stored as both key and
        /// value. Ticked rows without a scenario are unticked in the grid. For example, ticked rows
        /// with S1, S1 and an empty scenario give {S1} and untick the third row. The form is frozen
        /// during the scan and unfrozen even on failure.
        /// </summary>
        protected virtual Dictionary<string, string> CollectMTOScenarios()
        {
            Dictionary<string, string> mtoScenarios = new Dictionary<string, string>();
            try
            {
                Freeze();
                int rows = myGrid.RowCount;
                for (int i = 0; i < rows; i++)
                {
                    if (myGrid.GetValueBool("COLSEL", i))
                    {
                        string mtoScenario = myGrid.GetValueString(BxPPSDataSet.Me.ProductionOrders.MTOScenarioColumn, i);
                        if (!BxCoreUtility.IsEmpty(mtoScenario))
                        {
                            if (!mtoScenarios.ContainsKey(mtoScenario))
                            {
                                mtoScenarios.Add(mtoScenario, mtoScenario);
                            }
                        }
                        else
                        {
                            myGrid.SetValueBool("COLSEL", i, false);
                        }
                    }
                }
            }
            finally
            {
                UnFreeze();
            }
            return mtoScenarios;
        }

        /// <summary>
        /// Copies the scenarios into a list and returns it as ordered by OrderScenariosByDueDate;
        /// that order is the one the move buttons process scenarios in.
        /// </summary>
        protected virtual List<string> OrderMTOScenarios(Dictionary<string, string> mtoScenarios)
        {
            List<string> orderedMTOScenarios = new List<string>();
            foreach (string mtoScenario in mtoScenarios.Values)
            {
                orderedMTOScenarios.Add(mtoScenario);
            }
           
            return App.BLLModulesManager.GetBLLModule().OrderScenariosByDueDate(App.DBConnectionParams, orderedMTOScenarios);
        }

        /// <summary>
        /// An empty start date defaults to now. Selected orders are recalculated from that date
        /// before the try block, then each scenario is moved earliest in due-date order and the
        /// grid is reloaded. The progress bar stops even if a move throws.
        /// </summary>
        protected virtual void OnEarliestButtonPressed()
        {
            Dictionary<string, string> mtoScenarios = CollectMTOScenarios();
            if (mtoScenarios.Count > 0)
            {
                List<string> orderedMTOScenarios = OrderMTOScenarios(mtoScenarios);

                DateTime startDate = GetUDSDateTimeValue(myStartDateItem);
                DateTime dateTimeNow = App.GetDateTimeNow();
                bool ignoreStartDate = GetUDSBoolValue(myIgnoreStartDateItem);


                if (BxCoreUtility.IsEmpty(startDate))
                {
                    startDate = dateTimeNow;
                }

                myGrid.RecalculateAllSelectedProdOrders(startDate, true);
                try
                {
                    App.StartProgressBar(L.MoveEarliest, 10);
                    foreach (string mtoScenario in orderedMTOScenarios)
                    {
                        // ignoreStartDate comes from the ignore start date checkbox and is passed
                        // as it stands for every scenario.
                        App.ServiceManager.OpenBxPPSBSMRP().MoveMTOEarliest(mtoScenario, startDate, ignoreStartDate, null, App);
                    }
                    FillGrid();

                }
                finally
                {
                    App.StopProgressBar();
                }
            }
            else
            {
                App.ShowBlueText(L.NoRowSelected);
            }
        }

        /// <summary>
        /// Same flow as OnEarliestButtonPressed, except that the start date only feeds the
        /// recalculation. MoveMTOLatest receives just the scenario and the ignore due date flag.
        /// </summary>
        protected virtual void OnLatestButtonPressed()
        {
            Dictionary<string, string> mtoScenarios = CollectMTOScenarios();
            if (mtoScenarios.Count > 0)
            {
                List<string> orderedMTOScenarios = OrderMTOScenarios(mtoScenarios);

                DateTime startDate = GetUDSDateTimeValue(myStartDateItem);
                DateTime dateTimeNow = App.GetDateTimeNow();
                bool ignoreDueDate = GetUDSBoolValue(myIgnoreDueDateItem);

                if (BxCoreUtility.IsEmpty(startDate))
                {
                    startDate = dateTimeNow;
                }
                myGrid.RecalculateAllSelectedProdOrders(startDate, true);
                try
                {
                    App.StartProgressBar(L.MoveLatest, 10);
                    foreach (string mtoScenario in orderedMTOScenarios)
                    {
                        App.ServiceManager.OpenBxPPSBSMRP().MoveMTOLatest(mtoScenario, ignoreDueDate, null, App);
                    }
                    FillGrid();

                }
                finally
                {
                    App.StopProgressBar();
                }
            }
            else
            {
                App.ShowBlueText(L.NoRowSelected);
            }
        }

        /// <summary>
        /// An empty start date falls back to the application's current time.
        /// </summary>
        protected virtual void OnRecalculateButtonPressed()
        {
            DateTime startDateTime = GetUDSDateTimeValue(myStartDateItem);

            if (BxCoreUtility.IsEmpty(startDateTime))
            {
                startDateTime = App.GetDateTimeNow();
            }            

            //Das Neuberechnen kann gelegentlich sehr lange dauern. Daher soll
            //ein Thread gestartet werden, sodass die Cockpit weiter bedienbar bleibt.
            //(so können auch zwischendurch Änderungen (zb. an einer Priorität) gemacht werden, die dann
            //auch sofort angezeigt werden sobald die Neuberechnung fertig ist).
            Thread newThread = new Thread(delegate()
            {
                myGrid.RecalculateAllSelectedProdOrders(startDateTime, false);
            });
            // The worker copies the caller's UI culture so localized text produced during
            // recalculation matches the user's language. The thread is not joined, so this method
            // returns while recalculation is still running.
            newThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            newThread.Start();
        }

        /// <summary>
        /// Forces Ok mode first, whatever grid edits left the form in, then closes.
        /// </summary>
        protected virtual void OnCloseButtonPressed()
        {

            if (!(this.FormMode == BxFormMode.Ok))
            {
                this.FormMode = BxFormMode.Ok;
            }
            Close();
        }

        /// <summary>
        /// Turns every filter field into one ProdOrderParams and queries production orders with
        /// their lines.
        /// </summary>
        public virtual BxPPSDataObjectSet.ProductionOrdersObjectList GetDataToLoad()
        {
            string additionalFilters = "";

            // Each filled UDF field adds "<UID> = value", with the value passed through
            // ToSQLString; clauses are joined by AND and empty fields are skipped. For example,
            // filled U_Color and U_Size give two clauses joined by AND.
            foreach (BxLabeledItem udf in myUDFFilterItems)
            {
                String udfValue = udf.ValueAsString;
                if (!BxCoreUtility.IsEmpty(udfValue))
                {
                    if (!BxCoreUtility.IsEmpty(additionalFilters))
                        additionalFilters += " AND ";
                    additionalFilters += udf.DataEntryItemUniqueID + " = " + BxCoreUtility.ToSQLString(udfValue);
                }
            }

            // Series come from the live combos, and ItemGroup is NULL_Int when no group is
            // selected. The document filters carry the lists set by the document-list constructor
            // or the empty ones from AfterLoadCompleted.
            ProdOrderParams prodOrderParams =
                new ProdOrderParams
                {
                    DateFrom = GetUDSDateTimeValue(UID_DATEFROM),
                    DateTo = GetUDSDateTimeValue(UID_DATETO),
                    ProductCodeFrom = GetUDSStringValue(UID_PRODUCTFROM),
                    ProductCodeTo = GetUDSStringValue(UID_PRODUCTTO),
                    ProductionOrderFrom = myProductionOrderFrom.ValueAsInt,
                    ProductionOrderTo = myProductionOrderTo.ValueAsInt,
                    SalesOrderFrom = mySalesOrderFrom.ValueAsInt,
                    SalesOrderTo = mySalesOrderTo.ValueAsInt,
                    ProjectCodeFrom = myProjectCodeFrom.ValueAsString,
                    ProjectCodeTo = myProjectCodeTo.ValueAsString,
                    IsPlanned = GetUDSBoolValue(UID_PLANNED),
                    IsReleased = GetUDSBoolValue(UID_RELEASED),
                    IsCancelled = GetUDSBoolValue(UID_CANCELLED),
                    IsClosed = GetUDSBoolValue(UID_CLOSED),
                    OnlyErrors = myOnlyErrorsCheckBox.ValueAsBool,
                    SortByItemCode = GetUDSBoolValue(UID_SORTBYITEMCODE),
                    SortByItemDescription = GetUDSBoolValue(UID_SORTBYITEMDESCRIPTION),
                    AdditionalFilters = additionalFilters,
                    DateType =
                        (BxPPSDataSet.ProductionOrdersRow.DateTypeEnum)
                        int.Parse(myDateType.ComboBox.Selected.Value),
                    SeriesFrom = GetCurrentSeriesProductionOrderFrom(),
                    SeriesTo = GetCurrentSeriesProductionOrderTo(),
                    ItemGroup = myItemGroup.ComboBox.Selected == null ? BxCoreUtility.NULL_Int : myItemGroup.ValueAsInt,
                    DocEntriesFilter = myDocEntriesToShow,
                    DocNumbersFilter = myDocNumbersToShow,
                    MTOScenario = myMTOScenario.ValueAsString,
                    CustomCode = myCustomCode.ValueAsString,
                    HideSubassemblyOrders = myHideSubassemblyOrdersCheckBox.ValueAsBool,
                    ShowPmxData = BxPPSBOFactoryImpl.Me.BoConfiguration.PMXInterfaceEnabled
                };
            
            return App.BLLModulesManager.GetProdOrderBLLModule().ProdOrdersQueryFilterWithLines(App.DBConnectionParams, prodOrderParams);
        }

        /// <summary>
        /// Fills the grid under a progress bar with the form frozen. The finally block restores Ok
        /// mode, unfreezes and stops the progress bar even when the query or the fill throws.
        /// </summary>
        public virtual void FillGrid()
        {
            try
            {
                App.StartProgressBar(L.LoadingData, 1);
                Freeze();

                myGrid.FillGrid(GetDataToLoad());

            }
            finally
            {
                FormMode = BxFormMode.Ok; //Wenn ein Grid befüllt wird, soll das Formular im Grid-Zeilen bearbeiten Modus sein.
                UnFreeze();
                App.StopProgressBar();
            }
        }

        /// <summary>
        /// Applies a ChangeParams value of Frm_ProductionOrderCockpitChangeParams to the grid while
        /// the form is frozen, unfreezing even if the change fails.
        /// </summary>
        internal void ChangeMultipleSelectedItemsParams(Frm_ProductionOrderCockpitChangeParams.ChangeParams changeParams)
        {
            try
            {
                Freeze();
                myGrid.ChangeMultipleSelectedItemsParams(changeParams);
            }
            finally
            {
                UnFreeze();
            }
        }


        /// <summary>
        /// Sales order counterpart of the production order series query, reading the range combos
        /// directly rather than through the getters.
        /// </summary>
        public override int SeriesForQueryWhenSalesOrderDocNumChooseFromListFormRequested(string editTextUID)
        {
            if (mySalesOrderFrom.DataEntryItemUniqueID == editTextUID)
            {
                return BxCoreUtility.ToInt(mySalesOrderFrom.SeriesComboBox.Selected.Value);
            }
            else if (mySalesOrderTo.DataEntryItemUniqueID == editTextUID)
            {
                return BxCoreUtility.ToInt(mySalesOrderTo.SeriesComboBox.Selected.Value);
            }
            else
            {
                return base.SeriesForQueryWhenSalesOrderDocNumChooseFromListFormRequested(editTextUID);
            }
        }
    }
}
