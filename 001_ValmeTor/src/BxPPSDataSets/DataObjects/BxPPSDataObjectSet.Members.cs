// Plain objects mirroring the data set rows (*ObjectRow) and lists of them (*ObjectList): the
// planning code works on these and loads them from / saves them to the typed tables by column name.
using System;
using System.Collections.Generic;
using System.Data;

namespace BxPPSDataSets.DataObjects
{
    public partial class BxPPSDataObjectSet
    {
        public partial class ItemsObjectList : BxPPSDataObjectList<ItemsObjectRow, BxPPSDataSet.ItemsRow>
        {
        }

        public partial class ItemsObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ItemsRow>
        {
            /// <summary>
            /// Every member of the item object is a plain auto-property with no checks. Strings
            /// start null, numbers at 0, bools at false and enums at their zero member, so a
            /// freshly made object cannot tell an unset value from a real zero.
            /// </summary>
            public string DefaultWarehouseSBO { get; set; }
            public string InventoryUOMSBO { get; set; }
            public string ItemCodeSBO { get; set; }
            public string ItemNameSBO { get; set; }
            public BxPPSDataSet.VVItemRoleEnum ItemRole { get; set; }
            public int ItemsGroupCodeSBO { get; set; }
            public int LeadTimeSBO { get; set; }
            public BxPPSDataSet.VVLeadTimeTypeEnum LeadTimeType { get; set; }
            public string MainsupplierSBO { get; set; }
            public bool ManageStockByWarehouseSBO { get; set; }
            /// <summary>
            /// MinInventorySBO and MinOrderQuantitySBO are decimals with no range check, so
            /// negative values are accepted as they stand.
            /// </summary>
            public decimal MinInventorySBO { get; set; }
            public decimal MinOrderQuantitySBO { get; set; }
            public bool MTOPlanning { get; set; }
            public int OrderIntervalsSBO { get; set; }
            /// <summary>
            /// OrderMultipleSBO, like ProductionMultiple below, starts at 0. Code that divides or
            /// rounds by a multiple must handle that 0 itself.
            /// </summary>
            public decimal OrderMultipleSBO { get; set; }
            public BxPPSDataSet.VVPlanningSystemEnum PlanningSystemSBO { get; set; }
            public BxPPSDataSet.VVProcurementMethodEnum ProcurementMethodSBO { get; set; }
            public string ProductionUoM { get; set; }
            public int PurchaseItemsPerUnitSBO { get; set; }
            public string PurchaseUnitSBO { get; set; }
            public int SafetyLeadTime { get; set; }
            public string SalesUnitSBO { get; set; }
            public int ToleranceDaysSBO { get; set; }
            /// <summary>
            /// UseItemGroupsToleranceDays and ToleranceDaysSBO are stored side by side. Nothing in
            /// this class picks between them.
            /// </summary>
            public bool UseItemGroupsToleranceDays { get; set; }
            public bool IsPhantomSBO { get; set; }
            public decimal ProductionMultiple { get; set; }
            public bool PurchaseItemSBO { get; set; }
            /// <summary>
            /// QuantityOnStockSBO, QuantityOrderedByCustomersSBO and QuantityOrderedFromVendorsSBO
            /// are independent stored decimals; none is derived from the others here.
            /// </summary>
            public decimal QuantityOnStockSBO { get; set; }
            public decimal QuantityOrderedByCustomersSBO { get; set; }
            public decimal QuantityOrderedFromVendorsSBO { get; set; }
        }

        public partial class MaCCCalculatedCostSchemaLineObjectList : BxPPSDataObjectList<MaCCCalculatedCostSchemaLineObjectRow, BxPPSDataSet.MaCCCalculatedCostSchemaLineRow>
        {
        }

        public partial class MaCCCalculatedCostSchemaLineObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MaCCCalculatedCostSchemaLineRow>
        {
        }

        public partial class MaCCCalculatedCostTypeOfObjectLineObjectList : BxPPSDataObjectList<MaCCCalculatedCostTypeOfObjectLineObjectRow, BxPPSDataSet.MaCCCalculatedCostTypeOfObjectLineRow>
        {
        }

        public partial class MaCCCalculatedCostTypeOfObjectLineObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MaCCCalculatedCostTypeOfObjectLineRow>
        {
        }

        public partial class MaCCCalculatedObjectLineObjectList : BxPPSDataObjectList<MaCCCalculatedObjectLineObjectRow, BxPPSDataSet.MaCCCalculatedObjectLineRow>
        {
        }

        public partial class MaCCCalculatedObjectLineObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MaCCCalculatedObjectLineRow>
        {
            /// <summary>
            /// Each new object gets its own empty list from these initializers, so adding to
            /// CostSchemaLines or CostTypes on one object never touches another object's lists. The
            /// setters can still swap in another list or null, so code that walks these lists
            /// should not assume they are non-null.
            /// </summary>
            public MaCCCalculatedCostSchemaLineObjectList CostSchemaLines { get; set; } = new MaCCCalculatedCostSchemaLineObjectList();
            public MaCCCalculatedCostTypeOfObjectLineObjectList CostTypes { get; set; } = new MaCCCalculatedCostTypeOfObjectLineObjectList();
            /// <summary>
            /// IsHeaderTrans is a plain flag with no check against the cost lists above. A line
            /// marked as header may still carry CostSchemaLines and CostTypes entries, and nothing
            /// here clears them.
            /// </summary>
            public bool IsHeaderTrans { get; set; }
            /// <summary>
            /// ItemCodeTrans here and ItemCodeTrans on the calculated object row are stored
            /// separately. Nothing in this class keeps a line's code in step with its parent's
            /// code.
            /// </summary>
            public string ItemCodeTrans { get; set; }
            public string ItemNameTrans { get; set; }
        }

