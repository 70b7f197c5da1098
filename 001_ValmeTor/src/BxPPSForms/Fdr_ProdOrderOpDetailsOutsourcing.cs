/*
 * Builds and drives the outsourcing tab of a production order operation's details form, where the
 * planned quantity is split between in-house work and a grid of suppliers. LoadFromDataRow copies
 * the operation row into the tab's fields and then fills the supplier grid. It then loads the
 * linked purchase orders and quotations into a second, read-only grid. Per-supplier totals from
 * that grid are written back into the matching supplier rows, and each supplier's quantity to
 * order is recomputed. NormalizeQuantities reconciles the supplier quantities and ratios with the
 * in-house values and the planned quantity, and it can cancel the calling event by setting the
 * bubble event to false. The tab reads and writes state on the container form, such as the old
 * in-house quantity and ratio and the operation code.
 */
using System;
using System.Linq;
using BxLib;
using BxLibCore;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using BxPPSLocalization;
using ValmeTor.UISupport;
using BxPPSBLLModules;
namespace ValmeTor.BxPPSForms
{
	public class Fdr_ProdOrderOpDetailsOutsourcing : Fdr_OperationOutsourcingBase
	{
		/// <summary>
		/// Tab identifier passed to the base folder constructor; the grid and button UIDs below
		/// must be unique within the form, because event handlers match items and columns by these
		/// strings.
		/// </summary>
		public const string FOLDER_ID = "BXPPSOutsr";
		public const string UID_GRIDOUTSOURCING 		=	"BXPPSSGrd";
		public const string UID_GRIDPURCHASE 			=	"BXPPSPuGrd";
		public const string UID_GRIDPURCHASEQUOTATION 	=	"BXPPSPQGrd";

		public const string UID_BUTNEWPURCHASEORDER =	"BXPPSNPO";
		public const string UID_BUTNEWPUCHASEQUOTATION =	"BXPPSNPQ";
		/// <summary>
		/// Read-only grid that lists purchase orders and quotations together, one document line per
		/// row; its supplier column is the key used to total quantities per supplier.
		/// </summary>
		protected BxPPSGridDA							myGridPurchaseDocs;
		protected BxPPSGridDA							myGridPurchaseQuotation;
		/// <summary>
		/// Edited together with the base class's in-house quantity item; NormalizeQuantities keeps
		/// the two consistent with the supplier rows.
		/// </summary>
		protected BxLabeledItem							myInHouseRatioItem;

		/// <summary>
		/// Casts the base container, so this tab may only be hosted by the production order
		/// operation details form; it reads and writes the Old* values and the operation code
		/// there.
		/// </summary>
		public Frm_ProdOrderOperationDetails			ContainerForm { get { return ( Frm_ProdOrderOperationDetails ) base.ContainerForm; } }
		public ValmeTor								App { get { return base.App; } }

		/// <summary>
		/// These overrides tell the base class which ProductionOrderOperation columns back its
		/// shared outsourcing fields (outsourced flag, in-house quantity, unit of measure, items
		/// per unit, lead time).
		/// </summary>
		protected override System.Data.DataColumn		myIsOutsourcedColumn { get { return BxPPSDataSet.Me.ProductionOrderOperation.IsOutsourcedColumn;} }
		protected override System.Data.DataColumn		myInhouseQuantityColumn { get { return BxPPSDataSet.Me.ProductionOrderOperation.InHouseQuantityColumn;} }
		protected override System.Data.DataColumn		myOutsourcingUoMColumn { get{ return BxPPSDataSet.Me.ProductionOrderOperation.OutsourcingUoMColumn ;} }
		protected override System.Data.DataColumn		myItemsPerOutsourcingUoMColumn { get{ return BxPPSDataSet.Me.ProductionOrderOperation.ItemsPerOutsourcingUnitColumn ;} }
		protected override System.Data.DataColumn		OutsourcingLeadTimeColumn { get { return BxPPSDataSet.Me.ProductionOrderOperation.OutsourcingLeadTimeColumn;} }

		/// <summary>
		/// Typed views over the base grid fields; the casts hold because InitializeComponent
		/// creates exactly these grid classes.
		/// </summary>
		public Fdr_ProdOrderOpDetailsOutsourcing.ProdOrderOpSuppliersGrid		GridOutsourcing { get { return ( Fdr_ProdOrderOpDetailsOutsourcing.ProdOrderOpSuppliersGrid ) myGridOutsourcing; } }
		public BxLabeledItem										            InHouseRatio { get { return myInHouseRatioItem; } }
		public Fdr_ProdOrderOpDetailsOutsourcing.ProdOrderOpPurchaseDocumentsGrid	GridPurchaseDocs { get { return ( Fdr_ProdOrderOpDetailsOutsourcing.ProdOrderOpPurchaseDocumentsGrid ) myGridPurchaseDocs; } }

		public Fdr_ProdOrderOpDetailsOutsourcing( BxLib.BxApplication app, BxLib.BxTabStrip parent ) :
		base( app, parent,
				L.Outsourcing,
				FOLDER_ID, 4 )
		{ }
		/// <summary>
		/// Lays out, in order, a button row for new purchase orders and quotations, the in-house
		/// ratio field bound to its data column, the supplier grid (4 visible rows) and the
		/// purchase document grid (7 visible rows). The base controls are created first by
		/// base.InitializeComponent. The document grid is disabled because it only mirrors
		/// purchasing data and is never edited here.
		/// </summary>
		public override void InitializeComponent()
		{
			base.InitializeComponent();

			BxItemBox box;

			box = new BxItemBox( App, this, new BxLayoutConditions( 2, true, 5, false ) );

			BxPushButtonGroup buttonGroup = new BxPushButtonGroup( App, box, 1, System.Windows.Forms.HorizontalAlignment.Left );
			buttonGroup.Add( UID_BUTNEWPURCHASEORDER, L.NewPurchaseOrder);
			buttonGroup.Add( UID_BUTNEWPUCHASEQUOTATION, L.NewPurchaseQuotation);

			box = new BxItemBox( App, this, new BxLayoutConditions( 2, false, 5, false ) );

			myInHouseRatioItem = box.AddLabeledItemForDataTableColumn( BxPPSDataSet.Me.ProductionOrderOperation.InHouseRatioColumn );

			myGridOutsourcing = new ProdOrderOpSuppliersGrid(
									App,
									this,
									new BxLayoutConditions( 4, true, 5, false ),
									UID_GRIDOUTSOURCING,
									4,
									false,
									null );
		
			myGridPurchaseDocs = new ProdOrderOpPurchaseDocumentsGrid(
									App,
									this,
									new BxLayoutConditions( 4, true, 5, false ),
									UID_GRIDPURCHASE,
									7,
									false,
									null );

			myGridPurchaseDocs.Enabled = false;
		}

