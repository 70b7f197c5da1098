/*
 * Shows a read-only grid of MTO problems for one top order line and lets the user open procurement
 * views for a selected row. The constructor packs the order type, document entry and line number
 * into an instance parameter. PreInitialize unpacks that parameter, queries the problem rows with
 * the configured late and early thresholds, and cancels opening when none come back. After
 * loading, the nested grid first loads the related sales, production and purchase documents into
 * lookup tables, then builds each row from them with expected date, actual date, delay, state and
 * message. The bottom buttons refresh the grid, collapse or expand it, or open the procurement
 * grid or graph form for the selected line.
 */
using System;


using BxLib;
using BxLibCore;

using BxPPSLocalization;
using BxPPSDataSets;

using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Form for one top order line; the order identity lives in the protected fields at the end of
    /// the class, so RefreshGrid can repeat the query that PreInitialize made.
    /// </summary>
    public class Frm_MTOProblemReport : BxMTOFormDA
    {
        #region Variables
        protected Grd_MTOProblems myGrid;
        #endregion

        #region Constructors
        /// <summary>
        /// The three values go to the base as an object array, and PreInitialize casts it back by
        /// position, so the order type, doc entry and line number must stay in this order.
        /// </summary>
        public Frm_MTOProblemReport(BxLib.BxApplication app, BxPPSDataSet.VVOrderTypeEnum topOrderType, int topOrderDocEntry, int topOrderLineNumber)
            : base(app, BxFormBorderStyle.Fixed, "BXMTOPRB", L.MTOProblemReport, 800, 600, 2, null,
                new object[] { topOrderType, topOrderDocEntry, topOrderLineNumber })
        {
        }

        /// <summary>
        /// Unpacks the instance parameter and loads the problem rows before any controls exist. The
        /// late and early thresholds passed to the query are the same ones the grid later uses to
        /// classify each row.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);

            object[] par = (object[])instanceParam;
            myTopOrderType = (BxPPSDataSet.VVOrderTypeEnum)par[0];
            myTopOrderDocEntry = (int)par[1];
            myTopOrderLineNumber  = (int)par[2];

            // The table is kept in myProblemsTable so AfterLoadCompleted can fill the grid from it
            // without querying again.
            myProblemsTable = App.BusinessTransactions.SOLReferences_QueryProblems(App.DBConnectionParams, myTopOrderType, myTopOrderDocEntry, myTopOrderLineNumber, App.ServiceManager.ConfigService.MTODelayLateErrorTreshold,App.ServiceManager.ConfigService.MTODelayEarlyErrorTreshold);

            // A null result and an empty table are both treated as no problems: the user sees a
            // message and the cancel flag is set, so the grid is never filled with nothing.
            if (myProblemsTable == null || myProblemsTable.Count == 0)
            {
                App.ShowBlueText(BxPPSLocalization.L.NoProblemFound);
                myCancelFormOpenAfterPreInitialize = true;
            }

        }

        /// <summary>
        /// ItemEvent_ItemPressed compares ItemUID against these constants, so each value must match
        /// the UID given to AddButton below.
        /// </summary>
        public const string UID_Grid = "ProbGrid";
        public const string UID_ButtonRefresh = "BXPRfrsh";
        public const string UID_ButtonViewGrid = "BXPVwGrd";
        public const string UID_ButtonViewGraph = "BXPVwGph";
        public const string UID_ButtonCollapse = "BTCOLL";
        public const string UID_ButtonExpand = "BTEXP"; 
        /// <summary>
        /// The grid is created and every button added before base.InitializeComponent.
        /// ExpectedBottomButtons is 6 because it counts the OK button plus the five custom buttons.
        /// </summary>
        public override void InitializeComponent()
        {
            SupportedModes = 0b1;
            myGrid = new Grd_MTOProblems(App, this, new BxLayoutConditions(2, true, 5, false), 32);
            ExpectedBottomButtons = 6;
            AddOKButton();
            AddButton(BxPPSLocalization.L.Refresh, UID_ButtonRefresh);
            AddButton(BxPPSLocalization.L.ViewGrid, UID_ButtonViewGrid);
            AddButton(BxPPSLocalization.L.ViewGraph, UID_ButtonViewGraph);
            AddButton(BxPPSLocalization.L.CollapseAll, UID_ButtonCollapse);
            AddButton(BxPPSLocalization.L.ExpandAll, UID_ButtonExpand);
            base.InitializeComponent();
        }

        /// <summary>
        /// Column mappings are computed only after the form has loaded, and before
        /// AfterLoadCompleted fills the grid.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            myGrid.MapColumns();
        }

        /// <summary>
        /// Repeats the PreInitialize query with the current thresholds. Unlike PreInitialize there
        /// is no empty check here, so an empty result is passed straight to FillGrid.
        /// </summary>
        protected virtual void RefreshGrid()
        {
            myProblemsTable = App.BusinessTransactions.SOLReferences_QueryProblems(App.DBConnectionParams, myTopOrderType, myTopOrderDocEntry, myTopOrderLineNumber, App.ServiceManager.ConfigService.MTODelayLateErrorTreshold, App.ServiceManager.ConfigService.MTODelayEarlyErrorTreshold);
            myGrid.FillGrid(myProblemsTable,true);
        }

        /// <summary>
        /// Fills the grid from the table loaded in PreInitialize, then puts the form in OK mode.
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            myGrid.FillGrid(myProblemsTable,true);
            FormMode = BxFormMode.fm_OK_MODE;
        }

        /// <summary>
        /// The base handler runs first. Buttons act only in the after-action phase and only while
        /// bubbleEvent.Value is still true. UIDs not listed, such as the OK button, are left to the
        /// base.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (bubbleEvent.Value && !eventData.BeforeAction)
            {
                switch (eventData.ItemUID)
                {
                    case UID_ButtonRefresh:
                        RefreshGrid();
                        break;
                    case UID_ButtonViewGrid:
                        myGrid.ShowGrid();
                        break;
                    case UID_ButtonViewGraph:
                        myGrid.ShowGraph();
                        break;
                    case UID_ButtonCollapse :
                        myGrid.CollapseAll();
                        break;
                    case UID_ButtonExpand:
                        myGrid.ExpandAll();
                        break;
                
                }
            }
        }
        #endregion

       

        /// <summary>
        /// Grid whose rows come from OrderRecomTopOrderLinesReference, with five extra computed
        /// columns filled per row in CopyFromDataRow.
        /// </summary>
        protected class Grd_MTOProblems : global::ValmeTor.UISupport.BxMTOGridDA
        {
            public Grd_MTOProblems(BxApplication app, BxFormUI parent, BxLayoutConditions layout, int rows)
                : base(app, parent, layout, UID_Grid, rows, false, null)
            {
            }

            /// <summary>
            /// Kept so ComboDisplayDescription can be set on them after all columns have been
            /// added.
            /// </summary>
            protected BxGridColumn myOrderTypeColumn;
            protected BxGridColumn myStatusColumn;
            /// <summary>
            /// These four lookup tables are filled by FillGrid through out parameters.
            /// CopyFromDataRow searches them, so FillGrid must load them before LoadFromDataTable
            /// runs.
            /// </summary>
            protected BxPPSDataSet.SalesOrders_LinesDataTable mySalesOrderLines;
            protected BxPPSDataSet.ProductionOrders_LinesDataTable myProductionOrderLines;
            protected BxPPSDataSet.PurchaseOrders_LinesDataTable myPurchaseOrderLines;
            protected BxPPSDataSet.ProductionOrdersDataTable myProductionOrders;

            /// <summary>
            /// IDs of the computed columns that have no data column behind them; CopyFromDataRow
            /// writes them through SetValueDate, SetValueInt and SetValueString.
            /// </summary>
            public string COLID_State = "State";
            public string COLID_ExpectedDate = "ExpDt";
            public string COLID_ActualDate = "ActDt";
            public string COLID_Delay = "Delay";
            public string COLID_ErrorMessage = "ErrMsg";

            /// <summary>
            /// Every column is made read-only. The added columns State, ExpectedDate, ActualDate,
            /// Delay and ErrMsg have no source column and are filled per row.
            /// </summary>
            public override void InitializeComponent()
            {
                SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderTypeColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopSalesOrderDocEntryColumn, SAPbouiCOM.BoLinkedObject.lf_Order).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopProductionOrderDocEntryColumn, SAPbouiCOM.BoLinkedObject.lf_ProductionOrder).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocLineColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                AddColumn(L.State, COLID_State, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 50, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocNumberColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ItemCodeColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ItemNameColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.QuantityColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.UoMColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                myOrderTypeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.OrderTypeColumn, SAPbouiCOM.BoLinkedObject.lf_None);
                myOrderTypeColumn.Editable = false;
                myStatusColumn = AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.StatusColumn, SAPbouiCOM.BoLinkedObject.lf_None);
                myStatusColumn.Editable = false;
                AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProductionOrderDocNumberColumn, BxMTOProdOrderDocNumFilter.tp_AllOpen).Editable = false;
                AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderDocNumberColumn, BxMTOProdOrderDocNumFilter.tp_AllOpen).Editable = false;
                AddColumnForDataColumnPurchOrderDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocNumberColumn, false).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocLineColumn, SAPbouiCOM.BoLinkedObject.lf_None, true, null, null).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderLineDueDateColumn, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                AddColumn(L.ExpectedDate, COLID_ExpectedDate, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Date, 11, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                AddColumn(L.ActualDate, COLID_ActualDate, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Date, 11, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                AddColumn(L.DelayDays, COLID_Delay, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Integer, 11, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                AddColumn(L.ErrorMessage, COLID_ErrorMessage, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 255, SAPbouiCOM.BoLinkedObject.lf_None).Editable = false;
                myOrderTypeColumn.ComboDisplayDescription = true;
                myStatusColumn.ComboDisplayDescription = true;
                base.InitializeComponent();
            }
            
            
            /// <summary>
            /// Copies the mapped columns, then classifies the row. If a parent production order
            /// exists, its begin date is the expected date. Otherwise, or when that comparison
            /// gives no result, the top sales order line's delivery date is used. The actual date
            /// is the purchase order line delivery date, or else the production order due date.
            /// Finally the top order line number and the purchase line number are replaced with
            /// grid row numbers.
            /// </summary>
            protected override void CopyFromDataRow(System.Data.DataRow row, int rowNumber, SBODataTableDA dt, bool setDefaultIfDBNull)
            {
                BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow r = (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow)row;
                base.CopyFromDataRow(row, rowNumber, dt, setDefaultIfDBNull);
                // Each lookup runs only when its key is not empty; otherwise the row stays null
                // and that comparison is skipped.
                BxPPSDataSet.SalesOrders_LinesRow sol = BxCoreUtility.IsEmpty(r.TopSalesOrderDocEntry) ? null : mySalesOrderLines.FindRowByDocEntryAndLineNumber(r.TopSalesOrderDocEntry, r.TopOrderDocLine);
                BxPPSDataSet.ProductionOrders_LinesRow prol = BxCoreUtility.IsEmpty(r.TopProductionOrderDocEntry) ? null : myProductionOrderLines.FindRowByDocEntryAndLineNumber(r.TopProductionOrderDocEntry, r.TopOrderDocLine);
                BxPPSDataSet.PurchaseOrders_LinesRow ponl = BxCoreUtility.IsEmpty(r.PurchaseOrderDocEntry) ? null : myPurchaseOrderLines.FindRowByDocEntryAndLineNumber(r.PurchaseOrderDocEntry, r.PurchaseOrderDocLine);
                BxPPSDataSet.ProductionOrdersRow prod = BxCoreUtility.IsEmpty(r.ProductionOrderDocEntry) ? null : myProductionOrders.FindRowByDocEntry(r.ProductionOrderDocEntry);
                BxPPSDataSet.ProductionOrdersRow parentProd = BxCoreUtility.IsEmpty(r.ParentProdOrderDocEntry) ? null : myProductionOrders.FindRowByDocEntry(r.ParentProdOrderDocEntry);

                // If there is neither a parent production order nor a matching sales line, both
                // dates stay NULL_Date and state and message stay empty, which gives a delay of 0.
                DateTime expectedDate = BxCoreUtility.NULL_Date;
                DateTime actualDate = BxCoreUtility.NULL_Date;
                String state = "";
                String errmsg = "";
                bool parentProductionFound = false;
                // A purchase order line takes precedence over a production order when both are
                // present. If neither is present, the row throws.
                if (parentProd != null)
                {
                    expectedDate = parentProd.BeginDate;
                    if (ponl != null)// purchase order
                    {
                        actualDate = ponl.RowDeliveryDateSBO;
                        // Worked case: with a late threshold of 2 and an early threshold of 5, and
                        // an expected date of day 10, day 13 is an Error, day 4 is a Warning, and
                        // days 5 to 12 are Unknown. The boundary days are not errors because the
                        // comparisons are strict.
                        if (actualDate > expectedDate.AddDays(App.ServiceManager.ConfigService.MTODelayLateErrorTreshold))
                        {
                            errmsg = L.PurchaseOrderLineDeliveryDateIsLaterThanParentProductionOrderBeginDate;
                            state = L.Error;
                            // The flag is set only for Error or Warning, so the sales order check
                            // below is skipped only when the parent comparison found a cause.
                            parentProductionFound = true;
                        }
                        else if (actualDate < expectedDate.AddDays(-App.ServiceManager.ConfigService.MTODelayEarlyErrorTreshold))
                        {
                            errmsg = L.PurchaseOrderLineDeliveryDateIsMuchEarlierThanParentProductionOrderBeginDate;
                            state = L.Warning;
                            parentProductionFound = true;
                        }
                        else
                        {
                            errmsg = L.ProblemCauseNotDetermined;
                            state = L.Unknown;
                            parentProductionFound = false;
                        }
                    }
                    else if (prod != null) // production order
                    {
                        actualDate = prod.DueDateSBO;
                        if (actualDate > expectedDate.AddDays(App.ServiceManager.ConfigService.MTODelayLateErrorTreshold))
                        {
                            errmsg = L.ProductionOrderDueDateIsLaterThanParentProductionOrderBeginDate;
                            state = L.Error;
                            parentProductionFound = true;
                        }
                        else if (actualDate < expectedDate.AddDays(-App.ServiceManager.ConfigService.MTODelayEarlyErrorTreshold))
                        {
                            errmsg = L.ProductionOrderDueDateIsMuchEarlierThanParentProductionOrderBeginDate;
                            state = L.Warning;
                            parentProductionFound = true;
                        }
                        else
                        {
                            errmsg = L.ProblemCauseNotDetermined;
                            state = L.Unknown;
                            parentProductionFound = false;
                        }
                    }
                    else throw new Exception("No order found in SOLRef: " + r.Code);
                }
                // This also runs when there is a parent production order but the date was within
                // tolerance, so a parent-level Unknown is replaced by the sales-order-level
                // result. It runs only when the sales order line of the top sales order is present
                // in mySalesOrderLines.
                if (!parentProductionFound && sol != null)
                {
                    // Same threshold rules as the parent check, but against the sales line
                    // delivery date. No flag is set because this is the last check.
                    expectedDate = sol.RowDeliveryDateSBO;
                    if (ponl != null)// purchase order
                    {
                        actualDate = ponl.RowDeliveryDateSBO;
                        if (actualDate > expectedDate.AddDays(App.ServiceManager.ConfigService.MTODelayLateErrorTreshold))
                        {
                            errmsg = L.PurchaseOrderLineDeliveryDateIsLaterThanSalesOrderLineDeliveryDate;
                            state = L.Error;
                        }
                        else if (actualDate < expectedDate.AddDays(-App.ServiceManager.ConfigService.MTODelayEarlyErrorTreshold))
                        {
                            errmsg = L.PurchaseOrderLineDeliveryDateIsMuchEarlierThanSalesOrderLineDeliveryDate;
                            state = L.Warning;
                        }
                        else
                        {
                            errmsg = L.ProblemCauseNotDetermined;
                            state = L.Unknown;
                        }
                    }
                    else if (prod != null) // production order
                    {
                        actualDate = prod.DueDateSBO;
                        if (actualDate > expectedDate.AddDays(App.ServiceManager.ConfigService.MTODelayLateErrorTreshold))
                        {
                            errmsg = L.ProductionOrderDueDateIsLaterThanSalesOrderLineDeliveryDate;
                            state = L.Error;
                        }
                        else if (actualDate < expectedDate.AddDays(-App.ServiceManager.ConfigService.MTODelayEarlyErrorTreshold))
                        {
                            errmsg = L.ProductionOrderDueDateIsMuchEarlierThanSalesOrderLineDeliveryDate;
                            state = L.Warning;
                        }
                        else
                        {
                            errmsg = L.ProblemCauseNotDetermined;
                            state = L.Unknown;
                        }
                    }
                    else throw new Exception("No order found in SOLRef: " + r.Code);

                }

                ((SBODataTable)dt).SetValueDate(rowNumber, COLID_ExpectedDate, expectedDate);
                ((SBODataTable)dt).SetValueDate(rowNumber, COLID_ActualDate, actualDate);
                // The delay is actual minus expected in whole days, cut toward zero by the cast.
                // For example, day 13 against day 10 gives 3, and a positive delay means the order
                // is late.
                int delay = (int)(actualDate - expectedDate).TotalDays;
                ((SBODataTable)dt).SetValueInt(rowNumber, COLID_Delay, delay);
                ((SBODataTable)dt).SetValueString(rowNumber, COLID_State, state);
                ((SBODataTable)dt).SetValueString(rowNumber, COLID_ErrorMessage, errmsg);

                
                // The stored TopOrderDocLine is a line number, and the displayed value is replaced
                // with the document's grid row number. GetSelected* later converts it back, so the
                // two conversions must stay paired. Top order types other than sales and
                // production throw.
                switch ((BxPPSDataSet.VVOrderTypeEnum)Enum.ToObject(typeof(BxPPSDataSet.VVOrderTypeEnum),r.TopOrderType))
                {
                    case BxPPSDataSet.VVOrderTypeEnum.ord_so:
                        dt.SetValueInt(rowNumber, BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocLineColumn, 
                            App.BusinessTransactions.SalesOrderLines_GetGridRowNumberFromLineNumber(App.DBConnectionParams, r.TopSalesOrderDocEntry, r.TopOrderDocLine));
                        break;
                    case BxPPSDataSet.VVOrderTypeEnum.ord_prod:
                        dt.SetValueInt(rowNumber, BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocLineColumn,
                            App.BusinessTransactions.ProductionOrderLines_GetGridRowNumberFromLineNumber(App.DBConnectionParams, r.TopProductionOrderDocEntry, r.TopOrderDocLine));
                        break;
                    default:
                        throw new Exception(L.OnlySalesAndProductionOrderTypeAllowed);
                }

                
                // A negative purchase line number means there is no purchase line, and the raw
                // value is left as it is.
                if (r.PurchaseOrderDocLine >= 0)
                    dt.SetValueInt(rowNumber, BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocLineColumn,
                    App.BusinessTransactions.PurchaseOrderLines_GetGridRowNumberFromLineNumber(App.DBConnectionParams, r.PurchaseOrderDocEntry, r.PurchaseOrderDocLine));
            }

            /// <summary>
            /// Loads the lookup tables for the given rows before LoadFromDataTable calls
            /// CopyFromDataRow. The collapse level is set to 2 after each load, so a refresh resets
            /// any expanding the user did.
            /// </summary>
            public virtual void FillGrid(BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table, bool doFreeze)
            {
                App.BusinessTransactions.SOLReferences_QueryRelatedDocuments(App.DBConnectionParams, table, out mySalesOrderLines, out myProductionOrderLines, out myPurchaseOrderLines, out myProductionOrders);
                LoadFromDataTable(table,doFreeze);
                AsGrid.CollapseLevel = 2;
            }

            /// <summary>
            /// Builds the grid-to-data-column mapping for OrderRecomTopOrderLinesReference. The
            /// form calls this once, from OnLoadCompleted.
            /// </summary>
            public virtual void MapColumns()
            {
                CalculateDataColumnMappings(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference);
            }

            public virtual void CollapseAll()
            {
                AsGridRows.CollapseAll();
            }


            public virtual void ExpandAll()
            {
                AsGridRows.ExpandAll();
            }

            /// <summary>
            /// Reads the first selected row in row order. Both outputs stay null when nothing is
            /// selected or the row index is negative. The TopOrderDocLine cell holds the grid row
            /// number written by CopyFromDataRow, so it is converted back to a line number before
            /// the order and its line are read.
            /// </summary>
            protected virtual void GetSelectedSalesOrdersLine(out BxPPSDataSet.SalesOrdersRow so, out BxPPSDataSet.SalesOrders_LinesRow sol)
            {
                so = null;
                sol = null;
                if (AsGridRows == null || AsGridRows.SelectedRows == null
                    || AsGridRows.SelectedRows.Count == 0)
                    return;
                int gridRow = AsGridRows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder);
                if (gridRow < 0)
                    return;

                // For rows whose top order is a production order this column may be empty, and the
                // calls below then look up that value as is.
                int salesOrderDocEntry = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopSalesOrderDocEntryColumn, gridRow);
                int salesOrderGridRow = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocLineColumn, gridRow);
                int salesOrderLineNumber = App.BusinessTransactions.SalesOrderLines_GetLineNumberFromGridRowNumber(App.DBConnectionParams, salesOrderDocEntry, salesOrderGridRow);

                so = App.BusinessTransactions.SalesOrder_GetByDocEntry(App.DBConnectionParams, salesOrderDocEntry);
                sol = App.BusinessTransactions.SalesOrderLines_GetByDocEntryAndLineNumber(App.DBConnectionParams, salesOrderDocEntry, salesOrderLineNumber);
            }

            /// <summary>
            /// Same steps as GetSelectedSalesOrdersLine, but it reads the top production order doc
            /// entry and converts the grid row through the production order line lookup.
            /// </summary>
            protected virtual void GetSelectedProductionOrdersLine(out BxPPSDataSet.ProductionOrdersRow pro, out BxPPSDataSet.ProductionOrders_LinesRow prol)
            {
                pro = null;
                prol = null;
                if (AsGridRows == null || AsGridRows.SelectedRows == null
                    || AsGridRows.SelectedRows.Count == 0)
                    return;
                int gridRow = AsGridRows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder);
                if (gridRow < 0)
                    return;

                int prodOrderDocEntry = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopProductionOrderDocEntryColumn, gridRow);
                int prodOrderGridRow = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocLineColumn, gridRow);
                int productionOrderLineNumber = App.BusinessTransactions.ProductionOrderLines_GetLineNumberFromGridRowNumber(App.DBConnectionParams, prodOrderDocEntry, prodOrderGridRow);

                pro = App.BusinessTransactions.ProductionOrder_GetByDocEntry(App.DBConnectionParams, prodOrderDocEntry);
                prol = App.BusinessTransactions.ProductionOrderLines_GetByDocEntryAndLineNumber(App.DBConnectionParams, prodOrderDocEntry, productionOrderLineNumber);
            }

            /// <summary>
            /// Both lookups run for the selected row whatever its order type, and the sales order
            /// is chosen whenever so is not null. The message is shown only when neither lookup
            /// returned both a header and a line.
            /// </summary>
            public virtual void ShowGraph()
            {
                GetSelectedSalesOrdersLine(out BxPPSDataSet.SalesOrdersRow so, out BxPPSDataSet.SalesOrders_LinesRow sol);
                GetSelectedProductionOrdersLine(out BxPPSDataSet.ProductionOrdersRow pro, out BxPPSDataSet.ProductionOrders_LinesRow prol);

                if ((so == null || sol == null) && (pro == null || prol == null))
                    App.ShowBlueText(BxPPSLocalization.L.NoRowSelected);
                else
                {
                    if (so != null)
                    {
                        // The graph form receives both the line number and its grid row number, so
                        // the stored line number is converted again here.
                        int grid = App.BusinessTransactions.SalesOrderLines_GetGridRowNumberFromLineNumber(App.DBConnectionParams, sol.DocEntrySBO, sol.LineNumSBO);
                        App.ServiceManager.UIFactory.NewFrm_ProcurementGraph(BxPPSDataSet.VVOrderTypeEnum.ord_so, so.DocEntrySBO, so.DocNumSBO, sol.LineNumSBO, grid, sol.MTOScenario);
                    }
                    else if (pro != null)
                    {
                        int grid = App.BusinessTransactions.ProductionOrderLines_GetGridRowNumberFromLineNumber(App.DBConnectionParams, prol.DocumentAbsoluteEntrySBO, prol.LineNumberSBO);
                        // The MTO scenario is the production order's own, as its form passes it.
                        App.ServiceManager.UIFactory.NewFrm_ProcurementGraph(BxPPSDataSet.VVOrderTypeEnum.ord_prod, pro.AbsoluteEntrySBO, pro.DocumentNumberSBO, prol.LineNumberSBO, grid, pro.MTOScenario);
                    }
                    
                }
            }
            /// <summary>
            /// Same selection and precedence as ShowGraph, but it opens the procurement orders
            /// form, which takes no MTO scenario argument.
            /// </summary>
            public virtual void ShowGrid()
            {
                GetSelectedSalesOrdersLine(out BxPPSDataSet.SalesOrdersRow so, out BxPPSDataSet.SalesOrders_LinesRow sol);
                GetSelectedProductionOrdersLine(out BxPPSDataSet.ProductionOrdersRow pro, out BxPPSDataSet.ProductionOrders_LinesRow prol);

                if ((so == null || sol == null) && (pro == null || prol == null))
                    App.ShowBlueText(BxPPSLocalization.L.NoRowSelected);
                else
                {
                    if (so != null)
                    {
                        int grid = App.BusinessTransactions.SalesOrderLines_GetGridRowNumberFromLineNumber(App.DBConnectionParams, sol.DocEntrySBO, sol.LineNumSBO);
                        App.ServiceManager.UIFactory.NewFrm_ProcurementOrders(BxPPSDataSet.VVOrderTypeEnum.ord_so, so.DocEntrySBO, so.DocNumSBO, sol.LineNumSBO, grid);
                    }
                    else if (pro != null)
                    {
                        int grid = App.BusinessTransactions.ProductionOrderLines_GetGridRowNumberFromLineNumber(App.DBConnectionParams, prol.DocumentAbsoluteEntrySBO, prol.LineNumberSBO);
                        App.ServiceManager.UIFactory.NewFrm_ProcurementOrders(BxPPSDataSet.VVOrderTypeEnum.ord_prod, pro.AbsoluteEntrySBO, pro.DocumentNumberSBO, prol.LineNumberSBO, grid);
                    }

                }
            }
        }
        

        /// <summary>
        /// The top order identity is set in PreInitialize from the constructor arguments and is
        /// read again by RefreshGrid.
        /// </summary>
        protected BxPPSDataSet.VVOrderTypeEnum myTopOrderType;
        protected int myTopOrderDocEntry;
        protected int myTopOrderLineNumber;
        /// <summary>
        /// Holds the last query result; RefreshGrid replaces it before refilling the grid.
        /// </summary>
        protected BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable myProblemsTable;

    }
}
