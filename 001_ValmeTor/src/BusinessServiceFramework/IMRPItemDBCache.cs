/*
 * Declares a contract MRP code uses for lookups and date arithmetic. It has read methods keyed by
 * item, operation or tree code strings, methods returning work-center and employee ids for a
 * resource feature, and methods that shift a DateTime by lead or work time. It also has methods
 * that add items to a cache, return that cache as a dictionary or clear a product-tree cache, so
 * an implementation keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSDataSets.DataObjectUtils;
using BxLib;
using BxLib.BxAddOn;
using BxLib.BxExtensibility;
using BxPPSLocalization;
using TxLocalization;
using BxXtensiblePropertyLib;
using ValmeTor.BusinessServiceFramework;
using ValmeTor.BusinessObjectFramework;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPS.BO.Events;
using BxXtensiblePropertyLib.Utilities;
using BxDALForSBODIAPI;
using static ValmeTor.BusinessServiceFramework.BxPPSBSMRP;
using BSLib = ValmeTor.BusinessServiceFramework;


namespace ValmeTor.BusinessServiceFramework {
    public interface IMRPItemDBCache {
        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow GetItemRow(string itemCode);
        BxPPSDataSet.ManufacturingOperationRow GetManufacturingOperationRow(string operationCode);
        BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow GetBOMTreeWithExtendedData(string itemCode);
        bool ItemHasBOM(string itemCode);
        string GetNextMRPSequence();
        /// <summary>
        /// Keyed by the item code string, with the same ItemsObjectRow type that GetItemRow
        /// returns.
        /// </summary>
        BxLibCore.BxDictionary<string, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow> GetItemRowCache();
        List<string> GetActiveAndAllocatableWCIDsForResourceFeatures(BxIDIApplication app, string feature, bool isUnlimited);
        List<string> GetActiveAndAllocatableEmpIDsForResourceFeatures(BxIDIApplication app, string feature);
        /// <summary>
        /// Each of these three methods takes a due date and a Boolean add flag and returns the
        /// shifted DateTime.
        /// </summary>
        DateTime AddOrSubtractLeadTimeProducedItem(BxPPSDataObjectSet.ItemsObjectRow prodItem, DateTime dueDate, string holidayCode, Boolean add, MRPParameters mrpParam);
        DateTime AddOrSubtractLeadTimeOutsourcing(MRPParameters mrpParams, BxPPSDataObjectSet.ItemsObjectRow prodItem, int leadTime, DateTime dueDate, Boolean add, Boolean completedOutsourcing);
        /// <summary>
        /// The first parameter is an MRPParameters even though it is named operationItem.
        /// </summary>
        DateTime AddOrSubtractWorkTimeOutsourcing(MRPParameters operationItem, DateTime dueDate, Boolean add, Boolean completedOutsourcing);
        /// <summary>
        /// skipProdOrderDocEntry identifies one production order by its integer DocEntry, passed
        /// separately from the item, quantity, unit and warehouse strings.
        /// </summary>
        DateTime CalculateMaterialAccountEarliest(DateTime nowDateTime, DateTime fromDateTime, string itemCode, decimal quantity, string uom, string warehouse, BSLib.MRP.MRPDataHolder dholder, Int32 skipProdOrderDocEntry);
        SortedList<string, bool> BOMsContainingItemCode(string itemCode);
        global::ValmeTor.BusinessServiceFramework.MRP.ResourceAllocator.WCScalingTable GetWCScalingTableForFeature(string feature);
        FeatureLimitGroup GetSingleFeatureLimitGroupForWorkCenterList(List<string> workCenters);
        /// <summary>
        /// Two single-item overloads take different row types: BxPPSDataSet.ItemsRow here and
        /// BxPPSDataObjectSet.ItemsObjectRow in the next, each keyed by itemCode.
        /// </summary>
        void ItemAddToCache(string itemCode, BxPPSDataSet.ItemsRow item);
        void ItemAddToCache(string itemCode, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ItemsObjectRow item);
        /// <summary>
        /// Adds a whole ItemsDataTable at once, with no separate code argument.
        /// </summary>
        void ItemsAddToCache(BxPPSDataSet.ItemsDataTable items);
        void ClearProductTreeCodesByLineItemCodesCache();

    }
}