        public partial class MaCCCalculatedObjectObjectList : BxPPSDataObjectList<MaCCCalculatedObjectObjectRow, BxPPSDataSet.MaCCCalculatedObjectRow>
        {
        }

        public partial class MaCCCalculatedObjectObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MaCCCalculatedObjectRow>
        {
            /// <summary>
            /// The calculated object row holds its Lines and PriceSchemaLines as child lists of
            /// object rows, so one object owns a two-level tree. Each line in turn owns its own
            /// CostSchemaLines and CostTypes lists.
            /// </summary>
            public string ItemCodeTrans { get; set; }
            /// <summary>
            /// Lines starts empty for every new object, so a calculated object with no lines reads
            /// as an empty list, not null. This holds only until a caller assigns null through the
            /// setter.
            /// </summary>
            public MaCCCalculatedObjectLineObjectList Lines { get; set; } = new MaCCCalculatedObjectLineObjectList();
            /// <summary>
            /// PriceSchemaLines is a separate fresh list per object, kept apart from Lines.
            /// Clearing or replacing one of the two lists does not affect the other.
            /// </summary>
            public MaCCCalculatedPriceSchemaLineObjectList PriceSchemaLines { get; set; } = new MaCCCalculatedPriceSchemaLineObjectList();
            public string ProductionOrderTrans { get; set; }
        }

        public partial class MaCCCalculatedPriceObjectList : BxPPSDataObjectList<MaCCCalculatedPriceObjectRow, BxPPSDataSet.MaCCCalculatedPriceRow>
        {
        }

        public partial class MaCCCalculatedPriceObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MaCCCalculatedPriceRow>
        {
        }

        public partial class MaCCCalculatedPriceSchemaLineObjectList : BxPPSDataObjectList<MaCCCalculatedPriceSchemaLineObjectRow, BxPPSDataSet.MaCCCalculatedPriceSchemaLineRow>
        {
        }

        public partial class MaCCCalculatedPriceSchemaLineObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MaCCCalculatedPriceSchemaLineRow>
        {
            /// <summary>
            /// CurrencyTrans, NewPricePerUnitTrans and PriceListTrans are independent
            /// auto-properties. Setting a new price does not check or change the currency or price
            /// list stored beside it.
            /// </summary>
            public string CurrencyTrans { get; set; }
            public decimal NewPricePerUnitTrans { get; set; }
            public int PriceListTrans { get; set; }
        }

        public partial class MaCCCostAmountObjectList : BxPPSDataObjectList<MaCCCostAmountObjectRow, BxPPSDataSet.MaCCCostAmountRow>
        {
        }

        public partial class MaCCCostAmountObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MaCCCostAmountRow>
        {
            /// <summary>
            /// ProductionOrder is an int that starts at 0 on a new object. A cost amount that was
            /// never assigned therefore reads as order 0, and code cannot tell that apart from a
            /// real 0.
            /// </summary>
            public int ProductionOrder { get; set; }
        }

        public partial class MaCCCostSchemaObjectList : BxPPSDataObjectList<MaCCCostSchemaObjectRow, BxPPSDataSet.MaCCCostSchemaRow>
        {
        }

        public partial class MaCCCostSchemaObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MaCCCostSchemaRow>
        {
            /// <summary>
            /// The cost schema and price schema object rows have the same shape, a Code and a Name,
            /// but they are distinct types over different data set rows. One cannot be used where
            /// the other is expected.
            /// </summary>
            public string Code { get; set; }
            public string Name { get; set; }
        }

        public partial class MaCCPriceSchemaObjectList : BxPPSDataObjectList<MaCCPriceSchemaObjectRow, BxPPSDataSet.MaCCPriceSchemaRow>
        {
        }

        public partial class MaCCPriceSchemaObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MaCCPriceSchemaRow>
        {
            /// <summary>
            /// Code and Name start as null strings on a new price schema object. Comparisons or
            /// lookups by Code should handle null until the object has been filled.
            /// </summary>
            public string Code { get; set; }
            public string Name { get; set; }
        }

        public partial class MissingCapacityReportObjectList : BxPPSDataObjectList<MissingCapacityReportObjectRow, BxPPSDataSet.MissingCapacityReportRow>
        {
        }

