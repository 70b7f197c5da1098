/*
 * Provides the read-only grid that lists PDC serial/batch rows, with user-defined fields keyed on
 * the row Code. InitializeComponent adds one column per data column, hiding Code and the material
 * flag. FillGrid copies a typed table into the grid's data table row by row and then loads each
 * row's UDF values. Link presses on the operation, work center and bin location columns cancel the
 * default link and open the matching form or menu instead.
 */
using System;
using BxLib;
using BxLib.UI;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;
using System.Data;
using SAPbouiCOM;
using BxLibCore;
using BxPPSDataSets.BxPPSDataSetTableAdapters;
using PDCSerialBatchDataTable = BxPPSDataSets.BxPPSDataSet.PDCSerialBatchDataTable;
using PDCSerialBatchRow = BxPPSDataSets.BxPPSDataSet.PDCSerialBatchRow;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;

namespace ValmeTor.BxPPSForms
{
	/// <summary>
	/// Provides grid for displaying all serial batches.
	/// </summary>
	public class Grd_PDCSerialbatch : BxPPSGridDA
	{
		public new const string GRIDUID = "GRDPDCSRBT";

		#region Data and properties

		protected BxGridColumn myColumnCode;
		protected BxGridColumn myColumnIsForMaterial;
		protected BxGridColumn myColumnIsRejected;

		protected new ValmeTor App
		{
			get { return (ValmeTor)base.App; }
		}

		protected Frm_PDCAdministrationSerialBatch ContainerForm
		{
			get { return (Frm_PDCAdministrationSerialBatch) base.ContainerForm; }
		}

		#endregion

		#region UDF

		/// <summary>
		/// UDF columns are on; they use the PDCSerialBatch table with Code as the key that ties
		/// each grid row to its stored UDF values.
		/// </summary>
		protected override bool UseUDF { get { return true; } }

		protected override DataTable UDFDataTable
		{
			get { return BxPPSDataSet.Me.PDCSerialBatch; }
		}
		protected override DataColumn UDFPrimaryKeyDataColumn
		{
			get { return BxPPSDataSet.Me.PDCSerialBatch.CodeColumn; }
		}

		#endregion

		#region PreInit
		
		public Grd_PDCSerialbatch(BxApplication app, BxUIComponent parent, BxLayoutConditions layoutConditions, int rows) 
			: base(app, parent, layoutConditions, GRIDUID, rows, false, null)
		{ }

		#endregion

		#region InitializeComponent

		public override void InitializeComponent()
		{
			//Add columns

			myColumnCode = AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.CodeColumn, BoLinkedObject.lf_None);
			myColumnCode.Editable = false;
			myColumnCode.Visible = false;


			AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.ProductionOrderProductMaterialLineIDColumn, BoLinkedObject.lf_None).Editable = false;

			AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.ItemCodeColumn, BoLinkedObject.lf_Items).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.ItemNameTransColumn, BoLinkedObject.lf_None).Editable = false;

			AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.SerialBatchNoColumn, BoLinkedObject.lf_None).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.IsSerialNumberColumn, BoLinkedObject.lf_None).Editable = false;

			AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.QuantityColumn, BoLinkedObject.lf_None).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.UoMTransColumn, BoLinkedObject.lf_None).Editable = false;

			AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.ProductionOrderOperationIDColumn, BoLinkedObject.lf_Items).Editable = false;
			AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.WorkCenterColumn, BoLinkedObject.lf_Items).Editable = false;

			AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.BinLocationNameTransColumn, BoLinkedObject.lf_Items).Editable = false;

			myColumnIsForMaterial = AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.IsForMaterialColumn, BoLinkedObject.lf_None);
			myColumnIsForMaterial.Editable = false;
			myColumnIsForMaterial.Visible = false;

			myColumnIsRejected = AddColumnForDataColumn(BxPPSDataSet.Me.PDCSerialBatch.IsRejectedColumn, BoLinkedObject.lf_None);
			myColumnIsRejected.Editable = false;
			
			base.InitializeComponent();
		}

		/// <summary>
		/// Only hides the rejected column for materials; it never makes it visible again.
		/// </summary>
		public void SetToForMaterial(bool isForMaterial)
		{
			if(isForMaterial)
				myColumnIsRejected.Visible = false;
		}

		/// <summary>
		/// Locks every UDF column so they stay read-only like the bound columns.
		/// </summary>
		public void DisableUDFColumns()
		{
			foreach (BxGridColumn col in myUDFColumns)
			{
				col.Editable = false;
			}
		}
		#endregion

		#region EventHandlers

		public override void ItemEvent_MatrixLinkPressed(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
		{
			base.ItemEvent_MatrixLinkPressed(eventData, bubbleEvent);

			// Handled before the action so that setting bubbleEvent to false cancels the default
			// link behaviour for these three columns; other columns keep it.
			if (eventData.BeforeAction)
			{
				//Operation
				if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCSerialBatch.ProductionOrderOperationIDColumn))
				{
					bubbleEvent.Value = false;

					string prodOrderOpID = GetValueString(BxPPSDataSet.Me.PDCSerialBatch.ProductionOrderOperationIDColumn, eventData.Row);
					App.ServiceManager.UIFactory.NewFrm_ProdOrderOperationDetails(prodOrderOpID);
				}

				//WC
				else if(eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCSerialBatch.WorkCenterColumn))
				{
					bubbleEvent.Value = false;

					string code = GetValueString(BxPPSDataSet.Me.PDCSerialBatch.WorkCenterColumn, eventData.Row);
					App.ServiceManager.UIFactory.NewFrm_WorkCenter(code);
				}

				//BL
				else if (eventData.ColUID == BxCoreUtility.GetNormalizedColumnName(BxPPSDataSet.Me.PDCSerialBatch.BinLocationNameTransColumn))
				{
					bubbleEvent.Value = false;

					string binLocationName = GetValueString(BxPPSDataSet.Me.PDCSerialBatch.BinLocationNameTransColumn, eventData.Row);
					// The bin location name is stored before menu item 1611 is activated, so it is
					// already set when that menu's handling runs.
					App.ServiceManager.PostOffice.BinLocation_BinLocationToDisplayWhenBLFormOpened = binLocationName;
					App.ActivateMenuItem("1611");
				}
			}
		}

		public void FillGrid(PDCSerialBatchDataTable table)
		{
			try
			{
				// The form is frozen while filling, and unfrozen in finally even if a step throws.
				ContainerForm.Freeze();

				// The grid is emptied and sized to exactly one row per table row; index then walks
				// these rows from 0.
				Empty();
				AppendRows(table.Count);

				//Fill grid
				SBODataTableDA data = GetDataTableData();
				int index = 0;
				foreach (PDCSerialBatchRow row in table)
				{
					data.SetValueString(index, BxPPSDataSet.Me.PDCSerialBatch.CodeColumn, row.Code);

					data.SetValueString(index, BxPPSDataSet.Me.PDCSerialBatch.ItemCodeColumn, row.ItemCode);
					data.SetValueString(index, BxPPSDataSet.Me.PDCSerialBatch.ItemNameTransColumn, row.ItemNameTrans);

					data.SetValueString(index, BxPPSDataSet.Me.PDCSerialBatch.SerialBatchNoColumn, row.SerialBatchNo);
					data.SetValueBool(index, BxPPSDataSet.Me.PDCSerialBatch.IsSerialNumberColumn, row.IsSerialNumber);

					data.SetValueDecimal(index, BxPPSDataSet.Me.PDCSerialBatch.QuantityColumn, row.Quantity);
					data.SetValueString(index, BxPPSDataSet.Me.PDCSerialBatch.UoMTransColumn, row.UoMTrans);

					data.SetValueString(index, BxPPSDataSet.Me.PDCSerialBatch.ProductionOrderOperationIDColumn, row.ProductionOrderOperationID);
					data.SetValueString(index, BxPPSDataSet.Me.PDCSerialBatch.WorkCenterColumn, row.WorkCenter);

					data.SetValueBool(index, BxPPSDataSet.Me.PDCSerialBatch.IsForMaterialColumn, row.IsForMaterial);
					data.SetValueBool(index, BxPPSDataSet.Me.PDCSerialBatch.IsRejectedColumn, row.IsRejected);

					data.SetValueString(index, BxPPSDataSet.Me.PDCSerialBatch.BinLocationNameTransColumn, row.BinLocationNameTrans);
					data.SetValueString(index, BxPPSDataSet.Me.PDCSerialBatch.ProductionOrderProductMaterialLineIDColumn, row.ProductionOrderProductMaterialLineID);
					index++;
				}

				// The data table is written back before UDF values are loaded, one call per filled
				// row from 0 to index - 1.
				SetDataTableData(data);
				for (int i = 0; i < index; i++)
					LoadUDFDataFromDatabase(i);

				AutoResizeColumnsAndSetRowHeadersWidth();
			}
			finally
			{
				ContainerForm.UnFreeze();
			}
		}

		#endregion
	}
}
