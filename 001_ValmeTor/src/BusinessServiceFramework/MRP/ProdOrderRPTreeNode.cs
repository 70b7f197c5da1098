/*
 * Turns one production order header and its lines into a linked set of planning nodes, each
 * holding a resource plan with quantities and, for operation lines, durations.
 * CreateProdOrderRPTree sorts the lines by visual order, walks them from last to first, and builds
 * nodes through the static factory methods, which call the quantity and time calculators.
 * Operation nodes are registered by BxID, so lines processed later that name them in
 * OperationReference become their dependencies. Material lines with a negative base quantity
 * become by-product nodes attached to the entry node. All ordinary nodes share one list instance,
 * and disassembly orders rewire the operation chain afterwards.
 */
using System;
using System.Collections.Generic;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

namespace ValmeTor.BusinessServiceFramework.MRP
{
	/// <summary>
	/// One planning node of a production order: the header and line it came from, its resource
	/// plan, and links to the nodes it depends on.
	/// </summary>
	public class ProdOrderRPTreeNode
	{
		/// <summary>
		/// Shared list of every ordinary node of the order, in the order they were built, which is
		/// reverse visual order. Every node holds this same instance, so a change made through one
		/// node is seen by all. By-product nodes hold it too but are never added to it.
		/// </summary>
		public List<ProdOrderRPTreeNode> AllNodesInPOReverse;
		/// <summary>
		/// Reversed copy of the shared list, set after the build only on nodes that are in the
		/// shared list; by-product nodes keep null here.
		/// </summary>
		public List<ProdOrderRPTreeNode> AllNodesInPOFwd;
		/// <summary>
		/// Nodes whose line names this node's BxID as OperationReference; for disassembly orders
		/// the operation entries are replaced by a single chain.
		/// </summary>
		public List<ProdOrderRPTreeNode> DependsOnNodes = new List<ProdOrderRPTreeNode>();
		public List<ProdOrderRPTreeNode> ByProductNodes = new List<ProdOrderRPTreeNode>();
		public SResPlan ResPlan;
		public List<SResPlan> ResPlanArray;
		public BxPPSDataObjectSet.ProductionOrdersObjectRow POHeader;
		public BxPPSDataObjectSet.ProductionOrders_LinesObjectRow POPosition;
		/// <summary>
		/// Set only by the by-product factory; it gates the calculation in
		/// CalculateQuantityForByProductRPTreeNode.
		/// </summary>
		bool ByProductFromProdOrderLine = false;
		/// <summary>
		/// Before and after times in seconds, truncated from the operation record.
		/// </summary>
		public int BeforeTime;
		public int AfterTime;
		/// <summary>
		/// Allocation window converted to base time units; stays 0 when the operation has no window
		/// unit or a zero window.
		/// </summary>
		public int AllocationWindow;
		/// <summary>
		/// Position of the line after sorting by visual order, counted from 1; 0 for the dummy
		/// node.
		/// </summary>
		public int POLineNumber;
		/// <summary>
		/// Marks the operation that ends the chain: the last operation in visual order normally,
		/// the first one for disassembly.
		/// </summary>
		public bool IsLastOperation;
		/// <summary>
		/// These two flags are filled only on the node returned by CreateProdOrderRPTree; on other
		/// nodes they stay false.
		/// </summary>
		public bool hasOperation;
		public bool allOperationsAreClosed;

         /// <summary>
         /// True only for the placeholder node created when an order has no lines.
         /// </summary>
         public bool IsDummy { get { return (POPosition == null); } }

        /// <summary>
        /// Stores the header, line and shared list but does not add itself to that list; callers
        /// add the node and assign ResPlan.
        /// </summary>
        public ProdOrderRPTreeNode(BxPPSDataObjectSet.ProductionOrdersObjectRow poHeader, BxPPSDataObjectSet.ProductionOrders_LinesObjectRow poPosition, int lineno, List<ProdOrderRPTreeNode> allNodeList)
		{
			ResPlanArray = new List<SResPlan>();
			POHeader = poHeader;
			POPosition = poPosition;
			POLineNumber = lineno;
			AllNodesInPOReverse = allNodeList;
			IsLastOperation = false;
			hasOperation = false;
			allOperationsAreClosed = false;
		}

