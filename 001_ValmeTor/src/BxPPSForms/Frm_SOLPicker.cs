/*
 * A picker form where the user filters open sales and production order lines by item, customer,
 * project and date range, ticks rows in a grid, and starts an MTO planning run for those lines.
 * The constructors pack the caller's context into an object array, and PreInitialize unpacks it.
 * After load, the form sets a new scenario ID and, if a top order or a project was given, queries
 * at once. LoadTopOrders fetches lines through App.BusinessTransactions and hands them to the
 * nested grid. On OK, CreateMTOScenario runs the scenario for the ticked lines, and
 * HandleMTOResults turns the result into order recommendations, refreshes the caller form, closes
 * this form and posts the scenario to the post office.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using SBO = SAPbouiCOM;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSBOImplementations;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.UISupport;
using BxPPSLocalization;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Picker of Sales/Production order lines for MTO planning.
    /// </summary>
    public class Frm_SOLPicker : BxMTOFormDA
	{
        #region Fields (type)

        /// <summary>
        /// Nested grid that shows the queried lines and holds a Selected check box per row. It is
        /// built in InitializeComponent and mapped to the TopOrdersLinesForPicker table in
        /// OnLoadCompleted.
        /// </summary>
        protected Frm_SOLPicker.Grd_SOL myGrid;
        /// <summary>
        /// Holds the scenario code. BuildMTOScenarioID fills it after load, and CreateMTOScenario
        /// reads it back as the scenario code.
        /// </summary>
        protected BxLabeledItem myMTOScenarioItem;
        protected BxLabeledItem myProjectItem;
        protected BxMTOItemFKFieldSet myItemFKFieldSet;
        protected BxMTOBusinessPartnerFKFieldSet myCustomerFKFieldSet;
        protected BxLabeledItem myDateFromItem;
        protected BxLabeledItem myDateToItem;

        /// <summary>
        /// Control IDs. ItemEvent_ItemPressed compares the event's ItemUID against the button IDs,
        /// and the grid is created under UID_Grid.
        /// </summary>
        public const string UID_MTOScenario = "MTOScnro";
        public const string UID_Project = "PrjCode";
        public const string UID_ItemCode = "FLTItmCd";
        public const string UID_ItemName = "FLTItmNm";
        public const string UID_CustomerCode = "FLTCustCod";
        public const string UID_CustomerName = "FLTCustNam";
        public const string UID_DateFrom = "DateFrom";
        public const string UID_DateTo = "DateTo";
        public const string UID_Grid = "SOLGrid";
        public const string UID_BtLoadTopOrders = "BTLoadSOs";
        public const string UID_BtClear = "BTClear";

        #region Context parameters

        /// <summary>
        /// Set only in PreInitialize from the constructor's parameter array. A DocEntry above zero
        /// makes AfterLoadCompleted load that order immediately.
        /// </summary>
        protected BxPPSDataSet.VVOrderTypeEnum myTopOrderType;
        protected int myTopOrderDocEntry = 0;
        protected int myTopOrderDocNumber = 0;
        protected int myTopOrderLineNumber = 0;
        /// <summary>
        /// The caller form. PreInitialize casts it into one of the two typed fields below according
        /// to the order type, so at most one of them is non-null.
        /// </summary>
        protected BxPPSSBOForm myTopOrdersForm = null;
        protected SBOFrm_SalesOrder myTopSalesOrdersForm = null;
        protected SBOFrm_ProductionOrder myTopProductionOrdersForm = null;
        protected string myProjectCode = null;

        #endregion

        #endregion Fields (type)

		#region Constructors (type)

        /// <summary>
        /// Every shorter constructor chains to the full one. It passes otUndefined, zeros for
        /// entry, number and line, and null for the missing caller form or project.
        /// </summary>
        public Frm_SOLPicker(BxApplication app)
            : this(app, BxPPSDataSet.VVOrderTypeEnum.otUndefined, 0, 0, 0, null, null) { }

        public Frm_SOLPicker(BxApplication app, string project)
            : this(app, BxPPSDataSet.VVOrderTypeEnum.otUndefined, 0, 0, 0, null, project) { }

        public Frm_SOLPicker(BxApplication app, BxPPSDataSet.VVOrderTypeEnum topOrderType, int topOrderDocEntry, int topOrderDocNumber, int topOrderLineNumber, string project)
            : this(app, topOrderType, topOrderDocEntry, topOrderDocNumber, topOrderLineNumber, null, project) { }

        public Frm_SOLPicker(BxApplication app, BxPPSDataSet.VVOrderTypeEnum topOrderType, int topOrderDocEntry, int topOrderDocNumber, int topOrderLineNumber, BxPPSSBOForm topOrdersForm)
            : this(app, topOrderType, topOrderDocEntry, topOrderDocNumber, topOrderLineNumber, topOrdersForm, null) { }

		/// <summary>
		/// Packs the context into an object array whose element order PreInitialize reads back by
		/// index. Reordering it here means changing the indices there too.
		/// </summary>
		public Frm_SOLPicker(BxApplication app, BxPPSDataSet.VVOrderTypeEnum topOrderType, int topOrderDocEntry, int topOrderDocNumber, int topOrderLineNumber, BxPPSSBOForm topOrdersForm, string project)
            : base(app, BxFormBorderStyle.Sizable, "BXMTOSPK", L.TopOrderPickerForMTOPlanning, 734, 364, 4, null,
                new object[] { topOrderType, topOrderDocEntry, topOrderDocNumber, topOrderLineNumber, topOrdersForm, project }) { }

		#endregion Constructors (type)

        #region Inherited methods (control flow)

        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);

            // The indices match the array built by the full constructor. A null project stays
            // null, and a null caller form leaves both typed form fields null.
            object[] param = (object[])instanceParam;
            myTopOrderType = (BxPPSDataSet.VVOrderTypeEnum)param[0];
            myTopOrderDocEntry = (int)param[1];
            myTopOrderDocNumber = (int)param[2];
            myTopOrderLineNumber = (int)param[3];
            myTopOrdersForm = (BxPPSSBOForm)param[4];
            myProjectCode = (string)param[5];

            // For otUndefined neither typed field is set. The cast through object throws
            // InvalidCastException if the caller form is not of the class that matches the order
            // type.
            switch (myTopOrderType)
            {
                case BxPPSDataSet.VVOrderTypeEnum.otSalesOrder:
                    myTopSalesOrdersForm = (SBOFrm_SalesOrder)(object)myTopOrdersForm;
                    break;
                case BxPPSDataSet.VVOrderTypeEnum.otProductionOrder:
                    myTopProductionOrdersForm = (SBOFrm_ProductionOrder)(object)myTopOrdersForm;
                    break;
            }
        }

		/// <summary>
		/// Builds the filter fields, the grid and four buttons, and calls the base
		/// InitializeComponent only after all of them have been added. The project field's
		/// choose-from-list result is copied back in ItemEvent_ChooseFromList. The item and
		/// customer lists are restricted there before they open.
		/// </summary>
		public override void InitializeComponent()
        {
            BxItemBox sol1 = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
            myMTOScenarioItem = sol1.AddLabeledEditText(L.MTOScenario, Frm_SOLPicker.UID_MTOScenario, 0, BxLinkedObject.lf_None, Frm_SOLPicker.UID_MTOScenario, null, BxDataType.ShortText, 30);
            BxItemBox sol2 = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, true));
			myProjectItem = sol2.AddLabeledEditText(L.Project, Frm_SOLPicker.UID_Project, 2, BxLinkedObject.lf_ProjectCodes, Frm_SOLPicker.UID_Project, null, BxDataType.ShortText, BxCoreUtility.GetDataColumnEditSize(BxPPSDataSet.Me.Projects.PrjCodeColumn));
            myProjectItem.AddChooseFromList(this, 63, Frm_SOLPicker.UID_Project, null);

            BxItemBox sol3 = new BxItemBox(App, this, new BxLayoutConditions(2, true, 5, false));
            myItemFKFieldSet = AddItemFKFieldSet(sol3, Frm_SOLPicker.UID_ItemCode, Frm_SOLPicker.UID_ItemName, L.Item, true, false, true);
            BxItemBox sol4 = new BxItemBox(App, this, new BxLayoutConditions(2, false, 5, true));
            myCustomerFKFieldSet = AddBusinessPartnerFKFieldSet(sol4, Frm_SOLPicker.UID_CustomerCode, Frm_SOLPicker.UID_CustomerName, L.Customer, true, false, true);
            
			BxItemBox sol5 = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
            myDateFromItem = sol5.AddLabeledEditText(L.DateFrom, Frm_SOLPicker.UID_DateFrom, 0, BxLinkedObject.lf_None, Frm_SOLPicker.UID_DateFrom, null, BxDataType.Date, 11);
            BxItemBox sol6 = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));
            myDateToItem = sol6.AddLabeledEditText(L.DateTo, Frm_SOLPicker.UID_DateTo, 0, BxLinkedObject.lf_None, Frm_SOLPicker.UID_DateTo, null, BxDataType.Date, 11);

            myGrid = new Grd_SOL(App, this, new BxLayoutConditions(4, true, 5, false), 14);

            AddOKButton();
            AddCancelButton();
            this.AddButton(L.LoadTopOrders, Frm_SOLPicker.UID_BtLoadTopOrders);
            this.AddButton(L.Clear, Frm_SOLPicker.UID_BtClear);

            base.InitializeComponent();
		}
		
		#endregion Inherited methods (control flow)

        #region Inherited methods (event handling)

        /// <summary>
        /// Maps the grid columns to the TopOrdersLinesForPicker table, which FillGrid and
        /// GetSelectedDataRows work against.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            myGrid.MapColumns();
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            // A new scenario ID is set every time the form loads. Add mode is set because the OK
            // handler creates a scenario only in that mode.
            myMTOScenarioItem.ValueAsString = BuildMTOScenarioID();
            FormMode = BxFormMode.fm_ADD_MODE;
            // With a top order, that order and its line are queried, using the given project as a
            // filter. With only a project, all order types are queried for that project. With
            // neither, the grid stays empty until the Load button is pressed.
            if (myTopOrderDocEntry > 0)
            {
                if (!BxCoreUtility.IsEmpty(myProjectCode)) myProjectItem.ValueAsString = myProjectCode;
                LoadTopOrders(myTopOrderType, myTopOrderDocEntry, myTopOrderLineNumber);
            }
            else if (!BxCoreUtility.IsEmpty(myProjectCode))
            {
                myProjectItem.ValueAsString = myProjectCode;
                LoadTopOrders(BxPPSDataSet.VVOrderTypeEnum.otUndefined, 0, -1);
            }
        }

        /// <summary>
        /// The ID is "MTO_", then the date string from BxCoreUtility.DateToString, then hour,
        /// minute and second, each padded to two digits. For example, 09:05:07 appends 090507.
        /// </summary>
        protected virtual string BuildMTOScenarioID()
        {
            DateTime now = App.GetDateTimeNow();
            return "MTO_" + BxCoreUtility.DateToString(now) + now.Hour.ToString().PadLeft(2, '0') + now.Minute.ToString().PadLeft(2, '0') + now.Second.ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// Acts only after the action and only if the base handler left the bubble flag set. The
        /// Load button queries every order type with the current filters, and the Clear button
        /// empties the grid.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (bubbleEvent.Value)
            {
                if (!eventData.BeforeAction)
                {
                    if (eventData.ItemUID == Frm_SOLPicker.UID_BtLoadTopOrders)
                    {
                        LoadTopOrders(BxPPSDataSet.VVOrderTypeEnum.otUndefined, 0, -1);
                    }
                    else if (eventData.ItemUID == Frm_SOLPicker.UID_BtClear)
                    {
                        Clear();
                    }
                    else if (eventData.ItemUID == OKButtonID)
                    {
                        // On success HandleMTOResults closes the form itself. On failure an error
                        // text is shown or an exception is thrown, and the form stays open.
                        if (FormMode == BxFormMode.fm_ADD_MODE)
                        {
                            if (CreateMTOScenario())
                            { }
                        }
                    }
                }
            }
        }

        public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ChooseFromList(eventData, bubbleEvent);

            // Before a list opens, the item and customer lists are narrowed. After a choice, the
            // chosen project code is copied into the project field.
            if (eventData.BeforeAction)
            {
                if (eventData.ItemUID == myItemFKFieldSet.DataEntryItemUniqueID
                    || eventData.ItemUID == myItemFKFieldSet.ChooseFromListButtonUniqueID)
                {
                    SBO.Conditions conds = (SBO.Conditions)App.SBOApplication.CreateObject(SBO.BoCreatableObjectType.cot_Conditions);

                    // The two conditions form ((InventoryItem = 'Y') OR (MTOPlanning = 'Y')). The
                    // first opens two brackets and closes one, and the second opens one and closes
                    // two, so both sit inside one outer pair.
                    SBO.Condition cond = conds.Add();
                    cond.BracketOpenNum = 2;
                    cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.InventoryItemSBOColumn);
                    cond.Operation = SBO.BoConditionOperation.co_EQUAL;
                    cond.CondVal = "Y";
                    cond.BracketCloseNum = 1;
                    cond.Relationship = SBO.BoConditionRelationship.cr_OR;

                    cond = conds.Add();
                    cond.BracketOpenNum = 1;
                    cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.MTOPlanningColumn);
                    cond.Operation = SBO.BoConditionOperation.co_EQUAL;
                    cond.CondVal = "Y";
                    cond.BracketCloseNum = 2;

                    // The same conditions go to both choose-from-lists of the field set, whichever
                    // of them exist.
                    if (myItemFKFieldSet.CFL != null) SBOFormChooseFromLists.Item(myItemFKFieldSet.CFL.ID).SetConditions(conds);
                    if (myItemFKFieldSet.CFL2 != null) SBOFormChooseFromLists.Item(myItemFKFieldSet.CFL2.ID).SetConditions(conds);
                }
                else if (eventData.ItemUID == myCustomerFKFieldSet.DataEntryItemUniqueID
                    || eventData.ItemUID == myCustomerFKFieldSet.ChooseFromListButtonUniqueID)
                {
                    SBO.Conditions conds = (SBO.Conditions)App.SBOApplication.CreateObject(SBO.BoCreatableObjectType.cot_Conditions);

                    // Restricts the customer lists to business partners whose card type equals the
                    // customer value.
                    SBO.Condition cond = conds.Add();
                    cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.BusinessPartners.CardTypeSBOColumn);
                    cond.Operation = SBO.BoConditionOperation.co_EQUAL;
                    cond.CondVal = BxPPSDataSet.VVCardTypes.ToString(BxPPSDataSet.VVCardTypesEnum.cardtCustomer);

                    if (myCustomerFKFieldSet.CFL != null) SBOFormChooseFromLists.Item(myCustomerFKFieldSet.CFL.ID).SetConditions(conds);
                    if (myCustomerFKFieldSet.CFL2 != null) SBOFormChooseFromLists.Item(myCustomerFKFieldSet.CFL2.ID).SetConditions(conds);
                }
            }
            else
            {
                if (eventData.ItemUID == myProjectItem.DataEntryItemUniqueID || eventData.ItemUID == myProjectItem.ChooseFromListButtonUniqueID)
                {
                    // Takes the first result. An empty code leaves the project field unchanged.
                    string prjCode = ((BxChooseFromListEvent)(object)eventData).CFLResult(0);
                    if (!BxCoreUtility.IsEmpty(prjCode))
                    {
                        myProjectItem.ValueAsString = prjCode;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the current filters and queries by order type. For a specific type, the given
        /// DocEntry and line are passed to that type's query. For otUndefined both are zero, and
        /// sales lines, plus production lines when configured, are merged into one table. Any other
        /// type leaves the grid unchanged.
        /// </summary>
        protected virtual void LoadTopOrders(BxPPSDataSet.VVOrderTypeEnum topOrderType, int topOrderDocEntry, int topOrderLine)
        {
            string itemCode = myItemFKFieldSet.ValueAsString;
            string custBPCode = myCustomerFKFieldSet.ValueAsString;
            string project = myProjectItem.ValueAsString;
            DateTime dateFrom = myDateFromItem.ValueAsDateTime;
            DateTime dateTo = myDateToItem.ValueAsDateTime;
            BxPPSDataSet.TopOrdersLinesForPickerDataTable table = null;

            switch (topOrderType)
            {
                case BxPPSDataSet.VVOrderTypeEnum.otSalesOrder:
                    table = App.BusinessTransactions.SalesOrders_QueryForPicker(App.DBConnectionParams, App.IsPPSAddOnRunning,
                        topOrderDocEntry, topOrderLine, itemCode, custBPCode, project, dateFrom, dateTo);
                    myGrid.FillGrid(table, true);
                    break;
                case BxPPSDataSet.VVOrderTypeEnum.otProductionOrder:
                    table = App.BusinessTransactions.ProductionOrders_QueryForPicker(App.DBConnectionParams, App.IsPPSAddOnRunning,
                        topOrderDocEntry, topOrderLine, itemCode, custBPCode, project, dateFrom, dateTo);
                    myGrid.FillGrid(table, true);
                    break;
                case BxPPSDataSet.VVOrderTypeEnum.otUndefined:
                    // Rows are copied with ImportRow, which copies values and row state, because a
                    // DataRow already belonging to another table cannot simply be added to this
                    // one.
                    table = new BxPPSDataSet.TopOrdersLinesForPickerDataTable();
                    BxPPSDataSet.TopOrdersLinesForPickerDataTable salesOrdersLines = App.BusinessTransactions.SalesOrders_QueryForPicker(App.DBConnectionParams, App.IsPPSAddOnRunning,
                        0, 0, itemCode, custBPCode, project, dateFrom, dateTo);
                    foreach (BxPPSDataSet.TopOrdersLinesForPickerRow row in salesOrdersLines)
                    {
                        table.ImportRow(row);
                    }
                    // Production order lines are included only when the MTOFromProduction
                    // configuration flag is set.
                    if (App.ServiceManager.ConfigService.MTOFromProduction)
                    {
                        BxPPSDataSet.TopOrdersLinesForPickerDataTable prodOrdersLines = App.BusinessTransactions.ProductionOrders_QueryForPicker(App.DBConnectionParams, App.IsPPSAddOnRunning,
                            0, 0, itemCode, custBPCode, project, dateFrom, dateTo);
                        foreach (BxPPSDataSet.TopOrdersLinesForPickerRow row in prodOrdersLines)
                        {
                            table.ImportRow(row);
                        }
                    }
                    myGrid.FillGrid(table, true);
                    break;
            }
        }

        /// <summary>
        /// Empties only the grid, while the filters and scenario ID keep their values. UnFreeze
        /// sits in finally so the form is not left frozen if Empty throws.
        /// </summary>
        protected virtual void Clear()
        {
            try
            {
                Freeze();

                myGrid.Empty();
            }
            finally
            {
                this.UnFreeze();
            }
        }

        /// <summary>
        /// Creates order recommendations from the MTO results under the scenario code, and a
        /// positive AbsEntry means that succeeded. It then reloads the caller form, closes this
        /// form, records the scenario in the post office and activates a menu item.
        /// </summary>
        protected virtual void HandleMTOResults(BxPPSDataSet mtoResultsDataSet, string scenarioCode)
        {
            BxPPSDataSet.OrderRecommendationDataTable orderRecommendationsTable;
            int scenarioAbsEntry = App.BusinessTransactions.OrderRecommendations_CreateFromPPS(App.DBConnectionParams, scenarioCode, mtoResultsDataSet, false, out orderRecommendationsTable);

            if (scenarioAbsEntry > 0)
            {
                BxPPSDataSet.MRPScenarioRow mrpScenario = App.BusinessTransactions.MRPScenario_GetByAbsoluteEntry(App.DBConnectionParams, scenarioAbsEntry);

                // The caller form is reloaded only while it is still open (its SBOForm is
                // non-null), and it is reloaded by document number, not DocEntry.
                if (myTopSalesOrdersForm != null && myTopSalesOrdersForm.SBOForm != null) myTopSalesOrdersForm.LoadRecord(myTopOrderDocNumber);
                if (myTopProductionOrdersForm != null && myTopProductionOrdersForm.SBOForm != null) myTopProductionOrdersForm.LoadRecord(myTopOrderDocNumber);

                Close();

                // Stores the scenario AbsEntry and, for an open caller form, its refresh data in
                // the post office just before the menu item is activated.
                App.ServiceManager.PostOffice.OrderRecommendationsSelectionCriteria_ScenarioAbsEntry = scenarioAbsEntry;
                if (myTopSalesOrdersForm != null && myTopSalesOrdersForm.SBOForm != null) App.ServiceManager.PostOffice.OrderRecommendationsSelectionCriteria_SalesOrdersRefreshData = new BxPPSPostOffice.SalesOrdersRefreshData(myTopSalesOrdersForm, myTopOrderDocNumber);
                if (myTopProductionOrdersForm != null && myTopProductionOrdersForm.SBOForm != null) App.ServiceManager.PostOffice.OrderRecommendationsSelectionCriteria_ProductionOrdersRefreshData = new BxPPSPostOffice.ProductionOrdersRefreshData(myTopProductionOrdersForm, myTopOrderDocNumber);
                
                App.ActivateMenuItem("4368");
            }
            else
            {
                // Without recommendations the form stays open, so the user can change the
                // selection and press OK again.
                App.ShowBlueText(L.NoOrderRecommendationsFound);
            }
        }

        /// <summary>
        /// Returns false with an error text when no row is ticked or the PPS add-on is not running.
        /// Otherwise it runs the scenario for all ticked lines and hands the result to
        /// HandleMTOResults. Any exception from the run or from handling the result is rethrown
        /// wrapped with a localized message.
        /// </summary>
        protected virtual bool CreateMTOScenario()
        {
            string scenarioCode = myMTOScenarioItem.ValueAsString;

            BxPPSDataSet.TopOrdersLinesForPickerDataTable selectedRecords = myGrid.GetSelectedDataRows();

            if (selectedRecords.Count < 1)
            {
                App.ShowErrorText(L.NoRowsSelectedInTheGrid);
                return false;
            }
            else
            {
                List<BxOrderReference> topOrderList = new List<BxOrderReference>();
                foreach (BxPPSDataSet.TopOrdersLinesForPickerRow selectedRecord in selectedRecords)
                {
                    topOrderList.Add(new BxOrderReference(selectedRecord.OrderTypeTrans, selectedRecord.DocEntryTrans, selectedRecord.DocLineTrans - 1)); // ! selectedRecord.DocLineTrans is one-based
                }

                try
                {
                    if (App.IsPPSAddOnRunning)
                    {
                        BxPPSDataSet mtoResultsDataSet = this.App.ServiceManager.OpenBxPPSBSMRP().Run_MTOScenario(App, scenarioCode, topOrderList, null, false, BxCoreUtility.NULL_Date);
                        HandleMTOResults(mtoResultsDataSet, scenarioCode);
                        return true;
                    }
                    else
                    {
                        App.ShowErrorText("MTO Add-On cannot work as standalone. PPS Add-On is required.");
                        return false;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(L.CannotCreateMTOScenario, e);
                }
            }
        }
        #endregion Inherited methods (event handling)

        #region Nested Types

        /// <summary>
        /// Grid bound to TopOrdersLinesForPicker. Only the Selected column stays editable and every
        /// other column is read-only, so saving back to a table yields just the ticked rows.
        /// </summary>
        protected class Grd_SOL : BxMTOGridDA
        {
            #region Fields (type)

            /// <summary>
            /// Column handles kept so that valid values and combo descriptions can be set once all
            /// columns exist, and so header clicks on Selected can be detected.
            /// </summary>
            protected BxGridColumn myRowStatusColumn = null;
            protected BxGridColumn myProcurementMethodColumn = null;
            protected BxGridColumn myPlanningSystemColumn = null;
            protected BxGridColumn myOrderTypeColumn = null;
            protected BxGridColumn mySelectedColumn = null;

            #endregion Fields (type)

            #region Constructors (type)

            public Grd_SOL(BxApplication app, BxFormUI parent, BxLayoutConditions layout, int rows) : base(app, parent, layout, Frm_SOLPicker.UID_Grid, rows, false, null) { }

            #endregion Constructors (type)

            #region Inherited methods (control flow)

            /// <summary>
            /// Adds one grid column per data column, with linked-object types for items, partners,
            /// warehouses and projects. DocEntry is hidden but still part of the grid, and
            /// CreateMTOScenario reads DocEntryTrans from the saved rows. Combo descriptions are
            /// set at the end, after every column has been added.
            /// </summary>
            public override void InitializeComponent()
            {
                this.mySelectedColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.SelectedTransColumn, SBO.BoLinkedObject.lf_None);
                
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.ItemCodeTransColumn, SBO.BoLinkedObject.lf_Items).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.ItemNameTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.QuantityTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.DueDateTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.DueTimeTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.CustomerCodeTransColumn, SBO.BoLinkedObject.lf_BusinessPartner).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.CustomerNameTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.CustomerRefNoTransColumn).Editable = false;
                BxGridColumn col = this.myOrderTypeColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.OrderTypeTransColumn);
                col.Editable = false;
                this.myOrderTypeColumn.ValidValues = BxPPSDataSet.VVOrderType.Me;
                AddColumnForDataColumnSalesOrderDocNum(BxPPSDataSet.Me.TopOrdersLinesForPicker.SalesDocNumberTransColumn).Editable = false;
                AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.TopOrdersLinesForPicker.ProductionDocNumberTransColumn, BxMTOProdOrderDocNumFilter.tp_AllOpen).Editable = false;
                col = base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.DocEntryTransColumn);
                col.Editable = false;
                col.Visible = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.DocLineTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.DeliveredQuantityTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.DiscountPercentTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.WarehouseTransColumn, SBO.BoLinkedObject.lf_Warehouses).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.UnitPriceTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.CurrencyTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.TotalPriceTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.RowDeliveryDateTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.CreditMemoAmountTransColumn).Editable = false;
                col = this.myRowStatusColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.RowStatusTransColumn);
                col.Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.UoMTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.ProjectCodeTransColumn, SBO.BoLinkedObject.lf_ProjectCodes).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.ConsumerSalesForecastTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.ReadyForDeliveryTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.QuantityOnStockTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.QuantityOrderedByCustomersTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.QuantityOrderedFromVendorsTransColumn).Editable = false;
                col = this.myProcurementMethodColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.ProcurementMethodTransColumn);
                col.Editable = false;
                col = this.myPlanningSystemColumn = base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.PlanningSystemTransColumn);
                col.Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.LeadTimeTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.MinimumOrderQuantityTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.OrderMultipleTransColumn).Editable = false;
                base.AddColumnForDataColumn(BxPPSDataSet.Me.TopOrdersLinesForPicker.MainSupplierTransColumn, SBO.BoLinkedObject.lf_BusinessPartner).Editable = false;

                this.myRowStatusColumn.ValidValues = BxPPSDataSet.VVSalesOrderStatus.Me;
                this.myRowStatusColumn.ComboDisplayDescription = true;
                this.myProcurementMethodColumn.ComboDisplayDescription = true;
                this.myPlanningSystemColumn.ComboDisplayDescription = true;
                this.myOrderTypeColumn.ComboDisplayDescription = true;

                base.InitializeComponent();
            }
            
            /// <summary>
            /// Row filter used when saving the grid to a table: only rows whose Selected cell is
            /// true are written.
            /// </summary>
            protected override bool CanSaveRowToDataTable(DataTable table, int i)
            {
                bool isSelected = base.GetValueBool(BxPPSDataSet.Me.TopOrdersLinesForPicker.SelectedTransColumn, i);
                return isSelected;
            }

            #endregion Inherited methods (control flow)

            #region Public methods

            /// <summary>
            /// Saves the ticked rows into a fresh table and accepts changes, so the rows come back
            /// Unchanged. An empty table means nothing was ticked, which CreateMTOScenario reports
            /// as an error.
            /// </summary>
            public virtual BxPPSDataSet.TopOrdersLinesForPickerDataTable GetSelectedDataRows()
            {
                BxPPSDataSet.TopOrdersLinesForPickerDataTable table = BxPPSDataSet.Me.NewTopOrdersLinesForPickerDataTable();
                base.SaveToDataTable(table, true);
                table.AcceptChanges();
                return table;
            }

            /// <summary>
            /// Changes the passed table in place by copying DocNumberTrans into the sales or
            /// production number column of each row. A row of any other order type throws before
            /// the grid is loaded. SetEmptyStringInSomeCells then blanks the remaining zero
            /// numbers.
            /// </summary>
            public virtual void FillGrid(BxPPSDataSet.TopOrdersLinesForPickerDataTable table, bool doFreeze)
            {
                foreach (BxPPSDataSet.TopOrdersLinesForPickerRow row in table)
                {
                    switch (row.OrderTypeTrans)
                    {
                        case BxPPSDataSet.VVOrderTypeEnum.otSalesOrder:
                            row.SalesDocNumberTrans = row.DocNumberTrans; break;
                        case BxPPSDataSet.VVOrderTypeEnum.otProductionOrder:
                            row.ProductionDocNumberTrans = row.DocNumberTrans; break;
                        default:
                            throw new Exception(L.OnlySalesAndProductionOrderTypeAllowed);
                    }
                }

                base.LoadFromDataTable(table, doFreeze, true);
                SetEmptyStringInSomeCells();
            }

            /// <summary>
            /// Replaces any 0 document number with an empty string. For example, a sales line that
            /// loads with ProductionDocNumber 0 shows an empty production number cell next to its
            /// sales number.
            /// </summary>
            protected virtual void SetEmptyStringInSomeCells()
            {
                for (int row = 0; row < this.RowCount; row++)
                {
                    int soDocNum = base.GetValueInt(BxPPSDataSet.Me.TopOrdersLinesForPicker.SalesDocNumberTransColumn, row);
                    if (soDocNum == 0) base.SetValueString(BxPPSDataSet.Me.TopOrdersLinesForPicker.SalesDocNumberTransColumn, row, string.Empty);

                    int poDocNum = base.GetValueInt(BxPPSDataSet.Me.TopOrdersLinesForPicker.ProductionDocNumberTransColumn, row);
                    if (poDocNum == 0) base.SetValueString(BxPPSDataSet.Me.TopOrdersLinesForPicker.ProductionDocNumberTransColumn, row, string.Empty);
                }
            }
            #endregion Public methods

            #region Non-inherited methods

            /// <summary>
            /// Called by the form in OnLoadCompleted to map the grid columns to the
            /// TopOrdersLinesForPicker table.
            /// </summary>
            public virtual void MapColumns()
            {
                CalculateDataColumnMappings(BxPPSDataSet.Me.TopOrdersLinesForPicker);
            }
            #endregion Non-inherited methods


            /// <summary>
            /// A click on the Selected header (row -1) toggles all rows. If every row is ticked,
            /// all are unticked. Otherwise all are ticked, so three rows with two ticked become all
            /// ticked, and an empty grid is left as it is.
            /// </summary>
            public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                base.ItemEvent_ItemPressed(eventData, bubbleEvent);

                if (!eventData.BeforeAction)
                {
                    if (eventData.ColUID == this.mySelectedColumn.UniqueID && eventData.Row == -1) // mySelected column header
                    {
                        bool select = true;
                        for (int row = 0; row < this.RowCount; row++)
                        {
                            if (!base.GetValueBool(this.mySelectedColumn.UniqueID, row))
                            {
                                select = false;
                                break;
                            }
                        }
                        SelectAllRows(!select);
                    }
                }
            }

            /// <summary>
            /// Freezes the container form while setting each row and unfreezes in finally, so an
            /// exception while setting a cell does not leave the form frozen.
            /// </summary>
            protected void SelectAllRows(bool select)
            {
                try
                {
                    this.ContainerForm.Freeze();

                    for (int row = 0; row < this.RowCount; row++) base.SetValueBool(this.mySelectedColumn.UniqueID, row, select);
                }
                finally
                {
                    this.ContainerForm.UnFreeze();
                }
            }
        }
        #endregion Nested Types
	}
}
