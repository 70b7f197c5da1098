/*
 * Shows a read-only grid of outsourced manufacturing operations, one row per record returned by a
 * business-logic query on purchase order line extensions. The constructor calls RefreshData, which
 * uses myOutsourceGrid, so InitializeComponent must have created the grid before then. RefreshData
 * freezes the form, fills the grid's data table cell by cell, writes it back and unfreezes the
 * form even if a query throws. Clicking Refresh reruns the same load. A link press on the
 * operation line ID column opens that operation's details form, while other link presses go to the
 * base handler.
 */
using System;
using System.Linq;
using BxLib;
using BxLib.Data;
using BxLibCore;
using BxExtensionModules.Adapters;
using SAPbouiCOM;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.Services;
using ValmeTor.UISupport;

namespace ValmeTor.BxPPSForms
{
    public class Frm_OutsourcedManufacturingOverview : BxFormUI
    {
        #region Constants

        public const string FORM_TYPE_CODE = "BXPPSOMO";
        public const string UID_OutsourceGrid = "OMOGRD";
        public const string UID_Refresh = "OMORefrsh";

        #endregion

        #region Fields

        /// <summary>
        /// Created in InitializeComponent and read by RefreshData, OnLoadCompleted and the link
        /// handler.
        /// </summary>
        BxPPSGridDA myOutsourceGrid;

        #endregion
        #region Properties

        /// <summary>
        /// Hides the base App with a typed cast, so any other application type throws
        /// InvalidCastException here.
        /// </summary>
        public new ValmeTor App { get { return (ValmeTor)(base.App); } }

        #endregion

        #region Constructors

