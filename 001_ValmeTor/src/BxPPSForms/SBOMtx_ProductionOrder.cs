/*
 * Manages the component-row matrix of a production order form in SAP Business One, on top of a
 * shared BoM/production-order matrix base. It maps matrix columns to production-order line fields
 * and reacts to choose-from-list, click, double-click, focus and validate events. It keeps a
 * dictionary of production-order operation objects keyed by each row's BxID; entries are loaded
 * lazily from the database, created when an operation item is picked, or built when a BoM is
 * expanded into rows. Before an add or update, AboutToAddOrUpdateProdOrder runs ordered
 * validations through a wrapper that reads the matrix either from an XML snapshot or cell by cell
 * with per-row caches, and SaveProdOrderOperationData then stamps the saved order's identifiers on
 * every cached operation and persists them together. Most cell reads and writes branch on
 * App.Is_SBO2007_PL11_OR_SBO88_PL13, choosing either direct matrix access or the BxUIColumn
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.IO;

using BxLib;
using BxLibCore;
using BxExtensionModules;
using BxDALInterfaces;

using SAPbouiCOM;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSDALModules;
using BxPPSBLLModules;
using ValmeTor.BusinessServiceFramework;

using ItemsRow = BxPPSDataSets.BxPPSDataSet.ItemsRow;
using ItemsDataTable = BxPPSDataSets.BxPPSDataSet.ItemsDataTable;
using PDCBookingDataTable = BxPPSDataSets.BxPPSDataSet.PDCBookingDataTable;
using PDCBookingRow = BxPPSDataSets.BxPPSDataSet.PDCBookingRow;
using BoMOrProdOrderMatrixLineCache = BxPPSDataSets.BxPPSDataSet.BoMOrProdOrderMatrixLineCache;
using ProductionOrderOperationObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow;
using ProductionOrderOperationResourceRequirementsObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow;
using ProductionOrderOperationSuppliersObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow;
using MaCCCostAmountObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.MaCCCostAmountObjectRow;
using ProductTrees_LinesObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow;
using ProductTrees_LinesObjectList = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectList;
using ProductionOrders_LinesObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrders_LinesObjectRow;
using ProductionOrdersObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow;
using ProductTreesObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow;
using ProductTreeOperationObjectRow = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow;
using ProductTreeOperationObjectList = BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectList;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Production-order specialisation of the shared matrix base. The base resolves columns through
    /// the COLID overrides below, and this class adds the operation dictionary, the validation
    /// wrappers and the event handling specific to production orders. Several members share the
    /// mySetValueInProgress guard, so a write started from one setter makes every other guarded
    /// setter skip its write until the first one finishes.
    /// </summary>
    public class SBOMtx_ProductionOrder : SBOMtx_BoMOrProdOrder
    {
        /// <summary>
        /// Fixed UID of the planned quantity column. GetPlannedQuantityColumn looks it up on the
        /// live matrix, and the XML validation wrapper reads the same key out of its snapshot, so
        /// both paths depend on this value matching the form's column UID.
        /// </summary>
        public const String COLID_PlannedQuantity = "14";

        /// <summary>
        /// Casts the base container to the production order form; an explicit cast like this throws
        /// InvalidCastException if the matrix is ever hosted by a different form type, so this
        /// class assumes it only lives inside SBOFrm_ProductionOrder.
        /// </summary>
        public SBOFrm_ProductionOrder ContainerForm
        {
            get
            {
                return (SBOFrm_ProductionOrder)base.ContainerForm;
            }
        }

        /// <summary>
        /// Same cast applied to the parent form; the validation wrappers read header quantities,
        /// milestone data and booked operations through this property, so it must resolve to the
        /// production order form.
        /// </summary>
        public SBOFrm_ProductionOrder ParentProdOrderForm
        {
            get
            {
                return (SBOFrm_ProductionOrder)base.ParentForm;
            }
        }

        /// <summary>
        /// Fixed UIDs for the system columns; the base class locates columns by these values, so
        /// they must match the matrix definition of the form. User-defined columns further down
        /// derive their UID from the dataset column instead.
        /// </summary>
        public override String COLID_ItemCode { get { return "4"; } }

        public override String COLID_IssueMethod { get { return "9"; } }

        public override String COLID_BaseQuantity { get { return "2"; } }

        public override String COLID_Warehouse { get { return "10"; } }

        public override String COLID_UoM { get { return "11"; } }

        /// <summary>
        /// User-defined columns take their UID from the database name of the matching
        /// ProductionOrders_Lines dataset column, so the matrix UID and the stored field name stay
        /// tied together: changing the dataset column changes the UID looked up here.
        /// </summary>
        public override String COLID_RowImage { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RowImageColumn); } }
        public override String COLID_MilestoneType { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneTypeColumn); } }
        public String COLID_MilestoneGroup { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneGroupColumn); } }
        public override String COLID_RowType { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn); } }
        public String COLID_OpRef { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn); } }
        public String COLID_OutsourcedQuantityOnOrder { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.OutsourcedQuantityOnOrderColumn); } }
        public String COLID_PlannedOutsourcedQuantity { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.PlannedOutsourcedQuantityColumn); } }
        public override String COLID_BxID { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.BxIDColumn); } }
        public override String COLID_ProfitCenter { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.ProfitCenterColumn); } }
        public override String COLID_RejectedWarehouse { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RejectedWarehouseColumn); } }
        public override String COLID_Comment { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.CommentColumn); } }
        public override String COLID_DrawingPositionNumber { get { return BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.DrawingPosNumberColumn); } }
        /// <summary>
        /// Item type column UID; the XML wrapper parses this cell as an integer and throws if it is
        /// not set, and InitializeProdOrderRowsFromBoM uses the parsed type to tell BoM item rows
        /// from undefined rows.
        /// </summary>
        public override String COLID_ItemType { get { return "1880000002"; } }

        /// <summary>
        /// Shortcut to the application's service manager, used to open the BoM and production order
        /// business services.
        /// </summary>
        public BxPPSServiceManager ServiceManager
        {
            get { return App.ServiceManager; }
        }

        /// <summary>
        /// Column handles filled by FindColumns; the non-flag read/write paths and
        /// GetListOfNeededHiddenOrReadOnlyColumns dereference them, so FindColumns must have run
        /// first.
        /// </summary>
        private SAPbouiCOM.Column myOpRefColumn;
        private SAPbouiCOM.Column myMilestoneGroup;
        private SAPbouiCOM.Column myDueDate;
        private SAPbouiCOM.Column myDueTime;
        private SAPbouiCOM.Column myMRPResult;
        /// <summary>
        /// Backing store for ProdOrderOperations, keyed by the row's BxID (the operation code). It
        /// is created lazily by the property and set back to null by ClearProdOrderOperations.
        /// </summary>
        private BxDictionary<String, ProductionOrderOperationObjectRow> myProdOrderOperDict;
        private BxPPSDataSet.VVBOMRowTypeEnum myOriginalCFLRowType = 0;
        /// <summary>
        /// Row type captured in the before-phase of the item-code choose-from-list and passed to
        /// ImportInitialValuesFromItemMasterData in the after-phase; None means no override, so the
        /// type derived from the item is kept.
        /// </summary>
        private BxPPSDataSet.VVBOMRowTypeEnum myBeforeCFLRowType = BxPPSDataSet.VVBOMRowTypeEnum.None;
        /// <summary>
        /// Caches the item-code column's choose-from-list UID on the first choose-from-list event.
        /// </summary>
        private String myItemCodeColumnUID = null;
        /// <summary>
        /// Key is the integer parsed from header field "18" and Value the due date, as returned by
        /// GetProductionOrderDocumAndSeries; it is read when SaveProdOrderOperationData receives no
        /// production order, to build its error message.
        /// </summary>
        private KeyValuePair<Int32, DateTime> myDocNumBeingAddedOrUpdated;
        protected BxDictionary<String, Column> myExtraUserFieldColumnCache;
        /// <summary>
        /// Item lookup cache for validation, recreated at the start of each
        /// AboutToAddOrUpdateProdOrder and emptied by ClearCache; GetItemByItemCode dereferences
        /// it, so it must exist before that method runs.
        /// </summary>
        protected BxDictionary<String, ItemsRow> myLoadedItemCodesForValidate;
        /// <summary>
        /// Row number currently being removed by RemoveRow; zero or less means no removal in
        /// progress, and any other value makes a nested RemoveRow call return false without acting.
        /// </summary>
        protected int myRowBeingDeleted = 0;
        /// <summary>
        /// Row count snapshot; -1 means no snapshot, any other value is returned by RowCount as is,
        /// skipping the scan for trailing empty rows.
        /// </summary>
        protected int myRowCountValidateCached = -1;
        /// <summary>
        /// Rows queued for DeleteRows, which removes them starting from the last list element.
        /// </summary>
        protected List<int> myRowsToDelete = new List<int>();

        public SBOMtx_ProductionOrder(BxApplication app, BxUIComponent parent, SAPbouiCOM.Item sboMatrix)
            : base(app, parent, sboMatrix)
        {
        }

        /// <summary>
        /// Resolves the shared columns through the base, then the production-order specific ones by
        /// their database column names. The column handles are used by the hidden/read-only report
        /// and the cell accessors, so this has to run before them.
        /// </summary>
        protected override void FindColumns()
        {
            base.FindColumns();

            myOpRefColumn = base.FindColumn(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn));
            myMilestoneGroup = base.FindColumn(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneGroupColumn));
            myDueDate = base.FindColumn(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.DueDateColumn));
            myDueTime = base.FindColumn(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.DueTimeColumn));
            myMRPResult = base.FindColumn(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.MRPResultColumn));
            
            // Row image column width fixed at 20 after every column lookup.
            SetRowImgWidth();
        }

        /// <summary>
        /// Appends to the base lists the localized caption of every production-order column that is
        /// currently hidden or not editable; a column that is both hidden and read-only appears in
        /// both lists. Entries follow the order of the checks.
        /// </summary>
        protected override void GetListOfNeededHiddenOrReadOnlyColumns(List<String> hiddenColumns, List<String> readOnlyColumns)
        {
            base.GetListOfNeededHiddenOrReadOnlyColumns(hiddenColumns, readOnlyColumns);

            // Comment and drawing-position read-only checks come before the hidden checks, so
            // their captions lead the read-only entries this method adds.
            if (!myCommentsColumn.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.CommentColumn, true));
            if (!myDrawingPositionNumberColumn.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.DrawingPosNumberColumn, true));

            if (!myCommentsColumn.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.CommentColumn, true));
            if (!myDrawingPositionNumberColumn.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.DrawingPosNumberColumn, true));
            if (!myBxIDColumn.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.BxIDColumn,true));
            if (!myOpRefColumn.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn, true));
            if (!myMilestoneGroup.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneGroupColumn, true));
            if (!myMilestoneTypeColumn.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneTypeColumn, true));
            if (!myDueDate.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.DueDateColumn, true));
            if (!myDueTime.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.DueTimeColumn, true));
            if (!myMRPResult.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.MRPResultColumn, true));
            if (!myProfitCenterColumn.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.ProfitCenterColumn, true));
            if (!myRowImageColumn.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.RowImageColumn, true));
            if (!myRowTypeColumn.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn, true));
            if (!myRejectedWarehouseColumn.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.RejectedWarehouseColumn, true));
            if (!myItemTypeColumn.Visible)
                hiddenColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.ItemTypeSBOColumn, true));

            if (!myBxIDColumn.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.BxIDColumn, true));
            if (!myOpRefColumn.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn, true));
            if (!myMilestoneGroup.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneGroupColumn, true));
            if (!myMilestoneTypeColumn.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneTypeColumn, true));
            if (!myDueDate.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.DueDateColumn, true));
            if (!myDueTime.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.DueTimeColumn, true));
            if (!myMRPResult.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.MRPResultColumn, true));
            if (!myProfitCenterColumn.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.ProfitCenterColumn, true));
            if (!myRejectedWarehouseColumn.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.RejectedWarehouseColumn, true));
            if (!myRowTypeColumn.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn, true));
            if (!myItemTypeColumn.Editable)
                readOnlyColumns.Add(BxResourceManagerSet.Me.GetDataColumnCaption(BxPPSDataSet.Me.ProductionOrders_Lines.ItemTypeSBOColumn, true));
        }

        /// <summary>
        /// Writes a planned outsourced quantity as text. On the flag path the cell is set without a
        /// validation event, so the code itself switches an OK-mode form to update mode; forms in
        /// any other mode are left as they are. The other path goes through
        /// BxUIColumn.SetTextValue.
        /// </summary>
        protected void SetPlannedOutsourcingQuantity(Int32 row, Decimal val)
        {
            Column column = GetPlannedOutsourcingQuantityColumn();

            if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
            {
                Matrix.SetCellWithoutValidation(row, this.COLID_PlannedOutsourcedQuantity, BxCoreUtility.DecimalToString(val));
                if (ContainerForm.SBOForm.Mode == BoFormMode.fm_OK_MODE)
                    ContainerForm.SBOForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            else
                BxUIColumn.SetTextValue(App, column, row, BxCoreUtility.DecimalToString(val));
        }

        /// <summary>
        /// Same write pattern as SetPlannedOutsourcingQuantity, for the outsourced-on-order
        /// quantity column.
        /// </summary>
        protected void SetOutsourcedOnOrderQuantity(Int32 row, Decimal val)
        {
            Column column = GetOutsourcedOnOrderQuantityColumn();

            if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
            {
                Matrix.SetCellWithoutValidation(row, this.COLID_OutsourcedQuantityOnOrder, BxCoreUtility.DecimalToString(val));
                if (ContainerForm.SBOForm.Mode == BoFormMode.fm_OK_MODE)
                    ContainerForm.SBOForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            else
                BxUIColumn.SetTextValue(App, column, row, BxCoreUtility.DecimalToString(val));
        }

        /// <summary>
        /// Returns header field "18" parsed as an integer paired with the container form's due
        /// date; for example field text "23" gives Key 23. AboutToAddOrUpdateProdOrder stores the
        /// result for the later save step.
        /// </summary>
        public KeyValuePair<Int32, DateTime> GetProductionOrderDocumAndSeries()
        {
            String seriesS = ParentForm.GetFieldValue("18");
            DateTime dueDate = ContainerForm.GetDueDate();
            return new KeyValuePair<int, DateTime>(BxCoreUtility.IntParse(seriesS), dueDate);
        }

        /// <summary>
        /// Applied from FindColumns, so the width is reset whenever columns are looked up again.
        /// </summary>
        public void SetRowImgWidth()
        {
            myRowImageColumn.Width = 20;
        }

        /// <summary>
        /// Lazily creates the dictionary, so callers never get null; after ClearProdOrderOperations
        /// the next access starts again with an empty dictionary.
        /// </summary>
        protected BxDictionary<String, ProductionOrderOperationObjectRow> ProdOrderOperations
        {
            get
            {
                if (myProdOrderOperDict == null)
                    myProdOrderOperDict = new BxDictionary<string, ProductionOrderOperationObjectRow>();
                return myProdOrderOperDict;
            }
        }

        /// <summary>
        /// Count of cached operations, which grows as rows are loaded or created and is reset by
        /// ClearProdOrderOperations.
        /// </summary>
        public int ProdOrderOperationsCount
        {
            get
            {
                return ProdOrderOperations.Count;
            }
        }

        /// <summary>
        /// Rebuilds the base class's operation dictionary from a fresh instance with the same keys,
        /// casting each cached operation to the shared BoM/production-order operation row type.
        /// </summary>
        protected override void FillBoMOrProdOrderOperDict()
        {
            this.myBoMOrProdOrderOperDict = new BxDictionary<string, BxPPSDataSet.BoMOrProdOrderOperationRow>();
            foreach (string objEntry in ProdOrderOperations.Keys)
            {
                myBoMOrProdOrderOperDict.Add(objEntry, (BxPPSDataSet.BoMOrProdOrderOperationRow)ProdOrderOperations[objEntry]);
            }
        }

        /// <summary>
        /// Clears and drops every child collection of each cached operation, then clears and drops
        /// the dictionary itself. The collections are emptied, not only unreferenced, so any other
        /// holder of those collection objects sees them empty too. Nothing happens if the
        /// dictionary was never created.
        /// </summary>
        public void ClearProdOrderOperations()
        {
            if (null != myProdOrderOperDict)
            {
                foreach (KeyValuePair<String, ProductionOrderOperationObjectRow> kv in myProdOrderOperDict)
                {
                    if (null != kv.Value.CostAmounts)
                    {
                        kv.Value.CostAmounts.Clear();
                        kv.Value.CostAmounts = null;
                    }
                    if (null != kv.Value.Parameters)
                    {
                        kv.Value.Parameters.Clear();
                        kv.Value.Parameters = null;
                    }
                    if (null != kv.Value.PurchaseOrders)
                    {
                        kv.Value.PurchaseOrders.Clear();
                        kv.Value.PurchaseOrders = null;
                    }
                    if (null != kv.Value.ResourceRequirements)
                    {
                        kv.Value.ResourceRequirements.Clear();
                        kv.Value.ResourceRequirements = null;
                    }
                    if (null != kv.Value.Suppliers)
                    {
                        kv.Value.Suppliers.Clear();
                        kv.Value.Suppliers = null;
                    }
                }
                myProdOrderOperDict.Clear();
                myProdOrderOperDict = null;
            }
        }

        /// <summary>
        /// Writes the operation reference of a row, then reads it back and throws if the cell shows
        /// something else. A null value is written as "", rows of zero or less are ignored, and the
        /// whole call is skipped silently while another guarded set is running. The guard is
        /// released in finally, so a failed write does not leave it stuck.
        /// </summary>
        public void SetOpRef(Int32 row, String val)
        {
            if (val == null)
                val = "";

            if (row > 0)
            {
                if (!mySetValueInProgress)
                {
                    try
                    {
                        mySetValueInProgress = true;
                        // The direct write does not raise validation, so the form is switched from
                        // OK to update mode here by hand.
                        if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
                        {
                            Matrix.SetCellWithoutValidation(row, this.COLID_OpRef, val);
                            if (ContainerForm.SBOForm.Mode == BoFormMode.fm_OK_MODE)
                                ContainerForm.SBOForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else
                            BxUIColumn.SetTextValue(App, myOpRefColumn, row, val);
                    }
                    finally
                    {
                        mySetValueInProgress = false;
                    }

                    // The read-back runs after the guard is released and uses the same access path
                    // as the write; a cell that rejects or reformats the value turns into an
                    // exception naming the expected and found text.
                    String valRead = null;
                    if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
                    {
                        valRead = ((EditText)Matrix.GetCellSpecific(this.COLID_OpRef, row)).Value;
                    }
                    else
                        valRead = BxUIColumn.GetEditTextValue(myOpRefColumn, row);
                    if (valRead != val)
                        throw new Exception(BxPPSLocalization.L.CellValueForOpRefIsDifferentNewValueIsButFoundFormat(val, valRead));
                }
            }
        }

        /// <summary>
        /// Convenience overload that never forces the write.
        /// </summary>
        public void SetMilestoneGroup(Int32 row, String val)
        {
            SetMilestoneGroup(row, val, false);
        }

        /// <summary>
        /// Writes a row's milestone group with the same guard and read-back check as SetOpRef. On
        /// the non-flag path, when forceSet is false and the cell already holds the value, the
        /// method returns early; the finally still clears the guard but the read-back check is
        /// skipped.
        /// </summary>
        public void SetMilestoneGroup(Int32 row, String val, bool forceSet)
        {
            if (val == null)
                val = "";

            if (row > 0)
            {
                if (!mySetValueInProgress)
                {
                    try
                    {
                        mySetValueInProgress = true;
                        if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
                        {
                            Matrix.SetCellWithoutValidation(row, this.COLID_MilestoneGroup, val);
                            if (ContainerForm.SBOForm.Mode == BoFormMode.fm_OK_MODE)
                                ContainerForm.SBOForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else
                        {
                            if (!forceSet && BxUIColumn.GetEditTextValue(myMilestoneGroup, row) == val)
                                return;
                            BxUIColumn.SetTextValue(App, myMilestoneGroup, row, val);
                        }
                    }
                    finally
                    {
                        mySetValueInProgress = false;
                    }

                    String valRead = null;
                    if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
                    {
                        valRead = ((EditText)Matrix.GetCellSpecific(this.COLID_MilestoneGroup, row)).Value;
                    }
                    else
                        valRead = BxUIColumn.GetEditTextValue(myMilestoneGroup, row);
                    if (valRead != val)
                        throw new Exception(BxPPSLocalization.L.CellValueForMilestoneGroupIsDifferentNewValueIsButFoundFormat(val, valRead));
                }
            }
        }

        /// <summary>
        /// Each of these getters looks the column up on every call instead of caching a handle.
        /// </summary>
        protected SAPbouiCOM.Column GetPlannedQuantityColumn()
        {
            return base.FindColumn(COLID_PlannedQuantity);
        }

        protected SAPbouiCOM.Column GetPlannedOutsourcingQuantityColumn()
        {
            return base.FindColumn(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.PlannedOutsourcedQuantityColumn));
        }

        protected SAPbouiCOM.Column GetOutsourcedOnOrderQuantityColumn()
        {
            return base.FindColumn(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.OutsourcedQuantityOnOrderColumn));
        }

        /// <summary>
        /// Draws the next sequence code from the BoM business service.
        /// </summary>
        protected String GetNextSeqNumber()
        {
            return ServiceManager.OpenBxPPSBSBOM().GetNextSequence();
        }

        /// <summary>
        /// Returns null for row zero or less and for any exception while reading, so null means no
        /// readable cell while "" means an empty one.
        /// </summary>
        protected String GetMilestoneGroup(Int32 row)
        {
            try
            {
                if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
                {
                    return row > 0 ? ((EditText)Matrix.GetCellSpecific(this.COLID_MilestoneGroup, row)).Value : null;
                }
                else
                    return row > 0 ? BxUIColumn.GetEditTextValue(myMilestoneGroup, row) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same null contract as GetMilestoneGroup, for the operation reference cell.
        /// </summary>
        protected String GetOpRef(Int32 row)
        {
            try
            {
                if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
                {
                    return row > 0 ? ((EditText)Matrix.GetCellSpecific(this.COLID_OpRef, row)).Value : null;
                }
                else
                    return row > 0 ? BxUIColumn.GetEditTextValue(myOpRefColumn, row) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Always reads through the column helper, whatever the flag. Rows of zero or less and any
        /// exception while reading or parsing give 0, so an unreadable cell is indistinguishable
        /// from a zero quantity.
        /// </summary>
        protected Decimal GetPlannedQuantity(Int32 row)
        {
            try
            {
                return row > 0 ? BxCoreUtility.DecimalParse(BxUIColumn.GetEditTextValue(GetPlannedQuantityColumn(), row)) : 0M;
            }
            catch (Exception)
            {
                return 0M;
            }
        }

        /// <summary>
        /// Reads the planned outsourced quantity with the usual flag branching; non-positive rows
        /// and any failure give 0.
        /// </summary>
        protected Decimal GetPlannedOutsourcingQuantity(Int32 row)
        {
            try
            {
                if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
                {
                    return row > 0 ? BxCoreUtility.DecimalParse(((EditText)Matrix.GetCellSpecific(this.COLID_PlannedOutsourcedQuantity, row)).Value) : 0M;
                }
                else
                    return row > 0 ? BxCoreUtility.DecimalParse(BxUIColumn.GetEditTextValue(GetPlannedOutsourcingQuantityColumn(), row)) : 0M;
            }
            catch (Exception)
            {
                return 0M;
            }
        }

        /// <summary>
        /// Same pattern for the outsourced-on-order quantity; 0 for non-positive rows or any
        /// failure.
        /// </summary>
        protected Decimal GetOutsourcedOnOrderQuantity(Int32 row)
        {
            try
            {
                if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
                {
                    return row > 0 ? BxCoreUtility.DecimalParse(((EditText)Matrix.GetCellSpecific(this.COLID_OutsourcedQuantityOnOrder, row)).Value) : 0M;
                }
                else
                    return row > 0 ? BxCoreUtility.DecimalParse(BxUIColumn.GetEditTextValue(GetOutsourcedOnOrderQuantityColumn(), row)) : 0M;
            }
            catch (Exception)
            {
                return 0M;
            }
        }

        /// <summary>
        /// Called after an operation object has changed; it writes a debug line and moves the
        /// parent form from Ok to update mode so the change is recognised as pending. No matrix
        /// cell is written here.
        /// </summary>
        public void UpdateRowDataFromnBO(ProductionOrderOperationObjectRow bo, Int32 row)
        {
            App.DebugWriteLine(BxPPSLocalization.L.DataRowUpdatedForFormat(bo.OperationCode));

            if (ParentForm.FormMode == BxFormMode.Ok)
                ParentForm.FormMode = BxFormMode.MODE_UPDATE;
        }

        /// <summary>
        /// Handles the item-code choose-from-list. In the before-phase it stores the current row
        /// type and filters the list for that type. The after-phase runs twice: the first,
        /// non-delayed delivery only queues the event with the event delayer, and the delayed
        /// delivery imports each picked item into the matrix.
        /// </summary>
        public override void ItemEvent_ChooseFromList(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (myItemCodeColumnUID == null)
                myItemCodeColumnUID = myItemCodeColumn.ChooseFromListUID;

            // Returns without touching bubbleEvent, so the event continues with default processing
            // when this condition holds.
            if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
                return;

            // While the form is updating, the choose-from-list is cancelled outright.
            if (GetBxForm().UpdatingInProgress)
            {
                bubbleEvent.Value = false;
            }
            else
            {
                BxChooseFromListEvent bxEvent = (BxChooseFromListEvent)eventData;
                // Only the item-code column is handled; choose-from-lists on other columns pass
                // through unchanged.
                if (eventData.ColUID == myItemCodeColumn.UniqueID)
                {
                    if (bxEvent.BeforeAction)
                    {
                        // The row type picks the filter conditions for the list and is remembered
                        // so the after-phase can reapply it to non-operation items.
                        BxPPSDataSet.VVBOMRowTypeEnum rowType = GetRowType(eventData.Row);
                        this.myBeforeCFLRowType = rowType;
                        SAPbouiCOM.Conditions formConditions = this.App.ServiceManager.OpenBxPPSBSBOM().GetCFLConditionsForBoMRowType(rowType);
                        SBOFormChooseFromLists.Item(myItemCodeColumn.ChooseFromListUID).SetConditions(formConditions);
                    }
                    else
                    {
                        if (eventData.Delayed)
                        {
                            try
                            {
                                // Item i of a multi-selection goes to row eventData.Row + i;
                                // picking three items from row 5 fills rows 5, 6 and 7. The
                                // components folder is selected for each import if it was not
                                // already and unselected again afterwards.
                                for (int i = 0; i < bxEvent.RowCount; i++)
                                {
                                    String itemCode = bxEvent.CFLMultiResult(0, i);
                                    App.IncrementProgressBar();
                                    Boolean wasComponentsFolderSelected = this.ParentProdOrderForm.IsComponentsFolderSelected();
                                    if (!wasComponentsFolderSelected)
                                        ParentProdOrderForm.SelectComponentsOrSummaryFolder(true);
                                    ImportInitialValuesFromItemMasterData(itemCode, eventData.Row + i,this.myBeforeCFLRowType);
                                    if (!wasComponentsFolderSelected)
                                        ParentProdOrderForm.SelectComponentsOrSummaryFolder(false);
                                }
                            }
                            finally
                            {
                                // The progress bar is stopped in finally so a failing import does
                                // not leave it running.
                                App.StopProgressBar();
                            }
                        }
                        else
                        {
                            // The event is queued with the type "65211" and replayed later as a
                            // delayed event, which reaches the loop above.
                            App.EventDelayer.Add(BxEventTypes.PoForm_CFLSelection, false, "65211", eventData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives every row a fresh BxID so the order's lines no longer share identifiers with their
        /// source. Operation rows get a database copy of their operation under a new code; other
        /// rows get a new sequence number. Cached operations are cleared first, and every row's
        /// operation reference and quantity columns are reset afterwards.
        /// </summary>
        public void DuplicateAllRows()
        {
            ClearProdOrderOperations();
            ContainerForm.Freeze();
            try
            {
                // Only consecutive rows sharing a BxID share the new one. IDs A, A, B become X, X,
                // Y; IDs A, B, A become X, Y, Z, because the third row is compared with B only.
                String lastBxID = "";
                String newObjEntry = "";

                int rowCount = RowCount;
                var prodWrapper = GetProdWrapper();
                for (int row = 1; row <= rowCount; row++)
                {
                    String rowBxID = prodWrapper.GetBxID(row);
                    BxPPSDataSet.VVBOMRowTypeEnum rowType = prodWrapper.GetRowType(row);

                    if (!BxUIComponentBase.IsEmpty(rowBxID))
                    {
                        if (rowBxID == lastBxID)
                        {
                            SetBxID(row, newObjEntry);
                        }
                        else
                        {
                            lastBxID = rowBxID;
                            if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime) //must duplicate the operation data
                            {
                                // LoadProdOrderOperationFromDB caches the operation under its old
                                // code, throwing if it is missing; that entry is removed so the
                                // dictionary holds only the duplicate under its new code.
                                ProductionOrderOperationObjectRow bo = LoadProdOrderOperationFromDB(rowBxID);
                                ProdOrderOperations.Remove(bo.Code);
                                bo = this.ServiceManager.OpenBxPPSBSProductionOrder().DuplicateProdOrderLineOperation(bo);
                                SetBxID(row, bo.Code);
                                ProdOrderOperations.Add(bo.Code, bo);
                                newObjEntry = bo.Code;
                            }
                            else
                            {
                                newObjEntry = BxPPS_BLL.BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetSequenceService().GetNextNumber();
                                SetBxID(row, newObjEntry);
                            }
                        }
                    }

                    SetOpRef(row, ""); //OP must be set to empty string
                    ResetQuantityColumnValues(row); //we must reset the quantity in order to error when empty in the validateAll
                }
            }
            finally
            {
                // Unfreezing and redrawing happen in finally, so the form is not left frozen if
                // duplication throws.
                ContainerForm.UnFreeze();
                ContainerForm.RedrawScreen();
            }
        }

        /// <summary>
        /// Loads, inside one read-only transaction, the operation object of every operation row
        /// that is not cached yet. On any failure the transaction is rolled back and the error
        /// rethrown with the same message and the original as inner exception.
        /// </summary>
        public void LoadAllProdOrderOperationsIfNotExist()
        {
            using(new BXPerformanceBottleneckDetector("LoadAllProdOrderOperationsIfNotExist", 0d))
            using(BxPPSDALModule module = BxPPS_DAL.BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
            using (BxIADONETTransaction tx = App.BLLModulesManager.GetBLLModule().StartADONETReadOnlyTransaction(module, App.DBConnectionParams))
            {
                try
                {
                    var prodWrapper = GetProdWrapper();
                    int rowCount = prodWrapper.RowCount;
                    for (int row = 1; row <= rowCount; row++)
                    {
                        // Only ProductionJobTime rows have operation objects; material rows are
                        // skipped.
                        if (prodWrapper.GetRowType(row) == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime)
                        {
                            String bxID = prodWrapper.GetBxID(row);
                            if (!ProdOrderOperations.ContainsKey(bxID))
                            {
                                LoadProdOrderOperation(bxID, row, module, tx);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    tx.Rollback();
                    throw new Exception(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Overload without a DAL module or transaction; the inner method then queries on its own
        /// connection.
        /// </summary>
        protected void LoadProdOrderOperation(String objEntry, Int32 row)
        {
            LoadProdOrderOperation(objEntry, row, null, null);
        }

        /// <summary>
        /// Uses the transactional query only when both a DAL module and a transaction are given,
        /// otherwise the standalone one. When nothing is found, an operation row throws while a
        /// material row only shows a status message and nothing is cached for that ID.
        /// </summary>
        protected void LoadProdOrderOperation(String objEntry, Int32 row, BxPPSDALModule dal, BxIADONETTransaction tx)
        {
            ProductionOrderOperationObjectRow prodOrderOp;
            if (null == dal || null == tx)
                prodOrderOp =
                    App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(
                        App.DBConnectionParams, objEntry, true, true);
            else
                prodOrderOp =
                    App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCodeInner(
                        objEntry, true, true, dal, tx);
            if (prodOrderOp == null)
            {
                if(IsOperationRow(row))
                    throw new Exception(BxPPSLocalization.L.NoProductionOrderOperationFoundForCodeFormat(objEntry));
                App.ShowBlueText(BxPPSLocalization.L.NoOperationDetailsAvailableForMaterialRow);
            }
            else
            {
                ProdOrderOperations.Add(objEntry, prodOrderOp);
            }
        }

        /// <summary>
        /// Always queries the database, throws if the code is unknown, caches the result under the
        /// code and returns it; callers in this class check ContainsKey first or remove the entry
        /// afterwards.
        /// </summary>
        protected ProductionOrderOperationObjectRow LoadProdOrderOperationFromDB(String code)
        {
            ProductionOrderOperationObjectRow prodOrderOper = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(App.DBConnectionParams, code, true, true);
            if (prodOrderOper == null)
                throw new Exception(BxPPSLocalization.L.NoProductionOrderOperationFoundForCodeFormat(code));
            ProdOrderOperations.Add(code, prodOrderOper);
            return prodOrderOper;
        }

        /// <summary>
        /// Reports whether an operation row counts as booked. With justThisRow, it is true when any
        /// booking that is not undone references this row's BxID. Without it, the row is compared
        /// by position with the operation of the last booking in the sorted result, using the order
        /// of the parent form's Operations keys: with keys A, B, C and the last booking on C, row A
        /// gives true and row C false. Non-operation rows give false.
        /// </summary>
        public Boolean IsPDCBookingForOperationRow(Int32 row, Boolean justThisRow)
        {
            if (IsOperationRow(row))
            {
                String opDocNum = GetBxID(row);
                String lastBookedOpDocNum = null;
                List<String> opDocNumList = new List<string>(this.ParentProdOrderForm.Operations.Keys);
                if (!justThisRow)
                {
                    
                    PDCBookingDataTable table = App.BLLModulesManager.GetPDCBLLModule()
                                                     .PDCBookingsQueryByProdOrderDocEntrySorted(App.DBConnectionParams,
                                                                                                this.ParentProdOrderForm.
                                                                                                    GetProductionOrderDocEntry
                                                                                                    (),true);
                    // With no bookings, lastBookedOpDocNum stays null, IndexOf returns -1 and the
                    // comparison is false.
                    if (null != table && table.Count > 0)
                        lastBookedOpDocNum = table[table.Count - 1].ProductionOrderOperationID;
                    if (opDocNumList.IndexOf(opDocNum) < opDocNumList.IndexOf(lastBookedOpDocNum))
                    {
                        return true;
                    }
                }
                else
                {
                    PDCBookingDataTable table = App.BLLModulesManager.GetPDCBLLModule()
                                                    .PDCBookingsQueryByProdOrderDocEntrySorted(App.DBConnectionParams,
                                                                                               this.ParentProdOrderForm.
                                                                                                   GetProductionOrderDocEntry
                                                                                                   (),false);

                    // Distinct list of operation IDs that have at least one booking not marked
                    // undone.
                    List<String> opUsedInProdList = new List<string>();
                    foreach (PDCBookingRow booking in table)
                        if (!booking.IsUndone && !opUsedInProdList.Contains(booking.ProductionOrderOperationID))
                            opUsedInProdList.Add(booking.ProductionOrderOperationID);

                    return opUsedInProdList.Contains(opDocNum);
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the operation details form for an operation row, after the license check and only
        /// when the row has an item code. Editability depends on the stored order status: "L" is
        /// read-only; "R" is read-only when earlier bookings exist and the configuration does not
        /// allow editing booked operations; every other case is editable. Without Production Base
        /// enabled, an editable operation is forced read-only with an error message.
        /// </summary>
        protected void OpenProdOrderOperationDetailsForm(int row)
        {
            if (!this.App.CheckBXPPSBasicLicenseAndShowIfErrorInStatus())
                return;

            String itemCode = GetItemCode(row);
            if (!BxCoreUtility.IsEmpty(itemCode))
            {
                String bxID = GetBxID(row);
                BxPPSDataSet.VVBOMRowTypeEnum rowType = GetRowType(row);
                if (!BxCoreUtility.IsEmpty(bxID) 
                    && rowType == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime)
                {
                    // A missing operation is loaded here; for an operation row whose code is
                    // unknown, LoadProdOrderOperation throws before the lookup.
                    if (!ProdOrderOperations.ContainsKey(bxID))
                    {
                        LoadProdOrderOperation(bxID, row);
                    }
                    ProductionOrderOperationObjectRow prodOrderOperDetails = ProdOrderOperations[bxID];
                    if (null != prodOrderOperDetails)
                    {
                        String prodOrderStatus = ContainerForm.OriginalProductionOrderStatus;
                        if (prodOrderStatus == "C"
                            || prodOrderStatus == "L"
                            || prodOrderStatus == "R")
                        {
                            if ((prodOrderStatus == "R"
                                && IsPDCBookingForOperationRow(row,false)
                                && !ServiceManager.ConfigService.ProductionOrderOperationEditableIfHasBookings)
                                || prodOrderStatus == "L")
                                prodOrderOperDetails.IsEditableTrans = false;
                            else
                                prodOrderOperDetails.IsEditableTrans = true;
                        }
                        else
                        {
                            prodOrderOperDetails.IsEditableTrans = true;
                        }

                        if(!ModuleSettings.ProductionBaseEnabled)
                        {
                            
                            if (prodOrderOperDetails.IsEditableTrans)
                            {
                                App.ShowErrorText(BxPPSLocalization.L.ThisFormIsOnlyEditableInBXCore);
                                prodOrderOperDetails.IsEditableTrans = false;
                            }
                        }
                        // The details form receives this matrix, the operation object and the row,
                        // and the parent form is disabled while it is open.
                        ParentForm.DisableForServerForm(new Frm_ProdOrderOperationDetails(App, this,
                                                                             prodOrderOperDetails, row));
                    }
                }
                else
                    App.ShowBlueText(BxPPSLocalization.L.MaterialLineOptionsAvailableOnlyForOperationLines);
            }
        }

        /// <summary>
        /// Double-clicks on the header row are cancelled. A before-action double-click on column
        /// "0" opens the operation details and cancels the default handling; every other
        /// double-click goes to the base.
        /// </summary>
        public override void ItemEvent_DoubleClick(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (eventData.Row == 0)
            {
                bubbleEvent.Value = false;
                return;
            }

            if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
                return;

            if (
                (eventData.ColUID == "0") &&
                eventData.BeforeAction)
            {
                OpenProdOrderOperationDetailsForm(eventData.Row);
                bubbleEvent.Value = false;
            }
            else
            {
                base.ItemEvent_DoubleClick(eventData, bubbleEvent);
            }
        }

        /// <summary>
        /// After the base handler accepts the focus, and unless a guarded set is running, focusing
        /// the row type column checks whether the type may change and tabs away if not; columns in
        /// IsColumnDisabledInMatrix are skipped with a tab.
        /// </summary>
        public override void ItemEvent_GotFocus(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
                return;

            base.ItemEvent_GotFocus(eventData, bubbleEvent);
            if (bubbleEvent.Value && !mySetValueInProgress)
            {
                if (eventData.ColUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn))
                {
                    ValidateRowType(eventData,bubbleEvent);
                    if (!bubbleEvent.Value) this.ContainerForm.PressTab();
                }
                else if (IsColumnDisabledInMatrix(eventData.ColUID))
                {
                    //Press tab in order to skip disabled column
                    this.ContainerForm.PressTab();
                }
            }
        }

        /// <summary>
        /// Runs after the base validation and only if it passed. For base or planned quantity edits
        /// on job time rows, the before-phase rejects values of zero or less, and the after-phase
        /// recomputes the operation's job time from the new base quantity.
        /// </summary>
        public override void ItemEvent_Validate(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (this.App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
                return;

            base.ItemEvent_Validate(eventData, bubbleEvent);
            if (bubbleEvent.Value == true) //if the base class did not deny the action
            {
                if (eventData.ColUID == COLID_BaseQuantity
                         || eventData.ColUID == COLID_PlannedQuantity)
                {
                    if (eventData.BeforeAction)
                    {
                        // Both quantities are checked even if only one was edited, so a job time
                        // row with either at zero cannot be left.
                        if (GetRowType(eventData.Row) == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime)
                        {
                            if(GetBaseQuantity(eventData.Row) <= 0 || GetPlannedQuantity(eventData.Row) <= 0)
                            {
                                App.ShowErrorText(BxPPSLocalization.L.JobTimeMustBeGreaterThan0);
                                bubbleEvent.Value = false;
                            }
                        }
                    }
                    else
                    {
                        String itemCode = GetItemCode(eventData.Row);
                        if (!BxCoreUtility.IsEmpty(itemCode))
                        {
                            BxPPSDataSet.VVBOMRowTypeEnum rowType = GetRowType(eventData.Row);
                            if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime)
                            {
                                String bxID = GetBxID(eventData.Row);
                                Decimal baseQuantity = GetBaseQuantity(eventData.Row);
                                String baseQuantityUoM = GetUoM(eventData.Row);
                                if (!ProdOrderOperations.ContainsKey(bxID))
                                    LoadProdOrderOperationFromDB(bxID);
                                ProductionOrderOperationObjectRow prodOrderOper =
                                    ProdOrderOperations[bxID];
                                if (prodOrderOper == null)
                                    throw new Exception(BxPPSLocalization.L.NoProdOrderOperationFoundForBxIDFormat(bxID));
                                BxUnitConversionModule unitConvModule = this.App.BLLModulesManager.GetUnitConversionModule();
                                // Example: a base quantity converting to 7200 base time units with
                                // TimeBase 3 gives 21600; TimeBase 0 is treated as 1. Old and new
                                // times are compared in the operation's time UoM, and only a
                                // difference updates JobTimeInSeconds and shows a message.
                                decimal baseQuantityInBaseTime = unitConvModule.ConvertToBaseTime(baseQuantity, baseQuantityUoM);
                                decimal newTimeInSeconds = baseQuantityInBaseTime * (prodOrderOper.TimeBase == 0 ? 1M : prodOrderOper.TimeBase);
                                decimal newConvertedTime = unitConvModule.ConvertFromBaseTime(newTimeInSeconds, prodOrderOper.OperationTimeUoM);
                                decimal currentConvertedTime = unitConvModule.ConvertFromBaseTime(prodOrderOper.JobTimeInSeconds, prodOrderOper.OperationTimeUoM);
                                if (currentConvertedTime != newConvertedTime)
                                {
                                    App.ShowBlueText(BxPPSLocalization.L.JobTimeHasBeenChangedFromToFormat(eventData.Row, currentConvertedTime, prodOrderOper.OperationTimeUoM, newConvertedTime, prodOrderOper.OperationTimeUoM));
                                    prodOrderOper.JobTimeInSeconds = newTimeInSeconds;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refuses a row type change by cancelling the event whenever the row already has an item
        /// code; the type can only be chosen on an empty row.
        /// </summary>
        protected void ValidateRowType(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            String itemCode = GetItemCode(eventData.Row);
            if (!BxCoreUtility.IsEmpty(itemCode))
            {
                App.ShowBlueText(BxPPSLocalization.L.CannotChangeRowTypeWhileItemCodeIsNotEmpty);
                bubbleEvent.Value = false;
            }
        }

        /// <summary>
        /// An after-action click on the row image opens the operation details. Before-action clicks
        /// on the row type column are validated and clicks on disabled columns are cancelled. The
        /// base click handler runs in every case afterwards, including after a cancellation.
        /// </summary>
        public override void ItemEvent_Click(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            if (App.IsNotProductionBaseAndPPSAddOnAlsoRunning)
                return;

            if (eventData.ColUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RowImageColumn) && !eventData.BeforeAction)
            {
                OpenProdOrderOperationDetailsForm(eventData.Row);
            }
            else
            {
                if (eventData.BeforeAction && !this.mySetValueInProgress)
                {
                    if (eventData.ColUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn))
                    {
                        ValidateRowType(eventData, bubbleEvent);
                    }
                    else if (IsColumnDisabledInMatrix(eventData.ColUID))
                    {
                        bubbleEvent.Value = false;
                    }
                }
            }
            base.ItemEvent_Click(eventData, bubbleEvent);
        }

        /// <summary>
        /// True for six columns: BxID, operation reference, rejected, rejected outsourced,
        /// completed outsourced and completed quantity. Click and focus handling use it to keep
        /// users out of those cells.
        /// </summary>
        protected bool IsColumnDisabledInMatrix(string colUID)
        {
            if (colUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.BxIDColumn))
            {
                return true;
            }
            else if (colUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn))
            {
                return true;
            }
            else if (colUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RejectedQuantityColumn))
            {
                return true;
            }
            else if (colUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RejectedOutsourcedQuantityColumn))
            {
                return true;
            }
            else if (colUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.CompletedOutsourcedQuantityColumn))
            {
                return true;
            }
            else if (colUID == BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.CompletedQuantityColumn))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a production order line from one BoM line and records the values to write later,
        /// keyed by the zero-based row (matrix row 3 becomes key 2), instead of writing cells now.
        /// Operation rows get their operation loaded if needed, validated and added to
        /// ProdOrderOperations under the line's BxID. The row type and its icon are set
        /// immediately.
        /// </summary>
        protected void SetCellValuesFromBoMRow(Int32 row, ProductTrees_LinesObjectRow bomLine, ItemsRow item, BxDictionary<Int32, String> bxIDsToSet, BxDictionary<Int32, BxPPSDataSet.VVMilestoneTypeEnum> milestoneTypesToSet, BxDictionary<Int32, String> profitCentersToSet, BxDictionary<Int32, String> rejectedWarehousesToSet, decimal plannedQuantity, decimal operationGranularity, String productCode, String seqNumber)
        {
            ProductionOrders_LinesObjectRow lineObj = new ProductionOrders_LinesObjectRow();
            BxPPSDataSet.VVBOMRowTypeEnum rowType = bomLine.RowType;

            // firstSeqCode is passed by reference to the BLL initialiser, which may advance it;
            // the same LongToSequence call also supplies the last argument.
            String firstSeqCode = BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).LongToSequence(-1L);
            if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime) //is a operation?
            {
                if (null == bomLine.Operation) //must load the operation details
                {
                    bomLine.Operation =
                        App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationGetByCode(
                            App.DBConnectionParams, bomLine.BxID, true, true);
                }
            }

            ProductionOrdersObjectRow prodOrder = new ProductionOrdersObjectRow();
            prodOrder.BaseQuantity = 1; //this is the new general configuration for the calculation of the operation times
            prodOrder.PlannedQuantitySBO = plannedQuantity; //main planned quantity
            prodOrder.OperationGranularity = operationGranularity;
            App.BLLModulesManager.GetProdOrderBLLModule().InitializeProdOrderLineFromBoMLineNew(App.DBConnectionParams, bomLine, ref lineObj, prodOrder, productCode, seqNumber, ref firstSeqCode, BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).LongToSequence(-1L), true, true);

            if (rowType == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime)
            {
                ProductionOrderOperationObjectRow operationLine = lineObj.ProductionOrdersOperation;
                if (operationLine == null)
                    throw new Exception(BxPPSLocalization.L.NoProductionOrderOperationInitializedForOperationRowFormat(row));
                BxPPSValidations.ProductionOrderOperation_Validate(this.App.BxPPSDIApplication, operationLine, false);
            }
            // These dictionaries are filled for every item row; the second pass of
            // InitializeProdOrderRowsFromBoM indexes them with the same zero-based row.
            bxIDsToSet.Add(row - 1, lineObj.BxID);
            milestoneTypesToSet.Add(row - 1, lineObj.MilestoneType);
            if (bomLine.RowType == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime)
            {
                ProdOrderOperations.Add(lineObj.BxID, lineObj.ProductionOrdersOperation);
            }
            profitCentersToSet.Add(row - 1, bomLine.ProfitCenter);
            rejectedWarehousesToSet.Add(row - 1, bomLine.RejectedWarehouse);
            // Only an outsourced operation with an in-house quantity of exactly zero counts as
            // fully outsourced; outsourced with in-house 5 stays false. The flag is passed to
            // SetRowType.
            Boolean isOperAllOutsourced = false;
            if (lineObj.RowType == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime
                && lineObj.ProductionOrdersOperation != null
                && lineObj.ProductionOrdersOperation.IsOutsourced
                && lineObj.ProductionOrdersOperation.InHouseQuantity == decimal.Zero)
                isOperAllOutsourced = true;
            SetRowType(row, rowType, item, isOperAllOutsourced, true);
        }

        /// <summary>
        /// Product code of the order header, used as the BoM key and for new lines.
        /// </summary>
        protected String GetProductCode()
        {
            return ContainerForm.GetProductCode();
        }

        /// <summary>
        /// Takes a snapshot only when none exists, so a second call keeps the first count;
        /// ResetRowCountValidateCached discards it.
        /// </summary>
        public void SetRowCountValidateCached()
        {
            if (myRowCountValidateCached == -1)
                myRowCountValidateCached = this.RowCount;
        }

        public void ResetRowCountValidateCached()
        {
            myRowCountValidateCached = -1;
        }

        /// <summary>
        /// Returns the snapshot when one is set. Otherwise it scans from the last matrix row
        /// upwards and returns the last row that has an item code: ten rows with codes in 1 to 7
        /// give 7. When no row has an item code the loop never breaks and the base count is
        /// returned unchanged.
        /// </summary>
        public override int RowCount
        {
            get
            {
                if (myRowCountValidateCached != -1)
                    return myRowCountValidateCached;
                int rowCount = base.RowCount;
                for (int row = rowCount; row >= 1; row--)
                {
                    String itemCode = GetItemCode(row);
                    if (!BxUIComponentBase.IsEmpty(itemCode))
                    {
                        rowCount = row;
                        break;
                    }
                }
                return rowCount;
            }
        }

        /// <summary>
        /// Drops cached operations whose code is not the BxID of any current row. IDs are collected
        /// first and removed in a second loop, so the dictionary is not modified while its keys are
        /// enumerated.
        /// </summary>
        public void RemoveUnReferencedProdOrderOperations()
        {
            List<String> linesIDsRead = new List<string>();
            List<String> linesIDsToDelete = new List<string>();
            int rowCount = RowCount;
            int row = 1;
            for (; row <= rowCount; row++)
            {
                String bxID = GetBxID(row);
                if (!BxUIComponentBase.IsEmpty(bxID))
                    linesIDsRead.Add(bxID);
            }

            foreach (String docNum in ProdOrderOperations.Keys)
            {
                if (!linesIDsRead.Contains(docNum))
                    linesIDsToDelete.Add(docNum);
            }
            
            foreach (String docNumDel in linesIDsToDelete)
            {
                ProdOrderOperations.Remove(docNumDel);
            }
        }

        /// <summary>
        /// Imports a picked item into a row; an unknown item code does nothing. An operation item
        /// on a row without BxID creates a new operation with a fresh sequence code and sets BxID,
        /// milestone type and base quantity; a row that already has a BxID keeps it. A
        /// non-operation item drops any cached operation of the row and gets a new sequence BxID.
        /// Finally the row type is set and unreferenced operations are pruned.
        /// </summary>
        private void ImportInitialValuesFromItemMasterData(String itemCode, int row, BxPPSDataSet.VVBOMRowTypeEnum beforeCFLRowType)
        {
            App.IncrementProgressBar();
            ItemsRow item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
            if (null != item)
            {
                BxPPSDataSet.VVBOMRowTypeEnum rowType = BxPPSDataSet.VVBOMRowTypeEnum.None;
                var bxID = GetBxID(row);
                Boolean isOperAllOutsourced = false;

                var serviceManager = ServiceManager.OpenBxPPSBSProductionOrder();

                if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.ItemOperation) //is a operation
                {
                    rowType = BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime;

                    if (BxCoreUtility.IsEmpty(bxID)) //must create the operation details
                    {
                        String productCode = GetProductCode();
                        ProductionOrders_LinesObjectRow lineObj = new ProductionOrders_LinesObjectRow();
                        InitializeProdOrderLineFromOperationItem(item, ref lineObj, serviceManager.GetNextSeqNumber(), productCode);
                        ProductionOrderOperationObjectRow prodOrderOperationObj = lineObj.ProductionOrdersOperation;
                        // InitializeProdOrderLineFromOperationItem returns without creating an
                        // operation when no BoM exists for a normal order, and that surfaces here
                        // as this exception.
                        if (prodOrderOperationObj == null)
                            throw new Exception(BxPPSLocalization.L.NoNewOperationDetailsObjectInitializedForFormat(itemCode));
                        BxPPSValidations.ProductionOrderOperation_Validate(App.BxPPSDIApplication, prodOrderOperationObj, false);
                        bxID = prodOrderOperationObj.Code;

                        SetBxID(row, bxID);
                        SetMilestoneType(row, lineObj.MilestoneType);
                        // The base quantity is the job time computed by
                        // InitializeProdOrderLineFromOperationItem from the operation's time base.
                        if (row > 0) SetBaseQuantity(row, lineObj.BaseQuantitySBO);

                        ProdOrderOperations.Add(bxID, prodOrderOperationObj);

                        if (prodOrderOperationObj.IsOutsourced && prodOrderOperationObj.InHouseQuantity == decimal.Zero)
                            isOperAllOutsourced = true;
                    }
                }
                else
                {
                    if (!BxCoreUtility.IsEmpty(bxID)) //must remove the operation details
                    {
                        ProdOrderOperations.Remove(bxID);
                    }
                    bxID = serviceManager.GetNextSeqNumber();
                    SetBxID(row, bxID);
                    

                    // Inventory items of type Item become raw material; every other non-operation
                    // item stays None unless a type was chosen before the choose-from-list.
                    if (item.InventoryItemSBO
                        && item.ItemTypeSBO == BxPPSDataSet.VVItemTypeEnum.Item) //RM
                    {
                        rowType = BxPPSDataSet.VVBOMRowTypeEnum.RawMaterial;
                    }
                    // A row type stored before the choose-from-list wins over the one derived from
                    // the item, for non-operation items only.
                    if (beforeCFLRowType != BxPPSDataSet.VVBOMRowTypeEnum.None)
                        rowType = beforeCFLRowType;
                }
                SetRowType(row, rowType, item, isOperAllOutsourced);
                App.IncrementProgressBar();
                RemoveUnReferencedProdOrderOperations();
                App.IncrementProgressBar();
            }
        }

        /// <summary>
        /// Fills prodOrderLine from an operation item. For order type "P" the BoM line is built for
        /// quantity 1 and the line initialised by the production order service, whether or not a
        /// BoM exists. Otherwise the product's BoM is required: its quantity drives the BoM line
        /// and the BLL initialises the line; without a BoM an error is shown and the line is left
        /// untouched.
        /// </summary>
        public void InitializeProdOrderLineFromOperationItem(ItemsRow operationItem, ref ProductionOrders_LinesObjectRow prodOrderLine, String objEntry, string productCode)
        {
            ProductTreesObjectRow bom =
                App.BLLModulesManager.GetMasterDataBLLModule().ProductTreeGetByProductCode(App.DBConnectionParams,
                                                                                           productCode);
            ProductTrees_LinesObjectRow bomLine = new ProductTrees_LinesObjectRow();
            if (bom == null || ContainerForm.GetProductionOrderType() == "P")
            //If no bom or is a special ProdOrder...create operation default values
            {
                if (ContainerForm.GetProductionOrderType() == "P")
                {
                    ServiceManager.OpenBxPPSBSBOM().InitializeBOMLineFromOperationItem(operationItem, ref bomLine, productCode, 1M);
                    String firstSeqCode = BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).LongToSequence(-1L);
                    ServiceManager.OpenBxPPSBSProductionOrder().InitializeProdOrderLineFromOperationItemNew(operationItem, ref prodOrderLine, null, ContainerForm.GetProductCode(), objEntry, ref firstSeqCode, BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).LongToSequence(-1L), true, true);
                    // The operation's planned quantity is always the header planned quantity, in
                    // both branches.
                    prodOrderLine.ProductionOrdersOperation.PlannedQuantity = ContainerForm.GetPlannedQuantity();
                }
                else
                {
                    App.ShowErrorText(BxPPSLocalization.L.CannotFindBoMForItemFormat(productCode));
                    return;
                }
            }
            else
                //if not, create depending on the bom data
            {
                ServiceManager.OpenBxPPSBSBOM().InitializeBOMLineFromOperationItem(operationItem, ref bomLine, productCode,
                                                                            bom.QuantitySBO);
                String firstSeqCode = BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).LongToSequence(-1L);

                App.BLLModulesManager.GetProdOrderBLLModule().InitializeProdOrderLineFromBoMLineNew(App.DBConnectionParams, bomLine, ref prodOrderLine, null, ContainerForm.GetProductCode(), objEntry, ref firstSeqCode, BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).LongToSequence(-1L), true, true);
                prodOrderLine.ProductionOrdersOperation.PlannedQuantity = ContainerForm.GetPlannedQuantity();
            }
            BxUnitConversionModule unitModule = App.BLLModulesManager.GetUnitConversionModule();
            // Base quantity is job time per time base converted into the item's inventory UoM;
            // JobTimeInSeconds 3600 with TimeBase 4 gives 900 base units before conversion, and
            // TimeBase 0 divides by 1.
            decimal time = (bomLine.Operation.TimeBase != 0 ? unitModule.ConvertFromBaseTime(bomLine.Operation.JobTimeInSeconds / bomLine.Operation.TimeBase, operationItem.InventoryUOMSBO) : unitModule.ConvertFromBaseTime(bomLine.Operation.JobTimeInSeconds / 1M, operationItem.InventoryUOMSBO));
            prodOrderLine.BaseQuantitySBO = time;
        }

        /// <summary>
        /// Fills BoM-derived data into rows already holding the BoM's items, with events disabled
        /// and the form frozen. A first pass builds each line object and collects values; a second
        /// writes BxIDs, milestone types, profit centers, rejected warehouses and extra user
        /// fields. Matrix rows are matched to BoM lines by line number, skipping undefined rows.
        /// </summary>
        public void InitializeProdOrderRowsFromBoM(String productNo, ProductTreesObjectRow bom, ProductTrees_LinesObjectList bomLinesExpanded)
        {
            ClearProdOrderOperations();

            // The extra-field column cache must be filled before the copier below calls
            // SetExtraFieldFromBoMRow.
            FillExtraUserFieldColumnCache(out myExtraUserFieldColumnCache);

            //this object will copy extra field in a deterministic way
            BxPPSBSProductionOrder.ExtraUserFieldsCopier extraUserFieldCopier =
                new BxPPSBSProductionOrder.ExtraUserFieldsCopier(App.BxPPSDIApplication,SetExtraFieldFromBoMRow);

            BxPerformanceTimer timer = new BxPerformanceTimer();
            try
            {
                App.EnableEvents = false;
                if (bom != null)
                {
                    // Fill the code dictionaries
                    ProductTrees_LinesObjectList bomLines = bomLinesExpanded;
                    List<String> itemCodesList = new List<string>();
                    BxDictionary<int, ProductTrees_LinesObjectRow> rowBoMDic = new BxDictionary<int, ProductTrees_LinesObjectRow>(); //Not initializing with String because it is possible for user to have duplicate line numbers
                    foreach (ProductTrees_LinesObjectRow bomLine in bomLines)
                    {
                        String itemCode = bomLine.ItemCodeSBO;
                        // Only item-type lines take part in the item lookup, and each code is
                        // queried once.
                        if (bomLine.TypeSBO == BxPPSDataSet.VVBOMItemTypeEnum.Item_39 && !itemCodesList.Contains(itemCode))
                            itemCodesList.Add(itemCode);
                        rowBoMDic.Add(bomLine.LineNumberSBO, bomLine);
                    }
                    ItemsDataTable itemRecords = App.BLLModulesManager.GetMasterDataBLLModule().
                                                   ItemsQueryByItemCodes(App.DBConnectionParams, itemCodesList);

                    int rowCount = RowCount;
                    // Range is one step per item row in each pass plus the final step; five rows
                    // give 11.
                    App.StartProgressBar(BxPPSLocalization.L.LoadingExtendedData, 2*rowCount + 1);

                    ParentForm.Freeze();
                    List<int> rowsToDelete = new List<int>();
                    BxDictionary<String, ItemsRow> itemsDict = new BxDictionary<string,ItemsRow>(BxCoreUtility.DictionaryEqualityComparer);
                    foreach (ItemsRow item in itemRecords)
                    {
                        itemsDict.Add(item.ItemCodeSBO, item);
                    }

                    List<String> operationsCodesList = new List<string>();
                    // Each BoM item line must have its code in itemsDict, or the lookup here
                    // fails; operation lines collect their BxIDs for one batch query.
                    foreach (ProductTrees_LinesObjectRow bomLine in bomLines)
                    {
                        if (bomLine.TypeSBO == BxPPSDataSet.VVBOMItemTypeEnum.Item_39
                            && itemsDict[bomLine.ItemCodeSBO].ItemRole ==
                            BxPPSDataSet.VVItemRoleEnum.ItemOperation)
                        {
                            operationsCodesList.Add(bomLine.BxID);
                        }
                    }
                    BxDictionary<String, ProductTreeOperationObjectRow> operationsDict
                        = new BxDictionary<string, ProductTreeOperationObjectRow>();
                    ProductTreeOperationObjectList operationsRecords = App.BLLModulesManager.GetBLLModule().
                                                                       ProductTreeOperationsGetByCodes(
                                                                           App.DBConnectionParams, operationsCodesList, true, true);
                    foreach (ProductTreeOperationObjectRow operation in operationsRecords)
                    {
                        operationsDict.Add(operation.Code, operation);
                    }
                    BxDictionary<int, String> bxIDsToSet = new BxDictionary<int, String>();
                    BxDictionary<int, BxPPSDataSet.VVMilestoneTypeEnum> milestoneTypesToSet =
                        new BxDictionary<int, BxPPSDataSet.VVMilestoneTypeEnum>();
                    BxDictionary<int, String> profitCentersToSet = new BxDictionary<int, String>();
                    BxDictionary<int, String> rejectedWarehousesToSet = new BxDictionary<int, String>();
                    decimal plannedQuantity = ContainerForm.GetPlannedQuantity();
                    decimal operationGranularity = ContainerForm.OperationGranularity;

                    String productCode = ContainerForm.GetProductCode();
                    var wrapper = GetProdWrapper();
                    var serviceManager = ServiceManager.OpenBxPPSBSProductionOrder();
                    string firstSeqCode, lastSeqCode;
                    // Obtains a block of sequence codes sized by the row count; firstSeqCode is
                    // advanced after each item row, so consecutive item rows receive consecutive
                    // codes.
                    serviceManager.GetSequenceBlock(rowCount, out firstSeqCode, out lastSeqCode);
                    int shift = 0;

                    for (int row = 0; row < rowCount; row++)
                    {
                        if (wrapper.GetItemType(row + 1) == BxPPSDataSet.VVBOMItemTypeEnum.Item_39) //If has ItemCode
                        {
                            String newItemCode = wrapper.GetItemCode(row + 1);
                            ProductTrees_LinesObjectRow bomLine = rowBoMDic[row - shift];
                            if (String.Compare(newItemCode, bomLine.ItemCodeSBO, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                                throw new Exception(BxPPSLocalization.L.ItemCodeInMatrixIsDifferentFromBoMRowItemForRowFormat(newItemCode, bomLine.ItemCodeSBO, row));

                            ItemsRow item = itemsDict[bomLine.ItemCodeSBO];

                            if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.ItemOperation)
                            {
                                bomLine.Operation = operationsDict[bomLine.BxID];
                            }
                            SetCellValuesFromBoMRow(row + 1, bomLine, item, bxIDsToSet, milestoneTypesToSet, profitCentersToSet,
                                                    rejectedWarehousesToSet, plannedQuantity, operationGranularity, productCode, firstSeqCode);
                            BxPPS_BLL.BxPPS_BLLModulesManager.Get(this.App.DBConnectionParams).IncrementSequence(ref firstSeqCode);
                            App.IncrementProgressBar();
                        }
                        else
                            if (wrapper.GetItemType(row + 1) == BxPPSDataSet.VVBOMItemTypeEnum.Item_Undefined) shift++;
                    }
                    // Second pass writes the values collected above, using the same shift logic to
                    // find each BoM line for the extra-field copy.
                    int realRow = 0;
                    shift = 0;
                    for (int row = 0; row < rowCount; row++)
                    {
                        if (wrapper.GetItemType(row + 1) == BxPPSDataSet.VVBOMItemTypeEnum.Item_39) //If has ItemCode
                        {
                            realRow = row + 1;
                            SetBxID(realRow, bxIDsToSet[row], true);
                            if (milestoneTypesToSet[row] != BxPPSDataSet.VVMilestoneTypeEnum.NonOperation) //If not defined in the bom, don't overwrite the bom in the production order
                                SetMilestoneType(realRow, milestoneTypesToSet[row], true);
                            // Empty profit centers and rejected warehouses from the BoM leave the
                            // matrix cell untouched.
                            if (!BxCoreUtility.IsEmpty(profitCentersToSet[row]))
                                base.SetCellValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.ProfitCenterColumn), realRow, profitCentersToSet[row]);
                            if (!BxCoreUtility.IsEmpty(rejectedWarehousesToSet[row]))
                                base.SetCellValue(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RejectedWarehouseColumn), realRow, rejectedWarehousesToSet[row]);
                            extraUserFieldCopier.CopyFromBOMLine(realRow, rowBoMDic[row - shift]);
                            App.IncrementProgressBar();
                        }
                        else
                            if (wrapper.GetItemType(row + 1) == BxPPSDataSet.VVBOMItemTypeEnum.Item_Undefined) shift++;
                    }
                    myRowsToDelete = rowsToDelete;
                    App.IncrementProgressBar();
                }
                else
                    App.ShowErrorText(BxPPSLocalization.L.CannotFindBoMForItemFormat(productNo));
            }
            finally
            {
                // Events are re-enabled in finally; the form is unfrozen and redrawn only if it is
                // still registered with the application, since the matrix may outlive it.
                App.EnableEvents = true;
                if (App.GetBxFormByID(this.SBOForm.UniqueID) != null)
                {
                    ParentForm.UnFreeze();
                    ParentForm.RedrawScreen();
                }
                App.StopProgressBar();
                App.DebugWriteLine(timer.ToString());
            }
        }

        /// <summary>
        /// Blanks five quantity cells: completed, completed outsourced, rejected, rejected
        /// outsourced and outsourced on order, so a duplicated row carries none of the source row's
        /// progress.
        /// </summary>
        protected void ResetQuantityColumnValues(Int32 row)
        {
            base.SetCellValue(BxPPSDataSet.Me.ProductionOrders_Lines.CompletedQuantityColumn.ColumnName, row, "");
            base.SetCellValue(BxPPSDataSet.Me.ProductionOrders_Lines.CompletedOutsourcedQuantityColumn.ColumnName, row, "");
            base.SetCellValue(BxPPSDataSet.Me.ProductionOrders_Lines.RejectedQuantityColumn.ColumnName, row, "");
            base.SetCellValue(BxPPSDataSet.Me.ProductionOrders_Lines.RejectedOutsourcedQuantityColumn.ColumnName, row, "");
            base.SetCellValue(BxPPSDataSet.Me.ProductionOrders_Lines.OutsourcedQuantityOnOrderColumn.ColumnName, row, "");
        }

        /// <summary>
        /// Only the comment and drawing-position columns are cached, so these are the only fields
        /// SetExtraFieldFromBoMRow can write.
        /// </summary>
        protected void FillExtraUserFieldColumnCache(out BxDictionary<string, Column> extraUserFieldColumnCache)
        {
            extraUserFieldColumnCache = new BxDictionary<String, Column>();
            String uid = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.CommentColumn);
            extraUserFieldColumnCache.Add(uid, FindColumn(uid));
            uid = BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.DrawingPosNumberColumn);
            extraUserFieldColumnCache.Add(uid, FindColumn(uid));
        }

        /// <summary>
        /// Writes an extra user field with the same guard and mode handling as the other setters,
        /// but without a read-back check; the call is skipped silently while another guarded set
        /// runs.
        /// </summary>
        public void SetExtraUserField(Int32 row, SAPbouiCOM.Column column, String sval)
        {
            if (!mySetValueInProgress)
            {
                try
                {
                    mySetValueInProgress = true;
                    if (App.Is_SBO2007_PL11_OR_SBO88_PL13)
                    {
                        Matrix.SetCellWithoutValidation(row, column.UniqueID, sval);
                        if (ContainerForm.SBOForm.Mode == BoFormMode.fm_OK_MODE)
                            ContainerForm.SBOForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else
                        BxUIColumn.SetTextValue(App, column, row, sval);
                }
                finally
                {
                    mySetValueInProgress = false;
                }
            }
        }

        /// <summary>
        /// Callback used by the extra-field copier: maps the dataset column to its cached matrix
        /// column by database name and writes the value.
        /// </summary>
        protected void SetExtraFieldFromBoMRow(Int32 row, System.Data.DataColumn dcolumn, String svalue)
        {
            SetExtraUserField(row, myExtraUserFieldColumnCache[BxCoreUtility.DBColumnName(dcolumn)], svalue);
        }

        /// <summary>
        /// Processes the queue from its last element, removing an entry only when RemoveRow
        /// succeeds; a failed removal is retried on the next iteration. The loop runs at most count
        /// plus one times, so for two queued rows there are three attempts and rows still failing
        /// stay queued. An ascending list is thus deleted from the highest row down, keeping lower
        /// row numbers valid.
        /// </summary>
        public void DeleteRows()
        {
            if (myRowsToDelete != null && myRowsToDelete.Count>0)
            {
                int row = myRowsToDelete.Count;
                while(row >=0 && myRowsToDelete.Count>0)
                {
                    if (RemoveRow(myRowsToDelete[myRowsToDelete.Count - 1]))
                    {
                        myRowsToDelete.RemoveAt(myRowsToDelete.Count - 1);
                    }
                    row--;
                }
            }
        }

        /// <summary>
        /// Removes a row by clicking its item-code cell to select it and activating menu item
        /// "1293". Any exception makes the result false. myRowBeingDeleted blocks a nested call
        /// while the menu action runs, and is reset on both outcomes because every exception is
        /// caught.
        /// </summary>
        protected bool RemoveRow(int row)
        {
            App.DebugWriteLine("Row to delete is " + row + " while row being deleted is " + myRowBeingDeleted);
            if (myRowBeingDeleted <= 0)
            {
                myRowBeingDeleted = row;
                bool deleted = true;
                try
                {
                    App.DebugWriteLine("Row is gona be clicked:" + row);
                    myItemCodeColumn.Cells.Item(row).Click(BoCellClickType.ct_Regular, 0);
                    App.DebugWriteLine("Row has been clicked:" + row);
                    App.ActivateMenuItem("1293");
                    App.DebugWriteLine("DeleteRow activated OK:" + row);
                }
                catch (Exception e)
                {
                    App.DebugWriteLine("DeleteRow throw exception for row " + row + " :" + e.Message);
                    deleted = false;
                }
                myRowBeingDeleted = 0;
                return deleted;
            }
            return false;
        }

        /// <summary>
        /// Loads all missing operations, then sets the planned quantity of each cached operation of
        /// an operation row to the given header quantity; rows whose operation is still missing are
        /// skipped.
        /// </summary>
        public void ReCalculateAllOperationPlannedQuantitiesAndCreateIfNotExist(decimal newProMainQuantity)
        {
            LoadAllProdOrderOperationsIfNotExist();

            int rowCount = RowCount;
            for (int row = 1; row <= rowCount; row++)
            {
                if (IsOperationRow(row))
                {
                    String bxID = GetBxID(row);
                    if (ProdOrderOperations.ContainsKey(bxID))
                    {
                        ProductionOrderOperationObjectRow prodOrderOper = ProdOrderOperations[bxID];
                        prodOrderOper.PlannedQuantity = newProMainQuantity;
                    }
                }
            }
        }

        /// <summary>
        /// Loads all missing operations, then recalculates supplier quantities for each cached
        /// operation of an operation row via the production order service.
        /// </summary>
        public void ReCalculateAllOperationSuppliersQuantitiesAndCreateIfNotExist(decimal newPrOMainQuantity, decimal mainProductProductionMultiple)
        {
            LoadAllProdOrderOperationsIfNotExist();

            int rowCount = RowCount;
            for (int row = 1; row <= rowCount; row++)
            {
                if (IsOperationRow(row))
                {
                    String bxID = GetBxID(row);
                    if (ProdOrderOperations.ContainsKey(bxID))
                    {
                        ProductionOrderOperationObjectRow prodOrderOper = ProdOrderOperations[bxID];
                        ReCalculateOperationSupplierQuantities(prodOrderOper, newPrOMainQuantity, mainProductProductionMultiple);
                    }
                }
            }
        }

        protected void ReCalculateOperationSupplierQuantities(ProductionOrderOperationObjectRow bo, decimal newPrOMainQuantity, decimal mainProductProductionMultiple)
        {
            ServiceManager.OpenBxPPSBSProductionOrder().ProdOrderOperation_ReCalculateOperationSupplierQuantitiesNew(bo, newPrOMainQuantity, mainProductProductionMultiple);
        }

        /// <summary>
        /// Stamps the saved order's document entry and number on every cached operation, resource
        /// requirement and supplier, and the entry only on cost amounts, then persists the whole
        /// dictionary in one create-or-update call and clears the cache. If that call throws, the
        /// cache is kept, so a retry still has the data.
        /// </summary>
        public void SaveProdOrderOperationData(ProductionOrdersObjectRow prodOrder)
        {
            // Progress range is one step per operation plus two.
            App.StartProgressBar(BxPPSLocalization.L.SavingExtendedData, ProdOrderOperations.Keys.Count + 2);
            try
            {
                if (prodOrder == null)
                    throw new Exception(BxPPSLocalization.L.NoProductionOrderFoundForDocNumFormat(myDocNumBeingAddedOrUpdated.Key + "/" + myDocNumBeingAddedOrUpdated.Value.ToString()));

                foreach (String code in ProdOrderOperations.Keys)
                {
                    App.IncrementProgressBar();
                    ProductionOrderOperationObjectRow opDetails = ProdOrderOperations[code];
                    opDetails.ProductionOrderDocEntry = prodOrder.AbsoluteEntrySBO;
                    opDetails.ProductionOrderDocNum = prodOrder.DocumentNumberSBO;
                    if (opDetails.ResourceRequirements != null)
                    {
                        foreach (ProductionOrderOperationResourceRequirementsObjectRow resourceRequirement in opDetails.ResourceRequirements)
                        {
                            resourceRequirement.ProductionOrderDocEntry = prodOrder.AbsoluteEntrySBO;
                            resourceRequirement.ProductionOrderDocNum = prodOrder.DocumentNumberSBO;
                        }
                    }
                    if (opDetails.Suppliers != null)
                    {
                        foreach (ProductionOrderOperationSuppliersObjectRow supplier in opDetails.Suppliers)
                        {
                            supplier.ProductionOrderDocEntry = prodOrder.AbsoluteEntrySBO;
                            supplier.ProductionOrderDocNum = prodOrder.DocumentNumberSBO;
                        }
                    }
                    if (opDetails.CostAmounts != null)
                    {
                        foreach (MaCCCostAmountObjectRow costAmount in opDetails.CostAmounts)
                        {
                            costAmount.ProductionOrder = prodOrder.AbsoluteEntrySBO;
                        }
                    }
                }
                App.BLLModulesManager.GetProdOrderBLLModule().ProductionOrderOperationCreateOrUpdate(App.DBConnectionParams, ProdOrderOperations, true, true, true);
                App.IncrementProgressBar();
                ClearProdOrderOperations();
            }
            finally
            {
                App.StopProgressBar();
            }
        }

        /// <summary>
        /// Write-only setter that lets the form replace the stored series/due-date pair.
        /// </summary>
        public KeyValuePair<Int32, DateTime> _DocNumBeingAddedOrUpdated
        {
            set
            {
                myDocNumBeingAddedOrUpdated = value;
            }
        }

        /// <summary>
        /// Empties the validation item cache and drops all cached operations and their child
        /// collections.
        /// </summary>
        public void ClearCache()
        {
            if (myLoadedItemCodesForValidate != null)
                myLoadedItemCodesForValidate.Clear();
            ClearProdOrderOperations();
        }

        /// <summary>
        /// Runs the pre-save validation chain in a fixed order, with events off, form frozen and
        /// the row count snapshotted. Row types are set first, since the material linking and later
        /// checks read them; operations are loaded before the outsourcing checks so every operation
        /// row has its object cached. Any validation exception passes through after the finally has
        /// restored events, the progress bar, the freeze and both row caches.
        /// </summary>
        public virtual void AboutToAddOrUpdateProdOrder(Boolean update)
        {
            using(new BXPerformanceBottleneckDetector("AboutToAddOrUpdateProdOrder", 0d))
            {
                try
                {
                    App.EnableEvents = false;
                    // RowCount is read before the assignment, so an existing snapshot is kept;
                    // otherwise the trailing-empty scan runs once here.
                    myRowCountValidateCached = RowCount;

                    var wrapper = GetProdWrapper();

                    myLoadedItemCodesForValidate = new BxDictionary<String, ItemsRow>();
                    myRowTypes = new BxDictionary<int, BxPPSDataSet.VVBOMRowTypeEnum>();

                    ContainerForm.Freeze();

                    App.StartProgressBar(BxPPSLocalization.L.ValidatingMatrixData, 4);

                    var serviceManager = ServiceManager.OpenBxPPSBSProductionOrder();
                    serviceManager.Validate_SetRowTypes(wrapper, update);
                    App.IncrementProgressBar();

                    serviceManager.Validate_LinkMaterialsToOperations(wrapper);

                    myDocNumBeingAddedOrUpdated = GetProductionOrderDocumAndSeries();

                    LoadAllProdOrderOperationsIfNotExist();
                    App.IncrementProgressBar();

                    serviceManager.Validate_OutsourcingQuantities(wrapper);
                    App.IncrementProgressBar();

                    serviceManager.Validate_UpdatePlannedOutsourcingQuantitiesForProducts(wrapper);

                    serviceManager.Validate_IssueMethod(wrapper, update);

                    serviceManager.Validate_BoMRowTypes(wrapper);
                    serviceManager.Validate_ProdOrderMilestoneGroupAndType(wrapper);
                    serviceManager.Validate_CompleteMilestoneGroups(wrapper);
                    serviceManager.Validate_CompleteMainProductMilestoneGroup(wrapper);

                    // The focus move only happens when the connection's SBOVersion value is at
                    // least 3.
                    if ((int)App.DBConnectionParams.SBOVersion >= 3)
                        this.ContainerForm.SetFocusToDueDateNoErrorMessage();
                    App.IncrementProgressBar();
                }
                finally
                {
                    App.EnableEvents = true;
                    App.StopProgressBar();
                    ContainerForm.UnFreeze();
                    myRowTypeCached = false;
                    myRowCountValidateCached = -1;
                }
            }
        }

        /// <summary>
        /// On SAP Business One 2007 or later it parses an XML snapshot, but falls back to the
        /// cell-by-cell wrapper when the snapshot's row count differs from RowCount; with 5 matrix
        /// rows and 6 parsed rows, the cell wrapper is used. Older versions always get the cell
        /// wrapper.
        /// </summary>
        public BxPPSBSProductionOrder.ProdOrderValidateWrapperBase GetProdWrapper()
        {
            BxPPSBSProductionOrder.ProdOrderValidateWrapperBase wrapper = null;
            bool freeRowsDetected = false;
            if (App.SBOVersionIs2007OrLater)
            {
                wrapper = new ProdOrderXMLValidateWrapper(this);
                freeRowsDetected = !(RowCount == wrapper.RowCount);
            }
            if ((wrapper == null)
                | freeRowsDetected)
            {
                wrapper = new ProdOrderValidateWrapper(this);
            }
            return wrapper;
        }

        /// <summary>
        /// Caches each looked-up item, including a null result, so a missing item code is queried
        /// only once per validation run.
        /// </summary>
        protected ItemsRow GetItemByItemCode(string itemCode)
        {
            if (!myLoadedItemCodesForValidate.ContainsKey(itemCode))
            {
                var item = App.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
                myLoadedItemCodesForValidate.Add(itemCode, item);
                return item;
            }
            return myLoadedItemCodesForValidate[itemCode];
        }

        /// <summary>
        /// Walks rows from last to first, so the list comes out in reverse order; rows without item
        /// code are skipped. Row numbers are stored zero-based, so rows 1 to 3 appear as 2, 1, 0.
        /// </summary>
        protected List<BoMOrProdOrderMatrixLineCache> GetCachedMatrixData()
        {
            List<BoMOrProdOrderMatrixLineCache> cache = new List<BoMOrProdOrderMatrixLineCache>();
            Int32 rowCount = RowCount;
            for (Int32 row = rowCount; row >= 1; row--)
            {
                String itemCode = GetItemCode(row);
                BxPPSDataSet.VVBOMRowTypeEnum rowType = GetRowType(row);
                decimal quantity = GetPlannedQuantity(row);
                BxPPSDataSet.VVMilestoneTypeEnum milestoneType = GetMilestoneType(row);
                String milestoneGroup = GetMilestoneGroup(row);
                String bxID = GetBxID(row);

                if (BxUIComponentBase.IsEmpty(itemCode))
                    continue;
                BoMOrProdOrderMatrixLineCache matrixLine = new BoMOrProdOrderMatrixLineCache(row - 1, itemCode, quantity,
                                                                                        rowType, milestoneType,
                                                                                        milestoneGroup, bxID);
                matrixLine.IssueMethod = GetIssueMethod(row);
                cache.Add(matrixLine);
            }
            return cache;
        }

        /// <summary>
        /// Gathers the order's date-check message and each operation row's message into one list.
        /// Operations are loaded first, since every operation row is looked up in
        /// ProdOrderOperations. Returns true and optionally shows a confirmation when nothing was
        /// found, otherwise false and optionally shows the list under a heading.
        /// </summary>
        internal bool ShowAllocationStatusMessage(bool showResultMessage)
        {
            LoadAllProdOrderOperationsIfNotExist();
            
            String errorMessageList = "";
            String checkResultMSG = this.ParentProdOrderForm.CheckProdOrderDatesAfterAllocationMessage();
            if(!BxUIComponentBase.IsEmpty(checkResultMSG))
                errorMessageList += checkResultMSG + "\n";
            
            Int32 rowCount = RowCount;
            for (Int32 row = 1; row <= rowCount; row++)
            {
                String bxID = GetBxID(row);
                if (GetRowType(row) == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime)
                {
                    ProductionOrderOperationObjectRow ope = ProdOrderOperations[bxID];
                    if (!BxUIComponentBase.IsEmpty(ope.Message))
                    {
                        errorMessageList += BxPPSLocalization.L.RowFormat(row.ToString()) + ope.Message + "\n";
                    }
                }
            }
            if (BxUIComponentBase.IsEmpty(errorMessageList))
            {
                if (showResultMessage)
                    App.MessageBox(BxPPSLocalization.L.NoAllocationErrorsInProductionOrder);
                return true;
            }
            else
            {
                errorMessageList = BxPPSLocalization.L.AllocationErrorList + "\n" + errorMessageList;
                if (showResultMessage)
                    App.MessageBox(errorMessageList);
                return false;
            }
        }

        /// <summary>
        /// Enforces two rules and throws at the first violation: a Milestone type is allowed only
        /// on operation rows, and an operation row may only have Milestone or NonOperation. A
        /// material row with NonOperation or any other non-milestone type passes.
        /// </summary>
        protected void ValidateProdOrderMilestoneGroupAndType(List<BoMOrProdOrderMatrixLineCache> matrixCached)
        {
            foreach (BoMOrProdOrderMatrixLineCache item in matrixCached)
            {
                if (item.MilestoneType == BxPPSDataSet.VVMilestoneTypeEnum.Milestone)
                {
                    //There can only be operations within milestone
                    if (item.RowType != BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime)
                        throw new BxValidationException(
                            this.App,
                            null,
                            null,
                            BxPPSLocalization.L.RowMilestoneTypeOnlyAvailableForOperationsFormat(item.Row));
                }
                else if (item.MilestoneType != BxPPSDataSet.VVMilestoneTypeEnum.NonOperation)
                {
                    if (item.RowType == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime)
                        //Operations can only be operations or within milestones
                        throw new BxValidationException(
                            this.App,
                            null,
                            null,
                            BxPPSLocalization.L.RowMilestoneTypeCanOnlyBeMilestoneOrNoneForOperationsFormat(item.Row));
                }
            }
        }

        /// <summary>
        /// Sets the operation icon, or the outsourced icon when the operation is outsourced with
        /// zero in-house quantity; the image is written only if it differs, and rows with no cached
        /// operation are left unchanged.
        /// </summary>
        internal void RefreshOperationLinePicture(Int32 row)
        {
            if (this.GetRowType(row) == BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime)
            {
                String bxID = GetBxID(row);
                if (ProdOrderOperations.ContainsKey(bxID))
                {
                    bool isOutsourced = ProdOrderOperations[bxID].IsOutsourced
                        && ProdOrderOperations[bxID].InHouseQuantity == decimal.Zero;
                    String opPath = OperationIconPath;
                    if (isOutsourced)
                        opPath = OperationOutsourcedIconPath;
                    if (GetRowImage(row) != opPath)
                        this.SetRowImage(row, opPath);
                }
            }
        }
        /// <summary>
        /// Derives a row type from item master data: operation items are job time. Inventory
        /// unfinished products with quantity 2 are Product and with 0 OptionSubproduct; other
        /// inventory items with -1 are Merchandise and with 0 RawMaterial. Non-inventory phantom
        /// items are PanelPoints, the rest Resource; a null or unknown code gives None.
        /// </summary>
        protected BxPPSDataSet.VVBOMRowTypeEnum GetRowTypeByItemCode(String itemCode, Decimal quantity)
        {
            var rowType = BxPPSDataSet.VVBOMRowTypeEnum.None;
            if (itemCode != null)
            {
                ItemsRow item = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
                if (item != null)
                {
                    if (item.ItemRole == BxPPSDataSet.VVItemRoleEnum.ItemOperation)
                    {
                        rowType = BxPPSDataSet.VVBOMRowTypeEnum.ProductionJobTime;
                    }
                    else
                    {
                        if (item.InventoryItemSBO) //RM
                        {
                            if (item.IsUnfinishedProduct) //Intermediate product
                            {
                                if (quantity > 0M)
                                {
                                    rowType = BxPPSDataSet.VVBOMRowTypeEnum.Product;
                                }
                                else
                                {
                                    rowType = BxPPSDataSet.VVBOMRowTypeEnum.OptionSubproduct;
                                }
                            }
                            else
                            {
                                if (quantity < 0M)
                                {
                                    rowType = BxPPSDataSet.VVBOMRowTypeEnum.Merchandise;
                                }
                                else
                                {
                                    rowType = BxPPSDataSet.VVBOMRowTypeEnum.RawMaterial;
                                }
                            }
                            
                        }
                        else
                        {
                            if (item.IsPhantomSBO)
                            {
                                rowType = BxPPSDataSet.VVBOMRowTypeEnum.PanelPoints;
                            }
                            else
                            {
                                rowType = BxPPSDataSet.VVBOMRowTypeEnum.Resource;
                            }
                        }
                    }
                }
            }
            return rowType;
        }

        /// <summary>
        /// Validation wrapper that parses the matrix XML once and answers reads from that snapshot.
        /// Its setters write to the live matrix first and then to the snapshot, so later reads
        /// through the wrapper see the new values. Header values come from the parent form and are
        /// cached on first read.
        /// </summary>
        protected class ProdOrderXMLValidateWrapper : BxPPSBSProductionOrder.ProdOrderValidateWrapperBase
        {

            protected XmlDocument myDoc;
            protected List<BxDictionary<String, String>> myCellData;
            protected SBOMtx_ProductionOrder myProdOrderMatrix;

            /// <summary>
            /// Returns the first direct child with exactly this name, or null; it does not search
            /// deeper levels.
            /// </summary>
            protected static XmlNode GetChildNodeByTag(XmlNode baseNode, String childTag)
            {
                foreach (XmlNode node in baseNode.ChildNodes)
                    if (node.Name == childTag)
                        return node;
                return null;
            }

            protected static String GetTextFromNode(XmlNode node)
            {
                return node.InnerText;
            }

            /// <summary>
            /// Expects Matrix/Rows/Row/Columns/Column with ID and Value children; each Row becomes
            /// one dictionary of column ID to text, and a column ID repeated within a row throws.
            /// Columns lacking an ID or Value node are ignored.
            /// </summary>
            public ProdOrderXMLValidateWrapper(SBOMtx_ProductionOrder prodOrderMtx)
            {
                myProdOrderMatrix = prodOrderMtx;
                String xml = prodOrderMtx.SerializeAsXMLSBO();
                XmlDocument doc = new XmlDocument();
                doc.Load(new StringReader(xml));
                myDoc = doc;
                myCellData = new List<BxDictionary<string, string>>();
                int row = 0;
                XmlNode matrix = GetChildNodeByTag(myDoc, "Matrix");
                XmlNode rows = GetChildNodeByTag(matrix, "Rows");
                if (rows == null)
                    throw new Exception("RowsNode is null!");
                foreach (XmlNode rowObj in rows.ChildNodes)
                {
                    if (rowObj.Name == "Row")
                    {
                        myCellData.Add(new BxDictionary<string, string>());
                        XmlNode columns = GetChildNodeByTag(rowObj, "Columns");
                        foreach (XmlNode colObj in columns.ChildNodes)
                        {
                            if (colObj.Name == "Column")
                            {
                                XmlNode colID = GetChildNodeByTag(colObj, "ID");
                                XmlNode colValue = GetChildNodeByTag(colObj, "Value");
                                if (colID != null && colValue != null)
                                {
                                    String colIDStr = GetTextFromNode(colID);
                                    String colValueStr = GetTextFromNode(colValue);
                                    if (myCellData[row].ContainsKey(colIDStr))
                                        throw new Exception("cellData already filled for " + row + ", " + colIDStr);
                                    myCellData[row].Add(colIDStr, colValueStr);
                                }
                            }
                        }
                        row++;
                    }
                }
                // Only the last parsed row is dropped when its item code is empty; four rows with
                // an empty fourth leave three, while empty rows earlier in the list stay.
                if (row > 0 && BxCoreUtility.IsEmpty(GetItemCode(row)))
                {
                    myCellData.RemoveAt(row - 1);
                    row--;
                }
            }


            public override int RowCount
            {
                get
                {
                    return myCellData.Count;
                }
            }

            /// <summary>
            /// Accepts only user-defined dataset columns; other columns must be read by UID through
            /// the string overload.
            /// </summary>
            protected String GetCellData(Int32 row, System.Data.DataColumn col)
            {
                if (!BxCoreUtility.IsUserDefinedField(col))
                    throw new Exception("Only user defined columns are accepted");
                return GetCellData(row, BxCoreUtility.DBColumnName(col));
            }

            /// <summary>
            /// Rows are 1-based: row 1 reads myCellData[0].
            /// </summary>
            protected String GetCellData(Int32 row, String colID)
            {
                try
                {
                    String res = myCellData[row - 1][colID];
                    return res;
                }
                catch (IndexOutOfRangeException e)
                {
                    throw new Exception("Row: " + row + " is out of range 1.." + myCellData.Count, e);
                }
            }

            /// <summary>
            /// Same user-defined-field restriction as GetCellData, for writes to the snapshot.
            /// </summary>
            protected String SetCellData(Int32 row, System.Data.DataColumn col, String data)
            {
                if (!BxCoreUtility.IsUserDefinedField(col))
                    throw new Exception("Only user defined columns are accepted");
                return SetCellData(row, BxCoreUtility.DBColumnName(col), data);
            }

            protected String SetCellData(Int32 row, String colID, String data)
            {
                try
                {
                    myCellData[row - 1][colID] = data;
                    return data;
                }
                catch (IndexOutOfRangeException)
                {
                    throw new Exception("Row: " + row + " is out of range 1.." + myCellData.Count);
                }
            }
            
            /// <summary>
            /// decimal.MinValue marks a header value not fetched yet. For the main quantity, -1 is
            /// the marker instead, so a real value of -1 is fetched again on every call.
            /// </summary>
            protected decimal myPlannedOutsourcedMainQuantityCache = decimal.MinValue;

            protected decimal myOutsourcedOnOrderMainQuantityCache = decimal.MinValue;

            protected decimal myPlannedQuantityMainCache = decimal.MinValue;

            public override decimal GetPlannedQuantity()
            {
                if(myPlannedQuantityMainCache == decimal.MinValue)
                    myPlannedQuantityMainCache = myProdOrderMatrix.ParentProdOrderForm.GetPlannedQuantity();
                return myPlannedQuantityMainCache;
            }

            protected decimal myMainQuantityCache = -1;

            protected Boolean myMilestoneTypeMainCacheFilled = false;

            protected BxPPSDataSet.VVMilestoneTypeEnum myMilestoneTypeMainCache;

            public override BxPPSDataSet.VVMilestoneTypeEnum GetMilestoneType()
            {
                if (!myMilestoneTypeMainCacheFilled)
                {
                    myMilestoneTypeMainCache = myProdOrderMatrix.ParentProdOrderForm.GetMilestoneType();
                    myMilestoneTypeMainCacheFilled = true;
                }
                return myMilestoneTypeMainCache;
            }

            /// <summary>
            /// The header milestone group is written straight to the parent form and not cached.
            /// </summary>
            public override void SetMilestoneGroup(string mainMilestoneGroup)
            {
                myProdOrderMatrix.ParentProdOrderForm.SetMilestoneGroup(mainMilestoneGroup);
            }

            /// <summary>
            /// Operation lookups go to the matrix's live dictionary, so they see operations loaded
            /// or created after the wrapper was built.
            /// </summary>
            public override ProductionOrderOperationObjectRow GetOperationByObjEntry(string objEntry)
            {
                return myProdOrderMatrix.ProdOrderOperations[objEntry];
            }

            public override bool OperationsContainsKey(string objEntry)
            {
                return myProdOrderMatrix.ProdOrderOperations.ContainsKey(objEntry);
            }

            public override decimal GetPlannedOutsourcedQuantity()
            {
                if(myPlannedOutsourcedMainQuantityCache == decimal.MinValue)
                    myPlannedOutsourcedMainQuantityCache = myProdOrderMatrix.ParentProdOrderForm.GetPlannedOutsourcedQuantity();
                return myPlannedOutsourcedMainQuantityCache;
            }

            public override decimal GetOutsourcedOnOrderQuantity()
            {
                if (myOutsourcedOnOrderMainQuantityCache == decimal.MinValue)
                    myOutsourcedOnOrderMainQuantityCache = myProdOrderMatrix.ParentProdOrderForm.GetOutsourcedOnOrderQuantity();
                return myOutsourcedOnOrderMainQuantityCache;
            }

            /// <summary>
            /// Writes the header value to the form and refreshes the cache, so the getter returns
            /// the new value without rereading the form.
            /// </summary>
            public override void SetPlannedOutsourcedQuantity(decimal plannedOutsourcedQuantity)
            {
                myProdOrderMatrix.ParentProdOrderForm.SetPlannedOutsourcedQuantity(plannedOutsourcedQuantity);
                myPlannedOutsourcedMainQuantityCache = plannedOutsourcedQuantity;
            }

            public override void SetOutsourcedOnOrderQuantity(decimal outsourcedOnOrderQuantity)
            {
                myProdOrderMatrix.ParentProdOrderForm.SetOutsourcedOnOrderQuantity(outsourcedOnOrderQuantity);
                myOutsourcedOnOrderMainQuantityCache = outsourcedOnOrderQuantity;
            }

            public override IEnumerable<String> GetOperationsKeys()
            {
                return myProdOrderMatrix.ProdOrderOperations.Keys;
            }

            public override decimal GetMainQuantity()
            {
                if (myMainQuantityCache == -1)
                    myMainQuantityCache = myProdOrderMatrix.ParentProdOrderForm.GetMainQuantity();
                return myMainQuantityCache;
            }

            public override ItemsRow GetItemByItemCode(string itemCode)
            {
                return myProdOrderMatrix.GetItemByItemCode(itemCode);
            }

            /// <summary>
            /// An empty cell gives None; otherwise the text is parsed as an integer and mapped to
            /// the row type enum.
            /// </summary>
            public override BxPPSDataSet.VVBOMRowTypeEnum GetRowType(int row)
            {
                String rowType = GetCellData(row, BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn);
                BxPPSDataSet.VVBOMRowTypeEnum returnValue = BxCoreUtility.IsEmpty(rowType) ? BxPPSDataSet.VVBOMRowTypeEnum.None : BxPPSDataSet.VVBOMRowType.ToEnum(BxCoreUtility.IntParse(rowType));
                return returnValue;
            }

            /// <summary>
            /// The matrix is updated first; the snapshot stores the enum's integer value as text,
            /// matching what GetRowType parses.
            /// </summary>
            public override void SetRowType(int row, BxPPSDataSet.VVBOMRowTypeEnum rowType, ItemsRow item, bool isOperAllOutsourced)
            {
                myProdOrderMatrix.SetRowType(row, rowType, item, isOperAllOutsourced);
                String strVal = BxCoreUtility.IntToString(BxPPSDataSet.VVBOMRowType.ToInt(rowType));
                SetCellData(row, BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn, strVal);
            }

            /// <summary>
            /// A null cell value throws; otherwise the text maps directly to the issue method enum.
            /// </summary>
            public override BxPPSDataSet.VVIssueMethodEnum GetIssueMethod(int row)
            {
                String p = GetCellData(row, myProdOrderMatrix.COLID_IssueMethod);
                if (p == null) throw new Exception("Val is null for row: " + row);
                BxPPSDataSet.VVIssueMethodEnum returnValue = BxPPSDataSet.VVIssueMethod.ToEnum(p);
                return returnValue;
            }

            /// <summary>
            /// Milestone type is stored as an integer; a null cell throws.
            /// </summary>
            public override BxPPSDataSet.VVMilestoneTypeEnum GetMilestoneType(int row)
            {
                String p = GetCellData(row, myProdOrderMatrix.COLID_MilestoneType);
                if (p == null) throw new Exception("Val is null for row: " + row);
                BxPPSDataSet.VVMilestoneTypeEnum returnValue = BxPPSDataSet.VVMilestoneType.ToEnum(BxCoreUtility.IntParse(p));
                return returnValue;
            }

            /// <summary>
            /// If the matrix write throws on its read-back check, the snapshot is left unchanged.
            /// </summary>
            public override void SetOpRef(int row, string lastOperationBxID)
            {
                myProdOrderMatrix.SetOpRef(row, lastOperationBxID);
                SetCellData(row, BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn, lastOperationBxID);
            }

            public override String GetBxID(int row)
            {
                return GetCellData(row, myProdOrderMatrix.COLID_BxID);
            }

            public override void SetBxID(int row, String objEntry)
            {
                myProdOrderMatrix.SetBxID(row, objEntry);
                SetCellData(row, myProdOrderMatrix.COLID_BxID, objEntry);
            }

            /// <summary>
            /// Quantities are parsed with the form's value formatter as double and converted to
            /// decimal.
            /// </summary>
            public override decimal GetPlannedQuantity(int row)
            {
                String valS = GetCellData(row, COLID_PlannedQuantity);
                return BxCoreUtility.DoubleToDecimal(myProdOrderMatrix.App.ServiceManager.OpenBxSBOValueFormater().DoubleParse(valS));
            }

            public override decimal GetPlannedOutsourcingQuantity(int row)
            {
                String p = GetCellData(row, BxPPSDataSet.Me.ProductionOrders_Lines.PlannedOutsourcedQuantityColumn);
                return BxCoreUtility.DoubleToDecimal(myProdOrderMatrix.App.ServiceManager.OpenBxSBOValueFormater().DoubleParse(p));
            }

            public override decimal GetOutsourcedOnOrderQuantity(int row)
            {
                String p = GetCellData(row, BxPPSDataSet.Me.ProductionOrders_Lines.OutsourcedQuantityOnOrderColumn);
                return BxCoreUtility.DoubleToDecimal(myProdOrderMatrix.App.ServiceManager.OpenBxSBOValueFormater().DoubleParse(p));
            }

            /// <summary>
            /// The snapshot receives the quantity formatted by the same value formatter, so later
            /// reads parse it back the same way.
            /// </summary>
            public override void SetPlannedOutsourcingQuantity(int row, decimal plannedOutsourcedQuantity)
            {
                myProdOrderMatrix.SetPlannedOutsourcingQuantity(row,plannedOutsourcedQuantity);
                String val = myProdOrderMatrix.App.ServiceManager.OpenBxSBOValueFormater().DoubleToString(BxCoreUtility.DecimalToDouble(plannedOutsourcedQuantity));
                SetCellData(row, BxPPSDataSet.Me.ProductionOrders_Lines.PlannedOutsourcedQuantityColumn, val);
            }

            public override void SetOutsourcedOnOrderQuantity(int row, decimal outsourcedOnOrderQuantity)
            {
                myProdOrderMatrix.SetOutsourcedOnOrderQuantity(row, outsourcedOnOrderQuantity);
                String val = myProdOrderMatrix.App.ServiceManager.OpenBxSBOValueFormater().DoubleToString(BxCoreUtility.DecimalToDouble(outsourcedOnOrderQuantity));
                SetCellData(row, BxPPSDataSet.Me.ProductionOrders_Lines.OutsourcedQuantityOnOrderColumn, val);
            }

            public override String GetOpRef(int row)
            {
                return GetCellData(row, BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn);
            }

            public override String GetItemCode(int row)
            {
                return GetCellData(row, myProdOrderMatrix.COLID_ItemCode);
            }

            public override void SetMilestoneGroup(int row, String milestoneGroup)
            {
                myProdOrderMatrix.SetMilestoneGroup(row, milestoneGroup);
                SetCellData(row, BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneGroupColumn, milestoneGroup);
            }

            public override decimal GetBaseQuantity(int row)
            {
                String val = GetCellData(row, myProdOrderMatrix.COLID_BaseQuantity);
                return BxCoreUtility.DoubleToDecimal(myProdOrderMatrix.App.ServiceManager.OpenBxSBOValueFormater().DoubleParse(val));
            }

            public override String GetMilestoneGroup(int row)
            {
                return GetCellData(row, BxPPSDataSet.Me.ProductionOrders_Lines.MilestoneGroupColumn);
            }

            /// <summary>
            /// Throws unless the cell parses as an integer; the number is then mapped to the item
            /// type enum.
            /// </summary>
            public override BxPPSDataSet.VVBOMItemTypeEnum GetItemType(int row)
            {
                String value = GetCellData(row, myProdOrderMatrix.COLID_ItemType);
                Int32 intVal;
                if (!Int32.TryParse(value, out intVal))
                    throw new Exception("Item type not set for row: " + row);
                return BxPPSDataSet.VVBOMItemType.ToEnum(intVal);
            }
        }

        // This class must cache the value for the row to avoid recalculation, because the
        // matrix is readed 4 times, and the xml is readed three. This makes the operation
        // very slow.
        protected class ProdOrderValidateWrapper : BxPPSBSProductionOrder.ProdOrderValidateWrapperBase
        {

            /// <summary>
            /// Matrix and trimmed row count used by every read; the row count is fixed at
            /// construction.
            /// </summary>
            protected SBOMtx_ProductionOrder myProdOrderMatrix;
            protected int myRowCountCached;

            /// <summary>
            /// Starts from the matrix RowCount and cuts it before the first row with an empty item
            /// code: with 6 rows and row 4 empty, 3 rows remain. That empty item code is cached for
            /// its row.
            /// </summary>
            public ProdOrderValidateWrapper(SBOMtx_ProductionOrder prodOrderMtx)
            {
                myProdOrderMatrix = prodOrderMtx;
                Int32 rowCount = myProdOrderMatrix.RowCount;
                myRowCountCached = rowCount;
                // Calculate the rows that doesn't contains data
                for (Int32 row = 1; row <= rowCount; row++)
                {
                    // Get some value that must not be empty when row is valid
                    String val = myProdOrderMatrix.GetItemCode(row);
                    if (BxUIComponentBase.IsEmpty(val))
                    {
                        // Found an invalid row
                        myItemCodeCache.Set(row, val);
                        myRowCountCached = row - 1;
                        break;
                    }
                }
            }

            public override int RowCount
            {
                get { return myRowCountCached; }
            }

            /// <summary>
            /// Per-row cache: Set adds or overwrites, Get expects the row to be present and
            /// Contains is checked first by every caller in this wrapper.
            /// </summary>
            public class RowCache<T>
            {

                protected BxDictionary<int, T> myRowCache;

                public RowCache()
                {
                    myRowCache = new BxDictionary<int, T>();
                }

                public bool Contains(int row)
                {
                    return myRowCache.ContainsKey(row);
                }

                public T Get(int row)
                {
                    return myRowCache[row];
                }

                public void Set(int row, T value)
                {
                    if (myRowCache.ContainsKey(row))
                        myRowCache[row] = value;
                    else
                        myRowCache.Add(row, value);
                }

                public T AddAndReturn(int row, T value)
                {
                    Set(row, value);
                    return value;
                }
            }

            /// <summary>
            /// Each per-row cache is filled on the first read and updated on writes through this
            /// wrapper; changes made to the matrix by other code are not seen.
            /// </summary>
            protected RowCache<BxPPSDataSet.VVBOMRowTypeEnum> myRowTypeCache = new RowCache<BxPPSDataSet.VVBOMRowTypeEnum>();

            public override BxPPSDataSet.VVBOMRowTypeEnum GetRowType(int row)
            {
                if (myRowTypeCache.Contains(row))
                    return myRowTypeCache.Get(row);
                return myRowTypeCache.AddAndReturn(row, myProdOrderMatrix.GetRowType(row));
            }

            public override void SetRowType(int row, BxPPSDataSet.VVBOMRowTypeEnum rowType, ItemsRow item, bool isOperAllOutsourced)
            {
                myProdOrderMatrix.SetRowType(row, rowType, item, isOperAllOutsourced);
                myRowTypeCache.Set(row, rowType);
            }

            protected RowCache<BxPPSDataSet.VVIssueMethodEnum> myIssueMethodCache = new RowCache<BxPPSDataSet.VVIssueMethodEnum>();

            public override BxPPSDataSet.VVIssueMethodEnum GetIssueMethod(int row)
            {
                if (myIssueMethodCache.Contains(row))
                    return myIssueMethodCache.Get(row);
                return myIssueMethodCache.AddAndReturn(row, myProdOrderMatrix.GetIssueMethod(row));
            }

            protected RowCache<BxPPSDataSet.VVMilestoneTypeEnum> myMilestoneTypeCache = new RowCache<BxPPSDataSet.VVMilestoneTypeEnum>();

            public override BxPPSDataSet.VVMilestoneTypeEnum GetMilestoneType(int row)
            {
                if (myMilestoneTypeCache.Contains(row))
                    return myMilestoneTypeCache.Get(row);
                return myMilestoneTypeCache.AddAndReturn(row, myProdOrderMatrix.GetMilestoneType(row));
            }

            /// <summary>
            /// The cache is updated only after the matrix write, and its read-back, succeeds.
            /// </summary>
            public override void SetOpRef(int row, string bxidRef)
            {
                myProdOrderMatrix.SetOpRef(row, bxidRef);
                myOpRefCache.Set(row, bxidRef);
            }

            protected RowCache<String> myBXIDCache = new RowCache<String>();

            public override String GetBxID(int row)
            {
                if (myBXIDCache.Contains(row))
                    return myBXIDCache.Get(row);
                return myBXIDCache.AddAndReturn(row, myProdOrderMatrix.GetBxID(row));
            }

            protected RowCache<String> myOpRefCache = new RowCache<String>();

            public override String GetOpRef(int row)
            {
                if (myOpRefCache.Contains(row))
                    return myOpRefCache.Get(row);
                return myOpRefCache.AddAndReturn(row, myProdOrderMatrix.GetOpRef(row));
            }

            protected RowCache<String> myItemCodeCache = new RowCache<String>();

            public override String GetItemCode(int row)
            {
                if (myItemCodeCache.Contains(row))
                    return myItemCodeCache.Get(row);
                return myItemCodeCache.AddAndReturn(row, myProdOrderMatrix.GetItemCode(row));
            }

            public override void SetBxID(int row, String objEntry)
            {
                myProdOrderMatrix.SetBxID(row, objEntry);
                myBXIDCache.Set(row, objEntry);
            }

            /// <summary>
            /// Header planned quantity cache, with decimal.MinValue marking a value not fetched
            /// yet.
            /// </summary>
            protected decimal myPlannedQuantityMainCache = decimal.MinValue;

            public override decimal GetPlannedQuantity()
            {
                if (myPlannedQuantityMainCache == decimal.MinValue)
                    myPlannedQuantityMainCache = myProdOrderMatrix.ParentProdOrderForm.GetPlannedQuantity();
                return myPlannedQuantityMainCache;
            }

            public override ProductionOrderOperationObjectRow GetOperationByObjEntry(string objEntry)
            {
                return myProdOrderMatrix.ProdOrderOperations[objEntry];
            }

            public override bool OperationsContainsKey(string objEntry)
            {
                return myProdOrderMatrix.ProdOrderOperations.ContainsKey(objEntry);
            }

            protected RowCache<decimal> myPlannedQuantityCache = new RowCache<decimal>();

            public override decimal GetPlannedQuantity(int row)
            {
                if (myPlannedQuantityCache.Contains(row))
                    return myPlannedQuantityCache.Get(row);
                return myPlannedQuantityCache.AddAndReturn(row, myProdOrderMatrix.GetPlannedQuantity(row));
            }

            protected RowCache<decimal> myPlannedOutsourcingQuantityCache = new RowCache<decimal>();
            protected RowCache<decimal> myOutsourcedOnOrderQuantityCache = new RowCache<decimal>();

            public override void SetPlannedOutsourcingQuantity(int row, decimal plannedOutsourcedQuantity)
            {
                myProdOrderMatrix.SetPlannedOutsourcingQuantity(row, plannedOutsourcedQuantity);
                myPlannedOutsourcingQuantityCache.Set(row, plannedOutsourcedQuantity);
            }

            public override void SetOutsourcedOnOrderQuantity(int row, decimal outsourcedOnOrderQuantity)
            {
                myProdOrderMatrix.SetOutsourcedOnOrderQuantity(row, outsourcedOnOrderQuantity);
                myOutsourcedOnOrderQuantityCache.Set(row, outsourcedOnOrderQuantity);
            }

            public override decimal GetPlannedOutsourcingQuantity(int row)
            {
                if (myPlannedOutsourcingQuantityCache.Contains(row))
                    return myPlannedOutsourcingQuantityCache.Get(row);
                return myPlannedOutsourcingQuantityCache.AddAndReturn(row, myProdOrderMatrix.GetPlannedOutsourcingQuantity(row));
            }

            public override decimal GetOutsourcedOnOrderQuantity(int row)
            {
                if (myOutsourcedOnOrderQuantityCache.Contains(row))
                    return myOutsourcedOnOrderQuantityCache.Get(row);
                return myOutsourcedOnOrderQuantityCache.AddAndReturn(row, myProdOrderMatrix.GetOutsourcedOnOrderQuantity(row));
            }

            protected decimal myPlannedOutsourcedMainQuantityCache = decimal.MinValue;

            protected decimal myOutsourcedOnOrderMainQuantityCache = decimal.MinValue;

            public override decimal GetPlannedOutsourcedQuantity()
            {
                if (myPlannedOutsourcedMainQuantityCache == decimal.MinValue)
                    myPlannedOutsourcedMainQuantityCache = myProdOrderMatrix.ParentProdOrderForm.GetPlannedOutsourcedQuantity();
                return myPlannedOutsourcedMainQuantityCache;
            }

            public override decimal GetOutsourcedOnOrderQuantity()
            {
                if (myOutsourcedOnOrderMainQuantityCache == decimal.MinValue)
                    myOutsourcedOnOrderMainQuantityCache = myProdOrderMatrix.ParentProdOrderForm.GetOutsourcedOnOrderQuantity();
                return myOutsourcedOnOrderMainQuantityCache;
            }

            public override void SetPlannedOutsourcedQuantity(decimal plannedOutsourcedQuantity)
            {
                myProdOrderMatrix.ParentProdOrderForm.SetPlannedOutsourcedQuantity(plannedOutsourcedQuantity);
                myPlannedOutsourcedMainQuantityCache = plannedOutsourcedQuantity;
            }

            public override void SetOutsourcedOnOrderQuantity(decimal outsourcedOnOrderQuantity)
            {
                myProdOrderMatrix.ParentProdOrderForm.SetOutsourcedOnOrderQuantity(outsourcedOnOrderQuantity);
                myOutsourcedOnOrderMainQuantityCache = outsourcedOnOrderQuantity;
            }

            public override IEnumerable<String> GetOperationsKeys()
            {
                return myProdOrderMatrix.ProdOrderOperations.Keys;
            }

            public override void SetMilestoneGroup(int row, String milestoneGroup)
            {
                myProdOrderMatrix.SetMilestoneGroup(row, milestoneGroup);
                myMilestoneGroupRowCache.Set(row, milestoneGroup);
            }

            protected Boolean myMilestoneTypeMainCacheFilled = false;

            protected BxPPSDataSet.VVMilestoneTypeEnum myMilestoneTypeMainCache;

            public override BxPPSDataSet.VVMilestoneTypeEnum GetMilestoneType()
            {
                if (!myMilestoneTypeMainCacheFilled)
                {
                    myMilestoneTypeMainCache = myProdOrderMatrix.ParentProdOrderForm.GetMilestoneType();
                    myMilestoneTypeMainCacheFilled = true;
                }
                return myMilestoneTypeMainCache;
            }

            /// <summary>
            /// As in the XML wrapper, -1 marks the main quantity as not fetched, so a real -1 is
            /// reread from the form every call.
            /// </summary>
            protected decimal myMainQuantityCache = -1;

            public override decimal GetMainQuantity()
            {
                if (myMainQuantityCache == -1)
                    myMainQuantityCache = myProdOrderMatrix.ParentProdOrderForm.GetMainQuantity();
                return myMainQuantityCache;
            }

            protected RowCache<decimal> myBaseQuantityRowCache = new RowCache<decimal>();

            public override decimal GetBaseQuantity(int row)
            {
                if (myBaseQuantityRowCache.Contains(row))
                    return myBaseQuantityRowCache.Get(row);
                return myBaseQuantityRowCache.AddAndReturn(row, myProdOrderMatrix.GetBaseQuantity(row));
            }

            protected RowCache<String> myMilestoneGroupRowCache = new RowCache<String>();

            public override String GetMilestoneGroup(int row)
            {
                if (myMilestoneGroupRowCache.Contains(row))
                    return myMilestoneGroupRowCache.Get(row);
                return myMilestoneGroupRowCache.AddAndReturn(row, myProdOrderMatrix.GetMilestoneGroup(row));
            }

            /// <summary>
            /// Header milestone group goes straight to the parent form, with no cache.
            /// </summary>
            public override void SetMilestoneGroup(string mainMilestoneGroup)
            {
                myProdOrderMatrix.ParentProdOrderForm.SetMilestoneGroup(mainMilestoneGroup);
            }

            public override ItemsRow GetItemByItemCode(string itemCode)
            {
                return myProdOrderMatrix.GetItemByItemCode(itemCode);
            }

            /// <summary>
            /// Item type is read from the matrix on every call; unlike the other row values it is
            /// not cached.
            /// </summary>
            public override BxPPSDataSet.VVBOMItemTypeEnum GetItemType(int row)
            {
                return myProdOrderMatrix.GetItemType(row);
            }
        }
    }
}