		public bool IsOperation
		{
			get
			{
				// Operation lines get the ProductionOrderReceipt resource type in
				// FillProdOrderRPTreeNodeFromOperationLine, so both types count; nodes without a
				// plan, such as Manual lines, never count.
				if (ResPlan == null)
					return false;
				else
					return (ResPlan.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.Operation || ResPlan.MRPResourceType == BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrderReceipt);
			}
		}

		public static void CalculateQuantityForByProductRPTreeNode(ProdOrderRPTreeNode byNode, IMRPItemDBCache dcache)
		{
			// Nodes from the other factories leave the flag false, so nothing is recalculated for
			// them.
			if (byNode.ByProductFromProdOrderLine)
			{
				CalculateQuantityForMaterialRPTreeNode(byNode, dcache);
			}
		}


		public static void CalculateQuantityForMaterialRPTreeNode(ProdOrderRPTreeNode tnode, IMRPItemDBCache dcache)
		{

           // Runs only for Material, ManualIndependentMaterial and StructureMaterial lines; Manual
           // lines keep their values.
           if (!(tnode.POPosition.RowType != BxPPSDataSet.VVBOMRowTypeEnum.Material && tnode.POPosition.RowType != BxPPSDataSet.VVBOMRowTypeEnum.ManualIndependentMaterial) || tnode.POPosition.RowType == BxPPSDataSet.VVBOMRowTypeEnum.StructureMaterial)
           {
               // The default factor is the order's planned quantity, so a line with base 2 in an
               // order planned for 10 gets 20.
               decimal factor = Convert.ToDecimal(tnode.POHeader.PlannedQuantitySBO);
               if (tnode.POPosition.RowType == BxPPSDataSet.VVBOMRowTypeEnum.StructureMaterial)
               {
                   ProdOrderRPTreeNode opnode = null;
                   // The search sees only nodes already in the shared list, which during the build
                   // are the lines later in visual order.
                   foreach (ProdOrderRPTreeNode n in tnode.AllNodesInPOReverse)
                       if (n.POPosition.BxID == tnode.POPosition.OperationReference)
                       {
                           opnode = n;
                           break;
                       }
                   // When the referenced operation is found, the line follows its in-house share:
                   // outsourced with in-house 4 and base 2 gives 8, while a non-outsourced
                   // operation gives 0. If no node matches, the order quantity stays.
                   if (opnode != null)
                   {
                       factor = 0;
                       if (opnode.POPosition.ProductionOrdersOperation.IsOutsourced && opnode.POPosition.ProductionOrdersOperation.InHouseQuantity > 0)
                       {
                           factor = opnode.POPosition.ProductionOrdersOperation.InHouseQuantity;
                       }
                   }
               }
            tnode.POPosition.PlannedQuantitySBO = factor * tnode.POPosition.BaseQuantitySBO;
             // The plan stores the absolute value, so a by-product with base -3 in an order of 10
             // gets -30 on the line but 30 on the plan.
             tnode.ResPlan.Quantity = Math.Abs(tnode.POPosition.PlannedQuantitySBO);
           }
		}
		