		/// <summary>
		/// The base call re-enables the tab's items, so the supplier grid's computed quantity
		/// columns are locked again afterwards; reversing the two calls would leave them editable.
		/// </summary>
		public override void Enable()
		{
			base.Enable();

			GridOutsourcing.DisableSomeFields();
		}


		//--------------------------------------------------------------------------------------
		public void UpdateQuantitiesForSupplier( string supplierCode )
		{
			// Refreshes one supplier's row from the document grid. On order counts only
			// non-cancelled order rows, while received adds quantities received on orders and
			// received without an order; for example 10 received on an order plus 5 without one
			// stores 15. The quantity to order is recomputed last, because it depends on the
			// on-order value just written.
			decimal quantityOnOrder = GridPurchaseDocs.GetTotalQuantityOnOrderForSupplier( supplierCode );
			this.GridOutsourcing.UpdateQuantityOnOrderForSupplier( supplierCode, quantityOnOrder );

			decimal quantityReceived = GridPurchaseDocs.GetTotalQuantityReceivedForSupplier( supplierCode );
			quantityReceived += GridPurchaseDocs.GetTotalQuantityReceivedNoOrderForSupplier( supplierCode );
			this.GridOutsourcing.UpdateQuantityReceivedForSupplier( supplierCode, quantityReceived );

			decimal quantityQuoted = GridPurchaseDocs.GetTotalQuantityQuotedForSupplier( supplierCode );
			this.GridOutsourcing.UpdateQuantityQuotedForSupplier( supplierCode, quantityQuoted );

			UpdateToOrderQuantityForSupplier( supplierCode );
		}

		//--------------------------------------------------------------------------------------
		protected void UpdateToOrderQuantityForSupplier( string supplierCode )
		{
			// Finds the first supplier row whose code matches exactly, then stores planned minus
			// on order in its to-order column; for example planned 50 and on order 20 gives 30.
			int rowNumber = -1;
			for( int ix = 0; ix < this.GridOutsourcing.RowCount; ix++ ) {
				string currentSupplierCode = this.GridOutsourcing.GetValueString( this.GridOutsourcing.SupplierCodeColumn.UniqueID, ix );
				if( supplierCode == currentSupplierCode ) {
					rowNumber = ix;
					break;
				}
			}
	
			decimal quantity = this.GridOutsourcing.GetValueDecimal( this.GridOutsourcing.PlannedQuantityColumn.UniqueID, rowNumber );

			decimal quantityOnOrder = this.GridOutsourcing.GetValueDecimal( this.GridOutsourcing.QuantityOnOrderColumn.UniqueID, rowNumber );
			decimal diff = quantity - quantityOnOrder;

			this.GridOutsourcing.SetValueDecimal( this.GridOutsourcing.QuantityToOrderColumn.UniqueID, rowNumber, diff );
		}


		//-----------------------------------------------

		public void DisplayPurchasesDocuments( string operationCode )
		{
			BxPPSDataSet.PurchaseOrderLineExtensionDataTable purchaseOrders = this.App.BLLModulesManager.GetProdOrderBLLModule().PurchaseOrderLineExtensionsQueryByOperationBxId( this.App.DBConnectionParams, operationCode );
			foreach( BxPPSDataSet.PurchaseOrderLineExtensionRow purchaseOrder in purchaseOrders ) {
				this.GridPurchaseDocs.AddPurchaseOrderRow(	L.PurchaseOrder,
															purchaseOrder.PurchaseOrderDocNum,
															purchaseOrder.PurchaseOrderDocEntry,
															purchaseOrder.Supplier,
															purchaseOrder.SupplierNameTrans,
															purchaseOrder.QuantityOnOrder,
															purchaseOrder.QuantityReceived,
															purchaseOrder.PurchaseOrderDueDateTrans,
															purchaseOrder.PurchaseOrderID,
															purchaseOrder.PurchaseOrderCancelledTrans,
															purchaseOrder.PurchaseOrderStatusTrans,
															purchaseOrder.OutsourcingQuantityOnOrder );
			}

			BxPPSDataSet.PurchaseQuotationLineExtensionDataTable purchaseQuotations = this.App.BLLModulesManager.GetProdOrderBLLModule().PurchaseQuotationLineExtensionsQueryByOperationBxId( this.App.DBConnectionParams, operationCode );
			foreach( BxPPSDataSet.PurchaseQuotationLineExtensionRow purchaseQuotation in purchaseQuotations ) {
				this.GridPurchaseDocs.AddPurchaseQuotationRow(	L.PurchaseQuotation,
																purchaseQuotation.PurchaseQuotationDocNum,
																purchaseQuotation.PurchaseQuotationDocEntry,
																purchaseQuotation.Supplier,
																purchaseQuotation.SupplierNameTrans,
																purchaseQuotation.QuantityQuoted,
																purchaseQuotation.PurchaseQuotationDueDateTrans,
																purchaseQuotation.PurchaseQuotationID,
																purchaseQuotation.PurchaseQuotationStatusTrans,
																purchaseQuotation.OutsourcingQuantityQuoted,
																purchaseQuotation.QuantityReceivedNoOrder,
																purchaseQuotation.PurchaseQuotationRequiredDateTrans );
			}

			// Update the quantities on order of all suppliers
			for( int i = 0; i < this.GridOutsourcing.RowCount; i++ ) {
				// Suppliers that appear in the document grid but not in the supplier grid get no
				// row updated, since the update methods only touch rows that already carry the
				// code.
				string supplierCode = this.GridOutsourcing.GetValueString( this.GridOutsourcing.SupplierCodeColumn.UniqueID, i );
				this.UpdateQuantitiesForSupplier( supplierCode );
			}
		}