        public partial class MissingCapacityReportObjectRow : BxPPSDataObjectRow<BxPPSDataSet.MissingCapacityReportRow>
        {
            /// <summary>
            /// The report row stores every time span as a DateTime date plus a separate
            /// BxLibCore.BxTime value. Date and time are set independently, so code building a full
            /// moment must read both members of each pair.
            /// </summary>
            public BxPPSDataSet.VVAllocationStrategyEnum AllocationStrategy { get; set; }
            /// <summary>
            /// EstimatedCapacityNeededHours and MissingCapacityHours are plain decimals with no
            /// enforced relation. For example, a missing value larger than the estimate is accepted
            /// as it stands.
            /// </summary>
            public decimal EstimatedCapacityNeededHours { get; set; }
            public string Feature { get; set; }
            /// <summary>
            /// FromDate and ToDate are not checked against each other. A report row whose ToDate
            /// lies before FromDate is stored without complaint.
            /// </summary>
            public DateTime FromDate { get; set; }
            public BxLibCore.BxTime FromTime { get; set; }
            public decimal MissingCapacityHours { get; set; }
            public string OperationCode { get; set; }
            public string OperationName { get; set; }
            public decimal PlannedQuantity { get; set; }
            public string ProductCode { get; set; }
            /// <summary>
            /// The production order is identified here by three separate ints: DocEntry, DocLine
            /// and DocNumber. Each defaults to 0, so an unfilled row points at no real order.
            /// </summary>
            public int ProductionOrderDocEntry { get; set; }
            public int ProductionOrderDocLine { get; set; }
            public int ProductionOrderDocNumber { get; set; }
            public DateTime ProductionOrderDueDate { get; set; }
            public BxLibCore.BxTime ProductionOrderDueTime { get; set; }
            public BxPPSDataSet.VVOperationResourceTypeEnum ResourceType { get; set; }
            public DateTime ScheduleDate { get; set; }
            public BxLibCore.BxTime ScheduleTime { get; set; }
            public DateTime ToDate { get; set; }
            public BxLibCore.BxTime ToTime { get; set; }
        }

        public partial class ProductTreeOperationObjectList : BxPPSDataObjectList<ProductTreeOperationObjectRow, BxPPSDataSet.ProductTreeOperationRow>
        {
        }

        public partial class ProductTreeOperationObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ProductTreeOperationRow>
        {
            /// <summary>
            /// All time fields of this operation are decimals named in seconds (before, after, job,
            /// setup, teardown, safety). They start at 0, and no sign or range check is made on
            /// them.
            /// </summary>
            public decimal AfterTimeInSeconds { get; set; }
            public decimal AllocationWindow { get; set; }
            public string AllocationWindowUoM { get; set; }
            public decimal BeforeTimeInSeconds { get; set; }
            public string Code { get; set; }
            /// <summary>
            /// CostAmounts starts as an empty list owned by this operation object. Replacing it
            /// through the setter detaches the old list from the operation.
            /// </summary>
            public MaCCCostAmountObjectList CostAmounts { get; set; } = new MaCCCostAmountObjectList();
            public decimal InHouseQuantity { get; set; }
            /// <summary>
            /// IsOutsourced is the only value the explicit cast to BoMOrProdOrderOperationRow
            /// carries over. That cast builds a new one-row table per call, so changing
            /// IsOutsourced afterwards does not reach rows already cast.
            /// </summary>
            public bool IsOutsourced { get; set; }
            public bool IsOverlappingOperation { get; set; }
            public bool IsParallelOperation { get; set; }
            public decimal ItemsPerOutsourcingUnit { get; set; }
            public decimal JobTimeInSeconds { get; set; }
            public string MainProductCode { get; set; }
            public string MainProductNameTrans { get; set; }
            /// <summary>
            /// MaxParallelOperations is an int with no link to IsParallelOperation. Code reading it
            /// should not assume it is 0 whenever IsParallelOperation is false.
            /// </summary>
            public int MaxParallelOperations { get; set; }
            public decimal MinJobQuantity { get; set; }
            public string Name { get; set; }
            public BxPPSDataSet.VVOperationBreakTypeEnum OperationBreak { get; set; }
            public string OperationCode { get; set; }
            public string OperationDescription { get; set; }
            public string OperationName { get; set; }
            public decimal OperationQuantity { get; set; }
            public string OperationTimeUoM { get; set; }
            public int OutsourcingLeadTime { get; set; }
            public string OutsourcingUoM { get; set; }
            public decimal OverlappingQuantity { get; set; }
            /// <summary>
            /// Unlike the other child collections, Parameters holds data set rows directly, not
            /// object rows, in a plain List. The rows added here keep whatever table they belong
            /// to; the list itself does not own or copy them.
            /// </summary>
            public List<BxPPSDataSet.ProductTreeOperationParametersRow> Parameters { get; set; } = new List<BxPPSDataSet.ProductTreeOperationParametersRow>();
            public string PictureName { get; set; }
            /// <summary>
            /// ResourceRequirements and Suppliers each start as a fresh empty object list per
            /// operation. Entries marked HasBeenDeleted in the requirements list stay in the list
            /// until something removes them.
            /// </summary>
            public ProductTreeOperationResourceRequirementsObjectList ResourceRequirements { get; set; } = new ProductTreeOperationResourceRequirementsObjectList();
            public decimal SafetyTimeInSeconds { get; set; }
            public decimal SetupTimeInSeconds { get; set; }
            public ProductTreeOperationSuppliersObjectList Suppliers { get; set; } = new ProductTreeOperationSuppliersObjectList();
            public decimal TeardownGap { get; set; }
            public string TeardownGapUoM { get; set; }
            public decimal TeardownTimeInSeconds { get; set; }
            public decimal TimeBase { get; set; }
            /// <summary>
            /// OverlappingTime is a BxLibCore.BxTime and sits apart from OverlappingQuantity and
            /// IsOverlappingOperation. None of the three is derived from the others here.
            /// </summary>
            public BxLibCore.BxTime OverlappingTime { get; set; }
            public string TimeUoMTrans { get; set; }
        }

