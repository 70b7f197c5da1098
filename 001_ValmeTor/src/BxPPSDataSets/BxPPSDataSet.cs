// The add-on's typed data set: the tables, rows and columns are generated at build time from
// BxPPSDataSet.xsd (see BxPPSDataSet.targets); this part adds the shared instance, the scratch
// table factory, the schema checksum and the small types the code keeps beside the tables.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BxLibCore;

namespace BxPPSDataSets
{
    public partial class BxPPSDataSet
    {
        private static BxPPSDataSet me;
        /// <summary>
        /// Holds the shared instance. It is null until Me is first read and again after ClearMe,
        /// and it is only read or written while meLock is held.
        /// </summary>
        private static readonly object meLock = new object();

        /// <summary>The data set shared by the whole add-on, made on first use.</summary>
        public static BxPPSDataSet Me
        {
            get
            {
                // The lock is taken on every read, not only the first. The null check and the
                // assignment therefore run as one step, so two threads reading Me at the same
                // moment receive the same instance rather than two.
                lock (meLock)
                {
                    // After ClearMe has set the field back to null, this branch runs again and
                    // builds a fresh data set with no rows.
                    if (me == null)
                        me = new BxPPSDataSet();
                    return me;
                }
            }
        }

        /// <summary>Drops the shared data set with all the rows it holds; the next use of Me starts empty.</summary>
        public static void ClearMe()
        {
            lock (meLock)
            {
                // Calling ClearMe before Me was ever read, or calling it twice, returns here
                // without building an instance.
                if (me == null)
                    return;
                // DataSet.Clear removes the rows of every table first. A caller that kept a
                // reference from an earlier Me read still points at this emptied, disposed object,
                // not at the instance the next Me read creates.
                me.Clear();
                me.Dispose();
                // Nulling the field, not the Clear or Dispose above, is what makes the next Me
                // read build a new data set.
                me = null;
            }
        }

        /// <summary>
        /// A table leaves the data set with its relations (the schema's relations serve the foreign-key jobs), so
        /// Tables.Clear() and Remove work on it as on a data set without relations (closing the MRP results).
        /// </summary>
        protected override void OnRemoveTable(DataTable table)
        {
            // Child and parent relations are both gathered, so a table that is the child of one
            // table and the parent of another loses both links. ToList copies them first because
            // Relations.Remove takes each relation out of the tables' relation collections;
            // removing while enumerating those live collections would throw
            // InvalidOperationException.
            foreach (DataRelation relation in table.ChildRelations.Cast<DataRelation>().Concat(table.ParentRelations.Cast<DataRelation>()).ToList())
                Relations.Remove(relation);
        }

        /// <summary>Empties and disposes a scratch table; a null table is left alone.</summary>
        public static void ClearDisposeNullDataTable(DataTable table)
        {
            // A null table is accepted, so callers can pass a variable whose table was never
            // created.
            if (table == null)
                return;
            // Rows are cleared before Dispose. The caller's variable is not nulled and still
            // refers to the emptied table.
            table.Clear();
            table.Dispose();
        }

        /// <summary>The resource type a resource type option (its number, code or name) stands for.</summary>
        public static VVOperationResourceTypeEnum GetResourceTypeEnumFromString(string value)
        {
            // Only forwards to VVOperationResourceType.ToEnum, so whatever that call returns or
            // throws for an unmatched or null string reaches the caller unchanged.
            return VVOperationResourceType.ToEnum(value);
        }