        public Frm_OutsourcedManufacturingOverview(BxApplication app)
            : base(app, BxFormBorderStyle.Fixed, FORM_TYPE_CODE, BxPPSLocalization.L.OutsourcedManufacturingOverview, 800, 600, 1, null,null)
        {
            // Loads the grid as soon as the form is built, so no Refresh click is needed for the
            // first view.
            RefreshData();
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Every column is set non-editable, so the grid is view only. The operation line ID column
        /// gets a user-defined link, which ItemEvent_MatrixLinkPressed intercepts.
        /// </summary>
        public override void InitializeComponent()
        {
            BxPPSDataSet.PurchaseOrderLineExtensionDataTable dataTable = BxPPSDataSet.Me.PurchaseOrderLineExtension;

            myOutsourceGrid = new BxPPSGridDA(App, this, new BxLayoutConditions(1, true, 1, false), UID_OutsourceGrid, 31, false, null);

            myOutsourceGrid.AddColumnForDataColumn(dataTable.MainProductCodeColumn, BoLinkedObject.lf_Items).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.MainProductNameTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.MainProductQuantityTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.ProductionOrderDueDateTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumnProdOrderDocNum(dataTable.ProductionOrderDocNumColumn, BxPPSProdOrderDocNumFilter.tp_ReleasedOnly).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.ProductionOrderDocLineColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumnPurchOrderDocNum(dataTable.PurchaseOrderDocNumColumn, false, false).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.OperationCodeColumn, BoLinkedObject.lf_Items).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.OperationNameTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.ProductionOrderOperationLineIDColumn, BoLinkedObject.lf_UserDefined).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.OperationDueDateTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.OperationDueTimeTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.OperationQuantityTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.InHouseQuantityTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.SupplierColumn, BoLinkedObject.lf_BusinessPartner).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.SupplierNameTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.PlannedQuantityTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.QuantityOnOrderColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.QuantityReceivedColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.PurchaseOrderDueDateTransColumn).Editable = false;
            myOutsourceGrid.AddColumnForDataColumn(dataTable.PurchaseOrderDocDateTransColumn).Editable = false;

            AddOKButton();
            AddButton(BxPPSLocalization.L.Refresh, UID_Refresh);

            base.InitializeComponent();
        }

        #endregion

        #region ServiceManager

        public BusinessServiceFramework.BxPPSServiceManager ServiceManager { get { return App.ServiceManager; } }

        #endregion

        #region OnLoadCompleted

        protected override void OnLoadCompleted()
        {
            base.OnLoadCompleted();

            // The overview has no records to add or browse, so add mode and navigation are
            // switched off after the base load.
            EnableAddModeMenu = false;
            EnableNavigationButtons = false;

            myOutsourceGrid.AutoResizeColumns();
        }

        #endregion

        #region 刷新資料

        private void RefreshData()
        {
            // The finally block makes sure UnFreeze runs when the query, a lookup or a cell write
            // throws, so the form is never left frozen.
            try
            {
                Freeze();

                // Reuses the grid's own data table, so the filled cells match the grid's column
                // layout.
                SBODataTable sbdt = myOutsourceGrid.GetDataTableData();
                BxPPSDataSet.PurchaseOrderLineExtensionDataTable dt = App.BLLModulesManager.GetBLLModule().PurchaseOrderLineExtensionQueryOutsourcedManufacturingOverview(App.DBConnectionParams);

                // Rows are presized to the result count. For example, 3 query rows give
                // InitRows(3), and actualIndex runs 0, 1, 2. An empty result leaves an empty grid.
                sbdt.InitRows(dt.Rows.Count);

                int actualIndex = 0;

                foreach (BxPPSDataSet.PurchaseOrderLineExtensionRow dataRow in dt.Rows)
                {
                    sbdt.AddCell(actualIndex, 0, BxCoreUtility.GetNormalizedColumnName(dt.MainProductCodeColumn), dataRow.MainProductCode);
                    sbdt.AddCell(actualIndex, 1, BxCoreUtility.GetNormalizedColumnName(dt.MainProductNameTransColumn), dataRow.MainProductNameTrans);
                    sbdt.AddCell(actualIndex, 2, BxCoreUtility.GetNormalizedColumnName(dt.MainProductQuantityTransColumn), BxCoreUtility.ToString(dataRow.MainProductQuantityTrans));
                    sbdt.AddCell(actualIndex, 3, BxCoreUtility.GetNormalizedColumnName(dt.ProductionOrderDueDateTransColumn), BxCoreUtility.ToString(dataRow.ProductionOrderDueDateTrans));
                    sbdt.AddCell(actualIndex, 4, BxCoreUtility.GetNormalizedColumnName(dt.ProductionOrderDocNumColumn), BxCoreUtility.ToString(dataRow.ProductionOrderDocNum));

                    // One extra database call per row turns the stored operation line entry into
                    // the line number shown in cell 5, so N result rows cost N further lookups.
                    int visualLineNumber = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetVisualLineNumberByObjEntry(App.DBConnectionParams, dataRow.ProductionOrderOperationLineID);

                    sbdt.AddCell(actualIndex, 5, BxCoreUtility.GetNormalizedColumnName(dt.ProductionOrderDocLineColumn), BxCoreUtility.ToString(visualLineNumber));
                    sbdt.AddCell(actualIndex, 6, BxCoreUtility.GetNormalizedColumnName(dt.OperationCodeColumn), dataRow.OperationCode);
                    sbdt.AddCell(actualIndex, 7, BxCoreUtility.GetNormalizedColumnName(dt.OperationNameTransColumn), dataRow.OperationNameTrans);
                    // The raw line ID is kept in the grid because the link handler reads it back
                    // from this column.
                    sbdt.AddCell(actualIndex, 8, BxCoreUtility.GetNormalizedColumnName(dt.ProductionOrderOperationLineIDColumn), dataRow.ProductionOrderOperationLineID);
                    sbdt.AddCell(actualIndex, 9, BxCoreUtility.GetNormalizedColumnName(dt.OperationDueDateTransColumn), BxCoreUtility.ToString(dataRow.OperationDueDateTrans));
                    // The due time is written in its display format rather than through
                    // BxCoreUtility.ToString.
                    sbdt.AddCell(actualIndex, 10, BxCoreUtility.GetNormalizedColumnName(dt.OperationDueTimeTransColumn), dataRow.OperationDueTimeTrans.SBODisplayFormat);
                    sbdt.AddCell(actualIndex, 11, BxCoreUtility.GetNormalizedColumnName(dt.OperationQuantityTransColumn), BxCoreUtility.ToString(dataRow.OperationQuantityTrans));
                    sbdt.AddCell(actualIndex, 12, BxCoreUtility.GetNormalizedColumnName(dt.InHouseQuantityTransColumn), BxCoreUtility.ToString(dataRow.InHouseQuantityTrans));
                    sbdt.AddCell(actualIndex, 13, BxCoreUtility.GetNormalizedColumnName(dt.SupplierColumn), dataRow.Supplier);
                    sbdt.AddCell(actualIndex, 14, BxCoreUtility.GetNormalizedColumnName(dt.SupplierNameTransColumn), dataRow.SupplierNameTrans);
                    sbdt.AddCell(actualIndex, 15, BxCoreUtility.GetNormalizedColumnName(dt.PlannedQuantityTransColumn), BxCoreUtility.ToString(dataRow.PlannedQuantityTrans));
                    sbdt.AddCell(actualIndex, 16, BxCoreUtility.GetNormalizedColumnName(dt.QuantityOnOrderColumn), BxCoreUtility.ToString(dataRow.QuantityOnOrder));
                    sbdt.AddCell(actualIndex, 17, BxCoreUtility.GetNormalizedColumnName(dt.QuantityReceivedColumn), BxCoreUtility.ToString(dataRow.QuantityReceived));
                    // The purchase order number is written only when the row has a purchase order
                    // entry. Otherwise cell 18 keeps the value InitRows gave it.
                    if (!dataRow.IsPurchaseOrderDocEntryEmpty())
                    {
                        sbdt.AddCell(actualIndex, 18, BxCoreUtility.GetNormalizedColumnName(dt.PurchaseOrderDocNumColumn), BxCoreUtility.ToString(dataRow.PurchaseOrderDocNum));
                    }
                    sbdt.AddCell(actualIndex, 19, BxCoreUtility.GetNormalizedColumnName(dt.PurchaseOrderDueDateTransColumn), BxCoreUtility.ToString(dataRow.PurchaseOrderDueDateTrans));
                    sbdt.AddCell(actualIndex, 20, BxCoreUtility.GetNormalizedColumnName(dt.PurchaseOrderDocDateTransColumn), BxCoreUtility.ToString(dataRow.PurchaseOrderDocDateTrans));

                    actualIndex++;
                }

                // The filled table is pushed back to the grid before the collapse level and column
                // widths are set, since both act on the loaded data.
                myOutsourceGrid.SetDataTableData(sbdt);
                myOutsourceGrid.AsGrid.CollapseLevel = 1;
                myOutsourceGrid.AutoResizeColumnsAndSetRowHeadersWidth();
            }
            finally
            {
                UnFreeze();
            }
        }

        #endregion

        #region ItemEvent

        public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Refresh reloads only after the click has been handled, not in the before-action
            // pass.
            if (!eventData.BeforeAction)
            {
                if (eventData.ItemUID == UID_Refresh)
                {
                    RefreshData();
                }
            }

            // The base handler runs for every click, including Refresh and OK.
            base.ItemEvent_Click(eventData, bubbleEvent);
        }

        public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            // Only the operation line ID column of this grid is handled here. For that column the
            // base handler is skipped in both the before and after passes.
            if (eventData.ItemUID == UID_OutsourceGrid && eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PurchaseOrderLineExtension.ProductionOrderOperationLineIDColumn))
            {
                if (!eventData.BeforeAction)
                {
                    // Passes the clicked row's operation line ID, as written by RefreshData, to
                    // the details form.
                    App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(myOutsourceGrid.GetValueString(eventData.ColUID, eventData.Row));
                }
            }
            else
            {
                base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);
            }
        }

        #endregion
    }
}