        public partial class ProductTreeOperationResourceRequirementsObjectList : BxPPSDataObjectList<ProductTreeOperationResourceRequirementsObjectRow, BxPPSDataSet.ProductTreeOperationResourceRequirementsRow>
        {
        }

        public partial class ProductTreeOperationResourceRequirementsObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ProductTreeOperationResourceRequirementsRow>
        {
            /// <summary>
            /// Amount is a decimal with no range check. Time, offset, snap and inherit values for
            /// job, setup and teardown are stored as three parallel sets of members, one set per
            /// phase.
            /// </summary>
            public decimal Amount { get; set; }
            public string Code { get; set; }
            public string ConstraintUoMTrans { get; set; }
            public string Feature { get; set; }
            public string FeatureNameTrans { get; set; }
            public bool IsMandatoryResource { get; set; }
            public bool IsNeededForJob { get; set; }
            public bool IsNeededForSetup { get; set; }
            public bool IsNeededForTeardown { get; set; }
            public decimal JobConstraintValue { get; set; }
            public string JobTimeInheritType { get; set; }
            public string JobTimeOffset { get; set; }
            public string JobTimeSnap { get; set; }
            public decimal JobTimeValue { get; set; }
            public string Name { get; set; }
            public string OperationCode { get; set; }
            public string PreferredResourceNameTrans { get; set; }
            public string PreferredWorkCenter { get; set; }
            /// <summary>
            /// ProductTreeOperationID is a string, while the operation is also named by
            /// OperationCode. Nothing in this class checks that the two refer to the same
            /// operation.
            /// </summary>
            public string ProductTreeOperationID { get; set; }
            public BxPPSDataSet.VVOperationResourceTypeEnum ResourceType { get; set; }
            public decimal SetupConstraintValue { get; set; }
            public string SetupTimeInheritType { get; set; }
            public string SetupTimeOffset { get; set; }
            public string SetupTimeSnap { get; set; }
            public decimal SetupTimeValue { get; set; }
            public decimal TeardownConstraintValue { get; set; }
            public string TeardownTimeInheritType { get; set; }
            public string TeardownTimeOffset { get; set; }
            public string TeardownTimeSnap { get; set; }
            public decimal TeardownTimeValue { get; set; }
            public string TimeUoMTrans { get; set; }
            /// <summary>
            /// HasBeenDeleted is only a flag on the object. Setting it does not take the object out
            /// of its ResourceRequirements list, so readers of the list must skip flagged entries
            /// themselves.
            /// </summary>
            public bool HasBeenDeleted { get; set; }
        }

        public partial class ProductTreeOperationSuppliersObjectList : BxPPSDataObjectList<ProductTreeOperationSuppliersObjectRow, BxPPSDataSet.ProductTreeOperationSuppliersRow>
        {
        }

        public partial class ProductTreeOperationSuppliersObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ProductTreeOperationSuppliersRow>
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string OperationCode { get; set; }
            /// <summary>
            /// PlannedQuantity on a supplier entry is a plain decimal. Nothing here checks that the
            /// entries of one operation add up to the operation's quantity.
            /// </summary>
            public decimal PlannedQuantity { get; set; }
            public string ProductTreeOperationID { get; set; }
            public string SupplierCode { get; set; }
            public string SupplierNameTrans { get; set; }
        }

        public partial class ProductTreesObjectList : BxPPSDataObjectList<ProductTreesObjectRow, BxPPSDataSet.ProductTreesRow>
        {
        }

        public partial class ProductTreesObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ProductTreesRow>
        {
            /// <summary>
            /// CalculationBaseQuantity and QuantitySBO are separate decimals on the tree. Neither
            /// is computed from the other in this class.
            /// </summary>
            public decimal CalculationBaseQuantity { get; set; }
            public bool IsVirtualTrans { get; set; }
            public BxPPSDataSet.VVMilestoneTypeEnum MilestoneType { get; set; }
            public int PriceListSBO { get; set; }
            /// <summary>
            /// The property's static type is List&lt;ProductTrees_LinesObjectRow&gt;, and the
            /// initializer puts a ProductTrees_LinesObjectList in it. That compiles only because
            /// that list type derives from this List. Any plain List can also be assigned later, so
            /// code should not cast it back to the object list type unchecked.
            /// </summary>
            public List<ProductTrees_LinesObjectRow> ProductTrees_Lines { get; set; } = new ProductTrees_LinesObjectList();
            public decimal QuantitySBO { get; set; }
            public int RecipeVersion { get; set; }
            public string RejectedWarehouse { get; set; }
            public string ToWarehouseSBO { get; set; }
            public string TreeCodeSBO { get; set; }
            /// <summary>
            /// TreeTypeSBO and MilestoneType are enums whose default is their zero member. A tree
            /// created without setting them carries those zero values, not an empty marker.
            /// </summary>
            public BxPPSDataSet.VVTreeTypesEnum TreeTypeSBO { get; set; }
        }

        public partial class ProductTrees_LinesObjectList : BxPPSDataObjectList<ProductTrees_LinesObjectRow, BxPPSDataSet.ProductTrees_LinesRow>
        {
        }