		/// <summary>
		/// Fills the operation node's plan with the order quantity, job quantity and durations in
		/// seconds; ResPlan must already be set.
		/// </summary>
		public static void CalculateTimesAndQuantityForOperationRPTreeNode(BxPPSIDICore app, BxPPSSMForDBM sm, ProdOrderRPTreeNode tnode, IMRPItemDBCache dcache)
		{
			BxPPSBLLModules.BxUnitConversionModule uc = app.BLLModulesManager.GetUnitConversionModule();
            tnode.ResPlan.Quantity = tnode.POHeader.PlannedQuantitySBO;
			// Thrown outside the try, so it is not rewrapped; CreateProdOrderRPTree turns a zero
			// base quantity into 1 first, so on that path only negatives reach this.
			if (tnode.POHeader.BaseQuantity <= 0)
				throw new Exception(BxPPSLocalization.L.ProdOrderBaseQuantityCannotBe);
			try
			{
				tnode.AllocationWindow = 0;
				string defaultUomTime = tnode.POPosition.ProductionOrdersOperation.OperationTimeUoM;
              
				if (!BxCoreUtility.IsEmpty(tnode.POPosition.ProductionOrdersOperation.AllocationWindowUoM) && tnode.POPosition.ProductionOrdersOperation.AllocationWindow != 0)
					tnode.AllocationWindow = (int)(uc.ConvertToBaseTime(tnode.POPosition.ProductionOrdersOperation.AllocationWindow, tnode.POPosition.ProductionOrdersOperation.AllocationWindowUoM));
				tnode.ResPlan.SafetyDuration = tnode.POPosition.ProductionOrdersOperation.SafetyTimeInSeconds;
				tnode.ResPlan.SetupDuration = tnode.POPosition.ProductionOrdersOperation.SetupTimeInSeconds;
				
				// For outsourced operations the in-house quantity is first rebalanced against the
				// suppliers, and only that part is scheduled.
				if (tnode.POPosition.ProductionOrdersOperation.IsOutsourced)
				{
                   ValidateOutsourcingQuantitiesWithInHouseCalculate(tnode.POPosition.ProductionOrdersOperation, tnode.POHeader.PlannedQuantitySBO);
					
                     tnode.ResPlan.JobQuantity = tnode.POPosition.ProductionOrdersOperation.InHouseQuantity;
				}
				else 
					tnode.ResPlan.JobQuantity = tnode.POHeader.PlannedQuantitySBO;
				// Job quantity times job time per TimeBase units, truncated to whole seconds: 50
				// units at 120 s per 10 units gives 600.
				tnode.ResPlan.JobDuration = (int)(Convert.ToDecimal(tnode.ResPlan.JobQuantity) * tnode.POPosition.ProductionOrdersOperation.JobTimeInSeconds / (tnode.POPosition.ProductionOrdersOperation.TimeBase));
				tnode.ResPlan.TeardownDuration = (int)tnode.POPosition.ProductionOrdersOperation.TeardownTimeInSeconds;
				tnode.ResPlan.JobTime = (tnode.POPosition.ProductionOrdersOperation.JobTimeInSeconds / tnode.POPosition.ProductionOrdersOperation.TimeBase);
				tnode.BeforeTime = (int)tnode.POPosition.ProductionOrdersOperation.BeforeTimeInSeconds;
				tnode.AfterTime = (int)tnode.POPosition.ProductionOrdersOperation.AfterTimeInSeconds;
			}
			catch (Exception ex)
			{
				// Any failure in the conversions or arithmetic above is rethrown with the line's
				// item number, keeping the original as inner exception.
				throw new Exception(BxPPSLocalization.L.ConversionTimeCalculateErrorForPoPositionWCGItemFormat(tnode.POPosition.ItemNoSBO), ex);
			}
		}

		/// <summary>
		/// Makes supplier quantities plus the in-house quantity add up to the planned quantity by
		/// changing only the in-house part, then recomputes the ratio. Example: planned 100,
		/// suppliers 30 and 20, in-house 40 sums to 90, so in-house becomes 50 and the ratio 0.5.
		/// </summary>
		private static void ValidateOutsourcingQuantitiesWithInHouseCalculate(BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp, decimal prodOrderMainPlannedQuantity)
		{
			decimal supplierQuantityTotal = 0.0M;
			// A null supplier collection counts as zero supplied.
			if (prodOrderOp.Suppliers != null)
			{
				foreach (BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow supplier in prodOrderOp.Suppliers)
				{
					supplierQuantityTotal += supplier.PlannedQuantity;
				}
			}

			decimal finalNewQty = supplierQuantityTotal + Convert.ToDecimal(prodOrderOp.InHouseQuantity);
			decimal currentQty = Convert.ToDecimal(prodOrderMainPlannedQuantity);

			if (finalNewQty != currentQty)
			{                
			    prodOrderOp.InHouseQuantity = currentQty - supplierQuantityTotal;
			    prodOrderOp.InHouseRatio = prodOrderOp.InHouseQuantity / currentQty;

			}
		}

