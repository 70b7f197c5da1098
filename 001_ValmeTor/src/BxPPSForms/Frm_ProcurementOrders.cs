/*
 * Shows, in a read-only grid, the production orders, purchase orders, purchase quotations and
 * purchase requests that reference one top order (a sales or production order), and lets the user
 * open production order allocation management for the production orders listed. The constructor
 * packs the top-order identity into an object array, which PreInitialize unpacks into fields
 * before InitializeComponent uses the top-order type to pick the document-number field. After
 * loading, LoadProcurementOrders queries the references and, when any are found, replaces them
 * with every reference of the same MRP scenario. The nested grid then converts stored line
 * numbers, adjusts grouped quantities and writes the rows in passes by document kind. The Manage
 * button reads the filled grid back to collect production order numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BxLib;
using BxLibCore;

using SAPbouiCOM;

using System.Windows.Forms;
using System.Data;

using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;

using BxExtensionModules;

using BxPPSBOImplementations;
using BxPPSDALModules;
using BxPPSLocalization;

using ValmeTor.Managers;
using ValmeTor.UISupport;
using SAPbobsCOM;

namespace ValmeTor.BxPPSForms
{
    ///<summary>
    ///作成仕掛け品伝票, either SOLReferences or Info about 1 specific Production Order
    ///</summary>    
    public class Frm_ProcurementOrders :BxMTOFormDA
    {
        /// <summary>
        /// Nested grid that holds every reference row; it is created in InitializeComponent and
        /// filled by LoadProcurementOrders.
        /// </summary>
        protected Grd_SOLReferences myGrid;
        protected BxLabeledItem myTopOrderDocNumItem;
        protected BxLabeledItem myTopOrderLineItem;
        /// <summary>
        /// Item UIDs of the form; UID_TopOrderStatus is reused as the ID of an unbound grid column,
        /// and UID_ManageButton is matched in ItemEvent_ItemPressed.
        /// </summary>
        public const string UID_TopOrderDocNumber = "SODcNm";
        public const string UID_TopOrderLine = "SOLine";
        public const string UID_Grid = "ORCMGrid";
        public const string UID_TopOrderStatus = "TODcSt";
        public const string UID_ManageButton = "BtnMNG";

        /// <summary>
        /// Top-order identity taken from the constructor; LoadProcurementOrders may overwrite the
        /// type, DocEntry, document number and line number with values read from the first
        /// reference row found.
        /// </summary>
        protected BxPPSDataSet.VVOrderTypeEnum myTopOrderType;
        protected int myTopOrderDocEntry;
        protected int myTopOrderDocNumber;
        protected int myTopOrderLineNumber;
        protected int myTopOrderLineVisual;
        protected int myTopOrderCustomCode;

        /// <summary>
        /// The five values after the size arguments reach PreInitialize as one object array, in
        /// this exact order.
        /// </summary>
        public Frm_ProcurementOrders(BxApplication app, BxPPSDataSet.VVOrderTypeEnum topOrderType, int topOrderDocEntry, 
            int topOrderDocNumber, int topOrderLineNumber, int topOrderLineVisual)
            : base(app, BxFormBorderStyle.bx_FIXED, "BXMTOPOR", L.MTOProcurementOrders, 600, 350, 2, null, new object[] { topOrderType, 
                topOrderDocEntry, topOrderDocNumber, topOrderLineNumber, topOrderLineVisual })
        {
        }

        /// <summary>
        /// Indices 0 to 4 must match the order of the array built in the constructor; a different
        /// order makes the casts throw or assign the wrong fields.
        /// </summary>
        protected override void PreInitialize(object instanceParam)
        {
            base.PreInitialize(instanceParam);
            // The base call runs first, and the fields are set here because InitializeComponent
            // reads myTopOrderType.
            object[] instanceParams = (object[])instanceParam;
            myTopOrderType = (BxPPSDataSet.VVOrderTypeEnum)instanceParams[0];
            myTopOrderDocEntry = (int)instanceParams[1];
            myTopOrderDocNumber = (int)instanceParams[2];
            myTopOrderLineNumber = (int)instanceParams[3];
            myTopOrderLineVisual = (int)instanceParams[4];
        }

        /// <summary>
        /// Only Sales and Production top orders get a document-number field; any other type throws
        /// before any other item is added.
        /// </summary>
        public override void InitializeComponent()
        {
            BxItemBox itembox = new BxItemBox(App, this, new BxLayoutConditions(1, true, 5, false));
            switch (myTopOrderType)
            {
                case BxPPSDataSet.VVOrderTypeEnum.Sales:
                    myTopOrderDocNumItem = AddSalesOrderDocNumLabeledItem(itembox, L.TopOrder,
                        UID_TopOrderDocNumber, false);
                    break;
                case BxPPSDataSet.VVOrderTypeEnum.Production:
                    myTopOrderDocNumItem = AddProdOrderDocNumLabeledItem(itembox, L.TopOrder,
                        UID_TopOrderDocNumber, false);
                    break;
                default: throw new Exception(L.OnlySalesAndProductionOrderTypeAllowed);
            }
            myTopOrderDocNumItem.Enable = false;
            itembox = new BxItemBox(App, this, new BxLayoutConditions(1, false, 5, true));
            myTopOrderLineItem = itembox.AddLabeledEditText(L.TopOrderLine, UID_TopOrderLine, 0, 0,
                UID_TopOrderLine, null, BxLib.BxDataType.dt_SHORT_TEXT, 11);
            myTopOrderLineItem.Enable = false;

            //Add the Grid
            myGrid = new Grd_SOLReferences(App, myTopOrderType, this, new BxLayoutConditions(2, true, 5, false), 16);

            //buttons OK and Cancel
            AddOKButton(); AddCancelButton();
            AddButton(L.Manage, UID_ManageButton);
            base.InitializeComponent();
        }

        /// <summary>
        /// The column mappings are computed here, before AfterLoadCompleted calls FillGrid, so
        /// CopyFromDataRow can map dataset columns to grid columns.
        /// </summary>
        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            myGrid.MapColumns();
        }

        /// <summary>
        /// The grid is loaded before the header fields are set, so the document number shown is the
        /// one LoadProcurementOrders may have taken from the data, while the line shown is still
        /// the visual line passed in. A line value of zero or less hides the line field.
        /// </summary>
        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();
            LoadProcurementOrders();
            myTopOrderDocNumItem.ValueAsInt = myTopOrderDocNumber;
            myTopOrderLineItem.ValueAsInt = myTopOrderLineVisual;
            if (myTopOrderLineVisual <= 0) myTopOrderLineItem.Visible = false;
            FormMode = BxFormMode.fm_OK_MODE;
        }

        /// <summary>
        /// Acts only after the press has been processed (BeforeAction false), and only for the
        /// Manage button.
        /// </summary>
        public override void ItemEvent_ItemPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_ItemPressed(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == Frm_ProcurementOrders.UID_ManageButton)
                {
                    OnManageButtonPressed();
                }
            }
        }

        /// <summary>
        /// Builds a distinct list of non-empty values from the grid's production order number
        /// column; the Contains check skips repeats, so an order referenced by three rows is added
        /// once.
        /// </summary>
        public void OnManageButtonPressed()
        {
            List<int> prodDocEntries = new List<int>();
            SBODataTableDA tableDA = myGrid.GetDataTableData();
            for (int i = 0; i < tableDA.Rows.Length; i++)
            {
                int prodOrderN = tableDA.GetValueInt(i, BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.
                    ProductionOrderDocNumberColumn);
                if (!BxCoreUtility.IsEmpty(prodOrderN))
                {
                    if (!prodDocEntries.Contains(prodOrderN)) prodDocEntries.Add(prodOrderN);
                }
            }
            //if in this form is open only one prod order (f.e. in case of ProdOrder as the Top Order) teke it too
            if (myTopOrderType == BxPPSDataSet.VVOrderTypeEnum.Production && !prodDocEntries.Contains(myTopOrderDocNumber))
                prodDocEntries.Add(myTopOrderDocNumber);
            // The first list passed is empty; the collected numbers go in the second argument.
            App.ServiceManager.UIFactory.NewFrm_ProductionOrderAllocationManagement(new List<int>(), prodDocEntries);
        }

        /// <summary>
        /// Queries first with the third argument true and, if that returns nothing, again with it
        /// false. When any row is found, the first row decides the top-order fields, and the table
        /// is replaced by all references of that row's MTO scenario, so the grid can list more than
        /// the top order's own references. If both queries are empty, the empty table still goes to
        /// FillGrid, which clears the grid.
        /// </summary>
        protected virtual void LoadProcurementOrders()
        {
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table = 
                App.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder(App.DBConnectionParams,
                myTopOrderType, true, false, myTopOrderDocEntry, myTopOrderLineNumber);
            if (table.Rows.Count == 0)
                table = App.BusinessTransactions.SOLReferences_QueryForSalesOrProdOrPurchOrder(App.DBConnectionParams,
                    myTopOrderType, false, false, myTopOrderDocEntry, myTopOrderLineNumber);

            if (table.Rows.Count > 0)
            {
                BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row = table.Rows[0] as BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow;
                // The top DocEntry comes from whichever of the sales order, sales quotation or
                // production order DocEntry columns GetTopOrderDocEntry selects for the row's
                // type.
                myTopOrderDocEntry = BoSOLReferencesImpl.GetTopOrderDocEntry(row.TopOrderType, row.TopSalesOrderDocEntry,
                    row.TopSalesQuotationDocEntry, row.TopProductionOrderDocEntry);
                myTopOrderDocNumber = row.TopOrderDocNumber;
                myTopOrderLineNumber = row.TopOrderDocLine;
                myTopOrderType = row.TopOrderType;
                table = App.BusinessTransactions.SOLReferences_QueryByMRPScenario(App.DBConnectionParams, row.MTOScenario);
            }
            myGrid.FillGrid(table, true);
        }

        /// <summary>
        /// Grid whose columns are all read-only; the purchase quotation and purchase request
        /// columns exist only from sbov8 and sbov9, matching the same version checks in FillGrid
        /// and SetEmptyStringInSomeCells.
        /// </summary>
        protected class Grd_SOLReferences : BxMTOGridDA
        {
            /// <summary>
            /// Unbound column not in the dataset; FillGrid writes its value by hand for production
            /// order, purchase order, quotation and request rows.
            /// </summary>
            public string COLID_CompletedQty = "BXCPQTY";
            protected BxGridColumn myOrderTypeColumn;
            protected BxGridColumn myStatusColumn;

            /// <summary>
            /// Passed in by the form at construction and not refreshed when LoadProcurementOrders
            /// changes the form's own type field.
            /// </summary>
            protected BxPPSDataSet.VVOrderTypeEnum myTopOrderType; 

            public Grd_SOLReferences(BxApplication app, BxPPSDataSet.VVOrderTypeEnum topOrderType, BxFormUI parent, BxLayoutConditions layout, int rows)
                : base(app, parent, layout, Frm_ProcurementOrders.UID_Grid, rows, false, null)
            {
                myTopOrderType = topOrderType;
            }

            public override void InitializeComponent()
            {
                AddColumnForDataColumnSalesOrderDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopSalesOrderDocNumberTransColumn).Editable = false;
                AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopProductionOrderDocNumberTransColumn,
                    BxMTOProdOrderDocNumFilter.tp_AllOpen).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderDocLineColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderCustomCodeTransColumn).Editable = false; //CUSTOMCODE
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ItemCodeColumn, BoLinkedObject.lf_Items).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ItemNameColumn).Editable = false;

                myOrderTypeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.OrderTypeColumn);
                myOrderTypeColumn.Editable = false;
                myOrderTypeColumn.ValidValues = BxPPSDataSet.VVMTOOrderType.Me;
                AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProductionOrderDocNumberColumn,
                    BxMTOProdOrderDocNumFilter.tp_AllOpen).Editable = false;
                AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderDocNumberColumn,
                    BxMTOProdOrderDocNumFilter.tp_AllOpen).Editable = false;
                AddColumnForDataColumnPurchOrderDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocNumberColumn, false).Editable = false;
                if (App.DBConnectionParams.SBOVersion >= BoSBOVersion.sbov8)
                    AddColumnForDataColumnPurchQuotationDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseQuotationDocNumberColumn, false).Editable = false;
                if (App.DBConnectionParams.SBOVersion >= BoSBOVersion.sbov9)
                    AddColumnForDataColumnPurchRequestDocNum(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseRequestDocNumberColumn, false).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocLineColumn, 0, true, null, null).Editable = false;
                if (App.DBConnectionParams.SBOVersion >= BoSBOVersion.sbov8)
                    AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseQuotationDocLineColumn, 0, true, null, null).Editable = false;
                if (App.DBConnectionParams.SBOVersion >= BoSBOVersion.sbov9)
                    AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseRequestDocLineColumn, 0, true, null, null).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderLineDueDateColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ScheduledDateColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopOrderLineQuantityColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.QuantityColumn).Editable = false;
                AddColumn(L.CompletedQuantity, COLID_CompletedQty, BoGridColumnType.gct_EditText, BoFieldsType.ft_Float, 18, 0).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.UoMColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProjectColumn, BoLinkedObject.lf_ProjectCodes).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProjectNameTransColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderRecomColumn, 0, true, null, null).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.RecommendationDocEntryColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.VendorCodeColumn, BoLinkedObject.lf_BusinessPartner).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.VendorNameColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ReleaseDateColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.WarehouseColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.BeginDateColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.BeginTimeColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ScheduledTimeColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.IsGroupedColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.BackupRecommendationDocEntryColumn, 0, true, null, null).Editable = false;
                myStatusColumn = AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.StatusColumn);
                myStatusColumn.Editable = false;
                AddColumn(L.TopOrder + " " + L.Status, Frm_ProcurementOrders.UID_TopOrderStatus, BoGridColumnType.gct_EditText, BoFieldsType.ft_Text,
                    30, BoLinkedObject.lf_None).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.UserColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.UpdatingDateColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.CustomerRefNoColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.DocCustomerRefNoTransColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.MTOScenarioColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.CustomCodeTransColumn).Editable = false;
                AddColumnForDataColumn(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentCustomCodeTransColumn).Editable = false;

                myOrderTypeColumn.ComboDisplayDescription = true;
                myStatusColumn.ComboDisplayDescription = true;
                base.InitializeComponent();
            }

            /// <summary>
            /// After the base copy, the OrderType cell is overwritten with the string form of
            /// MTOOrderTypeTrans, so the grid shows that value rather than whatever the base copied
            /// into the column.
            /// </summary>
            protected override void CopyFromDataRow(DataRow row, int rowNumber, SBODataTableDA dt, bool setDefaultIfDBNull)
            {
                BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow TopOrderRow = (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow)row;
                base.CopyFromDataRow(row, rowNumber, dt, setDefaultIfDBNull);
                //Specific for this grid - automatic store the OrderType
                dt.SetValueString(rowNumber, BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.OrderTypeColumn,
                    BxPPSDataSet.VVMTOOrderType.ToString(TopOrderRow.MTOOrderTypeTrans));
            }

            /// <summary>
            /// Sizes the grid to the table's row count, then writes rows in five passes: production
            /// orders without a purchase order, purchase orders, purchase quotations (sbov8+),
            /// purchase requests (sbov9+), and rows with none of these. Each pass writes at the
            /// shared rowNumber and advances it. With doFreeze the form is frozen, and the finally
            /// block unfreezes it even when a pass throws.
            /// </summary>
            public virtual void FillGrid(BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable table, bool doFreeze)
            {
                try
                {
                    if (doFreeze) ContainerForm.Freeze();

                    InitRows(table.Count);
                    SBODataTableDA tableDA = GetDataTableData();

                    int rowNumber = 0;
                    BxDictionary<string, int> poLinesReferences = new BxDictionary<string, int>();
                    BxDictionary<string, int> pqLinesReferences = new BxDictionary<string, int>();
                    BxDictionary<string, int> prLinesReferences = new BxDictionary<string, int>();
                    // Recommendations for the whole table are fetched once, before the loop, and
                    // looked up per row by DocEntry.
                    BxPPSDataSet.OrderRecommendationDataTable recomTable =
                        App.BusinessTransactions.OrderRecommendations_QueryForTopOrderReferences(App.DBConnectionParams, table);
                    foreach (var row in table)
                    {
                        //fix the SO/PO/PR Line numbers
                        switch (row.TopOrderType)
                        {
                            // Only the Trans document-number column that matches the top-order
                            // type is filled; the other stays zero and is blanked later by
                            // SetEmptyStringInSomeCells. Any other type throws, and the finally
                            // block still unfreezes the form.
                            case BxPPSDataSet.VVOrderTypeEnum.Sales:
                                row.TopSalesOrderDocNumberTrans = row.TopOrderDocNumber;
                                row.TopOrderDocLine = App.BusinessTransactions.SalesOrderLines_GetGridRowNumberFromLineNumber(
                                    App.DBConnectionParams, row.TopSalesOrderDocEntry, row.TopOrderDocLine);
                                break;
                            case BxPPSDataSet.VVOrderTypeEnum.Production:
                                row.TopProductionOrderDocNumberTrans = row.TopOrderDocNumber;
                                row.TopOrderDocLine = App.BusinessTransactions.ProductionOrderLines_GetGridRowNumberFromLineNumber(
                                    App.DBConnectionParams, row.TopProductionOrderDocEntry, row.TopOrderDocLine);
                                break;
                            default: throw new Exception(L.OnlySalesAndProductionOrderTypeAllowed);
                        }
                        // A negative line means no purchase order line, so no conversion is done.
                        if (row.PurchaseOrderDocLine >= 0)
                        {
                            // The original line number is saved under the row Code before it is
                            // replaced with a grid row number, because the purchase order pass
                            // needs the original to look up the document line.
                            poLinesReferences.Add(row.Code, row.PurchaseOrderDocLine);
                            row.PurchaseOrderDocLine = App.BusinessTransactions.PurchaseOrderLines_GetGridRowNumberFromLineNumber(
                                App.DBConnectionParams, row.PurchaseOrderDocEntry, row.PurchaseOrderDocLine);
                        }
                        if (App.DBConnectionParams.SBOVersion >= BoSBOVersion.sbov8 && row.PurchaseQuotationDocLine >= 0)
                        {
                            // Same saving of the original quotation line number as for purchase
                            // orders, done only from sbov8.
                            pqLinesReferences.Add(row.Code, row.PurchaseQuotationDocLine);
                            row.PurchaseQuotationDocLine = App.BusinessTransactions.PurchaseQuotationLines_GetGridRowNumberFromLineNumber(
                                App.DBConnectionParams, row.PurchaseQuotationDocEntry, row.PurchaseQuotationDocLine);
                        }
                        if (App.DBConnectionParams.SBOVersion >= BoSBOVersion.sbov9 && row.PurchaseRequestDocLine >= 0)
                        {
                            // Same saving of the original request line number, done only from
                            // sbov9.
                            prLinesReferences.Add(row.Code, row.PurchaseRequestDocLine);
                            row.PurchaseRequestDocLine = App.BusinessTransactions.PurchaseRequestLines_GetGridRowNumberFromLineNumber(
                                App.DBConnectionParams, row.PurchaseRequestDocEntry, row.PurchaseRequestDocLine);
                        }
                        // For a grouped row whose recommendation quantity equals the row quantity,
                        // the quantities of the other rows sharing that recommendation are
                        // subtracted. Example: recommendation quantity 10, this row 10, another
                        // row with the same recommendation 4, so this row becomes 6.
                        if (row.IsGrouped)
                        {
                            BxPPSDataSet.OrderRecommendationRow recomRow = recomTable.FindByDocEntrySBO(row.RecommendationDocEntry);
                            if (recomRow != null && recomRow.QuantitySBO == row.Quantity)
                            {//last row with that Recommendation - fix the quantity
                                foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow rri in table)
                                {
                                    if (rri.RecommendationDocEntry == row.RecommendationDocEntry && row.Code != rri.Code)
                                        row.Quantity -= rri.Quantity;
                                }
                            }
                        }
                    }
                    // Rows that carry a purchase order are left for the next pass, so a production
                    // order row is written here only when no purchase order entry is set.
                    foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in table)
                    {
                        if (!row.IsProductionOrderDocEntryEmpty() && row.IsPurchaseOrderDocEntryEmpty())
                        {
                            CopyFromDataRow(row, rowNumber, tableDA, true);
                            BxPPSDataSet.ProductionOrdersRow prodRow = App.BusinessTransactions.ProductionOrder_GetByDocEntry(
                                App.DBConnectionParams, row.ProductionOrderDocEntry);
                            // Completed quantity and top status come from the production order
                            // itself, read by its DocEntry.
                            tableDA.SetValueDecimal(rowNumber, COLID_CompletedQty, prodRow.CompletedQuantitySBO);
                            tableDA.SetValueString(rowNumber, Frm_ProcurementOrders.UID_TopOrderStatus, BxPPSDataSet.VVProductionOrderStatus.Me.
                                DescriptionOf(BxPPSDataSet.VVProductionOrderStatus.ToString(prodRow.ProductionOrderStatusSBO)));
                            rowNumber += 1;
                        }
                    }
                    foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in table)
                    {
                        if (!row.IsPurchaseOrderDocEntryEmpty())
                        {
                            CopyFromDataRow(row, rowNumber, tableDA, true);                    
                            BxPPSDataSet.PurchaseOrdersRow poRow =
                                App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderGetByDocEntry(App.DBConnectionParams, row.PurchaseOrderDocEntry);
                            // The purchase order's NumAtCard replaces the customer reference cell
                            // only when it is non-empty.
                            if (!BxCoreUtility.IsEmpty(poRow.NumAtCardSBO))
                                tableDA.SetValueString(rowNumber, BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.DocCustomerRefNoTransColumn, poRow.NumAtCardSBO);
                            tableDA.SetValueString(rowNumber, Frm_ProcurementOrders.UID_TopOrderStatus, BxPPSDataSet.VVPurchaseOrderStatus.Me.
                                DescriptionOf(BxPPSDataSet.VVPurchaseOrderStatus.ToString(poRow.DocStatusSBO)));
                            // The line lookup uses the original line number saved in
                            // poLinesReferences, not the converted value now in the row.
                            if (!row.IsPurchaseOrderDocLineEmpty())
                            {
                                BxPPSDataSet.PurchaseOrders_LinesRow poLineRow = App.BusinessTransactions.PurchaseOrderLines_GetByDocEntryAndLineNumber(
                                    App.DBConnectionParams, row.PurchaseOrderDocEntry, poLinesReferences[row.Code]);
                                // Completed quantity is ordered minus open, for example 10 ordered
                                // with 3 open gives 7; when the line is not found, -0.1 is
                                // written.
                                tableDA.SetValueDecimal(rowNumber, COLID_CompletedQty, poLineRow == null?
                                    -0.1m : poLineRow.QuantitySBO - poLineRow.OpenQuantitySBO);
                            }
                            rowNumber += 1;
                        }
                    }
                    // Same steps as the purchase order pass, for quotations, run only from sbov8;
                    // no status is written for these rows.
                    if (App.DBConnectionParams.SBOVersion >= BoSBOVersion.sbov8)
                    {
                        foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in table)
                        {
                            if (!row.IsPurchaseQuotationDocEntryEmpty())
                            {
                                CopyFromDataRow(row, rowNumber, tableDA, true);
                                BxPPSDataSet.PurchaseQuotationsRow pqRow =
                                    App.BLLModulesManager.GetProdOrderBLLModule().PurchaseQuotationGetByDocEntry(
                                    App.DBConnectionParams, row.PurchaseQuotationDocEntry);
                                if (!BxCoreUtility.IsEmpty(pqRow.NumAtCardSBO))
                                    tableDA.SetValueString(rowNumber, BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.DocCustomerRefNoTransColumn, pqRow.NumAtCardSBO);
                                if (!row.IsPurchaseQuotationDocLineEmpty())
                                {
                                    BxPPSDataSet.PurchaseQuotations_LinesRow pqLineRow = App.BusinessTransactions.PurchaseQuotationLines_GetByDocEntryAndLineNumber(
                                        App.DBConnectionParams, row.PurchaseQuotationDocEntry, pqLinesReferences[row.Code]);
                                    tableDA.SetValueDecimal(rowNumber, COLID_CompletedQty, pqLineRow == null ? -0.1m
                                        : pqLineRow.QuantitySBO - pqLineRow.OpenQuantitySBO);
                                }
                                rowNumber += 1;
                            }
                        }
                    }
                    // Same steps again for purchase requests, run only from sbov9.
                    if (App.DBConnectionParams.SBOVersion >= BoSBOVersion.sbov9)
                    {
                        foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in table)
                        {
                            if (!row.IsPurchaseRequestDocEntryEmpty())
                            {
                                CopyFromDataRow(row, rowNumber, tableDA, true);
                                BxPPSDataSet.PurchaseRequestsRow prRow =
                                    App.BLLModulesManager.GetProdOrderBLLModule().PurchaseRequestGetByDocEntry(
                                    App.DBConnectionParams, row.PurchaseRequestDocEntry);
                                if (!BxCoreUtility.IsEmpty(prRow.NumAtCardSBO))
                                    tableDA.SetValueString(rowNumber, BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.DocCustomerRefNoTransColumn, prRow.NumAtCardSBO);
                                if (!row.IsPurchaseRequestDocLineEmpty())
                                {
                                    BxPPSDataSet.PurchaseRequests_LinesRow prLineRow = App.BusinessTransactions.PurchaseRequestLines_GetByDocEntryAndLineNumber(
                                        App.DBConnectionParams, row.PurchaseRequestDocEntry, prLinesReferences[row.Code]);
                                    tableDA.SetValueDecimal(rowNumber, COLID_CompletedQty, prLineRow == null ? -0.1m
                                        : prLineRow.QuantitySBO - prLineRow.OpenQuantitySBO);
                                }
                                rowNumber += 1;
                            }
                        }
                    }
                    // Last pass: rows referencing no production order, purchase order, quotation
                    // or request are copied with no extra values.
                    foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow row in table)
                    {
                        if (row.IsProductionOrderDocEntryEmpty() && row.IsPurchaseOrderDocEntryEmpty()
                            && row.IsPurchaseQuotationDocEntryEmpty() && row.IsPurchaseRequestDocEntryEmpty())
                        {
                            CopyFromDataRow(row, rowNumber, tableDA, true);
                            rowNumber += 1;
                        }
                    }

                    // The buffered table is written back to the grid only after all passes;
                    // SetEmptyStringInSomeCells then works on the grid values.
                    SetDataTableData(tableDA);
                    AutoResizeColumnsAndSetRowHeadersWidth();
                    SetEmptyStringInSomeCells();
                }
                finally
                {
                    if (doFreeze) ContainerForm.UnFreeze();
                }
            }

            /// <summary>
            /// For each grid row, a zero in a document-number column is replaced by an empty
            /// string, and for purchase orders, quotations and requests the matching line column is
            /// cleared too, so rows that lack that document show blanks instead of 0.
            /// </summary>
            protected virtual void SetEmptyStringInSomeCells()
            {
                for (int rn = 0; rn < RowCount; rn++)
                {
                    int valInt = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProductionOrderDocNumberColumn, rn);
                    if (valInt == 0) SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ProductionOrderDocNumberColumn, rn, "");

                    valInt = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderDocNumberColumn, rn);
                    if (valInt == 0) SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderDocNumberColumn, rn, "");

                    valInt = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocNumberColumn, rn);
                    if (valInt == 0) 
                    {
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocNumberColumn, rn, "");
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseOrderDocLineColumn, rn, "");
                    }

                    if (App.DBConnectionParams.SBOVersion >= BoSBOVersion.sbov8)
                    {
                        valInt = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseQuotationDocNumberColumn, rn);
                        if (valInt == 0)
                        {
                            SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseQuotationDocNumberColumn, rn, "");
                            SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseQuotationDocLineColumn, rn, "");
                        }
                    }

                    if (App.DBConnectionParams.SBOVersion >= BoSBOVersion.sbov9)
                    {
                        valInt = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseRequestDocNumberColumn, rn);
                        if (valInt == 0)
                        {
                            SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseRequestDocNumberColumn, rn, "");
                            SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.PurchaseRequestDocLineColumn, rn, "");
                        }
                    }

                    valInt = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderRecomColumn, rn);
                    if (valInt == 0) SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.ParentProdOrderRecomColumn, rn, "");

                    valInt = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.BackupRecommendationDocEntryColumn, rn);
                    if (valInt == 0) SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.BackupRecommendationDocEntryColumn, rn, "");

                    //Because of the TransColumns that, because of the possible values $0 and $-1, remain empty!
                    int transSOValInt = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopSalesOrderDocNumberTransColumn, rn);
                    if (transSOValInt == 0)
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopSalesOrderDocNumberTransColumn, rn, string.Empty);

                    int transPOValInt = GetValueInt(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopProductionOrderDocNumberTransColumn, rn);
                    if (transPOValInt == 0)
                        SetValueString(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference.TopProductionOrderDocNumberTransColumn, rn, string.Empty);
                }
            }

            /// <summary>
            /// Must run before FillGrid; the form calls it from OnLoadCompleted.
            /// </summary>
            public virtual void MapColumns()
            {
                CalculateDataColumnMappings(BxPPSDataSet.Me.OrderRecomTopOrderLinesReference);
            }
        }
    }
}
