// Row members of the data set that are no database fields.
namespace BxPPSDataSets
{
    public partial class BxPPSDataSet
    {
        public partial class PDCBookingRow
        {
            /// <summary>The operation parameters entered with the booking (null when none were).</summary>
            public PDCOperationParametersDataTable OperationParameters { get; set; }

            /// <summary>The booking's posting code.</summary>
            public VVPDCPostingCodeEnum PostingCodeAsEnumValue { get { return PostingCode; } }
        }

        public partial class RecipeRow
        {
            /// <summary>
            /// Backing field for RecipeLines; it stays null until the getter or setter first
            /// touches it, so a row whose lines are never used carries no table.
            /// </summary>
            private RecipeLinesDataTable myRecipeLines;

            /// <summary>The lines of the recipe, loaded with it or edited on the form (an empty table until then).</summary>
            public RecipeLinesDataTable RecipeLines
            {
                // The first read creates an empty table and keeps it, so later reads return the
                // same instance and lines added to it stay with the row; a row whose lines were
                // never read or set yields an empty table rather than null.
                get { return myRecipeLines ?? (myRecipeLines = new RecipeLinesDataTable()); }
                // The value is stored as given; assigning null makes the next read create a fresh
                // empty table, so the getter never hands out null.
                set { myRecipeLines = value; }
            }
        }
    }
}

namespace BxPPSDataSets
{
    /// <summary>The data set's tables are installed by the database setup.</summary>
    public partial class BxPPSDataSet : BxDALInterfaces.BxIDataSet
    {
    }
}

namespace BxPPSDataSets
{
    public partial class BxPPSDataSet
    {
        /// <summary>A resource of any type: a row of WorkCenter, EmpResource, Tool or Constraint.</summary>
        public interface IResourceRow
        {
            /// <summary>
            /// Code and the other members below resolve to same-named members of each of the four
            /// row classes; only ResourceType and the work center's Quantity are written out in the
            /// classes further down.
            /// </summary>
            string Code { get; set; }
            string Name { get; set; }
            bool IsActive { get; set; }
            string ShiftModel { get; set; }
            System.DateTime FirstCapacityDate { get; set; }
            System.DateTime LastCapacityDate { get; set; }
            int BinLocation { get; set; }
            /// <summary>The type of the resource, by its table.</summary>
            VVOperationResourceTypeEnum ResourceType { get; }
            bool IsUnlimited { get; set; }
            string ProfitCenterCode { get; set; }
            string BinLocationNameTrans { get; set; }
            /// <summary>The amount the resource offers at a time (a work center: 1).</summary>
            decimal Quantity { get; }
            /// <summary>
            /// Table, RowState, IsNull, the indexer and Delete are DataRow's own members, so code
            /// holding only the interface can still check state and nulls and reach columns the
            /// interface does not list.
            /// </summary>
            System.Data.DataTable Table { get; }
            /// <summary>
            /// Check this before reading fields: reading the current value of a Deleted row throws
            /// DeletedRowInaccessibleException.
            /// </summary>
            System.Data.DataRowState RowState { get; }
            /// <summary>
            /// Pass a column from the matching IResourceDataTable, such as
            /// row.IsNull(table.ShiftModelColumn), and test before reading a field that may hold
            /// DBNull, since generated typed getters throw on it.
            /// </summary>
            bool IsNull(System.Data.DataColumn column);
            /// <summary>
            /// Reads or writes by column name, for fields that only one resource table has; a name
            /// the table does not contain throws ArgumentException.
            /// </summary>
            object this[string columnName] { get; set; }
            /// <summary>
            /// An unchanged or modified row is marked Deleted and stays in Rows until changes are
            /// accepted; a row still in Added state leaves its table at once.
            /// </summary>
            void Delete();
        }

        /// <summary>The table of resources of one type.</summary>
        public interface IResourceDataTable
        {
            /// <summary>
            /// The column properties let code written once for all four resource tables do lookups
            /// and null checks, such as row.IsNull(table.BinLocationColumn).
            /// </summary>
            System.Data.DataColumn CodeColumn { get; }
            System.Data.DataColumn NameColumn { get; }
            System.Data.DataColumn IsActiveColumn { get; }
            System.Data.DataColumn ShiftModelColumn { get; }
            System.Data.DataColumn IsUnlimitedColumn { get; }
            System.Data.DataColumn ProfitCenterCodeColumn { get; }
            System.Data.DataColumn BinLocationColumn { get; }
            System.Data.DataColumn BinLocationNameTransColumn { get; }
            int Count { get; }
            System.Data.DataRowCollection Rows { get; }
            string TableName { get; }
            /// <summary>
            /// Returns the untyped row of DataTable.NewRow; it is detached until added to Rows, and
            /// callers cast it to the concrete row type or to IResourceRow to set its fields.
            /// </summary>
            System.Data.DataRow NewRow();
            /// <summary>
            /// Commits every pending change of the table: Added and Modified rows become Unchanged
            /// and Deleted rows leave Rows, so later RowState checks see no edits.
            /// </summary>
            void AcceptChanges();
        }