        public partial class ProductTrees_LinesObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ProductTrees_LinesRow>
        {
            public string BxID { get; set; }
            public string ItemCodeSBO { get; set; }
            public int LineNumberSBO { get; set; }
            public BxPPSDataSet.VVMilestoneTypeEnum MilestoneType { get; set; }
            /// <summary>
            /// Operation is a reference to an operation object and is null unless something sets
            /// it. Lines that carry no operation, as well as lines never filled, read as null here.
            /// </summary>
            public ProductTreeOperationObjectRow Operation { get; set; }
            public string ParentItemSBO { get; set; }
            public string ProfitCenter { get; set; }
            public decimal QuantitySBO { get; set; }
            public string RejectedWarehouse { get; set; }
            public string RowImage { get; set; }
            /// <summary>
            /// RowType and TypeSBO are two separate enums on the same line. Setting one does not
            /// change the other.
            /// </summary>
            public BxPPSDataSet.VVBOMRowTypeEnum RowType { get; set; }
            public BxPPSDataSet.VVBOMItemTypeEnum TypeSBO { get; set; }
            public string WarehouseSBO { get; set; }
            public string CommentSBO { get; set; }
            public int DrawingPosNumber { get; set; }
        }

        public partial class ProductionOrderOperationObjectList : BxPPSDataObjectList<ProductionOrderOperationObjectRow, BxPPSDataSet.ProductionOrderOperationRow>
        {
        }