		//--------------------------------------------------------------------------------------
		public void LoadFromDataRow( BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp )
		{
			// A null row leaves every field as it was.
			if( prodOrderOp == null )
				return;

			// Suppliers are queried only when the row has none yet, and the result is kept on the
			// row, so later loads of the same row reuse it.
			if( prodOrderOp.Suppliers == null )
				prodOrderOp.Suppliers = this.App.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationSuppliersQueryByObjEntry( this.App.DBConnectionParams,
																																		prodOrderOp.Code );
			myIsOutSourced.ValueAsBool = prodOrderOp.IsOutsourced;
			myInHouseQuantity.ValueAsDecimal = prodOrderOp.InHouseQuantity;
			// A null lead time is shown as 0 so the integer field always gets a value.
			OutsourcingLeadTime.ValueAsInt = BxCoreUtility.IsNullInt( prodOrderOp.OutsourcingLeadTime ) ? 0 : prodOrderOp.OutsourcingLeadTime;
			myInHouseRatioItem.ValueAsDecimal = prodOrderOp.InHouseRatio;
			// Snapshot of the loaded in-house values on the container form, taken after the fields
			// are set so it matches what the user sees.
			ContainerForm.OldInHouseQuantity = myInHouseQuantity.ValueAsDecimal;
			ContainerForm.OldInHouseRatio = myInHouseRatioItem.ValueAsDecimal;

			// The supplier grid, in-house quantity and lead time are editable only for an
			// outsourced operation.
			myGridOutsourcing.Enabled = prodOrderOp.IsOutsourced;
			myInHouseQuantity.Enable = prodOrderOp.IsOutsourced;
			OutsourcingLeadTime.Enable = prodOrderOp.IsOutsourced;
			myOutsourcingUoM.ValueAsString = prodOrderOp.OutsourcingUoM;
			// A zero items-per-unit value is not written, so the field keeps whatever it held
			// before.
			if( prodOrderOp.ItemsPerOutsourcingUnit != decimal.Zero )
				myItemsPerOutsourcingUoM.ValueAsDecimal = prodOrderOp.ItemsPerOutsourcingUnit;
			// The grid is filled without freezing the form; DisplayPurchasesDocuments must follow
			// it because it walks the filled supplier rows.
			GridOutsourcing.FillGrid( prodOrderOp.Suppliers, false );

			DisplayPurchasesDocuments( prodOrderOp.Code );
		}

		//--------------------------------------------------------------------------------------
		public void NormalizeQuantities( decimal plannedQuantity, BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOper, BxLib.BxBubbleEvent bubbleEvent )
		{
			// The first branch runs when the in-house quantity or ratio on screen differs from the
			// operation row, meaning the user changed an in-house value; it rescales the suppliers
			// to fit. Otherwise the suppliers are taken as given and the in-house values are
			// derived from them.
			if( prodOrderOper.InHouseQuantity != this.InHouseQuantity.ValueAsDecimal || prodOrderOper.InHouseRatio != this.InHouseRatio.ValueAsDecimal ) {
				decimal totalProducedQuantities;
				decimal totalProducedRatios;

				totalProducedQuantities = 0M;
				totalProducedRatios = 0M;
				for( int i = 0; i < myGridOutsourcing.RowCount; i++ ) {
					totalProducedQuantities += this.GridOutsourcing.GetValueDecimal( GridOutsourcing.PlannedQuantityColumn.UniqueID, i );
					totalProducedRatios += this.GridOutsourcing.GetValueDecimal( GridOutsourcing.SupplierRatioColumn.UniqueID, i );
				}

				// With no supplier quantity at all, nothing can be scaled; an error is shown and
				// the event is cancelled.
				if( totalProducedQuantities == 0M ) {
					App.ShowErrorText( L.MustEnterAtLeastOneQuantityInSupplierFolder );
					bubbleEvent.Value = false;
				} else {
					// Scale factor that makes the supplier quantities fill what is left after
					// in-house work. Example: planned 100, in-house changed to 20, suppliers 30
					// and 30 gives (100 - 20) / 60 = 1.333..., so each row becomes 40.
					decimal relationFactor = ( plannedQuantity - InHouseQuantity.ValueAsDecimal ) / totalProducedQuantities;

					// Recalculates each qty
					// If the product is planified from a PO -> subcontractor quantity has to be greather than the quantity of the PO -> so we do not lose the quantiy of the PO

					if( totalProducedQuantities + InHouseQuantity.ValueAsDecimal != plannedQuantity ) {
						// Outbound recalculation
						for( int i = 0; i < myGridOutsourcing.RowCount; i++ ) {
							// Sums the quantities already on purchase orders for this row's
							// supplier, matching codes case-insensitively; a row is never scaled
							// below that sum. Example: a row of 30 scaled by 0.5 would give 15,
							// but with 25 on order it is set to 25.
							decimal totalOrdered = 0M;
							foreach( BxPPSDataSet.PurchaseOrderLineExtensionRow pORow in prodOrderOper.PurchaseOrders ) {
								if( BxCoreUtility.StringCompareCaseInsensitive( pORow.Supplier, myGridOutsourcing.GetSupplierForRow( i ) ) == 0 ) {
									totalOrdered += pORow.QuantityOnOrder;
								}
							}

							decimal currentValue = myGridOutsourcing.GetValueDecimal( GridOutsourcing.PlannedQuantityColumn.UniqueID, i );
							if( currentValue * relationFactor < totalOrdered ) {
								myGridOutsourcing.SetValueDecimal( GridOutsourcing.PlannedQuantityColumn.UniqueID, i, totalOrdered );
							} else {
								myGridOutsourcing.SetValueDecimal( GridOutsourcing.PlannedQuantityColumn.UniqueID, i, currentValue * relationFactor );
							}
						}
					}
					// Ratios are scaled by the same quantity-based factor, and only when supplier
					// ratios plus the in-house ratio do not already total 1.
					if( totalProducedRatios + InHouseRatio.ValueAsDecimal != 1M ) {
						// inbound recalculation
						for( int i = 0; i < myGridOutsourcing.RowCount; i++ ) {
							decimal value = myGridOutsourcing.GetValueDecimal( GridOutsourcing.SupplierRatioColumn.UniqueID, i );
							myGridOutsourcing.SetValueDecimal( GridOutsourcing.SupplierRatioColumn.UniqueID, i, value * relationFactor );
						}
					}
				}

			} else {
				// set the outsourcing quantity to the quantity of the PO or greather
				for( int i = 0; i < myGridOutsourcing.RowCount; i++ ) {
					// First raises every supplier quantity to at least what is already on its
					// purchase orders.
					decimal totalOrdered = 0M;
					foreach( BxPPSDataSet.PurchaseOrderLineExtensionRow pORow in prodOrderOper.PurchaseOrders ) {
						if( BxCoreUtility.StringCompareCaseInsensitive( pORow.Supplier, myGridOutsourcing.GetSupplierForRow( i ) ) == 0 ) {
							totalOrdered += pORow.QuantityOnOrder;
						}
					}

					decimal currentValue = myGridOutsourcing.GetValueDecimal( GridOutsourcing.PlannedQuantityColumn.UniqueID, i );
					if( currentValue < totalOrdered ) {
						myGridOutsourcing.SetValueDecimal( GridOutsourcing.PlannedQuantityColumn.UniqueID, i, totalOrdered );
					}
				}


				// Update value on the form
				decimal totalProducedQuantities;

				// Total of the supplier quantities after the raise above; the in-house values are
				// derived from it.
				totalProducedQuantities = 0M;
				for( int i = 0; i < myGridOutsourcing.RowCount; i++ ) {
					totalProducedQuantities += this.GridOutsourcing.GetValueDecimal( GridOutsourcing.PlannedQuantityColumn.UniqueID, i );
					decimal totalProducedRatios = this.GridOutsourcing.GetValueDecimal( GridOutsourcing.SupplierRatioColumn.UniqueID, i );
				}

				if( totalProducedQuantities == 0M ) {
					App.ShowErrorText( L.MustEnterAtLeastOneQuantityInSupplierFolder );
					bubbleEvent.Value = false;
				} else {
					// The in-house quantity takes the remainder and every ratio is re-derived as a
					// share of the planned quantity. Example: planned 100 with suppliers 40 and 20
					// gives in-house 40, in-house ratio 0.4, and supplier ratios 0.4 and 0.2.
					this.InHouseQuantity.ValueAsDecimal = plannedQuantity - totalProducedQuantities;
					this.InHouseRatio.ValueAsDecimal = this.InHouseQuantity.ValueAsDecimal / plannedQuantity;

					for( int i = 0; i < myGridOutsourcing.RowCount; i++ ) {
						this.GridOutsourcing.SetValueDecimal( GridOutsourcing.SupplierRatioColumn.UniqueID, i, GridOutsourcing.GetPlannedQuantity( i ) / plannedQuantity );
					}
				}
			}
		}


