/*
 * Holds the in-memory planning state that MRP hands on to later planning steps.
 * MRPResourcePlanManager keeps resource plans in a full list keyed by plan code, plus up to four
 * derived indexes: per resource code for material account, per resource code for MRP, and by date
 * in reverse and straight order. A dropped index is rebuilt from the full list on its next use,
 * and Add and Remove keep whichever indexes exist at the time in step.
 * VirtualProductionOrderPinningCache maps recommendation documents and their line numbers to
 * operations, and maps operation IDs to the same operation objects, so a pin set by ID can be read
 * back by document and line. MRPDataHolder bundles a plan manager, capacity segment managers,
 * allocations and production orders with their trees for callers to share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeTor.BusinessObjectFramework;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// Owns the resource plans and their sorted views; the full list is the source from which every
    /// view can be rebuilt.
    /// </summary>
    public class MRPResourcePlanManager
    {
        /// <summary>
        /// Keyed by SResPlan.Code, as Add and Remove use it.
        /// </summary>
        private MRPResourcePlanArray myFullList;
        /// <summary>
        /// One sorted dictionary per resource code, keyed by SortKeyForMaterialAccount; null means
        /// dropped and pending rebuild.
        /// </summary>
        private BxLibCore.BxDictionary<string, MRPResourcePlanSortedDict> myListSortedByItemCodeForMaterialAccount;
        /// <summary>
        /// Same shape as the material account index but keyed by SortKeyForMRP; null means dropped
        /// and pending rebuild.
        /// </summary>
        private BxLibCore.BxDictionary<string, MRPResourcePlanSortedDict> myListSortedByItemCodeForMRP;
        /// <summary>
        /// All plans keyed by SortKeyForDate, ordered by the reverse comparer; null means dropped.
        /// </summary>
        private MRPResourcePlanSortedDict myListSortedByDateReverse;
        private MRPResourcePlanSortedDict myListSortedByDateStraight;

        /// <summary>
        /// Static so every manager and every rebuild of the date views shares one comparer
        /// instance.
        /// </summary>
        private static MRPReverseStringComparer theMRPReverseStringComparer = new MRPReverseStringComparer();
        private static MRPStraightStringComparer theMRPStraightStringComparer = new MRPStraightStringComparer();

        /// <summary>
        /// All indexes start non-null and empty, so Add maintains them from the first plan; only
        /// the ClearList methods switch an index to lazy rebuild.
        /// </summary>
        public MRPResourcePlanManager()
        {
            myFullList = new MRPResourcePlanArray();
            myListSortedByDateReverse = new MRPResourcePlanSortedDict(theMRPReverseStringComparer);
            myListSortedByDateStraight = new MRPResourcePlanSortedDict(theMRPStraightStringComparer);

            myListSortedByItemCodeForMaterialAccount = new BxLibCore.BxDictionary<string, MRPResourcePlanSortedDict>(BxLibCore.BxCoreUtility.DictionaryEqualityComparer);
            myListSortedByItemCodeForMRP = new BxLibCore.BxDictionary<string, MRPResourcePlanSortedDict>(BxLibCore.BxCoreUtility.DictionaryEqualityComparer);
        }

        /// <summary>
        /// Empties the indexes without nulling them, so later Adds keep filling them. The null
        /// checks are needed because the ClearList methods may already have dropped an index.
        /// </summary>
        public void Clear()
        {
            if (myFullList != null)
                myFullList.Clear();
            if (myListSortedByDateReverse != null)
                myListSortedByDateReverse.Clear();
            if (myListSortedByDateStraight != null)
                myListSortedByDateStraight.Clear();
            if (myListSortedByItemCodeForMaterialAccount != null)
                myListSortedByItemCodeForMaterialAccount.Clear();
            if (myListSortedByItemCodeForMRP != null)
                myListSortedByItemCodeForMRP.Clear();
        }

        public MRPResourcePlanArray FullList
        {
            get
            {
                return myFullList;
            }
        }

        /// <summary>
        /// Setting the field to null, not just clearing it, is what makes ListForMaterialAccount
        /// rebuild. An empty but non-null index would be read as current and give empty results.
        /// </summary>
        public void ClearListOfMaterialAccount()
        {
            if (myListSortedByItemCodeForMaterialAccount != null) {
                myListSortedByItemCodeForMaterialAccount.Clear();
                myListSortedByItemCodeForMaterialAccount = null;
            }
        }

        /// <summary>
        /// Builds the per-resource index from the full list when it has been dropped, then answers
        /// from it. The caller always gets a new MRPResourcePlanSortedDict constructed from the
        /// cached one, never the cached instance. An unknown item code gives an empty dictionary,
        /// never null.
        /// </summary>
        public MRPResourcePlanSortedDict ListForMaterialAccount(string itemCode)
        {
            MRPResourcePlanSortedDict lst = null;
            if (myListSortedByItemCodeForMaterialAccount == null)
            {
                myListSortedByItemCodeForMaterialAccount = new BxLibCore.BxDictionary<string, MRPResourcePlanSortedDict>(BxLibCore.BxCoreUtility.DictionaryEqualityComparer);
                // Groups the plans by ResourceCode, creating each group's dictionary the first
                // time its code is seen.
                foreach (KeyValuePair<int, SResPlan> kvp in myFullList)
                {
                    MRPResourcePlanSortedDict smalllist;
                    if (!myListSortedByItemCodeForMaterialAccount.TryGetValue(kvp.Value.ResourceCode, out smalllist))
                    {
                        smalllist = new MRPResourcePlanSortedDict();
                        myListSortedByItemCodeForMaterialAccount.Add(kvp.Value.ResourceCode, smalllist);
                    }
                    smalllist.Add(kvp.Value.SortKeyForMaterialAccount(), kvp.Value);
                }
            }
            // Wrapping the stored dictionary in a new one keeps the cached index from being handed
            // out directly.
            if (myListSortedByItemCodeForMaterialAccount.TryGetValue(itemCode, out lst))
            {
                lst = new MRPResourcePlanSortedDict(lst);
            }
            else
                lst = new MRPResourcePlanSortedDict();
            return lst;
        }

        public void ClearListOfMRP()
        {
            if (myListSortedByItemCodeForMRP != null)
            {
                myListSortedByItemCodeForMRP.Clear();
                myListSortedByItemCodeForMRP = null;
            }
        }
        /// <summary>
        /// Works like ListForMaterialAccount but orders each resource's plans by SortKeyForMRP. It
        /// likewise returns a new dictionary, or an empty one for an unknown code.
        /// </summary>
        public MRPResourcePlanSortedDict ListForMRP(string itemCode)
        {
            MRPResourcePlanSortedDict lst = null;
            if (myListSortedByItemCodeForMRP == null)
            {
                 myListSortedByItemCodeForMRP = new BxLibCore.BxDictionary<string, MRPResourcePlanSortedDict>(BxLibCore.BxCoreUtility.DictionaryEqualityComparer);
                 foreach (KeyValuePair<int, SResPlan> kvp in myFullList)
                 {
                     MRPResourcePlanSortedDict smalllist;
                     if (!myListSortedByItemCodeForMRP.TryGetValue(kvp.Value.ResourceCode, out smalllist))
                     {
                         smalllist = new MRPResourcePlanSortedDict();
                         myListSortedByItemCodeForMRP.Add(kvp.Value.ResourceCode, smalllist);
                     }
                     smalllist.Add(kvp.Value.SortKeyForMRP(), kvp.Value);
                 }
            }
            if (myListSortedByItemCodeForMRP.TryGetValue(itemCode, out lst))
            {
                lst = new MRPResourcePlanSortedDict(lst);
            }
            else
                lst = new MRPResourcePlanSortedDict();
            return lst;
        }

        /// <summary>
        /// Drops the reverse date view; ListSortedByDateReverse rebuilds it on the next read.
        /// </summary>
        public void ClearListSortedByDateReverse()
        {
            if (myListSortedByDateReverse != null) {
                myListSortedByDateReverse.Clear();
                myListSortedByDateReverse = null;
            }
        }

        public void ClearListSortedByDateStraight()
        {
            if (myListSortedByDateStraight != null) {
                myListSortedByDateStraight.Clear();
                myListSortedByDateStraight = null;
            }
        }

        /// <summary>
        /// Rebuilds from the full list with the reverse comparer if the view was dropped. Unlike
        /// ListForMRP, it returns the cached instance itself, so a caller who edits it changes the
        /// index.
        /// </summary>
        public MRPResourcePlanSortedDict ListSortedByDateReverse
        {
            get
            {
                if (myListSortedByDateReverse == null)
                {
                    myListSortedByDateReverse = new MRPResourcePlanSortedDict(theMRPReverseStringComparer);
                    foreach (KeyValuePair<int, SResPlan> kvp in myFullList)
                    {
                        myListSortedByDateReverse.Add(kvp.Value.SortKeyForDate(), kvp.Value);
                    }
                }
                return myListSortedByDateReverse;
            }
        }

        /// <summary>
        /// Same as ListSortedByDateReverse but ordered by the straight comparer; it also returns
        /// the live cached instance.
        /// </summary>
        public MRPResourcePlanSortedDict ListSortedByDateStraight
        {
            get
            {
                if (myListSortedByDateStraight == null)
                {
                    myListSortedByDateStraight = new MRPResourcePlanSortedDict(theMRPStraightStringComparer);
                    foreach (KeyValuePair<int, SResPlan> kvp in myFullList)
                    {
                        myListSortedByDateStraight.Add(kvp.Value.SortKeyForDate(), kvp.Value);
                    }
                }
                return myListSortedByDateStraight;
            }
        }

        /// <summary>
        /// Reads through the property, so it rebuilds the reverse date view if that was dropped.
        /// Membership is judged by the date sort key, not by Code, so two plans with the same date
        /// key count as the same plan here.
        /// </summary>
        public bool Contains(SResPlan rplan) {
           return ListSortedByDateReverse.ContainsKey(rplan.SortKeyForDate());
        }

        public void ValidateDebug() {
        }

        /// <summary>
        /// Adds the plan to the full list first, then to each index that currently exists. Indexes
        /// that are null are skipped, because their next rebuild will pick the plan up from the
        /// full list.
        /// </summary>
        public void Add(SResPlan rplan)
        {
            myFullList.Add(rplan.Code, rplan);
            // A missing resource group is created empty here so the indexer calls below always
            // find a dictionary for this ResourceCode.
            if (myListSortedByItemCodeForMaterialAccount != null && !myListSortedByItemCodeForMaterialAccount.ContainsKey(rplan.ResourceCode))
                myListSortedByItemCodeForMaterialAccount.Add(rplan.ResourceCode, new MRPResourcePlanSortedDict());
            if (myListSortedByItemCodeForMRP != null && !myListSortedByItemCodeForMRP.ContainsKey(rplan.ResourceCode))
                myListSortedByItemCodeForMRP.Add(rplan.ResourceCode, new MRPResourcePlanSortedDict());

            var sortKeyMA = rplan.SortKeyForMaterialAccount();
            // Only the material account insert is wrapped, so a failure there can be told apart
            // from later inserts.
            try {
                if (myListSortedByItemCodeForMaterialAccount != null) 
                    myListSortedByItemCodeForMaterialAccount[rplan.ResourceCode].Add(sortKeyMA, rplan);
            }
            catch (Exception e) {
                // If the group already holds this key, the cause was a duplicate sort key, and the
                // rethrown message says so. Any other failure is rethrown with its own message,
                // with the original kept as the inner exception.
                if (myListSortedByItemCodeForMaterialAccount != null && myListSortedByItemCodeForMaterialAccount[rplan.ResourceCode].ContainsKey(sortKeyMA))
                {
                    throw new Exception("DBG - Already exists", e);
                }
                throw new Exception(e.Message, e);
            }
            // The remaining indexes are updated only once the material account insert has
            // succeeded; a throw above leaves them without this plan.
            if (myListSortedByItemCodeForMRP != null)
                myListSortedByItemCodeForMRP[rplan.ResourceCode].Add(rplan.SortKeyForMRP(), rplan);
            if (myListSortedByDateReverse != null)
                myListSortedByDateReverse.Add(rplan.SortKeyForDate(), rplan);
            if (myListSortedByDateStraight != null)
                myListSortedByDateStraight.Add(rplan.SortKeyForDate(), rplan);
        }

        /// <summary>
        /// Recomputes each sort key from the plan as it is now. An entry is removed only if the
        /// plan still yields the same keys that Add used to store it.
        /// </summary>
        public void Remove(SResPlan rplan)
        {
            myFullList.Remove(rplan.Code);
            if (myListSortedByItemCodeForMaterialAccount != null)
                myListSortedByItemCodeForMaterialAccount[rplan.ResourceCode].Remove(rplan.SortKeyForMaterialAccount());
            if (myListSortedByItemCodeForMRP != null)
                myListSortedByItemCodeForMRP[rplan.ResourceCode].Remove(rplan.SortKeyForMRP());
            if (myListSortedByDateReverse != null)
                myListSortedByDateReverse.Remove(rplan.SortKeyForDate());
            if (myListSortedByDateStraight != null)
                myListSortedByDateStraight.Remove(rplan.SortKeyForDate());
        }

        /// <summary>
        /// Drops all four indexes but keeps the full list. Each index is rebuilt from the full list
        /// the next time it is read.
        /// </summary>
        public void ClearLists()
        {
            ClearListOfMaterialAccount();
            ClearListOfMRP();
            ClearListSortedByDateReverse();
            ClearListSortedByDateStraight();
        }


    }


    /// <summary>
    /// Links operations to their virtual production order lines and tracks per-operation pins. Each
    /// operation object is reachable both by document entry and line number, and by operation ID.
    /// </summary>
    public class VirtualProductionOrderPinningCache
    {
      
        /// <summary>
        /// One line of a virtual production order. Pinned, the two times, Feature and WorkCenter
        /// are set together by SetPinnedOperation and reset together by ClearPinnedOperation.
        /// </summary>
        class VirtualProductionOrderOperation 
        {
            public int RecommendationDocEntry;
            public int LineNumber;
            public string OperationID;
            public bool Pinned = false;
            public DateTime? BeginDateTime;
            public DateTime? EndDateTime;
            public string Feature;
            public string WorkCenter;
        }

        /// <summary>
        /// Groups operations by line number under one recommendation document entry.
        /// </summary>
        class VirtualProductionOrder 
        {
            public int RecommendationDocEntry;
            public Dictionary<int, VirtualProductionOrderOperation> Operations;

            public VirtualProductionOrder()
            {
                Operations = new Dictionary<int, VirtualProductionOrderOperation>();
            }
        }

        /// <summary>
        /// Document entry to order; each order holds its operations by line number.
        /// </summary>
        Dictionary<int, VirtualProductionOrder> myProductionOrders;
        /// <summary>
        /// Operation ID to the same operation objects held under myProductionOrders. SetOperation
        /// keeps at most one object per ID.
        /// </summary>
        Dictionary<string, VirtualProductionOrderOperation> myProductionOrderOperations;
        ValmeTor myApp;
        public VirtualProductionOrderPinningCache(ValmeTor app)
        {
            myApp = app;
            myProductionOrders = new Dictionary<int, VirtualProductionOrder>();
            myProductionOrderOperations = new Dictionary<string, VirtualProductionOrderOperation>();
        }

        /// <summary>
        /// Pins the operation registered under operationID with its times, feature and work center.
        /// The ID must first have been registered through SetOperation, or this throws.
        /// </summary>
        public void SetPinnedOperation(string operationID, DateTime beginDateTime, DateTime endDateTime, string feature, string workCenter)
        {
            // With MTOAdvRecommendation off, pinning is a silent no-op, and an unknown ID does not
            // throw either.
            if (!myApp.ServiceManager.ConfigService.MTOAdvRecommendation)
                return;
            VirtualProductionOrderOperation voo;
            if (myProductionOrderOperations.TryGetValue(operationID, out voo))
            {
                voo.Pinned = true;
                voo.BeginDateTime = beginDateTime;
                voo.EndDateTime = endDateTime;
                voo.Feature = feature;
                voo.WorkCenter = workCenter;
            }
            else
            {
                throw new Exception("OperationID not found");
            }
        }

        /// <summary>
        /// Unpins the operation and nulls its pin data, so GetPinnedOperation reports nothing for
        /// it afterwards. It throws for an unregistered ID only when the feature is on.
        /// </summary>
        public void ClearPinnedOperation(string operationID)
        {
            if (!myApp.ServiceManager.ConfigService.MTOAdvRecommendation)
                return;
            VirtualProductionOrderOperation voo;
            if (myProductionOrderOperations.TryGetValue(operationID, out voo))
            {
                voo.Pinned = false;
                voo.BeginDateTime = null;
                voo.EndDateTime = null;
                voo.Feature = null;
                voo.WorkCenter = null;
            }
            else
            {
                throw new Exception("OperationID not found");
            }
        }

        /// <summary>
        /// Returns false whenever the feature is off. When it is on, an unregistered ID throws
        /// instead of returning false.
        /// </summary>
        public bool IsPinnedOperation(string operationID)
        {
            if (!myApp.ServiceManager.ConfigService.MTOAdvRecommendation)
                return false;
            VirtualProductionOrderOperation voo;
            if (myProductionOrderOperations.TryGetValue(operationID, out voo))
            {
                return voo.Pinned;
            }
            else
            {
                throw new Exception("OperationID not found");
            }
        }

        /// <summary>
        /// Looks the operation up by document entry and line number, not by ID. It returns true and
        /// fills the outputs only for a pinned operation.
        /// </summary>
        public bool GetPinnedOperation(int recommendationDocEntry, int lineNumber, out DateTime? beginDateTime, out DateTime? endDateTime, out string feature, out string workCenter)
        {
            bool found = false;
            // Every out value is set to null before the early return, so callers get defined
            // outputs on every path.
            beginDateTime = null;
            endDateTime = null;
            feature = null;
            workCenter = null;
            if (!myApp.ServiceManager.ConfigService.MTOAdvRecommendation)
                return false;
            VirtualProductionOrder vpo;
            if (myProductionOrders.TryGetValue(recommendationDocEntry, out vpo))
            {
                VirtualProductionOrderOperation voo;
                if (vpo.Operations.TryGetValue(lineNumber, out voo))
                {
                    if (voo.Pinned)
                    {
                        found = true;
                        beginDateTime = voo.BeginDateTime;
                        endDateTime = voo.EndDateTime;
                        feature = voo.Feature;
                        workCenter = voo.WorkCenter;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Registers or updates the operation for a document line. Unlike the pin methods, this
        /// runs whatever MTOAdvRecommendation is set to. Example: SetOperation(10,1,"A") then
        /// SetOperation(10,1,"B") reuses the object and moves it from ID "A" to "B", keeping its
        /// pin. A later SetOperation(11,1,"B") gives "B" to the new line's object, and line (10,1)
        /// is no longer reachable by ID.
        /// </summary>
        public void SetOperation(int recommendationDocEntry, int lineNumber, string operationID)
        {
            VirtualProductionOrder vpo = null;
            VirtualProductionOrderOperation voo = null;
            bool foundVPO = false;
            bool foundVOO = false;
            bool foundVOOByOperationID = false;
            if (myProductionOrders.TryGetValue(recommendationDocEntry, out vpo))
            {
                foundVPO = true;
                if (vpo.Operations.TryGetValue(lineNumber, out voo))
                {
                    foundVOO = true;
                    // Despite its name, the flag is true when the stored ID differs from the
                    // requested one, meaning the ID must be re-registered.
                    if (voo.OperationID != operationID)
                    {
                        foundVOOByOperationID = true;
                    }
                }
            }

            if (!foundVPO)
            {
                vpo = new VirtualProductionOrder();
                vpo.RecommendationDocEntry = recommendationDocEntry;
                myProductionOrders.Add(recommendationDocEntry, vpo);
            }

            // A newly created operation starts unpinned and has no ID yet; the block below assigns
            // it one.
            if (!foundVOO)
            {
                voo = new VirtualProductionOrderOperation();
                voo.RecommendationDocEntry = recommendationDocEntry;
                voo.LineNumber = lineNumber;
                vpo.Operations.Add(lineNumber, voo);
            }

            // Nothing changes when the line already carries this ID, so repeating a call leaves
            // the maps and the pin state as they were.
            if (!foundVOO || foundVOOByOperationID)
            {
                VirtualProductionOrderOperation oldVoo;
                // The old ID mapping is removed only if it still points to this object, since
                // another line may have taken that ID since then.
                if (voo.OperationID != null && myProductionOrderOperations.TryGetValue(voo.OperationID, out oldVoo) && oldVoo == voo)
                    myProductionOrderOperations.Remove(voo.OperationID);
                voo.OperationID = operationID;
                // An ID already held by another operation is taken over, so the newest
                // SetOperation for an ID wins.
                if (myProductionOrderOperations.ContainsKey(operationID))
                {
                    myProductionOrderOperations.Remove(operationID);
                }
                myProductionOrderOperations.Add(operationID, voo);
            }
        }
    }

    /// <summary>
    /// A compromise to deliver MRP data from the main MRP logic to the consequent planning classes. Can be extended to include all other periodical MRP data that are beyond single components of the planning algos.
    /// </summary>
    public class MRPDataHolder
    {
        /// <summary>
        /// Created by the constructor, and replaceable through the ResourcePlanArray setter.
        /// </summary>
        private MRPResourcePlanManager myResourcePlanManager;
        private ResourceCapacitySegmentManager myCapacitySegmentManager;
        private ResourceCapacitySegmentManagerWithAmount myCapacitySegmentManagerEmployee;
        private ResourceCapacitySegmentManagerWithAmount myCapacitySegmentManagerTool;
        private ResourceCapacitySegmentManagerWithAmount myCapacitySegmentManagerConstraint;
        /// <summary>
        /// Created on first read of CapSegManagerAllFreeForOverlapping and kept from then on.
        /// </summary>
        private ResourceCapacitySegmentManager myCapacitySegmentManagerAllFreeForOverlapping;
        private DependencyGraph myItemDependencyGraph;
        private BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable myResourceAllocations;
        
        private BxPPSIDICore myApp;

        /// <summary>
        /// Production order rows keyed by AbsoluteEntrySBO. myProdOrderRPTrees uses the same key,
        /// and AddProductionOrderWithRPTree fills both maps together.
        /// </summary>
        private BxLibCore.BxDictionary<int, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow> myProdOrders = new BxLibCore.BxDictionary<int, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow>();
        public BxLibCore.BxDictionary<int, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow> ProdOrders
        {
            get
            {
                return myProdOrders;
            }
        }
        private BxLibCore.BxDictionary<int, ProdOrderRPTreeNode> myProdOrderRPTrees = new BxLibCore.BxDictionary<int, ProdOrderRPTreeNode>();

        /// <summary>
        /// Not set by the constructor; it stays null until a caller assigns it.
        /// </summary>
        public List<BxPPSResourceIdentifier> ResourceIdentifiers;

        /// <summary>
        /// Creates an empty allocation table, a plan manager and four capacity segment managers,
        /// one plain and one each for employee, tool and constraint resources. The dependency
        /// graph, the overlap manager and ResourceIdentifiers are not set here.
        /// </summary>
        public MRPDataHolder(BxPPSIDICore app)
        {
            myApp = app;
            myResourceAllocations = BxPPSDataSets.BxPPSDataSet.Me.NewResourceAllocationDataTable();
            myResourcePlanManager = new MRPResourcePlanManager();
            myCapacitySegmentManager = new ResourceCapacitySegmentManager(app, false);
            myCapacitySegmentManagerEmployee = new ResourceCapacitySegmentManagerWithAmount(app, false, BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.EMPLOYEE);
            myCapacitySegmentManagerTool = new ResourceCapacitySegmentManagerWithAmount(app, false, BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.TOOL);
            myCapacitySegmentManagerConstraint = new ResourceCapacitySegmentManagerWithAmount(app, false, BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.CONSTRAINT);
        }

        /// <summary>
        /// Gets the complete list of BRLs over all materials for the MRP period window
        /// </summary>
        public MRPResourcePlanArray GetResourcePlans()
        {
            return myResourcePlanManager.FullList;
        }

        /// <summary>
        /// Goes through MRPResourcePlanManager.Add, so every index that currently exists gets the
        /// plan too.
        /// </summary>
        public void AddResourcePlan(SResPlan rplan)
        {
            myResourcePlanManager.Add(rplan);
        }

        public DependencyGraph ItemDependencyGraph
        {
            get
            {
                return myItemDependencyGraph;
            }
            set
            {
                myItemDependencyGraph = value;
            }
        }

        /// <summary>
        /// Exposes the whole manager, not just its array, despite the name. Assigning a new manager
        /// replaces the one AddResourcePlan and GetResourcePlans use.
        /// </summary>
        public MRPResourcePlanManager ResourcePlanArray
        {
            get
            {
                return myResourcePlanManager;
            }
            set
            {
                myResourcePlanManager = value;
            }
        }

        /// <summary>
        /// Adds a row, typically one obtained from NewResourceAllocationRow, to the allocation
        /// table.
        /// </summary>
        public void AddResourceAllocation(BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow alloc)
        {
            myResourceAllocations.AddResourceAllocationRow(alloc);
        }

        /// <summary>
        /// The new row has the table's schema but is only part of the table once it is passed to
        /// AddResourceAllocation.
        /// </summary>
        public BxPPSDataSets.BxPPSDataSet.ResourceAllocationRow NewResourceAllocationRow()
        {
            return myResourceAllocations.NewResourceAllocationRow();
        }

        public BxPPSDataSets.BxPPSDataSet.ResourceAllocationDataTable ResourceAllocations
        {
            get
            {
                return myResourceAllocations;
            }
        }

        /// <summary>
        /// Stores the order and its tree under the order's AbsoluteEntrySBO, assigning by key in
        /// both maps so they stay aligned.
        /// </summary>
        public void AddProductionOrderWithRPTree(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder, ProdOrderRPTreeNode rootNode)
        {
            myProdOrders[prodOrder.AbsoluteEntrySBO] = prodOrder;
            myProdOrderRPTrees[prodOrder.AbsoluteEntrySBO] = rootNode;
        }

        /// <summary>
        /// Looks up by the AbsoluteEntrySBO key that AddProductionOrderWithRPTree used.
        /// </summary>
        public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow GetProdOrder(int absEntry)
        {
            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = null;
            myProdOrders.TryGetValue(absEntry, out prodOrder);
            return prodOrder;
        }

        public ProdOrderRPTreeNode GetProdOrderRPTree(int absEntry)
        {
            ProdOrderRPTreeNode tree = null;
            myProdOrderRPTrees.TryGetValue(absEntry, out tree);
            return tree;
        }

        public ResourceCapacitySegmentManager CapSegManager
        {
            get
            {
                return myCapacitySegmentManager;
            }
            set
            {
                myCapacitySegmentManager = value;
            }
        }

        public ResourceCapacitySegmentManagerWithAmount CapSegManagerEmployee
        {
            get
            {
                return myCapacitySegmentManagerEmployee;
            }
            set
            {
                myCapacitySegmentManagerEmployee = value;
            }
        }

        public ResourceCapacitySegmentManagerWithAmount CapSegManagerTool
        {
            get
            {
                return myCapacitySegmentManagerTool;
            }
            set
            {
                myCapacitySegmentManagerTool = value;
            }
        }

        public ResourceCapacitySegmentManagerWithAmount CapSegManagerConstraint
        {
            get
            {
                return myCapacitySegmentManagerConstraint;
            }
            set
            {
                myCapacitySegmentManagerConstraint = value;
            }
        }

        /// <summary>
        /// On first read, builds a manager from the current CapSegManager and frees all its
        /// segments, then keeps returning that same instance. A later assignment to CapSegManager
        /// does not rebuild it.
        /// </summary>
        public ResourceCapacitySegmentManager CapSegManagerAllFreeForOverlapping
        {
            get
            {
                if (myCapacitySegmentManagerAllFreeForOverlapping == null)
                {
                    myCapacitySegmentManagerAllFreeForOverlapping = new ResourceCapacitySegmentManager(myApp, false, this.CapSegManager);
                    myCapacitySegmentManagerAllFreeForOverlapping.FreeAllSegments();
                }
                return myCapacitySegmentManagerAllFreeForOverlapping;
            }
        }
    }

}