        public partial class ProductionOrderOperationObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ProductionOrderOperationRow>
        {
            public decimal AfterTimeConvertedTrans { get; set; }
            public decimal AfterTimeInSeconds { get; set; }
            public decimal AllocationWindow { get; set; }
            public string AllocationWindowUoM { get; set; }
            public decimal BeforeTimeConvertedTrans { get; set; }
            public decimal BeforeTimeInSeconds { get; set; }
            /// <summary>
            /// Every begin, end, earliest, latest, preferred and pinned moment of the order
            /// operation is kept as a DateTime plus a separate BxLibCore.BxTime. Changing a date
            /// leaves its paired time as it was.
            /// </summary>
            public DateTime BeginDate { get; set; }
            public BxLibCore.BxTime BeginTime { get; set; }
            public decimal BookedCompletedQuantity { get; set; }
            public decimal BookedRejectedQuantity { get; set; }
            public string Code { get; set; }
            public decimal CompletedQuantity { get; set; }
            /// <summary>
            /// CostAmounts, ResourceRequirements and Suppliers each get a new empty object list per
            /// operation. Copying the reference to another operation shares one list between them,
            /// not a copy.
            /// </summary>
            public MaCCCostAmountObjectList CostAmounts { get; set; } = new MaCCCostAmountObjectList();
            public DateTime EarliestBeginDate { get; set; }
            public BxLibCore.BxTime EarliestBeginTime { get; set; }
            public DateTime EarliestEndDate { get; set; }
            public BxLibCore.BxTime EarliestEndTime { get; set; }
            public DateTime EndDate { get; set; }
            public BxLibCore.BxTime EndTime { get; set; }
            public decimal InHouseQuantity { get; set; }
            public decimal InHouseRatio { get; set; }
            public bool Is3rdPartyScheduled { get; set; }
            public bool IsEditableTrans { get; set; }
            /// <summary>
            /// IsOutsourced is read by the explicit cast to BoMOrProdOrderOperationRow. A null
            /// operation casts to null; otherwise a new row is made in a new table with only this
            /// flag set.
            /// </summary>
            public bool IsOutsourced { get; set; }
            public bool IsOverlappingOperation { get; set; }
            public bool IsParallelOperation { get; set; }
            /// <summary>
            /// IsPinned and PinnedStartDate/PinnedStartTime are independent. The pinned start keeps
            /// its value when IsPinned is false and is not cleared here.
            /// </summary>
            public bool IsPinned { get; set; }
            public decimal ItemsPerOutsourcingUnit { get; set; }
            public decimal JobTimeConvertedTrans { get; set; }
            public decimal JobTimeInSeconds { get; set; }
            public DateTime LatestBeginDate { get; set; }
            public BxLibCore.BxTime LatestBeginTime { get; set; }
            public DateTime LatestEndDate { get; set; }
            public BxLibCore.BxTime LatestEndTime { get; set; }
            public string MainProductCode { get; set; }
            public int MaxParallelOperations { get; set; }
            public string Message { get; set; }
            public decimal MinJobQuantity { get; set; }
            public string Name { get; set; }
            public BxPPSDataSet.VVOperationBreakTypeEnum OperationBreak { get; set; }
            public string OperationCode { get; set; }
            public string OperationDescription { get; set; }
            public string OperationName { get; set; }
            public decimal OperationQuantity { get; set; }
            public string OperationTimeUoM { get; set; }
            public int OutsourcingLeadTime { get; set; }
            public string OutsourcingUoM { get; set; }
            public decimal OverlappingQuantity { get; set; }
            /// <summary>
            /// Parameters here is a whole typed DataTable, not a list of rows as on the bill of
            /// materials operation. Each new operation object gets its own empty table.
            /// </summary>
            public BxPPSDataSet.ProductionOrderOperationParametersDataTable Parameters { get; set; } = new BxPPSDataSet.ProductionOrderOperationParametersDataTable();
            public string PictureName { get; set; }
            public DateTime PinnedStartDate { get; set; }
            public BxLibCore.BxTime PinnedStartTime { get; set; }
            public decimal PlannedQuantity { get; set; }
            public DateTime PreferredBeginDate { get; set; }
            public BxLibCore.BxTime PreferredBeginTime { get; set; }
            public DateTime PreferredEndDate { get; set; }
            public BxLibCore.BxTime PreferredEndTime { get; set; }
            public int ProductionOrderDocEntry { get; set; }
            public int ProductionOrderDocLineTrans { get; set; }
            public int ProductionOrderDocNum { get; set; }
            /// <summary>
            /// Assigning a PurchaseOrderLineExtensionDataTable to PurchaseOrders goes through the
            /// implicit conversion to List. It builds a new list holding the same row objects in
            /// table order; a null table makes the property null. Rows added to the table later do
            /// not show up in this list.
            /// </summary>
            public List<BxPPSDataSet.PurchaseOrderLineExtensionRow> PurchaseOrders { get; set; } = new List<BxPPSDataSet.PurchaseOrderLineExtensionRow>();
            public decimal RejectedQuantity { get; set; }
            public ProductionOrderOperationResourceRequirementsObjectList ResourceRequirements { get; set; } = new ProductionOrderOperationResourceRequirementsObjectList();
            public decimal SafetyTimeConvertedTrans { get; set; }
            public decimal SafetyTimeInSeconds { get; set; }
            public decimal SetupTimeConvertedTrans { get; set; }
            public decimal SetupTimeInSeconds { get; set; }
            public ProductionOrderOperationSuppliersObjectList Suppliers { get; set; } = new ProductionOrderOperationSuppliersObjectList();
            public decimal TeardownGap { get; set; }
            public string TeardownGapUoM { get; set; }
            public decimal TeardownTimeConvertedTrans { get; set; }
            public decimal TeardownTimeInSeconds { get; set; }
            public decimal TimeBase { get; set; }
            /// <summary>
            /// TotalInHouseAndOutsourcedQuantityTrans is a stored decimal, not computed from
            /// InHouseQuantity or the supplier entries. It is only as current as whatever last set
            /// it.
            /// </summary>
            public decimal TotalInHouseAndOutsourcedQuantityTrans { get; set; }
            public bool AllowOvertimeAllocation { get; set; }
            public DateTime BeginTimeReportTrans { get; set; }
            public decimal BookedJob { get; set; }
            public decimal BookedSetup { get; set; }
            public decimal BookedTeardown { get; set; }
            public decimal ConvertedBookedJobTrans { get; set; }
            public decimal ConvertedBookedSetupTrans { get; set; }
            public decimal ConvertedBookedTeardownTrans { get; set; }
            public decimal ConvertedOpenJobTrans { get; set; }
            public decimal ConvertedOpenSetupTrans { get; set; }
            public decimal ConvertedOpenTeardownTrans { get; set; }
            public decimal ConvertedPlannedJobTrans { get; set; }
            public decimal ConvertedPlannedSetupTrans { get; set; }
            public decimal ConvertedPlannedTeardownTrans { get; set; }
            public DateTime EndTimeReportTrans { get; set; }
            public string FeatureNameTrans { get; set; }
            public string FeatureTrans { get; set; }
            /// <summary>
            /// HasOperationPictureTrans is a separate bool, not derived from OperationPictureTrans.
            /// The byte array starts null, and the flag can disagree with it.
            /// </summary>
            public bool HasOperationPictureTrans { get; set; }
            public bool IsMandatoryWorkCenterTrans { get; set; }
            public string MainProductNameTrans { get; set; }
            public byte[] OperationPictureTrans { get; set; }
            public string OperationTextTrans { get; set; }
            public BxLibCore.BxTime OverlappingTime { get; set; }
            public string PreferredWorkCenterNameTrans { get; set; }
            public string PreferredWorkCenterTrans { get; set; }
            /// <summary>
            /// State is an enum whose default is its zero member. An operation object not yet
            /// filled carries that state.
            /// </summary>
            public BxPPSDataSet.VVOperationLineStateEnum State { get; set; }
            public string TimeUoMTrans { get; set; }
        }

        public partial class ProductionOrderOperationResourceRequirementsObjectList : BxPPSDataObjectList<ProductionOrderOperationResourceRequirementsObjectRow, BxPPSDataSet.ProductionOrderOperationResourceRequirementsRow>
        {
        }

