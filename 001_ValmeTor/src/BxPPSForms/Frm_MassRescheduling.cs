/*
 * Shows, for one MTO scenario, the orders at the top of its order lines in a grid and lets the
 * user reschedule them together. InitializeComponent builds two boxes of option checkboxes, the
 * nested grid and the OK and Cancel buttons. OnLoadCompleted then turns off the add and find menus
 * and maps the grid's columns to the MassRescheduling data table. LoadData reads the scenario's
 * order line references, collects the distinct document entries, fetches the order headers in bulk
 * queries and turns each distinct top sales or production order line into one grid row. The
 * FillGridRowData helpers copy fields from source order rows into MassRescheduling rows; the
 * purchase order and child production order helpers also take a depth level and the reference row
 * for the parent order number.
 */
#region Using directives

using System;
using System.Collections.Generic;

using SAPbobsCOM;
using SAPbouiCOM;

using BxLibCore;
using BxLib;
using BxPPSDataSets;

using ValmeTor;
using ValmeTor.UISupport;

#endregion

namespace ValmeTor.BxPPSForms
{
    public partial class Frm_MassRescheduling : BxPPSFormDA
    {
        #region UIDs

        /// <summary>
        /// Form type code passed to the base constructor; together with the UID constants below it
        /// names this form and its items.
        /// </summary>
        public const string FORM_TYPE_CODE = "BXPRESCH";

        /// <summary>
        /// Created in InitializeComponent, column-mapped in OnLoadCompleted and filled by LoadData.
        /// </summary>
        protected Grd_MassRescheduling myGrid;
        /// <summary>
        /// Checkbox items created in InitializeComponent; each is built with the matching UID
        /// constant below.
        /// </summary>
        protected BxLabeledItem myShowOperationsCheckBox;
        protected BxLabeledItem myShowOperationParametersCheckBox;
        protected BxLabeledItem myShowChildOrdersCheckBox;
        protected BxLabeledItem myShowSalesOrdersCheckBox;
        protected BxLabeledItem myShowPurchaseOrdersCheckBox;
        protected BxLabeledItem myDisplayTowDownCheckBox;

        /// <summary>
        /// Each UID is passed as both the second and the third argument of AddLabeledCheckbox.
        /// </summary>
        public const string UID_SHOWOPERATIONS = "BXPShOp";
        public const string UID_SHOWOPERATIONPARAMETERS = "BXPShOpP";
        public const string UID_SHOWCHILDORDERS = "BXPShwCh";
        public const string UID_SHOWSALESORDERS = "BXPShwSO";
        public const string UID_SHOWPURCHASEORDERS = "BXPShwPO";
        public const string UID_DISPLAYTOPDOWN = "BXPTopDw";
        #endregion

        /// <summary>
        /// Casts the base application to ValmeTor so that BusinessTransactions, BLLModulesManager
        /// and DBConnectionParams are reachable.
        /// </summary>
        protected ValmeTor App { get { return (ValmeTor)base.App; } }

        /// <summary>
        /// Opens a resizable 800 by 600 form centered on the screen, titled with the localized
        /// rescheduling text.
        /// </summary>
        public Frm_MassRescheduling(BxLib.BxApplication app)
            : base(
                app,
                BxLib.BxFormBorderStyle.Resizeable,
                FORM_TYPE_CODE,
                BxPPSLocalization.L.MTORescheduling, 
                800, 
                600, 
                BxFormPosition.CenteredInScreen, 
                null,
                null
                )
        {

        }