		/// <summary>
		/// Builds the receipt-type plan from the order quantity and the produced item's production
		/// unit, checks the operation record and its time unit in the item cache, then computes
		/// times.
		/// </summary>
		public static void FillProdOrderRPTreeNodeFromOperationLine(BxPPSIDICore app, BxPPSSMForDBM sm, ProdOrderRPTreeNode tnode, BxPPSDataObjectSet.ItemsObjectRow prodItem, IMRPItemDBCache dcache)
		{
			SResPlan resp = new SResPlanProductionOrderLine();
			decimal plannedQuantity = tnode.POHeader.PlannedQuantitySBO;
			string defaultUomTime = prodItem.ProductionUoM;
			resp.Initialize(tnode.POPosition.ItemNoSBO, BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrderReceipt, tnode.POHeader.AbsoluteEntrySBO, tnode.POLineNumber, plannedQuantity, false, null, defaultUomTime, DateTime.MinValue, new BxTime(0, 0), BxPPSDataSet.VVOrderOriginEnum.ManualBalancing);
			
			BxPPSDataObjectSet.ItemsObjectRow itemRow = dcache.GetItemRow(tnode.POPosition.ItemNoSBO);
          
			BxPPSDataSet.ManufacturingOperationRow opRow = dcache.GetManufacturingOperationRow(tnode.POPosition.ItemNoSBO);
			// Either check stops the whole tree build with a localized message naming the item.
			if (opRow == null)
				throw new Exception(BxPPSLocalization.L.ItemIsOperationButDoesntHaveOperationRecordItemFormat(itemRow.ItemCodeSBO));
			if (BxCoreUtility.IsEmpty(opRow.OperationTimeUoM))
				throw new Exception(BxPPSLocalization.L.InventoryUoMIsEmptyForItemFormat(itemRow.ItemCodeSBO));
	
            resp.MainProductCode = tnode.POHeader.ItemNoSBO;

			// Must be assigned before the calculation, which writes into tnode.ResPlan.
			tnode.ResPlan = resp;
			CalculateTimesAndQuantityForOperationRPTreeNode(app, sm, tnode, dcache);
            if (tnode.POPosition.ProductionOrdersOperation != null)
               tnode.ResPlan.AllowOvertimeAllocation = tnode.POPosition.ProductionOrdersOperation.AllowOvertimeAllocation;
		}

		/// <summary>
		/// Builds a warehouse-type plan for a material line with negative base quantity; the zero
		/// quantity given here is replaced by the material calculation with the absolute planned
		/// amount.
		/// </summary>
		public static ProdOrderRPTreeNode CreateProdOrderRPTreeNodeForByProductFromOperationLine(BxPPSDataObjectSet.ProductionOrdersObjectRow poHeader, BxPPSDataObjectSet.ProductionOrders_LinesObjectRow poPosition, int line, IMRPItemDBCache dcache, List<ProdOrderRPTreeNode> allNodeList)
		{
			ProdOrderRPTreeNode node = new ProdOrderRPTreeNode(poHeader, poPosition, line, allNodeList);
			SResPlan resp = new SResPlanProductionOrderLine();
			decimal quantity;
			quantity = 0;
			resp.Initialize(poPosition.ItemNoSBO, BxPPSDataSet.VVMRPResourceTypeEnum.ProductionOrderWhareHouse, poHeader.AbsoluteEntrySBO, line, quantity, false, poPosition.WarehouseSBO, "", DateTime.MinValue, new BxTime(0, 0), BxPPSDataSet.VVOrderOriginEnum.ManualBalancing);
			// A positive absolute entry switches the origin from manual balancing to project, the
			// same rule used for material lines.
			if (poHeader.AbsoluteEntrySBO > 0)
			{
				resp.OrderOrigin = BxPPSDataSet.VVOrderOriginEnum.Project;
			}
			resp.DocNumber = poHeader.DocumentNumberSBO;


			node.ResPlan = resp;
			node.POPosition = poPosition;
			node.POHeader = poHeader;
			// Set before the calculation so that CalculateQuantityForByProductRPTreeNode actually
			// runs.
			node.ByProductFromProdOrderLine = true;
			CalculateQuantityForByProductRPTreeNode(node, dcache);
			return node;
		}