        /// <summary>
        /// Hash of the database fields the schema defines (table, field, type and size of every
        /// stored column). The add-on refuses to start when it differs from the hash recorded with
        /// the database version (BxPPSVersions.DATABASEVERSIONBASEDONHASH).
        /// </summary>
        public string DBFieldCheckSum
        {
            get
            {
                // One entry per column that has a database mapping, in the form
                // table:column:type:size.
                var lines = new List<string>();
                foreach (DataTable table in Tables)
                {
                    // Tables without a DBTableName extended property contribute nothing, even if
                    // some of their columns carry DBColumnName.
                    if (!table.ExtendedProperties.ContainsKey("DBTableName"))
                        continue;
                    // Worked example: table T with column C, DBType nvarchar and DBSize 50 gives
                    // the entry "T:C:nvarchar:50". The PropertyCollection indexer returns null for
                    // a missing key and string.Join writes null as empty, so a column without
                    // DBSize gives "T:C:nvarchar:".
                    foreach (DataColumn column in table.Columns)
                        if (column.ExtendedProperties.ContainsKey("DBColumnName"))
                            lines.Add(string.Join(":", table.ExtendedProperties["DBTableName"], column.ExtendedProperties["DBColumnName"],
                                                  column.ExtendedProperties["DBType"], column.ExtendedProperties["DBSize"]));
                }
                // Ordinal sorting makes the hash independent of the order of tables and columns in
                // the schema and of the current culture. Duplicate entries are kept, so they do
                // count.
                lines.Sort(StringComparer.Ordinal);
                using (var md5 = MD5.Create())
                {
                    // Entries are joined with a single newline and encoded as UTF-8. With no
                    // mapped columns the input is empty, and the result is still a hash of that
                    // empty input.
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Join("\n", lines)));
                    // X2 gives two uppercase hex digits per byte, for example 0x0A becomes "0A".
                    // The 16 MD5 bytes therefore always give a 32-character string, and comparing
                    // it to a recorded value is case-sensitive.
                    return string.Concat(hash.Select(b => b.ToString("X2")));
                }
            }
        }

        /// <summary>
        /// Copies Locale and CaseSensitive so that string comparison, sorting and Select filters on
        /// a scratch table behave as they do in the data set. The table is not added to Tables, so
        /// the data set's relations do not apply to it.
        /// </summary>
        private T NewTable<T>(T table) where T : DataTable
        {
            table.Locale = Locale;
            table.CaseSensitive = CaseSensitive;
            return table;
        }

        // Empty tables of the data set's schema, not part of the data set, for one load or report.
        public AttendanceLogDataTable NewAttendanceLogDataTable() { return NewTable(new AttendanceLogDataTable()); }
        /// <summary>
        /// Each factory builds the generated table type directly, so columns and keys come from
        /// that type's constructor and NewTable only adds the culture settings. Every call returns
        /// a new table that the caller owns.
        /// </summary>
        public AttendanceRptDataTable NewAttendanceRptDataTable() { return NewTable(new AttendanceRptDataTable()); }
        public BatchReplaceHistoryDataTable NewBatchReplaceHistoryDataTable() { return NewTable(new BatchReplaceHistoryDataTable()); }
        public BusinessPartnersDataTable NewBusinessPartnersDataTable() { return NewTable(new BusinessPartnersDataTable()); }
        public CalcResultsDataTable NewCalcResultsDataTable() { return NewTable(new CalcResultsDataTable()); }
        public CompanyDetailsDataTable NewCompanyDetailsDataTable() { return NewTable(new CompanyDetailsDataTable()); }
        public ConstraintDataTable NewConstraintDataTable() { return NewTable(new ConstraintDataTable()); }
        public ConstraintFeaturesDataTable NewConstraintFeaturesDataTable() { return NewTable(new ConstraintFeaturesDataTable()); }
        public EmpResourceDataTable NewEmpResourceDataTable() { return NewTable(new EmpResourceDataTable()); }
        public EmployeeFeaturesDataTable NewEmployeeFeaturesDataTable() { return NewTable(new EmployeeFeaturesDataTable()); }
        public FPDailyPlansDataTable NewFPDailyPlansDataTable() { return NewTable(new FPDailyPlansDataTable()); }
        public IssueForProductionLineRequestDataTable NewIssueForProductionLineRequestDataTable() { return NewTable(new IssueForProductionLineRequestDataTable()); }
        public IssueReceiptLineSerialBatchRequestDataTable NewIssueReceiptLineSerialBatchRequestDataTable() { return NewTable(new IssueReceiptLineSerialBatchRequestDataTable()); }
        public ItemShortageReportDataTable NewItemShortageReportDataTable() { return NewTable(new ItemShortageReportDataTable()); }
        public ItemsDataTable NewItemsDataTable() { return NewTable(new ItemsDataTable()); }
        public JobReqReportPrintMultiplierDataTable NewJobReqReportPrintMultiplierDataTable() { return NewTable(new JobReqReportPrintMultiplierDataTable()); }
        public MRPErrorLogDataTable NewMRPErrorLogDataTable() { return NewTable(new MRPErrorLogDataTable()); }
        public MRPResourcePlanDataTable NewMRPResourcePlanDataTable() { return NewTable(new MRPResourcePlanDataTable()); }
        public MRPSummaryDetailsLogDataTable NewMRPSummaryDetailsLogDataTable() { return NewTable(new MRPSummaryDetailsLogDataTable()); }
        public MRPSummaryDetailsParamsDataTable NewMRPSummaryDetailsParamsDataTable() { return NewTable(new MRPSummaryDetailsParamsDataTable()); }
        public MaCCCalculatedCostSchemaLineDataTable NewMaCCCalculatedCostSchemaLineDataTable() { return NewTable(new MaCCCalculatedCostSchemaLineDataTable()); }
        public MaCCCalculatedCostTypeOfObjectLineDataTable NewMaCCCalculatedCostTypeOfObjectLineDataTable() { return NewTable(new MaCCCalculatedCostTypeOfObjectLineDataTable()); }
        public MaCCCalculatedObjectDataTable NewMaCCCalculatedObjectDataTable() { return NewTable(new MaCCCalculatedObjectDataTable()); }
        public MaCCCalculatedObjectLineDataTable NewMaCCCalculatedObjectLineDataTable() { return NewTable(new MaCCCalculatedObjectLineDataTable()); }
        public MaCCCalculatedPriceDataTable NewMaCCCalculatedPriceDataTable() { return NewTable(new MaCCCalculatedPriceDataTable()); }
        public MaCCCalculatedPriceSchemaLineDataTable NewMaCCCalculatedPriceSchemaLineDataTable() { return NewTable(new MaCCCalculatedPriceSchemaLineDataTable()); }
        public MaCCCostAmountDataTable NewMaCCCostAmountDataTable() { return NewTable(new MaCCCostAmountDataTable()); }
        public MaCCCostSchemaDataTable NewMaCCCostSchemaDataTable() { return NewTable(new MaCCCostSchemaDataTable()); }
        public MaCCCostSchemaLineDataTable NewMaCCCostSchemaLineDataTable() { return NewTable(new MaCCCostSchemaLineDataTable()); }
        public MaCCCostTypeDataTable NewMaCCCostTypeDataTable() { return NewTable(new MaCCCostTypeDataTable()); }
        public MaCCIntermediateCostDataTable NewMaCCIntermediateCostDataTable() { return NewTable(new MaCCIntermediateCostDataTable()); }
        public MaCCPriceSchemaDataTable NewMaCCPriceSchemaDataTable() { return NewTable(new MaCCPriceSchemaDataTable()); }
        public MaCCPriceSchemaLineDataTable NewMaCCPriceSchemaLineDataTable() { return NewTable(new MaCCPriceSchemaLineDataTable()); }
        public ManufacturingOperationDataTable NewManufacturingOperationDataTable() { return NewTable(new ManufacturingOperationDataTable()); }
        public ManufacturingOperationParametersDataTable NewManufacturingOperationParametersDataTable() { return NewTable(new ManufacturingOperationParametersDataTable()); }
        public MassReschedulingDataTable NewMassReschedulingDataTable() { return NewTable(new MassReschedulingDataTable()); }
        public MissingCapacityReportDataTable NewMissingCapacityReportDataTable() { return NewTable(new MissingCapacityReportDataTable()); }
        public MissingPartsReportDataTable NewMissingPartsReportDataTable() { return NewTable(new MissingPartsReportDataTable()); }
        public OperationResourceRequirementsDataTable NewOperationResourceRequirementsDataTable() { return NewTable(new OperationResourceRequirementsDataTable()); }
        public OrderRecomTopOrderLinesReferenceDataTable NewOrderRecomTopOrderLinesReferenceDataTable() { return NewTable(new OrderRecomTopOrderLinesReferenceDataTable()); }
        public OrderRecommendationDataTable NewOrderRecommendationDataTable() { return NewTable(new OrderRecommendationDataTable()); }
        public OutsourcingProductionCreationDataTable NewOutsourcingProductionCreationDataTable() { return NewTable(new OutsourcingProductionCreationDataTable()); }
        public PDCBookingDataTable NewPDCBookingDataTable() { return NewTable(new PDCBookingDataTable()); }
        public PDCManagingRejectedBatchPDCTransactionsDataTable NewPDCManagingRejectedBatchPDCTransactionsDataTable() { return NewTable(new PDCManagingRejectedBatchPDCTransactionsDataTable()); }
        public PDCMaterialQuantitiesDataTable NewPDCMaterialQuantitiesDataTable() { return NewTable(new PDCMaterialQuantitiesDataTable()); }
        public PDCOperationParametersDataTable NewPDCOperationParametersDataTable() { return NewTable(new PDCOperationParametersDataTable()); }
        public PDCProductQuantitiesDataTable NewPDCProductQuantitiesDataTable() { return NewTable(new PDCProductQuantitiesDataTable()); }
        public PDCSerialBatchDataTable NewPDCSerialBatchDataTable() { return NewTable(new PDCSerialBatchDataTable()); }
        public ProductTreeOperationDataTable NewProductTreeOperationDataTable() { return NewTable(new ProductTreeOperationDataTable()); }
        public ProductTreeOperationParametersDataTable NewProductTreeOperationParametersDataTable() { return NewTable(new ProductTreeOperationParametersDataTable()); }
        public ProductTreeOperationResourceRequirementsDataTable NewProductTreeOperationResourceRequirementsDataTable() { return NewTable(new ProductTreeOperationResourceRequirementsDataTable()); }
        public ProductTreeOperationSuppliersDataTable NewProductTreeOperationSuppliersDataTable() { return NewTable(new ProductTreeOperationSuppliersDataTable()); }
        public ProductTreesDataTable NewProductTreesDataTable() { return NewTable(new ProductTreesDataTable()); }
        public ProductTrees_LinesDataTable NewProductTrees_LinesDataTable() { return NewTable(new ProductTrees_LinesDataTable()); }
        public ProductionOrderOperationDataTable NewProductionOrderOperationDataTable() { return NewTable(new ProductionOrderOperationDataTable()); }
        public ProductionOrderOperationParametersDataTable NewProductionOrderOperationParametersDataTable() { return NewTable(new ProductionOrderOperationParametersDataTable()); }
        public ProductionOrderOperationResourceRequirementsDataTable NewProductionOrderOperationResourceRequirementsDataTable() { return NewTable(new ProductionOrderOperationResourceRequirementsDataTable()); }
        public ProductionOrderOperationSuppliersDataTable NewProductionOrderOperationSuppliersDataTable() { return NewTable(new ProductionOrderOperationSuppliersDataTable()); }
        public ProductionOrderReportHeaderDataTable NewProductionOrderReportHeaderDataTable() { return NewTable(new ProductionOrderReportHeaderDataTable()); }
        public ProductionOrderReportLineDataTable NewProductionOrderReportLineDataTable() { return NewTable(new ProductionOrderReportLineDataTable()); }
        public ProductionOrdersDataTable NewProductionOrdersDataTable() { return NewTable(new ProductionOrdersDataTable()); }
        public ProductionOrders_LinesDataTable NewProductionOrders_LinesDataTable() { return NewTable(new ProductionOrders_LinesDataTable()); }
        public ReasonCodesDataTable NewReasonCodesDataTable() { return NewTable(new ReasonCodesDataTable()); }
        public ReceiptFromProductionLineRequestDataTable NewReceiptFromProductionLineRequestDataTable() { return NewTable(new ReceiptFromProductionLineRequestDataTable()); }
        public RecipeDataTable NewRecipeDataTable() { return NewTable(new RecipeDataTable()); }
        public RecipeLinesDataTable NewRecipeLinesDataTable() { return NewTable(new RecipeLinesDataTable()); }
        public ResourceAllocationDataTable NewResourceAllocationDataTable() { return NewTable(new ResourceAllocationDataTable()); }
        public ResourceCapacitySegmentDataTable NewResourceCapacitySegmentDataTable() { return NewTable(new ResourceCapacitySegmentDataTable()); }
        public ResourceFeatureDataTable NewResourceFeatureDataTable() { return NewTable(new ResourceFeatureDataTable()); }
        public ShiftDataTable NewShiftDataTable() { return NewTable(new ShiftDataTable()); }
        public ShiftChangeReportDataTable NewShiftChangeReportDataTable() { return NewTable(new ShiftChangeReportDataTable()); }
        public ShiftDayTypeDataTable NewShiftDayTypeDataTable() { return NewTable(new ShiftDayTypeDataTable()); }
        public ShiftPlanDataTable NewShiftPlanDataTable() { return NewTable(new ShiftPlanDataTable()); }
        public ShiftPlanDayDataTable NewShiftPlanDayDataTable() { return NewTable(new ShiftPlanDayDataTable()); }
        public StockTransferLineRequestDataTable NewStockTransferLineRequestDataTable() { return NewTable(new StockTransferLineRequestDataTable()); }
        public ToolDataTable NewToolDataTable() { return NewTable(new ToolDataTable()); }
        public ToolFeaturesDataTable NewToolFeaturesDataTable() { return NewTable(new ToolFeaturesDataTable()); }
        public TopOrdersLinesForPickerDataTable NewTopOrdersLinesForPickerDataTable() { return NewTable(new TopOrdersLinesForPickerDataTable()); }
        public WorkCenterDataTable NewWorkCenterDataTable() { return NewTable(new WorkCenterDataTable()); }
        public WorkCenterFeaturesDataTable NewWorkCenterFeaturesDataTable() { return NewTable(new WorkCenterFeaturesDataTable()); }

        /// <summary>The selection of a job or material requirements report.</summary>
        public class QueryParameters
        {
            /// <summary>
            /// Plain holder with no checks. From/To pairs are not compared, so a From above its To
            /// is passed on as given. Until set, DateFrom and DateTo are DateTime.MinValue, every
            /// int is 0 and every string is null.
            /// </summary>
            public bool IsJobRequirements { get; set; }
            public DateTime DateFrom { get; set; }
            public DateTime DateTo { get; set; }
            public string WorkCenterFrom { get; set; }
            public string WorkCenterTo { get; set; }
            public string OperationFrom { get; set; }
            public string OperationTo { get; set; }
            public string ProductFrom { get; set; }
            public string ProductTo { get; set; }
            public string MaterialFrom { get; set; }
            public string MaterialTo { get; set; }
            public int MaterialGroup { get; set; }
            public string Feature { get; set; }
            public bool IncludeMaterialRequirements { get; set; }
            public bool IncludePlannedProdOrders { get; set; }
            public int ProductionOrderDocNumFrom { get; set; }
            public int ProductionOrderDocNumTo { get; set; }
            public int ProductionOrderDocEntryFrom { get; set; }
            public int ProductionOrderDocEntryTo { get; set; }
        }

        /// <summary>One line of a bill of materials or production order matrix, read once for the checks before saving.</summary>
        public class BoMOrProdOrderMatrixLineCache
        {
            /// <summary>
            /// Row, ItemCode, BaseQuantity, RowType, MilestoneType and ObjEntry can only be set
            /// through a constructor. MilestoneGroup, IssueMethod and ProdOrderOperation have
            /// public setters and can be filled or changed after construction.
            /// </summary>
            public int Row { get; private set; }
            public string ItemCode { get; private set; }
            public decimal BaseQuantity { get; private set; }
            public VVBOMRowTypeEnum RowType { get; private set; }
            public VVMilestoneTypeEnum MilestoneType { get; private set; }
            public string MilestoneGroup { get; set; }
            public string ObjEntry { get; private set; }
            /// <summary>
            /// Neither constructor sets IssueMethod, so it holds the enum's zero value until
            /// assigned.
            /// </summary>
            public VVIssueMethodEnum IssueMethod { get; set; }
            /// <summary>
            /// Null until assigned; neither constructor sets it.
            /// </summary>
            public DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow ProdOrderOperation { get; set; }

            /// <summary>
            /// Chains to the full constructor with a null milestone group, which can be set later
            /// through its public setter.
            /// </summary>
            public BoMOrProdOrderMatrixLineCache(int row, string itemCode, decimal baseQuantity, VVBOMRowTypeEnum rowType,
                                                 VVMilestoneTypeEnum milestoneType, string objEntry)
                : this(row, itemCode, baseQuantity, rowType, milestoneType, null, objEntry)
            {
            }

            public BoMOrProdOrderMatrixLineCache(int row, string itemCode, decimal baseQuantity, VVBOMRowTypeEnum rowType,
                                                 VVMilestoneTypeEnum milestoneType, string milestoneGroup, string objEntry)
            {
                // No argument is validated: null strings and any quantity, including zero or
                // negative, are stored as given.
                Row = row;
                ItemCode = itemCode;
                BaseQuantity = baseQuantity;
                RowType = rowType;
                MilestoneType = milestoneType;
                MilestoneGroup = milestoneGroup;
                ObjEntry = objEntry;
            }
        }

        public partial class PDCBookingDataTable
        {
            /// <summary>A booking's setup and teardown flags follow its posting code (the wizard and the booked setup/teardown times read them).</summary>
            protected override void OnColumnChanged(System.Data.DataColumnChangeEventArgs e)
            {
                // The base call raises ColumnChanged before the flags below are written, so
                // handlers of that event still see the old flag values. Writing the flag columns
                // re-enters this method, and those calls return at the next check because the
                // column is not the posting code.
                base.OnColumnChanged(e);
                // Setting the posting code to DBNull leaves both flags at whatever they held
                // before.
                if (e.Column != PostingCodeColumn || e.Row.IsNull(e.Column))
                    return;
                // The stored value is converted to int and cast to the enum. A number the enum
                // does not define turns into its digits under ToString, so both flags come out
                // false.
                string code = ((VVPDCPostingCodeEnum)System.Convert.ToInt32(e.Row[e.Column])).ToString();
                // StartsWith without a comparison argument is culture-sensitive and
                // case-sensitive. A name such as BookingIndependentSetup does not start with
                // Setup, so it is matched by name.
                e.Row[IsSetupBookingColumn] = code.StartsWith("Setup") || code == "BookingIndependentSetup";
                // Computed independently of the setup flag. A posting code matching neither rule
                // sets both flags to false.
                e.Row[IsTeardownBookingColumn] = code.StartsWith("Teardown") || code == "BookingIndependentTeardown";
            }
        }

        public partial class MaCCCostAmountRow
        {
            /// <summary>The kind of master data a cost amount belongs to.</summary>
            public enum ParentEnum
            {
                /// <summary>
                /// Members without explicit values are numbered from zero: ProfitCenter 0,
                /// ResourceFeature 1, ManufacturingOperation 2, ProductTree 3 and WorkCenter 4.
                /// </summary>
                ProfitCenter,
                ResourceFeature,
                ManufacturingOperation,
                ProductTree,
                WorkCenter,
                /// <summary>
                /// An alias with the same value 4 as WorkCenter, so parsing either name gives the
                /// same value. ToString of 4 does not guarantee which of the two names comes back.
                /// </summary>
                WORK_CENTER = WorkCenter,
                /// <summary>
                /// An implicit value continues from the previous member, here the alias with 4, so
                /// ProdOrder is 5.
                /// </summary>
                ProdOrder
            }
        }
    }
}
