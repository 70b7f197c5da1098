using System;
using System.Collections.Generic;

using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSLocalization;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;

namespace ValmeTor.ObneTecForms
{
    /// <summary>
    /// A node of an item's bill of materials, walked downward: the root is the item itself
    /// (quantity 1), its nodes are the lines of its bill of materials and so on for every
    /// component that has a bill of materials. BaseQuantity is the line quantity per one parent,
    /// Quantity the quantity for one root item. ImageIndex and ToolTip are set by the viewer.
    /// </summary>
    public class ObneTecBoMTreeViewNode
    {
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string UoM { get; set; }
        public BxPPSDataSet.VVBOMRowTypeEnum Type { get; set; }
        public BxPPSDataSet.VVProcurementMethodEnum ProcurementMethod { get; set; }
        public bool IsMTOPlanning { get; set; }
        public decimal BaseQuantity { get; set; }
        public decimal Quantity { get; set; }
        public int ImageIndex { get; set; }
        public string ToolTip { get; set; }
        public List<ObneTecBoMTreeViewNode> Nodes { get; private set; }

        private ObneTecBoMTreeViewNode()
        {
            Nodes = new List<ObneTecBoMTreeViewNode>();
        }

        /// <summary>Builds the whole tree of an item (unknown item: a root with its code only).</summary>
        public ObneTecBoMTreeViewNode(BxPPSIDICore app, string itemCode)
            : this()
        {
            Dictionary<string, ItemsObjectRow> items = new Dictionary<string, ItemsObjectRow>(BxCoreUtility.DictionaryEqualityComparer);
            foreach (ItemsObjectRow item in app.BLLModulesManager.GetBLLModule()._ItemsQueryForBoMNodes(app.DBConnectionParams))
                if (!items.ContainsKey(item.ItemCodeSBO))
                    items.Add(item.ItemCodeSBO, item);
            Dictionary<string, List<ProductTrees_LinesObjectRow>> lines = new Dictionary<string, List<ProductTrees_LinesObjectRow>>(BxCoreUtility.DictionaryEqualityComparer);
            foreach (ProductTrees_LinesObjectRow line in app.BLLModulesManager.GetBLLModule()._ProductTreeLinesQueryForBoMNodes(app.DBConnectionParams))
            {
                List<ProductTrees_LinesObjectRow> parentLines;
                if (!lines.TryGetValue(line.ParentItemSBO, out parentLines))
                    lines.Add(line.ParentItemSBO, parentLines = new List<ProductTrees_LinesObjectRow>());
                parentLines.Add(line);
            }
            Dictionary<string, decimal> treeQuantities = new Dictionary<string, decimal>(BxCoreUtility.DictionaryEqualityComparer);
            foreach (ProductTreesObjectRow tree in app.BLLModulesManager.GetBLLModule().ProductTreesGetByProductCodes(app.DBConnectionParams, lines.Keys))
                treeQuantities[tree.TreeCodeSBO] = tree.QuantitySBO;

            ItemCode = itemCode;
            SetItem(items, itemCode);
            BaseQuantity = Quantity = Decimal.One;
            BuildTree(this, items, lines, treeQuantities, new List<string> { itemCode });
        }

        private void SetItem(Dictionary<string, ItemsObjectRow> items, string itemCode)
        {
            ItemsObjectRow item;
            if (!items.TryGetValue(itemCode, out item))
            {
                ItemName = UoM = "";
                return;
            }
            ItemName = item.ItemNameSBO;
            UoM = item.InventoryUOMSBO;
            ProcurementMethod = item.ProcurementMethodSBO;
            IsMTOPlanning = item.MTOPlanning;
        }

        /// <summary>Depth first; a component that is its own ancestor stops the build with the path.</summary>
        private static void BuildTree(ObneTecBoMTreeViewNode node, Dictionary<string, ItemsObjectRow> items, Dictionary<string, List<ProductTrees_LinesObjectRow>> lines, Dictionary<string, decimal> treeQuantities, List<string> path)
        {
            List<ProductTrees_LinesObjectRow> children;
            if (node.Type == BxPPSDataSet.VVBOMRowTypeEnum.Operation || !lines.TryGetValue(node.ItemCode, out children))
                return;
            foreach (ProductTrees_LinesObjectRow line in children)
            {
                ObneTecBoMTreeViewNode child = new ObneTecBoMTreeViewNode();
                child.ItemCode = line.ItemCodeSBO;
                child.SetItem(items, line.ItemCodeSBO);
                child.Type = line.RowType;
                child.BaseQuantity = line.QuantitySBO / treeQuantities[node.ItemCode];
                child.Quantity = node.Quantity * child.BaseQuantity;
                if (child.Type != BxPPSDataSet.VVBOMRowTypeEnum.Operation && path.Contains(child.ItemCode))
                    throw new BxUserException(L.CircularDependencyFoundFormat(Environment.NewLine + string.Join(Environment.NewLine, path) + Environment.NewLine + child.ItemCode));
                path.Add(child.ItemCode);
                BuildTree(child, items, lines, treeQuantities, path);
                path.RemoveAt(path.Count - 1);
                node.Nodes.Add(child);
            }
        }
    }
}