		//---------------------------------------------------
		//--------------------------------------------------------------------------------------
		public decimal GetTotalQuantity()
		{
			// Grand total of in-house plus all supplier planned quantities, for comparison with
			// the operation's planned quantity.
			return InHouseQuantity.ValueAsDecimal + GetTotalSuppliersQuantity();

		}

		//--------------------------------------------------------------------------------------
		public decimal GetTotalQuantityExceptRow( int row )
		{
			// Same total leaving out one supplier row, so a caller can test a new value for that
			// row. Example: in-house 40 and rows 30 and 20, excluding row 1, gives 70.
			return InHouseQuantity.ValueAsDecimal + GetTotalSuppliersQuantityExceptRow( row );

		}

		//--------------------------------------------------------------------------------------
		public decimal GetTotalSuppliersQuantity()
		{
			// Sums the planned quantity column over every grid row, including rows with no
			// supplier code.
			decimal total = 0.0M;

			for( int i = 0; i < myGridOutsourcing.RowCount; i++ ) {
				total += myGridOutsourcing.GetValueDecimal( GridOutsourcing.PlannedQuantityColumn.UniqueID, i );
			}

			return total;
		}

		//--------------------------------------------------------------------------------------
		public decimal GetTotalSuppliersQuantityExceptRow( int row )
		{
			decimal total = 0.0M;

			for( int i = 0; i < myGridOutsourcing.RowCount; i++ ) {
				if( i != row )
					total += myGridOutsourcing.GetValueDecimal( GridOutsourcing.PlannedQuantityColumn.UniqueID, i );
			}

			return total;
		}


		//---------------------------------------------------
		public class ProdOrderOpPurchaseDocumentsGrid : BxPPSGridDA
		{
			/// <summary>
			/// One column field per OutsourcingPurchaseDocuments data column; the Pu O and Pu Q
			/// pairs hold order and quotation references respectively.
			/// </summary>
			protected BxGridColumn			myDocTypeColumn;
			protected BxGridColumn			myDocNumPuOColumn;
			protected BxGridColumn			myDocEntryPuOColumn;
			protected BxGridColumn			myDocNumPuQColumn;
			protected BxGridColumn			myDocEntryPuQColumn;
			protected BxGridColumn			mySupplierCodeColumn;
			protected BxGridColumn			mySupplierNameColumn;
			protected BxGridColumn			myQuantityOnOrderColumn;
			protected BxGridColumn			myQuantityReceivedColumn;
			protected BxGridColumn			myPurchaseOrderBxIdColumn;
			protected BxGridColumn			myPurchaseOrderCancelledColumn;
			protected BxGridColumn          myPurchaseOrderStatusColumn;
			protected BxGridColumn			myDueDatePuOColumn;
			protected BxGridColumn			myQuantityInOutsourcingUoM;
			protected BxGridColumn			myQuantityQuotedColumn;
			protected BxGridColumn			myPurchaseQuotationBxIdColumn;
			protected BxGridColumn			myPurchaseQuotationStatusColumn;
			protected BxGridColumn			myDueDatePuQColumn;
			protected BxGridColumn			myRequiredDateColumn;
			protected BxGridColumn			myOutsourcingQuantityQuoted;
			protected BxGridColumn			myQuantityReceivedNoOrder;
		

			public ProdOrderOpPurchaseDocumentsGrid(
				BxLib.BxApplication app,
				BxLib.BxUIComponent parent,
				BxLib.BxLayoutConditions layoutConditions,
				string uid,
				int rows,
				bool systemGrid,
				object instanceParam ) :
				base( app, parent, layoutConditions, uid, rows, systemGrid, instanceParam ) { }
		
