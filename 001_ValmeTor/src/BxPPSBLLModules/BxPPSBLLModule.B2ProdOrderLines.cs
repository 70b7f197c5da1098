// A production order line made from a bill of materials line: the line's values, its object entry
// (BxID) from the caller's sequence, and for an operation line the production order operation with
// its resource requirements and suppliers taken over from the bill's operation.
using System;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The next number of the caller's range (start..max, when max is set) or else of <paramref name="next"/>.</summary>
        private string NextSequenceCode(ref string start, string max, ref string next)
        {
            // A code comes from one of two counters: the caller's range when max is set, otherwise
            // the caller's running next value. Either way the value returned is taken before its
            // counter is advanced.
            string code;
            // The range is used only when max converts to a number above zero. Otherwise the range
            // is ignored entirely, and start and max are not checked.
            if (Manager.SequenceToLong(max) > 0)
            {
                // The check runs on every call, before start is handed out. A range start..max
                // therefore yields codes up to and including max, and the first call after start
                // has passed max throws.
                if (Manager.SequenceToLong(max) < Manager.SequenceToLong(start))
                    throw new Exception(BxPPSLocalization.L.SequenceMaximumIsReachedForSequenceStartFormat(max, start));
                code = start;
                Manager.IncrementSequence(ref start);
                // next is kept equal to start, so the caller's next value (firstSeqCode in the
                // caller) ends on the value after the last code taken from the range.
                next = start;
            }
            else
            {
                // Without a range, the code is the current next value, and next is advanced for
                // the following call.
                code = next;
                Manager.IncrementSequence(ref next);
            }
            return code;
        }

        /// <summary>
        /// Fills the production order line from the bill of materials line. The header, when given, must have a
        /// base and planned quantity above 0 (quantities are per header base quantity). With <paramref name="allocSeqs"/>
        /// the line keeps <paramref name="objEntry"/> as its BxID (when it is a sequence number) and the operation's
        /// requirements and suppliers take the next numbers of the add-on's sequence; otherwise all numbers come
        /// from the range objEntry..seqMax when seqMax is set. With <paramref name="fillDescriptions"/> the names of
        /// features, preferred resources and suppliers are read too. Cost and phantom lines stop after the line
        /// values; an unknown row type is an error.
        /// </summary>
        public void InitializeProdOrderLineFromBoMLineNew(BxDBConnectionParams dbParams, BxPPSDataObjectSet.ProductTrees_LinesObjectRow bomLine, ref BxPPSDataObjectSet.ProductionOrders_LinesObjectRow line,
            BxPPSDataObjectSet.ProductionOrdersObjectRow header, string mainProductCode, string objEntry, ref string firstSeqCode, string seqMax, bool allocSeqs, bool fillDescriptions)
        {
            // The header is checked before any field of the line is written, so a bad header
            // leaves the line unchanged. When both quantities are zero or less, the base quantity
            // message is the one thrown.
            if (header != null && (header.BaseQuantity <= 0m || header.PlannedQuantitySBO <= 0m))
                throw new Exception(header.BaseQuantity <= 0m ? "Base Quantity must be greater than zero" : "Planned Quantity must be greater than zero");
            // seqStart is a local copy of objEntry. The line, then its requirements, then its
            // suppliers draw successive codes from it in that order, while the caller's objEntry
            // stays as given.
            string seqStart = objEntry;
            line.VisualOrderSBO = bomLine.LineNumberSBO;
            line.WarehouseSBO = bomLine.WarehouseSBO;
            line.ItemTypeSBO = bomLine.TypeSBO;
            line.RowType = bomLine.RowType;
            line.ItemNoSBO = bomLine.ItemCodeSBO;
            line.RowImage = bomLine.RowImage;
            line.MilestoneGroup = "";
            line.MilestoneType = bomLine.MilestoneType;
            // Material rows with a header overwrite this value below with the quantity per header
            // base quantity.
            line.BaseQuantitySBO = bomLine.QuantitySBO;
            // With allocSeqs, BxID becomes objEntry only when objEntry converts to a number of
            // zero or more. Otherwise the line keeps its earlier BxID. Without allocSeqs, BxID is
            // taken from the range only when seqMax is set, so the NextSequenceCode call always
            // takes its range branch.
            if (allocSeqs)
            {
                if (Manager.SequenceToLong(objEntry) >= 0)
                    line.BxID = objEntry;
            }
            else if (Manager.SequenceToLong(seqMax) > 0)
                line.BxID = NextSequenceCode(ref seqStart, seqMax, ref firstSeqCode);

            switch (line.RowType)
            {
                // Item rows are turned into raw material lines but return before the quantity
                // scaling that raw material rows get.
                case BxPPSDataSet.VVBOMRowTypeEnum.Item:
                    line.RowType = BxPPSDataSet.VVBOMRowTypeEnum.RawMaterial;
                    return;
                case BxPPSDataSet.VVBOMRowTypeEnum.RawMaterial:
                case BxPPSDataSet.VVBOMRowTypeEnum.RawData:
                case BxPPSDataSet.VVBOMRowTypeEnum.UnfinishedMaterial:
                case BxPPSDataSet.VVBOMRowTypeEnum.ItemOutputByProductSBO:
                case BxPPSDataSet.VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO:
                    if (header != null)
                    {
                        // Worked example: header planned 100, header base 4, BoM quantity 2 gives
                        // planned 25 and base 0.5. The planned value does not include the BoM
                        // quantity. Division by zero cannot occur because the guard above rejects
                        // a base quantity of zero or less.
                        line.PlannedQuantitySBO = header.PlannedQuantitySBO / header.BaseQuantity;
                        line.BaseQuantitySBO = bomLine.QuantitySBO / header.BaseQuantity;
                    }
                    return;
                // Cost and phantom lines keep only the values copied above and get no operation.
                case BxPPSDataSet.VVBOMRowTypeEnum.CostItemSBO:
                case BxPPSDataSet.VVBOMRowTypeEnum.Phantom:
                    return;
                case BxPPSDataSet.VVBOMRowTypeEnum.Operation:
                    break;
                // An unknown row type throws after the line's fields were already written.
                default:
                    throw new Exception(BxPPSLocalization.L.UnknownRowTypeFormat(line.RowType));
            }

            BxPPSDataObjectSet.ProductTreeOperationObjectRow source = bomLine.Operation;
            // An operation row must carry the operation of its BoM line. Without it there is
            // nothing to copy, so the method throws.
            if (source == null)
                throw new Exception(BxPPSLocalization.L.OperationObjectIsNotInitializedForBoMLineFormat(bomLine.ItemCodeSBO, bomLine.BxID));
            // The fallback to 1 applies only when there is no header, because a header with base
            // zero or less was already rejected. It divides supplier and in-house quantities
            // below.
            decimal baseQuantity = header != null && header.BaseQuantity > 0m ? header.BaseQuantity : 1m;
            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow();
            line.ProductionOrdersOperation = operation;
            // The operation takes the line's BxID as its code, and each requirement links back to
            // it through ProductionOrderOperationID.
            operation.Name = operation.Code = line.BxID;
            // Without a header, the document entry, document number and planned quantity of the
            // operation keep their defaults.
            if (header != null)
            {
                if (!BxCoreUtility.IsEmpty(header.AbsoluteEntrySBO))
                    operation.ProductionOrderDocEntry = header.AbsoluteEntrySBO;
                if (!BxCoreUtility.IsEmpty(header.DocumentNumberSBO))
                    operation.ProductionOrderDocNum = header.DocumentNumberSBO;
                operation.PlannedQuantity = header.PlannedQuantitySBO;
            }
            operation.MainProductCode = mainProductCode;
            operation.OperationCode = source.OperationCode;
            operation.OperationName = source.OperationName;
            operation.OperationDescription = source.OperationDescription;
            operation.PictureName = source.PictureName;
            operation.OperationTimeUoM = source.OperationTimeUoM;
            operation.TimeUoMTrans = source.TimeUoMTrans;
            operation.SetupTimeInSeconds = source.SetupTimeInSeconds;
            operation.JobTimeInSeconds = source.JobTimeInSeconds;
            operation.SafetyTimeInSeconds = source.SafetyTimeInSeconds;
            operation.TeardownTimeInSeconds = source.TeardownTimeInSeconds;
            operation.BeforeTimeInSeconds = source.BeforeTimeInSeconds;
            operation.AfterTimeInSeconds = source.AfterTimeInSeconds;
            // A time base of zero becomes 1, so the operation never carries a zero time base; any
            // other value is copied as is.
            operation.TimeBase = source.TimeBase == 0m ? 1m : source.TimeBase;
            operation.IsParallelOperation = source.IsParallelOperation;
            operation.MaxParallelOperations = source.MaxParallelOperations;
            operation.IsOverlappingOperation = source.IsOverlappingOperation;
            operation.OverlappingQuantity = source.OverlappingQuantity;
            operation.OverlappingTime = source.OverlappingTime;
            operation.OperationBreak = source.OperationBreak;
            operation.AllocationWindow = source.AllocationWindow;
            operation.AllocationWindowUoM = source.AllocationWindowUoM;
            operation.MinJobQuantity = source.MinJobQuantity;
            operation.OutsourcingLeadTime = source.OutsourcingLeadTime;

            // A new list replaces any requirements the operation had, so calling the method again
            // does not add duplicates.
            operation.ResourceRequirements = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList();
            foreach (BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow from in source.ResourceRequirements)
            {
                BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow requirement = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow();
                // Codes come from the add-on's sequence service with allocSeqs, otherwise from the
                // caller's range or next value. A range that runs out here throws with the
                // operation only partly built.
                requirement.Name = requirement.Code = allocSeqs ? Manager.GetSequenceService().GetNextNumber() : NextSequenceCode(ref seqStart, seqMax, ref firstSeqCode);
                requirement.ProductionOrderOperationID = operation.Code;
                requirement.OperationCode = from.OperationCode;
                requirement.ResourceType = from.ResourceType;
                requirement.Feature = from.Feature;
                requirement.SetupTimeInheritType = from.SetupTimeInheritType;
                requirement.SetupTimeSnap = from.SetupTimeSnap;
                requirement.SetupTimeOffset = from.SetupTimeOffset;
                requirement.SetupTimeValue = from.SetupTimeValue;
                requirement.JobTimeInheritType = from.JobTimeInheritType;
                requirement.JobTimeSnap = from.JobTimeSnap;
                requirement.JobTimeOffset = from.JobTimeOffset;
                requirement.JobTimeValue = from.JobTimeValue;
                requirement.TeardownTimeInheritType = from.TeardownTimeInheritType;
                requirement.TeardownTimeSnap = from.TeardownTimeSnap;
                requirement.TeardownTimeOffset = from.TeardownTimeOffset;
                requirement.TeardownTimeValue = from.TeardownTimeValue;
                requirement.PreferredWorkCenter = from.PreferredWorkCenter;
                requirement.IsMandatoryResource = from.IsMandatoryResource;
                requirement.SetupConstraintValue = from.SetupConstraintValue;
                requirement.JobConstraintValue = from.JobConstraintValue;
                requirement.TeardownConstraintValue = from.TeardownConstraintValue;
                requirement.TimeUoMTrans = from.TimeUoMTrans;
                requirement.ConstraintUoMTrans = from.ConstraintUoMTrans;
                requirement.Amount = from.Amount;
                requirement.IsNeededForSetup = from.IsNeededForSetup;
                requirement.IsNeededForJob = from.IsNeededForJob;
                requirement.IsNeededForTeardown = from.IsNeededForTeardown;
                // Descriptions cost one lookup per requirement, plus one more when a preferred
                // work center is set (looked up by code and resource type). Anything not found
                // leaves the name null.
                if (fillDescriptions)
                {
                    BxPPSDataSet.ResourceFeatureRow feature = ResourceFeatureGetByCode(dbParams, requirement.Feature);
                    requirement.FeatureNameTrans = feature == null ? null : feature.Name;
                    BxPPSDataSet.IResourceRow preferred = BxCoreUtility.IsEmpty(requirement.PreferredWorkCenter) ? null : ResourceGetByCode(dbParams, requirement.PreferredWorkCenter, requirement.ResourceType);
                    requirement.PreferredResourceNameTrans = preferred == null ? null : preferred.Name;
                }
                operation.ResourceRequirements.Add(requirement);
            }

            operation.Suppliers = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList();
            // A BoM operation without a supplier list still gets an empty list, so callers can
            // iterate it. Requirements are read without such a null check.
            if (source.Suppliers != null)
                foreach (BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow from in source.Suppliers)
                {
                    BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow();
                    supplier.Name = supplier.Code = allocSeqs ? Manager.GetSequenceService().GetNextNumber() : NextSequenceCode(ref seqStart, seqMax, ref firstSeqCode);
                    // Ratio and planned quantity are the same value per header base quantity. For
                    // example, 6 planned on the BoM operation with header base 3 gives 2.
                    supplier.SupplierRatio = from.PlannedQuantity / baseQuantity;
                    supplier.PlannedQuantity = from.PlannedQuantity / baseQuantity;
                    supplier.SupplierCode = from.SupplierCode;
                    supplier.OperationCode = operation.OperationCode;
                    if (fillDescriptions)
                    {
                        BxPPSDataSet.BusinessPartnersRow partner = BusinessPartnerGet(dbParams, supplier.SupplierCode);
                        supplier.SupplierNameTrans = partner == null ? null : partner.CardNameSBO;
                    }
                    operation.Suppliers.Add(supplier);
                }
            // The in-house quantity and ratio use the same division as the suppliers.
            operation.InHouseQuantity = source.InHouseQuantity / baseQuantity;
            operation.InHouseRatio = source.InHouseQuantity / baseQuantity;
            operation.IsOutsourced = source.IsOutsourced;
            // An in-house operation with zero in-house quantity is treated as done fully in-house.
            // It takes the operation's planned quantity (the header's, not divided by base) and
            // ratio 1. For example, header planned 50 gives in-house quantity 50.
            if (!operation.IsOutsourced && operation.InHouseQuantity == 0m)
            {
                operation.InHouseQuantity = operation.PlannedQuantity;
                operation.InHouseRatio = 1m;
            }
        }
    }
}
