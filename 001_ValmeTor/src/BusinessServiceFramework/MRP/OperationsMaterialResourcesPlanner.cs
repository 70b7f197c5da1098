/*
 * Holds per-operation parameters and builds a bill-of-materials tree for material planning.
 * OperationParams bundles quantities, timings, break type, thread limit and resource requirements
 * for one operation, and ItemProperties carries the item data of one BOM line. The public
 * BxPPSBoMTreeViewNode constructor queries all product tree lines once and indexes them by parent
 * and by child, line and parent. It then recursively builds child nodes, scaling each line
 * quantity by the parent's quantity over the parent's BOM header quantity. Only the root node owns
 * the lookup dictionaries and the header-quantity cache; child nodes are created with the
 * protected constructor and the root's BuildTree fills them in.
 */
using System;
using System.Collections.Generic;
using ValmeTor.BusinessObjectFramework;
using BxPPSDataSets;
using BxLibCore;
using BxLib.BOM;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// Carries the inputs one operation needs for scheduling and resource allocation. The fields
    /// are public and set once by the constructor.
    /// </summary>
    public class OperationParams
    {
        public Decimal Quantity;
        public Decimal QuantityStep;
        public Decimal SafetyTime;
        public Decimal SetupTime;
        public Decimal JobTime; // Unit time per unit quantity!
        public Decimal TeardownTime;
        /// <summary>
        /// Used only when BreakType is not Job; for Job, the property computes the duration
        /// instead.
        /// </summary>
        protected Decimal myMinimumJobDurationNoScaling;
        /// <summary>
        /// Seconds of extra span that a preferred-work-center allocation may take over the
        /// best-scoring one, as used by PickBestProposedAlloc's allocationWindow.
        /// </summary>
        public Decimal AllocationWindowInSeconds;
        public BxPPSDataSet.VVOperationBreakTypeEnum BreakType;
        public Int32 MaxThreads;
        public BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList OperationResourceRequirements;
        public BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, BxDictionary<String, List<BxPPSResourceIdentifier>>> ResourceIdentifiersByFeature;

        /// <summary>
        /// For BreakType Job the minimum duration is the whole quantity times the unit time, e.g.
        /// 50 units × 12 s = 600 s. Every other break type returns the value given to the
        /// constructor.
        /// </summary>
        public Decimal MinimumJobDurationNoScaling
        {
            get
            {
                switch (BreakType)
                {
                    case (BxPPSDataSet.VVOperationBreakTypeEnum.Job):
                        return Quantity * JobTime;
                    default:
                        return myMinimumJobDurationNoScaling;
                }
            }
        }

        /// <summary>
        /// Converts the integer break type to its enum with VVOperationBreakType.ToEnum and chains
        /// to the enum-based constructor.
        /// </summary>
        public OperationParams(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList operationResourceRequirements, BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, BxDictionary<String, List<BxPPSResourceIdentifier>>> resourceIdentifiersByFeature,
                                Decimal quantity, Decimal quantityStep, Decimal safetyTime, Decimal setupTime, Decimal jobTime, Decimal teardownTime, Decimal minimumJobDurationNoScaling, Decimal allocationWindowInSeconds,
                                Int32 breakType, Int32 maxThreads) : this (operationResourceRequirements, resourceIdentifiersByFeature, 
                                        quantity, quantityStep, safetyTime, setupTime, jobTime, teardownTime, minimumJobDurationNoScaling, allocationWindowInSeconds,
                                        BxPPSDataSet.VVOperationBreakType.ToEnum(breakType), maxThreads)
        {
        }
                
        public OperationParams(BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectList operationResourceRequirements, BxDictionary<BxPPSDataSet.VVOperationResourceTypeEnum, BxDictionary<String, List<BxPPSResourceIdentifier>>> resourceIdentifiersByFeature,
                                Decimal quantity, Decimal quantityStep, Decimal safetyTime, Decimal setupTime, Decimal jobTime, Decimal teardownTime, Decimal minimumJobDurationNoScaling, Decimal allocationWindowInSeconds,
                                BxPPSDataSet.VVOperationBreakTypeEnum breakType, Int32 maxThreads)
        {
            Quantity = quantity;
            QuantityStep = quantityStep;
            SafetyTime = safetyTime;
            SetupTime = setupTime;
            JobTime = jobTime;
            TeardownTime = teardownTime;
            myMinimumJobDurationNoScaling = minimumJobDurationNoScaling;
            AllocationWindowInSeconds = allocationWindowInSeconds;

            BreakType = breakType;
            MaxThreads = maxThreads;
            OperationResourceRequirements = operationResourceRequirements;
            ResourceIdentifiersByFeature = resourceIdentifiersByFeature;
        }
    }

    /// <summary>
    /// Item data of one BOM line, stored by the tree builder under child item, line number and
    /// parent item.
    /// </summary>
    public class ItemProperties
    {
        public String ItemName;
        public String UoM;
        public Int32 ItemType;
        public Decimal Quantity;
        /// <summary>
        /// Neither constructor sets BaseQuantity, so it stays 0 unless assigned later.
        /// </summary>
        public Decimal BaseQuantity;
        public String ProcurementMethod;
        public Boolean IsMTOPlanning;

        public ItemProperties(String itemName, String uom, Int32 itemType, Decimal quantity, String procurementMethod, Boolean isMTOPlanning)
        {
            ItemName = itemName;
            UoM = uom;
            ItemType = itemType;
            Quantity = quantity;
            ProcurementMethod = procurementMethod;
            IsMTOPlanning = isMTOPlanning;
        }

        /// <summary>
        /// This overload leaves UoM null and Quantity at 0.
        /// </summary>
        public ItemProperties(String itemName, Int32 itemType, String procurementMethod, Boolean isMTOPlanning)
        {
            ItemName = itemName;
            ItemType = itemType;
            ProcurementMethod = procurementMethod;
            IsMTOPlanning = isMTOPlanning;
        }
    }

    /// <summary>
    /// One node of a bill-of-materials tree: the item, its scaled quantity, its type, its
    /// procurement method and its child nodes.
    /// </summary>
    public class BxPPSBoMTreeViewNode
    {
        protected String myItemCode;
        protected String myItemName;
        protected String myUoM;
        protected Decimal myQuantity;
        protected Decimal myBaseQuantity;
        protected BxPPSBoMTreeViewNode myParent;
        protected List<BxPPSBoMTreeViewNode> myNodes;
        protected BxPPSIDICore myApplication;
        protected BxPPSDataSet.VVBOMRowTypeEnum myType;
        protected BxPPSDataSet.VVProcurementMethodEnum myProcurementMethod;
        protected Boolean myIsMTOPlanning;
        protected String myToolTip;
        protected Int32 myImageIndex;

        /// <summary>
        /// Parent item code → (line number → child item code); filled only on the root and read by
        /// BuildTree to find a node's children.
        /// </summary>
        protected BxDictionary<String, BxDictionary<Int32, String>> myBoMLineDictionary;
        /// <summary>
        /// Child item code → line number → parent item code → line properties. The parent level
        /// separates the same child on the same line number under different parents.
        /// </summary>
        protected BxDictionary<String, BxDictionary<Int32, BxDictionary<String, ItemProperties>>> myBoMLineProperties;
        /// <summary>
        /// Parent item code → BOM header quantity, so each header is loaded from the database at
        /// most once per tree build.
        /// </summary>
        protected BxDictionary<String, Decimal> myProdTreeHeadCache;
        
        #region Properties

        public String ItemCode
        {
            get { return myItemCode; }
            set { myItemCode = value; }
        }

        public String ItemName
        {
            get { return myItemName; }
            set { myItemName = value; }
        }

        public String UoM
        {
            get { return myUoM; }
            set { myUoM = value; }
        }

        public Decimal Quantity
        {
            get { return myQuantity; }
            set { myQuantity = value; }
        }

        public Decimal BaseQuantity
        {
            get { return myBaseQuantity; }
            set { myBaseQuantity = value; }
        }

        public BxPPSBoMTreeViewNode Parent
        {
            get { return myParent; }
            set { myParent = value; }
        }

        public List<BxPPSBoMTreeViewNode> Nodes
        {
            get { return myNodes; }
            set { myNodes = value; }
        }

        public BxPPSIDICore App
        {
            get { return myApplication; }
            set { myApplication = value; }
        }

        public BxPPSDataSet.VVBOMRowTypeEnum Type
        {
            get { return myType; }
            set { myType = value; }
        }

        public BxPPSDataSet.VVProcurementMethodEnum ProcurementMethod
        {
            get { return myProcurementMethod; }
            set { myProcurementMethod = value; }
        }

        public Boolean IsMTOPlanning
        {
            get { return myIsMTOPlanning; }
            set { myIsMTOPlanning = value; }
        }

        public String ToolTip
        {
            get { return myToolTip; }
            set { myToolTip = value; }
        }

        public Int32 ImageIndex
        {
            get { return myImageIndex; }
            set { myImageIndex = value; }
        }
        
        #endregion

        /// <summary>
        /// Used for child nodes, so the lookup dictionaries and cache stay null on them; only the
        /// root's BuildTree can expand the tree.
        /// </summary>
        protected BxPPSBoMTreeViewNode(BxPPSIDICore app)
        {
            myApplication = app;
            myNodes = new List<BxPPSBoMTreeViewNode>();
        }

        /// <summary>
        /// Builds the whole tree under itemCode. The root's Quantity is the item's own BOM header
        /// quantity, and its UoM, Type and ProcurementMethod are left empty or Unknown.
        /// </summary>
        public BxPPSBoMTreeViewNode(BxPPSIDICore app, String itemCode)
        {
            BxPPSDataSet.ProductTrees_LinesDataTable ptl = BxPPSDataSet.Me.ProductTrees_Lines;

            myApplication = app;

            System.Data.DataTable bomTable;

            // A single query returns every product tree line, so the tree is built in memory
            // rather than queried per level.
            bomTable = app.BLLModulesManager.GetBLLModule()._ProductTreeQueryForBoMNodes(App.DBConnectionParams);

            myBoMLineDictionary = new BxDictionary<String, BxDictionary<Int32, String>>();
            myBoMLineProperties = new BxDictionary<String, BxDictionary<Int32, BxDictionary<String, ItemProperties>>>();

            foreach (System.Data.DataRow bomLine in bomTable.Rows)
            {
                // The direct casts throw if the column holds a database null or a different type;
                // the columns read with ToString accept nulls.
                String lineItemCode = (String)bomLine[BxPPSDataSet.Me.ProductTrees_Lines.ItemCodeSBOColumn.DBColumnName()];
                String lineItemParent = (String)bomLine[BxPPSDataSet.Me.ProductTrees_Lines.ParentItemSBOColumn.DBColumnName()];
                Int32 lineNumber = (Int32)bomLine[BxPPSDataSet.Me.ProductTrees_Lines.LineNumberSBOColumn.DBColumnName()];
                String lineItemName = bomLine[BxPPSDataSet.Me.Items.ItemNameSBOColumn.DBColumnName()].ToString();
                String lineUoM = bomLine[BxPPSDataSet.Me.Items.InventoryUOMSBOColumn.DBColumnName()].ToString();
                Int32 lineItemType = (Int32)bomLine[BxPPSDataSet.Me.ProductTrees_Lines.RowTypeColumn.DBColumnName()];
                Decimal lineQuantity = (Decimal)bomLine[BxPPSDataSet.Me.ProductTrees_Lines.QuantitySBOColumn.DBColumnName()];
                String lineProcurementMethod = bomLine[BxPPSDataSet.Me.Items.ProcurementMethodSBOColumn.DBColumnName()].ToString();
                // Only the exact value "Y" counts as make-to-order planning; any other value gives
                // false.
                Boolean lineIsMTOPlanning = bomLine[BxPPSDataSet.Me.Items.MTOPlanningColumn.DBColumnName()].ToString() == "Y" ? true : false;
                String parentItemCode = lineItemParent;
                String childrenItemCode = lineItemCode;
                if (!myBoMLineDictionary.ContainsKey(parentItemCode))
                {
                    myBoMLineDictionary.Add(parentItemCode, new BxDictionary<Int32, String>());
                }
                // Lines are keyed by line number under each parent, and BuildTree visits the
                // children in this dictionary's enumeration order.
                myBoMLineDictionary[parentItemCode].Add(lineNumber, childrenItemCode);

                // The child, line and parent levels are created on demand so that the assignment
                // below always finds its line-level dictionary.
                if (!myBoMLineProperties.ContainsKey(childrenItemCode))
                {
                    myBoMLineProperties.Add(childrenItemCode, new BxDictionary<Int32, BxDictionary<String, ItemProperties>>());
                    myBoMLineProperties[childrenItemCode].Add(lineNumber, new BxDictionary<String, ItemProperties>());
                }
                else if (!myBoMLineProperties[childrenItemCode].ContainsKey(lineNumber))
                    myBoMLineProperties[childrenItemCode].Add(lineNumber, new BxDictionary<String, ItemProperties>());
                myBoMLineProperties[childrenItemCode][lineNumber].Add(lineItemParent, new ItemProperties(lineItemName, lineUoM, lineItemType, lineQuantity, lineProcurementMethod, lineIsMTOPlanning));
            }

            myItemCode = itemCode;

            var item = app.BLLModulesManager.GetBLLModule().ItemsGetByItemCode(App.DBConnectionParams, itemCode);
            myItemName = item.ItemNameSBO;
            myUoM = "";
            myType = BxPPSDataSet.VVBOMRowTypeEnum.Unknown;
            // The cache must exist before GetProdTreeHeadQuantity is called on the next line.
            myProdTreeHeadCache = new BxDictionary<String, Decimal>();
            // Throws if the item has no BOM header.
            myQuantity = GetProdTreeHeadQuantity(itemCode);
            
            
            myParent = null;
            myNodes = new List<BxPPSBoMTreeViewNode>();
            myProcurementMethod = BxPPSDataSet.VVProcurementMethodEnum.Unknown;
            myIsMTOPlanning = item.MTOPlanning;

            // Passes itself as the node so the recursion uses this root's dictionaries and cache.
            BuildTree(this);
        }

        /// <summary>
        /// Returns the cached header quantity, or loads the first product tree row for the code,
        /// stores its quantity and returns it. Throws when no header exists.
        /// </summary>
        protected Decimal GetProdTreeHeadQuantity(String itemCode)
        {
            if(myProdTreeHeadCache.ContainsKey(itemCode))
                return myProdTreeHeadCache[itemCode];

            List<String> list = new List<string>();
            list.Add(itemCode);

            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectList productTrees 
                = App.BLLModulesManager.GetBLLModule().ProductTreesGetByProductCodes(App.DBConnectionParams, list);
            
            if (productTrees == null || productTrees.Count == 0)
                throw new Exception("Cannot load BOM header: "+itemCode);

            BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow productTree
                = (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow)productTrees[0];

            // A zero or negative header quantity is treated as 1, both in the loaded row and in
            // the cache, so the division in BuildTree never uses zero or a negative header.
            if (productTree.QuantitySBO <= 0)
                productTree.QuantitySBO = 1.0M;
            
            myProdTreeHeadCache[itemCode] = productTree.QuantitySBO;
            return productTree.QuantitySBO;
        }

        /// <summary>
        /// Depth-first: each child is fully built before it is added to its parent. No visited set
        /// is kept, so the recursion ends only if the parent-child links contain no cycle.
        /// </summary>
        protected void BuildTree(BxPPSBoMTreeViewNode node)
        {
            if (myBoMLineDictionary.ContainsKey(node.ItemCode))
            {
                foreach (KeyValuePair<Int32, String> keyValue in myBoMLineDictionary[node.ItemCode])
                {
                    Int32 lineNumber = keyValue.Key;
                    String itemCode = keyValue.Value;

                    BxPPSBoMTreeViewNode newNode = new BxPPSBoMTreeViewNode(myApplication);
                    newNode.ItemCode = itemCode;

                    if (myBoMLineProperties.ContainsKey(itemCode))
                    {
                        // The line properties are looked up under this child, this line number and
                        // the current parent's code.
                        ItemProperties property = myBoMLineProperties[itemCode][lineNumber][node.ItemCode];
                        newNode.ItemName = property.ItemName;
                        newNode.UoM = property.UoM;
                        newNode.Type = BxPPSDataSet.VVBOMRowType.ToEnum(property.ItemType);

                        // The divisor is the parent's BOM header quantity, which converts the line
                        // quantity into a quantity per unit of the parent.
                        Decimal prodTreeHeadQuantity = 1.0M;
                        if (myBoMLineDictionary.ContainsKey(node.ItemCode))
                        {
                            prodTreeHeadQuantity = GetProdTreeHeadQuantity(node.ItemCode);
                        }

                        // Example: line quantity 4, parent node quantity 10 and parent header
                        // quantity 2 give 4 × 10 ÷ 2 = 20 units for this child; the result is
                        // rounded to 6 decimals.
                        newNode.Quantity = (property.Quantity * node.Quantity / prodTreeHeadQuantity).Round(6);
                        // With the figures above this gives 2, the line quantity per unit of the
                        // parent's header quantity.
                        newNode.BaseQuantity = (property.Quantity / prodTreeHeadQuantity).Round(6);
                        // The procurement method text from the item row is converted to its enum.
                        newNode.ProcurementMethod = BxPPSDataSet.VVProcurementMethod.ToEnum(property.ProcurementMethod);
                        newNode.myIsMTOPlanning = property.IsMTOPlanning;
                    }
                    else
                    {
                        // Fallback values for a child that has no stored line properties.
                        newNode.ItemName = "";
                        newNode.UoM = "";
                        newNode.Type = BxPPSDataSet.VVBOMRowTypeEnum.Unknown;
                        newNode.Quantity = 0.0M;
                        newNode.BaseQuantity = 0.0M;
                        newNode.myProcurementMethod = BxPPSDataSet.VVProcurementMethodEnum.Unknown;
                        newNode.IsMTOPlanning = false;
                    }
                    
                    // Links the child to its parent before recursing, so descendants can walk back
                    // up the tree.
                    newNode.Parent = node;

                    BuildTree(newNode);
                    node.myNodes.Add(newNode);
                }
            }
        }
    }
}