			/// <summary>
			/// Adds every column and makes all of them read-only before the base initializer runs.
			/// The document entry and supplier code columns get link types, so they link to the
			/// order, quotation or business partner. Both status columns show their combo
			/// description rather than the stored value.
			/// </summary>
			public override void InitializeComponent()
			{
				myDocTypeColumn  		= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.DocumentTypeTransColumn, SAPbouiCOM.BoLinkedObject.lf_None   );
				myDocNumPuOColumn 		= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseOrderDocNumTransColumn, SAPbouiCOM.BoLinkedObject.lf_None   );
				myDocEntryPuOColumn 	= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseOrderDocEntryTransColumn, SAPbouiCOM.BoLinkedObject.lf_PurchaseOrder    );
				myDocNumPuQColumn 		= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseQuotationDocNumTransColumn, SAPbouiCOM.BoLinkedObject.lf_None   );
				myDocEntryPuQColumn 	= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseQuotationDocEntryTransColumn, SAPbouiCOM.BoLinkedObject.lf_PurchaseQuotation );
				mySupplierCodeColumn	= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.SupplierTransColumn, SAPbouiCOM.BoLinkedObject.lf_BusinessPartner );
				mySupplierNameColumn	= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.SupplierNameTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myQuantityOnOrderColumn	= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.QuantityOnOrderTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myQuantityReceivedColumn	= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.QuantityReceivedTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myDueDatePuOColumn 		= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseOrderDueDateTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myPurchaseOrderBxIdColumn		= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseOrderIDTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myPurchaseOrderCancelledColumn	= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseOrderCancelledTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myPurchaseOrderStatusColumn		= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseOrderStatusTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myQuantityInOutsourcingUoM      = AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.OutsourcingQuantityOnOrderTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myQuantityQuotedColumn			= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.QuantityQuotedTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myDueDatePuQColumn 				= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseQuotationDueDateTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myRequiredDateColumn 			= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseQuotationRequiredDateTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myPurchaseQuotationBxIdColumn	= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseQuotationIDTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myPurchaseQuotationStatusColumn	= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.PurchaseQuotationStatusTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myOutsourcingQuantityQuoted		= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.OutsourcingQuantityQuotedTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myQuantityReceivedNoOrder		= AddColumnForDataColumn( BxPPSDataSet.Me.OutsourcingPurchaseDocuments.QuantityReceivedNoOrderTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );

				myDocTypeColumn.Editable		= false;
				myDocNumPuOColumn.Editable		= false;
				myDocEntryPuOColumn.Editable	= false;
				myDocNumPuQColumn.Editable      = false;
				myDocEntryPuQColumn.Editable	= false;
				mySupplierCodeColumn.Editable	= false;
				mySupplierNameColumn.Editable	= false;
				myQuantityOnOrderColumn.Editable= false;
				myQuantityReceivedColumn.Editable = false;
				myDueDatePuOColumn.Editable     = false;
				myPurchaseOrderBxIdColumn.Editable = false;
				myPurchaseOrderCancelledColumn.Editable = false;
				myPurchaseOrderStatusColumn.Editable = false;
				myPurchaseOrderStatusColumn.ComboDisplayDescription = true;
				myQuantityInOutsourcingUoM.Editable = false;
				myQuantityQuotedColumn.Editable	= false;
				myDueDatePuQColumn.Editable  = false;
				myRequiredDateColumn.Editable    = false;
				myPurchaseQuotationBxIdColumn.Editable	= false;
				myPurchaseQuotationStatusColumn.Editable = false;
				myPurchaseQuotationStatusColumn.ComboDisplayDescription = true;
				myOutsourcingQuantityQuoted.Editable = false;
				myQuantityReceivedNoOrder.Editable = false;

				base.InitializeComponent();
			}


			//--------------------------------------------------------------------------------------
			public void AddPurchaseOrderRow( string docType, int docNum, int docEntry, string supplierCode, string supplierName,
				decimal quantityOnOrder, 
				decimal quantityReceived,
				DateTime dueDate, 
				string bxId, 
				bool cancelled,
				BxPPSDataSet.VVPurchaseOrderStatusEnum status,
				decimal outsourcedQuantityOnOrder )
			{
				// Appends one row and writes into the new last row; rows already in the grid are
				// kept.
				AppendRows( 1 );
				int row = RowCount - 1;

				this.SetValueString( myDocTypeColumn.UniqueID, row, docType );
				this.SetValueInt( myDocNumPuOColumn.UniqueID, row, docNum );
				this.SetValueInt( myDocEntryPuOColumn.UniqueID, row, docEntry );
				this.SetValueString( mySupplierCodeColumn.UniqueID, row, supplierCode );
				this.SetValueString( mySupplierNameColumn.UniqueID, row, supplierName );
				this.SetValueDecimal( myQuantityOnOrderColumn.UniqueID, row, quantityOnOrder );
				this.SetValueDecimal( myQuantityReceivedColumn.UniqueID, row, quantityReceived );
				this.SetValueDate( myDueDatePuOColumn.UniqueID, row, dueDate );
				this.SetValueString( myPurchaseOrderBxIdColumn.UniqueID, row, bxId );
				this.SetValueBool( myPurchaseOrderCancelledColumn.UniqueID, row, cancelled );
				// The status enum is stored through its string conversion, which the status
				// column's combo uses as its stored value.
				this.SetValueString( myPurchaseOrderStatusColumn.UniqueID, row, BxPPSDataSet.VVPurchaseOrderStatus.ToString( status ) );
				this.SetValueDecimal( myQuantityInOutsourcingUoM.UniqueID, row, outsourcedQuantityOnOrder);

			}

			//--------------------------------------------------------------------------------------
			public void AddPurchaseQuotationRow( string docType, int docNum, int docEntry, string supplierCode, string supplierName, 
				decimal quantityQuoted, 
				DateTime dueDate, 
				string bxId,
				BxPPSDataSet.VVPurchaseOrderStatusEnum status,
				decimal outsourcingQuantityQuoted,
				decimal quantityReceivedNoOrded,
				DateTime requiredDate)
			{
				// Same append-then-fill pattern as AddPurchaseOrderRow. The status is written
				// through the purchase order status conversion, and the required date goes into
				// its own column.
				AppendRows(1);
				int row = RowCount - 1;

				this.SetValueString(myDocTypeColumn.UniqueID, row, docType);
				this.SetValueInt(myDocNumPuQColumn.UniqueID, row, docNum);
				this.SetValueInt(myDocEntryPuQColumn.UniqueID, row, docEntry);
				this.SetValueString(mySupplierCodeColumn.UniqueID, row, supplierCode);
				this.SetValueString(mySupplierNameColumn.UniqueID, row, supplierName);
				this.SetValueDecimal(myQuantityQuotedColumn.UniqueID, row, quantityQuoted);
				this.SetValueDate(myDueDatePuQColumn.UniqueID, row, dueDate);
				this.SetValueString(myPurchaseQuotationBxIdColumn.UniqueID, row, bxId);
				this.SetValueString(myPurchaseQuotationStatusColumn.UniqueID, row, BxPPSDataSet.VVPurchaseOrderStatus.ToString(status));
				this.SetValueDecimal(myOutsourcingQuantityQuoted.UniqueID, row, outsourcingQuantityQuoted);
				this.SetValueDecimal(myQuantityReceivedNoOrder.UniqueID, row, quantityReceivedNoOrded);
				this.SetValueDate(myRequiredDateColumn.UniqueID, row, requiredDate);
			}
			//--------------------------------------------------------------------------------------
			public decimal GetTotalQuantityOnOrderForSupplier( string requestedSupplierCode )
			{
				// Reads the grid's data table once, then sums quantity on order over rows whose
				// supplier code matches exactly (case-sensitive) and which are not flagged as
				// cancelled.
				decimal total = 0.0M;
				SBODataTable data = GetDataTableData();
				for( int i = 0; i < RowCount; i++ ) {
					string supplierCode = data.GetValueString( i, mySupplierCodeColumn.UniqueID );
					bool cancelled = data.GetValueBool( i, myPurchaseOrderCancelledColumn.UniqueID );
					if( supplierCode == requestedSupplierCode && !cancelled ) {
						decimal quantityOnOrder = data.GetValueDecimal( i, myQuantityOnOrderColumn.UniqueID );
						total += quantityOnOrder;
					}
				}
				return total;
			}

			//--------------------------------------------------------------------------------------
			public decimal GetTotalQuantityReceivedForSupplier( string requestedSupplierCode )
			{
				// Unlike the on-order total, cancelled rows are not excluded here; every row with
				// an exactly matching supplier code is summed.
				decimal total = 0.0M;
				SBODataTable data = GetDataTableData();
				for( int i = 0; i < RowCount; i++ ) {
					string supplierCode = data.GetValueString( i, mySupplierCodeColumn.UniqueID );
					if( supplierCode == requestedSupplierCode ) {
						decimal quantityOnOrder = data.GetValueDecimal( i, myQuantityReceivedColumn.UniqueID );
						total += quantityOnOrder;
					}
				}
				return total;
			}

			//--------------------------------------------------------------------------------------
			public decimal GetTotalQuantityQuotedForSupplier(string requestedSupplierCode)
			{
				// Sums the quoted quantity column over every row for the supplier, whatever the
				// row's document type.
				decimal total = 0.0M;
				SBODataTable data = GetDataTableData();
				for (int i = 0; i < RowCount; i++)
				{
					string supplierCode = data.GetValueString(i, mySupplierCodeColumn.UniqueID);
					if (supplierCode == requestedSupplierCode)
					{
						decimal quantityOnOrder = data.GetValueDecimal(i, myQuantityQuotedColumn.UniqueID);
						total += quantityOnOrder;
					}
				}
				return total;
			}

			//--------------------------------------------------------------------------------------
			public decimal GetTotalQuantityReceivedNoOrderForSupplier(string requestedSupplierCode)
			{
				// Sums quantities received without an order, kept on quotation rows;
				// UpdateQuantitiesForSupplier adds this to the received total.
				decimal total = 0.0M;
				SBODataTable data = GetDataTableData();
				for (int i = 0; i < RowCount; i++)
				{
					string supplierCode = data.GetValueString(i, mySupplierCodeColumn.UniqueID);
					if (supplierCode == requestedSupplierCode)
					{
						decimal quantityOnOrder = data.GetValueDecimal(i, myQuantityReceivedNoOrder.UniqueID);
						total += quantityOnOrder;
					}
				}
				return total;
			}

		}

		//---------------------------------------------------
		public class ProdOrderOpSuppliersGrid : Grd_OperationSuppliersGridBase
		{

			/// <summary>
			/// Extra columns created in InitializeComponent after the base columns; on order,
			/// received and quoted are filled from the purchase document grid, never typed in.
			/// </summary>
			protected BxGridColumn				mySupplierRatioColumn;
			protected BxGridColumn				myQuantityToOrderColumn;
			protected BxGridColumn				myQuantityOnOrderColumn;
			protected BxGridColumn				myQuantityReceivedColumn;
			protected BxGridColumn				myQuantityQuotedColumn;
		
			/// <summary>
			/// The to-order column is not bound to a data column, so it is created by hand with
			/// this UID and a float type.
			/// </summary>
			public const string UID_QUANTITYTOORDER =  "BXQTYTOO";
		
			public Frm_ProdOrderOperationDetails ContainerForm { get { return ( Frm_ProdOrderOperationDetails ) base.ContainerForm; } }
			/// <summary>
			/// Binds the base grid to the ProductionOrderOperationSuppliers table and its code,
			/// name and planned quantity columns.
			/// </summary>
			protected override System.Data.DataTable			SuppliersDataTable { get { return BxPPSDataSet.Me.ProductionOrderOperationSuppliers; } }
			protected override System.Data.DataColumn 		mySupplierCodeDataColumn { get { return BxPPSDataSet.Me.ProductionOrderOperationSuppliers.SupplierCodeColumn;} }
			protected override System.Data.DataColumn		mySupplierNameDataColumn { get { return BxPPSDataSet.Me.ProductionOrderOperationSuppliers.SupplierNameTransColumn;} }
			protected override System.Data.DataColumn		myPlannedQuantityDataColumn { get { return BxPPSDataSet.Me.ProductionOrderOperationSuppliers.PlannedQuantityColumn;} }
			public BxGridColumn								SupplierRatioColumn { get { return mySupplierRatioColumn; } }
			public BxGridColumn								QuantityToOrderColumn { get { return myQuantityToOrderColumn; } }
			public BxGridColumn								QuantityOnOrderColumn { get { return myQuantityOnOrderColumn; } }
			public BxGridColumn								QuantityReceivedColumn { get { return myQuantityReceivedColumn; } }
			public BxGridColumn								QuantityQuotedColumn { get { return myQuantityQuotedColumn; } }

			public ProdOrderOpSuppliersGrid(
				BxLib.BxApplication app,
				BxLib.BxUIComponent parent,
				BxLib.BxLayoutConditions layoutConditions,
				string uid,
				int rows,
				bool systemGrid,
				object instanceParam ) :
				base( app, parent, layoutConditions, uid, rows, systemGrid, instanceParam ) { }

			// ------------------------------------------------------
			public BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList GetDataTable()
			{
				// Turns the grid back into supplier objects, skipping rows whose supplier code is
				// empty. Each object's Code and Name are the grid row index as text, so gaps can
				// occur: rows 0 and 2 filled with row 1 empty give codes "0" and "2". The
				// operation code comes from the container form.
				BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList result = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList();

				SBODataTableDA data = GetDataTableData();
				for( int i = 0; i < RowCount; i++ ) {
					string supplierCode = data.GetValueString( i, mySupplierCodeDataColumn );
					if( !BxCoreUtility.IsEmpty( supplierCode ) ) {
						BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow anOperation = new BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow();
						anOperation.SupplierCode = data.GetValueString( i, mySupplierCodeDataColumn );
						anOperation.SupplierNameTrans	= data.GetValueString( i, mySupplierNameDataColumn );
						anOperation.PlannedQuantity	= data.GetValueDecimal( i, myPlannedQuantityDataColumn );
						anOperation.SupplierRatio = data.GetValueDecimal( i, mySupplierRatioColumn.UniqueID );
						anOperation.QuantityOnOrderTrans = data.GetValueDecimal( i, myQuantityOnOrderColumn.UniqueID );
						anOperation.QuantityReceivedTrans = data.GetValueDecimal( i, myQuantityReceivedColumn.UniqueID );
						anOperation.QuantityQuotedTrans = data.GetValueDecimal( i, myQuantityQuotedColumn.UniqueID );
						anOperation.OperationCode = ContainerForm.OperationCode;
						anOperation.Code = anOperation.Name = i.ToString();

						result.Add( anOperation );
					}
				}
			
				return result;
			}
		
		

			// ------------------------------------------------------
			public virtual void FillGrid( BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectList table, bool doFreeze )
			{
				// The try/finally ensures the form is unfrozen even if filling fails, but only
				// when doFreeze asked for freezing.
				try {
					if( doFreeze )
						ContainerForm.Freeze();
					// Clears the grid and appends exactly one row per supplier object, so
					// afterwards the grid holds no extra rows.
					Empty();
					AppendRows( table.Count );
					SBODataTableDA data = GetDataTableData();
					int i = 0;

					foreach( BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow table1 in table ) {
						data.SetValueString( i, mySupplierCodeDataColumn, table1.SupplierCode );
						// These base cache fields are overwritten for each row, so after the loop
						// they hold the last supplier's code and row.
						mySupplierCodeCache = table1.SupplierCode;
						mySupplierRowCache = i;

						data.SetValueString( i, mySupplierNameDataColumn, table1.SupplierNameTrans );
						data.SetValueDecimal( i, myPlannedQuantityDataColumn, table1.PlannedQuantity );
						data.SetValueDecimal( i, mySupplierRatioColumn.UniqueID, table1.SupplierRatio );
						data.SetValueDecimal( i, myQuantityOnOrderColumn.UniqueID, table1.QuantityOnOrderTrans );
						data.SetValueDecimal( i, myQuantityReceivedColumn.UniqueID, table1.QuantityReceivedTrans );
						data.SetValueDecimal( i, myQuantityQuotedColumn.UniqueID, table1.QuantityQuotedTrans );

						// The to-order value is derived while filling: planned 50 with 20 on order
						// stores 30.
						decimal toOrder = table1.PlannedQuantity - table1.QuantityOnOrderTrans;
						data.SetValueDecimal( i, myQuantityToOrderColumn.UniqueID, toOrder );

						i++;
					}
				
					// Values are written into the fetched data table and become visible only when
					// written back here.
					SetDataTableData( data );
					AutoResizeColumnsAndSetRowHeadersWidth();
				} finally {
					if( doFreeze )
						ContainerForm.UnFreeze();
				}
				// Runs after the finally block, so the computed columns are locked again on every
				// fill.
				DisableSomeFields();
			}

			/// <summary>
			/// Base columns come first; the to-order, on-order, received and quoted columns are set
			/// non-editable as soon as they are added.
			/// </summary>
			public override void InitializeComponent()
			{
				base.InitializeComponent();

				mySupplierRatioColumn = base.AddColumnForDataColumn( BxPPSDataSet.Me.ProductionOrderOperationSuppliers.SupplierRatioColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myQuantityToOrderColumn = base.AddColumn( L.QuantityToOrder, UID_QUANTITYTOORDER, SAPbouiCOM.BoGridColumnType.gct_EditText, SAPbouiCOM.BoFieldsType.ft_Float, 18, SAPbouiCOM.BoLinkedObject.lf_None );
				myQuantityToOrderColumn.Editable = false;
				myQuantityOnOrderColumn = base.AddColumnForDataColumn( BxPPSDataSet.Me.ProductionOrderOperationSuppliers.QuantityOnOrderTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myQuantityOnOrderColumn.Editable = false;
				myQuantityReceivedColumn = base.AddColumnForDataColumn( BxPPSDataSet.Me.ProductionOrderOperationSuppliers.QuantityReceivedTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myQuantityReceivedColumn.Editable = false;
				myQuantityQuotedColumn = base.AddColumnForDataColumn( BxPPSDataSet.Me.ProductionOrderOperationSuppliers.QuantityQuotedTransColumn, SAPbouiCOM.BoLinkedObject.lf_None );
				myQuantityQuotedColumn.Editable = false;

			}

			/// <summary>
			/// Handles edits only after the base handler and only after the action, and never while
			/// the container form is applying its own updates, so programmatic changes do not
			/// trigger these handlers.
			/// </summary>
			public override void ItemEvent_Validate( BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent )
			{
				base.ItemEvent_Validate( eventData, bubbleEvent );
				if (!ContainerForm.UpdatingInProgress)
				{
					if (!eventData.BeforeAction)
					{
						// If the form was in OK mode when the to-order column got focus and
						// validation switched it to update mode, OK mode is restored and the flag
						// cleared, so a change there does not mark the form as modified.
						if (IsInOKModeBeforeQtyToOrderChange && eventData.FormMode == BxLib.BxFormMode.fm_UPDATE_MODE)
						{
							SBOForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
							IsInOKModeBeforeQtyToOrderChange = false;
						}

					// Planned quantity and ratio edits are passed to the container form with the
					// row index, which then rebalances the split.
					if (eventData.ColUID == myPlannedQuantityColumn.UniqueID)
					{
						decimal quantity = GetValueDecimal(myPlannedQuantityDataColumn, eventData.Row);
						ContainerForm.OnSupplierQuantityChanged(quantity, eventData.Row);
					}
					else if (eventData.ColUID == mySupplierRatioColumn.UniqueID)
					{
						decimal ratio = GetValueDecimal(mySupplierRatioColumn.UniqueID, eventData.Row);
						ContainerForm.OnSupplierRatioChanged(ratio, eventData.Row);
					}
					else if (eventData.ColUID == mySupplierCodeColumn.UniqueID)
					{
						// A new empty row is appended only when none of the rows before the last
						// has an empty supplier code. With codes "A", "", "" in three rows, row 1
						// is empty, so nothing is appended.
						bool append = true;
						int lastRow = this.RowCount;
						for (int i = 0; i < lastRow - 1; i++)
						{
							if (BxCoreUtility.IsEmpty(GetValueString(mySupplierCodeColumn.UniqueID, i)))
							{
								append = false;
								break;
							}
						}

						if (append)
							AppendRowIfNeeded();
					}
				}
				}
			}

			/// <summary>
			/// True only while the to-order column has focus and the form was in OK mode at that
			/// moment; read and reset in ItemEvent_Validate.
			/// </summary>
			private bool myIsInOKModeBeforeQtyToOrderChange;

			public override void ItemEvent_GotFocus(BxLib.BxItemEvent eventData, BxLib.BxBubbleEvent bubbleEvent)
			{
				base.ItemEvent_GotFocus(eventData, bubbleEvent);

				if (!eventData.BeforeAction)
				{
					// Focus on any other column clears the flag, so only a change made in the
					// to-order column can restore OK mode.
					if (eventData.ColUID == myQuantityToOrderColumn.UniqueID)
						myIsInOKModeBeforeQtyToOrderChange = (eventData.FormMode == BxFormMode.fm_OK_MODE);
					else
						myIsInOKModeBeforeQtyToOrderChange = false;

					// Passes the focused row's supplier code to the base handler.
					OnSupplierCodeChanged(GetValueString(mySupplierCodeColumn.UniqueID, eventData.Row), eventData.Row);
				}
			}

			public bool IsInOKModeBeforeQtyToOrderChange
			{
				get { return myIsInOKModeBeforeQtyToOrderChange; }
				set { myIsInOKModeBeforeQtyToOrderChange = value; }
			}

			/// <summary>
			/// Extends the base locking with the three quantity columns that mirror purchasing
			/// data.
			/// </summary>
			public override void DisableSomeFields()
			{
				base.DisableSomeFields();

				myQuantityOnOrderColumn.Editable = false;
				myQuantityReceivedColumn.Editable = false;
				myQuantityQuotedColumn.Editable = false;
			}

			/// <summary>
			/// The to-order column is shown and editable only for a released, outsourced operation;
			/// supplier code, ratio and planned quantity are editable unless the grid is read-only.
			/// </summary>
			public virtual void SetReadOnlyMode( bool readOnly, bool isReleased )
			{
				this.myQuantityToOrderColumn.Editable = isReleased && myIsOutsourced;
				this.myQuantityToOrderColumn.Visible = isReleased && myIsOutsourced;
				this.mySupplierCodeColumn.Editable = !readOnly;
				this.mySupplierRatioColumn.Editable = !readOnly;
				this.myPlannedQuantityColumn.Editable = !readOnly;
			}

			//--------------------------------------------------------------------------------------
			public void UpdateQuantityOnOrderForSupplier( string requestedSupplierCode, decimal newQuantityOnOrder )
			{
				// Every row with an exactly matching code gets the same value, so if a supplier
				// appears twice both rows show the full total.
				for( int i = 0; i < this.RowCount; i++ ) {
					string supplierCode = this.GetValueString( this.mySupplierCodeDataColumn, i );
					if( supplierCode == requestedSupplierCode )
						this.SetValueDecimal( myQuantityOnOrderColumn.UniqueID, i, newQuantityOnOrder );
				}
			}

			//--------------------------------------------------------------------------------------
			public void UpdateQuantityReceivedForSupplier( string requestedSupplierCode, decimal newQuantityReceived )
			{
				// Same exact-match rule as the on-order update; received totals come from
				// UpdateQuantitiesForSupplier.
				for( int i = 0; i < this.RowCount; i++ ) {
					string supplierCode = this.GetValueString( this.mySupplierCodeDataColumn, i );
					if( supplierCode == requestedSupplierCode )
						this.SetValueDecimal( myQuantityReceivedColumn.UniqueID, i, newQuantityReceived );
				}
			}

			//--------------------------------------------------------------------------------------
			public void UpdateQuantityQuotedForSupplier(string requestedSupplierCode, decimal newQuantityQuoted)
			{
				// Writes the supplier's quoted total into each row that carries its code.
				for (int i = 0; i < this.RowCount; i++)
				{
					string supplierCode = this.GetValueString(this.mySupplierCodeDataColumn, i);
					if (supplierCode == requestedSupplierCode)
						this.SetValueDecimal(myQuantityQuotedColumn.UniqueID, i, newQuantityQuoted);
				}
			}

			//--------------------------------------------------------------------------------------
			public decimal GetTotalPlannedQuantity()
			{
				// Sums the planned quantity over all rows, including empty trailing rows.
				decimal total = 0.0M;

				for( int i = 0 ; i < this.RowCount ; i++ ) {
					total += this.GetValueDecimal( myPlannedQuantityDataColumn, i );
				}

				return total;
			}

			//--------------------------------------------------------------------------------------
			public decimal GetPlannedQuantity( int row )
			{
				// Single-row reads returning 0-based sums; they take the row index as given.
				decimal total = 0.0M;

				total += this.GetValueDecimal( myPlannedQuantityDataColumn, row );

				return total;
			}

			//--------------------------------------------------------------------------------------
			public decimal GetTotalQuantityOnOrder()
			{
				// Total on order across all supplier rows, as last written by the update methods
				// or FillGrid.
				decimal total = 0.0M;

				for( int i = 0 ; i < this.RowCount ; i++ ) {
					total += this.GetValueDecimal( myQuantityOnOrderColumn.UniqueID, i );
				}
			
				return total;
			}

			//--------------------------------------------------------------------------------------
			public decimal GetQuantityOnOrder( int row )
			{
				decimal total = 0.0M;

				total += this.GetValueDecimal( myQuantityOnOrderColumn.UniqueID, row );

				return total;
			}

			//--------------------------------------------------------------------------------------
			public decimal GetQuantityToOrder( int row )
			{
				// Reads the computed to-order value for one row, as set by FillGrid, the
				// container's update or SetQuantityToOrder.
				decimal total = 0.0M;

				total += this.GetValueDecimal( myQuantityToOrderColumn.UniqueID, row );

				return total;
			}

			//--------------------------------------------------------------------------------------
			public void SetQuantityToOrder( int row, decimal newValue )
			{
				// Writes the to-order cell directly; the planned and on-order values are not
				// rechecked.
				this.SetValueDecimal( this.myQuantityToOrderColumn.UniqueID, row, newValue );
			}
		}
	}
}
