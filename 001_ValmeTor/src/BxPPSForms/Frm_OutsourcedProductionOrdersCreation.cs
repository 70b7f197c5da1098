/*
 * Lets a user enter outsourced production rows in a grid and keeps that grid in step with a typed
 * data table that backs it. On load, the form switches to Add mode and builds a one-row table,
 * which the nested grid class copies into its cells and keeps. Grid row i always matches table row
 * i. Before a cell edit is accepted, the grid's validation handler writes the value into the
 * backing row. It also derives related cells (names, stock, lead time, due date, capped
 * quantities, supplier and warehouse) from business-layer lookups, and narrows the
 * choose-from-lists of other columns. Every block of cell writes runs with the form frozen and the
 * grid's value flag set, and both are restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BoConditionOperation = SAPbouiCOM.BoConditionOperation;
using BoConditionRelationship = SAPbouiCOM.BoConditionRelationship;

using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxLibCore;
using BxLib;
using static BxLib.BxFormUI;
using BxPPSLocalization;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Form that owns the operation grid, three labeled checkboxes and the OK and Cancel buttons;
    /// its load steps start Add mode and put a single starting row into the grid.
    /// </summary>
    public class Frm_OutsourcedProductionOrdersCreation : BxPPSFormDA
    {

        public const string FORM_TYPE_CODE = "BXPPSOutPC";

        /// <summary>
        /// Created in InitializeComponent and filled in AfterLoadCompleted; its FillGrid call is
        /// what gives the grid its backing table.
        /// </summary>
        protected Grd_OutsourcedOperations myGrid;
        /// <summary>
        /// Checkbox items built in InitializeComponent under the UID constants declared further
        /// down.
        /// </summary>
        protected BxLabeledItem myOpenStockTransfersCheckBox;
        protected BxLabeledItem myMergePurchaseOrdersCheckBox;
        protected BxLabeledItem myMergeStockTransfersCheckBox;

        /// <summary>
        /// Passes a fixed-size border, the form type code, the localized title and a size of 800 by
        /// 600 to the base form; the remaining arguments go through unchanged.
        /// </summary>
        public Frm_OutsourcedProductionOrdersCreation(BxApplication app)
            : base(app, BxFormBorderStyle.Fixed_Size, FORM_TYPE_CODE, L.OutsourcedProductionOrdersCreation, 800, 600, 2, null, null)
        {
        }

        /// <summary>
        /// Hides the base App with the add-on's own application type so the form can use its
        /// members directly; the cast throws InvalidCastException if the base application is of
        /// another type.
        /// </summary>
        protected new ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        /// <summary>
        /// Builds the grid first, then an item box holding the three labeled checkboxes, then the
        /// OK and Cancel buttons. base.InitializeComponent runs last, after every child component
        /// exists. Each checkbox receives the same UID constant for both identifier arguments.
        /// </summary>
        public override void InitializeComponent()
        {
            myGrid = new Grd_OutsourcedOperations(App, this, new BxLayoutConditions(2, true, 5, false), 26);

            var itemBox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));

            myOpenStockTransfersCheckBox = itemBox.AddLabeledCheckbox(L.OpenStockTransfers, UID_OPENSTOCKTRANSFERS, UID_OPENSTOCKTRANSFERS);
            myMergePurchaseOrdersCheckBox = itemBox.AddLabeledCheckbox(L.MergePurchaseOrders, UID_MERGEPURCHASEORDERS, UID_MERGEPURCHASEORDERS);
            myMergeStockTransfersCheckBox = itemBox.AddLabeledCheckbox(L.MergeStockTransfers, UID_MERGESTOCKTRANSFERS, UID_MERGESTOCKTRANSFERS);

            AddOKButton();
            AddCancelButton();

            base.InitializeComponent();
        }

        /// <summary>
        /// After the base load work, turns off the Add and Find mode menu entries so the user
        /// cannot switch the form's mode from the menu.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            EnableAddModeMenu = false;
            EnableFindModeMenu = false;
        }

        /// <summary>
        /// Runs once loading is complete: sets Add mode, unlocks the production order number column
        /// and fills the grid with one starting row.
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            FormMode = BxFormMode.Add;

            // The number column starts editable; ItemEvent_ItemPressed later locks it whenever the
            // create-production-order checkbox is ticked.
            myGrid.Column(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderDocNumTransColumn).Editable = true;

            // A new table from the dataset becomes the grid's backing store, so rows entered here
            // stay separate from the dataset's own table.
            BxPPSDataSet.OutsourcingProductionCreationDataTable table = BxPPSDataSet.Me.NewOutsourcingProductionCreationDataTable();
            // The grid and the validation read every column of a row, so a column not entered yet
            // holds its type's empty value (0, false, "") rather than null.
            foreach (System.Data.DataColumn column in table.Columns)
                column.DefaultValue = column.DataType == typeof(string) ? (object)"" : Activator.CreateInstance(column.DataType);
            // The first row is coded "0"; ItemEvent_Validate codes each later row with its index,
            // so row i carries Code and Name "i".
            BxPPSDataSet.OutsourcingProductionCreationRow row = table.NewOutsourcingProductionCreationRow();
            row.Code = row.Name = "0";
            // The purchase order due date starts at today, the same date that a lead time of zero
            // gives in the grid's validation.
            row.PurchaseOrderDueDateTrans = App.GetDateTimeNow();
            table.AddOutsourcingProductionCreationRow(row);
            // FillGrid writes this row into grid row 0 and keeps the table, which every later
            // validation reads.
            myGrid.FillGrid(table);
        }

        /// <summary>
        /// Item UIDs of the three checkboxes, used as both identifier arguments when the checkboxes
        /// are added.
        /// </summary>
        public const string UID_OPENSTOCKTRANSFERS = "BXPOpStk";
        public const string UID_MERGEPURCHASEORDERS = "BXPMrgPu";
        public const string UID_MERGESTOCKTRANSFERS = "BXPMrgSt";

        /// <summary>
        /// Grid whose rows mirror myTable by index. FillGrid copies the table into the cells, and
        /// ItemEvent_Validate writes each accepted edit into both the cell and the backing row. The
        /// two key handlers tie the create-production-order checkbox to the editability of the
        /// production order number column.
        /// </summary>
        public class Grd_OutsourcedOperations : BxPPSGridDA
        {
            public const string GRIDUID = "GRDOUSOP";

            /// <summary>
            /// Backing table: row i holds the values of grid row i. It stays null until FillGrid
            /// completes, so FillGrid must run before any cell validation is handled.
            /// </summary>
            private BxPPSDataSet.OutsourcingProductionCreationDataTable myTable;

            /// <summary>
            /// The row count goes to the base grid; the form passes 26.
            /// </summary>
            public Grd_OutsourcedOperations(BxApplication app, BxUIComponent parent
                    , BxLayoutConditions layoutConditions
                    , int rows)
                : base(app, parent, layoutConditions, GRIDUID, rows, false, null)
            {
            }

            /// <summary>
            /// Same cast as on the form: the base application must be the add-on's type, or the
            /// getter throws InvalidCastException.
            /// </summary>
            protected new ValmeTor App
            {
                get { return (ValmeTor)base.App; }
            }

            /// <summary>
            /// Adds one column per data column in display order. Lookup columns get a linked object
            /// and a choose-from-list keyed on WhsCode, ItemCode or CardCode. Names, IDs, line
            /// numbers, document entries and other derived columns are read-only because validation
            /// or FillGrid fills them. base.InitializeComponent runs after every column exists.
            /// </summary>
            public override void InitializeComponent()
            {
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.IsSuccessTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.SourceWHCodeTransColumn, BoLinkedObject.lf_Warehouses, "WhsCode", null);
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.SourceWHNameTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialCodeTransColumn, BoLinkedObject.lf_Items, "ItemCode", (CFLCondition[])null);
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialNameTransColumn, BoLinkedObject.lf_None).Editable = false;
                var colsMatType = AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialTypeTransColumn, BoLinkedObject.lf_None);
                colsMatType.ComboDisplayDescription = true;
                colsMatType.Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.IsBackflushTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderMaterialIDTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderMaterialLineNumberTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityAvailableTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductCodeTransColumn, BoLinkedObject.lf_Items, "ItemCode", (CFLCondition[])null);
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductNameTransColumn, BoLinkedObject.lf_None).Editable = false;
                var colsProdType = AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductTypeTransColumn, BoLinkedObject.lf_None);
                colsProdType.ComboDisplayDescription = true;
                colsProdType.Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderProductIDTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderProductLineNumberTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.DoCreateProductionOrderTransColumn, BoLinkedObject.lf_None);
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderDocEntryTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderDocNumTransColumn, BxPPSProdOrderDocNumFilter.tp_AllOpen);
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToProduceTransColumn, BoLinkedObject.lf_None);
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToOrderTransColumn, BoLinkedObject.lf_None);
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToDeliverTransColumn, BoLinkedObject.lf_None);
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.LeadTimeTransColumn, BoLinkedObject.lf_None);
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToOrderPurchUoMTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.PurchasingUoMTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderDueDateTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDueDateTransColumn, BoLinkedObject.lf_None);
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.OperationCodeTransColumn, BoLinkedObject.lf_Items).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.OperationNameTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderOperationIDTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderOperationLineNumberTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierCodeTransColumn, BoLinkedObject.lf_BusinessPartner, "CardCode", (CFLCondition[])null);
                ChooseFromList cfl = ContainerForm.SBOFormChooseFromLists.Item(Column(BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierCodeTransColumn).CFL.ID);
                {
                    Conditions cons = cfl.GetConditions();
                    cons.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");
                    SAPbouiCOM.Condition cond = cons.Add();
                    cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.BusinessPartners.CardCodeSBOColumn);
                    cond.Operation = BoConditionOperation.co_NOT_NULL;
                    cfl.SetConditions(cons);
                }
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierNameTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierWHCodeTransColumn, BoLinkedObject.lf_Warehouses).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierWHNameTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDocEntryTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumnPurchOrderDocNum(BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDocNumTransColumn, false, false).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OutsourcingProductionCreation.StockTransferDocEntryTransColumn, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumnStockTransferDocNum(BxPPSDataSet.Me.OutsourcingProductionCreation.StockTransferDocNumTransColumn).Editable = false;
                base.InitializeComponent();
            }

            /// <summary>
            /// Replaces the grid content with the table: it clears the rows, appends exactly
            /// table.Count rows, writes every column of row i into grid row i, resizes the columns
            /// and keeps the table. Freeze holds off redraws while the cells change. The finally
            /// block resets the flag and unfreezes even if a write throws.
            /// </summary>
            public void FillGrid(BxPPSDataSet.OutsourcingProductionCreationDataTable table)
            {
                try
                {
                    ContainerForm.Freeze();
                    AsGridDataTable.Rows.Clear();
                    // Example: the one-row table from AfterLoadCompleted yields a single grid row
                    // with index 0, and the loop writes it with i = 0.
                    AppendRows(table.Count);
                    int i = 0;
                    // Flag on the base grid that each write block in this class turns on before
                    // its SetValue calls and off again in a finally block.
                    SetOnlyNonEmptyValuesWithSetValue = true;
                    foreach (BxPPSDataSet.OutsourcingProductionCreationRow row in table)
                    {
                        SetValueBool(i, BxPPSDataSet.Me.OutsourcingProductionCreation.IsSuccessTransColumn, row.IsSuccessTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.SourceWHCodeTransColumn, row.SourceWHCodeTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.SourceWHNameTransColumn, row.SourceWHNameTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialCodeTransColumn, row.MaterialCodeTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialNameTransColumn, row.MaterialNameTrans);
                        // The row's material type goes through VVBOMRowType.ToInt to become the
                        // int held by the combo column; the product type is handled the same way.
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialTypeTransColumn, BxPPSDataSet.VVBOMRowType.ToInt(row.MaterialTypeTrans));
                        SetValueBool(i, BxPPSDataSet.Me.OutsourcingProductionCreation.IsBackflushTransColumn, row.IsBackflushTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderMaterialIDTransColumn, row.ProductionOrderMaterialIDTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderMaterialLineNumberTransColumn, row.ProductionOrderMaterialLineNumberTrans);
                        SetValueDecimal(i, BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityAvailableTransColumn, row.QuantityAvailableTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductCodeTransColumn, row.ProductCodeTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductNameTransColumn, row.ProductNameTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductTypeTransColumn, BxPPSDataSet.VVBOMRowType.ToInt(row.ProductTypeTrans));
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderProductIDTransColumn, row.ProductionOrderProductIDTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderProductLineNumberTransColumn, row.ProductionOrderProductLineNumberTrans);
                        SetValueBool(i, BxPPSDataSet.Me.OutsourcingProductionCreation.DoCreateProductionOrderTransColumn, row.DoCreateProductionOrderTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderDocEntryTransColumn, row.ProductionOrderDocEntryTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderDocNumTransColumn, row.ProductionOrderDocNumTrans);
                        SetValueDecimal(i, BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToProduceTransColumn, row.QuantityToProduceTrans);
                        SetValueDecimal(i, BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToOrderTransColumn, row.QuantityToOrderTrans);
                        SetValueDecimal(i, BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToDeliverTransColumn, row.QuantityToDeliverTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.LeadTimeTransColumn, row.LeadTimeTrans);
                        SetValueDecimal(i, BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToOrderPurchUoMTransColumn, row.QuantityToOrderPurchUoMTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.PurchasingUoMTransColumn, row.PurchasingUoMTrans);
                        SetValueDate(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderDueDateTransColumn, row.ProductionOrderDueDateTrans);
                        SetValueDate(i, BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDueDateTransColumn, row.PurchaseOrderDueDateTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.OperationCodeTransColumn, row.OperationCodeTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.OperationNameTransColumn, row.OperationNameTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderOperationIDTransColumn, row.ProductionOrderOperationIDTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderOperationLineNumberTransColumn, row.ProductionOrderOperationLineNumberTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierCodeTransColumn, row.SupplierCodeTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierNameTransColumn, row.SupplierNameTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierWHCodeTransColumn, row.SupplierWHCodeTrans);
                        SetValueString(i, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierWHNameTransColumn, row.SupplierWHNameTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDocEntryTransColumn, row.PurchaseOrderDocEntryTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDocNumTransColumn, row.PurchaseOrderDocNumTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.StockTransferDocEntryTransColumn, row.StockTransferDocEntryTrans);
                        SetValueInt(i, BxPPSDataSet.Me.OutsourcingProductionCreation.StockTransferDocNumTransColumn, row.StockTransferDocNumTrans);
                        // The grid row index advances with the table enumeration, which is what
                        // keeps grid row i paired with myTable[i].
                        ++i;
                    }
                    AutoResizeColumnsAndSetRowHeadersWidth();
                    // Stored only after every row is written, so a fill that throws leaves the
                    // previous backing table in place.
                    myTable = table;
                }
                finally
                {
                    // Reset before UnFreeze so later writes outside these blocks use the grid's
                    // normal behaviour.
                    SetOnlyNonEmptyValuesWithSetValue = false;
                    ContainerForm.UnFreeze();
                }
            }

            /// <summary>
            /// Handles a cell edit before the grid accepts it; after-action events are ignored. It
            /// maps the grid row to myTable and appends a backing row when the user has moved past
            /// the table's end. It then branches on the column: each branch compares the cell with
            /// the backing row and acts only on a change. On a change it runs lookups, writes
            /// results into both cell and row, and may refuse the edit by setting bubbleEvent.Value
            /// to false.
            /// </summary>
            public override void ItemEvent_Validate(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
            {
                if (eventData.BeforeAction)
                {
                    // A negative row index means the event is not on a data row, so there is
                    // nothing to map or validate.
                    if (eventData.Row < 0)
                    {
                        return;
                    }
                    // Example: with only the row from AfterLoadCompleted, Count is 1. Validating
                    // grid row 1 appends a backing row coded "1", so myTable[1] below exists.
                    if (myTable.Count <= eventData.Row)
                    {
                        BxPPSDataSet.OutsourcingProductionCreationRow newRow = myTable.NewOutsourcingProductionCreationRow();
                        // The code is the table count before the add, which equals the new row's
                        // index.
                        newRow.Code = newRow.Name = myTable.Count.ToString();
                        // LeadTimeTrans is 0 on a fresh row, so this yields today's date,
                        // matching the first row built in AfterLoadCompleted.
                        newRow.PurchaseOrderDueDateTrans = App.GetDateTimeNow().AddDays(newRow.LeadTimeTrans);
                        try
                        {
                            ContainerForm.Freeze();
                            SetOnlyNonEmptyValuesWithSetValue = true;
                            // Writes the default due date into the new grid row so the cell and
                            // the backing row start with the same date.
                            SetValueDate(eventData.Row, BxPPSDataSets.BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDueDateTransColumn, newRow.PurchaseOrderDueDateTrans);
                        }
                        finally
                        {
                            SetOnlyNonEmptyValuesWithSetValue = false;
                            ContainerForm.UnFreeze();
                        }
                        // The row is added only after its due date cell is written, so
                        // myTable[eventData.Row] below refers to it.
                        myTable.AddOutsourcingProductionCreationRow(newRow);
                    }
                    // Backing row for the edited grid row; it still holds the old values, which
                    // the branches compare against to detect a real change.
                    BxPPSDataSet.OutsourcingProductionCreationRow row = myTable[eventData.Row];
                    if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialCodeTransColumn))
                    {
                        // The new value is read from the grid cell because the backing row has not
                        // taken it yet.
                        string value = GetValueString(BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialCodeTransColumn, eventData .Row);
                        if (!BxCoreUtility.IsEmpty(value))
                        {
                            try
                            {
                                ContainerForm.Freeze();
                                SetOnlyNonEmptyValuesWithSetValue = true;
                                // The source warehouse comes from the backing row, so the stock
                                // check uses whatever warehouse was validated earlier on this row,
                                // or the empty default if none was.
                                string whsCode = row.SourceWHCodeTrans;
                                decimal qtyInStock = App.BLLModulesManager.GetBLLModule().ItemWarehouseInfoGetInStockQuantityByItemCodeAndWarehouseCode(App.DBConnectionParams, value, whsCode);
                                // Zero or negative stock refuses the material: an error is shown
                                // and bubbleEvent is set false so the cell edit does not go
                                // through.
                                if (qtyInStock <= 0)
                                {
                                    App.ShowErrorText(L.ThereIsNoStockInForItemFormat(whsCode, value));
                                    bubbleEvent.Value = false;
                                }
                                else
                                {
                                    // The stock found is stored in both the read-only cell and the
                                    // row; FillGrid is the only other place this column is
                                    // written.
                                    SetValueDecimal(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityAvailableTransColumn, qtyInStock);
                                    row.QuantityAvailableTrans = qtyInStock;
                                    row.MaterialCodeTrans = value;
                                    // Product codes whose outsourced tree operations use this
                                    // material; they narrow the product chooser so only products
                                    // made from it are offered.
                                    List<string> allProdConstLstWhereMatPresent = App.BLLModulesManager.GetBLLModule().ProductTreeCodesForOutsourcedProductionTreeOperationsByMaterialCode(App.DBConnectionParams, value);
                                    ChooseFromList cfl = ContainerForm.SBOFormChooseFromLists.Item(Column(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductCodeTransColumn).CFL.ID);
                                    {
                                        Conditions cons = cfl.GetConditions();
                                        cons.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");
                                        // Example: for products P1 and P2 this adds ItemCode = P1
                                        // and ItemCode = P2, each joined to the next by OR, before
                                        // the bracketing and closing not-null condition below.
                                        foreach (string prodItemCode in allProdConstLstWhereMatPresent)
                                        {
                                            SAPbouiCOM.Condition cond = cons.Add();
                                            cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn);
                                            cond.Operation = BoConditionOperation.co_EQUAL;
                                            cond.CondVal = prodItemCode;
                                            cond.Relationship = BoConditionRelationship.cr_OR;
                                        }
                                        // The OR chain built above is bracketed and AND'ed with the
                                        // closing not-null condition; with an empty product list
                                        // that is the only condition, so the chooser falls back to
                                        // all items with a code.
                                        if (cons.Count > 0)
                                        {
                                            cons.Item(0).BracketOpenNum = 1;
                                            cons.Item(cons.Count - 1).BracketCloseNum = 1;
                                            cons.Item(cons.Count - 1).Relationship = BoConditionRelationship.cr_AND;
                                        }
                                        SAPbouiCOM.Condition cond2 = cons.Add();
                                        cond2.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn);
                                        cond2.Operation = BoConditionOperation.co_NOT_NULL;
                                        cfl.SetConditions(cons);
                                    }
                                }
                                row.MaterialCodeTrans = value;
                                // Fills the material name from the item record; a code with no
                                // item record leaves the name cell as it was.
                                BxPPSDataSet.ItemsRow itemsRow = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, value);
                                if (itemsRow != null)
                                {
                                    SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialNameTransColumn, itemsRow.ItemNameSBO);
                                    row.MaterialNameTrans = itemsRow.ItemNameSBO;
                                }
                            }
                            finally
                            {
                                SetOnlyNonEmptyValuesWithSetValue = false;
                                ContainerForm.UnFreeze();
                            }
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductCodeTransColumn))
                    {
                        // Returns without work when the code equals the backing row's.
                        // Re-validating an unchanged cell therefore does not repeat the lookups or
                        // overwrite a supplier that was picked by hand.
                        string newVal = GetValueString(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductCodeTransColumn, eventData.Row);
                        if (newVal != row.ProductCodeTrans)
                        {
                            // Collects the product tree line IDs for the product, then loads the
                            // operations of those trees in one call.
                            ProductTrees_LinesObjectList productTreesLinesList = App.BLLModulesManager.GetBLLModule().ProductTreesLineQueryByProductCode(App.DBConnectionParams, newVal);
                            List<string> productTreeIDsList = new List<string>();
                            foreach (ProductTrees_LinesObjectRow ptlRow in productTreesLinesList)
                            {
                                productTreeIDsList.Add(ptlRow.BxID);
                            }
                            ProductTreeOperationObjectList productTreeOperationsList = App.BLLModulesManager.GetBLLModule().ProductTreeOperationsGetByCodes(App.DBConnectionParams, productTreeIDsList, true, false);
                            try
                            {
                                ContainerForm.Freeze();
                                SetOnlyNonEmptyValuesWithSetValue = true;
                                // Only the first outsourced operation is used (break at the end of
                                // the if). If no operation is outsourced, the operation, supplier
                                // and lead-time cells keep their earlier values.
                                foreach (ProductTreeOperationObjectRow prodOpRow in productTreeOperationsList)
                                {
                                    if (prodOpRow.IsOutsourced)
                                    {
                                        SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.OperationCodeTransColumn, prodOpRow.OperationCode);
                                        row.OperationCodeTrans = prodOpRow.OperationCode;
                                        SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.OperationNameTransColumn, prodOpRow.OperationName);
                                        row.OperationNameTrans = prodOpRow.OperationName;
                                        // The supplier chooser is rebuilt from the operation's
                                        // suppliers, replacing the not-null-only conditions set in
                                        // InitializeComponent.
                                        ChooseFromList cfl = ContainerForm.SBOFormChooseFromLists.Item(Column(BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierCodeTransColumn).CFL.ID);
                                        {
                                            Conditions cons = cfl.GetConditions();
                                            cons.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");
                                            // Only the first supplier listed on the operation is
                                            // examined; the break at the end of the body ends the
                                            // loop after one pass, whatever the outcome.
                                            foreach (ProductTreeOperationSuppliersObjectRow opr in prodOpRow.Suppliers)
                                            {
                                                BxPPSDataSet.BusinessPartnersRow bp = App.BLLModulesManager.GetBLLModule().BusinessPartnerGet(App.DBConnectionParams, opr.SupplierCode);
                                                // A supplier is used only if it has a linked
                                                // customer and at least one warehouse from
                                                // WarehousesQueryByOutsourcingPartnerCode; the first
                                                // such warehouse becomes the supplier warehouse.
                                                if (!BxCoreUtility.IsEmpty(bp.LinkedCustomer))
                                                {
                                                    BxPPSDataSet.WarehousesDataTable wTable = App.BLLModulesManager.GetBLLModule().WarehousesQueryByOutsourcingPartnerCode(App.DBConnectionParams, opr.SupplierCode);
                                                    if (wTable.Count > 0)
                                                    {
                                                        SAPbouiCOM.Condition cond = cons.Add();
                                                        cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.BusinessPartners.CardCodeSBOColumn);
                                                        cond.Operation = BoConditionOperation.co_EQUAL;
                                                        cond.CondVal = opr.SupplierCode;
                                                        cond.Relationship = BoConditionRelationship.cr_OR;
                                                        // The supplier code, name and first partner
                                                        // warehouse are written into both cells and row,
                                                        // filling the read-only supplier name and warehouse
                                                        // columns.
                                                        SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierCodeTransColumn, opr.SupplierCode);
                                                        row.SupplierCodeTrans = opr.SupplierCode;
                                                        SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierNameTransColumn, opr.SupplierNameTrans);
                                                        row.SupplierNameTrans = opr.SupplierNameTrans;
                                                        BxPPSDataSet.WarehousesRow whRow = wTable[0];
                                                        string wCode = whRow.WarehouseCodeSBO;
                                                        string wName = whRow.WarehouseNameSBO;
                                                        SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierWHCodeTransColumn, wCode);
                                                        row.SupplierWHCodeTrans = wCode;
                                                        SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierWHNameTransColumn, wName);
                                                        row.SupplierWHNameTrans = wName;
                                                    }
                                                    else
                                                    {
                                                        // Clears any earlier supplier on the row so it does
                                                        // not keep a supplier that has no partner warehouse.
                                                        EmptySupplierFields(eventData, row);
                                                        App.ShowErrorText(L.FirstSupplierDoesntHavePartnerWarehouse);
                                                    }
                                                }
                                                else
                                                {
                                                    EmptySupplierFields(eventData, row);
                                                    App.ShowErrorText(L.FirstSupplierDoesntHaveLinkedCustomer);
                                                }
                                                break;
                                            }
                                            // Closing CardCode not-null condition, added whether
                                            // or not a supplier condition came before it.
                                            SAPbouiCOM.Condition cond2 = cons.Add();
                                            cond2.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.BusinessPartners.CardCodeSBOColumn);
                                            cond2.Operation = BoConditionOperation.co_NOT_NULL;
                                            cfl.SetConditions(cons);
                                        }
                                        // The operation code is looked up as an item; its lead
                                        // time fills the lead-time cell and the row.
                                        BxPPSDataSet.ItemsRow item = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, prodOpRow.OperationCode);
                                        if (item != null)
                                        {
                                            int leadTime = item.LeadTimeSBO;
                                            SetValueInt(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.LeadTimeTransColumn, leadTime);
                                            row.LeadTimeTrans = leadTime;
                                        }
                                        break;
                                    }
                                }
                                // The product code is stored after the lookups, so if one of them
                                // throws, the row keeps the old code and the next validation of
                                // the cell still sees a change.
                                row.ProductCodeTrans = newVal;
                                BxPPSDataSet.ItemsRow itemsRow = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, newVal);
                                if (itemsRow != null)
                                {
                                    SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.ProductNameTransColumn, itemsRow.ItemNameSBO);
                                    row.ProductNameTrans = itemsRow.ItemNameSBO;
                                }
                            }
                            finally
                            {
                                SetOnlyNonEmptyValuesWithSetValue = false;
                                ContainerForm.UnFreeze();
                            }
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToProduceTransColumn))
                    {
                        // Lowering the quantity to produce pulls the order quantity down to it,
                        // which in turn pulls the delivery quantity down; a zero quantity counts
                        // as unset and is filled. Example: order 0, produce 10 gives order 10 and
                        // deliver 10. Then produce 6 with order 10 and deliver 8 sets both to 6.
                        // Raising produce to 12 leaves them.
                        decimal newVal = GetValueDecimal(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToProduceTransColumn, eventData.Row);
                        if (newVal != row.QuantityToProduceTrans)
                        {
                            try
                            {
                                ContainerForm.Freeze();
                                SetOnlyNonEmptyValuesWithSetValue = true;
                                if (row.QuantityToOrderTrans == decimal.Zero || newVal < row.QuantityToOrderTrans)
                                {
                                    SetValueDecimal(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToOrderTransColumn, newVal);
                                    row.QuantityToOrderTrans = newVal;
                                    if (row.QuantityToDeliverTrans == decimal.Zero || newVal < row.QuantityToDeliverTrans)
                                    {
                                        SetValueDecimal(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToDeliverTransColumn, newVal);
                                        row.QuantityToDeliverTrans = newVal;
                                    }
                                }
                                // The produce quantity is stored even when no cascade applies, so
                                // the next comparison uses it.
                                row.QuantityToProduceTrans = newVal;
                            }
                            finally
                            {
                                SetOnlyNonEmptyValuesWithSetValue = false;
                                ContainerForm.UnFreeze();
                            }
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToOrderTransColumn))
                    {
                        decimal newVal = GetValueDecimal(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToOrderTransColumn, eventData.Row);
                        if (newVal != row.QuantityToOrderTrans)
                        {
                            // The limit is the produce quantity in the grid cell; e.g. with
                            // produce 10, an order of 12 is refused and 8 is accepted.
                            decimal toProduceVal = GetValueDecimal(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToProduceTransColumn, eventData.Row);
                            // An order quantity above the quantity to produce is refused; neither
                            // quantity to deliver nor the backing row takes it.
                            if (newVal > toProduceVal)
                            {
                                App.ShowErrorText(L.PrdQtyCantBeLessThanOrdQty);
                                bubbleEvent.Value = false;
                                return;
                            }
                            // Same cascade as for the produce quantity: a zero delivery quantity,
                            // or one above the new order quantity, is set to it. For example,
                            // lowering the order from 10 to 4 with delivery 8 makes delivery 4.
                            if (row.QuantityToDeliverTrans == decimal.Zero || newVal < row.QuantityToDeliverTrans)
                            {
                                try
                                {
                                    ContainerForm.Freeze();
                                    SetOnlyNonEmptyValuesWithSetValue = true;
                                    SetValueDecimal(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToDeliverTransColumn, newVal);
                                    row.QuantityToDeliverTrans = newVal;
                                }
                                finally
                                {
                                    SetOnlyNonEmptyValuesWithSetValue = false;
                                    ContainerForm.UnFreeze();
                                }
                            }
                            row.QuantityToOrderTrans = newVal;
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToDeliverTransColumn))
                    {
                        decimal newVal = GetValueDecimal(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToDeliverTransColumn, eventData.Row);
                        if (newVal != row.QuantityToDeliverTrans)
                        {
                            // The limit is the order quantity in the grid cell; e.g. with order 6,
                            // a delivery of 7 is refused and 6 is accepted.
                            decimal toOrderVal = GetValueDecimal(BxPPSDataSet.Me.OutsourcingProductionCreation.QuantityToOrderTransColumn, eventData.Row);
                            // A delivery quantity above the quantity to order is refused; the
                            // backing row does not take it.
                            if (newVal > toOrderVal)
                            {
                                App.ShowErrorText(L.OrdQtyCantBeLessThanDelQty);
                                bubbleEvent.Value = false;
                                return;
                            }
                            row.QuantityToDeliverTrans = newVal;
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.LeadTimeTransColumn))
                    {
                        // A changed lead time resets the purchase order due date to the current
                        // date plus that many days, e.g. 5 gives today + 5, replacing any date
                        // entered before.
                        int newVal = GetValueInt(BxPPSDataSet.Me.OutsourcingProductionCreation.LeadTimeTransColumn, eventData.Row);
                        if (newVal != row.LeadTimeTrans)
                        {
                            DateTime newDate = App.GetDateTimeNow().AddDays(newVal);
                            try
                            {
                                ContainerForm.Freeze();
                                SetOnlyNonEmptyValuesWithSetValue = true;
                                SetValueDate(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDueDateTransColumn, newDate);
                                row.PurchaseOrderDueDateTrans = newDate;
                            }
                            finally
                            {
                                SetOnlyNonEmptyValuesWithSetValue = false;
                                ContainerForm.UnFreeze();
                            }
                            // The lead time is stored after the due date so the row's two values
                            // change together.
                            row.LeadTimeTrans = newVal;
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDueDateTransColumn))
                    {
                        // A new due date is accepted only when it is later than the date the
                        // backing row holds; an equal date never gets here. Example: with today +
                        // 5 stored, today + 7 is accepted and today + 3 is refused with an error.
                        DateTime newVal = GetValueDate(BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDueDateTransColumn, eventData.Row);
                        if (newVal != row.PurchaseOrderDueDateTrans)
                        {
                            int leadTime = GetValueInt(BxPPSDataSet.Me.OutsourcingProductionCreation.LeadTimeTransColumn, eventData.Row);
                            if (row.PurchaseOrderDueDateTrans < newVal)
                            {
                                try
                                {
                                    ContainerForm.Freeze();
                                    SetOnlyNonEmptyValuesWithSetValue = true;
                                    SetValueDate(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDueDateTransColumn, newVal);
                                    row.PurchaseOrderDueDateTrans = newVal;
                                }
                                finally
                                {
                                    SetOnlyNonEmptyValuesWithSetValue = false;
                                    ContainerForm.UnFreeze();
                                }
                                row.PurchaseOrderDueDateTrans = newVal;
                            }
                            else
                            {
                                App.ShowErrorText(L.PurchaseOrderDueDateCantBeEarlierThanToda);
                                bubbleEvent.Value = false;
                            }
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.OperationCodeTransColumn))
                    {
                        // A changed operation is looked up as an item to fill the operation name
                        // and lead time. The due date is moved out to today plus that lead time
                        // only when the stored date is earlier. Example: stored today with lead
                        // time 4 gives today + 4; a stored today + 10 is kept.
                        string newVal = GetValueString(BxPPSDataSet.Me.OutsourcingProductionCreation.OperationCodeTransColumn, eventData.Row);
                        if (newVal != row.OperationCodeTrans)
                        {
                            // The code is stored before the lookup, so an unknown operation code
                            // is kept on the row without a name or lead time.
                            row.OperationCodeTrans = newVal;
                            BxPPSDataSet.ItemsRow operationItemsRow = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, newVal);
                            if (operationItemsRow != null)
                            {
                                int leadTime = operationItemsRow.LeadTimeSBO;
                                try
                                {
                                    ContainerForm.Freeze();
                                    SetOnlyNonEmptyValuesWithSetValue = true;
                                    SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.OperationNameTransColumn, operationItemsRow.ItemNameSBO);
                                    row.OperationNameTrans = operationItemsRow.ItemNameSBO;
                                    SetValueInt(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.LeadTimeTransColumn, leadTime);
                                    row.LeadTimeTrans = leadTime;
                                    DateTime rowPurchDueDate = row.PurchaseOrderDueDateTrans;
                                    DateTime newPurchaseOrderDueDateByLeadTimeTrans = App.GetDateTimeNow().AddDays(leadTime);
                                    if (rowPurchDueDate < newPurchaseOrderDueDateByLeadTimeTrans)
                                    {
                                        SetValueDate(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.PurchaseOrderDueDateTransColumn, newPurchaseOrderDueDateByLeadTimeTrans);
                                        row.PurchaseOrderDueDateTrans = newPurchaseOrderDueDateByLeadTimeTrans;
                                    }
                                }
                                finally
                                {
                                    SetOnlyNonEmptyValuesWithSetValue = false;
                                    ContainerForm.UnFreeze();
                                }
                            }
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.SourceWHCodeTransColumn))
                    {
                        // A changed source warehouse fills its name, then narrows the material
                        // chooser to outsourced-operation items with stock in this warehouse. The
                        // material branch later checks stock in the same warehouse from the row.
                        string newVal = GetValueString(BxPPSDataSet.Me.OutsourcingProductionCreation.SourceWHCodeTransColumn, eventData.Row);
                        if (newVal != row.SourceWHCodeTrans)
                        {
                            row.SourceWHCodeTrans = newVal;
                            string clauseWharehouseCodeSBOEqWarehouseCode = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.Warehouses.WarehouseCodeSBOColumn, newVal);
                            // Looks the warehouse up by code; no match leaves the name cell and
                            // the row's name as they were.
                            BxPPSDataSet.WarehousesDataTable table = App.BLLModulesManager.GetBLLModule().WarehousesQuery(App.DBConnectionParams, clauseWharehouseCodeSBOEqWarehouseCode, null);
                            if (table.Count > 0)
                            {
                                string whsName = table[0].WarehouseNameSBO;
                                try
                                {
                                    ContainerForm.Freeze();
                                    SetOnlyNonEmptyValuesWithSetValue = true;
                                    SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SourceWHNameTransColumn, whsName);
                                }
                                finally
                                {
                                    SetOnlyNonEmptyValuesWithSetValue = false;
                                    ContainerForm.UnFreeze();
                                }
                                row.SourceWHNameTrans = whsName;
                            }
                            // First all items used by outsourced tree operations, then only those
                            // with stock in the new warehouse.
                            List<string> prodOpsProducedItemCodesList = App.BLLModulesManager.GetBLLModule().ItemsForOutsourcedProductionTreeOperations(App.DBConnectionParams);
                            prodOpsProducedItemCodesList = App.BLLModulesManager.GetBLLModule().ItemWarehouseInfosGetWithStockByWarehouseCodeAndItemCodes(App.DBConnectionParams, newVal, prodOpsProducedItemCodesList);
                            ChooseFromList cfl = ContainerForm.SBOFormChooseFromLists.Item(Column(BxPPSDataSet.Me.OutsourcingProductionCreation.MaterialCodeTransColumn).CFL.ID);
                            {
                                Conditions cons = cfl.GetConditions();
                                cons.LoadFromXML("<?xml version=\"1.0\" encoding=\"UTF-16\"?><conditions> </conditions>");
                                // Example: items I1 and I2 with stock give ItemCode = I1 OR
                                // ItemCode = I2, bracketed and joined with the not-null condition
                                // below.
                                foreach (string itemCode in prodOpsProducedItemCodesList)
                                {
                                    SAPbouiCOM.Condition cond = cons.Add();
                                    cond.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn);
                                    cond.Operation = BoConditionOperation.co_EQUAL;
                                    cond.CondVal = itemCode;
                                    cond.Relationship = BoConditionRelationship.cr_OR;
                                }
                                // As with the product chooser, the bracketed OR chain is AND'ed
                                // with the not-null condition, the only one when no item qualifies.
                                if (cons.Count > 0)
                                {
                                    cons.Item(0).BracketOpenNum = 1;
                                    cons.Item(cons.Count - 1).BracketCloseNum = 1;
                                    cons.Item(cons.Count - 1).Relationship = BoConditionRelationship.cr_AND;
                                }
                                SAPbouiCOM.Condition cond2 = cons.Add();
                                cond2.Alias = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.Items.ItemCodeSBOColumn);
                                cond2.Operation = BoConditionOperation.co_NOT_NULL;
                                cfl.SetConditions(cons);
                            }
                        }
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierCodeTransColumn))
                    {
                        // A supplier picked by hand is kept only if it has a linked customer and a
                        // partner warehouse, the first of which fills the supplier warehouse
                        // cells. Otherwise the supplier cells are cleared, with an error message
                        // unless no partner record was found.
                        string newVal = GetValueString(BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierCodeTransColumn, eventData.Row);
                        if (newVal != row.SupplierCodeTrans)
                        {
                            try
                            {
                                ContainerForm.Freeze();
                                SetOnlyNonEmptyValuesWithSetValue = true;
                                BxPPSDataSet.BusinessPartnersRow bp = App.BLLModulesManager.GetBLLModule().BusinessPartnerGet(App.DBConnectionParams, newVal);
                                if (bp != null)
                                {
                                    if (!BxCoreUtility.IsEmpty(bp.LinkedCustomer))
                                    {
                                        BxPPSDataSet.WarehousesDataTable wTable = App.BLLModulesManager.GetBLLModule().WarehousesQueryByOutsourcingPartnerCode(App.DBConnectionParams, bp.CardCodeSBO);
                                        if (wTable.Count > 0)
                                        {
                                            // The cell is rewritten with the card code from the
                                            // partner record, and the same code is stored on the
                                            // row.
                                            SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierCodeTransColumn, bp.CardCodeSBO);
                                            row.SupplierCodeTrans = bp.CardCodeSBO;
                                            SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierNameTransColumn, bp.CardNameSBO);
                                            row.SupplierNameTrans = bp.CardNameSBO;
                                            BxPPSDataSet.WarehousesRow whRow = wTable[0];
                                            string wCode = whRow.WarehouseCodeSBO;
                                            string wName = whRow.WarehouseNameSBO;
                                            SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierWHCodeTransColumn, wCode);
                                            row.SupplierWHCodeTrans = wCode;
                                            SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierWHNameTransColumn, wName);
                                            row.SupplierWHNameTrans = wName;
                                        }
                                        else
                                        {
                                            EmptySupplierFields(eventData, row);
                                            App.ShowErrorText(L.FirstSupplierDoesntHavePartnerWarehouse);
                                        }
                                    }
                                    else
                                    {
                                        EmptySupplierFields(eventData, row);
                                        App.ShowErrorText(L.FirstSupplierDoesntHaveLinkedCustomer);
                                    }

                                }
                                else
                                {
                                    // No partner record for the entered code: the supplier cells
                                    // are cleared without a message.
                                    EmptySupplierFields(eventData, row);
                                }
                            }
                            finally
                            {
                                SetOnlyNonEmptyValuesWithSetValue = false;
                                ContainerForm.UnFreeze();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Sets the supplier code, name, warehouse code and warehouse name on the backing row
            /// to empty strings and passes empty strings for the matching grid cells. Each caller
            /// here invokes it inside its own frozen block with the value flag set.
            /// </summary>
            private void EmptySupplierFields(BxLib.BxItemEvent eventData, BxPPSDataSets.BxPPSDataSet.OutsourcingProductionCreationRow currentRow)
            {
                SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierCodeTransColumn, "");
                currentRow.SupplierCodeTrans = "";
                SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierNameTransColumn, "");
                currentRow.SupplierNameTrans = "";
                SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierWHCodeTransColumn, "");
                currentRow.SupplierWHCodeTrans = "";
                SetValueString(eventData.Row, BxPPSDataSet.Me.OutsourcingProductionCreation.SupplierWHNameTransColumn, "");
                currentRow.SupplierWHNameTrans = "";
            }

            /// <summary>
            /// Acts only after a press has taken effect, so the value read is the checkbox state
            /// the press produced. The production order number column stays editable only while the
            /// pressed row's create flag is clear.
            /// </summary>
            public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                if (eventData.BeforeAction)
                {
                }
                else
                {
                    if (eventData.Row < 0)
                    {
                        return;
                    }
                    else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.DoCreateProductionOrderTransColumn))
                    {
                        // Editability is set on the column object, not on the pressed cell.
                        BxGridColumn prodOrderDocNumCol = Column(BxPPSDataSet.Me.OutsourcingProductionCreation.ProductionOrderDocNumTransColumn);
                        bool val = GetValueBool(BxPPSDataSet.Me.OutsourcingProductionCreation.DoCreateProductionOrderTransColumn, eventData.Row);
                        prodOrderDocNumCol.Editable = !val;
                    }
                }
            }

            /// <summary>
            /// Refuses key presses on the create-production-order column before they act. Keyboard
            /// input therefore does not change the checkbox without the press handler that adjusts
            /// the number column.
            /// </summary>
            public override void ItemEvent_KeyDown(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
            {
                if (eventData.BeforeAction)
                {
                    if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.OutsourcingProductionCreation.DoCreateProductionOrderTransColumn))
                    {
                        bubbleEvent.Value = false;
                    }
                }
            }
        }

    }
}
