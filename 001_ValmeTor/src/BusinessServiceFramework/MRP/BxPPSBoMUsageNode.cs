/*
 * Builds a where-used tree for one item: each child node is an item whose bill of materials uses
 * its parent node's item, and so on upward from the root. The public constructor loads all product
 * tree lines and items. It indexes the lines by component code into a map of parent items, then
 * builds the tree recursively from that map and rejects circular chains. It then multiplies line
 * quantities along each path from the root, sums them per item code across the whole tree, and
 * writes each sum back onto every node with that code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BxLibCore;
using BxPPSBOImplementations;
using BxPPSDALModules;
using BxPPSDataSets.BusinessLogicLayer;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;
using BxPPSDataSets.UserDataForms;
using BxPPSBLLModules;
using BxPPSLocalization;
using ValmeTor.BusinessServiceFramework;
using BxPPSDataSets;

namespace ValmeTor.BusinessServiceFramework.MRP
{
	public class BxPPSBoMUsageNode
	{
		protected string myItemCode;
		protected string myItemName;
		protected BxPPSBoMUsageNode myParent;
		protected List<BxPPSBoMUsageNode> myNodes;
		protected BxPPSIDICore myApplication;
		protected BxPPSDataSet.VVBOMRowTypeEnum myType;
		protected BxPPSDataSet.VVProcurementMethodEnum myProcurementMethod;
		protected bool myIsMTOPlanning;
		protected decimal myQuantity;
		protected decimal myBaseQuantity;
		protected string myUoM;
		protected decimal myOnOrder;
		protected decimal myOnHand;
		protected decimal myIsCommitted;
		/// <summary>
		/// Keyed by component item code. Each inner list maps a parent item code that uses the
		/// component to that parent's properties and summed line quantity. Only the root fills it;
		/// child nodes leave it null, because BuildTree always runs on the root instance.
		/// </summary>
		protected BxSortedDictionary<string, SortedList<string, ItemProperties>> myBoMLineDictionary;

		public string ItemCode
		{
			get { return myItemCode; }
			set { myItemCode = value; }
		}

		public string ItemName
		{
			get { return myItemName; }
			set { myItemName = value; }
		}

		public BxPPSBoMUsageNode Parent
		{
			get { return myParent; }
			set { myParent = value; }
		}

		public List<BxPPSBoMUsageNode> Nodes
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

		public bool IsMTOPlanning
		{
			get { return myIsMTOPlanning; }
			set { myIsMTOPlanning = value; }
		}

		public decimal Quantity
		{
			get { return myQuantity; }
			set { myQuantity = value; }
		}

		public decimal BaseQuantity
		{
			get { return myBaseQuantity; }
			set { myBaseQuantity = value; }
		}

		public string UoM
		{
			get { return myUoM; }
			set { myUoM = value; }
		}

		public decimal OnOrder {
			get { return myOnOrder; }
			set { myOnOrder = value; }
		}

		public decimal OnHand {
			get { return myOnHand; }
			set { myOnHand = value; }
		}

		public decimal IsCommitted {
			get { return myIsCommitted; }
			set { myIsCommitted = value; }
		}

		/// <summary>
		/// Used only for child nodes; BuildTree sets every other field.
		/// </summary>
		protected BxPPSBoMUsageNode(BxPPSIDICore app)
		{
			myApplication = app;
			myNodes = new List<BxPPSBoMUsageNode>();
		}

		public BxPPSBoMUsageNode(ValmeTor app, string itemCode) {
			app.StartProgressBar(L.BOMUsage, 6);
			app.IncrementProgressBar();
			myApplication = (BxPPSIDICore)app.DIApplication;
			BxPPSDataSet.ProductTrees_LinesDataTable productTreeLines = BxPPSDataSet.Me.ProductTrees_Lines;
			// Keeps the first item row seen for each code and ignores later rows with the same
			// code.
			SortedList<string, ItemsObjectRow> itemLinesByItemCode = new SortedList<string, ItemsObjectRow>(BxCoreUtility.SortedListComparer);
			ProductTrees_LinesObjectList productTreeListObjects = this.App.BLLModulesManager.GetBLLModule()._ProductTreeLinesQueryForBoMNodes(this.App.DBConnectionParams);

			app.IncrementProgressBar();
			app.RefreshLastSBOLiveTime();

			ItemsObjectList itemListObjects = this.App.BLLModulesManager.GetBLLModule()._ItemsQueryForBoMNodes(this.App.DBConnectionParams);

			app.IncrementProgressBar();
			app.RefreshLastSBOLiveTime();

			foreach(ItemsObjectRow itemObject in itemListObjects) {
				if(!itemLinesByItemCode.ContainsKey(itemObject.ItemCodeSBO)) {
					itemLinesByItemCode.Add(itemObject.ItemCodeSBO, itemObject);
				}
			}

			myBoMLineDictionary = new BxSortedDictionary<string, SortedList<string, ItemProperties>>(BxCoreUtility.SortedListComparer);
			ItemsObjectRow itemObj = null;
			// The SortedList indexer throws KeyNotFoundException if the requested item is not
			// among the loaded items; the lookup of a line's parent item below does the same.
			itemObj = (ItemsObjectRow) itemLinesByItemCode[itemCode];
			foreach (var productTreeLine in productTreeListObjects) {
				ProductTrees_LinesObjectRow objProductTreesLines = (ProductTrees_LinesObjectRow) productTreeLine;
				SortedList<string, ItemProperties> toList;
				// Groups lines by component code so BuildTree can look up which items use any
				// given item.
				if(!myBoMLineDictionary.TryGetValue(objProductTreesLines.ItemCodeSBO, out toList)) {
					toList = new SortedList<string, ItemProperties>(BxCoreUtility.SortedListComparer);
					myBoMLineDictionary.Add(objProductTreesLines.ItemCodeSBO, toList);
				}

				ItemProperties tl;
				if(!toList.TryGetValue(objProductTreesLines.ParentItemSBO, out tl)) {
					ItemsObjectRow itemLine = itemLinesByItemCode[objProductTreesLines.ParentItemSBO];
					tl = new ItemProperties(itemLine.ItemNameSBO, itemLine.InventoryUOMSBO, (int) objProductTreesLines.RowType, objProductTreesLines.QuantitySBO, BxPPSDataSet.VVProcurementMethod.ToString(itemLine.ProcurementMethodSBO), itemLine.MTOPlanning);
					toList.Add(objProductTreesLines.ParentItemSBO, tl);
				}
				else {
					tl.Quantity += objProductTreesLines.QuantitySBO;
				}
			}
			app.IncrementProgressBar();
			app.RefreshLastSBOLiveTime();

			// root node
			myItemCode = itemCode;
			myItemName = itemObj.ItemNameSBO;
			myProcurementMethod = itemObj.ProcurementMethodSBO;
			myIsMTOPlanning = itemObj.MTOPlanning;
			myUoM = itemObj.InventoryUOMSBO;
			// The root stands for one unit of itself, so the path products in CountQuantities
			// start from 1.
			myQuantity = myBaseQuantity = Decimal.One;
			myParent = null;
			myNodes = new List<BxPPSBoMUsageNode>();
			myOnHand = itemObj.QuantityOnStockSBO;
		    myOnOrder = itemObj.QuantityOrderedFromVendorsSBO;
            myIsCommitted = itemObj.QuantityOrderedByCustomersSBO;

			// Must run after the dictionary is filled; the empty path means the root has no
			// ancestors.
			BuildTree(this, "", itemLinesByItemCode);

			Dictionary<string, decimal> quantities = new Dictionary<string, decimal>(BxCoreUtility.DictionaryEqualityComparer);
			// Order matters: CountQuantities reads each node's line quantity as a multiplier, and
			// UpdateQuantitiesInTree then overwrites those quantities with the totals.
			CountQuantities(this, Decimal.One, quantities);

			UpdateQuantitiesInTree(this, quantities);

			app.IncrementProgressBar();
			app.RefreshLastSBOLiveTime();

			productTreeListObjects.Clear();
			productTreeListObjects = null;
			itemListObjects.Clear();
			itemListObjects = null;
		}

		/// <summary>
		/// Replaces each node's Quantity with the total for its item code, so an item reached
		/// through several branches shows the same summed value in every place.
		/// </summary>
		private void UpdateQuantitiesInTree(BxPPSBoMUsageNode parentNode, Dictionary<string, decimal> quantities)
		{
			decimal quantity;
            if (quantities.TryGetValue(parentNode.ItemCode, out quantity))
                parentNode.Quantity = quantity;
			foreach(BxPPSBoMUsageNode treeNode in parentNode.Nodes)
			{
				UpdateQuantitiesInTree(treeNode, quantities);
			}
		}

		/// <summary>
		/// Adds each node's cumulative quantity to its code's total and passes quantity times the
		/// child's line quantity downward. Example: A's bill lists 2 of root X, and B's bill lists
		/// 3 of A. X gets 1, A gets 2 and B gets 6. If A also sits in another branch with 4, A's
		/// total is 6.
		/// </summary>
		private void CountQuantities(BxPPSBoMUsageNode parentNode, decimal quantity, Dictionary<string, decimal> quantities)
		{
			if(!quantities.ContainsKey(parentNode.ItemCode))
			{
				quantities.Add(parentNode.ItemCode, Decimal.Zero);
			}
			quantities[parentNode.ItemCode] += quantity;

			foreach(BxPPSBoMUsageNode treeNode in parentNode.Nodes)
			{
				if(!quantities.ContainsKey(treeNode.ItemCode))
				{
					quantities.Add(treeNode.ItemCode, Decimal.Zero);
				}
				CountQuantities(treeNode, quantity * treeNode.Quantity, quantities);
			}
		
		}

		/// <summary>
		/// Adds as children the items whose bills contain this node's item, in the inner list's
		/// sorted order. The path holds ancestor codes, each wrapped as ^^^code%%%, so a match
		/// covers a whole code and not part of a longer one.
		/// </summary>
		protected void BuildTree(BxPPSBoMUsageNode node, string path, SortedList<string, ItemsObjectRow> itemLinesByItemCode)
		{
			if(myBoMLineDictionary.ContainsKey(node.ItemCode)) {
				foreach(KeyValuePair<string, ItemProperties> de in myBoMLineDictionary[node.ItemCode]) {
					BxPPSBoMUsageNode child = new BxPPSBoMUsageNode(this.myApplication);
					child.ItemCode = de.Key;
					child.ItemName = itemLinesByItemCode[de.Key].ItemNameSBO;
					child.Type = (BxPPSDataSet.VVBOMRowTypeEnum)BxPPSDataSet.VVBOMRowType.ToEnum(de.Value.ItemType);
					child.myProcurementMethod = (BxPPSDataSet.VVProcurementMethodEnum)BxPPSDataSet.VVProcurementMethod.ToEnum(de.Value.ProcurementMethod);
					child.myIsMTOPlanning = de.Value.IsMTOPlanning;
					child.Parent = node;
					child.UoM = de.Value.UoM;
					child.Quantity = de.Value.Quantity;
					// Runs before totals are written back, so it divides the parent's line
					// quantity (1 for the root) by the child's. A zero line quantity makes this
					// division throw.
					child.BaseQuantity = child.Parent.Quantity/child.Quantity;
					child.OnHand = itemLinesByItemCode[de.Key].QuantityOnStockSBO;
					child.OnOrder = itemLinesByItemCode[de.Key].QuantityOrderedFromVendorsSBO;
					child.IsCommitted = itemLinesByItemCode[de.Key].QuantityOrderedByCustomersSBO;
					// A child code already among the ancestors means a loop, and the message
					// rebuilds the chain with one code per line. The current node is not yet in
					// the path, so an item that uses itself is caught one level deeper.
					if(path.Contains("^^^" + child.ItemCode + "%%%")) {
						string pathCSL = (Environment.NewLine + path + "^^^" + node.ItemCode + "%%%" + " - " + child.ItemCode).Replace("^^^", " - ").Replace("%%%", Environment.NewLine);
						throw new BxLib.BxUserException(L.CircularDependencyFoundFormat(pathCSL));
					}

					BuildTree(child, path + "^^^" + node.ItemCode + "%%%", itemLinesByItemCode);
					// The child is attached only after its subtree is built, so a thrown loop
					// error leaves it out.
					node.myNodes.Add(child);
				}
			}
		}
	}
}
