using System.Data;
using BxLib;
using BxLibCore;
using BxPPSDataSets;

namespace ValmeTor.BxPPSForms
{
    /// <summary>
    /// Multiple-choice list form that allows the user to choose a particular
    /// capacity requirement (allocation) to which he wants to assign a certain
    /// table. This is only needed for milestoned operations, i.e. operations
    /// with associated business events. A set of capacity requirements for a
    /// production order line is called an allocation. Essentially one per
    /// line.
    /// </summary>
    public class CFL_WorkCenterAllocation : BxCFLFormBase
    {
        public const string FORM_TYPE_CODE = "BXPPSCAL";

        public new ValmeTor App
        {
            get { return (ValmeTor)base.App; }
        }

        public override DataColumn ReturnColumn
        {
            get { return BxPPSDataSet.Me.ResourceAllocation.CodeColumn; }
        }

        protected CFL_WorkCenterAllocationParams CFLParams
        {
            get { return (CFL_WorkCenterAllocationParams)myCFLParams; }
        }

        public override int MaxGridRows
        {
            get { return App.ServiceManager.ConfigService.MaxGridRows; }
        }

        protected override DataColumn[] myColumns
        {
            get
            {
                return new DataColumn[]
                {
                    BxPPSDataSet.Me.ResourceAllocation.CodeColumn,
                    BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocNumColumn,
                    BxPPSDataSet.Me.ResourceAllocation.ProductionOrderOperationIDColumn,
                    BxPPSDataSet.Me.ResourceAllocation.OperationCodeTransColumn,
                    BxPPSDataSet.Me.ResourceAllocation.OperationNameTransColumn,
                    BxPPSDataSet.Me.ResourceAllocation.WorkCenterCodeColumn,
                    BxPPSDataSet.Me.ResourceAllocation.WorkCenterNameTransColumn,
                    BxPPSDataSet.Me.ResourceAllocation.DateFromColumn,
                    BxPPSDataSet.Me.ResourceAllocation.TimeFromColumn
                };
            }
        }

        /// <summary>
        /// It is possible to type an allocation code directly rather than
        /// double-clicking it. In that case we need to use that code to
        /// search the database and fetch it manually.
        /// </summary>
        /// <param name="text"></param>
        protected override void AppendRowToGridIfValidValueEntered(string text)
        {
            // Typed text is looked up as an allocation code; if no allocation matches, nothing is
            // appended and the grid is left unchanged.
            BxPPSDataSet.ResourceAllocationRow alloc =
                App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceAllocationGetByCode(App.DBConnectionParams, text);
            if (alloc != null)
            {
                // The row is appended first so that its index is RowCount - 1; every SetValue call
                // below writes to that last row.
                myGrid.AppendRows(1);
                int rowIndex = myGrid.RowCount - 1;

                // The production order line and work center lookups are not checked for null, so a
                // missing line or work center fails here after the empty row has already been
                // appended.
                BxPPSDataSet.ProductionOrders_LinesRow prodOrderLine =
                    App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(App.DBConnectionParams, alloc.ProductionOrderOperationID);

                // Operation code and name come from the production order line's item, not from the
                // allocation itself, and are copied onto the allocation row before it is written
                // to the grid.
                alloc.OperationCodeTrans = prodOrderLine.ItemNoSBO;
                alloc.OperationNameTrans = prodOrderLine.ItemNameTrans;

                BxPPSDataSet.WorkCenterRow wc =
                    App.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(App.DBConnectionParams, alloc.WorkCenterCode);
                alloc.WorkCenterNameTrans = wc.Name;

                // These writes follow the same columns as myColumns; a column added there also
                // needs a matching write here, or typed-in rows leave that cell empty.
                myGrid.SetValueString(BxPPSDataSet.Me.ResourceAllocation.CodeColumn, rowIndex, alloc.Code);
                myGrid.SetValueInt(BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocNumColumn, rowIndex, alloc.ProductionOrderDocNum);
                myGrid.SetValueString(BxPPSDataSet.Me.ResourceAllocation.ProductionOrderOperationIDColumn, rowIndex, alloc.ProductionOrderOperationID);
                myGrid.SetValueString(BxPPSDataSet.Me.ResourceAllocation.OperationCodeTransColumn, rowIndex, alloc.OperationCodeTrans);
                myGrid.SetValueString(BxPPSDataSet.Me.ResourceAllocation.OperationNameTransColumn, rowIndex, alloc.OperationNameTrans);
                myGrid.SetValueString(BxPPSDataSet.Me.ResourceAllocation.WorkCenterCodeColumn, rowIndex, alloc.WorkCenterCode);
                myGrid.SetValueString(BxPPSDataSet.Me.ResourceAllocation.WorkCenterNameTransColumn, rowIndex, alloc.WorkCenterNameTrans);
                myGrid.SetValueDate(BxPPSDataSet.Me.ResourceAllocation.DateFromColumn, rowIndex, alloc.DateFrom);
                myGrid.SetValueTime(BxPPSDataSet.Me.ResourceAllocation.TimeFromColumn, rowIndex, alloc.TimeFrom);
            }
        }

        /// <summary>
        /// Without a document number, NULL_Int is passed on, and the query then depends on the
        /// parent production order document being available.
        /// </summary>
        public CFL_WorkCenterAllocation(BxApplication app, BxCFLContextBase context)
            : this(app, context, BxCoreUtility.NULL_Int)
        {
            
        }

        /// <summary>
        /// This list is usually opened from a specific production order
        /// (BxPPSDocument) row, so that the list only shows the relevant
        /// allocations. A prodOrderDocNum can also be specified in this
        /// constructor. You may want to do so if this list is triggered
        /// from an UDF choose from list, which is the case where there is
        /// no parent production order document instance that can be queried.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="context"></param>
        /// <param name="prodOrderDocNum"></param>
        public CFL_WorkCenterAllocation(BxApplication app, BxCFLContextBase context, int prodOrderDocNum)
            : base(app, context,
            FORM_TYPE_CODE,
            BxPPSLocalization.L.ChooseWorkCenterAllocation,
            null,
            new CFL_WorkCenterAllocationParams
                (null, null, null, prodOrderDocNum))
        {

        }

        protected override DataTable GetDataTable()
        {
            // One row more than MaxGridRows is requested so the base form can tell that the result
            // was cut off; with MaxGridRows 100, up to 101 rows are fetched.
            return App.BLLModulesManager.GetProdOrderBLLModule().WorkCenterAllocationsQueryOpenByProdOrderDocNumForMilestonedOperations(App.DBConnectionParams, CFLParams.ProdOrderDocNum,
                App.ServiceManager.ConfigService.MaxGridRows + 1);
        }
    }
}
