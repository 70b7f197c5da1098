/*
 * Shows missing-parts report rows in a read-only grid, grouped by item and optionally by
 * warehouse, and turns order-number links into opening the matching document form. FillGrid sizes
 * the grid, copies each report row into the grid's data table by column, and sets the order-type
 * valid values. It then pushes the table back before choosing the grouping. The link handler later
 * reads the order-type cell, written as an int, to decide which form to open. It passes the
 * document number through the PostOffice fields before activating a menu item.
 */
using System;
using BxLib;
using BxLibCore;
using BxPPSBOImplementations;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSLocalization;
using TxBOImplementations;
using TxLocalization;
using System.Windows.Forms;

namespace ValmeTor.BxPPSForms
{
    public class Grd_MissingParts : BxGridDA
    {
        public const string GRIDUID = "GRDMISPAR";

        protected BxGridColumn myItemCodeColumn;
        protected BxGridColumn myItemNameColumn;
        protected BxGridColumn myWarehouseColumn;
        protected BxGridColumn myOrderTypeColumn;
        protected BxGridColumn myOrderNumColumn;
        protected BxGridColumn myOrderLineColumn;
        protected BxGridColumn myQuantityCommittedColumn;
        protected BxGridColumn myQuantityOrderedColumn;
        protected BxGridColumn myQuantityOnStockColumn;
        protected BxGridColumn mySupplierCodeColumn;
        protected BxGridColumn mySupplierNameColumn;
        protected BxGridColumn myDateColumn;
        protected BxGridColumn myTimeColumn;

        /// <summary>
        /// Item code is the first column added and warehouse the second. So level 1 groups by item
        /// only, and level 2 groups by item and then warehouse.
        /// </summary>
        protected const int COLLAPSELEVEL_WithoutWarehouses = 1;
        protected const int COLLAPSELEVEL_WithWarehouses = 2;

        protected ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        public Grd_MissingParts(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows)
            : base(app, parent, layoutConditions, GRIDUID, rows, false, null)
        {
        }

