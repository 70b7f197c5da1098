/*
 * Builds, checks and repairs production orders for an SAP Business One database (WOR1 lines, OWOR
 * headers, DI API objects). CreateProductionOrder and the two Initialize methods turn a bill of
 * materials or an operation item into order lines, and number them from sequence blocks through
 * string cursors passed by ref. The linkers give every line the BxID of the nearest operation
 * after it ("-" when there is none); the milestone and outsourcing methods work on those links.
 * The Validate_ methods read and write order rows only through ProdOrderValidateWrapperBase, with
 * rows numbered from 1. An MD5 checksum of the header and operation fields lets
 * DoAllocationForDocEntry skip an MRP run when nothing that affects allocation has changed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using BxLib;
using BxLibCore;
using BxDALforSBODIAPI;
using BxDALforADONET;
using BxDALInterfaces;
using BxDALforSBODIAPI.DatabaseStructure;
using BxPPSDataSets;
using BxPPSUtil;
using BxPPSLibrary;
using BxPPSBOImplementations;
using BxPPSLocalization;
using BxPPSBLLModules;
using BxPPSDALModules;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPS_BLL;
using BxPPS_DAL;
using ValmeTor.BusinessServiceFramework.Capacity;
using ValmeTor.BusinessServiceFramework.PinboardState;
using static BxPPSDataSets.BxPPSDataSet;
using static BxPPSDataSets.DataObjects.BxPPSDataObjectSet;

namespace ValmeTor.BusinessServiceFramework
{
	/// <summary>
	/// This class is the facade to all job shop business procedures 
	/// </summary>
	public class BxPPSBSProductionOrder : BxPPSService
	{
		/// <summary>
		/// Returned through the ServiceName override.
		/// </summary>
		public const string SERVICE_NAME = "ProdOrdr";
		/// <summary>
		/// Signature of the BxID source that CreateProductionOrder calls once for the order header
		/// and once for each line it creates.
		/// </summary>
		public delegate string GetSequenceNumberDelegate();
		
		/// <summary>
		/// Operation reference of a line with no operation after it in its order. The linkers start
		/// each order's bottom-up walk with this value, and ValidateOperationMaterialsChain expects
		/// it on the lines below the last operation.
		/// </summary>
		public const string OPREF_NoOpRef = "-";
		
		public BxPPSBSProductionOrder(BxPPSIDICore app) : base(app)
		{
		}
		
        public override string ServiceName
        {
            get
            {
                return SERVICE_NAME;
            }
        }

		/// <summary>
		/// Draws one number from ServiceManager's sequence. GetNextSequence draws from the BLL
		/// sequence service instead, and DuplicateProdOrderLineOperation uses both.
		/// </summary>
		public string GetNextSeqNumber()
		{
			return ServiceManager.GetNextSequence();
		}
        
        /// <summary>
        /// Reserves blockSize numbers in one call and returns the first and the last.
        /// CreateProductionOrder and FixupSBOCreatedProdOrderNew then step a string cursor through
        /// the block with IncrementSequence instead of calling once per number.
        /// </summary>
        public void GetSequenceBlock(int blockSize, out string firstUsableNumber, out string lastUsableNumber)
        {
            ServiceManager.GetSequenceBlock(blockSize, out firstUsableNumber, out lastUsableNumber);
        }
        
        /// <summary>
        /// With performCorrections false, nothing is queried or changed. With it true, three
        /// repairs run directly against the database in this order: material and item lines get the
        /// BOM material icon, operation lines get the operation icon, and operation records whose
        /// U_DocEntry has no OWOR header are pointed back at their order.
        /// </summary>
        public virtual string ValidateProductionOrdersConsistency(bool performCorrections)
        {
        	string errorReport = null;
        	if(performCorrections)
        	{
                // We try to fix up Operations and Materials RowType that are not correct
			    String strQuery;
        		strQuery = "update " +  
        			BxLibCore.BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines) + 
        			" set " + 
        			BxCoreUtility.ClauseEQForUpdate(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.RowImageColumn, ServiceManager.OpenBxPPSBSBOM().PICPATH_MaterialIcon) + 
        			" where " + BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn, (int) BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.RawMaterial) +
                    " or " + BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn, (int) BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Item);
			    // Each update runs as a recordset that is closed at once; no rows are read from
			    // it.
			    new BxSQLRecordset(App, strQuery).Close();
			    
			    strQuery = "update " +  
        			BxLibCore.BxCoreUtility.DBTableName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines) + 
        			" set " + 
        			BxCoreUtility.ClauseEQForUpdate(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.RowImageColumn, ServiceManager.OpenBxPPSBSBOM().PICPATH_OperationIcon) + 
        			" where " + BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn, (int) BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation);
			    new BxSQLRecordset(App, strQuery).Close();
			    
                // We try to fix up ProdOrderOperation rows with broken doc entries
			    strQuery = "SELECT Code FROM [@BXPPSPRODORDEROPER] OP WHERE not exists (select 1 from OWOR where OP.U_DocEntry = OWOR.DocEntry)";
			    BxSQLRecordset rs = new BxSQLRecordset(App, strQuery);
			    if(!rs.EoF)
			    {
			    	App.DebugWriteLine("ProdOrderOperation rows found with broken DocEntry values.");
                    // The right DocEntry is taken from the WOR1 line whose BxID column equals the
                    // operation's Code. This works because an operation record gets its Code from
                    // its line's BxID, as the Initialize methods set it. The same not-exists
                    // filter limits the update to orphaned records.
                    var strUpdate = "UPDATE [@BXPPSPRODORDEROPER] SET U_DocEntry = (select DocEntry from WOR1 where WOR1." + BxLibCore.BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ProductionOrders_Lines.BxIDColumn) + " = [@BXPPSPRODORDEROPER].Code) WHERE not exists (select 1 from OWOR where [@BXPPSPRODORDEROPER].U_DocEntry = OWOR.DocEntry)";
                    new BxSQLRecordset(App, strUpdate).Close();
			    }
			    rs.Close();
        	}
        	return errorReport;
        }
        
        //this method simply initialize so basically it doesnt make new ids, this is done elsewhere
        public ProductionOrderOperationObjectRow DuplicateProdOrderLineOperation(ProductionOrderOperationObjectRow origOperation)
        {
        	// Copies every property through a scratch typed DataRow. The copy then gets a fresh
        	// Code and Name and new child collections, so it shares no child objects with
        	// origOperation. Progress quantities start at zero. The result is returned unsaved.
        	var newOperation = new ProductionOrderOperationObjectRow();
			var tmpRow = BxPPSDataSet.Me.NewProductionOrderOperationDataTable().NewProductionOrderOperationRow();
			origOperation.SaveToDataRowWithAllProperties(tmpRow);
			newOperation.LoadFromDataRowWithAllProperties(tmpRow);
			tmpRow.Delete();
			tmpRow = null;
			
			// Completed and rejected counts are not carried over, so the duplicate starts with no
			// work reported.
			newOperation.CompletedQuantity = newOperation.RejectedQuantity = 0.0m;
			
			newOperation.ResourceRequirements = new ProductionOrderOperationResourceRequirementsObjectList();
			newOperation.Suppliers = new ProductionOrderOperationSuppliersObjectList();
			newOperation.Parameters = BxPPSDataSet.Me.NewProductionOrderOperationParametersDataTable();
			// The new Code must be set before the loops below, because they stamp it on every
			// child as ProductionOrderOperationID.
			newOperation.Name = newOperation.Code = GetNextSeqNumber();

			if(origOperation.ResourceRequirements != null) {
				foreach(ProductionOrderOperationResourceRequirementsObjectRow requirement in origOperation.ResourceRequirements)
				{
					var newItem = new ProductionOrderOperationResourceRequirementsObjectRow();
					var tmpReqRow = BxPPSDataSet.Me.NewProductionOrderOperationResourceRequirementsDataTable().NewProductionOrderOperationResourceRequirementsRow();
					requirement.SaveToDataRowWithAllProperties(tmpReqRow);
					newItem.LoadFromDataRowWithAllProperties(tmpReqRow);
					tmpReqRow.Delete();
					tmpReqRow = null;
					newOperation.ResourceRequirements.Add(newItem);
					// Each copied requirement gets its own number and is re-parented to the
					// duplicate; without this it would keep pointing at origOperation's Code.
					newItem.Name = newItem.Code = GetNextSeqNumber();
					newItem.ProductionOrderOperationID = newOperation.Code;
				}
			}
			if(origOperation.Suppliers != null) {
				foreach(ProductionOrderOperationSuppliersObjectRow requirement in origOperation.Suppliers)
				{
					// Suppliers are copied with the base BxDataObjectRow SaveToDataRow and
					// LoadFromDataRow pair, not the WithAllProperties variants used for the
					// operation and its requirements.
					var newItem = new ProductionOrderOperationSuppliersObjectRow();
					var tmpSupplierRow = BxPPSDataSet.Me.NewProductionOrderOperationSuppliersDataTable().NewProductionOrderOperationSuppliersRow();
					((BxDataObjectRow<ProductionOrderOperationSuppliersRow>) requirement).SaveToDataRow(tmpSupplierRow);
					((BxDataObjectRow<ProductionOrderOperationSuppliersRow>) newItem).LoadFromDataRow(tmpSupplierRow);
					tmpSupplierRow.Delete();
					tmpSupplierRow = null;
					newOperation.Suppliers.Add(newItem);
					newItem.Name = newItem.Code = GetNextSeqNumber();
					newItem.ProductionOrderOperationID = newOperation.Code;
				}	
			}
			if(origOperation.Parameters != null) {
				foreach(ProductionOrderOperationParametersRow param in origOperation.Parameters)
				{
					var newParam = newOperation.Parameters.NewProductionOrderOperationParametersRow();
					BxCoreUtility.CloneRowTyped<ProductionOrderOperationParametersRow>(param, newParam);
					// Parameter codes come from GetNextSequence, the BLL sequence service, while
					// requirements and suppliers use GetNextSeqNumber.
					newParam.Name = newParam.Code = GetNextSequence();
					newParam.ProductionOrderOperationID = newOperation.Code;
					newOperation.Parameters.AddProductionOrderOperationParametersRow(newParam);
				}
			}
			
			// Runs after all copying, so booked, complete and rejected values carried over by the
			// property copy are cleared last.
			newOperation.EmptyBookedAndCompleteAndRejectedQuantities();

            return newOperation;
        }

		/// <summary>
		/// Draws one number from the sequence service of the BLL module manager for the current
		/// connection parameters.
		/// </summary>
		public string GetNextSequence()
		{
			return BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetSequenceService().GetNextNumber();
		}
        
        /// <summary>
        /// Walks WOR1 line by line and sets each line's operation reference to the BxID of the
        /// nearest operation after it. It also replaces missing or non-numeric line BxIDs. With
        /// performCorrections false, the reference updates are only logged, and new BxIDs are used
        /// for linking but not stored.
        /// </summary>
        public virtual bool FixProdOrderMaterialsAndOperationsChain(BxApplication App, bool performCorrections, int docEntryFilter)
        {
            // This probe decides whether anything runs: the full pass starts only when some WOR1
            // line has no operation reference at all. If every line has one, stale references are
            // not checked.
            string strQuery = "select 1 from WOR1 where " + BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn) + " is null";
			BxSQLRecordset rs = new BxSQLRecordset(App, strQuery);
            try {
            if (!rs.EoF) {
                try {
                    App.StartProgressBar(BxPPSLocalization.L.LinkingProductionOrderMaterialsToOperations, 100);
                    
	            	BxPPSBSProductionOrder FProdOrder = ServiceManager.OpenBxPPSBSProductionOrder();
	            	// A filter of -1 means all production orders; any other value limits the pass
	            	// to that DocEntry.
	            	string DocEntryFilter = docEntryFilter == -1 ? "" : " where DocEntry = " + docEntryFilter;
                    // Sorting by DocEntry and then by visual order descending walks each order
                    // from its last line upward. So at every line LastOperObjEntry holds the BxID
                    // of the nearest operation below it.
                    strQuery = "select * from WOR1 " + DocEntryFilter + " order by DocEntry,VisOrder desc";
                    rs.DoQuery(strQuery);
                    // Reset together with LastOperObjEntry whenever DocEntry changes, so one
                    // order's operations never leak into the next order.
                    int LastDocEntry = -1;
                    string LastOperObjEntry = OPREF_NoOpRef;

                    while (!rs.EoF) {
                    	App.IncrementProgressBar();
                        int DocEntry = rs.GetFieldInt("DocEntry");
                        int VisOrder = rs.GetFieldInt("LineNum");
                        string BxPPS_ObjEntry = rs.GetFieldString(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.BxIDColumn));
                        int RowType = rs.GetFieldInt(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn));
                        string BxPPS_OperRef = rs.GetFieldString(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn));
                        // A missing or non-numeric BxID is replaced by a fresh sequence number.
                        // The new value is used for linking in this pass either way, but it is
                        // written to WOR1 only when performCorrections is true.
                        if (BxCoreUtility.IsEmpty(BxPPS_ObjEntry) || !BxCoreUtility.IntParseable(BxPPS_ObjEntry)) {
                            App.DebugWriteLine("WARNING:ObjEntry (" + BxPPS_ObjEntry + ") is empty or not numeric for Line " + VisOrder + " of ProdOrder " + DocEntry);
                            BxPPS_ObjEntry = FProdOrder.GetNextSeqNumber();
							string strUpdate = "update WOR1 set " + BxCoreUtility.ClauseEQForUpdate(BxPPSDataSet.Me.ProductionOrders_Lines.BxIDColumn, BxPPS_ObjEntry) + " where DocEntry = " + DocEntry + " and LineNum = " + VisOrder;
							if (performCorrections) 
								new BxSQLRecordset(App, strUpdate).Close();
                        }

                        if (DocEntry != LastDocEntry) {
                            LastDocEntry = DocEntry;
                            LastOperObjEntry = OPREF_NoOpRef;
                        }

                        if (RowType == (int) BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation) {
                            if (BxCoreUtility.IsEmpty(BxPPS_ObjEntry)) {
                                if (!(RowType == (int) BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation)) {
                                    App.DebugWriteLine("WARNING:RowType is not set to line having an ObjEntry code for Line " + VisOrder + " of ProdOrder " + DocEntry);
                                } else {
                                    App.DebugWriteLine("WARNING:ObjEntry is not set to a line marked with RowType Operation Row for Line " + VisOrder + " of ProdOrder " + DocEntry);
                                }

                                string ItemCode = rs.GetFieldString("ItemCode");        // from SQL query
                                ItemsRow itemdata;
                                using (var lookupTx = new BxADONETTransaction(App.DBConnectionParams, true))
                                    itemdata = BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetMasterDataDALModule().ItemsGetByKey(lookupTx, ItemCode, false);

                                if(itemdata == null)
                                    throw new Exception(BxPPSLocalization.L.CannotFindItemForItemCodeFormat(ItemCode));

                                if (itemdata.ItemRole != VVItemRoleEnum.ManufacturingOperation)
                                    throw new Exception(BxPPSLocalization.L.ItemIsNotOperationForLineOfProdOrderFormat(ItemCode, VisOrder, DocEntry));
                            }
                        }

                        if (BxPPS_OperRef != LastOperObjEntry) {
                            if (!BxCoreUtility.IsEmpty(BxPPS_OperRef)) {
                                App.DebugWriteLine("OpRef is different Current OpRef is '" + BxPPS_OperRef + "', New OpRef is '" + LastOperObjEntry + "' for Line " + VisOrder + " of ProdOrder " + DocEntry);
                            }
                            string strUpdate = "update WOR1 set " + BxCoreUtility.ClauseEQForUpdate(BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn, LastOperObjEntry) + " where DocEntry = " + DocEntry + " and LineNum = " + VisOrder;
                            if (performCorrections) {
                                new BxSQLRecordset(App, strUpdate).Close();
                            } else {
                                App.DebugWriteLine(strUpdate);
                            }
                        }

                        // Each line compares its reference with this value; the Operation row
                        // itself was compared with the previous operation before this update.
                        if (RowType == (int) BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation) {
                            LastOperObjEntry = BxPPS_ObjEntry;
                        }

                        rs.MoveNext();
                    }
                } finally {
                    // The progress bar is stopped even when a lookup inside the loop throws.
                    App.StopProgressBar();
                }
            }
            } finally {
            // rs serves both the probe and the full scan, so closing it here covers both.
            rs.Close();
            }
            
            // Returns true whenever it returns; failures leave as exceptions.
            return true;
           
        }

		/// <summary>
		/// Builds an unsaved Planned, Standard order of BoM origin from bomTree and rejects a
		/// planned quantity that is not positive. It reserves one sequence block for operation
		/// children, creates one line per tree line through InitializeProdOrderLineFromBoMLine, and
		/// finally links the lines to their operations. The header and line BxIDs come from
		/// getNextSequenceFunction, not from the block.
		/// </summary>
		public ProductionOrdersObjectRow CreateProductionOrder(ProductTreesObjectRow bomTree, ItemsObjectRow bomItem, decimal plannedQuantity, BxPPSBSProductionOrder.GetSequenceNumberDelegate getNextSequenceFunction)
		{
			if (plannedQuantity <= 0.0m)
				throw new Exception("PlannedQuantity = 0, ItemCode=" + bomTree.TreeCodeSBO);

            var prodOrder = new ProductionOrdersObjectRow();
			// Marks the due and begin dates for recalculation; this method sets no dates.
			prodOrder.IsDueAndBeginDatesInvalidated = true;
			prodOrder.MilestoneType = VVMilestoneTypeEnum.None;
            prodOrder.ProductionOrderOriginSBO = VVProductionOrderOriginEnum.BoM;
            prodOrder.ProductionOrderStatusSBO = VVProductionOrderStatusEnum.Planned;
			prodOrder.ItemNoSBO = bomTree.TreeCodeSBO;
			prodOrder.BaseQuantity = bomTree.QuantitySBO;
			prodOrder.PlannedQuantitySBO = plannedQuantity;
			prodOrder.BxID = getNextSequenceFunction.Invoke();
			prodOrder.ProductionOrderTypeSBO = VVProductionOrderTypeEnum.Standard;
			prodOrder.ProductionOrders_Lines = new System.Collections.Generic.List<ProductionOrders_LinesObjectRow>();
			prodOrder.DocumentNumberSBO = 0;
			prodOrder.AllocationState = VVProductionOrderAllocationStateEnum.NotAllocated;
			
			// Block size is twice the requirement count plus the supplier count over all operation
			// lines. Example: one operation with 3 requirements and 1 supplier and another with 2
			// requirements give 2*3 + 2*2 + 1 = 11 numbers.
			int maxOperations = 0;
			foreach(var bomProdTreeLine in bomTree.ProductTrees_Lines)
			{
				if(bomProdTreeLine.RowType != VVBOMRowTypeEnum.Operation)
					continue;
	
				if(bomProdTreeLine.Operation == null)
					continue;
	
				if(bomProdTreeLine.Operation.ResourceRequirements != null)
					maxOperations += 2*(bomProdTreeLine.Operation.ResourceRequirements.Count);   //we give 2x for wiggle room
			}
	
			foreach(var bomProdTreeLine in bomTree.ProductTrees_Lines)
			{
				if(bomProdTreeLine.RowType != VVBOMRowTypeEnum.Operation)
					continue;
	
				if(bomProdTreeLine.Operation == null)
					continue;
	
				if(bomProdTreeLine.Operation.Suppliers != null)
					maxOperations += (bomProdTreeLine.Operation.Suppliers.Count);
			}
	
			string maxSeqNumber;
			string firstSeqNumberForResourceRequirements;
			// firstSeqNumberForResourceRequirements becomes the cursor that
			// InitializeProdOrderLineFromBoMLine advances by ref for every requirement and
			// supplier, across all lines. maxSeqNumber is the last number of the block.
			GetSequenceBlock(maxOperations, out firstSeqNumberForResourceRequirements, out maxSeqNumber);
	
			foreach(var bomProdTreeLine in bomTree.ProductTrees_Lines)
			{
                var prodOrderLine = new ProductionOrders_LinesObjectRow();
	
				// Fresh for each line and passed as reqSeqStart together with a maximum built from
				// -1. When SequenceToLong turns that maximum back into a number not above zero,
				// the initializer skips its reqSeqMax branches. The line then keeps the BxID
				// assigned next, and its children draw from the block.
				string dummyObjEntry = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).LongToSequence(-10000);
				prodOrderLine.BxID = getNextSequenceFunction.Invoke();
	
				InitializeProdOrderLineFromBoMLine(bomProdTreeLine, ref prodOrderLine, prodOrder, bomTree.TreeCodeSBO, 
					bomTree, bomItem, BxPPS_BLLModulesManager.Get(App.DBConnectionParams).LongToSequence(-1), ref dummyObjEntry, BxPPS_BLLModulesManager.Get(App.DBConnectionParams).LongToSequence(-1), false, false, ref firstSeqNumberForResourceRequirements);
	
				// The initializer only relabels Item rows as RawMaterial and returns from cost
				// items before setting any quantity, so both get the per-unit ratio here. Example:
				// planned 50 with base 10 gives 5.
				if (prodOrderLine.RowType == VVBOMRowTypeEnum.RawMaterial ||  prodOrderLine.RowType == VVBOMRowTypeEnum.CostItemSBO)
				{
					prodOrderLine.PlannedQuantitySBO = prodOrder.PlannedQuantitySBO / prodOrder.BaseQuantity;
				}
				else if (prodOrderLine.RowType == VVBOMRowTypeEnum.Operation)
				{
					// The initializer already turns a TimeBase of 0 into 1. This check catches any
					// zero that still gets through and applies the same default.
					if(prodOrderLine.ProductionOrdersOperation.TimeBase == 0.0m)
					{
						App.DebugWriteLine("This shouldn't be 0 here! please debug the cause!");
						prodOrderLine.ProductionOrdersOperation.TimeBase = 1.0m;
					}
				}
	
				prodOrder.ProductionOrders_Lines.Add(prodOrderLine);
			}
			
			// Guards the reserved block. Once the cursor has gone past the value IncrementSequence
			// yields for maxSeqNumber, more numbers were drawn than GetSequenceBlock reserved, and
			// the order is rejected. maxSeqNumber is advanced by ref here and is not read
			// afterwards.
			if(BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(firstSeqNumberForResourceRequirements) > BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref maxSeqNumber))) {
				throw new Exception("Sequence is too large");
			}
			
			// Runs only after every line exists, because each line points at an operation that
			// comes after it.
			LinkProdOrderMaterialsToOperationsForProdOrderNew(prodOrder);
	
			return prodOrder;
		}
	
		/// <summary>
		/// Turns an operation item directly into an Operation line, with no BoM involved. Times
		/// come from the item's manufacturing-operation master record and requirements from its
		/// OperationResourceRequirements. For numbering, allocSeqs true keeps objEntry when it is
		/// not negative. Otherwise, with a positive reqSeqMax, reqSeqStart is advanced by ref and
		/// used. Example: start 100 and max 105 hand out 101 to 105 across the line and its
		/// requirements; the next draw throws.
		/// </summary>
		public void InitializeProdOrderLineFromOperationItemNew(ItemsRow item, ref ProductionOrders_LinesObjectRow prodOrderLine, ProductionOrdersObjectRow poHeader, string mainProductCode, string objEntry, ref string reqSeqStart, string reqSeqMax, bool allocSeqs, bool needtoFillRequestDescriptions)
		{
			ManufacturingOperationRow manufacturingOperationData = App.BLLModulesManager.GetMasterDataBLLModule().ManufacturingOperationGetByItemCode(App.DBConnectionParams, item.ItemCodeSBO, true);
			prodOrderLine.WarehouseSBO = item.DefaultWarehouseSBO;
            prodOrderLine.ItemTypeSBO = VVBOMItemTypeEnum.Labour;
            prodOrderLine.RowType = VVBOMRowTypeEnum.Operation;
            prodOrderLine.ItemNoSBO = item.ItemCodeSBO;
            prodOrderLine.RowImage = App.BLLModulesManager.GetBLLModule().OperationIconPath;
            prodOrderLine.MilestoneGroup = "";
			prodOrderLine.MilestoneType = VVMilestoneTypeEnum.None;
			prodOrderLine.BaseQuantitySBO = 1.0m;
			
			if(allocSeqs) {
				//half pinned operations use pre-filled numbers at BxID_PinnedSourceOperationID (preallocated)
				if(BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(objEntry) >= 0) 
                    prodOrderLine.BxID = objEntry;
			} else {
				// The limit is checked before the increment, so the maximum itself is still handed
				// out. At start 104 with max 105, the line gets 105 and the next draw throws.
				if (BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqMax) > 0) {
					if (!(BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqMax) > BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqStart))) {
						throw new Exception(BxPPSLocalization.L.SequenceMaximumIsReachedForSequenceStartFormat(reqSeqMax, reqSeqStart));				
					}
					BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref reqSeqStart);
					prodOrderLine.BxID = reqSeqStart.ToString();
				}
			}
            prodOrderLine.ProductionOrdersOperation = new ProductionOrderOperationObjectRow();
            // Copies whatever BxID the line holds at this point, so the numbering above must run
            // first.
            prodOrderLine.ProductionOrdersOperation.Name = prodOrderLine.ProductionOrdersOperation.Code = prodOrderLine.BxID;

			// Manufacturing Operation Data
			if(poHeader != null)
			{
				// Without a Business One entry or document number, the operation gets the NULL_Int
				// marker for that value.
				if (BxCoreUtility.IsEmpty(poHeader.AbsoluteEntrySBO) == false) 
					prodOrderLine.ProductionOrdersOperation.ProductionOrderDocEntry = poHeader.AbsoluteEntrySBO;
				else
					prodOrderLine.ProductionOrdersOperation.ProductionOrderDocEntry = BxCoreUtility.NULL_Int;
				if (BxCoreUtility.IsEmpty(poHeader.DocumentNumberSBO) == false) 
					prodOrderLine.ProductionOrdersOperation.ProductionOrderDocNum = poHeader.DocumentNumberSBO;
				else
					prodOrderLine.ProductionOrdersOperation.ProductionOrderDocNum = BxCoreUtility.NULL_Int;
				prodOrderLine.ProductionOrdersOperation.PlannedQuantity = poHeader.PlannedQuantitySBO;

			}
			prodOrderLine.ProductionOrdersOperation.OperationTimeUoM = manufacturingOperationData.OperationTimeUoM;
			prodOrderLine.ProductionOrdersOperation.SetupTimeInSeconds = manufacturingOperationData.SetupTimeInSeconds;
            prodOrderLine.ProductionOrdersOperation.SafetyTimeInSeconds = manufacturingOperationData.SafetyTimeInSeconds;
            prodOrderLine.ProductionOrdersOperation.TeardownTimeInSeconds = manufacturingOperationData.TeardownTimeInSeconds;
            prodOrderLine.ProductionOrdersOperation.BeforeTimeInSeconds = manufacturingOperationData.BeforeTimeInSeconds;
            prodOrderLine.ProductionOrdersOperation.AfterTimeInSeconds = manufacturingOperationData.AfterTimeInSeconds;
			prodOrderLine.ProductionOrdersOperation.IsParallelOperation = manufacturingOperationData.IsParallelOperation;
            prodOrderLine.ProductionOrdersOperation.MaxParallelOperations = manufacturingOperationData.MaxParallelOperations;
			prodOrderLine.ProductionOrdersOperation.OperationBreak = manufacturingOperationData.OperationBreak;
			prodOrderLine.ProductionOrdersOperation.AllocationWindow = manufacturingOperationData.AllocationWindow;
			prodOrderLine.ProductionOrdersOperation.AllocationWindowUoM = manufacturingOperationData.AllocationWindowUoM;
			prodOrderLine.ProductionOrdersOperation.MinJobQuantity = manufacturingOperationData.MinJobQuantity;
			// A master TimeBase of 0 becomes 1, so the operation never carries a TimeBase of 0.
			prodOrderLine.ProductionOrdersOperation.TimeBase = manufacturingOperationData.TimeBase == 0 ? 1.0m : manufacturingOperationData.TimeBase;
            prodOrderLine.ProductionOrdersOperation.TimeUoMTrans = manufacturingOperationData.OperationTimeUoM;
			prodOrderLine.ProductionOrdersOperation.MainProductCode = mainProductCode;
			prodOrderLine.ProductionOrdersOperation.OperationCode = item.ItemCodeSBO;
			prodOrderLine.ProductionOrdersOperation.OperationName = item.ItemNameSBO;
			prodOrderLine.ProductionOrdersOperation.JobTimeInSeconds = manufacturingOperationData.JobTimeInSeconds;
            prodOrderLine.ProductionOrdersOperation.OperationDescription = item.User_TextSBO;
			prodOrderLine.ProductionOrdersOperation.PictureName = item.PictureSBO;
			prodOrderLine.ProductionOrdersOperation.InHouseQuantity = 1.0m;
            prodOrderLine.ProductionOrdersOperation.InHouseRatio = 1.0m;
            prodOrderLine.ProductionOrdersOperation.IsOutsourced = false;
            // A null lead time on the item is stored as 0.
            prodOrderLine.ProductionOrdersOperation.OutsourcingLeadTime = BxCoreUtility.IsNullInt(item.LeadTimeSBO) ? 0 : item.LeadTimeSBO;
            prodOrderLine.ProductionOrdersOperation.ResourceRequirements = new ProductionOrderOperationResourceRequirementsObjectList();
            
            // Requirements are selected by operation code, so every requirement defined on the
            // master operation is copied.
            string strQuery = BxCoreUtility.ClauseEQ(BxPPSDataSet.Me.OperationResourceRequirements.OperationCodeColumn, item.ItemCodeSBO);
            var resourceRequirementsArray = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule().OperationResourceRequirementsQuery(App.DBConnectionParams, strQuery, null);
            foreach (OperationResourceRequirementsRow tmpReqRow in resourceRequirementsArray)
            {
				var req = new ProductionOrderOperationResourceRequirementsObjectRow();
				// With allocSeqs, each requirement gets one number from ServiceManager. Otherwise
				// it draws from the same reqSeqStart range as the line, under the same maximum
				// check.
				if(allocSeqs) {
					//half pinned operations use pre-filled (preallocated) numbers at BxID_PinnedSourceOperationID 
					req.Name = req.Code = GetNextSeqNumber();
				} else {
					if (BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqMax) > 0) {
						if (!(BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqMax) > BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqStart))) {
							throw new Exception(BxPPSLocalization.L.SequenceMaximumIsReachedForSequenceStartFormat(reqSeqMax, reqSeqStart));				
						}
						BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref reqSeqStart);
						req.Code = reqSeqStart.ToString();
					}
				}
				req.ProductionOrderOperationID = prodOrderLine.ProductionOrdersOperation.Code;
				req.OperationCode = tmpReqRow.OperationCode;
				req.ResourceType = tmpReqRow.ResourceType;
				req.Feature = tmpReqRow.Feature;
				req.FeatureNameTrans = tmpReqRow.FeatureNameTrans;
				req.SetupTimeInheritType = tmpReqRow.SetupTimeInheritType;
				req.SetupTimeSnap = tmpReqRow.SetupTimeSnap;
				req.SetupTimeOffset = tmpReqRow.SetupTimeOffset;
				req.SetupTimeValue  = tmpReqRow.SetupTimeValue;
				req.JobTimeInheritType = tmpReqRow.JobTimeInheritType;
				req.JobTimeSnap = tmpReqRow.JobTimeSnap;
				req.JobTimeOffset = tmpReqRow.JobTimeOffset;
				req.JobTimeValue = tmpReqRow.JobTimeValue;
				req.TeardownTimeInheritType = tmpReqRow.TeardownTimeInheritType;
				req.TeardownTimeSnap = tmpReqRow.TeardownTimeSnap;
				req.TeardownTimeOffset = tmpReqRow.TeardownTimeOffset;
				req.TeardownTimeValue = tmpReqRow.TeardownTimeValue;
				req.PreferredWorkCenter = tmpReqRow.PreferredWorkCenter;
				req.PreferredResourceNameTrans = tmpReqRow.PreferredResourceNameTrans;
				// Order links are copied from the operation after it was filled, so every
				// requirement matches what its operation holds.
				req.ProductionOrderDocEntry = prodOrderLine.ProductionOrdersOperation.ProductionOrderDocEntry;
				req.ProductionOrderDocLine = prodOrderLine.ProductionOrdersOperation.ProductionOrderDocLineTrans;
				req.ProductionOrderDocNum = prodOrderLine.ProductionOrdersOperation.ProductionOrderDocNum;
				req.IsMandatoryResource = tmpReqRow.IsMandatoryResource;
				
				req.SetupConstraintValue = tmpReqRow.SetupConstraintValue;
				req.JobConstraintValue = tmpReqRow.JobConstraintValue;
				req.TeardownConstraintValue = tmpReqRow.TeardownConstraintValue;
				req.TimeUoMTrans = tmpReqRow.TimeUoMTrans;
				req.ConstraintUoMTrans = tmpReqRow.ConstraintUoMTrans;
				req.Amount = tmpReqRow.Amount;
				req.IsNeededForSetup = tmpReqRow.IsNeededForSetup;
				req.IsNeededForJob = tmpReqRow.IsNeededForJob;
				req.IsNeededForTeardown = tmpReqRow.IsNeededForTeardown;
				prodOrderLine.ProductionOrdersOperation.ResourceRequirements.Add(req);
            }
		
		}
		
                
		/// <summary>
		/// Fills one order line from a BoM line, choosing what to do by row type. A header with a
		/// base or planned quantity that is not positive is rejected, and an unknown row type
		/// throws. Operation lines get a full operation object with resource requirements and
		/// suppliers. These are numbered from the sequences passed by ref, which
		/// CreateProductionOrder relies on to advance its block from one line to the next.
		/// </summary>
		public void InitializeProdOrderLineFromBoMLine(ProductTrees_LinesObjectRow bomLine, ref ProductionOrders_LinesObjectRow prodOrderLine, ProductionOrdersObjectRow poHeader, string mainProductCode, ProductTreesObjectRow bom, ItemsObjectRow mainProdItem, string objEntry, ref string reqSeqStart, string reqSeqMax, bool allocSeqs, bool needtoFillRequestDescriptions, ref string firstSeqNumForResourceRequirements)
		{
			if(poHeader != null)
			{
				if (poHeader.BaseQuantity <= 0.0m) {
					throw new Exception("Base Quantity must be greater than zero");
				}
				if (poHeader.PlannedQuantitySBO <= 0.0m) {
					throw new Exception("Planned Quantity must be greater than zero");
				}
			}
			
			prodOrderLine.VisualOrderSBO = bomLine.LineNumberSBO;
			prodOrderLine.WarehouseSBO = bomLine.WarehouseSBO;
            prodOrderLine.ItemTypeSBO = bomLine.TypeSBO;
            prodOrderLine.RowType = bomLine.RowType;
            prodOrderLine.ItemNoSBO = bomLine.ItemCodeSBO;
            prodOrderLine.RowImage = bomLine.RowImage;
            prodOrderLine.MilestoneGroup = "";
			prodOrderLine.MilestoneType = bomLine.MilestoneType;
			prodOrderLine.BaseQuantitySBO = bomLine.QuantitySBO;

			// Same numbering rules as InitializeProdOrderLineFromOperationItemNew: a preassigned
			// objEntry with allocSeqs, otherwise the reqSeqStart range when reqSeqMax is positive.
			if(allocSeqs) {
				//half pinned operations use preassigned numbers at the source  BxID_PinnedSourceOperationID
				if(BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(objEntry) >= 0)
					prodOrderLine.BxID = objEntry; 
			} else {
				if (BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqMax) > 0) {
					if (!(BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqMax) > BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqStart))) {
						throw new Exception(BxPPSLocalization.L.SequenceMaximumIsReachedForSequenceStartFormat(reqSeqMax, reqSeqStart));				
					}
					BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref reqSeqStart);
					prodOrderLine.BxID = reqSeqStart;
				}
			}
			
			// An Item row is only relabelled RawMaterial here; this branch computes none of its
			// quantities, so CreateProductionOrder sets them afterwards.
			if(prodOrderLine.RowType == VVBOMRowTypeEnum.Item) {
				prodOrderLine.RowType = VVBOMRowTypeEnum.RawMaterial;
			} else if(prodOrderLine.RowType == VVBOMRowTypeEnum.RawMaterial || prodOrderLine.RowType == VVBOMRowTypeEnum.RawData || prodOrderLine.RowType == VVBOMRowTypeEnum.UnfinishedMaterial) {
				// Quantities become per-unit values of the order's base quantity. Example: planned
				// 20, base 4 and BoM quantity 2 give PlannedQuantitySBO 5 and BaseQuantitySBO 0.5.
				if(poHeader != null)
				{
					prodOrderLine.PlannedQuantitySBO = poHeader.PlannedQuantitySBO / poHeader.BaseQuantity;
					prodOrderLine.BaseQuantitySBO = bomLine.QuantitySBO / poHeader.BaseQuantity;
				}
			} else if(prodOrderLine.RowType == VVBOMRowTypeEnum.ItemOutputByProductSBO || prodOrderLine.RowType == VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO) {
				prodOrderLine.PlannedQuantitySBO = poHeader.PlannedQuantitySBO / poHeader.BaseQuantity;
				prodOrderLine.BaseQuantitySBO = bomLine.QuantitySBO / poHeader.BaseQuantity;
			} else if(prodOrderLine.RowType == VVBOMRowTypeEnum.CostItemSBO) {
				// Cost and phantom rows stop here: this method gives them no operation object and
				// no quantities.
				return;
			} else if(prodOrderLine.RowType == VVBOMRowTypeEnum.Phantom) {
				return;
			} else if(prodOrderLine.RowType == VVBOMRowTypeEnum.Operation)
			{
				// An operation row must come with its BoM operation loaded, because that operation
				// is the only source of times and requirements here.
				if(bomLine.Operation == null)
					throw new Exception(BxPPSLocalization.L.OperationObjectIsNotInitializedForBoMLineFormat(bomLine.ItemCodeSBO, bomLine.BxID));

					prodOrderLine.ProductionOrdersOperation = new ProductionOrderOperationObjectRow();
					var operationPosition = prodOrderLine.ProductionOrdersOperation;
					var bomPositionOperation = bomLine.Operation;
					// The BoM's own quantity is the divisor for the supplier and in-house
					// quantities below, turning BoM totals into per-unit ratios.
					var mainItemQuantity = bom.QuantitySBO;

					operationPosition.Name = operationPosition.Code = prodOrderLine.BxID;
					if(poHeader != null)
					{
						if (BxCoreUtility.IsEmpty(poHeader.AbsoluteEntrySBO) == false) 
							operationPosition.ProductionOrderDocEntry = poHeader.AbsoluteEntrySBO;
						if (BxCoreUtility.IsEmpty(poHeader.DocumentNumberSBO) == false) 
							operationPosition.ProductionOrderDocNum = poHeader.DocumentNumberSBO;
						operationPosition.PlannedQuantity = poHeader.PlannedQuantitySBO;
					}
					operationPosition.OperationTimeUoM = bomPositionOperation.OperationTimeUoM;
					operationPosition.SetupTimeInSeconds = bomPositionOperation.SetupTimeInSeconds;
		            operationPosition.SafetyTimeInSeconds = bomPositionOperation.SafetyTimeInSeconds;
		            operationPosition.TeardownTimeInSeconds = bomPositionOperation.TeardownTimeInSeconds;
		            operationPosition.BeforeTimeInSeconds = bomPositionOperation.BeforeTimeInSeconds;
		            operationPosition.AfterTimeInSeconds = bomPositionOperation.AfterTimeInSeconds;
		            
					operationPosition.IsParallelOperation = bomPositionOperation.IsParallelOperation;
		            operationPosition.MaxParallelOperations = bomPositionOperation.MaxParallelOperations;
		            operationPosition.IsOverlappingOperation = bomPositionOperation.IsOverlappingOperation;
		            operationPosition.OverlappingQuantity = bomPositionOperation.OverlappingQuantity; 
		            operationPosition.OverlappingTime = bomPositionOperation.OverlappingTime; 
		            operationPosition.OperationBreak = bomPositionOperation.OperationBreak; 
		            operationPosition.AllocationWindow = bomPositionOperation.AllocationWindow; 
		            operationPosition.AllocationWindowUoM = bomPositionOperation.AllocationWindowUoM; 
		            operationPosition.MinJobQuantity = bomPositionOperation.MinJobQuantity; 
			        // CreateArrayFromBOMOper advances firstSeqNumForResourceRequirements once per
			        // requirement. The list is then replaced, and the loop below advances the
			        // cursor again per requirement. So each requirement uses two numbers of the
			        // caller's block, which is why CreateProductionOrder counts requirements
			        // twice.
			        operationPosition.ResourceRequirements = CreateArrayFromBOMOper(bomPositionOperation, ref firstSeqNumForResourceRequirements);
					operationPosition.TimeUoMTrans = bomPositionOperation.TimeUoMTrans;
					operationPosition.MainProductCode = mainProductCode;
					operationPosition.OperationCode = bomPositionOperation.OperationCode;
					operationPosition.OperationName = bomPositionOperation.OperationName;
					operationPosition.JobTimeInSeconds = bomPositionOperation.JobTimeInSeconds;
					operationPosition.TimeBase = bomPositionOperation.TimeBase == 0 ? 1.0m : bomPositionOperation.TimeBase;			
		            operationPosition.OperationDescription = bomPositionOperation.OperationDescription;
					operationPosition.PictureName = bomPositionOperation.PictureName;			
					operationPosition.OutsourcingLeadTime = BxCoreUtility.IsNullInt(bomPositionOperation.OutsourcingLeadTime) ? 0 : bomPositionOperation.OutsourcingLeadTime;
					prodOrderLine.ProductionOrdersOperation.ResourceRequirements = new ProductionOrderOperationResourceRequirementsObjectList();
					foreach (ProductTreeOperationResourceRequirementsObjectRow operRequirement in bomPositionOperation.ResourceRequirements)
					{
						var req = new ProductionOrderOperationResourceRequirementsObjectRow();
						// With allocSeqs, the cursor's current value is used and then advanced.
						// Otherwise a positive reqSeqMax selects the reqSeqStart range with its
						// maximum check, and a non-positive one falls back to the
						// firstSeqNumForResourceRequirements cursor.
						if(allocSeqs) {
							//half pinned operations use pre-filled numbers at BxID_PinnedSourceOperationID 
							req.Name = req.Code = firstSeqNumForResourceRequirements;
							BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref firstSeqNumForResourceRequirements);
						} else {
							if (BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqMax) > 0) {
								if (!(BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqMax) > BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqStart))) {
									throw new Exception(BxPPSLocalization.L.SequenceMaximumIsReachedForSequenceStartFormat(reqSeqMax, reqSeqStart));				
								}
								BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref reqSeqStart);
	                			req.Name = req.Code = reqSeqStart;
							}
	                		else
							{
								req.Name = req.Code = firstSeqNumForResourceRequirements;
								BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref firstSeqNumForResourceRequirements);
							}
						}
						req.ProductionOrderOperationID = operationPosition.Code;
						req.OperationCode = operRequirement.OperationCode;
						req.ResourceType = operRequirement.ResourceType;
						req.Feature = operRequirement.Feature;
						req.SetupTimeInheritType = operRequirement.SetupTimeInheritType;
						req.SetupTimeSnap = operRequirement.SetupTimeSnap;
						req.SetupTimeOffset = operRequirement.SetupTimeOffset;
						req.SetupTimeValue  = operRequirement.SetupTimeValue;
						req.JobTimeInheritType = operRequirement.JobTimeInheritType;
						req.JobTimeSnap = operRequirement.JobTimeSnap;
						req.JobTimeOffset = operRequirement.JobTimeOffset;
						req.JobTimeValue = operRequirement.JobTimeValue;
						req.TeardownTimeInheritType = operRequirement.TeardownTimeInheritType;
						req.TeardownTimeSnap = operRequirement.TeardownTimeSnap;
						req.TeardownTimeOffset = operRequirement.TeardownTimeOffset;
						req.TeardownTimeValue = operRequirement.TeardownTimeValue;
						req.PreferredWorkCenter = operRequirement.PreferredWorkCenter;
						req.IsMandatoryResource = operRequirement.IsMandatoryResource;
						req.SetupConstraintValue = operRequirement.SetupConstraintValue;
						req.JobConstraintValue = operRequirement.JobConstraintValue;
						req.TeardownConstraintValue = operRequirement.TeardownConstraintValue;
						req.TimeUoMTrans = operRequirement.TimeUoMTrans;
						req.ConstraintUoMTrans = operRequirement.ConstraintUoMTrans;
						req.Amount = operRequirement.Amount;
						req.IsNeededForSetup = operRequirement.IsNeededForSetup;
						req.IsNeededForJob = operRequirement.IsNeededForJob;
						req.IsNeededForTeardown = operRequirement.IsNeededForTeardown;
				
						// Display names are looked up for each requirement; the feature row is
						// deleted once its name has been read.
						BxPPSBLLModules.BxPPSBLLModule BLLModule = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetBLLModule();
						var resourceFeature = BLLModule.ResourceFeatureGetByCode(App.DBConnectionParams, req.Feature);
						req.FeatureNameTrans = resourceFeature.Name;
						var workCenter = BLLModule.ResourceGetByCode(App.DBConnectionParams, req.PreferredWorkCenter, req.ResourceType);
						// The work-center name is used only when a preferred work center is set;
						// otherwise the name stays null.
						req.PreferredResourceNameTrans = !BxCoreUtility.IsEmpty(req.PreferredWorkCenter)? workCenter.Name : null;
						
						operationPosition.ResourceRequirements.Add(req);
						resourceFeature.Delete();
						resourceFeature = null;
					}
					// Suppliers always get a list, empty when the BoM operation has none. They
					// follow the same numbering rules as the requirements.
					operationPosition.Suppliers = new ProductionOrderOperationSuppliersObjectList();
					if (bomPositionOperation.Suppliers != null) {
						foreach (ProductTreeOperationSuppliersObjectRow opeSupplier in bomPositionOperation.Suppliers)
						{
							var req = new ProductionOrderOperationSuppliersObjectRow();
							if(allocSeqs) {
								//half pinned operations use pre-filled numbers at BxID_PinnedSourceOperationID
								req.Name = req.Code = firstSeqNumForResourceRequirements;
								BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref firstSeqNumForResourceRequirements);
							} else {
								if (BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqMax) > 0) {
									if (!(BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqMax) > BxPPS_BLLModulesManager.Get(App.DBConnectionParams).SequenceToLong(reqSeqStart))) {
										throw new Exception(BxPPSLocalization.L.SequenceMaximumIsReachedForSequenceStartFormat(reqSeqMax, reqSeqStart));				
									}
									BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref reqSeqStart);
		                			req.Name = req.Code = reqSeqStart;
								}
		                		else
								{
									req.Name = req.Code = firstSeqNumForResourceRequirements;
									BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref firstSeqNumForResourceRequirements);
								}
							}
							// Example: a BoM built for 10 units whose supplier covers 4 gives a
							// ratio and planned quantity of 0.4 per unit. These per-unit values go
							// to ProdOrderOperation_ReCalculateOperationSupplierQuantitiesNew
							// below together with the order's planned quantity.
							req.SupplierRatio = opeSupplier.PlannedQuantity / mainItemQuantity;
							req.PlannedQuantity = opeSupplier.PlannedQuantity / mainItemQuantity;
							req.SupplierCode = opeSupplier.SupplierCode;
							req.OperationCode = operationPosition.OperationCode;
							// Each supplier's name is read from its business partner record, which
							// is deleted after use.
							var businessPartnerData = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetMasterDataBLLModule().BusinessPartnerGet(App.DBConnectionParams, req.SupplierCode);
							req.SupplierNameTrans = businessPartnerData.CardNameSBO;
							businessPartnerData.Delete();
							businessPartnerData = null;
							operationPosition.Suppliers.Add(req);
						}
					}
					// Same per-unit division: 6 of 10 units made in house gives 0.6 for both
					// quantity and ratio.
					operationPosition.InHouseQuantity = bomPositionOperation.InHouseQuantity / mainItemQuantity;
                    operationPosition.InHouseRatio = bomPositionOperation.InHouseQuantity / mainItemQuantity;
                    operationPosition.IsOutsourced = bomPositionOperation.IsOutsourced;
		            // An in-house operation with no in-house quantity takes the whole
		            // PlannedQuantity with ratio 1. PlannedQuantity is set by this method only
		            // when poHeader is given.
		            if(!operationPosition.IsOutsourced && operationPosition.InHouseQuantity == 0.0m) //this is fix for validations
		            {
		            	operationPosition.InHouseQuantity = operationPosition.PlannedQuantity;
		            	operationPosition.InHouseRatio = 1.0m;
		            }
					
		            // Supplier quantities are rescaled only when there is a header. Its planned
		            // quantity and the main item's ProductionMultiple drive the BLL recalculation.
		            if(poHeader != null)
		            	ProdOrderOperation_ReCalculateOperationSupplierQuantitiesNew(operationPosition, poHeader.PlannedQuantitySBO, mainProdItem.ProductionMultiple);
			}
			else
				throw new Exception(BxPPSLocalization.L.UnknownRowTypeFormat(prodOrderLine.RowType));
		}
	
		/// <summary>
		/// Maps each BoM requirement to a new order requirement. The cursor firstSeqNum is advanced
		/// once per requirement, and FillFromBOM receives IncrementSequence's return value as the
		/// code.
		/// </summary>
		private ProductionOrderOperationResourceRequirementsObjectList CreateArrayFromBOMOper(ProductTreeOperationObjectRow bomPositionOperation, ref string firstSeqNum)
		{
			var resArray = new ProductionOrderOperationResourceRequirementsObjectList();
			foreach (ProductTreeOperationResourceRequirementsObjectRow opeR in bomPositionOperation.ResourceRequirements)
			{
				var req = new ProductionOrderOperationResourceRequirementsObjectRow();
				FillFromBOM(req, opeR, BxPPS_BLLModulesManager.Get(App.DBConnectionParams).IncrementSequence(ref firstSeqNum));
				resArray.Add(req);
			}
			return resArray;
		}
		
        /// <summary>
        /// Copies the scheduling fields of a BoM requirement and sets Code and Name to seq. Display
        /// names, parent operation ID and order links are left to the caller.
        /// </summary>
        private void FillFromBOM(ProductionOrderOperationResourceRequirementsObjectRow prodOrdReq, ProductTreeOperationResourceRequirementsObjectRow req, string seq)
        {
            prodOrdReq.Code = prodOrdReq.Name = seq;
            prodOrdReq.OperationCode = req.OperationCode;
            prodOrdReq.ResourceType = req.ResourceType;
            prodOrdReq.Feature = req.Feature;
            prodOrdReq.SetupTimeInheritType = req.SetupTimeInheritType;
            prodOrdReq.SetupTimeSnap = req.SetupTimeSnap;
            prodOrdReq.SetupTimeOffset = req.SetupTimeOffset;
            prodOrdReq.SetupTimeValue  = req.SetupTimeValue;
            prodOrdReq.JobTimeInheritType = req.JobTimeInheritType;
            prodOrdReq.JobTimeSnap = req.JobTimeSnap;
            prodOrdReq.JobTimeOffset = req.JobTimeOffset;
            prodOrdReq.JobTimeValue = req.JobTimeValue;
            prodOrdReq.TeardownTimeInheritType = req.TeardownTimeInheritType;
            prodOrdReq.TeardownTimeSnap = req.TeardownTimeSnap;
            prodOrdReq.TeardownTimeOffset = req.TeardownTimeOffset;
            prodOrdReq.TeardownTimeValue = req.TeardownTimeValue;
            prodOrdReq.PreferredWorkCenter = req.PreferredWorkCenter;
            prodOrdReq.IsMandatoryResource = req.IsMandatoryResource;
            prodOrdReq.SetupConstraintValue = req.SetupConstraintValue;
            prodOrdReq.JobConstraintValue = req.JobConstraintValue;
            prodOrdReq.TeardownConstraintValue = req.TeardownConstraintValue;
            prodOrdReq.TimeUoMTrans = req.TimeUoMTrans;
            prodOrdReq.ConstraintUoMTrans = req.ConstraintUoMTrans;
            prodOrdReq.Amount = req.Amount;
            prodOrdReq.IsNeededForSetup = req.IsNeededForSetup;
            prodOrdReq.IsNeededForJob = req.IsNeededForJob;
            prodOrdReq.IsNeededForTeardown = req.IsNeededForTeardown;
        }

        /// <summary>
        /// Finds the planned-order entry that describes this production order and copies its due
        /// time, comments and project onto it. A null array changes nothing. A project change is
        /// written straight to Business One through the DI API.
        /// </summary>
        protected void FixProdOrderDataUsingFixupArrayNew(ProductionOrdersObjectRow prodOrder, List<ProdOrderFixupDataEntry> fixupDataArray)
        {
			if (fixupDataArray != null) 
			{
				// Quantities are compared after rounding both sides to the Quantities decimal
				// places. With 2 places, 10.004 on the order and 10.0 in the entry both become
				// 10.00 and match.
				int dec = App.BLLModulesManager.GetBLLModule().GetDecimalPlaces(App.DBConnectionParams, BxLib.BxNumberType.Quantities);
				foreach (var mentry in fixupDataArray) {
					//the following check keeps an item with a different warehouse from being matched, so that none is created unexpectedly
					if (mentry.OrderType == "W" && prodOrder.DueDateSBO.Date == mentry.DueDate.Date
					    && prodOrder.WarehouseSBO == mentry.Warehouse
					    && BxCoreUtility.Round(prodOrder.PlannedQuantitySBO,dec) == BxCoreUtility.Round(BxCoreUtility.DoubleToDecimal(mentry.Quantity),dec)
					    && prodOrder.ItemNoSBO == mentry.ItemCode && !mentry.Processed) {
						// Marked before the Business One update, so the entry is used up for this
						// run even if the update then throws.
						mentry.Processed = true;
						prodOrder.DueTime = mentry.DueTime;
						prodOrder.BXProductionComments = mentry.BXProductionComments;
						//we should be ok with the SBO ID here
						using (var prodOrderSBODIAPI = new BxDALforSBODIAPI.COMObjRef<SAPbobsCOM.ProductionOrders>(App.DICompany._DICompany, SAPbobsCOM.BoObjectTypes.oProductionOrders)) {
							var result = prodOrderSBODIAPI.Obj.GetByKey(prodOrder.AbsoluteEntrySBO);
							if (result) {
								// A null project on either side counts as empty, so null versus
								// empty does not trigger an update.
								var sboFixedUpProject = prodOrderSBODIAPI.Obj.Project ?? "";
								var interOrderProject = mentry.ProjectCode ?? "";
								if(sboFixedUpProject != interOrderProject) {
									prodOrderSBODIAPI.Obj.Project = mentry.ProjectCode;
									// The DI API returns 0 on success; any other code becomes a
									// user exception with the company's last error text.
									if(prodOrderSBODIAPI.Obj.Update() != 0) {
										throw new BxUserException(App.DICompany._DICompany.GetLastErrorDescription());
									}
								}
								// The loop ends only after the order was found in Business One; if
								// GetByKey fails, later entries may still match.
								break;
							}
						}
					}
				}
            }
		}

		/// <summary>
		/// Rows are numbered from 1. A backflushed raw material must have milestone type None, and
		/// a RawData row may never be backflushed. The first offending row stops the validation
		/// with its row number in the message.
		/// </summary>
		public virtual void Validate_IssueMethod(ProdOrderValidateWrapperBase prodOrder, bool update)
		{
			using(new BxLibCore.BXPerformanceBottleneckDetector("ValidateIssueMethod", 0.0)) {
				for(int i = 1; i <= prodOrder.RowCount; i++)
				{
					if(prodOrder.GetRowType(i) == VVBOMRowTypeEnum.RawMaterial && prodOrder.GetIssueMethod(i) == VVIssueMethodEnum.Backflush && prodOrder.GetMilestoneType(i) != VVMilestoneTypeEnum.None)
					{
						throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowMiletoneTypeMustbeNoneItsIssueTypeIsBackflushFormat(i));
					}

					if(prodOrder.GetRowType(i) == VVBOMRowTypeEnum.RawData && prodOrder.GetIssueMethod(i) == VVIssueMethodEnum.Backflush)
					{
						throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowIssueTypeMustBeManualForSupplierFormat(i));
					}
				}
			}
		}

		/// <summary>
		/// Sets each row's operation reference through the wrapper in two passes. Example with rows
		/// 1 material, 2 milestone operation A, 3 unfinished product, 4 operation B: the bottom-up
		/// pass gives B '-', A B's BxID and the material A's BxID. The top-down pass then gives the
		/// unfinished product A's BxID.
		/// </summary>
		public void Validate_LinkMaterialsToOperations(ProdOrderValidateWrapperBase prodOrder)
		{
			using(new BxLibCore.BXPerformanceBottleneckDetector("LinkMaterialsToOperations", 0.0)) {
				string lastOperationBxID = null;
				// Bottom-up pass: every operation and input row points at the nearest operation
				// below it. The last operation gets '-', while input rows below every operation
				// get null, because lastOperationBxID starts null.
				for(int i = prodOrder.RowCount; i >= 1; i--)
				{
					switch(prodOrder.GetRowType(i))
					{
						case VVBOMRowTypeEnum.Operation:
							if(lastOperationBxID == null)
								prodOrder.SetOpRef(i, OPREF_NoOpRef);
							else
								prodOrder.SetOpRef(i, lastOperationBxID);
		
							lastOperationBxID = prodOrder.GetBxID(i);
							break;
						case VVBOMRowTypeEnum.RawMaterial:
						case VVBOMRowTypeEnum.RawData:
						case VVBOMRowTypeEnum.UnfinishedMaterial:
						case VVBOMRowTypeEnum.Phantom:
						case VVBOMRowTypeEnum.CostItemSBO:
							prodOrder.SetOpRef(i, lastOperationBxID);
							break;
					}
				}
				
				// Top-down pass for output rows: a by-product or unfinished product points at the
				// nearest milestone operation above it, or null if there is none. Operations
				// without a milestone are passed over.
				lastOperationBxID = null;
				for(int i = 1; i <= prodOrder.RowCount; i++)
				{
					VVBOMRowTypeEnum rowType = prodOrder.GetRowType(i);
					if(rowType == VVBOMRowTypeEnum.Operation && prodOrder.GetMilestoneType(i) == VVMilestoneTypeEnum.Milestone)
					{
						lastOperationBxID = prodOrder.GetBxID(i);
					}
					else if(rowType == VVBOMRowTypeEnum.ItemOutputByProductSBO || rowType == VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO)
					{
						prodOrder.SetOpRef(i, lastOperationBxID);
					}
				}
			}
		}
		
		/// <summary>
		/// Rebalances every operation in the wrapper against the header's planned quantity.
		/// </summary>
		public virtual void Validate_OutsourcingQuantities(ProdOrderValidateWrapperBase prodOrder)
		{
			var mainProductQuantity = prodOrder.GetPlannedQuantity();
			foreach(var operationKey in prodOrder.GetOperationsKeys())
			{
				var operation = prodOrder.GetOperationByObjEntry(operationKey);
				Validate_OutsourcingQuantitiesWithInHouseCalculate(operation, mainProductQuantity);
			}
		}
        
		/// <summary>
		/// Makes the supplier quantities plus the in-house quantity add up to the main planned
		/// quantity by changing only the in-house part. Example: main 100, suppliers 30 and 20,
		/// in-house 40. The total of 90 differs, so in-house becomes 50 and the ratio 0.5. Matching
		/// totals leave the operation unchanged.
		/// </summary>
		public void Validate_OutsourcingQuantitiesWithInHouseCalculate(ProductionOrderOperationObjectRow prodOrderOp, decimal prodOrderMainPlannedQuantity)
		{
			decimal totalSupplierQuantities = 0.0m;
			if(prodOrderOp.Suppliers != null)
			{
	            foreach (ProductionOrderOperationSuppliersObjectRow supplierOper in prodOrderOp.Suppliers)
	            {
	               	totalSupplierQuantities += supplierOper.PlannedQuantity;
	            }
			}
            decimal totalAsOpQuantity = totalSupplierQuantities + prodOrderOp.InHouseQuantity;
            var mainPlannedQty = prodOrderMainPlannedQuantity;
            if (totalAsOpQuantity != mainPlannedQty) {
                prodOrderOp.InHouseQuantity = mainPlannedQty - totalSupplierQuantities;
                // The ratio is the in-house share of the main quantity.
                prodOrderOp.InHouseRatio = prodOrderOp.InHouseQuantity/mainPlannedQty;
            }
		}
		
		/// <summary>
		/// Writes outsourcing figures onto output rows and the header, using open purchase orders
		/// read in one read-only transaction. The row figures come from each operation's in-house
		/// ratio, and the header figures from one operation only.
		/// </summary>
		public void Validate_UpdatePlannedOutsourcingQuantitiesForProducts(ProdOrderValidateWrapperBase prodOrder)
		{
			ProductionOrderOperationObjectRow validOperation = null;
	        using (var dal = BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
	        {
	        	using(var tx = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetBLLModule().StartADONETReadOnlyTransaction(dal, App.DBConnectionParams)) 
	        	{
	        		try {        	
						foreach(var operationKey in prodOrder.GetOperationsKeys())
						{
							if(!prodOrder.OperationsContainsKey(operationKey))
								throw new Exception(BxPPSLocalization.L.NoProdOrderOperationFoundForBxIDFormat(operationKey));
							
							var operation = prodOrder.GetOperationByObjEntry(operationKey);
							// Open purchase-order lines are fetched by the operation's BxID; the
							// sum of their QuantityOnOrder is what the linked output rows must
							// show.
							operation.PurchaseOrders = App.BLLModulesManager.GetBLLModule().PurchaseOrderLineExtensionsQueryByOperationBxIdInTransaction(operationKey, dal, tx);
							decimal onOrderQty = 0.0m;
							foreach(PurchaseOrderLineExtensionRow op in operation.PurchaseOrders) {
								onOrderQty += op.QuantityOnOrder;
							}
	
							for(int row = 1; row <= prodOrder.RowCount; row++) 
							{
								// Only output rows whose OpRef is this operation are updated, so
								// Validate_LinkMaterialsToOperations has to set OpRef first.
								if((prodOrder.GetRowType(row) == VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO) || (prodOrder.GetRowType(row) == VVBOMRowTypeEnum.ItemOutputByProductSBO)) { 
									var rowOper = prodOrder.GetOpRef(row);
									if(rowOper == operationKey)
									{
										decimal pq = prodOrder.GetPlannedQuantity(row);
										// Output quantities are negative, hence the sign flip.
										// Example: planned -10 with in-house ratio 0.6 gives a
										// planned outsourcing quantity of 4.
										decimal plannedOutsourcingQuantity = (-pq) * (1.0m - operation.InHouseRatio); 
										decimal plannedOutsourcedQuantity = prodOrder.GetPlannedOutsourcingQuantity(row);
										if(plannedOutsourcedQuantity != plannedOutsourcingQuantity)
											prodOrder.SetPlannedOutsourcingQuantity(row, plannedOutsourcingQuantity);
										decimal outsourcedOnOrderQuantity = prodOrder.GetOutsourcedOnOrderQuantity(row);
										if(outsourcedOnOrderQuantity != onOrderQty)
											prodOrder.SetOutsourcedOnOrderQuantity(row, onOrderQty);
									}
								}
							}
							// Ends up holding the last operation enumerated by GetOperationsKeys;
							// the header values below use only that one.
							validOperation = operation;
						}
						if(validOperation != null) {
							decimal onOrderQty = 0.0m;
							foreach(PurchaseOrderLineExtensionRow op in validOperation.PurchaseOrders) {
								onOrderQty += op.QuantityOnOrder;
							}
							decimal pq2 = prodOrder.GetPlannedQuantity();
							// Example: header planned 100 with in-house ratio 0.6 gives a planned
							// outsourced quantity of 40.
							decimal plannedOutsourcingQuantity = pq2 * (1.0m - validOperation.InHouseRatio);
							decimal plannedOutsourcedQuantity = prodOrder.GetPlannedOutsourcedQuantity();
							if(plannedOutsourcedQuantity != plannedOutsourcingQuantity)
								prodOrder.SetPlannedOutsourcedQuantity(plannedOutsourcingQuantity);
							decimal outsourcedOnOrderQuantity = prodOrder.GetOutsourcedOnOrderQuantity();
							if(outsourcedOnOrderQuantity != onOrderQty)
								prodOrder.SetOutsourcedOnOrderQuantity(onOrderQty);
						}
						
						tx.Commit();
					
	        		}
	        		catch(Exception ee) {
	        			// Any failure rolls the transaction back and is rethrown with the same
	        			// message, with the original as inner exception.
	        			tx.Rollback();
	        			throw new Exception(ee.Message, ee);
	        		}
	        	}
	        }
		}
		 
		
		/// <summary>
		/// Works out milestone groups and issue methods for the lines of an in-memory order through
		/// the BLL, then writes them back onto the lines.
		/// </summary>
		protected void SetupMilestonesForProdOrderNew(ProductionOrdersObjectRow prodOrder)
		{
			var materialLinkArray = new System.Collections.Generic.List<BoMOrProdOrderMatrixLineCache>();
            // The cache list is built from the last line to the first, and
            // CompleteMilestoneGroupsNew receives it in that order.
            for (int idx = (prodOrder.ProductionOrders_Lines.Count - 1); idx >= 0; idx--)
            {
                var row = prodOrder.ProductionOrders_Lines[idx];
				var tmp = new BoMOrProdOrderMatrixLineCache(row.VisualOrderSBO, row.ItemNoSBO, row.BaseQuantitySBO, row.RowType, row.MilestoneType, row.MilestoneGroup, row.BxID);
				tmp.IssueMethod = row.ProductionOrderIssueTypeSBO;
				tmp.ProdOrderOperation = row.ProductionOrdersOperation;
				materialLinkArray.Add(tmp);
            }

            App.BLLModulesManager.GetProdOrderBLLModule().CompleteMilestoneGroupsNew(materialLinkArray);

	        // Results are matched back by BxID, not by position. Each line whose BxID equals a
	        // cache entry's ObjEntry takes that entry's group and issue method.
	        foreach (var row in materialLinkArray)
	        {
	            foreach (var bomLine in prodOrder.ProductionOrders_Lines)
	                if (bomLine.BxID == row.ObjEntry) {
	                    bomLine.MilestoneGroup = row.MilestoneGroup;
	                    bomLine.ProductionOrderIssueTypeSBO = row.IssueMethod;
	                }
			}
		}
		

		/// <summary>
		/// The milestone groups of an order added on the form, set up as for an order the add-on
		/// makes (the form's validation leaves a material of no milestone type out of every group).
		/// </summary>
		public void SetupMilestonesForProdOrderNew(int prodOrderDocEntry)
		{
			// Loads the stored order with its lines, recomputes the groups with the overload
			// above, and writes the order and its lines back in one BLL update.
			var prodOrder = new ProductionOrdersObjectRow();
			prodOrder.LoadFromDataRowWithAllProperties(App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(App.DBConnectionParams, prodOrderDocEntry));
			SetupMilestonesForProdOrderNew(prodOrder);
			App.BLLModulesManager.GetBLLModule().ProdOrderUpdateWithProdOrderLines(App.DBConnectionParams, prodOrder, false, null, null);
		}

		/// <summary>
		/// Delegates the supplier quantity recalculation to the production-order BLL module.
		/// </summary>
		public void ProdOrderOperation_ReCalculateOperationSupplierQuantitiesNew(ProductionOrderOperationObjectRow bo, decimal newPrOMainQuantity, decimal mainProductProductionMultiple)
		{
			App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperation_ReCalculateOperationSupplierQuantities(bo, newPrOMainQuantity, mainProductProductionMultiple);
		}
		

		/// <summary>
		/// Reruns the SBO-created fixup for the given DocEntries that are still in SBOCreated
		/// state. All reads happen in one read-only transaction, and an empty list does nothing.
		/// </summary>
		public void FixupProductionOrdersIfNeeded(List<int> docEntries, BxDictionary<int,KeyValuePair<int,string>> updateErrors, ValmeTor appUI)
		{
			//simply requeries the production orders information that we already have
			//using that information not only precludes possible SBO problems with the underlying data (particularly for fresh prodorders)
			//but is also less db intensive 
			if(docEntries.Count > 0)
	        {
        		using (var dal = BxPPS_DALModulesManager.Get(App.DBConnectionParams).GetDALModule())
	        	{
		            using(var tx = App.BLLModulesManager.GetBLLModule().StartADONETReadOnlyTransaction(dal, App.DBConnectionParams)) 
		            {
		            	try {
							var prodOrders = App.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntriesInTransaction(docEntries, dal, tx);
							var fixupOrders = new List<int>();
							foreach(ProductionOrdersObjectRow prodOrder in prodOrders)
							{
								// Only orders still in SBOCreated state need the fixup; each
								// DocEntry is collected once.
								if(prodOrder.State == VVProductionOrderCreateStateEnum.SBOCreated && !fixupOrders.Contains(prodOrder.AbsoluteEntrySBO))
									fixupOrders.Add(prodOrder.AbsoluteEntrySBO);
							}
							
							//do the work here
							if(fixupOrders.Count > 0) {
								// Queried again so that only the selected orders are processed;
								// each then gets its lines loaded into ProductionOrders_Lines.
								prodOrders = App.BLLModulesManager.GetBLLModule().ProdOrdersQueryByDocEntriesInTransaction(fixupOrders, dal, tx);
								ProductionOrders_LinesObjectList prodOrderLines;
								foreach(ProductionOrdersObjectRow prodOrder in prodOrders) 
								{
					                prodOrderLines = App.BLLModulesManager.GetBLLModule().ProdOrderLinesQueryByDocEntryInner(dal, tx, prodOrder.AbsoluteEntrySBO);
					                prodOrder.ProductionOrders_Lines = new System.Collections.Generic.List<ProductionOrders_LinesObjectRow>();
	                				foreach (ProductionOrders_LinesObjectRow line in prodOrderLines) prodOrder.ProductionOrders_Lines.Add(line);
								}
								
								//get other stuff that we would get from a bom, simply avoid getting a bom
								var itemsDictionary = new System.Collections.Generic.SortedList<string /* Item Code*/, ItemsRow>(BxCoreUtility.SortedListComparer);
								var productTreeDictionary = new System.Collections.Generic.SortedList<string /* Item Code*/, ProductTreesObjectRow>(BxCoreUtility.SortedListComparer);
								foreach(ProductionOrdersObjectRow prod in prodOrders)
								{
									if(!itemsDictionary.ContainsKey(prod.ItemNoSBO))
										itemsDictionary.Add(prod.ItemNoSBO, App.BLLModulesManager.GetBLLModule().ItemsGetByItemCodeInner(prod.ItemNoSBO, dal, tx));
									if(!productTreeDictionary.ContainsKey(prod.ItemNoSBO))
										productTreeDictionary.Add(prod.ItemNoSBO, App.BLLModulesManager.GetBLLModule().ProductTreeGetByProductCodeInsideTransaction(dal, tx, prod.ItemNoSBO));
								}
								
								// An empty fixup list is passed, so no planned-order data applies
								// on this path; update errors are gathered in updateErrors.
								App.ServiceManager.OpenBxPPSBSMRP().UpdateSBOCreatedProdOrders(prodOrders, itemsDictionary, productTreeDictionary, new List<ProdOrderFixupDataEntry>(), appUI, updateErrors);
							}
							
							tx.Commit();
		            	}
			            catch(Exception ee) {
			            	tx.Rollback();
			            	throw new Exception(ee.Message, ee);
			            }
		            }
	        	}
	        }
		}
		
		
		/// <summary>
		/// Completes an order that was created directly in Business One. It applies the fixup data,
		/// expands the BoM's phantoms, reserves one sequence block, and rebuilds the lines from the
		/// BoM when the line counts match; otherwise it repairs and reallocates the order. It then
		/// sets links, user fields and milestone groups, marks the order Complete, and saves it
		/// through the BLL.
		/// </summary>
		public void FixupSBOCreatedProdOrderNew(ProductionOrdersObjectRow prodOrder, ItemsRow mainProductItem, ProductTreesObjectRow bom, ProductTrees_LinesObjectList bomLines, List<ProdOrderFixupDataEntry> fixupDataArray, BxDictionary<int, KeyValuePair<int,string>> errors, BxPPSDALModules.BxPPSDALModule dal, BxIADONETTransaction tx)
		{
			App.DebugWriteLine("Updating SBO Created ProdOrder " + prodOrder.AbsoluteEntrySBO + "...");
			
			// An order without a BxID gets one from the service manager's sequence before anything
			// else uses it.
			if(BxCoreUtility.IsEmpty(prodOrder.BxID)) {
				prodOrder.BxID = App.ServiceManager.GetNextSequence();
			}
			
			if(prodOrder == null)
                throw new Exception(BxPPSLocalization.L.CannotFindProdOrderAbsEntryFormat(prodOrder.AbsoluteEntrySBO));

		    // Fixup entries are applied first, so due time, comments and project are in place
		    // before the lines are rebuilt.
		    FixProdOrderDataUsingFixupArrayNew(prodOrder, fixupDataArray);
			
		    bom.ProductTrees_Lines = new System.Collections.Generic.List<ProductTrees_LinesObjectRow>();
		    
		    // Each existing line gets its stored operation, loaded by the line's BxID.
		    foreach (ProductionOrders_LinesObjectRow line in prodOrder.ProductionOrders_Lines) {
		    	line.ProductionOrdersOperation = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCodeInner(line.BxID, true, false, dal, tx);
		    }
		    App.BLLModulesManager.GetMasterDataBLLModule().BoMLinesLoadOperationsConsiderPhantom(App.DBConnectionParams, bomLines, prodOrder.ItemNoSBO);
			
			var bomLinesHaveMaterials = false;
		    foreach (BxDataObjectRow<ProductTrees_LinesRow> x in bomLines) {
		    	var temp = (ProductTrees_LinesObjectRow) x;
		    	if(temp.RowType == VVBOMRowTypeEnum.Phantom) 
		    		bomLinesHaveMaterials = true;
		    	
		    	bom.ProductTrees_Lines.Add(temp);
		    }
			
			// Repeats until no phantom is left, so phantoms inside phantoms are expanded as well.
			while(bomLinesHaveMaterials)
			{
				bomLinesHaveMaterials = false;
				
				var materialsToGet = new System.Collections.Generic.List<ProductTrees_LinesObjectRow>();
				foreach(var row in bom.ProductTrees_Lines)
				{
					if(row.RowType == VVBOMRowTypeEnum.Phantom) {
						bomLinesHaveMaterials = true;
						materialsToGet.Add(row);
					}
				}
				
				foreach(var matBoM in materialsToGet)
				{
					// Children are inserted right after the phantom in their own order, then the
					// phantom is removed. Example: [A, P, B], with P expanding to [C, D], becomes
					// [A, C, D, B].
					var newloc = bom.ProductTrees_Lines.IndexOf(matBoM)+1;
					var newChidren = App.BLLModulesManager.GetBLLModule().ProductTreesLineQueryByProductCodeRecursiveExpandedWithPhantom(App.DBConnectionParams, matBoM.ItemCodeSBO, true);
					foreach (BxDataObjectRow<ProductTrees_LinesRow> node in newChidren) {
						ProductTrees_LinesObjectRow newChild = (ProductTrees_LinesObjectRow) node;
						bom.ProductTrees_Lines.Insert(newloc, newChild);
						newloc += 1;
					}
					bom.ProductTrees_Lines.Remove(matBoM);
				}
			}
		    
			
			prodOrder.BaseQuantity = bom.QuantitySBO;
              
            // Counts one number per BoM line plus one per requirement, supplier and parameter of
            // each operation. Example: 3 lines, one of them an operation with 2 requirements and 1
            // supplier, need 6 numbers.
            int mySeqBlockSize = 0;
            var unitConvModule = BxPPS_BLLModulesManager.Get(App.DBConnectionParams).GetUnitConversionModule();

            foreach (var BoMTreeLine in bom.ProductTrees_Lines) {

                mySeqBlockSize++;
                if (BoMTreeLine.RowType == VVBOMRowTypeEnum.Operation)
                {
                    if (BoMTreeLine.Operation == null)
                    {
                        // A BoM operation that was not loaded with the lines is read here. If it
                        // belongs to another main product, its main product code is set to this
                        // order's item and its job time is recomputed.
                        BoMTreeLine.Operation = App.BLLModulesManager.GetBLLModule().ProductTreeOperationGetByCodeInner(BoMTreeLine.BxID, true, true, dal, tx);
                        if (BoMTreeLine.Operation.MainProductCode != prodOrder.ItemNoSBO)
                        {
                            // correcting MainProductCode
                            var BomItem = App.BLLModulesManager.GetBLLModule().ItemsGetByItemCodeInner(BoMTreeLine.ItemCodeSBO, dal, tx);
                            BoMTreeLine.Operation.MainProductCode = prodOrder.ItemNoSBO;

                            var parentTreeItem = App.BLLModulesManager.GetBLLModule().ProductTreeGetByProductCodeInsideTransaction(dal, tx, BoMTreeLine.ParentItemSBO);
                            // Job time is the base time of the line's quantity in its inventory
                            // UoM, times TimeBase, divided by the parent tree's quantity. If the
                            // conversion gives 1800 with TimeBase 1 and a parent quantity of 10,
                            // the result is 180.
                            BoMTreeLine.Operation.JobTimeInSeconds = unitConvModule.ConvertToBaseTime(BoMTreeLine.QuantitySBO, BomItem.InventoryUOMSBO) * BoMTreeLine.Operation.TimeBase / parentTreeItem.QuantitySBO;
                        }
                    }
                    mySeqBlockSize += BoMTreeLine.Operation.ResourceRequirements.Count;
                    if (BoMTreeLine.Operation.Suppliers != null)
                        mySeqBlockSize += BoMTreeLine.Operation.Suppliers.Count;
                    if (BoMTreeLine.Operation.Parameters != null)
                        mySeqBlockSize += BoMTreeLine.Operation.Parameters.Count;
                }
            }
			
			string mySeqNumber;
            string sequenceReqEnd;
            // mySeqNumber starts at the first number of the block and is passed both as objEntry
            // and as the by-ref cursor. sequenceReqEnd is the maximum the BLL initializer checks
            // against.
            GetSequenceBlock(mySeqBlockSize, out mySeqNumber, out sequenceReqEnd);

			var extraUserFieldsCopier = new ExtraUserFieldsCopier(App);
			
			// Lines are paired by position only when the BoM and the order have the same number of
			// lines. Otherwise the order is repaired and allocated through the BLL.
			if(bom.ProductTrees_Lines.Count == prodOrder.ProductionOrders_Lines.Count)
			{
				//schedule the operations
				for(int i = 0; i < bom.ProductTrees_Lines.Count; i++) {
					int visOrder = i + 1;
					var boMLine = bom.ProductTrees_Lines[i];
					var prodOrderLine = prodOrder.ProductionOrders_Lines[i];

					//we maintain the ids from the mrp
					App.BLLModulesManager.GetProdOrderBLLModule().InitializeProdOrderLineFromBoMLineNew(App.DBConnectionParams, boMLine, ref prodOrderLine, prodOrder, prodOrder.ItemNoSBO, 
						mySeqNumber, ref mySeqNumber, sequenceReqEnd, false, false);
					
					// Comment and drawing position are copied before Recalculate runs on the line.
					extraUserFieldsCopier.CopyFromBOMLine(boMLine, prodOrderLine);
					prodOrderLine.Recalculate(prodOrder);
					if(prodOrderLine.RowType == VVBOMRowTypeEnum.Operation) {
						ProdOrderOperation_ReCalculateOperationSupplierQuantitiesNew(prodOrderLine.ProductionOrdersOperation, prodOrder.PlannedQuantitySBO, mainProductItem.ProductionMultiple);
					}
				}
			}
			else
			{
				BxPPSMRPStatistics mrpstats = null;
				
				//fix up the materials
		        bool allocationDone = false;
		        bool forceReallocation = false;
			    // Repair and allocation both work by DocEntry on the stored order, not on the
			    // objects held in memory here.
			    App.BLLModulesManager.GetBLLModule().ProdOrdRepairIfBrokenByDocEntry(App.DBConnectionParams, prodOrder.AbsoluteEntrySBO, "treeviewimg", ref allocationDone, ref forceReallocation, App.ServiceManager.ConfigService.DefaultProdOrderAllocationStrategy);
			    ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(prodOrder.AbsoluteEntrySBO, App.ServiceManager.App, false, ref mrpstats);
			}
			
			// Post-processing runs in this order: operation references, user fields from the BoM,
			// line milestone groups, then the header group, which reads the lines' milestone
			// types.
			LinkProdOrderMaterialsToOperationsForProdOrderNew(prodOrder);
			UpdateUDFFromBoMNew(prodOrder, bom);
			SetupMilestonesForProdOrderNew(prodOrder);
			CompleteMilestoneGroupForMainProductNew(prodOrder);
			// Once saved, the order is no longer in SBOCreated state, so
			// FixupProductionOrdersIfNeeded does not select it again.
			prodOrder.State = VVProductionOrderCreateStateEnum.Complete;
			prodOrder.AllocationStrategy = VVAllocationStrategyEnum.AutomaticForward;
			// The custom code is null when the user query does not exist.
			prodOrder.CustomCode = GetCustomCodeUserQueryResult(prodOrder.DocumentNumberSBO);
			
			// The whole computed order is saved by the BLL, and errors is handed to that save.
			App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderFixupSBOCreated(App.DBConnectionParams, prodOrder, errors);
		}
		
		
		/// <summary>
		/// Runs the user query named BXPPS-GenerateCustomCode with [%0] replaced by the document
		/// number, and returns the first column of its result. Returns null when the query does not
		/// exist.
		/// </summary>
		protected string GetCustomCodeUserQueryResult(int docNum)
		{
			var bll = App.BLLModulesManager.GetBLLModule();
			string resultString = null;
			if(bll.UserQueriesExists(App.DBConnectionParams, "BXPPS-GenerateCustomCode", 0)) {
				var fieldTable = new System.Collections.Generic.List<string>();
				var templateValues = new System.Collections.Generic.Dictionary<string,string>();
				templateValues.Add("[%0]", docNum.ToString());
				
				//this is a 2x1 table with a colname row
				//assuming here that the query gets a gencode from running with the doc number
				var data = bll.UserQueryExecute_General(null, "BXPPS-GenerateCustomCode", templateValues, ref fieldTable);
				try {
					// Each row overwrites resultString, so the first column of the last row wins;
					// with no rows the result stays null.
					foreach(var row in data)
						resultString = row[0].ToString();
				}
				catch(Exception ee) {
					throw new Exception(ee.Message, ee);
				}
			}
			return resultString;
		}
		

		/// <summary>
		/// Overridable step for copying BoM user fields; here it only calls
		/// UDFCopyFromBoMOverToProdOrder.
		/// </summary>
		protected virtual void UpdateUDFFromBoMNew(ProductionOrdersObjectRow prodOrder, ProductTreesObjectRow bom)
		{
			//only one function now
		    UDFCopyFromBoMOverToProdOrder(prodOrder, bom);
		}


		/// <summary>
		/// Fills empty user fields of the order object with the BoM's values for fields defined
		/// alike on both Business One objects. Values pass through scratch data rows, and the
		/// result is loaded back into prodOrderRow.
		/// </summary>
		protected virtual void UDFCopyFromBoMOverToProdOrder(ProductionOrdersObjectRow prodOrderRow, ProductTreesObjectRow bomRow)
		{
			// A BoM without a tree code has nothing to load, so no fields are copied.
			if(BxCoreUtility.IsEmpty(bomRow.TreeCodeSBO))
				return;
			//we can't use the new method at this point
			using (var ProductionOrder = new COMObjRef<SAPbobsCOM.ProductionOrders>(App.DICompany._DICompany, SAPbobsCOM.BoObjectTypes.oProductionOrders))
			using (var bom = new COMObjRef<SAPbobsCOM.ProductTrees>(App.DICompany._DICompany, SAPbobsCOM.BoObjectTypes.oProductTrees))
			{
                bom.Obj.GetByKey(bomRow.TreeCodeSBO);
                var srcFieldsTD = bom.Obj.UserFields.Fields;
                // The production-order DI object is never loaded; only its user-field definitions
                // are read, to compare type and size with the BoM's fields.
                var dstFieldsSBODI = ProductionOrder.Obj.UserFields.Fields;

                int TDFieldCount = bom.Obj.UserFields.Fields.Count;
                var prodOrderData = BxPPSDataSet.Me.NewProductionOrdersDataTable().NewProductionOrdersRow();
                prodOrderRow.SaveToDataRowWithAllProperties(prodOrderData);

                var bomData = BxPPSDataSet.Me.NewProductTreesDataTable().NewProductTreesRow(); 
                bomRow.SaveToDataRowWithAllProperties(bomData);
                // Copy rule per field: it must exist on both objects with the same type and
                // subtype, an alpha BoM field may not be longer than the target field, and the
                // order's current value must be empty. Example: a 20-character alpha field is not
                // copied into a 10-character one.
                for (int TDFieldPos = 0; TDFieldPos < TDFieldCount; TDFieldPos++)
                {
                    var fieldName = bom.Obj.UserFields.Fields.Item(TDFieldPos).Name;
                    if (fieldName == BxPPSDataSet.Me.ProductTrees.BxIDColumn.ColumnName)
                        continue;   //skip ID fields, we don't need these here  

                    var tdFld =  srcFieldsTD.Item(fieldName);
                    // A field that either the DI objects or the data rows cannot resolve throws
                    // inside this try and is left as it is.
                    try {
                        var pofld = dstFieldsSBODI.Item(fieldName);
                        if (tdFld != null && pofld != null && //must exist on both tables
                            (  tdFld.Type                      == pofld.Type                            &&   //same type and subtype
                               tdFld.SubType                   == pofld.SubType                         && 
                               (tdFld.Type != SAPbobsCOM.BoFieldTypes.db_Alpha || 
                                (    pofld.Type == SAPbobsCOM.BoFieldTypes.db_Alpha && tdFld.Size <= pofld.Size   ))
                            )       &&
                            BxCoreUtility.IsEmpty(prodOrderData[fieldName])   
                            )  //either string or numerical
                        {
                            prodOrderData[fieldName] = bomData[fieldName];
                        }
                    }
                    catch {
                    }
                }
                // Copied values reach the order object only through this reload of the scratch
                // row.
                prodOrderRow.LoadFromDataRowWithAllProperties(prodOrderData);
                prodOrderData.Delete();
                prodOrderData = null;
                bomData.Delete();
                bomData = null;
			}
		}
		
		/// <summary>
		/// Sets the header's milestone group from the last milestone operation among the lines.
		/// With no milestone operation, or with header milestone type None, the group is cleared.
		/// </summary>
		protected virtual void CompleteMilestoneGroupForMainProductNew(ProductionOrdersObjectRow prodOrder)
		{
			//this is the second pass, basically in the same operation as SetupMilestones
			//the lastOperation is used to fill in the operation accordingly
	        ProductionOrders_LinesObjectRow lastOperation = null;
            for (int idx = (prodOrder.ProductionOrders_Lines.Count - 1); idx >= 0; idx--)
            {
                if (prodOrder.ProductionOrders_Lines[idx].RowType == VVBOMRowTypeEnum.Operation &&
                    prodOrder.ProductionOrders_Lines[idx].MilestoneType == VVMilestoneTypeEnum.Milestone) {
            		lastOperation = prodOrder.ProductionOrders_Lines[idx];
            		break;
                }
            }
            if(lastOperation == null) {
            	prodOrder.MilestoneGroup = "";
            	return;
            }
            
			if (prodOrder.MilestoneType == VVMilestoneTypeEnum.None) {
				prodOrder.MilestoneGroup = "";
			} else {
				// Passes VisualOrderSBO + 1 where Validate_CompleteMainProductMilestoneGroup
				// passes a row number counted from 1.
				prodOrder.MilestoneGroup = App.BLLModulesManager.GetProdOrderBLLModule().GenerateMilestoneGroupForOperation(lastOperation.ItemNoSBO, lastOperation.VisualOrderSBO + 1);
			}
		}
		
		/// <summary>
		/// Copies each line into a MaterialLinkEntryNew, links the entries, then writes the
		/// references back by index. Entries and lines therefore have the same order and count.
		/// </summary>
		public void LinkProdOrderMaterialsToOperationsForProdOrderNew(ProductionOrdersObjectRow prodOrder)
		{
			var materialLinkArray = new System.Collections.Generic.List<MaterialLinkEntryNew>();
            for(int i = 0; i < prodOrder.ProductionOrders_Lines.Count; i++) 
            {
                var row = prodOrder.ProductionOrders_Lines[i];
                materialLinkArray.Add(new MaterialLinkEntryNew(row.ItemNoSBO, row.RowType, row.BxID));
            }

            LinkProdOrderMaterialsToOperationsNew(materialLinkArray);		
            for(int i = 0; i < prodOrder.ProductionOrders_Lines.Count; i++) 
            {
                var row = prodOrder.ProductionOrders_Lines[i];
                row.OperationReference = materialLinkArray[i].OperationReference;
            }
		}


        /// <summary>
        /// Walks from the last entry to the first. Each entry with an item code gets the ObjEntry
        /// of the nearest operation after it, or '-' if there is none. Example: [M1, A(7), M2,
        /// B(9)] gives B '-', M2 '9', A '9', M1 '7'.
        /// </summary>
        public void LinkProdOrderMaterialsToOperationsNew(System.Collections.Generic.List<MaterialLinkEntryNew> materialLinkArray)
        {	
            string LastOperObjEntry = OPREF_NoOpRef;
            for(int idx = materialLinkArray.Count; idx > 0; idx--)
            {
                var row = materialLinkArray[idx-1];
                // Entries without an item code get an empty reference and do not move the chain.
                row.OperationReference = "";
                if (!BxCoreUtility.IsEmpty(row.ItemCode))
                {
                    row.OperationReference = LastOperObjEntry;
                    if (row.RowType == VVBOMRowTypeEnum.Operation)
                    {
                        LastOperObjEntry = row.ObjEntry;
                    }
                }
            }
        }
        
        
        /// <summary>
        /// Checks the WOR1 operation references without changing them, walking each order bottom-up
        /// as FixProdOrderMaterialsAndOperationsChain does.
        /// </summary>
        public void ValidateOperationMaterialsChain(int prodOrderDocEntry)
        {
            string strQuery = "select * from WOR1 ";
            // A DocEntry of 0 or less checks every production order.
            if (prodOrderDocEntry > 0)
                strQuery += "where DocEntry = "+prodOrderDocEntry;
            strQuery += " order by DocEntry,VisOrder desc";
            BxSQLRecordset rs = new BxSQLRecordset(App, strQuery);
            int LastDocEntry = -1;
            string LastOperObjEntry = OPREF_NoOpRef;
            while (!rs.EoF) {
                int DocEntry = rs.GetFieldInt("DocEntry");
                int VisOrder = rs.GetFieldInt("LineNum");
                string BxPPS_ObjEntry = rs.GetFieldString(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.BxIDColumn));
                int RowType = rs.GetFieldInt(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.RowTypeColumn));
                string BxPPS_OperRef = rs.GetFieldString(BxCoreUtility.DBColumnName(BxPPSDataSet.Me.ProductionOrders_Lines.OperationReferenceColumn));
                
                if (BxCoreUtility.IsEmpty(BxPPS_ObjEntry) || !BxCoreUtility.IntParseable(BxPPS_ObjEntry))
                    App.DebugWriteLine("WARNING:ObjEntry ("+BxPPS_ObjEntry+") is empty or not numeric for Line "+VisOrder+" of ProdOrder "+DocEntry);
                
                if(DocEntry != LastDocEntry) {
                    LastDocEntry = DocEntry;
                    LastOperObjEntry = OPREF_NoOpRef;
                }

                // The first mismatch stops the check; the recordset is closed before the
                // validation exception leaves.
                if (BxPPS_OperRef != LastOperObjEntry) {
                    rs.Close();
                	throw new BxValidationException(App, null, null, BxPPSLocalization.L.OpRefIsDifferentCurrentOpRefIsNewOpRefIsForLineOfProdOrderFormat(BxPPS_OperRef, LastOperObjEntry, VisOrder, DocEntry));
                }

                if (RowType == (int) BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation)
                {
                    LastOperObjEntry = BxPPS_ObjEntry;
                }

                rs.MoveNext();
            }
            rs.Close();

            // Reaching this point means every line matched. The outcome is still reported by
            // throwing, with the localized Ok text as the message, so callers get an exception in
            // both cases.
            throw new Exception(BxPPSLocalization.L.Ok);
        }

        /// <summary>
        /// Adds the allocation-relevant fields of one operation and of each of its requirements to
        /// the hash text. Both child lists must be loaded, or it throws.
        /// </summary>
        public virtual void ProductionOrderOperations_GetTextForAllocHash(HashGenerator hashGen, ProductionOrderOperationRow oper)
        {
			if(oper.Suppliers == null)
				throw new Exception("Suppliers must be loaded for operation");
	        if(oper.ResourceRequirements == null)
				throw new Exception("ResourceRequirements must be loaded for operation");

            ProductionOrderOperationDataTable opT = BxPPSDataSet.Me.ProductionOrderOperation;
            // These columns, in this order, decide whether an operation counts as changed for
            // allocation. Adding or removing one changes every checksum, so the next
            // DoAllocationForDocEntry for each opened order runs MRP again.
            hashGen.AddFields(oper,
                opT.BeforeTimeInSecondsColumn,
                opT.AfterTimeInSecondsColumn,
                opT.SetupTimeInSecondsColumn,
                opT.SafetyTimeInSecondsColumn,
                opT.JobTimeInSecondsColumn,
                opT.TeardownTimeInSecondsColumn,
                opT.TimeBaseColumn,
                opT.TeardownGapColumn, 
                opT.TeardownGapUoMColumn, 
                opT.IsOverlappingOperationColumn, 
                opT.OverlappingQuantityColumn, 
                opT.IsParallelOperationColumn, 
                opT.MaxParallelJobQuantityColumn, 
                opT.MaxParallelOperationsColumn, 
                opT.IsPinnedColumn, 
                opT.PinnedStartDateColumn,
                opT.PinnedStartTimeColumn,
                opT.OperationBreakColumn,
                opT.InHouseQuantityColumn,
                opT.InHouseRatioColumn,
                opT.AllocationWindowColumn,
                opT.MinJobQuantityColumn
            );
            hashGen.NewLine();
            
            var orT = BxPPSDataSet.Me.ProductionOrderOperationResourceRequirements;
            // Requirements are hashed in list order, so reordering them alone changes the
            // checksum.
            foreach(ProductionOrderOperationResourceRequirementsRow opR in oper.ResourceRequirements)
            {
                hashGen.AddFields(opR,orT.ResourceTypeColumn, orT.FeatureColumn, orT.PreferredWorkCenterColumn, orT.IsMandatoryResourceColumn,
                    orT.IsNeededForJobColumn, orT.IsNeededForSetupColumn, orT.IsNeededForTeardownColumn, orT.JobConstraintValueColumn, 
                    orT.JobTimeInheritTypeColumn, orT.JobTimeOffsetColumn, orT.JobTimeSnapColumn, orT.JobTimeValueColumn, 
                    orT.AmountColumn
                );
                hashGen.NewLine();
            }

        }

        /// <summary>
        /// Only operation lines contribute to the hash; other lines add nothing. The object is
        /// saved into a scratch row so the hash reads column values, and the row is deleted
        /// afterwards.
        /// </summary>
        public virtual void ProductionOrders_Lines_GetTextForAllocHash(HashGenerator hashGen, ProductionOrders_LinesObjectRow lineObject)
        {
            var lineDT = BxPPSDataSet.Me.NewProductionOrders_LinesDataTable();
            var lineRow = lineDT.NewProductionOrders_LinesRow();
            lineObject.SaveToDataRowWithAllProperties(lineRow);
            
            switch (lineRow.RowType)
            {
                case VVBOMRowTypeEnum.Operation:
                    if(lineRow.ProductionOrdersOperation == null)
						throw new Exception("Operation data not loaded for line " + lineRow.VisualOrderSBO);
                    hashGen.AddFields(lineRow, lineDT.ItemNoSBOColumn, lineDT.BaseQuantitySBOColumn, lineDT.BxIDColumn);
                    hashGen.NewLine();
					ProductionOrderOperations_GetTextForAllocHash(hashGen, lineRow.ProductionOrdersOperation);
                    hashGen.NewRecord();
                    break;
            }
            lineRow.Delete();
            lineRow = null; 
        }

		/// <summary>
		/// Adds the header fields that affect allocation: entry, strategy, planned quantity, due
		/// and start dates, due time, status and operation granularity.
		/// </summary>
		public virtual void ProductionOrders_GetHeadTextForAllocHash(HashGenerator hashGen, ProductionOrdersObjectRow prO)
        {
            var poT = BxPPSDataSet.Me.NewProductionOrdersDataTable();
            var poR = poT.NewProductionOrdersRow();
			prO.SaveToDataRowWithAllProperties(poR);
			hashGen.AddFields(poR, poT.AbsoluteEntrySBOColumn, poT.AllocationStrategyColumn, 
				poT.PlannedQuantitySBOColumn, poT.DueDateSBOColumn, poT.DueTimeColumn, poT.StartDateSBOColumn, poT.ProductionOrderStatusSBOColumn, 
				poT.OperationGranularityColumn);
			poR.Delete();
			poR = null;
        }

        /// <summary>
        /// Orders lines by ascending VisualOrderSBO, for List.Sort.
        /// </summary>
        public int ProductionOrderLineVisualOrderSort(ProductionOrders_LinesObjectRow x, ProductionOrders_LinesObjectRow y)
        {
            return x.VisualOrderSBO.CompareTo(y.VisualOrderSBO);
        }

        /// <summary>
        /// Builds the checksum that DoAllocationForDocEntry compares with the stored
        /// AllocationChecksum. The result is 'V100:' followed by 32 hex digits.
        /// </summary>
        public virtual string ProductionOrders_GetCheckSumHash(ProductionOrdersObjectRow prodOrder, bool includeMaterialLines)
        {
			var hashGen = new HashGenerator();
			ProductionOrders_GetHeadTextForAllocHash(hashGen, prodOrder);
            hashGen.NewLine();
            hashGen.NewRecord();
            
			if(prodOrder.ProductionOrders_Lines == null)
				throw new Exception("ProductionOrder Lines must be loaded");

            var linesList = new List<ProductionOrders_LinesObjectRow>();
			foreach(var line in prodOrder.ProductionOrders_Lines)
                linesList.Add(line);
            // Sorting a copy by visual order keeps the checksum independent of the order in which
            // lines were loaded, and leaves prodOrder's list untouched.
            linesList.Sort(ProductionOrderLineVisualOrderSort);

            foreach (var orderLine in linesList)
            {
				ProductionOrders_Lines_GetTextForAllocHash(hashGen, orderLine);
            }
            
            return hashGen.GetHash();
        }

		/// <summary>
		/// Same as the full overload with dateNowIsFromDate and forceReallocation set to false.
		/// </summary>
		public virtual void DoAllocationForDocEntry(int prodOrderDocEntry, ValmeTor uiApp, bool createProgressBar, 
            ref BxPPSMRPStatistics lastMRPRunLogData)
		{
			DoAllocationForDocEntry(prodOrderDocEntry, uiApp, createProgressBar, ref lastMRPRunLogData, false, false);
		}

        /// <summary>
        /// Loads one order and runs MRP allocation for it unless its checksum shows no relevant
        /// change. Throws when the order cannot be found. The statistics of the run are returned
        /// through lastMRPRunLogData.
        /// </summary>
        public virtual void DoAllocationForDocEntry(int prodOrderDocEntry, ValmeTor uiApp, bool createProgressBar, ref BxPPSMRPStatistics lastMRPRunLogData, bool dateNowIsFromDate, bool forceReallocation)
        {
			using (new BXPerformanceBottleneckDetector("DoAllocation", 0.0)) {
				var prodOrderRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(App.DBConnectionParams, prodOrderDocEntry);
				ProductionOrdersObjectRow prodOrder = null;
				if(prodOrderRow != null) {
					prodOrder = new ProductionOrdersObjectRow();
					prodOrder.LoadFromDataRowWithAllProperties(prodOrderRow);
					prodOrderRow.Delete();
					prodOrderRow = null;
				}
				if(prodOrder == null)
	                throw new Exception(BxPPSLocalization.L.CannotFindProductionOrderForCodeFormat(prodOrderDocEntry));
	                
	            // Reallocation is forced if either the stored order or the caller asks for it; a
	            // stored true is never cleared here.
	            if(!prodOrder.ForceReallocation)
	            	prodOrder.ForceReallocation = forceReallocation;

	            uiApp.ShowBlueText(BxPPSLocalization.L.RunningMRPAllocationForProductionOrder);
	            
	            if (!BxCoreUtility.IsEmpty(prodOrderDocEntry))
	            {
                    // Cleared first, so the caller does not get an earlier run's statistics back
                    // through the ref parameter.
                    lastMRPRunLogData = null;
	                try 
	                {
	                    if(createProgressBar) { 
	                        uiApp.StartProgressBar(BxPPSLocalization.L.RunningMRPAllocationForProductionOrder0, 3);
	                        uiApp.IncrementProgressBar();
	                    }
	                    lastMRPRunLogData = new BxPPSMRPStatistics(uiApp.DIApplication, true);
					    // Operation data must be on the lines before the checksum is computed,
					    // because the hash throws for operation lines without it.
					    BxPPSBSMRP.LoadOperationData(prodOrder.ProductionOrders_Lines, App.DBConnectionParams);
	
	                    var prodOrderChecksum = ServiceManager.OpenBxPPSBSProductionOrder().ProductionOrders_GetCheckSumHash(prodOrder, false);
	                    // The run is skipped only when all three hold: the checksum is unchanged,
	                    // reallocation is not forced, and the status is Opened. A Planned order
	                    // always runs, and statuses other than Planned and Opened do nothing.
	                    if(prodOrderChecksum == prodOrder.AllocationChecksum && !prodOrder.ForceReallocation && prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Opened) 
	                    {
	                        uiApp.ShowGreenText(BxPPSLocalization.L.ProductionOrderHasntChangedReallocationNot);
	                    } 
	                    else 
	                    {
	                        if(prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Planned) {
	                            uiApp.ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrder(prodOrder, true, lastMRPRunLogData);
	                        } else 
	                        if(prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Opened) {
	                            // An opened order without a strategy defaults to consolidation
	                            // forward.
	                            if(prodOrder.AllocationStrategy == VVAllocationStrategyEnum.pps_Unknown) {
	                                prodOrder.AllocationStrategy = VVAllocationStrategyEnum.pps_ConsolidationForward;
	                            }
		                        uiApp.ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrder(prodOrder, false, lastMRPRunLogData, uiApp, dateNowIsFromDate);
	                        }
	                    }
	                } finally {
	                    if(createProgressBar)
	                        uiApp.StopProgressBar();
	                }
	            }
			}
        }

        /// <summary>
        /// Loads every order, fills defaults on each, and hands them all to MRP in one call, with
        /// progress shown as start/max.
        /// </summary>
        public virtual void DoAllocationForDocEntries(List<int> prodOrderDocEntries, ValmeTor uiApp, ref int start, int max, ref BxPPSMRPStatistics lastMRPRunLogData)
        { 
			var prodOrders = new List<ProductionOrdersObjectRow>();
			foreach(var prodOrderDocEntry in prodOrderDocEntries) 
			{
				var prodOrderRow = App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntryWithProdOrderLines(App.DBConnectionParams, prodOrderDocEntry);
				ProductionOrdersObjectRow prodOrder = null;
				if(prodOrderRow != null) {
					prodOrder = new ProductionOrdersObjectRow();
					prodOrder.LoadFromDataRowWithAllProperties(prodOrderRow);
					prodOrderRow.Delete();
					prodOrderRow = null;
				}
				BxPPSBSMRP.LoadOperationData(prodOrder.ProductionOrders_Lines, App.DBConnectionParams);
				prodOrders.Add(prodOrder);
				
                if(prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Opened) {
                    if(prodOrder.AllocationStrategy == VVAllocationStrategyEnum.pps_Unknown) {
                        prodOrder.AllocationStrategy = VVAllocationStrategyEnum.pps_ConsolidationForward;
                    }
                }
                
                // A Planned order without a planned due date takes the SBO due date and time, or
                // midnight when no time is set. An Opened order fills its release due date the
                // same way.
                if(prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Planned && BxCoreUtility.IsEmpty(prodOrder.PlannedDueDate)) {
                    prodOrder.PlannedDueDate = prodOrder.DueDateSBO;
                    prodOrder.PlannedDueTime = prodOrder.DueTime;
                    if (prodOrder.PlannedDueTime.IsNull()) prodOrder.PlannedDueTime = new BxTime(0, 0);
                }

                if(prodOrder.ProductionOrderStatusSBO == VVProductionOrderStatusEnum.Opened && BxCoreUtility.IsEmpty(prodOrder.ReleaseDueDate)) {
                    prodOrder.ReleaseDueDate = prodOrder.DueDateSBO;
                    prodOrder.ReleaseDueTime = prodOrder.DueTime;
                    if (prodOrder.ReleaseDueTime.IsNull()) prodOrder.ReleaseDueTime = new BxTime(0, 0);
                }
                
                uiApp.ProgressBarSetText(BxPPSLocalization.L.RunningMRPAllocationForProductionOrder + " " + start + "/" + max);
                uiApp.IncrementProgressBar();
                // start is advanced by ref for each order, so a caller can continue the same count
                // against max across several batches.
                start++;
			}
			// All orders go to MRP together, with no checksum comparison as in the single-order
			// path.
			uiApp.ServiceManager.OpenBxPPSBSMRP().RunMRPForProductionOrderList(prodOrders, false, lastMRPRunLogData, null);
        }

		
    	protected bool IsOperationRow(ProdOrderValidateWrapperBase prodWrapper, int row)
    	{
    		return prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.Operation;
    	}
		
		/// <summary>
		/// Makes the row types of Labour rows agree with their items' roles and checks or assigns
		/// their BxIDs, validating each operation that is found.
		/// </summary>
		public void Validate_SetRowTypes(ProdOrderValidateWrapperBase prodWrapper, bool update)
		{
			using(new BxLibCore.BXPerformanceBottleneckDetector("AboutToAddOrUpdateProdOrder-2", 0.0)) {
                int rowCount = prodWrapper.RowCount;
                var loadList = new System.Collections.Generic.List<string>();
                var itemsDictionary = new BxDictionary<string, ItemsRow>(BxCoreUtility.DictionaryEqualityComparer);
				// Distinct item codes are collected first, so all items come back from one query.
				for (int row = 1; row <= rowCount; row++)
				{
					// caching the information here in order to speed up the query a bit
					string itemCode = prodWrapper.GetItemCode(row);
					if(!loadList.Contains(itemCode)) loadList.Add(itemCode);
				}
				var itemsTable = App.BLLModulesManager.GetBLLModule().ItemsQueryByItemCodes(App.DBConnectionParams, loadList);
				foreach(ItemsRow row in itemsTable)
				{
					if (!itemsDictionary.ContainsKey(row.ItemCodeSBO))
						itemsDictionary.Add(row.ItemCodeSBO, row);
				}
				
				for (int row = 1; row <= rowCount; row++)
				{
					VVBOMItemTypeEnum rowItemType = prodWrapper.GetItemType(row);
					
					// Only rows of item type Labour are examined; other rows keep their row type
					// and BxID.
					if(rowItemType != VVBOMItemTypeEnum.Labour)
						continue;
	
					string itemCode = null;
					itemCode = prodWrapper.GetItemCode(row);
					if (!BxCoreUtility.IsEmpty(itemCode))
					{
						string BXPPS_ObjEntry = prodWrapper.GetBxID(row);
						
						ItemsRow item = itemsDictionary[itemCode];
						if(item == null)
							throw new BxValidationException(App, null, null, BxPPSLocalization.L.NoItemFoundForCodeFormat(itemCode)); 
			
						// Row type follows the item role. An operation item makes the row an
						// Operation, flagged all-outsourced when its operation is outsourced with
						// zero in-house quantity; any other item turns an Operation row into
						// RawMaterial.
						if (item.ItemRole == VVItemRoleEnum.ManufacturingOperation)
						{
                            bool isOperAllOutsourced = false;
                            if (prodWrapper.OperationsContainsKey(BXPPS_ObjEntry) && prodWrapper.GetOperationByObjEntry(BXPPS_ObjEntry).IsOutsourced && prodWrapper.GetOperationByObjEntry(BXPPS_ObjEntry).InHouseQuantity == decimal.Zero)
                                isOperAllOutsourced = true;

							if (!IsOperationRow(prodWrapper, row))
								prodWrapper.SetRowType(row, VVBOMRowTypeEnum.Operation, item, isOperAllOutsourced);
						} else {
							if (IsOperationRow(prodWrapper, row))
								prodWrapper.SetRowType(row, VVBOMRowTypeEnum.RawMaterial, item, false);
						}
			
						// With a BxID: an Operation row without an operation object fails on add
						// but passes on update. A row that has an operation object must be an
						// Operation row, and its operation and requirements are validated.
						if(!BxCoreUtility.IsEmpty(BXPPS_ObjEntry)) {
							if(!prodWrapper.OperationsContainsKey(BXPPS_ObjEntry)) {
								if (IsOperationRow(prodWrapper, row)) {
									if(!update) throw new Exception(BxPPSLocalization.L.NoProdOrderOperationObjectFoundInAddForFormat(BXPPS_ObjEntry));
								}
							} else {
	
								var prodOrderOp = prodWrapper.GetOperationByObjEntry(BXPPS_ObjEntry);
					
								if(!IsOperationRow(prodWrapper, row))
									throw new Exception(BxPPSLocalization.L.RowHasProdOrderOperationWithCodeButRowIsNotMarkedAsOperationRowFormat(row, BXPPS_ObjEntry));
					
								BxPPSValidations.ProductionOrderOperation_Validate(App, prodOrderOp, false);
								BxPPSValidations.ProductionOrderOperation_ValidateResourceRequirements(App, prodOrderOp, false);
							}
						} else {
							// Without a BxID, an Operation row is an error; other Labour rows are
							// given a fresh number.
							if (IsOperationRow(prodWrapper, row))
								throw new Exception(BxPPSLocalization.L.NoObjEntryDefinedForRowFormat(row));
							
							BXPPS_ObjEntry = GetNextSeqNumber();
							prodWrapper.SetBxID(row, BXPPS_ObjEntry);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Indexes the wrapper's operations by key, so rows can look up their operation by BxID.
		/// </summary>
		protected void Validate_FillBoMOrProdOrderOperDict(ProdOrderValidateWrapperBase prodWrapper, out BxDictionary<string,ProductionOrderOperationObjectRow> boMOrProdOrderOperDict)
		{
			boMOrProdOrderOperDict = new BxDictionary<string,ProductionOrderOperationObjectRow>();
			foreach(var operatinKey in prodWrapper.GetOperationsKeys()) 
			{
				boMOrProdOrderOperDict.Add(operatinKey, prodWrapper.GetOperationByObjEntry(operatinKey));
			}
		}
		
		/// <summary>
		/// Checks the placement and quantity rules for output, unfinished, cost and outsourced
		/// operation rows. Only Labour rows are checked, and the first violation throws with its
		/// row number.
		/// </summary>
		public void Validate_BoMRowTypes(ProdOrderValidateWrapperBase prodWrapper)
		{
            // When this setting is on, an outsourced operation does not have to be followed by an
            // unfinished product.
            bool endProdOperationOutsourcingDontNeedToFollowLikeOtherOperations = App.ServiceManager.ConfigService.ProdOrder_SimlifiedOutsourcing;
			BxDictionary<string,ProductionOrderOperationObjectRow> boMOrProdOrderOperDict;
			Validate_FillBoMOrProdOrderOperDict(prodWrapper, out boMOrProdOrderOperDict);
			int lastOperationRow = -1;
			
			var loadList = new System.Collections.Generic.List<string>();
			for (int idx = 1; idx <= prodWrapper.RowCount; idx++)
			{
			    string itemCode = prodWrapper.GetItemCode(idx);
				if(!loadList.Contains(itemCode)) loadList.Add(itemCode);
			}
			var itemsTable = App.BLLModulesManager.GetMasterDataBLLModule().ItemsQueryByItemCodes(App.DBConnectionParams, loadList);
            var itemsDictionary = new BxDictionary<string, ItemsRow>();
			foreach(ItemsRow row in itemsTable)
			{
				if (!itemsDictionary.ContainsKey(row.ItemCodeSBO))
					itemsDictionary.Add(row.ItemCodeSBO, row);
			}
			
			// The last Operation row; every outsourced operation other than this one must be
			// followed by an unfinished product.
			for (int row = prodWrapper.RowCount; row >= 1; row--)
			{
				if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.Operation)
				{
					lastOperationRow = row;
					break;
				}
		    }
                    
            for (int row = 1; row <= prodWrapper.RowCount; row++)
            {
				VVBOMItemTypeEnum rowItemType = prodWrapper.GetItemType(row);
				
				if(rowItemType != VVBOMItemTypeEnum.Labour)
					continue;
				
            	var currentItem = itemsDictionary[prodWrapper.GetItemCode(row)];
                // A milestone type other than None is refused for batch- or serial-managed items
                // unless PDCSerialBatchEnabled is set.
                if(prodWrapper.GetMilestoneType(row) != VVMilestoneTypeEnum.None)
                {
                	if(!ValmeTor.ModuleSettings.PDCSerialBatchEnabled && currentItem.ManageBatchNumbersSBO)
                	{
						throw new BxValidationException(App, null, null, BxPPSLocalization.L.TheItemIsBatchNumberedSoItsMilestoneTypeCanOnlyBeNoneFormat(row, prodWrapper.GetItemCode(row)));
                	}
                	if(!ValmeTor.ModuleSettings.PDCSerialBatchEnabled && currentItem.ManageSerialNumbersSBO)
                	{
						throw new BxValidationException(App, null, null, BxPPSLocalization.L.TheItemIsSerialNumberedSoItsMilestoneTypeCanOnlyBeNoneFormat(row, prodWrapper.GetItemCode(row)));
                	}
                }
                               
                // A by-product must have a negative base quantity and may not be a milestone.
                if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.ItemOutputByProductSBO) //check if this is a by-product
                {
                    if (prodWrapper.GetBaseQuantity(row) >= 0m)
                        throw new BxValidationException(App, null, null, BxPPSLocalization.L.QuantityMustBeNegativeForTheByProductFormat(row, prodWrapper.GetItemCode(row)));
                    
                    if (prodWrapper.GetMilestoneType(row) == VVMilestoneTypeEnum.Milestone)
                        throw new BxValidationException(App, null, null, BxPPSLocalization.L.MilestoneTypeCannotBeMilestoneForTheByProductFormat(row, prodWrapper.GetItemCode(row)));
                } 
                else if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO) //check if this is unfinished product
                {
                    // An unfinished product must be negative, must mirror the main quantity, and
                    // may not be a milestone. Example: a main quantity of 25 requires a planned
                    // quantity of -25.
                    if (prodWrapper.GetBaseQuantity(row) >= 0m)
                        throw new BxValidationException(App, null, null, BxPPSLocalization.L.QuantityMustBeNegativeForTheUnfinishedProductFormat(row, prodWrapper.GetItemCode(row)));
                    if (prodWrapper.GetPlannedQuantity(row) != -prodWrapper.GetMainQuantity())
                        throw new BxValidationException(App, null, null, BxPPSLocalization.L.QuantityMustMatchMainQuantityForTheUnfinishedProductFormat(row, prodWrapper.GetItemCode(row)));
                    if (prodWrapper.GetMilestoneType(row) == VVMilestoneTypeEnum.Milestone)
                        throw new BxValidationException(App, null, null, BxPPSLocalization.L.MilestoneTypeCannotBeMilestoneForTheUnfinishedProductFormat(row, prodWrapper.GetItemCode(row)));

                    bool wasOperationFound = false, wasOperationAfterFound = false;
                    // Looks for an operation on each side of the row; the scan stops as soon as
                    // both are found.
                    for (int temp = 1; temp <= prodWrapper.RowCount; temp++)
                    {
                        if (prodWrapper.GetRowType(temp) == VVBOMRowTypeEnum.Operation)
                        {
                            if (temp < row)
                            {
                                wasOperationFound = true;
                                if (wasOperationAfterFound)
                                    break;
                            }
                            else if (temp > row)
                            {
                                wasOperationAfterFound = true;
                                if (wasOperationFound)
                                    break;
                            }
                        }
                    }
                    if (!(wasOperationFound && wasOperationAfterFound))
                        throw new BxValidationException(App, null, null, BxPPSLocalization.L.UnfinishedProductMustBeSituatedBetweenTwoOperationLinesFormat(row, prodWrapper.GetItemCode(row)));
                    
                    // Check if not at end of bom
                    int nextOperRow = -1;
                    // nextOperRow is the first Operation after this row, or -1 at the end of the
                    // order; exactly one UnfinishedMaterial must lie between the two.
                    for (int temp = 1; temp <= prodWrapper.RowCount; temp++)
                        if (prodWrapper.GetRowType(temp) == VVBOMRowTypeEnum.Operation)
                            if (temp > row && (temp < nextOperRow || nextOperRow == -1))
                                nextOperRow = temp;
                    // Row must be followed by exactly one unfinished material
                    int next = 0;
                    for (int temp = 1; temp <= prodWrapper.RowCount; temp++)
                        if (prodWrapper.GetRowType(temp) == VVBOMRowTypeEnum.UnfinishedMaterial)
                            if (temp > row && (nextOperRow == -1 || temp < nextOperRow))
                                next++;

                    if (next != 1)
                        throw new BxValidationException(App, null, null, BxPPSLocalization.L.UnfinishedProductMustBeFollowedByExactlyOneUnfinishedMaterialFormat(row, prodWrapper.GetItemCode(row)));

                }
                else if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.UnfinishedMaterial)
                {
                    // Mirror rule: between the previous Operation (or the first row) and this
                    // material there must be exactly one unfinished product. Its base quantity
                    // must equal this row's in absolute value, for example -5 and 5.
                    int next = 0;
                    Dictionary<int, decimal> nextrows = new Dictionary<int, decimal>();
                    int operlineprev = 0;
                    for (int temp = 1; temp <= prodWrapper.RowCount; temp++)
                        if (prodWrapper.GetRowType(temp) == VVBOMRowTypeEnum.Operation)
							if (temp < row && temp > operlineprev)
	                            operlineprev = temp;
                    for (int temp = 1; temp <= prodWrapper.RowCount; temp++)
                        if (prodWrapper.GetRowType(temp) == VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO)
                        {
                            if (temp < row && temp > operlineprev)
                            {
                                next++;
                                nextrows.Add(temp, prodWrapper.GetBaseQuantity(temp));
                            }
                        }
                    if (next != 1)
                    {
                        throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowUnfinishedMaterialMustBePrecededByExactlyOneCorrespondingUnfinishedProductFormat(row, prodWrapper.GetItemCode(row)));
                    }
                    foreach (int temp in nextrows.Keys)
                    {
                        if (Math.Abs(nextrows[temp]) != Math.Abs(prodWrapper.GetBaseQuantity(row)))
                            throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowUnfinishedMaterialMustHaveSameQuantityAsCorrespondingUnfinishedProductFormat(row, prodWrapper.GetItemCode(row)));
                    }
                }
                else if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.CostItemSBO)
                {
                    // A cost row must have milestone type None and be backflushed.
                    if (prodWrapper.GetMilestoneType(row) != VVMilestoneTypeEnum.None)
                        throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowCostCannotHaveMilestoneTypeFormat(row));
                    if (prodWrapper.GetIssueMethod(row) != VVIssueMethodEnum.Backflush)
                        throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowCostIssueMethodMustBeBackflushFormat(row));
                }
                else if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.Operation)
                {
                    // Every Operation row needs an operation object under its BxID.
                    if (!boMOrProdOrderOperDict.ContainsKey(prodWrapper.GetBxID(row)))
                        throw new Exception(BxPPSLocalization.L.CannotFindBoMOperationForLineFormat(row));

                    var bomOper = boMOrProdOrderOperDict[prodWrapper.GetBxID(row)];
                    
                    // Outsourcing ItemOutputUnfinishedProduct is needed for a bom operation if it is an outsourced operation.
                    if ((bomOper.IsOutsourced && prodWrapper.GetMilestoneType(row) == VVMilestoneTypeEnum.None))
                    {
                            throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowOperationShouldBeMilestonedItsOutsourcedFormat(row));
                    }
                    if (bomOper.IsOutsourced)
                    {
                        if (row != lastOperationRow)
                        {
                            var temp = 0;
                            // Counts unfinished products directly after the operation, stopping at
                            // the next Operation or input row; more than one is refused.
                            for (int temp2 = (row + 1); temp2 < prodWrapper.RowCount; temp2++)
                            {
                            	var rowType = prodWrapper.GetRowType(temp2);
                                if (rowType == VVBOMRowTypeEnum.Operation || rowType == VVBOMRowTypeEnum.RawMaterial || rowType == VVBOMRowTypeEnum.RawData || rowType == VVBOMRowTypeEnum.UnfinishedMaterial)
                                    break;
                                if (rowType == VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO)
                                    temp++;
                            }

                            // Expect at least one ItemOutput[Unfinished]Product directly under an outsourced Operation
                            if (temp == 0 && !endProdOperationOutsourcingDontNeedToFollowLikeOtherOperations)
                                throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowMustBeFollowedByUnfinishedProductBecauseOutsourcedFormat(row));
                            if (temp > 1)
                                throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowCannotBeFollowedByMoreThanOneUnfinishedProductFormat(row));
                        }
                    }
                }
            }
		}
		
        /// <summary>
        /// A Milestone type is allowed only on Operation rows, and an Operation row may only be
        /// Milestone or None.
        /// </summary>
        public void Validate_ProdOrderMilestoneGroupAndType(ProdOrderValidateWrapperBase prodWrapper)
        {
			// Validate preconditions for the milestones.
			for (int row = prodWrapper.RowCount; row >= 1; row--)
			{
			    if(prodWrapper.GetMilestoneType(row) == VVMilestoneTypeEnum.Milestone)
				{
					// Check for RowType
					if (prodWrapper.GetRowType(row) != VVBOMRowTypeEnum.Operation)
						throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowMilestoneTypeOnlyAvailableForOperationsFormat(row));
				}
				else
				{
					// Check for RowType, Operations are milestone or none
					if(prodWrapper.GetMilestoneType(row) != VVMilestoneTypeEnum.None  && prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.Operation)
					{
						throw new BxValidationException(App, null, null, BxPPSLocalization.L.RowMilestoneTypeCanOnlyBeMilestoneOrNoneForOperationsFormat(row));
					}
				}
			}
        }
        
        /// <summary>
        /// Assigns milestone groups in two passes. Example: rows 1 material (typed), 2 milestone op
        /// A, 3 unfinished product (typed), 4 milestone op B, 5 material (typed). Pass one gives 5
        /// '', 4 group(B,4), 2 group(A,2), 1 group(A,2). Pass two gives 3 group(A,2).
        /// </summary>
        public void Validate_CompleteMilestoneGroups(ProdOrderValidateWrapperBase prodWrapper)
        {
            // This executes once for each milestone, and completes the milestone group for each operation
            string currentMilestoneCode = null;
            
            for (int row = prodWrapper.RowCount; row >= 1; row--)
            {
                if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.Operation)   //operation line
                {
                    //we work only from operation lines
                    if (prodWrapper.GetMilestoneType(row) == VVMilestoneTypeEnum.Milestone)
                    {    //we have milestone
                        // The group is generated from the operation's item code and its row number
                        // counted from 1.
                        prodWrapper.SetMilestoneGroup(row, App.BLLModulesManager.GetProdOrderBLLModule().GenerateMilestoneGroupForOperation(prodWrapper.GetItemCode(row), row));
                        currentMilestoneCode = prodWrapper.GetMilestoneGroup(row);
                    } else
                    {  //we have no milestone
                        prodWrapper.SetMilestoneGroup(row, "");
                    }
                }
                else if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.RawData || prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.RawMaterial  //material row
                    || prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.UnfinishedMaterial)
                {
                    // An input row with a milestone type joins the nearest milestone operation
                    // below it. Operations without a milestone in between do not reset
                    // currentMilestoneCode.
                    if (prodWrapper.GetMilestoneType(row) == VVMilestoneTypeEnum.None)
                    {
                        //assign no part of any group
                        prodWrapper.SetMilestoneGroup(row, "");
                    }
                    else
                    {
                        if (currentMilestoneCode != null)
                        {
                            prodWrapper.SetMilestoneGroup(row, currentMilestoneCode);
                        }
                        else
                        {
                            //we have not first the milestone opration (first from end). This is an Error
                            prodWrapper.SetMilestoneGroup(row, "");
                        }
                    }
                }
                else if (!(prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO || prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.ItemOutputByProductSBO))
                {
                    prodWrapper.SetMilestoneGroup(row, "");
                }
            }
            
            currentMilestoneCode = null;
            // The top-down pass regenerates the operation groups the same way and gives each
            // output row the nearest milestone operation above it. Input rows keep the group from
            // the first pass.
            for (int row = 1; row <= prodWrapper.RowCount; row++)
            {
                if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.Operation)   //operation line
                {
                    //we work only from operation lines
                    if (prodWrapper.GetMilestoneType(row) == VVMilestoneTypeEnum.Milestone)
                    {    //we have milestone
                        prodWrapper.SetMilestoneGroup(row, App.BLLModulesManager.GetProdOrderBLLModule().GenerateMilestoneGroupForOperation(prodWrapper.GetItemCode(row), row));
                        currentMilestoneCode = prodWrapper.GetMilestoneGroup(row);
                    } else
                    {  //we have no milestone
                        prodWrapper.SetMilestoneGroup(row, "");
                    }
                }
                else if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.ItemOutputUnfinishedProductSBO || prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.ItemOutputByProductSBO) //output product row
                {
                    if (prodWrapper.GetMilestoneType(row) == VVMilestoneTypeEnum.None)
                    {
                        //assign no part of any group
                        prodWrapper.SetMilestoneGroup(row, "");
                    }
                    else
                    {
                        if (currentMilestoneCode != null)
                        {
                            prodWrapper.SetMilestoneGroup(row, currentMilestoneCode);
                        }
                        else
                        {
                            //we have not yet the milestone opration (first from end). This is an Error
                            prodWrapper.SetMilestoneGroup(row, "");
                        }
                    }
                }
                else if (!(prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.RawData || prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.RawMaterial
                    || prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.UnfinishedMaterial)) //material rows were handled in the first pass
                {
                    prodWrapper.SetMilestoneGroup(row, "");
                }
            }
        }

        /// <summary>
        /// Sets the header group from the last milestone operation's item code and row. With no
        /// milestone operation, the header group is left as it is, whereas
        /// CompleteMilestoneGroupForMainProductNew clears it.
        /// </summary>
        public void Validate_CompleteMainProductMilestoneGroup(ProdOrderValidateWrapperBase prodWrapper)
        {
            // This executes once for each milestone, and completes the milestone group for each operation
            string currentMilestoneCode = null;
            int lastWIP_MstOperation = -1;
            
            for (int row = prodWrapper.RowCount; row >= 1; row--)
            {
                if (prodWrapper.GetRowType(row) == VVBOMRowTypeEnum.Operation && prodWrapper.GetMilestoneType(row) == VVMilestoneTypeEnum.Milestone)   //milestone operation line
                {
                    currentMilestoneCode = prodWrapper.GetItemCode(row);
                    lastWIP_MstOperation = row;
                    break;
                }
            }
            
            if(currentMilestoneCode == null) return;
            
            var master_MilestoneType = prodWrapper.GetMilestoneType();
            if (master_MilestoneType == VVMilestoneTypeEnum.None) {
                prodWrapper.SetMilestoneGroup("");
            } else {
                prodWrapper.SetMilestoneGroup(App.BLLModulesManager.GetProdOrderBLLModule().GenerateMilestoneGroupForOperation(currentMilestoneCode, lastWIP_MstOperation));
            }
        }
        
		/// <summary>
		/// Planned-order data that FixProdOrderDataUsingFixupArrayNew matches against a production
		/// order. OrderType 'W', DueDate's date, Warehouse, rounded Quantity and ItemCode must all
		/// agree. Processed keeps an entry from being applied twice.
		/// </summary>
		public class ProdOrderFixupDataEntry
	    {
	    	public string ItemCode;
	    	public double Quantity;
	    	public string Warehouse;
	    	public string OrderType;
	    	public DateTime DueDate;
	    	public BxTime DueTime;
	    	public string BXProductionComments;
	    	public string ProjectCode;
	    	public bool Processed = false;
	    }
		
		/// <summary>
		/// Row-based access to an order under validation, so the Validate_ methods can run on any
		/// implementation. Rows run from 1 to RowCount, and the overloads without a row refer to
		/// the header.
		/// </summary>
		public abstract class ProdOrderValidateWrapperBase
		{
			public abstract int RowCount {
				get;
			}
			public abstract BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum GetRowType(int row);
			public abstract void SetRowType(int row, BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum rowType, BxPPSDataSets.BxPPSDataSet.ItemsRow item, bool isOperAllOutsourced);
			public abstract BxPPSDataSets.BxPPSDataSet.VVIssueMethodEnum GetIssueMethod(int row);
			public abstract VVMilestoneTypeEnum GetMilestoneType(int row);
			public abstract void SetOpRef(int row, string lastOperationBxID);
			public abstract string GetBxID(int row);
			public abstract void SetBxID(int row, string objEntry);
			public abstract decimal GetPlannedQuantity();
			public abstract BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow GetOperationByObjEntry(string objEntry);
			public abstract bool OperationsContainsKey(string objEntry);
			public abstract decimal GetPlannedQuantity(int row);
			public abstract decimal GetPlannedOutsourcingQuantity(int row);
			public abstract decimal GetOutsourcedOnOrderQuantity(int row);
			public abstract decimal GetOutsourcedOnOrderQuantity();
			public abstract void SetPlannedOutsourcingQuantity(int row, decimal plannedOutsourcedQuantity);
			public abstract void SetOutsourcedOnOrderQuantity(int row, decimal outsourcedOnOrderQuantity);
			public abstract decimal GetPlannedOutsourcedQuantity();
			public abstract void SetPlannedOutsourcedQuantity(decimal plannedOutsourcedQuantity);
			public abstract void SetOutsourcedOnOrderQuantity(decimal outsourcedOnOrderQuantity);
			public abstract System.Collections.Generic.IEnumerable<string> GetOperationsKeys();
			public abstract string GetOpRef(int row);
			public abstract string GetItemCode(int row);
			public abstract void SetMilestoneGroup(int row, string milestoneGroup);
			public abstract VVMilestoneTypeEnum GetMilestoneType();
			public abstract decimal GetMainQuantity();
			public abstract decimal GetBaseQuantity(int row);
			public abstract string GetMilestoneGroup(int row);
			public abstract void SetMilestoneGroup(string mainMilestoneGroup);
            public abstract BxPPSDataSets.BxPPSDataSet.ItemsRow GetItemByItemCode(string itemCode);
            public abstract BxPPSDataSets.BxPPSDataSet.VVBOMItemTypeEnum GetItemType(int row);
		}
		
		/// <summary>
		/// Copies a BoM line's comment and drawing position onto an order line, either through a
		/// setter for a row number or directly onto a line object.
		/// </summary>
		public class ExtraUserFieldsCopier
		{
			public delegate void ProdOrderSetFieldFunction(int row, System.Data.DataColumn dcolumn, string svalue);
			protected ProdOrderSetFieldFunction myProdOrderSetFieldFunction;
			protected BxPPSIDICore myApp;
			public ExtraUserFieldsCopier(BxPPSIDICore app)
			{
				myApp = app;
			}
			public ExtraUserFieldsCopier(BxPPSIDICore app, ProdOrderSetFieldFunction prodOrderSetFieldFunction)
			{
				myProdOrderSetFieldFunction = prodOrderSetFieldFunction;
				myApp = app;
			}

			/// <summary>
			/// Calls myProdOrderSetFieldFunction, so it needs an instance built with the
			/// two-argument constructor. A drawing position of 0 is not copied, and other values
			/// are formatted as text first.
			/// </summary>
			public void CopyFromBOMLine(int row, ProductTrees_LinesObjectRow bomLine)
			{
				if(!BxCoreUtility.IsEmpty(bomLine.CommentSBO))
                	myProdOrderSetFieldFunction(row, BxPPSDataSet.Me.ProductionOrders_Lines.CommentColumn, bomLine.CommentSBO);
				if(!BxCoreUtility.IsNullInt(bomLine.DrawingPosNumber) && bomLine.DrawingPosNumber != 0)
				{
					var strValue = myApp.ServiceManager.OpenBxSBOValueFormater().IntToString(bomLine.DrawingPosNumber);
					myProdOrderSetFieldFunction(row, BxPPSDataSet.Me.ProductionOrders_Lines.DrawingPosNumberColumn, strValue);
				}
			}
			/// <summary>
			/// Unlike the row-number variant, this one copies any drawing position that is not
			/// null, 0 included.
			/// </summary>
			public void CopyFromBOMLine(ProductTrees_LinesObjectRow bomLine, ProductionOrders_LinesObjectRow prodOrderLine)
			{
				if(!BxCoreUtility.IsEmpty(bomLine.CommentSBO))
                	prodOrderLine.Comment = bomLine.CommentSBO;
				if(!BxCoreUtility.IsNullInt(bomLine.DrawingPosNumber))
                	prodOrderLine.DrawingPosNumber = bomLine.DrawingPosNumber;
			}
		}

		public class MaterialLinkEntry
		{
			public string ItemCode;
			public VVBOMRowTypeEnum RowType;
			public string ObjEntry;
			public string OperationReference;
			
			public MaterialLinkEntry(string itemCode, BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum rowType, string objEntry)
			{
				ItemCode = itemCode;
				RowType = rowType;
				ObjEntry = objEntry;
			}
		}
		
		/// <summary>
		/// Input and output of LinkProdOrderMaterialsToOperationsNew: ItemCode, RowType and
		/// ObjEntry are read, and OperationReference is written.
		/// </summary>
		public class MaterialLinkEntryNew
		{
			public string ItemCode;
			public VVBOMRowTypeEnum RowType;
			public string ObjEntry;
			public string OperationReference;
			
			public MaterialLinkEntryNew(string itemCode, BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum rowType, string objEntry)
			{
				ItemCode = itemCode;
				RowType = rowType;
				ObjEntry = objEntry;
			}
		}

		/// <summary>
		/// Collects field text in a fixed layout and turns it into a versioned MD5 checksum. The
		/// same fields added in the same order always give the same hash.
		/// </summary>
		public class HashGenerator
		{
			protected StringBuilder myTextToHash;
			
			protected const string INVARIANTEOL = "\r\n";
	
			protected const string HASHLINESEP = "-----\r\n";
			protected const string HASHRECSEP = " | ";
			protected const string VERSIONSTR = "V100";
			
			public HashGenerator()
			{
				myTextToHash = new System.Text.StringBuilder("");
			}
	
			/// <summary>
			/// MD5 of the string's UTF-16 little-endian bytes, returned as uppercase hex.
			/// </summary>
			public static string GetMd5Sum(string str)
			{
				Encoder enc = Encoding.Unicode.GetEncoder();
	
				// UTF-16 uses two bytes per char, so the buffer is filled exactly.
				byte[] unicodeText = new byte[str.Length * 2];
				enc.GetBytes(str.ToCharArray(), 0, str.Length, unicodeText, 0, true);
				
				MD5 md5 = new MD5CryptoServiceProvider();
				byte[] result = md5.ComputeHash(unicodeText);
				
				var sb = new StringBuilder();
				for (int i = 0; i < result.Length; i++)
				{
					// Two hex digits per byte: the 16-byte digest becomes a 32-character string.
					sb.Append(result[i].ToString("X2"));
				}
		
				return sb.ToString();
			}
			
			public string GetHash()
			{
				// The version prefix is part of the stored value, so changing it makes every
				// stored checksum differ.
				return VERSIONSTR + ":" + GetMd5Sum(myTextToHash.ToString());
			}
	
			public void AddField(string fieldName, object val)
			{
				string strVal = BxCoreUtility.ToString(val);
				// Each field is appended as name=value followed by ' | '.
				myTextToHash.Append(fieldName).Append('=').Append(strVal).Append(HASHRECSEP);
			}
			
			public void AddField(System.Data.DataRow row, System.Data.DataColumn column)
			{
				string fieldName = BxCoreUtility.DBColumnName(column);
				object val = row[column.ColumnName];
				AddField(fieldName, val);
			}
	
			public void AddFields(System.Data.DataRow row, params System.Data.DataColumn[] columns)
			{
				// Each group starts with the table name in brackets, for example '[table] col=val
				// | col=val | '.
				myTextToHash.Append('[').Append(BxCoreUtility.DBTableName(row.Table)).Append("] ");
				foreach(System.Data.DataColumn column in columns)
					AddField(row, column);
			}
			
			public void NewLine()
			{
				// Ends a group of fields with CRLF.
				myTextToHash.Append(INVARIANTEOL);
			}
			public void NewRecord()
			{
				// Separates records with a dashed line, as after the header and after each
				// operation line.
				myTextToHash.Append(HASHLINESEP);
			}
		}
	}
}
