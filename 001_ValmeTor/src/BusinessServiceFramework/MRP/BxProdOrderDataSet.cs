/*
 * Keeps production orders and their related rows in lookups and hands them back per order, line or
 * operation: lines by the order's AbsoluteEntrySBO, an operation by the code stored in a line's
 * BxID, and requirements and suppliers by scanning flat lists for the operation's code. The
 * lookups have to be filled before the Get methods are called; until then they return empty lists
 * or null. The lines, requirements and suppliers methods also attach what they return to the order
 * or operation passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BxLibCore;
using BxPPSDataSets.DataObjects;

namespace BxPPSDataSets
{
    /// <summary>
    /// Production orders loaded at once with their lines, operations, resource requirements and
    /// suppliers (ProdOrderQueryIfPlannedDSet); the Get... methods hang the related objects on an
    /// order, line or operation.
    /// </summary>
    public class BxProdOrderDataSet : DataSet
    {
        public BxDictionary<int, BxPPSDataObjectSet.ProductionOrdersObjectRow> ProductionOrdersDocEntryDictionary = new BxDictionary<int, BxPPSDataObjectSet.ProductionOrdersObjectRow>();
        public BxDictionary<int, List<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow>> ProductionOrderLinesByDocEntry = new BxDictionary<int, List<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow>>();
        /// <summary>
        /// Operation codes are compared with BxCoreUtility.DictionaryEqualityComparer, unlike the
        /// int-keyed lookups above.
        /// </summary>
        public BxDictionary<string, BxPPSDataObjectSet.ProductionOrderOperationObjectRow> ProductionOrderOperationsByCode = new BxDictionary<string, BxPPSDataObjectSet.ProductionOrderOperationObjectRow>(BxCoreUtility.DictionaryEqualityComparer);
        public BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList ProductionOrderOperationResourceRequirements = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList();
        public BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList ProductionOrderOperationSuppliers = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList();

        /// <summary>The order's lines (none when not loaded); they also become the order's ProductionOrders_Lines.</summary>
        public List<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow> GetProductionOrder_LinesRowsByProductionOrder(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder)
        {
            List<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow> lines;
            // An order with no entry gets a fresh empty list, and its ProductionOrders_Lines is
            // left as it was.
            if (!ProductionOrderLinesByDocEntry.TryGetValue(prodOrder.AbsoluteEntrySBO, out lines))
                return new List<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow>();
            // Cleared first so that calling this twice does not add the lines twice.
            prodOrder.ProductionOrders_Lines.Clear();
            prodOrder.ProductionOrders_Lines.AddRange(lines);
            // This is the list stored in the lookup, not a copy, so changing it changes what later
            // calls return.
            return lines;
        }

        /// <summary>The operation of an operation line (its code is the line's BxID), null when not loaded.</summary>
        public BxPPSDataObjectSet.ProductionOrderOperationObjectRow GetProductionOrdersOperationRowByProductionOrders_Line(BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line)
        {
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation;
            // The null check comes first, so a line without a BxID yields null and never reaches
            // the lookup.
            return line.BxID != null && ProductionOrderOperationsByCode.TryGetValue(line.BxID, out operation) ? operation : null;
        }

        /// <summary>The operation's resource requirements, set as its ResourceRequirements.</summary>
        public BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList GetProductionOrderOperationResourceRequirementsByProductionOrdersOperation(BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation)
        {
            BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList result = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList();
            // Each call scans the whole list and matches with a plain == on the operation's Code,
            // not the lookup's comparer.
            result.AddRange(ProductionOrderOperationResourceRequirements.FindAll(r => r.ProductionOrderOperationID == operation.Code));
            // Each call assigns a new list, replacing whatever the operation held before.
            operation.ResourceRequirements = result;
            return result;
        }

        /// <summary>The operation's suppliers, set as its Suppliers.</summary>
        public BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList GetProductionOrderOperationSuppliersByProductionOrdersOperation(BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation)
        {
            BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList result = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList();
            result.AddRange(ProductionOrderOperationSuppliers.FindAll(r => r.ProductionOrderOperationID == operation.Code));
            // As with requirements, a new list replaces the operation's previous Suppliers on
            // every call.
            operation.Suppliers = result;
            return result;
        }
    }
}
