/*
 * Read-only details form that lists one resource's allocations for a single date. The constructor
 * packs the resource code, resource type and date into an object array, which PreInitialize
 * unpacks into properties. InitializeComponent builds disabled header fields and a six-column
 * grid, and AfterLoadCompleted loads the resource and its allocations for that date into them.
 * Clicking a production-order number in the grid opens that order by the DocEntry held in a hidden
 * column of the same row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BxPPSBLLModules;
using ValmeTor;
using BxLibCore;
using BxLib;
using BxPPSBLLModules.Scheduling;
using ValmeTor.Modules.Scheduling;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;
using ValmeTor.Modules.Manufacturing;
using BxPPSBLLModules.Manufacturing;
using SAPbouiCOM;

namespace ValmeTor.BxPPSForms
{
	public class Frm_ShiftChangeReportDetails : BxPPSFormDA
	{
		/// <summary>
		/// SAP B1 internal code for this form type.
		/// </summary>
		public const string FORM_TYPE_CODE = "BXPPSSCRD";

		/// <summary>
		/// UID of the Resource data entry component.
		/// </summary>
		public const string UID_FK_RESOURCE = "Resource";
		/// <summary>
		/// UID of the Resource Type combo-box.
		/// </summary>
		public const string UID_COMBO_RESOURCE_TYPE = "ResType";
		/// <summary>
		/// UID of the Date edit-box.
		/// </summary>
		public const string UID_TEXT_DATE = "Date";

		/// <summary>
		/// UID of the Details grid.
		/// </summary>
		public const string UID_GRID = "Details";

		#region Variables

		// Data members
		public string ResourceCode { get; private set; }
		public BxPPSDataSet.VVOperationResourceTypeEnum ResourceType { get; private set; }
		public DateTime Date { get; private set; }

		// Components
		protected BxGridDA myDetailsGrid;

		protected BxPPSResourceFKFieldSet myResource;
		protected BxLabeledItem myResourceType;
		protected BxLabeledItem myAllocationDate;
		#endregion

		public Frm_ShiftChangeReportDetails( ValmeTor app, string resourceCode, BxPPSDataSet.VVOperationResourceTypeEnum resourceType, DateTime date )
			: base( app, FORM_TYPE_CODE, L.ReallocatorReportDetails, 640, 480, 2, null, new object[] { resourceCode, resourceType, date } )
		{
		}

		#region Initialisation du Form

		/// <summary>
		/// Header fields are disabled and marked not to affect form mode, so filling them from code
		/// leaves the mode unchanged. Grid columns are added in the same order as the cell indices
		/// FillGrid writes.
		/// </summary>
		public override void InitializeComponent()
		{
			BxItemBox boxMain = new BxItemBox( App, this, new BxLayoutConditions( 1, true, 5, false ) );

			myResourceType = boxMain.AddLabeledComboBox( L.ResourceType, UID_COMBO_RESOURCE_TYPE, 0, BxPPSDataSet.VVOperationResourceType.Me );
			myResourceType.DataEntryItem.AffectsFormMode = false;
			myResourceType.Enable = false;

			myResource = AddResourceFKFieldSet( boxMain, myResourceType, UID_FK_RESOURCE, L.Resource, true, false );
			myResource.DataEntryItem.AffectsFormMode = false;
			myResource.RightDataEntryItem.AffectsFormMode = false;
			myResource.Enable = false;

			myAllocationDate = boxMain.AddLabeledEditText( L.Date, UID_TEXT_DATE, 0, BxLinkedObject.Undefined, UID_TEXT_DATE, null, BxDataType.Date, 11 );

			myAllocationDate.Enable = false;
			myAllocationDate.DataEntryItem.AffectsFormMode = false;

			myDetailsGrid = new BxGridDA( App, this, new BxLayoutConditions( 2, true, 5, false ), UID_GRID, 20, false );

			myDetailsGrid.AddColumnForDataColumn( BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocNumColumn, BoLinkedObject.lf_ProductionOrder ).Editable = false;
			BxGridColumn column = myDetailsGrid.AddColumnForDataColumn( BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocEntryColumn, BoLinkedObject.lf_None );
			column.Editable = false;
			column.Visible = false;
			myDetailsGrid.AddColumnForDataColumn( BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocLineIDColumn, BoLinkedObject.lf_None ).Editable = false;
			myDetailsGrid.AddColumnForDataColumn( BxPPSDataSet.Me.ResourceAllocation.TimeFromColumn, BoLinkedObject.lf_None ).Editable = false;
			myDetailsGrid.AddColumnForDataColumn( BxPPSDataSet.Me.ResourceAllocation.TimeToColumn, BoLinkedObject.lf_None ).Editable = false;
			column = myDetailsGrid.AddColumnForDataColumn( BxPPSDataSet.Me.ResourceAllocation.AllocationTypeColumn, BoLinkedObject.lf_None );
			column.ComboDisplayDescription = true;
			column.Editable = false;

			myDetailsGrid.SelectionMode = BoMatrixSelect.ms_None;
			myDetailsGrid.AsGrid.Item.AffectsFormMode = false;

			AddCancelButton();

			base.InitializeComponent();
		}

		protected override void PreInitialize( object instanceParam )
		{
			base.PreInitialize( instanceParam );

			// Expects the three-element array built by the constructor, in the order code, type,
			// date.
			object[] parameters = instanceParam as object[];
			ResourceCode = ( string )parameters[0];
			ResourceType = ( BxPPSDataSet.VVOperationResourceTypeEnum )parameters[1];
			Date = ( DateTime )parameters[2];
		}
		#endregion

		protected override void AfterLoadCompleted()
		{
			base.AfterLoadCompleted();

			// The resource row fills the resource field set, and the type combo receives the
			// enum's stored int.
			BxPPSDataSet.IResourceRow resource = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule()
				.ResourceGetByCode( App.DBConnectionParams, ResourceCode, ResourceType );
			myResource.SetValuesForResource( resource );
			myResourceType.ValueAsInt = BxPPSDataSet.VVOperationResourceType.ToInt( ResourceType );
			myAllocationDate.ValueAsDateTime = Date;

			// The same date is passed as both bounds, so only that day's allocations for this one
			// resource are queried.
			BxPPSDataSet.ResourceAllocationDataTable allocations = App.BLLModulesManager.GetManufacturingResourceManagementBLLModule()
				.ResourceAllocationQueryByDateAndResourceIdentifiers( App.DBConnectionParams, new List<string>( new string[] { ResourceCode } ), Date, Date );

			FillGrid( allocations );
		}

		#region core functions
		private void FillGrid( BxPPSDataSet.ResourceAllocationDataTable allocations )
		{
			// The form stays frozen while the grid is rebuilt and is unfrozen in finally, even if
			// a cell fails.
			Freeze();
			try
			{
				myDetailsGrid.InitRows( allocations.Rows.Count );
				SBODataTableDA detailsData = myDetailsGrid.GetDataTableData();

				detailsData.InitRows( allocations.Count );

				int t = 0;
				// Indices 0 to 5 follow the column order from InitializeComponent, and DocEntry
				// goes to hidden index 1 for the link handler. Times use the SBO display format,
				// and AllocationType is written as its int and shown through
				// ComboDisplayDescription.
				foreach( BxPPSDataSet.ResourceAllocationRow allocation in allocations )
				{
					detailsData.AddCell( t, 0, BxCoreUtility.GetNormalizedColumnName( allocations.ProductionOrderDocNumColumn ), BxCoreUtility.IntToString( allocation.ProductionOrderDocNum ) );
					detailsData.AddCell( t, 1, BxCoreUtility.GetNormalizedColumnName( allocations.ProductionOrderDocEntryColumn ), BxCoreUtility.IntToString( allocation.ProductionOrderDocEntry ) );
					detailsData.AddCell( t, 2, BxCoreUtility.GetNormalizedColumnName( allocations.ProductionOrderDocLineIDColumn ), BxCoreUtility.IntToString( allocation.ProductionOrderDocLineID ) );
					detailsData.AddCell( t, 3, BxCoreUtility.GetNormalizedColumnName( allocations.TimeFromColumn ), allocation.TimeFrom.SBODisplayFormat );
					detailsData.AddCell( t, 4, BxCoreUtility.GetNormalizedColumnName( allocations.TimeToColumn ), allocation.TimeTo.SBODisplayFormat );
					detailsData.AddCell( t, 5, BxCoreUtility.GetNormalizedColumnName( allocations.AllocationTypeColumn ), BxCoreUtility.IntToString( Convert.ToInt32( allocation.AllocationType ) ) );
					t++;
				}

				myDetailsGrid.SetDataTableData( detailsData );
				myDetailsGrid.AutoResizeColumnsAndSetRowHeadersWidth();
			}
			finally { UnFreeze(); }
		}
		#endregion

		#region event handlers
		public override void ItemEvent_MatrixLinkPressed( BxItemEvent eventData, BxBubbleEvent bubbleEvent )
		{
			base.ItemEvent_MatrixLinkPressed( eventData, bubbleEvent );

			// Acts before the default action and only for the DocNum column of this grid. The
			// default link is cancelled, and the production order is opened by the DocEntry read
			// from the same row.
			if( eventData.BeforeAction )
				if( eventData.ItemUID == UID_GRID )
					if( eventData.ColUID == BxCoreUtility.GetNormalizedColumnName( BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocNumColumn ) )
					{
						bubbleEvent.Value = false;
						int docEntry = myDetailsGrid.GetValueInt( BxPPSDataSet.Me.ResourceAllocation.ProductionOrderDocEntryColumn, eventData.Row );

						App.SBOApplication.OpenForm( BoFormObjectEnum.fo_ProductionOrder, null, docEntry.ToString() );
					}
		}
		#endregion

	}
}