        /// <summary>
        /// Items are added top to bottom: the operation and child-order checkboxes in one box, the
        /// sales, purchase and top-down checkboxes in a second box with different layout
        /// conditions, then a 20-row grid and the buttons. base.InitializeComponent runs last,
        /// after every item exists.
        /// </summary>
        public override void InitializeComponent()
        {
            BxLib.BxItemBox anItemBox = new BxLib.BxItemBox(
                App,
                this,
                new BxLib.BxLayoutConditions(1, true, 5)
            );

            this.myShowOperationsCheckBox = anItemBox.AddLabeledCheckbox(BxPPSLocalization.L.ShowOperations, UID_SHOWOPERATIONS, UID_SHOWOPERATIONS);

            this.myShowOperationParametersCheckBox = anItemBox.AddLabeledCheckbox(BxPPSLocalization.L.ShowOperationParameters, UID_SHOWOPERATIONPARAMETERS, UID_SHOWOPERATIONPARAMETERS);
            this.myShowChildOrdersCheckBox = anItemBox.AddLabeledCheckbox(BxPPSLocalization.L.ShowChildOrders, UID_SHOWCHILDORDERS, UID_SHOWCHILDORDERS);

            anItemBox = new BxLib.BxItemBox(
                App,
                this,
                new BxLib.BxLayoutConditions(1, false, 5, true)
            );

            this.myShowSalesOrdersCheckBox = anItemBox.AddLabeledCheckbox(BxPPSLocalization.L.ShowSalesOrders, UID_SHOWSALESORDERS, UID_SHOWSALESORDERS);

            this.myShowPurchaseOrdersCheckBox = anItemBox.AddLabeledCheckbox(BxPPSLocalization.L.ShowPurchaseOrders, UID_SHOWPURCHASEORDERS, UID_SHOWPURCHASEORDERS);
            this.myDisplayTowDownCheckBox = anItemBox.AddLabeledCheckbox(BxPPSLocalization.L.DisplayInTopDownOrder, UID_DISPLAYTOPDOWN, UID_DISPLAYTOPDOWN);

            this.myGrid = new Grd_MassRescheduling(App, this, new BxLib.BxLayoutConditions(3, true, 5), 20);

            this.AddOKButton();
            this.AddCancelButton();

            base.InitializeComponent();
        }

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            // The form is not meant for adding or finding records, so both menu modes are switched
            // off once loading has finished.
            this.EnableAddModeMenu = false;
            this.EnableFindModeMenu = false;
            // Builds the mappings from the grid columns added in
            // Grd_MassRescheduling.InitializeComponent to the dataset's MassRescheduling table.
            this.myGrid.MapColumns();
           
        }

        protected override void AfterLoadCompleted()
        {
            base.AfterLoadCompleted();

            // Put into OK mode after the base work is done, so the form opens without pending
            // changes.
            this.FormMode = BxFormMode.OK;
        }