        public partial class ProductionOrderOperationResourceRequirementsObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ProductionOrderOperationResourceRequirementsRow>
        {
            public decimal Amount { get; set; }
            public string Code { get; set; }
            public string Feature { get; set; }
            /// <summary>
            /// HasBeenDeleted only marks the requirement. It stays in its operation's
            /// ResourceRequirements list until removed.
            /// </summary>
            public bool HasBeenDeleted { get; set; }
            public bool IsMandatoryResource { get; set; }
            public bool IsNeededForJob { get; set; }
            public bool IsNeededForSetup { get; set; }
            public bool IsNeededForTeardown { get; set; }
            public string OperationCode { get; set; }
            public string PreferredWorkCenter { get; set; }
            public int ProductionOrderDocEntry { get; set; }
            public int ProductionOrderDocNum { get; set; }
            /// <summary>
            /// The requirement points to its operation by the string ProductionOrderOperationID and
            /// to its order by the DocEntry, DocNum and DocLine ints. Nothing here keeps these in
            /// step with the owning operation object.
            /// </summary>
            public string ProductionOrderOperationID { get; set; }
            public BxPPSDataSet.VVOperationResourceTypeEnum ResourceType { get; set; }
            public string ConstraintUoMTrans { get; set; }
            public string FeatureNameTrans { get; set; }
            public decimal JobConstraintValue { get; set; }
            public string JobTimeInheritType { get; set; }
            public string JobTimeOffset { get; set; }
            public string JobTimeSnap { get; set; }
            public decimal JobTimeValue { get; set; }
            public string Name { get; set; }
            public string PreferredResourceNameTrans { get; set; }
            public int ProductionOrderDocLine { get; set; }
            public decimal SetupConstraintValue { get; set; }
            public string SetupTimeInheritType { get; set; }
            public string SetupTimeOffset { get; set; }
            public string SetupTimeSnap { get; set; }
            public decimal SetupTimeValue { get; set; }
            public decimal TeardownConstraintValue { get; set; }
            public string TeardownTimeInheritType { get; set; }
            public string TeardownTimeOffset { get; set; }
            public string TeardownTimeSnap { get; set; }
            public decimal TeardownTimeValue { get; set; }
            public string TimeUoMTrans { get; set; }
        }

        public partial class ProductionOrderOperationSuppliersObjectList : BxPPSDataObjectList<ProductionOrderOperationSuppliersObjectRow, BxPPSDataSet.ProductionOrderOperationSuppliersRow>
        {
        }

        public partial class ProductionOrderOperationSuppliersObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ProductionOrderOperationSuppliersRow>
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string OperationCode { get; set; }
            public decimal PlannedQuantity { get; set; }
            public int ProductionOrderDocEntry { get; set; }
            public int ProductionOrderDocNum { get; set; }
            public string ProductionOrderOperationID { get; set; }
            /// <summary>
            /// QuantityOnOrderTrans, QuantityQuotedTrans and QuantityReceivedTrans are stored
            /// decimals. None is derived from PlannedQuantity or from the others.
            /// </summary>
            public decimal QuantityOnOrderTrans { get; set; }
            public decimal QuantityQuotedTrans { get; set; }
            public decimal QuantityReceivedTrans { get; set; }
            public string SupplierCode { get; set; }
            public string SupplierNameTrans { get; set; }
            /// <summary>
            /// SupplierRatio is a decimal with no range or total check across the suppliers of one
            /// operation.
            /// </summary>
            public decimal SupplierRatio { get; set; }
        }

        public partial class ProductionOrdersObjectList : BxPPSDataObjectList<ProductionOrdersObjectRow, BxPPSDataSet.ProductionOrdersRow>
        {
        }

        public partial class ProductionOrdersObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ProductionOrdersRow>
        {
            public int AbsoluteEntrySBO { get; set; }
            /// <summary>
            /// AllocateBeginDT and AllocateEndDT are single DateTime values, unlike the begin, end
            /// and due members, which pair a date with a separate BxLibCore.BxTime.
            /// </summary>
            public DateTime AllocateBeginDT { get; set; }
            public DateTime AllocateEndDT { get; set; }
            public string AllocationMessage { get; set; }
            public BxPPSDataSet.VVProductionOrderAllocationStateEnum AllocationState { get; set; }
            public BxPPSDataSet.VVAllocationStrategyEnum AllocationStrategy { get; set; }
            public decimal BaseQuantity { get; set; }
            public DateTime BeginDate { get; set; }
            public BxLibCore.BxTime BeginTime { get; set; }
            public decimal CompletedQuantitySBO { get; set; }
            public string CustomCode { get; set; }
            public string CustomerCodeSBO { get; set; }
            public int DocumentNumberSBO { get; set; }
            public DateTime DueDateSBO { get; set; }
            public BxLibCore.BxTime DueTime { get; set; }
            public DateTime EarliestBeginDate { get; set; }
            public BxLibCore.BxTime EarliestBeginTime { get; set; }
            public DateTime EarliestEndDate { get; set; }
            public BxLibCore.BxTime EarliestEndTime { get; set; }
            public DateTime EndDate { get; set; }
            public BxLibCore.BxTime EndTime { get; set; }
            /// <summary>
            /// ForceReallocation, ManualPlanning and IsAutoRoll are independent flags. Setting one
            /// does not change the others or AllocationState.
            /// </summary>
            public bool ForceReallocation { get; set; }
            public string InventoryUOMSBO { get; set; }
            public bool IsVirtualTrans { get; set; }
            public string ItemNameTrans { get; set; }
            public string ItemNoSBO { get; set; }
            public DateTime LatestBeginDate { get; set; }
            public BxLibCore.BxTime LatestBeginTime { get; set; }
            public bool ManualPlanning { get; set; }
            public string MTOScenario { get; set; }
            public decimal OperationGranularity { get; set; }
            public DateTime OrderDateSBO { get; set; }
            public int OriginNumberSBO { get; set; }
            public decimal PlannedQuantitySBO { get; set; }
            public string PmxProductionLineTrans { get; set; }
            public string PmxStatusTrans { get; set; }
            public DateTime PreferredBeginDate { get; set; }
            public BxLibCore.BxTime PreferredBeginTime { get; set; }
            public DateTime PreferredEndDate { get; set; }
            public BxLibCore.BxTime PreferredEndTime { get; set; }
            /// <summary>
            /// Declared as List&lt;ProductionOrders_LinesObjectRow&gt; but started as a
            /// ProductionOrders_LinesObjectList. Each order gets its own empty line list, and any
            /// List can replace it through the setter.
            /// </summary>
            public List<ProductionOrders_LinesObjectRow> ProductionOrders_Lines { get; set; } = new ProductionOrders_LinesObjectList();
            public BxPPSDataSet.VVProductionOrderStatusEnum ProductionOrderStatusSBO { get; set; }
            public BxPPSDataSet.VVProductionOrderTypeEnum ProductionOrderTypeSBO { get; set; }
            public string ProjectCodeSBO { get; set; }
            public decimal RejectedQuantitySBO { get; set; }
            public int SeriesSBO { get; set; }
            public DateTime StartDateSBO { get; set; }
            public BxPPSDataSet.VVProductionOrderCreateStateEnum State { get; set; }
            public string WarehouseSBO { get; set; }
            /// <summary>
            /// AllocationChecksum is a plain string, null until set. Nothing in this class computes
            /// or checks it.
            /// </summary>
            public string AllocationChecksum { get; set; }
            public string BXProductionComments { get; set; }
            public string BxID { get; set; }
            public bool IsAutoRoll { get; set; }
            /// <summary>
            /// IsDueAndBeginDatesInvalidated is a stored flag. It does not clear or recompute the
            /// due and begin dates itself.
            /// </summary>
            public bool IsDueAndBeginDatesInvalidated { get; set; }
            public int JobTicketPrintMultiple { get; set; }
            public string MilestoneGroup { get; set; }
            public BxPPSDataSet.VVMilestoneTypeEnum MilestoneType { get; set; }
            public string MissingCapacity { get; set; }
            public DateTime PlannedDueDate { get; set; }
            public BxLibCore.BxTime PlannedDueTime { get; set; }
            public BxPPSDataSet.VVProductionOrderOriginEnum ProductionOrderOriginSBO { get; set; }
            public DateTime ReleaseDueDate { get; set; }
            public BxLibCore.BxTime ReleaseDueTime { get; set; }
        }

        public partial class ProductionOrders_LinesObjectList : BxPPSDataObjectList<ProductionOrders_LinesObjectRow, BxPPSDataSet.ProductionOrders_LinesRow>
        {
        }

        public partial class ProductionOrders_LinesObjectRow : BxPPSDataObjectRow<BxPPSDataSet.ProductionOrders_LinesRow>
        {
            public decimal BaseQuantitySBO { get; set; }
            public string BxID { get; set; }
            public int DocNumberTrans { get; set; }
            public int DocumentAbsoluteEntrySBO { get; set; }
            public DateTime DueDate { get; set; }
            public BxLibCore.BxTime DueTime { get; set; }
            public string InventoryUoMTrans { get; set; }
            public decimal IssuedQuantitySBO { get; set; }
            public string ItemNameTrans { get; set; }
            public string ItemNoSBO { get; set; }
            public BxPPSDataSet.VVBOMItemTypeEnum ItemTypeSBO { get; set; }
            public int LineNumberSBO { get; set; }
            public string MainProductCodeTrans { get; set; }
            public string MainProductNameTrans { get; set; }
            public string MilestoneGroup { get; set; }
            public BxPPSDataSet.VVMilestoneTypeEnum MilestoneType { get; set; }
            public BxPPSDataSet.VVMRPResultEnum MRPResult { get; set; }
            public string OperationReference { get; set; }
            public decimal PlannedQuantitySBO { get; set; }
            /// <summary>
            /// ProductionOrdersOperation is null unless something sets it. Lines whose RowType is
            /// Operation and other lines alike hold only what was assigned.
            /// </summary>
            public ProductionOrderOperationObjectRow ProductionOrdersOperation { get; set; }
            public string ProfitCenter { get; set; }
            public BxPPSDataSet.VVBOMRowTypeEnum RowType { get; set; }
            public int VisualOrderSBO { get; set; }
            public string WarehouseSBO { get; set; }
            public string Comment { get; set; }
            public int DrawingPosNumber { get; set; }
            // by the row type: a line the order makes (by- or unfinished product), else one it consumes
            public bool IsMaterial { get { return RowType != BxPPSDataSet.VVBOMRowTypeEnum.Operation && !IsProduct; } }
            /// <summary>
            /// IsProduct and IsMaterial are computed on each read from RowType and are never
            /// stored. For example, ItemOutputByProductSBO gives IsProduct true and IsMaterial
            /// false. Operation gives both false. Any other row type gives IsProduct false and
            /// IsMaterial true.
            /// </summary>
            public bool IsProduct { get { return RowType == BxPPSDataSet.VVBOMRowTypeEnum.ItemOutputByProductSBO || RowType == BxPPSDataSet.VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO; } }
            /// <summary>
            /// PlannedInhouseQuantityTrans is stored apart from PlannedQuantitySBO and is not
            /// computed from it here.
            /// </summary>
            public decimal PlannedInhouseQuantityTrans { get; set; }
            public BxPPSDataSet.VVProductTypeEnum ProductTypeTrans { get; set; }
            public BxPPSDataSet.VVIssueMethodEnum ProductionOrderIssueTypeSBO { get; set; }
            public string RowImage { get; set; }
        }
    }
}