        public override void InitializeComponent()
        {
            myItemCodeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.ItemCodeTransColumn, SAPbouiCOM.BoLinkedObject.lf_Items);
            myWarehouseColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.WarehouseCodeTransColumn, SAPbouiCOM.BoLinkedObject.lf_Warehouses);
            myItemNameColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.ItemNameTransColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            myOrderTypeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.OrderTypeTransColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            myOrderTypeColumn.ComboDisplayDescription = true;
            myOrderNumColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.OrderNumberTransColumn, SAPbouiCOM.BoLinkedObject.lf_ProductionOrder);
            myOrderLineColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.OrderLineTransColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            myDateColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.DueDateTransColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            myQuantityCommittedColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.QuantityCommittedTransColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            myQuantityOrderedColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.QuantityOnOrderTransColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            myQuantityOnStockColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.QuantityOnStockTransColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            mySupplierCodeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.SupplierCodeTransColumn, SAPbouiCOM.BoLinkedObject.lf_BusinessPartner);
            mySupplierNameColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.SupplierNameTransColumn, SAPbouiCOM.BoLinkedObject.lf_None);
            myTimeColumn = AddColumnForDataColumn(BxPPSDataSet.Me.MissingPartsReport.DueTimeTransColumn, SAPbouiCOM.BoLinkedObject.lf_None);

            Editable = false;

            base.InitializeComponent();
        }

        public void FillGrid(BxPPSDataSet.MissingPartsReportDataTable missingParts, bool ignoreWarehouses)
        {
            // Rows are appended before the data table is fetched, so the table already has one row
            // per report row when InsertRow writes by index. An empty report appends no rows and
            // writes nothing.
            AppendRows(missingParts.Count);
            BxLib.SBODataTableDA dt = GetDataTableData();
            int index = 0;
            foreach (BxPPSDataSet.MissingPartsReportRow row in missingParts)
            {
                InsertRow(dt, row, index);
                index++;
            }
            // Valid values let the int order-type cells display their descriptions, since the
            // column was set to show descriptions.
            myOrderTypeColumn.ValidValues = BxPPSDataSet.VVMissingPartsOrderType.Me;
            SetDataTableData(dt);
            // When warehouses are ignored, the warehouse column is hidden and grouping drops to
            // the item level.
            if (ignoreWarehouses)
            {
                myWarehouseColumn.Visible = false;
                AsGrid.CollapseLevel = COLLAPSELEVEL_WithoutWarehouses;
            }
            else
            {
                myWarehouseColumn.Visible = true;
                myWarehouseColumn.Editable = false;
                AsGrid.CollapseLevel = COLLAPSELEVEL_WithWarehouses;
            }
            AutoResizeColumnsAndSetRowHeadersWidth();
        }

        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
            // Only the order-number column is handled, and only before the action. The default
            // link is cancelled and the target form is chosen by the row's order type.
            if (eventData.ColUID == myOrderNumColumn.UniqueID)
            {
                if (eventData.BeforeAction)
                {
                    bubbleEvent.Value = false;
                    switch (BxPPSDataSet.VVMissingPartsOrderType.ToEnum(GetValueInt(myOrderTypeColumn.UniqueID, eventData.Row)))
                    {
                        // Service orders get no form, so with the default cancelled the link does
                        // nothing.
                        case BxPPSDataSet.VVMissingPartsOrderTypeEnum.Service:
                            break;
                        case BxPPSDataSet.VVMissingPartsOrderTypeEnum.ProductionOrder:
                        case BxPPSDataSet.VVMissingPartsOrderTypeEnum.ProductionForecast:
                            // The document number is stored in the PostOffice before the menu item
                            // is activated, so the form it opens can show that order. Production
                            // forecasts open the same form as production orders.
                            App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = GetValueInt(eventData.ColUID, eventData.Row);
                            App.ActivateMenuItem("4369");
                            break;
                        case BxPPSDataSet.VVMissingPartsOrderTypeEnum.PurchaseOrder:
                            App.ServiceManager.PostOffice.PuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened = GetValueInt(eventData.ColUID, eventData.Row);
                            App.ActivateMenuItem("2305");
                            break;
                        case BxPPSDataSet.VVMissingPartsOrderTypeEnum.SalesOrder:
                            App.ServiceManager.PostOffice.SaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened = GetValueInt(eventData.ColUID, eventData.Row);
                            App.ActivateMenuItem("2050");
                            break;
                    }
                }
            }
        }

        protected void InsertRow(BxLib.SBODataTableDA dt, BxPPSDataSet.MissingPartsReportRow row, int index)
        {
            // Values are written by data column rather than by position, so this order need not
            // match the column order in InitializeComponent.
            dt.SetValueString(index, BxPPSDataSet.Me.MissingPartsReport.ItemCodeTransColumn, row.ItemCodeTrans);
            dt.SetValueString(index, BxPPSDataSet.Me.MissingPartsReport.ItemNameTransColumn, row.ItemNameTrans);
            dt.SetValueString(index, BxPPSDataSet.Me.MissingPartsReport.WarehouseCodeTransColumn, row.WarehouseCodeTrans);
            dt.SetValueDecimal(index, BxPPSDataSet.Me.MissingPartsReport.QuantityOnStockTransColumn, row.QuantityOnStockTrans);
            dt.SetValueInt(index, BxPPSDataSet.Me.MissingPartsReport.OrderTypeTransColumn, BxPPSDataSet.VVMissingPartsOrderType.ToInt(row.OrderTypeTrans));
            dt.SetValueInt(index, BxPPSDataSet.Me.MissingPartsReport.OrderLineTransColumn, row.OrderLineTrans);
            dt.SetValueInt(index, BxPPSDataSet.Me.MissingPartsReport.OrderNumberTransColumn, row.OrderNumberTrans);
            dt.SetValueDecimal(index, BxPPSDataSet.Me.MissingPartsReport.QuantityCommittedTransColumn, row.QuantityCommittedTrans);
            dt.SetValueDecimal(index, BxPPSDataSet.Me.MissingPartsReport.QuantityOnOrderTransColumn, row.QuantityOnOrderTrans);
            dt.SetValueString(index, BxPPSDataSet.Me.MissingPartsReport.SupplierCodeTransColumn, row.SupplierCodeTrans);
            dt.SetValueString(index, BxPPSDataSet.Me.MissingPartsReport.SupplierNameTransColumn, row.SupplierNameTrans);
            dt.SetValueDate(index, BxPPSDataSet.Me.MissingPartsReport.DueDateTransColumn, row.DueDateTrans);
            dt.SetValueTime(index, BxPPSDataSet.Me.MissingPartsReport.DueTimeTransColumn, row.DueTimeTrans);
        }

        public void CollapseAll()
        {
            AsGridRows.CollapseAll();
        }

        public void ExpandAll()
        {
            AsGridRows.ExpandAll();
        }
    }
}