        /// <summary>
        /// Builds the grid content in three passes. First it walks the scenario's references,
        /// collecting distinct document entries and one source row per distinct top order line.
        /// Next it queries the headers for the collected entries in one call per kind. Last it
        /// creates one level-1 row per collected line, sales lines first and production lines
        /// after. An empty reference table yields an empty grid.
        /// </summary>
        protected void LoadData(string mtoScenarioCode)
        {
            BxPPSDataSet.MassReschedulingDataTable aMassReschedulingTable = BxPPSDataSet.Me.NewMassReschedulingDataTable();
            BxPPSDataSet.OrderRecomTopOrderLinesReferenceDataTable solRefTable = this.App.BusinessTransactions.SOLReferences_QueryByMRPScenario(this.App.DBConnectionParams, mtoScenarioCode);

            // The lists act as sets: each add is guarded by Contains, so every entry appears once
            // in the order first seen.
            List<int> existingSODocEntries = new List<int>();
            List<int> existingPODocEntries = new List<int>();
            List<int> existingProdOrderDocEntries = new List<int>();
            List<int> existingParentProdOrderDocEntries = new List<int>();
            List<string> solDocEntryNums = new List<string>();
            List<BxPPSDataSet.SalesOrders_LinesRow> solList = new List<BxPPSDataSet.SalesOrders_LinesRow>();
            List<string> prolDocEntryNums = new List<string>();
            List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow> prolList = new List<BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow>();

            foreach (BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow solRefRow in solRefTable)
            {

                // Purchase order entries are gathered from every reference, whatever its order
                // type.
                if (!BxLibCore.BxCoreUtility.IsEmpty(solRefRow.PurchaseOrderDocEntry) && !existingPODocEntries.Contains(solRefRow.PurchaseOrderDocEntry))
                    existingPODocEntries.Add(solRefRow.PurchaseOrderDocEntry);
                // Both the production order entry and the parent production order entry go into
                // the same parent list.
                if (!BxLibCore.BxCoreUtility.IsEmpty(solRefRow.ProductionOrderDocEntry) && !existingParentProdOrderDocEntries.Contains(solRefRow.ProductionOrderDocEntry))
                    existingParentProdOrderDocEntries.Add(solRefRow.ProductionOrderDocEntry);
                if (!BxLibCore.BxCoreUtility.IsEmpty(solRefRow.ParentProdOrderDocEntry) && !existingParentProdOrderDocEntries.Contains(solRefRow.ParentProdOrderDocEntry))
                    existingParentProdOrderDocEntries.Add(solRefRow.ParentProdOrderDocEntry);
                switch (solRefRow.OrderType)
                {
                    case BxPPSDataSet.VVOrderTypeEnum.SalesOrderCode:
                        if (!BxLibCore.BxCoreUtility.IsEmpty(solRefRow.TopSalesOrderDocEntry))
                        {
                            if (!existingSODocEntries.Contains(solRefRow.TopSalesOrderDocEntry))
                                existingSODocEntries.Add(solRefRow.TopSalesOrderDocEntry);

                            String solDocEntryNum = solRefRow.TopSalesOrderDocEntry + "#" + solRefRow.TopOrderDocLine;
                            if (!solDocEntryNums.Contains(solDocEntryNum))
                            {
                                // One query per distinct sales order line; its header is matched
                                // later from the bulk header query.
                                BxPPSDataSet.SalesOrders_LinesRow sol = this.App.BLLModulesManager.GetBLLModule().SalesOrdersLinesQueryForDocEntryAndLine(this.App.DBConnectionParams, solRefRow.TopSalesOrderDocEntry, solRefRow.TopOrderDocLine);
                                solList.Add(sol);
                                solDocEntryNums.Add(solDocEntryNum);
                            }
                      
                        }
                        break;
                    case BxPPSDataSet.VVOrderTypeEnum.ProductionOrderCode:
                        if (!BxLibCore.BxCoreUtility.IsEmpty(solRefRow.TopProductionOrderDocEntry))
                        {
                            if (!existingProdOrderDocEntries.Contains(solRefRow.TopProductionOrderDocEntry))
                                existingProdOrderDocEntries.Add(solRefRow.TopProductionOrderDocEntry);

                            // Same "entry#line" de-duplication as for sales lines, kept in a
                            // separate list so sales and production keys cannot collide.
                            String prolDocEntryNum = solRefRow.TopProductionOrderDocEntry + "#" + solRefRow.TopOrderDocLine;
                            if (!prolDocEntryNums.Contains(prolDocEntryNum))
                            {
                                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow prol = this.App.BLLModulesManager.GetBLLModule().ProdOrderLinesQueryByDocEntryAndLine(this.App.DBConnectionParams, solRefRow.TopProductionOrderDocEntry, solRefRow.TopOrderDocLine);
                                prolList.Add(prol);
                                prolDocEntryNums.Add(prolDocEntryNum);
                            }
                        }
                        break;
                    default:
                        // Any reference of another order type aborts the whole load before the
                        // grid is touched.
                        throw new Exception(BxPPSLocalization.L.OnlySalesAndProductionOrderTypeAllowed);
                }
            }
            
            // Bulk header queries, one per collected list; the sales and production tables are
            // used to find the header of each collected line.
            BxPPSDataSet.SalesOrdersDataTable aSalesOrderTable = this.App.BLLModulesManager.GetBLLModule().SalesOrdersQueryByDocEntries(this.App.DBConnectionParams, existingSODocEntries);
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList aProdOrderTable = this.App.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntries(this.App.DBConnectionParams, existingProdOrderDocEntries);
            BxPPSDataSet.PurchaseOrdersDataTable aPurchaseOrderTable = this.App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrdersQueryByDocEntries(this.App.DBConnectionParams, existingPODocEntries, true);
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectList aParentProdOrderTable = this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrdersQueryByDocEntries(this.App.DBConnectionParams, existingParentProdOrderDocEntries);
            
            // Shared by both loops and incremented after each use, so codes run on without gaps;
            // for example, three sales lines get 1, 2 and 3, and the first production line gets 4.
            int unifier = 1;

            foreach (BxPPSDataSet.SalesOrders_LinesRow sol in solList)
            {
                // Looks up the header by the line's DocEntrySBO in the bulk-queried sales orders.
                BxPPSDataSet.SalesOrdersRow so = aSalesOrderTable.FindByDocEntrySBO(sol.DocEntrySBO);
                BxPPSDataSet.MassReschedulingRow newMRRow = aMassReschedulingTable.NewMassReschedulingRow();
                BxLibCore.BxCoreUtility.SetCodeAndName(newMRRow, unifier++, true);
                FillGridRowDataForTopSalesOrder(newMRRow, sol, so);
                aMassReschedulingTable.AddMassReschedulingRow(newMRRow);
            }

            foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow prol in prolList)
            {
                // Production line headers are matched by the line's DocumentAbsoluteEntrySBO
                // against the production orders queried by entry.
                BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow pro = aProdOrderTable.FindByDocEntry(prol.DocumentAbsoluteEntrySBO);
                BxPPSDataSet.MassReschedulingRow newMRRow = aMassReschedulingTable.NewMassReschedulingRow();
                BxLibCore.BxCoreUtility.SetCodeAndName(newMRRow, unifier++, true);
                FillGridRowDataForTopProductionOrder(newMRRow, prol, pro);
                aMassReschedulingTable.AddMassReschedulingRow(newMRRow);
            }