        /// <summary>The link of a resource of any type to a feature: a row of WorkCenterFeatures, EmployeeFeatures, ToolFeatures or ConstraintFeatures.</summary>
        public interface IResourceFeatureRow
        {
            /// <summary>
            /// As with IResourceRow, these resolve to same-named members of the four feature row
            /// classes; only Resource is mapped by hand below, since each table names its resource
            /// column differently.
            /// </summary>
            string Code { get; set; }
            string Name { get; set; }
            string Feature { get; set; }
            string FeatureNameTrans { get; set; }
            bool IsActive { get; set; }
            /// <summary>The code of the linked resource.</summary>
            string Resource { get; set; }
            System.Data.DataTable Table { get; }
            System.Data.DataRowState RowState { get; }
            bool IsNull(System.Data.DataColumn column);
            object this[string columnName] { get; set; }
            void Delete();
        }

        /// <summary>The feature links of resources of one type.</summary>
        public interface IResourceFeatureDataTable
        {
            System.Data.DataColumn CodeColumn { get; }
            System.Data.DataColumn NameColumn { get; }
            System.Data.DataColumn FeatureColumn { get; }
            System.Data.DataColumn FeatureNameTransColumn { get; }
            System.Data.DataColumn IsActiveColumn { get; }
            /// <summary>
            /// The three time-scale columns have no matching property on IResourceFeatureRow; read
            /// them through the row's indexer with the column's ColumnName.
            /// </summary>
            System.Data.DataColumn JobTimeScaleColumn { get; }
            System.Data.DataColumn SetupTimeScaleColumn { get; }
            System.Data.DataColumn TeardownTimeScaleColumn { get; }
            /// <summary>The column naming the linked resource.</summary>
            System.Data.DataColumn ResourceColumn { get; }
            int Count { get; }
            System.Data.DataRowCollection Rows { get; }
            System.Data.DataRow NewRow();
            void AcceptChanges();
        }

        public partial class WorkCenterRow : IResourceRow
        {
            /// <summary>
            /// A constant per class rather than a column value, so it is right even for a detached
            /// row or one whose fields are DBNull.
            /// </summary>
            public VVOperationResourceTypeEnum ResourceType { get { return VVOperationResourceTypeEnum.WorkCenter; } }
            /// <summary>
            /// Explicit implementation: visible only through IResourceRow, and 1 for every work
            /// center; the other three row classes supply Quantity from their own members.
            /// </summary>
            decimal IResourceRow.Quantity { get { return 1m; } }
        }

        public partial class EmpResourceRow : IResourceRow
        {
            public VVOperationResourceTypeEnum ResourceType { get { return VVOperationResourceTypeEnum.Employee; } }
        }

        public partial class ToolRow : IResourceRow
        {
            public VVOperationResourceTypeEnum ResourceType { get { return VVOperationResourceTypeEnum.Tool; } }
        }

        public partial class ConstraintRow : IResourceRow
        {
            public VVOperationResourceTypeEnum ResourceType { get { return VVOperationResourceTypeEnum.Constraint; } }
        }

        public partial class WorkCenterDataTable : IResourceDataTable { }
        public partial class EmpResourceDataTable : IResourceDataTable { }
        public partial class ToolDataTable : IResourceDataTable { }
        public partial class ConstraintDataTable : IResourceDataTable { }

        public partial class WorkCenterFeaturesRow : IResourceFeatureRow
        {
            /// <summary>
            /// Explicit, so the row keeps its own WorkCenter property; reading or writing Resource
            /// through the interface goes to that column, letting code link a feature without
            /// knowing the resource type.
            /// </summary>
            string IResourceFeatureRow.Resource { get { return WorkCenter; } set { WorkCenter = value; } }
        }

