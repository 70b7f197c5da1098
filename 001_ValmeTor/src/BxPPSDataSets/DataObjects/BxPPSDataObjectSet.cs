// Loading and saving of the data objects (their properties are in BxPPSDataObjectSet.Members.cs):
// a property takes the value of the row's column of the same name. The plain load/save moves the
// stored fields only; the ...WithAllProperties forms also move the screen-only ...Trans columns.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace BxPPSDataSets.DataObjects
{
    public partial class BxPPSDataObjectSet
    {
        /// <summary>What every data object can do, whatever row type it mirrors.</summary>
        internal interface IBxPPSDataObjectRow
        {
            /// <summary>
            /// Lets the belonging code load and save a nested object of any row type without
            /// knowing its TRow. The implementations always use all properties, so nested objects
            /// also carry their ...Trans columns and their own belongings.
            /// </summary>
            void LoadAll(DataRow row);
            void SaveAll(DataRow row);
        }

        /// <summary>
        /// Data moves by name through reflection. Pairs links columns to properties, Load and Save
        /// move the values through ConvertTo, and the ...Belongings methods do the same for the
        /// rows a typed row holds beside its columns. RowState records the object's intended
        /// change, which the list's Save turns into the state of the row.
        /// </summary>
        public abstract class BxPPSDataObjectRow<TRow> : BxLibCore.BxDataObjectRow<TRow>, IBxPPSDataObjectRow where TRow : DataRow
        {
            /// <summary>What saving does with the object: add a row, change it, or delete it.</summary>
            public DataRowState RowState { get; set; } = DataRowState.Added;

            /// <summary>
            /// Pairs each column of the row's table, in column order, with the public property of
            /// the same case-sensitive name on the runtime type. The property must be readable,
            /// writable and not indexed; other columns are passed over.
            /// </summary>
            private IEnumerable<Tuple<DataColumn, PropertyInfo>> Pairs(DataRow row, bool allProperties)
            {
                foreach (DataColumn column in row.Table.Columns)
                {
                    // The suffix test is ordinal, so "QuantityTrans" is skipped on a plain load or
                    // save but "Quantitytrans" is not.
                    if (!allProperties && column.ColumnName.EndsWith("Trans", StringComparison.Ordinal))
                        continue;
                    PropertyInfo property = GetType().GetProperty(column.ColumnName);
                    if (property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                        yield return Tuple.Create(column, property);
                }
            }

            private void Load(DataRow row, bool allProperties)
            {
                foreach (var pair in Pairs(row, allProperties))
                {
                    // DBNull becomes null so that ConvertTo can give the property type's empty
                    // value.
                    object value = row.IsNull(pair.Item1) ? null : row[pair.Item1];
                    pair.Item2.SetValue(this, ConvertTo(value, pair.Item2.PropertyType));
                }
                if (allProperties)
                    LoadBelongings(row);
                // A row made by NewRow but never added is Detached; the object counts it as Added
                // so that saving inserts it. Any other row state is copied as it is.
                RowState = row.RowState == DataRowState.Detached ? DataRowState.Added : row.RowState;
                // Runs last, so overrides see every loaded field and the final RowState.
                OnLoaded(row);
            }

            // The rows a typed row holds beside its fields (an order's lines, a line's operation, an
            // operation's requirements...) become the objects and lists of the same name.
            private void LoadBelongings(DataRow row)
            {
                // DeclaredOnly keeps DataRow's own properties (Table, ItemArray, RowState...) out
                // and leaves only what the typed row class declares.
                foreach (PropertyInfo held in row.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    PropertyInfo property = GetType().GetProperty(held.Name);
                    // Column properties of the typed row are fields already handled by Pairs, so
                    // only non-column properties with a writable counterpart are taken.
                    if (property == null || !property.CanWrite || row.Table.Columns.Contains(held.Name))
                        continue;
                    object value = held.GetValue(row);
                    // A single held row becomes one new object of the property's type. That type
                    // needs a public parameterless constructor.
                    if (value is DataRow && typeof(IBxPPSDataObjectRow).IsAssignableFrom(property.PropertyType))
                    {
                        var item = (IBxPPSDataObjectRow)Activator.CreateInstance(property.PropertyType);
                        item.LoadAll((DataRow)value);
                        property.SetValue(this, item);
                    }
                    else if (value is System.Collections.IEnumerable && ListTypeOf(property).GetMethod("LoadFromDataRowsWithAllProperties") != null)
                    {
                        // ListTypeOf is used because a property declared as List<XObjectRow> lacks
                        // the load method; its initial XObjectList value has it.
                        object list = Activator.CreateInstance(ListTypeOf(property));
                        ListTypeOf(property).GetMethod("LoadFromDataRowsWithAllProperties").Invoke(list, new[] { value });
                        property.SetValue(this, list);
                    }
                }
            }

            /// <summary>The object list type of a list property: its declared type, or that of its initial value (a property declared as List&lt;XObjectRow&gt;).</summary>
            private System.Type ListTypeOf(System.Reflection.PropertyInfo property)
            {
                // Example: a property declared List<XObjectRow> whose value is an XObjectList
                // gives XObjectList. When the value is null, it gives List<XObjectRow>, so
                // LoadBelongings skips the property.
                object initial = property.GetValue(this);
                return initial != null && property.PropertyType.IsAssignableFrom(initial.GetType()) ? initial.GetType() : property.PropertyType;
            }

            private void Save(DataRow row, bool allProperties)
            {
                foreach (var pair in Pairs(row, allProperties))
                {
                    object value = pair.Item2.GetValue(this);
                    // Example: an enum property saved into an Int32 column is stored as its
                    // number, through ConvertTo's enum branch.
                    row[pair.Item1] = value == null ? DBNull.Value : ConvertTo(value, pair.Item1.DataType);
                }
                if (allProperties)
                    SaveBelongings(row);
            }

            // And back: the objects and lists become the rows of the same name the typed row holds.
            private void SaveBelongings(DataRow row)
            {
                foreach (PropertyInfo held in row.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    PropertyInfo property = GetType().GetProperty(held.Name);
                    // Here the row's property must have a setter, because the typed row is written
                    // rather than the object.
                    if (property == null || !held.CanWrite || row.Table.Columns.Contains(held.Name))
                        continue;
                    object value = property.GetValue(this);
                    // A generic held type such as List<XRow> gives XRow. Otherwise the held type
                    // itself is used, whether a row or a table type.
                    System.Type rowType = held.PropertyType.IsGenericType ? held.PropertyType.GetGenericArguments()[0] : held.PropertyType;
                    System.Type tableType = typeof(DataTable).IsAssignableFrom(rowType) ? rowType
                        : rowType.DeclaringType?.GetNestedType(rowType.Name.Substring(0, rowType.Name.Length - 3) + "DataTable");
                    // Without a matching table type the property is left as the row has it.
                    if (tableType == null)
                        continue;
                    // Each property gets a fresh, empty table that belongs to no dataset.
                    var table = (DataTable)Activator.CreateInstance(tableType);
                    if (value is IBxPPSDataObjectRow && typeof(DataRow).IsAssignableFrom(held.PropertyType))
                    {
                        // The new row is never added to the table, so it stays Detached when it is
                        // set on the typed row.
                        DataRow heldRow = table.NewRow();
                        ((IBxPPSDataObjectRow)value).SaveAll(heldRow);
                        held.SetValue(row, heldRow);
                    }
                    else if (value != null && value.GetType().GetMethod("SaveToDataTableWithAllProperties") != null)
                    {
                        // The list's save adds one row per object, each in the object's state.
                        value.GetType().GetMethod("SaveToDataTableWithAllProperties").Invoke(value, new object[] { table });
                        if (held.PropertyType.IsInstanceOfType(table))
                            held.SetValue(row, table);
                        else
                        {
                            // A held type that is not a table must be a creatable IList, such as
                            // List<XRow>. Rows the list save marked Deleted are left out.
                            var rows = (System.Collections.IList)Activator.CreateInstance(held.PropertyType);
                            foreach (DataRow heldRow in table.Rows)
                                if (heldRow.RowState != DataRowState.Deleted)
                                    rows.Add(heldRow);
                            held.SetValue(row, rows);
                        }
                    }
                }
            }

            /// <summary>
            /// Hook called at the end of every load, plain or with all properties.
            /// </summary>
            protected virtual void OnLoaded(DataRow row)
            {
            }

            /// <summary>
            /// Explicit, so these two are reachable only through the interface; the belonging code
            /// calls them.
            /// </summary>
            void IBxPPSDataObjectRow.LoadAll(DataRow row) { Load(row, true); }
            void IBxPPSDataObjectRow.SaveAll(DataRow row) { Save(row, true); }

            /// <summary>
            /// The plain forms override the base class's contract and leave ...Trans columns and
            /// belongings alone.
            /// </summary>
            public override void LoadFromDataRow(TRow row) { Load(row, false); }
            public void LoadFromDataRowWithAllProperties(TRow row) { Load(row, true); }
            public override void SaveToDataRow(TRow row) { Save(row, false); }
            public void SaveToDataRowWithAllProperties(TRow row) { Save(row, true); }

            private static object ConvertTo(object value, Type type)
            {
                // a time left empty is the null time (new BxTime()), as the recordset reads it
                if (value == null)
                    return type.IsValueType || type == typeof(BxLibCore.BxTime) ? Activator.CreateInstance(type) : null;
                // A value already of the target type is returned as it is.
                if (type.IsInstanceOfType(value))
                    return value;
                // Enums go through Int32: a stored 2 becomes the member whose value is 2. A
                // numeric string such as "2" also converts.
                if (type.IsEnum)
                    return Enum.ToObject(type, Convert.ToInt32(value));
                // Example: an enum member with value 3 saved into a Decimal column becomes 3m.
                if (value is Enum)
                    return Convert.ChangeType(Convert.ToInt32(value), type);
                // Example: 2.5m into an Int32 property gives 2, because Convert rounds half to
                // even; 3.5m would give 4.
                return Convert.ChangeType(value, type);
            }
        }

        public abstract class BxPPSDataObjectList<T, TRow> : List<T> where T : BxPPSDataObjectRow<TRow>, new() where TRow : DataRow
        {
            private void Load(IEnumerable<DataRow> rows, bool allProperties)
            {
                // Loading replaces the contents instead of appending to them.
                Clear();
                foreach (DataRow row in rows)
                {
                    // A deleted row's current values cannot be read, so it yields no object.
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    var item = new T();
                    if (allProperties)
                        item.LoadFromDataRowWithAllProperties((TRow)row);
                    else
                        item.LoadFromDataRow((TRow)row);
                    Add(item);
                }
            }

            // Each object becomes a new row of the table, in the state the object is in, so that
            // an update of the table adds, changes or deletes its record.
            private void Save(DataTable table, bool allProperties)
            {
                foreach (T item in this)
                {
                    // The table must be the typed table whose rows are TRow, or the cast fails.
                    var row = (TRow)table.NewRow();
                    if (allProperties)
                        item.SaveToDataRowWithAllProperties(row);
                    else
                        item.SaveToDataRow(row);
                    table.Rows.Add(row);
                    // Objects meant for insertion stay Added, the state Rows.Add gives.
                    if (item.RowState == DataRowState.Added || item.RowState == DataRowState.Detached)
                        continue;
                    // AcceptChanges makes the row Unchanged first. SetModified only works on an
                    // Unchanged row, and Delete on an Added row would remove it instead of marking
                    // it Deleted. Unchanged objects end here as Unchanged.
                    row.AcceptChanges();
                    if (item.RowState == DataRowState.Modified)
                        row.SetModified();
                    else if (item.RowState == DataRowState.Deleted)
                        row.Delete();
                }
            }

            /// <summary>
            /// Takes a non-generic sequence, such as a typed row's array of child rows passed in by
            /// LoadBelongings through reflection. Every element must be a DataRow.
            /// </summary>
            public void LoadFromDataRowsWithAllProperties(System.Collections.IEnumerable rows) { Load(rows.Cast<DataRow>(), true); }
            public void LoadFromDataTable(DataTable table) { Load(table.Rows.Cast<DataRow>(), false); }
            public void LoadFromDataTableWithAllProperties(DataTable table) { Load(table.Rows.Cast<DataRow>(), true); }
            public void SaveToDataTable(DataTable table) { Save(table, false); }
            public void SaveToDataTableWithAllProperties(DataTable table) { Save(table, true); }
        }

        public partial class ItemsObjectRow
        {
            /// <summary>
            /// 65 slots so that numbers 1 to 64 index directly. Slot 0 is never set and stays
            /// false.
            /// </summary>
            private readonly bool[] properties = new bool[65];

            /// <summary>The item's property number <paramref name="n"/> (1 to 64).</summary>
            public bool PropertyNValue(int n)
            {
                // n above 64 or below 0 throws IndexOutOfRangeException.
                return properties[n];
            }

            protected override void OnLoaded(DataRow row)
            {
                for (int n = 1; n <= 64; n++)
                {
                    // Example: n = 7 reads column "Property7SBO". A missing column or a null value
                    // counts as false.
                    DataColumn column = row.Table.Columns["Property" + n + "SBO"];
                    properties[n] = column != null && !row.IsNull(column) && (bool)row[column];
                }
                // the planning system is stored as its code in the field PlaningSys
                DataColumn planning = row.Table.Columns["PlaningSys"];
                // Set only when the column exists and holds a value; otherwise PlanningSystemSBO
                // keeps what field loading gave it.
                if (planning != null && !row.IsNull(planning))
                    PlanningSystemSBO = BxPPSDataSet.VVPlanningSystem.ToEnum(Convert.ToString(row[planning]));
            }
        }

        public partial class ProductionOrderOperationObjectRow
        {
            /// <summary>A copied operation starts with nothing booked, completed or rejected.</summary>
            public void EmptyBookedAndCompleteAndRejectedQuantities()
            {
                BookedCompletedQuantity = BookedRejectedQuantity = 0m;
                CompletedQuantity = RejectedQuantity = 0m;
                BookedJob = BookedSetup = BookedTeardown = 0m;
            }
        }

        public partial class ProductionOrders_LinesObjectRow
        {
            /// <summary>The line's planned quantity for the order's planned quantity: base quantity per unit produced.</summary>
            public void Recalculate(ProductionOrdersObjectRow order)
            {
                // Example: base quantity 0.5 and an order planned for 200 give 100. The order's
                // planned quantity must be set first.
                PlannedQuantitySBO = BaseQuantitySBO * order.PlannedQuantitySBO;
            }
        }

        public partial class ProductionOrdersObjectList
        {
            public ProductionOrdersObjectRow FindByDocEntry(int docEntry)
            {
                // Returns null when no order matches, and the first in list order when several do.
                return this.FirstOrDefault(o => o.AbsoluteEntrySBO == docEntry);
            }
        }

        public partial class ProductionOrders_LinesObjectList
        {
            public ProductionOrders_LinesObjectRow FindRowByBxID(string bxID)
            {
                // String equality is ordinal, and a null bxID matches a line whose BxID is null.
                return this.FirstOrDefault(l => l.BxID == bxID);
            }
        }

        public partial class ProductionOrderOperationObjectList
        {
            public ProductionOrderOperationObjectRow FindByCode(string code)
            {
                return this.FirstOrDefault(o => o.Code == code);
            }
        }

        public partial class ProductionOrderOperationResourceRequirementsObjectList
        {
            public ProductionOrderOperationResourceRequirementsObjectRow FindRowByResourceTypeWorkCenter()
            {
                // Requirements marked HasBeenDeleted are ignored; the first remaining work center
                // wins.
                return this.FirstOrDefault(r => !r.HasBeenDeleted && r.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
            }

            /// <summary>The requirements for anything but a work center; deleted ones only when asked for.</summary>
            public ProductionOrderOperationResourceRequirementsObjectList FindRowsByResourceTypeNotWorkCenter(bool includeDeleted)
            {
                // The result holds the same objects, not copies, so changes made through it show
                // in this list too.
                var result = new ProductionOrderOperationResourceRequirementsObjectList();
                result.AddRange(this.Where(r => r.ResourceType != BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter && (includeDeleted || !r.HasBeenDeleted)));
                return result;
            }

            public ProductionOrderOperationResourceRequirementsObjectRow FindFirstRowByOperationIDAndResourceType(string operationID, BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
            {
                return this.FirstOrDefault(r => !r.HasBeenDeleted && r.ProductionOrderOperationID == operationID && r.ResourceType == resourceType);
            }

            /// <summary>The kinds of resource the operation needs, each once.</summary>
            public List<BxPPSDataSet.VVOperationResourceTypeEnum> ResourceTypes
            {
                // Computed on each read from the requirements not marked deleted, so it follows
                // later changes to the list.
                get { return this.Where(r => !r.HasBeenDeleted).Select(r => r.ResourceType).Distinct().ToList(); }
            }
        }

        public partial class ProductTreeOperationResourceRequirementsObjectList
        {
            public ProductTreeOperationResourceRequirementsObjectRow FindRowByResourceTypeWorkCenter()
            {
                // As in the production order requirements: deleted rows are ignored and the first
                // match wins.
                return this.FirstOrDefault(r => !r.HasBeenDeleted && r.ResourceType == BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
            }

            public ProductTreeOperationResourceRequirementsObjectList FindRowsByResourceTypeNotWorkCenter(bool includeDeleted)
            {
                // The same objects are shared with this list; passing includeDeleted as false
                // leaves out those marked HasBeenDeleted.
                var result = new ProductTreeOperationResourceRequirementsObjectList();
                result.AddRange(this.Where(r => r.ResourceType != BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter && (includeDeleted || !r.HasBeenDeleted)));
                return result;
            }
        }
    }
}