            // Loads the built table into the grid, passing true to LoadFromDataTable.
            this.myGrid.FillGrid(aMassReschedulingTable, true);
            
        }

        /// <summary>
        /// Fills a level-1 sales order line row. State is Open only for an open sales order and
        /// Contemplated otherwise. Completed quantity is ordered minus open; for example, 10
        /// ordered with 4 open gives 6 completed. Due time is a new BxTime, and the planning and
        /// stock quantities are zero.
        /// </summary>
        protected virtual void FillGridRowDataForTopSalesOrder(BxPPSDataSet.MassReschedulingRow newRow, BxPPSDataSet.SalesOrders_LinesRow sol, BxPPSDataSet.SalesOrdersRow so)
        {
            newRow.LevelNumberTrans = 1; // top
            newRow.ItemCodeTrans = sol.ItemCodeSBO;
            newRow.RowTypeTrans = BxPPSDataSet.VVReschedulingRowTypeEnum.SalesOrderLine;
            newRow.OrderNumberTrans = so.DocNumSBO;
            newRow.StateTrans = so.DocumentStatusSBO == BxPPSDataSet.VVSalesOrderStatusEnum.Open ? BxPPSDataSet.VVReschedulingOrderStateEnum.Open : BxPPSDataSet.VVReschedulingOrderStateEnum.Contemplated;
            newRow.OrderLineTrans = sol.LineNumSBO;
            newRow.ParentProductionOrderNumberTrans = BxLibCore.BxCoreUtility.NULL_Int;
            newRow.DueDateTrans = so.DocDueDateSBO;
            newRow.DueTimeTrans = new BxLibCore.BxTime();
            newRow.QuantityRequiredTrans = sol.QuantitySBO;
            newRow.QuantityPlannedTrans = 0.0m; 
            newRow.QuantityOnStockTrans = 0.0m;
            newRow.QuantityAvailableTrans = 0.0m;
            newRow.QuantityExtraTrans = 0.0m;
            newRow.QuantityCompletedTrans = sol.QuantitySBO - sol.OpenQuantitySBO;
            newRow.QuantityOpenTrans = sol.OpenQuantitySBO;
            newRow.QuantityIssuedTrans = 0.0m;
            newRow.QuantityUnissuedTrans = 0.0m;
            newRow.UoMTrans = sol.UnitSBO;
            newRow.BusinessPartnerCodeTrans = so.CardCodeSBO;
            newRow.BusinessPartnerNameTrans = so.CardNameSBO;
        }

        /// <summary>
        /// Fills a level-1 production order line row, using the line's planned quantity as the
        /// requirement. Completed is the issued quantity and open is planned minus issued; for
        /// example, 50 planned with 20 issued gives 20 completed and 30 open. Due date and time
        /// come from the order header.
        /// </summary>
        protected virtual void FillGridRowDataForTopProductionOrder(BxPPSDataSet.MassReschedulingRow newRow, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow prol, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow pro)
        {
            newRow.LevelNumberTrans = 1; // top
            newRow.ItemCodeTrans = prol.ItemNoSBO;
            newRow.RowTypeTrans = BxPPSDataSet.VVReschedulingRowTypeEnum.ProductionOrderLine;
            newRow.OrderNumberTrans = pro.DocumentNumberSBO;
            // Maps the four listed production statuses one to one; any other status leaves
            // StateTrans as the new row had it.
            switch (pro.ProductionOrderStatusSBO)
            {
                case BxPPSDataSet.VVProductionOrderStatusEnum.Released:
                    newRow.StateTrans = BxPPSDataSet.VVReschedulingOrderStateEnum.Released;
                    break;
                case BxPPSDataSet.VVProductionOrderStatusEnum.Closed:
                    newRow.StateTrans = BxPPSDataSet.VVReschedulingOrderStateEnum.Closed;
                    break;
                case BxPPSDataSet.VVProductionOrderStatusEnum.Planned:
                    newRow.StateTrans = BxPPSDataSet.VVReschedulingOrderStateEnum.Planned;
                    break;
                case BxPPSDataSet.VVProductionOrderStatusEnum.Contemplated:
                    newRow.StateTrans = BxPPSDataSet.VVReschedulingOrderStateEnum.Contemplated;
                    break;
            }
            newRow.OrderLineTrans = prol.LineNumberSBO;
            newRow.ParentProductionOrderNumberTrans = BxLibCore.BxCoreUtility.NULL_Int;
            newRow.DueDateTrans = pro.DueDateSBO;
            newRow.DueTimeTrans = pro.DueTime;
            newRow.QuantityRequiredTrans = prol.PlannedQuantitySBO;
            newRow.QuantityPlannedTrans = 0.0m;
            newRow.QuantityOnStockTrans = 0.0m;
            newRow.QuantityAvailableTrans = 0.0m;
            newRow.QuantityExtraTrans = 0.0m;
            newRow.QuantityCompletedTrans = prol.IssuedQuantitySBO;
            newRow.QuantityOpenTrans = prol.PlannedQuantitySBO - prol.IssuedQuantitySBO;
            newRow.QuantityIssuedTrans = 0.0m;
            newRow.QuantityUnissuedTrans = 0.0m;
            newRow.UoMTrans = prol.InventoryUoMTrans;
            newRow.BusinessPartnerCodeTrans = pro.CustomerCodeSBO;
            newRow.BusinessPartnerNameTrans = pro.CustomerCodeSBO;
        }

        /// <summary>
        /// Fills a purchase order line row at the given depth level. Unlike the top-level helpers,
        /// it also sets the item name, and it takes the parent production order number from the
        /// reference row. State and completed quantity follow the same rules as for sales lines;
        /// for example, 8 ordered with 8 open gives 0 completed.
        /// </summary>
        protected virtual void FillGridRowDataForPurchaseOrder(BxPPSDataSet.MassReschedulingRow newRow, BxPPSDataSet.PurchaseOrders_LinesRow puol, BxPPSDataSet.PurchaseOrdersRow puo, BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow solRef,int level)
        {
            newRow.LevelNumberTrans = level;
            newRow.ItemCodeTrans = puol.ItemCodeSBO;
            newRow.ItemNameTrans = puol.ItemDescriptionSBO;
            newRow.RowTypeTrans = BxPPSDataSet.VVReschedulingRowTypeEnum.PurchaseOrderLine;
            newRow.OrderNumberTrans = puo.DocNumSBO;
            newRow.StateTrans = puo.DocStatusSBO == BxPPSDataSet.VVPurchaseOrderStatusEnum.Open ? BxPPSDataSet.VVReschedulingOrderStateEnum.Open : BxPPSDataSet.VVReschedulingOrderStateEnum.Contemplated;
            newRow.OrderLineTrans = puol.LineNumSBO;
            newRow.ParentProductionOrderNumberTrans = solRef.ParentProdOrderDocNumber;
            newRow.DueDateTrans = puo.DocDueDateSBO;
            newRow.DueTimeTrans = new BxLibCore.BxTime();
            newRow.QuantityRequiredTrans = puol.QuantitySBO;
            newRow.QuantityPlannedTrans = 0.0m;
            newRow.QuantityOnStockTrans = 0.0m;
            newRow.QuantityAvailableTrans = 0.0m;
            newRow.QuantityExtraTrans = 0.0m;
            newRow.QuantityCompletedTrans = puol.QuantitySBO - puol.OpenQuantitySBO;
            newRow.QuantityOpenTrans = puol.OpenQuantitySBO;
            newRow.QuantityIssuedTrans = 0.0m;
            newRow.QuantityUnissuedTrans = 0.0m;
            newRow.BusinessPartnerCodeTrans = puo.CardCodeSBO;
            newRow.BusinessPartnerNameTrans = puo.CardNameSBO;
        }


        /// <summary>
        /// Fills a production order row at the given depth level from the order header, not from a
        /// line. Required quantity is zero, planned is the order's planned quantity and open is
        /// planned minus completed; for example, 100 planned with 40 completed gives 60 open. Start
        /// date and time are set here, but the order line is left unset.
        /// </summary>
        protected virtual void FillGridRowDataForProductionOrder(BxPPSDataSet.MassReschedulingRow newRow, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow pro, BxPPSDataSet.OrderRecomTopOrderLinesReferenceRow solRef, int level)
        {
            newRow.LevelNumberTrans = level;
            newRow.ItemCodeTrans = pro.ItemNoSBO;
            newRow.RowTypeTrans = BxPPSDataSet.VVReschedulingRowTypeEnum.ProductionOrderLine;
            newRow.OrderNumberTrans = pro.DocumentNumberSBO;
            // Same status mapping as for top production orders; unmatched statuses leave
            // StateTrans unchanged.
            switch (pro.ProductionOrderStatusSBO)
            {
                case BxPPSDataSet.VVProductionOrderStatusEnum.Released:
                    newRow.StateTrans = BxPPSDataSet.VVReschedulingOrderStateEnum.Released;
                    break;
                case BxPPSDataSet.VVProductionOrderStatusEnum.Closed:
                    newRow.StateTrans = BxPPSDataSet.VVReschedulingOrderStateEnum.Closed;
                    break;
                case BxPPSDataSet.VVProductionOrderStatusEnum.Planned:
                    newRow.StateTrans = BxPPSDataSet.VVReschedulingOrderStateEnum.Planned;
                    break;
                case BxPPSDataSet.VVProductionOrderStatusEnum.Contemplated:
                    newRow.StateTrans = BxPPSDataSet.VVReschedulingOrderStateEnum.Contemplated;
                    break;
            }
            newRow.ParentProductionOrderNumberTrans = solRef.ParentProdOrderDocNumber;
            newRow.StartDateTrans = pro.BeginDate;
            newRow.StartTimeTrans = pro.BeginTime;
            newRow.DueDateTrans = pro.DueDateSBO;
            newRow.DueTimeTrans = pro.DueTime;
            newRow.QuantityRequiredTrans = 0.0m;
            newRow.QuantityPlannedTrans = pro.PlannedQuantitySBO;
            newRow.QuantityOnStockTrans = 0.0m;
            newRow.QuantityAvailableTrans = 0.0m;
            newRow.QuantityExtraTrans = 0.0m;
            newRow.QuantityCompletedTrans = pro.CompletedQuantitySBO;
            newRow.QuantityOpenTrans = pro.PlannedQuantitySBO - pro.CompletedQuantitySBO;
            newRow.QuantityIssuedTrans = 0.0m;
            newRow.QuantityUnissuedTrans = 0.0m;
        }
    }


    #region Grid

    public partial class Frm_MassRescheduling
    {
        /// <summary>
        /// Grid that shows MassRescheduling rows inside this form, identified by GRIDUID.
        /// </summary>
        public class Grd_MassRescheduling : BxPPSGridDA
        {
            public const string GRIDUID = "GRDRESCH";

            protected ValmeTor App { get { return (ValmeTor)base.App; } }


            public Grd_MassRescheduling(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
                : base(
                    app,
                    parent,
                    layoutConditions,
                    GRIDUID,
                    rows
               )
            {

            }

            /// <summary>
            /// Adds one column per MassRescheduling data column. Identity, state and quantity
            /// columns other than planned quantity are set read-only. The columns left editable are
            /// selection, pinning, start and due dates and times, planned quantity, and the work
            /// center, timing, parallel, overlap, outsourcing, business partner, gap threshold and
            /// overtime settings. Row type and state show their combo descriptions. Item code and
            /// business partner code are linked to their master data objects.
            /// </summary>
            public override void InitializeComponent()
            {
                #region DataColumns

                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.SelectedTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.ModifiedTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.LevelPictureTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.LevelNumberTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.ItemCodeTransColumn, SAPbouiCOM.BoLinkedObject.lf_Items).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.ItemNameTransColumn).Editable = false;
                BxLib.BxGridColumn dummyColumn = this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.RowTypeTransColumn);
                dummyColumn.Editable = false;
                dummyColumn.ComboDisplayDescription = true;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.RowTypeIconTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.OrderNumberTransColumn).Editable = false;
                dummyColumn = this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.StateTransColumn);
                dummyColumn.Editable = false;
                dummyColumn.ComboDisplayDescription = true;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.StateIconTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.OrderLineTransColumn).Editable = false;
                this.AddColumnForDataColumnProdOrderDocNum(BxPPSDataSet.Me.MassRescheduling.ParentProductionOrderNumberTransColumn, BxPPSProdOrderDocNumFilter.tp_AllOpen).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.StartDateTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.StartTimeTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.IsPinnedTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.DueDateTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.DueTimeTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.QuantityRequiredTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.QuantityPlannedTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.QuantityOnStockTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.QuantityAvailableTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.QuantityExtraTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.QuantityCompletedTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.QuantityOpenTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.QuantityIssuedTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.QuantityUnissuedTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.UoMTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.JobStartDateTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.LastPDCDateTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.WorkCenterFeatureCodeTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.WorkCenterFeatureNameTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.IsMandatoryWorkCenterTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.PreferredWorkCenterCodeTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.PreferredWorkCenterNameTransColumn).Editable = false;
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.JobTimeTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.BeforeTimeTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.SafetyTimeTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.SetupTimeTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.TeardownTimeTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.AfterTimeTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.TimeUoMTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.TimeBaseTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.IsParallelTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.MaxParallelOperationsTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.IsOverlappingTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.OverlappingQuantityTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.MinimumJobQuantityTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.IsOutsourcedTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.BusinessPartnerCodeTransColumn, SAPbouiCOM.BoLinkedObject.lf_BusinessPartner);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.BusinessPartnerNameTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.ReschedulingGapThresholdTransColumn);
                this.AddColumnForDataColumn(BxPPSDataSet.Me.MassRescheduling.UseOvertimeTransColumn);

                #endregion DataColumns

                base.InitializeComponent();
            }

            /// <summary>
            /// Hands the table to LoadFromDataTable with true; doFreeze is not read here.
            /// </summary>
            public void FillGrid(BxPPSDataSet.MassReschedulingDataTable table, bool doFreeze)
            {
                base.LoadFromDataTable(table, true);
            }

            /// <summary>
            /// Called from OnLoadCompleted; computes the mappings against the dataset's shared
            /// MassRescheduling table instance.
            /// </summary>
            public virtual void MapColumns()
            {
                base.CalculateDataColumnMappings(BxPPSDataSet.Me.MassRescheduling);
            }

        }
    }

    #endregion Grid
}