		/// <summary>
		/// Material, ManualIndependentMaterial and StructureMaterial get a material plan in the
		/// line's warehouse and inventory unit; any other type, in practice Manual, gets no plan.
		/// Throws if the item is not in the cache.
		/// </summary>
		public static ProdOrderRPTreeNode CreateProdOrderRPTreeNodeFromBOMMaterialLine(BxPPSDataSet.VVBOMRowTypeEnum rType, BxPPSDataObjectSet.ProductionOrdersObjectRow poHeader, BxPPSDataObjectSet.ProductionOrders_LinesObjectRow poPosition, int line, IMRPItemDBCache dcache, List<ProdOrderRPTreeNode> allNodeList)
		{

			BxPPSDataObjectSet.ItemsObjectRow itemRow = dcache.GetItemRow(poPosition.ItemNoSBO);
			if (itemRow == null)
				throw new Exception(BxPPSLocalization.L.CannotFindItemForFromProdOrderLineFormat(poPosition.ItemNoSBO));
			string inventoryUom = itemRow.InventoryUOMSBO;
			// Overwritten by CalculateQuantityForMaterialRPTreeNode whenever the line's RowType is
			// one of the three material types.
			decimal quantity = -9999;
			ProdOrderRPTreeNode node = new ProdOrderRPTreeNode(poHeader, poPosition, line, allNodeList);
			switch (rType)
			{
				case BxPPSDataSet.VVBOMRowTypeEnum.Material:
				case BxPPSDataSet.VVBOMRowTypeEnum.ManualIndependentMaterial:
				case BxPPSDataSet.VVBOMRowTypeEnum.StructureMaterial:
					{
						SResPlan resp = new SResPlanProductionOrderLine();
						resp.Initialize(poPosition.ItemNoSBO, BxPPSDataSet.VVMRPResourceTypeEnum.Material, poHeader.AbsoluteEntrySBO, line, quantity, false, poPosition.WarehouseSBO, inventoryUom, DateTime.MinValue, new BxTime(0, 0), BxPPSDataSet.VVOrderOriginEnum.ManualBalancing);
						if (poHeader.AbsoluteEntrySBO > 0)
							resp.OrderOrigin = BxPPSDataSet.VVOrderOriginEnum.Project;
						resp.MainProductCode = poHeader.ItemNoSBO;
						resp.DocNumber = poHeader.DocumentNumberSBO;
						node.ResPlan = resp;
						break;
					}
				default:
					node.ResPlan = null;
					break;
			}

			node.POPosition = poPosition;
			node.POHeader = poHeader;
			// The calculation decides by POPosition.RowType, not by rType.
			CalculateQuantityForMaterialRPTreeNode(node, dcache);

			return node;
		}

		protected static int ProdOrderLinesVisComparer(BxPPSDataObjectSet.ProductionOrders_LinesObjectRow x, BxPPSDataObjectSet.ProductionOrders_LinesObjectRow y)
		{
			return x.VisualOrderSBO.CompareTo(y.VisualOrderSBO);
		}

		/// <summary>
		/// Sorts the caller's list in place by VisualOrderSBO; List.Sort is not stable, so lines
		/// with equal visual order may swap.
		/// </summary>
		public static void SortProductionOrderLinesByVisOrder(List<BxPPSDataObjectSet.ProductionOrders_LinesObjectRow> lines)
		{
			lines.Sort(ProdOrderLinesVisComparer);
		}