        public partial class EmployeeFeaturesRow : IResourceFeatureRow
        {
            /// <summary>
            /// The same mapping for employees: Resource is the EmployeeResCode field.
            /// </summary>
            string IResourceFeatureRow.Resource { get { return EmployeeResCode; } set { EmployeeResCode = value; } }
        }

        public partial class ToolFeaturesRow : IResourceFeatureRow
        {
            string IResourceFeatureRow.Resource { get { return ToolCode; } set { ToolCode = value; } }
        }

        public partial class ConstraintFeaturesRow : IResourceFeatureRow
        {
            string IResourceFeatureRow.Resource { get { return ConstraintCode; } set { ConstraintCode = value; } }
        }

        public partial class WorkCenterFeaturesDataTable : IResourceFeatureDataTable
        {
            /// <summary>
            /// ResourceColumn is the column behind each row's Resource mapping above; each pair
            /// must name the same field, such as WorkCenterColumn here with WorkCenter in
            /// WorkCenterFeaturesRow.
            /// </summary>
            System.Data.DataColumn IResourceFeatureDataTable.ResourceColumn { get { return WorkCenterColumn; } }
        }
        public partial class EmployeeFeaturesDataTable : IResourceFeatureDataTable
        {
            System.Data.DataColumn IResourceFeatureDataTable.ResourceColumn { get { return EmployeeResCodeColumn; } }
        }
        public partial class ToolFeaturesDataTable : IResourceFeatureDataTable
        {
            System.Data.DataColumn IResourceFeatureDataTable.ResourceColumn { get { return ToolCodeColumn; } }
        }
        public partial class ConstraintFeaturesDataTable : IResourceFeatureDataTable
        {
            System.Data.DataColumn IResourceFeatureDataTable.ResourceColumn { get { return ConstraintCodeColumn; } }
        }
    }
}

namespace BxPPSDataSets
{
    public partial class BxPPSDataSet
    {
        /// <summary>A sales document of either kind: a row of SalesOrders or SalesQuotations.</summary>
        public interface ISalesRow
        {
            /// <summary>
            /// Unlike the line interface, ISalesRow has no Table or RowState, so code holding only
            /// this interface cannot see whether the row was deleted.
            /// </summary>
            int DocEntrySBO { get; set; }
            string CardCodeSBO { get; set; }
            string CurSourceSBO { get; set; }
            string DocCurSBO { get; set; }
        }

        /// <summary>A line of a sales document of either kind: a row of SalesOrders_Lines or SalesQuotations_Lines.</summary>
        public interface ISales_LinesRow
        {
            /// <summary>
            /// DocEntrySBO and LineNumSBO together identify a line;
            /// SalesOrders_LinesDataTable.FindRowByDocEntryAndLineNumber looks rows up by this
            /// pair.
            /// </summary>
            int DocEntrySBO { get; set; }
            int LineNumSBO { get; set; }
            string ItemCodeSBO { get; set; }
            decimal QuantitySBO { get; set; }
            decimal NumPerMsrSBO { get; set; }
            string UnitSBO { get; set; }
            /// <summary>
            /// Table, RowState and IsNull come from DataRow; test nulls with the columns of
            /// ISales_LinesDataTable, which lists only the key, item and quantity columns.
            /// </summary>
            System.Data.DataTable Table { get; }
            System.Data.DataRowState RowState { get; }
            bool IsNull(System.Data.DataColumn column);
        }

        /// <summary>The lines of a sales document of either kind.</summary>
        public interface ISales_LinesDataTable
        {
            /// <summary>
            /// Exposes the columns behind four of the line's properties; NumPerMsrSBO and UnitSBO
            /// have no column here, so code holding only this interface reaches them through the
            /// row.
            /// </summary>
            System.Data.DataColumn DocEntrySBOColumn { get; }
            System.Data.DataColumn LineNumSBOColumn { get; }
            System.Data.DataColumn ItemCodeSBOColumn { get; }
            System.Data.DataColumn QuantitySBOColumn { get; }
            int Count { get; }
            System.Data.DataRowCollection Rows { get; }
        }

        public partial class SalesOrdersRow : ISalesRow { }
        public partial class SalesQuotationsRow : ISalesRow { }
        public partial class SalesOrders_LinesRow : ISales_LinesRow { }
        public partial class SalesQuotations_LinesRow : ISales_LinesRow { }
        public partial class SalesOrders_LinesDataTable : ISales_LinesDataTable { }
        public partial class SalesQuotations_LinesDataTable : ISales_LinesDataTable { }
    }
}