		/// <summary>
		/// Returns the entry node: the '-' line met first in the reverse walk, otherwise the last
		/// unreferenced line in visual order, otherwise a dummy node for an order without lines, or
		/// null.
		/// </summary>
		public static ProdOrderRPTreeNode CreateProdOrderRPTree(BxPPSIDICore app, BxPPSSMForDBM sm, BxPPSDataObjectSet.ProductionOrdersObjectRow poHeader, IMRPItemDBCache dcache)
		{
            // Changes the header itself so that the base quantity check in the time calculation
            // passes.
            if (poHeader.BaseQuantity == 0)
                poHeader.BaseQuantity = 1;

			BxPPSDataObjectSet.ItemsObjectRow prodItem = dcache.GetItemRow(poHeader.ItemNoSBO);
			BxLibCore.BxDictionary<string, ProdOrderRPTreeNode> bxIDToOperationNode = new BxLibCore.BxDictionary<string, ProdOrderRPTreeNode>();
			
			List<ProdOrderRPTreeNode> allNodeList = new List<ProdOrderRPTreeNode>();
			List<ProdOrderRPTreeNode> finalOperationNodes = new List<ProdOrderRPTreeNode>();
			List<ProdOrderRPTreeNode> finalByProductNodes = new List<ProdOrderRPTreeNode>();
			ProdOrderRPTreeNode rootNode = null;
			ProdOrderRPTreeNode firstDirectInputOperation = null;
			bool hasOperation = false;
			bool allOperationsAreClosed = true;
            bool isDisassembly = poHeader.ProductionOrderTypeSBO == BxPPSDataSet.VVProductionOrderTypeEnum.Disassembly;
			
            // Sorts the header's own line list, so the new order stays for the caller.
            SortProductionOrderLinesByVisOrder(poHeader.ProductionOrders_Lines);

            List<ProdOrderRPTreeNode> resNodeList = new List<ProdOrderRPTreeNode>();
            // Walks from last to first so each operation is registered before the earlier lines
            // that reference it; i doubles as the 1-based line number.
            for(int i = poHeader.ProductionOrders_Lines.Count ; i > 0 ; i--)
			{
                BxPPSDataObjectSet.ProductionOrders_LinesObjectRow l = poHeader.ProductionOrders_Lines[i - 1];
                
                // Lines whose item type is not Item produce no node.
                if ( l.ItemTypeSBO != BxPPSDataSet.VVBOMItemTypeEnum.Item )
                    continue;
   
				// An unknown row type is written back to the line as Material.
				if (l.RowType == BxPPSDataSet.VVBOMRowTypeEnum.Unknown)
					l.RowType = BxPPSDataSet.VVBOMRowTypeEnum.Material;

				ProdOrderRPTreeNode node = null;
				List<ProdOrderRPTreeNode> byProductToInsertNodeList = null;
				switch (l.RowType)
				{
					case BxPPSDataSet.VVBOMRowTypeEnum.Operation:
						hasOperation = true;
						// One open operation makes the flag false; an order without operation
						// lines keeps it true.
						if (l.ProductionOrdersOperation.State != BxPPSDataSet.VVOperationLineStateEnum.Closed)
							allOperationsAreClosed = false;
						node = new ProdOrderRPTreeNode(poHeader, l, i, allNodeList);
						FillProdOrderRPTreeNodeFromOperationLine(app, sm, node, prodItem, dcache);
						bxIDToOperationNode.Add(l.BxID, node);
						// The first operation of the reverse walk, the last in visual order,
						// becomes the root.
						if (rootNode == null)
							rootNode = node;
						break;
					case BxPPSDataSet.VVBOMRowTypeEnum.Manual:
						node = CreateProdOrderRPTreeNodeFromBOMMaterialLine(BxPPSDataSet.VVBOMRowTypeEnum.Manual, poHeader, l, i, dcache, allNodeList);
						break;
					case BxPPSDataSet.VVBOMRowTypeEnum.StructureMaterial:
						// Sometimes are StructureMaterial rows defined with positive quantity, it is an error, but create production order succeed...
						// Lets update quantity with negative number to prevent yet more sql error on operation planning layer
                        if (isDisassembly)
                            l.BaseQuantitySBO = - Math.Abs(l.BaseQuantitySBO); 
                        // After the disassembly sign flip, a negative base quantity sends the line
                        // to the by-product list instead of the ordinary nodes.
                        if (l.BaseQuantitySBO >= 0)
						{
                            node = CreateProdOrderRPTreeNodeFromBOMMaterialLine(BxPPSDataSet.VVBOMRowTypeEnum.StructureMaterial, poHeader, l, i, dcache, allNodeList);
						}
						else
						{
							ProdOrderRPTreeNode bynode = CreateProdOrderRPTreeNodeForByProductFromOperationLine(poHeader, l, i, dcache, allNodeList);
							if (bynode != null)
								finalByProductNodes.Add(bynode);
						}
						break;
					case BxPPSDataSet.VVBOMRowTypeEnum.Material:
					case BxPPSDataSet.VVBOMRowTypeEnum.ManualIndependentMaterial:
                        // For disassembly every material line becomes a by-product, since its base
                        // quantity is forced negative.
                        if (isDisassembly)
                            l.BaseQuantitySBO = - Math.Abs(l.BaseQuantitySBO);

						if (l.BaseQuantitySBO >= 0)
						{
							node = CreateProdOrderRPTreeNodeFromBOMMaterialLine(BxPPSDataSet.VVBOMRowTypeEnum.Material, poHeader, l, i, dcache, allNodeList);
						
                        }
						else
						{
							ProdOrderRPTreeNode bynode = CreateProdOrderRPTreeNodeForByProductFromOperationLine(poHeader, l, i, dcache, allNodeList);
							if (bynode != null)
								finalByProductNodes.Add(bynode);
						}
						break;
					case BxPPSDataSet.VVBOMRowTypeEnum.Unknown:
						break;
				} /* End of Switch */

				if (node != null)
				{
					if (byProductToInsertNodeList != null)
					{
						foreach (ProdOrderRPTreeNode bpnode in byProductToInsertNodeList)
						{
							node.ByProductNodes.Add(bpnode);
						}
					}

					// Only ordinary nodes enter the shared list; by-products reach the tree only
					// through ByProductNodes.
					allNodeList.Add(node);
					// Empty reference makes an entry candidate; '-' marks direct input, first one
					// in the walk wins; anything else must be the BxID of an operation later in
					// visual order, or the build fails.
					if (BxCoreUtility.IsEmpty(l.OperationReference))
					{
						resNodeList.Add(node);
					}
					else
					{
						if (l.OperationReference == "-")
						{
							if (firstDirectInputOperation == null)
								firstDirectInputOperation = node;
						}
						else
						{
							if (!bxIDToOperationNode.ContainsKey(l.OperationReference))
								throw new Exception(String.Format("Bad operation reference: {0} in ProdOrder {1} (#{2}) {3} Line: {4}", l.OperationReference, poHeader.DocumentNumberSBO, poHeader.AbsoluteEntrySBO, poHeader.ItemNoSBO, i));
							// add node as dependant

							bxIDToOperationNode[l.OperationReference].DependsOnNodes.Add(node);
						}
					}
				}

			} // End of loop over all lines

			// Without a '-' line, the first unreferenced node of the reverse walk becomes the
			// entry.
			if (firstDirectInputOperation == null)
			{
				if (resNodeList.Count > 0)
				{
					firstDirectInputOperation = resNodeList[0];
				}
				else
				{
                    // An order with no entry is rejected only when its document number is above 0
                    // and at least one operation is open.
                    if ( poHeader.DocumentNumberSBO > 0 && !allOperationsAreClosed )
                        throw new Exception(BxPPSLocalization.L.ProdOrdersWithNoPositiveMaterialAndNoOperationNotSupportedYet);
					
				}
			}

            // Disassembly rewires the operation chain; otherwise the root operation is marked as
            // the end and by-products hang on the entry node.
            if (isDisassembly)
			{
				ModifyRPNodesForDisassembly(firstDirectInputOperation, finalByProductNodes, bxIDToOperationNode);
			}
			else
			{
				if (rootNode != null)
					rootNode.IsLastOperation = true;
				if (finalByProductNodes.Count > 0) firstDirectInputOperation.ByProductNodes.AddRange(finalByProductNodes);
			}
			// An order with no lines at all gets a dummy node with a null line.
			if (firstDirectInputOperation == null && poHeader.ProductionOrders_Lines.Count == 0)
			{
				ProdOrderRPTreeNode opNode = new ProdOrderRPTreeNode(poHeader, null, 0, allNodeList);
				allNodeList.Add(opNode);
				firstDirectInputOperation = opNode;
			}
            // Gives every ordinary node the list in reversed order; for disassembly the shared
            // list was already reversed in place, so this copy ends in reverse visual order.
            List<ProdOrderRPTreeNode> allNodeListFwd = new List<ProdOrderRPTreeNode>();
			allNodeListFwd.AddRange(allNodeList);
			allNodeListFwd.Reverse();
			foreach (ProdOrderRPTreeNode n in allNodeListFwd)
				n.AllNodesInPOFwd = allNodeListFwd;
			if (firstDirectInputOperation != null)
			{
				// The order-wide flags are recorded only on the returned node.
				firstDirectInputOperation.hasOperation = hasOperation;
				firstDirectInputOperation.allOperationsAreClosed = allOperationsAreClosed;
			}
			return firstDirectInputOperation;
		}

		/// <summary>
		/// rootNode must be non-null, since every step works on its shared node list.
		/// </summary>
		protected static void ModifyRPNodesForDisassembly(ProdOrderRPTreeNode rootNode, List<ProdOrderRPTreeNode> finalByProductNodes, BxLibCore.BxDictionary<string, ProdOrderRPTreeNode> bxIDToOperationNode)
		{
			// Reverses the shared list in place, so from here on every node's AllNodesInPOReverse
			// runs in visual order.
			rootNode.AllNodesInPOReverse.Reverse();
			foreach (ProdOrderRPTreeNode node in rootNode.AllNodesInPOReverse)
			{
				if (node.DependsOnNodes != null)
				{
					List<ProdOrderRPTreeNode> inputToChangeList = new List<ProdOrderRPTreeNode>();
					// Collects first and removes afterwards because a List cannot be changed while
					// it is enumerated.
					foreach (ProdOrderRPTreeNode inputNode in node.DependsOnNodes)
						if (inputNode.IsOperation)
							inputToChangeList.Add(inputNode);
					foreach (ProdOrderRPTreeNode inputNode in inputToChangeList)
						node.DependsOnNodes.Remove(inputNode);
				}
			}

			ProdOrderRPTreeNode prevOpNode = null;
			// Rebuilds one chain in visual order: with operations A, B, C, A depends on B and B on
			// C, and A is marked as the last operation.
			foreach (ProdOrderRPTreeNode node in rootNode.AllNodesInPOReverse)
			{
				if (node.POPosition != null && node.IsOperation)
				{
					if (prevOpNode != null)
						prevOpNode.DependsOnNodes.Add(node);
					if (prevOpNode == null)
						node.IsLastOperation = true;
					prevOpNode = node;
				}
			}
			rootNode = rootNode.AllNodesInPOReverse[rootNode.AllNodesInPOReverse.Count - 1];
			// By-products attach to the first node in visual order, whatever its type.
			if (finalByProductNodes.Count > 0) rootNode.AllNodesInPOReverse[0].ByProductNodes.AddRange(finalByProductNodes);
		}
	}
}
